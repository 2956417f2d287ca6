/*
 * Passes b to XNM and adds nothing else.
 */
namespace ks230A
{
	internal class XNj : XNM
	{
	public XNj(XNy b) : base(b)
	{
	}
	}
}
