/*
 * Spreads a fluid over an elevation grid, starting at the subscriber's position, and turns the
 * wetted cells into the subscriber's zone of influence. InternalDoBehavior reads and checks the
 * inputs. It then calls InitializeVariables, ComputeFlow, ThresholdFlood and UpdateZoneOfInfluence
 * in that order, and they all share the instance fields set along the way, so one object holds one
 * run's state at a time. ComputeFlow adds flow to the seed cell once per step and pushes it
 * outward cell by cell through PropagateFlow, PropagateToNeighbors and the neighbour helpers.
 * These compare terrain height plus the fluid depth kept in flowLayer, while statusArray marks the
 * cells already handled in the current step.
 */
using System;
using System.AddIn;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using GarteTro;
using NetTopologySuite.Geometries;
using Point = System.Drawing.Point;
using ParameterInfo = Depiction.API.ValueObject.ParameterInfo;

namespace Cyrono.Behavior.Addin.SetFluidFlowZOIBehavior
{
    /// <summary>
    /// The attribute makes the class discoverable by the System.AddIn pipeline under the name
    /// FluidFlow.
    /// </summary>
    [AddIn("FluidFlow", Version = "1.0.0")]
    public class FluidFlow : Depiction.Behavior.AddinView.BehaviorAddinView
    {
        /// <summary>
        /// The keys given first here (Terrain, FlowRate, TotalSupply and TotalTime) are the keys
        /// InternalDoBehavior reads from parameterBag. It casts their values to ITerrain (with as),
        /// Volume, Volume and double.
        /// </summary>
        private static readonly ParameterInfo[] parameters =
        {
            new ParameterInfo("Terrain", typeof(ITerrain))
            {
                ParameterDescription = "Elevation Data",
                ParameterName = "The elevation data to use when calculating the flow"
            },
            new ParameterInfo("FlowRate", typeof(Volume))
            {
                ParameterDescription = "The fluid flow rate in gallons per minute",
                ParameterName = "Flow rate (gallons per minute)"
            },
            new ParameterInfo("TotalSupply", typeof(Volume))
            {
                ParameterDescription = "The total supply of fluid available (gallons)",
                ParameterName = "Total Supply (gallons)"
            },
            new ParameterInfo("TotalTime", typeof(double))
            {
                ParameterDescription = "Duration of flow (minutes)",
                ParameterName = "Duration of flow (minutes)"
            },
        };

        /// <summary>
        /// Returns the same static array on every call, so an entry changed through one instance is
        /// changed for all of them.
        /// </summary>
        public override ParameterInfo[] Parameters { get { return parameters; } }

        /// <summary>
        /// Set afresh from TotalSupply on each run. It is false when the supply is zero, and then
        /// ComputeFlow stops on TotalTime alone.
        /// </summary>
        private bool totalSupplySpecified = true;

        #region Constructor

        public FluidFlow() 
        {
        }

        #endregion Constructor

        public override string FriendlyName { get { return "Calculate a river flood"; } }
        public override string Description { get { return "Calculate a river flood"; } }
        
        //1 m^3 = 264.172052358 gallons
        private const double MCubedToGallons = 264.172052358; 
        /// <summary>
        /// Works out to -32767, the terrain value that marks a cell with no height; such cells are
        /// never spread from and never given fluid.
        /// </summary>
        private const double NODATA = short.MinValue + 1;
        
        /// <summary>
        /// Fluid depth per cell on the terrain's grid, held in the coverage's elevation values. It
        /// is created by InitializeVariables and disposed at the end of InternalDoBehavior, so it
        /// exists only during one run.
        /// </summary>
        private Coverage flowLayer;
        
        private ITerrain terrain;
        private Volume flowRate;
        /// <summary>
        /// Holds cubic metres, not gallons, from InitializeVariables onward.
        /// </summary>
        private double flowRateGallons;
        /// <summary>
        /// Supply left in cubic metres; it is lowered by one step's flow after each step, but only
        /// while totalSupplySpecified.
        /// </summary>
        private double fluidAvailable;
        /// <summary>
        /// Square of the terrain's grid resolution; dividing a volume by it gives the depth that
        /// volume reaches on one cell.
        /// </summary>
        private double gridArea;
        private double gridResolution;
        private int gridWidthInPixels;
        private int gridHeightInPixels;
        private LatitudeLongitude seedPosition;
        /// <summary>
        /// Equal to gridArea / 1000, so smallestFluidVolume / gridArea, the depth threshold used
        /// throughout, is 0.001 whatever the resolution.
        /// </summary>
        private double smallestFluidVolume;
        /// <summary>
        /// One flag per cell, at index row * width + column. A cell is set to 1 once it has been
        /// spread from or given fluid in the current step, which stops GetNeighborsElevation from
        /// offering it again; ResetStatus clears the flags after each step.
        /// </summary>
        private int[] statusArray;
        private float[] pixelWeights;
        /// <summary>
        /// Grid column and row of the subscriber's position, the single cell where fluid enters.
        /// </summary>
        private int testSeedColumn;
        private int testSeedRow;
        /// <summary>
        /// Set to 1.0, so each step adds one unit of the per-minute flow rate and TotalTime counts
        /// steps.
        /// </summary>
        private double timeIncrement;
        
        private Volume totalSupply;
        /// <summary>
        /// Holds cubic metres from InitializeVariables until ThresholdFlood multiplies it back into
        /// gallons.
        /// </summary>
        private double totalSupplyGallons;
        /// <summary>
        /// Duration in steps; when it is zero, a specified supply alone decides when ComputeFlow
        /// stops.
        /// </summary>
        private double totalTime;

        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            totalSupply = (Volume)parameterBag["TotalSupply"];
            totalSupplyGallons = totalSupply.GetValue(MeasurementSystemAndScale.Imperial);
            if (totalSupplyGallons != 0)
            {
                totalSupplySpecified = true;
            }
            else
            {
                totalSupplySpecified = false;
            }

            flowRate = (Volume)parameterBag["FlowRate"];
            flowRateGallons = flowRate.GetValue(MeasurementSystemAndScale.Imperial);
            // A zero or negative rate ends the run with an unchanged result, so every later step
            // can rely on a positive flow.
            if (flowRateGallons <= 0)
            {
                DepictionAccess.NotificationService.SendNotification(
                    "Fluid flow calculations require a positive value for flow rate. Please fix that and try again.");
                return new BehaviorResult();
            }

            totalTime = (double)parameterBag["TotalTime"];

            //Compute our Zone of Influence only if the subscriber has valid Latitude and Longitude
            if (subscriber.Position() == null || !subscriber.Position().IsValid())
            {
                return new BehaviorResult();
            }

            if (totalSupplyGallons == 0 && flowRateGallons == 0)
            {
                return new BehaviorResult();
            }

            // Cast with as, so a value of any other type arrives here as null.
            terrain = parameterBag["Terrain"] as ITerrain;
            seedPosition = new LatitudeLongitude(subscriber.Position().Latitude, subscriber.Position().Longitude);
            
            // Must run before ComputeFlow: it builds flowLayer, finds the seed cell, sets the grid
            // constants and converts both volumes to cubic metres.
            InitializeVariables();
            
            DepictionAccess.NotificationService.SendNotification(
                string.Format("Fluid flow calculations may take many minutes...", subscriber),
                15);
            
            ComputeFlow();

            // The threshold works out to a depth of 0.001, since smallestFluidVolume is gridArea /
            // 1000.
            ThresholdFlood((float)(smallestFluidVolume / gridArea));

            // Outlines flowLayer at the same 0.001 threshold, which the cells ThresholdFlood set
            // to 1.0 exceed.
            UpdateZoneOfInfluence(subscriber);

            flowLayer.Dispose();

            var result = new BehaviorResult();
            // Reported even when UpdateZoneOfInfluence returned early without touching the zone.
            result.SubscriberHasChanged = true;
            return result;
        }

        /// <summary>
        /// Turns the outline coordinates that ConvertRasterToPolygon gives for cells above the
        /// depth threshold into a NetTopologySuite polygon. That polygon becomes the element's zone
        /// of influence, coloured with the element's own fill and stroke.
        /// </summary>
        private void UpdateZoneOfInfluence(IElement FlowElement)
        {
            if (FlowElement == null)
            {
                throw new ArgumentNullException("FlowElement");
            }

			GeometryFactory geometryFactory = new GeometryFactory();
			ArrayList coords = new ArrayList();
            
            //A list of coordinates that outline the polygons
			flowLayer.ConvertRasterToPolygon(smallestFluidVolume / gridArea, coords);
			double resolution = terrain.GetGridResolution();
            //Cast the coordinates of the grid to longitude and latitude by computing the Coordinate for a test seed point
            double testSeedPointLon = flowLayer.GetLongitude(testSeedColumn, testSeedRow, gridWidthInPixels, gridHeightInPixels);
            double testSeedPointLat = flowLayer.GetLatitude(testSeedColumn, testSeedRow, gridWidthInPixels, gridHeightInPixels);
            List<LatitudeLongitude>[] polygons = 
                GeoProcessor.ConvertToPolygon(coords, testSeedPointLon, testSeedPointLat, resolution);
            
            
			// A null result leaves the old zone of influence in place, because clearing happens
			// only after this check.
			if (polygons == null)
				return;

			FlowElement.ClearZoneOfInfluence();
			
			// Only the first list becomes the shell; every later list becomes a hole in it.
			LinearRing shell = null;
			List<LinearRing> holes = new List<LinearRing>();
            
			for (int index = 0; index < polygons.Length; index++)
			{
                //Check for whether the Linear Ring coordinate lists are closed
			    if (!GeoProcessor.IsCoordinateListClosed(polygons[index]))
			    {
			        List<LatitudeLongitude> tmpList = polygons[index];
                    //If not closed, then add the first LatitudeLongitude point to the end of the list
                    polygons[index].Add(new LatitudeLongitude(tmpList[0].Latitude, tmpList[0].Longitude));
                }

				if (index == 0)
				{
				    var shellCoords = new CoordinateList();
				    foreach (LatitudeLongitude point in polygons[index])
				    {
				        // NetTopologySuite's Coordinate takes x then y, so longitude goes first.
				        shellCoords.Add(new Coordinate(point.Longitude, point.Latitude));
				    }

				    shell = geometryFactory.CreateLinearRing(shellCoords.ToArray());
                }
				else
				{
                    CoordinateList holeCoords = new CoordinateList();
                    foreach (LatitudeLongitude point in polygons[index])
                    {
                        holeCoords.Add(new Coordinate(point.Longitude, point.Latitude));
                    }
				    holes.Add(geometryFactory.CreateLinearRing(holeCoords.ToArray()));
				}
			}
			
            //Convert the ZoneOfInfluence from the RasterData
            FlowElement.ZoneOfInfluence.FillColor = FlowElement.FillColor();
			FlowElement.ZoneOfInfluence.StrokeColor = FlowElement.StrokeColor();
            FlowElement.ZoneOfInfluence.SetGeometry(geometryFactory.CreatePolygon(shell, holes.ToArray()));
        }

        /// <summary>
        /// Sizes flowLayer and the per-cell arrays to the terrain grid and sets the run's
        /// constants. It also converts the two volume fields in place, so it must run exactly once
        /// per run, after InternalDoBehavior has read them.
        /// </summary>
        private void InitializeVariables()
        {
            gridWidthInPixels = terrain.GetGridWidthInPixels();
            gridHeightInPixels = terrain.GetGridHeightInPixels();
            LatitudeLongitude geographicTopLeftCorner = terrain.GetTopLeftPosition();
            LatitudeLongitude geographicBottomRightCorner = terrain.GetBottomRightPosition();
            
            flowLayer = new Coverage();
            flowLayer.Create(geographicBottomRightCorner.Latitude, geographicTopLeftCorner.Latitude,
                geographicBottomRightCorner.Longitude, geographicTopLeftCorner.Longitude, 
                gridWidthInPixels, gridHeightInPixels, true, 0, "", 1);
            
            // Row comes from latitude and column from longitude; together they give the single
            // seed cell.
            testSeedRow = terrain.GetRow(seedPosition.Latitude);
            testSeedColumn = terrain.GetColumn(seedPosition.Longitude);
            
            gridResolution = terrain.GetGridResolution();
            
            gridArea = gridResolution * gridResolution;
            statusArray = new int[gridWidthInPixels * gridHeightInPixels];
            int totalIterations = gridWidthInPixels * gridHeightInPixels;
            for (int i = 0; i < totalIterations; i++)
            {
                statusArray.SetValue(0, i);
            }
            pixelWeights = new float[gridWidthInPixels * gridHeightInPixels];

            for (int i = 0; i < totalIterations; i++)
            {
                pixelWeights.SetValue(1.0f, i);
            }

            // With a resolution of 10, gridArea is 100 and this is 0.1, which makes the depth
            // threshold smallestFluidVolume / gridArea equal to 0.001.
            smallestFluidVolume = gridArea / 1000.0;

            // For example, 2641.72052358 gallons becomes 10 cubic metres here.
            totalSupplyGallons = ConvertGallonsToMetersCubed(totalSupplyGallons);
            flowRateGallons = ConvertGallonsToMetersCubed(flowRateGallons);
            timeIncrement = 1.0;
        }


        // This loops over all pixels and if they are >= threshold we replace them with 1.0f and ignore the rest
        private void ThresholdFlood(double threshold)
        {
            double totalFluidVolume = 0;
            for (int x = 0; x < gridWidthInPixels; x++)
            {
                for (int y = 0; y < gridHeightInPixels; y++)
                {
                    totalFluidVolume += flowLayer.GetElevationFromGridCoordinates(x, y) * gridArea;

                    // Cells below the threshold keep their small depth rather than being set to
                    // zero.
                    if (flowLayer.GetElevationFromGridCoordinates(x, y) >= threshold)
                    {
                        flowLayer.SetElevationValue(x, y, 1.0f);
                    }
                }
            }
            totalFluidVolume *= MCubedToGallons;

            if (totalSupplyGallons <= 0)
            {
                totalSupplyGallons = flowRateGallons * totalTime * MCubedToGallons;
            }
            else
            {
                totalSupplyGallons *= MCubedToGallons;
            }
        }

        /// <summary>
        /// Runs the flow in steps. Each step adds one step's volume, as a depth, to the seed cell,
        /// spreads it through PropagateFlow, clears the step marks and counts down the supply. For
        /// example, with a supply of 10 cubic metres, 1 per step and TotalTime 0, fluidAvailable
        /// falls 10, 9, and so on, and first drops below zero after the 11th step, which is when
        /// the loop stops.
        /// </summary>
        private void ComputeFlow()
        {
            double elapsedTime = 0;
            fluidAvailable = totalSupplyGallons;
            // One step's volume in cubic metres, since flowRateGallons was converted and
            // timeIncrement is 1.
            double flowPerIncrement = flowRateGallons * timeIncrement;
            ArrayList seedPoints = new ArrayList();
            GetSeedPoints(seedPoints);
            int seedCount = seedPoints.Count;

            // When no supply is given, fluidAvailable stays 0 and this condition is always true,
            // so the check at the end of the body decides when to stop.
            while (fluidAvailable >= 0 || elapsedTime < totalTime)
            {
                for (int i = 0; i < seedCount; i++)
                {
                    Point seed = (Point)seedPoints[i];
                    // Volume over cell area gives the depth added: with 1 cubic metre per step and
                    // a gridArea of 100, the seed cell gains 0.01 per step.
                    flowLayer.AddElevationValue(seed.X, seed.Y, (float)(flowPerIncrement / gridArea) / seedCount);
                }

                for (int i = 0; i < seedCount; i++)
                {
                    Point seed = (Point)seedPoints[i];
                    try
                    {
                        PropagateFlow(seed.X, seed.Y);
                    }
                    catch (IndexOutOfRangeException)
                    {
                        // An out-of-range index while spreading ends the whole computation, and
                        // flowLayer keeps whatever depths it holds at that point.
                        return;
                    }
                }

                // Clears the step's marks so the next step can spread through the same cells
                // again.
                ResetStatus();
                elapsedTime += timeIncrement;
                if (totalSupplySpecified)
                {
                    fluidAvailable -= flowPerIncrement;
                }

                // Stops when a specified supply is used up, or when TotalTime is reached. The
                // exception is a specified supply with TotalTime zero, where only the supply
                // counts. With no supply and TotalTime 0, one step still runs, because elapsedTime
                // is already 1 by this point.
                if ((totalSupplySpecified && fluidAvailable < 0) || ((!totalSupplySpecified || totalTime > 0) && elapsedTime >= totalTime))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Spreads fluid depth-first from one cell. Each cell that passes EndCondition is marked
        /// and shares its depth with its lower neighbours through PropagateToNeighbors, and those
        /// neighbours are then spread from in turn.
        /// </summary>
        private void PropagateFlow(int seedColumn, int seedRow)
        {
            // Cells still to spread from, the next on top: the neighbours of a cell are pushed in
            // reverse so that each is spread from, with all it reaches, before the next one.
            var pending = new Stack<Point>();
            pending.Push(new Point(seedColumn, seedRow));
            while (pending.Count > 0)
            {
                Point cell = pending.Pop();
                seedColumn = cell.X;
                seedRow = cell.Y;

                // EndCondition skips a cell that has too little fluid, has no terrain height, or
                // has no unmarked neighbour lower than its surface.
                if (EndCondition(seedColumn, seedRow))
                {
                    continue;
                }

                double seedElevation = flowLayer.GetElevationFromGridCoordinates(seedColumn, seedRow);
                // Marked before GetNeighborDifferences so the cell is not listed as its own
                // neighbour in the 3x3 block.
                statusArray.SetValue(1, (seedRow * gridWidthInPixels) + seedColumn);

                var differences = new List<double>();
                GetNeighborDifferences(differences, seedColumn, seedRow);

                // Empty when every neighbour is higher, marked, off the grid or NODATA.
                if (differences.Count == 0)
                {
                    continue;
                }

                try
                {
                    PropagateToNeighbors(differences, seedElevation, seedColumn, seedRow);
                }
                catch (IndexOutOfRangeException)
                {
                    // When the split fails, this cell's neighbours are not queued.
                    continue;
                }

                // Triples are (difference, column, row), and i walks backward from the start of
                // the last triple.
                for (int i = differences.Count - 3; i >= 0; i -= 3)
                {
                    pending.Push(new Point((int)differences[i + 1], (int)differences[i + 2]));
                }
            }
        }

        /// <summary>
        /// Shares the cell's fluid depth, passed in as flowQuantity, between the cell and the
        /// neighbours listed in differences, and marks each of those neighbours as handled for this
        /// step.
        /// </summary>
        private void PropagateToNeighbors(IList<double> differences, double flowQuantity, int seedColumn, int seedRow)
        {
            int totalNeighbors = differences.Count / 3; //accounting for 3 array data; difference + coordinates.
            double normalizationConstant = 0;

            for (int i = 0; i < differences.Count; i += 3)
            {
                if (differences[i] >= 0)
                {
                    normalizationConstant += differences[i];
                }
            }

            bool isOutward = false;

            // When the drops to the neighbours sum to less than 0.1, the ground is treated as
            // nearly flat and the depth is shared evenly.
            if (normalizationConstant < 0.1) //0.1 is the precision.
            {
                // outward propagation. 
                isOutward = true;
            }

            if (!isOutward)
            {
                //inward propagation.
                float setQuantity = (float)(smallestFluidVolume / gridArea);

                if (flowQuantity < setQuantity)
                {
                    setQuantity = (float)flowQuantity;
                }

                flowLayer.SetElevationValue(seedColumn, seedRow, setQuantity);
                flowQuantity -= setQuantity;

                // There is nothing left to share when the cell's depth was already below the
                // threshold.
                if (flowQuantity <= 0)
                {
                    return;
                }

                // A neighbour with a zero drop receives nothing but is still marked.
                for (int i = 0; i < differences.Count; i += 3)
                {
                    double proportionateSplit = flowQuantity * (float)differences[i] / normalizationConstant;
                    flowLayer.AddElevationValue((int)differences[i + 1], (int)differences[i + 2],
                    (float)proportionateSplit);
                    statusArray.SetValue(1, (gridWidthInPixels * (int)differences[i + 2]) + (int)differences[i + 1]);
                }
            }
            else
            {
                // For example, a depth of 0.9 with two neighbours gives 0.3 each to the cell and
                // to both neighbours.
                double uniformSplit = flowQuantity / (1 + totalNeighbors);
                flowLayer.SetElevationValue(seedColumn, seedRow, (float)uniformSplit);
                for (int i = 0; i < differences.Count; i += 3)
                {
                    flowLayer.AddElevationValue((int)differences[i + 1], (int)differences[i + 2], (float)uniformSplit);
                    statusArray.SetValue(1, (gridWidthInPixels * (int)differences[i + 2]) + (int)differences[i + 1]);
                }
            }
        }
        
        //To get a positive value, the neighbor and the new cell of interest must both have positive values together
        private void GetNeighborDifferences(IList differences, int seedColumn, int seedRow)
        {
            // Repeats EndCondition's first two checks, so for a cell that has already passed them
            // this method only builds the list.
            double seedElevation = flowLayer.GetElevationFromGridCoordinates(seedColumn, seedRow);
            //If the current elevation of the spread is less than a certain threshold, then we return otherwise continue.
            if (seedElevation <= (smallestFluidVolume / gridArea))
            {
                return;
            }

            double seedHeight = terrain.GetValueAtGridCoordinate(seedColumn, seedRow);

            if (seedHeight == NODATA)
            {
                //If the height is the NODATA value, then we return. Otherwise, it's not NODATA, and we continue.
                return;
            }
            
            //else, get the neighbor's elevation and the fluid passed.
            List<double> neighborElevation = new List<double>();
            
            GetNeighborsElevation(neighborElevation, seedColumn, seedRow);

            for (int i = 0; i < neighborElevation.Count; i += 3)
            {
                // Drop from this cell's surface (terrain plus fluid) to the neighbour's surface.
                // Zero drops are kept too, so a level neighbour can still be listed.
                double difference = (seedElevation + seedHeight) - neighborElevation[i];

                if (difference >= 0)
                {
                    //If a difference in the sum is larger than 0, we save it along with the two coordinates for representation.
                    differences.Add(difference);
                    differences.Add(neighborElevation[i + 1]); //column, x, etc
                    differences.Add(neighborElevation[i + 2]); //row, y, etc
                }
            }
        }

        /// <summary>
        /// Appends a (surface, column, row) triple for each cell in the 3x3 block around the given
        /// cell, the centre included, that is on the grid, has a terrain height and is not marked.
        /// Surface means terrain height plus fluid depth.
        /// </summary>
        private void GetNeighborsElevation(IList nElevation, int seedCol, int seedRow)
        {
            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    // The bounds tests come first, and && stops at the first false, so the terrain
                    // and status lookups only happen for cells on the grid.
                    if(seedCol + i >=0 && seedCol + i < gridWidthInPixels 
                        && seedRow + j >= 0 && seedRow + j < gridHeightInPixels //boundaries
                        && terrain.GetValueAtGridCoordinate(seedCol+i, seedRow+j) != NODATA //no data area
                        && ((int)statusArray.GetValue(((seedRow + j) * gridWidthInPixels) + seedCol + i) != 1)) //spreaded area.
                    {
                        nElevation.Add((double)(terrain.GetValueAtGridCoordinate(seedCol + i, seedRow + j) + flowLayer.GetElevationFromGridCoordinates(seedCol + i, seedRow + j)));
                        nElevation.Add((double)(seedCol + i));
                        nElevation.Add((double)(seedRow + j));
                    }
                }
            }
        }

        /// <summary>
        /// True when the cell should not spread: its depth is at or below 0.001, its terrain is
        /// NODATA, or no listed neighbour's surface is strictly lower than its own. The unmarked
        /// centre can appear in the list, but its surface equals the cell's own and so never counts
        /// as lower.
        /// </summary>
        private bool EndCondition(int seedColumn, int seedRow)
        {
            double seedElevation = flowLayer.GetElevationFromGridCoordinates(seedColumn, seedRow);
            //If the current elevation of the spread is less than a certain threshold, then we return otherwise continue.
            if (seedElevation <= (smallestFluidVolume / gridArea))
            {
                return true;
            }

            double seedHeight = terrain.GetValueAtGridCoordinate(seedColumn, seedRow);
            
            if (seedHeight == NODATA)
            {
                //If the height is the NODATA value, then we return. Otherwise, it's not NODATA, and we continue.
                return true;
            }
           
            //else, get the neighbor's elevation and the fluid passed.
            List<double> neighborElevation = new List<double>();
            GetNeighborsElevation(neighborElevation, seedColumn, seedRow);

            bool finished = true;

            for (int i = 0; i < neighborElevation.Count; i += 3)
            {
                // Strictly lower is required here, while GetNeighborDifferences also keeps level
                // neighbours once a cell has passed this check.
                if (seedElevation + seedHeight > neighborElevation[i])
                {
                    finished = false;
                    break;
                }
            }

            return finished;
        }

        /// <summary>
        /// Only one seed is added, the subscriber's cell, so seedCount in ComputeFlow is 1.
        /// </summary>
        private void GetSeedPoints(IList seedPoints)
        {
            int seedColumn = testSeedColumn;
            int seedRow = testSeedRow;
            seedPoints.Add(new Point(seedColumn, seedRow));
        }

        private void ResetStatus()
        {
            int totalIterations = gridWidthInPixels * gridHeightInPixels;
            for (int i = 0; i < totalIterations; i++)
            {
                statusArray.SetValue(0, i);
            }
        }

        private static double ConvertGallonsToMetersCubed(double gallons)
        {
            // For example, 264.172052358 gallons gives 1 cubic metre.
            return gallons / MCubedToGallons;
        }
    }
}
