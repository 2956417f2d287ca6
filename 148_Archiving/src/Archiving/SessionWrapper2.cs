/*
 * Wraps an SshSession2 behind flat getter, setter and action methods, and passes callback
 * arguments on to a SessionListener. Every constructor chains to the three-argument one, which
 * creates the session and then applies a fixed series of default settings. Option entries, list
 * entries and the loaded key are not cached here; each call looks them up again through the
 * session's Sj(), OR() or U(). Setters and action methods turn EdiException into ClientException,
 * while most getters let exceptions through unchanged. After Dispose the session field is null, so
 * any later call that reaches the session throws NullReferenceException; the Forward methods do
 * not touch the session.
 */
namespace Archiving{

using System;

/// <summary>
/// The listener field is assigned only in the three-argument constructor and has no setter, so an
/// instance built without a listener never forwards any callback.
/// </summary>
internal class SessionWrapper2:SessionBase,IDisposable{public SessionWrapper2():this((SessionListener)null){}

/// <summary>
/// A null owner is replaced by this in the three-argument constructor, so the session gets this
/// wrapper in both of its arguments.
/// </summary>
public SessionWrapper2(SessionListener listener):this(listener,null){}

/// <summary>
/// Null until the constructor assigns it, and null again after Dispose.
/// </summary>
private SshSession2 session =null;

private SessionListener listener=null;

/// <summary>
/// Settings are applied only after the session exists, because each step calls a member on it.
/// </summary>
public SessionWrapper2(SessionListener listener,object owner){

this.listener=listener;
// With new SessionWrapper2(l), owner is null, so the session receives this twice; a non-null owner
// is passed through as the second argument.
try{session =new SshSession2(this,owner==null?this:owner);

// Each default here uses the same session call as a public setter below: b matches
// SetAuthenticationMethods, dhW SetConnectTimeout, U SetHost, ddz SetPort, M SetUserName, t
// SetCompressionAlgorithms and q SetCipherAlgorithms, so those setters later overwrite these
// starting values.
session.b("password,publickey");
session.dhW(60);
session.U ("");
session.ddz(22);
session.M ("");
session.t("none,zlib");
((IAlgorithmSettings)session).q("aes256-ctr,aes192-ctr,aes128-ctr,aes256-cbc,aes192-cbc,aes128-cbc,3des-ctr,"+"3des-cbc,blowfish-cbc,arcfour256,arcfour128,arcfour,cast128-cbc,aes256-gcm@openssh.com,"+"aes128-gcm@openssh.com,chacha20-poly1305@openssh.com");
}catch(EdiException){

}
}public void Dispose(){if(session ==null){

// A second Dispose finds the field already null and returns here without touching the session
// again.
return;}

session.Dispose();

// Clearing the field is what makes a repeated Dispose return early.
session =null;}

public virtual int GetTimeout(){
// Reads through the ITimeoutSettings view of the session; unlike SetTimeout, it does not wrap
// exceptions.
return ((ITimeoutSettings)session).n();}

public virtual void SetTimeout(int value ){
try{((ITimeoutSettings)session).P(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Option entries are found by looking up the key in session.Sj() and casting the result to
/// ConfigItem; an entry of another type throws InvalidCastException, which no getter here wraps.
/// </summary>
public virtual bool GetOptionFlag(object key ){return ((ConfigItem)session.Sj()[key]).po();}

/// <summary>
/// Every option setter looks up the entry again by key rather than reusing an earlier lookup.
/// </summary>
public virtual void SetOptionFlag(object key ,bool value){
try{
((ConfigItem)session.Sj()[key]).dWd(value);
}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetOptionText(object key ){return ((ConfigItem)session.Sj()[key]).K();}

public virtual string GetOptionValue(object key ){return ((ConfigItem)session.Sj()[key]).U();}

public virtual void SetOptionText(object key ,string value){
try{((ConfigItem)session.Sj()[key]).f(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual byte[] GetOptionBytes(object key ){return ((ConfigItem)session.Sj()[key]).M();}

/// <summary>
/// The array is cloned before it is handed on, so later changes to the caller's array do not reach
/// the entry; a null array stays null.
/// </summary>
public virtual void SetOptionBytes(object key ,byte[] value){
try{(((ConfigItem)session.Sj()[key]))
.c(value!=null?(byte[])value.Clone():null);}
catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// SetOptionBytes, SetOptionSegment and SetOptionString all end in the same c call on the entry and
/// differ only in how the byte array is produced.
/// </summary>
public virtual void SetOptionSegment(object key ,byte[]buffer ,int offset ,int count ){
try{((ConfigItem)session.Sj()[key]).c(ByteConverter.BQ(buffer ,offset ,count));}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void SetOptionString(object key ,string value){
try{(((ConfigItem)session.Sj()[key]))
.c(ByteConverter.sQ(value));}
catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Needs a second cast to StringConfigItem, so it works only for keys whose entry has that type.
/// </summary>
public virtual string GetOptionDescription(object key ){return ((StringConfigItem)(ConfigItem)session.Sj()[key]).I();}

public virtual int GetOptionLength(object key ){return ((ConfigItem)session.Sj()[key ]).A();}

public virtual string GetOptionName(object key ){return ((ConfigItem)session.Sj()[key]).pF();}

public virtual int GetOptionCount(object key ){return (((ConfigItem)session.Sj()[key]))
.Un();}

public virtual int GetOptionSize(object key ){return (((ConfigItem)session.Sj()[key]))
.pd();}

public virtual void SetOptionNumber(object key ,int value){
try{
((ConfigItem)session.Sj()[key ]).ddE (value);
}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetBanner(){return session.OG();}

/// <summary>
/// Receives a string of the same form as the constructor's default "password,publickey".
/// </summary>
public virtual void SetAuthenticationMethods(string value ){try{
session.b(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// The port is read through the ServerBase view with c(), but SetPort writes it with session.ddz.
/// </summary>
public virtual int GetPort(){return ((ServerBase)session).c();}

public virtual void SetConnectTimeout (int value ){try{
session.dhW(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetCompressionAlgorithms(){return session.Oh();}

public virtual void SetHost(string value ){try{session.U(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// List entries are addressed by integer index in session.OR() and cast to PathEntry; "enabled"
/// here is the entry's folder flag.
/// </summary>
public virtual bool IsListItemEnabled(int index ){return ((PathEntry)session.OR()[index]).IsFolder();}

public virtual void SetListItemEnabled (int index ,bool value){
try{(((PathEntry)session.OR()[index]))
.SetFolder(value);}
catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Reads the path of the same indexed entry that SetListItemValue writes.
/// </summary>
public virtual string GetListItemValue(int index ){return ((PathEntry)session.OR()[index]).GetPath();}

public virtual void SetListItemValue(int index ,string value){
try{((PathEntry)session.OR()[index]).SetPath(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual bool IsOpen(){return session.I();}

public virtual void SetKeepAliveEnabled(bool value ){
try{session.dhm(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetChannelName (){return session.pY();}

public virtual void SetChannelName(string value ){
try{session.ddv(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual int GetWindowSize (){return session.pa();}

public virtual void SetPort (int value ){
try{
session.ddz (value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetUserName(){return session.M();}

public virtual void SetUserName(string value ){
try{session.M(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Each Load method builds a new KeyMaterial and hands it to session.V; they differ only in which
/// KeyMaterial constructor they use.
/// </summary>
public virtual void LoadEmptyKey(){try{
session.V(new KeyMaterial());}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void LoadKeyFromText (string key ){
try{session.V(new KeyMaterial(key));}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void LoadKeyFromBytes (byte[]key ){
// Byte arrays are cloned before they reach KeyMaterial, while strings are passed as they are; null
// arrays stay null.
try{session.V(new KeyMaterial(key !=null?(byte[])(key.Clone()):null ));
}
catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void LoadKeyMetadata(int storeType ,string store ,string password ,string subject ){
try{session.V(new KeyMaterial(storeType ,store ,password ,subject ));
}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void LoadKeyWithPassphrase(int storeType ,string store ,string password ,string subject,string passphrase){
try{
session.V(new KeyMaterial(storeType ,store ,password ,subject ,passphrase));}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void LoadKeyBlobMetadata(int storeType ,string store ,string password ,byte[] blob )
{try{session.V (new KeyMaterial(storeType ,store ,password,blob != null?((byte[])blob.Clone()):null));
}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void LoadKeyBytesMetadata(int storeType ,byte[] store ,string password ,
string subject ){
try{session.V(new KeyMaterial(storeType ,store!=null?((byte[])store.Clone()):null,password ,subject ));
}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void LoadKeyBytesWithPassphrase(int storeType ,byte[] store,string password,string subject,string passphrase){
try{session.V(new KeyMaterial(storeType ,store !=null?((byte[])store.Clone()):null,password ,subject,passphrase));
}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void LoadKeyBytesBlob(int storeType ,byte[] store ,
string password ,byte[] blob ){
// Both arrays are cloned independently, and each may be null on its own.
try{session.V(new KeyMaterial(storeType ,store!=null?((byte[])store.Clone()):null,password ,blob != null?((byte[])blob.Clone()):null));
}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Returns true when session.U() yields null; the key getters below dereference session.U() without
/// any check, so calling them while this is true throws NullReferenceException.
/// </summary>
public virtual bool IsKeyEmpty(){
try{return (session.U()==null);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetKeyPath(){return session.U().dWW();}

public virtual byte[]GetKeyBlob(){return session.U().ddu();}

/// <summary>
/// Clones the blob, as the Load methods do, before passing it to K on the current key.
/// </summary>
public virtual void SetKeyBlob(byte[] value ){
try{session.U().K(((value !=null?((byte[])value.Clone()):null)));}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// The plain, segment and text variants of the key blob setter all end in the same K call.
/// </summary>
public virtual void SetKeyBlobSegment(byte[]buffer ,int offset ,int count ){
try{session.U().K(ByteConverter.BQ(buffer ,offset ,count));}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void SetKeyBlobText(string value ){
try{session.U().K(ByteConverter.sQ(value));}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetKeyPrivateData(){return session.U().dik();}

public virtual string GetKeyFingerprint(){return session.U().dWi();}

public virtual string GetKeyAlgorithm(){return session.U().dWm();}

public virtual void SetKeyPassphrase(string value ){
try{session.U().y(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetKeyPublicData(){return session.U().dih();}

public virtual string GetKeyFormat(){return session.U().diR();}

public virtual string GetKeySubject(){return session.U().dWR();}

public virtual string GetKeyIssuer(){return session.U().dWB();}

public virtual bool IsKeyProtected(){return session.U().dWS();}

public virtual string GetKeyCurve(){return session.U().dWl();}

public virtual string GetKeyUsage(){return session.U().dWN();}

public virtual string GetKeyHashAlgorithm(){return session.U().dWx();}

public virtual void SetKeyAlias(string value ){
try{session.U().j(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual int GetKeyBits(){return session.U().dWY();}

public virtual string GetKeyEncoding(){return session.U().dWa();}

public virtual string GetKeyType(){return session.U().dWF();}

public virtual byte[] GetKeyPayload(){return session.U().ddS();}

/// <summary>
/// Follows the same clone-then-pass pattern as SetKeyBlob, but ends in H.
/// </summary>
public virtual void SetKeyPayload (byte[]value ){
try{session.U().H((value!=null?(byte[])value.Clone():null));}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void SetKeyPayloadSegment(byte[]buffer ,int offset ,int count ){
try{session.U().H(ByteConverter.BQ(buffer ,offset ,count));}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void SetKeyPayloadText (string value ){
try{session.U().H(ByteConverter.sQ(value));}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetKeyLabel(){return session.U().ddB();}

public virtual void SetKeyName(string value ){
try{session.U().X(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual int GetKeyStorageKind(){return session.U().ddN();}

/// <summary>
/// Maps the stored integer to its name. For example, kind 2 returns "PFXFILE" and 99 returns
/// "AUTO", while 24 matches no case and throws EdiException, which the catch below turns into
/// ClientException. Values 0 to 23 and 99 each have a name.
/// </summary>
public virtual string GetKeyStorageName(){try{int kind=GetKeyStorageKind();switch(kind){case(0):return "USER";case(1):
return "MACHINE";case(2):return "PFXFILE";case(3):return "PFXBLOB";case(4):
return "JKSFILE";case(5):return "JKSBLOB";case(6):return "PEMKEY_FILE";case(7):return
"PEMKEY_BLOB";case(8):return "PUBLIC_KEY_FILE";case(9):return "PUBLIC_KEY_BLOB"
;case(10):return "SSHPUBLIC_KEY_BLOB";case(11):return "P7BFILE";case(12):return
"P7BBLOB";case(13):return "SSHPUBLIC_KEY_FILE";case(14):return "PPKFILE";case(15):return
"PPKBLOB";case(16):return "XMLFILE";case(17):return "XMLBLOB";case(18):return
"JWKFILE";case(19):return "JWKBLOB";case(20):return "SECURITY_KEY";case(21):return
"BCFKSFILE";case(22):return "BCFKSBLOB";case(23):return "PKCS11";case(99):return
"AUTO";}throw new EdiException ("The Enum value '"+kind+"' is invalid.");}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Passes the integer through without checking it, so a value that GetKeyStorageName cannot name
/// can still be set here.
/// </summary>
public virtual void SetKeyStorageKind(int value )
{
try{session.U().n(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// The inverse of GetKeyStorageName. Because of ToUpper, "pemkey_file" and "PemKey_File" both
/// select 6. A null value and any unknown name throw EdiException, which becomes ClientException. A
/// round trip returns the upper-case form of the name.
/// </summary>
public virtual void SetKeyStorageName(string value )
{
try{if(value==null){
throw new EdiException ("The Enum string value can't be null.");}switch(value.ToUpper()){
case("USER"):SetKeyStorageKind(0);break;case("MACHINE"):SetKeyStorageKind(1);break;case("PFXFILE"):SetKeyStorageKind(2);break;
case("PFXBLOB"):SetKeyStorageKind(3);break;case("JKSFILE"):
SetKeyStorageKind(4);break;case("JKSBLOB"):SetKeyStorageKind(5);break;case("PEMKEY_FILE"):SetKeyStorageKind(6);break;
case("PEMKEY_BLOB"):SetKeyStorageKind(7);break;case("PUBLIC_KEY_FILE"):SetKeyStorageKind(8);break;case(
"PUBLIC_KEY_BLOB"):SetKeyStorageKind(9);break;case("SSHPUBLIC_KEY_BLOB"):SetKeyStorageKind(10);break;case("P7BFILE"):
SetKeyStorageKind(11);break;case("P7BBLOB"):SetKeyStorageKind(12);break;case("SSHPUBLIC_KEY_FILE"):SetKeyStorageKind(13);break;case(
"PPKFILE"):SetKeyStorageKind(14);break;case("PPKBLOB"):SetKeyStorageKind(15);break;case("XMLFILE"):SetKeyStorageKind(16);break;case(
"XMLBLOB"):SetKeyStorageKind(17);break;case("JWKFILE"):SetKeyStorageKind(18);break;case("JWKBLOB"):SetKeyStorageKind(19);break;
case("SECURITY_KEY"):SetKeyStorageKind(20);break;case("BCFKSFILE"):SetKeyStorageKind(21);break;case("BCFKSBLOB"):SetKeyStorageKind(
22);break;case("PKCS11"):SetKeyStorageKind(23);break;case("AUTO"):SetKeyStorageKind(99);break;default:
throw new EdiException ("The Enum string value '"+value+"' is invalid.");}}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetKeyComment(){return session.U().dWh();}

public virtual void SetKeyPassword(string value ){
try{session.U().U(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetKeyLocation(){return session.U().dda();}

public virtual string GetKeyHash(){return session.U().dWo();}

public virtual string GetKeyOwner(){return session.U().dWp();}

public virtual string GetKeyPrefix(){return session.U().dWv();}

public virtual string GetKeySuffix(){return session.U().dWz();}

public virtual void SetKeyDescription(string value ){
try{session.U().b(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual int GetKeyIterations(){return session.U().dim();}

public virtual void SetKeyIterations(int value ){
try{session.U().nV(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetKeySalt(){return session.U().did();}

public virtual string GetServerIdentity(){return session.K();}

public virtual void SetCompressionAlgorithms(string value ){
try{session.t(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual string GetHostKeyFingerprint(){return session.Z();}

public virtual void SetCipherAlgorithms(string value ){try{
((IAlgorithmSettings)session).q(value);
}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Unlike GetKeyLabel, this label lookup goes through the session itself and wraps EdiException.
/// </summary>
public virtual string GetKeyLabelByName(string name ){try{
return session.ddB (name);}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Writes through the ServerBase view of the session, as GetPort reads through it.
/// </summary>
public virtual void SetServerAddress(string value ){
try{(((ServerBase)session)).M(value);}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Connect, ConfirmHostKey, Disconnect, ExecuteCommand, ResetConnection, CloseChannel and Start
/// each make one session call and translate EdiException in the same way.
/// </summary>
public virtual void Connect(){try{session.ph();}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void ConfirmHostKey(string value ){
try{session.pH (value);}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void Disconnect(){
try{session.pR();}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// The command and the arguments array are passed as the same references, without being copied.
/// </summary>
public virtual void ExecuteCommand(string command ,string[]arguments ){
try{session.xa(command,arguments);}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// ResetConnection and CloseChannel go through the ServerBase view, unlike the other action
/// methods.
/// </summary>
public virtual void ResetConnection(){try{((ServerBase)session).j();}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void CloseChannel(){try{((ServerBase)session).X();}catch(EdiException ex){
throw new ClientException (ex);}
}

public virtual void Start(){try{session.L();}catch(EdiException ex){
throw new ClientException (ex);}
}

/// <summary>
/// Each Forward method passes its arguments unchanged, arrays included, to one listener method;
/// when no listener was given, the call is dropped silently.
/// </summary>
public virtual void ForwardSessionOpen(string p0,int p1,string p2,int[]p3,
string[] p4,string[]p5,string[]p6 ){
if(listener != null){
listener.m(p0,p1,p2,p3,p4,p5,p6);}
}

/// <summary>
/// Listener methods m, d, W and i are overloaded, and the overload is chosen by the number and
/// types of the arguments.
/// </summary>
public virtual void ForwardFlags(string p0,int p1,bool[]p2 ){
if(listener!=null){
listener.m(p0,p1,p2);}
}

public virtual void ForwardFileTransfer(string p0 ,string p1,string p2 ,int p3 ,
long p4 ,string p5 ,string p6 ,int p7,long p8,long p9,long p10,int p11,
int p12 ,string p13 ,bool p14 ,int[]p15 ){
if(listener!=null){
listener.m(p0,p1,p2,p3,p4,p5,p6,p7,p8,p9,p10,p11,p12,p13,p14,p15);}
}

public virtual void ForwardBoolList(string p0 ,string p1,
string p2 ,bool p3 ,int[]p4 ){
if(listener !=null){
listener.m(p0,p1,p2,p3,p4);}
}

/// <summary>
/// Has the same parameter list as ForwardBoolList and ForwardSignal, yet calls d instead of m or i,
/// so the listener method that runs depends on the name used here, not on the argument types.
/// </summary>
public virtual void ForwardDirectoryList(string p0 ,string p1,
string p2 ,bool p3 ,int[]p4 ){
if(listener !=null){
listener.d(p0,p1,p2,p3,p4);}
}

/// <summary>
/// ForwardStatus and ForwardMessage take identical arguments but reach d and W respectively.
/// </summary>
public virtual void ForwardStatus(string p0,int p1,string p2 )
{if(listener !=null){
listener.d(p0,p1,p2);}
}

public virtual void ForwardMessage(string p0 ,int p1,string p2 ){
if(listener !=null){
listener.W(p0,p1,p2);}
}

public virtual void ForwardTextList(string p0 ,string p1,
string p2 ,string p3 ,int[]p4 ){
if(listener!=null){
listener.W(p0,p1,p2,p3,p4);}
}

public virtual void ForwardFileEntry(string p0,string p1,string p2 ,int p3 ,int p4,
int p5 ,long p6 ,string p7,string p8,int p9 ,long p10,
long p11 ,long p12 ,int p13 ,int p14 ,string p15,string[]p16,bool p17,
int[]p18 ){
if(listener!=null){
listener.m(p0,p1,p2,p3,p4,p5,p6,p7,p8,p9,p10,p11,p12,p13,p14,p15,p16,
p17,p18);}
}

public virtual void ForwardRecord(string p0 ,string p1,
string p2 ,long p3 ,int p4 ,int[]p5 ){
if(listener !=null){
listener.m(p0,p1,p2,p3,p4,p5);}
}

public virtual void ForwardSignal(string p0 ,string p1,
string p2 ,bool p3 ,int[]p4 ){
if(listener !=null){
listener.i(p0,p1,p2,p3,p4);}
}

public virtual void ForwardAuthRequest(string p0 ,string p1,
string p2 ,string p3 ,int p4,bool p5,int[]p6 ){
if(listener!=null){
listener.d(p0,p1,p2,p3,p4,p5,p6);}
}

public virtual void ForwardPacket(string p0 ,string p1,
string p2,long p3,bool p4,int[]p5){
if(listener!=null){
listener.d(p0,p1,p2,p3,p4,p5);}
}

/// <summary>
/// Forwards sixteen arguments, ten of them arrays, in one call; the listener receives the same
/// array references.
/// </summary>
public virtual void ForwardBatch(string p0,string p1,
string p2 ,int p3 ,int[]p4,long[]p5,
string[] p6,string[]p7,int[]p8,long[]p9,long[]p10,long[]p11,int[]p12,
int[]p13,string[]p14,int[]p15 ){
if(listener!=null){
listener.d(p0,p1,p2,p3,p4,p5,p6,p7,p8,p9,p10,p11,p12,p13,p14,p15);}
}

public virtual void ForwardError(string p0,int p1,string p2,string p3 ){
if(listener!=null){
listener.m(p0,p1,p2,p3);}
}

public virtual void ForwardInfo(string p0,string p1,string p2 ,int p3 ,string[]p4,int[]p5 ){
if(listener!=null){
listener.W(p0,p1,p2,p3,p4,p5);}
}

/// <summary>
/// Matches the parameter list of ForwardFileTransfer exactly but calls W instead of m.
/// </summary>
public virtual void ForwardLongEntry(string p0,string p1,
string p2 ,int p3,long p4,string p5,
string p6,int p7 ,long p8,long p9,long p10,int p11,int p12 ,string p13,
bool p14 ,int[]p15 ){
if(listener !=null){
listener.W(p0,p1,p2,p3,p4,p5,p6,p7,p8,p9,p10,p11,p12,p13,p14,p15);}
}

public virtual void ForwardPair(string p0,string p1 ){
if(listener!=null){
listener.m(p0,p1);}
}

/// <summary>
/// Ten arguments, passed in the order they arrive.
/// </summary>
public virtual void ForwardResult(string p0,string p1,string p2,string p3,
string p4,bool[]p5,bool[]p6,string[]p7,string[]p8,string p9){
if(listener!=null){
listener.m(p0,p1,p2,p3,p4,p5,p6,p7,p8,p9);}
}}

}
