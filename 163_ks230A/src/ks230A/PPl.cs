/*
 * Two members with identical signatures, each returning an object from four strings.
 */
using ks0D4;
using ks2d7;
using ks323;
using ks484;
using ks8cd;

namespace ks230A
{
	internal interface PPl
	{
		object cY(string A, string A_1, string A_2, string A_3);

		object cK(string A, string A_1, string A_2, string A_3);
	}
}
