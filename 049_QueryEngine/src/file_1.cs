/*
 * Utility types that support the query engine: a byte buffer wrapper, a string list, a string
 * holder, a glob-style wildcard matcher, a tokenizer, time conversions and a file handle.
 * ByteBuilder2 and StringList hand their storage work to a private collection field and mostly
 * return 0 as a status code. StringTokenizer derives from ListEnumerator and overrides HasMore and
 * Next, so callers can consume tokens through the base enumerator interface. FileHandle routes
 * each operation to a FileInfo for ordinary paths or to an ArchiveEntry for over-long paths. It
 * converts timestamps through TimeConverter.
 */
using System;
namespace QueryEngine {
/// <summary>
/// Wraps one ByteBuilder; null input to SetBytes or SetRange falls through to Clear instead of
/// reaching the buffer.
/// </summary>
sealed class ByteBuilder2 {
private ByteBuilder buffer;
public ByteBuilder2() {
this.buffer = new ByteBuilder();
}
public int AppendBytes(byte[] b) {
int c;
if(b != null) {
this.buffer.B(b);
}
c = 0;
return c;
}
/// <summary>
/// Only a positive count reaches the buffer; zero or negative counts leave it unchanged and still
/// return 0.
/// </summary>
public int AppendRange(byte[] b, int c) {
int d;
if(c > 0) {
this.buffer.a(b, 0, c);
}
d = 0;
return d;
}
public int SetBytes(byte[] b) {
int c;
if(b == null) {
c = this.Clear();
} else {
this.buffer.O(b);
c = 0;
}
return c;
}
public int SetRange(byte[] b, int c) {
int d;
if(b == null) {
d = this.Clear();
} else {
// A negative count leaves the contents as they were, yet the method still reports 0.
if(c >= 0) {
this.buffer.S(b, c);
}
d = 0;
}
return d;
}
public int AppendChar(char b) {
this.buffer.p((byte) b);
int c = 0;
return c;
}
public int AppendByte(byte b) {
this.buffer.p(b);
int c = 0;
return c;
}
public int CopyRange(int b, int c) {
this.buffer.O(this.buffer.rb(b, c));
int d = 0;
return d;
}
public bool ContentEquals(string b) {
bool c;
// A null argument is compared as "", and string.Equals compares ordinally and case-sensitively.
if(b == null) {
b = "";
}
c = this.GetText().Equals(b);
return c;
}
public string GetText() {
string b = AsciiBytes.ue(this.buffer.C());
return b;
}
public byte[] GetBytes() {
byte[] b = this.buffer.C();
return b;
}
public byte[] GetRawBytes() {
byte[] b = this.buffer.q();
return b;
}
public int Clear() {
this.buffer.p();
int b = 0;
return b;
}
public int Length() {
int b = this.buffer.S();
return b;
}
public byte[] GetBytesAt(int b) {
byte[] c;
// Indexes outside [0, Length) yield null without touching the buffer.
if(b < 0 || b >= this.Length()) {
c = null;
} else {
c = this.buffer.nO(b);
}
return c;
}
public char CharAt(int b) {
char c;
// An index at or past the length yields '\0' rather than reading the buffer.
if(b >= this.buffer.S()) {
c = '\0';
} else {
c = (char) this.buffer.nn(b);
}
return c;
}
/// <summary>
/// Equal length is a no-op, a longer buffer is cut back through CopyRange(0, b), and a shorter one
/// gets spaces; for length 3 and b = 6, three spaces are appended.
/// </summary>
public int PadTo(int b) {
int c;
int d;
if(this.buffer.S() == b) {
d = 0;
} else {
if(this.buffer.S() > b) {
d = this.CopyRange(0, b);
} else {
c = this.buffer.S();
while(c < b) {
this.AppendChar(' ');
c++;
}
d = 0;
}
}
return d;
}
public void SetLength(int b) {
if(this.buffer.S() == b) {
} else {
if(this.buffer.S() > b) {
this.buffer.g(b);
} else {
// Growth appends b minus the current length zero bytes, because new byte[] is zero-filled; for
// length 2 and b = 5, three zero bytes are added.
this.buffer.B(new byte[(b - this.buffer.S())]);
}
}
}
public int Truncate(int b) {
int c;
// The requested length is clamped to the current length before the buffer call.
if(b > this.buffer.S()) {
b = this.buffer.S();
}
this.buffer.O(this.buffer.nO(b));
c = 0;
return c;
}
public override bool Equals(Object b) {
bool c;
// A string argument is compared by content; anything else falls back to Object.Equals reference
// equality, while GetHashCode stays identity-based.
if(b is string) {
c = this.ContentEquals((string) b);
} else {
c = base.Equals(b);
}
return c;
}
public override int GetHashCode() {
int b = base.GetHashCode();
return b;
}
}
/// <summary>
/// Holds its entries in a LinkCollection. GetItem maps an out-of-range index or a null entry to "".
/// </summary>
sealed class StringList {
public string GetItem(int b) {
string c;
if(b < 0 || b >= this.items.u()) {
c = "";
} else {
if(this.items.R(b) == null) {
c = "";
} else {
c = this.items.R(b).ToString();
}
}
return c;
}
public int Add(string b) {
this.items.h(b);
int c = 0;
return c;
}
public int DeleteAt(int b) {
this.items.L(b);
int c = 0;
return c;
}
public int SetItem(int b, string c) {
this.items.O(c, b);
int d = 0;
return d;
}
public int Count() {
int b = this.items.u();
return b;
}
public void Clear() {
this.items.L(0);
}
/// <summary>
/// Any parse failure, whether non-numeric text or an overflow, yields 0, so "0" and "abc" give the
/// same result.
/// </summary>
public int GetInt(int b) {
int c = 0;
try {
c = int.Parse(this.GetItem(b));
} catch(Exception) {
return 0;
}
return c;
}
public int IndexOf(string b) {
int c = this.items.IndexOf(b);
return c;
}
public int TryRemoveAt(int b) {
int c;
// The bounds check makes an out-of-range index a silent no-op.
if(b >= 0 && b < this.items.u()) {
this.items.v(b);
}
c = 0;
return c;
}
public string[] ToArray() {
string[] b = (string[]) this.items.ToArray(typeof(string));
return b;
}
/// <summary>
/// Joins with bare commas inside brackets: items "a" and "b" give "[a,b]", and an empty list gives
/// "[]".
/// </summary>
public override string ToString() {
System.Text.StringBuilder b = new System.Text.StringBuilder("[");
int c;
string d;
if(this.items.u() > 0) {
b.Append(this.items.R(0).ToString());
c = 1;
while(c < this.items.u()) {
b.Append(",");
b.Append(this.items.R(c).ToString());
c++;
}
}
b.Append("]");
d = b.ToString();
return d;
}
private LinkCollection items = new LinkCollection();
}
sealed class TextBuffer {
public int Length() {
int b = this.text.Length;
return b;
}
public int Clear() {
this.text = "";
int b = 0;
return b;
}
public string GetText() {
string b = this.text;
return b;
}
public int SetText(string b) {
// The stored text is never null, so Length and GetText need no null check.
this.text = (b == null) ? ("") : (b);
int c = 0;
return c;
}
private string text = "";
}
/// <summary>
/// Glob matching of text (first argument) against a pattern (second): '*' matches any run, '?' one
/// char, '[...]' a set with ranges, and '\\' escapes the next char.
/// </summary>
sealed class Wildcard {
public static bool IsMatch(string b, string c) {
bool d = Wildcard.MatchesAt(b.ToCharArray(), 0, c.ToCharArray(), 0);
return d;
}
public static bool IsMatchIgnoreCase(string b, string c, bool d) {
bool e = Wildcard.MatchesAtCase(b.ToCharArray(), 0, c.ToCharArray(), 0, d);
return e;
}
public static bool MatchesAt(char[] b, int c, char[] d, int e) {
bool f = Wildcard.MatchesAtCase(b, c, d, e, false);
return f;
}
/// <summary>
/// b and c are the text and its position, d and e the pattern and its position, and f turns on
/// case-insensitive comparison of literal chars only; bracket sets always compare exactly.
/// </summary>
public static bool MatchesAtCase(char[] b, int c, char[] d, int e, bool f) {
char i;
char j;
char k;
bool l;
while(true) {
if(d.Length == e) {
l = (b.Length == c) ? (true) : (false);
break;
}
if(b.Length == c && d[e] != '*') {
l = false;
break;
}
// A trailing '*' matches the rest outright. Otherwise the remaining pattern is tried recursively
// at every text position, including the end; for "a*c" against "abc", it fails at 1 and succeeds
// at 2.
if(d[e] == '*') {
e++;
if(d.Length == e) {
l = true;
break;
}
while(true) {
if(Wildcard.MatchesAtCase(b, c, d, e, f)) {
return true;
}
if(b.Length == c) {
return false;
}
c++;
}
}
if(d[e] == '?') {
e++;
c++;
} else {
// A range may run in either direction, so both [a-z] and [z-a] accept 'm'.
if(d[e] == '[') {
e++;
while(true) {
// The length check comes before indexing, so an unclosed bracket with no hit fails the match.
if(d.Length != e && d[e] != ']') {
if(d[e] == b[c]) {
break;
}
if((e + 1) < d.Length && d[(e + 1)] == '-') {
if(d.Length <= (e + 2)) {
return false;
}
i = d[(e + 2)];
if(d[e] <= b[c] && i >= b[c]) {
break;
}
if(d[e] >= b[c] && i <= b[c]) {
break;
}
e += 2;
}
} else {
return false;
}
e++;
}
// After a hit, e skips to the closing ']'; if the pattern ends first, e is stepped back so the
// following increment leaves it exactly at the end.
while(d.Length == e || d[e] != ']') {
if(d.Length == e) {
e--;
break;
}
e++;
}
e++;
c++;
} else {
// A backslash makes the next pattern char literal; a trailing backslash fails the match.
if(d[e] == '\\') {
e++;
if(d.Length == e) {
l = false;
break;
}
}
j = d[e];
k = b[c];
// Both sides are uppercased with the invariant culture, so the result does not depend on the
// current locale.
if(f) {
j = char.ToUpper(j, System.Globalization.CultureInfo.InvariantCulture);
k = char.ToUpper(k, System.Globalization.CultureInfo.InvariantCulture);
}
if(j != k) {
l = false;
break;
}
e++;
c++;
}
}
}
return l;
}
}
/// <summary>
/// While items is null, HasMore is false and Next throws NoMoreItemsException.
/// </summary>
internal class ListEnumerator {
private int index;
private System.Collections.ArrayList items;
internal ListEnumerator() {
this.index = 0;
this.items = null;
}
public virtual object Next() {
object c;
if(this.items == null || this.index > this.items.Count) {
throw new NoMoreItemsException();
}
c = this.items[this.index++];
return c;
}
public virtual bool HasMore() {
bool c;
if(this.items != null && this.index < this.items.Count) {
c = true;
} else {
c = false;
}
return c;
}
}
sealed class StringTokenizer : ListEnumerator {
/// <summary>
/// position is the scan index, newPosition caches the start found by HasMoreTokens (-1 means none),
/// and maxPosition is the text length.
/// </summary>
private int position;
private int newPosition;
private int maxPosition;
private string text;
private string delimiters;
private bool returnDelims;
private bool delimsChanged;
private bool handleQuotes;
private char maxDelimChar;
public void SetIncludeDelimiter(bool d) {
// When false, SkipDelimiters returns its start unchanged and ReadToken moves one past the scan
// end.
this.skipDelimiters = d;
}
private bool skipDelimiters = true;
internal StringTokenizer() {
this.Reset();
}
public void Reset() {
this.text = "";
this.position = 0;
this.newPosition = -1;
this.delimsChanged = false;
this.maxPosition = 0;
// The default delimiters are space, tab, newline, carriage return and form feed.
this.delimiters = " \t\n\r\u000C";
this.returnDelims = false;
this.skipDelimiters = true;
this.handleQuotes = false;
}
/// <summary>
/// Unlike Reset, this keeps the current skipDelimiters and handleQuotes settings.
/// </summary>
public void SetSource(string d, string e) {
this.position = 0;
this.newPosition = -1;
this.delimsChanged = false;
this.text = d;
this.maxPosition = this.text.Length;
this.delimiters = e;
this.returnDelims = false;
this.SetMaxDelimChar();
}
public string NextToken() {
string d = this.ReadToken();
return d;
}
/// <summary>
/// Records the highest delimiter char so any char above it is rejected without IndexOf; with " \t"
/// the maximum is ' ', so 'a' is rejected at once.
/// </summary>
private void SetMaxDelimChar() {
if(this.delimiters == null) {
this.maxDelimChar = '\0';
} else {
char d = '\0';
int e = 0;
while(e < this.delimiters.Length) {
char f = this.delimiters[e];
if(d < f) {
d = f;
}
e++;
}
this.maxDelimChar = d;
}
}
internal StringTokenizer(string d, string e, bool f) {
this.position = 0;
this.newPosition = -1;
this.delimsChanged = false;
this.text = d;
this.maxPosition = d.Length;
this.delimiters = e;
this.returnDelims = f;
this.SetMaxDelimChar();
this.skipDelimiters = true;
this.handleQuotes = false;
}
private int SkipDelimiters(int d) {
int e;
char f;
if(this.delimiters == null) {
this.delimiters = "";
}
e = d;
if(!this.skipDelimiters) {
return e;
}
// With returnDelims set, the loop never runs, so delimiters are left for ScanToken to return as
// tokens.
while(!this.returnDelims && e < this.maxPosition) {
f = this.text[e];
if(f > this.maxDelimChar || this.delimiters.IndexOf(f) < 0) {
break;
}
e++;
}
return e;
}
/// <summary>
/// d must point at the opening quote. A backslash skips the following char, and the result is just
/// past the closing quote; an unclosed quote scans to maxPosition or beyond.
/// </summary>
private int SkipQuoted(int d) {
char e = this.text[d];
d++;
while(d < this.maxPosition) {
char f = this.text[d];
if(f != '\\') {
if(f == e) {
d++;
break;
}
} else {
d++;
}
d++;
}
return d;
}
private int ScanToken(int d) {
int e = d;
char f;
while(e < this.maxPosition) {
f = this.text[e];
if(this.handleQuotes && (f == '\"' || f == '\'')) {
e = this.SkipQuoted(e);
if(e >= this.maxPosition) {
break;
}
}
if(f <= this.maxDelimChar && this.delimiters.IndexOf(f) >= 0) {
break;
}
e++;
}
// With returnDelims on and no token chars scanned, the single delimiter at d becomes its own
// one-char token.
if(this.returnDelims && d == e) {
f = this.text[e];
if(f <= this.maxDelimChar && this.delimiters.IndexOf(f) >= 0) {
e++;
}
}
return e;
}
public bool HasMoreTokens() {
// Caches the skip result so the next ReadToken can start from it without scanning again.
this.newPosition = this.SkipDelimiters(this.position);
bool d = this.newPosition < this.maxPosition;
return d;
}
public string ReadToken() {
// The cached start is used once and only if the delimiters are unchanged; otherwise the delimiters
// are skipped again from position.
this.position = (this.newPosition >= 0 && !this.delimsChanged) ? (this.newPosition) : (this.SkipDelimiters(this.position));
this.delimsChanged = false;
this.newPosition = -1;
string e;
int d;
// At end of text an empty string is returned instead of an exception.
if(this.position >= this.maxPosition) {
e = "";
} else {
d = this.position;
this.position = this.ScanToken(this.position);
if(!this.skipDelimiters) {
this.position++;
e = AsciiBytes.rN(this.text, d, (this.position - 1));
} else {
e = AsciiBytes.rN(this.text, d, this.position);
}
}
return e;
}
public override bool HasMore() {
bool d = this.HasMoreTokens();
return d;
}
public override object Next() {
object d = this.ReadToken();
return d;
}
}
sealed class SystemUtil {
internal static long UnixTimeMillis() {
// The constant is the DateTime tick count at the Unix epoch; dividing by 10000 ticks per
// millisecond gives Unix milliseconds.
long b = (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
return b;
}
internal static void CopyArray(Array b, int c, Array d, int e, int f) {
// A zero or negative count returns before Array.Copy is called.
if(f <= 0) {
return ;
}
Array.Copy(b, c, d, e, f);
}
}
sealed class TimeConverter {
private static long epochOffsetMillis;
static TimeConverter() {
DateTime b = new DateTime(1970, 1, 1);
DateTime c = new DateTime(1, 1, 1);
// Milliseconds from DateTime's year-1 origin to the Unix epoch, used by both conversions below.
TimeConverter.epochOffsetMillis = (b - c).Ticks / 10000L;
}
/// <summary>
/// Treats the input as local DateTime ticks and returns milliseconds since the Unix epoch in UTC,
/// despite the name.
/// </summary>
public static long ToUtcTicks(long b) {
long c;
DateTime d = new DateTime(b);
d = d.ToUniversalTime();
c = d.Ticks / 10000L - TimeConverter.epochOffsetMillis;
return c;
}
/// <summary>
/// Inverse of ToUtcTicks: Unix milliseconds in, local DateTime ticks out.
/// </summary>
public static long ToLocalTicks(long b) {
long c;
DateTime d = new DateTime((b + TimeConverter.epochOffsetMillis) * 10000L);
d = d.ToLocalTime();
c = d.Ticks;
return c;
}
}
/// <summary>
/// Backed by an ArchiveEntry when the full path is too long and by a FileInfo otherwise. A failed
/// or empty path leaves both null and stores pathError, which Create and GetFullPath throw later.
/// </summary>
sealed class FileHandle {
private string path;
private System.IO.FileNotFoundException pathError = null;
private System.IO.FileInfo fileInfo = null;
private ArchiveEntry entry = null;
internal FileHandle(string b) {
this.path = b;
if(b.Equals("")) {
this.fileInfo = null;
this.pathError = new System.IO.FileNotFoundException("File path is empty.");
} else {
try {
if(FileHandle.IsPathTooLong(b)) {
this.entry = new ArchiveEntry(b);
} else {
this.fileInfo = new System.IO.FileInfo(b);
}
} catch(Exception c) {
this.fileInfo = null;
this.pathError = new System.IO.FileNotFoundException(("File " + (b + (" not found. Error: " + c.Message))));
}
}
}
public static bool IsPathTooLong(string b) {
bool c;
try {
// Full paths longer than 247 chars, or ones that raise PathTooLongException, count as too long;
// other exceptions propagate to the caller.
if(System.IO.Path.GetFullPath(b).Length > 247) {
c = true;
} else {
c = false;
}
} catch(System.IO.PathTooLongException) {
c = true;
}
return c;
}
internal FileHandle(string b, string c) : this(FileHandle.CombinePath(b, c)) {
}
private static string CombinePath(string b, string c) {
string d;
// Two empty parts stay "", so the constructor records its empty-path error.
if(b.Equals("") && c.Equals("")) {
d = "";
} else {
d = System.IO.Path.Combine(b, c);
}
return d;
}
public void SetAttributes(System.IO.FileAttributes b) {
if(this.entry != null) {
this.entry.k(b);
} else {
if(this.fileInfo != null) {
this.fileInfo.Attributes = b;
}
}
}
public System.IO.FileAttributes GetAttributes() {
System.IO.FileAttributes b;
if(this.entry != null) {
b = this.entry.B();
} else {
if(this.fileInfo != null) {
b = this.fileInfo.Attributes;
} else {
b = System.IO.FileAttributes.Normal;
}
}
return b;
}
internal string GetName() {
string b;
if(this.fileInfo != null) {
b = this.fileInfo.Name;
} else {
if(this.entry != null) {
b = this.entry.Name;
} else {
b = "";
}
}
return b;
}
internal bool Exists() {
bool b;
if(this.fileInfo != null) {
// FileInfo.Exists is false for directories, so a directory check is added.
b = (this.fileInfo.Exists || this.IsDirectory());
} else {
if(this.entry != null) {
b = this.entry.Exists;
} else {
b = false;
}
}
return b;
}
internal bool Delete() {
bool c;
try {
if(this.entry != null) {
this.entry.Delete();
c = true;
} else {
if(this.IsDirectory()) {
System.IO.Directory.Delete(this.fileInfo.FullName);
} else {
this.fileInfo.Delete();
}
c = true;
}
} catch(Exception) {
c = false;
}
return c;
}
internal long Length() {
long c;
try {
if(this.entry != null) {
c = this.entry.i();
} else {
c = this.fileInfo.Length;
}
} catch(Exception) {
// Failures such as a missing file are reported as length 0.
c = 0L;
}
return c;
}
internal long GetLastModified() {
long b;
if(this.entry != null) {
b = TimeConverter.ToUtcTicks(this.entry.g().Ticks);
} else {
b = TimeConverter.ToUtcTicks(this.fileInfo.LastWriteTime.Ticks);
}
return b;
}
internal bool SetLastModified(long b) {
bool d;
try {
if(this.entry != null) {
this.entry.S(new DateTime(TimeConverter.ToLocalTicks(b)));
d = true;
} else {
if(this.IsDirectory()) {
new System.IO.DirectoryInfo(this.fileInfo.FullName).LastWriteTime = new DateTime(TimeConverter.ToLocalTicks(b));
} else {
this.fileInfo.LastWriteTime = new DateTime(TimeConverter.ToLocalTicks(b));
}
d = true;
}
} catch(System.IO.IOException) {
d = false;
}
return d;
}
internal static FileHandle CreateTemp(string b) {
string c = null;
FileHandle d;
// Without a directory, GetTempFileName creates an empty file; with one, only a random name is
// combined and nothing is created.
if(string.IsNullOrEmpty(b)) {
c = System.IO.Path.GetTempFileName();
} else {
c = System.IO.Path.Combine(b, System.IO.Path.GetRandomFileName());
}
d = new FileHandle(c);
return d;
}
public static string DirectorySeparatorString() {
string b = string.Concat(System.IO.Path.DirectorySeparatorChar);
return b;
}
internal bool Create() {
System.IO.FileStream b;
bool d;
if(this.fileInfo == null && this.pathError != null) {
throw this.pathError;
}
if(this.entry != null) {
if(this.entry.Exists) {
return false;
}
this.entry.q("rw").Close();
return true;
}
if(this.fileInfo.Exists) {
d = false;
} else {
try {
b = new System.IO.FileStream(this.fileInfo.FullName, System.IO.FileMode.CreateNew);
b.Close();
d = true;
} catch(System.IO.IOException c) {
this.fileInfo.Refresh();
if(this.fileInfo.Exists) {
d = false;
} else {
throw c;
}
}
}
return d;
}
internal bool MoveTo2(FileHandle b) {
bool c;
try {
// The archive entry's own result is returned; the FileInfo branch returns true unless an exception
// occurs.
if(this.entry != null) {
c = this.entry.M(b.GetFullPath());
return c;
} else {
if(this.IsDirectory()) {
new System.IO.DirectoryInfo(this.fileInfo.FullName).MoveTo(b.GetFullPath());
} else {
this.fileInfo.MoveTo(b.GetFullPath());
}
}
} catch(Exception) {
c = false;
return c;
}
c = true;
return c;
}
internal string GetFullPath() {
string b;
if(this.entry != null) {
b = this.entry.FullName;
} else {
if(this.fileInfo != null) {
b = this.fileInfo.FullName;
} else {
throw this.pathError;
}
}
return b;
}
internal string GetPath() {
string b;
if(this.fileInfo != null) {
b = this.fileInfo.FullName;
} else {
b = this.path;
}
return b;
}
internal bool IsDirectory() {
bool b;
if(this.entry != null) {
b = this.entry.a();
} else {
if(this.fileInfo != null) {
b = System.IO.Directory.Exists(this.fileInfo.FullName);
} else {
b = false;
}
}
return b;
}
internal bool CreateDirectory() {
bool b = this.CreateDirectoryPath(false);
return b;
}
internal bool CreateDirectoryPath(bool b) {
bool e;
try {
if(this.entry != null) {
this.entry.q();
e = true;
} else {
// Unless b forces directory mode, a path with an extension counts as a file and only its parent is
// created: "data/out.csv" creates "data".
if(b || !System.IO.Path.HasExtension(this.fileInfo.FullName)) {
System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(this.fileInfo.FullName));
} else {
System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(this.fileInfo.FullName));
}
}
} catch(Exception) {
e = false;
return e;
}
e = true;
return e;
}
internal string[] ListEntries(IFileFilter b) {
string[] c;
System.Collections.ArrayList d;
int e;
string j;
int l;
int m;
string[] o;
string[] s;
try {
c = System.IO.Directory.GetFileSystemEntries(this.fileInfo.FullName);
d = new System.Collections.ArrayList();
e = 0;
while(e < c.Length) {
j = c[e];
// Each entry is cut to the text after its last '/' or '\\' before filtering; any failure returns
// null, not an empty array.
j = AsciiBytes.B(j);
l = j.LastIndexOf('/');
j = j.Substring(l + 1);
m = j.LastIndexOf('\\');
j = j.Substring(m + 1);
if(b.AT(this, j)) {
d.Add(j);
}
e++;
}
o = new string[d.Count];
e = 0;
while(e < o.Length) {
o[e] = (string) d[e];
e++;
}
s = o;
} catch(Exception) {
s = null;
return s;
}
return s;
}
internal static char DirectorySeparatorChar() {
char b = System.IO.Path.DirectorySeparatorChar;
return b;
}
internal static System.IO.Stream OpenStream(string b, System.IO.FileMode c, System.IO.FileAccess d, System.IO.FileShare e) {
FileHandle j;
System.IO.Stream l;
// Long paths go through the archive entry, where Open mode becomes "r" and any other mode "rw",
// and the access and share arguments are not used; if no entry was made, a plain FileStream is
// opened.
if(!FileHandle.IsPathTooLong(b)) {
l = new System.IO.FileStream(b, c, d, e);
} else {
j = new FileHandle(b);
if(j.entry != null) {
if(c == System.IO.FileMode.Open) {
l = j.entry.q("r");
} else {
l = j.entry.q("rw");
}
} else {
l = new System.IO.FileStream(b, c, d, e);
}
}
return l;
}
}
}
