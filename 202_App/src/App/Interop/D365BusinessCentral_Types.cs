/*
 * Holds the statement-tree nodes and parsed statements for a small SQL dialect. Three of the nodes
 * carry boolean values: a comparison whose right side wraps a command, an evaluator that yields
 * the opposite of a boolean operand, and a column entry backed by a boolean literal. There are
 * statements for COPY, CREATE SCHEMA, CREATE TABLE, CREATE VIEW, DELETE, DROP SCHEMA and DROP of
 * tables and views, plus a scope that resolves column names through a chain of parents. Each
 * statement with a TokenReader constructor reads its keywords in a fixed order and fills private
 * fields, raising a reader error when a required name is missing. Clone builds an empty shell with
 * a null context and then copies the fields in CopyStateFrom, so any new field must be added there
 * too.
 */
using System;

namespace App.Interop
{
#region Section

    /// <summary>
    /// A comparison node whose right operand is a command; it never reports a value and needs no
    /// normalizing.
    /// </summary>
    internal sealed class WrappedExpression : ComparisonExpr
    {
        private readonly bool enabled;
    	private readonly ExecutableCommand inner;
    	/// <summary>
    	/// The base receives the command wrapped in a QueryExpressionAdapter as its third operand.
    	/// The raw command is also kept in inner so that GetInner and Clone can reach it unwrapped.
    	/// </summary>
    	public WrappedExpression(LogicNode left, ExecutableCommand command, bool isEnabled, NodeKind kind) : base(left, kind, (LogicNode) new QueryExpressionAdapter(command))
    	{
    		inner = command;
    		enabled = isEnabled;
    	}
    	/// <summary>
    	/// Always false, so callers that check HasValue before Evaluate never evaluate this node as
    	/// a constant.
    	/// </summary>
    	public override bool HasValue()
    	{
    	    bool result = false;
    	    return result;
    	}
    	/// <summary>
    	/// Always true; with Normalize empty, the node is never rewritten in place.
    	/// </summary>
    	public override bool IsResolved()
    	{
    	    bool result = true;
    	    return result;
    	}
    	public override void Normalize()
    	{
    	}
    	/// <summary>
    	/// The visitor is given this node as a BoolNode through hA, not its operands; any walk into
    	/// the command is left to the visitor.
    	/// </summary>
    	public override void Accept(IStatementVisitor visitor)
    	{
    		visitor.hA((BoolNode) this);
    	}
    	public ExecutableCommand GetInner()
    	{
    	    ExecutableCommand result = inner;
    	    return result;
    	}
    	public bool GetEnabled()
    	{
    	    bool result = enabled;
    	    return result;
    	}
    	/// <summary>
    	/// Rebuilt from base.B(), the same command reference, the enabled flag and a(). The command
    	/// is not copied, so the original and the clone share it.
    	/// </summary>
    	public override object Clone()
    	{
    		object result = new WrappedExpression(base.B(), GetInner(), GetEnabled(), a());
    		return result;
    	}
    	
    }

    /// <summary>
    /// Wraps one operand and evaluates to the opposite of its boolean value.
    /// </summary>
    internal sealed class BooleanEvaluator : BoolNode
    {
        private readonly LogicNode inner;
    	public BooleanEvaluator(LogicNode operand)
    	{
    		inner = operand;
    	}
    	public override bool IsResolved()
    	{
    	    bool result = true;
    	    return result;
    	}
    	/// <summary>
    	/// Only BoolNode operands can be normalized; any other LogicNode operand is left untouched.
    	/// </summary>
    	public override void Normalize()
    	{
    		if (inner is BoolNode)
    		{
    			BoolNode node = (BoolNode) inner;
    			node.Normalize();
    		}
    	}
    	public override bool HasValue()
    	{
    	    bool result = inner.HasValue();
    	    return result;
    	}
    	/// <summary>
    	/// Trace: an operand evaluating to a boolean that G reads as true gives "FALSE". Any other
    	/// boolean gives "TRUE", including one where G throws, because isTrue then stays false.
    	/// </summary>
    	public override LiteralInfo Evaluate()
    	{
    		// Without a value from the operand, or when the kind from P() is not Boolean, the
    		// result falls through to LiteralInfo.S().
    		if (inner.HasValue())
    		{
    			LiteralInfo value = inner.Evaluate();
    			if (value.P() == LiteralKind.Boolean)
    			{
    				bool isTrue = false;
    				try
    				{
    					isTrue = value.G(false);
    				}
    				catch (Exception)
    				{
    				}
    				if (isTrue)
    				{
    					return new LiteralInfo(LiteralKind.Boolean, "FALSE");
    				}
    				return new LiteralInfo(LiteralKind.Boolean, "TRUE");
    			}
    		}
    		return LiteralInfo.S();
    	}
    	/// <summary>
    	/// Non-BoolNode operands are not passed to the visitor at all, and this node itself is
    	/// never visited.
    	/// </summary>
    	public override void Accept(IStatementVisitor visitor)
    	{
    		if (inner is BoolNode)
    		{
    			((BoolNode) inner).Accept(visitor);
    		}
    	}
    	public LogicNode GetInner()
    	{
    	    LogicNode result = inner;
    	    return result;
    	}
    	/// <summary>
    	/// A BoolNode operand is deep-cloned. Any other operand is shared by reference between the
    	/// original and the copy.
    	/// </summary>
    	public override object Clone()
    	{
    		LogicNode operand = GetInner();
    		if (operand is BoolNode)
    		{
    			operand = (LogicNode) ((BoolNode) operand).Clone();
    		}
    		object result = new BooleanEvaluator(operand);
    		return result;
    	}
    }	

    /// <summary>
    /// A column entry whose value comes from a boolean literal instead of a table column.
    /// </summary>
    internal sealed class ExpressionReference : ColumnEntry, IExpressionSource
    {
        private readonly BooleanLiteral literal;
    	/// <summary>
    	/// With no name, both name arguments of the base are null and the flag is false.
    	/// </summary>
    	public ExpressionReference(BooleanLiteral value) : base(null, null, false)
    	{
    		literal = value;
    	}
    	/// <summary>
    	/// The flag passed to the base is true exactly when a name is given, so a null name gives
    	/// false.
    	/// </summary>
    	public ExpressionReference(string name, BooleanLiteral value) : base(name, name, !(name == null))
    	{
    		literal = value;
    	}
    	public ExpressionReference(string name, BooleanLiteral value, bool flag) : base(name, name, flag)
    	{
    		literal = value;
    	}
    	public override LogicNode GetSource()
    	{
    	    LogicNode result = literal;
    	    return result;
    	}
    	/// <summary>
    	/// Keeps F(), the same literal reference and a(). tY(this) is applied after construction so
    	/// that the copy also takes on the remaining state from this entry.
    	/// </summary>
    	public override object Clone()
    	{
    		ExpressionReference copy = new ExpressionReference(F(), literal, a());
    		copy.tY(this);
    		object result = copy;
    		return result;
    	}
    	/// <summary>
    	/// Always false, so a string comparison never matches this entry, whatever its name.
    	/// </summary>
    	public override bool Equals(string other)
    	{
    	    bool result = false;
    		return result;
    	}
    	public override bool HasValue()
    	{
    	    // Matches Evaluate below: a null literal means no value, and Evaluate then returns
    	    // LiteralInfo.S().
    	    bool result = !(literal == null);
    		return result;
    	}
    	public override LiteralInfo Evaluate()
    	{
    		LiteralInfo result;
    		if (literal != null)
    		{
    			result = literal.Evaluate();
    		}
    		else
    		{
    			result = LiteralInfo.S();
    		}
    		return result;
    	}
    }
    
    /// <summary>
    /// A COPY ... FROM STDIN statement whose text is composed once, at construction.
    /// </summary>
    internal class CopyStatement : IStatement
    {
        private string argument;
    	private string options;
    	private string commandText;
    	private ItemCollection<ColumnEntry> columns;
    	public CopyStatement(QueryNode table, ItemCollection<ColumnEntry> columnList, string argumentText, string optionText, ParseContext context) : base (context)
    	{
    		caw = table;
    		this.columns = columnList;
    		argument = argumentText;
    		this.options = optionText;
    		// The text depends on fields that nothing reassigns later, so ToString always returns
    		// this cached string.
    		commandText = BuildCommandText();
    	}
    	public override void Accept(IStatementVisitor visitor)
    	{
    	}
    	/// <summary>
    	/// Passes the same column collection rather than a copy; the clone rebuilds its own text
    	/// from it.
    	/// </summary>
    	public override object Clone()
    	{
    		object result = new CopyStatement(caw, this.columns, argument, this.options, cat);
    		return result;
    	}
    	private string BuildCommandText()
    	{
    		PathBuilder builder = new PathBuilder();
    		builder.vN("COPY ").vN(caw.c('"'));
    		// The column list is left out when the collection is null, empty, or its first entry
    		// is a Placeholder; later entries are not checked for Placeholder.
    		bool hasColumns = !(this.columns == null || this.columns.U() <= 0 || this.columns.V(0) is Placeholder);
    		if (hasColumns)
    		{
    			builder.vN("(");
    			// Example: columns a and b produce "(a, b)". The separator is added only between
    			// entries, never after the last one.
    			for (int index = 0; index < this.columns.U(); index++)
    			{
    				ColumnEntry column = this.columns.V(index);
    				builder.vN(column.y());
    				if (index != this.columns.U() - 1)
    				{
    					builder.vN(", ");
    				}
    			}
    			builder.vN(")");
    		}
    		// Options are appended as given. A null options string leaves the text ending in "WITH
    		// ", because C# concatenation treats null as empty.
    		builder.vN(" FROM STDIN WITH " + options);
    		return builder.ToString();
    	}
    	public override ItemCollection<ColumnEntry> GetColumns()
    	{
    	    ItemCollection<ColumnEntry> result = columns;
    	    return result;
    	}
    	public override string ToString()
    	{
    	    string result = commandText;
    	    return result;
    	}
    
    }
 
    /// <summary>
    /// A CREATE SCHEMA statement holding the schema name and the IF NOT EXISTS flag.
    /// </summary>
    public class CreateSchemaStatement : IStatement
    {
        private bool ifNotExists = false;
    	private string schemaName = "";
    	public CreateSchemaStatement(ParseContext context) : base(context)
    	{
    	}
    	/// <summary>
    	/// Handles the tokens SCHEMA, then optionally IF NOT EXISTS, then the schema name. The
    	/// token from B() is re-read after the IF branch so that the name check sees the token that
    	/// follows EXISTS.
    	/// </summary>
    	public CreateSchemaStatement(TokenReader reader, ParseContext context) : base(context)
    	{
    		reader.P();
    		reader.S("SCHEMA");
    		Token token = reader.B();
    		if (token.V("IF"))
    		{
    			reader.P();
    			reader.S("NOT");
    			reader.S("EXISTS");
    			ifNotExists = true;
    			token = reader.B();
    		}
    		// Raised when U() holds for the name token, i.e. where no schema name follows.
    		if (token.U())
    		{
    			throw reader.G(ErrorFactory.d("Expected schema name but statement ended prematurely.", new object[0]));
    		}
    		schemaName = token.P;
    		reader.P();
    	}
    	public string GetSchemaName()
    	{
    	    string result = schemaName;
    	    return result;
    	}
    	public bool IsIfNotExists()
    	{
    	    bool result = ifNotExists;
    	    return result;
    	}
    	public override void Accept(IStatementVisitor visitor)
    	{
    	}
    	/// <summary>
    	/// The null context is only a placeholder for the shell; CopyStateFrom then fills in the
    	/// base state and both fields.
    	/// </summary>
    	public override object Clone()
    	{
    		CreateSchemaStatement copy = new CreateSchemaStatement(null);
    		copy.CopyStateFrom(this);
    		object result = copy;
    		return result;
    	}
    	protected override void CopyStateFrom(IStatement source)
    	{
    		base.CopyStateFrom(source);
    		CreateSchemaStatement other = (CreateSchemaStatement) source;
    		ifNotExists = other.ifNotExists;
    		schemaName = other.schemaName;
    	}
    }

    /// <summary>
    /// A CREATE TABLE statement that holds either a column list or an AS query, plus modifiers, IF
    /// NOT EXISTS and an ON COMMIT action.
    /// </summary>
    public class CreateTableStatement : IStatement
    {
		private ItemCollection<ScopeEntry> columns = new ItemCollection<ScopeEntry>();
		private bool ifNotExists = false;
		private ExecutableCommand selectQuery = null;
		private string modifiers = "";
		private string commitAction = null;
    	public CreateTableStatement(ParseContext context) : base(context)
    	{
    	}
    	public CreateTableStatement(TokenReader reader, ParseContext context) : base(context)
    	{
    		reader.P();
    		Token token = reader.B();
    		// Every token before TABLE is gathered into modifiers, separated by single spaces. For
    		// example, GLOBAL TEMPORARY TABLE gives "GLOBAL TEMPORARY". The loop also stops on a
    		// token for which U() holds.
    		while (!token.V("TABLE") && !token.U())
    		{
    			// Null or empty modifiers mean that this token is the first one, so no leading
    			// space is added.
    			if (modifiers == null || modifiers.Length == 0)
    			{
    				modifiers = token.P;
    			}
    			else
    			{
    				modifiers = modifiers + " " + token.P;
    			}
    			reader.P();
    			token = reader.B();
    		}
    		reader.U("TABLE");
    		ParseTableName(reader);
    		token = reader.B();
    		// AS selects the query form, which leaves columns as the empty collection. Otherwise
    		// the column definitions are parsed into columns.
    		if (token.V("AS"))
    		{
    			reader.P();
    			selectQuery = SqlParser.fe(reader, context);
    		}
    		else
    		{
    			SqlParser.G(reader, this.columns, cat);
    		}
    		token = reader.B();
    		// Optional ON COMMIT <word> ROWS; only the text of the word is stored in commitAction.
    		if (token.V("ON"))
    		{
    			reader.P();
    			reader.U("COMMIT");
    			token = reader.P();
    			commitAction = token.P;
    			reader.U("ROWS");
    		}
    	}
    	/// <summary>
    	/// Handles an optional IF NOT EXISTS and then the table name. It sets cav and caw from the
    	/// parsed name before the caller reads the body.
    	/// </summary>
    	private void ParseTableName(TokenReader reader)
    	{
    		Token token = reader.B();
    		QueryNode table;
    		if (token.V("IF"))
    		{
    			reader.P();
    			reader.S("NOT");
    			reader.S("EXISTS");
    			ifNotExists = true;
    			token = reader.B();
    		}
    		if (token.U())
    		{
    			throw reader.G(ErrorFactory.d("Expected table name but statement ended prematurely.", new object[0]));
    		}
    		table = SqlParser.fp(reader, base.m());
    		cav = table.c();
    		caw = QueryNode.c(table.k(), table.d(), cav).P();
    	}
    	public bool IsIfNotExists()
    	{
    	    bool result = ifNotExists;
    	    return result;
    	}
    	public string GetModifiers()
    	{
    		string result = modifiers;
    		return result;
    	}
    	public void SetModifiers(string value)
    	{
    		modifiers = value;
    	}
    	public void SetCommitAction(string value)
    	{
    		commitAction = value;
    	}
    	public string GetCommitAction()
    	{
    	    string result = commitAction;
    	    return result;
    	}
    	public ItemCollection<ScopeEntry> GetColumns()
    	{
    	    ItemCollection<ScopeEntry> result = columns;
    	    return result;
    	}
    	public ExecutableCommand GetSelectQuery()
    	{
    	    ExecutableCommand result = selectQuery;
    	    return result;
    	}
    	public void SetColumns(ItemCollection<ScopeEntry> value)
    	{
    		this.columns = value;
    	}
    	public override void Accept(IStatementVisitor visitor)
    	{
    	}
    	public override object Clone()
    	{
    	    CreateTableStatement copy = new CreateTableStatement(null);
    		copy.CopyStateFrom(this);
    		object result = copy;
    		return result;
    	}
    	/// <summary>
    	/// The columns and the select query are deep-copied through Af(), so edits to the copy do
    	/// not reach the original; strings and flags are plain assignments.
    	/// </summary>
    	protected override void CopyStateFrom(IStatement source)
    	{
    		base.CopyStateFrom(source);
    		CreateTableStatement other = (CreateTableStatement) source;
    		this.columns = other.columns == null ? null : (ItemCollection<ScopeEntry>) other.columns.Af();
    		ifNotExists = other.ifNotExists;
    		modifiers = other.modifiers;
    		commitAction = other.commitAction;
    		selectQuery = other.GetSelectQuery() == null ? null : (ExecutableCommand) other.GetSelectQuery().Af();
    	}
    }

    /// <summary>
    /// A CREATE VIEW statement with an optional column list, a defining query and LOCAL or DERIVED
    /// flags.
    /// </summary>
    public class CreateViewStatement : IStatement
    {
		private ItemCollection<ColumnEntry> columns = null;
		private ExecutableCommand query = null;
		private bool local = false;
		private bool derived = false;
    	public CreateViewStatement(TokenReader reader, ParseContext context) : base(context)
    	{
    		ParseDefinition(reader);
    	}
    	public CreateViewStatement(ParseContext context) : base(context)
    	{
    	}
    	public void SetQuery(ExecutableCommand value)
    	{
    		query = value;
    	}
    	public void SetLocal(bool value)
    	{
    	    this.local = value;
    	}
    	/// <summary>
    	/// Token order: at most one of LOCAL or DERIVED, then VIEW, then the name, then an optional
    	/// column list, then AS and the query.
    	/// </summary>
    	private void ParseDefinition(TokenReader reader)
    	{
    		reader.P();
    		Token token = reader.B();
    		if (token.V("LOCAL"))
    		{
    			reader.P();
    			this.local = true;
    		}
    		else if (token.V("DERIVED"))
    		{
    			reader.P();
    			derived = true;
    		}
    		reader.S("VIEW");
    		caw = SqlParser.fB(reader, cat);
    		cav = caw.c();
    		token = reader.B();
    		// The column list is read only when the next token equals Token.X, and the text of
    		// Token.p must come after it.
    		if (token.Equals(Token.X))
    		{
    			reader.P();
    			columns = SqlParser.U(reader, this);
    			reader.S(Token.p.P);
    		}
    		reader.S("AS");
    		
    		query = SqlParser.fe(reader, cat);
    	}
    	public override void Accept(IStatementVisitor visitor)
    	{
    	}
    	public override object Clone()
    	{
    	    CreateViewStatement copy = new CreateViewStatement(null);
    		copy.CopyStateFrom(this);
    		object result = copy;
    		return result;
    	}
    	public override ItemCollection<ColumnEntry> GetColumns()
    	{
    	    ItemCollection<ColumnEntry> result = columns;
    	    return result;
    	}
    	public ExecutableCommand GetQuery()
    	{
    	    ExecutableCommand result = query;
    	    return result;
    	}
    	public bool IsLocal()
    	{
    	    bool result = this.local;
    	    return result;
    	}
    	public bool IsDerived()
    	{
    	    bool result = derived;
    	    return result;
    	}
    	/// <summary>
    	/// Unlike CreateTableStatement, the columns and the query are assigned by reference here,
    	/// so the clone shares them with the source.
    	/// </summary>
    	protected override void CopyStateFrom(IStatement source)
    	{
    		base.CopyStateFrom(source);
    		CreateViewStatement other = (CreateViewStatement) source;
    		columns = other.GetColumns();
    		query = other.GetQuery();
    		this.local = other.IsLocal();
    		derived = other.IsDerived();
    	}
    }

    /// <summary>
    /// A named scope of entries, linked to an optional parent, used to decide whether a column
    /// reference can be resolved.
    /// </summary>
    public sealed class NameScope : ScopeBase
    {
        private readonly CompositeQuery resolver;
    	private readonly string alias;
    	private readonly ItemCollection<ScopeEntry> entries;
    	private readonly NameScope parent;
    	public NameScope(CompositeQuery query, string aliasName, ItemCollection<ScopeEntry> entryList, NameScope parentScope)
    	{
    		resolver = query;
    		alias = aliasName;
    		entries = entryList;
    		parent = parentScope;
    	}
    	public CompositeQuery GetResolver()
    	{
    	    CompositeQuery result = resolver;
    	    return result;
    	}
    	public string GetAlias()
    	{
    	    string result = alias;
    	    return result;
    	}
    	public NameScope GetParent()
    	{
    	    NameScope result = parent;
    	    return result;
    	}
    	public ItemCollection<ScopeEntry> GetEntries()
    	{
    	    ItemCollection<ScopeEntry> result = entries;
    	    return result;
    	}
    	/// <summary>
    	/// Linear scan that returns the first entry whose d field matches name under xA, or null
    	/// when none does. The enumerator is disposed in finally even when the loop returns early.
    	/// </summary>
    	public ScopeEntry FindEntry(string name)
    	{
    		ExprEnumerator<ScopeEntry> enumerator = entries.y();
    		try
    		{
    			while (enumerator.MoveNext())
    			{
    				ScopeEntry entry = enumerator.Current;
    				if (StringHelper.xA(name, entry.d))
    				{
    					return entry;
    				}
    			}
    		}
    		finally
    		{
    			if (enumerator != null)
    			{
    			    ((IDisposable) enumerator).Dispose();
    			}
    		}
    		return null;
    	}
    	/// <summary>
    	/// A qualified column is looked up only when its qualifier matches this scope's alias under
    	/// xA; an unqualified one is always looked up. Example: t.id in a scope aliased u gives
    	/// null without any search.
    	/// </summary>
    	public ScopeEntry ResolveEntry(ColumnEntry column)
    	{
    		QueryNode table = column.AK();
    		string tableName = "";
    		ScopeEntry entry = null;
    		if (table != null)
    		{
    			tableName = table.I();
    		}
    		if (!StringHelper.Dt(tableName))
    		{
    			if (StringHelper.xA(tableName, alias))
    			{
    				entry = FindEntry(column.y());
    			}
    		}
    		else
    		{
    			entry = FindEntry(column.y());
    		}
    		return entry;
    	}
    	/// <summary>
    	/// With searchParents set, a miss walks up the parent chain until some scope resolves the
    	/// column or the chain ends. A hit in this scope stops the walk at once.
    	/// </summary>
    	public bool CanResolve(ColumnEntry column, bool searchParents)
    	{
    	    ScopeEntry entry = ResolveEntry(column);
    		bool result;
    		if (entry == null && searchParents && parent != null)
    		{
    		    result = parent.CanResolve(column, searchParents);
    		}
    		else
    		{
    		    result = !(entry == null);
    		}
    		return result;
    	}
    	/// <summary>
    	/// Shallow: the clone shares the resolver, the entry collection and the parent with this
    	/// scope.
    	/// </summary>
    	public object Clone()
    	{
    		object result = new NameScope(resolver, alias, entries, parent);
    		return result;
    	}
    	public QueryNode GetObjectName()
    	{
    	    QueryNode result = QueryNode.m(alias);
    		return result;
    	}
    }

    /// <summary>
    /// A DELETE statement with either a WHERE EXISTS subquery in filter or an ordinary predicate,
    /// plus a FROM clause.
    /// </summary>
    public class DeleteStatement : IStatement
    {
        private ExecutableCommand filter;
    	private BoolNode predicate;
    	private FromClause fromClause;
    	/// <summary>
    	/// Passes the target table and the predicate to the visitor's hA overloads; filter and
    	/// fromClause are not visited.
    	/// </summary>
    	public override void Accept(IStatementVisitor visitor)
    	{
    		visitor.hA(caw);
    		visitor.hA(predicate);
    	}
    	public FromClause GetFromClause()
    	{
    	    FromClause result = fromClause;
    	    return result;
    	}
    	public override BoolNode GetPredicate()
    	{
    	    BoolNode result = predicate;
    	    return result;
    	}
    	public override void SetPredicate(BoolNode value)
    	{
    		predicate = value;
    	}
    	/// <summary>
    	/// Each call ANDs the new condition onto the right, so repeated calls nest to the left: a,
    	/// then b, then c give ((a AND b) AND c).
    	/// </summary>
    	public override void AppendPredicate(BoolNode condition)
    	{
    		if (predicate != null)
    		{
    			predicate = new BinaryNode(predicate, BinaryOperator.And, condition);
    		}
    		else
    		{
    			predicate = condition;
    		}
    	}
    	public DeleteStatement(ParseContext context) : base(context)
    	{
    	}
    	/// <summary>
    	/// After the target is parsed, the next two tokens are tested for WHERE followed by EXISTS.
    	/// Thanks to short-circuit &amp;&amp;, the second P() call runs only when the first token
    	/// was WHERE.
    	/// </summary>
    	public DeleteStatement(TokenReader reader, ParseContext context) : base(context)
    	{
    		reader.U("DELETE");
    		ParseTarget(reader);
    		int position = reader.n();
    		bool isExistsFilter = reader.P().V("WHERE") && reader.P().V("EXISTS");
    		// Only in the EXISTS case is the subquery parsed into filter, and predicate stays
    		// null.
    		if (isExistsFilter)
    		{
    			filter = SqlParser.fe(reader, context);
    		}
    		else
    		{
    			// The position saved before the test is given back to O, so the predicate parser
    			// starts where the WHERE/EXISTS test began.
    			reader.O(position);
    			predicate = SqlParser.ff(reader, this);
    			SqlParser.q(this, reader);
    		}
    	}
    	public ExecutableCommand GetFilter()
    	{
    	    ExecutableCommand result = filter;
    		return result;
    	}
    	public void SetFilter(ExecutableCommand value)
    	{
    		filter = value;
    	}
    	public override object Clone()
    	{
    		DeleteStatement copy = new DeleteStatement(null);
    		copy.CopyStateFrom(this);
    		object result = copy;
    		return result;
    	}
    	/// <summary>
    	/// Each of filter, predicate and fromClause is deep-copied when present, and a null stays
    	/// null.
    	/// </summary>
    	protected override void CopyStateFrom(IStatement source)
    	{
    		base.CopyStateFrom(source);
    		DeleteStatement other = (DeleteStatement) source;
    		filter = other.filter == null ? null : (ExecutableCommand) other.filter.Af();
    		predicate = other.predicate == null ? null : (BoolNode) other.predicate.Clone();
    		fromClause = other.fromClause == null ? null : (FromClause) other.fromClause.Af();
    	}
    	/// <summary>
    	/// FROM is optional. The target name sets cav and caw, and the FROM clause is then parsed
    	/// from what follows the name.
    	/// </summary>
    	private void ParseTarget(TokenReader reader)
    	{
    		Token token = reader.B();
    		QueryNode table;
    		if (token.V("FROM"))
    		{
    			reader.S("FROM");
    		}
    		table = SqlParser.fp(reader, cat);
    		// The error is raised when Dt holds for the parsed name text.
    		if (StringHelper.Dt(table.c()))
    		{
    			throw reader.G(ErrorFactory.d("Expected table name but statement ended prematurely.", new object[0]));
    		}
    		cav = table.c();
    		caw = QueryNode.c(table.k(), table.d(), cav).P();
    		fromClause = SqlParser.L(reader, this);
    	}
    }

    /// <summary>
    /// A DROP SCHEMA statement holding the schema name and the IF EXISTS flag.
    /// </summary>
    public class DropSchemaStatement : IStatement
    {
        private bool ifExists = false;
    	private string schemaName = "";
    	public DropSchemaStatement(ParseContext context) : base(context)
    	{
    	}
    	/// <summary>
    	/// Handles SCHEMA, then optionally IF EXISTS (without NOT, unlike CREATE SCHEMA), then the
    	/// schema name.
    	/// </summary>
    	public DropSchemaStatement(TokenReader reader, ParseContext context) : base(context)
    	{
    		reader.P();
    		reader.S("SCHEMA");
    		Token token = reader.B();
    		if (token.V("IF"))
    		{
    			reader.P();
    			reader.S("EXISTS");
    			ifExists = true;
    			token = reader.B();
    		}
    		if (token.U())
    		{
    			throw reader.G(ErrorFactory.d("Expected schema name but statement ended prematurely.", new object[0]));
    		}
    		schemaName = token.P;
    		reader.P();
    	}
    	public bool IsIfExists()
    	{
    	    bool result = ifExists;
    	    return result;
    	}
    	public string GetSchemaName()
    	{
    	    string result = schemaName;
    	    return result;
    	}
    	public override void Accept(IStatementVisitor visitor)
    	{
    	}
    	public override object Clone()
    	{
    		DropSchemaStatement copy = new DropSchemaStatement(null);
    		copy.CopyStateFrom(this);
    		object result = copy;
    		return result;
    	}
    	protected override void CopyStateFrom(IStatement source)
    	{
    		base.CopyStateFrom(source);
    		DropSchemaStatement other = (DropSchemaStatement) source;
    		ifExists = other.ifExists;
    		schemaName = other.schemaName;
    	}
    }

    /// <summary>
    /// A DROP statement for a table or view, with the object kind kept as text.
    /// </summary>
    public class DropObjectStatement : IStatement
    {
        private bool ifExists = false;
    	/// <summary>
    	/// Stays "TABLE" on the shell that Clone builds until CopyStateFrom overwrites it.
    	/// </summary>
    	private string objectKind = "TABLE";
    	public DropObjectStatement(ParseContext context) : base (context)
    	{
    	}
    	public bool IsIfExists()
    	{
    	    bool result = ifExists;
    	    return result;
    	}
    	public override void Accept(IStatementVisitor visitor)
    	{
    	}
    	/// <summary>
    	/// objectKind ends up as one of "TABLE", "LOCAL VIEW", "DERIVED VIEW" or "VIEW". LOCAL and
    	/// DERIVED must each be followed by VIEW.
    	/// </summary>
    	public DropObjectStatement(TokenReader reader, ParseContext context) : base (context)
    	{
    		reader.P();
    		Token token = reader.B();
    		if (token.V("TABLE"))
    		{
    			reader.P();
    			objectKind = "TABLE";
    		}
    		else if (token.V("LOCAL"))
    		{
    			reader.P();
    			reader.S("VIEW");
    			objectKind = "LOCAL VIEW";
    		}
    		else if (token.V("DERIVED"))
    		{
    			reader.P();
    			reader.S("VIEW");
    			objectKind = "DERIVED VIEW";
    		}
    		else
    		{
    			reader.S("VIEW");
    			objectKind = "VIEW";
    		}
    		ParseObjectName(reader);
    	}
    	public override object Clone()
    	{
    		DropObjectStatement copy = new DropObjectStatement(null);
    		copy.CopyStateFrom(this);
    		object result = copy;
    		return result;
    	}
    	public string GetObjectKind()
    	{
    	    string result = objectKind;
    	    return result;
    	}
    	protected override void CopyStateFrom(IStatement source)
    	{
    		base.CopyStateFrom(source);
    		DropObjectStatement other = (DropObjectStatement) source;
    		ifExists = other.ifExists;
    		objectKind = other.objectKind;
    	}
    	/// <summary>
    	/// Handles an optional IF EXISTS and then the object name, which sets cav and caw. The
    	/// error text says table name even when a view is being dropped.
    	/// </summary>
    	private void ParseObjectName(TokenReader reader)
    	{
    		Token token = reader.B();
    		QueryNode table;
    		if (token.V("IF"))
    		{
    			reader.P();
    			reader.S("EXISTS");
    			ifExists = true;
    			token = reader.B();
    		}
    		if (token.U())
    		{
    			throw reader.G(ErrorFactory.d("Expected table name but statement ended prematurely.", new object[0]));
    		}
    		table = SqlParser.fp(reader, m());
    		cav = table.c();
    		caw = QueryNode.c(table.k(), table.d(), cav).P();
    	}
    }

#endregion
}
