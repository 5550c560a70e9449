using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Windows.Media;
using Depiction.API.ValueObject;
using Depiction.API.Entity;
using Depiction.API.Enums;
using System.Windows;


namespace Depiction.API.Interface
{
    public interface IGridSpatialData : IDepictionSpatialData
    {
        LatitudeLongitude TopLeft { get; }
        LatitudeLongitude BottomRight { get; }

        int PixelWidth { get; }
        int PixelHeight { get; }
        BitmapSource GenerateBitmap();
        byte GetValue(LatitudeLongitude pos);
        byte GetValueAtColumnRow(int column, int row);
        float y(int yVal);
        float x(int xVal);
    }

    public interface IImageWarper
    {
        System.Drawing.Bitmap WarpImage(System.Drawing.Image bitmap, UTMLocation utmLocation, double metersPerPixelX, double metersPerPixelY,
            out LatitudeLongitude warpedTopLeft, out LatitudeLongitude warpedBottomRight, double dfErrorThreshold);

        System.Drawing.Bitmap WarpImageGeoToMercator(System.Drawing.Image bitmap, LatitudeLongitude topLeft, double metersPerPixelX, double metersPerPixelY,
            out LatitudeLongitude warpedTopLeft, out LatitudeLongitude warpedBottomRight, double dfErrorThreshold);
    }
	
    public interface ILibrarian
    {
         IElement CreateElement(string typeName );

         IElement CreateImageElement(ImageElementInfo imageElementInfo);

         IElement
             GenerateRoadNetworkElement(LatitudeLongitude[][] roadSegments,
             string displayName);

        /// <summary>
        /// This function places the delegated bitmap in the <see cref="IStory"/> as a resource
        /// which is bound to the story path. If the bitmap was not added, returns false;
        /// </summary>
        /// <param name="iconPath">This is the pathing to the file. The path's last element becomes the Resource's Path.</param>
        bool AddBitmapResourceToStory(Uri iconPath);

        bool AddBitmapToElement(IElement element, BitmapSource bitmapSource, string imageKey);
    }
    
    public interface IMeasurement
    {
        double Value { get; set; }
        string Units { get; }
        MeasurementSystemAndScale InternalSystemAndScale { get; }
        string GetUnits();
        string GetUnits(MeasurementSystemAndScale systemAndScale);
        void SetValue(double newValue, MeasurementSystemAndScale systemAndScale);
        double GetValue(MeasurementSystemAndScale systemAndScale);
        double GetValue();
        IMeasurement Clone();
        string ToString(IFormatProvider culture, MeasurementSystemAndScale systemAndScale);
    }

    /// <summary>
    /// Interface for things that can be displayed in a message list
    /// </summary>
    public interface INotificationMessage
    {
        string Message { get; }
        DateTime MessageDate { get; }
    }

    /// <summary>
    /// An interface to express a collection of notification messages
    /// </summary>
    public interface INotificationService
    {
        /// <summary>
        /// Sends a notification.
        /// </summary>
        void SendNotification(string message);

        /// <summary>
        /// Shows a notification dialog described by the given parameters and returns its result.
        /// </summary>
        object SendNotificationDialogAndGetResult(SendNotificationDialogAndGetResultParams sendNotificationDialogAndGetResultParams);

        /// <summary>
        /// A standard Depiction notification message box.
        /// </summary>
        MessageBoxResult SendNotificationDialog(string htmlMessage);

        /// <summary>
        /// A standard Depiction notification message box.
        /// </summary>
        MessageBoxResult SendNotificationDialog(string htmlMessage, string caption);

        /// <summary>
        /// A standard Depiction notification message box.
        /// </summary>
        MessageBoxResult SendNotificationDialog(Window owner, string htmlMessage, string caption);

        /// <summary>
        /// A standard Depiction notification message box.
        /// </summary>
        MessageBoxResult SendNotificationDialog(string htmlMessage, string caption, MessageBoxButton buttonOptions);

        ThreadSafeObservableCollection<INotificationMessage> Messages { get; }
        void Remove(INotificationMessage message);
        void Clear();
        void WriteToLog(string message, Exception ex);
        void SendNotification(string message, int seconds);
        void SendNotification(string message, CommandResult result);
        void SendCouldNotGetDataNotification(SourceType sourceType, string sourceName);
	    void WriteToLog(string message);
    }

    /// <summary>
    /// Interface for the portal element retrieval class
    /// </summary>
    public interface IPortalElementRetriever
    {
        /// <summary>
        /// A method that consumers implement to retrieve elements from the portal, by BoundingBox
        /// </summary>
        /// <param name="area"><see cref="BoundingBox"/> of the view area on the map</param>
        /// <param name="parameters">A dictionary of other parameters in addition to bounding box
        /// ie. categories, fips code, etc.</param>
        /// <param name="sourceType">SourceType that inherits this interface</param>
        /// <returns></returns>
        IElement[] RequestElementsFromPortal(BoundingBox area, Dictionary<string, string> parameters, SourceType sourceType);

        /// <summary> A method to get the entry title from a portal query</summary>
        /// <param name="parameters">Dictionary with key: Category, value: unit,post,article, etc</param>
        string GetPortalEntryTitle(Dictionary<string, string> parameters);

        /// <summary>
        /// A method that consumers implement to retrieve elements from the portal
        /// </summary>
        /// <param name="parameters">A dictionary of parameters to pass to the worker</param>
        /// <param name="sourceType">SourceType that inherits this interface</param>
        IElement[] RequestElementsFromPortal(Dictionary<string, string> parameters, SourceType sourceType);
    }

    /// <summary>
    /// An interface to express a single object that can be displayed to the user
    /// and edited, either directly, or by scripts.
    /// 
    /// Properties can determine what (if any) control is used in the StoryExplorerWindow
    /// (for non-IElement properties) and/or in the IElementList (for IElement properties)
    /// </summary>
    public interface IProperty
    {
        /// <summary>
        /// The value should already have been set to the DefaultValue
        /// on construction
        /// </summary>
        object Value { get; }
        object DefaultValue { get; }

        /// <summary>
        /// This is a flag that can be modified by scripts as an element is
        /// running; the story explorer will respect this when enabling or
        /// disabling the property.
        /// </summary>
        bool Editable { get; set; }

        /// <summary>
        /// This flag tells the IElementList whether to put in a column that allows
        /// data entry for this property.
        /// </summary>
        bool Visible { get; }

        /// <summary>
        /// True if the element should be deleted when entering zone of influence edit mode.
        /// </summary>
        bool DeleteIfEditZoi { get; }

        /// <summary>
        /// Indicates whether the property can be deleted by the user.
        /// Either way, the property can still be deleted through custom code.
        /// </summary>
        bool Deletable { get; }

        /// <summary>
        /// Describes one round of Set calls, which determines when(if at all) PostSetAction
        /// methods are called.
        /// </summary>
        SetWeight SetWeight { get; }

        /// <summary>
        /// The datatype of this property; this determines what built-in controls can
        /// be used for both the Story Explorer and the Element List.
        /// </summary>
        Type PropertyType { get; }

        /// <summary>
        /// The name of this property (generally used in script and UI code for lookup).
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The display name, which is presumably different than Name (or there's no value
        /// in specifying both a display and unique name).
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// How this Property is ordered, relative to the other Properties in the StoryExplorerWindow.
        /// </summary>
        int PropertyIndex { get; set; }

        /// <summary>
        /// Where this property fits in the story explorer window UI (or XML store).
        /// </summary>
        ElementPropertySource PropertySource { get; set; }

        /// <summary>
        /// Change the value of the property, validating it as well.
        /// </summary>
        /// <param name="newValue">New value to set for the property</param>
        /// <param name="newSetWeight">The weight to use for Set actions</param>
        /// <returns></returns>
        ValidationResult Set(object newValue, SetWeight newSetWeight);

        /// <summary>
        /// Change the value of the property as the user does (SetWeight.User).
        /// </summary>
        ValidationResult Set(object newValue);

        /// <summary>
        /// Change the value of the property, validating it as well.
        /// </summary>
        /// <param name="newValue">New value to set for the property</param>
        /// <param name="runPostEdit">Will run postset actions when true</param>
        /// <param name="newSetWeight">The weight to use for Set actions</param>
        /// <returns></returns>
        ValidationResult Set(object newValue, Boolean runPostEdit, SetWeight newSetWeight);

        /// <summary>
        /// The element, if any, that this Property is attached to.
        /// </summary>
        IElement Element { get; set; }

        /// <summary>
        /// Sets the current value to default value.
        /// </summary>
        void RestoreDefaultValue();

        /// <summary></summary>
        /// <returns>If this property should appear when this element is put in XML.
        /// </returns>
        bool CanSerializeToXml { get; }

        /// <summary>
        /// HoverText is the value which appears next to an element.
        /// </summary>
        bool IsHoverText { get; set; }

        /// <summary>
        /// Returns a new instance of this property that is a copy of the current property.
        /// </summary>
        /// <returns></returns>
        IProperty Clone();
    }
    
    /// <summary>
    /// An interface to express a properties factory
    /// </summary>
    public interface IPropertyFactory
    {
        /// <summary>
        /// Creates a property.
        /// </summary>
        /// <param name="name">Internal name</param>
        /// <param name="displayName">Human-readable name</param>
        /// <param name="value">Value</param>
        /// <param name="validationRules">Array of validation rules (optional)</param>
        /// <param name="postSetActions">Dictionary of post-set actions.</param>
        /// <param name="deletable">True if clearable</param>
        /// <param name="visible">True if displayed to user by default</param>
        /// <returns></returns>
        IProperty CreateProperty(string name, string displayName, object value, IValidationRule[] validationRules, Dictionary<string, string[]> postSetActions, bool deletable, bool visible);        
    }

    /// <summary>
    /// An interface to express a geographic region (such as a map tile).
    /// </summary>
    public interface IRegionExtent
    {
        /// <summary>
        /// Gets or sets the left coordinate.
        /// </summary>
        double Left { get; set; }

        /// <summary>
        /// Gets or sets the right coordinate.
        /// </summary>
        double Right { get; set; }

        /// <summary>
        /// Gets or sets the top coordinate.
        /// </summary>
        double Top { get; set; }

        /// <summary>
        /// Gets or sets the bottom coordinate.
        /// </summary>
        double Bottom { get; set; }
    }

    public interface IRouteFinder
    {
        IList<LatitudeLongitude> FindRoute(IEnumerable<LatitudeLongitude> waypointList,out bool hasFreeformSegments);
    };

    public interface ISpatialOps
    {
        bool Intersects(DepictionGeometry sp1, IDepictionSpatialData sp2);
        bool Intersects(IGridSpatialData sp1, IDepictionSpatialData sp2);
    }

    public interface ITerrain
    {
        int GetGridWidthInPixels();
        int GetGridHeightInPixels();
        int GetRow(double lat);
        int GetColumn(double lon);
        float GetValueAtGridCoordinate(int col, int row);
        void SetValueAtGridCoordinate(int col, int row, float value);
        float GetConvolvedValue(int col, int row, int kernel);
        LatitudeLongitude GetTopLeftPosition();
        LatitudeLongitude GetBottomRightPosition();
        string GetProjectionInWkt();
        Boolean IsFloatMode();
        double GetGridResolution();
        double GetLatitude(int row);
        double GetLongitude(int col);
        ImageObjectMetadata Visual { get; }
        void UpdateVisual();

    }

    public interface ITileProvider
    {
        void RetrieveTiles(BoundingBox boundingBox);
        void RetrieveTiles(BoundingBox boundingBox, int minTilesAcross);
        void RetrieveTilesAsync(BoundingBox boundingBox);
        void RetrieveTilesAsync(BoundingBox boundingBox, int minTilesAcross);
        void CancelRequest();
        String SourceName { get; }
        event Action<TileData, ITileService> TileReceived;
    }

    public interface ITileService
    {
        void GetTiles(BoundingBox boundingBox);
        void GetTiles(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel);
        void GetTilesAsync(BoundingBox boundingBox);
        void GetTilesAsync(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel);
        event Action<TileData> TileReceived;
        void Cancel();
        bool IsCanceled { get; }
        System.Drawing.Size TotalSize { get; }
    }

    /// <summary>
    /// Encapsulates a rule to validate a value.
    /// </summary>
    public interface IValidationRule : IXmlSerializable
    {
        ValidationResult Validate(object valueToValidate);
        ValidationRuleParameter[] Parameters { get; }
    }

    /// <summary>
    /// An interface to express the retrival of a route
    /// </summary>
    public interface IWeightedGraph
    {
        QuickGraph.IVertexAndEdgeListGraph<LatitudeLongitude,QuickGraph.IEdge<LatitudeLongitude>> Graph { get; }
        void WeightEdge(QuickGraph.IEdge<LatitudeLongitude> edge, double edgeWeight);
        LatitudeLongitude FindNearestNode(LatitudeLongitude inCoord);
        IRouteFinder RouteFinder { get; }
        Boolean ContainsVertex(LatitudeLongitude vertex);
    };

    /// <summary>
    /// Interface for the wfs element retrieval class
    /// </summary>
    public interface IWfsElementFactory
    {
        /// <summary>
        /// A method that consumers implement to retrieve elements from a wfs server
        /// </summary>
        /// <param name="sourceName">name, presumably of the entry that instantiated the source type</param>
        /// <param name="parameters">A dictionary of parameters to pass to the worker</param>
        /// <param name="wxsUri">Root URI of the wfs server</param>
        /// <param name="elementType">Element type</param>
        /// <param name="sourceType">SourceType that inherits this interface</param>
        /// <param name="errorMessage"></param>
        IElement[] RequestElementsFromWfs(string sourceName, Dictionary<string, string> parameters, Uri wxsUri, string elementType, SourceType sourceType, out string errorMessage);
    }

    /// <summary>
    /// An interface to express the zone of influence of an Element, used for things like links and geospatial queries.
    /// </summary>
    public interface IZoneOfInfluence : INotifyPropertyChanged
    {
        bool IsEmpty { get; }
        bool Intersects(IZoneOfInfluence zoiToCheck);
        bool Intersects(DepictionGeometry otherGeometry);

        GeometryType GeometryType { get; }
        IDepictionSpatialData Geometry { get; }
        StreamGeometry DrawGeometry { get; }
        List<PointCollection> ZOIWorldPixelGeometries { get; }

        string StrokeColor { get; set; }
        string FillColor { get; set; }
        bool ScaleStrokeThickness { get; set; }
        DoubleCollection StrokeDashCollection { get; set; }
        IList<Visual> ZOIDrawingVisual { get; set; }

        void SetGeometry(IDepictionSpatialData geom);
        void SetGeometry(NetTopologySuite.Geometries.Geometry geom);
        void FinalizeZOIGeometryChanges();
        void Translate(LatitudeLongitude moveDelta);

        event Action<IZoneOfInfluence> ZoneOfInfluenceChanged;
        event Action<IZoneOfInfluence> ZoneOfInfluenceChanging;
    }
    /// <summary>
    /// An interface for the ZOI factory
    /// </summary>
    public interface IZoneOfInfluenceFactory
    {
        IZoneOfInfluence CreateEmptyZoneOfInfluence();
        IZoneOfInfluence CreatePointZoneOfInfluence(LatitudeLongitude latLon);
        IDepictionSpatialData CreateFloodGeometryFromTerrain(ITerrain terrain, LatitudeLongitude position, double elevationOfFlood);
    }
}
