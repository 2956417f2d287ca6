using System;
using System.Data.Common;

namespace App.Networking
{
	internal class StopSignal
	{
	private volatile bool stopRequested = false;
	public void RequestStop ()
		{
			this.stopRequested = true;
		}
	}
	
	internal class ValueParser
	{
	
	/// <summary>
	/// Convert a string to an integer.
	/// </summary>
	/// <param name="s"> </param>
	/// <returns> result </returns>
	public static int ParseInt (string s)
		{
			int rg;
			if (s == null) {
				rg = 0;
			} else {
				try {
					rg = int.Parse (s.Trim ());
				} catch (Exception) {
					throw new BtrieveException ("rsb:StrFormat", "Error parsing integer value [" + s + "]");
				}
			}
			return rg;
		}
	
	/// <summary>
	/// Convert a string to a boolean.
	/// </summary>
	/// <param name="s"> </param>
	/// <returns> result </returns>
	public static bool ParseBool (string s)
		{
			bool rg;
			if (s == null) {
				rg = false;
			} else {
				s = s.Trim ();
				if (s.Equals ("1") || s.ToLower ().Equals ("yes") || s.ToLower ().Equals ("true")) {
					rg = true;
				} else if (s.Equals ("0") || s.ToLower ().Equals ("no") || s.ToLower ().Equals ("false")) {
					rg = false;
				} else {
					throw new BtrieveException ("rsb:StrFormat", "Error parsing boolean value [" + s + "]");
				}
			}
			return rg;
		}
	}
	
	
}
