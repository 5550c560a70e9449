/*
 * Replaces an element's zone-of-influence geometry with the geometry stored in that same element's
 * "NewZOI" property, takes no parameters, and reports the element as changed.
 */
using Depiction.Behavior.AddinView;
using Depiction.API.Interface;
using System.Collections.Generic;
using System.AddIn;
using Depiction.API.ValueObject;

namespace Depiction.Behavior.Addin.SetZOIBehavior
{
    /// <summary>
    /// A behavior to set the ZOI of an element to a given GeoShape.
    /// </summary>
    [AddIn("SetZOI", Version = "1.0.0")]
    public class SetZOIBehavior : BehaviorAddinView
    {
        /// <summary>
        /// A new empty array is returned on each read, so callers supply no inputs and the
        /// parameter bag goes unused.
        /// </summary>
        public override ParameterInfo[] Parameters
        {
            get
            {
                return new ParameterInfo[]{
                };
            }
        }

        public override string FriendlyName
        {
            get
            {
                return "Set property value";
            }
        }

        public override string Description
        {
            get
            {
                return "Set a property value of a chosen element property";
            }
        }

        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            // The cast requires the property's value to implement IZoneOfInfluence.
            var newZoi = (IZoneOfInfluence)subscriber.GetProperty( "NewZOI" ).Value;

            // Only the geometry is copied; the subscriber keeps its existing zone object.
            subscriber.ZoneOfInfluence.SetGeometry( newZoi.Geometry );

            BehaviorResult br = new BehaviorResult();
            // Set true on every run.
            br.SubscriberHasChanged = true;
            return br;
        }
    }
}
