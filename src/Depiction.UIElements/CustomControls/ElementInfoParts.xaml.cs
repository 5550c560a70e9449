/*
 * The lower part of the element properties dialog: the label choice (chooseHoverText), the icon
 * (setIcon) and the colouring by a property (thematicMapping), each a face of this one control.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Depiction.API.ValueObject;
using Microsoft.Win32;

namespace Depiction.UIElements.CustomControls
{
    public partial class ElementInfoParts : UserControl
    {
        /// <summary>
        /// Set only by SetBindings; the browse dialog uses it as its starting folder.
        /// </summary>
        private string lastIconDirectory;

        public ElementInfoParts()
        {
            InitializeComponent();
            // Every public static property of System.Windows.Media.Colors is a named colour, so
            // their names become the list that both colour pickers share; ColorNamed later turns a
            // chosen name back into a Color.
            var colors = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => p.Name).ToList();
            startColor.ItemsSource = colors;
            endColor.ItemsSource = colors;
            // The default is a yellow-to-red gradient; both names are Colors properties, so both
            // are in the list just set.
            startColor.SelectedItem = "Yellow";
            endColor.SelectedItem = "Red";
        }

        // chooseHoverText
        public bool RequestChange { get { return requestChange.IsChecked == true; } }

        // setIcon
        public bool ChangeIcon { get { return changeIcon.IsChecked == true; } }
        public double Size { get { return sizeSlider.Value; } }

        public IconPath SymbolPath
        {
            get
            {
                var text = iconPathBox.Text;
                var parsed = IconPath.Parse(text);
                // Text that IconPath.Parse accepts is returned as parsed; any other text is
                // treated as a plain file path, valid only while a file of that name exists, so an
                // empty box gives an invalid path.
                return parsed.IsValid ? parsed : new IconPath { Source = IconPathSource.File, Path = text, IsValid = System.IO.File.Exists(text) };
            }
        }

        public void SetBindings(IconPath iconPath, double size, string lastDirectory)
        {
            // A null or invalid icon shows as an empty box, which SymbolPath then reads back as an
            // invalid file path.
            iconPathBox.Text = iconPath == null || !iconPath.IsValid ? string.Empty : iconPath.ToString();
            sizeSlider.Value = size;
            lastIconDirectory = lastDirectory;
        }

        private void BrowseIcon_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts in the folder given to SetBindings; if it is cancelled, the box
            // and the check box stay as they were.
            var dialog = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files|*.*", InitialDirectory = lastIconDirectory };
            if (dialog.ShowDialog() != true) return;
            iconPathBox.Text = dialog.FileName;
            // Picking a file also ticks the icon change, so ChangeIcon reports true without a
            // second click.
            changeIcon.IsChecked = true;
        }

        // thematicMapping
        public bool UseGradient { get { return useGradient.IsChecked == true; } }
        public Color StartColor { get { return ColorNamed(startColor.SelectedItem); } }
        public Color EndColor { get { return ColorNamed(endColor.SelectedItem); } }
        /// <summary>
        /// The single colour is the start colour, so the one-colour choice and the gradient share
        /// the first picker.
        /// </summary>
        public Color OneColor { get { return StartColor; } }

        public string MappingPropertyName
        {
            // Null unless the by-property option is checked, and also null when nothing is
            // selected or the selected value is not a string.
            get { return byPropertyButton.IsChecked == true ? mappingProperty.SelectedValue as string : null; }
        }

        public IEnumerable MappableProperties
        {
            // Write-only: sets the properties that the by-property option chooses from.
            set { mappingProperty.ItemsSource = value; }
        }

        private static Color ColorNamed(object name)
        {
            // With nothing selected it falls back to white; for example "Red" converts to
            // #FFFF0000.
            return (Color)ColorConverter.ConvertFromString((string)name ?? "White");
        }
    }
}
