/*
 * The properties dialog of one element or a group of elements: their properties to edit, add or
 * delete, their tags, label, icon and colouring; any edit marks it dirty until applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Depiction.API.Interface;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.CustomControls
{
    public partial class ElementInfo : DepictionPanel
    {
        /// <summary>
        /// OK, Apply and Send to email are routed to handlers outside this panel. IsDirty's setter
        /// makes WPF requery their availability.
        /// </summary>
        public static readonly RoutedUICommand OkElementInfoCommand = new RoutedUICommand("OK", "OkElementInfo", typeof(ElementInfo));
        public static readonly RoutedUICommand ApplyElementInfoCommand = new RoutedUICommand("Apply", "ApplyElementInfo", typeof(ElementInfo));
        public static readonly RoutedUICommand SendToEmailCommand = new RoutedUICommand("Send to email", "SendToEmail", typeof(ElementInfo));

        private ElementViewModel displayedElement;
        private bool isDirty;

        public event EventHandler AddProperty;
        public event EventHandler DeleteElement;

        public ElementInfo(bool isElementNew)
        {
            InitializeComponent();
            // A new element starts as Cancel and an existing one as None, until the commands'
            // handlers set the result.
            DialogResult = isElementNew ? MessageBoxResult.Cancel : MessageBoxResult.None;
        }

        public List<IElement> Elements { get; set; }
        public MessageBoxResult DialogResult { get; set; }
        public int ElementCount { get; set; }

        public bool IsDirty
        {
            get { return isDirty; }
            // Requerying commands here lets Apply and OK change their enabled state as soon as an
            // edit is made or applied.
            set { isDirty = value; CommandManager.InvalidateRequerySuggested(); }
        }

        public ElementViewModel DisplayedElement
        {
            get { return displayedElement; }
        }

        public IEnumerable<KeyValuePair<string, object>> AvailableTypes
        {
            get { return (IEnumerable<KeyValuePair<string, object>>)propertyTypes.ItemsSource; }
            set { propertyTypes.ItemsSource = value; }
        }

        /// <summary>
        /// All three names return the same parts control, so they are one object under three names.
        /// </summary>
        public ElementInfoParts chooseHoverText { get { return parts; } }
        public ElementInfoParts setIcon { get { return parts; } }
        public ElementInfoParts thematicMapping { get { return parts; } }

        public string MappingPropertyName
        {
            get { return parts.MappingPropertyName; }
        }

        public string NewPropertyName
        {
            get { return newPropertyName.Text; }
            set { newPropertyName.Text = value; }
        }

        /// <summary>
        /// The typed value in the chosen type's form; a type that can't be typed in keeps its default.
        /// </summary>
        public object NewPropertyValue
        {
            get
            {
                var typeDefault = propertyTypes.SelectedValue;
                if (typeDefault == null) return null;
                var text = newPropertyValue.Text;
                if (typeDefault is string) return text;
                try
                {
                    // For example, with an int default of 0, "42" gives 42, "abc" raises
                    // FormatException and gives 0, and empty text gives 0. A default that is not
                    // IConvertible is returned unchanged, whatever is typed.
                    return typeDefault is IConvertible && !string.IsNullOrEmpty(text)
                               ? Convert.ChangeType(text, typeDefault.GetType(), CultureInfo.CurrentCulture)
                               : typeDefault;
                }
                catch (FormatException)
                {
                    return typeDefault;
                }
            }
            set
            {
                // Only null does anything here, and it clears the value box; other values are
                // ignored.
                if (value == null) newPropertyValue.Text = string.Empty;
            }
        }

        public void SetBindings(ElementViewModel model, ImageSource image, string hoverText)
        {
            // Keeps the model for AddPropertyToParent and AddTag_Click, so this must be called
            // before either of them is used.
            displayedElement = model;
            icon.Source = image;
            title.Text = hoverText;
            properties.ItemsSource = model.Properties;
            tags.ItemsSource = model.Tags;
            // The list of mappable properties holds only top-level properties, not those inside
            // grouped collections.
            parts.MappableProperties = model.Properties == null ? null : model.Properties.OfType<PropertyViewModel>().ToList();
            // Listens to top-level properties and to the items of each grouped collection, so an
            // edit anywhere in a group marks the dialog dirty.
            if (model.Properties != null)
                foreach (var property in model.Properties.OfType<PropertyViewModel>().Concat(model.Properties.OfType<PropertyViewModelCollection>().SelectMany(c => c.Items)))
                    property.PropertyChanged += Edited;
            if (model.Tags != null)
                foreach (var tag in model.Tags) tag.PropertyChanged += Edited;
            // Reset last, so loading a model never leaves the dialog marked as edited.
            IsDirty = false;
        }

        public void AddPropertyToParent(PropertyViewModel property)
        {
            // In a group the new property goes into the first collection; otherwise it goes
            // straight into the top-level list.
            var collection = displayedElement.Properties.OfType<PropertyViewModelCollection>().FirstOrDefault();
            if (collection != null) collection.Add(property);
            else displayedElement.Properties.Add(property);
            // The new property is watched like the loaded ones. Adding it does not set IsDirty by
            // itself; a later edit does.
            property.PropertyChanged += Edited;
        }

        public void CloseAddPropertyControl()
        {
            addPropertyExpander.IsExpanded = false;
        }

        private void Edited(object sender, PropertyChangedEventArgs e)
        {
            IsDirty = true;
        }

        private void AddProperty_Click(object sender, RoutedEventArgs e)
        {
            if (AddProperty != null) AddProperty(this, EventArgs.Empty);
        }

        private void DeleteElement_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteElement != null) DeleteElement(this, EventArgs.Empty);
        }

        private void AddTag_Click(object sender, RoutedEventArgs e)
        {
            var name = newTagBox.Text.Trim();
            // Blank or whitespace-only names are ignored, and so is a model without a tag list.
            if (name.Length == 0 || displayedElement == null || displayedElement.Tags == null) return;
            var tag = new Tag { Name = name };
            // The handler is attached before the tag joins the list, so marking the new tag for
            // deletion also counts as an edit.
            tag.PropertyChanged += Edited;
            displayedElement.Tags.Add(tag);
            newTagBox.Text = string.Empty;
            IsDirty = true;
        }
    }
}
