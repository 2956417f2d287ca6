/*
 * Answers requests for named parts of the current statement. ResolveToList hands the name to
 * ResolveItem, which takes the statement's tree and matches the name against the item constants
 * through StringUtil.Ay. ResolveItem then renders the matching part with a SqlDialect formatter,
 * and the text comes back wrapped in a one-element JsonArray. A name that matches nothing, or
 * whose node does not have the expected shape, resolves to an empty string, which is still
 * wrapped.
 */
using System;
namespace QueryEngine {
	internal class QueryItemResolver : IMetadataProvider {
		
		private static string QueryItem = "Query";
		
		private static string SelectColumnsItem = "SelectColumns";
		
		private static string TableItem = "Table";
		
		private static string IsJoinItem = "Isjoin";
		
		private static string JoinTableItem = "Jointable";
		
		private static string CriteriaItem = "Criteria";
		
		private static string ResolvedCriteriaItem = "ResolvedCriteria";
		
		private static string OrderByItem = "Orderby";
		
		private static string GroupByItem = "Groupby";
		
		private static string LimitItem = "Limit";
		
		private static string OffsetItem = "Offset";
		
		private static string InsertSelectItem = "Insertselect";
		
		private static string UpdateSelectItem = "Updateselect";
		
		private static string UpsertSelectItem = "Upsertselect";
		
		private static string DeleteSelectItem = "Deleteselect";
		
		private static string BulkOperationColumnsItem = "Bulkoperationcolumns";
		
		private static string TempTableColumnsItem = "Temptablecolumns";
		
		private static string NullUpdatesItem = "Nullupdates";
		
		private static string IsSchemaOnlyItem = "Isschemaonly";
		
		private CommandParameter statement;
		
		private ExecutionContext parameters;
		
		/// <summary>
		/// A value of 2 is the only one that makes Isschemaonly resolve to True.
		/// </summary>
		private int queryKind;
		
		public QueryItemResolver(CommandParameter statement, ExecutionContext parameters, int queryKind) {
			this.statement = statement;
			this.parameters = parameters;
			this.queryKind = queryKind;
		}
		
		public System.Collections.ArrayList ResolveToList(string name) {
			// A null result from ResolveItem becomes a null list. Any exception, including one
			// from formatting, is rethrown as a CdcException carrying the formatted message, with
			// the original as the inner exception.
			try {
				string value = this.ResolveItem(name);
				if ((null == value)) {
					return null;
				}
				JsonArray list = new JsonArray();
				list.Add(((object)(value)));
				return list;
			}
			catch (System.Exception ex) {
				throw new CdcException("ADOQueryItem", ExceptionFormatter.k(ex), ex);
			}
		}
		
		/// <summary>
		/// Returns an empty string for any name and value.
		/// </summary>
		public string GetParameterText(string name, string value) {
			string text = "";
			return text;
		}
		
		public string[] GetPropertyNames() {
			string[] names = new string[] {
					QueryItem,
					SelectColumnsItem,
					TableItem,
					IsJoinItem,
					JoinTableItem,
					CriteriaItem,
					OrderByItem,
					GroupByItem,
					LimitItem,
					OffsetItem,
					InsertSelectItem,
					UpdateSelectItem,
					UpsertSelectItem,
					DeleteSelectItem,
					BulkOperationColumnsItem,
					TempTableColumnsItem,
					NullUpdatesItem,
					IsSchemaOnlyItem};
			return names;
		}
		
		public string GetAliasPrefix() {
			string prefix = "_query";
			return prefix;
		}
		
		private string ResolveItem(string name) {
			// There are two formatters. The plain one renders every item except ResolvedCriteria,
			// which uses the one obtained from ff() after its options are given S(true).
			SqlDialect formatter = SqlDialect.U();
			SqlDialect resolvedFormatter = formatter.ff();
			ReplParamTemplate options = resolvedFormatter.x();
			options.S(true);
			resolvedFormatter.mF(options);
			DbObject node = this.statement.U();
			// With no tree, every name resolves to an empty string.
			if ((node != null)) {
				if (StringUtil.Ay(QueryItem, name)) {
					if ((this.statement != null)) {
						// Query answers with the statement's M() rather than a rendering of the
						// tree.
						return this.statement.M();
					}
				}
				else {
					if (StringUtil.Ay(SelectColumnsItem, name)) {
						return formatter.mm(node.fJ());
					}
					if (StringUtil.Ay(TableItem, name)) {
						return formatter.mI(node.fu());
					}
					if (StringUtil.Ay(IsJoinItem, name)) {
						// Isjoin and Isschemaonly answer with the strings True or False.
						TableInfo table = node.fu();
						return (table.ID() ? 
									"True" : 
									"False");
					}
					if (StringUtil.Ay(JoinTableItem, name)) {
						TableInfo table = node.fu();
						// Jointable needs a join whose R() is set; otherwise control skips the
						// rest of the else chain and ends at the empty string.
						if ((table.ID() 
									&& (table.R() != null))) {
							return formatter.mI(table.R().U());
						}
					}
					else {
						if (StringUtil.Ay(CriteriaItem, name)) {
							return formatter.mw(node.fw());
						}
						if (StringUtil.Ay(ResolvedCriteriaItem, name)) {
							return resolvedFormatter.mw(node.fw());
						}
						if (StringUtil.Ay(OrderByItem, name)) {
							// Order-by text exists only for a JoinStatement, and Limit and Offset
							// only for a ColumnSet; other nodes fall through to an empty string.
							if ((node is JoinStatement)) {
								return formatter.mn(((JoinStatement)(node)).my());
							}
						}
						else {
							if (StringUtil.Ay(GroupByItem, name)) {
								return ((node is JoinStatement) ? 
											formatter.md(((JoinStatement)(node)).mh()) : 
											"");
							}
							if (StringUtil.Ay(LimitItem, name)) {
								if ((node is ColumnSet)) {
									return formatter.mj(((ColumnSet)(node)).O());
								}
							}
							else {
								if (StringUtil.Ay(OffsetItem, name)) {
									if ((node is ColumnSet)) {
										return formatter.mj(((ColumnSet)(node)).U());
									}
								}
								else {
									// Insert, update, upsert and delete selects render the whole
									// node through mt, each only when the node has the expected
									// type and its inner part is set.
									if (StringUtil.Ay(InsertSelectItem, name)) {
										if (((node is InsertSelect) 
													&& (((InsertSelect)(node)).H() != null))) {
											return formatter.mt(node);
										}
									}
									else {
										if (StringUtil.Ay(UpdateSelectItem, name)) {
											if (((node is DeleteStatement2) 
														&& (((DeleteStatement2)(node)).V() != null))) {
												return formatter.mt(node);
											}
										}
										else {
											if (StringUtil.Ay(UpsertSelectItem, name)) {
												if (((node is UpsertSelect) 
															&& (((UpsertSelect)(node)).H() != null))) {
													return formatter.mt(node);
												}
											}
											else {
												if (StringUtil.Ay(DeleteSelectItem, name)) {
													if (((node is DeleteSelect) 
																&& (((DeleteSelect)(node)).j() != null))) {
														return formatter.mt(node);
													}
												}
												else {
													if (StringUtil.Ay(BulkOperationColumnsItem, name)) {
														// For the first three kinds the node's own columns
														// are listed, but a DeleteSelect lists the columns
														// of its inner j() part.
														if (((node is InsertSelect) 
																	&& (((InsertSelect)(node)).H() != null))) {
															return formatter.mm(node.fJ());
														}
														if (((node is DeleteStatement2) 
																	&& (((DeleteStatement2)(node)).V() != null))) {
															return formatter.mm(node.fJ());
														}
														if (((node is UpsertSelect) 
																	&& (((UpsertSelect)(node)).H() != null))) {
															return formatter.mm(node.fJ());
														}
														if (((node is DeleteSelect) 
																	&& (((DeleteSelect)(node)).j() != null))) {
															return formatter.mm(((DeleteSelect)(node)).j().fJ());
														}
													}
													else {
														if (StringUtil.Ay(TempTableColumnsItem, name)) {
															// Temp-table columns come from the inner part: H()
															// for InsertSelect and UpsertSelect, j() for
															// DeleteSelect, and V() for DeleteStatement2.
															if (((node is InsertSelect) 
																		&& (((InsertSelect)(node)).H() != null))) {
																return formatter.mm(((InsertSelect)(node)).H().fJ());
															}
															if (((node is DeleteSelect) 
																		&& (((DeleteSelect)(node)).j() != null))) {
																return formatter.mm(((DeleteSelect)(node)).j().fJ());
															}
															if (((node is DeleteStatement2) 
																		&& (((DeleteStatement2)(node)).V() != null))) {
																return formatter.mm(((DeleteStatement2)(node)).V().fJ());
															}
															if (((node is UpsertSelect) 
																		&& (((UpsertSelect)(node)).H() != null))) {
																return formatter.mm(((UpsertSelect)(node)).H().fJ());
															}
														}
														else {
															if (StringUtil.Ay(NullUpdatesItem, name)) {
																// Null-update columns are built by
																// ColumnListFormatter from the whole node, whatever
																// its type.
																return new ColumnListFormatter().BuildColumnList(node);
															}
															if (StringUtil.Ay(IsSchemaOnlyItem, name)) {
																return ((this.queryKind == 2) ? 
																			"True" : 
																			"False");
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return "";
		}
	}
}
