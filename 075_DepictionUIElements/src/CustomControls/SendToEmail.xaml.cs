/*
 * Sends the chosen elements, one mail each, to an e-mail address (where live reports can read
 * them back).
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
    }
}
