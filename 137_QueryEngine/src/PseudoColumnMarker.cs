/*
 * Two query-tree rewriters. PseudoColumnMarker inspects comparison filters: column references on
 * either side, function terms on the left, members of expression lists on either side, and the
 * inner node of a grouping node on the right. Any found in the session's pseudo-column or
 * pseudo-function options, or in table metadata, get their column definition rebuilt with an
 * IsPseudoColumn=true property. ConstantParameterizer normalizes table names through MetaHelper.R.
 * In the Criteria stage it swaps column expressions for generated @param references and appends a
 * matching typed parameter to the shared ExecutionContext.
 */
using System;
namespace QueryEngine {
	internal class PseudoColumnMarker : QueryTreeRewriter {
		
		private string[] pseudoColumns;
		
		private string[] pseudoFunctions;
		
		private SyncHashtable<string, ColumnMetadataCollection> tableMetadata;
		
		public PseudoColumnMarker(ISessionContext session, SyncHashtable<string, ColumnMetadataCollection> tableMetadata) {
			// Both option lists are read once here and stay null when the session gives no value.
			this.pseudoColumns = session.GetOptionListOrDefault(ConnectionOption.PseudoColumns, null);
			this.pseudoFunctions = session.GetOptionListOrDefault(ConnectionOption.PseudoFunctions, null);
			this.tableMetadata = tableMetadata;
		}
		
		protected override CaptureFilter Rewrite(CaptureFilter filter) {
			if ((filter is ComparisonNode)) {
				ComparisonNode comparison = ((ComparisonNode)(filter));
				if ((comparison.H() is ColumnExpression)) {
					this.MarkColumn(((ColumnExpression)(comparison.H())));
				}
				else {
					if ((comparison.H() is AggregateTerm)) {
						this.MarkFunction(((AggregateTerm)(comparison.H())));
					}
					else {
						if ((comparison.H() is ExprList)) {
							Expr[] items = ((ExprList)(comparison.H())).S();
							for (int index = 0; (index < items.Length); 
							index = (index + 1)) {
								Expr item = items[index];
								if ((item is ColumnExpression)) {
									this.MarkColumn(((ColumnExpression)(item)));
								}
								else {
									if ((item is AggregateTerm)) {
										this.MarkFunction(((AggregateTerm)(item)));
									}
								}
							}
						}
					}
				}
				if ((comparison.I() is ColumnExpression)) {
					this.MarkColumn(((ColumnExpression)(comparison.I())));
				}
				else {
					if ((comparison.I() is GroupingNode)) {
						// A grouping node on the right is not marked directly; its inner node is
						// handed to VisitNode for its own traversal.
						this.VisitNode(((DbObject)(((GroupingNode)(comparison.I())).M())));
					}
					else {
						if ((comparison.I() is ExprList)) {
							Expr[] items = ((ExprList)(comparison.I())).S();
							for (int index = 0; (index < items.Length); 
							index = (index + 1)) {
								Expr item = items[index];
								if ((item is ColumnExpression)) {
									this.MarkColumn(((ColumnExpression)(item)));
								}
								else {
									if ((item is AggregateTerm)) {
										this.MarkFunction(((AggregateTerm)(item)));
									}
								}
							}
						}
					}
				}
			}
			// Marking changes the operands' specs directly, and the filter itself still goes
			// through the base rewrite.
			return base.Rewrite(filter);
		}
		
		private void MarkFunction(AggregateTerm term) {
			if (!(this.IsPseudoFunction(term.e()))) {
				return;
			}
			// A term with no spec gets one built from its own names with type -99, attached
			// through g before it is marked.
			ColumnSpec spec = term.I();
			if ((spec == null)) {
				spec = new ColumnSpec(new ColumnDefinition3(-1, "", "", "", "", term.e(), term.n(), -99, 0, 0, 0, 0, 
								false, false, false, true, true, false, false, null, null, null));
				term.g(spec);
			}
			IColumnInfo info = spec.M();
			ItemList<string> properties = new ItemList<string>();
			properties.Add("IsPseudoColumn");
			properties.Add("true");
			// The definition is rebuilt rather than edited. Every field is copied from the old
			// one, and a fresh property list holding the pair IsPseudoColumn, true is passed as
			// the last argument.
			spec.M(new ColumnDefinition3(info.mJ(), info.mw(), info.mK(), info.mc(), info.mq(), info.mf(), info.mu(), info.mm(), 
						info.mX(), info.mr(), info.mv(), info.mG(), info.mN(), info.mZ(), info.Xa(), info.XE(), info.Xl(), 
						info.Xy(), info.Xi(), info.Xs(), info.Xh(), properties));
		}
		
		private void MarkColumn(ColumnExpression column) {
			string table = column.M();
			// When StringUtil.wF holds for the qualifier, DefaultSettings.A() supplies the table
			// used for both lookups.
			if (StringUtil.wF(table)) {
				table = DefaultSettings.A();
			}
			if (this.IsPseudoColumn(table, column.e())) {
				ColumnSpec spec = column.I();
				if ((spec == null)) {
					spec = new ColumnSpec(new ColumnDefinition3(-1, "", "", "", "", column.e(), column.n(), -99, 0, 0, 0, 0, 
									false, false, false, true, true, false, false, null, null, null));
					column.g(spec);
				}
				IColumnInfo info = spec.M();
				ItemList<string> properties = new ItemList<string>();
				properties.Add("IsPseudoColumn");
				properties.Add("true");
				spec.M(new ColumnDefinition3(info.mJ(), info.mw(), info.mK(), info.mc(), info.mq(), info.mf(), info.mu(), info.mm(), 
							info.mX(), info.mr(), info.mv(), info.mG(), info.mN(), info.mZ(), info.Xa(), info.XE(), 
							info.Xl(), info.Xy(), info.Xi(), info.Xs(), info.Xh(), properties));
			}
		}
		
		private bool IsPseudoColumn(string table, string columnName) {
			if ((this.pseudoColumns != null)) {
				DbObject context = new JoinStatement(null);
				string[] entries = this.pseudoColumns;
				string entry;
				int index;
				// Each configured entry is parsed as an expression. A column entry matches when
				// the column names agree through StringUtil.Ay, and either table passes
				// StringUtil.wF or the two tables agree.
				for (index = 0; (index < entries.Length); index = (index + 1)) {
					entry = entries[index];
					// Entries that fail to parse are skipped silently.
					try {
						SqlText text = new SqlText(entry);
						Expr parsed = SqlParser.U(text, context);
						if ((parsed is ColumnExpression)) {
							ColumnExpression column = ((ColumnExpression)(parsed));
							string columnTable = column.M();
							if (((StringUtil.wF(columnTable) 
										|| (StringUtil.wF(table) 
										|| StringUtil.Ay(table, columnTable))) 
										&& StringUtil.Ay(columnName, column.e()))) {
								return true;
							}
						}
					}
					catch (System.Exception ) {
					}
				}
			}
			// If the option list gives no match, the table's metadata decides: the column must
			// exist there, and its IsPseudoColumn property must pass StringUtil.Ax. A CdcException
			// from the lookup counts as no.
			if ((this.tableMetadata != null)) {
				ColumnMetadataCollection metadata = this.tableMetadata.Get(table);
				if ((metadata != null)) {
					try {
						if (metadata.U(columnName)) {
							if (StringUtil.Ax(metadata.GetProperty(columnName, "IsPseudoColumn"), false)) {
								return true;
							}
						}
					}
					catch (CdcException ) {
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// A null option list means no function is pseudo; otherwise the name is matched linearly
		/// through StringUtil.Ay.
		/// </summary>
		private bool IsPseudoFunction(string name) {
			if ((this.pseudoFunctions != null)) {
				string[] names = this.pseudoFunctions;
				string candidate;
				int index;
				for (index = 0; (index < names.Length); index = (index + 1)) {
					candidate = names[index];
					if (StringUtil.Ay(candidate, name)) {
						return true;
					}
				}
			}
			return false;
		}
	}
	
	
	
	internal sealed class ConstantParameterizer : QueryTreeRewriter {
		
		private DataConnection connection;
		
		private ExecutionContext parameters;
		
		private ItemList<string> parameterNames;
		
		public ConstantParameterizer(DataConnection connection, ExecutionContext parameters) {
			this.connection = connection;
			this.parameters = parameters;
			// Seeded with the names of parameters already in the context, so generated names never
			// reuse one.
			this.parameterNames = new ItemList<string>();
			if ((parameters != null)) {
				for (int index = 0; (index < parameters.fv()); index = (index + 1)) {
					this.parameterNames.Add(parameters.A(index).Q());
				}
			}
		}
		
		protected override TableInfo Rewrite(TableInfo table) {
			string name = table.A();
			if (!(StringUtil.wF(name))) {
				string normalized = MetaHelper.R(name);
				// Only a name that changes under MetaHelper.R is rebuilt; an alias equal to the
				// old name follows it to the normalized one.
				if (!(StringUtil.Ay(name, normalized))) {
					string alias = table.C();
					if (StringUtil.Ay(name, alias)) {
						alias = normalized;
					}
					return new TableInfo(table.I(), table.V(), normalized, alias, table.R(), table.H(), table.L(), table.B());
				}
			}
			return base.Rewrite(table);
		}
		
		protected override Expression Rewrite(Expression expression) {
			// Parameterizing happens only in the Criteria stage, only with a parameter context,
			// and only for column expressions where fP is false; a Null-kind value is left as it
			// is.
			if ((this.currentStage == ExecutionMode.Criteria)) {
				ColumnMetadataCollection metadata = null;
				if (((expression is ColumnExpression) 
							&& !expression.fP() 
							&& (this.parameters != null))) {
					MarkerStyle value = expression.Q();
					DataKind kind = value.U();
					if ((kind == DataKind.Null)) {
						return expression;
					}
					// With param0 and param1 already taken this yields param2, which is recorded
					// at once so that the next replacement moves on.
					string name = GetUniqueName("param", this.parameterNames, 0);
					ColumnExpression replacement;
					if (expression.ma()) {
						replacement = new ColumnExpression(expression.fv(), expression.e(), expression.n(), new BoolConstant(("@" + name)));
					}
					else {
						replacement = new ColumnExpression(expression.fv(), expression.e(), new BoolConstant(("@" + name)));
					}
					this.parameterNames.Add(name);
					IParameterItem parameter;
					if ((kind == DataKind.Boolean)) {
						// Booleans bind as code 3 through B(false) and numbers as 8 through j(0d);
						// kinds not listed use the value's own Y().
						parameter = new IParameterItem(name, 3, value.B(false));
					}
					else {
						if ((kind == DataKind.Number)) {
							parameter = new IParameterItem(name, 8, value.j(0d));
						}
						else {
							if ((kind == DataKind.String)) {
								int dataType = 16;
								// String values take their code from the column metadata of the
								// default table, falling back to 16 when the column is absent.
								if ((metadata == null)) {
									string tableName = MetaHelper.R(DefaultSettings.A());
									metadata = this.connection.QueryColumns(null, null, tableName);
								}
								string columnName = expression.e();
								if (metadata.U(columnName)) {
									dataType = metadata.GetDataTypeCodeByName(columnName);
								}
								// Codes 5 and 6 convert the value through A(TimeValueBox.M()); any
								// other code passes the text from Q("").
								if (((dataType == 5) 
											|| (dataType == 6))) {
									parameter = new IParameterItem(name, dataType, value.A(TimeValueBox.M()));
								}
								else {
									parameter = new IParameterItem(name, dataType, value.Q(""));
								}
							}
							else {
								parameter = new IParameterItem(name, value.Y());
							}
						}
					}
					// The parameter is appended to the ExecutionContext given to the constructor,
					// under the same name the replacement refers to.
					this.parameters.Add(parameter);
					return replacement;
				}
			}
			return base.Rewrite(expression);
		}
		
		private static string GetUniqueName(string prefix, ItemList<string> names, int index) {
			while (names.Contains((prefix + index))) {
				index = (index + 1);
			}
			return (prefix + index);
		}
	}
}
