/*
 * Wraps an MjN component behind a small API: the constructor creates it with this object as
 * callback target and sets starting values, each setter or action forwards to it, and an SNa from
 * those calls comes back as Mvx carrying the same code. Calls the component makes into yc and yw
 * are relayed to the Mvl owner when one was given. Dispose releases the component and clears the
 * field, so the wrapper must not be used afterwards.
 */
using System;

namespace dxo200P
{
	class MvD : MOO, System.IDisposable
	{
        public MvD() : this(null)
		{
		}
		
		public MvD(Mvl owner) : this(owner, null)
		{
		}

        public MvD(Mvl owner, object source)
		{
			this.owner = owner;
			// An SNa raised during setup is swallowed: component stays null if the MjN constructor
			// threw, or keeps whatever defaults were applied before the failure.
			try
			{
				// Without an explicit source, the wrapper itself serves as both callback target
				// and source.
				component = new MjN(this, source == null ? this : source);
				// bM is the same setter L(int) changes later, starting at 2; bx is what g and Y
				// replace, starting empty.
				component.bM(2);
				component.bS(new byte[0]);
				component.bR(new byte[0]);
				component.ba("");
				component.bx(new byte[0]);
				component.by("");
				component.bG(false);
				component.bq(false);
				component.bv(false);
				component.bF(false);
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
				// Clearing the field makes a second Dispose call a no-op.
				component = null;
			}
		}
		
		public void f()
		{
			try
			{
				component.bl(new SDe());
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void o(int storeType, System.String store, System.String password, System.String subject)
		{
			try
			{
				// Same call as f(), but the SDe is built from the caller's store type, store,
				// password and subject.
				component.bl(new SDe(storeType, store, password, subject));
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void i(System.String encoding)
		{
			try
			{
				component.g().C(SNF.hC(encoding));
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void n(System.String value)
		{
			try
			{
				component.g().d(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void V(int storeType)
		{
			try
			{
				component.g().E(storeType);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void B(System.String name)
		{
			try
			{
				// A null name is reported the same way as an unknown one: an SNa that the catch
				// below rethrows as Mvx.
				if (name == null)
				{
					throw new SNa("The Enum string value can't be null.");
				}
				
				// Matching is on the upper-cased name, so "pfxfile" selects code 2 just like
				// "PFXFILE"; codes run 0 to 20 in the listed order and AUTO maps to 99.
				switch (name.ToUpper())
				{
					case "USER":  V(0); break;
					
					case "MACHINE":  V(1); break;
					
					case "PFXFILE":  V(2); break;
					
					case "PFXBLOB":  V(3); break;
					
					case "JKSFILE":  V(4); break;
					
					case "JKSBLOB":  V(5); break;
					
					case "PEMKEY_FILE":  V(6); break;
					
					case "PEMKEY_BLOB":  V(7); break;
					
					case "PUBLIC_KEY_FILE":  V(8); break;
					
					case "PUBLIC_KEY_BLOB":  V(9); break;
					
					case "SSHPUBLIC_KEY_BLOB":  V(10); break;
					
					case "P7BFILE":  V(11); break;
					
					case "P7BBLOB":  V(12); break;
					
					case "SSHPUBLIC_KEY_FILE":  V(13); break;
					
					case "PPKFILE":  V(14); break;
					
					case "PPKBLOB":  V(15); break;
					
					case "XMLFILE":  V(16); break;
					
					case "XMLBLOB":  V(17); break;
					
					case "JWKFILE":  V(18); break;
					
					case "JWKBLOB":  V(19); break;
					
					case "SECURITY_KEY":  V(20); break;
					
					case "AUTO":  V(99); break;
					
					default:  throw new SNa("The Enum string value '" + name + "' is invalid."); 
				}
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public string i()
		{
			// Getters are not wrapped, so an SNa from the component reaches the caller unchanged
			// rather than as Mvx.
			return component.g().sG();
		}
		
		public void f(System.String value)
		{
			try
			{
				component.g().u(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void L(int value)
		{
			try
			{
				component.bM(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public byte[] n()
		{
			return component.h();
		}
		
		public void g(byte[] value)
		{
			try
			{
				component.bx(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void Y(System.String value)
		{
			try
			{
				// The text is turned into bytes by SZU.s using the value the component returns
				// through SDa.L(), then stored via the same bx setter that g uses.
				component.bx(SZU.s(value, ((SDa) component).L()));
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public System.String Q(System.String value)
		{
			try
			{
				return component.IS(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void p()
		{
			try
			{
				component.o();
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public virtual void yc(int code, System.String message)
		{
			// Without an owner the notification is dropped.
			if (this.owner != null)
				this.owner.T(code, message);
		}
		
		public virtual void yw(long bytesProcessed, int percent)
		{
			if (this.owner != null)
				this.owner.D(bytesProcessed, percent);
		}
		private MjN component = null;
		private Mvl owner = null;
	}
}
