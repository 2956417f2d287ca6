/*
 * Throws a license error built by FT.l once the local clock is past a fixed cutoff; the cutoff
 * moment itself still passes.
 */
using System;

namespace djo160V
{
	internal sealed class QPP
	{
		public static void G()
		{
			System.DateTime now = System.DateTime.Now;
			bool notExpired = (now.CompareTo(new System.DateTime(2016, 6, 1)) <= 0);
			if (!notExpired)
			{
				throw FT.l("LicenseException", "The beta version of {0} used by this application has expired.\nPlease visit {1} for an updated version.", new object[] { "EvdeFen Provider for JSON 2016", "www.evdefen.com" });
			}
		}
	}
}
