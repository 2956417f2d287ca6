/*
 * Returns the hash code of a new GUID as up to eight lowercase hex digits.
 */
using System;

namespace QueryEngine
{
	internal class IdGenerator
	{
		public static String NewToken()
		{
			int d = System.Guid.NewGuid().GetHashCode();
			return d.ToString("x");
		}
	}
}
