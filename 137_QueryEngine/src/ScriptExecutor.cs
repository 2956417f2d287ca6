/*
 * Runs a ScriptRequest through subclass hooks and returns the text that arrived through
 * WriteChunk. ExecuteWith calls BeginRequest, sends the request with the given method, calls
 * EndRequest, then reads the buffer; Post, Get and Execute fix the method or encoding. Only chunks
 * of kind 1 are kept, and the first CdcException raised while appending is stored and rethrown by
 * the next read. The other On callbacks do nothing.
 */
#pragma warning disable 1591
#pragma warning disable 0219
#pragma warning disable 0168

namespace QueryEngine
{
internal abstract class ScriptExecutor{
protected internal abstract void BeginRequest(ScriptRequest request);
protected internal abstract void EndRequest(ScriptRequest request);
protected internal CdcException pendingError ;protected internal ByteBuffer2 resultBuffer = new ByteBuffer2();
public ScriptExecutor(){
}
public string Execute(ScriptRequest request,string method){
string result=ExecuteWith(request,method,null);return result;
}
public string ExecuteWith(ScriptRequest request,string method,string encoding){
this.BeginRequest(request);request.Send(method);this.EndRequest(request);string result=ReadResult(encoding);return result;
}
public string Post(ScriptRequest request){
string result=ExecuteWith(request,"POST",null);return result;}
public string Get(ScriptRequest request){
string result=ExecuteWith(request,"GET",null);return result;}
public string Run(){
string result=ReadResult(null);return result;}
public string ReadResult(string encoding){
// A stored append error takes precedence over any buffered text, and since it is never cleared
// here, every later read throws it too.
string result;if(pendingError!=null){throw pendingError;}
// Without an encoding the buffer's trimmed text is returned; with one, the encoding is set on the
// buffer first and the text is read with GetText.
if(StringUtil.IsNullOrEmpty(encoding)){result=resultBuffer.ReadTextTrimmed();}else{resultBuffer.SetEncoding(encoding);result=resultBuffer.GetText();}
return result;}
public void OnMessage(int code,string message){
}
public void OnProgress(string name,int value,string text){
}
public void OnWarning(int code,string message){
}
public void OnStatus(int status){
}
public void OnDebug(int level,string message){
}
public void OnOutput(string name,string value){
}
public void OnDetail(int code,string name,string value){
}
public void OnFlags(string name,bool[] flags){
}
public void OnRecord(string first,string second,string third,string fourth,string fifth,bool flag){
}
public void OnBlob(byte[] data,string first,string second,string third,bool[] flags){
}
public void OnText(string text){
}
public void OnCount(int count){
}
public void OnItem(string name,int value,string text){
}
public virtual void WriteChunk(int kind,byte[] data,int offset,int length){
// Once an error is stored, later chunks are dropped, so the buffer holds only data that arrived
// before the failure.
if(kind==1&&pendingError==null){try{resultBuffer.AppendRange(data,offset,length);}catch(CdcException error){pendingError=error;}}
}
}
}
