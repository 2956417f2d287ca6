/*
 * Passes every member call on to the H member, except that jVm first hands a pending nonzero kqb
 * to a, V and H, calls H.M, and clears kqb.
 */
namespace dwo230R
{
	internal sealed class TeR : Tem, Tee
	{
		public void jVw(bool value)
		{
			this.H.jVw(value);
		}

		public void jVP(bool value)
		{
			this.H.jVP(value);
		}

		public override void ZP()
		{
			base.ZP();
			this.H.ZP();
		}

		public void jVm(TeI value)
		{
			// Zero in kqb means nothing is pending. Resetting it after the hand-off keeps a later
			// jVm from passing the same value again.
			bool flag = this.kqb != 0L;
			if (flag)
			{
				this.a.A(this.kqb);
				this.V.A(this.kqb);
				this.H.jVK(this.kqb);
				this.H.M();
				this.kqb = 0L;
			}
			this.H.jVm(value);
		}

		public void ac(byte[] buffer, int start, int count)
		{
			this.H.ac(buffer, start, count);
		}

		public void xc(int value)
		{
			this.H.xc(value);
		}

		public void jVh(int value)
		{
			this.H.jVh(value);
		}

		public void jVl()
		{
			this.H.jVl();
		}

		public void jVj()
		{
			this.H.jVj();
		}

		public void jVB(string value)
		{
			this.H.jVB(value);
		}

		public void jVK(long value)
		{
			this.H.jVK(value);
		}
	}
}
