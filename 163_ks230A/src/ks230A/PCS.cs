/*
 * One parameterless member that returns a Pzi array.
 */
using ks0D4;
using ks2d7;

namespace ks230A
{
	internal interface PCS
	{
		Pzi[] a();
	}
}
