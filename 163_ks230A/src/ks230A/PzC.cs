/*
 * Returns a string for a string argument, and separately a string array.
 */
using ks0D4;

namespace ks230A
{
	internal interface PzC
	{
		string ID(string A);

		string[] Tw();
	}
}
