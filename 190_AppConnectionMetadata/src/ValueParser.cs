/*
 * Parses integer and boolean text strictly. Null gives a default, and unrecognised text throws a
 * MetadataException.
 */
namespace App.ConnectionMetadata 
{
    class ValueParser
    {
        /// <summary>
        /// Null gives 0. Otherwise the trimmed text is parsed, so " 42 " gives 42. Any parse
        /// failure, including a value outside the int range, throws a MetadataException that quotes
        /// the input.
        /// </summary>
        public static int ParseInt(string input)
        {
            if (input == null)
                return 0;

            try
            {
                return int.Parse(input.Trim());
            }
            catch (System.Exception)
            {
                throw new MetadataException("rsb:StrFormat", "Error parsing integer value [" + input + "]");
            }
        }

        /// <summary>
        /// Null gives false. After trimming, "1", "yes" and "true" give true, and "0", "no" and
        /// "false" give false; the words match in any case. Example: " YES " is true, while "2"
        /// throws a MetadataException.
        /// </summary>
        public static bool ParseBool(string input)
        {
            if (input == null)
                return false;

            input = input.Trim();

            if (input.Equals("1") || input.ToLower().Equals("yes") || input.ToLower().Equals("true"))
            {
                return true;
            }
            else if (input.Equals("0") || input.ToLower().Equals("no") || input.ToLower().Equals("false"))
            {
                return false;
            }
            else
            {
                throw new MetadataException("rsb:StrFormat", "Error parsing boolean value [" + input + "]");
            }
        }



    }
}
