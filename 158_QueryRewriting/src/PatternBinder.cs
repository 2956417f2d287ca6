/*
 * Simplifies comparisons on a named column, using a comma-separated value list taken from the
 * column metadata properties "info:value" or "values". RewriteNode accepts comparisons whose left
 * side is a NamedExpression and whose operator is an equality, range or IN form. It looks up the
 * column's cached Annotation and hands the comparison to RewriteEquality, RewriteRange or
 * RewriteInList. These return the comparison unchanged, ComparisonExpression.f, an IsNot test
 * built by IsNotNull, or a copy whose literals carry a listed value's text. Annotations are built
 * once per table-and-column key. VisitNode saves and restores the query list and rewrite context
 * around every visited node.
 */
namespace QueryRewriting {
	internal sealed partial class PatternBinder : ScopedRewriterBase {
		private readonly QueryContext context;
		
		/// <summary>
		/// This flag is passed to the BindingComparer and read by NeedsRewrite, which rewrites
		/// literal text only when the flag is false.
		/// </summary>
		private readonly bool ignoreCase;
		
		/// <summary>
		/// GetAnnotation checks ContainsKey here before any metadata lookup and returns t(key) on a
		/// hit.
		/// </summary>
		private readonly LookupTable<string, PatternBinder.Annotation> annotations;
		
		private readonly PatternBinder.BindingComparer comparer;
		
		/// <summary>
		/// VisitNode replaces this per visited node and restores it afterward; IsEligible passes it
		/// to ExpressionRewriter.C.
		/// </summary>
		private RewriteContext rewriteContext;
		
		/// <summary>
		/// GetQueries fills this lazily from currentNode. It is reset to null on entering each node
		/// and restored on leaving, so a list collected for an outer node is not reused inside an
		/// inner one.
		/// </summary>
		private ColumnCollection<MappingSpec> queries;

		public PatternBinder(QueryContext queryContext, bool ignoreCase, RewriteContext rewriteContext)
		{
			this.context = queryContext;
			this.ignoreCase = ignoreCase;
			this.comparer = (new PatternBinder.BindingComparer(this.ignoreCase));
			this.annotations = (new LookupTable<string, PatternBinder.Annotation>());
			this.rewriteContext = rewriteContext;
		}
		
		/// <summary>
		/// Both per-node fields are saved first. A new context comes from RewriteContext.B only
		/// when the node is not already the context's P(). The finally block restores both fields
		/// even if base.VisitNode throws.
		/// </summary>
		protected override bool VisitNode(DbObject a)
		{
			ColumnCollection<MappingSpec> savedQueries = this.queries;
			RewriteContext savedContext = this.rewriteContext;
			this.queries = null;
			if ((a != this.rewriteContext.P())) {
				this.rewriteContext = RewriteContext.B(this.rewriteContext, a);
			}
			bool result;
			try {
				result = base.VisitNode(a);
			}
			finally {
				this.rewriteContext = savedContext;
				this.queries = savedQueries;
			}
			return result;
		}
		
		protected internal override TableRef RewriteNode(TableRef a)
		{
			ComparisonExpression comparison;
			SchemaNode left;
			NamedExpression named;
			ComparisonOp op;
			PatternBinder.Annotation annotation;
			// Comparisons that are JoinSource nodes, or whose left side is not a NamedExpression,
			// are left alone.
			if ((a is ComparisonExpression) == false) {
				return a;
			}
			if ((a is JoinSource)) {
				return a;
			}
			comparison = ((ComparisonExpression)(a));
			left = comparison.D();
			if ((left is NamedExpression) == false) {
				return a;
			}
			named = ((NamedExpression)(left));
			op = comparison.W();
			switch (op) {
				case ComparisonOp.Equal:
				case ComparisonOp.NotEqual:
				case ComparisonOp.GreaterThan:
				case ComparisonOp.GreaterThanOrEqual:
				case ComparisonOp.LessThan:
				case ComparisonOp.LessThanOrEqual:
				case ComparisonOp.In:
				case ComparisonOp.NotIn:
					break;
				default:
					return a;
			}
			// A column without an annotation is returned unchanged. GetAnnotation returns null
			// when the table, the column, a supported type code or a value list cannot be found.
			annotation = this.GetAnnotation(named);
			if ((annotation == null)) {
				return a;
			}
			switch (op) {
				case ComparisonOp.Equal:
				case ComparisonOp.NotEqual:
					return this.RewriteEquality(comparison, annotation);
				case ComparisonOp.GreaterThan:
				case ComparisonOp.GreaterThanOrEqual:
				case ComparisonOp.LessThan:
				case ComparisonOp.LessThanOrEqual:
					return this.RewriteRange(comparison, annotation);
				case ComparisonOp.In:
				case ComparisonOp.NotIn:
					return this.RewriteInList(comparison, annotation);
			}
			return a;
		}
		
		private TableRef RewriteEquality(ComparisonExpression a, PatternBinder.Annotation d)
		{
			// A literal right side is required; GetLiteral returns null for anything else, and the
			// comparison is kept.
			LiteralValue literal = GetLiteral(a);
			if ((literal == null)) {
				return a;
			}
			PatternBinder.Resolution resolution = this.Resolve(literal, d.symbols, null);
			// zJh means no listed symbol equals the literal and none was incomparable. In that
			// case Equal becomes ComparisonExpression.f and NotEqual becomes the IsNot test. With
			// values 'A','B', col = 'C' becomes f and col <> 'C' becomes the IsNot test.
			if ((resolution.kind == PatternBinder.ve.zJh)) {
				if ((a.W() == ComparisonOp.NotEqual)) {
					return this.IsNotNull(a);
				}
				return ComparisonExpression.f;
			}
			// XKP means at least one symbol matched. A NotEqual against a one-value list becomes
			// f. Otherwise the literal may take the matched symbol's text.
			if ((resolution.kind == PatternBinder.ve.XKP)) {
				if (((a.W() == ComparisonOp.NotEqual) 
							&& (d.symbols.Length == 1))) {
					return ComparisonExpression.f;
				}
				if (NeedsRewrite(resolution, literal, d.arity)) {
					return this.ReplaceLiteral(a, (string)(resolution.symbol.N()));
				}
			}
			return a;
		}

		private TableRef RewriteRange(ComparisonExpression a, PatternBinder.Annotation d)
		{
			// Range pruning needs an ordered type code and both bounds. GetAnnotation leaves the
			// bounds null for string columns and for lists with an incomparable pair.
			if (((IsOrderedType(d.arity) 
							&& (d.first != null)) 
							&& (d.last != null)) == false) {
				return a;
			}
			LiteralValue literal = GetLiteral(a);
			if ((literal == null)) {
				return a;
			}
			ComparisonOp op = a.W();
			// The upper bound is used for > and >=, and the lower bound for < and <=. The result
			// is the bound compared with the literal. With values 1,5,9, col > 9 compares 9 with
			// 9, gets Equal, Holds fails, and the result is f. col >= 9 is kept, and col < 5
			// compares 1 with 5, gets Less, and is kept.
			bool useLast = ((op == ComparisonOp.GreaterThan) 
						|| (op == ComparisonOp.GreaterThanOrEqual));
			LiteralValue bound = (useLast ? d.last : d.first);
			ExpressionComparer.ComparisonResult result = this.comparer.CompareValues(bound, literal, -99);
			if ((result == ExpressionComparer.ComparisonResult.Incomparable)) {
				return a;
			}
			if (Holds(op, result)) {
				return a;
			}
			return ComparisonExpression.f;
		}

		private TableRef RewriteInList(ComparisonExpression a, PatternBinder.Annotation d)
		{
			// Only an ArrayExpression right side is handled.
			if ((a.L() is ArrayExpression) == false) {
				return a;
			}
			SchemaNode[] items = ((ArrayExpression)(a.L())).GetItems();
			ValueList<SchemaNode> kept = (new ValueList<SchemaNode>());
			bool negated = (a.W() == ComparisonOp.NotIn);
			// Only NOT IN tracks which listed symbols were hit, by passing this array as Resolve's
			// third argument.
			bool[] covered = (negated ? (new bool[d.symbols.Length]) : null);
			bool hasOther = false;
			bool changed = false;
			for (int index = 0; (index < items.Length); index = (index + 1)) {
				SchemaNode item = items[index];
				// Items that are not RowMatch, have no value, or report E() true are kept and set
				// hasOther.
				if ((item is RowMatch) == false) {
					hasOther = true;
					kept.Add(item);
				}
				else {
					RowMatch literalItem = ((RowMatch)(item));
					if (literalItem.HasValue() 
								== false) {
						hasOther = true;
						kept.Add(item);
					}
					else {
						LiteralValue value = literalItem.GetSqlValue();
						if (value.E()) {
							hasOther = true;
							kept.Add(item);
						}
						else {
							PatternBinder.Resolution resolution = this.Resolve(value, d.symbols, covered);
							// Literals resolving to zJh are dropped. XKP literals may take the
							// symbol's text. XXb literals are kept and set hasOther.
							if (resolution.kind == PatternBinder.ve.zJh) {
								changed = true;
							}
							else {
								if (resolution.kind == PatternBinder.ve.XKP) {
									if (NeedsRewrite(resolution, value, d.arity)) {
										item = WithText(literalItem, (string)(resolution.symbol.N()));
										changed = true;
									}
								}
								else {
									if (resolution.kind == PatternBinder.ve.XXb) {
										hasOther = true;
									}
								}
								kept.Add(item);
							}
						}
					}
				}
			}
			// A NOT IN that hits every listed symbol and has no other kind of item becomes f. With
			// values 'A','B', NOT IN ('A','B') sets both flags, so the result is f. This check
			// runs even when nothing changed.
			if (((covered != null) 
						&& (hasOther == false))) {
				bool allCovered = true;
				for (int index = 0; (index < covered.Length); index = (index + 1)) {
					if ((covered[index] == false)) {
						allCovered = false;
						break;
					}
				}
				if ((allCovered != false)) {
					return ComparisonExpression.f;
				}
			}
			if ((changed == false)) {
				return a;
			}
			// When kept.lK() is 0, IN becomes f and NOT IN becomes the IsNot test.
			if ((kept.lK() == 0)) {
				if ((negated != false)) {
					return this.IsNotNull(a);
				}
				return ComparisonExpression.f;
			}
			// The comparison is rebuilt with its D(), W(), N() and E() parts and the kept items in
			// their original order.
			return (new ComparisonExpression(a.D(), a.W(), a.N(), (new ArrayExpression((SchemaNode[])(kept.D(typeof(SchemaNode))))), a.E()));
		}

		private PatternBinder.Annotation GetAnnotation(NamedExpression a)
		{
			// The table comes from ResolveTable. The cache key combines the table's j(), L() and
			// M() with the column name.
			MappingSpec table = this.ResolveTable(a);
			if ((table == null)) {
				return null;
			}
			string key = BuildKey(table, a.GetName());
			if (this.annotations.ContainsKey(key)) {
				return this.annotations.t(key);
			}
			// j is called with null for this key before the column is inspected. Every return from
			// here until the final j call therefore follows that null entry.
			this.annotations.j(key, null);
			ColumnDescriptor column = this.FindColumn(table, a);
			if ((column == null)) {
				return null;
			}
			// The value returned by GetColumnSize is what the type-code tests check and what
			// Annotation keeps as arity.
			int typeCode = column.GetColumnSize();
			bool isString = IsStringType(typeCode);
			if ((isString == false) 
						&& (IsOrderedType(typeCode) == false)) {
				return null;
			}
			// StringUtil.na chooses between "info:value" and "values". The chosen text must pass
			// StringUtil.uu and split on commas into at least one entry.
			string valueList = StringUtil.na(column.GetStringProperty("info:value"), column.GetStringProperty("values"));
			if ((StringUtil.uu(valueList) == false)) {
				return null;
			}
			string[] values = StringUtil.W(valueList, true, ",", true);
			if (((values == null) 
						|| (values.Length == 0))) {
				return null;
			}
			LiteralValue[] symbols = (new LiteralValue[values.Length]);
			for (int index = 0; (index < values.Length); index = (index + 1)) {
				// String columns get CQ literals; other columns get literals of the column's own
				// code.
				if ((isString != false)) {
					symbols[index] = (new LiteralValue(LiteralKind.CQ, values[index]));
				}
				else {
					symbols[index] = (new LiteralValue(typeCode, (object)(values[index]), LiteralValue.e));
				}
			}
			LiteralValue first = null;
			LiteralValue last = null;
			// Bounds are scanned only for non-string types. Each symbol is compared with the
			// current first and last: first moves on Less and last moves on Greater. Any
			// Incomparable clears both bounds. For 5,1,9, first goes from 5 to 1 and last from 5
			// to 9.
			if ((isString == false)) {
				first = symbols[0];
				last = first;
				for (int index = 1; (index < symbols.Length); index = (index + 1)) {
					LiteralValue symbol = symbols[index];
					ExpressionComparer.ComparisonResult toFirst = this.comparer.CompareValues(symbol, first, -99);
					if ((toFirst == ExpressionComparer.ComparisonResult.Incomparable)) {
						first = (last = null);
						break;
					}
					ExpressionComparer.ComparisonResult toLast = this.comparer.CompareValues(symbol, last, -99);
					if ((toLast == ExpressionComparer.ComparisonResult.Incomparable)) {
						first = (last = null);
						break;
					}
					if ((toFirst == ExpressionComparer.ComparisonResult.Less)) {
						first = symbol;
					}
					if ((toLast == ExpressionComparer.ComparisonResult.Greater)) {
						last = symbol;
					}
				}
			}
			PatternBinder.Annotation annotation = new PatternBinder.Annotation(typeCode, symbols, first, last);
			this.annotations.j(key, annotation);
			return annotation;
		}
		
		private MappingSpec ResolveTable(NamedExpression a) {
			// The expression's own owner is preferred. Otherwise the current node's identifier
			// must be eligible, the collected query list must have j() of 1, and its N(0) must be
			// eligible.
			MappingSpec owner = a.GetOwner();
			if ((owner != null)) {
				return owner;
			}
			MappingSpec identifier = currentNode.GetIdentifier();
			if ((((identifier != null) 
							&& IsEligible(identifier)) == false)) {
				return null;
			}
			ColumnCollection<MappingSpec> candidates = GetQueries();
			MappingSpec single = ((candidates.j() == 1) ? candidates.N(0) : null);
			return (IsEligible(single) ? single : null);
		}

		private ColumnCollection<MappingSpec> GetQueries()
		{
			if ((queries == null)) {
				this.queries = SqlHelpers.CollectQueries(this.currentNode);
			}
			return this.queries;
		}
		
		private bool IsEligible(MappingSpec a) {
			// Null and any spec with wc, ww, wj or wa true are rejected, as is one whose M() fails
			// StringUtil.uu.
			if (((((((a != null) 
							&& (a.wc() == false)) 
							&& (a.ww() == false)) 
							&& (a.wj() == false)) 
							&& (a.wa() == false))) == false) {
				return false;
			}
			if ((StringUtil.uu(a.M()) == false)) {
				return false;
			}
			// If j() and L() do not both pass uu, the spec is eligible outright. Otherwise it is
			// eligible only when ExpressionRewriter.C on M() and the current context is false.
			if (((StringUtil.uu(a.j()) 
						&& StringUtil.uu(a.L())) == false)) {
				return true;
			}
			return (ExpressionRewriter.C(a.M(), rewriteContext) == false);
		}
		/// <summary>
		/// This will attempt to pull a metadata model information about a
		/// column of a table.
		/// </summary>
		private ColumnDescriptor FindColumn(MappingSpec a, NamedExpression c) {
			// Returns null without a query context or when Kl returns null. Otherwise it returns
			// the first non-null descriptor whose GetNativeTypeName passes StringUtil.nk against
			// the expression's name.
			ColumnDescriptor match = null;
			if ((this.context == null)) {
				return null;
			}
			ColumnDescriptor[] columns = this.context.Kl(a.j(), a.L(), a.M());
			if ((columns == null)) {
				return null;
			}
			for (int index = 0; (index < columns.Length); index = (index + 1)) {
				ColumnDescriptor column = columns[index];
				if (((column != null) 
							&& StringUtil.nk(c.GetName(), column.GetNativeTypeName()))) {
					match = column;
					break;
				}
			}
			return match;
		}

		/// <summary>
		/// Every symbol is compared, with no early stop, so with a non-null flag array every equal
		/// symbol is marked. One match gives XKP with that symbol, and several give XKP with a null
		/// symbol. No match but some Incomparable gives XXb; no match otherwise gives zJh.
		/// </summary>
		private PatternBinder.Resolution Resolve(LiteralValue a, LiteralValue[] b, bool[] c)
		{
			bool incomparable = false;
			LiteralValue match = null;
			int matches = 0;
			for (int index = 0; (index < b.Length); index = (index + 1)) {
				LiteralValue symbol = b[index];
				ExpressionComparer.ComparisonResult result = this.comparer.CompareValues(symbol, a, -99);
				if ((result == ExpressionComparer.ComparisonResult.Equal)) {
					if ((c != null)) {
						c[index] = true;
					}
					match = symbol;
					matches = (matches + 1);
				}
				else {
					if ((result == ExpressionComparer.ComparisonResult.Incomparable)) {
						incomparable = true;
					}
				}
			}
			if ((matches == 1)) {
				return (new PatternBinder.Resolution(PatternBinder.ve.XKP, match));
			}
			if ((matches > 1)) {
				return (new PatternBinder.Resolution(PatternBinder.ve.XKP, null));
			}
			if ((incomparable != false)) {
				return (new PatternBinder.Resolution(PatternBinder.ve.XXb, null));
			}
			return (new PatternBinder.Resolution(PatternBinder.ve.zJh, null));
		}
		
		/// <summary>
		/// Only a RowMatch right side with HasValue true and E() false yields a literal.
		/// </summary>
		private LiteralValue GetLiteral(ComparisonExpression a) {
			SchemaNode right = a.L();
			if ((right is RowMatch) == false) {
				return null;
			}
			RowMatch literal = ((RowMatch)(right));
			if (literal.HasValue() == false) {
				return null;
			}
			LiteralValue value = literal.GetSqlValue();
			return (value.E() ? null : value);
		}
		
		/// <summary>
		/// A rewrite requires case sensitivity, a string type code, a CQ literal, and a single
		/// resolved symbol, since several matches leave the symbol null. It also requires
		/// StringUtil.nh to be false for the literal's W(null) against the symbol's text.
		/// </summary>
		private bool NeedsRewrite(PatternBinder.Resolution a, LiteralValue b, int c) {
			return (((((ignoreCase == false) 
							&& IsStringType(c)) 
							&& (b.r() == LiteralKind.CQ)) 
							&& (a.symbol != null)) 
							&& (StringUtil.nh(b.W(null), (string)(a.symbol.N())) == false));
		}
		
		private ComparisonExpression ReplaceLiteral(ComparisonExpression a, string b) {
			RowMatch literal = ((RowMatch)(a.L()));
			return (new ComparisonExpression(a.D(), a.W(), a.N(), WithText(literal, b), a.E()));
		}
		
		/// <summary>
		/// Keeps the original value's r() and L() and the RowMatch's r(), swapping only the text.
		/// </summary>
		private RowMatch WithText(RowMatch a, string b){
			LiteralValue value = a.GetSqlValue();
			return (new RowMatch(null, false, (new LiteralValue(value.r(), b, value.L())), a.r()));
		}
		
		private ComparisonExpression IsNotNull(ComparisonExpression a) {
			return (new ComparisonExpression(a.D(), ComparisonOp.IsNot, RowMatch.W()));
		}
		
		/// <summary>
		/// The result here is the bound compared with the literal. Any operator outside the four
		/// range forms gives false.
		/// </summary>
		private bool Holds(ComparisonOp a, ExpressionComparer.ComparisonResult b) {
			switch (a) {
				case ComparisonOp.GreaterThan:
					return (b == ExpressionComparer.ComparisonResult.Greater);
				case ComparisonOp.GreaterThanOrEqual:
					return ((b == ExpressionComparer.ComparisonResult.Greater) 
								|| (b == ExpressionComparer.ComparisonResult.Equal));
				case ComparisonOp.LessThan:
					return (b == ExpressionComparer.ComparisonResult.Less);
				case ComparisonOp.LessThanOrEqual:
					return ((b == ExpressionComparer.ComparisonResult.Less) 
								|| (b == ExpressionComparer.ComparisonResult.Equal));
			}
			return false;
		}
		
		private static bool IsStringType(int a) {
			return (((a == 23) 
						|| (a == 16)) 
						|| (a == 16));
		}
		
		private static bool IsTemporalType(int a) {
			switch (a) {
				case 5:
				case 17:
					return true;
			}
			return (a == 6);
		}
		
		/// <summary>
		/// Every code IsTemporalType accepts counts as ordered, so temporal columns also get range
		/// bounds.
		/// </summary>
		private static bool IsOrderedType(int a) {
			return (((((((a == 14) 
							|| (a == 10)) 
							|| (a == 11)) 
							|| (a == 12)) 
							|| (a == 7)) 
							|| (a == 21)) 
							|| IsTemporalType(a));
		}
		
		private static string BuildKey(MappingSpec a, string b){
			// The three table names and the column name are passed to StringUtil.aN with a NUL
			// separator, and the result to StringUtil.GQ.
			string separator = "\x0000";
			return StringUtil.GQ(StringUtil.aN(separator, (new string[] { a.j(), a.L(), a.M(), b }), ""));
		}

		private sealed class Resolution {
			public readonly PatternBinder.ve kind;
			
			public readonly LiteralValue symbol;
			
			public Resolution(PatternBinder.ve a, LiteralValue b)
			{
				this.kind = a;
				this.symbol = b;
			}
		}
		
		/// <summary>
		/// first and last are null for string columns or when two values were incomparable.
		/// </summary>
		private sealed class Annotation {
			public readonly int arity;
			public readonly LiteralValue[] symbols;
			public readonly LiteralValue first;
			public readonly LiteralValue last;
			
			public Annotation(int i, LiteralValue[] t, LiteralValue l, LiteralValue h)
			{
				this.arity = i;
				this.symbols = t;
				this.first = l;
				this.last = h;
			}
		}

		/// <summary>
		/// This comparer handles every symbol and literal comparison in the binder. Two CQ literals
		/// use type code 16, and a CQ paired with a temporal value uses that value's Y() code.
		/// CompareNodes always returns false.
		/// </summary>
		private sealed class BindingComparer : ExpressionComparer
		{
			
			public BindingComparer(bool ignoreCase) : base() {
				this.CompareStrings = true;
				this.CompareTypedValues = true;
				this.CompareSubtrees = true;
				this.IgnoreCase = ignoreCase;
			}
			
			public override int CommonTypeCode(LiteralValue a, LiteralValue e) {
				if (((a.r() == LiteralKind.CQ) 
								&& (e.r() == LiteralKind.CQ))) {
					return 16;
				}
				if (((a.r() == LiteralKind.CQ) 
							&& PatternBinder.IsTemporalType(e.Y()))) {
					return e.Y();
				}
				if (((e.r() == LiteralKind.CQ) 
							&& PatternBinder.IsTemporalType(a.Y()))) {
					return a.Y();
				}
				return base.CommonTypeCode(a, e);
			}
			
			public override bool CompareNodes(ComparisonExpression a, ComparisonExpression h, int y, LogicalOperator l) {
				return false;
			}
		}
	}
}
