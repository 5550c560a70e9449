/*
 * Add-content source "live reports": the POP3 account whose mails become elements. Choosing one
 * of the offered accounts fills in its server, SSL use and mail domain.
 */
using System.Collections;
using System.Windows.Controls;

namespace Depiction.UIElements.Dialog
{
    public partial class AddContentLiveReports : UserControl
    {
        public AddContentLiveReports()
        {
            InitializeComponent();
        }

        public IEnumerable EmailAccountList
        {
            get { return accounts.ItemsSource; }
            // Selecting the first entry right away fills in that account's server, SSL use and
            // domain through Accounts_SelectionChanged.
            set { accounts.ItemsSource = value; accounts.SelectedIndex = 0; }
        }

        public string EmailAccount { get { return accountBox.Text; } }
        public string Password { get { return passwordBox.Password; } }
        public string Pop3ServerName { get { return serverBox.Text; } }
        /// <summary>
        /// IsChecked is a bool?, so a box in its undetermined (null) state counts as not using SSL.
        /// </summary>
        public bool UsesSSL { get { return sslBox.IsChecked == true; } }
        public string SuggestedDomain { get { return domainText.Text; } }

        /// <summary>
        /// Copies the chosen record's settings into the form; a property that is missing or of
        /// another type gives an empty text or an unchecked box, so records of any type can be
        /// offered.
        /// </summary>
        private void Accounts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var record = accounts.SelectedItem;
            if (record == null) return;
            serverBox.Text = Read(record, "Pop3Server") as string ?? string.Empty;
            sslBox.IsChecked = Read(record, "UseSSL") as bool? ?? false;
            domainText.Text = Read(record, "SuggestedDomain") as string ?? string.Empty;
            explanation.Text = Read(record, "ExplanatoryText") as string ?? string.Empty;
        }

        /// <summary>
        /// Reads a public instance property by name through reflection, so the account records need
        /// no shared type; returns null when the record's type has no such property.
        /// </summary>
        private static object Read(object record, string name)
        {
            var property = record.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(record, null);
        }
    }
}
