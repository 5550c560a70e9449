/*
 * Double-clicking a minimized revealer makes its IRevealer view model visible again.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Depiction.UI.Core.Interface;

namespace Depiction.Resources.SecondGenResources.RevealerBorderStyleTemplates
{
    public partial class RectRevealerTemplates 
    {
        void MiniRevealerDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = sender as ContentControl;
            if (item != null)
            {
                var revealer = item.DataContext as IRevealer;
                if (revealer == null) return;
                revealer.RevealerVisible = true;
            }
            // Reached when the sender isn't a ContentControl, but skipped when its DataContext
            // isn't an IRevealer.
            e.Handled = true;
        }
    }
}
