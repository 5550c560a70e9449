/*
 * Offers to update the program: "Update now" closes the program (saving the story first) and
 * starts the updater that ships beside it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Depiction.UI.Core;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.Dialog
{
    public partial class UpdateDialog : DepictionPanel
    {
        public const string UpdaterFileName = "DepictionUpdater.exe";

        /// <summary>
        /// Set when the user chose to update; the closing of the main window then runs the updater.
        /// </summary>
        public bool doUpdate;

        public UpdateDialog()
        {
            InitializeComponent();
            updateText.Text = string.Format("{0} can look for a newer version and install it. It closes while the update runs.", UIAccess.Product.ProductName);
        }

        private static string UpdaterPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UpdaterFileName); }
        }

        public bool ConfirmDepictionUpdate()
        {
            return DepictionMessageBox.Show(string.Format("{0} will close to be updated. Continue?", UIAccess.Product.ProductName),
                                            "Update", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        public bool RunDepictionUpdaterClient()
        {
            if (!File.Exists(UpdaterPath))
            {
                DepictionMessageBox.Show(string.Format("The updater ({0}) is not installed.", UpdaterFileName), "Update", MessageBoxButton.OK);
                return false;
            }
            Process.Start(UpdaterPath);
            return true;
        }
    }
}
