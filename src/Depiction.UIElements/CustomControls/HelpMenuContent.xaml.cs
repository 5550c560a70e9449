/*
 * The help menu: help, tutorials, tips, licence, updates and about.
 */
using System.Windows.Controls;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.CustomControls
{
    public partial class HelpMenuContent : DepictionPanel
    {
        public HelpMenuContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Moves the menu onto another canvas, as the screens change.
        /// </summary>
        public void PlaceHelpOnNewParent(Panel newParent)
        {
            var parent = Parent as Panel;
            if (parent == newParent) return;
            if (parent != null) parent.Children.Remove(this);
            newParent.Children.Add(this);
        }
    }
}
