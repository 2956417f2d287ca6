/*
 * Implements the CONCAT scalar function by handing every argument, together with an empty string,
 * to Bn.WI.
 */
namespace dto200R
{
    /// <summary>
    /// Provides the CONCAT function
    /// </summary>
    internal class AJw : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {
            // No argument count is checked here, so the whole array reaches Bn.WI in its original
            // order, however many values it holds.
            return Bn.WI("", parameters);
        }

        #endregion
    }
}
