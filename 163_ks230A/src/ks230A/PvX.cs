/*
 * Two parameterless actions and one parameterless long query.
 */
using ks0D4;

namespace ks230A
{
	internal interface PvX
	{
		void S();

		void c();

		long P();
	}
}
