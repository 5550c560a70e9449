using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.Core.Service
{
    public static class ValidatorService
    {
        public static ValidationResult Validate(IValidationRule[] validationRules, object ValueToValidate)
        {
            // if all the validation rules are passed
            // the "auto valid" result will return
            if (validationRules != null)
            {
                foreach (IValidationRule rule in validationRules)
                {
                    ValidationResult result = rule.Validate(ValueToValidate);
                    if (!result.IsValid)
                    {
                        // Return the first error found, quitting the loop
                        return result;
                    }
                }
            }

            // return auto valid, since nothing has failed up to this point...
            // either there were no validation rules, or all validation rules have been
            // satisfied for the input value.
            return new ValidationResult()
                       {
                           IsValid = true
                       };
        }
    }
}
