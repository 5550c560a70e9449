/*
 * Removes a named property from a set of elements and can put the same property objects back. The
 * Property objects are captured in the constructor, so Execute and Undo act on the properties that
 * existed when the command was created.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.API.ValueObject;
using Depiction.API.ExtensionMethods;

namespace Depiction.VisualModel.Command.ElementCommand
{
    public class DeleteElementPropertyCommand : AbstractBaseCommand
    {
        private readonly string propertyName;
        /// <summary>
        /// One entry per element; Dictionary.Add throws if the same element appears twice in the
        /// constructor array.
        /// </summary>
        private readonly Dictionary<IElementInternal, Property> propertiesToRemove = new Dictionary<IElementInternal, Property>();

        public DeleteElementPropertyCommand(string PropertyName, IElementInternal[] ElementsToRemovePropertyFrom)
        {
            
            foreach (IElementInternal e in ElementsToRemovePropertyFrom)
                propertiesToRemove.Add(e, e.GetProperty(PropertyName) as Property);
            propertyName = PropertyName;
        
        }

        public string PropertyName { get { return propertyName; } }
        public bool HasPostSetActions
        {
            // True if any captured property has at least one post-set action.
            get { return propertiesToRemove.Values.Any(p => (p.PostSetActions != null) && (p.PostSetActions.Count > 0)); }
        }

        protected override CommandResult Execute()
        {
            foreach (IElementInternal element in propertiesToRemove.Keys)
                element.RemoveProperty(propertiesToRemove[element]);
            return new CommandResult(true);
        }
        
        public void Undo()
        {
            // Re-adds the exact Property instances removed by Execute, keeping their values and
            // actions.
            foreach (IElementInternal element in propertiesToRemove.Keys)
                element.AddProperty(propertiesToRemove[element]);
        }
    }
}
