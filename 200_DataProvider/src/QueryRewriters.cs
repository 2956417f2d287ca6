/*
 * Inspects and rewrites parsed SQL query trees. QueryShapeChecks answers recursive yes/no
 * questions about select lists and join chains. Each rewriter pairs a CanRewriteNullIf test with a
 * RewriteNullIf that turns NULLIF, IIF, COALESCE, IF, STDDEV or @@-named constants into new
 * FunctionCall nodes, mostly CASE. NormalizingRewriter turns subquery predicates in a select's
 * condition into joins on its first source, asking an ILookupProvider such as
 * CachedMetadataProvider, which memoizes lookups until ClearCache, and re-sources unqualified
 * columns through AliasSubstitutor and ExpressionBuilder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
namespace DataProvider {
#pragma warning disable 1591, 1574, 1573, 0219, 0618, 0162, 0168, 0169, 0649
/// <summary>
/// Static tests with no side effects; the join helpers walk QualifiedName chains through
/// GetParent() and through GetCondition().g(), recursing until neither link is present.
/// </summary>
internal sealed class QueryShapeChecks
{
	/// <summary>
	/// Stops at the first item HasFunctionCall accepts; an empty list gives false.
	/// </summary>
	public static bool ListHasFunctionCall(ItemList2<SqlNode> items)
	{
		foreach (SqlNode item in items)
		{
			if (HasFunctionCall(item))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Only a FunctionCall can pass: it passes when SqlTypeMapper.IsAggregateName accepts its name
	/// or, recursively, when any argument does. A call reached only through a non-call expression
	/// is not found, because every non-FunctionCall returns false at once.
	/// </summary>
	public static bool HasFunctionCall(Expression expression)
	{
		if (!((object)expression is FunctionCall))
		{
			return false;
		}
		FunctionCall call = (FunctionCall)(object)expression;
		ItemList2<Expression> arguments = call.GP();
		if (SqlTypeMapper.IsAggregateName(call.q()))
		{
			return true;
		}
		foreach (Expression argument in arguments)
		{
			if (HasFunctionCall(argument))
			{
				return true;
			}
		}
		return false;
	}
	public static bool ListHasAggregate(ItemList2<SqlNode> items)
	{
		foreach (SqlNode item in items)
		{
			if (HasAggregate(item))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Tests the outer call with IsWindowFunctionName but its arguments with HasFunctionCall, so a
	/// call passes if it is window-named itself or if any argument nests an aggregate-named call;
	/// non-call expressions give false.
	/// </summary>
	public static bool HasAggregate(Expression expression)
	{
		if (!((object)expression is FunctionCall))
		{
			return false;
		}
		FunctionCall call = (FunctionCall)(object)expression;
		ItemList2<Expression> arguments = call.GP();
		if (SqlTypeMapper.IsWindowFunctionName(call.q()))
		{
			return true;
		}
		foreach (Expression argument in arguments)
		{
			if (HasFunctionCall(argument))
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Only a DerivedTable can pass; any other select returns false without looking at r().
	/// </summary>
	protected internal static bool HasMultipleTables(SelectStatement statement)
	{
		if (!((object)statement is DerivedTable))
		{
			return false;
		}
		DerivedTable table = (DerivedTable)(object)statement;
		return table.r().GetCount() > 1;
	}
	/// <summary>
	/// Needs an empty tD(), then scans Ga(). SUM, COUNT and COUNT_BIG, compared after
	/// StringUtil.vM, end the test with false at once. Another aggregate-named call qualifies if
	/// its first argument is a ValueExpression. A ConstantWrapper qualifies under the GX()/F() test
	/// below. A non-aggregate call does nothing, and anything else disqualifies. True only if
	/// something qualified and nothing disqualified: an empty list gives false, and so does a
	/// literal-argument aggregate next to a plain column.
	/// </summary>
	protected internal static bool IsCountOnlyQuery(SelectStatement statement)
	{
		if (statement.tD().GetCount() > 0)
		{
			return false;
		}
		bool qualifies = false;
		bool disqualified = false;
		foreach (SqlNode item in statement.Ga())
		{
			if ((object)item is FunctionCall)
			{
				FunctionCall call = (FunctionCall)(object)item;
				string name = call.q();
				if (StringUtil.tA("SUM", StringUtil.vM(name)) || StringUtil.tA("COUNT", StringUtil.vM(name)) || StringUtil.tA("COUNT_BIG", StringUtil.vM(name)))
				{
					return false;
				}
				if (SqlTypeMapper.IsAggregateName(name))
				{
					ItemList2<Expression> arguments = call.GP();
					if ((object)arguments.GetAt(0) is ValueExpression)
					{
						qualifies = true;
					}
					else
					{
						disqualified = true;
					}
				}
			}
			else if ((object)item is ConstantWrapper)
			{
				// The constant counts when GX() is null or when F() of the statement, read as a
				// ColumnSchemaRow, equals NO_TABLE_QUERY_TABLE.
				if (!(statement.GX() != null && !StringUtil.tA("NO_TABLE_QUERY_TABLE", ((ColumnSchemaRow)statement).F())))
				{
					qualifies = true;
				}
			}
			else
			{
				disqualified = true;
			}
		}
		return disqualified ? false : qualifies;
	}
	/// <summary>
	/// True when the source, or any source reached through its GetCondition().g() links, has a
	/// parent; a chain with neither links nor parents gives false.
	/// </summary>
	protected internal static bool HasNestedJoin(QualifiedName source)
	{
		if (source.HasParent())
		{
			return true;
		}
		if (source.HasCondition())
		{
			Projection join = source.GetCondition();
			return HasNestedJoin(join.g());
		}
		return false;
	}
	/// <summary>
	/// Checks the parent first and fails fast. For a source with a join, the left side is the
	/// source itself or, if it has a parent, the last source on the parent's join chain. The right
	/// side is the topmost parent of the joined source. The join needs no predicate or one
	/// IsSwappedEquality accepts. Its q() must equal the right side's own join q() when that side
	/// has one, and the right side must itself be flattenable.
	/// </summary>
	protected internal static bool IsFlattenable(QualifiedName source)
	{
		bool result;
		if (source.HasParent())
		{
			result = IsFlattenable(source.GetParent());
		}
		else
		{
			result = true;
		}
		if (!result)
		{
			return false;
		}
		if (!source.HasCondition())
		{
			return true;
		}
		Projection join = source.GetCondition();
		QualifiedName left = source;
		if (source.HasParent())
		{
			left = GetLastJoinedSource(source.GetParent());
		}
		QualifiedName right = GetTopParent(join.g());
		bool conditionMatches = IsSwappedEquality(join.j(), left, right) || null == join.j();
		bool kindMatches = right.HasCondition() ? join.q() == right.GetCondition().q() : true;
		if (!conditionMatches || !kindMatches)
		{
			return false;
		}
		return IsFlattenable(right);
	}
	/// <summary>
	/// Needs a ComparePredicate that ExpressionTreeUtil.IsSimpleEquality accepts; both sides are
	/// then cast to ColumnExpression, which throws if either is not one. The pair matches by
	/// display name or by Gk() alias in either order: with sources aliased a and b, both a.x = b.y
	/// and b.y = a.x pass.
	/// </summary>
	protected internal static bool IsSwappedEquality(Predicate predicate, QualifiedName left, QualifiedName right)
	{
		if (!((object)predicate is ComparePredicate) || !ExpressionTreeUtil.IsSimpleEquality(predicate))
		{
			return false;
		}
		ColumnExpression first = (ColumnExpression)(object)((ComparePredicate)(object)predicate).r();
		ColumnExpression second = (ColumnExpression)(object)((ComparePredicate)(object)predicate).C();
		bool namesInOrder = StringUtil.tA(left.GetDisplayName(), first.g()) && StringUtil.tA(right.GetDisplayName(), second.g());
		bool namesSwapped = StringUtil.tA(left.GetDisplayName(), second.g()) && StringUtil.tA(right.GetDisplayName(), first.g());
		bool aliasesInOrder = StringUtil.tA(left.GetAlias(), first.Gk().GetAlias()) && StringUtil.tA(right.GetAlias(), second.Gk().GetAlias());
		bool aliasesSwapped = StringUtil.tA(left.GetAlias(), second.Gk().GetAlias()) && StringUtil.tA(right.GetAlias(), first.Gk().GetAlias());
		return namesInOrder || namesSwapped || aliasesInOrder || aliasesSwapped;
	}
	/// <summary>
	/// A null join ends the chain with true; otherwise every join's predicate must pass
	/// IsSimpleEquality, following g().GetCondition() to the next join.
	/// </summary>
	protected internal static bool IsSimpleJoinChain(Projection join)
	{
		if (join == null)
		{
			return true;
		}
		if (!ExpressionTreeUtil.IsSimpleEquality(join.j()))
		{
			return false;
		}
		return IsSimpleJoinChain(join.g().GetCondition());
	}
	/// <summary>
	/// Follows join links until a source with no condition, the last one joined.
	/// </summary>
	private static QualifiedName GetLastJoinedSource(QualifiedName source)
	{
		if (source.HasCondition())
		{
			Projection join = source.GetCondition();
			return GetLastJoinedSource(join.g());
		}
		return source;
	}
	/// <summary>
	/// Climbs GetParent() links to the source that has no parent.
	/// </summary>
	private static QualifiedName GetTopParent(QualifiedName source)
	{
		if (source.HasParent())
		{
			return GetTopParent(source.GetParent());
		}
		return source;
	}
}
/// <summary>
/// Two nodes pair when their Gk() sources match under SourceMatcher and, crosswise, one's q()
/// equals the other's l(); swapping the arguments gives the same answer.
/// </summary>
internal sealed class JoinConditionMatcher : IEqualityComparer
{
	public bool MatchesJoinPair(SqlNode left, SqlNode right)
	{
		if (!sourceMatcher.MatchesSources(left.Gk(), right.Gk()))
		{
			return false;
		}
		bool leftMatches = StringUtil.tA(left.q(), right.l());
		bool rightMatches = StringUtil.tA(right.q(), left.l());
		return leftMatches || rightMatches;
	}
	/// <summary>
	/// Holds no state, so one instance serves every call.
	/// </summary>
	private SourceMatcher sourceMatcher = new SourceMatcher();
}
internal sealed class SourceMatcher : IKeyComparer
{
	/// <summary>
	/// A missing source on either side counts as a match, leaving the caller's q()/l() test to
	/// decide. Otherwise one side's name must equal the other's alias: a source named orders
	/// matches one aliased orders.
	/// </summary>
	public bool MatchesSources(QualifiedName left, QualifiedName right)
	{
		if (left == null || right == null)
		{
			return true;
		}
		bool leftMatches = StringUtil.tA(left.GetName(), right.GetAlias());
		bool rightMatches = StringUtil.tA(right.GetName(), left.GetAlias());
		return leftMatches || rightMatches;
	}
}
/// <summary>
/// Expands NULLIF(a, b) into a CASE call. Call CanRewriteNullIf first: RewriteNullIf checks only
/// the name and then reads arguments 0 and 1.
/// </summary>
internal sealed class NullIfRewriter : IOrderedCollection
{
	public Expression RewriteNullIf(SqlNode node)
	{
		if (!StringUtil.tA("NULLIF", node.q()))
		{
			return node;
		}
		FunctionCall call = (FunctionCall)(object)node;
		// After the leading null the parts read as condition/result pairs and a final lone value:
		// both null gives NULL, either null gives a, a <> b gives a, else NULL. NULLIF(3, 3) falls
		// through to NULL; NULLIF(3, 4) yields 3.
		ItemList2<Expression> parts = new ItemList2<Expression>();
		parts.Add(null);
		parts.Add(new BinaryPredicate(new ComparePredicate(call.GP().GetAt(0), ComparisonKind.Is, (Expression)new ValueExpression(SqlValue.GetNullValue())), CompareOperator.And, new ComparePredicate(call.GP().GetAt(1), ComparisonKind.Is, (Expression)new ValueExpression(SqlValue.GetNullValue()))));
		parts.Add(new ValueExpression(SqlValue.GetNullValue()));
		parts.Add(new BinaryPredicate(new ComparePredicate(call.GP().GetAt(0), ComparisonKind.Is, (Expression)new ValueExpression(SqlValue.GetNullValue())), CompareOperator.Or, new ComparePredicate(call.GP().GetAt(1), ComparisonKind.Is, (Expression)new ValueExpression(SqlValue.GetNullValue()))));
		parts.Add(call.GP().GetAt(0));
		parts.Add(new ComparePredicate(call.GP().GetAt(0), ComparisonKind.NotEqual, call.GP().GetAt(1)));
		parts.Add(call.GP().GetAt(0));
		parts.Add(new ValueExpression(SqlValue.GetNullValue()));
		// When node.m() holds, the CASE call also receives call.l(); otherwise it is built from
		// the parts alone.
		if (node.m())
		{
			return new FunctionCall("CASE", call.l(), parts);
		}
		return new FunctionCall("CASE", parts);
	}
	/// <summary>
	/// Accepts only a FunctionCall named NULLIF with exactly two arguments.
	/// </summary>
	public bool CanRewriteNullIf(SqlNode node)
	{
		if (!((object)node is FunctionCall))
		{
			return false;
		}
		FunctionCall call = (FunctionCall)(object)node;
		return StringUtil.tA("NULLIF", call.q()) && 2 == call.GP().GetCount();
	}
}
/// <summary>
/// Turns IIF(c, t, e) into CASE parts [null, c, t, e], one condition/result pair and a fallback.
/// CanRewriteNullIf demands exactly three arguments, which RewriteNullIf reads by index unchecked.
/// </summary>
internal sealed class IifRewriter : IOrderedCollection
{
	public Expression RewriteNullIf(SqlNode node)
	{
		if (!StringUtil.tA("IIF", node.q()))
		{
			return node;
		}
		FunctionCall call = (FunctionCall)(object)node;
		ItemList2<Expression> parts = new ItemList2<Expression>();
		parts.Add(null);
		parts.Add(call.GP().GetAt(0));
		parts.Add(call.GP().GetAt(1));
		parts.Add(call.GP().GetAt(2));
		if (node.m())
		{
			return new FunctionCall("CASE", call.l(), parts);
		}
		return new FunctionCall("CASE", parts);
	}
	public bool CanRewriteNullIf(SqlNode node)
	{
		if (!((object)node is FunctionCall))
		{
			return false;
		}
		FunctionCall call = (FunctionCall)(object)node;
		return StringUtil.tA("IIF", call.q()) && 3 == call.GP().GetCount();
	}
}
/// <summary>
/// COALESCE(a, b, c) becomes CASE parts [null, a IS NOT NULL, a, b IS NOT NULL, b, c]: every
/// argument but the last gets a not-null test, and the last is the fallback.
/// </summary>
internal sealed class CoalesceRewriter : IOrderedCollection
{
	public Expression RewriteNullIf(SqlNode node)
	{
		if (!StringUtil.tA("COALESCE", node.q()))
		{
			return node;
		}
		ItemList2<Expression> parts = new ItemList2<Expression>();
		parts.Add(null);
		FunctionCall call = (FunctionCall)(object)node;
		for (int index = 0; index < call.GP().GetCount() - 1; index++)
		{
			Expression argument = call.GP().GetAt(index);
			ComparePredicate notNull = new ComparePredicate(argument, ComparisonKind.IsNot, (Expression)new ValueExpression(SqlValue.GetNullValue()));
			parts.Add(notNull);
			parts.Add(argument);
		}
		parts.Add(call.GP().GetAt(call.GP().GetCount() - 1));
		if (call.m())
		{
			return new FunctionCall("CASE", call.l(), parts);
		}
		return new FunctionCall("CASE", parts);
	}
	/// <summary>
	/// Requires more than one argument, so the CASE always holds at least one test pair.
	/// </summary>
	public bool CanRewriteNullIf(SqlNode node)
	{
		if (!((object)node is FunctionCall))
		{
			return false;
		}
		FunctionCall call = (FunctionCall)(object)node;
		return StringUtil.tA("COALESCE", call.q()) && call.GP().GetCount() > 1;
	}
}
internal sealed class SystemVariableRewriter : IOrderedCollection
{
	public Expression RewriteNullIf(SqlNode node)
	{
		// Casts node.Gi() unchecked, so CanRewriteNullIf must have passed.
		ValueExpression value = (ValueExpression)(object)node.Gi();
		ItemList2<Expression> arguments = new ItemList2<Expression>();
		arguments.Add(new ValueExpression(LiteralKind.String, value.GetName()));
		if (node.m())
		{
			return new FunctionCall("SYSTEM_VARIABLE", node.l(), arguments);
		}
		return new FunctionCall("SYSTEM_VARIABLE", arguments);
	}
	/// <summary>
	/// Passes only a ConstantWrapper whose Gi() satisfies NameRules.q and whose name, read through
	/// a ValueExpression cast, starts with @@; a null name fails.
	/// </summary>
	public bool CanRewriteNullIf(SqlNode node)
	{
		if (!((object)node is ConstantWrapper))
		{
			return false;
		}
		ConstantWrapper constant = (ConstantWrapper)(object)node;
		if (!NameRules.q(constant.Gi()))
		{
			return false;
		}
		ValueExpression value = (ValueExpression)(object)constant.Gi();
		string name = value.GetName();
		return name != null && name.StartsWith("@@");
	}
}
/// <summary>
/// Copies IF's arguments after a leading null into a CASE call, e.g. IF(c, t, e) to [null, c, t,
/// e]. It always passes call.l(), and CanRewriteNullIf checks no argument count.
/// </summary>
internal sealed class IfRewriter : IOrderedCollection
{
	public Expression RewriteNullIf(SqlNode node)
	{
		FunctionCall call = (FunctionCall)(object)node;
		ItemList2<Expression> parts = new ItemList2<Expression>();
		parts.Add(null);
		foreach (Expression argument in call.GP())
		{
			parts.Add(argument);
		}
		return new FunctionCall("CASE", call.l(), parts);
	}
	public bool CanRewriteNullIf(SqlNode node)
	{
		return (object)node is FunctionCall && StringUtil.tA("IF", node.q());
	}
}
/// <summary>
/// Replaces a STDDEV call with STDEV whose argument list is a null followed by the original
/// arguments, keeping call.l().
/// </summary>
internal sealed class StddevRewriter : IOrderedCollection
{
	public Expression RewriteNullIf(SqlNode node)
	{
		FunctionCall call = (FunctionCall)(object)node;
		ItemList2<Expression> arguments = new ItemList2<Expression>();
		arguments.Add(null);
		foreach (Expression argument in call.GP())
		{
			arguments.Add(argument);
		}
		return new FunctionCall("STDEV", call.l(), arguments);
	}
	public bool CanRewriteNullIf(SqlNode node)
	{
		return (object)node is FunctionCall && StringUtil.tA("STDDEV", node.q());
	}
}
/// <summary>
/// Set fields through the With methods, then Build copies the expression with the new alias or
/// source. Fields persist between Build calls, so a reused builder keeps earlier settings.
/// </summary>
internal sealed class ExpressionBuilder
{
	/// <summary>
	/// Sets the alias and forces the flag to true; WithAliasAndFlag lets the caller choose the
	/// flag.
	/// </summary>
	public ExpressionBuilder WithAlias(string alias)
	{
		this.alias = alias;
		aliasFlag = true;
		return this;
	}
	public ExpressionBuilder WithAliasAndFlag(string alias, bool flag)
	{
		this.alias = alias;
		aliasFlag = flag;
		return this;
	}
	public ExpressionBuilder WithExpression(Expression expression)
	{
		this.expression = expression;
		return this;
	}
	public ExpressionBuilder WithSource(QualifiedName source)
	{
		this.source = source;
		return this;
	}
	/// <summary>
	/// Dispatches on runtime type. For NamedColumn and FunctionCall, a set alias yields a copy
	/// carrying it and aliasFlag. With no alias, the same instance returns when m() is false, else
	/// a copy built without an alias argument. Source matters only for WildcardSource and
	/// ColumnExpression, where a null source keeps Gk(); unlisted types come back unchanged.
	/// </summary>
	public Expression Build()
	{
		if ((object)expression is NamedColumn)
		{
			NamedColumn column = (NamedColumn)(object)expression;
			if (alias != null)
			{
				return new NamedColumn(column.q(), alias, column.GP(), aliasFlag, column.Gc(), column.U());
			}
			if (!column.m())
			{
				return expression;
			}
			return new NamedColumn(column.q(), column.GP(), column.Gc(), column.U());
		}
		if ((object)expression is FunctionCall)
		{
			FunctionCall call = (FunctionCall)(object)expression;
			if (alias != null)
			{
				return new FunctionCall(call.q(), alias, call.GP(), aliasFlag, call.Gc());
			}
			if (!call.m())
			{
				return expression;
			}
			return new FunctionCall(call.q(), call.GP(), call.Gc());
		}
		if ((object)expression is ExpressionWrapper)
		{
			ExpressionWrapper wrapper = (ExpressionWrapper)(object)expression;
			if (alias != null)
			{
				return new ExpressionWrapper(alias, (BinaryExpression)(object)wrapper.GetExpression(), aliasFlag);
			}
			if (!wrapper.m())
			{
				return expression;
			}
			// With no new alias the wrapper is rebuilt from its own q(), flag forced to false.
			return new ExpressionWrapper(wrapper.q(), (BinaryExpression)(object)wrapper.GetExpression(), false);
		}
		if ((object)expression is WildcardSource)
		{
			return new WildcardSource(source != null ? source : ((WildcardSource)(object)expression).Gk());
		}
		if ((object)expression is ColumnExpression)
		{
			ColumnExpression column = (ColumnExpression)(object)expression;
			if (alias != null)
			{
				// A ColumnExpression is always copied, even with no alias and no source set.
				return new ColumnExpression(source != null ? source : column.Gk(), column.q(), alias, (Expression)null, aliasFlag);
			}
			return new ColumnExpression(source != null ? source : column.Gk(), column.q());
		}
		if ((object)expression is ConstantWrapper)
		{
			// Always copied with the builder's alias, null if none was set.
			return new ConstantWrapper(alias, (ValueExpression)(object)((ConstantWrapper)(object)expression).Gi());
		}
		return expression;
	}
	private string alias = null;
	private bool aliasFlag = false;
	private Expression expression = null;
	private QualifiedName source = null;
}
/// <summary>
/// Memoizes IDatabase lookups per SchemaCache2.BuildKey(catalog, schema, table), plus the server
/// and database names, until ClearCache.
/// </summary>
internal sealed class CachedMetadataProvider : ILookupProvider
{
	/// <summary>
	/// Caches whatever GetIndexes returns, so repeat calls for a key reach the database once.
	/// </summary>
	public ConnectionSettings5[] GetPrimaryRows(string catalog, string schema, string table)
	{
		string key = SchemaCache2.BuildKey(catalog, schema, table);
		if (!columnCache.ContainsKey((object)key))
		{
			columnCache.I(key, new ColumnInfoCollection(database.GetIndexes(catalog, schema, table)));
		}
		return columnCache.j(key).ToArray();
	}
	/// <summary>
	/// Uses ConnectionContext.Query when the database is one, else GetProcedures. A null result
	/// becomes a new empty array and an empty result is returned as is; neither is cached, so such
	/// keys hit the database on every call.
	/// </summary>
	public ColumnKey[] GetSecondaryRows(string catalog, string schema, string table)
	{
		string key = SchemaCache2.BuildKey(catalog, schema, table);
		if (!keyCache.ContainsKey((object)key))
		{
			ColumnKey[] keys;
			if ((object)database is ConnectionContext)
			{
				keys = ((ConnectionContext)(object)database).Query(catalog, schema, table).ToArray();
			}
			else
			{
				keys = database.GetProcedures(catalog, schema, table);
			}
			if (keys == null)
			{
				return new ColumnKey[0];
			}
			if (keys.Length == 0)
			{
				return keys;
			}
			// GetTertiaryRows keeps its own cache, so the two lookups never read each other's
			// entries.
			keyCache.I(key, new TableCatalog(keys));
		}
		return keyCache.j(key).ToArray();
	}
	/// <summary>
	/// Same pattern as GetSecondaryRows, using QueryOnce or GetProcedureColumns.
	/// </summary>
	public ColumnKey[] GetTertiaryRows(string catalog, string schema, string table)
	{
		string key = SchemaCache2.BuildKey(catalog, schema, table);
		if (!tertiaryCache.ContainsKey((object)key))
		{
			ColumnKey[] keys;
			if ((object)database is ConnectionContext)
			{
				keys = ((ConnectionContext)(object)database).QueryOnce(catalog, schema, table).ToArray();
			}
			else
			{
				keys = database.GetProcedureColumns(catalog, schema, table);
			}
			if (keys == null)
			{
				return new ColumnKey[0];
			}
			if (keys.Length == 0)
			{
				return keys;
			}
			tertiaryCache.I(key, new TableCatalog(keys));
		}
		return tertiaryCache.j(key).ToArray();
	}
	/// <summary>
	/// Always returns an empty array without touching the database.
	/// </summary>
	public ColumnInfo2[] GetQuaternaryRows(string catalog, string schema, string table)
	{
		return new ColumnInfo2[0];
	}
	/// <summary>
	/// Fetched on first use; a null from the database is not remembered, so the next call asks
	/// again.
	/// </summary>
	public string GetPrimaryKey()
	{
		if (serverName == null)
		{
			serverName = database.GetServerName();
		}
		return serverName;
	}
	/// <summary>
	/// Same lazy pattern for the database name.
	/// </summary>
	public string GetAlternateKey()
	{
		if (databaseName == null)
		{
			databaseName = database.GetDatabaseName();
		}
		return databaseName;
	}
	/// <summary>
	/// Empties all three caches and forgets both names, so later calls go back to the database.
	/// </summary>
	public void ClearCache()
	{
		keyCache.Clear();
		tertiaryCache.Clear();
		columnCache.Clear();
		serverName = null;
		databaseName = null;
	}
	private ConnectionProperties<string, ColumnInfoCollection> columnCache = new ConnectionProperties<string, ColumnInfoCollection>();
	private ConnectionProperties<string, TableCatalog> keyCache = new ConnectionProperties<string, TableCatalog>();
	private ConnectionProperties<string, TableCatalog> tertiaryCache = new ConnectionProperties<string, TableCatalog>();
	public CachedMetadataProvider(IDatabase database)
	{
		this.database = database;
	}
	private readonly IDatabase database;
	private string serverName;
	private string databaseName;
}
/// <summary>
/// The join kind starts as Semi for InSubquery and ExistsSubquery stages and Inner otherwise;
/// AdjustJoinKind may later turn Semi into Inner for a single rewrite.
/// </summary>
internal sealed class NormalizingRewriter : RewriteStage
{
	private readonly ColumnKind joinKind;
	private readonly StageKind stageKind;
	/// <summary>
	/// Shared and mutable: each use sets its replacement through WithReplacement just before the
	/// rewrite that needs it.
	/// </summary>
	private readonly AliasSubstitutor aliasSubstitutor = new AliasSubstitutor();
	public NormalizingRewriter(StageKind kind, RewriteStage next, RecordList2<Exception> errors) : base(next, errors)
	{
		if (kind == StageKind.InSubquery || kind == StageKind.ExistsSubquery)
		{
			joinKind = ColumnKind.Semi;
		}
		else
		{
			joinKind = ColumnKind.Inner;
		}
		stageKind = kind;
	}
	/// <summary>
	/// Ignores anything but a SelectStatement and recurses into both sides of a CompoundSource.
	/// node.Accept runs a SubtreeWalker built on this stage before this select is rewritten as a
	/// DerivedTable; with no GX() source nothing is joined.
	/// </summary>
	public override void Normalize(ColumnSchemaRow node, ILookupProvider lookup)
	{
		if (!((object)node is SelectStatement))
		{
			return;
		}
		if ((object)node is CompoundSource)
		{
			Normalize(((CompoundSource)(object)node).GetLeft(), lookup);
			Normalize(((CompoundSource)(object)node).GetRight(), lookup);
			return;
		}
		SubtreeWalker walker = new SubtreeWalker(this, base.U, lookup);
		node.Accept(walker);
		DerivedTable table = (DerivedTable)(object)node;
		ItemList2<SqlNode> columns = table.Ga();
		Predicate condition = table.Gy();
		QualifiedName source = table.GX();
		if (source == null)
		{
			return;
		}
		ItemList2<QualifiedName> sources = table.r();
		// One-element arrays serve as by-reference slots that RewritePredicate and its recursive
		// calls update.
		QualifiedName[] sourceRef = new QualifiedName[] { source };
		Predicate[] conditionRef = new Predicate[] { condition };
		Expression[] clauses = new Expression[2];
		RewritePredicate(columns, sourceRef, conditionRef, joinKind, clauses, lookup);
		source = sourceRef[0];
		condition = conditionRef[0];
		// Only if the condition changed: its columns with no Gk() get a source holding just the
		// outer alias.
		if ((object)condition != (object)table.Gy())
		{
			string alias = source.GetAlias();
			condition = (Predicate)(object)ExpressionTreeUtil.RewriteWithMatcher(condition, null, aliasSubstitutor.WithReplacement(QualifiedName.Begin(alias).U()));
		}
		// The rebuilt source, now carrying any joins, replaces the first entry of r() before the
		// list is set back.
		sources.SetAt(0, source);
		table.C(sources);
		table.af(condition);
		// Values taken from the subquery's E() and W() fill in only where the table has none of
		// its own.
		if (null == table.E())
		{
			table.p(clauses[0]);
		}
		if (null == table.W())
		{
			table.B(clauses[1]);
		}
	}
	/// <summary>
	/// Upgrades Semi to Inner only with a lookup, when each table has exactly one key row from
	/// GetKeyColumns and each compared column equals its row's GetPassword(). Outer column id
	/// against inner column id, each its table's single key row, yields Inner; every other case
	/// keeps kind.
	/// </summary>
	private ColumnKind AdjustJoinKind(QualifiedName outerSource, ColumnExpression outerColumn, QualifiedName innerSource, ColumnExpression innerColumn, ILookupProvider lookup, ColumnKind kind)
	{
		if (lookup == null || kind != ColumnKind.Semi)
		{
			return kind;
		}
		RecordList2<ConnectionSettings5> outerKeys = GetKeyColumns(lookup, null, outerSource.GetSchema(), outerSource.GetName());
		if (!(outerKeys != null && outerKeys.Length() == 1))
		{
			return kind;
		}
		RecordList2<ConnectionSettings5> innerKeys = GetKeyColumns(lookup, null, innerSource.GetSchema(), innerSource.GetName());
		if (!(innerKeys != null && innerKeys.Length() == 1))
		{
			return kind;
		}
		if (StringUtil.tA(outerColumn.q(), outerKeys.GetAt(0).GetPassword()) && StringUtil.tA(innerColumn.q(), innerKeys.GetAt(0).GetPassword()))
		{
			return ColumnKind.Inner;
		}
		return kind;
	}
	/// <summary>
	/// For a column-to-column ComparePredicate, a column whose Gk() alias equals the inner alias is
	/// the inner side; one with no Gk() counts as outer. For a BinaryPredicate, Inner from either
	/// side wins whatever the operator; anything else keeps kind.
	/// </summary>
	private ColumnKind AdjustJoinKindForCondition(Expression condition, ILookupProvider lookup, QualifiedName outerSource, QualifiedName innerSource, ColumnKind kind)
	{
		if ((object)condition is ComparePredicate)
		{
			ComparePredicate comparison = (ComparePredicate)(object)condition;
			if (!((object)comparison.r() is ColumnExpression && (object)comparison.C() is ColumnExpression))
			{
				return kind;
			}
			ColumnExpression left = (ColumnExpression)(object)comparison.r();
			ColumnExpression right = (ColumnExpression)(object)comparison.C();
			if (left.Gk() == null || !StringUtil.tA(left.Gk().GetAlias(), innerSource.GetAlias()))
			{
				return AdjustJoinKind(outerSource, left, innerSource, right, lookup, kind);
			}
			return AdjustJoinKind(outerSource, right, innerSource, left, lookup, kind);
		}
		if ((object)condition is BinaryPredicate)
		{
			Expression left = ((BinaryPredicate)(object)condition).GetLeft();
			Expression right = ((BinaryPredicate)(object)condition).GetRight();
			if (AdjustJoinKindForCondition(left, lookup, outerSource, innerSource, kind) == ColumnKind.Inner)
			{
				return ColumnKind.Inner;
			}
			if (AdjustJoinKindForCondition(right, lookup, outerSource, innerSource, kind) == ColumnKind.Inner)
			{
				return ColumnKind.Inner;
			}
			return kind;
		}
		return kind;
	}
	/// <summary>
	/// Keeps only rows with AllowBatch(). An exception from the lookup is swallowed and yields
	/// null, which AdjustJoinKind treats like a table without exactly one key row.
	/// </summary>
	private RecordList2<ConnectionSettings5> GetKeyColumns(ILookupProvider lookup, string catalog, string schema, string table)
	{
		RecordList2<ConnectionSettings5> keys = null;
		try
		{
			ConnectionSettings5[] rows = lookup.GetPrimaryRows(catalog, schema, table);
			keys = new RecordList2<ConnectionSettings5>();
			foreach (ConnectionSettings5 row in rows)
			{
				if (row.AllowBatch())
				{
					keys.Add(row);
				}
			}
		}
		catch (Exception)
		{
		}
		return keys;
	}
	/// <summary>
	/// Rewrites conditionRef[0], adding joins to sourceRef[0], filling clauses from the subquery's
	/// E() and W(), and re-sourcing columns. A null left in conditionRef[0] means the predicate was
	/// fully turned into a join.
	/// </summary>
	private void RewritePredicate(ItemList2<SqlNode> columns, QualifiedName[] sourceRef, Predicate[] conditionRef, ColumnKind kind, Expression[] clauses, ILookupProvider lookup)
	{
		Predicate predicate = conditionRef[0];
		if ((object)predicate is IJoinNode || (object)predicate is ComparePredicate)
		{
			QualifiedName source = sourceRef[0];
			ComparePredicate comparison = (ComparePredicate)(object)predicate;
			// Only a comparison against a subquery is rewritten, and only in InSubquery or
			// Normalize stages; other comparisons stay as they are.
			if ((object)comparison.C() is SourceExpression && (stageKind == StageKind.InSubquery || stageKind == StageKind.Normalize))
			{
				SelectStatement subquery = ((SourceExpression)(object)comparison.C()).GetSource();
				// The subquery must select plain columns with no aggregate-named calls, have an
				// empty tD(), both sources must be plain and the left side a column; otherwise
				// normalization throws.
				bool supported = !QueryShapeChecks.ListHasFunctionCall(subquery.Ga()) && subquery.tD().GetCount() == 0 && subquery.GX().IsPlain() && source.IsPlain() && (object)comparison.r() is ColumnExpression && (object)subquery.Ga().GetAt(0) is ColumnExpression;
				if (!supported)
				{
					string title = "Normalization No Support Exception";
					string message = "Normalization is not supported for the SQL statement '{0}'.";
					throw ErrorFormatter.I(title, message, new object[] { subquery.ToString() });
				}
				string outerAlias = source.GetAlias();
				string innerAlias = subquery.GX().GetAlias();
				// Equal aliases are split so the join stays unambiguous: t and t become t1 and t2.
				if (outerAlias.Equals(innerAlias))
				{
					outerAlias += "1";
					innerAlias += "2";
				}
				QualifiedName joined = QualifiedName.BeginWithParts(subquery.GX().GetCatalog(), subquery.GX().GetSchema(), subquery.GX().GetName()).U(innerAlias).U();
				QualifiedName outerRef = QualifiedName.BeginWithParts(source.GetCatalog(), source.GetSchema(), outerAlias).U();
				QualifiedName innerRef = QualifiedName.BeginWithParts(joined.GetCatalog(), source.GetSchema(), innerAlias).U();
				// Builds outer column = subquery's first selected column, tying each unqualified
				// side to the outer or inner alias; comparison.A() is carried over.
				ComparePredicate joinCondition = new ComparePredicate(ExpressionTreeUtil.RewriteWithMatcher(comparison.r(), comparison, aliasSubstitutor.WithReplacement(outerRef)), ComparisonKind.Equal, comparison.A(), ExpressionTreeUtil.RewriteWithMatcher(subquery.Ga().GetAt(0), null, aliasSubstitutor.WithReplacement(innerRef)));
				kind = AdjustJoinKind(source, (ColumnExpression)(object)comparison.r(), subquery.GX(), (ColumnExpression)(object)subquery.Ga().GetAt(0), lookup, kind);
				Projection join = new Projection(kind, joined, joinCondition);
				// Rebuilds the outer source under the possibly renamed alias with the join
				// attached, keeping its parent, options, ordering, hint and other parts.
				source = QualifiedName.BeginWithParts(source.GetCatalog(), source.GetSchema(), source.GetName()).U(outerAlias).o(join).E(source.GetParent()).H(source.GetSource()).r(source.GetOptions()).F(source.GetOrdering()).l(source.GetHint()).U();
				sourceRef[0] = source;
				// The subquery's own condition takes the consumed predicate's place, its
				// unqualified columns tied to the inner alias.
				conditionRef[0] = (Predicate)(object)ExpressionTreeUtil.RewriteWithMatcher(subquery.Gy(), null, aliasSubstitutor.WithReplacement(innerRef));
				clauses[0] = subquery.E();
				clauses[1] = subquery.W();
				// Unqualified select-list columns are tied to the outer alias; entries the matcher
				// leaves alone are not replaced.
				for (int index = 0; index < columns.GetCount(); index++)
				{
					SqlNode column = columns.GetAt(index);
					SqlNode rewritten = (SqlNode)(object)ExpressionTreeUtil.RewriteWithMatcher(column, null, aliasSubstitutor.WithReplacement(outerRef));
					if ((object)rewritten != (object)column)
					{
						columns.SetAt(index, rewritten);
					}
				}
			}
		}
		else if ((object)predicate is ValuePredicate && (stageKind == StageKind.ExistsSubquery || stageKind == StageKind.Normalize))
		{
			ValuePredicate exists = (ValuePredicate)(object)predicate;
			SelectStatement subquery = exists.GetValue();
			// Reached only in ExistsSubquery or Normalize stages. HasMatchingPair must find the
			// outer and subquery sources, by name and alias, related in the subquery's condition,
			// and the subquery must meet the shape limits above.
			ItemList2<QualifiedName> names = new ItemList2<QualifiedName>();
			QualifiedName source = sourceRef[0];
			names.Add(QualifiedName.Begin(source.GetName()).U(source.GetAlias()).U());
			names.Add(QualifiedName.Begin(subquery.GX().GetName()).U(subquery.GX().GetAlias()).U());
			bool matched = ExpressionTreeUtil.HasMatchingPair(subquery.Gy(), names);
			bool supported = QueryShapeChecks.ListHasFunctionCall(subquery.Ga()) || subquery.tD().GetCount() != 0 || !subquery.GX().IsPlain() ? false : matched;
			if (!supported)
			{
				string title = "Normalization No Support Exception";
				string message = "Normalization is not supported for the SQL statement '{0}'.";
				throw ErrorFormatter.I(title, message, new object[] { subquery.ToString() });
			}
			kind = AdjustJoinKindForCondition(subquery.Gy(), lookup, source, subquery.GX(), kind);
			// AppendOperator joins the subquery source using its condition, so the predicate is
			// consumed and its slot set to null.
			source = ExpressionTreeUtil.AppendOperator(source, subquery.GX(), kind, false, false, subquery.Gy());
			sourceRef[0] = source;
			conditionRef[0] = null;
		}
		else if ((object)predicate is BinaryPredicate)
		{
			// Both halves share the source slot, so joins made for the left are in place when the
			// right is rewritten.
			BinaryPredicate binary = (BinaryPredicate)(object)predicate;
			Expression left = binary.GetLeft();
			Predicate[] leftRef = new Predicate[] { (Predicate)(object)left };
			Expression right = binary.GetRight();
			Predicate[] rightRef = new Predicate[] { (Predicate)(object)right };
			RewritePredicate(columns, sourceRef, leftRef, kind, clauses, lookup);
			RewritePredicate(columns, sourceRef, rightRef, kind, clauses, lookup);
			// Both halves kept with at least one changed gives a new predicate with the same
			// operator; one consumed leaves the other; both consumed gives null; both unchanged
			// keeps the original.
			if (((object)leftRef[0] != (object)left || (object)rightRef[0] != (object)right) && leftRef[0] != null && rightRef[0] != null)
			{
				conditionRef[0] = new BinaryPredicate(leftRef[0], binary.GetOperator(), rightRef[0]);
			}
			else if (leftRef[0] != null && rightRef[0] == null)
			{
				conditionRef[0] = leftRef[0];
			}
			else if (rightRef[0] != null && leftRef[0] == null)
			{
				conditionRef[0] = rightRef[0];
			}
			else if (leftRef[0] == null)
			{
				conditionRef[0] = null;
			}
		}
		else if ((object)predicate is PredicateWrapper2 && kind == ColumnKind.Semi)
		{
			// Reached only under Semi: the inner predicate is rewritten with kind Anti, and if it
			// changes the result replaces the whole wrapper, with null removing it.
			Expression inner = ((PredicateWrapper2)(object)predicate).d();
			if ((object)inner is Predicate)
			{
				Predicate[] innerRef = new Predicate[] { (Predicate)(object)inner };
				RewritePredicate(columns, sourceRef, innerRef, ColumnKind.Anti, clauses, lookup);
				if ((object)innerRef[0] != (object)inner)
				{
					conditionRef[0] = innerRef[0];
				}
			}
		}
	}
}
/// <summary>
/// Matcher for ExpressionTreeUtil.RewriteWithMatcher that gives columns with no Gk() the source set
/// by WithReplacement; columns that already have one are left alone.
/// </summary>
internal sealed class AliasSubstitutor : IOrderer
{
	private QualifiedName replacement;
	/// <summary>
	/// Mutates and returns this instance, so the latest call sets the source for all later
	/// replacements.
	/// </summary>
	public IOrderer WithReplacement(QualifiedName source)
	{
		replacement = source;
		return this;
	}
	public bool ShouldReplace(Expression node, Expression parent)
	{
		return (object)node is ColumnExpression && ((ColumnExpression)(object)node).Gk() == null;
	}
	/// <summary>
	/// Rebuilds through ExpressionBuilder, keeping l() as alias when m() holds; WithAlias also sets
	/// the alias flag to true.
	/// </summary>
	public Expression ReplaceNode(Expression node, Expression parent)
	{
		ColumnExpression column = (ColumnExpression)(object)node;
		if (column.m())
		{
			return new ExpressionBuilder().WithExpression(column).WithSource(replacement).WithAlias(column.l()).Build();
		}
		return new ExpressionBuilder().WithExpression(column).WithSource(replacement).Build();
	}
}
#pragma warning restore 1591, 1574, 1573, 0219, 0618, 0162, 0168, 0169, 0649
}
