/*
 * Lets the user pick a colour from the named colours; the pick is handed back as the colour of
 * SelectedDrawingAttributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace Depiction.UIElements.Dialog.ColorComb
{
    public partial class ColorPickerDialog : Window
    {
        /// <summary>
        /// Ok_Click sets the colour on this object in place, so an object given through
        /// SelectedDrawingAttributes is itself changed; without one, a fresh default object is
        /// handed back.
        /// </summary>
        private DrawingAttributes selected = new DrawingAttributes();

        public ColorPickerDialog()
        {
            InitializeComponent();
            // Each public static property of Colors becomes a name and colour pair, so the
            // swatches list every named colour.
            swatches.ItemsSource = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => new KeyValuePair<string, Color>(p.Name, (Color)p.GetValue(null, null))).ToList();
        }

        public DrawingAttributes SelectedDrawingAttributes
        {
            get { return selected; }
            set
            {
                selected = value;
                // Selects the first swatch whose colour equals the given one; a colour that
                // matches no named colour leaves no swatch selected.
                swatches.SelectedItem = swatches.Items.Cast<KeyValuePair<string, Color>>().FirstOrDefault(c => c.Value == value.Color);
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // With no swatch chosen, OK neither changes the colour nor closes the dialog.
            if (swatches.SelectedItem == null) return;
            selected.Color = ((KeyValuePair<string, Color>)swatches.SelectedItem).Value;
            DialogResult = true;
        }
    }
}
