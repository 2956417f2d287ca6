/*
 * Implements the ASCII scalar function: TQ returns, as text, the numeric code of the first
 * character of its first argument.
 */
namespace dto200R
{
    /// <summary>
    /// Provides the ASCII function
    /// </summary>
    internal class AJI : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {
            // No argument, a null argument or empty text gives "0"; arguments after the first are
            // ignored.
            if (parameters.Length <= 0 || string.IsNullOrEmpty(parameters[0]))
            {
                return 0 + "";
            }

            // The cast yields the UTF-16 code unit, so non-ASCII characters give values above 127.
            // Example: "Apple" gives "65".
            char c = parameters[0][0];
            return ((int)c).ToString();
        }

        #endregion
    }

}
