/*
 * Maps between SQL type names and integer type codes, sorts names by suffix and function names by
 * fixed word lists, and walks query trees to collect tables, join columns and leaf columns. Table
 * collection runs a Udo visitor through Accept with an el rewriter, and the rewriter decides which
 * tables are kept and in what form. DbValue stores a raw value with a kind, type code, culture and
 * date format, and turns it into text, numbers, booleans or dates on request. LiteralExpression
 * wraps an optional name around a DbValue, and StarColumn and NamedQuery are small expression and
 * rowset types.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace DataProvider.Metadata{
internal sealed class SqlTypeHelpers {

  public SqlTypeHelpers() {}

  public static String[] CurrentKeywords = { "CURRENT_TIME",
                                     "CURRENT_TIMESTAMP",
                                     "CURRENT_DATE",
                                     "LOCALTIME",
                                     "LOCALTIMESTAMP" };

/// <summary>
/// Codes 14 and 10 both give SMALLINT; any code without a case here, 21 among them, falls back to
/// VARCHAR.
/// </summary>
public static string SqlTypeName(int column) {
switch (column) {
case 1: 
return "BINARY";
case 3: 
return "BIT";
case 5: 
return "DATE";
case 6: 
return "TIMESTAMP";
case 17: 
return "TIME";
case 7: 
return "DECIMAL";
case 8: 
return "DOUBLE";
case 14: 
return "SMALLINT";
case 10: 
return "SMALLINT";
case 11: 
return "INTEGER";
case 12: 
return "BIGINT";
case 15: 
return "FLOAT";
case 16: 
return "VARCHAR";
case 9: 
return "UUID";
}
return "VARCHAR";
}
/// <summary>
/// Names are tried in this order with Mh and the first match wins; a name that matches none gives
/// 16, the VARCHAR code, so unknown types are treated as text.
/// </summary>
public static int SqlTypeCode(string type) {
if (KeywordValidator.Mh(type, "VARCHAR")) return 16;
if (KeywordValidator.Mh(type, "BIT")) return 3;
if (KeywordValidator.Mh(type, "BINARY")) return 1;
if (KeywordValidator.Mh(type, "VARBINARY")) return 1;
if (KeywordValidator.Mh(type, "BIGINT")) return 12;
if (KeywordValidator.Mh(type, "INTEGER")) return 11;
if (KeywordValidator.Mh(type, "SMALLINT")) return 10;
if (KeywordValidator.Mh(type, "FLOAT")) return 15;
if (KeywordValidator.Mh(type, "DOUBLE")) return 8;
if (KeywordValidator.Mh(type, "DECIMAL")) return 7;
if (KeywordValidator.Mh(type, "NUMERIC")) return 21;
if (KeywordValidator.Mh(type, "DATE")) return 5;
if (KeywordValidator.Mh(type, "TIME")) return 17;
if (KeywordValidator.Mh(type, "TIMESTAMP")) return 6;
if (KeywordValidator.Mh(type, "UUID")) return 9;
return 16;
}
public static bool IsNumericTypeName(string type) {
return IsNumericTypeCode(SqlTypeCode(type));
}
/// <summary>
/// Only the approximate and decimal codes 15, 8, 7 and 21 count; the integer codes 10, 11 and 12
/// are not numeric by this test.
/// </summary>
public static bool IsNumericTypeCode(int type) {
return (type == 15 || type == 8 || type == 7 || type == 21);
}
public static bool HasCacheSuffix(string name) {
// The name is lowercased first, so "Orders#TEMP" passes the temp check as well; a null name throws
// NullReferenceException.
return (name.ToLower().EndsWith("#cache"));
}
public static bool HasTempSuffix(string name) {
return (name.ToLower().EndsWith("#temp"));
}
public static bool HasDeletedSuffix(string name) {
return (name.ToLower().EndsWith("#deleted"));
}
public static bool IsEmptyOrDummyName(string name) {

// A name that fails Xp counts as empty, so it returns true here, whereas IsDummyName returns false
// for the same input.
if (!KeywordValidator.Xp(name)) {
return true;
}
return IsDummyName(name);
}
public static bool IsDummyName(string name) {

if (!KeywordValidator.Xp(name)) {
return false;
}
int len;
len = name.IndexOf('#');
// The '#' must be the first character, and b then compares "#dummy" against the name from that
// position.
return (len == 0 && KeywordValidator.b("#dummy", 0, name, len));
}
public static bool IsAggregateFunction(string s) {

bool ret = false;
// Each entry is tested against s with StringUtil2.o, and the loop stops at the first match; a null
// s returns false without any test.
string [] agg = new String[]{"AVG", "SUM", "MIN", "MAX", "COUNT", "STDEV", "STDEVP", "VAR", "VARP", "COUNT_BIG", "_ROW_NUMBER_"};
if (s != null) {
foreach (string a in agg) {
if (StringUtil2.o(a, s)) {
ret = true;
break;
}
}
}
return ret;
}
public static bool IsWindowFunction(string s) {

bool ret = false;
string [] agg = new String[]{"RANK", "DENSE_RANK", "ROW_NUMBER", "NTILE", "PERCENT_RANK", "LAG"};
if (s != null) {
foreach (string a in agg) {
if (StringUtil2.o(a, s)) {
ret = true;
break;
}
}
}
return ret;
}
public static bool IsPlainSource(ConnectionContext table) {

// A source is plain only when all four checks are false; any one true check makes it non-plain.
return !table.xu() && !table.xx() && !table.xf() && !table.xO();
}
/// <summary>
/// The Udo visitor adds tables to ret while Accept walks the tree, and TableNameRewriter picks
/// which tables are kept and how they are rebuilt, so the list is complete only after Accept
/// returns.
/// </summary>
public static ColumnList<ConnectionContext> CollectTables(IRowsetSource qm) {

ColumnList<ConnectionContext> ret = new ColumnList<ConnectionContext>();
Udo ts = new Udo(ret, new TableNameRewriter());
qm.Accept(ts);
return ret;
}
/// <summary>
/// Same walk as CollectTables, but the caller's rewriter decides inclusion and descent.
/// </summary>
public static ColumnList<ConnectionContext> CollectTablesWith(IRowsetSource qm, el resolver) {

ColumnList<ConnectionContext> ret = new ColumnList<ConnectionContext>();
Udo ts = new Udo(ret, resolver);
qm.Accept(ts);
return ret;
}
/// <summary>
/// Items keep the source's enumeration order, and an item is copied only when filter.CL returns 0;
/// the finally block disposes the enumerator even if CL throws.
/// </summary>
public static void CopyWhere<T>(ColumnList<T> source, ColumnList<T> target, bAl<T> filter) where T : bIb {

bhm<T> it = source.m();
try {
while (it.MoveNext()) {
T item = it.Current;
if (filter.CL(item) == 0) {
target.Add(item);
}
}
} finally {
if (it != null) {
((IDisposable)it).Dispose();
}
}
}
public static void CollectSources(global::QueryContext query) {

// A query whose LH is null is left alone; a bZe is split into u() and m(), and each side is
// handled on its own.
if (query.LH() == null) {
return;
}
if (query is bZe) {
CollectSources(((bZe)query).u());
CollectSources(((bZe)query).m());
} else {
// The sources list must be filled by the first Accept before bZA is given it, and bhp runs only
// after that.
ColumnList<ConnectionContext> sources = new ColumnList<ConnectionContext>();
Udo ts = new Udo(sources, new CopyAllRewriter());
query.Accept(ts);
query.Accept(new bZA(sources));
query.Accept(new bhp());
}
}
public static ConnectionContext MakeTempTable(ConnectionContext table) {

// The new table takes its name from W plus "#Temp", so "Orders" becomes "Orders#Temp", a string
// that HasTempSuffix accepts.
string id = table.W() + "#Temp";
return ConnectionContext.t(table.x(), table.g(), id).o();
}
public static void AppendColumns(IRowsetSource qm, IList<ParameterEntry> cols) {

// Either argument being null makes this a no-op rather than an error.
if (qm == null || cols == null) {
return;
}
ColumnList<IColumnExpr> colToks = qm.LT();
for (int i = 0; i < colToks.F(); i++) {
var col = colToks.S(i);
if (!(col.LR())) {
continue;
} else {
// Lj is cast to LiteralExpression, which throws InvalidCastException for any other node; each
// entry gets the literal's name and a null value.
cols.Add(new ParameterEntry(((LiteralExpression)col.Lj()).GetName(), null));
}
}
AppendJoinColumns(qm.LC(), cols);
}
public static void AppendJoinColumns(Condition frm, IList<ParameterEntry> cols) {

if (frm == null || cols == null) {
return;
}
// For a comparison the named literal is looked for on E() first and is added only when b() is a
// ColumnRef; b() is searched only when E() holds no named literal.
if (frm is ComparisonCondition) {
var jn = (ComparisonCondition)frm;
IExpression left = FindColumnNode(jn.E());
if (left != null) {
if (jn.b() is ColumnRef) {
cols.Add(new ParameterEntry(((LiteralExpression)left).GetName(), null));
}
} else {
IExpression right = FindColumnNode(jn.b());
if ((right != null) && (jn.E() is ColumnRef)) {
cols.Add(new ParameterEntry(((LiteralExpression)right).GetName(), null));
}
}
} else if (frm is BinaryExpression) {
var c = (BinaryExpression)frm;
if (c.r() is Condition) AppendJoinColumns((Condition)c.r(), cols);
if (c.S() is Condition) AppendJoinColumns((Condition)c.S(), cols);
} else if (frm is bhq) {
var fw = ((bhq)frm).o();
if (fw is Condition) AppendJoinColumns((Condition)fw, cols);
}
}
/// <summary>
/// Comparison operands are added b() first, then E(), and only when they are column expressions;
/// BinaryExpression operands are recursed whatever their type; all other nodes add nothing.
/// </summary>
public static void CollectLeafColumns(IExpression expr, IList<IColumnExpr> cols) {

if (expr != null && cols != null) {
if (expr != null) {
if (expr is ComparisonCondition) {
var bx = (ComparisonCondition)expr;
IExpression left = bx.b(), right = bx.E();
if (left is IColumnExpr) cols.Add((IColumnExpr)left);
if (right is IColumnExpr) cols.Add((IColumnExpr)right);
} else if (expr is BinaryExpression) {
var b = (BinaryExpression)expr;
IExpression jA = b.r(), kv = b.S();
CollectLeafColumns(jA, cols);
CollectLeafColumns(kv, cols);
} else if (expr is bhq) {
var fh = (bhq)expr;
CollectLeafColumns(fh.o(), cols);
}
}
}
}
/// <summary>
/// NUMBER gives int, long or decimal according to the type code (see GetTypedValue), DATE gives a
/// TimedObject, BOOL falls back to true, and any kind without a branch here gives the raw object
/// unchanged.
/// </summary>
public static object ToNativeValue(DbValue v) {
if (v == null) {
return null;
}
ParameterKind type = v.GetKind();
object val;
if (type == ParameterKind.STRING) {
val = v.GetText("");
} else if (type == ParameterKind.NUMBER) {
val = v.GetTypedValue(0);
} else if (type == ParameterKind.BOOL) {
val = v.AsBool(true);
} else if (type == ParameterKind.DATE) {
val = v.GetCachedText(null);
} else if (type == ParameterKind.NULL) {
val = null;
} else {
val = v.GetRawValue();
}
return val;
}
/// <summary>
/// Numbers are stored as their ToString text and re-parsed by the constructor, so 42 becomes NUMBER
/// "42" with type code 11; numeric types not listed, byte for one, fall through to OTHER.
/// </summary>
public static DbValue WrapValue(object o) {
if (o == null) {
return new DbValue(ParameterKind.NULL, "");
} else if (o is string) {
return new DbValue(ParameterKind.STRING, (string)o);
} else if (o is short || o is int || o is long || o is decimal || o is float || o is double) {
return new DbValue(ParameterKind.NUMBER, o.ToString());
} else if (o is bool) {
return new DbValue(ParameterKind.BOOL, (bool)o ? "true" : "false");
} else if (o is TimedObject) {
return new DbValue(ParameterKind.DATE, o.ToString());
} else if (o is byte[]) {
return new DbValue(ParameterKind.BI, o.ToString());
}
return new DbValue(ParameterKind.OTHER, o.ToString());
}
public static string NormalizeName(string source) {
// A name with no '#' is returned as Gr left it; otherwise StringUtil2.V is applied over the range
// up to the first '#'.
string src = KeywordValidator.Gr(source, '@');

int index = src.IndexOf ("#");

if (index > -1) {
src = StringUtil2.V (src, 0, index);
}
return src;
}
public static ComparisonCondition CreateColumnRef(string oleft, ComparisonOperator op, string oright) {
IExpression right;
// A null right side becomes a NULL literal rather than the string "null"; every other value goes
// in as a STRING literal, numbers included.
if (oright == null) {
right = new LiteralExpression(ParameterKind.NULL, null);
} else {
right = new LiteralExpression(ParameterKind.STRING, oright);
}
return new ComparisonCondition(new ColumnRef(oleft), op, right);
}
/// <summary>
/// Builds "column IN (…)" with the same null rule as CreateColumnRef; an empty array gives an empty
/// list.
/// </summary>
public static ComparisonCondition CreateMultiColumnRef(string oleft, string[] oright) {
IExpression[] rightArr = new IExpression[oright.Length];
for (int i = 0; i < oright.Length; i++) {
string temp = oright[i];
if (temp == null) {
rightArr[i] = new LiteralExpression(ParameterKind.NULL, null);
} else {
rightArr[i] = new LiteralExpression(ParameterKind.STRING, temp);
}
}
return new ComparisonCondition(new ColumnRef(oleft), ComparisonOperator.IN, new ExpressionList(rightArr));
}
public static ComparisonCondition CreateTrimmedColumnRef(string oleft, string[] oright, char delimiter) {
IExpression[] rightArr = new IExpression[oright.Length];
for (int i = 0; i < oright.Length; i++) {
string temp = oright[i];
if (temp == null) {
rightArr[i] = new LiteralExpression(ParameterKind.NULL, null);
} else {
// Trim strips the delimiter only from the ends, so "'a'b'" with '\'' becomes "a'b".
String t1 = temp.Trim(delimiter);
rightArr[i] = new LiteralExpression(ParameterKind.STRING, t1);
}
}
return new ComparisonCondition(new ColumnRef(oleft), ComparisonOperator.IN, new ExpressionList(rightArr));
}
/// <summary>
/// The fold nests to the right, with each later item on the left: [a, b, c] gives c jt (b jt a). A
/// single item is returned as is, and a null or empty list gives null.
/// </summary>
public static Condition CombineJoins(IList<Condition> refs, LogicalOperator jt) {
Condition result = null;
if (refs != null) {
for (int i = 0; i < refs.Count; i++) {
var left = refs[i];
if (result == null) {
result = left;
} else {
result = new BinaryExpression(left, jt, result);
}
}
}
return result;
}
public static bool IsCurrentKeyword(string expr) {
return KeywordValidator.Mc(CurrentKeywords, expr);
}
/// <summary>
/// A bhG is always constant, a bIh is constant when each child is (an empty one counts), and a bZN
/// checks the two operands of its LB, cast to bZS; anything else is not constant.
/// </summary>
public static bool IsConstantTree(IColumnExpr col) {

if (col is bhG) {
return true;
} else if (col is bIh) {
var vw = (bIh)col;
foreach (var expr in vw.c()) {
if (!IsConstantNode(expr)) {
return false;
}
}
return true;
} else if (col is bZN) {
var up = (bZN)col;
IExpression te = ((bZS)up.LB()).Q();
IExpression ur = ((bZS)up.LB()).u();
if (IsConstantNode(te) && IsConstantNode(ur)) {
return true;
}
}
return false;
}
/// <summary>
/// A non-column expression always counts as constant, and a column expression defers to
/// IsConstantTree, so the two methods recurse into each other.
/// </summary>
public static bool IsConstantNode(IExpression expr) {

if( expr is IColumnExpr && !IsConstantTree((IColumnExpr)expr)) {
return false;
}
return true;
}
/// <summary>
/// Only a LiteralExpression with a non-empty name is returned; inside a bIh the children are
/// searched in order and the first hit wins, and any other node gives null.
/// </summary>
public static IExpression FindColumnNode(IExpression expr) {

if (expr is LiteralExpression) {
var sq = (LiteralExpression)expr;
return sq.HasName() ? sq : null;
} else if (expr is bIh) {
var tr = (bIh)expr;
var exprs = tr.c();
for (int i = 0; i < exprs.F (); i++) {
var tempCol = FindColumnNode (exprs.S (i));
if (tempCol != null) {
return tempCol;
}
}
return null;
}
return null;
}
}
internal sealed class TableNameRewriter :el {
/// <summary>
/// Rebuilds the table from x, g and W only, unlike CopyAllRewriter, which also carries u through P.
/// </summary>
public ConnectionContext RewriteTable (ConnectionContext tbl, Udx type) {
String id = tbl.W ();
ConnectionContext t = ConnectionContext.t (tbl.x (), tbl.g (), id).o ();
return t;
}
public bool IncludeTable (ConnectionContext t, Udx op) {
// Tables are kept only for GET and only when UbY.t accepts the name; descent happens only for
// GET_META and GET_PARAMS.
bool ret = op == Udx.GET && UbY.t (t.W ());
return ret;
}
public bool DescendTable (ConnectionContext t, Udx op) {
return op == Udx.GET_META || op == Udx.GET_PARAMS;
}
}
internal sealed class CopyAllRewriter :el {
public ConnectionContext RewriteTable (ConnectionContext tbl, Udx type) {
return ConnectionContext.t (tbl.x (), tbl.g (), tbl.W ()).P (tbl.u ()).o ();
}
public bool IncludeTable (ConnectionContext t, Udx op) {
return true;
}
public bool DescendTable (ConnectionContext t, Udx op) {
return true;
}
}
internal sealed class ExceptUpdateRewriter : el {
public ConnectionContext RewriteTable(ConnectionContext tbl, Udx type) {
return ConnectionContext.t(tbl.x(), tbl.g(), tbl.W()).P(tbl.u()).o();
}
public bool IncludeTable(ConnectionContext t, Udx op) {
// Every operation except INSERT keeps the table.
return op != Udx.INSERT;
}
public bool DescendTable(ConnectionContext t, Udx op) {
return true;
}
}
public sealed class DbValue : bId {
public static readonly UlW DefaultDateFormat = new UlW("yyyy-MM-dd'T'HH:mm:ss.fffzzz", null, null, null);

/// <summary>
/// typeCode uses the same codes as SqlTypeName, for example 11 INTEGER, 12 BIGINT, 7 DECIMAL, 3 BIT
/// and 16 VARCHAR.
/// </summary>
private int typeCode;
private ParameterKind kind;
private bIC formatter;
private object rawValue;
private System.Globalization.CultureInfo culture;
private TimedObject cachedDate;

public DbValue(ParameterKind t, string val) : this(t, val, System.Globalization.CultureInfo.InvariantCulture) {}
private UlW _dateFormat = null;

public DbValue (ParameterKind t, string val, System.Globalization.CultureInfo pCulture) {

this.kind = t;
// "42" gives 11, "3000000000" gives 12, and "0x10" gives 12 because hex input is always parsed as
// long. "1.5" makes ParseNumber throw, and a null string throws in StartsWith; both land on 7.
if (t == ParameterKind.NUMBER) {
try {
var l = ParseNumber (val, pCulture);
if (l is int) {
this.typeCode = 11;
} else if (l is long) {
this.typeCode = 12;
} else {
this.typeCode = 7;
}
} catch (Exception) {
this.typeCode = 7;
}
} else if (t == ParameterKind.BOOL) {
this.typeCode = 3;
} else {
// DATE, NULL, STRING and all other kinds get 16. This constructor leaves _dateFormat null, so
// FormatValue never takes its date branch for these values.
this.typeCode = 16;
}
rawValue = val;
culture = pCulture;
}

public DbValue(int a, Object o, UlW df) : this(a, o, df, System.Globalization.CultureInfo.InvariantCulture, null) {}

public DbValue(int a, Object o, UlW df, bIC dt) : this(a, o, df, System.Globalization.CultureInfo.InvariantCulture, dt) {}

public DbValue(int a, Object o, UlW df, System.Globalization.CultureInfo pCulture, bIC dt) {
this.typeCode = a;
// The kind is derived from the code and the object, so a null or DBNull object is NULL whatever
// code is passed.
this.kind = KindFor(a, o);
rawValue = o;
culture = pCulture;
if (df != null) {
_dateFormat = df;
} else {
// With no format given, DefaultDateFormat is used.
_dateFormat = DefaultDateFormat;
}
formatter = dt;
}
private DbValue () {}
public int GetTypeCode() {
return this.typeCode;
}
public bool IsNull() {
// The shared null instance holds the text "NULL" but still counts as null here, so GetText returns
// the caller's fallback for it.
return rawValue == null || kind == ParameterKind.NULL;
}
public ParameterKind GetKind () {
return kind;
}
public bIC GetFormatter () {
return formatter;
}
public object GetRawValue () {
return rawValue;
}
public string GetText(string str) {

return this.GetTextWith(str, culture);
}
public string GetTextWith (string str, System.Globalization.CultureInfo pnCulture) {

return IsNull() ? str : FormatValue(rawValue, str, _dateFormat, pnCulture);
}

/// <summary>
/// When a format is given, a TimedObject with bp 0, 1 or 2 uses k, P or t, and P or t fall back to
/// k when null; any other bp drops to ToString. Floating and decimal values use the culture's
/// number format, so 1.5 with de-DE gives "1,5", and a null object gives str.
/// </summary>
public static string FormatValue (object c, string str, UlW sdf, System.Globalization.CultureInfo npnCulture) {

if (c != null) {
if (sdf != null) {
if (c is TimedObject) {
var d = (TimedObject)c;
var type = d.bp();
if (type == 0) {
return d.vI (sdf.k);
} else if (type == 1) {
return d.vI (sdf.P != null ? sdf.P : sdf.k);
} else if (type == 2) {
return d.vI (sdf.t != null ? sdf.t : sdf.k);
}
} else if (c is Rp && KeywordValidator.Xp(sdf.t)) {
var lo = new Rp.wE();
lo.A = sdf.t;
return ((Rp)c).vG(lo);
}
}
if (npnCulture != null && (c is float || c is double || c is decimal)) {
System.IFormatProvider gl = npnCulture.NumberFormat;
return ((IFormattable)c).ToString((string)null, gl);
} else {
return c.ToString ();
}
}
return str;
}
public TimedObject GetCachedText (TimedObject dNull) {

// A TimedObject raw value is returned directly without caching, and a string that fails Xp returns
// dNull uncached; any other value is parsed once from its text and reused on later calls.
if (cachedDate == null) {
if (rawValue is TimedObject) {
return (TimedObject)rawValue;
} else if (rawValue is string) {
if (!KeywordValidator.Xp((string)rawValue)) {
return dNull;
}
var dt = this.GetText (null);
cachedDate = TimedObject.x (dt);
} else {
var dt = this.GetText (null);
cachedDate = TimedObject.x (dt);
}
}
return cachedDate;
}
public int AsInt (int iNull) {

return KeywordValidator.K (this.GetText (null), iNull, culture);
}
public double AsDouble (double dNull) {

return KeywordValidator.y (this.GetText (null), dNull, culture);
}
public float AsFloat (float fNull) {

return KeywordValidator.N (this.GetText (null), fNull, culture);
}
public object GetTypedValue (object oNull) {

// Codes 2, 10 and 11 are parsed as int, 12 as long, and every other code as decimal; each uses a
// zero fallback, and null text returns oNull instead.
string str = this.GetText (null);
if (str == null) {
return oNull;
} else if (this.typeCode == 2 || this.typeCode == 10 || this.typeCode == 11) {
return KeywordValidator.K (str, 0, culture);
} else if (this.typeCode == 12) {
return KeywordValidator.g (str, 0L, culture);
} else {
return KeywordValidator.F (str, new decimal (0), culture);
}
}
public bool AsBool (bool bNull) {

return KeywordValidator.My (this.GetText (null), bNull);
}
public static DbValue NullValue () {
return nullInstance;
}
public static DbValue EmptyString () {
return emptyInstance;
}
public static DbValue TrueValue () {
return trueInstance;
}
public static DbValue FalseValue () {
return falseInstance;
}

private static ParameterKind KindFor(int type, Object o) {
// Null and DBNull are checked before the code, so they are NULL for every code; codes 26 and 27
// are DATE, and codes not listed are OTHER.
if (o == null) {
return ParameterKind.NULL;
}
if (DBNull.Value.Equals(o)) {
return ParameterKind.NULL;
}
if (type == 26 || type == 27) {
return ParameterKind.DATE;
}
switch (type) {
case 0:
case 16:
case 22:
case 23: {
return ParameterKind.STRING;
}
case 3: {
return ParameterKind.BOOL;
}
case 2: case 7: case 8: case 10: case 11: case 12: case 15: case 21: {
return ParameterKind.NUMBER;
}
case 5: case 6: case 17: {
return ParameterKind.DATE;
}
case 1: {
return ParameterKind.BI;
}}
return ParameterKind.OTHER;
}

private static object ParseNumber (string s, System.Globalization.CultureInfo pCulture) {

// A "0x" prefix switches to base 16 and always returns a long, even for small values.
if (s.StartsWith("0x")) {
return System.Convert.ToInt64(s, 16);
}
System.IFormatProvider nf = System.Globalization.CultureInfo.InvariantCulture.NumberFormat;
if (pCulture != null) {
nf = pCulture.NumberFormat;
}
// The string is parsed as long first to test the range, then parsed again as int, so in-range
// values come back boxed as int and larger ones as long.
var l = System.Convert.ToInt64(s, nf);
if (l >= -2147483648L && l <= 2147483647L) {
return System.Convert.ToInt32(s, nf);
} else {
return l;
}
}

public object Clone () {
DbValue t = new DbValue();
t.CopyState (this);
return t;
}
void CopyState(DbValue src) {
this.typeCode = src.typeCode;
this.kind = src.kind;
this.rawValue = src.rawValue;
this.formatter = src.formatter;
// The cached date is rebuilt from its m() result instead of shared, so the clone's cache has its
// own TimedObject.
cachedDate = (src.cachedDate == null) ? null : new TimedObject(src.cachedDate.m ());
this._dateFormat = src._dateFormat;
this.culture = src.culture;
}
/// <summary>
/// These four are shared by every caller and by LiteralExpression's static literals.
/// </summary>
private static DbValue nullInstance = new DbValue(ParameterKind.NULL, "NULL");
private static DbValue emptyInstance = new DbValue(ParameterKind.STRING, "");
private static DbValue trueInstance = new DbValue(ParameterKind.BOOL, "TRUE");
private static DbValue falseInstance = new DbValue(ParameterKind.BOOL, "FALSE");
}
public sealed class LiteralExpression : IExpression {
private DbValue value;
private readonly string name;
private readonly bool quoted;
private readonly string rawText;

public LiteralExpression (ParameterKind type, string value) : this (null, new DbValue (type, value)) {}

public LiteralExpression (string s) : this (s, null) {}

public LiteralExpression (DbValue val) : this (null, val) {}

public LiteralExpression (string s, DbValue val) : this (s, false, val) {}

public LiteralExpression (string s, bool isQuoted, DbValue val) : this (s, isQuoted, val, null) {}

public LiteralExpression (string s, bool isQuoted, DbValue val, string ts) {

this.value = val;
this.name = s;
this.quoted = isQuoted;
this.rawText = ts;
}

public bool IsQuoted() {
return quoted;
}
/// <summary>
/// With no value set, the shared null DbValue is returned; HasValue tells that case apart.
/// </summary>
public override DbValue GetValue() {

return value != null ? value : DbValue.NullValue();
}
public override bool HasValue () {

return value != null;
}
public bool HasName () {

return name != null && !name.Equals("");
}
public string GetName () {

return name;
}
public object GetValueObject () {

// Returns null both when there is no DbValue and when the DbValue is null.
return value != null ? value.IsNull() ? null : value.GetRawValue() : null;
}
public string GetText () {

return value != null ? value.GetText(null) : null;
}
public int GetTypeCode () {

// -99 is returned when no value is set, and is not one of the type codes.
return value != null ? value.GetTypeCode() : -99;
}
public string ToParameterText (bIp gb) {

// The "@{0}" pattern is filled with the text from StringUtil2.A, or with an empty string when the
// name is null or empty.
String dotStr = KeywordValidator.MS (gb.J (), "@{0}");

String aliasStr = "";
if (name != null && name.Length > 0) {
aliasStr = StringUtil2.A(name, 1);
}
return KeywordValidator.pM (dotStr, new string[] { aliasStr });
}
public void SetValue (DbValue qz) {

value = qz;
}
public override Object Clone() {
// The name is carried through the constructor and the DbValue is cloned by CopyFrom; quoted and
// rawText come out false and null.
LiteralExpression t = new LiteralExpression (this.name);
t.CopyFrom (this); 
return t;
}
public LiteralExpression WithName (string s) {

// Keeps a cloned copy of this literal's value under the new name.
LiteralExpression t = new LiteralExpression (s);
t.CopyFrom (this);
return t;
}
protected override void CopyFrom (IExpression rs) {

var p = (LiteralExpression)rs;
value = (p.value == null) ? null : (DbValue)p.value.Clone();
}
/// <summary>
/// The same instance is returned on every call, so SetValue on it affects every holder.
/// </summary>
public static LiteralExpression NullLiteral () {
return nullLiteral;
}
public static LiteralExpression TrueLiteral () {
return trueLiteral;
}
public static LiteralExpression FalseLiteral () {
return falseLiteral;
}

private static readonly LiteralExpression nullLiteral = new LiteralExpression(DbValue.NullValue());

private static readonly LiteralExpression trueLiteral = new LiteralExpression(DbValue.TrueValue());

private static readonly LiteralExpression falseLiteral = new LiteralExpression(DbValue.FalseValue());
}
internal sealed class StarColumn : ColumnRef, bIb{

public StarColumn () : base("*") {}

public StarColumn (ConnectionContext dNull) : base(dNull, "*") {}

public override bool Equals (string str) {

// Only the exact text "*" matches, and a string that fails Xp never matches.
return KeywordValidator.Xp (str) ? str.Equals("*") : false;
}
public override bool HasValue() {
return false;
}
public override DbValue GetValue() {
return DbValue.NullValue();
}
public override object Clone() {
var je = new StarColumn (this.I);
je.CopyFrom (this);
return je;
}
}
public class NamedQuery : IRowsetSource {
private string name;
public NamedQuery(string src, QueryContext c) : base(c) {
name = src;
}
private NamedQuery(QueryContext c) : base(c) {}
public string GetName() {
return name;
}
/// <summary>
/// Accept does nothing, so visitors such as Udo never walk into a named query.
/// </summary>
public override void Accept(bCY v) {}
public override object Clone() {
// The null context is only a placeholder, because CopyFrom then copies the base state and the name
// from this query.
var iJ = new NamedQuery((QueryContext)null);
iJ.CopyFrom(this);
return iJ;
}
protected override void CopyFrom(IRowsetSource iJ) {
base.CopyFrom(iJ);
var tf = (NamedQuery)iJ;
name = tf.name;
}
}
}
