/*
 * Forwards each call to the inner object d; only NNG adds a base step and NSS adds a flush of a
 * pending value.
 */
namespace ruo230f
{
	sealed class KqG : KqK, Kqw
	{
		public void NSv(bool value)
		{
			this.d.NSv(value);
		}

		public void NSD(bool value)
		{
			this.d.NSD(value);
		}

		public override void NNG()
		{
			base.NNG();
			this.d.NNG();
		}

		public void NSS(Kqe entry)
		{
			// A nonzero lnu is handed to lnt, W and d, then d.t() runs. Resetting lnu to zero
			// stops the next NSS from passing the same value again.
			bool flag = this.lnu != 0L;
			if (flag)
			{
				this.lnt.P(this.lnu);
				this.W.y(this.lnu);
				this.d.NSc(this.lnu);
				this.d.t();
				this.lnu = 0L;
			}
			this.d.NSS(entry);
		}

		public void Wq(byte[] buffer, int offset, int count)
		{
			this.d.Wq(buffer, offset, count);
		}

		public void rH(int value)
		{
			this.d.rH(value);
		}

		public void NSH(int value)
		{
			this.d.NSH(value);
		}

		public void NSL()
		{
			this.d.NSL();
		}

		public void NSK()
		{
			this.d.NSK();
		}

		public void NSE(string text)
		{
			this.d.NSE(text);
		}

		public void NSc(long value)
		{
			this.d.NSc(value);
		}
	}
}
