/*
 * Exposes a flat set of getter, setter and action methods over one RosettaNetHttpHandler, so
 * callers use client-level names while every value lives in the handler. Setters and actions catch
 * EdiException from the handler and rethrow it wrapped in ClientException, while plain getters let
 * exceptions pass unchanged. Three key-material slots are reached through the handler's ToRole,
 * DocumentRole and FromRole (the Primary, Secondary and Tertiary members), and attachment parts
 * and header pairs are reached by index into the handler's collections. Switch tables turn integer
 * codes into names and back. The handler is created in the constructor and released by Dispose,
 * after which no member may be called.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime;
using System.Windows.Forms;
using System.Web;

using Archiving;

namespace Archiving {
    /// <summary>
    /// Implements IDisposable because it owns the handler it creates. Its only state is the two
    /// fields below; every other value is read from or written to the handler on each call.
    /// </summary>
    internal class KeyStoreClient : ClientBase, IDisposable {

		/// <summary>
		/// Parameterless form, equivalent to passing a null config and a null callback object. With
		/// no config, ForwardConfigValue discards every message it receives.
		/// </summary>
		public KeyStoreClient() : this(null) {
		}

		/// <summary>
		/// Passes a null callback object on, so the handler receives this client both as its owner
		/// and as its callback.
		/// </summary>
		public KeyStoreClient(ClientConfig p) : this(p, null) {
		}
		
		/// <summary>
		/// The handler that stores every value this class exposes. It is created in the constructor
		/// and disposed and cleared by Dispose. Every accessor dereferences it without a null
		/// check, so any call after Dispose fails with NullReferenceException rather than
		/// ClientException.
		/// </summary>
		private RosettaNetHttpHandler mClsCockpit = null;
		/// <summary>
		/// Optional configuration object. Only ForwardConfigValue reads it, and a null value there
		/// means log messages are dropped.
		/// </summary>
		private Archiving.ClientConfig mClsEventProvider = null;

		/// <summary>
		/// Stores the config and creates the handler with this client as owner. It then writes a
		/// starting value into each handler field the accessors below expose. Only EdiException is
		/// caught, and it is discarded without a trace, so the constructor returns with whatever
		/// fields were set before the failure. Any other exception type propagates to the caller.
		/// </summary>
		public KeyStoreClient(ClientConfig pClsEventProvider, Object p_CallbackObject) : base() {
			mClsEventProvider = pClsEventProvider;
			try {
				// The conditional supplies this client when no callback object is given, so the
				// handler's second argument is never null.
				mClsCockpit = new RosettaNetHttpHandler(this, (p_CallbackObject == null ? this : p_CallbackObject));
				// The fields start as blank strings, false flags, a zero length and an empty byte
				// array, so getters on a fresh client return defined values. For example,
				// GetServerUrl returns an empty string and IsReady returns false until the
				// matching setter is called.
				this.mClsCockpit.SetProcessInstanceId("");
				this.mClsCockpit.SetSigned(false);
				this.mClsCockpit.SetServiceContentText("");
				this.mClsCockpit.SetSenderAddress("");
				this.mClsCockpit.SetContentId("");
				this.mClsCockpit.SetTransactionId("");
				// Partner id starts as the string "3DES" rather than blank. GetSessionUserId reads
				// this field and SetSessionMode writes it, so on a fresh client GetSessionUserId
				// returns "3DES".
				this.mClsCockpit.SetPartnerId("3DES");
				this.mClsCockpit.SetSenderContact("");
				this.mClsCockpit.SetReceiverContact("");
				// Payload length doubles as the session environment code. Starting it at 0 makes
				// GetSessionEnvironmentName report "TEST" on a fresh client.
				this.mClsCockpit.SetPayloadLength(0);
				this.mClsCockpit.SetSenderDuns("");
				this.mClsCockpit.SetReceiverDuns("");
				this.mClsCockpit.SetPipVersion("");
				this.mClsCockpit.SetSignatureAlgorithm("");
				this.mClsCockpit.SetMessageId("");
				this.mClsCockpit.SetTimestamp("");
				this.mClsCockpit.SetErrorText("");
				this.mClsCockpit.SetStatusText("");
				this.mClsCockpit.SetReasonText("");
				this.mClsCockpit.SetProprietaryId("");
				this.mClsCockpit.SetLocale("");
				this.mClsCockpit.SetCompressed(false);
				this.mClsCockpit.SetCharset("");
				this.mClsCockpit.SetSecurityToken("");
				this.mClsCockpit.SetTimeZone("");
				this.mClsCockpit.SetCertificateName("");
				this.mClsCockpit.SetKeyName("");
				this.mClsCockpit.SetContentFormat("");
				this.mClsCockpit.SetServiceHeaderText("");
				this.mClsCockpit.SetAcknowledged(false);
				// The starting raw request is a zero-length array rather than null; this is the
				// value GetSessionRaw and SetSessionRaw work with.
				this.mClsCockpit.SetRawRequest(new byte[0]);
				this.mClsCockpit.SetHeaderText("");
				this.mClsCockpit.SetEncrypted(false);
				this.mClsCockpit.SetFromRoleName("");
				this.mClsCockpit.SetDocumentType("");
				this.mClsCockpit.SetAttachmentName("");
				this.mClsCockpit.SetAttachments(false);
				this.mClsCockpit.SetReceiverAddress("");
				this.mClsCockpit.SetPipCode("");
				this.mClsCockpit.SetActionCode("");
				this.mClsCockpit.SetProprietaryName("");
				this.mClsCockpit.SetPayloadText("");
			} catch(EdiException pException) {
			}
		}
		
		/// <summary>
		/// Releases the handler once. The null check turns a second call into a no-op, and the
		/// config field is left untouched.
		/// </summary>
		public void Dispose() {
			if(mClsCockpit != null) {
				mClsCockpit.Dispose();
				// Clearing the reference is what lets a repeated Dispose skip the handler. It is
				// also why later accessor calls fail with NullReferenceException.
				mClsCockpit = null;
			}
		}

		/// <summary>
		/// Getters in this class call the handler without a try block, so any exception from the
		/// handler reaches the caller unwrapped. This one reads the process instance id, the same
		/// field SetServerUrl writes.
		/// </summary>
		public virtual String GetServerUrl() {
			String result = mClsCockpit.GetProcessInstanceId();
			return result;
		}

		/// <summary>
		/// Shared setter shape: the handler call sits in a try block, so an EdiException surfaces
		/// as a ClientException built from the original. Any other exception type passes through
		/// unchanged.
		/// </summary>
		public virtual void SetServerUrl(String p_value) {
			try {
				mClsCockpit.SetProcessInstanceId(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reports the handler's signed flag, which SetAutoConnect writes. The flag is false after
		/// construction.
		/// </summary>
		public virtual Boolean IsReady() {
			Boolean result = mClsCockpit.IsSigned();
			return result;
		}

		/// <summary>
		/// Writes the same signed flag that IsReady reads.
		/// </summary>
		public virtual void SetAutoConnect(Boolean p_value) {
			try {
				mClsCockpit.SetSigned(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the service content text field, which SetUserName writes and the constructor
		/// blanks.
		/// </summary>
		public virtual String GetUserName() {
			String result = mClsCockpit.GetServiceContentText();
			return result;
		}

		/// <summary>
		/// Writes the service content text that GetUserName returns.
		/// </summary>
		public virtual void SetUserName(String p_value) {
			try {
				mClsCockpit.SetServiceContentText(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the sender address field, which SetPassword writes.
		/// </summary>
		public virtual String GetPassword() {
			String result = mClsCockpit.GetSenderAddress();
			return result;
		}

		/// <summary>
		/// Writes the sender address that GetPassword returns.
		/// </summary>
		public virtual void SetPassword(String p_value) {
			try {
				mClsCockpit.SetSenderAddress(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Indexes the handler's header collection and casts the element to AttachmentPart. A bad
		/// index or an element of another type throws from the indexer or the cast. Neither
		/// exception is wrapped, because this getter has no try block. The array is returned as
		/// GetContent gives it, with no clone.
		/// </summary>
		public virtual byte[] GetItemBytes( Int32 p_iCert) {
			byte[] result = ((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).GetContent();
			return result;
		}

		/// <summary>
		/// Decodes the part's bytes with the handler's text encoding as it stands at call time.
		/// SetItemText encodes with ByteConverter.ToBytes instead, so reading back text that was
		/// set through SetItemText depends on both conversions agreeing.
		/// </summary>
		public virtual String GetItemText( Int32 p_iCert) {
			try {
				return TextCodec2.Decode(((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).GetContent(), mClsCockpit.GetTextEncoding());
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Stores a clone, so later changes to the caller's array do not reach the stored content;
		/// null is passed on as null. The catch covers only EdiException, so an out-of-range index
		/// or a failed cast escapes unwrapped.
		/// </summary>
		public virtual void SetItemBytes( Int32 p_iCert, byte[] p_value) {
			try {
				((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).SetContent(p_value != null ? (byte[])(p_value).Clone() : null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Stores whatever ByteConverter.CopyRange returns for the given array, offset and length.
		/// Any range checking is done by that method, not here.
		/// </summary>
		public virtual void SetItemBytesRange( Int32 p_iCert, byte[] p_value, Int32 p_offset, Int32 p_length) {
			try {
				((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).SetContent(ByteConverter.CopyRange(p_value, p_offset, p_length));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Converts the string with ByteConverter.ToBytes, not with the handler text encoding that
		/// GetItemText uses to decode.
		/// </summary>
		public virtual void SetItemText( Int32 p_iCert, String p_value) {
			try {
				((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).SetContent(ByteConverter.ToBytes(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the part's content location, the same field SetItemLabel writes.
		/// </summary>
		public virtual String GetItemLabel( Int32 p_iCert) {
			String result = ((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).GetContentLocation();
			return result;
		}

		/// <summary>
		/// Writes the content location that GetItemLabel returns.
		/// </summary>
		public virtual void SetItemLabel( Int32 p_iCert, String p_value) {
			try {
				((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).SetContentLocation(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the result of the part's ResolveFile, while SetItemValue writes the part's
		/// content type. The getter and setter therefore address different members of the part.
		/// </summary>
		public virtual String GetItemValue( Int32 p_iCert) {
			String result = ((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).ResolveFile();
			return result;
		}

		/// <summary>
		/// Sets the part's content type. The value does not come back through GetItemValue, which
		/// calls ResolveFile.
		/// </summary>
		public virtual void SetItemValue( Int32 p_iCert, String p_value) {
			try {
				((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).SetContentType(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the part's description, the same field SetItemDescription writes.
		/// </summary>
		public virtual String GetItemDescription( Int32 p_iCert) {
			String result = ((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).GetDescription();
			return result;
		}

		public virtual void SetItemDescription( Int32 p_iCert, String p_value) {
			try {
				((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).SetDescription(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Casts the part's body to Stream. A body of another type throws InvalidCastException
		/// here, without wrapping.
		/// </summary>
		public virtual System.IO.Stream GetItemStream( Int32 p_iCert) {
			System.IO.Stream result = (System.IO.Stream)(((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).GetBody());
			return result;
		}

		/// <summary>
		/// The incoming Stream must be a NativeStream, because the cast throws InvalidCastException
		/// for other stream types and the EdiException catch does not cover it. A null stream
		/// passes the cast and reaches SetBody as null.
		/// </summary>
		public virtual void SetItemStream( Int32 p_iCert, System.IO.Stream p_value) {
			try {
				((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).SetBody((NativeStream)p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the part's attachment name, while SetItemKind writes the file name. The two
		/// members of a pair touch different fields.
		/// </summary>
		public virtual String GetItemKind( Int32 p_iCert) {
			String result = ((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).GetAttachmentName();
			return result;
		}

		/// <summary>
		/// Writes the part's file name. The value does not come back through GetItemKind, which
		/// reads the attachment name.
		/// </summary>
		public virtual void SetItemKind( Int32 p_iCert, String p_value) {
			try {
				((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).SetFileName(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the encoded body rather than the plain body that GetItemStream returns;
		/// SetItemBlob writes the same encoded body.
		/// </summary>
		public virtual System.IO.Stream GetItemBlob( Int32 p_iCert) {
			System.IO.Stream result = (System.IO.Stream)(((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).GetEncodedBody());
			return result;
		}

		/// <summary>
		/// Has the same NativeStream requirement as SetItemStream, applied to the encoded body.
		/// </summary>
		public virtual void SetItemBlob( Int32 p_iCert, System.IO.Stream p_value) {
			try {
				((AttachmentPart)(mClsCockpit.GetHeaderCollection()[p_iCert])).SetEncodedBody((NativeStream)p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the handler's document type, the field SetSessionHost writes. SetAlias writes the
		/// content id instead, which GetSessionHost reads.
		/// </summary>
		public virtual String GetAlias() {
			String result = mClsCockpit.GetDocumentType();
			return result;
		}

		/// <summary>
		/// Writes the content id, so the value shows up in GetSessionHost rather than in GetAlias.
		/// </summary>
		public virtual void SetAlias(String p_value) {
			try {
				mClsCockpit.SetContentId(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Hands a new default KeyMaterial to the handler's SetToRole. That slot is the one every
		/// Primary accessor reads back through GetToRole.
		/// </summary>
		public virtual void AddEmptySessionItem() {
			try {
				mClsCockpit.SetToRole(new KeyMaterial());
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Text form: the string goes to the KeyMaterial constructor as given, with no conversion
		/// here.
		/// </summary>
		public virtual void AddSessionItemText(String p_value) {
			try {
				mClsCockpit.SetToRole(new KeyMaterial(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// The array is cloned before KeyMaterial receives it, so the key material does not get the
		/// caller's buffer; null stays null.
		/// </summary>
		public virtual void AddSessionItemBytes(byte[] p_value) {
			try {
				mClsCockpit.SetToRole(new KeyMaterial(p_value != null ? (byte[])(p_value).Clone() : null));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Store-based form: the store type code, the store string, its password and the subject
		/// name go straight to the KeyMaterial constructor. No argument is checked here; any
		/// rejection comes back as an EdiException that is rethrown as ClientException.
		/// </summary>
		public virtual void AddSessionItem(Int32 p_iCertStoreType, String p_strCertStore, String p_strCertStorePassword, String p_strCertSubjectName) {
			try {
				mClsCockpit.SetToRole(new KeyMaterial(p_iCertStoreType, p_strCertStore, p_strCertStorePassword, p_strCertSubjectName));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Same as AddSessionItem, with an alias passed as a fifth argument.
		/// </summary>
		public virtual void AddSessionItemExtended(Int32 p_iCertStoreType, String p_strCertStore, String p_strCertStorePassword, String p_strCertSubjectName, String p_strAlias) {
			try {
				mClsCockpit.SetToRole(new KeyMaterial(p_iCertStoreType, p_strCertStore, p_strCertStorePassword, p_strCertSubjectName, p_strAlias));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Fourth argument is a byte array, cloned before use; the store and password stay strings.
		/// </summary>
		public virtual void AddSessionItemWithBytes(Int32 p_iCertStoreType, String p_strCertStore, String p_strCertStorePassword, byte[] p_value) {
			try {
				mClsCockpit.SetToRole(new KeyMaterial(p_iCertStoreType, p_strCertStore, p_strCertStorePassword, p_value != null ? (byte[])(p_value).Clone() : null));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Here the store itself is supplied as bytes and cloned. The password and subject name
		/// stay strings.
		/// </summary>
		public virtual void AddSessionItemWithLeadingBytes(Int32 p_iCertStoreType, byte[] p_strCertStore, String p_strCertStorePassword, String p_strCertSubjectName) {
			try {
				mClsCockpit.SetToRole(new KeyMaterial(p_iCertStoreType, p_strCertStore != null ? (byte[])(p_strCertStore).Clone() : null, p_strCertStorePassword, p_strCertSubjectName));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Byte-array store plus alias; only the byte array is cloned.
		/// </summary>
		public virtual void AddSessionItemExtendedWithBytes(Int32 p_iCertStoreType, byte[] p_strCertStore, String p_strCertStorePassword, String p_strCertSubjectName, String p_strAlias) {
			try {
				mClsCockpit.SetToRole(new KeyMaterial(p_iCertStoreType, p_strCertStore != null ? (byte[])(p_strCertStore).Clone() : null, p_strCertStorePassword, p_strCertSubjectName, p_strAlias));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Both byte arrays are cloned independently, and either may be null.
		/// </summary>
		public virtual void AddSessionItemWithAllBytes(Int32 p_iCertStoreType, byte[] p_strCertStore, String p_strCertStorePassword, byte[] p_value) {
			try {
				mClsCockpit.SetToRole(new KeyMaterial(p_iCertStoreType, p_strCertStore != null ? (byte[])(p_strCertStore).Clone() : null, p_strCertStorePassword, p_value != null ? (byte[])(p_value).Clone() : null));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Check this before using the Primary accessors, because they all dereference GetToRole()
		/// directly. With no key material installed they throw NullReferenceException, which is not
		/// wrapped as ClientException.
		/// </summary>
		public virtual Boolean IsPrimaryMissing() {
			try {
				return (mClsCockpit.GetToRole() == null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Like every Primary getter, this has no try block and no null guard on GetToRole().
		/// </summary>
		public virtual String GetPrimaryName() {
			String result = mClsCockpit.GetToRole().GetName();
			return result;
		}

		/// <summary>
		/// Returns the array as GetData gives it. Unlike the setters, no clone is taken, so the
		/// caller may receive a shared array.
		/// </summary>
		public virtual byte[] GetPrimaryData() {
			byte[] result = mClsCockpit.GetToRole().GetData();
			return result;
		}

		/// <summary>
		/// Clones the array before SetData, matching the cloning in the add methods.
		/// </summary>
		public virtual void SetPrimaryData(byte[] p_value) {
			try {
				mClsCockpit.GetToRole().SetData(p_value != null ? (byte[])(p_value).Clone() : null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Range variant: ByteConverter.CopyRange selects the bytes and performs any bounds checks.
		/// </summary>
		public virtual void SetPrimaryDataRange( byte[] p_value, Int32 p_offset, Int32 p_length) {
			try {
				mClsCockpit.GetToRole().SetData(ByteConverter.CopyRange(p_value, p_offset, p_length));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.ToBytes before storing as data.
		/// </summary>
		public virtual void SetPrimaryText(string p_value) {
			try {
				mClsCockpit.GetToRole().SetData(ByteConverter.ToBytes(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the alias of the Primary key material. No setter for it exists here; it is fixed
		/// by the add methods that take an alias.
		/// </summary>
		public virtual String GetPrimaryAlias() {
			String result = mClsCockpit.GetToRole().GetAlias();
			return result;
		}

		public virtual String GetPrimaryTag() {
			String result = mClsCockpit.GetToRole().GetTag();
			return result;
		}

		/// <summary>
		/// Writes the tag that GetPrimaryTag returns.
		/// </summary>
		public virtual void SetPrimaryTag(string p_value) {
			try {
				mClsCockpit.GetToRole().SetTag(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Issuer, subject, thumbprint, serial and valid-from are read-only here and come straight
		/// from the key material.
		/// </summary>
		public virtual String GetPrimaryIssuer() {
			String result = mClsCockpit.GetToRole().GetIssuer();
			return result;
		}

		public virtual String GetPrimarySubject() {
			String result = mClsCockpit.GetToRole().GetSubject();
			return result;
		}
		
		public virtual String GetPrimaryThumbprint() {
			String result = mClsCockpit.GetToRole().GetThumbprint();
			return result;
		}

		public virtual String GetPrimarySerial() {
			String result = mClsCockpit.GetToRole().GetSerial();
			return result;
		}

		public virtual String GetPrimaryValidFrom() {
			String result = mClsCockpit.GetToRole().GetValidFrom();
			return result;
		}

		/// <summary>
		/// Validity is whatever the key material's IsValid reports; no extra check is made here.
		/// </summary>
		public virtual Boolean IsPrimaryValid() {
			Boolean result = mClsCockpit.GetToRole().IsValid();
			return result;
		}

		public virtual String GetPrimaryFingerprint() {
			String result = mClsCockpit.GetToRole().GetFingerprint();
			return result;
		}

		public virtual String GetPrimaryAlgorithm() {
			String result = mClsCockpit.GetToRole().GetAlgorithm();
			return result;
		}

		/// <summary>
		/// Returns the key id that SetPrimaryKeyId writes.
		/// </summary>
		public virtual String GetPrimaryKeyId() {
			String result = mClsCockpit.GetToRole().GetKeyId();
			return result;
		}

		public virtual void SetPrimaryKeyId(string p_value) {
			try {
				mClsCockpit.GetToRole().SetKeyId(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the key material's integer version unchanged.
		/// </summary>
		public virtual int GetPrimaryVersion() {
			int result = mClsCockpit.GetToRole().GetVersion();
			return result;
		}

		public virtual String GetPrimaryComment() {
			String result = mClsCockpit.GetToRole().GetComment();
			return result;
		}

		public virtual String GetPrimaryContact() {
			String result = mClsCockpit.GetToRole().GetContact();
			return result;
		}

		/// <summary>
		/// Returns raw bytes without cloning, like GetPrimaryData.
		/// </summary>
		public virtual byte[] GetPrimaryRaw() {
			byte[] result = mClsCockpit.GetToRole().GetRaw();
			return result;
		}

		/// <summary>
		/// Clones before SetRaw, so the caller's array is not stored.
		/// </summary>
		public virtual void SetPrimaryRaw(byte[] p_value) {
			try {
				mClsCockpit.GetToRole().SetRaw(p_value != null ? (byte[])(p_value).Clone() : null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Range variant of SetPrimaryRaw, going through ByteConverter.CopyRange.
		/// </summary>
		public virtual void SetPrimaryRawRange( Byte[] p_value, Int32 p_offset, Int32 p_length) {
			try {
				mClsCockpit.GetToRole().SetRaw(ByteConverter.CopyRange(p_value, p_offset, p_length));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Converts the string with ByteConverter.ToBytes and stores it as raw bytes.
		/// </summary>
		public virtual void SetPrimaryRawText(String p_value) {
			try {
				mClsCockpit.GetToRole().SetRaw(ByteConverter.ToBytes(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the location that SetPrimaryLocation writes.
		/// </summary>
		public virtual String GetPrimaryLocation() {
			String result = mClsCockpit.GetToRole().GetLocation();
			return result;
		}

		public virtual void SetPrimaryLocation(String p_value) {
			try {
				mClsCockpit.GetToRole().SetLocation(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the integer code that GetPrimaryFormatName translates into a name.
		/// </summary>
		public virtual int GetPrimaryFormat() {
			int result = mClsCockpit.GetToRole().GetFormat();
			return result;
		}

		/// <summary>
		/// Maps the numeric format to its name: 0 through 23 map in order from "USER" to "PKCS11",
		/// and 99 maps to "AUTO". For example, format 4 gives "JKSFILE". Format 24 or -1 reaches
		/// the default branch, whose EdiException is rethrown as ClientException. If no key
		/// material is installed, the call fails earlier with NullReferenceException, which this
		/// catch does not handle.
		/// </summary>
		public virtual String GetPrimaryFormatName() {
	        int enumValue;
	        string result;
	        try {
	            enumValue = this.GetPrimaryFormat();
	            {
	                switch(enumValue) {
	                    case 0:
	                        result = "USER";
	                        break;
	                    case 1:
	                        result = "MACHINE";
	                        break;
	                    case 2:
	                        result = "PFXFILE";
	                        break;
	                    case 3:
	                        result = "PFXBLOB";
	                        break;
	                    case 4:
	                        result = "JKSFILE";
	                        break;
	                    case 5:
	                        result = "JKSBLOB";
	                        break;
	                    case 6:
	                        result = "PEMKEY_FILE";
	                        break;
	                    case 7:
	                        result = "PEMKEY_BLOB";
	                        break;
	                    case 8:
	                        result = "PUBLIC_KEY_FILE";
	                        break;
	                    case 9:
	                        result = "PUBLIC_KEY_BLOB";
	                        break;
	                    case 10:
	                        result = "SSHPUBLIC_KEY_BLOB";
	                        break;
	                    case 11:
	                        result = "P7BFILE";
	                        break;
	                    case 12:
	                        result = "P7BBLOB";
	                        break;
	                    case 13:
	                        result = "SSHPUBLIC_KEY_FILE";
	                        break;
	                    case 14:
	                        result = "PPKFILE";
	                        break;
	                    case 15:
	                        result = "PPKBLOB";
	                        break;
	                    case 16:
	                        result = "XMLFILE";
	                        break;
	                    case 17:
	                        result = "XMLBLOB";
	                        break;
	                    case 18:
	                        result = "JWKFILE";
	                        break;
	                    case 19:
	                        result = "JWKBLOB";
	                        break;
	                    case 20:
	                        result = "SECURITY_KEY";
	                        break;
	                    case 21:
	                        result = "BCFKSFILE";
	                        break;
	                    case 22:
	                        result = "BCFKSBLOB";
	                        break;
	                    case 23:
	                        result = "PKCS11";
	                        break;
	                    case 99:
	                        result = "AUTO";
	                        break;
	                    default:
	                        // The message embeds the unmatched number, for example "The Enum value
	                        // '24' is invalid."
	                        throw new EdiException("The Enum value '" + enumValue + "' is invalid.");
	                }
	            }
	        } catch (EdiException pException) {
	            throw new ClientException(pException);
	        }
	        return result;
		}

		/// <summary>
		/// Any integer is passed on unchanged; only the name-based methods restrict input to the
		/// table.
		/// </summary>
		public virtual void SetPrimaryFormat(int p_value) {
			try {
				mClsCockpit.GetToRole().SetFormat(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Inverse of GetPrimaryFormatName. Case is ignored by upper-casing the input with the
		/// current culture before each comparison, so "pfxBlob" becomes "PFXBLOB" and selects 3,
		/// and "auto" selects 99. A null or unmatched name raises EdiException, which is rethrown
		/// as ClientException.
		/// </summary>
		public virtual void SetPrimaryFormatFromName(string p_value) {
			try {
		                // The null check comes first because calling ToUpper on null would throw
		                // NullReferenceException, which the catch does not handle.
		                if(p_value == null)
		                    throw new EdiException("The Enum string value can't be null.");
		
		                // The input is upper-cased again for every comparison. The chain stops at
		                // the first match, and since all names are distinct, the order of the
		                // branches does not change the result.
		                if(p_value.ToUpper().Equals("USER"))
		                    SetPrimaryFormat((int)0);
		                else if(p_value.ToUpper().Equals("MACHINE"))
		                    SetPrimaryFormat((int)1);
		                else if(p_value.ToUpper().Equals("PFXFILE"))
		                    SetPrimaryFormat((int)2);
		                else if(p_value.ToUpper().Equals("PFXBLOB"))
		                    SetPrimaryFormat((int)3);
		                else if(p_value.ToUpper().Equals("JKSFILE"))
		                    SetPrimaryFormat((int)4);
		                else if(p_value.ToUpper().Equals("JKSBLOB"))
		                    SetPrimaryFormat((int)5);
		                else if(p_value.ToUpper().Equals("PEMKEY_FILE"))
		                    SetPrimaryFormat((int)6);
		                else if(p_value.ToUpper().Equals("PEMKEY_BLOB"))
		                    SetPrimaryFormat((int)7);
		                else if(p_value.ToUpper().Equals("PUBLIC_KEY_FILE"))
		                    SetPrimaryFormat((int)8);
		                else if(p_value.ToUpper().Equals("PUBLIC_KEY_BLOB"))
		                    SetPrimaryFormat((int)9);
		                else if(p_value.ToUpper().Equals("SSHPUBLIC_KEY_BLOB"))
		                    SetPrimaryFormat((int)10);
		                else if(p_value.ToUpper().Equals("P7BFILE"))
		                    SetPrimaryFormat((int)11);
		                else if(p_value.ToUpper().Equals("P7BBLOB"))
		                    SetPrimaryFormat((int)12);
		                else if(p_value.ToUpper().Equals("SSHPUBLIC_KEY_FILE"))
		                    SetPrimaryFormat((int)13);
		                else if(p_value.ToUpper().Equals("PPKFILE"))
		                    SetPrimaryFormat((int)14);
		                else if(p_value.ToUpper().Equals("PPKBLOB"))
		                    SetPrimaryFormat((int)15);
		                else if(p_value.ToUpper().Equals("XMLFILE"))
		                    SetPrimaryFormat((int)16);
		                else if(p_value.ToUpper().Equals("XMLBLOB"))
		                    SetPrimaryFormat((int)17);
		                else if(p_value.ToUpper().Equals("JWKFILE"))
		                    SetPrimaryFormat((int)18);
		                else if(p_value.ToUpper().Equals("JWKBLOB"))
		                    SetPrimaryFormat((int)19);
		                else if(p_value.ToUpper().Equals("SECURITY_KEY"))
		                    SetPrimaryFormat((int)20);
		                else if(p_value.ToUpper().Equals("BCFKSFILE"))
		                    SetPrimaryFormat((int)21);
		                else if(p_value.ToUpper().Equals("BCFKSBLOB"))
		                    SetPrimaryFormat((int)22);
		                else if(p_value.ToUpper().Equals("PKCS11"))
		                    SetPrimaryFormat((int)23);
		                else if(p_value.ToUpper().Equals("AUTO"))
		                    SetPrimaryFormat((int)99);
		                else
		                    throw new EdiException("The Enum string value '" + p_value + "' is invalid.");
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the owner that SetPrimaryOwner writes.
		/// </summary>
		public virtual String GetPrimaryOwner() {
			String result = mClsCockpit.GetToRole().GetOwner();
			return result;
		}

		public virtual void SetPrimaryOwner(string p_value) {
			try {
				mClsCockpit.GetToRole().SetOwner(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Scope, usage, purpose and revision are read-only here and come straight from the key
		/// material.
		/// </summary>
		public virtual String GetPrimaryScope() {
			String result = mClsCockpit.GetToRole().GetScope();
			return result;
		}

		public virtual String GetPrimaryUsage() {
			String result = mClsCockpit.GetToRole().GetUsage();
			return result;
		}

		public virtual String GetPrimaryPurpose() {
			String result = mClsCockpit.GetToRole().GetPurpose();
			return result;
		}

		public virtual String GetPrimaryRevision() {
			String result = mClsCockpit.GetToRole().GetRevision();
			return result;
		}

		/// <summary>
		/// Returns the status that SetPrimaryStatus writes.
		/// </summary>
		public virtual String GetPrimaryStatus() {
			String result = mClsCockpit.GetToRole().GetStatus();
			return result;
		}

		public virtual void SetPrimaryStatus(string p_value) {
			try {
				mClsCockpit.GetToRole().SetStatus(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the count that SetPrimaryCount writes, as an int.
		/// </summary>
		public virtual int GetPrimaryCount() {
			int result = mClsCockpit.GetToRole().GetCount();
			return result;
		}

		/// <summary>
		/// Passes the count on without a range check.
		/// </summary>
		public virtual void SetPrimaryCount(int p_value) {
			try {
				mClsCockpit.GetToRole().SetCount(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Read-only note from the Primary key material.
		/// </summary>
		public virtual String GetPrimaryNote() {
			String result = mClsCockpit.GetToRole().GetNote();
			return result;
		}

		/// <summary>
		/// Reads the transaction id, the field SetSessionLabel writes.
		/// </summary>
		public virtual String GetSessionLabel() {
			String result = mClsCockpit.GetTransactionId();
			return result;
		}

		public virtual void SetSessionLabel(string p_value) {
			try {
				mClsCockpit.SetTransactionId(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the handler's process code, while SetSessionMode writes the partner id. A value
		/// set through SetSessionMode is read back by GetSessionUserId, not by this method.
		/// </summary>
		public virtual String GetSessionMode() {
			String result = mClsCockpit.GetProcessCode();
			return result;
		}

		/// <summary>
		/// Overwrites the partner id, which the constructor sets to "3DES" and GetSessionUserId
		/// returns.
		/// </summary>
		public virtual void SetSessionMode(string p_value) {
			try {
				mClsCockpit.SetPartnerId(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the handler's retry count, while SetSessionKind writes the HTTP status field. The
		/// name mapping below works on the retry count.
		/// </summary>
		public virtual int GetSessionKind() {
			int result = mClsCockpit.GetRetryCount();
			return result;
		}

		/// <summary>
		/// Maps 0 to "NO_ENCRYPTION", 1 to "ENCRYPT_SERVICE_CONTENT" and 2 to
		/// "ENCRYPT_PAYLOAD_CONTAINER". Any other value, such as 3, raises EdiException, which is
		/// rethrown as ClientException.
		/// </summary>
		public virtual String GetSessionKindName() {
	        int enumValue;
	        string result;
	        try {
	            enumValue = this.GetSessionKind();
	            {
	                switch(enumValue) {
	                    case 0:
	                        result = "NO_ENCRYPTION";
	                        break;
	                    case 1:
	                        result = "ENCRYPT_SERVICE_CONTENT";
	                        break;
	                    case 2:
	                        result = "ENCRYPT_PAYLOAD_CONTAINER";
	                        break;
	                    default:
	                        throw new EdiException("The Enum value '" + enumValue + "' is invalid.");
	                }
	            }
	        } catch (EdiException pException) {
	            throw new ClientException(pException);
	        }
	        return result;
		}

		/// <summary>
		/// Writes the handler's HTTP status field with the given integer, with no range check.
		/// </summary>
		public virtual void SetSessionKind(int p_value) {
			try {
				mClsCockpit.SetHttpStatus(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Upper-cases the input and switches on it, so "encrypt_payload_container" selects 2. A
		/// null input is rejected before ToUpper can throw.
		/// </summary>
		public virtual void SetSessionKindFromName(string p_value) {
			try {
		                if(p_value == null)
		                    throw new EdiException("The Enum string value can't be null.");
		                switch(p_value.ToUpper())
		                {
		                    case "NO_ENCRYPTION":
		                        SetSessionKind((int)0);
		                        break;
		                    case "ENCRYPT_SERVICE_CONTENT":
		                        SetSessionKind((int)1);
		                        break;
		                    case "ENCRYPT_PAYLOAD_CONTAINER":
		                        SetSessionKind((int)2);
		                        break;                
		                    default:
		                        throw new EdiException("The Enum string value '" + p_value + "' is invalid.");
		                }
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the sender contact field that SetSessionEndpoint writes.
		/// </summary>
		public virtual String GetSessionEndpoint() {
			String result = mClsCockpit.GetSenderContact();
			return result;
		}

		public virtual void SetSessionEndpoint(string p_value) {
			try {
				mClsCockpit.SetSenderContact(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the receiver contact field that SetSessionRegion writes.
		/// </summary>
		public virtual String GetSessionRegion() {
			String result = mClsCockpit.GetReceiverContact();
			return result;
		}

		public virtual void SetSessionRegion(string p_value) {
			try {
				mClsCockpit.SetReceiverContact(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// This getter and SetSessionEnvironment both use the payload length field, so values
		/// round-trip. The constructor sets it to 0.
		/// </summary>
		public virtual int GetSessionEnvironment() {
			int result = mClsCockpit.GetPayloadLength();
			return result;
		}

		/// <summary>
		/// Maps 0 to "TEST" and 1 to "PRODUCTION". Any other stored length, for example 5, raises
		/// EdiException, which is rethrown as ClientException.
		/// </summary>
		public virtual String GetSessionEnvironmentName() {
	        int enumValue;
	        string result;
	        try {
	            enumValue = this.GetSessionEnvironment();
	            {
	                switch(enumValue) {
	                    case 0:
	                        result = "TEST";
	                        break;
	                    case 1:
	                        result = "PRODUCTION";
	                        break;
	                    default:
	                        throw new EdiException("The Enum value '" + enumValue + "' is invalid.");
	                }
	            }
	        } catch (EdiException pException) {
	            throw new ClientException(pException);
	        }
	        return result;
		}

		/// <summary>
		/// Stores any integer as the payload length; only the name methods limit input to 0 or 1.
		/// </summary>
		public virtual void SetSessionEnvironment(int p_value) {
			try {
				mClsCockpit.SetPayloadLength(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Case-insensitive: "production" becomes "PRODUCTION" and stores 1. Null and unknown names
		/// raise EdiException, which is rethrown as ClientException.
		/// </summary>
		public virtual void SetSessionEnvironmentFromName(string p_value) {
			try {
		                if(p_value == null)
		                    throw new EdiException("The Enum string value can't be null.");
		                switch(p_value.ToUpper())
		                {
		                    case "TEST":
		                        SetSessionEnvironment((int)0);
		                        break;
		                    case "PRODUCTION":
		                        SetSessionEnvironment((int)1);
		                        break;                
		                    default:
		                        throw new EdiException("The Enum string value '" + p_value + "' is invalid.");
		                }
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the sender DUNS field that SetSessionTenant writes.
		/// </summary>
		public virtual String GetSessionTenant() {
			String result = mClsCockpit.GetSenderDuns();
			return result;
		}

		public virtual void SetSessionTenant(string p_value) {
			try {
				mClsCockpit.SetSenderDuns(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the receiver DUNS field that SetSessionAccount writes.
		/// </summary>
		public virtual String GetSessionAccount() {
			String result = mClsCockpit.GetReceiverDuns();
			return result;
		}

		public virtual void SetSessionAccount(string p_value) {
			try {
				mClsCockpit.SetReceiverDuns(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the PIP version field that SetSessionDomain writes.
		/// </summary>
		public virtual String GetSessionDomain() {
			String result = mClsCockpit.GetPipVersion();
			return result;
		}

		public virtual void SetSessionDomain(string p_value) {
			try {
				mClsCockpit.SetPipVersion(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the signature algorithm field that SetSessionRealm writes.
		/// </summary>
		public virtual String GetSessionRealm() {
			String result = mClsCockpit.GetSignatureAlgorithm();
			return result;
		}

		public virtual void SetSessionRealm(string p_value) {
			try {
				mClsCockpit.SetSignatureAlgorithm(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the message id field that SetSessionAudience writes.
		/// </summary>
		public virtual String GetSessionAudience() {
			String result = mClsCockpit.GetMessageId();
			return result;
		}

		public virtual void SetSessionAudience(string p_value) {
			try {
				mClsCockpit.SetMessageId(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the timestamp field that SetSessionIssuer writes.
		/// </summary>
		public virtual String GetSessionIssuer() {
			String result = mClsCockpit.GetTimestamp();
			return result;
		}

		public virtual void SetSessionIssuer(string p_value) {
			try {
				mClsCockpit.SetTimestamp(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the error text field that SetSessionClientId writes.
		/// </summary>
		public virtual String GetSessionClientId() {
			String result = mClsCockpit.GetErrorText();
			return result;
		}

		public virtual void SetSessionClientId(string p_value) {
			try {
				mClsCockpit.SetErrorText(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the status text field that SetSessionClientSecret writes.
		/// </summary>
		public virtual String GetSessionClientSecret() {
			String result = mClsCockpit.GetStatusText();
			return result;
		}

		public virtual void SetSessionClientSecret(string p_value) {
			try {
				mClsCockpit.SetStatusText(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the reason text field that SetSessionToken writes.
		/// </summary>
		public virtual String GetSessionToken() {
			String result = mClsCockpit.GetReasonText();
			return result;
		}

		public virtual void SetSessionToken(string p_value) {
			try {
				mClsCockpit.SetReasonText(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the proprietary id field that SetSessionRefreshToken writes.
		/// </summary>
		public virtual String GetSessionRefreshToken() {
			String result = mClsCockpit.GetProprietaryId();
			return result;
		}

		public virtual void SetSessionRefreshToken(string p_value) {
			try {
				mClsCockpit.SetProprietaryId(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the locale field that SetSessionScope writes.
		/// </summary>
		public virtual String GetSessionScope() {
			String result = mClsCockpit.GetLocale();
			return result;
		}

		public virtual void SetSessionScope(string p_value) {
			try {
				mClsCockpit.SetLocale(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the compressed flag, which SetSessionEnabled writes and the constructor sets to
		/// false.
		/// </summary>
		public virtual bool IsSessionEnabled() {
			bool result = mClsCockpit.IsCompressed();
			return result;
		}

		public virtual void SetSessionEnabled(Boolean p_value) {
			try {
				mClsCockpit.SetCompressed(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the charset field that SetSessionPolicy writes.
		/// </summary>
		public virtual String GetSessionPolicy() {
			String result = mClsCockpit.GetCharset();
			return result;
		}

		public virtual void SetSessionPolicy(string p_value) {
			try {
				mClsCockpit.SetCharset(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the security token field that SetSessionCertificate writes.
		/// </summary>
		public virtual String GetSessionCertificate() {
			String result = mClsCockpit.GetSecurityToken();
			return result;
		}

		public virtual void SetSessionCertificate(string p_value) {
			try {
				mClsCockpit.SetSecurityToken(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the time zone field that SetSessionPrivateKey writes.
		/// </summary>
		public virtual String GetSessionPrivateKey() {
			String result = mClsCockpit.GetTimeZone();
			return result;
		}

		public virtual void SetSessionPrivateKey(string p_value) {
			try {
				mClsCockpit.SetTimeZone(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the certificate name field that SetSessionPassphrase writes.
		/// </summary>
		public virtual String GetSessionPassphrase() {
			String result = mClsCockpit.GetCertificateName();
			return result;
		}

		public virtual void SetSessionPassphrase(string p_value) {
			try {
				mClsCockpit.SetCertificateName(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the key name field that SetSessionSalt writes.
		/// </summary>
		public virtual String GetSessionSalt() {
			String result = mClsCockpit.GetKeyName();
			return result;
		}

		public virtual void SetSessionSalt(string p_value) {
			try {
				mClsCockpit.SetKeyName(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the content format field that SetSessionIv writes.
		/// </summary>
		public virtual String GetSessionIv() {
			String result = mClsCockpit.GetContentFormat();
			return result;
		}

		public virtual void SetSessionIv(string p_value) {
			try {
				mClsCockpit.SetContentFormat(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the service header text field that SetSessionName writes.
		/// </summary>
		public virtual String GetSessionName() {
			String result = mClsCockpit.GetServiceHeaderText();
			return result;
		}

		public virtual void SetSessionName(string p_value) {
			try {
				mClsCockpit.SetServiceHeaderText(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Indexes the handler's attachment headers and casts the element to NameValuePair2. As
		/// with the item accessors, index and cast failures are not wrapped.
		/// </summary>
		public virtual String GetRecordName( Int32 p_iName) {
			String result = ((NameValuePair2)(mClsCockpit.GetAttachmentHeaders()[p_iName])).GetName();
			return result;
		}

		/// <summary>
		/// Only EdiException from SetName is wrapped; index and cast failures propagate as they
		/// are.
		/// </summary>
		public virtual void SetRecordName( Int32 p_iName, String p_value) {
			try {
				((NameValuePair2)(mClsCockpit.GetAttachmentHeaders()[p_iName])).SetName(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the value half of the indexed header pair.
		/// </summary>
		public virtual String GetRecordValue( Int32 p_iName) {
			String result = ((NameValuePair2)(mClsCockpit.GetAttachmentHeaders()[p_iName])).GetValue();
			return result;
		}

		public virtual void SetRecordValue( Int32 p_iName, String p_value) {
			try {
				((NameValuePair2)(mClsCockpit.GetAttachmentHeaders()[p_iName])).SetValue(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Secondary slot: a new default KeyMaterial goes to SetDocumentRole, and every Secondary
		/// accessor reads it back through GetDocumentRole.
		/// </summary>
		public virtual void AddEmptyArchiveItem() {
			try {
				mClsCockpit.SetDocumentRole(new KeyMaterial());
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Text form of the Secondary slot; the string is passed to KeyMaterial as given.
		/// </summary>
		public virtual void AddArchiveItemText(string p_value) {
			try {
				mClsCockpit.SetDocumentRole(new KeyMaterial(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Clones the array before KeyMaterial receives it; null stays null.
		/// </summary>
		public virtual void AddArchiveItemBytes(byte[] p_value) {
			try {
				mClsCockpit.SetDocumentRole(new KeyMaterial(p_value != null ? (byte[])(p_value).Clone() : null));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Store-based form for the Secondary slot, with the same argument order as AddSessionItem.
		/// </summary>
		public virtual void AddArchiveItem(Int32 p_iCertStoreType, String p_strCertStore, String p_strCertStorePassword, String p_strCertSubjectName) {
			try {
				mClsCockpit.SetDocumentRole(new KeyMaterial(p_iCertStoreType, p_strCertStore, p_strCertStorePassword, p_strCertSubjectName));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Adds an alias as a fifth argument to the store-based form.
		/// </summary>
		public virtual void AddArchiveItemExtended(Int32 p_iCertStoreType, String p_strCertStore, String p_strCertStorePassword, String p_strCertSubjectName, String p_strAlias) {
			try {
				mClsCockpit.SetDocumentRole(new KeyMaterial(p_iCertStoreType, p_strCertStore, p_strCertStorePassword, p_strCertSubjectName, p_strAlias));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Fourth argument is a cloned byte array.
		/// </summary>
		public virtual void AddArchiveItemWithBytes(Int32 p_iCertStoreType, String p_strCertStore, String p_strCertStorePassword, byte[] p_value) {
			try {
				mClsCockpit.SetDocumentRole(new KeyMaterial(p_iCertStoreType, p_strCertStore, p_strCertStorePassword, p_value != null ? (byte[])(p_value).Clone() : null));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// The store is supplied as a cloned byte array.
		/// </summary>
		public virtual void AddArchiveItemWithLeadingBytes(Int32 p_iCertStoreType, byte[] p_strCertStore, String p_strCertStorePassword, String p_strCertSubjectName) {
			try {
				mClsCockpit.SetDocumentRole(new KeyMaterial(p_iCertStoreType, p_strCertStore != null ? (byte[])(p_strCertStore).Clone() : null, p_strCertStorePassword, p_strCertSubjectName));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Byte-array store plus alias; only the array is cloned.
		/// </summary>
		public virtual void AddArchiveItemExtendedWithBytes(Int32 p_iCertStoreType, byte[] p_strCertStore, String p_strCertStorePassword, String p_strCertSubjectName, String p_strAlias) {
			try {
				mClsCockpit.SetDocumentRole(new KeyMaterial(p_iCertStoreType, p_strCertStore != null ? (byte[])(p_strCertStore).Clone() : null, p_strCertStorePassword, p_strCertSubjectName, p_strAlias));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Both byte arrays are cloned independently.
		/// </summary>
		public virtual void AddArchiveItemWithAllBytes(Int32 p_iCertStoreType, byte[] p_strCertStore, String p_strCertStorePassword, byte[] p_value) {
			try {
				mClsCockpit.SetDocumentRole(new KeyMaterial(p_iCertStoreType, p_strCertStore != null ? (byte[])(p_strCertStore).Clone() : null, p_strCertStorePassword, p_value != null ? (byte[])(p_value).Clone() : null));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Guard for the Secondary accessors, which throw NullReferenceException when
		/// GetDocumentRole() is null.
		/// </summary>
		public virtual Boolean IsSecondaryMissing() {
			try {
				return (mClsCockpit.GetDocumentRole() == null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetSecondaryName() {
			String result = mClsCockpit.GetDocumentRole().GetName();
			return result;
		}

		/// <summary>
		/// Returns data without cloning.
		/// </summary>
		public virtual byte[] GetSecondaryData() {
			byte[] result = mClsCockpit.GetDocumentRole().GetData();
			return result;
		}

		/// <summary>
		/// Clones before SetData.
		/// </summary>
		public virtual void SetSecondaryData(byte[] p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetData(p_value != null ? (byte[])(p_value).Clone() : null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Range variant through ByteConverter.CopyRange.
		/// </summary>
		public virtual void SetSecondaryDataRange( Byte[] p_value, Int32 p_offset, Int32 p_length) {
			try {
				mClsCockpit.GetDocumentRole().SetData(ByteConverter.CopyRange(p_value, p_offset, p_length));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.ToBytes.
		/// </summary>
		public virtual void SetSecondaryText(String p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetData(ByteConverter.ToBytes(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// The alias is read-only and set only through the add methods that take an alias.
		/// </summary>
		public virtual String GetSecondaryAlias() {
			String result = mClsCockpit.GetDocumentRole().GetAlias();
			return result;
		}

		public virtual String GetSecondaryTag() {
			String result = mClsCockpit.GetDocumentRole().GetTag();
			return result;
		}

		/// <summary>
		/// Writes the tag that GetSecondaryTag returns.
		/// </summary>
		public virtual void SetSecondaryTag(string p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetTag(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetSecondaryIssuer() {
			String result = mClsCockpit.GetDocumentRole().GetIssuer();
			return result;
		}

		public virtual String GetSecondarySubject() {
			String result = mClsCockpit.GetDocumentRole().GetSubject();
			return result;
		}

		public virtual String GetSecondaryThumbprint() {
			String result = mClsCockpit.GetDocumentRole().GetThumbprint();
			return result;
		}

		public virtual String GetSecondarySerial() {
			String result = mClsCockpit.GetDocumentRole().GetSerial();
			return result;
		}

		public virtual String GetSecondaryValidFrom() {
			String result = mClsCockpit.GetDocumentRole().GetValidFrom();
			return result;
		}

		/// <summary>
		/// Validity is as reported by the Secondary key material's IsValid.
		/// </summary>
		public virtual Boolean IsSecondaryValid() {
			Boolean result = mClsCockpit.GetDocumentRole().IsValid();
			return result;
		}

		public virtual String GetSecondaryFingerprint() {
			String result = mClsCockpit.GetDocumentRole().GetFingerprint();
			return result;
		}

		public virtual String GetSecondaryAlgorithm() {
			String result = mClsCockpit.GetDocumentRole().GetAlgorithm();
			return result;
		}

		public virtual String GetSecondaryKeyId() {
			String result = mClsCockpit.GetDocumentRole().GetKeyId();
			return result;
		}

		/// <summary>
		/// Writes the key id that GetSecondaryKeyId returns.
		/// </summary>
		public virtual void SetSecondaryKeyId(string p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetKeyId(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual int GetSecondaryVersion() {
			int result = mClsCockpit.GetDocumentRole().GetVersion();
			return result;
		}

		public virtual String GetSecondaryComment() {
			String result = mClsCockpit.GetDocumentRole().GetComment();
			return result;
		}

		public virtual String GetSecondaryContact() {
			String result = mClsCockpit.GetDocumentRole().GetContact();
			return result;
		}

		/// <summary>
		/// Raw bytes are returned without cloning.
		/// </summary>
		public virtual byte[] GetSecondaryRaw() {
			byte[] result = mClsCockpit.GetDocumentRole().GetRaw();
			return result;
		}

		/// <summary>
		/// Clones before SetRaw.
		/// </summary>
		public virtual void SetSecondaryRaw(byte[] p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetRaw(p_value != null ? (byte[])(p_value).Clone() : null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Range variant through ByteConverter.CopyRange.
		/// </summary>
		public virtual void SetSecondaryRawRange( Byte[] p_value, Int32 p_offset, Int32 p_length) {
			try {
				mClsCockpit.GetDocumentRole().SetRaw(ByteConverter.CopyRange(p_value, p_offset, p_length));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.ToBytes and stores the result as raw bytes.
		/// </summary>
		public virtual void SetSecondaryRawText(String p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetRaw(ByteConverter.ToBytes(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetSecondaryLocation() {
			String result = mClsCockpit.GetDocumentRole().GetLocation();
			return result;
		}

		/// <summary>
		/// Writes the location that GetSecondaryLocation returns.
		/// </summary>
		public virtual void SetSecondaryLocation(string p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetLocation(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the integer code that GetSecondaryFormatName translates.
		/// </summary>
		public virtual int GetSecondaryFormat() {
			int result = mClsCockpit.GetDocumentRole().GetFormat();
			return result;
		}

		/// <summary>
		/// Uses the same table as GetPrimaryFormatName, applied to the Secondary slot. For example,
		/// 23 gives "PKCS11" and 99 gives "AUTO", while 50 raises a ClientException.
		/// </summary>
		public virtual String GetSecondaryFormatName() {
	        int enumValue;
	        string result;
	        try {
	            enumValue = this.GetSecondaryFormat();
	            {
	                switch(enumValue) {
	                    case 0:
	                        result = "USER";
	                        break;
	                    case 1:
	                        result = "MACHINE";
	                        break;
	                    case 2:
	                        result = "PFXFILE";
	                        break;
	                    case 3:
	                        result = "PFXBLOB";
	                        break;
	                    case 4:
	                        result = "JKSFILE";
	                        break;
	                    case 5:
	                        result = "JKSBLOB";
	                        break;
	                    case 6:
	                        result = "PEMKEY_FILE";
	                        break;
	                    case 7:
	                        result = "PEMKEY_BLOB";
	                        break;
	                    case 8:
	                        result = "PUBLIC_KEY_FILE";
	                        break;
	                    case 9:
	                        result = "PUBLIC_KEY_BLOB";
	                        break;
	                    case 10:
	                        result = "SSHPUBLIC_KEY_BLOB";
	                        break;
	                    case 11:
	                        result = "P7BFILE";
	                        break;
	                    case 12:
	                        result = "P7BBLOB";
	                        break;
	                    case 13:
	                        result = "SSHPUBLIC_KEY_FILE";
	                        break;
	                    case 14:
	                        result = "PPKFILE";
	                        break;
	                    case 15:
	                        result = "PPKBLOB";
	                        break;
	                    case 16:
	                        result = "XMLFILE";
	                        break;
	                    case 17:
	                        result = "XMLBLOB";
	                        break;
	                    case 18:
	                        result = "JWKFILE";
	                        break;
	                    case 19:
	                        result = "JWKBLOB";
	                        break;
	                    case 20:
	                        result = "SECURITY_KEY";
	                        break;
	                    case 21:
	                        result = "BCFKSFILE";
	                        break;
	                    case 22:
	                        result = "BCFKSBLOB";
	                        break;
	                    case 23:
	                        result = "PKCS11";
	                        break;
	                    case 99:
	                        result = "AUTO";
	                        break;
	                    default:
	                        throw new EdiException("The Enum value '" + enumValue + "' is invalid.");
	                }
	            }
	        } catch (EdiException pException) {
	            throw new ClientException(pException);
	        }
	        return result;
		}

		/// <summary>
		/// Any integer is passed on without checking.
		/// </summary>
		public virtual void SetSecondaryFormat(int p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetFormat(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Inverse of GetSecondaryFormatName with culture-based upper-casing, so "bcfksfile"
		/// selects 21. Null and unmatched names raise EdiException, which is rethrown as
		/// ClientException.
		/// </summary>
		public virtual void SetSecondaryFormatFromName(string p_value) {
			try {
		                // The null check must come before the first ToUpper call.
		                if(p_value == null)
		                    throw new EdiException("The Enum string value can't be null.");
		
		                if(p_value.ToUpper().Equals("USER"))
		                    SetSecondaryFormat((int)0);
		                else if(p_value.ToUpper().Equals("MACHINE"))
		                    SetSecondaryFormat((int)1);
		                else if(p_value.ToUpper().Equals("PFXFILE"))
		                    SetSecondaryFormat((int)2);
		                else if(p_value.ToUpper().Equals("PFXBLOB"))
		                    SetSecondaryFormat((int)3);
		                else if(p_value.ToUpper().Equals("JKSFILE"))
		                    SetSecondaryFormat((int)4);
		                else if(p_value.ToUpper().Equals("JKSBLOB"))
		                    SetSecondaryFormat((int)5);
		                else if(p_value.ToUpper().Equals("PEMKEY_FILE"))
		                    SetSecondaryFormat((int)6);
		                else if(p_value.ToUpper().Equals("PEMKEY_BLOB"))
		                    SetSecondaryFormat((int)7);
		                else if(p_value.ToUpper().Equals("PUBLIC_KEY_FILE"))
		                    SetSecondaryFormat((int)8);
		                else if(p_value.ToUpper().Equals("PUBLIC_KEY_BLOB"))
		                    SetSecondaryFormat((int)9);
		                else if(p_value.ToUpper().Equals("SSHPUBLIC_KEY_BLOB"))
		                    SetSecondaryFormat((int)10);
		                else if(p_value.ToUpper().Equals("P7BFILE"))
		                    SetSecondaryFormat((int)11);
		                else if(p_value.ToUpper().Equals("P7BBLOB"))
		                    SetSecondaryFormat((int)12);
		                else if(p_value.ToUpper().Equals("SSHPUBLIC_KEY_FILE"))
		                    SetSecondaryFormat((int)13);
		                else if(p_value.ToUpper().Equals("PPKFILE"))
		                    SetSecondaryFormat((int)14);
		                else if(p_value.ToUpper().Equals("PPKBLOB"))
		                    SetSecondaryFormat((int)15);
		                else if(p_value.ToUpper().Equals("XMLFILE"))
		                    SetSecondaryFormat((int)16);
		                else if(p_value.ToUpper().Equals("XMLBLOB"))
		                    SetSecondaryFormat((int)17);
		                else if(p_value.ToUpper().Equals("JWKFILE"))
		                    SetSecondaryFormat((int)18);
		                else if(p_value.ToUpper().Equals("JWKBLOB"))
		                    SetSecondaryFormat((int)19);
		                else if(p_value.ToUpper().Equals("SECURITY_KEY"))
		                    SetSecondaryFormat((int)20);
		                else if(p_value.ToUpper().Equals("BCFKSFILE"))
		                    SetSecondaryFormat((int)21);
		                else if(p_value.ToUpper().Equals("BCFKSBLOB"))
		                    SetSecondaryFormat((int)22);
		                else if(p_value.ToUpper().Equals("PKCS11"))
		                    SetSecondaryFormat((int)23);
		                else if(p_value.ToUpper().Equals("AUTO"))
		                    SetSecondaryFormat((int)99);
		                else
		                    throw new EdiException("The Enum string value '" + p_value + "' is invalid.");
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the owner that SetSecondaryOwner writes.
		/// </summary>
		public virtual String GetSecondaryOwner() {
			String result = mClsCockpit.GetDocumentRole().GetOwner();
			return result;
		}

		public virtual void SetSecondaryOwner(string p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetOwner(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetSecondaryScope() {
			String result = mClsCockpit.GetDocumentRole().GetScope();
			return result;
		}

		public virtual String GetSecondaryUsage() {
			String result = mClsCockpit.GetDocumentRole().GetUsage();
			return result;
		}

		public virtual String GetSecondaryPurpose() {
			String result = mClsCockpit.GetDocumentRole().GetPurpose();
			return result;
		}

		public virtual String GetSecondaryRevision() {
			String result = mClsCockpit.GetDocumentRole().GetRevision();
			return result;
		}

		public virtual String GetSecondaryStatus() {
			String result = mClsCockpit.GetDocumentRole().GetStatus();
			return result;
		}

		/// <summary>
		/// Writes the status that GetSecondaryStatus returns.
		/// </summary>
		public virtual void SetSecondaryStatus(string p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetStatus(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual int GetSecondaryCount() {
			int result = mClsCockpit.GetDocumentRole().GetCount();
			return result;
		}

		/// <summary>
		/// Passes the count on without a range check.
		/// </summary>
		public virtual void SetSecondaryCount(int p_value) {
			try {
				mClsCockpit.GetDocumentRole().SetCount(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetSecondaryNote() {
			String result = mClsCockpit.GetDocumentRole().GetNote();
			return result;
		}

		/// <summary>
		/// Reads the acknowledged flag, which SetSessionActive writes and the constructor sets to
		/// false.
		/// </summary>
		public virtual Boolean IsSessionActive() {
			Boolean result = mClsCockpit.IsAcknowledged();
			return result;
		}

		public virtual void SetSessionActive(Boolean p_value) {
			try {
				mClsCockpit.SetAcknowledged(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the raw request as the handler gives it, with no clone.
		/// </summary>
		public virtual byte[] GetSessionRaw() {
			byte[] result = mClsCockpit.GetRawRequest();
			return result;
		}

		/// <summary>
		/// Passes the caller's array to the handler without cloning, unlike the key-material byte
		/// setters.
		/// </summary>
		public virtual void SetSessionRaw(byte[] p_value) {
			try {
				mClsCockpit.SetRawRequest(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Range variant through ByteConverter.CopyRange.
		/// </summary>
		public virtual void SetSessionRawRange( Byte[] p_value, Int32 p_offset, Int32 p_length) {
			try {
				mClsCockpit.SetRawRequest(ByteConverter.CopyRange(p_value, p_offset, p_length));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Encodes with TextCodec2 using the handler's current text encoding. SetItemText and the
		/// key-material text setters use ByteConverter.ToBytes instead.
		/// </summary>
		public virtual void SetSessionRawText(String p_value) {
			try {
				mClsCockpit.SetRawRequest(TextCodec2.Encode(p_value, mClsCockpit.GetTextEncoding()));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Indexes the handler's request headers and casts the element to AttachmentItem. Index and
		/// cast failures are not wrapped.
		/// </summary>
		public virtual String GetAttributeName( Int32 p_iName) {
			String result = ((AttachmentItem)(mClsCockpit.GetRequestHeaders()[p_iName])).GetName();
			return result;
		}

		public virtual void SetAttributeName( Int32 p_iName, String p_value) {
			try {
				((AttachmentItem)(mClsCockpit.GetRequestHeaders()[p_iName])).SetName(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetAttributeValue( Int32 p_iName) {
			String result = ((AttachmentItem)(mClsCockpit.GetRequestHeaders()[p_iName])).GetValue();
			return result;
		}

		/// <summary>
		/// Only EdiException from SetValue is wrapped; index and cast failures propagate as they
		/// are.
		/// </summary>
		public virtual void SetAttributeValue( Int32 p_iName, String p_value) {
			try {
				((AttachmentItem)(mClsCockpit.GetRequestHeaders()[p_iName])).SetValue(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the header text field that SetSessionDescription writes.
		/// </summary>
		public virtual String GetSessionDescription() {
			String result = mClsCockpit.GetHeaderText();
			return result;
		}

		public virtual void SetSessionDescription(string p_value) {
			try {
				mClsCockpit.SetHeaderText(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the handler's response mode, which GetSessionSyncModeName translates.
		/// </summary>
		public virtual int GetSessionSyncMode() {
			int result = mClsCockpit.GetResponseMode();
			return result;
		}

		/// <summary>
		/// Maps 0 to "SYNC" and 1 to "ASYNC". Any other mode raises EdiException, which is rethrown
		/// as ClientException.
		/// </summary>
		public virtual String GetSessionSyncModeName() {
	        int enumValue;
	        string result;
	        try {
	            enumValue = this.GetSessionSyncMode();
	            {
	                switch(enumValue) {
	                    case 0:
	                        result = "SYNC";
	                        break;
	                    case 1:
	                        result = "ASYNC";
	                        break;
	                    default:
	                        throw new EdiException("The Enum value '" + enumValue + "' is invalid.");
	                }
	            }
	        } catch (EdiException pException) {
	            throw new ClientException(pException);
	        }
	        return result;
		}

		/// <summary>
		/// Reads the handler's RN version code, which GetSessionRetryCountText translates.
		/// </summary>
		public virtual int GetSessionRetryCount() {
			int result = mClsCockpit.GetRnVersion();
			return result;
		}

		/// <summary>
		/// Returns the code plus one as text for the two accepted codes: 0 gives "1" and 1 gives
		/// "2". Any other code raises EdiException, which is rethrown as ClientException.
		/// </summary>
		public virtual String GetSessionRetryCountText() {
	        int enumValue;
	        string result;
	        try {
	            enumValue = this.GetSessionRetryCount();
	            {
	                switch(enumValue) {
	                    case 0:
	                        result = "1";
	                        break;
	                    case 1:
	                        result = "2";
	                        break;
	                    default:
	                        throw new EdiException("The Enum value '" + enumValue + "' is invalid.");
	                }
	            }
	        } catch (EdiException pException) {
	            throw new ClientException(pException);
	        }
	        return result;
		}

		/// <summary>
		/// Reads the encrypted flag that SetSessionTrusted writes.
		/// </summary>
		public virtual Boolean IsSessionTrusted() {
			Boolean result = mClsCockpit.IsEncrypted();
			return result;
		}

		public virtual void SetSessionTrusted(Boolean p_value) {
			try {
				mClsCockpit.SetEncrypted(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the partner id, which the constructor initialises to "3DES" and SetSessionMode
		/// writes. SetSessionUserId writes the from-role name instead, so its value does not come
		/// back here.
		/// </summary>
		public virtual String GetSessionUserId() {
			String result = mClsCockpit.GetPartnerId();
			return result;
		}

		/// <summary>
		/// Writes the from-role name, which is not the field GetSessionUserId reads.
		/// </summary>
		public virtual void SetSessionUserId(string p_value) {
			try {
				mClsCockpit.SetFromRoleName(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the content id, which SetAlias writes. SetSessionHost writes the document type,
		/// which GetAlias reads.
		/// </summary>
		public virtual String GetSessionHost() {
			String result = mClsCockpit.GetContentId();
			return result;
		}

		/// <summary>
		/// Writes the document type, which GetAlias returns.
		/// </summary>
		public virtual void SetSessionHost(string p_value) {
			try {
				mClsCockpit.SetDocumentType(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the attachment name field that SetSessionPath writes.
		/// </summary>
		public virtual String GetSessionPath() {
			String result = mClsCockpit.GetAttachmentName();
			return result;
		}

		public virtual void SetSessionPath(string p_value) {
			try {
				mClsCockpit.SetAttachmentName(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the handler's HasAttachments flag, which SetSessionSigned sets through
		/// SetAttachments.
		/// </summary>
		public virtual Boolean IsSessionSigned() {
			Boolean result = mClsCockpit.HasAttachments();
			return result;
		}

		public virtual void SetSessionSigned(Boolean p_value) {
			try {
				mClsCockpit.SetAttachments(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the receiver address field that SetSessionDigest writes.
		/// </summary>
		public virtual String GetSessionDigest() {
			String result = mClsCockpit.GetReceiverAddress();
			return result;
		}

		public virtual void SetSessionDigest(string p_value) {
			try {
				mClsCockpit.SetReceiverAddress(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Tertiary slot: a new default KeyMaterial goes to SetFromRole, and every Tertiary
		/// accessor reads it through GetFromRole.
		/// </summary>
		public virtual void AddEmptyTertiaryItem() {
			try {
				mClsCockpit.SetFromRole(new KeyMaterial());
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Text form of the Tertiary slot, passed to KeyMaterial as given.
		/// </summary>
		public virtual void AddTertiaryItemText(string p_value) {
			try {
				mClsCockpit.SetFromRole(new KeyMaterial(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Clones the array before KeyMaterial receives it.
		/// </summary>
		public virtual void AddTertiaryItemBytes(byte[] p_value) {
			try {
				mClsCockpit.SetFromRole(new KeyMaterial(p_value != null ? (byte[])(p_value).Clone() : null));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Store-based form for the Tertiary slot, with the same argument order as AddSessionItem.
		/// </summary>
		public virtual void AddTertiaryItem(Int32 p_iCertStoreType, string p_strCertStore, string p_strCertStorePassword, string p_strCertSubjectName) {
			try {
				mClsCockpit.SetFromRole(new KeyMaterial(p_iCertStoreType, p_strCertStore, p_strCertStorePassword, p_strCertSubjectName));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Adds an alias as a fifth argument to the store-based form.
		/// </summary>
		public virtual void AddTertiaryItemExtended(Int32 p_iCertStoreType, string p_strCertStore, string p_strCertStorePassword, string p_strCertSubjectName, string p_strAlias) {
			try {
				mClsCockpit.SetFromRole(new KeyMaterial(p_iCertStoreType, p_strCertStore, p_strCertStorePassword, p_strCertSubjectName, p_strAlias));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Fourth argument is a cloned byte array.
		/// </summary>
		public virtual void AddTertiaryItemWithBytes(Int32 p_iCertStoreType, string p_strCertStore, string p_strCertStorePassword, byte[] p_value) {
			try {
				mClsCockpit.SetFromRole(new KeyMaterial(p_iCertStoreType, p_strCertStore, p_strCertStorePassword, p_value != null ? (byte[])(p_value).Clone() : null));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// The store is supplied as a cloned byte array.
		/// </summary>
		public virtual void AddTertiaryItemWithLeadingBytes(Int32 p_iCertStoreType, byte[] p_strCertStore, string p_strCertStorePassword, string p_strCertSubjectName) {
			try {
				mClsCockpit.SetFromRole(new KeyMaterial(p_iCertStoreType, p_strCertStore != null ? (byte[])(p_strCertStore).Clone() : null, p_strCertStorePassword, p_strCertSubjectName));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Byte-array store plus alias; only the array is cloned.
		/// </summary>
		public virtual void AddTertiaryItemExtendedWithBytes(Int32 p_iCertStoreType, byte[] p_strCertStore, string p_strCertStorePassword, string p_strCertSubjectName, string p_strAlias) {
			try {
				mClsCockpit.SetFromRole(new KeyMaterial(p_iCertStoreType, p_strCertStore != null ? (byte[])(p_strCertStore).Clone() : null, p_strCertStorePassword, p_strCertSubjectName, p_strAlias));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Both byte arrays are cloned independently.
		/// </summary>
		public virtual void AddTertiaryItemWithAllBytes(Int32 p_iCertStoreType, byte[] p_strCertStore, string p_strCertStorePassword, byte[] p_value) {
			try {
				mClsCockpit.SetFromRole(new KeyMaterial(p_iCertStoreType, p_strCertStore != null ? (byte[])(p_strCertStore).Clone() : null, p_strCertStorePassword, p_value != null ? (byte[])(p_value).Clone() : null));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Guard for the Tertiary accessors, which throw NullReferenceException when GetFromRole()
		/// is null.
		/// </summary>
		public virtual Boolean IsTertiaryMissing() {
			try {
				return (mClsCockpit.GetFromRole() == null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetTertiaryName() {
			String result = mClsCockpit.GetFromRole().GetName();
			return result;
		}

		/// <summary>
		/// Returns data without cloning.
		/// </summary>
		public virtual byte[] GetTertiaryData() {
			byte[] result = mClsCockpit.GetFromRole().GetData();
			return result;
		}

		/// <summary>
		/// Clones before SetData.
		/// </summary>
		public virtual void SetTertiaryData(byte[] p_value) {
			try {
				mClsCockpit.GetFromRole().SetData(p_value != null ? (byte[])(p_value).Clone() : null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Range variant through ByteConverter.CopyRange.
		/// </summary>
		public virtual void SetTertiaryDataRange( Byte[] p_value, Int32 p_offset, Int32 p_length) {
			try {
				mClsCockpit.GetFromRole().SetData(ByteConverter.CopyRange(p_value, p_offset, p_length));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.ToBytes.
		/// </summary>
		public virtual void SetTertiaryText(String p_value) {
			try {
				mClsCockpit.GetFromRole().SetData(ByteConverter.ToBytes(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetTertiaryAlias() {
			String result = mClsCockpit.GetFromRole().GetAlias();
			return result;
		}

		public virtual String GetTertiaryTag() {
			String result = mClsCockpit.GetFromRole().GetTag();
			return result;
		}

		/// <summary>
		/// Writes the tag that GetTertiaryTag returns.
		/// </summary>
		public virtual void SetTertiaryTag(string p_value) {
			try {
				mClsCockpit.GetFromRole().SetTag(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetTertiaryIssuer() {
			String result = mClsCockpit.GetFromRole().GetIssuer();
			return result;
		}

		public virtual String GetTertiarySubject() {
			String result = mClsCockpit.GetFromRole().GetSubject();
			return result;
		}

		public virtual String GetTertiaryThumbprint() {
			String result = mClsCockpit.GetFromRole().GetThumbprint();
			return result;
		}

		public virtual String GetTertiarySerial() {
			String result = mClsCockpit.GetFromRole().GetSerial();
			return result;
		}

		public virtual String GetTertiaryValidFrom() {
			String result = mClsCockpit.GetFromRole().GetValidFrom();
			return result;
		}

		/// <summary>
		/// Validity is as reported by the Tertiary key material's IsValid.
		/// </summary>
		public virtual Boolean IsTertiaryValid() {
			Boolean result = mClsCockpit.GetFromRole().IsValid();
			return result;
		}

		public virtual String GetTertiaryFingerprint() {
			String result = mClsCockpit.GetFromRole().GetFingerprint();
			return result;
		}

		public virtual String GetTertiaryAlgorithm() {
			String result = mClsCockpit.GetFromRole().GetAlgorithm();
			return result;
		}

		public virtual String GetTertiaryKeyId() {
			String result = mClsCockpit.GetFromRole().GetKeyId();
			return result;
		}

		/// <summary>
		/// Writes the key id that GetTertiaryKeyId returns.
		/// </summary>
		public virtual void SetTertiaryKeyId(string p_value) {
			try {
				mClsCockpit.GetFromRole().SetKeyId(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual int GetTertiaryVersion() {
			int result = mClsCockpit.GetFromRole().GetVersion();
			return result;
		}

		public virtual String GetTertiaryComment() {
			String result = mClsCockpit.GetFromRole().GetComment();
			return result;
		}

		public virtual String GetTertiaryContact() {
			String result = mClsCockpit.GetFromRole().GetContact();
			return result;
		}

		/// <summary>
		/// Raw bytes are returned without cloning.
		/// </summary>
		public virtual byte[] GetTertiaryRaw() {
			byte[] result = mClsCockpit.GetFromRole().GetRaw();
			return result;
		}

		/// <summary>
		/// Clones before SetRaw.
		/// </summary>
		public virtual void SetTertiaryRaw(byte[] p_value) {
			try {
				mClsCockpit.GetFromRole().SetRaw(p_value != null ? (byte[])(p_value).Clone() : null);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Range variant through ByteConverter.CopyRange.
		/// </summary>
		public virtual void SetTertiaryRawRange( Byte[] p_value, Int32 p_offset, Int32 p_length) {
			try {
				mClsCockpit.GetFromRole().SetRaw(ByteConverter.CopyRange(p_value, p_offset, p_length));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.ToBytes and stores the result as raw bytes.
		/// </summary>
		public virtual void SetTertiaryRawText(String p_value) {
			try {
				mClsCockpit.GetFromRole().SetRaw(ByteConverter.ToBytes(p_value));
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetTertiaryLocation() {
			String result = mClsCockpit.GetFromRole().GetLocation();
			return result;
		}

		/// <summary>
		/// Writes the location that GetTertiaryLocation returns.
		/// </summary>
		public virtual void SetTertiaryLocation(string p_value) {
			try {
				mClsCockpit.GetFromRole().SetLocation(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the integer code that GetTertiaryFormatName translates.
		/// </summary>
		public virtual int GetTertiaryFormat() {
			int result = mClsCockpit.GetFromRole().GetFormat();
			return result;
		}

		/// <summary>
		/// Uses the same table as the Primary and Secondary versions, applied to the Tertiary slot.
		/// For example, 13 gives "SSHPUBLIC_KEY_FILE", and any code outside 0–23 and 99 raises a
		/// ClientException.
		/// </summary>
		public virtual String GetTertiaryFormatName() {
	        int enumValue;
	        string result;
	        try {
	            enumValue = this.GetTertiaryFormat();
	            {
	                switch(enumValue) {
	                    case 0:
	                        result = "USER";
	                        break;
	                    case 1:
	                        result = "MACHINE";
	                        break;
	                    case 2:
	                        result = "PFXFILE";
	                        break;
	                    case 3:
	                        result = "PFXBLOB";
	                        break;
	                    case 4:
	                        result = "JKSFILE";
	                        break;
	                    case 5:
	                        result = "JKSBLOB";
	                        break;
	                    case 6:
	                        result = "PEMKEY_FILE";
	                        break;
	                    case 7:
	                        result = "PEMKEY_BLOB";
	                        break;
	                    case 8:
	                        result = "PUBLIC_KEY_FILE";
	                        break;
	                    case 9:
	                        result = "PUBLIC_KEY_BLOB";
	                        break;
	                    case 10:
	                        result = "SSHPUBLIC_KEY_BLOB";
	                        break;
	                    case 11:
	                        result = "P7BFILE";
	                        break;
	                    case 12:
	                        result = "P7BBLOB";
	                        break;
	                    case 13:
	                        result = "SSHPUBLIC_KEY_FILE";
	                        break;
	                    case 14:
	                        result = "PPKFILE";
	                        break;
	                    case 15:
	                        result = "PPKBLOB";
	                        break;
	                    case 16:
	                        result = "XMLFILE";
	                        break;
	                    case 17:
	                        result = "XMLBLOB";
	                        break;
	                    case 18:
	                        result = "JWKFILE";
	                        break;
	                    case 19:
	                        result = "JWKBLOB";
	                        break;
	                    case 20:
	                        result = "SECURITY_KEY";
	                        break;
	                    case 21:
	                        result = "BCFKSFILE";
	                        break;
	                    case 22:
	                        result = "BCFKSBLOB";
	                        break;
	                    case 23:
	                        result = "PKCS11";
	                        break;
	                    case 99:
	                        result = "AUTO";
	                        break;
	                    default:
	                        throw new EdiException("The Enum value '" + enumValue + "' is invalid.");
	                }
	            }
	        } catch (EdiException pException) {
	            throw new ClientException(pException);
	        }
	        return result;
		}

		/// <summary>
		/// Any integer is passed on without checking.
		/// </summary>
		public virtual void SetTertiaryFormat(int p_value) {
			try {
				mClsCockpit.GetFromRole().SetFormat(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Inverse of GetTertiaryFormatName with culture-based upper-casing, so "ppkfile" selects
		/// 14. Null and unmatched names raise EdiException, which is rethrown as ClientException.
		/// </summary>
		public virtual void SetTertiaryFormatFromName(string p_value) {
			try {
		                if(p_value == null)
		                    throw new EdiException("The Enum string value can't be null.");
		
		                if(p_value.ToUpper().Equals("USER"))
	                        this.SetTertiaryFormat((int)0);
		                else if(p_value.ToUpper().Equals("MACHINE"))
	                        this.SetTertiaryFormat((int)1);
		                else if(p_value.ToUpper().Equals("PFXFILE"))
	                        this.SetTertiaryFormat((int)2);
		                else if(p_value.ToUpper().Equals("PFXBLOB"))
	                        this.SetTertiaryFormat((int)3);
		                else if(p_value.ToUpper().Equals("JKSFILE"))
	                        this.SetTertiaryFormat((int)4);
		                else if(p_value.ToUpper().Equals("JKSBLOB"))
	                        this.SetTertiaryFormat((int)5);
		                else if(p_value.ToUpper().Equals("PEMKEY_FILE"))
	                        this.SetTertiaryFormat((int)6);
		                else if(p_value.ToUpper().Equals("PEMKEY_BLOB"))
	                        this.SetTertiaryFormat((int)7);
		                else if(p_value.ToUpper().Equals("PUBLIC_KEY_FILE"))
	                        this.SetTertiaryFormat((int)8);
		                else if(p_value.ToUpper().Equals("PUBLIC_KEY_BLOB"))
	                        this.SetTertiaryFormat((int)9);
		                else if(p_value.ToUpper().Equals("SSHPUBLIC_KEY_BLOB"))
	                        this.SetTertiaryFormat((int)10);
		                else if(p_value.ToUpper().Equals("P7BFILE"))
	                        this.SetTertiaryFormat((int)11);
		                else if(p_value.ToUpper().Equals("P7BBLOB"))
	                        this.SetTertiaryFormat((int)12);
		                else if(p_value.ToUpper().Equals("SSHPUBLIC_KEY_FILE"))
	                        this.SetTertiaryFormat((int)13);
		                else if(p_value.ToUpper().Equals("PPKFILE"))
	                        this.SetTertiaryFormat((int)14);
		                else if(p_value.ToUpper().Equals("PPKBLOB"))
	                        this.SetTertiaryFormat((int)15);
		                else if(p_value.ToUpper().Equals("XMLFILE"))
	                        this.SetTertiaryFormat((int)16);
		                else if(p_value.ToUpper().Equals("XMLBLOB"))
	                        this.SetTertiaryFormat((int)17);
		                else if(p_value.ToUpper().Equals("JWKFILE"))
	                        this.SetTertiaryFormat((int)18);
		                else if(p_value.ToUpper().Equals("JWKBLOB"))
	                        this.SetTertiaryFormat((int)19);
		                else if(p_value.ToUpper().Equals("SECURITY_KEY"))
	                        this.SetTertiaryFormat((int)20);
		                else if(p_value.ToUpper().Equals("BCFKSFILE"))
	                        this.SetTertiaryFormat((int)21);
		                else if(p_value.ToUpper().Equals("BCFKSBLOB"))
	                        this.SetTertiaryFormat((int)22);
		                else if(p_value.ToUpper().Equals("PKCS11"))
	                        this.SetTertiaryFormat((int)23);
		                else if(p_value.ToUpper().Equals("AUTO"))
	                        this.SetTertiaryFormat((int)99);
		                else
		                    throw new EdiException("The Enum string value '" + p_value + "' is invalid.");
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Returns the owner that SetTertiaryOwner writes.
		/// </summary>
		public virtual String GetTertiaryOwner() {
			String result = mClsCockpit.GetFromRole().GetOwner();
			return result;
		}

		public virtual void SetTertiaryOwner(string p_value) {
			try {
				mClsCockpit.GetFromRole().SetOwner(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetTertiaryScope() {
			String result = mClsCockpit.GetFromRole().GetScope();
			return result;
		}

		public virtual String GetTertiaryUsage() {
			String result = mClsCockpit.GetFromRole().GetUsage();
			return result;
		}

		public virtual String GetTertiaryPurpose() {
			String result = mClsCockpit.GetFromRole().GetPurpose();
			return result;
		}

		public virtual String GetTertiaryRevision() {
			String result = mClsCockpit.GetFromRole().GetRevision();
			return result;
		}

		public virtual String GetTertiaryStatus() {
			String result = mClsCockpit.GetFromRole().GetStatus();
			return result;
		}

		/// <summary>
		/// Writes the status that GetTertiaryStatus returns.
		/// </summary>
		public virtual void SetTertiaryStatus(string p_value) {
			try {
				mClsCockpit.GetFromRole().SetStatus(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual int GetTertiaryCount() {
			int result = mClsCockpit.GetFromRole().GetCount();
			return result;
		}

		/// <summary>
		/// Passes the count on without a range check.
		/// </summary>
		public virtual void SetTertiaryCount(int p_value) {
			try {
				mClsCockpit.GetFromRole().SetCount(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		public virtual String GetTertiaryNote() {
			String result = mClsCockpit.GetFromRole().GetNote();
			return result;
		}

		/// <summary>
		/// Reads the PIP code field that SetSessionHeader writes.
		/// </summary>
		public virtual String GetSessionHeader() {
			String result = mClsCockpit.GetPipCode();
			return result;
		}

		public virtual void SetSessionHeader(string p_value) {
			try {
				mClsCockpit.SetPipCode(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the action code field that SetSessionFooter writes.
		/// </summary>
		public virtual String GetSessionFooter() {
			String result = mClsCockpit.GetActionCode();
			return result;
		}

		public virtual void SetSessionFooter(string p_value) {
			try {
				mClsCockpit.SetActionCode(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the proprietary name field that SetSessionSignature writes.
		/// </summary>
		public virtual String GetSessionSignature() {
			String result = mClsCockpit.GetProprietaryName();
			return result;
		}

		public virtual void SetSessionSignature(string p_value) {
			try {
				mClsCockpit.SetProprietaryName(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Reads the payload text field that SetSessionChecksum writes.
		/// </summary>
		public virtual String GetSessionChecksum() {
			String result = mClsCockpit.GetPayloadText();
			return result;
		}

		public virtual void SetSessionChecksum(string p_value) {
			try {
				mClsCockpit.SetPayloadText(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Passes the key to the handler's GetConfigValue and returns its answer unchanged. An
		/// EdiException is rethrown as ClientException.
		/// </summary>
		public virtual String LookupSessionLocation( String p_value) {
			try {
				return mClsCockpit.GetConfigValue(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Only calls the handler's ValidateRequestVersion; nothing in this class changes. An
		/// EdiException is rethrown as ClientException.
		/// </summary>
		public virtual void ResetSessionStore() {
			try {
				mClsCockpit.ValidateRequestVersion();
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Only calls the handler's LoadEnvironment, with EdiException rethrown as ClientException.
		/// </summary>
		public virtual void ResetSessionCache() {
			try {
				mClsCockpit.LoadEnvironment();
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Only calls the handler's ApplyNormalizationAndValidate, with EdiException rethrown as
		/// ClientException.
		/// </summary>
		public virtual void ResetSessionState() {
			try {
				mClsCockpit.ApplyNormalizationAndValidate();
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Looks up a request header by name through the handler, unlike the index-based
		/// GetAttributeValue.
		/// </summary>
		public virtual String LookupSessionValue( String p_value) {
			try {
				return mClsCockpit.GetRequestHeader(p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Calls the handler's Reset. The handler reference and the config stay in place, so the
		/// client remains usable afterwards.
		/// </summary>
		public virtual void ResetSessionLog() {
			try {
				mClsCockpit.Reset();
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Only calls the handler's SendResponse, with EdiException rethrown as ClientException.
		/// </summary>
		public virtual void ResetSessionTokens() {
			try {
				mClsCockpit.SendResponse();
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// Passes the index and the stream, cast to NativeStream, to the handler's SetHeaderAt.
		/// Another stream type throws InvalidCastException, which is not wrapped.
		/// </summary>
		public virtual void SetSessionStreamAt( Int32 p_iCert, System.IO.Stream p_value) {
			try {
				mClsCockpit.SetHeaderAt(p_iCert, (NativeStream)p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

		/// <summary>
		/// The stream must be a NativeStream for the cast to succeed before ReadStreamToRequest
		/// runs. A failed cast escapes as InvalidCastException.
		/// </summary>
		public virtual void ImportSessionStream( System.IO.Stream p_value) {
			try {
				mClsCockpit.ReadStreamToRequest((NativeStream)p_value);
			} catch(EdiException pException) {
				throw new ClientException(pException);
			}
		}

        /// <summary>
        /// Forwards the level and text to the config's Log. When the client was built without a
        /// config, the message is dropped silently. There is no try block, so an exception from Log
        /// reaches the caller unchanged.
        /// </summary>
        public virtual void ForwardConfigValue( Int32 p_iLogLevel,  String p_strResult) {
            if(mClsEventProvider != null){
                mClsEventProvider.Log(p_iLogLevel,p_strResult);
            }
        }
	}
	
}
