/*
 * Reads JSON from one or more URIs and turns it into output rows. Exec collects the URIs, either
 * from the "uri" inputs or from a list set earlier through g. When parsedata is on, it configures
 * a row parser from many inputs: a Ge for the JSONROWS format, or a QyF for JSON and LDJSON. It
 * then passes each URI to F, and the parser calls back jt or jZ, which both lead to PushRow to add
 * extra columns and push each row. Failures for each URI can be collected instead of thrown, and
 * QyF's indexes can be saved to a state store between runs; QyF and Qye find repeating object
 * paths themselves when no repeat elements are given, and Qye also adds key columns and table
 * prefixes.
 */
using System;
using System.Linq;
using MelmeTro;
using System.Security;
using System.Security.Cryptography;
namespace dwo230R {
/// <summary>
/// rowCount is never reset inside this class, so the first-row checks in PushRow run only while it
/// equals 1 on this instance.
/// </summary>
internal class QyU :Qya, MelmeTro.RSBOperation ,Qv ,QZ {
internal RSBContext context ;
/// <summary>
/// Stays null until a currencyname input is read; PushRow skips the currency step while it is null.
/// </summary>
internal BmU<string > currencyColumns = null ;
internal bool pushRowsNext = false ;
internal bool pushErrorsInResultSet = false ;
/// <summary>
/// When null, Exec fills it from the "uri" inputs; g can set it beforehand so those inputs are not
/// read.
/// </summary>
internal BmU<string > uris = null ;
/// <summary>
/// failedUris and errorMessages are parallel lists: the entry at the same index in each describes
/// one failed URI. They are exposed through b() and H().
/// </summary>
internal BmU<string > failedUris = new BmU<string > ();
internal BmU<string > errorMessages = new BmU<string > ();
internal bool includeResourceColumns = false ;
internal string currentUri = null ;
internal string[] reflectedNames = null ;
internal string[] reflectedValues = null ;
/// <summary>
/// Attribute positions captured on the first row, so that later rows can set reflected values by
/// index instead of by name.
/// </summary>
internal int[] reflectedIndexes = null ;
internal string[] responseHeaders = null ;
internal string[] responseCookies = null ;
internal int rowCount = 0 ;
internal dT logger = null;
public string Info () {
string info = "" ;
return info ;
}
public void Exec (RSBContext ctx ) {
context = ctx ;
// The logger can be null, and every use checks for that first.
logger = ((cN )context .GetObject ("connection" )).Of ();
if (uris == null )uris = GetUris ();
// With parsedata off, none of the parser setup runs: only the first URI, at index 0, goes to F,
// and no errors are collected or state saved.
if (!KK .Rk (ctx .GetInput ("parsedata" ),true ))this .F (ctx ,uris .iu (0 ));else {
bool pageIdColumns = KK .Rk (ctx .GetInput ("pageidcolumns" ),false );
pushErrorsInResultSet = KK .Rk (ctx .GetInput ("pusherrorsinresultset" ),false );
includeResourceColumns = KK .Rk (ctx .GetInput ("includeresourcecolumns" ),false );
Qyc savedIndexes = null ;
BQx stateStore = null ;
// Without pageidcolumns, stateStore stays null, and that also skips the save of indexes at the end
// of Exec.
if (pageIdColumns ){
stateStore = (BQx )ctx .GetObject ("statestore" );
savedIndexes = (Qyc )stateStore .Vs ("jsonsavedindexes" );
}
int headerCount = ctx .GetInputCount ("pushresponseheader" );
if (headerCount > 0) {
responseHeaders = new string [headerCount ];
for (int i=0;i<headerCount ;i ++){
// Header names are lowercased here, so PushRow writes each one as "header:" plus the lowercase
// name, while cookie names keep their case.
string header = ctx .GetInput ("pushresponseheader" ,i ).ToLower ();
responseHeaders [i]= header ;
}
}
int cookieCount = ctx .GetInputCount ("pushresponsecookie" );
if (cookieCount > 0) {
responseCookies = new string [cookieCount ];
for (int i=0;i<cookieCount ;i ++){
string cookie = ctx .GetInput ("pushresponsecookie" ,i );
responseCookies [i]= cookie ;
}
}
pushRowsNext = KK .Rk (ctx .GetInput ("pushrowsnext" ),false );
string parentTablePath = ctx .GetInput ("parenttablepath" );
int collectionMode = Ga .r ;
// The comparison uses ToUpper, so any casing of "pushEachEntry" selects Ga.n; every other value,
// including the "DELIMITED" default, keeps Ga.r.
if (KK .Rx (ctx .GetInput ("collectionmode" ),"DELIMITED" ).ToUpper ().Equals ("PUSHEACHENTRY" ))collectionMode =Ga .n ;
jNy elementMap = new jNy ();
// The paired inputs are checked for equal counts before the loop pairs them by index, so a missing
// partner fails here and not partway through the mapping.
if (ctx .GetInputCount ("elementmappath" )!=ctx .GetInputCount ("elementmapname" ))throw new RSBException ("JSONGetOps" ,"You must specify an elementmappath for each elementmapname, and vice versa." );
for (int i=0;i<ctx .GetInputItem ().GetAttrCount ("elementmappath" );i ++)elementMap .W (ctx .GetInput ("elementmappath" ,i ),ctx .GetInput ("elementmapname" ,i ));
// Result-code, success-code and error-message paths are added to the element map under fixed
// names, and that is how PushRow finds "resultcodexpath" and "errormsgxpath" as row attributes.
if (!KK .aG (ctx .GetInput ("resultcodexpath" )))elementMap .W (ctx .GetInput ("resultcodexpath" ),"resultcodexpath" );
if (!KK .aG (ctx .GetInput ("resultsuccesscode" )))elementMap .W (ctx .GetInput ("resultsuccesscode" ),"resultsuccesscode" );
if (!KK .aG (ctx .GetInput ("errormsgxpath" )))elementMap .W (ctx .GetInput ("errormsgxpath" ),"errormsgxpath" );
if (ctx .GetInputCount ("reflectedelementname" )>0) {
if (ctx .GetInputCount ("reflectedelementname" )!=ctx .GetInputCount ("reflectedelementvalue" ))throw new RSBException ("JSONGetOps" ,"You must specify an reflectedelementvalue for each reflectedelementname, and vice versa." );
int reflectedCount =ctx .GetInputItem ().GetAttrCount ("reflectedelementname" );
reflectedNames = new string [reflectedCount ];
reflectedValues = new string [reflectedCount ];
for (int i=0;i<reflectedCount ;i ++){
reflectedNames [i]= ctx .GetInput ("reflectedelementname" ,i );
reflectedValues [i]= ctx .GetInput ("reflectedelementvalue" ,i );
}
}
for (int i=0;i<ctx .GetInputItem ().GetAttrCount ("currencyname" );i ++){
if (currencyColumns == null )currencyColumns = new BmU <string >();
currencyColumns .Add (ctx .GetInput ("currencyname" ,i ));
}
int format = 0 ;
string formatName = KK .Rx (ctx .GetInput ("JSONFormat" ),"JSON" ).ToUpper ();
// The format name is uppercased before it is compared: "ldjson" gives 2, "JsonRows" gives 1, an
// absent value gives "JSON" and 0, and anything else throws.
if (formatName .Equals("JSON" ))format =0;else if (formatName .Equals ("JSONROWS" ))format =1;else if (formatName .Equals ("LDJSON" ))format =2;else throw new RSBException ("JSONStreamTableColumnsParser" ,"Invalid JSONFormat specified: " +formatName );
// JSONROWS builds a Ge into C and leaves base.g unset, so the later per-URI reset and the index
// save both skip it.
if (format ==1) {
C = new Ge (ctx );
C .M (this );
C .W (elementMap );
C .C (ctx .GetInput ("columnspath" ));
C .J (ctx .GetInput ("columnnamepath" ));
C .Q (ctx .GetInput ("rowvaluepath" ));
C .b (ctx .GetInput ("rowspath" ));
C .p (false );
C .R (KK .Rx (ctx .GetInput ("qualifycolumns" ),"none" ));
C .F (KK .Rs (ctx .GetInput ("dropprefixcount" ),0 ));
C .S (KK .Rs (ctx .GetInput ("flattenrowlimit" ),0 ));
jNy rowColumnMap = new jNy ();
if (ctx .GetInputCount ("rowcolumnmapname" )!=ctx .GetInputCount ("rowcolumnmapalias" ))throw new RSBException ("JSONGetOps" ,"You must specify an rowcolumnmapname for each rowcolumnmapalias, and vice versa." );
for (int i=0;i<ctx .GetInputItem ().GetAttrCount ("rowcolumnmapname" );i ++)rowColumnMap .W (ctx .GetInput ("rowcolumnmapname" ,i ),ctx .GetInput ("rowcolumnmapalias" ,i ));
C .v (rowColumnMap );
C .R ();
}else {
base .g = new QyF (ctx );
base .g .E ((Qv )this );
base .g .A (KK .Rk (ctx .GetInput ("getallrepeatelementtags" ),false ));
base .g .H (collectionMode );
// Only the first character of the pathdelimiter input is used.
base .g .C (KK .Rx (ctx .GetInput ("pathdelimiter" ),"." )[0]);
base .g .X (KK .Rx (ctx .GetInput ("acceptcontenttype" ),"" ));
base .g .W (KK .Rx (ctx .GetInput ("valuedelimiter" ),"," ));
base .g .o (KK .Rx (ctx .GetInput ("qualifycolumns" ),"none" ));
base .g .S (KK .Rs (ctx .GetInput ("dropprefixcount" ),0 ));
base .g .g (KK .Rs (ctx .GetInput ("flattenrowlimit" ),0 ));
base .g .dd (KK .Rk (ctx .GetInput ("pushoutervaluerow" ),false ));
base .g .dM (KK .Rk (ctx .GetInput ("pushrowsfornullrepeat" ),true ));
((QyF )base .g ).H (KK .Rx (ctx .GetInput ("datamodel" ),"" ));
((QyF )base .g ).L (false );
((QyF )base .g ).R (false );
((QyF )base .g ).H (KK .Rk (ctx .GetInput ("preferinnermostrowaggregate" ),false ));
((QyF )base .g ).U (KK .Rk (ctx .GetInput ("pushkeycolumn" ),true ));
((QyF )base .g ).F (KK .Rx (ctx .GetInput ("keycolumnname" ),"" ));
((QyF )base .g ).T (KK .Rx (ctx .GetInput ("keycolumntabledelimiter" ),":" ));
((QyF )base .g ).A (KK .Rx (ctx .GetInput ("parenttablename" ),"" ));
((QyF )base .g ).J (parentTablePath );
// Both JSON and LDJSON share the QyF path; LDJSON differs only by this k call.
if (format ==2)base .g .k ("LDJSON" );
// Indexes from an earlier run, read from the state store, are restored before any URI is parsed.
if (savedIndexes != null )((QyF )base .g ).X (savedIndexes .h );
if (!KK .aG (ctx .GetInput ("errormsgxpath" )))((QyF )base .g ).T (true );
jNy repeatNameMap = new jNy ();
if (ctx .GetInputCount ("repeatnameelementmappath" )!=ctx .GetInputCount ("repeatnameelementmapname" ))throw new RSBException ("JSONGetOps" ,"You must specify an repeatnameelementmappath for each repeatnameelementmapname, and vice versa." );
for (int i=0;i<ctx .GetInputItem ().GetAttrCount ("repeatnameelementmappath" );i ++)repeatNameMap .W (ctx .GetInput ("repeatnameelementmappath" ,i ),ctx .GetInput ("repeatnameelementmapname" ,i ));
BmU <string >repeatElements = new BmU <string >();
for (int i=0;i<ctx .GetInputItem ().GetAttrCount ("repeatelement" );i ++)repeatElements .Add (ctx .GetInput ("repeatelement" ,i ));
// A non-empty parent table path also counts as a repeat element, so QyF does not fall back to
// detecting repeats itself.
if (!KK .aG (parentTablePath ))repeatElements .Add (parentTablePath );
base .g .ye (elementMap );
base .g .X (repeatNameMap );
// This call comes last: QyF.yy turns on repeat detection only when the list it receives is empty.
base .g .yy (repeatElements );
}
// Both lists are cleared at the start of each run, so they describe only the URIs of this Exec.
failedUris .Clear ();
errorMessages .Clear ();
int uriCount = uris .hK ();
// M is set to false only when more than one URI will be read.
if (uriCount > 1)M = false ;
try {
for (int i=0;i<uriCount ;i ++){
try {
// The parser is reset before each URI, so state from one document does not carry into the next.
if (base .g != null )base .g .o ();
currentUri = uris .iu (i );
if (logger != null )logger .ja (2,"[JSON] " ,"Reading JSON file at " +currentUri );
this .F (ctx ,currentUri );
// F can leave an error in base.E instead of throwing it. When errors are collected, the error is
// recorded and cleared, so the loop goes on and the throw after the loop is avoided.
if (pushErrorsInResultSet && base .E != null ){
failedUris .Add (currentUri );
errorMessages .Add (base .E .GetMessage ());
base .E =null;
}
}catch (RSBException ex) {
if (pushErrorsInResultSet ){
failedUris .Add (currentUri );
errorMessages .Add (ex .GetMessage ());
base .E =null;
}else throw ;
}
}
}finally {
// Q runs whether the loop finishes or throws.
this .Q ();
}
// An error stored in base.E and not cleared above, which is the case when errors are not
// collected, is thrown only after Q has run.
if (base .E != null )throw base .E ;
// The indexes are written back under the same key read earlier, so the next run's line that
// restores saved indexes picks them up.
if (stateStore != null && base .g != null ){
savedIndexes = new Qyc ();
savedIndexes .h = ((QyF )base .g ).k ();
stateStore .Oc ("jsonsavedindexes" ,savedIndexes );
}
}
}
/// <summary>
/// jt and jZ both push a row, while jd is an empty callback.
/// </summary>
public void jt (RSBContext ctx ) {
this .PushRow (ctx );
}
public void jd (RSBContext ctx ) {
}
public void jZ (RSBContext ctx ) {
this .PushRow (ctx );
}
/// <summary>Called for each row of data</summary>
void PushRow (RSBContext ctx ) {
// The count goes up before the checks, so the first row sees 1.
rowCount ++;
RSBItem item = ctx .GetOutputItem ();
// Only the first row is checked. If it has a result code, the code is compared case-insensitively
// with the resultsuccesscode input, so "OK" against "ok" passes, and a mismatch throws with the
// error-message value. With no result code, the mere presence of an error message throws.
if (rowCount ==1) {
if (item .GetKeyIndex ().ContainsKey ("resultcodexpath" )){
if (!item .GetAttr ("resultcodexpath" ,0 ).ToLower ().Equals (ctx .GetInput ("resultsuccesscode" ).ToLower ()))throw new RSBException ("JSONGetOps" ,item .GetAttr ("errormsgxpath" ,0 ));
}else if (item .GetKeyIndex ().ContainsKey ("errormsgxpath" ))throw new RSBException ("JSONGetOps" ,item .GetAttr ("errormsgxpath" ,0 ));
}
// rows@next is taken from the running row count.
if (pushRowsNext )item .SetAttr ("rows@next" ,KK .aM (rowCount ));
// Header and cookie columns are added only when base.Y exists; every requested name gets an
// attribute, whatever the lookup returns.
if (responseHeaders != null && base .Y != null ){
Nmy <string ,string >headers =base .Y .M ();
string[] names = responseHeaders ;
for (int i=0;i<names .Length ;i ++){
string name = names [i];
item .SetAttr ("header:" +name ,headers .b (name ));
}
}
if (responseCookies != null && base .Y != null ){
Nmy <string ,string >cookies =base .Y .U ();
string[] names = responseCookies ;
for (int i=0;i<names .Length ;i ++){
string name = names [i];
item .SetAttr ("cookie:" +name ,cookies .b (name ));
}
}
// The resource column name is Qys.P in lowercase, and its value is the URI currently being read.
if (includeResourceColumns )item .SetAttr (Qys .P .ToLower (),currentUri );
if (reflectedValues != null ){
// The first row sets reflected values by name and records each one's index through NOj.U of that
// name; later rows reuse those indexes.
if (rowCount ==1) {
reflectedIndexes = new int [reflectedValues .Length ];
for (int i=0;i<reflectedNames .Length ;i ++){
item .SetAttr (reflectedNames [i],reflectedValues [i]);
reflectedIndexes [i]= item .GetAttrIndex (NOj .U (reflectedNames [i]));
}
}else {
// The names are dropped once the indexes exist, since later rows use only reflectedIndexes.
reflectedNames = null;
for (int i=0;i<reflectedValues .Length ;i ++)item .SetAttr (reflectedIndexes [i],reflectedValues [i]);
}
}
if (currencyColumns !=null )
using (jNh<string >columns =currencyColumns .M ()){
while (columns .MoveNext ()){
string column = columns .get_Current ();
string value = item .GetAttr (column );
// Empty currency values are left as they are; non-empty ones are replaced by KK.Rv's result.
if (!KK .aG (value )){
value =KK .Rv (value );
item .SetAttr (column ,value );
}
}
}
// The item is pushed only after every extra attribute has been set on it.
ctx .PushItem ();
}
public BmU<string> b () {
return failedUris;
}
public BmU<string> H () {
return errorMessages;
}
public void g (BmU<string> list ) {
uris = list ;
}
/// <summary>
/// The "uri" values are read in input order, which is also the order Exec parses them in.
/// </summary>
BmU<string> GetUris () {
BmU<string> list = new BmU<string>();
int count = context.GetInputCount("uri");
for (int i=0;i<count ;i ++)list.Add(context.GetInput("uri",i ));
return list;
}
}
/// <summary>
/// Carries the h value of QyF between runs through the state store, under the "jsonsavedindexes"
/// key.
/// </summary>
internal sealed class Qyc :WI{
public QO h = null;
public void rx () {
}
}
internal class QyF :Gc {
/// <summary>
/// Turned on only by yy with an empty list. firstRepeat stays true until the first repeating object
/// is found, and pendingValues buffers by path the values seen before that moment.
/// </summary>
internal bool detectRepeats = false ;
internal bool firstRepeat = true ;
internal Nmy <string ,string >pendingValues = new Nmy <string ,string >();
public QyF (RSBContext ctx ):base(ctx ) {
}
public override void yy (BmU<string> repeatElements ) {
base.yy (repeatElements );
// An empty list clears the known repeat paths in akc and has the parser find them from the tokens
// instead.
if (repeatElements .hK ()==0) {
this .akc .Clear ();
detectRepeats = true ;
}
}
public override void ji (string token ) {
// An exception is stored in ajy instead of thrown, and every later token is ignored once ajy is
// set.
if (this .ajy !=null )return ;
try {
if (detectRepeats ){
// A "json" token when j is Gh.ajx registers "/json" as a repeat path, adding it to akc only once.
if (this .j ==Gh .ajx && token .Equals ("json" )){
this .aki .z ("/json" );
if (!this .akc .Contains ("/json" ))this .akc .Add ("/json" );
firstRepeat = false ;
}else if (firstRepeat && token .Equals ("json" )){
this .aki .z ("/json" );
}else if (token .Equals ("{" )&& this .akr .D (this .akr .J ()-2).Equals ("[" )){
if (firstRepeat ){
this .aki .U ();
this .FlushPendingValues ();
}
// The current path is recorded as a repeat path only once, and only unless t is 0 while aki.D()
// holds.
if (!(this .t ==0 &&this .aki .D ())){
string path = base .D .ToString ();
if (!this .akc .Contains (path ))this .akc .Add (path );
}
firstRepeat = false ;
}
}
base .ji (token );
}catch (Exception ex ) {
this .ajy =ex ;
}
}
protected internal override void ya (string value ) {
// Before the first repeat is found, a non-null h is buffered under the current path when one of
// the two aka/aki conditions holds; the value then goes to the base class in every case.
if (detectRepeats &&firstRepeat &&this .h !=null ){
string path = base .D .ToString ();
if (b &&this .aka .ContainsKey (path ))this .pendingValues .rB (path ,h );else if (akb &&this .aki .D ())this .pendingValues .rB (path ,this .h );
}
base .ya (value );
}
/// <summary>
/// Buffered values are replayed into aki: paths mapped in aka (when b is set) use F with the mapped
/// name, and the rest use A. The buffer is emptied afterwards.
/// </summary>
void FlushPendingValues () {
jNQ keys = this .pendingValues .E ();
while (keys .sh ()){
string path = (string )keys .sq ();
if (b &&this .aka .ContainsKey (path ))this .aki .F (path ,(string )aka .S (path ),this .pendingValues .b (path ));else this .aki .A (path ,this .pendingValues .b (path ));
}
this .pendingValues .Clear ();
}
/// <summary>
/// Gives null when the column is unknown, the value list is empty, or the column's index is past
/// its end. A nested jNl entry yields its first element.
/// </summary>
public string X (string column ) {
if (this .aki .R ().ContainsKey (column )){
jNl values = this .aki .b ();
if (values .D ()>0 ){
int index = (int )this .aki .R ().S (column );
if (index <values .D ()){
if (values .F (index )is jNl )return (string )((jNl )values .F (index )).F (0);else return (string )values .F (index );
}
}
}
return null ;
}
}
/// <summary>
/// A parser that escapes path characters in tokens, detects repeats, adds key columns and, in
/// PARENTTABLES mode, qualifies values with a stacked table prefix.
/// </summary>
internal class Qye :GF {
private bool addKeyColumns = true ;
private string keyColumnName = "_id" ;
private int tableQualifyMode = 0 ;
private string tableDelimiter = ":" ;
private string parentTableName = null ;
private int dataModel = 0 ;
private bool flattenObjects = false ;
private bool flattenObjectsWithValues = false ;
private bool flattenArrays = false ;
private string rootName = "json" ;
private bool detectRepeats = false ;
private Nmy<string ,string >keyColumnPaths = new Nmy<string ,string >();
private Nmy<string ,string >renamedKeyColumns = new Nmy<string ,string >();
private BmU<string > keyColumns = new BmU<string >();
private BmU<string > parentKeyColumns = new BmU<string >();
/// <summary>
/// tablePrefix and prefixLengths work as a stack: U saves the current length and appends a name,
/// and R truncates back to the last saved length.
/// </summary>
protected internal jNx tablePrefix = new jNx (1024);
private dZ prefixLengths = new dZ (64);
private Nmy<string ,string >parentTablePaths = new Nmy<string ,string >();
private Nmy<string ,string >renamedTables = new Nmy<string ,string >();
private bool escapedPaths = false ;
public Qye (RSBContext ctx ):base(ctx ) {
}
public override void yy (BmU<string> repeatElements ) {
base.yy (repeatElements );
if (repeatElements .hK ()==0){
this .akc .Clear ();
detectRepeats = true ;
}
keyColumnPaths .Clear ();
// The PARENTTABLES mode survives only under dataModel 1, so N must be called before yy for this
// check to see the model.
if (dataModel !=1)tableQualifyMode =0;
}
/// <summary>Get a list of all keys found in the document.</summary>
public BmU <string >D () {
// The list is built from keyColumnPaths only while it is empty; once filled, later calls return it
// unchanged.
if (keyColumns ==null )keyColumns =new BmU <string >();
if (keyColumns .hK ()==0) {
jNQ keys = this .keyColumnPaths .E ();
while (keys .sh ())keyColumns .Add ((string )keys .sq ());
}
return keyColumns ;
}
public Nmy <string ,string >A () {
return renamedKeyColumns ;
}
public BmU <string >Y () {
return parentKeyColumns ;
}
public Nmy <string ,string >o () {
return renamedTables ;
}
public bool C () {
return escapedPaths ;
}
public void W (bool value ) {
addKeyColumns = value ;
}
public void g (string name ) {
if (KK .aG (name ))return ;
keyColumnName = name ;
}
public void C (string mode ) {
mode = mode .ToUpper ();
// The comparison ignores case; every value other than PARENTTABLES gives mode 0.
if (mode .Equals ("PARENTTABLES" ))tableQualifyMode =1;else tableQualifyMode =0;
}
public void o (string delimiter ) {
tableDelimiter = delimiter ;
}
public void p (string name ) {
parentTableName = name ;
}
public void I (string path ) {
if (KK .aG (path )||!KK .aG (this .parentTableName ))return ;
string name = Gh .Y (path );
this .parentTableName = jNR .C (name ,name .LastIndexOf ('/' )+1);
}
public void N (string model ) {
model = model .ToUpper ();
// RELATIONAL gives 2 and FLATTENEDDOCUMENTS gives 1, ignoring case; everything else gives 0.
if (model .Equals ("RELATIONAL" ))dataModel =2;else if (model .Equals ("FLATTENEDDOCUMENTS" ))dataModel =1;else dataModel =0;
}
public void M (string flatten ) {
// All three flags are reset first, so a null argument turns them all off. OBJECTS and
// OBJECTSWITHVALUES exclude each other, and whichever comes later in the list wins.
flattenObjects = false ;
flattenObjectsWithValues = false ;
flattenArrays = false ;
if (flatten ==null )return ;
string[] options = KK .ak (flatten .ToUpper (),"," );
for (int i=0;i<options .Length ;i ++){
string option = options [i];
if (option .Equals ("OBJECTS" )){
flattenObjects =true ;
flattenObjectsWithValues =false ;
}else if (option .Equals ("OBJECTSWITHVALUES" )){
flattenObjectsWithValues =true ;
flattenObjects =false ;
}else if (option .Equals ("ARRAYS" ))flattenArrays =true ;
}
}
public void v (string name ) {
if (KK .aG (name ))this .rootName = "json" ;else this .rootName = name ;
}
public override void ja (string value ) {
if (this .ajy !=null )return ;
try {
// h becomes null when akr.U() is 5 and otherwise takes the value; braretec receives the value only
// when base.C.Q() is false.
if (this .akr .U ()==5)this .h =null;else this .h =value ;
if (!base .C .Q ())this .braretec .Kw (value );
}catch (Exception ex ) {
this .ajy =ex ;
}
}
public override void ji (string token ) {
if (this .ajy !=null )return ;
try {
// In tokens longer than one character, backslashes and slashes are replaced with "~bs~" and "~fs~"
// so they are not taken as path separators, and C() then reports that escaping happened.
if (token .Length > 1) {
if (token .IndexOf ('\\' )>=0) {
token =KK .Bo (token ,"\\" ,"~bs~" );
this .escapedPaths =true ;
}
if (token .IndexOf ('/' )>=0) {
token =KK .Bo (token ,"/" ,"~fs~" );
this .escapedPaths =true ;
}
}
if (detectRepeats &&this .j ==Gh .ajx && token .Equals ("json" )){this .aki .z ("/json" );}else if (detectRepeats && token .Equals ("{" )){
int parentIndex = this .akr .J ()-2;
if (this .akr .D (parentIndex ).Equals ("[" )){
// Under dataModel 0, once a repeat path is known, nested arrays of objects are not treated as new
// repeats.
if (!(this .dataModel ==0 &&this .aki .D ())){
if (!this .aki .D ())this .ja ();
string path = base .D .ToString ();
this .aki .z (path );
if (!base .C .Q ()){
base .l .E (path );
base .C .M ();
}
}
}else if (this .flattenObjects || this .flattenObjectsWithValues ){
if (!(this .dataModel ==0 &&this .aki .D ())){
if (!this .aki .D ())this .ja ();
this .aki .z (base .D .ToString ());
}
}
}
base .ji (token );
if (!this .aki .D ())return ;
// At the depth of the current repeat path, the table prefix is rootName at the top level (akr.J()
// of 2) and otherwise comes from the path. L resolves name clashes, and the resulting name is
// pushed and mapped to the repeat path.
if (this .tableQualifyMode ==1 &&this .akt &&base .C .Q ()&&base .D .U ()==this .aki .I ().Length ) {
string prefix ;
if (this .akr .J ()==2)prefix =this .rootName ;else prefix =TG .F (base .D .ToString (),this .tableDelimiter ,this .akj );
string tableName = this .L (this .parentTablePaths ,this .renamedTables ,prefix +this .tableDelimiter ,this .tableDelimiter );
this .U (tableName );
this .parentTablePaths .rB (this .tablePrefix .ToString (),this .aki .I ());
}
if (this .addKeyColumns &&this .akt &&base .D .U ()==this .aki .I ().Length )this .AddKeyColumnForCurrentPath ();
}catch (Exception ex ) {
this .ajy =ex ;
}
}
public override void jr (string token ) {
if (this .ajy !=null )return ;
// A "}" that closes the current repeat path pops the table prefix pushed when that object opened.
if (this .tableQualifyMode ==1 &&this .aki .D () &&base .C .Q () &&token .Equals ("}" ) && base .D .ToString ().Equals (this .aki .I ()))this .R ();
bool pending =false ;
// A key column for an empty token is added before base.jr if the repeat path is already known;
// otherwise it is deferred and retried after base.jr, which may establish it.
if (this .addKeyColumns &&KK .aG (token )) {
try {
if (this .aki .D ()){
if (base .D .U ()==this .aki .I ().Length )this .AddKeyColumnForCurrentPath ();
}else pending =true ;
}catch (Exception ex ){
this .ajy =ex ;
}
}
base .jr (token );
if (!this .addKeyColumns ||!pending ||!this .aki .D ()||!KK .aG (token ))return ;
if (base .D .U ()==this .aki .I ().Length ) {
try {
this .AddKeyColumnForCurrentPath ();
}catch (Exception ex ) {
this .ajy =ex ;
}
}
}
protected internal override void ya (string value ) {
if (this .tableQualifyMode ==1 ){
// In PARENTTABLES mode, h and the current table prefix are stored instead of the value passed in.
if (this .aki .D () &&base .C .Q ())this .aki .T (base .D .ToString (),this .tablePrefix .ToString (),null ,this .h );
}else base .ya (value );
}
protected internal override void ju (string path , string value ) {
if (this .tableQualifyMode ==1 )this .aki .T (path ,this .tablePrefix .ToString (),null ,value );else base .ju (path ,value );
}
void AddKeyColumnForCurrentPath () {
if (!this .addKeyColumns )return ;
this .AddKeyColumn (base .D .ToString ());
}
void AddKeyColumn (string path ) {
if (!this .addKeyColumns )return ;
// RELATIONAL adds a parent key named parentTableName plus keyColumnName (for example "items" plus
// "_id" gives "items_id") and the plain key column; keyColumnPaths keeps the first path for each
// name.
if (this .dataModel ==2 ) {
if (!KK .aG (this .parentTableName )) {
string parentKey = this .parentTableName +this .keyColumnName ;
if (!this .parentKeyColumns .Contains (parentKey ))this .parentKeyColumns .Add (parentKey );
this .aki .F (path +"/" +parentKey ,parentKey ,null );
}
this .aki .F (path +"/" +this .keyColumnName ,this .keyColumnName ,null );
if (!this .keyColumnPaths .ContainsKey (this .keyColumnName ))this .keyColumnPaths .rB (this .keyColumnName ,path );
}else if (this .dataModel ==1 ) {
string columnName ;
if (this .tableQualifyMode ==1 )columnName =this .tablePrefix .ToString ()+this .keyColumnName ;else columnName =TG .F (path ,this .tableDelimiter ,this .akj )+this .tableDelimiter +this .keyColumnName ;
// A new name is simply recorded. A clash on a path ending in Gh.ajv is rebuilt with TG.n and
// overwrites the entry, and any other clash is made unique through L with "_".
if (!this .keyColumnPaths .ContainsKey (columnName ))this .keyColumnPaths .rB (columnName ,path );else if (this .akj &&path .EndsWith (Gh .ajv )) {
if (this .tableQualifyMode ==1 )columnName =this .tablePrefix .ToString ()+this .keyColumnName ;else columnName =TG .n (path ,this .tableDelimiter ,this .akj ,true )+this .tableDelimiter +this .keyColumnName ;
this .keyColumnPaths .rB (columnName ,path );
}else {
columnName =this .L (this .keyColumnPaths ,this .renamedKeyColumns ,columnName ,"_" );
this .keyColumnPaths .rB (columnName ,path );
}
this .aki .F (path +"/" +this .keyColumnName ,columnName ,null );
}
}
protected internal string L (Nmy<string,string> names , Nmy<string,string> renamed , string name , string delimiter ) {
string result =name ;
// The loop repeats while the name maps to a path other than the current repeat path. The number of
// delimiters sets the depth; for example "a:b" with ":" gives depth 1. The existing entry is then
// requalified with more of its own path and recorded as renamed, while the new name is qualified
// from the current path.
while (names .ContainsKey (result ) &&!names .b (result ).Equals (this .aki .I ())) {
int position ;
string existingPath ;
int depth =0;
position =result .IndexOf (delimiter );
while (position >0) {
depth ++;
position =result .IndexOf (delimiter ,position +1);
}
existingPath =names .b (result );
string qualified =TG .F (TG .S (existingPath ,depth ),delimiter ,this .akj )+delimiter +result ;
names .E (result );
names .rB (qualified ,existingPath );
renamed .rB (result ,qualified );
result =TG .F (TG .S (base .D .ToString (),depth ),delimiter ,this .akj )+delimiter +result ;
}
return result ;
}
protected internal void U (string tableName ) {
// The old length is pushed before the name is appended, so that R can undo exactly this append.
this .prefixLengths .I (this .tablePrefix .U ());
this .tablePrefix .Kw (tableName );
}
protected internal void R () {
// An empty stack makes R do nothing, so an unmatched pop leaves the prefix as it is.
if (this .prefixLengths .F ()==0)return ;
this .tablePrefix .C (this .prefixLengths .S ());
}
}
}
