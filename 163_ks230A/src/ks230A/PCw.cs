/*
 * Returns an Xjj of string pairs, a PjN of strings, and two strings.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface PCw
	{
		Xjj<string, string> Ix();

		PjN<string> Ir();

		string VI(bool A);

		string xw(string A, bool A_1);

		void IM();
	}
}
