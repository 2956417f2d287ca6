/*
 * Combines XMy, XMi, XMv and XMP, and adds four members.
 */
using ks0D4;

namespace ks230A
{
	internal interface XMS : XMy, XMi, XMv, XMP
	{
		void SQ(XMM A, int A_1, bool A_2);

		bool ec();

		bool eu();

		XMM eS();
	}
}
