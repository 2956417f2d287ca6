/*
 * Rewrites parsed query expressions in three ways. ODBC "fn " scalar functions are renamed.
 * L_-prefixed relative date functions inside comparisons become concrete DateTime bounds. Behind a
 * setting, a CAST on the left of a comparison is unwrapped. ExpressionRewriter's overrides call
 * DateLiteralResolver.FindLiteral, which builds one static list of DateLiteral objects on first
 * use, matches a function name against each GetKeyword and, when an argument is given, clones the
 * match and sets its amount. Each DateLiteral computes its bounds from a new TimedObject at call
 * time, so bounds reflect when the rewrite runs. ChainedTask separately runs a linked sequence of
 * Execute steps that stops at the first failure.
 */
using System;

namespace DataProvider.Metadata {
	/// <summary>
	/// Each override adjusts one node and then passes the possibly replaced node to the matching Yb
	/// base method, so base processing sees the rewritten form.
	/// </summary>
	internal class ExpressionRewriter : Yb
	{
	/// <summary>
	/// Settings source read by RewriteFunction and handed to DateLiteralResolver. RewriteFunction
	/// dereferences it without a null check, so SetContext must run before functions are rewritten;
	/// RewriteCriteria tests for null only before the time-cast step.
	/// </summary>
	protected internal KS Context;
	/// <summary>
	/// Builds a fresh instance of the argument's runtime type through its public parameterless
	/// constructor. Nothing is copied, so the result has a null Context until SetContext is called.
	/// A null argument returns null, and a subclass without such a constructor makes Activator
	/// throw.
	/// </summary>
	public static ExpressionRewriter CreateCopy(ExpressionRewriter rewriter)
		{
		return (rewriter == null)?null:(ExpressionRewriter)(System.Activator.CreateInstance (rewriter.GetType ()));
		}
	public void SetContext(KS context) {
		Context = context;
	}
	/// <summary>
	/// Acts only when Context's TranslateScalarFunctions check passes (true is its second argument)
	/// and the node is a bIh whose S() test holds. Other nodes go straight to the base method.
	/// </summary>
	protected override bII RewriteFunction(bII expression) {
		if (Context.de(MappingKey.TranslateScalarFunctions, true)) {
		if (expression is bIh function) {
		if (function.S()) {
		string name = expression.K();
		string functionName = "";
		ColumnList<IExpression> arguments = function.c();
		// Only names with the "fn " prefix are translated. The part after the prefix comes from
		// StringUtil2.V. UCASE, LCASE, TIMESTAMPADD and TIMESTAMPDIFF become UPPER, LOWER, DATEADD
		// and DATEDIFF, and any other name keeps that part unchanged. Without the prefix,
		// functionName stays empty.
		if (name.StartsWith("fn ")) {
		functionName = StringUtil2.V(name, "fn ".Length, name.Length);
		if (KeywordValidator.Mh("UCASE", functionName)) {
		functionName = "UPPER";
		}
		else {
		if (KeywordValidator.Mh("LCASE", functionName)) {
		functionName = "LOWER";
		}
		else {
		if (KeywordValidator.Mh("TIMESTAMPADD", functionName)) {
		functionName = "DATEADD";
		// The two date-arithmetic functions also have their first argument's interval token
		// converted in the same arguments list that the new node is built from below.
		ConvertInterval(arguments);
		}
		else {
		if (KeywordValidator.Mh("TIMESTAMPDIFF", functionName)) {
		functionName = "DATEDIFF";
		ConvertInterval(arguments);
		}
		}
		}
		}
		}
		// A replacement bIh is built only when Xp(functionName) is false. It reuses the original
		// P() values and the arguments list, including any change ConvertInterval just made.
		if (!KeywordValidator.Xp(functionName))
		{
		expression = new bIh(functionName, expression.P(), arguments, function.P());
		}
		}
		}
		}
		return base.RewriteFunction(expression);
	}
	/// <summary>
	/// Only comparison nodes are rewritten. The time-cast step runs first, and only when Context is
	/// set and its criteria-modifier setting check passes; the date-literal step then runs on that
	/// result. The order matters because RewriteTimeCast needs a ComparisonCondition, while
	/// RewriteDateComparison may return a BinaryExpression.
	/// </summary>
	protected override Condition RewriteCriteria(Condition criteria) {
		if (criteria is ComparisonCondition) {
		if (Context != null && Context.dM("EnablePowerBICriteriaModifier", false)) {
		criteria = RewriteTimeCast((ComparisonCondition)criteria);
		}
		criteria = RewriteDateComparison((ComparisonCondition)criteria);
		}
		return base.RewriteCriteria(criteria);
	}
	/// <summary>
	/// Replaces an L_ date function on either side of &lt;, &gt; or = with its GetStart and GetEnd
	/// bounds. The code treats GetStart as an inclusive start and GetEnd as an exclusive end. The
	/// side of the range facing the other operand is chosen. Other operators, and comparisons where
	/// neither side resolves to a literal, come back unchanged.
	/// </summary>
	protected internal virtual Condition RewriteDateComparison(ComparisonCondition comparison) {
		ComparisonOperator op = comparison.o();
		IExpression left = comparison.b();
		IExpression right = comparison.E();
		IExpression firstBound = null;
		IExpression secondBound = null;
		bool leftIsLiteral = false;
		bool rightIsLiteral = false;
		Condition result = null;
		// x < L_TODAY() becomes x < today's start. L_TODAY() < x becomes today's end <= x. With
		// literals on both sides, the left's end must be <= the right's start.
		if (op == ComparisonOperator.LessThan) {
		if (left is bIh) {
		DateLiteral leftLiteral = DateLiteralResolver.FindLiteral((bIh)left, Context);
		if (leftLiteral != null) {
		firstBound = leftLiteral.GetEnd();
		leftIsLiteral = true;
		}
		}
		if (right is bIh) {
		DateLiteral rightLiteral = DateLiteralResolver.FindLiteral((bIh)right, Context);
		if (rightLiteral != null) {
		secondBound = rightLiteral.GetStart();
		rightIsLiteral = true;
		}
		}
		if (leftIsLiteral && !rightIsLiteral) {
		result = new ComparisonCondition(firstBound, ComparisonOperator.LessThanOrEqual, comparison.A(), right, comparison.r());
		}
		else
		{
		if (!leftIsLiteral && rightIsLiteral) {
		result = new ComparisonCondition(left, op, comparison.A(), secondBound, comparison.r());
		}
		else
		{
		if (leftIsLiteral && rightIsLiteral) {
		result = new ComparisonCondition(firstBound, ComparisonOperator.LessThanOrEqual, comparison.A(), secondBound, comparison.r());
		}
		}
		}
		}
		else {
		// L_TODAY() > x becomes today's start > x. x > L_TODAY() becomes x >= today's end. With
		// literals on both sides, the left's start must be >= the right's end.
		if (op == ComparisonOperator.GreaterThan) {
		if (left is bIh) {
		DateLiteral leftLiteral = DateLiteralResolver.FindLiteral((bIh)left, Context);
		if (leftLiteral != null) {
		firstBound = leftLiteral.GetStart();
		leftIsLiteral = true;
		}
		}
		if (right is bIh) {
		DateLiteral rightLiteral = DateLiteralResolver.FindLiteral((bIh)right, Context);
		if (rightLiteral != null) {
		secondBound = rightLiteral.GetEnd();
		rightIsLiteral = true;
		}
		}
		if (leftIsLiteral && !rightIsLiteral) {
		result = new ComparisonCondition(firstBound, op, comparison.A(), right, comparison.r());
		}
		else
		{
		if (!leftIsLiteral && rightIsLiteral) {
		result = new ComparisonCondition(left, ComparisonOperator.GreaterThanOrEqual, comparison.A(), secondBound, comparison.r());
		}
		else
		{
		if (leftIsLiteral && rightIsLiteral) {
		result = new ComparisonCondition(firstBound, ComparisonOperator.GreaterThanOrEqual, comparison.A(), secondBound, comparison.r());
		}
		}
		}
		}
		else {
		// Equality with one literal expands to operand >= start AND operand < end. For example, x
		// = L_THIS_MONTH() matches the whole range rather than one instant.
		if (op == ComparisonOperator.Equal) {
		if (left is bIh) {
		DateLiteral leftLiteral = DateLiteralResolver.FindLiteral((bIh)left, Context);
		if (leftLiteral != null) {
		firstBound = leftLiteral.GetStart();
		secondBound = leftLiteral.GetEnd();
		leftIsLiteral = true;
		}
		}
		// When both sides are literals, the right side's bounds overwrite the left's, but that
		// case throws below.
		if (right is bIh) {
		DateLiteral rightLiteral = DateLiteralResolver.FindLiteral((bIh)right, Context);
		if (rightLiteral != null) {
		firstBound = rightLiteral.GetStart();
		secondBound = rightLiteral.GetEnd();
		rightIsLiteral = true;
		}
		}
		if (leftIsLiteral && !rightIsLiteral) {
		ComparisonCondition lower = new ComparisonCondition(right, ComparisonOperator.GreaterThanOrEqual, comparison.A(), firstBound, comparison.r());
		ComparisonCondition upper = new ComparisonCondition(right, ComparisonOperator.LessThan, comparison.A(), secondBound, comparison.r());
		result = new BinaryExpression(lower, LogicalOperator.And, upper);
		}
		else
		{
		if (!leftIsLiteral && rightIsLiteral) {
		ComparisonCondition lower = new ComparisonCondition(left, ComparisonOperator.GreaterThanOrEqual, comparison.A(), firstBound, comparison.r());
		ComparisonCondition upper = new ComparisonCondition(left, ComparisonOperator.LessThan, comparison.A(), secondBound, comparison.r());
		result = new BinaryExpression(lower, LogicalOperator.And, upper);
		}
		else
		{
		// Equality between two literals has no rewrite here. It throws, stopping the criteria
		// rewrite, instead of falling through to the unchanged comparison.
		if (leftIsLiteral && rightIsLiteral) {
		throw new System.Exception(UbK.A("Equals is not supported in date literals.", new object[0]));
		}
		}
		}
		}
		}
		}
		// result stays null for operators other than <, > and =, and when neither side resolves to
		// a literal.
		if (result != null) {
		return result;
		}
		return comparison;
	}
	/// <summary>
	/// When the right side is a Udp or an ExpressionList, the left CAST is replaced by its first
	/// argument. Right-hand values carrying the "1899-12-30 " prefix are rewritten as CAST(rest,
	/// "TIME"). The operator and the A() and r() parts carry over unchanged.
	/// </summary>
	private static ComparisonCondition RewriteTimeCast(ComparisonCondition comparison)
	{
		IExpression left = comparison.b();
		IExpression right = comparison.E();
		if (left is bIh) {
		bIh function = (bIh)left;
		if (KeywordValidator.Mh("CAST", function.K()) && (right is Udp || right is ExpressionList)) {
		// The CAST needs at least two arguments, and bpf.Q(function)[0] must equal 6; otherwise
		// the comparison is returned as given.
		if (function.c().F() >= 2) {
		if (bpf.Q(function)[0] == 6) {
		left = function.c().S(0);
		// The prefix "1899-12-30 " is eleven characters, so Substring(11) keeps what follows. For
		// example, "1899-12-30 08:15:00" yields "08:15:00", which is wrapped as CAST("08:15:00",
		// "TIME").
		if (right is Udp && ((Udp)right).GetText().StartsWith("1899-12-30 ")) {
		ColumnList<IExpression> arguments = new ColumnList<IExpression>();
		arguments.Add (new Udp(ParameterKind.String, ((Udp)right).GetText().Substring(11)));
		arguments.Add(new Udp(ParameterKind.String, "TIME"));
		right = new bIh("CAST", arguments);
		}
		else {
		// Lists convert all or nothing. The first item that is not a prefixed Udp makes the method
		// return the original comparison. An empty list skips the loop and is rewritten as an
		// empty ExpressionList.
		if (right is ExpressionList) {
		ExpressionList list = (ExpressionList)right;
		IExpression[] items = new IExpression[list.t().Length];
		for (int i = 0; i < list.t().Length; i++) {
		IExpression item = list.t()[i];
		if (item is Udp && ((Udp)item).GetText().StartsWith("1899-12-30 ")) {
		ColumnList<IExpression> itemArguments = new ColumnList<IExpression>();
		itemArguments.Add (new Udp(ParameterKind.String, ((Udp)item).GetText().Substring(11)));
		itemArguments.Add (new Udp(ParameterKind.String, "TIME"));
		items[i] = new bIh("CAST", itemArguments);
		} else {
		return comparison;
		}
		}
		right = new ExpressionList(items);
		}
		else {
		// A single Udp without the prefix ends here, and the original comparison is kept even
		// though left was already reassigned locally.
		return comparison;
		}
		}
		comparison = new ComparisonCondition(left, comparison.o(), comparison.A(), right, comparison.r());
		}
		}
		}
		}
		return comparison;
	}
	/// <summary>
	/// Maps an SQL_TSI_* interval keyword in the first argument to a date part name; for example,
	/// SQL_TSI_FRAC_SECOND gives millisecond and SQL_TSI_QUARTER gives quarter. It runs only when
	/// the list is non-null, non-empty and starts with a bjC, whose Q() text is matched. An
	/// unmatched keyword leaves datePart empty, and the Xp check decides whether arguments.o writes
	/// position 0.
	/// </summary>
	private void ConvertInterval(ColumnList<IExpression> arguments)
	{
		if (arguments != null && arguments.F() > 0 && arguments.S(0) is bjC) {
		string interval = ((bjC)arguments.S(0)).Q();
		string datePart = "";
		if (KeywordValidator.Mh(interval, "SQL_TSI_FRAC_SECOND")) {
		datePart = "millisecond";
		}
		else {
		if (KeywordValidator.Mh(interval, "SQL_TSI_SECOND")) {
		datePart = "second";
		}
		else {
		if (KeywordValidator.Mh(interval, "SQL_TSI_MINUTE")) {
		datePart = "minute";
		}
		else {
		if (KeywordValidator.Mh(interval, "SQL_TSI_HOUR")) {
		datePart = "hour";
		}
		else {
		if (KeywordValidator.Mh(interval, "SQL_TSI_DAY")) {
		datePart = "day";
		}
		else {
		if (KeywordValidator.Mh(interval, "SQL_TSI_WEEK")) {
		datePart = "week";
		}
		else {
		if (KeywordValidator.Mh(interval, "SQL_TSI_MONTH")) {
		datePart = "month";
		}
		else {
		if (KeywordValidator.Mh(interval, "SQL_TSI_QUARTER")) {
		datePart = "quarter";
		}
		else {
		if (KeywordValidator.Mh(interval, "SQL_TSI_YEAR")) {
		datePart = "year";
		}
		}
		}
		}
		}
		}
		}
		}
		}
		if (!KeywordValidator.Xp(datePart))
		{
		arguments.o(0, new Udp(ParameterKind.String, datePart));
		}
		}
	}
	}
/// <summary>
/// Owns the date-literal list that FindLiteral searches and resolves L_ function nodes against it.
/// </summary>
internal sealed class DateLiteralResolver {
	/// <summary>
	/// Lock object for the one-time build of Literals.
	/// </summary>
	private static object syncRoot = new object();
	/// <summary>
	/// Static, so one list serves every rewriter and context. It is null until EnsureLiterals
	/// builds it, and stays null while the setting does not match All, in which case FindLiteral
	/// finds nothing.
	/// </summary>
	protected internal static ConditionList<DateLiteral> Literals;
	/// <summary>
	/// Double-checked initialisation. The unlocked test lets later calls return at once, and the
	/// lock stops two threads building the list together. The list is filled in a local and
	/// published with Volatile.Write, so no reader sees it half built. The context of the first
	/// successful build is stored in every literal and used for all later lookups.
	/// </summary>
	protected internal static void EnsureLiterals(KS context) {
		if (Literals != null) {
		return;
		}
		// The DateLiterals mapping is read with All as the second argument. Any value other than
		// All that passes the Xp test leaves Literals null, so each later call repeats this read
		// and takes the lock.
		string setting = ProviderMappings.F.l(MappingKey.DateLiterals, "All");
		if (KeywordValidator.Xp(setting)) {
		return;
		}
		lock (syncRoot) {
		if (Literals == null)
		{
		if (KeywordValidator.Mh("All", setting)) {
		// Twenty-seven literals are registered. FindLiteral scans them in this order and stops at
		// the first matching keyword.
		ConditionList<DateLiteral> literals = new ConditionList<DateLiteral>();
		literals.Add(new YesterdayLiteral(context));
		literals.Add(new TodayLiteral(context));
		literals.Add(new TomorrowLiteral(context));
		literals.Add(new LastWeekLiteral(context));
		literals.Add(new ThisWeekLiteral(context));
		literals.Add(new NextWeekLiteral(context));
		literals.Add(new LastMonthLiteral(context));
		literals.Add(new ThisMonthLiteral(context));
		literals.Add(new NextMonthLiteral(context));
		literals.Add(new LastQuarterLiteral(context));
		literals.Add(new ThisQuarterLiteral(context));
		literals.Add(new NextQuarterLiteral(context));
		literals.Add(new LastYearLiteral(context));
		literals.Add(new ThisYearLiteral(context));
		literals.Add(new NextYearLiteral(context));
		literals.Add(new Last90DaysLiteral(context));
		literals.Add(new Next90DaysLiteral(context));
		literals.Add(new LastNDaysLiteral(context));
		literals.Add(new NextNDaysLiteral(context));
		literals.Add(new LastNWeeksLiteral(context));
		literals.Add(new NextNWeeksLiteral(context));
		literals.Add(new LastNMonthsLiteral(context));
		literals.Add(new NextNMonthsLiteral(context));
		literals.Add(new LastNQuartersLiteral(context));
		literals.Add(new NextNQuartersLiteral(context));
		literals.Add(new LastNYearsLiteral(context));
		literals.Add (new NextNYearsLiteral(context));
		System.Threading.Volatile.Write(ref Literals, literals);
		}
		}
	}
	}
	/// <summary>
	/// The name must pass the MT test with "L_". The rest, taken from index 2 by StringUtil2.V, is
	/// matched against each GetKeyword. Other names and unmatched keywords return null, which
	/// RewriteDateComparison treats as "not a literal".
	/// </summary>
	protected internal static DateLiteral FindLiteral(bIh function, KS context)
	{
	if (function != null && function.K() != null) {
	string name = function.K();
	if (KeywordValidator.MT(name, "L_")) {
	name = StringUtil2.V(name, 2, name.Length);
	}
	else {
	return null;
	}
	// The list is built on the first lookup; if the setting leaves it null, the loop is skipped
	// and null is returned.
	DateLiteralResolver.EnsureLiterals(context);
	if (Literals != null) {
	for (int i = 0; i < Literals.Cq(); i++) {
	DateLiteral literal = Literals.Ta(i);
	if (KeywordValidator.Mh(name, literal.GetKeyword())) {
	ColumnList<IExpression> arguments = function.c();
	// A keyword with no arguments returns the shared object, whose amount is never set.
	if (arguments.F() > 0) {
	DbValue value = arguments.S(0).GetValue();
	// Only one argument is allowed. It must report type code 11, and AsInt(0) must be above zero;
	// extra arguments, other types or other values throw. Keywords without N, such as TODAY, also
	// pass this path, and their bounds then ignore the copy's Amount.
	if (arguments.F() == 1 && value.GetTypeCode() == 11 && value.AsInt(0) > 0) {
	// Activator needs a constructor taking a KS, which each subclass here has. The copy gets the
	// first-built Context, not the caller's, and the shared instance is left unchanged.
	literal = (DateLiteral)System.Activator.CreateInstance(literal.GetType(), literal.Context);
	literal.SetAmount(value.AsInt(1));
	}
	else
	{
	throw new System.Exception(string.Format(UbK.A("Invalid parameter in literal '{0}'", new object[0]), function.K()));
	}
	}
	// With an argument, a separate instance carries the amount; without one, the shared instance is returned.
	return literal;
	}
	}
	}
	}
	return null;
	}
	}
/// <summary>
/// GetKeyword names the L_ function a subclass answers to, and GetStart and GetEnd give the range
/// bounds. Every subclass builds each bound from a new TimedObject per call and converts it through
/// Context.Yp().qe into a DateTime Udp.
/// </summary>
internal abstract class DateLiteral {
	protected internal KS Context;
	/// <summary>
	/// Unit count used only by the N-style subclasses. It is 0 unless FindLiteral sets it on a
	/// copy, and with 0, LAST_N_DAYS passes N(0), so its start equals its end.
	/// </summary>
	protected internal int Amount;
	protected internal DateLiteral(KS context) {
		this.Context = context;
	}
	protected internal void SetAmount(int amount) {
		Amount = amount;
	}
	public abstract string GetKeyword();
	public abstract Udp GetStart();
	public abstract Udp GetEnd();
	}
/// <summary>
/// Each bound is rebuilt from W(), o() and x() with the last three constructor arguments zero. The
/// end passes N(1) where the start passes no shift, so the end lies one N step after the start.
/// </summary>
internal sealed class TodayLiteral : DateLiteral {
	public TodayLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "TODAY";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.N(1);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses N(-1) for the start and no shift for the end, so its end equals TODAY's start and the two
/// ranges meet without overlap.
/// </summary>
internal sealed class YesterdayLiteral : DateLiteral {
	public YesterdayLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "YESTERDAY";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.N(-1);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses N(1) and N(2), so its start coincides with TODAY's end.
/// </summary>
internal sealed class TomorrowLiteral : DateLiteral {
	public TomorrowLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "TOMORROW";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.N(1);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.N(2);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// With h() returning d, the offsets passed to N are -(d+7) and -d; for d = 3 they are -10 and -3.
/// The end equals THIS_WEEK's start.
/// </summary>
internal sealed class LastWeekLiteral : DateLiteral {
	public LastWeekLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_WEEK";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.N(-1 * (date.h() + 7));
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.N(-1 * date.h());
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses offsets -d and 7-d, seven apart; for d = 3 they are -3 and 4.
/// </summary>
internal sealed class ThisWeekLiteral : DateLiteral {
	public ThisWeekLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "THIS_WEEK";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.N(-1 * date.h());
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.N(7 - date.h());
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses offsets 7-d and 14-d; for d = 3 they are 4 and 11, starting where THIS_WEEK ends.
/// </summary>
internal sealed class NextWeekLiteral : DateLiteral {
	public NextWeekLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_WEEK";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.N(7 - date.h());
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.N(7 - date.h() + 7);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Month bounds are rebuilt with 1 as the third argument after an m shift. Here the shift is -1 for
/// the start and none for the end, which equals THIS_MONTH's start.
/// </summary>
internal sealed class LastMonthLiteral : DateLiteral {
	public LastMonthLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_MONTH";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.m(-1);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses m shifts of 0 and 1.
/// </summary>
internal sealed class ThisMonthLiteral : DateLiteral {
	public ThisMonthLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "THIS_MONTH";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.m(1);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses m shifts of 1 and 2, starting where THIS_MONTH ends.
/// </summary>
internal sealed class NextMonthLiteral : DateLiteral {
	public NextMonthLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_MONTH";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.m(1);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.m(2);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Year bounds are rebuilt with 1, 1 after xC shifts of -1 and 0, so the end equals THIS_YEAR's
/// start.
/// </summary>
internal sealed class LastYearLiteral : DateLiteral {
	public LastYearLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_YEAR";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.xC(-1);
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses xC shifts of 0 and 1.
/// </summary>
internal sealed class ThisYearLiteral : DateLiteral {
	public ThisYearLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "THIS_YEAR";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.xC(1);
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses xC shifts of 1 and 2.
/// </summary>
internal sealed class NextYearLiteral : DateLiteral {
	public NextYearLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_YEAR";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.xC(1);
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.xC(2);
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// With o() returning k, (k-1) % 3 is an offset within a block of three. For k = 5 the offset is 1,
/// so the m shifts are -(1+3) = -4 and -1, and the end matches THIS_QUARTER's start.
/// </summary>
internal sealed class LastQuarterLiteral : DateLiteral {
	public LastQuarterLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_QUARTER";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.m(-1 * ((date.o() - 1) % 3 + 3));
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.m(-1 * ((date.o() - 1) % 3));
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses m shifts of -((k-1)%3) and 3-(k-1)%3. For k = 5 they are -1 and 2; for k = 1 they are 0 and
/// 3.
/// </summary>
internal sealed class ThisQuarterLiteral : DateLiteral {
	public ThisQuarterLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "THIS_QUARTER";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.m(-1 * ((date.o() - 1) % 3));
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.m(3 - (date.o() - 1) % 3);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses m shifts of 3-(k-1)%3 and 6-(k-1)%3; for k = 5 they are 2 and 5, starting where
/// THIS_QUARTER ends.
/// </summary>
internal sealed class NextQuarterLiteral : DateLiteral {
	public NextQuarterLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_QUARTER";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.m(3 - (date.o() - 1) % 3);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.m(6 - (date.o() - 1) % 3);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses N(-90) for the start and no shift for the end.
/// </summary>
internal sealed class Last90DaysLiteral : DateLiteral {
	public Last90DaysLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_90_DAYS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.N(-90);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
internal sealed class Next90DaysLiteral : DateLiteral {
	public Next90DaysLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_90_DAYS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		// Casting Context to ConnectionSettings means this bound throws InvalidCastException for
		// any other KS.
		Udp result = new Udp(ParameterKind.DateTime, ((ConnectionSettings)Context).Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.N(90);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses no shift for the start and N(Amount) for the end; Amount 5 gives offsets 0 and 5.
/// </summary>
internal sealed class NextNDaysLiteral : DateLiteral {
	public NextNDaysLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_N_DAYS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.N(Amount);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses N(-Amount) for the start and no shift for the end; Amount 5 gives -5 and 0.
/// </summary>
internal sealed class LastNDaysLiteral : DateLiteral {
	public LastNDaysLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_N_DAYS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.N(-1 * Amount);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Starts where NEXT_WEEK does, at 7-d, and ends at 7-d+7*Amount; for d = 3 and Amount 2 the
/// offsets are 4 and 18.
/// </summary>
internal sealed class NextNWeeksLiteral : DateLiteral {
	public NextNWeeksLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_N_WEEKS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.N(7 - date.h());
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.N(7 - date.h() + 7 * Amount);
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses -(d+7*Amount) to -d; for d = 3 and Amount 2 the offsets are -17 and -3, ending at
/// THIS_WEEK's start.
/// </summary>
internal sealed class LastNWeeksLiteral : DateLiteral {
	public LastNWeeksLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_N_WEEKS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.N(-1 * (date.h() + 7 * Amount));
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.N(-1 * date.h());
		date = new TimedObject(date.W(), date.o(), date.x(), 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses m shifts of 1 and 1+Amount; Amount 3 gives 1 and 4, starting where THIS_MONTH ends.
/// </summary>
internal sealed class NextNMonthsLiteral : DateLiteral {
	public NextNMonthsLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_N_MONTHS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.m(1);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.m(1 + Amount);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses m shifts of -Amount and 0, so the end equals THIS_MONTH's start.
/// </summary>
internal sealed class LastNMonthsLiteral : DateLiteral {
	public LastNMonthsLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_N_MONTHS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.m(-1 * Amount);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses m shifts of 3-(k-1)%3 and that value plus 3*Amount; for k = 5 and Amount 2 they are 2 and
/// 8.
/// </summary>
internal sealed class NextNQuartersLiteral : DateLiteral {
	public NextNQuartersLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_N_QUARTERS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.m(3 - (date.o() - 1) % 3);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.m(3 - (date.o() - 1) % 3 + 3 * Amount);
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses m shifts from -((k-1)%3+3*Amount) to -((k-1)%3); for k = 5 and Amount 2 they are -7 and -1.
/// </summary>
internal sealed class LastNQuartersLiteral : DateLiteral {
	public LastNQuartersLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_N_QUARTERS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.m(-1 * ((date.o() - 1) % 3 + 3 * Amount));
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.m(-1 * ((date.o() - 1) % 3));
		date = new TimedObject(date.W(), date.o(), 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses xC shifts of 1 and 1+Amount, starting where THIS_YEAR ends.
/// </summary>
internal sealed class NextNYearsLiteral : DateLiteral {
	public NextNYearsLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "NEXT_N_YEARS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.xC(1);
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date.xC(1 + Amount);
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Uses xC shifts of -Amount and 0, so the end equals THIS_YEAR's start.
/// </summary>
internal sealed class LastNYearsLiteral : DateLiteral {
	public LastNYearsLiteral(KS context) : base(context){}
	public override string GetKeyword() {
		string result = "LAST_N_YEARS";
		return result;
	}
	public override Udp GetStart() {
		TimedObject date = new TimedObject();
		date.xC(-1 * Amount);
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	public override Udp GetEnd() {
		TimedObject date = new TimedObject();
		date = new TimedObject(date.W(), 1, 1, 0, 0, 0);
		Udp result = new Udp(ParameterKind.DateTime, Context.Yp().qe(date));
		return result;
	}
	}
/// <summary>
/// Forms one link in a singly linked chain of bTT tasks. Run executes this link and then the next
/// recursively, so a chain of n links nests n Run calls.
/// </summary>
internal abstract class ChainedTask : bTT {
	/// <summary>
	/// Holds the following link, or null at the tail; it is readonly, so the chain is fixed at
	/// construction.
	/// </summary>
	protected internal readonly ChainedTask Next;
	/// <summary>
	/// Optional sink for exceptions caught by Run; when it is null, caught exceptions are dropped.
	/// </summary>
	protected internal readonly ConditionList<System.Exception> Errors;
	protected internal ChainedTask(ChainedTask next, ConditionList<System.Exception> errors) {
		Next = next;
		Errors = errors;
	}
	/// <summary>
	/// Calls Execute and catches any exception, recording it in Errors when present, so Execute's
	/// failure never reaches the caller. The next link runs only after a clean Execute; if link 2
	/// of 3 throws, link 3 never runs.
	/// </summary>
	public void Run(IRowsetSource source, hW options) {
		System.Exception error = null;
		try {
		this.Execute(source, options);
		}
		catch (System.Exception ex) {
		error = ex;
		if (Errors != null) {
		Errors.Add(ex);
		}
		}
		finally {
		// The chain continues from finally, but only while error is still null.
		if (Next != null && null == error) {
		Next.Run(source, options);
		}
		}
	}
	/// <summary>
	/// Holds this link's work. It may throw, since Run captures the failure and stops the chain
	/// there.
	/// </summary>
	public abstract void Execute(IRowsetSource source, hW options);
	}
}
