/*
 * Base for select-list columns that either read a value from a row position or carry a fixed value
 * built from a literal or a named query parameter. Resolve turns the source term into a value and
 * column info once. GetValueFromRow then returns that fixed value, or reads the row at the ordinal
 * set by SetOrdinal or Rebind and keeps it in the value field. CompareWith, IsEmpty and
 * GetSentinel inspect that field. Flags such as IsKey or IsWritable come from the parent element
 * and are false without one, and cloning copies row-binding state into an instance the subclass
 * creates.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// Implementation of statfull columns
	/// </summary>
	internal abstract class ColumnBase : IAttributeNode, ChainLink, IElementNode, IValueNode, INodeItem
	{
		private IElementNode parent;
		private INodeItem value;
		private ITerm source;
		private string alias;
		private string columnName;
		private string qualifiedName;
		private IQueryClause ordering;
		private ColumnDefinition columnInfo;
		private ITerm expression;
		private SelectPlanner.ProjectionIndex.ColumnEntry columnEntry;
		public abstract void Accept(IAttributeNode node);
		public abstract TextBuilder AppendSql(TextBuilder builder);
		protected abstract ColumnBase CloneInstance();
		/// <summary>
		/// -1 means no row position is bound; GetValueFromRow then returns EmptyFilter.I for
		/// columns without an expression and for pseudo columns.
		/// </summary>
		private int ordinal = -1;
		/// <summary>
		/// Position read by GetValueAt; -1 makes it return null.
		/// </summary>
		private int sortOrdinal = -1;
		private int length = -1;
		/// <summary>
		/// Set by Resolve so that later calls, including the ones IsEquivalentTo makes, do nothing.
		/// </summary>
		private bool resolved = false;
		private bool pseudo = false;
		private int bindIndex = -1;
		protected ColumnBase(ITerm expression, ITerm source, string alias, IQueryClause ordering, string columnName, string qualifiedName, IElementNode parent)
		{
			this.source = source;
			this.expression = expression;
			this.alias = alias;
			this.ordering = ordering;
			this.columnName = columnName;
			// A null qualified name falls back to ordering.p(), or stays null when there is no
			// ordering.
			this.qualifiedName = ((qualifiedName != null) ? qualifiedName : ((ordering == null) ? null : ordering.p()));
			this.parent = parent;
		}
		public IAttributeNode Clone()
		{
			// The clone keeps this column's own bind index and position entry.
			IAttributeNode result = this.CloneWith(this.bindIndex, this.columnEntry);
			return result;
		}
		public IAttributeNode CloneWith(int index, SelectPlanner.ProjectionIndex.ColumnEntry entry)
		{
			// Only the value, the three position fields and the expression are copied here; alias,
			// source, names, column info, resolved and pseudo state are whatever CloneInstance
			// sets.
			ColumnBase copy = CloneInstance();
			copy.value = this.value;
			copy.sortOrdinal = this.sortOrdinal;
			copy.length = this.length;
			copy.ordinal = this.ordinal;
			copy.expression = this.expression;
			copy.bindIndex = index;
			copy.columnEntry = entry;
			IAttributeNode result = copy;
			return result;
		}
		private ColumnDefinition CreateColumnInfo(string name, int type, int size)
		{
			ColumnDefinition result = new ColumnInfo2(-1, "", "", "", "", name, this.GetColumnName(), type, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return result;
		}
		public void Visit(object item)
		{
		}
		public bool MatchesKey(object key)
		{
			// Compares by reference with the expression term, so an equal but distinct term does
			// not match; a null key never matches.
			bool result = key != null && (object)this.expression == key;
			return result;
		}
		public bool MatchesAny(Off<object> keys)
		{
			bool result;
			if (keys == null)
			{
				result = false;
			}
			else
			{
				// Stops at the first match; the finally block disposes the enumerator on every
				// path, including the early return.
				ItemEnumerator<object> enumerator = keys.d();
				try
				{
					while (enumerator.MoveNext())
					{
						object current = enumerator.get_Current();
						if (this.MatchesKey(current))
						{
							return true;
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
				result = false;
			}
			return result;
		}
		public bool IsComputed()
		{
			bool result = Oyv.t(this.source);
			return result;
		}
		public ITerm GetExpression()
		{
			ITerm result = this.expression;
			return result;
		}
		public void SetParent(IElementNode node)
		{
			this.parent = node;
		}
		protected void SetAlias(string value)
		{
			this.alias = value;
		}
		public void SetOrdering(IQueryClause clause)
		{
			this.ordering = clause;
			// A null or empty clause.p() keeps the current qualified name instead of clearing it.
			if (clause != null && (clause.p() != null) && (clause.p().Length > 0))
			{
				qualifiedName = clause.p();
			}
		}
		public string GetAlias()
		{
			string result = this.alias;
			return result;
		}
		public IQueryClause GetOrdering()
		{
			IQueryClause result = this.ordering;
			return result;
		}
		public string GetColumnName()
		{
			string result = this.columnName;
			return result;
		}
		public string GetQualifiedName()
		{
			string result = this.qualifiedName;
			return result;
		}
		public virtual bool IsRequired()
		{
			// This flag and the similar ones below are taken from the parent element and are false
			// when there is no parent.
			bool result = this.GetParent() != null && this.GetParent().IsRequired();
			return result;
		}
		public virtual bool IsKey()
		{
			bool result = this.GetParent() != null && this.GetParent().IsKey();
			return result;
		}
		public bool IsWritable()
		{
			bool result = this.GetParent() != null && this.GetParent().IsWritable();
			return result;
		}
		public virtual bool HasExpression()
		{
			bool result = this.source != null;
			return result;
		}
		public bool IsNullableFlag()
		{
			bool result = this.GetParent() != null && this.GetParent().IsNullableFlag();
			return result;
		}
		public bool IsAutoIncrement()
		{
			bool result = this.GetParent() != null && this.GetParent().IsAutoIncrement();
			return result;
		}
		public bool IsReadOnly()
		{
			bool result = this.GetParent() != null && this.GetParent().IsReadOnly();
			return result;
		}
		public void SetTreeIndex(ITreeIndex index)
		{
		}
		public bool IsUnique()
		{
			bool result = this.GetParent() != null && this.GetParent().IsUnique();
			return result;
		}
		public IElementNode GetParent()
		{
			IElementNode result = this.parent;
			return result;
		}
		public object GetPayload()
		{
			object result = this.value.GetPayload();
			return result;
		}
		public void SetPayload(object payload)
		{
		}
		public void ClearPayload(object payload)
		{
			if (this.value != null)
			{
				this.value.ClearPayload(payload);
			}
		}
		public virtual void Resolve(ISchemaTable table)
		{
			// Runs once. Without an expression, only the pseudo flag is computed, from any column
			// info Rebind has already set.
			if (!this.resolved)
			{
				if (this.HasExpression())
				{
					// Parameter branch: the source is cast to ParameterMarker, so a different
					// source type throws here. The parameter is found through
					// table.AD().FindParameter with marker.M(), so table must not be null on this
					// path.
					if (this.IsComputed())
					{
						ParameterMarker marker = (ParameterMarker)this.source;
						string name = marker.M();
						QueryParameter2 parameter = table.AD().FindParameter(name);
						EmptyFilter parameterValue = new EmptyFilter(parameter.a(), parameter.o(), parameter.t());
						this.value = parameterValue;
						string text = parameterValue.ToString();
						this.columnInfo = this.CreateColumnInfo(parameter.e(), parameter.t(), text.Length);
					}
					else
					{
						// Literal branch never touches table, which is why IsEquivalentTo can call
						// Resolve(null). An unnamed column is named by the literal text, and that
						// text's length becomes the column size.
						ColumnSchema schema = this.source.vR();
						string literal = schema.S("<null>");
						this.value = ColumnBase.CreateValue(schema, literal);
						string name = this.GetColumnName();
						bool unnamed = name == null || name.Length == 0;
						if (unnamed)
						{
							name = literal;
						}
						this.columnInfo = this.CreateColumnInfo(name, schema.n(), literal.Length);
					}
				}
				// Once pseudo is true it stays true; otherwise it comes from the column info's
				// ISPSEUDOCOLUMN entry checked against "true".
				this.pseudo = (this.pseudo || (this.columnInfo != null && StringUtil2.d(this.columnInfo.vh("ISPSEUDOCOLUMN"), "true")));
				this.resolved = true;
			}
		}
		/// <summary>
		/// Builds a fixed value by literal kind. For Boolean, DateTime and Number, a null
		/// schema.S() gives a null payload. Null kind returns the shared EmptyFilter.I, and a raw
		/// DateTime is wrapped in DateTimeValue first.
		/// </summary>
		public static INodeItem CreateValue(ColumnSchema schema, string text)
		{
			LiteralKind kind = schema.j();
			int type = schema.n();
			INodeItem result;
			if (kind == LiteralKind.Boolean)
			{
				result = new EmptyFilter((schema.S() == null) ? null : ((object)schema.B(false)), text, type);
			}
			else if (kind == LiteralKind.DateTime)
			{
				object raw = schema.S();
				if (raw is DateTime)
				{
					raw = new DateTimeValue((DateTime)raw);
					result = new EmptyFilter(raw, text, type);
				}
				else
				{
					result = new EmptyFilter((schema.S() == null) ? null : ((object)schema.C((DateTimeValue)null)), text, type);
				}
			}
			else if (kind == LiteralKind.Number)
			{
				result = new EmptyFilter((schema.S() == null) ? null : ((object)schema.y((object)0.0)), text, type);
			}
			else if (kind == LiteralKind.Null)
			{
				result = EmptyFilter.I;
			}
			else if (kind == LiteralKind.String)
			{
				result = new EmptyFilter((object)schema.S((string)null), text, type);
			}
			else
			{
				result = new EmptyFilter(schema.S(), text, type);
			}
			return result;
		}
		public virtual INodeItem GetValueFromRow(ValueKey row)
		{
			INodeItem result;
			// A pseudo column with no bound ordinal yields the shared empty value even if it has
			// an expression.
			bool unbound = this.IsPseudoColumn() && this.ordinal < 0;
			if (unbound)
			{
				result = EmptyFilter.I;
			}
			else
			{
				// With an expression, the value from Resolve is returned unchanged. Otherwise the
				// row item at ordinal is stored in value, so CompareWith and IsEmpty later reflect
				// the last row read.
				if (!this.HasExpression())
				{
					if (this.ordinal < 0)
					{
						result = EmptyFilter.I;
						return result;
					}
					this.value = row.PQ(this.ordinal);
				}
				result = this.value;
			}
			return result;
		}
		public virtual INodeItem GetValueAt(ValueKey row)
		{
			// Null when unbound, when there is no row or when the position is out of range:
			// sortOrdinal 3 with a row Count of 3 gives null.
			INodeItem result = (this.sortOrdinal < 0 || row == null || row.Count <= this.sortOrdinal) ? null : row.PQ(this.sortOrdinal);
			return result;
		}
		public virtual int CompareWith(INodeItem other)
		{
			// Null sorts below any value: a null own value against a non-null other gives
			// -2147483647, the reverse gives 2147483647, and two nulls give 0.
			int result = (this.value == null) ? ((other == null) ? 0 : -2147483647) : ((other == null) ? 2147483647 : this.value.CompareWith(other));
			return result;
		}
		public void SetOrdinal(int index)
		{
			this.ordinal = index;
		}
		public int GetOrdinal()
		{
			int result = this.ordinal;
			return result;
		}
		public void SetSortOrdinal(int index)
		{
			this.sortOrdinal = index;
		}
		public int GetSortOrdinal()
		{
			int result = this.sortOrdinal;
			return result;
		}
		public void SetLength(int size)
		{
			// With a parent, only the parent's length changes; this column's own length keeps its
			// previous value.
			if (this.GetParent() == null)
			{
				this.length = size;
			}
			else
			{
				this.GetParent().SetLength(size);
			}
		}
		public int GetLength()
		{
			int result = this.length;
			return result;
		}
		public bool IsEmpty()
		{
			bool result = this.value == null || this.value.IsEmpty();
			return result;
		}
		public int GetDefaultRank()
		{
			int result = (this.value == null) ? RuntimeHost.hz.n.B() : this.value.GetDefaultRank();
			return result;
		}
		public virtual int GetSentinel()
		{
			// -99 is returned while no value has been resolved or read.
			int result = (this.value == null) ? -99 : this.value.GetSentinel();
			return result;
		}
		public virtual void Link(ChainLink previous, ChainLink next)
		{
		}
		public virtual Off<ChainLink> GetDependencies()
		{
			Off<ChainLink> result = null;
			return result;
		}
		public bool IsEquivalentTo(IElementNode other)
		{
			bool result;
			// For attribute nodes, if either side is computed, both must be, and the M() values of
			// their markers must match. A side with an expression never equals one without. Two
			// expression columns are resolved and compared by value, and the rest must match alias
			// and ordering before the final OfG.W check.
			if (other is IAttributeNode)
			{
				IAttributeNode attribute = (IAttributeNode)other;
				bool anyComputed = !(!this.IsComputed() && !attribute.IsComputed());
				if (anyComputed)
				{
					bool bothComputed = this.IsComputed() && attribute.IsComputed();
					if (bothComputed)
					{
						ParameterMarker own = (ParameterMarker)this.GetSourceType();
						ParameterMarker theirs = (ParameterMarker)attribute.GetSourceType();
						result = StringUtil2.d(own.M(), theirs.M());
						return result;
					}
					result = false;
					return result;
				}
				if (this.HasExpression() != attribute.HasExpression())
				{
					result = false;
					return result;
				}
				if (this.HasExpression())
				{
					// The table argument is unused on this path, because computed columns returned
					// above.
					this.Resolve(null);
					attribute.Resolve(null);
					result = (this.CompareWith(attribute) == 0);
					return result;
				}
				bool differs = !StringUtil2.d(this.GetAlias(), attribute.GetAlias()) || !StringUtil2.d(this.GetOrdering().p(), attribute.GetOrdering().p());
				if (differs)
				{
					result = false;
					return result;
				}
			}
			else
			{
				// Other elements are first compared by key, which for this column is its alias.
				if (!StringUtil2.d(this.GetKey(), other.GetKey()))
				{
					result = false;
					return result;
				}
			}
			result = OfG.W(this, other);
			return result;
		}
		public void SetValueCore(INodeItem item)
		{
		}
		public INodeItem GetValueOrNull()
		{
			INodeItem result = null;
			return result;
		}
		public string GetKey()
		{
			string result = this.GetAlias();
			return result;
		}
		public ITerm GetSourceType()
		{
			ITerm result = this.source;
			return result;
		}
		public IElementNode[] AsArray()
		{
			return new IElementNode[] {
				this
			};
		}
		public virtual ColumnDefinition CreateColumnRef(int index, int size)
		{
			return ColumnInfo2.l(index, this.columnInfo.d(), this.columnInfo.Pb(), this.columnInfo.H(), this.columnInfo.Pc(), this.columnInfo);
		}
		public void Rebind(int index, ColumnDefinition definition)
		{
			// A * alias is replaced by definition.H(), and the column name by definition.Pc().
			if (StringUtil2.d(this.GetAlias(), "*"))
			{
				this.alias = definition.H();
				this.columnName = definition.Pc();
			}
			this.ordinal = index;
			string schemaName;
			string tableName;
			// OXw.fP instances take schema and table from the definition; others take them from
			// their ordering and qualified name.
			if (this is OXw.fP)
			{
				schemaName = definition.d();
				tableName = definition.Pb();
			}
			else
			{
				schemaName = this.GetOrdering().a();
				tableName = this.GetQualifiedName();
			}
			this.columnInfo = ColumnInfo2.l(definition.e(), schemaName, tableName, this.GetKey(), this.GetColumnName(), definition);
		}
		public virtual bool IsPseudoColumn()
		{
			bool result = this.pseudo;
			return result;
		}
		protected void SetPseudo(bool value)
		{
			this.pseudo = value;
		}
		public virtual bool IsPseudoCore()
		{
			bool result = false;
			return result;
		}
		public int GetBindIndex()
		{
			int result = this.bindIndex;
			return result;
		}
		protected void SetBindIndex(int index)
		{
			this.bindIndex = index;
		}
		public SelectPlanner.ProjectionIndex.ColumnEntry GetPositionBinding()
		{
			SelectPlanner.ProjectionIndex.ColumnEntry result = this.columnEntry;
			return result;
		}
		public static string PlaceholderMarker = "@Const@";
	}
}
