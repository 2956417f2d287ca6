/*
 * Forwards every call it implements, unchanged, to the inherited J; only aCC and aPJ add steps of
 * their own.
 */
namespace ceo230G
{
    sealed class PPm : PPH, PPf
    {
		public void aPF(bool flag)
		{
			J.aPF(flag);
		}

		public void aPY(bool flag)
		{
			J.aPY(flag);
		}

		public override void aCC()
		{
			base.aCC();
			J.aCC();
		}

		public void aPJ(PPq item)
		{
			// A nonzero mef is first passed to d, D and J, then reset to zero, so these steps run
			// once per stored value before the item is forwarded.
			if (mef != 0)
			{
				d.u(mef);
				D.v(mef);
				J.aPN(mef);
				J.D();
				mef = 0;
			}
			J.aPJ(item);
		}

		public void bx(byte[] buffer, int offset, int count)
		{
			J.bx(buffer, offset, count);
		}

		public void mo(int value)
		{
			J.mo(value);
		}

		public void aPo(int value)
		{
			J.aPo(value);
		}

		public void aPV()
		{
			J.aPV();
		}

		public void aPW()
		{
			J.aPW();
		}

		public void aPq(string text)
		{
			J.aPq(text);
		}

		public void aPN(long value)
		{
			J.aPN(value);
		}
	}
}
