using System;

namespace rfo150q {
internal class FBw : Bv {
	private FJn<string, string> tableAliases= null;
	private string cachedFields= null;
	private FJT<WW> joins= new FJT<WW>();
	private FJn<string, string> pseudoColumnValues= new FJn<string, string>();  // Used for criteria.
	private FJn<string, string> pseudoColumns= new FJn<string, string>();  // Used for field lists.
	private bool isJoin= false;
	private bool hasParentToChildInnerJoin= false;
	private bool hasChildToParentInnerJoin= false;
	private int parentToChildCount= 0;
	private FJn<string, string> childRelationships= new FJn<string, string>();
	private string mainTable= "";
	private zK criteria= null;
	private bool initialized= false;
	private string deletedStart= null;
	private string deletedEnd= null;
	
	/// <summary>
	/// Initializes the converter with the configured pseudo columns.
	/// </summary>
	public FBw() : base() {
		string pseudoColumnList= FBm.cis.x("PseudoColumns");
		string[] names= FvE.Rj(pseudoColumnList.ToLower(), ",");
		for (int i= 0; i < names.Length; i++) {
			pseudoColumns.A(names[i], names[i]);
		}
	}
	
	/// <summary>
	/// Retrieves the tokens set for SFSql.
	/// </summary>
	/// <returns> Returns a List of tokens. </returns>
	public override FJT<string> Gf() {
		FJT<string> tokens= base.Gf();
		tokens.Add("SFCriteria");
		tokens.Add("SFMainTable");
		tokens.Add("SFFields");
		tokens.Add("SFGetDeletedStart");
		tokens.Add("SFGetDeletedEnd");
		tokens.Add("GroupBy");
		return tokens;
	}
	
	/// <summary>
	/// Generates the SOQL text for the given token.
	/// </summary>
	/// <param name="token"> A reference to the token to be replaced. </param>
	/// <param name="pagingInfo"> A data holder object for paging information. </param>
	/// <returns> The converted SOQL text. </returns>
	public override string XH(string token, PH pagingInfo) {
		string result= ConvertToken(token, pagingInfo);
		if (result == null || result.Length <= 0) {
			result= base.XH(token, pagingInfo);
		}
		return result;
	}
	
	/// <summary>
	/// Reads a list-valued property from a table's metadata row.
	/// </summary>
	/// <param name="row"> The metadata row of the table. </param>
	/// <param name="name"> The name of the property. </param>
	/// <returns> The values of the property, or an empty array if it is not set. </returns>
	private string[] GetListValue(FKE row, string name) {
		string[] result= new string[0];
		if (row.ve(name) != null) {
			result= FvE.RX(row.ve(name), false);
		}
		return result;
	}
	
	/// <summary>
	/// Identifies the relation between two join tables, and returns a WhereMap object with the appropriate relationship name for Salesforce.com queries.
	/// 
	/// Applicable only when joining two tables, there is no checking for strange join conditions like A.Name = B.Type.
	/// </summary>
	/// <param name="pagingInfo"> A data holder object for paging information. </param>
	/// <param name="leftTable"> The table on the left side of the join. </param>
	/// <param name="rightTable"> The table on the right side of the join. </param>
	/// <returns> Returns a valid relationship for join queries in Salesforce.com. </returns>
	private WW FindRelationship(PH pagingInfo, string leftTable, string rightTable) {
		if (FwG.h(leftTable, rightTable)) {
			throw new FDE("InvalidJoin", "Self-join queries are not supported.");
		}
		WW result= new WW();
		result.G= false;
		result.R= leftTable;
		result.Y= rightTable;
		FKE leftMeta= pagingInfo.m.M(leftTable.ToLower()).J(0);
		FKE rightMeta= pagingInfo.m.M(rightTable.ToLower()).J(0);
		string[] leftChildTables= GetListValue(leftMeta, "childtables");
		string[] rightChildTables= GetListValue(rightMeta, "childtables");
		string[] childRelatedCols1= GetListValue(leftMeta, "childtableRelatedFields");
		string[] childRelatedCols2= GetListValue(rightMeta, "childtableRelatedFields");
		string[] relNames1= GetListValue(leftMeta, "RelationshipNames");
		string[] relNames2= GetListValue(rightMeta, "RelationshipNames");
		string relType= pseudoColumnValues.M("SFRealtionshipType");
		if (leftChildTables.Length != relNames1.Length || rightChildTables.Length != relNames2.Length) {
			throw new FDE("InternalError", "Unable to get the child tables and the relationship necessary to execute a join query.");
		}
		
		string join1LeftOperand= "";
		string join1RightOperand= "";
		string relJoinCol1= "";
		string relJoinCol2= "";
		
		// Look in join criteria first...
		if (pagingInfo.H != null && pagingInfo.H.V() != null) {
			FGU joinColumnsData= pagingInfo.H.V();
			foreach (zH curJoinData in joinColumnsData.bio) {
				if (curJoinData.biy != null && FwG.h(rightTable, curJoinData.E)) {
					join1LeftOperand= ((zw)curJoinData.biy).biw.K;
					join1RightOperand= ((zw)curJoinData.biy).A.K;
					break;
				}
			}
		}
		if (join1LeftOperand != "") {
			string[] leftParts= FvE.Rj(join1LeftOperand, ".");
			string[] rigthParts= FvE.Rj(join1RightOperand, ".");
			if (ResolveTableName(leftParts[0], tableAliases).Equals(leftTable)) {
				relJoinCol1= leftParts[1];
				relJoinCol2= rigthParts[1];
			} else if (ResolveTableName(rigthParts[0], tableAliases).Equals(leftTable)) {
				relJoinCol1= rigthParts[1];
				relJoinCol2= leftParts[1];
			}
		}
		
		// Parent-to-child direction...
		if (!relJoinCol1.Equals("")) {
			for (int i= 0; i < childRelatedCols2.Length; i++) {
				if (relJoinCol1.Equals(childRelatedCols2[i]) && FwG.h(leftTable, rightChildTables[i])) {
					foreach (FKE colData in pagingInfo.m.M(leftTable.ToLower())) {
						if (FwG.h(relJoinCol1, colData.ve("columnname"))) {
							result.G= true;
							result.O= colData.ve("relationshipName");
							result.A= false;
							break;
						}
					}
					break;
				}
			}
		}
		
		// Child-to-parent direction...
		if (result.O == null && !relJoinCol2.Equals("")) {
			for (int i= 0; i < childRelatedCols1.Length; i++) {
				if (relJoinCol2.Equals(childRelatedCols1[i]) && FwG.h(rightTable, leftChildTables[i])) {
					result.G= true;
					result.H= relNames1[i];
					result.A= true;
					break;
				}
			}
		}
		
		if (result.O == null && result.H == null) {
			// Because we may not get any valid join columns to look at from the pagingInfo, parse the ReferenceTo on the columns in the left table to get the valid relationship name...
			foreach (FKE colData in pagingInfo.m.M(leftTable.ToLower())) {
				string refToTableName= colData.ve("referenceto");
				if ((relJoinCol1.Equals("") || FwG.h(relJoinCol1, colData.ve("columnname"))) && (!FvE.Bj(refToTableName) && refToTableName.ToLower().Contains(rightTable.ToLower()))) {
					result.O= colData.ve("relationshipName");
					result.G= true;
					result.A= false;
					break;
				}
			}
			if (result.O == null || (relType != null && FwG.h(relType, "ParentToChild"))) {
				// No reference found or a parent-to-child relationship was requested, so look in the child tables of the left table...
				result.O= null;
				for (int i= 0; i < leftChildTables.Length; i++) {
					string childTable= leftChildTables[i].Trim();
					if (FwG.h(childTable, rightTable) && !relNames1[i].Trim().Equals("")) {
						result.H= relNames1[i].Trim();
						result.G= true;
						result.A= true;
						break;
					}
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Resolves the given table.column expression against the join context that is set from the join criteria.
	/// </summary>
	/// <param name="column"> The column name for which we need the context information. </param>
	/// <param name="queryInfo"> The parsed query. </param>
	/// <returns> The expanded column expression together with its table information. </returns>
	private Wy ResolveColumn(string column, zX queryInfo) {
		return ResolveColumn(column, false, queryInfo);
	}
	
	/// <summary>
	/// Resolves the given table.column expression against the join context that is set from the join criteria.
	/// </summary>
	/// <param name="column"> The column name for which we need the context information. </param>
	/// <param name="plainColumnName"> Whether the mapping of a child-to-parent column uses the plain column name. </param>
	/// <param name="queryInfo"> The parsed query. </param>
	/// <returns> The expanded column expression together with its table information. </returns>
	private Wy ResolveColumn(string column, bool plainColumnName, zX queryInfo) {
		string[] parts= SplitColumnName(column);
		string tableName= ResolveTableName(parts[0], tableAliases);
		
		Wy result= new Wy();
		result.e= tableName;
		
		string columnName= queryInfo.R(tableName, parts[1]);
		result.s= columnName;
		
		foreach (WW joinData in joins) {
			if (FwG.h(tableName, joinData.R)) {
				result.m= GetTableAlias(joinData, queryInfo.b.ToString()) + "." + columnName;
				result.q= columnName + "=" + joinData.R + "_" + columnName;
				result.Y= joinData.R;
			}
			if (FwG.h(tableName, joinData.Y)) {
				if (joinData.A) {
					result.m= joinData.Y + "." + columnName;
					result.q= joinData.H + "_records_" + columnName + "=" + joinData.Y + "_" + columnName;
					result.Y= joinData.Y;
				} else {
					result.m= GetTableAlias(joinData, queryInfo.b.ToString()) + "." + joinData.O + "." + columnName;
					if (plainColumnName) {
						result.q= columnName + "=" + joinData.Y + "_" + columnName;
					} else {
						result.q= joinData.O + "_" + columnName + "=" + joinData.Y + "_" + columnName;
					}
					result.Y= joinData.R;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Returns the aliased name for the left table in the supplied joinData object.
	/// </summary>
	/// <param name="joinData"> A WhereMap object that has the left and right join table information. </param>
	/// <param name="schemaName"> The schema/catalog name for which we need to return the alias. </param>
	/// <returns> A String that is the alias name corresponding to this schemaName. </returns>
	private string GetTableAlias(WW joinData, string schemaName) {
		string result= joinData.R;
		if (!FwG.h(schemaName, joinData.R)) {
			foreach (WW otherJoin in joins) {
				if (otherJoin.Y.ToLower().Equals(joinData.R.ToLower()) && otherJoin.O != null) {
					result= otherJoin.O;
					break;
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Tries to establish the joining columns between tables from the criteria.
	/// </summary>
	/// <param name="pagingInfo"> A data holder object for paging information. </param>
	private void BuildJoins(PH pagingInfo) {
		// Resolves the relationship for each joined table.
		foreach (zH curData in pagingInfo.H.V().bio) {
			string joinType= curData.X.ToUpper();
			WW joinData= FindRelationship(pagingInfo, mainTable, curData.E);
			if (!joinData.G) {
				WW newJoinData= null;
				foreach (zH cd in pagingInfo.H.V().bio) {
					if (!curData.E.Equals(cd.E)) {
						newJoinData= FindRelationship(pagingInfo, cd.E, curData.E);
					} else {
						continue;
					}
					if (newJoinData.G) {
						break;
					}
				}
				if (newJoinData != null && newJoinData.G) {
					joinData= newJoinData;
				} else {
					throw new FDE("InvalidJoin", "Salesforce allows you to join based on a relationship between tables. There is no valid relationship from table " + joinData.R + " to " + joinData.Y + " for the join condition specified in the query.");
				}
			}
			if (joinData.A) {
				if (joinType.Equals("INNER") || joinType.Equals("NATURAL")) {
					hasParentToChildInnerJoin= true;
				}
				parentToChildCount++;
				childRelationships.A(joinData.Y.ToLower(), joinData.H);
			} else {
				if (joinType.Equals("INNER") || joinType.Equals("NATURAL")) {
					hasChildToParentInnerJoin= true;
				}
			}
			joins.Add(joinData);
		}
	}
	
	/// <summary>
	/// Converts the token contents and returns an appropriate SOQL string.
	/// </summary>
	/// <param name="token"> The clause Name to be returned. </param>
	/// <param name="pagingInfo"> A data holder object for paging information. </param>
	/// <returns> Returns a SOQL string or an appropriate data structure that was asked for. </returns>
	private string ConvertToken(string token, PH pagingInfo) {
		FJT<FKE> metadata= pagingInfo.P;
		if (pagingInfo.H != null && pagingInfo.H.V() != null) {
			if (!initialized) {
				this.criteria= RemovePseudoColumnConditions(pagingInfo.H.V().bim);
				mainTable= pagingInfo.H.V().bil;
				this.tableAliases= pagingInfo.H.V().y;
				
				if (pagingInfo.H.V().bio.J() > 0) {
					isJoin= true;
					zK rootCriteria= pagingInfo.H.V().bim;
					this.criteria= RemoveJoinConditions(rootCriteria, pagingInfo.m, pagingInfo.H.V().bio);
					this.BuildJoins(pagingInfo);
				}
				
				initialized= true;
			}
		} else if (pagingInfo.H != null && pagingInfo.H.BA() != null) {
			mainTable= pagingInfo.H.BA().bil;
			this.criteria= pagingInfo.H.BA().bim;
		}
		
		string result= "";
		if (FwG.h(token, "SFJoinRightTable")) {
			if (pagingInfo.H.V() != null && pagingInfo.H.V().bio.J() == 1) {
				zH joinEntry= pagingInfo.H.V().bio.J(0);
				result= joinEntry.E;
			} else {
				result= "";
			}
		} else if (FwG.h(token, "P2CInnerJoin")) {
			result= "" + hasParentToChildInnerJoin;
		} else if (FwG.h(token, "C2PInnerJoin")) {
			result= "" + hasChildToParentInnerJoin;
		} else if (FwG.h(token, "SFJoinTables")) {
			FJA joinTables= new FJA();
			foreach (WW joinData in joins) {
				string tableLeft= joinData.R;
				string tableRight= joinData.Y;
				if (!joinData.A) {
					tableRight= joinData.O;
				}
				if (!joinTables.Contains(tableLeft)) {
					joinTables.Add(tableLeft);
				}
				if (!joinTables.Contains(tableRight)) {
					joinTables.Add(tableRight);
				}
				if (joinData.A) {
					// Also add the child relationship as it is a real sub-select query...
					string tableLeft2= joinData.H;
					if (!joinTables.Contains(tableLeft2)) {
						joinTables.Add(tableLeft2);
					}
				}
			}
			
			// Comma seperate the tables...
			FwY joinedTables= new FwY();
			for (int i= 0; i < joinTables.J(); i++) {
				if (i != 0) {
					joinedTables.vf(",");
				}
				joinedTables.vf(joinTables.k(i));
			}
			result= joinedTables.ToString();
		} else if (FwG.h(token, "SFJoinOnRight")) {
			string qa= "";
			if (pagingInfo.H.V() != null && pagingInfo.H.V().bio.J() == 1) {
				zH curData= pagingInfo.H.V().bio.J(0);
				if (curData.biy == null) {
					// Unable to parse the join criteria before. Last step...
					RemoveJoinConditions(pagingInfo.H.V().bim, pagingInfo.m, pagingInfo.H.V().bio);
				}
				if (curData.biy != null && curData.biy is zw) {
					zw joinCondition= (zw)curData.biy;
					String leftOperand= joinCondition.biw.K;
					String rightOperand= joinCondition.A.K;
					string firstTable= pagingInfo.H.V().bil;
					if (leftOperand.ToLower().StartsWith(firstTable.ToLower())) {
						qa= rightOperand;
					} else {
						qa= leftOperand;
					}
					
					// Has to be table.column..
					String[] columnparts= FvE.Rj(qa, ".");
					if (columnparts.Length > 1) {
						String tableName= ResolveTableName(columnparts[columnparts.Length-2], pagingInfo.H.V().y);
						qa= tableName + "." + columnparts[columnparts.Length-1];
					} else {
						throw new FDE("InvalidColumn", "Unexpected column name " + qa + " in the join criteria.");
					}
				}
			}
			result= qa;
		} else if (FwG.h(token, "SFCriteria")) {
			FwY cr= new FwY();
			zK newCritNode= this.criteria;
			if (pagingInfo.H.V() != null && pagingInfo.H.V().bim != null) {
				if (isJoin && parentToChildCount > 0) {  // Take care of parent-to-child joins...
					WP tableCriteria= ExtractTableCriteria(mainTable, this.criteria);
					if (tableCriteria != null) {
						AppendCriteria(pagingInfo, tableCriteria.I, cr, pagingInfo.bcu, metadata, pagingInfo.H.V().bik);
					}
					foreach (zH joinCondition in pagingInfo.H.V().bio) {
						string tableName= joinCondition.E;
						if (childRelationships.ContainsKey(tableName.ToLower())) {
							continue;
						}
						tableCriteria= ExtractTableCriteria(tableName, this.criteria);
						if (tableCriteria != null) {
							if (cr.o() > 0) {
								cr.vf(" AND ");
							}
							AppendCriteria(pagingInfo, tableCriteria.I, cr, pagingInfo.bcu, metadata, pagingInfo.H.V().bik);
						}
					}
				} else {
					AppendCriteria(pagingInfo, newCritNode, cr, pagingInfo.bcu, metadata, pagingInfo.H.V().bik);
				}
			}
			result= cr.ToString();
		} else if (pagingInfo.H.BA() != null && FwG.h(token, "SFGetDeletedStart")) {
			if (deletedStart == null || deletedStart.Equals("")) {
				ParseGetDeletedRange(this.criteria, pagingInfo.bcu, metadata);
			}
			result= deletedStart;
		} else if (pagingInfo.H.BA() != null && FwG.h(token, "SFGetDeletedEnd")) {
			if (deletedEnd == null || deletedEnd.Equals("")) {
				ParseGetDeletedRange(this.criteria, pagingInfo.bcu, metadata);
			}
			result= deletedEnd;
		} else if (FwG.h(token, "GroupBy")) {
			string groupFields= "";
			if (pagingInfo.H.V() != null && pagingInfo.H.V().bin != null) {
				for (int i= 0; i < pagingInfo.H.V().bin.J(); i++) {
					string groupField= pagingInfo.H.V().bin.J(i).K;
					if (isJoin) {
						groupField= ResolveColumn(groupField, pagingInfo.H.bja).m;
					} else {
						groupField= pagingInfo.H.bja.R(null, groupField);
					}
					if (groupFields.Equals("")) {
						groupFields += groupField;
					} else {
						groupFields += ", " + groupField;
					}
				}
			}
			result= groupFields;
		} else if (FwG.h(token, "SFOrderBy")) {
			result= GetOrderBy(pagingInfo, mainTable);
		} else if (FwG.h(token, "SFFields")) {
			if (cachedFields != null) {
				result= cachedFields;
			} else {
				FwY cr= new FwY();
				if (pagingInfo.H.V().bik != null) {
					FJT<string> parentToChildTables= new FJT<string>();  // For queries like select c.*, a.name from contact c, account a where c.id= a.id; select a.*, c.* from account a, contact c where a.id=c.id;
					FJl childTablesSelected= new FJl();  // The columns already added to the select list.
					int groupIDCounter= 1;
					
					foreach (zA col in pagingInfo.H.V().bik) {
						if (col.q == (zD)1) {
							continue;  // Wildcards (*, C.*) are expanded elsewhere.
						}
						if (col.q == (zD)2) {
							zl agFunc= (zl)col;
							if (pagingInfo.l.bem.o(agFunc)) {
								AppendFunction(pagingInfo, agFunc, cr);
							} else {
								AddFunctionColumns(agFunc, cr, childTablesSelected, parentToChildTables, pagingInfo.H.bja);
							}
							continue;  // Processing over if it is a Function node...
						}
						Wy expColData= new Wy();
						expColData.m= col.W;
						if (isJoin) {
							expColData= ResolveColumn(col.W, pagingInfo.H.bja);
						}
						string colUName= expColData.m.ToLower();
						if (childTablesSelected.Contains(expColData.m.ToLower()) || (pseudoColumns.ContainsKey(colUName) && !colUName.Equals("type"))) {
							// For cases like select id from account, contact; with ID being common to both...
							continue;
						}
						childTablesSelected.Add(expColData.m.ToLower());
						// In join condition, if the column doesn't have table name, multiple ones would be added...like type and id...
						if (isJoin) {
							if (parentToChildCount > 0 && childRelationships.ContainsKey(GetTableName(expColData.m))) {
								// A sub-select query is generated for these columns...
								parentToChildTables.Add(expColData.m);
								continue;
							}
						}
						if (cr.o() > 0) {
							cr.vf(",");
						}
						cr.vf(expColData.m);
						// Add aliases only when grouping...
						if (pagingInfo.H.V().bin != null && pagingInfo.H.V().bin.J() > 0 && !FvE.Bj(col.h) && isJoin) {
							string fieldAlias= GetFieldAlias(col.h + "_" + expColData.s, groupIDCounter);
							cr.vf(" " + fieldAlias);
							groupIDCounter++;
						}
					}
					
					// The expression column needed for inner joins...
					string onCondition= this.XH("SFJoinOnRight", pagingInfo).ToLower();  // The right operand of the ON clause...
					if (onCondition.Length > 0 && pagingInfo.H.V() != null && pagingInfo.H.V().bio.J() > 0) {
						Wy expColData= ResolveColumn(onCondition, pagingInfo.H.bja);
						if (!childTablesSelected.Contains(expColData.m.ToLower())) {
							if (parentToChildCount > 0 && childRelationships.ContainsKey(GetTableName(expColData.m))) {
								// A sub-select query is generated for these columns...
								parentToChildTables.Add(expColData.m);
							} else {
								foreach (zH curData in pagingInfo.H.V().bio) {
									zw jC= (zw)curData.biy;
									string ltable= FvE.F(jC.biw.K.ToLower(), false, ".")[0];
									string rtable= FvE.F(jC.A.K.ToLower(), false, ".")[0];
									if ((ltable.Equals(expColData.Y.ToLower()) || rtable.Equals(expColData.Y.ToLower())) && (ltable.Equals(expColData.e.ToLower()) || rtable.Equals(expColData.e.ToLower())) && (curData.X.Equals("INNER") || curData.X.Equals("NATURAL"))) {
										cr.vf(",").vf(expColData.m);
										break;
									}
								}
							}
						}
					}
					if (cr.o() == 0) {
						throw new FDE("InvalidJoin", "You must select at least one column from each of the join tables. No column from " + mainTable + " was selected.");
					}
					
					if (parentToChildCount > 0) {
						FJK sourceTables= childRelationships.M();
						while (sourceTables.Wr()) {
							string sourceTableName= (string)sourceTables.WH();
							if (parentToChildTables.J() > 0) {  // So, only one comma...
								if (cr.o() > 0) {
									cr.vf(",");
								}
								cr.vf(" ( SELECT ");
								int rowNum= 0;
								foreach (string @as in parentToChildTables) {
									if (@as.ToLower().StartsWith(sourceTableName)) {
										if (rowNum++ > 0) {
											cr.vf(", ");
										}
										cr.vf(@as);
									}
								}
								cr.vf(" FROM " + mainTable + "." + childRelationships.M(sourceTableName));
								// Rebuild the criteria of the sub-select...
								WP tableCriteria= ExtractTableCriteria(sourceTableName, this.criteria);
								FwY whereClause= new FwY();
								if (tableCriteria != null) {
									AppendCriteria(pagingInfo, tableCriteria.I, whereClause, pagingInfo.bcu, metadata, pagingInfo.H.V().bik);
								}
								String wc= whereClause.ToString();
								if (wc.Length > 2) {
									wc= FwG.s(wc, 1, wc.Length-1);  // Skip the first "(" and last ")"...
									cr.vf(" WHERE " + wc);
								}
								
								// Complete it with an order by...
								String orderByCondition= GetOrderBy(pagingInfo, sourceTableName);
								if (!orderByCondition.Equals("")) {
									cr.vf(" ORDER BY " + orderByCondition);
								}
								cr.vf(" ) ");
							}
						}
					}
					
					// With a parent-to-child sub-select there is no GroupBy possible!
					if (isJoin && pagingInfo.H.V().bin != null && pagingInfo.H.V().bin.J() > 0) {
						if (parentToChildCount > 0) {
							throw new FDE("InvalidQuery", "GROUP BY clause cannot be used with parent-to-child relationship (join) queries. Switch the order of tables in your query to use the child-to-parent relationship.");
						}
					}
				}
				if (cr.o() == 0) {
					cr.vf("*");
				}
				cachedFields= cr.ToString();
				result= cachedFields;
			}
		} else if (FwG.h(token, "SFAliasMap")) {  // Maps the generated column names back to the aliases used in the query...
			FwY interimAliasedCols= new FwY();
			int groupID= 1;
			foreach (zA col in pagingInfo.H.V().bik) {
				if (col.q == (zD)1 || col.q == (zD)2) {
					continue;  // Wildcards and functions carry no table column aliases...
				}
				if (FvE.Bj(col.h) || !isJoin) {
					continue;  // Only aliases need to be returned back...
				} else {
					Wy expColData= new Wy();
					expColData.m= col.W;
					if (isJoin) {
						expColData= ResolveColumn(col.W, pagingInfo.H.bja);
					}
					string colUName= expColData.m.ToLower();
					if (colUName.Contains("owner.")) {
						if (interimAliasedCols.o() > 0) {
							interimAliasedCols.vf(";");
						}
						interimAliasedCols.vf(FwG.A(colUName, colUName.IndexOf("owner")) + "=" + col.h + "." + expColData.s);
					} else if (colUName.Contains("who.")) {
						if (interimAliasedCols.o() > 0) {
							interimAliasedCols.vf(";");
						}
						interimAliasedCols.vf(FwG.A(colUName, colUName.IndexOf("who")) + "=" + col.h + "." + expColData.s);
					} else if (colUName.Contains("what.")) {
						if (interimAliasedCols.o() > 0) {
							interimAliasedCols.vf(";");
						}
						interimAliasedCols.vf(FwG.A(colUName, colUName.IndexOf("what")) + "=" + col.h + "." + expColData.s);
					}
					if (pagingInfo.H.V().bin != null && pagingInfo.H.V().bin.J() > 0 && !FvE.Bj(col.h) && isJoin) {
						string fieldAlias= GetFieldAlias(col.h + "_" + expColData.s, groupID);
						interimAliasedCols.vf(fieldAlias + "=" + col.h + "." + expColData.s + ";");
						groupID++;
					}
				}
			}
			result= interimAliasedCols.ToString().ToLower();
		} else if (FwG.h(token, "IsUpsert")) {
			if (pagingInfo.H.s() != null) {
				result= "true";
			} else {
				result= "false";
			}
		} else if (FwG.h(token, "SFMainTable")) {
			result= mainTable;
		} else {
			result= "";
		}
		return result;
	}
	
	/// <summary>
	/// Adds the columns used inside a function to the select list.
	/// </summary>
	/// <param name="funcNode"> The function node. </param>
	/// <param name="fields"> The buffer holding the select list so far. </param>
	/// <param name="selectedColumns"> The columns already used in the select list. </param>
	/// <param name="childColumns"> The columns that go into parent-to-child sub-selects. </param>
	/// <param name="queryInfo"> The parsed query. </param>
	private void AddFunctionColumns(zl funcNode, FwY fields, FJl selectedColumns, FJT<string> childColumns, zX queryInfo) {
		foreach (zA col in funcNode.A()) {
			if (col is zl) {
				AddFunctionColumns((zl)col, fields, selectedColumns, childColumns, queryInfo);
				continue;
			}
			string exp= col.W.ToLower();
			Wy expColData= new Wy();
			expColData.m= exp;
			if (isJoin) {
				expColData= ResolveColumn(exp, queryInfo);
			}
			if (selectedColumns.Contains(expColData.m.ToLower())) {
				continue;
			}
			selectedColumns.Add(expColData.m.ToLower());
			if (isJoin) {
				if (parentToChildCount > 0 && childRelationships.ContainsKey(GetTableName(expColData.m))) {
					childColumns.Add(expColData.m);
					continue;
				}
			}
			if (fields.o() > 0) {
				fields.vf(",");
			}
			fields.vf(expColData.m);
		}
	}
	
	/// <summary>
	/// Builds the sort list for the given table.
	/// </summary>
	/// <param name="pagingInfo"> A data holder object for paging information. </param>
	/// <param name="tableName"> The table whose columns are sorted. </param>
	/// <returns> A comma seperated column list with ASC | DESC for embedding in the ORDER BY clause when converting the query to SOQL. </returns>
	private string GetOrderBy(PH pagingInfo, string tableName) {
		FwY result= new FwY();
		if (pagingInfo.H.bja != null && pagingInfo.H.bja.q != null) {
			FJT<zz> orderByCols= pagingInfo.H.bja.q;
			foreach (zz col in orderByCols) {
				string exp= col.H;
				if (isJoin) {
					Wy expColData= ResolveColumn(exp, pagingInfo.H.bja);
					if (expColData.Y.ToLower().Equals(tableName.ToLower())) {
						exp= expColData.m;
					} else {
						exp= "";
					}
				} else {
					exp= pagingInfo.H.bja.R(tableName, exp);
				}
				if (!exp.Equals("")) {
					if (result.o() > 0) {
						result.vf(", ");
					}
					result.vf(exp);
					result.vf(" " + ((int)col.P == 0 ? "ASC" : "DESC"));
				}
			}
		}
		return result.ToString();
	}
	
	/// <summary>
	/// Processes the function element.
	/// </summary>
	/// <param name="pagingInfo"> A data holder object for paging information. </param>
	/// <param name="funcNode"> The function node. </param>
	/// <param name="fields"> The buffer holding the select list so far. </param>
	private void AppendFunction(PH pagingInfo, zl funcNode, FwY fields) {
		if (fields.o() > 0) {
			fields.vf(",");
		}
		if ("COUNT".Equals(funcNode.W.ToUpper())) {
			if (funcNode.X.J() == 0) {
				funcNode.X.Add(new zA("Id"));
			} else if (funcNode.X.J() == 1 && funcNode.X.k(0) is zA) {
				// "COUNT(*)" - SOQL doesn't support it, so count the Id instead...
				zA countArg= (zA)funcNode.X.k(0);
				if ("*".Equals(countArg.W)) {
					countArg.W= "Id";
				}
			}
		}
		bool isFirst= true;
		String funcName= funcNode.W;
		if (FwG.h(funcName, "MINDATE")) {
			fields.vf("MIN(");
		} else {
			fields.vf(funcName + "(");
		}
		foreach (zA curCol in funcNode.A()) {
			if (curCol is zl) {
				fields.vf(((zl)curCol).W + "(");
				AppendFunction(pagingInfo, ((zl)curCol), fields);
				fields.vf(")");
				continue;
			}
			if (!isFirst) {
				fields.vf(",");
			} else {
				isFirst= false;
			}
			string exp= curCol.W;
			int index= exp.IndexOf(".");
			if (isJoin && index > 0) {  // Indicates more than one table...
				Wy expColData= ResolveColumn(exp, pagingInfo.H.bja);
				exp= expColData.m;
			}
			fields.vf(exp);
		}
		String functionAlias= PP.ed(funcNode);
		fields.vf(") ");
		if (pagingInfo.l.bem.J(funcNode)) {
			fields.vf(functionAlias);
		}
	}
	
	/// <summary>
	/// Extracts the part of the criteria that applies to the given table.
	/// </summary>
	/// <param name="tableName"> The table whose conditions are wanted. </param>
	/// <param name="node"> The criteria node. </param>
	/// <returns> The conditions of the table, or null if there are none. </returns>
	private WP ExtractTableCriteria(string tableName, zK node) {
		if (node == null) {
			return null;
		}
		WP result= new WP();
		result.cjb= tableName;
		if (node is zm) {
			zm cn= (zm)node;
			WP ac= ExtractTableCriteria(tableName, cn.F);
			WP ad= ExtractTableCriteria(tableName, cn.W);
			if (cn.K == (zo)2) {
				if (ac != null && ac.cjb.Equals(tableName) && (ad == null || !ad.cjb.Equals(tableName))) {
					result= ac;
				} else if (ad != null && ad.cjb.Equals(tableName) && (ac == null || !ac.cjb.Equals(tableName))) {
					result= ad;
				} else if (ac != null && ad != null && ac.cjb.Equals(tableName) && ad.cjb.Equals(tableName)) {
					result.I= new zm((zo)2, ac.I, ad.I);
				} else {
					result= null;
				}
			} else if (cn.K == (zo)3) {
				if (ac == null && ad == null) {
					result= null;
				} else {
					if (ac == null || ad == null) {
						throw new FDE("InvalidJoinCriteria", "You cannot use the OR operator between conditions of two different tables.");
					}
					result.I= new zm((zo)3, ac.I, ad.I);
				}
			}
		} else {
			zw jC= (zw)node;
			if (IsColumnOfTable(tableName, jC, tableAliases)) {
				result.I= jC.GC();
			} else {
				result= null;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Removes the join conditions from the criteria and attaches them to the join entries.
	/// </summary>
	/// <param name="node"> The criteria node. </param>
	/// <param name="colsMetaData"> The column metadata of the tables. </param>
	/// <param name="joinList"> The joins of the query. </param>
	/// <returns> The criteria without the join conditions. </returns>
	private zK RemoveJoinConditions(zK node, FJn<string, FJT<FKE>> colsMetaData, FJT<zH> joinList) {
		if (node == null) {
			return null;
		}
		if (node is zm) {
			zm root= (zm)node;
			if (root.K == (zo)2) {
				zK left= RemoveJoinConditions(root.F, colsMetaData, joinList);
				zK right= RemoveJoinConditions(root.W, colsMetaData, joinList);
				if (left == null) {
					return right;
				} else {
					if (right == null) {
						return left;
					} else {
						return new zm((zo)2, left, right);
					}
				}
			}
		} else {
			if (IsJoinCondition((zw)node, colsMetaData, tableAliases, joinList)) {
				return null;
			}
		}
		return node.GC();
	}
	
	/// <summary>
	/// Removes the pseudo column conditions from the criteria and records their values.
	/// </summary>
	/// <param name="node"> The criteria node. </param>
	/// <returns> The criteria without the pseudo column conditions. </returns>
	private zK RemovePseudoColumnConditions(zK node) {
		if (node == null) {
			return null;
		}
		if (node is zm) {
			zm root= (zm)node;
			if (root.K == (zo)2) {
				zK left= RemovePseudoColumnConditions(root.F);
				zK right= RemovePseudoColumnConditions(root.W);
				if (left == null) {
					return right;
				} else {
					if (right == null) {
						return left;
					} else {
						return new zm((zo)2, left, right);
					}
				}
			}
		} else {
			string leftOperand= ((zw)node).biw.K;
			if (pseudoColumns.ContainsKey(leftOperand.ToLower()) && !leftOperand.ToLower().Equals("type")) {
				pseudoColumnValues.A(leftOperand, ((zw)node).A.K);
				return null;
			}
		}
		return node.GC();
	}
	
	private string[] SplitColumnName(string column) {
		string[] result= new string[0];
		if (column != null) {
			result= FvE.F(column, true, ".");
		}
		if (result.Length != 2 && isJoin) {
			throw new FDE("InvalidJoinColumn", "Column references in join queries should be of the form (Table|Alias).ColumnName. The name " + column + " is incorrect.");
		}
		return result;
	}
	
	/// <summary>
	/// Resolves an alias to its table name.
	/// </summary>
	/// <param name="name"> The table name or alias. </param>
	/// <param name="aliases"> The table aliases of the query. </param>
	/// <returns> The table name for the alias, or the name as given. </returns>
	private static string ResolveTableName(string name, FJn<string, string> aliases) {
		string result= name;
		FJK fn= aliases.M();
		while (fn.Wr()) {
			string key= (string)fn.WH();
			string val= aliases.M(key);
			if (FwG.h(val, name)) {
				result= key;
				break;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Checks whether the left operand of the condition belongs to the given table.
	/// </summary>
	/// <param name="tableName"> The table name. </param>
	/// <param name="condition"> The condition node. </param>
	/// <param name="aliases"> The table aliases of the query. </param>
	/// <returns> True if the condition is on a column of the table. </returns>
	private static bool IsColumnOfTable(string tableName, zw condition, FJn<string, string> aliases) {
		bool result= false;
		String cuColName= condition.biw.K;
		int index= cuColName.IndexOf(".");
		if (index > 0) {
			String curTableName= FwG.s(cuColName, 0, index);
			String resName= ResolveTableName(curTableName, aliases);
			if (FwG.h(resName, tableName)) {
				result= true;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Checks whether the condition joins two tables and attaches it to the matching join entries.
	/// </summary>
	/// <param name="condition"> The condition node. </param>
	/// <param name="colsMetaData"> The column metadata of the tables. </param>
	/// <param name="aliases"> The table aliases of the query. </param>
	/// <param name="joinList"> The joins of the query. </param>
	/// <returns> True if the condition is a join condition. </returns>
	private static bool IsJoinCondition(zw condition, FJn<string, FJT<FKE>> colsMetaData, FJn<string, string> aliases, FJT<zH> joinList) {
		bool result= false;
		string op= condition.bix.ToUpper();
		if (op.Equals("=")) {
			if (!condition.A.c()) {
				// The left and right operands should have a tablename.ColumnName form - for eg p.ID, lead.ID.
				// So, check if it really is a join condition...
				string fExp= condition.A.K;
				int dotIndex1= fExp.IndexOf(".");
				int dotIndex2= fExp.LastIndexOf(".");
				if (dotIndex1 != -1 && dotIndex2 != -1) {
					while (dotIndex1 != dotIndex2) {
						fExp= FwG.A(fExp, dotIndex1+1);
						dotIndex1= fExp.IndexOf(".");
						dotIndex2= fExp.LastIndexOf(".");
					}
				}
				String cuColName= condition.biw.K;
				int cuTableNameEndIndex= cuColName.IndexOf(".");
				int fTableNameEndIndex= fExp.IndexOf(".");
				if (cuTableNameEndIndex > 0 && fTableNameEndIndex > 0) {
					String cuTableName= FwG.s(cuColName, 0, cuTableNameEndIndex);
					String fTableName= FwG.s(fExp, 0, fTableNameEndIndex);
					String cuResName= ResolveTableName(cuTableName, aliases), fResName= ResolveTableName(fTableName, aliases);
					FJT<FKE> cuTableColumnData= colsMetaData.M(cuResName.ToLower()), fTableColumnData= colsMetaData.M(fResName.ToLower());
					if (cuTableColumnData != null && fTableColumnData != null) {
						foreach (zH joinCond in joinList) {
							if (cuResName.Equals(joinCond.E) || fResName.Equals(joinCond.E)) {
								joinCond.biy= condition;
								result= true;
							}
						}
					}
				}
			}
		}
		return result;
	}
	
	/// <summary>
	/// Appends the SOQL WHERE clause for the given expression tree.
	/// </summary>
	/// <param name="pagingInfo"> A data holder object for paging information. </param>
	/// <param name="node"> The criteria node. </param>
	/// <param name="sb"> The buffer to append to. </param>
	/// <param name="parameters"> The parameters of the query. </param>
	/// <param name="metadata"> The metadata previously read at prepare stage. </param>
	/// <param name="columns"> The selected columns, to resolve aliases. </param>
	private void AppendCriteria(PH pagingInfo, zK node, FwY sb, FJT<Po> parameters, FJT<FKE> metadata, FJT<zA> columns) {
		if (node == null) {
			return;
		}
		if (node is zm) {
			zm root= (zm)node;
			sb.vf("(");
			AppendCriteria(pagingInfo, root.F, sb, parameters, metadata, columns);
			sb.vf(" ");
			switch (root.K) {
				case (zo)2:
					sb.vf("AND ");
					break;
				case (zo)3:
					sb.vf("OR ");
					break;
			}
			AppendCriteria(pagingInfo, root.W, sb, parameters, metadata, columns);
			sb.vf(")");
			return;
		}
		zw pcn= (zw)node;
		string freName= pcn.biw.K;
		string tableKey= null;

		foreach (zA col in columns) {
			if (col.q == (zD)2) {
				continue;
			}
			if (col.U.Equals(freName)) {
				freName= col.W;
			}
		}
		
		// Aliased...
		Wy expColData= null;
		if (isJoin) {
			expColData= ResolveColumn(freName, pagingInfo.H.bja);
			tableKey= expColData.e;
			freName= expColData.m;
			metadata= pagingInfo.m.M(tableKey.ToLower());
		}
		
		sb.vf("(");
		string op= pcn.bix.ToUpper();
		if (op.Equals("NOT LIKE")) {
			op= "LIKE";
			sb.vf("NOT ");
		}
		sb.vf(freName);
		if (op.Equals("IS")) {
			sb.vf(" = null ");
		} else if (op.Equals("IS NOT")) {
			sb.vf(" != null ");
		} else {
			sb.vf(" " + op + " ");
			string fieldType= "string";
			string columnType= "string";
			string fTableColName= freName;
			if (expColData != null) {
				fTableColName= expColData.s;
			}
			foreach (FKE rw in metadata) {
				if (rw.ve("ColumnName") != null && FnH.F(rw.ve("ColumnName"), fTableColName)) {
					columnType= rw.ve("int_dstype").ToLower();
					fieldType= rw.ve("SystemDataType");
					break;
				}
			}
			fieldType= fieldType.ToLower();
			columnType= columnType.ToLower();
			string realVal= pcn.A.K;
			string boundLiteral= null;
			if (pcn.A.c() && parameters != null) {
				Po param= PP.U(parameters, pcn.A.K);
				if (param != null) {
					if (param.G != null) {
						realVal= "" + param.G;
						if (!PP.es(param.G)) {
							boundLiteral= "'" + param.G.ToString().Replace("\\", "\\\\").Replace("'", "\\'") + "'";
						}
					} else {
						fieldType= "";
						realVal= "null";
					}
				}
			}
			bool using_in= false;
			if (FwG.h(op, "IN") || FwG.h(op, "NOT IN")) {
				using_in= true;
				if (pcn.A is FGE) {
					FGE lt= new FGE((FGE)pcn.A);
					for (int n= 0; n < lt.J(); n++) {
						FGY curTupleData= lt.Y(n);
						if (curTupleData.c()) {
							Po param= PP.U(parameters, curTupleData.K);
							if (param == null) {
								throw new FDE("SFSQL", "Unable to bind the parameter '" + curTupleData.K + "'.");
							}
							if (param.G == null) {
								lt.c(curTupleData);
							} else if (PP.es(param.G)) {
								curTupleData.K= "" + param.G;
							} else {
								curTupleData.K= "'" + param.G.ToString().Replace("\\", "\\\\").Replace("'", "\\'") + "'";
							}
						} else if (!FvE.Bj(curTupleData.K)) {
							curTupleData.K= curTupleData.K.Replace("'", "\\'");
						}
					}
					realVal= lt.ToString();
				}
			}
			if (fieldType.Equals("string")) {
				if (using_in) {
					sb.vf(realVal);
				} else if (FvE.Bj(realVal)) {
					sb.vf("''");
				} else {
					sb.vf(FGA.c(new FGY(realVal, (FGm)1)).Replace("''", "\\'"));
				}
			} else if (columnType.EndsWith("datetime") || columnType.EndsWith("date")) {
				if (using_in) {
					throw new FDE("SFSQL", "The IN and NOT IN operators are supported with only string and number columns.");
				}
				String dateVal= "";
				try {
					FvG dt= FvG.o(realVal, false, true);
					if (columnType.EndsWith("datetime")) {
						dateVal= dt.es("");
					} else if (columnType.EndsWith("date")) {
						dateVal= dt.es("yyyy-MM-dd");
					}
				} catch (System.Exception) {
				}
				if (!dateVal.Equals("")) {
					realVal= dateVal;
				} else if (boundLiteral != null) {
					realVal= boundLiteral;
				}
				sb.vf(realVal);
			} else if (fieldType.Equals("boolean")) {
				if (using_in) {
					throw new FDE("SFSQL", "The IN and NOT IN operators are supported with only string and number columns.");
				}
				sb.vf(FvE.Ry(realVal, false));
			} else if (boundLiteral != null && !using_in) {
				sb.vf(boundLiteral);
			} else {
				sb.vf(realVal);
			}
		}
		sb.vf(")");
	}
	
	/// <summary>
	/// Reads the date range of the GET_DELETED call from the given condition.
	/// </summary>
	/// <param name="node"> The query node to place in the GET_DELETED call's parameter list. </param>
	/// <param name="parameters"> The list of params set for the driver at the prepare stage. </param>
	/// <param name="metadata"> The metadata of the table. </param>
	/// <throws> FDE Basically incorrect GET DELETED query. </throws>
	private void ParseGetDeletedRange(zK node, FJT<Po> parameters, FJT<FKE> metadata) {
		if (node == null) {
			return;
		}
		if (node is zm) {
			zm root= (zm)node;
			ParseGetDeletedRange(root.F, parameters, metadata);
			switch (root.K) {
				case (zo)2:
					break;
				case (zo)3:
					throw new FDE("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE SystemModstamp > DateTime and SystemModstamp < DateTime;");
			}
			ParseGetDeletedRange(root.W, parameters, metadata);
			return;
		}
		zw condition= (zw)node;
		string colName= condition.biw.K;
		string op= condition.bix.ToUpper();
		string filterVal= condition.A.K;
		if (FwG.h(colName, "SystemModstamp") && (op.Equals("<") || op.Equals(">") || op.Equals("<=") || op.Equals(">="))) {
			if (condition.A.c() && parameters != null) {
				Po param= PP.U(parameters, condition.A.K);
				if (param != null && param.G != null) {
					filterVal= "" + param.G;
				}
			}
			String dateVal= "";
			try {
				FvG dt= FvG.o(filterVal, false, true);
				dateVal= dt.es("");
			} catch (System.Exception) {
			}
			if (op.Equals("<") || op.Equals("<=")) {
				deletedEnd= dateVal;
			}
			if (op.Equals(">") || op.Equals(">=")) {
				deletedStart= dateVal;
			}
		} else {
			throw new FDE("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE SystemModstamp > DateTime and SystemModstamp < DateTime;");
		}
	}
	
	/// <summary>
	/// Returns the lowercase table part of a table.column expression.
	/// </summary>
	/// <param name="column"> The column expression. </param>
	/// <returns> The table part of the expression. </returns>
	private string GetTableName(string column) {
		int endIndex= column.IndexOf(".") > 0 ? column.IndexOf(".") : column.Length;
		string exp= column.ToLower();
		string result= FwG.s(exp, 0, endIndex);
		return result;
	}
	
	private string GetFieldAlias(string name, int groupId) {
		string result;
		if (name.Length <= 25) {
			result= name;
		} else {
			result= "GroupField" + groupId;
		}
		return result;
	}
	
	internal sealed class WW {
		public string R= null;
		public string Y= null;
		public string H= null;
		public string O= null;
		public bool A= false;
		public bool G= false;
	}
	
	internal sealed class Wy {
		public string m= null;
		public string q= null;
		public string e= null;
		public string s= null;
		public string Y= null;
	}
	
	internal sealed class WP {
		public string cjb= null;
		public zK I= null;
	}
}
}
