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
        /// The cells each structure raised on a terrain, with their elevations before it, keyed by the
        /// terrain's and the structure's element keys.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<ITerrain, Dictionary<Tuple<int, int>, float>>> raisedCells =
            new Dictionary<string, KeyValuePair<ITerrain, Dictionary<Tuple<int, int>, float>>>();

        /// <summary>
        /// Raises the subscriber's terrain by Height (read in meters) in every grid cell whose
        /// centre lies inside the Zone element's zone of influence.
        /// </summary>
        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            var terrain = subscriber.Query<ITerrain>(".Terrain");
            var zone = (IElement)parameterBag["Zone"];
            double height = ((Distance)parameterBag["Height"]).GetValue(MeasurementSystemAndScale.Metric);
            RaiseTerrainUnder(terrain, subscriber.ElementKey + "/" + zone.ElementKey, ((DepictionGeometry)zone.ZoneOfInfluence.Geometry).Geometry, height);
            terrain.UpdateVisual();
            return new BehaviorResult { SubscriberHasChanged = true };
        }

        /// <summary>
        /// Puts back the elevations the structure raised when it last ran on this terrain, then raises
        /// the cells with data under the structure by height, so that a structure stands once on the
        /// ground however often it changes.
        /// </summary>
        public void RaiseTerrainUnder(ITerrain terrain, string structureKey, Geometry structure, double height)
        {
            KeyValuePair<ITerrain, Dictionary<Tuple<int, int>, float>> previous;
            if (raisedCells.TryGetValue(structureKey, out previous) && previous.Key == terrain)
                foreach (var cell in previous.Value)
                    terrain.SetValueAtGridCoordinate(cell.Key.Item1, cell.Key.Item2, cell.Value);
            var raised = new Dictionary<Tuple<int, int>, float>();
            raisedCells[structureKey] = new KeyValuePair<ITerrain, Dictionary<Tuple<int, int>, float>>(terrain, raised);
            var factory = new GeometryFactory();
            for (int col = 0; col < terrain.GetGridWidthInPixels(); col++)
                for (int row = 0; row < terrain.GetGridHeightInPixels(); row++)
                {
                    float elevation = terrain.GetValueAtGridCoordinate(col, row);
                    if (elevation == -32767f || elevation == -32768f) continue;
                    if (!structure.Contains(factory.CreatePoint(new Coordinate(terrain.GetLongitude(col), terrain.GetLatitude(row))))) continue;
                    raised[Tuple.Create(col, row)] = elevation;
                    terrain.SetValueAtGridCoordinate(col, row, elevation + (float)height);
                }
        }
    }

}
