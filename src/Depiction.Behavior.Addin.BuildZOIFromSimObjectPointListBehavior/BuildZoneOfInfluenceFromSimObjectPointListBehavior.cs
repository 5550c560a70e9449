/*
 * Replaces the subscriber's zone of influence with a single point at its position. When the
 * position is missing or invalid, the element is left unchanged. The rebuild runs under the zone's
 * lock, so the clear and the new geometry happen together.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Behavior.AddinView;
using NetTopologySuite.Geometries;

namespace Depiction.Behavior.Addin.BuildZOIFromSimObjectPointListBehavior
{
    [AddIn("CreatePoint", Version = "1.0.0")]
    public class BuildZoneOfInfluenceFromSimObjectPointListBehavior : BehaviorAddinView
    {
        public override ParameterInfo[] Parameters { get { return null; } }

        public override string FriendlyName { get { return "Creates a point zone of influence"; } }
        public override string Description { get { return "Rebuild the zone of influence of the subscriber"; } }

        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            var position = subscriber.Position();
            if (position == null || !position.IsValid())
            {
                return new BehaviorResult();
            }
            lock (subscriber.ZoneOfInfluence)
            {
                subscriber.ClearZoneOfInfluence();
                // The coordinate takes longitude first as x and latitude second as y, the same
                // order the other behaviours here use.
                subscriber.ZoneOfInfluence.SetGeometry(new GeometryFactory().CreatePoint(new Coordinate(position.Longitude, position.Latitude)));
            }
            return new BehaviorResult { SubscriberHasChanged = true };
        }
    }
}
