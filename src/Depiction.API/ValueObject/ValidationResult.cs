namespace Depiction.API.ValueObject
{
    /// <summary>The outcome of a validation: whether the value passed, and why not.</summary>
    public class ValidationResult
    {
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
}
