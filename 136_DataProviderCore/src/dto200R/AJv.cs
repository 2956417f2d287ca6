/*
 * Implements the ATN2 scalar function: TQ parses two numeric arguments and returns the angle from
 * Math.Atan2 as text.
 */
using System;

namespace dto200R
{
    /// <summary>
    /// Provides the ATN2 function
    /// </summary>
    internal class AJv : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {

            if (parameters.Length != 2)
            {
                throw AnS.M("ATN2", "Two parameters are required.");
            }

            // Both arguments are parsed into the same one-element slot, so the first value must be
            // copied out before the second parse overwrites it.
            double[] val = new double[] { 0 };
            if (!AzT.E(parameters[0], val))
            {
                AzT.o("ATN2", parameters[0]);
            }

            double param1 = val[0];

            if (!AzT.E(parameters[1], val))
            {
                AzT.o("ATN2", parameters[1]);
            }

            double param2 = val[0];

            // The first argument is y and the second is x. Example: ("1", "-1") gives about
            // 2.356194 (3pi/4), while ("1", "1") gives about 0.785398.
            return System.Math.Atan2(param1, param2).ToString();
        }

        #endregion
    }
}
