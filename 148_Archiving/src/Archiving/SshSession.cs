/*
 * Wraps one SessionBase object behind the ISessionOptions surface. The constructor builds the
 * session and loads its defaults. After that, nearly every member forwards one call to the
 * session, to its proxy object Uy(), to its current key e() or to its current certificate TU().
 * Setters and actions catch EdiException and rethrow it wrapped in ClientException, while plain
 * getters let exceptions pass unchanged. Paired switch tables translate integer codes for proxy
 * type, storage type and authentication method to and from upper-case names. The Notify methods
 * relay events to an optional ISessionListener, and Dispose releases the session and clears the
 * field.
 */
using System;
namespace Archiving
{
	/// <summary>
	/// Holds no state besides the two private fields below. Every public member is virtual, so a
	/// subclass can replace any single forward without touching the rest.
	/// </summary>
	internal class SshSession : SessionOptionsBase, ISessionOptions, IDisposable
	{
		/// <summary>
		/// Parameterless form: no listener is kept, so every Notify call is dropped, and the
		/// session receives this instance for both of its constructor arguments.
		/// </summary>
		public SshSession() : this(null)
		{
		}
		/// <summary>
		/// Listener-only form; it passes null for d, so the main constructor hands this instance to
		/// SessionBase as both arguments.
		/// </summary>
		public SshSession(ISessionListener a) : this(a, null)
		{
		}
		/// <summary>
		/// The wrapped engine. It stays null if SessionBase's constructor throws EdiException, and
		/// Dispose sets it back to null. Almost every member dereferences it without a check, so
		/// either case turns later calls into NullReferenceException.
		/// </summary>
		private SessionBase session = null;
		/// <summary>
		/// Target of the Notify methods; while it is null, those methods return without doing
		/// anything.
		/// </summary>
		private ISessionListener listener = null;
		/// <summary>
		/// Builds the session, then applies defaults in a fixed order through the same session
		/// calls the public setters use. Each default can therefore be replaced later by calling
		/// the matching setter.
		/// </summary>
		public SshSession(ISessionListener a, object d)
		{
			this.listener = a;
			// An EdiException from any step below is swallowed. Configuration stops at the failing
			// step, the later defaults are skipped, and the caller gets a constructed object with
			// no error.
			try
			{
				// This instance is always the first argument; the second is d, or this instance
				// again when d is null.
				this.session = new SessionBase(this, (d == null) ? this : d);
				// Same session call that SetPort makes, so the port starts at 0 until SetPort is
				// called.
				this.session.ddz(0);
				// Same session call that SetAuthMethodCode makes; code 2 reads back as PASSWORD
				// through GetAuthMethod's table.
				this.session.X(2);
				// Same session call that SetLocalVersion makes.
				this.session.w("none,zlib");
				// Same session call that SetEncryptionAlgorithms makes; names are comma-separated
				// with no spaces.
				this.session.M("aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
				((ClientContext)this.session).A("");
				// Same session call that SetKeyExchangeAlgorithms makes.
				this.session.G("curve25519-sha256,curve25519-sha256@libssh.org,diffie-hellman-group-exchange-sha256,diffie-hellman-group14-sha256,diffie-hellman-group16-sha512,diffie-hellman-group18-sha512,ecdh-sha2-nistp256,ecdh-sha2-nistp384,ecdh-sha2-nistp521,diffie-hellman-group-exchange-sha1,diffie-hellman-group14-sha1,diffie-hellman-group1-sha1,gss-group14-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-group16-sha512-toWM5Slw5Ew8Mqkay+al2g==,gss-nistp256-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-curve25519-sha256-toWM5Slw5Ew8Mqkay+al2g==,gss-group14-sha1-toWM5Slw5Ew8Mqkay+al2g==,gss-gex-sha1-toWM5Slw5Ew8Mqkay+al2g==");
				// Same session call that SetHostKeyAlgorithms makes.
				this.session.L("hmac-sha2-256,hmac-sha2-512,hmac-sha1,hmac-md5,hmac-ripemd160,hmac-sha1-96,hmac-md5-96,hmac-sha2-256-96,hmac-sha2-512-96,hmac-ripemd160-96,hmac-sha2-256-etm@openssh.com,hmac-sha2-512-etm@openssh.com,umac-64@openssh.com,umac-64-etm@openssh.com,umac-128@openssh.com,umac-128-etm@openssh.com");
				// Same session call that SetServerSignatureAlgorithms makes.
				this.session.H("");
				// Same session call that SetSessionPriority makes, here with 22.
				this.session.e(22);
				// Same session call that SetClientVersion makes.
				this.session.X("ssh-ed25519,ecdsa-sha2-nistp256,ecdsa-sha2-nistp384,ecdsa-sha2-nistp521,rsa-sha2-256,rsa-sha2-512,ssh-rsa,ssh-ed448,ssh-dss,x509v3-sign-rsa,x509v3-sign-dss");
				// Same session call that SetAcceptedLanguages makes.
				this.session.I("");
				// Same session call that SetTimeoutSeconds makes, so GetTimeoutSeconds should
				// report 60 until changed.
				this.session.ddE(60);
			}
			catch (EdiException)
			{
			}
		}
		/// <summary>
		/// A second call does nothing, because the first call nulls the field. Afterwards any
		/// member that touches the session throws NullReferenceException rather than
		/// ClientException.
		/// </summary>
		public void Dispose()
		{
			bool a = this.session == null;
			if (!a)
			{
				this.session.Dispose();
				// Clearing the field is what makes repeated Dispose calls skip the release.
				this.session = null;
			}
		}
		/// <summary>
		/// The option accessors look the key up in the collection returned by TH() and cast the
		/// entry to BaseChannel. An entry of another type throws InvalidCastException. Getters do
		/// not convert errors to ClientException.
		/// </summary>
		public virtual int GetIntOption(object a)
		{
			int d = ((BaseChannel)this.session.TH()[a]).X();
			return d;
		}
		public virtual string GetStringOption(object a)
		{
			string d = ((BaseChannel)this.session.TH()[a]).s();
			return d;
		}
		/// <summary>
		/// Stores a clone of d, so later changes to the caller's array do not reach the stored
		/// option; a null d is passed on as null.
		/// </summary>
		public virtual void SetBytesOption(object a, byte[] d)
		{
			try
			{
				((BaseChannel)this.session.TH()[a]).n((d != null) ? ((byte[])d.Clone()) : null);
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		/// <summary>
		/// Passes d and the two ints to ByteConverter.BQ and stores the array it returns. Only
		/// EdiException is turned into ClientException.
		/// </summary>
		public virtual void SetBytesRangeOption(object a, byte[] d, int g, int h)
		{
			try
			{
				((BaseChannel)this.session.TH()[a]).n(ByteConverter.BQ(d, g, h));
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		/// <summary>
		/// ByteConverter.sQ turns the string into bytes, which go through the same n call the byte
		/// setters use, so string and byte writes land in the same slot.
		/// </summary>
		public virtual void SetStringOption(object a, string d)
		{
			try
			{
				((BaseChannel)this.session.TH()[a]).n(ByteConverter.sQ(d));
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		public virtual bool GetBoolOption(object a)
		{
			bool d = ((BaseChannel)this.session.TH()[a]).TH();
			return d;
		}
		/// <summary>
		/// Reads the entry through D, while GetIntOption reads through X; both return int from a
		/// BaseChannel entry.
		/// </summary>
		public virtual int GetNumericOption(object a)
		{
			int d = ((BaseChannel)this.session.TH()[a]).D();
			return d;
		}
		/// <summary>
		/// Writes through M, not the n used by the byte and string setters above.
		/// </summary>
		public virtual void SetNumericOption(object a, int d)
		{
			try
			{
				((BaseChannel)this.session.TH()[a]).M(d);
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		/// <summary>
		/// Text read through TL, separate from GetStringOption's s call.
		/// </summary>
		public virtual string GetTextOption(object a)
		{
			string d = ((BaseChannel)this.session.TH()[a]).TL();
			return d;
		}
		/// <summary>
		/// Reads one flag held on the session itself, not on an option entry from TH().
		/// </summary>
		public virtual bool IsSessionFlagSet()
		{
			bool a = this.session.po();
			return a;
		}
		/// <summary>
		/// Writes the same session-level flag; an EdiException from the session surfaces as
		/// ClientException.
		/// </summary>
		public virtual void SetSessionFlag(bool a)
		{
			try
			{
				this.session.dWd(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Sends a newly built ResetRequest to the session's wR call; only EdiException is
		/// converted.
		/// </summary>
		public virtual void Disconnect()
		{
			try
			{
				this.session.wR(new ResetRequest());
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		/// <summary>
		/// The proxy getters and setters below call Uy() and use the result without a null check.
		/// When Uy() returns null they throw NullReferenceException, so test with this method
		/// first.
		/// </summary>
		public virtual bool HasNoProxy()
		{
			try
			{
				return this.session.Uy() == null;
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		/// <summary>
		/// Unlike the proxy setters, proxy getters let every exception pass unwrapped.
		/// </summary>
		public virtual bool UsesProxy()
		{
			bool a = this.session.Uy().M();
			return a;
		}
		public virtual void SetUsesProxy(bool a)
		{
			try
			{
				this.session.Uy().D(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual int GetProxyTypeCode()
		{
			int a = this.session.Uy().K();
			return a;
		}
		/// <summary>
		/// Proxy codes are not contiguous. 3 maps to SOCKS5 but SOCKS4A is 10, so a code such as 4
		/// reaches the default, throws EdiException, and the catch turns it into ClientException.
		/// </summary>
		public virtual string GetProxyType()
		{
			try
			{
				int a = this.GetProxyTypeCode();
				switch (a)
				{
				case 0:
					return "NONE";
				case 1:
					return "TUNNEL";
				case 2:
					return "SOCKS4";
				case 3:
					return "SOCKS5";
				case 10:
					return "SOCKS4A";
				default:
					throw new EdiException("The Enum value '" + a + "' is invalid.");
				}
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Stores the raw code on Uy() without range checks here; an out-of-table value only fails
		/// later, when GetProxyType reads it.
		/// </summary>
		public virtual void SetProxyTypeCode(int a)
		{
			try
			{
				this.session.Uy().K(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Matching ignores case through ToUpper, which uses the current culture; "socks5" becomes
		/// SOCKS5 and stores code 3. Null and unknown names throw EdiException, which surfaces as
		/// ClientException.
		/// </summary>
		public virtual void SetProxyType(string a)
		{
			try
			{
				bool g = a != null;
				if (!g)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (a.ToUpper())
				{
				case "NONE":
					// SetProxyTypeCode converts its own EdiException, so failures from the store
					// reach this method already converted.
					this.SetProxyTypeCode(0);
					break;
				case "TUNNEL":
					this.SetProxyTypeCode(1);
					break;
				case "SOCKS4":
					this.SetProxyTypeCode(2);
					break;
				case "SOCKS5":
					this.SetProxyTypeCode(3);
					break;
				case "SOCKS4A":
					this.SetProxyTypeCode(10);
					break;
				default:
					throw new EdiException("The Enum string value '" + a + "' is invalid.");
				}
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Host, password, port and user name each pair one getter and one setter on Uy(). The
		/// setters wrap EdiException; the getters do not.
		/// </summary>
		public virtual string GetProxyHost()
		{
			string a = this.session.Uy().f();
			return a;
		}
		public virtual void SetProxyHost(string a)
		{
			try
			{
				this.session.Uy().n(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetProxyPassword()
		{
			string a = this.session.Uy().L();
			return a;
		}
		/// <summary>
		/// The password goes to Uy() as given; nothing here checks or changes it.
		/// </summary>
		public virtual void SetProxyPassword(string a)
		{
			try
			{
				this.session.Uy().G(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual int GetProxyPort()
		{
			int a = this.session.Uy().t();
			return a;
		}
		public virtual void SetProxyPort(int a)
		{
			try
			{
				this.session.Uy().c(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetProxyUserName()
		{
			string a = this.session.Uy().b();
			return a;
		}
		public virtual void SetProxyUserName(string a)
		{
			try
			{
				this.session.Uy().I(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Host name and port live on the session itself, not on the proxy object, so they need no
		/// Uy() check.
		/// </summary>
		public virtual string GetHostName()
		{
			string a = this.session.pY();
			return a;
		}
		public virtual void SetHostName(string a)
		{
			try
			{
				this.session.ddv(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual int GetPort()
		{
			int a = this.session.pa();
			return a;
		}
		/// <summary>
		/// The constructor sets port 0 through this same call, so callers must set a real port
		/// here.
		/// </summary>
		public virtual void SetPort(int a)
		{
			try
			{
				this.session.ddz(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Adds a KeyMaterial built with no arguments through the session's w call. The other Add
		/// methods differ only in which KeyMaterial constructor they use and which arrays they
		/// clone.
		/// </summary>
		public virtual void AddEmptyKey()
		{
			try
			{
				this.session.w(new KeyMaterial());
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		/// <summary>
		/// The string goes to KeyMaterial's one-string constructor unchanged.
		/// </summary>
		public virtual void AddKeyText(string a)
		{
			try
			{
				this.session.w(new KeyMaterial(a));
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Clones the array before building KeyMaterial, so the key keeps its own copy; null passes
		/// through as null.
		/// </summary>
		public virtual void AddKeyBytes(byte[] a)
		{
			try
			{
				this.session.w(new KeyMaterial((a != null) ? ((byte[])a.Clone()) : null));
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// The int and three strings go straight to the four-argument KeyMaterial constructor; the
		/// WithExtra form adds a fifth string.
		/// </summary>
		public virtual void AddKeyEntry(int a, string d, string g, string h)
		{
			try
			{
				this.session.w(new KeyMaterial(a, d, g, h));
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		public virtual void AddKeyEntryWithExtra(int a, string d, string g, string h, string p)
		{
			try
			{
				this.session.w(new KeyMaterial(a, d, g, h, p));
			}
			catch (EdiException u)
			{
				throw new ClientException(u);
			}
		}
		/// <summary>
		/// Only the trailing array is cloned here. The LeadBytes forms clone the second argument
		/// instead, and AllBytes clones both.
		/// </summary>
		public virtual void AddKeyEntryBytes(int a, string d, string g, byte[] h)
		{
			try
			{
				this.session.w(new KeyMaterial(a, d, g, (h != null) ? ((byte[])h.Clone()) : null));
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		public virtual void AddKeyEntryLeadBytes(int a, byte[] d, string g, string h)
		{
			try
			{
				this.session.w(new KeyMaterial(a, (d != null) ? ((byte[])d.Clone()) : null, g, h));
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		public virtual void AddKeyEntryLeadBytesWithExtra(int a, byte[] d, string g, string h, string p)
		{
			try
			{
				this.session.w(new KeyMaterial(a, (d != null) ? ((byte[])d.Clone()) : null, g, h, p));
			}
			catch (EdiException u)
			{
				throw new ClientException(u);
			}
		}
		public virtual void AddKeyEntryAllBytes(int a, byte[] d, string g, byte[] h)
		{
			try
			{
				this.session.w(new KeyMaterial(a, (d != null) ? ((byte[])d.Clone()) : null, g, (h != null) ? ((byte[])h.Clone()) : null));
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		/// <summary>
		/// Every key member below calls into e() without a null check, so with no current key they
		/// throw NullReferenceException. Call this first to test.
		/// </summary>
		public virtual bool HasNoKey()
		{
			try
			{
				return this.session.e() == null;
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		public virtual string GetKeyName()
		{
			string a = this.session.e().dWW();
			return a;
		}
		public virtual byte[] GetKeyData()
		{
			byte[] a = this.session.e().ddu();
			return a;
		}
		/// <summary>
		/// SetKeyData, SetKeyDataRange and SetKeyText all store through e().K: cloned bytes, the
		/// result of ByteConverter.BQ, or the bytes from ByteConverter.sQ.
		/// </summary>
		public virtual void SetKeyData(byte[] a)
		{
			try
			{
				this.session.e().K((a != null) ? ((byte[])a.Clone()) : null);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual void SetKeyDataRange(byte[] a, int d, int g)
		{
			try
			{
				this.session.e().K(ByteConverter.BQ(a, d, g));
			}
			catch (EdiException h)
			{
				throw new ClientException(h);
			}
		}
		public virtual void SetKeyText(string a)
		{
			try
			{
				this.session.e().K(ByteConverter.sQ(a));
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetKeyComment()
		{
			string a = this.session.e().dWi();
			return a;
		}
		/// <summary>
		/// Read-only on this class: no setter for the fingerprint is exposed here.
		/// </summary>
		public virtual string GetKeyFingerprint()
		{
			string a = this.session.e().dWm();
			return a;
		}
		public virtual void SetKeyComment(string a)
		{
			try
			{
				this.session.e().y(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetKeyAlgorithm()
		{
			string a = this.session.e().dih();
			return a;
		}
		public virtual string GetKeyCurve()
		{
			string a = this.session.e().dik();
			return a;
		}
		public virtual string GetKeyPublicPart()
		{
			string a = this.session.e().diR();
			return a;
		}
		public virtual string GetKeyFormat()
		{
			string a = this.session.e().dWR();
			return a;
		}
		public virtual string GetKeyPassphrase()
		{
			string a = this.session.e().dWB();
			return a;
		}
		public virtual bool IsKeyEncrypted()
		{
			bool a = this.session.e().dWS();
			return a;
		}
		public virtual string GetKeyEncoding()
		{
			string a = this.session.e().dWl();
			return a;
		}
		public virtual string GetKeyAlias()
		{
			string a = this.session.e().dWN();
			return a;
		}
		public virtual string GetKeyPath()
		{
			string a = this.session.e().dWx();
			return a;
		}
		/// <summary>
		/// Writes through e().j; SetKeyFilePath further down uses e().b, a different call.
		/// </summary>
		public virtual void SetKeyPath(string a)
		{
			try
			{
				this.session.e().j(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual int GetKeyBits()
		{
			int a = this.session.e().dWY();
			return a;
		}
		public virtual string GetKeySource()
		{
			string a = this.session.e().dWa();
			return a;
		}
		public virtual string GetKeyHint()
		{
			string a = this.session.e().dWF();
			return a;
		}
		public virtual byte[] GetKeyPublicBlob()
		{
			byte[] a = this.session.e().ddS();
			return a;
		}
		/// <summary>
		/// The public-blob setters mirror the data setters but write through e().H instead of
		/// e().K.
		/// </summary>
		public virtual void SetKeyPublicBlob(byte[] a)
		{
			try
			{
				this.session.e().H((a != null) ? ((byte[])a.Clone()) : null);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual void SetKeyPublicBlobRange(byte[] a, int d, int g)
		{
			try
			{
				this.session.e().H(ByteConverter.BQ(a, d, g));
			}
			catch (EdiException h)
			{
				throw new ClientException(h);
			}
		}
		public virtual void SetKeyPublicText(string a)
		{
			try
			{
				this.session.e().H(ByteConverter.sQ(a));
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetKeyLabel()
		{
			string a = this.session.e().ddB();
			return a;
		}
		public virtual void SetKeyLabel(string a)
		{
			try
			{
				this.session.e().X(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual int GetKeyStorageType()
		{
			int a = this.session.e().ddN();
			return a;
		}
		/// <summary>
		/// Codes 0 to 23 map in order to names, plus 99 for AUTO. For example, 6 returns
		/// PEMKEY_FILE, while 24 to 98, negatives and anything else throw EdiException and surface
		/// as ClientException.
		/// </summary>
		public virtual string GetKeyStorageTypeName()
		{
			try
			{
				int a = this.GetKeyStorageType();
				switch (a)
				{
				case 0:
					return "USER";
				case 1:
					return "MACHINE";
				case 2:
					return "PFXFILE";
				case 3:
					return "PFXBLOB";
				case 4:
					return "JKSFILE";
				case 5:
					return "JKSBLOB";
				case 6:
					return "PEMKEY_FILE";
				case 7:
					return "PEMKEY_BLOB";
				case 8:
					return "PUBLIC_KEY_FILE";
				case 9:
					return "PUBLIC_KEY_BLOB";
				case 10:
					return "SSHPUBLIC_KEY_BLOB";
				case 11:
					return "P7BFILE";
				case 12:
					return "P7BBLOB";
				case 13:
					return "SSHPUBLIC_KEY_FILE";
				case 14:
					return "PPKFILE";
				case 15:
					return "PPKBLOB";
				case 16:
					return "XMLFILE";
				case 17:
					return "XMLBLOB";
				case 18:
					return "JWKFILE";
				case 19:
					return "JWKBLOB";
				case 20:
					return "SECURITY_KEY";
				case 21:
					return "BCFKSFILE";
				case 22:
					return "BCFKSBLOB";
				case 23:
					return "PKCS11";
				case 99:
					return "AUTO";
				default:
					throw new EdiException("The Enum value '" + a + "' is invalid.");
				}
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Stores the code without checking it against the name table; only GetKeyStorageTypeName
		/// rejects unknown values.
		/// </summary>
		public virtual void SetKeyStorageType(int a)
		{
			try
			{
				this.session.e().n(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Inverse of the table above: "pemkey_file" is upper-cased to PEMKEY_FILE and stored as 6,
		/// and "auto" becomes 99. When a name is added, both tables must change together.
		/// </summary>
		public virtual void SetKeyStorageTypeName(string a)
		{
			try
			{
				bool g = a != null;
				if (!g)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (a.ToUpper())
				{
				case "USER":
					this.SetKeyStorageType(0);
					break;
				case "MACHINE":
					this.SetKeyStorageType(1);
					break;
				case "PFXFILE":
					this.SetKeyStorageType(2);
					break;
				case "PFXBLOB":
					this.SetKeyStorageType(3);
					break;
				case "JKSFILE":
					this.SetKeyStorageType(4);
					break;
				case "JKSBLOB":
					this.SetKeyStorageType(5);
					break;
				case "PEMKEY_FILE":
					this.SetKeyStorageType(6);
					break;
				case "PEMKEY_BLOB":
					this.SetKeyStorageType(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.SetKeyStorageType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.SetKeyStorageType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.SetKeyStorageType(10);
					break;
				case "P7BFILE":
					this.SetKeyStorageType(11);
					break;
				case "P7BBLOB":
					this.SetKeyStorageType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.SetKeyStorageType(13);
					break;
				case "PPKFILE":
					this.SetKeyStorageType(14);
					break;
				case "PPKBLOB":
					this.SetKeyStorageType(15);
					break;
				case "XMLFILE":
					this.SetKeyStorageType(16);
					break;
				case "XMLBLOB":
					this.SetKeyStorageType(17);
					break;
				case "JWKFILE":
					this.SetKeyStorageType(18);
					break;
				case "JWKBLOB":
					this.SetKeyStorageType(19);
					break;
				case "SECURITY_KEY":
					this.SetKeyStorageType(20);
					break;
				case "BCFKSFILE":
					this.SetKeyStorageType(21);
					break;
				case "BCFKSBLOB":
					this.SetKeyStorageType(22);
					break;
				case "PKCS11":
					this.SetKeyStorageType(23);
					break;
				case "AUTO":
					this.SetKeyStorageType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + a + "' is invalid.");
				}
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetKeyOwner()
		{
			string a = this.session.e().dWh();
			return a;
		}
		public virtual void SetKeyOwner(string a)
		{
			try
			{
				this.session.e().U(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetKeyDescription()
		{
			string a = this.session.e().dda();
			return a;
		}
		public virtual string GetKeyUsage()
		{
			string a = this.session.e().dWo();
			return a;
		}
		public virtual string GetKeyExpiry()
		{
			string a = this.session.e().dWp();
			return a;
		}
		public virtual string GetKeyCreated()
		{
			string a = this.session.e().dWv();
			return a;
		}
		public virtual string GetKeyModified()
		{
			string a = this.session.e().dWz();
			return a;
		}
		/// <summary>
		/// Writes through e().b, unlike SetKeyPath's e().j, so the two paths are set independently.
		/// </summary>
		public virtual void SetKeyFilePath(string a)
		{
			try
			{
				this.session.e().b(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual int GetKeyVersion()
		{
			int a = this.session.e().dim();
			return a;
		}
		/// <summary>
		/// Version is written through e().nV and read back through e().dim.
		/// </summary>
		public virtual void SetKeyVersion(int a)
		{
			try
			{
				this.session.e().nV(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetKeyProtector()
		{
			string a = this.session.e().did();
			return a;
		}
		/// <summary>
		/// Reads through Nf, while SetAuthMethodCode writes through X, the call the constructor
		/// uses to preset code 2.
		/// </summary>
		public virtual int GetAuthMethodCode()
		{
			int a = this.session.Nf();
			return a;
		}
		/// <summary>
		/// Only codes 0 to 7 map to names. For example, 4 returns KEYBOARD_INTERACTIVE, while 8
		/// throws EdiException and ends as ClientException.
		/// </summary>
		public virtual string GetAuthMethod()
		{
			try
			{
				int a = this.GetAuthMethodCode();
				switch (a)
				{
				case 0:
					return "NONE";
				case 1:
					return "MULTI_FACTOR";
				case 2:
					return "PASSWORD";
				case 3:
					return "PUBLIC_KEY";
				case 4:
					return "KEYBOARD_INTERACTIVE";
				case 5:
					return "GSSAPIWITH_MIC";
				case 6:
					return "CUSTOM";
				case 7:
					return "GSSAPIKEYEX";
				default:
					throw new EdiException("The Enum value '" + a + "' is invalid.");
				}
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual void SetAuthMethodCode(int a)
		{
			try
			{
				this.session.X(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Case-insensitive inverse of GetAuthMethod; "password" becomes code 2, the same value the
		/// constructor presets.
		/// </summary>
		public virtual void SetAuthMethod(string a)
		{
			try
			{
				bool g = a != null;
				if (!g)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (a.ToUpper())
				{
				case "NONE":
					this.SetAuthMethodCode(0);
					break;
				case "MULTI_FACTOR":
					this.SetAuthMethodCode(1);
					break;
				case "PASSWORD":
					this.SetAuthMethodCode(2);
					break;
				case "PUBLIC_KEY":
					this.SetAuthMethodCode(3);
					break;
				case "KEYBOARD_INTERACTIVE":
					this.SetAuthMethodCode(4);
					break;
				case "GSSAPIWITH_MIC":
					this.SetAuthMethodCode(5);
					break;
				case "CUSTOM":
					this.SetAuthMethodCode(6);
					break;
				case "GSSAPIKEYEX":
					this.SetAuthMethodCode(7);
					break;
				default:
					throw new EdiException("The Enum string value '" + a + "' is invalid.");
				}
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// The certificate members mirror the key members one for one. They add through Iy and read
		/// the current entry from TU() instead of e(), and they build the same KeyMaterial type.
		/// </summary>
		public virtual void AddEmptyCertificate()
		{
			try
			{
				this.session.Iy(new KeyMaterial());
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		public virtual void AddCertificateText(string a)
		{
			try
			{
				this.session.Iy(new KeyMaterial(a));
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Clones the array before building KeyMaterial, as AddKeyBytes does.
		/// </summary>
		public virtual void AddCertificateBytes(byte[] a)
		{
			try
			{
				this.session.Iy(new KeyMaterial((a != null) ? ((byte[])a.Clone()) : null));
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual void AddCertificateEntry(int a, string d, string g, string h)
		{
			try
			{
				this.session.Iy(new KeyMaterial(a, d, g, h));
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		public virtual void AddCertificateEntryWithExtra(int a, string d, string g, string h, string p)
		{
			try
			{
				this.session.Iy(new KeyMaterial(a, d, g, h, p));
			}
			catch (EdiException u)
			{
				throw new ClientException(u);
			}
		}
		public virtual void AddCertificateEntryBytes(int a, string d, string g, byte[] h)
		{
			try
			{
				this.session.Iy(new KeyMaterial(a, d, g, (h != null) ? ((byte[])h.Clone()) : null));
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		public virtual void AddCertificateEntryLeadBytes(int a, byte[] d, string g, string h)
		{
			try
			{
				this.session.Iy(new KeyMaterial(a, (d != null) ? ((byte[])d.Clone()) : null, g, h));
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		public virtual void AddCertificateEntryLeadBytesWithExtra(int a, byte[] d, string g, string h, string p)
		{
			try
			{
				this.session.Iy(new KeyMaterial(a, (d != null) ? ((byte[])d.Clone()) : null, g, h, p));
			}
			catch (EdiException u)
			{
				throw new ClientException(u);
			}
		}
		public virtual void AddCertificateEntryAllBytes(int a, byte[] d, string g, byte[] h)
		{
			try
			{
				this.session.Iy(new KeyMaterial(a, (d != null) ? ((byte[])d.Clone()) : null, g, (h != null) ? ((byte[])h.Clone()) : null));
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		/// <summary>
		/// As with HasNoKey, the certificate members below dereference TU() unchecked, so a missing
		/// certificate makes them throw NullReferenceException.
		/// </summary>
		public virtual bool HasNoCertificate()
		{
			try
			{
				return this.session.TU() == null;
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		public virtual string GetCertificateName()
		{
			string a = this.session.TU().dWW();
			return a;
		}
		public virtual byte[] GetCertificateData()
		{
			byte[] a = this.session.TU().ddu();
			return a;
		}
		/// <summary>
		/// Clones the input like SetKeyData; the range and text forms go through ByteConverter.BQ
		/// and ByteConverter.sQ.
		/// </summary>
		public virtual void SetCertificateData(byte[] a)
		{
			try
			{
				this.session.TU().K((a != null) ? ((byte[])a.Clone()) : null);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual void SetCertificateDataRange(byte[] a, int d, int g)
		{
			try
			{
				this.session.TU().K(ByteConverter.BQ(a, d, g));
			}
			catch (EdiException h)
			{
				throw new ClientException(h);
			}
		}
		public virtual void SetCertificateText(string a)
		{
			try
			{
				this.session.TU().K(ByteConverter.sQ(a));
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetCertificateComment()
		{
			string a = this.session.TU().dWi();
			return a;
		}
		public virtual string GetCertificateFingerprint()
		{
			string a = this.session.TU().dWm();
			return a;
		}
		public virtual void SetCertificateComment(string a)
		{
			try
			{
				this.session.TU().y(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetCertificateAlgorithm()
		{
			string a = this.session.TU().dih();
			return a;
		}
		public virtual string GetCertificateCurve()
		{
			string a = this.session.TU().dik();
			return a;
		}
		public virtual string GetCertificatePublicPart()
		{
			string a = this.session.TU().diR();
			return a;
		}
		public virtual string GetCertificateFormat()
		{
			string a = this.session.TU().dWR();
			return a;
		}
		public virtual string GetCertificatePassphrase()
		{
			string a = this.session.TU().dWB();
			return a;
		}
		public virtual bool IsCertificateEncrypted()
		{
			bool a = this.session.TU().dWS();
			return a;
		}
		public virtual string GetCertificateEncoding()
		{
			string a = this.session.TU().dWl();
			return a;
		}
		public virtual string GetCertificateAlias()
		{
			string a = this.session.TU().dWN();
			return a;
		}
		public virtual string GetCertificatePath()
		{
			string a = this.session.TU().dWx();
			return a;
		}
		public virtual void SetCertificatePath(string a)
		{
			try
			{
				this.session.TU().j(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual int GetCertificateBits()
		{
			int a = this.session.TU().dWY();
			return a;
		}
		public virtual string GetCertificateSource()
		{
			string a = this.session.TU().dWa();
			return a;
		}
		public virtual string GetCertificateHint()
		{
			string a = this.session.TU().dWF();
			return a;
		}
		public virtual byte[] GetCertificatePublicBlob()
		{
			byte[] a = this.session.TU().ddS();
			return a;
		}
		/// <summary>
		/// Writes through TU().H, the same call the range and text forms below use.
		/// </summary>
		public virtual void SetCertificatePublicBlob(byte[] a)
		{
			try
			{
				this.session.TU().H((a != null) ? ((byte[])a.Clone()) : null);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual void SetCertificatePublicBlobRange(byte[] a, int d, int g)
		{
			try
			{
				this.session.TU().H(ByteConverter.BQ(a, d, g));
			}
			catch (EdiException h)
			{
				throw new ClientException(h);
			}
		}
		public virtual void SetCertificatePublicText(string a)
		{
			try
			{
				this.session.TU().H(ByteConverter.sQ(a));
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetCertificateLabel()
		{
			string a = this.session.TU().ddB();
			return a;
		}
		public virtual void SetCertificateLabel(string a)
		{
			try
			{
				this.session.TU().X(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual int GetCertificateStorageType()
		{
			int a = this.session.TU().ddN();
			return a;
		}
		/// <summary>
		/// Uses the same code table as GetKeyStorageTypeName; a change to one table must be copied
		/// to the other.
		/// </summary>
		public virtual string GetCertificateStorageTypeName()
		{
			try
			{
				int a = this.GetCertificateStorageType();
				switch (a)
				{
				case 0:
					return "USER";
				case 1:
					return "MACHINE";
				case 2:
					return "PFXFILE";
				case 3:
					return "PFXBLOB";
				case 4:
					return "JKSFILE";
				case 5:
					return "JKSBLOB";
				case 6:
					return "PEMKEY_FILE";
				case 7:
					return "PEMKEY_BLOB";
				case 8:
					return "PUBLIC_KEY_FILE";
				case 9:
					return "PUBLIC_KEY_BLOB";
				case 10:
					return "SSHPUBLIC_KEY_BLOB";
				case 11:
					return "P7BFILE";
				case 12:
					return "P7BBLOB";
				case 13:
					return "SSHPUBLIC_KEY_FILE";
				case 14:
					return "PPKFILE";
				case 15:
					return "PPKBLOB";
				case 16:
					return "XMLFILE";
				case 17:
					return "XMLBLOB";
				case 18:
					return "JWKFILE";
				case 19:
					return "JWKBLOB";
				case 20:
					return "SECURITY_KEY";
				case 21:
					return "BCFKSFILE";
				case 22:
					return "BCFKSBLOB";
				case 23:
					return "PKCS11";
				case 99:
					return "AUTO";
				default:
					throw new EdiException("The Enum value '" + a + "' is invalid.");
				}
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual void SetCertificateStorageType(int a)
		{
			try
			{
				this.session.TU().n(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// For example, "pkcs11" upper-cases to PKCS11 and stores 23; null or an unknown name
		/// becomes ClientException.
		/// </summary>
		public virtual void SetCertificateStorageTypeName(string a)
		{
			try
			{
				bool g = a != null;
				if (!g)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (a.ToUpper())
				{
				case "USER":
					this.SetCertificateStorageType(0);
					break;
				case "MACHINE":
					this.SetCertificateStorageType(1);
					break;
				case "PFXFILE":
					this.SetCertificateStorageType(2);
					break;
				case "PFXBLOB":
					this.SetCertificateStorageType(3);
					break;
				case "JKSFILE":
					this.SetCertificateStorageType(4);
					break;
				case "JKSBLOB":
					this.SetCertificateStorageType(5);
					break;
				case "PEMKEY_FILE":
					this.SetCertificateStorageType(6);
					break;
				case "PEMKEY_BLOB":
					this.SetCertificateStorageType(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.SetCertificateStorageType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.SetCertificateStorageType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.SetCertificateStorageType(10);
					break;
				case "P7BFILE":
					this.SetCertificateStorageType(11);
					break;
				case "P7BBLOB":
					this.SetCertificateStorageType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.SetCertificateStorageType(13);
					break;
				case "PPKFILE":
					this.SetCertificateStorageType(14);
					break;
				case "PPKBLOB":
					this.SetCertificateStorageType(15);
					break;
				case "XMLFILE":
					this.SetCertificateStorageType(16);
					break;
				case "XMLBLOB":
					this.SetCertificateStorageType(17);
					break;
				case "JWKFILE":
					this.SetCertificateStorageType(18);
					break;
				case "JWKBLOB":
					this.SetCertificateStorageType(19);
					break;
				case "SECURITY_KEY":
					this.SetCertificateStorageType(20);
					break;
				case "BCFKSFILE":
					this.SetCertificateStorageType(21);
					break;
				case "BCFKSBLOB":
					this.SetCertificateStorageType(22);
					break;
				case "PKCS11":
					this.SetCertificateStorageType(23);
					break;
				case "AUTO":
					this.SetCertificateStorageType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + a + "' is invalid.");
				}
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetCertificateOwner()
		{
			string a = this.session.TU().dWh();
			return a;
		}
		public virtual void SetCertificateOwner(string a)
		{
			try
			{
				this.session.TU().U(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetCertificateDescription()
		{
			string a = this.session.TU().dda();
			return a;
		}
		public virtual string GetCertificateUsage()
		{
			string a = this.session.TU().dWo();
			return a;
		}
		public virtual string GetCertificateExpiry()
		{
			string a = this.session.TU().dWp();
			return a;
		}
		public virtual string GetCertificateCreated()
		{
			string a = this.session.TU().dWv();
			return a;
		}
		public virtual string GetCertificateModified()
		{
			string a = this.session.TU().dWz();
			return a;
		}
		/// <summary>
		/// Writes through TU().b, separate from SetCertificatePath's TU().j.
		/// </summary>
		public virtual void SetCertificateFilePath(string a)
		{
			try
			{
				this.session.TU().b(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual int GetCertificateVersion()
		{
			int a = this.session.TU().dim();
			return a;
		}
		public virtual void SetCertificateVersion(int a)
		{
			try
			{
				this.session.TU().nV(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetCertificateProtector()
		{
			string a = this.session.TU().did();
			return a;
		}
		/// <summary>
		/// From here the algorithm and version setters call the session methods the constructor
		/// used for its defaults, so each one replaces the matching default.
		/// </summary>
		public virtual string GetLocalVersion()
		{
			string a = this.session.n();
			return a;
		}
		public virtual void SetLocalVersion(string a)
		{
			try
			{
				this.session.w(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Reads through the ClientContext view of the session; the cast throws
		/// InvalidCastException if the session is not a ClientContext.
		/// </summary>
		public virtual string GetCompressionAlgorithms()
		{
			string a = ((ClientContext)this.session).c();
			return a;
		}
		public virtual void SetEncryptionAlgorithms(string a)
		{
			try
			{
				this.session.M(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetEncryptionAlgorithms()
		{
			string a = ((ClientContext)this.session).M();
			return a;
		}
		/// <summary>
		/// Writes through ClientContext.A, the same call the constructor makes before setting the
		/// key exchange list.
		/// </summary>
		public virtual void SetMacAlgorithms(string a)
		{
			try
			{
				((ClientContext)this.session).A(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetMacAlgorithms()
		{
			string a = ((ClientContext)this.session).G();
			return a;
		}
		public virtual void SetKeyExchangeAlgorithms(string a)
		{
			try
			{
				this.session.G(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Reads through L, the same method name the setter below writes through, here in its
		/// no-argument form.
		/// </summary>
		public virtual string GetHostKeyAlgorithms()
		{
			string a = this.session.L();
			return a;
		}
		public virtual void SetHostKeyAlgorithms(string a)
		{
			try
			{
				this.session.L(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetServerSignatureAlgorithms()
		{
			string a = this.session.P();
			return a;
		}
		public virtual void SetServerSignatureAlgorithms(string a)
		{
			try
			{
				this.session.H(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Read through the ClientContext view, while the setter below writes through the session's
		/// e call.
		/// </summary>
		public virtual int GetSessionPriority()
		{
			int a = ((ClientContext)this.session).H();
			return a;
		}
		public virtual void SetSessionPriority(int a)
		{
			try
			{
				this.session.e(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetClientVersion()
		{
			string a = this.session.s();
			return a;
		}
		public virtual void SetClientVersion(string a)
		{
			try
			{
				this.session.X(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual string GetAcceptedLanguages()
		{
			string a = this.session.M();
			return a;
		}
		public virtual void SetAcceptedLanguages(string a)
		{
			try
			{
				this.session.I(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// The constructor default of 60 is applied through the same ddE call the setter below
		/// uses.
		/// </summary>
		public virtual int GetTimeoutSeconds()
		{
			int a = this.session.pd();
			return a;
		}
		public virtual void SetTimeoutSeconds(int a)
		{
			try
			{
				this.session.ddE(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Passes a name and an int to the session's n call. This does not go through the TH()
		/// option collection used at the top of the class.
		/// </summary>
		public virtual void SetSessionParameter(string a, int d)
		{
			try
			{
				this.session.n(a, d);
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		public virtual void RemoveKeyLabel(string a)
		{
			try
			{
				this.session.Iw(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Returns the session's result directly; an EdiException during lookup surfaces as
		/// ClientException.
		/// </summary>
		public virtual string GetKeyByLabel(string a)
		{
			try
			{
				return this.session.ddB(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual void ResetSession()
		{
			try
			{
				this.session.pJ();
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		/// <summary>
		/// Returns the session's byte array as is; only EdiException is converted.
		/// </summary>
		public virtual byte[] LoadKeyBytes(string a)
		{
			try
			{
				return this.session.IM(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Connect, Authenticate, Receive and Rekey each make a single argument-free session call
		/// and convert only EdiException. This class imposes no order between them.
		/// </summary>
		public virtual void Connect()
		{
			try
			{
				this.session.px();
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		public virtual void Authenticate()
		{
			try
			{
				this.session.ph();
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		/// <summary>
		/// The byte array goes to the session unchanged, and its string result is returned.
		/// </summary>
		public virtual string ConvertToText(byte[] a)
		{
			try
			{
				return this.session.Ip(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		public virtual void Receive()
		{
			try
			{
				this.session.NM();
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		/// <summary>
		/// Sign, encrypt, hash and decrypt hand their inputs to the session without cloning and
		/// return its results directly.
		/// </summary>
		public virtual string SignData(byte[] a, string d)
		{
			try
			{
				return this.session.w(a, d);
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		public virtual byte[] EncryptData(byte[] a, string d)
		{
			try
			{
				return this.session.j(a, d);
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		public virtual string ComputeHash(string a)
		{
			try
			{
				return this.session.V(a);
			}
			catch (EdiException d)
			{
				throw new ClientException(d);
			}
		}
		/// <summary>
		/// Passes host and port pairs to the session's q call and returns the string it gives back.
		/// </summary>
		public virtual string CreateTunnel(string a, int d, string g, int h)
		{
			try
			{
				return this.session.q(a, d, g, h);
			}
			catch (EdiException p)
			{
				throw new ClientException(p);
			}
		}
		/// <summary>
		/// Passes all six arguments, including the bool, straight to the session's U overload.
		/// </summary>
		public virtual void OpenTunnel(string a, string d, int g, int h, bool p, string u)
		{
			try
			{
				this.session.U(a, d, g, h, p, u);
			}
			catch (EdiException v)
			{
				throw new ClientException(v);
			}
		}
		public virtual void Rekey()
		{
			try
			{
				this.session.pR();
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		/// <summary>
		/// UploadFile and WriteFile take the same string and byte array but call different session
		/// methods, e and X.
		/// </summary>
		public virtual void UploadFile(string a, byte[] d)
		{
			try
			{
				this.session.e(a, d);
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		public virtual void WriteFile(string a, byte[] d)
		{
			try
			{
				this.session.X(a, d);
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		/// <summary>
		/// Forwards the string, int and byte array to the session's r overload; DownloadFile below
		/// uses the two-argument r.
		/// </summary>
		public virtual void SendBlock(string a, int d, byte[] g)
		{
			try
			{
				this.session.r(a, d, g);
			}
			catch (EdiException h)
			{
				throw new ClientException(h);
			}
		}
		/// <summary>
		/// Both strings go to the session's two-argument U call; the six-argument U is
		/// OpenTunnel's.
		/// </summary>
		public virtual void SetUserCredentials(string a, string d)
		{
			try
			{
				this.session.U(a, d);
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		public virtual byte[] DecryptData(byte[] a, string d, string g)
		{
			try
			{
				return this.session.G(a, d, g);
			}
			catch (EdiException h)
			{
				throw new ClientException(h);
			}
		}
		/// <summary>
		/// Calls the session's dTN but leaves the session field set, unlike Dispose.
		/// </summary>
		public virtual void CloseSession()
		{
			try
			{
				this.session.dTN();
			}
			catch (EdiException a)
			{
				throw new ClientException(a);
			}
		}
		public virtual void DownloadFile(string a, int d)
		{
			try
			{
				this.session.r(a, d);
			}
			catch (EdiException g)
			{
				throw new ClientException(g);
			}
		}
		/// <summary>
		/// The three strings are passed in order to the session's j overload.
		/// </summary>
		public virtual void CopyFile(string a, string d, string g)
		{
			try
			{
				this.session.j(a, d, g);
			}
			catch (EdiException h)
			{
				throw new ClientException(h);
			}
		}
		/// <summary>
		/// Each Notify method forwards its arguments unchanged to one listener method when a
		/// listener was given, and returns silently otherwise; nothing is queued.
		/// </summary>
		public virtual void NotifyStatus(int a, string d)
		{
			bool g = this.listener != null;
			if (g)
			{
				this.listener.Bd(a, d);
			}
		}
		public virtual void NotifyEvent(string a, int d, string g)
		{
			bool h = this.listener != null;
			if (h)
			{
				this.listener.hY(a, d, g);
			}
		}
		public virtual void NotifyError(int a, string d)
		{
			bool g = this.listener != null;
			if (g)
			{
				this.listener.BW(a, d);
			}
		}
		public virtual void NotifyWarning(int a, string d)
		{
			bool g = this.listener != null;
			if (g)
			{
				this.listener.Bi(a, d);
			}
		}
		public virtual void NotifyProgress(int a, string d, string g)
		{
			bool h = this.listener != null;
			if (h)
			{
				this.listener.ha(a, d, g);
			}
		}
		public virtual void NotifyDebug(string a)
		{
			bool d = this.listener != null;
			if (d)
			{
				this.listener.dmC(a);
			}
		}
		public virtual void NotifyData(string a, byte[] d)
		{
			bool g = this.listener != null;
			if (g)
			{
				this.listener.Bg(a, d);
			}
		}
		public virtual void NotifyClose(string a)
		{
			bool d = this.listener != null;
			if (d)
			{
				this.listener.dmJ(a);
			}
		}
		public virtual void NotifyOpen(string a)
		{
			bool d = this.listener != null;
			if (d)
			{
				this.listener.dmx(a);
			}
		}
		/// <summary>
		/// The bool[] is passed as the same array object, so a listener can set its elements and
		/// the caller sees the change.
		/// </summary>
		public virtual void NotifyHostKey(string a, string d, byte[] g, bool[] h)
		{
			bool p = this.listener != null;
			if (p)
			{
				this.listener.iu(a, d, g, h);
			}
		}
		public virtual void NotifyAuthentication(string a)
		{
			bool d = this.listener != null;
			if (d)
			{
				this.listener.dmY(a);
			}
		}
		/// <summary>
		/// Same pattern as NotifyHostKey: the bool[] array lets the listener hand values back to
		/// the caller.
		/// </summary>
		public virtual void NotifyPrompt(string a, string d, byte[] g, bool[] h)
		{
			bool p = this.listener != null;
			if (p)
			{
				this.listener.iC(a, d, g, h);
			}
		}
		public virtual void NotifyChallenge(string a, string d, byte[] g)
		{
			bool h = this.listener != null;
			if (h)
			{
				this.listener.hF(a, d, g);
			}
		}
		public virtual void NotifyMessages(string[] a)
		{
			bool d = this.listener != null;
			if (d)
			{
				this.listener.velrivia(a);
			}
		}
		/// <summary>
		/// Forwards three strings, a string array and a bool in their original order.
		/// </summary>
		public virtual void NotifyPassword(string a, string d, string g, string[] h, bool p)
		{
			bool u = this.listener != null;
			if (u)
			{
				this.listener.dY(a, d, g, h, p);
			}
		}
		/// <summary>
		/// Seven arguments go through unchanged, including a bool[] the listener can write into.
		/// </summary>
		public virtual void NotifyVerification(byte[] a, string d, string g, string h, string p, string u, bool[] v)
		{
			bool ac = this.listener != null;
			if (ac)
			{
				this.listener.h(a, d, g, h, p, u, v);
			}
		}
		/// <summary>
		/// Last relay; like the others it does nothing when no listener was supplied.
		/// </summary>
		public virtual void NotifyFailure(string a)
		{
			bool d = this.listener != null;
			if (d)
			{
				this.listener.dmF(a);
			}
		}
	}
}
