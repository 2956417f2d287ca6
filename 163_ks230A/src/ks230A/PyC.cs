/*
 * One member that returns a string for a string.
 */
using ks0D4;

namespace ks230A
{
	internal interface PyC
	{
		string VB(string A);
	}
}
