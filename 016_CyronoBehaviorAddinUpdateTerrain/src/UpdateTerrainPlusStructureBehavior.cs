using System;
using System.AddIn;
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

    }

}
