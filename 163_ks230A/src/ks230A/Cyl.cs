/*
 * Returns a string array and answers one boolean query.
 */
using ks0D4;

namespace ks230A
{
	internal interface Cyl
	{
		string[] S();

		bool E();
	}
}
