/*
 * Writes text rows to an output stream. Rows are either inserted directly or produced by replaying
 * an input stream. VNN opens the streams named in item attributes, reads the input in 1024-byte
 * chunks, decodes them and passes them to an Lk instance; JA and DL gather column names and field
 * values. Each finished row becomes a VNr built through VNr.fG and goes to one VNu writer: VNB for
 * delimited text, VNk for fixed widths. For updates and deletes, VNB writes new values for rows
 * whose key is among the target keys, copies other rows unchanged, and leaves deleted rows out.
 * The call order is y first, then the mutation methods (which create the writer once), then Ih,
 * which flushes the writer and closes both streams.
 */
using System;
using System.IO;
using System.Text;
namespace dwo240f{
/// <summary>
/// Builds each delimited row in sb and hands the text to the LJ encoder whenever a header or row is
/// complete, so sb never holds more than one row.
/// </summary>
internal class VNB : VNu, qk {
/// <summary>
/// Every setting is read once here, so attributes that VNN sets on the item after this point do not
/// change this writer.
/// </summary>
public VNB(VsI a,MelmeTro.RSBItem b) {
sb = new StringBuilder();
string c=LA.LU(b.GetAttr("Encoding"),LA.LU(b.GetAttr("Charset"),"UTF-8"));
encoder=new LJ(4096,qD.i(c),this);

// Quoting is turned off only when LA.Gh is false for QuoteCharacter and LA.NL matches it to NONE.
// In that case both characters become '\0', which appendValue treats as no quoting.
bool textQualifierOn=LA.Gh(b.GetAttr("QuoteCharacter"))||!LA.NL(b.GetAttr("QuoteCharacter"),"NONE");
if (!textQualifierOn) {
textQualifier = '\0';
textQualifierEscapeChar = '\0';
} else {
textQualifier = LA.LU(b.GetAttr("QuoteCharacter"),"\"")[0];
textQualifierEscapeChar = LA.LU(b.GetAttr("QuoteEscapeCharacter"),"\"")[0];
}

hasHeader=LA.LS(b.GetAttr("HDR"),false);
startWithNewLine=LA.LS(b.GetAttr("StartWithNewLine"),false);
stream=a;
colDelimiter=LA.LU(b.GetAttr("Delimiter"),",").ToCharArray();
triggerString="\r\n".ToCharArray();
lastOneDelimiter=LA.LU(b.GetAttr("RowDelimiter"),"\r\n").ToCharArray();
}

/// <summary>
/// With Insert, or with an Update whose key matches, the new values are written. With an unmatched
/// Delete or Update, the old row is copied unchanged. A matched Delete satisfies neither condition
/// and is dropped from the output.
/// </summary>
public void ID(VNr vNr) {
if (vNr.i()==VNr.fn.Insert||(vNr.y()&&vNr.i()==VNr.fn.Update)) construct(vNr,false);
if (!vNr.y()&&(vNr.i()==VNr.fn.Delete||vNr.i()==VNr.fn.Update)) construct(vNr,true);
}

public void IT() {
try {
this.empty();
encoder.c();
} catch (Exception ex) {
throw new MelmeTro.RSBException("TextEncoder", "Error encoding data: " + LA.hx(ex), ex);
}
}

private void _reset() {
sb.Length=0;
}

private void empty() {
this.empty(stream,sb);
this._reset();
}

/// <summary>
/// numberOfValuesInRow is reset for every mutation, because writeHeader lowers it by the number of
/// skipped columns. The leading line break is written at most once, and only before an insert.
/// </summary>
private void construct(VNr vNr,bool bl) {
numberOfValuesInRow=vNr.j().Lq();
if (this.startWithNewLine&&vNr.i()==VNr.fn.Insert) {
sb.Append(triggerString);
startWithNewLine=false;
}
// A header-only mutation (w() true) writes the header and no row.
if (this.hasHeader||vNr.w()) {
this.writeHeader(vNr);
hasHeader=false;
}
if (!vNr.w()) {
this.writeRow(vNr,bl);
}
}

/// <summary>
/// Skipped columns also shrink the count, so appendSeparator ends the line after the last kept
/// name. Example: columns RowNumber,A,B with one skipped gives a count of 2 and writes "A,B" plus
/// the row delimiter. Names are written without quoting.
/// </summary>
private void writeHeader(VNr vNr) {
int n=0;
foreach (string str in vNr.j()) {
if ((n++)<vNr.x()) {
--numberOfValuesInRow;
continue;
}
this.appendHeader(str);
}
this.empty();
}

/// <summary>
/// bl chooses the old row (b()) instead of the new values (H()). The first x() entries are left
/// out, and only the first written value has no delimiter before it.
/// </summary>
private void writeRow(VNr vNr,bool bl) {
int n=0;
bool bl2=true;
if (bl) {
foreach (string str in vNr.b()) {
if (n>=vNr.x()) {
this.appendValue(str,bl2);
bl2=false;
}
n++;
}
} else {
foreach (string str2 in vNr.H()) {
if (n>=vNr.x()) {
this.appendValue(str2,bl2);
bl2=false;
}
n++;
}
}
sb.Append(lastOneDelimiter);
this.empty();
}

/// <summary>
/// A null value still receives its delimiter, so it becomes an empty field with no quotes. Each
/// qualifier inside the text gets the escape character in front of it. Example: with '"' for both,
/// a"b becomes "a""b".
/// </summary>
private void appendValue(string text,bool bl) {
if (!bl) {
sb.Append(colDelimiter);
}
if (text!=null) {
if (textQualifier!='\0') {
sb.Append(textQualifier);
}
for (int i=0;i<text.Length;++i) {
char c=text[i];
if (c==textQualifier) sb.Append(textQualifierEscapeChar).Append(c);
else sb.Append(c);
}
if (textQualifier!='\0') {
sb.Append(textQualifier);
}
}
}

private void appendHeader(string text) {
sb.Append(text);
appendSeparator();
}

private void appendSeparator() {
if ((currentColumnIndex=currentColumnIndex+1)>=numberOfValuesInRow) {
currentColumnIndex=0;
sb.Append(lastOneDelimiter);
} else {
sb.Append(colDelimiter);
}
}

/// <summary>
/// An empty builder is skipped, so no zero-length text reaches the encoder. RSBException passes
/// through as is, and other failures are wrapped with the encoder's context.
/// </summary>
private void empty(VsI a,StringBuilder stringBuilder) {
try {
if (stringBuilder.Length<=0) return;
encoder.c(stringBuilder);
} catch (MelmeTro.RSBException) {
throw;
} catch (Exception ex) {
throw new MelmeTro.RSBException("TextEncoder", "Error encoding data: " + LA.hx(ex), ex);
}
}

/// <summary>
/// Passes a byte range directly to the stream's WO. This instance is given to LJ at construction.
/// </summary>
public void gO(byte[] buffer,int offset,int length) {
stream.WO(buffer,offset,length);
}

private readonly VsI stream;
private readonly char[] colDelimiter;
private readonly char[] triggerString;
private readonly char[] lastOneDelimiter;
private bool hasHeader;
private bool startWithNewLine;
private readonly LJ encoder;
private int currentColumnIndex;
private int numberOfValuesInRow;
private readonly char textQualifier;
private readonly char textQualifierEscapeChar;
private readonly StringBuilder sb;
}
}
namespace dwo240f{
/// <summary>
/// Reads and rewrites text data. It decides between fixed-length and delimited output and adjusts
/// the item's attributes to match the state of the existing output file.
/// </summary>
internal class VNN : LB {
public void y(MelmeTro.RSBItem b) {
_itemWithUris=gqf.Q();
LA.bP(b,_itemWithUris,false);
string rowDelimiter=LA.LU(b.GetAttr("delimiter"),",");
if (LA.NL(rowDelimiter,"FixedLength"))
this.fixedLength=true; 
this.ed=new Lk(this,rowDelimiter[0]);
string string2=LA.LU(b.GetAttr("Encoding"),LA.LU(b.GetAttr("Charset"),"UTF-8"));
this.encoder=new qD(string2);
this.hasHeader=LA.LS(b.GetAttr("HDR"),true);
this.generateKey=LA.LS(b.GetAttr("GenerateKey"),false);
string inputUri=b.GetAttr("InputStreamURI");
string outputUri=b.GetAttr("OutputStreamURI");
// If the output does not already end in CR or LF, the next write starts on a new line. A result of
// 0 means the read failed and is treated like an existing line ending.
byte newLineByte=readLastByte(outputUri);
if (newLineByte!=13&&newLineByte!=10&&newLineByte!=0)
_itemWithUris.SetAttr("StartWithNewLine","True");
this.initializeStreams(inputUri,outputUri);
try {
// When LA.d reports more than zero for the output, HDR is set to False so no second header is
// appended. Any failure here is ignored.
if (LA.d(outputUri)>0L)
_itemWithUris.SetAttr("HDR","False");
} catch (Exception) {
}
}

/// <summary>
/// A null value list makes this a header-only insert. A non-null but empty list fails in VNr.fG.w,
/// because no values are kept.
/// </summary>
public void c(gEA<string> gEA2,gEA<string> gEA3) {
insert(gEA2,gEA3,gEA3==null);
}

private void insert(gEA<string> gEA2,gEA<string> gEA3,bool deleteSet) {
preparations(null,VNr.fn.Insert,false);
s(gEA2,gEA3,deleteSet,0);
}

private void s(gEA<string> gEA2,gEA<string> gEA3,bool deleteSet,int colAtt) {
VNr.fG fG2=VNr.fG.y();
fG2.w(deleteSet);
fG2.l(gEA2);
fG2.m(gEA3);
fG2.y(VNr.fn.Insert);
fG2.Q(colAtt);
encoderDomain.ID(fG2.w());
}

/// <summary>
/// A key of -1 makes DL look up the key column by name on the first data row and cache the index it
/// finds.
/// </summary>
public void w(string string2,gEA<string> gEA2,DPL<string,DPL<string,string>> dPL2) {
keyColumn=string2;
p(-1,gEA2,dPL2);
}

public void p(int n,gEA<string> gEA2,DPL<string,DPL<string,string>> dPL2) {
oldValIndex=n;
preparations(gEA2,VNr.fn.Update,true);
_itemWithUris.SetAttr("HDR","FALSE");
kvpMap=dPL2;
this.exeUpdateOrInsert();
}

public void l(string string2,gEA<string> gEA2) {
keyColumn=string2;
b(-1,gEA2);
}

public void b(int n,gEA<string> gEA2) {
oldValIndex=n;
preparations(gEA2,VNr.fn.Delete,true);
_itemWithUris.SetAttr("HDR","FALSE");
kvpMap=null;
this.exeUpdateOrInsert();
}

/// <summary>
/// _newVal here marks operations that read the input, so updates and deletes fail without an input
/// stream. oldValues holds the target key values.
/// </summary>
private void preparations(gEA<string> oldValues,VNr.fn mutationType,bool _newVal) {
this.preStatusChecking();
initializeEncoder(oldValues);
this.initializeEncoderDomain();
writeMutation=mutationType;
bool bl=!_newVal||inputStream!=null;
if (!bl) {
throw new MelmeTro.RSBException("300","InputStream required for updates and deletes");
}
}

/// <summary>
/// The writer is created only once. colWidth must therefore be set through l(int[]) before the
/// first mutation when output is fixed-length.
/// </summary>
private void initializeEncoderDomain() {
if (encoderDomain!=null) return;
if (!this.fixedLength) {
encoderDomain=new VNB(outputStream,_itemWithUris);
} else {
encoderDomain=new VNk(outputStream,_itemWithUris,colWidth);
}
}

/// <summary>
/// Errors that DL stores in exeException do not stop reading. The last one stored is thrown only
/// after the whole input has been passed to ed and ed.gJ has been called.
/// </summary>
private void exeUpdateOrInsert() {
byte[] byArray=new byte[1024];
int n=0;
while ((n=inputStream.TL(byArray))>0) {
try {
ed.Ds(this.encoder.U(byArray,0,n));
} catch (Exception ex) {
throw new MelmeTro.RSBException("300",LA.hx(ex));
}
}
try {
ed.gJ();
} catch (Exception ex) {
throw new MelmeTro.RSBException("300",LA.hx(ex));
}
if (exeException!=null) {
throw exeException;
}
}

protected internal virtual void initializeStreams(string inputURI,string outputURI) {
if (LA.Gh(outputURI)) {
throw new MelmeTro.RSBException("300","Invalid output URI, null or empty.");
}
try {
if (!LA.Gh(inputURI)) {
inputStream=VsZ.F(inputURI,false);
}
outputStream=VsZ.F(outputURI,true);
} catch (Exception ex) {
throw new MelmeTro.RSBException("300",LA.hx(ex));
}
}

/// <summary>
/// Ih closes the streams before the LA calls on the input and output URIs. Inserts return right
/// after closing.
/// </summary>
public virtual void IY() {
this.Ih();
if (writeMutation==VNr.fn.Insert) return;
LA.jx(_itemWithUris.GetAttr("InputStreamURI"));
LA.LE(_itemWithUris.GetAttr("OutputStreamURI"),_itemWithUris.GetAttr("InputStreamURI"));
if (!LA.Q(_itemWithUris.GetAttr("OutputStreamURI"))) return;
LA.jx(_itemWithUris.GetAttr("OutputStreamURI"));
}

/// <summary>
/// Seeks to length minus one and reads one byte. Any exception returns 0, and the handle is always
/// closed with its own errors ignored.
/// </summary>
private byte readLastByte(string string2) {
JqB file = null;
byte[] byArray=new byte[1];
try {
file=new JqB(string2,"r");
file.y(file.i()-1L);
file.w(byArray);
} catch (Exception) {
return 0;
} finally {
if (file!=null) {
try {
file.U();
} catch (Exception) {}
}
}
return byArray[0];
}

/// <summary>
/// A null key list becomes empty. VNr.y then matches no row, so every row is copied unchanged.
/// </summary>
private void initializeEncoder(gEA<string> gEA2) {
if (gEA2==null) {
gEA2=new gEA<string>();
}
oldValues=gEA2;
}

private void preStatusChecking() {
if (outputStream!=null) return;
throw new MelmeTro.RSBException("300","You need to call initializeStreams first.");
}

/// <summary>
/// The output stream is closed even if flushing or closing the input failed. If both fail, the
/// output's exception is the one thrown.
/// </summary>
public void Ih() {
Exception exception=null;
try {
if (encoderDomain!=null) {
encoderDomain.IT();
}
if (inputStream!=null) {
inputStream.Ag();
}
} catch (Exception ex) {
exception=ex;
}
try {
if (outputStream!=null) {
outputStream.Ag();
}
} catch (Exception ex) {
exception=ex;
}
if (exception!=null) {
throw exception;
}
}

/// <summary>
/// While hasHeader is true, fields are column names and go to olds; afterwards they go to values.
/// With generateKey, each row gets an extra first entry: "RowNumber" in the header, or the current
/// mutRowId for data rows.
/// </summary>
public void JA(string string2) {
gEA<string> gEA2=hasHeader?olds:values;
if (generateKey&&needsToWriteRowID) {
gEA2.Add(hasHeader?"RowNumber":string.Concat((object)mutRowId));
this.needsToWriteRowID=false;
}
gEA2.Add(string2);
}

/// <summary>
/// Without a header line, names Col0..ColN-1 are made from the first row's field count, and that
/// row is then processed as data. With a header, the first row only produces the header mutation.
/// </summary>
public void DL() {
needsToWriteRowID=true;
if (needsToLoadHeaders&&!hasHeader) {
for (int col=0;col<values.Lq();++col) {
this.olds.Add(string.Concat((object)"Col",(object)col));
}
this.needsToLoadHeaders=false;
}
if (needsToLoadHeaders) {
this.encodeMutation();
return;
}
int n=this.generateKey?1:0;
this.mutRowId++;
// The key index falls back to 0 when no column name matches keyColumn.
if (this.oldValIndex==-1) {
int n2;
for (n2=0;n2<this.olds.Lq();++n2) {
if (!LA.NL(this.olds.EN(n2),this.keyColumn)) continue;
this.oldValIndex=n2;
break;
}
this.oldValIndex=this.oldValIndex==-1?0:this.oldValIndex;
}
VNr.fG fG2=VNr.fG.y().y(this.writeMutation).Q(n).c(this.oldValIndex).o(this.values).S(this.oldValues);
// For updates, a replacement is looked up by the row's lowercased key value and then by the
// lowercased column name. Example: kvpMap {"42": {"price": "9"}} turns Price into 9 for the row
// whose key is 42, and copies every other column.
if (this.kvpMap!=null) {
for (n=0;n<this.olds.Lq();++n) {
string string2=this.olds.EN(n);
bool bl=false;
string string3=this.values.EN(this.oldValIndex).ToLower();
if (this.kvpMap.ContainsKey((object)string3)) {
DPL<string,string> dPL2=this.kvpMap.S(string3);
if (dPL2.ContainsKey((object)string2.ToLower())) {
fG2.y(string2,dPL2.S(string2.ToLower()));
bl=true;
}
}
if (bl) continue;
fG2.y(string2,this.values.EN(n));
}
}
// values is cleared so the next row's fields start from empty.
this.values.Clear();
try {
this.encoderDomain.ID(fG2.w());
} catch (MelmeTro.RSBException ex) {
this.exeException=ex;
}
}

/// <summary>
/// Passes one null per column name with the header-only flag set, so the writer emits just the
/// header line.
/// </summary>
private void encodeMutation() {
this.hasHeader=false;
this.needsToLoadHeaders=false;
try {
foreach (string header in this.olds) {
this.values.Add(null);
}
this.s(this.olds,this.values,true,this.generateKey?1:0);
this.values.Clear();
} catch (MelmeTro.RSBException ex) {
this.exeException=ex;
}
}

public void l(int[] nArray) {
colWidth=nArray;
}

public void m(MelmeTro.RSBContext rSSBContext) {
context=rSSBContext;
}

protected internal VsI inputStream;
protected internal VsI outputStream;
protected internal MelmeTro.RSBItem _itemWithUris;
private VNu encoderDomain;
private VNr.fn writeMutation;
private gEA<string> oldValues;
private DPL<string,DPL<string,string>> kvpMap;
private Lk ed;
private qD encoder;
private string keyColumn;
private int[] colWidth;
protected internal MelmeTro.RSBException exeException;
protected internal MelmeTro.RSBContext context;
private bool hasHeader=false;
private bool needsToLoadHeaders=true;
private gEA<string> olds=new gEA<string>();
private gEA<string> values=new gEA<string>();
private int oldValIndex=-1;
private bool generateKey=false;
private bool needsToWriteRowID=true;
private int mutRowId=1;
private bool fixedLength=false;
}
}
namespace dwo240f{
internal partial class VNr {
/// <summary>
/// Holds one row change. kvp holds the target key values as its keys, all with null values;
/// keyIndex selects which old value is checked against them.
/// </summary>
private VNr.fn mutationType;
private gEA<string> columns;
private gEA<string> values;
private gEA<string> oldValues;
private DPL<string,object> kvp;
private int keyIndex;
private bool newVal;
private int skipColumns;

private VNr() {
kvp=new DPL<string,object>();
}

/// <summary>
/// Inserts always count as matched. Otherwise the row matches when its old value at keyIndex is one
/// of kvp's keys; an index past the end of the old row throws.
/// </summary>
public bool y() {
if (mutationType==VNr.fn.Insert) {
return true;
}
if (this.kvp==null) {
return false;
}
if (oldValues!=null&&keyIndex<oldValues.Lq()) {
return this.kvp.ContainsKey((object)oldValues.EN(keyIndex));
}
throw new MelmeTro.RSBException("300","Set of values do not contain a value for the key column.");
}

public bool w() {
bool bl=this.newVal;
return bl;
}

public VNr.fn i() {
VNr.fn type=mutationType;
return type;
}

public gEA<string> j() {
gEA<string> gEA2=columns;
return gEA2;
}

public gEA<string> H() {
gEA<string> gEA2=values;
return gEA2;
}

public gEA<string> b() {
gEA<string> gEA2=oldValues;
return gEA2;
}

public int x() {
int n=skipColumns;
return n;
}

/// <summary>
/// A fluent builder, where each setter returns the same instance. In this code each builder is used
/// for a single mutation.
/// </summary>
public sealed class fG {
private VNr mutation;
private gEA<string> columns;
private gEA<string> values;
private gEA<string> oldValues;

private fG() {
this.mutation=new VNr();
this.columns=new gEA<string>();
this.values=new gEA<string>();
this.oldValues=new gEA<string>();
}

public static VNr.fG y() {
VNr.fG fG2=new VNr.fG();
return fG2;
}

public VNr.fG y(VNr.fn type) {
this.mutation.mutationType=type;
VNr.fG fG2=this;
return fG2;
}

/// <summary>
/// Adds one column name and value pair. This is how updates build their rows, since l and m are not
/// called for them.
/// </summary>
public VNr.fG y(string string2,string string3) {
this.columns.Add(string2);
this.values.Add(string3);
VNr.fG fG2=this;
return fG2;
}

public VNr.fG w(bool bl) {
this.mutation.newVal=bl;
VNr.fG fG2=this;
return fG2;
}

public VNr.fG o(gEA<string> gEA2) {
if (gEA2!=null) {
this.oldValues.l(gEA2);
}
VNr.fG fG2=this;
return fG2;
}

public VNr.fG l(gEA<string> gEA2) {
this.columns=gEA2;
VNr.fG fG2=this;
return fG2;
}

public VNr.fG m(gEA<string> gEA2) {
this.values=gEA2;
VNr.fG fG2=this;
return fG2;
}

public VNr.fG Q(int n) {
this.mutation.skipColumns=n;
VNr.fG fG2=this;
return fG2;
}

/// <summary>
/// Only the keys matter; they are later checked by VNr.y.
/// </summary>
public VNr.fG S(gEA<string> gEA2) {
foreach (string string2 in gEA2) {
this.mutation.kvp.e(string2,null);
}
VNr.fG fG2=this;
return fG2;
}

public VNr.fG c(int n) {
this.mutation.keyIndex=n;
VNr.fG fG2=this;
return fG2;
}

/// <summary>
/// Columns, values and old values are kept only when non-empty, so an empty old-value list leaves
/// b() null. Values are put into a new list of the same size.
/// </summary>
public VNr w() {
if (this.columns!=null&&this.columns.Lq()>0) {
this.mutation.columns=this.columns;
}
if (this.mutation.columns==null) {
this.mutation.columns=new gEA<string>();
}
if (this.values!=null&&this.values.Lq()>0) {
this.mutation.values=new gEA<string>(this.values.Lq());
this.mutation.values.l(this.values);
}
if (this.oldValues!=null&&this.oldValues.Lq()>0) {
this.mutation.oldValues=this.oldValues;
}
// Only header-only mutations and deletes may have no values.
if (!this.mutation.w()&&this.mutation.values==null&&this.mutation.mutationType!=VNr.fn.Delete) {
throw new MelmeTro.RSBException("WriteMutation","You need to pass a set of values for insert and update mutation types.");
}
VNr vNr=this.mutation;
return vNr;
}
}
}
}
namespace dwo240f{
/// <summary>
/// Writes inserts as fixed-width columns straight to the stream. Each character is encoded and
/// written immediately, so IT has nothing to flush.
/// </summary>
internal class VNk : VNu {
public VNk(VsI a,MelmeTro.RSBItem b,int[] cArray) {
string string2=LA.LU(b.GetAttr("Encoding"),LA.LU(b.GetAttr("Charset"),"UTF-8"));
encoder=new qD(string2);
startWithNewLine=LA.LS(b.GetAttr("StartWithNewLine"),false);
outputStream=a;
colWidth=cArray;
triggerString=encoder.j("\r\n");
}

/// <summary>
/// currentColumnIndex returns to 0 after every row, so the widths are applied from the first column
/// again.
/// </summary>
public void ID(VNr vNr) {
if (vNr.i()!=VNr.fn.Insert) {
throw new MelmeTro.RSBException("300","Only inserting into FixedLength files is supported.");
}
this.writeMutation(vNr);
currentColumnIndex=0;
}

public void IT() {
}

private void writeMutation(VNr vNr) {
if (this.startWithNewLine) {
this.writeBytes(outputStream,triggerString);
startWithNewLine=false;
}
// Header-only mutations write nothing here, so fixed-length output never contains a header line.
if (!vNr.w()) {
this.writeRow(outputStream,vNr);
}
}

/// <summary>
/// Values beyond the last configured width are dropped. Skip counts are not applied.
/// </summary>
private void writeRow(VsI c,VNr vNr) {
foreach (string string2 in vNr.H()) {
if (currentColumnIndex>=colWidth.Length) continue;
this.writeValue(c,string2);
++currentColumnIndex;
}
this.writeBytes(c,triggerString);
}

/// <summary>
/// Widths count characters, not bytes. Example: with width 5, "abcdefg" becomes "abcde", "ab"
/// becomes "ab" followed by three spaces, and null becomes five spaces.
/// </summary>
private void writeValue(VsI c,string string2) {
int n=0;
char[] cArray = string2!=null?string2.ToCharArray():new char[0];
while (n<cArray.Length&&n<colWidth[currentColumnIndex]) {
this.writeText(c,string.Concat((object)cArray[n]));
++n;
}
while (n<colWidth[currentColumnIndex]) {
this.writeText(c," ");
++n;
}
}

private void writeText(VsI c,string string2) {
// Write errors for single characters are reported as RSBException.
try {
c.TM(this.encoder.j(string2));
c.ID();
} catch (IOException ex) {
throw new MelmeTro.RSBException("300",LA.hx(ex));
}
}

/// <summary>
/// Only IOException is wrapped; any other exception passes through as is.
/// </summary>
private void writeBytes(VsI c,byte[] byArray) {
try {
c.TM(byArray);
c.ID();
} catch (IOException ex) {
throw new MelmeTro.RSBException("300",LA.hx(ex));
}
}

private VsI outputStream;
private byte[] triggerString;
private bool startWithNewLine;
private qD encoder;
private int[] colWidth;
private int currentColumnIndex=0;
}
}
