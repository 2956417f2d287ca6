using System;

namespace Archiving {

internal class SecureSession : SessionBase4, ISecureClient, IDisposable {

public SecureSession() : this((SessionEvents) null) {} 

public SecureSession(SessionEvents listener) : this(listener, (object) null) {} 
private PacketDispatcher dispatcher = null;
private SessionEvents events = null;
public SecureSession(SessionEvents listener, Object owner) { 
events = listener;
// The dispatcher is created with this session as its first argument; a null owner makes this
// session the second argument too, and Notify* calls route events to the listener.
try {dispatcher = new PacketDispatcher(this, owner == null ? this : owner);
// These four calls set initial values through the same members as SetState, SetAlias,
// SetStorageMode and SetLimit, so a new session reports State 0, Alias "", StorageMode 0
// (AUTOMATIC) and Limit 60 unless something in the dispatcher changes them.
dispatcher.ddz(0);
dispatcher.c("");
dispatcher.su(0);
dispatcher.ddE(60);
 } catch (EdiException) {}
 }
/// <summary>
/// Dispose can be called more than once: the field is cleared after the first call, and later calls
/// do nothing. Any other member called after Dispose dereferences a null dispatcher.
/// </summary>
public void Dispose() { if (dispatcher != null) {
dispatcher.Dispose();
dispatcher = null; }
 }
public virtual bool IsActive() {
return dispatcher.dRN(); }
public virtual void SetActive(bool value) {
try {dispatcher.D(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetLabel() {
return dispatcher.dRR(); }
public virtual void SetLabel(String value) {
try {dispatcher.L(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual bool IsEnabled() {
return dispatcher.po(); }
public virtual void SetEnabled(bool value) {
try {dispatcher.s(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Reset() {
try {dispatcher.wR(new ResetRequest()); } catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// Returns true when the object behind the proxy settings is null; the proxy getters and setters
/// below dereference that object without a check, so they need this to be false first.
/// </summary>
public virtual bool IsDetached() {
try {return dispatcher.Uy() == null;} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual bool IsOpen() {
// This and the other proxy getters throw no ClientException; a null object from Uy surfaces as the
// runtime's null-reference error, not as a wrapped error.
return dispatcher.Uy().M(); }
public virtual void SetOpen(bool value) {
try {dispatcher.Uy().D(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetProxyType() {
return dispatcher.Uy().K(); }
/// <summary>
/// Maps the stored code to its name; an unknown code throws an EdiException that the catch below
/// turns into a ClientException, so callers only see ClientException. Codes skip from 3 to 10 for
/// SOCKS4A.
/// </summary>
public virtual String GetProxyTypeName() {int value;
 try {value = GetProxyType();
switch (value) {
 case 0: return "NONE";
 case 1: return "TUNNEL";
 case 2: return "SOCKS4";
 case 3: return "SOCKS5";
 case 10: return "SOCKS4A";
default: throw new EdiException("The Enum value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetProxyType(int value) {
try {dispatcher.Uy().K(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// The name match ignores case through ToUpper, so "socks5" sets 3. A null or unknown name throws
/// ClientException. The string overload goes through the int overload, so both share its
/// validation.
/// </summary>
public virtual void SetProxyType(String value) {
try {if (value == null) {
throw new EdiException("The Enum string value can't be null."); }
switch (value.ToUpper()) {
 case "NONE": SetProxyType(0); break;
 case "TUNNEL": SetProxyType(1); break;
 case "SOCKS4": SetProxyType(2); break;
 case "SOCKS5": SetProxyType(3); break;
 case "SOCKS4A": SetProxyType(10); break;
default: throw new EdiException("The Enum string value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetProxyHost() {
return dispatcher.Uy().f(); }
public virtual void SetProxyHost(String value) {
try {dispatcher.Uy().n(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetProxyUser() {
return dispatcher.Uy().L(); }
public virtual void SetProxyUser(String value) {
try {dispatcher.Uy().G(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetProxyPort() {
return dispatcher.Uy().t(); }
public virtual void SetProxyPort(int value) {
try {dispatcher.Uy().c(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetProxyPassword() {
return dispatcher.Uy().b(); }
public virtual void SetProxyPassword(String value) {
try {dispatcher.Uy().I(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// The Primary accessors index into the dRC collection and the Secondary ones into dRu; each
/// element is cast to PublishPacket, so an element of another type throws InvalidCastException. An
/// out-of-range index throws from the collection itself, not as ClientException.
/// </summary>
public virtual String GetPrimaryName(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetContentType(); }
public virtual String GetPrimaryKind(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetCorrelationData(); }
public virtual bool IsPrimaryValid(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).IsDuplicate(); }
public virtual byte[] GetPrimaryData(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).ReadPayload(); }
public virtual String GetPrimaryText(int index) {
// The payload is decoded with the encoding setting read from the dispatcher at call time, so
// changing that setting changes the text of messages already held.
try {return TextCodec2.n(((PublishPacket) dispatcher.dRC()[index]).ReadPayload(), dispatcher.ov()); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetPrimarySize(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetMessageExpiryInterval(); }
public virtual int GetPrimaryLength(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetPacketId(); }
public virtual int GetPrimaryFlags(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).IsRetain(); }
public virtual int GetPrimaryId(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetQos(); }
public virtual String GetPrimaryComment(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetResponseTopic(); }
public virtual bool IsPrimaryRequired(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetRetainFlag(); }
public virtual int GetPrimaryPriority(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).ReadByte(); }
public virtual String GetPrimaryLocation(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetSubscriptionIdentifiers(); }
public virtual String GetPrimaryPath(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetPacketType(); }
public virtual int GetPrimaryOrder(int index) {
return ((PublishPacket) dispatcher.dRC()[index]).GetTopicAlias(); }
/// <summary>
/// The count reported here is separate from the two indexed collections; it does not bound the
/// index passed to the Primary or Secondary accessors.
/// </summary>
public virtual int GetSlotCount() {
return dispatcher.vm(); }
public virtual void SelectSlot(int value) {
try {dispatcher.dWk(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetActiveName() {
return dispatcher.dRh(); }
public virtual void SetActiveName(String value) {
try {dispatcher.w(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetState() {
return dispatcher.pa(); }
public virtual void SetState(int value) {
try {dispatcher.ddz(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetSecondaryName(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetContentType(); }
public virtual String GetSecondaryKind(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetCorrelationData(); }
public virtual bool IsSecondaryValid(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).IsDuplicate(); }
public virtual byte[] GetSecondaryData(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).ReadPayload(); }
public virtual String GetSecondaryText(int index) {
try {return TextCodec2.n(((PublishPacket) dispatcher.dRu()[index]).ReadPayload(), dispatcher.ov()); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetSecondarySize(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetMessageExpiryInterval(); }
public virtual int GetSecondaryLength(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetPacketId(); }
public virtual int GetSecondaryFlags(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).IsRetain(); }
public virtual int GetSecondaryId(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetQos(); }
public virtual String GetSecondaryComment(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetResponseTopic(); }
public virtual bool IsSecondaryRequired(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetRetainFlag(); }
public virtual int GetSecondaryPriority(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).ReadByte(); }
public virtual String GetSecondaryLocation(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetSubscriptionIdentifiers(); }
public virtual String GetSecondaryPath(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetPacketType(); }
public virtual int GetSecondaryOrder(int index) {
return ((PublishPacket) dispatcher.dRu()[index]).GetTopicAlias(); }
public virtual String GetSubject() {
return dispatcher.dRl(); }
public virtual void SetSubject(String value) {
try {dispatcher.f(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual bool IsLocked() {
return dispatcher.pv(); }
public virtual String GetAlias() {
return dispatcher.dRk(); }
public virtual void SetAlias(String value) {
try {dispatcher.c(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetRevision() {
return dispatcher.Un(); }
public virtual void SetRevision(int value) {
try {dispatcher.wt(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// The Append methods pass a new KeyMaterial to ddY and the Insert methods pass one to sQ. Byte
/// arrays are cloned before being stored, so later changes by the caller to the array do not reach
/// the stored record. Strings go in as they are.
/// </summary>
public virtual void AppendEmpty() {
try {dispatcher.ddY(new KeyMaterial()); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void AppendText(String value) {
try {dispatcher.ddY(new KeyMaterial(value)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void AppendBytes(byte[] value) {
// A null array stays null rather than becoming an empty array.
try {dispatcher.ddY(new KeyMaterial(value == null ? null : (byte[]) value.Clone()));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void AppendRecord(int kind, String key, String name, String value) {
try {dispatcher.ddY(new KeyMaterial(kind, key, name, value));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void AppendRecord(int kind, String key, String name, String value, String extra) {
try {dispatcher.ddY(new KeyMaterial(kind, key, name, value, extra));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void AppendRecord(int kind, String key, String name, byte[] value) {
try {dispatcher.ddY(new KeyMaterial(kind, key, name, value == null ? (byte[]) null : (byte[]) value.Clone()));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void AppendRecord(int kind, byte[] key, String name, String value) {
try {dispatcher.ddY(new KeyMaterial(kind, key == null ? (byte[]) null : (byte[]) key.Clone(), name, value));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void AppendRecord(int kind, byte[] key, String name, String value, String extra) {
try {dispatcher.ddY(new KeyMaterial(kind, key == null ? (byte[]) null : (byte[]) key.Clone(), name, value, extra));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void AppendRecord(int kind, byte[] key, String name, byte[] value) {
try {dispatcher.ddY(new KeyMaterial(kind, key == null ? (byte[]) null : (byte[]) key.Clone(), name, value == null ? (byte[]) null : (byte[]) value.Clone()));} catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// Returns true when the private key object is null. The private key getters and setters below call
/// it without a null check, so a caller should test this first.
/// </summary>
public virtual bool HasNoPrivateKey() {
try {return dispatcher.pu() == null;} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPrivateKeyFile() {
return dispatcher.pu().dWW(); }
public virtual byte[] GetPrivateKeyBlob() {
return dispatcher.pu().ddu(); }
public virtual void SetPrivateKeyBlob(byte[] value) {
try {dispatcher.pu().K(value == null ? null : (byte[]) value.Clone()); } catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// ByteConverter.BQ is given the caller's array with offset and length, so only that slice is
/// passed on. For example, offset 2 and length 3 on a 10-byte array give 3 bytes.
/// </summary>
public virtual void SetPrivateKeyBlobRange(byte[] value, int offset, int length) {
try {dispatcher.pu().K(ByteConverter.BQ(value, offset, length)); } catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// The text is converted to bytes by ByteConverter.sQ and stored as the blob, so SetPrivateKeyText
/// and SetPrivateKeyBlob write the same field.
/// </summary>
public virtual void SetPrivateKeyText(String value) {
try {dispatcher.pu().K(ByteConverter.sQ(value)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPrivateKeyPassword() {
return dispatcher.pu().dWi(); }
public virtual String GetPrivateKeyContainer() {
return dispatcher.pu().dWm(); }
public virtual void SetPrivateKeyContainer(String value) {
try {dispatcher.pu().y(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPrivateKeyLabel() {
return dispatcher.pu().dih(); }
public virtual String GetPrivateKeyAlgorithm() {
return dispatcher.pu().dik(); }
public virtual String GetPrivateKeyFormat() {
return dispatcher.pu().diR(); }
public virtual String GetPrivateKeyUsage() {
return dispatcher.pu().dWR(); }
public virtual String GetPrivateKeyComment() {
return dispatcher.pu().dWB(); }
public virtual bool IsPrivateKeyProtected() {
return dispatcher.pu().dWS(); }
public virtual String GetPrivateKeySubject() {
return dispatcher.pu().dWl(); }
public virtual String GetPrivateKeyIssuer() {
return dispatcher.pu().dWN(); }
public virtual String GetPrivateKeySource() {
return dispatcher.pu().dWx(); }
public virtual void SetPrivateKeySource(String value) {
try {dispatcher.pu().j(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetPrivateKeySize() {
return dispatcher.pu().dWY(); }
public virtual String GetPrivateKeyIdentifier() {
return dispatcher.pu().dWa(); }
public virtual String GetPrivateKeyThumbprint() {
return dispatcher.pu().dWF(); }
public virtual byte[] GetPrivateKeySignature() {
return dispatcher.pu().ddS(); }
public virtual void SetPrivateKeySignature(byte[] value) {
try {dispatcher.pu().H(value == null ? null : (byte[]) value.Clone()); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetPrivateKeySignatureRange(byte[] value, int offset, int length) {
try {dispatcher.pu().H(ByteConverter.BQ(value, offset, length)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetPrivateKeySignatureText(String value) {
try {dispatcher.pu().H(ByteConverter.sQ(value)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPrivateKeyDescription() {
return dispatcher.pu().ddB(); }
public virtual void SetPrivateKeyDescription(String value) {
try {dispatcher.pu().X(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetPrivateKeyStorage() {
return dispatcher.pu().ddN(); }
/// <summary>
/// Storage codes run from 0 to 23 with a jump to 99 for AUTO. The same table is repeated for the
/// public key and the certificate, so any change has to be made in all three pairs of methods and
/// kept in step with the string setters.
/// </summary>
public virtual String GetPrivateKeyStorageName() {int value;
 try {value = GetPrivateKeyStorage();
switch (value) {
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
default: throw new EdiException("The Enum value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetPrivateKeyStorage(int value) {
try {dispatcher.pu().n(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// ToUpper makes the match ignore case. A null or unknown name is reported as a ClientException
/// after going through EdiException.
/// </summary>
public virtual void SetPrivateKeyStorage(String value) {
try {if (value == null) {
throw new EdiException("The Enum string value can't be null."); }
switch (value.ToUpper()) {
 case "USER": SetPrivateKeyStorage(0); break;
 case "MACHINE": SetPrivateKeyStorage(1); break;
 case "PFXFILE": SetPrivateKeyStorage(2); break;
 case "PFXBLOB": SetPrivateKeyStorage(3); break;
 case "JKSFILE": SetPrivateKeyStorage(4); break;
 case "JKSBLOB": SetPrivateKeyStorage(5); break;
 case "PEMKEY_FILE": SetPrivateKeyStorage(6); break;
 case "PEMKEY_BLOB": SetPrivateKeyStorage(7); break;
 case "PUBLIC_KEY_FILE": SetPrivateKeyStorage(8); break;
 case "PUBLIC_KEY_BLOB": SetPrivateKeyStorage(9); break;
 case "SSHPUBLIC_KEY_BLOB": SetPrivateKeyStorage(10); break;
 case "P7BFILE": SetPrivateKeyStorage(11); break;
 case "P7BBLOB": SetPrivateKeyStorage(12); break;
 case "SSHPUBLIC_KEY_FILE": SetPrivateKeyStorage(13); break;
 case "PPKFILE": SetPrivateKeyStorage(14); break;
 case "PPKBLOB": SetPrivateKeyStorage(15); break;
 case "XMLFILE": SetPrivateKeyStorage(16); break;
 case "XMLBLOB": SetPrivateKeyStorage(17); break;
 case "JWKFILE": SetPrivateKeyStorage(18); break;
 case "JWKBLOB": SetPrivateKeyStorage(19); break;
 case "SECURITY_KEY": SetPrivateKeyStorage(20); break;
 case "BCFKSFILE": SetPrivateKeyStorage(21); break;
 case "BCFKSBLOB": SetPrivateKeyStorage(22); break;
 case "PKCS11": SetPrivateKeyStorage(23); break;
 case "AUTO": SetPrivateKeyStorage(99); break;
default: throw new EdiException("The Enum string value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPrivateKeyPassphrase() {
return dispatcher.pu().dWh(); }
public virtual void SetPrivateKeyPassphrase(String value) {
try {dispatcher.pu().U(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPrivateKeyOwner() {
return dispatcher.pu().dda(); }
public virtual String GetPrivateKeyOrigin() {
return dispatcher.pu().dWo(); }
public virtual String GetPrivateKeyExpiry() {
return dispatcher.pu().dWp(); }
public virtual String GetPrivateKeyTag() {
return dispatcher.pu().dWv(); }
public virtual String GetPrivateKeyCaption() {
return dispatcher.pu().dWz(); }
public virtual void SetPrivateKeyCaption(String value) {
try {dispatcher.pu().b(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetPrivateKeyLength() {
return dispatcher.pu().dim(); }
public virtual void SetPrivateKeyLength(int value) {
try {dispatcher.pu().nV(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPrivateKeyFingerprint() {
return dispatcher.pu().did(); }
public virtual void InsertEmpty() {
try {dispatcher.sQ(new KeyMaterial()); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void InsertText(String value) {
try {dispatcher.sQ(new KeyMaterial(value)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void InsertBytes(byte[] value) {
try {dispatcher.sQ(new KeyMaterial(value == null ? null : (byte[]) value.Clone()));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void InsertRecord(int kind, String key, String name, String value) {
try {dispatcher.sQ(new KeyMaterial(kind, key, name, value));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void InsertRecord(int kind, String key, String name, String value, String extra) {
try {dispatcher.sQ(new KeyMaterial(kind, key, name, value, extra));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void InsertRecord(int kind, String key, String name, byte[] value) {
try {dispatcher.sQ(new KeyMaterial(kind, key, name, value == null ? (byte[]) null : (byte[]) value.Clone()));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void InsertRecord(int kind, byte[] key, String name, String value) {
try {dispatcher.sQ(new KeyMaterial(kind, key == null ? (byte[]) null : (byte[]) key.Clone(), name, value));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void InsertRecord(int kind, byte[] key, String name, String value, String extra) {
try {dispatcher.sQ(new KeyMaterial(kind, key == null ? (byte[]) null : (byte[]) key.Clone(), name, value, extra));} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void InsertRecord(int kind, byte[] key, String name, byte[] value) {
try {dispatcher.sQ(new KeyMaterial(kind, key == null ? (byte[]) null : (byte[]) key.Clone(), name, value == null ? (byte[]) null : (byte[]) value.Clone()));} catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// Same null test as for the private key, but for the object from UJ that every PublicKey member
/// uses.
/// </summary>
public virtual bool HasNoPublicKey() {
try {return dispatcher.UJ() == null;} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPublicKeyFile() {
return dispatcher.UJ().dWW(); }
public virtual byte[] GetPublicKeyBlob() {
return dispatcher.UJ().ddu(); }
public virtual void SetPublicKeyBlob(byte[] value) {
try {dispatcher.UJ().K(value == null ? null : (byte[]) value.Clone()); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetPublicKeyBlobRange(byte[] value, int offset, int length) {
try {dispatcher.UJ().K(ByteConverter.BQ(value, offset, length)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetPublicKeyText(String value) {
try {dispatcher.UJ().K(ByteConverter.sQ(value)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPublicKeyPassword() {
return dispatcher.UJ().dWi(); }
public virtual String GetPublicKeyContainer() {
return dispatcher.UJ().dWm(); }
public virtual void SetPublicKeyContainer(String value) {
try {dispatcher.UJ().y(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPublicKeyLabel() {
return dispatcher.UJ().dih(); }
public virtual String GetPublicKeyAlgorithm() {
return dispatcher.UJ().dik(); }
public virtual String GetPublicKeyFormat() {
return dispatcher.UJ().diR(); }
public virtual String GetPublicKeyUsage() {
return dispatcher.UJ().dWR(); }
public virtual String GetPublicKeyComment() {
return dispatcher.UJ().dWB(); }
public virtual bool IsPublicKeyProtected() {
return dispatcher.UJ().dWS(); }
public virtual String GetPublicKeySubject() {
return dispatcher.UJ().dWl(); }
public virtual String GetPublicKeyIssuer() {
return dispatcher.UJ().dWN(); }
public virtual String GetPublicKeySource() {
return dispatcher.UJ().dWx(); }
public virtual void SetPublicKeySource(String value) {
try {dispatcher.UJ().j(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetPublicKeySize() {
return dispatcher.UJ().dWY(); }
public virtual String GetPublicKeyIdentifier() {
return dispatcher.UJ().dWa(); }
public virtual String GetPublicKeyThumbprint() {
return dispatcher.UJ().dWF(); }
public virtual byte[] GetPublicKeySignature() {
return dispatcher.UJ().ddS(); }
public virtual void SetPublicKeySignature(byte[] value) {
try {dispatcher.UJ().H(value == null ? null : (byte[]) value.Clone()); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetPublicKeySignatureRange(byte[] value, int offset, int length) {
try {dispatcher.UJ().H(ByteConverter.BQ(value, offset, length)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetPublicKeySignatureText(String value) {
try {dispatcher.UJ().H(ByteConverter.sQ(value)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPublicKeyDescription() {
return dispatcher.UJ().ddB(); }
public virtual void SetPublicKeyDescription(String value) {
try {dispatcher.UJ().X(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetPublicKeyStorage() {
return dispatcher.UJ().ddN(); }
public virtual String GetPublicKeyStorageName() {int value;
 try {value = GetPublicKeyStorage();
switch (value) {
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
default: throw new EdiException("The Enum value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetPublicKeyStorage(int value) {
try {dispatcher.UJ().n(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetPublicKeyStorage(String value) {
try {if (value == null) {
throw new EdiException("The Enum string value can't be null."); }
switch (value.ToUpper()) {
 case "USER": SetPublicKeyStorage(0); break;
 case "MACHINE": SetPublicKeyStorage(1); break;
 case "PFXFILE": SetPublicKeyStorage(2); break;
 case "PFXBLOB": SetPublicKeyStorage(3); break;
 case "JKSFILE": SetPublicKeyStorage(4); break;
 case "JKSBLOB": SetPublicKeyStorage(5); break;
 case "PEMKEY_FILE": SetPublicKeyStorage(6); break;
 case "PEMKEY_BLOB": SetPublicKeyStorage(7); break;
 case "PUBLIC_KEY_FILE": SetPublicKeyStorage(8); break;
 case "PUBLIC_KEY_BLOB": SetPublicKeyStorage(9); break;
 case "SSHPUBLIC_KEY_BLOB": SetPublicKeyStorage(10); break;
 case "P7BFILE": SetPublicKeyStorage(11); break;
 case "P7BBLOB": SetPublicKeyStorage(12); break;
 case "SSHPUBLIC_KEY_FILE": SetPublicKeyStorage(13); break;
 case "PPKFILE": SetPublicKeyStorage(14); break;
 case "PPKBLOB": SetPublicKeyStorage(15); break;
 case "XMLFILE": SetPublicKeyStorage(16); break;
 case "XMLBLOB": SetPublicKeyStorage(17); break;
 case "JWKFILE": SetPublicKeyStorage(18); break;
 case "JWKBLOB": SetPublicKeyStorage(19); break;
 case "SECURITY_KEY": SetPublicKeyStorage(20); break;
 case "BCFKSFILE": SetPublicKeyStorage(21); break;
 case "BCFKSBLOB": SetPublicKeyStorage(22); break;
 case "PKCS11": SetPublicKeyStorage(23); break;
 case "AUTO": SetPublicKeyStorage(99); break;
default: throw new EdiException("The Enum string value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPublicKeyPassphrase() {
return dispatcher.UJ().dWh(); }
public virtual void SetPublicKeyPassphrase(String value) {
try {dispatcher.UJ().U(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPublicKeyOwner() {
return dispatcher.UJ().dda(); }
public virtual String GetPublicKeyOrigin() {
return dispatcher.UJ().dWo(); }
public virtual String GetPublicKeyExpiry() {
return dispatcher.UJ().dWp(); }
public virtual String GetPublicKeyTag() {
return dispatcher.UJ().dWv(); }
public virtual String GetPublicKeyCaption() {
return dispatcher.UJ().dWz(); }
public virtual void SetPublicKeyCaption(String value) {
try {dispatcher.UJ().b(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetPublicKeyLength() {
return dispatcher.UJ().dim(); }
public virtual void SetPublicKeyLength(int value) {
try {dispatcher.UJ().nV(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetPublicKeyFingerprint() {
return dispatcher.UJ().did(); }
public virtual bool IsVerbose() {
return dispatcher.pI(); }
public virtual void SetVerbose(bool value) {
// The setter casts the dispatcher to ChannelCore to reach sa, while the getter calls pI on the
// dispatcher directly. A dispatcher that is not a ChannelCore fails with InvalidCastException,
// which is not wrapped.
try {((ChannelCore) dispatcher).sa(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetStorageMode() {
return dispatcher.Uw(); }
/// <summary>
/// Codes 0 to 2 only; any other stored value throws ClientException.
/// </summary>
public virtual String GetStorageModeName() {int value;
 try {value = GetStorageMode();
switch (value) {
 case 0: return "AUTOMATIC";
 case 1: return "PLATFORM";
 case 2: return "INTERNAL";
default: throw new EdiException("The Enum value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetStorageMode(int value) {
try {dispatcher.su(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetStorageMode(String value) {
try {if (value == null) {
throw new EdiException("The Enum string value can't be null."); }
switch (value.ToUpper()) {
 case "AUTOMATIC": SetStorageMode(0); break;
 case "PLATFORM": SetStorageMode(1); break;
 case "INTERNAL": SetStorageMode(2); break;
default: throw new EdiException("The Enum string value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// Same null test for the certificate object from UM, used by all Certificate members except
/// CertificateVersion, which reads from the dispatcher itself.
/// </summary>
public virtual bool HasNoCertificate() {
try {return dispatcher.UM() == null;} catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetCertificateFile() {
return dispatcher.UM().dWW(); }
public virtual byte[] GetCertificateBlob() {
return dispatcher.UM().ddu(); }
public virtual void SetCertificateBlob(byte[] value) {
try {dispatcher.UM().K(value == null ? null : (byte[]) value.Clone()); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetCertificateBlobRange(byte[] value, int offset, int length) {
try {dispatcher.UM().K(ByteConverter.BQ(value, offset, length)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetCertificateText(String value) {
try {dispatcher.UM().K(ByteConverter.sQ(value)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetCertificatePassword() {
return dispatcher.UM().dWi(); }
public virtual String GetCertificateContainer() {
return dispatcher.UM().dWm(); }
public virtual void SetCertificateContainer(String value) {
try {dispatcher.UM().y(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetCertificateLabel() {
return dispatcher.UM().dih(); }
public virtual String GetCertificateAlgorithm() {
return dispatcher.UM().dik(); }
public virtual String GetCertificateFormat() {
return dispatcher.UM().diR(); }
public virtual String GetCertificateUsage() {
return dispatcher.UM().dWR(); }
public virtual String GetCertificateComment() {
return dispatcher.UM().dWB(); }
public virtual bool IsCertificateProtected() {
return dispatcher.UM().dWS(); }
public virtual String GetCertificateSubject() {
return dispatcher.UM().dWl(); }
public virtual String GetCertificateIssuer() {
return dispatcher.UM().dWN(); }
public virtual String GetCertificateSource() {
return dispatcher.UM().dWx(); }
public virtual void SetCertificateSource(String value) {
try {dispatcher.UM().j(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetCertificateSize() {
return dispatcher.UM().dWY(); }
public virtual String GetCertificateIdentifier() {
return dispatcher.UM().dWa(); }
public virtual String GetCertificateThumbprint() {
return dispatcher.UM().dWF(); }
public virtual byte[] GetCertificateSignature() {
return dispatcher.UM().ddS(); }
public virtual void SetCertificateSignature(byte[] value) {
try {dispatcher.UM().H(value == null ? null : (byte[]) value.Clone()); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetCertificateSignatureRange(byte[] value, int offset, int length) {
try {dispatcher.UM().H(ByteConverter.BQ(value, offset, length)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetCertificateSignatureText(String value) {
try {dispatcher.UM().H(ByteConverter.sQ(value)); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetCertificateDescription() {
return dispatcher.UM().ddB(); }
public virtual void SetCertificateDescription(String value) {
try {dispatcher.UM().X(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetCertificateStorage() {
return dispatcher.UM().ddN(); }
public virtual String GetCertificateStorageName() {int value;
 try {value = GetCertificateStorage();
switch (value) {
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
default: throw new EdiException("The Enum value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetCertificateStorage(int value) {
try {dispatcher.UM().n(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetCertificateStorage(String value) {
try {if (value == null) {
throw new EdiException("The Enum string value can't be null."); }
switch (value.ToUpper()) {
 case "USER": SetCertificateStorage(0); break;
 case "MACHINE": SetCertificateStorage(1); break;
 case "PFXFILE": SetCertificateStorage(2); break;
 case "PFXBLOB": SetCertificateStorage(3); break;
 case "JKSFILE": SetCertificateStorage(4); break;
 case "JKSBLOB": SetCertificateStorage(5); break;
 case "PEMKEY_FILE": SetCertificateStorage(6); break;
 case "PEMKEY_BLOB": SetCertificateStorage(7); break;
 case "PUBLIC_KEY_FILE": SetCertificateStorage(8); break;
 case "PUBLIC_KEY_BLOB": SetCertificateStorage(9); break;
 case "SSHPUBLIC_KEY_BLOB": SetCertificateStorage(10); break;
 case "P7BFILE": SetCertificateStorage(11); break;
 case "P7BBLOB": SetCertificateStorage(12); break;
 case "SSHPUBLIC_KEY_FILE": SetCertificateStorage(13); break;
 case "PPKFILE": SetCertificateStorage(14); break;
 case "PPKBLOB": SetCertificateStorage(15); break;
 case "XMLFILE": SetCertificateStorage(16); break;
 case "XMLBLOB": SetCertificateStorage(17); break;
 case "JWKFILE": SetCertificateStorage(18); break;
 case "JWKBLOB": SetCertificateStorage(19); break;
 case "SECURITY_KEY": SetCertificateStorage(20); break;
 case "BCFKSFILE": SetCertificateStorage(21); break;
 case "BCFKSBLOB": SetCertificateStorage(22); break;
 case "PKCS11": SetCertificateStorage(23); break;
 case "AUTO": SetCertificateStorage(99); break;
default: throw new EdiException("The Enum string value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetCertificatePassphrase() {
return dispatcher.UM().dWh(); }
public virtual void SetCertificatePassphrase(String value) {
try {dispatcher.UM().U(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetCertificateOwner() {
return dispatcher.UM().dda(); }
public virtual String GetCertificateOrigin() {
return dispatcher.UM().dWo(); }
public virtual String GetCertificateExpiry() {
return dispatcher.UM().dWp(); }
public virtual String GetCertificateTag() {
return dispatcher.UM().dWv(); }
public virtual String GetCertificateCaption() {
return dispatcher.UM().dWz(); }
public virtual void SetCertificateCaption(String value) {
try {dispatcher.UM().b(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetCertificateLength() {
return dispatcher.UM().dim(); }
public virtual void SetCertificateLength(int value) {
try {dispatcher.UM().nV(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetCertificateFingerprint() {
return dispatcher.UM().did(); }
public virtual int GetLimit() {
return dispatcher.pd(); }
public virtual void SetLimit(int value) {
try {dispatcher.ddE(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetBanner() {
return dispatcher.dRS(); }
public virtual void SetBanner(String value) {
try {dispatcher.t(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual int GetCertificateVersion() {
return dispatcher.dRJ(); }
/// <summary>
/// Only codes 0 and 1 have names; other values throw ClientException.
/// </summary>
public virtual String GetCertificateVersionName() {int value;
 try {value = GetCertificateVersion();
switch (value) {
 case 0: return "V3";
 case 1: return "V5";
default: throw new EdiException("The Enum value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetCertificateVersion(int value) {
try {dispatcher.O(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void SetCertificateVersion(String value) {
try {if (value == null) {
throw new EdiException("The Enum string value can't be null."); }
switch (value.ToUpper()) {
 case "V3": SetCertificateVersion(0); break;
 case "V5": SetCertificateVersion(1); break;
default: throw new EdiException("The Enum string value '" + value + "' is invalid.");}
 } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetHostKey() {
return dispatcher.dRB(); }
public virtual void SetHostKey(String value) {
try {dispatcher.e(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetRemark() {
return dispatcher.dRT(); }
public virtual void SetRemark(String value) {
try {dispatcher.M(value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String LookupDescription(String name) {
try {return dispatcher.ddB(name); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Flush() {
try {dispatcher.pJ(); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Send(String name, int value) {
try {dispatcher.BT(name, value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Close() {
try {dispatcher.px(); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Pause() {
try {dispatcher.ph(); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Resume() {
try {dispatcher.pi(); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Write(String name, int value, byte[] data) {
try {dispatcher.n(name, value, data); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void WriteText(String name, int value, String text) {
try {dispatcher.e(name, value, text); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Commit() {
try {dispatcher.pR(); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Remove(String name) {
try {dispatcher.P(name); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual String GetLastError() {
try {return dispatcher.dRa(); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Assign(String name, int value) {
try {dispatcher.O(name, value); } catch (EdiException ex) { throw new ClientException(ex); }
}
public virtual void Delete(String name) {
try {dispatcher.I(name); } catch (EdiException ex) { throw new ClientException(ex); }
}
/// <summary>
/// Every Notify method does nothing when no listener was given, so a session built with the
/// parameterless constructor drops all events silently. An exception thrown by the listener goes
/// straight to the caller without wrapping.
/// </summary>
public virtual void NotifyStatus(int code, String text) {
if (events != null) {
{events.f(code, text); }}
}
public virtual void NotifyProgress(String name, int code, String text) {
if (events != null) {
{events.n(name, code, text); }}
}
public virtual void NotifyMessage(int code, String text) {
if (events != null) {
{events.b(code, text); }}
}
public virtual void NotifyError(int code, String text) {
if (events != null) {
{events.p(code, text); }}
}
public virtual void NotifyAlert(int code, String name, String text) {
if (events != null) {
{events.Y(code, name, text); }}
}
public virtual void NotifyResult(int first, int second, int third, int fourth) {
if (events != null) {
{events.A(first, second, third, fourth); }}
}
public virtual void NotifyData(int id, String name, int code, byte[] data, bool first, bool second) {
if (events != null) {
{events.V(id, name, code, data, first, second); }}
}
public virtual void NotifyRecord(int id, String name, int code, byte[] data, bool first, bool second) {
if (events != null) {
{events.n(id, name, code, data, first, second); }}
}
public virtual void NotifyClosed() {
if (events != null) {
{events.C(); }}
}
public virtual void NotifyRequest(byte[] data, String first, String second, String third, bool[] flags) {
if (events != null) {
{events.D(data, first, second, third, flags); }}
}
public virtual void NotifyInfo(String text) {
if (events != null) {
{events.V(text); }}
}
public virtual void NotifyWarning(String name, int first, int second) {
if (events != null) {
{events.o(name, first, second); }}
}
public virtual void NotifyNotice(String name, int code) {
if (events != null) {
{events.i(name, code); }}
}

} }
