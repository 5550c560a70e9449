/*
 * Saves an element of the depiction as a new element type of the user's library: its name,
 * author and description.
 */
using System.Windows.Input;
using Depiction.API.Interface;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.CustomControls
{
    public partial class CopyElementToLibrary : DepictionPanel
    {
        public static readonly RoutedUICommand SaveCommand = new RoutedUICommand("Save to library", "SaveToLibrary", typeof(CopyElementToLibrary));

        public CopyElementToLibrary()
        {
            InitializeComponent();
        }

        public IElement ElementToSave { get; set; }
        public string NewElementTypeName { get { return nameBox.Text; } set { nameBox.Text = value; } }
        public string Author { get { return authorBox.Text; } set { authorBox.Text = value; } }
        public string Description { get { return descriptionBox.Text; } set { descriptionBox.Text = value; } }
    }
}
