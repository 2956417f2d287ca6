/*
 * Extends IList of XMP with nine more members, including one that returns another XMM and one that
 * takes an XMM.
 */
using System.Collections.Generic;
using ks0D4;

namespace ks230A
{
	internal interface XMM : IList<XMP>, ICollection<XMP>, IEnumerable<XMP>, System.Collections.IEnumerable
	{
		int eJ();

		int eI();

		XMP Jw(int A);

		void AQ(XMP A);

		void AD(XMP A);

		XMM eA();

		void Af(XMM A);

		int eT();

		void AN(int A);
	}
}
