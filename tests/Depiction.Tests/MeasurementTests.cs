/*
 * Parses and formats measurement text through the TypeDescriptor converters of Distance,
 * Temperature and Area, using the invariant culture. The tests check conversion between scales, a
 * text round trip, and how unknown units and missing numbers are rejected.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Xunit;

namespace Depiction.Tests
{
    public class MeasurementTests
    {
        private static IMeasurement Parse<T>(string text)
        {
            return (IMeasurement)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(null, CultureInfo.InvariantCulture, text);
        }

        private static string Format(IMeasurement measurement)
        {
            return TypeDescriptor.GetConverter(measurement.GetType()).ConvertToString(null, CultureInfo.InvariantCulture, measurement);
        }

        [Fact]
        public void DistanceTextConvertsBetweenScalesAndBack()
        {
            var distance = Parse<Distance>("2.5 miles");
            // 2.5 miles × 1.609344 = 4.02336 km, and 2.5 × 5280 = 13200 ft, so here MetricLarge
            // gives kilometres and Imperial gives feet. One foot (') is 30.48 cm, so MetricSmall
            // gives centimetres.
            Assert.Equal(4.02336, distance.GetValue(MeasurementSystemAndScale.MetricLarge), 5);
            Assert.Equal(13200, distance.GetValue(MeasurementSystemAndScale.Imperial), 6);
            Assert.Equal("2.5 miles", Format(distance));
            Assert.Equal(30.48, Parse<Distance>("1 '").GetValue(MeasurementSystemAndScale.MetricSmall), 9);
        }

        [Fact]
        public void TemperatureConvertsWithItsOffset()
        {
            var boiling = Parse<Temperature>("100 °C");
            // 100 × 9/5 + 32 = 212 °F, and −40 reads the same on both scales. Formatting and then
            // parsing gives back 100 °C.
            Assert.Equal(212, boiling.GetValue(MeasurementSystemAndScale.Imperial), 9);
            Assert.Equal(-40, Parse<Temperature>("-40 degrees f").GetValue(MeasurementSystemAndScale.Metric), 9);
            Assert.Equal(100, Parse<Temperature>(Format(boiling)).GetValue(MeasurementSystemAndScale.Metric), 9);
        }

        [Fact]
        public void UnknownUnitsAndMissingNumbersAreRejected()
        {
            // An unknown unit throws a plain Exception whose message names the unit. Area text
            // without a number returns null instead of throwing.
            var error = Assert.Throws<Exception>(() => Parse<Distance>("3 furlongs"));
            Assert.Contains("furlongs", error.Message);
            Assert.Throws<Exception>(() => Parse<Temperature>("20 kelvin"));
            Assert.Null(Parse<Area>("lots of sq ft"));
        }
    }
}
