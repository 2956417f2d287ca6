/*
 * Parses delimited and fixed-width text into rows and hands them to row sinks, and also holds a
 * static code-page name table and a set of crypto helpers. CsvParser is a state machine fed one
 * character at a time through ProcessChar, which often changes state and then re-feeds the same
 * character to itself. Finished fields go to the sink's WriteField and finished records to its
 * EndRow. CsvRecordWriter and BatchRowWriter are such sinks: the first row they receive builds a
 * name-to-position header, and later rows are passed to an ImportRequest. Callers are expected to
 * call Finish after the last parse call so that a final row without a trailing newline is emitted.
 */
using System;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
namespace QueryRewriting {
internal class
CodePageRegistry {
public static LookupTable<int, string> CodePages=new
LookupTable<int, string>();
public static System.Object SyncRoot=new
System.Object();
/// <summary>
/// Fills CodePages once when the class is first used, and only when kC() returns 0, while holding
/// SyncRoot.
/// </summary>
static CodePageRegistry() {
bool i=false;
System.Object
h=default(System.Object);
try {
// The ref-bool form of Monitor.Enter sets i only once the lock is held, so the finally block exits
// the monitor only if it was really entered.
System.Threading.Monitor.Enter(h=SyncRoot,ref
i);
if (CodePages.kC() == 0) {
CodePages.D(37,"IBM037");
CodePages.D(437,"IBM437");
CodePages.D(500,"IBM500");
CodePages.D(708,"ASMO-708");
CodePages.D(720,"DOS-720");
CodePages.D(737,"ibm737");
CodePages.D(775,"ibm775");
CodePages.D(850,"ibm850");
CodePages.D(852,"ibm852");
CodePages.D(855,"IBM855");
CodePages.D(857,"ibm857");
CodePages.D(858,"IBM00858");
CodePages.D(860,"IBM860");
CodePages.D(861,"ibm861");
CodePages.D(862,"DOS-862");
CodePages.D(863,"IBM863");
CodePages.D(864,"IBM864");
CodePages.D(865,"IBM865");
CodePages.D(866,"cp866");
CodePages.D(869,"ibm869");
CodePages.D(870,"IBM870");
CodePages.D(874,"windows-874");
CodePages.D(875,"cp875");
CodePages.D(932,"shift_jis");
CodePages.D(936,"gb2312");
CodePages.D(949,"ks_c_5601-1987");
CodePages.D(950,"big5");
CodePages.D(1026,"IBM1026");
CodePages.D(1047,"IBM01047");
CodePages.D(1140,"IBM01140");
CodePages.D(1141,"IBM01141");
CodePages.D(1142,"IBM01142");
CodePages.D(1143,"IBM01143");
CodePages.D(1144,"IBM01144");
CodePages.D(1145,"IBM01145");
CodePages.D(1146,"IBM01146");
CodePages.D(1147,"IBM01147");
CodePages.D(1148,"IBM01148");
CodePages.D(1149,"IBM01149");
CodePages.D(1200,"utf-16");
CodePages.D(1201,"unicodeFFFE");
CodePages.D(1250,"windows-1250");
CodePages.D(1251,"windows-1251");
CodePages.D(1252,"windows-1252");
CodePages.D(1253,"windows-1253");
CodePages.D(1254,"windows-1254");
CodePages.D(1255,"windows-1255");
CodePages.D(1256,"windows-1256");
CodePages.D(1257,"windows-1257");
CodePages.D(1258,"windows-1258");
CodePages.D(1361,"Johab");
CodePages.D(10000,"macintosh");
CodePages.D(10001,"x-mac-japanese");
CodePages.D(10002,"x-mac-chinesetrad");
CodePages.D(10003,"x-mac-korean");
CodePages.D(10004,"x-mac-arabic");
CodePages.D(10005,"x-mac-hebrew");
CodePages.D(10006,"x-mac-greek");
CodePages.D(10007,"x-mac-cyrillic");
CodePages.D(10008,"x-mac-chinesesimp");
CodePages.D(10010,"x-mac-romanian");
CodePages.D(10017,"x-mac-ukrainian");
CodePages.D(10021,"x-mac-thai");
CodePages.D(10029,"x-mac-ce");
CodePages.D(10079,"x-mac-icelandic");
CodePages.D(10081,"x-mac-turkish");
CodePages.D(10082,"x-mac-croatian");
CodePages.D(12000,"utf-32");
CodePages.D(12001,"utf-32BE");
CodePages.D(20000,"x-Chinese_CNS");
CodePages.D(20001,"x-cp20001");
CodePages.D(20002,"x_Chinese-Eten");
CodePages.D(20003,"x-cp20003");
CodePages.D(20004,"x-cp20004");
CodePages.D(20005,"x-cp20005");
CodePages.D(20105,"x-IA5");
CodePages.D(20106,"x-IA5-German");
CodePages.D(20107,"x-IA5-Swedish");
CodePages.D(20261,"x-cp20261");
CodePages.D(20269,"x-cp20269");
CodePages.D(20108,"x-IA5-Norwegian");
CodePages.D(20127,"us-ascii");
CodePages.D(20273,"IBM273");
CodePages.D(20277,"IBM277");
CodePages.D(20278,"IBM278");
CodePages.D(20280,"IBM280");
CodePages.D(20284,"IBM284");
CodePages.D(20285,"IBM285");
CodePages.D(20290,"IBM290");
CodePages.D(20297,"IBM297");
CodePages.D(20420,"IBM420");
CodePages.D(20423,"IBM423");
CodePages.D(20424,"IBM424");
CodePages.D(20833,"x-EBCDIC-KoreanExtended");
CodePages.D(20838,"IBM-Thai");
CodePages.D(20866,"koi8-r");
CodePages.D(20871,"IBM871");
CodePages.D(20880,"IBM880");
CodePages.D(20905,"IBM905");
CodePages.D(20924,"IBM00924");
CodePages.D(20932,"EUC-JP");
CodePages.D(20936,"x-cp20936");
CodePages.D(20949,"x-cp20949");
CodePages.D(21025,"cp1025");
CodePages.D(21866,"koi8-u");
CodePages.D(28591,"iso-8859-1");
CodePages.D(28592,"iso-8859-2");
CodePages.D(28593,"iso-8859-3");
CodePages.D(28594,"iso-8859-4");
CodePages.D(28595,"iso-8859-5");
CodePages.D(28596,"iso-8859-6");
CodePages.D(28597,"iso-8859-7");
CodePages.D(28598,"iso-8859-8");
CodePages.D(28599,"iso-8859-9");
CodePages.D(28603,"iso-8859-13");
CodePages.D(28605,"iso-8859-15");
CodePages.D(29001,"x-Europa");
CodePages.D(38598,"iso-8859-8-i");
CodePages.D(50220,"iso-2022-jp");
CodePages.D(50221,"csISO2022JP");
CodePages.D(50222,"iso-2022-jp");
CodePages.D(50225,"iso-2022-kr");
CodePages.D(50227,"x-cp50227");
CodePages.D(51932,"euc-jp");
CodePages.D(51936,"EUC-CN");
CodePages.D(51949,"euc-kr");
CodePages.D(54936,"GB18030");
CodePages.D(52936,"hz-gb-2312");
CodePages.D(57002,"x-iscii-de");
CodePages.D(57003,"x-iscii-be");
CodePages.D(57004,"x-iscii-ta");
CodePages.D(57005,"x-iscii-te");
CodePages.D(57006,"x-iscii-as");
CodePages.D(57007,"x-iscii-or");
CodePages.D(57008,"x-iscii-ka");
CodePages.D(57009,"x-iscii-ma");
CodePages.D(57010,"x-iscii-gu");
CodePages.D(57011,"x-iscii-pa");
CodePages.D(65000,"utf-7");
CodePages.D(65001,"utf-8");
}
} finally {
if (i) {
System.Threading.Monitor.Exit(h);
}
}
}
}
internal class
ColumnIndex {
private LookupTable<string, int>   nodeIndexes=new
LookupTable<string, int>();
private RecordList<IndexNode>   nodes=new
RecordList<IndexNode>();
public ColumnIndex() {
// The root is registered under the empty key with the value nodes.c() had before the Add, which is
// the position the root is then added at.
nodeIndexes.D("",nodes.c());
nodes.Add(new
IndexNode(null));
}
}
internal sealed class
IndexNode {
private string
name=null;
private LookupTable<string, int>   childIndexes=new
LookupTable<string, int>();
private RecordList<IndexEntry>   entries=new
RecordList<IndexEntry>();
public IndexNode(string a) {
name=a;
}
}
internal sealed class
IndexEntry {
public int   Ordinal=0;
public string
Text=null;
public string
Label=null;
}
/// <summary>
/// Collects field strings into Row until EndRow. The first row builds Headers, and later rows are
/// written through Writer. An ImportException while writing is stored in LastError instead of being
/// thrown, so the next row still gets processed.
/// </summary>
internal class
CsvRecordWriter:RowSink {
protected internal ImportRequest   Writer;
protected internal ProviderEventArgs   Headers;
protected internal RowData
Row;
protected internal bool LowercaseNames=true;
private bool
addRowNumbers;
private bool
useColumnNumbers;
private int   rowNumber;
private string   prefix;
private JN   nameMapper;
public ImportException   LastError;
public CsvRecordWriter(ImportRequest   a):this(a,false) {
}
public CsvRecordWriter(ImportRequest
a,bool b):this(a,b,false,(string)null) {
}
/// <summary>
/// b appends a running row-number column, c replaces header names with "Col" plus the position, and
/// d, when not null, is put in front of every header name.
/// </summary>
public CsvRecordWriter(ImportRequest
a,bool b,bool c,string d) {
Writer=a;
Row=new RowData();
rowNumber=0;
addRowNumbers=b;
useColumnNumbers=c;
prefix=d;
}
public virtual void WriteField(string a) {
Row.Add(a);
}
/// <summary>
/// The row number is appended after the fields, so its position equals the field count, which
/// matches the value BuildHeader stores under "rows@next". With 3 fields, the headers are 0, 1 and
/// 2, "rows@next" is 3, and the number goes at position 3. Row is replaced even when writing
/// failed, so the failed row is dropped.
/// </summary>
public virtual void EndRow() {
if (!this.BuildHeader()) {
if (addRowNumbers) {
// Pre-increment, so the first data row gets "1".
Row.Add((rowNumber=rowNumber+1).ToString());
}
try {
ImportRecord   a=Writer.Bo();
a.pC(true);
a.pr(Headers);
a.pt(Row);
Commit(Writer);
} catch (ImportException b) {
LastError=b;
}
}
Row=new RowData();
}
public virtual void Commit(ImportRequest a) {
Writer.Bt();
}
/// <summary>
/// Builds Headers from the current Row on the first call only. Each name goes through these steps
/// in order: lowercasing, nameMapper, the column-number override (which discards the previous
/// steps), then the prefix. "Name" with prefix "x_" becomes "x_name", or "x_Col0" when column
/// numbers are on. It returns true only when the row was consumed as a header. With column numbers
/// on, it returns false, so the first row is also written as data.
/// </summary>
protected internal bool BuildHeader() {
if (Headers == null) {
Headers=new ProviderEventArgs();
int   a=0;
foreach (object o in Row) {
{
string c=o.ToString();
if (LowercaseNames) {
c=c.ToLower();
}
if (nameMapper != null) {
c=nameMapper.K(c);
}
if (useColumnNumbers) {
c="Col"+a;
}
if (prefix != null) {
c=prefix+c;
}
Headers.L((object)c,(object)a++);
}
}
if (addRowNumbers) {
Headers.L("rows@next",(object)a);
}
return !(useColumnNumbers);
}
return false;
}
}
/// <summary>
/// The first row becomes the header map (field value to position) and is sent to the writer once.
/// After that, each row is buffered in pendingRows and written in groups of batchSize.
/// </summary>
internal class
BatchRowWriter:RowSink {
private ImportRequest   writer;
private System.Exception   error;
private RecordList<object>   row;
private RecordList<RecordList<object>>
pendingRows;
private ProviderEventArgs   headers;
private string   delimiter;
private int
mode=0;
private int   batchSize;
private bool
keepEmptyRows;
private bool
headerWritten;
/// <summary>
/// Writes each pending row as its own record and then starts a new, empty list.
/// </summary>
private void FlushRows() {
int   a = 0;
while (a<this.pendingRows.c()) {
writer.Bo().pt(this.pendingRows.L(a));
writer.Bt();
a++;
}
this.pendingRows=new RecordList<RecordList<object>>();
}
/// <summary>
/// Header cells are always stored as they are. Data cells are transformed according to mode:
/// unchanged, passed through ImportHelpers.SN and MJ, or with every delimiter replaced by a comma.
/// Any other mode value adds nothing for that field.
/// </summary>
public void WriteField(string a) {
if (headerWritten) {
if (mode == ModePlain) {
row.Add((object)a);
} else {
if (mode == ModeQuoted) {
row.Add((object)ImportHelpers.MJ(ImportHelpers.SN(a, delimiter)));
} else if (mode == ModeReplace) {
row.Add((object)a.Replace(delimiter, ","));
}
}
} else {
row.Add((object)a);
}
}
/// <summary>
/// A row with no fields is skipped unless keepEmptyRows is set. On failure, the exception is
/// wrapped into error, the row is cleared, and the original exception is rethrown.
/// </summary>
public void EndRow() {
try {
if (!(headerWritten)) {
headers=new ProviderEventArgs();
int   a=0;
while (a<row.c()) {
headers.L(row.L(a), (object)a);
a++;
}
writer.Bo().pC(true);
writer.Bo().pr(headers);
headerWritten=true;
} else {
if (row.c() > 0 || keepEmptyRows) {
this.pendingRows.Add(row);
// A flush happens only when the count equals batchSize exactly. With a batchSize of 100, the 100th
// buffered row triggers it, and with 0 the count, which is at least 1 after the Add, never
// matches.
if (this.pendingRows.c() == batchSize) {
FlushRows();
}
}
}
row=new RecordList<object>();
} catch (System.Exception b) {
this.error=new
ImportException("CSVHandler",ImportHelpers.oV(b));
row=new RecordList<object>();
throw;
}
}
public static int
ModePlain = 0;
public static int
ModeQuoted = 1;
public static int
ModeReplace=2;
}
/// <summary>
/// States: 0 line start, 1 field start, 2 unquoted text, 3 after a closing quote, 4 matching the
/// rest of the field delimiter, 5 inside quotes, 6 a quote seen inside quotes, 7 comment, 8 after
/// the escape char, 9 matching the row delimiter.
/// </summary>
internal class
CsvParser:TextParser,ICharSink {
public readonly
string FieldDelimiter;
private readonly
string   rowDelimiter;
/// <summary>
/// -1 means unlimited. Otherwise, characters beyond the limit are dropped without error, but
/// parsing goes on.
/// </summary>
public int
MaxFieldLength = -1;
private int   delimiterIndex;
private int   state=0;
private int   rowDelimiterIndex;
private bool   inComment=false;
private bool   wasQuoted;
private bool   preserveWhitespace=false;
private bool   commentsEnabled=true;
private bool   validated=false;
private bool   skipFieldDelimiter=false;
private bool   skipRowDelimiter=false;
private bool   rowStarted;
private char   lastChar;
private RowSink   sink = null;
private CharBuffer   buffer=new CharBuffer();
private int   contentLength=0;
private char   quoteChar;
private char   escapeChar;
public CsvParser(RowSink
c,string d,bool f):this(c,d,f,(string)null) {
}
/// <summary>
/// The field delimiter falls back to a comma when ImportHelpers.dG(d) holds. f true turns
/// whitespace trimming on. A null row delimiter means that either CR or LF ends a line.
/// </summary>
public CsvParser(RowSink
c,string d,bool f,string g) {
if (ImportHelpers.dG(d)) {
d=",";
}
this.FieldDelimiter=d;
rowDelimiter=ImportHelpers.dG(g) ? null : g;
sink=c;
preserveWhitespace=!(f);
quoteChar='"';
escapeChar='\0';
validated=false;
Reset();
}
public void SetCommentsEnabled(bool c) {
commentsEnabled=c;
}
public void SetQuoteChar(char c) {
quoteChar=c;
}
public void SetEscapeChar(char c) {
escapeChar=c;
}
public bool HasEscapeChar() {
return !(escapeChar == '\0');
}
public void AppendChar(char c) {
if (MaxFieldLength == -1 || buffer.y() < MaxFieldLength) {
buffer.pI(c);
}
}
public void SetSink(RowSink c) {
sink=c;
}
/// <summary>
/// Delimiter validation runs lazily on the first parse call instead of in the constructor.
/// </summary>
public void ParseText(string c) {
if (!(validated)) {
this.ValidateDelimiters();
}
int d=0;
while (d<c.Length) {
this.ProcessChar(c[d]);
d++;
}
}
public void ParseCharArray(char[] c) {
if (!(validated)) {
this.ValidateDelimiters();
}
ParseCharRange(c, 0, c.Length);
}
public void ParseCharRange(char[] c,int d,int f) {
if (!(validated)) {
this.ValidateDelimiters();
}
int   g=0;
while (g<f) {
this.ProcessChar(c[d + g]);
g++;
}
}
public void Reset() {
state=0;
rowStarted=false;
ClearField();
}
/// <summary>
/// If a row is still open, it is closed by feeding the row delimiter and then '\n'. Being still
/// inside quotes afterwards means a quote was never closed, so input like a,"b throws here.
/// </summary>
public void Finish() {
if (state != 0) {
if (!ImportHelpers.dG(rowDelimiter)) {
ParseText(rowDelimiter);
}
this.ProcessChar('\n');
}
if (state == 5) {
throw new System.Exception("The format for the csv file is not correct.");
}
Reset();
}
/// <summary>
/// The parser commits to a delimiter on its first character, so neither delimiter may be a prefix
/// of the other: "," with ",\n" is rejected.
/// </summary>
private void ValidateDelimiters() {
if (this.FieldDelimiter != null && rowDelimiter != null) {
if (this.FieldDelimiter.StartsWith(rowDelimiter)) {
string   c="CSVParser";
throw new ImportException(c,"Row delimiter \'"+rowDelimiter+"\' cannot be a prefix of field delimiter \'"+this.FieldDelimiter+"\'");
}
if (rowDelimiter.StartsWith(this.FieldDelimiter)) {
throw new
ImportException("CSVParser","Field delimiter \'"+this.FieldDelimiter+"\' cannot be a prefix of row delimiter \'"+rowDelimiter+"\'");
}
}
validated=true;
}
private void
SetState(int c) {
state=c;
}
private void ClearField() {
buffer.S(0);
contentLength=0;
delimiterIndex=0;
rowDelimiterIndex=0;
wasQuoted=false;
}
/// <summary>
/// Quoted fields keep their full buffer. Unquoted fields are cut to contentLength when trimming is
/// on. Leading whitespace was already skipped in state 1, so both ends end up trimmed.
/// </summary>
private void EmitField(bool c,bool d) {
if (c) {
EmitValue(false);
} else {
EmitValue(!d);
}
}
/// <summary>
/// contentLength is the buffer length just after the last non-whitespace character, so "ab  " gives
/// 2 and the value "ab".
/// </summary>
private void EmitValue(bool c) {
if (sink != null) {
string   d="";
if (c) {
int   f=System.Math.Min(contentLength,buffer.y());
if (f > 0) {
d=StringHelper.U(buffer, 0, f);
}
} else {
d=buffer.ToString();
}
sink.WriteField(d);
}
ClearField();
}
/// <summary>
/// rowStarted is cleared only by Reset, so '#' comments are recognised only on lines before the
/// first record ends.
/// </summary>
private void EndRecord(char c) {
rowStarted=true;
if (sink != null) {
sink.EndRow();
}
lastChar=c;
this.SetState(0);
}
private void ProcessChar(char c) {
int   d=0;
int   f=0;
int   g=state;
switch (g) {
case 0:
// After a record ends, lastChar holds its terminator. An LF right after a CR is swallowed as one
// line end, while a doubled CR or LF produces an EndRow with no fields.
if (lastChar == '\r' && c == '\n') {
} else {
if (lastChar == '\r' && c == '\r') {
EndRecord(c);
} else {
if (lastChar == '\n' && c == '\n') {
EndRecord(c);
} else {
if (commentsEnabled && !rowStarted && c == '#') {
this.SetState(7);
} else {
this.SetState(1);
this.ProcessChar(c);
}
}
}
}
break;
case 1:
// Only the delimiter's first character is checked here. State 4 checks the rest.
if (!(this.skipFieldDelimiter) && c == this.FieldDelimiter[0]) {
this.SetState(4);
delimiterIndex=1;
} else {
if (!(skipRowDelimiter) && this.IsRowDelimiterStart(c)) {
this.SetState(9);
this.ProcessChar(c);
} else {
// With trimming off, leading whitespace starts an unquoted field. With trimming on, it is ignored
// and the state stays at 1.
if (preserveWhitespace && this.IsWhiteSpace(c)) {
wasQuoted=false;
this.SetState(2);
this.ProcessChar(c);
} else if (!this.IsWhiteSpace(c)) {
// A quote opens a quoted field only as the first non-whitespace character. A quote later in a
// field is ordinary text.
if (this.HasQuoteChar() && c == quoteChar) {
wasQuoted=true;
this.SetState(5);
} else {
this.SetState(2);
this.ProcessChar(c);
}
}
}
}
break;
case 2:
if (!(this.skipFieldDelimiter) && c == this.FieldDelimiter[0]) {
this.SetState(4);
delimiterIndex=1;
} else {
if (!(skipRowDelimiter) && this.IsRowDelimiterStart(c)) {
this.SetState(9);
this.ProcessChar(c);
} else {
AppendChar(c);
if (!this.IsWhiteSpace(c)) {
// Only non-whitespace characters advance contentLength, which is what gives the right-trim.
contentLength=buffer.y();
}
}
}
break;
case 5:
// With an escape char, a quote closes the field directly and escaping goes through state 8.
// Without one, a quote goes to state 6 to check for a doubled quote.
if (this.HasEscapeChar()) {
if (c == escapeChar) {
this.SetState(8);
} else if (c == quoteChar) {
wasQuoted=true;
this.SetState(3);
} else {
AppendChar(c);
}
} else if (c == quoteChar) {
this.SetState(6);
} else {
AppendChar(c);
}
break;
case 6:
// A doubled quote stays inside the field as one quote, so "a""b" yields a"b.
if (c == quoteChar) {
AppendChar(c);
this.SetState(5);
} else {
wasQuoted=true;
this.SetState(3);
this.ProcessChar(c);
}
break;
case 8:
// The escape char is kept for anything but a quote: with a backslash as the escape char, \" gives
// a quote and \x gives \x.
if (c != quoteChar) {
AppendChar(escapeChar);
}
AppendChar(c);
this.SetState(5);
break;
case 3:
// Characters between a closing quote and the next delimiter are discarded, so "ab"cd, yields ab.
if (c == this.FieldDelimiter[0]) {
this.SetState(4);
delimiterIndex=1;
} else {
if (this.IsRowDelimiterStart(c)) {
this.SetState(9);
this.ProcessChar(c);
}
}
break;
case 4:
// The field is emitted on the character after the whole delimiter has matched. On a mismatch, the
// matched prefix is replayed as text, with skipFieldDelimiter set so that its first character is
// not taken as a delimiter start again. With "||", the input |x gives the text |x.
if (delimiterIndex >= this.FieldDelimiter.Length) {
EmitField(wasQuoted, preserveWhitespace);
this.SetState(1);
this.ProcessChar(c);
this.skipFieldDelimiter=false;
} else {
if (c != this.FieldDelimiter[delimiterIndex]) {
d=delimiterIndex;
delimiterIndex=0;
this.skipFieldDelimiter=true;
this.SetState(2);
f=0;
while (f<d) {
this.ProcessChar(this.FieldDelimiter[f]);
this.skipFieldDelimiter=false;
f++;
}
this.ProcessChar(c);
} else {
delimiterIndex++;
}
}
break;
case 7:
// Comment characters are ignored until the start of a row delimiter.
inComment=true;
if (this.IsRowDelimiterStart(c)) {
this.SetState(9);
this.ProcessChar(c);
}
break;
case 9:
lastChar=c;
// A default or single-character delimiter ends the line at once, and a CR LF pair is then merged
// in state 0 through lastChar.
if (ImportHelpers.dG(rowDelimiter) || rowDelimiter.Length == 1) {
this.EndLine(c);
} else {
if (rowDelimiterIndex > rowDelimiter.Length) {
this.EndLine(c);
lastChar='\0';
this.ProcessChar(c);
}
if (rowDelimiter[rowDelimiterIndex] == c) {
rowDelimiterIndex++;
if (rowDelimiterIndex == rowDelimiter.Length) {
this.EndLine(c);
lastChar='\0';
}
} else if (inComment) {
rowDelimiterIndex=0;
this.SetState(7);
this.ProcessChar(c);
} else {
// The row delimiter broke off partway. Its matched prefix is replayed as field text with both
// delimiter matches suppressed.
d=rowDelimiterIndex;
rowDelimiterIndex=0;
skipRowDelimiter=true;
this.skipFieldDelimiter=true;
inComment=false;
this.SetState(2);
f=0;
while (f<d) {
this.ProcessChar(rowDelimiter[f]);
skipRowDelimiter=false;
this.skipFieldDelimiter=false;
f++;
}
this.ProcessChar(c);
}
}
break;
}
}
/// <summary>
/// A comment line produces no fields and no EndRow, only a cleared buffer.
/// </summary>
private void EndLine(char c) {
if (!(inComment)) {
EmitField(wasQuoted, preserveWhitespace);
EndRecord(c);
} else {
ClearField();
}
this.SetState(0);
inComment=false;
this.skipFieldDelimiter=false;
}
private bool HasQuoteChar() {
return
!(quoteChar == '\0');
}
private bool IsRowDelimiterStart(char c) {
return rowDelimiter != null ? c == rowDelimiter[0] : c == '\r' || c == '\n';
}
private bool IsWhiteSpace(char c) {
return char.IsWhiteSpace(c);
}
public void WriteChars(char[] c,int d,int f) {
ParseCharRange(c, d, f);
}
}
/// <summary>
/// Cuts the characters of each line into fields of fixed widths. CR or LF ends a record, and
/// characters beyond the last width are ignored.
/// </summary>
internal class
FixedWidthParser:TextParser {
private int
fieldIndex = 0;
private readonly
RowSink sink;
private readonly int[]   widths;
private readonly
CharBuffer   buffer;
private bool
recordEnded = false;
private bool   trimValues;
public void ParseCharArray(char[] p) {
ParseCharRange(p, 0, p.Length);
}
public void ParseCharRange(char[] chars,int start,int count) {
int   index=start;
while (index<start + count) {
ProcessChar(chars[index]);
index++;
}
}
public void Reset() {
buffer.S(0);
fieldIndex=0;
recordEnded=false;
}
/// <summary>
/// Emits a pending field and ends the record when the last line had no line break.
/// </summary>
public void Finish() {
if (buffer.y() > 0) {
this.EmitField();
}
if (!(recordEnded)) {
EndRecord();
}
}
private void EmitField() {
string   value=buffer.ToString();
if (trimValues) {
value=value.Trim();
}
sink.WriteField(value);
buffer.S(0);
fieldIndex++;
}
private void EmitEmptyField() {
sink.WriteField(null);
fieldIndex++;
}
private void EndRecord() {
sink.EndRow();
fieldIndex=0;
recordEnded=true;
}
/// <summary>
/// With widths {2,3} and the input abcde followed by LF, 'c' finds the buffer full at 2, so "ab" is
/// emitted and 'c' starts the next field. The LF then emits "cde" and ends the record. A width of 0
/// emits a null field and the character moves on to the next field. Once recordEnded is set, a
/// further CR or LF is ignored.
/// </summary>
private void ProcessChar(char a) {
if (a != '\n' && a != '\r') {
if (fieldIndex < widths.Length) {
recordEnded=false;
if (widths[fieldIndex] == 0) {
this.EmitEmptyField();
if (fieldIndex < widths.Length) {
buffer.pI(a);
}
} else {
if (buffer.y() < widths[fieldIndex]) {
buffer.pI(a);
} else {
this.EmitField();
if (fieldIndex < widths.Length) {
buffer.pI(a);
}
}
}
}
} else if (!(recordEnded)) {
if (fieldIndex < widths.Length) {
this.EmitField();
}
EndRecord();
}
}
}
internal class
CryptoHelper {
/// <summary>
/// a must be at most 16 characters and is padded with spaces to exactly 16. Errors are rethrown as
/// a new exception that carries only the original message.
/// </summary>
public static string EncryptWithKey(string a,byte[] b) {
if (a.Length > 16) {
throw new
System.Exception("The password of encrypt should be less than 16 bit.");
}
if (a.Length < 16) {
a=PadRight(a, ' ', 16);
}
try {
ProtocolSelector   c=new
ProtocolSelector();
byte[] d=ImportHelpers.PA(a, "utf-8");
c.v(d, 0, d.Length);
c.w(1);
c.K(0);
c.m(b);
c.i();
byte[] e = c.L();
return ImportHelpers.Ma(e);
} catch (System.Exception f) {
throw new
System.Exception("Unable to decrypt value: " +f.Message);
}
}
public static byte[] DecryptBytes(string a,string b) {
if (a.Length > 16) {
throw new
System.Exception("The password of decrypt should be less than 16 bit.");
}
if (a.Length < 16) {
a=PadRight(a, ' ', 16);
}
try {
ProtocolSelector   c=new
ProtocolSelector();
c.w(1);
c.K(0);
c.T(a);
c.m(ImportHelpers.Mp(b));
c.m();
byte[] d=c.L();
return
d;
} catch (System.Exception e) {
throw new
System.Exception("Unable to decrypt value: " + e.Message);
}
}
/// <summary>
/// Uses DPAPI through ProtectedData. b is UTF-8 encoded as extra entropy, and c chooses machine
/// scope over current-user scope. UnprotectData needs the same b and c to read the Base64 result
/// back.
/// </summary>
public static string ProtectData(string a,string b,bool c) {
try {
byte[] d=System.Text.Encoding.UTF8.GetBytes(a);
byte[] e=System.Text.Encoding.UTF8.GetBytes(b);
byte[] f=System.Security.Cryptography.ProtectedData.Protect(d, e, c ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
return
System.Convert.ToBase64String(f);
} catch (System.Exception g) {
throw new
System.Exception("Unable to encrypt value: "+g.Message);
}
}
public static string UnprotectData(string a,string b,bool c) {
try {
byte[] d=System.Convert.FromBase64String(a);
byte[] e=System.Text.Encoding.UTF8.GetBytes(b);
byte[] f=System.Security.Cryptography.ProtectedData.Unprotect(d, e, c ? System.Security.Cryptography.DataProtectionScope.LocalMachine : System.Security.Cryptography.DataProtectionScope.CurrentUser);
return System.Text.Encoding.UTF8.GetString(f);
} catch (System.Exception g) {
throw new
System.Exception("Unable to encrypt value: "+g.Message);
}
}
/// <summary>
/// Appends b until the length reaches c, and never truncates: "abc" padded with ' ' to 5 gives "abc
/// ".
/// </summary>
public static string PadRight(string a,char b,int c) {
string d=a;
int   e=a.Length;
while (e<c) {
d=d+b;
e++;
}
return d;
}
public static byte[] ComputeHash(string a,byte[] b) {
try {
KeyExchangeConfig   c=new
KeyExchangeConfig();
// Hyphenated names such as "SHA-256" are turned into "SHA256". Any other name is passed on
// unchanged, and any failure comes out as a CryptoException.
if (ImportHelpers.Cr(a, "SHA-1")) {
a="SHA1";
} else if (ImportHelpers.Cr(a, "SHA-256")) {
a="SHA256";
} else if (ImportHelpers.Cr(a, "SHA-384")) {
a="SHA384";
} else if (ImportHelpers.Cr(a, "SHA-512")) {
a="SHA512";
}
c.i(false);
c.m(a);
c.K(b);
c.h();
byte[] d = c.K();
return d;
} catch (System.Exception e) {
throw new CryptoException(e);
}
}
private static RecordLayer   recordLayer=new
RecordLayer();
public CryptoHelper() {
}
}
}
