/*
 * Implements the CHAR scalar function: fx returns its descriptive info markup, and TQ maps one
 * integer argument, given as text, to a one-character string.
 */
using System;

namespace dto200R
{
    /// <summary>
    /// Provides the CHAR function
    /// </summary>
    internal class AJD : AJT, AJf
    {
        #region AJf Members


        /// <summary>
        /// Returns the reflection info for this class
        /// </summary>
        public string fx()
        {
            string info = @"<rsb:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.vendor.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></rsb:info>";
            return info;
        }
        #endregion

        #region AJT Members

        public override string TQ(string[] parameters)
        {

            if (parameters.Length != 1)
            {
                throw new ch("CHAR", AnS.L("You must set one parameter."));
            }

            // A null argument yields a string holding the single character with code zero, not
            // null.
            if (parameters[0] == null)
            {
                return '\0' + "";
            }

            // Any parse failure, including non-numeric or overflowing text, is swallowed and
            // leaves -1, which the range test below turns into null. Example: "65" gives "A",
            // while "256" and "x" both give null.
            int result = -1;
            try
            {
                result = int.Parse(parameters[0]);
            }
            catch (Exception) { }

            if (result >= 0 && result <= 255)
            {
                return ((char)result) + "";
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
