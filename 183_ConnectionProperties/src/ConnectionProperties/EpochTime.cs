using System;

namespace ConnectionProperties
{

	/// <summary>
	/// Converts between local DateTime ticks and milliseconds
	/// since 00:00:00 January 1, 1970 UTC.
	/// </summary>
	internal sealed class EpochTime
	{

		// ***************************** statics ********************************
		static EpochTime()
		{
			System.DateTime dt1 = new System.DateTime(1970, 1, 1);
			System.DateTime dt2 = new System.DateTime(1, 1, 1);
			// Milliseconds from 0001-01-01 to 1970-01-01, which is 62135596800000.
			JavaScriptTimeDiff = (dt1 - dt2).Ticks / 10000;
		}

		///@~english 
		/// <summary> Converts local DateTime ticks into milliseconds since 1970-01-01 UTC.
		///  
		/// @param localTicks ticks of a local time.
		/// @return milliseconds since 1970-01-01 UTC.
		///</summary>
		public static long ToUnixMillis(long localTicks)
		{
			long returnValue;
			System.DateTime dt = new System.DateTime(localTicks);
			// The input ticks are read as local time, so the result shifts with the machine's time
			// zone and daylight rules.
			dt = dt.ToUniversalTime();
			returnValue = dt.Ticks / 10000 - JavaScriptTimeDiff;
			return returnValue;
		}

		///@~english  
		/// <summary> Converts milliseconds since 1970-01-01 UTC into local DateTime ticks. 
		///  
		/// @param unixMillis
		/// @return ticks of the corresponding local time.
		/// 
		///</summary>
		public static long FromUnixMillis(long unixMillis)
		{
			long returnValue;
			// Milliseconds 0 become 621355968000000000 UTC ticks before the local conversion.
			System.DateTime dt = new System.DateTime((unixMillis + JavaScriptTimeDiff) * 10000);
			dt = dt.ToLocalTime();
			returnValue = dt.Ticks;
			return returnValue;
		}

		//----------------------------------------------------------------------------
		static private long JavaScriptTimeDiff;
	}
}
