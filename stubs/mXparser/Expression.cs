// Stand-in for the expression library org.mariuszgromada.math.mxparser, which no registry serves.
// Only what the plug-in calls: an Expression built from its text and calculate(), which hands the
// evaluation to NCalc and, as the library does, returns NaN when the text cannot be computed.
using System;
using System.Globalization;

namespace org.mariuszgromada.math.mxparser
{
    public class Expression
    {
        private readonly string expressionString;

        public Expression(string expressionString)
        {
            this.expressionString = expressionString;
        }

        public double calculate()
        {
            try
            {
                var expression = new NCalc.Expression(expressionString, NCalc.ExpressionOptions.IgnoreCaseAtBuiltInFunctions);
                return Convert.ToDouble(expression.Evaluate(), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }
    }
}
