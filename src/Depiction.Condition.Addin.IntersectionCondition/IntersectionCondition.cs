/*
 * Reports whether a trigger element intersects an affected element, and counts the condition as
 * met whenever the affected element has no zone of influence or no geometry.
 */
using System;
using System.AddIn;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.API.Interface;
using Depiction.Condition.AddinView;

namespace Depiction.Condition.Addin.IntersectionCondition
{
    [AddIn("IntersectionCondition", Version = "1.0.0")]
    public class IntersectionCondition : ConditionAddinView, ICondition
    {
        public ParameterInfo[] Parameters
        {
            // The array is empty, so the condition takes no inputs and Evaluate never reads
            // inputParameters.
            get { return new ParameterInfo[0]; }
        }

        public bool Evaluate(IElement triggerElement, IElement affectedElement, object[] inputParameters)
        {
            if (affectedElement.ZoneOfInfluence == null) return true;
            // The geometry null check and the intersection test both run under one lock on the
            // zone object.
            lock (affectedElement.ZoneOfInfluence)
            {
                if (affectedElement.ZoneOfInfluence.Geometry == null) return true;
                return affectedElement.Intersects(triggerElement);
            }
            
        }
    }
}
