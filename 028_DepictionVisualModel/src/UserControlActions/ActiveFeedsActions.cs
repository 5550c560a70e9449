using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Service;
using Depiction.DomainModel.Pusher;
using Depiction.DomainModel;
using Depiction.Resources;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.CustomControls;
using System.Windows.Controls;

namespace Depiction.VisualModel.UserControlActions
{
    public  class ActiveFeedsActions
    {
        static void dialog_RefreshActiveFeed(IDataRequestViewInternal dataRequestViewInternal)
        {
            if (dataRequestViewInternal is ElementGathererProxy)
            {
                var egp = (ElementGathererProxy)dataRequestViewInternal;
                egp.Refresh();
            }
        }

        public static void Attach(ActiveFeedsProgressDialog control)
        {
            control.RefreshActiveFeed += dialog_RefreshActiveFeed;
        }

      

    }
}
