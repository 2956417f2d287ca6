/*
 * Implements the CEILING scalar function: TQ parses its first argument as a number and returns the
 * result of AzT.H on it, as text.
 */
namespace dto200R
{
    /// <summary>
    /// Provides the CEILING function
    /// </summary>
    internal class AJx : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.vendor.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {

            // Only an empty argument list is rejected; arguments after the first are ignored.
            if (parameters.Length < 1)
            {
                throw AnS.M("CEILING", "At least one parameter is required.");
            }

            // AzT.E fills this one-element array with the parsed value; on failure AzT.o receives
            // the function name and the raw argument.
            double[] val = new double[] { 0 };
            if (!AzT.E(parameters[0], val))
            {
                AzT.o("CEILING", parameters[0]);
            }


            return AzT.H(val[0]).ToString();
        }

        #endregion
    }
}
