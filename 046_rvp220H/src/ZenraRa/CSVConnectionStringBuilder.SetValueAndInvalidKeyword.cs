using System;
using System.Data.Common;

namespace ZenraRa
{
    public partial class CSVConnectionStringBuilder : DbConnectionStringBuilder
    {

        private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\s+");
        // Build an invalid condition exception  Non-existent  Key value
        private Exception InvalidKeyword(string keyword)
        {
            // The exception is returned rather than thrown, so the caller decides where to throw
            // it; the rejected keyword is placed in quotes in the message to show the exact name
            // given.
            return new ArgumentException(rvp220H.MessageFormatter.
                                                   F("Keyword not supported: '{0}'", new object[] { keyword }));
        }

        // Sets the key corresponding to the given if the given value is Null the key value is set to Null, Otherwise Convert Value values to character types and set them
        private void SetValue(string key, object value) => base[key] =
                                                                        ((value == null) ? null : Convert.ToString(value));
    }
}
