/*
 * Passes parser callbacks from the SVJ base on to an AY held in F, created afresh in each Jg
 * before G runs. cQ merges V into f and passes H and R. It then passes the single value alone when
 * f holds exactly one entry, and the whole list otherwise. sL adds one to h and commits with FL.
 */
using rxo220u;

namespace rxo220u
{
	internal class SXY : SVJ, St
	{
		public SXY()
		{
		}

		public SXY(cef context) : base(context)
		{
		}

		public override void JQ(string value)
		{
			((Wu)this.F).E(value);
		}

		public override void Jg(cef context)
		{
			this.F = new AY(context);
			this.G(context);
		}

		public override void JX(object value)
		{
			bool flag = value == null || !(value is St);
			if (!flag)
			{
				this.F.m((St)value);
			}
		}

		public override void cQ()
		{
			this.f.d(this.V);
			this.F.sJ(this.H);
			this.F.sk(this.R);
			bool flag = this.f.oc() == 1;
			if (flag)
			{
				this.F.E(this.f.Nu(0));
			}
			else
			{
				this.F.su(this.f);
			}
		}

		public override void Iu(char[] value, int start, int length)
		{
			this.F.R(new string(value, start, length));
		}

		public override void cg()
		{
			bool flag = this.F == null;
			if (!flag)
			{
				this.F.P();
			}
		}

		public void sL(cef context)
		{
			this.h++;
			context.FL();
		}

		public AY F;
	}
}
