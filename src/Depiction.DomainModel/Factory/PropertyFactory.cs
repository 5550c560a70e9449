/*
 * Makes element properties for add-ins and the program (DepictionAccess.PropertyFactory).
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.Core.Entity;

namespace Depiction.DomainModel.Factory
{
    public class PropertyFactory : IPropertyFactory
    {
        /// <summary>
        /// Builds a Property from the given arguments and sets only Visible afterwards, so the
        /// other flags keep whatever values the Property constructor gives them.
        /// </summary>
        public IProperty CreateProperty(string name, string displayName, object value, IValidationRule[] validationRules, Dictionary<string, string[]> postSetActions, bool deletable, bool visible)
        {
            return new Property(name, displayName, value, validationRules, postSetActions, deletable) { Visible = visible };
        }
    }
}
