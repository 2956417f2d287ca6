/*
 * A public interface with five JZ overloads, one for each argument type.
 */
using ks0D4;

namespace ks230A
{
	public interface Pbd
	{
		void JZ(PdM A);

		void JZ(PoS A);

		void JZ(Por A);

		void JZ(PQl A);

		void JZ(PQX A);
	}
}
