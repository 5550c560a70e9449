/*
 * Maps the friendly type names used for element properties to .NET types and back, using one fixed
 * read-only list built by the static constructor.
 */
using System;
using System.Collections.Generic;
using Depiction.API.ValueObject;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Depiction.Core.ValueObject
{
	public class AllowedElementPropertyTypes
	{
		static AllowedElementPropertyTypes()
		{
			// Several names share a type, such as Bool/Boolean and Number/Int/Integer. List order
			// decides which name FriendlyName returns, so Int32 maps back to "Number" and double
			// maps back to "Double".
			typesCollection = new List<KeyValuePair<string, Type>> 
												{
													new KeyValuePair<string, Type>("Area", typeof(Area)),
													new KeyValuePair<string, Type>("Distance", typeof(Distance)),
													new KeyValuePair<string, Type>("Speed", typeof(Speed)),
													new KeyValuePair<string, Type>("Temperature", typeof(Temperature)),
													new KeyValuePair<string, Type>("Volume", typeof(Volume)),
													new KeyValuePair<string, Type>("Weight", typeof(Weight)),
													new KeyValuePair<string, Type>("Color", typeof(Color)),
													new KeyValuePair<string, Type>("Bool", typeof(Boolean)),
													new KeyValuePair<string, Type>("Boolean", typeof(Boolean)),
													new KeyValuePair<string, Type>("Number", typeof(Int32)),
													new KeyValuePair<string, Type>("Int", typeof(Int32)),
													new KeyValuePair<string, Type>("Integer", typeof(Int32)),
													new KeyValuePair<string, Type>("Double", typeof(double)),
													new KeyValuePair<string, Type>("Float", typeof(double)),
													new KeyValuePair<string, Type>("String", typeof(String)),
													new KeyValuePair<string, Type>("Text", typeof(String)),
												}.AsReadOnly();
		}

		private static ReadOnlyCollection<KeyValuePair<string, Type>> typesCollection;

		public static Type FindType(string friendlyName)
		{
			// Matching ignores case under the current culture, so "integer" yields Int32. An
			// unknown name returns null.
			foreach (var pair in typesCollection)
				if (string.Equals(friendlyName, pair.Key, StringComparison.CurrentCultureIgnoreCase))
					return pair.Value;
			return null;
		}

		public static string FriendlyName(Type type)
		{
			foreach(var pair in typesCollection)
				if(type.Equals(pair.Value))
					return pair.Key;
			// A type not in the list falls back to its own .NET name, so DateTime gives
			// "DateTime".
			return type.Name;
		}
	}
}
