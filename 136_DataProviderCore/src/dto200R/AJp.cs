/*
 * Implements the CONTAINS scalar function by checking for two arguments and delegating the search
 * to a shared mRf instance.
 */
namespace dto200R
{
    /// <summary>
    /// Provides the CONTAINS function
    /// </summary>
    internal class AJp : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {
            // Exactly two arguments, the text to search and the text to find; any other count
            // throws with this class's name.
            if (parameters.Length != 2)
            {
                throw AnS.M(Bn.gC(this), "Two parameters are required.");
            }

            // The literals "1" and "0" follow the text to find, lining up with the documented
            // result of 1 when found and 0 otherwise.
            return containsFinder.Yk(parameters[0], new string[3] { parameters[1], "1", "0" });
        }
        #endregion

        /// <summary>
        /// Shared by all AJp instances and all calls.
        /// </summary>
        private static mRf containsFinder = new mRf();
    }
}
