/*
 * Extends XMi with two parameterless bool queries.
 */
namespace ks230A
{
	internal interface XMy : XMi, XMv, XMP
	{
		bool wZ();

		bool eL();
	}
}
