/*
 * Runs an IMAP client session on top of a transfer-session base class. Callers set fields such as
 * mailbox, message set, criteria and flags, then start a numbered action; ExecuteAction turns it
 * into one or more tagged IMAP commands. SendCommandCore sends each command and reads replies
 * until the tagged result. It routes each untagged "*" line, by currentAction and fetchMode, to
 * parsers for mailbox status, LIST, FETCH items, bodies, ACL and search results. Results collect
 * in ItemLists and are passed to an EventSink owner when one is set. Only one action runs at a
 * time under a lock on a shared sync object, except that a running IDLE is interrupted with DONE.
 */
using System.IO;
using System.Text;
using System;
namespace DataProvider{
internal class ImapSession : TransferSession3 {
private string aclUser = "";
private string aclRights = "";
/// <summary>
/// Code of the action now running; 0 means none. ExecuteAction and OnDataArrived also use 52, 53
/// and 55 to track IDLE and its DONE handshake.
/// </summary>
private int currentAction = 0;
/// <summary>
/// Sub-mode of the running action that changes how untagged replies are routed: 29 parses FETCH
/// lines during a search, 30 takes SORT results, and 56 marks the second header-plus-structure
/// fetch.
/// </summary>
private int fetchMode = 0;
private string rawCommand = "";
private string mailbox = "Inbox";private string mailboxFlags = "";
private string messageEncoding = "";
private string messageCharset = "";
private string messageContentType = "";
private int messageCount = 0;
private string messageDate = "";
private string internalDate = "";
private string messageFlags = "";
private string messageFrom = "";
/// <summary>
/// Maximum number of stored headers; -1 means no limit. AddHeader applies it.
/// </summary>
private int headerLimit = -1;
private ItemList messageHeaders = new ItemList();
private string messageId = "";
private string messageInReplyTo = "";
private string messageNetId = "";
private string messageReplyTo = "";
private string messageSender = "";
private string messageSet = "";
private string messageGmailId = "";
private string messageGmailThreadId = "";
private string messageGmailLabels = "";
private long messageSize = 0;
private long messageSizeLong = 0;
private string messageSubject = "";
private ByteBuffer messageText = new ByteBuffer();
private string textCharset = "";
/// <summary>
/// Flat list of alias pairs: even slots hold the charset name to match and odd slots hold its
/// replacement, for example [x-a, utf-8, x-b, latin1].
/// </summary>
private string[] charsetAliases = null;
private string newMailboxName = "";
private string partId = "";
private string password = "";
private int recentCount = 0;
private string partHeaders = "";
private string searchCriteria = "";
private string sortCriteria = "";
private string capabilities = "";
private string lastFetchResponse = "";
/// <summary>
/// FETCH item list used for message info and for the per-ID fetch after a search. SetProfile
/// replaces it, and GetFetchItems may extend it with UID.
/// </summary>
private string fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";private bool idleEnabled = false;
private bool closeAfterIdle = false;
private bool suppressEvents = false;
private bool useUids = false;
private bool peekMode = false;
private string userName = "";
/// <summary>
/// Raw untagged SEARCH or SORT line from the last search; action 9 sets it to empty before each
/// search and then parses it.
/// </summary>
private string searchResponse = null;
private bool mailboxSelected = false;
private bool keepRawText = false;
private bool headersFolded = false;
/// <summary>
/// 1-based byte range for body and part fetches; both zero means the whole body. Actions 21 and 22
/// turn it into a 0-based &lt;offset.length&gt; suffix.
/// </summary>
private long rangeStart = 0;
private long rangeEnd = 0;
private bool ignoreEmptyHeaderFields = false;private bool autoDecodeText = false;
private bool autoDecode = false;
private bool decodeHeaders = true;
private bool alwaysReturnUids = false;
private string uidValidity = "";
/// <summary>
/// When true, a search only records message IDs and does not FETCH each one; the FetchAfterSearch
/// option stores the inverse of this value.
/// </summary>
private bool skipFetchAfterSearch = false;
private string authorizationIdentity = "";
private string partEncoding = "";
private string partCharset = "";
/// <summary>
/// Last command tag number used; SendCommandCore increments it before building each command.
/// </summary>
private int commandTag = 0;
private EventSink eventSink = null;
/// <summary>
/// Part, message-info and mailbox limits: -1 stores everything, 0 or another negative stores
/// nothing, and a positive value caps the list size. Events fire either way.
/// </summary>
private int partLimit = -1;
private int messageInfoLimit = -1;
private int mailboxLimit = -1;
private ItemList recipients = new ItemList();
private ItemList messageParts = new ItemList();
private ItemList messageInfos = new ItemList();
private ItemList mailboxes = new ItemList();
private bool utf7MailboxNames = true;
/// <summary>
/// Shared codec instance used by DecodeText for transfer decoding and by the mailbox-name encode
/// and decode helpers.
/// </summary>
private BerBuffer codec = new BerBuffer(null, new object());
private string appendDateTime = "";
private bool useAttachmentNameParam = false;
/// <summary>
/// When storeItemName is not empty, BuildStoreItems stores this item and value instead of FLAGS;
/// the Gmail label methods set both fields and clear them afterwards.
/// </summary>
protected internal string storeItemName = "";
protected internal string storeItemValue = "";
private bool includeHeaders = false;
private bool fetchTextAndHeaders = false;
private bool sendIdCommand = false;
private string profile = "";
/// <summary>
/// Tag that OnDataArrived compares against to detect the server's completion of an IDLE after DONE.
/// </summary>
private string idleTag = "";
private string gmailSearchString = "";
private string gmailSearchId = "";
private string gmailSearchThreadId = "";
private string gmailSearchLabels = "";
private string gmailMessageId = "";
private string gmailThreadId = "";
private string gmailLabels = "";
/// <summary>
/// Keeps the owner as the event sink when it implements EventSink; otherwise no events are raised.
/// </summary>
public ImapSession(object owner, object context)
:
base(owner, context){
if (owner is EventSink){
eventSink = (EventSink) owner;
}
ResetFields();
}
public override void ResetSession(){
ResetFields();
}
/// <summary>
/// Restores per-session defaults. The profile, Gmail search and label fields, idleTag and charset
/// aliases are not touched here, so they carry over across ResetSession.
/// </summary>
void ResetFields(){
aclUser = "";
aclRights = "";
currentAction = 0;
fetchMode = 0;
this.rawCommand = "";
mailbox = "Inbox";
mailboxFlags = "";
messageEncoding = "";
this.messageCharset = "";
messageContentType = "";
messageCount = 0;
messageDate = "";
internalDate = "";
this.messageFlags = "";
this.messageFrom = "";
headerLimit = -1;
messageHeaders = new ItemList();
this.messageId = "";
messageInReplyTo = "";
messageNetId = "";
messageReplyTo = "";
messageSender = "";
messageSet = "";
messageGmailId = "";
messageGmailThreadId = "";
messageGmailLabels = "";
messageSize = 0;
messageSizeLong = 0;
messageSubject = "";
messageText = new ByteBuffer();
this.textCharset = "";
newMailboxName = "";
partId = "";
password = "";
recentCount = 0;
partHeaders = "";
this.searchCriteria = "";
this.sortCriteria = "";
capabilities = "";
lastFetchResponse = "";
this.fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
idleEnabled = false;
useUids = false;
this.peekMode = false;
this.userName = "";
searchResponse = null;
mailboxSelected = false;
keepRawText = false;
headersFolded = false;
suppressEvents = false;
rangeStart = 0;
rangeEnd = 0;
ignoreEmptyHeaderFields = false;
autoDecode = false;
autoDecodeText = false;
decodeHeaders = true;
alwaysReturnUids = false;
this.uidValidity = "";
skipFetchAfterSearch = false;
this.authorizationIdentity = "";
this.partEncoding = "";
this.partCharset = "";
commandTag = 0;
partLimit = -1;
messageInfoLimit = -1;
mailboxLimit = -1;
recipients = new ItemList();
messageParts = new ItemList();
messageInfos = new ItemList();
mailboxes = new ItemList();
utf7MailboxNames = true;
codec = new BerBuffer(null, new object());
this.appendDateTime = "";
useAttachmentNameParam = false;
storeItemName = "";
storeItemValue = "";
includeHeaders = false;
fetchTextAndHeaders = false;
sendIdCommand = false;
vt(ByteConstants.p);
codec.Kr(true);
// Any ArchiveException from vf is swallowed so a reset never fails part way; ExpectedResult is
// still set afterwards.
try{
vf(143);
}
catch (ArchiveException){
}
ExpectedResult = 143;
}
public override void SetOwner(object owner){
if (owner is EventSink){
eventSink = (EventSink) owner;
}
base.SetOwner(owner);
}
/// <summary>
/// ResultCode also selects the authentication mechanism in action 2, where 0 is LOGIN and 1 to 7
/// are SASL variants; code 6 additionally sets elp before the base class stores it.
/// </summary>
public override void SetResultCode(int code){
if (code == 6){
elp = true;
}
base.SetResultCode(code);
}
/// <summary>
/// Mode 0 clears the value given to J.F and mode 1 passes ISO-2022-JP; other modes only reach the
/// base class.
/// </summary>
public override void ApplyCharsetMode(int mode){
base.ApplyCharsetMode(mode);
if (mode == 0){
J.F(null);
}
else if (mode == 1){
J.F("ISO-2022-JP");
}
}
/// <summary>
/// String-keyed configuration. For most keys a bare key, with no value, returns the current setting
/// as text, and a key with a value assigns it, after which "" is returned. Some keys are read-only
/// (IsIDLING, GmailId) or trigger an action (PrivateSimpleSearch, the Gmail label keys). Unknown
/// keys go to the base class.
/// </summary>
protected internal override string GetSessionOption(ConfigEntry entry){
if (entry.KeyIs("AlwaysReturnUIDs")){
if (entry.IsBareKey()) {
return "" + alwaysReturnUids;
}
alwaysReturnUids = entry.GetBoolean();
}
else if (entry.KeyIs("PrivateSimpleSearch")){
if (entry.IsBareKey()) {
// Runs a search with the current criteria and returns only the ID list from the server's reply.
return SimpleSearch();
}
}
else if (entry.KeyIs("FetchOption")){
if (entry.IsBareKey()) {
return fetchOption;
}
fetchOption = entry.GetValue();
}
else if (entry.KeyIs("EnableIMAPIDLE")){
if (entry.IsBareKey()) {
return "" + idleEnabled;
}
idleEnabled = entry.GetBoolean();
}
else if (entry.KeyIs("MessagePartLimit")){
if (entry.IsBareKey()) {
return "" + partLimit;
}
partLimit = entry.GetInt();
}
else if (entry.KeyIs("MessageInfoLimit")){
if (entry.IsBareKey()) {
return "" + messageInfoLimit;
}
messageInfoLimit = entry.GetInt();
}
else if (entry.KeyIs("MailboxLimit")){
if (entry.IsBareKey()) {
return "" + mailboxLimit;
}
mailboxLimit = entry.GetInt();
}
else if (entry.KeyIs("HeaderLimit")){
if (entry.IsBareKey()) {
return "" + headerLimit;
}
headerLimit = entry.GetInt();
}
else if (entry.KeyIs("IgnoreEmptyHeaderFields")){
if (entry.IsBareKey()) {
return "" + ignoreEmptyHeaderFields;
}
ignoreEmptyHeaderFields = entry.GetBoolean();
}
else if (entry.KeyIs("AuthorizationIdentity")){
if (entry.IsBareKey()) {
return authorizationIdentity ?? "";
}
authorizationIdentity = entry.GetValue();
}
else if (entry.KeyIs("AutoDecodeText")){
if (entry.IsBareKey()) {
return "" + autoDecodeText;
}
autoDecodeText = entry.GetBoolean();
}
else if (entry.KeyIs("AutoDecodeHeaders")){
if (entry.IsBareKey()) {
return "" + GetDecodeHeaders();
}
SetDecodeHeaders(entry.GetBoolean());
}
else if (entry.KeyIs("FetchAfterSearch")){
if (entry.IsBareKey()) {
// The stored flag is the inverse, so reading returns the negation and writing stores the negation.
return "" + !skipFetchAfterSearch;
}
skipFetchAfterSearch = !entry.GetBoolean();
}
else if (entry.KeyIs("MessageSizeLong")){
if (entry.IsBareKey()) {
return "" + messageSizeLong;
}
messageSizeLong = entry.GetLong();
}
else if (entry.KeyIs("FetchMessageMIMEPartHeaders")){
if (entry.IsBareKey()) {
return "";
}
// The value is used as a part number: action 51 fetches that part's MIME header, and the header
// text is returned.
ExtractHeader(entry.GetRawValue());
return partHeaders;
}
else if (entry.KeyIs("UTF7MailboxNames")){
if (entry.IsBareKey()) {
return "" + utf7MailboxNames;
}
utf7MailboxNames = entry.GetBoolean();
}
else if (entry.KeyIs("AppendToMailboxDateTime")){
if (entry.IsBareKey()) {
return appendDateTime;
}
appendDateTime = entry.GetValue();
}
else if (entry.KeyIs("UseAttachmentNameParam")){
if (entry.IsBareKey()) {
return "" + useAttachmentNameParam;
}
useAttachmentNameParam = entry.GetBoolean();
}
else if (entry.KeyIs("AuthMechanism")){
if (entry.IsBareKey()) {
return "" + GetResultCode();
}
SetResultCode(entry.GetInt());
}
else if (entry.KeyIs("IncludeHeaders")){
if (entry.IsBareKey()) {
return "" + includeHeaders;
}
includeHeaders = entry.GetBoolean();
}
else if (entry.KeyIs("FetchTextAndHeaders")){
if (entry.IsBareKey()) {
return "" + fetchTextAndHeaders;
}
fetchTextAndHeaders = entry.GetBoolean();
}
else if (entry.KeyIs("SendIDCommand")){
if (entry.IsBareKey()) {
return "" + sendIdCommand;
}
sendIdCommand = entry.GetBoolean();
}
else if (entry.KeyIs("CharsetAlias")){
if (entry.IsBareKey()) {
return GetCharsetAliases();
}
SetCharsetAliases(entry.GetValue());
}
else if (entry.KeyIs("FetchMessageInfoResp")){
if (entry.IsBareKey()) {
return GetLastFetchResponse();
}
// Parses a caller-supplied FETCH line as if the server had sent it, with message-info and part
// events suppressed.
ParseFetchInfoResponse(entry.GetValue());
}
else if (entry.KeyIs("MessageHeadersStringFolded")){
if (entry.IsBareKey()) {
return headersFolded ?"True" : "False";
}
headersFolded = entry.GetBoolean();
}
else if ((entry.KeyIs("IsIDLING")) && entry.IsBareKey()){
// Reports True only while connected and in one of the two IDLE states.
return (Sb() && (currentAction == 52 || currentAction == 53)) ? "True" : "False";
}
else if (entry.KeyIs("Profile")){
if (entry.IsBareKey()) {
return profile;
}
SetProfile(entry.GetRawValue());
}
else if (entry.KeyIs("GmailMessageLabels")){
if (entry.IsBareKey()) {
return gmailLabels;
}
gmailLabels = entry.GetRawValue();
}
else if (entry.KeyIs("GmailMessageId")){
if (entry.IsBareKey()) {
return gmailMessageId;
}
gmailMessageId = entry.GetRawValue();
}
else if (entry.KeyIs("GmailMessageThreadId")){
if (entry.IsBareKey()) {
return gmailThreadId;
}
gmailThreadId = entry.GetRawValue();
}
else if (entry.KeyIs("GmailSearchCriteriaString")){
if (entry.IsBareKey()) {
return gmailSearchString;
}
gmailSearchString = entry.GetRawValue();
}
else if (entry.KeyIs("GmailSearchCriteriaId")){
if (entry.IsBareKey()) {
return gmailSearchId;
}
gmailSearchId = entry.GetRawValue();
}
else if (entry.KeyIs("GmailSearchCriteriaThreadId")){
if (entry.IsBareKey()) {
return gmailSearchThreadId;
}
gmailSearchThreadId = entry.GetRawValue();
}
else if (entry.KeyIs("GmailSearchCriteriaLabels")){
if (entry.IsBareKey()) {
return gmailSearchLabels;
}
gmailSearchLabels = entry.GetRawValue();
}
else if (entry.KeyIs("GmailResetMessageLabels") && entry.IsBareKey()){
ResetGmailLabels();
}
else if (entry.KeyIs("GmailAddMessageLabels") && !entry.IsBareKey()){
AddGmailLabels(entry.GetRawValue());
}
else if (entry.KeyIs("GmailUnsetMessageLabels") && entry.IsBareKey()){
RemoveGmailLabels();
}
else if (entry.KeyIs("GmailId") && entry.IsBareKey()){
// The entry's parsed index selects a record from messageInfos; the GmailLabels and GmailThreadId
// keys read other fields of the same record.
return ((DirectoryRecord) messageInfos[entry.ParseIndex()]).GetLabel();
}
else if (entry.KeyIs("GmailLabels") && entry.IsBareKey()){
return ((DirectoryRecord) messageInfos[entry.ParseIndex()]).GetDescription();
}
else if (entry.KeyIs("GmailThreadId") && entry.IsBareKey()){
return ((DirectoryRecord) messageInfos[entry.ParseIndex()]).GetTitle();
}
else {
return base.GetSessionOption(entry);
}
return "";
}
/// <summary>
/// Connects and authenticates through action 2, then optionally identifies the client. A Gmail
/// profile requires the X-GM-EXT-1 capability; without it the session logs out and throws 635.
/// </summary>
public override void NegotiateExtensions(){
QueueAction(2);
// HasCapability may itself run a CAPABILITY command when none has been cached yet.
if (sendIdCommand && HasCapability("ID")){
string command = "ID (\"name\" \"IPWorksIMAP\")";
SendRawCommand(command);
}
if (profile.Contains("gmail") && !HasCapability("X-GM-EXT-1")){
RequestLogout();
throw new ArchiveException(635, "Gmail extensions are not supported: Connection aborted.");
}
}
/// <summary>
/// Sets skipFetchAfterSearch so action 9 records bare IDs without fetching, then returns everything
/// after the second space of the raw reply; for example "* SEARCH 3 7 9" gives "3 7 9". A reply
/// with fewer than two spaces gives "". The finally resets the flag to false, not to any earlier
/// value.
/// </summary>
string SimpleSearch(){
skipFetchAfterSearch = true;
try{
SetLocalFilePath(searchCriteria);
int num = searchResponse.IndexOf(" ",System.StringComparison.Ordinal);
if (num == -1) {
return "";
}
num = searchResponse.IndexOf(" ",num + 1,System.StringComparison.Ordinal);
if (num == -1) {
return "";
}
return searchResponse.Substring(num + 1);
}
finally{
skipFetchAfterSearch = false;
}
}
public override void RequestLogout(){
QueueAction(3);
}
public void ReceiveLocked(){
QueueAction(23);
}
/// <summary>
/// Stores the criteria, with null becoming "", and runs the search action at once.
/// </summary>
public void SetLocalFilePath(string criteria){
this.searchCriteria = ((criteria) != null ? (criteria) : "");
QueueAction(9);
}
/// <summary>
/// Replaces messageFlags and then adds them with STORE +FLAGS (action 24).
/// </summary>
public void AddMessageFlags(string flags){
messageFlags = flags;
QueueAction(24);
}
public void RemoveMessageFlags(){
QueueAction(25);
}
public void ExtractHeader(string part){
ExecuteAction(51, part);
}
/// <summary>
/// A raw "IDLE" goes through action 52 only when IDLE is enabled; any other command is sent as-is
/// by action 28.
/// </summary>
public void SendRawCommand(string command){
this.rawCommand = ((command) != null ? (command) : "");
if (idleEnabled && StringHelper.sj(command, "IDLE")){
QueueAction(52);
}else {
QueueAction(28);
}
}
public void SetMailboxName(string name){
mailbox = ((name) != null ? (name) : "");
}
public int GetMessageInfoCount(){
int num;
{
num = messageInfos.Count;
}
return num;
}
public int GetPartCount(){
int num;
{
num = messageParts.Count;
}
return num;
}
public int GetMailboxCount(){
int num;
{
num = mailboxes.Count;
}
return num;
}
public string GetHostName(){
return Su();
}
public void SetSearchCharset(string charset){
fD(charset);
}
public string TryFillBuffer(){
return messageFlags;
}
public string GetMessageSet(){
return messageSet;
}
/// <summary>
/// A message set different from the current one clears the cached message and part transfer
/// encodings, so body decoding will not reuse encodings learned for other messages.
/// </summary>
public void SetMessageSet(string value){
if (!(value != null && value.Equals(messageSet))){
messageEncoding = partEncoding = "";
}
messageSet = ((value) != null ? (value) : "");
}
/// <summary>
/// Decodes the collected body bytes with textCharset, mapped through the charset aliases, when it
/// is set. If decoding throws, the error is reported through OnMessage and the bytes are decoded
/// again with a null charset.
/// </summary>
public string ReadMessageBody(){
try{
if(textCharset.Length > 0){
return StringHelper.sT(messageText.ToArray(), ResolveCharset(textCharset));
}
else {
return J.B(messageText.ToArray());
}
}
catch (System.Exception exception1){
ArchiveException error = new ArchiveException(exception1);
OnMessage(error.U(), error.A());
return StringHelper.sT(messageText.ToArray(), null);
}
}
public void SetMessageBuffer(string text){
string str = ((text) != null ? (text) : "");
// Clearing textCharset makes ReadMessageBody use its default decoding for text set here.
messageText.AssignBytes(J.v(str));
textCharset = "";
}
public void SetAutoDecode(bool value){
autoDecode = value;
autoDecodeText = value;
}
public void SetDecodeHeaders(bool value){
decodeHeaders = value;
}
public bool GetDecodeHeaders(){
bool res;
{
res = decodeHeaders;
}
return res;
}
public void SetKeepRawText(bool value){
keepRawText = value;
}
public void SetPassword(string value){
password = ((value) != null ? (value) : "");
}
public string GetSortCriteria(){
return sortCriteria;
}
/// <summary>
/// Repeatedly strips one leading "(" and a matching trailing ")". For example "((DATE))" becomes
/// "(DATE)" and then "DATE", and "(DATE" becomes "DATE". SortMessages adds the parentheses back
/// when it builds the command.
/// </summary>
public void SetSortCriteria(string criteria){
if(criteria == null){
criteria = "";
}
while (criteria.StartsWith("(",System.StringComparison.Ordinal)){
int end = criteria.Length;
if (criteria[end - 1] == ')'){
end--;
}
criteria = criteria.Substring(1, end - 1);
}
this.sortCriteria = criteria;
}
public void SetUserName(string value){
userName = ((value) != null ? (value) : "");
}
protected internal override int GetEncryptionMode(){
int num = 0;
return num;
}
/// <summary>
/// For body and part fetches (actions 21 and 22), a reply line ending in "{n}" announces n literal
/// bytes. These are read here in chunks and appended, after a CRLF, to the line. Reading then
/// continues with the next line until one does not end in "}", and ResponseText becomes the joined
/// text. Other actions read one line through the base class.
/// </summary>
internal override void ReceiveAll(){
try{
Diagnostics2.bRG(true);
if (currentAction == 21 || currentAction == 22){
{
TextBuilder2 ukn = new TextBuilder2();
while(true){
base.ReceiveAll();
ukn.byu(base.ResponseText);
if (base.ResponseText.EndsWith("}",System.StringComparison.Ordinal)){
// Takes the digits between the last "{" and the closing "}"; for "* 1 FETCH (BODY[TEXT] {512}"
// this gives 512.
int num = base.ResponseText.LastIndexOf("{",System.StringComparison.Ordinal) + 1;
int i2 = int.Parse(base.ResponseText.Substring(num, (base.ResponseText.Length - 1) - (num)));
ukn.byu("\r\n");
ChunkBuffers[1].V = i2;
if(i2 > 0){
if(currentAction != 19){
OnCode(1);
}
vt(ByteConstants.DefaultKey);
lock (((ByteConstants)this).P){
int num2 = 0;
while((num2) < (i2)) {
// Each pass reads at most the remaining count or tj() bytes, whichever is smaller, and consumes no
// more than that from eof, so bytes after the literal stay buffered.
int num3 = Math.Min(i2 - num2, tj());
Diagnostics2.bRy(num3);
fV(true);
fy();
if (eof.Length() > 0){
int i3 = Math.Min(num3,eof.Length());
num2 = (num2) + (i3);
string text = StringHelper.rG(eof.Slice(0, i3));
eof.RemoveRange(0,i3);
if(currentAction != 19){
OnPartProgress(1, num2, text);
}
ukn.byu(text);
}
}
fV(false);
}
if(currentAction != 19){
OnEnd(1);
}
Diagnostics2.bRy(0);
vt(ByteConstants.p);
}
}
else {
break;
}
}
base.ResponseText = ukn.d();
}
}
else {
base.ReceiveAll();
}
}
finally{
Diagnostics2.bRG(false);
}
}
/// <summary>
/// Any parse failure, such as null, empty, non-numeric or overflowing input, yields 0 instead of an
/// exception.
/// </summary>
internal static int ParseIntOrZero(string value){
try{
return int.Parse(value);
}
catch (Exception){
return 0;
}
}
internal static long ParseLongOrZero(string value){
try{
return long.Parse(value);
}
catch (Exception){
return 0;
}
}
/// <summary>
/// Walks a parameter list as name/value pairs and returns the header-decoded value of the first
/// name that matches. For ("CHARSET" "utf-8") and CHARSET it returns utf-8. It returns "" when no
/// name matches, and a trailing name without a value is ignored.
/// </summary>
string FindParameter(byte[] data, string name){
TokenReader cnG = new TokenReader(data, true);
while(cnG.HasMore()){
string str = DecodeBytes(cnG.ReadValue());
if (cnG.HasMore()){
string text = DecodeBytes(cnG.ReadValue());
if (StringHelper.sj(str, name)){
return DecodeHeaderValue(text);
}
}
}
return "";
}
/// <summary>
/// Skips leading nested body parts, which are tokens that start with "(", and returns the first
/// other token unquoted; in a multipart BODYSTRUCTURE this is the subtype, such as MIXED.
/// </summary>
string GetMultipartSubtype(byte[] data){
byte[] array = null;
ByteBuffer uoa = new ByteBuffer();
TokenReader cnG = new TokenReader(data, true);
while(cnG.HasMore() && (array == null || array[0] == '(')){
array = cnG.ReadToken(false);
}
if(array != null){
TokenReader.ReadQuotedInto(array, 0, uoa);
}
return uoa.GetString();
}
/// <summary>
/// Every response parser converts token bytes to text through this method, so a change here affects
/// all reply decoding.
/// </summary>
string DecodeBytes(byte[] data){
string res;
if(J.o().Length > 0){
res = J.E(data, 0, data.Length);
}
else {
res = StringHelper.rG(data);
}
return res;
}
/// <summary>
/// Handles the untagged lines sent after SELECT, EXAMINE, NOOP and IDLE. For "* FLAGS (...)" it
/// keeps the flag list, for "* 12 EXISTS" and "* 2 RECENT" it keeps the counts, and for "* OK
/// [UIDVALIDITY 42]" it finds the key without regard to case and keeps the trimmed text up to "]",
/// here 42.
/// </summary>
void ParseMailboxStatus(){
TokenReader cnG = new TokenReader(StringHelper.wr(ResponseText));
cnG.ReadValue();
string text = DecodeBytes(cnG.ReadValue());
string text2 = DecodeBytes(cnG.ReadValue());
if (StringHelper.sj(text, "FLAGS")){
mailboxFlags = text2;
}else if (StringHelper.sj(text2, "EXISTS")){
messageCount = ParseIntOrZero(text);
}else if (StringHelper.sj(text2, "RECENT")){
recentCount = ParseIntOrZero(text);
}else if (StringHelper.sj(text, "OK")){
int num = ResponseText.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("uidvalidity",System.StringComparison.Ordinal);
if (num != -1) {
num += "uidvalidity".Length;
int num2 = ResponseText.IndexOf("]",num,System.StringComparison.Ordinal);
if (num2 != -1) {
uidValidity = ResponseText.Substring(num, num2 - num).Trim();
}
}
}
}
/// <summary>
/// Skips EXISTS, RECENT and EXPUNGE updates. For '* LIST (\HasNoChildren) "/" Sent' it reads the
/// flags, delimiter and name, decodes the name, and stores them.
/// </summary>
void ParseListResponse(){
bool flag = IsUntaggedUpdate();
if (flag) {
return;
}
TokenReader cnG = new TokenReader(StringHelper.wr(ResponseText));
cnG.ReadValue();
cnG.ReadValue();
string text = DecodeBytes(cnG.ReadValue());
string text2 = DecodeBytes(cnG.ReadValue());
string text3 = DecodeMailboxName(DecodeBytes(cnG.ReadValue()));
AddMailboxEntry(text3, text2, text);
}
/// <summary>
/// Parses "a=b,c=d" into [a, b, c, d]. A blank value, or one without any "=", clears the aliases.
/// An item without "=" but with a name maps that name to "".
/// </summary>
void SetCharsetAliases(string value){
bool flag = StringHelper.yC(value) || !value.Contains("=");
if (flag) {
charsetAliases = null;
return;
}
string[] array = StringHelper.U(value, ",", true, false);
charsetAliases = new string[array.Length * 2];
for(int i = 0; i < array.Length; i++){
string[] array2 = StringHelper.U(array[i], "=", true, false);
if (array2.Length == 2 || (array2.Length == 1 && !StringHelper.yC(array2[0]))){
charsetAliases[i * 2] = array2[0];
charsetAliases[i * 2 + 1] = array2.Length > 1 ? array2[1] : "";
}
}
}
/// <summary>
/// Rebuilds the "a=b,c=d" form from the pair array, separated by commas; an empty or too-short
/// array gives "".
/// </summary>
string GetCharsetAliases(){
if (charsetAliases == null || charsetAliases.Length < 2){
return "";
}
string text = "";
for(int i = 0; i < charsetAliases.Length - 1; i += 2){
if (text.Length > 0){
text += ",";
}
if (!StringHelper.yC(charsetAliases[i])){
text += charsetAliases[i];
text += "=";
text += charsetAliases[i + 1];
}
}
return text;
}
void ParseFetchInfoResponse(string response){
suppressEvents = true;
try{
ParseFetchLine(response);
}
finally{
suppressEvents = false;
}
}
string GetLastFetchResponse(){
return lastFetchResponse;
}
/// <summary>
/// Returns the replacement for the first alias that equals the name exactly, including case;
/// otherwise it returns the name unchanged, null included.
/// </summary>
string ResolveCharset(string charset){
if (charsetAliases == null || charsetAliases.Length < 2 || charset == null){
return charset;
}
for(int i = 0; i < charsetAliases.Length - 1; i += 2){
if (charset.Equals(charsetAliases[i])){
return charsetAliases[i + 1];
}
}
return charset;
}
/// <summary>
/// An IMAP address structure is (name route mailbox host). The name is header-decoded, the route is
/// skipped, and the address is built as mailbox@host.
/// </summary>
RecipientAddress ParseAddress(byte[] data){
TokenReader cnG = new TokenReader(data, true);
string text = DecodeBytes(cnG.ReadValue());
string displayName = DecodeHeaderValue(text);
cnG.ReadValue();
string address = DecodeBytes(cnG.ReadValue()) + "@" + DecodeBytes(cnG.ReadValue());
RecipientAddress recipient = new RecipientAddress(displayName, address, "", 0);
return recipient;
}
/// <summary>
/// NIL or an empty "()" gives "". Otherwise every address structure in the list is rendered and
/// joined with ", ".
/// </summary>
string ParseAddressListText(byte[] data){
data = NilToEmpty(data);
if (data.Length == 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')')){
return "";
}
TokenReader cnG = new TokenReader(data, true);
byte[] item = cnG.ReadToken(false);
TextBuilder2 ukn = new TextBuilder2(ParseAddress(item).ToDisplayString());
while(cnG.HasMore() && (item = cnG.ReadToken(false)).Length > 0){
ukn.byu(", ").byu(ParseAddress(item).ToDisplayString());
}
return ukn.d();
}
ItemList ParseAddressList(byte[] data){
ItemList cpU = new ItemList();
data = NilToEmpty(data);
if (data.Length == 0 || (data.Length == 2 && data[0] == '(' && data[1] == ')')){
return cpU;
}
TokenReader cnG = new TokenReader(data, true);
byte[] item = cnG.ReadToken(false);
cpU.Add(ParseAddress(item));
while(cnG.HasMore() && (item = cnG.ReadToken(false)).Length > 0){
cpU.Add(ParseAddress(item));
}
return cpU;
}
/// <summary>
/// Reads envelope fields in protocol order: date, subject, from, sender, reply-to, to, cc, bcc,
/// in-reply-to, message-id. To, Cc and Bcc addresses are added to recipients with priority 0, 1 and
/// 2 respectively.
/// </summary>
void ParseEnvelope(byte[] data){
TokenReader cnG = new TokenReader(data, true);
messageDate = NilToEmptyString(DecodeBytes(cnG.ReadValue()));
messageSubject = DecodeHeaderValue(DecodeBytes(cnG.ReadValue()));
messageFrom = ParseAddressListText(cnG.ReadToken(false));
messageSender = ParseAddressListText(cnG.ReadToken(false));
messageReplyTo = ParseAddressListText(cnG.ReadToken(false));
ItemList cpU = ParseAddressList(cnG.ReadToken(false));
for(int i = 0; i < cpU.Count; i++){
RecipientAddress recipient = (RecipientAddress) cpU[i];
recipient.SetPriority(0);
recipients.Add(recipient);
}
ItemList cpU2 = ParseAddressList(cnG.ReadToken(false));
for(int i = 0; i < cpU2.Count; i++){
RecipientAddress recipient = (RecipientAddress) cpU2[i];
recipient.SetPriority(1);
recipients.Add(recipient);
}
ItemList cpU3 = ParseAddressList(cnG.ReadToken(false));
for(int i = 0; i < cpU3.Count; i++){
RecipientAddress recipient = (RecipientAddress) cpU3[i];
recipient.SetPriority(2);
recipients.Add(recipient);
}
messageInReplyTo = NilToEmptyString(DecodeBytes(cnG.ReadValue()));
messageNetId = NilToEmptyString(DecodeBytes(cnG.ReadValue()));
}
bool IsUntaggedUpdate(){
bool res = HandleUntaggedUpdate("");
return res;
}
/// <summary>
/// Returns true after updating counts for "* n EXISTS" and "* n RECENT", and true for "* n
/// EXPUNGE". Otherwise it returns true only when expected contains the third token; for example
/// expected "FETCH" matches "* 5 FETCH (...)". An empty expected always gives false for other
/// lines.
/// </summary>
bool HandleUntaggedUpdate(string expected){
TokenReader cnG = new TokenReader(StringHelper.wr(ResponseText));
cnG.ReadValue();
string text = DecodeBytes(cnG.ReadValue());
string text2 = DecodeBytes(cnG.ReadValue());
if (StringHelper.sj(text2, "EXISTS")){
messageCount = ParseIntOrZero(text);
return true;
}
if (StringHelper.sj(text2, "RECENT")){
recentCount = ParseIntOrZero(text);
return true;
}
if (StringHelper.sj(text2, "EXPUNGE")){
return true;
}
return(!StringHelper.yC(expected) && expected.IndexOf(text2,System.StringComparison.Ordinal) >= 0);
}
/// <summary>
/// A leading "(" token marks a multipart body: each nested part is numbered 1, 2, and so on, and
/// parsed recursively. A single-part body sets the message content type, charset, encoding and
/// size, with the size replacing any RFC822.SIZE value. Only in fetch mode 56 is that single body
/// added as part "1".
/// </summary>
void ParseBodyStructure(byte[] data){
TokenReader cnG = new TokenReader(data, true);
messageParts.Clear();
byte[] token = cnG.ReadToken(false);
if (token.Length > 0 && token[0] == '('){
string text = GetMultipartSubtype(data);
messageContentType = "multipart/" + text;
int num = 1;
while(token.Length > 0 && token[0] == '('){
ParseBodyPart(token, num++ + "", text);
token = cnG.ReadToken(false);
}
}
else {
messageContentType = DecodeBytes(token) + "/" + DecodeBytes(cnG.ReadValue());
byte[] parameters = cnG.ReadValue();
messageCharset = FindParameter(parameters, "CHARSET");
string text2 = NilToEmptyString(DecodeBytes(cnG.ReadValue()));
cnG.ReadValue();
messageEncoding = DecodeBytes(cnG.ReadValue());
token = cnG.ReadValue();
messageSize = (messageSizeLong = ParseLongOrZero(DecodeBytes(token)));
// The filename comes from a Content-Disposition header starting with "attachment". messageHeaders
// must already hold this message's headers, and the mode-56 request lists RFC822.HEADER first.
if (fetchMode == 56){
string text3 = "";
string text4 = "";
for(int i = 0; i < messageHeaders.Count; i++){
FtpCommand header = (FtpCommand) messageHeaders[i];
if (header.IsEnabled().Equals("Content-Disposition")){
text4 = header.GetText();
if (text4.StartsWith("attachment",System.StringComparison.Ordinal)){
ItemList cpU = MlstFact.ParseFacts(text4);
for(int j = 0; j < cpU.Count; j++){
MlstFact fact = (MlstFact) cpU[j];
if (fact.KeyMatches("filename")){
text3 = fact.GetValue();
}
}
}
break;
}
}
string value = DecodeBytes(RemoveLiterals(parameters));
AddMessagePart("1", messageSize, messageContentType, text3, messageEncoding, value, "", text2, text4);
}
}
}
/// <summary>
/// Removes each "{n}" marker and the CRLF after it, leaving the literal's bytes inline; for example
/// "a" {3}CRLFxyz becomes "a" xyz. Input without both "{" and "}" is returned unchanged. A brace
/// pair that is not a positive count followed by CRLF is copied as-is.
/// </summary>
byte[] RemoveLiterals(byte[] data){
int startIndex = 0;
byte[] array = new byte[]{ 123};
byte[] array2 = new byte[]{ 125};
if (data.Length == 0 || ByteBuffer.IndexOf(data, array, 0) < 0 || ByteBuffer.IndexOf(data, array2, 0) < 0){
return data;
}
ByteBuffer uoa = new ByteBuffer();
while(startIndex < data.Length){
int num = ByteBuffer.IndexOf(data, array, startIndex);
if (num < startIndex){
uoa.AppendRange(data, startIndex, data.Length);
break;
}
uoa.AppendRange(data, startIndex, num);
int num2 = ByteBuffer.IndexOf(data, array2, num);
if (num2 > num){
startIndex = num2 + 1;
string length = StringHelper.yi(data, num + 1, (num2 - num) - (1));
int num3 = ParseIntOrZero(length);
if (num3 > 0 && data[startIndex] == '\r' && data[startIndex + 1] == '\n'){
uoa.AppendRange(data, startIndex + 2, (startIndex + num3));
startIndex = startIndex + (num3);
}
else {
uoa.AppendRange(data, num, startIndex);
continue;
}
}
else {
uoa.AppendRange(data, num, num + 1);
startIndex = num + 1;
}
}
return uoa.ToArray();
}
/// <summary>
/// Recursive part parser. Nested parts get dotted numbers, so the second child of part 1 is "1.2".
/// The fields read are type, subtype, parameters, id, description (skipped), encoding and size,
/// followed by type-specific and extension fields.
/// </summary>
void ParseBodyPart(byte[] data, string partNumber, string parentSubtype){
TokenReader cnG = new TokenReader(data, true);
byte[] token = cnG.ReadToken(false);
if (token.Length > 0 && token[0] == '('){
string text = GetMultipartSubtype(data);
int num = 1;
while(token.Length > 0 && token[0] == '('){
string text2 = ((partNumber.Length != 0) ? (partNumber + ".") : partNumber);
ParseBodyPart(token, text2 + num++, text);
token = cnG.ReadToken(false);
}
return;
}
string text3 = DecodeBytes(token).ToLower(System.Globalization.CultureInfo.InvariantCulture) + '/' + DecodeBytes(cnG.ReadValue()).ToLower(System.Globalization.CultureInfo.InvariantCulture);
byte[] array = RemoveLiterals(cnG.ReadValue());
string text4 = DecodeBytes(array);
string text5 = NilToEmptyString(DecodeBytes(cnG.ReadValue()));
cnG.ReadValue();
string text6 = DecodeBytes(cnG.ReadValue());
long num2 = ParseLongOrZero(DecodeBytes(cnG.ReadValue()));
byte[] disposition = ByteConstants.DefaultKey;
// For message/rfc822 the fields after the size are the envelope, the inner body structure and a
// line count, then optional MD5 and disposition. The part itself is added before the inner body is
// parsed.
if (StringHelper.sj(text3, "message/rfc822")){
cnG.ReadValue();
byte[] innerBody = cnG.ReadToken(false);
cnG.ReadValue();
if (cnG.HasMore()){
cnG.ReadValue();
}
if (cnG.HasMore()){
disposition = NilToEmpty(cnG.ReadValue());
}
disposition = RemoveLiterals(disposition);
AddMessagePart(partNumber, num2, text3, "", text6, text4, parentSubtype, text5, DecodeBytes(disposition));
if (innerBody.Length == 0){
return;
}
string innerPartNumber;
// An inner single-part body is numbered partNumber.1. An inner multipart keeps partNumber, so its
// children become partNumber.1, partNumber.2, and so on.
if (innerBody.Length > 1 && innerBody[1] != '('){
innerPartNumber = partNumber + ".1";
}
else {
innerPartNumber = partNumber;
}
ParseBodyPart(innerBody, innerPartNumber, "");
}
else {
byte[] array2 = ByteConstants.DefaultKey;
// Drops the first and last byte, the parentheses, of the parameter list before searching it for
// NAME.
if (array.Length - 2 >= 0){
array2 = new byte[array.Length - 2];
IoUtil.CopyRange(array, 1, array2, 0, array.Length - 2);
}
if (text3.StartsWith("text/",System.StringComparison.Ordinal)){
cnG.ReadValue();
}
if (cnG.HasMore()){
cnG.ReadValue();
}
if (cnG.HasMore()){
disposition = NilToEmpty(cnG.ReadValue());
}
string str = FindParameter(array2, "NAME");
// The disposition's FILENAME, then FILENAME* in extended form, replaces NAME unless
// useAttachmentNameParam is set and NAME is not empty. If neither is found, NAME is kept.
if (!useAttachmentNameParam || ((str.Length == 0 && disposition.Length > 0))){
string text8 = "";
bool flag = false;
while(true){
TokenReader cnG2 = new TokenReader(disposition, true);
while(cnG2.HasMore() && text8.Length == 0){
text8 = FindParameter(cnG2.ReadValue(), "FILENAME" + (flag ? "*" : ""));
}
if (text8.Length > 0){
if (flag && decodeHeaders){
text8 = DecodeExtendedValue(text8);
}
break;
}
if (flag){
break;
}
flag = true;
}
if (text8.Length > 0){
str = text8;
}
}
disposition = RemoveLiterals(disposition);
AddMessagePart(partNumber, num2, text3, str, text6, text4, parentSubtype, text5, DecodeBytes(disposition));
}
}
/// <summary>
/// Decodes an extended parameter value of the form charset'language'percent-text. For
/// "utf-8''a%20b" the charset is utf-8 and the text "a%20b" becomes "a b". Without two distinct
/// quotes, the whole value is percent-decoded using a null charset.
/// </summary>
string DecodeExtendedValue(string value){
string res;
if(StringHelper.yC(value)){
res = value;
}
else {
int num = value.IndexOf("'",System.StringComparison.Ordinal);
int num2 = value.LastIndexOf("'",System.StringComparison.Ordinal);
string text = "";
if (num != num2 && num != -1 && num2 != -1){
text = value.Substring(0, num);
value = value.Substring(num2 + 1);
}
if (StringHelper.yC(value)){
res = value;
}
else {
byte[] array = StringHelper.sk(value, J.o());
ByteBuffer buffer = new ByteBuffer();
for(int i = 0; i < array.Length; i++){
byte b = array[i];
if (b == '%' && ((i + 2) < array.Length)){
buffer.AppendByte((byte) (StringHelper.wq(J.E(array, i + 1, 2)) & 255));
i += 2;
}
else {
buffer.AppendByte(b);
}
}
res = StringHelper.sT(buffer.ToArray(), text);
}
}
return res;
}
void ParseFetchResponse(){
ParseFetchLine(ResponseText);
}
/// <summary>
/// Skips EXISTS, RECENT and EXPUNGE lines and keeps the raw line. It reads the sequence number and
/// then the parenthesized item list. When fetchOption requests BODY, a line that lacks BODY is
/// ignored, and action 50 reads part MIME headers instead of message items.
/// </summary>
void ParseFetchLine(string line){
bool flag = IsUntaggedUpdate();
if (flag) {
return;
}
lastFetchResponse = line;
TokenReader cnG = new TokenReader(StringHelper.wr(line), false);
cnG.ReadValue();
string text = DecodeBytes(cnG.ReadValue());
cnG.ReadValue();
TokenReader cnG2 = new TokenReader(cnG.ReadToken(false), true);
if (currentAction == 50){
ParsePartMimeHeaders(cnG2);
}
else if (!fetchOption.Contains("BODY") || line.Contains("BODY")){
ParseFetchItems(text, cnG2);
}
}
/// <summary>
/// Only when autoDecode is on and the item is BODY[partId.MIME] are the part's transfer encoding
/// and charset kept; WriteBodyLine and ParseBodyResponse use them for action 22.
/// </summary>
void ParsePartMimeHeaders(TokenReader reader){
string text;
while((text = DecodeBytes(reader.ReadValue())).Length > 0){
string value = DecodeBytes(reader.ReadToken(false));
if (autoDecode && StringHelper.sj(text, ("BODY[" + partId + ".MIME]"))){
HeaderBlock block = new HeaderBlock(value);
for(int i = 0; i < block.GetFieldCount(); i++){
string text2 = block.GetFieldName(i);
if (StringHelper.sj(text2, "Content-Transfer-Encoding")){
partEncoding = block.GetFieldValue(i);
}
else if (StringHelper.sj(text2, "Content-Type")){
ItemList cpU = MlstFact.ParseFacts(block.GetFieldValue(i));
for(int j = 0; j < cpU.Count; j++){
MlstFact fact = (MlstFact) cpU[j];
if (fact.KeyMatches("charset")){
partCharset = fact.GetValue();
}
}
}
}
}
}
}
/// <summary>
/// Keeps the first BODY item's header text, trimmed, in partHeaders and parses it into
/// messageHeaders, replacing earlier headers.
/// </summary>
void ParseMimeHeaderResponse(){
messageHeaders.Clear();
TokenReader cnG = new TokenReader(StringHelper.wr(ResponseText));
cnG.ReadValue();
string text = DecodeBytes(cnG.ReadValue());
cnG.ReadValue();
TokenReader cnG2 = new TokenReader(cnG.ReadToken(false), true);
string text2;
while((text2 = DecodeBytes(cnG2.ReadValue())).Length > 0){
if (text2.StartsWith("BODY",System.StringComparison.Ordinal)){
string value = DecodeBytes(cnG2.ReadToken(false));
partHeaders = value.Trim();
ParseHeaders(partHeaders);
break;
}
}
}
void ClearMessageInfo(){
messageId = "";
messageSubject = "";
messageContentType = "";
messageCharset = "";
messageEncoding = "";
messageInReplyTo = "";
messageNetId = "";
messageFlags = "";
messageFrom = "";
messageSender = "";
messageReplyTo = "";
messageDate = "";
internalDate = "";
messageText = new ByteBuffer();
textCharset = "";
messageGmailId = "";
messageGmailThreadId = "";
messageGmailLabels = "";
messageHeaders.Clear();
messageSize = 0;
recipients = new ItemList();
messageParts.Clear();
}
/// <summary>
/// Clears the previous message's fields before each FETCH line. The ID starts as the sequence
/// number and is replaced by UID when that item is present. The record is added unless this is the
/// mode-56 second pass, which only refreshes headers and parts.
/// </summary>
void ParseFetchItems(string sequenceNumber, TokenReader reader){
ClearMessageInfo();
messageId = sequenceNumber;
string name;
while((name = DecodeBytes(reader.ReadValue())).Length > 0){
byte[] item = reader.ReadToken(false);
string text = DecodeBytes(item);
if (StringHelper.sj(name, "UID")){
messageId = text;
}
else if (StringHelper.sj(name, "FLAGS")){
messageFlags = NilToEmptyString(text);
}
else if (StringHelper.sj(name, "INTERNALDATE")){
internalDate = NilToEmptyString(text);
}
else if (StringHelper.sj(name, "RFC822.SIZE")){
messageSize = (messageSizeLong = ParseLongOrZero(text));
}
else if (StringHelper.sj(name, "ENVELOPE")){
ParseEnvelope(item);
}
else if (StringHelper.sj(name, "BODY") || StringHelper.sj(name, "BODYSTRUCTURE")){
ParseBodyStructure(item);
}
else if (StringHelper.sj(name, "X-GM-THRID")){
messageGmailThreadId = NilToEmptyString(text);
}
else if (StringHelper.sj(name, "X-GM-MSGID")){
messageGmailId = NilToEmptyString(text);
}
else if (StringHelper.sj(name, "X-GM-LABELS")){
messageGmailLabels = DecodeMailboxName(NilToEmptyString(text));
}
else if (StringHelper.sj(name, "RFC822.HEADER")){
ParseHeaders(NilToEmptyString(text));
}
}
if(fetchMode != 56){
AddMessageInfo(messageId, messageSubject, messageDate, messageFrom, messageFlags, messageSize, messageGmailId, messageGmailThreadId, messageGmailLabels);
}
}
/// <summary>
/// Reads "* n FETCH (...)" item names in upper case. A UID item sets messageId, and a BODY... or
/// RFC822... item is parsed as header text.
/// </summary>
void ParseHeaderResponse(){
bool flag = IsUntaggedUpdate();
if (flag) {
return;
}
messageHeaders.Clear();
TokenReader cnG = new TokenReader(StringHelper.wr(ResponseText),false);
cnG.ReadValue();
cnG.ReadValue();
cnG.ReadValue();
cnG = new TokenReader(cnG.ReadToken(false), true);
while(true){
string text = DecodeBytes(cnG.ReadValue()).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
if (text.Length <= 0){
break;
}
string text2 = DecodeBytes(cnG.ReadToken(false));
if (text.Equals("UID")){
messageId = text2;
}
else if (text.StartsWith("BODY",System.StringComparison.Ordinal) || text.StartsWith("RFC822",System.StringComparison.Ordinal)){
ParseHeaders(text2.Trim());
}
}
}
/// <summary>
/// Splits the header block on CRLF. A line starting with whitespace, or one with no colon, gets an
/// empty name and is appended to an existing header by AddHeader. With ignoreEmptyHeaderFields, a
/// line starting with ":" takes the rest as the name and an empty value. When includeHeaders is set
/// and output is open, each line is also streamed with progress events, ending with a blank line.
/// </summary>
void ParseHeaders(string headerText){
if(headerText == null || headerText.Trim().Length == 0 || headerText.Trim().Equals("NIL")){
return;
}
int i3 = 0;
if(includeHeaders && this.HasPendingOutput()){
// Announced size is the header text plus 4, which allows for a final CRLF and the blank
// terminating line written afterwards.
ChunkBuffers[1].V = headerText.Length + 4;
OnCode(1);
}
string text = StringHelper.B(headerText);
string[] array = StringHelper.OF(text, "\r\n");
for(int i = 0; i < array.Length; i++){
if(includeHeaders && this.HasPendingOutput()){
try{
WriteChunk(StringHelper.sk(array[i], J.o()),ByteConstants.p);
}
catch (ArchiveException exception1){
ArchiveException error = exception1;
ct(error);
cM(error);
}
i3 += (array[i].Length) + (2);
OnPartProgress(1, i3, (array[i] + "\r\n"));
}
string text2 = "";
string text3 = array[i];
if (!char.IsWhiteSpace(array[i][0])){
int num = array[i].IndexOf(":",System.StringComparison.Ordinal);
if (num > 0){
text2 = text3.Substring(0, num);
text3 = text3.Substring(num + 1);
}
else if (num == 0 && ignoreEmptyHeaderFields){
text2 = text3.Substring(num + 1).Trim();
text3 = "";
}
}
string value = DecodeHeaderValue(text3);
// The last argument tells AddHeader whether decoding left the trimmed value unchanged.
AddHeader(text2,value,value.Equals(text3.Trim()));
}
if(includeHeaders && this.HasPendingOutput()){
try{
WriteChunk(ByteConstants.DefaultKey, ByteConstants.p);
}
catch (ArchiveException exception2){
ArchiveException error = exception2;
ct(error);
cM(error);
}
i3 = (i3) + (2);
OnPartProgress(1, i3, "\r\n");
OnEnd(1);
}
}
/// <summary>
/// Mode 1 decodes base64 directly. Other modes, such as 2 for quoted-printable, run through the
/// shared codec, and a codec failure yields ByteConstants.DefaultKey instead of throwing.
/// </summary>
byte[] DecodeText(int mode, string text){
if (mode == 1){
return StringHelper.A(text);
}
codec.r(false);
codec.I(J.v(text));
codec.m(mode);
try{
codec.Ky(1);
}
catch (ArchiveException){
return ByteConstants.DefaultKey;
}
return codec.beJ();
}
/// <summary>
/// Picks a transfer encoding only when autoDecode is on. Action 21 uses the message encoding, and
/// only if autoDecodeText is also on; action 22 uses the part encoding. Quoted-printable lines
/// ending in "=" are soft breaks and get no CRLF, and base64 output never gets one. Unknown
/// encodings raise message 317 but the raw line is still written. The bytes go to the open output
/// when there is one, otherwise to messageText.
/// </summary>
void WriteBodyLine(string line, int bytesRead){
byte[] array = null;
bool flag = true;
try{
string text = "";
if(autoDecode){
if (currentAction == 21){
if(autoDecodeText){
text = messageEncoding;
}
}
else {
text = partEncoding;
}
}
if (text != null && text.Length > 0){
if (StringHelper.sj(text, "quoted-printable")){
array = DecodeText(2, line);
flag = !line.EndsWith("=",System.StringComparison.Ordinal);
}
else if (StringHelper.sj(text, "base64")){
array = DecodeText(1, line);
flag = false;
}
else if (!(StringHelper.sj(text, "7bit") || StringHelper.sj(text, "8bit") || StringHelper.sj(text, "binary"))){
OnMessage(317, ("Unknown content encoding \"" + text) + "\".");
}
}
}
catch (ArchiveException exception1){
ArchiveException error = exception1;
cM(error);
ct(error);
return;
}
if (array == null){
array = J.v(line);
}
if (flag){
byte[] array2 = new byte[array.Length + 2];
IoUtil.CopyRange(array, 0, array2, 0, array.Length);
IoUtil.CopyRange(ByteConstants.p, 0, array2, array.Length, 2);
array = array2;
line += "\r\n";
}
if (this.HasPendingOutput()){
try{
WriteChunk(array, ByteConstants.DefaultKey);
}
catch (ArchiveException exception2){
ArchiveException error = exception2;
ct(error);
cM(error);
}
}
else {
messageText.AssignOrAppend(array);
}
OnPartProgress(1, bytesRead, line);
}
void ParseBodyResponse(){
bool flag = IsUntaggedUpdate();
if (flag) {
return;
}
// num is the announced literal length, or -1 when the body came inline; num2 counts bytes
// consumed, including 2 per line for the CRLF.
int num = -1;
int num2 = 0;
if (ResponseText.EndsWith("}",System.StringComparison.Ordinal)){
num = int.Parse(ResponseText.Substring(ResponseText.LastIndexOf("{",System.StringComparison.Ordinal) + 1, (ResponseText.Length - 1) - (ResponseText.LastIndexOf("{",System.StringComparison.Ordinal) + 1)));
}
else {
int num3 = 0;
bool flag2 = false;
for(int i = 0; i < ResponseText.Length; i++){
char ch = ResponseText[i];
if (ch == '"'){
flag2 = !flag2;
}else if (flag2 && ch == '\\'){
i++;
}else if (ch == '('){
num3++;
}else if (ch == ')'){
num3--;
}
}
TokenReader cnG = new TokenReader(StringHelper.wr(ResponseText));
string text = DecodeBytes(cnG.ReadFromEnd());
// With balanced parentheses and no literal, the body is accepted only when the last token was a
// quoted string; for example * 1 FETCH (BODY[TEXT] "hi") yields hi. Otherwise the line is not
// treated as a body.
if (num3 == 0){
if (StringHelper.yC(text)){
return;
}
int num4 = ResponseText.LastIndexOf(text,System.StringComparison.Ordinal);
if (!(num4 > 0 && ResponseText[num4 - 1] == '"')){
return;
}
ResponseText = text;
}
}
messageText = new ByteBuffer();
if (HasPendingOutput() && !includeHeaders){
try{
if (base.TargetPath.Length > 0){
OpenOutputFile(0);
}
}
catch (ArchiveException exception1){
ArchiveException error = exception1;
ct(error);
cM(error);
}
}
ChunkBuffers[1].V = num;
OnCode(1);
// When text and headers were fetched together, everything before the first blank line is parsed as
// headers. Only the rest is written as body, whether the body came inline or in literal lines.
bool flag3 = fetchTextAndHeaders && !includeHeaders && currentAction == 21;
if(num < 0){
if(flag3 && ResponseText.Contains("\r\n\r\n")){
int num5 = ResponseText.IndexOf("\r\n\r\n",System.StringComparison.Ordinal);
ParseHeaders(ResponseText.Substring(0, num5));
ResponseText = ResponseText.Substring(num5 + 4);
}
WriteBodyLine(ResponseText,num2);
}
else{
StringBuilder stringBuilder = flag3 ? new StringBuilder() : null;
while(num2 < num){
ReceiveAll();
// The last line is cut to the bytes still owed, so text after the literal's end is not written
// into the body.
if (num2 + ResponseText.Length > num){
ResponseText = ResponseText.Substring(0, num - num2);
}
num2 += (ResponseText.Length) + (2);
if (flag3){
stringBuilder.Append(((ResponseText) + ("\r\n")));
int num6 = stringBuilder.ToString().IndexOf("\r\n\r\n",System.StringComparison.Ordinal);
if (num6 >= 0){
ResponseText = stringBuilder.ToString();
ParseHeaders(ResponseText.Substring(0, num6));
ResponseText = ResponseText.Substring(num6 + 4);
flag3 = false;
if (ResponseText.Length <= 0){
continue;
}
}
else {
continue;
}
}
WriteBodyLine(ResponseText, num2);
}
}
OnEnd(1);
// Sets the charset ReadMessageBody will use: the message charset for action 21, otherwise the part
// charset when autoDecode is on, otherwise none.
if (currentAction == 21 && messageCharset.Length > 0){
textCharset = messageCharset;
}
else if (autoDecode && partCharset.Length > 0){
textCharset = partCharset;
}
else {
textCharset = "";
}
}
/// <summary>
/// An ACL reply lists the mailbox followed by user/rights pairs; each pair is passed with the
/// decoded mailbox name to SendCommandWithArgs, which raises the ACL event.
/// </summary>
void ParseAclResponse(){
bool flag = IsUntaggedUpdate();
if (flag) {
return;
}
TokenReader cnG = new TokenReader(StringHelper.wr(ResponseText));
cnG.ReadValue();
cnG.ReadValue();
string text = DecodeMailboxName(DecodeBytes(cnG.ReadValue()));
string text2 = "";
string text3 = "";
while (cnG.HasMore()){
text2 = DecodeBytes(cnG.ReadValue());
text3 = DecodeBytes(cnG.ReadValue());
SendCommandWithArgs(text, text2, text3);
}
}
/// <summary>
/// Sends one SASL step line and reads a single reply. When checkResult is set, that reply must
/// begin with the commandTag number followed by " OK ", or error 311 is thrown.
/// </summary>
void SendSaslLine(string line, bool checkResult){
OnStatus(0, line);
SendCommand(line, "\r\n");
OnStatus(1, ResponseText);
if (checkResult && !ResponseText.StartsWith(commandTag + " OK ",System.StringComparison.Ordinal)){
throw new ArchiveException(311, ("IMAP protocol error. " + ResponseText) + ".");
}
}
/// <summary>
/// Builds "&lt;tag&gt; command arg1 arg2 {bytes}". An empty argument is sent as "", and a null one
/// is left out. With a literal, the first reply, normally the "+" continuation, is read before the
/// literal and a CRLF are sent. Replies are then read until the tagged line: OK returns and
/// anything else throws 311. During authentication a "+" line returns early so the caller can
/// answer the challenge.
/// </summary>
void SendCommandCore(string command, string argument1, string argument2, string literal, bool waitForResponse){
TextBuilder2 ukn = new TextBuilder2();
TextBuilder2 ukn2 = new TextBuilder2();
string tag = StringHelper.wH(commandTag = (commandTag) + (1));
ukn.byu(tag).byu(' ');
ukn.byu(command);
if (argument1 != null){
ukn.byu(" ").byu((argument1.Length > 0) ? argument1 : "\"\"");
}
if (argument2 != null){
ukn.byu(" ");
// When fk() holds, the LOGIN line shown through OnStatus replaces the password with asterisks, one
// per character or two when it is empty; the real line is still sent.
if (command.Equals("LOGIN") && fk()){
ukn2.byu(ukn.d());
int num2 = (argument2.Length > 0) ? argument2.Length : 2;
for(int i2 = 0; i2 < num2; i2++){
ukn2.byu('*');
}
}
ukn.byu((argument2.Length > 0) ? argument2 : "\"\"");
}
if (literal != null){
// The literal size is the byte count from J.v(literal), which must match the bytes sent
// afterwards.
int num = J.v(literal).Length;
ukn.byu(" {").byu(num).byu("}");
}
string text = ukn.d();
if (command.Equals("LOGIN") && fk()){
OnStatus(0, ukn2.d());
}
else {
OnStatus(0, text);
}
SendText(text + "\r\n");
if (waitForResponse){
ReceiveAll();
}
if (literal != null){
OnStatus(1, ResponseText);
OnStatus(0, literal);
SendText(literal);
SendBytes(ByteConstants.p);
}
while(waitForResponse){
OnStatus(1, ResponseText);
if (ResponseText.StartsWith("*",System.StringComparison.Ordinal)){
{
// During SORT (mode 30) the search action keeps the raw reply. Otherwise "* SORT 3 1 2" becomes
// the message set "3,1,2", and any other untagged line sets it to "".
if (fetchMode == 30){
if (currentAction == 9){
searchResponse = ResponseText;
}
else {
SetMessageSet(ResponseText.StartsWith("* SORT ", System.StringComparison.Ordinal) ? ResponseText.Substring(7).Replace(' ', ',') : "");
}
}
else if (fetchMode == 56){
ParseFetchResponse();
}
else {
switch (currentAction){
case 1:
case 4:
case 5:
case 52:
ParseMailboxStatus();
break;
case 9:
if (fetchMode == 29){
ParseFetchResponse();
}
else if (!HandleUntaggedUpdate("FETCH")){
searchResponse = ResponseText;
}
break;
case 19:
case 50:
ParseFetchResponse();
break;
case 54:
capabilities = ResponseText;
break;
case 15:
case 16:
ParseListResponse();
break;
case 20:
ParseHeaderResponse();
break;
case 21:
case 22:
ParseBodyResponse();
break;
case 31:
ParseAclResponse();
break;
case 51:
ParseMimeHeaderResponse();
break;
}
}
}
}
else if (ResponseText.StartsWith("+",System.StringComparison.Ordinal) && currentAction == 2){
return;
}else if (ResponseText.StartsWith(tag,System.StringComparison.Ordinal)){
if (ResponseText.StartsWith(tag + " OK ",System.StringComparison.Ordinal)){
return;
}
throw new ArchiveException(311, ("IMAP protocol error. " + ResponseText) + ".");
}
// Any other line, such as a continuation outside authentication, is skipped and the next one is
// read.
ReceiveAll();
}
}
void RunCommand(string command){
RunCommand(command, null, null, null);
}
void RunCommand(string command, string argument1){
RunCommand(command, argument1, null, null);
}
void RunCommand(string command, string argument1, string argument2){
RunCommand(command, argument1, argument2, null);
}
void RunCommand(string command, string argument1, string argument2, string literal){
SendCommandCore(command, argument1, argument2, literal, true);
}
/// <summary>
/// Marks state 55 so OnDataArrived waits for the IDLE tag's completion, then sends DONE. With wait
/// set, it pumps fy() until that completion resets currentAction to 0.
/// </summary>
void EndIdle(bool wait){
fV(false);
currentAction = 55;
SendText("DONE\r\n");
OnStatus(0, "DONE");
fV(true);
while (currentAction != 0 && wait){
fy();
}
if(closeAfterIdle && wait){
try{
yZ(false,false);
}
catch (ArchiveException){}
}
}
internal void EnsureMailboxSelected(){
bool flag = mailboxSelected;
if (!flag) {
throw new ArchiveException(314, "Please select a mailbox first.");
}
}
/// <summary>
/// Runs SortMessages first, which with sort criteria set replaces messageSet with the server-sorted
/// IDs; an empty set afterwards throws 315.
/// </summary>
void EnsureMessageSet(){
SortMessages();
bool flag = (messageSet.Length == 0);
if (flag) {
throw new ArchiveException(315, "MessageSet cannot be empty for this Action.");
}
}
string WrapInParentheses(string value){
string res;
if(value.StartsWith("(",System.StringComparison.Ordinal)){
res = value;
}
else {
res = "(" + value + ")";
}
return res;
}
/// <summary>
/// With alwaysReturnUids, and no "UID" anywhere in fetchOption, it adds UID inside the parentheses:
/// "FLAGS" becomes "(FLAGS UID)" and "(FLAGS ENVELOPE)" becomes "(FLAGS ENVELOPE UID)".
/// </summary>
string GetFetchItems(){
string res;
if(alwaysReturnUids){
if(fetchOption.IndexOf("UID",StringComparison.Ordinal) == -1){
string text = WrapInParentheses(fetchOption);
if(text.EndsWith(")",System.StringComparison.Ordinal)){
text = text.Substring(0, text.Length - 1);
}
text = text + " UID)";
res = text;
}else{
res = fetchOption;
}
}else{
res = fetchOption;
}
return res;
}
/// <summary>
/// Runs the action at once on the calling thread through ExecuteAction; nothing is deferred.
/// </summary>
public void QueueAction(int action){
StartAction(action);
}
internal override void ResolveState(){
((ChannelInfo)this).N = 3;
}
void StartAction(int action){
ExecuteAction(action, "");
}
/// <summary>
/// Action 0 only calls fX. Under the lock, a second action while one is running throws 312, except
/// during IDLE. There the request just sends DONE and returns without running the new action, so
/// the caller must repeat it. If not connected, any action other than connect (2) or logout (3)
/// first runs connect. currentAction is set only after that nested call, so the busy check inside
/// the nested call sees 0.
/// </summary>
void ExecuteAction(int action, string partNumber){
if (action == 0){
fX();
return;
}
bool lockTaken = false;
object syncRoot = ((ByteConstants)this).P;
SaslPlainEncoder cra;
OAuth2Auth crr;
try{
System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
if (currentAction != 0 && action != 0 && currentAction != 52){
throw new ArchiveException(312, "Busy performing current action.");
}
if (currentAction == 52){
SendText("DONE\r\n");
OnStatus(0, "DONE");
return;
}
ResetState();
if (!(Sb() || action == 2 || action == 3)){
StartAction(2);
}
currentAction = action;
fetchMode = 0;
}
finally{
if (lockTaken){
System.Threading.Monitor.Exit(syncRoot);
}
}
try{
string text = "";
switch (action){
case 1:
RunCommand("NOOP");
break;
case 52:
{
// cL is set to 0 while the IDLE command runs, and the previous value and thread are put back in
// the finally even when the command throws.
int num = fw();
cL(0);
System.Threading.Thread idleThread = base.S;
fV();
try{
RunCommand("IDLE");
}
finally{
cL(num);
q(idleThread);
}
}
break;
case 2:
// The connection steps run only when not yet connected, and each fresh connection clears the
// cached capabilities and selected-mailbox state. Authentication below runs on every action 2 for
// ResultCode 0 to 7.
if (!Sb()){
OnStatus(2, "Connecting to IMAP server.");
capabilities = "";
mailboxSelected = false;
DisconnectLocked();
bool flag = false;
int mode = mO();
if (mode == 0 && Nz() == 143){
mode = 2;
}
switch (mode){
case 0:
case 1:
mV();
break;
case 2:
ReceiveAll();
flag = true;
OnStatus(1, ResponseText);
RunCommand("");
mV();
break;
}
if (!flag){
ReceiveAll();
OnStatus(1, ResponseText);
}
}
switch (ResultCode){
case 0:
RunCommand("LOGIN", TokenReader.EscapeQuoted(userName, true), TokenReader.EscapeQuoted(password, false));
break;
case 1:
RunCommand("AUTHENTICATE CRAM-MD5");
{
// The challenge is the text after the first space of the "+ ..." continuation line.
string challenge = StringHelper.ss(ResponseText, ResponseText.IndexOf(" ",System.StringComparison.Ordinal) + 1);
SendSaslLine(StringHelper.rG(ComputeHmac(StringHelper.rZ(challenge),userName, password)),true);
}
break;
case 2:
RunCommand("AUTHENTICATE NTLM");
// NTLM takes two steps: an initial message, and then a response built from the server's challenge
// line, which must end in a tagged OK.
SendSaslLine(r("NTLM", userName, password, Su(), ""), false);
SendSaslLine(r("NTLM", userName, password, Su(), StringHelper.ss(ResponseText, ResponseText.IndexOf(" ",System.StringComparison.Ordinal))), true);
break;
case 3:
case 4:
RunCommand("AUTHENTICATE PLAIN");
cra = new SaslPlainEncoder();
cra.I(1);
SendSaslLine(cra.Qb(userName, password, authorizationIdentity),true);
break;
case 7:
crr = new OAuth2Auth();
crr.I(1);
// An XOAUTH2 "+ " reply carries a base64 error payload. It is decoded into the message, an empty
// line is sent to end the exchange, and error 311 is thrown.
RunCommand("AUTHENTICATE XOAUTH2", crr.Qb(userName, password, authorizationIdentity));if(ResponseText.StartsWith("+ ",System.StringComparison.Ordinal)){
string text2 = ResponseText.Substring(2);
text2 = text2.Trim();
text2 = StringHelper.rG(StringHelper.A(text2));
SendSaslLine("\r\n",false);
throw new ArchiveException(311, "IMAP protocol error.  Invalid SASL XOAUTH2 credentials. " + text2 + ".");
}
break;
case 5:
{
DigestAuthenticator cre = new DigestAuthenticator();
cre.I(1);
cre.SetDigestUri(("imap/" + GetHostName()));
RunCommand("AUTHENTICATE DIGEST-MD5");
cre.ParseChallenge(StringHelper.ss(ResponseText, ResponseText.IndexOf(" ",System.StringComparison.Ordinal) + 1));
string text3 = cre.ComputeResponse(userName, password, authorizationIdentity);
// The DIGEST-MD5 response has its CRLFs removed so it is sent as one line; an empty line then
// finishes the exchange and must receive a tagged OK.
SendSaslLine(text3.Replace("\r\n", ""), false);
SendSaslLine("", true);
}
break;
case 6:
RunCommand("AUTHENTICATE GSSAPI");
string text4 = fN();
// With no service name from fN(), the GSSAPI target defaults to "IMAP4/" plus the host name.
if (text4 == null || text4.Length == 0){
text4 = ("IMAP4/" + Su());
}
SendSaslLine(r("Kerberos", userName, password, text4, ""), false);
SendSaslLine(Gb(StringHelper.ss(ResponseText, ResponseText.IndexOf(" ", System.StringComparison.Ordinal) + 1), userName), true);
break;
}
break;
case 3:
if (Sb()){
RunCommand("LOGOUT");
OnStatus(2, "Forcing disconnection from IMAP server.");
fR(false);
}
break;
case 4:
// Status fields are cleared so that the untagged FLAGS, EXISTS, RECENT and UIDVALIDITY replies to
// this SELECT refill them.
mailboxFlags = "";
messageCount = recentCount = 0;
uidValidity = "";
RunCommand("SELECT", EncodeMailboxName(mailbox));
mailboxSelected = true;
break;
case 5:
mailboxFlags = "";
messageCount = recentCount = 0;
RunCommand("EXAMINE", EncodeMailboxName(mailbox));
mailboxSelected = true;
break;
case 6:
RunCommand("CREATE", EncodeMailboxName(mailbox));
break;
case 7:
RunCommand("DELETE", EncodeMailboxName(mailbox));
break;
case 8:
RunCommand("RENAME", EncodeMailboxName(mailbox), EncodeMailboxName(newMailboxName));
break;
case 9:
EnsureMailboxSelected();
searchResponse = "";
messageInfos.Clear();
String searchCommand = "";
String criteria = searchCriteria;
// With sort criteria the search is sent as SORT, with charset UTF-8 when fD() is empty and ALL
// when the criteria are empty. Gmail criteria are added only to a plain SEARCH.
if(sortCriteria.Length > 0){
String charset = fD();
if (charset.Length == 0){
charset = "UTF-8";
}
searchCommand = "SORT (" + sortCriteria + ") " + charset;
if (criteria.Length == 0){
criteria = "ALL";
}
}else {
searchCommand = "SEARCH";
criteria = AddGmailCriteria(criteria);
}
if (useUids || alwaysReturnUids){
searchCommand = "UID " + searchCommand;
}
RunCommand(searchCommand,criteria);
// ID-only mode clears the current message fields and adds one bare info record per returned ID.
// The first two tokens, "*" and the command word, are skipped.
if (skipFetchAfterSearch){
messageSubject = messageContentType = messageEncoding = messageId = messageInReplyTo = messageNetId = messageFlags = messageFrom = messageSender = messageReplyTo = messageDate = internalDate = messageGmailId = messageGmailThreadId = messageGmailLabels = "";
SetMessageBuffer("");
messageSize = 0;
messageHeaders.Clear();
recipients.Clear();
TokenReader cnG = new TokenReader(StringHelper.wr(searchResponse));
cnG.ReadValue();
cnG.ReadValue();
while((text = DecodeBytes(cnG.ReadValue())).Length > 0){ // get uid
messageId = text;
AddMessageInfo(messageId, "", "", "", "", 0, "", "", "");
}
messageId = "";
}else {
// Otherwise each returned ID is fetched by its own FETCH, in mode 29, so the untagged FETCH
// replies are parsed into message info; "* SEARCH 4 9" leads to two FETCH commands.
TokenReader cnG = new TokenReader(StringHelper.wr(searchResponse));
cnG.ReadValue();
cnG.ReadValue();
fetchMode = 29;
String fetchCommand = ((useUids || alwaysReturnUids) ? "UID FETCH" : "FETCH");
while((text = DecodeBytes(cnG.ReadValue())).Length > 0){
RunCommand(fetchCommand, text, fetchOption);
}}
break;
case 10:
EnsureMailboxSelected();
// The appended message is the folded headers and a blank line, when there are headers, followed by
// the body text. Flags are wrapped in parentheses and the date is quoted; when both are empty the
// argument is left out.
String valu2 = ((messageHeaders.Count > 0 ? (BuildHeaderText(true) + "\r\n") : "") + ReadMessageBody());
String str = null;
if ((messageFlags != null)
&&  (messageFlags.Length > 0)){
str = WrapInParentheses(messageFlags);
}
if ((appendDateTime != null)
&&  (appendDateTime.Length > 0)){
if ((str != null)
&&  (str.Length > 0)){
str += " ";
}else {
str = "";
}
if(!appendDateTime.StartsWith("\"",System.StringComparison.Ordinal)){
str += "\"";
}
str += appendDateTime;
if(!appendDateTime.EndsWith("\"",System.StringComparison.Ordinal)){
str += "\"";
}
}
RunCommand("APPEND", EncodeMailboxName(mailbox), str, valu2);
break;
case 11:
EnsureMailboxSelected();
EnsureMessageSet();
RunCommand((useUids ? "UID COPY" : "COPY"), messageSet, EncodeMailboxName(mailbox));
break;
case 26:
EnsureMailboxSelected();
EnsureMessageSet();
// The Gmail profile without UIDs uses MOVE. Otherwise a COPY followed by STORE +FLAGS (\Deleted)
// is sent, which leaves the source messages in place until EXPUNGE.
if (profile.Contains("gmail") && !useUids){// no UID MOVE in gmail
RunCommand("MOVE",messageSet, EncodeMailboxName(mailbox));
}else {
RunCommand((useUids ? "UID COPY" : "COPY"), messageSet, EncodeMailboxName(mailbox));
RunCommand((useUids ? "UID STORE" : "STORE"),messageSet, "+FLAGS (\\Deleted)");
}
break;
case 27:
EnsureMailboxSelected();
EnsureMessageSet();
RunCommand((useUids ? "UID STORE" : "STORE"),messageSet, "+FLAGS (\\Deleted)");
break;
case 12:
EnsureMailboxSelected();
RunCommand("CHECK");
break;
case 13:
EnsureMailboxSelected();
RunCommand("EXPUNGE");
break;
case 14:
EnsureMailboxSelected();
RunCommand("CLOSE");
break;
case 15:
mailboxes.Clear();
RunCommand("LIST \"\"", EncodeMailboxName(mailbox));
break;
case 16:
mailboxes.Clear();
RunCommand("LSUB \"\"", EncodeMailboxName(mailbox));
break;
case 17:
RunCommand("SUBSCRIBE", EncodeMailboxName(mailbox));
break;
case 18:
RunCommand("UNSUBSCRIBE", EncodeMailboxName(mailbox));
break;
case 19:{
messageInfos.Clear();
ClearMessageInfo();
EnsureMailboxSelected();
EnsureMessageSet();
String text6 = GetFetchItems();
RunCommand((useUids ? "UID FETCH" : "FETCH" ), messageSet, text6);
// If the first fetch produced no parts although BODYSTRUCTURE was requested, a second fetch in
// mode 56 adds RFC822.HEADER. "(FLAGS BODYSTRUCTURE)" becomes "(RFC822.HEADER FLAGS
// BODYSTRUCTURE)", letting ParseBodyStructure add part "1" with its attachment name.
if (messageParts.Count == 0 &&  text6.Contains(" BODYSTRUCTURE")){
fetchMode = 56;
if (text6.StartsWith("(", System.StringComparison.Ordinal)){
text6 = text6.Substring(1);
}
text6 = "(RFC822.HEADER " + text6;
RunCommand((useUids ? "UID FETCH" : "FETCH" ), messageSet, text6);
}
}
break;
case 20:
EnsureMailboxSelected();
EnsureMessageSet();
String text8 = (peekMode ? "BODY.PEEK[HEADER]" : "RFC822.HEADER");
if (alwaysReturnUids){
text8 = "(" + text8 + " UID)";
}
RunCommand((useUids ? "UID FETCH" : "FETCH"), messageSet, text8);
break;
case 21:{
EnsureMailboxSelected();
EnsureMessageSet();
String text9;
if ((rangeStart > 0) || (rangeEnd > 0)){
// Turns the 1-based inclusive range into a 0-based offset and length: bytes 11 to 20 give <10.10>,
// and 1 to 100 give <0.100>.
text9 = "BODY.PEEK[]<" + ((rangeStart == 0) ? 0 : (rangeStart - 1)) + "." + ((rangeEnd > 0) ? (rangeEnd - rangeStart) + 1 : 0) + ">";
}else if (fetchTextAndHeaders){
text9 = (peekMode ? "BODY.PEEK[]" : "RFC822");
}else {
text9 = (peekMode ? "BODY.PEEK[TEXT]" : "RFC822.TEXT");
}
if (alwaysReturnUids){
text9 = "(" + text9 + " UID)";
}
RunCommand((useUids ? "UID FETCH" : "FETCH"), messageSet, text9);
}
break;
case 50:
EnsureMailboxSelected();
// Part actions need a part ID and rangeEnd no smaller than rangeStart; part fetches do not call
// EnsureMessageSet.
if (partId.Length == 0  || rangeEnd < rangeStart){
throw new ArchiveException(315, "A valid PartId is required for this Action.");
}
String text10 = "BODY" + (peekMode ? ".PEEK" : "") + "[" + partId + ".MIME]";
RunCommand((useUids ? "UID FETCH" : "FETCH"), messageSet, text10);
break;
case 22:
EnsureMailboxSelected();
if (partId.Length == 0  || rangeEnd < rangeStart){
throw new ArchiveException(315, "A valid PartId is required for this Action.");
}
String text11 = "BODY" + (peekMode ? ".PEEK" : "") + "[" + partId + "]";
if ((rangeStart > 0)
|| (rangeEnd > 0)){
text11 += "<" + ((rangeStart == 0) ? 0 : (rangeStart - 1)) + "." + ((rangeEnd > 0) ? (rangeEnd - rangeStart) + 1 : 0) + ">";
}
RunCommand((useUids ? "UID FETCH" : "FETCH"), messageSet, text11);
break;
case 23:
EnsureMailboxSelected();
EnsureMessageSet();
RunCommand((useUids ? "UID STORE" : "STORE"), messageSet, BuildStoreItems(23));
break;
case 24:
EnsureMailboxSelected();
EnsureMessageSet();
RunCommand((useUids ? "UID STORE" : "STORE"), messageSet, BuildStoreItems(24));
break;
case 25:
EnsureMailboxSelected();
EnsureMessageSet();
RunCommand((useUids ? "UID STORE" : "STORE"), messageSet, BuildStoreItems(25));
break;
case 31:
RunCommand("GETACL", EncodeMailboxName(mailbox));
break;
case 32:
RunCommand("DELETEACL", EncodeMailboxName(mailbox), aclUser);
break;
case 33:
RunCommand("SETACL", EncodeMailboxName(mailbox), aclUser + " " + aclRights);
break;
case 51:{
EnsureMailboxSelected();
EnsureMessageSet();
partHeaders = "";
// Uses the partNumber argument, not partId, and partHeaders is cleared first so a failed fetch
// does not return old headers.
String text12 = "BODY" + (peekMode ? ".PEEK" : "") + "[" + partNumber + ".MIME]";
RunCommand((useUids ? "UID FETCH" : "FETCH"), messageSet, text12);
}
break;
case 28:
RunCommand(rawCommand);
break;
case 54:
RunCommand("CAPABILITY");
break;
}
}
finally{
// Always returns to idle: currentAction and fetchMode go back to 0 under the lock, even when the
// command threw. A pending ekk error with code 201 also triggers yZ, and body and part fetches
// close their outputs.
bool lockTaken2 = false;
syncRoot = ((ByteConstants)this).P;
try{
System.Threading.Monitor.Enter(syncRoot, ref lockTaken2);
currentAction = 0;
fV();
fetchMode = 0;
if (ekk != null){
if( ekk.U() == 201){
try{
yZ(false, false);
}
catch (ArchiveException){}
}
base.H();
}
switch (action){
case 21:
case 22:
base.CloseOutputs();
break;
}
}
finally{
if (lockTaken2){
System.Threading.Monitor.Exit(syncRoot);
}
}
}
}
/// <summary>
/// Action 23 replaces, 24 adds with "+" and 25 removes with "-". For example, action 24 with flags
/// \Seen gives "+FLAGS (\Seen)", and with storeItemName X-GM-LABELS gives "+X-GM-LABELS (...)".
/// </summary>
string BuildStoreItems(int action){
string items = "";
if (action == 24){
items += "+";
}else if (action == 25){
items += "-";
}
if (storeItemName.Length == 0){
items += ("FLAGS " + WrapInParentheses(messageFlags));
}else {
items += ((storeItemName) + (" ")) + WrapInParentheses(storeItemValue);
}
string res = items;
return res;
}
/// <summary>
/// The name is escaped and quoted first and then passed through codec.Ko when utf7MailboxNames is
/// set; an IOException is rethrown as ArchiveException.
/// </summary>
string EncodeMailboxName(string name){
name = TokenReader.EscapeQuoted(name, true);
if (utf7MailboxNames){
try{
name = codec.Ko(name);
}
catch (System.IO.IOException exception1){
throw new ArchiveException(exception1);
}
}
return name;
}
string DecodeMailboxName(string name){
if (utf7MailboxNames){
try{
name = codec.Kh(name);
}
catch (System.IO.IOException exception1){
throw new ArchiveException(exception1);
}
}
return name;
}
/// <summary>
/// With sort criteria set, sends SORT over the current message set, or else the search criteria, or
/// else ALL. The untagged reply, routed in mode 30, then replaces messageSet with the sorted IDs,
/// so "1:5" can become "3,1,2,5,4".
/// </summary>
void SortMessages(){
if (sortCriteria.Length > 0){
EnsureMailboxSelected();
searchResponse = "";
string value = (GetSortCriteria().StartsWith("(", StringComparison.Ordinal) ? "" : "(") + sortCriteria + (GetSortCriteria().EndsWith(")", StringComparison.Ordinal) ? "" : ")");
string text = (fD().Length > 0) ? fD() : "UTF-8";
string value2 = (GetMessageSet().Length > 0) ? messageSet : ((searchCriteria.Length > 0) ? searchCriteria : "ALL");
fetchMode = 30;
string command = useUids ? "UID SORT" : "SORT";
string[] array = new string[5];
array[0] = value;
array[1] = " ";
array[2] = text;
array[3] = " ";
array[4] = value2;
RunCommand(command, string.Concat(array));
fetchMode = 0;
}
}
/// <summary>
/// With fold set, each header line goes through J.U with a width of 72; otherwise it is written as
/// "Name: value" and a CRLF.
/// </summary>
internal string BuildHeaderText(bool fold){
string text = "";
for(int i = 0; i < messageHeaders.Count; i++){
FtpCommand header = (FtpCommand)messageHeaders[i];
if (fold){
text = text + J.U(header.IsEnabled() + ": ", header.GetText(), 72) + "\r\n";
}else {
text = text + header.IsEnabled() + ": " + header.GetText() + "\r\n";
}
}
return text;
}
/// <summary>
/// NIL and empty give "". When decodeHeaders is set, the value passes through J.H and is then
/// unfolded into one line.
/// </summary>
string DecodeHeaderValue(string value){
value = NilToEmptyString(value);
string result;
if(value.Length <= 0){
result = "";
}
else if (decodeHeaders){
result = HeaderBlock.UnfoldLines(J.H(value));
}
else {
result = value;
}
return result;
}
/// <summary>
/// In state 53 each incoming line goes to OnResponseLine. If the handler sets the flag, IDLE ends
/// without waiting; otherwise fV(true) runs. In state 55, a line starting with idleTag ends the
/// IDLE: anything but OK is reported as error 311, and currentAction returns to 0. The Diagnostics2
/// counter is reduced by the bytes received, and fV(false) runs when it reaches 0.
/// </summary>
public override void OnDataArrived(byte[] data, bool final){
base.OnDataArrived(data, final);
if (currentAction == 53){
if (base.ResponseText != null){
bool[] array = new bool[1];
try{
OnResponseLine(base.ResponseText, array);
}
finally{
base.ResponseText = null;
if (array[0]){
EndIdle(false);
}
else {
fV(true);
}
}
}
}
else if (currentAction == 55 && base.ResponseText != null){
if (base.ResponseText.StartsWith(idleTag + " ",System.StringComparison.Ordinal)){
OnStatus(1, base.ResponseText);
if (!base.ResponseText.StartsWith(idleTag + " OK ", System.StringComparison.Ordinal)){
ct(new ArchiveException(311, ("IMAP protocol error. " + base.ResponseText) + "."));
}
idleTag = "";
currentAction = 0;
}
else {
bool[] array = new bool[1];
OnResponseLine(base.ResponseText, array);
fV(true);
}
base.ResponseText = null;
}
if (Diagnostics2.bRG() > 0){
Diagnostics2.bRy(Diagnostics2.bRG() - data.Length);
if (Diagnostics2.bRG() == 0){
fV(false);
}
}
}
public virtual void OnResponseLine(string line, bool[] handled){
if (eventSink != null){
eventSink.tQ(line,handled);
}
}
public override void OnSendProgress(string text, int code, string description, string extra){
if (eventSink != null){
eventSink.QM(text,code,description);
}
}
public override void OnCode(int index){
if (eventSink != null){
eventSink.beP(index);
}
}
public override void OnEnd(int index){
if (eventSink != null){
eventSink.bec(index);
}
}
public virtual void OnHeader(string name, string value){
if (eventSink != null){
eventSink.tR(name,value);
}
}
/// <summary>
/// An empty name appends the value to an existing header, allowed while the count is at most
/// headerLimit. A named header is added only while the count is below the limit. OnHeader fires for
/// every line either way.
/// </summary>
void AddHeader(string name, string value, bool decoded){
if (name.Length == 0  && messageHeaders.Count > 0 
&&  (headerLimit == -1 || messageHeaders.Count <= headerLimit)){
((FtpCommand) StackUtil.q(messageHeaders)).AppendWord(value, decoded);
}else if (name.Length > 0 
&&  (headerLimit == -1 || messageHeaders.Count < headerLimit)){
messageHeaders.Add(new FtpCommand(name, value));
}
OnHeader(name, value);
}
/// <summary>
/// Direction 0 is used for text sent, 1 for server replies and 2 for local status messages.
/// </summary>
public override void OnStatus(int direction, string message){
cN(0);
if (eventSink != null){
eventSink.tV(direction,message);
}
}
public void SendCommandWithArgs(string mailboxName, string user, string rights){
if (eventSink != null){
eventSink.Qk(mailboxName,user,rights);
}
}
public virtual void AddMailboxEntry(string name, string delimiter, string flags){
if(!(mailboxLimit != -1 && (mailboxLimit <= 0 || (GetMailboxCount() >= mailboxLimit)))){
StringTriple entry = new StringTriple(name, delimiter, flags);
mailboxes.Add(entry);
}
if (eventSink != null){
eventSink.QL(name,delimiter,flags);
}
}
/// <summary>
/// The last record's Gmail ID, thread and labels are kept for the Gmail option keys even when the
/// limit stops it from being stored.
/// </summary>
public virtual void AddMessageInfo(string id, string subject, string date, string from, string flags, long size, string msgId, string threadId, string labels){
gmailMessageId = msgId;
gmailThreadId = threadId;
gmailLabels = labels;
if(!(messageInfoLimit != -1 && (messageInfoLimit <= 0 || (GetMessageInfoCount() >= messageInfoLimit)))){
DirectoryRecord record = new DirectoryRecord(id, subject, date, from, flags, size, msgId, threadId, labels);
messageInfos.Add(record);
}
if (!(eventSink == null  || suppressEvents)){
eventSink.bD(id,subject,date,from,flags,size);
}
}
public virtual void AddMessagePart(string id, long size, string contentType, string fileName, string encoding, string parameters, string multipartSubtype, string contentId, string disposition){
if(!(partLimit != -1 && (partLimit <= 0 || (GetPartCount() >= partLimit)))){
SearchResultRecord part = new SearchResultRecord(id, size, contentType, fileName, encoding, parameters, multipartSubtype, contentId, disposition);
messageParts.Add(part);
}
if (!(eventSink == null  || suppressEvents)){
eventSink.R(id,size,contentType,fileName,encoding,parameters,multipartSubtype,contentId,disposition);
}
}
public virtual void OnPartProgress(int index, int bytes, string text){
if (eventSink != null){
eventSink.Ra(index,bytes,ChunkBuffers[index].x(bytes),text);
}
}
/// <summary>
/// A NIL or empty token becomes ByteConstants.DefaultKey; any other token is returned unchanged.
/// </summary>
byte[] NilToEmpty(byte[] data){
byte[] result;
if(NilToEmptyString(DecodeBytes(data)).Equals("")){
result = ByteConstants.DefaultKey;
}
else {
result = data;
}
return result;
}
string NilToEmptyString(string value){
string result;
if(value == null || StringHelper.sj(value,"NIL")){
result = "";
}
else {
result = value;
}
return result;
}
/// <summary>
/// Capabilities are fetched once, when none are cached. A match needs a space before the name and
/// either a space after it or the end of the line, so "* CAPABILITY IMAP4rev1 IDLE" matches IDLE.
/// </summary>
bool HasCapability(string capability){
if (capabilities.Length == 0){
QueueAction(54);
}
bool res = (capabilities.Contains(" " + capability + " ") || capabilities.EndsWith(" " + capability,System.StringComparison.Ordinal));
return res;
}
/// <summary>
/// Throws 630 when m(labels) returns 0. Otherwise it routes a STORE +X-GM-LABELS through the
/// flag-adding action; passing TryFillBuffer() hands back the current flags so they stay unchanged.
/// The store item fields are cleared afterwards even on failure, so later flag STOREs use FLAGS
/// again.
/// </summary>
public void AddGmailLabels(string labels){
if (m(labels) == 0){
throw new ArchiveException(630, "Labels should not be empty.");
}
gmailLabels = labels;
storeItemName = "X-GM-LABELS";
storeItemValue = gmailLabels;
try{
AddMessageFlags(TryFillBuffer());
}
finally{
storeItemName = "";
storeItemValue = "";
}
}
/// <summary>
/// Replaces the messages' labels with gmailLabels through the plain STORE action 23.
/// </summary>
public void ResetGmailLabels(){
storeItemName = "X-GM-LABELS";
storeItemValue = gmailLabels;
try{
ReceiveLocked();
}
finally{
storeItemName = "";
storeItemValue = "";
}
}
public void RemoveGmailLabels(){
storeItemName = "X-GM-LABELS";
storeItemValue = gmailLabels;
try{
RemoveMessageFlags();
}
finally{
storeItemName = "";
storeItemValue = "";
}
}
/// <summary>
/// A profile containing "gmail" adds the Gmail ID, thread and label items to fetchOption. A blank
/// profile, as judged by StringHelper.yC, restores the default items, and anything else throws 202.
/// </summary>
public void SetProfile(string value){
profile = value;
if (profile.Contains("gmail")){
fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE X-GM-MSGID X-GM-THRID X-GM-LABELS)";
}else if (StringHelper.yC(profile)){
fetchOption = "(FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE)";
}else {
throw new ArchiveException(202, ("Invalid Profile value: " + value));
}
}
/// <summary>
/// Only for the Gmail profile, each set Gmail criterion is appended with a separating space. The
/// raw string is quoted, with backslashes and quotes escaped and CR or LF turned into spaces; for
/// example "UNSEEN" plus has:attachment gives UNSEEN X-GM-RAW "has:attachment". Outer parentheses
/// are stripped from the labels.
/// </summary>
string AddGmailCriteria(string criteria){
if (profile.Contains("gmail")){
if (gmailSearchString.Length > 0){
criteria = criteria + (((criteria.Length > 0) && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-RAW \"" + gmailSearchString.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", " ").Replace("\n", " ") + "\"";
}
if (gmailSearchId.Length > 0){
criteria = criteria + (((criteria.Length > 0) && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-MSGID " + gmailSearchId;
}
if (gmailSearchThreadId.Length > 0){
criteria = criteria + (((criteria.Length > 0) && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-THRID " + gmailSearchThreadId;
}
string text = gmailSearchLabels;
if (text.StartsWith("(", StringComparison.Ordinal)){
text = text.Substring(1);
}
if (text.EndsWith(")", StringComparison.Ordinal)){
text = text.Substring(0, text.Length - 1);
}
if (text.Length > 0){
criteria = criteria + (((criteria.Length > 0) && !criteria.EndsWith(" ", StringComparison.Ordinal)) ? " " : "") + "X-GM-LABELS " + text;
}
}
return criteria;
}
}
}
