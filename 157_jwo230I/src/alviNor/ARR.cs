using System;

namespace alviNor
{
	/// <summary>
	/// Type and format constants for Workday data.
	/// </summary>
	internal class ARR
	{
		//<SUMMARY>
		//Converts Workday field types to column types.
		//</SUMMARY>
		public static String G(String fieldType)
		{
			// The match ignores case. A null fieldType throws here.
			fieldType = fieldType.ToLower();
			if (fieldType.Equals("datetimezone"))
			{
				// Callers must handle null, which marks a column that is not returned.
				return null;  // Fields of this type should not be returned 
			}
			else if (fieldType.Contains("instance") || fieldType.Equals("text")
				|| fieldType.Equals("currency"))
			{
				return "String";
			}
			else if (fieldType.Equals("boolean") || fieldType.Equals("time")) 
			{ 
				// The lowered input is returned unchanged, so the result is "boolean" or "time".
				return fieldType; 
			}
			else if (fieldType.Equals("date"))
			{
				return "timestamp";
			}
			else if (fieldType.Equals("numeric"))
			{
				return "double";
			}
			else
			{
				return "String";  // default case
			}
		}

		//<SUMMARY>
		//Format strings for date conversions.
		//</SUMMARY>
		public static String c = "yyyy-MM-dd";
		/// <summary>
		/// The trailing Z is a .NET UTC-offset specifier, as in 2024-01-31 13:05:00-05:00.
		/// </summary>
		public static String S = "yyyy-MM-dd HH:mm:ssZ";
		//
		// Error String Constants
		//
		public static String[] n = { 
		    "Invalid Parameter Values for parameter: ", "cannot resolve instance " };
	}
}
