/*
 * Unit scales, where the first four also set the row and column order of the Volume and Weight
 * tables.
 */
namespace Depiction.API.Enums
{
    public enum MeasurementSystemAndScale
    {
        Imperial,
        ImperialSmall,
        Metric,
        MetricSmall,
        ImperialLarge,
        MetricLarge
    }
}
