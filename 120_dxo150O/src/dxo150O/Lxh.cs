/*
 * Handles a break element that accepts no attributes; running it calls two context methods, then
 * throws LVi to unwind execution.
 */
namespace dxo150O
{
	internal sealed class Lxh : Lxs
	{
		private Lkm element;

		public Lxh(Lkm node)
		{
			element = node;
			if (node.cbb != null && node.cbb.R() != 0)
			{
				throw new LVE("rsb:break", "rsb:break should not have any attributes.", element);
			}
		}

		public void Hl(LOW context)
		{
			context.i();
			context.Va(element.cbd);
			throw new LVi(element);
		}
	}
}
