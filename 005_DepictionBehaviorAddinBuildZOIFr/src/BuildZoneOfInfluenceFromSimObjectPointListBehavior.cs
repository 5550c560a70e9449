using System;
using System.AddIn;
using Depiction.API.ValueObject;
using Depiction.Behavior.AddinView;

namespace Depiction.Behavior.Addin.BuildZOIFromSimObjectPointListBehavior
{
    [AddIn("CreatePoint", Version = "1.0.0")]
    public class BuildZoneOfInfluenceFromSimObjectPointListBehavior : BehaviorAddinView
    {
        public override ParameterInfo[] Parameters { get { return null; } }

        public override string FriendlyName { get { return "Creates a point zone of influence"; } }
        public override string Description { get { return "Rebuild the zone of influence of the subscriber"; } }
    }
}
