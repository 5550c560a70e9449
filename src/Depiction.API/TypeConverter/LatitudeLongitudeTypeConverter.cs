/*
 * Converts LatitudeLongitude values to and from "latitude, longitude" text. The separator is
 * chosen from the culture so it does not clash with a comma decimal separator. Formatting and
 * parsing apply the same rule, so text written in one culture reads back in that culture.
 */
using System.ComponentModel;
using System.Globalization;
using Depiction.API.ValueObject;
using System;

namespace Depiction.API.TypeConverter
{
    public class LatitudeLongitudeTypeConverter : System.ComponentModel.TypeConverter
    {
          public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
          {
              return sourceType == typeof (string);
          }

          public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
          {
              return destType == typeof (string);
          }

          public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
          {
              if (destinationType == typeof (string))
              {
                
                  LatitudeLongitude latLong = ((LatitudeLongitude) value);
				 
                  // Latitude comes first. For example, 10.5 and −20.25 give "10.5,-20.25" in an
                  // invariant culture and "10,5;-20,25" in a culture that uses a decimal comma.
                  return string.Format(culture, "{0}{2}{1}", latLong.Latitude, latLong.Longitude, ListSeparator(culture));
              }
              return base.ConvertTo(context, culture, value, destinationType);
          }

          public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
          {
              if (value is string)
              {
                  string latLongValueString = value as string;

                  // no try catch, because how does one report the error?
                  
                  string[] latLongStrings = latLongValueString.Split(ListSeparator(info));
                  // Exactly two parts are required. A missing or extra separator skips parsing and
                  // goes straight to the exception below.
                  if (latLongStrings.Length == 2)
                  {
                      double lat, lon;

                      // NumberStyles.Float allows spaces around each part, so "10.5, -20.25"
                      // parses. Both parts must succeed, or the method throws.
                      if (double.TryParse(latLongStrings[0], NumberStyles.Float, info, out lat) && double.TryParse(latLongStrings[1], NumberStyles.Float, info, out lon))
                      {
                          return new LatitudeLongitude(lat, lon);
                      }
                  }
        
                  // Strings that fail to split or parse throw here instead of reaching the base
                  // converter, so only non-string values go to the base.
                  throw new Exception(string.Format("Cannot convert string: {0} to LatitudeLongitude", value));

              }
              return base.ConvertFrom(context, info, value);
          }

          // where the culture writes decimals with a comma, latitude and longitude are parted by a semicolon
          private static char ListSeparator(CultureInfo culture)
          {
              return (culture ?? CultureInfo.CurrentCulture).NumberFormat.NumberDecimalSeparator == "," ? ';' : ',';
          }


    }
}
