/*
 * Removes WHERE-clause column references that the descriptors for one table don't support, then
 * collapses the conditions around them. Rewrite(NamedExpression) returns null for such a
 * CommandType expression when removeUnsupported is set. Rewrite(Condition) then drops comparisons
 * that lost an operand and reduces logical conditions to their surviving side.
 */
namespace QueryEngine
{
	internal class FilteredConditionRewriter : ConditionRewriter
	{
		public FilteredConditionRewriter(TypedHashtable<string, DescriptorCollection> descriptors, TableReference2 table, bool removeUnsupported)
		{
			this.descriptors = descriptors;
			this.removeUnsupported = removeUnsupported;
			this.table = table;
		}

		protected override NamedExpression Rewrite(NamedExpression expression)
		{
			// This acts only in the Where phase. The key is MetadataHelper.Hw of the table name,
			// and tables without an entry are left alone.
			if (ParameterMode.Where == this.phase && expression is CommandType)
			{
				string tableName = MetadataHelper.Hw(this.table.GetTableName());
				if (this.descriptors.ContainsKey(tableName))
				{
					DescriptorCollection collection = this.descriptors.Get(tableName);
					bool flag = false;
					ColumnInfo column = collection.AddItem(expression.Name());
					// A column counts as supported only when AddItem returns a non-null column
					// whose SU() is true.
					if (column != null && column.SU())
					{
						flag = true;
					}
					if (!flag && this.removeUnsupported)
					{
						return null;
					}
				}
			}
			// Anything not removed goes on to the base rewrite.
			return base.Rewrite(expression);
		}

		/// <summary>
		/// Unlike the base, a removed side never throws here. With a AND b, removing a leaves b
		/// cast to Condition, and removing both returns null so that the parent can drop the whole
		/// node.
		/// </summary>
		protected override Condition Rewrite(Condition condition)
		{
			Condition result;
			LogicalCondition logical = condition as LogicalCondition;
			if (logical != null)
			{
				SqlExpression left = this.Rewrite(logical.Left());
				SqlExpression right = this.Rewrite(logical.Right());
				if ((object)left != (object)logical.Left() || (object)right != (object)logical.Right())
				{
					if (left != null && right != null)
					{
						result = new LogicalCondition(left, logical.GetOperator(), right);
					}
					else if (left != null)
					{
						result = (Condition)left;
					}
					else if (right != null)
					{
						result = (Condition)right;
					}
					else
					{
						result = null;
					}
				}
				else
				{
					result = logical;
				}
			}
			else
			{
				ComparisonCondition comparison = condition as ComparisonCondition;
				if (comparison != null)
				{
					SqlExpression left = this.Rewrite(comparison.Left());
					SqlExpression right = this.Rewrite(comparison.Right());
					// A comparison that loses either operand is removed whole. Otherwise it is
					// rebuilt from left, operator and right only.
					if ((object)left != (object)comparison.Left() || (object)right != (object)comparison.Right())
					{
						if (left != null && right != null)
						{
							result = new ComparisonCondition(left, comparison.GetOperator(), right);
						}
						else
						{
							result = null;
						}
					}
					else
					{
						result = comparison;
					}
				}
				else
				{
					result = base.Rewrite(condition);
				}
			}
			return result;
		}

		private readonly TypedHashtable<string, DescriptorCollection> descriptors;

		/// <summary>
		/// When false, this override removes nothing, and unsupported columns are kept.
		/// </summary>
		private readonly bool removeUnsupported;

		private readonly TableReference2 table;
	}
}
