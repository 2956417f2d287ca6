/*
 * Wraps an MjD component: setters forward to bM, bG, bR, bS and bv, J and u run fP and fN, and B
 * reads L. SNa from any forwarded call becomes Mvx, and yx and ya relay notifications to an
 * optional Mva owner.
 */
using System;

namespace dxo200P
{
	class Mvy : Mjk, MjT, System.IDisposable
	{
        public Mvy() : this(null)
		{
		}
		
		public Mvy(Mva owner) : this(owner, null)
		{
		}

        public Mvy(Mva owner, object source)
		{
			this.owner = owner;
			// An SNa during setup is swallowed, so the component may be null or only partly given
			// its defaults.
			try
			{
				this.component = new MjD(this, source == null ? this : source);
				this.component.bM(0);
				this.component.bq("");
				this.component.bG(new byte[0]);
				this.component.bR(new byte[0]);
				this.component.bS(new byte[0]);
				this.component.bI("");
				this.component.bc("");
				this.component.bD(false);
				this.component.bv(0);
				this.component.bl(false);
			}
			catch (SNa)
			{
			}
		}
		
		public void Dispose()
		{
			if (this.component != null)
			{
				this.component.Dispose();
				this.component = null;
			}
		}
		
		public void C(int value)
		{
			try
			{
				this.component.bM(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void g(byte[] value)
		{
			try
			{
				this.component.bG(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void A(byte[] value)
		{
			try
			{
				this.component.bR(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void E(byte[] value)
		{
			try
			{
				this.component.bS(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void s(byte[] data, int offset, int count)
		{
			try
			{
				// E, s and f all replace the same bS value: s with the slice SNF.p takes by offset
				// and count, f with text encoded by SZU.s using the component's SDa.L() value.
				this.component.bS(SNF.p(data, offset, count));
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void f(System.String value)
		{
			try
			{
				this.component.bS(SZU.s(value, ((SDa) this.component).L()));
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public byte[] B()
		{
			// Not wrapped, so an SNa here is not turned into Mvx.
			return this.component.L();
		}
		
		public void p(int value)
		{
			try
			{
				this.component.bv(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void J()
		{
			try
			{
				this.component.fP();
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void u()
		{
			try
			{
				this.component.fN();
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public virtual void yx(int code, System.String message)
		{
			// Without an owner the message is dropped.
			if (owner != null)
				owner.f(code, message);
		}
		
		public virtual void ya(long bytesProcessed, int percent)
		{
			if (owner != null)
				owner.V(bytesProcessed, percent);
		}
		private MjD component = null;
		private Mva owner = null;
	}
}
