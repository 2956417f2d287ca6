/*
 * Enumerable sequence of SuZ items, with members returning SuZ, three integer-returning and three
 * integer-taking members, an Sea intake and an FF error intake.
 */
using System.Collections.Generic;

namespace eeo160j
{
	internal interface SZS : System.Collections.Generic.IEnumerable<SuZ>, System.Collections.IEnumerable
	{
		bool qI();

		bool qj(int index);

		SuZ qv();

		SuZ qM();

		void qT(Sea source);

		void qE();

		void qB(FF error);

		SuZ qO();

		bool qK();

		int qz();

		void qW(int value);

		int aR();

		void qh(int value);

		int ax();

		void qD(int value);
	}
}
