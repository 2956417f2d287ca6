/*
 * Holds one operand of a query expression, which is either a column read from a row by position or
 * a constant or parameter fixed when the query context is set. It also carries the operand's name,
 * alias, qualifier, table and column metadata. SetContext computes the value and metadata of root
 * operands once. SetValue(int, IColumnInfo) binds a column operand to a row position, and Resolve
 * then returns either the fixed value or the row's value at that position. IsLeaf, HasChildren,
 * IsExpanded, IsEnabled, IsVisible, IsChecked, IsFocused and IsHidden delegate to the parent and
 * answer false when there is none.
 */
using System;
namespace QueryEngine
{
	internal abstract class OperandBase : ColumnReference2, ExpressionNode2, IExpression, IObjectCollection, IValueNode
	{
		private IExpression parent;

        /// <summary>
        /// The operand's value: fixed by SetContext for root operands and replaced from the row by
        /// Resolve for the others.
        /// </summary>
        private IValueNode currentValue;

        /// <summary>
        /// A non-null value source makes the operand a root (IsRoot); HasContent decides whether it
        /// is a parameter.
        /// </summary>
        private Expr valueExpression;

        private string columnName;

        private string alias;

        /// <summary>
        /// The qualifier returned by GetText.
        /// </summary>
        private string qualifier;

        private TableInfo table;

        private IColumnInfo columnInfo;

        /// <summary>
        /// The expression matched by ContainsObject and returned by GetContent.
        /// </summary>
        private Expr expression;

        private SelectPlanBuilder.ColumnMap.ColumnEntry entry;

        /// <summary>
        /// The row position set by SetOrder or SetValue(int, IColumnInfo). The value -1 means
        /// unbound, and Resolve then gives RowFlags.x for non-root operands.
        /// </summary>
        private int columnIndex = -1;

        /// <summary>
        /// The row index read by Evaluate; -1 disables the read.
        /// </summary>
        private int level = -1;

        private int weight = -1;

        /// <summary>
        /// Guards SetContext so that the value and column info are computed only on the first call.
        /// </summary>
        private bool contextSet = false;

        /// <summary>
        /// Read by IsEmpty and set by SetExpanded. SetContext also turns it on when the metadata
        /// marks the column as "IsPseudoColumn".
        /// </summary>
        private bool pseudoColumn = false;

        /// <summary>
        /// Read by GetSize2. ColumnOperand.SetParent compares it between two operands.
        /// </summary>
        private int ordinal = -1;

        public abstract void SetParent(ColumnReference2 other);

        public abstract SqlBuilder Transform(SqlBuilder builder);

        protected abstract OperandBase CreateCopy();

        public abstract void Reset();

        protected OperandBase(Expr columnExpression, Expr valueSource, string name, TableInfo tableInfo, string title, string qualifierName, IExpression parentExpression)
		{
			valueExpression = valueSource;
			expression = columnExpression;
			columnName = name;
			this.table = tableInfo;
			alias = title;
			// An explicit qualifier wins. Otherwise the table's C() is used, or null when there is
			// no table either.
			qualifier = qualifierName == null ? (tableInfo == null ? null : tableInfo.C()) : qualifierName;
			parent = parentExpression;
		}

        public ColumnReference2 GetParent2()
		{
			// The copy keeps this operand's current ordinal and entry.
			ColumnReference2 result = this.Create(ordinal, entry);
			return result;
		}

        public ColumnReference2 Create(int newOrdinal, SelectPlanBuilder.ColumnMap.ColumnEntry newEntry)
		{
            // CreateCopy builds the subclass instance, which takes name, alias, qualifier and
            // table in its constructor. The runtime fields are then copied over it. columnInfo and
            // the context flag are not copied, so they start fresh on the copy.
            OperandBase copy = this.CreateCopy();
			copy.currentValue = this.currentValue;
			copy.level = this.level;
			copy.weight = this.weight;
			copy.columnIndex = this.columnIndex;
			copy.expression = this.expression;
			copy.ordinal = newOrdinal;
			copy.entry = newEntry;
            ColumnReference2 result = copy;
			return result;
        }

        private IColumnInfo CreateColumnInfo(string name, int type, int length)
		{
			IColumnInfo info = new ColumnDefinition3(-1, "", "", "", "", name, GetTitle(), type, 0, length, 0, 0, false, false, false, true, true, false, false, null, null, null);
			return info;
		}

		public void AddObject(object item)
		{
		}

        public bool ContainsObject(object item)
		{
			// An identity test: true only when item is the very expression object this operand
			// holds.
			bool result = (item != null && (object)expression == item);
			return result;
		}

        /// <summary>
        /// Returns true as soon as any one item matches, and false for a null or empty list.
        /// </summary>
        public bool ContainsAll(ItemList<object> items)
		{
			if (items == null)
			{
				return false;
			}
			ColumnEnumerator<object> enumerator = items.CreateEnumerator();
            try
            {
                while (enumerator.MoveNext())
			    {
				    object item = enumerator.Current;
				    if (this.ContainsObject(item))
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
            return false;
        }

        public bool HasContent()
		{
			bool result = SqlParser.U(valueExpression);
			return result;
		}

        public Expr GetContent()
		{
			Expr result;
			result = expression;
			return result;
		}

        public void AddChild(IExpression child)
		{
			// Stores the argument as this operand's parent. OperandWrapper uses this to place the
			// wrapped column beneath itself.
			parent = child;
		}

        protected void SetName(string name)
		{
			columnName = name;
		}

        public void SetKey(TableInfo tableInfo)
		{
			table = tableInfo;
			// The qualifier changes only when the new table has a non-empty C(). Otherwise the old
			// qualifier stays even though the table is replaced.
			if (tableInfo != null && tableInfo.C() != null && tableInfo.C().Length > 0)
			{
				qualifier = tableInfo.C();
			}
		}

        public string GetTag()
		{
			string result;
			result = columnName;
			return result;
		}

        public TableInfo GetKey()
		{
			TableInfo result;
			result = table;
			return result;
		}

        public string GetTitle()
		{
			string result;
			result = alias;
			return result;
		}

        public string GetText()
		{
			string result;
			result = qualifier;
			return result;
		}

        public virtual bool IsLeaf()
		{
			bool result = this.GetParent() != null ? this.GetParent().IsLeaf() : false;
			return result;
		}

        public virtual bool HasChildren()
		{
			bool result;
			result = this.GetParent() != null ? this.GetParent().HasChildren() : false;
			return result;
		}

        public bool IsExpanded()
		{
			bool result;
			result = this.GetParent() != null ? this.GetParent().IsExpanded() : false;
			return result;
		}

        public virtual bool IsRoot()
		{
			bool result;
			result = valueExpression != null;
			return result;
		}

        public bool IsEnabled()
		{
			bool result;
			result = this.GetParent() != null ? this.GetParent().IsEnabled() : false;
			return result;
		}

        public bool IsVisible()
		{
			bool result;
			result = this.GetParent() != null ? this.GetParent().IsVisible() : false;
			return result;
		}

        public bool IsChecked()
		{
			bool result;
			result = this.GetParent() != null ? this.GetParent().IsChecked() : false;
			return result;
		}

        public bool IsFocused()
		{
			bool result;
			result = this.GetParent() != null ? this.GetParent().IsFocused() : false;
			return result;
		}

        public void SetHandlers(IVisitor3 visitor)
		{
		}

        public bool IsHidden()
		{
			bool result;
			result = this.GetParent() != null ? this.GetParent().IsHidden() : false;
			return result;
		}

        public virtual IExpression GetParent()
		{
			IExpression result;
			result = parent;
			return result;
		}

        public object GetValue()
		{
			object result = currentValue.GetValue();
			return result;
		}

        public void SetValue(object value)
		{
		}

        public void SetDefault(object value)
		{
			if (currentValue != null)
			{
				currentValue.SetDefault(value);
			}
		}

        public virtual void SetContext(IQueryContext context)
		{
			// Runs only once per operand, so later calls do nothing even when they pass a
			// different context.
			if (!contextSet)
			{
				if (this.IsRoot())
				{
					// The cancellation state is passed as the last RowFlags argument. CreateValue
					// uses its flag only for DateTime literals.
					bool cancelled = context.IsCancelled();
					if (this.HasContent())
					{
						// A parameter is looked up in the context by the name from S(). Its
						// metadata length is the length of the value's string form.
						BoolConstant parameterExpression = (BoolConstant)valueExpression;
						string parameterName = parameterExpression.S();
						IParameterItem parameter = context.GetItem(parameterName);
						RowFlags parameterValue = new RowFlags(parameter.j(), parameter.O(), parameter.A(), cancelled);
						currentValue = parameterValue;
						string text = parameterValue.ToString();
						columnInfo = CreateColumnInfo(parameter.Q(), parameter.A(), text.Length);
					}
					else
					{
						// The literal's Q("<null>") text becomes the column title when the alias
						// is null or empty, and that text's length becomes the metadata length.
						MarkerStyle literal = valueExpression.fr();
						string literalText = literal.Q("<null>");
						currentValue = CreateValue(literal, literalText, cancelled);
						string title = GetTitle();
						if (title == null || title.Length == 0)
						{
							title = literalText;
						}
						columnInfo = CreateColumnInfo(title, literal.M(), literalText.Length);
					}
				}
				// Once the pseudo-column flag is set, by SetExpanded or by the metadata, this line
				// never clears it.
				pseudoColumn = pseudoColumn || (columnInfo != null && IdentifierUtil.NamesEqual(columnInfo.cD("IsPseudoColumn"), "true"));
				contextSet = true;
			}
		}

        public static IValueNode CreateValue(MarkerStyle literal, string text, bool flag)
		{
			// The DataKind decides how the raw value is read. For Boolean, DateTime and Number, a
			// null Y() keeps the value null. Null maps to the shared RowFlags.x, String reads
			// Q(null), and any other kind stores Y() unchanged. Only DateTime passes the flag
			// through; the others pass false.
			DataKind kind = literal.U();
			int type = literal.M();
			IValueNode result;
			if (kind == DataKind.Boolean)
			{
				result = new RowFlags(literal.Y() == null ? null : (object)literal.B(false), text, type, false);
			}
			else
			{
				if (kind == DataKind.DateTime)
				{
					result = new RowFlags(literal.Y() == null ? null : (object)literal.A((TimeValueBox)null), text, type, flag);
				}
				else
				{
					if (kind == DataKind.Number)
					{
						result = new RowFlags(literal.Y() == null ? null : literal.O(0d), text, type, false);
					}
					else
					{
						if (kind == DataKind.Null)
						{
							result = RowFlags.x;
						}
						else
						{
							if (kind == DataKind.String)
							{
								result = new RowFlags(literal.Q(null), text, type, false);
							}
							else
							{
								result = new RowFlags(literal.Y(), text, type, false);
							}
						}
					}
				}
			}
			return result;
		}

        public virtual IValueNode Resolve(IRow row)
		{
			IValueNode result;
			// A pseudo-column without a position, and any unbound non-root operand, give
			// RowFlags.x. A bound non-root operand reads and keeps the row value at columnIndex. A
			// root operand returns the value fixed by SetContext.
			if (this.IsEmpty() && columnIndex < 0)
			{
				result = RowFlags.x;
			} else {
				if (!this.IsRoot()) {
					if (columnIndex < 0) {
						result = RowFlags.x;
						return result;
					}

					currentValue = row.GetAt(columnIndex);
				}

				result = currentValue;
			}
			return result;
		}

        public virtual IValueNode Evaluate(IRow row)
		{
			// Null when level is unset, the row is null, or level is past the end; for example,
			// level 3 on a row of 3 items gives null.
			IValueNode result = (level < 0 || row == null || row.Count <= level) ? null : row.GetAt(level);
			return result;
		}

        public virtual int CompareValue(IValueNode other, IQueryContext context)
		{
			// Null ordering: two nulls are equal, and a null side sorts below any value by
			// ±Int32.MaxValue. Otherwise the stored value compares itself to the other.
			int result = (currentValue == null ? (other == null ? 0 : -Int32.MaxValue) : (other == null ? Int32.MaxValue : currentValue.CompareValue(other, context)));
			return result;
		}

        public void SetOrder(int index)
		{
			columnIndex = index;
		}

        public int GetOrder()
		{
			int result;
			result = columnIndex;
			return result;
		}

        public void SetLevel(int value)
		{
			level = value;
		}

        public int GetLevel()
		{
			int result;
			result = level;
			return result;
		}

        public void SetWeight(int value)
		{
			// When there is a parent, the weight goes to the parent and this operand's own field
			// stays unchanged, so GetWeight here keeps returning the old value.
			if (this.GetParent() != null)
			{
				this.GetParent().SetWeight(value);
			}
			else
			{
				weight = value;
			}
		}

        public int GetWeight()
		{
			int result;
			result = weight;
			return result;
		}

        public bool HasValue()
		{
			// True while no value is held; otherwise the value's own HasValue result.
			bool result = (currentValue == null || currentValue.HasValue());
			return result;
		}

        public int GetKind()
		{
			// Without a value, the default type from the registry is reported, and GetSize reports
			// -99 in the same case.
			int result = (currentValue == null) ? Defaults.DefaultRegistry.DefaultTypeMap.g() : currentValue.GetKind();
			return result;
		}

        public virtual int GetSize()
		{
			int result = (currentValue == null) ? -99 : currentValue.GetSize();
			return result;
		}

        public virtual void Swap(ExpressionNode2 oldNode, ExpressionNode2 newNode)
		{
		}

        /// <summary>
        /// Null marks a leaf for ExpressionVisitor, which may then replace this node.
        /// OperandWrapper overrides this.
        /// </summary>
        public virtual ItemList<ExpressionNode2> GetSiblings()
		{
			ItemList<ExpressionNode2> result = null;
			return result;
		}

        public bool Compare(IExpression other, IQueryContext context)
		{
			// Two parameter operands match by parameter name. A parameter never matches a
			// non-parameter, and a root never matches a non-root. Two roots first receive the
			// context and match when their values compare equal. Other columns must share their
			// name and table C() before the general equivalence check. Non-column expressions are
			// compared by name first.
			if ((other is ColumnReference2))
			{
				ColumnReference2 column = (ColumnReference2)other;
				if (this.HasContent() && column.HasContent())
				{
					BoolConstant left = (BoolConstant)this.GetAttributes();
					BoolConstant right = (BoolConstant)column.GetAttributes();
					bool same = IdentifierUtil.NamesEqual(left.S(), right.S());
					return same;
				} else {
					if (this.HasContent() ^ column.HasContent())
					{
						return false;
					}

					if (this.IsRoot() ^ column.IsRoot())
					{
						return false;
					}

					if (this.IsRoot())
					{
						this.SetContext(context);
						column.SetContext(context);
						bool same = (this.CompareValue(column, context) == 0);
						return same;
					}

					if (!(IdentifierUtil.NamesEqual(GetTag(), column.GetTag()) && IdentifierUtil.NamesEqual(this.GetKey().C(), column.GetKey().C()))) {
						return false;
					}
				}
			}
			else
			{
				if (!IdentifierUtil.NamesEqual(GetName(), other.GetName()))
				{
					return false;
				}
			}
			return ExpressionNode.AreEquivalent(this, other, context);
		}

        public void Append(IValueNode value)
		{
		}

		public IValueNode GetFirst()
		{
			IValueNode result = null;
			return result;
		}

		public string GetName()
		{
			string result;
			result = this.GetTag();
			return result;
		}

        public Expr GetAttributes()
		{
			Expr result;
			result = valueExpression;
			return result;
		}

        public IExpression[] GetPath()
		{
			IExpression[] result;
			IExpression[] path = new IExpression[1];
			path[0] = this;
			result = path;
			return result;
		}

        public virtual IColumnInfo GetRange(int index, int position)
		{
			if (columnInfo == null)
			{
				// The error names the column as table C() or A(), chosen by table.Iy(), then "."
				// and the name. Without a table it uses the bare name.
				string name = table == null ? columnName : (table.Iy() ? table.C() : table.A()) + '.' + columnName;

				throw new Exception("Object with name " + name + " is not existing ");
			}
			// Returns a copy of the stored metadata at the requested index; position is not used.
			IColumnInfo result = ColumnDefinition3.G(index, columnInfo.mc(), columnInfo.mq(), columnInfo.mf(), columnInfo.mu(), columnInfo);
			return result;
		}

        public void SetValue(int index, IColumnInfo info)
		{
			// A "*" operand takes the bound column's name as both its name and its alias.
			if (IdentifierUtil.NamesEqual(GetTag(), "*"))
			{
				columnName = info.mu();
				alias = info.mu();
			}
			columnIndex = index;
			string text = GetText();
			string tableName;

			// Synthetic columns, and qualifiers that start with that marker prefix, take their
			// column, table and qualifier names from the bound metadata. All other operands keep
			// their own qualifier and use their table's A().
			if (this is SelectPlanBuilder.SyntheticColumn || (!IdentifierUtil.IsBlank(text) && text.StartsWith("mq1234567890")))
			{
				columnName = info.mf();
				tableName = info.mc();
				text = info.mq();
			} else {
				tableName = this.GetKey().A();
				text = GetText();
			}
			columnInfo = ColumnDefinition3.G(info.mJ(), tableName, text, GetName(), GetTitle(), info);
		}

        public bool IsEmpty()
		{
			bool result;
			result = pseudoColumn;
			return result;
		}

        public void SetExpanded(bool value)
		{
			pseudoColumn = value;
		}

        public virtual bool IsLocked()
		{
			bool result;
			result = false;
			return result;
		}

        public int GetSize2()
		{
			int result;
			result = this.ordinal;
			return result;
		}

        protected void SetOrdinal(int value)
		{
			this.ordinal = value;
		}

        public SelectPlanBuilder.ColumnMap.ColumnEntry GetKind2()
		{
			SelectPlanBuilder.ColumnMap.ColumnEntry result;
			result = entry;
			return result;
		}

		public static String ConstantMarker = "@Const@";
	}
}
