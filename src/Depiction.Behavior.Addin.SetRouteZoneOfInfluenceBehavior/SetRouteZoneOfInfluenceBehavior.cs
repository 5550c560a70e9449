/*
 * Computes a route element's path over a road graph, using the route's child elements as
 * waypoints. InternalDoBehavior needs at least two waypoints and a graph in the road network's
 * "RoadGraph" property, then FindNewRoute gathers each waypoint's ".nodePosition" and asks the
 * graph's route finder for a path. A path of two or more points becomes a line-string zone of
 * influence; otherwise a freeform route is built through the waypoints. Either failure case sets
 * "Blocked", and all graph work runs under a lock on the graph object.
 */
using System.AddIn;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Depiction.API.ValueObject;
using Depiction.Behavior.AddinView;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.Enums;
using NetTopologySuite.Geometries;

namespace Depiction.Behavior.Addin.SetRouteZoneOfInfluenceBehavior
{
	/// <summary>
	/// Registers the class as the add-in named "FindRoute".
	/// </summary>
	[AddIn( "FindRoute", Version = "1.0.0" )]
	public class SetRouteZoneOfInfluenceBehavior : BehaviorAddinView
	{
		static SetRouteZoneOfInfluenceBehavior()
		{
			// The single parameter is read from the parameter bag under the key "RoadNetwork".
			parameters = new[]
			{
				new ParameterInfo( "RoadNetwork", typeof( IElement ) )
				{
					ParameterName = "Road Network",
                    ParameterDescription = "The road network to use when calculating the route"
				}
			};
		}

		public override ParameterInfo[] Parameters
		{
			get { return parameters; }
		}

		public override string FriendlyName
		{
			get { return "Find a route"; }
		}

		public override string Description
		{
			get { return "Find a route"; }
		}

		private static readonly ParameterInfo[] parameters;

		protected override BehaviorResult InternalDoBehavior( IElement subscriber, Dictionary<string, object> parameterBag )
		{
			var roadNetwork = (IElement)parameterBag[ "RoadNetwork" ];
			// With fewer than two children no route can be formed, so the route is left as is.
			if ( subscriber.Children.Length < 2 )
			{
				return new BehaviorResult();
			}

			var roadGraph = roadNetwork?.GetProperty( "RoadGraph" ).Value as IWeightedGraph;

			if ( roadGraph == null )
			{
				return new BehaviorResult();
			}

			FindNewRoute( roadGraph, subscriber.Children, subscriber );
			subscriber.UpdateInteractions();
			return new BehaviorResult();
		}

		private static void FindNewRoute( IWeightedGraph roadNetwork, IEnumerable<IElement> waypoints, IElement route )
		{
			if ( roadNetwork == null )
			{
				return;
			}

			var roadPositions = new List<LatitudeLongitude>();

			foreach ( var waypoint in waypoints )
			{
				// A waypoint that is not marked as set to a node present in the graph has its
				// latitude moved by 0.0001 before its node position is read.
				if ( !( waypoint.Query<bool>( ".IsSetToNode" ) && roadNetwork.ContainsVertex( waypoint.Query<LatitudeLongitude>( ".nodePosition" ) ) ) )
				{
					waypoint.SetPosition( new LatitudeLongitude( waypoint.Position().Latitude + .0001, waypoint.Position().Longitude ) );
				}
				var refPos = waypoint.Query<LatitudeLongitude>( ".nodePosition" );
				// One waypoint without a node position ends the method before the route or
				// "Blocked" is touched.
				if ( refPos == null )
				{
					return;
				}
				roadPositions.Add( refPos );
			}

			var freeFormRouteService = new FreeformRouteService();
			DepictionGeometry routeGeometry;
			lock (roadNetwork)
			{
				// "Blocked" is cleared first so it ends true only when this run is unroutable or
				// falls back.
				route.GetProperty( "Blocked" ).Set( false, SetWeight.Low );
				bool unroutable;
				var routeEnumerable = roadNetwork.RouteFinder.FindRoute( roadPositions, out unroutable );
				if ( routeEnumerable != null && routeEnumerable.Count >= 2 )
				{
					var geometryFactory = new GeometryFactory();
					var coordinates = new List<Coordinate>();
					foreach ( var pos in routeEnumerable )
					{
						// NetTopologySuite coordinates take X then Y, so longitude comes first.
						coordinates.Add( new Coordinate( pos.Longitude, pos.Latitude ) );
					}
					routeGeometry = new DepictionGeometry( geometryFactory.CreateLineString( coordinates.ToArray() ) );
					lock ( route.ZoneOfInfluence )
					{
						route.ClearZoneOfInfluence();
						route.ZoneOfInfluence.SetGeometry( routeGeometry );
						route.ZoneOfInfluence.StrokeColor = route.StrokeColor();
						// A 2,2 dash pattern marks an unroutable path; null gives a solid stroke.
						route.ZoneOfInfluence.StrokeDashCollection = unroutable ? new DoubleCollection { 2, 2 } : null;
					}
					if ( unroutable )
					{
						route.GetProperty( "Blocked" ).Set( true, SetWeight.Low );
					}
				}
				else
				{
					freeFormRouteService.BuildFreeformRoute( new List<IElement>( waypoints ), route );
					route.GetProperty( "Blocked" ).Set( true, SetWeight.Low );
				}
			}
		}
	}
}
