/*
 * The file menu: new, open, save, print, publish, settings and exit.
 */
using System.Windows.Controls;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.CustomControls
{
    public partial class FileMenu : DepictionPanel
    {
        public FileMenu()
        {
            InitializeComponent();
        }
    }
}
