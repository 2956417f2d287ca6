/*
 * Exposes a connection object whose settings and actions are forwarded to one private ChannelCore,
 * and whose callbacks are forwarded to an optional IEventListener. The constructor creates the
 * core and pushes a fixed set of starting values through the same core calls that the public
 * setters use. Setters and actions wrap each EdiException from the core in a ClientException,
 * while plain getters let exceptions pass through unchanged. Three groups of members, prefixed
 * Key, Secondary and Peer, make identical calls on the objects returned by _core.pu(), _core.UJ()
 * and _core.UM(). String-named enum members translate to and from integer codes through fixed
 * switch tables. Dispose releases the core, after which only Dispose and the Notify methods run
 * without dereferencing null.
 */
using System;
using System.IO;

namespace Archiving
{
	/// <summary>
	/// Keeps no settings of its own beyond the listener: each public member reads or writes through
	/// _core, so most behaviour is decided there. The recurring pattern is a try around one core
	/// call, with a catch that rethrows an EdiException as new ClientException(ex) and keeps the
	/// original as its argument. Exceptions of any other type pass through unchanged.
	/// </summary>
	internal class ProxyChannel : ChannelBase, ISecureClient, IDisposable
	{
		/// <summary>
		/// Chains to the listener constructor with null, so every Notify method does nothing and no
		/// events object is supplied.
		/// </summary>
		public ProxyChannel() : this(null)
		{
		}

		/// <summary>
		/// Chains to the full constructor with a null events object, which that constructor
		/// replaces with this instance.
		/// </summary>
		public ProxyChannel(IEventListener listener) : this(listener, null)
		{
		}

		/// <summary>
		/// Created in the full constructor and owned by this instance. Dispose disposes it and sets
		/// it to null, so any member that reads it afterwards throws NullReferenceException.
		/// </summary>
		private ChannelCore _core = null;
		/// <summary>
		/// May be null. Every Notify method checks it before forwarding, and nothing in this class
		/// assigns it after construction.
		/// </summary>
		private IEventListener _listener = null;

		/// <summary>
		/// Stores the listener first, then creates the core and applies the starting values in the
		/// order shown.
		/// </summary>
		public ProxyChannel(IEventListener listener, object events) : base()
		{
			_listener = listener;
			// An EdiException from any call below is caught and discarded. The calls after the
			// failing one are skipped and the object is still constructed. If ChannelCore's own
			// constructor threw, _core stays null.
			try
			{
				// The first argument is always this. The second is the events object, or this
				// again when none is given; for example, new ProxyChannel(l) passes (this, this).
				_core = new ChannelCore(this, events == null ? this : events);
				// Same wJ call that SetReadBuffer makes, here with an empty array.
				_core.wJ(new byte[0]);
				// Same dWh call that SetCompressed makes, passing false.
				_core.dWh(false);
				// Same wu call that SetSecure makes, passing true.
				_core.wu(true);
				// Same ddz call that SetLocalPort makes, passing 0.
				_core.ddz(0);
				// Same dWm call that SetServerName makes.
				_core.dWm("");
				// Same wt call that SetBacklog makes, passing 0.
				_core.wt(0);
				// Same su call that SetProtocolModeCode makes; 0 is the code that ProtocolMode
				// names AUTOMATIC.
				_core.su(0);
				// Same sD call that SetSslModeCode makes; 3 is the code that SslMode names NONE.
				_core.sD(3);
				// Same ddE call that SetRetryCount makes, passing 60.
				_core.ddE(60);
			}
			catch(EdiException)
			{
			}
		}

		/// <summary>
		/// The null check makes a second call do nothing. It does not call Close or Shutdown first;
		/// it only disposes the core and drops the reference.
		/// </summary>
		public void Dispose()
		{
			if(_core != null)
			{
				_core.Dispose();
				_core = null;
			}
		}

		/// <summary>
		/// Plain getters such as this one have no try block, so an EdiException from the core
		/// reaches the caller as is rather than as ClientException.
		/// </summary>
		public virtual bool IsConnected()
		{
			return _core.JU();
		}

		/// <summary>
		/// Calls dWW on the core itself. KeyText, SecondaryText and PeerText call a member of the
		/// same name on different objects.
		/// </summary>
		public virtual void SetKeepAlive(bool value)
		{
			try
			{
				_core.dWW(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// There is a getter for the send timeout but no setter in this class.
		/// </summary>
		public virtual int GetSendTimeout()
		{
			return _core.pp();
		}

		public virtual bool IsBlocking()
		{
			return _core.po();
		}

		/// <summary>
		/// Writes through dWd. IsNagleEnabled reads through pv, a separate call, so this class does
		/// not link the two values.
		/// </summary>
		public virtual void SetNoDelay(bool value)
		{
			try
			{
				_core.dWd(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetBufferedCount()
		{
			return _core.s();
		}

		/// <summary>
		/// Passes the caller's array itself to wH, without the Clone that the key setters apply.
		/// </summary>
		public virtual void SendBytes(byte[] b)
		{
			try
			{
				_core.wH(b);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes b, offset and length to ByteConverter.BQ and sends its result through the same wH
		/// call as SendBytes. No bounds check is made in this class, and every Range setter below
		/// uses BQ the same way.
		/// </summary>
		public virtual void SendBytesRange(byte[] b, int offset, int length)
		{
			try
			{
				_core.wH(ByteConverter.BQ(b, offset, length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hands str and the value of _core.ov() to TextCodec2.V and sends V's result through wH,
		/// like SendBytes. SetReadText builds its bytes the same way.
		/// </summary>
		public virtual void SendText(string str)
		{
			try
			{
				_core.wH(TextCodec2.V(str, _core.ov()));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns whatever _core.Jw() returns, with no Clone and no try, so an EdiException here
		/// is not wrapped.
		/// </summary>
		public virtual byte[] ReceiveBytes()
		{
			return _core.Jw();
		}

		/// <summary>
		/// Same wJ call the constructor makes with an empty array. b is passed as is, without
		/// Clone.
		/// </summary>
		public virtual void SetReadBuffer(byte[] b)
		{
			try
			{
				_core.wJ(b);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetReadBufferRange(byte[] b, int offset, int length)
		{
			try
			{
				_core.wJ(ByteConverter.BQ(b, offset, length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetReadText(string str)
		{
			try
			{
				_core.wJ(TextCodec2.V(str, _core.ov()));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Each call builds a new ResetRequest with no arguments and hands it to _core.wR.
		/// </summary>
		public virtual void Connect()
		{
			try
			{
				_core.wR(new ResetRequest());
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Only this null test sits in a try. The Proxy getters and setters below call _core.Uy()
		/// and dereference it without this check, so a caller that cannot rule out null should call
		/// this method first.
		/// </summary>
		public virtual bool ProxyIsNull()
		{
			try
			{
				return (_core.Uy() == null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads Uy() again on every access rather than holding it in a field, so it always sees
		/// what the core returns now.
		/// </summary>
		public virtual bool GetProxyFlag()
		{
			return _core.Uy().M();
		}

		public virtual void SetProxyFlag(bool value)
		{
			try
			{
				_core.Uy().D(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetProxyTypeCode()
		{
			return _core.Uy().K();
		}

		/// <summary>
		/// Maps the integer from GetProxyTypeCode to a name. The codes are not contiguous: 0 to 3,
		/// then 10 for SOCKS4A. A code such as 4 falls to the default and surfaces as
		/// ClientException.
		/// </summary>
		public virtual string GetProxyType()
		{
			try
			{
				// GetProxyTypeCode runs inside this try, so an EdiException from it is wrapped
				// here, unlike when GetProxyTypeCode is called directly.
				int upper_limit = GetProxyTypeCode();
				switch(upper_limit)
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
						throw new EdiException("The Enum value '" + upper_limit + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes value to Uy().K without checking it against the names GetProxyType knows.
		/// SetProxyType is the route that produces only the five listed codes.
		/// </summary>
		public virtual void SetProxyTypeCode(int value)
		{
			try
			{
				_core.Uy().K(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The inverse of GetProxyType. The name is upper-cased before matching, so "socks4a" and
		/// "Socks4A" both become code 10, and an unmatched name such as "HTTP" raises an
		/// EdiException that the catch wraps.
		/// </summary>
		public virtual void SetProxyType(string value)
		{
			try
			{
				// Without this check, value.ToUpper() would throw NullReferenceException, which
				// the catch does not handle. Throwing EdiException instead makes a null arrive as
				// ClientException.
				if(value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(value.ToUpper())
				{
					case "NONE":
						// SetProxyTypeCode has its own try, so a core failure during the store is
						// wrapped there.
						SetProxyTypeCode(0);
						break;
					case "TUNNEL":
						SetProxyTypeCode(1);
						break;
					case "SOCKS4":
						SetProxyTypeCode(2);
						break;
					case "SOCKS5":
						SetProxyTypeCode(3);
						break;
					case "SOCKS4A":
						SetProxyTypeCode(10);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetProxyHost()
		{
			return _core.Uy().f();
		}

		/// <summary>
		/// The setters for host, user, port and password share one shape. There is no validation
		/// here; the value goes to the object from Uy(), and an EdiException becomes
		/// ClientException.
		/// </summary>
		public virtual void SetProxyHost(string value)
		{
			try
			{
				_core.Uy().n(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetProxyUser()
		{
			return _core.Uy().L();
		}

		public virtual void SetProxyUser(string value)
		{
			try
			{
				_core.Uy().G(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetProxyPort()
		{
			return _core.Uy().t();
		}

		public virtual void SetProxyPort(int value)
		{
			try
			{
				_core.Uy().c(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the stored string as the core gives it. Nothing here masks or clears it.
		/// </summary>
		public virtual string GetProxyPassword()
		{
			return _core.Uy().b();
		}

		public virtual void SetProxyPassword(string value)
		{
			try
			{
				_core.Uy().I(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads pz(). The matching setter goes through dWh, which the constructor called with
		/// false.
		/// </summary>
		public virtual bool IsCompressed()
		{
			return _core.pz();
		}

		public virtual void SetCompressed(bool value)
		{
			try
			{
				_core.dWh(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads Jb(). SetSecure goes through wu, which the constructor called with true.
		/// </summary>
		public virtual bool IsSecure()
		{
			return _core.Jb();
		}

		public virtual void SetSecure(bool value)
		{
			try
			{
				_core.wu(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Host and port use separate calls: pY and ddv for the host, pa and ddz for the port. Only
		/// the port gets a starting value (0) in the constructor.
		/// </summary>
		public virtual string GetLocalHost()
		{
			return _core.pY();
		}

		public virtual void SetLocalHost(string value)
		{
			try
			{
				_core.ddv(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetLocalPort()
		{
			return _core.pa();
		}

		public virtual void SetLocalPort(int value)
		{
			try
			{
				_core.ddz(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual bool IsNagleEnabled()
		{
			return _core.pv();
		}

		/// <summary>
		/// Read timeout is read through JH and written through wI. Neither call appears in the
		/// constructor, so no starting value is set here.
		/// </summary>
		public virtual int GetReadTimeout()
		{
			return _core.JH();
		}

		public virtual void SetReadTimeout(int value)
		{
			try
			{
				_core.wI(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through pF, written through dWm. The constructor's dWm call gives this value its
		/// starting state.
		/// </summary>
		public virtual string GetServerName()
		{
			return _core.pF();
		}

		public virtual void SetServerName(string value)
		{
			try
			{
				_core.dWm(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through Un, written through wt. The constructor passed 0 to wt.
		/// </summary>
		public virtual int GetBacklog()
		{
			return _core.Un();
		}

		public virtual void SetBacklog(int value)
		{
			try
			{
				_core.wt(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through pM, written through sR, with no starting value in the constructor.
		/// </summary>
		public virtual bool IsDebug()
		{
			return _core.pM();
		}

		public virtual void SetDebug(bool value)
		{
			try
			{
				_core.sR(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds a KeyMaterial with its parameterless constructor and hands it to _core.ddY. The
		/// ConnectTo overloads below differ only in which KeyMaterial constructor they use.
		/// </summary>
		public virtual void ConnectDefault()
		{
			try
			{
				_core.ddY(new KeyMaterial());
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The string goes to KeyMaterial unchanged. In these overloads only byte-array arguments
		/// are cloned.
		/// </summary>
		public virtual void ConnectTo(string value)
		{
			try
			{
				_core.ddY(new KeyMaterial(value));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Cloning gives KeyMaterial its own copy, so later writes to the caller's array do not
		/// reach it. A null stays null instead of failing on Clone.
		/// </summary>
		public virtual void ConnectTo(byte[] value)
		{
			try
			{
				_core.ddY(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// storeType, store, password and subject pass to KeyMaterial unchanged. The five-argument
		/// overload adds extra.
		/// </summary>
		public virtual void ConnectTo(int storeType, string store, string password, string subject)
		{
			try
			{
				_core.ddY(new KeyMaterial(storeType, store, password, subject));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void ConnectTo(int storeType, string store, string password, string subject, string extra)
		{
			try
			{
				_core.ddY(new KeyMaterial(storeType, store, password, subject, extra));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same as the four-string overload, except that subject is a byte array and is cloned
		/// first.
		/// </summary>
		public virtual void ConnectTo(int storeType, string store, string password, byte[] subject)
		{
			try
			{
				_core.ddY(new KeyMaterial(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Here store is a byte array and is cloned, while the password and subject strings pass
		/// through.
		/// </summary>
		public virtual void ConnectTo(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				_core.ddY(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void ConnectTo(int storeType, byte[] store, string password, string subject, string extra)
		{
			try
			{
				_core.ddY(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned, each with its own null test, so either one may be null.
		/// </summary>
		public virtual void ConnectTo(int storeType, byte[] store, string password, byte[] subject)
		{
			try
			{
				_core.ddY(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Tests _core.pu() for null inside a try. Every Key getter and setter below dereferences
		/// pu() directly and throws NullReferenceException when it returns null, so this check
		/// belongs first.
		/// </summary>
		public virtual bool KeyIsNull()
		{
			try
			{
				return (_core.pu() == null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// KeyText and KeyBytes read through separate calls (dWW and ddu), and this class does not
		/// convert between them.
		/// </summary>
		public virtual string KeyText()
		{
			return _core.pu().dWW();
		}

		public virtual byte[] KeyBytes()
		{
			return _core.pu().ddu();
		}

		/// <summary>
		/// Cloned like the ConnectTo arrays. SetKeyBytesRange and SetKeyText write through the same
		/// K call with bytes from ByteConverter instead.
		/// </summary>
		public virtual void SetKeyBytes(byte[] value)
		{
			try
			{
				_core.pu().K(value != null ? (byte[])value.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetKeyBytesRange(byte[] value, int offset, int length)
		{
			try
			{
				_core.pu().K(ByteConverter.BQ(value, offset, length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Uses ByteConverter.sQ, which takes only the string. SendText and SetReadText instead go
		/// through TextCodec2.V with _core.ov(), so the two text routes are separate.
		/// </summary>
		public virtual void SetKeyText(string value)
		{
			try
			{
				_core.pu().K(ByteConverter.sQ(value));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Among the Key string members, only Text, Alias, Path, Passphrase, Description and
		/// Version have setters here. Comment, Label, Fingerprint, Issuer, Subject, Thumbprint,
		/// Domain, Organization, Type, Algorithm, Location, Container, Owner, Usage and Name are
		/// read-only.
		/// </summary>
		public virtual string KeyAlias()
		{
			return _core.pu().dWi();
		}

		public virtual string KeyPath()
		{
			return _core.pu().dWm();
		}

		public virtual void SetKeyPath(string value)
		{
			try
			{
				_core.pu().y(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string KeyComment()
		{
			return _core.pu().dih();
		}

		public virtual string KeyLabel()
		{
			return _core.pu().dik();
		}

		public virtual string KeyFingerprint()
		{
			return _core.pu().diR();
		}

		public virtual string KeyIssuer()
		{
			return _core.pu().dWR();
		}

		public virtual string KeySubject()
		{
			return _core.pu().dWB();
		}

		public virtual bool KeyIsEncrypted()
		{
			return _core.pu().dWS();
		}

		public virtual string KeyThumbprint()
		{
			return _core.pu().dWl();
		}

		public virtual string KeyDomain()
		{
			return _core.pu().dWN();
		}

		public virtual string KeyOrganization()
		{
			return _core.pu().dWx();
		}

		public virtual void SetKeyAlias(string value)
		{
			try
			{
				_core.pu().j(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// An int read through dWY with no setter. KeyStrength is a separate int with its own
		/// setter.
		/// </summary>
		public virtual int KeyLength()
		{
			return _core.pu().dWY();
		}

		public virtual string KeyType()
		{
			return _core.pu().dWa();
		}

		public virtual string KeyAlgorithm()
		{
			return _core.pu().dWF();
		}

		/// <summary>
		/// Public bytes are read through ddS and written through H, which are not the ddu and K
		/// calls behind KeyBytes. They have their own bytes, range and text setters.
		/// </summary>
		public virtual byte[] KeyPublicBytes()
		{
			return _core.pu().ddS();
		}

		public virtual void SetKeyPublicBytes(byte[] value)
		{
			try
			{
				_core.pu().H(value != null ? (byte[])value.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetKeyPublicBytesRange(byte[] value, int offset, int length)
		{
			try
			{
				_core.pu().H(ByteConverter.BQ(value, offset, length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetKeyPublicText(string value)
		{
			try
			{
				_core.pu().H(ByteConverter.sQ(value));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string KeyPassphrase()
		{
			return _core.pu().ddB();
		}

		public virtual void SetKeyPassphrase(string value)
		{
			try
			{
				_core.pu().X(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The raw code behind KeyFormat. Unlike KeyFormat, it raises no error for codes outside
		/// the table.
		/// </summary>
		public virtual int KeyFormatCode()
		{
			return _core.pu().ddN();
		}

		/// <summary>
		/// Codes 0 to 23 are contiguous and 99 stands alone, so 6 gives "PEMKEY_FILE", while 24 to
		/// 98 are rejected with an EdiException that the catch wraps. SecondaryFormat and
		/// PeerFormat carry identical tables, so a change to one needs the same change in the
		/// others and in the three string setters.
		/// </summary>
		public virtual string KeyFormat()
		{
			try
			{
				int upper_limit = KeyFormatCode();
				switch(upper_limit)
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
						throw new EdiException("The Enum value '" + upper_limit + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes any int to n without checking it against the KeyFormat table.
		/// </summary>
		public virtual void SetKeyFormatCode(int value)
		{
			try
			{
				_core.pu().n(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Upper-cases before matching, so "pfxblob" becomes 3. The cases mirror KeyFormat one for
		/// one, AUTO included as 99.
		/// </summary>
		public virtual void SetKeyFormat(string value)
		{
			try
			{
				if(value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(value.ToUpper())
				{
					case "USER":
						SetKeyFormatCode(0);
						break;
					case "MACHINE":
						SetKeyFormatCode(1);
						break;
					case "PFXFILE":
						SetKeyFormatCode(2);
						break;
					case "PFXBLOB":
						SetKeyFormatCode(3);
						break;
					case "JKSFILE":
						SetKeyFormatCode(4);
						break;
					case "JKSBLOB":
						SetKeyFormatCode(5);
						break;
					case "PEMKEY_FILE":
						SetKeyFormatCode(6);
						break;
					case "PEMKEY_BLOB":
						SetKeyFormatCode(7);
						break;
					case "PUBLIC_KEY_FILE":
						SetKeyFormatCode(8);
						break;
					case "PUBLIC_KEY_BLOB":
						SetKeyFormatCode(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						SetKeyFormatCode(10);
						break;
					case "P7BFILE":
						SetKeyFormatCode(11);
						break;
					case "P7BBLOB":
						SetKeyFormatCode(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						SetKeyFormatCode(13);
						break;
					case "PPKFILE":
						SetKeyFormatCode(14);
						break;
					case "PPKBLOB":
						SetKeyFormatCode(15);
						break;
					case "XMLFILE":
						SetKeyFormatCode(16);
						break;
					case "XMLBLOB":
						SetKeyFormatCode(17);
						break;
					case "JWKFILE":
						SetKeyFormatCode(18);
						break;
					case "JWKBLOB":
						SetKeyFormatCode(19);
						break;
					case "SECURITY_KEY":
						SetKeyFormatCode(20);
						break;
					case "BCFKSFILE":
						SetKeyFormatCode(21);
						break;
					case "BCFKSBLOB":
						SetKeyFormatCode(22);
						break;
					case "PKCS11":
						SetKeyFormatCode(23);
						break;
					case "AUTO":
						SetKeyFormatCode(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through dWh and written through U on the object from pu(). The core's own dWh,
		/// called in the constructor, is a different member.
		/// </summary>
		public virtual string KeyDescription()
		{
			return _core.pu().dWh();
		}

		public virtual void SetKeyDescription(string value)
		{
			try
			{
				_core.pu().U(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string KeyLocation()
		{
			return _core.pu().dda();
		}

		public virtual string KeyContainer()
		{
			return _core.pu().dWo();
		}

		public virtual string KeyOwner()
		{
			return _core.pu().dWp();
		}

		public virtual string KeyUsage()
		{
			return _core.pu().dWv();
		}

		public virtual string KeyVersion()
		{
			return _core.pu().dWz();
		}

		public virtual void SetKeyVersion(string value)
		{
			try
			{
				_core.pu().b(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Read through dim and written through nV. The value is not range-checked here.
		/// </summary>
		public virtual int KeyStrength()
		{
			return _core.pu().dim();
		}

		public virtual void SetKeyStrength(int value)
		{
			try
			{
				_core.pu().nV(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string KeyName()
		{
			return _core.pu().did();
		}

		/// <summary>
		/// Same KeyMaterial choices as ConnectDefault and ConnectTo, but handed to _core.sQ instead
		/// of ddY. This sQ is a core member, not the ByteConverter.sQ used by the text setters.
		/// </summary>
		public virtual void ConnectViaDefault()
		{
			try
			{
				_core.sQ(new KeyMaterial());
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void ConnectVia(string value)
		{
			try
			{
				_core.sQ(new KeyMaterial(value));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Cloned before use, as in ConnectTo, and null stays null.
		/// </summary>
		public virtual void ConnectVia(byte[] value)
		{
			try
			{
				_core.sQ(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void ConnectVia(int storeType, string store, string password, string subject)
		{
			try
			{
				_core.sQ(new KeyMaterial(storeType, store, password, subject));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Five-argument form; extra goes to KeyMaterial unchanged.
		/// </summary>
		public virtual void ConnectVia(int storeType, string store, string password, string subject, string extra)
		{
			try
			{
				_core.sQ(new KeyMaterial(storeType, store, password, subject, extra));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void ConnectVia(int storeType, string store, string password, byte[] subject)
		{
			try
			{
				_core.sQ(new KeyMaterial(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void ConnectVia(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				_core.sQ(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void ConnectVia(int storeType, byte[] store, string password, string subject, string extra)
		{
			try
			{
				_core.sQ(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned separately, as in the matching ConnectTo overload.
		/// </summary>
		public virtual void ConnectVia(int storeType, byte[] store, string password, byte[] subject)
		{
			try
			{
				_core.sQ(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Secondary members make the same calls as the Key members, on the object from _core.UJ()
		/// instead of pu(). Test for null here before using the rest.
		/// </summary>
		public virtual bool SecondaryIsNull()
		{
			try
			{
				return (_core.UJ() == null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string SecondaryText()
		{
			return _core.UJ().dWW();
		}

		public virtual byte[] SecondaryBytes()
		{
			return _core.UJ().ddu();
		}

		/// <summary>
		/// Clones value before K, as SetKeyBytes does; null is passed through.
		/// </summary>
		public virtual void SetSecondaryBytes(byte[] value)
		{
			try
			{
				_core.UJ().K(value != null ? (byte[])value.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetSecondaryBytesRange(byte[] value, int offset, int length)
		{
			try
			{
				_core.UJ().K(ByteConverter.BQ(value, offset, length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Same ByteConverter.sQ route as SetKeyText.
		/// </summary>
		public virtual void SetSecondaryText(string value)
		{
			try
			{
				_core.UJ().K(ByteConverter.sQ(value));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string SecondaryAlias()
		{
			return _core.UJ().dWi();
		}

		public virtual string SecondaryPath()
		{
			return _core.UJ().dWm();
		}

		public virtual void SetSecondaryPath(string value)
		{
			try
			{
				_core.UJ().y(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string SecondaryComment()
		{
			return _core.UJ().dih();
		}

		public virtual string SecondaryLabel()
		{
			return _core.UJ().dik();
		}

		public virtual string SecondaryFingerprint()
		{
			return _core.UJ().diR();
		}

		public virtual string SecondaryIssuer()
		{
			return _core.UJ().dWR();
		}

		public virtual string SecondarySubject()
		{
			return _core.UJ().dWB();
		}

		public virtual bool SecondaryIsEncrypted()
		{
			return _core.UJ().dWS();
		}

		public virtual string SecondaryThumbprint()
		{
			return _core.UJ().dWl();
		}

		public virtual string SecondaryDomain()
		{
			return _core.UJ().dWN();
		}

		public virtual string SecondaryOrganization()
		{
			return _core.UJ().dWx();
		}

		public virtual void SetSecondaryAlias(string value)
		{
			try
			{
				_core.UJ().j(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int SecondaryLength()
		{
			return _core.UJ().dWY();
		}

		public virtual string SecondaryType()
		{
			return _core.UJ().dWa();
		}

		public virtual string SecondaryAlgorithm()
		{
			return _core.UJ().dWF();
		}

		public virtual byte[] SecondaryPublicBytes()
		{
			return _core.UJ().ddS();
		}

		/// <summary>
		/// Writes through H, which is separate from the K call behind SetSecondaryBytes.
		/// </summary>
		public virtual void SetSecondaryPublicBytes(byte[] value)
		{
			try
			{
				_core.UJ().H(value != null ? (byte[])value.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetSecondaryPublicBytesRange(byte[] value, int offset, int length)
		{
			try
			{
				_core.UJ().H(ByteConverter.BQ(value, offset, length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetSecondaryPublicText(string value)
		{
			try
			{
				_core.UJ().H(ByteConverter.sQ(value));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string SecondaryPassphrase()
		{
			return _core.UJ().ddB();
		}

		public virtual void SetSecondaryPassphrase(string value)
		{
			try
			{
				_core.UJ().X(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Raw code with no table check. SecondaryFormat applies the shared name table to it.
		/// </summary>
		public virtual int SecondaryFormatCode()
		{
			return _core.UJ().ddN();
		}

		/// <summary>
		/// Same table as KeyFormat; 14 gives "PPKFILE", and 99 gives "AUTO".
		/// </summary>
		public virtual string SecondaryFormat()
		{
			try
			{
				int upper_limit = SecondaryFormatCode();
				switch(upper_limit)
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
						throw new EdiException("The Enum value '" + upper_limit + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Any int reaches n unchecked. Only SetSecondaryFormat limits values to the table.
		/// </summary>
		public virtual void SetSecondaryFormatCode(int value)
		{
			try
			{
				_core.UJ().n(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Upper-cases first, so "jwkblob" becomes 19. An unknown name is wrapped as
		/// ClientException.
		/// </summary>
		public virtual void SetSecondaryFormat(string value)
		{
			try
			{
				if(value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(value.ToUpper())
				{
					case "USER":
						SetSecondaryFormatCode(0);
						break;
					case "MACHINE":
						SetSecondaryFormatCode(1);
						break;
					case "PFXFILE":
						SetSecondaryFormatCode(2);
						break;
					case "PFXBLOB":
						SetSecondaryFormatCode(3);
						break;
					case "JKSFILE":
						SetSecondaryFormatCode(4);
						break;
					case "JKSBLOB":
						SetSecondaryFormatCode(5);
						break;
					case "PEMKEY_FILE":
						SetSecondaryFormatCode(6);
						break;
					case "PEMKEY_BLOB":
						SetSecondaryFormatCode(7);
						break;
					case "PUBLIC_KEY_FILE":
						SetSecondaryFormatCode(8);
						break;
					case "PUBLIC_KEY_BLOB":
						SetSecondaryFormatCode(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						SetSecondaryFormatCode(10);
						break;
					case "P7BFILE":
						SetSecondaryFormatCode(11);
						break;
					case "P7BBLOB":
						SetSecondaryFormatCode(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						SetSecondaryFormatCode(13);
						break;
					case "PPKFILE":
						SetSecondaryFormatCode(14);
						break;
					case "PPKBLOB":
						SetSecondaryFormatCode(15);
						break;
					case "XMLFILE":
						SetSecondaryFormatCode(16);
						break;
					case "XMLBLOB":
						SetSecondaryFormatCode(17);
						break;
					case "JWKFILE":
						SetSecondaryFormatCode(18);
						break;
					case "JWKBLOB":
						SetSecondaryFormatCode(19);
						break;
					case "SECURITY_KEY":
						SetSecondaryFormatCode(20);
						break;
					case "BCFKSFILE":
						SetSecondaryFormatCode(21);
						break;
					case "BCFKSBLOB":
						SetSecondaryFormatCode(22);
						break;
					case "PKCS11":
						SetSecondaryFormatCode(23);
						break;
					case "AUTO":
						SetSecondaryFormatCode(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string SecondaryDescription()
		{
			return _core.UJ().dWh();
		}

		public virtual void SetSecondaryDescription(string value)
		{
			try
			{
				_core.UJ().U(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string SecondaryLocation()
		{
			return _core.UJ().dda();
		}

		public virtual string SecondaryContainer()
		{
			return _core.UJ().dWo();
		}

		public virtual string SecondaryOwner()
		{
			return _core.UJ().dWp();
		}

		public virtual string SecondaryUsage()
		{
			return _core.UJ().dWv();
		}

		public virtual string SecondaryVersion()
		{
			return _core.UJ().dWz();
		}

		public virtual void SetSecondaryVersion(string value)
		{
			try
			{
				_core.UJ().b(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int SecondaryStrength()
		{
			return _core.UJ().dim();
		}

		/// <summary>
		/// Strength goes to nV unchecked, as with the Key and Peer groups.
		/// </summary>
		public virtual void SetSecondaryStrength(int value)
		{
			try
			{
				_core.UJ().nV(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string SecondaryName()
		{
			return _core.UJ().did();
		}

		/// <summary>
		/// Read through pI and written through sa, with no starting value in the constructor.
		/// </summary>
		public virtual bool IsKeepOpen()
		{
			return _core.pI();
		}

		public virtual void SetKeepOpen(bool value)
		{
			try
			{
				_core.sa(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads Uw. Writes go through su, which the constructor called with 0.
		/// </summary>
		public virtual int ProtocolModeCode()
		{
			return _core.Uw();
		}

		/// <summary>
		/// Only 0 to 2 are named; 2 gives "INTERNAL", and 3 is rejected and wrapped.
		/// </summary>
		public virtual string ProtocolMode()
		{
			try
			{
				int upper_limit = ProtocolModeCode();
				switch(upper_limit)
				{
					case 0:
						return "AUTOMATIC";
					case 1:
						return "PLATFORM";
					case 2:
						return "INTERNAL";
					default:
						throw new EdiException("The Enum value '" + upper_limit + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetProtocolModeCode(int value)
		{
			try
			{
				_core.su(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// "internal" is upper-cased and becomes 2. A null or unknown name surfaces as
		/// ClientException.
		/// </summary>
		public virtual void SetProtocolMode(string value)
		{
			try
			{
				if(value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(value.ToUpper())
				{
					case "AUTOMATIC":
						SetProtocolModeCode(0);
						break;
					case "PLATFORM":
						SetProtocolModeCode(1);
						break;
					case "INTERNAL":
						SetProtocolModeCode(2);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Peer members repeat the Key set on the object from _core.UM(). Check for null here
		/// first, because the accessors below dereference UM() directly.
		/// </summary>
		public virtual bool PeerIsNull()
		{
			try
			{
				return (_core.UM() == null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string PeerText()
		{
			return _core.UM().dWW();
		}

		public virtual byte[] PeerBytes()
		{
			return _core.UM().ddu();
		}

		/// <summary>
		/// Clones value before K so the caller keeps sole use of the array it passed.
		/// </summary>
		public virtual void SetPeerBytes(byte[] value)
		{
			try
			{
				_core.UM().K(value != null ? (byte[])value.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPeerBytesRange(byte[] value, int offset, int length)
		{
			try
			{
				_core.UM().K(ByteConverter.BQ(value, offset, length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Bytes come from ByteConverter.sQ, as for the Key and Secondary text setters.
		/// </summary>
		public virtual void SetPeerText(string value)
		{
			try
			{
				_core.UM().K(ByteConverter.sQ(value));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string PeerAlias()
		{
			return _core.UM().dWi();
		}

		public virtual string PeerPath()
		{
			return _core.UM().dWm();
		}

		public virtual void SetPeerPath(string value)
		{
			try
			{
				_core.UM().y(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string PeerComment()
		{
			return _core.UM().dih();
		}

		public virtual string PeerLabel()
		{
			return _core.UM().dik();
		}

		public virtual string PeerFingerprint()
		{
			return _core.UM().diR();
		}

		public virtual string PeerIssuer()
		{
			return _core.UM().dWR();
		}

		public virtual string PeerSubject()
		{
			return _core.UM().dWB();
		}

		public virtual bool PeerIsEncrypted()
		{
			return _core.UM().dWS();
		}

		public virtual string PeerThumbprint()
		{
			return _core.UM().dWl();
		}

		public virtual string PeerDomain()
		{
			return _core.UM().dWN();
		}

		public virtual string PeerOrganization()
		{
			return _core.UM().dWx();
		}

		public virtual void SetPeerAlias(string value)
		{
			try
			{
				_core.UM().j(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int PeerLength()
		{
			return _core.UM().dWY();
		}

		public virtual string PeerType()
		{
			return _core.UM().dWa();
		}

		public virtual string PeerAlgorithm()
		{
			return _core.UM().dWF();
		}

		public virtual byte[] PeerPublicBytes()
		{
			return _core.UM().ddS();
		}

		/// <summary>
		/// Public bytes use H, separate from the K behind SetPeerBytes.
		/// </summary>
		public virtual void SetPeerPublicBytes(byte[] value)
		{
			try
			{
				_core.UM().H(value != null ? (byte[])value.Clone() : null);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPeerPublicBytesRange(byte[] value, int offset, int length)
		{
			try
			{
				_core.UM().H(ByteConverter.BQ(value, offset, length));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPeerPublicText(string value)
		{
			try
			{
				_core.UM().H(ByteConverter.sQ(value));
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string PeerPassphrase()
		{
			return _core.UM().ddB();
		}

		public virtual void SetPeerPassphrase(string value)
		{
			try
			{
				_core.UM().X(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int PeerFormatCode()
		{
			return _core.UM().ddN();
		}

		/// <summary>
		/// Same table as KeyFormat; 21 gives "BCFKSFILE". A value outside it, such as 50, is
		/// rejected and wrapped.
		/// </summary>
		public virtual string PeerFormat()
		{
			try
			{
				int upper_limit = PeerFormatCode();
				switch(upper_limit)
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
						throw new EdiException("The Enum value '" + upper_limit + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes value to n without consulting the table.
		/// </summary>
		public virtual void SetPeerFormatCode(int value)
		{
			try
			{
				_core.UM().n(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// "bcfksfile" becomes 21. The case list must stay in step with PeerFormat.
		/// </summary>
		public virtual void SetPeerFormat(string value)
		{
			try
			{
				if(value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(value.ToUpper())
				{
					case "USER":
						SetPeerFormatCode(0);
						break;
					case "MACHINE":
						SetPeerFormatCode(1);
						break;
					case "PFXFILE":
						SetPeerFormatCode(2);
						break;
					case "PFXBLOB":
						SetPeerFormatCode(3);
						break;
					case "JKSFILE":
						SetPeerFormatCode(4);
						break;
					case "JKSBLOB":
						SetPeerFormatCode(5);
						break;
					case "PEMKEY_FILE":
						SetPeerFormatCode(6);
						break;
					case "PEMKEY_BLOB":
						SetPeerFormatCode(7);
						break;
					case "PUBLIC_KEY_FILE":
						SetPeerFormatCode(8);
						break;
					case "PUBLIC_KEY_BLOB":
						SetPeerFormatCode(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						SetPeerFormatCode(10);
						break;
					case "P7BFILE":
						SetPeerFormatCode(11);
						break;
					case "P7BBLOB":
						SetPeerFormatCode(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						SetPeerFormatCode(13);
						break;
					case "PPKFILE":
						SetPeerFormatCode(14);
						break;
					case "PPKBLOB":
						SetPeerFormatCode(15);
						break;
					case "XMLFILE":
						SetPeerFormatCode(16);
						break;
					case "XMLBLOB":
						SetPeerFormatCode(17);
						break;
					case "JWKFILE":
						SetPeerFormatCode(18);
						break;
					case "JWKBLOB":
						SetPeerFormatCode(19);
						break;
					case "SECURITY_KEY":
						SetPeerFormatCode(20);
						break;
					case "BCFKSFILE":
						SetPeerFormatCode(21);
						break;
					case "BCFKSBLOB":
						SetPeerFormatCode(22);
						break;
					case "PKCS11":
						SetPeerFormatCode(23);
						break;
					case "AUTO":
						SetPeerFormatCode(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string PeerDescription()
		{
			return _core.UM().dWh();
		}

		public virtual void SetPeerDescription(string value)
		{
			try
			{
				_core.UM().U(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string PeerLocation()
		{
			return _core.UM().dda();
		}

		public virtual string PeerContainer()
		{
			return _core.UM().dWo();
		}

		public virtual string PeerOwner()
		{
			return _core.UM().dWp();
		}

		public virtual string PeerUsage()
		{
			return _core.UM().dWv();
		}

		public virtual string PeerVersion()
		{
			return _core.UM().dWz();
		}

		public virtual void SetPeerVersion(string value)
		{
			try
			{
				_core.UM().b(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int PeerStrength()
		{
			return _core.UM().dim();
		}

		public virtual void SetPeerStrength(int value)
		{
			try
			{
				_core.UM().nV(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string PeerName()
		{
			return _core.UM().did();
		}

		/// <summary>
		/// Reads py. Writes go through sD, which the constructor called with 3.
		/// </summary>
		public virtual int SslModeCode()
		{
			return _core.py();
		}

		/// <summary>
		/// Codes 0 to 3 are named. NONE is 3 here but 0 in GetProxyType, so codes from one enum
		/// must not be fed to the other's setter.
		/// </summary>
		public virtual string SslMode()
		{
			try
			{
				int upper_limit = SslModeCode();
				switch(upper_limit)
				{
					case 0:
						return "AUTOMATIC";
					case 1:
						return "IMPLICIT";
					case 2:
						return "EXPLICIT";
					case 3:
						return "NONE";
					default:
						throw new EdiException("The Enum value '" + upper_limit + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetSslModeCode(int value)
		{
			try
			{
				_core.sD(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// "explicit" becomes 2. A null or unknown name is wrapped as ClientException.
		/// </summary>
		public virtual void SetSslMode(string value)
		{
			try
			{
				if(value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch(value.ToUpper())
				{
					case "AUTOMATIC":
						SetSslModeCode(0);
						break;
					case "IMPLICIT":
						SetSslModeCode(1);
						break;
					case "EXPLICIT":
						SetSslModeCode(2);
						break;
					case "NONE":
						SetSslModeCode(3);
						break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads pd. Writes go through ddE, which the constructor called with 60.
		/// </summary>
		public virtual int RetryCount()
		{
			return _core.pd();
		}

		public virtual void SetRetryCount(int value)
		{
			try
			{
				_core.ddE(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// No getter in this class reads this value back.
		/// </summary>
		public virtual void SetBufferSize(int value)
		{
			try
			{
				_core.wO(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Unlike the plain getters, this lookup sits in a try, so a core failure arrives as
		/// ClientException. The input goes to the core's ddB unchanged and its result is returned.
		/// </summary>
		public virtual string ResolveName(string value)
		{
			try
			{
				return _core.ddB(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Separate from ResetCounters, which uses pZ. Neither touches _core's reference.
		/// </summary>
		public virtual void ResetState()
		{
			try
			{
				_core.pJ();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// value and mode go to BT unchanged. mode is not checked here.
		/// </summary>
		public virtual void SendCommand(string value, int mode)
		{
			try
			{
				_core.BT(value, mode);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Abort, Shutdown, Close, Cancel, Reconnect and Suspend each make one distinct core call
		/// (px, ph, pi, UZ, JD, pR) with the usual wrapping. None of them disposes or clears _core.
		/// </summary>
		public virtual void Abort()
		{
			try
			{
				_core.px();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void Shutdown()
		{
			try
			{
				_core.ph();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the string from UR, and a core failure is wrapped as ClientException.
		/// </summary>
		public virtual string ReadLine()
		{
			try
			{
				return _core.UR();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Goes through pi and keeps _core. Only Dispose disposes the core and clears the field.
		/// </summary>
		public virtual void Close()
		{
			try
			{
				_core.pi();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void Cancel()
		{
			try
			{
				_core.UZ();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void Reconnect()
		{
			try
			{
				_core.JD();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void Suspend()
		{
			try
			{
				_core.pR();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Uses ddF, not the wH behind SendBytes, and has no range or text variant. b is passed
		/// without Clone.
		/// </summary>
		public virtual void SendBinary(byte[] b)
		{
			try
			{
				_core.ddF(b);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Sent through ddo, separate from both SendBytes and SendBinary.
		/// </summary>
		public virtual void SendHeader(byte[] b)
		{
			try
			{
				_core.ddo(b);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetTag(string value)
		{
			try
			{
				_core.dWi(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetUserAgent(string value)
		{
			try
			{
				_core.wv(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SendMessage(string value)
		{
			try
			{
				_core.ddp(value);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException for any Stream that is not a NativeStream; that
		/// exception is not an EdiException, so it escapes unwrapped. A null stream casts to null
		/// and is passed on.
		/// </summary>
		public virtual void SetInputStream(Stream stream)
		{
			try
			{
				_core.dWg((NativeStream)stream);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The same cast rules as SetInputStream apply, with the result going to wD.
		/// </summary>
		public virtual void SetOutputStream(Stream stream)
		{
			try
			{
				_core.wD((NativeStream)stream);
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void ResetCounters()
		{
			try
			{
				_core.pZ();
			}
			catch(EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The Notify methods never read _core, so they behave the same after Dispose. With no
		/// listener, each call does nothing.
		/// </summary>
		public virtual void NotifyError(int code, string description)
		{
			if(_listener != null)
			{
				_listener.dN(code, description);
			}
		}

		/// <summary>
		/// Arguments are forwarded unchanged and in order. No try is involved, so an exception from
		/// the listener reaches the caller of the Notify method.
		/// </summary>
		public virtual void NotifyStatus(string text, int code, string detail)
		{
			if(_listener != null)
			{
				_listener.p(text, code, detail);
			}
		}

		/// <summary>
		/// data is forwarded as the same array reference, without the Clone the key setters use.
		/// </summary>
		public virtual void NotifyData(byte[] data, bool endOfLine)
		{
			if(_listener != null)
			{
				_listener.dQ(data, endOfLine);
			}
		}

		public virtual void NotifyReceived(int code, string description)
		{
			if(_listener != null)
			{
				_listener.dE(code, description);
			}
		}

		public virtual void NotifyProgress(int code, string description)
		{
			if(_listener != null)
			{
				_listener.du(code, description);
			}
		}

		public virtual void NotifyComplete()
		{
			if(_listener != null)
			{
				_listener.Y();
			}
		}

		/// <summary>
		/// accept is handed over as the same array object, so any element the listener sets is
		/// visible to the caller afterwards. With no listener, the array is left as it was.
		/// </summary>
		public virtual void NotifyCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			if(_listener != null)
			{
				_listener.o(certificate, subject, issuer, status, accept);
			}
		}

		/// <summary>
		/// Forwards message unchanged; without a listener it is dropped.
		/// </summary>
		public virtual void NotifyMessage(string message)
		{
			if(_listener != null)
			{
				_listener.hx(message);
			}
		}
	}
}
