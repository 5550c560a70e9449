using System.Collections.Generic;
using System.Linq;
using Depiction.API.Interface;
using System.ComponentModel;
using System.Windows.Media;

namespace Depiction.VisualModel.Command.Thematic
{
    public class ColorInterpolator : IColorMap
    {
        readonly IList<System.Windows.Media.Color> colorList;
        readonly bool singleColor;
        readonly IList<double> valueList = new List<double>();
        static readonly TypeConverter toDoubleConverter = TypeDescriptor.GetConverter(typeof(double));

        /// <param name="domainPoints">The list of input domain points. Must be the same size as the color points list.</param>
        /// <param name="colorPoints">The list of input color points. Must be the same size as the domain points list.</param>
        public ColorInterpolator(IList<object> domainPoints, IList<System.Windows.Media.Color> colorPoints)
        {
            for (int i = 0; i < domainPoints.Count; i++)
            {
                object objValue = domainPoints[i];
                
                double value;
                TryConvertToDouble(objValue, out value);
                valueList.Add(value);
            }
            if (valueList[0] == double.NegativeInfinity && valueList.Last() == double.PositiveInfinity)
                singleColor = true;

            colorList = colorPoints;
        }

        #region IColorMap Members

        public System.Windows.Media.Color GetColorForValue(object value)
        {
            if (singleColor)
                return colorList[0];          
            
            double dValue;
            if (!TryConvertToDouble(value, out dValue))
                throw new System.ArgumentException("Input value of type " + value.GetType().FullName + " cannot be converted to type double.");

            //If the value is less than or equal to the first value that we have (which is our lower bound)
            //then return the corresponding color.  It defines the left bound of all colors.
            if (dValue <= valueList[0])
                return colorList[0];

            //From the beginning of the list of values that we have...
            int index;
            for (index = 0; index < colorList.Count; index++)
            {
                //If we are not less than the max index (which is the size - 1) and we 
                //are less than the next number in the list, it means that we have found
                //where in the list the input value should fit.  So break out as we have found
                //the lower bounds of the linear interpolation that needs to happen.
                if (index < colorList.Count - 1 && dValue < valueList[index + 1])
                {
                    break;
                }
            }

            //If we are after the index range (like the input value has exceeded every number we have) then
            //return the last color as we define the right bound of all colors.
            if (!(index < colorList.Count))
                return colorList.Last();

            double leftBound = valueList[index];
            double rightBound = valueList[index + 1];

            float normalized = (float)((dValue - leftBound) / (rightBound - leftBound));

            Color leftColor = colorList[index];
            Color rightColor = colorList[index + 1];

            Color result = new Color
                {
                    A = (byte)(leftColor.A + normalized * (rightColor.A - leftColor.A)),
                    R = (byte)(leftColor.R + normalized * (rightColor.R - leftColor.R)),
                    G = (byte)(leftColor.G + normalized * (rightColor.G - leftColor.G)),
                    B = (byte)(leftColor.B + normalized * (rightColor.B - leftColor.B))
                };
            
            return result;
        }

        #endregion

        public static bool TryConvertToDouble(object input, out double output)
        {
            if (input is double)
            {
                output = (double)input;
                return !double.NaN.Equals(output);
            }

            if (input is string)
            {
                string sInput = input as string;
                if (double.TryParse(sInput, out output))
                    return true;

                output = sInput.GetHashCode();
                return true;
            }

            if (input is IMeasurement)
            {
                output = ((IMeasurement)input).GetValue();
                return true;
            }

            if (input == null)
            {
                output = double.NaN;
                return false;
            }

            if (toDoubleConverter.CanConvertFrom(input.GetType()))
            {
                output = (double)toDoubleConverter.ConvertFrom(input);
                return true;
            }
            
            output = input.GetHashCode();
            return true;
        }
    }
}
