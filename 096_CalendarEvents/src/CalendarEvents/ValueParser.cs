using System;

namespace CalendarEvents {
	/// <summary>
	/// Turns setting text into numbers and flags. Null gives 0 or false; unreadable text raises
	/// ServiceException with the "rsb:StrFormat" code and the raw value in the message.
	/// </summary>
	class ValueParser 	{
	 	/// <summary>
	 	/// Convert a string value to int.  Throw an exception for invalid values.
	 	/// </summary>
	 	static public int ParseInt(String a) {  	 		  
	 		int b;
      // 0 is default for null.
      if (a == null)
      	return 0;
      
      try  {
      	// Trim first so " 42 " reads as 42. Overflow and bad format both end up as the same
      	// StrFormat error.
      	b = Int32.Parse(a.Trim());  	 		
	  	}
  		catch(Exception)  {
        throw new ServiceException("rsb:StrFormat", "Error parsing integer value [" + a + "]");
  		}

      return b;
	 	}

	 	/// <summary>
	 	/// Convert a string value to long.  Throw an exception for invalid values.
	 	/// </summary>
	 	static public long ParseLong(String a) {  	 		  
	 		long b;

      // 0 is default for null.
      if (a == null)
      	return 0;

      try {
      	b = Int64.Parse(a.Trim());
	  	}
  		catch(Exception)  {
        throw new ServiceException("rsb:StrFormat", "Error parsing long value [" + a + "]");
  		}

      return b;
	 	}

   	/// <summary>
   	/// Convert a string value to boolean.  Throw an exception for invalid values.
   	/// </summary>
   	/// <param name="a">String type.</param>   
   	static public bool ParseBool(String a) {
      bool b;

      // Unlike the number parsers, empty text also counts as false here.
      if (a == null || a.Length < 1)
      	return false;

      // Whitespace-only input becomes empty after the trim and falls through to the error branch.
      a = a.Trim();
      if (a.Equals("1") || a.ToLower().Equals("yes") || a.ToLower().Equals("true"))
         b = true;
      else if (a.Equals("0") || a.ToLower().Equals("no") || a.ToLower().Equals("false"))
         b = false;
      else 
      	throw new ServiceException("rsb:StrFormat", "Error parsing boolean value [" + a + "]");

      return b;
    }
   }
}
