/*
 * Kinds of data source, by file format or service, numbered implicitly from zero.
 */
namespace Depiction.API.Enums
{
    public enum DataSourceType
    {
        Raster,
        EsriShape,
        GPSRoute,
        CSVFile,
        Extraction,
        PostGIS,
        WfsLayer,
    }
}
