/*
 * Wraps an NtlmAuthenticator behind a flat API in which each public method forwards to one
 * authenticator call or to the KeyMaterial returned by its GetCredentials. Setters and actions
 * catch EdiException and rethrow it as ClientException, while most getters call straight through
 * with no wrapping. Integer codes for the NTLM flag and for the entry type are turned into names
 * and back by paired switch tables that must stay in step. Credentials must be installed by one of
 * the Add methods before any Entry accessor is used, since those dereference GetCredentials()
 * directly. Dispose releases the authenticator once and does nothing on later calls.
 */
using System;
using Archiving;

namespace Archiving {
	internal class CertificateStore : INtlmHost, IDisposable {
		/// <summary>
		/// Chains with no listener and no owner, so the two-argument constructor makes the store
		/// its own owner.
		/// </summary>
		public CertificateStore() : this(null) {}

		public CertificateStore(KeyStoreListener listener) : this(listener, null) {}
		/// <summary>
		/// Created by the constructor and set to null by Dispose; every other member forwards to
		/// it.
		/// </summary>
		private NtlmAuthenticator authenticator = null;
		/// <summary>
		/// Optional; when it is null, NotifyProgress does nothing.
		/// </summary>
		private KeyStoreListener listener = null;

		public CertificateStore(KeyStoreListener listener, object owner) {
			this.listener = listener;
			// Any EdiException raised in this block is discarded, so construction always
			// completes; if the NtlmAuthenticator constructor itself throws, authenticator stays
			// null.
			try {
				// The store passes itself as the first argument, and also as the second when owner
				// is null.
				this.authenticator = new NtlmAuthenticator(this, (owner == null) ? this : owner);
				// Seeds an empty challenge token, NTLM flag 1 (so GetVersionName reads NTLMV_1
				// until SetVersion changes it), and an empty password and username.
				this.authenticator.SetChallengeToken(new byte[]{});
				this.authenticator.SetNtlmFlag(1);
				this.authenticator.SetPassword("");
				this.authenticator.SetUsername("");
			}
			catch (EdiException) {}
		}


		public void Dispose() {
			// Checking for null and then clearing the field means a second Dispose call finds null
			// and does nothing.
			global::System.Boolean released = (authenticator == null);
			if(!released) {
				this.authenticator.Dispose();
				this.authenticator = null;
			}
		}


		/// <summary>
		/// Returns the authenticate token, unlike GetSecondaryBytes, which returns the challenge
		/// token that SetBytes, SetBytesRange and SetText write.
		/// </summary>
		public virtual byte[] GetBytes() {
			byte[] ret = this.authenticator.GetAuthenticateToken();

			return ret;
		}


		public virtual byte[] GetSecondaryBytes() {
			byte[] ret = this.authenticator.GetChallengeToken();

			return ret;
		}


		public virtual void SetBytes(byte[] values) {
			try {
				this.authenticator.SetChallengeToken(values);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void SetBytesRange(byte[] values, int start, int length) {
			try {
				this.authenticator.SetChallengeToken(ByteConverter.BQ(values, start, length));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void SetText(global::System.String values) {
			try {
				// The string goes to TextCodec2.V together with the authenticator's ov() value, so
				// the stored bytes depend on that value as well as on the text.
				this.authenticator.SetChallengeToken(TextCodec2.V(values, this.authenticator.ov()));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Reads the authenticator's type 1 message; Complete is the wrapper that calls
		/// CreateType1Message.
		/// </summary>
		public virtual byte[] GetRawBytes() {
			byte[] ret = this.authenticator.GetType1Message();

			return ret;
		}


		/// <summary>
		/// Returns the raw NTLM flag, which the constructor seeds to 1.
		/// </summary>
		public virtual int GetVersion() {
			int ret = this.authenticator.GetNtlmFlag();

			return ret;
		}


		/// <summary>
		/// Maps flag 1 to NTLMV_1 and 2 to NTLMV_2; any other value, such as 0 or 3, throws an
		/// EdiException inside the try, which the catch rewraps as ClientException.
		/// </summary>
		public virtual global::System.String GetVersionName() {
			global::System.String ret = null;
			try {
				int version = GetVersion();
				switch(version) {
					case 1:
						ret = "NTLMV_1";
						break;
					case 2:
						ret = "NTLMV_2";
						break;
					default:
						throw new EdiException("The Enum value '" + version + "' is invalid.");
				}
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}

			return ret;
		}


		/// <summary>
		/// No range check happens in this method; whatever SetNtlmFlag accepts, GetVersionName can
		/// only name 1 and 2.
		/// </summary>
		public virtual void SetVersion(int version) {
			try {
				this.authenticator.SetNtlmFlag(version);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Inverse of GetVersionName; ToUpper makes matching case-insensitive, so "ntlmv_2" selects
		/// 2, and null is rejected first because ToUpper cannot be called on it.
		/// </summary>
		public virtual void SetVersion(global::System.String version) {
			try {
				global::System.Boolean isNull = (version == null);
				if(isNull) {
					throw new EdiException("The Enum string value can't be null.");
				}

				switch(version.ToUpper()) {
					case "NTLMV_1":
						SetVersion(1);
						break;

					case "NTLMV_2":
						SetVersion(2);
						break;

					default:
						throw new EdiException("The Enum string value '" + version + "' is invalid.");
				}
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Returns the password, not the challenge token that SetText writes.
		/// </summary>
		public virtual global::System.String GetText() {
			global::System.String ret = this.authenticator.GetPassword();

			return ret;
		}


		public virtual void SetPassword(global::System.String password) {
			try {
				this.authenticator.SetPassword(password);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Each Add method passes a new KeyMaterial to SetCredentials; they differ only in which
		/// KeyMaterial constructor they call and with what arguments.
		/// </summary>
		public virtual void AddEmptyEntry() {
			try {
				this.authenticator.SetCredentials(new KeyMaterial());
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void AddEntry(global::System.String encoded) {
			try {
				this.authenticator.SetCredentials(new KeyMaterial(encoded));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// The array is cloned before use, so the caller's later edits to it don't reach the
		/// KeyMaterial; null passes through as null.
		/// </summary>
		public virtual void AddEntry(byte[] encoded) {
			try {
				this.authenticator.SetCredentials(new KeyMaterial((encoded != null) ? (byte[])(encoded.Clone()) : null));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void AddKeyEntry(int storeType, global::System.String store, global::System.String storePassword, global::System.String subject) {
			try {
				this.authenticator.SetCredentials(new KeyMaterial(storeType, store, storePassword, subject));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Differs from the matching AddKeyEntry overload only by the extra options argument handed
		/// to KeyMaterial.
		/// </summary>
		public virtual void AddFullEntry(int storeType, global::System.String store, global::System.String storePassword, global::System.String subject, global::System.String options) {
			try {
				this.authenticator.SetCredentials(new KeyMaterial(storeType, store, storePassword, subject, options));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void AddKeyEntry(int storeType, global::System.String store, global::System.String storePassword, byte[] encoded) {
			try {
				this.authenticator.SetCredentials(new KeyMaterial(storeType, store, storePassword, (encoded != null) ? (byte[])(encoded.Clone()) : null));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Overloads taking a byte[] store or encoded value clone each non-null array the same way
		/// AddEntry(byte[]) does.
		/// </summary>
		public virtual void AddKeyEntry(int storeType, byte[] store, global::System.String storePassword, global::System.String subject) {
			try {
				this.authenticator.SetCredentials(new KeyMaterial(storeType, (store != null) ? (byte[])(store.Clone()) : null, storePassword, subject));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void AddFullEntry(int storeType, byte[] store, global::System.String storePassword, global::System.String subject, global::System.String options) {
			try {
				this.authenticator.SetCredentials(new KeyMaterial(storeType, (store != null) ? (byte[])(store.Clone()) : null, storePassword, subject, options));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void AddKeyEntry(int storeType, byte[] store, global::System.String storePassword, byte[] encoded) {
			try {
				this.authenticator.SetCredentials(new KeyMaterial(storeType, (store != null) ? (byte[])(store.Clone()) : null, storePassword, (encoded != null) ? (byte[])(encoded.Clone()) : null));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// True when GetCredentials returns null; the Entry accessors below use that result without
		/// checking, so credentials must be added before they are called.
		/// </summary>
		public virtual bool HasNoKey() {
			try {
				return this.authenticator.GetCredentials() == null;
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Each Entry getter reads one member of the current KeyMaterial and returns it unchanged,
		/// with no EdiException wrapping.
		/// </summary>
		public virtual global::System.String GetEntryName() {
			global::System.String ret = this.authenticator.GetCredentials().dWW();

			return ret;
		}


		public virtual byte[] GetEntryData() {
			byte[] ret = this.authenticator.GetCredentials().ddu();

			return ret;
		}


		/// <summary>
		/// Clones a non-null array before handing it to K, like the Add methods.
		/// </summary>
		public virtual void SetEntryBytes(byte[] value) {
			try {
				this.authenticator.GetCredentials().K((value != null) ? (byte[])(value.Clone()) : null);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// The range and string variants pass ByteConverter.BQ or ByteConverter.sQ output to the
		/// same K member that SetEntryBytes uses.
		/// </summary>
		public virtual void SetEntryBytesRange(byte[] value, int start, int length) {
			try {
				this.authenticator.GetCredentials().K(ByteConverter.BQ(value, start, length));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void SetEntryEncoded(global::System.String value) {
			try {
				this.authenticator.GetCredentials().K(ByteConverter.sQ(value));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String GetEntryHash() {
			global::System.String ret = this.authenticator.GetCredentials().dWi();

			return ret;
		}


		public virtual global::System.String GetEntryAlias() {
			global::System.String ret = this.authenticator.GetCredentials().dWm();

			return ret;
		}


		/// <summary>
		/// SetEntryPath writes through y while GetEntryPath reads dda; which KeyMaterial members
		/// correspond is decided by KeyMaterial, not here.
		/// </summary>
		public virtual void SetEntryPath(global::System.String value) {
			try {
				this.authenticator.GetCredentials().y(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String GetEntryKind() {
			global::System.String ret = this.authenticator.GetCredentials().dih();

			return ret;
		}


		public virtual global::System.String GetEntryFormat() {
			global::System.String ret = this.authenticator.GetCredentials().dik();

			return ret;
		}


		public virtual global::System.String GetEntryFingerprint() {
			global::System.String ret = this.authenticator.GetCredentials().diR();

			return ret;
		}


		public virtual global::System.String GetEntryComment() {
			global::System.String ret = this.authenticator.GetCredentials().dWR();

			return ret;
		}


		public virtual global::System.String GetEntryTag() {
			global::System.String ret = this.authenticator.GetCredentials().dWB();

			return ret;
		}


		public virtual bool IsEntryLocked() {
			bool ret = this.authenticator.GetCredentials().dWS();

			return ret;
		}


		public virtual global::System.String GetEntryOwner() {
			global::System.String ret = this.authenticator.GetCredentials().dWl();

			return ret;
		}


		public virtual global::System.String GetEntryIssuer() {
			global::System.String ret = this.authenticator.GetCredentials().dWN();

			return ret;
		}


		public virtual global::System.String GetEntrySubject() {
			global::System.String ret = this.authenticator.GetCredentials().dWx();

			return ret;
		}


		public virtual void SetEntryLabel(global::System.String value) {
			try {
				this.authenticator.GetCredentials().j(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual int GetEntryIndex() {
			int ret = this.authenticator.GetCredentials().dWY();

			return ret;
		}


		public virtual global::System.String GetEntryDescription() {
			global::System.String ret = this.authenticator.GetCredentials().dWa();

			return ret;
		}


		public virtual global::System.String GetEntryLocation() {
			global::System.String ret = this.authenticator.GetCredentials().dWF();

			return ret;
		}


		public virtual byte[] GetEntryContent() {
			byte[] ret = this.authenticator.GetCredentials().ddS();

			return ret;
		}


		/// <summary>
		/// SetEntryContent, its range form and its text form all write through H, mirroring the
		/// three K setters above.
		/// </summary>
		public virtual void SetEntryContent(byte[] value) {
			try {
				this.authenticator.GetCredentials().H((value != null) ? (byte[])(value.Clone()) : null);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void SetEntryContentRange(byte[] value, int start, int length) {
			try {
				this.authenticator.GetCredentials().H(ByteConverter.BQ(value, start, length));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void SetEntryContentText(global::System.String value) {
			try {
				this.authenticator.GetCredentials().H(ByteConverter.sQ(value));
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String GetEntryText() {
			global::System.String ret = this.authenticator.GetCredentials().ddB();

			return ret;
		}


		public virtual void SetEntryText(global::System.String value) {
			try {
				this.authenticator.GetCredentials().X(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Returns the raw type code; GetEntryTypeName turns it into a name.
		/// </summary>
		public virtual int GetEntryType() {
			int ret = this.authenticator.GetCredentials().ddN();

			return ret;
		}


		/// <summary>
		/// Codes 0 to 23 map to fixed names and 99 maps to AUTO; any other code, for example 24 or
		/// 98, throws an EdiException that the catch turns into ClientException. This table and
		/// SetEntryType(string) must list the same pairs.
		/// </summary>
		public virtual global::System.String GetEntryTypeName() {
			global::System.String ret = null;
			try {
				int entryType = GetEntryType();
				switch(entryType) {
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
						throw new EdiException("The Enum value '" + entryType + "' is invalid.");
				}
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}

			return ret;
		}


		/// <summary>
		/// This method does no check of its own; only GetEntryTypeName rejects unknown codes.
		/// </summary>
		public virtual void SetEntryType(int entryType) {
			try {
				this.authenticator.GetCredentials().n(entryType);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Upper-cases the input before matching, so "pfxfile" and "PfxFile" both give 2; null is
		/// rejected first because ToUpper cannot be called on it.
		/// </summary>
		public virtual void SetEntryType(global::System.String entryType) {
			try {
				global::System.Boolean isNull = (entryType == null);
				if(isNull) {
					throw new EdiException("The Enum string value can't be null.");
				}

				switch(entryType.ToUpper()) {
					case "USER":
						SetEntryType(0);
						break;

					case "MACHINE":
						SetEntryType(1);
						break;

					case "PFXFILE":
						SetEntryType(2);
						break;

					case "PFXBLOB":
						SetEntryType(3);
						break;

					case "JKSFILE":
						SetEntryType(4);
						break;

					case "JKSBLOB":
						SetEntryType(5);
						break;

					case "PEMKEY_FILE":
						SetEntryType(6);
						break;

					case "PEMKEY_BLOB":
						SetEntryType(7);
						break;

					case "PUBLIC_KEY_FILE":
						SetEntryType(8);
						break;

					case "PUBLIC_KEY_BLOB":
						SetEntryType(9);
						break;

					case "SSHPUBLIC_KEY_BLOB":
						SetEntryType(10);
						break;

					case "P7BFILE":
						SetEntryType(11);
						break;

					case "P7BBLOB":
						SetEntryType(12);
						break;

					case "SSHPUBLIC_KEY_FILE":
						SetEntryType(13);
						break;

					case "PPKFILE":
						SetEntryType(14);
						break;

					case "PPKBLOB":
						SetEntryType(15);
						break;

					case "XMLFILE":
						SetEntryType(16);
						break;

					case "XMLBLOB":
						SetEntryType(17);
						break;

					case "JWKFILE":
						SetEntryType(18);
						break;

					case "JWKBLOB":
						SetEntryType(19);
						break;

					case "SECURITY_KEY":
						SetEntryType(20);
						break;

					case "BCFKSFILE":
						SetEntryType(21);
						break;

					case "BCFKSBLOB":
						SetEntryType(22);
						break;

					case "PKCS11":
						SetEntryType(23);
						break;

					case "AUTO":
						SetEntryType(99);
						break;

					default:
						throw new EdiException("The Enum string value '" + entryType + "' is invalid.");
				}
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String GetEntryDetail() {
			global::System.String ret = this.authenticator.GetCredentials().dWh();

			return ret;
		}


		/// <summary>
		/// Writes through U, while GetEntryComment reads dWR.
		/// </summary>
		public virtual void SetEntryComment(global::System.String value) {
			try {
				this.authenticator.GetCredentials().U(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String GetEntryPath() {
			global::System.String ret = this.authenticator.GetCredentials().dda();

			return ret;
		}


		public virtual global::System.String GetEntryUser() {
			global::System.String ret = this.authenticator.GetCredentials().dWo();

			return ret;
		}


		public virtual global::System.String GetEntryHost() {
			global::System.String ret = this.authenticator.GetCredentials().dWp();

			return ret;
		}


		public virtual global::System.String GetEntryPort() {
			global::System.String ret = this.authenticator.GetCredentials().dWv();

			return ret;
		}


		public virtual global::System.String GetEntryScope() {
			global::System.String ret = this.authenticator.GetCredentials().dWz();

			return ret;
		}


		public virtual void SetEntryAccount(global::System.String value) {
			try {
				this.authenticator.GetCredentials().b(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual int GetEntryCount() {
			int ret = this.authenticator.GetCredentials().dim();

			return ret;
		}


		/// <summary>
		/// Takes an int, while GetEntryRevision returns a string from did.
		/// </summary>
		public virtual void SetEntryRevision(int value) {
			try {
				this.authenticator.GetCredentials().nV(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual global::System.String GetEntryRevision() {
			global::System.String ret = this.authenticator.GetCredentials().did();

			return ret;
		}


		/// <summary>
		/// The store name is the authenticator's username, which the constructor seeds to an empty
		/// string.
		/// </summary>
		public virtual global::System.String GetStoreName() {
			global::System.String ret = this.authenticator.GetUsername();

			return ret;
		}


		public virtual void SetStoreName(global::System.String value) {
			try {
				this.authenticator.SetUsername(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Calls the authenticator's own ddB, not the KeyMaterial ddB that GetEntryText reads.
		/// </summary>
		public virtual global::System.String ProcessText(global::System.String value) {
			try {
				return this.authenticator.ddB(value);
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Wrapper names don't match the authenticator calls: Reset calls CreateType3Message,
		/// Complete calls CreateType1Message, and Close calls the authenticator's Reset.
		/// </summary>
		public virtual void Reset() {
			try {
				this.authenticator.CreateType3Message();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void Complete() {
			try {
				this.authenticator.CreateType1Message();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		public virtual void Close() {
			try {
				this.authenticator.Reset();
			}
			catch (EdiException ex) {
				throw new ClientException(ex);
			}
		}


		/// <summary>
		/// Forwards to the listener's n only when a listener was supplied; otherwise the notice is
		/// dropped.
		/// </summary>
		public virtual void NotifyProgress(int code, global::System.String message) {
			if (this.listener != null) {
				this.listener.n(code, message);
			}
		}

	}
}
