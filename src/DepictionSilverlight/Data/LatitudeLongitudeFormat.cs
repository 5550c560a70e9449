/*
 * Choices for showing coordinates, as the published depiction names them (copied from the desktop
 * API): the first enum picks the notation of each value, the second what separates the pair.
 */
namespace DepictionSilverlight.Data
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
