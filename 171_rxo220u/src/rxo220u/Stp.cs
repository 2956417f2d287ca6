/*
 * Adapter over an Adk component. Setters and actions forward to it and turn its Adl exceptions
 * into AtZ, and getters read its results. The virtual event methods forward each event to the
 * attached Sel handler and do nothing when none is attached; Std overrides some of them to handle
 * events without a handler.
 */
using System;
namespace rxo220u
{
	internal class Stp : StB, SMX, JO, IDisposable
	{

		public Stp() : this((Sel) null)
		{
		}

		public Stp(Sel handler) : this(handler, null)
		{
		}

		/// <summary>
		/// Created in the constructor, left null if creation or setup throws Adl, and set to null
		/// again by Dispose.
		/// </summary>
		private Adk adk = null;
		private Sel sel = null;

		public Stp(Sel handler, object owner)
		{
			this.sel = handler;
			try
			{
				// owner falls back to this instance when none is given.
				this.adk = new Adk(this, (owner == null ? this : owner));
				// Initial settings for the component; 60 goes to PX, the same call that E makes
				// later.
				this.adk.U(0);
				this.adk.d("");
				this.adk.j(false);
				this.adk.PX(60);
			}
			catch (Adl)
			{
			}
		}

		public void Dispose()
		{
			if (this.adk != null)
			{
				this.adk.Dispose();
				// Setting the field to null makes later calls to Dispose do nothing.
				this.adk = null;
			}
		}

		public void C(Sel handler)
		{
			// Replaces the handler that the event methods forward to; null makes them do nothing.
			this.sel = handler;
		}

		public void U(string obj)
		{
			try
			{
				this.adk.sLM(obj);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void G(string obj)
		{
			try
			{
				this.adk.sLJ(obj);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void BM()
		{
			try
			{
				this.adk.XX(new WZZ());
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void FF(int i)
		{
			try
			{
				this.adk.Xa().V(i);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void Fc(string str)
		{
			try
			{
				this.adk.Xa().K(str);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void FB(string str)
		{
			try
			{
				this.adk.Xa().f(str);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void Ft(int i)
		{
			try
			{
				this.adk.Xa().j(i);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void FP(string str)
		{
			try
			{
				this.adk.Xa().p(str);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void eL(string str, int i)
		{
			try
			{
				this.adk.dt(new Ach(str, i));
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void h(int i)
		{
			try
			{
				this.adk.Qp().d(i);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void FQ(string str)
		{
			try
			{
				// Maps scheme names in any letter case to the codes passed to h: BASIC 0, DIGEST
				// 1, PROPRIETARY 2, NONE 3, NTLM 4, NEGOTIATE 5. A null or unknown name raises
				// Adl, which is reported as AtZ.
				if (str == null)
				{
					throw new Adl("The Enum string value can't be null.");
				}
				switch (str.ToUpper())
				{
					case "BASIC":
						this.h(0);
						break;
					case "DIGEST":
						this.h(1);
						break;
					case "PROPRIETARY":
						this.h(2);
						break;
					case "NONE":
						this.h(3);
						break;
					case "NTLM":
						this.h(4);
						break;
					case "NEGOTIATE":
						this.h(5);
						break;
					default:
						throw new Adl("The Enum string value '" + str + "' is invalid.");
				}
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void Fg(bool value)
		{
			try
			{
				this.adk.Qp().q(value);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void FX(string str)
		{
			try
			{
				this.adk.Qp().j(str);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void FZ(int i)
		{
			try
			{
				this.adk.Qp().G(i);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void cL(string str)
		{
			try
			{
				this.adk.Qp().S(str);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		/// <summary>
		/// Unlike the setters, the getters here do not convert Adl into AtZ.
		/// </summary>
		public string i()
		{
			string result = this.adk.b();
			return result;
		}

		public int n()
		{
			int result = this.adk.C().Count;
			return result;
		}

		public string K(int i)
		{
			// i indexes adk.C(), whose items are cast to AdZ; K, m and A read different values
			// from the same item.
			string result = ((AdZ)this.adk.C()[i]).A();
			return result;
		}

		public string m(int i)
		{
			string result = ((AdZ)this.adk.C()[i]).p();
			return result;
		}

		public int A(int i)
		{
			int result = ((AdZ)this.adk.C()[i]).h();
			return result;
		}

		public void S(string obj)
		{
			try
			{
				this.adk.sLB(obj);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void cs(string str)
		{
			try
			{
				this.adk.wT(new WkR(str));
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void cs(byte [] data)
		{
			try
			{
				// The array is cloned so that later changes by the caller do not reach the
				// component; null is passed through unchanged.
				this.adk.wT(new WkR(data != null ? (byte [])data.Clone() : null));
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void WD(int i, string str, string str2, string str3)
		{
			try
			{
				this.adk.wT(new WkR(i, str, str2, str3));
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void WI(int i, string str, string str2, string str3)
		{
			try
			{
				this.adk.Qy(new WkR(i, str, str2, str3));
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void E(int i)
		{
			try
			{
				this.adk.PX(i);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public string cW(string str)
		{
			try
			{
				return this.adk.h(str);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void q(string obj)
		{
			try
			{
				this.adk.sLt(obj);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void R()
		{
			try
			{
				this.adk.gs();
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		public void T(string obj)
		{
			try
			{
				this.adk.sLP(obj);
			}
			catch (Adl ex)
			{
				throw new AtZ(ex);
			}
		}

		/// <summary>
		/// Each event method from here on forwards to its matching Sel method only when a handler
		/// is set.
		/// </summary>
		public virtual void Fk(int i)
		{
			if (this.sel != null)
			{
				this.sel.v(i);
			}
		}

		public virtual void NX(int i, string str)
		{
			if (this.sel != null)
			{
				this.sel.M(i, str);
			}
		}

		public virtual void IF(int i, int i2, bool [] flags)
		{
			if (this.sel != null)
			{
				this.sel.WZ(i, i2, flags);
			}
		}

		public virtual void NZ(string str, string str2)
		{
			if (this.sel != null)
			{
				this.sel.J(str, str2);
			}
		}

		public virtual void IJ(int i, string str, string str2)
		{
			if (this.sel != null)
			{
				this.sel.o(i, str, str2);
			}
		}

		public virtual void Ws(int i, long j, long j2, int i2)
		{
			if (this.sel != null)
			{
				this.sel.sJ(i, j, j2, i2);
			}
		}

		public virtual void I(string str, string str2, string str3, int i, string str4, long j, string str5)
		{
			if (this.sel != null)
			{
				this.sel.o(str, str2, str3, i, str4, j, str5);
			}
		}

		public virtual void WH(string str, string str2, string str3, int i)
		{
			if (this.sel != null)
			{
				this.sel.Wr(str, str2, str3, i);
			}
		}

		public virtual void L(byte[] b, string str, string str2, string str3, bool[] flags)
		{
			if (this.sel != null)
			{
				this.sel.s(b, str, str2, str3, flags);
			}
		}

		public virtual void D(string str)
		{
			if (this.sel != null)
			{
				this.sel.u(str);
			}
		}

		public virtual void FM(int i)
		{
			if (this.sel != null)
			{
				this.sel.k(i);
			}
		}

		public virtual void WW(int i, long j, int i2, byte[] b)
		{
			if (this.sel != null)
			{
				this.sel.s(i, j, i2, b);
			}
		}

	}
}
