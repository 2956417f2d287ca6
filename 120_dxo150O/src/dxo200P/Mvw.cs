/*
 * Wraps an MjI component whose algorithm is chosen by number through Y or by name through r, with
 * input given as bytes through h or i or as a stream through p, X calling the component's d and Q
 * reading back its s value. Each setter and action turns an SNa into Mvx, and yG and yq relay the
 * component's notifications to an optional Mvc owner.
 */
using System;

namespace dxo200P
{
	class Mvw : MOj, System.IDisposable
	{
        public Mvw() : this(null)
		{
		}
		
		public Mvw(Mvc owner) : this(owner, null)
		{
		}

        public Mvw(Mvc owner, object source)
		{
			this.owner = owner;
			try
			{
				component = new MjI(this, source == null ? this : source);
				// Starting algorithm code 2 is the value r assigns to "SHA256"; m(true) is the
				// same flag u sets.
				component.J(2);
				component.m(true);
				component.f("");
				component.h(new byte[0]);
				component.X(new byte[0]);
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
		
		public void Y(int algorithm)
		{
			try
			{
				component.J(algorithm);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void r(System.String name)
		{
           try
			{
				if (name == null)
				{
					throw new SNa("The Enum string value can't be null.");
				}
				
				// Names are compared upper-cased, so "sha3_256" selects 18; null and unknown names
				// throw SNa, rethrown as Mvx like the other failures.
				switch (name.ToUpper())
				{
					case "SHA1":  Y(0); break;
					
					case "SHA224":  Y(1); break;
					
					case "SHA256":  Y(2); break;
					
					case "SHA384":  Y(3); break;
					
					case "SHA512":  Y(4); break;
					
					case "MD2":  Y(5); break;
					
					case "MD4":  Y(6); break;
					
					case "MD5":  Y(7); break;
					
					case "RIPEMD160":  Y(8); break;
					
					case "MD5SHA1":  Y(9); break;
					
					case "HMACMD5":  Y(10); break;
					
					case "HMACSHA1":  Y(11); break;
					
					case "HMACSHA224":  Y(12); break;
					
					case "HMACSHA256":  Y(13); break;
					
					case "HMACSHA384":  Y(14); break;
					
					case "HMACSHA512":  Y(15); break;
					
					case "HMACRIPEMD160":  Y(16); break;
					
					case "SHA3_224":  Y(17); break;
					
					case "SHA3_256":  Y(18); break;
					
					case "SHA3_384":  Y(19); break;
					
					case "SHA3_512":  Y(20); break;
					
					case "SHA512_224":  Y(21); break;
					
					case "SHA512_256":  Y(22); break;
					
					default:  throw new SNa("The Enum string value '" + name + "' is invalid."); 
				}
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void u(bool value)
		{
			try
			{
				component.m(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public byte[] Q()
		{
			return component.s();
		}
		
		public void h(byte[] value)
		{
			try
			{
				component.h(value);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void i(byte[] data, int offset, int count)
		{
			try
			{
				// The slice selected by offset and count is taken by SNF.p and stored through the
				// same h setter as the whole-array overload.
				component.h(SNF.p(data, offset, count));
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void X()
		{
			try
			{
				component.d();
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public void p(System.IO.Stream stream)
		{
			try
			{
				// The stream is cast to SDP; a failed cast raises InvalidCastException, which this
				// catch does not turn into Mvx.
				component.E((SDP) stream);
			}
			catch (SNa ex)
			{
				throw new Mvx(ex);
			}
		}
		
		public virtual void yG(int code, System.String message)
		{
			if (owner != null)
				owner.P(code, message);
		}
		
		public virtual void yq(long bytesProcessed, int percent)
		{
			if (owner != null)
				owner.k(bytesProcessed, percent);
		}
		private MjI component = null;
		private Mvc owner = null;
	}
}
