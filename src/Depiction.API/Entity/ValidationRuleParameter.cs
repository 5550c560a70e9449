namespace Depiction.API.Entity
{
    /// <summary>One setting of a validation rule, as a rule lists them in its Parameters.</summary>
    public class ValidationRuleParameter
    {
    }
}
