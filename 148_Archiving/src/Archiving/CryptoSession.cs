/*
 * Wraps a CryptoEngine in a session that holds key material, a hash algorithm choice, data buffers
 * and an on/off flag before Finish or Commit is called. The constructor builds the engine, handing
 * it this session and an owner, then writes starting values. After that almost every member
 * forwards one call to the engine or to an object it returns from H(), K(), f() or t(). Setters
 * and the enum-name members catch EdiException and rethrow it wrapped in ClientException, while
 * plain getters let engine exceptions pass through unchanged. A Load or Reset call installs a key
 * object first, so the matching Get and Set members have something to act on, and Dispose drops
 * the engine.
 */
using System;
namespace Archiving {
	/// <summary>
	/// The session owns one engine for its lifetime. No member reassigns listener after
	/// construction, so the listener chosen here stays in place until the object is gone.
	/// </summary>
	class CryptoSession : CryptoBase, System.IDisposable {
		/// <summary>
		/// Chains through the one- and three-argument constructors with a null listener and a null
		/// owner. The engine's owner therefore becomes the session itself, and the two Report
		/// methods do nothing.
		/// </summary>
		public CryptoSession () : this((EngineListener)null) {}
		
		/// <summary>
		/// A null owner here means the session stands as its own owner when the engine is built.
		/// </summary>
		public CryptoSession (EngineListener eventListener) : this(eventListener, null) {}
		/// <summary>
		/// Set once in the constructor and cleared by Dispose. Each forwarding member dereferences
		/// it, so a call after Dispose throws NullReferenceException rather than ClientException.
		/// </summary>
		private CryptoEngine engine = null;
		/// <summary>
		/// Receives the error and progress reports. It may be null, and then those reports are
		/// dropped.
		/// </summary>
		private EngineListener listener = null;
		public CryptoSession (EngineListener eventListener, object owner) {
			listener = eventListener;
			// An EdiException at any step stops the remaining defaults and is not passed on to the
			// caller. If the CryptoEngine constructor itself throws, engine stays null.
			try {
				// The ternary gives the engine a non-null owner in every case: the caller's object
				// if one was given, otherwise this session.
				engine = new CryptoEngine(this, (owner == null)? this : owner);
				// This is the same engine call SetHashAlgorithmCode makes. Code 2 is the one the
				// name tables in this class map to SHA256.
				engine.q(2);
				// Buffer, payload, raw text and signature start as empty values rather than null.
				// They go through the same engine calls that SetBuffer, SetPayload, SetRawText and
				// SetSignature use.
				engine.r(new byte[0]);
				engine.O(new byte[0]);
				engine.c("");
				engine.H(new byte[0]);
				// Starts with the flag false, through the same engine call SetEnabled makes.
				engine.U(false);
			} catch (EdiException) {
			}
		}
	
		
		/// <summary>
		/// Can be called more than once. The null check skips later calls, and clearing the field
		/// drops the session's reference to the engine.
		/// </summary>
		public void Dispose () {
			if ((engine != null)) {
				engine.Dispose();
				engine = null;
			}
		}
	
		/// <summary>
		/// Passes a KeyMaterial built with no arguments to engine.n, the call every Load overload
		/// without "Public" uses. The Primary members then work through engine.H().
		/// </summary>
		public virtual void LoadEmpty () {
			try {
				engine.n(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Like LoadEmpty, but KeyMaterial is built from the string. KeyMaterial decides how the
		/// string is read.
		/// </summary>
		public virtual void LoadFromText (string value) {
			try {
				engine.n(new KeyMaterial(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The array is cloned before KeyMaterial sees it, so later writes by the caller to data do
		/// not change what was passed. A null array stays null and is handed on.
		/// </summary>
		public virtual void LoadFromBytes (byte[] data) {
			try {
				engine.n(new KeyMaterial((byte[])((data != null)? data.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// storeType takes the codes listed in GetPrimaryStoreType, for example 2 for PFXFILE.
		/// store, storePassword and subject reach KeyMaterial unchanged.
		/// </summary>
		public virtual void LoadFromFields (int storeType, string store, string storePassword, string subject) {
			try {
				engine.n(new KeyMaterial(storeType, store, storePassword, subject));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Same as the four-field string form, with a configuration string added as a fifth
		/// argument.
		/// </summary>
		public virtual void LoadFromDetails (int storeType, string store, string storePassword, string subject, string configuration) {
			try {
				engine.n(new KeyMaterial(storeType, store, storePassword, subject, configuration));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Here encoded replaces the subject string and is cloned like the other byte inputs.
		/// </summary>
		public virtual void LoadFromFields (int storeType, string store, string storePassword, byte[] encoded) {
			try {
				engine.n(new KeyMaterial(storeType, store, storePassword, (byte[])((encoded != null)? encoded.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// In this overload store is a byte array rather than a string, and it is cloned before
		/// use.
		/// </summary>
		public virtual void LoadFromFields (int storeType, byte[] store, string storePassword, string subject) {
			try {
				engine.n(new KeyMaterial(storeType, (byte[])((store != null)? store.Clone() : null), storePassword, subject));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The store bytes are cloned, while the password, subject and configuration strings are
		/// passed as given.
		/// </summary>
		public virtual void LoadFromDetails (int storeType, byte[] store, string storePassword, string subject, string configuration) {
			try {
				engine.n(new KeyMaterial(storeType, (byte[])((store != null)? store.Clone() : null), storePassword, subject, configuration));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// store and encoded are cloned separately, and either one may be null.
		/// </summary>
		public virtual void LoadFromFields (int storeType, byte[] store, string storePassword, byte[] encoded) {
			try {
				engine.n(new KeyMaterial(storeType, (byte[])((store != null)? store.Clone() : null), storePassword, (byte[])((encoded != null)? encoded.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Lets callers check the slot before using the Primary getters. Those call straight into
		/// the result of engine.H() with no null test, so a null slot there gives an unwrapped
		/// NullReferenceException.
		/// </summary>
		public virtual bool IsPrimaryAbsent () {
			try {
				return engine.H() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// This getter has no try block, so an EdiException from H() or dWW() reaches the caller as
		/// is rather than as ClientException.
		/// </summary>
		public virtual string GetPrimaryText () {
			string result = engine.H().dWW();
			return result;
		}
	
		
		/// <summary>
		/// Returns whatever ddu() gives. This method makes no copy of it.
		/// </summary>
		public virtual byte[] GetPrimaryBytes () {
			byte[] result = engine.H().ddu();
			return result;
		}
	
		
		/// <summary>
		/// Clones data before passing it to K, so the caller may reuse its array afterwards.
		/// </summary>
		public virtual void SetPrimaryBytes (byte[] data) {
			try {
				engine.H().K((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Passes data, off and len to ByteConverter.BQ and hands its result to K. This method
		/// makes no Clone call of its own.
		/// </summary>
		public virtual void SetPrimaryBytesRange (byte[] data, int off, int len) {
			try {
				engine.H().K(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The text is converted by ByteConverter.sQ and goes into the same K call as
		/// SetPrimaryBytes. The text and byte setters therefore write the same property.
		/// </summary>
		public virtual void SetPrimaryText (string value) {
			try {
				engine.H().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Each call reads the object engine.H() returns at that moment, so the value reflects the
		/// current primary slot rather than anything cached in the session.
		/// </summary>
		public virtual string GetPrimaryAlias () {
			string result = engine.H().dWi();
			return result;
		}
	
		
		public virtual string GetPrimaryIssuer () {
			string result = engine.H().dWm();
			return result;
		}
	
		
		/// <summary>
		/// Calls y on whatever engine.H() returns. EdiException is wrapped, but an empty slot still
		/// gives an unwrapped NullReferenceException.
		/// </summary>
		public virtual void SetPrimaryAlias (string value) {
			try {
				engine.H().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetPrimarySubject () {
			string result = engine.H().dih();
			return result;
		}
	
		
		public virtual string GetPrimarySerial () {
			string result = engine.H().dik();
			return result;
		}
	
		
		public virtual string GetPrimaryThumbprint () {
			string result = engine.H().diR();
			return result;
		}
	
		
		/// <summary>
		/// Returns the passphrase text from dWR(), unchanged by this class.
		/// </summary>
		public virtual string GetPrimaryPassphrase () {
			string result = engine.H().dWR();
			return result;
		}
	
		
		public virtual string GetPrimaryFriendlyName () {
			string result = engine.H().dWB();
			return result;
		}
	
		
		/// <summary>
		/// Reads the boolean dWS() flag directly, with no exception wrapping.
		/// </summary>
		public virtual bool IsPrimaryProtected () {
			bool result = engine.H().dWS();
			return result;
		}
	
		
		public virtual string GetPrimaryDescription () {
			string result = engine.H().dWl();
			return result;
		}
	
		
		public virtual string GetPrimaryContainer () {
			string result = engine.H().dWN();
			return result;
		}
	
		
		public virtual string GetPrimaryProvider () {
			string result = engine.H().dWx();
			return result;
		}
	
		
		/// <summary>
		/// The passphrase goes to j as given. Null is not tested here.
		/// </summary>
		public virtual void SetPrimaryPassphrase (string value) {
			try {
				engine.H().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Returns the int from dWY() without conversion.
		/// </summary>
		public virtual int GetPrimaryKeyLength () {
			int result = engine.H().dWY();
			return result;
		}
	
		
		public virtual string GetPrimaryAlgorithm () {
			string result = engine.H().dWa();
			return result;
		}
	
		
		public virtual string GetPrimaryKeyUsage () {
			string result = engine.H().dWF();
			return result;
		}
	
		
		/// <summary>
		/// Returns the byte array from ddS(). This method makes no copy.
		/// </summary>
		public virtual byte[] GetPrimaryPublicKey () {
			byte[] result = engine.H().ddS();
			return result;
		}
	
		
		/// <summary>
		/// The array is cloned before it goes to H(byte[]) on the key object, the same pattern as
		/// SetPrimaryBytes but a different property.
		/// </summary>
		public virtual void SetPrimaryPublicKey (byte[] data) {
			try {
				engine.H().H((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The BQ result for data, off and len is what reaches H(byte[]).
		/// </summary>
		public virtual void SetPrimaryPublicKeyRange (byte[] data, int off, int len) {
			try {
				engine.H().H(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Converted with ByteConverter.sQ, matching the other key text setters.
		/// </summary>
		public virtual void SetPrimaryPublicKeyText (string value) {
			try {
				engine.H().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetPrimaryCommonName () {
			string result = engine.H().ddB();
			return result;
		}
	
		
		/// <summary>
		/// The friendly name goes to X as given.
		/// </summary>
		public virtual void SetPrimaryFriendlyName (string value) {
			try {
				engine.H().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// This is the raw numeric store type. GetPrimaryStoreType maps it to a name.
		/// </summary>
		public virtual int GetPrimaryStoreTypeCode () {
			int result = engine.H().ddN();
			return result;
		}
	
		
		/// <summary>
		/// Maps the code to a name. Codes 0 to 23 are consecutive, then 99 is AUTO, so anything
		/// from 24 to 98 or below 0 falls to the default branch. For example, 7 gives
		/// "PEMKEY_BLOB", and 50 gives ClientException.
		/// </summary>
		public virtual string GetPrimaryStoreType () {
			try {
				int value = GetPrimaryStoreTypeCode();
				switch (value) {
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
					// Thrown inside the try so the catch below turns it into ClientException like
					// every other failure in this method.
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The number goes to n without a range test in this method. Whether a code the name table
		/// rejects, such as 30, is accepted depends on n.
		/// </summary>
		public virtual void SetPrimaryStoreTypeCode (int value) {
			try {
				engine.H().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Maps a name to its code and stores it through SetPrimaryStoreTypeCode, which means the
		/// same n call and the same wrapping. For example, "pfxfile" becomes "PFXFILE" and then
		/// code 2.
		/// </summary>
		public virtual void SetPrimaryStoreType (string value) {
			try {
				// Rejecting null inside the try makes it surface as ClientException instead of the
				// NullReferenceException ToUpper would raise.
				if ((value == null)) {
					throw new EdiException("The Enum string value can\'t be null.");
				}
				// ToUpper makes the match case-insensitive, so "jwkblob" and "JwkBlob" both reach
				// code 19. The message for a bad name still quotes the caller's original spelling.
				switch (value.ToUpper()) {
				case "USER":
					SetPrimaryStoreTypeCode(0);
					break;
				case "MACHINE":
					SetPrimaryStoreTypeCode(1);
					break;
				case "PFXFILE":
					SetPrimaryStoreTypeCode(2);
					break;
				case "PFXBLOB":
					SetPrimaryStoreTypeCode(3);
					break;
				case "JKSFILE":
					SetPrimaryStoreTypeCode(4);
					break;
				case "JKSBLOB":
					SetPrimaryStoreTypeCode(5);
					break;
				case "PEMKEY_FILE":
					SetPrimaryStoreTypeCode(6);
					break;
				case "PEMKEY_BLOB":
					SetPrimaryStoreTypeCode(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetPrimaryStoreTypeCode(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetPrimaryStoreTypeCode(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetPrimaryStoreTypeCode(10);
					break;
				case "P7BFILE":
					SetPrimaryStoreTypeCode(11);
					break;
				case "P7BBLOB":
					SetPrimaryStoreTypeCode(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetPrimaryStoreTypeCode(13);
					break;
				case "PPKFILE":
					SetPrimaryStoreTypeCode(14);
					break;
				case "PPKBLOB":
					SetPrimaryStoreTypeCode(15);
					break;
				case "XMLFILE":
					SetPrimaryStoreTypeCode(16);
					break;
				case "XMLBLOB":
					SetPrimaryStoreTypeCode(17);
					break;
				case "JWKFILE":
					SetPrimaryStoreTypeCode(18);
					break;
				case "JWKBLOB":
					SetPrimaryStoreTypeCode(19);
					break;
				case "SECURITY_KEY":
					SetPrimaryStoreTypeCode(20);
					break;
				case "BCFKSFILE":
					SetPrimaryStoreTypeCode(21);
					break;
				case "BCFKSBLOB":
					SetPrimaryStoreTypeCode(22);
					break;
				case "PKCS11":
					SetPrimaryStoreTypeCode(23);
					break;
				case "AUTO":
					SetPrimaryStoreTypeCode(99);
					break;
				// Any name outside the table, including an empty string, ends here and leaves the
				// stored code unchanged.
				default:
					throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetPrimaryIssuerName () {
			string result = engine.H().dWh();
			return result;
		}
	
		
		/// <summary>
		/// The description goes to U as given.
		/// </summary>
		public virtual void SetPrimaryDescription (string value) {
			try {
				engine.H().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetPrimaryFingerprint () {
			string result = engine.H().dda();
			return result;
		}
	
		
		public virtual string GetPrimaryLocation () {
			string result = engine.H().dWo();
			return result;
		}
	
		
		public virtual string GetPrimaryOwner () {
			string result = engine.H().dWp();
			return result;
		}
	
		
		public virtual string GetPrimarySignatureAlgorithm () {
			string result = engine.H().dWv();
			return result;
		}
	
		
		public virtual string GetPrimaryPolicy () {
			string result = engine.H().dWz();
			return result;
		}
	
		
		/// <summary>
		/// The issuer goes to b on the key object. This is a different call from engine.b, which
		/// stores the default part set.
		/// </summary>
		public virtual void SetPrimaryIssuer (string value) {
			try {
				engine.H().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Returns the int from dim() as is.
		/// </summary>
		public virtual int GetPrimaryIndex () {
			int result = engine.H().dim();
			return result;
		}
	
		
		/// <summary>
		/// The index goes to nV unchanged. Any range rule belongs to nV.
		/// </summary>
		public virtual void SetPrimaryIndex (int index) {
			try {
				engine.H().nV(index);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetPrimaryLabel () {
			string result = engine.H().did();
			return result;
		}
		
		/// <summary>
		/// This is the raw code from engine.M(). GetHashAlgorithm names codes 0 to 5.
		/// </summary>
		public virtual int GetHashAlgorithmCode () {
			int result = engine.M();
			return result;
		}
	
		
		/// <summary>
		/// Turns the code into a name. For example, 2 gives "SHA256", which is the value the
		/// constructor writes, and 6 or any negative code gives ClientException.
		/// </summary>
		public virtual string GetHashAlgorithm () {
			try {
				int value = GetHashAlgorithmCode();
				switch (value) {
				case 0:
					return "SHA1";
				case 1:
					return "SHA224";
				case 2:
					return "SHA256";
				case 3:
					return "SHA384";
				case 4:
					return "SHA512";
				case 5:
					return "RIPEMD160";
				default:
					throw new EdiException("The Enum value \'" + value + "\' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// This uses the same engine.q call the constructor uses for its default of 2. No range
		/// check is made here.
		/// </summary>
		public virtual void SetHashAlgorithmCode (int value) {
			try {
				engine.q(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Maps a name to a code through SetHashAlgorithmCode. For example, "sha384" becomes
		/// "SHA384" and then code 3, and null or an unknown name gives ClientException.
		/// </summary>
		public virtual void SetHashAlgorithm (string value) {
			try {
				if ((value == null)) {
					throw new EdiException("The Enum string value can\'t be null.");
				}
				switch (value.ToUpper()) {
				case "SHA1":
					SetHashAlgorithmCode(0);
					break;
				case "SHA224":
					SetHashAlgorithmCode(1);
					break;
				case "SHA256":
					SetHashAlgorithmCode(2);
					break;
				case "SHA384":
					SetHashAlgorithmCode(3);
					break;
				case "SHA512":
					SetHashAlgorithmCode(4);
					break;
				case "RIPEMD160":
					SetHashAlgorithmCode(5);
					break;
				default:
					throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Returns engine.r() directly, without a copy or exception wrapping.
		/// </summary>
		public virtual byte[] GetBuffer () {
			byte[] result = engine.r();
			return result;
		}
	
		
		/// <summary>
		/// Unlike the key setters, this passes the caller's array to the engine with no Clone.
		/// </summary>
		public virtual void SetBuffer (byte[] data) {
			try {
				engine.r(data);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Only the BQ result for data, off and len is passed to engine.r.
		/// </summary>
		public virtual void SetBufferRange (byte[] data, int off, int len) {
			try {
				engine.r(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Text is turned into bytes by TextCodec2.V using the engine's ov() value, not by
		/// ByteConverter.sQ as in the key text setters. The bytes produced therefore depend on that
		/// engine setting.
		/// </summary>
		public virtual void SetBufferText (string value) {
			try {
				engine.r(TextCodec2.V(value, engine.ov()));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Reads engine.G(), while the payload setters write through engine.O(byte[]).
		/// </summary>
		public virtual byte[] GetPayload () {
			byte[] result = engine.G();
			return result;
		}
	
		
		/// <summary>
		/// The array is passed without Clone, like SetBuffer.
		/// </summary>
		public virtual void SetPayload (byte[] data) {
			try {
				engine.O(data);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPayloadRange (byte[] data, int off, int len) {
			try {
				engine.O(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Uses the same TextCodec2.V conversion with engine.ov() as SetBufferText.
		/// </summary>
		public virtual void SetPayloadText (string value) {
			try {
				engine.O(TextCodec2.V(value, engine.ov()));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetRawText () {
			string result = engine.V();
			return result;
		}
	
		
		/// <summary>
		/// The string goes to engine.c as given. The constructor starts this value as an empty
		/// string.
		/// </summary>
		public virtual void SetRawText (string value) {
			try {
				engine.c(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Reads engine.D(), while the signature setters write through engine.H(byte[]), the
		/// overload that takes an array.
		/// </summary>
		public virtual byte[] GetSignature () {
			byte[] result = engine.D();
			return result;
		}
	
		
		/// <summary>
		/// The array is passed without Clone. The constructor starts the signature as an empty
		/// array through the same call.
		/// </summary>
		public virtual void SetSignature (byte[] data) {
			try {
				engine.H(data);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetSignatureRange (byte[] data, int off, int len) {
			try {
				engine.H(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Text is converted with TextCodec2.V and engine.ov(), the same conversion as the buffer
		/// and payload text setters.
		/// </summary>
		public virtual void SetSignatureText (string value) {
			try {
				engine.H(TextCodec2.V(value, engine.ov()));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Passes a new empty KeyPartSet to engine.f. The Tertiary members then act on what
		/// engine.f() returns.
		/// </summary>
		public virtual void ResetTertiaryParts () {
			try {
				engine.f(new KeyPartSet());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Each of the four parts is cloned separately. Any of them may be null and is passed on as
		/// null.
		/// </summary>
		public virtual void LoadTertiaryParts (byte[] part1, byte[] part2, byte[] part3, byte[] part4) {
			try {
				engine.f(new KeyPartSet((byte[])((part1 != null)? part1.Clone() : null), (byte[])((part2 != null)? part2.Clone() : null), (byte[])((part3 != null)? part3.Clone() : null), (byte[])((part4 != null)? part4.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The five-part form, with each part cloned the same way.
		/// </summary>
		public virtual void LoadTertiaryPartsFull (byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5) {
			try {
				engine.f(new KeyPartSet((byte[])((part1 != null)? part1.Clone() : null), (byte[])((part2 != null)? part2.Clone() : null), (byte[])((part3 != null)? part3.Clone() : null), (byte[])((part4 != null)? part4.Clone() : null), (byte[])((part5 != null)? part5.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Lets callers check before using the Tertiary getters, which dereference engine.f()
		/// without a null test.
		/// </summary>
		public virtual bool IsTertiaryAbsent () {
			try {
				return engine.f() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// There is no try block, so engine exceptions from f() or c() are not wrapped.
		/// </summary>
		public virtual byte[] GetTertiaryBytes () {
			byte[] result = engine.f().c();
			return result;
		}
	
		
		/// <summary>
		/// The array is cloned and then stored through K on the part set.
		/// </summary>
		public virtual void SetTertiaryBytes (byte[] data) {
			try {
				engine.f().K((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetTertiaryBytesRange (byte[] data, int off, int len) {
			try {
				engine.f().K(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetTertiaryText (string value) {
			try {
				engine.f().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Reads n() on the part set. The digest setters write through r.
		/// </summary>
		public virtual byte[] GetTertiaryDigest () {
			byte[] result = engine.f().n();
			return result;
		}
	
		
		/// <summary>
		/// The array is cloned before r, so the caller's array can change afterwards without
		/// affecting what was passed.
		/// </summary>
		public virtual void SetTertiaryDigest (byte[] data) {
			try {
				engine.f().r((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetTertiaryDigestRange (byte[] data, int off, int len) {
			try {
				engine.f().r(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Converts the text with ByteConverter.sQ, as the other part-set text setters do.
		/// </summary>
		public virtual void SetTertiaryDigestText (string value) {
			try {
				engine.f().r(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetTertiaryLabel () {
			string result = engine.f().t();
			return result;
		}
	
		
		/// <summary>
		/// The label goes to M on the part set and is read back by GetTertiaryLabel through t().
		/// </summary>
		public virtual void SetTertiaryLabel (string value) {
			try {
				engine.f().M(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetTertiaryTag () {
			string result = engine.f().w();
			return result;
		}
	
		
		/// <summary>
		/// The tag goes to c(string). GetTertiaryTag reads w().
		/// </summary>
		public virtual void SetTertiaryTag (string value) {
			try {
				engine.f().c(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual byte[] GetTertiaryNonce () {
			byte[] result = engine.f().e();
			return result;
		}
	
		
		/// <summary>
		/// The nonce is cloned and written through D. GetTertiaryNonce reads e().
		/// </summary>
		public virtual void SetTertiaryNonce (byte[] data) {
			try {
				engine.f().D((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetTertiaryNonceRange (byte[] data, int off, int len) {
			try {
				engine.f().D(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetTertiaryNonceText (string value) {
			try {
				engine.f().D(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual byte[] GetTertiaryIv () {
			byte[] result = engine.f().U();
			return result;
		}
	
		
		/// <summary>
		/// The IV is cloned and written through V. GetTertiaryIv reads U().
		/// </summary>
		public virtual void SetTertiaryIv (byte[] data) {
			try {
				engine.f().V((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetTertiaryIvRange (byte[] data, int off, int len) {
			try {
				engine.f().V(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetTertiaryIvText (string value) {
			try {
				engine.f().V(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual byte[] GetTertiaryMac () {
			byte[] result = engine.f().X();
			return result;
		}
	
		
		/// <summary>
		/// The MAC is cloned and written through A. GetTertiaryMac reads X().
		/// </summary>
		public virtual void SetTertiaryMac (byte[] data) {
			try {
				engine.f().A((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetTertiaryMacRange (byte[] data, int off, int len) {
			try {
				engine.f().A(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetTertiaryMacText (string value) {
			try {
				engine.f().A(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Builds a KeyMaterial as LoadEmpty does, but passes it to engine.t instead of engine.n.
		/// The Public getters read engine.t() with the same accessor names the Tertiary members
		/// use.
		/// </summary>
		public virtual void LoadPublicEmpty () {
			try {
				engine.t(new KeyMaterial());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void LoadPublicFromText (string value) {
			try {
				engine.t(new KeyMaterial(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The array is cloned before KeyMaterial is built, so the caller's array stays separate.
		/// </summary>
		public virtual void LoadPublicFromBytes (byte[] data) {
			try {
				engine.t(new KeyMaterial((byte[])((data != null)? data.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Takes the same store type codes as the Primary loaders, passed to KeyMaterial and then
		/// to engine.t.
		/// </summary>
		public virtual void LoadPublicFromFields (int storeType, string store, string storePassword, string subject) {
			try {
				engine.t(new KeyMaterial(storeType, store, storePassword, subject));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void LoadPublicFromDetails (int storeType, string store, string storePassword, string subject, string configuration) {
			try {
				engine.t(new KeyMaterial(storeType, store, storePassword, subject, configuration));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// encoded is cloned, and the strings are passed as given.
		/// </summary>
		public virtual void LoadPublicFromFields (int storeType, string store, string storePassword, byte[] encoded) {
			try {
				engine.t(new KeyMaterial(storeType, store, storePassword, (byte[])((encoded != null)? encoded.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void LoadPublicFromFields (int storeType, byte[] store, string storePassword, string subject) {
			try {
				engine.t(new KeyMaterial(storeType, (byte[])((store != null)? store.Clone() : null), storePassword, subject));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void LoadPublicFromDetails (int storeType, byte[] store, string storePassword, string subject, string configuration) {
			try {
				engine.t(new KeyMaterial(storeType, (byte[])((store != null)? store.Clone() : null), storePassword, subject, configuration));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// store and encoded are cloned separately, and either may be null.
		/// </summary>
		public virtual void LoadPublicFromFields (int storeType, byte[] store, string storePassword, byte[] encoded) {
			try {
				engine.t(new KeyMaterial(storeType, (byte[])((store != null)? store.Clone() : null), storePassword, (byte[])((encoded != null)? encoded.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Lets callers check before using the Secondary getters, which dereference engine.K() with
		/// no null test.
		/// </summary>
		public virtual bool IsSecondaryAbsent () {
			try {
				return engine.K() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The Secondary members mirror the Primary ones call for call, but through engine.K()
		/// instead of engine.H().
		/// </summary>
		public virtual string GetSecondaryText () {
			string result = engine.K().dWW();
			return result;
		}
	
		
		public virtual byte[] GetSecondaryBytes () {
			byte[] result = engine.K().ddu();
			return result;
		}
	
		
		/// <summary>
		/// Clones data and stores it through K on the secondary key object.
		/// </summary>
		public virtual void SetSecondaryBytes (byte[] data) {
			try {
				engine.K().K((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetSecondaryBytesRange (byte[] data, int off, int len) {
			try {
				engine.K().K(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Converts the text with ByteConverter.sQ into the same K call as SetSecondaryBytes.
		/// </summary>
		public virtual void SetSecondaryText (string value) {
			try {
				engine.K().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetSecondaryAlias () {
			string result = engine.K().dWi();
			return result;
		}
	
		
		public virtual string GetSecondaryIssuer () {
			string result = engine.K().dWm();
			return result;
		}
	
		
		public virtual void SetSecondaryAlias (string value) {
			try {
				engine.K().y(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetSecondarySubject () {
			string result = engine.K().dih();
			return result;
		}
	
		
		public virtual string GetSecondarySerial () {
			string result = engine.K().dik();
			return result;
		}
	
		
		public virtual string GetSecondaryThumbprint () {
			string result = engine.K().diR();
			return result;
		}
	
		
		public virtual string GetSecondaryPassphrase () {
			string result = engine.K().dWR();
			return result;
		}
	
		
		public virtual string GetSecondaryFriendlyName () {
			string result = engine.K().dWB();
			return result;
		}
	
		
		public virtual bool IsSecondaryProtected () {
			bool result = engine.K().dWS();
			return result;
		}
	
		
		public virtual string GetSecondaryDescription () {
			string result = engine.K().dWl();
			return result;
		}
	
		
		public virtual string GetSecondaryContainer () {
			string result = engine.K().dWN();
			return result;
		}
	
		
		public virtual string GetSecondaryProvider () {
			string result = engine.K().dWx();
			return result;
		}
	
		
		/// <summary>
		/// The passphrase goes to j as given, with no null test.
		/// </summary>
		public virtual void SetSecondaryPassphrase (string value) {
			try {
				engine.K().j(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual int GetSecondaryKeyLength () {
			int result = engine.K().dWY();
			return result;
		}
	
		
		public virtual string GetSecondaryAlgorithm () {
			string result = engine.K().dWa();
			return result;
		}
	
		
		public virtual string GetSecondaryKeyUsage () {
			string result = engine.K().dWF();
			return result;
		}
	
		
		public virtual byte[] GetSecondaryPublicKey () {
			byte[] result = engine.K().ddS();
			return result;
		}
	
		
		/// <summary>
		/// The array is cloned before H(byte[]) on the secondary key object.
		/// </summary>
		public virtual void SetSecondaryPublicKey (byte[] data) {
			try {
				engine.K().H((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetSecondaryPublicKeyRange (byte[] data, int off, int len) {
			try {
				engine.K().H(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetSecondaryPublicKeyText (string value) {
			try {
				engine.K().H(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetSecondaryCommonName () {
			string result = engine.K().ddB();
			return result;
		}
	
		
		public virtual void SetSecondaryFriendlyName (string value) {
			try {
				engine.K().X(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual int GetSecondaryStoreTypeCode () {
			int result = engine.K().ddN();
			return result;
		}
	
		
		/// <summary>
		/// Uses the same table as GetPrimaryStoreType. For example, 99 gives "AUTO", and codes from
		/// 24 to 98 give ClientException.
		/// </summary>
		public virtual string GetSecondaryStoreType () {
			try {
				int value = GetSecondaryStoreTypeCode();
				switch (value) {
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
					throw new EdiException("The Enum value '" + value + "' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The number goes to n on the secondary key object with no range test in this method.
		/// </summary>
		public virtual void SetSecondaryStoreTypeCode (int value) {
			try {
				engine.K().n(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Uses the same case-insensitive name table as SetPrimaryStoreType, so "Auto" stores 99.
		/// Null and unknown names give ClientException.
		/// </summary>
		public virtual void SetSecondaryStoreType (string value) {
			try {
				if ((value == null)) {
					throw new EdiException("The Enum string value can\'t be null.");
				}
				switch (value.ToUpper()) {
				case "USER":
					SetSecondaryStoreTypeCode(0);
					break;
				case "MACHINE":
					SetSecondaryStoreTypeCode(1);
					break;
				case "PFXFILE":
					SetSecondaryStoreTypeCode(2);
					break;
				case "PFXBLOB":
					SetSecondaryStoreTypeCode(3);
					break;
				case "JKSFILE":
					SetSecondaryStoreTypeCode(4);
					break;
				case "JKSBLOB":
					SetSecondaryStoreTypeCode(5);
					break;
				case "PEMKEY_FILE":
					SetSecondaryStoreTypeCode(6);
					break;
				case "PEMKEY_BLOB":
					SetSecondaryStoreTypeCode(7);
					break;
				case "PUBLIC_KEY_FILE":
					SetSecondaryStoreTypeCode(8);
					break;
				case "PUBLIC_KEY_BLOB":
					SetSecondaryStoreTypeCode(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					SetSecondaryStoreTypeCode(10);
					break;
				case "P7BFILE":
					SetSecondaryStoreTypeCode(11);
					break;
				case "P7BBLOB":
					SetSecondaryStoreTypeCode(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					SetSecondaryStoreTypeCode(13);
					break;
				case "PPKFILE":
					SetSecondaryStoreTypeCode(14);
					break;
				case "PPKBLOB":
					SetSecondaryStoreTypeCode(15);
					break;
				case "XMLFILE":
					SetSecondaryStoreTypeCode(16);
					break;
				case "XMLBLOB":
					SetSecondaryStoreTypeCode(17);
					break;
				case "JWKFILE":
					SetSecondaryStoreTypeCode(18);
					break;
				case "JWKBLOB":
					SetSecondaryStoreTypeCode(19);
					break;
				case "SECURITY_KEY":
					SetSecondaryStoreTypeCode(20);
					break;
				case "BCFKSFILE":
					SetSecondaryStoreTypeCode(21);
					break;
				case "BCFKSBLOB":
					SetSecondaryStoreTypeCode(22);
					break;
				case "PKCS11":
					SetSecondaryStoreTypeCode(23);
					break;
				case "AUTO":
					SetSecondaryStoreTypeCode(99);
					break;
				default:
					throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
				}
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetSecondaryIssuerName () {
			string result = engine.K().dWh();
			return result;
		}
	
		
		public virtual void SetSecondaryDescription (string value) {
			try {
				engine.K().U(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetSecondaryFingerprint () {
			string result = engine.K().dda();
			return result;
		}
	
		
		public virtual string GetSecondaryLocation () {
			string result = engine.K().dWo();
			return result;
		}
	
		
		public virtual string GetSecondaryOwner () {
			string result = engine.K().dWp();
			return result;
		}
	
		
		public virtual string GetSecondarySignatureAlgorithm () {
			string result = engine.K().dWv();
			return result;
		}
	
		
		public virtual string GetSecondaryPolicy () {
			string result = engine.K().dWz();
			return result;
		}
	
		
		public virtual void SetSecondaryIssuer (string value) {
			try {
				engine.K().b(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual int GetSecondaryIndex () {
			int result = engine.K().dim();
			return result;
		}
	
		
		/// <summary>
		/// The index goes to nV on the secondary key object unchanged.
		/// </summary>
		public virtual void SetSecondaryIndex (int index) {
			try {
				engine.K().nV(index);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetSecondaryLabel () {
			string result = engine.K().did();
			return result;
		}
	
		
		/// <summary>
		/// Passes a new empty KeyPartSet to engine.b.
		/// </summary>
		public virtual void ResetDefaultParts () {
			try {
				engine.b(new KeyPartSet());
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The four parts are cloned separately before going to engine.b, and null parts stay null.
		/// </summary>
		public virtual void LoadDefaultParts (byte[] part1, byte[] part2, byte[] part3, byte[] part4) {
			try {
				engine.b(new KeyPartSet((byte[])((part1 != null)? part1.Clone() : null), (byte[])((part2 != null)? part2.Clone() : null), (byte[])((part3 != null)? part3.Clone() : null), (byte[])((part4 != null)? part4.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The five-part form, cloned and stored the same way.
		/// </summary>
		public virtual void LoadDefaultPartsFull (byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5) {
			try {
				engine.b(new KeyPartSet((byte[])((part1 != null)? part1.Clone() : null), (byte[])((part2 != null)? part2.Clone() : null), (byte[])((part3 != null)? part3.Clone() : null), (byte[])((part4 != null)? part4.Clone() : null), (byte[])((part5 != null)? part5.Clone() : null)));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Lets callers check before the Public getters dereference engine.t().
		/// </summary>
		public virtual bool IsPublicAbsent () {
			try {
				return engine.t() == null;
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual byte[] GetPublicBytes () {
			byte[] result = engine.t().c();
			return result;
		}
	
		
		/// <summary>
		/// Clones data before K on the public part set.
		/// </summary>
		public virtual void SetPublicBytes (byte[] data) {
			try {
				engine.t().K((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicBytesRange (byte[] data, int off, int len) {
			try {
				engine.t().K(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicText (string value) {
			try {
				engine.t().K(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual byte[] GetPublicDigest () {
			byte[] result = engine.t().n();
			return result;
		}
	
		
		/// <summary>
		/// Clones the digest before r, as the tertiary digest setter does.
		/// </summary>
		public virtual void SetPublicDigest (byte[] data) {
			try {
				engine.t().r((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicDigestRange (byte[] data, int off, int len) {
			try {
				engine.t().r(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicDigestText (string value) {
			try {
				engine.t().r(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetPublicLabel () {
			string result = engine.t().t();
			return result;
		}
	
		
		/// <summary>
		/// Label writes go through M and reads through t(), matching the tertiary pair.
		/// </summary>
		public virtual void SetPublicLabel (string value) {
			try {
				engine.t().M(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual string GetPublicTag () {
			string result = engine.t().w();
			return result;
		}
	
		
		public virtual void SetPublicTag (string value) {
			try {
				engine.t().c(value);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual byte[] GetPublicNonce () {
			byte[] result = engine.t().e();
			return result;
		}
	
		
		/// <summary>
		/// Clones the nonce before D. GetPublicNonce reads e().
		/// </summary>
		public virtual void SetPublicNonce (byte[] data) {
			try {
				engine.t().D((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicNonceRange (byte[] data, int off, int len) {
			try {
				engine.t().D(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicNonceText (string value) {
			try {
				engine.t().D(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual byte[] GetPublicIv () {
			byte[] result = engine.t().U();
			return result;
		}
	
		
		/// <summary>
		/// Clones the IV before V. GetPublicIv reads U().
		/// </summary>
		public virtual void SetPublicIv (byte[] data) {
			try {
				engine.t().V((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicIvRange (byte[] data, int off, int len) {
			try {
				engine.t().V(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicIvText (string value) {
			try {
				engine.t().V(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual byte[] GetPublicMac () {
			byte[] result = engine.t().X();
			return result;
		}
	
		
		/// <summary>
		/// Clones the MAC before A. GetPublicMac reads X().
		/// </summary>
		public virtual void SetPublicMac (byte[] data) {
			try {
				engine.t().A((byte[])((data != null)? data.Clone() : null));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicMacRange (byte[] data, int off, int len) {
			try {
				engine.t().A(ByteConverter.BQ(data, off, len));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		public virtual void SetPublicMacText (string value) {
			try {
				engine.t().A(ByteConverter.sQ(value));
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// engine.O() with no argument returns the flag, while O(byte[]) is the payload setter. The
		/// constructor starts the flag false through U.
		/// </summary>
		public virtual bool IsEnabled () {
			bool result = engine.O();
			return result;
		}
	
		
		/// <summary>
		/// Writes the flag through engine.U, the same call the constructor uses to start it false.
		/// </summary>
		public virtual void SetEnabled (bool enabled) {
			try {
				engine.U(enabled);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Passes name to engine.ddB and returns its result. Only EdiException is wrapped.
		/// </summary>
		public virtual string ResolveCommonName (string name) {
			try {
				return engine.ddB(name);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Runs engine.Z(). Failures come back as ClientException.
		/// </summary>
		public virtual void Finish () {
			try {
				engine.Z();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Runs engine.xG(). Failures come back as ClientException.
		/// </summary>
		public virtual void Commit () {
			try {
				engine.xG();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// The explicit cast throws InvalidCastException when source is not a NativeStream. That
		/// exception is not wrapped, since only EdiException is caught.
		/// </summary>
		public virtual void LoadFromStream (System.IO.Stream source) {
			try {
				engine.P((NativeStream)source);
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Runs engine.xr() and wraps any EdiException.
		/// </summary>
		public virtual void FlushPending () {
			try {
				engine.xr();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Returns the result of engine.xM(). An EdiException comes back as ClientException.
		/// </summary>
		public virtual bool HasPendingData () {
			try {
				return engine.xM();
			} catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}
	
		
		/// <summary>
		/// Forwards the code and message to the listener. With no listener, as after the
		/// parameterless constructor, the report is dropped silently.
		/// </summary>
		public virtual void ReportError (int code, string message) {
			if ((listener != null)) {
				listener.A(code, message);
			}
		}
	
		
		/// <summary>
		/// Forwards current and percent to the listener unchanged, or does nothing when listener is
		/// null.
		/// </summary>
		public virtual void ReportProgress (long current, int percent) {
			if ((listener != null)) {
				listener.T(current, percent);
			}
		}
	}
}
