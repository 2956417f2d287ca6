/*
 * Resolves column references in a query to ColumnMetadata. ColumnResolver sorts each expression by
 * its runtime type. Routine calls and arithmetic nodes take their type from bound expressions
 * evaluated against a TableLookupResolver, and constants take theirs from their own evaluated
 * type. Anything else is looked up as a field in a shared map from lowercased table display names
 * to column collections. TableLookupResolver reads that same map and defaults to the node's
 * primary field when an expression names no table.
 */
using System.Collections.Generic;
using System;

namespace QueryEngine
{
	internal sealed class ColumnResolver : ColumnResolverBase

	{
		private IQueryNode queryNode;
		private QueryField primaryField;
		/// <summary>
		/// Keyed by lowercased table display name, so every lookup in this class lowercases the
		/// name before checking the map.
		/// </summary>
		private SynchronizedTable<string, ColumnCollection2> tables;
		private BindingCache bindingCache;
		private EvaluationContext evaluationContext;
		/// <summary>
		/// When true, a column name missing from a known table yields placeholder metadata instead
		/// of null.
		/// </summary>
		private bool allowUnknownColumns;

		public ColumnResolver(IConnectionSettings settings, IQueryNode node, SynchronizedTable<string, ColumnCollection2> tableMap, bool allowUnknown)
		{
			queryNode = node;
			tables = tableMap;
			bindingCache = new BindingCache();
			primaryField = node.GetPrimaryField();
			// Built over the same table map and primary field, so routine and arithmetic type
			// inference sees the same tables as field resolution.
			evaluationContext = new TableLookupResolver(settings, node, primaryField, tableMap);
			allowUnknownColumns = allowUnknown;
		}

		/// <summary>
		/// Routine references, constant references and arithmetic nodes are typed from their
		/// expressions; every other expression is treated as a table column.
		/// </summary>
		public override ColumnMetadata ResolveColumn(QueryField parent, ColumnBase expr)
		{
			ColumnMetadata result;
			if (expr is RoutineReference)
			{
				result = ResolveRoutine((RoutineReference)(object)expr);
			}
			else if (expr is ColumnReference2)
			{
				result = ResolveConstant((ColumnReference2)(object)expr);
			}
			else if (expr is SchemaNode)
			{
				result = ResolveArithmetic((SchemaNode)(object)expr);
			}
			else
			{
				result = ResolveField(parent, expr);
			}
			return result;
		}

		private ColumnMetadata ResolveConstant(ColumnReference2 reference)
		{
			ColumnMeta meta = reference.Evaluate();
			// Length, precision and scale all come from the constant's data type, and precision
			// also depends on the length computed here.
			int length = ColumnTypeMapper.GetMaxLength(meta.GetDataType());
			int precision = ColumnTypeMapper.GetPrecision(meta.GetDataType(), length);
			int scale = ColumnTypeMapper.GetScale(meta.GetDataType());
			ColumnMetadata column = new ColumnMetadata(-1, "", "", null, null, reference.GetName(), reference.GetAlias(), meta.GetDataType(), 0, length, precision, scale, false, false, false, true, true, false, false, null, null, null);
			return column;
		}

		private ColumnMetadata ResolveArithmetic(SchemaNode node)
		{
			// The binding for the node is cast to an arithmetic operator, and its result type is
			// computed through the shared evaluation context.
			ArithmeticOperator op = (ArithmeticOperator)(object)bindingCache.GetBinding(node);
			ColumnMapping info = op.GetResultInfo(evaluationContext);
			ColumnMetadata column = new ColumnMetadata(-1, "", "", null, null, node.GetName(), node.GetAlias(), info.DataType, 0, info.MaxLength, info.Precision, info.Scale, false, false, false, true, true, false, false, null, null, null);
			return column;
		}

		private ColumnMetadata ResolveRoutine(RoutineReference routine)
		{
			FunctionExpression function = (FunctionExpression)(object)bindingCache.GetBinding(routine);
			ColumnMapping info = function.GetTypeInfo(evaluationContext);
			ColumnMetadata column = new ColumnMetadata(-1, "", "", null, null, routine.GetName(), routine.GetAlias(), info.DataType, 0, info.MaxLength, info.Precision, info.Scale, false, false, false, true, true, false, false, null, null, null);
			return column;
		}

		private ColumnMetadata ResolveField(QueryField parent, ColumnBase expr)
		{
			QueryField table;
			if (expr.GetTable() != null)
			{
				// Explicit table qualifiers take precedence over the parent, and the parent over
				// the primary field. A qualifier not found in the node leaves table null, and null
				// is returned.
				table = queryNode.FindField(expr.GetTable().GetAlias());
			}
			else if (parent != null)
			{
				table = queryNode.FindField(parent.GetAlias());
			}
			else
			{
				table = primaryField;
			}
			if (table == null)
			{
				return null;
			}
			string tableName = table.GetDisplayName();
			// Matches the lowercased keys of the table map, so a table shown as "Orders" is found
			// under "orders".
			string key = tableName.ToLower();
			if (tables.ContainsKey(key))
			{
				ColumnCollection2 tableColumns = tables.GetItem(key);
				string columnName = expr.GetName();
				if (tableColumns != null && tableColumns.ContainsName(columnName))
				{
					ColumnMetadata column = tableColumns.GetColumnByName(columnName);
					// When the node can be optimized, a new ColumnMetadata with index -1 is built
					// from the stored column's values and returned in place of the stored
					// instance.
					if (queryNode != null && queryNode.CanOptimize())
					{
						ColumnMetadata copy = new ColumnMetadata(-1, column.GetName(), column.GetQualifier(), column.GetSchemaName(), column.GetDisplayName(), column.GetPrecision(), 0, column.GetMaxLength(), column.GetFieldSize(), column.GetStoreIndex(), false, false, false, true, false, false, false, column.GetStoreTypeName(), column.GetCollationName(), NameValueHelper.FlattenDescriptor(column));
						return copy;
					}
					return column;
				}
				else if (allowUnknownColumns)
				{
					// An unknown column in a known table gets metadata carrying only the table and
					// column names.
					ColumnMetadata copy = new ColumnMetadata(-1, "", "", tableName, columnName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, (IList<string>)null);
					return copy;
				}
			}
			// Reached when the table is not in the map, or when the column is missing and unknown
			// columns are not allowed.
			return null;
		}
	}

	internal sealed class TableLookupResolver : DefaultEvaluationContext
	{
		private SynchronizedTable<string, ColumnCollection2> tables;
		private string defaultTable;

		public TableLookupResolver(IConnectionSettings settings, IQueryNode node, QueryField primaryField, SynchronizedTable<string, ColumnCollection2> tableMap) : base(settings, node, null)
		{
			// Null when there is no primary field; an expression without its own table then
			// resolves to nothing.
			defaultTable = (primaryField != null ? primaryField.GetDisplayName().ToLower() : null);
			tables = tableMap;
		}

		public override ColumnMetadata FindFunction(ColumnBase expr)
		{
			string tableName = defaultTable;
			QueryField table = expr.GetTable();
			if (table != null)
			{
				tableName = table.GetDisplayName().ToLower();
			}
			if (!StringUtil.IsNullOrEmpty(tableName) && tables.ContainsKey(tableName))
			{
				ColumnCollection2 tableColumns = tables.GetItem(tableName);
				// An expression with an explicit alias is matched only by alias and one without is
				// matched only by name; a failed alias match does not fall back to the name.
				if (expr.HasExplicitAlias())
				{
					int index = tableColumns.IndexOfColumn(null, expr.GetAlias());
					if (index > -1)
					{
						ColumnMetadata column = tableColumns.GetItem(index);
						return column;
					}
				}
				else
				{
					int index = tableColumns.IndexOfColumn(expr.GetName(), null);
					if (index > - 1)
					{
						ColumnMetadata column = tableColumns.GetItem(index);
						return column;
					}
				}
			}
			return null;
		}
	}
}
