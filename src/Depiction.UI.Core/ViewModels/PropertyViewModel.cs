/*
 * One property of an element as the properties dialog edits it: Value is what the user types,
 * NewValue the value the element held when the dialog opened, Delete marks it for removal.
 */
using Depiction.API;
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core.ViewModels
{
    /// <summary>
    /// Value, Delete and IsHoverText raise PropertyChanged when set. The name, flag and NewValue
    /// properties are fixed by the constructor.
    /// </summary>
    public class PropertyViewModel : NotifyPropertyChangedBase
    {
        private object value;
        private bool delete;
        private bool isHoverText;

        /// <summary>
        /// Writes the backing fields directly rather than through the setters, so building the
        /// model raises no PropertyChanged and cannot mark a listening dialog as edited.
        /// </summary>
        public PropertyViewModel(string displayName, string name, object value, object newValue, bool editable, bool visible, bool deletable, bool isHoverText)
        {
            DisplayName = displayName;
            Name = name;
            this.value = value;
            NewValue = newValue;
            Editable = editable;
            Visible = visible;
            Deletable = deletable;
            this.isHoverText = isHoverText;
        }

        public string DisplayName { get; private set; }
        public string Name { get; private set; }
        public object NewValue { get; private set; }
        public bool Editable { get; private set; }
        public bool Visible { get; private set; }
        public bool Deletable { get; private set; }
        /// <summary>
        /// PropertyIndex and PropertySource are plain settable values with no notification, so a
        /// change to them does not reach a binding or a listener.
        /// </summary>
        public int PropertyIndex { get; set; }
        public ElementPropertySource PropertySource { get; set; }

        public object Value
        {
            get { return value; }
            // Raising PropertyChanged here is what lets the properties dialog tell that the user
            // has edited the value.
            set { this.value = value; NotifyPropertyChanged("Value"); }
        }

        public bool Delete
        {
            get { return delete; }
            set { delete = value; NotifyPropertyChanged("Delete"); }
        }

        public bool IsHoverText
        {
            get { return isHoverText; }
            set { isHoverText = value; NotifyPropertyChanged("IsHoverText"); }
        }
    }
}
