/*
 * Decides whether a new value may be assigned to a Property in three stages. An unchanged value
 * passes at once; otherwise the property's rules run through ValidatorService, and then the value
 * must convert to exactly the property's type. The converted value itself is discarded.
 */
using System;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Service;

namespace Depiction.Core.ValueObject
{
    public class PropertyValidator
    {
        public static ValidationResult Validate(Property property, object newValue)
        {
            // Static object.Equals also counts two nulls as equal.
            if (Equals(newValue, property.Value))
            {
                return new ValidationResult() { IsValid = true };
            }

            var result = ValidatorService.Validate(property.ValidationRules, newValue);

            if (!result.IsValid)
            {
                // For example, DisplayName Depth, new value x and rule message M give: Cannot
                // change "Depth" value to "x" because:, then a blank line, then M.
                result.Message = string.Format("Cannot change \"{0}\" value to \"{1}\" because:\n\n{2}", property.DisplayName, newValue, result.Message);
                return result;
            }

            var invalidMessage = property.Name + " must be a " + AllowedElementPropertyTypes.FriendlyName(property.PropertyType);
            object convertedValue;

            try
            {
                // A thrown exception or a result of another runtime type fails; a null result also
                // lands in the catch, because GetType on null throws.
                convertedValue = DepictionTypeConverter.ChangeType(newValue, property.PropertyType);

                // This is a hack to make sure that the converstion didn't fail
                if (!convertedValue.GetType().Equals(property.PropertyType))
                {
                    return new ValidationResult() { IsValid = false, Message = invalidMessage };
                }
            }
            catch (Exception)
            {
                return new ValidationResult() { IsValid = false, Message = invalidMessage };
            }

            return result;
        }
    }
}
