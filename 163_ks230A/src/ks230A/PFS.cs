/*
 * One member that returns a string array from three strings.
 */
using ks0D4;

namespace ks230A
{
	internal interface PFS
	{
		string[] uh(string A, string A_1, string A_2);
	}
}
