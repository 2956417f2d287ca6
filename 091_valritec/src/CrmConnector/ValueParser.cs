/*
 * Converts optional text values to int, long and bool, turning null into zero or false and
 * reporting unparseable text as an OperationException with the same error code.
 */
using System;

namespace CrmConnector{
   internal class ValueParser{
	   public static int ParseInt(string value)
	   {
		   int result;
		   // Only null becomes 0; an empty or whitespace-only string still reaches int.Parse and
		   // fails.
		   bool isNull=(value==null);
		   if(isNull)
		   {
			   result=0;
		   }
		   else
		   {
			   try
			   {
				   // Any failure, including values outside int range, is rethrown with the
				   // untrimmed input in the message.
				   result=int.Parse(value.Trim());
			   }
			   catch(Exception)
			   {throw(new OperationException("rsb:StrFormat","Error parsing integer value ["+value+"]"));}
		   }
		   return result;
	   }
	   public static long ParseLong(string value) {
           long result;
           bool isNull = (value == null);
           if (isNull) {
               result = 0;
           } else {
               try {
                   // The wider range means "9999999999" parses here but would fail in ParseInt.
                   result = long.Parse(value.Trim());
               } catch (Exception) {
                   throw new OperationException("rsb:StrFormat", "Error parsing long value [" + value + "]");
               }
           }
           return result;
       }

       public static bool ParseBool(string value) {
           bool result;
           // Empty text also yields false, but whitespace-only text passes this check, trims to
           // empty and is rejected below.
           bool check = value!=null && value.Length > 0;
           if (!check) {
               result = false;
           } else {
               value = value.Trim();
               // Words match case-insensitively after trimming, so " TRUE " gives true.
               check = !value.Equals("1") && !value.ToLower().Equals("yes") && !value.ToLower().Equals("true");
               if (!check) {
                   result = true;
               } else {
                   check = !value.Equals("0") && !value.ToLower().Equals("no") && !value.ToLower().Equals("false");
                   if (!check) {
                       result = false;
                   } else {
                       throw new OperationException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
                   }
               }
           }
           return result;
       }

   }
}
