using System;
using System.AddIn;
using System.Collections.Generic;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Behavior.AddinView;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using Depiction.API;

namespace Cyrono.Behavior.Addin.UpdateTerrainPlusStructureBehavior
{
    [AddIn("UpdateTerrainPlusStructureBehavior", Version = "1.0.0")]
    public class UpdateTerrainPlusStructureBehavior : BehaviorAddinView
    {
        private static readonly ParameterInfo[] parameters = new[]
                                                               {
                                                                   new ParameterInfo("Zone", typeof (IElement)),
                                                                   new ParameterInfo("Height", typeof (Distance))
                                                               };

        public override ParameterInfo[] Parameters
        {
            get { return parameters; }
        }

        public override string FriendlyName
        {
            get { return "Update terrain data structure"; }
        }

        public override string Description
        {
            get { return "Update terrain data structure"; }
        }

        #region Constructors
        public UpdateTerrainPlusStructureBehavior()
        {
        }

        #endregion

        /// <summary>
        /// Raises the subscriber's terrain by Height (read in meters) in every grid cell whose
        /// centre lies inside the Zone element's zone of influence.
        /// </summary>
        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            var terrain = subscriber.Query<ITerrain>(".Terrain");
            var zone = (IElement)parameterBag["Zone"];
            double height = ((Distance)parameterBag["Height"]).GetValue(MeasurementSystemAndScale.Metric);
            var structure = ((DepictionGeometry)zone.ZoneOfInfluence.Geometry).Geometry;
            var factory = new GeometryFactory();
            for (int col = 0; col < terrain.GetGridWidthInPixels(); col++)
                for (int row = 0; row < terrain.GetGridHeightInPixels(); row++)
                    if (structure.Contains(factory.CreatePoint(new Coordinate(terrain.GetLongitude(col), terrain.GetLatitude(row)))))
                        terrain.SetValueAtGridCoordinate(col, row, terrain.GetValueAtGridCoordinate(col, row) + (float)height);
            terrain.UpdateVisual();
            return new BehaviorResult { SubscriberHasChanged = true };
        }
    }

}
