/*
 * A behaviour as both sides of the add-in pipeline see it: its parameters, names, and DoBehavior,
 * which hands the rule's inputs to InternalDoBehavior keyed by the parameters' keys, in order.
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.API.Entity
{
    public abstract class BaseBehavior
    {
        public abstract ParameterInfo[] Parameters { get; }
        public abstract string FriendlyName { get; }
        public abstract string Description { get; }

        public virtual BehaviorResult DoBehavior(IElement subscriber, object[] inputParameters)
        {
            var parameterBag = new Dictionary<string, object>();
            var parameters = Parameters ?? new ParameterInfo[0];
            for (int i = 0; inputParameters != null && i < parameters.Length && i < inputParameters.Length; i++)
            {
                parameterBag[parameters[i].ParameterKey] = inputParameters[i];
            }
            return InternalDoBehavior(subscriber, parameterBag);
        }

        /// <summary>
        /// A behaviour that only describes itself leaves the subscriber as it is.
        /// </summary>
        protected virtual BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            return new BehaviorResult();
        }
    }
}
