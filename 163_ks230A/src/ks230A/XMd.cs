/*
 * Is both an IList of XMP and an XMP itself, so an instance can be stored inside another such
 * list.
 */
using System.Collections.Generic;
using ks0D4;

namespace ks230A
{
	internal interface XMd : IList<XMP>, ICollection<XMP>, IEnumerable<XMP>, System.Collections.IEnumerable, XMP
	{
		int eJ();

		XMP Jw(int A);

		void AQ(XMP A);

		int MM(XMd A, Xoe A_1);

		void AY(bool A);
	}
}
