/*
 * Sends the chosen elements, one mail each, to an e-mail address (where live reports can read
 * them back), through the outgoing server, sender and account given.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Depiction.API.Interface;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.CustomControls
{
    public partial class SendToEmail : DepictionPanel
    {
        public static readonly RoutedUICommand SendCommand = new RoutedUICommand("Send", "SendToEmail", typeof(SendToEmail));
        private List<IElement> elements = new List<IElement>();

        public SendToEmail()
        {
            InitializeComponent();
        }

        public List<IElement> Elements
        {
            get { return elements; }
            set
            {
                elements = value ?? new List<IElement>();
                countText.Text = string.Format("{0} element(s) to send", elements.Count);
            }
        }

        public string EmailAddress { get { return addressBox.Text; } }
        public string OutgoingServer { get { return serverBox.Text; } }
        public string FromAddress { get { return fromBox.Text; } }
        public string UserName { get { return userBox.Text; } }
        public string Password { get { return passwordBox.Password; } }
        public bool UseSsl { get { return sslBox.IsChecked == true; } }
    }
}
