namespace ue240u
{
	internal sealed class Mrp : Mrl, Mrx
	{
		public void xhJ(bool value)
		{
			this.w.xhJ(value);
		}

		public void xhi(bool value)
		{
			this.w.xhi(value);
		}

		public override void ZG()
		{
			// The base ZG runs before the wrapped w.ZG.
			base.ZG();
			this.w.ZG();
		}
		/// <summary>
		/// A nonzero kjy is first handed to kjn.H, h.j and w.xhZ, then w.P runs. Only after that is
		/// value forwarded to w.xhc.
		/// </summary>
		public void xhc(Mrj value)
		{
			bool flag = this.kjy != 0L;
			if (flag)
			{
				this.kjn.H(this.kjy);
				this.h.j(this.kjy);
				this.w.xhZ(this.kjy);
				this.w.P();
				// Zeroing kjy means the next call skips this block until kjy is set again.
				this.kjy = 0L;
			}
			this.w.xhc(value);
		}

		public void YQ(byte[] buffer, int offset, int count)
		{
			this.w.YQ(buffer, offset, count);
		}

		public void ik(int value)
		{
			this.w.ik(value);
		}

		public void xhk(int value)
		{
			this.w.xhk(value);
		}

		public void xhd()
		{
			this.w.xhd();
		}

		public void xhS()
		{
			this.w.xhS();
		}
		public void xhF(string value)
		{
			this.w.xhF(value);
		}
		public void xhZ(long value)
		{
			this.w.xhZ(value);
		}
	}
}
