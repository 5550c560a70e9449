/*
 * Applies a color map to a set of map elements, coloring each one by the value of a chosen
 * property. The command stores the elements, property name and map, and when it runs it hands them
 * to the static SetThematicMapping, which the rest of the assembly can also call directly. That
 * method filters elements by data category, looks up the property value and passes it to
 * MapColorForValue. MapColorForValue picks which color property to write from the element's
 * geometry type.
 */
using System.Collections.Generic;
using System.Windows;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command.Thematic
{
    public class SetElementVisualPropertiesThematicallyCommand : BaseModalCommand
    {
        private readonly IEnumerable<IElement> elements;
        private readonly IColorMap colorMap;
        private readonly string propertyName;

        /// <summary>
        /// Holds the inputs only; nothing is colored until the command is executed.
        /// </summary>
        public SetElementVisualPropertiesThematicallyCommand(IEnumerable<IElement> elements, string propertyName, IColorMap map)
        {
            this.elements = elements;
            this.propertyName = propertyName;
            colorMap = map;
        }

        /// <summary>
        /// Reports success in every case, even when no element was recolored.
        /// </summary>
        protected override CommandResult Execute()
        {
            SetThematicMapping(elements, propertyName, colorMap);

            return new CommandResult(true);
        }

        /// <summary>
        /// The foreach casts every item to IElementInternal, so the collection must contain only
        /// elements of that type or the loop throws an InvalidCastException.
        /// </summary>
        internal static void SetThematicMapping(IEnumerable<IElement> elements, string mappingPropName, IColorMap map)
        {
            foreach (IElementInternal element in elements)
            {
                var dataCategory = element.GetDataCategory();
                // Only Label, Object and Annotation elements are recolored; all other categories
                // are left untouched.
                if (dataCategory == DataCategory.Label || dataCategory == DataCategory.Object || dataCategory == DataCategory.Annotation)
                {
                    // With no property name, every eligible element gets the map's color for the
                    // value 0, so they all end up in the same color.
                    if (mappingPropName == null)
                    {
                        var propValue = 0;
                        MapColorForValue(element, map, propValue);
                    }
                    else
                    {
                        var propertyForMapping = element.GetProperty(mappingPropName);
                        // Elements that lack the named property are skipped rather than mapped, so
                        // they keep their current color.
                        if (propertyForMapping != null)
                        {
                            var propValue = propertyForMapping.Value;
                            MapColorForValue(element, map, propValue);
                        }
                    }
                }
            }
        }

        private static void MapColorForValue(IElementInternal element, IColorMap map, object value)
        {
            var mappedColor = map.GetColorForValue(value);
            // Polygons get a fill color, lines get a stroke color and points get a border color;
            // any other geometry type gets no color at all.
            switch (element.ZoneOfInfluence.GeometryType)
            {
                case GeometryType.Polygon:
                case GeometryType.MultiPolygon:
                    element.SetRequiredProperty("FillColor", mappedColor, true);
                    element.NotifyPropertyChanged("FillColor");
                    break;
                case GeometryType.LineString:
                case GeometryType.MultiLineString:
                    element.SetRequiredProperty("StrokeColor", mappedColor, true);
                    element.NotifyPropertyChanged("StrokeColor");
                    break;
                case GeometryType.Point:
                    {
                        element.SetRequiredProperty("BorderColor", mappedColor, true);
                        // The cast assumes GetProperty returns the concrete Property type, which
                        // is needed here to rename the property as it is shown to the user.
                        var borderColor = (Property)element.GetProperty("BorderColor");
                        borderColor.DisplayName = "Icon frame color";
                        element.NotifyPropertyChanged("BorderColor");
                        break;
                    }
            }
        }
}
}
