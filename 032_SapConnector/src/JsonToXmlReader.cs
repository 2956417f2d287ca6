/*
 * Parses JSON one character at a time and reports names, values, whitespace and tag boundaries to
 * an optional IRecordSink, optionally building a DomNode tree along the way. Input enters through
 * WriteString or WriteChar, which may copy it into an output buffer, count it, and hand it to
 * ProcessChar, whose state field decides how each character is read. containerStack records open
 * objects (2) and arrays (3), while tagStack holds open tag names whenever no DOM is built. After
 * a parse, SelectNode, FindNode and HasNode walk the tree from CurrentNode or SelectedNode by
 * slash-separated paths. Restart resets parsing state before a new document.
 */
using System;
namespace SapConnector{

internal sealed class JsonToXmlReader
  :
  IMessagePump
{

/// <summary>
/// charCount is the number of characters written so far; it stamps positions on DomNodes. state
/// takes the values 0, 1, 4 to 11 and 13 used in ProcessChar.
/// </summary>
int charCount=0, state=0;

/// <summary>
/// Each open object pushes 2 and each open array pushes 3; closing brackets must pop the matching
/// kind.
/// </summary>
IntStack containerStack=
new IntStack();

ObjectList tagStack=
new ObjectList();

protected internal DomNode CurrentNode=null;

protected internal DomNode SelectedNode=null;

/// <summary>
/// When outputBuffer is non-null, WriteChar copies every input character into it; token collects
/// the current name, value or run of whitespace until FlushToken.
/// </summary>
CharBuffer outputBuffer
 =
 null, token=null;

/// <summary>
/// buildDom must be set before parsing, since OpenContainer and OpenTag check it; resolveNodePath
/// picks whether SelectNode stores node.u() or the given text in lastPath.
/// </summary>
bool buildDom=
false, resolveNodePath=
true;

string extraWhitespace="",
 lastPath="";

/// <summary>
/// Holds the last non-whitespace character processed, so state 11 can tell an empty {} or [] from a
/// filled one.
/// </summary>
char previousChar='\0';

/// <summary>
/// Set when the input starts with '(', so exactly one ')' is accepted after the root value.
/// </summary>
bool insideCallback=false;

/// <summary>
/// Characters still owed to an escape: 1 after a backslash, then 4 after a 'u'.
/// </summary>
int escapeCount=0;

bool unescapeStrings=false, allowTrailingText=false, emitMarkup=false, capturing=false, strictPathMatch=false;

string capturedText=
 "";

IRecordSink sink=null;



internal JsonToXmlReader(object r, object z)
  :
  base(z)
 {

// Any other object leaves sink null, and every Emit method then does nothing.
if (r is IRecordSink)
{

sink=(IRecordSink)r;

}

this.Initialize();

}



/// <summary>
/// Re-creates a 16-char output buffer, so buffering is on after every reset regardless of an
/// earlier SetOutputBuffering(false).
/// </summary>
private void Initialize()
{

previousChar='\0';

this.escapeCount=0;

charCount=0;

state=0;

insideCallback=false;

containerStack.Clear();

tagStack.Clear();

this.outputBuffer=new
 CharBuffer();

token
 =
 new CharBuffer();

CurrentNode=
 null;

SelectedNode=
null;

j("utf-8");

}



public void Restart()
{

this.Initialize();

lastPath="";

l(null);

}



protected
 internal
override string ReadContentText(ColumnContext r)
{

string z;

// For the CacheContent setting, r.hG() picks between returning the buffering flag as "True" or
// "False" and setting buffering from r.hW() with an empty result.
if (r.f("CacheContent"))
{

if (r.hG())
{

z=HasOutputBuffer().ToString();

}
else
{

SetOutputBuffering(r.hW());

z="";

}

}
else
{

z=base.ReadContentText(r);

}

return z;

}



// Sets BuildDOM to make internal DOM tree during parse.

public void SetStreaming
 (bool r)
{

buildDom=r;

}



public void SetOutputBuffering(bool r)
{

// True allocates a fresh 65536-char buffer, discarding anything buffered so far; false makes
// WriteChar stop copying.
this.outputBuffer=r?

new CharBuffer(65536): null;

}



public bool UnescapeStrings()
{

return unescapeStrings;

}



public void UnescapeStrings
 (bool r)
{

unescapeStrings=r;

}



public bool AllowTrailingText()
{

return allowTrailingText;

}



public void AllowTrailingText
 (bool r)
{

allowTrailingText=r;

}



public bool EmitMarkup()
{

return emitMarkup;

}



public void EmitMarkup(bool r)
{

emitMarkup=r;

}



public bool StrictPathMatch()
{

return strictPathMatch;

}



public void StrictPathMatch(bool r)
{

strictPathMatch=r;

}



public bool IsCapturing()
{

return capturing;

}



public void IsCapturing
 (bool r)
{

capturing=r;

}



// Query current cache setting.

public bool HasOutputBuffer()
{

return this.outputBuffer!=null;

}



public ObjectList GetSelectedList()
{

ObjectList r;

// With nothing selected, an empty list is returned instead of null.
if (SelectedNode==null)
{

r=new
  ObjectList();

}
else
{

r=SelectedNode.l();

}

return r;

}



// Get the inner text of the current element.

public string
  GetSelectedText()
{

string r;

if (SelectedNode==null)
{

r="";

}
else
{

r=SelectedNode.I();

}

return r;

}



// Returns true if the path found any elements.

// Returns false if the path does not exist.

public bool
  HasNode(string r)
{

bool z;

// Null, empty and "." paths, or a parse that never opened a container, yield false rather than the
// exception SelectNode would throw.
bool valid=r!=null && !r.Equals("") && !r.Equals(".");

if (!valid)
{

z=false;

}
else if (CurrentNode==null)
{

z=false;

}
else
{

z=FindNode(r)!=null;

}

return z;

}



public string
  GetLastPath()
{

return lastPath;

}



public void ValidatePath
 (string r)
{

// Null, empty and "." paths pass silently; any other path that fails to select throws 10233, and
// on success SelectedNode moves as a side effect.
bool z=r!=null && !r.Equals("") && !r.Equals(".");

if (z && !SelectNode(r))
{

throw new

  RfcException2(10233, "Invalid XPath.");

}

}



public bool SelectNode(string r)
{

bool valid=r!=null && !r.Equals("") && !r.Equals(".");

if (!valid)
{

return false;

}

if (CurrentNode==null)
{

throw new

  RfcException2(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");

}

DomNode node=FindNode(r);

// On a miss, SelectedNode and lastPath keep their earlier values.
if (node!=null)
{

SelectedNode=node;

if (resolveNodePath)
{

lastPath=node.u();

}
else
{

lastPath=r;

}

}

return node!=null;

}



public DomNode FindNode(string r)
{

PathTokenizer tokens=new PathTokenizer(r, "/");

// Paths starting with "/", and any path used before a selection exists, start from CurrentNode;
// others are resolved relative to SelectedNode.
bool absolute=r.StartsWith("/") || SelectedNode==null;

DomNode node=SelectedNode;

if (absolute)
{

node=CurrentNode;

}

if (tokens.d() && node!=null)
{

node=node.I(tokens, absolute, strictPathMatch);

}

return node;

}



public string
  GetCurrentPath()
{

string r;

if (SelectedNode==null)
{

// capturedText is non-empty only while EmitString is inside sink.PutRecord, so this exposes the
// current value to the sink's callback.
r=capturing ? capturedText : "";

}
else
{

r=SelectedNode.c.H();

}

return r;

}



public void WriteString
 (string r)
{

int length=r.Length;

for (int i=0; i<length; i++)
{

WriteChar(r[i]);

}

}



protected
 internal void WriteChar(char r)
{

// The buffer and counter are updated before parsing, so for a leading '{' charCount is already 1
// when OpenContainer stamps the root.
if (this.outputBuffer!=null)
{

this.outputBuffer.Append(r);

}

charCount++;

this.ProcessChar(r);

}



private void ProcessChar(char r)
{

string z;

int kind;

string literal;

switch(state)
{

case 0:

// A leading byte-order mark is skipped; any character other than '(' is reprocessed in state 1.
if (r=='\uFEFF')
{

break;

}

state=1;

if (r!='(')
{

this.ProcessChar(r);

return;

}

insideCallback=true;

break;



// Waiting for outermost JSON item

case 1:

if (IsWhitespace(r))
{

this.AppendToken(r);

return;

}

// Whitespace gathered before a token is passed on through EmitLiteral before the token itself is
// handled; the other states flush it the same way.
this.FlushToken(1);

switch(r)
{

case '{':

OpenContainer(true, 2);

break;

case '[':

OpenContainer(true, 3);

break;

default:

throw new

 RfcException2(10232, "Invalid JSON markup.");

}

break;



// Key name or object complete

case 4:

this.escapeCount=0;

if (IsWhitespace(r))
{

this.AppendToken(r);

return;

}

this.FlushToken(1);

// A '}' where a name is expected is reprocessed in state 11, which pops the object, and then one
// more tag or element is closed here.
if (r=='}')
{

state=11;

this.ProcessChar(r);

if (emitMarkup)
{

this.CloseTag("}");

if (buildDom)
{

CloseElement();

}
else
{

z=(string)tagStack.M(tagStack.Y()-1);

if (!z.Equals("["))
{

this.CloseTag(z);

}

}

}
else
{

CloseElement();

}

}
else if (r=='"')
{

// The opening quote of a name is not stored, so the token holds only the name's characters.
state=6;

}
else
{

throw new

 RfcException2(10232, "Invalid JSON markup.");

}

break;



// Waiting for a member value or an array item

case 5:

this.escapeCount=0;

if (IsWhitespace(r))
{

this.AppendToken(r);

return;

}

this.FlushToken(1);

if (r=='"')
{

// The quote of a string value is kept in token; Unescape strips the outer quotes only when
// unescapeStrings is on.
this.AppendToken(r);

state=7;

}
else if (IsNumberChar(r))
{

this.AppendToken(r);

state=8;

}
else if (r=='{')
{

OpenContainer(true, 2);

}
else if (r=='[')
{

OpenContainer(true, 3);

}
else if (r==']')
{

state=11;

this.ProcessChar(r);

}
else
{

// Any other character starts a bare literal, which state 9 checks against true, false and null.
this.AppendToken(r);

state=9;

}

break;



// Waiting for the colon after a member name

case 10:

if (IsWhitespace(r))
{

this.AppendToken(r);

return;

}

this.FlushToken(1);

if (r==':')
{

state=5;

}
else
{

throw new

 RfcException2(10232, "Invalid JSON markup.");

}

break;



// Next member or end of object/array

case 11:

if (IsWhitespace(r))
{

this.AppendToken(r);

return;

}

this.FlushToken(1);

switch(r)
{

case ',':

// A comma reopens a container of the kind on top of the stack without pushing, so the next member
// starts in state 4 or the next item in state 5.
OpenContainer(false, containerStack.Peek());

break;

case '}':

kind=containerStack.Pop();

if (kind!=2)
{

throw new

 RfcException2(10232, "Invalid JSON markup.");

}

if (previousChar=='{')
{

if (buildDom)
{

CurrentNode=CurrentNode.d();

}

}
else
{

if (emitMarkup)
{

this.CloseTag("}");

if (buildDom)
{

CloseElement();

}
else
{

z=(string)tagStack.M(tagStack.Y()-1);

if (z.Equals("json"))
{

this.CloseTag(z);

}
else if (!z.Equals("["))
{

this.CloseTag(z);

}

}

}
else
{

CloseElement();

}

}

// An empty stack means the root value is closed, and state 13 then accepts only whitespace, one
// ')' after a '(' wrapper, or any text when allowTrailingText is set.
if (containerStack.Count()==0)
{

state=13;

}

break;

case ']':

kind=containerStack.Pop();

if (kind!=3)
{

throw new

 RfcException2(10232, "Invalid JSON markup.");

}

if (previousChar=='[')
{

if (!emitMarkup)
{

this.CloseTag("");

}

if (buildDom)
{

CurrentNode=CurrentNode.d();

}

}

if (emitMarkup)
{

this.CloseTag("]");

if (buildDom)
{

CloseElement();

}
else
{

z=(string)tagStack.M(tagStack.Y()-1);

if (!z.Equals("["))
{

this.CloseTag(z);

}

}

}
else
{

CloseElement();

}

if (containerStack.Count()==0)
{

state=13;

}

break;

default:

throw new

 RfcException2(10232, "Invalid JSON markup.");

}

break;



// Reading a member name

case 6:

if (this.escapeCount==0)
{

if (r=='\\')
{

this.AppendToken(r);

this.escapeCount=1;

}
else if (r=='"')
{

if (CurrentNode!=null)
{

CurrentNode.w(Unescape(token.ToString()));

}

// Opens a tag named by the raw, still-escaped token.
this.FlushToken(2);

state=10;

}
else
{

this.AppendToken(r);

}

}
else
{

this.AppendToken(r);

this.escapeCount--;

if (r=='u')
{

this.escapeCount=4;

}

}

break;



// Reading a string value

case 7:

this.AppendToken(r);

if (this.escapeCount==0)
{

if (r=='\\')
{

this.escapeCount=1;

}
else if (r=='"')
{

this.FlushToken(0);

// In markup mode without a DOM, a value inside an array closes the unnamed item tag; otherwise the
// current element is closed.
if (emitMarkup && !buildDom && ((string)tagStack.M(tagStack.Y()-1)).Equals("["))
{

this.CloseTag("");

}
else
{

CloseElement();

}

state=11;

}

}
else
{

this.escapeCount--;

if (r=='u')
{

this.escapeCount=4;

}

}

break;



// Reading a number value

case 8:

// The terminating character is reprocessed in state 11, so for "12," the token "12" is flushed and
// the comma then opens the next member.
if (IsWhitespace(r) || this.IsValueTerminator(r))
{

this.FlushToken(0);

if (emitMarkup && !buildDom && ((string)tagStack.M(tagStack.Y()-1)).Equals("["))
{

this.CloseTag("");

}
else
{

CloseElement();

}

state=11;

this.ProcessChar(r);

}
else if (IsNumberChar(r))
{

this.AppendToken(r);

}
else
{

throw new

 RfcException2(10232, "Invalid JSON markup.");

}

break;



// Reading a true, false or null value

case 9:

if (IsWhitespace(r) || this.IsValueTerminator(r))
{

literal=token.ToString();

if (!(CertificateEncoder.qr(literal, "true") || CertificateEncoder.qr(literal, "false") || CertificateEncoder.qr(literal, "null")))
{

throw new

 RfcException2(10232, "Invalid JSON markup.");

}

this.FlushToken(0);

if (emitMarkup && !buildDom && ((string)tagStack.M(tagStack.Y()-1)).Equals("["))
{

this.CloseTag("");

}
else
{

CloseElement();

}

state=11;

this.ProcessChar(r);

}
else if (token.Length()>=5)
{

throw new

 RfcException2(10232, "Invalid JSON markup.");

}
else
{

this.AppendToken(r);

}

break;



// Something follows closing parenthesis

// Callback is a JavaScript expression and cannot have any post-statement.

case 13:

// ProcessChar may only be called again after state 13 is reached, so state 13 handles whatever
// characters follow the root value.
if (insideCallback && r==')')
{

insideCallback=false;

}
else if (!(allowTrailingText || IsWhitespace(r)))
{

throw new

 RfcException2(10232, "Invalid JSON markup.");

}

break;

}

// Whitespace branches return before this line, so for "{ }" previousChar is still '{' when the
// brace closes and the object counts as empty.
previousChar=r;

}



private
 string Unescape(string r)
{

// Without unescapeStrings the text is returned unchanged, outer quotes included.
if (r==null || r.Length==0 || !unescapeStrings)
{

return r;

}

CharBuffer z=new
  CharBuffer();

byte[] bytes;

for (int i=0; i<r.Length; i++)
{

char ch=r[i];

if (ch=='\\' && i<r.Length-1)
{

// Read escape sequence

i++;

ch=r[i];

switch(ch)
{

case '"':

case '/':

case '\\':

z.Append(ch);

continue;

case 'b':

z.Append('\b');

continue;

case 'f':

z.Append('\f');

continue;

case 'n':

z.Append('\n');

continue;

case 'r':

z.Append('\r');

continue;

case 't':

z.Append('\t');

continue;

case 'u':

if (i<r.Length-4)
{

bytes=new byte[
  2];

bytes[0]=(byte)(

  int.Parse(CertificateEncoder.k(r, i+1, i+3), System.Globalization.NumberStyles.HexNumber)&255);

bytes[1]=(byte)(

  int.Parse(CertificateEncoder.k(r, i+3, i+5), System.Globalization.NumberStyles.HexNumber)&255);

z.Append((char)((bytes[0]&255)<<8|bytes[1]&255));

i+=4;

continue;

}

break;

}

// Unknown escapes such as "\x" are kept as a backslash plus the character.
z.Append('\\');

z.Append(ch);

}
else if (ch!='"' || i!=0 && i!=r.Length-1)
{

z.Append(ch);

}

}

return z.ToString();

}



private void OpenContainer
 (bool r, int z)
{

// r is true for a new container, which is pushed, and false for a comma continuation.
if (r)
{

containerStack.Push(z);

}

// The first container always creates the "json" root node and tag, even without a DOM, which is
// what HasNode and SelectNode later test.
if (CurrentNode==null)
{

CurrentNode=new DomNode(CurrentNode, "json", charCount);

OpenTag("json");

}

if (z==2)
{

if (buildDom)
{

CurrentNode=new DomNode(CurrentNode, charCount);

}

if (emitMarkup && r)
{

OpenTag("{");

}

state=4;

}
else
{

if (buildDom)
{

CurrentNode=new DomNode(CurrentNode, "", charCount);

}

// Without markup every array item opens an empty-named tag; with markup only the array's start
// opens "[".
if (emitMarkup)
{

if (r)
{

OpenTag("[");

}

}
else
{

OpenTag("");

}

state=5;

}

}



private void CloseElement()
{

CloseNode
 (CurrentNode==null?
 "": CurrentNode.I());

}



private void CloseNode
 (string r)
{

this.CloseTag(r);

// With a DOM the node records its end position, is passed to CurrentNode.d() and that node becomes
// current; the root has no such node and stays current.
if (buildDom)
{

CurrentNode.C=charCount;

if (CurrentNode.d()!=null)
{

CurrentNode.d().M(CurrentNode);

CurrentNode=CurrentNode.d();

}

}

}



private void AppendToken(char r)
{

token.Append(r);

}



private void FlushToken(int r)
{

string z;

// Mode 0 emits an unescaped value and stores it in CurrentNode.c, mode 1 passes whitespace
// through, and mode 2 opens a tag even for an empty name; the token is reset in every mode.
switch(r)
{

case 0:

if (token.Length()>0)
{

z=Unescape(token.ToString());

this.EmitString(z);

if (CurrentNode!=null)
{

CurrentNode.c.mC(z);

}

}

break;

case 1:

if (token.Length()>0)
{

this.EmitLiteral(token.ToString());

}

break;

case 2:

OpenTag(token.ToString());

break;

}

token.Reset();

}



private bool IsWhitespace(char r)
{

bool z=r==' ' || r=='\t' ||

r=='\n' || r=='\r' || r=='\f'
 || extraWhitespace.IndexOf(r)!=-1;

return z;

}



private bool IsNumberChar(char r)
{

bool z=r>='0' && r<='9'

 || r=='-' || r=='+' || r=='.'
 || r=='e'
 || r=='E';

return z;

}



private bool IsValueTerminator(char r)
{

bool z=r==',' || r=='}' || r==']';

return z;

}



private void OpenTag(string r)
{

if (!buildDom)
{

tagStack.Add(r);

}

EmitKey(r);

}



private void CloseTag(string r)
{

string z;

if (!buildDom && tagStack.Y()>0)
{

if (emitMarkup)
{

z=(string)tagStack.M
  (tagStack.Y()-1);

bool keep;

// With markup, the top tag is popped when it matches, or when a bracket closes an array tag. A
// closing brace keeps an array tag on top and pops any other tag, such as a member name.
if (!z.Equals(r) && (!r.Equals("]") || !z.Equals("[")))
{

keep=!r.Equals("}") || (!z.Equals("{") && z.Equals("["));

}
else
{

keep=false;

}

if (!keep)
{

tagStack.Y(tagStack.Y()-1);

}

}
else
{

// Without markup the given name is ignored and the top of tagStack is popped and closed instead.
r=(string)tagStack.M
  (tagStack.Y()-1);

tagStack.Y(tagStack.Y()-1);

}

}

EmitDelimiter(r);

}



public void EmitString
 (string r)
{

if (sink!=null)
{

// While capturing, the value is visible through GetCurrentPath only during PutRecord and is then
// cleared.
if (capturing)
{

capturedText=r;

sink.PutRecord(EmptyBuffers.L);

capturedText="";

}
else
{

sink.PutRecord(CertificateEncoder.qf(r,

  this.R()));

}

}

}



public void EmitDelimiter
 (string r)
{

if (sink!=null)
{

sink.PutKey(r);

}

}



public
 override void ReportError
 (int r, string z)
{

if (sink!=null)
{

// Error codes and messages are forwarded to the sink and dropped when there is none.
sink.PutIndexed(r, z);

}

}



public void EmitLiteral
 (string r)
{

if (sink!=null)
{

sink.PutName(r);

}

}



public void EmitKey
 (string r)
{

if (sink!=null)
{

// Tag openings reach the sink through PutValue.
sink.PutValue(r);

}

}

}

}
