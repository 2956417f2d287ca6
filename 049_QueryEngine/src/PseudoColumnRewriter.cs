/*
 * Tree rewriter that flags pseudo columns in leaf expressions. Result columns and routine
 * references on either side, directly or inside an expression list, get binding metadata whose
 * property list holds IsPseudoColumn and true. A column qualifies when a configured entry matches
 * it or when the shared per-table column cache marks it. Routine references match by name against
 * a separate configured list. A subquery on the right side is processed before the base rewrite
 * continues.
 */
using System;

namespace QueryEngine {
	internal class PseudoColumnRewriter : SqlTreeRewriter {
		private string[] pseudoColumns;
		private string[] routinePseudoColumns;
		/// <summary>
		/// Column metadata keyed by table name, consulted after the configured list. It may be
		/// null.
		/// </summary>
		private SynchronizedTable<string, ColumnCollection2> tables;
		public PseudoColumnRewriter(IConnectionSettings schemaIndex, SynchronizedTable<string, ColumnCollection2> tables) {
			this.pseudoColumns = schemaIndex.GetStringArray(SettingKey.PseudoColumns, null);
			this.routinePseudoColumns = schemaIndex.GetStringArray(SettingKey.RoutinePseudoColumns, null);
			this.tables = tables;
		}

		protected override ExpressionBase Rewrite(ExpressionBase expression) {
			if (expression is LeafExpression) {
				LeafExpression leaf = (LeafExpression)expression;
				// The left operand accepts a routine reference directly, while the right operand
				// accepts one only inside a list.
				if (leaf.GetLeft() is ResultColumn) {
					this.MarkColumnPseudoColumn((ResultColumn)leaf.GetLeft());
				} else if (leaf.GetLeft() is RoutineReference) {
					this.MarkRoutinePseudoColumn((RoutineReference)leaf.GetLeft());
				} else if (leaf.GetLeft() is ExpressionList) {
					foreach (ExpressionBase item in ((ExpressionList)(leaf.GetLeft())).GetItems()) {
						if (item is ResultColumn) {
							this.MarkColumnPseudoColumn((ResultColumn)item);
						} else if (item is RoutineReference) {
							this.MarkRoutinePseudoColumn((RoutineReference)item);
						}
					}
				}
				if (leaf.GetRight() is ResultColumn) {
					this.MarkColumnPseudoColumn((ResultColumn)leaf.GetRight());
				}
				else if (leaf.GetRight() is SubqueryClause) {
					// Hands the subquery's inner expression to ProcessNode so its columns get the
					// same treatment.
					this.ProcessNode((IQueryNode)((SubqueryClause)(leaf.GetRight())).GetInnerExpression());
				} else if (leaf.GetRight() is ExpressionList) {
					foreach (ExpressionBase item in ((ExpressionList)(leaf.GetRight())).GetItems()) {
						if (item is ResultColumn) {
							this.MarkColumnPseudoColumn((ResultColumn)item);
						} else if (item is RoutineReference) {
							this.MarkRoutinePseudoColumn((RoutineReference)item);
						}
					}
				}

			}
			return base.Rewrite(expression);
		}
		private void MarkRoutinePseudoColumn(RoutineReference expression) {
			if (!this.IsRoutinePseudoColumn(expression.GetName())) return;
			var binding = expression.GetBinding();
			// Without a binding, a placeholder descriptor carrying the routine name and alias is
			// attached, so there is metadata to copy below.
			if (binding == null) {
				binding = new ColumnBinding(new ExtendedDescriptor(-1, "", "", "", "", expression.GetName(), expression.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
				expression.SetBinding(binding);
			}
			TypedList<string> properties = new TypedList<string>();
			properties.Add("IsPseudoColumn");
			properties.Add("true");
			// The descriptor is rebuilt value by value from the current metadata, except for the
			// property list. That list becomes just the IsPseudoColumn/true pair, which drops any
			// earlier properties.
			binding.SetMetadata(new ExtendedDescriptor(binding.GetMetadata().GetOrdinal(), binding.GetMetadata().GetName(), binding.GetMetadata().GetQualifier(), binding.GetMetadata().GetSchemaName(), binding.GetMetadata().GetCatalogName(), binding.GetMetadata().GetDisplayName(), binding.GetMetadata().GetTableName(), binding.GetMetadata().GetPrecision(), binding.GetMetadata().GetScale(), binding.GetMetadata().GetMaxLength(), binding.GetMetadata().GetFieldSize(), binding.GetMetadata().GetStoreIndex(), binding.GetMetadata().IsAutoIncrement(), binding.GetMetadata().IsReadOnly(), binding.GetMetadata().IsNullable(), binding.GetMetadata().IsUnique(), binding.GetMetadata().IsIndexed(), binding.GetMetadata().IsHidden(), binding.GetMetadata().IsComputed(), binding.GetMetadata().GetStoreTypeName(), binding.GetMetadata().GetCollationName(), properties));
		}
		private void MarkColumnPseudoColumn(ResultColumn expression) {
			string tableName = expression.GetTableName();
			// An unqualified column is checked against the current node's table.
			if (StringUtil.IsNullOrEmpty(tableName)) tableName = currentNode.GetTableName();
			if (!this.IsPseudoColumn(tableName, expression.GetColumnName())) return;
			var binding = expression.GetBinding();
			// A binding whose metadata is null is also replaced here, because the copy below reads
			// that metadata.
			if (binding == null || binding.GetMetadata() == null) {
				binding = new ColumnBinding(new ExtendedDescriptor(-1, "", "", "", "", expression.GetColumnName(), expression.GetAlias(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null));
				expression.SetBinding(binding);
			}
			TypedList<string> properties = new TypedList<string>();
			properties.Add("IsPseudoColumn");
			properties.Add("true");
			binding.SetMetadata(new ExtendedDescriptor(binding.GetMetadata().GetOrdinal(), binding.GetMetadata().GetName(), binding.GetMetadata().GetQualifier(), binding.GetMetadata().GetSchemaName(), binding.GetMetadata().GetCatalogName(), binding.GetMetadata().GetDisplayName(), binding.GetMetadata().GetTableName(), binding.GetMetadata().GetPrecision(), binding.GetMetadata().GetScale(), binding.GetMetadata().GetMaxLength(), binding.GetMetadata().GetFieldSize(), binding.GetMetadata().GetStoreIndex(), binding.GetMetadata().IsAutoIncrement(), binding.GetMetadata().IsReadOnly(), binding.GetMetadata().IsNullable(), binding.GetMetadata().IsUnique(), binding.GetMetadata().IsIndexed(), binding.GetMetadata().IsHidden(), binding.GetMetadata().IsComputed(), binding.GetMetadata().GetStoreTypeName(), binding.GetMetadata().GetCollationName(), properties));
		}
		private bool IsPseudoColumn(string tablename, string columnname) {
			if (this.pseudoColumns != null) {
				// Each configured entry is parsed as a column reference against an empty query
				// block. Entries that fail to parse or don't yield a ResultColumn are skipped.
				IQueryNode node = new QueryBlock((SqlDialect2)null);
				foreach (String item in this.pseudoColumns) {
					try {
						ExpressionBase parsed;
						if ((parsed = ColumnRefHelper.Parse(new TokenReader(item), node)) is ResultColumn) {
							ResultColumn column = (ResultColumn)parsed;
							String table;
							// Matches when the entry has no table, no table name was resolved, or
							// the tables agree ignoring case, and the column names agree ignoring
							// case. For example, an entry parsed with table emp and column rowid
							// matches emp.rowid or a rowid with no resolved table, but not
							// dept.rowid.
							if ((StringUtil.IsNullOrEmpty(table = column.GetTableName())
									|| StringUtil.IsNullOrEmpty(tablename) || StringUtil.EqualsIgnoreCase(tablename, table))
								&& (StringUtil.EqualsIgnoreCase(columnname, column.GetColumnName()))) {
								return true;
							}
						}
					} catch (Exception) { }
				}
			}
			if (this.tables != null) {
				ColumnCollection2 columns;
				// As a fallback, the cached column set for the table must contain the column and
				// have IsPseudoColumn extra info that reads as true. A missing table, any other
				// value, or a SinkException gives false.
				if ((columns = this.tables.GetItem(tablename)) != null) {
					try {
						bool hasColumn;
						if ((hasColumn = columns.ContainsColumn(columnname)) && StringUtil.ToBoolean(columns.GetExtraInfo(columnname, "IsPseudoColumn"), false))
							return true;
					} catch (SinkException) { }
				}
			}
			return false;
		}
		private bool IsRoutinePseudoColumn(string columnname) {
			if (this.routinePseudoColumns != null) {
				// Routine names match a configured entry ignoring case. With no list, no routine
				// is a pseudo column.
				foreach (String item in this.routinePseudoColumns) {
					if (StringUtil.EqualsIgnoreCase(item, columnname)) return true;
				}
			}
			return false;
		}
	}
}
