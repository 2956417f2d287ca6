/*
 * Holds typed values and parameters, and collects table references from a tree of statements. Neg
 * stores a raw object with an integer type code and a derived Nel kind. It formats that object to
 * text through U and parses it back through the fc helpers. Nej wraps a Neg as an optionally
 * named, flagged parameter and clones the Neg when it is copied. New walks tables, joins and
 * nested statements; for each table and kind code it asks a dw filter (Ney, Neu, Neo) whether to
 * record it (jw), how to copy it (jN) and whether to descend (jk). NdN links handlers so each one
 * runs after the previous one, and failures are gathered in a shared list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections;
using System.Xml.Serialization;
using ht = EvdeFen.Lang.String;

namespace fn220P {
/// <summary>
/// Records only kind-2 tables whose P() part Nwu.C accepts, and descends only into kinds 0 and 1.
/// Its copies drop the fourth e() part that Neu and Neo keep.
/// </summary>
internal sealed class Ney : dw {
public NSq jN(NSq table, Nev kind) {
NSq result = new NSq(table.x(), table.I(), table.P());
return result;
}
public bool jw(NSq table, Nev kind) {
bool result = kind == (Nev)2 && Nwu.C(table.P());
return result;
}
public bool jk(NSq table, Nev kind) {
bool result = kind == (Nev)1 || kind == (Nev)0;
return result;
}
public Ney() {
}
}
/// <summary>
/// Records and descends into every table whatever its kind, copying x, I, P and e.
/// </summary>
internal sealed class Neu : dw {
public NSq jN(NSq table, Nev kind) {
NSq result = new NSq(table.x(), table.I(), table.P(), table.e());
return result;
}
public bool jw(NSq table, Nev kind) {
bool result = true;
return result;
}
public bool jk(NSq table, Nev kind) {
bool result = true;
return result;
}
public Neu() {
}
}
/// <summary>
/// Works like Neu but records nothing offered with kind 3. Descent is still unconditional.
/// </summary>
internal sealed class Neo : dw {
public NSq jN(NSq table, Nev kind) {
NSq result = new NSq(table.x(), table.I(), table.P(), table.e());
return result;
}
public bool jw(NSq table, Nev kind) {
bool result = !(kind == (Nev)3);
return result;
}
public bool jk(NSq table, Nev kind) {
bool result = true;
return result;
}
public Neo() {
}
}
/// <summary>
/// Its clones made by pl share rawValue and metadata with the source but get their own cachedText.
/// </summary>
public sealed class Neg : Njh {
private int type;
private Nel kind;
private Njb metadata;
private object rawValue;
private CultureInfo culture;
/// <summary>
/// Set only on the last branch of W(ht). It stays null when rawValue is already ht or is a string
/// that fc.UY accepts.
/// </summary>
private ht cachedText;
public Neg(Nel valueKind, string text) : this(valueKind, text, CultureInfo.InvariantCulture) {
}
/// <summary>
/// With kind 4 the type follows the parsed width: "42" gives 11 and "3000000000" gives 12, while
/// "abc" or null text throws inside ParseInteger and falls back to 8. Kind 3 gives type 3 and every
/// other kind gives 16. dateFormat is left null here, so U never applies ht formatting to these
/// values.
/// </summary>
public Neg(Nel valueKind, string text, CultureInfo textCulture) {
kind = valueKind;
if (valueKind == (Nel)4) {
try {
object number = ParseInteger(text, textCulture);
if (number is int) {
type = 11;
}
else  if (number is long) {
type = 12;
}
else {
type = 8;
}
}
catch (Exception) {
type = 8;
}
}
else  if (valueKind == (Nel)3) {
type = 3;
}
else {
type = 16;
}
rawValue = text;
culture = textCulture;
}
public Neg(int valueType, object value, Nco format) : this(valueType, value, format, CultureInfo.InvariantCulture, (Njb) null) {
}
/// <summary>
/// Passed to U, where null disables ht formatting. The typed constructors replace a null format
/// with the default I.
/// </summary>
private Nco dateFormat = null;
public Neg(int valueType, object value, Nco format, Njb valueMetadata) : this(valueType, value, format, CultureInfo.InvariantCulture, valueMetadata) {
}
public Neg(int valueType, object value, Nco format, CultureInfo valueCulture, Njb valueMetadata) {
type = valueType;
// Null or DBNull values map to kind 1 whatever the type code.
kind = ToValueKind(valueType, value);
rawValue = value;
culture = valueCulture;
if (format != null) {
dateFormat = format;
}
else {
dateFormat = I;
}
metadata = valueMetadata;
}
private Neg() {
}
public int Q() {
int result = type;
return result;
}
public Nel r() {
Nel result = kind;
return result;
}
public Njb a() {
Njb result = metadata;
return result;
}
public object t() {
object result = rawValue;
return result;
}
public string K(string defaultText) {
string result = W(defaultText, culture);
return result;
}
public string W(string defaultText, CultureInfo formatCulture) {
string result = U(rawValue, defaultText, dateFormat, formatCulture);
return result;
}
/// <summary>
/// Returns defaultText only for a null value. For ht values tg() picks the pattern: 0 uses g, 1
/// uses o and 2 uses b, with o and b falling back to g when null. Any other tg() result, and every
/// non-ht value, falls through. float, double and decimal values are formatted with the culture's
/// NumberFormat and a null format string; everything else uses ToString().
/// </summary>
public static string U(object value, string defaultText, Nco format, CultureInfo formatCulture) {
if (value != null) {
if (format != null && value is ht) {
{
ht text = (ht) value;
int textKind = text.tg();
if (textKind == 0) {
return text.Bk(format.g);
}
else  if (textKind == 1) {
return text.Bk(format.o != null ? format.o : format.g);
}
else  if (textKind == 2) {
return text.Bk(format.b != null ? format.b : format.g);
}
}
}
if (formatCulture != null && (value is float || value is double || value is decimal)) {
{
System.IFormatProvider formatter = formatCulture.NumberFormat;
return ((System.IFormattable) value).ToString(null, formatter);
}
}
return value.ToString();
}
else {
return defaultText;
}
}
/// <summary>
/// Returns rawValue itself, uncached, when it is ht, and returns fallback for strings that fc.UY
/// accepts. Otherwise it formats through K(null) once and returns that cachedText on later calls,
/// whatever fallback those calls pass.
/// </summary>
public ht W(ht fallback) {
if (cachedText == null) {
if (rawValue is ht) {
{
return (ht) rawValue;
}
}
else  if (rawValue is string && fc.UY((string) rawValue)) {
{
return fallback;
}
}
else {
{
string text = K(null);
cachedText = ht.v(text);
}
}
}
return cachedText;
}
public int e(int defaultValue) {
int result = fc.C(K(null), defaultValue, culture);
return result;
}
public double x(double defaultValue) {
double result = fc.d(K(null), defaultValue, culture);
return result;
}
/// <summary>
/// Picks the parser by type code: 11 goes through fc.C, 12 through fc.a and every other code
/// through fc.d, each with a zero default. Null text returns defaultValue unchanged.
/// </summary>
public object s(object defaultValue) {
string text = K(null);
if (text == null) {
return defaultValue;
}
else  if (type == 11) {
{
return fc.C(text, 0, culture);
}
}
else  if (type == 12) {
{
return fc.a(text, 0L, culture);
}
}
else {
return fc.d(text, 0d, culture);
}
}
public bool P(bool defaultValue) {
bool result = fc.wI(K(null), defaultValue);
return result;
}
/// <summary>
/// s, J, d and m return shared static instances, so each call yields the same object.
/// </summary>
public static Neg s() {
Neg result = NullValue;
return result;
}
public static Neg J() {
Neg result = EmptyValue;
return result;
}
public static Neg d() {
Neg result = TrueValue;
return result;
}
public static Neg m() {
Neg result = FalseValue;
return result;
}
/// <summary>
/// Null and DBNull are checked before the code, so they give kind 1 even with a numeric code. Codes
/// 26 and 27 give 5, as do 5, 6 and 17, and unlisted codes give 0. Example: code 11 with value 7
/// yields 4.
/// </summary>
private static Nel ToValueKind(int valueType, object value) {
if (value == null) {
return (Nel)1;
}
else  if (System.DBNull.Value.Equals(value)) {
return (Nel)1;
}
else  if (valueType == 26 || valueType == 27) {
{
return (Nel)5;
}
}
else {
int code = valueType;
if (code == 16) {
return (Nel)2;
}
else  if (code == 3) {
return (Nel)3;
}
else if (code == 2 || code == 7 || code == 8 || code == 10 || code == 11 || code == 12 || code == 15 || code == 21 ) {
return (Nel)4;
}
else  if (code == 5 || code == 6 || code == 17) {
return (Nel)5;
}
else  if (code == 1) {
return (Nel)6;
}
else {
return (Nel)0;
}
}
}
private static object ParseInteger(string text, CultureInfo textCulture) {
// Convert.ToInt64 with base 16 accepts the "0x" prefix. The result stays long even when it is
// small, so "0x10" gives 16 as a long and the constructor picks type 12.
if (text.StartsWith("0x")) {
object o = System.Convert.ToInt64(text, 16);
return o;
}
System.IFormatProvider formatter = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
if (textCulture != null) {
formatter = textCulture.NumberFormat;
}
{
// Parsing as long first keeps out-of-range text such as "3000000000" as a long. Values inside the
// int range are parsed again as int, so the constructor sees an int and picks type 11.
long nl = System.Convert.ToInt64(text, formatter);
if (nl < -2147483648L || nl > 2147483647L) {
return nl;
}
else {
int ng = System.Convert.ToInt32(text, formatter);
return ng;
}
}
}
/// <summary>
/// The default format that the typed constructors use when they receive null.
/// </summary>
public static readonly Nco I = new Nco("yyyy-MM-dd\'T\'HH:mm:ss.fffzzz", null, null);
/// <summary>
/// Built through the text constructor: NullValue gets kind 1 with type 16, EmptyValue kind 2 with
/// type 16, and TrueValue and FalseValue kind 3 with type 3.
/// </summary>
private static Neg NullValue = new Neg((Nel)1, "NULL");
private static Neg EmptyValue = new Neg((Nel)2, "");
private static Neg TrueValue = new Neg((Nel)3, "TRUE");
private static Neg FalseValue = new Neg((Nel)3, "FALSE");
public object pl() {
Neg copy = new Neg();
copy.CopyFrom(this);
object result = copy;
return result;
}
/// <summary>
/// rawValue, metadata, dateFormat and culture are copied by reference. Only cachedText is rebuilt,
/// as a new ht made from its U() output, so the clone has a separate cache.
/// </summary>
private void CopyFrom(Neg source) {
type = source.type;
kind = source.kind;
rawValue = source.rawValue;
metadata = source.metadata;
cachedText = source.cachedText == null ? null : new ht(source.cachedText.U());
dateFormat = source.dateFormat;
culture = source.culture;
}
}
public sealed class Nej : Nlg {
private Neg value;
public Nej(Nel valueKind, string text) : this((string) null, new Neg(valueKind, text)) {
}
public Nej(string parameterName) : this(parameterName, (Neg) null) {
}
public Nej(Neg parameterValue) : this((string) null, parameterValue) {
}
public Nej(string parameterName, Neg parameterValue) : this(parameterName, false, parameterValue) {
}
public Nej(string parameterName, bool parameterFlag, Neg parameterValue) : this(parameterName, parameterFlag, parameterValue, (string) null) {
}
private readonly string name;
private readonly bool flag;
private readonly string annotation;
public Nej(string parameterName, bool parameterFlag, Neg parameterValue, string parameterAnnotation) {
value = parameterValue;
name = parameterName;
flag = parameterFlag;
annotation = parameterAnnotation;
}
public bool Q() {
bool result = flag;
return result;
}
public override Neg Vg() {
Neg result;
if (value == null) {
result = Neg.s();
}
else {
result = value;
}
return result;
}
public override bool Vj() {
bool result = value != null;
return result;
}
public bool O() {
bool result = name != null && !name.Equals("");
return result;
}
public string J() {
string result = name;
return result;
}
public object v() {
object result;
if (value != null) {
result = value.t();
}
else {
result = null;
}
return result;
}
public string I() {
string result;
if (value != null) {
result = value.K((string) null);
}
else {
result = null;
}
return result;
}
public int W() {
int result;
if (value != null) {
result = value.Q();
}
else {
result = -99;
}
return result;
}
/// <summary>
/// Builds the placeholder by passing the dialect's L() pattern and "@{0}" to fc.wQ, then filling
/// the result through fc.gA with ktq.Rf(name, 1). A null or empty name supplies an empty string
/// instead.
/// </summary>
public string b(Njd dialect) {
string pattern = fc.wQ(dialect.L(), "@{0}");
string suffix = "";
if (name != null && name.Length > 0) {
{
suffix = ktq.Rf(name, 1);
}
}
string result = fc.gA(pattern, new string[] {suffix});
return result;
}
public void n(Neg parameterValue) {
value = parameterValue;
}
/// <summary>
/// Keeps name, flag and annotation. uA then sets the value to a clone, so the two parameters do not
/// share a Neg.
/// </summary>
public override object pl() {
Nej copy = new Nej(name, flag, (Neg) null, annotation);
copy.uA(this);
object result = copy;
return result;
}
/// <summary>
/// Copies under a new name with the flag reset to false and the annotation to null; only the value
/// is cloned across.
/// </summary>
public Nej m(string parameterName) {
Nej copy = new Nej(parameterName, (Neg) null);
copy.uA(this);
Nej result = copy;
return result;
}
protected override void uA(Nlg other) {
Nej source = (Nej) other;
value = source.value == null ? null : (Neg) source.value.pl();
}
/// <summary>
/// L, U and Y return these shared instances. n() changes the value of whichever instance it is
/// called on, including these.
/// </summary>
private static readonly Nej NullParameter = new Nej(Neg.s());
private static readonly Nej TrueParameter = new Nej(Neg.d());
private static readonly Nej FalseParameter = new Nej(Neg.m());
public static Nej L() {
Nej result = NullParameter;
return result;
}
public static Nej U() {
Nej result = TrueParameter;
return result;
}
public static Nej Y() {
Nej result = FalseParameter;
return result;
}
}
/// <summary>
/// Wildcard "*" entry. Vj is always false and Vg is the shared null value.
/// </summary>
internal sealed class NeA : NAy, NjR {
public NeA() : base("*") {
}
public override bool Equals(string text) {
// Matches only the exact text "*", and only when fc.UY does not accept the text.
bool result = (!fc.UY(text) && text.Equals("*")) ? true : false;
return result;
}
public override bool Vj() {
bool result = false;
return result;
}
public override Neg Vg() {
Neg result = Neg.s();
return result;
}
public override object pl() {
// The clone keeps the table held in the base field l, and uA copies the remaining state.
NeA copy = new NeA(this.l);
copy.uA(this);
object result = copy;
return result;
}
public NeA(NSq table) : base(table, "*") {
}
}
/// <summary>
/// Named statement whose visitor entry RS does nothing. Clones start with a null source and take
/// the base state and the name through uh.
/// </summary>
public class NeS : Njq {
private string name;
public NeS(string statementName, lg source) : base(source) {
name = statementName;
}
private NeS(lg source) : base(source) {
}
public string O() {
string result = name;
return result;
}
public override void RS(Njy visitor) {
}
public override object pl() {
NeS copy = new NeS((lg) null);
copy.uh(this);
object result = copy;
return result;
}
protected override void uh(Njq other) {
base.uh(other);
NeS source = (NeS) other;
name = source.name;
}
}
/// <summary>
/// Nested statements and inner tables are walked by a fresh collector, and its results are appended
/// after the outer table, so an outer entry comes before its contents.
/// </summary>
internal sealed class New : Njy {
private readonly Nlf<NSq> tables;
private readonly dw filter;
public New(Nlf<NSq> collected, dw tableFilter) {
tables = collected;
filter = tableFilter;
}
/// <summary>
/// Kind codes offered to the filter: 1 for NR tables, 0 for Nf tables, 2 for other non-Ny tables
/// and for each table on the NP() chain, 6 for Ny tables, and 5 for the table made from Nh().
/// </summary>
public void Rc(NSq table) {
if (table.NR()) {
{
if (filter.jw(table, (Nev) 1)) {
{
tables.Add(filter.jN(table, (Nev) 1));
}
}
if (filter.jk(table, (Nev) 1)) {
{
NSe statement = table.b();
Nlf<NSq> found = new Nlf<NSq>();
New collector = new New(found, filter);
try {
statement.RS(collector);
}
catch (System.Exception e) {
// A failure in the nested walk is rethrown as hb labelled "TableCollector", carrying fc.PE's
// result for the original exception.
throw new hb("TableCollector", fc.PE(e));
}
tables.O(found);
}
}
}
}
else  if (table.Nf()) {
{
if (filter.jw(table, (Nev) 0)) {
{
tables.Add(filter.jN(table, (Nev) 0));
}
}
if (filter.jk(table, (Nev) 0)) {
{
NSq inner = table.v();
Nlf<NSq> found = new Nlf<NSq>();
New collector = new New(found, filter);
try {
inner.RS(collector);
}
catch (System.Exception e) {
throw new hb("TableCollector", fc.PE(e));
}
tables.O(found);
}
}
}
}
else {
{
if (!table.Ny() && filter.jw(table, (Nev) 2)) {
{
tables.Add(filter.jN(table, (Nev) 2));
}
}
if (table.Ny() && filter.jw(table, (Nev) 6)) {
tables.Add(filter.jN(table, (Nev) 6));
}
NAN node = table.NP();
NSq joined;
// Follows the node list from NP() through r() until null, offering each node's table as kind 2
// without the Ny check used for the main table.
while (node != null) {
joined = node.P();
if (filter.jw(joined, (Nev) 2)) {
{
tables.Add(filter.jN(joined, (Nev) 2));
}
}
node = node.r();
}
}
}
// Runs after all three branches. The joined table from d().m() passes through this same method, so
// its own joins are followed recursively.
if (table.Ng()) {
{
NAS join = table.d();
NSq next;
next = join.m();
this.Rc(next);
}
}
NSl source = table.Nh();
if (source != null) {
{
if (!fc.UY(source.v())) {
{
// A source is made into a table through NSq.I only when fc.UY does not accept its v(). That table
// is offered as kind 5 and is never descended into.
NSq sourceTable = NSq.I(source.v());
if (filter.jw(sourceTable, (Nev) 5)) {
{
tables.Add(filter.jN(sourceTable, (Nev) 5));
}
}
}
}
}
}
}
public void Rc(Njq statement) {
}
public void Rc(Nlj expression) {
}
/// <summary>
/// For Nlv and Nlb nodes, asks jk with kind 1 about a temporary NSq wrapping the statement, then
/// visits the statement with this collector. Its tables therefore go straight into the current
/// list, not a nested one. Other node types are ignored.
/// </summary>
public void Rc(Nld node) {
if (node is Nlv) {
{
NSe statement = ((Nlv) node).W();
if (filter.jk(new NSq(statement, (string) null), (Nev) 1)) {
{
try {
statement.RS(this);
}
catch (System.Exception e) {
throw new hb("TableCollector", fc.PE(e));
}
}
}
}
}
else if (node is Nlb) {
{
NSe statement = ((Nlb) node).v();
if (filter.jk(new NSq(statement, (string) null), (Nev) 1)) {
{
try {
statement.RS(this);
}
catch (System.Exception e) {
throw new hb("TableCollector", fc.PE(e));
}
}
}
}
}
}
}
internal class Nec : Ngt {
public Nec(Ned owner, Nlf<Nlj> expressions) : base(owner, expressions) {
}
}
/// <summary>
/// Comparison operator paired with its operand, both fixed at construction.
/// </summary>
public sealed class Net {
private readonly Neq op;
private readonly Nlg operand;
public Net(Neq comparison, Nlg value) {
this.op = comparison;
operand = value;
}
public Neq v() {
Neq result = this.op;
return result;
}
public Nlg J() {
Nlg result = operand;
return result;
}
}
/// <summary>
/// M is the next handler in the chain and L is an optional shared error list.
/// </summary>
internal abstract class NdN : Ndx {
protected internal readonly NdN M;
protected internal readonly IList<Exception> L;
public abstract void hp(Njq statement, Ndy context);
protected internal NdN(NdN next, IList<Exception> errors) {
M = next;
L = errors;
}
/// <summary>
/// Runs hp and catches any exception without rethrowing it, adding it to L when L is present. In
/// finally, M.r runs with the same statement and context unless NMP.b returns true for the caught
/// exception, which is null when hp succeeded. An exception thrown by M.r itself is not caught
/// here.
/// </summary>
public void r(Njq statement, Ndy context) {
System.Exception failure = null;
try {
try {
hp(statement, context);
}
catch (System.Exception e) {
failure = e;
if (L != null) {
{
L.Add(e);
}
}
}
}
finally {
if (M != null && !NMP.b(failure)) {
{
M.r(statement, context);
}
}
}
}
}
}
