/*
 * Adapts a condition add-in view to the System.AddIn contract, passing parameter queries and
 * evaluations unchanged to the view given to the constructor.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Condition.AddinView;

namespace Depiction.Condition.AddinSideAdapter {
    [AddInAdapter]
    public partial class ConditionAddinSideAdapter : ContractBase, IContract {
        /// <summary>
        /// The add-in pipeline supplies the view here; it is not checked, so a null view throws on
        /// the first member call.
        /// </summary>
        public ConditionAddinSideAdapter(ConditionAddinView addinView) {
            this.addinView = addinView;
        }

        public ParameterInfo[] Parameters {
            get { return this.addinView.Parameters; }
        }

        public bool Evaluate(IElement triggerElement, IElement affectedElement, object[] inputParameters) {
            return this.addinView.Evaluate(triggerElement, affectedElement, inputParameters);
        }
    }
}
