/*
 * Gives a route element its start and end waypoints when it has fewer than two children. Both are
 * made as RouteWaypoint elements, named, given icons and a size, and hidden from the delete menu.
 * The start sits at the route's position and the end 600.0 metric units away by TranslatePosition.
 * Afterwards it warns the user if no element is tagged RoadNetwork and the route has no Freeform
 * property, and it returns an empty result in every case.
 */
using System.AddIn;
using System.Collections.Generic;
using Depiction.API;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.Behavior.AddinView;
using Depiction.API.ValueObject;
using Depiction.API.Enums;
using Depiction.API.Service;

namespace Depiction.Behavior.Addin.CreateRouteChildrenBehavior
{
	[AddIn("CreateRouteChildren", Version = "1.0.0")]
	public class CreateRouteChildrenBehavior : BehaviorAddinView 
	{
		
		public override ParameterInfo[] Parameters
		{
			// No parameters are declared, and InternalDoBehavior never reads its parameter bag.
			get { return null; }
		}

		public override string FriendlyName
		{
			get { return "Create route children"; }
		}

		public override string Description
		{
			get { return "Create the start and end nodes of a route."; }
		}

		protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
		{
			// A route that already has two or more children gets nothing new. One with a single
			// child still gets both waypoints, ending with three children.
			if (subscriber.Children.Length < 2)
			{
				var newElements = new List<IElement>();

                IElement routeStart =
                    DepictionAccess.Librarian.CreateElement("Depiction.Plugin.RouteWaypoint");
                // The child is attached before the ElementType assignment below reads
                // routeEnd.Parent.
                subscriber.AddChild(routeStart);
                routeStart.GetProperty("DisplayName").Set("Route start", SetWeight.NextStrongest);
                routeStart.GetProperty("IconPath").Set("xaml:Depiction.RouteStart",SetWeight.NextStrongest);
                routeStart.AddProperty(DepictionAccess.PropertyFactory.CreateProperty("IconSize", "IconSize", 24.0, null, null, false, false));
                routeStart.AddProperty(DepictionAccess.PropertyFactory.CreateProperty("ShowDeleteInContextMenu", string.Empty, false, null, null, false, false));
				
                IElement routeEnd =
                    DepictionAccess.Librarian.CreateElement("Depiction.Plugin.RouteWaypoint");
                subscriber.AddChild(routeEnd);
                routeEnd.GetProperty("DisplayName").Set("Route end", SetWeight.NextStrongest);
                routeEnd.GetProperty("IconPath").Set("xaml:Depiction.RouteEnd", SetWeight.NextStrongest);
                routeEnd.AddProperty(DepictionAccess.PropertyFactory.CreateProperty("IconSize", "IconSize", 24.0, null, null, false, false));
                routeEnd.AddProperty(DepictionAccess.PropertyFactory.CreateProperty("ShowDeleteInContextMenu", string.Empty, false, null, null, false, false));

				// Both waypoints take the route's own ElementType.
				routeEnd.ElementType = routeStart.ElementType = routeEnd.Parent.ElementType;
				newElements.AddRange(new[] { routeStart, routeEnd });

                routeStart.SetPosition(subscriber.Position());
                routeEnd.SetPosition(subscriber.Position().TranslatePosition(600.0,0.0, MeasurementSystemAndScale.Metric));

                // Freeform routes skip the road network warning.
                if (DepictionAccess.Depiction.GetFirstElementByTag("RoadNetwork") == null && !subscriber.HasProperty("Freeform"))
                {
                    DepictionAccess.NotificationService.SendNotification("There is currently no road network in your Depiction.  Please add a road network to find a new route.");
                }
			}


			return new BehaviorResult();
		}
	}
}
