/*
 * Runs an FTP or FTPS client session, using the inherited command channel for commands and a
 * separate DataConnection for transfers and listings. Setters and GetOptionValue fill
 * configuration fields, and every operation then funnels through RunAction, which holds the shared
 * lock P, connects and logs in when needed, and sends commands through WriteCommand and
 * ReadReplyLines. Transfers and listings open the data connection with PASV/EPSV or PORT/EPRT
 * first, then wait for it to finish. Afterwards RunAction closes streams, optionally copies file
 * times and reads any reply still owed. Listing lines handed to ParseListLine become entries
 * through AddDirEntry, and with synchronizeEvents set, callbacks raised on a thread other than
 * base.S are queued and the caller waits for the queue to drain.
 */
using System;
using System.Globalization;
using System.IO;
namespace DataProvider {
internal sealed class FtpSession:TransferSession3 {
private
  bool clearCommandChannel=false;
private
  bool clearDataChannel=false;
private
  bool authUsesSsl=false;
private
  bool useProtWhenImplicit=true;
private
  bool stopSslBeforeDisconnecting=false;
private
  bool disconnectDiWhenSslComplete=false;
private
  bool reuseSslSessionInDi=true;
private
  bool reusePiSslSessionInDi=true;
private
  string customCommand="";
private
  DataConnection dataConnection=null;
/// <summary>
/// Number of the action RunAction is running; 0 means idle, and RunAction's final block always sets
/// it back to 0.
/// </summary>
private
  int currentAction=0;
/// <summary>
/// 1 makes the session send TYPE A and 2 makes it send TYPE I; other values are stored but send
/// nothing.
/// </summary>
internal
  int transferType=0;
/// <summary>
/// Parsed as a long offset by RunAction; any value other than "0" also sends REST before RETR,
/// STOR, APPE or STOU.
/// </summary>
private
  string startByte="0";
private
  string[] ignoreEntries=new string[0];
/// <summary>
/// Three-digit reply codes that ReadServerResponse accepts without throwing; RunAction clears the
/// list after every action, so a setting covers only the next action.
/// </summary>
private
  string[] ignorableErrors=new string[0];
/// <summary>
/// When true, Login keeps reading past reply lines that do not start with a digit.
/// </summary>
private
  bool multilineBanner=false;
private
  bool passiveMode=false;
private
  string userName="";
private
  string proxyUser="";
private
  string proxyPassword="";
private
  int proxyType=0;
private
  string password="";
private
  string account="";
private
  bool loggedIn=false;
private
  string currentDirectory="";
private
  string remoteFile="";
private
  string renameTarget="";
private
  bool singleLineCommandResponse=false;
private
  bool replyComplete=false;
private
  bool overwrite=true;
private
  bool appendToLocalFile=false;
private
  bool useEpsv=false;
private
  bool useEprt=false;
private
  bool blockConnectOnPasv=false;
private
  bool useRemoteHostAddressForPassive=false;
private
  bool autoSelectDataIp=true;
private
  string activeModePortAddress="";
/// <summary>
/// -1 stores every listed entry, 0 stores none, and a positive value stores at most that many; the
/// listener is notified either way.
/// </summary>
private
  int maxDirEntries=-1;
private
  string fileTimeFormat="M/d/yyyy hh:mm:ss tt";
private
  string activeModeIp="";
private
  DirEntryParser dirEntryFormat=null;
private
  PatternMatcher dirEntryRegex=null;
private
  string dirEntryPattern="";
/// <summary>
/// Capture group numbers for the custom DirEntryPattern regex; -1 means that field is not taken
/// from the match.
/// </summary>
private
  int patternSizeGroup=-1;
private
  int patternDateGroup=-1;
private
  int patternNameGroup=-1;
private
  int patternTypeGroup=-1;
private
  string patternDirValue="";
/// <summary>
/// Groups used by ParseListLine are 1 for the type letter, 2 for the size, 3 for the date and 4 for
/// the name.
/// </summary>
private
  PatternMatcher unixListPattern=new PatternMatcher(@"([dl\-])(?:(?:[r\-][w\-][xst\-]){3})\s+\d*\s+(?:\S+\s+){0,2}\S+\s+(\d+)\s+((?:(?:[ \d]\d\s+[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff])|(?:[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff]\s+[ \d]\d)|(?:\d?\d\w\s+[ \d]\d\w))\s+(?:(?:\d\d\d\d\w?)|(?:\d{1,2}:\d\d(?:\s+(?:AM|PM))?)))\s+(.*)",5);
/// <summary>
/// Groups are 1 for the date, 2 for either "&lt;DIR&gt;" or the size, and 3 for the name.
/// </summary>
private
  PatternMatcher dosListPattern=new PatternMatcher(@"(\d\d-\d\d-\d\d(?:\d\d)?\s+\d\d:\d\d(?:AM|PM)?)\s+(<DIR>|\d+)\s+(.*)",5);
/// <summary>
/// Groups are 1 for the size, 2 for the date and 3 for the name; matches are always treated as
/// files.
/// </summary>
private
  PatternMatcher otherListPattern=new PatternMatcher(@"[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\s+[A]\s+[^\s]+\s+\d+\s+(\d+)\s+([A-Z][a-z][a-z]\s?\d\d\s+\d\d:\d\d)\s+(.*)",5);
private
  ITableWriter listener=null;
private
  DataEventQueue eventQueue=null;
private
  bool synchronizeEvents=true;
private
  ItemList entries=new ItemList();
private
  bool calculatePercentDone=true;
private
  bool preserveFileTime=false;
private
  bool modeZ=false;
private
  int modeZLevel=7;
private
  bool useMlsd=false;
private
  bool useMlst=false;
private
  bool checkTotalEntry=true;
/// <summary>
/// Body lines of the last multi-line reply, each followed by CRLF, excluding the first and last
/// lines; the MLST path reads its fact line from here.
/// </summary>
private
  string multilineReply="";
private
  string virtualHostName="";
private
  bool applyFileMaskLocally=false;
private
  int dataLocalPort=0;
public byte[] rawDirListData=ByteConstants.DefaultKey;
/// <summary>
/// ci runs before ResetSession so that the listener is already set when ResetSession raises its
/// first status events.
/// </summary>
public FtpSession(object owner,object context):base(owner,context) {
ci(owner);
ResetSession();
}
/// <summary>
/// Keeps the owner as the event listener only when it implements ITableWriter, otherwise the
/// listener stays null and every notification is dropped.
/// </summary>
public override
  void ci(object owner) {
if (owner is ITableWriter) {
listener=(ITableWriter)owner;
}
base.ci(owner);
}
/// <summary>
/// Builds a new event queue, replaces any existing data connection after calling cX(true) on it,
/// and restores port 21 and all defaults. The trailing SetServerUrl("") reaches ParseUrl, which
/// rejects the empty string, so no URL fields are set.
/// </summary>
private
  void ResetSession() {
eventQueue=new DataEventQueue(this,((ByteConstants)this).P);
if (dataConnection!=null) {
dataConnection.cX(true);
dataConnection=null;
}
dataConnection=new DataConnection(this,((ByteConstants)this).P);
vf(21);
vt(ByteConstants.p);
SH(true);
currentAction=0;
transferType=0;
passiveMode=false;
overwrite=true;
authUsesSsl=false;
useProtWhenImplicit=true;
useEpsv=useEprt=false;
blockConnectOnPasv=false;
autoSelectDataIp=true;
useRemoteHostAddressForPassive=false;
loggedIn=false;
singleLineCommandResponse=false;
ResetOptions();
SetServerUrl("");
}
public override
  void cX(bool disposing) {
if (dataConnection!=null) {
dataConnection.Dispose();
}
base.cX(disposing);
}
/// <summary>
/// Returns an empty string when StringHelper.yC accepts the text, and otherwise passes the text
/// through a TextBuilder; ParseUrl applies it to every URL part before storing it.
/// </summary>
private
  string DecodeUrlPart(string text) {
if (StringHelper.yC(text)) {
return "";
}
TextBuilder builder=new TextBuilder();
builder.C(text);
builder.ll();
return builder.E();
}
private
  bool ParseUrl(string url) {
bool implicitSsl=false;
bool bracketedHost=false;
string user="";
string pass="";
string host="";
int port=21;
string directory="";
string file="";
string type="";
int index=0;
int bracketIndex=0;
try {
url=url.Trim();
if (url.StartsWith("ftp://",StringComparison.Ordinal)) {
url=StringHelper.ss(url,"ftp://".Length);
port=21;
} else if (url.StartsWith("ftps://",StringComparison.Ordinal)) {
url=StringHelper.ss(url,"ftps://".Length);
implicitSsl=true;
port=990;
} else {
return false;
}
if (url.Contains("@")) {
index=url.IndexOf("@",StringComparison.Ordinal);
string credentials=StringHelper.yN(url,0,index);
url=StringHelper.ss(url,index+1).Trim();
string[] parts=StringHelper.OF(credentials,":");
// More than one colon in the credentials gives more than two parts, and the URL is rejected.
if (!(parts.Length==2||parts.Length==1)) {
return false;
}
user=parts[0];
pass=parts.Length>1?parts[1]:"";
}
index=url.IndexOf("/",StringComparison.Ordinal);
if (index<0) {
index=url.Length;
}
string hostPart=StringHelper.yN(url,0,index);
url=StringHelper.ss(url,index);
index=hostPart.LastIndexOf(":",StringComparison.Ordinal);
bracketIndex=hostPart.LastIndexOf("]",StringComparison.Ordinal);
// The port is taken only from a colon after the last ']', so the colons inside a bracketed host
// such as [::1]:21 do not count as the port separator.
if (index>0&&index>bracketIndex) {
string portText=StringHelper.ss(hostPart,index+1);
hostPart=StringHelper.yN(hostPart,0,index);
port=int.Parse(portText);
}
hostPart=hostPart.Trim();
if (hostPart.StartsWith("[",StringComparison.Ordinal)&&hostPart.EndsWith("]",StringComparison.Ordinal)) {
host=StringHelper.yN(hostPart,1,hostPart.Length-1);
bracketedHost=true;
} else {
host=hostPart;
}
// The suffix must have the form "type=X", and anything after a '+' is dropped, so ";type=I+x"
// gives "i". Any other suffix rejects the URL.
if (url.Contains(";")) {
index=url.LastIndexOf(";",StringComparison.Ordinal);
type=StringHelper.ss(url,index+1).Trim();
url=StringHelper.yN(url,0,index).Trim();
if (type.StartsWith("type",StringComparison.Ordinal)) {
type=StringHelper.ss(type,4).Trim();
} else {
return false;
}
if (type.StartsWith("=",StringComparison.Ordinal)) {
type=StringHelper.ss(type,1).Trim();
} else {
return false;
}
index=type.IndexOf("+",StringComparison.Ordinal);
if (index>=0) {
type=StringHelper.yN(type,0,index);
}
type=type.ToLower(CultureInfo.InvariantCulture);
}
// A path of "/f" gives directory "/" and file "f"; a URL with no path leaves both empty.
index=url.LastIndexOf("/",StringComparison.Ordinal);
if (index==0) {
directory="/";
file=StringHelper.ss(url,1);
} else if (index>0) {
directory=StringHelper.yN(url,0,index);
file=StringHelper.ss(url,index+1);
}
}catch(Exception) {
return false;
}
SI(bracketedHost);
St(implicitSsl);
// Credentials are only overwritten when present, so a URL without user info keeps the user name
// and password set earlier.
if (!StringHelper.yC(DecodeUrlPart(user))) {
SetUserName(DecodeUrlPart(user));
}
if (!StringHelper.yC(DecodeUrlPart(pass))) {
SetPassword(DecodeUrlPart(pass));
}
base.SetServerUrl(DecodeUrlPart(host));
vf(port);
// SetCurrentDirectory throws when an action is running and sends CWD when connected, so setting a
// URL can reach the server.
SetCurrentDirectory(DecodeUrlPart(directory));
SetRemoteFile(DecodeUrlPart(file));
if (type.Equals("i")) {
SetTransferType(2);
}
return true;
}
/// <summary>
/// The base records the raw URL before ParseUrl runs, so a URL that fails to parse still reaches
/// the base while the session fields stay unchanged.
/// </summary>
public override
  void SetServerUrl(string url) {
base.SetServerUrl(url);
ParseUrl(url);
}
/// <summary>
/// Stores the flag that makes the connect action send CCC, and when true also passes
/// "GracefullyShutDownSSL=true" to cJ; passing false does not send the opposite setting.
/// </summary>
public
  void SetGracefulShutdownSsl(bool value) {
clearCommandChannel=value;
if (value) {
cJ("GracefullyShutDownSSL=true");
}
}
public
  bool GetGracefulShutdownSsl() {
return clearCommandChannel;
}
public
  void SetClearDataChannel(bool value) {
clearDataChannel=value;
}
public
  bool GetClearDataChannel() {
return clearDataChannel;
}
public
  void SetAuthUsesSsl(bool value) {
authUsesSsl=value;
}
public
  bool GetAuthUsesSsl() {
return authUsesSsl;
}
public
  bool GetDisconnectDiWhenSslComplete() {
return disconnectDiWhenSslComplete;
}
public
  void SetDisconnectDiWhenSslComplete(bool value) {
disconnectDiWhenSslComplete=value;
}
public
  bool GetReuseSslSessionInDi() {
return reuseSslSessionInDi;
}
public
  void SetReuseSslSessionInDi(bool value) {
reuseSslSessionInDi=value;
}
public
  bool GetReusePiSslSessionInDi() {
return reusePiSslSessionInDi;
}
public
  void SetReusePiSslSessionInDi(bool value) {
reusePiSslSessionInDi=value;
}
/// <summary>
/// Runs action 24, which rebuilds the session through ResetSession and throws if the session is
/// still connected.
/// </summary>
public override
  void fG() {
RunAction(24);
}
public
  void SendCwdCommand(string path) {
SetRemoteFile(path);
RunAction(6);
}
public
  void SendAbortCommand() {
RunAction(4);
}
public override
  void fh() {
fX();
}
public
  void SendPwdCommand() {
RunAction(8);
}
public
  void SendRmdCommand() {
RunAction(9);
}
public
  void SendMkdCommand(string path) {
SetRemoteFile(path);
RunAction(10);
}
public
  void SendDeleteCommand(string path) {
SetRemoteFile(path);
RunAction(11);
}
public
  void SendListCommand() {
RunAction(5);
}
/// <summary>
/// Clearing TargetPath makes RunAction read the upload from this stream instead of opening a local
/// file.
/// </summary>
public
  void SetUploadStream(StreamWrapper stream) {
SetContentStream(stream);
if (stream!=null) {
base.TargetPath="";
}
}
public
  void SetDownloadStream(StreamWrapper stream) {
SetLocalStream(stream);
if (stream!=null) {
base.TargetPath="";
}
}
/// <summary>
/// Connects and runs StartSession only when Sb() reports no connection; unlike action 2 it neither
/// logs in nor applies the session settings.
/// </summary>
public override
  void ConnectIfNeeded() {
if (!this.Sb()) {
OnStatus(2,"Connecting to FTP server at "+Su()+":"+Nz()+".");
this.fh(true);
StartSession();
}
}
/// <summary>
/// With a bare key, each branch returns the current value as a string. With a value, it applies the
/// value and falls through to the final return "". Keys not listed here go to the base.
/// </summary>
protected internal override
  string GetOptionValue(ConfigEntry entry) {
if (entry.KeyIs("BlockConnectOnPASV")||entry.KeyIs("ConnectDIFirst")) {
if (entry.IsBareKey()) {
return string.Concat(GetBlockConnectOnPasv());
}
SetBlockConnectOnPasv(entry.GetBoolean());
} else if (entry.KeyIs("MultilineBanner")) {
if (entry.IsBareKey()) {
return string.Concat(multilineBanner);
}
multilineBanner=entry.GetBoolean();
} else if (entry.KeyIs("FTPProxyType")) {
if (entry.IsBareKey()) {
return string.Concat(proxyType);
}
proxyType=entry.GetInt();
} else if (entry.KeyIs("FTPProxyUser")) {
if (entry.IsBareKey()) {
return proxyUser;
}
proxyUser=entry.GetRawValue();
} else if (entry.KeyIs("FTPProxyPassword")) {
if (entry.IsBareKey()) {
return proxyPassword;
}
proxyPassword=entry.GetRawValue();
} else if (entry.KeyIs("PortRange")) {
if (entry.IsBareKey()) {
// PortRange and PortRangeLastPort cast the data connection to PassiveDataConnection, so they rely
// on ResetSession having created that subtype.
return ((PassiveDataConnection)dataConnection).U()??"";
}
dataConnection.H(entry.GetRawValue());
} else if (entry.KeyIs("PortRangeLastPort")) {
if (entry.IsBareKey()) {
return string.Concat(dataConnection.W());
}
((PassiveDataConnection)dataConnection).o(entry.GetInt());
} else if (entry.KeyIs("UseRemoteHostAddressForPassive")) {
if (entry.IsBareKey()) {
return string.Concat(useRemoteHostAddressForPassive);
}
useRemoteHostAddressForPassive=entry.GetBoolean();
} else if (entry.KeyIs("ActiveModePORTAddress")) {
if (entry.IsBareKey()) {
return activeModePortAddress??"";
}
activeModePortAddress=entry.GetValue();
} else if (entry.KeyIs("MaxDirEntries")) {
if (entry.IsBareKey()) {
return string.Concat(maxDirEntries);
}
maxDirEntries=entry.GetInt();
} else if (entry.KeyIs("UseClearChannel")||entry.KeyIs("UseClearCommandChannel")) {
if (entry.IsBareKey()) {
return string.Concat(GetGracefulShutdownSsl());
}
SetGracefulShutdownSsl(entry.GetBoolean());
} else if (entry.KeyIs("UseClearDataChannel")) {
if (entry.IsBareKey()) {
return string.Concat(GetClearDataChannel());
}
SetClearDataChannel(entry.GetBoolean());
} else if (entry.KeyIs("IgnorableErrors")) {
if (entry.IsBareKey()) {
return StringHelper.sm(ignorableErrors,",");
}
ignorableErrors=StringHelper.OF(entry.GetValue(),",");
} else if (entry.KeyIs("IgnoreDISSLHandshakeErrors")) {
if (entry.IsBareKey()) {
return string.Concat(false);
}
} else if (entry.KeyIs("StopSSLBeforeDisconnecting")) {
if (entry.IsBareKey()) {
return string.Concat(stopSslBeforeDisconnecting);
}
stopSslBeforeDisconnecting=entry.GetBoolean();
} else if (entry.KeyIs("")) {
if (entry.IsBareKey()) {
return string.Concat(GetAuthUsesSsl());
}
SetAuthUsesSsl(entry.GetBoolean());
} else if (entry.KeyIs("DisconnectDIWhenSSLComplete")) {
if (entry.IsBareKey()) {
return string.Concat(GetDisconnectDiWhenSslComplete());
}
SetDisconnectDiWhenSslComplete(entry.GetBoolean());
} else if (entry.KeyIs("ReuseSSLSessionInDI")) {
if (entry.IsBareKey()) {
return string.Concat(GetReuseSslSessionInDi());
}
SetReuseSslSessionInDi(entry.GetBoolean());
} else if (entry.KeyIs("ReusePISSLSessionInDI")) {
if (entry.IsBareKey()) {
return string.Concat(GetReusePiSslSessionInDi());
}
SetReusePiSslSessionInDi(entry.GetBoolean());
} else if (entry.KeyIs("UseProtWhenImplicit")) {
if (entry.IsBareKey()) {
return string.Concat(useProtWhenImplicit);
}
useProtWhenImplicit=entry.GetBoolean();
} else if (entry.KeyIs("UseEPSV")) {
if (entry.IsBareKey()) {
return string.Concat(useEpsv);
}
useEpsv=entry.GetBoolean();
} else if (entry.KeyIs("UseEPRT")) {
if (entry.IsBareKey()) {
return string.Concat(useEprt);
}
useEprt=entry.GetBoolean();
} else if (entry.KeyIs("SingleLineCommandResponse")) {
if (entry.IsBareKey()) {
return string.Concat(singleLineCommandResponse);
}
singleLineCommandResponse=entry.GetBoolean();
} else if (entry.KeyIs("DirEntryFormat")) {
if (entry.IsBareKey()) {
return dirEntryFormat!=null?dirEntryFormat.q():"";
}
dirEntryFormat=new DirEntryParser(entry.GetValue());
} else if (entry.KeyIs("DirEntryPattern")) {
if (entry.IsBareKey()) {
return GetDirEntryPatternText();
}
SetDirEntryPattern(entry.GetValue());
} else if (entry.KeyIs("IgnoreEntries")) {
if (entry.IsBareKey()) {
return StringHelper.sm(ignoreEntries,",");
}
// The list is compared case-insensitively as line prefixes in ParseListLine.
ignoreEntries=StringHelper.U(entry.GetValue(),",",true,false);
} else if (entry.KeyIs("CheckTotalEntry")) {
if (entry.IsBareKey()) {
return checkTotalEntry?"True":"False";
}
checkTotalEntry=entry.GetBoolean();
} else if (entry.KeyIs("SynchronizeDIEvents")) {
if (entry.IsBareKey()) {
return string.Concat(synchronizeEvents);
}
synchronizeEvents=entry.GetBoolean();
} else if (entry.KeyIs("CalculatePercentDone")) {
if (entry.IsBareKey()) {
return string.Concat(GetCalculatePercentDone());
}
SetCalculatePercentDone(entry.GetBoolean());
} else if (entry.KeyIs("PreserveFileTime")) {
if (entry.IsBareKey()) {
return string.Concat(GetPreserveFileTime());
}
SetPreserveFileTime(entry.GetBoolean());
} else if (entry.KeyIs("FileTimeFormat")) {
if (entry.IsBareKey()) {
return fileTimeFormat;
}
fileTimeFormat=entry.GetValue();
} else if (entry.KeyIs("UseModeZ")) {
if (entry.IsBareKey()) {
return string.Concat(GetModeZ());
}
SetModeZ(entry.GetBoolean());
} else if (entry.KeyIs("ModeZCompressionLevel")) {
if (entry.IsBareKey()) {
return string.Concat(GetModeZCompressionLevel());
}
SetModeZCompressionLevel(entry.GetInt());
} else if (entry.KeyIs("DILinger")) {
if (entry.IsBareKey()) {
return string.Concat(dataConnection.tA());
}
dataConnection.vd(entry.GetBoolean());
} else if (entry.KeyIs("DILingerTime")) {
if (entry.IsBareKey()) {
return string.Concat(dataConnection.tE());
}
dataConnection.vu(entry.GetInt());
} else if (entry.KeyIs("DIMaxLineLength")) {
if (entry.IsBareKey()) {
return string.Concat(dataConnection.tj());
}
dataConnection.vp(entry.GetInt());
} else if (entry.KeyIs("RealTimeUpload")) {
if (entry.IsBareKey()) {
return string.Concat(dataConnection.g());
}
dataConnection.o(entry.GetBoolean());
} else if (entry.KeyIs("RealTimeUploadAgeLimit")) {
if (entry.IsBareKey()) {
return string.Concat(dataConnection.o());
}
dataConnection.n(entry.GetInt());
} else if (entry.KeyIs("MaxTransferRate")) {
if (entry.IsBareKey()) {
return string.Concat(dataConnection.fB());
}
dataConnection.Iv(entry.GetLong());
} else if (entry.KeyIs("AppendToLocalFile")) {
if (entry.IsBareKey()) {
return appendToLocalFile?"True":"False";
}
appendToLocalFile=entry.GetBoolean();
} else if (entry.KeyIs("UseMLSD")) {
if (entry.IsBareKey()) {
return useMlsd?"True":"False";
}
useMlsd=entry.GetBoolean();
} else if (entry.KeyIs("UseMLST")) {
if (entry.IsBareKey()) {
return useMlst?"True":"False";
}
useMlst=entry.GetBoolean();
} else if (entry.KeyIs("ActiveModeIP")) {
if (entry.IsBareKey()) {
return activeModeIp??"";
}
activeModeIp=entry.GetValue();
} else if (entry.KeyIs("DILocalPort")) {
if (entry.IsBareKey()) {
return string.Concat(dataLocalPort);
}
dataLocalPort=entry.GetInt();
} else if (entry.KeyIs("VirtualHostName")) {
if (entry.IsBareKey()) {
return virtualHostName;
}
virtualHostName=entry.GetValue();
} else if (entry.KeyIs("AutoSelectDataIP")) {
if (entry.IsBareKey()) {
return autoSelectDataIp?"True":"False";
}
autoSelectDataIp=entry.GetBoolean();
} else if (entry.KeyIs("RawDirListData")&&entry.IsBareKey()) {
return StringHelper.rP(rawDirListData);
} else if (entry.KeyIs("ApplyFileMaskLocally")) {
if (entry.IsBareKey()) {
return applyFileMaskLocally?"True":"False";
}
applyFileMaskLocally=entry.GetBoolean();
} else {
return base.GetOptionValue(entry);
}
return "";
}
/// <summary>
/// A non-empty local path clears ContentStream, so a path and an upload stream are never both
/// active; SetUploadStream does the reverse.
/// </summary>
public override
  void SetTargetPath(string path) {
base.SetTargetPath(path);
if (base.TargetPath.Length!=0) {
base.ContentStream=null;
}
}
public
  bool GetCalculatePercentDone() {
return calculatePercentDone;
}
public
  void SetCalculatePercentDone(bool value) {
calculatePercentDone=value;
}
public
  bool GetPreserveFileTime() {
return preserveFileTime;
}
public
  void SetPreserveFileTime(bool value) {
preserveFileTime=value;
}
private
  bool GetBlockConnectOnPasv() {
return blockConnectOnPasv;
}
private
  void SetBlockConnectOnPasv(bool value) {
blockConnectOnPasv=value;
}
/// <summary>
/// Timeout and buffer changes are applied to the data connection while holding lock P, so they
/// cannot overlap a running action.
/// </summary>
public override
  void SetTimeoutLocked(int timeout) {
lock (((ByteConstants)this).P) {
if (dataConnection!=null) {
dataConnection.cL(timeout);
}
base.SetTimeoutLocked(timeout);
}
}
public override
  void SetBufferLocked(int size) {
lock (((ByteConstants)this).P) {
base.SetBufferLocked(size);
dataConnection.fa(size);
}
}
public override
  void SetBufferSizeLocked(int size) {
lock (((ByteConstants)this).P) {
base.SetBufferSizeLocked(size);
dataConnection.fy(size);
}
}
/// <summary>
/// Besides clearing credentials and paths, this creates fresh instances of the three built-in
/// listing patterns and a new entry list.
/// </summary>
private
  void ResetOptions() {
userName=password=account=base.TargetPath=currentDirectory=remoteFile="";
calculatePercentDone=true;
preserveFileTime=false;
clearCommandChannel=false;
clearDataChannel=false;
stopSslBeforeDisconnecting=false;
disconnectDiWhenSslComplete=false;
reuseSslSessionInDi=true;
reusePiSslSessionInDi=true;
customCommand="";
startByte="0";
ignoreEntries=new string[0];
ignorableErrors=new string[0];
multilineBanner=false;
proxyUser="";
proxyPassword="";
proxyType=0;
renameTarget="";
replyComplete=false;
appendToLocalFile=false;
activeModePortAddress="";
maxDirEntries=-1;
fileTimeFormat="M/d/yyyy hh:mm:ss tt";
activeModeIp="";
dirEntryFormat=null;
dirEntryRegex=null;
dirEntryPattern="";
patternSizeGroup=-1;
patternDateGroup=-1;
patternNameGroup=-1;
patternTypeGroup=-1;
patternDirValue="";
unixListPattern=new PatternMatcher(@"([dl\-])(?:(?:[r\-][w\-][xst\-]){3})\s+\d*\s+(?:\S+\s+){0,2}\S+\s+(\d+)\s+((?:(?:[ \d]\d\s+[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff])|(?:[A-Z\u00C0-\u00ff][a-z\u00C0-\u00ff][a-z\u00C0-\u00ff]\s+[ \d]\d)|(?:\d?\d\w\s+[ \d]\d\w))\s+(?:(?:\d\d\d\d\w?)|(?:\d{1,2}:\d\d(?:\s+(?:AM|PM))?)))\s+(.*)",5);
dosListPattern=new PatternMatcher(@"(\d\d-\d\d-\d\d(?:\d\d)?\s+\d\d:\d\d(?:AM|PM)?)\s+(<DIR>|\d+)\s+(.*)",5);
otherListPattern=new PatternMatcher(@"[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\s+[A]\s+[^\s]+\s+\d+\s+(\d+)\s+([A-Z][a-z][a-z]\s?\d\d\s+\d\d:\d\d)\s+(.*)",5);
synchronizeEvents=true;
entries=new ItemList();
modeZ=false;
modeZLevel=7;
useMlsd=false;
useMlst=false;
checkTotalEntry=true;
multilineReply="";
virtualHostName="";
dataLocalPort=0;
applyFileMaskLocally=false;
}
public
  void SetDirEntryParser(bool value) {
overwrite=value;
}
public
  string GetDirEntryPatternText() {
return dirEntryPattern;
}
/// <summary>
/// Expects "name,size,date,type[=dirValue]|regex"; for example "4,2,3,1=d|..." takes the name from
/// group 4, the size from 2, the date from 3, and marks a directory when group 1 equals "d". Parse
/// errors propagate, and group numbers parsed before the error keep their new values while the
/// regex and pattern text stay as they were. An empty pattern only turns the regex off.
/// </summary>
public
  void SetDirEntryPattern(string pattern) {
if (pattern==null||pattern.Length==0) {
dirEntryRegex=null;
} else {
int separator=pattern.IndexOf("|",StringComparison.Ordinal);
string[] groups=StringHelper.yJ(StringHelper.yN(pattern,0,separator),",",true);
patternNameGroup=int.Parse(groups[0]);
patternSizeGroup=int.Parse(groups[1]);
patternDateGroup=int.Parse(groups[2]);
string[] typeParts=StringHelper.yJ(groups[3],"=",true);
patternTypeGroup=int.Parse(typeParts[0]);
patternDirValue="";
if (typeParts.Length>1) {
patternDirValue=typeParts[1];
}
dirEntryRegex=new PatternMatcher(StringHelper.ss(pattern,separator+1),5);
}
dirEntryPattern=pattern;
}
private
  void RunCommand(string command) {
WriteCommand(command,null,false,true);
}
private
  void RunCommand(string command,string argument) {
WriteCommand(command,argument,false,true);
}
private
  void RunCommand(string command,string argument,bool allowPreliminary) {
WriteCommand(command,argument,allowPreliminary,true);
}
/// <summary>
/// The log copy of a PASS command shows one '*' for each argument character, while the real
/// argument is sent. replyComplete goes false before sending, which tells RunAction's cleanup that
/// a reply is still owed when readReply is false.
/// </summary>
private
  void WriteCommand(string command,string argument,bool allowPreliminary,bool readReply) {
string line=command;
if (argument!=null&&argument.Length>0) {
line=line+" "+argument;
}
string logged=line;
if (command.Equals("PASS")) {
logged=command+" ";
int length=argument!=null?argument.Length:0;
for (int index=0;index<length;index++) {
logged+="*";
}
}
OnStatus(0,logged);
replyComplete=false;
SendText(line+"\r\n");
if (readReply) {
ReadReply(allowPreliminary);
}
}
protected internal override
  string DecodeText(byte[] buffer,int offset,int count) {
return this.J.E(buffer,offset,count);
}
private
  void ReadReply(bool allowPreliminary) {
ReadReplyLines(allowPreliminary,true);
}
/// <summary>
/// Handles multi-line replies. A first line such as "230-..." stores the prefix "230 ", and later
/// lines without that prefix are added to multilineReply. The closing "230 ..." line clears the
/// prefix and is passed to ReadServerResponse. The loop ends only when that returns true, so a 1xx
/// reply without allowPreliminary waits for the final reply. An exception is held and thrown after
/// the loop when throwOnError is set.
/// </summary>
private
  void ReadReplyLines(bool allowPreliminary,bool throwOnError) {
char[] replyCode=new char[5];
bool done=false;
ArchiveException error=null;
while (!done) {
ReceiveAll();
OnStatus(1,ResponseText);
if (ResponseText.Length==0) {
continue;
}
if (replyCode[0]=='\0') {
if (ResponseText.Length>3&&ResponseText[3]=='-') {
replyCode[0]=ResponseText[0];
replyCode[1]=ResponseText[1];
replyCode[2]=ResponseText[2];
replyCode[3]=' ';
replyCode[4]='\0';
multilineReply="";
continue;
}
} else {
if (!(replyCode[0]==ResponseText[0]&&replyCode[1]==ResponseText[1]&&replyCode[2]==ResponseText[2]&&(ResponseText[3]=='\0'||replyCode[3]==ResponseText[3]))) {
multilineReply=multilineReply+ResponseText+"\r\n";
continue;
}
replyCode[0]='\0';
}
try {
done=ReadServerResponse(allowPreliminary,throwOnError);
}catch(ArchiveException caught) {
error=caught;
done=true;
}
}
replyComplete=true;
if (throwOnError&&error!=null) {
throw error;
}
}
/// <summary>
/// 1xx calls r() on the data connection and counts as final only when allowPreliminary is set; 2xx
/// and 3xx are final. 4xx and 5xx first close the data connection, then throw error 141 unless the
/// code is listed in ignorableErrors, so with "550" listed a "550 ..." reply just returns true.
/// </summary>
public
  bool ReadServerResponse(bool allowPreliminary,bool throwOnError) {
switch (ResponseText[0]) {
case '1':
dataConnection.r();
return allowPreliminary;
case '2':
case '3':
return true;
case '4':
case '5':
while (dataConnection.tW()) {
dataConnection.fy();
}
dataConnection.yZ(false,false);
if (!dataConnection.Sb()) {
dataConnection.q(0);
}
string code=StringHelper.yN(ResponseText,0,3);
if (StringHelper.Oc(ignorableErrors,code)) {
throwOnError=false;
}
if (throwOnError) {
throw new ArchiveException(141,"FTP protocol error: "+ResponseText);
}
return true;
default:
if (throwOnError) {
throw new ArchiveException(141,"Unexpected server response: "+ResponseText);
}
return true;
}
}
public
  void SetUserName(string value) {
userName=value!=null?value:"";
}
public
  void SetPassword(string value) {
password=value!=null?value:"";
}
public
  void SetAccount(string value) {
account=value!=null?value:"";
}
/// <summary>
/// Throws while an action runs; when connected, the change is applied at once through action 16,
/// otherwise it waits for the next connect.
/// </summary>
public
  void SetCurrentDirectory(string directory) {
if (currentAction!=0) {
throw new ArchiveException(143,"Busy performing current action.");
}
if (directory==null) {
directory="";
}
currentDirectory=directory;
if (this.Sb()) {
RunAction(16);
}
}
/// <summary>
/// When connected, sends PWD and keeps the text between the first two double quotes, so '257 "/a/b"
/// is current' gives /a/b; when not connected, returns the stored value without a command.
/// </summary>
public
  string FetchWorkingDirectory() {
if (this.Sb()) {
currentDirectory="";
RunCommand("PWD");
int start=0;
while (start<ResponseText.Length) {
if (ResponseText[start++]=='"') {
break;
}
}
int end=start;
while (end<ResponseText.Length) {
if (ResponseText[end]=='"') {
break;
}
end++;
}
currentDirectory=StringHelper.yN(ResponseText,start,end);
}
return currentDirectory;
}
public
  void SetRemoteFile(string value) {
remoteFile=value!=null?value:"";
}
public
  string GetRemoteFile() {
return remoteFile;
}
public
  void SetActiveModeFlag(bool value) {
passiveMode=value;
}
/// <summary>
/// When connected, 1 and 2 are sent at once as TYPE A and TYPE I; the value is always stored so
/// that later connects apply it.
/// </summary>
public
  void SetTransferType(int type) {
if (this.Sb()) {
if (type==1) {
RunAction(14);
} else if (type==2) {
RunAction(15);
}
}
transferType=type;
}
/// <summary>
/// When connected, sends MODE Z or MODE S at once through actions 20 or 21; the flag is also used
/// by later connects and by the data connection setup.
/// </summary>
public
  void SetModeZ(bool value) {
if (this.Sb()) {
RunAction(value?20:21);
}
modeZ=value;
}
public
  bool GetModeZ() {
return modeZ;
}
public
  void SetModeZCompressionLevel(int level) {
modeZLevel=level;
if (this.Sb()) {
RunAction(22);
}
}
public
  int GetModeZCompressionLevel() {
return modeZLevel;
}
/// <summary>
/// Does nothing unless l() is non-empty. It then gives the data connection a log name with
/// "_port_millis" added before the last extension, so "dl.log" becomes
/// "dl_1025_&lt;millis&gt;.log". The port comes from field 3 of an EPRT string, or from the last
/// two PORT fields, where "a,b,c,d,4,1" gives 4*256+1 = 1025.
/// </summary>
private
  void ConfigureDataLog(int port,string address,bool extended) {
if (l().Length<=0) {
return;
}
if (!StringHelper.yC(address)) {
string[] parts;
if (extended) {
parts=StringHelper.U(address,"|",true,true);
if (parts.Length<4) {
return;
}
try {
port=int.Parse(parts[3]);
}catch(FormatException) {
return;
}
} else {
parts=StringHelper.yJ(address,",",true);
if (parts.Length<6) {
return;
}
try {
for (int index=0;index<2;index++) {
port*=256;
port+=int.Parse(parts[4+index]);
}
}catch(FormatException) {
return;
}
}
}
int extension=l().LastIndexOf(".",StringComparison.Ordinal);
if (extension>0) {
dataConnection.U(StringHelper.yN(l(),0,extension)+"_"+port+"_"+IoUtil.UtcNowMillis()+StringHelper.ss(l(),extension));
} else {
dataConnection.U(l()+"_"+port+"_"+IoUtil.UtcNowMillis());
}
}
/// <summary>
/// Waits for any earlier data connection to finish before setting up the next one. When mO()
/// returns 3 or clearDataChannel is set, the data connection gets mode 3 and no security settings;
/// otherwise it gets mode 2 and the command channel's settings are copied to it. Any failure puts
/// the data connection in mode 0 and rethrows the error wrapped.
/// </summary>
private
  void OpenDataConnection() {
dataConnection.vn("");
dataConnection.yZ(false,false);
while (!dataConnection.tm()) {
fy();
dataConnection.cO(20);
}
dataConnection.fQ();
if (mO()==3||clearDataChannel) {
dataConnection.SA(3);
} else {
dataConnection.SA(2);
dataConnection.vS(Np());
dataConnection.vx(Nr());
dataConnection.vG(NU());
dataConnection.cc(NB());
dataConnection.vI(NW());
dataConnection.vM(mE());
dataConnection.Sn(this);
dataConnection.cJ("SSLSecurityFlags="+cJ("SSLSecurityFlags"));
dataConnection.cJ("SSLAlgorithmList="+cJ("SSLAlgorithmList"));
dataConnection.j(base.I());
dataConnection.q(((ChannelInfo)this).K());
dataConnection.d(base.z());
dataConnection.SM(this.mp());
dataConnection.SS(this.mm());
dataConnection.x(((ChannelInfo)this).W());
dataConnection.SG(mQ());
dataConnection.SO(this.mh());
}
dataConnection.Sc(true);
dataConnection.H(((ChannelInfo)this).d());
bool extendedPassive=useEpsv;
bool extendedActive=useEprt;
// When mt() is true, EPSV or EPRT is used regardless of the UseEPSV and UseEPRT settings, and the
// data connection also gets SI(true).
if (this.mt()) {
extendedPassive=extendedActive=true;
dataConnection.SI(true);
}
if (!StringHelper.yC(elj)) {
dataConnection.fb(fS());
}
dataConnection.K(modeZ,modeZLevel);
dataConnection.fe(dataLocalPort);
dataConnection.cL(fw());
try {
if (passiveMode) {
if (extendedPassive) {
RunCommand("EPSV");
} else {
RunCommand("PASV");
}
// Only 22x replies such as 227 and 229 are parsed; any other reply is reported through OnMessage
// and no data connection is opened.
if (ResponseText[0]=='2'&&ResponseText[1]=='2') {
if (base.V==null) {
dataConnection.vj(null);
} else {
try {
dataConnection.vj((ClearRequest)base.V.Clone());
}catch(Exception) {
}
}
int start=ResponseText.IndexOf("(",StringComparison.Ordinal)+1;
int end=ResponseText.IndexOf(")",start,StringComparison.Ordinal);
// For PASV, the numbers are taken from inside the parentheses, or from index 4 when there are
// none, with non-digits trimmed from both ends, so "(a,b,c,d,p1,p2)." becomes "a,b,c,d,p1,p2".
if (!extendedPassive) {
if (start==0) {
start=4;
}
if (end==-1) {
end=ResponseText.Length;
}
while (start<ResponseText.Length&&!char.IsDigit(ResponseText[start])) {
start++;
}
while (end>start&&!char.IsDigit(ResponseText[end-1])) {
end--;
}
}
string reply=StringHelper.yN(ResponseText,start,end);
int port=0;
string host="";
string[] parts;
// An EPSV reply such as "|||6446|" splits with the port in field 3; an empty field 1 means the
// data host is the command channel host.
if (extendedPassive) {
parts=StringHelper.U(reply,"|",true,true);
if (parts.Length<4) {
throw new ArchiveException(141,"FTP protocol error: invalid server response to EPSV command.");
}
if (parts[1].Length>0) {
host=parts[2];
} else {
host=Su();
}
try {
port=int.Parse(parts[3]);
}catch(FormatException error) {
throw new ArchiveException(141,"FTP protocol error: cannot parse port ("+ArchiveException.A(error)+").");
}
} else {
parts=StringHelper.yJ(reply,",",true);
if (parts.Length<6) {
throw new ArchiveException(141,"FTP protocol error: invalid server response to PASV command.");
}
try {
// The port is p1*256+p2, so fields 4 and 1 give port 1025.
for (int index=0;index<2;index++) {
port*=256;
port+=int.Parse(parts[4+index]);
}
}catch(FormatException error) {
throw new ArchiveException(141,"FTP protocol error: cannot parse port ("+ArchiveException.A(error)+").");
}
if (autoSelectDataIp) {
host=SelectPassiveAddress(Su(),StringHelper.p(".",parts,0,4));
} else if (useRemoteHostAddressForPassive) {
host=Su();
} else {
host=StringHelper.p(".",parts,0,4);
}
}
if (dataConnection.mK()&&GetReusePiSslSessionInDi()) {
if (host.Equals(NE())&&!Su().Equals(NE())) {
dataConnection.vn(Su());
}
}
dataConnection.fD(host);
dataConnection.vf(port);
ConfigureDataLog(port,null,false);
// When binding to the chosen interface fails, the bind address is cleared and the connection is
// tried once more.
try {
dataConnection.U();
}catch(ArchiveException error) {
OnMessage(error.U(),"Could not open a connection bound to a specific interface, trying INADDR_ANY.");
dataConnection.fb("");
dataConnection.U();
}
// With BlockConnectOnPASV set, the data connection must be connected before the transfer command
// is sent.
if (blockConnectOnPasv) {
while (!dataConnection.Sb()) {
fy();
}
}
} else {
OnMessage(141,"Unexpected server reply.");
}
} else {
// In active mode, ActiveModePORTAddress is sent as given; otherwise the address is built from the
// data connection's listening port and either ActiveModeIP or fS(). EPRT gets "|family|host|port|"
// with any "%" suffix removed from the host, and PORT gets the host octets plus port/256 and
// port%256.
dataConnection.bue(true);
string address=activeModePortAddress;
if (address==null||address.Length==0) {
int port=dataConnection.fZ();
string host=StringHelper.yC(activeModeIp)?dataConnection.fS():activeModeIp;
if (extendedActive) {
int family=1;
if (this.mt()) {
family=2;
int scope=host.IndexOf("%",StringComparison.Ordinal);
if (scope>-1) {
host=StringHelper.yN(host,0,scope);
}
}
address="|"+family+"|"+host+"|"+port+"|";
} else {
string[] octets=StringHelper.yJ(host,".",true);
address=StringHelper.OH(",",octets)+","+port/256+","+port%256;
}
}
ConfigureDataLog(0,address,extendedActive);
if (extendedActive) {
RunCommand("EPRT",address);
} else {
RunCommand("PORT",address);
}
}
}catch(Exception error) {
dataConnection.q(0);
throw new ArchiveException(error);
}
}
/// <summary>
/// After the base wait, the owning thread S also delivers any callbacks that other threads have
/// queued.
/// </summary>
internal override
  void cO(int timeout) {
try {
base.cO(timeout);
}finally {
if (SystemUtils.CurrentThread()==base.S&&!eventQueue.r()) {
eventQueue.B();
}
}
}
/// <summary>
/// Blocks a non-owner thread, checking in 20 ms steps, until the owning thread has delivered
/// everything in the event queue.
/// </summary>
private
  void WaitForEventQueue() {
lock (((ByteConstants)this).P) {
SystemUtils.PulseAll(((ByteConstants)this).P);
while (!eventQueue.r()) {
SystemUtils.WaitMonitor(((ByteConstants)this).P,20);
}
SystemUtils.PulseAll(((ByteConstants)this).P);
}
}
/// <summary>
/// Uses the command channel host instead of the PASV address when the PASV address differs and lies
/// in the 10, 172.16 to 172.31, or 192.168 ranges; otherwise the PASV address is used.
/// </summary>
private
  string SelectPassiveAddress(string serverAddress,string replyAddress) {
if (serverAddress.Equals(replyAddress)) {
return serverAddress;
}
string[] octets=StringHelper.yJ(replyAddress,".",true);
int first=StringHelper.re(octets[0]);
int second=StringHelper.re(octets[1]);
bool isPrivate=first==10||first==172&&second>15&&second<32||first==192&&second==168;
return isPrivate?serverAddress:replyAddress;
}
internal override
  void ResolveState() {
((ChannelInfo)this).N=3;
}
/// <summary>
/// When mO() is 2, or 0 with port 21, the greeting is read and AUTH TLS or AUTH SSL is sent before
/// mV(). AUTH TLS then also logs in and sends PBSZ/PROT P here unless the data channel stays clear,
/// so action 2 skips the second Login. Modes 0 (other ports) and 1 run mV() before the greeting is
/// read. HOST is sent at most once.
/// </summary>
private
  void StartSession() {
DisconnectLocked();
bool greeted=false;
bool hostSent=false;
int mode=mO();
if (mode==2||mode==0&&Nz()==21) {
ReadReply(false);
greeted=true;
RunCommand("AUTH",authUsesSsl?"SSL":"TLS");
this.mV();
if (!authUsesSsl) {
if (!StringHelper.yC(virtualHostName)) {
RunCommand("HOST",virtualHostName);
hostSent=true;
}
Login();
if (!clearDataChannel) {
RunCommand("PBSZ 0");
RunCommand("PROT P");
}
}
} else if (mode==0||mode==1) {
this.mV();
}
if (!greeted) {
ReadReply(false);
}
if (!hostSent&&!StringHelper.yC(virtualHostName)) {
RunCommand("HOST",virtualHostName);
}
}
/// <summary>
/// Reads the USER reply by hand, skipping empty lines and, with MultilineBanner set, lines without
/// a leading digit. A "220-" line there means the banner came late, so USER is sent again with the
/// proxy user, or with the part of the user name before '@', so "u@h" gives "u". Otherwise a
/// multi-line reply is finished or a single line is checked at once.
/// </summary>
private
  void Login() {
if (userName.Length>0) {
WriteCommand("USER",userName,false,false);
do {
ReceiveAll();
fV(false);
OnStatus(1,ResponseText);
}while(ResponseText.Length==0||multilineBanner&&!char.IsDigit(ResponseText[0]));
if (ResponseText.StartsWith("220-",StringComparison.Ordinal)) {
string user=proxyUser;
if (user.Length==0) {
int separator=userName.IndexOf("@",StringComparison.Ordinal);
if (separator>-1) {
user=StringHelper.yN(userName,0,separator);
} else {
user=userName;
}
}
WriteCommand("USER",user,false,true);
} else {
if (ResponseText[3]=='-') {
ReadReply(false);
} else {
replyComplete=true;
ReadServerResponse(true,true);
}
}
}
// PASS is sent whenever a password is set, and with an empty password when the server asked for
// one with 331.
if (password.Length>0||ResponseText.StartsWith("331",StringComparison.Ordinal)) {
RunCommand("PASS",password);
}
if (proxyType==1&&proxyUser.Length>0) {
WriteCommand("USER",proxyUser,false,true);
if (proxyPassword.Length>0) {
RunCommand("PASS",proxyPassword);
}
}
if (account.Length>0) {
RunCommand("ACCT",account);
}
// Marked logged in even when no user name was set and no command was sent.
loggedIn=true;
}
/// <summary>
/// Disconnecting goes through the base and then also closes the data connection.
/// </summary>
public override
  void SetConnected(bool connected) {
if (connected) {
if (!this.Sb()) {
OnStatus(2,"Connecting to FTP server at "+Su()+":"+Nz()+".");
this.fh(true);
StartSession();
}
} else {
base.SetConnected(connected);
dataConnection.yZ(false,false);
}
}
/// <summary>
/// Action 0 does nothing when idle and interrupts a running action; see RunAction.
/// </summary>
internal override
  void fX() {
RunAction(0);
}
/// <summary>
/// Runs one action under lock P. While another action runs, only 0 (interrupt) and 1 (abort) are
/// accepted. Action 24 resets the session, and any other action connects through action 2 first
/// unless it is 2 or 3. After running the commands, it drains the data connection, closes owned
/// streams, optionally copies file times, reads any owed reply, and reports the first error through
/// ct.
/// </summary>
private
  void RunAction(int action) {
lock (((ByteConstants)this).P) {
if (currentAction!=0) {
if (action!=1&&action!=0) {
throw new ArchiveException(143,"Busy performing current action.");
}
bool waitForIdle=action==1;
bool abortSent=false;
// An abort writes the fixed byte sequence with vL and sends ABOR without reading its reply; if
// sending fails, it falls back to a plain interrupt.
if (action==1) {
try {
byte[] interrupt=new byte[]{255,244,255,242};
vZ(true);
vL(interrupt);
WriteCommand("ABOR",null,false,false);
abortSent=true;
}catch(ArchiveException error) {
OnMessage(141,"Failed to send ABOR command: "+ArchiveException.A(error));
action=0;
}
}
if (action==0) {
base.fX();
dataConnection.yZ(false,false);
}
if (waitForIdle) {
SystemUtils.PulseAll(((ByteConstants)this).P);
// The abort waits up to ekr*eks milliseconds, or 10000 when ekr is not positive, for the running
// action to finish, then reads the ABOR reply.
FlexibleDate deadline=new FlexibleDate().AddMilliseconds(ekr>0?ekr*eks:10000);
while (currentAction!=0) {
if (deadline.CompareDates(FlexibleDate.Create())<0) {
throw new ArchiveException(201,"Timeout.");
}
SystemUtils.WaitMonitor(((ByteConstants)this).P,20);
}
}
if (abortSent) {
ReadReply(false);
}
return;
}
if (action==0||action==1) {
return;
}
if (action==24) {
if (this.Sb()) {
throw new ArchiveException(143,"Busy performing current action.");
}
ResetSession();
return;
}
ResetState();
}
// This nested call runs action 2 to completion and resets currentAction to 0 before this action
// claims it.
if (!this.Sb()&&action!=2&&action!=3) {
RunAction(2);
}
currentAction=action;
StreamWrapper uploadStream=null;
StreamWrapper downloadStream=null;
FileHandle localFile=null;
if (base.TargetPath.Length>0) {
localFile=new FileHandle(base.TargetPath);
}
// Streams supplied by the caller are closed only when emc is set; streams opened here from
// TargetPath are always closed.
bool ownsStreams=emc;
long startOffset=0;
try {
if (startByte!=null&&startByte.Length>0) {
startOffset=long.Parse(startByte);
}
}catch(FormatException error) {
throw new ArchiveException(202,"Invalid StartByte: "+ArchiveException.A(error));
}
dataConnection.m(startOffset);
ArchiveException failure=null;
try {
lock (((ByteConstants)this).P) {
switch (action) {
case 2:
loggedIn=false;
SetConnected(true);
if (!loggedIn) {
Login();
}
if (clearDataChannel) {
RunCommand("PBSZ 0");
RunCommand("PROT C");
} else if (useProtWhenImplicit&&(mO()==1||mO()==0&&Nz()!=21)) {
RunCommand("PBSZ 0");
RunCommand("PROT P");
}
// CCC is sent, then mc() is called on the command channel, after the protection commands.
if (clearCommandChannel) {
RunCommand("CCC");
mc();
}
if (transferType==1) {
RunCommand("TYPE","A");
} else if (transferType==2) {
RunCommand("TYPE","I");
}
if (modeZ) {
RunCommand("MODE","Z");
RunCommand("OPTS MODE Z LEVEL",string.Concat(modeZLevel));
}
if (currentDirectory.Length!=0) {
if (currentDirectory.Equals("..")) {
RunCommand("CDUP");
} else {
RunCommand("CWD",currentDirectory);
}
entries.Clear();
}
break;
case 16:
if (currentDirectory.Equals("..")) {
RunCommand("CDUP");
} else {
RunCommand("CWD",currentDirectory);
}
entries.Clear();
break;
case 3:
if (this.Sb()) {
try {
try {
RunCommand("QUIT");
}catch(ArchiveException error) {
// A QUIT failure with code 301 is logged as a forced disconnect; any failure is passed to ct and
// the session disconnects anyway.
if (error.U()==301) {
OnStatus(2,"Forcing disconnection from FTP server.");
}
ct(error);
}
}finally {
if (stopSslBeforeDisconnecting&&enk==3) {
mc();
}
SetConnected(false);
}
}
break;
case 4:
// For example, with Overwrite false and an existing local file, the download fails with 148 unless
// AppendToLocalFile is set. A start offset or append mode requires the file to exist and makes the
// stream append.
if (!overwrite&&localFile!=null&&localFile.H()&&!appendToLocalFile) {
throw new ArchiveException(148,"LocalFile already exists and Overwrite is False.");
}
if (remoteFile==null||remoteFile.Length==0) {
throw new ArchiveException(146,"Please specify a remote file for download.");
}
if (localFile!=null) {
if (startOffset>0&&!localFile.H()) {
throw new ArchiveException(145,"Local file does not exist and StartByte > 0");
}
if (appendToLocalFile&&!localFile.H()) {
throw new ArchiveException(145,"Local file does not exist and AppendToLocalFile=True");
}
downloadStream=(StreamWrapper)(Stream)new ProgressStream2((Stream)(StreamWrapper)new FileWriteStream(localFile,startOffset>0||appendToLocalFile));
ownsStreams=true;
} else {
downloadStream=LocalStream;
}
ChunkBuffers[1].V=0;
// SIZE is only used for progress: a failure is ignored and the total stays 0.
if (calculatePercentDone) {
try {
RunCommand("SIZE",remoteFile);
ChunkBuffers[1].V=long.Parse(StringHelper.ss(ResponseText,4));
}catch(ArchiveException) {
}
}
dataConnection.q(downloadStream!=null?3:1);
OpenDataConnection();
dataConnection.A(downloadStream);
if (startByte.Length>0&&!startByte.Equals("0")) {
RunCommand("REST",startByte);
}
RunCommand("RETR",remoteFile);
while (dataConnection.C()!=0) {
fy();
}
break;
case 5:
case 12:
case 13:
// STOU (action 13) is the only upload that may run without a remote file name.
if ((action==5||action==12)&&(remoteFile==null||remoteFile.Length==0)) {
throw new ArchiveException(146,"Please specify a remote file for upload.");
}
if (localFile==null&&base.ContentStream==null) {
throw new ArchiveException(145,"Please specify a local file for upload.");
}
uploadStream=base.ContentStream;
ChunkBuffers[1].V=0;
if (uploadStream==null) {
uploadStream=(StreamWrapper)(Stream)new ProgressWriteStream((Stream)(StreamWrapper)new FileReadStream(localFile));
ownsStreams=true;
if (calculatePercentDone) {
ChunkBuffers[0].V=localFile.s();
}
} else {
if (calculatePercentDone) {
try {
ChunkBuffers[0].V=base.ContentStream.RemainingLength();
}catch(IOException) {
}
}
}
// The upload stream is moved forward by the start offset so that the data after REST matches the
// server's offset.
if (startOffset!=0) {
uploadStream.SeekRelative(startOffset);
}
dataConnection.q(2);
OpenDataConnection();
dataConnection.U(uploadStream);
if (startByte.Length>0&&!startByte.Equals("0")) {
RunCommand("REST",startByte);
}
switch (action) {
case 5:
RunCommand("STOR",remoteFile);
break;
case 12:
RunCommand("APPE",remoteFile);
break;
case 13:
RunCommand("STOU",remoteFile);
break;
}
while (dataConnection.C()!=0) {
fy();
}
break;
case 6:
RunCommand("DELE",remoteFile);
break;
case 7:
RunCommand("RNFR",remoteFile);
RunCommand("RNTO",renameTarget);
break;
case 8:
entries.Clear();
// MLST returns its fact line inside the multi-line reply, where it starts with a space; the space
// and the trailing CRLF are removed and the line is parsed as mode 6. Otherwise the data
// connection gets mode 6 for MLSD and mode 4 for NLST, or 5 for LIST in action 9.
if (useMlst&&!useMlsd) {
// With ApplyFileMaskLocally set, no argument is sent and ParseListLine filters names against
// remoteFile instead.
RunCommand("MLST",applyFileMaskLocally?"":remoteFile);
if (multilineReply.Length>3&&multilineReply[0]==' ') {
ParseListLine(StringHelper.yN(multilineReply,1,multilineReply.Length-"\r\n".Length),6);
}
} else {
dataConnection.q(useMlsd?6:4);
OpenDataConnection();
RunCommand(useMlsd?"MLSD":"NLST",applyFileMaskLocally?"":remoteFile);
while (dataConnection.C()!=0) {
fy();
}
}
break;
case 9:
entries.Clear();
if (useMlst&&!useMlsd) {
RunCommand("MLST",applyFileMaskLocally?"":remoteFile);
if (multilineReply.Length>3&&multilineReply[0]==' ') {
ParseListLine(StringHelper.yN(multilineReply,1,multilineReply.Length-"\r\n".Length),6);
}
} else {
dataConnection.q(useMlsd?6:5);
OpenDataConnection();
RunCommand(useMlsd?"MLSD":"LIST",applyFileMaskLocally?"":remoteFile);
while (dataConnection.C()!=0) {
fy();
}
}
break;
case 10:
RunCommand("MKD",remoteFile);
break;
case 11:
RunCommand("RMD",remoteFile);
break;
case 14:
RunCommand("TYPE","A");
transferType=1;
break;
case 15:
RunCommand("TYPE","I");
transferType=2;
break;
case 18:
RunCommand("SIZE",remoteFile);
break;
case 19:
RunCommand("MDTM",remoteFile);
break;
case 20:
RunCommand("MODE","Z");
break;
case 21:
RunCommand("MODE","S");
break;
case 22:
RunCommand("OPTS MODE Z LEVEL",string.Concat(modeZLevel));
break;
case 17:
if (customCommand!=null&&customCommand.Length>0) {
// The custom command is not split, and singleLineCommandResponse lets a 1xx reply count as final;
// with no command, only a reply is read.
RunCommand(customCommand,null,singleLineCommandResponse);
} else {
ReadReply(singleLineCommandResponse);
}
break;
}
}
}catch(IOException error) {
failure=new ArchiveException(303,"Could not open LocalFile: "+ArchiveException.A(error));
}catch(ArchiveException error) {
failure=new ArchiveException((Exception)error);
}catch(Exception error) {
failure=new ArchiveException(error,0,"Unknown error: "+ArchiveException.A(error));
}
if (failure==null) {
failure=base.T();
}
ct(null);
try {
try {
lock (((ByteConstants)this).P) {
// Cleanup waits for pending data, closes the data connection, and waits again until it is idle, so
// streams are not closed while data is still moving.
while (dataConnection.tW()) {
fy();
}
dataConnection.yZ(false,false);
dataConnection.I();
while (dataConnection.C()!=0) {
fy();
}
}
}catch(Exception error) {
if (failure==null) {
failure=new ArchiveException(error);
}
}
}finally {
if (downloadStream!=null&&ownsStreams) {
try {
downloadStream.CloseStream();
}catch(IOException) {
}
downloadStream=null;
}
try {
if (uploadStream!=null&&ownsStreams) {
uploadStream.CloseStream();
}
uploadStream=null;
}catch(Exception) {
}
try {
// The MDTM time must be exactly 14 digits in yyyyMMddHHmmss form. Digits after a '.' are added as
// a millisecond count, and the result, counted from the 1970 epoch, is applied to the local file
// with W.
if (action==4&&localFile!=null&&preserveFileTime) {
RunCommand("MDTM",remoteFile);
string stamp=StringHelper.ss(ResponseText,4);
int fractionIndex=stamp.IndexOf(".",StringComparison.Ordinal);
int fraction=0;
if (fractionIndex>0) {
fraction=int.Parse(StringHelper.ss(stamp,fractionIndex+1));
stamp=StringHelper.yN(stamp,0,fractionIndex);
}
if (stamp.Length==14) {
DateTime modified=DateTime.ParseExact(stamp,"yyyyMMddHHmmss",null);
localFile.W((long)(modified.Subtract(new DateTime(1970,1,1,0,0,0)).TotalMilliseconds+fraction));
}
}
// After an upload, sends MFMT with the local file's modification time formatted by FormatUtc,
// accepting a preliminary reply as final.
if (action==5&&localFile!=null&&preserveFileTime) {
long modifiedTime=localFile.W();
FlexibleDate modifiedDate=new FlexibleDate(modifiedTime);
string formatted=modifiedDate.FormatUtc("");
WriteCommand("MFMT",formatted+" "+remoteFile,true,true);
}
}catch(Exception error) {
OnMessage(142,"Failed to preserve file time. Error: "+ArchiveException.A(error));
}
}
if (failure!=null) {
// When a download fails and its local file has length 0, j() is called on that file.
if (action==4&&localFile!=null&&localFile.s()==0) {
localFile.j();
}
// Code 301 is reported as "Interrupted." while still connected, and as "Timeout." after the
// connection dropped.
if (failure.U()==301) {
string message=this.Sb()?"Interrupted.":"Timeout.";
failure=new ArchiveException((Exception)failure,failure.U(),message);
}
}
if (failure==null) {
failure=base.T();
}
ct(null);
try {
try {
// A reply still owed is read here, and it may throw only when the action has not already failed.
if (!replyComplete&&this.Sb()) {
ReadReplyLines(false,failure==null);
}
}catch(Exception error) {
if (failure==null) {
failure=new ArchiveException(error);
}
}
}finally {
fV();
ignorableErrors=new string[0];
dataConnection.q(0);
currentAction=0;
}
// A failed connect action disconnects so that the next action starts from a fresh connect.
if (failure!=null&&action==2&&this.Sb()) {
SetConnected(false);
}
ct(failure);
base.H();
}
public
  ItemList GetEntries() {
return entries;
}
/// <summary>
/// Skips lines that begin with an IgnoreEntries prefix (case-insensitive) and, when CheckTotalEntry
/// is set, lines that begin with "total". Mode 4 takes the whole line as the name, and mode 6 reads
/// MLSD/MLST facts. Other lines are tried against the custom regex, then the DirEntryFormat parser,
/// then the Unix, DOS and other patterns, and the first match wins. A line that matches nothing is
/// added with an empty name; a parse exception adds the raw line as the name.
/// </summary>
public
  void ParseListLine(string line,int mode) {
for (int index=0;index<ignoreEntries.Length;index++) {
if (line.ToLower(CultureInfo.InvariantCulture).StartsWith(ignoreEntries[index].ToLower(CultureInfo.InvariantCulture),StringComparison.Ordinal)) {
return;
}
}
try {
if (line.ToLower(CultureInfo.InvariantCulture).StartsWith("total",StringComparison.Ordinal)&&checkTotalEntry) {
return;
}
string name="";
string date="";
long size=0;
bool isDirectory=false;
MatchCursor match=null;
if (mode==4) {
name=line;
} else if (mode==6) {
string rest=line;
int separator=-1;
// For "type=file;size=12; a.txt", the facts give a file of size 12, and the last segment, which
// has no ';', gives the name "a.txt" after its leading space is removed. Fact values are
// lowercased, so the date keeps its digits but loses any case.
do {
separator=rest.IndexOf(";",StringComparison.Ordinal);
if (separator<0||rest[0]==' ') {
name=StringHelper.ss(rest,1);
break;
}
string fact=StringHelper.yN(rest,0,separator);
rest=StringHelper.ss(rest,separator+1);
int equals=fact.IndexOf("=",StringComparison.Ordinal);
if (equals>0) {
string key=StringHelper.yN(fact,0,equals);
string value=StringHelper.ss(fact,equals+1);
key=key.ToLower(CultureInfo.InvariantCulture);
value=value.ToLower(CultureInfo.InvariantCulture);
if (key.Equals("type")) {
isDirectory=value.Equals("dir");
} else if (key.Equals("modify")) {
date=value;
} else if (key.Equals("size")) {
size=long.Parse(value);
}
}
}while(separator>=0);
} else if (dirEntryRegex!=null&&(match=dirEntryRegex.Matches(line)).HasMatch()) {
if (patternTypeGroup!=-1) {
isDirectory=match.GetGroupValue(patternTypeGroup).Equals(patternDirValue);
}
if (patternSizeGroup!=-1) {
string sizeText=match.GetGroupValue(patternSizeGroup);
if (sizeText!=null&&sizeText.Length>0) {
size=long.Parse(PatternMatcher.ReplaceMatch(sizeText,",",""));
}
}
if (patternDateGroup!=-1) {
date=match.GetGroupValue(patternDateGroup);
}
if (patternNameGroup!=-1) {
name=match.GetGroupValue(patternNameGroup);
}
} else if (dirEntryFormat!=null) {
dirEntryFormat.l(line);
isDirectory=dirEntryFormat.p();
size=dirEntryFormat.C();
date=dirEntryFormat.U();
name=dirEntryFormat.W();
} else if ((match=unixListPattern.Matches(line)).HasMatch()) {
isDirectory=StringHelper.sj(match.GetGroupValue(1),"d");
size=long.Parse(match.GetGroupValue(2));
date=match.GetGroupValue(3);
name=match.GetGroupValue(4);
} else if ((match=dosListPattern.Matches(line)).HasMatch()) {
date=match.GetGroupValue(1);
isDirectory=StringHelper.sj(match.GetGroupValue(2),"<DIR>");
if (!isDirectory) {
size=long.Parse(PatternMatcher.ReplaceMatch(match.GetGroupValue(2),",",""));
}
name=match.GetGroupValue(3);
} else if ((match=otherListPattern.Matches(line)).HasMatch()) {
name=match.GetGroupValue(3);
string sizeText=match.GetGroupValue(1);
if (sizeText!=null&&sizeText.Length>0) {
size=long.Parse(PatternMatcher.ReplaceMatch(sizeText,",",""));
}
date=match.GetGroupValue(2);
isDirectory=false;
}
// The mask is the remote file name, compared case-insensitively; entries that do not match are
// dropped before they are stored or reported.
if (applyFileMaskLocally&&!WildcardMatcher2.MatchesIgnoreCase(name,remoteFile,true)) {
return;
}
AddDirEntry(line,name,isDirectory,size,date);
}catch(Exception) {
AddDirEntry(line,line,false,0,"");
}
}
public override
  void RaiseStatusEvent(string text,int code,string detail,string extra) {
if (listener!=null) {
listener.NotifyLog(text,code,detail);
}
}
/// <summary>
/// When synchronizeEvents is set and the call comes from a thread other than S, the event is queued
/// and the caller blocks until S delivers it; otherwise it goes straight to the listener.
/// OnBlockData and OnEnd follow the same rule.
/// </summary>
public override
  void OnCode(int code) {
if (synchronizeEvents&&base.S!=null&&SystemUtils.CurrentThread()!=base.S) {
eventQueue.q(code);
WaitForEventQueue();
} else if (listener!=null) {
listener.NotifyCode(code);
}
}
public override
  void OnBlockData(int channel,long total,byte[] data) {
if (synchronizeEvents&&base.S!=null&&SystemUtils.CurrentThread()!=base.S) {
eventQueue.T(channel,total,data);
WaitForEventQueue();
} else if (listener!=null) {
// Percent done comes from the channel's ChunkBuffers entry and the running total, or is 0 when
// percent calculation is off.
listener.NotifyChunk(channel,total,calculatePercentDone?ChunkBuffers[channel].x(total):0,data);
}
}
public override
  void OnEnd(int channel) {
if (synchronizeEvents&&base.S!=null&&SystemUtils.CurrentThread()!=base.S) {
eventQueue.d(channel);
WaitForEventQueue();
} else if (listener!=null) {
listener.NotifyStatus(channel);
}
}
public override
  void OnMessage(int code,string message) {
if (listener!=null) {
listener.NotifyReply(code,message);
}
}
public override
  void OnStatus(int level,string message) {
if (listener!=null) {
listener.NotifyResponse(level,message);
}
}
/// <summary>
/// Follows the same thread rule as the other events. On the delivering thread, the entry is stored
/// only while under the MaxDirEntries cap, but the listener hears about every entry.
/// </summary>
public
  void AddDirEntry(string line,string name,bool isDirectory,long size,string date) {
if (synchronizeEvents&&base.S!=null&&SystemUtils.CurrentThread()!=base.S) {
eventQueue.I(line,name,isDirectory,size,date);
WaitForEventQueue();
} else {
if (maxDirEntries==-1||maxDirEntries>0&&entries.Count<maxDirEntries) {
FileEntry entry=new FileEntry(line,name,isDirectory,false,size,date);
entries.Add(entry);
}
if (listener!=null) {
listener.NotifyTransfer(line,name,isDirectory,size,date);
}
}
}
}
}
