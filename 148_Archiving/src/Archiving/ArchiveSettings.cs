/*
 * Exposes archive-wide settings and per-entry values through get/set pairs that delegate to a
 * single SettingsEngine created in the constructor. Setters and actions convert EdiException from
 * the engine into ClientException, while most getters call the engine with no try block. Entry
 * members look up an element by index in the collection returned by dRE() and cast it to
 * CloneableState on every call. Compression and encryption settings are translated between integer
 * codes and names by fixed switch tables. Report methods pass engine callbacks on to an optional
 * SettingsListener. Dispose nulls the engine, so no other member may be called after it.
 */
using System;
using System.Data.Common;
using System.IO;
namespace Archiving{
internal class ArchiveSettings: SettingsBase, ICompressionCore, IDisposable{
/// <summary>
/// Both shorter constructors chain to the three-argument constructor, passing null for the listener
/// and, where it is not given, null for the owner.
/// </summary>
public ArchiveSettings():
this((SettingsListener)null){
}
public ArchiveSettings(SettingsListener listener):
this(listener, (object)null){
}
 private SettingsEngine engine = null;
 private SettingsListener settingsListener = null;
 /// <summary>
 /// A null owner makes this object serve as the engine's owner. An EdiException at any seeding step
 /// is caught and dropped, so construction still succeeds. It keeps whatever values were set before
 /// the failure, and engine stays null if the SettingsEngine constructor itself throws.
 /// </summary>
 public ArchiveSettings(SettingsListener listener, object owner){
settingsListener = listener;
try{
 this.engine = new SettingsEngine(this, owner == null ? this : owner);
// The seeding calls match the setters below. Level 4 goes through dQS, which SetLevel also uses.
// Code 0 goes through A(int), as in SetCompressionMethod, so GetCompressionMethodName starts out
// reporting DEFLATE. O(0) matches SetEncryptionMethod, so the encryption name starts out as
// DEFAULT.
this.engine.dQB("");
this.engine.dQS(4);
this.engine.A(0);
this.engine.O(0);
this.engine.O("");
this.engine.A("");
((NativeSettingsBase)this.engine).b(true);
this.engine.q("");
this.engine.n(true);
this.engine.V("");
}catch(EdiException){
}
}
/// <summary>
/// A second call finds engine already null and returns without doing anything.
/// </summary>
public void Dispose(){
bool isDisposed;
isDisposed = this.engine == null;
if(!isDisposed){
this.engine.Dispose();
this.engine = null;
}
}
public virtual string GetName(){
 string name; 
name = this.engine.FV();
return name;
}
public virtual void SetName(string name){
try{
this.engine.dQB(name);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual int GetLevel(){
 int level; 
level = this.engine.Fj();
return level;
}
public virtual void SetLevel(int level){
try{
this.engine.dQS(level);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual int GetCompressionMethod(){
 int method; 
method = this.engine.f();
return method;
}
/// <summary>
/// Converts the engine's code to a name, so 1 gives "PPMD". A code outside 0..2 throws EdiException
/// inside the try, which the catch rethrows as ClientException, so callers see only
/// ClientException.
/// </summary>
public virtual string GetCompressionMethodName(){
 int method = default; 
 string name;
try{
method = GetCompressionMethod();
int value = method;
switch(value){
case 0:
name = "DEFLATE";
break;
case 1:
name = "PPMD";
break;
case 2:
name = "BZIP_2";
break;
default:
throw new EdiException("The Enum value '" + method + "' is invalid.");
}
}catch(EdiException ex){
throw new ClientException(ex);
}
return name;
}
public virtual void SetCompressionMethod(int method){
try{
this.engine.A(method);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Matching upper-cases the input first, so "bzip_2" becomes "BZIP_2" and stores code 2. A null
/// name and an unknown name both reach the caller as ClientException.
/// </summary>
public virtual void SetCompressionMethodName(string name){
try{
bool isValid;
isValid = !(name == null);
if(!isValid){
throw new EdiException("The Enum string value can't be null.");
}
 string value = name.ToUpper();
switch(value){
case "DEFLATE":
SetCompressionMethod(0);
break;
case "PPMD":
SetCompressionMethod(1);
break;
case "BZIP_2":
SetCompressionMethod(2);
break;
default:
throw new EdiException("The Enum string value '" + name + "' is invalid.");
}
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual int GetEncryptionMethod(){
 int method; 
method = this.engine.D();
return method;
}
/// <summary>
/// Uses the same scheme as the compression table but with four codes, 0 to 3. A negative code, or a
/// code of 4 or more, ends as ClientException.
/// </summary>
public virtual string GetEncryptionMethodName(){
 int method = default; 
 string name;
try{
method = this.GetEncryptionMethod();
int value = method;
switch(value){
case 0:
name = "DEFAULT";
break;
case 1:
name = "AESWEAK";
break;
case 2:
name = "AESSTRONG";
break;
case 3:
name = "AESMAXIMUM";
break;
default:
throw new EdiException("The Enum value '" + method + "' is invalid.");
}
}catch(EdiException ex){
throw new ClientException(ex);
}
return name;
}
public virtual void SetEncryptionMethod(int method){
try{
this.engine.O(method);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// This is the inverse of GetEncryptionMethodName. For example, "AesStrong" upper-cases to
/// "AESSTRONG" and stores code 2.
/// </summary>
public virtual void SetEncryptionMethodName(string name){
try{
bool isValid;
isValid = !(name == null);
if(!isValid){
throw new EdiException("The Enum string value can't be null.");
}
 string value = name.ToUpper();
switch(value){
case "DEFAULT":
this.SetEncryptionMethod(0);
break;
case "AESWEAK":
this.SetEncryptionMethod(1);
break;
case "AESSTRONG":
this.SetEncryptionMethod(2);
break;
case "AESMAXIMUM":
this.SetEncryptionMethod(3);
break;
default:
throw new EdiException("The Enum string value '" + name + "' is invalid.");
}
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string GetPassword(){
 string password; 
password = this.engine.dRp();
return password;
}
public virtual void SetPassword(string password){
try{
this.engine.O(password);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string GetComment(){
 string comment; 
comment = this.engine.dTW();
return comment;
}
public virtual void SetComment(string comment){
try{
this.engine.A(comment);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Each entry getter re-reads dRE() and casts the element at index to CloneableState. Because the
/// getters have no try block, errors from that lookup or cast reach the caller unconverted, and so
/// does any EdiException.
/// </summary>
public virtual int GetEntryAttributes(int index){
 int attributes; 
attributes = ((CloneableState)this.engine.dRE()[index]).G();
return attributes;
}
/// <summary>
/// Entry setters convert only EdiException into ClientException. Exceptions raised by the index
/// lookup or the CloneableState cast pass through unchanged.
/// </summary>
public virtual void SetEntryAttributes(int index,int attributes){
try{
((CloneableState)this.engine.dRE()[index]).s(attributes);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string GetEntryName(int index){
 string name; 
name = ((CloneableState)this.engine.dRE()[index]).b();
return name;
}
public virtual void SetEntryName(int index,string name){
try{
((CloneableState)this.engine.dRE()[index]).H(name);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual long GetEntrySize(int index){
 long size; 
size = ((CloneableState)this.engine.dRE()[index]).y();
return size;
}
public virtual void SetEntrySize(int index,long size){
try{
((CloneableState)this.engine.dRE()[index]).M(size);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string GetEntryComment(int index){
 string comment; 
comment = ((CloneableState)this.engine.dRE()[index]).O();
return comment;
}
public virtual void SetEntryComment(int index,string comment){
try{
((CloneableState)this.engine.dRE()[index]).b(comment);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual long GetEntryOffset(int index){
 long offset; 
offset = ((CloneableState)this.engine.dRE()[index]).P();
return offset;
}
public virtual int GetEntryMethod(int index){
 int method; 
method = ((CloneableState)this.engine.dRE()[index]).M();
return method;
}
public virtual void SetEntryMethod(int index,int method){
try{
((CloneableState)this.engine.dRE()[index]).t(method);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual long GetEntryCompressedSize(int index){
 long size; 
size = ((CloneableState)this.engine.dRE()[index]).s();
return size;
}
public virtual string GetEntryPath(int index){
 string path; 
path = ((CloneableState)this.engine.dRE()[index]).q();
return path;
}
public virtual void SetEntryPath(int index,string path){
try{
((CloneableState)this.engine.dRE()[index]).y(path);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual long GetEntryDate(int index){
 long date; 
date = ((CloneableState)this.engine.dRE()[index]).iV();
return date;
}
public virtual int GetEntryDisk(int index){
 int disk; 
disk = ((CloneableState)this.engine.dRE()[index]).iU();
return disk;
}
public virtual void SetEntryDisk(int index,int disk){
try{
((CloneableState)this.engine.dRE()[index]).n(disk);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string GetEntryText(int index){
 string text; 
text = ((CloneableState)this.engine.dRE()[index]).FV();
return text;
}
public virtual  byte[] GetEntryBytes(int index){
 byte[] data; 
data = ((CloneableState)this.engine.dRE()[index]).iq();
return data;
}
/// <summary>
/// Decodes the entry's raw bytes, the same iq() result that GetEntryBytes returns, using
/// TextCodec2.n and the engine's ov() value. This differs from GetEntryText, which returns FV()
/// instead.
/// </summary>
public virtual string GetEntryEncodedText(int index){
try{
return TextCodec2.n(((CloneableState)this.engine.dRE()[index]).iq(), this.engine.ov());
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// The entry receives a clone of the caller's array, so later writes to that array do not reach the
/// entry. A null array is passed on as null.
/// </summary>
public virtual void SetEntryBytes(int index, byte[] data){
try{
((CloneableState)this.engine.dRE()[index]).ps(data != null ? (byte[])data.Clone() : null);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// The argument is built by ByteConverter.BQ from data, offset and length before it is handed to
/// the entry.
/// </summary>
public virtual void SetEntryBytesRange(int index, byte[] data, int offset, int length){
try{
((CloneableState)this.engine.dRE()[index]).ps(ByteConverter.BQ(data, offset, length));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Text becomes bytes through ByteConverter.sQ. This is not the TextCodec2 and ov() path that
/// GetEntryEncodedText and SetExtraText use.
/// </summary>
public virtual void SetEntryText(int index, string text){
try{
((CloneableState)this.engine.dRE()[index]).ps(ByteConverter.sQ(text));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual Stream GetEntryStream(int index){
 Stream stream; 
stream = (Stream)((CloneableState)this.engine.dRE()[index]).iG();
return stream;
}
/// <summary>
/// The caller's Stream is cast to NativeStream before it is handed on. The cast sits inside the
/// try, but only EdiException is converted to ClientException.
/// </summary>
public virtual void SetEntryStream(int index,Stream stream){
try{
((CloneableState)this.engine.dRE()[index]).e((NativeStream)stream);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Returns the entry's Fr() result, whereas GetEntryStream returns iG(). Both results are cast to
/// Stream.
/// </summary>
public virtual Stream OpenEntryStream(int index){
 Stream stream; 
stream = (Stream)((CloneableState)this.engine.dRE()[index]).Fr();
return stream;
}
/// <summary>
/// The stream is cast to NativeStream and passed to pM, a different entry call from the e that
/// SetEntryStream uses.
/// </summary>
public virtual void SetEntryOutputStream(int index,Stream stream){
try{
((CloneableState)this.engine.dRE()[index]).pM((NativeStream)stream);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string GetEntryHash(int index){
 string hash; 
hash = ((CloneableState)this.engine.dRE()[index]).ib();
return hash;
}
public virtual void SetEntryHash(int index,string hash){
try{
((CloneableState)this.engine.dRE()[index]).L(hash);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual bool IsEntryEncrypted(int index){
 bool encrypted; 
encrypted = ((CloneableState)this.engine.dRE()[index]).iy();
return encrypted;
}
public virtual bool IsDirty(){
 bool dirty; 
dirty = this.engine.dTm();
return dirty;
}
/// <summary>
/// Uses the same NativeSettingsBase cast and call that the constructor uses to start the value at
/// true.
/// </summary>
public virtual void SetEnabled(bool enabled){
try{
((NativeSettingsBase)this.engine).b(enabled);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string GetFileName(){
 string fileName; 
fileName = this.engine.c();
return fileName;
}
public virtual void SetFileName(string fileName){
try{
this.engine.q(fileName);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual bool IsSealed(){
 bool isSealed; 
isSealed = this.engine.dTd();
return isSealed;
}
public virtual void SetSealed(bool isSealed){
try{
this.engine.n(isSealed);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string GetDescription(){
 string description; 
description = this.engine.H();
return description;
}
public virtual void SetDescription(string description){
try{
this.engine.V(description);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual  byte[] GetExtra(){
 byte[] extra; 
extra = this.engine.P();
return extra;
}
public virtual void SetExtra( byte[] extra){
try{
this.engine.eC(extra);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Applies the same ByteConverter.BQ slicing as SetEntryBytesRange, but to the archive-wide value
/// that eC sets.
/// </summary>
public virtual void SetExtraRange( byte[] extra, int offset, int length){
try{
this.engine.eC(ByteConverter.BQ(extra, offset, length));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Text is encoded with TextCodec2.V and the engine's ov() value. This is the counterpart of the
/// TextCodec2.n decoding in GetEntryEncodedText.
/// </summary>
public virtual void SetExtraText(string text){
try{
this.engine.eC(TextCodec2.V(text, this.engine.ov()));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Reset(){
try{
this.engine.dRB();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Open(){
try{
this.engine.Z();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Rewind(){
try{
this.engine.dRu();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string Resolve(string name){
try{
return this.engine.ddB(name);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetTarget(string target){
try{
this.engine.eb(target);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetSource(string source){
try{
this.engine.dQE(source);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Clear(){
try{
this.engine.dRY();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetPath(string path){
try{
this.engine.OY(path);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Validate(){
try{
this.engine.dRF();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Compact(){
try{
this.engine.dRC();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Input and output streams are cast to NativeStream in the same way as the entry streams, and go
/// to dQT and dQl respectively.
/// </summary>
public virtual void SetInputStream(Stream stream){
try{
this.engine.dQT((NativeStream)stream);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetOutputStream(Stream stream){
try{
this.engine.dQl((NativeStream)stream);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetOutputPath(string path){
try{
this.engine.ed(path);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Each Report method forwards its arguments unchanged and in order to the listener given at
/// construction. It does nothing when that listener was null.
/// </summary>
public virtual void ReportFlags(int index,bool[] flags){
bool noListener;
noListener = settingsListener == null;
if(!noListener){
settingsListener.v(index, flags);
}
}
public virtual void ReportIndex(int index){
bool noListener;
noListener = settingsListener == null;
if(!noListener){
settingsListener.Y(index);
}
}
public virtual void ReportDetails(string text,int code,int count,string detail,bool[] flags){
bool noListener;
noListener = settingsListener == null;
if(!noListener){
settingsListener.R(text, code, count, detail, flags);
}
}
public virtual void ReportList(string[] names,bool[] flags){
bool noListener;
noListener = settingsListener == null;
if(!noListener){
settingsListener.b(names, flags);
}
}
/// <summary>
/// Resolves to the two-argument overload R(int, string[]), which is separate from the five-argument
/// R that ReportDetails calls.
/// </summary>
public virtual void ReportNames(int index,string[] names){
bool noListener;
noListener = settingsListener == null;
if(!noListener){
settingsListener.R(index, names);
}
}
public virtual void ReportBlock( byte[] data,string name,long position,int length){
bool noListener;
noListener = settingsListener == null;
if(!noListener){
settingsListener.P(data, name, position, length);
}
}
}
}
