/*
 * Implements expression nodes for named functions, and the aggregate and window functions among
 * them. Ask is the common base: it holds the name, the parent, an optional fixed result and the
 * identities of source objects, and it compares functions by name and then argument by argument.
 * AsL collects its arguments through PN, picks a bY aggregator by name in Ko, binds that
 * aggregator to a slot of an AsZ state through mv, folds each row in through KQ and reads the
 * result back through Kw. Each bY subclass decides which AsQ object a new slot gets, how a value
 * is folded into it, how the result is finished, and the result type. AsV is the base for
 * functions that are not aggregates.
 */
namespace rfo230H {
/// <summary>
/// Value holder that adds a type code to what AsP stores. The one-argument constructor passes -99
/// as the type and false as the base flag, and rH returns the stored code.
/// </summary>
internal class Asn:AsP, Asc {
private int dataType;

public Asn(object value):this(value, -99, false) {
}

public Asn(object value, int type, bool flag):base(value, flag) {
dataType = type;
}

public override int rH() {
int result = this.dataType;

return result;
}
}

/// <summary>
/// Abstract accumulator that keeps a row count beside its value. D adds one for each row it accepts
/// and M reads the count. p clears the count and then lets the subclass reset itself through rl,
/// while S clears only the count.
/// </summary>
internal abstract class AsQ:Asn {
protected abstract void rl();

private long count = 0L;

protected AsQ(object value):base(value, -99, false) {
}

/// <summary>
/// rX builds the copy, and the count is then copied onto it, so the clone keeps the count no matter
/// what rX sets.
/// </summary>
public AsQ O() {
AsQ copy = this.rX();
copy.count = this.count;
AsQ result = copy;

return result;
}

public abstract AsQ rX();

public void p() {
this.count = 0L;
this.rl();
}

public void D() {
this.count++;
}

public long M() {
long result = this.count;

return result;
}

protected void S() {
this.count = 0L;
}
}

/// <summary>
/// Base for function nodes. It keeps the name, the parent and an optional fixed value that replaces
/// computed results. It also keeps a list of source objects, which are matched by identity, and a
/// column description that is built once.
/// </summary>
internal abstract class Ask:Asn, Asf, AsW {
private IcB<object> references = new IcB<object>();
private Asf parent;
private Asc fixedValue = null;
private string name;
private IZf columnInfo;

protected Ask(string functionName, Asf owner):base((object) null) {
this.parent = owner;
this.name = functionName;
}

/// <summary>
/// Compares the argument lists of two functions. If exactly one list is null the result is false,
/// and if both are null it is true. Lists of different length give false; otherwise the result is
/// true only when each pair at the same position matches through Pm.
/// </summary>
public static bool j(Asf left, Asf right, AQu context) {
IcB<Asg> leftArguments = left.rr();
IcB<Asg> rightArguments = right.rr();

if (leftArguments == null ^ rightArguments == null)
return false;

if (leftArguments == null && rightArguments == null)
return true;

if (leftArguments.Kw() != rightArguments.Kw())
return false;

for (int index = 0; index < leftArguments.Kw(); index++) {
Asg leftArgument = leftArguments.lZ(index);
Asg rightArgument = rightArguments.lZ(index);

if (!leftArgument.Pm(rightArgument, context))
return false;
}

return true;
}

/// <summary>
/// Builds a generic column description for the given index. A null table from rE becomes an empty
/// string, and the type is -99 with every size, precision and scale field set to zero.
/// </summary>
protected IZf L(int index) {
string table = this.rE();

if (table == null)
table = "";

IZf info = new ARt(index, "", "", table, table, this.rK(), this.rv(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, (IQr) null, (IQr) null, (Asc) null);

return info;
}

public bool UA() {
bool result = false;

return result;
}

public bool Uf() {
bool result = false;

return result;
}

public void Ki(Asc value) {
this.fixedValue = value;
}

public Asc Us() {
Asc result = this.fixedValue;

return result;
}

/// <summary>
/// PA runs only on the first call, so the index and option given then decide the cached
/// description. Each call after that copies the cached description under the new index through
/// ARt.X.
/// </summary>
public IZf Ps(int index, int option) {
if (this.columnInfo == null)
this.columnInfo = this.PA(index, option);

IZf info = ARt.X(index, this.columnInfo.j(), this.columnInfo.bQ(), this.columnInfo.p(), this.columnInfo.bT(), this.columnInfo);

return info;
}

public string rK() {
string result = this.name;

return result;
}

public Asf rb() {
Asf result = this.parent;

return result;
}

/// <summary>
/// Registers a source object. KK later finds it by reference equality, and D removes it again.
/// </summary>
public void KX(object source) {
this.references.Add(source);
}

public void D(object source) {
this.references.Remove(source);
}

/// <summary>
/// A null source gives false. Otherwise the match is by reference identity (==), not by Equals.
/// </summary>
public bool KK(object source) {
if (source == null)
return false;

foreach (object item in this.references) {
if (source == item)
return true;
}

return false;
}

/// <summary>
/// True as soon as any element of the list is registered; a null list gives false.
/// </summary>
public bool KK(IcB<object> sources) {
if (sources == null)
return false;

foreach (object item in sources) {
if (this.KK(item))
return true;
}

return false;
}

/// <summary>
/// Names are compared first through Ec.IC; only when they match are the argument lists compared
/// through j.
/// </summary>
public bool Pm(Asf other, AQu context) {
if (!Ec.IC(this.rK(), other.rK()))
return false;

return Ask.j(this, other, context);
}

/// <summary>
/// A value set through Ki takes precedence, and KQ runs only while no fixed value is set. Setting
/// null through Ki turns computation back on.
/// </summary>
public Asc Ky(AsZ state) {
Asc result;

if (this.fixedValue != null)
result = this.fixedValue;
else
result = this.KQ(state);

return result;
}

protected abstract IZf PA(int index, int option);

protected abstract Asc KQ(AsZ state);

public abstract void PN(Asg oldArgument, Asg newArgument);

public abstract IcB<Asg> rr();

public abstract bool rU();

public abstract string rE();

public abstract void Ko(AQu context);

public abstract Asc Kw(AsZ state);

public virtual void Kr(int value) {
}

public virtual void KU(int value) {
}

public abstract Asf[] UN();

public abstract int rZ();

public virtual string rv() {
string result = this.rK();

return result;
}

/// <summary>
/// Each of these flags is taken from the parent. Without a parent the flag is false, and subclasses
/// may override it.
/// </summary>
public virtual bool ro() {
bool result = this.rb() != null && this.rb().ro();

return result;
}

public virtual bool ry() {
bool result = this.rb() != null && this.rb().ry();

return result;
}

public virtual bool rw() {
bool result = this.rb() != null && this.rb().rw();

return result;
}

public virtual bool ri() {
bool result = this.rb() != null && this.rb().ri();

return result;
}

public virtual bool rQ() {
bool result = this.rb() != null && this.rb().rQ();

return result;
}

public virtual bool rT() {
bool result = this.rb() != null && this.rb().rT();

return result;
}

public virtual bool rJ() {
bool result = this.rb() != null && this.rb().rJ();

return result;
}

public virtual bool rc() {
bool result = this.rb() != null && this.rb().rc();

return result;
}

public virtual void Kb(AQR value) {
}

public virtual void Um() {
}

public abstract int Ud();
}

/// <summary>
/// Aggregate or window function node. Before Ko runs, PN must have set the main argument, which Ko
/// checks. Ko builds the aggregator, and only after that can k, mv, KQ, Kw, W or PA be called,
/// because each of them uses the aggregator.
/// </summary>
internal class AsL:Ask, AsJ, Asg, Asf, AsW, Asc {
private AsL.bY aggregator;
private bool isStar = false;
private IWo node;
private Asg argument;
private IcB<Asg> extraArguments;
private int ordinal;
private int level;
private IZf resultInfo;
private AsZ rowState;
private bool evaluateArguments;

/// <summary>
/// The name comes from functionNode.B(). The node is registered as a source so that KK finds this
/// function from it, and argument evaluation starts out turned on.
/// </summary>
public AsL(IWo functionNode, Asf owner):base(functionNode.B(), owner) {
this.node = functionNode;
this.KX(functionNode);
this.j();
}

protected void j() {
this.evaluateArguments = true;
}

protected void k() {
this.evaluateArguments = false;
}

/// <summary>
/// Passes the name, the main argument and the OVER parts to the aggregator. Aggregators that need
/// an ORDER BY throw here when orderBy is null.
/// </summary>
protected void k(Asf partition, Asf orderBy) {
this.aggregator.sA(this.rK(), this.argument, partition, orderBy);
}

/// <summary>
/// Binds the aggregator to a slot of the state and keeps the state so that UH can return it later.
/// </summary>
public void mv(AsZ state, int slot, bool frozen) {
this.aggregator.V(state, slot, frozen);
this.rowState = state;
}

/// <summary>
/// A '*' argument is never evaluated; the constant AMA.A stands in for it, so each row still
/// reaches the aggregator.
/// </summary>
protected virtual Asc KT(AsZ state) {
Asc value = this.isStar ? AMA.A : this.argument.Ky(state);

return value;
}

protected virtual int Ul() {
int result = 0;

return result;
}

protected virtual bool UX() {
bool result = false;

return result;
}

protected virtual int UK() {
int result = -1;

return result;
}

protected virtual IcB<Asc> KJ(AsZ state) {
IcB<Asc> values = null;

if (this.extraArguments != null) {
values = new IcB<Asc>();

foreach (Asg extra in this.extraArguments) {
values.Add(extra.Ky(state));
}
}

IcB<Asc> result = values;

return result;
}

/// <summary>
/// Chooses the aggregator by comparing the name with the APt constants in order, and an unmatched
/// name falls back to bM. Only bE and bN are chosen before the star check, so they are the only
/// ones that accept '*'. Their constructors get no column description, while the others get the
/// description of the argument at index -1.
/// </summary>
protected virtual AsL.bY Pf(Asg source, AQu context) {
IZf info = source.Ps(-1, 0);
AsL.bY result;

if (AkL.e(this.rK(), APt.O))
result = new AsL.bE(context);
else if (AkL.e(this.rK(), APt.v))
result = new AsL.bN(context);
else {
if (this.isStar)
throw new System.Exception("Aggregate function " + this.rK().ToUpper() + " cannot contain '*' argument");

if (AkL.e(this.rK(), APt.A))
result = new AsL.bV(info, context);
else if (AkL.e(this.rK(), APt.T))
result = new AsL.bg(info, context);
else if (AkL.e(this.rK(), APt.b))
result = new AsL.bI(info, context);
else if (AkL.e(this.rK(), APt.c))
result = new AsL.bO(info, context);
else if (AkL.e(this.rK(), APt.k))
result = new AsL.bt(info, context);
else if (AkL.e(this.rK(), APt.X))
result = new AsL.bc(info, context);
else if (AkL.e(this.rK(), APt.M))
result = new AsL.bb(info, context);
else if (AkL.e(this.rK(), APt.F))
result = new AsL.bd(info, context);
else if (AkL.e(this.rK(), APt.N))
result = new AsL.bA(info, context);
else if (AkL.e(this.rK(), APt.D))
result = new AsL.bQ(info, context);
else if (AkL.e(this.rK(), APt.y))
result = new AsL.bs(info, context, false);
else if (AkL.e(this.rK(), APt.E))
result = new AsL.bs(info, context, true);
else if (AkL.e(this.rK(), APt.s))
result = new AsL.bf(info, context);
else if (AkL.e(this.rK(), APt.g))
result = new AsL.bk(info, context);
else if (AkL.e(this.rK(), APt.j))
result = new AsL.bx(info, context);
else
result = new AsL.bM(info, context);
}

return result;
}

protected bool W() {
bool result = this.aggregator.Ur();

return result;
}

/// <summary>
/// The arguments are prepared first, because Pf reads the description of the main argument to
/// choose the aggregator and its type.
/// </summary>
public override void Ko(AQu context) {
AssertHelper.L(this.argument != null);

this.argument.Ko(context);

if (this.extraArguments != null) {
foreach (Asg extra in this.extraArguments) {
extra.Ko(context);
}
}

this.aggregator = this.Pf(this.argument, context);
}

/// <summary>
/// When evaluation is turned off (k()), a null value goes to O, which returns the accumulator
/// unchanged. Otherwise the extra arguments are evaluated before the main one, and the row
/// position, peer flag and partition size come from the Ul, UX and UK hooks, which default to 0,
/// false and -1.
/// </summary>
protected override Asc KQ(AsZ state) {
Asc result;

if (!this.evaluateArguments) {
result = this.aggregator.O((Asc) null, (IcB<Asc>) null, 0, false, -1);
} else {
IcB<Asc> extraValues = this.KJ(state);
Asc value = this.KT(state);

result = this.aggregator.O(value, extraValues, this.Ul(), this.UX(), this.UK());
}

return result;
}

/// <summary>
/// The extra arguments get their own Kw call first. The aggregator then reads this function's slot
/// from the state and finishes it through Kc.
/// </summary>
public override Asc Kw(AsZ state) {
if (this.extraArguments != null) {
foreach (Asg extra in this.extraArguments) {
extra.Kw(state);
}
}

Asc result = this.aggregator.Y(state);

return result;
}

/// <summary>
/// A column argument named '*' sets isStar and is swapped for a constant expression "1" with this
/// function as its owner. That expression is aliased with the column's alias, or with the name plus
/// "_" plus aliasSuffix when the alias is empty.
/// </summary>
private void SetArgument(Asg value) {
if (value != null && value is AMJ) {
AMJ column = (AMJ) value;

if (AkL.e(column.ol(), "*")) {
this.isStar = true;

string alias = column.rv();

if (AkL.oi(alias)) {
alias = this.rK() + "_" + aliasSuffix;
}
value = new Anc(new IkM((Ikc) 4, "1"), this, alias);
}
}

this.argument = value;
}

private void AddArgument(Asg value) {
if (this.extraArguments == null)
this.extraArguments = new IcB<Asg>();

this.extraArguments.Add(value);
}

/// <summary>
/// Finds the old argument by reference among the extra arguments and either puts the new one in its
/// place or, when the new one is null, removes the entry. Only the first match changes, and a list
/// left empty becomes null, so rr and KJ see no extras.
/// </summary>
private void ReplaceArgument(Asg oldArgument, Asg newArgument) {
if (this.extraArguments == null)
return;

for (int index = 0; index < this.extraArguments.Kw(); index++) {
Asg current = this.extraArguments.lZ(index);

if (oldArgument == current) {
if (newArgument == null)
this.extraArguments.x(index);
else
this.extraArguments.I(index, newArgument);

break;
}
}

if (this.extraArguments.Kw() == 0)
this.extraArguments = null;
}

protected IcB<Asg> D() {
IcB<Asg> result = this.extraArguments;

return result;
}

/// <summary>
/// After '*' is set, argument changes are ignored unless this is an AQM. A null old argument
/// appends: the first becomes the main argument and later ones become extras. For example, (null,a)
/// and then (null,b) give main a and extras [b]; (b,null) afterwards removes b and leaves the
/// extras null.
/// </summary>
public override void PN(Asg oldArgument, Asg newArgument) {
if (this.isStar && !(this is AQM))
return;

if (oldArgument == null) {
if (this.argument == null)
this.SetArgument(newArgument);
else
this.AddArgument(newArgument);
}
else if (oldArgument == this.argument)
this.SetArgument(newArgument);
else
this.ReplaceArgument(oldArgument, newArgument);
}

/// <summary>
/// Gives null while no main argument is set; otherwise a new list with the main argument first,
/// followed by the extras.
/// </summary>
public override IcB<Asg> rr() {
if (this.argument == null)
return null;

IcB<Asg> arguments = new IcB<Asg>();
arguments.Add(this.argument);

if (this.extraArguments != null)
arguments.M(this.extraArguments);

IcB<Asg> result = arguments;

return result;
}

public override int GetHashCode() {
int result = base.GetHashCode();

return result;
}

public override bool rU() {
bool result = this.argument != null && this.argument.rU();

return result;
}

public override bool ro() {
bool result = false;

return result;
}

public override bool ri() {
bool result = true;

return result;
}

public override string rE() {
string result = this.argument.rE();

return result;
}

/// <summary>
/// True for bV and for each aggregator derived from it: bA, bI, bg, bO and bt.
/// </summary>
public bool UP() {
bool result = this.aggregator != null && this.aggregator is AsL.bV;

return result;
}

public bool Ug() {
bool result = AkL.e(this.rK(), "COUNT");

return result;
}

/// <summary>
/// Uses the alias of the node when it has one, and otherwise text that gI.C builds from the node.
/// </summary>
public override string rv() {
string alias = this.node.R();
string result = AkL.oi(alias) ? gI.C(this.node) : alias;

return result;
}

public override int rZ() {
int result = this.ordinal;

return result;
}

public override void Kr(int value) {
this.ordinal = value;
}

public override int Ud() {
int result = this.level;

return result;
}

public override void KU(int value) {
this.level = value;
}

public override Asf[] UN() {
Asf[] items = new Asf[] {this};
Asf[] result = items;
return result;
}

/// <summary>
/// The description is built once and cached. Type, precision, scale and size come from the
/// aggregator, with useDefault set to true, so WQ defaults apply unless a subclass overrides that
/// choice.
/// </summary>
protected override IZf PA(int index, int option) {
if (this.resultInfo != null)
return this.resultInfo;

int type = this.aggregator.Ub();
int precision = this.aggregator.G(type, true);
int scale = this.aggregator.PP(type, true);
int size = this.aggregator.mZ(type, precision, true);

this.resultInfo = new ARt(index, "", "", "", "", this.rK(), this.rv(), type, 0, precision, size, scale, false, false, false, true, true, false, false, (IQr) null, (IQr) null, (Asc) null);

return this.resultInfo;
}

public AsZ UH() {
AsZ result = this.rowState;

return result;
}

private static int aliasSuffix = 1;

/// <summary>
/// Base aggregator. V binds it to one slot, and O folds values into the accumulator of that slot
/// through l. Y reads the slot again and finishes it through Kc, which by default returns the slot
/// unchanged.
/// </summary>
public abstract class bY {
protected static void S(string functionName) {
throw new System.Exception("ORDER BY is mandated in the OVER clause for the function " + functionName + ".");
}

private AQu context;
private IZf columnInfo;
private AsQ accumulator;
private int slotIndex;

protected bY(IZf info, AQu queryContext) {
this.columnInfo = info;
this.context = queryContext;
}

public abstract Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize);

public virtual void sA(string functionName, Asf argument, Asf partition, Asf orderBy) {
}

protected AQu a() {
AQu result = this.context;

return result;
}

public virtual Asc Kc(AsQ state) {
Asc result = state;

return result;
}

/// <summary>
/// A slot index at or past the end of the state gets a new APH holding null; otherwise the object
/// already in the slot is reused. Subclasses override this to use other accumulator types or
/// starting values.
/// </summary>
public virtual AsQ mE(AsZ state, int slot, bool frozen) {
AsQ result = state.Count <= slot ? (AsQ) new APH((object) null) : (AsQ) state.lZ(slot);

return result;
}

/// <summary>
/// A null value, or one whose rP() is true, is not passed to l, so it changes neither the
/// accumulator nor its count.
/// </summary>
public Asc O(Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
Asc result;

if (value == null || value.rP())
result = this.accumulator;
else
result = this.l(this.accumulator, value, extraValues, rowPosition, isPeer, partitionSize);
return result;
}

/// <summary>
/// Reads the slot from the state passed in rather than from the accumulator cached by V, so it sees
/// whatever object that state holds at slotIndex.
/// </summary>
public Asc Y(AsZ state) {
AsQ slot = (AsQ) state.lZ(this.slotIndex);
Asc result = this.Kc(slot);

return result;
}

public virtual int Ub() {
int type = this.columnInfo == null ? -99 : this.columnInfo.F();

return type;
}

/// <summary>
/// With no column description, or with useDefault set, the WQ default for the type is used;
/// otherwise the stored description supplies the value. mZ and PP follow the same rule.
/// </summary>
public virtual int G(int type, bool useDefault) {
int precision = this.columnInfo == null || useDefault ? WQ.F(type) : this.columnInfo.t();

return precision;
}

public virtual int PP(int type, bool useDefault) {
int scale = this.columnInfo == null || useDefault ? WQ.C(type) : this.columnInfo.L();

return scale;
}

public virtual int mZ(int type, int precision, bool useDefault) {
int size = this.columnInfo == null || useDefault ? WQ.u(type, precision) : this.columnInfo.u();

return size;
}

public void V(AsZ state, int slot, bool frozen) {
this.slotIndex = slot;
this.accumulator = this.mE(state, slot, frozen);
}

public virtual bool Ur() {
bool result = false;

return result;
}
}

/// <summary>
/// Fallback for names that match no APt constant: it returns the accumulator without changing it.
/// </summary>
public sealed class bM:AsL.bY {
public bM(IZf info, AQu context):base(info, context) {
}

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
Asc result = accumulator;

return result;
}
}

/// <summary>
/// Adds values together. The first value, accepted while the accumulator reports rP(), is widened
/// by type code: the cw.o and cw.l codes become long and the cw.chj code becomes int. Later values
/// are combined with the running total through AsP.k, and every accepted value increments the
/// count.
/// </summary>
public class bd:AsL.bY {
public bd(IZf info, AQu context):base(info, context) {
}

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
if (accumulator.rP()) {
object first = value.rf();

if (value.rg() == AsP.cw.o.t())
first = (long) (int) first;
else if (value.rg() == AsP.cw.l.t())
first = (long) (short) first;
else if (value.rg() == AsP.cw.chj.t())
first = (int) (byte) first;

accumulator.KH(first);
}
else
accumulator.KH(AsP.k(accumulator, value, this.a()).rf());

accumulator.D();

Asc result = accumulator;

return result;
}

/// <summary>
/// Widens the result type code, so 2 becomes 11 and both 10 and 11 become 12; every other code
/// stays as it is.
/// </summary>
public override int Ub() {
int type = base.Ub();
int result;

switch (type) {
case 2:
result = 11;
break;

case 10:
case 11:
result = 12;
break;

default:
result = type;
break;
}

return result;
}

/// <summary>
/// The column's own scale and size are used only for type 7; every other type uses the WQ defaults.
/// </summary>
public override int PP(int type, bool useDefault) {
int scale = base.PP(type, type != 7);

return scale;
}

public override int mZ(int type, int precision, bool useDefault) {
int size = base.mZ(type, precision, type != 7);

return size;
}

public override bool Ur() {
bool result = true;

return result;
}
}

/// <summary>
/// Builds on bd: Kc divides the total by Kv, which is the count unless a subclass overrides it, and
/// stores KE of the quotient. Ub keeps type 7 and maps every other type to 8, caching the answer
/// after the first call.
/// </summary>
public class bV:AsL.bd {
public bV(IZf info, AQu context):base(info, context) {
}

protected virtual long Kv(AsQ state) {
long count = state.M();

return count;
}

protected virtual object KE(Asc value) {
object result = value.rf();

return result;
}

/// <summary>
/// A missing slot, or one whose rP() is true, is returned without dividing, so a slot that took no
/// values is never divided by a zero count.
/// </summary>
public override Asc Kc(AsQ state) {
if (state == null || state.rP())
return state;

Asc quotient = AsP.j((Asc) state, this.Kv(state));

state.KH(this.KE(quotient));

return state;
}

private int resultType = -99;

public override int Ub() {
if (this.resultType != -99)
return this.resultType;

int type = base.Ub();

this.resultType = type == 7 ? 7 : 8;

return this.resultType;
}
}

/// <summary>
/// Collects values in an AkZ instead of adding them up. Kc finishes by calling AkZ.D with the
/// result type and the context.
/// </summary>
public sealed class bA:AsL.bV {
public bA(IZf info, AQu context):base(info, context) {
}

public override AsQ mE(AsZ state, int slot, bool frozen) {
AsQ result = state.Count <= slot ? (AsQ) new AkZ() : (AsQ) state.lZ(slot);

return result;
}

private bool isNumeric = false;
private bool firstValue = true;

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
// The numeric check runs once for each aggregator instance, on the first value whose rP() is
// false. After that, values go into the accumulator only if that first value had one of the seven
// listed type codes.
if (this.firstValue && !value.rP()) {
int type = value.rg();

this.isNumeric = type == AsP.cw.X.t() || type == AsP.cw.k.t() || type == AsP.cw.C.t() || type == AsP.cw.o.t() || type == AsP.cw.d.t() || type == AsP.cw.chj.t() || type == AsP.cw.l.t();
this.firstValue = false;
}

if (this.isNumeric)
accumulator.KH(value);

Asc result = accumulator;

return result;
}

public override Asc Kc(AsQ state) {
if (state == null || state.rP())
return state;

AkZ values = (AkZ) state;

values.D(this.Ub(), this.a());

return state;
}
}

/// <summary>
/// For each value, the running mean held in state.C() is moved by delta divided by the new count.
/// The product of delta and the delta after the move is added to the accumulator, and Kc in bV then
/// divides that sum by Kv.
/// </summary>
public class bI:AsL.bV {
public bI(IZf info, AQu context):base(info, context) {
}

public override AsQ mE(AsZ state, int slot, bool frozen) {
AsQ result = state.Count <= slot ? (AsQ) new AkV() : (AsQ) state.lZ(slot);

return result;
}

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
AkV state = (AkV) accumulator;
// The local count is the count after this row. D, called at the end, brings the stored count up to
// the same number.
long count = state.M();

count++;

Asc mean = state.C();
Asc delta = AsP.F(value, mean, this.a());

mean = AsP.k(mean, AsP.j(delta, count), this.a());

state.q(mean);

Asc newDelta = AsP.F(value, mean, this.a());
object deltaValue = delta.rf();
object newDeltaValue = newDelta.rf();
Asc product;

// Two decimals are multiplied as decimal. Otherwise each side is turned into a double, so any
// delta that is not a decimal has to be a boxed double for the unbox cast to succeed.
if (deltaValue is decimal && newDeltaValue is decimal)
product = new Asn((object) ((decimal) deltaValue * (decimal) newDeltaValue));
else {
double deltaNumber = deltaValue is decimal ? decimal.ToDouble((decimal) deltaValue) : (double) deltaValue;
double newDeltaNumber = newDeltaValue is decimal ? decimal.ToDouble((decimal) newDeltaValue) : (double) newDeltaValue;

product = new Asn((object) (deltaNumber * newDeltaNumber));
}

accumulator.KH(accumulator.rP() ? product.rf() : AsP.k(accumulator, product, this.a()).rf());

accumulator.D();

Asc result = accumulator;

return result;
}

protected override object KE(Asc value) {
object result = value.rf();

return result;
}

/// <summary>
/// Square root of the finished quotient. A value whose rP() is true gives null, and a decimal is
/// computed as a double and converted back to decimal.
/// </summary>
protected object S(Asc value) {
if (value.rP())
return null;

object number = value.rf();

if (number is decimal)
return (decimal) (double) System.Math.Sqrt(decimal.ToDouble((decimal) number));
else
return System.Math.Sqrt((double) number);
}
}

/// <summary>
/// Divides by the count minus one instead of the count. For example, three rows divide by 2 where
/// bI divides by 3.
/// </summary>
public class bg:AsL.bI {
public bg(IZf info, AQu context):base(info, context) {
}

protected override long Kv(AsQ state) {
long count = state.M() - 1;

return count;
}
}

/// <summary>
/// Applies the square root to the quotient from bg, which is divided by the count minus one.
/// </summary>
public sealed class bO:AsL.bg {
public bO(IZf info, AQu context):base(info, context) {
}

protected override object KE(Asc value) {
object result = this.S(value);

return result;
}
}

/// <summary>
/// Applies the square root to the quotient from bI, which is divided by the full count.
/// </summary>
public sealed class bt:AsL.bI {
public bt(IZf info, AQu context):base(info, context) {
}

protected override object KE(Asc value) {
object result = this.S(value);

return result;
}
}

/// <summary>
/// Counts values. A new slot starts at 0, and each accepted value increments the count and stores
/// it as an int. When mE is called with the frozen flag set, l leaves the accumulator unchanged
/// until a later mE clears the flag.
/// </summary>
public class bE:AsL.bY {
private bool frozen;

public bE(AQu context):base(null, context) {
}

public override AsQ mE(AsZ state, int slot, bool isFrozen) {
this.frozen = isFrozen;

AsQ result = state.Count <= slot ? (AsQ) new APH((object) 0) : (AsQ) state.lZ(slot);

return result;
}

protected virtual object KZ(AsQ state) {
object count = (int) state.M();

return count;
}

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
if (this.frozen)
return accumulator;

accumulator.D();

accumulator.KH(this.KZ(accumulator));

return accumulator;
}

public override bool Ur() {
bool result = true;

return result;
}

public override int Ub() {
int type = 11;

return type;
}
}

/// <summary>
/// Same as bE except that the count is stored as a long and the result type is 12 instead of 11.
/// </summary>
public sealed class bN:AsL.bE {
public bN(AQu context):base(context) {
}

protected override object KZ(AsQ state) {
object count = state.M();

return count;
}

public override int Ub() {
int type = 12;

return type;
}
}

/// <summary>
/// The first value, accepted while the accumulator reports rP(), is always taken. After that the
/// held value is replaced only when accumulator.Pd(value) is greater than zero.
/// </summary>
private sealed class bc:AsL.bY {
public bc(IZf info, AQu context):base(info, context) {
}

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
Asc chosen = accumulator.rP() ? value : (accumulator.Pd(value, this.a()) > 0 ? value : accumulator);

accumulator.KH(chosen.rf());

Asc result = accumulator;

return result;
}

public override bool Ur() {
bool result = true;

return result;
}
}

/// <summary>
/// Like bc, except that the held value is replaced only when Pd is less than zero.
/// </summary>
public sealed class bb:AsL.bY {
public bb(IZf info, AQu context):base(info, context) {
}

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
Asc chosen = accumulator.rP() ? value : (accumulator.Pd(value, this.a()) < 0 ? value : accumulator);

accumulator.KH(chosen.rf());

Asc result = accumulator;

return result;
}

public override bool Ur() {
bool result = true;

return result;
}
}

/// <summary>
/// Skips values whose rP() is true and passes the others, together with the extra argument values,
/// to the AgR accumulator.
/// </summary>
public sealed class bQ:AsL.bY {
public bQ(IZf info, AQu context):base(info, context) {
}

public override AsQ mE(AsZ state, int slot, bool frozen) {
AsQ result = state.Count <= slot ? (AsQ) new AgR() : (AsQ) state.lZ(slot);

return result;
}

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
if (value.rP())
return accumulator;

((AgR) accumulator).k(value, extraValues, this.a());

return accumulator;
}
}

/// <summary>
/// Row-based window aggregator that requires an ORDER BY. New slots get an AgI, or an AgA when the
/// alternate flag is set. l ignores the value and passes only the row position and the peer flag.
/// </summary>
public class bs:AsL.bY {
private bool useAlternate;

public bs(IZf info, AQu context, bool alternate):base(info, context) {
this.useAlternate = alternate;
}

public override void sA(string functionName, Asf argument, Asf partition, Asf orderBy) {
if (orderBy == null)
AsL.bY.S(functionName);
}

public override AsQ mE(AsZ state, int slot, bool frozen) {
AsQ result;

if (state.Count > slot)
result = (AsQ) state.lZ(slot);
else if (!this.useAlternate)
result = new AgI();
else
result = new AgA();
return result;
}

/// <summary>
/// The accumulator is cast to AgI whichever object mE created, so AgA and Agx slots have to pass
/// that cast.
/// </summary>
public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
((AgI) accumulator).Al(rowPosition, isPeer, this.a());

Asc result = accumulator;

return result;
}

public override int Ub() {
int type = 12;

return type;
}
}

/// <summary>
/// Uses Agx for new slots and otherwise behaves exactly like bs with the alternate flag set.
/// </summary>
public sealed class bf:AsL.bs {
public bf(IZf info, AQu context):base(info, context, true) {
}

public override AsQ mE(AsZ state, int slot, bool frozen) {
AsQ result = state.Count <= slot ? (AsQ) new Agx() : (AsQ) state.lZ(slot);

return result;
}
}

/// <summary>
/// Requires an ORDER BY and an Anc argument whose rU() is true. On each row, the value must carry
/// type code 11 (read as int) or 12 (read as long) and be above zero. For example, 4 gives four
/// tiles, while 0 or a code-8 value throws.
/// </summary>
public sealed class bk:AsL.bY {
public bk(IZf info, AQu context):base(info, context) {
}

public override AsQ mE(AsZ state, int slot, bool frozen) {
AsQ result = state.Count <= slot ? (AsQ) new Agy(1L) : (AsQ) state.lZ(slot);

return result;
}

public override void sA(string functionName, Asf argument, Asf partition, Asf orderBy) {
if (orderBy == null)
AsL.bY.S(functionName);

if (!(argument is Anc && argument.rU()))
throw new System.Exception("Only an outer scope or standalone expressions and sub-queries are allowed in the function 'NTILE'");
}

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
int type = value.rH();

if (type != 11 && type != 12)
throw new System.Exception("Only constant integer value is allowed in the 'NTILE' argument.");

long tiles = (type == 11) ? ((int) value.rf()) : ((long) value.rf());

if (tiles <= 0)
throw new System.Exception("Function 'NTILE' takes only positive integer values");

((Agy) accumulator).B(tiles, partitionSize, isPeer);

Asc result = accumulator;

return result;
}
}

/// <summary>
/// Requires an ORDER BY. New slots start at 0.0, and each row passes the partition size, the peer
/// flag and whether rowPosition is nonzero to AgB.
/// </summary>
public sealed class bx:AsL.bY {
public bx(IZf info, AQu context):base(info, context) {
}

public override AsQ mE(AsZ state, int slot, bool frozen) {
AsQ result = state.Count <= slot ? (AsQ) new AgB(0.0) : (AsQ) state.lZ(slot);

return result;
}

public override void sA(string functionName, Asf argument, Asf partition, Asf orderBy) {
if (orderBy == null)
AsL.bY.S(functionName);
}

public override Asc l(AsQ accumulator, Asc value, IcB<Asc> extraValues, int rowPosition, bool isPeer, int partitionSize) {
((AgB) accumulator).a(partitionSize, isPeer, rowPosition != 0);

Asc result = accumulator;

return result;
}

public override bool Ur() {
bool result = true;

return result;
}

public override int Ub() {
int type = 8;

return type;
}
}
}

/// <summary>
/// Base for functions that are not aggregates: each result comes from bd. There is no table, so rE
/// is null, and rZ and Ud report int.MaxValue.
/// </summary>
internal abstract class AsV:Ask, Asg, Asf, AsW, Asc {
protected AsV(string functionName, Asf owner):base(functionName, owner) {
}

protected override Asc KQ(AsZ state) {
Asc result = this.bd(state);

return result;
}

protected abstract Asc bd(AsZ state);

public override string rE() {
string result = null;

return result;
}

public override int rZ() {
int result = int.MaxValue;

return result;
}

public override int Ud() {
int result = int.MaxValue;

return result;
}

public override Asf[] UN() {
Asf[] result = new Asf[] {this};

return result;
}
}
}
