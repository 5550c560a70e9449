/*
 * Pairs an element with the properties read for it from a source. The property list starts out
 * empty rather than null.
 */
using System.Collections.Generic;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.API.Interface;
using System.Windows;

namespace Depiction.Core.ValueObject
{
	public class ElementUpdateInfo
	{
		public IElement Element { get; set; }
		public List<IProperty> PropertiesFromSource { get; set; }

		public ElementUpdateInfo()
		{
			PropertiesFromSource = new List<IProperty>();
		}
	}
}
