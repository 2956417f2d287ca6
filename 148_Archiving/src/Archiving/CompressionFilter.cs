/*
 * Holds one CompressionEncoder and exposes its finishing flag, level, input bytes, output bytes
 * and method code. It also provides actions that drive the encoder or wrap a caller's stream with
 * it. The constructor seeds the encoder, and setters and actions convert EdiException into
 * ClientException. The method code converts to and from the names DEFLATE, ZLIB and GZIP through
 * fixed switch tables. Callbacks go to an optional FilterListener.
 */
using System;
using System.Data.Common;
using System.IO;
namespace Archiving{
internal class CompressionFilter: FilterBase2, IDisposable{
public CompressionFilter():
this((FilterListener)null){
}
public CompressionFilter(FilterListener listener):
this(listener, (object)null){
}
 private CompressionEncoder encoder = null;
 private FilterListener filterListener = null;
 /// <summary>
 /// Seeding turns finishing on, sets level 4, sets an empty rather than null input array, and sets
 /// method 0, which GetFormatName reports as DEFLATE. An EdiException during seeding is dropped,
 /// and encoder stays null if the CompressionEncoder constructor throws.
 /// </summary>
 public CompressionFilter(FilterListener listener, object owner){
filterListener = listener;
try{
encoder = new CompressionEncoder(this, owner == null ? this : owner);
encoder.SetFinishing(true);
encoder.SetLevel(4);
encoder.SetInput(new byte[0]);
encoder.SetMethod(0);
}catch(EdiException){
}
}
public void Dispose(){
bool isDisposed;
isDisposed = encoder == null;
if(!isDisposed){
encoder.Dispose();
encoder = null;
}
}
public virtual bool IsFinal(){
 bool isFinal; 
isFinal = encoder.GetFinishing();
return isFinal;
}
public virtual void SetFinal(bool isFinal){
try{
encoder.SetFinishing(isFinal);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual int GetLevel(){
 int level; 
level = encoder.GetLevel();
return level;
}
public virtual void SetLevel(int level){
try{
encoder.SetLevel(level);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// The header is the encoder's input, and GetTrailer below reads the encoder's output. The output
/// has no matching setter here.
/// </summary>
public virtual  byte[] GetHeader(){
 byte[] header; 
header = encoder.GetInput();
return header;
}
public virtual void SetHeader( byte[] header){
try{
encoder.SetInput(header);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetHeaderRange( byte[] header, int offset, int length){
try{
encoder.SetInput(ByteConverter.BQ(header, offset, length));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetHeaderText(string text){
try{
encoder.SetInput(TextCodec2.V(text, encoder.ov()));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual  byte[] GetTrailer(){
 byte[] trailer; 
trailer = encoder.GetOutput();
return trailer;
}
public virtual int GetFormat(){
 int format; 
format = encoder.GetMethod();
return format;
}
/// <summary>
/// For example, code 2 gives "GZIP". A code outside 0..2 throws EdiException inside the try, which
/// becomes ClientException.
/// </summary>
public virtual string GetFormatName(){
 int format = default; 
 string name;
try{
format = GetFormat();
int value = format;
switch(value){
case 0:
name = "DEFLATE";
break;
case 1:
name = "ZLIB";
break;
case 2:
name = "GZIP";
break;
default:
throw new EdiException("The Enum value '" + format + "' is invalid.");
}
}catch(EdiException ex){
throw new ClientException(ex);
}
return name;
}
public virtual void SetFormat(int format){
try{
encoder.SetMethod(format);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// The name is upper-cased first, so "zlib" becomes "ZLIB" and stores code 1. A null name and an
/// unknown name both end as ClientException.
/// </summary>
public virtual void SetFormatName(string name){
try{
bool isValid;
isValid = !(name == null);
if(!isValid){
throw new EdiException("The Enum string value can't be null.");
}
 string value = name.ToUpper();
switch(value){
case "DEFLATE":
this.SetFormat(0);
break;
case "ZLIB":
this.SetFormat(1);
break;
case "GZIP":
this.SetFormat(2);
break;
default:
throw new EdiException("The Enum string value '" + name + "' is invalid.");
}
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// The flag goes to FinishBlock, not to SetFinishing, which is what SetFinal and IsFinal use.
/// </summary>
public virtual void SetAutoFlush(bool autoFlush){
try{
encoder.FinishBlock(autoFlush);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Finish(){
try{
encoder.FinishToBuffer();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string Resolve(string name){
try{
return encoder.ddB(name);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Close(){
try{
encoder.Compress();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Flush(){
try{
encoder.CompressToBuffer();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Returns the encoder's wrapper around the given stream after casting it to NativeStream and back
/// to Stream. Decompress follows the same pattern through CreateEncoderStream instead of
/// WrapStream.
/// </summary>
public virtual Stream Compress(Stream stream){
try{
return (Stream)encoder.WrapStream((NativeStream)stream);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual Stream Decompress(Stream stream){
try{
return (Stream)encoder.CreateEncoderStream((NativeStream)stream);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Commit(){
try{
encoder.ResetState();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// ReportData and ReportBytes both take a byte array but forward to different listener methods, u
/// and t. ReportEntry uses the u overload that takes an int and a string.
/// </summary>
public virtual void ReportData( byte[] data){
bool noListener;
noListener = filterListener == null;
if(!noListener){
filterListener.u(data);
}
}
public virtual void ReportBytes( byte[] data){
bool noListener;
noListener = filterListener == null;
if(!noListener){
filterListener.t(data);
}
}
public virtual void ReportEntry(int code,string message){
bool noListener;
noListener = filterListener == null;
if(!noListener){
filterListener.u(code, message);
}
}
}
}
