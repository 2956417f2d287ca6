/*
 * Passes each call on to d; only yhk and ypg add steps, running base.yhk first and clearing a
 * nonzero jet first.
 */
using System.Runtime.CompilerServices;
using fn230e;
namespace fn230e
{
	internal sealed class WVH : lzk, WVV
	{
		public void ypL(bool enabled)
		{
			d.ypL(enabled);
		}
		public void ypN(bool enabled)
		{
			d.ypN(enabled);
		}
		public override void yhk()
		{
			base.yhk();
			d.yhk();
		}
		public void ypg(lzJ target)
		{
			// A nonzero jet goes to C.I, o.j and d.ybh, then d.w runs and jet resets to 0, so a
			// repeated ypg call skips this.
			bool flag = this.jet != 0L;
			if (flag)
			{
				this.C.I(this.jet);
				this.o.j(this.jet);
				this.d.ybh(this.jet);
				this.d.w();
				this.jet = 0L;
			}
			this.d.ypg(target);
		}
		public void Ta(byte[] buffer, int offset, int count)
		{
			this.d.Ta(buffer, offset, count);
		}
		public void gs(int value)
		{
			this.d.gs(value);
		}
		public void yps(int value)
		{
			this.d.yps(value);
		}
		public void ypi()
		{
			this.d.ypi();
		}
		public void ypW()
		{
			this.d.ypW();
		}
		public void ypz(string text)
		{
			this.d.ypz(text);
		}
		public void ybh(long handle)
		{
			this.d.ybh(handle);
		}
	}
}
