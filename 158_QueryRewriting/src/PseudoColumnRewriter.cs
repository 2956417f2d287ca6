/*
 * Flags columns and functions found in comparison conditions as pseudo columns by rebuilding their
 * metadata with the property pair IsPseudoColumn/true. A column qualifies if a configured
 * PseudoColumns definition matches it or if the per-table ColumnMapping flags it. A function
 * qualifies if its name matches a PseudoColumnFunctions entry. Only metadata objects change; the
 * same condition object is then handed to base.Rewrite.
 */
using System;

namespace QueryRewriting
{
	internal class PseudoColumnRewriter : BaseRewriter
	{
		private string[] pseudoColumns;
		private string[] pseudoFunctions;
		private LookupTable<string, ColumnMapping> columnsByTable;

		public PseudoColumnRewriter(ConfigSource config, LookupTable<string, ColumnMapping> columns)
		{
			// Either array may be null, and the matching helpers then skip that source.
			pseudoColumns = config.GetStringArrayOrDefault(ConnectionFlag.PseudoColumns, null);
			pseudoFunctions = config.GetStringArrayOrDefault(ConnectionFlag.PseudoColumnFunctions, null);
			columnsByTable = columns;
		}

		protected override TableRef Rewrite(TableRef condition)
		{
			if (condition is ComparisonExpression)
			{
				ComparisonExpression comparison = (ComparisonExpression)condition;
				// Left operand: a plain column, a function call, or each column or function
				// element of an array expression is considered; other node kinds are left alone.
				if (comparison.D() is NamedExpression)
				{
					MarkColumnPseudo((NamedExpression)(object)comparison.D());
				}
				else
				{
					if (comparison.D() is RoutineReference)
					{
						MarkFunctionPseudo((RoutineReference)(object)comparison.D());
					}
					else
					{
						if (comparison.D() is ArrayExpression)
						{
							SchemaNode[] items = ((ArrayExpression)(object)comparison.D()).GetItems();
							for (int i = 0; i < items.Length; i++)
							{
								SchemaNode item = items[i];
								if (item is NamedExpression)
								{
									MarkColumnPseudo((NamedExpression)(object)item);
								}
								else
								{
									if (item is RoutineReference)
									{
										MarkFunctionPseudo((RoutineReference)(object)item);
									}
								}
							}
						}
					}
				}
				// Right operand: columns and array elements are handled as on the left, but a
				// ColumnReference is passed to VisitNode through its i() node, and a lone
				// RoutineReference is not marked here.
				if (comparison.L() is NamedExpression)
				{
					MarkColumnPseudo((NamedExpression)(object)comparison.L());
				}
				else
				{
					if (comparison.L() is ColumnReference)
					{
						VisitNode((DbObject)((ColumnReference)(object)comparison.L()).i());
					}
					else
					{
						if (comparison.L() is ArrayExpression)
						{
							SchemaNode[] items = ((ArrayExpression)(object)comparison.L()).GetItems();
							for (int i = 0; i < items.Length; i++)
							{
								SchemaNode item = items[i];
								if (item is NamedExpression)
								{
									MarkColumnPseudo((NamedExpression)(object)item);
								}
								else
								{
									if (item is RoutineReference)
									{
										MarkFunctionPseudo((RoutineReference)(object)item);
									}
								}
							}
						}
					}
				}
			}
			// base.Rewrite runs for every condition, marked or not.
			return base.Rewrite(condition);
		}

		private void MarkFunctionPseudo(RoutineReference routine)
		{
			if (!IsPseudoFunction(routine.GetName()))
			{
				return;
			}
			// A function with no metadata yet gets a placeholder descriptor with ordinal -1 plus
			// its name and alias, so the flag has something to attach to.
			ColumnMetadata2 metadata = routine.GetMetadata();
			if (metadata == null)
			{
				metadata = new ColumnMetadata2(new ErrorInfo(-1, "", "", "", "", routine.GetName(), routine.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Generic.IList<string>)null));
				routine.SetMetadata(metadata);
			}
			ColumnDescriptor column = metadata.E();
			ValueList<string> properties = new ValueList<string>();
			properties.Add("IsPseudoColumn");
			properties.Add("true");
			// Every field of the current descriptor is copied into a new ErrorInfo, together with
			// a property list holding just IsPseudoColumn and true, and handed to metadata.t.
			metadata.t(new ErrorInfo(column.GetOrdinal(), column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), column.GetBaseSchemaName(), column.GetNativeTypeName(), column.GetBaseColumnName(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), (System.Collections.Generic.IList<string>)properties));
		}

		private void MarkColumnPseudo(NamedExpression expression)
		{
			string tableName = expression.GetOwnerName();
			if (StringUtil.uu(tableName))
			{
				// When uu holds for the owner name, currentNode.GetKeyword() supplies the table
				// name used for matching.
				tableName = currentNode.GetKeyword();
			}
			if (!IsPseudoColumn(tableName, expression.GetName()))
			{
				return;
			}
			// Same placeholder-and-copy steps as MarkFunctionPseudo, applied to the column's
			// metadata.
			ColumnMetadata2 metadata = expression.GetMetadata();
			if (metadata == null)
			{
				metadata = new ColumnMetadata2(new ErrorInfo(-1, "", "", "", "", expression.GetName(), expression.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Generic.IList<string>)null));
				expression.SetMetadata(metadata);
			}
			ColumnDescriptor column = metadata.E();
			ValueList<string> properties = new ValueList<string>();
			properties.Add("IsPseudoColumn");
			properties.Add("true");
			metadata.t(new ErrorInfo(column.GetOrdinal(), column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), column.GetBaseSchemaName(), column.GetNativeTypeName(), column.GetBaseColumnName(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), (System.Collections.Generic.IList<string>)properties));
		}

		private bool IsPseudoColumn(string tableName, string columnName)
		{
			if (pseudoColumns != null)
			{
				string[] definitions = pseudoColumns;
				for (int i = 0; i < definitions.Length; i++)
				{
					string definition = definitions[i];
					try
					{
						// Every definition is parsed again on each call; one that throws or yields
						// no expression is skipped and the next is tried.
						CommandTextSource source = new CommandTextSource(definition);
						NamedExpression expression = QueryParser.x(source);
						if (expression != null)
						{
							string ownerName = expression.GetOwnerName();
							// A definition with an owner applies only to a table for which
							// nk(tableName, ownerName) holds; when uu holds for either name, the
							// owner is not checked.
							if (!StringUtil.uu(ownerName) && !StringUtil.uu(tableName) && !StringUtil.nk(tableName, ownerName))
							{
								continue;
							}
							if (StringUtil.nk(columnName, expression.GetName()))
							{
								return true;
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
			if (columnsByTable != null)
			{
				// Second source: the table's column mapping, where the column's IsPseudoColumn
				// property must pass nw; a CodedException here counts as no match.
				ColumnMapping columns = columnsByTable.t(tableName);
				if (columns != null)
				{
					try
					{
						if (columns.q(columnName) && StringUtil.nw(columns.UJ(columnName, "IsPseudoColumn"), false))
						{
							return true;
						}
					}
					catch (CodedException)
					{
					}
				}
			}
			return false;
		}

		private bool IsPseudoFunction(string name)
		{
			// Functions are matched only against the configured list; no per-table metadata is
			// consulted.
			if (pseudoFunctions != null)
			{
				string[] functions = pseudoFunctions;
				for (int i = 0; i < functions.Length; i++)
				{
					string function = functions[i];
					if (StringUtil.nk(function, name))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
