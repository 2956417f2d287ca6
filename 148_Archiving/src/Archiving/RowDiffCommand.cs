/*
 * Builds one parameterised SQL statement from two row snapshots of a table: the before rows
 * identify the target row and the after rows carry the new values. BuildStatement picks the
 * delete, update or insert path. Each builder appends a bound value to Parameters right after
 * creating its placeholder, so placeholder @_n matches Parameters entry n. The table, schema and
 * catalog names and the IsQualified and IsSqlServer flags must be set before building, and a
 * DriverProvider turns the finished statement into text.
 */
using System;

namespace Archiving {
     class RowDiffCommand {
        public string BuildDefault() {
            return this.BuildStatement(null);
        }
        
        public string BuildStatement(DriverProvider provider) {
            SqlStatement2 statement;
            
            // At least one list must be non-empty, so the delete path always has before rows for
            // its WHERE clause.
            if (this.AfterRows.GetLength() == 0 && this.BeforeRows.GetLength() == 0) {
                throw ErrorFactory3.I(ErrorCode.InvalidCommand, "Unable to execute command: either 'after' or 'before' must be present.", new object[0]);
            }

            // With no after rows the result is a DELETE. Before and after rows on a non-SQL Server
            // target take the update path. After rows without before rows, or any case where
            // IsSqlServer is set, take the insert path.
            if (this.AfterRows.GetLength() == 0) {
            	statement = BuildDelete();
            } else if (!this.IsSqlServer && this.BeforeRows.GetLength() != 0) {
            	statement = BuildUpdate();
            } else {
            	statement = BuildInsert();
            }

            // A null provider, as BuildDefault passes, falls back to DriverProvider.Qm(). The
            // statement object is then handed to provider.pJ for its string. Parameters is not
            // cleared, so a second call continues numbering from its current count.
            if (provider == null) {
                provider = DriverProvider.Qm();
            }
            return provider.pJ(statement);
        }
        
        /// <summary>
        /// Adds an assignment only for after rows whose value differs from the matching before row.
        /// It then builds the WHERE clause from all before rows, so the SET placeholders are
        /// numbered ahead of the WHERE placeholders.
        /// </summary>
        private SqlStatement2 BuildUpdate() {
        	ObjectName objectName;
        	BufferList<Clause> assignments;
        	ItemEnumerator<DiffRow> afterEnumerator;
        	DiffRow afterRow;
        	string afterValue;
        	bool unchanged;
        	ItemEnumerator<DiffRow> beforeEnumerator;
        	DiffRow beforeRow;
        	int index;
        	string tableName;
            
            assignments = new BufferList<Clause>();
            afterEnumerator = this.AfterRows.GetEnumerator();
            try {
            	while (afterEnumerator.MoveNext()) {
            		afterRow = afterEnumerator.Current;
            	    afterValue = afterRow.ColumnName;

            		unchanged = false;

            		// Only the first before row with the same ColumnKey is compared, and a key
            		// with no match counts as changed. Example: after (id, 5) against before (id,
            		// 5) is skipped, while against before (id, 6) it is assigned.
            		beforeEnumerator = this.BeforeRows.GetEnumerator();
					try {
						while (beforeEnumerator.MoveNext()) {
						    beforeRow = beforeEnumerator.Current;
							if (beforeRow.ColumnKey.Equals(afterRow.ColumnKey)) {
								if (beforeRow.ColumnName.Equals(afterValue)) {
									unchanged = true;
								}
								break;
							}
						}
					} finally {
						// These finally blocks dispose each enumerator even when building a clause
						// throws.
						if (beforeEnumerator != null) {
							((IDisposable)beforeEnumerator).Dispose();
						}
					}

					if (unchanged) {
						continue;
					}

            		// The index is the Parameters count read before the matching Add. So @_3 binds
            		// to entry 3, which is stored under key _3 with the quote-stripped value.
            		index = Parameters.GetLength();
            		assignments.Add(new ColumnExpression(RowDiffCommand.StripQuotes(afterRow.ColumnKey), new ParameterExpression("@_" + index)));

					Parameters.Add(new DiffRow("_" + index, RowDiffCommand.StripQuotes(afterRow.ColumnName), afterRow.ColumnType));
            	}
            } finally {
				if (afterEnumerator != null) {
					((IDisposable)afterEnumerator).Dispose();
				}
			}
			
			// With IsQualified, any table, schema or catalog part for which StringUtil.lS is true
			// is passed as null; otherwise only the table name is used. The insert and delete
			// builders repeat this naming step.
			if (this.IsQualified) {
				tableName = ((!StringUtil.lS(this.TableName)) ? this.TableName : null);

				objectName = ObjectName.O(((!StringUtil.lS(this.SchemaName)) ? this.SchemaName : null), ((!StringUtil.lS(this.CatalogName)) ? this.CatalogName : null), tableName).QT();
			} else {
				objectName = ObjectName.U(this.TableName).QT();
			}
            
            SelectStatement updateStatement = new SelectStatement(null);
           	updateStatement.uv(objectName);
           	updateStatement.uF(this.BuildWhereClause());
           	updateStatement.ua(assignments);
			return updateStatement;
        }

        /// <summary>
        /// Turns every after row into an assignment without comparing it to the before rows, and
        /// adds no WHERE clause. IsSqlServer selects UpdateStatement rather than InsertStatement2.
        /// </summary>
        private SqlStatement2 BuildInsert() {
        	ObjectName objectName;
        	BufferList<Clause> assignments;
        	ItemEnumerator<DiffRow> afterEnumerator;
        	int index;
        	string tableName;
        	SqlStatement2 statement;
            
            assignments = new BufferList<Clause>();
            afterEnumerator = this.AfterRows.GetEnumerator();
			try {
				while (afterEnumerator.MoveNext()) {
					DiffRow afterRow = afterEnumerator.Current;
					index = Parameters.GetLength();
					assignments.Add(new ColumnExpression(RowDiffCommand.StripQuotes(afterRow.ColumnKey), new ParameterExpression("@_" + index)));
					Parameters.Add(new DiffRow("_" + index, RowDiffCommand.StripQuotes(afterRow.ColumnName), afterRow.ColumnType));
				}
			} finally {
				if (afterEnumerator != null) {
					((IDisposable)afterEnumerator).Dispose();
				}
			}
			
			if (this.IsQualified) {
				tableName = ((!StringUtil.lS(this.TableName)) ? this.TableName : null);

				objectName = ObjectName.O(((!StringUtil.lS(this.SchemaName)) ? this.SchemaName : null), ((!StringUtil.lS(this.CatalogName)) ? this.CatalogName : null), tableName).QT();
			} else {
				objectName = ObjectName.U(this.TableName).QT();
			}

			if (this.IsSqlServer) {
				statement = new UpdateStatement(null);
			} else {
				statement = new InsertStatement2(null);
			}
			statement.uv(objectName);
			statement.ua(assignments);
			return statement;
        }
        
        /// <summary>
        /// Removes one pair of surrounding double quotes by passing positions 1 and Length - 1 to
        /// StringHelper.b; for "ab" in quotes (length 4) those are 1 and 3. A bare pair of quotes
        /// (length 2) is returned as is, and a null value throws on Length.
        /// </summary>
        protected internal static string StripQuotes(string value) {
            if (value.Length > 2 && value.StartsWith("\"") && value.EndsWith("\"")) {
                return StringHelper.b(value, 1, value.Length - 1);
            }
            
            return value;
        }
        
        /// <summary>
        /// Reached only when AfterRows is empty and BeforeRows is not, so the WHERE condition it
        /// sets is never null.
        /// </summary>
        private SqlStatement2 BuildDelete() {
        	ObjectName objectName;
        	DeleteStatement deleteStatement;
			string tableName;
            
            deleteStatement = new DeleteStatement(null);
            
            if (this.IsQualified) {
				tableName = ((!StringUtil.lS(this.TableName)) ? this.TableName : null);

				objectName = ObjectName.O(((!StringUtil.lS(this.SchemaName)) ? this.SchemaName : null), ((!StringUtil.lS(this.CatalogName)) ? this.CatalogName : null), tableName).QT();
			} else {
				objectName = ObjectName.U(this.TableName).QT();
			}
            
            deleteStatement.uv(objectName);
            deleteStatement.uF(this.BuildWhereClause());
            
            return deleteStatement;
        }
        
        /// <summary>
        /// Joins one equality test per before row with AND, nested left to right, so rows a, b and
        /// c give ((a AND b) AND c). Returns null when BeforeRows is empty.
        /// </summary>
        private Condition BuildWhereClause() {
            Condition condition = null;
            ItemEnumerator<DiffRow> beforeEnumerator = this.BeforeRows.GetEnumerator();
            try {
            	while (beforeEnumerator.MoveNext()) {
            	    DiffRow beforeRow = beforeEnumerator.Current;
					int index = Parameters.GetLength();
                    if (condition == null) {
                        
						condition = new Comparison(
						new ColumnExpression(RowDiffCommand.StripQuotes(beforeRow.ColumnKey)), 
						ComparisonOperator.Equal, 
						new ParameterExpression("@_" + index));
                    }
                    else {
                        condition = new BinaryExpression(
						condition, 
						LogicalConnector.And, 
						new Comparison(
						new ColumnExpression(RowDiffCommand.StripQuotes(beforeRow.ColumnKey)), 
						ComparisonOperator.Equal, 
						new ParameterExpression("@_" + index)));
                    }
                                
                    Parameters.Add(new DiffRow("_" + index, RowDiffCommand.StripQuotes(beforeRow.ColumnName), beforeRow.ColumnType));
            	}
            	
            } finally {
				if (beforeEnumerator != null) {
					((IDisposable)beforeEnumerator).Dispose();
				}
			}
            return condition;
        }
        
        public string SchemaName = "";
        public string CatalogName = "";
        
        public string TableName = "";
        
        /// <summary>
        /// ColumnKey holds the column name and ColumnName holds the value. Before rows both select
        /// the target row and serve as the baseline for change detection.
        /// </summary>
        public ItemList2<DiffRow> BeforeRows = new ItemList2<DiffRow>();
        
        public ItemList2<DiffRow> AfterRows = new ItemList2<DiffRow>();
        
        /// <summary>
        /// Filled by the builders as triples, with the parameter name in ColumnKey, the value in
        /// ColumnName and the type in ColumnType.
        /// </summary>
        public ItemList2<DiffRow> Parameters = new ItemList2<DiffRow>();
        
        public bool IsSqlServer = false;
        
        public bool IsQualified = false;
    }
}
