/*
 * WOW wraps a WOS given at construction, copies several of its settings into the WOJ base, and
 * then hands output, messages and separators on to that wrapped object.
 */
namespace rxo220u
{
	internal sealed class WOW : WOJ
	{
		private WOS inner;
		public WOW(WOS source, object context) : base(null, context)
		{
			this.inner = source;
			this.dt(this.inner.Qp());
			this.XX(this.inner.Xa());
			((Wfu)this).S(((Wfu)this.inner).Y());
			qe(this.inner.ww());
			// u is not copied from the wrapped object: a new AMZ is created only when the wrapped
			// object's u is set.
			bool hasTarget = !(((Wfu)this.inner).u == null);
			if (!hasTarget)
			{
				((Wfu)this).u = null;
			}
			else
			{
				((Wfu)this).u = new AMZ();
			}
			qy(this.inner.aC());
			Pg(this.inner.QX());
			wO(this.inner.Kq());
			this.h("GuiAvailable=" + this.inner.h("GuiAvailable"));
		}

		public override void D(string message)
		{
			this.inner.D(message);
		}

		public override void L(byte[] data, string first, string second, string third, bool[] flags)
		{
			this.inner.L(data, first, second, third, flags);
		}

		public override void FM(int mode)
		{
			string separator;
			byte[] separatorBytes;
			bool skip = this.inner == null || !this.inner.m();
			if (!skip)
			{
				separator = "\r\n==============================================================\r\n";
				separatorBytes = AMf.TI(separator);
				// A separator is written only when inner.m() is true: mode 0 writes the string
				// when n() is positive, mode 1 writes the bytes when h() is positive, and any
				// other mode writes nothing.
				skip = mode != 0 || !(this.inner.n() > 0);
				if (!skip)
				{
					this.inner.jD(separator);
				}
				else
				{
					skip = mode != 1 || !(this.inner.h() > 0);
					if (!skip)
					{
						this.inner.q(separatorBytes, separatorBytes.Length);
					}
				}
			}
		}

		public override void Fk(int mode)
		{
			bool skip = this.inner == null || !this.inner.m();
			if (!skip)
			{
				// Mode 0 writes the QC() text, and every other mode writes the wV() bytes.
				skip = !(mode == 0);
				if (!skip)
				{
					this.inner.jD(QC());
				}
				else
				{
					this.inner.q(wV(), wV().Length);
				}
			}
		}

		public override void IJ(int level, string message, string category)
		{
			this.inner.J.l(message);
			this.inner.J.l("\r\n");
		}

		protected internal override void gP()
		{
			// These two eom values are restored after base.gP, so any change the base makes to
			// them does not last.
			string savedFirst = eom.b();
			string savedSecond = eom.l();
			base.gP();
			eom.S(savedFirst);
			eom.j(savedSecond);
		}
	}
}
