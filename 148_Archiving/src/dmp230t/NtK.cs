/*
 * Batches statements for a MySQL-style export. Consecutive single-row INSERTs with parameters are
 * merged into one multi-row INSERT until an estimated byte size would pass a limit. Every other
 * statement is rendered as full SQL text. aJ is the entry point: on each call it either extends
 * the pending text in sql or moves that text into batches and starts anew. Callers read finished
 * statements through q and K, and the still-open statement through g; that statement reaches
 * batches only on a later aJ call.
 */
using System.Data.Common;
namespace dmp230t {
internal sealed class NtK : Ntx {
private readonly NQN sql = new NQN();
private dUL[] columns = null;
private bool[] quoteValues = null;
private LjV generator = null;
private NQN escapeBuffer = new NQN();
private NQN rowBuffer = new NQN();
private LRo<string> batches = new LRo<string>();
/// <summary>
/// Cleared by the first non-INSERT statement that carries parameters, and never set back.
/// </summary>
private bool insertOnly = true;
/// <summary>
/// True while sql holds an INSERT that further rows may extend; any other text in sql must be
/// flushed before a row is added.
/// </summary>
private bool pendingInsert = false;
public NtK(NjU owner, Lgx statement) : base(owner, statement) {
}
public bool s() {
return insertOnly;
}
public override void aJ(dUz parameters) {
dua++;
// With no parameters the pending statement is flushed first, then the text is appended as is, with
// no change to insertOnly.
if (parameters == null || parameters.M() == 0) {
if (sql.F() > 0) {
batches.Add(sql.ToString());
sql.M(0);
}
pendingInsert = false;
sql.YX(u.s());
return;
}
if (Lxz.Insert != n.y()) {
insertOnly = false;
AppendStatement(parameters);
return;
}
Lyx insert = n.fI();
// Column metadata is fetched once, from the first INSERT's table, and kept for every later call.
if (columns == null) {
if (base.q) {
columns = u.UJ().Qd(null, insert.di().n(), insert.di().M());
} else {
columns = u.UJ().Qd(insert.di().n(), null, insert.di().M());
}
}
if (sql.F() > 0 && !pendingInsert) {
batches.Add(sql.ToString());
sql.M(0);
}
if (sql.F() == 0) {
AppendInsert(insert, parameters);
return;
}
rowBuffer.M(0);
rowBuffer.YX(",").YX("(");
AppendValues(rowBuffer, escapeBuffer, quoteValues, parameters, insert);
rowBuffer.YX(")");
NyK charset = u.x().K().B();
// Estimated bytes are characters times the charset factor q(). Example: 900 pending chars, a
// 95-char row and q() of 4 give 3980, and 3980 plus 5 is 3985, which fits a limit of 4000 and is
// appended; over the limit, the statement is flushed and a new INSERT starts with this row.
int size = (sql.F() + rowBuffer.F()) * charset.q();
if (size + 4 + 1 <= u.x().Kx()) {
sql.YX(rowBuffer.ToString());
} else {
batches.Add(sql.ToString());
sql.M(0);
AppendInsert(insert, parameters);
}
}
private void AppendInsert(Lyx insert, dUz parameters) {
cc lookup = new cc(columns);
pendingInsert = true;
sql.YX("INSERT INTO ");
if (insert.di().n() != null) {
sql.YX("`").YX(insert.di().n()).YX("`").YX(".");
}
sql.YX("`").YX(insert.di().M()).YX("`").YX(" ");
LjW<Ljy> targets = insert.dG();
if (targets != null && targets.M() > 0) {
sql.YX("(");
// Quote flags are kept in field order and reused by every later row appended to this statement.
quoteValues = new bool[targets.M()];
for (int i = 0; i < targets.M(); i++) {
Ljy target = targets.L(i);
int type = lookup.T(target.n()).C();
quoteValues[i] = NeedsQuotes(type);
sql.YX("`").YX(Ltt.s(target.n())).YX("`");
if (i < targets.M() - 1) {
sql.YX(",");
}
}
sql.YX(")");
} else {
quoteValues = new bool[columns.Length];
for (int i = 0; i < columns.Length; i++) {
int type = columns[i].C();
quoteValues[i] = NeedsQuotes(type);
}
}
sql.YX(" VALUES ");
sql.YX("(");
AppendValues(sql, escapeBuffer, quoteValues, parameters, insert);
sql.YX(")");
}
private void AppendStatement(dUz parameters) {
if (generator == null) {
generator = LjV.D("MySQL");
LtK options = generator.x();
options.x(true);
generator.GQ(options);
}
mA.M(n, parameters, ((tU)u.UJ()).mc());
if (sql.F() > 0) {
batches.Add(sql.ToString());
sql.M(0);
}
pendingInsert = false;
sql.YX(generator.Gc(n.x()));
}
private void AppendValues(NQN target, NQN escaped, bool[] quote, dUz parameters, Lyx insert) {
// Only the first VALUES row of the parsed statement is used; parameters are consumed in order, one
// for each non-literal value.
LjW<Ljj[]> rows = insert.g();
Ljj[] values = rows.L(0);
int parameterIndex = 0;
NQN hex = new NQN();
for (int i = 0; i < values.Length; i++) {
Lxm value = (Lxm)values[i];
if (value.Ht()) {
if (quote[i]) {
string literal = value.M();
if (literal != null) {
escaped.M(0);
LmR.T(escaped, literal);
target.YX(escaped.ToString());
} else {
target.YX("NULL");
}
} else {
target.YX(value.M());
}
} else {
object data = parameters.L(parameterIndex).g();
if (data != null) {
string text;
if (data is As) {
text = NjW.K((As)data, u.x());
} else if (data is pg) {
text = ((pg)data).ToString();
} else if (data is dcU) {
hex.M(0);
text = hex.YX("X'").YX(parameters.L(parameterIndex).v()).YX("'").ToString();
} else {
text = parameters.L(parameterIndex).v();
}
// String data is escaped even when its column is not marked for quotes.
if (quote[i] || data is string) {
escaped.M(0);
LmR.T(escaped, text);
target.YX(escaped.ToString());
} else {
target.YX(text);
}
} else {
target.YX("NULL");
}
parameterIndex++;
}
if (i < values.Length - 1) {
target.YX(",");
}
}
}
private static bool NeedsQuotes(int type) {
switch (type) {
case 5:
case 6:
case 16:
case 17:
case 23:
return true;
default:
return false;
}
}
public string g() {
return sql.ToString();
}
public int q() {
return batches.dJ();
}
public string K(int index) {
return batches.RJ(index);
}
}

}
