/*
 * Adapts one SmimeCryptoMessage instance to the IMailConnection, IMailSession and ISecureClient
 * interfaces, forwarding most public calls to that component or to objects it returns: KeyMaterial
 * slots, a certificate chain, and lists of header, attachment, attribute, recipient and settings
 * items. The constructors chain down to a single one that creates the component, passes this
 * wrapper and an owner into it, and applies a fixed set of starting values. Setters and action
 * methods turn an EdiException into a ClientException, while most plain getters let it propagate
 * unchanged. Integer codes for authentication, certificate stores, proxy type, SSL mode and
 * negotiation mode also have string accessors that translate through switch tables. The Report
 * methods pass events to an optional IMailEventHandler, and Dispose releases the component, after
 * which members that touch it would dereference null.
 */
using System;
using System.IO;

namespace Archiving
{

/// <summary>
/// Holds two pieces of state: the component, which this class creates and disposes, and an optional
/// event handler fixed at construction. Many members are thin forwards, so their behaviour, range
/// checks and thrown errors come from the component rather than from this class.
/// </summary>
internal class MailClientWrapper: IMailConnection
,IMailSession
,ISecureClient
,IDisposable
{
/// <summary>
/// Parameterless form with no handler, so every Report method becomes a no-op for instances built
/// this way.
/// </summary>
public MailClientWrapper():this((IMailEventHandler)null)
{
}
/// <summary>
/// Supplies a handler but no owner; the three-argument constructor then uses this wrapper itself as
/// the owner.
/// </summary>
public MailClientWrapper(IMailEventHandler handler):this(handler, null)
{
}
/// <summary>
/// The only backing object for connection, session, message and certificate state; Dispose sets it
/// back to null.
/// </summary>
SmimeCryptoMessage component=null;
/// <summary>
/// Assigned only in the constructor and never replaced, so a wrapper built without a handler stays
/// silent for its whole lifetime.
/// </summary>
IMailEventHandler eventHandler=null;
public MailClientWrapper(IMailEventHandler handler, object owner)
{
this.eventHandler=handler;
// An EdiException raised anywhere in this block is caught and discarded, so the wrapper is still
// returned, but the remaining defaults after the failing call are not applied; if the
// SmimeCryptoMessage constructor itself throws, the component stays null.
try {
// The component receives this wrapper as its first argument; when owner is null the wrapper is
// also passed as the owner, so the second argument is never null.
this.component=new SmimeCryptoMessage(this, owner==null ? this : owner);
// These defaults call the component directly rather than the wrapper's virtual setters, so
// overrides of SetAuthMethodId, SetSecureOnly and the like in a subclass do not run during
// construction. dWQ(0) is the same call SetAuthMethodId makes, and GetAuthMethodName maps 0 to
// "USER_PASSWORD".
this.component.dWQ(0);
// Same call SetSecureOnly makes, started at false.
this.component.bV(false);
// Same call SetCommandPrefix makes, started with an empty string.
this.component.dWE("");
// Same call SetFolderName makes, so a new wrapper starts with the folder name "Inbox".
this.component.O("Inbox");
// The next two calls match SetSearchFilter and SetSessionKey, both started empty.
this.component.bf("");
this.component.bi("");
// These two calls match SetSessionSecure (false) and SetSessionAddress (empty).
this.component.bh(false);
this.component.bE("");
// Same call SetSessionLog makes, so GetSessionLog on a fresh wrapper reads back whatever the
// component holds after being given the literal "SHA256".
this.component.SetText("SHA256");
this.component.bA("");
// Same call SetSslMode makes; GetSslModeName maps 0 to "AUTOMATIC".
this.component.su(0);
// Same call SetSslNegotiationMode makes; SetSslNegotiationModeName maps "NONE" to 3.
this.component.sD(3);
// Same call SetRetryCount makes, started at 60; GetRetryCount reads through pd(), so the value
// read back depends on the component.
this.component.ddE(60);
// Same call SetLogDirectory makes, started empty.
this.component.bD("");
}
catch(EdiException) {
}
}
/// <summary>
/// Disposes the component once and clears the field, so a second Dispose finds null and does
/// nothing. Members that use the component are not guarded, so calling them after Dispose throws
/// NullReferenceException instead of ClientException.
/// </summary>
public void Dispose()
{
bool missing = this.component==null;
if(!missing) {
this.component.Dispose();
this.component=null;
}
}
/// <summary>
/// Has no try block, so an EdiException from vg() reaches the caller unwrapped, unlike
/// GetAuthMethodName.
/// </summary>
public virtual int GetAuthMethodId()
{
int result = this.component.vg();
return result;
}
/// <summary>
/// Reads the integer through GetAuthMethodId and names it from a fixed table of 0 to 7. For example
/// 2 gives "NTLM" and 7 gives "XOAUTH2"; 8 or -1 reaches the default branch.
/// </summary>
public virtual string GetAuthMethodName()
{
int value;
string result;
try {
value=this.GetAuthMethodId();
switch(value) {
case 0:
result="USER_PASSWORD";
break;
case 1:
result="CRAMMD5";
break;
case 2:
result="NTLM";
break;
case 3:
result="APOP";
break;
case 4:
result="SASLPLAIN";
break;
case 5:
result="SASLDIGEST_MD5";
break;
case 6:
result="KERBEROS";
break;
case 7:
result="XOAUTH2";
break;
default:
// Thrown inside the try so the catch below wraps it; callers therefore see a ClientException for
// an unknown code, never the EdiException.
throw new EdiException("The Enum value '" + value.ToString() + "' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
return result;
}
/// <summary>
/// Passes the integer straight to dWQ with no range check here, so a value outside 0 to 7 is
/// accepted or rejected by the component alone; if accepted, GetAuthMethodName would later throw
/// for it.
/// </summary>
public virtual void SetAuthMethodId(int value)
{
try {
this.component.dWQ(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Uppercases the input before matching, so the match ignores case: "cramMd5" becomes "CRAMMD5" and
/// sets 1. A null value raises an EdiException that the catch turns into a ClientException, and an
/// unknown name does the same; the error text quotes the caller's original spelling, not the
/// uppercased one.
/// </summary>
public virtual void SetAuthMethodName(string value)
{
try {
bool missing=value==null;
if(missing) {
throw new EdiException("The Enum string value can\'t be null.");
}
string name;
name=value.ToUpper();
switch(name) {
case "USER_PASSWORD":
this.SetAuthMethodId(0);
break;
case "CRAMMD5":
this.SetAuthMethodId(1);
break;
case "NTLM":
this.SetAuthMethodId(2);
break;
case "APOP":
this.SetAuthMethodId(3);
break;
case "SASLPLAIN":
this.SetAuthMethodId(4);
break;
case "SASLDIGEST_MD5":
this.SetAuthMethodId(5);
break;
case "KERBEROS":
this.SetAuthMethodId(6);
break;
case "XOAUTH2":
this.SetAuthMethodId(7);
break;
default:
throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Plain forward of dgT() with no exception wrapping.
/// </summary>
public virtual bool IsCompressionEnabled()
{
bool result = this.component.dgT();
return result;
}
/// <summary>
/// Writes the same setting the constructor starts at false.
/// </summary>
public virtual void SetSecureOnly(bool value)
{
try {
this.component.bV(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Builds a new, empty KeyMaterial and hands it to SetCertificate; the GetCertificate-based getters
/// below then read whatever the component stores for that slot.
/// </summary>
public virtual void AddEmptyBodyPart()
{
try {
this.component.SetCertificate(new KeyMaterial());
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Passes the caller's encoded string to the single-string KeyMaterial constructor unchanged.
/// </summary>
public virtual void AddTextBodyPart(string encoded)
{
try {
this.component.SetCertificate(new KeyMaterial(encoded));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Clones the array first, so later writes by the caller to its own array cannot change the bytes
/// given to KeyMaterial; a null array is passed on as null rather than cloned.
/// </summary>
public virtual void AddBinaryBodyPart(byte[] encoded)
{
try {
this.component.SetCertificate(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Store-based overload: storeType, store, password and subject go to KeyMaterial as they are, with
/// no translation of the integer here.
/// </summary>
public virtual void AddHeaderBodyPart(int storeType, string store, string storePassword, string subject)
{
try {
this.component.SetCertificate(new KeyMaterial(storeType, store, storePassword, subject));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Same as the four-argument store form plus a configuration string as fifth argument.
/// </summary>
public virtual void AddFullBodyPart(int storeType, string store, string storePassword, string subject, string configuration)
{
try {
this.component.SetCertificate(new KeyMaterial(storeType, store, storePassword, subject, configuration));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Only the subject bytes are cloned; the store and password strings need no copy because strings
/// are immutable.
/// </summary>
public virtual void AddHeaderBinaryBodyPart(int storeType, string store, string storePassword, byte[] subjectBytes)
{
try {
this.component.SetCertificate(new KeyMaterial(storeType, store, storePassword, subjectBytes != null ? (byte[])subjectBytes.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Here the store itself is a byte array and is cloned, while the subject stays a string.
/// </summary>
public virtual void AddNamedBinaryBodyPart(int storeType, byte[] storeBytes, string storePassword, string subject)
{
try {
this.component.SetCertificate(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subject));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddNamedFullBinaryBodyPart(int storeType, byte[] storeBytes, string storePassword, string subject, string configuration)
{
try {
this.component.SetCertificate(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subject, configuration));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Both arrays are cloned independently, each with its own null check, so either may be null
/// without the other being affected.
/// </summary>
public virtual void AddBinaryPairBodyPart(int storeType, byte[] storeBytes, string storePassword, byte[] subjectBytes)
{
try {
this.component.SetCertificate(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subjectBytes != null ? (byte[])subjectBytes.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Use this before the getters and setters that follow: they call GetCertificate() and dereference
/// the result without a null check, so with no certificate set they throw NullReferenceException
/// rather than ClientException.
/// </summary>
public virtual bool IsCertificateMissing()
{
try {
return this.component.GetCertificate()==null;
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Like the other plain getters on this slot, this has no try block, so an EdiException from the
/// KeyMaterial surfaces unwrapped.
/// </summary>
public virtual string GetCertificateText()
{
string result = this.component.GetCertificate().dWW();
return result;
}
/// <summary>
/// Returns the array as dWW's sibling ddu() gives it; unlike the setters, no Clone is made on the
/// way out.
/// </summary>
public virtual byte[] GetCertificateBytes()
{
byte[] result = this.component.GetCertificate().ddu();
return result;
}
/// <summary>
/// Clones before storing, mirroring AddBinaryBodyPart, so the caller can reuse its array
/// afterwards.
/// </summary>
public virtual void SetCertificateBytes(byte[] value)
{
try {
this.component.GetCertificate().K(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Passes the caller's array with the offset and length through ByteConverter.BQ and hands that
/// result to the same K call the full-array setter uses; any bounds checking happens inside BQ.
/// </summary>
public virtual void SetCertificateSegment(byte[] data, int offset, int length)
{
try {
this.component.GetCertificate().K(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Converts the string with ByteConverter.sQ and stores it through the same K call as the byte
/// setters, so byte and text setters write one shared value.
/// </summary>
public virtual void SetCertificateText(string value)
{
try {
this.component.GetCertificate().K(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificatePath()
{
string result = this.component.GetCertificate().dWi();
return result;
}
public virtual string GetCertificatePassphrase()
{
string result = this.component.GetCertificate().dWm();
return result;
}
/// <summary>
/// Writes the passphrase on the current certificate slot; GetCertificatePassphrase reads it back
/// through dWm().
/// </summary>
public virtual void SetCertificatePassphrase(string value)
{
try {
this.component.GetCertificate().y(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateAlias()
{
string result = this.component.GetCertificate().dih();
return result;
}
public virtual string GetCertificateSubject()
{
string result = this.component.GetCertificate().dik();
return result;
}
public virtual string GetCertificateIssuer()
{
string result = this.component.GetCertificate().diR();
return result;
}
public virtual string GetCertificateSerial()
{
string result = this.component.GetCertificate().dWR();
return result;
}
public virtual string GetCertificateKeySize()
{
string result = this.component.GetCertificate().dWB();
return result;
}
public virtual bool IsCertificateExportable()
{
bool result = this.component.GetCertificate().dWS();
return result;
}
public virtual string GetCertificateNotes()
{
string result = this.component.GetCertificate().dWl();
return result;
}
public virtual string GetCertificateThumbprint()
{
string result = this.component.GetCertificate().dWN();
return result;
}
public virtual string GetCertificateUsage()
{
string result = this.component.GetCertificate().dWx();
return result;
}
/// <summary>
/// The only name-related property on this slot with a setter here; subject, issuer and serial are
/// read-only through this wrapper.
/// </summary>
public virtual void SetCertificateAlias(string value)
{
try {
this.component.GetCertificate().j(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetCertificateVersion()
{
int result = this.component.GetCertificate().dWY();
return result;
}
public virtual string GetCertificateIdentifier()
{
string result = this.component.GetCertificate().dWa();
return result;
}
public virtual string GetCertificateHash()
{
string result = this.component.GetCertificate().dWF();
return result;
}
public virtual byte[] GetCertificatePublicBytes()
{
byte[] result = this.component.GetCertificate().ddS();
return result;
}
/// <summary>
/// Public-key bytes go through H, a separate call from the K used for the main certificate bytes,
/// and are cloned the same way.
/// </summary>
public virtual void SetCertificatePublicBytes(byte[] value)
{
try {
this.component.GetCertificate().H(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Segment form of the public-key setter, built from the same ByteConverter.BQ call as
/// SetCertificateSegment.
/// </summary>
public virtual void SetCertificatePublicSegment(byte[] data, int offset, int length)
{
try {
this.component.GetCertificate().H(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Text form of the public-key setter, converting through ByteConverter.sQ before H.
/// </summary>
public virtual void SetCertificatePublicText(string value)
{
try {
this.component.GetCertificate().H(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateRawText()
{
string result = this.component.GetCertificate().ddB();
return result;
}
/// <summary>
/// Stores the raw text through X, distinct from the K path used by SetCertificateText.
/// </summary>
public virtual void SetCertificateRawText(string value)
{
try {
this.component.GetCertificate().X(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Returns the raw store code; GetCertificateStoreName turns it into a name.
/// </summary>
public virtual int GetCertificateStoreType()
{
int result = this.component.GetCertificate().ddN();
return result;
}
/// <summary>
/// Names codes 0 to 23 and 99 from a fixed table; 24 to 98 and negatives are rejected. For example
/// 3 gives "PFXBLOB" and 99 gives "AUTO", while 30 throws an EdiException that the catch turns into
/// a ClientException.
/// </summary>
public virtual string GetCertificateStoreName()
{
int value;
string result;
try {
value=this.GetCertificateStoreType();
switch(value) {
case 0:
result="USER";
break;
case 1:
result="MACHINE";
break;
case 2:
result="PFXFILE";
break;
case 3:
result="PFXBLOB";
break;
case 4:
result="JKSFILE";
break;
case 5:
result="JKSBLOB";
break;
case 6:
result="PEMKEY_FILE";
break;
case 7:
result="PEMKEY_BLOB";
break;
case 8:
result="PUBLIC_KEY_FILE";
break;
case 9:
result="PUBLIC_KEY_BLOB";
break;
case 10:
result="SSHPUBLIC_KEY_BLOB";
break;
case 11:
result="P7BFILE";
break;
case 12:
result="P7BBLOB";
break;
case 13:
result="SSHPUBLIC_KEY_FILE";
break;
case 14:
result="PPKFILE";
break;
case 15:
result="PPKBLOB";
break;
case 16:
result="XMLFILE";
break;
case 17:
result="XMLBLOB";
break;
case 18:
result="JWKFILE";
break;
case 19:
result="JWKBLOB";
break;
case 20:
result="SECURITY_KEY";
break;
case 21:
result="BCFKSFILE";
break;
case 22:
result="BCFKSBLOB";
break;
case 23:
result="PKCS11";
break;
case 99:
result="AUTO";
break;
default:
// Thrown inside the try, so callers only ever see the ClientException produced by the catch below.
throw new EdiException("The Enum value '" + value.ToString() + "' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
return result;
}
/// <summary>
/// Forwards the integer to n with no check here, so codes that GetCertificateStoreName cannot name
/// may still be stored if the KeyMaterial accepts them.
/// </summary>
public virtual void SetCertificateStoreType(int value)
{
try {
this.component.GetCertificate().n(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Case-insensitive inverse of GetCertificateStoreName: "pemkey_file" uppercases to "PEMKEY_FILE"
/// and sets 6, and "auto" sets 99. Null or unknown names become a ClientException, and the message
/// shows the original input.
/// </summary>
public virtual void SetCertificateStoreName(string value)
{
try {
bool missing=value==null;
if(missing) {
throw new EdiException("The Enum string value can\'t be null.");
}
string name;
name=value.ToUpper();
switch(name) {
case "USER":
this.SetCertificateStoreType(0);
break;
case "MACHINE":
this.SetCertificateStoreType(1);
break;
case "PFXFILE":
this.SetCertificateStoreType(2);
break;
case "PFXBLOB":
this.SetCertificateStoreType(3);
break;
case "JKSFILE":
this.SetCertificateStoreType(4);
break;
case "JKSBLOB":
this.SetCertificateStoreType(5);
break;
case "PEMKEY_FILE":
this.SetCertificateStoreType(6);
break;
case "PEMKEY_BLOB":
this.SetCertificateStoreType(7);
break;
case "PUBLIC_KEY_FILE":
this.SetCertificateStoreType(8);
break;
case "PUBLIC_KEY_BLOB":
this.SetCertificateStoreType(9);
break;
case "SSHPUBLIC_KEY_BLOB":
this.SetCertificateStoreType(10);
break;
case "P7BFILE":
this.SetCertificateStoreType(11);
break;
case "P7BBLOB":
this.SetCertificateStoreType(12);
break;
case "SSHPUBLIC_KEY_FILE":
this.SetCertificateStoreType(13);
break;
case "PPKFILE":
this.SetCertificateStoreType(14);
break;
case "PPKBLOB":
this.SetCertificateStoreType(15);
break;
case "XMLFILE":
this.SetCertificateStoreType(16);
break;
case "XMLBLOB":
this.SetCertificateStoreType(17);
break;
case "JWKFILE":
this.SetCertificateStoreType(18);
break;
case "JWKBLOB":
this.SetCertificateStoreType(19);
break;
case "SECURITY_KEY":
this.SetCertificateStoreType(20);
break;
case "BCFKSFILE":
this.SetCertificateStoreType(21);
break;
case "BCFKSBLOB":
this.SetCertificateStoreType(22);
break;
case "PKCS11":
this.SetCertificateStoreType(23);
break;
case "AUTO":
this.SetCertificateStoreType(99);
break;
default:
throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateContainer()
{
string result = this.component.GetCertificate().dWh();
return result;
}
/// <summary>
/// Container name goes through U on the KeyMaterial; GetCertificateContainer reads it back with
/// dWh().
/// </summary>
public virtual void SetCertificateContainer(string value)
{
try {
this.component.GetCertificate().U(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateProvider()
{
string result = this.component.GetCertificate().dda();
return result;
}
public virtual string GetCertificateKeyName()
{
string result = this.component.GetCertificate().dWo();
return result;
}
public virtual string GetCertificateCurve()
{
string result = this.component.GetCertificate().dWp();
return result;
}
public virtual string GetCertificateSignature()
{
string result = this.component.GetCertificate().dWv();
return result;
}
public virtual string GetCertificateExtension()
{
string result = this.component.GetCertificate().dWz();
return result;
}
public virtual void SetCertificateExtension(string value)
{
try {
this.component.GetCertificate().b(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Flags travel as a plain integer in both directions; no bits are interpreted in this class.
/// </summary>
public virtual int GetCertificateFlags()
{
int result = this.component.GetCertificate().dim();
return result;
}
public virtual void SetCertificateFlags(int value)
{
try {
this.component.GetCertificate().nV(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateOptions()
{
string result = this.component.GetCertificate().did();
return result;
}
/// <summary>
/// Calls U on the component itself, not on a KeyMaterial, even though the same method name is used
/// by SetCertificateContainer.
/// </summary>
public virtual void SetSessionName(string value)
{
try {
this.component.U(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Forward of po() without exception wrapping, like the other simple boolean getters.
/// </summary>
public virtual bool IsConnected()
{
bool result = this.component.po();
return result;
}
public virtual void SetKeepAlive(bool value)
{
try {
this.component.dWd(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Timeout is a long in both directions; the setter passes it to L unchanged.
/// </summary>
public virtual long GetTimeout()
{
long result = this.component.dig();
return result;
}
public virtual void SetTimeout(long value)
{
try {
this.component.L(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Creates a fresh ResetRequest on every call and passes it to wR; no request object is reused
/// between calls.
/// </summary>
public virtual void SendResetRequest()
{
try {
this.component.wR(new ResetRequest());
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Check this before the proxy accessors below: they call Uy() and dereference it directly, so a
/// null result turns into NullReferenceException.
/// </summary>
public virtual bool IsProxyMissing()
{
try {
return this.component.Uy()==null;
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual bool IsProxyEnabled()
{
bool result = this.component.Uy().M();
return result;
}
public virtual void SetProxyEnabled(bool value)
{
try {
this.component.Uy().D(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Raw proxy code from Uy(); GetProxyTypeName maps it to text.
/// </summary>
public virtual int GetProxyType()
{
int result = this.component.Uy().K();
return result;
}
/// <summary>
/// Codes 0 to 3 and 10 have names; 4 to 9 are rejected. For example 3 gives "SOCKS5" and 10 gives
/// "SOCKS4A", while 5 ends as a ClientException.
/// </summary>
public virtual string GetProxyTypeName()
{
int value;
string result;
try {
value=this.GetProxyType();
switch(value) {
case 0:
result="NONE";
break;
case 1:
result="TUNNEL";
break;
case 2:
result="SOCKS4";
break;
case 3:
result="SOCKS5";
break;
case 10:
result="SOCKS4A";
break;
default:
throw new EdiException("The Enum value '" + value.ToString() + "' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
return result;
}
public virtual void SetProxyType(int value)
{
try {
this.component.Uy().K(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Uppercases before matching, so "socks4a" sets 10 and "tunnel" sets 1; null or unknown names
/// raise a ClientException.
/// </summary>
public virtual void SetProxyTypeName(string value)
{
try {
bool missing=value==null;
if(missing) {
throw new EdiException("The Enum string value can\'t be null.");
}
string name;
name=value.ToUpper();
switch(name) {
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
throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetProxyHost()
{
string result = this.component.Uy().f();
return result;
}
/// <summary>
/// Proxy host, user, port and password each map to their own call on the object from Uy(), all of
/// which need that object to be non-null.
/// </summary>
public virtual void SetProxyHost(string value)
{
try {
this.component.Uy().n(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetProxyUser()
{
string result = this.component.Uy().L();
return result;
}
public virtual void SetProxyUser(string value)
{
try {
this.component.Uy().G(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetProxyPort()
{
int result = this.component.Uy().t();
return result;
}
public virtual void SetProxyPort(int value)
{
try {
this.component.Uy().c(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetProxyPassword()
{
string result = this.component.Uy().b();
return result;
}
/// <summary>
/// The password string is handed over as it is; nothing in this class copies or clears it.
/// </summary>
public virtual void SetProxyPassword(string value)
{
try {
this.component.Uy().I(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Login state comes from dhh(); LogIn and LogOut below change the component through other calls,
/// so this reflects whatever state the component keeps.
/// </summary>
public virtual bool IsLoggedIn()
{
bool result = this.component.dhh();
return result;
}
public virtual string GetLastResponse()
{
string result = this.component.zm();
return result;
}
public virtual string GetLastError()
{
string result = this.component.vh();
return result;
}
/// <summary>
/// Same call the constructor uses to start the prefix at an empty string.
/// </summary>
public virtual void SetCommandPrefix(string value)
{
try {
this.component.dWE(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetServerBanner()
{
string result = this.component.pY();
return result;
}
/// <summary>
/// Host name goes to ddv with no format check in this class.
/// </summary>
public virtual void SetHostName(string value)
{
try {
this.component.ddv(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Calls dih() on the component itself; the same method name on a KeyMaterial backs
/// GetCertificateAlias, but here it is the component's own member.
/// </summary>
public virtual string GetFolderAlias()
{
string result = this.component.dih();
return result;
}
/// <summary>
/// Same call the constructor uses to set "Inbox".
/// </summary>
public virtual void SetFolderName(string value)
{
try {
this.component.O(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetFolderSubject()
{
string result = this.component.dik();
return result;
}
/// <summary>
/// Indexes the list returned by diN() and casts the element to HeaderField; an element of another
/// type throws InvalidCastException, and an out-of-range index fails according to that list,
/// neither caught here.
/// </summary>
public virtual string GetFieldName(int index)
{
string result = ((HeaderField)this.component.diN()[index]).M();
return result;
}
/// <summary>
/// Same indexing and cast as GetFieldName, reading the value through G().
/// </summary>
public virtual string GetFieldValue(int index)
{
string result = ((HeaderField)this.component.diN()[index]).G();
return result;
}
public virtual string GetFieldKind(int index)
{
string result = ((HeaderField)this.component.diN()[index]).r();
return result;
}
/// <summary>
/// Count from diE(); this class does not tie it to the lengths of the indexed lists.
/// </summary>
public virtual int GetMessageCount()
{
int result = this.component.diE();
return result;
}
/// <summary>
/// Passes the number to Z as given; no bounds check against GetMessageCount here.
/// </summary>
public virtual void SelectMessage(int value)
{
try {
this.component.Z(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetMessageSubject()
{
string result = this.component.diu();
return result;
}
/// <summary>
/// Same call the constructor uses to start the filter empty.
/// </summary>
public virtual void SetSearchFilter(string value)
{
try {
this.component.bf(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Returns dhR()'s array without cloning it.
/// </summary>
public virtual byte[] GetMessageBody()
{
byte[] result = this.component.dhR();
return result;
}
public virtual void SetMessageBody(byte[] value)
{
try {
this.component.@if(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetMessageBodySegment(byte[] data, int offset, int length)
{
try {
this.component.@if(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetMessageBodyText(string value)
{
try {
this.component.@if(TextCodec2.V(value, this.component.ov()));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetMessageSender()
{
string result = this.component.diC();
return result;
}
public virtual string GetMessageRecipient()
{
string result = this.component.diJ();
return result;
}
public virtual int GetMessageSize()
{
int result = this.component.dix();
return result;
}
public virtual string GetMessageDate()
{
string result = this.component.diY();
return result;
}
public virtual string GetMessageId()
{
string result = this.component.dia();
return result;
}
/// <summary>
/// The boolean comes from the component's VerifySignature() call, forwarded with no exception
/// wrapping.
/// </summary>
public virtual bool IsMessageRead()
{
bool result = this.component.VerifySignature();
return result;
}
/// <summary>
/// Flag text from diF(); SetMessageFlag writes through bb.
/// </summary>
public virtual string GetMessageFlag()
{
string result = this.component.diF();
return result;
}
public virtual void SetMessageFlag(string value)
{
try {
this.component.bb(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetMessageHeader()
{
string result = this.component.dio();
return result;
}
/// <summary>
/// Reads the element at index from dip() as an AttachmentItem; a bad cast or index is not caught.
/// </summary>
public virtual string GetAttributeValue(int index)
{
string result = ((AttachmentItem)this.component.dip()[index]).G();
return result;
}
/// <summary>
/// The cast and indexing sit inside the try, but only EdiException is caught, so an
/// InvalidCastException still reaches the caller unwrapped.
/// </summary>
public virtual void SetAttributeValue(int index, string value)
{
try {
((AttachmentItem)this.component.dip()[index]).A(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Name from r() on the same AttachmentItem list used by GetAttributeValue.
/// </summary>
public virtual string GetAttributeName(int index)
{
string result = ((AttachmentItem)this.component.dip()[index]).r();
return result;
}
public virtual void SetAttributeName(int index, string value)
{
try {
((AttachmentItem)this.component.dip()[index]).b(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetMailbox()
{
string result = this.component.div();
return result;
}
/// <summary>
/// Mailbox goes out through bp and is read back with div(); GetMailboxPath reads a separate value
/// from diz().
/// </summary>
public virtual void SetMailbox(string value)
{
try {
this.component.bp(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetMailboxPath()
{
string result = this.component.diz();
return result;
}
/// <summary>
/// This family indexes a different list, diT(), whose elements are cast to AttributeEntry2; the
/// index is not shared with the dip() list above.
/// </summary>
public virtual string GetAttributeLabel(int index)
{
string result = ((AttributeEntry2)this.component.diT()[index]).n();
return result;
}
public virtual string GetAttributeCaption(int index)
{
string result = ((AttributeEntry2)this.component.diT()[index]).f();
return result;
}
public virtual string GetAttributeTitle(int index)
{
string result = ((AttributeEntry2)this.component.diT()[index]).V();
return result;
}
public virtual string GetAttributeDescription(int index)
{
string result = ((AttributeEntry2)this.component.diT()[index]).c();
return result;
}
/// <summary>
/// Size is a long taken from I() on the same AttributeEntry2 element.
/// </summary>
public virtual long GetAttributeSize(int index)
{
long result = ((AttributeEntry2)this.component.diT()[index]).I();
return result;
}
public virtual string GetAttributeKind(int index)
{
string result = ((AttributeEntry2)this.component.diT()[index]).M();
return result;
}
public virtual string GetQuotaText()
{
string result = this.component.dgm();
return result;
}
public virtual string GetQuotaLabel()
{
string result = this.component.dgd();
return result;
}
/// <summary>
/// Recipient accessors index diS() and cast to RecipientEntry; each call re-reads the list rather
/// than caching an element.
/// </summary>
public virtual string GetRecipientName(int index)
{
string result = ((RecipientEntry)this.component.diS()[index]).G();
return result;
}
public virtual string GetRecipientAddress(int index)
{
string result = ((RecipientEntry)this.component.diS()[index]).e();
return result;
}
public virtual string GetRecipientDisplay(int index)
{
string result = ((RecipientEntry)this.component.diS()[index]).b();
return result;
}
public virtual string GetRecipientGroup(int index)
{
string result = ((RecipientEntry)this.component.diS()[index]).y();
return result;
}
public virtual string GetRecipientRole(int index)
{
string result = ((RecipientEntry)this.component.diS()[index]).A();
return result;
}
public virtual string GetRecipientStatus(int index)
{
string result = ((RecipientEntry)this.component.diS()[index]).X();
return result;
}
public virtual string GetRecipientKind(int index)
{
string result = ((RecipientEntry)this.component.diS()[index]).M();
return result;
}
public virtual string GetRecipientReference(int index)
{
string result = ((RecipientEntry)this.component.diS()[index]).O();
return result;
}
/// <summary>
/// Recipient size is returned as a long from I().
/// </summary>
public virtual long GetRecipientSize(int index)
{
long result = ((RecipientEntry)this.component.diS()[index]).I();
return result;
}
/// <summary>
/// Settings accessors index diR() and cast to SettingsItem; getters are unwrapped and setters wrap
/// EdiException.
/// </summary>
public virtual string GetOptionValue(int index)
{
string result = ((SettingsItem)this.component.diR()[index]).dWh();
return result;
}
public virtual void SetOptionValue(int index, string value)
{
try {
((SettingsItem)this.component.diR()[index]).O(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetOptionName(int index)
{
string result = ((SettingsItem)this.component.diR()[index]).dWg();
return result;
}
public virtual void SetOptionName(int index, string value)
{
try {
((SettingsItem)this.component.diR()[index]).j(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetOptionLabel(int index)
{
string result = ((SettingsItem)this.component.diR()[index]).dWk();
return result;
}
public virtual void SetOptionLabel(int index, string value)
{
try {
((SettingsItem)this.component.diR()[index]).I(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Despite the parameter also being an index, the returned integer is a value read from the item
/// through dWR(), not its position in the list.
/// </summary>
public virtual int GetOptionIndex(int index)
{
int result = ((SettingsItem)this.component.diR()[index]).dWR();
return result;
}
/// <summary>
/// The first argument selects the SettingsItem and the second is written into it through c.
/// </summary>
public virtual void SetOptionIndex(int index, int value)
{
try {
((SettingsItem)this.component.diR()[index]).c(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Token, key and secret are read from three separate component calls with no caching here.
/// </summary>
public virtual string GetSessionToken()
{
string result = this.component.dgW();
return result;
}
public virtual string GetSessionKey()
{
string result = this.component.dgi();
return result;
}
public virtual string GetSessionSecret()
{
string result = this.component.dgg();
return result;
}
/// <summary>
/// Same call the constructor uses to start the key empty.
/// </summary>
public virtual void SetSessionKey(string value)
{
try {
this.component.bi(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// The result is whatever the component's Decrypt() returns, forwarded without exception wrapping.
/// </summary>
public virtual bool IsSessionActive()
{
bool result = this.component.Decrypt();
return result;
}
public virtual long GetSessionTimestamp()
{
long result = this.component.dgh();
return result;
}
public virtual string GetSessionLabel()
{
string result = this.component.dgk();
return result;
}
public virtual string GetSessionRealm()
{
string result = this.component.dgR();
return result;
}
public virtual void SetSessionRealm(string value)
{
try {
this.component.bK(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual bool IsSessionSecure()
{
bool result = this.component.dgS();
return result;
}
/// <summary>
/// Same call the constructor uses to start this flag at false.
/// </summary>
public virtual void SetSessionSecure(bool value)
{
try {
this.component.bh(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetSessionAddress()
{
string result = this.component.dgB();
return result;
}
/// <summary>
/// Same call the constructor uses to start the address empty.
/// </summary>
public virtual void SetSessionAddress(string value)
{
try {
this.component.bE(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual bool IsSessionTrusted()
{
bool result = this.component.diW();
return result;
}
/// <summary>
/// Writes through G; IsSessionTrusted reads through diW().
/// </summary>
public virtual void SetSessionTrusted(bool value)
{
try {
this.component.G(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetSessionPort()
{
int result = this.component.dgN();
return result;
}
/// <summary>
/// Header parts go to SetSigner instead of SetCertificate; the overloads that follow match the
/// body-part ones, including cloning every byte array argument.
/// </summary>
public virtual void AddEmptyHeaderPart()
{
try {
this.component.SetSigner(new KeyMaterial());
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddTextHeaderPart(string encoded)
{
try {
this.component.SetSigner(new KeyMaterial(encoded));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Clones the encoded bytes, with null passed on unchanged.
/// </summary>
public virtual void AddBinaryHeaderPart(byte[] encoded)
{
try {
this.component.SetSigner(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddRawHeaderPart(int storeType, string store, string storePassword, string subject)
{
try {
this.component.SetSigner(new KeyMaterial(storeType, store, storePassword, subject));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddFullHeaderPart(int storeType, string store, string storePassword, string subject, string configuration)
{
try {
this.component.SetSigner(new KeyMaterial(storeType, store, storePassword, subject, configuration));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Only the subject bytes are cloned; store and password are strings.
/// </summary>
public virtual void AddRawBinaryHeaderPart(int storeType, string store, string storePassword, byte[] subjectBytes)
{
try {
this.component.SetSigner(new KeyMaterial(storeType, store, storePassword, subjectBytes != null ? (byte[])subjectBytes.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddNamedBinaryHeaderPart(int storeType, byte[] storeBytes, string storePassword, string subject)
{
try {
this.component.SetSigner(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subject));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddNamedFullBinaryHeaderPart(int storeType, byte[] storeBytes, string storePassword, string subject, string configuration)
{
try {
this.component.SetSigner(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subject, configuration));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Both the store bytes and subject bytes are cloned separately.
/// </summary>
public virtual void AddBinaryPairHeaderPart(int storeType, byte[] storeBytes, string storePassword, byte[] subjectBytes)
{
try {
this.component.SetSigner(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subjectBytes != null ? (byte[])subjectBytes.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// The ServerCertificate accessors below all read GetSigner() and dereference it, so check this
/// first.
/// </summary>
public virtual bool IsServerCertificateMissing()
{
try {
return this.component.GetSigner()==null;
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Same pattern as the GetCertificate getters but on the GetSigner() slot: unwrapped reads, wrapped
/// writes, cloned byte input.
/// </summary>
public virtual string GetServerCertificateText()
{
string result = this.component.GetSigner().dWW();
return result;
}
public virtual byte[] GetServerCertificateBytes()
{
byte[] result = this.component.GetSigner().ddu();
return result;
}
/// <summary>
/// Clones the input before K, so the stored bytes are isolated from the caller's array.
/// </summary>
public virtual void SetServerCertificateBytes(byte[] value)
{
try {
this.component.GetSigner().K(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Slice form through ByteConverter.BQ, stored with the same K call.
/// </summary>
public virtual void SetServerCertificateSegment(byte[] data, int offset, int length)
{
try {
this.component.GetSigner().K(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Text form through ByteConverter.sQ, stored with the same K call as the byte forms.
/// </summary>
public virtual void SetServerCertificateText(string value)
{
try {
this.component.GetSigner().K(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetServerCertificatePath()
{
string result = this.component.GetSigner().dWi();
return result;
}
public virtual string GetServerCertificatePassphrase()
{
string result = this.component.GetSigner().dWm();
return result;
}
public virtual void SetServerCertificatePassphrase(string value)
{
try {
this.component.GetSigner().y(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetServerCertificateAlias()
{
string result = this.component.GetSigner().dih();
return result;
}
public virtual string GetServerCertificateSubject()
{
string result = this.component.GetSigner().dik();
return result;
}
public virtual string GetServerCertificateIssuer()
{
string result = this.component.GetSigner().diR();
return result;
}
public virtual string GetServerCertificateSerial()
{
string result = this.component.GetSigner().dWR();
return result;
}
public virtual string GetServerCertificateKeySize()
{
string result = this.component.GetSigner().dWB();
return result;
}
public virtual bool IsServerCertificateExportable()
{
bool result = this.component.GetSigner().dWS();
return result;
}
public virtual string GetServerCertificateNotes()
{
string result = this.component.GetSigner().dWl();
return result;
}
public virtual string GetServerCertificateThumbprint()
{
string result = this.component.GetSigner().dWN();
return result;
}
public virtual string GetServerCertificateUsage()
{
string result = this.component.GetSigner().dWx();
return result;
}
public virtual void SetServerCertificateAlias(string value)
{
try {
this.component.GetSigner().j(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetServerCertificateVersion()
{
int result = this.component.GetSigner().dWY();
return result;
}
public virtual string GetServerCertificateIdentifier()
{
string result = this.component.GetSigner().dWa();
return result;
}
public virtual string GetServerCertificateHash()
{
string result = this.component.GetSigner().dWF();
return result;
}
public virtual byte[] GetServerCertificatePublicBytes()
{
byte[] result = this.component.GetSigner().ddS();
return result;
}
/// <summary>
/// Public-key bytes use H on the signer slot and are cloned first.
/// </summary>
public virtual void SetServerCertificatePublicBytes(byte[] value)
{
try {
this.component.GetSigner().H(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetServerCertificatePublicSegment(byte[] data, int offset, int length)
{
try {
this.component.GetSigner().H(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetServerCertificatePublicText(string value)
{
try {
this.component.GetSigner().H(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetServerCertificateRawText()
{
string result = this.component.GetSigner().ddB();
return result;
}
public virtual void SetServerCertificateRawText(string value)
{
try {
this.component.GetSigner().X(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Raw code read from the signer slot through ddN().
/// </summary>
public virtual int GetServerCertificateStoreType()
{
int result = this.component.GetSigner().ddN();
return result;
}
/// <summary>
/// Same table as GetCertificateStoreName, applied to the GetSigner() slot: 0 to 23 and 99 are
/// named, so 14 gives "PPKFILE" and 40 gives a ClientException.
/// </summary>
public virtual string GetServerCertificateStoreName()
{
int value;
string result;
try {
value=this.GetServerCertificateStoreType();
switch(value) {
case 0:
result="USER";
break;
case 1:
result="MACHINE";
break;
case 2:
result="PFXFILE";
break;
case 3:
result="PFXBLOB";
break;
case 4:
result="JKSFILE";
break;
case 5:
result="JKSBLOB";
break;
case 6:
result="PEMKEY_FILE";
break;
case 7:
result="PEMKEY_BLOB";
break;
case 8:
result="PUBLIC_KEY_FILE";
break;
case 9:
result="PUBLIC_KEY_BLOB";
break;
case 10:
result="SSHPUBLIC_KEY_BLOB";
break;
case 11:
result="P7BFILE";
break;
case 12:
result="P7BBLOB";
break;
case 13:
result="SSHPUBLIC_KEY_FILE";
break;
case 14:
result="PPKFILE";
break;
case 15:
result="PPKBLOB";
break;
case 16:
result="XMLFILE";
break;
case 17:
result="XMLBLOB";
break;
case 18:
result="JWKFILE";
break;
case 19:
result="JWKBLOB";
break;
case 20:
result="SECURITY_KEY";
break;
case 21:
result="BCFKSFILE";
break;
case 22:
result="BCFKSBLOB";
break;
case 23:
result="PKCS11";
break;
case 99:
result="AUTO";
break;
default:
throw new EdiException("The Enum value '" + value.ToString() + "' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
return result;
}
public virtual void SetServerCertificateStoreType(int value)
{
try {
this.component.GetSigner().n(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Case-insensitive mapping onto SetServerCertificateStoreType; "jwkblob" sets 19, and null or
/// unknown text gives a ClientException.
/// </summary>
public virtual void SetServerCertificateStoreName(string value)
{
try {
bool missing=value==null;
if(missing) {
throw new EdiException("The Enum string value can\'t be null.");
}
string name;
name=value.ToUpper();
switch(name) {
case "USER":
this.SetServerCertificateStoreType(0);
break;
case "MACHINE":
this.SetServerCertificateStoreType(1);
break;
case "PFXFILE":
this.SetServerCertificateStoreType(2);
break;
case "PFXBLOB":
this.SetServerCertificateStoreType(3);
break;
case "JKSFILE":
this.SetServerCertificateStoreType(4);
break;
case "JKSBLOB":
this.SetServerCertificateStoreType(5);
break;
case "PEMKEY_FILE":
this.SetServerCertificateStoreType(6);
break;
case "PEMKEY_BLOB":
this.SetServerCertificateStoreType(7);
break;
case "PUBLIC_KEY_FILE":
this.SetServerCertificateStoreType(8);
break;
case "PUBLIC_KEY_BLOB":
this.SetServerCertificateStoreType(9);
break;
case "SSHPUBLIC_KEY_BLOB":
this.SetServerCertificateStoreType(10);
break;
case "P7BFILE":
this.SetServerCertificateStoreType(11);
break;
case "P7BBLOB":
this.SetServerCertificateStoreType(12);
break;
case "SSHPUBLIC_KEY_FILE":
this.SetServerCertificateStoreType(13);
break;
case "PPKFILE":
this.SetServerCertificateStoreType(14);
break;
case "PPKBLOB":
this.SetServerCertificateStoreType(15);
break;
case "XMLFILE":
this.SetServerCertificateStoreType(16);
break;
case "XMLBLOB":
this.SetServerCertificateStoreType(17);
break;
case "JWKFILE":
this.SetServerCertificateStoreType(18);
break;
case "JWKBLOB":
this.SetServerCertificateStoreType(19);
break;
case "SECURITY_KEY":
this.SetServerCertificateStoreType(20);
break;
case "BCFKSFILE":
this.SetServerCertificateStoreType(21);
break;
case "BCFKSBLOB":
this.SetServerCertificateStoreType(22);
break;
case "PKCS11":
this.SetServerCertificateStoreType(23);
break;
case "AUTO":
this.SetServerCertificateStoreType(99);
break;
default:
throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetServerCertificateContainer()
{
string result = this.component.GetSigner().dWh();
return result;
}
public virtual void SetServerCertificateContainer(string value)
{
try {
this.component.GetSigner().U(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetServerCertificateProvider()
{
string result = this.component.GetSigner().dda();
return result;
}
public virtual string GetServerCertificateKeyName()
{
string result = this.component.GetSigner().dWo();
return result;
}
public virtual string GetServerCertificateCurve()
{
string result = this.component.GetSigner().dWp();
return result;
}
public virtual string GetServerCertificateSignature()
{
string result = this.component.GetSigner().dWv();
return result;
}
public virtual string GetServerCertificateExtension()
{
string result = this.component.GetSigner().dWz();
return result;
}
public virtual void SetServerCertificateExtension(string value)
{
try {
this.component.GetSigner().b(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetServerCertificateFlags()
{
int result = this.component.GetSigner().dim();
return result;
}
public virtual void SetServerCertificateFlags(int value)
{
try {
this.component.GetSigner().nV(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetServerCertificateOptions()
{
string result = this.component.GetSigner().did();
return result;
}
/// <summary>
/// Chain accessors index GetCertificateChain() and cast to KeyMaterial, giving the same
/// per-certificate properties as the single slots but chosen by position.
/// </summary>
public virtual string GetCertificateTextAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWW();
return result;
}
public virtual byte[] GetCertificateBytesAt(int index)
{
byte[] result = ((KeyMaterial)this.component.GetCertificateChain()[index]).ddu();
return result;
}
/// <summary>
/// Decodes the certificate bytes with TextCodec2.n and the component's ov() value; unlike the plain
/// chain getters this one sits in a try, so its EdiException becomes a ClientException.
/// </summary>
public virtual string GetCertificateDecodedAt(int index)
{
try {
return TextCodec2.n(((KeyMaterial)this.component.GetCertificateChain()[index]).ddu(), this.component.ov());
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Clones the new bytes before storing them on the chain element, with null passed through.
/// </summary>
public virtual void SetCertificateBytesAt(int index, byte[] value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).K(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Slice form through ByteConverter.BQ for the chain element at index.
/// </summary>
public virtual void SetCertificateSegmentAt(int index, byte[] data, int offset, int length)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).K(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetCertificateTextAt(int index, string value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).K(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificatePathAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWi();
return result;
}
public virtual string GetCertificatePassphraseAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWm();
return result;
}
public virtual void SetCertificatePassphraseAt(int index, string value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).y(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateAliasAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dih();
return result;
}
public virtual string GetCertificateSubjectAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dik();
return result;
}
public virtual string GetCertificateIssuerAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).diR();
return result;
}
public virtual string GetCertificateSerialAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWR();
return result;
}
public virtual string GetCertificateKeySizeAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWB();
return result;
}
public virtual bool IsCertificateExportableAt(int index)
{
bool result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWS();
return result;
}
public virtual string GetCertificateNotesAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWl();
return result;
}
public virtual string GetCertificateThumbprintAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWN();
return result;
}
public virtual string GetCertificateUsageAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWx();
return result;
}
public virtual void SetCertificateAliasAt(int index, string value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).j(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetCertificateVersionAt(int index)
{
int result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWY();
return result;
}
public virtual string GetCertificateIdentifierAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWa();
return result;
}
public virtual string GetCertificateHashAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWF();
return result;
}
public virtual byte[] GetCertificatePublicBytesAt(int index)
{
byte[] result = ((KeyMaterial)this.component.GetCertificateChain()[index]).ddS();
return result;
}
/// <summary>
/// Decodes the public-key bytes from ddS() the same way GetCertificateDecodedAt decodes ddu(), with
/// the same exception wrapping.
/// </summary>
public virtual string GetCertificateDecodedPublicAt(int index)
{
try {
return TextCodec2.n(((KeyMaterial)this.component.GetCertificateChain()[index]).ddS(), this.component.ov());
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Public-key bytes for the chain element are cloned before H.
/// </summary>
public virtual void SetCertificatePublicBytesAt(int index, byte[] value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).H(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetCertificatePublicSegmentAt(int index, byte[] data, int offset, int length)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).H(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetCertificatePublicTextAt(int index, string value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).H(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateRawTextAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).ddB();
return result;
}
public virtual void SetCertificateRawTextAt(int index, string value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).X(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetCertificateStoreTypeAt(int index)
{
int result = ((KeyMaterial)this.component.GetCertificateChain()[index]).ddN();
return result;
}
/// <summary>
/// Writes the integer code straight through n; this chain form has no name-based counterpart in
/// this class.
/// </summary>
public virtual void SetCertificateStoreTypeAt(int index, int value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).n(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateContainerAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWh();
return result;
}
public virtual void SetCertificateContainerAt(int index, string value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).U(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateProviderAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dda();
return result;
}
public virtual string GetCertificateKeyNameAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWo();
return result;
}
public virtual string GetCertificateCurveAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWp();
return result;
}
public virtual string GetCertificateSignatureAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWv();
return result;
}
public virtual string GetCertificateExtensionAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dWz();
return result;
}
public virtual void SetCertificateExtensionAt(int index, string value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).b(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetCertificateFlagsAt(int index)
{
int result = ((KeyMaterial)this.component.GetCertificateChain()[index]).dim();
return result;
}
public virtual void SetCertificateFlagsAt(int index, int value)
{
try {
((KeyMaterial)this.component.GetCertificateChain()[index]).nV(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetCertificateOptionsAt(int index)
{
string result = ((KeyMaterial)this.component.GetCertificateChain()[index]).did();
return result;
}
/// <summary>
/// Reads through GetText(), the counterpart of the SetText call the constructor makes.
/// </summary>
public virtual string GetSessionLog()
{
string result = this.component.GetText();
return result;
}
/// <summary>
/// Writes through SetText, overwriting the value set at construction.
/// </summary>
public virtual void SetSessionLog(string value)
{
try {
this.component.SetText(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Log path read through dgQ(); the setter writes through bA, which the constructor starts empty.
/// </summary>
public virtual string GetSessionLogPath()
{
string result = this.component.dgQ();
return result;
}
public virtual void SetSessionLogPath(string value)
{
try {
this.component.bA(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Attachment parts go to ddY; the overloads mirror the body and header forms, including the
/// cloning of byte arrays.
/// </summary>
public virtual void AddEmptyAttachmentPart()
{
try {
this.component.ddY(new KeyMaterial());
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddTextAttachmentPart(string encoded)
{
try {
this.component.ddY(new KeyMaterial(encoded));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddBinaryAttachmentPart(byte[] encoded)
{
try {
this.component.ddY(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddRawAttachmentPart(int storeType, string store, string storePassword, string subject)
{
try {
this.component.ddY(new KeyMaterial(storeType, store, storePassword, subject));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddFullAttachmentPart(int storeType, string store, string storePassword, string subject, string configuration)
{
try {
this.component.ddY(new KeyMaterial(storeType, store, storePassword, subject, configuration));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddRawBinaryAttachmentPart(int storeType, string store, string storePassword, byte[] subjectBytes)
{
try {
this.component.ddY(new KeyMaterial(storeType, store, storePassword, subjectBytes != null ? (byte[])subjectBytes.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddNamedBinaryAttachmentPart(int storeType, byte[] storeBytes, string storePassword, string subject)
{
try {
this.component.ddY(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subject));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddNamedFullBinaryAttachmentPart(int storeType, byte[] storeBytes, string storePassword, string subject, string configuration)
{
try {
this.component.ddY(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subject, configuration));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddBinaryPairAttachmentPart(int storeType, byte[] storeBytes, string storePassword, byte[] subjectBytes)
{
try {
this.component.ddY(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subjectBytes != null ? (byte[])subjectBytes.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// The SignerCertificate accessors below all read pu() and dereference it, so check this before
/// calling them.
/// </summary>
public virtual bool IsSignerCertificateMissing()
{
try {
return this.component.pu()==null;
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetSignerCertificateText()
{
string result = this.component.pu().dWW();
return result;
}
public virtual byte[] GetSignerCertificateBytes()
{
byte[] result = this.component.pu().ddu();
return result;
}
/// <summary>
/// Clones before K on the pu() slot.
/// </summary>
public virtual void SetSignerCertificateBytes(byte[] value)
{
try {
this.component.pu().K(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetSignerCertificateSegment(byte[] data, int offset, int length)
{
try {
this.component.pu().K(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetSignerCertificateText(string value)
{
try {
this.component.pu().K(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetSignerCertificatePath()
{
string result = this.component.pu().dWi();
return result;
}
public virtual string GetSignerCertificatePassphrase()
{
string result = this.component.pu().dWm();
return result;
}
public virtual void SetSignerCertificatePassphrase(string value)
{
try {
this.component.pu().y(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetSignerCertificateAlias()
{
string result = this.component.pu().dih();
return result;
}
public virtual string GetSignerCertificateSubject()
{
string result = this.component.pu().dik();
return result;
}
public virtual string GetSignerCertificateIssuer()
{
string result = this.component.pu().diR();
return result;
}
public virtual string GetSignerCertificateSerial()
{
string result = this.component.pu().dWR();
return result;
}
public virtual string GetSignerCertificateKeySize()
{
string result = this.component.pu().dWB();
return result;
}
public virtual bool IsSignerCertificateExportable()
{
bool result = this.component.pu().dWS();
return result;
}
public virtual string GetSignerCertificateNotes()
{
string result = this.component.pu().dWl();
return result;
}
public virtual string GetSignerCertificateThumbprint()
{
string result = this.component.pu().dWN();
return result;
}
public virtual string GetSignerCertificateUsage()
{
string result = this.component.pu().dWx();
return result;
}
public virtual void SetSignerCertificateAlias(string value)
{
try {
this.component.pu().j(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetSignerCertificateVersion()
{
int result = this.component.pu().dWY();
return result;
}
public virtual string GetSignerCertificateIdentifier()
{
string result = this.component.pu().dWa();
return result;
}
public virtual string GetSignerCertificateHash()
{
string result = this.component.pu().dWF();
return result;
}
public virtual byte[] GetSignerCertificatePublicBytes()
{
byte[] result = this.component.pu().ddS();
return result;
}
public virtual void SetSignerCertificatePublicBytes(byte[] value)
{
try {
this.component.pu().H(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetSignerCertificatePublicSegment(byte[] data, int offset, int length)
{
try {
this.component.pu().H(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetSignerCertificatePublicText(string value)
{
try {
this.component.pu().H(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetSignerCertificateRawText()
{
string result = this.component.pu().ddB();
return result;
}
public virtual void SetSignerCertificateRawText(string value)
{
try {
this.component.pu().X(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetSignerCertificateStoreType()
{
int result = this.component.pu().ddN();
return result;
}
/// <summary>
/// Same store-code table applied to pu(): 0 to 23 and 99 named, so 21 gives "BCFKSFILE" and 24
/// gives a ClientException.
/// </summary>
public virtual string GetSignerCertificateStoreName()
{
int value;
string result;
try {
value=this.GetSignerCertificateStoreType();
switch(value) {
case 0:
result="USER";
break;
case 1:
result="MACHINE";
break;
case 2:
result="PFXFILE";
break;
case 3:
result="PFXBLOB";
break;
case 4:
result="JKSFILE";
break;
case 5:
result="JKSBLOB";
break;
case 6:
result="PEMKEY_FILE";
break;
case 7:
result="PEMKEY_BLOB";
break;
case 8:
result="PUBLIC_KEY_FILE";
break;
case 9:
result="PUBLIC_KEY_BLOB";
break;
case 10:
result="SSHPUBLIC_KEY_BLOB";
break;
case 11:
result="P7BFILE";
break;
case 12:
result="P7BBLOB";
break;
case 13:
result="SSHPUBLIC_KEY_FILE";
break;
case 14:
result="PPKFILE";
break;
case 15:
result="PPKBLOB";
break;
case 16:
result="XMLFILE";
break;
case 17:
result="XMLBLOB";
break;
case 18:
result="JWKFILE";
break;
case 19:
result="JWKBLOB";
break;
case 20:
result="SECURITY_KEY";
break;
case 21:
result="BCFKSFILE";
break;
case 22:
result="BCFKSBLOB";
break;
case 23:
result="PKCS11";
break;
case 99:
result="AUTO";
break;
default:
throw new EdiException("The Enum value '" + value.ToString() + "' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
return result;
}
public virtual void SetSignerCertificateStoreType(int value)
{
try {
this.component.pu().n(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Uppercases then maps onto SetSignerCertificateStoreType; "pkcs11" sets 23.
/// </summary>
public virtual void SetSignerCertificateStoreName(string value)
{
try {
bool missing=value==null;
if(missing) {
throw new EdiException("The Enum string value can\'t be null.");
}
string name;
name=value.ToUpper();
switch(name) {
case "USER":
this.SetSignerCertificateStoreType(0);
break;
case "MACHINE":
this.SetSignerCertificateStoreType(1);
break;
case "PFXFILE":
this.SetSignerCertificateStoreType(2);
break;
case "PFXBLOB":
this.SetSignerCertificateStoreType(3);
break;
case "JKSFILE":
this.SetSignerCertificateStoreType(4);
break;
case "JKSBLOB":
this.SetSignerCertificateStoreType(5);
break;
case "PEMKEY_FILE":
this.SetSignerCertificateStoreType(6);
break;
case "PEMKEY_BLOB":
this.SetSignerCertificateStoreType(7);
break;
case "PUBLIC_KEY_FILE":
this.SetSignerCertificateStoreType(8);
break;
case "PUBLIC_KEY_BLOB":
this.SetSignerCertificateStoreType(9);
break;
case "SSHPUBLIC_KEY_BLOB":
this.SetSignerCertificateStoreType(10);
break;
case "P7BFILE":
this.SetSignerCertificateStoreType(11);
break;
case "P7BBLOB":
this.SetSignerCertificateStoreType(12);
break;
case "SSHPUBLIC_KEY_FILE":
this.SetSignerCertificateStoreType(13);
break;
case "PPKFILE":
this.SetSignerCertificateStoreType(14);
break;
case "PPKBLOB":
this.SetSignerCertificateStoreType(15);
break;
case "XMLFILE":
this.SetSignerCertificateStoreType(16);
break;
case "XMLBLOB":
this.SetSignerCertificateStoreType(17);
break;
case "JWKFILE":
this.SetSignerCertificateStoreType(18);
break;
case "JWKBLOB":
this.SetSignerCertificateStoreType(19);
break;
case "SECURITY_KEY":
this.SetSignerCertificateStoreType(20);
break;
case "BCFKSFILE":
this.SetSignerCertificateStoreType(21);
break;
case "BCFKSBLOB":
this.SetSignerCertificateStoreType(22);
break;
case "PKCS11":
this.SetSignerCertificateStoreType(23);
break;
case "AUTO":
this.SetSignerCertificateStoreType(99);
break;
default:
throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetSignerCertificateContainer()
{
string result = this.component.pu().dWh();
return result;
}
public virtual void SetSignerCertificateContainer(string value)
{
try {
this.component.pu().U(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetSignerCertificateProvider()
{
string result = this.component.pu().dda();
return result;
}
public virtual string GetSignerCertificateKeyName()
{
string result = this.component.pu().dWo();
return result;
}
public virtual string GetSignerCertificateCurve()
{
string result = this.component.pu().dWp();
return result;
}
public virtual string GetSignerCertificateSignature()
{
string result = this.component.pu().dWv();
return result;
}
public virtual string GetSignerCertificateExtension()
{
string result = this.component.pu().dWz();
return result;
}
public virtual void SetSignerCertificateExtension(string value)
{
try {
this.component.pu().b(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetSignerCertificateFlags()
{
int result = this.component.pu().dim();
return result;
}
public virtual void SetSignerCertificateFlags(int value)
{
try {
this.component.pu().nV(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetSignerCertificateOptions()
{
string result = this.component.pu().did();
return result;
}
/// <summary>
/// Footer parts go to the component's sQ, which is a different member from ByteConverter.sQ used by
/// the text setters.
/// </summary>
public virtual void AddEmptyFooterPart()
{
try {
this.component.sQ(new KeyMaterial());
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddTextFooterPart(string encoded)
{
try {
this.component.sQ(new KeyMaterial(encoded));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddBinaryFooterPart(byte[] encoded)
{
try {
this.component.sQ(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddRawFooterPart(int storeType, string store, string storePassword, string subject)
{
try {
this.component.sQ(new KeyMaterial(storeType, store, storePassword, subject));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddFullFooterPart(int storeType, string store, string storePassword, string subject, string configuration)
{
try {
this.component.sQ(new KeyMaterial(storeType, store, storePassword, subject, configuration));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddRawBinaryFooterPart(int storeType, string store, string storePassword, byte[] subjectBytes)
{
try {
this.component.sQ(new KeyMaterial(storeType, store, storePassword, subjectBytes != null ? (byte[])subjectBytes.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddNamedBinaryFooterPart(int storeType, byte[] storeBytes, string storePassword, string subject)
{
try {
this.component.sQ(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subject));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddNamedFullBinaryFooterPart(int storeType, byte[] storeBytes, string storePassword, string subject, string configuration)
{
try {
this.component.sQ(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subject, configuration));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void AddBinaryPairFooterPart(int storeType, byte[] storeBytes, string storePassword, byte[] subjectBytes)
{
try {
this.component.sQ(new KeyMaterial(storeType, storeBytes != null ? (byte[])storeBytes.Clone() : null, storePassword, subjectBytes != null ? (byte[])subjectBytes.Clone() : null));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// The ClientCertificate accessors below read UJ() and dereference it, so check this first.
/// </summary>
public virtual bool IsClientCertificateMissing()
{
try {
return this.component.UJ()==null;
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetClientCertificateText()
{
string result = this.component.UJ().dWW();
return result;
}
public virtual byte[] GetClientCertificateBytes()
{
byte[] result = this.component.UJ().ddu();
return result;
}
/// <summary>
/// Clones before K on the UJ() slot.
/// </summary>
public virtual void SetClientCertificateBytes(byte[] value)
{
try {
this.component.UJ().K(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetClientCertificateSegment(byte[] data, int offset, int length)
{
try {
this.component.UJ().K(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetClientCertificateText(string value)
{
try {
this.component.UJ().K(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetClientCertificatePath()
{
string result = this.component.UJ().dWi();
return result;
}
public virtual string GetClientCertificatePassphrase()
{
string result = this.component.UJ().dWm();
return result;
}
public virtual void SetClientCertificatePassphrase(string value)
{
try {
this.component.UJ().y(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetClientCertificateAlias()
{
string result = this.component.UJ().dih();
return result;
}
public virtual string GetClientCertificateSubject()
{
string result = this.component.UJ().dik();
return result;
}
public virtual string GetClientCertificateIssuer()
{
string result = this.component.UJ().diR();
return result;
}
public virtual string GetClientCertificateSerial()
{
string result = this.component.UJ().dWR();
return result;
}
public virtual string GetClientCertificateKeySize()
{
string result = this.component.UJ().dWB();
return result;
}
public virtual bool IsClientCertificateExportable()
{
bool result = this.component.UJ().dWS();
return result;
}
public virtual string GetClientCertificateNotes()
{
string result = this.component.UJ().dWl();
return result;
}
public virtual string GetClientCertificateThumbprint()
{
string result = this.component.UJ().dWN();
return result;
}
public virtual string GetClientCertificateUsage()
{
string result = this.component.UJ().dWx();
return result;
}
public virtual void SetClientCertificateAlias(string value)
{
try {
this.component.UJ().j(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetClientCertificateVersion()
{
int result = this.component.UJ().dWY();
return result;
}
public virtual string GetClientCertificateIdentifier()
{
string result = this.component.UJ().dWa();
return result;
}
public virtual string GetClientCertificateHash()
{
string result = this.component.UJ().dWF();
return result;
}
public virtual byte[] GetClientCertificatePublicBytes()
{
byte[] result = this.component.UJ().ddS();
return result;
}
public virtual void SetClientCertificatePublicBytes(byte[] value)
{
try {
this.component.UJ().H(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetClientCertificatePublicSegment(byte[] data, int offset, int length)
{
try {
this.component.UJ().H(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetClientCertificatePublicText(string value)
{
try {
this.component.UJ().H(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetClientCertificateRawText()
{
string result = this.component.UJ().ddB();
return result;
}
public virtual void SetClientCertificateRawText(string value)
{
try {
this.component.UJ().X(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetClientCertificateStoreType()
{
int result = this.component.UJ().ddN();
return result;
}
/// <summary>
/// Same store-code table applied to UJ(); 0 gives "USER" and 1 gives "MACHINE".
/// </summary>
public virtual string GetClientCertificateStoreName()
{
int value;
string result;
try {
value=this.GetClientCertificateStoreType();
switch(value) {
case 0:
result="USER";
break;
case 1:
result="MACHINE";
break;
case 2:
result="PFXFILE";
break;
case 3:
result="PFXBLOB";
break;
case 4:
result="JKSFILE";
break;
case 5:
result="JKSBLOB";
break;
case 6:
result="PEMKEY_FILE";
break;
case 7:
result="PEMKEY_BLOB";
break;
case 8:
result="PUBLIC_KEY_FILE";
break;
case 9:
result="PUBLIC_KEY_BLOB";
break;
case 10:
result="SSHPUBLIC_KEY_BLOB";
break;
case 11:
result="P7BFILE";
break;
case 12:
result="P7BBLOB";
break;
case 13:
result="SSHPUBLIC_KEY_FILE";
break;
case 14:
result="PPKFILE";
break;
case 15:
result="PPKBLOB";
break;
case 16:
result="XMLFILE";
break;
case 17:
result="XMLBLOB";
break;
case 18:
result="JWKFILE";
break;
case 19:
result="JWKBLOB";
break;
case 20:
result="SECURITY_KEY";
break;
case 21:
result="BCFKSFILE";
break;
case 22:
result="BCFKSBLOB";
break;
case 23:
result="PKCS11";
break;
case 99:
result="AUTO";
break;
default:
throw new EdiException("The Enum value '" + value.ToString() + "' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
return result;
}
public virtual void SetClientCertificateStoreType(int value)
{
try {
this.component.UJ().n(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Uppercases then maps onto SetClientCertificateStoreType; "machine" sets 1.
/// </summary>
public virtual void SetClientCertificateStoreName(string value)
{
try {
bool missing=value==null;
if(missing) {
throw new EdiException("The Enum string value can\'t be null.");
}
string name;
name=value.ToUpper();
switch(name) {
case "USER":
this.SetClientCertificateStoreType(0);
break;
case "MACHINE":
this.SetClientCertificateStoreType(1);
break;
case "PFXFILE":
this.SetClientCertificateStoreType(2);
break;
case "PFXBLOB":
this.SetClientCertificateStoreType(3);
break;
case "JKSFILE":
this.SetClientCertificateStoreType(4);
break;
case "JKSBLOB":
this.SetClientCertificateStoreType(5);
break;
case "PEMKEY_FILE":
this.SetClientCertificateStoreType(6);
break;
case "PEMKEY_BLOB":
this.SetClientCertificateStoreType(7);
break;
case "PUBLIC_KEY_FILE":
this.SetClientCertificateStoreType(8);
break;
case "PUBLIC_KEY_BLOB":
this.SetClientCertificateStoreType(9);
break;
case "SSHPUBLIC_KEY_BLOB":
this.SetClientCertificateStoreType(10);
break;
case "P7BFILE":
this.SetClientCertificateStoreType(11);
break;
case "P7BBLOB":
this.SetClientCertificateStoreType(12);
break;
case "SSHPUBLIC_KEY_FILE":
this.SetClientCertificateStoreType(13);
break;
case "PPKFILE":
this.SetClientCertificateStoreType(14);
break;
case "PPKBLOB":
this.SetClientCertificateStoreType(15);
break;
case "XMLFILE":
this.SetClientCertificateStoreType(16);
break;
case "XMLBLOB":
this.SetClientCertificateStoreType(17);
break;
case "JWKFILE":
this.SetClientCertificateStoreType(18);
break;
case "JWKBLOB":
this.SetClientCertificateStoreType(19);
break;
case "SECURITY_KEY":
this.SetClientCertificateStoreType(20);
break;
case "BCFKSFILE":
this.SetClientCertificateStoreType(21);
break;
case "BCFKSBLOB":
this.SetClientCertificateStoreType(22);
break;
case "PKCS11":
this.SetClientCertificateStoreType(23);
break;
case "AUTO":
this.SetClientCertificateStoreType(99);
break;
default:
throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetClientCertificateContainer()
{
string result = this.component.UJ().dWh();
return result;
}
public virtual void SetClientCertificateContainer(string value)
{
try {
this.component.UJ().U(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetClientCertificateProvider()
{
string result = this.component.UJ().dda();
return result;
}
public virtual string GetClientCertificateKeyName()
{
string result = this.component.UJ().dWo();
return result;
}
public virtual string GetClientCertificateCurve()
{
string result = this.component.UJ().dWp();
return result;
}
public virtual string GetClientCertificateSignature()
{
string result = this.component.UJ().dWv();
return result;
}
public virtual string GetClientCertificateExtension()
{
string result = this.component.UJ().dWz();
return result;
}
public virtual void SetClientCertificateExtension(string value)
{
try {
this.component.UJ().b(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetClientCertificateFlags()
{
int result = this.component.UJ().dim();
return result;
}
public virtual void SetClientCertificateFlags(int value)
{
try {
this.component.UJ().nV(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetClientCertificateOptions()
{
string result = this.component.UJ().did();
return result;
}
/// <summary>
/// Read through pI() and written through sa, two separate component calls.
/// </summary>
public virtual bool IsSessionLocked()
{
bool result = this.component.pI();
return result;
}
public virtual void SetSessionLocked(bool value)
{
try {
this.component.sa(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Raw mode from Uw(); the setter writes through su, which the constructor calls with 0.
/// </summary>
public virtual int GetSslMode()
{
int result = this.component.Uw();
return result;
}
/// <summary>
/// Only 0, 1 and 2 have names; for example 1 gives "PLATFORM", and 3 ends as a ClientException.
/// </summary>
public virtual string GetSslModeName()
{
int value;
string result;
try {
value=this.GetSslMode();
switch(value) {
case 0:
result="AUTOMATIC";
break;
case 1:
result="PLATFORM";
break;
case 2:
result="INTERNAL";
break;
default:
throw new EdiException("The Enum value '" + value.ToString() + "' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
return result;
}
public virtual void SetSslMode(int value)
{
try {
this.component.su(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// "internal" uppercases to "INTERNAL" and sets 2; null or unknown text gives a ClientException.
/// </summary>
public virtual void SetSslModeName(string value)
{
try {
bool missing=value==null;
if(missing) {
throw new EdiException("The Enum string value can\'t be null.");
}
string name;
name=value.ToUpper();
switch(name) {
case "AUTOMATIC":
this.SetSslMode(0);
break;
case "PLATFORM":
this.SetSslMode(1);
break;
case "INTERNAL":
this.SetSslMode(2);
break;
default:
throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// The TrustedCertificate accessors below read UM() and dereference it, so check this first.
/// </summary>
public virtual bool IsTrustedCertificateMissing()
{
try {
return this.component.UM()==null;
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetTrustedCertificateText()
{
string result = this.component.UM().dWW();
return result;
}
public virtual byte[] GetTrustedCertificateBytes()
{
byte[] result = this.component.UM().ddu();
return result;
}
/// <summary>
/// Clones before K on the UM() slot.
/// </summary>
public virtual void SetTrustedCertificateBytes(byte[] value)
{
try {
this.component.UM().K(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetTrustedCertificateSegment(byte[] data, int offset, int length)
{
try {
this.component.UM().K(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetTrustedCertificateText(string value)
{
try {
this.component.UM().K(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetTrustedCertificatePath()
{
string result = this.component.UM().dWi();
return result;
}
public virtual string GetTrustedCertificatePassphrase()
{
string result = this.component.UM().dWm();
return result;
}
public virtual void SetTrustedCertificatePassphrase(string value)
{
try {
this.component.UM().y(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetTrustedCertificateAlias()
{
string result = this.component.UM().dih();
return result;
}
public virtual string GetTrustedCertificateSubject()
{
string result = this.component.UM().dik();
return result;
}
public virtual string GetTrustedCertificateIssuer()
{
string result = this.component.UM().diR();
return result;
}
public virtual string GetTrustedCertificateSerial()
{
string result = this.component.UM().dWR();
return result;
}
public virtual string GetTrustedCertificateKeySize()
{
string result = this.component.UM().dWB();
return result;
}
public virtual bool IsTrustedCertificateExportable()
{
bool result = this.component.UM().dWS();
return result;
}
public virtual string GetTrustedCertificateNotes()
{
string result = this.component.UM().dWl();
return result;
}
public virtual string GetTrustedCertificateThumbprint()
{
string result = this.component.UM().dWN();
return result;
}
public virtual string GetTrustedCertificateUsage()
{
string result = this.component.UM().dWx();
return result;
}
public virtual void SetTrustedCertificateAlias(string value)
{
try {
this.component.UM().j(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetTrustedCertificateVersion()
{
int result = this.component.UM().dWY();
return result;
}
public virtual string GetTrustedCertificateIdentifier()
{
string result = this.component.UM().dWa();
return result;
}
public virtual string GetTrustedCertificateHash()
{
string result = this.component.UM().dWF();
return result;
}
public virtual byte[] GetTrustedCertificatePublicBytes()
{
byte[] result = this.component.UM().ddS();
return result;
}
public virtual void SetTrustedCertificatePublicBytes(byte[] value)
{
try {
this.component.UM().H(value != null ? (byte[])value.Clone() : null);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetTrustedCertificatePublicSegment(byte[] data, int offset, int length)
{
try {
this.component.UM().H(ByteConverter.BQ(data, offset, length));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetTrustedCertificatePublicText(string value)
{
try {
this.component.UM().H(ByteConverter.sQ(value));
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetTrustedCertificateRawText()
{
string result = this.component.UM().ddB();
return result;
}
public virtual void SetTrustedCertificateRawText(string value)
{
try {
this.component.UM().X(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetTrustedCertificateStoreType()
{
int result = this.component.UM().ddN();
return result;
}
/// <summary>
/// Same store-code table applied to UM(); 2 gives "PFXFILE" and 99 gives "AUTO".
/// </summary>
public virtual string GetTrustedCertificateStoreName()
{
int value;
string result;
try {
value=this.GetTrustedCertificateStoreType();
switch(value) {
case 0:
result="USER";
break;
case 1:
result="MACHINE";
break;
case 2:
result="PFXFILE";
break;
case 3:
result="PFXBLOB";
break;
case 4:
result="JKSFILE";
break;
case 5:
result="JKSBLOB";
break;
case 6:
result="PEMKEY_FILE";
break;
case 7:
result="PEMKEY_BLOB";
break;
case 8:
result="PUBLIC_KEY_FILE";
break;
case 9:
result="PUBLIC_KEY_BLOB";
break;
case 10:
result="SSHPUBLIC_KEY_BLOB";
break;
case 11:
result="P7BFILE";
break;
case 12:
result="P7BBLOB";
break;
case 13:
result="SSHPUBLIC_KEY_FILE";
break;
case 14:
result="PPKFILE";
break;
case 15:
result="PPKBLOB";
break;
case 16:
result="XMLFILE";
break;
case 17:
result="XMLBLOB";
break;
case 18:
result="JWKFILE";
break;
case 19:
result="JWKBLOB";
break;
case 20:
result="SECURITY_KEY";
break;
case 21:
result="BCFKSFILE";
break;
case 22:
result="BCFKSBLOB";
break;
case 23:
result="PKCS11";
break;
case 99:
result="AUTO";
break;
default:
throw new EdiException("The Enum value '" + value.ToString() + "' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
return result;
}
public virtual void SetTrustedCertificateStoreType(int value)
{
try {
this.component.UM().n(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Uppercases then maps onto SetTrustedCertificateStoreType; "xmlfile" sets 16.
/// </summary>
public virtual void SetTrustedCertificateStoreName(string value)
{
try {
bool missing=value==null;
if(missing) {
throw new EdiException("The Enum string value can\'t be null.");
}
string name;
name=value.ToUpper();
switch(name) {
case "USER":
this.SetTrustedCertificateStoreType(0);
break;
case "MACHINE":
this.SetTrustedCertificateStoreType(1);
break;
case "PFXFILE":
this.SetTrustedCertificateStoreType(2);
break;
case "PFXBLOB":
this.SetTrustedCertificateStoreType(3);
break;
case "JKSFILE":
this.SetTrustedCertificateStoreType(4);
break;
case "JKSBLOB":
this.SetTrustedCertificateStoreType(5);
break;
case "PEMKEY_FILE":
this.SetTrustedCertificateStoreType(6);
break;
case "PEMKEY_BLOB":
this.SetTrustedCertificateStoreType(7);
break;
case "PUBLIC_KEY_FILE":
this.SetTrustedCertificateStoreType(8);
break;
case "PUBLIC_KEY_BLOB":
this.SetTrustedCertificateStoreType(9);
break;
case "SSHPUBLIC_KEY_BLOB":
this.SetTrustedCertificateStoreType(10);
break;
case "P7BFILE":
this.SetTrustedCertificateStoreType(11);
break;
case "P7BBLOB":
this.SetTrustedCertificateStoreType(12);
break;
case "SSHPUBLIC_KEY_FILE":
this.SetTrustedCertificateStoreType(13);
break;
case "PPKFILE":
this.SetTrustedCertificateStoreType(14);
break;
case "PPKBLOB":
this.SetTrustedCertificateStoreType(15);
break;
case "XMLFILE":
this.SetTrustedCertificateStoreType(16);
break;
case "XMLBLOB":
this.SetTrustedCertificateStoreType(17);
break;
case "JWKFILE":
this.SetTrustedCertificateStoreType(18);
break;
case "JWKBLOB":
this.SetTrustedCertificateStoreType(19);
break;
case "SECURITY_KEY":
this.SetTrustedCertificateStoreType(20);
break;
case "BCFKSFILE":
this.SetTrustedCertificateStoreType(21);
break;
case "BCFKSBLOB":
this.SetTrustedCertificateStoreType(22);
break;
case "PKCS11":
this.SetTrustedCertificateStoreType(23);
break;
case "AUTO":
this.SetTrustedCertificateStoreType(99);
break;
default:
throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetTrustedCertificateContainer()
{
string result = this.component.UM().dWh();
return result;
}
public virtual void SetTrustedCertificateContainer(string value)
{
try {
this.component.UM().U(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetTrustedCertificateProvider()
{
string result = this.component.UM().dda();
return result;
}
public virtual string GetTrustedCertificateKeyName()
{
string result = this.component.UM().dWo();
return result;
}
public virtual string GetTrustedCertificateCurve()
{
string result = this.component.UM().dWp();
return result;
}
public virtual string GetTrustedCertificateSignature()
{
string result = this.component.UM().dWv();
return result;
}
public virtual string GetTrustedCertificateExtension()
{
string result = this.component.UM().dWz();
return result;
}
public virtual void SetTrustedCertificateExtension(string value)
{
try {
this.component.UM().b(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetTrustedCertificateFlags()
{
int result = this.component.UM().dim();
return result;
}
public virtual void SetTrustedCertificateFlags(int value)
{
try {
this.component.UM().nV(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetTrustedCertificateOptions()
{
string result = this.component.UM().did();
return result;
}
/// <summary>
/// Forward of py() without exception wrapping.
/// </summary>
public virtual int GetCompressionLevel()
{
int result = this.component.py();
return result;
}
/// <summary>
/// Takes its number from GetCompressionLevel, so it names the same py() value: 0 gives "AUTOMATIC"
/// and 2 gives "EXPLICIT", while the setters below write through sD.
/// </summary>
public virtual string GetSslNegotiationMode()
{
int value;
string result;
try {
value=this.GetCompressionLevel();
switch(value) {
case 0:
result="AUTOMATIC";
break;
case 1:
result="IMPLICIT";
break;
case 2:
result="EXPLICIT";
break;
case 3:
result="NONE";
break;
default:
throw new EdiException("The Enum value '" + value.ToString() + "' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
return result;
}
public virtual void SetSslNegotiationMode(int value)
{
try {
this.component.sD(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// "implicit" uppercases to "IMPLICIT" and sets 1; null or unknown text gives a ClientException.
/// </summary>
public virtual void SetSslNegotiationModeName(string value)
{
try {
bool missing=value==null;
if(missing) {
throw new EdiException("The Enum string value can\'t be null.");
}
string name;
name=value.ToUpper();
switch(name) {
case "AUTOMATIC":
this.SetSslNegotiationMode(0);
break;
case "IMPLICIT":
this.SetSslNegotiationMode(1);
break;
case "EXPLICIT":
this.SetSslNegotiationMode(2);
break;
case "NONE":
this.SetSslNegotiationMode(3);
break;
default:
throw new EdiException("The Enum string value \'" + value + "\' is invalid.");
}
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual long GetBufferSize()
{
long result = this.component.dii();
return result;
}
/// <summary>
/// The long is passed to q as given; GetBufferSize reads back through dii().
/// </summary>
public virtual void SetBufferSize(long value)
{
try {
this.component.q(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual int GetRetryCount()
{
int result = this.component.pd();
return result;
}
/// <summary>
/// Same call the constructor uses with 60.
/// </summary>
public virtual void SetRetryCount(int value)
{
try {
this.component.ddE(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual bool IsLoggingEnabled()
{
bool result = this.component.dgE();
return result;
}
/// <summary>
/// Writes through bR; IsLoggingEnabled reads through dgE().
/// </summary>
public virtual void SetLoggingEnabled(bool value)
{
try {
this.component.bR(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetLogFileName()
{
string result = this.component.dgu();
return result;
}
public virtual string GetLogDirectory()
{
string result = this.component.dgC();
return result;
}
public virtual void SetLogDirectory(string value)
{
try {
this.component.bD(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Writes through A, while GetLogFileName reads through dgu().
/// </summary>
public virtual void SetLogFile(string value)
{
try {
this.component.A(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// The action methods from here on each make one parameterless component call and wrap its
/// EdiException, with no state kept in this class between calls.
/// </summary>
public virtual void ReleaseBuffers()
{
try {
this.component.dWh();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void ResetState()
{
try {
this.component.dWk();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Returns the component's TryVerify() result; unlike the simple boolean getters, an EdiException
/// here becomes a ClientException.
/// </summary>
public virtual bool IsNegotiated()
{
try {
return this.component.TryVerify();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Returns TryDecrypt() with the same exception wrapping as IsNegotiated.
/// </summary>
public virtual bool HasPendingData()
{
try {
return this.component.TryDecrypt();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void CloseSession()
{
try {
this.component.dWR();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual string GetDecodedText(string value)
{
try {
return this.component.ddB(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void FlushStreams()
{
try {
this.component.pJ();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void DisposeClient()
{
try {
this.component.dWT();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SuspendSession()
{
try {
this.component.dWl();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// The work is done by the component's SignMessage(); this wrapper adds only the exception
/// conversion.
/// </summary>
public virtual void OpenConnection()
{
try {
this.component.SignMessage();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Calls EnvelopeMessage() on the component and wraps any EdiException.
/// </summary>
public virtual void CloseConnection()
{
try {
this.component.EnvelopeMessage();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void LogOut()
{
try {
this.component.dWB();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void LogIn()
{
try {
this.component.dWS();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SetLocale(string value)
{
try {
this.component.f(value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void StartTls()
{
try {
this.component.px();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void StopTls()
{
try {
this.component.ph();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void EnableNoop()
{
try {
this.component.dWE();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void Ping()
{
try {
this.component.dWu();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void Reset()
{
try {
this.component.dWC();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void Noop()
{
try {
this.component.dWJ();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Passes the command string to b unchanged; any formatting or line ending is the component's
/// concern.
/// </summary>
public virtual void SendCommand(string command)
{
try {
this.component.b(command);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SendRawCommand(string command)
{
try {
this.component.s(command);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestCapabilities()
{
try {
this.component.dWx();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestStatus()
{
try {
this.component.dWN();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestHelp()
{
try {
this.component.pi();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestList()
{
try {
this.component.dWY();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestNamespace()
{
try {
this.component.dWa();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// The only command method here that returns a value: it returns the string from K(command)
/// directly.
/// </summary>
public virtual string SendAndReceive(string command)
{
try {
return this.component.K(command);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestStat()
{
try {
this.component.dWF();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestUidl()
{
try {
this.component.dWo();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SendRaw(string text)
{
try {
this.component.V(text);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestLogout()
{
try {
this.component.pR();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestSearch()
{
try {
this.component.dWp();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SendLine(string text)
{
try {
this.component.y(text);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestSort()
{
try {
this.component.dWv();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SendText(string text)
{
try {
this.component.t(text);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void SendPair(string name, string value)
{
try {
this.component.U(name, value);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Casts the stream to NativeStream before passing it on; any other Stream type throws
/// InvalidCastException, which is not caught and so reaches the caller unwrapped.
/// </summary>
public virtual void SendStream(Stream stream)
{
try {
this.component.D((NativeStream)stream);
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestUnsubscribe()
{
try {
this.component.dWi();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestSubscribe()
{
try {
this.component.dWg();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestCopy()
{
try {
this.component.dWz();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestMove()
{
try {
this.component.dim();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
public virtual void RequestExpunge()
{
try {
this.component.did();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// Calls the component's EncryptMessage() and wraps any EdiException.
/// </summary>
public virtual void RequestSelect()
{
try {
this.component.EncryptMessage();
}
catch(EdiException ex) {
throw new ClientException( ex );
}
}
/// <summary>
/// The Report methods forward their arguments unchanged to the handler when one was given and
/// otherwise do nothing; they return nothing, so a caller cannot tell whether the event was
/// delivered.
/// </summary>
public virtual void ReportStatus(string message, int code, string detail)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.m(message, code, detail);
}
}
public virtual void ReportCode(int code)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.m(code);
}
}
public virtual void ReportCodeText(int code, string text)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.m(code, text);
}
}
public virtual void ReportPair(string name, string value)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.d(name, value);
}
}
/// <summary>
/// The flags array is passed by reference, not cloned, so changes the handler makes to its elements
/// are visible to the caller afterwards.
/// </summary>
public virtual void ReportFlags(string text, bool[] flags)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.W(text, flags);
}
}
public virtual void ReportTriple(string first, string second, string third)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.d(first, second, third);
}
}
public virtual void ReportTripleAlt(string first, string second, string third)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.W(first, second, third);
}
}
public virtual void ReportDetail(string first, string second, string third, string fourth, string fifth, long size)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.A(first, second, third, fourth, fifth, size);
}
}
/// <summary>
/// Arguments keep their positions: the long size is second here, while ReportDetail puts it last.
/// </summary>
public virtual void ReportFullDetail(string first, long size, string second, string third, string fourth, string fifth, string sixth, string seventh, string eighth)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.X(first, size, second, third, fourth, fifth, sixth, seventh, eighth);
}
}
public virtual void ReportIndexed(int index, string text)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.i(index, text);
}
}
/// <summary>
/// The data array is passed through without a copy, like the flags array, so the handler sees and
/// can change the caller's buffer.
/// </summary>
public virtual void ReportBytes(byte[] data, string first, string second, string third, bool[] flags)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.m(data, first, second, third, flags);
}
}
public virtual void ReportText(string text)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.d(text);
}
}
public virtual void ReportCount(int count)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.W(count);
}
}
/// <summary>
/// Forwards direction, byte count, percentage and text unchanged; no range check on percentDone is
/// made here.
/// </summary>
public virtual void ReportProgress(int direction, long bytesTransferred, int percentDone, string text)
{
bool missing = this.eventHandler==null;
if(!missing) {
this.eventHandler.m(direction, bytesTransferred, percentDone, text);
}
}
}
}
