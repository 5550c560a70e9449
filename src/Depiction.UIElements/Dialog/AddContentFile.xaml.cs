/*
 * Add-content source "file": the file to read elements from, typed or browsed for.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Depiction.UIElements.Dialog
{
    public partial class AddContentFile : UserControl
    {
        /// <summary>
        /// Raised on every change of the box's text, whether typed, set through FilePath or filled
        /// in by Browse_Click; it carries no path, so listeners read FilePath.
        /// </summary>
        public event EventHandler FilePathChanged;

        public AddContentFile()
        {
            InitializeComponent();
        }

        public string DefaultDirectory { get; set; }

        public string FilePath
        {
            get { return filePathBox.Text; }
            set { filePathBox.Text = value; }
        }

        /// <summary>
        /// Only an existing file can be chosen, and the dialog starts in DefaultDirectory when one
        /// is set; a cancelled dialog leaves the path as it was, and a chosen one raises
        /// FilePathChanged through the text box.
        /// </summary>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { CheckFileExists = true };
            if (!string.IsNullOrEmpty(DefaultDirectory)) dialog.InitialDirectory = DefaultDirectory;
            if (dialog.ShowDialog() == true) FilePath = dialog.FileName;
        }

        private void FilePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (FilePathChanged != null) FilePathChanged(this, EventArgs.Empty);
        }
    }
}
