/*
 * Implements the ABS scalar function: TQ parses exactly one numeric argument and returns its
 * absolute value as text.
 */
using System;

namespace dto200R
{
    /// <summary>
    /// Provides the ABS function
    /// </summary>
    internal class AJh : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {

            if (parameters.Length != 1)
            {
                throw AnS.M("ABS", "You must set one parameter.");
            }

            // The one-element array is the slot AzT.E fills with the parsed number; when parsing
            // fails, AzT.o is given the function name and the raw argument.
            double[] val = new double[] { 0 };
            if (!AzT.E(parameters[0], val))
            {
                AzT.o("ABS", parameters[0]);
            }


            // Example: "-2.5" gives 2.5, printed by double.ToString in the current culture.
            return System.Math.Abs(val[0]).ToString();
        }

        #endregion
    }
}
