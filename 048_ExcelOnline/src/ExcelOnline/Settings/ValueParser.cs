namespace ExcelOnline.Settings
{
    /// <summary>
    /// Static class, contains some helper methods
    /// </summary>
	internal static class ValueParser
	{
        /// <summary>
        /// Parses a string as an integer
        /// </summary>
        /// <param name="value">A value representing an integer</param>
        /// <returns>The parsed integer</returns>
		public static int ParseInt(string value)
		{
			int result;
			if (value == null)
			{
				result = 0;
			}
			else
			{
				try
				{
					result = int.Parse(value.Trim());
				}
				catch (System.Exception)
				{
					throw new ConnectorException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
				}
			}
			return result;
		}

        /// <summary>
        /// Parses a string as a boolean
        /// </summary>
        /// <param name="value">A value representing a true or false value.</param>
        /// <returns>The boolean</returns>
        public static bool ParseBool(string value)
		{
			bool result;
			if (value == null)
			{
				result = false;
			}
			else
			{
				value = value.Trim();
				if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
				{
					result = true;
				}
				else
				{
					if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false"))
					{
						result = false;
					}
					else
					{
						throw new ConnectorException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
					}
				}
			}
			return result;
		}
	}
}
