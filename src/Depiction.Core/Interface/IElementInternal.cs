/*
 * Extends the public element contract with what the core needs internally: an image and its path,
 * a label, change notification raised on demand, cloning, restoring and zone-of-influence
 * handling. It also carries four action tables, for click, create, delete and zone generation,
 * along with events for interactions and for hiding the element's view. Context menu commands, an
 * icon path setter and a unique key round out the members used by the rest of the core.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Utility;
using Depiction.Core.ValueObject;
using Depiction.UI.Core.Interface;

namespace Depiction.Core.Interface
{
    public interface IElementInternal : IElement, IDeleteable, INotifyPropertyChanged, IDraggable
    {
        Image ElementImage { get; }
        string ImagePath { get; }

        ILabelElement LabelElement { get; set; }

        int NumberIncomingEdgesFired { get; set; }
        event Action<IElementInternal> DoInteraction;
        event Action<IElementView, string> OnHideElement;
        void NotifyPropertyChanged(string propertyName);
        IElementInternal Clone();

        /// <summary>
        /// Call this to set the property on the element.  This will Not raise a DoInteractionEvent.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        /// <param name="visible">This indicates whether or not the property should be visible in a property grid.</param>
        void SetRequiredProperty(string propertyName, object value, bool visible);


        /// <summary>
        /// The flag chooses whether replacing the zone of influence raises the element's change
        /// event.
        /// </summary>
        void SetZoneOfInfluence(ZoneOfInfluence zoi, bool triggerChangedEvent);
        void Restore();


        /// <summary>
        /// Each table maps an action name to string arguments, the same key and value shape that
        /// IActionRunner.RunActions takes.
        /// </summary>
        SerializableDictionary<string, string[]> ClickActions { get; set; }
        SerializableDictionary<string, string[]> CreateActions { get; set; }
        SerializableDictionary<string, string[]> DeleteActions { get; set; }
        SerializableDictionary<string, string[]> GenerateZoiActions { get; set; }
        void RunCreateActions(bool runInteractionsIfHasChanged);
        void GenerateZoiIfApplicable();
        void DeletePropertiesForCustomZoi();

        bool AddPropertiesOnImport { get; set; }
        string GetUniqueKey();

        IEnumerable<IDelegateActionCommand> ContextMenuCommands { get; }
        void SetElementIconPath(IconPath iconPath);
    }
}
