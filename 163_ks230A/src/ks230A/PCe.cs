/*
 * Extends Plo with two members, each taking three strings.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PCe : Plo
	{
		XFM X(string A, string A_1, string A_2);

		Pzi[] A(string A, string A_1, string A_2);
	}
}
