using System;

namespace dto200R
{
    /// <summary>
    /// Provides the ACOS function
    /// </summary>
    internal class AJQ : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        /// <summary>
        /// Exactly one argument is accepted; parsing is done as double, as in ABS.
        /// </summary>
        public override string TQ(string[] parameters)
        {

            if (parameters.Length != 1)
            {
                throw AnS.M("ACOS", "You must set one parameter.");
            }

            double[] val = new double[] { 0 };
            // On a parse failure AzT.j is called; if it returns, val[0] still holds 0.
            if (!AzT.E(parameters[0], val))
            {
                AzT.j("ACOS", parameters[0]);
            }

            // Inputs outside -1 to 1 return null instead of NaN, as the info text states.
            if (-1 > val[0] || val[0] > 1)
            {
                return null;
            }

            return System.Math.Acos(val[0]).ToString();
        }

        #endregion
    }
}
