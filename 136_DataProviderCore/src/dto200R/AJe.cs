/*
 * Implements the CHARINDEX scalar function by checking the argument count and handing the search
 * to a shared mJp instance.
 */
namespace dto200R
{
    /// <summary>
    /// Provides the CHARINDEX function
    /// </summary>
    internal class AJe : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {
            // Accepts two or three arguments: the text to find, the text to search and an optional
            // start position; any other count throws with this class's name.
            if (parameters.Length < 2)
            {
                throw AnS.M(Bn.gC(this), "You must set at least two parameters.");
            }

            if (parameters.Length > 3)
            {
                throw AnS.M(Bn.gC(this), "You can set at most three parameters.");
            }

            string testValue;
            if (parameters.Length == 2)
            {
                // The argument order is rearranged: the text to search goes first, followed by the
                // text to find and, when given, the start position. Example: ("b", "abc", "1") is
                // passed as "abc" with {"b", "1"}.
                testValue = indexFinder.Yk(parameters[1], new string[1] { parameters[0] });
            }
            else
            {
                testValue = indexFinder.Yk(parameters[1], new string[2] { parameters[0], parameters[2] });
            }

            return testValue;
        }
        #endregion

        /// <summary>
        /// One mJp instance is shared by every AJe and every call.
        /// </summary>
        private static mJp indexFinder = new mJp();
    }
}
