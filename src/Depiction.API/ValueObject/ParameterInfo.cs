using System;
using Depiction.API.Interface;

namespace Depiction.API.ValueObject
{
    /// <summary>Describes one input of a behaviour or condition: its key in the parameter bag and its type.</summary>
    public class ParameterInfo
    {
        public ParameterInfo(string parameterKey, Type parameterType)
        {
            ParameterKey = parameterKey;
            ParameterType = parameterType;
        }

        public string ParameterKey { get; private set; }
        public Type ParameterType { get; private set; }
        public string ParameterName { get; set; }
        public string ParameterDescription { get; set; }
        public IValidationRule[] ValidationRules { get; set; }
        public string[] PossibleValues { get; set; }
    }
}
