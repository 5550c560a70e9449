/*
 * A named, typed value on an element. Setting it validates the new value against the property's
 * rules and type, keeps the weight of the set, and runs the post-set actions of the property on its
 * element through CommonData.ActionRunner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;
using Depiction.Core.ValueObject;

namespace Depiction.Core.Entity
{
    /// <summary>
    /// An element's property. Its value changes only through Set (validated, weighted, may notify),
    /// ChangePropertyValue and RestoreDefaultValue (neither validates nor notifies).
    /// </summary>
    public class Property : IProperty
    {
        private object value;

        /// <summary>
        /// The first value is also the default and fixes PropertyType. For example, ("Speed", "",
        /// 5) gives DisplayName "Speed" and PropertyType Int32, while a null value gives object.
        /// Null rules and actions become empty, so Set and Clone need no null checks.
        /// </summary>
        public Property(string name, string displayName, object value, IValidationRule[] validationRules, Dictionary<string, string[]> postSetActions, bool deletable)
        {
            Name = name;
            DisplayName = string.IsNullOrEmpty(displayName) ? name : displayName;
            this.value = value;
            DefaultValue = value;
            PropertyType = value == null ? typeof(object) : value.GetType();
            ValidationRules = validationRules ?? new IValidationRule[0];
            PostSetActions = postSetActions ?? new Dictionary<string, string[]>();
            Deletable = deletable;
            Editable = true;
            Visible = true;
            CanSerializeToXml = true;
            SetWeight = SetWeight.Add;
        }

        /// <summary>
        /// Shorthand for a deletable property with no validation rules and no post-set actions.
        /// </summary>
        public Property(string name, string displayName, object value) : this(name, displayName, value, null, null, true)
        {
        }

        public object Value { get { return value; } }
        public object DefaultValue { get; private set; }
        public bool Editable { get; set; }
        public bool Visible { get; set; }
        public bool DeleteIfEditZoi { get; set; }
        public bool Deletable { get; private set; }
        public SetWeight SetWeight { get; private set; }
        public Type PropertyType { get; set; }
        public string Name { get; private set; }
        public string DisplayName { get; set; }
        public int PropertyIndex { get; set; }
        public ElementPropertySource PropertySource { get; set; }
        public IElement Element { get; set; }
        public bool CanSerializeToXml { get; set; }
        public bool IsHoverText { get; set; }

        public IValidationRule[] ValidationRules { get; private set; }

        /// <summary>
        /// Actions run on the element after each set, by action name with their arguments.
        /// </summary>
        public Dictionary<string, string[]> PostSetActions { get; private set; }

        /// <summary>
        /// A plain Set counts as a user edit and runs the post-set actions.
        /// </summary>
        public ValidationResult Set(object newValue)
        {
            return Set(newValue, SetWeight.User);
        }

        /// <summary>Gives the property the value and the value's type.</summary>
        public void ChangePropertyValue(object newValue)
        {
            // Skips validation, the set weight and notification. A null newValue throws here
            // before anything changes.
            PropertyType = newValue.GetType();
            value = newValue;
        }

        public ValidationResult Set(object newValue, SetWeight newSetWeight)
        {
            return Set(newValue, true, newSetWeight);
        }

        public ValidationResult Set(object newValue, bool runPostEdit, SetWeight newSetWeight)
        {
            // A failed validation returns before the value or the weight is touched.
            var result = PropertyValidator.Validate(this, newValue);
            if (!result.IsValid)
                return result;

            // The change is judged on the raw new value, before conversion. With value 5 (int),
            // setting "5" counts as changed even though the converted value is still 5.
            var changed = !Equals(newValue, value);
            value = DepictionTypeConverter.ChangeType(newValue, PropertyType);
            // The weight is recorded even when the value does not change.
            SetWeight = newSetWeight;

            if (!changed)
                return result;

            // The element is notified only if it implements IElementInternal. Actions run only if
            // runPostEdit is true, the property has an element, there is at least one action and a
            // runner is plugged in.
            var element = Element as IElementInternal;
            if (element != null)
                element.NotifyPropertyChanged(Name);
            if (runPostEdit && Element != null && PostSetActions.Count > 0 && CommonData.ActionRunner != null)
                CommonData.ActionRunner.RunActions(Element, PostSetActions, true);
            return result;
        }

        /// <summary>
        /// PropertyType, the set weight and the element are left as they are, and no one is
        /// notified.
        /// </summary>
        public void RestoreDefaultValue()
        {
            value = DefaultValue;
        }

        public IProperty Clone()
        {
            // Each action's argument array is copied, so editing the clone's arguments leaves this
            // property's arguments alone. The validation rules array is shared. Element is not
            // copied, so the clone's Set neither notifies nor runs actions until an element is
            // assigned.
            var actions = PostSetActions.ToDictionary(a => a.Key, a => (string[])a.Value.Clone());
            // The initializer puts back the DefaultValue and PropertyType that the constructor
            // would otherwise take from the current value.
            return new Property(Name, DisplayName, value, ValidationRules, actions, Deletable)
                       {
                           DefaultValue = DefaultValue,
                           Editable = Editable,
                           Visible = Visible,
                           DeleteIfEditZoi = DeleteIfEditZoi,
                           SetWeight = SetWeight,
                           PropertyType = PropertyType,
                           PropertyIndex = PropertyIndex,
                           PropertySource = PropertySource,
                           CanSerializeToXml = CanSerializeToXml,
                           IsHoverText = IsHoverText
                       };
        }

        /// <summary>
        /// For example, "Speed=5".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}={1}", Name, value);
        }
    }
}
