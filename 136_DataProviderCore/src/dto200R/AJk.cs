/*
 * Implements the ASIN scalar function: TQ parses exactly one numeric argument and returns its arc
 * sine in radians as text.
 */
using System;

namespace dto200R
{
    /// <summary>
    /// Provides the ASIN function
    /// </summary>
    internal class AJk : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {

            if (parameters.Length != 1)
            {
                throw AnS.M("ASIN", "You must set one parameter.");
            }

            // AzT.E writes the parsed value into this one-element array; a failed parse hands the
            // function name and the raw text to AzT.o.
            double[] val = new double[] { 0 };
            if (!AzT.E(parameters[0], val))
            {
                AzT.o("ASIN", parameters[0]);
            }

            // Example: "1" gives about 1.570796 (pi/2) and "0" gives 0; the text form comes from
            // double.ToString.
            return System.Math.Asin(val[0]).ToString();
        }

        #endregion
    }
}
