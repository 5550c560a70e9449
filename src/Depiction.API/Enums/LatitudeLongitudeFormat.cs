/*
 * Choices for writing coordinates: the first enum picks the notation of each latitude and
 * longitude value, and the second picks what separates the pair.
 */
namespace Depiction.API.Enums
{
    public enum LatitudeLongitudeFormat
    {
        ColonFractionalSeconds,
        ColonIntegerSeconds,
        Decimal,
        DegreesFractionalMinutes,
        DegreesMinutesSeconds,
        DegreesWithDCharMinutesSeconds,
        SignedDecimal,
        SignedDegreesFractionalMinutes
    }

    public enum LatitudeLongitudeSeparator
    {
        CommaAndSpace,
        Space,
        Comma,
    }
}
