/*
 * Wraps an MjP component: the constructor sets starting values, h changes the bv setting
 * (initially 16), n runs HM, and i reads HS. SNa from h and n becomes Mvx; yy forwards to an
 * optional MvG owner.
 */
using System;

namespace dxo200P
{
	class Mvq : MjZ, System.IDisposable
	{
        public Mvq() : this(null)
		{
		}
		
		public Mvq(MvG owner) : this(owner, null)
		{
		}

        public Mvq(MvG owner, object source)
		{
			this.owner = owner;
			// Setup failures of type SNa are ignored, so the component may be null or partly
			// configured.
			try
			{
				component = new MjP(this, source == null ? this : source);
				component.bR(0);
				component.bS(100);
				component.bM(0);
				component.bv(16);
				component.bF(new byte[0]);
			}
			catch (SNa)
			{
			}
		}
		
		public void Dispose()
		{
            if (component != null)
            {
				component.Dispose();
                component = null;
			}
		}
		
		public byte[] i()
		{
			return component.HS();
		}

        public void h(int value)
		{
			try
			{
				component.bv(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void n()
		{
			try
			{
				component.HM();
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public virtual void yy(int code, System.String message)
		{
			if (this.owner != null)
				this.owner.q(code, message);
		}
		private MjP component = null;
		private MvG owner = null;
	}
}
