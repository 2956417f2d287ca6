/*
 * Passes parser callbacks from the SVJ base on to a Wn that Jg creates afresh for each context. Jg
 * and cQ both hand over the single value alone when its list holds exactly one entry, and the
 * whole list otherwise. cg stores o.q() in h before calling o.d().
 */
using iKc0x;
using rxo220u;

namespace rxo220u
{
	internal class SVZ : SVJ
	{
		public SVZ()
		{
		}

		public SVZ(cef context) : base(context)
		{
		}

		public override void Jg(cef context)
		{
			this.o = new Wn(context);
			this.o.q(true);
			this.o.V(false);
			this.G(context);
			bool flag = this.V.oc() == 1;
			if (flag)
			{
				this.o.O(this.V.Nu(0));
			}
			else
			{
				this.o.x(this.V);
			}
			this.o.C(this.H);
			this.o.w(this.j);
		}

		public override void JX(object value)
		{
			bool flag = value == null || !(value is SM);
			if (!flag)
			{
				this.o.b((SM)value);
			}
		}

		public override void JQ(string value)
		{
			this.o.E(value);
		}

		public override void cQ()
		{
			bool flag = this.f.oc() == 1;
			if (flag)
			{
				this.o.G(this.R, this.f.Nu(0), true);
			}
			else
			{
				this.o.P(this.R, this.f, true);
			}
		}

		public override void Iu(char[] value, int start, int length)
		{
			this.o.h(new string(value, start, length));
		}

		public override void cg()
		{
			this.h = this.o.q();
			bool flag = this.o != null;
			if (flag)
			{
				this.o.d();
			}
		}

		public Wn o;
	}
}
