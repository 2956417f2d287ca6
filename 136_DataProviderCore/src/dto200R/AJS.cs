/*
 * Implements the ATAN scalar function: TQ parses exactly one numeric argument through AzT.E and
 * returns its arc tangent in radians as text.
 */
using System;

namespace dto200R
{
    /// <summary>
    /// Provides the ATAN function
    /// </summary>
    internal class AJS : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw AnS.M("ATAN", "You must set one parameter.");
            }

            // The one-element array is the slot AzT.E writes the parsed value into; on failure
            // AzT.o receives the function name and the raw text.
            double[] val = new double[] { 0 };
            if (!AzT.E(parameters[0], val))
            {
                AzT.o("ATAN", parameters[0]);
            }

            // Example: "1" gives about 0.785398 (pi/4); the text form follows the current culture
            // used by double.ToString.
            return System.Math.Atan(val[0]).ToString();
        }
        #endregion
    }
}
