/*
 * Two parameterless members, each returning a string array.
 */
using ks0D4;

namespace ks230A
{
	internal interface Pjg
	{
		string[] Aw();

		string[] Ae();
	}
}
