/*
 * CheckLicense compares the local clock with a fixed cutoff and throws what
 * LicenseExceptionFactory.C returns once the cutoff has passed.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel;

namespace App.Keyed
{
		internal sealed class LicenseGuard
		{
			public static void CheckLicense()
			{
				DateTime a = DateTime.Now;
				// The cutoff is midnight at the start of its day, so any later moment on that day
				// already throws.
				bool b = a.CompareTo(new DateTime(2017, 5, 14)) <= 0;

				if (!b)
				{
					throw LicenseExceptionFactory.C("LicenseException", "The beta version of {0} used by this application has expired.\nPlease visit {1} for an updated version.", new object[]{"CData Provider for OracleSalesCloud", "www.provider.example"});
				}
			}
		}
}
