/*
 * Removes Where-clause column references that the table's column metadata does not mark as usable,
 * then collapses the conditions that held them. A dropped reference becomes null, a comparison
 * with a null side becomes null, and a logical expression keeps whichever side survives.
 */
using System.Data;

namespace QueryRewriting
{
	internal class WhereClauseRewriter : BaseRewriter
	{
		private readonly LookupTable<string, ColumnMapping> columnsByTable;
		private readonly bool dropInvalidColumns;
		private readonly MappingSpec table;

		public WhereClauseRewriter(LookupTable<string, ColumnMapping> columns, MappingSpec tableSpec, bool dropInvalid)
		{
			columnsByTable = columns;
			dropInvalidColumns = dropInvalid;
			table = tableSpec;
		}

		protected override NamedReference Rewrite(NamedReference reference)
		{
			if (currentStep == BindingContext.Where)
			{
				if (reference is NamedExpression)
				{
					// A column is invalid when it is missing from the mapping or is found but
					// neither IsSigned() nor flagged IsValidInWhere. It is dropped only when
					// dropInvalidColumns is set, and tables absent from columnsByTable are not
					// checked.
					string tableName = StringUtil.Gn(table.M());
					if (columnsByTable.ContainsKey(tableName))
					{
						ColumnMapping columns = columnsByTable.t(tableName);
						string columnName = reference.GetName();
						ColumnDescriptor column = columns.B(columnName);
						bool isValid = false;
						if (column != null && (column.IsSigned() || StringUtil.nw(column.GetStringProperty("IsValidInWhere"), false)))
						{
							isValid = true;
						}
						if (!isValid && dropInvalidColumns)
						{
							return (NamedReference)null;
						}
					}
				}
			}
			return base.Rewrite(reference);
		}

		protected override TableRef Rewrite(TableRef condition)
		{
			if (condition is LogicalExpression)
			{
				LogicalExpression logical = (LogicalExpression)condition;
				SchemaNode left = Rewrite(logical.o());
				SchemaNode right = Rewrite(logical.s());
				// For example, with b invalid, "a = 1 AND b = 2" keeps only "a = 1"; when both
				// sides drop, null is returned and the whole condition disappears.
				if (left != logical.o() || right != logical.s())
				{
					if (left != null && right != null)
					{
						return new LogicalExpression(left, logical.F(), right);
					}
					if (left != null)
					{
						return (TableRef)(object)left;
					}
					if (right != null)
					{
						return (TableRef)(object)right;
					}
					return null;
				}
				return logical;
			}
			else
			{
				if (condition is ComparisonExpression)
				{
					ComparisonExpression comparison = (ComparisonExpression)condition;
					SchemaNode left = Rewrite(comparison.D());
					SchemaNode right = Rewrite(comparison.L());
					// When neither operand changed, the original comparison object is returned.
					if (left != comparison.D() || right != comparison.L())
					{
						if (left != null && right != null)
						{
							return new ComparisonExpression(left, comparison.W(), right);
						}
						return null;
					}
					return comparison;
				}
				return base.Rewrite(condition);
			}
		}
	}
}
