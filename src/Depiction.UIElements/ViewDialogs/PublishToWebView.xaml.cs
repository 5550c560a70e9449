/*
 * Publishes the depiction to the product's web site: the page's title, description and tags, and
 * the user's account there. Its view model (DataContext) does the work and says when it is done.
 */
using System;
using System.Windows;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.ViewDialogs
{
    public partial class PublishToWebView : DepictionPanel
    {
        public PublishToWebView()
        {
            InitializeComponent();
            DataContextChanged += View_DataContextChanged;
        }

        private void View_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var completed = e.NewValue == null ? null : e.NewValue.GetType().GetEvent("PublishToWebCompleted");
            if (completed != null) completed.AddEventHandler(e.NewValue, new EventHandler((s, a) => IsShown = false));
        }

        /// <summary>
        /// A password box can't be bound, so its text goes to the view model's Password as typed.
        /// </summary>
        private void Password_Changed(object sender, RoutedEventArgs e)
        {
            var property = DataContext == null ? null : DataContext.GetType().GetProperty("Password");
            if (property != null) property.SetValue(DataContext, password.Password, null);
        }
    }
}
