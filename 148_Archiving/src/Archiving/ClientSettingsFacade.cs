/*
 * Wraps a GoogleStorageBase client, held in n, behind named get and set methods and operations,
 * and forwards reported events to an optional SettingsSink. The constructor builds the client with
 * this object and an owner, then applies starting values through the same client calls the public
 * setters use. Setters and operations catch EdiException and rethrow it as ClientException, while
 * the simple getters have no try block and let exceptions pass as they are. Enum-like settings
 * come as an int setter, a string setter that maps a case-insensitive name onto that int, an int
 * getter, and a string getter that maps the int back. Dispose disposes the client and sets n to
 * null.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Resources;
using System.ComponentModel;
using System.Threading;

namespace Archiving {
	/// <summary>
	/// Exposes the settings and operations of a storage client and passes its events to a settings sink.
	/// </summary>
	internal class ClientSettingsFacade : IAzureSink, IProgressSink, IBlobRequestTarget, ISecureClient, System.IDisposable {
		
		/// <summary>
		/// Target of the Report methods. It may be null, in which case every Report method drops
		/// its event. It is assigned only in the constructor.
		/// </summary>
		private SettingsSink driver;

		/// <summary>
		/// Initializes a new ClientSettingsFacade object.
		/// </summary>
		public ClientSettingsFacade()
			: this((SettingsSink) null) {
		}
		
		/// <summary>
		/// Initializes a new ClientSettingsFacade object with the specified sink.
		/// </summary>
		/// <param name="driver">The sink that receives the events.</param>
		public ClientSettingsFacade(SettingsSink driver)
			: this(driver, null) {
		}
		
		/// <summary>
		/// Initializes a new ClientSettingsFacade object with the specified sink and event owner.
		/// </summary>
		/// <param name="driver">The sink that receives the events.</param>
		/// <param name="statechange">The owner passed to the client; this object when null.</param>
		public ClientSettingsFacade(SettingsSink driver, Object statechange) {
			// Starts n at null so that if the GoogleStorageBase constructor throws an
			// EdiException, which the catch below swallows, n is left null.
			n = null;

			this.driver = driver;
			// An EdiException at any step ends this block silently: the starting values after the
			// failing call are not applied and the caller gets a constructed object with no
			// exception.
			try {
				// The client receives this object, which implements the sink and target
				// interfaces, as its first argument, and as its second argument statechange, or
				// this object again when statechange is null.
				n = new GoogleStorageBase(this, statechange != null ? statechange : this);
				// n(0) is the call SetAccessControl(int) makes, so access control starts at 0,
				// which the string mapping in GetAccessControl names PRIVATE.
				n.n(0);
				// SetBasePath is the call SetIdentifier makes, so GetIdentifier returns an empty
				// string until a caller sets one.
				n.SetBasePath("");
				// U is the call SetEndpoint makes; the endpoint starts empty.
				n.U("");
				// j(int) is the call SetEncryptionAlgorithm(int) makes; 0 is the value
				// GetEncryptionAlgorithm names AES.
				n.j(0);
				// Ou is SetRedirectPolicy's call, and 0 is NEVER in its mapping. The
				// BlobClientCore cast on the next statement reaches the w(String) that SetLogFile
				// uses, so the log file starts empty.
				n.Ou(0);
				((BlobClientCore) n).w("");
				// V(bool) is SetChunked's call, so chunking starts off.
				n.V(false);
				// ni is SetLocation's call; the location starts empty.
				n.ni("");
				// nH is SetCookieDomain's call, so GetCookieDomain returns "us" until changed.
				n.nH("us");
				// su is SetHashMode's call; 0 is the value GetHashMode names AUTOMATIC.
				n.su(0);
				// ddE is SetTimeout's call, so GetTimeout starts at 60; the unit is whatever the
				// client uses.
				n.ddE(60);
			} catch (EdiException) {
			}
		}

		/// <summary>
		/// Disposes the client only while n is set, and clearing n makes a second Dispose do
		/// nothing. Other members dereference n without a null check, so call none of them after
		/// Dispose.
		/// </summary>
		public void Dispose() {
			if (n != null) {
				n.Dispose();
				n = null;
			}
		}


		/// <summary>
		/// Reads the stored int straight from the client. As with the other simple getters there is
		/// no try block, so an EdiException from the client reaches the caller unwrapped, not as
		/// ClientException.
		/// </summary>
		public virtual int GetAccessControlValue() {
			int ret = n.w();
			return ret;
		}

		/// <summary>
		/// Turns the int from GetAccessControlValue into a name: 0 PRIVATE, 1 PUBLIC_READ, up to 6
		/// NONE. For example 4 gives BUCKET_OWNER_READ, while 7 hits the default case and ends as a
		/// ClientException with the message "The Enum value '7' is invalid.".
		/// </summary>
		public virtual String GetAccessControl() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetAccessControlValue();
				switch (__intValue) {
					case 0:
						ret = "PRIVATE";
						break;
					case 1:
						ret = "PUBLIC_READ";
						break;
					case 2:
						ret = "PUBLIC_READ_WRITE";
						break;
					case 3:
						ret = "AUTHENTICATED_READ";
						break;
					case 4:
						ret = "BUCKET_OWNER_READ";
						break;
					case 5:
						ret = "BUCKET_OWNER_FULL_CONTROL";
						break;
					case 6:
						ret = "NONE";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				// Both the default case's EdiException and any EdiException from the value getter
				// leave this method as ClientException wrapping the original.
				throw new ClientException(__ex);
			}
			return ret;
		}

		/// <summary>
		/// The int goes to the client unchecked; no range test happens here, so what
		/// GetAccessControl can later map depends on what the client stores.
		/// </summary>
		public virtual void SetAccessControl(int inAccessControl) {
			try {
				n.n(inAccessControl);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Accepts the names GetAccessControl produces, in any letter case. Null is rejected with
		/// an EdiException that is wrapped as ClientException, and so is any unknown name. A match
		/// calls the int overload, which wraps client failures itself.
		/// </summary>
		public virtual void SetAccessControl(String inAccessControl) {
			try {
				bool __found = inAccessControl != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				// ToUpper follows the current culture, so matching of a name such as "private"
				// depends on how that culture upper-cases i; "public_read" becomes "PUBLIC_READ"
				// and selects 1.
				switch (inAccessControl.ToUpper()) {
					case "PRIVATE":
						this.SetAccessControl(0);
						break;
					case "PUBLIC_READ":
						this.SetAccessControl(1);
						break;
					case "PUBLIC_READ_WRITE":
						this.SetAccessControl(2);
						break;
					case "AUTHENTICATED_READ":
						this.SetAccessControl(3);
						break;
					case "BUCKET_OWNER_READ":
						this.SetAccessControl(4);
						break;
					case "BUCKET_OWNER_FULL_CONTROL":
						this.SetAccessControl(5);
						break;
					case "NONE":
						this.SetAccessControl(6);
						break;
					default:
						throw new EdiException("The Enum string value '" + inAccessControl + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Reads the client's base path, the value SetIdentifier writes through SetBasePath and the
		/// constructor starts as an empty string.
		/// </summary>
		public virtual String GetIdentifier() {
			String ret = n.GetBasePath();
			return ret;
		}

		/// <summary>
		/// Writes the base path that GetIdentifier reads back; a client EdiException becomes
		/// ClientException.
		/// </summary>
		public virtual void SetIdentifier(String inIdentifier) {
			try {
				n.SetBasePath(inIdentifier);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// The uncast s() here returns a string; GetRetryCount casts n to ChannelCore to reach a
		/// different s() that returns int.
		/// </summary>
		public virtual String GetEndpoint() {
			String ret = n.s();
			return ret;
		}

		public virtual void SetEndpoint(String inEndpoint) {
			try {
				n.U(inEndpoint);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// The four header getters each index the collection n.H() returns and cast the entry to
		/// ChannelFields; this one returns the entry's CategoryDomain. An index outside the
		/// collection or an entry of another type throws unwrapped, since there is no try block.
		/// </summary>
		public virtual String GetHeaderName(int index) {
			String ret = ((ChannelFields) n.H()[index]).CategoryDomain();
			return ret;
		}

		/// <summary>
		/// Same lookup as GetHeaderName, returning the entry's Category instead.
		/// </summary>
		public virtual String GetHeaderValue(int index) {
			String ret = ((ChannelFields) n.H()[index]).Category();
			return ret;
		}

		/// <summary>
		/// Same lookup, returning the entry's Description.
		/// </summary>
		public virtual String GetHeaderType(int index) {
			String ret = ((ChannelFields) n.H()[index]).Description();
			return ret;
		}

		public virtual String GetHeaderOptions(int index) {
			String ret = ((ChannelFields) n.H()[index]).Copyright();
			return ret;
		}


		/// <summary>
		/// Reads through the parameterless b(), while SetMetadata writes through t(String);
		/// b(String) is a separate overload used by SetCacheControl.
		/// </summary>
		public virtual String GetMetadata() {
			String ret = n.b();
			return ret;
		}

		public virtual void SetMetadata(String inMetadata) {
			try {
				n.t(inMetadata);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Content type is read through V() and written through O(String); V(bool) and the
		/// three-string V are different overloads used by SetChunked and UploadFile.
		/// </summary>
		public virtual String GetContentType() {
			String ret = n.V();
			return ret;
		}

		public virtual void SetContentType(String inContentType) {
			try {
				n.O(inContentType);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// The ChannelCore cast selects its parameterless s(), which returns int; without it s()
		/// resolves to the string member GetEndpoint reads. No setter for this value exists in this
		/// class.
		/// </summary>
		public virtual int GetRetryCount() {
			int ret = ((ChannelCore) n).s();
			return ret;
		}


		/// <summary>
		/// Reads through BlobClientCore's zd(), while SetEncryptionAlgorithm writes through the
		/// uncast j(int) that the constructor also uses with 0.
		/// </summary>
		public virtual int GetEncryptionValue() {
			int ret = ((BlobClientCore) n).zd();
			return ret;
		}

		/// <summary>
		/// Maps 0 to 12 onto AES, BLOWFISH, CAST, DES, IDEA, RC2, RC4, TEA, TRIPLE_DES, TWOFISH,
		/// RIJNDAEL, CHA_CHA and XSALSA_20 in that order. For example 8 gives TRIPLE_DES; 13 or a
		/// negative value ends as ClientException.
		/// </summary>
		public virtual String GetEncryptionAlgorithm() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetEncryptionValue();
				switch (__intValue) {
					case 0:
						ret = "AES";
						break;
					case 1:
						ret = "BLOWFISH";
						break;
					case 2:
						ret = "CAST";
						break;
					case 3:
						ret = "DES";
						break;
					case 4:
						ret = "IDEA";
						break;
					case 5:
						ret = "RC2";
						break;
					case 6:
						ret = "RC4";
						break;
					case 7:
						ret = "TEA";
						break;
					case 8:
						ret = "TRIPLE_DES";
						break;
					case 9:
						ret = "TWOFISH";
						break;
					case 10:
						ret = "RIJNDAEL";
						break;
					case 11:
						ret = "CHA_CHA";
						break;
					case 12:
						ret = "XSALSA_20";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		/// <summary>
		/// Calls j with an int; the j(String) overload with the same name is the one SetSignature
		/// uses, so the argument type decides which client member runs.
		/// </summary>
		public virtual void SetEncryptionAlgorithm(int inEncryptionAlgorithm) {
			try {
				n.j(inEncryptionAlgorithm);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reverse of the GetEncryptionAlgorithm table after culture-aware upper-casing, so
		/// "rijndael" selects 10 and "Cha_Cha" selects 11. Null or an unknown name ends as
		/// ClientException.
		/// </summary>
		public virtual void SetEncryptionAlgorithm(String inEncryptionAlgorithm) {
			try {
				bool __found = inEncryptionAlgorithm != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inEncryptionAlgorithm.ToUpper()) {
					case "AES":
						this.SetEncryptionAlgorithm(0);
						break;
					case "BLOWFISH":
						this.SetEncryptionAlgorithm(1);
						break;
					case "CAST":
						this.SetEncryptionAlgorithm(2);
						break;
					case "DES":
						this.SetEncryptionAlgorithm(3);
						break;
					case "IDEA":
						this.SetEncryptionAlgorithm(4);
						break;
					case "RC2":
						this.SetEncryptionAlgorithm(5);
						break;
					case "RC4":
						this.SetEncryptionAlgorithm(6);
						break;
					case "TEA":
						this.SetEncryptionAlgorithm(7);
						break;
					case "TRIPLE_DES":
						this.SetEncryptionAlgorithm(8);
						break;
					case "TWOFISH":
						this.SetEncryptionAlgorithm(9);
						break;
					case "RIJNDAEL":
						this.SetEncryptionAlgorithm(10);
						break;
					case "CHA_CHA":
						this.SetEncryptionAlgorithm(11);
						break;
					case "XSALSA_20":
						this.SetEncryptionAlgorithm(12);
						break;
					default:
						throw new EdiException("The Enum string value '" + inEncryptionAlgorithm + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read and write go through different paths: the read casts to BlobClientCore and calls
		/// zg(), the write calls c(String) on n directly.
		/// </summary>
		public virtual String GetEncryptionKey() {
			String ret = ((BlobClientCore) n).zg();
			return ret;
		}

		public virtual void SetEncryptionKey(String inEncryptionKey) {
			try {
				n.c(inEncryptionKey);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Builds a new ResetRequest on each call and hands it to the client's wR; EdiException
		/// from that call becomes ClientException.
		/// </summary>
		public virtual void ResetPermissions() {
			try {
				n.wR(new ResetRequest());
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Reports whether ChannelCore's Uy() returns null. Every other proxy member dereferences
		/// Uy() directly, so when this returns true those members throw NullReferenceException
		/// rather than ClientException.
		/// </summary>
		public virtual bool IsProxyUnset() {
			try {
				return ((ChannelCore) n).Uy() == null;
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Like all proxy members, fetches the proxy object from the client again on each call
		/// instead of keeping a reference here.
		/// </summary>
		public virtual bool GetProxyEnabled() {
			bool ret = ((ChannelCore) n).Uy().M();
			return ret;
		}

		/// <summary>
		/// Sets the flag on the object Uy() returns; only EdiException is wrapped, so a null proxy
		/// object surfaces as NullReferenceException.
		/// </summary>
		public virtual void SetProxyEnabled(bool inProxyEnabled) {
			try {
				((ChannelCore) n).Uy().D(inProxyEnabled);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// K() with no argument reads the type; the K(int) overload on the same object is what
		/// SetProxyType writes.
		/// </summary>
		public virtual int GetProxyTypeValue() {
			int ret = ((ChannelCore) n).Uy().K();
			return ret;
		}

		/// <summary>
		/// The values are not contiguous: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5, then 10 SOCKS4A.
		/// Values 4 to 9, or anything above 10, end as ClientException.
		/// </summary>
		public virtual String GetProxyType() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetProxyTypeValue();
				switch (__intValue) {
					case 0:
						ret = "NONE";
						break;
					case 1:
						ret = "TUNNEL";
						break;
					case 2:
						ret = "SOCKS4";
						break;
					case 3:
						ret = "SOCKS5";
						break;
					case 10:
						ret = "SOCKS4A";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetProxyType(int inProxyType) {
			try {
				((ChannelCore) n).Uy().K(inProxyType);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reverse of the GetProxyType table; "socks4a" selects 10, not 4, matching the gap in the
		/// getter.
		/// </summary>
		public virtual void SetProxyType(String inProxyType) {
			try {
				bool __found = inProxyType != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inProxyType.ToUpper()) {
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
						throw new EdiException("The Enum string value '" + inProxyType + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Host, user, port and password each go through a getter and setter on the object Uy()
		/// returns; the getters have no try block and the setters wrap only EdiException.
		/// </summary>
		public virtual String GetProxyHost() {
			String ret = ((ChannelCore) n).Uy().f();
			return ret;
		}

		public virtual void SetProxyHost(String inProxyHost) {
			try {
				((ChannelCore) n).Uy().n(inProxyHost);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetProxyUser() {
			String ret = ((ChannelCore) n).Uy().L();
			return ret;
		}

		public virtual void SetProxyUser(String inProxyUser) {
			try {
				((ChannelCore) n).Uy().G(inProxyUser);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual int GetProxyPort() {
			int ret = ((ChannelCore) n).Uy().t();
			return ret;
		}

		/// <summary>
		/// The port is passed on as given; no range check happens in this class.
		/// </summary>
		public virtual void SetProxyPort(int inProxyPort) {
			try {
				((ChannelCore) n).Uy().c(inProxyPort);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetProxyPassword() {
			String ret = ((ChannelCore) n).Uy().b();
			return ret;
		}

		public virtual void SetProxyPassword(String inProxyPassword) {
			try {
				((ChannelCore) n).Uy().I(inProxyPassword);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Reads the policy through Rn(); SetRedirectPolicy writes through Ou, which the
		/// constructor calls with 0.
		/// </summary>
		public virtual int GetRedirectPolicyValue() {
			int ret = n.Rn();
			return ret;
		}

		/// <summary>
		/// Maps 0 NEVER, 1 ALWAYS, 2 SAME_SCHEME; any other value, such as 3, ends as
		/// ClientException.
		/// </summary>
		public virtual String GetRedirectPolicy() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetRedirectPolicyValue();
				switch (__intValue) {
					case 0:
						ret = "NEVER";
						break;
					case 1:
						ret = "ALWAYS";
						break;
					case 2:
						ret = "SAME_SCHEME";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetRedirectPolicy(int inRedirectPolicy) {
			try {
				n.Ou(inRedirectPolicy);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reverse of GetRedirectPolicy after upper-casing: "same_scheme" selects 2. Null or an
		/// unknown name ends as ClientException.
		/// </summary>
		public virtual void SetRedirectPolicy(String inRedirectPolicy) {
			try {
				bool __found = inRedirectPolicy != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inRedirectPolicy.ToUpper()) {
					case "NEVER":
						this.SetRedirectPolicy(0);
						break;
					case "ALWAYS":
						this.SetRedirectPolicy(1);
						break;
					case "SAME_SCHEME":
						this.SetRedirectPolicy(2);
						break;
					default:
						throw new EdiException("The Enum string value '" + inRedirectPolicy + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Reads the flag through bT(); this class offers no setter for it.
		/// </summary>
		public virtual bool IsVerbose() {
			bool ret = n.bT();
			return ret;
		}


		/// <summary>
		/// Read through BlobClientCore's zk(); the write goes through BlobClientCore's w(String),
		/// the call the constructor uses to start the value empty.
		/// </summary>
		public virtual String GetLogFile() {
			String ret = ((BlobClientCore) n).zk();
			return ret;
		}

		/// <summary>
		/// The BlobClientCore cast selects w(String); the parameterless w() on n is the access
		/// control getter, a different member.
		/// </summary>
		public virtual void SetLogFile(String inLogFile) {
			try {
				((BlobClientCore) n).w(inLogFile);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pY() and written through ddv(String).
		/// </summary>
		public virtual String GetLogPrefix() {
			String ret = n.pY();
			return ret;
		}

		public virtual void SetLogPrefix(String inLogPrefix) {
			try {
				n.ddv(inLogPrefix);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Indexes the collection n.y() returns and casts the entry to MetadataEntry. The
		/// parameterless y() is distinct from the y(byte[]) that the payload setters call.
		/// </summary>
		public virtual String GetParameterName(int index) {
			String ret = ((MetadataEntry) n.y()[index]).Name();
			return ret;
		}

		/// <summary>
		/// Changes the entry already at index in place; it does not add entries, so the index must
		/// already exist, and an out-of-range index throws unwrapped because only EdiException is
		/// caught.
		/// </summary>
		public virtual void SetParameterName(int index, String inParameterName) {
			try {
				((MetadataEntry) n.y()[index]).SetName(inParameterName);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetParameterValue(int index) {
			String ret = ((MetadataEntry) n.y()[index]).Value();
			return ret;
		}

		/// <summary>
		/// Writes the value of the existing entry at index, with the same indexing rules as
		/// SetParameterName.
		/// </summary>
		public virtual void SetParameterValue(int index, String inParameterValue) {
			try {
				((MetadataEntry) n.y()[index]).SetValue(inParameterValue);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Reports whether GetCredentials() returns null. The credential members below call methods
		/// on its result directly, so when this is true they throw NullReferenceException.
		/// </summary>
		public virtual bool IsCredentialsUnset() {
			try {
				return n.GetCredentials() == null;
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Each credential getter and setter calls GetCredentials() afresh and uses one member of
		/// the returned object; getters are unwrapped, setters wrap EdiException.
		/// </summary>
		public virtual String GetUserName() {
			String ret = n.GetCredentials().j();
			return ret;
		}

		public virtual void SetUserName(String inUserName) {
			try {
				n.GetCredentials().V(inUserName);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetPassword() {
			String ret = n.GetCredentials().O();
			return ret;
		}

		public virtual void SetPassword(String inPassword) {
			try {
				n.GetCredentials().U(inPassword);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetAuthToken() {
			String ret = n.GetCredentials().I();
			return ret;
		}

		public virtual void SetAuthToken(String inAuthToken) {
			try {
				n.GetCredentials().r(inAuthToken);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetRealm() {
			String ret = n.GetCredentials().c();
			return ret;
		}

		public virtual void SetRealm(String inRealm) {
			try {
				n.GetCredentials().G(inRealm);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reads the auth type through w() on the credentials object; SetAuthType writes through
		/// y(int) on the same object.
		/// </summary>
		public virtual int GetAuthTypeValue() {
			int ret = n.GetCredentials().w();
			return ret;
		}

		/// <summary>
		/// Maps 0 APPLICATION and 1 WEB; any other value ends as ClientException.
		/// </summary>
		public virtual String GetAuthType() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetAuthTypeValue();
				switch (__intValue) {
					case 0:
						ret = "APPLICATION";
						break;
					case 1:
						ret = "WEB";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetAuthType(int inAuthType) {
			try {
				n.GetCredentials().y(inAuthType);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Accepts "application" or "web" in any case, selecting 0 or 1; anything else, including
		/// null, ends as ClientException.
		/// </summary>
		public virtual void SetAuthType(String inAuthType) {
			try {
				bool __found = inAuthType != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inAuthType.ToUpper()) {
					case "APPLICATION":
						this.SetAuthType(0);
						break;
					case "WEB":
						this.SetAuthType(1);
						break;
					default:
						throw new EdiException("The Enum string value '" + inAuthType + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The token URL is read through r() and written through b(String), while r(String) writes
		/// the auth token; the same short names mean different fields depending on the argument.
		/// </summary>
		public virtual String GetTokenUrl() {
			String ret = n.GetCredentials().r();
			return ret;
		}

		public virtual void SetTokenUrl(String inTokenUrl) {
			try {
				n.GetCredentials().b(inTokenUrl);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reads through G() on the credentials object; G(String) on that object is SetRealm's
		/// call.
		/// </summary>
		public virtual int GetGrantTypeValue() {
			int ret = n.GetCredentials().G();
			return ret;
		}

		/// <summary>
		/// Maps 0 AUTHORIZATION_CODE, 1 IMPLICIT, 2 PASSWORD, 3 CLIENT_CREDENTIALS; for example 3
		/// gives CLIENT_CREDENTIALS and 4 ends as ClientException.
		/// </summary>
		public virtual String GetGrantType() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetGrantTypeValue();
				switch (__intValue) {
					case 0:
						ret = "AUTHORIZATION_CODE";
						break;
					case 1:
						ret = "IMPLICIT";
						break;
					case 2:
						ret = "PASSWORD";
						break;
					case 3:
						ret = "CLIENT_CREDENTIALS";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetGrantType(int inGrantType) {
			try {
				n.GetCredentials().O(inGrantType);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reverse of GetGrantType after upper-casing; "client_credentials" selects 3.
		/// </summary>
		public virtual void SetGrantType(String inGrantType) {
			try {
				bool __found = inGrantType != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inGrantType.ToUpper()) {
					case "AUTHORIZATION_CODE":
						this.SetGrantType(0);
						break;
					case "IMPLICIT":
						this.SetGrantType(1);
						break;
					case "PASSWORD":
						this.SetGrantType(2);
						break;
					case "CLIENT_CREDENTIALS":
						this.SetGrantType(3);
						break;
					default:
						throw new EdiException("The Enum string value '" + inGrantType + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetClientId() {
			String ret = n.GetCredentials().V();
			return ret;
		}

		public virtual void SetClientId(String inClientId) {
			try {
				n.GetCredentials().P(inClientId);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetClientSecret() {
			String ret = n.GetCredentials().H();
			return ret;
		}

		public virtual void SetClientSecret(String inClientSecret) {
			try {
				n.GetCredentials().M(inClientSecret);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetScope() {
			String ret = n.GetCredentials().q();
			return ret;
		}

		public virtual void SetScope(String inScope) {
			try {
				n.GetCredentials().s(inScope);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetAudience() {
			String ret = n.GetCredentials().P();
			return ret;
		}

		public virtual void SetAudience(String inAudience) {
			try {
				n.GetCredentials().q(inAudience);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reads through n() on the credentials object; this class provides no setter for this
		/// value.
		/// </summary>
		public virtual String GetCustomParameter() {
			String ret = n.GetCredentials().n();
			return ret;
		}


		/// <summary>
		/// Returns the array the client's parameterless n() gives back; it is not cloned here, and
		/// n(int) is the separate overload the constructor and SetAccessControl use.
		/// </summary>
		public virtual byte[] GetPayload() {
			byte[] ret = n.n();
			return ret;
		}

		/// <summary>
		/// Hands the caller's array to the client without a Clone, unlike the certificate and key
		/// setters, which copy their arrays first.
		/// </summary>
		public virtual void SetPayload(byte[] inPayload) {
			try {
				n.y(inPayload);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Passes the array, offset and length through ByteConverter.BQ and gives the result to the
		/// same y(byte[]) as SetPayload; offset and length are not checked here, and only
		/// EdiException is wrapped.
		/// </summary>
		public virtual void SetPayloadRange(byte[] inPayload, int offset, int length) {
			try {
				n.y(ByteConverter.BQ(inPayload, offset, length));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Converts the text with TextCodec2.V, giving it the value of the client's ov() as second
		/// argument, then stores the result as the payload through y(byte[]).
		/// </summary>
		public virtual void SetPayloadText(String inPayload) {
			try {
				n.y(TextCodec2.V(inPayload, n.ov()));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through X() and written through f(String).
		/// </summary>
		public virtual String GetHeaderText() {
			String ret = n.X();
			return ret;
		}

		public virtual void SetHeaderText(String inHeaderText) {
			try {
				n.f(inHeaderText);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Written through j(String), which is distinct from the j(int) that SetEncryptionAlgorithm
		/// and the constructor use.
		/// </summary>
		public virtual String GetSignature() {
			String ret = n.e();
			return ret;
		}

		public virtual void SetSignature(String inSignature) {
			try {
				n.j(inSignature);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through L() and written through b(String).
		/// </summary>
		public virtual String GetCacheControl() {
			String ret = n.L();
			return ret;
		}

		public virtual void SetCacheControl(String inCacheControl) {
			try {
				n.b(inCacheControl);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// The field getters index the collection n.I() returns and cast each entry to ObjectInfo;
		/// this one returns the entry's IsActive. Index and cast failures are unwrapped.
		/// </summary>
		public virtual bool GetFieldRequired(int index) {
			bool ret = ((ObjectInfo) n.I()[index]).IsActive();
			return ret;
		}

		/// <summary>
		/// Returns the ContentType of the entry at index.
		/// </summary>
		public virtual String GetFieldLabel(int index) {
			String ret = ((ObjectInfo) n.I()[index]).ContentType();
			return ret;
		}

		/// <summary>
		/// Returns the ContentEncoding of the entry at index.
		/// </summary>
		public virtual String GetFieldDescription(int index) {
			String ret = ((ObjectInfo) n.I()[index]).ContentEncoding();
			return ret;
		}

		/// <summary>
		/// Returns the IsEnabled flag of the entry at index.
		/// </summary>
		public virtual bool GetFieldHidden(int index) {
			bool ret = ((ObjectInfo) n.I()[index]).IsEnabled();
			return ret;
		}

		/// <summary>
		/// Returns the ContentLanguage of the entry at index.
		/// </summary>
		public virtual String GetFieldFormat(int index) {
			String ret = ((ObjectInfo) n.I()[index]).ContentLanguage();
			return ret;
		}

		/// <summary>
		/// Returns the CacheControl of the entry at index.
		/// </summary>
		public virtual String GetFieldDefault(int index) {
			String ret = ((ObjectInfo) n.I()[index]).CacheControl();
			return ret;
		}

		/// <summary>
		/// Returns the ContentDisposition of the entry at index.
		/// </summary>
		public virtual String GetFieldOptions(int index) {
			String ret = ((ObjectInfo) n.I()[index]).ContentDisposition();
			return ret;
		}

		/// <summary>
		/// Returns the ContentLength of the entry at index as a long.
		/// </summary>
		public virtual long GetFieldLimit(int index) {
			long ret = ((ObjectInfo) n.I()[index]).ContentLength();
			return ret;
		}

		/// <summary>
		/// Returns the ETag of the entry at index.
		/// </summary>
		public virtual String GetFieldPattern(int index) {
			String ret = ((ObjectInfo) n.I()[index]).ETag();
			return ret;
		}

		/// <summary>
		/// Returns the Location of the entry at index.
		/// </summary>
		public virtual String GetFieldHint(int index) {
			String ret = ((ObjectInfo) n.I()[index]).Location();
			return ret;
		}

		/// <summary>
		/// Returns the Expires value of the entry at index; no field entry can be changed through
		/// this class.
		/// </summary>
		public virtual String GetFieldUnit(int index) {
			String ret = ((ObjectInfo) n.I()[index]).Expires();
			return ret;
		}


		/// <summary>
		/// Read through pD() and written through nn(String).
		/// </summary>
		public virtual String GetFileName() {
			String ret = n.pD();
			return ret;
		}

		public virtual void SetFileName(String inFileName) {
			try {
				n.nn(inFileName);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through BlobClientCore's zl(); the write uses the uncast V(bool), which the
		/// constructor calls with false.
		/// </summary>
		public virtual bool IsChunked() {
			bool ret = ((BlobClientCore) n).zl();
			return ret;
		}

		public virtual void SetChunked(bool inChunked) {
			try {
				n.V(inChunked);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Indexes the collection n.RG() returns and casts the entry to AttachmentItem, returning
		/// its G().
		/// </summary>
		public virtual String GetNameValueName(int index) {
			String ret = ((AttachmentItem) n.RG()[index]).G();
			return ret;
		}

		/// <summary>
		/// Changes the existing entry at index through A(String); no entry is added.
		/// </summary>
		public virtual void SetNameValueName(int index, String inName) {
			try {
				((AttachmentItem) n.RG()[index]).A(inName);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Returns r() of the AttachmentItem at index.
		/// </summary>
		public virtual String GetNameValueValue(int index) {
			String ret = ((AttachmentItem) n.RG()[index]).r();
			return ret;
		}

		/// <summary>
		/// Changes the existing entry at index through b(String).
		/// </summary>
		public virtual void SetNameValueValue(int index, String inValue) {
			try {
				((AttachmentItem) n.RG()[index]).b(inValue);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pK(); the write goes through ni(String), which the constructor calls with
		/// an empty string.
		/// </summary>
		public virtual String GetLocation() {
			String ret = n.pK();
			return ret;
		}

		public virtual void SetLocation(String inLocation) {
			try {
				n.ni(inLocation);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Each AddUploadItem overload builds a new AuthorizationEntry from its arguments and hands
		/// it to the client's jP; this one uses the parameterless constructor.
		/// </summary>
		public virtual void AddUploadItem() {
			try {
				n.jP(new AuthorizationEntry());
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Same as the parameterless overload, with the entry built from name and kind.
		/// </summary>
		public virtual void AddUploadItem(String name, int kind) {
			try {
				n.jP(new AuthorizationEntry(name, kind));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Same path with all four values given to the AuthorizationEntry constructor.
		/// </summary>
		public virtual void AddUploadItem(String name, int kind, String first, String second) {
			try {
				n.jP(new AuthorizationEntry(name, kind, first, second));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Reports whether bP() returns null; the auth members below dereference bP() directly, so
		/// when this is true they throw NullReferenceException.
		/// </summary>
		public virtual bool IsAuthUnset() {
			try {
				return n.bP() == null;
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reads through n() on the object bP() returns.
		/// </summary>
		public virtual int GetAuthSchemeValue() {
			int ret = n.bP().n();
			return ret;
		}

		/// <summary>
		/// Maps 0 BASIC, 1 DIGEST, 2 PROPRIETARY, 3 NONE, 4 NTLM, 5 NEGOTIATE; for example 4 gives
		/// NTLM, and 6 ends as ClientException.
		/// </summary>
		public virtual String GetAuthScheme() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetAuthSchemeValue();
				switch (__intValue) {
					case 0:
						ret = "BASIC";
						break;
					case 1:
						ret = "DIGEST";
						break;
					case 2:
						ret = "PROPRIETARY";
						break;
					case 3:
						ret = "NONE";
						break;
					case 4:
						ret = "NTLM";
						break;
					case 5:
						ret = "NEGOTIATE";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetAuthScheme(int inAuthScheme) {
			try {
				n.bP().U(inAuthScheme);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reverse of GetAuthScheme after upper-casing; "negotiate" selects 5. Null or an unknown
		/// name ends as ClientException.
		/// </summary>
		public virtual void SetAuthScheme(String inAuthScheme) {
			try {
				bool __found = inAuthScheme != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inAuthScheme.ToUpper()) {
					case "BASIC":
						this.SetAuthScheme(0);
						break;
					case "DIGEST":
						this.SetAuthScheme(1);
						break;
					case "PROPRIETARY":
						this.SetAuthScheme(2);
						break;
					case "NONE":
						this.SetAuthScheme(3);
						break;
					case "NTLM":
						this.SetAuthScheme(4);
						break;
					case "NEGOTIATE":
						this.SetAuthScheme(5);
						break;
					default:
						throw new EdiException("The Enum string value '" + inAuthScheme + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Read through w() and written through q(bool) on the bP() object.
		/// </summary>
		public virtual bool IsAuthEnabled() {
			bool ret = n.bP().w();
			return ret;
		}

		public virtual void SetAuthEnabled(bool inAuthEnabled) {
			try {
				n.bP().q(inAuthEnabled);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetAuthRealm() {
			String ret = n.bP().X();
			return ret;
		}

		public virtual void SetAuthRealm(String inAuthRealm) {
			try {
				n.bP().K(inAuthRealm);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// A separate count from GetRetryCount: this one is U() on the bP() object, written through
		/// s(int).
		/// </summary>
		public virtual int GetAuthRetryCount() {
			int ret = n.bP().U();
			return ret;
		}

		public virtual void SetAuthRetryCount(int inAuthRetryCount) {
			try {
				n.bP().s(inAuthRetryCount);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetAuthUser() {
			String ret = n.bP().K();
			return ret;
		}

		public virtual void SetAuthUser(String inAuthUser) {
			try {
				n.bP().H(inAuthUser);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reads through t() on the bP() object; SetConnectionMode writes through M(int).
		/// </summary>
		public virtual int GetConnectionModeValue() {
			int ret = n.bP().t();
			return ret;
		}

		/// <summary>
		/// Maps 0 AUTOMATIC, 1 ALWAYS, 2 NEVER, 3 TUNNEL; any other value ends as ClientException.
		/// </summary>
		public virtual String GetConnectionMode() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetConnectionModeValue();
				switch (__intValue) {
					case 0:
						ret = "AUTOMATIC";
						break;
					case 1:
						ret = "ALWAYS";
						break;
					case 2:
						ret = "NEVER";
						break;
					case 3:
						ret = "TUNNEL";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetConnectionMode(int inConnectionMode) {
			try {
				n.bP().M(inConnectionMode);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reverse of GetConnectionMode after upper-casing; "tunnel" selects 3.
		/// </summary>
		public virtual void SetConnectionMode(String inConnectionMode) {
			try {
				bool __found = inConnectionMode != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inConnectionMode.ToUpper()) {
					case "AUTOMATIC":
						this.SetConnectionMode(0);
						break;
					case "ALWAYS":
						this.SetConnectionMode(1);
						break;
					case "NEVER":
						this.SetConnectionMode(2);
						break;
					case "TUNNEL":
						this.SetConnectionMode(3);
						break;
					default:
						throw new EdiException("The Enum string value '" + inConnectionMode + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetAuthPassword() {
			String ret = n.bP().O();
			return ret;
		}

		public virtual void SetAuthPassword(String inAuthPassword) {
			try {
				n.bP().b(inAuthPassword);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Indexes the collection n.ps() returns and casts the entry to HeaderEntry, returning its
		/// f(); the setter changes that existing entry through c(String).
		/// </summary>
		public virtual String GetCookieName(int index) {
			String ret = ((HeaderEntry) n.ps()[index]).f();
			return ret;
		}

		public virtual void SetCookieName(int index, String inCookieName) {
			try {
				((HeaderEntry) n.ps()[index]).c(inCookieName);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Returns b() of the HeaderEntry at index; SetCookieValue writes through n(String) on the
		/// same entry.
		/// </summary>
		public virtual String GetCookieValue(int index) {
			String ret = ((HeaderEntry) n.ps()[index]).b();
			return ret;
		}

		public virtual void SetCookieValue(int index, String inCookieValue) {
			try {
				((HeaderEntry) n.ps()[index]).n(inCookieValue);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pH() and written through nl(String).
		/// </summary>
		public virtual String GetCookiePath() {
			String ret = n.pH();
			return ret;
		}

		public virtual void SetCookiePath(String inCookiePath) {
			try {
				n.nl(inCookiePath);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pM(); the write goes through nH(String), which the constructor calls with
		/// "us".
		/// </summary>
		public virtual String GetCookieDomain() {
			String ret = n.pM();
			return ret;
		}

		public virtual void SetCookieDomain(String inCookieDomain) {
			try {
				n.nH(inCookieDomain);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Each AddCookie overload builds a new KeyMaterial and hands it to the client's ddY; the
		/// AddKeyMaterial overloads build the same KeyMaterial shapes but hand them to sQ instead.
		/// </summary>
		public virtual void AddCookie() {
			try {
				n.ddY(new KeyMaterial());
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AddCookie(String encoded) {
			try {
				n.ddY(new KeyMaterial(encoded));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The array is cloned before it reaches KeyMaterial, so later changes to the caller's
		/// array do not alter what was passed; null stays null.
		/// </summary>
		public virtual void AddCookie(byte[] encoded) {
			try {
				n.ddY(new KeyMaterial(encoded != null ? (byte[]) encoded.Clone() : null));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The store is a string here, so nothing is cloned; all four values go to KeyMaterial
		/// unchanged.
		/// </summary>
		public virtual void AddCookie(int storeType, String store, String password, String subject) {
			try {
				n.ddY(new KeyMaterial(storeType, store, password, subject));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AddCookie(int storeType, String store, String password, String subject, String configuration) {
			try {
				n.ddY(new KeyMaterial(storeType, store, password, subject, configuration));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AddCookie(int storeType, String store, String password, byte[] encoded) {
			try {
				n.ddY(new KeyMaterial(storeType, store, password, encoded != null ? (byte[]) encoded.Clone() : null));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The store array is cloned before use, null passing through as null.
		/// </summary>
		public virtual void AddCookie(int storeType, byte[] store, String password, String subject) {
			try {
				n.ddY(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, subject));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AddCookie(int storeType, byte[] store, String password, String subject, String configuration) {
			try {
				n.ddY(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, subject, configuration));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned separately, each null passing through as null.
		/// </summary>
		public virtual void AddCookie(int storeType, byte[] store, String password, byte[] encoded) {
			try {
				n.ddY(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, encoded != null ? (byte[]) encoded.Clone() : null));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Reports whether pu() returns null; the certificate members below dereference pu()
		/// directly, so when this is true they throw NullReferenceException.
		/// </summary>
		public virtual bool IsCertificateUnset() {
			try {
				return n.pu() == null;
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Each certificate getter calls pu() afresh and returns one member of the result, with no
		/// try block.
		/// </summary>
		public virtual String GetCertificateSubject() {
			String ret = n.pu().dWW();
			return ret;
		}

		public virtual byte[] GetCertificateData() {
			byte[] ret = n.pu().ddu();
			return ret;
		}

		/// <summary>
		/// Clones the array before passing it to K(byte[]), so the caller can reuse its buffer;
		/// null is passed as null.
		/// </summary>
		public virtual void SetCertificateData(byte[] inData) {
			try {
				n.pu().K(inData != null ? (byte[]) inData.Clone() : null);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Passes the array, offset and length through ByteConverter.BQ to the same K(byte[]) as
		/// SetCertificateData, without a separate Clone here.
		/// </summary>
		public virtual void SetCertificateDataRange(byte[] inData, int offset, int length) {
			try {
				n.pu().K(ByteConverter.BQ(inData, offset, length));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The string form is converted by ByteConverter.sQ and stored through the same K(byte[]).
		/// </summary>
		public virtual void SetCertificateData(String inData) {
			try {
				n.pu().K(ByteConverter.sQ(inData));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetCertificateIssuer() {
			String ret = n.pu().dWi();
			return ret;
		}

		public virtual String GetCertificateThumbprint() {
			String ret = n.pu().dWm();
			return ret;
		}

		/// <summary>
		/// Write only: the password goes to y(String) on the pu() object and this class has no
		/// matching getter.
		/// </summary>
		public virtual void SetCertificatePassword(String inPassword) {
			try {
				n.pu().y(inPassword);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetCertificateSerial() {
			String ret = n.pu().dih();
			return ret;
		}

		public virtual String GetCertificateFriendlyName() {
			String ret = n.pu().dik();
			return ret;
		}

		public virtual String GetCertificatePublicKey() {
			String ret = n.pu().diR();
			return ret;
		}

		public virtual String GetCertificateAlgorithm() {
			String ret = n.pu().dWR();
			return ret;
		}

		public virtual String GetCertificateNotBefore() {
			String ret = n.pu().dWB();
			return ret;
		}

		public virtual bool IsCertificateValid() {
			bool ret = n.pu().dWS();
			return ret;
		}

		public virtual String GetCertificateIssuerName() {
			String ret = n.pu().dWl();
			return ret;
		}

		public virtual String GetCertificateNotAfter() {
			String ret = n.pu().dWN();
			return ret;
		}

		public virtual String GetCertificateKeyUsage() {
			String ret = n.pu().dWx();
			return ret;
		}

		/// <summary>
		/// Written through j(String) on the pu() object; this class offers no getter for the file
		/// name.
		/// </summary>
		public virtual void SetCertificateFile(String inFile) {
			try {
				n.pu().j(inFile);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual int GetCertificateKeyLength() {
			int ret = n.pu().dWY();
			return ret;
		}

		public virtual String GetCertificateCommonName() {
			String ret = n.pu().dWa();
			return ret;
		}

		public virtual String GetCertificateAltName() {
			String ret = n.pu().dWF();
			return ret;
		}

		/// <summary>
		/// Returns the array from ddS() as the object gives it, with no Clone on the way out.
		/// </summary>
		public virtual byte[] GetCertificatePrivateKey() {
			byte[] ret = n.pu().ddS();
			return ret;
		}

		/// <summary>
		/// Clones the key array before storing it through H(byte[]); null is passed as null.
		/// </summary>
		public virtual void SetCertificatePrivateKey(byte[] inKey) {
			try {
				n.pu().H(inKey != null ? (byte[]) inKey.Clone() : null);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Range form of SetCertificatePrivateKey, going through ByteConverter.BQ to the same
		/// H(byte[]).
		/// </summary>
		public virtual void SetCertificatePrivateKeyRange(byte[] inKey, int offset, int length) {
			try {
				n.pu().H(ByteConverter.BQ(inKey, offset, length));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// String form, converted by ByteConverter.sQ before H(byte[]).
		/// </summary>
		public virtual void SetCertificatePrivateKey(String inKey) {
			try {
				n.pu().H(ByteConverter.sQ(inKey));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetCertificateSignature() {
			String ret = n.pu().ddB();
			return ret;
		}

		public virtual void SetCertificateSignature(String inSignature) {
			try {
				n.pu().X(inSignature);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reads through ddN() on the pu() object; the setter writes through n(int) on that object.
		/// </summary>
		public virtual int GetKeyStorageTypeValue() {
			int ret = n.pu().ddN();
			return ret;
		}

		/// <summary>
		/// Maps 0 to 23 in table order, from USER and MACHINE through PKCS11, then jumps to 99 for
		/// AUTO. For example 13 gives SSHPUBLIC_KEY_FILE and 99 gives AUTO; 24 to 98 end as
		/// ClientException.
		/// </summary>
		public virtual String GetKeyStorageType() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetKeyStorageTypeValue();
				switch (__intValue) {
					case 0:
						ret = "USER";
						break;
					case 1:
						ret = "MACHINE";
						break;
					case 2:
						ret = "PFXFILE";
						break;
					case 3:
						ret = "PFXBLOB";
						break;
					case 4:
						ret = "JKSFILE";
						break;
					case 5:
						ret = "JKSBLOB";
						break;
					case 6:
						ret = "PEMKEY_FILE";
						break;
					case 7:
						ret = "PEMKEY_BLOB";
						break;
					case 8:
						ret = "PUBLIC_KEY_FILE";
						break;
					case 9:
						ret = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						ret = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						ret = "P7BFILE";
						break;
					case 12:
						ret = "P7BBLOB";
						break;
					case 13:
						ret = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						ret = "PPKFILE";
						break;
					case 15:
						ret = "PPKBLOB";
						break;
					case 16:
						ret = "XMLFILE";
						break;
					case 17:
						ret = "XMLBLOB";
						break;
					case 18:
						ret = "JWKFILE";
						break;
					case 19:
						ret = "JWKBLOB";
						break;
					case 20:
						ret = "SECURITY_KEY";
						break;
					case 21:
						ret = "BCFKSFILE";
						break;
					case 22:
						ret = "BCFKSBLOB";
						break;
					case 23:
						ret = "PKCS11";
						break;
					case 99:
						ret = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetKeyStorageType(int inStorageType) {
			try {
				n.pu().n(inStorageType);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reverse of the GetKeyStorageType table after upper-casing; "auto" selects 99, not 24.
		/// Null or an unknown name ends as ClientException.
		/// </summary>
		public virtual void SetKeyStorageType(String inStorageType) {
			try {
				bool __found = inStorageType != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inStorageType.ToUpper()) {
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
						throw new EdiException("The Enum string value '" + inStorageType + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Read through dWh() and written through U(String) on the pu() object.
		/// </summary>
		public virtual String GetKeyStorageLocation() {
			String ret = n.pu().dWh();
			return ret;
		}

		public virtual void SetKeyStorageLocation(String inLocation) {
			try {
				n.pu().U(inLocation);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Alias, user, password and domain are read only through this class, each from one member
		/// of the pu() object.
		/// </summary>
		public virtual String GetKeyStorageAlias() {
			String ret = n.pu().dda();
			return ret;
		}

		public virtual String GetKeyStorageUser() {
			String ret = n.pu().dWo();
			return ret;
		}

		public virtual String GetKeyStoragePassword() {
			String ret = n.pu().dWp();
			return ret;
		}

		public virtual String GetKeyStorageDomain() {
			String ret = n.pu().dWv();
			return ret;
		}

		/// <summary>
		/// Read through dWz() and written through b(String) on the pu() object.
		/// </summary>
		public virtual String GetKeyStorageFile() {
			String ret = n.pu().dWz();
			return ret;
		}

		public virtual void SetKeyStorageFile(String inFile) {
			try {
				n.pu().b(inFile);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Plain int with no name mapping, read through dim() and written through nV(int); the
		/// value is passed on unchecked.
		/// </summary>
		public virtual int GetKeyStorageFormat() {
			int ret = n.pu().dim();
			return ret;
		}

		public virtual void SetKeyStorageFormat(int inFormat) {
			try {
				n.pu().nV(inFormat);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetKeyStorageProfile() {
			String ret = n.pu().did();
			return ret;
		}


		/// <summary>
		/// Each AddKeyMaterial overload builds a new KeyMaterial and hands it to the client's sQ;
		/// the argument shapes and cloning match the AddCookie overloads.
		/// </summary>
		public virtual void AddKeyMaterial() {
			try {
				n.sQ(new KeyMaterial());
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AddKeyMaterial(String encoded) {
			try {
				n.sQ(new KeyMaterial(encoded));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The encoded array is cloned before it reaches KeyMaterial; null stays null.
		/// </summary>
		public virtual void AddKeyMaterial(byte[] encoded) {
			try {
				n.sQ(new KeyMaterial(encoded != null ? (byte[]) encoded.Clone() : null));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AddKeyMaterial(int storeType, String store, String password, String subject) {
			try {
				n.sQ(new KeyMaterial(storeType, store, password, subject));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AddKeyMaterial(int storeType, String store, String password, String subject, String configuration) {
			try {
				n.sQ(new KeyMaterial(storeType, store, password, subject, configuration));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AddKeyMaterial(int storeType, String store, String password, byte[] encoded) {
			try {
				n.sQ(new KeyMaterial(storeType, store, password, encoded != null ? (byte[]) encoded.Clone() : null));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The store array is cloned first; password and subject pass unchanged.
		/// </summary>
		public virtual void AddKeyMaterial(int storeType, byte[] store, String password, String subject) {
			try {
				n.sQ(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, subject));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AddKeyMaterial(int storeType, byte[] store, String password, String subject, String configuration) {
			try {
				n.sQ(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, subject, configuration));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned separately before building the KeyMaterial.
		/// </summary>
		public virtual void AddKeyMaterial(int storeType, byte[] store, String password, byte[] encoded) {
			try {
				n.sQ(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, encoded != null ? (byte[]) encoded.Clone() : null));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// The ChannelCore cast selects its UJ(), which returns an object; IsConnected calls the
		/// uncast UJ() on n, a different member returning bool. All client certificate members
		/// below dereference this object directly.
		/// </summary>
		public virtual bool IsClientCertificateUnset() {
			try {
				return ((ChannelCore) n).UJ() == null;
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The client certificate members read and write the same members as the certificate group,
		/// only on the object ChannelCore's UJ() returns instead of pu().
		/// </summary>
		public virtual String GetClientCertificateSubject() {
			String ret = ((ChannelCore) n).UJ().dWW();
			return ret;
		}

		public virtual byte[] GetClientCertificateData() {
			byte[] ret = ((ChannelCore) n).UJ().ddu();
			return ret;
		}

		/// <summary>
		/// Clones the array before storing it through K(byte[]), null passing through.
		/// </summary>
		public virtual void SetClientCertificateData(byte[] inData) {
			try {
				((ChannelCore) n).UJ().K(inData != null ? (byte[]) inData.Clone() : null);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Range form through ByteConverter.BQ, with no separate Clone here.
		/// </summary>
		public virtual void SetClientCertificateDataRange(byte[] inData, int offset, int length) {
			try {
				((ChannelCore) n).UJ().K(ByteConverter.BQ(inData, offset, length));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void SetClientCertificateData(String inData) {
			try {
				((ChannelCore) n).UJ().K(ByteConverter.sQ(inData));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetClientCertificateIssuer() {
			String ret = ((ChannelCore) n).UJ().dWi();
			return ret;
		}

		public virtual String GetClientCertificateThumbprint() {
			String ret = ((ChannelCore) n).UJ().dWm();
			return ret;
		}

		public virtual void SetClientCertificatePassword(String inPassword) {
			try {
				((ChannelCore) n).UJ().y(inPassword);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetClientCertificateSerial() {
			String ret = ((ChannelCore) n).UJ().dih();
			return ret;
		}

		public virtual String GetClientCertificateFriendlyName() {
			String ret = ((ChannelCore) n).UJ().dik();
			return ret;
		}

		public virtual String GetClientCertificatePublicKey() {
			String ret = ((ChannelCore) n).UJ().diR();
			return ret;
		}

		public virtual String GetClientCertificateAlgorithm() {
			String ret = ((ChannelCore) n).UJ().dWR();
			return ret;
		}

		public virtual String GetClientCertificateNotBefore() {
			String ret = ((ChannelCore) n).UJ().dWB();
			return ret;
		}

		public virtual bool IsClientCertificateValid() {
			bool ret = ((ChannelCore) n).UJ().dWS();
			return ret;
		}

		public virtual String GetClientCertificateIssuerName() {
			String ret = ((ChannelCore) n).UJ().dWl();
			return ret;
		}

		public virtual String GetClientCertificateNotAfter() {
			String ret = ((ChannelCore) n).UJ().dWN();
			return ret;
		}

		public virtual String GetClientCertificateKeyUsage() {
			String ret = ((ChannelCore) n).UJ().dWx();
			return ret;
		}

		public virtual void SetClientCertificateFile(String inFile) {
			try {
				((ChannelCore) n).UJ().j(inFile);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual int GetClientCertificateKeyLength() {
			int ret = ((ChannelCore) n).UJ().dWY();
			return ret;
		}

		public virtual String GetClientCertificateCommonName() {
			String ret = ((ChannelCore) n).UJ().dWa();
			return ret;
		}

		public virtual String GetClientCertificateAltName() {
			String ret = ((ChannelCore) n).UJ().dWF();
			return ret;
		}

		public virtual byte[] GetClientCertificatePrivateKey() {
			byte[] ret = ((ChannelCore) n).UJ().ddS();
			return ret;
		}

		/// <summary>
		/// Clones the key array before storing it through H(byte[]).
		/// </summary>
		public virtual void SetClientCertificatePrivateKey(byte[] inKey) {
			try {
				((ChannelCore) n).UJ().H(inKey != null ? (byte[]) inKey.Clone() : null);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void SetClientCertificatePrivateKeyRange(byte[] inKey, int offset, int length) {
			try {
				((ChannelCore) n).UJ().H(ByteConverter.BQ(inKey, offset, length));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void SetClientCertificatePrivateKey(String inKey) {
			try {
				((ChannelCore) n).UJ().H(ByteConverter.sQ(inKey));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetClientCertificateSignature() {
			String ret = ((ChannelCore) n).UJ().ddB();
			return ret;
		}

		public virtual void SetClientCertificateSignature(String inSignature) {
			try {
				((ChannelCore) n).UJ().X(inSignature);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reads ddN() on the UJ() object; the setter writes through n(int).
		/// </summary>
		public virtual int GetClientKeyStorageTypeValue() {
			int ret = ((ChannelCore) n).UJ().ddN();
			return ret;
		}

		/// <summary>
		/// Same table as GetKeyStorageType: 0 to 23, then 99 for AUTO; any other value ends as
		/// ClientException.
		/// </summary>
		public virtual String GetClientKeyStorageType() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetClientKeyStorageTypeValue();
				switch (__intValue) {
					case 0:
						ret = "USER";
						break;
					case 1:
						ret = "MACHINE";
						break;
					case 2:
						ret = "PFXFILE";
						break;
					case 3:
						ret = "PFXBLOB";
						break;
					case 4:
						ret = "JKSFILE";
						break;
					case 5:
						ret = "JKSBLOB";
						break;
					case 6:
						ret = "PEMKEY_FILE";
						break;
					case 7:
						ret = "PEMKEY_BLOB";
						break;
					case 8:
						ret = "PUBLIC_KEY_FILE";
						break;
					case 9:
						ret = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						ret = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						ret = "P7BFILE";
						break;
					case 12:
						ret = "P7BBLOB";
						break;
					case 13:
						ret = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						ret = "PPKFILE";
						break;
					case 15:
						ret = "PPKBLOB";
						break;
					case 16:
						ret = "XMLFILE";
						break;
					case 17:
						ret = "XMLBLOB";
						break;
					case 18:
						ret = "JWKFILE";
						break;
					case 19:
						ret = "JWKBLOB";
						break;
					case 20:
						ret = "SECURITY_KEY";
						break;
					case 21:
						ret = "BCFKSFILE";
						break;
					case 22:
						ret = "BCFKSBLOB";
						break;
					case 23:
						ret = "PKCS11";
						break;
					case 99:
						ret = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetClientKeyStorageType(int inStorageType) {
			try {
				((ChannelCore) n).UJ().n(inStorageType);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Same names and values as SetKeyStorageType, applied to the client certificate object;
		/// "pfxfile" selects 2.
		/// </summary>
		public virtual void SetClientKeyStorageType(String inStorageType) {
			try {
				bool __found = inStorageType != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inStorageType.ToUpper()) {
					case "USER":
						this.SetClientKeyStorageType(0);
						break;
					case "MACHINE":
						this.SetClientKeyStorageType(1);
						break;
					case "PFXFILE":
						this.SetClientKeyStorageType(2);
						break;
					case "PFXBLOB":
						this.SetClientKeyStorageType(3);
						break;
					case "JKSFILE":
						this.SetClientKeyStorageType(4);
						break;
					case "JKSBLOB":
						this.SetClientKeyStorageType(5);
						break;
					case "PEMKEY_FILE":
						this.SetClientKeyStorageType(6);
						break;
					case "PEMKEY_BLOB":
						this.SetClientKeyStorageType(7);
						break;
					case "PUBLIC_KEY_FILE":
						this.SetClientKeyStorageType(8);
						break;
					case "PUBLIC_KEY_BLOB":
						this.SetClientKeyStorageType(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						this.SetClientKeyStorageType(10);
						break;
					case "P7BFILE":
						this.SetClientKeyStorageType(11);
						break;
					case "P7BBLOB":
						this.SetClientKeyStorageType(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						this.SetClientKeyStorageType(13);
						break;
					case "PPKFILE":
						this.SetClientKeyStorageType(14);
						break;
					case "PPKBLOB":
						this.SetClientKeyStorageType(15);
						break;
					case "XMLFILE":
						this.SetClientKeyStorageType(16);
						break;
					case "XMLBLOB":
						this.SetClientKeyStorageType(17);
						break;
					case "JWKFILE":
						this.SetClientKeyStorageType(18);
						break;
					case "JWKBLOB":
						this.SetClientKeyStorageType(19);
						break;
					case "SECURITY_KEY":
						this.SetClientKeyStorageType(20);
						break;
					case "BCFKSFILE":
						this.SetClientKeyStorageType(21);
						break;
					case "BCFKSBLOB":
						this.SetClientKeyStorageType(22);
						break;
					case "PKCS11":
						this.SetClientKeyStorageType(23);
						break;
					case "AUTO":
						this.SetClientKeyStorageType(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + inStorageType + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetClientKeyStorageLocation() {
			String ret = ((ChannelCore) n).UJ().dWh();
			return ret;
		}

		public virtual void SetClientKeyStorageLocation(String inLocation) {
			try {
				((ChannelCore) n).UJ().U(inLocation);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetClientKeyStorageAlias() {
			String ret = ((ChannelCore) n).UJ().dda();
			return ret;
		}

		public virtual String GetClientKeyStorageUser() {
			String ret = ((ChannelCore) n).UJ().dWo();
			return ret;
		}

		public virtual String GetClientKeyStoragePassword() {
			String ret = ((ChannelCore) n).UJ().dWp();
			return ret;
		}

		public virtual String GetClientKeyStorageDomain() {
			String ret = ((ChannelCore) n).UJ().dWv();
			return ret;
		}

		public virtual String GetClientKeyStorageFile() {
			String ret = ((ChannelCore) n).UJ().dWz();
			return ret;
		}

		public virtual void SetClientKeyStorageFile(String inFile) {
			try {
				((ChannelCore) n).UJ().b(inFile);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Plain int read through dim() and written through nV(int) on the UJ() object, unchecked.
		/// </summary>
		public virtual int GetClientKeyStorageFormat() {
			int ret = ((ChannelCore) n).UJ().dim();
			return ret;
		}

		public virtual void SetClientKeyStorageFormat(int inFormat) {
			try {
				((ChannelCore) n).UJ().nV(inFormat);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetClientKeyStorageProfile() {
			String ret = ((ChannelCore) n).UJ().did();
			return ret;
		}


		/// <summary>
		/// The ChannelCore cast reaches its Uw(), which returns int; ListDirectory calls the uncast
		/// Uw() on n, a different member. Writing goes through su, which the constructor calls with
		/// 0.
		/// </summary>
		public virtual int GetHashModeValue() {
			int ret = ((ChannelCore) n).Uw();
			return ret;
		}

		/// <summary>
		/// Maps 0 AUTOMATIC, 1 PLATFORM, 2 INTERNAL; any other value ends as ClientException.
		/// </summary>
		public virtual String GetHashMode() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetHashModeValue();
				switch (__intValue) {
					case 0:
						ret = "AUTOMATIC";
						break;
					case 1:
						ret = "PLATFORM";
						break;
					case 2:
						ret = "INTERNAL";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetHashMode(int inHashMode) {
			try {
				n.su(inHashMode);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reverse of GetHashMode after upper-casing; "internal" selects 2.
		/// </summary>
		public virtual void SetHashMode(String inHashMode) {
			try {
				bool __found = inHashMode != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inHashMode.ToUpper()) {
					case "AUTOMATIC":
						this.SetHashMode(0);
						break;
					case "PLATFORM":
						this.SetHashMode(1);
						break;
					case "INTERNAL":
						this.SetHashMode(2);
						break;
					default:
						throw new EdiException("The Enum string value '" + inHashMode + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Reports whether ChannelCore's UM() returns null; the signing certificate members below
		/// dereference it directly.
		/// </summary>
		public virtual bool IsSigningCertificateUnset() {
			try {
				return ((ChannelCore) n).UM() == null;
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The signing certificate members mirror the certificate group, working on the object UM()
		/// returns.
		/// </summary>
		public virtual String GetSigningCertificateSubject() {
			String ret = ((ChannelCore) n).UM().dWW();
			return ret;
		}

		public virtual byte[] GetSigningCertificateData() {
			byte[] ret = ((ChannelCore) n).UM().ddu();
			return ret;
		}

		/// <summary>
		/// Clones the array before storing it through K(byte[]), null passing through.
		/// </summary>
		public virtual void SetSigningCertificateData(byte[] inData) {
			try {
				((ChannelCore) n).UM().K(inData != null ? (byte[]) inData.Clone() : null);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void SetSigningCertificateDataRange(byte[] inData, int offset, int length) {
			try {
				((ChannelCore) n).UM().K(ByteConverter.BQ(inData, offset, length));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void SetSigningCertificateData(String inData) {
			try {
				((ChannelCore) n).UM().K(ByteConverter.sQ(inData));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetSigningCertificateIssuer() {
			String ret = ((ChannelCore) n).UM().dWi();
			return ret;
		}

		public virtual String GetSigningCertificateThumbprint() {
			String ret = ((ChannelCore) n).UM().dWm();
			return ret;
		}

		public virtual void SetSigningCertificatePassword(String inPassword) {
			try {
				((ChannelCore) n).UM().y(inPassword);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetSigningCertificateSerial() {
			String ret = ((ChannelCore) n).UM().dih();
			return ret;
		}

		public virtual String GetSigningCertificateFriendlyName() {
			String ret = ((ChannelCore) n).UM().dik();
			return ret;
		}

		public virtual String GetSigningCertificatePublicKey() {
			String ret = ((ChannelCore) n).UM().diR();
			return ret;
		}

		public virtual String GetSigningCertificateAlgorithm() {
			String ret = ((ChannelCore) n).UM().dWR();
			return ret;
		}

		public virtual String GetSigningCertificateNotBefore() {
			String ret = ((ChannelCore) n).UM().dWB();
			return ret;
		}

		public virtual bool IsSigningCertificateValid() {
			bool ret = ((ChannelCore) n).UM().dWS();
			return ret;
		}

		public virtual String GetSigningCertificateIssuerName() {
			String ret = ((ChannelCore) n).UM().dWl();
			return ret;
		}

		public virtual String GetSigningCertificateNotAfter() {
			String ret = ((ChannelCore) n).UM().dWN();
			return ret;
		}

		public virtual String GetSigningCertificateKeyUsage() {
			String ret = ((ChannelCore) n).UM().dWx();
			return ret;
		}

		public virtual void SetSigningCertificateFile(String inFile) {
			try {
				((ChannelCore) n).UM().j(inFile);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual int GetSigningCertificateKeyLength() {
			int ret = ((ChannelCore) n).UM().dWY();
			return ret;
		}

		public virtual String GetSigningCertificateCommonName() {
			String ret = ((ChannelCore) n).UM().dWa();
			return ret;
		}

		public virtual String GetSigningCertificateAltName() {
			String ret = ((ChannelCore) n).UM().dWF();
			return ret;
		}

		public virtual byte[] GetSigningCertificatePrivateKey() {
			byte[] ret = ((ChannelCore) n).UM().ddS();
			return ret;
		}

		/// <summary>
		/// Clones the key array before H(byte[]); null is passed as null.
		/// </summary>
		public virtual void SetSigningCertificatePrivateKey(byte[] inKey) {
			try {
				((ChannelCore) n).UM().H(inKey != null ? (byte[]) inKey.Clone() : null);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void SetSigningCertificatePrivateKeyRange(byte[] inKey, int offset, int length) {
			try {
				((ChannelCore) n).UM().H(ByteConverter.BQ(inKey, offset, length));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void SetSigningCertificatePrivateKey(String inKey) {
			try {
				((ChannelCore) n).UM().H(ByteConverter.sQ(inKey));
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetSigningCertificateSignature() {
			String ret = ((ChannelCore) n).UM().ddB();
			return ret;
		}

		public virtual void SetSigningCertificateSignature(String inSignature) {
			try {
				((ChannelCore) n).UM().X(inSignature);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Reads ddN() on the UM() object; the setter writes through n(int).
		/// </summary>
		public virtual int GetSigningKeyStorageTypeValue() {
			int ret = ((ChannelCore) n).UM().ddN();
			return ret;
		}

		/// <summary>
		/// Same table as GetKeyStorageType, 0 to 23 and 99; other values end as ClientException.
		/// </summary>
		public virtual String GetSigningKeyStorageType() {
			String ret;
			int __intValue = 0;
			try {
				__intValue = this.GetSigningKeyStorageTypeValue();
				switch (__intValue) {
					case 0:
						ret = "USER";
						break;
					case 1:
						ret = "MACHINE";
						break;
					case 2:
						ret = "PFXFILE";
						break;
					case 3:
						ret = "PFXBLOB";
						break;
					case 4:
						ret = "JKSFILE";
						break;
					case 5:
						ret = "JKSBLOB";
						break;
					case 6:
						ret = "PEMKEY_FILE";
						break;
					case 7:
						ret = "PEMKEY_BLOB";
						break;
					case 8:
						ret = "PUBLIC_KEY_FILE";
						break;
					case 9:
						ret = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						ret = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						ret = "P7BFILE";
						break;
					case 12:
						ret = "P7BBLOB";
						break;
					case 13:
						ret = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						ret = "PPKFILE";
						break;
					case 15:
						ret = "PPKBLOB";
						break;
					case 16:
						ret = "XMLFILE";
						break;
					case 17:
						ret = "XMLBLOB";
						break;
					case 18:
						ret = "JWKFILE";
						break;
					case 19:
						ret = "JWKBLOB";
						break;
					case 20:
						ret = "SECURITY_KEY";
						break;
					case 21:
						ret = "BCFKSFILE";
						break;
					case 22:
						ret = "BCFKSBLOB";
						break;
					case 23:
						ret = "PKCS11";
						break;
					case 99:
						ret = "AUTO";
						break;
					default:
						throw new EdiException("The Enum value '" + __intValue + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
			return ret;
		}

		public virtual void SetSigningKeyStorageType(int inStorageType) {
			try {
				((ChannelCore) n).UM().n(inStorageType);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Same names and values as SetKeyStorageType, applied to the signing certificate object.
		/// </summary>
		public virtual void SetSigningKeyStorageType(String inStorageType) {
			try {
				bool __found = inStorageType != null;
				if (!__found) {
					throw new EdiException("The Enum string value can't be null.");
				}
				switch (inStorageType.ToUpper()) {
					case "USER":
						this.SetSigningKeyStorageType(0);
						break;
					case "MACHINE":
						this.SetSigningKeyStorageType(1);
						break;
					case "PFXFILE":
						this.SetSigningKeyStorageType(2);
						break;
					case "PFXBLOB":
						this.SetSigningKeyStorageType(3);
						break;
					case "JKSFILE":
						this.SetSigningKeyStorageType(4);
						break;
					case "JKSBLOB":
						this.SetSigningKeyStorageType(5);
						break;
					case "PEMKEY_FILE":
						this.SetSigningKeyStorageType(6);
						break;
					case "PEMKEY_BLOB":
						this.SetSigningKeyStorageType(7);
						break;
					case "PUBLIC_KEY_FILE":
						this.SetSigningKeyStorageType(8);
						break;
					case "PUBLIC_KEY_BLOB":
						this.SetSigningKeyStorageType(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						this.SetSigningKeyStorageType(10);
						break;
					case "P7BFILE":
						this.SetSigningKeyStorageType(11);
						break;
					case "P7BBLOB":
						this.SetSigningKeyStorageType(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						this.SetSigningKeyStorageType(13);
						break;
					case "PPKFILE":
						this.SetSigningKeyStorageType(14);
						break;
					case "PPKBLOB":
						this.SetSigningKeyStorageType(15);
						break;
					case "XMLFILE":
						this.SetSigningKeyStorageType(16);
						break;
					case "XMLBLOB":
						this.SetSigningKeyStorageType(17);
						break;
					case "JWKFILE":
						this.SetSigningKeyStorageType(18);
						break;
					case "JWKBLOB":
						this.SetSigningKeyStorageType(19);
						break;
					case "SECURITY_KEY":
						this.SetSigningKeyStorageType(20);
						break;
					case "BCFKSFILE":
						this.SetSigningKeyStorageType(21);
						break;
					case "BCFKSBLOB":
						this.SetSigningKeyStorageType(22);
						break;
					case "PKCS11":
						this.SetSigningKeyStorageType(23);
						break;
					case "AUTO":
						this.SetSigningKeyStorageType(99);
						break;
					default:
						throw new EdiException("The Enum string value '" + inStorageType + "' is invalid.");
				}
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetSigningKeyStorageLocation() {
			String ret = ((ChannelCore) n).UM().dWh();
			return ret;
		}

		public virtual void SetSigningKeyStorageLocation(String inLocation) {
			try {
				((ChannelCore) n).UM().U(inLocation);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetSigningKeyStorageAlias() {
			String ret = ((ChannelCore) n).UM().dda();
			return ret;
		}

		public virtual String GetSigningKeyStorageUser() {
			String ret = ((ChannelCore) n).UM().dWo();
			return ret;
		}

		public virtual String GetSigningKeyStoragePassword() {
			String ret = ((ChannelCore) n).UM().dWp();
			return ret;
		}

		public virtual String GetSigningKeyStorageDomain() {
			String ret = ((ChannelCore) n).UM().dWv();
			return ret;
		}

		public virtual String GetSigningKeyStorageFile() {
			String ret = ((ChannelCore) n).UM().dWz();
			return ret;
		}

		public virtual void SetSigningKeyStorageFile(String inFile) {
			try {
				((ChannelCore) n).UM().b(inFile);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual int GetSigningKeyStorageFormat() {
			int ret = ((ChannelCore) n).UM().dim();
			return ret;
		}

		/// <summary>
		/// Plain int, passed to nV(int) on the UM() object unchecked.
		/// </summary>
		public virtual void SetSigningKeyStorageFormat(int inFormat) {
			try {
				((ChannelCore) n).UM().nV(inFormat);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual String GetSigningKeyStorageProfile() {
			String ret = ((ChannelCore) n).UM().did();
			return ret;
		}


		/// <summary>
		/// A long, read through BlobClientCore's zB() and written through the uncast q(long).
		/// </summary>
		public virtual long GetMaxFileSize() {
			long ret = ((BlobClientCore) n).zB();
			return ret;
		}

		public virtual void SetMaxFileSize(long inMaxFileSize) {
			try {
				n.q(inMaxFileSize);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pd(); SetTimeout writes through ddE, which the constructor calls with 60.
		/// </summary>
		public virtual int GetTimeout() {
			int ret = n.pd();
			return ret;
		}

		public virtual void SetTimeout(int inTimeout) {
			try {
				n.ddE(inTimeout);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pn() and written through nE(bool).
		/// </summary>
		public virtual bool IsPassiveMode() {
			bool ret = n.pn();
			return ret;
		}

		public virtual void SetPassiveMode(bool inPassiveMode) {
			try {
				n.nE(inPassiveMode);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pX() and written through nm(bool).
		/// </summary>
		public virtual bool IsSecureConnection() {
			bool ret = n.pX();
			return ret;
		}

		public virtual void SetSecureConnection(bool inSecureConnection) {
			try {
				n.nm(inSecureConnection);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pe() and written through nw(String).
		/// </summary>
		public virtual String GetTempDirectory() {
			String ret = n.pe();
			return ret;
		}

		public virtual void SetTempDirectory(String inTempDirectory) {
			try {
				n.nw(inTempDirectory);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pZ() and written through nR(bool).
		/// </summary>
		public virtual bool IsLoggingEnabled() {
			bool ret = n.pZ();
			return ret;
		}

		public virtual void SetLoggingEnabled(bool inLoggingEnabled) {
			try {
				n.nR(inLoggingEnabled);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Read through pL() and written through nP(String); SetRemoteFolder uses a separate call,
		/// nC.
		/// </summary>
		public virtual String GetRemoteDirectory() {
			String ret = n.pL();
			return ret;
		}

		public virtual void SetRemoteDirectory(String inRemoteDirectory) {
			try {
				n.nP(inRemoteDirectory);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// Passes source and destination to BF unchanged; RenameFile passes the same pair to Bo
		/// instead.
		/// </summary>
		public virtual void MoveFile(String source, String destination) {
			try {
				n.BF(source, destination);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void RenameFile(String source, String destination) {
			try {
				n.Bo(source, destination);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Calls the client's Refresh; EdiException becomes ClientException.
		/// </summary>
		public virtual void Connect() {
			try {
				n.Refresh();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Uses the uncast UJ() on n, which returns bool, not the ChannelCore UJ() behind the
		/// client certificate members.
		/// </summary>
		public virtual bool IsConnected() {
			try {
				return n.UJ();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Calls the client's parameterless P().
		/// </summary>
		public virtual void Disconnect() {
			try {
				n.P();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Returns the client's UD() result, wrapping EdiException as ClientException.
		/// </summary>
		public virtual bool IsAuthenticated() {
			try {
				return n.UD();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void SetRemoteFolder(String inRemoteFolder) {
			try {
				n.nC(inRemoteFolder);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Returns the string from ddB(path) on n; this is a different member from the ddB() on
		/// certificate objects.
		/// </summary>
		public virtual String GetFileHash(String path) {
			try {
				return n.ddB(path);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The three-string H is distinct from the parameterless H() that the header getters index.
		/// </summary>
		public virtual void CopyFile(String source, String destination, String options) {
			try {
				n.H(source, destination, options);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Calls the uncast Uw() on n; the ChannelCore Uw() reached by the cast in GetHashModeValue
		/// is a different member.
		/// </summary>
		public virtual void ListDirectory() {
			try {
				n.Uw();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void ChangeDirectory(String path) {
			try {
				n.nf(path);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Takes no path and calls UK() on the client.
		/// </summary>
		public virtual void DeleteDirectory() {
			try {
				n.UK();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void RenameDirectory(String path) {
			try {
				n.nj(path);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Calls the client's Up(); AbortTransfer calls UU() and FlushBuffers calls ph() instead.
		/// </summary>
		public virtual void ResetTransfer() {
			try {
				n.Up();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void FlushBuffers() {
			try {
				n.ph();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AbortTransfer() {
			try {
				n.UU();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Returns the string from the client's Us(), wrapping EdiException.
		/// </summary>
		public virtual String ReadLine() {
			try {
				return n.Us();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// WriteLine and AppendText hand the text to different client calls, na and nb.
		/// </summary>
		public virtual void WriteLine(String text) {
			try {
				n.na(text);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void AppendText(String text) {
			try {
				n.nb(text);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Calls pi(), a different client call from the Refresh that Connect uses.
		/// </summary>
		public virtual void Reconnect() {
			try {
				n.pi();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// LockResource and UnlockResource call UH() and Ug() respectively.
		/// </summary>
		public virtual void LockResource() {
			try {
				n.UH();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void UnlockResource() {
			try {
				n.Ug();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void SyncState() {
			try {
				n.Ub();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Calls the client's Reset(), while SyncState calls Ub() and ValidateState calls vl().
		/// </summary>
		public virtual void RefreshState() {
			try {
				n.Reset();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		public virtual void ValidateState() {
			try {
				n.vl();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The three-string V is separate from V(bool), used for chunking, and V(), used for the
		/// content type.
		/// </summary>
		public virtual void UploadFile(String source, String destination, String options) {
			try {
				n.V(source, destination, options);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// The cast to NativeStream runs inside the try, but only EdiException is caught, so a
		/// Stream that is not a NativeStream ends as InvalidCastException, unwrapped.
		/// </summary>
		public virtual void UploadStream(System.IO.Stream stream) {
			try {
				n.Z((NativeStream) stream);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Same cast rule as UploadStream, with the stream handed to jl.
		/// </summary>
		public virtual void DownloadStream(System.IO.Stream stream) {
			try {
				n.jl((NativeStream) stream);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Calls UV() on the client.
		/// </summary>
		public virtual void CloseSession() {
			try {
				n.UV();
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}

		/// <summary>
		/// Write only: the notes go to nz(String) and no getter exists here.
		/// </summary>
		public virtual void SetNotes(String inNotes) {
			try {
				n.nz(inNotes);
			} catch (EdiException __ex) {
				throw new ClientException(__ex);
			}
		}


		/// <summary>
		/// __found is true when there is no sink, and then the event is dropped; otherwise the four
		/// strings go to the sink's P unchanged. The other Report methods follow the same pattern.
		/// </summary>
		public virtual void ReportEvent(String p0, String p1, String p2, String p3) {
			bool __found = this.driver == null;
			if (!__found) {
				driver.P(p0, p1, p2, p3);
			}
		}
		/// <summary>
		/// Forwards to the sink's N(int); ReportRange uses a four-argument N overload.
		/// </summary>
		public virtual void ReportCode(int p0) {
			bool __found = driver == null;
			if (!__found) {
				driver.N(p0);
			}
		}
		/// <summary>
		/// Forwards the int and string to the sink's v, or drops them when there is no sink.
		/// </summary>
		public virtual void ReportProgress(int p0, String p1) {
			bool __found = driver == null;
			if (!__found) {
				driver.v(p0, p1);
			}
		}
		/// <summary>
		/// Forwards both strings to the sink's b.
		/// </summary>
		public virtual void ReportStatus(String p0, String p1) {
			bool __found = driver == null;
			if (!__found) {
				driver.b(p0, p1);
			}
		}
		/// <summary>
		/// Forwards to the sink's three-argument Y.
		/// </summary>
		public virtual void ReportRecord(int p0, String p1, String p2) {
			bool __found = driver == null;
			if (!__found) {
				driver.Y(p0, p1, p2);
			}
		}
		/// <summary>
		/// Forwards to the sink's two-string R; ReportFullRecord uses an eleven-argument R
		/// overload.
		/// </summary>
		public virtual void ReportDetail(String p0, String p1) {
			bool __found = driver == null;
			if (!__found) {
				driver.R(p0, p1);
			}
		}
		/// <summary>
		/// Passes all eleven values, including the long and the two flags, to the sink in the same
		/// order.
		/// </summary>
		public virtual void ReportFullRecord(String p0, String p1, String p2, long p3, String p4, String p5, String p6, String p7, String p8, bool p9, bool p10) {
			bool __found = driver == null;
			if (!__found) {
				driver.R(p0, p1, p2, p3, p4, p5, p6, p7, p8, p9, p10);
			}
		}
		/// <summary>
		/// Forwards both strings to the sink's T.
		/// </summary>
		public virtual void ReportSummary(String p0, String p1) {
			bool __found = driver == null;
			if (!__found) {
				driver.T(p0, p1);
			}
		}
		/// <summary>
		/// Passes the int, two longs and the int to the sink's four-argument N.
		/// </summary>
		public virtual void ReportRange(int p0, long p1, long p2, int p3) {
			bool __found = driver == null;
			if (!__found) {
				driver.N(p0, p1, p2, p3);
			}
		}
		/// <summary>
		/// Both arrays go to the sink as the same references, with no Clone as in the key and
		/// certificate setters.
		/// </summary>
		public virtual void ReportData(byte[] p0, String p1, String p2, String p3, bool[] p4) {
			bool __found = driver == null;
			if (!__found) {
				driver.P(p0, p1, p2, p3, p4);
			}
		}
		/// <summary>
		/// Forwards the single string to the sink's C.
		/// </summary>
		public virtual void ReportMessage(String p0) {
			bool __found = driver == null;
			if (!__found) {
				driver.C(p0);
			}
		}
		/// <summary>
		/// Forwards the int to the sink's y.
		/// </summary>
		public virtual void ReportNumber(int p0) {
			bool __found = driver == null;
			if (!__found) {
				driver.y(p0);
			}
		}
		/// <summary>
		/// Hands the byte array to the sink's f as the same reference, together with the int, long
		/// and int.
		/// </summary>
		public virtual void ReportTransfer(int p0, long p1, int p2, byte[] p3) {
			bool __found = driver == null;
			if (!__found) {
				driver.f(p0, p1, p2, p3);
			}
		}
	}
}
