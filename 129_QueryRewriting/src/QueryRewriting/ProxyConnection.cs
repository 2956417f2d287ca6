/*
 * Wraps a property store held in edb, created in the constructor with fixed defaults, behind typed
 * setters and getters, and relays callback events to an optional nj listener. Each setter passes
 * its value to edb, or to the objects returned by edb.@do() and edb.iF(), and rethrows any
 * PgpException as qxi. The string-based setters match names case-insensitively, turn them into
 * numeric codes and pass those to other setters of this class. The Send and Notify methods hand
 * their arguments unchanged to the listener and do nothing when it is null. Dispose releases edb
 * and clears the field, so the store cannot be used afterwards.
 */
using System;

namespace QueryRewriting
{
	internal class ProxyConnection : ish, imz, imT, TlsDiagnostics, System.IDisposable
	{
		/// <summary>
		/// Clears edb before the constructor's try block, so if creating the Wzp store fails, edb
		/// stays null and Dispose skips it.
		/// </summary>
		private void InitBlock()
		{
			edb = null;
		}

		/// <summary>
		/// Target of every Send and Notify relay; it is null when the parameterless constructor is
		/// used, which turns all those relays into no-ops.
		/// </summary>
		private nj mMessageListener;

		public ProxyConnection() : this((nj)null)
		{
		}

		public ProxyConnection(nj listener) : this(listener, null)
		{
		}

		public ProxyConnection(nj listener, object o)
		{
			InitBlock();
			this.mMessageListener = listener;

			try
			{
				// When no object is supplied, this instance is passed as Wzp's second argument as
				// well as its first.
				this.edb = new Wzp(this, (null == o) ? this : o);

				// Several of these presets use the same calls as the public setters: s as in
				// SetProxyHost, x as in SetSslEnabled, Oa as in SetRegion and jD as in SetTimeout.
				// A new connection therefore starts with an empty proxy host, SSL disabled, region
				// us-east-1 and a timeout of 60.
				this.edb.O("");
				this.edb.Q(0);
				this.edb.s("");
				this.edb.H(0);
				this.edb.gm(0);
				this.edb.u("");
				this.edb.x(false);
				this.edb.Oa("us-east-1");
				this.edb.Oe("");
				((TlsAlertSink)this.edb).iL(0);
				this.edb.jD(60);
			}
			catch (PgpException)
			{
			}

		}

		/// <summary>
		/// Disposes the underlying property store.
		/// </summary>
		public void Dispose()
		{
			// Disposing twice is harmless, because edb is set to null after the first call and
			// this check skips the second.
			if (null != this.edb)
			{
				this.edb.Dispose();
				this.edb = null;
			}
		}

		//// mutator methods for properties. ////

		public void SetProxyHost(string v)
		{
			// Each setter follows this pattern: the value goes straight to the store, and a
			// PgpException is rethrown as qxi with the original as its argument, so callers catch
			// qxi rather than PgpException.
			try
			{
				this.edb.s(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetProxyPort(int v)
		{
			try
			{
				// Uses the object returned by edb.@do(), as do the username, password, log level
				// and log file setters below.
				this.edb.@do().c(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetProxyType(string v)
		{
			try
			{
				// A null name is rejected by throwing PgpException inside the try block, so it
				// reaches the caller wrapped in qxi like any other failure.
				if (null == v)
				{
					throw new PgpException("The Enum string value can't be null.");
				}

				// Matching goes through ToUpper, so 'socks5' and 'Socks5' both pick code 3. Each
				// recognized name yields a fixed code that is passed to another setter, and any
				// other name throws.
				if (v.ToUpper() == "NONE")
				{
					this.SetProxyPort(0);
				}
				else if (v.ToUpper() == "TUNNEL")
				{
					this.SetProxyPort(1);
				}
				else if (v.ToUpper() == "SOCKS4")
				{
					this.SetProxyPort(2);
				}
				else if (v.ToUpper() == "SOCKS5")
				{
					this.SetProxyPort(3);
				}
				else if (v.ToUpper() == "SOCKS4A")
				{
					this.SetProxyPort(10);
				}
				else
				{
					throw new PgpException("The Enum string value '" + v + "' is invalid.");
				}
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetProxyUsername(string v)
		{
			try
			{
				this.edb.@do().H(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetProxyPassword(string v)
		{
			try
			{
				this.edb.@do().V(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetProxyLogLevel(int v)
		{
			try
			{
				this.edb.@do().A(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetProxyLogFile(string v)
		{
			try
			{
				this.edb.@do().n(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		/// <summary>
		/// Unlike the setters, this getter has no try block, so a PgpException from ZP reaches the
		/// caller unwrapped.
		/// </summary>
		public byte[] GetPayload()
		{
			byte[] data = this.edb.ZP();
			return data;
		}

		public void SetPayload(byte[] v)
		{
			try
			{
				this.edb.W(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetSslEnabled(bool v)
		{
			try
			{
				this.edb.x(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetAuthMethodId(int v)
		{
			try
			{
				// Uses the object returned by edb.iF(); the required flag, realm, level, domain,
				// flags and descriptor setters below use it as well.
				this.edb.iF().y(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetAuthMethod(string v)
		{
			try
			{
				if (null == v)
				{
					throw new PgpException("The Enum string value can't be null.");
				}

				// For example, 'ntlm' becomes NTLM and selects id 4 through SetAuthMethodId, while
				// an unknown name falls to the default case and throws.
				switch (v.ToUpper())
				{
				case "BASIC":
					this.SetAuthMethodId(0);
					break;
				case "DIGEST":
					this.SetAuthMethodId(1);
					break;
				case "PROPRIETARY":
					this.SetAuthMethodId(2);
					break;
				case "NONE":
					this.SetAuthMethodId(3);
					break;
				case "NTLM":
					this.SetAuthMethodId(4);
					break;
				case "NEGOTIATE":
					this.SetAuthMethodId(5);
					break;
				default:
					throw new PgpException("The Enum string value '" + v + "' is invalid.");
				}
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetAuthRequired(bool v)
		{
			try
			{
				this.edb.iF().k(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetAuthRealm(string v)
		{
			try
			{
				this.edb.iF().d(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetAuthLevel(int v)
		{
			try
			{
				this.edb.iF().F(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetAuthDomain(string v)
		{
			try
			{
				this.edb.iF().L(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetAuthFlags(int v)
		{
			try
			{
				this.edb.iF().Q(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}


		public void SetTunnelPolicy(string v)
		{
			try
			{
				if (null == v)
				{
					throw new PgpException("The Enum string value can't be null.");
				}

				// Works like the proxy type setter: 'always' in any letter case yields code 1, and
				// any name other than the four listed ones throws.
				if (v.ToUpper() == "AUTOMATIC")
				{
					this.SetAuthFlags(0);
				}
				else if (v.ToUpper() == "ALWAYS")
				{
					this.SetAuthFlags(1);
				}
				else if (v.ToUpper() == "NEVER")
				{
					this.SetAuthFlags(2);
				}
				else if (v.ToUpper() == "TUNNEL")
				{
					this.SetAuthFlags(3);
				}
				else
				{
					throw new PgpException("The Enum string value '" + v + "' is invalid.");
				}
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetAuthDescriptor(string v)
		{
			try
			{
				this.edb.iF().u(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}


		public void SetRegion(string v)
		{
			try
			{
				this.edb.Oa(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}




		public void SetStorageProviderCode(int v)
		{
			try
			{
				// OT receives either the code chosen by SetStorageProvider or any integer a caller
				// passes here directly, which is not range-checked.
				this.edb.OT(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetStorageProvider(string v)
		{
			try
			{
				if (null == v)
				{
					throw new PgpException("The Enum string value can't be null.");
				}

				// The thirteen named providers map to 0 through 12 in the order listed, and CUSTOM
				// maps to 255, so the codes are not contiguous at the top.
				switch (v.ToUpper())
				{
				case "AMAZON_S3":
					this.SetStorageProviderCode(0);
					break;
				case "DIGITAL_OCEAN":
					this.SetStorageProviderCode(1);
					break;
				case "GOOGLE_STORAGE":
					this.SetStorageProviderCode(2);
					break;
				case "WASABI":
					this.SetStorageProviderCode(3);
					break;
				case "BACKBLAZE_B2":
					this.SetStorageProviderCode(4);
					break;
				case "HUAWEI":
					this.SetStorageProviderCode(5);
					break;
				case "ALIBABA":
					this.SetStorageProviderCode(6);
					break;
				case "IBM":
					this.SetStorageProviderCode(7);
					break;
				case "ORACLE":
					this.SetStorageProviderCode(8);
					break;
				case "LINODE":
					this.SetStorageProviderCode(9);
					break;
				case "CLOUDFLARE_R2":
					this.SetStorageProviderCode(10);
					break;
				case "SEAGATE_LYVE_CLOUD":
					this.SetStorageProviderCode(11);
					break;
				case "OORT_DSS":
					this.SetStorageProviderCode(12);
					break;
				case "CUSTOM":
					this.SetStorageProviderCode(255);
					break;
				default:
					throw new PgpException("The Enum string value '" + v + "' is invalid.");
				}
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void AddSetting(string v)
		{
			try
			{
				// Each call builds a new TlsCertificate from the string and hands it to jE;
				// AddSettingEntry does the same with the four-argument constructor.
				this.edb.jE(new TlsCertificate(v));
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void AddSettingEntry(int attemptsAsInt, string intervalInSeconds, string maxIntervalInSeconds, string maxElapsedTimeInSeconds)
		{
			try
			{
				this.edb.jE(new TlsCertificate(attemptsAsInt, intervalInSeconds, maxIntervalInSeconds, maxElapsedTimeInSeconds));
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}


		public void SetTimeout(int v)
		{
			try
			{
				// The constructor presets this value to 60 through the same jD call.
				this.edb.jD(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public string GetValue(string v)
		{
			try
			{
				// Returns whatever KC yields for the given name and wraps a PgpException in qxi.
				return this.edb.KC(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public void SetEncoding(string v)
		{
			try
			{
				this.edb.OJ(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}

		public string GetStatusText()
		{
			try
			{
				return this.edb.ZM();
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}


		public void SetCatalog(string v)
		{
			try
			{
				this.edb.Of(v);
			}
			catch (PgpException wrap)
			{
				throw new qxi(wrap);
			}
		}


		/// <summary>
		/// Each relay from here to the end passes its arguments unchanged to the matching
		/// mMessageListener method and returns silently when no listener was given; being virtual,
		/// each can be overridden in a subclass.
		/// </summary>
		public virtual void SendCredentials(string server, string type, string file, string msg)
		{
			if (null != this.mMessageListener)
			{
				this.mMessageListener.oR(server, type, file, msg);
			}
		}

		public virtual void NotifyLevel(int bufferSize)
		{
			if (null != this.mMessageListener)
			{
				this.mMessageListener.qB(bufferSize);
			}
		}

		public virtual void NotifyEntry(int bufferSize, string buffer)
		{
			if (null != this.mMessageListener)
			{
				this.mMessageListener.TB(bufferSize, buffer);
			}
		}

		/// <summary>
		/// The bool array is handed over as the same reference, so any flags the listener changes
		/// are visible to the caller.
		/// </summary>
		public virtual void SendFlags(int destPos, int startPos, bool[] nonFixedKeys)
		{
			if (null != this.mMessageListener)
			{
				this.mMessageListener.PM(destPos, startPos, nonFixedKeys);
			}
		}

		public virtual void SendPair(string currentCatalog, string schemaName)
		{
			if (null != this.mMessageListener)
			{
				this.mMessageListener.Tl(currentCatalog, schemaName);
			}
		}

		public virtual void SendRecord(int fromIndex, string newValue, string variableName)
		{
			if (null != this.mMessageListener)
			{
				this.mMessageListener.PX(fromIndex, newValue, variableName);
			}
		}


		public virtual void SendAttribute(string schemaName, string errorMessage)
		{
			if (null != mMessageListener)
			{
				mMessageListener.Tf(schemaName, errorMessage);
			}
		}

		public virtual void SendFullRecord(string fileName, string table, string option, long primBufSpaceReq, string ctrName, string username, string primaryKey, string primarySpaceReq, string idxSpaceReq, bool compress, bool createUnique)
		{
			if (null != mMessageListener)
			{
				mMessageListener.D(fileName, table, option, primBufSpaceReq, ctrName, username, primaryKey, primarySpaceReq, idxSpaceReq, compress, createUnique);
			}
		}

		public virtual void SendRecordDetails(int destEncoding, string sourceString, string sourceEncoding, long pos, string language, string time, string format)
		{
			if (null != mMessageListener)
			{
				mMessageListener.T(destEncoding, sourceString, sourceEncoding, pos, language, time, format);
			}
		}

		public virtual void SendTag(string schemaName, string tableName)
		{
			if (null != mMessageListener)
			{
				mMessageListener.Tv(schemaName, tableName);
			}
		}

		public virtual void SendMetrics(int whenceOrigin, long offset1, long offset2, int length)
		{
			if (null != mMessageListener)
			{
				mMessageListener.oN(whenceOrigin, offset1, offset2, length);
			}
		}

		public virtual void SendBlob(byte[] srcArray, string colName, string tableName, string schemaName, bool[] printFunctionFlag)
		{
			if (null != mMessageListener)
			{
				mMessageListener.v(srcArray, colName, tableName, schemaName, printFunctionFlag);
			}
		}

		public virtual void SendMessage(string newBlockKey)
		{
			if (null != mMessageListener)
			{
				mMessageListener.ql(newBlockKey);
			}
		}

		public virtual void SendCode(int monitorLevel)
		{
			if (null != mMessageListener)
			{
				mMessageListener.qf(monitorLevel);
			}
		}

		/// <summary>
		/// The message array is passed by reference, so any change the listener makes to it is seen
		/// by the caller after this returns.
		/// </summary>
		public virtual void SendPacket(int status, long expecteCount, int length, byte[] message)
		{
			if (null != mMessageListener)
			{
				mMessageListener.oa(status, expecteCount, length, message);
			}
		}
	}
}
