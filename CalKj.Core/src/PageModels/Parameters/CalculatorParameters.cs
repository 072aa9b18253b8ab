/*
 * Navigation payload telling the calculator page which conversion direction to start in.
 */
using CalKj.Core.Models;

namespace CalKj.Core.PageModels.Parameters
{
    public class CalculatorParameters
    {
        public CalculatorParameters(ConversionDirection conversionDirection)
        {
            ConversionDirection = conversionDirection;
        }

        public ConversionDirection ConversionDirection { get; set; }
    }
}
