/*
 * Exposes one CmsEncoder through a flat set of getters, setters and actions, and most calls end in
 * the encoder itself or in a KeyMaterial or AttachmentItem object it returns. Key data sits in two
 * single slots and four indexed lists. The private slot is read through dTN and replaced through
 * j. The public slot is read through dTQ and replaced through M. The KeyMaterial lists come from
 * dlh and dlk, and the AttachmentItem lists from dTp and dTz. Mutators and actions rethrow
 * EdiException as ClientException, while most plain getters have no handler, and Dispose ends the
 * encoder's use by this instance.
 */
using System;
using System.IO;

namespace Archiving {
	/// <summary>
	/// Owns the CmsEncoder built in its constructor and releases it in Dispose. After Dispose, any
	/// member that reads encoder fails with NullReferenceException; the Notify methods are the
	/// exception, because they touch only sink.
	/// </summary>
	internal class KeyStore2 : Val, System.IDisposable {
		/// <summary>
		/// Passes a null sink, so NotifyStatus, NotifyFields and NotifyFieldBytes do nothing on an
		/// instance built this way.
		/// </summary>
		public KeyStore2() : this((EventSink5) null) {}

		/// <summary>
		/// Passes null as val, so the full constructor gives this instance to CmsEncoder as both
		/// its first and its second argument.
		/// </summary>
		public KeyStore2(EventSink5 owner) : this(owner, null) {}

		/// <summary>
		/// Assigned once in the constructor and set to null only by Dispose. Apart from sink, this
		/// class keeps no state of its own; every key, list and flag is reached through this
		/// reference.
		/// </summary>
		private CmsEncoder encoder = null;

		/// <summary>
		/// Set only in the constructor and never reassigned. It may be null, and the three Notify
		/// methods test it before every forward.
		/// </summary>
		private EventSink5 sink = null;

		/// <summary>
		/// Builds the encoder first and then pushes a fixed set of defaults through the same
		/// encoder members that the public setters call. A new instance therefore matches a fresh
		/// encoder that has had those setters applied, minus the ClientException wrapping.
		/// </summary>
		public KeyStore2(EventSink5 owner, Object val) {
			this.sink = owner;
			// An EdiException from any call in this block skips the remaining calls, and the
			// constructor still returns normally. If the CmsEncoder constructor itself throws,
			// encoder stays null and only Dispose and the Notify methods can run without a
			// NullReferenceException.
			try {
				// When val is null, this instance takes its place, so CmsEncoder always receives a
				// non-null second argument.
				encoder = new CmsEncoder(this, val == null ? this : val);
				// V, K, G, O and D are the members that SetPersistent, SetAlgorithm, SetArmored,
				// SetCompressed and SetHidden call. These lines act like SetPersistent(true),
				// SetAlgorithm("3DES"), SetArmored(true), SetCompressed(false) and
				// SetHidden(false).
				this.encoder.V(true);
				this.encoder.K("3DES");
				this.encoder.G(true);
				this.encoder.O(false);
				this.encoder.D(false);
				// PQ, PF, PP and Pw are the members behind SetPassphrase, SetSalt, SetLocation and
				// SetHostName. Here they receive an empty string, a new zero-length array, an
				// empty string and an empty string.
				this.encoder.PQ("");
				this.encoder.PF(new byte[] {});
				this.encoder.PP("");
				this.encoder.Pw("");
				// PC is what SetSigned calls and Ps is what SetFileName calls, so the "SHA256"
				// string goes through the same member as SetFileName. PN and PX back SetExportable
				// and SetImportable, and both start with false.
				this.encoder.PC(true);
				this.encoder.Ps("SHA256");
				this.encoder.PN(false);
				this.encoder.PX(false);
			}
			catch (EdiException _ex) {
			}
		}
		
		/// <summary>
		/// A second call finds encoder already null and does nothing. The field is cleared after
		/// Dispose is called on it, so a later call cannot dispose the same encoder twice.
		/// </summary>
		public void Dispose() {
			if ( this.encoder != null ) { this.encoder.Dispose(); this.encoder = null; }
		}
		
		/// <summary>
		/// Uses j, the same encoder member as every LoadKey overload, and hands it a KeyMaterial
		/// built with no arguments rather than null.
		/// </summary>
		public virtual void ClearKey() {
			try {
				encoder.j(new KeyMaterial());
			} catch (EdiException e2) {
				// The original EdiException is passed to the ClientException constructor, so
				// callers of the mutators and actions in this class need to catch only
				// ClientException.
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The string reaches KeyMaterial unchanged. Only the byte-array overloads copy their input
		/// first.
		/// </summary>
		public virtual void LoadKey(String key) {
			try {
				encoder.j(new KeyMaterial(key));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void LoadKey(byte[] key) {
			try {
				// Cloning keeps a caller who later overwrites or zeroes its own array from
				// changing what KeyMaterial received. A null array goes through as null, because
				// Clone runs only on non-null input.
				encoder.j(new KeyMaterial(key == null ? null : (byte[]) key.Clone()));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The four LoadKeyFields overloads differ only in whether store_pass and keyalg_keylen
		/// arrive as strings or byte arrays. Byte arrays are cloned before KeyMaterial sees them;
		/// strings are passed as is.
		/// </summary>
		public virtual void LoadKeyFields(int @store, String store_pass, String dn, String keyalg_keylen) {
			try {
				encoder.j(new KeyMaterial(@store, store_pass, dn, keyalg_keylen));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Adds store_type ahead of store, which selects KeyMaterial's five-argument constructor
		/// instead of the four-argument one used by LoadKeyFields.
		/// </summary>
		public virtual void LoadKeyFieldsEx(int @store_type, String store, String store_pass, String dn, String keyalg_keylen) {
			try {
				encoder.j(new KeyMaterial(store_type, store, store_pass, dn, keyalg_keylen));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Only keyalg_keylen is cloned here; store_pass is a string and goes through unchanged.
		/// </summary>
		public virtual void LoadKeyFields(int @store, String store_pass, String dn, byte[] keyalg_keylen) {
			try {
				encoder.j(new KeyMaterial(@store, store_pass, dn, keyalg_keylen == null ? null : (byte[]) keyalg_keylen.Clone()));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Only store_pass is cloned here; keyalg_keylen is a string.
		/// </summary>
		public virtual void LoadKeyFields(int @store, byte[] store_pass, String dn, String keyalg_keylen) {
			try {
				encoder.j(new KeyMaterial(@store, store_pass == null ? null : (byte[]) store_pass.Clone(), dn, keyalg_keylen));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The byte-array store is cloned, and the other text arguments go through as given.
		/// </summary>
		public virtual void LoadKeyFieldsEx(int @store_type, byte[] store, String store_pass, String dn, String keyalg_keylen) {
			try {
				encoder.j(new KeyMaterial(store_type, store == null ? null : (byte[]) store.Clone(), store_pass, dn, keyalg_keylen));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Both arrays are cloned separately, so neither copy shares storage with the caller's
		/// arrays.
		/// </summary>
		public virtual void LoadKeyFields(int @store, byte[] store_pass, String dn, byte[] keyalg_keylen) {
			try {
				encoder.j(new KeyMaterial(@store, store_pass == null ? null : (byte[]) store_pass.Clone(), dn, keyalg_keylen == null ? null : (byte[]) keyalg_keylen.Clone()));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Tests the same dTN result that the private-key getters below dereference without a null
		/// check. Call this first: when dTN is null, those getters throw NullReferenceException,
		/// which is not wrapped because they have no handler.
		/// </summary>
		public virtual bool IsKeyMissing() {
			try {
				return encoder.dTN() == null;
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Like the other private-key getters, this reads straight from dTN and returns the result
		/// with no copying and no exception handling of its own.
		/// </summary>
		public virtual String GetText() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWW();
			return rd_val__;
		}
		
		/// <summary>
		/// No clone is made here, unlike SetBytes, which clones what it receives.
		/// </summary>
		public virtual byte[] GetBytes() {
			byte[] rd_val__;
			rd_val__ = encoder.dTN().ddu();
			return rd_val__;
		}
		
		/// <summary>
		/// All three SetBytes variants write through K on the current private KeyMaterial; this one
		/// clones a non-null array first.
		/// </summary>
		public virtual void SetBytes(byte[] value) {
			try {
				encoder.dTN().K(value == null ? null : (byte[]) value.Clone());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// offset and length are not checked here. They go to ByteConverter.BQ with the array, and
		/// BQ's result is handed to K without another copy.
		/// </summary>
		public virtual void SetBytesRange(byte[] value, int offset, int length) {
			try {
				encoder.dTN().K(ByteConverter.BQ(value, offset, length));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// ByteConverter.sQ turns the string into K's argument, and there is no null check here, so
		/// a null string is left to sQ.
		/// </summary>
		public virtual void SetBytes(String value) {
			try {
				encoder.dTN().K(ByteConverter.sQ(value));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetPassword() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWi();
			return rd_val__;
		}
		
		public virtual String GetAlias() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWm();
			return rd_val__;
		}
		
		/// <summary>
		/// Writes through y on the current key; GetPassword reads the matching value through dWi.
		/// </summary>
		public virtual void SetPassword(String value) {
			try {
				encoder.dTN().y(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetSubject() {
			String rd_val__;
			rd_val__ = encoder.dTN().dih();
			return rd_val__;
		}
		
		public virtual String GetIssuer() {
			String rd_val__;
			rd_val__ = encoder.dTN().dik();
			return rd_val__;
		}
		
		public virtual String GetSerial() {
			String rd_val__;
			rd_val__ = encoder.dTN().diR();
			return rd_val__;
		}
		
		public virtual String GetFingerprint() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWR();
			return rd_val__;
		}
		
		public virtual String GetComment() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWB();
			return rd_val__;
		}
		
		/// <summary>
		/// Like the other getters here, this has no handler, so any exception from dTN or dWS
		/// reaches the caller unwrapped.
		/// </summary>
		public virtual bool IsEnabled() {
			bool rd_val__;
			rd_val__ = encoder.dTN().dWS();
			return rd_val__;
		}
		
		public virtual String GetDescription() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWl();
			return rd_val__;
		}
		
		public virtual String GetLabel() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWN();
			return rd_val__;
		}
		
		public virtual String GetName() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWx();
			return rd_val__;
		}
		
		/// <summary>
		/// This j belongs to the KeyMaterial returned by dTN. It is not the encoder-level j that
		/// LoadKey and ClearKey use to replace the whole key.
		/// </summary>
		public virtual void SetName(String value) {
			try {
				encoder.dTN().j(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual int GetFlags() {
			int rd_val__;
			rd_val__ = encoder.dTN().dWY();
			return rd_val__;
		}
		
		public virtual String GetHeader() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWa();
			return rd_val__;
		}
		
		public virtual String GetFooter() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWF();
			return rd_val__;
		}
		
		/// <summary>
		/// The Encoded family follows the Bytes family, but reads through ddS and writes through H,
		/// with the same clone, range and string variants.
		/// </summary>
		public virtual byte[] GetEncoded() {
			byte[] rd_val__;
			rd_val__ = encoder.dTN().ddS();
			return rd_val__;
		}
		
		/// <summary>
		/// A non-null array is cloned before H sees it, as in SetBytes.
		/// </summary>
		public virtual void SetEncoded(byte[] value) {
			try {
				encoder.dTN().H(value == null ? null : (byte[]) value.Clone());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The range goes unchecked to ByteConverter.BQ, as in SetBytesRange.
		/// </summary>
		public virtual void SetEncodedRange(byte[] value, int offset, int length) {
			try {
				encoder.dTN().H(ByteConverter.BQ(value, offset, length));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void SetEncoded(String value) {
			try {
				encoder.dTN().H(ByteConverter.sQ(value));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetEncoding() {
			String rd_val__;
			rd_val__ = encoder.dTN().ddB();
			return rd_val__;
		}
		
		/// <summary>
		/// Writes through X; GetEncoding reads the matching value back through ddB on the same
		/// KeyMaterial.
		/// </summary>
		public virtual void SetEncoding(String value) {
			try {
				encoder.dTN().X(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Returns the raw integer from ddN. GetFormatName turns it into a name.
		/// </summary>
		public virtual int GetFormatCode() {
			int rd_val__;
			rd_val__ = encoder.dTN().ddN();
			return rd_val__;
		}
		
		/// <summary>
		/// Maps codes 0 through 23 and 99 to fixed names: for example, 4 gives "JKSFILE" and 99
		/// gives "AUTO". Any other code, such as 24 or -1, reaches the default case, and its
		/// EdiException becomes a ClientException below.
		/// </summary>
		public virtual String GetFormatName() {
			try {
				int e;
				e = GetFormatCode();
				// This table must match the one in SetFormat(String) and the two public-key
				// tables. If they drift apart, a name read here can fail, or map to another code,
				// when passed back.
				switch (e) {
					case 0: return "USER";
					case 1: return "MACHINE";
					case 2: return "PFXFILE";
					case 3: return "PFXBLOB";
					case 4: return "JKSFILE";
					case 5: return "JKSBLOB";
					case 6: return "PEMKEY_FILE";
					case 7: return "PEMKEY_BLOB";
					case 8: return "PUBLIC_KEY_FILE";
					case 9: return "PUBLIC_KEY_BLOB";
					case 10: return "SSHPUBLIC_KEY_BLOB";
					case 11: return "P7BFILE";
					case 12: return "P7BBLOB";
					case 13: return "SSHPUBLIC_KEY_FILE";
					case 14: return "PPKFILE";
					case 15: return "PPKBLOB";
					case 16: return "XMLFILE";
					case 17: return "XMLBLOB";
					case 18: return "JWKFILE";
					case 19: return "JWKBLOB";
					case 20: return "SECURITY_KEY";
					case 21: return "BCFKSFILE";
					case 22: return "BCFKSBLOB";
					case 23: return "PKCS11";
					case 99: return "AUTO";
					default: throw new EdiException("The Enum value '" + e + "' is invalid.");
				}
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The code goes to n with no range check here. If n accepts a value the tables lack, such
		/// as 50, a later GetFormatName call throws on it.
		/// </summary>
		public virtual void SetFormat(int value) {
			try {
				encoder.dTN().n(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void SetFormat(String value) {
			try {
			// Rejects null explicitly instead of letting ToUpper throw NullReferenceException, so
			// a null name surfaces as ClientException like any other bad name.
			if (value == null) throw new EdiException("The Enum string value can't be null.");
			switch (value.ToUpper()) {
				case "USER":SetFormat(0);break;
				case "MACHINE":SetFormat(1);break;
				case "PFXFILE":SetFormat(2);break;
				case "PFXBLOB":SetFormat(3);break;
				case "JKSFILE":SetFormat(4);break;
				case "JKSBLOB":SetFormat(5);break;
				case "PEMKEY_FILE":SetFormat(6);break;
				case "PEMKEY_BLOB":SetFormat(7);break;
				case "PUBLIC_KEY_FILE":SetFormat(8);break;
				case "PUBLIC_KEY_BLOB":SetFormat(9);break;
				case "SSHPUBLIC_KEY_BLOB":SetFormat(10);break;
				case "P7BFILE":SetFormat(11);break;
				case "P7BBLOB":SetFormat(12);break;
				case "SSHPUBLIC_KEY_FILE":SetFormat(13);break;
				case "PPKFILE":SetFormat(14);break;
				case "PPKBLOB":SetFormat(15);break;
				case "XMLFILE":SetFormat(16);break;
				case "XMLBLOB":SetFormat(17);break;
				case "JWKFILE":SetFormat(18);break;
				case "JWKBLOB":SetFormat(19);break;
				case "SECURITY_KEY":SetFormat(20);break;
				case "BCFKSFILE":SetFormat(21);break;
				case "BCFKSBLOB":SetFormat(22);break;
				case "PKCS11":SetFormat(23);break;
				case "AUTO":SetFormat(99);break;
				// Any name not listed above ends here, and the catch below rethrows it as
				// ClientException.
				default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}			
		}
		
		public virtual String GetPrefix() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWh();
			return rd_val__;
		}
		
		/// <summary>
		/// Writes through U; GetPrefix reads the matching value through dWh.
		/// </summary>
		public virtual void SetPrefix(String value) {
			try {
				encoder.dTN().U(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// GetSuffix, GetExtension, GetPurpose and GetUsage have no setter in this class; they only
		/// read from dTN.
		/// </summary>
		public virtual String GetSuffix() {
			String rd_val__;
			rd_val__ = encoder.dTN().dda();
			return rd_val__;
		}
		
		public virtual String GetExtension() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWo();
			return rd_val__;
		}
		
		public virtual String GetPurpose() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWp();
			return rd_val__;
		}
		
		public virtual String GetUsage() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWv();
			return rd_val__;
		}
		
		public virtual String GetScope() {
			String rd_val__;
			rd_val__ = encoder.dTN().dWz();
			return rd_val__;
		}
		
		/// <summary>
		/// Writes through b; GetScope reads through dWz.
		/// </summary>
		public virtual void SetScope(string value) {
			try {
				encoder.dTN().b(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual int GetIterations() {
			int rd_val__;
			rd_val__ = encoder.dTN().dim();
			return rd_val__;
		}
		
		/// <summary>
		/// No range check is made here, so zero or negative counts go straight to nV.
		/// </summary>
		public virtual void SetIterations(int value) {
			try {
				encoder.dTN().nV(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetHash() {
			String rd_val__;
			rd_val__ = encoder.dTN().did();
			return rd_val__;
		}
		
		/// <summary>
		/// Reads dTu on the encoder itself rather than through dTN, so at this level it does not
		/// depend on a private key being loaded.
		/// </summary>
		public virtual bool IsPersistent() {
			bool rd_val__;
			rd_val__ = encoder.dTu();
			return rd_val__;
		}
		
		/// <summary>
		/// V is also the member the constructor calls with true.
		/// </summary>
		public virtual void SetPersistent(bool value) {
			try {
				encoder.V(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetAlgorithm() {
			String rd_val__;
			rd_val__ = encoder.dTJ();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first passes "3DES" to this same K member.
		/// </summary>
		public virtual void SetAlgorithm(String value) {
			try {
				encoder.K(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual bool IsArmored() {
			bool rd_val__;
			rd_val__ = encoder.dTx();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first calls G with true.
		/// </summary>
		public virtual void SetArmored(bool value) {
			try {
				encoder.G(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual bool IsCompressed() {
			bool rd_val__;
			rd_val__ = encoder.dTa();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first calls O with false.
		/// </summary>
		public virtual void SetCompressed(bool value) {
			try {
				encoder.O(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual bool IsHidden() {
			bool rd_val__;
			rd_val__ = encoder.dTF();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first calls D with false.
		/// </summary>
		public virtual void SetHidden(bool value) {
			try {
				encoder.D(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetPassphrase() {
			String rd_val__;
			rd_val__ = encoder.dSQ();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first calls PQ with an empty string.
		/// </summary>
		public virtual void SetPassphrase(String value) {
			try {
				encoder.PQ(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual byte[] GetSalt() {
			byte[] rd_val__;
			rd_val__ = encoder.dSE();
			return rd_val__;
		}
		
		/// <summary>
		/// The array goes to PF as given, with no copy made here. The constructor's first PF call
		/// supplies a new empty array.
		/// </summary>
		public virtual void SetSalt(byte[] value) {
			try {
				encoder.PF(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Same path as SetBytesRange: the range goes unchecked to ByteConverter.BQ, and BQ's
		/// result goes to PF.
		/// </summary>
		public virtual void SetSaltRange(byte[] value, int offset, int length) {
			try {
				encoder.PF(ByteConverter.BQ(value, offset, length));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Converts the text with TextCodec2.V, passing encoder.ov() as the second argument.
		/// GetRecordBytesText, GetRecordEncodedText and their Entry counterparts pass that same
		/// ov() value to TextCodec2.n.
		/// </summary>
		public virtual void SetSaltText(String value) {
			try {
				encoder.PF(TextCodec2.V(value, encoder.ov()));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// dTp is indexed with no range check here. Each element is cast to AttachmentItem: the
		/// value goes through G and A, the label through r and b. An element of another type throws
		/// InvalidCastException, unwrapped, because this getter has no handler.
		/// </summary>
		public virtual String GetAttributeValue(int index) {
			String rd_val__;
			rd_val__ = ((AttachmentItem) encoder.dTp()[index]).G();
			return rd_val__;
		}
		
		/// <summary>
		/// Only EdiException from A is converted; a failed cast or index escapes as the runtime
		/// raises it.
		/// </summary>
		public virtual void SetAttributeValue(int index, String value) {
			try {
				((AttachmentItem) encoder.dTp()[index]).A(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Reads the label through r, on the same element that GetAttributeValue reads through G.
		/// </summary>
		public virtual String GetAttributeLabel(int index) {
			String rd_val__;
			rd_val__ = ((AttachmentItem) encoder.dTp()[index]).r();
			return rd_val__;
		}
		
		/// <summary>
		/// Writes the label through b; the item's value, set through A, is left alone.
		/// </summary>
		public virtual void SetAttributeLabel(int index, String value) {
			try {
				((AttachmentItem) encoder.dTp()[index]).b(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetLocation() {
			String rd_val__;
			rd_val__ = encoder.dTv();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first calls PP with an empty string.
		/// </summary>
		public virtual void SetLocation(String value) {
			try {
				encoder.PP(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetDirectory() {
			String rd_val__;
			rd_val__ = encoder.dTY();
			return rd_val__;
		}
		
		/// <summary>
		/// Writes through w; GetDirectory reads through dTY.
		/// </summary>
		public virtual void SetDirectory(String value) {
			try {
				encoder.w(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// IsLocked and IsReadOnly read dlW and dld and have no setters in this class.
		/// </summary>
		public virtual bool IsLocked() {
			bool rd_val__;
			rd_val__ = encoder.dlW();
			return rd_val__;
		}
		
		public virtual bool IsReadOnly() {
			bool rd_val__;
			rd_val__ = encoder.dld();
			return rd_val__;
		}
		
		public virtual String GetHostName() {
			String rd_val__;
			rd_val__ = encoder.dSu();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first calls Pw with an empty string.
		/// </summary>
		public virtual void SetHostName(String value) {
			try {
				encoder.Pw(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Returns the array from dSC with no copy made here; this class has no setter for it.
		/// </summary>
		public virtual byte[] GetNonce() {
			byte[] rd_val__;
			rd_val__ = encoder.dSC();
			return rd_val__;
		}
		
		/// <summary>
		/// dTz is handled the same way as the dTp list behind the Attribute methods, with the same
		/// G/A and r/b members on AttachmentItem and no range check.
		/// </summary>
		public virtual String GetSettingValue(int index) {
			String rd_val__;
			rd_val__ = ((AttachmentItem) encoder.dTz()[index]).G();
			return rd_val__;
		}
		
		public virtual void SetSettingValue(int index, String value) {
			try {
				((AttachmentItem) encoder.dTz()[index]).A(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetSettingLabel(int index) {
			String rd_val__;
			rd_val__ = ((AttachmentItem) encoder.dTz()[index]).r();
			return rd_val__;
		}
		
		public virtual void SetSettingLabel(int index, String value) {
			try {
				((AttachmentItem) encoder.dTz()[index]).b(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Read-only here: no member of this class writes through the encoder for this value.
		/// </summary>
		public virtual String GetContainerName() {
			String rd_val__;
			rd_val__ = encoder.dlm();
			return rd_val__;
		}
		
		public virtual bool IsSigned() {
			bool rd_val__;
			rd_val__ = encoder.dTo();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first calls PC with true.
		/// </summary>
		public virtual void SetSigned(bool value) {
			try {
				encoder.PC(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The Record family indexes the dlh list and applies the same KeyMaterial members that the
		/// private-key methods use on dTN, such as dWW for text and ddu for bytes. store_index is
		/// not range-checked, and a failed cast to KeyMaterial is not wrapped.
		/// </summary>
		public virtual String GetRecordText(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWW();
			return rd_val__;
		}
		
		public virtual byte[] GetRecordBytes(int @store_index) {
			byte[] rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).ddu();
			return rd_val__;
		}
		
		/// <summary>
		/// Unlike GetRecordBytes, this method runs inside a handler, so an EdiException from the
		/// read or from the TextCodec2.n conversion becomes ClientException.
		/// </summary>
		public virtual String GetRecordBytesText(int @store_index) {
			try {
				return TextCodec2.n(((KeyMaterial) encoder.dlh()[@store_index]).ddu(), encoder.ov());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Clones a non-null array before K sees it, as SetBytes does for the private key.
		/// </summary>
		public virtual void SetRecordBytes(int @store_index, byte[] value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).K(value == null ? null : (byte[]) value.Clone());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The range goes unchecked to ByteConverter.BQ before reaching K on the indexed item.
		/// </summary>
		public virtual void SetRecordBytesRange(int @store_index, byte[] value, int offset, int length) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).K(ByteConverter.BQ(value, offset, length));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Converts through ByteConverter.sQ, as SetBytes(String) does.
		/// </summary>
		public virtual void SetRecordBytes(int @store_index, String value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).K(ByteConverter.sQ(value));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetRecordPassword(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWi();
			return rd_val__;
		}
		
		public virtual String GetRecordAlias(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWm();
			return rd_val__;
		}
		
		/// <summary>
		/// Writes through y on the indexed item; GetRecordPassword reads through dWi.
		/// </summary>
		public virtual void SetRecordPassword(int @store_index, String value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).y(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetRecordSubject(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dih();
			return rd_val__;
		}
		
		public virtual String GetRecordIssuer(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dik();
			return rd_val__;
		}
		
		public virtual String GetRecordSerial(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).diR();
			return rd_val__;
		}
		
		public virtual String GetRecordFingerprint(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWR();
			return rd_val__;
		}
		
		public virtual String GetRecordComment(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWB();
			return rd_val__;
		}
		
		public virtual bool IsRecordEnabled(int @store_index) {
			bool rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWS();
			return rd_val__;
		}
		
		public virtual String GetRecordDescription(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWl();
			return rd_val__;
		}
		
		public virtual String GetRecordLabel(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWN();
			return rd_val__;
		}
		
		public virtual String GetRecordName(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWx();
			return rd_val__;
		}
		
		/// <summary>
		/// Writes through j on the indexed item, not the encoder-level j behind LoadKey.
		/// </summary>
		public virtual void SetRecordName(int @store_index, String value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).j(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual int GetRecordFlags(int @store_index) {
			int rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWY();
			return rd_val__;
		}
		
		public virtual String GetRecordHeader(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWa();
			return rd_val__;
		}
		
		public virtual String GetRecordFooter(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWF();
			return rd_val__;
		}
		
		public virtual byte[] GetRecordEncoded(int @store_index) {
			byte[] rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).ddS();
			return rd_val__;
		}
		
		/// <summary>
		/// Same conversion as GetRecordBytesText, applied to the ddS value instead of ddu.
		/// </summary>
		public virtual String GetRecordEncodedText(int @store_index) {
			try {
				return TextCodec2.n(((KeyMaterial) encoder.dlh()[@store_index]).ddS(), encoder.ov());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Clones a non-null array before H sees it.
		/// </summary>
		public virtual void SetRecordEncoded(int @store_index, byte[] value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).H(value == null ? null : (byte[]) value.Clone());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The range goes unchecked to ByteConverter.BQ, and BQ's result goes to H.
		/// </summary>
		public virtual void SetRecordEncodedRange(int @store_index, byte[] value, int offset, int length) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).H(ByteConverter.BQ(value, offset, length));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Converts through ByteConverter.sQ before calling H.
		/// </summary>
		public virtual void SetRecordEncoded(int @store_index, String value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).H(ByteConverter.sQ(value));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetRecordEncoding(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).ddB();
			return rd_val__;
		}
		
		public virtual void SetRecordEncoding(int @store_index, String value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).X(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Returns only the raw code; the Record family has no name-based format getter or setter.
		/// </summary>
		public virtual int GetRecordFormat(int @store_index) {
			int rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).ddN();
			return rd_val__;
		}
		
		/// <summary>
		/// No range check is made here; the code goes to n on the indexed item.
		/// </summary>
		public virtual void SetRecordFormat(int @store_index, int value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).n(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetRecordPrefix(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWh();
			return rd_val__;
		}
		
		public virtual void SetRecordPrefix(int @store_index, String value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).U(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetRecordSuffix(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dda();
			return rd_val__;
		}
		
		public virtual String GetRecordExtension(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWo();
			return rd_val__;
		}
		
		public virtual String GetRecordPurpose(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWp();
			return rd_val__;
		}
		
		public virtual String GetRecordUsage(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWv();
			return rd_val__;
		}
		
		public virtual String GetRecordScope(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dWz();
			return rd_val__;
		}
		
		public virtual void SetRecordScope(int @store_index, String value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).b(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual int GetRecordIterations(int @store_index) {
			int rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).dim();
			return rd_val__;
		}
		
		/// <summary>
		/// No range check is made; the value goes straight to nV.
		/// </summary>
		public virtual void SetRecordIterations(int @store_index, int value) {
			try {
				((KeyMaterial) encoder.dlh()[@store_index]).nV(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetRecordHash(int @store_index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlh()[@store_index]).did();
			return rd_val__;
		}
		
		/// <summary>
		/// The public slot mirrors the private one: M replaces it and dTQ reads it, where the
		/// private slot uses j and dTN. It accepts the same KeyMaterial argument forms.
		/// </summary>
		public virtual void ClearPublicKey() {
			try {
				encoder.M(new KeyMaterial());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void LoadPublicKey(String key) {
			try {
				encoder.M(new KeyMaterial(key));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Clones a non-null array, as LoadKey(byte[]) does.
		/// </summary>
		public virtual void LoadPublicKey(byte[] key) {
			try {
				encoder.M(new KeyMaterial(key == null ? null : (byte[]) key.Clone()));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The LoadPublicKeyFields overloads clone byte-array arguments the same way as their
		/// LoadKeyFields twins.
		/// </summary>
		public virtual void LoadPublicKeyFields(int @store, String store_pass, String dn, String keyalg_keylen) {
			try {
				encoder.M(new KeyMaterial(@store, store_pass, dn, keyalg_keylen));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Picks KeyMaterial's five-argument constructor, as LoadKeyFieldsEx does.
		/// </summary>
		public virtual void LoadPublicKeyFieldsEx(int @store_type, String store, String store_pass, String dn, String keyalg_keylen) {
			try {
				encoder.M(new KeyMaterial(store_type, store, store_pass, dn, keyalg_keylen));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void LoadPublicKeyFields(int @store, String store_pass, String dn, byte[] keyalg_keylen) {
			try {
				encoder.M(new KeyMaterial(@store, store_pass, dn, keyalg_keylen == null ? null : (byte[]) keyalg_keylen.Clone()));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void LoadPublicKeyFields(int @store, byte[] store_pass, String dn, String keyalg_keylen) {
			try {
				encoder.M(new KeyMaterial(@store, store_pass == null ? null : (byte[]) store_pass.Clone(), dn, keyalg_keylen));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void LoadPublicKeyFieldsEx(int @store_type, byte[] store, String store_pass, String dn, String keyalg_keylen) {
			try {
				encoder.M(new KeyMaterial(store_type, store == null ? null : (byte[]) store.Clone(), store_pass, dn, keyalg_keylen));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void LoadPublicKeyFields(int @store, byte[] store_pass, String dn, byte[] keyalg_keylen) {
			try {
				encoder.M(new KeyMaterial(@store, store_pass == null ? null : (byte[]) store_pass.Clone(), dn, keyalg_keylen == null ? null : (byte[]) keyalg_keylen.Clone()));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Tests the dTQ value that every public-key getter below dereferences without a null
		/// check; call it before those getters.
		/// </summary>
		public virtual bool IsPublicKeyMissing() {
			try {
				return encoder.dTQ() == null;
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Public-key getters read straight from dTQ with no handler, so a null slot gives an
		/// unwrapped NullReferenceException.
		/// </summary>
		public virtual String GetPublicText() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWW();
			return rd_val__;
		}
		
		public virtual byte[] GetPublicBytes() {
			byte[] rd_val__;
			rd_val__ = encoder.dTQ().ddu();
			return rd_val__;
		}
		
		/// <summary>
		/// Clones a non-null array before K sees it.
		/// </summary>
		public virtual void SetPublicBytes(byte[] value) {
			try {
				encoder.dTQ().K(value == null ? null : (byte[]) value.Clone());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The range goes unchecked to ByteConverter.BQ.
		/// </summary>
		public virtual void SetPublicBytesRange(byte[] value, int offset, int length) {
			try {
				encoder.dTQ().K(ByteConverter.BQ(value, offset, length));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		/// <summary>
		/// Converts through ByteConverter.sQ before K.
		/// </summary>
		public virtual void SetPublicBytes(String value) {
			try {
				encoder.dTQ().K(ByteConverter.sQ(value));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		public virtual String GetPublicPassword() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWi();
			return rd_val__;
		}

		public virtual String GetPublicAlias() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWm();
			return rd_val__;
		}

		/// <summary>
		/// Writes through y on the public KeyMaterial.
		/// </summary>
		public virtual void SetPublicPassword(String value) {
			try {
				encoder.dTQ().y(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		public virtual String GetPublicSubject() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dih();
			return rd_val__;
		}

		public virtual String GetPublicIssuer() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dik();
			return rd_val__;
		}

		public virtual String GetPublicSerial() {
			String rd_val__;
			rd_val__ = encoder.dTQ().diR();
			return rd_val__;
		}

		public virtual String GetPublicFingerprint() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWR();
			return rd_val__;
		}

		public virtual String GetPublicComment() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWB();
			return rd_val__;
		}

		public virtual bool IsPublicEnabled() {
			bool rd_val__;
			rd_val__ = encoder.dTQ().dWS();
			return rd_val__;
		}

		public virtual String GetPublicDescription() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWl();
			return rd_val__;
		}

		public virtual String GetPublicLabel() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWN();
			return rd_val__;
		}

		public virtual String GetPublicName() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWx();
			return rd_val__;
		}

		/// <summary>
		/// Writes through j on the KeyMaterial from dTQ, not through the encoder's M.
		/// </summary>
		public virtual void SetPublicName(String value) {
			try {
				encoder.dTQ().j(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		public virtual int GetPublicFlags() {
			int rd_val__;
			rd_val__ = encoder.dTQ().dWY();
			return rd_val__;
		}

		public virtual String GetPublicHeader() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWa();
			return rd_val__;
		}

		public virtual String GetPublicFooter() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWF();
			return rd_val__;
		}

		public virtual byte[] GetPublicEncoded() {
			byte[] rd_val__;
			rd_val__ = encoder.dTQ().ddS();
			return rd_val__;
		}

		/// <summary>
		/// Clones a non-null array before H sees it.
		/// </summary>
		public virtual void SetPublicEncoded(byte[] value) {
			try {
				encoder.dTQ().H(value == null ? null : (byte[]) value.Clone());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		public virtual void SetPublicEncodedRange(byte[] value, int offset, int length) {
			try {
				encoder.dTQ().H(ByteConverter.BQ(value, offset, length));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		public virtual void SetPublicEncoded(String value) {
			try {
				encoder.dTQ().H(ByteConverter.sQ(value));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		public virtual String GetPublicEncoding() {
			String rd_val__;
			rd_val__ = encoder.dTQ().ddB();
			return rd_val__;
		}

		public virtual void SetPublicEncoding(String value) {
			try {
				encoder.dTQ().X(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		/// <summary>
		/// Raw code from ddN on the public slot; GetPublicFormatName names it.
		/// </summary>
		public virtual int GetPublicFormatCode() {
			int rd_val__;
			rd_val__ = encoder.dTQ().ddN();
			return rd_val__;
		}

		/// <summary>
		/// Same table as GetFormatName, but it reads the code from dTQ through GetPublicFormatCode:
		/// for example, 16 gives "XMLFILE". Unlisted codes become ClientException.
		/// </summary>
		public virtual String GetPublicFormatName() {
			try {
				int e;
				e = GetPublicFormatCode();
				// Keep this table identical to the other three format tables in this class.
				switch (e) {
					case 0: return "USER";
					case 1: return "MACHINE";
					case 2: return "PFXFILE";
					case 3: return "PFXBLOB";
					case 4: return "JKSFILE";
					case 5: return "JKSBLOB";
					case 6: return "PEMKEY_FILE";
					case 7: return "PEMKEY_BLOB";
					case 8: return "PUBLIC_KEY_FILE";
					case 9: return "PUBLIC_KEY_BLOB";
					case 10: return "SSHPUBLIC_KEY_BLOB";
					case 11: return "P7BFILE";
					case 12: return "P7BBLOB";
					case 13: return "SSHPUBLIC_KEY_FILE";
					case 14: return "PPKFILE";
					case 15: return "PPKBLOB";
					case 16: return "XMLFILE";
					case 17: return "XMLBLOB";
					case 18: return "JWKFILE";
					case 19: return "JWKBLOB";
					case 20: return "SECURITY_KEY";
					case 21: return "BCFKSFILE";
					case 22: return "BCFKSBLOB";
					case 23: return "PKCS11";
					case 99: return "AUTO";
					default: throw new EdiException("The Enum value '" + e + "' is invalid.");
				}
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		/// <summary>
		/// No range check is made here; the code goes to n on the public slot.
		/// </summary>
		public virtual void SetPublicFormat(int value) {
			try {
				encoder.dTQ().n(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		/// <summary>
		/// For example, "jwkblob" upper-cases to "JWKBLOB" and calls SetPublicFormat(19). A null or
		/// unlisted name throws EdiException, which becomes ClientException, and the culture caveat
		/// of SetFormat(String) applies here as well.
		/// </summary>
		public virtual void SetPublicFormat(String value) {
			try {
			if (value == null) throw new EdiException("The Enum string value can't be null.");
			switch (value.ToUpper()) {
				case "USER":SetPublicFormat(0);break;
				case "MACHINE":SetPublicFormat(1);break;
				case "PFXFILE":SetPublicFormat(2);break;
				case "PFXBLOB":SetPublicFormat(3);break;
				case "JKSFILE":SetPublicFormat(4);break;
				case "JKSBLOB":SetPublicFormat(5);break;
				case "PEMKEY_FILE":SetPublicFormat(6);break;
				case "PEMKEY_BLOB":SetPublicFormat(7);break;
				case "PUBLIC_KEY_FILE":SetPublicFormat(8);break;
				case "PUBLIC_KEY_BLOB":SetPublicFormat(9);break;
				case "SSHPUBLIC_KEY_BLOB":SetPublicFormat(10);break;
				case "P7BFILE":SetPublicFormat(11);break;
				case "P7BBLOB":SetPublicFormat(12);break;
				case "SSHPUBLIC_KEY_FILE":SetPublicFormat(13);break;
				case "PPKFILE":SetPublicFormat(14);break;
				case "PPKBLOB":SetPublicFormat(15);break;
				case "XMLFILE":SetPublicFormat(16);break;
				case "XMLBLOB":SetPublicFormat(17);break;
				case "JWKFILE":SetPublicFormat(18);break;
				case "JWKBLOB":SetPublicFormat(19);break;
				case "SECURITY_KEY":SetPublicFormat(20);break;
				case "BCFKSFILE":SetPublicFormat(21);break;
				case "BCFKSBLOB":SetPublicFormat(22);break;
				case "PKCS11":SetPublicFormat(23);break;
				case "AUTO":SetPublicFormat(99);break;
				default: throw new EdiException("The Enum string value '" + value + "' is invalid.");
			}
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}			
		}

		public virtual String GetPublicPrefix() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWh();
			return rd_val__;
		}

		public virtual void SetPublicPrefix(String value) {
			try {
				encoder.dTQ().U(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		public virtual String GetPublicSuffix() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dda();
			return rd_val__;
		}

		public virtual String GetPublicExtension() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWo();
			return rd_val__;
		}

		public virtual String GetPublicPurpose() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWp();
			return rd_val__;
		}

		public virtual String GetPublicUsage() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWv();
			return rd_val__;
		}

		public virtual String GetPublicScope() {
			String rd_val__;
			rd_val__ = encoder.dTQ().dWz();
			return rd_val__;
		}

		public virtual void SetPublicScope(string value) {
			try {
				encoder.dTQ().b(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		public virtual int GetPublicIterations() {
			int rd_val__;
			rd_val__ = encoder.dTQ().dim();
			return rd_val__;
		}

		/// <summary>
		/// No range check is made; the value goes straight to nV on the public slot.
		/// </summary>
		public virtual void SetPublicIterations(int value) {
			try {
				encoder.dTQ().nV(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		public virtual String GetPublicHash() {
			String rd_val__;
			rd_val__ = encoder.dTQ().did();
			return rd_val__;
		}

		/// <summary>
		/// The Entry family repeats the Record family on the dlk list instead of dlh. Each element
		/// is cast to KeyMaterial, and index is not range-checked here.
		/// </summary>
		public virtual String GetEntryText(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWW();
			return rd_val__;
		}
		
		public virtual byte[] GetEntryBytes(int index) {
			byte[] rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).ddu();
			return rd_val__;
		}
		
		/// <summary>
		/// Wrapped in a handler, so EdiException from TextCodec2.n with encoder.ov() comes back as
		/// ClientException.
		/// </summary>
		public virtual String GetEntryBytesText(int index) {
			try {
				return TextCodec2.n(((KeyMaterial) encoder.dlk()[index]).ddu(), encoder.ov());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Clones a non-null array before K sees it.
		/// </summary>
		public virtual void SetEntryBytes(int index, byte[] value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).K(value == null ? null : (byte[]) value.Clone());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The range goes unchecked to ByteConverter.BQ.
		/// </summary>
		public virtual void SetEntryBytesRange(int index, byte[] value, int offset, int length) {
			try {
				((KeyMaterial) encoder.dlk()[index]).K(ByteConverter.BQ(value, offset, length));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void SetEntryBytes(int index, String value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).K(ByteConverter.sQ(value));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetEntryPassword(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWi();
			return rd_val__;
		}
		
		public virtual String GetEntryAlias(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWm();
			return rd_val__;
		}
		
		public virtual void SetEntryPassword(int index, String value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).y(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetEntrySubject(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dih();
			return rd_val__;
		}
		
		public virtual String GetEntryIssuer(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dik();
			return rd_val__;
		}
		
		public virtual String GetEntrySerial(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).diR();
			return rd_val__;
		}
		
		public virtual String GetEntryFingerprint(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWR();
			return rd_val__;
		}
		
		public virtual String GetEntryComment(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWB();
			return rd_val__;
		}
		
		public virtual bool IsEntryEnabled(int index) {
			bool rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWS();
			return rd_val__;
		}
		
		public virtual String GetEntryDescription(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWl();
			return rd_val__;
		}
		
		public virtual String GetEntryLabel(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWN();
			return rd_val__;
		}
		
		public virtual String GetEntryName(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWx();
			return rd_val__;
		}
		
		public virtual void SetEntryName(int index, String value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).j(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual int GetEntryFlags(int index) {
			int rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWY();
			return rd_val__;
		}
		
		public virtual String GetEntryHeader(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWa();
			return rd_val__;
		}
		
		public virtual String GetEntryFooter(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWF();
			return rd_val__;
		}
		
		public virtual byte[] GetEntryEncoded(int index) {
			byte[] rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).ddS();
			return rd_val__;
		}
		
		/// <summary>
		/// Same conversion as GetEntryBytesText, applied to the ddS value.
		/// </summary>
		public virtual String GetEntryEncodedText(int index) {
			try {
				return TextCodec2.n(((KeyMaterial) encoder.dlk()[index]).ddS(), encoder.ov());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Clones a non-null array before H sees it.
		/// </summary>
		public virtual void SetEntryEncoded(int index, byte[] value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).H(value == null ? null : (byte[]) value.Clone());
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void SetEntryEncodedRange(int index, byte[] value, int offset, int length) {
			try {
				((KeyMaterial) encoder.dlk()[index]).H(ByteConverter.BQ(value, offset, length));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void SetEntryEncoded(int index, String value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).H(ByteConverter.sQ(value));
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetEntryEncoding(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).ddB();
			return rd_val__;
		}
		
		public virtual void SetEntryEncoding(int index, String value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).X(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual int GetEntryFormat(int index) {
			int rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).ddN();
			return rd_val__;
		}
		
		/// <summary>
		/// No range check is made here; the code goes to n on the indexed entry.
		/// </summary>
		public virtual void SetEntryFormat(int index, int value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).n(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetEntryPrefix(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWh();
			return rd_val__;
		}
		
		public virtual void SetEntryPrefix(int index, String value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).U(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetEntrySuffix(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dda();
			return rd_val__;
		}
		
		public virtual String GetEntryExtension(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWo();
			return rd_val__;
		}
		
		public virtual String GetEntryPurpose(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWp();
			return rd_val__;
		}
		
		public virtual String GetEntryUsage(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWv();
			return rd_val__;
		}
		
		public virtual String GetEntryScope(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dWz();
			return rd_val__;
		}
		
		public virtual void SetEntryScope(int index, String value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).b(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual int GetEntryIterations(int index) {
			int rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).dim();
			return rd_val__;
		}
		
		/// <summary>
		/// No range check is made; the value goes straight to nV.
		/// </summary>
		public virtual void SetEntryIterations(int index, int value) {
			try {
				((KeyMaterial) encoder.dlk()[index]).nV(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual String GetEntryHash(int index) {
			String rd_val__;
			rd_val__ = ((KeyMaterial) encoder.dlk()[index]).did();
			return rd_val__;
		}
		
		/// <summary>
		/// Reads dlR, while SetFileName writes through Ps, the member the constructor calls with
		/// "SHA256".
		/// </summary>
		public virtual String GetFileName() {
			String rd_val__;
			rd_val__ = encoder.dlR();
			return rd_val__;
		}
		
		public virtual void SetFileName(String value) {
			try {
				encoder.Ps(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual bool IsExportable() {
			bool rd_val__;
			rd_val__ = encoder.dlQ();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first calls PN with false.
		/// </summary>
		public virtual void SetExportable(bool value) {
			try {
				encoder.PN(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual bool IsImportable() {
			bool rd_val__;
			rd_val__ = encoder.dlN();
			return rd_val__;
		}
		
		/// <summary>
		/// The constructor first calls PX with false.
		/// </summary>
		public virtual void SetImportable(bool value) {
			try {
				encoder.PX(value);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The array is passed to r without a copy made here, unlike the key setters, which clone.
		/// </summary>
		public virtual void SetSeedBytes(byte[] serialnumber) {
			try {
				encoder.r(serialnumber);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Unlike most boolean getters in this class, IsReady and IsValid run inside a handler, so
		/// their EdiException reaches the caller as ClientException.
		/// </summary>
		public virtual bool IsReady() {
			try {
				return encoder.dTg();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual bool IsValid() {
			try {
				return encoder.dTi();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Calls the encoder's own one-argument ddB. It is separate from the parameterless ddB on
		/// KeyMaterial that GetEncoding reads.
		/// </summary>
		public virtual String EncodeText(String hexchars) {
			try {
				return encoder.ddB(hexchars);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Flush and the actions after it each call one parameterless encoder member and add only
		/// the ClientException wrapping. None of them checks state or call order here.
		/// </summary>
		public virtual void Flush() {
			try {
				encoder.dTT();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Close leaves the encoder field untouched, unlike Dispose, which also drops the
		/// reference.
		/// </summary>
		public virtual void Close() {
			try {
				encoder.dTS();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void Validate() {
			try {
				encoder.dTh();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void Refresh() {
			try {
				encoder.dla();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void Seal() {
			try {
				encoder.dlF();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void Reload() {
			try {
				encoder.dTB();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// The cast to NativeStream throws InvalidCastException for any other Stream type, outside
		/// the handler and therefore unwrapped. A null stream casts to null and is passed on.
		/// </summary>
		public virtual void ImportFromStream(Stream stream) {
			try {
				encoder.e((NativeStream) stream);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		/// <summary>
		/// Uses the same cast as ImportFromStream, so it accepts only NativeStream instances or
		/// null.
		/// </summary>
		public virtual void ExportToStream(Stream stream) {
			try {
				encoder.s((NativeStream) stream);
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void Unlock() {
			try {
				encoder.dTk();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void Lock() {
			try {
				encoder.dTR();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}
		
		public virtual void Rotate() {
			try {
				encoder.dTl();
			} catch (EdiException e2) {
				throw new ClientException(e2);
			}
		}

		/// <summary>
		/// Forwards to the two-argument x overload on sink, and nothing happens when the instance
		/// was built without a sink.
		/// </summary>
		public virtual void NotifyStatus(int _event, String message) {
			if ( this.sink != null ) this.sink.x(_event, message);
		}
		
		/// <summary>
		/// Passes all four strings to p unchanged, in the order given.
		/// </summary>
		public virtual void NotifyFields(String _event, String arg0, String name, String value) {
			if ( this.sink != null ) this.sink.p(_event, arg0, name, value);
		}
		
		/// <summary>
		/// Uses a four-argument x overload on sink, not the two-argument one NotifyStatus uses. The
		/// array is forwarded without cloning.
		/// </summary>
		public virtual void NotifyFieldBytes(String _event, String arg0, String name, byte[] value) {
			if ( this.sink != null ) this.sink.x(_event, arg0, name, value);
		}
	} // KeyStore2
}
