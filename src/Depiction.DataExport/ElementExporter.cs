/*
 * Writes the zones of influence of a set of elements to a GML file through the OGR library.
 * ExportToGml stops early unless at least one element has a zone of one of six supported geometry
 * types. Otherwise it creates a data source and three layers (line, polygon and point), each given
 * four fixed string fields. For each geometry type, AddElementsToLayer first defines a string
 * field for every string, int or double property it finds. GetFeatureListByType then builds
 * features holding the geometry, the fixed fields and the property values, and those features are
 * written to the layer. Disposing the data source at the end closes the file.
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.API.Service;
using OSGeo.OGR;
using Depiction.Core.Entity;
using Depiction.DomainModel.Service;


// ReSharper disable RedundantStringFormatCall

namespace Depiction.DataExport
{
	public class ElementExporter
	{	
		public static void ExportToGml(IEnumerable<IElement> elementList, string filename)
		{
			// An empty list, or one where no element has a non-null zone of an exportable type,
			// returns before any driver or file is touched.
			if (GetExportableElementCount(elementList) <= 0)
				return;

            // http://www.osgeo.org/api/ogr/ogr__api_8h.html#a46dc637a1b48c555ea4d616ec68b07c4

			Ogr.RegisterAll();                  // register GDAL format drivers

			Driver gmlDriver = Ogr.GetDriverByName("GML"); // get GDAL GML format driver

			DataSource ds = gmlDriver.CreateDataSource(filename, new string[0]);  // CreateDataSource creates an empty DataSource object

            // Single and multi geometries of one family share a layer, so each layer gets two
            // AddElementsToLayer calls.
            Layer lineStringLayer = CreateLayer(wkbGeometryType.wkbLineString, ds, "lineStringLayer");

            AddElementsToLayer(lineStringLayer, GeometryType.LineString, elementList);
			AddElementsToLayer(lineStringLayer, GeometryType.MultiLineString, elementList);

            Layer polygonLayer = CreateLayer(wkbGeometryType.wkbPolygon, ds, "polygonLayer");

			AddElementsToLayer(polygonLayer, GeometryType.Polygon, elementList);
			AddElementsToLayer(polygonLayer, GeometryType.MultiPolygon, elementList);

            Layer pointLayer = CreateLayer(wkbGeometryType.wkbPoint, ds, "pointLayer");

			AddElementsToLayer(pointLayer, GeometryType.Point, elementList);
			AddElementsToLayer(pointLayer, GeometryType.MultiPoint, elementList);

			ds.Dispose();
		}

	    private static int GetExportableElementCount(IEnumerable<IElement> elementList)
	    {
	        int count = 0;
            
            foreach (IElement element in elementList)
	        {
	            if (element.ZoneOfInfluence == null)
	                continue;

	            // Null zones are skipped before the type check, so an element without a zone never
	            // counts.
	            if (CanExportType(element.ZoneOfInfluence.GeometryType))
	                count = count + 1;
	        }
	        return count;
	    }

	    
	    /// <summary>
	    /// Features are built from the layer definition, so property fields are added in a first
	    /// pass over all matching elements before any feature is created.
	    /// </summary>
	    private static void AddElementsToLayer(Layer layer, GeometryType geomType, IEnumerable<IElement> elementList)
	    {
        	foreach (IElement element in elementList)
	        {
	            if (element.ZoneOfInfluence == null)
	                continue;

                if (element.ZoneOfInfluence.GeometryType != geomType)
                    continue;

	            if (!CanExportType(element.ZoneOfInfluence.GeometryType))
	                continue;
                    
                // Define fields
	            foreach (IProperty property in element.Properties)
	            {
	                // A field index below zero means the field is not yet defined. The check stops
	                // a second definition when several elements share a property name. Properties
	                // of any other value type get no field.
	                if ((property.Value is string || property.Value is int || property.Value is double) && layer.GetLayerDefn().GetFieldIndex(property.Name) < 0)
	                {
	                    AddFieldDefToLayer(layer, property.Name, 256);
	                }
	            }
	        }
            
            List<Feature> featureList = GetFeatureListByType(geomType, elementList, layer);
            
	        foreach (Feature feature in featureList)
	        {
	            layer.CreateFeature(feature);
            }
	    }

	    private static List<Feature> GetFeatureListByType(GeometryType geomType, IEnumerable<IElement> elementList, Layer layer)
	    {
            List<Feature> featureList = new List<Feature>();
            
            foreach (IElement element in elementList)
	        {
	            if (element.ZoneOfInfluence == null)
                    continue;

	            if (element.ZoneOfInfluence.GeometryType != geomType)
	                continue;

	            if (!CanExportType(element.ZoneOfInfluence.GeometryType))
	                continue;
                
                // Create feature
	            Geometry geom = GeometryToOgrConverter.ZOIToOgrGeometry(element.ZoneOfInfluence);

                // The converter can return null, and such an element is skipped without a feature.
                if (geom == null)
                    continue;
                
				Feature feature = new Feature(layer.GetLayerDefn());
			         
				// Set geometry
                feature.SetGeometry(geom);

				// Set static field values
				feature.SetField("ElementType", element.ElementType);
				// These names match the four fields that CreateLayer defines on every layer.
				feature.SetField("ElementKey", element.ElementKey);
				feature.SetField("StrokeColor", element.ZoneOfInfluence.StrokeColor);
				feature.SetField("FillColor", element.ZoneOfInfluence.FillColor);

				// Set dynamic field values
				foreach (IProperty property in element.Properties)
			    {
			        string value = GetValueAsString((Property)property);

			        // Null comes back for values that are not string, int or double, which are
			        // also the values that got no field in AddElementsToLayer.
			        if (value != null)
			            feature.SetField(property.Name, value);
			    }

			    featureList.Add(feature);
			}
            
            return featureList;
	    }

	    private static string GetValueAsString(Property prop)
		{
			// These are the same three types that AddElementsToLayer accepts when defining fields.
			if (prop.Value is string || prop.Value is int || prop.Value is double)
				return (string)DepictionTypeConverter.ChangeType(prop.Value, typeof(string));

			return null;
		}

		/// <summary>
		/// Only these six geometry types are exported. Any other GeometryType value returns false
		/// and is ignored by every pass.
		/// </summary>
		private static bool CanExportType(GeometryType geomType)
		{
            switch (geomType)
			{
				case GeometryType.Point:
				case GeometryType.LineString:
				case GeometryType.Polygon:
				case GeometryType.MultiPoint:
				case GeometryType.MultiLineString:
				case GeometryType.MultiPolygon:
					return true;
				default:
					return false;
			}
		}

        private static Layer CreateLayer(wkbGeometryType geomType, DataSource ds, string layerName)
		{
			// The null spatial reference leaves the layer without a coordinate system.
			Layer layer = ds.CreateLayer(layerName, null, geomType, new string[0]); // CreateLayer creates a new layer on the DataSource

            // Define fields
		    AddFieldDefToLayer(layer, "ElementType", 32);
            AddFieldDefToLayer(layer, "ElementKey", 32);
            AddFieldDefToLayer(layer, "StrokeColor", 17);
            AddFieldDefToLayer(layer, "FillColor", 17);

			return layer;
		}

		private static void AddFieldDefToLayer(Layer layer, string fieldName, int fieldWidth)
		{
			FieldDefn fieldDefinition = new FieldDefn(fieldName, FieldType.OFTString);
			// Add field to layerDefinition by creating a field definition
			fieldDefinition.SetWidth(fieldWidth);

			// The non-zero approx_ok argument lets the driver adjust the field definition if it
			// cannot store it exactly.
			layer.CreateField(fieldDefinition, 1);
		}
	}
}
