/*
 * Runs one HTTP request on behalf of another command and streams the response into a
 * ResponseParser that emits output rows. Execute builds the request and the parser, registers
 * itself as the executor's response sink and runs the request, always calling executor.f()
 * afterwards. It then calls hu on any response stream and rethrows an error captured during data
 * callbacks as a FeedState. Only after that does it call parser.y(). Body bytes reach a UTF-8
 * writer whose sink is this object, and parsed characters enter through OnBodyChars. DownloadBytes
 * reuses CreateExecutor to fetch raw bytes instead.
 */
using System;
using System.Data.Common;

namespace SharePointConnector {
internal class RestRequestExecutor : ICommand, IResponseSink, global::IResponseHandler, IHttpEventSink {
/// <summary>
/// Set by OnDataBlock instead of throwing inside the callback; Execute turns it into a FeedState
/// once the request has finished.
/// </summary>
private System.Exception error;
private ResponseParser parser;
private IRequestContext context;
private HttpExecutor executor;
private ResultHandler responseStream;
public void Execute(IRequestContext request) {
CreateExecutor(request, request.YY("url"));
CreateParser(request);
executor.E((IResponseSink)this);
try {
executor.G();
} finally {
executor.f();
}
bool flag = responseStream == null;
if (!flag) {
try {
// Exceptions from hu are swallowed, so a stream problem cannot hide a captured request error.
responseStream.hu();
} catch (System.Exception) {
}
}
flag = this.error == null;
if (!flag) {
throw new FeedState("ExecuteRequest", ODataHelper.YQ(this.error));
}
parser.y();
}
public byte[] DownloadBytes(IRequestContext request, string url, string target) {
CreateExecutor(request, url);
byte[] data = new BinaryDownloader().H(executor, target);
return data;
}
private void CreateExecutor(IRequestContext request, string url) {
string edition = request.YY("edition");
string accessToken = request.YY("OAuthAccessToken");
HttpRequest httpRequest;
bool isDownload;
int timeout;
// For the SharepointOnline edition, the token and UseSSO checks can refuse the request with
// "Access token is required" before anything is built.
bool flag = !ODataHelper.Ko(edition, "SharepointOnline") || !ODataHelper.hY(accessToken) || ODataHelper.Kq(request.YY("UseSSO"), false);
if (!flag) {
throw new FeedState("500", "Access token is required.");
}
context = request;
// This object is passed as the writer's event sink, so decoded text comes back through its
// callbacks.
writer = new Utf8Writer("UTF8", (IHttpEventSink)this);
httpRequest = new HttpRequest(context.hO(), Capabilities.sg(context));
flag = ODataHelper.hY(accessToken);
if (!flag) {
httpRequest.I("Bearer " + accessToken);
}
httpRequest.BI(url);
// ReadTimeout is applied only for the DownloadDocument and DownloadAttachment operations, and only
// when the value from KY is above zero.
isDownload = ODataHelper.Ko(context.YY("operationname"), "DownloadDocument") || ODataHelper.Ko(context.YY("operationname"), "DownloadAttachment");
flag = !isDownload;
if (!flag) {
timeout = ODataHelper.KY(request.YY("ReadTimeout"), -1);
flag = timeout <= 0;
if (!flag) {
httpRequest.Bo(timeout);
}
}
flag = responseStream == null;
if (!flag) {
// A stream set earlier through SetResponseStream is attached to the request.
httpRequest.nF(responseStream);
}
executor = new HttpExecutor(httpRequest);
}
private void CreateParser(IRequestContext request) {
parser = new ResponseParser(request);
parser.x(true);
// The repeat XPath is read from the stored context, which CreateExecutor sets, so the parser must
// be created after the executor.
parser.E(new global::PropertyBag(), context.YY("repeatElementXPath"), true);
}
public ResultHandler GetResponseStream() {
ResultHandler stream = responseStream;
return stream;
}
public void SetResponseStream(ResultHandler stream) {
responseStream = stream;
}
public void OnHeaderValue(int index, string value) {}
public void OnCookie(string name, int index, string value) {}
public void OnHeaderName(int index, string name) {}
public void OnRedirect(int code) {}
public void OnWarning(int code, string message) {}
public void OnResponseHeader(string name, string value) {
bool flag = !ODataHelper.Ko(name, "content-type");
if (!flag) {
// The content-type header value is passed to the parser before the body arrives.
parser.n(value);
}
}
public void OnInfo(int code, string name, string value) {}
public void OnFlags(string name, bool[] flags) {}
public void OnEntry(string name, string value, string type, string path, string extra, bool last) {}
public void OnRawPart(byte[] data, string name, string type, string path, bool[] flags) {}
public void OnMessage(string message) {}
public void OnStatusCode(int code) {}
public void OnEvent(string name, int code, string message) {}
public void OnDataBlock(int kind, long offset, int length, byte[] data) {
// Only blocks of kind 1 are handled. Every such block goes to the writer, but the buffer stops
// taking new blocks once its W() reaches 2048.
bool flag = !(kind == 1);
if (!flag) {
try {
flag = buffer.W() >= 2048;
if (!flag) {
buffer.G(data);
}
writer.H(data, 0, data.Length);
} catch (System.Exception ex) {
this.error = ex;
}
}
}
public string GetDefaultOutput() {
string output = null;
return output;
}
public void OnBodyChars(char[] chars, int offset, int count) {
parser.V(chars, offset, count);
}
private Utf8Writer writer = null;
private ByteBuffer buffer = new ByteBuffer();
}
}
