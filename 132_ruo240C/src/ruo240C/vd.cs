/*
 * Wraps an NKU component and forwards events to an optional GY listener. The constructor builds
 * the component with this object or a given owner, then applies a fixed series of initial
 * settings. t and s pass an RdE built from their arguments to component.aR, and c returns
 * component.aP for a name; all three rethrow lJP as NFF. The virtual callbacks relay each event to
 * the listener and do nothing when there is none.
 */
namespace ruo240C
{
	internal class vd : vB, vC, vx, System.IDisposable
	{
		/// <summary>
		/// Chains to the listener constructor with null, so every callback is dropped.
		/// </summary>
		public vd()
			: this(null)
		{
		}
		public vd(GY listener)
			: this(listener, null)
		{
		}

		private NKU component = null;
		private GY listener = null;

		public vd(GY listener, object owner)
		{
			this.listener = listener;
			try
			{
				// A null owner makes this object both host and owner of the component.
				component = new NKU(this, (owner == null) ? this : owner);
				// An lJP raised anywhere in this setup is caught below, so the constructor returns
				// with only the settings applied before it.
				component.QK(0);
				component.Vf("");
				((Rqz)component).m("");
				component.VS("");
				component.q("3DES");
				component.W("");
				component.VW(0);
				component.r(true);
				component.W(false);
				component.S("");
				component.m("");
				component.Za("");
				component.fi(true);
				component.Vb(0);
				component.VA("");
				component.VI("");
				component.A("");
				component.Vq(0);
				component.H("SHA256");
				component.mB(0);
				component.mN(3);
				component.Vt("");
				component.aw(60);
			}
			catch (lJP)
			{
			}
		}

		public void Dispose()
		{
			// Nulling the field makes a second Dispose call a no-op.
			if (component != null)
			{
				component.Dispose();
				component = null;
			}
		}

		public void t(string text)
		{
			try
			{
				component.aR(new RdE(text));
			}
			catch (lJP error)
			{
				throw new NFF(error);
			}
		}

		public void s(int code, string first, string second, string third)
		{
			try
			{
				component.aR(new RdE(code, first, second, third));
			}
			catch (lJP error)
			{
				throw new NFF(error);
			}
		}

		public string c(string name)
		{
			try
			{
				return component.aP(name);
			}
			catch (lJP error)
			{
				throw new NFF(error);
			}
		}

		/// <summary>
		/// Being virtual, a subclass can act on this event instead; the base version only relays it
		/// when a listener exists.
		/// </summary>
		public virtual void d(string text, int code, string detail)
		{
			if (listener != null)
			{
				listener.m(text, code, detail);
			}
		}

		public virtual void V(int code)
		{
			if (listener != null)
			{
				listener.h(code);
			}
		}

		public virtual void K(int code, string text)
		{
			if (listener != null)
			{
				listener.A(code, text);
			}
		}

		public virtual void w(int code, string text)
		{
			if (listener != null)
			{
				listener.w(code, text);
			}
		}

		public virtual void d(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (listener != null)
			{
				listener.T(data, first, second, third, flags);
			}
		}

		public virtual void Y(string text)
		{
			if (listener != null)
			{
				listener.Y(text);
			}
		}

		public virtual void g(int code)
		{
			if (listener != null)
			{
				listener.R(code);
			}
		}

		public virtual void d(int code, long position, int count, byte[] data)
		{
			if (listener != null)
			{
				listener.t(code, position, count, data);
			}
		}
	}
}
