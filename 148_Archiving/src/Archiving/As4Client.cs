/*
 * Wraps an As4Server instance behind a flat accessor API. Each public method forwards to one of
 * three places: a single server property, a field of one object the server holds, or an element of
 * one of the server's lists. The held objects are the from-party and to-party lists, three
 * key-material slots, the receipt data and the non-repudiation receipt. The constructor creates
 * the server with this client as its observer and sets defaults; Dispose releases it. Setters and
 * Add methods turn EdiException into ClientException, while most plain getters have no handler and
 * let server exceptions pass unchanged. Server callbacks come back through the Notify methods and
 * go on to an optional log sink.
 */
using System;

namespace Archiving {
   /// <summary>
   /// Both observer and owner of the server: it passes itself to the As4Server constructor and
   /// implements IDisposable so the server it created can be released.
   /// </summary>
   internal class As4Client : ServerObserver, System.IDisposable {
  /// <summary>
  /// No sink and no owner, so every Notify callback is dropped and the client itself becomes the
  /// owner passed to the server.
  /// </summary>
  public As4Client() : this(null) {
  }
  /// <summary>
  /// A sink but no owner; the three-argument constructor substitutes this client for the missing
  /// owner.
  /// </summary>
  public As4Client(ILogSink sink) : this(sink, null) {
  }
  /// <summary>
  /// The wrapped server that every accessor dereferences. It is assigned once in the constructor
  /// and set back to null by Dispose.
  /// </summary>
  private As4Server server = null;
  /// <summary>
  /// Optional receiver for server callbacks. When null, each Notify method returns without doing
  /// anything.
  /// </summary>
  private ILogSink logSink = null;
  /// <summary>
  /// Builds the server and sets its defaults in one try block. An EdiException from any step stops
  /// the remaining steps and is swallowed by the empty catch, so construction itself never fails
  /// with that exception type.
  /// </summary>
  public As4Client(ILogSink sink, object owner) {
   logSink = sink;
   try {
    // This client is always the observer. When owner is null it is also passed as owner, so the
    // server never receives a null owner argument.
    server = new As4Server(this, owner == null ? this : owner);
    // Empty strings give the text properties a known starting value. The agreement reference set
    // here is what GetSenderPartyId later reads back.
    server.SetAgreementRef("");
    server.SetAsyncReceiptInfoDir("");
    server.SetCollaborationConversationId("");
    // Data encryption starts as AES128GCM, and GetAgreementRef reads this value back. Profile 0
    // and exchange state 0 below read back as STANDARD through GetDeliveryModeName and as SYNC
    // through GetSyncModeName.
    server.SetDataEncryptionAlgorithm("AES128GCM");
    server.SetAttachmentDir("");
    server.SetLogFileTemplate("");
    server.SetMpc("");
    server.SetProfile(0);
    server.SetExchangeState(0);
    server.SetRefToMessageId("");
    server.SetRequestText2("");
    // Service name and action start from fixed default URIs. SetCertificateAliasName and
    // SetCertificateSubject replace them, and the service type below starts empty.
    server.SetServiceName("http://docs.oasis-open.org/ebxml-msg/as4/200902/service");
    server.SetAction("http://docs.oasis-open.org/ebxml-msg/as4/200902/action");
    server.SetServiceType("");
    // The signature algorithm starts as sha-256, and GetCertificateThumbprint reads it back.
    server.SetSignatureAlgorithm("sha-256");
   } catch (EdiException) {
   }
  }
  /// <summary>
  /// Can be called more than once: the null check and the reset to null make any later call do
  /// nothing.
  /// </summary>
  public void Dispose() {
   bool isNull = server == null;
   if (!isNull) {
    server.Dispose();
    server = null;
   }
  }
  /// <summary>
  /// Reads the server's agreement reference, which the constructor set to an empty string. Like
  /// most plain getters here it has no try block, so a server exception reaches the caller
  /// unwrapped.
  /// </summary>
  public virtual string GetSenderPartyId() {
   string value = server.GetAgreementRef();
   return value;
  }
  /// <summary>
  /// This is the setter pattern used throughout: pass one value to the server and wrap any
  /// EdiException in a ClientException. Callers then catch a single exception type, and the
  /// original is kept as the argument.
  /// </summary>
  public virtual void SetSenderPartyId(string value) {
   try {
    server.SetAgreementRef(value);
   } catch (EdiException ex) {
    // Only EdiException is translated; any other exception type leaves the method unchanged.
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Installs a new, empty NameValueList through SetFromParty. The receiver-party accessors below
  /// then read and change that object.
  /// </summary>
  public virtual void AddSenderPartyId() {
   try {
    server.SetFromParty(new NameValueList());
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Same as the empty form, but the list is built with the id and type as its two constructor
  /// arguments.
  /// </summary>
  public virtual void AddSenderPartyIdWithType(string id, string type) {
   try {
    server.SetFromParty(new NameValueList(id, type));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Three-argument form: id, type and role go into the new NameValueList in that order.
  /// </summary>
  public virtual void AddSenderPartyIdWithTypeAndRole(string id, string type, string role) {
   try {
    server.SetFromParty(new NameValueList(id, type, role));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual bool HasReceiverPartyId() {
   try {
    return server.GetFromParty() == null;
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Receiver-party accessors act on the object returned by GetFromParty: id is its first name,
  /// type its first value and role its namespace URI. They dereference that object directly, so the
  /// server must already hold a from-party object, which the Add methods above install.
  /// </summary>
  public virtual string GetReceiverPartyId() {
   string value = server.GetFromParty().GetFirstName();
   return value;
  }
  /// <summary>
  /// Changes the existing from-party object in place rather than installing a new one, so values
  /// set through the Add overloads stay unless this call overwrites them.
  /// </summary>
  public virtual void SetReceiverPartyId(string value) {
   try {
    server.GetFromParty().SetFirstName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Type is stored as the from-party object's first value; SetReceiverPartyType writes the same
  /// field.
  /// </summary>
  public virtual string GetReceiverPartyType() {
   string value = server.GetFromParty().GetFirstValue();
   return value;
  }
  public virtual void SetReceiverPartyType(string value) {
   try {
    server.GetFromParty().SetFirstValue(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Role is held in the from-party object's namespace URI, and the setter below writes that same
  /// field.
  /// </summary>
  public virtual string GetReceiverPartyRole() {
   string value = server.GetFromParty().GetNamespaceUri();
   return value;
  }
  public virtual void SetReceiverPartyRole(string value) {
   try {
    server.GetFromParty().SetNamespaceUri(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Installs a fresh, empty NameValueList as the server's to-party object. The payload service,
  /// action and type accessors below read and write its first name, first value and namespace URI.
  /// </summary>
  public virtual void AddReceiverPartyId() {
   try {
    server.SetToParty(new NameValueList());
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Two-argument form: the first argument becomes the list's first constructor value, the second
  /// its next one.
  /// </summary>
  public virtual void AddReceiverPartyIdWithType(string id, string type) {
   try {
    server.SetToParty(new NameValueList(id, type));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddReceiverPartyIdWithTypeAndRole(string id, string type, string role) {
   try {
    server.SetToParty(new NameValueList(id, type, role));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual bool HasPayloadService() {
   try {
    return server.GetToParty() == null;
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Reads the to-party object's first name. Like the other payload service, action and type
  /// accessors, it needs a to-party object to be present first.
  /// </summary>
  public virtual string GetPayloadService() {
   string value = server.GetToParty().GetFirstName();
   return value;
  }
  /// <summary>
  /// Writes into the existing to-party object in place. One of the Add overloads above must have
  /// installed that object first.
  /// </summary>
  public virtual void SetPayloadService(string value) {
   try {
    server.GetToParty().SetFirstName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Action maps to the to-party object's first value, and SetPayloadAction writes the same field.
  /// </summary>
  public virtual string GetPayloadAction() {
   string value = server.GetToParty().GetFirstValue();
   return value;
  }
  public virtual void SetPayloadAction(string value) {
   try {
    server.GetToParty().SetFirstValue(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Payload type is the to-party object's namespace URI, the same field the three-argument Add
  /// overload fills last.
  /// </summary>
  public virtual string GetPayloadType() {
   string value = server.GetToParty().GetNamespaceUri();
   return value;
  }
  public virtual void SetPayloadType(string value) {
   try {
    server.GetToParty().SetNamespaceUri(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// The conversation id lives in the server's async receipt info directory property, which the
  /// constructor set to an empty string.
  /// </summary>
  public virtual string GetConversationId() {
   string value = server.GetAsyncReceiptInfoDir();
   return value;
  }
  /// <summary>
  /// Writes the same server property that GetConversationId reads, so a value set here reads
  /// straight back.
  /// </summary>
  public virtual void SetConversationId(string value) {
   try {
    server.SetAsyncReceiptInfoDir(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Each payload-part Add overload builds a new KeyMaterial and installs it as the server's
  /// default signing certificate. Every later payload-part accessor reads or changes that object,
  /// so one of these overloads must run before them when no such object exists yet.
  /// </summary>
  public virtual void AddPayloadPart() {
   try {
    server.SetDefaultSigningCertificate(new KeyMaterial());
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Passes the string as the only KeyMaterial constructor argument; how it is read is up to
  /// KeyMaterial.
  /// </summary>
  public virtual void AddPayloadPartFromString(string value) {
   try {
    server.SetDefaultSigningCertificate(new KeyMaterial(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Cloning gives the new KeyMaterial its own copy of the bytes, so later changes to the caller's
  /// array cannot reach it. A null array passes through as null instead of being cloned.
  /// </summary>
  public virtual void AddPayloadPartFromBytes(byte[] value) {
   try {
    server.SetDefaultSigningCertificate(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Four-argument KeyMaterial form with store type, store, password and subject passed unchanged.
  /// The overloads below differ only in which of store and subject arrive as byte arrays.
  /// </summary>
  public virtual void AddPayloadPartWithProperties(int storeType, string store, string password, string subject) {
   try {
    server.SetDefaultSigningCertificate(new KeyMaterial(storeType, store, password, subject));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Adds a fifth string argument, passed through after the subject, to the matching KeyMaterial
  /// constructor.
  /// </summary>
  public virtual void AddPayloadPartWithPropertiesAndMime(int storeType, string store, string password, string subject, string extra) {
   try {
    server.SetDefaultSigningCertificate(new KeyMaterial(storeType, store, password, subject, extra));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The subject arrives as bytes and is cloned when non-null, so the stored copy is independent of
  /// the caller's array.
  /// </summary>
  public virtual void AddPayloadPartWithProperties(int storeType, string store, string password, byte[] subject) {
   try {
    server.SetDefaultSigningCertificate(new KeyMaterial(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Here the store is the byte-array argument, cloned when non-null; password and subject are
  /// passed unchanged.
  /// </summary>
  public virtual void AddPayloadPartWithProperties(int storeType, byte[] store, string password, string subject) {
   try {
    server.SetDefaultSigningCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddPayloadPartWithPropertiesAndMime(int storeType, byte[] store, string password, string subject, string extra) {
   try {
    server.SetDefaultSigningCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Both byte-array arguments are cloned separately, each only when non-null, before the
  /// KeyMaterial is built.
  /// </summary>
  public virtual void AddPayloadPartWithProperties(int storeType, byte[] store, string password, byte[] subject) {
   try {
    server.SetDefaultSigningCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual bool HasPayloadPart() {
   try {
    return server.GetDefaultSigningCertificate() == null;
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Payload-part getters read straight from the default signing certificate without a try block.
  /// If the server holds no such object the call fails with a null reference, and server exceptions
  /// reach the caller unwrapped.
  /// </summary>
  public virtual string GetPayloadPartText() {
   string value = server.GetDefaultSigningCertificate().GetText();
   return value;
  }
  /// <summary>
  /// Returns whatever array the KeyMaterial returns. No copy is made here, unlike the setters,
  /// which clone on the way in.
  /// </summary>
  public virtual byte[] GetPayloadPartBytes() {
   byte[] value = server.GetDefaultSigningCertificate().GetBytes();
   return value;
  }
  /// <summary>
  /// Replaces the certificate's bytes with a clone of the input, or with null when the input is
  /// null.
  /// </summary>
  public virtual void SetPayloadPartBytes(byte[] value) {
   try {
    server.GetDefaultSigningCertificate().SetBytes(value != null ? (byte[])value.Clone() : null);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Stores whatever ByteConverter.CopyRange returns for data, offset and length. This method makes
  /// no bounds check of its own.
  /// </summary>
  public virtual void SetPayloadPartBytesRange(byte[] data, int offset, int length) {
   try {
    server.GetDefaultSigningCertificate().SetBytes(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The text is converted with ByteConverter.GetBytes, not with the server charset that the
  /// TextCodec2 paths elsewhere in this class use.
  /// </summary>
  public virtual void SetPayloadPartText(string value) {
   try {
    server.GetDefaultSigningCertificate().SetBytes(ByteConverter.GetBytes(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Compression is read-only here; no setter in this group writes it.
  /// </summary>
  public virtual string GetPayloadPartCompression() {
   string value = server.GetDefaultSigningCertificate().GetCompression();
   return value;
  }
  /// <summary>
  /// The MIME type is readable and writable; SetPayloadPartMimeType writes the same certificate
  /// field.
  /// </summary>
  public virtual string GetPayloadPartMimeType() {
   string value = server.GetDefaultSigningCertificate().GetMimeType();
   return value;
  }
  public virtual void SetPayloadPartMimeType(string value) {
   try {
    server.GetDefaultSigningCertificate().SetMimeType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPayloadPartCharset() {
   string value = server.GetDefaultSigningCertificate().GetCharset();
   return value;
  }
  public virtual string GetPayloadPartFileName() {
   string value = server.GetDefaultSigningCertificate().GetFileName();
   return value;
  }
  public virtual string GetPayloadPartDescription() {
   string value = server.GetDefaultSigningCertificate().GetDescription();
   return value;
  }
  public virtual string GetPayloadPartSchema() {
   string value = server.GetDefaultSigningCertificate().GetSchema();
   return value;
  }
  public virtual string GetPayloadPartHref() {
   string value = server.GetDefaultSigningCertificate().GetHref();
   return value;
  }
  public virtual bool IsPayloadPartEncrypted() {
   bool value = server.GetDefaultSigningCertificate().IsEncrypted();
   return value;
  }
  public virtual string GetPayloadPartEncoding() {
   string value = server.GetDefaultSigningCertificate().GetEncoding();
   return value;
  }
  public virtual string GetPayloadPartContentId() {
   string value = server.GetDefaultSigningCertificate().GetContentId();
   return value;
  }
  public virtual string GetPayloadPartLocation() {
   string value = server.GetDefaultSigningCertificate().GetLocation();
   return value;
  }
  /// <summary>
  /// Writes the certificate's location property, not its content id. A value set here therefore
  /// reads back through GetPayloadPartLocation, while GetPayloadPartContentId keeps returning the
  /// certificate's content id.
  /// </summary>
  public virtual void SetPayloadPartContentId(string value) {
   try {
    server.GetDefaultSigningCertificate().SetLocation(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Size, hash and digest are read-only here; no setter in this class changes them directly.
  /// </summary>
  public virtual int GetPayloadPartSize() {
   int value = server.GetDefaultSigningCertificate().GetSize();
   return value;
  }
  public virtual string GetPayloadPartHash() {
   string value = server.GetDefaultSigningCertificate().GetHash();
   return value;
  }
  public virtual string GetPayloadPartDigest() {
   string value = server.GetDefaultSigningCertificate().GetDigest();
   return value;
  }
  /// <summary>
  /// Raw bytes are a separate property from the bytes handled by GetPayloadPartBytes. The raw
  /// setters below mirror the plain ones, with the same cloning and null handling.
  /// </summary>
  public virtual byte[] GetPayloadPartRawBytes() {
   byte[] value = server.GetDefaultSigningCertificate().GetRawBytes();
   return value;
  }
  /// <summary>
  /// Clones a non-null input before storing it, so the KeyMaterial owns its raw bytes.
  /// </summary>
  public virtual void SetPayloadPartRawBytes(byte[] value) {
   try {
    server.GetDefaultSigningCertificate().SetRawBytes(value != null ? (byte[])value.Clone() : null);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The range goes through ByteConverter.CopyRange just as in SetPayloadPartBytesRange, but the
  /// result lands in the raw-bytes property.
  /// </summary>
  public virtual void SetPayloadPartRawBytesRange(byte[] data, int offset, int length) {
   try {
    server.GetDefaultSigningCertificate().SetRawBytes(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Converts with ByteConverter.GetBytes and stores the result as raw bytes rather than as the
  /// certificate's plain bytes.
  /// </summary>
  public virtual void SetPayloadPartRawText(string value) {
   try {
    server.GetDefaultSigningCertificate().SetRawBytes(ByteConverter.GetBytes(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The transfer encoding can be read and written; the setter below targets the same field.
  /// </summary>
  public virtual string GetPayloadPartTransferEncoding() {
   string value = server.GetDefaultSigningCertificate().GetTransferEncoding();
   return value;
  }
  public virtual void SetPayloadPartTransferEncoding(string value) {
   try {
    server.GetDefaultSigningCertificate().SetTransferEncoding(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Returns the raw numeric code. GetPayloadPartStorageTypeName turns it into a name using a fixed
  /// table.
  /// </summary>
  public virtual int GetPayloadPartStorageType() {
   int value = server.GetDefaultSigningCertificate().GetStorageType();
   return value;
  }
  /// <summary>
  /// Maps the numeric storage type to a name. Codes 0 to 23 each have a name and 99 means AUTO; for
  /// example, 2 gives PFXFILE and 23 gives PKCS11. The value is read through the virtual
  /// GetPayloadPartStorageType, so a subclass override changes what gets named.
  /// </summary>
  public virtual string GetPayloadPartStorageTypeName() {
   int value;
   string name;
   try {
    // The read is inside the try, so an EdiException from it is also wrapped as ClientException,
    // just like an invalid code.
    value = this.GetPayloadPartStorageType();
    int current = value;
    switch (current) {
    case 0:
     name = "USER";
     break;
    case 1:
     name = "MACHINE";
     break;
    case 2:
     name = "PFXFILE";
     break;
    case 3:
     name = "PFXBLOB";
     break;
    case 4:
     name = "JKSFILE";
     break;
    case 5:
     name = "JKSBLOB";
     break;
    case 6:
     name = "PEMKEY_FILE";
     break;
    case 7:
     name = "PEMKEY_BLOB";
     break;
    case 8:
     name = "PUBLIC_KEY_FILE";
     break;
    case 9:
     name = "PUBLIC_KEY_BLOB";
     break;
    case 10:
     name = "SSHPUBLIC_KEY_BLOB";
     break;
    case 11:
     name = "P7BFILE";
     break;
    case 12:
     name = "P7BBLOB";
     break;
    case 13:
     name = "SSHPUBLIC_KEY_FILE";
     break;
    case 14:
     name = "PPKFILE";
     break;
    case 15:
     name = "PPKBLOB";
     break;
    case 16:
     name = "XMLFILE";
     break;
    case 17:
     name = "XMLBLOB";
     break;
    case 18:
     name = "JWKFILE";
     break;
    case 19:
     name = "JWKBLOB";
     break;
    case 20:
     name = "SECURITY_KEY";
     break;
    case 21:
     name = "BCFKSFILE";
     break;
    case 22:
     name = "BCFKSBLOB";
     break;
    case 23:
     name = "PKCS11";
     break;
    case 99:
     name = "AUTO";
     break;
    // Any code outside 0 to 23 and 99, for example 24, 98 or -1, lands here. The error message
    // includes the numeric value.
    default:
     throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
   return name;
  }
  /// <summary>
  /// Stores the code unchanged. No range check happens here, unlike the ByName form, which accepts
  /// only the tabled names.
  /// </summary>
  public virtual void SetPayloadPartStorageType(int value) {
   try {
    server.GetDefaultSigningCertificate().SetStorageType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Reverses the table above. The input is upper-cased before matching, so pfxfile, PfxFile and
  /// PFXFILE all select 2, and AUTO selects 99.
  /// </summary>
  public virtual void SetPayloadPartStorageTypeByName(string value) {
   try {
    // A null name is rejected first, because ToUpper on null would throw a NullReferenceException
    // instead of the EdiException that the enclosing catch wraps.
    bool hasValue = !(value == null);
    if (!hasValue) {
     throw new EdiException("The Enum string value can't be null.");
    }
    switch (value.ToUpper()) {
    case "USER":
     SetPayloadPartStorageType(0);
     break;
    case "MACHINE":
     SetPayloadPartStorageType(1);
     break;
    case "PFXFILE":
     SetPayloadPartStorageType(2);
     break;
    case "PFXBLOB":
     SetPayloadPartStorageType(3);
     break;
    case "JKSFILE":
     SetPayloadPartStorageType(4);
     break;
    case "JKSBLOB":
     SetPayloadPartStorageType(5);
     break;
    case "PEMKEY_FILE":
     SetPayloadPartStorageType(6);
     break;
    case "PEMKEY_BLOB":
     SetPayloadPartStorageType(7);
     break;
    case "PUBLIC_KEY_FILE":
     SetPayloadPartStorageType(8);
     break;
    case "PUBLIC_KEY_BLOB":
     SetPayloadPartStorageType(9);
     break;
    case "SSHPUBLIC_KEY_BLOB":
     SetPayloadPartStorageType(10);
     break;
    case "P7BFILE":
     SetPayloadPartStorageType(11);
     break;
    case "P7BBLOB":
     SetPayloadPartStorageType(12);
     break;
    case "SSHPUBLIC_KEY_FILE":
     SetPayloadPartStorageType(13);
     break;
    case "PPKFILE":
     SetPayloadPartStorageType(14);
     break;
    case "PPKBLOB":
     SetPayloadPartStorageType(15);
     break;
    case "XMLFILE":
     SetPayloadPartStorageType(16);
     break;
    case "XMLBLOB":
     SetPayloadPartStorageType(17);
     break;
    case "JWKFILE":
     SetPayloadPartStorageType(18);
     break;
    case "JWKBLOB":
     SetPayloadPartStorageType(19);
     break;
    case "SECURITY_KEY":
     SetPayloadPartStorageType(20);
     break;
    case "BCFKSFILE":
     SetPayloadPartStorageType(21);
     break;
    case "BCFKSBLOB":
     SetPayloadPartStorageType(22);
     break;
    case "PKCS11":
     SetPayloadPartStorageType(23);
     break;
    case "AUTO":
     SetPayloadPartStorageType(99);
     break;
    // Unrecognised names, such as PFX or an empty string, throw here. The message quotes the name
    // exactly as the caller passed it, not the upper-cased form.
    default:
     throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Key-related getters read single fields of the same default signing certificate. Among them
  /// only key name, key user and key type have setters in this group.
  /// </summary>
  public virtual string GetPayloadPartKeyName() {
   string value = server.GetDefaultSigningCertificate().GetKeyName();
   return value;
  }
  public virtual void SetPayloadPartKeyName(string value) {
   try {
    server.GetDefaultSigningCertificate().SetKeyName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPayloadPartKeyPath() {
   string value = server.GetDefaultSigningCertificate().GetKeyPath();
   return value;
  }
  public virtual string GetPayloadPartKeyStore() {
   string value = server.GetDefaultSigningCertificate().GetKeyStore();
   return value;
  }
  public virtual string GetPayloadPartKeyAlias() {
   string value = server.GetDefaultSigningCertificate().GetKeyAlias();
   return value;
  }
  /// <summary>
  /// Returns the certificate's key password as a plain string, and there is no setter for it here.
  /// </summary>
  public virtual string GetPayloadPartKeyPassword() {
   string value = server.GetDefaultSigningCertificate().GetKeyPassword();
   return value;
  }
  public virtual string GetPayloadPartKeyUser() {
   string value = server.GetDefaultSigningCertificate().GetKeyUser();
   return value;
  }
  public virtual void SetPayloadPartKeyUser(string value) {
   try {
    server.GetDefaultSigningCertificate().SetKeyUser(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Key type is a number passed through unchanged in both directions; no name mapping exists for
  /// it.
  /// </summary>
  public virtual int GetPayloadPartKeyType() {
   int value = server.GetDefaultSigningCertificate().GetKeyType();
   return value;
  }
  public virtual void SetPayloadPartKeyType(int value) {
   try {
    server.GetDefaultSigningCertificate().SetKeyType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPayloadPartKeyHint() {
   string value = server.GetDefaultSigningCertificate().GetKeyHint();
   return value;
  }

  /// <summary>
  /// The message id is stored in the server's collaboration conversation id, which the constructor
  /// set to an empty string.
  /// </summary>
  public virtual string GetMessageId() {
   string value = server.GetCollaborationConversationId();
   return value;
  }
  /// <summary>
  /// Writes the same server property that GetMessageId reads, so the two stay in step.
  /// </summary>
  public virtual void SetMessageId(string value) {
   try {
    server.SetCollaborationConversationId(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Property accessors index the server's payload-part list and cast each element to MimePayload.
  /// The index is passed through with no check here, and the content array is returned without
  /// copying.
  /// </summary>
  public virtual byte[] GetPropertyBytes(int index) {
   byte[] value = ((MimePayload)server.GetPayloadParts()[index]).GetContent();
   return value;
  }
  /// <summary>
  /// Decodes the part's content with TextCodec2 using the server's current charset, so the same
  /// bytes may give different text after the charset changes.
  /// </summary>
  public virtual string GetPropertyText(int index) {
   try {
    return TextCodec2.GetString(((MimePayload)server.GetPayloadParts()[index]).GetContent(), server.GetCharset());
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Clones a non-null input, so the payload part keeps its own copy of the content.
  /// </summary>
  public virtual void SetPropertyBytes(int index, byte[] value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetContent(value != null ? (byte[])value.Clone() : null);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The slice comes from ByteConverter.CopyRange and is stored as the part's content.
  /// </summary>
  public virtual void SetPropertyBytesRange(int index, byte[] data, int offset, int length) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetContent(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Converts with ByteConverter.GetBytes, not the server charset used when GetPropertyText
  /// decodes. Text written here may therefore not read back identically through GetPropertyText.
  /// </summary>
  public virtual void SetPropertyText(int index, string value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetContent(ByteConverter.GetBytes(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The property name is the part's content type, and SetPropertyName writes that same field.
  /// </summary>
  public virtual string GetPropertyName(int index) {
   string value = ((MimePayload)server.GetPayloadParts()[index]).GetContentType();
   return value;
  }
  public virtual void SetPropertyName(int index, string value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetContentType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPropertyValue(int index) {
   string value = ((MimePayload)server.GetPayloadParts()[index]).GetMimeType();
   return value;
  }
  /// <summary>
  /// Writes through SetMimeTypeWithParams, while GetPropertyValue reads GetMimeType, so what comes
  /// back is decided by MimePayload.
  /// </summary>
  public virtual void SetPropertyValue(int index, string value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetMimeTypeWithParams(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Returns the part's primary address cast to Stream.
  /// </summary>
  public virtual System.IO.Stream GetPropertyStream(int index) {
   System.IO.Stream value = (System.IO.Stream)((MimePayload)server.GetPayloadParts()[index]).GetPrimaryAddress();
   return value;
  }
  /// <summary>
  /// The incoming Stream is cast to NativeStream before it is stored as the part's primary address.
  /// </summary>
  public virtual void SetPropertyStream(int index, System.IO.Stream value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetPrimaryAddress((NativeStream)value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPropertyType(int index) {
   string value = ((MimePayload)server.GetPayloadParts()[index]).GetFileName();
   return value;
  }
  public virtual void SetPropertyType(int index, string value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetFileName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Same as GetPropertyStream, but for the part's secondary address, which SetPropertyStreamAlt
  /// writes after the same NativeStream cast.
  /// </summary>
  public virtual System.IO.Stream GetPropertyStreamAlt(int index) {
   System.IO.Stream value = (System.IO.Stream)((MimePayload)server.GetPayloadParts()[index]).GetSecondaryAddress();
   return value;
  }
  public virtual void SetPropertyStreamAlt(int index, System.IO.Stream value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetSecondaryAddress((NativeStream)value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Size is the part's part count, and SetPropertySize writes that same integer back.
  /// </summary>
  public virtual int GetPropertySize(int index) {
   int value = ((MimePayload)server.GetPayloadParts()[index]).GetPartCount();
   return value;
  }
  public virtual void SetPropertySize(int index, int value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetPartCount(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The remaining indexed accessors follow the same pattern: order maps to the part's current
  /// index, flag to its current name, and label to its current value.
  /// </summary>
  public virtual int GetPropertyOrder(int index) {
   int value = ((MimePayload)server.GetPayloadParts()[index]).GetCurrentIndex();
   return value;
  }
  public virtual void SetPropertyOrder(int index, int value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetCurrentIndex(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Flag reads the part's current name, and SetPropertyFlag writes that same name.
  /// </summary>
  public virtual string GetPropertyFlag(int index) {
   string value = ((MimePayload)server.GetPayloadParts()[index]).GetCurrentName();
   return value;
  }
  public virtual void SetPropertyFlag(int index, string value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetCurrentName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPropertyLabel(int index) {
   string value = ((MimePayload)server.GetPayloadParts()[index]).GetCurrentValue();
   return value;
  }
  public virtual void SetPropertyLabel(int index, string value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetCurrentValue(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Group maps to the part's content id, owner to its description, and scope to its transfer
  /// encoding, each with a matching setter.
  /// </summary>
  public virtual string GetPropertyGroup(int index) {
   string value = ((MimePayload)server.GetPayloadParts()[index]).GetContentId();
   return value;
  }
  public virtual void SetPropertyGroup(int index, string value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetContentId(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPropertyOwner(int index) {
   string value = ((MimePayload)server.GetPayloadParts()[index]).GetDescription();
   return value;
  }
  public virtual void SetPropertyOwner(int index, string value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetDescription(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The transfer encoding is read from the indexed payload part, not from any of the certificate
  /// objects that also have a transfer-encoding field.
  /// </summary>
  public virtual string GetPropertyScope(int index) {
   string value = ((MimePayload)server.GetPayloadParts()[index]).GetTransferEncoding();
   return value;
  }
  public virtual void SetPropertyScope(int index, string value) {
   try {
    ((MimePayload)server.GetPayloadParts()[index]).SetTransferEncoding(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Reads the server's data-encryption algorithm, which the constructor set to AES128GCM. The
  /// server's agreement reference is a different property, reached through GetSenderPartyId.
  /// </summary>
  public virtual string GetAgreementRef() {
   string value = server.GetDataEncryptionAlgorithm();
   return value;
  }
  /// <summary>
  /// Writes the data-encryption algorithm, replacing the AES128GCM default.
  /// </summary>
  public virtual void SetAgreementRef(string value) {
   try {
    server.SetDataEncryptionAlgorithm(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Receipt accessors index the server's error list and cast each element to DeliveryError. Text
  /// is its category, type its error code, ref its description, status its component, time its
  /// protocol, detail its reference, count its severity, and source its short description.
  /// </summary>
  public virtual string GetReceiptText(int index) {
   string value = ((DeliveryError)server.GetErrorList()[index]).GetCategory();
   return value;
  }
  public virtual void SetReceiptText(int index, string value) {
   try {
    ((DeliveryError)server.GetErrorList()[index]).SetCategory(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetReceiptType(int index) {
   string value = ((DeliveryError)server.GetErrorList()[index]).GetErrorCode();
   return value;
  }
  public virtual void SetReceiptType(int index, string value) {
   try {
    ((DeliveryError)server.GetErrorList()[index]).SetErrorCode(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetReceiptRef(int index) {
   string value = ((DeliveryError)server.GetErrorList()[index]).GetDescription();
   return value;
  }
  public virtual void SetReceiptRef(int index, string value) {
   try {
    ((DeliveryError)server.GetErrorList()[index]).SetDescription(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetReceiptStatus(int index) {
   string value = ((DeliveryError)server.GetErrorList()[index]).GetComponent();
   return value;
  }
  public virtual void SetReceiptStatus(int index, string value) {
   try {
    ((DeliveryError)server.GetErrorList()[index]).SetComponent(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetReceiptTime(int index) {
   string value = ((DeliveryError)server.GetErrorList()[index]).GetProtocol();
   return value;
  }
  public virtual void SetReceiptTime(int index, string value) {
   try {
    ((DeliveryError)server.GetErrorList()[index]).SetProtocol(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetReceiptDetail(int index) {
   string value = ((DeliveryError)server.GetErrorList()[index]).GetReference();
   return value;
  }
  public virtual void SetReceiptDetail(int index, string value) {
   try {
    ((DeliveryError)server.GetErrorList()[index]).SetReference(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Returns the numeric severity of the error at the index, not a number of receipts.
  /// </summary>
  public virtual int GetReceiptCount(int index) {
   int value = ((DeliveryError)server.GetErrorList()[index]).GetSeverity();
   return value;
  }
  /// <summary>
  /// Writes the severity of that one error entry; the size of the list does not change.
  /// </summary>
  public virtual void SetReceiptCount(int index, int value) {
   try {
    ((DeliveryError)server.GetErrorList()[index]).SetSeverity(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetReceiptSource(int index) {
   string value = ((DeliveryError)server.GetErrorList()[index]).GetShortDescription();
   return value;
  }
  public virtual void SetReceiptSource(int index, string value) {
   try {
    ((DeliveryError)server.GetErrorList()[index]).SetShortDescription(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// The schedule is stored in the server's attachment directory property, which the constructor
  /// set to an empty string.
  /// </summary>
  public virtual string GetSchedule() {
   string value = server.GetAttachmentDir();
   return value;
  }
  /// <summary>
  /// Writes the attachment directory that GetSchedule reads back.
  /// </summary>
  public virtual void SetSchedule(string value) {
   try {
    server.SetAttachmentDir(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual bool HasMpc() {
   try {
    return server.GetReceiptData() == null;
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// MPC name and value are the label and text of the object returned by GetReceiptData, so that
  /// object must already exist when these run.
  /// </summary>
  public virtual string GetMpcName() {
   string value = server.GetReceiptData().GetLabel();
   return value;
  }
  /// <summary>
  /// Changes the label on the existing receipt-data object in place.
  /// </summary>
  public virtual void SetMpcName(string value) {
   try {
    server.GetReceiptData().SetLabel(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The value is the receipt-data object's text, and SetMpcValue writes that same field.
  /// </summary>
  public virtual string GetMpcValue() {
   string value = server.GetReceiptData().GetText();
   return value;
  }
  public virtual void SetMpcValue(string value) {
   try {
    server.GetReceiptData().SetText(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Reads the server's log directory. SetServiceUri below writes the log file template, a separate
  /// server property.
  /// </summary>
  public virtual string GetServiceUri() {
   string value = server.GetLogDirectory();
   return value;
  }
  /// <summary>
  /// Writes the log file template, which the constructor set to an empty string.
  /// </summary>
  public virtual void SetServiceUri(string value) {
   try {
    server.SetLogFileTemplate(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Read-only here: returns the server's log file path, and nothing in this class sets it.
  /// </summary>
  public virtual string GetEndpoint() {
   string value = server.GetLogFilePath();
   return value;
  }

  /// <summary>
  /// The certificate alias is stored in the server's message id property, and the setter below
  /// writes the same property.
  /// </summary>
  public virtual string GetCertificateAlias() {
   string value = server.GetMessageId();
   return value;
  }
  public virtual void SetCertificateAlias(string value) {
   try {
    server.SetMessageId(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Attachment accessors index the server's message-properties list as NameValuePair. Name maps to
  /// its name, type to its prefix, and id to its value.
  /// </summary>
  public virtual string GetAttachmentName(int index) {
   string value = ((NameValuePair)server.GetMessageProperties()[index]).GetName();
   return value;
  }
  public virtual void SetAttachmentName(int index, string value) {
   try {
    ((NameValuePair)server.GetMessageProperties()[index]).SetName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetAttachmentType(int index) {
   string value = ((NameValuePair)server.GetMessageProperties()[index]).GetPrefix();
   return value;
  }
  public virtual void SetAttachmentType(int index, string value) {
   try {
    ((NameValuePair)server.GetMessageProperties()[index]).SetPrefix(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetAttachmentId(int index) {
   string value = ((NameValuePair)server.GetMessageProperties()[index]).GetValue();
   return value;
  }
  public virtual void SetAttachmentId(int index, string value) {
   try {
    ((NameValuePair)server.GetMessageProperties()[index]).SetValue(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// The partner name is the server's MPC property, which the constructor set to an empty string.
  /// </summary>
  public virtual string GetPartnerName() {
   string value = server.GetMpc();
   return value;
  }
  public virtual void SetPartnerName(string value) {
   try {
    server.SetMpc(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The from role is stored in the server's original SOAP message property, and the to role below
  /// in its original message id. Each has a matching setter.
  /// </summary>
  public virtual string GetFromRole() {
   string value = server.GetOriginalSoapMessage();
   return value;
  }
  public virtual void SetFromRole(string value) {
   try {
    server.SetOriginalSoapMessage(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Reads the original message id; SetToRole writes that same property.
  /// </summary>
  public virtual string GetToRole() {
   string value = server.GetOriginalMessageId();
   return value;
  }
  public virtual void SetToRole(string value) {
   try {
    server.SetOriginalMessageId(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The delivery mode is the server's profile number, which starts at 0 from the constructor.
  /// </summary>
  public virtual int GetDeliveryMode() {
   int value = server.GetProfile();
   return value;
  }
  /// <summary>
  /// Maps the profile number to a name: 0 is STANDARD, 1 ENTSOG, 2 EDELIVERY and 3 BDEW. The
  /// constructor's default of 0 therefore reads back as STANDARD, and any other number, for example
  /// 4, throws an EdiException that becomes a ClientException.
  /// </summary>
  public virtual string GetDeliveryModeName() {
   int value;
   string name;
   try {
    value = GetDeliveryMode();
    int current = value;
    switch (current) {
    case 0:
     name = "STANDARD";
     break;
    case 1:
     name = "ENTSOG";
     break;
    case 2:
     name = "EDELIVERY";
     break;
    case 3:
     name = "BDEW";
     break;
    // Reached by any profile number other than 0 to 3.
    default:
     throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
   return name;
  }
  /// <summary>
  /// Stores the number unchanged, with no range check. A value outside 0 to 3 is accepted here but
  /// makes GetDeliveryModeName throw later.
  /// </summary>
  public virtual void SetDeliveryMode(int value) {
   try {
    server.SetProfile(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Reverses the mapping above without regard to case, so bdew selects 3. A null or unknown name
  /// raises EdiException inside the try and leaves as a ClientException.
  /// </summary>
  public virtual void SetDeliveryModeByName(string value) {
   try {
    bool hasValue = !(value == null);
    if (!hasValue) {
     throw new EdiException("The Enum string value can't be null.");
    }
    // Matching uses the upper-cased form, but the error message below quotes the original input.
    string upper = value.ToUpper();
    switch (upper) {
    case "STANDARD":
     SetDeliveryMode(0);
     break;
    case "ENTSOG":
     SetDeliveryMode(1);
     break;
    case "EDELIVERY":
     SetDeliveryMode(2);
     break;
    case "BDEW":
     SetDeliveryMode(3);
     break;
    default:
     throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Installs an empty LabeledValue as the server's non-repudiation receipt. The service-entry
  /// accessors below read and write its label and text.
  /// </summary>
  public virtual void AddServiceEntry() {
   try {
    server.SetNonRepudiationReceipt(new LabeledValue());
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Builds the LabeledValue with the label first and the text second.
  /// </summary>
  public virtual void AddServiceEntryWithType(string label, string text) {
   try {
    server.SetNonRepudiationReceipt(new LabeledValue(label, text));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual bool HasServiceEntry() {
   try {
    return server.GetNonRepudiationReceipt() == null;
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The name and value accessors dereference the non-repudiation receipt directly, so an Add call
  /// must have installed one.
  /// </summary>
  public virtual string GetServiceEntryName() {
   string value = server.GetNonRepudiationReceipt().GetLabel();
   return value;
  }
  public virtual void SetServiceEntryName(string value) {
   try {
    server.GetNonRepudiationReceipt().SetLabel(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The value is the receipt object's text, and SetServiceEntryValue writes that same field.
  /// </summary>
  public virtual string GetServiceEntryValue() {
   string value = server.GetNonRepudiationReceipt().GetText();
   return value;
  }
  public virtual void SetServiceEntryValue(string value) {
   try {
    server.GetNonRepudiationReceipt().SetText(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The sync mode is the server's exchange state, which starts at 0 from the constructor.
  /// </summary>
  public virtual int GetSyncMode() {
   int value = server.GetExchangeState();
   return value;
  }
  /// <summary>
  /// 0 is SYNC, 1 ASYNC and 2 NONE, so the default 0 reads as SYNC. Any other number throws and is
  /// wrapped as ClientException.
  /// </summary>
  public virtual string GetSyncModeName() {
   int value;
   string name;
   try {
    value = GetSyncMode();
    int current = value;
    switch (current) {
    case 0:
     name = "SYNC";
     break;
    case 1:
     name = "ASYNC";
     break;
    case 2:
     name = "NONE";
     break;
    // Reached by any exchange state other than 0, 1 or 2.
    default:
     throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
   return name;
  }
  public virtual void SetSyncMode(int value) {
   try {
    server.SetExchangeState(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Upper-cases the input before matching, so async selects 1. A null name is rejected before
  /// ToUpper could fail on it.
  /// </summary>
  public virtual void SetSyncModeByName(string value) {
   try {
    bool hasValue = !(value == null);
    if (!hasValue) {
     throw new EdiException("The Enum string value can't be null.");
    }
    string upper = value.ToUpper();
    switch (upper) {
    case "SYNC":
     SetSyncMode(0);
     break;
    case "ASYNC":
     SetSyncMode(1);
     break;
    case "NONE":
     SetSyncMode(2);
     break;
    default:
     throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Part accessors index the server's encryption-certificate list and cast each element to
  /// KeyMaterial. The getters return the element's values directly, without copying.
  /// </summary>
  public virtual string GetPartPayloadText(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetText();
   return value;
  }
  /// <summary>
  /// Returns the element's byte array as stored; changes by the caller affect that element.
  /// </summary>
  public virtual byte[] GetPartPayloadBytes(int index) {
   byte[] value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetBytes();
   return value;
  }
  /// <summary>
  /// Decodes the element's bytes with TextCodec2 and the server's current charset, and wraps any
  /// EdiException as ClientException.
  /// </summary>
  public virtual string GetPartPayloadBase64(int index) {
   try {
    return TextCodec2.GetString(((KeyMaterial)server.GetEncryptionCerts()[index]).GetBytes(), server.GetCharset());
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Clones a non-null input before storing it, so the list element owns its bytes.
  /// </summary>
  public virtual void SetPartPayloadBytes(int index, byte[] value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetBytes(value != null ? (byte[])value.Clone() : null);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetPartPayloadBytesRange(int index, byte[] data, int offset, int length) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetBytes(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetPartPayloadText(int index, string value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetBytes(ByteConverter.GetBytes(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Field names here are shifted against KeyMaterial: mime type reads compression, charset reads
  /// mime type, description reads charset, href reads description, location reads href, and
  /// compression reads location.
  /// </summary>
  public virtual string GetPartMimeType(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetCompression();
   return value;
  }
  public virtual string GetPartCharset(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetMimeType();
   return value;
  }
  public virtual void SetPartCharset(int index, string value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetMimeType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPartDescription(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetCharset();
   return value;
  }
  public virtual string GetPartFileName(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetFileName();
   return value;
  }
  public virtual string GetPartHref(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetDescription();
   return value;
  }
  public virtual string GetPartSchema(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetSchema();
   return value;
  }
  public virtual string GetPartLocation(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetHref();
   return value;
  }
  public virtual bool IsPartEncrypted(int index) {
   bool value = ((KeyMaterial)server.GetEncryptionCerts()[index]).IsEncrypted();
   return value;
  }
  public virtual string GetPartEncoding(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetEncoding();
   return value;
  }
  public virtual string GetPartContentId(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetContentId();
   return value;
  }
  /// <summary>
  /// Reads the element's location, and SetPartCompression below writes that same location field.
  /// </summary>
  public virtual string GetPartCompression(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetLocation();
   return value;
  }
  /// <summary>
  /// Writes the element's location, matching what GetPartCompression reads.
  /// </summary>
  public virtual void SetPartCompression(int index, string value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetLocation(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual int GetPartSize(int index) {
   int value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetSize();
   return value;
  }
  public virtual string GetPartHash(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetHash();
   return value;
  }
  public virtual string GetPartDigest(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetDigest();
   return value;
  }
  public virtual byte[] GetPartRawBytes(int index) {
   byte[] value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetRawBytes();
   return value;
  }
  /// <summary>
  /// Same decoding as GetPartPayloadBase64, but applied to the element's raw bytes.
  /// </summary>
  public virtual string GetPartRawBase64(int index) {
   try {
    return TextCodec2.GetString(((KeyMaterial)server.GetEncryptionCerts()[index]).GetRawBytes(), server.GetCharset());
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetPartRawBytes(int index, byte[] value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetRawBytes(value != null ? (byte[])value.Clone() : null);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetPartRawBytesRange(int index, byte[] data, int offset, int length) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetRawBytes(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetPartRawText(int index, string value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetRawBytes(ByteConverter.GetBytes(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPartTransferEncoding(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetTransferEncoding();
   return value;
  }
  public virtual void SetPartTransferEncoding(int index, string value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetTransferEncoding(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The storage type is a raw number here; unlike the single-certificate groups, this group has no
  /// name mapping for it.
  /// </summary>
  public virtual int GetPartStorageType(int index) {
   int value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetStorageType();
   return value;
  }
  public virtual void SetPartStorageType(int index, int value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetStorageType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Key fields of the indexed element map directly to KeyMaterial's key getters. Name, user and
  /// type can also be set.
  /// </summary>
  public virtual string GetPartKeyName(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetKeyName();
   return value;
  }
  public virtual void SetPartKeyName(int index, string value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetKeyName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPartKeyPath(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetKeyPath();
   return value;
  }
  public virtual string GetPartKeyStore(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetKeyStore();
   return value;
  }
  public virtual string GetPartKeyAlias(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetKeyAlias();
   return value;
  }
  public virtual string GetPartKeyPassword(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetKeyPassword();
   return value;
  }
  public virtual string GetPartKeyUser(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetKeyUser();
   return value;
  }
  public virtual void SetPartKeyUser(int index, string value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetKeyUser(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual int GetPartKeyType(int index) {
   int value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetKeyType();
   return value;
  }
  public virtual void SetPartKeyType(int index, int value) {
   try {
    ((KeyMaterial)server.GetEncryptionCerts()[index]).SetKeyType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetPartKeyHint(int index) {
   string value = ((KeyMaterial)server.GetEncryptionCerts()[index]).GetKeyHint();
   return value;
  }

  /// <summary>
  /// The sender name is stored in the server's ref-to-message id, which the constructor set to an
  /// empty string.
  /// </summary>
  public virtual string GetSenderName() {
   string value = server.GetRefToMessageId();
   return value;
  }
  public virtual void SetSenderName(string value) {
   try {
    server.SetRefToMessageId(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Returns the server's request bytes as they are held, without copying.
  /// </summary>
  public virtual byte[] GetSenderBytes() {
   byte[] value = server.GetRequestBytes();
   return value;
  }

  /// <summary>
  /// The caller's array is handed to the server without the Clone used by the certificate setters.
  /// </summary>
  public virtual void SetSenderBytes(byte[] value) {
   try {
    server.SetRequestBytes(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Stores the range that ByteConverter.CopyRange builds as the server's request bytes.
  /// </summary>
  public virtual void SetSenderBytesRange(byte[] data, int offset, int length) {
   try {
    server.SetRequestBytes(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Encodes the string with TextCodec2 and the server's charset, unlike the ByteConverter.GetBytes
  /// path used by the text setters elsewhere.
  /// </summary>
  public virtual void SetSenderBase64(string value) {
   try {
    server.SetRequestBytes(TextCodec2.GetBytes(value, server.GetCharset()));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Certificate name and value index the server's context-state list as AttachmentItem and map to
  /// its name and value.
  /// </summary>
  public virtual string GetCertificateName(int index) {
   string value = ((AttachmentItem)server.GetContextState()[index]).GetName();
   return value;
  }
  public virtual void SetCertificateName(int index, string value) {
   try {
    ((AttachmentItem)server.GetContextState()[index]).SetName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetCertificateValue(int index) {
   string value = ((AttachmentItem)server.GetContextState()[index]).GetValue();
   return value;
  }
  public virtual void SetCertificateValue(int index, string value) {
   try {
    ((AttachmentItem)server.GetContextState()[index]).SetValue(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Reads the server's response text, while SetCertificateStore writes request text 2, which is a
  /// separate property.
  /// </summary>
  public virtual string GetCertificateStore() {
   string value = server.GetResponseText();
   return value;
  }
  /// <summary>
  /// Writes request text 2, which the constructor set to an empty string.
  /// </summary>
  public virtual void SetCertificateStore(string value) {
   try {
    server.SetRequestText2(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The alias name is the server's service name, which starts as the default service URI set in
  /// the constructor.
  /// </summary>
  public virtual string GetCertificateAliasName() {
   string value = server.GetServiceName();
   return value;
  }
  public virtual void SetCertificateAliasName(string value) {
   try {
    server.SetServiceName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The subject is the server's action, which starts as the default action URI.
  /// </summary>
  public virtual string GetCertificateSubject() {
   string value = server.GetAction();
   return value;
  }
  public virtual void SetCertificateSubject(string value) {
   try {
    server.SetAction(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The issuer is the server's service type, which starts empty.
  /// </summary>
  public virtual string GetCertificateIssuer() {
   string value = server.GetServiceType();
   return value;
  }
  public virtual void SetCertificateIssuer(string value) {
   try {
    server.SetServiceType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The thumbprint is the server's signature algorithm, which starts as sha-256.
  /// </summary>
  public virtual string GetCertificateThumbprint() {
   string value = server.GetSignatureAlgorithm();
   return value;
  }
  public virtual void SetCertificateThumbprint(string value) {
   try {
    server.SetSignatureAlgorithm(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// This group mirrors the payload-part Add overloads, but installs the new KeyMaterial through
  /// SetEncryptionCertificate. All certificate-entry accessors below act on that object.
  /// </summary>
  public virtual void AddCertificateEntry() {
   try {
    server.SetEncryptionCertificate(new KeyMaterial());
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryFromString(string value) {
   try {
    server.SetEncryptionCertificate(new KeyMaterial(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Clones a non-null input before building the KeyMaterial; null passes through unchanged.
  /// </summary>
  public virtual void AddCertificateEntryFromBytes(byte[] value) {
   try {
    server.SetEncryptionCertificate(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Same argument layout as AddPayloadPartWithProperties, but the result goes to the
  /// encryption-certificate slot.
  /// </summary>
  public virtual void AddCertificateEntryWithProperties(int storeType, string store, string password, string subject) {
   try {
    server.SetEncryptionCertificate(new KeyMaterial(storeType, store, password, subject));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryWithPropertiesAndMime(int storeType, string store, string password, string subject, string extra) {
   try {
    server.SetEncryptionCertificate(new KeyMaterial(storeType, store, password, subject, extra));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryWithProperties(int storeType, string store, string password, byte[] subject) {
   try {
    server.SetEncryptionCertificate(new KeyMaterial(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The store arrives as bytes and is cloned when non-null, while password and subject pass
  /// through unchanged.
  /// </summary>
  public virtual void AddCertificateEntryWithProperties(int storeType, byte[] store, string password, string subject) {
   try {
    server.SetEncryptionCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryWithPropertiesAndMime(int storeType, byte[] store, string password, string subject, string extra) {
   try {
    server.SetEncryptionCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryWithProperties(int storeType, byte[] store, string password, byte[] subject) {
   try {
    server.SetEncryptionCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual bool HasCertificateEntry() {
   try {
    return server.GetEncryptionCertificate() == null;
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The getters here dereference the encryption certificate directly and have no try block, so it
  /// must be present and server exceptions reach the caller unwrapped.
  /// </summary>
  public virtual string GetCertificateEntryText() {
   string value = server.GetEncryptionCertificate().GetText();
   return value;
  }
  public virtual byte[] GetCertificateEntryBytes() {
   byte[] value = server.GetEncryptionCertificate().GetBytes();
   return value;
  }
  /// <summary>
  /// Clones a non-null input, so the certificate keeps its own copy of the bytes.
  /// </summary>
  public virtual void SetCertificateEntryBytes(byte[] value) {
   try {
    server.GetEncryptionCertificate().SetBytes(value != null ? (byte[])value.Clone() : null);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetCertificateEntryBytesRange(byte[] data, int offset, int length) {
   try {
    server.GetEncryptionCertificate().SetBytes(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Converts with ByteConverter.GetBytes rather than the server charset.
  /// </summary>
  public virtual void SetCertificateEntryText(string value) {
   try {
    server.GetEncryptionCertificate().SetBytes(ByteConverter.GetBytes(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Type reads the certificate's compression, and format reads its MIME type, which
  /// SetCertificateEntryFormat writes.
  /// </summary>
  public virtual string GetCertificateEntryType() {
   string value = server.GetEncryptionCertificate().GetCompression();
   return value;
  }
  public virtual string GetCertificateEntryFormat() {
   string value = server.GetEncryptionCertificate().GetMimeType();
   return value;
  }
  public virtual void SetCertificateEntryFormat(string value) {
   try {
    server.GetEncryptionCertificate().SetMimeType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The names are shifted against KeyMaterial: key name reads charset, key path file name, key
  /// store description, key alias schema and key password href. The Alt-suffixed getters further
  /// down read the real key fields.
  /// </summary>
  public virtual string GetCertificateEntryKeyName() {
   string value = server.GetEncryptionCertificate().GetCharset();
   return value;
  }
  public virtual string GetCertificateEntryKeyPath() {
   string value = server.GetEncryptionCertificate().GetFileName();
   return value;
  }
  public virtual string GetCertificateEntryKeyStore() {
   string value = server.GetEncryptionCertificate().GetDescription();
   return value;
  }
  public virtual string GetCertificateEntryKeyAlias() {
   string value = server.GetEncryptionCertificate().GetSchema();
   return value;
  }
  public virtual string GetCertificateEntryKeyPassword() {
   string value = server.GetEncryptionCertificate().GetHref();
   return value;
  }
  public virtual bool IsCertificateEntryEncrypted() {
   bool value = server.GetEncryptionCertificate().IsEncrypted();
   return value;
  }
  public virtual string GetCertificateEntryEncoding() {
   string value = server.GetEncryptionCertificate().GetEncoding();
   return value;
  }
  public virtual string GetCertificateEntryContentId() {
   string value = server.GetEncryptionCertificate().GetContentId();
   return value;
  }
  /// <summary>
  /// Location has both a getter and a setter, and both act on the same certificate field.
  /// </summary>
  public virtual string GetCertificateEntryLocation() {
   string value = server.GetEncryptionCertificate().GetLocation();
   return value;
  }
  /// <summary>
  /// Writes the certificate's location, which GetCertificateEntryLocation reads back.
  /// </summary>
  public virtual void SetCertificateEntryLocation(string value) {
   try {
    server.GetEncryptionCertificate().SetLocation(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual int GetCertificateEntrySize() {
   int value = server.GetEncryptionCertificate().GetSize();
   return value;
  }
  public virtual string GetCertificateEntryHash() {
   string value = server.GetEncryptionCertificate().GetHash();
   return value;
  }
  public virtual string GetCertificateEntryDigest() {
   string value = server.GetEncryptionCertificate().GetDigest();
   return value;
  }
  public virtual byte[] GetCertificateEntryRawBytes() {
   byte[] value = server.GetEncryptionCertificate().GetRawBytes();
   return value;
  }
  public virtual void SetCertificateEntryRawBytes(byte[] value) {
   try {
    server.GetEncryptionCertificate().SetRawBytes(value != null ? (byte[])value.Clone() : null);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetCertificateEntryRawBytesRange(byte[] data, int offset, int length) {
   try {
    server.GetEncryptionCertificate().SetRawBytes(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetCertificateEntryRawText(string value) {
   try {
    server.GetEncryptionCertificate().SetRawBytes(ByteConverter.GetBytes(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetCertificateEntryTransferEncoding() {
   string value = server.GetEncryptionCertificate().GetTransferEncoding();
   return value;
  }
  public virtual void SetCertificateEntryTransferEncoding(string value) {
   try {
    server.GetEncryptionCertificate().SetTransferEncoding(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Returns the numeric storage code used by the name table below.
  /// </summary>
  public virtual int GetCertificateEntryStorageType() {
   int value = server.GetEncryptionCertificate().GetStorageType();
   return value;
  }
  /// <summary>
  /// Same table as GetPayloadPartStorageTypeName: 0 to 23 by name and 99 as AUTO, read through
  /// GetCertificateEntryStorageType. Any other code, for example 50, throws and is wrapped as
  /// ClientException.
  /// </summary>
  public virtual string GetCertificateEntryStorageTypeName() {
   int value;
   string name;
   try {
    value = GetCertificateEntryStorageType();
    int current = value;
    switch (current) {
    case 0:
     name = "USER";
     break;
    case 1:
     name = "MACHINE";
     break;
    case 2:
     name = "PFXFILE";
     break;
    case 3:
     name = "PFXBLOB";
     break;
    case 4:
     name = "JKSFILE";
     break;
    case 5:
     name = "JKSBLOB";
     break;
    case 6:
     name = "PEMKEY_FILE";
     break;
    case 7:
     name = "PEMKEY_BLOB";
     break;
    case 8:
     name = "PUBLIC_KEY_FILE";
     break;
    case 9:
     name = "PUBLIC_KEY_BLOB";
     break;
    case 10:
     name = "SSHPUBLIC_KEY_BLOB";
     break;
    case 11:
     name = "P7BFILE";
     break;
    case 12:
     name = "P7BBLOB";
     break;
    case 13:
     name = "SSHPUBLIC_KEY_FILE";
     break;
    case 14:
     name = "PPKFILE";
     break;
    case 15:
     name = "PPKBLOB";
     break;
    case 16:
     name = "XMLFILE";
     break;
    case 17:
     name = "XMLBLOB";
     break;
    case 18:
     name = "JWKFILE";
     break;
    case 19:
     name = "JWKBLOB";
     break;
    case 20:
     name = "SECURITY_KEY";
     break;
    case 21:
     name = "BCFKSFILE";
     break;
    case 22:
     name = "BCFKSBLOB";
     break;
    case 23:
     name = "PKCS11";
     break;
    case 99:
     name = "AUTO";
     break;
    default:
     throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
   return name;
  }
  public virtual void SetCertificateEntryStorageType(int value) {
   try {
    server.GetEncryptionCertificate().SetStorageType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Case-insensitive reverse of the table, so jwkblob selects 19. Null and unknown names leave as
  /// ClientException.
  /// </summary>
  public virtual void SetCertificateEntryStorageTypeByName(string value) {
   try {
    bool hasValue = !(value == null);
    if (!hasValue) {
     throw new EdiException("The Enum string value can't be null.");
    }
    switch (value.ToUpper()) {
    case "USER":
     SetCertificateEntryStorageType(0);
     break;
    case "MACHINE":
     SetCertificateEntryStorageType(1);
     break;
    case "PFXFILE":
     SetCertificateEntryStorageType(2);
     break;
    case "PFXBLOB":
     SetCertificateEntryStorageType(3);
     break;
    case "JKSFILE":
     SetCertificateEntryStorageType(4);
     break;
    case "JKSBLOB":
     SetCertificateEntryStorageType(5);
     break;
    case "PEMKEY_FILE":
     SetCertificateEntryStorageType(6);
     break;
    case "PEMKEY_BLOB":
     SetCertificateEntryStorageType(7);
     break;
    case "PUBLIC_KEY_FILE":
     SetCertificateEntryStorageType(8);
     break;
    case "PUBLIC_KEY_BLOB":
     SetCertificateEntryStorageType(9);
     break;
    case "SSHPUBLIC_KEY_BLOB":
     SetCertificateEntryStorageType(10);
     break;
    case "P7BFILE":
     SetCertificateEntryStorageType(11);
     break;
    case "P7BBLOB":
     SetCertificateEntryStorageType(12);
     break;
    case "SSHPUBLIC_KEY_FILE":
     SetCertificateEntryStorageType(13);
     break;
    case "PPKFILE":
     SetCertificateEntryStorageType(14);
     break;
    case "PPKBLOB":
     SetCertificateEntryStorageType(15);
     break;
    case "XMLFILE":
     SetCertificateEntryStorageType(16);
     break;
    case "XMLBLOB":
     SetCertificateEntryStorageType(17);
     break;
    case "JWKFILE":
     SetCertificateEntryStorageType(18);
     break;
    case "JWKBLOB":
     SetCertificateEntryStorageType(19);
     break;
    case "SECURITY_KEY":
     SetCertificateEntryStorageType(20);
     break;
    case "BCFKSFILE":
     SetCertificateEntryStorageType(21);
     break;
    case "BCFKSBLOB":
     SetCertificateEntryStorageType(22);
     break;
    case "PKCS11":
     SetCertificateEntryStorageType(23);
     break;
    case "AUTO":
     SetCertificateEntryStorageType(99);
     break;
    default:
     throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Reads the certificate's key name proper, not the charset that GetCertificateEntryKeyName
  /// returns.
  /// </summary>
  public virtual string GetCertificateEntryKeyNameAlt() {
   string value = server.GetEncryptionCertificate().GetKeyName();
   return value;
  }
  /// <summary>
  /// Writes the key name that GetCertificateEntryKeyNameAlt reads back.
  /// </summary>
  public virtual void SetCertificateEntryKeyName(string value) {
   try {
    server.GetEncryptionCertificate().SetKeyName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetCertificateEntryKeyPathAlt() {
   string value = server.GetEncryptionCertificate().GetKeyPath();
   return value;
  }
  public virtual string GetCertificateEntryKeyStoreAlt() {
   string value = server.GetEncryptionCertificate().GetKeyStore();
   return value;
  }
  public virtual string GetCertificateEntryKeyAliasAlt() {
   string value = server.GetEncryptionCertificate().GetKeyAlias();
   return value;
  }
  public virtual string GetCertificateEntryKeyPasswordAlt() {
   string value = server.GetEncryptionCertificate().GetKeyPassword();
   return value;
  }
  public virtual string GetCertificateEntryKeyUser() {
   string value = server.GetEncryptionCertificate().GetKeyUser();
   return value;
  }
  public virtual void SetCertificateEntryKeyUser(string value) {
   try {
    server.GetEncryptionCertificate().SetKeyUser(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual int GetCertificateEntryKeyType() {
   int value = server.GetEncryptionCertificate().GetKeyType();
   return value;
  }
  public virtual void SetCertificateEntryKeyType(int value) {
   try {
    server.GetEncryptionCertificate().SetKeyType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetCertificateEntryKeyHint() {
   string value = server.GetEncryptionCertificate().GetKeyHint();
   return value;
  }
  /// <summary>
  /// Installs a new, empty KeyMaterial as the server's signing certificate, which is a separate
  /// slot from the default signing certificate used by the payload-part group.
  /// </summary>
  public virtual void AddCertificateEntryDefault() {
   try {
    server.SetSigningCertificate(new KeyMaterial());
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryNamed(string value) {
   try {
    server.SetSigningCertificate(new KeyMaterial(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Clones a non-null input so the signing certificate owns its bytes.
  /// </summary>
  public virtual void AddCertificateEntryNamedBytes(byte[] value) {
   try {
    server.SetSigningCertificate(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Same four-argument KeyMaterial form as the other groups, stored through SetSigningCertificate.
  /// </summary>
  public virtual void AddCertificateEntryProperties(int storeType, string store, string password, string subject) {
   try {
    server.SetSigningCertificate(new KeyMaterial(storeType, store, password, subject));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryPropertiesMime(int storeType, string store, string password, string subject, string extra) {
   try {
    server.SetSigningCertificate(new KeyMaterial(storeType, store, password, subject, extra));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryPropertiesBytes(int storeType, string store, string password, byte[] subject) {
   try {
    server.SetSigningCertificate(new KeyMaterial(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryBytesProperties(int storeType, byte[] store, string password, string subject) {
   try {
    server.SetSigningCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryBytesPropertiesMime(int storeType, byte[] store, string password, string subject, string extra) {
   try {
    server.SetSigningCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void AddCertificateEntryBytesPair(int storeType, byte[] store, string password, byte[] subject) {
   try {
    server.SetSigningCertificate(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual bool HasCertificateEntryAlt() {
   try {
    return server.GetSigningCertificate() == null;
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The getters in this group dereference the signing certificate directly, so one of the Add
  /// methods above must have installed it.
  /// </summary>
  public virtual string GetCertificateEntryAltText() {
   string value = server.GetSigningCertificate().GetText();
   return value;
  }
  public virtual byte[] GetCertificateEntryAltBytes() {
   byte[] value = server.GetSigningCertificate().GetBytes();
   return value;
  }
  /// <summary>
  /// Clones a non-null input before storing it on the signing certificate.
  /// </summary>
  public virtual void SetCertificateEntryAltBytes(byte[] value) {
   try {
    server.GetSigningCertificate().SetBytes(value != null ? (byte[])value.Clone() : null);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetCertificateEntryAltBytesRange(byte[] data, int offset, int length) {
   try {
    server.GetSigningCertificate().SetBytes(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetCertificateEntryAltText(string value) {
   try {
    server.GetSigningCertificate().SetBytes(ByteConverter.GetBytes(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetCertificateEntryAltType() {
   string value = server.GetSigningCertificate().GetCompression();
   return value;
  }
  public virtual string GetCertificateEntryAltFormat() {
   string value = server.GetSigningCertificate().GetMimeType();
   return value;
  }
  public virtual void SetCertificateEntryAltFormat(string value) {
   try {
    server.GetSigningCertificate().SetMimeType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The same shifted mapping as the encryption-certificate group applies here: key name reads
  /// charset, key path file name, key store description, key alias schema and key password href.
  /// </summary>
  public virtual string GetCertificateEntryAltKeyName() {
   string value = server.GetSigningCertificate().GetCharset();
   return value;
  }
  public virtual string GetCertificateEntryAltKeyPath() {
   string value = server.GetSigningCertificate().GetFileName();
   return value;
  }
  public virtual string GetCertificateEntryAltKeyStore() {
   string value = server.GetSigningCertificate().GetDescription();
   return value;
  }
  public virtual string GetCertificateEntryAltKeyAlias() {
   string value = server.GetSigningCertificate().GetSchema();
   return value;
  }
  public virtual string GetCertificateEntryAltKeyPassword() {
   string value = server.GetSigningCertificate().GetHref();
   return value;
  }
  public virtual bool IsCertificateEntryAltEncrypted() {
   bool value = server.GetSigningCertificate().IsEncrypted();
   return value;
  }
  public virtual string GetCertificateEntryAltEncoding() {
   string value = server.GetSigningCertificate().GetEncoding();
   return value;
  }
  public virtual string GetCertificateEntryAltContentId() {
   string value = server.GetSigningCertificate().GetContentId();
   return value;
  }
  /// <summary>
  /// The signing certificate's location, which the setter below writes.
  /// </summary>
  public virtual string GetCertificateEntryAltLocation() {
   string value = server.GetSigningCertificate().GetLocation();
   return value;
  }
  /// <summary>
  /// Writes the location that GetCertificateEntryAltLocation reads back.
  /// </summary>
  public virtual void SetCertificateEntryAltLocation(string value) {
   try {
    server.GetSigningCertificate().SetLocation(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual int GetCertificateEntryAltSize() {
   int value = server.GetSigningCertificate().GetSize();
   return value;
  }
  public virtual string GetCertificateEntryAltHash() {
   string value = server.GetSigningCertificate().GetHash();
   return value;
  }
  public virtual string GetCertificateEntryAltDigest() {
   string value = server.GetSigningCertificate().GetDigest();
   return value;
  }
  public virtual byte[] GetCertificateEntryAltRawBytes() {
   byte[] value = server.GetSigningCertificate().GetRawBytes();
   return value;
  }
  public virtual void SetCertificateEntryAltRawBytes(byte[] value) {
   try {
    server.GetSigningCertificate().SetRawBytes(value != null ? (byte[])value.Clone() : null);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetCertificateEntryAltRawBytesRange(byte[] data, int offset, int length) {
   try {
    server.GetSigningCertificate().SetRawBytes(ByteConverter.CopyRange(data, offset, length));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual void SetCertificateEntryAltRawText(string value) {
   try {
    server.GetSigningCertificate().SetRawBytes(ByteConverter.GetBytes(value));
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetCertificateEntryAltTransferEncoding() {
   string value = server.GetSigningCertificate().GetTransferEncoding();
   return value;
  }
  public virtual void SetCertificateEntryAltTransferEncoding(string value) {
   try {
    server.GetSigningCertificate().SetTransferEncoding(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual int GetCertificateEntryAltStorageType() {
   int value = server.GetSigningCertificate().GetStorageType();
   return value;
  }
  /// <summary>
  /// Same storage-type table applied to the signing certificate: 0 to 23 by name and 99 as AUTO,
  /// with any other code thrown as ClientException.
  /// </summary>
  public virtual string GetCertificateEntryAltStorageTypeName() {
   int value;
   string name;
   try {
    value = this.GetCertificateEntryAltStorageType();
    int current = value;
    switch (current) {
    case 0:
     name = "USER";
     break;
    case 1:
     name = "MACHINE";
     break;
    case 2:
     name = "PFXFILE";
     break;
    case 3:
     name = "PFXBLOB";
     break;
    case 4:
     name = "JKSFILE";
     break;
    case 5:
     name = "JKSBLOB";
     break;
    case 6:
     name = "PEMKEY_FILE";
     break;
    case 7:
     name = "PEMKEY_BLOB";
     break;
    case 8:
     name = "PUBLIC_KEY_FILE";
     break;
    case 9:
     name = "PUBLIC_KEY_BLOB";
     break;
    case 10:
     name = "SSHPUBLIC_KEY_BLOB";
     break;
    case 11:
     name = "P7BFILE";
     break;
    case 12:
     name = "P7BBLOB";
     break;
    case 13:
     name = "SSHPUBLIC_KEY_FILE";
     break;
    case 14:
     name = "PPKFILE";
     break;
    case 15:
     name = "PPKBLOB";
     break;
    case 16:
     name = "XMLFILE";
     break;
    case 17:
     name = "XMLBLOB";
     break;
    case 18:
     name = "JWKFILE";
     break;
    case 19:
     name = "JWKBLOB";
     break;
    case 20:
     name = "SECURITY_KEY";
     break;
    case 21:
     name = "BCFKSFILE";
     break;
    case 22:
     name = "BCFKSBLOB";
     break;
    case 23:
     name = "PKCS11";
     break;
    case 99:
     name = "AUTO";
     break;
    default:
     throw new EdiException("The Enum value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
   return name;
  }
  public virtual void SetCertificateEntryAltStorageType(int value) {
   try {
    server.GetSigningCertificate().SetStorageType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Case-insensitive reverse lookup for the signing certificate. A null name is rejected before
  /// ToUpper runs.
  /// </summary>
  public virtual void SetCertificateEntryAltStorageTypeByName(string value) {
   try {
    bool hasValue = !(value == null);
    if (!hasValue) {
     throw new EdiException("The Enum string value can't be null.");
    }
    switch (value.ToUpper()) {
    case "USER":
     SetCertificateEntryAltStorageType(0);
     break;
    case "MACHINE":
     SetCertificateEntryAltStorageType(1);
     break;
    case "PFXFILE":
     SetCertificateEntryAltStorageType(2);
     break;
    case "PFXBLOB":
     SetCertificateEntryAltStorageType(3);
     break;
    case "JKSFILE":
     SetCertificateEntryAltStorageType(4);
     break;
    case "JKSBLOB":
     SetCertificateEntryAltStorageType(5);
     break;
    case "PEMKEY_FILE":
     SetCertificateEntryAltStorageType(6);
     break;
    case "PEMKEY_BLOB":
     SetCertificateEntryAltStorageType(7);
     break;
    case "PUBLIC_KEY_FILE":
     SetCertificateEntryAltStorageType(8);
     break;
    case "PUBLIC_KEY_BLOB":
     SetCertificateEntryAltStorageType(9);
     break;
    case "SSHPUBLIC_KEY_BLOB":
     SetCertificateEntryAltStorageType(10);
     break;
    case "P7BFILE":
     SetCertificateEntryAltStorageType(11);
     break;
    case "P7BBLOB":
     SetCertificateEntryAltStorageType(12);
     break;
    case "SSHPUBLIC_KEY_FILE":
     SetCertificateEntryAltStorageType(13);
     break;
    case "PPKFILE":
     SetCertificateEntryAltStorageType(14);
     break;
    case "PPKBLOB":
     SetCertificateEntryAltStorageType(15);
     break;
    case "XMLFILE":
     SetCertificateEntryAltStorageType(16);
     break;
    case "XMLBLOB":
     SetCertificateEntryAltStorageType(17);
     break;
    case "JWKFILE":
     SetCertificateEntryAltStorageType(18);
     break;
    case "JWKBLOB":
     SetCertificateEntryAltStorageType(19);
     break;
    case "SECURITY_KEY":
     SetCertificateEntryAltStorageType(20);
     break;
    case "BCFKSFILE":
     SetCertificateEntryAltStorageType(21);
     break;
    case "BCFKSBLOB":
     SetCertificateEntryAltStorageType(22);
     break;
    case "PKCS11":
     SetCertificateEntryAltStorageType(23);
     break;
    case "AUTO":
     SetCertificateEntryAltStorageType(99);
     break;
    default:
     throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// The Other-suffixed accessors read and write the signing certificate's actual key fields.
  /// </summary>
  public virtual string GetCertificateEntryAltKeyNameOther() {
   string value = server.GetSigningCertificate().GetKeyName();
   return value;
  }
  public virtual void SetCertificateEntryAltKeyNameOther(string value) {
   try {
    server.GetSigningCertificate().SetKeyName(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetCertificateEntryAltKeyPathOther() {
   string value = server.GetSigningCertificate().GetKeyPath();
   return value;
  }
  public virtual string GetCertificateEntryAltKeyStoreOther() {
   string value = server.GetSigningCertificate().GetKeyStore();
   return value;
  }
  public virtual string GetCertificateEntryAltKeyAliasOther() {
   string value = server.GetSigningCertificate().GetKeyAlias();
   return value;
  }
  public virtual string GetCertificateEntryAltKeyPasswordOther() {
   string value = server.GetSigningCertificate().GetKeyPassword();
   return value;
  }
  public virtual string GetCertificateEntryAltKeyUserOther() {
   string value = server.GetSigningCertificate().GetKeyUser();
   return value;
  }
  public virtual void SetCertificateEntryAltKeyUserOther(string value) {
   try {
    server.GetSigningCertificate().SetKeyUser(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual int GetCertificateEntryAltKeyTypeOther() {
   int value = server.GetSigningCertificate().GetKeyType();
   return value;
  }
  public virtual void SetCertificateEntryAltKeyTypeOther(int value) {
   try {
    server.GetSigningCertificate().SetKeyType(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  public virtual string GetCertificateEntryAltKeyHintOther() {
   string value = server.GetSigningCertificate().GetKeyHint();
   return value;
  }
  /// <summary>
  /// Passes the string to server.Config and returns the string it gives back, wrapping any
  /// EdiException.
  /// </summary>
  public virtual string GetCertificateDataByName(string value) {
   try {
    return server.Config(value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Each Clear method triggers one server operation rather than emptying a collection. This one
  /// runs ProcessEvents.
  /// </summary>
  public virtual void ClearPayloadParts() {
   try {
    server.ProcessEvents();
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Calls the server's Interrupt.
  /// </summary>
  public virtual void ClearProperties() {
   try {
    server.Interrupt();
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Calls the server's PrepareRequest.
  /// </summary>
  public virtual void ClearReceipts() {
   try {
    server.PrepareRequest();
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Calls the server's ReadRequest.
  /// </summary>
  public virtual void ClearMpcs() {
   try {
    server.ReadRequest();
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Calls the server's Reset.
  /// </summary>
  public virtual void ClearServiceEntries() {
   try {
    server.Reset();
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Calls the server's AcknowledgeRequest.
  /// </summary>
  public virtual void ClearCertificates() {
   try {
    server.AcknowledgeRequest();
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Calls the server's SendResponseAndRelease.
  /// </summary>
  public virtual void ClearAttachments() {
   try {
    server.SendResponseAndRelease();
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Casts the Stream to NativeStream and sets it as the server's request stream.
  /// </summary>
  public virtual void SetPayloadStream(System.IO.Stream value) {
   try {
    server.SetRequestStream((NativeStream)value);
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }
  /// <summary>
  /// Calls the server's CompleteRequest.
  /// </summary>
  public virtual void ClearCertificateEntries() {
   try {
    server.CompleteRequest();
   } catch (EdiException ex) {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// The Notify methods receive the server's callbacks for this observer. Each forwards its
  /// arguments unchanged when a sink was given and otherwise drops the call, so with no sink all
  /// log output and events are lost.
  /// </summary>
  public virtual void NotifyLog(int level, string message) {
   bool noSink = logSink == null;
   if (!noSink) {
    logSink.OnLog(level, message);
   }
  }
  /// <summary>
  /// Forwards the name and message pair to the sink's OnLogMessage, if a sink exists.
  /// </summary>
  public virtual void NotifyLogMessage(string name, string message) {
   bool noSink = logSink == null;
   if (!noSink) {
    logSink.OnLogMessage(name, message);
   }
  }
  /// <summary>
  /// Passes the event name and its three string arguments to OnEvent in the same order.
  /// </summary>
  public virtual void NotifyEvent(string name, string first, string second, string third) {
   bool noSink = logSink == null;
   if (!noSink) {
    logSink.OnEvent(name, first, second, third);
   }
  }
  /// <summary>
  /// The byte array reaches the sink as it arrived, without a copy.
  /// </summary>
  public virtual void NotifyEventBytes(string name, string first, string second, byte[] data) {
   bool noSink = logSink == null;
   if (!noSink) {
    logSink.OnEventBytes(name, first, second, data);
   }
  }
  /// <summary>
  /// Passes both arrays on without copying, together with the text, to the sink's OnEventArrays.
  /// </summary>
  public virtual void NotifyEventArrays(string name, string[] values, string text, bool[] flags) {
   bool noSink = logSink == null;
   if (!noSink) {
    logSink.OnEventArrays(name, values, text, flags);
   }
  }
 }
}
