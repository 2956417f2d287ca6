/*
 * Wraps one SmimeMessage and exposes its state as get and set methods for connection settings,
 * proxy settings, message headers, indexed parts, indexed settings, and four separate key objects
 * reached through GetCertificate, pu, UJ and UM. The constructor builds the message with either
 * the caller's parent or the session itself, then seeds defaults through the same message members
 * that the public setters call. Setters, name lookups and action methods catch EdiException and
 * rethrow it as ClientException, while most plain getters let the message's exceptions through
 * unwrapped. Enum-like values are kept as integers, and each Name method maps between an
 * upper-case label and that integer. An EventSink given at construction receives the Raise
 * callbacks, and Dispose drops the message, so it has to be the last call on an instance.
 */
namespace Archiving {
	using System;
	using System.Security;
	using System.Security.Permissions;
	using System.Security.Principal;
	using System.ComponentModel;
	using System.Data.SqlTypes;
	using Microsoft.Win32;
	using System.Diagnostics;
	using System.Data.Common;
	using System.Transactions;
	using System.Management;
	using System.IO;

	/// <summary>
	/// Every public member apart from the constructors, Dispose and the Raise methods works through
	/// the message field, and all of them are virtual, so a subclass can intercept any single
	/// property. The getters hold no cached copy of their own, so a value read here is whatever the
	/// wrapped message returns at the time of the call.
	/// </summary>
	internal class MailSession : GetWorkingDirectory, IMailAuthentication, ISecureClient, IDisposable {
		/// <summary>
		/// Chains with a null sink, which turns every Raise method into a no-op. The cast to
		/// EventSink makes the call resolve to the one-argument overload rather than leave null
		/// ambiguous.
		/// </summary>
		public MailSession() : this((EventSink)null) {}
		/// <summary>
		/// Chains with a null parent, and the three-argument constructor then hands the session
		/// itself to the SmimeMessage as its parent.
		/// </summary>
		public MailSession(EventSink eventSink) : this(eventSink, (object)null) {}
		/// <summary>
		/// Created in the constructor and set to null by Dispose. No member except Dispose checks
		/// it for null, so every other call after Dispose, or after a failed SmimeMessage
		/// construction, dereferences null.
		/// </summary>
		private SmimeMessage message = null;
		/// <summary>
		/// Assigned once in the constructor and never replaced; the Raise methods test it for null
		/// before each forward.
		/// </summary>
		private EventSink sink = null;
		/// <summary>
		/// Stores the sink, creates the message and writes its starting values. Several of the
		/// seeding calls go to the same message members that a public setter uses, so the default
		/// each getter reports before any caller change comes from this block.
		/// </summary>
		public MailSession(EventSink eventSink, object parent) {
			sink = eventSink;
			// An EdiException from any call in this block is caught and dropped, so the seeding
			// calls after the failing one do not run and construction still completes. If the
			// SmimeMessage constructor itself throws, message keeps its null value.
			try {
				// The message receives either the caller's parent or the session itself, so it is
				// never given a null parent object.
				message = new SmimeMessage(this, (parent == null) ? (object)this : parent);
				// dWQ with an int is the member SetAuthenticationMethodIndex calls, so a new
				// session starts at index 0, which GetAuthenticationMethodName maps to
				// USER_PASSWORD.
				message.dWQ((int)(0));
				// TG, Tc and oG on the next lines are the members behind SetHostName, SetUserName
				// and SetRealm, so these calls give those properties their starting values.
				message.TG((string)(""));
				message.Tc((string)(""));
				message.oG((string)(""));
				// The message's SetPassword is the member SetEncryptionAlgorithm calls, not the
				// one behind this class's SetPassword, which goes through ddv; the starting
				// encryption setting is therefore "3DES".
				message.SetPassword((string)("3DES"));
				message.TD((string)(""));
				// oL is the member behind SetPriorityIndex; 0 maps to UNSPECIFIED in
				// GetPriorityName.
				message.oL((int)(0));
				// Compression starts on and, on the next line, the detached flag starts off; both
				// go through the same message members as SetCompressed and SetDetached.
				message.SetCompressed((bool)(true));
				message.SetDetached((bool)(false));
				// TM and Z on the next line back SetSessionFile and SetSessionId, and dhh two
				// lines down backs SetLastError.
				message.TM((string)(""));
				message.Z((string)(""));
				message.dhh((string)(""));
				// bh is the member SetHtml calls, so a new session starts with the HTML flag set
				// to true.
				message.bh((bool)(true));
				// on is behind SetSensitivityIndex; 0 maps to UNSPECIFIED in GetSensitivityName.
				message.on((int)(0));
				// oI, Ts and Tn back SetMessageId, SetExtraHeaders and SetThreadIndex.
				message.oI((string)(""));
				message.Ts((string)(""));
				message.Tn((string)(""));
				// oc is behind SetVisibilityIndex; 0 maps to UNSPECIFIED in GetVisibilityName.
				message.oc((int)(0));
				// The same message member SetName calls, so GetName starts from "SHA256" unless
				// the message changes it.
				message.SetName((string)("SHA256"));
				// su is behind SetAddressingMode; 0 maps to AUTOMATIC in GetAddressingModeName.
				message.su((int)(0));
				// sD is behind SetRenewalMode; 3 maps to NONE in GetRenewalModeName, unlike the
				// other seeded indexes, which start at 0.
				message.sD((int)(3));
				message.TP((string)(""));
				// ddE is behind SetTimeout, so the starting timeout value is 60.
				message.ddE((int)(60));
			}catch(EdiException) {
			}
		}
		
		/// <summary>
		/// Releases the message once. A second call finds the field null and does nothing, and the
		/// same check covers an instance whose SmimeMessage was never created.
		/// </summary>
		public void Dispose() {
			bool isDisposed = (message == null);
			if(!isDisposed) {
				message.Dispose();
				// Clearing the field is what makes a repeated Dispose a no-op; it also means the
				// other members hit a null reference from here on.
				message = null;
			}
		}
		
		/// <summary>
		/// Reads the ConfigEntry at the index in the list message.dWh() returns. Without a try
		/// block, an EdiException reaches the caller unwrapped, and an element of another type
		/// fails the cast with InvalidCastException.
		/// </summary>
		public virtual string GetStoreValue(int index) {
			string result = (string)(((ConfigEntry)message.dWh()[index]).ddx());
			return result;
		}
		/// <summary>
		/// Each index addresses one ConfigEntry, and the Value, Stream and Text pairs are three
		/// accessors on that same entry, writing through A, b and dgz respectively. Only the
		/// EdiException case is converted to ClientException.
		/// </summary>
		public virtual void SetStoreValue(int index,string value) {
			try {
				((ConfigEntry)message.dWh()[index]).A((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the entry's ddY result cast to Stream; like the other store getters it has no
		/// exception wrapping.
		/// </summary>
		public virtual System.IO.Stream GetStoreStream(int index) {
			System.IO.Stream result = (System.IO.Stream)(((ConfigEntry)message.dWh()[index]).ddY());
			return result;
		}
		/// <summary>
		/// The caller's Stream goes through an explicit cast to NativeStream before being handed to
		/// the entry.
		/// </summary>
		public virtual void SetStoreStream(int index,System.IO.Stream value) {
			try {
				((ConfigEntry)message.dWh()[index]).b((NativeStream)value);
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Text view of the indexed ConfigEntry, read through s.
		/// </summary>
		public virtual string GetStoreText(int index) {
			string result = (string)(((ConfigEntry)message.dWh()[index]).s());
			return result;
		}
		/// <summary>
		/// Writes text into the indexed entry through dgz; the index is not range-checked here, so
		/// an out-of-range index fails inside the list indexer.
		/// </summary>
		public virtual void SetStoreText(int index,string value) {
			try {
				((ConfigEntry)message.dWh()[index]).dgz((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns the raw integer with no validation, so it can report values that
		/// GetAuthenticationMethodName rejects.
		/// </summary>
		public virtual int GetAuthenticationMethodIndex() {
			int result = (int)(message.vg());
			return result;
		}
		/// <summary>
		/// Maps the stored index to a label: for example 2 gives "NTLM" and 7 gives "XOAUTH2". The
		/// index fetch sits inside the try block, so an EdiException from it is wrapped here even
		/// though GetAuthenticationMethodIndex alone would let it through.
		/// </summary>
		public virtual string GetAuthenticationMethodName() {
			int index;
			
			try {
				index = this.GetAuthenticationMethodIndex();
				switch(index) {
					case 0:
						return "USER_PASSWORD";
					case 1:
						return "CRAMMD5";
					case 2:
						return "NTLM";
					case 3:
						return "APOP";
					case 4:
						return "SASLPLAIN";
					case 5:
						return "SASLDIGEST_MD5";
					case 6:
						return "KERBEROS";
					case 7:
						return "XOAUTH2";
					default:
						// Any index outside 0 to 7 reaches this throw; for example 8 raises
						// EdiException, which the catch below turns into ClientException.
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Accepts any integer; only the name setter limits the range to 0 through 7.
		/// </summary>
		public virtual void SetAuthenticationMethodIndex(int value) {
			try {
				message.dWQ((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Null is rejected first because ToUpper on a null string would throw
		/// NullReferenceException, which the catch would not convert.
		/// </summary>
		public virtual void SetAuthenticationMethodName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				// ToUpper with no argument uses the current culture, so matching ignores case:
				// "cramMD5" becomes "CRAMMD5" and selects index 1.
				switch ((value).ToUpper()) 
				{
					case "USER_PASSWORD" :
					// Goes through the public virtual index setter rather than the message
					// directly, so a subclass override of SetAuthenticationMethodIndex also sees
					// changes made by name.
					SetAuthenticationMethodIndex((int)(0));
					break;
					case "CRAMMD5" :
					SetAuthenticationMethodIndex((int)(1));
					break;
					case "NTLM" :
					SetAuthenticationMethodIndex((int)(2));
					break;
					case "APOP" :
					SetAuthenticationMethodIndex((int)(3));
					break;
					case "SASLPLAIN" :
					SetAuthenticationMethodIndex((int)(4));
					break;
					case "SASLDIGEST_MD5" :
					SetAuthenticationMethodIndex((int)(5));
					break;
					case "KERBEROS" :
					SetAuthenticationMethodIndex((int)(6));
					break;
					case "XOAUTH2" :
					SetAuthenticationMethodIndex((int)(7));
					break;
					default:
						// Unknown labels, including an empty string, end here and surface as
						// ClientException.
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the host through qr; the matching setter writes through TG, the member the
		/// constructor seeds.
		/// </summary>
		public virtual string GetHostName() {
			string result = (string)(message.qr());
			return result;
		}
		public virtual void SetHostName(string value) {
			try {
				message.TG((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the user name through qW; SetUserName writes through Tc.
		/// </summary>
		public virtual string GetUserName() {
			string result = (string)(message.qW());
			return result;
		}
		public virtual void SetUserName(string value) {
			try {
				message.Tc((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Each Add method builds a new KeyMaterial and hands it to SetCertificate; the overloads
		/// differ only in which KeyMaterial constructor they call. This one passes a KeyMaterial
		/// built with no arguments.
		/// </summary>
		public virtual void AddEmptyKey() {
			try {
				message.SetCertificate(new KeyMaterial());
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes the string to KeyMaterial's single-string constructor unchanged.
		/// </summary>
		public virtual void AddKeyFromString(string value) {
			try {
				message.SetCertificate(new KeyMaterial((string)(value)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The array is cloned before KeyMaterial receives it, so later writes by the caller to its
		/// own array do not reach the array passed in; null is passed on as null rather than
		/// cloned.
		/// </summary>
		public virtual void AddKeyFromBytes(byte[] value) {
			try {
				message.SetCertificate(new KeyMaterial((byte[])(value == null ? (byte[])null : (byte[])value.Clone())));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// storeType, store, password and subject are passed unchanged, with no range check on
		/// storeType in this class.
		/// </summary>
		public virtual void AddKey(int storeType,string store,string password,string subject) {
			try {
				message.SetCertificate(new KeyMaterial((int)(storeType), (string)(store), (string)(password), (string)(subject)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Same as the four-argument string-store form plus a configuration string.
		/// </summary>
		public virtual void AddKey(int storeType,string store,string password,string subject,string configuration) {
			try {
				message.SetCertificate(new KeyMaterial((int)(storeType), (string)(store), (string)(password), (string)(subject), (string)(configuration)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// String store with an encoded byte array; only the byte array is cloned, following the
		/// same null-safe clone pattern.
		/// </summary>
		public virtual void AddKey(int storeType,string store,string password,byte[] encoded) {
			try {
				message.SetCertificate(new KeyMaterial((int)(storeType), (string)(store), (string)(password), (byte[])(encoded == null ? (byte[])null : (byte[])encoded.Clone())));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The byte-array forms clone the store array before use, so the caller may reuse its
		/// buffer after the call.
		/// </summary>
		public virtual void AddKey(int storeType,byte[] store,string password,string subject) {
			try {
				message.SetCertificate(new KeyMaterial((int)(storeType), (byte[])(store == null ? (byte[])null : (byte[])store.Clone()), (string)(password), (string)(subject)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Byte-array store plus configuration; the store array is cloned, the strings are passed
		/// as they are.
		/// </summary>
		public virtual void AddKey(int storeType,byte[] store,string password,string subject,string configuration) {
			try {
				message.SetCertificate(new KeyMaterial((int)(storeType), (byte[])(store == null ? (byte[])null : (byte[])store.Clone()), (string)(password), (string)(subject), (string)(configuration)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both arrays are cloned independently, each with its own null check.
		/// </summary>
		public virtual void AddKey(int storeType,byte[] store,string password,byte[] encoded) {
			try {
				message.SetCertificate(new KeyMaterial((int)(storeType), (byte[])(store == null ? (byte[])null : (byte[])store.Clone()), (string)(password), (byte[])(encoded == null ? (byte[])null : (byte[])encoded.Clone())));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The one Key member that checks for a missing key; the other Key getters and setters call
		/// members on GetCertificate's result directly and throw NullReferenceException when it is
		/// null.
		/// </summary>
		public virtual bool HasNoKey() {
			try {
				return message.GetCertificate() == null;
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Not wrapped in try, so an EdiException from dWW reaches the caller as it is.
		/// </summary>
		public virtual string GetKeySubject() {
			string result = (string)(message.GetCertificate().dWW());
			return result;
		}
		/// <summary>
		/// Returns ddu's array as is; no clone is made here, unlike the byte setters.
		/// </summary>
		public virtual byte[] GetKeyBytes() {
			byte[] result = (byte[])(message.GetCertificate().ddu());
			return result;
		}
		/// <summary>
		/// The clone keeps the caller's array separate from the one K receives.
		/// </summary>
		public virtual void SetKeyBytes(byte[] value) {
			try {
				message.GetCertificate().K((byte[])(value == null ? (byte[])null : (byte[])value.Clone()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The array, offset and length go to ByteConverter.BQ and its result goes to K; there is
		/// no separate clone step in this overload.
		/// </summary>
		public virtual void SetKeyBytes(byte[] value,int offset,int length) {
			try {
				message.GetCertificate().K((byte[])(ByteConverter.BQ(value, (int)(offset), (int)(length))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The string goes through ByteConverter.sQ and then to the same K member as the byte
		/// setters.
		/// </summary>
		public virtual void SetKeyText(string value) {
			try {
				message.GetCertificate().K((byte[])(ByteConverter.sQ((string)(value))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyFingerprint() {
			string result = (string)(message.GetCertificate().dWi());
			return result;
		}
		public virtual string GetKeyAlias() {
			string result = (string)(message.GetCertificate().dWm());
			return result;
		}
		/// <summary>
		/// Calls y on the key object, the same member the other key groups' alias setters call.
		/// </summary>
		public virtual void SetHashAlgorithm(string value) {
			try {
				message.GetCertificate().y((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyIssuer() {
			string result = (string)(message.GetCertificate().dih());
			return result;
		}
		public virtual string GetKeySerial() {
			string result = (string)(message.GetCertificate().dik());
			return result;
		}
		public virtual string GetKeyValidFrom() {
			string result = (string)(message.GetCertificate().diR());
			return result;
		}
		public virtual string GetKeyValidTo() {
			string result = (string)(message.GetCertificate().dWR());
			return result;
		}
		public virtual string GetKeyEncoded() {
			string result = (string)(message.GetCertificate().dWB());
			return result;
		}
		/// <summary>
		/// Returns dWS's flag from the key object; like the neighbouring getters it needs a key to
		/// be present.
		/// </summary>
		public virtual bool GetKeyHasPrivateKey() {
			bool result = (bool)(message.GetCertificate().dWS());
			return result;
		}
		public virtual string GetKeyUsage() {
			string result = (string)(message.GetCertificate().dWl());
			return result;
		}
		public virtual string GetKeyThumbprint() {
			string result = (string)(message.GetCertificate().dWN());
			return result;
		}
		public virtual string GetKeyAlgorithm() {
			string result = (string)(message.GetCertificate().dWx());
			return result;
		}
		/// <summary>
		/// Calls j on the key object, the same member SetMessageKeyAlgorithm, SetNoteKeyAlgorithm
		/// and SetCertificateKeyAlgorithm call on their own key objects.
		/// </summary>
		public virtual void SetCipherAlgorithm(string value) {
			try {
				message.GetCertificate().j((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw integer from dWY with no conversion.
		/// </summary>
		public virtual int GetKeyBitLength() {
			int result = (int)(message.GetCertificate().dWY());
			return result;
		}
		public virtual string GetKeyPublicData() {
			string result = (string)(message.GetCertificate().dWa());
			return result;
		}
		public virtual string GetKeyDescription() {
			string result = (string)(message.GetCertificate().dWF());
			return result;
		}
		/// <summary>
		/// Reads ddS; the three setters below all write through H.
		/// </summary>
		public virtual byte[] GetKeyStoreBytes() {
			byte[] result = (byte[])(message.GetCertificate().ddS());
			return result;
		}
		/// <summary>
		/// Clones the array before H receives it.
		/// </summary>
		public virtual void SetKeyStoreBytes(byte[] value) {
			try {
				message.GetCertificate().H((byte[])(value == null ? (byte[])null : (byte[])value.Clone()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Uses ByteConverter.BQ on the slice arguments; no clone step here.
		/// </summary>
		public virtual void SetKeyStoreBytes(byte[] value,int offset,int length) {
			try {
				message.GetCertificate().H((byte[])(ByteConverter.BQ(value, (int)(offset), (int)(length))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Text form goes through ByteConverter.sQ before reaching H.
		/// </summary>
		public virtual void SetKeyStoreText(string value) {
			try {
				message.GetCertificate().H((byte[])(ByteConverter.sQ((string)(value))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the key object's password through ddB, which takes no argument here, unlike the
		/// message-level ddB used by GetAttribute.
		/// </summary>
		public virtual string GetKeyStorePassword() {
			string result = (string)(message.GetCertificate().ddB());
			return result;
		}
		public virtual void SetKeyStorePassword(string value) {
			try {
				message.GetCertificate().X((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw store type index with no validation.
		/// </summary>
		public virtual int GetKeyStoreTypeIndex() {
			int result = (int)(message.GetCertificate().ddN());
			return result;
		}
		/// <summary>
		/// Labels cover 0 through 23 and 99; for example 4 gives "JKSFILE". Any other value, such
		/// as 24 or a negative number, throws and is reported as ClientException.
		/// </summary>
		public virtual string GetKeyStoreTypeName() {
			int index;
			
			try {
				index = this.GetKeyStoreTypeIndex();
				switch(index) {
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
					// 99 is the only value above 23 that maps to a label, so the table is not
					// contiguous.
					case 99:
						return "AUTO";
					default:
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Writes through n on the key object with no range check; only the name setter limits
		/// values to the labelled set.
		/// </summary>
		public virtual void SetKeyStoreTypeIndex(int value) {
			try {
				message.GetCertificate().n((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Case-insensitive lookup of the same 25 labels the name getter returns, so a label read
		/// from GetKeyStoreTypeName can be passed back unchanged.
		/// </summary>
		public virtual void SetKeyStoreTypeName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				// For example "pfxblob" becomes "PFXBLOB" and selects index 3.
				switch ((value).ToUpper()) 
				{
					case "USER" :
					this.SetKeyStoreTypeIndex((int)(0));
					break;
					case "MACHINE" :
					this.SetKeyStoreTypeIndex((int)(1));
					break;
					case "PFXFILE" :
					this.SetKeyStoreTypeIndex((int)(2));
					break;
					case "PFXBLOB" :
					this.SetKeyStoreTypeIndex((int)(3));
					break;
					case "JKSFILE" :
					this.SetKeyStoreTypeIndex((int)(4));
					break;
					case "JKSBLOB" :
					this.SetKeyStoreTypeIndex((int)(5));
					break;
					case "PEMKEY_FILE" :
					this.SetKeyStoreTypeIndex((int)(6));
					break;
					case "PEMKEY_BLOB" :
					this.SetKeyStoreTypeIndex((int)(7));
					break;
					case "PUBLIC_KEY_FILE" :
					this.SetKeyStoreTypeIndex((int)(8));
					break;
					case "PUBLIC_KEY_BLOB" :
					this.SetKeyStoreTypeIndex((int)(9));
					break;
					case "SSHPUBLIC_KEY_BLOB" :
					this.SetKeyStoreTypeIndex((int)(10));
					break;
					case "P7BFILE" :
					this.SetKeyStoreTypeIndex((int)(11));
					break;
					case "P7BBLOB" :
					this.SetKeyStoreTypeIndex((int)(12));
					break;
					case "SSHPUBLIC_KEY_FILE" :
					this.SetKeyStoreTypeIndex((int)(13));
					break;
					case "PPKFILE" :
					this.SetKeyStoreTypeIndex((int)(14));
					break;
					case "PPKBLOB" :
					this.SetKeyStoreTypeIndex((int)(15));
					break;
					case "XMLFILE" :
					this.SetKeyStoreTypeIndex((int)(16));
					break;
					case "XMLBLOB" :
					this.SetKeyStoreTypeIndex((int)(17));
					break;
					case "JWKFILE" :
					this.SetKeyStoreTypeIndex((int)(18));
					break;
					case "JWKBLOB" :
					this.SetKeyStoreTypeIndex((int)(19));
					break;
					case "SECURITY_KEY" :
					this.SetKeyStoreTypeIndex((int)(20));
					break;
					case "BCFKSFILE" :
					this.SetKeyStoreTypeIndex((int)(21));
					break;
					case "BCFKSBLOB" :
					this.SetKeyStoreTypeIndex((int)(22));
					break;
					case "PKCS11" :
					this.SetKeyStoreTypeIndex((int)(23));
					break;
					case "AUTO" :
					// "AUTO" writes 99, not 24, matching the getter's table.
					this.SetKeyStoreTypeIndex((int)(99));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads dWh on the key object; this is a different object from the message whose dWh list
		/// the store-value methods index.
		/// </summary>
		public virtual string GetKeyStoreLocation() {
			string result = (string)(message.GetCertificate().dWh());
			return result;
		}
		public virtual void SetKeyStoreLocation(string value) {
			try {
				message.GetCertificate().U((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyId() {
			string result = (string)(message.GetCertificate().dda());
			return result;
		}
		public virtual string GetKeyIssuerId() {
			string result = (string)(message.GetCertificate().dWo());
			return result;
		}
		public virtual string GetKeyIssuerName() {
			string result = (string)(message.GetCertificate().dWp());
			return result;
		}
		public virtual string GetKeySignatureAlgorithm() {
			string result = (string)(message.GetCertificate().dWv());
			return result;
		}
		public virtual string GetKeySignatureOid() {
			string result = (string)(message.GetCertificate().dWz());
			return result;
		}
		public virtual void SetKeySignatureOid(string value) {
			try {
				message.GetCertificate().b((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Flags are read and written as a plain integer; no bit meanings are checked here.
		/// </summary>
		public virtual int GetKeyFlags() {
			int result = (int)(message.GetCertificate().dim());
			return result;
		}
		public virtual void SetKeyFlags(int value) {
			try {
				message.GetCertificate().nV((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetKeyDistinguishedName() {
			string result = (string)(message.GetCertificate().did());
			return result;
		}
		/// <summary>
		/// Write-only in this class: the value goes to oM and no matching getter exists here.
		/// </summary>
		public virtual void SetProtocolOption(string value) {
			try {
				message.oM((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads po; SetEmbedded writes through dWd.
		/// </summary>
		public virtual bool IsEmbedded() {
			bool result = (bool)(message.po());
			return result;
		}
		public virtual void SetEmbedded(bool value) {
			try {
				message.dWd((bool)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qT; SetRealm writes through oG, the member the constructor seeds.
		/// </summary>
		public virtual string GetRealm() {
			string result = (string)(message.qT());
			return result;
		}
		public virtual void SetRealm(string value) {
			try {
				message.oG((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the message's GetContent result; the setter below writes through the message's
		/// SetPassword.
		/// </summary>
		public virtual string GetEncryptionAlgorithm() {
			string result = (string)(message.GetContent());
			return result;
		}
		/// <summary>
		/// Same message member the constructor used to seed "3DES". This is separate from this
		/// class's SetPassword, which goes through ddv.
		/// </summary>
		public virtual void SetEncryptionAlgorithm(string value) {
			try {
				message.SetPassword((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Hands a new ResetRequest to wR; each call creates its own request object.
		/// </summary>
		public virtual void ClearCredentials() {
			try {
				message.wR(new ResetRequest());
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Precondition check for the proxy members, which call methods on Uy's result without
		/// testing it for null.
		/// </summary>
		public virtual bool HasNoProxy() {
			try {
				return message.Uy() == null;
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads M from the proxy object; the setter writes through D.
		/// </summary>
		public virtual bool GetProxyAutoDetect() {
			bool result = (bool)(message.Uy().M());
			return result;
		}
		public virtual void SetProxyAutoDetect(bool value) {
			try {
				message.Uy().D((bool)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw proxy type index; K with no argument reads, K with an int writes.
		/// </summary>
		public virtual int GetProxyTypeIndex() {
			int result = (int)(message.Uy().K());
			return result;
		}
		/// <summary>
		/// Maps 0 to 3 and 10; for example 3 gives "SOCKS5". Values 4 through 9 have no label and
		/// throw.
		/// </summary>
		public virtual string GetProxyTypeName() {
			int index;
			
			try {
				index = this.GetProxyTypeIndex();
				switch(index) {
					case 0:
						return "NONE";
					case 1:
						return "TUNNEL";
					case 2:
						return "SOCKS4";
					case 3:
						return "SOCKS5";
					// SOCKS4A uses 10, leaving a gap after 3.
					case 10:
						return "SOCKS4A";
					default:
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetProxyTypeIndex(int value) {
			try {
				message.Uy().K((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Case-insensitive; "socks4a" becomes "SOCKS4A" and selects 10.
		/// </summary>
		public virtual void SetProxyTypeName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				switch ((value).ToUpper()) 
				{
					case "NONE" :
					SetProxyTypeIndex((int)(0));
					break;
					case "TUNNEL" :
					SetProxyTypeIndex((int)(1));
					break;
					case "SOCKS4" :
					SetProxyTypeIndex((int)(2));
					break;
					case "SOCKS5" :
					SetProxyTypeIndex((int)(3));
					break;
					case "SOCKS4A" :
					SetProxyTypeIndex((int)(10));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads f from the proxy object; SetProxyPassword writes through n.
		/// </summary>
		public virtual string GetProxyPassword() {
			string result = (string)(message.Uy().f());
			return result;
		}
		public virtual void SetProxyPassword(string value) {
			try {
				message.Uy().n((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads L from the proxy object; SetProxyHost writes through G.
		/// </summary>
		public virtual string GetProxyHost() {
			string result = (string)(message.Uy().L());
			return result;
		}
		public virtual void SetProxyHost(string value) {
			try {
				message.Uy().G((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Port is a plain int; no range check is done in this class.
		/// </summary>
		public virtual int GetProxyPort() {
			int result = (int)(message.Uy().t());
			return result;
		}
		public virtual void SetProxyPort(int value) {
			try {
				message.Uy().c((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads b from the proxy object; SetProxyUser writes through I.
		/// </summary>
		public virtual string GetProxyUser() {
			string result = (string)(message.Uy().b());
			return result;
		}
		public virtual void SetProxyUser(string value) {
			try {
				message.Uy().I((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qd; SetLocalHost writes through TD, the member the constructor seeds.
		/// </summary>
		public virtual string GetLocalHost() {
			string result = (string)(message.qd());
			return result;
		}
		public virtual void SetLocalHost(string value) {
			try {
				message.TD((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls dWQ with no argument, an overload of the member that takes an int and backs
		/// SetAuthenticationMethodIndex.
		/// </summary>
		public virtual string GetAuthorizationId() {
			string result = (string)(message.dWQ());
			return result;
		}
		/// <summary>
		/// Writes through bp; the read side is the no-argument dWQ above.
		/// </summary>
		public virtual void SetAuthorizationId(string value) {
			try {
				message.bp((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The cast to EngineSession makes the call resolve against EngineSession's s member, and
		/// it requires the message to be an EngineSession.
		/// </summary>
		public virtual bool IsActive() {
			bool result = (bool)(((EngineSession)message).s());
			return result;
		}
		/// <summary>
		/// Reads the IndexedItem at the index in message.dWS(); returns L's array without a clone
		/// and without exception wrapping.
		/// </summary>
		public virtual byte[] GetPartBytes(int index) {
			byte[] result = (byte[])(((IndexedItem)message.dWS()[index]).L());
			return result;
		}
		/// <summary>
		/// Unlike GetPartBytes this is wrapped: the item's bytes and message.ov() are passed
		/// together to TextCodec2.n.
		/// </summary>
		public virtual string GetPartText(int index) {
			try {
				return (string)(TextCodec2.n(((IndexedItem)message.dWS()[index]).L(), message.ov()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetPartBytes(int index,byte[] value) {
			try {
				((IndexedItem)message.dWS()[index]).I((byte[])(value == null ? (byte[])null : (byte[])value.Clone()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Slice form via ByteConverter.BQ with no clone step here.
		/// </summary>
		public virtual void SetPartBytes(int index,byte[] value,int offset,int length) {
			try {
				((IndexedItem)message.dWS()[index]).I((byte[])(ByteConverter.BQ(value, (int)(offset), (int)(length))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetPartText(int index,string value) {
			try {
				((IndexedItem)message.dWS()[index]).I((byte[])(ByteConverter.sQ((string)(value))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Name, FileName and ContentType are separate fields of the same indexed part, read
		/// through s, M and V.
		/// </summary>
		public virtual string GetPartName(int index) {
			string result = (string)(((IndexedItem)message.dWS()[index]).s());
			return result;
		}
		/// <summary>
		/// Writes the part name through U on the indexed item.
		/// </summary>
		public virtual void SetPartName(int index,string value) {
			try {
				((IndexedItem)message.dWS()[index]).U((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetPartFileName(int index) {
			string result = (string)(((IndexedItem)message.dWS()[index]).M());
			return result;
		}
		/// <summary>
		/// Writes the file name through f on the indexed item.
		/// </summary>
		public virtual void SetPartFileName(int index,string value) {
			try {
				((IndexedItem)message.dWS()[index]).f((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetPartContentType(int index) {
			string result = (string)(((IndexedItem)message.dWS()[index]).V());
			return result;
		}
		/// <summary>
		/// Writes the content type through t on the indexed item.
		/// </summary>
		public virtual void SetPartContentType(int index,string value) {
			try {
				((IndexedItem)message.dWS()[index]).t((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw priority index from qs with no validation.
		/// </summary>
		public virtual int GetPriorityIndex() {
			int result = (int)(message.qs());
			return result;
		}
		/// <summary>
		/// Maps 0 to 3; in this table "NORMAL" is 2, whereas in the sensitivity table it is 1.
		/// </summary>
		public virtual string GetPriorityName() {
			int index;
			
			try {
				index = GetPriorityIndex();
				switch(index) {
					case 0:
						return "UNSPECIFIED";
					case 1:
						return "HIGH";
					case 2:
						return "NORMAL";
					case 3:
						return "LOW";
					default:
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Writes through oL, the same member the constructor seeds with 0.
		/// </summary>
		public virtual void SetPriorityIndex(int value) {
			try {
				message.oL((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "high" becomes "HIGH" and writes 1.
		/// </summary>
		public virtual void SetPriorityName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				switch ((value).ToUpper()) 
				{
					case "UNSPECIFIED" :
					this.SetPriorityIndex((int)(0));
					break;
					case "HIGH" :
					this.SetPriorityIndex((int)(1));
					break;
					case "NORMAL" :
					this.SetPriorityIndex((int)(2));
					break;
					case "LOW" :
					this.SetPriorityIndex((int)(3));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads and, below, writes through the message's own IsCompressed and SetCompressed; the
		/// constructor starts it at true.
		/// </summary>
		public virtual bool IsCompressed() {
			bool result = (bool)(message.IsCompressed());
			return result;
		}
		public virtual void SetCompressed(bool value) {
			try {
				message.SetCompressed((bool)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The value comes from message.IsValid(), while SetDetached writes through the message's
		/// SetDetached.
		/// </summary>
		public virtual bool IsDetached() {
			bool result = (bool)(message.IsValid());
			return result;
		}
		public virtual void SetDetached(bool value) {
			try {
				message.SetDetached((bool)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Read-only here: zm has no matching setter in this class.
		/// </summary>
		public virtual string GetStatus() {
			string result = (string)(message.zm());
			return result;
		}
		/// <summary>
		/// Reads pY; the setter writes through ddv, a separate member from the message's
		/// SetPassword used for the encryption setting.
		/// </summary>
		public virtual string GetPassword() {
			string result = (string)(message.pY());
			return result;
		}
		public virtual void SetPassword(string value) {
			try {
				message.ddv((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Mode is a plain integer with no name table or range check.
		/// </summary>
		public virtual int GetMode() {
			int result = (int)(message.qu());
			return result;
		}
		public virtual void SetMode(int value) {
			try {
				message.TH((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qC; SetSessionFile writes through TM, which the constructor seeds.
		/// </summary>
		public virtual string GetSessionFile() {
			string result = (string)(message.qC());
			return result;
		}
		public virtual void SetSessionFile(string value) {
			try {
				message.TM((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qA; the setter writes through TI, which the constructor does not seed.
		/// </summary>
		public virtual string GetSessionPassword() {
			string result = (string)(message.qA());
			return result;
		}
		public virtual void SetSessionPassword(string value) {
			try {
				message.TI((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the message's own dWB, not the key object's dWB used by GetKeyEncoded; the setter
		/// writes through Z with a string.
		/// </summary>
		public virtual string GetSessionId() {
			string result = (string)(message.dWB());
			return result;
		}
		public virtual void SetSessionId(string value) {
			try {
				message.Z((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qv; SetSecret writes through os.
		/// </summary>
		public virtual string GetSecret() {
			string result = (string)(message.qv());
			return result;
		}
		public virtual void SetSecret(string value) {
			try {
				message.os((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Z with no argument returns the settings list, a different overload from the Z taking a
		/// string that SetSessionId calls. Value, Type, Name and Code are four fields of one
		/// SettingsItem.
		/// </summary>
		public virtual string GetSettingValue(int index) {
			string result = (string)(((SettingsItem)message.Z()[index]).dWh());
			return result;
		}
		/// <summary>
		/// Writes through O on the indexed SettingsItem; only EdiException is converted.
		/// </summary>
		public virtual void SetSettingValue(int index,string value) {
			try {
				((SettingsItem)message.Z()[index]).O((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetSettingType(int index) {
			string result = (string)(((SettingsItem)message.Z()[index]).dWg());
			return result;
		}
		public virtual void SetSettingType(int index,string value) {
			try {
				((SettingsItem)message.Z()[index]).j((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetSettingName(int index) {
			string result = (string)(((SettingsItem)message.Z()[index]).dWk());
			return result;
		}
		public virtual void SetSettingName(int index,string value) {
			try {
				((SettingsItem)message.Z()[index]).I((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Code is an integer field read through dWR on the item.
		/// </summary>
		public virtual int GetSettingCode(int index) {
			int result = (int)(((SettingsItem)message.Z()[index]).dWR());
			return result;
		}
		public virtual void SetSettingCode(int index,int value) {
			try {
				((SettingsItem)message.Z()[index]).c((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads ddp; SetLastError writes through dhh, which the constructor seeds.
		/// </summary>
		public virtual string GetLastError() {
			string result = (string)(message.ddp());
			return result;
		}
		public virtual void SetLastError(string value) {
			try {
				message.dhh((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the message's GetOutput; the setter writes through Tq.
		/// </summary>
		public virtual string GetOutput() {
			string result = (string)(message.GetOutput());
			return result;
		}
		public virtual void SetOutput(string value) {
			try {
				message.Tq((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads dWE; SetHtml writes through bh, which the constructor sets to true.
		/// </summary>
		public virtual bool IsHtml() {
			bool result = (bool)(message.dWE());
			return result;
		}
		public virtual void SetHtml(bool value) {
			try {
				message.bh((bool)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qq; SetHtmlBody writes through TU.
		/// </summary>
		public virtual string GetHtmlBody() {
			string result = (string)(message.qq());
			return result;
		}
		public virtual void SetHtmlBody(string value) {
			try {
				message.TU((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw sensitivity index from qI.
		/// </summary>
		public virtual int GetSensitivityIndex() {
			int result = (int)(message.qI());
			return result;
		}
		/// <summary>
		/// Maps 0 to 3; for example 3 gives "NON_URGENT". Any other value throws and is reported as
		/// ClientException.
		/// </summary>
		public virtual string GetSensitivityName() {
			int index;
			
			try {
				index = GetSensitivityIndex();
				switch(index) {
					case 0:
						return "UNSPECIFIED";
					case 1:
						return "NORMAL";
					case 2:
						return "URGENT";
					case 3:
						return "NON_URGENT";
					default:
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetSensitivityIndex(int value) {
			try {
				message.on((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "non_urgent" becomes "NON_URGENT" and writes 3.
		/// </summary>
		public virtual void SetSensitivityName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				switch ((value).ToUpper()) 
				{
					case "UNSPECIFIED" :
					SetSensitivityIndex((int)(0));
					break;
					case "NORMAL" :
					SetSensitivityIndex((int)(1));
					break;
					case "URGENT" :
					SetSensitivityIndex((int)(2));
					break;
					case "NON_URGENT" :
					SetSensitivityIndex((int)(3));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qB; SetMessageId writes through oI.
		/// </summary>
		public virtual string GetMessageId() {
			string result = (string)(message.qB());
			return result;
		}
		public virtual void SetMessageId(string value) {
			try {
				message.oI((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qN; SetExtraHeaders writes through Ts.
		/// </summary>
		public virtual string GetExtraHeaders() {
			string result = (string)(message.qN());
			return result;
		}
		public virtual void SetExtraHeaders(string value) {
			try {
				message.Ts((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads ql; SetThreadIndex writes through Tn.
		/// </summary>
		public virtual string GetThreadIndex() {
			string result = (string)(message.ql());
			return result;
		}
		public virtual void SetThreadIndex(string value) {
			try {
				message.Tn((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw visibility index from qe.
		/// </summary>
		public virtual int GetVisibilityIndex() {
			int result = (int)(message.qe());
			return result;
		}
		/// <summary>
		/// Maps 0 to 3; for example 2 gives "PRIVATE".
		/// </summary>
		public virtual string GetVisibilityName() {
			int index;
			
			try {
				index = this.GetVisibilityIndex();
				switch(index) {
					case 0:
						return "UNSPECIFIED";
					case 1:
						return "PERSONAL";
					case 2:
						return "PRIVATE";
					case 3:
						return "COMPANY_CONFIDENTIAL";
					default:
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetVisibilityIndex(int value) {
			try {
				message.oc((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "company_confidential" becomes "COMPANY_CONFIDENTIAL" and writes 3.
		/// </summary>
		public virtual void SetVisibilityName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				switch ((value).ToUpper()) 
				{
					case "UNSPECIFIED" :
					this.SetVisibilityIndex((int)(0));
					break;
					case "PERSONAL" :
					this.SetVisibilityIndex((int)(1));
					break;
					case "PRIVATE" :
					this.SetVisibilityIndex((int)(2));
					break;
					case "COMPANY_CONFIDENTIAL" :
					this.SetVisibilityIndex((int)(3));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads the message's GetName; the constructor seeds it with "SHA256" through SetName.
		/// </summary>
		public virtual string GetName() {
			string result = (string)(message.GetName());
			return result;
		}
		public virtual void SetName(string value) {
			try {
				message.SetName((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The message-key group mirrors the Key group but adds through ddY with a KeyMaterial and
		/// reads through pu. ddY is overloaded: with no argument it is what Process calls.
		/// </summary>
		public virtual void AddEmptyMessageKey() {
			try {
				message.ddY(new KeyMaterial());
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddMessageKeyFromString(string value) {
			try {
				message.ddY(new KeyMaterial((string)(value)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Clones the array, null-safe, before building the KeyMaterial.
		/// </summary>
		public virtual void AddMessageKeyFromBytes(byte[] value) {
			try {
				message.ddY(new KeyMaterial((byte[])(value == null ? (byte[])null : (byte[])value.Clone())));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddMessageKey(int storeType,string store,string password,string subject) {
			try {
				message.ddY(new KeyMaterial((int)(storeType), (string)(store), (string)(password), (string)(subject)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddMessageKey(int storeType,string store,string password,string subject,string configuration) {
			try {
				message.ddY(new KeyMaterial((int)(storeType), (string)(store), (string)(password), (string)(subject), (string)(configuration)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddMessageKey(int storeType,string store,string password,byte[] encoded) {
			try {
				message.ddY(new KeyMaterial((int)(storeType), (string)(store), (string)(password), (byte[])(encoded == null ? (byte[])null : (byte[])encoded.Clone())));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Byte-array store forms clone the store array; strings pass through unchanged.
		/// </summary>
		public virtual void AddMessageKey(int storeType,byte[] store,string password,string subject) {
			try {
				message.ddY(new KeyMaterial((int)(storeType), (byte[])(store == null ? (byte[])null : (byte[])store.Clone()), (string)(password), (string)(subject)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddMessageKey(int storeType,byte[] store,string password,string subject,string configuration) {
			try {
				message.ddY(new KeyMaterial((int)(storeType), (byte[])(store == null ? (byte[])null : (byte[])store.Clone()), (string)(password), (string)(subject), (string)(configuration)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both arrays are cloned separately.
		/// </summary>
		public virtual void AddMessageKey(int storeType,byte[] store,string password,byte[] encoded) {
			try {
				message.ddY(new KeyMaterial((int)(storeType), (byte[])(store == null ? (byte[])null : (byte[])store.Clone()), (string)(password), (byte[])(encoded == null ? (byte[])null : (byte[])encoded.Clone())));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Precondition check for the MessageKey members, which call methods on pu's result without
		/// a null test.
		/// </summary>
		public virtual bool HasNoMessageKey() {
			try {
				return message.pu() == null;
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetMessageKeySubject() {
			string result = (string)(message.pu().dWW());
			return result;
		}
		public virtual byte[] GetMessageKeyBytes() {
			byte[] result = (byte[])(message.pu().ddu());
			return result;
		}
		/// <summary>
		/// Clones before K, as in the Key group.
		/// </summary>
		public virtual void SetMessageKeyBytes(byte[] value) {
			try {
				message.pu().K((byte[])(value == null ? (byte[])null : (byte[])value.Clone()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Slice form via ByteConverter.BQ with no clone step here.
		/// </summary>
		public virtual void SetMessageKeyBytes(byte[] value,int offset,int length) {
			try {
				message.pu().K((byte[])(ByteConverter.BQ(value, (int)(offset), (int)(length))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetMessageKeyText(string value) {
			try {
				message.pu().K((byte[])(ByteConverter.sQ((string)(value))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetMessageKeyFingerprint() {
			string result = (string)(message.pu().dWi());
			return result;
		}
		public virtual string GetMessageKeyAlias() {
			string result = (string)(message.pu().dWm());
			return result;
		}
		/// <summary>
		/// y is the same member that SetHashAlgorithm calls on the Key group's object.
		/// </summary>
		public virtual void SetMessageKeyAlias(string value) {
			try {
				message.pu().y((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetMessageKeyIssuer() {
			string result = (string)(message.pu().dih());
			return result;
		}
		public virtual string GetMessageKeySerial() {
			string result = (string)(message.pu().dik());
			return result;
		}
		public virtual string GetMessageKeyValidFrom() {
			string result = (string)(message.pu().diR());
			return result;
		}
		public virtual string GetMessageKeyValidTo() {
			string result = (string)(message.pu().dWR());
			return result;
		}
		public virtual string GetMessageKeyEncoded() {
			string result = (string)(message.pu().dWB());
			return result;
		}
		public virtual bool GetMessageKeyHasPrivateKey() {
			bool result = (bool)(message.pu().dWS());
			return result;
		}
		public virtual string GetMessageKeyUsage() {
			string result = (string)(message.pu().dWl());
			return result;
		}
		public virtual string GetMessageKeyThumbprint() {
			string result = (string)(message.pu().dWN());
			return result;
		}
		public virtual string GetMessageKeyAlgorithm() {
			string result = (string)(message.pu().dWx());
			return result;
		}
		/// <summary>
		/// j is the same member SetCipherAlgorithm calls on the Key group's object.
		/// </summary>
		public virtual void SetMessageKeyAlgorithm(string value) {
			try {
				message.pu().j((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetMessageKeyBitLength() {
			int result = (int)(message.pu().dWY());
			return result;
		}
		public virtual string GetMessageKeyPublicData() {
			string result = (string)(message.pu().dWa());
			return result;
		}
		public virtual string GetMessageKeyDescription() {
			string result = (string)(message.pu().dWF());
			return result;
		}
		/// <summary>
		/// Reads ddS; the three setters below write through H.
		/// </summary>
		public virtual byte[] GetMessageKeyStoreBytes() {
			byte[] result = (byte[])(message.pu().ddS());
			return result;
		}
		public virtual void SetMessageKeyStoreBytes(byte[] value) {
			try {
				message.pu().H((byte[])(value == null ? (byte[])null : (byte[])value.Clone()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetMessageKeyStoreBytes(byte[] value,int offset,int length) {
			try {
				message.pu().H((byte[])(ByteConverter.BQ(value, (int)(offset), (int)(length))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetMessageKeyStoreText(string value) {
			try {
				message.pu().H((byte[])(ByteConverter.sQ((string)(value))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetMessageKeyStorePassword() {
			string result = (string)(message.pu().ddB());
			return result;
		}
		public virtual void SetMessageKeyStorePassword(string value) {
			try {
				message.pu().X((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw index from ddN on the message key.
		/// </summary>
		public virtual int GetMessageKeyStoreTypeIndex() {
			int result = (int)(message.pu().ddN());
			return result;
		}
		/// <summary>
		/// Same 25-label table as GetKeyStoreTypeName, including the jump from 23 to 99.
		/// </summary>
		public virtual string GetMessageKeyStoreTypeName() {
			int index;
			
			try {
				index = GetMessageKeyStoreTypeIndex();
				switch(index) {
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
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// No range check; only the name setter restricts values.
		/// </summary>
		public virtual void SetMessageKeyStoreTypeIndex(int value) {
			try {
				message.pu().n((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "jwkblob" becomes "JWKBLOB" and writes 19.
		/// </summary>
		public virtual void SetMessageKeyStoreTypeName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				switch ((value).ToUpper()) 
				{
					case "USER" :
					SetMessageKeyStoreTypeIndex((int)(0));
					break;
					case "MACHINE" :
					SetMessageKeyStoreTypeIndex((int)(1));
					break;
					case "PFXFILE" :
					SetMessageKeyStoreTypeIndex((int)(2));
					break;
					case "PFXBLOB" :
					SetMessageKeyStoreTypeIndex((int)(3));
					break;
					case "JKSFILE" :
					SetMessageKeyStoreTypeIndex((int)(4));
					break;
					case "JKSBLOB" :
					SetMessageKeyStoreTypeIndex((int)(5));
					break;
					case "PEMKEY_FILE" :
					SetMessageKeyStoreTypeIndex((int)(6));
					break;
					case "PEMKEY_BLOB" :
					SetMessageKeyStoreTypeIndex((int)(7));
					break;
					case "PUBLIC_KEY_FILE" :
					SetMessageKeyStoreTypeIndex((int)(8));
					break;
					case "PUBLIC_KEY_BLOB" :
					SetMessageKeyStoreTypeIndex((int)(9));
					break;
					case "SSHPUBLIC_KEY_BLOB" :
					SetMessageKeyStoreTypeIndex((int)(10));
					break;
					case "P7BFILE" :
					SetMessageKeyStoreTypeIndex((int)(11));
					break;
					case "P7BBLOB" :
					SetMessageKeyStoreTypeIndex((int)(12));
					break;
					case "SSHPUBLIC_KEY_FILE" :
					SetMessageKeyStoreTypeIndex((int)(13));
					break;
					case "PPKFILE" :
					SetMessageKeyStoreTypeIndex((int)(14));
					break;
					case "PPKBLOB" :
					SetMessageKeyStoreTypeIndex((int)(15));
					break;
					case "XMLFILE" :
					SetMessageKeyStoreTypeIndex((int)(16));
					break;
					case "XMLBLOB" :
					SetMessageKeyStoreTypeIndex((int)(17));
					break;
					case "JWKFILE" :
					SetMessageKeyStoreTypeIndex((int)(18));
					break;
					case "JWKBLOB" :
					SetMessageKeyStoreTypeIndex((int)(19));
					break;
					case "SECURITY_KEY" :
					SetMessageKeyStoreTypeIndex((int)(20));
					break;
					case "BCFKSFILE" :
					SetMessageKeyStoreTypeIndex((int)(21));
					break;
					case "BCFKSBLOB" :
					SetMessageKeyStoreTypeIndex((int)(22));
					break;
					case "PKCS11" :
					SetMessageKeyStoreTypeIndex((int)(23));
					break;
					case "AUTO" :
					SetMessageKeyStoreTypeIndex((int)(99));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads dWh on the message key object, not the message's settings list.
		/// </summary>
		public virtual string GetMessageKeyStoreLocation() {
			string result = (string)(message.pu().dWh());
			return result;
		}
		public virtual void SetMessageKeyStoreLocation(string value) {
			try {
				message.pu().U((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetMessageKeyId() {
			string result = (string)(message.pu().dda());
			return result;
		}
		public virtual string GetMessageKeyIssuerId() {
			string result = (string)(message.pu().dWo());
			return result;
		}
		public virtual string GetMessageKeyIssuerName() {
			string result = (string)(message.pu().dWp());
			return result;
		}
		public virtual string GetMessageKeySignatureAlgorithm() {
			string result = (string)(message.pu().dWv());
			return result;
		}
		public virtual string GetMessageKeySignatureOid() {
			string result = (string)(message.pu().dWz());
			return result;
		}
		public virtual void SetMessageKeySignatureOid(string value) {
			try {
				message.pu().b((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Flags are read and written as a plain integer.
		/// </summary>
		public virtual int GetMessageKeyFlags() {
			int result = (int)(message.pu().dim());
			return result;
		}
		public virtual void SetMessageKeyFlags(int value) {
			try {
				message.pu().nV((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetMessageKeyDistinguishedName() {
			string result = (string)(message.pu().did());
			return result;
		}
		/// <summary>
		/// The note-key group adds through sQ with a KeyMaterial and reads through UJ; this sQ is a
		/// member of the message, separate from ByteConverter.sQ used by the text setters.
		/// </summary>
		public virtual void AddEmptyNoteKey() {
			try {
				message.sQ(new KeyMaterial());
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddNoteKeyFromString(string value) {
			try {
				message.sQ(new KeyMaterial((string)(value)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Clones the array, null-safe, before building the KeyMaterial.
		/// </summary>
		public virtual void AddNoteKeyFromBytes(byte[] value) {
			try {
				message.sQ(new KeyMaterial((byte[])(value == null ? (byte[])null : (byte[])value.Clone())));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddNoteKey(int storeType,string store,string password,string subject) {
			try {
				message.sQ(new KeyMaterial((int)(storeType), (string)(store), (string)(password), (string)(subject)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddNoteKey(int storeType,string store,string password,string subject,string configuration) {
			try {
				message.sQ(new KeyMaterial((int)(storeType), (string)(store), (string)(password), (string)(subject), (string)(configuration)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddNoteKey(int storeType,string store,string password,byte[] encoded) {
			try {
				message.sQ(new KeyMaterial((int)(storeType), (string)(store), (string)(password), (byte[])(encoded == null ? (byte[])null : (byte[])encoded.Clone())));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Byte-array store forms clone the store array; strings pass through unchanged.
		/// </summary>
		public virtual void AddNoteKey(int storeType,byte[] store,string password,string subject) {
			try {
				message.sQ(new KeyMaterial((int)(storeType), (byte[])(store == null ? (byte[])null : (byte[])store.Clone()), (string)(password), (string)(subject)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void AddNoteKey(int storeType,byte[] store,string password,string subject,string configuration) {
			try {
				message.sQ(new KeyMaterial((int)(storeType), (byte[])(store == null ? (byte[])null : (byte[])store.Clone()), (string)(password), (string)(subject), (string)(configuration)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Both arrays are cloned separately.
		/// </summary>
		public virtual void AddNoteKey(int storeType,byte[] store,string password,byte[] encoded) {
			try {
				message.sQ(new KeyMaterial((int)(storeType), (byte[])(store == null ? (byte[])null : (byte[])store.Clone()), (string)(password), (byte[])(encoded == null ? (byte[])null : (byte[])encoded.Clone())));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Precondition check for the NoteKey members, which dereference UJ's result directly.
		/// </summary>
		public virtual bool HasNoNoteKey() {
			try {
				return message.UJ() == null;
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetNoteKeySubject() {
			string result = (string)(message.UJ().dWW());
			return result;
		}
		public virtual byte[] GetNoteKeyBytes() {
			byte[] result = (byte[])(message.UJ().ddu());
			return result;
		}
		/// <summary>
		/// Clones before K.
		/// </summary>
		public virtual void SetNoteKeyBytes(byte[] value) {
			try {
				message.UJ().K((byte[])(value == null ? (byte[])null : (byte[])value.Clone()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Slice form via ByteConverter.BQ with no clone step here.
		/// </summary>
		public virtual void SetNoteKeyBytes(byte[] value,int offset,int length) {
			try {
				message.UJ().K((byte[])(ByteConverter.BQ(value, (int)(offset), (int)(length))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetNoteKeyText(string value) {
			try {
				message.UJ().K((byte[])(ByteConverter.sQ((string)(value))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetNoteKeyFingerprint() {
			string result = (string)(message.UJ().dWi());
			return result;
		}
		public virtual string GetNoteKeyAlias() {
			string result = (string)(message.UJ().dWm());
			return result;
		}
		/// <summary>
		/// Writes the alias through y, the same member used by the other key groups.
		/// </summary>
		public virtual void SetNoteKeyAlias(string value) {
			try {
				message.UJ().y((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetNoteKeyIssuer() {
			string result = (string)(message.UJ().dih());
			return result;
		}
		public virtual string GetNoteKeySerial() {
			string result = (string)(message.UJ().dik());
			return result;
		}
		public virtual string GetNoteKeyValidFrom() {
			string result = (string)(message.UJ().diR());
			return result;
		}
		public virtual string GetNoteKeyValidTo() {
			string result = (string)(message.UJ().dWR());
			return result;
		}
		public virtual string GetNoteKeyEncoded() {
			string result = (string)(message.UJ().dWB());
			return result;
		}
		public virtual bool GetNoteKeyHasPrivateKey() {
			bool result = (bool)(message.UJ().dWS());
			return result;
		}
		public virtual string GetNoteKeyUsage() {
			string result = (string)(message.UJ().dWl());
			return result;
		}
		public virtual string GetNoteKeyThumbprint() {
			string result = (string)(message.UJ().dWN());
			return result;
		}
		public virtual string GetNoteKeyAlgorithm() {
			string result = (string)(message.UJ().dWx());
			return result;
		}
		/// <summary>
		/// Writes through j, the same member used by the other key groups.
		/// </summary>
		public virtual void SetNoteKeyAlgorithm(string value) {
			try {
				message.UJ().j((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetNoteKeyBitLength() {
			int result = (int)(message.UJ().dWY());
			return result;
		}
		public virtual string GetNoteKeyPublicData() {
			string result = (string)(message.UJ().dWa());
			return result;
		}
		public virtual string GetNoteKeyDescription() {
			string result = (string)(message.UJ().dWF());
			return result;
		}
		public virtual byte[] GetNoteKeyStoreBytes() {
			byte[] result = (byte[])(message.UJ().ddS());
			return result;
		}
		/// <summary>
		/// Clones before H.
		/// </summary>
		public virtual void SetNoteKeyStoreBytes(byte[] value) {
			try {
				message.UJ().H((byte[])(value == null ? (byte[])null : (byte[])value.Clone()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetNoteKeyStoreBytes(byte[] value,int offset,int length) {
			try {
				message.UJ().H((byte[])(ByteConverter.BQ(value, (int)(offset), (int)(length))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetNoteKeyStoreText(string value) {
			try {
				message.UJ().H((byte[])(ByteConverter.sQ((string)(value))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetNoteKeyStorePassword() {
			string result = (string)(message.UJ().ddB());
			return result;
		}
		public virtual void SetNoteKeyStorePassword(string value) {
			try {
				message.UJ().X((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw index from ddN on the note key.
		/// </summary>
		public virtual int GetNoteKeyStoreTypeIndex() {
			int result = (int)(message.UJ().ddN());
			return result;
		}
		/// <summary>
		/// Same 25-label table as the other key groups; for example 23 gives "PKCS11".
		/// </summary>
		public virtual string GetNoteKeyStoreTypeName() {
			int index;
			
			try {
				index = this.GetNoteKeyStoreTypeIndex();
				switch(index) {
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
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// No range check; only the name setter restricts values.
		/// </summary>
		public virtual void SetNoteKeyStoreTypeIndex(int value) {
			try {
				message.UJ().n((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "bcfksfile" becomes "BCFKSFILE" and writes 21.
		/// </summary>
		public virtual void SetNoteKeyStoreTypeName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				switch ((value).ToUpper()) 
				{
					case "USER" :
					SetNoteKeyStoreTypeIndex((int)(0));
					break;
					case "MACHINE" :
					SetNoteKeyStoreTypeIndex((int)(1));
					break;
					case "PFXFILE" :
					SetNoteKeyStoreTypeIndex((int)(2));
					break;
					case "PFXBLOB" :
					SetNoteKeyStoreTypeIndex((int)(3));
					break;
					case "JKSFILE" :
					SetNoteKeyStoreTypeIndex((int)(4));
					break;
					case "JKSBLOB" :
					SetNoteKeyStoreTypeIndex((int)(5));
					break;
					case "PEMKEY_FILE" :
					SetNoteKeyStoreTypeIndex((int)(6));
					break;
					case "PEMKEY_BLOB" :
					SetNoteKeyStoreTypeIndex((int)(7));
					break;
					case "PUBLIC_KEY_FILE" :
					SetNoteKeyStoreTypeIndex((int)(8));
					break;
					case "PUBLIC_KEY_BLOB" :
					SetNoteKeyStoreTypeIndex((int)(9));
					break;
					case "SSHPUBLIC_KEY_BLOB" :
					SetNoteKeyStoreTypeIndex((int)(10));
					break;
					case "P7BFILE" :
					SetNoteKeyStoreTypeIndex((int)(11));
					break;
					case "P7BBLOB" :
					SetNoteKeyStoreTypeIndex((int)(12));
					break;
					case "SSHPUBLIC_KEY_FILE" :
					SetNoteKeyStoreTypeIndex((int)(13));
					break;
					case "PPKFILE" :
					SetNoteKeyStoreTypeIndex((int)(14));
					break;
					case "PPKBLOB" :
					SetNoteKeyStoreTypeIndex((int)(15));
					break;
					case "XMLFILE" :
					SetNoteKeyStoreTypeIndex((int)(16));
					break;
					case "XMLBLOB" :
					SetNoteKeyStoreTypeIndex((int)(17));
					break;
					case "JWKFILE" :
					SetNoteKeyStoreTypeIndex((int)(18));
					break;
					case "JWKBLOB" :
					SetNoteKeyStoreTypeIndex((int)(19));
					break;
					case "SECURITY_KEY" :
					SetNoteKeyStoreTypeIndex((int)(20));
					break;
					case "BCFKSFILE" :
					SetNoteKeyStoreTypeIndex((int)(21));
					break;
					case "BCFKSBLOB" :
					SetNoteKeyStoreTypeIndex((int)(22));
					break;
					case "PKCS11" :
					SetNoteKeyStoreTypeIndex((int)(23));
					break;
					case "AUTO" :
					SetNoteKeyStoreTypeIndex((int)(99));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads dWh on the note key object.
		/// </summary>
		public virtual string GetNoteKeyStoreLocation() {
			string result = (string)(message.UJ().dWh());
			return result;
		}
		public virtual void SetNoteKeyStoreLocation(string value) {
			try {
				message.UJ().U((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetNoteKeyId() {
			string result = (string)(message.UJ().dda());
			return result;
		}
		public virtual string GetNoteKeyIssuerId() {
			string result = (string)(message.UJ().dWo());
			return result;
		}
		public virtual string GetNoteKeyIssuerName() {
			string result = (string)(message.UJ().dWp());
			return result;
		}
		public virtual string GetNoteKeySignatureAlgorithm() {
			string result = (string)(message.UJ().dWv());
			return result;
		}
		public virtual string GetNoteKeySignatureOid() {
			string result = (string)(message.UJ().dWz());
			return result;
		}
		public virtual void SetNoteKeySignatureOid(string value) {
			try {
				message.UJ().b((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetNoteKeyFlags() {
			int result = (int)(message.UJ().dim());
			return result;
		}
		/// <summary>
		/// Flags are written as a plain integer through nV.
		/// </summary>
		public virtual void SetNoteKeyFlags(int value) {
			try {
				message.UJ().nV((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetNoteKeyDistinguishedName() {
			string result = (string)(message.UJ().did());
			return result;
		}
		/// <summary>
		/// Reads pI; SetZipped writes through sa.
		/// </summary>
		public virtual bool IsZipped() {
			bool result = (bool)(message.pI());
			return result;
		}
		public virtual void SetZipped(bool value) {
			try {
				message.sa((bool)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw addressing mode index from Uw.
		/// </summary>
		public virtual int GetAddressingModeIndex() {
			int result = (int)(message.Uw());
			return result;
		}
		/// <summary>
		/// Maps 0 to 2; for example 1 gives "PLATFORM", and 3 throws.
		/// </summary>
		public virtual string GetAddressingModeName() {
			int index;
			
			try {
				index = this.GetAddressingModeIndex();
				switch(index) {
					case 0:
						return "AUTOMATIC";
					case 1:
						return "PLATFORM";
					case 2:
						return "INTERNAL";
					default:
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Takes the raw integer despite lacking the Index suffix the other index setters use; the
		/// constructor seeds it with 0.
		/// </summary>
		public virtual void SetAddressingMode(int value) {
			try {
				message.su((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "internal" becomes "INTERNAL" and writes 2.
		/// </summary>
		public virtual void SetAddressingModeName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				switch ((value).ToUpper()) 
				{
					case "AUTOMATIC" :
					this.SetAddressingMode((int)(0));
					break;
					case "PLATFORM" :
					this.SetAddressingMode((int)(1));
					break;
					case "INTERNAL" :
					this.SetAddressingMode((int)(2));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// No method in this class assigns the object UM returns; these members only test it, read
		/// it or change its fields.
		/// </summary>
		public virtual bool HasNoCertificateKey() {
			try {
				return message.UM() == null;
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Dereferences UM's result without a null check, so HasNoCertificateKey is the guard to
		/// use first.
		/// </summary>
		public virtual string GetCertificateKeySubject() {
			string result = (string)(message.UM().dWW());
			return result;
		}
		public virtual byte[] GetCertificateKeyBytes() {
			byte[] result = (byte[])(message.UM().ddu());
			return result;
		}
		/// <summary>
		/// Clones before K.
		/// </summary>
		public virtual void SetCertificateKeyBytes(byte[] value) {
			try {
				message.UM().K((byte[])(value == null ? (byte[])null : (byte[])value.Clone()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Slice form via ByteConverter.BQ with no clone step here.
		/// </summary>
		public virtual void SetCertificateKeyBytes(byte[] value,int offset,int length) {
			try {
				message.UM().K((byte[])(ByteConverter.BQ(value, (int)(offset), (int)(length))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Text form via ByteConverter.sQ into the same K member.
		/// </summary>
		public virtual void SetCertificateKeyText(string value) {
			try {
				message.UM().K((byte[])(ByteConverter.sQ((string)(value))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateKeyFingerprint() {
			string result = (string)(message.UM().dWi());
			return result;
		}
		public virtual string GetCertificateKeyAlias() {
			string result = (string)(message.UM().dWm());
			return result;
		}
		public virtual void SetCertificateKeyAlias(string value) {
			try {
				message.UM().y((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateKeyIssuer() {
			string result = (string)(message.UM().dih());
			return result;
		}
		public virtual string GetCertificateKeySerial() {
			string result = (string)(message.UM().dik());
			return result;
		}
		public virtual string GetCertificateKeyValidFrom() {
			string result = (string)(message.UM().diR());
			return result;
		}
		public virtual string GetCertificateKeyValidTo() {
			string result = (string)(message.UM().dWR());
			return result;
		}
		public virtual string GetCertificateKeyEncoded() {
			string result = (string)(message.UM().dWB());
			return result;
		}
		public virtual bool GetCertificateKeyHasPrivateKey() {
			bool result = (bool)(message.UM().dWS());
			return result;
		}
		public virtual string GetCertificateKeyUsage() {
			string result = (string)(message.UM().dWl());
			return result;
		}
		public virtual string GetCertificateKeyThumbprint() {
			string result = (string)(message.UM().dWN());
			return result;
		}
		public virtual string GetCertificateKeyAlgorithm() {
			string result = (string)(message.UM().dWx());
			return result;
		}
		public virtual void SetCertificateKeyAlgorithm(string value) {
			try {
				message.UM().j((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetCertificateKeyBitLength() {
			int result = (int)(message.UM().dWY());
			return result;
		}
		public virtual string GetCertificateKeyPublicData() {
			string result = (string)(message.UM().dWa());
			return result;
		}
		public virtual string GetCertificateKeyDescription() {
			string result = (string)(message.UM().dWF());
			return result;
		}
		public virtual byte[] GetCertificateKeyStoreBytes() {
			byte[] result = (byte[])(message.UM().ddS());
			return result;
		}
		/// <summary>
		/// Clones before H.
		/// </summary>
		public virtual void SetCertificateKeyStoreBytes(byte[] value) {
			try {
				message.UM().H((byte[])(value == null ? (byte[])null : (byte[])value.Clone()));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateKeyStoreBytes(byte[] value,int offset,int length) {
			try {
				message.UM().H((byte[])(ByteConverter.BQ(value, (int)(offset), (int)(length))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void SetCertificateKeyStoreText(string value) {
			try {
				message.UM().H((byte[])(ByteConverter.sQ((string)(value))));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateKeyStorePassword() {
			string result = (string)(message.UM().ddB());
			return result;
		}
		public virtual void SetCertificateKeyStorePassword(string value) {
			try {
				message.UM().X((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Raw index from ddN on this key object.
		/// </summary>
		public virtual int GetCertificateKeyStoreTypeIndex() {
			int result = (int)(message.UM().ddN());
			return result;
		}
		/// <summary>
		/// Same 25-label table as the other key groups.
		/// </summary>
		public virtual string GetCertificateKeyStoreTypeName() {
			int index;
			
			try {
				index = GetCertificateKeyStoreTypeIndex();
				switch(index) {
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
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// No range check; only the name setter restricts values.
		/// </summary>
		public virtual void SetCertificateKeyStoreTypeIndex(int value) {
			try {
				message.UM().n((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "ppkfile" becomes "PPKFILE" and writes 14.
		/// </summary>
		public virtual void SetCertificateKeyStoreTypeName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				switch ((value).ToUpper()) 
				{
					case "USER" :
					SetCertificateKeyStoreTypeIndex((int)(0));
					break;
					case "MACHINE" :
					SetCertificateKeyStoreTypeIndex((int)(1));
					break;
					case "PFXFILE" :
					SetCertificateKeyStoreTypeIndex((int)(2));
					break;
					case "PFXBLOB" :
					SetCertificateKeyStoreTypeIndex((int)(3));
					break;
					case "JKSFILE" :
					SetCertificateKeyStoreTypeIndex((int)(4));
					break;
					case "JKSBLOB" :
					SetCertificateKeyStoreTypeIndex((int)(5));
					break;
					case "PEMKEY_FILE" :
					SetCertificateKeyStoreTypeIndex((int)(6));
					break;
					case "PEMKEY_BLOB" :
					SetCertificateKeyStoreTypeIndex((int)(7));
					break;
					case "PUBLIC_KEY_FILE" :
					SetCertificateKeyStoreTypeIndex((int)(8));
					break;
					case "PUBLIC_KEY_BLOB" :
					SetCertificateKeyStoreTypeIndex((int)(9));
					break;
					case "SSHPUBLIC_KEY_BLOB" :
					SetCertificateKeyStoreTypeIndex((int)(10));
					break;
					case "P7BFILE" :
					SetCertificateKeyStoreTypeIndex((int)(11));
					break;
					case "P7BBLOB" :
					SetCertificateKeyStoreTypeIndex((int)(12));
					break;
					case "SSHPUBLIC_KEY_FILE" :
					SetCertificateKeyStoreTypeIndex((int)(13));
					break;
					case "PPKFILE" :
					SetCertificateKeyStoreTypeIndex((int)(14));
					break;
					case "PPKBLOB" :
					SetCertificateKeyStoreTypeIndex((int)(15));
					break;
					case "XMLFILE" :
					SetCertificateKeyStoreTypeIndex((int)(16));
					break;
					case "XMLBLOB" :
					SetCertificateKeyStoreTypeIndex((int)(17));
					break;
					case "JWKFILE" :
					SetCertificateKeyStoreTypeIndex((int)(18));
					break;
					case "JWKBLOB" :
					SetCertificateKeyStoreTypeIndex((int)(19));
					break;
					case "SECURITY_KEY" :
					SetCertificateKeyStoreTypeIndex((int)(20));
					break;
					case "BCFKSFILE" :
					SetCertificateKeyStoreTypeIndex((int)(21));
					break;
					case "BCFKSBLOB" :
					SetCertificateKeyStoreTypeIndex((int)(22));
					break;
					case "PKCS11" :
					SetCertificateKeyStoreTypeIndex((int)(23));
					break;
					case "AUTO" :
					SetCertificateKeyStoreTypeIndex((int)(99));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads dWh on the object UM returns.
		/// </summary>
		public virtual string GetCertificateKeyStoreLocation() {
			string result = (string)(message.UM().dWh());
			return result;
		}
		public virtual void SetCertificateKeyStoreLocation(string value) {
			try {
				message.UM().U((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateKeyId() {
			string result = (string)(message.UM().dda());
			return result;
		}
		public virtual string GetCertificateKeyIssuerId() {
			string result = (string)(message.UM().dWo());
			return result;
		}
		public virtual string GetCertificateKeyIssuerName() {
			string result = (string)(message.UM().dWp());
			return result;
		}
		public virtual string GetCertificateKeySignatureAlgorithm() {
			string result = (string)(message.UM().dWv());
			return result;
		}
		public virtual string GetCertificateKeySignatureOid() {
			string result = (string)(message.UM().dWz());
			return result;
		}
		public virtual void SetCertificateKeySignatureOid(string value) {
			try {
				message.UM().b((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual int GetCertificateKeyFlags() {
			int result = (int)(message.UM().dim());
			return result;
		}
		/// <summary>
		/// Flags are written as a plain integer through nV.
		/// </summary>
		public virtual void SetCertificateKeyFlags(int value) {
			try {
				message.UM().nV((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual string GetCertificateKeyDistinguishedName() {
			string result = (string)(message.UM().did());
			return result;
		}
		/// <summary>
		/// Raw renewal index from py.
		/// </summary>
		public virtual int GetRenewalModeIndex() {
			int result = (int)(message.py());
			return result;
		}
		/// <summary>
		/// Maps 0 to 3; the constructor's starting value 3 reads back as "NONE".
		/// </summary>
		public virtual string GetRenewalModeName() {
			int index;
			
			try {
				index = GetRenewalModeIndex();
				switch(index) {
					case 0:
						return "AUTOMATIC";
					case 1:
						return "IMPLICIT";
					case 2:
						return "EXPLICIT";
					case 3:
						return "NONE";
					default:
						throw new EdiException("The Enum value '" + index + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Takes the raw integer through sD, which the constructor calls with 3.
		/// </summary>
		public virtual void SetRenewalMode(int value) {
			try {
				message.sD((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// For example "explicit" becomes "EXPLICIT" and writes 2.
		/// </summary>
		public virtual void SetRenewalModeName(string value) {
			try {
				bool isNull = value == null;
				if (isNull)
				{
					throw new EdiException("The Enum string value can\'t be null.");	
				}
				switch ((value).ToUpper()) 
				{
					case "AUTOMATIC" :
					this.SetRenewalMode((int)(0));
					break;
					case "IMPLICIT" :
					this.SetRenewalMode((int)(1));
					break;
					case "EXPLICIT" :
					this.SetRenewalMode((int)(2));
					break;
					case "NONE" :
					this.SetRenewalMode((int)(3));
					break;
					default:
						throw new EdiException("The Enum string value '" + value + "' is invalid.");
				}
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qy; SetThreadTopic writes through TP, which the constructor seeds.
		/// </summary>
		public virtual string GetThreadTopic() {
			string result = (string)(message.qy());
			return result;
		}
		public virtual void SetThreadTopic(string value) {
			try {
				message.TP((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads pd; the setter writes through ddE, which the constructor sets to 60.
		/// </summary>
		public virtual int GetTimeout() {
			int result = (int)(message.pd());
			return result;
		}
		public virtual void SetTimeout(int value) {
			try {
				message.ddE((int)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Reads qP; SetSubject writes through Tb, which the constructor does not seed.
		/// </summary>
		public virtual string GetSubject() {
			string result = (string)(message.qP());
			return result;
		}
		public virtual void SetSubject(string value) {
			try {
				message.Tb((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// q with a string argument; Clear calls a no-argument q through the EngineSession cast.
		/// </summary>
		public virtual void LoadFromFile(string value) {
			try {
				message.q((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Passes the caller's array to SetContent without cloning, unlike the key and part byte
		/// setters.
		/// </summary>
		public virtual void LoadFromBytes(byte[] value) {
			try {
				message.SetContent((byte[])(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls dWT with no arguments; an EdiException is reported as ClientException.
		/// </summary>
		public virtual void Reset() {
			try {
				message.dWT();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Uses the message's ddB overload that takes a string and returns a string, separate from
		/// the key objects' argument-free ddB.
		/// </summary>
		public virtual string GetAttribute(string value) {
			try {
				return (string)(message.ddB((string)(value)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The action methods from here on each make one call on the message and convert only
		/// EdiException into ClientException.
		/// </summary>
		public virtual void Connect() {
			try {
				message.pJ();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void Disconnect() {
			try {
				message.px();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void Login() {
			try {
				message.ph();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Delegates to the message's SignMessage.
		/// </summary>
		public virtual void Logout() {
			try {
				message.SignMessage();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void Authenticate() {
			try {
				message.pi();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The cast makes b resolve against EngineSession's members, as IsActive and Clear do.
		/// </summary>
		public virtual void AddOption(string value) {
			try {
				((EngineSession)message).b((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Returns U's string result; the call is wrapped like the other actions.
		/// </summary>
		public virtual string Query(string value) {
			try {
				return (string)(message.U((string)(value)));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls pR; this is a separate entry point from Send, which calls EncryptMessage.
		/// </summary>
		public virtual void SendMessage() {
			try {
				message.pR();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The cast selects EngineSession's no-argument q, not the string overload LoadFromFile
		/// uses.
		/// </summary>
		public virtual void Clear() {
			try {
				((EngineSession)message).q();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Calls the no-argument ddY, a different overload from the one that adds a message key.
		/// </summary>
		public virtual void Process() {
			try {
				message.ddY();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		public virtual void Import(string value) {
			try {
				message.D((string)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// The Stream goes through an explicit cast to NativeStream before y receives it.
		/// </summary>
		public virtual void Import(System.IO.Stream value) {
			try {
				message.y((NativeStream)(value));
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Delegates to the message's EncryptMessage.
		/// </summary>
		public virtual void Send() {
			try {
				message.EncryptMessage();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Delegates to the message's CompressMessage.
		/// </summary>
		public virtual void Receive() {
			try {
				message.CompressMessage();
			}catch(EdiException ex) {
				throw new ClientException(ex);
			}
		}
		/// <summary>
		/// Each Raise method forwards to the sink when one was supplied and silently drops the
		/// event otherwise. None of them has a try block, so an exception thrown by the sink
		/// reaches the code that raised the event.
		/// </summary>
		public virtual void RaiseErrorEvent(string source,int code,string description) {
			bool noSink = sink == null;
			if (!noSink){
				sink.A(source, code, description);
			}
		}
		/// <summary>
		/// Forwards the percentage to the sink's Y without range checking.
		/// </summary>
		public virtual void RaiseProgressEvent(int percent) {
			bool noSink = sink == null;
			if (!noSink){
				sink.Y(percent);
			}
		}
		public virtual void RaiseStatusEvent(int code,string description) {
			bool noSink = sink == null;
			if (!noSink){
				sink.B(code, description);
			}
		}
		public virtual void RaiseDataEvent(int direction,string text) {
			bool noSink = sink == null;
			if (!noSink){
				sink.p(direction, text);
			}
		}
		/// <summary>
		/// accept is an array reference, so a value the sink writes into it is visible to the
		/// caller afterwards: a caller passing new bool[1] can read accept[0] after the call
		/// returns.
		/// </summary>
		public virtual void RaiseVerifyEvent(byte[] certificate,string subject,string issuer,string status,bool[] accept) {
			bool noSink = sink == null;
			if (!noSink){
				sink.U(certificate, subject, issuer, status, accept);
			}
		}
		public virtual void RaiseMessageEvent(string text) {
			bool noSink = sink == null;
			if (!noSink){
				sink.a(text);
			}
		}
		public virtual void RaiseCloseEvent(int code) {
			bool noSink = sink == null;
			if (!noSink){
				sink.c(code);
			}
		}
		/// <summary>
		/// bytesTransferred is a long, so counts above int.MaxValue pass through without
		/// truncation; the data array reaches the sink without a clone.
		/// </summary>
		public virtual void RaiseTransferEvent(int direction,long bytesTransferred,int percentDone,byte[] data) {
			bool noSink = sink == null;
			if (!noSink){
				sink.S(direction, bytesTransferred, percentDone, data);
			}
		}
	}
}
