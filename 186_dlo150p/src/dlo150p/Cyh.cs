using System;

namespace dlo150p
{
	/// <summary>
	/// Summary description for DateTime.
	/// </summary>
	internal sealed class Cyh
	{
		static Cyh()
		{
			System.DateTime jan1970 = new DateTime(1970, 1, 1);
			System.DateTime jan1AD = new DateTime(1, 1, 1);
			adjust = (jan1970 - jan1AD).Ticks/10000;
		}

		private static long adjust = 0;

		/// <summary>
		/// Return time in milliseconds relative to January 1, 1970.
		/// </summary>
		public static long t(long x)
		{
			System.DateTime dt = new DateTime(x);
			dt = dt.ToUniversalTime();
			return dt.Ticks / 10000 - adjust;
		}
	}
}
