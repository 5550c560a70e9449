/*
 * Lets selected map layers show only inside a movable rectangle or circle, and reports the
 * window's centre, size and how many items it covers. When the canvas is placed on a panel, a clip
 * controller is created from the stored pixel extent. BindClipRegions then binds the clip of each
 * displayer to that controller's geometry and pushes every stored setting into it. Size setters
 * convert between map distance and canvas pixels through VisualAccess.PixelConverter, so a pixel
 * converter and a clip controller must exist before they run. Saving writes the extent divided by
 * 100 with the converter offset added; loading multiplies it back, and CorrectExtent removes the
 * offset.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.API.ExtensionMethods;
using Depiction.Core;
using Depiction.Core.Interface;
using Depiction.Core.NonWPFConverters;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.RevealerStuff;
using Depiction.UIElements;
using Depiction.UIElements.DepictionItemsControls;
using Depiction.UIElements.RevealerControls;
using Depiction.VisualModel.Command.RevealerCommand;
using Point=System.Windows.Point;
using Geometry = System.Windows.Media.Geometry;
using NetTopologySuite.Geometries;
namespace Depiction.VisualModel.NewWPFOverrides
{
    public class DepictionRevealerCanvas :  DepictionCanvas, IRevealer
    {

        #region constants
        /// <summary>
        /// The opacity setter clamps to these bounds, and Maximize reuses MAXOPACITY as the
        /// fraction of the viewport the window fills.
        /// </summary>
        public const double MAXOPACITY = .9;
        public const double MINOPACITY = .1;
        private const double DEFAULTOPACITY = .7;
        #endregion

        /// <summary>
        /// Shared by all instances: the number the next new revealer gets, raised past every loaded
        /// instanceNumber so names are not reused.
        /// </summary>
        private static int nextRevealerNumber = 1;
        private int instanceNumber;

        #region fields
        /// <summary>
        /// Window position in canvas pixels, used to build the clip controller and saved while no
        /// controller exists; once a controller exists, clipper.Rect is saved instead.
        /// </summary>
        private Rect revealerExtent;
        
        private string revealerId = Guid.NewGuid().ToString();
        private IClipController clipper;
        private double height;
        private bool rectShape = true;
        private double width;
        private double opacity = DEFAULTOPACITY;
        private int? elementCount;
        private bool borderHighlighted;
        private bool borderVisible;
        private bool moveable;
        private bool revealerVisible = true;
        private bool buttonsAndInfoVisible=true;
        private bool buttonsVisible;
        #endregion
        protected DepictionRevealerCanvas() : base()
        {
            canvasType = DepictionControlType.Revealer;
        }

        /// <summary>
        /// Passing true numbers a fresh revealer and sizes it from the current viewport; passing
        /// false leaves the fields at their defaults for InternalReadXml to fill.
        /// </summary>
        public DepictionRevealerCanvas(bool newRevealer) : this()
        {
            if(newRevealer)
            {
                instanceNumber = NextRevealerNumber;
                FriendlyName = "Enter name here - Revealer #" + instanceNumber;
                // The counter moves only for new revealers, so loaded ones keep their saved
                // numbers.
                nextRevealerNumber++;
                if (VisualAccess.WorldCanvas != null)
                    SetupRevealer();
                revealerVisible = true;
                moveable = true;
                borderVisible = true;
                borderHighlighted = false;
            }
            RevealerCanvasSetup();
        }

        /// <summary>
        /// Gets set up when a revealer is drawn.
        /// </summary>
        private void RevealerCanvasSetup()
        {
                CreateCanvasItemsControl();
        }

        #region Clip Control
        /// <summary>
        /// Centres a window one third of the viewport's width and height; for a 900x600 viewport at
        /// (0,0) the extent is (300,200) with size 300x200.
        /// </summary>
        private void SetupRevealer()
        {
            double xend =
                VisualAccess.WorldCanvas.VisibleViewportPixelSize.Width/3;
            double yend =
                VisualAccess.WorldCanvas.VisibleViewportPixelSize.Height/3;

            var geo = VisualAccess.WorldCanvas.VisibleViewportPixelSize;

            var centerX = geo.Left + geo.Width/2;
            var centerY = geo.Top + geo.Height/2;
            var newX = centerX - xend/2;
            var newY = centerY - yend/2;

            revealerExtent = new Rect(newX, newY, xend, yend);
        }

        public IClipController ClipController
        {
            get { return clipper; }
            set { clipper = value; }
        }
        #endregion

        #region Property Changing code
        /// <summary>
        /// Null means the count is stale: FireSizeAndPlaceChangeProperties clears it until
        /// CalculateShownElementCount runs again, and -1 means the clip could not be converted to a
        /// map geometry.
        /// </summary>
        public int? ElementCount
        {
            get { return elementCount;}
            // Uses FireSmallPropertyChange, so a new count does not mark the story as needing
            // saving.
            private set { elementCount = value; FireSmallPropertyChange("ElementCount");}
        }

        public string RevealerId
        {
            get { return revealerId; }
        }

        public static int NextRevealerNumber
        {
            get { return nextRevealerNumber;}
            set { nextRevealerNumber = value; }
        }

        public bool RectShape
        {
            get { return rectShape; }
            set
            {
                rectShape = value;
                if(ClipController!= null)
                {
                    if(rectShape)
                        ClipController.RevealerShape = RevealerShape.Rect;
                    else
                    {
                        ClipController.RevealerShape = RevealerShape.Circle;
                        // A circle must be as wide as it is tall, so the reported height is
                        // written back through the Width setter, which also sets the height for a
                        // circle.
                        Width = Height;
                    }
                }
                FireSizeAndPlaceChangeProperties();
            }
        }

        public double Opacity
        {
            get { return opacity; }
            set
            {
                // Clamps instead of rejecting: 1.2 becomes 0.9 and 0 becomes 0.1, and the clamped
                // value is then applied to every items control.
                if (value > MAXOPACITY) value = MAXOPACITY;
                if (value < MINOPACITY) value = MINOPACITY;

                opacity = value;
                foreach (DepictionBaseItemsControl c in canvasItemsControl)
                {
                    c.Opacity = opacity;
                }
                NotifyPropertyChanged("Opacity");
            }
        }

        public bool Moveable
        {
            get { return moveable; }
            set
            {
                moveable = value;
                if(clipper!=null)
                    clipper.Moveable = value;
                NotifyPropertyChanged("Moveable");
            }
        }

        public bool BorderVisible
        {
            get { return borderVisible; }
            set
            {
                borderVisible = value;
                if(clipper!=null)
                    clipper.BorderVisible = value;
                NotifyPropertyChanged("BorderVisible");
            }
        }

        public bool ButtonsAndInfoVisible
        {
            get { return buttonsAndInfoVisible; }
            set
            {
                buttonsAndInfoVisible = value;
                NotifyPropertyChanged("ButtonsAndInfoVisible");
            }
        }

        public bool BorderHighlighted
        {
            get { return borderHighlighted;}
            set
            {
                borderHighlighted = value;
                if(clipper!=null)
                    clipper.Highlighted = value;
                // A highlighted revealer switches its items controls to the InRevealerSelected
                // type; clearing it returns them to the Revealer type.
                if (value)
                {
                    SetCanvasToFront();
                }
                else
                {
                    SetCanvasToNormal();
                }
                FireSmallPropertyChange("BorderHighlighted");
            }
        }

        public bool RevealerVisible
        {
            get{return revealerVisible;}
            set{ revealerVisible = value;
                NotifyPropertyChanged("RevealerVisible");
                // Showing also brings the items controls to the front, through Show.
                if (revealerVisible)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }

        public bool ButtonsVisible
        {
            get { return buttonsVisible; }
            set
            {
                buttonsVisible = value; 
                NotifyPropertyChanged("ButtonsVisible");
            }
        }

        string units;
        public string Units
        {
            get { return units; }
            private set { units = value; }
        }

        /// <summary>The scale of Units: miles or kilometres.</summary>
        private MeasurementSystemAndScale UnitScale
        {
            get { return units == milesString ? MeasurementSystemAndScale.ImperialLarge : MeasurementSystemAndScale.MetricLarge; }
        }

        /// <summary>
        /// Converts the clip bounds' corners to map coordinates and takes the box centre, rounded
        /// to two decimals through a string round trip; X holds latitude and Y holds longitude.
        /// </summary>
        public Point Center
        {
            get
            {
                var bounds = clipper.ClipGeometry.Bounds;
                var topleft = VisualAccess.PixelConverter.GeoCanvasToWorld(bounds.TopLeft);
                var bottomright = VisualAccess.PixelConverter.GeoCanvasToWorld(bounds.BottomRight);
                var bb = new BoundingBox(topleft, bottomright);
                var center = new Point(Double.Parse(bb.Center.Latitude.ToString("f2")), Double.Parse(bb.Center.Longitude.ToString("f2")));
                return center;
            }
        }

        private string milesString = "miles";
        private string kmString = "km";
        public double Width
        {
            // Measures the map distance between the top corners; a circle reports half of it, and
            // the result is rounded to the configured precision, so 3.14159 with precision 2 gives
            // 3.14.
            get
            {
                var bounds = clipper.ClipGeometry.Bounds;
                var topleft = VisualAccess.PixelConverter.GeoCanvasToWorld(bounds.TopLeft);
                var topright = VisualAccess.PixelConverter.GeoCanvasToWorld(bounds.TopRight);
                var distanceAcross = topleft.DistanceTo(topright, UnitScale);
                if (!rectShape)
                    distanceAcross = distanceAcross/2;

                return Double.Parse(distanceAcross.ToString("F" + DepictionAccess.UserConfigurableProperties.Precision));
            }
            set
            {
                // Only the X pixel distance of the top-left corner moved by bearing 90 matters;
                // the box keeps its centre.
                width = value;
                var bounds = clipper.ClipGeometry.Bounds;
                var topleft = bounds.TopLeft;

                var top1LL = VisualAccess.PixelConverter.GeoCanvasToWorld(topleft);
                var top2LL = top1LL.TranslateTo(90, width, UnitScale);
                var top2 = VisualAccess.PixelConverter.WorldToGeoCanvas(top2LL);

                var rect = new BoundingBox(top1LL, VisualAccess.PixelConverter.GeoCanvasToWorld(bounds.BottomRight));
                var center = VisualAccess.PixelConverter.WorldToGeoCanvas(rect.Center);

                var adjdist = Math.Abs(topleft.X - top2.X);
                // Getters halve a circle's extent, so the pixel size is doubled and applied to
                // both axes. If 5 miles is 40 px, the circle becomes 80x80 px and Width reads back
                // as 5.
                if (!rectShape)
                {
                    adjdist = adjdist*2;
                    bounds.Height = adjdist;
                    bounds.Y = center.Y - adjdist/2;
                }

                bounds.X = center.X - adjdist/2;
                bounds.Width = adjdist;

                // Needs an existing clipper; the new bounds go to the controller, and the property
                // events then make bindings read Center, Width and Height again.
                clipper.ReAdjustClipperRegion(bounds);
                FireSizeAndPlaceChangeProperties();
            }
        }

        public double Height
        {
            get
            {
                var bounds = clipper.ClipGeometry.Bounds;
                var bottomright = VisualAccess.PixelConverter.GeoCanvasToWorld(bounds.BottomRight);
                var topright = VisualAccess.PixelConverter.GeoCanvasToWorld(bounds.TopRight);
                var distanceAcross = topright.DistanceTo(bottomright, UnitScale);
                if (!rectShape)
                    distanceAcross = distanceAcross/2;

                return Double.Parse(distanceAcross.ToString("F" + DepictionAccess.UserConfigurableProperties.Precision));
            }
            set
            {
                // Mirrors the Width setter, using bearing 180 and the Y pixel distance, and keeps
                // the vertical centre.
                height = value;
                var bounds = clipper.ClipGeometry.Bounds;
                var topleft = bounds.TopLeft;

                var top1LL = VisualAccess.PixelConverter.GeoCanvasToWorld(topleft);
                var bottom2LL = top1LL.TranslateTo(180, height, UnitScale);
                var bottom2 = VisualAccess.PixelConverter.WorldToGeoCanvas(bottom2LL);

                var rect = new BoundingBox(top1LL, VisualAccess.PixelConverter.GeoCanvasToWorld(bounds.BottomRight));
                var center = VisualAccess.PixelConverter.WorldToGeoCanvas(rect.Center);

                var adjdist = Math.Abs(topleft.Y - bottom2.Y);
                if (!rectShape)
                {
                    adjdist = adjdist * 2;
                    bounds.Width = adjdist;
                    bounds.X = center.X - adjdist / 2;
                }

                bounds.Y = center.Y - adjdist / 2;
                bounds.Height = adjdist;

                clipper.ReAdjustClipperRegion(bounds);
                FireSizeAndPlaceChangeProperties();
            }
        }

        public int InstanceNumber
        {
            get { return instanceNumber; }
        }
        #endregion

        /// <summary>
        /// On first placement no controller exists, so one is built from revealerExtent;
        /// CorrectExtent clears the controller to force this path again.
        /// </summary>
        public override void PlaceDepictionCanvasOnParent(Panel inParent)
        {
            base.PlaceDepictionCanvasOnParent(inParent);
            if (ClipController != null)
            {
                BindClipRegions();
                if(RevealerVisible)
                    ClipController.AddClipToPanel(parent);
            }
            else
            {
                ClipController = new RectClipController(revealerExtent, this);
                BindClipRegions();
                if (RevealerVisible)
                    ClipController.AddClipToPanel(parent);
            }
        }

        public override void RemoveDepictionCanvasFromParent()
        {
            // Matches the subscription made in BindClipRegions, so a removed revealer no longer
            // reacts to unit changes.
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.MeasurementSystemChanged -=
                UserConfigurableProperties_MeasurementSystemChanged;
            base.RemoveDepictionCanvasFromParent();
            if (clipper != null)
                clipper.RemoveClipFromPanel(parent);
        }

        #region private methods
        /// <summary>
        /// Imperial measurement gives miles, any other system gives km; size events are fired again
        /// so Width and Height are reread in the new unit.
        /// </summary>
        private void SetUnits()
        {
            Units = CommonData.depictionAccessInternalHandle.UserConfigurableProperties.MeasurementSystemAndScale.Equals(MeasurementSystemAndScale.Imperial) ? milesString : kmString;
            NotifyPropertyChanged("Units");
            FireSizeAndPlaceChangeProperties();
        }
        //This will be usedto bind the common clip regions to the different types of revealers that might be out there now.
        private void BindClipRegions()
        {
            SetUnits();

            //bind to all the different types of canvasitemcontrols
            var ClipLocation = new Binding("ClipGeometry")
            {
                Source = clipper
            };

            // All four displayers share one binding to the clipper's geometry, so moving or
            // resizing the window reclips icons, zones, images and labels together.
            iconDisplayer.SetBinding(UIElement.ClipProperty, ClipLocation);
            zoiDisplayer.SetBinding(UIElement.ClipProperty, ClipLocation);
            imageDisplayer.SetBinding(UIElement.ClipProperty, ClipLocation);
            labelDisplayer.SetBinding(UIElement.ClipProperty, ClipLocation);

            //assigns properties of new clip to what we have stored in the class.
            if(ClipController!=null)
            {
                ClipController.AddClipToPanel(parent);
            }

            // Each assignment goes through its setter, so the new clipper receives the state and
            // visibility, highlight and shape are applied again; RectShape runs after the others
            // because a circle needs the clipper for its Width step.
            RevealerVisible = revealerVisible;
            BorderHighlighted = borderHighlighted;
            Moveable = moveable;
            BorderVisible = borderVisible;
            Opacity = opacity;
            RectShape = rectShape;
            ButtonsVisible = buttonsVisible;

            // Each call adds another handler, so this stays paired with the removal in
            // RemoveDepictionCanvasFromParent.
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.MeasurementSystemChanged +=
                UserConfigurableProperties_MeasurementSystemChanged;

        }

        /// <summary>
        /// Replaces the controller's geometry directly; the two events tell bindings that read
        /// through this canvas to refresh.
        /// </summary>
        public void SetClipRegion(Geometry clipGeometry)
        {
            ClipController.ClipGeometry = clipGeometry;
            this.NotifyPropertyChanged("ClipController");
            this.NotifyPropertyChanged("ClipGeometry");
        }

        void UserConfigurableProperties_MeasurementSystemChanged(object obj)
        {
            SetUnits();
        }

       
        #endregion
        /// <summary>
        /// Converts the clip to map geometry and counts manually added elements whose zone of
        /// influence, or else whose position, intersects it. Elements with a Parent are skipped, as
        /// are elements that have neither.
        /// </summary>
        public void CalculateShownElementCount()
        {
            DepictionGeometry dg = GeoIGeometryConverter.TurnWPFRectToIGeometry(clipper.ClipGeometry,VisualAccess.PixelConverter);

            if(dg == null)
            {
                ElementCount = -1;
                return;
            }

            int? count=0;

            foreach(IElementInternal ie in manuallyAddedElements)
            {
                IDepictionSpatialData dgg = null;
                if(ie.ZoneOfInfluence != null)
                {
                    dgg = ie.ZoneOfInfluence.Geometry;
                }
                else if(ie.GetProperty("Position")!=null)
                {
                    // NetTopologySuite points take X then Y, so longitude comes first here.
                    dgg = new DepictionGeometry(new NetTopologySuite.Geometries.Point(ie.Position().Longitude, ie.Position().Latitude, 0));
                }

                if (dgg != null && dgg.Intersects(dg) && ie.Parent == null)
                    count = 
                        (count.HasValue) 
                        ? count + 1 
                        : null;
            }
            ElementCount = count;
        }

        #region Depiction Displayer Interface functions

        /// <summary>
        /// Show and Hide toggle the canvas visibility and ask the controller to maximise or
        /// minimise its own control.
        /// </summary>
        public void Show()
        {
            Visibility = Visibility.Visible;
            
            if(ClipController != null)
            {
                ClipController.MaximizeClipControl();
            }
            SetCanvasToFront();
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;

            if (ClipController != null)
            {
                ClipController.MinimizeClipControl();
            }
        }

        /// <summary>
        /// Fills 90% of the viewport, centred. A 1000x800 viewport at (0,0) is scaled to 900x720,
        /// moved back to the top-left and offset by (50,40).
        /// </summary>
        public void Maximize()
        {
            var temp = VisualAccess.WorldCanvas.VisibleViewportPixelSize;
            var fillFraction = MAXOPACITY;
            var tempr = new Rect(temp.TopLeft,temp.BottomRight);
            // Rect.Scale scales the location too, so the location is reset to the viewport's
            // top-left before the offset is added.
            tempr.Scale(fillFraction, fillFraction);
            var xoffset = temp.Width*((1-fillFraction)/2);
            var yoffset = temp.Height*((1-fillFraction)/2);
            tempr.Location = temp.TopLeft;
            tempr.Offset(xoffset, yoffset);
            clipper.ReAdjustClipperRegion(tempr);
        }

        /// <summary>
        /// If the panel is already shown, its storyboard runs again before this revealer is
        /// selected in it.
        /// </summary>
        public void ShowInDisplayContent()
        {
            VisualAccess.DepictionDisplayContent.BringToFront();
            if(VisualAccess.DepictionDisplayContent.IsShown.Value)
            {
                VisualAccess.DepictionDisplayContent.DoShowStoryBoard();
            }
            VisualAccess.DepictionDisplayContent.IsShown = true;
            VisualAccess.DepictionDisplayContent.SelectRevealer(this,true);
        }
        #endregion

        #region Property Change Notification

        public override void Delete()
        {
            new DeleteRevealerCommand(this,true).ExecuteCommand();
        }


        /// <summary>
        /// Every change sent through here marks the open story as needing saving;
        /// FireSmallPropertyChange calls the base directly to avoid that.
        /// </summary>
        public override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);
            if (CommonData.Story != null) CommonData.Story.NeedSaving = true;
        }

        protected void FireSmallPropertyChange(string property)
        {
            base.NotifyPropertyChanged(property);
        }

        /// <summary>
        /// Called after any move, resize or unit change; it also clears ElementCount because the
        /// old count no longer matches the new area.
        /// </summary>
        public void FireSizeAndPlaceChangeProperties()
        {
            NotifyPropertyChanged("Center");
            NotifyPropertyChanged("Width");
            NotifyPropertyChanged("Height");
            ElementCount = null;
            NotifyPropertyChanged("ClipController");
        }
        
        private void SetCanvasToFront()
        {
            foreach (DepictionBaseItemsControl d in canvasItemsControl)
            {
                d.ControlType = DepictionControlType.InRevealerSelected;
            }
        }

        private void SetCanvasToNormal()
        {
            foreach (DepictionBaseItemsControl d in canvasItemsControl)
            {
                d.ControlType = DepictionControlType.Revealer;
            }
        }
        #endregion

        /// <summary>
        /// Elements are read in strict sequence and must match the order InternalWriteXml writes
        /// them; a missing or reordered element makes the reader throw.
        /// </summary>
        protected override void InternalReadXml(XmlReader reader)
        {
 	        const string ns = "http://depiction.com";
            opacity = reader.ReadElementContentAsDouble("revealerOpacity", ns);
            instanceNumber = reader.ReadElementContentAsInt("instanceNumber", ns);
            revealerId = reader.ReadElementContentAsString("revealerId", ns);
            moveable = reader.ReadElementContentAsBoolean("moveable", ns);
            borderVisible = reader.ReadElementContentAsBoolean("borderVisible", ns);
            borderHighlighted = reader.ReadElementContentAsBoolean("borderHighlighted", ns);
            revealerVisible = reader.ReadElementContentAsBoolean("revealerVisible", ns);
            revealerExtent = Rect.Parse(reader.ReadElementContentAsString("revealerExtent", ns));

            // The saved extent was divided by 100 with the pixel offset added. Multiplying
            // restores the size, but the position still holds the offset until CorrectExtent
            // removes it: X 250 with Offsetx 50 is saved as 3, read as 300, and corrected to 250.
            var multiplier = 100;

            var p = new Point(revealerExtent.TopLeft.X*multiplier, revealerExtent.TopLeft.Y*multiplier);
            var size = new Size(revealerExtent.Width*multiplier, revealerExtent.Height*multiplier);

            var tempr = new Rect(p, size);
            revealerExtent = tempr;
            rectShape = reader.ReadElementContentAsBoolean("rectShape",ns);
            buttonsVisible = reader.ReadElementContentAsBoolean("buttonsVisible", ns);
            // Keeps later new revealers from reusing a loaded number: loading #4 while the counter
            // is 2 sets it to 5.
            if (nextRevealerNumber <= instanceNumber)
                nextRevealerNumber = instanceNumber+1;

        }

        /// <summary>
        /// Boolean values are lower-cased so the reader's ReadElementContentAsBoolean accepts them.
        /// </summary>
        protected override void InternalWriteXml(XmlWriter writer)
        {
            const string ns = "http://depiction.com";
            writer.WriteElementString("revealerOpacity", ns, XmlConvert.ToString(opacity));
            writer.WriteElementString("instanceNumber", ns, instanceNumber.ToString());
            writer.WriteElementString("revealerId", ns, revealerId);
            writer.WriteElementString("moveable", ns, moveable.ToString().ToLower());
            writer.WriteElementString("borderVisible", ns, borderVisible.ToString().ToLower());
            writer.WriteElementString("borderHighlighted", ns, borderHighlighted.ToString().ToLower());
            writer.WriteElementString("revealerVisible", ns, revealerVisible.ToString().ToLower());
            var multiplier = 100;
            Point p;
            Size size;
            Rect tempr;

            // Without a controller the stored extent is saved; otherwise the live rectangle is
            // saved, so moves made on screen persist.
            if (clipper == null)
            {
                p = new Point((revealerExtent.TopLeft.X + VisualAccess.PixelConverter.Offsetx) / multiplier, (revealerExtent.TopLeft.Y + VisualAccess.PixelConverter.Offsety) / multiplier);
                size = new Size(revealerExtent.Width / multiplier, revealerExtent.Height / multiplier);
                tempr = new Rect(p, size);
                writer.WriteElementString("revealerExtent", ns, tempr.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                p = new Point((clipper.Rect.TopLeft.X + VisualAccess.PixelConverter.Offsetx) / multiplier, (clipper.Rect.TopLeft.Y + VisualAccess.PixelConverter.Offsety) / multiplier);
                size = new Size(clipper.Rect.Width / multiplier, clipper.Rect.Height / multiplier);
                tempr = new Rect(p, size);
                writer.WriteElementString("revealerExtent", ns, tempr.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteElementString("rectShape", ns, rectShape.ToString().ToLower());
            writer.WriteElementString("buttonsVisible", ns, buttonsVisible.ToString().ToLower());
        }

        /// <summary>
        /// Used after loading, once the pixel converter's offsets are known. It removes the canvas,
        /// drops the controller, shifts the extent back by the offsets, and places the canvas again
        /// so a new controller is built from the corrected extent.
        /// </summary>
        public void CorrectExtent(Panel myParent)
        {
            RemoveDepictionCanvasFromParent();
            ClipController = null;
            revealerExtent.Offset(-VisualAccess.PixelConverter.Offsetx,-VisualAccess.PixelConverter.Offsety);
            PlaceDepictionCanvasOnParent(myParent);
        }
    }
}
