/*
 * Reads a CSV file whose first row names the columns into element records, and finds where each
 * record is: from latitude and longitude columns (decimal degrees, '.' as the decimal point), or
 * else from its address columns through a geocoder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.ValueObject;

namespace Depiction.DataAdapter.Access.CsvParser
{
    public static class CsvParserStrategy
    {
        private static readonly string[] latitudeNames = { "Latitude", "Lat" };
        private static readonly string[] longitudeNames = { "Longitude", "Lon", "Long", "Lng" };
        private static readonly string[] addressNames = { "Address", "Street", "City", "State", "Zip", "PostalCode", "Country" };

        /// <summary>
        /// True when the file's columns can place its rows: latitude and longitude, or an address.
        /// </summary>
        public static bool FileIsGeocodeable(string fileName, out string explanation)
        {
            explanation = null;
            List<string> header;
            using (var reader = new StreamReader(fileName))
                header = ReadRow(reader);
            if (header != null && (FindColumn(header, latitudeNames) != null && FindColumn(header, longitudeNames) != null
                || header.Any(h => addressNames.Contains(h.Trim(), StringComparer.OrdinalIgnoreCase))))
                return true;
            explanation = string.Format("The file {0} cannot be placed on the map: it needs either Latitude and Longitude columns, or address columns ({1}).",
                                        Path.GetFileName(fileName), string.Join(", ", addressNames));
            return false;
        }

        /// <summary>One record a data row, its values under the header's column names.</summary>
        public static List<ElementRecord> ReadRecords(string fileName)
        {
            var records = new List<ElementRecord>();
            using (var reader = new StreamReader(fileName))
            {
                List<string> header = ReadRow(reader);
                if (header == null)
                    return records;
                List<string> row;
                while ((row = ReadRow(reader)) != null)
                {
                    if (row.All(string.IsNullOrWhiteSpace))
                        continue;
                    var record = new ElementRecord { RecordSource = ElementPropertySource.CSV };
                    for (int i = 0; i < header.Count && i < row.Count; i++)
                        record.AddPropertyValuePair(header[i].Trim(), row[i].Trim());
                    records.Add(record);
                }
            }
            return records;
        }

        /// <summary>
        /// The record's position from its latitude and longitude, else from its address through
        /// the geocoder; null when neither gives a valid one.
        /// </summary>
        public static LatitudeLongitude FindPosition(ElementRecord record, IGeocoder geocoder)
        {
            var columns = record.NameValuePairs.Keys.ToList();
            string latColumn = FindColumn(columns, latitudeNames), lonColumn = FindColumn(columns, longitudeNames);
            if (latColumn != null && lonColumn != null)
            {
                double lat, lon;
                if (double.TryParse(record.NameValuePairs[latColumn], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                    && double.TryParse(record.NameValuePairs[lonColumn], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
                {
                    var position = new LatitudeLongitude(lat, lon);
                    if (position.IsValid())
                        return position;
                }
            }
            string address = AddressOf(record);
            if (address.Length == 0 || geocoder == null)
                return null;
            GeocodeResults results = geocoder.GeocodeAddress(address);
            return results != null && results.IsValid ? results.Position : null;
        }

        /// <summary>The columns that say where the record is, which are not kept as properties.</summary>
        public static bool IsLocationColumn(string column)
        {
            return latitudeNames.Concat(longitudeNames).Contains(column, StringComparer.OrdinalIgnoreCase);
        }

        private static string AddressOf(ElementRecord record)
        {
            var parts = addressNames.Select(n => record.HasProperty(n) ? record.NameValuePairs[n] : null)
                                    .Where(v => !string.IsNullOrWhiteSpace(v));
            return string.Join(", ", parts);
        }

        private static string FindColumn(IEnumerable<string> columns, string[] names)
        {
            return columns.FirstOrDefault(c => names.Contains(c.Trim(), StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>The next row's fields; quoted fields may hold commas, doubled quotes and line breaks.</summary>
        private static List<string> ReadRow(TextReader reader)
        {
            if (reader.Peek() < 0)
                return null;
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            int c;
            while ((c = reader.Read()) >= 0)
            {
                char ch = (char)c;
                if (quoted)
                {
                    if (ch != '"')
                        field.Append(ch);
                    else if (reader.Peek() == '"')
                        field.Append((char)reader.Read());
                    else
                        quoted = false;
                }
                else if (ch == '"')
                    quoted = true;
                else if (ch == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\n')
                    break;
                else if (ch != '\r')
                    field.Append(ch);
            }
            fields.Add(field.ToString());
            return fields;
        }
    }
}
