/*
 * Replaces an element's zone of influence with an octagon or circle polygon of a given radius. The
 * static constructor builds the parameter descriptions once. InternalDoBehavior reads the "Radius"
 * and "Shape" values under those same names, builds a point list through VisualizationService,
 * applies it to the subscriber, and reports the subscriber as changed. An unrecognized shape falls
 * back to a circle and sends a notification.
 */
using System.AddIn;
using System.Collections.Generic;
using System.Windows;
using Depiction.API;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.Rule;
using Depiction.API.ValueObject;
using Depiction.Behavior.AddinView;
using Depiction.API.Service;
using Depiction.API.Enums;

namespace Cyrono.Behavior.Addin.CreateShapeZOIBehavior
{
    [AddIn("CreateShape", Version = "1.0.0")]
    public class CreateShapeZOIBehavior : BehaviorAddinView
    {
        static CreateShapeZOIBehavior()
        {
            // The names declared here must match the keys InternalDoBehavior reads. Its casts
            // expect Radius to hold a Distance and Shape a string.
            parameters = new ParameterInfo[]
            {
                new ParameterInfo("Radius", typeof(Distance))
                {
                    ParameterName = "Radius",
					ParameterDescription = "The new radius for the shape",
					ValidationRules = new IValidationRule[]{
						new DataTypeValidationRule(typeof(Distance), 
							"The new radius value must be a valid distance")
					},
                },
                new ParameterInfo("Shape", typeof(string))
                {
                    ParameterName = "Shape",
                    ParameterDescription = "The type of shape to create (circle, octagon)",
                    PossibleValues = new[] { "Octagon", "Circle" },
                }
            };
        }

        /// <summary>
        /// Static and shared by every instance. Parameters returns this same array, not a copy.
        /// </summary>
        private static readonly ParameterInfo[] parameters;

        public override ParameterInfo[] Parameters
        {
            get { return parameters; }
        }

        public override string FriendlyName
        {
            get { return "Create shape"; }
        }

        public override string Description
        {
            get { return "Set the element's zone of influence to the specified shape"; }
        }

        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            // The dictionary indexer throws KeyNotFoundException if a key is absent, and the
            // direct casts throw if a stored value has another type.
            var radius = (Distance)parameterBag["Radius"];
            string shapeType = (string)parameterBag["Shape"];

            List<Point> shape;
            
            // Matching is exact and case-sensitive. Any other value, including "circle" in lower
            // case or null, takes the default branch.
            switch (shapeType)
            {
                case "Octagon":
                    shape = VisualizationService.CreateOctagon(radius.Value);
                    break;
                case "Circle":
                    shape = VisualizationService.CreateCircle(radius.Value);
                    break;
                default:
                    var error = string.Format(
                        "Element \"{0}\" has a \"Shape\" property with an invalid value: \"{1}\" . " +
                        "This could be an error in the element's .dml file. " +
                        "Will use a default zone of influence for this element.",
                        subscriber.DisplayName(), shapeType);
                    // Every branch assigns shape, so the element still gets a zone of influence
                    // after an invalid value is reported.
                    shape = VisualizationService.CreateCircle(new Distance(MeasurementSystemAndScale.Imperial, 50).Value);
                    DepictionAccess.NotificationService.SendNotification(error);
                    break;
            }

            VisualizationService.GeneratePolygonZOIFromPointList(subscriber, shape);

            // Setting SubscriberHasChanged tells the caller that the element was modified.
            BehaviorResult result = new BehaviorResult();
            result.SubscriberHasChanged = true;
            return result;
        }
    }
}
