/*
 * Three rewriters over parsed query trees. AKq and AKt are bG expression visitors. AKq replaces a
 * comparison of a "CASE" call against a literal with a two-part AmG, but only when the call fits
 * one fixed shape. AKt folds Acc.b and Acc.E tests on the same AJe column, joined by AJs.e, into a
 * single Acc.E test over an AmV list, and uses its nested TermRemover to drop the absorbed term.
 * AKf walks AuX branches down to each Aub, runs an AIe visitor on it, then flattens and reorders
 * each table whose join tree holds an AcK.b join.
 */
using System;
using System.Collections.Generic;
using evdefen.util;

namespace dno230Y {
internal sealed class AKq : bG {

/// <summary>
/// The result comes from Rewrite alone and the base visitor is not called, so nodes other than AmG
/// and Amn come back untouched.
/// </summary>
protected override AmD oL(AmD expression) {
AmD result = Rewrite(expression);
return result;
}

/// <summary>
/// Only AmG nodes are recursed into, each rebuilt with its own operator. An Amn is replaced only
/// when every check below passes; otherwise the same instance is returned.
/// </summary>
private static AmD Rewrite(AmD expression) {
if (expression is AmG) {
AmG logical = (AmG) expression;
Ame left = logical.b();
Ame right = logical.s();
if (left is AmD) {
left = (AmD) Rewrite((AmD) left);
}
if (right is AmD) {
right = (AmD) Rewrite((AmD) right);
}
AmD result = new AmG(left, logical.O(), right);
return result;
} else if (expression is Amn) {
Amn comparison = (Amn) expression;
if (comparison.C() is AmK && comparison.e() is Ayt) {
AmK caseCall = (AmK) comparison.C();
// Both literals go through QE(TA.A2), so the later Equals compares them in the same form.
string compared = ((Ayt) comparison.e()).BU().QE(TA.A2);
if (caseCall.W().Equals("CASE")) {
ARI<Ame> args = caseCall.a();
// The arguments are read at positions 1 and 2, as the condition and the result literal.
if (args.W(1) is AmG && args.W(2) is Ayt) {
AmG condition = (AmG) args.W(1);
if (condition.b() is Amn && condition.s() is Amn) {
Amn inTest = (Amn) condition.b();
Amn nullTest = (Amn) condition.s();
// The condition must join an Acc.E test and an Acc.a test by AJs.e, and the right side of the
// Acc.a test must satisfy BU().W().
if (condition.O() == AJs.e && inTest.k() == Acc.E && nullTest.k() == Acc.a  && nullTest.e().BU().W()) {
string thenValue = ((Ayt) args.W(2)).BU().QE(TA.A2);
if (comparison.k() == Acc.c && thenValue.Equals(compared)) {
// This applies only to an Acc.c comparison whose literal equals the CASE result. The inTest
// operands go under Acc.C and the nullTest operands under Acc.d, and the two are joined by AJs.d.
Amn notIn = new Amn(inTest.C(), Acc.C, inTest.e());
Amn notNull = new Amn(nullTest.C(), Acc.d, nullTest.e());
AmD result = new AmG(notIn, AJs.d, notNull);
return result;
}
}
}
}
}
}
}
return expression;
}
}
internal sealed class AKt : bG {

/// <summary>
/// The base visitor runs first, and then only an AJs.e node is examined. Merging is tried with the
/// sides in both orders, because TryMerge expects the Acc.b test first in the mixed case and the
/// lone test first in the chain case.
/// </summary>
protected override AmD oL(AmD expression) {
AmD visited = base.oL(expression);
AmD result;
if (visited is AmG) {
AmG logical = (AmG) visited;
Ame left = logical.b();
Ame right = logical.s();
if (logical.O() == AJs.e) {
AmD merged;
merged = TryMerge(logical, left, right);
if (merged != null) {
result = (AmD) merged;
}
else {
merged = TryMerge(logical, right, left);
if (merged != null) {
result = (AmD) merged;
}
else {
result = visited;
}
}
} else {
result = visited;
}
} else {
result = visited;
}
return result;
}
/// <summary>
/// Returns null when no pattern applies. An Acc.E test followed by an Acc.b test matches none of
/// these patterns, which is why oL retries with the sides swapped.
/// </summary>
private AmD TryMerge(AmG parent, Ame first, Ame second) {
AmD merged;
if (IsColumnTest(first, Acc.b) && IsColumnTest(second, Acc.b) && SameColumn((Amn) first, (Amn) second)) {
merged = MergeEquals((Amn) first, (Amn) second);
}
else if (IsColumnTest(first, Acc.b) && IsColumnTest(second, Acc.E) && SameColumn((Amn) first, (Amn) second)) {
merged = AppendToIn((Amn) first, (Amn) second);
} else if (IsColumnTest(first, Acc.E) && IsColumnTest(second, Acc.E) && SameColumn((Amn) first, (Amn) second)) {
merged = MergeIn((Amn) first, (Amn) second);
} else if ((IsColumnTest(first, Acc.b) || IsColumnTest(first, Acc.E)) && second is AmG
&& ((AmG) second).O() == AJs.e) {
merged = this.MergeIntoChain(parent, (AmG) second, (Amn) first);
} else {
merged = null;
}
return merged;
}
/// <summary>
/// Example: x Acc.b 1 AJs.e (y Acc.b 2 AJs.e x Acc.b 3) finds x Acc.b 3 and merges the pair into x
/// Acc.E (1, 3). Removing the match leaves y Acc.b 2, so the result is y Acc.b 2 AJs.e x Acc.E (1,
/// 3). Returns null if there is no match.
/// </summary>
private AmD MergeIntoChain(AmG parent, AmG chain, Amn test) {
Amn match = this.FindMatch(test, chain);
if (match != null) {
AmD merged = null;
if (match.k() == Acc.b) {
merged = test.k() == Acc.E ? AppendToIn(match, test) : MergeEquals(test, match);
} else if (match.k() == Acc.E) {
if (test.k() == Acc.b) {
merged = AppendToIn(test, match);
} else if (test.k() == Acc.E) {
merged = MergeIn(test, match);
}
}
if (merged != null) {
Ame rest = RemoveTerm(chain, match);
AmD result = new AmG(rest, parent.O(), merged);
return result;
}
}
return null;
}
private Ame RemoveTerm(AmG chain, Amn term) {
// The chain is placed in the k() part of a parsed placeholder query so that TermRemover can run
// over it through oi. The edited expression is read back from the same place. Any exception from
// the visit is rethrown wrapped in GJ.
Auq query = Auq.f("SELECT * FROM T");
query.k().QK(chain);
try {
new AKt.TermRemover(term).oi(query);
} catch (Exception ex) {
throw new GJ(ex);
}
Ame rest = query.k().hm();
return rest;
}
/// <summary>
/// The two direct children are checked first. After that the left nested AJs.e chain is searched,
/// then the right one if nothing was found there. Any other operator stops the descent.
/// </summary>
private Amn FindMatch(Amn test, AmG chain) {
Amn found;
Amn match;
if ((IsColumnTest(chain.b(), Acc.b) || IsColumnTest(chain.b(), Acc.E)) && SameColumn(test, (Amn) chain.b())) {
match = (Amn) chain.b();
} else if ((IsColumnTest(chain.s(), Acc.b) || IsColumnTest(chain.s(), Acc.E)) && SameColumn(test, (Amn) chain.s())) {
match = (Amn) chain.s();
} else {
found = null;
if (chain.b() is AmG && ((AmG) chain.b()).O() == AJs.e) {
found = this.FindMatch(test, (AmG) chain.b());
}
if (found == null) {
if (chain.s() is AmG && ((AmG) chain.s()).O() == AJs.e) {
found = this.FindMatch(test, (AmG) chain.s());
}
}
match = found;
}
return match;
}
private static bool SameColumn(Amn first, Amn second) {
// The casts to AJe hold because IsColumnTest passes before every call.
bool same = wn.er(((AJe) first.C()).W(), ((AJe) second.C()).W());
return same;
}
private static bool IsColumnTest(Ame expression, Acc op) {
bool result = expression is Amn && ((Amn) expression).k() == op && ((Amn) expression).C() is AJe && (((Amn) expression).e() is Ayt || ((Amn) expression).e() is AmV);
return result;
}
private static AmD MergeEquals(Amn first, Amn second) {
Ayt firstValue = (Ayt) first.e();
Ayt secondValue = (Ayt) second.e();
// Two single values become a two-item list with the first value first: x Acc.b 1 and x Acc.b 3
// give x Acc.E (1, 3).
AmD result = new Amn(first.C(), Acc.E, new AmV(new Ame[2] {firstValue, secondValue}));
return result;
}

/// <summary>
/// Copies the list and adds the single value at the end, keeping the column of inList: (1, 2) plus
/// 3 gives (1, 2, 3).
/// </summary>
private static AmD AppendToIn(Amn equals, Amn inList) {
Ame[] values = ((AmV) inList.e()).b();
Ame[] combined = new Ame[values.Length + 1];
int index;
for (index = 0; index < values.Length; index++) {
combined[index] = values[index];
}
combined[combined.Length - 1] = equals.e();
AmD result = new Amn(inList.C(), Acc.E, new AmV(combined));
return result;
}
private static AmD MergeIn(Amn first, Amn second) {
Ame[] firstValues = ((AmV) first.e()).b();
Ame[] secondValues = ((AmV) second.e()).b();
Ame[] combined = new Ame[firstValues.Length + secondValues.Length];
int index;
AmD result;
// Copies the first list and then the second without removing repeats: (1, 2) and (2, 3) give (1,
// 2, 2, 3).
for (index = 0; index < firstValues.Length + secondValues.Length; index++) {
if (index < firstValues.Length) {
combined[index] = firstValues[index];
} else {
combined[index] = secondValues[index - firstValues.Length];
}
}
result = new Amn(first.C(), Acc.E, new AmV(combined));
return result;
}
internal sealed class TermRemover : bG {
private readonly Amn term;

public TermRemover(Amn term) {
this.term = term;
}

/// <summary>
/// When either side of an AmG is the term (compared with ==), the whole AmG becomes the other side,
/// dropping both the term and its operator.
/// </summary>
protected override AmD oL(AmD expression) {
AmD result;
if (expression is AmG) {
AmG logical = (AmG) expression;
Ame left = logical.b();
Ame right = logical.s();
if (left is Amn && left == term) {
result = (AmD) right;
}
else {
if (right is Amn && right == term) {
result = (AmD) left;
}
else {
result = base.oL(expression);
}
}
} else {
result = base.oL(expression);
}
return result;
}
}
}
internal sealed class AKf : Ayu {
public AKf(Ayu parent, IList<Exception> errors) : base(parent, errors) {
}

/// <summary>
/// Only AuG nodes are handled. An AuX recurses into both p() and t(), and any other AuG is treated
/// as an Aub.
/// </summary>
public override void xN(ARX node, Kn context) {
if (node is AuG) {
if (node is AuX) {
xN(((AuX) node).p(), context);
xN(((AuX) node).t(), context);
} else {
Aub select = (Aub) node;
AIe visitor = new AIe(this, n, context);
select.QP(visitor);
ARI<AuR> tables = select.M();
bool changed = false;
// Each matching table is flattened, then rewritten, then stored back at its index. The list is
// passed back through a() only if something changed.
for (int index = 0; index < tables.H(); index++) {
AuR table = tables.W(index);
if (!NeedsRewrite(table)) {
continue;
}
changed = true;
AuR flattened = Flatten(table);
AuR rewritten = Rewrite(flattened);
tables.C(index, rewritten);
}
if (changed) {
select.a(tables);
}
}
}
}

/// <summary>
/// Tables without a join come back as they are. Otherwise the start is n() when UJ() holds, or else
/// a copy without the join. Each table along the e()/u() chain is then copied without its own join
/// and combined by ALy.a, using that join's f(), r(), a() and p(). An accumulated result with XB()
/// set is wrapped first.
/// </summary>
private static AuR Flatten(AuR table) {
AuR result;
if (table == null || table.e() == null) {
result = table;
} else {
if (table.UJ()) {
result = table.n();
} else {
if (table.Un()) {
result = new AuR(table.J(), table.O());
} else {
result = new AuR(table.X(), table.Y(), table.v(), table.O());
}
}
AJD join = table.e();
AuR joined;
do {
joined = join.u();
AuR plain = new AuR(joined.X(), joined.Y(), joined.v(), joined.O(), null, joined.n(), joined.J(), joined.g(), joined.UO(), joined.Ue());
if (result.XB()) {
result = new AuR((string) null, result);
}
result = ALy.a(result, plain, join.f(), join.r(), join.a(), join.p());
join = joined.e();
} while (join != null);
}
return result;
}

/// <summary>
/// True when XB() holds and either the UJ() inner table needs a rewrite, the join's f() is AcK.b,
/// or the joined table needs one further down.
/// </summary>
private static bool NeedsRewrite(AuR table) {
bool needed = false;
if (table != null && table.XB()) {
if (table.UJ()) {
needed = NeedsRewrite(table.n());
}
if (!(needed || !table.XB())) {
AJD join = table.e();
if (AcK.b == join.f()) {
needed = true;
} else {
needed = NeedsRewrite(join.u());
}
}
}
return needed;
}

/// <summary>
/// Inner UJ() tables are rewritten first, and the table is rebuilt only if its inner table changed.
/// For an AcK.b join the sides are swapped: A AcK.b B becomes B AcK.a A. A is stripped of its join,
/// and the new join keeps p(), a() and r() from the old one.
/// </summary>
private static AuR Rewrite(AuR table) {
AuR result;
if (table == null || (!table.XB() && !table.UJ())) {
result = table;
} else {
if (table.UJ()) {
AuR inner = table.n();
AuR rewrittenInner = Rewrite(inner);
if (inner != rewrittenInner) {
table = new AuR(table.X(), table.Y(), table.v(), table.O(), table.e(), rewrittenInner, table.J(),
table.g(), table.UO(), table.Ue());
}
}
if (table.e() != null) {
AJD join = table.e();
if (AcK.b == join.f()) {
AuR joined = join.u();
if (joined.UJ()) {
joined = Rewrite(joined);
}
AuR outer = joined;
if (table.UJ()) {
AuR inner = table.n();
joined = new AuR((string) null, inner);
} else if (table.Un()) {
joined = new AuR(table.J(), table.v(), table.O());
} else if (table.Ug()) {
joined = new AuR(table.g());
} else {
joined = new AuR(table.X(), table.Y(), table.v(), table.O(), null, table.n(), table.J(), table.g(), table.UO(), table.Ue());
}
join = new AJD(AcK.a, joined, join.p(), join.a(), join.r());
table = new AuR(outer.X(), outer.Y(), outer.v(), outer.O(), join, outer.n(), outer.J(), outer.g(), outer.UO(), outer.Ue());
}
}
AuR rewritten = table;
result = rewritten;
}
return result;
}
}
}
