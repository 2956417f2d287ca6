/*
 * Turns a parsed select query into the pieces a SAP read-table call needs: a comma-separated field
 * list, a where clause, a row count mode and filter range records. A caller first sets the
 * read-table function, the optional columns and the other settings. It then calls Initialize,
 * which fills countMode, selectFields and searchClause in that order, or BuildFilters, which fills
 * filterRanges instead. Conditions or operands that cannot be written for the server go into
 * deferredNodes. selectedColumns, deferredNodes, filterRanges and outputFields are only appended
 * to, so entries persist across calls on one instance.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting{
	/// <summary>
	/// Prepares and builds SQL to pass to RFC_READ_TABLE function.
	/// </summary>
	internal class QueryBuilder {

		/// <summary>
		/// Determines the row count mode, the columns to return and the where clause of the query.
		/// </summary>
		public void Initialize(ColumnSetNode iTableMetaData, bool checkCountError, bool supportServerSideCount) {
			// readTableFunction must already be set, because DetermineCountMode throws for a count
			// over RFC_READ_TABLE and BuildSelectFields sums row widths only for that function.
			countMode = DetermineCountMode(iTableMetaData, supportServerSideCount);
			selectFields = BuildSelectFields(iTableMetaData, checkCountError);
			searchClause = BuildWhereClause(iTableMetaData);
		}

		/// <summary>
		/// This is the alternative to Initialize: it fills filterRanges and deferredNodes from the
		/// condition and leaves selectFields, searchClause and countMode untouched.
		/// </summary>
		public void BuildFilters(ColumnSetNode t, bool supportServerSideCount) {
			this.BuildRanges(t, supportServerSideCount);
		}

		/// <summary>
		/// Returns the name of the row count mode: InlineCount, CountOnly or None.
		/// </summary>
		public string GetCountMode() {
			string dsMode;

			if (countMode == RowCountMode.InlineCount) {
				dsMode = "InlineCount";
			}
			else if (countMode == RowCountMode.CountOnly) {
				dsMode = "CountOnly";
			}
			else {
				dsMode = "None";
			}

			return dsMode;
		}

		/// <summary>
		/// Returns the list itself, so changes the caller makes to it reach this builder.
		/// </summary>
		public ResultList<string> GetSelectedColumns() {
			ResultList<string> result = selectedColumns;

			return result;
		}

		public string GetSelectFields() {
			string result = selectFields;

			return result;
		}

		public string GetFunctionSearchClause() {
			string result = searchClause;

			return result;
		}

		public ResultList<Expression> GetDeferredNodes() {
			ResultList<Expression> result = deferredNodes;

			return result;
		}

		public ResultList<TableRecord> GetFilterRanges() {
			ResultList<TableRecord> options = filterRanges;

			return options;
		}

		/// <summary>
		/// Holds only columns added from extraFields, and only when the select list had no
		/// wildcard.
		/// </summary>
		public ColumnList2 GetOutputFields() {
			ColumnList2 l = outputFields;

			return l;
		}

		/// <summary>
		/// The name is compared with "RFC_READ_TABLE" in DetermineCountMode and BuildSelectFields,
		/// so it must be set before Initialize runs.
		/// </summary>
		public void SetReadTableFunction(string functionName) {
			readTableFunction = functionName;
		}
		/// <summary>
		/// When this is not null, it indicates that the query is a SELECT * and that
		/// we should include these columns in the result set.
		/// </summary>
		public void SetFields(ColumnList2 optionalColumns) {
			// optionalColumns is also the lookup source for ColumnMapRewriter.A in every column
			// and function conversion below, so set it before Initialize or BuildFilters.
			this.optionalColumns = optionalColumns;
		}

		public void SetNullInitialValues(bool setNullInitialValue) {
			nullInitialValues = setNullInitialValue;
		}

		/// <summary>
		/// When false, any function on the left side of a condition is deferred instead of being
		/// written as LOWER( ... ) or UPPER( ... ).
		/// </summary>
		public void SetNestedFunctionsAllowed(bool usesVirtualTable) {
			nestedFunctionsAllowed = usesVirtualTable;
		}

		/// <summary>
		/// These fields are appended after the select list in BuildSelectFields, unless the query
		/// used a wildcard.
		/// </summary>
		public void SetExtraFields(ColumnList2 fields) {			
			extraFields = fields;
		}

		/// <summary>
		/// Determine if the caller is requesting to return totals and execute as
		/// InlineCount or if they want just totals and execute as CountOnly.
		/// </summary>
		private QueryBuilder.RowCountMode DetermineCountMode(ColumnSetNode iTableMetaData, bool supportServerSideCount) {
			// Return is kept when the select list has no aliased column named count.
			QueryBuilder.RowCountMode dataSetting = QueryBuilder.RowCountMode.Return;

			ListEnumerator<Expression2> thei = iTableMetaData.Th().c();
			try {
				while (thei.MoveNext()) {
					Expression2 s = thei.Current;
					// Only the first count function is considered, because the break below ends
					// the scan.
					if (s is AliasedColumn && StringUtil2.uQ(s.F(), "count")) {
						// Server-side count support lifts this error even when the function is
						// RFC_READ_TABLE.
						if (StringUtil2.uQ("RFC_READ_TABLE", readTableFunction) && !supportServerSideCount) {
						    throw SapMessages.CreateError("Count is not supported when the Read Table Function is set to RFC_READ_TABLE. Try installing the Z_CUSTOM_READ_TABLE. See the included help for instructions.", new object[0]);
						}

						countColumnName = s.t();

						// When Th().l() is 1 the mode is CountOnly, otherwise InlineCount.
						// SapTableReader lets the count function be pushed only in CountOnly mode.
						if (iTableMetaData.Th().l() == 1) {
							dataSetting = QueryBuilder.RowCountMode.CountOnly;
						}
						else {
							dataSetting = QueryBuilder.RowCountMode.InlineCount;
						}

						break;
					}
				}
			}
			finally {
				if (thei != null) {
					thei.Dispose();
				}
			}

			return dataSetting;
		}

		/// <summary>
		/// Returns a delimited string containing the columns to return.
		/// </summary>
		private string BuildSelectFields(ColumnSetNode iTableMetaData, bool checkCountError) {
			TextBuilder options = new TextBuilder();
			bool hasEnsureOptionalColumns = false;
			// len sums the "other:leng" widths of the chosen columns. This is the per-row byte
			// total that the 512-byte check below tests.
			int len = 0;
			ListEnumerator<Expression2> thei = iTableMetaData.Th().c();
			try {
				while (thei.MoveNext()) {
					Expression2 s = thei.Current;
					// A wildcard selects all optional columns. The break then ends the scan, so
					// items after the wildcard are ignored and the extra fields below are not
					// appended.
					if (s is WildcardExpression) {
						// this indicates a select * so we should have selected the optional columns
						options.k(0);
						// optionalColumns must be set here. Each name goes both into the text and
						// into selectedColumns.
						for (int i = 0; i < optionalColumns.Count(); i++) {
							// exclude replicate columns since those aren't supported
							if (optionalColumns.ColumnAt(i).J().Equals("ReplicateDateTimeColumn")) {
								continue;
							}

							string colName = SapMetadataBase.GetInternalName(optionalColumns.ColumnAt(i));

							if (i > 0) {
								options.Md(",");
							}

							options.Md(colName);
							selectedColumns.Add(colName);

							// Widths are summed only for RFC_READ_TABLE, so with other functions
							// this branch leaves len unchanged.
							if (StringHelper.F(readTableFunction, "RFC_READ_TABLE")) {
								len += StringUtil2.uB(optionalColumns.GetExtraInfoAt(i, "other:leng"), 0);
							}
						}
						hasEnsureOptionalColumns = true;
						break;
					}
					else if (s is ColumnReference) {
						// The same replicate column is also left out of explicit column lists.
						if (StringUtil2.uQ(s.F(), "ReplicateDateTimeColumn")) {
							continue;
						}
						else {
						    len += this.AddColumnReference(iTableMetaData, (ColumnReference) s, selectedColumns, options);
						}
					}
					else if (s is AliasedColumn) {
						// Columns used inside a function, at any nesting depth, are added as plain
						// fields.
						len += this.AddFunctionColumns(iTableMetaData, (AliasedColumn) s, selectedColumns, options);
					}
				}
			}
			finally {
				if (thei != null) {
					thei.Dispose();
				}
			}
			// Extra fields are appended only when there was no wildcard, and AddExtraColumns also
			// records them in outputFields.
			if (!hasEnsureOptionalColumns && extraFields != null) {
				len += AddExtraColumns(extraFields, outputFields, selectedColumns, options);
			}

			// checkCountError gates the limit, and SapTableReader passes false, so from there the
			// width is never checked. Example: widths 300 and 250 give 550, which throws when the
			// flag is true.
			if (StringHelper.F(readTableFunction, "RFC_READ_TABLE") && len > 512 && checkCountError) {
				throw SapMessages.CreateError("You have selected to return {0} bytes worth of data per row. However, SAP only allows 512 bytes to be returned. Select fewer columns to avoid this error. If you need to select more than 512 bytes of data, you can install the Z_CUSTOM_READ_TABLE function to SAP and update the connection to refer to it.", new object[] { len });
			}
			return options.ToString();
		}

		private int AddColumnReference(ColumnSetNode iTableMetaData, ColumnReference idaSimpleTerm, ResultList<string> columns, TextBuilder options) {
			int len = 0;

			// A column is added only when its N() equals the node's W(), or when CZ holds for N();
			// any other reference adds nothing and returns 0.
			if (((QueryNode)iTableMetaData).W().Equals(idaSimpleTerm.N()) || StringUtil2.CZ(idaSimpleTerm.N())) {
				ColumnInfo2 metaData = ColumnMapRewriter.A(idaSimpleTerm.F(), optionalColumns);
				string colName = SapMetadataBase.GetInternalName(metaData);

				// selectedColumns removes duplicates: a column named twice, directly or inside a
				// function, is written and width-counted once.
				if (!columns.Contains(colName)) {
					this.AppendField(colName, options);

					// len is this one column's width, returned so the caller can add it to its
					// total.
					if (StringHelper.F(readTableFunction, "RFC_READ_TABLE")) {
						len = StringUtil2.uB(metaData.ResolveText("other:leng"), 0);
					}

					columns.Add(colName);
				}
			}
			return len;
		}

		private int AddFunctionColumns(ColumnSetNode iTableMetaData, AliasedColumn idaExpressionTerm, ResultList<string> columns, TextBuilder options) {
			int len = 0;

			ListEnumerator<Expression> theQi = idaExpressionTerm.U().c();
			try {
				while (theQi.MoveNext()) {
					Expression ss = theQi.Current;

					if (ss is AliasedColumn) {
						// Nested functions recurse, so UPPER(LOWER(X)) still adds X.
						len += this.AddFunctionColumns(iTableMetaData, (AliasedColumn) ss, columns, options);
					}
					else if (ss is WildcardExpression) {
						// Wildcard arguments name no column and are skipped.
						continue;
					}
					else if (ss is ColumnReference) {
						len += this.AddColumnReference(iTableMetaData, (ColumnReference) ss, columns, options);
					}
				}

			}
			finally {
				if (theQi != null) {
					theQi.Dispose();
				}
			}
			return len;
		}

		private void AppendField(string fieldToAdd, TextBuilder columnList){
			// The comma is written only when D() is above zero, so the first field gets no leading
			// separator.
			if (columnList.D() > 0) {
				columnList.Md(",");
			}
			columnList.Md(fieldToAdd);
		}

		private int AddExtraColumns(ColumnList2 columns, ColumnList2 result, ResultList<string> columnNames, TextBuilder fields) {
			int len = 0;
			for (int i = 0; i < columns.Count(); i++) {
				ColumnInfo2 metaData = columns.ColumnAt(i);
				string colName = SapMetadataBase.GetInternalName(metaData);

				if (!columnNames.Contains(colName)) {
					this.AppendField(colName, fields);

					// Unlike the other paths, the width is added whatever the read-table function
					// is; it only matters for the RFC_READ_TABLE check.
					len += StringUtil2.uB(metaData.ResolveText("other:leng"), 0);

					columnNames.Add(colName);
					// result is outputFields, so outputFields lists only extra columns that were
					// not already selected.
					result.AddItem(metaData);
				}

			}

			return len;
		}

		/// <summary>
		/// Builds the WHERE statement from the query condition.
		/// </summary>
		private string BuildWhereClause(ColumnSetNode iTableMetaData) {
			TextBuilder resultsCondition = new TextBuilder();
			string result;

			// Parts that AppendCondition cannot express are left out of this text and recorded in
			// deferredNodes.
			if (iTableMetaData.Tf() != null) {
				AppendCondition(resultsCondition, (Expression)iTableMetaData.Tf());
				// For the SearchFunctions node, FMODE = 'R' is joined on, with AND only when the
				// condition has already written something.
				if (StringUtil2.uQ("SearchFunctions", ((QueryNode)iTableMetaData).W())) {
					if (resultsCondition.D() > 0) {
						resultsCondition.Md(" AND ");
					}
					resultsCondition.Md("FMODE = 'R'");
				}
			} else {
				// Without a condition, SearchFunctions gets a default filter that also limits
				// FUNCNAME to names starting with RFC; with a condition, that FUNCNAME part is not
				// added. Other tables get an empty clause.
				if (StringUtil2.uQ("SearchFunctions", ((QueryNode)iTableMetaData).W())) {
					resultsCondition.Md("FMODE = 'R' AND FUNCNAME LIKE 'RFC%'");
				}
			}

			result = resultsCondition.ToString();

			return result;
		}

		/// <summary>
		/// Writes queryExpr into sqlCondition and returns true when the expression could not be
		/// written. The parent uses that result to keep or drop whole subtrees.
		/// </summary>
		private bool AppendCondition(TextBuilder sqlCondition, Expression queryExpr) {
			bool containsUnboundParam = false;

			if (queryExpr is LogicalCondition) {
				LogicalCondition logicalExpr = (LogicalCondition)queryExpr;
				// Each logical node is built in its own builder and copied into sqlCondition only
				// when it stays bound, so a dropped subtree leaves no partial text.
				TextBuilder lSqlCondition = new TextBuilder();

				lSqlCondition.Md("( ");
				bool containsUnboundParam1 = this.AppendCondition(lSqlCondition, logicalExpr.GetLeft());

				bool containsUnboundParam2 = false;
				LogicalOperator ltype = logicalExpr.GetKind();
				if (ltype == LogicalOperator.And) {
					lSqlCondition.Md(" AND ");
				}
				else if (ltype == LogicalOperator.Or) {
					lSqlCondition.Md(" OR ");
				}

				containsUnboundParam2 = this.AppendCondition(lSqlCondition, logicalExpr.GetRight());
				lSqlCondition.Md(" )");

				// Dropping one side of an AND leaves a broader filter, while dropping one side of
				// an OR would narrow it. The only partial case kept is an AND whose right side is
				// unbound.
				if (containsUnboundParam1 && containsUnboundParam2) {
					containsUnboundParam = true;
				}
				else if (containsUnboundParam1 || (containsUnboundParam2 && ltype == LogicalOperator.Or)) {
					containsUnboundParam = true;
				}
				else if (containsUnboundParam2 && ltype == LogicalOperator.And) {
					// Remove the NOT and empty terms so we can push the query to the server
					// Else, RFC_READ_TABLE errors.
					if (sqlCondition.m("NOT ") == sqlCondition.D() - 4) {
						sqlCondition.k(sqlCondition.D() - 4);
					}
					else if (lSqlCondition.m("AND NOT  )") == lSqlCondition.D() - 10) {
						lSqlCondition.k(lSqlCondition.D() - 10);
						lSqlCondition.Md(")");
					}
					else if (lSqlCondition.m("OR NOT  )") == lSqlCondition.D() - 9) {
						lSqlCondition.k(lSqlCondition.D() - 9);
						lSqlCondition.Md(")");
					}
					else if (lSqlCondition.m("AND  )") == lSqlCondition.D() - 6) {
						lSqlCondition.k(lSqlCondition.D() - 6);
						lSqlCondition.Md(")");
					}
				}

				if (!containsUnboundParam) {
					sqlCondition.Md(lSqlCondition);
				}

			}
			else if (queryExpr is WrapperNode) {
				// NOT is written before the inner term is known. If the inner term turns out
				// unbound, this prefix stays in sqlCondition, which is what the NOT clean-up in
				// the AND branch looks for.
				sqlCondition.Md("NOT ");
				containsUnboundParam = this.AppendCondition(sqlCondition, ((WrapperNode)queryExpr).E());
			}
			else if (queryExpr is BinaryExpression) {
				BinaryExpression condition = (BinaryExpression)queryExpr;
				ObjectDescriptor column = new ObjectDescriptor();
				ObjectDescriptor arg = new ObjectDescriptor();

				// A replicate date-time column compared with a literal returns true without any
				// entry in deferredNodes, so the term is simply dropped from the text.
				if (condition.U() is ColumnReference && condition.N() is VariableExpression && StringUtil2.uQ(((ColumnReference)condition.U()).F(), "ReplicateDateTimeColumn")) {
					// Don't add, this is SCN Replicate's date time field that doesn't physically exist
					return true;
				}

				bool addParamExpr = false;
				// For the left side, a plain column maps to its internal name. A function is
				// written as text only when nested functions are allowed and IsSupportedFunction
				// accepts it; anything else is deferred.
				if (condition.U() is ColumnReference) {
					column = CreateColumnDescriptor((ColumnReference)condition.U(), true);
				}
				else if (nestedFunctionsAllowed && condition.U() is AliasedColumn) {
					AliasedColumn func = (AliasedColumn)condition.U();
					addParamExpr = !IsSupportedFunction(((Expression2)func).F(), func.U());
					if (!addParamExpr) {
						column = this.ConvertFunction(func);
					}
				}
				else {
					// Complex expression on left side that is unbounded. Null represents the unbound parameters
					addParamExpr = true;
				}

				// handle if the user selects an exisitng parameter like one in the where clause
				// (RFC_READ_TABLE doesn't support selecting parameters)
				bool addArgExpr = false;
				// The right side must be a literal or an argument placeholder resolved through
				// ColumnMapRewriter; any other expression is deferred.
				if (condition.N() is VariableExpression) {
					arg = (ObjectDescriptor)ColumnMapRewriter.E((VariableExpression)condition.N(), new ObjectDescriptor());
				}
				else if (condition.N() is ArgumentHolder) {
					arg = (ObjectDescriptor)ColumnMapRewriter.Mw((ArgumentHolder)condition.N(), new ObjectDescriptor());
				}
				else {
					addArgExpr = true;
				}

				// When ToSqlOperator cannot map the operator it returns an empty string, and then
				// the whole condition is deferred rather than a single operand.
				string oper = ToSqlOperator(condition.G());

				if (StringUtil2.CZ(oper)) {
					containsUnboundParam = true;
				}

				if (containsUnboundParam) {
					deferredNodes.Add(queryExpr); // not supported
				}
				else {
					// Only the unsupported operand is deferred: nothing is written and the return
					// value stays false.
					if (addParamExpr || addArgExpr) {
						if (addParamExpr) {
							deferredNodes.Add(condition.U());
						}
						
						if (addArgExpr) {
							deferredNodes.Add(condition.N());
						}
					}
					else {
						// Example: the values 1 and O'Neil become ( '1', 'O''Neil' ). The list
						// kind falls to the default in FormatValue, so this text is not quoted
						// again.
						if (arg.Kind == ColumnMapRewriter.ValueKind.kList) {
							// Create Parentheses for lists (e.g., in ('1','2','3')).
							TextBuilder strList = new TextBuilder();
							RowEnumerator<string> values = arg.Tags.c();
							try {
								while (values.MoveNext()) {
									string p = values.Current;
									if (strList.D() > 0) {
										strList.Md(", ");
									}

									strList.Md("'").Md(QuoteLiteral(p)).Md("'");
								}
							}
							finally {
								if (values != null) {
									values.Dispose();
								}
							}
							arg.Name = "( " + strList + " )";
						}
						else {
							// md is the column's metadata, set by CreateColumnDescriptor or, for a
							// function, by AppendFunction from the innermost column.
							ColumnInfo2 md = column.GetDefault();
							// The replacement argument is typed as a string so that FormatValue
							// quotes it; for example, an initial value of 0 gives COL = '0'.
							if ((condition.G() == ConditionOperator.Is || condition.G() == ConditionOperator.IsNot) && arg.Kind == ColumnMapRewriter.ValueKind.kTypeNull) {
								// Replace operator and argument for IS or IsNot a NULL arguments
								arg.SetDataType(ColumnMapRewriter.ValueKind.kTypeString);
								arg.SetName(md.ResolveText("other:initialvalue"));
								oper = condition.G() == ConditionOperator.Is ? "=" : "<>";
							}
							else if (md.m() == 6) {
								arg.Name = ToSapValue(arg.Name);
							}
							else if (md.m() == 5) {
								arg.Name = this.ToSapDate(arg.Name);
							}
							else if (md.m() == 17) {
								arg.Name = RemoveColons(arg.Name);
							}
						}
						
						// The column descriptor has the long or the expression kind, so
						// FormatValue returns its name unquoted, while the argument is quoted for
						// the string, date and time kinds. The result reads like COL = 'x'.
						column.Name = FormatValue(column);
						arg.Name = FormatValue(arg);
						
						sqlCondition.Md(column.Name).Md(" ").Md(oper).Md(" ").Md(arg.Name);
					}
				}
			}
			return containsUnboundParam;
		}

		private string FormatValue(ObjectDescriptor result) {
			string appendResult;

		    // Quoted kinds have their inner quotes doubled, and the null kind becomes the bare
		    // keyword. All other kinds pass through unchanged, including the long kind used for
		    // columns, the expression kind used for functions and the list text.
		    switch (result.Kind) {
		        case ColumnMapRewriter.ValueKind.kTypeString:
		        case ColumnMapRewriter.ValueKind.kTypeDate:
		        case ColumnMapRewriter.ValueKind.kTypeTime:
		            appendResult = "'" + QuoteLiteral(result.Name) + "'";
		            break;
		        case ColumnMapRewriter.ValueKind.kTypeNull:
		            appendResult = "NULL";
		            break;
		        default:
		            appendResult = result.Name;
		            break;
		    }

			return appendResult;
		}

		/// <summary>
		/// Doubles single quotes so the value stays a single literal in the where clause.
		/// </summary>
		private static string QuoteLiteral(string s) {
			// Example: O'Neil becomes O''Neil; null is returned as null.
			return s == null ? s : s.Replace("'", "''");
		}

		/// <summary>
		/// The long kind keeps FormatValue from quoting the column. strip selects the internal name
		/// for where-clause text; CreateRange passes false and later looks up the query name again
		/// with ColumnMapRewriter.A.
		/// </summary>
		private ObjectDescriptor CreateColumnDescriptor(ColumnReference s, bool strip) {
			ObjectDescriptor curm = new ObjectDescriptor();
			curm.Kind = ColumnMapRewriter.ValueKind.kTypeLong;
			curm.SetDefault(ColumnMapRewriter.A(s.F(), optionalColumns));
			if (strip) {
				curm.Name = SapMetadataBase.GetInternalName(curm.GetDefault());
			}
			else {
				curm.Name = s.F();
			}
			return curm;
		}

		/// <summary>
		/// The expression kind keeps the generated text unquoted in FormatValue. AppendFunction
		/// also stores the innermost column's metadata on result, which AppendCondition reads for
		/// its type conversions.
		/// </summary>
		private ObjectDescriptor ConvertFunction(AliasedColumn queryExpr) {
			ObjectDescriptor result = new ObjectDescriptor();

			result.Kind = ColumnMapRewriter.ValueKind.kTypeExpression;
			TextBuilder expr = new TextBuilder();
			AppendFunction(((Expression2)queryExpr).F(), queryExpr.U(), expr, result);

			result.Name = expr.ToString();

			return result;
		}

		private bool IsSupportedFunction(string funcName, ExpressionList<Expression> queryExpr) {
			bool result = false;

			bool allArgsAreStatic = true;
			// The name must match an entry in AllowedFunctions through uQ. Arguments that are
			// themselves functions are checked recursively, so LOWER(UPPER(X)) passes while
			// LOWER(F(X)) fails for any other F.
			foreach (string functionName in AllowedFunctions) {
				// support upper/lower
				if (StringUtil2.uQ(functionName, funcName)) {
					result = true;
					break;
				}
			}

			var theQi = queryExpr.c();
			try {
				while (theQi.MoveNext()) {
					Expression ss = theQi.Current;
					if (ss is AliasedColumn) {
						AliasedColumn exp = (AliasedColumn)ss;
						allArgsAreStatic = IsSupportedFunction(((Expression2)exp).F(), exp.U());
					}
				}
			}
			finally {
				if (theQi != null) {
					theQi.Dispose();
				}
			}
			return result == true && allArgsAreStatic == true;
		}

		/// <summary>
		/// Writes "LOWER( " or "UPPER( ", then the argument, then " )", recursing into a nested
		/// function. For example, LOWER(UPPER(name)) gives "LOWER( UPPER( NAME ) )", with NAME the
		/// internal name. result receives the metadata of the column reached, and any other
		/// function name writes nothing.
		/// </summary>
		private void AppendFunction(string funcName, ExpressionList<Expression> queryExpr, TextBuilder columnList, IColumnDefinition result) {
			if (StringUtil2.uQ(funcName, "Lower")) {
				if (queryExpr != null && queryExpr.l() == 1) {
					columnList.Md("LOWER( ");
					Expression ss = queryExpr.t(0);
					if (ss is ColumnReference) {
						result.SetDefault(ColumnMapRewriter.A(((ColumnReference)ss).F(), optionalColumns));
						columnList.Md(SapMetadataBase.GetInternalName(result.GetDefault()));
					}
					else if (ss is AliasedColumn) {
						AliasedColumn exp = (AliasedColumn)ss;
						AppendFunction(((Expression2)exp).F(), exp.U(), columnList, result);
					}
					columnList.Md(" )");
				}
			}
			else if (StringUtil2.uQ(funcName, "Upper")) {
				columnList.Md("UPPER( ");
				Expression ss = queryExpr.t(0);
				if (ss is ColumnReference) {
					result.SetDefault(ColumnMapRewriter.A(((ColumnReference)ss).F(), optionalColumns));
					columnList.Md(SapMetadataBase.GetInternalName(result.GetDefault()));
				}
				else if (ss is AliasedColumn) {
					AliasedColumn exp = (AliasedColumn)ss;
					AppendFunction(((Expression2)exp).F(), exp.U(), columnList, result);
				}
				columnList.Md(" )");
			}
		}

		/// <summary>
		/// Provide the qualifier for RFC_READ_TABLE to cull the rows to return.
		/// </summary>
		private void BuildRanges(ColumnSetNode iTableMetaData, bool supportServerSideCount) {
			// The root's own range is added here, while ranges for the children of logical nodes
			// are added inside CreateRange. filterRanges therefore holds leaf conditions, left
			// before right.
			if (iTableMetaData.Tf() != null) {
				TableRecord newOpt = CreateRange(false, iTableMetaData.Tf(), supportServerSideCount);

				if (newOpt != null) {
					filterRanges.Add(newOpt);
				}
			}
		}

		/// <summary>
		/// Returns a range only for a single comparison or for a NOT around one. Logical nodes
		/// return null after adding their children's ranges to filterRanges themselves.
		/// </summary>
		private TableRecord CreateRange(bool negated, Expression queryExpr, bool supportServerSideCount) {
			TableRecord createdOption = null;
			bool addAllForExpr = false;

			if (queryExpr is LogicalCondition) {
				LogicalCondition logicalExpr = (LogicalCondition)queryExpr;
				TableRecord lOption = CreateRange(negated, logicalExpr.GetLeft(), supportServerSideCount);
				TableRecord rOption = CreateRange(negated, logicalExpr.GetRight(), supportServerSideCount);

				// Child ranges are kept for AND, or for any operator when supportServerSideCount
				// is true; otherwise the ranges under an OR are dropped and are not deferred.
				if (lOption != null && (logicalExpr.GetKind() == LogicalOperator.And || supportServerSideCount)) {
					filterRanges.Add(lOption);
				}

				if (rOption != null && (logicalExpr.GetKind() == LogicalOperator.And || supportServerSideCount)) {
					filterRanges.Add(rOption);
				}
			}
			else if (queryExpr is WrapperNode) {
				// NOT flips negated for everything beneath it, so NOT NOT (A = 1) comes back as a
				// plain EQ range.
				createdOption = CreateRange(!negated, ((WrapperNode)queryExpr).E(), supportServerSideCount);

			} else if (queryExpr is BinaryExpression) {
				BinaryExpression condition = (BinaryExpression) queryExpr;

				ObjectDescriptor column = new ObjectDescriptor();
				ObjectDescriptor arg = new ObjectDescriptor();
				ColumnInfo2 queryMetaData = null;

				// Only comparisons between a column and a literal, in either order, become ranges.
				// In the literal-first branch the two descriptors swap roles: column holds the
				// literal and arg holds the column.
				if ((condition.U() is ColumnReference) && (condition.N() is VariableExpression)) {
					column = CreateColumnDescriptor((ColumnReference) condition.U(), false);
					arg = (ObjectDescriptor)ColumnMapRewriter.E((VariableExpression)condition.N(), new ObjectDescriptor());
					queryMetaData = ColumnMapRewriter.A(column.Name, optionalColumns);
				} else if ((condition.U() is VariableExpression) && (condition.N() is ColumnReference)) {
					column = (ObjectDescriptor)ColumnMapRewriter.E((VariableExpression)condition.U(), new ObjectDescriptor());
					arg = CreateColumnDescriptor((ColumnReference) condition.N(), false);
					queryMetaData = ColumnMapRewriter.A(arg.Name, optionalColumns);
				} else {
					addAllForExpr = true;
				}

				// ordinal starts at -1 and is read from "other", or else from "other:inputindex".
				// -1 is accepted only when J() is Variant or Workspace; any other column without
				// an index is deferred.
				int ordinal = -1;
				if (queryMetaData == null) {
					// One condition is not a field. e.g., Replicate date time field
					addAllForExpr = true;
				} else {
					if (!StringUtil2.CZ(queryMetaData.ResolveText("other"))) {
						ordinal = StringUtil2.uB(queryMetaData.ResolveText("other"), ordinal);
					} else if (!StringUtil2.CZ(queryMetaData.ResolveText("other:inputindex"))) {
						ordinal = StringUtil2.uB(queryMetaData.ResolveText("other:inputindex"), ordinal);
					}

					if ((ordinal == -1) && !StringUtil2.uQ("Variant", queryMetaData.J()) && !StringUtil2.uQ("Workspace", queryMetaData.J())) {
						// Metadata for the column doesn't have a column index, so leave as an 
						// unsupported condition.
						addAllForExpr = true;
					}
				}

				if (!addAllForExpr) {
					// Both negated and the side the literal is on change the operator chosen here.
					string oper = ToSapOperator(negated, condition.G(), condition.U(), condition.N());

					// m() code 5 converts the literal with ToSapDate and code 6 with ToSapValue,
					// on whichever descriptor holds the literal.
					if ((queryMetaData.m() == 5) ) {
						if (condition.N() is VariableExpression) {
							arg.Name = this.ToSapDate(arg.Name);
						}
						else {
							column.Name = this.ToSapDate(column.Name);
						}
					}
					else if (queryMetaData.m() == 6) {
						if (condition.N() is VariableExpression) {
							arg.Name = ToSapValue(arg.Name);
						}
						else {
							column.Name = ToSapValue(column.Name);
						}
					}

					// The literal is passed twice, as the record's two value fields, together with
					// the column's internal name, the operator and the ordinal.
					if ((condition.U() is VariableExpression) && (condition.N() is ColumnReference)) {
						createdOption = new TableRecord(SapMetadataBase.GetInternalName(queryMetaData), oper, column.Name, column.Name, ordinal);
					}
					else { 
						createdOption = new TableRecord(SapMetadataBase.GetInternalName(queryMetaData), oper, arg.Name, arg.Name, ordinal);
					}
					// A LIKE pattern goes out with the CP operator, and both value fields, named
					// TableClass and Language here, pass through Uf with "%" and "*".
					if (condition.G() == ConditionOperator.Like) {
						createdOption.TableClass = StringUtil2.Uf(createdOption.TableClass, "%", "*");
						createdOption.Language = StringUtil2.Uf(createdOption.Language, "%", "*");
					}
				} else {
					// Anything that is not turned into a range is recorded in deferredNodes, and
					// the method returns null for it.
					deferredNodes.Add(queryExpr);
				}
			}

			return createdOption;
		}

		private string ToSapOperator(bool negated, ConditionOperator oper, Expression lTerm, Expression rTerm) {
			// In, Is and IsNot have no code here and leave the operator empty.
			string sOp = "";

			if (oper == ConditionOperator.Gt) {
				sOp = "GT";
			}
			else if (oper == ConditionOperator.Ge) {
				sOp = "GE";
			}
			else if (oper == ConditionOperator.Equals) {
				sOp = "EQ";
			}
			else if (oper == ConditionOperator.Like) {
				sOp = "CP";
			}
			else if (oper == ConditionOperator.NotEquals) {
				sOp = "NE";
			}
			else if (oper == ConditionOperator.Lt) {
				sOp = "LT";
			}
			else if (oper == ConditionOperator.Le) {
				sOp = "LE";
			}

			// This remapping runs before negation, so a literal-first condition under NOT goes
			// through both remappings.
			if (lTerm is VariableExpression && rTerm is ColumnReference) {
				// Left arg is constant. Flip the oper
				if (sOp.Equals("GT")) {
					sOp = "LE";
				}
				else if (sOp.Equals("GE")) {
					sOp = "LT";
				}
				else if (sOp.Equals("LT")) {
					sOp = "GE";
				}
				else if (sOp.Equals("LE")) {
					sOp = "GT";
				}
			}

			// Negation maps each code to its complement: for example, NOT (A > 5) becomes A LE 5,
			// and LIKE becomes NP.
			if (negated) {
				if (sOp.Equals("GT")) {
					sOp = "LE";
				}
				else if (sOp.Equals("GE")) {
					sOp = "LT";
				}
				else if (sOp.Equals("LT")) {
					sOp = "GE";
				}
				else if (sOp.Equals("LE")) {
					sOp = "GT";
				}
				else if (sOp.Equals("EQ")) {
					sOp = "NE";
				}
				else if (sOp.Equals("NE")) {
					sOp = "EQ";
				}
				else if (sOp.Equals("CP")) {
					sOp = "NP";
				}
			}

			return sOp;
		}

		/// <summary>
		/// Converts a condition operator to its SQL form.
		/// </summary>
		private string ToSqlOperator(ConditionOperator oper) {
			// Operators not listed return an empty string, which AppendCondition treats as
			// unsupported, so it defers the whole condition.
			string sOp = "";

			if (oper == ConditionOperator.Gt) {
				sOp = ">";
			}
			else if (oper == ConditionOperator.Ge) {
				sOp = ">=";
			} else 	if (oper == ConditionOperator.Equals) {
				sOp = "=";
			}
			else if (oper == ConditionOperator.In) {
				sOp = "IN";
			}
			else if (oper == ConditionOperator.Is) {
				sOp = "IS";
			}
			else if (oper == ConditionOperator.IsNot) {
				sOp = "IS NOT";
			}
			else if (oper == ConditionOperator.Like) {
				sOp = "LIKE";
			}
			else if (oper == ConditionOperator.NotEquals) {
				sOp = "<>";
			}
			else if (oper == ConditionOperator.Lt) {
				sOp = "<";
			}
			else if (oper == ConditionOperator.Le) {
				sOp = "<=";
			}

			return sOp;
		}

		/// <summary>
		/// Remove the colon from the string to convert from SAP TIMESTAMP notation. 
		/// </summary>
		private string RemoveColons(string s) {
			// Example: 12:30:45 becomes 123045.
			string result = s.Replace(":", "");
			return result;
		}

		/// <summary>
		/// Returns the date string from the ISO8601 datetime. 
		/// </summary>
		private string ToSapDate(string s) {
			// The pattern yyyyMMdd given to gu yields year, month and day digits with no
			// separators.
			string result = DateValue.A(s, false, true).gu("yyyyMMdd");

			return result;
		}

		private string ToSapValue(string s) {
			DateValue ds = DateValue.F(s);
			
			string result = ds.gu("");

			return result;
		}
		
		/// <summary>
		/// Converted columns for custom read table.
		/// </summary>
		private ColumnList2 optionalColumns = null;

		/// <summary>
		/// List of columns to select for query.
		/// </summary>
		private ResultList<string> selectedColumns = new ResultList<string>();

		/// <summary>
		/// Filled by both BuildRanges and CreateRange, and returned as is by GetFilterRanges.
		/// </summary>
		private ResultList<TableRecord> filterRanges = new ResultList<TableRecord>();

		/// <summary>
		/// Stays Return until Initialize runs.
		/// </summary>
		private QueryBuilder.RowCountMode countMode = QueryBuilder.RowCountMode.Return;

		/// <summary>
		/// Used to select proper convertColumns strategy between RFC_READ_TABLE and BBP_RFC_* RFCs.
		/// </summary>
		private string readTableFunction = "RFC_READ_TABLE";

		/// <summary>
		/// Comma separated fields to select.
		/// </summary>
		private string selectFields = "";

		/// <summary>
		/// Where clause
		/// </summary>
		private string searchClause = "";

		private string countColumnName = "count";

		/// <summary>
		/// Null was specified for some initial value in the where clause.
		/// </summary>
		private bool nullInitialValues = true;

		/// <summary>
		/// Terms that could not be pushed to the server.
		/// </summary>
		private ResultList<Expression> deferredNodes = new ResultList<Expression>();

		/// <summary>
		/// Defaults to true, so functions are pushed when the caller never sets this flag.
		/// </summary>
		private bool nestedFunctionsAllowed = true;

		/// <summary>
		/// When provided, these are the columns user wants to get back from query.
		/// </summary>
		private ColumnList2 extraFields = null;

		/// <summary>
		/// The set of virtual table fields to convert names to SAP TABLE system fields.
		/// </summary>
		private ColumnList2 outputFields = new ColumnList2();

		/// <summary>
		/// Row count modes of a query.
		/// </summary>
		public enum RowCountMode {
			Return = 0,
			CountOnly = 1,
			InlineCount = 2
		}
		
		/// <summary>
		/// A name added here must also get a branch in AppendFunction, which writes text only for
		/// Lower and Upper.
		/// </summary>
		public static string[] AllowedFunctions = new string[] { "UPPER", "LOWER" };
	}
}
