using System;
using System.AddIn;
using Cyrono.API.AbstractObjects;
using Cyrono.API.AttachedProperties;
using Cyrono.API.DataStructures;
using Cyrono.API.GISInterface;
using Cyrono.API.GISUtil;
using Cyrono.API.Geo;
using Cyrono.API.Interface;
using Cyrono.API.ValueObject;
using Cyrono.Behavior.AddinView;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using Cyrono.API.AttachedProperties.HazardUI;
using Cyrono.API.DataStructures.TerrainTree;
using Cyrono.API;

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

    }

}
