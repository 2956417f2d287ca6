/*
 * Defines the expression nodes a query tree uses for columns, literals, parameters, subqueries,
 * ordering/grouping and NOT, plus small keyed collections used by the resolver. QueryTerm is the
 * shared base: the constructor records where a term came from, Bind turns a literal or parameter
 * into a value and ColumnInfo metadata, and Evaluate returns that value or reads the term's
 * ordinal slot from the current row. SubqueryTerm and CorrelatedQuery run a nested query through
 * ExecModelBase. CorrelatedQuery first pushes the outer row's column values into a parameter
 * cache. OrderingTerm builds its CompositeCondition lazily and needs ReplaceNode to run before
 * Bind, Evaluate or GetChildren. Most query-flag getters fall back to the parent node, and return
 * false when there is none.
 */
using System;
using System.Collections.Generic;

namespace DataProvider
{
	internal abstract class QueryTerm : IColumnPredicate, ChildNode, INode, IObjectSink, IListItem
	{
		/// <summary>
		/// Used as both the table name and the column name of every ConstantColumnTerm, so
		/// constants share one pseudo-table. It is a mutable public static, so changing it affects
		/// every term created afterwards.
		/// </summary>
		public static string ConstantPrefix = "@Const@";

		private INode parent;

		/// <summary>
		/// Holds the value that Bind computes for resolvable terms, or the value that Evaluate last
		/// read from a row. It stays null until then, and GetRawValue reads through it without a
		/// check.
		/// </summary>
		private IListItem value;

		/// <summary>
		/// The expression this term resolves. IsResolvable tests only that it is non-null, and
		/// IsSimple decides from it whether Bind takes the parameter path.
		/// </summary>
		private TableSource source;

		private string label;

		private string qualifier;

		private string name;

		private TableRef definition;

		/// <summary>
		/// Slot in the row that Evaluate reads. Any value below 0 means the term is not yet placed
		/// in a row.
		/// </summary>
		private int ordinal = -1;

		private int index = -1;

		private int rank = -1;

		private ColumnInfo metadata;

		/// <summary>
		/// Set at the end of Bind so later calls return at once. Derive's copy starts unbound and
		/// binds again.
		/// </summary>
		private bool bound = false;

		/// <summary>
		/// Compared by reference, not by Equals, in IsSourceOf and SubqueryTerm.CompareTo.
		/// </summary>
		private TableSource origin;

		private bool pseudoColumn = false;

		/// <summary>
		/// Nesting level assigned by Derive. ColumnTerm.Assign compares it to detect the same
		/// column declared twice at one level.
		/// </summary>
		private int depth = -1;

		private SelectResolver.ColumnMap.ColumnEntry context;

		public abstract void Assign(IColumnPredicate p0);

		public abstract TextBuilder AppendSql(TextBuilder p0);

		/// <summary>
		/// Note the argument order: b is the origin and d is the source. When no name is given, the
		/// name is taken from the definition's M(), and stays null if there is no definition
		/// either.
		/// </summary>
		protected QueryTerm(TableSource b, TableSource d, string e, TableRef f, string g, string i, INode j)
		{
			this.source = d;
			this.origin = b;
			this.label = e;
			this.definition = f;
			this.qualifier = g;
			this.name = (i == null) ? ((f == null) ? null : f.M()) : i;
			this.parent = j;
		}

		/// <summary>
		/// Clones through the subclass's CreateCopy, then copies the runtime slots (value, index,
		/// rank, ordinal, origin) and stamps the new depth and context. Metadata and the bound flag
		/// are not copied, so the copy resolves itself again on its next Bind.
		/// </summary>
		public IColumnPredicate Derive(int b, SelectResolver.ColumnMap.ColumnEntry d)
		{
			QueryTerm queryTerm = this.CreateCopy();
			queryTerm.value = this.value;
			queryTerm.index = this.index;
			queryTerm.rank = this.rank;
			queryTerm.ordinal = this.ordinal;
			queryTerm.origin = this.origin;
			queryTerm.depth = b;
			queryTerm.context = d;
			IColumnPredicate result = queryTerm;
			return result;
		}

		protected abstract QueryTerm CreateCopy();

		private ColumnInfo CreateColumnInfo(string b, int d, int e)
		{
			ColumnInfo result = new ColumnInfo("", "", b, this.GetQualifier(), d, e);
			return result;
		}

		public void Track(object b)
		{
		}

		public bool IsSourceOf(object b)
		{
			bool result = b != null && (object)this.origin == b;
			return result;
		}

		/// <summary>
		/// Returns true as soon as any element is this term's origin by reference. A null list
		/// gives false, and so does an empty one.
		/// </summary>
		public bool ContainsSource(ItemList<object> b)
		{
			bool result;
			if (b == null)
			{
				result = false;
			}
			else
			{
				Cursor<object> cursor = b.u();
				try
				{
					while (cursor.MoveNext())
					{
						object current = cursor.get_Current();
						if (this.IsSourceOf(current))
						{
							result = true;
							return result;
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable)cursor).Dispose();
					}
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// When this is true, Bind casts the source to BindingExpression and resolves it as a query
		/// parameter rather than as a literal.
		/// </summary>
		public bool IsSimple()
		{
			bool result = IdentifierParser.j(this.source);
			return result;
		}

		public TableSource GetOrigin()
		{
			TableSource result = this.origin;
			return result;
		}

		public void SetParent(INode b)
		{
			this.parent = b;
		}

		protected void SetLabel(string b)
		{
			this.label = b;
		}

		/// <summary>
		/// The definition is always replaced, but the name changes only when the new definition
		/// supplies a non-empty M(). Passing null therefore keeps the old name.
		/// </summary>
		public void SetDefinition(TableRef b)
		{
			this.definition = b;
			if (b != null && b.M() != null && b.M().Length > 0)
			{
				this.name = b.M();
			}
		}

		public string GetLabel()
		{
			string result = this.label;
			return result;
		}

		public TableRef GetDefinition()
		{
			TableRef result = this.definition;
			return result;
		}

		public string GetQualifier()
		{
			string result = this.qualifier;
			return result;
		}

		public string GetName()
		{
			string result = this.name;
			return result;
		}

		public virtual bool IsDistinct()
		{
			bool result = this.GetParent() != null && this.GetParent().IsDistinct();
			return result;
		}

		public bool IsOuterJoined()
		{
			bool result = this.GetParent() != null && this.GetParent().IsOuterJoined();
			return result;
		}

		public bool IsCorrelated()
		{
			bool result = this.GetParent() != null && this.GetParent().IsCorrelated();
			return result;
		}

		public virtual bool IsResolvable()
		{
			bool result = this.source != null;
			return result;
		}

		public bool IsGrouped()
		{
			bool result = this.GetParent() != null && this.GetParent().IsGrouped();
			return result;
		}

		public bool HasOrderBy()
		{
			bool result = this.GetParent() != null && this.GetParent().HasOrderBy();
			return result;
		}

		public bool IsDescending()
		{
			bool result = this.GetParent() != null && this.GetParent().IsDescending();
			return result;
		}

		public INode GetParent()
		{
			INode result = this.parent;
			return result;
		}

		public object GetRawValue()
		{
			object result = this.value.GetRawValue();
			return result;
		}

		public void SetRawValue(object b)
		{
		}

		/// <summary>
		/// Throws when the list has no parameters or no name matches. Both the requested name and
		/// each declared name get the same leading '@' or '?' handling before NameUtil.X compares
		/// them, so the two forms can match. A lone "?" is left as it is. The name must be
		/// non-empty, because its first character is read.
		/// </summary>
		private QueryParameter FindParameter(string b, ColumnList d)
		{
			QueryParameters parameters = d.GetIndexes();
			if (parameters == null || parameters.get_Count() == 0)
			{
				throw new Exception("Parameters not assigned");
			}
			if (b[0] == '@' || (b[0] == '?' && b.Length > 1))
			{
				b = ColumnDefinitionBuilder.E(b, 1);
			}
			Enumerator2<QueryParameter> enumerator = parameters.K();
			QueryParameter result;
			try
			{
				while (enumerator.MoveNext())
				{
					QueryParameter current = enumerator.get_Current();
					string text = current.N();
					if (text[0] == '@' || (text[0] == '?' && text.Length > 1))
					{
						text = ColumnDefinitionBuilder.E(text, 1);
					}
					if (NameUtil.X(b, text))
					{
						result = current;
						return result;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			throw new Exception("Parameter '" + b + "' not found");
		}

		public void ClearRawValue(object b)
		{
		}

		/// <summary>
		/// Runs at most once per instance. Unresolvable terms only get the pseudo-column check
		/// here; they get their value later in Evaluate.
		/// </summary>
		public virtual void Bind(ITreeContext b)
		{
			if (this.bound)
			{
				return;
			}
			if (this.IsResolvable())
			{
				if (this.IsSimple())
				{
					// A parameter needs a context, because its declaration is looked up through
					// the schema accessor. The metadata length is the length of the value's text
					// form.
					BindingExpression binding = (BindingExpression)this.source;
					string text = binding.M();
					QueryParameter parameter = this.FindParameter(text, b.GetSchemaAccessor());
					this.value = new RowMarkers(parameter.B(), parameter.u(), parameter.T());
					string text2 = this.value.ToString();
					this.metadata = this.CreateColumnInfo(parameter.N(), parameter.T(), text2.Length);
				}
				else
				{
					// For a literal, the value is built according to its ValueKind. A null raw
					// value stays null inside the RowMarkers, and the Null kind reuses the shared
					// RowMarkers.d.
					SqlValue sqlValue = this.source.im();
					string text3 = sqlValue.GetText("<null>");
					if (sqlValue.GetValueKind() == ValueKind.Double)
					{
						this.value = new RowMarkers((sqlValue.GetRawValue() == null) ? null : (object)sqlValue.GetBool(false), text3);
					}
					else
					{
						if (sqlValue.GetValueKind() == ValueKind.String)
						{
							this.value = new RowMarkers((object)((sqlValue.GetRawValue() == null) ? null : sqlValue.GetCachedNode(null)), text3);
						}
						else
						{
							if (sqlValue.GetValueKind() == ValueKind.Integer)
							{
								this.value = new RowMarkers((sqlValue.GetRawValue() == null) ? null : sqlValue.GetObject(0.0), text3);
							}
							else
							{
								if (sqlValue.GetValueKind() == ValueKind.Null)
								{
									this.value = RowMarkers.d;
								}
								else
								{
									if (sqlValue.GetValueKind() == ValueKind.Bool)
									{
										this.value = new RowMarkers((object)sqlValue.GetText(null), text3);
									}
									else
									{
										this.value = new RowMarkers(sqlValue.GetRawValue(), text3);
									}
								}
							}
						}
					}
					string text5;
					// The metadata label is the qualifier, or the literal's own text when the
					// qualifier is empty. For example, an unaliased literal 42 gets the label "42"
					// with length 2.
					string text4 = text5 = this.GetQualifier();
					if (text5 == null || text5.Length == 0)
					{
						text4 = text3;
					}
					this.metadata = this.CreateColumnInfo(text4, sqlValue.GetTypeCode(), text3.Length);
				}
			}
			// The pseudo flag is sticky: once set by SetPseudo or by an earlier Bind, it stays
			// true even if the metadata property is absent.
			this.pseudoColumn = (this.pseudoColumn || (this.metadata != null && NameUtil.X(this.metadata.Y("ISPSEUDOCOLUMN"), "true")));
			this.bound = true;
		}

		/// <summary>
		/// A pseudo-column with no ordinal, or an unresolvable term with no ordinal, yields
		/// RowMarkers.d. An unresolvable term with an ordinal overwrites value with that slot of
		/// the row. A resolvable term returns its bound value unchanged.
		/// </summary>
		public virtual IListItem Evaluate(IChildList b)
		{
			IListItem result;
			if (this.IsPseudoColumn() && this.ordinal < 0)
			{
				result = RowMarkers.d;
				return result;
			}
			if (!this.IsResolvable())
			{
				if (this.ordinal < 0)
				{
					result = RowMarkers.d;
					return result;
				}
				this.value = b.iJ(this.ordinal);
			}
			result = this.value;
			return result;
		}

		public virtual IListItem Lookup(IChildList b)
		{
			// Returns null instead of throwing when the index is unset, the list is null, or the
			// index is past its end.
			IListItem result = (this.index < 0 || b == null || b.Count <= this.index) ? null : b.iJ(this.index);
			return result;
		}

		public virtual int CompareTo(IListItem b)
		{
			// A null value sorts before any item and a null argument sorts after; two nulls are
			// equal. The extreme constants are returned as they are, not normalised to -1 or 1.
			int result = (this.value == null) ? ((b == null) ? 0 : -2147483647) : ((b == null) ? 2147483647 : this.value.CompareTo(b));
			return result;
		}

		public void SetOrdinal(int b)
		{
			this.ordinal = b;
		}

		public int GetOrdinal()
		{
			int result = this.ordinal;
			return result;
		}

		public void SetIndex(int b)
		{
			this.index = b;
		}

		public int GetIndex()
		{
			int result = this.index;
			return result;
		}

		/// <summary>
		/// Rank is stored on the topmost node: a term with a parent forwards the call, so its own
		/// rank field keeps its earlier value.
		/// </summary>
		public void SetRank(int b)
		{
			if (this.GetParent() != null)
			{
				this.GetParent().SetRank(b);
			}
			else
			{
				this.rank = b;
			}
		}

		public int GetRank()
		{
			int result = this.rank;
			return result;
		}

		public bool IsNull()
		{
			bool result = this.value == null || this.value.IsNull();
			return result;
		}

		public int GetTypeCode()
		{
			int result = (this.value == null) ? ValueFactory.yh.h.q() : this.value.GetTypeCode();
			return result;
		}

		public int GetScale()
		{
			// -99 marks "no value yet" when the term has not been bound or evaluated.
			int result = (this.value == null) ? -99 : this.value.GetScale();
			return result;
		}

		public virtual void ReplaceNode(ChildNode b, ChildNode d)
		{
		}

		public virtual ItemList<ChildNode> GetChildren()
		{
			ItemList<ChildNode> result = null;
			return result;
		}

		/// <summary>
		/// Simple (parameter) terms are never equivalent to anything. A resolvable term matches an
		/// unresolvable one never. Two resolvable terms are bound and compared by value. Two column
		/// references must match on label and on definition name before the final TEX.A check.
		/// </summary>
		public bool IsEquivalentTo(INode b)
		{
			bool result;
			if (b is IColumnPredicate)
			{
				IColumnPredicate predicate = (IColumnPredicate)b;
				if (this.IsSimple() || predicate.IsSimple())
				{
					result = false;
					return result;
				}
				if (this.IsResolvable() ^ predicate.IsResolvable())
				{
					result = false;
					return result;
				}
				if (this.IsResolvable())
				{
					// Simple terms have already returned, so this Bind(null) does not reach the
					// parameter path, which needs a context.
					this.Bind(null);
					predicate.Bind(null);
					result = (this.CompareTo(predicate) == 0);
					return result;
				}
				// Both terms must have a definition here, because its M() is read without a null
				// check.
				if (!NameUtil.X(this.GetLabel(), predicate.GetLabel()) || !NameUtil.X(this.GetDefinition().M(), predicate.GetDefinition().M()))
				{
					result = false;
					return result;
				}
			}
			else
			{
				if (!NameUtil.X(this.GetFullLabel(), b.GetFullLabel()))
				{
					result = false;
					return result;
				}
			}
			result = TEX.A(this, b);
			return result;
		}

		public string GetFullLabel()
		{
			string result = this.GetLabel();
			return result;
		}

		public TableSource GetSource()
		{
			TableSource result = this.source;
			return result;
		}

		public INode[] AsArray()
		{
			INode[] result;
			INode[] result2 = new INode[]
			{
				this
			};
			result = result2;
			return result;
		}

		public virtual ColumnInfo CreateMetadata(int b)
		{
			ColumnInfo result = new ColumnInfo(b, this.metadata);
			return result;
		}

		/// <summary>
		/// A "*" label is replaced by the concrete column's label and qualifier. The ordinal is
		/// always taken from b. Metadata is rebuilt from d, but label and qualifier come from this
		/// term, and source and name come from d only for the CG subtype.
		/// </summary>
		public void ApplyMetadata(int b, ColumnInfo d)
		{
			if (NameUtil.X(this.GetLabel(), "*"))
			{
				this.label = d.X();
				this.qualifier = d.C();
			}
			this.ordinal = b;
			string sourceText;
			string nameText;
			if (this is SourceNodeBuilder.CG)
			{
				sourceText = d.I();
				nameText = d.G();
			}
			else
			{
				sourceText = this.GetDefinition().A();
				nameText = this.GetName();
			}
			this.metadata = new ColumnInfo(d.Y(), d.H(), d.T(), d.l(), sourceText, nameText, this.GetFullLabel(), this.GetQualifier(), d.p(), d.f(), d.j(), d.v(), d.N(), d.W(), d.z(), d.bY(), d.bb(), d.bH(), d.bT(), d.be(), d.bl(), d.bI(), d.bG());
		}

		public virtual bool IsPseudoColumn()
		{
			return this.pseudoColumn;
		}

		protected void SetPseudo(bool b)
		{
			this.pseudoColumn = b;
		}

		public virtual bool IsAggregate()
		{
			bool result = false;
			return result;
		}

		public int GetDepth()
		{
			int result = this.depth;
			return result;
		}

		protected void SetDepth(int b)
		{
			this.depth = b;
		}

		public SelectResolver.ColumnMap.ColumnEntry GetContext()
		{
			SelectResolver.ColumnMap.ColumnEntry result = this.context;
			return result;
		}
	}
	internal class ColumnTerm : QueryTerm
	{
		/// <summary>
		/// Marks the term as a pseudo-column when the referenced column's metadata says
		/// ISPSEUDOCOLUMN is "true". Missing references or metadata leave the flag false.
		/// </summary>
		public ColumnTerm(ColumnDefinition b, INode d, TableRef e) : this((TableSource)b, b.@in(), b.A(), e, b.W(), null, d)
		{
			ColumnRef columnRef = b.X();
			if (columnRef != null)
			{
				ColumnInfo columnInfo = columnRef.W();
				if (columnInfo != null)
				{
					this.SetPseudo(NameUtil.X(columnInfo.Y("ISPSEUDOCOLUMN"), "true"));
				}
			}
		}

		/// <summary>
		/// Copy constructor used by CreateCopy. It carries over identity, index, rank and the
		/// pseudo flag, but not the bound value or metadata.
		/// </summary>
		protected ColumnTerm(IColumnPredicate b) : this(b.GetOrigin(), b.GetSource(), b.GetLabel(), b.GetDefinition(), b.GetQualifier(), b.GetName(), b.GetParent())
		{
			this.SetIndex(b.GetIndex());
			this.SetRank(b.GetRank());
			this.SetPseudo(b.IsPseudoColumn());
		}

		protected ColumnTerm(TableSource b, TableSource d, string e, TableRef f, string g, string i, INode j) : base(b, d, e, f, g, i, j)
		{
		}

		/// <summary>
		/// A distinct incoming predicate is ignored. One at the same depth as this term raises a
		/// duplicate-column error. Otherwise this term takes on the other's depth, label and
		/// definition.
		/// </summary>
		public override void Assign(IColumnPredicate b)
		{
			if (b.IsDistinct())
			{
				return;
			}
			if (this.GetDepth() == b.GetDepth())
			{
				SelectResolver.ThrowDuplicateColumn(this.GetLabel(), this.GetDefinition());
			}
			this.SetDepth(b.GetDepth());
			this.SetLabel(b.GetLabel());
			this.SetDefinition(b.GetDefinition());
		}

		protected override QueryTerm CreateCopy()
		{
			QueryTerm result = new ColumnTerm(this);
			return result;
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"<",
				this.GetLabel(),
				":",
				this.GetDefinition(),
				":",
				this.GetName(),
				">"
			});
		}

		/// <summary>
		/// Renders "[name].[label]" unless NameUtil.C rejects the name; then only "[label]" is
		/// written. Each part is passed through SqlBuilder2.Y with the bracket pair before it is
		/// wrapped.
		/// </summary>
		public override TextBuilder AppendSql(TextBuilder b)
		{
			if (!NameUtil.C(this.GetName()))
			{
				b = ColumnTerm.AppendBracketed(b, this.GetName()).tx(".");
			}
			return ColumnTerm.AppendBracketed(b, this.GetLabel());
		}

		public static TextBuilder AppendBracketed(TextBuilder b, string d)
		{
			d = SqlBuilder2.Y(d, "[", "]");
			b.tx("[").tx(d).tx("]");
			return b;
		}
	}
	internal class ConstantColumnTerm : ColumnTerm
	{
		private static TableRef ConstantTable = new TableRef(QueryTerm.ConstantPrefix);

		internal ConstantColumnTerm(BindingExpression b, INode d, string e) : this((TableSource)b, d, e, e)
		{
		}

		/// <summary>
		/// Source and origin are the same expression, the table is the shared ConstantTable, and
		/// the qualifier repeats the label. A constant therefore labels its own metadata by that
		/// text.
		/// </summary>
		protected ConstantColumnTerm(TableSource b, INode d, string e, string f) : base(b, b, e, ConstantColumnTerm.ConstantTable, f, QueryTerm.ConstantPrefix, d)
		{
		}

		private ConstantColumnTerm(ConstantColumnTerm b) : base(b)
		{
		}

		protected override QueryTerm CreateCopy()
		{
			QueryTerm result = new ConstantColumnTerm(this);
			return result;
		}
	}
	internal abstract class SubqueryTerm : ConstantColumnTerm
	{
		private ColumnReference reference;

		private IDataSource dataSource;

		private ExecModelBase execModel;

		private IListItem cachedValue;

		private string alias;

		private bool cacheable;

		private ColumnList columnList;

		/// <summary>
		/// m decides whether Evaluate may reuse the first result across calls. The reference is
		/// kept to rebuild the nested query each time it runs.
		/// </summary>
		internal SubqueryTerm(ColumnReference b, string e, INode g, ExecModelBase i, IDataSource j, bool m) : base((TableSource)b, g, e, e)
		{
			this.reference = b;
			this.execModel = i;
			this.dataSource = j;
			this.alias = e;
			this.cacheable = m;
		}

		protected virtual string GetSqlText(ExpressionGroups b)
		{
			string result = SqlDialect2.CreateDefault().BuildColumnReference(this.reference);
			return result;
		}

		/// <summary>
		/// Registers every binding expression of the nested query as a QueryParameter in e. The
		/// base version returns no cache, and CorrelatedQuery overrides it to return one.
		/// </summary>
		protected virtual LockedQueryCache CollectColumns(SourceNode2 b, QueryParameters e)
		{
			Enumerator2<BindingExpression> enumerator = b.v().K();
			try
			{
				while (enumerator.MoveNext())
				{
					BindingExpression current = enumerator.get_Current();
					QueryParameter value = new QueryParameter(current.M(), current.T(), current.D());
					e.Add(value);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the cached result when present. Otherwise it collects parameters, executes the
		/// nested query, checks it through TryApply, and caches BuildResult's output. The cursor is
		/// closed in every case, including when the check throws.
		/// </summary>
		protected IListItem GetSubqueryValue(ExpressionGroups b)
		{
			IListItem result;
			if (this.cachedValue != null)
			{
				result = this.cachedValue;
				return result;
			}
			QueryParameters parameters = new QueryParameters();
			LockedQueryCache cache = this.CollectParameters(parameters);
			IRecordCursor cursor = null;
			try
			{
				SourceNode2 source = this.reference.A();
				cursor = this.execModel.ExecuteQuery(source, parameters, 0, b, cache);
				if (!this.CheckResult(cursor))
				{
					SqlDialect2 dialect = SqlDialect2.CreateDefault();
					string text = dialect.BuildTableReference(source);
					throw new Exception("Sub-query is wrong or not supported: " + text);
				}
				this.cachedValue = this.CreateResult(cursor);
				result = this.cachedValue;
			}
			finally
			{
				if (cursor != null)
				{
					cursor.Close();
				}
			}
			return result;
		}

		public override void ReplaceNode(ChildNode b, ChildNode e)
		{
		}

		public override ItemList<ChildNode> GetChildren()
		{
			ItemList<ChildNode> result = null;
			return result;
		}

		public override bool IsResolvable()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Two subquery terms are equal only when they share the same origin object. Every other
		/// case returns -1, including when b is null, so this never reports "greater".
		/// </summary>
		public override int CompareTo(IListItem b)
		{
			int result;
			try
			{
				result = ((b is SubqueryTerm && (object)this.GetOrigin() == (object)((SubqueryTerm)b).GetOrigin()) ? 0 : -1);
			}
			catch (Exception)
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Keeps the schema accessor so Evaluate can fetch clauses later. A null context leaves it
		/// unset, so Evaluate needs a prior Bind with a real context.
		/// </summary>
		public override void Bind(ITreeContext b)
		{
			if (b == null)
			{
				return;
			}
			this.columnList = b.GetSchemaAccessor();
		}

		/// <summary>
		/// A non-cacheable term drops its cached value first, so the nested query runs again on
		/// every call.
		/// </summary>
		public override IListItem Evaluate(IChildList b)
		{
			if (!this.cacheable)
			{
				this.cachedValue = null;
			}
			if (this.cachedValue == null)
			{
				this.cachedValue = this.GetSubqueryValue(this.columnList.GetClauses());
			}
			return this.cachedValue;
		}

		public override IListItem Lookup(IChildList b)
		{
			IListItem result = null;
			return result;
		}

		/// <summary>
		/// The copy is built from the original constructor arguments, so it starts with no cached
		/// value and no schema accessor.
		/// </summary>
		protected override QueryTerm CreateCopy()
		{
			QueryTerm result = this.CreateInstance(this.reference, this.alias, this.GetParent(), this.execModel, this.dataSource);
			return result;
		}

		/// <summary>
		/// Metadata uses the alias for both its fields, and falls back to the full label and
		/// qualifier if construction throws.
		/// </summary>
		public override ColumnInfo CreateMetadata(int b)
		{
			ColumnInfo result;
			try
			{
				result = new ColumnInfo(this.alias, this.alias);
			}
			catch (Exception)
			{
				result = new ColumnInfo(this.GetFullLabel(), this.GetQualifier());
			}
			return result;
		}

		private LockedQueryCache CollectParameters(QueryParameters b)
		{
			LockedQueryCache result;
			try
			{
				result = this.CollectColumns(this.reference.A(), b);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return result;
		}

		public string GetSql(ExpressionGroups b)
		{
			string result;
			try
			{
				result = this.GetSqlText(b);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return result;
		}

		private bool CheckResult(IRecordCursor b)
		{
			bool result;
			try
			{
				result = this.TryApply(b);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return result;
		}

		private IListItem CreateResult(IRecordCursor b)
		{
			IListItem result;
			try
			{
				result = this.BuildResult(b);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return result;
		}

		protected abstract QueryTerm CreateInstance(ColumnReference p0, string p1, INode p2, ExecModelBase p3, IDataSource p4);

		protected abstract bool TryApply(IRecordCursor p0);

		protected abstract IListItem BuildResult(IRecordCursor p0);
	}
	internal class CorrelatedQuery : SubqueryTerm
	{
		private SelectStatement statement;

		private ItemList<ChildNode> correlatedColumns;

		private ColumnInfo[] columnInfos;

		private ItemList<ChildNode> placeholderColumns;

		private LockedQueryCache parameterCache;

		/// <summary>
		/// The subquery is cacheable only when it has no correlated columns, because otherwise its
		/// result depends on each outer row. Every correlated column is re-parented to this node.
		/// </summary>
		public CorrelatedQuery(SelectStatement e, ColumnReference j, ItemList<IColumnPredicate> m, string o, INode t, ExecModelBase v, IDataSource w) : base(j, o, t, v, w, m == null || m.G() == 0)
		{
			this.statement = e;
			this.correlatedColumns = new ItemList<ChildNode>();
			if (m != null)
			{
				this.columnInfos = new ColumnInfo[m.G()];
				Cursor<IColumnPredicate> cursor = m.u();
				try
				{
					while (cursor.MoveNext())
					{
						IColumnPredicate current = cursor.get_Current();
						current.SetParent(this);
						this.correlatedColumns.Add(current);
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
			// With no correlated columns, a single dummy clause becomes the child list, so
			// GetChildren still returns a list.
			if (this.correlatedColumns.G() == 0)
			{
				this.placeholderColumns = new ItemList<ChildNode>();
				this.placeholderColumns.Add(new ScalarFunctionClause(new ColumnExpression2("dummy", new Collection<TableSource>()), (INode)this, new TableRef("dummy")));
			}
		}

		/// <summary>
		/// Only predicate replacements are accepted. The first matching correlated column is
		/// swapped; otherwise the first matching placeholder is.
		/// </summary>
		public override void ReplaceNode(ChildNode e, ChildNode j)
		{
			if (!(j is IColumnPredicate))
			{
				return;
			}
			for (int i = 0; i < this.correlatedColumns.G(); i++)
			{
				if (e == this.correlatedColumns.iJ(i))
				{
					this.correlatedColumns.M(i, j);
					return;
				}
			}
			if (this.placeholderColumns != null)
			{
				for (int i = 0; i < this.placeholderColumns.G(); i++)
				{
					if (e == this.placeholderColumns.iJ(i))
					{
						this.placeholderColumns.M(i, j);
						break;
					}
				}
			}
		}

		public override ItemList<ChildNode> GetChildren()
		{
			ItemList<ChildNode> itemList = (this.correlatedColumns.G() > 0) ? this.correlatedColumns : this.placeholderColumns;
			return itemList;
		}

		/// <summary>
		/// The new instance receives the same correlated column objects, and its constructor
		/// re-parents them to itself.
		/// </summary>
		protected override QueryTerm CreateInstance(ColumnReference e, string j, INode m, ExecModelBase o, IDataSource t)
		{
			ItemList<IColumnPredicate> columns = new ItemList<IColumnPredicate>();
			if (this.correlatedColumns != null)
			{
				Cursor<ChildNode> cursor = this.correlatedColumns.u();
				try
				{
					while (cursor.MoveNext())
					{
						ChildNode current = cursor.get_Current();
						columns.Add((IColumnPredicate)current);
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable)cursor).Dispose();
					}
				}
			}
			QueryTerm result = new CorrelatedQuery(this.statement, e, columns, j, m, o, t);
			return result;
		}

		public override bool IsDistinct()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// The base Bind stores the schema accessor. Then each correlated column's metadata is
		/// captured into columnInfos at the same position, for Evaluate to use when typing
		/// parameter values.
		/// </summary>
		public override void Bind(ITreeContext e)
		{
			base.Bind(e);
			if (e == null)
			{
				return;
			}
			for (int i = 0; i < this.correlatedColumns.G(); i++)
			{
				INode node = this.correlatedColumns.iJ(i);
				this.columnInfos[i] = node.CreateMetadata(-1);
				string text = node.GetQualifier();
				string text2 = node.GetName();
				bool flag = true;
				Cursor<IColumnPredicate> cursor = e.GetSchemaAccessor().Deduplicate(null).u();
				try
				{
					while (cursor.MoveNext())
					{
						IColumnPredicate current = cursor.get_Current();
						string text3 = current.GetQualifier();
						string text4 = current.GetName();
						if (ColumnDefinitionBuilder.W(text, text3) && ColumnDefinitionBuilder.W(text2, text4))
						{
							flag = true;
							this.columnInfos[i] = node.CreateMetadata(-1);
							break;
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable)cursor).Dispose();
					}
				}
				if (!flag)
				{
					throw new Exception(string.Concat(new string[]
					{
						"Unknown correlated column '",
						text2,
						".",
						text,
						"'"
					}));
				}
			}
		}

		/// <summary>
		/// Evaluates each correlated column against the current outer row, wraps the raw value in a
		/// SqlValue typed from that column's metadata, and stores it in parameterCache keyed by the
		/// column node. The base then runs the nested query, and CollectColumns hands it this
		/// cache.
		/// </summary>
		public override IListItem Evaluate(IChildList e)
		{
			IListItem result;
			if (this.correlatedColumns != null)
			{
				if (this.parameterCache == null)
				{
					this.parameterCache = new LockedQueryCache();
				}
				for (int i = 0; i < this.correlatedColumns.G(); i++)
				{
					INode node = this.correlatedColumns.iJ(i);
					IListItem item = node.Evaluate(e);
					ColumnInfo columnInfo = this.columnInfos[i];
					SqlValue value = new SqlValue(columnInfo.p(), item.GetRawValue(), (string)null);
					this.parameterCache.Store(node, value);
				}
			}
			result = base.Evaluate(e);
			return result;
		}

		protected override LockedQueryCache CollectColumns(SourceNode2 e, QueryParameters j)
		{
			base.CollectColumns(e, j);
			LockedQueryCache result = this.parameterCache;
			return result;
		}

		protected override bool TryApply(IRecordCursor e)
		{
			bool result = e != null;
			return result;
		}

		/// <summary>
		/// Yields StepOutcome.S when the nested query returns at least one row and StepOutcome.f
		/// when it returns none. Column values are not read.
		/// </summary>
		protected override IListItem BuildResult(IRecordCursor e)
		{
			IListItem result;
			if (e.MoveNext())
			{
				result = StepOutcome.S;
			}
			else
			{
				result = StepOutcome.f;
			}
			return result;
		}
	}
	internal sealed class OrderingTerm : TEX, INode, IObjectSink
	{
		private CompositeCondition condition;

		private bool grouped;

		private Collection<FilterNode> orderTerms;

		private TypedHashtable<INode, FilterNode> orderMap;

		public Collection<FilterNode> GetOrderTerms()
		{
			Collection<FilterNode> result = this.orderTerms;
			return result;
		}

		/// <summary>
		/// The label is "ORDER BY" when no group list is passed and "GROUP" otherwise, while
		/// grouped needs a non-empty list. An empty order list leaves orderTerms null, so
		/// HasOrderBy is false.
		/// </summary>
		public OrderingTerm(Collection<TableSource> b, Collection<FilterNode> d) : base((b == null) ? "ORDER BY" : "GROUP", null)
		{
			this.grouped = (b != null && b.B() > 0);
			if (d != null && d.B() > 0)
			{
				this.orderTerms = new Collection<FilterNode>();
				Enumerator2<FilterNode> enumerator = d.K();
				try
				{
					while (enumerator.MoveNext())
					{
						FilterNode current = enumerator.get_Current();
						this.orderTerms.Add(current);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			if (this.HasOrderBy())
			{
				Enumerator2<FilterNode> enumerator = this.orderTerms.K();
				try
				{
					while (enumerator.MoveNext())
					{
						FilterNode current2 = enumerator.get_Current();
						this.Track(current2);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			if (this.grouped)
			{
				Enumerator2<TableSource> enumerator2 = b.K();
				try
				{
					while (enumerator2.MoveNext())
					{
						TableSource current3 = enumerator2.get_Current();
						this.Track(current3);
					}
				}
				finally
				{
					if (enumerator2 != null)
					{
						((IDisposable)enumerator2).Dispose();
					}
				}
			}
		}

		/// <summary>
		/// The condition is created only by ReplaceNode, so this, Bind, Evaluate, Lookup,
		/// IsResolvable and AsArray all need a ReplaceNode call first.
		/// </summary>
		public override ItemList<ChildNode> GetChildren()
		{
			ItemList<ChildNode> result = this.condition.GetChildren();
			return result;
		}

		protected override ColumnInfo CreateDefaultMetadata()
		{
			ColumnInfo result = null;
			return result;
		}

		/// <summary>
		/// After the condition swaps the node, any order-map entry keyed by the old node is moved
		/// to the new one. This keeps RemoveOrderTerm able to find it.
		/// </summary>
		public override void ReplaceNode(ChildNode b, ChildNode d)
		{
			if (this.condition == null)
			{
				this.condition = new CompositeCondition(this.GetFullLabel(), this, this.grouped, (int[])null);
			}
			this.condition.ReplaceNode(b, d);
			if (b != null && this.orderMap != null && this.orderMap.ContainsKey(b))
			{
				FilterNode value = this.orderMap.Lookup(b);
				this.orderMap.RemoveKey(b);
				this.orderMap.Replace(d, value);
			}
		}

		public override void Bind(ITreeContext b)
		{
			if (this.HasOrderBy())
			{
				// Builds one direction per order term, in order: -1 for Descending and 1
				// otherwise. For example, "a DESC, b" gives [-1, 1].
				int[] array = new int[this.orderTerms.B()];
				int num = 0;
				Enumerator2<FilterNode> enumerator = this.orderTerms.K();
				try
				{
					while (enumerator.MoveNext())
					{
						FilterNode current = enumerator.get_Current();
						array[num++] = (current.l().Equals(JJ.Descending) ? -1 : 1);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				this.condition.SetOrdinals(array);
			}
			this.condition.Bind(b);
		}

		public override IListItem Evaluate(IChildList b)
		{
			IListItem result = this.condition.Evaluate(b);
			return result;
		}

		public override IListItem Lookup(IChildList b)
		{
			IListItem result = this.condition.RewriteWithFlag(b, false);
			return result;
		}

		public override bool IsResolvable()
		{
			bool result = this.condition.IsResolvable();
			return result;
		}

		public override bool IsGrouped()
		{
			bool result = this.grouped;
			return result;
		}

		public override bool HasOrderBy()
		{
			bool result = this.orderTerms != null;
			return result;
		}

		public override string GetQualifier()
		{
			string result = null;
			return result;
		}

		public override string GetName()
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Index and rank are reported as the maximum int, which places this node after every real
		/// column.
		/// </summary>
		public override int GetIndex()
		{
			int result = 2147483647;
			return result;
		}

		public override int GetRank()
		{
			int result = 2147483647;
			return result;
		}

		/// <summary>
		/// Finds the first condition item that is b or one of b's ancestors, and moves it to the
		/// front. The walk stops at the first node without a parent, so that topmost node itself is
		/// never matched.
		/// </summary>
		internal void Relink(ChildNode b)
		{
			if (this.condition == null)
			{
				return;
			}
			for (int i = 0; i < this.condition.G(); i++)
			{
				IListItem item = this.condition.iJ(i);
				INode node = b;
				while (node.GetParent() != null)
				{
					if ((object)item == (object)node)
					{
						IListItem value = this.condition.iJ(i);
						this.condition.RemoveAt(i);
						this.condition.s(0, value);
						return;
					}
					node = node.GetParent();
				}
			}
		}

		public override INode[] AsArray()
		{
			INode[] result = this.condition.AsArray();
			return result;
		}

		/// <summary>
		/// Does nothing unless an order map exists and knows b. Otherwise it drops b from the
		/// condition and its FilterNode from orderTerms. When the last order term goes, orderTerms
		/// becomes null, which turns HasOrderBy off.
		/// </summary>
		public void RemoveOrderTerm(ChildNode b)
		{
			if (this.HasOrderBy() && this.orderMap != null)
			{
				if (!this.orderMap.ContainsKey(b))
				{
					return;
				}
				FilterNode filterNode = this.orderMap.Lookup(b);
				this.condition.Remove(b);
				this.orderTerms.Remove(filterNode);
				if (this.orderTerms.B() == 0)
				{
					this.orderTerms = null;
				}
				base.j(filterNode);
			}
		}

		public void SetOrderMap(TypedHashtable<INode, FilterNode> b)
		{
			this.orderMap = b;
		}
	}
	internal class SortedMap<TKey, TValue> : SortedDictionary<TKey, TValue>
	{
		public SortedMap()
		{
		}

		public SortedMap(IComparer<TKey> b) : base(b)
		{
		}

		/// <summary>
		/// Acts as an upsert: any existing entry is removed before the add, so Add does not throw
		/// on a duplicate key.
		/// </summary>
		public void Replace(TKey b, TValue d)
		{
			this.Remove(b);
			this.Add(b, d);
		}

		/// <summary>
		/// Throws KeyNotFoundException when the key is absent, since it uses the SortedDictionary
		/// indexer.
		/// </summary>
		public TValue GetValueOf(TKey b)
		{
			TValue result = this[b];
			return result;
		}

		public int CountKeys()
		{
			int result = this.Keys.Count;
			return result;
		}
	}
	internal class OrderedStore<TKey, TValue> : SortedMap<TKey, TValue>
	{
		public OrderedStore()
		{
		}

		public OrderedStore(IComparer<TKey> b) : base(b)
		{
		}
	}
	internal class ColumnMap : OrderedStore<CompositeCondition, IChildList>
	{
		/// <summary>
		/// Stands in for a null key, which SortedDictionary rejects. Its hash code is fixed at 0.
		/// </summary>
		private static CompositeCondition PseudoNull = new ColumnMap.PseudoNullKey();

		private sealed class PseudoNullKey : CompositeCondition
		{
			public PseudoNullKey() : base("pseudonull", (INode)null)
			{
			}

			public override int GetHashCode()
			{
				int result = 0;
				return result;
			}
		}

		public sealed class KeyComparer : IComparer<CompositeCondition>
		{
			public int Compare(CompositeCondition b, CompositeCondition d)
			{
				// A null key sorts first. Otherwise ordering and equality come from
				// CompareStructure, so structurally equal conditions share one entry.
				int result = (b == null) ? ((d == null) ? 0 : -2147483647) : b.CompareStructure(d);
				return result;
			}
		}

		public ColumnMap() : base(new ColumnMap.KeyComparer())
		{
		}

		/// <summary>
		/// The first value stored for a key wins, and later calls with an equal key are ignored.
		/// </summary>
		public void AddIfAbsent(CompositeCondition b, IChildList d)
		{
			if (b == null)
			{
				b = ColumnMap.PseudoNull;
			}
			if (!this.ContainsKey(b))
			{
				this.Replace(b, d);
			}
		}

		public IChildList GetRequired(CompositeCondition b)
		{
			if (b == null)
			{
				b = ColumnMap.PseudoNull;
			}
			// The key must already be present. A null key is looked up as PseudoNull.
			Assertions.Assert(this.ContainsKey(b));
			IChildList result = this.GetValueOf(b);
			return result;
		}
	}
	internal class CaseInsensitiveComparer : IComparer<string>
	{
		public int Compare(string b, string d)
		{
			// Compares ignoring case, using the current culture's rules.
			int result = string.Compare(b, d, true);
			return result;
		}
	}
	internal class ColumnIndex : Dictionary<int, Dictionary<int, IChildList>>
	{
		public void AddColumn(int b, IChildList d)
		{
			// Combines the two values into one inner key as ea() + eR() * 10000000. For example,
			// ea 5 and eR 3 give 30000005. Keys stay distinct only while ea() stays below
			// 10000000.
			int num = d.ea() + d.eR() * 10000000;
			Dictionary<int, IChildList> dictionary;
			if (this.ContainsKey(b))
			{
				dictionary = this[b];
				// A second list with the same combined key is ignored, so the first one registered
				// is kept.
				if (dictionary.ContainsKey(num))
				{
					return;
				}
			}
			else
			{
				dictionary = new Dictionary<int, IChildList>();
				this.Add(b, dictionary);
			}
			dictionary.Add(num, d);
		}

		/// <summary>
		/// Flattens all inner lists into one new list, in the dictionaries' enumeration order.
		/// </summary>
		public ItemList<IChildList> GetAllColumns()
		{
			ItemList<IChildList> result = new ItemList<IChildList>();
			using (Dictionary<int, Dictionary<int, IChildList>>.ValueCollection.Enumerator enumerator = this.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Dictionary<int, IChildList> current = enumerator.Current;
					using (Dictionary<int, IChildList>.ValueCollection.Enumerator enumerator2 = current.Values.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							IChildList current2 = enumerator2.Current;
							result.Add(current2);
						}
					}
				}
			}
			ItemList<IChildList> result2 = result;
			return result2;
		}
	}
	internal class NotTerm : TIp, INode, IObjectSink
	{
		private bool outerJoined;

		private string correlationName;

		/// <summary>
		/// f marks the term as outer-joined. The correlation name is the join's table-ref M(), and
		/// is null when there is no join or table ref.
		/// </summary>
		public NotTerm(NotExpression b, INode d, JoinClause e, bool f) : base("NOT", d)
		{
			this.outerJoined = f;
			this.Track(b);
			TableRef tableRef = (e == null) ? null : e.l();
			string text;
			if (tableRef == null)
			{
				text = null;
			}
			else
			{
				text = tableRef.M();
			}
			this.correlationName = text;
		}

		protected override IListItem NegateValue(IListItem b)
		{
			// Anything other than StepOutcome.S, including a null-like marker, becomes
			// StepOutcome.S. Only S maps to StepOutcome.f.
			IListItem result = b.Equals(StepOutcome.S) ? StepOutcome.f : StepOutcome.S;
			return result;
		}

		public override bool IsDistinct()
		{
			bool result = true;
			return result;
		}

		public override bool IsOuterJoined()
		{
			bool result = base.IsOuterJoined() || this.outerJoined;
			return result;
		}

		public override bool IsCorrelated()
		{
			// A correlation name alone makes the term correlated, whatever the parent reports.
			bool result = this.correlationName != null || base.IsCorrelated();
			return result;
		}

		public override string GetName()
		{
			string result = this.correlationName;
			return result;
		}

		protected override IListItem NegateResult(IListItem b)
		{
			IListItem result = this.NegateValue(b);
			return result;
		}

		protected override ColumnInfo CreateDefaultMetadata()
		{
			ColumnInfo result = null;
			return result;
		}
	}
}
