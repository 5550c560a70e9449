namespace Depiction.DomainModel.Enumerations
{
    /// <summary>What kind of data a file holds: rows read one by one, a feature file, or elevation.</summary>
    public enum DataClass
    {
        Streaming,
        Connection,
        Elevation
    }
}
