/*
 * Wraps a single ArchiveComponent behind get/set and action methods. Setters and actions convert
 * EdiException into ClientException, while getters call straight through. Byte data can be
 * supplied whole, as a slice through ByteConverter.BQ, or as text encoded with TextCodec2.V and
 * the component's ov() value. Each of these forms exists for both SetArchiveBytes and
 * SetEncodedData. Report methods forward callbacks to an optional ReportListener.
 */
using System;
using System.Data.Common;
using System.IO;
namespace Archiving{
internal class ArchiveWriter2: ArchiveHandle, ICompressionCore, IDisposable{
public ArchiveWriter2():
this((ReportListener)null){
}
public ArchiveWriter2(ReportListener listener):
this(listener, (object)null){
}
 private ArchiveComponent component = null;
 private ReportListener reportListener = null;
 /// <summary>
 /// When owner is null, this object serves as the component's owner. The component is seeded with
 /// an empty string through dQB and an empty file name. An EdiException during this is dropped,
 /// which leaves component null if the ArchiveComponent constructor threw.
 /// </summary>
 public ArchiveWriter2(ReportListener listener, object owner){
reportListener = listener;
try{
component = new ArchiveComponent(this, owner == null ? this : owner);
component.dQB("");
component.SetFileName("");
}catch(EdiException){
}
}
/// <summary>
/// Calling Dispose more than once is harmless because the null check skips the second call, but
/// other members must not be used afterward.
/// </summary>
public void Dispose(){
bool isDisposed;
isDisposed = component == null;
if(!isDisposed){
component.Dispose();
component = null;
}
}
public virtual string GetText(){
 string text; 
text = component.FV();
return text;
}
public virtual void SetText(string text){
try{
component.dQB(text);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// The label is stored as the component's file name, so GetLabel returns whatever SetLabel or the
/// constructor's empty seed last put there.
/// </summary>
public virtual string GetLabel(){
 string label; 
label = component.GetFileName();
return label;
}
public virtual void SetLabel(string label){
try{
component.SetFileName(label);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual  byte[] GetData(){
 byte[] data; 
data = component.GetArchiveBytes();
return data;
}
public virtual void SetData( byte[] data){
try{
component.SetArchiveBytes(data);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetDataRange( byte[] data, int offset, int length){
try{
component.SetArchiveBytes(ByteConverter.BQ(data, offset, length));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Text is encoded with the component's ov() value and stored through SetArchiveBytes. SetRawText
/// encodes the same way but stores through SetEncodedData.
/// </summary>
public virtual void SetEncodedText(string text){
try{
component.SetArchiveBytes(TextCodec2.V(text, component.ov()));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetRawData( byte[] data){
try{
component.SetEncodedData(data);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetRawDataRange( byte[] data, int offset, int length){
try{
component.SetEncodedData(ByteConverter.BQ(data, offset, length));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetRawText(string text){
try{
component.SetEncodedData(TextCodec2.V(text, component.ov()));
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Reset(){
try{
component.dRB();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Commit(){
try{
component.CreateArchive();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual string Resolve(string name){
try{
return component.ddB(name);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Close(){
try{
component.ExtractArchive();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void Finish(){
try{
component.ResetComponent();
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetInputStream(Stream stream){
try{
component.dQT((NativeStream)stream);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// SetStream passes the stream to component.dQl, while SetOutputStream passes it to
/// component.SetStream, so the two methods are not interchangeable. SetInputStream uses dQT.
/// </summary>
public virtual void SetStream(Stream stream){
try{
component.dQl((NativeStream)stream);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
public virtual void SetOutputStream(Stream stream){
try{
component.SetStream((NativeStream)stream);
}catch(EdiException ex){
throw new ClientException(ex);
}
}
/// <summary>
/// Each Report method forwards to the listener only when one was given at construction; otherwise
/// the callback is dropped.
/// </summary>
public virtual void ReportFlags(int index,bool[] flags){
bool noListener;
noListener = reportListener == null;
if(!noListener){
reportListener.r(index, flags);
}
}
public virtual void ReportIndex(int index){
bool noListener;
noListener = reportListener == null;
if(!noListener){
reportListener.X(index);
}
}
public virtual void ReportDetails(string text,int code,int count,string detail,bool[] flags){
bool noListener;
noListener = reportListener == null;
if(!noListener){
reportListener.P(text, code, count, detail, flags);
}
}
public virtual void ReportList(string[] names,bool[] flags){
bool noListener;
noListener = reportListener == null;
if(!noListener){
reportListener.y(names, flags);
}
}
public virtual void ReportBlock( byte[] data,string name,long position,int length){
bool noListener;
noListener = reportListener == null;
if(!noListener){
reportListener.N(data, name, position, length);
}
}
}
}
