/*
 * One member that returns an object from two ints.
 */
using ks0D4;

namespace ks230A
{
	internal interface PzQ
	{
		object X(int A, int A_1);
	}
}
