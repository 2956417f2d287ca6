/*
 * Turns a stream of JSON start, end and value events into flat key/value rows. Handlers track the
 * current position as path strings and pass values to PathBuilder under the names that
 * PathValueMap assigns to those paths. JsonFlattenWriter keeps keyPath and, when useFlatKeys is
 * set, a second flatKeyPath, and can add generated id columns for repeated items depending on
 * TranslateName; CompleteDocument then drains the collected rows to the result handler or the
 * context. JsonFlattenCaptureWriter extends it to collect a whole mapped array or object as one
 * value, and stops tracking mapped keys once each has been written. JsonFlattenAggregateWriter
 * records entries per path, with an optional depth limit and a type tag per path. Several handlers
 * store the first exception in dul and return at once while it is set.
 */
namespace AmazonS3Metadata  {
using System;

internal class JsonFlattenWriter : JsonStream  {
protected internal PathBuffer keyPath;
protected internal IntStack keyPathStack;
protected internal PathBuffer flatKeyPath;
protected internal IntStack flatKeyPathStack;
/// <summary>
/// Set by SetValueMap when any mapped key has '[' after its first character; it turns on the
/// keyPath and flatKeyPath lookups in WriteValue.
/// </summary>
protected internal bool hasIndexedElements = false;
/// <summary>
/// Set by SetValueMap when any mapped key ends with "]"; WriteValue then also tries the key path
/// extended with the current array index.
/// </summary>
protected internal bool endsWithArrayIndex = false;
/// <summary>
/// When true, every object opening counts as an item boundary, and RegisterArrayKeys does nothing
/// unless this is set.
/// </summary>
protected internal bool preserveStructure = false;
/// <summary>
/// Appended to paths and column names to form the generated id keys.
/// </summary>
protected internal string idSuffix = "_id";
protected internal bool useFlatKeys = false;
private string contextPattern = "";

/// <summary>
/// Stays -1 until the first mode 2 registration records the context key length; later keys of that
/// exact length count as new outer items.
/// </summary>
private int contextPathLength = -1;

/// <summary>
/// When non-empty, mode 2 adds a contextPrefix+idSuffix column carrying counters[0], and
/// CompleteDocument may hold rows back as the outer row.
/// </summary>
private string contextPrefix = null;

/// <summary>
/// 0 turns id generation off, 1 keeps one counter per builder path, 2 keeps an outer counter in
/// slot 0 and an inner counter in slot 1.
/// </summary>
protected internal int TranslateName = 0;
private string keySeparator = ":";
/// <summary>
/// In mode 1 the slot for a path comes from counterIndexes; counters and counterNames share that
/// index and grow together in GrowCounters.
/// </summary>
private int[] counters = new int[12];
private string[] counterNames = new string[12];
private MessageDictionary<string, int> counterIndexes = new MessageDictionary<string, int>();
/// <summary>
/// Column position of the generated id column, taken the first time its name appears in
/// PathBuilder.e(); CompleteDocument reads it to decide which rows to hold.
/// </summary>
private int idColumnIndex = -1;

public JsonFlattenWriter(IActionContext context): base(context) {
keyPath = new PathBuffer( BufferSettings );
this.keyPathStack = keyPath.G();
this.flatKeyPath = new PathBuffer( BufferSettings );
flatKeyPathStack = this.flatKeyPath.G();
}
/// <summary>
/// Scans the mapped keys once, so WriteValue only does the costlier indexed lookups when a key
/// needs them. For example "/a/b[2]" sets both flags, while "/a[1]/b" sets only hasIndexedElements.
/// </summary>
public override void SetValueMap(KeyDictionary map){
base.SetValueMap(map);
if (HasPathMappings){
KeyEnumerator keys = PathValueMap.N();
while (keys.zC()){

string key  = (string)keys.Oz();
if (!endsWithArrayIndex && key.EndsWith("]")){
endsWithArrayIndex = true;
}
if (!this.hasIndexedElements && key.IndexOf('[') > 0) {
this.hasIndexedElements = true;
}
}
}
}
public override void SetCaseSensitive(bool caseSensitive){
base.SetCaseSensitive(caseSensitive);
keyPath.S(caseSensitive);
this.flatKeyPath.S(caseSensitive);
}
/// <summary>
/// The flat path is updated before keyPath; if that update throws, the exception is stored and
/// keyPath is left as it was.
/// </summary>
public override void HandleStartElement(string name){
if (dul != null) {
return ;
}
base.HandleStartElement(name);
name  = ResolveElementName(name);
if (useFlatKeys) {
try {
this.UpdateFlatKeyPath(name,  IsArrayOpened,  IsObjectOpened);
} catch (Exception ex) {
dul = ex;
return ;
}
}
if (PathBuilder.G()) {
try {
UpdateKeyPath(name,  IsArrayOpened,  IsObjectOpened);
// With preserveStructure, ids are registered as each object opens, before any of its values are
// written.
if (this.preserveStructure && IsObjectOpened) {
OnArrayItemEnd();
}
} catch (Exception ex) {
dul = ex;
}
}
}
/// <summary>
/// keyPath gets a final update only for an end name for which ResponseDecoder.JJ holds and while
/// keyPath is no longer than the builder path. base.HandleEndElement runs between that update and
/// keyPath.y, so the base handler sees the updated path.
/// </summary>
public override void HandleEndElement(string name){
if (dul != null) {
return ;
}
string resolved = ResolveElementName(name);
try {
if (ResponseDecoder.JJ(resolved) && keyPath.c() <= PathBuilder.V().Length) {
UpdateKeyPath(resolved,  false,  false);
}
base.HandleEndElement(name);
if (! ResponseDecoder.JJ(resolved)) {
keyPath.y();
if (useFlatKeys) {
flatKeyPath.y();
}
}
}catch(Exception ex) {
dul = ex;
}
}
/// <summary>
/// Tries three sources in order: keys ending in an array index, then direct hits on keyPath or
/// flatKeyPath, then the keep-empty aggregate. A direct hit in the second stage returns early.
/// </summary>
protected internal override void WriteValue(string value){
// The candidate key is keyPath extended with the index taken from the last reader token; it is
// read as a string, keyPath.y is called, and on a match the current value goes under the mapped
// name.
if (endsWithArrayIndex && ResponseDecoder.JJ(value)) {
int index = base.Reader.H() - 1;
keyPath.i(base.Reader.M(index));
string indexedKey  = keyPath.ToString();
keyPath.y();
if (PathValueMap.ContainsKey(indexedKey)) {
PathBuilder.B(indexedKey,  (string)PathValueMap.B(indexedKey),  base.CurrentValue);
}
if (useFlatKeys) {
this.flatKeyPath.i(base.Reader.M(index));
string indexedFlatKey = this.flatKeyPath.ToString();
this.flatKeyPath.y();
if (PathValueMap.ContainsKey(indexedFlatKey)) {
PathBuilder.B(indexedFlatKey,  (string)PathValueMap.B(indexedFlatKey),  base.CurrentValue);
}
}
}
if (hasIndexedElements) {
string currentKey = keyPath.ToString();
if (PathValueMap.ContainsKey(currentKey)) {
PathBuilder.B(currentKey,  (string)PathValueMap.B(currentKey),  base.CurrentValue);
// The value is also written to the plain path only when keyPath.o() holds and the matched key
// differs in length from pathStack, that is, when the indexed key is not just the plain path.
if (keyPath.o() && currentKey.Length != this.pathStack.c()) {
base.WriteValueToPath(value,  true);
}
return ;
}
if (useFlatKeys) {
string currentFlatKey = this.flatKeyPath.ToString();
if (PathValueMap.ContainsKey(currentFlatKey)) {
PathBuilder.B(currentFlatKey,  (string)PathValueMap.B(currentFlatKey),  base.CurrentValue);
if (this.flatKeyPath.o() && currentFlatKey.Length != this.pathStack.c()) {
base.WriteValueToPath(value,  true);
}
return ;
}
}
}
// Multi-value paths go straight to base.WriteValue. Otherwise the value is added under keyPath
// unless that key is mapped, since mapped keys were handled above.
if (KeepEmptyElements && PathBuilder.G()) {
if (this.HasRepeatedPaths && MultiValuePaths.Contains(PathBuilder.V())) {
base.WriteValue(value);
return ;
}
string aggregateKey = keyPath.ToString();
if (!(HasPathMappings && PathValueMap.ContainsKey(aggregateKey))) {
PathBuilder.e(aggregateKey,  base.CurrentValue);
}
}
base.WriteValueToPath(value,  true);
}
/// <summary>
/// Loops while PathBuilder.B() holds and builds one row per pass. In mode 2 with a prefix, a row
/// whose id column is missing, or whose value at idColumnIndex satisfies ResponseDecoder.JJ, is
/// kept as outerRow and not emitted. Only the last such row survives.
/// </summary>
protected internal override void CompleteDocument(){
bool emitted  = false;
ObjectList outerRow = null;
IPropertyBag row;
KeyDictionary columns;
int outerIndex;
while (PathBuilder.B()) {
EmitPageLink();
row  = OwningContext.OF();
row.On( true );
row.Ob( PathBuilder.H() );
row.OX( PathBuilder.e() );
if (this.TranslateName == 2 && !ResponseDecoder.JJ(contextPrefix) && (idColumnIndex < 0 || ResponseDecoder.JJ(row.pz(idColumnIndex)))) {
outerRow = row.OJ() as ObjectList;
}
else {
emitted = true;
if (base.ResultHandler == null) {
OwningContext.Ob();
}
 else {
base.ResultHandler.wh(OwningContext);
}
}
}
// The extra outer-value row is written only when no row was emitted and both OuterValueRequested
// and EmitOuterValue are set.
if (emitted || !OuterValueRequested || !EmitOuterValue) {
return ;
}
row = this.OwningContext.OF();
row.On( true );
if (outerRow != null) {
columns = this.PathBuilder.e();
// Reuses the column index of "@isoutervalue" if it is registered; otherwise registers it at index
// columns.G() and uses that.
if (columns.ContainsKey("@isoutervalue")) {
outerIndex = (int)columns.B("@isoutervalue");
}
else {
outerIndex = columns.G();
columns.B("@isoutervalue",  columns.G());
}
// Pads outerRow with nulls until position outerIndex can be set to "true".
while (outerRow.e()<= outerIndex) {
outerRow.Add(null);
}
outerRow.V(outerIndex,  "true");
row.Ob( outerRow );
}
else {
// With no held row, the flag is recorded through PathBuilder under "/json/@isoutervalue" instead.
this.PathBuilder.B("/json/@isoutervalue",  "@isoutervalue",  "true");
this.PathBuilder.R();
row.Ob( this.PathBuilder.H() );
}
row.OX( this.PathBuilder.e() );
if (base.ResultHandler == null) {
this.OwningContext.Ob();
}
 else {
base.ResultHandler.wh(this.OwningContext);
}
}
/// <summary>
/// Works in two regimes. Deeper than the builder path, container openings add the element at reader
/// position H()-2 when that token is "[" (otherwise keyPath.V()), and plain names go to keyPath.e.
/// At or above it, only array openings that pass JsonPathHelper.D do the same; anything else calls
/// keyPath.N and reloads keyPath from pathStack's string.
/// </summary>
private void UpdateKeyPath(string name,  bool arrayOpened,  bool objectOpened){
int position;
if (keyPath.c() > this.PathBuilder.V().Length) {
if (arrayOpened || objectOpened) {
position = base.Reader.H() - 2;
if (base.Reader.V(position).Equals("[")) {
keyPath.i(base.Reader.M(position));
}
else {
keyPath.V();
}
}
else {
keyPath.e(name);
}
}
else {
if (arrayOpened && JsonPathHelper.D(base.Reader, base.Reader.H() - 1)) {
position = base.Reader.H() - 2;
if (base.Reader.V(position).Equals("[")) {
keyPath.i(base.Reader.M(position));
}
else {
keyPath.V();
}
}
else {
keyPath.N();
keyPath.D(this.pathStack.ToString());
}
}
}
/// <summary>
/// Unlike UpdateKeyPath there is no depth regime, and the first two branches act the same, so every
/// array or object opening uses the token at H()-2.
/// </summary>
private void UpdateFlatKeyPath(string name,  bool arrayOpened,  bool objectOpened){
int position;
if (arrayOpened && JsonPathHelper.D(base.Reader, base.Reader.H() - 1)) {
position = base.Reader.H() - 2;
if (base.Reader.V(position).Equals("[")) {
flatKeyPath.i(base.Reader.M(position));
}
else {
flatKeyPath.V();
}
}
else if (arrayOpened || objectOpened) {
position = base.Reader.H() - 2;
if (base.Reader.V(position).Equals("[")) {
flatKeyPath.i(base.Reader.M(position));
}
else {
flatKeyPath.V();
}
}
else {
flatKeyPath.e(name);
}
}
protected internal override void OnArrayItemEnd(){
RegisterArrayKeys( false );
}
/// <summary>
/// Runs only with preserveStructure set and TranslateName non-zero, and only when keyPath is
/// exactly as long as the builder path or that path is a repeated multi-value path.
/// </summary>
protected internal void RegisterArrayKeys(bool closingArray){
PathBuffer contextPath;
string contextKey;
int contextLength;
string prefixKey;
string idKey;
string mappedName;
string parentPath;
int counterIndex;
int previous;
if (this.preserveStructure && TranslateName != 0) {
if (keyPath.c() == this.PathBuilder.V().Length || (HasRepeatedPaths && MultiValuePaths.Contains(PathBuilder.V()))) {
if (TranslateName == 2) {
// Uses pathStack when keyPath is empty and paths repeat, because keyPath then holds nothing to
// build keys from.
contextPath = (keyPath.c() == 0 && HasRepeatedPaths) ? this.pathStack : keyPath;
contextKey = contextPath.ToString();
contextLength = contextKey.Length;
if (contextPathLength < 0) {
contextPathLength = contextLength;
}
// Keys shorter than the reference length add nothing; equal length means a new outer item, so the
// outer counter goes up.
if (contextLength < contextPathLength) {
}
else if (contextLength == contextPathLength) {
this.counters[0]++;
}
else if (contextKey.Length + (closingArray ? 2 : 0) == this.PathBuilder.V().Length) {
if (! ResponseDecoder.JJ(contextPrefix)) {
contextPath.e((contextPrefix + idSuffix));
prefixKey = contextPath.ToString();
contextPath.y();
if (PathValueMap.ContainsKey(prefixKey)) {
// A mapped name wins; otherwise the column is named contextPrefix+idSuffix, and the value is the
// current outer counter.
PathBuilder.B(prefixKey,  (string)PathValueMap.B(prefixKey),  ResponseDecoder.Vi(counters[0]));
}
else {
PathBuilder.B(prefixKey,  (contextPrefix + idSuffix),  ResponseDecoder.Vi(counters[0]));
}
}
// The inner counter rises on each matching item, so the first item gets 1, the second 2.
counters[1]++;
contextPath.e(idSuffix);
idKey = contextPath.ToString();
contextPath.y();
if (PathValueMap.ContainsKey(idKey)) {
mappedName = (string)PathValueMap.B(idKey);
PathBuilder.B(idKey,  mappedName,  ResponseDecoder.Vi(counters[1]));
if (idColumnIndex < 0 && PathBuilder.e().ContainsKey(mappedName)) {
this.idColumnIndex = (int)PathBuilder.e().B(mappedName);
}
}
else {
PathBuilder.B(idKey,  idSuffix,  ResponseDecoder.Vi(counters[1]));
if (idColumnIndex < 0 && PathBuilder.e().ContainsKey(idSuffix)) {
this.idColumnIndex = (int)PathBuilder.e().B(idSuffix);
}
}
}
else {
// Otherwise the id keys are built by string concatenation on the parent of the context key, and
// only when PathBuffer.H accepts the builder path against that parent.
parentPath = PathBuffer.e(contextKey,  CaseSensitive);
if (PathBuffer.H(this.PathBuilder.V(),  parentPath)) {
if (! ResponseDecoder.JJ(contextPrefix)) {
prefixKey = this.PathBuilder.V() + "/" + PathBuffer.S((contextPrefix + idSuffix),  CaseSensitive);
if (PathValueMap.ContainsKey(prefixKey)) {
PathBuilder.B(prefixKey,  (string)PathValueMap.B(prefixKey),  ResponseDecoder.Vi(counters[0]));
}
else {
PathBuilder.B(prefixKey,  (contextPrefix + idSuffix),  ResponseDecoder.Vi(counters[0]));
}
}
counters[1]++;
idKey = (parentPath + "/") + PathBuffer.S(idSuffix, CaseSensitive);
if (PathValueMap.ContainsKey(idKey)) {
mappedName = (string)PathValueMap.B(idKey);
PathBuilder.B(idKey,  mappedName,  ResponseDecoder.Vi(counters[1]));
if (this.idColumnIndex < 0 && PathBuilder.e().ContainsKey(mappedName)) {
this.idColumnIndex = (int)PathBuilder.e().B(mappedName);
}
}
else {
PathBuilder.B(idKey,  idSuffix,  ResponseDecoder.Vi(counters[1]));
if (this.idColumnIndex < 0 && PathBuilder.e().ContainsKey(idSuffix)) {
this.idColumnIndex = (int)PathBuilder.e().B(idSuffix);
}
}
}
}
}
else if (this.TranslateName == 1) {
// The first item of a new builder path takes slot counterIndexes.a(); the arrays are grown before
// the slot is stored so the index always fits.
if (! this.counterIndexes.ContainsKey(PathBuilder.V())) {
counterIndex = this.counterIndexes.a();
if (counterIndex >= this.counters.Length) {
GrowCounters();
}
this.counterIndexes.dC(this.PathBuilder.V(),  counterIndex);
this.counters[counterIndex] = 0;
// The column name is the formatted path plus separator and suffix, so with ":" and "_id" a path
// formatted as "items" gives "items:_id".
this.counterNames[counterIndex] = KeyFormatter.G(PathBuilder.V(),  keySeparator,  HasRepeatedPaths) + keySeparator + idSuffix;
if (HasRepeatedPaths) {
for (previous = counterIndex - 1; previous >= 0; previous--) {
if (this.counterNames[counterIndex].Equals(counterNames[previous])) {
counterNames[counterIndex] = KeyFormatter.S(PathBuilder.V(),  keySeparator,  HasRepeatedPaths,  true) + keySeparator + idSuffix;
break;
}
}
}
}
else {
counterIndex = this.counterIndexes.u(PathBuilder.V());
}
this.counters[counterIndex]++;
// Multi-value paths hang the id off the builder path itself; other paths hang it off keyPath.
if (HasRepeatedPaths && this.MultiValuePaths.Contains(PathBuilder.V())) {
idKey = (PathBuilder.V() + "/") + idSuffix;
}
else {
keyPath.e((idSuffix));
idKey = keyPath.ToString();
keyPath.y();
}
if (PathValueMap.ContainsKey(idKey)) {
PathBuilder.B(idKey,  (string)PathValueMap.B(idKey),  ResponseDecoder.Vi(counters[counterIndex]));
}
else {
PathBuilder.B(idKey,  counterNames[counterIndex],  ResponseDecoder.Vi(counters[counterIndex]));
}
}
}
}
}
/// <summary>
/// Doubles both arrays, for example from 12 to 24 slots, and copies the first counterIndexes.a()
/// entries so existing counters and names stay at their indexes.
/// </summary>
private void GrowCounters(){
int size = counters.Length * 2;
int[] grownCounters = new int[size];
string[] grownNames = new string[size];
int index = 0;
while (index<counterIndexes.a()) {
grownCounters[index] = counters[index];
grownNames[index] = counterNames[index];
index++;
}
counters = grownCounters;
counterNames = grownNames;
}
}
internal class JsonFlattenCaptureWriter : JsonFlattenWriter  {
private bool captureDisabled = false;
private bool valuesSuppressed = false;
private bool isCapturing = false;
private bool rootPending = false;
/// <summary>
/// Copy of the mapped keys; WriteValue removes each one as its path gets a value, and capture stops
/// once none are left.
/// </summary>
private KeyDictionary pendingKeys = null;
private ScopeStack captureScope = new ScopeStack();
/// <summary>
/// Last value seen while captureScope.V() is false; used when a name closes and cleared in
/// HandleEndElement's finally block.
/// </summary>
private string lastValue = null;
/// <summary>
/// Set before base.HandleEndElement runs and cleared in finally, so WriteValue sees it only for the
/// rest of that end event.
/// </summary>
internal bool isNameCaptured = false;

public JsonFlattenCaptureWriter(IActionContext context): base(context) {
}
/// <summary>
/// isCapturing starts true only when path mappings exist, and every mapped key starts out pending.
/// </summary>
public override void SetValueMap(KeyDictionary map){
base.SetValueMap(map);
if (HasPathMappings){
this.pendingKeys = new KeyDictionary(base.PathValueMap.G());
KeyEnumerator keys = base.PathValueMap.N();
while (keys.zC()){
this.pendingKeys.B(keys.Oz(),  "");
}
isCapturing = true;
}
else {
isCapturing = false;
}
}
public override void HandleValue(string value){
if (dul != null) {
return ;
}
base.HandleValue(value);
try {
if (!captureScope.V()) {
this.lastValue = value;
}
}catch (Exception ex) {
dul = ex;
}
}
public override void HandleStartElement(string name){
if (dul != null) {
return ;
}
base.HandleStartElement(name);
name  = ResolveElementName(name);
string currentPath  = this.pathStack.ToString();
// A root capture starts on a container opening before any page is emitted, when RootName is set
// and PathBuffer.H matches it against the current path; rootPending sends the captured text to
// LastValue on close.
if (!(this.IsPageEmitted || ResponseDecoder.JJ(this.RootName) || !this.IsArrayOpened && !this.IsObjectOpened || !PathBuffer.H(this.RootName,  currentPath))) {
this.captureScope.u(currentPath);
this.isCapturing = true;
this.rootPending = true;
}
else {
// Without a builder path, and with capture not disabled, there is nothing to do; an array opening
// exactly at builder depth is skipped unless JsonPathHelper.j holds for the last token.
if (! PathBuilder.G() && !this.captureDisabled) {
return ;
}
if (this.IsArrayOpened && this.pathStack.c() == this.PathBuilder.V().Length && !JsonPathHelper.j(Reader, Reader.H() - 1)) {
return ;
}
}

try{
if (this.isCapturing) {
if (this.IsArrayOpened || this.IsObjectOpened) {
string mappedPath  = this.pathStack.ToString();
if (base.PathValueMap.ContainsKey(mappedPath)) {
// A new capture scope starts unless the active scope's path starts with the mapped path, so the same
// path opening again stays in its scope and a nested mapped path opens a scope of its own.
if (captureScope.V() || !captureScope.H().StartsWith(mappedPath)) {
this.captureScope.u(mappedPath);
// Clearing pendingKeys also stops the pending-key bookkeeping in WriteValue for the rest of the
// document.
this.pendingKeys = null;
}
}
else if (captureScope.V() && (this.IsObjectOpened || JsonPathHelper.j(Reader, Reader.H() - 1)) && base.PathValueMap.ContainsKey((mappedPath + "/") + JsonPathHelper.G)) {
mappedPath = (mappedPath + "/") + JsonPathHelper.G;
this.captureScope.u(mappedPath);
this.pendingKeys = null;
}
if (this.hasIndexedElements) {
string indexedPath  = keyPath.ToString();
if (base.PathValueMap.ContainsKey(indexedPath)) {
if ( captureScope.V() || !PathBuffer.H(captureScope.H(), indexedPath) ) {
captureScope.u(indexedPath);
pendingKeys = null;
}
}
string flatPath  = flatKeyPath.ToString();
if (base.PathValueMap.ContainsKey(flatPath)) {
if ( captureScope.V() || !PathBuffer.H(captureScope.H(), flatPath) ) {
captureScope.u(flatPath);
pendingKeys = null;
}
}
}
}
// While captureScope.V() is false, each nested opening feeds its segment to the scope, y for
// arrays and e for objects.
if (!captureScope.V()) {
if ( IsArrayOpened ) {
this.captureScope.y(GetPathSegment(Reader.H() - 2,  null));
}
else if ( IsObjectOpened ) {
this.captureScope.e(GetPathSegment(Reader.H() - 2,  null));
}
}
}
}catch (Exception ex) {
dul = ex;
}
}
/// <summary>
/// "]" and "}" close through q and R; when captureScope.B() then holds, the scope's text goes to
/// LastValue for a pending root, or to PathBuilder under the scope path's mapped name, and
/// captureScope.a() follows.
/// </summary>
public override void HandleEndElement(string name){
if (dul != null) {
return ;
}
string resolved = ResolveElementName(name);
try {
if (!captureScope.V()) {
if (resolved.Equals("]")) {
captureScope.q();
if (captureScope.B()) {
if (this.rootPending && PathBuffer.H(this.RootName, captureScope.H())) {
this.LastValue = captureScope.G();
rootPending = false;
}
else {
PathBuilder.B(this.captureScope.H(),  (string)base.PathValueMap.B(captureScope.H()),  this.captureScope.G());
}
captureScope.a();
base.PendingArrayStart = false;
}
}
else if (resolved.Equals("}")) {
captureScope.R();
if (captureScope.B()) {
if (this.rootPending && PathBuffer.H(this.RootName, captureScope.H())) {
this.LastValue = captureScope.G();
rootPending = false;
}
else {
PathBuilder.B(this.captureScope.H(),  (string)base.PathValueMap.B(captureScope.H()),  this.captureScope.G());
}
captureScope.a();
}
}
else if (ResponseDecoder.JJ(resolved) || !(Reader.V() == 0 || Reader.V() == 1)) {
if (!captureScope.B()) {
captureScope.V(resolved,  this.lastValue);
isNameCaptured = true;
}
}
}
base.HandleEndElement(name);
}catch (Exception ex) {
dul = ex;
} finally {
lastValue = null;
isNameCaptured = false;
}
}
protected internal override void WriteValue(string value){
// When a name was just captured and ResponseDecoder.JJ holds for the value, only the index-ending
// keys are tried and base.WriteValue is skipped.
if (isNameCaptured && ResponseDecoder.JJ(value)) {
if (endsWithArrayIndex) {
int index = Reader.H() - 1;
keyPath.i(Reader.M(index));
string indexedKey  = keyPath.ToString();
keyPath.y();
if (base.PathValueMap.ContainsKey(indexedKey)) {
PathBuilder.B(indexedKey,  (string)base.PathValueMap.B(indexedKey),  CurrentValue);
}
index = Reader.H() - 1;
this.flatKeyPath.i(Reader.M(index));
string indexedFlatKey = this.flatKeyPath.ToString();
this.flatKeyPath.y();
if (base.PathValueMap.ContainsKey(indexedFlatKey)) {
PathBuilder.B(indexedFlatKey,  (string)base.PathValueMap.B(indexedFlatKey),  CurrentValue);
}
}
}
else {
// Each written path is struck from pendingKeys under its plain, indexed and flat forms; when the
// count reaches 0, capture is switched off.
if (!(this.valuesSuppressed || !isCapturing || pendingKeys == null || pendingKeys.G() <= 0)) {
string currentPath  = this.pathStack.ToString();
if (this.pendingKeys.ContainsKey(currentPath)) {
this.pendingKeys.Remove(currentPath);
}
if (this.hasIndexedElements) {
string indexedPath  = this.keyPath.ToString();
if (this.pendingKeys.ContainsKey(indexedPath)) {
this.pendingKeys.Remove(indexedPath);
}
string flatPath = this.flatKeyPath.ToString();
if (this.pendingKeys.ContainsKey(flatPath)) {
this.pendingKeys.Remove(flatPath);
}
}
if (this.pendingKeys.G() == 0) {
this.pendingKeys = null;
this.isCapturing = false;
}
}
base.WriteValue(value);
}
}
}
internal class JsonFlattenAggregateWriter : JsonStream  {
protected internal PathBuffer keyPath;
protected internal IntStack keyPathStack;
/// <summary>
/// 0 makes HasMaxDepth false; IsWithinDepth accepts any depth when this is negative, and only
/// depths below it otherwise.
/// </summary>
protected internal int maxDepth = 0;
/// <summary>
/// While true, object openings start no scope; only arrays do.
/// </summary>
protected internal bool rootIsArray = true;
protected internal bool trackValueTypes = false;
protected internal ScopeStack pathStack2 = new ScopeStack();
/// <summary>
/// Holds values seen while pathStack2.V() is false; pendingValues.V(0) runs after every end event.
/// </summary>
protected internal IntStack pendingValues = new IntStack();
protected internal MessageDictionary<string, string> valueTypes = new MessageDictionary<string, string>();

public JsonFlattenAggregateWriter(IActionContext context): base(context) {
this.keyPath = new PathBuffer( this.BufferSettings );
this.keyPathStack = this.keyPath.G();
this.PathBuilder.V( true );
}
public override MessageDictionary<string, string> GetFlattenedItems() {
MessageDictionary<string, string> items  = PathBuilder.a();
return items;
}
/// <summary>
/// Mappings are not supported by this writer, so any call throws.
/// </summary>
public override void SetValueMap(KeyDictionary map){
throw new FlattenException("JsonStreamFlatten" , "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
}
public override void SetCaseSensitive(bool caseSensitive){
base.SetCaseSensitive(caseSensitive);
keyPath.S(caseSensitive);
}
public override void HandleValue(string value){
base.HandleValue(value);
try {
if (!pathStack2.V()) {
this.pendingValues.Oh(value);
}
}catch (Exception ex) {
dul = ex;
}
}
public override void HandleStartElement(string name){
if (dul != null) {
return ;
}
base.HandleStartElement(name);
name  = ResolveElementName(name);
if (! this.PathBuilder.G()) {
return ;
}
// A repeated-path array opening exactly at builder depth is left to the base handler.
if (this.HasRepeatedPaths && this.IsArrayOpened && (this.pathStack.c() == this.PathBuilder.V().Length)) {
return ;
}
try{
// An object opening (when rootIsArray is false) or an array opening deeper than the builder path
// starts a scope at pathStack's string and can record its type. With a depth limit, an array
// opening also extends keyPath, or loads it from the array path if keyPath is empty.
if (pathStack2.V()) {
if (this.IsObjectOpened && !this.rootIsArray) {
if (this.pathStack.c() > this.PathBuilder.V().Length) {
string objectPath  = this.pathStack.ToString();
pathStack2.u(objectPath);
if (this.trackValueTypes) {
this.valueTypes.dC(objectPath,  "object");
}
}
}
else if (this.IsArrayOpened) {
if (this.pathStack.c() > this.PathBuilder.V().Length) {
string arrayPath  = this.pathStack.ToString();
pathStack2.u(arrayPath);
if (this.trackValueTypes) {
this.valueTypes.dC(arrayPath,  "array");
}
if (this.HasMaxDepth()) {
if (this.keyPath.c() > 0) {
this.keyPath.e(GetPathSegment(this.Reader.H() - 2,  null));
}
else {
this.keyPath.D(arrayPath);
}
}
}
}
}
else if (this.keyPath.c() > 0) {
if (this.IsArrayOpened || this.IsObjectOpened) {
// Walks back over tokens for which JsonPathHelper.j holds to find the token that decides the depth
// check.
int position  = Reader.H() - 2;
while (JsonPathHelper.j(Reader, position)){
position--;
}
if (this.IsWithinDepth(Reader.M(position))) {
if (Reader.V(position).Equals("[")) {
keyPath.i(Reader.M(position));
}
else {
keyPath.V();
}
// Nested scopes start only while pathStack2.e() is below 2.
if (pathStack2.e() < 2) {
if (this.IsObjectOpened && !this.rootIsArray) {
string nestedPath  = keyPath.ToString();
pathStack2.u(nestedPath);
if (this.trackValueTypes) {
this.valueTypes.dC(nestedPath,  "object");
}
}
else if (this.IsArrayOpened && this.HasMaxDepth()) {
string nestedPath  = keyPath.ToString();
pathStack2.u(nestedPath);
if (this.trackValueTypes) {
this.valueTypes.dC(nestedPath,  "array");
}
}
}
}
else {
keyPath.N();
}
}
else {
keyPath.e(name);
}
}
if (!pathStack2.V()) {
if (this.IsArrayOpened) {
pathStack2.y(GetPathSegment(Reader.H() - 2,  null));
}
else if (this.IsObjectOpened) {
pathStack2.e(GetPathSegment(Reader.H() - 2,  null));
}
}
}catch (Exception ex) {
dul = ex;
}
}
public override void HandleEndElement(string name){
try {
string resolved = ResolveElementName(name);
bool isMarker = ResponseDecoder.JJ(resolved);
if (!pathStack2.V()) {
if (resolved.Equals("]")) {
pathStack2.q();
if (pathStack2.B()) {
WriteEntry(pathStack2.H(),  pathStack2.G());
pathStack2.a();
base.PendingArrayStart = false;
}
}
else if (resolved.Equals("}")) {
pathStack2.R();
if (pathStack2.B()) {
WriteEntry(pathStack2.H(),  pathStack2.G());
pathStack2.a();
}
}
else if (isMarker || !(Reader.V() == 0 || Reader.V() == 1)) {
if (keyPath.c() > 0 && pathStack2.e() < 2) {
if (isMarker) {
int position  = Reader.M(Reader.H() - 1);
if (IsWithinDepth(position)) {
keyPath.i(position);
WriteEntry(keyPath.ToString(),  base.CurrentValue);
keyPath.y();
}
}
else {
WriteEntry(keyPath.ToString(),  base.CurrentValue);
}
}
if (!pathStack2.B()) {
pathStack2.V(resolved,  pendingValues.ToString());
}
}
}
else if (isMarker && (this.pathStack.c() == this.PathBuilder.V().Length)) {
int position  = this.Reader.M(this.Reader.H() - 1);
if (this.IsWithinDepth(position)) {
this.pathStack.i(position);
WriteEntry(this.pathStack.ToString(),  base.CurrentValue);
this.pathStack.y();
}
}
if (! isMarker) {
keyPath.y();
}
base.HandleEndElement(name);
}catch (Exception ex) {
dul = ex;
} finally {
pendingValues.V(0);
}
}
protected internal override void WriteValue(string value){
string currentPath  = this.pathStack.ToString();
// Before a page is emitted, values under the root path also become LastValue.
if (!this.IsPageEmitted && !ResponseDecoder.JJ(this.RootName) && PathBuffer.H(this.RootName,  currentPath)) {
this.LastValue = base.CurrentValue;
}
// Values go to PathBuilder here only while pathStack2.V() holds; otherwise they arrive through
// WriteEntry when their container closes.
if (PathBuilder.G() && pathStack2.V()) {
PathBuilder.e(currentPath,  base.CurrentValue);
}

}
/// <summary>
/// Subclasses can override this to change how each aggregated entry is stored.
/// </summary>
protected internal virtual void WriteEntry(string path,  string value){
PathBuilder.e(path,  value);
}
private bool HasMaxDepth(){
bool limited  = !(this.maxDepth == 0);
return limited;
}
private bool IsWithinDepth(int depth){
bool within  = (this.maxDepth < 0 || depth < maxDepth);
return within;
}
}
}
