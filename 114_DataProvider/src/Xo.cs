/*
 * Models parsed SQL statements as trees and walks them. Token and IdentifierInput are the parser's
 * view of a tokenizer. CacheOptionsStatement, QueryNode2 and UpsertStatement build themselves from
 * that input in their constructors. SelectStatement, NestedSelectStatement and BinaryExpression
 * hold query parts and TableRef values, and expose them through Accept(IVisitor). TableCollector
 * is one such visitor: it copies the TableRefs it reaches into a caller-supplied collection, and a
 * CopyRule decides what gets copied. Every node clones the same way: build an empty instance with
 * null options, then call CopyFrom, which runs base.CopyFrom before copying the node's own fields.
 */
using System;
using DataProvider;

namespace DataProvider
{
	/// <summary>
	/// Statement that accepts one of two option forms after its first token: SCHEMA CACHE, which
	/// sets schemaCache, or MAX CONNECTIONS followed by an integer, which sets maxConnections.
	/// </summary>
	internal class CacheOptionsStatement : CacheScope
	{
		/*
		*  Instance Memebers
		*/
		private bool schemaCache=false;
		/// <summary>
		/// Stays -1 unless the MAX CONNECTIONS form was parsed, so callers can tell "not given"
		/// apart from any count that was parsed.
		/// </summary>
		private int maxConnections=-1;

		public CacheOptionsStatement(IdentifierInput input, DialectOptions options) : base(options) 
		{
			// Parsing runs inside the public constructor, so a syntax error means no instance is
			// created. The private constructor below skips parsing and exists for Clone.
			Parse(input);
		}

		/*
		*  Constructors
		*/
		private CacheOptionsStatement(DialectOptions options) : base(options) {
		}

		public void Parse(IdentifierInput input) 
		{
			// The first token is consumed without being checked. The option keyword is only
			// peeked, so it is still unread if the error branch below is taken.
			input.ReadToken();
			Token keyword = input.PeekToken();
			// Token.Equals(string) compares text only and ignores the token kind.
			if(keyword.Equals("SCHEMA"))
			{
				input.ReadToken();
				// ExpectToken sits outside the try below, so its failures are not rewritten into
				// the integer error message.
				input.ExpectToken("CACHE");
				this.schemaCache = true;
			}
			else if(keyword.Equals("MAX"))
			{
				input.ReadToken();
				input.ExpectToken("CONNECTIONS");
				try
				{
					// keyword is reassigned before parsing, so the error message quotes the bad
					// value. If ReadToken itself throws, keyword still holds the MAX token.
					keyword=input.ReadToken();
					// int.Parse throws for non-numeric text such as "abc" and for values beyond
					// Int32 such as "99999999999". The catch turns both into a syntax error.
					this.maxConnections=int.Parse(keyword.Text);
					
				}
				catch(System.Exception)
				{
					throw input.CreateError(ErrorFactory2.M("Syntax error near [{0}]. Expected an integer value.", new object[] { keyword.Text }));
				}
			}
			else
			{
				// Any keyword other than SCHEMA or MAX is rejected, and the message quotes the
				// peeked token.
				throw input.CreateError(ErrorFactory2.M("Syntax error near [{0}]", new object[] { keyword.Text }));
			}
		}

		/// <summary>
		/// True only after the SCHEMA CACHE form was parsed. A MAX CONNECTIONS statement returns
		/// false.
		/// </summary>
		public bool IsSelectable()
		{
			return this.schemaCache;
		}

		public int GetMaxConnections()
		{
			return this.maxConnections;
		}
		/*
		*  Object Methods
		*/
		public override object Clone() 
		{
			// Uses the private constructor so no tokens are read. CopyFrom then fills in all
			// state.
			CacheOptionsStatement copy= new CacheOptionsStatement((DialectOptions)null);
			copy.CopyFrom(this);
			return copy;
		}
		/*
		*  Node Methods
		*/
		protected override void CopyFrom(CacheScope node) 
		{
			base.CopyFrom(node);
			// The cast assumes node has this exact type. Any other CacheScope throws
			// InvalidCastException after base.CopyFrom has already run.
			CacheOptionsStatement other= (CacheOptionsStatement)node;
			this.schemaCache = other.schemaCache;
			this.maxConnections = other.maxConnections;
		}

		/*
		*  Traversable Methods
		*/
		public override void Accept(IVisitor visitor) 
		{
		}
	}

	/// <summary>
	/// SELECT query node. The first entry of sources is the primary table, mirrored in the
	/// inherited table field. Bindings are rebuilt from that table by IdentifierParser.D whenever
	/// the primary table changes.
	/// </summary>
	internal class SelectStatement : SourceNode2
	{
		/*
		*  Instance Members
		*/
		private Collection<ColumnDefinition> columns;

		/// <summary>
		/// whereCondition is separate from joinCondition. Only joinCondition takes part in
		/// GetOwner, ApplyOwner and ApplyDefaults.
		/// </summary>
		private JoinBase whereCondition;
		private JoinBase joinCondition;
		/// <summary>
		/// These collections start empty so constructors and AddSource can Add to them at once.
		/// CopyFrom and the setters may replace them, and CopyFrom can set them to null.
		/// </summary>
		private Collection<FilterNode> hints=new Collection<FilterNode>();
		private Collection<TableSource> groupBy=new Collection<TableSource>();
		private Collection<TableRef> sources = new Collection<TableRef>();
		/// <summary>
		/// Derived from the primary table. SetSources and SetTable clear it and rebuild it, so
		/// entries added by hand do not survive a change of table.
		/// </summary>
		private Collection<JoinClause> bindings = new Collection<JoinClause>();
		private bool aggregate = false;
		private bool distinct = false;

		/*
		*  Constructors
		*/
		public SelectStatement(DialectOptions options) : base(options)
		{
		}

		/*
		*  Constructors
		*/
		public SelectStatement(DialectOptions options,int index) : base(options)
		{
			this.index = index;
		}

		/*
		*  Constructors
		*/
		public SelectStatement(Collection<ColumnDefinition> columns, JoinBase whereCondition, JoinBase joinCondition, Collection<FilterNode> hints, Collection<TableSource> groupBy, bool distinct, Collection<TableRef> sources, Collection<BindingExpression> parameters, bool aggregate,TableSource primary,TableSource secondary,bool enabled,DialectOptions options) : base(options)
		{
			this.columns = columns;
			this.whereCondition = whereCondition;
			this.joinCondition = joinCondition;
			this.hints = hints;
			this.groupBy = groupBy;
			this.distinct = distinct;
			this.sources = sources;
			this.parameters = parameters;
			// The primary table is taken from the first entry of sources. table is not updated
			// again until SetSources or SetTable runs.
			this.table=sources.GetAt(0);
			this.aggregate = aggregate;

			// Primary, secondary and enabled are stored in the inherited fields bar, i and bat as
			// given.
			this.bar=primary;
			this.i=secondary;
			this.bat=enabled;

			// bindings is still the empty collection from its initializer, so D fills it from
			// scratch for the primary table.
			IdentifierParser.D(bindings, this.table);
		}

		/*
		*  Constructors
		*/
		public SelectStatement(Collection<ColumnDefinition> columns, JoinBase whereCondition, JoinBase joinCondition, Collection<FilterNode> hints, Collection<TableSource> groupBy, bool distinct, TableRef source, Collection<BindingExpression> parameters, bool aggregate,TableSource primary, TableSource secondary,bool enabled,DialectOptions options) : base(options)
		{
			this.columns = columns;
			this.whereCondition = whereCondition;
			this.joinCondition = joinCondition;
			this.hints = hints;
			this.groupBy = groupBy;
			this.distinct = distinct;
			this.table = source;
			// The single source is appended to the initially empty sources list, so GetTable and
			// FindTable find it there and not only in table.
			sources.Add(source);
			this.parameters = parameters;
			this.aggregate = aggregate;
			this.bar=primary;
			this.i=secondary;
			this.bat=enabled;
			IdentifierParser.D(this.bindings, this.table);

		}

		/*
		*  Node Methods
		*/
		public override void Accept(IVisitor visitor) 
		{
			// Visit order is this node, then each column, then each source, then the where
			// condition, then the join condition. columns must be non-null here, unlike in
			// GetColumns. The finally blocks dispose each enumerator even when a visitor throws.
			visitor.Visit(this);
			Enumerator2<ColumnDefinition> columnEnumerator= columns.Enumerate();
			try 
			{
				while (columnEnumerator.MoveNext()) 
				{
					ColumnDefinition column= columnEnumerator.Current;
					column.Accept(visitor);
				}
			}
			finally
			{
				if (columnEnumerator != null)
				{
					((System.IDisposable)columnEnumerator).Dispose();
				}
			}

			Enumerator2<TableRef> sourceEnumerator= sources.Enumerate();
			try 
			{
				while (sourceEnumerator.MoveNext()) 
				{
					TableRef source= sourceEnumerator.Current;
					source.Accept(visitor);
				}
			}
			finally
			{
				if (sourceEnumerator != null)
				{
					((System.IDisposable)sourceEnumerator).Dispose();
				}
			}

			if (this.whereCondition != null)
			{
				this.whereCondition.Accept(visitor);
			}
			if (this.joinCondition != null)
			{
				this.joinCondition.Accept(visitor);
			}
		}
		
		/*
		*  Relation Methods
		*/
		public override Collection<ColumnDefinition> GetColumns()
		{
			Collection<ColumnDefinition> ret;
			// When columns is unset, a new empty collection is returned on each call, so anything
			// added to it is not kept by this node.
			if (this.columns == null)
			{
				ret = new Collection<ColumnDefinition>();
			}
			else
			{
				ret = this.columns;
			}
			return ret;
		}

		public override JoinBase GetOwner()
		{
			JoinBase ret = this.joinCondition;
			return ret;
		}

		public override void ApplyOwner(JoinBase condition)
		{
			this.joinCondition = condition;
		}

		public override bool IsAggregate()
		{
			bool ret = this.aggregate;
			return ret;
		}

		public override void SetAggregate(bool value)
		{
			this.aggregate=value;
		}

		public override TableRef GetTable()
		{
			TableRef ret;
			// Prefers the first source. The table field is only the fallback when sources is null
			// or empty, so after SetSources with an empty list this returns null.
			if (this.sources != null && this.sources.GetCount() > 0)
			{
				ret = this.sources.GetAt(0);
			}
			else
			{
				ret = this.table;
			}
			return ret;
		}

		public override Collection<TableSource> GetGroupBy()
		{
			Collection<TableSource> ret = this.groupBy;
			return ret;
		}

		public override bool IsDistinct()
		{
			bool ret = this.distinct;
			return ret;
		}

		public override void SetHints(Collection<FilterNode> hints)
		{
			this.hints = hints;
		}

		public override Collection<FilterNode> GetHints()
		{
			Collection<FilterNode> ret = this.hints;
			return ret;
		}

		public override TableRef FindTable(string name)
		{
			// Lookup order: the base class lookup, then each source's name or alias, then that
			// source's parent, then binding targets. A source and its parent are checked together
			// before the next source. For example, with sources [orders o], the name "o" matches
			// through the alias.
			TableRef ret = base.FindTable(name);
			if ((ret == null) && (this.GetSources() != null))
			{
				Enumerator2<TableRef> sourceEnumerator= this.GetSources().Enumerate();
				try 
				{
					while (sourceEnumerator.MoveNext()) 
					{
						TableRef source= sourceEnumerator.Current;

						if (NameUtil.TF(name, source.GetTableName()) || NameUtil.TF(name, source.GetAlias()))
						{
							ret = source;
							break;
						}
						// A source's own name and alias win over its parent's, and the parent
						// itself (not the source) is returned.
						if (source.GetParent() != null && (NameUtil.TF(name, source.GetParent().GetTableName()) || NameUtil.TF(name, source.GetParent().GetAlias())))
						{
							ret = source.GetParent();
							break;
						}
					}
				}
				finally
				{
					if (sourceEnumerator != null)
					{
						((System.IDisposable)sourceEnumerator).Dispose();
					}
				}
			}
			if (ret == null && this.GetBindings() != null)
			{
				Enumerator2<JoinClause> bindingEnumerator= this.GetBindings().Enumerate();
				try 
				{
					while (bindingEnumerator.MoveNext()) 
					{
						JoinClause binding= bindingEnumerator.Current;
						// There is no break here, so when several bindings match, the last one
						// wins. This is unlike the sources loop, where the first match wins.
						if (binding.l() != null && (NameUtil.TF(name, binding.l().GetTableName()) || NameUtil.TF(name, binding.l().GetAlias())))
						{
							ret = binding.l();
						}
					}
				}
				finally
				{
					if (bindingEnumerator != null)
					{
						((System.IDisposable)bindingEnumerator).Dispose();
					}
				}
			}
			return ret;
		}

		public override Collection<JoinClause> GetBindings()
		{
			Collection<JoinClause> ret = this.bindings;
			return ret;
		}

		public void AddSource(TableRef source)
		{
			this.sources.Add(source);
		}

		public override void ApplyDefaults(JoinBase condition)
		{
			// Extra conditions are AND-ed onto any existing one. For example, existing a = 1 plus
			// new b = 2 becomes LogicalExpression(a = 1, AND, b = 2). When there was none, the new
			// condition is used as is.
			if (this.joinCondition == null)
			{
				this.joinCondition = condition;
			}
			else
			{
				this.joinCondition = new LogicalExpression(this.joinCondition, LogicalKind.AND, condition);
			}
		}

		public Collection<TableRef> GetSources()
		{
			Collection<TableRef> ret = this.sources;
			return ret;
		}

		public void SetSources(Collection<TableRef> sources)
		{
			this.sources = sources;
			// Keeps table in step with the first entry, or null for an empty list, so GetTable's
			// fallback matches the new list.
			if (this.sources.GetCount() > 0)
			{
				this.table = this.sources.GetAt(0);
			}
			else
			{
				this.table = null;
			}

			// Bindings from the old primary table are cleared before D rebuilds them for the new
			// one.
			this.bindings.Clear();
			IdentifierParser.D(this.bindings, this.table);
		}
		
		public override void SetTable(TableRef source)
		{
			// Only the first source is replaced, or added when the list is empty. Any other
			// sources stay in place.
			if (this.sources.GetCount() == 0)
			{
				this.sources.Add(source);
			}
			else
			{
				this.sources.SetAt(0,source);
			}

			this.table = source;
			this.bindings.Clear();
			IdentifierParser.D(this.bindings, this.table);
		}

		public JoinBase GetWhereCondition()
		{
			JoinBase ret = this.whereCondition;
			return ret;
		}

		public override void SetColumns(Collection<ColumnDefinition> columns)
		{
			this.columns = columns;
		}

		public void SetWhereCondition(JoinBase condition)
		{
			this.whereCondition = condition;
		}

		/// <summary>
		/// distinct is always set together with groupBy, so a call that only wants to change
		/// grouping must pass the current IsDistinct() value.
		/// </summary>
		public void SetGroupBy(Collection<TableSource> groupBy, bool distinct)
		{
			this.distinct = distinct;
			this.groupBy = groupBy;
		}

		/*
		*  Object Method
		*/
		public override object Clone()
		{
			// Uses the options-only constructor so no bindings are computed. CopyFrom supplies
			// every field it copies.
			SelectStatement ret = new SelectStatement((DialectOptions)null);
			ret.CopyFrom(this);
			return ret;
		}

		protected override void CopyFrom(CacheScope node)
		{
			base.CopyFrom(node);
			SelectStatement other = (SelectStatement)node;
			// Each collection and condition is replaced by the result of its own Clone rather than
			// the shared reference. A null on the source side stays null.
			columns = ((other.columns == null) ? null : (Collection<ColumnDefinition>)other.columns.Clone());
			whereCondition = ((other.whereCondition == null) ? null : (JoinBase)other.whereCondition.Clone());
			joinCondition = ((other.joinCondition == null) ? null : (JoinBase)other.joinCondition.Clone());
			hints = ((other.hints == null) ? null : (Collection<FilterNode>)other.hints.Clone());
			groupBy = ((other.groupBy == null) ? null : (Collection<TableSource>)other.groupBy.Clone());
			sources = ((other.sources == null) ? null : (Collection<TableRef>)other.sources.Clone());
			bindings = ((other.bindings == null) ? null : (Collection<JoinClause>)other.bindings.Clone());
			aggregate = other.aggregate;
			distinct = other.distinct;
		}
	}

	/// <summary>
	/// SELECT that also carries an outer source and an inner column. Every constructor argument
	/// after those two is passed straight to the SelectStatement constructor that takes a sources
	/// list.
	/// </summary>
	internal class NestedSelectStatement : SelectStatement
	{
		/*
		*  Instance Members
		*/
		private TableRef source;

		private BindingExpression innerColumn;

		/*
		*  Constructors
		*/
		public NestedSelectStatement(DialectOptions options) : base(options) 
		{
		}

		/*
		*  Constructors
		*/
		public NestedSelectStatement(TableRef source,BindingExpression innerColumn, Collection<ColumnDefinition> columns, JoinBase whereCondition, JoinBase joinCondition, Collection<FilterNode> hints, Collection<TableSource> groupBy, bool distinct, Collection<TableRef> sources, Collection<BindingExpression> parameters, bool aggregate,TableSource primary, TableSource secondary,bool enabled, DialectOptions options) : base(columns, whereCondition, joinCondition, hints, groupBy, distinct, sources, parameters, aggregate,primary,secondary,enabled, options) 
		{
			this.source = source;
			this.innerColumn = innerColumn;
		}

		/*
		*  Instance Methods
		*/
		public string ToSqlString()
		{
			string ret;
			// Returns the text of the inner column's kind, produced with a null argument to
			// GetText, or null when no inner column is set.
			if (this.innerColumn != null)
			{
				ret = this.innerColumn.GetKind().GetText(null);
			}
			else
			{
				ret = null;
			}
			return ret;
		}

		public BindingExpression GetInnerColumn()
		{
			BindingExpression ret = this.innerColumn;
			return ret;
		}

		public TableRef GetSource()
		{
			TableRef ret = this.source;
			return ret;
		}

		public SelectStatement ToSelect()
		{
			// Builds a plain SelectStatement from this one's current parts. The getters hand over
			// this object's own collections and conditions, so both statements refer to the same
			// objects. The outer source and inner column are dropped.
			SelectStatement ret = new SelectStatement(this.GetColumns(), this.GetWhereCondition(), this.GetOwner(), this.GetHints(), this.GetGroupBy(), this.IsDistinct(), this.GetSources(), this.GetParameters(), this.IsAggregate(), this.p(), this.W(), this.E(), this.GetDatabase());
			return ret;
		}

		/*
		*  Object Method
		*/
		public override object Clone()
		{
			NestedSelectStatement ret = new NestedSelectStatement((DialectOptions)null);
			ret.CopyFrom(this);
			return ret;
		}

		protected override void CopyFrom(CacheScope node)
		{
			base.CopyFrom(node);
			NestedSelectStatement other = (NestedSelectStatement)node;
			// The outer source and inner column are cloned as well, after the base SELECT state.
			source = ((other.source == null) ? null : (TableRef)other.source.Clone());
			innerColumn = ((other.innerColumn == null) ? null : (BindingExpression)other.innerColumn.Clone());
		}
	}

	/// <summary>
	/// Set-operation node that joins two queries with a SetOperator. Parameters from the left and
	/// then the right query are appended into the inherited parameters collection. Column, table,
	/// binding and lookup queries are answered by the left query alone.
	/// </summary>
	internal class BinaryExpression : SourceNode2
	{
		private SetOperator operation;
		private SourceNode2 leftQuery;
		private SourceNode2 rightQuery;
		/*
		*  Instance Methods
		*/
		public void SetOperation(SetOperator value)
		{
			this.operation = value;
		}

		public SetOperator GetOperation()
		{
			SetOperator ret = this.operation;
			return ret;
		}

		public void SetRightQuery(SourceNode2 query)
		{
			rightQuery = query;
			// Each call appends the right query's parameters after those already held, so setting
			// the right query twice adds its parameters twice.
			if (this.rightQuery != null && this.rightQuery.GetParameters() != null)
			{
				Enumerator2<BindingExpression> parameterEnumerator= this.rightQuery.GetParameters().Enumerate();
				try 
				{
					while (parameterEnumerator.MoveNext()) 
					{
						BindingExpression parameter= parameterEnumerator.Current;
						this.parameters.Add(parameter);
					}
				}
				finally
				{
					if (parameterEnumerator != null)
					{
						((System.IDisposable)parameterEnumerator).Dispose();
					}
				}
			}
		}

		public SourceNode2 GetLeftQuery() {
			return this.leftQuery;
		}

		public SourceNode2 GetRightQuery() {
			return this.rightQuery;
		}

		/*
		*  Constructors
		*/
		public BinaryExpression(SourceNode2 leftQuery,DialectOptions options) : base(options)
		{
			// hints starts empty, but SetHints or CopyFrom may later set it to null, which
			// GetHints guards against.
			this.hints = new Collection<FilterNode>();
			this.leftQuery = leftQuery;
			// leftQuery may be null, as when Clone passes null. In that case no parameters are
			// copied here.
			if (this.leftQuery != null && (
			    this.leftQuery.GetParameters() != null))
			{
				Enumerator2<BindingExpression> parameterEnumerator= leftQuery.GetParameters().Enumerate();
				try 
				{
					while (parameterEnumerator.MoveNext()) 
					{
						BindingExpression parameter= parameterEnumerator.Current;
						this.parameters.Add(parameter);
					}
				}
				finally
				{
					if (parameterEnumerator != null)
					{
						((System.IDisposable)parameterEnumerator).Dispose();
					}
				}
			}
		}
		private Collection<FilterNode> hints;
		public override void Accept(IVisitor visitor) 
		{
			// Unlike SelectStatement, this node does not call visitor.Visit on itself. Only the
			// two operand queries are traversed, left first.
			if (this.leftQuery != null)
			{
				this.leftQuery.Accept(visitor);
			}
			if(this.rightQuery != null)
			{
				this.rightQuery.Accept(visitor);
			}
		}

		public override TableRef FindTable(string name) {
			// Only the left query is searched, so names that appear only on the right side return
			// whatever the left lookup returns. leftQuery must be set.
			TableRef ret = this.leftQuery.FindTable(name);
			return ret;
		}

		public override Collection<JoinClause> GetBindings()
		{
			Collection<JoinClause> ret = this.GetLeftQuery().GetBindings();
			return ret;
		}

		public override Collection<ColumnDefinition> GetColumns()
		{
			Collection<ColumnDefinition> ret = this.leftQuery.GetColumns();
			return ret;
		}

		public override TableRef GetTable()
		{
			TableRef ret=leftQuery.GetTable();
			return ret;
		}

		public override void SetColumns(Collection<ColumnDefinition> columns)
		{
			// Columns are written into the left query, matching GetColumns, which reads them from
			// there.
			this.GetLeftQuery().SetColumns(columns);
		}

		public override void SetHints(Collection<FilterNode> hints)
		{
			this.hints=hints;
		}

		public override Collection<FilterNode> GetHints()
		{
			Collection<FilterNode> ret;
			// A null hints field yields a fresh empty collection on each call, so additions to it
			// are not kept.
			if (this.hints == null)
			{
				ret = new Collection<FilterNode>();
			}
			else
			{
				ret = this.hints;
			}
			return ret;
		}

		/*
		*  Object Methods
		*/
		public override object Clone()
		{
			// Passing a null left query skips parameter copying. CopyFrom then clones both operand
			// queries and the hints.
			BinaryExpression ret = new BinaryExpression(null, null);
			ret.CopyFrom(this);
			return ret;
		}

		protected override void CopyFrom(CacheScope node)
		{
			base.CopyFrom(node);
			BinaryExpression other = (BinaryExpression)node;
			hints = ((other.hints == null) ? null : (Collection<FilterNode>)other.hints.Clone());
			operation = other.operation;
			leftQuery = ((other.leftQuery == null) ? null : (SourceNode2)other.leftQuery.Clone());
			rightQuery = ((other.rightQuery == null) ? null : (SourceNode2)other.rightQuery.Clone());
		}
	}

	/// <summary>
	/// Column whose value is a subquery. It never matches a name through Equals and always reports
	/// itself as unaliased, while HasDistinctAlias still reflects whether an alias was given.
	/// </summary>
	internal sealed class ColumnExpression : ColumnDefinition, IVisitorHost
	{
		private readonly SubqueryExpression query;

		public ColumnExpression(SubqueryExpression query) : base(null, null)
		{
			this.query = query;
		}

		/// <summary>
		/// The alias is passed as both base constructor arguments.
		/// </summary>
		public ColumnExpression(string alias, SubqueryExpression query) : base(alias, alias)
		{
			this.query = query;
		}

		public override TableSource GetInner()
		{
			TableSource ret = this.query;
			return ret;
		}

		/*
		*  Object Methods
		*/
		public override object Clone()
		{
			// The copy wraps the same SubqueryExpression instance, because query is readonly and
			// is not cloned here, before CopyFrom copies the base state.
			ColumnExpression ret = new ColumnExpression(this.GetAlias(), this.query);
			ret.CopyFrom(this);
			return ret;
		}

		public override bool Equals(string name)
		{
			bool ret = false;
			return ret;
		}
		
		public override bool IsAliased()
		{
			bool ret = false;
			return ret;
		}

		public override SqlValue GetKind()
		{
			// The kind is always SqlValue.GetNull(), whatever the subquery returns.
			SqlValue ret = SqlValue.GetNull();
			return ret;
		}

		/*
		*  ColumnDefinition Methods
		*/
		public override bool HasDistinctAlias()
		{
			bool ret;
			if (this.GetAlias() == null)
			{
				ret = false;
			}
			else
			{
				ret = true;
			}
			return ret;
		}
	}

	/// <summary>
	/// Expression that wraps a query as a TableSource. It always reports no alias and a null
	/// SqlValue kind.
	/// </summary>
	internal sealed class SubqueryExpression : TableSource
	{
		private readonly SourceNode2 query;

		public SubqueryExpression(SourceNode2 query)
		{
			this.query = query;
		}

		public SourceNode2 GetQuery()
		{
			SourceNode2 ret = this.query;
			return ret;
		}

		/*
		*  TableSource Methods
		*/
		public override bool IsAliased()
		{
			bool ret = false;
			return ret;
		}

		public override SqlValue GetKind()
		{
			SqlValue ret = SqlValue.GetNull();
			return ret;
		}

		/*
		*  Object Methods
		*/
		public override object Clone()
		{
			// The copy is built through the constructor around a clone of the query, which is why
			// CopyFrom below does nothing. query must be non-null.
			object ret = new SubqueryExpression((SourceNode2)this.query.Clone());
			return ret;
		}
		
		protected override void CopyFrom(TableSource source)
		{
		}
	}

	/// <summary>
	/// Reference to a table, subquery, nested join or table function. Every field except emptyNode
	/// is readonly, so a different name or alias means building a new TableRef.
	/// </summary>
	internal sealed class TableRef : IVisitorHost, IBoxedValue
	{
		private readonly string database;
		private readonly string schema;
		private readonly string tableName;
		private readonly string alias;
		private readonly JoinClause joinClause;
		private readonly TableRef parent;
		private readonly SourceNode2 subquery;
		private readonly FunctionCall function;
		/*
		 *  Relation Instance Member
		 */
		private EmptyNode emptyNode;

		/*
		 *  Constructors
		 */
		public TableRef(FunctionCall function) : this(null, null, function.A(), function.A(), null, null, null, function)
		{
		}

		public TableRef(string tableName) : this(null, null, tableName, tableName, null, null, null, null)
		{
		}

		public TableRef(string tableName, string alias) : this(null, null, tableName, alias, null, null, null, null)
		{
		}

		public TableRef(string database, string schema, string tableName) : this(database, schema, tableName, tableName, null, null, null, null)
		{
		}

		public TableRef(string database, string schema, string tableName, string alias) : this(database, schema, tableName, alias, null, null, null, null)
		{
		}

		public TableRef(SourceNode2 subquery, string tableName, string alias) : this(null, null, tableName, alias, null, null, subquery, null)
		{
		}

		/// <summary>
		/// Subquery sources get the fixed table name "NESTED_QUERY", so only the alias tells them
		/// apart.
		/// </summary>
		public TableRef(SourceNode2 subquery, string alias) : this(null, null, "NESTED_QUERY", alias, null, null, subquery, null)
		{
		}

		/// <summary>
		/// Nested joins get the fixed table name "NESTED_JOIN" and keep a link to the parent
		/// reference.
		/// </summary>
		public TableRef(string alias, TableRef parent) : this(null, null, "NESTED_JOIN", alias, null, parent, null, null)
		{
		}

		public TableRef(string database, string schema, string tableName, string alias, TableRef parent) : this(database, schema, tableName, alias, null, parent, null, null)
		{
		}

		public TableRef(string database, string schema, string tableName, string alias, JoinClause joinClause, TableRef parent, SourceNode2 subquery, FunctionCall function)
		{
			this.database = database;
			this.schema = schema;
			this.tableName = tableName;
			this.alias = alias;
			this.joinClause = joinClause;
			this.parent = parent;
			this.subquery = subquery;
			this.function = function;
		}

		public object Clone()
		{
			// The copy gets the same joinClause, parent, subquery and function references, not
			// clones of them. emptyNode is carried over too.
			TableRef copy = new TableRef(this.database, this.schema, this.tableName, this.alias, this.joinClause, this.parent, this.subquery, this.function);
			copy.emptyNode = this.emptyNode;
			object ret = copy;
			return ret;
		}

		public string GetDatabase()
		{
			string ret = this.database;
			return ret;
		}

		public string GetSchema()
		{
			string ret = this.schema;
			return ret;
		}

		public string GetTableName()
		{
			string ret = this.tableName;
			return ret;
		}

		public string GetAlias()
		{
			string ret = this.alias;
			return ret;
		}

		public JoinClause GetOptions()
		{
			JoinClause ret = this.joinClause;
			return ret;
		}

		public TableRef GetParent()
		{
			TableRef ret = this.parent;
			return ret;
		}

		public SourceNode2 GetSubquery()
		{
			SourceNode2 ret = this.subquery;
			return ret;
		}

		public FunctionCall GetTableInfo()
		{
			FunctionCall ret = this.function;
			return ret;
		}

		public string GetFullName()
		{
			// '\0' means no quote characters, so each present part is written bare.
			string ret=this.BuildName('\0');
			return ret;
		}

		public string BuildName(char quote)
		{
			string ret = this.BuildQualifiedName(quote, quote);
			return ret;
		}

		/// <summary>
		/// Writes database, schema and table in that order, skipping any null part. A "." is
		/// written before schema or table only when stb.f() is positive. Each part is wrapped in
		/// openQuote and closeQuote unless that character is '\0'.
		/// </summary>
		public string BuildQualifiedName(char openQuote, char closeQuote)
		{
			TextBuilder stb = new TextBuilder();
			if (this.database != null)
			{
				if (openQuote != '\0')
				{
					stb.tx(openQuote);
				}
				stb.tx(this.database);
				if (closeQuote != '\0')
				{
					stb.tx(closeQuote);
				}
			}
			if (this.schema != null)
			{
				if (stb.f() > 0)
				{
					stb.tx(".");
				}
				if (openQuote != '\0')
				{
					stb.tx(openQuote);
				}
				stb.tx(this.schema);
				if (closeQuote != '\0')
				{
					stb.tx(closeQuote);
				}
			}
			if (this.tableName != null)
			{
				if (stb.f() > 0)
				{
					stb.tx(".");
				}
				if (openQuote != '\0')
				{
					stb.tx(openQuote);
				}
				stb.tx(this.tableName);
				if (closeQuote != '\0')
				{
					stb.tx(closeQuote);
				}
			}
			string ret = stb.ToString();
			return ret;
		}

		public string GetDisplayName()
		{
			string ret = this.GetTableName();
			// When IdentifierParser.E accepts the table name and an alias exists, the alias is
			// shown instead. Otherwise the table name is returned, even when it is null.
			if (IdentifierParser.E(ret))
			{
				if (this.alias != null)
				{
					ret = this.alias;
				}
			}
			return ret;
		}

		public TableRef GetRoot()
		{
			TableRef ret;
			// Follows parent links to the top of the chain first. Only at the top is a wrapped
			// subquery opened, and the search recurses into its primary table.
			if (this.parent != null) 
			{
				ret = this.parent.GetRoot();
			}
			else 
			{
				ret = this;
				if (this.subquery != null) 
				{
					TableRef first = this.subquery.GetTable();
					if (first != null) 
					{
						ret = first.GetRoot();
					}
				}
			}
			return ret;
		}

		public void Accept(IVisitor visitor)
		{
			visitor.Visit(this);
		}

		public bool HasSubquery()
		{
			bool ret = this.subquery != null;
			return ret;
		}

		public bool HasParent()
		{
			bool ret = this.parent != null;
			return ret;
		}

		public bool HasTableInfo()
		{
			bool ret = this.function != null;
			return ret;
		}

		public bool HasOptions()
		{
			bool ret = this.GetOptions() != null;
			return ret;
		}

		public bool NeedsAlias()
		{
			// True when there is an alias but no table name, or when both exist and NameUtil.TE
			// reports them as different. False whenever the alias is null.
			bool ret = this.GetTableName() == null && this.GetAlias() != null;
			ret = ret || (this.GetTableName() != null && this.GetAlias() != null && !NameUtil.TE(this.GetTableName(), this.GetAlias()));
			return ret;
		}
	}

	internal class EmptyNode
	{
		public EmptyNode()
		{
		}
	}

	/// <summary>
	/// Immutable token of the SQL tokenizer. Equality and hashing use the text and the kind, and
	/// the static instances are shared constants for common tokens.
	/// </summary>
	internal sealed class Token
	{
		/*
		 *  Class Members
		 */
		public static Token EmptyToken = new Token("", TokenType.Identifier);
		public static Token NullToken = new Token("NULL", TokenType.NULL);
		public static Token ParameterToken=new Token("?",TokenType.Parameter);
		public static Token OpenBraceToken = new Token("{", TokenType.LBRACE);
		public static Token CloseBraceToken = new Token("}", TokenType.RBRACE);
		public static Token OpenParenToken = new Token("(", TokenType.LPAREN);
		public static Token CloseParenToken = new Token(")", TokenType.RPAREN);
		public static Token DotToken = new Token(".", TokenType.DOT);

		/*
		 *  Instance Members
		 */
		public readonly TokenType Kind;

		public readonly string Text;

		public readonly bool IsQuoted;

		/*
		 *  Constructors
		 */
		public Token(string text, TokenType kind) : this(text, false, kind) 
		{
		}

		public Token(string text, bool quoted, TokenType kind)
		{
			this.Kind = kind;
			this.Text = text;
			this.IsQuoted = quoted;
		}

		/*
		 *  Condition Methods
		 */
		public bool IsEmpty()
		{
			// Compared through Equals(object), so a token counts as empty only when its kind is
			// Identifier and ColumnDefinitionBuilder.W accepts its text against the empty string.
			bool ret = this.Equals((object)EmptyToken);
			return ret;
		}

		/*
		 *  Instance Methods
		 */
		public override string ToString()
		{
			string ret = this.Text;
			return ret;
		}

		public bool MatchesKeyword(string keyword)
		{
			bool ret;
			// Only unquoted identifier tokens can match a keyword. Quoted identifiers and every
			// other kind always return false.
			if (this.Kind != TokenType.Identifier)
			{
				ret = false;
			}
			else if (this.IsQuoted)
			{
				ret = false;
			}
			else
			{
				ret = ColumnDefinitionBuilder.W(Text, keyword);
			}
			return ret;
		}

		public override int GetHashCode()
		{
			// Combines kind and lower-cased text with the 7 and 97 multipliers. Text must be
			// non-null, and tokens that differ only in letter case hash alike.
			int ret = 7;
			ret = 97 * ret + this.Kind.GetHashCode();
			ret = 97 * ret + this.Text.ToLower().GetHashCode();
			return ret;
		}

		public override bool Equals(object o)
		{
			Token other;
			string text;
			bool ret;
			if (o is Token)
			{
				other = (Token)o;
				// Against another Token, both the kind and the text test must pass. Against a
				// string, only the text is compared. Any other object, including null, gives
				// false.
				ret = ColumnDefinitionBuilder.W(this.Text, other.Text) && other.Kind == this.Kind;
			}
			else if (o is string)
			{
				text = (string)o;
				ret = ColumnDefinitionBuilder.W(this.Text, text);
			}
			else
			{
				ret = false;
			}
			return ret;
		}
	}

	/// <summary>
	/// Parser-facing wrapper around one SqlTokenizer built from the input text. Each method
	/// forwards to a single tokenizer call, so all reads, peeks and position changes act on the
	/// same tokenizer.
	/// </summary>
	internal sealed class IdentifierInput
	{
		/*
		 *  Class Members
		 */
		public static string Format(SqlValue value, SqlDialect dialect)
		{
			string ret = SqlTokenizer.C(value, dialect);
			return ret;
		}

		/*
		 *  Instance Members
		 */
		private readonly SqlTokenizer tokenizer;

		/*
		 *  Constructors
		 */
		public IdentifierInput(string text)
		{
			this.tokenizer = new SqlTokenizer(text);
		}

		/*
		 *  Instance Methods
		 */
		public bool HasMoreTokens()
		{
			bool ret = this.tokenizer.yi();
			return ret;
		}

		public Token PeekToken()
		{
			Token ret = this.tokenizer.r();
			return ret;
		}

		public Token ReadToken()
		{
			Token ret = this.tokenizer.G();
			return ret;
		}

		public Token PeekSecondToken()
		{
			Token ret = this.tokenizer.j();
			return ret;
		}

		public System.Exception CreateError(string message)
		{
			// Only builds the exception. Callers must throw it themselves, as in throw
			// input.CreateError(...).
			System.Exception ret = this.tokenizer.v(message);
			return ret;
		}

		public void ExpectToken(string expected)
		{
			this.tokenizer.Y(expected);
		}

		public void RequireToken(string expected)
		{
			this.tokenizer.N(expected);
		}

		public int GetPosition()
		{
			int ret = this.tokenizer.q();
			return ret;
		}

		public void SetPosition(int position)
		{
			this.tokenizer.D(position);
		}

		public Token ReadRawToken()
		{
			Token ret = this.tokenizer.N();
			return ret;
		}

		public string ReadRawText()
		{
			string ret = this.tokenizer.D();
			return ret;
		}

		public string ReadRawRemainder()
		{
			string ret = this.tokenizer.v();
			return ret;
		}

		public void SkipStatement()
		{
			this.tokenizer.T();
		}
	}

	/// <summary>
	/// Pairs a kind code, FirstKind (1) or SecondKind (2), with a list of column definitions.
	/// </summary>
	internal class ItemGroup
	{
		/*
		 *  Instance Members
		 */
		private readonly int kind;

		private readonly Collection<ColumnDefinition> items;

		/*
		 *  Class Members
		 */
		public static readonly int FirstKind = 1;

		public static readonly int SecondKind = 2;

		/*
		 *  Constructors
		 */
		public ItemGroup(int kind) : this(kind, new Collection<ColumnDefinition>())
		{
		}

		public ItemGroup(int kind, Collection<ColumnDefinition> items) {

			this.kind = kind;
			this.items = items;
		}

		/*
		 *  Instance Methods
		 */
		public int GetSize()
		{
			// Returns the kind code, not the number of items. Use GetItems().GetCount() for the
			// item count.
			int ret = this.kind;
			return ret;
		}

		public Collection<ColumnDefinition> GetItems()
		{
			Collection<ColumnDefinition> ret = this.items;
			return ret;
		}
	}

	/// <summary>
	/// Statement parsed from the input: a table name, an optional SET, then either a parenthesized
	/// column list with an optional "=" and a source query, or comma-separated name = value
	/// assignments with an optional FROM list. After the assignments, a condition and a trailing
	/// part are read by IdentifierParser.
	/// </summary>
	internal class QueryNode2 : CacheScope
	{
		/*
		 *  Instance Members
		 */
		private SourceNode2 sourceQuery;

		private Collection<ColumnDefinition> columns;

		private JoinBase condition;

		private Collection<TableRef> fromTables=new Collection<TableRef>();
		/*
		 *  Constructors
		 */
		public QueryNode2(DialectOptions options) : base(options) 
		{
		}

		public QueryNode2(IdentifierInput input, DialectOptions options) : base(options)
		{
			 // The first token is consumed unchecked, and the table name is read next.
			 input.ReadToken();
			this.ParseTableName(input);
			 Token token = input.PeekToken();
			// SET is optional. When it is present it is consumed and the token after it is peeked
			// instead.
			if (token.Equals("SET"))
			{
				 input.ReadToken();
				token = input.PeekToken();
			}
			if (token.Equals("("))
			{
				 input.ReadToken();
				this.columns = IdentifierParser.B(input, this);
				 input.RequireToken(Token.CloseParenToken.Text);
				if (input.PeekToken().Equals("="))
				{
					input.ReadToken();
				}
				// A source query is read only when IdentifierParser.C returns true. In this branch
				// no condition is parsed.
				if (IdentifierParser.C(input))
				{
					this.sourceQuery = IdentifierParser.r(input, options);
					// Target and source column counts must be equal. For example, two target
					// columns against one source column raise "SQL column count does not match."
					if (this.sourceQuery.GetColumns().GetCount() != columns.GetCount())
					{
						throw input.CreateError(ErrorFactory2.M("SQL column count does not match.", new object[0]));
					}
					for (int i = 0; i < this.columns.GetCount(); i++)
					{
						// A "*" at the same position on either side is rejected. This error comes
						// from ErrorFactory2.Y rather than input.CreateError.
						if (columns.GetAt(i).GetName().Equals("*") || sourceQuery.GetColumns().GetAt(i).GetName().Equals("*"))
						{
							throw ErrorFactory2.Y("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
						}
					}
				}
			}
			else
			{
				 this.ParseAssignments(input);
				token = input.PeekToken();
				if(token.Equals("FROM"))
				{
					input.ReadToken();

					// A temporary SelectStatement is used only so IdentifierParser.Ne can parse
					// the FROM list into its sources. Those sources become fromTables, and the
					// statement itself is discarded.
					SelectStatement fromClause=new SelectStatement(null);
					IdentifierParser.Ne(fromClause,input);
					this.fromTables=fromClause.GetSources();
				}
				this.condition = IdentifierParser.I(input, this);
				 IdentifierParser.j(this, input);
			}
		}
		/*
		 *  Traversable Methods
		 */
		public override void Accept(IVisitor visitor)
		{
			visitor.Visit(this);
			// Columns are passed to visitor.Visit directly rather than through their own Accept.
			// columns must be non-null, and condition is visited even when it is null. sourceQuery
			// and fromTables are not traversed.
			Enumerator2<ColumnDefinition> columnEnumerator= columns.Enumerate();
			try 
			{
				while (columnEnumerator.MoveNext()) 
				{
					ColumnDefinition column= columnEnumerator.Current;
					visitor.Visit(column);
				}
			}
			finally
			{
				if (columnEnumerator != null)
				{
					((System.IDisposable)columnEnumerator).Dispose();
				}
			}

			visitor.Visit(this.condition);
		}
		/*
		 *  Relation Methods
		 */
		public override Collection<ColumnDefinition> GetColumns()
		{
			Collection<ColumnDefinition> ret;
			// Falls back to the base class columns when none were parsed or set.
			if (this.columns != null)
			{
				ret = this.columns;
			}
			else
			{
				ret = base.GetColumns();
			}
			return ret;
		}

		public override void SetColumns(Collection<ColumnDefinition> columns)
		{
			this.columns = columns;
		}

		public override JoinBase GetOwner()
		{
			JoinBase ret = this.condition;
			return ret;
		}

		public override void ApplyOwner(JoinBase condition)
		{
			this.condition = condition;
		}

		/// <summary>
		/// Same rule as SelectStatement.ApplyDefaults: a new condition is AND-ed onto any existing
		/// one.
		/// </summary>
		public override void ApplyDefaults(JoinBase condition)
		{
			if (this.condition == null)
			{
				this.condition = condition;
			}
			else
			{
				this.condition = new LogicalExpression(this.condition, LogicalKind.AND, condition);
			}
		}

		public SourceNode2 GetDatabase()
		{
			SourceNode2 ret = this.sourceQuery;
			return ret;
		}

		public Collection<TableRef> GetTableRefs()
		{
			Collection<TableRef> ret = this.fromTables;
			return ret;
		}

		/*
		 *  Object Method
		 */
		public override object Clone()
		{
			QueryNode2 ret = new QueryNode2((DialectOptions)null);
			ret.CopyFrom(this);
			return ret;
		}

		protected override void CopyFrom(CacheScope node)
		{
			base.CopyFrom(node);
			QueryNode2 other = (QueryNode2)node;
			sourceQuery = ((other.sourceQuery == null) ? null : (SourceNode2)other.sourceQuery.Clone());
			columns = ((other.columns == null) ? null : (Collection<ColumnDefinition>)other.columns.Clone());
			condition = ((other.condition == null) ? null : (JoinBase)other.condition.Clone());
			// fromTables is cloned without a null check, so it must be non-null on the source.
			fromTables = (Collection<TableRef>)other.fromTables.Clone();
		}

		private void ParseTableName(IdentifierInput input)
		{
				 // IdentifierParser.H returns at least three parts, used as database, schema and
				 // table. When NameUtil.qp holds for the table part, parsing stops with an "ended
				 // prematurely" error.
				 string[] parts = IdentifierParser.H(input, database);
				if (NameUtil.qp(parts[2]))
				{
					throw input.CreateError(ErrorFactory2.M("Expected table name but statement ended prematurely.", new object[0]));
				}
				this.tableName = parts[2];
				// The alias is set to the table name.
				this.table = new TableRef(parts[0], parts[1], this.tableName, this.tableName);
			}

		private void ParseAssignments(IdentifierInput input)
		{
			this.columns = new Collection<ColumnDefinition>();
			// Each pass reads a name token, requires "=", reads a value and stores it as a
			// SourceMapping. For example, a = 1, b = 2 WHERE ... yields two mappings, and the loop
			// stops at WHERE without consuming it.
			while (true)
			{
				string name = input.ReadToken().Text;
				input.RequireToken("=");
				TableSource value = IdentifierParser.f(input, this);
				SourceMapping mapping = new SourceMapping(name, value);
				this.columns.Add(mapping);
				Token token = input.PeekToken();
				if (token.Equals(","))
				{
					input.ReadToken();
				}
				else
				{
					break;
				}
			}
		}
	}

	internal class UpsertStatement : KeywordStatement
	{
		/*
		 *  Constructors
		 */
		public UpsertStatement(IdentifierInput input, DialectOptions options) : base(input, options)
		{
			// The base constructor reads the input first. Only afterwards is the inherited field J
			// set to "UPSERT".
			this.J = "UPSERT";
		}
	}

	internal sealed class PlainCopyRule : CopyRule
	{
		/*
		 *  CopyRule Methods
		 */
		public TableRef CopyReference(TableRef table)
		{
			// The copy keeps database, schema and table name but drops the alias, which the
			// three-argument constructor sets to the table name.
			TableRef ret = new TableRef(table.GetDatabase(), table.GetSchema(), table.GetTableName());
			return ret;
		}

		public bool ShouldCopy(TableRef table, TableRole role)
		{
			// Allows subqueries, nested joins and joins. Plain tables are copied only when
			// IdentifierParser.E accepts the table name.
			bool ret = TableRole.Subquery == role || role == TableRole.NestedJoin || TableRole.Join == role || (TableRole.Table == role  && IdentifierParser.E(table.GetTableName()));
			return ret;
		}
	}

	internal sealed class FullCopyRule : CopyRule
	{
		/*
		 *  CopyRule Methods
		 */
		public TableRef CopyReference(TableRef table)
		{
			// Unlike PlainCopyRule, the alias is kept in the copy.
			TableRef ret = new TableRef(table.GetDatabase(), table.GetSchema(), table.GetTableName(), table.GetAlias());
			return ret;
		}

		public bool ShouldCopy(TableRef table, TableRole role)
		{
			// Every role is accepted, so nested subqueries, parents, the table itself and join
			// chains are all collected.
			bool ret = true;
			return ret;
		}
	}

	internal sealed class NonDerivedCopyRule : CopyRule
	{
		/*
		 *  CopyRule Methods
		 */
		public TableRef CopyReference(TableRef table)
		{
			TableRef ret = new TableRef(table.GetDatabase(), table.GetSchema(), table.GetTableName(), table.GetAlias());
			return ret;
		}

		public bool ShouldCopy(TableRef table, TableRole role)
		{
			// Accepts every role except Join, so tables reached only through a TableRef's join
			// clause are not followed.
			bool ret= TableRole.Join != role;
			return ret;
		}
	}

	/// <summary>
	/// Visitor that adds copies of the TableRefs it visits to a collection shared with the caller.
	/// The rule chooses which roles are copied and how each copy is made.
	/// </summary>
	internal sealed class TableCollector : IVisitor
	{
		/*
		 *  Instance Members
		 */
		private readonly Collection<TableRef> tables;

		private readonly CopyRule rule;

		/*
		 *  Constructors
		 */
		public TableCollector(Collection<TableRef> tables, CopyRule rule)
		{
			this.tables = tables;
			this.rule = rule;
		}

		/*
		 *  IVisitor Methods
		 */
		public void Visit(TableRef table)
		{
			// Subquery and parent branches are exclusive, and a subquery takes precedence. Either
			// way the nested tables are gathered by a new collector with FullCopyRule, so the
			// outer rule does not filter them. Any exception is wrapped in DataAccessException.
			if (table.HasSubquery() && this.rule.ShouldCopy(table, TableRole.Subquery))
			{
				SourceNode2 subquery = table.GetSubquery();
				Collection<TableRef> nestedTables = new Collection<TableRef>();
				TableCollector collector = new TableCollector(nestedTables, new FullCopyRule());
				try
				{
					subquery.Accept(collector);
				}
				catch (System.Exception ex)
				{
					throw new DataAccessException("TableCollector", NameUtil.Ag(ex));
				}
				// Nested tables are appended before the wrapping reference itself, which may be
				// added below.
				this.tables.AddAll(nestedTables);
			}
			else
			{
				if (table.HasParent() && this.rule.ShouldCopy(table, TableRole.NestedJoin))
				{
					TableRef parent = table.GetParent();
					Collection<TableRef> nestedTables = new Collection<TableRef>();
					TableCollector collector = new TableCollector(nestedTables, new FullCopyRule());
					try
					{
						parent.Accept(collector);
					}
					catch (System.Exception ex)
					{
						throw new DataAccessException("TableCollector", NameUtil.Ag(ex));
					}
					this.tables.AddAll(nestedTables);
				}
			}
			// The visited reference is copied after its nested tables. With FullCopyRule this also
			// adds the NESTED_QUERY or NESTED_JOIN wrappers themselves.
			if (this.rule.ShouldCopy(table, TableRole.Table))
			{
				this.tables.Add(this.rule.CopyReference(table));
			}
			if (table.HasOptions() && this.rule.ShouldCopy(table, TableRole.Join))
			{
				JoinClause join = table.GetOptions();
				TableRef joinedTable = join.l();
				// Follows the join chain by recursion, so each joined table is visited under the
				// same rule.
				this.Visit(joinedTable);
			}
		}

		/// <summary>
		/// Statements and columns add nothing here. Only TableRef visits and the subqueries of
		/// InnerJoin or OuterJoin conditions contribute tables.
		/// </summary>
		public void Visit(CacheScope node)
		{
		}

		public void Visit(ColumnDefinition column)
		{
		}

		public void Visit(JoinBase condition)
		{
			// Only InnerJoin and OuterJoin conditions are examined. Their subquery is visited with
			// this same collector and rule, not with a FullCopyRule collector as in the TableRef
			// case. Exceptions are wrapped in DataAccessException.
			if (condition is InnerJoin)
			{
				SourceNode2 subquery = ((InnerJoin)condition).q();
				try
				{
					subquery.Accept(this);
				}
				catch (System.Exception ex)
				{
					throw new DataAccessException("TableCollector", NameUtil.Ag(ex));
				}
			}
			else
			{
				if (condition is OuterJoin)
				{
					SourceNode2 subquery = ((OuterJoin)condition).l();
					try
					{
						subquery.Accept(this);
					}
					catch (System.Exception ex)
					{
						throw new DataAccessException("TableCollector", NameUtil.Ag(ex));
					}
				}
			}
		}
	}
}
