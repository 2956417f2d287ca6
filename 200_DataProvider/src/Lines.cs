/*
 * Exposes the platform line separator as a shared, writable static field.
 */
using System;

namespace DataProvider
{
	internal class Lines
	{
		public static string NewLine = Environment.NewLine;
	}
}
