/*
 * One parameterless member that returns a ClH value.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cli
	{
		ClH Br();
	}
}
