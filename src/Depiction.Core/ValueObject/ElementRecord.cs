/*
 * Carries one element's raw data: a type name, geometry, position, source and a string property
 * bag whose keys are compared case-insensitively under the current culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Depiction.API;
using Depiction.API.ValueObject;

namespace Depiction.Core.ValueObject
{
	public class ElementRecord
	{
		public ElementRecord()
		{
			ElementType = null;
			RecordSource = ElementPropertySource.None;
			NameValuePairs = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
		}

		public string ElementType { get; set; }
		public Dictionary<string, string> NameValuePairs { get; set; }
		public GeometryType GeometryType { get; set; }
		public LatitudeLongitude Position { get; set; }
		public ElementPropertySource RecordSource { get; set; }

		public bool HasProperty(string propertyName)
		{
			// The lookup follows the dictionary's case-insensitive comparer, so "name" matches a
			// stored "Name".
			return NameValuePairs.Keys.Contains(propertyName);
		}

		public bool HasProperties(string[] propertyNames)
		{
			// An empty name array returns true.
			foreach (var name in propertyNames)
				if (!HasProperty(name)) return false;
			return true;
		}

		public void AddPropertyValuePair(string property, string value)
		{
			// Indexer assignment overwrites an existing value instead of throwing on a duplicate
			// key.
			NameValuePairs[property] = value;
		}

		public override string ToString()
		{
			string value = string.Empty;
			foreach (var pair in NameValuePairs)
				value += string.Format("  {0} : {1}\n", pair.Key, pair.Value);
			return value;
		}
	}
}
