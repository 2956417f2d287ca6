/*
 * Passes each call it receives on to the wrapped object r. GIW first flushes a pending nonzero
 * lzw, and ZG also runs the base ZG before r's.
 */
namespace drarozo
{
	internal sealed class cJv : cJJ, cJd
	{
		public void GIH(bool value)
		{
			this.r.GIH(value);
		}

		public void GIl(bool value)
		{
			this.r.GIl(value);
		}

		public override void ZG()
		{
			base.ZG();
			this.r.ZG();
		}

		public void GIW(cJc item)
		{
			// A nonzero lzw goes to lzu, T and r, then r.U runs. lzw is then reset to 0L, so later
			// GIW calls skip this step until lzw is set again.
			bool flag = this.lzw != 0L;
			if (flag)
			{
				this.lzu.y(this.lzw);
				this.T.p(this.lzw);
				this.r.GIq(this.lzw);
				this.r.U();
				this.lzw = 0L;
			}
			this.r.GIW(item);
		}

		public void lO(byte[] buffer, int offset, int count)
		{
			this.r.lO(buffer, offset, count);
		}

		public void dt(int value)
		{
			this.r.dt(value);
		}

		public void GIt(int value)
		{
			this.r.GIt(value);
		}

		public void Gqn()
		{
			this.r.Gqn();
		}

		public void GqM()
		{
			this.r.GqM();
		}

		public void GIX(string text)
		{
			this.r.GIX(text);
		}

		public void GIq(long value)
		{
			this.r.GIq(value);
		}
	}
}
