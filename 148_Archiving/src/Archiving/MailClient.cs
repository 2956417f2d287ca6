/*
 * Exposes a mail-protocol engine through a flat set of get, set and action methods. Each member
 * forwards to one call on the MailEngine in the engine field, or to a key, proxy, header or
 * attribute object that the engine returns. Settings stored as integer codes also get a Name pair,
 * which uses a switch to translate between the code and an upper-case name and rejects unknown
 * values with a ProtocolException. Setters and actions catch ProtocolException and rethrow it as
 * WrappedException, while plain getters let any engine exception pass through unchanged. The Raise
 * methods forward events to the optional IMailEventSink, and Dispose releases the engine and
 * clears the field, so later calls through engine fail.
 */
namespace Archiving {
	using System;

	/// <summary>
	/// All settings live in the engine and its sub-objects, not in this class. The class keeps only
	/// the engine and the listener, so reading or changing configuration always goes through the
	/// engine-backed members below.
	/// </summary>
	internal class MailClient : IMailClientBase, IMailOperations, IConfigurable2, System.IDisposable {
		/// <summary>
		/// Chains to the listener constructor with a null listener, so every Raise method on an
		/// instance built this way does nothing.
		/// </summary>
		public MailClient() : this((IMailEventSink) null) {
		}

		/// <summary>
		/// Chains with a null owner, which the main constructor replaces with this instance before
		/// building the engine.
		/// </summary>
		public MailClient(IMailEventSink listener) : this(listener, (Object) null) {
		}

		/// <summary>
		/// Created once in the constructor and set to null by Dispose. Every member except Dispose
		/// and the Raise methods dereferences it, so none of them may be called after disposal.
		/// </summary>
		private MailEngine     engine = null;

		/// <summary>
		/// Optional event target set only by the constructor. It may be null, in which case the
		/// Raise methods skip delivery.
		/// </summary>
		private IMailEventSink listener = null;

		/// <summary>
		/// Main constructor: stores the listener, builds the engine, and then applies a fixed list
		/// of starting values through engine setters. Each setter is identified by the public
		/// method below that calls the same engine member.
		/// </summary>
		public MailClient(IMailEventSink listener, Object owner) {
			this.listener = listener;
			try {
				// The engine's first argument is always this client. Its second is the caller's
				// owner, or this client again when owner is null, so MailClient(listener) passes
				// this twice.
				engine = new MailEngine(this, owner == null ? this : owner);
				// Auth mechanism 0 is USER_PASSWORD under GetAuthMechanismName. The next two calls
				// give an empty username and password, through the members SetUsername and
				// SetPassword use.
				engine.dWQ(0);
				engine.TG("");
				engine.Tc("");
				// Empty host name, through the member SetHostName uses.
				engine.oG("");
				engine.w("3DES");
				// Empty charset, through the member SetCharset uses, then security level 0, which
				// GetSecurityLevelName reports as UNSPECIFIED.
				engine.TD("");
				engine.oL(0);
				// Logging starts on and tracing starts off. These are the members SetLogging and
				// SetTracing call.
				engine.t(true);
				engine.O(false);
				// Empty language and empty boundary come next, then priority 0 (UNSPECIFIED), then
				// empty reply, from, to and cc addresses. Each goes through the engine member that
				// the matching public setter uses.
				engine.TM("");
				engine.dhh("");
				engine.on(0);
				engine.oI("");
				engine.Ts("");
				engine.TL("");
				engine.Tn("");
				// Sensitivity 0 maps to UNSPECIFIED in GetSensitivityName.
				engine.oc(0);
				engine.s("SHA256");
				// Encryption mode 0 is AUTOMATIC and verification mode 3 is NONE, under the tables
				// in GetEncryptionModeName and GetVerificationModeName.
				engine.su(0);
				engine.sD(3);
				// Empty greeting, then 60 passed to the engine member that SetRetryCount calls.
				engine.TP("");
				engine.ddE(60);
			} catch (ProtocolException) {
			}
		}

		/// <summary>
		/// A second call finds engine already null and does nothing. Disposal does not touch the
		/// listener, so the Raise methods still deliver events afterwards.
		/// </summary>
		public void Dispose() {
			bool disposed = engine == null;
			if (!disposed) {
				engine.Dispose(); 
				// Clearing the field marks the client as disposed. Any later getter, setter or
				// action dereferences null and throws NullReferenceException rather than reaching
				// the released engine.
				engine = null;
			}
		}

		/// <summary>
		/// Getters such as this one have no try/catch, so an exception from the engine reaches the
		/// caller in its own type and not as WrappedException.
		/// </summary>
		public virtual bool IsConnected() {
			bool result = engine.qK();
			return result;
		}

		/// <summary>
		/// Setters share one pattern: forward the value, and turn a ProtocolException into a
		/// WrappedException built from the original. Exceptions of any other type are not caught
		/// and pass through as they are.
		/// </summary>
		public virtual void SetSecureMode(bool value) {
			try {
				engine.oH(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Returns the raw code; GetAuthMechanismName turns it into text.
		/// </summary>
		public virtual int GetAuthMechanism() {
			int result = engine.vg();
			return result;
		}

		/// <summary>
		/// Maps the code read from the virtual GetAuthMechanism, so a subclass override changes the
		/// name reported here. Codes 0 to 7 have names. Any other code, for example 8 or -1,
		/// reaches the default branch and throws ProtocolException.
		/// </summary>
		public virtual string GetAuthMechanismName() {
			int mechanism;
			System.String name;

			try {
				mechanism = this.GetAuthMechanism();
				switch (mechanism) {
					case 0: {
						name = "USER_PASSWORD";
						break;
					}
					case 1: {
						name = "CRAMMD5";
						break;
					}
					case 2: {
						name = "NTLM";
						break;
					}
					case 3: {
						name = "APOP";
						break;
					}
					case 4: {
						name = "SASLPLAIN";
						break;
					}
					case 5: {
						name = "SASLDIGEST_MD5";
						break;
					}
					case 6: {
						name = "KERBEROS";
						break;
					}
					case 7: {
						name = "XOAUTH2";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  mechanism + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				// Also catches the ProtocolException from the default branch above, so an unknown
				// code reaches the caller as WrappedException.
				throw new WrappedException(ex);
			}
			// Reached only after a case assigned name, which is why the compiler accepts name as
			// definitely assigned here.
			return name;
		}

		/// <summary>
		/// Passes the code through with no range check at this layer. The name-based overload below
		/// uses this method for each of its cases.
		/// </summary>
		public virtual void SetAuthMechanism(int value) {
			try {
				engine.dWQ(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Inverse of GetAuthMechanismName. A null name is rejected first, because calling ToUpper
		/// on null would throw NullReferenceException instead of the intended ProtocolException.
		/// </summary>
		public virtual void SetAuthMechanism(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				// ToUpper follows the current culture's casing rules. For example, 'xoauth2'
				// becomes 'XOAUTH2' and calls SetAuthMechanism(7). An unlisted name such as
				// 'PLAIN' falls to the default branch and throws.
				switch (name.ToUpper()) {
					case "USER_PASSWORD": {
						SetAuthMechanism(0);
						break;
					}
					case "CRAMMD5": {
						SetAuthMechanism(1);
						break;
					}
					case "NTLM": {
						SetAuthMechanism(2);
						break;
					}
					case "APOP": {
						SetAuthMechanism(3);
						break;
					}
					case "SASLPLAIN": {
						SetAuthMechanism(4);
						break;
					}
					case "SASLDIGEST_MD5": {
						SetAuthMechanism(5);
						break;
					}
					case "KERBEROS": {
						SetAuthMechanism(6);
						break;
					}
					case "XOAUTH2": {
						SetAuthMechanism(7);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				// Wraps both the null-name error and the unknown-name error thrown above. A
				// WrappedException from SetAuthMechanism(int) has already been converted there.
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Returns the engine's value directly, with no copy or change made at this layer.
		/// </summary>
		public virtual string GetUsername() {
			string result = engine.qr();
			return result;
		}

		public virtual void SetUsername(string value) {
			try {
				engine.TG(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Returns the stored password text exactly as the engine gives it. Nothing here masks or
		/// clears it.
		/// </summary>
		public virtual string GetPassword() {
			string result = engine.qW();
			return result;
		}

		public virtual void SetPassword(string value) {
			try {
				engine.Tc(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Each LoadLocalKey overload wraps its arguments in a new KeyMaterial and passes it to
		/// engine.j in a single call. This overload builds KeyMaterial with no arguments.
		/// </summary>
		public virtual void LoadLocalKey() {
			try {
				engine.j(new KeyMaterial());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Encoded-string form: the text goes into KeyMaterial unchanged.
		/// </summary>
		public virtual void LoadLocalKey(string encoded) {
			try {
				engine.j(new KeyMaterial(encoded));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Clones the array before wrapping it, so later changes to the caller's array do not reach
		/// the KeyMaterial. A null array stays null through the ?. operator, with no exception
		/// thrown here.
		/// </summary>
		public virtual void LoadLocalKey(byte[] encoded) {
			try {
				engine.j(new KeyMaterial((byte[]) encoded?.Clone()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Store-based form. storeType is passed as given; the codes that GetLocalStoreTypeName can
		/// name are 0 to 23 and 99. The strings need no copy because .NET strings cannot be changed
		/// in place.
		/// </summary>
		public virtual void LoadLocalKey(int storeType, string store, string password, string subject) {
			try {
				engine.j(new KeyMaterial(storeType, store, password, subject));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Same as the four-argument store form, plus an options string passed straight into
		/// KeyMaterial.
		/// </summary>
		public virtual void LoadLocalKey(int storeType, string store, string password, string subject, string options) {
			try {
				engine.j(new KeyMaterial(storeType, store, password, subject, options));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Only the byte array is cloned; the store path and password strings go in as references.
		/// </summary>
		public virtual void LoadLocalKey(int storeType, string store, string password, byte[] encoded) {
			try {
				engine.j(new KeyMaterial(storeType, store, password, (byte[]) encoded?.Clone()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Store given as bytes instead of a path. The store array is cloned for the same reason as
		/// the encoded arrays above.
		/// </summary>
		public virtual void LoadLocalKey(int storeType, byte[] store, string password, string subject) {
			try {
				engine.j(new KeyMaterial(storeType, (byte[]) store?.Clone(), password, subject));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Byte-store form with options; only the store array is copied.
		/// </summary>
		public virtual void LoadLocalKey(int storeType, byte[] store, string password, string subject, string options) {
			try {
				engine.j(new KeyMaterial(storeType, (byte[]) store?.Clone(), password, subject, options));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Both arrays are cloned independently, and either may be null without a failure at this
		/// layer.
		/// </summary>
		public virtual void LoadLocalKey(int storeType, byte[] store, string password, byte[] encoded) {
			try {
				engine.j(new KeyMaterial(storeType, (byte[]) store?.Clone(), password, (byte[]) encoded?.Clone()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual bool HasLocalKey() {
			try {
				return engine.P() == null;
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Local key members fetch the key object through engine.P() on every call rather than
		/// caching it. After a LoadLocalKey call they therefore read from whatever object P()
		/// returns at that moment.
		/// </summary>
		public virtual string GetLocalPath() {
			string result = engine.P().dWW();
			return result;
		}

		/// <summary>
		/// The array is returned without a copy made here, unlike the setters below, which clone
		/// what they receive.
		/// </summary>
		public virtual byte[] GetLocalData() {
			byte[] result = engine.P().ddu();
			return result;
		}

		/// <summary>
		/// Clones the input so the key object does not share the caller's array; null stays null.
		/// </summary>
		public virtual void SetLocalData(byte[] value) {
			try {
				engine.P().K((byte[]) value?.Clone());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Hands data, offset and length to ByteConverter.BQ and stores its result. Any checks on
		/// the offset and length happen inside that helper, not here.
		/// </summary>
		public virtual void SetLocalDataRange(byte[] data, int offset, int length) {
			try {
				engine.P().K(ByteConverter.BQ(data, offset, length));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Text form: the string is converted by ByteConverter.sQ before it is stored as key data.
		/// </summary>
		public virtual void SetLocalDataText(string value) {
			try {
				engine.P().K(ByteConverter.sQ(value));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Password of the key object as the object holds it, passed through unchanged.
		/// </summary>
		public virtual string GetLocalPassword() {
			string result = engine.P().dWi();
			return result;
		}

		public virtual string GetLocalAlias() {
			string result = engine.P().dWm();
			return result;
		}

		/// <summary>
		/// Setters on the key object wrap errors the same way as the client's own setters:
		/// ProtocolException becomes WrappedException.
		/// </summary>
		public virtual void SetLocalAlias(string value) {
			try {
				engine.P().y(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Certificate details from here to GetLocalKeySize are plain reads from the same key
		/// object, without a try/catch.
		/// </summary>
		public virtual string GetLocalSubject() {
			string result = engine.P().dih();
			return result;
		}

		public virtual string GetLocalIssuer() {
			string result = engine.P().dik();
			return result;
		}

		public virtual string GetLocalThumbprint() {
			string result = engine.P().diR();
			return result;
		}

		public virtual string GetLocalFormat() {
			string result = engine.P().dWR();
			return result;
		}

		public virtual string GetLocalSerial() {
			string result = engine.P().dWB();
			return result;
		}

		/// <summary>
		/// Boolean read straight from the key object; like the other local getters, it has no
		/// wrapping.
		/// </summary>
		public virtual bool IsLocalPrivate() {
			bool result = engine.P().dWS();
			return result;
		}

		public virtual string GetLocalAlgorithm() {
			string result = engine.P().dWl();
			return result;
		}

		public virtual string GetLocalCurve() {
			string result = engine.P().dWN();
			return result;
		}

		public virtual string GetLocalCommonName() {
			string result = engine.P().dWx();
			return result;
		}

		/// <summary>
		/// Writes the common name on the current key object, not on the engine.
		/// </summary>
		public virtual void SetLocalCommonName(string value) {
			try {
				engine.P().j(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Key size as an int from the key object; no unit conversion happens here.
		/// </summary>
		public virtual int GetLocalKeySize() {
			int result = engine.P().dWY();
			return result;
		}

		public virtual string GetLocalProvider() {
			string result = engine.P().dWa();
			return result;
		}

		public virtual string GetLocalContainer() {
			string result = engine.P().dWF();
			return result;
		}

		/// <summary>
		/// Certificate bytes are returned without a copy made by this method. The setters below
		/// accept raw bytes (cloned), a range passed through ByteConverter.BQ, or text converted by
		/// ByteConverter.sQ.
		/// </summary>
		public virtual byte[] GetLocalCertificate() {
			byte[] result = engine.P().ddS();
			return result;
		}

		/// <summary>
		/// Cloned for the same reason as SetLocalData.
		/// </summary>
		public virtual void SetLocalCertificate(byte[] value) {
			try {
				engine.P().H((byte[]) value?.Clone());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Range form using the same helper as SetLocalDataRange.
		/// </summary>
		public virtual void SetLocalCertificateRange(byte[] data, int offset, int length) {
			try {
				engine.P().H(ByteConverter.BQ(data, offset, length));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Text form using the same helper as SetLocalDataText.
		/// </summary>
		public virtual void SetLocalCertificateText(string value) {
			try {
				engine.P().H(ByteConverter.sQ(value));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetLocalUsage() {
			string result = engine.P().ddB();
			return result;
		}

		public virtual void SetLocalUsage(string value) {
			try {
				engine.P().X(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Integer store-type code of the local key object; GetLocalStoreTypeName gives its name.
		/// </summary>
		public virtual int GetLocalStoreType() {
			int result = engine.P().ddN();
			return result;
		}

		/// <summary>
		/// Codes 0 to 23 and 99 have names. Negative values and the gap from 24 to 98 are invalid,
		/// so 24 throws ProtocolException and reaches the caller as WrappedException. The remote,
		/// signing and encryption keys repeat the same table, so a new store type must be added to
		/// all eight store-type switch statements.
		/// </summary>
		public virtual string GetLocalStoreTypeName() {
			int storeType;
			System.String name;

			try {
				storeType = this.GetLocalStoreType();
				switch (storeType) {
					case 0: {
						name = "USER";
						break;
					}
					case 1: {
						name = "MACHINE";
						break;
					}
					case 2: {
						name = "PFXFILE";
						break;
					}
					case 3: {
						name = "PFXBLOB";
						break;
					}
					case 4: {
						name = "JKSFILE";
						break;
					}
					case 5: {
						name = "JKSBLOB";
						break;
					}
					case 6: {
						name = "PEMKEY_FILE";
						break;
					}
					case 7: {
						name = "PEMKEY_BLOB";
						break;
					}
					case 8: {
						name = "PUBLIC_KEY_FILE";
						break;
					}
					case 9: {
						name = "PUBLIC_KEY_BLOB";
						break;
					}
					case 10: {
						name = "SSHPUBLIC_KEY_BLOB";
						break;
					}
					case 11: {
						name = "P7BFILE";
						break;
					}
					case 12: {
						name = "P7BBLOB";
						break;
					}
					case 13: {
						name = "SSHPUBLIC_KEY_FILE";
						break;
					}
					case 14: {
						name = "PPKFILE";
						break;
					}
					case 15: {
						name = "PPKBLOB";
						break;
					}
					case 16: {
						name = "XMLFILE";
						break;
					}
					case 17: {
						name = "XMLBLOB";
						break;
					}
					case 18: {
						name = "JWKFILE";
						break;
					}
					case 19: {
						name = "JWKBLOB";
						break;
					}
					case 20: {
						name = "SECURITY_KEY";
						break;
					}
					case 21: {
						name = "BCFKSFILE";
						break;
					}
					case 22: {
						name = "BCFKSBLOB";
						break;
					}
					case 23: {
						name = "PKCS11";
						break;
					}
					case 99: {
						name = "AUTO";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  storeType + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		/// <summary>
		/// Passes the code to the key object with no range check at this layer.
		/// </summary>
		public virtual void SetLocalStoreType(int value) {
			try {
				engine.P().n(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Case-insensitive inverse of GetLocalStoreTypeName. For example, 'pfxblob' becomes
		/// 'PFXBLOB' and selects 3, while 'auto' selects 99, not 24.
		/// </summary>
		public virtual void SetLocalStoreTypeName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "USER": {
						SetLocalStoreType(0);
						break;
					}
					case "MACHINE": {
						SetLocalStoreType(1);
						break;
					}
					case "PFXFILE": {
						SetLocalStoreType(2);
						break;
					}
					case "PFXBLOB": {
						SetLocalStoreType(3);
						break;
					}
					case "JKSFILE": {
						SetLocalStoreType(4);
						break;
					}
					case "JKSBLOB": {
						SetLocalStoreType(5);
						break;
					}
					case "PEMKEY_FILE": {
						SetLocalStoreType(6);
						break;
					}
					case "PEMKEY_BLOB": {
						SetLocalStoreType(7);
						break;
					}
					case "PUBLIC_KEY_FILE": {
						SetLocalStoreType(8);
						break;
					}
					case "PUBLIC_KEY_BLOB": {
						SetLocalStoreType(9);
						break;
					}
					case "SSHPUBLIC_KEY_BLOB": {
						SetLocalStoreType(10);
						break;
					}
					case "P7BFILE": {
						SetLocalStoreType(11);
						break;
					}
					case "P7BBLOB": {
						SetLocalStoreType(12);
						break;
					}
					case "SSHPUBLIC_KEY_FILE": {
						SetLocalStoreType(13);
						break;
					}
					case "PPKFILE": {
						SetLocalStoreType(14);
						break;
					}
					case "PPKBLOB": {
						SetLocalStoreType(15);
						break;
					}
					case "XMLFILE": {
						SetLocalStoreType(16);
						break;
					}
					case "XMLBLOB": {
						SetLocalStoreType(17);
						break;
					}
					case "JWKFILE": {
						SetLocalStoreType(18);
						break;
					}
					case "JWKBLOB": {
						SetLocalStoreType(19);
						break;
					}
					case "SECURITY_KEY": {
						SetLocalStoreType(20);
						break;
					}
					case "BCFKSFILE": {
						SetLocalStoreType(21);
						break;
					}
					case "BCFKSBLOB": {
						SetLocalStoreType(22);
						break;
					}
					case "PKCS11": {
						SetLocalStoreType(23);
						break;
					}
					case "AUTO": {
						SetLocalStoreType(99);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Key name of the current local key object.
		/// </summary>
		public virtual string GetLocalKeyName() {
			string result = engine.P().dWh();
			return result;
		}

		/// <summary>
		/// Writes the key name on the object returned by engine.P() at call time.
		/// </summary>
		public virtual void SetLocalKeyName(string value) {
			try {
				engine.P().U(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetLocalDescription() {
			string result = engine.P().dda();
			return result;
		}

		public virtual string GetLocalIdentifier() {
			string result = engine.P().dWo();
			return result;
		}

		public virtual string GetLocalOwner() {
			string result = engine.P().dWp();
			return result;
		}

		public virtual string GetLocalSecret() {
			string result = engine.P().dWv();
			return result;
		}

		public virtual string GetLocalFingerprint() {
			string result = engine.P().dWz();
			return result;
		}

		public virtual void SetLocalFingerprint(string value) {
			try {
				engine.P().b(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Version number from the key object as an int.
		/// </summary>
		public virtual int GetLocalVersion() {
			int result = engine.P().dim();
			return result;
		}

		/// <summary>
		/// Passes the version to the key object with no range check here.
		/// </summary>
		public virtual void SetLocalVersion(int value) {
			try {
				engine.P().nV(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetLocalDetails() {
			string result = engine.P().did();
			return result;
		}

		/// <summary>
		/// Sets the selector on the engine itself, not on any one key object, so it is independent
		/// of which key is loaded.
		/// </summary>
		public virtual void SetKeySelector(string value) {
			try {
				engine.oM(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual bool IsEnabled() {
			bool result = engine.po();
			return result;
		}

		/// <summary>
		/// Forwards the flag to the engine with the usual ProtocolException wrapping.
		/// </summary>
		public virtual void SetEnabled(bool value) {
			try {
				engine.dWd(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetHostName() {
			string result = engine.qT();
			return result;
		}

		public virtual void SetHostName(string value) {
			try {
				engine.oG(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetDomain() {
			string result = engine.M();
			return result;
		}

		public virtual void SetDomain(string value) {
			try {
				engine.w(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Resets proxy settings by handing the engine a new ResetRequest. The proxy members below
		/// read from engine.Uy() afterwards.
		/// </summary>
		public virtual void UseDefaultProxy() {
			try {
				engine.wR(new ResetRequest());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual bool HasProxy() {
			try {
				return engine.Uy() == null;
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Proxy members dereference engine.Uy() on each call, the same fresh-fetch pattern the key
		/// members use.
		/// </summary>
		public virtual bool IsProxyEnabled() {
			bool result = engine.Uy().M();
			return result;
		}

		public virtual void SetProxyEnabled(bool value) {
			try {
				engine.Uy().D(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Raw proxy type code; GetProxyTypeName gives its name.
		/// </summary>
		public virtual int GetProxyType() {
			int result = engine.Uy().K();
			return result;
		}

		/// <summary>
		/// Proxy codes are not contiguous: 0 to 3 map to NONE, TUNNEL, SOCKS4 and SOCKS5, and 10
		/// maps to SOCKS4A. So reading back 10 gives SOCKS4A, while 4 through 9 throw
		/// ProtocolException, which becomes WrappedException.
		/// </summary>
		public virtual string GetProxyTypeName() {
			int proxyType;
			System.String name;

			try {
				proxyType = this.GetProxyType();
				switch (proxyType) {
					case 0: {
						name = "NONE";
						break;
					}
					case 1: {
						name = "TUNNEL";
						break;
					}
					case 2: {
						name = "SOCKS4";
						break;
					}
					case 3: {
						name = "SOCKS5";
						break;
					}
					case 10: {
						name = "SOCKS4A";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  proxyType + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		public virtual void SetProxyType(int value) {
			try {
				engine.Uy().K(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// 'socks4a' becomes 'SOCKS4A' and stores 10, so the name survives a round trip through
		/// GetProxyTypeName.
		/// </summary>
		public virtual void SetProxyTypeName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "NONE": {
						SetProxyType(0);
						break;
					}
					case "TUNNEL": {
						SetProxyType(1);
						break;
					}
					case "SOCKS4": {
						SetProxyType(2);
						break;
					}
					case "SOCKS5": {
						SetProxyType(3);
						break;
					}
					case "SOCKS4A": {
						SetProxyType(10);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetProxyHost() {
			string result = engine.Uy().f();
			return result;
		}

		/// <summary>
		/// Host string is stored on the proxy object unchanged.
		/// </summary>
		public virtual void SetProxyHost(string value) {
			try {
				engine.Uy().n(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetProxyUser() {
			string result = engine.Uy().L();
			return result;
		}

		public virtual void SetProxyUser(string value) {
			try {
				engine.Uy().G(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Port comes back as a plain int from the proxy object.
		/// </summary>
		public virtual int GetProxyPort() {
			int result = engine.Uy().t();
			return result;
		}

		/// <summary>
		/// Port passes through as an int; no range check happens at this layer.
		/// </summary>
		public virtual void SetProxyPort(int value) {
			try {
				engine.Uy().c(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetProxyPassword() {
			string result = engine.Uy().b();
			return result;
		}

		/// <summary>
		/// Password text goes to the proxy object as given.
		/// </summary>
		public virtual void SetProxyPassword(string value) {
			try {
				engine.Uy().I(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetCharset() {
			string result = engine.qd();
			return result;
		}

		/// <summary>
		/// Charset name is forwarded as a string; the engine decides what names it accepts.
		/// </summary>
		public virtual void SetCharset(string value) {
			try {
				engine.TD(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Read-only at this layer: the class exposes only this getter for the flag.
		/// </summary>
		public virtual bool IsVerbose() {
			bool result = engine.s();
			return result;
		}

		/// <summary>
		/// Raw level code; GetSecurityLevelName gives its name.
		/// </summary>
		public virtual int GetSecurityLevel() {
			int result = engine.qs();
			return result;
		}

		/// <summary>
		/// Four levels: 0 UNSPECIFIED, 1 HIGH, 2 NORMAL, 3 LOW. The codes rise as the level falls,
		/// so a numeric test such as level &gt; 1 means NORMAL or LOW, not a higher setting.
		/// </summary>
		public virtual string GetSecurityLevelName() {
			int level;
			System.String name;

			try {
				level = this.GetSecurityLevel();
				switch (level) {
					case 0: {
						name = "UNSPECIFIED";
						break;
					}
					case 1: {
						name = "HIGH";
						break;
					}
					case 2: {
						name = "NORMAL";
						break;
					}
					case 3: {
						name = "LOW";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  level + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		public virtual void SetSecurityLevel(int value) {
			try {
				engine.oL(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Name-to-code inverse; 'low' selects 3 and 'high' selects 1.
		/// </summary>
		public virtual void SetSecurityLevelName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "UNSPECIFIED": {
						SetSecurityLevel(0);
						break;
					}
					case "HIGH": {
						SetSecurityLevel(1);
						break;
					}
					case "NORMAL": {
						SetSecurityLevel(2);
						break;
					}
					case "LOW": {
						SetSecurityLevel(3);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual bool IsLogging() {
			bool result = engine.D();
			return result;
		}

		/// <summary>
		/// The constructor turns this on by default through the same engine member.
		/// </summary>
		public virtual void SetLogging(bool value) {
			try {
				engine.t(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual bool IsTracing() {
			bool result = engine.f();
			return result;
		}

		/// <summary>
		/// The constructor sets this to false through the same engine member.
		/// </summary>
		public virtual void SetTracing(bool value) {
			try {
				engine.O(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Read-only here; the class has no matching setter.
		/// </summary>
		public virtual string GetLogFile() {
			string result = engine.zm();
			return result;
		}

		public virtual string GetDirectory() {
			string result = engine.pY();
			return result;
		}

		public virtual void SetDirectory(string value) {
			try {
				engine.ddv(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetTimeout() {
			int result = engine.qu();
			return result;
		}

		/// <summary>
		/// Timeout value is passed through unchanged, with the usual wrapping.
		/// </summary>
		public virtual void SetTimeout(int value) {
			try {
				engine.TH(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetLanguage() {
			string result = engine.qC();
			return result;
		}

		public virtual void SetLanguage(string value) {
			try {
				engine.TM(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Returns the engine's array directly; this method makes no copy.
		/// </summary>
		public virtual byte[] GetRawBuffer() {
			byte[] result = engine.qO();
			return result;
		}

		/// <summary>
		/// Passes the caller's array reference itself to the engine, with no clone made here,
		/// unlike the key data setters.
		/// </summary>
		public virtual void SetRawBuffer(byte[] value) {
			try {
				engine.TZ(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Range overload: converts through ByteConverter.BQ first, the same helper the key Range
		/// setters use.
		/// </summary>
		public virtual void SetRawBuffer(byte[] data, int offset, int length) {
			try {
				engine.TZ(ByteConverter.BQ(data, offset, length));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Text is encoded by TextEncoder.V with a value read from engine.ov() at call time. The
		/// same string can therefore give different bytes if that engine value changes between
		/// calls.
		/// </summary>
		public virtual void SetRawBufferText(string value) {
			try {
				engine.TZ(TextEncoder.V(value, engine.ov()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetBody() {
			string result = engine.qA();
			return result;
		}

		public virtual void SetBody(string value) {
			try {
				engine.TI(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Parameters are addressed by position in the list returned by engine.y(), with each
		/// element cast to HeaderEntry. An out-of-range index throws from the list indexer, and an
		/// element of another type throws InvalidCastException. Neither is a ProtocolException, so
		/// neither is ever wrapped.
		/// </summary>
		public virtual string GetParameterName(int index) {
			string result = ((HeaderEntry) engine.y()[index]).G();
			return result;
		}

		/// <summary>
		/// The catch covers only a ProtocolException raised by HeaderEntry.A. Index and cast
		/// failures reach the caller unchanged.
		/// </summary>
		public virtual void SetParameterName(int index, string value) {
			try {
				((HeaderEntry) engine.y()[index]).A(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Value half of the same indexed entry; the name and value share one HeaderEntry.
		/// </summary>
		public virtual string GetParameterValue(int index) {
			string result = ((HeaderEntry) engine.y()[index]).r();
			return result;
		}

		/// <summary>
		/// Writes the value on the HeaderEntry at index; the index and cast rules match
		/// SetParameterName.
		/// </summary>
		public virtual void SetParameterValue(int index, string value) {
			try {
				((HeaderEntry) engine.y()[index]).b(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Read-only; the engine's value is returned directly.
		/// </summary>
		public virtual string GetReference() {
			string result = engine.O();
			return result;
		}

		public virtual string GetSender() {
			string result = engine.qv();
			return result;
		}

		public virtual void SetSender(string value) {
			try {
				engine.os(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Attributes form a second indexed list, returned by engine.Z(), whose elements are cast
		/// to AttributeItem2. Name, value, comment and flags are four fields of the same element at
		/// the given index.
		/// </summary>
		public virtual string GetAttributeName(int index) {
			string result = ((AttributeItem2) engine.Z()[index]).dWh();
			return result;
		}

		/// <summary>
		/// Index or cast errors are not ProtocolException, so they escape this catch unchanged.
		/// </summary>
		public virtual void SetAttributeName(int index, string value) {
			try {
				((AttributeItem2) engine.Z()[index]).O(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetAttributeValue(int index) {
			string result = ((AttributeItem2) engine.Z()[index]).dWg();
			return result;
		}

		public virtual void SetAttributeValue(int index, string value) {
			try {
				((AttributeItem2) engine.Z()[index]).j(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetAttributeComment(int index) {
			string result = ((AttributeItem2) engine.Z()[index]).dWk();
			return result;
		}

		public virtual void SetAttributeComment(int index, string value) {
			try {
				((AttributeItem2) engine.Z()[index]).I(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Flags are a plain int; the class defines no named mapping for them.
		/// </summary>
		public virtual int GetAttributeFlags(int index) {
			int result = ((AttributeItem2) engine.Z()[index]).dWR();
			return result;
		}

		/// <summary>
		/// Stores the flags on the indexed element as given.
		/// </summary>
		public virtual void SetAttributeFlags(int index, int value) {
			try {
				((AttributeItem2) engine.Z()[index]).c(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetBoundary() {
			string result = engine.ddp();
			return result;
		}

		/// <summary>
		/// The constructor starts this at an empty string through the same engine member.
		/// </summary>
		public virtual void SetBoundary(string value) {
			try {
				engine.dhh(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetContentType() {
			string result = engine.ddo();
			return result;
		}

		/// <summary>
		/// Content type goes to the engine as free text, with no validation at this layer.
		/// </summary>
		public virtual void SetContentType(string value) {
			try {
				engine.Tq(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetEncodingName() {
			string result = engine.qq();
			return result;
		}

		/// <summary>
		/// Encoding name passed through unchanged.
		/// </summary>
		public virtual void SetEncodingName(string value) {
			try {
				engine.TU(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Raw priority code; GetPriorityName gives its name.
		/// </summary>
		public virtual int GetPriority() {
			int result = engine.qI();
			return result;
		}

		/// <summary>
		/// 0 UNSPECIFIED, 1 NORMAL, 2 URGENT, 3 NON_URGENT. Code 1 means NORMAL here but HIGH in
		/// the security level table, so the two tables cannot share a lookup.
		/// </summary>
		public virtual string GetPriorityName() {
			int priority;
			System.String name;

			try {
				priority = this.GetPriority();
				switch (priority) {
					case 0: {
						name = "UNSPECIFIED";
						break;
					}
					case 1: {
						name = "NORMAL";
						break;
					}
					case 2: {
						name = "URGENT";
						break;
					}
					case 3: {
						name = "NON_URGENT";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  priority + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		public virtual void SetPriority(int value) {
			try {
				engine.on(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// 'non_urgent' becomes 'NON_URGENT' and selects 3. The underscore is part of the match, so
		/// 'NONURGENT' is rejected.
		/// </summary>
		public virtual void SetPriorityName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "UNSPECIFIED": {
						SetPriority(0);
						break;
					}
					case "NORMAL": {
						SetPriority(1);
						break;
					}
					case "URGENT": {
						SetPriority(2);
						break;
					}
					case "NON_URGENT": {
						SetPriority(3);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetReplyAddress() {
			string result = engine.qB();
			return result;
		}

		/// <summary>
		/// Reply address starts empty from the constructor and is stored here as one string.
		/// </summary>
		public virtual void SetReplyAddress(string value) {
			try {
				engine.oI(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetFromAddress() {
			string result = engine.qN();
			return result;
		}

		public virtual void SetFromAddress(string value) {
			try {
				engine.Ts(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetToAddress() {
			string result = engine.qM();
			return result;
		}

		/// <summary>
		/// To address is stored as a single string; this layer does no parsing.
		/// </summary>
		public virtual void SetToAddress(string value) {
			try {
				engine.TL(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetCcAddress() {
			string result = engine.ql();
			return result;
		}

		public virtual void SetCcAddress(string value) {
			try {
				engine.Tn(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Raw sensitivity code; GetSensitivityName gives its name.
		/// </summary>
		public virtual int GetSensitivity() {
			int result = engine.qe();
			return result;
		}

		/// <summary>
		/// Codes 0 to 3 map to UNSPECIFIED, PERSONAL, PRIVATE and COMPANY_CONFIDENTIAL; 4 or more
		/// throws.
		/// </summary>
		public virtual string GetSensitivityName() {
			int sensitivity;
			System.String name;

			try {
				sensitivity = this.GetSensitivity();
				switch (sensitivity) {
					case 0: {
						name = "UNSPECIFIED";
						break;
					}
					case 1: {
						name = "PERSONAL";
						break;
					}
					case 2: {
						name = "PRIVATE";
						break;
					}
					case 3: {
						name = "COMPANY_CONFIDENTIAL";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  sensitivity + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		public virtual void SetSensitivity(int value) {
			try {
				engine.oc(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// 'private' becomes 'PRIVATE' and selects 2, subject to the current culture's
		/// upper-casing.
		/// </summary>
		public virtual void SetSensitivityName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "UNSPECIFIED": {
						SetSensitivity(0);
						break;
					}
					case "PERSONAL": {
						SetSensitivity(1);
						break;
					}
					case "PRIVATE": {
						SetSensitivity(2);
						break;
					}
					case "COMPANY_CONFIDENTIAL": {
						SetSensitivity(3);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetSubject() {
			string result = engine.t();
			return result;
		}

		public virtual void SetSubject(string value) {
			try {
				engine.s(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// LoadRemoteKey mirrors LoadLocalKey argument for argument but passes the KeyMaterial to
		/// engine.ddY. The remote key is therefore loaded independently of the local one.
		/// </summary>
		public virtual void LoadRemoteKey() {
			try {
				engine.ddY(new KeyMaterial());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadRemoteKey(string encoded) {
			try {
				engine.ddY(new KeyMaterial(encoded));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Clones the array, as the local overload does.
		/// </summary>
		public virtual void LoadRemoteKey(byte[] encoded) {
			try {
				engine.ddY(new KeyMaterial((byte[]) encoded?.Clone()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadRemoteKey(int storeType, string store, string password, string subject) {
			try {
				engine.ddY(new KeyMaterial(storeType, store, password, subject));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadRemoteKey(int storeType, string store, string password, string subject, string options) {
			try {
				engine.ddY(new KeyMaterial(storeType, store, password, subject, options));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadRemoteKey(int storeType, string store, string password, byte[] encoded) {
			try {
				engine.ddY(new KeyMaterial(storeType, store, password, (byte[]) encoded?.Clone()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadRemoteKey(int storeType, byte[] store, string password, string subject) {
			try {
				engine.ddY(new KeyMaterial(storeType, (byte[]) store?.Clone(), password, subject));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadRemoteKey(int storeType, byte[] store, string password, string subject, string options) {
			try {
				engine.ddY(new KeyMaterial(storeType, (byte[]) store?.Clone(), password, subject, options));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Both arrays are copied before they reach KeyMaterial.
		/// </summary>
		public virtual void LoadRemoteKey(int storeType, byte[] store, string password, byte[] encoded) {
			try {
				engine.ddY(new KeyMaterial(storeType, (byte[]) store?.Clone(), password, (byte[]) encoded?.Clone()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual bool HasRemoteKey() {
			try {
				return engine.pu() == null;
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Remote key members read through engine.pu(), fetched again on each call.
		/// </summary>
		public virtual string GetRemotePath() {
			string result = engine.pu().dWW();
			return result;
		}

		public virtual byte[] GetRemoteData() {
			byte[] result = engine.pu().ddu();
			return result;
		}

		/// <summary>
		/// Clones the input; null stays null.
		/// </summary>
		public virtual void SetRemoteData(byte[] value) {
			try {
				engine.pu().K((byte[]) value?.Clone());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Same ByteConverter.BQ path as the local range setter.
		/// </summary>
		public virtual void SetRemoteDataRange(byte[] data, int offset, int length) {
			try {
				engine.pu().K(ByteConverter.BQ(data, offset, length));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Text is converted by ByteConverter.sQ before it is stored.
		/// </summary>
		public virtual void SetRemoteDataText(string value) {
			try {
				engine.pu().K(ByteConverter.sQ(value));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetRemotePassword() {
			string result = engine.pu().dWi();
			return result;
		}

		public virtual string GetRemoteAlias() {
			string result = engine.pu().dWm();
			return result;
		}

		public virtual void SetRemoteAlias(string value) {
			try {
				engine.pu().y(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetRemoteSubject() {
			string result = engine.pu().dih();
			return result;
		}

		public virtual string GetRemoteIssuer() {
			string result = engine.pu().dik();
			return result;
		}

		public virtual string GetRemoteThumbprint() {
			string result = engine.pu().diR();
			return result;
		}

		public virtual string GetRemoteFormat() {
			string result = engine.pu().dWR();
			return result;
		}

		public virtual string GetRemoteSerial() {
			string result = engine.pu().dWB();
			return result;
		}

		public virtual bool IsRemotePrivate() {
			bool result = engine.pu().dWS();
			return result;
		}

		public virtual string GetRemoteAlgorithm() {
			string result = engine.pu().dWl();
			return result;
		}

		public virtual string GetRemoteCurve() {
			string result = engine.pu().dWN();
			return result;
		}

		public virtual string GetRemoteCommonName() {
			string result = engine.pu().dWx();
			return result;
		}

		public virtual void SetRemoteCommonName(string value) {
			try {
				engine.pu().j(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetRemoteKeySize() {
			int result = engine.pu().dWY();
			return result;
		}

		public virtual string GetRemoteProvider() {
			string result = engine.pu().dWa();
			return result;
		}

		public virtual string GetRemoteContainer() {
			string result = engine.pu().dWF();
			return result;
		}

		/// <summary>
		/// Returned without a copy made here.
		/// </summary>
		public virtual byte[] GetRemoteCertificate() {
			byte[] result = engine.pu().ddS();
			return result;
		}

		/// <summary>
		/// Cloned before it is stored on the remote key object.
		/// </summary>
		public virtual void SetRemoteCertificate(byte[] value) {
			try {
				engine.pu().H((byte[]) value?.Clone());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetRemoteCertificateRange(byte[] data, int offset, int length) {
			try {
				engine.pu().H(ByteConverter.BQ(data, offset, length));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetRemoteCertificateText(string value) {
			try {
				engine.pu().H(ByteConverter.sQ(value));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetRemoteUsage() {
			string result = engine.pu().ddB();
			return result;
		}

		public virtual void SetRemoteUsage(string value) {
			try {
				engine.pu().X(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetRemoteStoreType() {
			int result = engine.pu().ddN();
			return result;
		}

		/// <summary>
		/// Uses the same table as the local store type: codes 0 to 23 and 99. Any edit must stay in
		/// step with the other copies.
		/// </summary>
		public virtual string GetRemoteStoreTypeName() {
			int storeType;
			System.String name;

			try {
				storeType = GetRemoteStoreType();
				switch (storeType) {
					case 0: {
						name = "USER";
						break;
					}
					case 1: {
						name = "MACHINE";
						break;
					}
					case 2: {
						name = "PFXFILE";
						break;
					}
					case 3: {
						name = "PFXBLOB";
						break;
					}
					case 4: {
						name = "JKSFILE";
						break;
					}
					case 5: {
						name = "JKSBLOB";
						break;
					}
					case 6: {
						name = "PEMKEY_FILE";
						break;
					}
					case 7: {
						name = "PEMKEY_BLOB";
						break;
					}
					case 8: {
						name = "PUBLIC_KEY_FILE";
						break;
					}
					case 9: {
						name = "PUBLIC_KEY_BLOB";
						break;
					}
					case 10: {
						name = "SSHPUBLIC_KEY_BLOB";
						break;
					}
					case 11: {
						name = "P7BFILE";
						break;
					}
					case 12: {
						name = "P7BBLOB";
						break;
					}
					case 13: {
						name = "SSHPUBLIC_KEY_FILE";
						break;
					}
					case 14: {
						name = "PPKFILE";
						break;
					}
					case 15: {
						name = "PPKBLOB";
						break;
					}
					case 16: {
						name = "XMLFILE";
						break;
					}
					case 17: {
						name = "XMLBLOB";
						break;
					}
					case 18: {
						name = "JWKFILE";
						break;
					}
					case 19: {
						name = "JWKBLOB";
						break;
					}
					case 20: {
						name = "SECURITY_KEY";
						break;
					}
					case 21: {
						name = "BCFKSFILE";
						break;
					}
					case 22: {
						name = "BCFKSBLOB";
						break;
					}
					case 23: {
						name = "PKCS11";
						break;
					}
					case 99: {
						name = "AUTO";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  storeType + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		/// <summary>
		/// Code passes to the remote key object unchecked.
		/// </summary>
		public virtual void SetRemoteStoreType(int value) {
			try {
				engine.pu().n(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Inverse mapping for the remote key; 'jwkfile' becomes 'JWKFILE' and selects 18.
		/// </summary>
		public virtual void SetRemoteStoreTypeName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "USER": {
						SetRemoteStoreType(0);
						break;
					}
					case "MACHINE": {
						SetRemoteStoreType(1);
						break;
					}
					case "PFXFILE": {
						SetRemoteStoreType(2);
						break;
					}
					case "PFXBLOB": {
						SetRemoteStoreType(3);
						break;
					}
					case "JKSFILE": {
						SetRemoteStoreType(4);
						break;
					}
					case "JKSBLOB": {
						SetRemoteStoreType(5);
						break;
					}
					case "PEMKEY_FILE": {
						SetRemoteStoreType(6);
						break;
					}
					case "PEMKEY_BLOB": {
						SetRemoteStoreType(7);
						break;
					}
					case "PUBLIC_KEY_FILE": {
						SetRemoteStoreType(8);
						break;
					}
					case "PUBLIC_KEY_BLOB": {
						SetRemoteStoreType(9);
						break;
					}
					case "SSHPUBLIC_KEY_BLOB": {
						SetRemoteStoreType(10);
						break;
					}
					case "P7BFILE": {
						SetRemoteStoreType(11);
						break;
					}
					case "P7BBLOB": {
						SetRemoteStoreType(12);
						break;
					}
					case "SSHPUBLIC_KEY_FILE": {
						SetRemoteStoreType(13);
						break;
					}
					case "PPKFILE": {
						SetRemoteStoreType(14);
						break;
					}
					case "PPKBLOB": {
						SetRemoteStoreType(15);
						break;
					}
					case "XMLFILE": {
						SetRemoteStoreType(16);
						break;
					}
					case "XMLBLOB": {
						SetRemoteStoreType(17);
						break;
					}
					case "JWKFILE": {
						SetRemoteStoreType(18);
						break;
					}
					case "JWKBLOB": {
						SetRemoteStoreType(19);
						break;
					}
					case "SECURITY_KEY": {
						SetRemoteStoreType(20);
						break;
					}
					case "BCFKSFILE": {
						SetRemoteStoreType(21);
						break;
					}
					case "BCFKSBLOB": {
						SetRemoteStoreType(22);
						break;
					}
					case "PKCS11": {
						SetRemoteStoreType(23);
						break;
					}
					case "AUTO": {
						SetRemoteStoreType(99);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetRemoteKeyName() {
			string result = engine.pu().dWh();
			return result;
		}

		public virtual void SetRemoteKeyName(string value) {
			try {
				engine.pu().U(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetRemoteDescription() {
			string result = engine.pu().dda();
			return result;
		}

		public virtual string GetRemoteIdentifier() {
			string result = engine.pu().dWo();
			return result;
		}

		public virtual string GetRemoteOwner() {
			string result = engine.pu().dWp();
			return result;
		}

		public virtual string GetRemoteSecret() {
			string result = engine.pu().dWv();
			return result;
		}

		public virtual string GetRemoteFingerprint() {
			string result = engine.pu().dWz();
			return result;
		}

		public virtual void SetRemoteFingerprint(string value) {
			try {
				engine.pu().b(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetRemoteVersion() {
			int result = engine.pu().dim();
			return result;
		}

		public virtual void SetRemoteVersion(int value) {
			try {
				engine.pu().nV(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetRemoteDetails() {
			string result = engine.pu().did();
			return result;
		}

		/// <summary>
		/// Signing key loaders pass KeyMaterial to engine.sQ. The signing key is read back through
		/// engine.UJ().
		/// </summary>
		public virtual void LoadSigningKey() {
			try {
				engine.sQ(new KeyMaterial());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadSigningKey(string encoded) {
			try {
				engine.sQ(new KeyMaterial(encoded));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Clones the array before wrapping it.
		/// </summary>
		public virtual void LoadSigningKey(byte[] encoded) {
			try {
				engine.sQ(new KeyMaterial((byte[]) encoded?.Clone()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadSigningKey(int storeType, string store, string password, string subject) {
			try {
				engine.sQ(new KeyMaterial(storeType, store, password, subject));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadSigningKey(int storeType, string store, string password, string subject, string options) {
			try {
				engine.sQ(new KeyMaterial(storeType, store, password, subject, options));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadSigningKey(int storeType, string store, string password, byte[] encoded) {
			try {
				engine.sQ(new KeyMaterial(storeType, store, password, (byte[]) encoded?.Clone()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadSigningKey(int storeType, byte[] store, string password, string subject) {
			try {
				engine.sQ(new KeyMaterial(storeType, (byte[]) store?.Clone(), password, subject));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void LoadSigningKey(int storeType, byte[] store, string password, string subject, string options) {
			try {
				engine.sQ(new KeyMaterial(storeType, (byte[]) store?.Clone(), password, subject, options));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Both arrays are copied; either may be null.
		/// </summary>
		public virtual void LoadSigningKey(int storeType, byte[] store, string password, byte[] encoded) {
			try {
				engine.sQ(new KeyMaterial(storeType, (byte[]) store?.Clone(), password, (byte[]) encoded?.Clone()));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual bool HasSigningKey() {
			try {
				return engine.UJ() == null;
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Signing key members go through engine.UJ() on each call.
		/// </summary>
		public virtual string GetSigningPath() {
			string result = engine.UJ().dWW();
			return result;
		}

		public virtual byte[] GetSigningData() {
			byte[] result = engine.UJ().ddu();
			return result;
		}

		/// <summary>
		/// Clones the input before storing it on the signing key object.
		/// </summary>
		public virtual void SetSigningData(byte[] value) {
			try {
				engine.UJ().K((byte[]) value?.Clone());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetSigningDataRange(byte[] data, int offset, int length) {
			try {
				engine.UJ().K(ByteConverter.BQ(data, offset, length));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetSigningDataText(string value) {
			try {
				engine.UJ().K(ByteConverter.sQ(value));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetSigningPassword() {
			string result = engine.UJ().dWi();
			return result;
		}

		public virtual string GetSigningAlias() {
			string result = engine.UJ().dWm();
			return result;
		}

		public virtual void SetSigningAlias(string value) {
			try {
				engine.UJ().y(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetSigningSubject() {
			string result = engine.UJ().dih();
			return result;
		}

		public virtual string GetSigningIssuer() {
			string result = engine.UJ().dik();
			return result;
		}

		public virtual string GetSigningThumbprint() {
			string result = engine.UJ().diR();
			return result;
		}

		public virtual string GetSigningFormat() {
			string result = engine.UJ().dWR();
			return result;
		}

		public virtual string GetSigningSerial() {
			string result = engine.UJ().dWB();
			return result;
		}

		public virtual bool IsSigningPrivate() {
			bool result = engine.UJ().dWS();
			return result;
		}

		public virtual string GetSigningAlgorithm() {
			string result = engine.UJ().dWl();
			return result;
		}

		public virtual string GetSigningCurve() {
			string result = engine.UJ().dWN();
			return result;
		}

		public virtual string GetSigningCommonName() {
			string result = engine.UJ().dWx();
			return result;
		}

		public virtual void SetSigningCommonName(string value) {
			try {
				engine.UJ().j(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetSigningKeySize() {
			int result = engine.UJ().dWY();
			return result;
		}

		public virtual string GetSigningProvider() {
			string result = engine.UJ().dWa();
			return result;
		}

		public virtual string GetSigningContainer() {
			string result = engine.UJ().dWF();
			return result;
		}

		/// <summary>
		/// Returned without a copy made here.
		/// </summary>
		public virtual byte[] GetSigningCertificate() {
			byte[] result = engine.UJ().ddS();
			return result;
		}

		public virtual void SetSigningCertificate(byte[] value) {
			try {
				engine.UJ().H((byte[]) value?.Clone());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetSigningCertificateRange(byte[] data, int offset, int length) {
			try {
				engine.UJ().H(ByteConverter.BQ(data, offset, length));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetSigningCertificateText(string value) {
			try {
				engine.UJ().H(ByteConverter.sQ(value));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetSigningUsage() {
			string result = engine.UJ().ddB();
			return result;
		}

		public virtual void SetSigningUsage(string value) {
			try {
				engine.UJ().X(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetSigningStoreType() {
			int result = engine.UJ().ddN();
			return result;
		}

		/// <summary>
		/// Third copy of the store-type table, for the signing key.
		/// </summary>
		public virtual string GetSigningStoreTypeName() {
			int storeType;
			System.String name;

			try {
				storeType = GetSigningStoreType();
				switch (storeType) {
					case 0: {
						name = "USER";
						break;
					}
					case 1: {
						name = "MACHINE";
						break;
					}
					case 2: {
						name = "PFXFILE";
						break;
					}
					case 3: {
						name = "PFXBLOB";
						break;
					}
					case 4: {
						name = "JKSFILE";
						break;
					}
					case 5: {
						name = "JKSBLOB";
						break;
					}
					case 6: {
						name = "PEMKEY_FILE";
						break;
					}
					case 7: {
						name = "PEMKEY_BLOB";
						break;
					}
					case 8: {
						name = "PUBLIC_KEY_FILE";
						break;
					}
					case 9: {
						name = "PUBLIC_KEY_BLOB";
						break;
					}
					case 10: {
						name = "SSHPUBLIC_KEY_BLOB";
						break;
					}
					case 11: {
						name = "P7BFILE";
						break;
					}
					case 12: {
						name = "P7BBLOB";
						break;
					}
					case 13: {
						name = "SSHPUBLIC_KEY_FILE";
						break;
					}
					case 14: {
						name = "PPKFILE";
						break;
					}
					case 15: {
						name = "PPKBLOB";
						break;
					}
					case 16: {
						name = "XMLFILE";
						break;
					}
					case 17: {
						name = "XMLBLOB";
						break;
					}
					case 18: {
						name = "JWKFILE";
						break;
					}
					case 19: {
						name = "JWKBLOB";
						break;
					}
					case 20: {
						name = "SECURITY_KEY";
						break;
					}
					case 21: {
						name = "BCFKSFILE";
						break;
					}
					case 22: {
						name = "BCFKSBLOB";
						break;
					}
					case 23: {
						name = "PKCS11";
						break;
					}
					case 99: {
						name = "AUTO";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  storeType + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		public virtual void SetSigningStoreType(int value) {
			try {
				engine.UJ().n(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// 'pkcs11' becomes 'PKCS11' and selects 23.
		/// </summary>
		public virtual void SetSigningStoreTypeName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "USER": {
						SetSigningStoreType(0);
						break;
					}
					case "MACHINE": {
						SetSigningStoreType(1);
						break;
					}
					case "PFXFILE": {
						SetSigningStoreType(2);
						break;
					}
					case "PFXBLOB": {
						SetSigningStoreType(3);
						break;
					}
					case "JKSFILE": {
						SetSigningStoreType(4);
						break;
					}
					case "JKSBLOB": {
						SetSigningStoreType(5);
						break;
					}
					case "PEMKEY_FILE": {
						SetSigningStoreType(6);
						break;
					}
					case "PEMKEY_BLOB": {
						SetSigningStoreType(7);
						break;
					}
					case "PUBLIC_KEY_FILE": {
						SetSigningStoreType(8);
						break;
					}
					case "PUBLIC_KEY_BLOB": {
						SetSigningStoreType(9);
						break;
					}
					case "SSHPUBLIC_KEY_BLOB": {
						SetSigningStoreType(10);
						break;
					}
					case "P7BFILE": {
						SetSigningStoreType(11);
						break;
					}
					case "P7BBLOB": {
						SetSigningStoreType(12);
						break;
					}
					case "SSHPUBLIC_KEY_FILE": {
						SetSigningStoreType(13);
						break;
					}
					case "PPKFILE": {
						SetSigningStoreType(14);
						break;
					}
					case "PPKBLOB": {
						SetSigningStoreType(15);
						break;
					}
					case "XMLFILE": {
						SetSigningStoreType(16);
						break;
					}
					case "XMLBLOB": {
						SetSigningStoreType(17);
						break;
					}
					case "JWKFILE": {
						SetSigningStoreType(18);
						break;
					}
					case "JWKBLOB": {
						SetSigningStoreType(19);
						break;
					}
					case "SECURITY_KEY": {
						SetSigningStoreType(20);
						break;
					}
					case "BCFKSFILE": {
						SetSigningStoreType(21);
						break;
					}
					case "BCFKSBLOB": {
						SetSigningStoreType(22);
						break;
					}
					case "PKCS11": {
						SetSigningStoreType(23);
						break;
					}
					case "AUTO": {
						SetSigningStoreType(99);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetSigningKeyName() {
			string result = engine.UJ().dWh();
			return result;
		}

		public virtual void SetSigningKeyName(string value) {
			try {
				engine.UJ().U(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetSigningDescription() {
			string result = engine.UJ().dda();
			return result;
		}

		public virtual string GetSigningIdentifier() {
			string result = engine.UJ().dWo();
			return result;
		}

		public virtual string GetSigningOwner() {
			string result = engine.UJ().dWp();
			return result;
		}

		public virtual string GetSigningSecret() {
			string result = engine.UJ().dWv();
			return result;
		}

		public virtual string GetSigningFingerprint() {
			string result = engine.UJ().dWz();
			return result;
		}

		public virtual void SetSigningFingerprint(string value) {
			try {
				engine.UJ().b(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetSigningVersion() {
			int result = engine.UJ().dim();
			return result;
		}

		public virtual void SetSigningVersion(int value) {
			try {
				engine.UJ().nV(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetSigningDetails() {
			string result = engine.UJ().did();
			return result;
		}

		/// <summary>
		/// Flag only; the signing key itself is loaded separately through LoadSigningKey.
		/// </summary>
		public virtual bool IsSigned() {
			bool result = engine.pI();
			return result;
		}

		public virtual void SetSigned(bool value) {
			try {
				engine.sa(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Raw encryption mode code; GetEncryptionModeName gives its name.
		/// </summary>
		public virtual int GetEncryptionMode() {
			int result = engine.Uw();
			return result;
		}

		/// <summary>
		/// 0 AUTOMATIC, 1 PLATFORM, 2 INTERNAL; the constructor passes 0 to the same engine setter.
		/// </summary>
		public virtual string GetEncryptionModeName() {
			int mode;
			System.String name;

			try {
				mode = this.GetEncryptionMode();
				switch (mode) {
					case 0: {
						name = "AUTOMATIC";
						break;
					}
					case 1: {
						name = "PLATFORM";
						break;
					}
					case 2: {
						name = "INTERNAL";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  mode + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		public virtual void SetEncryptionMode(int value) {
			try {
				engine.su(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// 'platform' selects 1. Only three names are accepted, so 'AUTO' is rejected here even
		/// though the store-type setters accept it.
		/// </summary>
		public virtual void SetEncryptionModeName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "AUTOMATIC": {
						SetEncryptionMode(0);
						break;
					}
					case "PLATFORM": {
						SetEncryptionMode(1);
						break;
					}
					case "INTERNAL": {
						SetEncryptionMode(2);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual bool HasEncryptionKey() {
			try {
				return engine.UM() == null;
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Encryption key members reach their object through engine.UM() on every call. This class
		/// has no loader for this key, so its object comes from the engine.
		/// </summary>
		public virtual string GetEncryptionPath() {
			string result = engine.UM().dWW();
			return result;
		}

		public virtual byte[] GetEncryptionData() {
			byte[] result = engine.UM().ddu();
			return result;
		}

		/// <summary>
		/// Clones the input before storing it.
		/// </summary>
		public virtual void SetEncryptionData(byte[] value) {
			try {
				engine.UM().K((byte[]) value?.Clone());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetEncryptionDataRange(byte[] data, int offset, int length) {
			try {
				engine.UM().K(ByteConverter.BQ(data, offset, length));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetEncryptionDataText(string value) {
			try {
				engine.UM().K(ByteConverter.sQ(value));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetEncryptionPassword() {
			string result = engine.UM().dWi();
			return result;
		}

		public virtual string GetEncryptionAlias() {
			string result = engine.UM().dWm();
			return result;
		}

		public virtual void SetEncryptionAlias(string value) {
			try {
				engine.UM().y(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetEncryptionSubject() {
			string result = engine.UM().dih();
			return result;
		}

		public virtual string GetEncryptionIssuer() {
			string result = engine.UM().dik();
			return result;
		}

		public virtual string GetEncryptionThumbprint() {
			string result = engine.UM().diR();
			return result;
		}

		public virtual string GetEncryptionFormat() {
			string result = engine.UM().dWR();
			return result;
		}

		public virtual string GetEncryptionSerial() {
			string result = engine.UM().dWB();
			return result;
		}

		public virtual bool IsEncryptionPrivate() {
			bool result = engine.UM().dWS();
			return result;
		}

		public virtual string GetEncryptionAlgorithm() {
			string result = engine.UM().dWl();
			return result;
		}

		public virtual string GetEncryptionCurve() {
			string result = engine.UM().dWN();
			return result;
		}

		public virtual string GetEncryptionCommonName() {
			string result = engine.UM().dWx();
			return result;
		}

		public virtual void SetEncryptionCommonName(string value) {
			try {
				engine.UM().j(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetEncryptionKeySize() {
			int result = engine.UM().dWY();
			return result;
		}

		public virtual string GetEncryptionProvider() {
			string result = engine.UM().dWa();
			return result;
		}

		public virtual string GetEncryptionContainer() {
			string result = engine.UM().dWF();
			return result;
		}

		/// <summary>
		/// Returned without a copy made here.
		/// </summary>
		public virtual byte[] GetEncryptionCertificate() {
			byte[] result = engine.UM().ddS();
			return result;
		}

		public virtual void SetEncryptionCertificate(byte[] value) {
			try {
				engine.UM().H((byte[]) value?.Clone());
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetEncryptionCertificateRange(byte[] data, int offset, int length) {
			try {
				engine.UM().H(ByteConverter.BQ(data, offset, length));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SetEncryptionCertificateText(string value) {
			try {
				engine.UM().H(ByteConverter.sQ(value));
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetEncryptionUsage() {
			string result = engine.UM().ddB();
			return result;
		}

		public virtual void SetEncryptionUsage(string value) {
			try {
				engine.UM().X(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetEncryptionStoreType() {
			int result = engine.UM().ddN();
			return result;
		}

		/// <summary>
		/// Fourth copy of the store-type table, for the encryption key.
		/// </summary>
		public virtual string GetEncryptionStoreTypeName() {
			int storeType;
			System.String name;

			try {
				storeType = GetEncryptionStoreType();
				switch (storeType) {
					case 0: {
						name = "USER";
						break;
					}
					case 1: {
						name = "MACHINE";
						break;
					}
					case 2: {
						name = "PFXFILE";
						break;
					}
					case 3: {
						name = "PFXBLOB";
						break;
					}
					case 4: {
						name = "JKSFILE";
						break;
					}
					case 5: {
						name = "JKSBLOB";
						break;
					}
					case 6: {
						name = "PEMKEY_FILE";
						break;
					}
					case 7: {
						name = "PEMKEY_BLOB";
						break;
					}
					case 8: {
						name = "PUBLIC_KEY_FILE";
						break;
					}
					case 9: {
						name = "PUBLIC_KEY_BLOB";
						break;
					}
					case 10: {
						name = "SSHPUBLIC_KEY_BLOB";
						break;
					}
					case 11: {
						name = "P7BFILE";
						break;
					}
					case 12: {
						name = "P7BBLOB";
						break;
					}
					case 13: {
						name = "SSHPUBLIC_KEY_FILE";
						break;
					}
					case 14: {
						name = "PPKFILE";
						break;
					}
					case 15: {
						name = "PPKBLOB";
						break;
					}
					case 16: {
						name = "XMLFILE";
						break;
					}
					case 17: {
						name = "XMLBLOB";
						break;
					}
					case 18: {
						name = "JWKFILE";
						break;
					}
					case 19: {
						name = "JWKBLOB";
						break;
					}
					case 20: {
						name = "SECURITY_KEY";
						break;
					}
					case 21: {
						name = "BCFKSFILE";
						break;
					}
					case 22: {
						name = "BCFKSBLOB";
						break;
					}
					case 23: {
						name = "PKCS11";
						break;
					}
					case 99: {
						name = "AUTO";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  storeType + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		public virtual void SetEncryptionStoreType(int value) {
			try {
				engine.UM().n(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// 'security_key' becomes 'SECURITY_KEY' and selects 20.
		/// </summary>
		public virtual void SetEncryptionStoreTypeName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "USER": {
						SetEncryptionStoreType(0);
						break;
					}
					case "MACHINE": {
						SetEncryptionStoreType(1);
						break;
					}
					case "PFXFILE": {
						SetEncryptionStoreType(2);
						break;
					}
					case "PFXBLOB": {
						SetEncryptionStoreType(3);
						break;
					}
					case "JKSFILE": {
						SetEncryptionStoreType(4);
						break;
					}
					case "JKSBLOB": {
						SetEncryptionStoreType(5);
						break;
					}
					case "PEMKEY_FILE": {
						SetEncryptionStoreType(6);
						break;
					}
					case "PEMKEY_BLOB": {
						SetEncryptionStoreType(7);
						break;
					}
					case "PUBLIC_KEY_FILE": {
						SetEncryptionStoreType(8);
						break;
					}
					case "PUBLIC_KEY_BLOB": {
						SetEncryptionStoreType(9);
						break;
					}
					case "SSHPUBLIC_KEY_BLOB": {
						SetEncryptionStoreType(10);
						break;
					}
					case "P7BFILE": {
						SetEncryptionStoreType(11);
						break;
					}
					case "P7BBLOB": {
						SetEncryptionStoreType(12);
						break;
					}
					case "SSHPUBLIC_KEY_FILE": {
						SetEncryptionStoreType(13);
						break;
					}
					case "PPKFILE": {
						SetEncryptionStoreType(14);
						break;
					}
					case "PPKBLOB": {
						SetEncryptionStoreType(15);
						break;
					}
					case "XMLFILE": {
						SetEncryptionStoreType(16);
						break;
					}
					case "XMLBLOB": {
						SetEncryptionStoreType(17);
						break;
					}
					case "JWKFILE": {
						SetEncryptionStoreType(18);
						break;
					}
					case "JWKBLOB": {
						SetEncryptionStoreType(19);
						break;
					}
					case "SECURITY_KEY": {
						SetEncryptionStoreType(20);
						break;
					}
					case "BCFKSFILE": {
						SetEncryptionStoreType(21);
						break;
					}
					case "BCFKSBLOB": {
						SetEncryptionStoreType(22);
						break;
					}
					case "PKCS11": {
						SetEncryptionStoreType(23);
						break;
					}
					case "AUTO": {
						SetEncryptionStoreType(99);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetEncryptionKeyName() {
			string result = engine.UM().dWh();
			return result;
		}

		public virtual void SetEncryptionKeyName(string value) {
			try {
				engine.UM().U(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetEncryptionDescription() {
			string result = engine.UM().dda();
			return result;
		}

		public virtual string GetEncryptionIdentifier() {
			string result = engine.UM().dWo();
			return result;
		}

		public virtual string GetEncryptionOwner() {
			string result = engine.UM().dWp();
			return result;
		}

		public virtual string GetEncryptionSecret() {
			string result = engine.UM().dWv();
			return result;
		}

		public virtual string GetEncryptionFingerprint() {
			string result = engine.UM().dWz();
			return result;
		}

		public virtual void SetEncryptionFingerprint(string value) {
			try {
				engine.UM().b(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetEncryptionVersion() {
			int result = engine.UM().dim();
			return result;
		}

		public virtual void SetEncryptionVersion(int value) {
			try {
				engine.UM().nV(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetEncryptionDetails() {
			string result = engine.UM().did();
			return result;
		}

		/// <summary>
		/// Raw verification mode code; GetVerificationModeName gives its name.
		/// </summary>
		public virtual int GetVerificationMode() {
			int result = engine.py();
			return result;
		}

		/// <summary>
		/// 0 AUTOMATIC, 1 IMPLICIT, 2 EXPLICIT, 3 NONE. The constructor passes 3 (NONE) to the same
		/// engine setter.
		/// </summary>
		public virtual string GetVerificationModeName() {
			int mode;
			System.String name;

			try {
				mode = GetVerificationMode();
				switch (mode) {
					case 0: {
						name = "AUTOMATIC";
						break;
					}
					case 1: {
						name = "IMPLICIT";
						break;
					}
					case 2: {
						name = "EXPLICIT";
						break;
					}
					case 3: {
						name = "NONE";
						break;
					}
					default: {
						throw new ProtocolException("The Enum value '" +  mode + "' is invalid.");
					}
				}
			}
			catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
			return name;
		}

		public virtual void SetVerificationMode(int value) {
			try {
				engine.sD(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// 'explicit' selects 2; 'none' selects 3.
		/// </summary>
		public virtual void SetVerificationModeName(string name) {
			try {
				bool hasValue = !(name == null);
				if (!hasValue) {
					throw new ProtocolException("The Enum string value can't be null.");
				}
				switch (name.ToUpper()) {
					case "AUTOMATIC": {
						SetVerificationMode(0);
						break;
					}
					case "IMPLICIT": {
						SetVerificationMode(1);
						break;
					}
					case "EXPLICIT": {
						SetVerificationMode(2);
						break;
					}
					case "NONE": {
						SetVerificationMode(3);
						break;
					}
					default: {
						throw new ProtocolException("The Enum string value '" +  name + "' is invalid.");
					}
				}
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetGreeting() {
			string result = engine.qy();
			return result;
		}

		public virtual void SetGreeting(string value) {
			try {
				engine.TP(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual int GetRetryCount() {
			int result = engine.pd();
			return result;
		}

		/// <summary>
		/// The constructor passes 60 through this same engine member.
		/// </summary>
		public virtual void SetRetryCount(int value) {
			try {
				engine.ddE(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual string GetUserAgent() {
			string result = engine.qP();
			return result;
		}

		public virtual void SetUserAgent(string value) {
			try {
				engine.Tb(value);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Each action method from here on makes one engine call and wraps only ProtocolException.
		/// This array goes to the engine without a clone, unlike the key setters.
		/// </summary>
		public virtual void SendBytes(byte[] data) {
			try {
				engine.q(data);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Returns the engine's result for the given text, wrapped in the same way.
		/// </summary>
		public virtual string DecodeText(string text) {
			try {
				return engine.ddB(text);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Connect, Disconnect, Login, Logout and Reconnect are each a single engine call. This
		/// class keeps no connection state of its own; IsConnected reads it from the engine.
		/// </summary>
		public virtual void Connect() {
			try {
				engine.pJ();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void Disconnect() {
			try {
				engine.px();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void Login() {
			try {
				engine.ph();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void Logout() {
			try {
				engine.L();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// SendCommand has no return value; ExecuteCommand below returns the engine's reply string.
		/// </summary>
		public virtual void SendCommand(string command) {
			try {
				engine.A(command);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void Reconnect() {
			try {
				engine.pi();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void SendData(string data) {
			try {
				engine.b(data);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Returns the engine's string result. Only ProtocolException is turned into
		/// WrappedException.
		/// </summary>
		public virtual string ExecuteCommand(string command) {
			try {
				return engine.U(command);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void Flush() {
			try {
				engine.pR();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Calls the parameterless engine.q, a different overload from the byte[] one that
		/// SendBytes uses.
		/// </summary>
		public virtual void Clear() {
			try {
				engine.q();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Calls the parameterless ddY, the same member name that LoadRemoteKey calls with a
		/// KeyMaterial argument.
		/// </summary>
		public virtual void ClearRemoteKey() {
			try {
				engine.ddY();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// The path string passes straight to the engine.
		/// </summary>
		public virtual void OpenFile(string path) {
			try {
				engine.D(path);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Casts the engine to EngineSession before calling. If the engine instance is not an
		/// EngineSession, the cast throws InvalidCastException, which this catch does not handle.
		/// </summary>
		public virtual void StartSession() {
			try {
				((EngineSession) engine).r();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Same cast and the same precondition as StartSession.
		/// </summary>
		public virtual void EndSession() {
			try {
				((EngineSession) engine).M();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Parameterless send; the overload below takes a stream instead.
		/// </summary>
		public virtual void SendMessage() {
			try {
				engine.A();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// The stream must actually be a DataStream. Any other System.IO.Stream fails the cast with
		/// InvalidCastException before the engine is reached, and that exception is not wrapped.
		/// </summary>
		public virtual void SendMessage(System.IO.Stream stream) {
			try {
				engine.H((DataStream) stream);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void Receive() {
			try {
				engine.U();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		public virtual void Retrieve() {
			try {
				engine.r();
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// Path-taking receive; the path passes through unchanged.
		/// </summary>
		public virtual void ReceiveTo(string path) {
			try {
				engine.M(path);
			} catch (ProtocolException ex) {
				throw new WrappedException(ex);
			}
		}

		/// <summary>
		/// The Raise methods are the outbound half of the class. Each checks listener for null and,
		/// when one is set, forwards its arguments unchanged to a single sink method. With no
		/// listener the event is dropped without any signal to the caller.
		/// </summary>
		public virtual void RaiseMessage(string message, int code, string description) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.d(message, code, description);
			}
		}

		/// <summary>
		/// Status code forwarded as given, with no mapping.
		/// </summary>
		public virtual void RaiseStatus(int status) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.B(status);
			}
		}

		/// <summary>
		/// Error code and text are forwarded together; nothing is thrown here, even with no
		/// listener.
		/// </summary>
		public virtual void RaiseError(int code, string description) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.e(code, description);
			}
		}

		public virtual void RaiseNotice(string message) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.H(message);
			}
		}

		public virtual void RaiseEvent(int code, string message) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.l(code, message);
			}
		}

		/// <summary>
		/// accept is an array, so the listener can set its elements and the caller sees the change
		/// after this returns. With no listener the array is left untouched, so the caller's
		/// initial values stand.
		/// </summary>
		public virtual void RaiseData(byte[] data, string name, string value, string detail, bool[] accept) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.R(data, name, value, detail, accept);
			}
		}

		public virtual void RaiseText(string text) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.r(text);
			}
		}

		/// <summary>
		/// percent is forwarded as given; nothing here limits it to the 0 to 100 range.
		/// </summary>
		public virtual void RaiseProgress(int percent) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.m(percent);
			}
		}

		/// <summary>
		/// Forwards direction, running byte count, percent and chunk unchanged. The chunk is the
		/// caller's array itself, not a copy.
		/// </summary>
		public virtual void RaiseChunk(int direction, long bytesTransferred, int percent, byte[] chunk) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.g(direction, bytesTransferred, percent, chunk);
			}
		}
	}
}
