/*
 * Wraps one IStorageHost instance behind a large set of get/set methods and forwards event calls
 * to an optional ClientEventSink. The constructor creates the host, passing this client and a tag,
 * and then writes starting values through the same host calls that the setters use. Nearly all
 * later calls read or write through that host, or through the objects returned by its H, ww, wj,
 * wE, wR and wx members; those objects can be null, which the Is*Missing, IsProxyNotSet and
 * IsDisconnected checks report. Setters, actions, ResolvePath, the null checks and the *Name
 * methods turn EdiException into ClientException, while getters that only return a value let
 * exceptions pass through unchanged. Enum-like settings are stored as ints, each with a *Name
 * getter and a string setter built on hand-written switch tables, and Dispose releases the host.
 */
using System;

namespace Archiving
{
	/// <summary>
	/// The owner should call Dispose when finished. After that, every member that touches
	/// storageHost throws NullReferenceException, not ClientException. The Raise* methods keep
	/// working because they use only eventSink.
	/// </summary>
	internal class SecureFileClient : ClientBase2, ISecureClient, IDisposable
	{
		/// <summary>
		/// Set once in the constructor and cleared only by Dispose. It stays null if the
		/// IStorageHost constructor itself throws an EdiException, because the constructor swallows
		/// that exception.
		/// </summary>
		private IStorageHost storageHost = null;
		/// <summary>
		/// Optional receiver for the Raise* methods. When it is null, every Raise* call does
		/// nothing, so a client built without an observer silently drops those notifications.
		/// </summary>
		private ClientEventSink eventSink = null;

		/// <summary>
		/// Chains to the observer overload with null, so this instance keeps no event sink and its
		/// Raise* calls do nothing.
		/// </summary>
		public SecureFileClient() : this(null)
		{
		}

		/// <summary>
		/// Chains to the three-argument constructor with a null tag, which makes the client itself
		/// the tag passed to the host.
		/// </summary>
		public SecureFileClient(ClientEventSink psObserver) : this(psObserver, null)
		{
		}

		/// <summary>
		/// Both arguments may be null. psObserver is stored as is, and a null poTag is replaced by
		/// this before the host is built.
		/// </summary>
		public SecureFileClient(ClientEventSink psObserver, object poTag)
		{
			eventSink = psObserver;
			// An EdiException raised here is caught and dropped, so construction still completes.
			// If the failure comes after the host exists, the defaults after the failing call are
			// not applied and the host keeps whatever values it had.
			try
			{
				// The client passes itself as the first argument, and as the second one too when
				// poTag is null. For example, new SecureFileClient(sink) calls new
				// IStorageHost(this, this).
				storageHost = new IStorageHost(this, poTag == null ? this : poTag);
				// Makes the same host call as SetServerInfo, so the server-info value starts as an
				// empty string.
				storageHost.O("");
				// Makes the same call as SetCipherAlgorithm(0), so the cipher starts at code 0,
				// which GetCipherAlgorithmName reports as "AES".
				storageHost.j(0);
				// Makes the same string call as SetWelcomeMessage, so that value starts empty.
				storageHost.n("");
				// Makes the same call as SetUtf8(false), so IsUtf8 starts out false unless the
				// host reports it differently.
				storageHost.X(false);
				// Makes the same call as SetCurrentDirectory(""), so the current directory starts
				// empty.
				storageHost.c("");
				// Makes the same call as SetServerPath(""), so the server path starts empty.
				storageHost.K("");
				// Makes the same call as SetCertificateSource(0), which GetCertificateSourceName
				// reports as "AUTOMATIC".
				storageHost.Oi(0);
				// Makes the same call as SetRetryCount(60), so GetRetryCount starts at 60 unless
				// the host changes it.
				storageHost.ddE(60);
			}
			catch (EdiException)
			{
			}
		}

		/// <summary>
		/// Can be called more than once. The null check together with the reset to null makes every
		/// call after the first do nothing. eventSink is left alone.
		/// </summary>
		public void Dispose()
		{
			if (storageHost != null)
			{
				storageHost.Dispose();
				// Clearing the field keeps a second Dispose from disposing the host twice. It also
				// means any later host access fails fast with NullReferenceException.
				storageHost = null;
			}
		}

		/// <summary>
		/// Virtual, like every public member here, so a subclass can change the connect step. Each
		/// call builds a fresh default Credentials object and hands it to OO.
		/// </summary>
		public virtual void Connect()
		{
			try
			{
				storageHost.OO(new Credentials());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns true exactly when H() returns null. The Host, UserName, Password, Passphrase,
		/// AuthMethod, KeyPath, directory, Timeout and BufferSize accessors below all dereference
		/// H() without a check, so they throw NullReferenceException while this returns true.
		/// </summary>
		public virtual bool IsDisconnected()
		{
			try
			{
				return storageHost.H() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Like the other getters that only return a value, this has no try/catch, so an
		/// EdiException from the host reaches the caller unwrapped.
		/// </summary>
		public virtual string GetHost()
		{
			string result = storageHost.H().GetUsername();
			return result;
		}

		/// <summary>
		/// A null H() gives NullReferenceException, which the catch does not convert. Only
		/// EdiException becomes ClientException.
		/// </summary>
		public virtual void SetHost(string poValue)
		{
			try
			{
				storageHost.H().SetUsername(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetUserName()
		{
			string result = storageHost.H().GetPassword();
			return result;
		}

		public virtual void SetUserName(string poValue)
		{
			try
			{
				storageHost.H().SetPassword(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPassword()
		{
			string result = storageHost.H().GetSource();
			return result;
		}

		public virtual void SetPassword(string poValue)
		{
			try
			{
				storageHost.H().SetSource(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPassphrase()
		{
			string result = storageHost.H().GetDatabase();
			return result;
		}

		public virtual void SetPassphrase(string poValue)
		{
			try
			{
				storageHost.H().SetDatabase(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the stored int without any range check. Values outside 0 to 5 are only rejected
		/// when GetAuthMethodName tries to name them.
		/// </summary>
		public virtual int GetAuthMethod()
		{
			int result = storageHost.H().GetAuthMechanism();
			return result;
		}

		/// <summary>
		/// Reads the code through the virtual GetAuthMethod, so an override in a subclass changes
		/// what gets named. For example, 3 gives "NTLM", while 6 or -1 reaches the default branch
		/// and the caller gets a ClientException.
		/// </summary>
		public virtual string GetAuthMethodName()
		{
			int value;
			string name;
			try
			{
				value = this.GetAuthMethod();
				switch (value)
				{
					case 0:
    				{
    					name = "NONE";
    					break;
    				}
					case 1:
    				{
    					name = "SIMPLE";
    					break;
    				}
					case 2:
    				{
    					name = "BASIC";
    					break;
    				}
					case 3:
    				{
    					name = "NTLM";
    					break;
    				}
					case 4:
    				{
    					name = "NEGOTIATE";
    					break;
    				}
					case 5:
    				{
    					name = "OAUTH";
    					break;
    				}
					default:
    				{
    					// Thrown inside the try on purpose, so the catch below turns an unknown
    					// code into the same ClientException that host failures produce.
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		/// <summary>
		/// Passes the int through unchecked. Setting 9 here succeeds, but GetAuthMethodName will
		/// then throw.
		/// </summary>
		public virtual void SetAuthMethod(int value)
		{
			try
			{
				storageHost.H().SetAuthMechanism(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Accepts names in any letter case. For example, "Ntlm" becomes "NTLM" and calls
		/// SetAuthMethod(3), which reaches SetAuthMechanism(3). A null or unknown name raises
		/// EdiException inside the try, and the caller receives it wrapped in ClientException.
		/// </summary>
		public virtual void SetAuthMethod(string value)
		{
			try
			{
				// Checked before ToUpper, because calling ToUpper on null would throw
				// NullReferenceException, which the EdiException catch would not convert.
				if (value == null)
				{
    				throw new EdiException("The Enum string value can't be null.");
				}
                // ToUpper uses the current culture's casing rules. The cases must stay exactly in
                // step with GetAuthMethodName so that a name read back can be set again.
                switch (value.ToUpper())
                 {
                     case "NONE":
                         // Goes through the virtual int overload, which already converts host
                         // errors into ClientException.
                         this.SetAuthMethod(0);
                         break;
                     case "SIMPLE":
                         this.SetAuthMethod(1);
                         break;
                     case "BASIC":
                         this.SetAuthMethod(2);
                         break;
                     case "NTLM":
                         this.SetAuthMethod(3);
                         break;
                     case "NEGOTIATE":
                         this.SetAuthMethod(4);
                         break;
                     case "OAUTH":
                         this.SetAuthMethod(5);
                         break;
                     default:
                         throw new EdiException("The Enum string value '" + value + "' is invalid.");
                     }
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetKeyPath()
		{
			string result = storageHost.H().GetRealm();
			return result;
		}

		public virtual void SetKeyPath(string poValue)
		{
			try
			{
				storageHost.H().SetRealm(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetRemoteDirectory()
		{
			string result = storageHost.H().GetServiceName();
			return result;
		}

		public virtual void SetRemoteDirectory(string poValue)
		{
			try
			{
				storageHost.H().SetServiceName(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetLocalDirectory()
		{
			string result = storageHost.H().GetDomain();
			return result;
		}

		public virtual void SetLocalDirectory(string poValue)
		{
			try
			{
				storageHost.H().SetDomain(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetTimeout()
		{
			string result = storageHost.H().GetAudience();
			return result;
		}

		public virtual void SetTimeout(string poValue)
		{
			try
			{
				storageHost.H().SetAudience(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetBufferSize()
		{
			string result = storageHost.H().GetKeyId();
			return result;
		}

		public virtual void SetBufferSize(string poValue)
		{
			try
			{
				storageHost.H().SetKeyId(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the value that the constructor set to an empty string through O("").
		/// </summary>
		public virtual string GetServerInfo()
		{
			string result = storageHost.w();
			return result;
		}

		/// <summary>
		/// Uses the same host call as the constructor's first default, so setting this replaces
		/// that empty starting value.
		/// </summary>
		public virtual void SetServerInfo(string poValue)
		{
			try
			{
				storageHost.O(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads wq() again on every call, then indexes it and casts the element to ListItem. An
		/// element of another type throws InvalidCastException. An out-of-range index throws
		/// whatever the indexer throws, and nothing is wrapped because this method has no
		/// try/catch.
		/// </summary>
		public virtual string GetItemName(int index)
		{
			string result = ((ListItem) storageHost.wq()[index]).q();
			return result;
		}

		/// <summary>
		/// Same lookup as GetItemName, with the same index rules, but returns the element's long
		/// field through L().
		/// </summary>
		public virtual long GetItemSize(int index)
		{
			long result = ((ListItem) storageHost.wq()[index]).L();
			return result;
		}

		/// <summary>
		/// Same indexed lookup, returning the path string through f().
		/// </summary>
		public virtual string GetItemPath(int index)
		{
			string result = ((ListItem) storageHost.wq()[index]).f();
			return result;
		}

		/// <summary>
		/// Same indexed lookup, returning the bool through t().
		/// </summary>
		public virtual bool IsItemDirectory(int index)
		{
			bool result = ((ListItem) storageHost.wq()[index]).t();
			return result;
		}

		/// <summary>
		/// Returns the raw code, which is 0 right after construction unless the host changes it.
		/// </summary>
		public virtual int GetCipherAlgorithm()
		{
			int result = storageHost.j();
			return result;
		}

		/// <summary>
		/// Codes 0 to 12 are contiguous with no gaps. For example, 8 gives "TRIPLE_DES" and 12
		/// gives "XSALSA_20". Any other code ends in a ClientException.
		/// </summary>
		public virtual string GetCipherAlgorithmName()
		{
			int value;
			string name;
			try
			{
				value = this.GetCipherAlgorithm();
				switch (value)
				{
					case 0:
    				{
    					name = "AES";
    					break;
    				}
					case 1:
    				{
    					name = "BLOWFISH";
    					break;
    				}
					case 2:
    				{
    					name = "CAST";
    					break;
    				}
					case 3:
    				{
    					name = "DES";
    					break;
    				}
					case 4:
    				{
    					name = "IDEA";
    					break;
    				}
					case 5:
    				{
    					name = "RC2";
    					break;
    				}
					case 6:
    				{
    					name = "RC4";
    					break;
    				}
					case 7:
    				{
    					name = "TEA";
    					break;
    				}
					case 8:
    				{
    					name = "TRIPLE_DES";
    					break;
    				}
					case 9:
    				{
    					name = "TWOFISH";
    					break;
    				}
					case 10:
    				{
    					name = "RIJNDAEL";
    					break;
    				}
					case 11:
    				{
    					name = "CHA_CHA";
    					break;
    				}
					case 12:
    				{
    					name = "XSALSA_20";
    					break;
    				}
					default:
    				{
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		/// <summary>
		/// Writes through the same host member that the constructor used to set 0. No range check
		/// is done here.
		/// </summary>
		public virtual void SetCipherAlgorithm(int value)
		{
			try
			{
				storageHost.j(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Matches names without regard to case. For example, "chacha" without the underscore is
		/// not "CHA_CHA", so it fails as unknown and the caller gets ClientException.
		/// </summary>
		public virtual void SetCipherAlgorithm(string value)
		{
			try
			{
				if (value == null)
				{
    				throw new EdiException("The Enum string value can't be null.");
				}
                // These cases must stay the exact inverse of GetCipherAlgorithmName's table, or a
                // name read back could no longer be set.
                switch (value.ToUpper())
                 {
                     case "AES":
                         this.SetCipherAlgorithm(0);
                         break;
                     case "BLOWFISH":
                         this.SetCipherAlgorithm(1);
                         break;
                     case "CAST":
                         this.SetCipherAlgorithm(2);
                         break;
                     case "DES":
                         this.SetCipherAlgorithm(3);
                         break;
                     case "IDEA":
                         this.SetCipherAlgorithm(4);
                         break;
                     case "RC2":
                         this.SetCipherAlgorithm(5);
                         break;
                     case "RC4":
                         this.SetCipherAlgorithm(6);
                         break;
                     case "TEA":
                         this.SetCipherAlgorithm(7);
                         break;
                     case "TRIPLE_DES":
                         this.SetCipherAlgorithm(8);
                         break;
                     case "TWOFISH":
                         this.SetCipherAlgorithm(9);
                         break;
                     case "RIJNDAEL":
                         this.SetCipherAlgorithm(10);
                         break;
                     case "CHA_CHA":
                         this.SetCipherAlgorithm(11);
                         break;
                     case "XSALSA_20":
                         this.SetCipherAlgorithm(12);
                         break;
                     default:
                         throw new EdiException("The Enum string value '" + value + "' is invalid.");
                     }
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Getter and setter go through different host members, t() and b(). The setter wraps
		/// exceptions but this getter does not.
		/// </summary>
		public virtual string GetClientIdentity()
		{
			string result = storageHost.t();
			return result;
		}

		public virtual void SetClientIdentity(string poValue)
		{
			try
			{
				storageHost.b(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Sends a freshly built ResetRequest to the host each time. Unlike Dispose, this keeps
		/// storageHost, so the client can still be configured and connected again.
		/// </summary>
		public virtual void Disconnect()
		{
			try
			{
				storageHost.Oj(new ResetRequest());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when ww() returns null. Every proxy accessor below dereferences ww() without
		/// checking, so it throws NullReferenceException in that state.
		/// </summary>
		public virtual bool IsProxyNotSet()
		{
			try
			{
				return storageHost.ww() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual bool IsProxyEnabled()
		{
			bool result = storageHost.ww().M();
			return result;
		}

		public virtual void SetProxyEnabled(bool value)
		{
			try
			{
				storageHost.ww().D(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetProxyType()
		{
			int result = storageHost.ww().K();
			return result;
		}

		/// <summary>
		/// The codes are not contiguous: 0 to 3 map to names and 10 maps to "SOCKS4A". A stored 4
		/// to 9 or 11 therefore ends in ClientException.
		/// </summary>
		public virtual string GetProxyTypeName()
		{
			int value;
			string name;
			try
			{
				value = this.GetProxyType();
				switch (value)
				{
					case 0:
    				{
    					name = "NONE";
    					break;
    				}
					case 1:
    				{
    					name = "TUNNEL";
    					break;
    				}
					case 2:
    				{
    					name = "SOCKS4";
    					break;
    				}
					case 3:
    				{
    					name = "SOCKS5";
    					break;
    				}
					case 10:
    				{
    					name = "SOCKS4A";
    					break;
    				}
					default:
    				{
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		public virtual void SetProxyType(int value)
		{
			try
			{
				storageHost.ww().K(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Case-insensitive. For example, "socks4a" becomes "SOCKS4A" and calls SetProxyType(10),
		/// not 4, matching the read table above.
		/// </summary>
		public virtual void SetProxyType(string value)
		{
			try
			{
				 if (value == null)
				 {
    					throw new EdiException("The Enum string value can't be null.");
				 }

                 switch (value.ToUpper())
                 {
                     case "NONE":
                         this.SetProxyType(0);
                         break;
                     case "TUNNEL":
                         this.SetProxyType(1);
                         break;
                     case "SOCKS4":
                         this.SetProxyType(2);
                         break;
                     case "SOCKS5":
                         this.SetProxyType(3);
                         break;
                     case "SOCKS4A":
                        this.SetProxyType(10);
                        break;
                     default:
                         throw new EdiException("The Enum string value '" + value + "' is invalid.");
                 }
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetProxyHost()
		{
			string result = storageHost.ww().f();
			return result;
		}

		public virtual void SetProxyHost(string poValue)
		{
			try
			{
				storageHost.ww().n(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetProxyUserName()
		{
			string result = storageHost.ww().L();
			return result;
		}

		public virtual void SetProxyUserName(string poValue)
		{
			try
			{
				storageHost.ww().G(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the port as stored. No range check is made here, in either direction.
		/// </summary>
		public virtual int GetProxyPort()
		{
			int result = storageHost.ww().t();
			return result;
		}

		/// <summary>
		/// Any int, including 0 or a negative number, is passed to the host unchanged. Only an
		/// EdiException the host throws becomes ClientException.
		/// </summary>
		public virtual void SetProxyPort(int value)
		{
			try
			{
				storageHost.ww().c(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetProxyPassword()
		{
			string result = storageHost.ww().b();
			return result;
		}

		public virtual void SetProxyPassword(string poValue)
		{
			try
			{
				storageHost.ww().I(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual bool IsPassiveMode()
		{
			bool result = storageHost.n();
			return result;
		}

		public virtual string GetWelcomeMessage()
		{
			string result = storageHost.f();
			return result;
		}

		public virtual void SetWelcomeMessage(string poValue)
		{
			try
			{
				storageHost.n(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetLanguage()
		{
			string result = storageHost.L();
			return result;
		}

		public virtual void SetLanguage(string poValue)
		{
			try
			{
				storageHost.G(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Starts false because of the X(false) call in the constructor.
		/// </summary>
		public virtual bool IsUtf8()
		{
			bool result = storageHost.c();
			return result;
		}

		public virtual void SetUtf8(bool value)
		{
			try
			{
				storageHost.X(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds a default AuthorizationEntry and passes it to OT. What OT does with it is up to
		/// the host.
		/// </summary>
		public virtual void AddDefaultItem()
		{
			try
			{
				storageHost.OT(new AuthorizationEntry());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes name and value straight into a new AuthorizationEntry. Nothing is checked for
		/// null or range here.
		/// </summary>
		public virtual void AddItem(string name, int value)
		{
			try
			{
				storageHost.OT(new AuthorizationEntry(name, value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The four-argument form of the same call. first and second go into the entry without any
		/// change.
		/// </summary>
		public virtual void AddItem(string name, int value, string first, string second)
		{
			try
			{
				storageHost.OT(new AuthorizationEntry(name, value, first, second));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when wj() returns null. The authorization accessors below dereference it unchecked
		/// and throw NullReferenceException in that case.
		/// </summary>
		public virtual bool IsAuthorizationMissing()
		{
			try
			{
				return storageHost.wj() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetAuthorizationType()
		{
			int result = storageHost.wj().n();
			return result;
		}

		/// <summary>
		/// This table is separate from GetAuthMethodName's. Here BASIC is 0 and NONE is 3, while
		/// there NONE is 0 and BASIC is 2, so a code from one must not be passed to the other.
		/// </summary>
		public virtual string GetAuthorizationTypeName()
		{
			int value;
			string name;
			try
			{
				value = this.GetAuthorizationType();
				switch (value)
				{
					case 0:
    				{
    					name = "BASIC";
    					break;
    				}
					case 1:
    				{
    					name = "DIGEST";
    					break;
    				}
					case 2:
    				{
    					name = "PROPRIETARY";
    					break;
    				}
					case 3:
    				{
    					name = "NONE";
    					break;
    				}
					case 4:
    				{
    					name = "NTLM";
    					break;
    				}
					case 5:
    				{
    					name = "NEGOTIATE";
    					break;
    				}
					default:
    				{
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		public virtual void SetAuthorizationType(int value)
		{
			try
			{
				storageHost.wj().U(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Case-insensitive. For example, "digest" becomes "DIGEST" and calls
		/// SetAuthorizationType(1). A null or unknown name gives ClientException.
		/// </summary>
		public virtual void SetAuthorizationType(string value)
		{
			try
			{
				if (value == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
				case "BASIC":
					this.SetAuthorizationType(0);
					break;
				case "DIGEST":
					this.SetAuthorizationType(1);
					break;
				case "PROPRIETARY":
					this.SetAuthorizationType(2);
					break;
				case "NONE":
					this.SetAuthorizationType(3);
					break;
				case "NTLM":
					this.SetAuthorizationType(4);
					break;
				case "NEGOTIATE":
					this.SetAuthorizationType(5);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads a bool from the wj() object, which must be non-null.
		/// </summary>
		public virtual bool IsPreemptive()
		{
			bool result = storageHost.wj().w();
			return result;
		}

		public virtual void SetPreemptive(bool value)
		{
			try
			{
				storageHost.wj().q(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetAuthorizationRealm()
		{
			string result = storageHost.wj().X();
			return result;
		}

		public virtual void SetAuthorizationRealm(string poValue)
		{
			try
			{
				storageHost.wj().K(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetAuthorizationCount()
		{
			int result = storageHost.wj().U();
			return result;
		}

		/// <summary>
		/// The count goes to the host unchecked, so zero and negative values are not rejected here.
		/// </summary>
		public virtual void SetAuthorizationCount(int value)
		{
			try
			{
				storageHost.wj().s(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetAuthorizationUser()
		{
			string result = storageHost.wj().K();
			return result;
		}

		public virtual void SetAuthorizationUser(string poValue)
		{
			try
			{
				storageHost.wj().H(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetAuthenticationMode()
		{
			int result = storageHost.wj().t();
			return result;
		}

		/// <summary>
		/// Codes 0 to 3 only. "TUNNEL" is 3 here but 1 in the proxy-type table, so the same word
		/// has different codes in different settings.
		/// </summary>
		public virtual string GetAuthenticationModeName()
		{
			int value;
			string name;
			try
			{
				value = this.GetAuthenticationMode();
				switch (value)
				{
					case 0:
    				{
    					name = "AUTOMATIC";
    					break;
    				}
					case 1:
    				{
    					name = "ALWAYS";
    					break;
    				}
					case 2:
    				{
    					name = "NEVER";
    					break;
    				}
					case 3:
    				{
    					name = "TUNNEL";
    					break;
    				}
					default:
    				{
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		public virtual void SetAuthenticationMode(int value)
		{
			try
			{
				storageHost.wj().M(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Case-insensitive. For example, "Always" becomes "ALWAYS" and calls
		/// SetAuthenticationMode(1).
		/// </summary>
		public virtual void SetAuthenticationMode(string value)
		{
			try
			{
				 if (value == null)
				 {
    					throw new EdiException("The Enum string value can't be null.");
				 }

                 switch (value.ToUpper())
                 {
                     case "AUTOMATIC":
                         this.SetAuthenticationMode(0);
                         break;
                     case "ALWAYS":
                         this.SetAuthenticationMode(1);
                         break;
                     case "NEVER":
                         this.SetAuthenticationMode(2);
                         break;
                     case "TUNNEL":
                         this.SetAuthenticationMode(3);
                         break;
                     default:
                         throw new EdiException("The Enum string value '" + value + "' is invalid.");
                 }
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetAuthenticationHeader()
		{
			string result = storageHost.wj().O();
			return result;
		}

		public virtual void SetAuthenticationHeader(string poValue)
		{
			try
			{
				storageHost.wj().b(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Starts as an empty string from the constructor's c("") call.
		/// </summary>
		public virtual string GetCurrentDirectory()
		{
			string result = storageHost.U();
			return result;
		}

		public virtual void SetCurrentDirectory(string poValue)
		{
			try
			{
				storageHost.c(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Starts as an empty string from the constructor's K("") call.
		/// </summary>
		public virtual string GetServerPath()
		{
			string result = storageHost.O();
			return result;
		}

		public virtual void SetServerPath(string poValue)
		{
			try
			{
				storageHost.K(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetStorageProvider()
		{
			int result = storageHost.I();
			return result;
		}

		/// <summary>
		/// Code 5 has no case, so the valid codes are 0 to 4 and 6 to 14. A stored 5 or 15 ends in
		/// ClientException. For example, 6 gives "AZURE_BLOB".
		/// </summary>
		public virtual string GetStorageProviderName()
		{
			int value;
			string name;
			try
			{
				value = this.GetStorageProvider();
				switch (value)
				{
					case 0:
    				{
    					name = "AMAZON_S3";
    					break;
    				}
					case 1:
    				{
    					name = "BOX";
    					break;
    				}
					case 2:
    				{
    					name = "DROPBOX";
    					break;
    				}
					case 3:
    				{
    					name = "GOOGLE_DRIVE";
    					break;
    				}
					case 4:
    				{
    					name = "ONE_DRIVE";
    					break;
    				}
					case 6:
    				{
    					name = "AZURE_BLOB";
    					break;
    				}
					case 7:
    				{
    					name = "WASABI";
    					break;
    				}
					case 8:
    				{
    					name = "DIGITAL_OCEAN";
    					break;
    				}
					case 9:
    				{
    					name = "GOOGLE_STORAGE";
    					break;
    				}
					case 10:
    				{
    					name = "HADOOP_DFS";
    					break;
    				}
					case 11:
    				{
    					name = "AZURE_FILE";
    					break;
    				}
					case 12:
    				{
    					name = "BACKBLAZE_B2";
    					break;
    				}
					case 13:
    				{
    					name = "IBMSTORAGE";
    					break;
    				}
					case 14:
    				{
    					name = "LINODE";
    					break;
    				}
					default:
    				{
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		public virtual void SetStorageProvider(int value)
		{
			try
			{
				storageHost.Z(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Mirrors the read table, including the gap. For example, "azure_blob" calls
		/// SetStorageProvider(6), and no name produces 5.
		/// </summary>
		public virtual void SetStorageProvider(string value)
		{
			try
			{
				if (value == null)
				{
    				throw new EdiException("The Enum string value can't be null.");
				}
                switch (value.ToUpper())
                 {
                     case "AMAZON_S3":
                         this.SetStorageProvider(0);
                         break;
                     case "BOX":
                         this.SetStorageProvider(1);
                         break;
                     case "DROPBOX":
                         this.SetStorageProvider(2);
                         break;
                     case "GOOGLE_DRIVE":
                         this.SetStorageProvider(3);
                         break;
                     case "ONE_DRIVE":
                         this.SetStorageProvider(4);
                         break;
                     case "AZURE_BLOB":
                         this.SetStorageProvider(6);
                         break;
                     case "WASABI":
                         this.SetStorageProvider(7);
                         break;
                     case "DIGITAL_OCEAN":
                         this.SetStorageProvider(8);
                         break;
                     case "GOOGLE_STORAGE":
                         this.SetStorageProvider(9);
                         break;
                     case "HADOOP_DFS":
                         this.SetStorageProvider(10);
                         break;
                     case "AZURE_FILE":
                         this.SetStorageProvider(11);
                         break;
                     case "BACKBLAZE_B2":
                         this.SetStorageProvider(12);
                         break;
                     case "IBMSTORAGE":
                         this.SetStorageProvider(13);
                         break;
                     case "LINODE":
                         this.SetStorageProvider(14);
                         break;
                     default:
                         throw new EdiException("The Enum string value '" + value + "' is invalid.");
                 }
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Hands a default KeyMaterial to OU. All SetKey overloads also go through OU, while the
		/// SetPrivateKey family goes through OD.
		/// </summary>
		public virtual void ResetKey()
		{
			try
			{
				storageHost.OU(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds a KeyMaterial from the string alone. Nothing is checked here.
		/// </summary>
		public virtual void SetKey(string key)
		{
			try
			{
				storageHost.OU(new KeyMaterial(key));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The array is cloned before it is handed over, so later changes to the caller's array do
		/// not reach the stored key. A null array is passed on as null.
		/// </summary>
		public virtual void SetKey(byte[] key)
		{
			try
			{
				storageHost.OU(new KeyMaterial(key == null ? null : (byte[]) key.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Passes all four values into KeyMaterial without checking them. The string store and
		/// subject need no copying.
		/// </summary>
		public virtual void SetKey(int type, string store, string password, string subject)
		{
			try
			{
				storageHost.OU(new KeyMaterial(type, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The same as the four-argument form, with option added to the KeyMaterial.
		/// </summary>
		public virtual void SetKey(int type, string store, string password, string subject, string option)
		{
			try
			{
				storageHost.OU(new KeyMaterial(type, store, password, subject, option));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Only the byte[] subject is cloned, and a null subject stays null.
		/// </summary>
		public virtual void SetKey(int type, string store, string password, byte[] subject)
		{
			try
			{
				storageHost.OU(new KeyMaterial(type, store, password, subject == null ? null : (byte[]) subject.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Only the byte[] store is cloned. The strings are passed as given.
		/// </summary>
		public virtual void SetKey(int type, byte[] store, string password, string subject)
		{
			try
			{
				storageHost.OU(new KeyMaterial(type, store == null ? null : (byte[]) store.Clone(), password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetKey(int type, byte[] store, string password, string subject, string option)
		{
			try
			{
				storageHost.OU(new KeyMaterial(type, store == null ? null : (byte[]) store.Clone(), password, subject, option));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned separately, and each may be null on its own.
		/// </summary>
		public virtual void SetKey(int type, byte[] store, string password, byte[] subject)
		{
			try
			{
				storageHost.OU(new KeyMaterial(type, store == null ? null : (byte[]) store.Clone(), password, subject == null ? null : (byte[]) subject.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when wE() returns null. Every PrivateKey accessor below dereferences wE()
		/// unchecked, so it throws NullReferenceException in that case.
		/// </summary>
		public virtual bool IsPrivateKeyMissing()
		{
			try
			{
				return storageHost.wE() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPrivateKeyFingerprint()
		{
			string result = storageHost.wE().dWW();
			return result;
		}

		/// <summary>
		/// This getter does not clone the array it returns, unlike the setters, which clone their
		/// input.
		/// </summary>
		public virtual byte[] GetPrivateKeyData()
		{
			byte[] result = storageHost.wE().ddu();
			return result;
		}

		/// <summary>
		/// Clones the input, so the caller can reuse its buffer afterwards. Null is passed as null.
		/// </summary>
		public virtual void SetPrivateKeyData(byte[] data)
		{
			try
			{
				storageHost.wE().K(data == null ? null : (byte[]) data.Clone());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// data, offset and length go to ByteConverter.BQ without checks in this method. Whatever
		/// it throws reaches the caller, wrapped only if it is an EdiException.
		/// </summary>
		public virtual void SetPrivateKeyData(byte[] data, int offset, int length)
		{
			try
			{
				storageHost.wE().K(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The string form goes through ByteConverter.sQ before reaching the same K member that the
		/// byte[] overloads use.
		/// </summary>
		public virtual void SetPrivateKeyData(string data)
		{
			try
			{
				storageHost.wE().K(ByteConverter.sQ(data));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPrivateKeyComment()
		{
			string result = storageHost.wE().dWi();
			return result;
		}

		public virtual string GetPrivateKeyAlias()
		{
			string result = storageHost.wE().dWm();
			return result;
		}

		public virtual void SetPrivateKeyAlias(string poValue)
		{
			try
			{
				storageHost.wE().y(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPrivateKeyPassphrase()
		{
			string result = storageHost.wE().dih();
			return result;
		}

		public virtual string GetPrivateKeyFile()
		{
			string result = storageHost.wE().dik();
			return result;
		}

		public virtual string GetPrivateKeyUrl()
		{
			string result = storageHost.wE().diR();
			return result;
		}

		public virtual string GetPrivateKeyHeader()
		{
			string result = storageHost.wE().dWR();
			return result;
		}

		public virtual string GetPrivateKeyFooter()
		{
			string result = storageHost.wE().dWB();
			return result;
		}

		public virtual bool IsPrivateKeyEncrypted()
		{
			bool result = storageHost.wE().dWS();
			return result;
		}

		public virtual string GetPrivateKeyAlgorithm()
		{
			string result = storageHost.wE().dWl();
			return result;
		}

		public virtual string GetPrivateKeyCurve()
		{
			string result = storageHost.wE().dWN();
			return result;
		}

		public virtual string GetPrivateKeyName()
		{
			string result = storageHost.wE().dWx();
			return result;
		}

		public virtual void SetPrivateKeyFile(string poValue)
		{
			try
			{
				storageHost.wE().j(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetPrivateKeyLength()
		{
			int result = storageHost.wE().dWY();
			return result;
		}

		public virtual string GetPrivateKeyIssuer()
		{
			string result = storageHost.wE().dWa();
			return result;
		}

		public virtual string GetPrivateKeySubject()
		{
			string result = storageHost.wE().dWF();
			return result;
		}

		public virtual byte[] GetPrivateKeyBytes()
		{
			byte[] result = storageHost.wE().ddS();
			return result;
		}

		/// <summary>
		/// The Bytes setters write through H on the wE() object, while the Data setters use K, so
		/// these are two separate values.
		/// </summary>
		public virtual void SetPrivateKeyBytes(byte[] data)
		{
			try
			{
				storageHost.wE().H(data == null ? null : (byte[]) data.Clone());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPrivateKeyBytes(byte[] data, int offset, int length)
		{
			try
			{
				storageHost.wE().H(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPrivateKeyBytes(string data)
		{
			try
			{
				storageHost.wE().H(ByteConverter.sQ(data));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Reads the string that SetPrivateKeyPem writes through X.
		/// </summary>
		public virtual string GetPrivateKeyPem()
		{
			string result = storageHost.wE().ddB();
			return result;
		}

		public virtual void SetPrivateKeyPem(string poValue)
		{
			try
			{
				storageHost.wE().X(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetPrivateKeyStoreType()
		{
			int result = storageHost.wE().ddN();
			return result;
		}

		/// <summary>
		/// Codes 0 to 23 are contiguous and 99 is "AUTO". Anything from 24 to 98, or any negative
		/// code, ends in ClientException.
		/// </summary>
		public virtual string GetPrivateKeyStoreTypeName()
		{
			int value;
			string name;
			try
			{
				value = this.GetPrivateKeyStoreType();
				switch (value)
				{
					case 0:
    				{
    					name = "USER";
    					break;
    				}
					case 1:
    				{
    					name = "MACHINE";
    					break;
    				}
					case 2:
    				{
    					name = "PFXFILE";
    					break;
    				}
					case 3:
    				{
    					name = "PFXBLOB";
    					break;
    				}
					case 4:
    				{
    					name = "JKSFILE";
    					break;
    				}
					case 5:
    				{
    					name = "JKSBLOB";
    					break;
    				}
					case 6:
    				{
    					name = "PEMKEY_FILE";
    					break;
    				}
					case 7:
    				{
    					name = "PEMKEY_BLOB";
    					break;
    				}
					case 8:
    				{
    					name = "PUBLIC_KEY_FILE";
    					break;
    				}
					case 9:
    				{
    					name = "PUBLIC_KEY_BLOB";
    					break;
    				}
					case 10:
    				{
    					name = "SSHPUBLIC_KEY_BLOB";
    					break;
    				}
					case 11:
    				{
    					name = "P7BFILE";
    					break;
    				}
					case 12:
    				{
    					name = "P7BBLOB";
    					break;
    				}
					case 13:
    				{
    					name = "SSHPUBLIC_KEY_FILE";
    					break;
    				}
					case 14:
    				{
    					name = "PPKFILE";
    					break;
    				}
					case 15:
    				{
    					name = "PPKBLOB";
    					break;
    				}
					case 16:
    				{
    					name = "XMLFILE";
    					break;
    				}
					case 17:
    				{
    					name = "XMLBLOB";
    					break;
    				}
					case 18:
    				{
    					name = "JWKFILE";
    					break;
    				}
					case 19:
    				{
    					name = "JWKBLOB";
    					break;
    				}
					case 20:
    				{
    					name = "SECURITY_KEY";
    					break;
    				}
					case 21:
    				{
    					name = "BCFKSFILE";
    					break;
    				}
					case 22:
    				{
    					name = "BCFKSBLOB";
    					break;
    				}
					case 23:
    				{
    					name = "PKCS11";
    					break;
    				}
					// 99 stands apart from the contiguous range, so new codes added after 23 must
					// not collide with it.
					case 99:
    				{
    					name = "AUTO";
    					break;
    				}
					default:
    				{
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		public virtual void SetPrivateKeyStoreType(int value)
		{
			try
			{
				storageHost.wE().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Case-insensitive and the exact inverse of the read table. For example, "auto" calls
		/// SetPrivateKeyStoreType(99) and "pfxfile" calls it with 2.
		/// </summary>
		public virtual void SetPrivateKeyStoreType(string value)
		{
			try
			{
				if (value == null)
				{
    					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
				case "USER":
					this.SetPrivateKeyStoreType(0);
					break;
				case "MACHINE":
					this.SetPrivateKeyStoreType(1);
					break;
				case "PFXFILE":
					this.SetPrivateKeyStoreType(2);
					break;
				case "PFXBLOB":
					this.SetPrivateKeyStoreType(3);
					break;
				case "JKSFILE":
					this.SetPrivateKeyStoreType(4);
					break;
				case "JKSBLOB":
					this.SetPrivateKeyStoreType(5);
					break;
				case "PEMKEY_FILE":
					this.SetPrivateKeyStoreType(6);
					break;
				case "PEMKEY_BLOB":
					this.SetPrivateKeyStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.SetPrivateKeyStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.SetPrivateKeyStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.SetPrivateKeyStoreType(10);
					break;
				case "P7BFILE":
					this.SetPrivateKeyStoreType(11);
					break;
				case "P7BBLOB":
					this.SetPrivateKeyStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.SetPrivateKeyStoreType(13);
					break;
				case "PPKFILE":
					this.SetPrivateKeyStoreType(14);
					break;
				case "PPKBLOB":
					this.SetPrivateKeyStoreType(15);
					break;
				case "XMLFILE":
					this.SetPrivateKeyStoreType(16);
					break;
				case "XMLBLOB":
					this.SetPrivateKeyStoreType(17);
					break;
				case "JWKFILE":
					this.SetPrivateKeyStoreType(18);
					break;
				case "JWKBLOB":
					this.SetPrivateKeyStoreType(19);
					break;
				case "SECURITY_KEY":
					this.SetPrivateKeyStoreType(20);
					break;
				case "BCFKSFILE":
					this.SetPrivateKeyStoreType(21);
					break;
				case "BCFKSBLOB":
					this.SetPrivateKeyStoreType(22);
					break;
				case "PKCS11":
					this.SetPrivateKeyStoreType(23);
					break;
				case "AUTO":
					this.SetPrivateKeyStoreType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPrivateKeyPath()
		{
			string result = storageHost.wE().dWh();
			return result;
		}

		public virtual void SetPrivateKeyPath(string poValue)
		{
			try
			{
				storageHost.wE().U(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPrivateKeyPrefix()
		{
			string result = storageHost.wE().dda();
			return result;
		}

		public virtual string GetPrivateKeySuffix()
		{
			string result = storageHost.wE().dWo();
			return result;
		}

		public virtual string GetPrivateKeyHash()
		{
			string result = storageHost.wE().dWp();
			return result;
		}

		public virtual string GetPrivateKeyVersion()
		{
			string result = storageHost.wE().dWv();
			return result;
		}

		public virtual string GetPrivateKeyVendor()
		{
			string result = storageHost.wE().dWz();
			return result;
		}

		public virtual void SetPrivateKeyVendor(string poValue)
		{
			try
			{
				storageHost.wE().b(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetPrivateKeyIterations()
		{
			int result = storageHost.wE().dim();
			return result;
		}

		/// <summary>
		/// The count is passed through unchecked, so zero or negative values are not rejected here.
		/// </summary>
		public virtual void SetPrivateKeyIterations(int value)
		{
			try
			{
				storageHost.wE().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPrivateKeyLabel()
		{
			string result = storageHost.wE().did();
			return result;
		}

		/// <summary>
		/// Replaces the OD value with a default KeyMaterial. This is a different host member from
		/// the one ResetKey uses.
		/// </summary>
		public virtual void ResetPrivateKey()
		{
			try
			{
				storageHost.OD(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds a KeyMaterial from the string alone and hands it to OD.
		/// </summary>
		public virtual void SetPrivateKey(string key)
		{
			try
			{
				storageHost.OD(new KeyMaterial(key));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Clones the array the same way SetKey(byte[]) does, so the stored private key does not
		/// share the caller's buffer.
		/// </summary>
		public virtual void SetPrivateKey(byte[] key)
		{
			try
			{
				storageHost.OD(new KeyMaterial(key == null ? null : (byte[]) key.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPrivateKey(int type, string store, string password, string subject)
		{
			try
			{
				storageHost.OD(new KeyMaterial(type, store, password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPrivateKey(int type, string store, string password, string subject, string option)
		{
			try
			{
				storageHost.OD(new KeyMaterial(type, store, password, subject, option));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPrivateKey(int type, string store, string password, byte[] subject)
		{
			try
			{
				storageHost.OD(new KeyMaterial(type, store, password, subject == null ? null : (byte[]) subject.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPrivateKey(int type, byte[] store, string password, string subject)
		{
			try
			{
				storageHost.OD(new KeyMaterial(type, store == null ? null : (byte[]) store.Clone(), password, subject));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPrivateKey(int type, byte[] store, string password, string subject, string option)
		{
			try
			{
				storageHost.OD(new KeyMaterial(type, store == null ? null : (byte[]) store.Clone(), password, subject, option));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned separately before OD receives them.
		/// </summary>
		public virtual void SetPrivateKey(int type, byte[] store, string password, byte[] subject)
		{
			try
			{
				storageHost.OD(new KeyMaterial(type, store == null ? null : (byte[]) store.Clone(), password, subject == null ? null : (byte[]) subject.Clone()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when wR() returns null. The PublicKey accessors below repeat the PrivateKey set
		/// member for member, but on wR() instead of wE(), and they also fail with
		/// NullReferenceException when it is null.
		/// </summary>
		public virtual bool IsPublicKeyMissing()
		{
			try
			{
				return storageHost.wR() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPublicKeyFingerprint()
		{
			string result = storageHost.wR().dWW();
			return result;
		}

		/// <summary>
		/// Returns the array directly without cloning it.
		/// </summary>
		public virtual byte[] GetPublicKeyData()
		{
			byte[] result = storageHost.wR().ddu();
			return result;
		}

		/// <summary>
		/// Clones the array, or passes null, exactly as SetPrivateKeyData does.
		/// </summary>
		public virtual void SetPublicKeyData(byte[] data)
		{
			try
			{
				storageHost.wR().K(data == null ? null : (byte[]) data.Clone());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPublicKeyData(byte[] data, int offset, int length)
		{
			try
			{
				storageHost.wR().K(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPublicKeyData(string data)
		{
			try
			{
				storageHost.wR().K(ByteConverter.sQ(data));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPublicKeyComment()
		{
			string result = storageHost.wR().dWi();
			return result;
		}

		public virtual string GetPublicKeyAlias()
		{
			string result = storageHost.wR().dWm();
			return result;
		}

		public virtual void SetPublicKeyAlias(string poValue)
		{
			try
			{
				storageHost.wR().y(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPublicKeyPassphrase()
		{
			string result = storageHost.wR().dih();
			return result;
		}

		public virtual string GetPublicKeyFile()
		{
			string result = storageHost.wR().dik();
			return result;
		}

		public virtual string GetPublicKeyUrl()
		{
			string result = storageHost.wR().diR();
			return result;
		}

		public virtual string GetPublicKeyHeader()
		{
			string result = storageHost.wR().dWR();
			return result;
		}

		public virtual string GetPublicKeyFooter()
		{
			string result = storageHost.wR().dWB();
			return result;
		}

		public virtual bool IsPublicKeyEncrypted()
		{
			bool result = storageHost.wR().dWS();
			return result;
		}

		public virtual string GetPublicKeyAlgorithm()
		{
			string result = storageHost.wR().dWl();
			return result;
		}

		public virtual string GetPublicKeyCurve()
		{
			string result = storageHost.wR().dWN();
			return result;
		}

		public virtual string GetPublicKeyName()
		{
			string result = storageHost.wR().dWx();
			return result;
		}

		public virtual void SetPublicKeyFile(string poValue)
		{
			try
			{
				storageHost.wR().j(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetPublicKeyLength()
		{
			int result = storageHost.wR().dWY();
			return result;
		}

		public virtual string GetPublicKeyIssuer()
		{
			string result = storageHost.wR().dWa();
			return result;
		}

		public virtual string GetPublicKeySubject()
		{
			string result = storageHost.wR().dWF();
			return result;
		}

		public virtual byte[] GetPublicKeyBytes()
		{
			byte[] result = storageHost.wR().ddS();
			return result;
		}

		/// <summary>
		/// Writes through H on wR(), which is separate from the K target of SetPublicKeyData.
		/// </summary>
		public virtual void SetPublicKeyBytes(byte[] data)
		{
			try
			{
				storageHost.wR().H(data == null ? null : (byte[]) data.Clone());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPublicKeyBytes(byte[] data, int offset, int length)
		{
			try
			{
				storageHost.wR().H(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPublicKeyBytes(string data)
		{
			try
			{
				storageHost.wR().H(ByteConverter.sQ(data));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPublicKeyPem()
		{
			string result = storageHost.wR().ddB();
			return result;
		}

		public virtual void SetPublicKeyPem(string poValue)
		{
			try
			{
				storageHost.wR().X(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetPublicKeyStoreType()
		{
			int result = storageHost.wR().ddN();
			return result;
		}

		/// <summary>
		/// The same code table as the private key's. If one table changes, the other two store-type
		/// tables and all three string setters must change with it.
		/// </summary>
		public virtual string GetPublicKeyStoreTypeName()
		{
			int value;
			string name;
			try
			{
				value = this.GetPublicKeyStoreType();
				switch (value)
				{
					case 0:
    				{
    					name = "USER";
    					break;
    				}
					case 1:
    				{
    					name = "MACHINE";
    					break;
    				}
					case 2:
    				{
    					name = "PFXFILE";
    					break;
    				}
					case 3:
    				{
    					name = "PFXBLOB";
    					break;
    				}
					case 4:
    				{
    					name = "JKSFILE";
    					break;
    				}
					case 5:
    				{
    					name = "JKSBLOB";
    					break;
    				}
					case 6:
    				{
    					name = "PEMKEY_FILE";
    					break;
    				}
					case 7:
    				{
    					name = "PEMKEY_BLOB";
    					break;
    				}
					case 8:
    				{
    					name = "PUBLIC_KEY_FILE";
    					break;
    				}
					case 9:
    				{
    					name = "PUBLIC_KEY_BLOB";
    					break;
    				}
					case 10:
    				{
    					name = "SSHPUBLIC_KEY_BLOB";
    					break;
    				}
					case 11:
    				{
    					name = "P7BFILE";
    					break;
    				}
					case 12:
    				{
    					name = "P7BBLOB";
    					break;
    				}
					case 13:
    				{
    					name = "SSHPUBLIC_KEY_FILE";
    					break;
    				}
					case 14:
    				{
    					name = "PPKFILE";
    					break;
    				}
					case 15:
    				{
    					name = "PPKBLOB";
    					break;
    				}
					case 16:
    				{
    					name = "XMLFILE";
    					break;
    				}
					case 17:
    				{
    					name = "XMLBLOB";
    					break;
    				}
					case 18:
    				{
    					name = "JWKFILE";
    					break;
    				}
					case 19:
    				{
    					name = "JWKBLOB";
    					break;
    				}
					case 20:
    				{
    					name = "SECURITY_KEY";
    					break;
    				}
					case 21:
    				{
    					name = "BCFKSFILE";
    					break;
    				}
					case 22:
    				{
    					name = "BCFKSBLOB";
    					break;
    				}
					case 23:
    				{
    					name = "PKCS11";
    					break;
    				}
					case 99:
    				{
    					name = "AUTO";
    					break;
    				}
					default:
    				{
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		public virtual void SetPublicKeyStoreType(int value)
		{
			try
			{
				storageHost.wR().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Case-insensitive. For example, "jwkblob" calls SetPublicKeyStoreType(19).
		/// </summary>
		public virtual void SetPublicKeyStoreType(string value)
		{
			try
			{
				if (value == null)
				{
    					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
				case "USER":
					this.SetPublicKeyStoreType(0);
					break;
				case "MACHINE":
					this.SetPublicKeyStoreType(1);
					break;
				case "PFXFILE":
					this.SetPublicKeyStoreType(2);
					break;
				case "PFXBLOB":
					this.SetPublicKeyStoreType(3);
					break;
				case "JKSFILE":
					this.SetPublicKeyStoreType(4);
					break;
				case "JKSBLOB":
					this.SetPublicKeyStoreType(5);
					break;
				case "PEMKEY_FILE":
					this.SetPublicKeyStoreType(6);
					break;
				case "PEMKEY_BLOB":
					this.SetPublicKeyStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.SetPublicKeyStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.SetPublicKeyStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.SetPublicKeyStoreType(10);
					break;
				case "P7BFILE":
					this.SetPublicKeyStoreType(11);
					break;
				case "P7BBLOB":
					this.SetPublicKeyStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.SetPublicKeyStoreType(13);
					break;
				case "PPKFILE":
					this.SetPublicKeyStoreType(14);
					break;
				case "PPKBLOB":
					this.SetPublicKeyStoreType(15);
					break;
				case "XMLFILE":
					this.SetPublicKeyStoreType(16);
					break;
				case "XMLBLOB":
					this.SetPublicKeyStoreType(17);
					break;
				case "JWKFILE":
					this.SetPublicKeyStoreType(18);
					break;
				case "JWKBLOB":
					this.SetPublicKeyStoreType(19);
					break;
				case "SECURITY_KEY":
					this.SetPublicKeyStoreType(20);
					break;
				case "BCFKSFILE":
					this.SetPublicKeyStoreType(21);
					break;
				case "BCFKSBLOB":
					this.SetPublicKeyStoreType(22);
					break;
				case "PKCS11":
					this.SetPublicKeyStoreType(23);
					break;
				case "AUTO":
					this.SetPublicKeyStoreType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPublicKeyPath()
		{
			string result = storageHost.wR().dWh();
			return result;
		}

		public virtual void SetPublicKeyPath(string poValue)
		{
			try
			{
				storageHost.wR().U(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPublicKeyPrefix()
		{
			string result = storageHost.wR().dda();
			return result;
		}

		public virtual string GetPublicKeySuffix()
		{
			string result = storageHost.wR().dWo();
			return result;
		}

		public virtual string GetPublicKeyHash()
		{
			string result = storageHost.wR().dWp();
			return result;
		}

		public virtual string GetPublicKeyVersion()
		{
			string result = storageHost.wR().dWv();
			return result;
		}

		public virtual string GetPublicKeyVendor()
		{
			string result = storageHost.wR().dWz();
			return result;
		}

		public virtual void SetPublicKeyVendor(string poValue)
		{
			try
			{
				storageHost.wR().b(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetPublicKeyIterations()
		{
			int result = storageHost.wR().dim();
			return result;
		}

		public virtual void SetPublicKeyIterations(int value)
		{
			try
			{
				storageHost.wR().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetPublicKeyLabel()
		{
			string result = storageHost.wR().did();
			return result;
		}

		/// <summary>
		/// The getter reads wK() while the setter writes through Oi. It starts at 0 because of the
		/// constructor's Oi(0).
		/// </summary>
		public virtual int GetCertificateSource()
		{
			int result = storageHost.wK();
			return result;
		}

		/// <summary>
		/// Only 0 to 2 are named. For example, 1 gives "PLATFORM". Any other stored code ends in
		/// ClientException.
		/// </summary>
		public virtual string GetCertificateSourceName()
		{
			int value;
			string name;
			try
			{
				value = this.GetCertificateSource();
				switch (value)
				{
					case 0:
    				{
    					name = "AUTOMATIC";
    					break;
    				}
					case 1:
    				{
    					name = "PLATFORM";
    					break;
    				}
					case 2:
    				{
    					name = "INTERNAL";
    					break;
    				}
					default:
    				{
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		public virtual void SetCertificateSource(int value)
		{
			try
			{
				storageHost.Oi(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Case-insensitive. For example, "internal" calls SetCertificateSource(2). Null or other
		/// text gives ClientException.
		/// </summary>
		public virtual void SetCertificateSource(string value)
		{
			try
			{
				if (value == null)
				{
    				throw new EdiException("The Enum string value can't be null.");
				}
                switch (value.ToUpper())
                 {
                     case "AUTOMATIC":
                         this.SetCertificateSource(0);
                         break;
                     case "PLATFORM":
                         this.SetCertificateSource(1);
                         break;
                     case "INTERNAL":
                         this.SetCertificateSource(2);
                         break;
                     default:
                         throw new EdiException("The Enum string value '" + value + "' is invalid.");
                 }
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when wx() returns null. The CertificateKey accessors below follow the same pattern
		/// on wx() and throw NullReferenceException when it is null.
		/// </summary>
		public virtual bool IsCertificateKeyMissing()
		{
			try
			{
				return storageHost.wx() == null;
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateKeyFingerprint()
		{
			string result = storageHost.wx().dWW();
			return result;
		}

		public virtual byte[] GetCertificateKeyData()
		{
			byte[] result = storageHost.wx().ddu();
			return result;
		}

		/// <summary>
		/// Clones the input, and null passes through as null.
		/// </summary>
		public virtual void SetCertificateKeyData(byte[] data)
		{
			try
			{
				storageHost.wx().K(data == null ? null : (byte[]) data.Clone());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetCertificateKeyData(byte[] data, int offset, int length)
		{
			try
			{
				storageHost.wx().K(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetCertificateKeyData(string data)
		{
			try
			{
				storageHost.wx().K(ByteConverter.sQ(data));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateKeyComment()
		{
			string result = storageHost.wx().dWi();
			return result;
		}

		public virtual string GetCertificateKeyAlias()
		{
			string result = storageHost.wx().dWm();
			return result;
		}

		public virtual void SetCertificateKeyAlias(string poValue)
		{
			try
			{
				storageHost.wx().y(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateKeyPassphrase()
		{
			string result = storageHost.wx().dih();
			return result;
		}

		public virtual string GetCertificateKeyFile()
		{
			string result = storageHost.wx().dik();
			return result;
		}

		public virtual string GetCertificateKeyUrl()
		{
			string result = storageHost.wx().diR();
			return result;
		}

		public virtual string GetCertificateKeyHeader()
		{
			string result = storageHost.wx().dWR();
			return result;
		}

		public virtual string GetCertificateKeyFooter()
		{
			string result = storageHost.wx().dWB();
			return result;
		}

		public virtual bool IsCertificateKeyEncrypted()
		{
			bool result = storageHost.wx().dWS();
			return result;
		}

		public virtual string GetCertificateKeyAlgorithm()
		{
			string result = storageHost.wx().dWl();
			return result;
		}

		public virtual string GetCertificateKeyCurve()
		{
			string result = storageHost.wx().dWN();
			return result;
		}

		public virtual string GetCertificateKeyName()
		{
			string result = storageHost.wx().dWx();
			return result;
		}

		public virtual void SetCertificateKeyFile(string poValue)
		{
			try
			{
				storageHost.wx().j(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetCertificateKeyLength()
		{
			int result = storageHost.wx().dWY();
			return result;
		}

		public virtual string GetCertificateKeyIssuer()
		{
			string result = storageHost.wx().dWa();
			return result;
		}

		public virtual string GetCertificateKeySubject()
		{
			string result = storageHost.wx().dWF();
			return result;
		}

		public virtual byte[] GetCertificateKeyBytes()
		{
			byte[] result = storageHost.wx().ddS();
			return result;
		}

		public virtual void SetCertificateKeyBytes(byte[] data)
		{
			try
			{
				storageHost.wx().H(data == null ? null : (byte[]) data.Clone());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetCertificateKeyBytes(byte[] data, int offset, int length)
		{
			try
			{
				storageHost.wx().H(ByteConverter.BQ(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetCertificateKeyBytes(string data)
		{
			try
			{
				storageHost.wx().H(ByteConverter.sQ(data));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateKeyPem()
		{
			string result = storageHost.wx().ddB();
			return result;
		}

		public virtual void SetCertificateKeyPem(string poValue)
		{
			try
			{
				storageHost.wx().X(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetCertificateKeyStoreType()
		{
			int result = storageHost.wx().ddN();
			return result;
		}

		/// <summary>
		/// The third copy of the store-type table. 0 to 23 and 99 are the only codes that get a
		/// name.
		/// </summary>
		public virtual string GetCertificateKeyStoreTypeName()
		{
			int value;
			string name;
			try
			{
				value = this.GetCertificateKeyStoreType();
				switch (value)
				{
					case 0:
    				{
    					name = "USER";
    					break;
    				}
					case 1:
    				{
    					name = "MACHINE";
    					break;
    				}
					case 2:
    				{
    					name = "PFXFILE";
    					break;
    				}
					case 3:
    				{
    					name = "PFXBLOB";
    					break;
    				}
					case 4:
    				{
    					name = "JKSFILE";
    					break;
    				}
					case 5:
    				{
    					name = "JKSBLOB";
    					break;
    				}
					case 6:
    				{
    					name = "PEMKEY_FILE";
    					break;
    				}
					case 7:
    				{
    					name = "PEMKEY_BLOB";
    					break;
    				}
					case 8:
    				{
    					name = "PUBLIC_KEY_FILE";
    					break;
    				}
					case 9:
    				{
    					name = "PUBLIC_KEY_BLOB";
    					break;
    				}
					case 10:
    				{
    					name = "SSHPUBLIC_KEY_BLOB";
    					break;
    				}
					case 11:
    				{
    					name = "P7BFILE";
    					break;
    				}
					case 12:
    				{
    					name = "P7BBLOB";
    					break;
    				}
					case 13:
    				{
    					name = "SSHPUBLIC_KEY_FILE";
    					break;
    				}
					case 14:
    				{
    					name = "PPKFILE";
    					break;
    				}
					case 15:
    				{
    					name = "PPKBLOB";
    					break;
    				}
					case 16:
    				{
    					name = "XMLFILE";
    					break;
    				}
					case 17:
    				{
    					name = "XMLBLOB";
    					break;
    				}
					case 18:
    				{
    					name = "JWKFILE";
    					break;
    				}
					case 19:
    				{
    					name = "JWKBLOB";
    					break;
    				}
					case 20:
    				{
    					name = "SECURITY_KEY";
    					break;
    				}
					case 21:
    				{
    					name = "BCFKSFILE";
    					break;
    				}
					case 22:
    				{
    					name = "BCFKSBLOB";
    					break;
    				}
					case 23:
    				{
    					name = "PKCS11";
    					break;
    				}
					case 99:
    				{
    					name = "AUTO";
    					break;
    				}
					default:
    				{
    					throw new EdiException("The Enum value '" + value + "' is invalid.");
    				}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}

			return name;
		}

		public virtual void SetCertificateKeyStoreType(int value)
		{
			try
			{
				storageHost.wx().n(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Case-insensitive. For example, "pkcs11" calls SetCertificateKeyStoreType(23).
		/// </summary>
		public virtual void SetCertificateKeyStoreType(string value)
		{
			try
			{
				if (value == null)
				{
    					throw new EdiException("The Enum string value can't be null.");
				}
				switch (value.ToUpper())
				{
				case "USER":
					this.SetCertificateKeyStoreType(0);
					break;
				case "MACHINE":
					this.SetCertificateKeyStoreType(1);
					break;
				case "PFXFILE":
					this.SetCertificateKeyStoreType(2);
					break;
				case "PFXBLOB":
					this.SetCertificateKeyStoreType(3);
					break;
				case "JKSFILE":
					this.SetCertificateKeyStoreType(4);
					break;
				case "JKSBLOB":
					this.SetCertificateKeyStoreType(5);
					break;
				case "PEMKEY_FILE":
					this.SetCertificateKeyStoreType(6);
					break;
				case "PEMKEY_BLOB":
					this.SetCertificateKeyStoreType(7);
					break;
				case "PUBLIC_KEY_FILE":
					this.SetCertificateKeyStoreType(8);
					break;
				case "PUBLIC_KEY_BLOB":
					this.SetCertificateKeyStoreType(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					this.SetCertificateKeyStoreType(10);
					break;
				case "P7BFILE":
					this.SetCertificateKeyStoreType(11);
					break;
				case "P7BBLOB":
					this.SetCertificateKeyStoreType(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					this.SetCertificateKeyStoreType(13);
					break;
				case "PPKFILE":
					this.SetCertificateKeyStoreType(14);
					break;
				case "PPKBLOB":
					this.SetCertificateKeyStoreType(15);
					break;
				case "XMLFILE":
					this.SetCertificateKeyStoreType(16);
					break;
				case "XMLBLOB":
					this.SetCertificateKeyStoreType(17);
					break;
				case "JWKFILE":
					this.SetCertificateKeyStoreType(18);
					break;
				case "JWKBLOB":
					this.SetCertificateKeyStoreType(19);
					break;
				case "SECURITY_KEY":
					this.SetCertificateKeyStoreType(20);
					break;
				case "BCFKSFILE":
					this.SetCertificateKeyStoreType(21);
					break;
				case "BCFKSBLOB":
					this.SetCertificateKeyStoreType(22);
					break;
				case "PKCS11":
					this.SetCertificateKeyStoreType(23);
					break;
				case "AUTO":
					this.SetCertificateKeyStoreType(99);
					break;
				default:
					throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateKeyPath()
		{
			string result = storageHost.wx().dWh();
			return result;
		}

		public virtual void SetCertificateKeyPath(string poValue)
		{
			try
			{
				storageHost.wx().U(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateKeyPrefix()
		{
			string result = storageHost.wx().dda();
			return result;
		}

		public virtual string GetCertificateKeySuffix()
		{
			string result = storageHost.wx().dWo();
			return result;
		}

		public virtual string GetCertificateKeyHash()
		{
			string result = storageHost.wx().dWp();
			return result;
		}

		public virtual string GetCertificateKeyVersion()
		{
			string result = storageHost.wx().dWv();
			return result;
		}

		public virtual string GetCertificateKeyVendor()
		{
			string result = storageHost.wx().dWz();
			return result;
		}

		public virtual void SetCertificateKeyVendor(string poValue)
		{
			try
			{
				storageHost.wx().b(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetCertificateKeyIterations()
		{
			int result = storageHost.wx().dim();
			return result;
		}

		public virtual void SetCertificateKeyIterations(int value)
		{
			try
			{
				storageHost.wx().nV(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual string GetCertificateKeyLabel()
		{
			string result = storageHost.wx().did();
			return result;
		}

		/// <summary>
		/// Returns a long without range checks. The matching setter writes through OY.
		/// </summary>
		public virtual long GetTransferLimit()
		{
			long result = storageHost.P();
			return result;
		}

		public virtual void SetTransferLimit(long poValue)
		{
			try
			{
				storageHost.OY(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual int GetRetryCount()
		{
			int result = storageHost.pd();
			return result;
		}

		/// <summary>
		/// Overrides the 60 set in the constructor. The value is not checked here, so zero or
		/// negative values reach the host unchanged.
		/// </summary>
		public virtual void SetRetryCount(int poValue)
		{
			try
			{
				storageHost.ddE(poValue);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns whatever ddB(path) produces. A null path is passed on as is, and only
		/// EdiException is converted to ClientException.
		/// </summary>
		public virtual string ResolvePath(string path)
		{
			try
			{
				return storageHost.ddB(path);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// SetFilter, SetFileNameTemplate, SetPrefix and SetSuffix each hand their string to a
		/// separate host member without checking it.
		/// </summary>
		public virtual void SetFilter(string filter)
		{
			try
			{
				storageHost.OW(filter);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Flush, Abort, Pause, Close and Finish are parameterless host calls with the same
		/// EdiException-to-ClientException conversion.
		/// </summary>
		public virtual void Flush()
		{
			try
			{
				storageHost.wt();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void Abort()
		{
			try
			{
				storageHost.pi();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void Pause()
		{
			try
			{
				storageHost.wd();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetFileNameTemplate(string template)
		{
			try
			{
				storageHost.OE(template);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetPrefix(string prefix)
		{
			try
			{
				storageHost.Om(prefix);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void SetSuffix(string suffix)
		{
			try
			{
				storageHost.Ol(suffix);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Unlike Dispose, this keeps storageHost, so the instance can still be used afterwards and
		/// must still be disposed.
		/// </summary>
		public virtual void Close()
		{
			try
			{
				storageHost.wV();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// The cast to NativeStream throws InvalidCastException for any other stream type, and that
		/// exception is not converted. A null stream casts to null without error and reaches the
		/// host as null.
		/// </summary>
		public virtual void UploadStream(System.IO.Stream stream)
		{
			try
			{
				storageHost.OR((NativeStream) stream);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Has the same NativeStream cast requirement as UploadStream.
		/// </summary>
		public virtual void DownloadStream(System.IO.Stream stream)
		{
			try
			{
				storageHost.Ob((NativeStream) stream);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		public virtual void Finish()
		{
			try
			{
				storageHost.wm();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// None of the Raise* methods has a try/catch, so an exception thrown by the sink
		/// propagates to whoever raised the event.
		/// </summary>
		public virtual void RaiseFileTransferred(string fileName, bool completed, long bytes, string text)
		{
			if (eventSink != null)
			{
				eventSink.f(fileName, completed, bytes, text);
			}
		}

		public virtual void RaiseStatusChanged(int code)
		{
			if (eventSink != null)
			{
				eventSink.n(code);
			}
		}

		public virtual void RaiseMessage(int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.A(code, message);
			}
		}

		public virtual void RaiseCommand(int code, string command, string reply)
		{
			if (eventSink != null)
			{
				eventSink.V(code, command, reply);
			}
		}

		/// <summary>
		/// done, total and percent are forwarded exactly as received. Nothing here computes or
		/// checks percent against done and total.
		/// </summary>
		public virtual void RaiseTransferProgress(int direction, long done, long total, int percent)
		{
			if (eventSink != null)
			{
				eventSink.b(direction, done, total, percent);
			}
		}

		/// <summary>
		/// raw and flags are forwarded without copying, so the sink sees the very arrays the caller
		/// passed.
		/// </summary>
		public virtual void RaiseFileListed(byte[] raw, string name, string path, string info, bool[] flags)
		{
			if (eventSink != null)
			{
				eventSink.C(raw, name, path, info, flags);
			}
		}

		public virtual void RaiseDirectoryChanged(string path)
		{
			if (eventSink != null)
			{
				eventSink.Y(path);
			}
		}

		public virtual void RaiseSecurityEvent(int code)
		{
			if (eventSink != null)
			{
				eventSink.o(code);
			}
		}

		/// <summary>
		/// data, position and length reach the sink unchanged, and nothing here checks that length
		/// matches data.Length.
		/// </summary>
		public virtual void RaiseDataBlock(int direction, long position, int length, byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.p(direction, position, length, data);
			}
		}
	}
}
