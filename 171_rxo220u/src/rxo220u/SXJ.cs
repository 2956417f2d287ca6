/*
 * Passes parser callbacks from the SVJ base on to a Wk held in M. Jg runs G and merges V into f.
 * It creates a Wk only while M is null, so subclasses that assign M before calling base.Jg keep
 * their own. JX forwards only SMS values, and cg calls P only when M exists.
 */
using iKc0x;
using rxo220u;

namespace rxo220u
{
	internal class SXJ : SVJ
	{
		public SXJ()
		{
		}

		public SXJ(cef context) : base(context)
		{
		}

		public override void cP()
		{
			base.cP();
		}

		public override void JQ(string value)
		{
			((Wu)this.M).E(value);
		}

		public override void Jg(cef context)
		{
			this.G(context);
			this.f.d(this.V);
			bool flag = this.M == null;
			if (flag)
			{
				this.M = new Wk(context);
			}
		}

		public override void JX(object value)
		{
			bool flag = value == null || !(value is SMS);
			if (!flag)
			{
				this.M.m((St)value);
			}
		}

		public override void cQ()
		{
			this.M.su(this.f);
			this.M.sk(this.R);
		}

		public override void Iu(char[] value, int start, int length)
		{
			this.M.V(value, start, length);
		}

		public override void cg()
		{
			bool flag = this.M == null;
			if (!flag)
			{
				this.M.P();
			}
		}

		public Wk M;
	}
}
