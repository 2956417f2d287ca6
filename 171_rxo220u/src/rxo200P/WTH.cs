/*
 * Wraps an HWq connection behind a flat set of setters, queries and actions, and passes the
 * connection's event callbacks on to an optional WPT listener. The constructor creates the
 * connection with this object as its first argument and applies fixed starting values. Each later
 * call reaches into the connection or into one of its parts (W(), h(), s()) and rethrows any eAA
 * as an HVT that carries the original exception. After a listing call, callers read the results
 * back by index through Ou, iN, ii and iO. The event methods are virtual, so a subclass can act on
 * an event before or instead of the listener.
 */
using iea235;
using rxo200P;
using System;
using System.IO;
using ws201F;

namespace rxo200P
{
	internal class WTH : WTe, kU, IDisposable
	{
		/// <summary>
		/// Null until the constructor succeeds, and null again after Dispose; most members
		/// dereference it without a check.
		/// </summary>
		private HWq connection = null;

		/// <summary>
		/// May be null, and then every relay method below does nothing.
		/// </summary>
		private WPT listener = null;

		public WTH() : this(null)
		{
		}

		public WTH(WPT listener) : this(listener, null)
		{
		}

		/// <summary>
		/// A null owner falls back to this wrapper, so HWq always gets a non-null second argument;
		/// the first argument is always this wrapper.
		/// </summary>
		public WTH(WPT listener, object owner)
		{
			this.listener = listener;
			// An eAA thrown while creating or initialising the connection is swallowed, so
			// construction does not fail on it; if the HWq constructor itself throws, connection
			// stays null.
			try
			{
				this.connection = new HWq(this, (owner == null) ? this : owner);
				this.connection.t("");
				this.connection.g(0);
				this.connection.Q("");
				this.connection.Y(false);
				this.connection.c("");
				this.connection.A("");
				this.connection.uv(60);
			}
			catch (eAA)
			{
			}
		}

		public void Dispose()
		{
			bool flag = this.connection != null;
			if (flag)
			{
				this.connection.Dispose();
				// Clearing the field makes a second Dispose call a no-op.
				this.connection = null;
			}
		}

		/// <summary>
		/// Replaces the listener at any time; passing null silences every relayed event from then
		/// on.
		/// </summary>
		public void B(WPT listener)
		{
			this.listener = listener;
		}

		/// <summary>
		/// Like every setter below, the catch turns the connection's eAA into an HVT, so callers
		/// see HVT and not eAA.
		/// </summary>
		public void V(string accessKey)
		{
			try
			{
				this.connection.W().h(accessKey);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void n(string account)
		{
			try
			{
				this.connection.W().m(account);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void U(string secretKey)
		{
			try
			{
				this.connection.W().J(secretKey);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void A(string authorization)
		{
			try
			{
				this.connection.t(authorization);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public int Ou()
		{
			int count = this.connection.l().Count;
			return count;
		}

		/// <summary>
		/// iN, ii and iO cast the item at index to HWX, so an item of another type throws
		/// InvalidCastException, which is not rewrapped as HVT.
		/// </summary>
		public string iN(int index)
		{
			string text = ((HWX)this.connection.l()[index]).HfK();
			return text;
		}

		public string ii(int index)
		{
			string text = ((HWX)this.connection.l()[index]).HfN();
			return text;
		}

		public bool iO(int index)
		{
			bool flag = ((HWX)this.connection.l()[index]).Hfi();
			return flag;
		}

		public void OT()
		{
			try
			{
				// Hands a new egL to the connection on every call; WTO's firewall setup calls this
				// before iu, ix, iS, iT and iv, which work through connection.h().
				this.connection.e(new egL());
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void iv(int value)
		{
			try
			{
				this.connection.h().W(value);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void iu(string host)
		{
			try
			{
				this.connection.h().g(host);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void iT(string password)
		{
			try
			{
				this.connection.h().s(password);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void ix(int port)
		{
			try
			{
				this.connection.h().t(port);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void iS(string user)
		{
			try
			{
				this.connection.h().X(user);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		/// <summary>
		/// Builds a new eAd from server and port on each call.
		/// </summary>
		public void Gq(string server, int port)
		{
			try
			{
				this.connection.m(new eAd(server, port));
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void c(int scheme)
		{
			try
			{
				this.connection.s().o(scheme);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		/// <summary>
		/// Upper-cases the name and maps it to the integer that c takes: BASIC 0, DIGEST 1,
		/// PROPRIETARY 2, NONE 3, NTLM 4, NEGOTIATE 5. For example "ntlm" becomes c(4). A null or
		/// unlisted name raises eAA, which the catch turns into HVT.
		/// </summary>
		public void ij(string scheme)
		{
			try
			{
				bool flag = scheme == null;
				if (flag)
				{
					throw new eAA("The Enum string value can't be null.");
				}
				string text = scheme.ToUpper();
				if (!(text == "BASIC"))
				{
					if (!(text == "DIGEST"))
					{
						if (!(text == "PROPRIETARY"))
						{
							if (!(text == "NONE"))
							{
								if (!(text == "NTLM"))
								{
									if (!(text == "NEGOTIATE"))
									{
										throw new eAA("The Enum string value '" + scheme + "' is invalid.");
									}
									this.c(5);
								}
								else
								{
									this.c(4);
								}
							}
							else
							{
								this.c(3);
							}
						}
						else
						{
							this.c(2);
						}
					}
					else
					{
						this.c(1);
					}
				}
				else
				{
					this.c(0);
				}
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void iz(bool value)
		{
			try
			{
				this.connection.s().d(value);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void Of(string password)
		{
			try
			{
				this.connection.s().I(password);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void OH(int sslType)
		{
			try
			{
				this.connection.s().V(sslType);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void Ow(string user)
		{
			try
			{
				this.connection.s().m(user);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void Oy(string file)
		{
			try
			{
				this.connection.c(file);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void Oa(string path)
		{
			try
			{
				this.connection.A(path);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		/// <summary>
		/// Returns connection.t(); WTW's authentication setup branches on this value after Q has
		/// been called.
		/// </summary>
		public int m()
		{
			int result = this.connection.t();
			return result;
		}

		public void g(int provider)
		{
			try
			{
				this.connection.r(provider);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		/// <summary>
		/// Upper-cases the provider name and passes the listed code to g, so "dropbox" gives g(2)
		/// and "azure_blob" gives g(6). A null or unlisted name raises eAA, which ends as HVT.
		/// </summary>
		public void Q(string provider)
		{
			try
			{
				bool flag = provider == null;
				if (flag)
				{
					throw new eAA("The Enum string value can't be null.");
				}
				switch (provider.ToUpper())
				{
				case "AMAZON_S3":
					this.g(0);
					break;
				case "BOX":
					this.g(1);
					break;
				case "DROPBOX":
					this.g(2);
					break;
				case "GOOGLE_DRIVE":
					this.g(3);
					break;
				case "ONE_DRIVE":
					this.g(4);
					break;
				case "AZURE_BLOB":
					this.g(6);
					break;
				case "WASABI":
					this.g(7);
					break;
				case "DIGITAL_OCEAN":
					this.g(8);
					break;
				case "GOOGLE_STORAGE":
					this.g(9);
					break;
				case "HADOOP_DFS":
					this.g(10);
					break;
				case "AZURE_FILE":
					this.g(11);
					break;
				case "BACKBLAZE_B2":
					this.g(12);
					break;
				case "IBMSTORAGE":
					this.g(13);
					break;
				case "LINODE":
					this.g(14);
					break;
				default:
					throw new eAA("The Enum string value '" + provider + "' is invalid.");
				}
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void OD(string certificate)
		{
			try
			{
				this.connection.Z(new eqk(certificate));
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		/// <summary>
		/// Clone copies the array, so later changes the caller makes to certificate do not reach
		/// the eqk; null is passed on as null.
		/// </summary>
		public void OD(byte[] certificate)
		{
			try
			{
				this.connection.Z(new eqk((certificate != null) ? ((byte[])certificate.Clone()) : null));
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		/// <summary>
		/// Builds the eqk from store type, store, password and subject, and hands it over through
		/// jt, whereas OD uses Z.
		/// </summary>
		public void Hv(int storeType, string store, string password, string subject)
		{
			try
			{
				this.connection.jt(new eqk(storeType, store, password, subject));
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void W(int timeout)
		{
			try
			{
				this.connection.uv(timeout);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		/// <summary>
		/// Casts the connection to ekT and forwards the setting text, for example
		/// "FollowRedirects=1", then returns whatever string comes back.
		/// </summary>
		public string OR(string setting)
		{
			string result;
			try
			{
				result = ((ekT)this.connection).t(setting);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
			return result;
		}

		public void Ox()
		{
			try
			{
				this.connection.c();
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void OS()
		{
			try
			{
				this.connection.TL();
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void Oj()
		{
			try
			{
				this.connection.g();
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		/// <summary>
		/// The cast to ePN throws InvalidCastException for any other stream, and the eAA handler
		/// does not catch that.
		/// </summary>
		public void m(Stream stream)
		{
			try
			{
				this.connection.jg((ePN)stream);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void d(Stream stream)
		{
			try
			{
				this.connection.jV((ePN)stream);
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		public void Oz()
		{
			try
			{
				this.connection.r();
			}
			catch (eAA ex)
			{
				throw new HVT(ex);
			}
		}

		/// <summary>
		/// This and the event methods after it forward to the listener when one is set and
		/// otherwise do nothing; WTW.dn overrides H and aR so they do more when no listener is set.
		/// </summary>
		public virtual void HN(string name, bool flagValue, long size, string detail)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.wH(name, flagValue, size, detail);
			}
		}

		public virtual void ib(int code)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.b(code);
			}
		}

		public virtual void GE(int code, string description)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.K(code, description);
			}
		}

		public virtual void aR(int level, string message, string category)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.C(level, message, category);
			}
		}

		public virtual void Hi(int direction, long bytesTransferred, long total, int percent)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.HD(direction, bytesTransferred, total, percent);
			}
		}

		/// <summary>
		/// accept is an array reference, so a value the listener writes into accept[0] is visible
		/// to the caller.
		/// </summary>
		public virtual void H(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.w(certificate, subject, issuer, status, accept);
			}
		}

		public virtual void D(string header)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.K(header);
			}
		}

		public virtual void iK(int direction)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.N(direction);
			}
		}

		public virtual void HO(int direction, long position, int length, byte[] data)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.w(direction, position, length, data);
			}
		}
	}
}
