/*
 * Wraps an MOH component configured in the constructor with fixed starting values, forwards i to
 * its IS method with SNa turned into Mvx, and relays the component's callbacks yU, RF and Rx to
 * the b, r and t methods of an optional MvU owner.
 */
using System;

namespace dxo200P
{
	class MvP : MOx, System.IDisposable
	{
        public MvP() : this(null)
		{
		}
		
		public MvP(MvU owner) : this(owner, null)
		{
		}

        public MvP(MvU owner, object source)
		{
			this.owner = owner;
			// An SNa during setup is swallowed, leaving the component null or only partly
			// configured.
			try
			{
				this.component = new MOH(this, source == null ? this : source);
				this.component.bF(true);
				this.component.ba("3DES");
				this.component.by(true);
				this.component.bG(false);
				this.component.bq(false);
				this.component.bT("");
				this.component.bk(new byte[0]);
				this.component.bw("");
				this.component.bZ("A");
				this.component.bc(true);
				this.component.bD("SHA256");
				this.component.bI(false);
				this.component.bP(false);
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

        public string r()
		{
			// Not wrapped: an SNa here reaches the caller as is.
			return this.component.Y().sN();
		}
		
		public System.String i(System.String value)
		{
			try
			{
				return this.component.IS(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public virtual void yU(int code, System.String message)
		{
			if (owner != null)
				owner.b(code, message);
		}
		
		public virtual void RF(System.String a, System.String b, System.String c, System.String d)
		{
			if (owner != null)
				owner.r(a, b, c, d);
		}
		
		public virtual void Rx(System.String a, System.String b, System.String c, byte[] data)
		{
			if (owner != null)
				owner.t(a, b, c, data);
		}
		private MOH component = null;
		private MvU owner = null;
	}
}
