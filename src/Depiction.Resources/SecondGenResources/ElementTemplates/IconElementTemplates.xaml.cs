/*
 * Code-behind for the icon element templates; its mouse-over handler takes no action.
 */
using System.Windows.Input;

namespace Depiction.Resources.SecondGenResources.ElementTemplates
{
    public partial class IconElementTemplates
    {
        void Icon_MouseOver(object sender, MouseEventArgs e)
        {
        }
    }
}
