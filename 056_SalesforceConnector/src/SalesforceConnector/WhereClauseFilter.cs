/*
 * Removes field references from a WHERE clause when the current entity's column metadata does not
 * allow them there, then repairs the filter tree around the gaps. A field is kept when its column
 * is filterable or has an IsValidInWhere property that reads true. Otherwise, when
 * ignoreUnknownFields is set, the field is replaced by null. Boolean filters keep whichever side
 * survives, and a comparison that has lost either side is dropped entirely.
 */
using SalesforceConnector;
namespace SalesforceConnector
{
	internal class WhereClauseFilter : ExpressionRewriter
	{
		private readonly ConnectorTypeMap<string, ColumnListBuilder> columnMaps;

		private readonly bool ignoreUnknownFields;

		private readonly EntityDefinition entity;

		public WhereClauseFilter(ConnectorTypeMap<string, ColumnListBuilder> recordTypes, EntityDefinition session, bool ignoreUnknownFieldsInWhere)
		{
			columnMaps = recordTypes;
			ignoreUnknownFields = ignoreUnknownFieldsInWhere;
			entity = session;
		}

		protected override FieldDescriptor Visit(FieldDescriptor node)
		{
			FieldDescriptor result;
			if (NodeKind.Where == CurrentClause && node is EntityFieldDescriptor)
			{
				string key = SafeStringUtil.Lower(entity.GetName());
				// An entity with no column map keeps every field, and so does any field when
				// ignoreUnknownFields is false.
				if (columnMaps.ContainsKey(key))
				{
					ColumnListBuilder columns = columnMaps.Get(key);
					ColumnDescriptor column = columns.FindColumn(node.GetName());
					bool isValid = false;
					if (column != null && (column.IsFilterable() || SafeStringUtil.ToBool(column.GetProperty("IsValidInWhere"), false)))
					{
						isValid = true;
					}
					if (!isValid && ignoreUnknownFields)
					{
						result = null;
						return result;
					}
				}
			}
			result = base.Visit(node);
			return result;
		}

		protected override IQueryTable Visit(IQueryTable node)
		{
			IQueryTable result;
			if (node is IReportBooleanFilter)
			{
				IReportBooleanFilter filter = (IReportBooleanFilter)node;
				IReportFilterNode left = Visit(filter.GetLeft());
				IReportFilterNode right = Visit(filter.GetRight());
				// When both children are unchanged, the original node is returned as is, with no
				// copy.
				if (left != filter.GetLeft() || (object)right != filter.GetRight())
				{
					if (left != null && right != null)
					{
						result = new IReportBooleanFilter(left, filter.GetOperator(), right);
						return result;
					}
					// For example, A AND B with B removed collapses to just A; if both sides are
					// removed, the whole filter disappears.
					if (left != null)
					{
						result = (IQueryTable)left;
						return result;
					}
					if (right != null)
					{
						result = (IQueryTable)right;
						return result;
					}
					result = null;
					return result;
				}
				else
				{
					result = filter;
				}
			}
			else if (node is IReportFilterItem)
			{
				IReportFilterItem item = (IReportFilterItem)node;
				IReportFilterNode left = Visit(item.GetLeft());
				IReportFilterNode right = Visit(item.GetRight());
				if (left != item.GetLeft() || (object)right != item.GetRight())
				{
					if (left != null && right != null)
					{
						result = new IReportFilterItem(left, item.GetOperator(), right);
						return result;
					}
					// A comparison cannot stand with one side gone, so it is removed.
					result = null;
					return result;
				}
				else
				{
					result = item;
				}
			}
			else
			{
				result = base.Visit(node);
			}
			return result;
		}
	}
}
