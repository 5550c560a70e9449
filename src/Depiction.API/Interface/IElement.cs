/*
 * Contract for a map element. Each element is a node in a parent and child tree that carries named
 * properties, a position, icon and image metadata, an optional zone of influence, alarms, a label
 * and added commands. It inherits a deletion event from IDeleteable and change notification from
 * INotifyPropertyChanged, and it declares separate ChildAdded and ChildRemoved events for tree
 * changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Depiction.API.Entity;
using Depiction.API.ValueObject;

namespace Depiction.API.Interface
{
    public interface IElement : IDeleteable, INotifyPropertyChanged
    {
        IElement[] Children { get; }
        IElement Parent { get; set; }

        void AddChild(IElement child);

        void RemoveChild(IElement child);
        bool SetImage(ImageObjectMetadata visual);
        /// <summary>
        /// Unlike AddChild, this places the child at a given index among Children.
        /// </summary>
        void InsertChild(int index, IElement child);
        /// <summary>
        /// Write-only: there is no getter, so label text cannot be read back through this
        /// interface.
        /// </summary>
        string LabelData { set; }
        void CreateLabel(string labelData, double labelWidth, double labelHeight);
        bool Intersects(IElement otherElement);
        Visibility Visibility { get; set; }
        ImageSource GroupIconSource { get; }
        void ClearZoneOfInfluence();
        bool RemoveProperty(IProperty propertyToRemove);
        void SetPosition(LatitudeLongitude newPosition);
        void UpdateInteractions();
        /// <summary>
        /// Properties are found either by internal name here or by display name through
        /// GetPropertyByDisplayName, which are two separate lookups.
        /// </summary>
        IProperty GetProperty(string propertyName);
        bool HasProperty(string propertyName);
        IZoneOfInfluence ZoneOfInfluence { get; }
        string ElementType { get; set; }
        string HoverText { get; }
        string HoverTextOneLine { get;}
        IProperty GetPropertyByDisplayName(string displayName);
        IProperty[] Properties { get; }
        bool IsGeoLocated { get; }
        ImageObjectMetadata ImageMetaData { get; set;  }
        ImageSource IconSource { get; }
        /// <summary>
        /// Adding and removing properties report their outcome as a bool instead of throwing
        /// through this contract.
        /// </summary>
        bool AddProperty(IProperty propertyToAdd);
        string ElementKey { get; }
        string TypeDisplayName { get; set; }
        void AddAlarm(string alarm);
        void RemoveAlarm(string alarm);
        void InvalidateIcon();
    
        event Action<IElement> ChildAdded;
        event Action<IElement> ChildRemoved;


        void SetElementIconPath(IconPath iconPath);
        /// <summary>
        /// executeAction takes an object and returns a CommandResult, and commandData is registered
        /// alongside it under displayName.
        /// </summary>
        void AddCommand(string displayName, Func<object, CommandResult> executeAction, object commandData);
    }
}
