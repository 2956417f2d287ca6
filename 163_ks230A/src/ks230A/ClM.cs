/*
 * One parameterless member that returns an int.
 */
using ks0D4;

namespace ks230A
{
	internal interface ClM
	{
		int BV();
	}
}
