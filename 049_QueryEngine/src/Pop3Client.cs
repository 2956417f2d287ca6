/*
 * Runs a POP3 session over MailTransport. Public calls such as Login, RetrieveMessage and
 * DeleteMessage go through Run to Perform, which allows one numbered action at a time and sends
 * commands with SendCommand, failing on any reply not starting with "+". For multi-line replies
 * Perform sets readMode and blocks in WaitForResponse while incoming lines reach ProcessData,
 * which parses headers, body, LIST or UIDL lines and returns readMode to 0 at the end. Parsed
 * headers fill the header list and the subject, from, to and similar fields. Lines, progress and
 * messages go to an IClientObserver when the owner implements it.
 */
using System;
namespace QueryEngine {
internal class Pop3Client : MailTransport {
protected internal static byte[] PlusPrefixBytes = AsciiBytes.up("+");
protected internal static byte[] StartTlsBytes = AsciiBytes.up("STLS\r\n");
private long bytesReceived;
private string apopTimestamp = "";
/// <summary>
/// Number of the action Perform is running; 0 means idle, and Perform refuses to start another
/// action while it is nonzero.
/// </summary>
private int currentAction = 0;
/// <summary>
/// Chooses how ProcessData treats lines: 0 passes them to the base class, 1 parses headers, 2 reads
/// the body, 3 parses LIST lines and 4 parses UIDL lines; WaitForResponse waits until it is 0
/// again.
/// </summary>
private int readMode = 0;
private int messageCount = 0;
private long mailboxSize = 0L;
/// <summary>
/// Message that RETR, TOP, DELE, LIST n and UIDL n refer to; SetMessageNumber keeps it at 1 or
/// above.
/// </summary>
private int messageNumber = 1;
/// <summary>
/// 0 sends RETR and a positive count sends TOP with that many lines. -1 sends TOP with 0 lines and
/// is set only while RetrieveHeaders runs.
/// </summary>
private int topLines = 0;
private bool includeHeaders = false;
/// <summary>
/// When set, the next command is logged as asterisks; SendCommand clears it after logging.
/// </summary>
private bool maskNextCommand = false;
private string rawCommand = "";
private string userName = "";
private string password = "";
private string authorizationIdentity = "";
private bool decodeHeaders = true;
private string lastHeaderName = "";
private LinkCollection headers = new LinkCollection();
private ByteBuilder messageText = null;
private int messageSize = 0;
private string uniqueId = null;
private bool atLineStart = false;
private bool getMessageSize = false;
/// <summary>
/// -1 leaves the header list unbounded; otherwise AddHeader stops creating entries once the list
/// holds this many.
/// </summary>
private int maxHeaders = -1;
private LinkCollection recipients = new LinkCollection();
/// <summary>
/// Index of the most recently added header, used to re-read recipients when a TO or CC header
/// continues on the next line; BeginBody resets it to -1.
/// </summary>
private int lastHeaderIndex = -1;
private string lastRawValue = "";
private string subject = "";
private string fromAddress = "";
private string date = "";
private string cc = "";
private string replyTo = "";
private string toAddress = "";
private string charset = "";
private bool allowTerminationOctet = false;
private IClientObserver observer = null;
private bool populateMessageText = true;
/// <summary>
/// The owner becomes the observer only if it implements IClientObserver. A CodecException from
/// VU(110) is swallowed so construction still completes.
/// </summary>
public Pop3Client(object owner, object context):base(owner, context) {
bool isObserver = owner is IClientObserver;
if(isObserver)this.observer = (IClientObserver)owner;
this.cM(ByteConstants.f);
try {
this.VU(110);
}catch(CodecException){}
this.bag = 110;
}
public override void SetObserver(object owner) {
bool isObserver = owner is IClientObserver;
if(isObserver)this.observer = (IClientObserver)owner;
base.SetObserver(owner);
}
public override void SetOption(int option) {
bool matches = option == 6;
if(matches)this.avj = true;
base.SetOption(option);
}
/// <summary>
/// A recognised name returns its current value as text when query.g() is true, and otherwise stores
/// the query's value and returns "". charset and encoding are kept locally and also passed to the
/// base class, and unknown names go to the base class only.
/// </summary>
protected internal override string ReadSetting(OptionQuery query) {
if(query.u("MaxHeaders")){
if(query.g())return ( this.maxHeaders).ToString();
this.maxHeaders = query.d();
}else if(query.u("IncludeHeaders")){
if(query.g())return ( this.includeHeaders).ToString();
this.includeHeaders = query.B();
}else if(query.u("GetMessageSize")){
if(query.g())return ( this.getMessageSize).ToString();
this.getMessageSize = query.B();
}else if(query.u("AuthorizationIdentity")){
if(query.g())return this.authorizationIdentity == null ?"" :this.authorizationIdentity;
this.authorizationIdentity = query.k();
}else if(query.u("AutoDecodeHeaders")){
if(query.g())return ( this.GetDecodeHeaders()).ToString();
this.SetDecodeHeaders(query.B());
}else if(query.u("PopulateMessageText")){
if(query.g())return ( this.populateMessageText).ToString();
this.populateMessageText = query.B();
}else if(query.u("charset")|| 
query.u("encoding")){
if(!query.g())this.charset = query.u();
return base.ReadSetting(query);
}else if(query.u("AllowTerminationOctetInBody")){
if(query.g())return ( this.allowTerminationOctet).ToString();
this.allowTerminationOctet = query.B();
}else {
return base.ReadSetting(query);
}
return "";
}
public void Login() {
this.Run(1);
}
public void DeleteMessage() {
this.Run(4);
}
public override void Disconnect() {
this.Run(2);
}
/// <summary>
/// Sends RSET, then forgets the charset so ResetBuffers stops reapplying it.
/// </summary>
public override void ResetSession() {
this.Run(5);
this.charset = "";
}
public override void ResetState() {
lock(this.asy){base.ResetState();
this.readMode = 0;
}}
public void RetrieveMessage() {
// With getMessageSize on, LIST n is asked first so baf[1].e starts at the message length;
// ProcessData then subtracts header lines from it.
this.baf[1].e = getMessageSize ?this.GetMessageLength() :0;
this.Run(3);
}
public void RetrieveHeaders() {
// topLines is forced to -1 so Perform sends TOP n 0. The finally block restores the caller's value
// even if the retrieval throws.
int savedTopLines = this.topLines;
this.topLines = -1;
try {
this.Run(3);
}finally {
this.topLines = savedTopLines;
}}
public void ListUniqueIds() {
this.Run(8);
}
/// <summary>
/// Logs the command unless it is null, then sends it and logs the reply left in azy. A reply not
/// starting with "+" throws CodecException 171; ReadGreeting passes null so the greeting is checked
/// the same way.
/// </summary>
private void SendCommand(string command) {
if(command != null)lock(this.asy){this.OnMessage(0, maskNextCommand ? "********" : command);
maskNextCommand = false;
}this.Q(command, "\r\n" );
lock(this.asy){this.OnMessage(1, this.azy);
}
if(!this.azy.StartsWith("+" , StringComparison.Ordinal))throw new CodecException(171, "POP protocol error. " + this.azy + "." );
}
private void ExtractHeaderFields() {
// The list is walked front to back, so when a name such as To appears twice, the later entry's
// value is kept.
for(int index = 0;index < headers.u(); index++){global::HeaderEntry header = ( global::HeaderEntry) headers.M(index);
if(header.B("subject"))this.subject = header.L();
else if(header.B("from"))this.fromAddress = header.L();
else if(header.B("date"))this.date = header.L();
else if(header.B("cc"))this.cc = header.L();
else if(header.B("reply-to"))this.replyTo = header.L();
else if(header.B("to"))this.toAddress = header.L();
}
}
private void ClearMessage() {
// lastHeaderName is cleared too, so a Content-Type from the previous message cannot steer this
// one's continuation lines.
lastHeaderName = (subject = (fromAddress = (date = ( cc = ( replyTo = (toAddress = "" )))))); headers.Clear();
messageText = new ByteBuilder();
}
private void WaitForResponse() {
// Loops on base.sJ() while holding asy until ProcessData sets readMode back to 0; VZ(true) and
// VZ(false) bracket the wait.
lock(this.asy){this.VZ(true);
while(readMode != 0)base.sJ();
}VZ(false);
}
private void ReadStatus() {
this.SendCommand("STAT" );
// For the reply "+OK 3 1200", the search from index 5 skips the space after "+OK" and finds the
// space at 5. The count is taken from index 4 up to that space and the size from after it, giving
// 3 and 1200.
int space = this.azy.IndexOf(' ' , 5);
string text = AsciiBytes.rN( this.azy, 4, space);
this.messageCount = int.Parse( text);
text = AsciiBytes.eq( this.azy, space + 1);
this.mailboxSize = long.Parse( text);
}
internal override void ResetBuffers() {
base.ResetBuffers();
// After the base reset, the charset stored through ReadSetting goes to asv again, so it holds
// across actions until ResetSession clears it.
asv.q();
asv.v( charset);
}
public bool IsIdle() {
bool result = currentAction == 0;
return result;
}
public void Run(int action) {
Perform(action);}
private void Perform(int action) {
// Action 0 calls As() at once, skipping the busy check and the cleanup below.
if(action == 0){
this.As();
return;
}
lock(asy){
// A call while currentAction is nonzero throws CodecException 174 before anything is sent.
if(currentAction != 0)throw new CodecException(174, "Busy performing current action." );
this.ResetBuffers();
currentAction = action;
}try {
switch(action) {
case 1:
// Connect runs only when RE() is false, so Login on an open session goes straight to
// authentication.
if(!RE())this.Connect();
// base.F picks the login method: 0 USER/PASS, 1 CRAM-MD5, 2 NTLM, 3 APOP, 4 PLAIN, 5 DIGEST-MD5, 6
// GSSAPI and 7 XOAUTH2. Any other value sends no credentials and only reads the status.
switch(base.F) {
case 0:
this.SendCommand("USER " + this.userName);
this.SendCommand("PASS " + this.password);
break;
case 1: {
this.SendCommand("AUTH CRAM-MD5" );
// The challenge is the text after the first space of the server's "+" reply.
string challenge = AsciiBytes.eq( this.azy, this.azy.IndexOf(" " , StringComparison.Ordinal) + 1);
byte[] response = this.h(AsciiBytes.uW( challenge), this.userName, this.password);
this.SendCommand(AsciiBytes.ue( response));
}break;
case 2:
this.SendCommand("AUTH NTLM" );
this.SendCommand(this.v("NTLM" , this.userName, this.password, this.RR(), ""));
// The second NTLM message is built from the text after the first space of the server's reply to
// the first.
this.SendCommand(this.v("NTLM" , this.userName, this.password, this.RR(), AsciiBytes.eq( this.azy, this.azy.IndexOf(" " , StringComparison.Ordinal) + 1)));
break;
case 3:
this.SendCommand("APOP " + this.userName + " " + this.ComputeApopDigest());
break;
case 4: {
PlainAuthClient plainAuth = new PlainAuthClient();
plainAuth.L(1);
this.SendCommand("AUTH PLAIN " + plainAuth.D(this.userName, this.password, this.authorizationIdentity));
}break;
case 5: {
DigestAuthenticator digestAuth = new DigestAuthenticator();
digestAuth.L(1);
digestAuth.Y("pop/" + this.GetHostName());
this.SendCommand("AUTH DIGEST-MD5" );
digestAuth.J(AsciiBytes.eq( this.azy, this.azy.IndexOf(" " , StringComparison.Ordinal) + 1));
string digestResponse = digestAuth.D( this.userName, this.password, this.authorizationIdentity);
// Line breaks are removed because SendCommand adds its own line end. A further "+ " reply is
// answered with an empty line to finish the exchange.
this.SendCommand(digestResponse.Replace("\r\n", ""));
if(this.azy.StartsWith("+ " , StringComparison.Ordinal))this.SendCommand("");
}break;
case 6: {
string servicePrincipal = this.Fw();
if(servicePrincipal == null ||servicePrincipal.Length == 0){
servicePrincipal = "POP3/" + this.RR();
}this.SendCommand("AUTH GSSAPI" );
this.SendCommand(this.v("Kerberos" , this.userName, this.password, servicePrincipal, ""));
this.SendCommand(this.O(AsciiBytes.eq( this.azy, this.azy.IndexOf(" " , StringComparison.Ordinal) + 1), this.userName));
}break;
case 7: {
XOAuth2Client oauthClient = new XOAuth2Client();
oauthClient.L(1);
string authCommand = "AUTH XOAUTH2";
string initialResponse = oauthClient.D( this.userName, this.password, this.authorizationIdentity);
// "AUTH XOAUTH2" is 12 characters, so a 242-character response makes 12 + 242 + 2 = 256, which is
// over 255. Such a response is sent alone and masked after a "+ " continuation, while shorter ones
// share one line.
if(authCommand.Length + initialResponse.Length + 2 > 255){
this.SendCommand(authCommand);
if(this.azy.StartsWith("+ " , StringComparison.Ordinal)){
maskNextCommand = true;
this.SendCommand(initialResponse);
}
}else {
this.SendCommand(authCommand + " " + initialResponse);
}
// A "+ " reply after the credentials carries the server's error details. They are trimmed and
// converted for the message, an empty line ends the exchange, and then CodecException 171 is
// thrown.
if(this.azy.StartsWith("+ " , StringComparison.Ordinal)){
string errorDetails = AsciiBytes.eq(this.azy , 2); errorDetails=errorDetails.Trim();errorDetails=AsciiBytes.uR(AsciiBytes.n(errorDetails));
this.SendCommand("");
throw new CodecException(171, "POP protocol error.  " + "Invalid SASL XOAUTH2 credentials. " + errorDetails + "." );
}
}break;}
// Every path through the login switch ends with STAT, which fills messageCount and mailboxSize.
this.ReadStatus();
break;
case 2:
// QUIT is sent only on an open session, and As(false) runs in the finally block even if QUIT
// fails.
if(RE()){
try {
lock(this.asy){this.OnMessage(2, "Forcing disconnection from POP server." );
}this.SendCommand("QUIT" );
}finally {
this.As(false);
}}
break;
case 5:
this.SendCommand("RSET" );
break;
case 4:
this.SendCommand("DELE " + this.messageNumber);
// STAT follows DELE so messageCount and mailboxSize are read again.
this.ReadStatus();
break;
case 3:
// Recipients, headers, extracted fields and messageText are reset before the command, so nothing
// from the previous message remains.
this.recipients.Clear();
string command;
lock(this.asy){this.ClearMessage();
switch(topLines) {
case-1:
command = "TOP " + this.messageNumber + " 0";
break;
case 0:
command = "RETR " + this.messageNumber;
break;
default:
command = "TOP " + this.messageNumber + " " + this.topLines;
break;
}
}this.SendCommand(command);
// readMode becomes 1 only after the command is accepted, so the following lines are parsed as
// headers; a rejected command throws before this.
readMode = 1;
bytesReceived = 0L;
// With includeHeaders on and bac non-empty, v(0L) is called here before the headers arrive;
// otherwise BeginBody makes that call at the body. A CodecException from it goes to J and Aj
// without stopping the retrieval.
if(includeHeaders){
if(bac.Length != 0){try {
v(0L);}
catch(CodecException ex){
J(ex);
Aj(ex);}}
this.OnProgressChanged(1);
}this.WaitForResponse();
// Runs after ProcessData has ended the body, so every header line is already in the list.
this.ExtractHeaderFields();
break;
case 7:
this.SendCommand("LIST" );
// LIST and UIDL replies are read line by line in readMode 3 and 4 and reported through
// ReportCounts and ReportText.
readMode = 3;
this.WaitForResponse();
break;
case 8:
this.SendCommand("UIDL" );
readMode = 4;
this.WaitForResponse();
break;
case 9:
this.ReadStatus();
break;
case 10:
this.SendCommand("LIST " + this.messageNumber);
break;
case 11:
this.SendCommand("UIDL " + this.messageNumber);
break;
case 6:
if(this.rawCommand.Length > 0)this.SendCommand( rawCommand);
break;
}}finally {
// Cleanup runs whether the action succeeded or threw. When S exists and S.R() is 201, B(false,
// true) is tried with its CodecException ignored, then k() is called; the inner finally always
// clears currentAction and calls AK().
lock(asy){try {
if(this.S != null){
if(this.S.R() == 201){
try {
B(false, true);
}catch(CodecException){}
}
this.k();
}}finally {
this.currentAction = 0;
this.AK();
}}
}}
internal override void BeginSession() {
this.ayo = 3;
}
private void Connect() {
// apopTimestamp becomes null, so APOP login fails unless the new greeting carries a timestamp.
this.messageCount = 0;
mailboxSize = 0L;
this.apopTimestamp = null;
this.OnMessage(2, "Connecting to mail server." );
base.u();
// Each new connection starts at message 1 with the per-message caches cleared.
this.SetMessageNumber(1);
bool greetingRead = false;
int securityMode = Fg();
// Mode 0 with RQ() equal to 110 is treated as mode 2. Mode 2 reads the greeting before STLS and
// FN(), while modes 0 and 1 run FN() first and read the greeting afterwards; any other mode only
// reads the greeting.
if(securityMode == 0 &&this.RQ() == 110)securityMode = 2;
switch(securityMode) {
case 2:
this.ReadGreeting();
greetingRead = true;
this.SendCommand("STLS" );
this.FN();
break;
case 0:
case 1:
this.FN();
break;
}
if(!greetingRead)this.ReadGreeting();
}
private void ReadGreeting() {
this.SendCommand(( string)null );
int start = this.azy.IndexOf("<" , StringComparison.Ordinal);
if(start > -1){
// The APOP timestamp is kept from "<" to the following ">", or to the end of the greeting line;
// without one, APOP login throws.
int end = this.azy.IndexOf(">" , start, StringComparison.Ordinal);
this.apopTimestamp = end > -1 ? this.azy.Substring(start, end + 1 - start) : AsciiBytes.eq( this.azy, start);
}
}
private string ComputeApopDigest() {
// The digest comes from the greeting timestamp followed by the password, passed through
// AsciiBytes.n with 6 and then 8. Without a timestamp, CodecException 10000 is thrown.
if(this.apopTimestamp == null)throw new CodecException(10000, "APOP timestamp not found." );
string result = AsciiBytes.n(8, AsciiBytes.n(6, this.apopTimestamp + password));
return result;
}
public void SetDecodeHeaders(bool value) {
this.decodeHeaders = value;}
public bool GetDecodeHeaders() {
bool result = decodeHeaders;
return result;
}
public string GetHostName() {
string result = RR();
return result;
}
public void SendLine(string value) {
VS(value);
}
public void SetState(int value) {
VU(value);
}
public string GetUserName() {
string result = userName;
return result;
}
public void SetUserName(string value) {
this.userName = value != null ? value : "";
}
public void SetPassword(string value) {
this.password = value != null ? value : "";
}
public string GetMessageText() {
// Returns "" when RE() is false. Otherwise UIDL n (action 11) is sent and the text after the space
// searched from index 4 is kept, so "+OK 2 abc" gives "abc". The value is cached until
// SetMessageNumber clears it, and a failure goes to Aj and returns "".
if(!RE())return "";
if(this.uniqueId == null){try {
Perform(11);
this.uniqueId = AsciiBytes.eq( this.azy, this.azy.IndexOf(' ' , 4) + 1);
}catch(Exception ex){
Aj(new CodecException(ex));
return "";
}
}
return this.uniqueId;
}
public int GetMessageCount() {
int result = messageCount;
return result;
}
public void SetMessageNumber(int value) {
// Values below 1 become 1. Cached headers, text, size and id are dropped so the getters fetch them
// again for the new message.
lock(this.asy){this.messageNumber = value < 1 ? 1 : value;
headers.Clear();
this.messageText = null;
this.messageSize = 0;
this.uniqueId = null;
}}
public int GetMessageLength() {
if(!RE())return 0;
// The size comes from LIST n and is cached, but 0 also means not cached, so a message reported as
// 0 bytes is queried on every call. On failure the error goes to Aj and 0 is returned.
if(messageSize == 0){try {
Perform(10);
messageSize = int.Parse( AsciiBytes.eq( this.azy, this.azy.IndexOf(' ', 4) + 1));
}catch(Exception ex){
Aj(new CodecException(ex));
}}
return messageSize;}
public void SetTopLines(int value) {
// Zero and negative values become 0, which selects RETR.
topLines = value > 0 ? value : 0;
}
public void SetIncludeHeaders(bool value) {
this.includeHeaders = value;
}
public string GetMessageBody() {
// Returns "" until a retrieval for this message has started; if messageText.W() throws
// CodecException, messageText.i() is used instead.
lock(this.asy){if(this.messageText == null){
return "";
}try {
return messageText.W();
}catch(CodecException){
return messageText.i();
}}
}
public string GetHeaderText() {
string text = "";
// Each entry adds d() and a colon only when d() is non-empty, then a space, L() and CRLF. An entry
// with d() "Subject" and L() "Hi" gives "Subject: Hi\r\n", and one with an empty d() gives "
// Hi\r\n".
for(int index = 0;index < this.headers.u(); index++){if(( (global::HeaderEntry)this.headers.R(index)).d().Length > 0)
text += ((global::HeaderEntry)this.headers.R(index)).d() + ":";
text += " " + ( (global::HeaderEntry)headers.R(index)).L() + "\r\n";
}
return text;
}
public string GetSubject() {
string result = subject;
return result;
}
public string GetFrom() {
string result = fromAddress;
return result;
}
public string GetDate() {
string result = date;
return result;
}
public string GetCc() {
string result = cc;
return result;
}
public string GetTo() {
string result = toAddress;
return result;
}
public override void OnLog(string message, int level, string source, string details) {
if(observer != null)observer.AH(message, level, source);
}
public override void OnConnectResult(int code, string description) {
// Code 0 is reported as a message; any other code becomes CodecException 172 through Aj.
if(code == 0)this.OnMessage(2, "Connected." );
else this.Aj(new CodecException(172, "Error communicating with server." ));
}
public override void OnDisconnected(int code, string description) {
if(code == 0)this.OnMessage(2, "Disconnected." );
else this.Aj(new CodecException(172, "Error communicating with server." ));
}
private void BeginBody() {
// Reached at the blank line after the headers, or at a lone "." that arrives in header mode. When
// headers are not included, v(0L) is called here instead of in Perform.
if(!includeHeaders){
if(bac.Length != 0){try {
v(0L);}
catch(CodecException ex){
J(ex);
Aj(ex);}}
}
// atLineStart makes the first body line subject to the leading-dot check.
atLineStart = true;
readMode = 2;
this.OnProgressChanged(1);
lastHeaderIndex = -1;
lastRawValue = "";
}
public override void ProcessData(byte[] data, bool lineEnd) {
CodecException error;
// A line of just "." in header mode means the reply ended with no blank line. BeginBody switches
// to mode 2, and case 2 then sees the same dot and ends the message.
if(readMode == 1 &&lineEnd &&data.Length == 1 &&data[0] == '.'){this.BeginBody();
}switch(readMode) {
case 0:
base.ProcessData(data, lineEnd);
break;
case 1:
if(includeHeaders){try {
// With includeHeaders on, each header line also goes to t and is appended to messageText.
t(data, lineEnd ?ByteConstants.f:ByteConstants.M);
}catch(CodecException ex){error = ex;
J(error);
Aj(error);}
if(messageText != null &&populateMessageText)this.messageText.X(data).B(lineEnd ?ByteConstants.f:ByteConstants.M);
}
if(lineEnd){
if(data.Length == 0){
// baf[1].e counts down by each header line plus RI().Length and never goes below zero. A 20-byte
// line lowers it by 20 + RI().Length only when it is at least that large.
if(this.baf[1].e >= this.RI().Length)this.baf[1].e -= this.RI().Length;
this.BeginBody();
}else {
if(this.baf[1].e >= data.Length + this.RI().Length)this.baf[1].e -= data.Length + this.RI().Length;
string line = AsciiBytes.uR( data);
string name = HeaderParser.g(line);
string value = HeaderParser.S(line);
// The undecoded value goes to AddHeader, which uses it to decide whether adjacent encoded words
// are joined.
string rawValue = value;
if(decodeHeaders)value = this.asv.i(value);
AddHeader(name, value, rawValue);
// TO and CC values update recipients with kind 0 and 1. A nameless continuation line re-parses the
// previous TO or CC entry, which AddHeader has already extended with this line.
if(name.Length > 0){
if(AsciiBytes.ey(name , "TO" ))LinkHeaderParser.ReplaceLinks( recipients, value, 0);
else if(AsciiBytes.ey(name , "CC" ))LinkHeaderParser.ReplaceLinks( recipients, value, 1);
}else if(value.Length > 0 &&lastHeaderIndex > -1){
try {
global::HeaderEntry previous = ( global::HeaderEntry) headers.R(lastHeaderIndex);
if(AsciiBytes.ey("TO" , previous.d()))LinkHeaderParser.ReplaceLinks( recipients, previous.L(), 0);
else if(AsciiBytes.ey("CC" , previous.d()))LinkHeaderParser.ReplaceLinks( recipients, previous.L(), 1);
}catch(CodecException ex){error = ex;
J(error);
Aj(error);}
}
// lastHeaderName survives continuation lines, so each piece of a folded Content-Type is also
// passed to asv.B and applied to messageText.
if(name.Length > 0)this.lastHeaderName = name;
if(AsciiBytes.ey(this.lastHeaderName , "Content-Type" )){this.asv.B( value);
if(this.messageText != null)this.messageText.C(asv.W());
}}}
break;
case 2:
int length = data.Length;
// At the start of a line a leading dot is dropped, so "..x" becomes ".x". A line of just "." ends
// the message, unless allowTerminationOctet is set and ConfigChecker.VP() is true.
if(atLineStart &&length > 0 &&data[0] == '.'){length--;
if(length == 0 &&!(allowTerminationOctet &&ConfigChecker.VP())){i();
this.OnStateChanged(1);
// readMode 0 lets WaitForResponse leave its loop.
this.readMode = 0;
StreamUtil.M( this.asy);
break;
}
// With allowTerminationOctet on, a lone "." passes through unchanged; otherwise the first byte is
// removed by copying.
if(!(allowTerminationOctet &&length <= 0)){
byte[] original = data;
data = new byte[length];
SystemUtil.CopyArray(original, 1, data, 0, length);
}}
// Only a line end makes the next chunk a new line, so a dot inside a line split across chunks is
// kept.
this.atLineStart = lineEnd;
// Counts bytes after the dot is removed, plus 2 per line end; the line "..x" adds 2 + 2.
bytesReceived += (long)length;
if(lineEnd)bytesReceived += 2L;
try {
t(data, lineEnd ?ByteConstants.f:ByteConstants.M);
}catch(CodecException ex){error = ex;
J(error);
Aj(error);
}
if(messageText != null &&populateMessageText)this.messageText.X(data).B(lineEnd ?ByteConstants.f:ByteConstants.M);
// messageText already holds the raw bytes; the observer gets data converted by asv.h when asv.W()
// is non-empty.
if(asv.W().Length > 0){
data = AsciiBytes.uW( asv.h(data));
}this.NotifyData(1, bytesReceived, data, lineEnd);
break;
case 3:
// Each LIST line is "number size"; a line that fails to parse, such as the closing ".", sets
// readMode 0 and ends the wait.
string listLine = asv.h(data);
int listSpace = listLine.IndexOf(' ');
try {
int number = int.Parse(AsciiBytes.rN(listLine, 0, listSpace));
int size = int.Parse( AsciiBytes.eq(listLine, listSpace + 1));
ReportCounts(number, size);
}catch(Exception){
readMode = 0;
}break;
case 4:
// UIDL lines are "number id", and the closing "." fails to parse and ends the wait the same way.
string uidLine = asv.h(data);
int uidSpace = uidLine.IndexOf(' ');
try {
int number = int.Parse(AsciiBytes.rN(uidLine, 0, uidSpace));
string uid = AsciiBytes.eq( uidLine, uidSpace + 1);
ReportText(number, uid);
}catch(Exception){
readMode = 0;
}break;
}}
public override void OnProgressChanged(int value) {
if(observer != null)observer.VH(value);
}
public void NotifyData(int channel, long position, byte[] data, bool lineEnd) {
if(observer != null)observer.m(channel, position, this.baf[channel].t(position), data, lineEnd);
}
public override void OnData(int channel, long position, byte[] data) {
if(observer != null)this.observer.m(channel, position, this.baf[channel].t(position), data, false);
}
public override void OnStateChanged(int state) {
if(observer != null)this.observer.VK(state);
}
public override void OnNotice(int code, string text) {
if(observer != null)this.observer.Ax(code, text);
}
public virtual void ReportCounts(int number, int size) {
if(observer != null)this.observer.AK(number, "", size);
}
public virtual void ReportText(int number, string text) {
if(observer != null)this.observer.AK(number, text, 0);
}
public override void OnMessage(int kind, string text) {
if(this.observer != null)this.observer.AF(kind, text);
}
public virtual void AddHeader(string name, string value, string rawValue) {
// A line starts a new entry when it has a name, or when maxHeaders is set and headers.u() already
// exceeds it. New entries are stored only while the list is under maxHeaders, so later headers are
// dropped but still reported to the observer.
bool startsHeader = name.Length != 0 ||this.maxHeaders != -1 &&headers.u() > this.maxHeaders;
if(!startsHeader){
global::HeaderEntry last = (global::HeaderEntry)headers.i();rawValue=rawValue.Trim();
// When decoding, a previous raw value ending in "?=" followed by one starting with "=?" has its
// decoded text appended directly, joining adjacent encoded words; other continuations go to
// O(value).
if(decodeHeaders &&this.lastRawValue.EndsWith("?=" , StringComparison.Ordinal) &&rawValue.StartsWith("=?" , StringComparison.Ordinal)){last.g(last.L() + value);
}else last.O(value);
}else if(this.maxHeaders == -1 ||headers.u() < this.maxHeaders){headers.h(new global::HeaderEntry(name, value));
this.lastHeaderIndex = headers.u() - 1;
}this.lastRawValue = rawValue;
if(this.observer != null)observer.As(name, value );
}}}
