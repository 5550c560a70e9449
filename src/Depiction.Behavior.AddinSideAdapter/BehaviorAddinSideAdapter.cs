/*
 * Exposes a behavior add-in view through the add-in pipeline contract by forwarding the contract's
 * three properties and its DoBehavior call, unchanged, to the view supplied at construction.
 */
using System.AddIn.Pipeline;
using System.AddIn.Contract;
using Depiction.API.Interface;
using ValueObject = Depiction.API.ValueObject;
using Entity = Depiction.API.Entity;


namespace Depiction.Behavior.AddinSideAdapter
{
	[AddInAdapter]
	public partial class BehaviorAddinSideAdapter : ContractBase, IContract
	{
		/// <summary>
		/// Every contract member reads the view stored here.
		/// </summary>
		public BehaviorAddinSideAdapter(AddinView.BehaviorAddinView addinView)
		{
			this.addinView = addinView;
		}


		#region IContract members
		public ValueObject.ParameterInfo[] Parameters
		{
			get
			{
				return addinView.Parameters;
			}
		}
		public string FriendlyName
		{
			get
			{
				return addinView.FriendlyName;
			}
		}
		public string Description
		{
			get
			{
				return addinView.Description;
			}
		}
		/// <summary>
		/// The element and parameters pass through untouched, and the view's result is returned as
		/// is.
		/// </summary>
		public ValueObject.BehaviorResult DoBehavior(Depiction.API.Interface.IElement element, object[] inputParameters)
		{
			return addinView.DoBehavior(element, inputParameters);
		}
		#endregion
	}
}
