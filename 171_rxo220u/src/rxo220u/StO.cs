/*
 * Wraps an AYY component as a client object with setters, actions and event callbacks. The
 * constructor creates the component and writes its defaults. Each setter or action forwards to the
 * component and rethrows the component's Adl failures as AtZ. Each callback forwards to
 * eventListener when one is set. Dispose releases the component and sets it to null, so methods
 * that touch the component must run before Dispose.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace rxo220u
{
	internal class StO : Stf, JO, IDisposable
	{
		public StO() : this(null)
		{
		}

		public StO(SeB pEventListener) : this(pEventListener, null)
		{
		}

		/// <summary>
		/// Owned by this object; Dispose releases it and sets it to null.
		/// </summary>
		private AYY component = null;

		/// <summary>
		/// Receives the callbacks below; while it is null they do nothing, and d can replace it
		/// after construction.
		/// </summary>
		private SeB eventListener = null;

		public StO(SeB pEventListener, object pContainer)
		{
			eventListener = pEventListener;

			// An Adl raised here is swallowed. If the AYY constructor throws, component stays
			// null; if a later setter throws, the remaining defaults are left unwritten.
			try
			{
				// A null container makes this object its own container. The defaults are the same
				// values the setters write elsewhere: mode 3 (what b maps from "NONE"), timeout 60
				// through PX, and 0 through CL.
				this.component = new AYY(this, pContainer == null ? this : pContainer);
				this.component.CE("");
				this.component.QF("");
				this.component.CJ(false);
				this.component.CI(true);
				this.component.Co("");
				this.component.CM("");
				this.component.Qo("");
				this.component.CD("");
				this.component.wc(3);
				this.component.PX(60);
				this.component.CL(0);
				this.component.CV("");
			}
			catch (Adl)
			{
			}
		}

		public void Dispose()
		{
			// The null check makes a second Dispose harmless.
			if (this.component != null)
			{
				this.component.Dispose();
				this.component = null;
			}
		}

		public void d(SeB pEventListener)
		{
			eventListener = pEventListener;
		}

		public int BB()
		{
			// BB, ca and cy read the component's yj list directly and do not wrap exceptions. Each
			// element must cast to WZf, and index should be below BB().
			int local = this.component.yj().Count;

			return (local);
		}

		public string ca(int index)
		{
			string local = ((WZf) this.component.yj()[index]).A();

			return (local);
		}

		public bool cy(int index)
		{
			bool local = ((WZf) this.component.yj()[index]).U();

			return (local);
		}

		public void BM()
		{
			try
			{
				this.component.XX(new WZZ());
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void FF(int value)
		{
			try
			{
				// FF, Fc, FB, Ft and FP each write one value into the object Xa returns, and Xa is
				// called again on every write.
				this.component.Xa().V(value);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void Fc(string value)
		{
			try
			{
				this.component.Xa().K(value);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void FB(string value)
		{
			try
			{
				this.component.Xa().f(value);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void Ft(int value)
		{
			try
			{
				this.component.Xa().j(value);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void FP(string value)
		{
			try
			{
				this.component.Xa().p(value);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void h(bool value)
		{
			try
			{
				this.component.CJ(value);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void p(string password)
		{
			try
			{
				this.component.Co(password);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public string h()
		{
			string local = this.component.yU();

			return (local);
		}

		public void cr(string remoteFile)
		{
			try
			{
				this.component.CM(remoteFile);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void T(string host)
		{
			try
			{
				this.component.Qo(host);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public string Y()
		{
			string local = this.component.yR();

			return (local);
		}

		public void co(string remotePath)
		{
			try
			{
				this.component.CD(remotePath);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void Y(int port)
		{
			try
			{
				this.component.XM(port);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void cs(string certificate)
		{
			try
			{
				// cs(string), cs(byte[]) and WD all pass their WkR to wT; WI passes its WkR to Qy
				// instead.
				this.component.wT(new WkR(certificate));
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void cs(byte[] certificate)
		{
			try
			{
				// Cloning the caller's array keeps later changes to that array from reaching the
				// WkR; null is passed through as null.
				this.component.wT(new WkR(certificate != null ? (byte[]) certificate.Clone() : null));
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void WD(int storeType, string store, string storePassword, string subject)
		{
			try
			{
				this.component.wT(new WkR(storeType, store, storePassword, subject));
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void WI(int storeType, string store, string storePassword, string subject)
		{
			try
			{
				this.component.Qy(new WkR(storeType, store, storePassword, subject));
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void l(int sslMode)
		{
			try
			{
				this.component.wc(sslMode);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void b(string sslMode)
		{
			try
			{
				// Null and unrecognized names raise Adl, which the catch below turns into AtZ.
				// Matching ignores case, so "explicit" becomes l(2).
				if (sslMode == null)
				{
					throw new Adl("The Enum string value can't be null.");
				}

				switch (sslMode.ToUpper())
				{
					case "AUTOMATIC":
						this.l(0);
						break;

					case "IMPLICIT":
						this.l(1);
						break;

					case "EXPLICIT":
						this.l(2);
						break;

					case "NONE":
						this.l(3);
						break;

					default:
						throw new Adl("The Enum string value '" + sslMode + "' is invalid.");
				}
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void C(int timeout)
		{
			try
			{
				this.component.PX(timeout);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void E(int value)
		{
			try
			{
				this.component.CL(value);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void w(string user)
		{
			try
			{
				this.component.CV(user);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		/// <summary>
		/// Returns the component's reply to the configuration string; StG uses this to pass
		/// "MaskSensitive=true".
		/// </summary>
		public string cW(string configuration)
		{
			try
			{
				return this.component.h(configuration);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void i(string path)
		{
			try
			{
				this.component.q(path);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void BJ()
		{
			try
			{
				this.component.q();
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void Bt()
		{
			try
			{
				this.component.gs();
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void V()
		{
			try
			{
				this.component.S();
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void A()
		{
			try
			{
				this.component.b();
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void x(string path)
		{
			try
			{
				this.component.G(path);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void R(string path)
		{
			try
			{
				this.component.U(path);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void S(Stream stream)
		{
			try
			{
				// The stream must be a Wkt. Any other Stream raises InvalidCastException, which
				// the Adl catch does not convert; G below has the same requirement.
				this.component.Cp((Wkt) stream);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void G(Stream stream)
		{
			try
			{
				this.component.z((Wkt) stream);
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public void BF()
		{
			try
			{
				this.component.l();
			}
			catch (Adl exception)
			{
				throw new AtZ(exception);
			}
		}

		public virtual void IB(string name, int code, string message)
		{
			if (eventListener != null)
			{
				eventListener.e(name, code, message);
			}
		}

		public virtual void t(string text, string detail, bool flag, long size, string info)
		{
			if (eventListener != null)
			{
				eventListener.g(text, detail, flag, size, info);
			}
		}

		public virtual void cu(int code)
		{
			if (eventListener != null)
			{
				eventListener.v(code);
			}
		}

		public virtual void eW(int code, string message)
		{
			if (eventListener != null)
			{
				eventListener.M(code, message);
			}
		}

		public virtual void es(int code, string message)
		{
			if (eventListener != null)
			{
				eventListener.ea(code, message);
			}
		}

		/// <summary>
		/// bTrust is an array reference, so a listener's write to bTrust[0] is visible to whoever
		/// raised the event; StG overrides this method and es.
		/// </summary>
		public virtual void L(byte[] controlData, string signedContentSha512Base64, string signerCertFingerprintHex, string signerDn, bool[] bTrust)
		{
			if (eventListener != null)
			{
				eventListener.s(controlData, signedContentSha512Base64, signerCertFingerprintHex, signerDn, bTrust);
			}
		}

		public virtual void D(string text)
		{
			if (eventListener != null)
			{
				eventListener.u(text);
			}
		}

		public virtual void cv(int code)
		{
			if (eventListener != null)
			{
				eventListener.k(code);
			}
		}

		public virtual void Wy(int kind, long count, int percent, byte[] data)
		{
			if (eventListener != null)
			{
				eventListener.s(kind, count, percent, data);
			}
		}
	}
}
