/*
 * Returns a Type for one string and an object for another.
 */
using System;
using ks0D4;

namespace ks230A
{
	internal interface Pvk
	{
		Type VN(string A);

		object VY(string A);
	}
}
