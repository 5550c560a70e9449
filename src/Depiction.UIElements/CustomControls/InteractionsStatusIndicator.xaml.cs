/*
 * Shows, while the interaction router is processing, what it is doing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Depiction.UIElements.CustomControls
{
    public partial class InteractionsStatusIndicator : UserControl
    {
        /// <summary>
        /// Only a change of value runs the callback, which shows the control or collapses it so it
        /// takes no layout space; the default false leaves the initial visibility as it is.
        /// </summary>
        public static readonly DependencyProperty LatchedIsVisibleProperty =
            DependencyProperty.Register("LatchedIsVisible", typeof(bool), typeof(InteractionsStatusIndicator),
                                        new PropertyMetadata(false, (d, e) => ((UIElement)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        /// <summary>
        /// Copies each new message into the text block; null shows as empty text.
        /// </summary>
        public static readonly DependencyProperty StatusMessageProperty =
            DependencyProperty.Register("StatusMessage", typeof(string), typeof(InteractionsStatusIndicator),
                                        new PropertyMetadata(null, (d, e) => ((InteractionsStatusIndicator)d).message.Text = (string)e.NewValue ?? string.Empty));

        public InteractionsStatusIndicator()
        {
            InitializeComponent();
        }
    }
}
