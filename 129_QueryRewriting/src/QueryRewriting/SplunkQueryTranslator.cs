/*
 * Turns a parsed table statement into one of two request forms. If the lower-cased table name has
 * an entry in EndpointRoutes.Endpoints, the result is a route path plus query parameters.
 * Otherwise it is a piped search string assembled from several text builders. SetFieldCatalog and
 * SetSettings must be called before GetTablePath, because SetSettings fixes usesEndpoint and
 * almost every step reads the catalog or the settings. GetTablePath first builds the SELECT
 * pipeline or collects assigned values for other non-DELETE statements, then runs the condition
 * through TryProcess. BuildSearchParameters later merges the collected filters, the saved-search
 * text and the pipeline into the final parameter map. Unsupported clauses are added to the list
 * that GetErrors returns, while invalid assigned values throw.
 */
using System;

namespace QueryRewriting {
	internal class SplunkQueryTranslator : ISearchCommand {	
		/// <summary>
		/// When false, BuildSearchCommand appends the field-exclusion stage, unless the catalog
		/// resolves a "_raw" column.
		/// </summary>
		public bool KeepAllFields = false;
		/// <summary>
		/// Set by BuildSearchCommand when a function column is selected. CheckGroupByFields reads
		/// it.
		/// </summary>
		public bool HasAggregates = false;
		
		private ColumnKind operation;
		private ColumnBuilder logger;
		
		private FieldSource fieldCatalog = null;
		private SearchResult settings = null;
		private TableStatement statement = null;
		
		/// <summary>
		/// Key and binding pairs taken from assigned columns, and from raw-mode objectname filters.
		/// Returned by GetFieldMappings.
		/// </summary>
		private CacheList<FieldMapping> fieldMappings = new CacheList<FieldMapping>();
		/// <summary>
		/// In endpoint mode, ProcessEndpointFilter marks the condition unsupported when Yq() on
		/// this list is above zero after the path is built. TryAddTail adds an offset entry here.
		/// </summary>
		private CacheList<QueryParameter> pathParameters = new CacheList<QueryParameter>();
		
		/// <summary>
		/// Maps a source field or aggregate text to {alias, flag}. Only entries flagged "true"
		/// reach the rename stage; aggregates are stored with "false" because their stats text
		/// already carries "AS alias".
		/// </summary>
		private KeyedMap<string,string[]> renames = new KeyedMap<string,string[]>();
		/// <summary>
		/// Request arguments gathered from assignments and saved-search time bounds. CopyArguments
		/// seeds BuildSearchParameters with them, and names already present there are not
		/// overwritten by settings-derived values.
		/// </summary>
		private ParameterMap arguments = new ParameterMap();
		private CacheList<string> selectedFields = new CacheList<string>();
		private CacheList<string> repeatedFields = new CacheList<string>();

		/// <summary>
		/// searchFilter and whereFilter hold the two passes over the WHERE condition, and
		/// savedSearchFilter holds search-parameter terms. searchCommand collects the piped stages,
		/// and the other builders hold stage bodies until BuildSearchCommand writes them in order.
		/// </summary>
		private SqlBuilder searchFilter = new SqlBuilder();
		private SqlBuilder savedSearchFilter = new SqlBuilder();
		private SqlBuilder searchCommand = new SqlBuilder();
		private SqlBuilder whereFilter = new SqlBuilder();
		private SqlBuilder dedupFields = new SqlBuilder();
		private SqlBuilder statsFunctions = new SqlBuilder();
		private SqlBuilder groupByFields = new SqlBuilder();
		private SqlBuilder sortFields = new SqlBuilder();
		private SqlBuilder havingFilter = new SqlBuilder();
		private SqlBuilder evalExpressions = new SqlBuilder();

		/// <summary>
		/// Cleared when a filter cannot be translated. It then gates the path choice, the filter
		/// text and most later pipeline stages.
		/// </summary>
		private bool filtersSupported = true;
		private bool savedSearchFiltered = false;
		private bool tailSupported = true;
		/// <summary>
		/// Set by SetTailAllowed from the statement's offset, and read by TryAddTail.
		/// </summary>
		private bool tailAllowed = false;
		private bool rawMode = false;
		/// <summary>
		/// Recomputed by SetSettings: true when the table has an endpoint route, false for search
		/// mode.
		/// </summary>
		private bool usesEndpoint = true;
		private string dataModelId = "";
		/// <summary>
		/// A path given directly by an equality filter or by a DATAMODELID assignment. It is
		/// preferred over the built route only when every filter was supported.
		/// </summary>
		private string explicitPath = "";
		private string fillNullField = "";
		private string lastFieldPath = "";
		private string tablePath = "";
		
		private bool includeFields = true;
		private bool hasFunctions = false;
		private bool isSavedSearch = false;
		
		/// <summary>
		/// Catalog columns flagged "issearchparam", keyed by column.c(). Filters on these names go
		/// into the saved-search filter instead of the generic search filter.
		/// </summary>
		private KeyedMap<string, Column> searchParameters = new KeyedMap<string, Column>();
		/// <summary>
		/// Filter values of columns flagged "other:mirror", keyed by field, exposed through
		/// GetMirrorMap.
		/// </summary>
		private KeyedMap<string, string> mirrorMap = new KeyedMap<string, string>();
		/// <summary>
		/// Cleared when a DATAMODELID wrapper comparison fails to bind, so ProcessEndpointFilter
		/// leaves tablePath unchanged.
		/// </summary>
		private bool buildPath = true;
		
		/// <summary>
		/// Only the statement and its kind are fixed here. The catalog, settings, logger and raw
		/// mode come through setters before use.
		/// </summary>
		public SplunkQueryTranslator(TableStatement tableStatement, ColumnKind kind) {
			statement=tableStatement;
			operation=kind;
		}
		
		public string GetTablePath() {
			// Evaluated before any building, because BuildComparison, reached through the HAVING
			// path, switches to compact "name=value" spacing when this is set.
			isSavedSearch = Compare.st(settings.BY("other:savedsearch"), false);
			if(operation.Equals(ColumnKind.Select)) {
				BuildSearchCommand();
			} else if(!operation.Equals(ColumnKind.Delete)) {
				CollectColumnValues();
			}
			// The condition from GetForeignKey goes through the same routing as an explicit
			// TryProcess call, and its result is ignored here.
			TryProcess((Expression)statement.GetForeignKey());
			// A leading slash is dropped, so "/a/b" is returned as "a/b".
			if(tablePath.StartsWith("/")) {
				tablePath = tablePath.Substring(1);
			}
			return tablePath;
		}

		/// <summary>
		/// Endpoint mode returns whether every filter became a path parameter or path. Search mode
		/// returns the search-filter result, which for saved searches also requires the
		/// saved-search filter to succeed.
		/// </summary>
		public bool TryProcess(Expression condition) {
			bool result;
			if (usesEndpoint) {
				result = ProcessEndpointFilter(condition);
			} else {
				ProcessSearchFilter(condition);
				result = filtersSupported && (!isSavedSearch || savedSearchFiltered);
			}
			return result;
		}

		private bool ProcessEndpointFilter(Expression condition) {
			bool result;
			// A comparison on DATAMODELID wrapped in a Wrapper is accepted without adding any
			// filter, unless its right side is a GroupExpression, which is reported as
			// unsupported.
			if (condition is Wrapper && Compare.sm(((ColumnReference)((Wrapper)condition).s()).GetName(), "DATAMODELID")) {
				if (((Wrapper)condition).O() is GroupExpression) {
					edv.Add(new ErrorMessage(condition, ErrorKind.UnsupportedWhere));
					result = false;
					return result;
				}
				return true;
			}
			filtersSupported = CollectEndpointFilters(condition);
			KeyedMap<ColumnKind, string[]> routes;
			// Routes are found by lower-cased table name and then by statement kind. The resulting
			// path list is combined with pathParameters by OperationHelper.A.
			routes=EndpointRoutes.Endpoints.c(statement.GetTableName().ToLower());
			string[] paths=routes.c(operation);
			if(buildPath) {
				if(filtersSupported && !Compare.yO(explicitPath)) {
					tablePath=explicitPath;
				} else {
					tablePath=OperationHelper.A(pathParameters, paths, true);
				}
			}
			// A non-zero pathParameters count here fails the condition and logs UnsupportedWhere,
			// even though the path was built.
			if(pathParameters.Yq()>0) {
				edv.Add(new ErrorMessage(condition, ErrorKind.UnsupportedWhere));
				result=false;
			} else {
				result=filtersSupported;
			}
			return result;
		}
		
		/// <summary>
		/// Loads the search-parameter columns the first time the "other:savedsearch" setting is
		/// seen. The saved-search filter is built before the generic filters.
		/// </summary>
		private void ProcessSearchFilter(Expression condition) {
			if(Compare.st(settings.BY("other:savedsearch"), false)) {
				isSavedSearch=true;
				LoadSearchParameterColumns();
			}
			if(isSavedSearch) {
				savedSearchFiltered=BuildSavedSearchFilter(condition, savedSearchFilter, false);
			}
			// A second pass with whereClause set emits only isnull, isnotnull and like tests. The
			// first pass emits the other comparisons, so each kind of test lands in either the "|
			// search" or the "| where" stage.
			filtersSupported=BuildFilter(condition, searchFilter, false, false);
			if(filtersSupported) {
				BuildFilter(condition, whereFilter, false, true);
			}
			// In search mode the path comes only from the OTHER:TABLEPATH setting, not from the
			// filters.
			tablePath=settings.BY("OTHER:TABLEPATH");
		}
		
		/// <summary>
		/// Each catalog column flagged "issearchparam" is registered under column.c(). A later
		/// column with the same key goes through the same c call again.
		/// </summary>
		private void LoadSearchParameterColumns() {
			Column[] columns=fieldCatalog.c();
			for(int index=0;index < columns.Length;index++) {
				Column column;
				column=columns[index];
				if(Compare.st(column.BY("issearchparam"), false)) {
					searchParameters.c(column.c(), column);
				}
			}
		}
		
		private bool IsSearchParameter(string name) {
			bool found=searchParameters.ContainsKey(name);
			return found;
		}

		/// <summary>
		/// Accepts only AND trees of simple comparisons and turns each comparison into a path
		/// parameter. An OR pair and any Unary give false, and other expression kinds give true.
		/// Both sides of an AND are always visited, so every unsupported part gets its own error.
		/// </summary>
		private bool CollectEndpointFilters(Expression condition) {
			Pair pair;
			bool left, right;
			if(condition is Pair) {
				pair=(Pair)condition;
				if(pair.k().Equals(ConditionKind.And)) {
					left=CollectEndpointFilters(pair.I());
					right=CollectEndpointFilters(pair.n());
					return left && right;
				}
				return false;
			} else if(condition is Binary) {
				Binary binary;
				FieldBinding field, value;
				ComparisonOperator op;
				binary=(Binary)condition;
				field=new FieldBinding();
				value=new FieldBinding();
				op=binary.V();
				// When binding fails and the left side is DATAMODELID inside a Wrapper, path
				// building is switched off and the error points at the right operand instead of
				// the whole comparison.
				if(!OperationHelper.d(binary, field, value, fieldCatalog, op, "other:filtername")) {
					if(binary is Wrapper) {
						if(Compare.sm(((ColumnReference)((Wrapper)binary).s()).GetName(), "DATAMODELID")) {
							buildPath=false;
							edv.Add(new ErrorMessage(((Wrapper)binary).O(), ErrorKind.UnsupportedWhere));
						} else {
							edv.Add(new ErrorMessage(binary, ErrorKind.UnsupportedWhere));
						}
					} else {
						edv.Add(new ErrorMessage(binary, ErrorKind.UnsupportedWhere));
					}
					return false;
				}
				// Equal is accepted on any field. IN is accepted only on DATAMODELID or sid, and
				// every other operator is rejected.
				if(!IsAllowedInFilter(op, binary)) {
					if(!op.Equals(ComparisonOperator.Equal)) {
						edv.Add(new ErrorMessage(binary, ErrorKind.UnsupportedWhere));
						return false;
					}
				}
				
				if(Compare.sc(field.K.BY("other:mirror"), false)) {
					mirrorMap.c(field.K.c(), value.e);
				}
				
				// An equality on DataModelId under the "DataSets" setting, or on Id under
				// "DataModels", gives the path directly and adds no parameter.
				if(op.Equals(ComparisonOperator.Equal) && (Compare.sm(field.K.c(), "DataModelId") && Compare.sm(settings.V(), "DataSets") || Compare.sm(field.K.c(), "Id") && Compare.sm(settings.V(), "DataModels"))) {
					explicitPath=value.e;
					return true;
				}
				
				string filterName;
				filterName=GetFilterName(field, value);
				if(Compare.yO(filterName)) {
					edv.Add(new ErrorMessage(binary, ErrorKind.UnsupportedWhere));
					return false;
				}
				string filterValue;
				filterValue=value.Rg();
				// Parameter names are lower-cased. The value is the text form of the right
				// operand.
				pathParameters.Add(new QueryParameter(filterName.ToLower(), filterValue));
				// Raw mode records extra state: the last field path, the trailing DATAMODELID
				// segment that insert reuses, and an objectname mapping for non-DELETE statements.
				if(rawMode) {
					if(field.K.SA() && Compare.yO(field.K.SF())) {
						lastFieldPath=filterValue;
					}
					if(StringUtil.Yq(filterName, "DATAMODELID")) {
						string[] parts;
						parts=Compare.wt(filterValue, "/");
						// Only the last of the parts split on "/" is kept as the data model id.
						dataModelId=parts[parts.Length - 1];
					}
					if(!operation.Equals(ColumnKind.Delete) && StringUtil.Yq(filterName, "objectname")) {
						field.e=filterValue;
						fieldMappings.Add(new FieldMapping(filterName.ToLower(), field));
					}
				}
			}
			return !(condition is Unary);
		}
		
		private bool IsAllowedInFilter(ComparisonOperator op, Binary binary) {
			bool allowed=op.Equals(ComparisonOperator.In) && (Compare.sm(((ColumnReference)binary.s()).GetName(), "DATAMODELID") || Compare.sm(((ColumnReference)binary.s()).GetName(), "sid"));
			return allowed;
		}
		
		/// <summary>
		/// Entry point for the recursive filter writer, starting outside any nested group.
		/// </summary>
		private bool BuildFilter(Expression condition, SqlBuilder builder, bool negated, bool whereClause) {
			bool result=AppendFilter(condition, builder, negated, false, whereClause);
			return result;
		}

		/// <summary>
		/// Returns whether every comparison in the tree could be expressed. A NOT is pushed down to
		/// the comparisons rather than wrapped, so under negation an OR pair is joined with AND and
		/// the reverse. For example, NOT (a=1 OR b=2) is written as "(( NOT a = 1 )  AND  ( NOT b =
		/// 2 ))".
		/// </summary>
		private bool AppendFilter(Expression condition, SqlBuilder builder, bool negated, bool nested, bool whereClause) {
			if(condition is Pair) {
				Pair pair;
				SqlBuilder left, right;
				bool leftNested, rightNested, leftResult, rightResult;
				string separator;
				pair=(Pair)condition;
				left=new SqlBuilder();
				right=new SqlBuilder();
				leftNested=nested;
				rightNested=nested;
				leftResult=AppendFilter(pair.I(), left, negated, leftNested, whereClause);
				rightResult=AppendFilter(pair.n(), right, negated, rightNested, whereClause);
				separator=" ";
				if(pair.k()==(negated ? ConditionKind.Or : ConditionKind.And)) {
					separator=" AND ";
				} else if(pair.k()==(negated ? ConditionKind.And : ConditionKind.Or)) {
					separator=" OR ";
				}
				// The joiner is dropped when either side produced nothing, so a lone surviving
				// side is not left next to a dangling AND or OR.
				separator=(left.k()==0 || right.k()==0) ? "" : " " + separator + " ";
				builder.XX("(");
				if(left.k()!=0) {
					builder.XX("("+left+")");
				}
				builder.XX(separator);
				if(right.k()!=0) {
					builder.XX("("+right+")");
				}
				builder.XX(")");
				// When both sides were empty, only "()" was written, and it is removed so callers
				// see an empty builder.
				if(builder.ToString().Equals("()")) {
					builder.G(0, builder.k());
				}
				return leftResult && rightResult;
			} else if(condition is Unary) {
				return AppendFilter(((Unary)condition).d(), builder, !negated, nested, whereClause);
			} else if(condition is Binary) {
				Binary binary;
				FieldBinding field,value;
				ComparisonOperator op;
				binary=(Binary)condition;
				field=new FieldBinding();
				value=new FieldBinding();
				op=binary.V();
				if(!OperationHelper.d(binary, field, value, fieldCatalog, op, "other:filtername")) {
					edv.Add(new ErrorMessage(binary, ErrorKind.UnsupportedWhere));
					return false;
				}
				string filterName;
				filterName=GetFilterName(field, value);
				if(Compare.yO(filterName)) {
					edv.Add(new ErrorMessage(binary, ErrorKind.UnsupportedWhere));
					return false;
				}
				
				// Search-parameter fields are left to BuildSavedSearchFilter and count as
				// supported here.
				if(!IsSearchParameter(filterName)) {
					int dataType;
					string filterValue;
					dataType=field.Rj().n();
					filterValue=value.Rg();
					// IN items are added after the value's existing text, each followed by a
					// comma. Type 16 items are quoted and escaped, types 6, 17 and 5 go through
					// the digit formatting, and others are added as is. The final comma is then
					// cut, so items a and b of another type give "a,b".
					if(op.Equals(ComparisonOperator.In)) {
						CacheList<string> values;
						values=value.Rw();
						if(values.Yq()>0) {
							Cursor<string> items;
							items=values.H();
							try {
								while(items.MoveNext()) {
									string item;
									item=items.get_Current();
									if(dataType==16) {
										filterValue=filterValue+"\"" + EscapeQuotes(item) + "\",";
									} else if(dataType==6 || dataType==17 || dataType==5) {
										long milliseconds;
										string digits;
										milliseconds=Clock.d(item, false, true).Sq();
										digits=Compare.ye(milliseconds);
										filterValue=filterValue+StringUtil.r(digits, 0, 10) + "." + StringUtil.r(digits, 10, 13) + ",";
									} else {
										filterValue=filterValue+item+",";
									}
								}
							} finally {
								if(items!=null) {
									items.Dispose();
								}
							}
							filterValue=filterValue.Substring(0, filterValue.Length-1);
						}
					}
					string clause;
					// The where pass only produces function tests, and the search pass only
					// operator comparisons.
					clause=whereClause ? BuildFunctionCondition(filterName, filterValue, op, dataType, negated) : BuildComparison(filterName, filterValue, op, dataType, negated);
					builder.XX(clause);
	
					// An empty clause is still accepted for non-negated null and LIKE tests,
					// because the other pass writes those. A negated null or LIKE test yields
					// nothing in either pass and is reported.
					bool supported=!Compare.yO(clause) || (op.Equals(ComparisonOperator.IsNull) || op.Equals(ComparisonOperator.IsNotNull) || op.Equals(ComparisonOperator.Like)) && !negated;
					if(!supported) {
						edv.Add(new ErrorMessage(binary, ErrorKind.UnsupportedWhere));
					}
					return supported;
				}
				return true;
			}
			return true;
		}
		
		/// <summary>
		/// Produces text only for non-negated isnull, isnotnull and like. For example, LIKE on
		/// status with a"b becomes " like('status',"a\"b") ". Every other case returns an empty
		/// string.
		/// </summary>
		private string BuildFunctionCondition(string name, string value, ComparisonOperator op, int dataType, bool negated) {
			SqlBuilder builder=new SqlBuilder();
			if(!negated) {
				if(op.Equals(ComparisonOperator.IsNull)) {
					builder.XX(" isnull(" + name + ") ");
				} else if(op.Equals(ComparisonOperator.IsNotNull)) {
					builder.XX(" isnotnull(" + name + ") ");
				} else if(op.Equals(ComparisonOperator.Like)) {
					builder.XX(" like('"+name+"',\""+EscapeQuotes(value)+"\") ");
				}
			}
			string result;
			result=builder.ToString();
			return result;
		}

		/// <summary>
		/// Unlike AppendFilter, this adds no entries to the error list and only returns false.
		/// Non-search-parameter comparisons return true and add nothing, because the generic filter
		/// handles them.
		/// </summary>
		private bool BuildSavedSearchFilter(Expression condition, SqlBuilder builder, bool negated) {
			if(condition is Pair) {
				Pair pair;
				SqlBuilder left, right;
				bool leftResult, rightResult;
				pair=(Pair)condition;
				left=new SqlBuilder();
				right=new SqlBuilder();
				leftResult=BuildSavedSearchFilter(pair.I(), left, negated);
				rightResult=BuildSavedSearchFilter(pair.n(), right, negated);
				// Terms are joined with a space only, which the search reads as AND, so an OR over
				// saved-search terms is not handled here.
				if((left.k()!=0 || right.k()!=0) && pair.k()==(negated ? ConditionKind.And : ConditionKind.Or)) {
					return false;
				}
				if(left.k()!=0) {
					builder.XX(left).XX(" ");
				}
				if(right.k()!=0) {
					builder.XX(right);
				}
				return leftResult && rightResult;
			} else if(condition is Unary) {
				// A NOT flips the negation flag passed down; the comparison builders invert the
				// operator rather than wrap the text.
				return BuildSavedSearchFilter(((Unary)condition).d(), builder, !negated);
			} else if(condition is Binary) {
				Binary binary;
				FieldBinding field,value;
				ComparisonOperator op;
				binary=(Binary)condition;
				field=new FieldBinding();
				value=new FieldBinding();
				op=binary.V();
				if(!OperationHelper.d(binary, field, value, fieldCatalog, op, "other:filtername")) {
					return false;
				}
				
				Column column;
				string filterName;
				column=field.Rj();
				filterName=GetFilterName(field, value);
				if(Compare.yO(filterName)) {
					return false;
				}
				
				if(IsSearchParameter(filterName)) {
					int dataType;
					string filterValue;
					dataType=column.n();
					filterValue=value.Rg();
					// Mirrored search-parameter values are recorded under the filter name.
					if(filterValue!=null && Compare.st(column.BY("other:mirror"), false)) {
						mirrorMap.c(filterName, filterValue);
					}
					// The earliest and latest bounds are also stored as request arguments
					// earliest_time and latest_time, which CopyArguments carries into
					// BuildSearchParameters.
					if(Compare.sm(filterName, "earliest")) {
						arguments.F("earliest_time", filterValue);
					} else if(Compare.sm(filterName, "latest")) {
						arguments.F("latest_time", filterValue);
					}
					if(op.Equals(ComparisonOperator.In) && value.Rw()!=null) {
						filterValue=RenderInValues(value.Rw(), dataType);
					}
					string clause;
					clause=BuildComparison(filterName, filterValue, op, dataType, negated);
					builder.XX(clause);
	
					// An empty comparison fails the saved-search filter unless the operator is a
					// null test. LIKE is not exempt here.
					if(Compare.yO(clause) && !(op.Equals(ComparisonOperator.IsNull) || op.Equals(ComparisonOperator.IsNotNull))) {
						return false;
					}
				}
				return true;
			}
			return true;
		}
		
		// Renders IN values comma-joined, quoted and formatted the same way as in AppendFilter.
		private string RenderInValues(CacheList<string> values, int dataType) {
			// An empty list returns "". The final guard avoids cutting a character from an empty
			// string.
			string filterValue="";
			Cursor<string> items;
			items=values.H();
			try {
				while(items.MoveNext()) {
					string item;
					item=items.get_Current();
					if(dataType==16) {
						filterValue=filterValue+"\"" + EscapeQuotes(item) + "\",";
					} else if(dataType==6 || dataType==17 || dataType==5) {
						string digits;
						digits=Compare.ye(Clock.d(item, false, true).Sq());
						filterValue=filterValue+StringUtil.r(digits, 0, 10) + "." + StringUtil.r(digits, 10, 13) + ",";
					} else {
						filterValue=filterValue+item+",";
					}
				}
			} finally {
				if(items!=null) {
					items.Dispose();
				}
			}
			return filterValue.Length>0 ? filterValue.Substring(0, filterValue.Length-1) : filterValue;
		}

		/// <summary>
		/// Returns "" for cases with no branch, such as a negated IN. Non-IN values are formatted
		/// by type code. Type 16 values are quoted, escaped and get a trailing space; types 6, 17
		/// and 5 go through the digit formatting; others get a trailing space.
		/// </summary>
		private string BuildComparison(string name, string value, ComparisonOperator op, int dataType, bool negated) {
			SqlBuilder builder=new SqlBuilder();
			if(!op.Equals(ComparisonOperator.In)) {
				if(dataType==16) {
					value="\""+EscapeQuotes(value)+"\" ";
				} else if(dataType==6 || dataType==17 || dataType==5) {
					long milliseconds;
					string digits;
					milliseconds=Clock.d(value, false, true).Sq();
					digits=Compare.ye(milliseconds);
					// The digit string is cut at positions 10 and 13 with a dot between the two
					// parts.
					value=StringUtil.r(digits, 0, 10) + "." + StringUtil.r(digits, 10, 13);
				} else {
					value+=" ";
				}
			}

			// Names containing a space are wrapped in double quotes before use.
			name = QuoteName(name);

			// Saved searches use compact "name=value" spacing and ordinary filters use " = ".
			// NotEqual is written as NOT with equals.
			if (!negated) {
				if (op.Equals(ComparisonOperator.Equal)) {
					builder.XX(name + (isSavedSearch ? "=" : " = ") + value);
				} else if(op.Equals(ComparisonOperator.LessOrEqual)) {
					builder.XX(name + (isSavedSearch ? "<=" : " <= ") + value);
				} else if(op.Equals(ComparisonOperator.GreaterOrEqual)) {
					builder.XX(name + (isSavedSearch ? ">=" : " >= ") + value);
				} else if(op.Equals(ComparisonOperator.NotEqual)) {
					builder.XX(" NOT " + name + (isSavedSearch ? "=" : " = ") + value);
				} else if(op.Equals(ComparisonOperator.Less)) {
					builder.XX(name + (isSavedSearch ? "<" : " < ") + value);
				} else if(op.Equals(ComparisonOperator.Greater)) {
					builder.XX(name + (isSavedSearch ? ">" : " > ") + value);
				} else if(op.Equals(ComparisonOperator.In)) {
					builder.XX(name + " IN (" + value + " ) ");
				}
			} else {
				if(op.Equals(ComparisonOperator.Equal)) {
					builder.XX(" NOT " + name + (isSavedSearch ? "=" : " = ") + value);
				} else if(op.Equals(ComparisonOperator.LessOrEqual)) {
					builder.XX(name + (isSavedSearch ? ">" : " > ") + value);
				} else if(op.Equals(ComparisonOperator.GreaterOrEqual)) {
					builder.XX(name + (isSavedSearch ? "<" : " < ") + value);
				} else if(op.Equals(ComparisonOperator.NotEqual)) {
					builder.XX(name + (isSavedSearch ? "=" : " = ") + value);
				} else if(op.Equals(ComparisonOperator.Less)) {
					builder.XX(name + (isSavedSearch ? ">=" : " >= ") + value);
				} else if(op.Equals(ComparisonOperator.Greater)) {
					builder.XX(name + (isSavedSearch ? "<=" : " <= ") + value);
				}
			}

			string result;
			result=builder.ToString();
			return result;
		}
		
		private static string EscapeQuotes(string value) {
			// Backslashes are doubled before quotes are escaped, so the new escape backslashes are
			// not doubled again. For example, a"b\ becomes a\"b\\. Null is returned unchanged.
			return value == null ? value : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}
		
		/// <summary>
		/// Checks assigned columns for INSERT and UPDATE and turns them into request arguments and
		/// field mappings. At the end it throws when a column flagged as required for this
		/// statement kind was not assigned.
		/// </summary>
		private void CollectColumnValues() {
			CacheList<string> providedColumns=new CacheList<string>();
			Column[] columns = fieldCatalog.c();
			
			CacheList<string> requiredColumns=new CacheList<string>();
			string requirement = operation.Equals(ColumnKind.Update) ? "OTHER:REQUIREUPDATE" : "OTHER:REQUIREINSERT";
			foreach(Column catalogColumn in columns) {
				if(Compare.st(catalogColumn.BY(requirement), false)) {
					requiredColumns.Add(catalogColumn.c().ToLower());
				}
			}

			ItemEnumerator<ColumnReference2> assignments;
			assignments = statement.GetColumns().H();
			try {
				while(assignments.MoveNext()) {
					ColumnReference2 assignment;
					assignment = assignments.get_Current();
					try {
						string name;
						name=assignment.GetName();
						providedColumns.Add(name.ToLower());
						
						Column column;
						column=fieldCatalog.H(name);
						FieldBinding binding;
						binding=new FieldBinding();
						// The binding comes from the assigned operand, and its column is then set
						// from the catalog lookup by name.
						binding=(FieldBinding)OperationHelper.Sd(assignment.GetOperand(), binding);
						binding.K=fieldCatalog.H(name);
						
						string value;
						value=assignment.GetResultType().d("");
						// Values for columns with type code 3 are lower-cased before any further
						// use.
						if(column.n()==3) {
							value=value.ToLower();
						}
						
						// Columns for which SV() holds can never be assigned. An UPDATE also
						// rejects columns with an empty "OTHER:ALLOWUPDATE" value.
						if(column.SV()) {
							throw ErrorFactory2.Create("Invalid Statement", "'{0}' column can not be set or changed.", new object[] {
									name
								});
						}
						
						if(operation.Equals(ColumnKind.Update) && Compare.yO(column.BY("OTHER:ALLOWUPDATE"))) {
							throw ErrorFactory2.Create("Invalid Statement", "'{0}' column can not be changed.", new object[] {
									name
								});
						}
						
						// A column's "other:filtername", when present, replaces the SQL name as
						// the argument key.
						if(!Compare.yO(column.BY("other:filtername"))) {
							name=column.BY("other:filtername");
						}
						
						// Custom columns take a comma list of key=value entries, and each entry
						// becomes an argument named "custom." plus its key. For example, "a=1,b=2"
						// gives custom.a=1 and custom.b=2.
						if(Compare.st(column.BY("OTHER:CUSTOM"), false)) {
							string[] pairs;
							pairs=Compare.QG(Compare.Pq(value, true, ","));
							foreach(string entry in pairs) {
								string[] keyValue;
								keyValue=Compare.QG(Compare.Pq(entry, true, "="));
								arguments.F("custom."+keyValue[0], keyValue[1]);
							}
						} else {
							// A DATAMODELID value is kept whole as the explicit path, while the
							// argument and the binding get only its last "/" part.
							if(StringUtil.Yq(name, "DATAMODELID")) {
								explicitPath=value;
								string[] parts;
								parts=Compare.wt(value, "/");
								value=parts[parts.Length-1];
								binding.e=value;
							}
							arguments.F(name.ToLower(), value);
							fieldMappings.Add(new FieldMapping(name.ToLower(), binding));
						}
					} catch(Exception error) {
						throw ErrorFactory2.Create("Invalid Statement", error.Message);
					}
				}
			} finally {
				if(assignments!=null) {
					assignments.Dispose();
				}
			}
			// An INSERT on the "datamodels" setting gets an empty "{}" description. In raw mode it
			// gets the data model id from the filters as a DATAMODELID path parameter.
			if(operation.Equals(ColumnKind.Insert)) {
				if(Compare.sm(settings.V(), "datamodels")) {
					arguments.F("description", "{}");
				} else if(rawMode) {
					pathParameters.Add(new QueryParameter("DATAMODELID", dataModelId));
				}
			}
				
			// Missing names are collected with a trailing comma that is cut for the message, so
			// "name,title," is reported as "name,title".
			string missing;
			missing=""; 
			Cursor<string> required=requiredColumns.H();
			try {
				while(required.MoveNext()) {
					string requiredName;
					requiredName=required.get_Current();
					if(!providedColumns.Contains(requiredName)) {
						missing=missing+requiredName+",";
					}
				}
			} finally {
				if(required!=null) {
					required.Dispose();
				}
			}
			
			if(!Compare.yO(missing)) {
				throw ErrorFactory2.Create("Invalid Statement", "{0} column is required in INSERT statement.", new object[] {
						missing.Substring(0, missing.Length - 1)
					});
			}
		}

		/// <summary>
		/// Starts from a copy of arguments and fills in every alias name from
		/// SearchQueryExecutor.ParameterAliases that is not already set, using the setting under
		/// the upper-cased name. Names with an empty setting are skipped. For "search", the value
		/// is followed by the saved-search filter, then " | search " and " | where " stages, then
		/// the pipeline from BuildSearchCommand.
		/// </summary>
		public ParameterMap BuildSearchParameters() {
			ParameterMap parameters;
			parameters=this.CopyArguments();
			DictionaryCursor names=SearchQueryExecutor.ParameterAliases.x();
			while(names.KD()) {
				string name = (string)names.gZ();
				if (parameters.ContainsKey(name)) {
					continue;
				}

				string suffix, filters, value;
				bool staticFile;
				suffix = "";
				filters = "";
				value=settings.BY(name.ToUpper());
				staticFile=Compare.sc(settings.BY("other:staticfile"), false);
				// edr holds the table name, or "" when none is set, for the savedsearch text
				// below.
				edr=Compare.sV(settings.BY("tablename"), "");
				if (!Compare.yO(value)) {
					if (StringUtil.Yq(name, "search")) {
						suffix = searchCommand.ToString();
						if (savedSearchFiltered) {
							if(staticFile) {
								string encodedSearch;
								encodedSearch=settings.BY("other:search");
								// For static-file saved searches the stored search text is
								// decoded. On a ConnectorException, the code logs a message when a
								// logger is set and falls back to referencing the saved search by
								// table name.
								try {
									value=Compare.QP(encodedSearch);
								} catch(ConnectorException) {
									if(logger!=null) {
										logger.Y(3, LogLevel.iK, "Failed to url decode search query. Falling back to saved search.");
									}
									value=" savedsearch \""+edr+"\" ";
								}
							} else {
								value = " savedsearch \""+edr+"\" ";
							}
							filters = filters + " " + savedSearchFilter.ToString();
						}
						if(filtersSupported) {
							// The search stage is skipped when the filter collapses to "()" once
							// spaces are removed.
							if(searchFilter.k() > 0 && !Compare.sm(searchFilter.ToString().Replace(" ", ""), "()")) {
								filters = filters + " | search " + searchFilter.ToString();
							}
							if(whereFilter.k()>0) {
								filters = filters + " | where " + whereFilter.ToString();
							}
						}
					}
					parameters.F(name, value + filters + suffix);
				}
			}
			ParameterMap result;
			result=parameters;
			return result;
		}

		/// <summary>
		/// Copies each argument into a new map, so BuildSearchParameters adds its values to the
		/// copy and leaves arguments as it was.
		/// </summary>
		public ParameterMap CopyArguments() {
			ParameterMap copy = new ParameterMap();
			DictionaryCursor names=arguments.n();
			while(names.KD()) {
				string name=(string)names.gZ();
				string value=(string)arguments.k(name);
				copy.F(name, value);
			}
			ParameterMap result;
			result=copy;
			return result;
		}
		
		/// <summary>
		/// Builds the pipeline in this order: fields, field exclusion, rename, dedup, fillnull,
		/// stats, eval, having search, sort, head and tail. The sort text is collected first but
		/// written near the end. In endpoint mode only the sort error, the tail check and the head
		/// and tail calls run.
		/// </summary>
		protected internal void BuildSearchCommand() {
			JobHandle select=(JobHandle)statement;
			ItemList<Expression> groupBy=select.fo();
			BuildSortClause(select.lh());
			this.SetTailAllowed(select.O());
			if(!usesEndpoint) {
				ItemList<ColumnReference2> columns=select.GetColumns();
				bool hasStar=false;
				bool havingBuilt=false;

				ItemEnumerator<ColumnReference2> columnItems;
				columnItems=columns.H();
				try {
					while(columnItems.MoveNext()) {
						ColumnReference2 column;
						column=columnItems.get_Current();
						string name;
						name=this.GetFieldName(column);
						// A "*" column sets hasStar, which later stops group columns and HAVING
						// from being added after the fields stage.
						if(column is AllColumnsRef) {
							selectedFields.Add("*");
							hasStar=true;
						} else if(column is ColumnReference) {
							if(!selectedFields.Contains(name)) {
								selectedFields.Add(name);
							} else {
								// A field selected more than once is noted so that a renamed copy
								// can be produced by eval instead of rename.
								repeatedFields.Add(name);
							}
							// When IsNullable() holds, the column's alias is registered as a
							// rename target flagged "true".
							if(column.IsNullable()) {
								this.AddRename(name, new string[] {
										column.GetAlias(), "true"
									});
							}
							
							// When select.s() holds, every selected field and aggregate is also
							// listed for the dedup stage.
							if(select.s()) {
								dedupFields.XX(name + " ");
							}
							
							bool grouped;
							grouped=IsGroupedBy(column, groupBy);
							// Field inclusion stays on only while every plain column so far is
							// grouped. One ungrouped column turns it off for the rest.
							SetIncludeFields(CanIncludeFields() && grouped);
						} else if(column is Call) {
							Call function;
							string aggregate;
							function=(Call)column;
							// BuildAggregate adds to the stats, eval and rename state as a side
							// effect. Its returned text is used here only for dedup.
							aggregate=BuildAggregate(function, false);
							bool groupedByFunction=IsGroupedByFunction(function, groupBy);
							if(groupedByFunction) {
								SetIncludeFields(false);
							}
	
							if(select.s()) {
								dedupFields.XX(aggregate + " ");
							}
							HasAggregates=true;
						}
					}
				} finally {
					if(columnItems!=null) {
						columnItems.Dispose();
					}
				}
				
				if(selectedFields.Yq()>0) {
					CheckGroupByFields(groupBy);
					searchCommand.XX(" | fields ");
					Cursor<string> fieldItems=selectedFields.H();
					try {
						while(fieldItems.MoveNext()) {
							string field = fieldItems.get_Current();
							if("*".Equals(field)) {
								searchCommand.XX(field + " ");
							} else {
								searchCommand.XX("\""+ field + "\" ");
							}
							// A field that is both renamed and selected twice is copied through an
							// eval "field=alias" assignment.
							if(renames.ContainsKey(field) && repeatedFields.Contains(field)) {
								if(this.evalExpressions.k()>0) {
									this.evalExpressions.XX(" , ");
								}
								this.evalExpressions.XX(field + "=" + renames.c(field)[0] + " ");
							}
						}
					} finally {
						if(fieldItems!=null) {
							fieldItems.Dispose();
						}
					}
					
					// Group columns and HAVING are added here only without "*". havingBuilt stops
					// the second block below from building the HAVING text again.
					if(filtersSupported && this.CanIncludeFields() && !hasStar) {
						Condition having;
						having=((Builder)select).H();
						this.BuildHavingClause(having, havingFilter);
						havingBuilt=true;

						ItemEnumerator<Expression> groupItems;
						groupItems=groupBy.H();
						try {
							while(groupItems.MoveNext()) {
								Expression item;
								item=groupItems.get_Current();
								string groupName;
								groupName=this.GetFieldName((ColumnReference2)item);
								// Group columns are appended only when their quoted name, as
								// written in the fields stage, is not already in the command text
								// (case ignored).
								if(!Compare.oC(searchCommand.ToString(), "\""+groupName+"\"", true)) {
									searchCommand.XX("\""+groupName+"\" ");
								}
							}
						} finally {
							if(groupItems!=null) {
								groupItems.Dispose();
							}
						}
					}
				}

				string excludedFields;
				// The exclusion stage drops a fixed list of internal fields. It is cleared when
				// the catalog resolves "_raw", and a lookup that throws leaves the list in place.
				excludedFields = " | fields - index, user, eventtype, _bkt, _cd, _indextime, _kv, _raw, _serial, _si, _sourcetype, _subsecond ";
				try {
					Column rawColumn;
					rawColumn=fieldCatalog.H("_raw");
					if(rawColumn!=null) {
						excludedFields="";
					}
				} catch(Exception) {
					
				}
				if(!KeepAllFields) {
					searchCommand.XX(excludedFields);
				}

				// Only renames flagged "true" are written.
				if(renames.s()>0) {
					searchCommand.XX(" | rename ");
					int renameStart=searchCommand.k();
					DictionaryCursor renameKeys;
					renameKeys=renames.x();
					while(renameKeys.KD()) {
						string source=(string)renameKeys.gZ();
						string[] target;
						target=renames.c(source);
						if(Compare.st(target[1], true)) {
							searchCommand.XX(source + " AS " + target[0] + " ");
						}
					}
					// renameStart - 10 points at the start of the ten-character " | rename " text
					// written just before, which is used when no rename followed it.
					if(searchCommand.k()==renameStart) {
						searchCommand.c(renameStart-10);
					}
				}
				
				// With an untranslatable filter, none of the later stages are added, apart from
				// head and tail.
				if(filtersSupported) {
					if(dedupFields.k()>0) {
						searchCommand.XX(" | dedup "+dedupFields.ToString());
					}
					if(this.CanIncludeFields()) {
						Condition having;
						having=((Builder)select).H();
						if(!havingBuilt) {
							this.BuildHavingClause(having, havingFilter);
						}

						ItemEnumerator<Expression> groupItems;
						groupItems=groupBy.H();
						try {
							while(groupItems.MoveNext()) {
								Expression item;
								item=groupItems.get_Current();
								ColumnReference2 groupColumn;
								groupColumn=(ColumnReference2)item;
								groupByFields.XX(QuoteName(this.GetFieldName(groupColumn))).XX(" ");
							}
						} finally {
							if(groupItems!=null) {
								groupItems.Dispose();
							}
						}
						
						// A stats stage is added only when some aggregate produced stats text,
						// followed by "by" and the quoted group fields when there are any.
						// fillnull precedes it when count(*) fell back to the first catalog
						// column.
						if(statsFunctions.k()>0 && filtersSupported) {
							string byClause;
							byClause=groupByFields.k()>0 ? "by "+groupByFields.ToString() : "";
							if(!Compare.yO(fillNullField)) {
								searchCommand.XX(" | fillnull "+fillNullField);
							}
							searchCommand.XX(" | stats "+statsFunctions.ToString()+byClause);
						}
					}
					if(this.evalExpressions.k()>0) {
						searchCommand.XX(" | eval "+this.evalExpressions.ToString());
					}
					if(havingFilter.k()>0) {
						searchCommand.XX(" | search "+havingFilter.ToString());
					}
					if(sortFields.k()>0) {
						searchCommand.XX(" | sort 0 "+sortFields.ToString());
					}
				}
			}
			// Head uses select.t() and tail uses select.c(). Head also depends on field inclusion
			// and supported filters.
			TryAddHead(select.t());
			this.TryAddTail(select.c());
		}
		
		/// <summary>
		/// A single selected field that is also a group column, with no aggregates, switches off
		/// field inclusion.
		/// </summary>
		private void CheckGroupByFields(ItemList<Expression> groupBy) {
			if(selectedFields.Yq()==1 && !HasAggregates) {
				ItemEnumerator<Expression> groupItems;
				groupItems=groupBy.H();
				try {
					while(groupItems.MoveNext()) {
						Expression item;
						item=groupItems.get_Current();
						if(item is ColumnReference) {
							if(Compare.sm(selectedFields.ai(0), ((ColumnReference)item).GetName())) {
								this.SetIncludeFields(false);
							}
						}
					}
				} finally {
					if(groupItems!=null) {
						groupItems.Dispose();
					}
				}
			}
		}
		
		/// <summary>
		/// True when a function in the group list has the same name as the selected function.
		/// Arguments are not compared.
		/// </summary>
		private bool IsGroupedByFunction(Call function, ItemList<Expression> groupBy) {
			ItemEnumerator<Expression> groupItems;
			groupItems=groupBy.H();
			try {
				while(groupItems.MoveNext()) {
					Expression item;
					item=groupItems.get_Current();
					if(item is Call) {
						if(Compare.sm(((ColumnReference2)(Call)item).GetName(), ((ColumnReference2)function).GetName())) {
							return true;
						}
					}
				}
			} finally {
				if(groupItems!=null) {
					groupItems.Dispose();
				}
			}
			return false;
		}
		
		/// <summary>
		/// The first registration of a source is kept. A later one for the same source becomes an
		/// eval copy. For example, count(x) selected as c1 and then c2 gives stats "count(x) AS c1"
		/// and eval "c2=c1".
		/// </summary>
		private void AddRename(string source, string[] target) {
			if(!renames.ContainsKey(source)) {
				renames.c(source, target);
			} else {
				if(this.evalExpressions.k()>0) {
					this.evalExpressions.XX(" , ");
				}
				this.evalExpressions.XX(target[0] + "=" + renames.c(source)[0] + " ");
			}
		}
		
		/// <summary>
		/// Turns a function column into stats text and returns either that text or its alias. When
		/// function.I().V() is not 1, only a function named "expr" is accepted, and it becomes an
		/// eval assignment alias=(...) that returns "".
		/// </summary>
		private string BuildAggregate(Call function, bool useAlias) {
			if (function.I().V() != 1) {
				if (!Compare.sm(((ColumnReference2)function).GetName(), "expr")) {
					throw ErrorFactory2.Create("500", "Function type is not supported.");
				}

				SqlBuilder expression = new SqlBuilder();
				AppendExpression(expression, function);
				if (this.evalExpressions.k() > 0) {
					this.evalExpressions.XX(" , ");
				}
				this.evalExpressions.XX(function.GetAlias() + "=" + expression.ToString() + " ");
				return "";
			}

			string aggregate = ((ColumnReference2)function).GetName() + "(";
			ColumnReference2 argument = (ColumnReference2)function.I().d(0);
			string argumentName = this.GetFieldName(argument);
			// A nested call is resolved to its first argument. When the outer argument's name is
			// DISTINCT, the inner field is also added to dedup, so count(DISTINCT x) becomes
			// count(x) plus "dedup x".
			if (argument is Call) {
				Call inner = (Call)argument;
				argument = (ColumnReference2)inner.I().d(0);
				if (Compare.sm(argumentName, "DISTINCT")) {
					argumentName = this.GetFieldName(argument);
					dedupFields.XX(QuoteName(argumentName) + " ");
				}
				aggregate = aggregate + QuoteName(argumentName) + ")";
			} else if (argument is AllColumnsRef) {
				if (Compare.sm(((ColumnReference2)function).GetName(), "count")) {
					if (fieldCatalog.L("_time")) {
						aggregate += "_time)";
					} else {
						aggregate = aggregate + fieldCatalog.b(0) + ")";
						fillNullField = fieldCatalog.b(0);
					}
				} else {
					return "";
				}
			} else {
				aggregate = aggregate + QuoteName(argumentName) + ")";
			}

			// The stats entry is written only the first time this aggregate text appears. Its
			// argument joins the selected fields so that the fields stage keeps it.
			if (!renames.ContainsKey(aggregate)) {
				statsFunctions.XX(aggregate + " AS " + function.GetAlias() + " ");
				if (!(argument is AllColumnsRef)) {
					if (!selectedFields.Contains(argumentName)) {
						selectedFields.Add(argumentName);
					} else {
						repeatedFields.Add(argumentName);
					}
				}
			}

			this.AddRename(aggregate, new string[] { function.GetAlias(), "false" });

			return useAlias ? function.GetAlias() : aggregate;
		}

		/// <summary>
		/// Writes "(" operand 1, then the text from operand 0's data type, then operand 2 ")".
		/// Nested calls recurse, so an operand that is itself such a call appears as an inner
		/// parenthesised group.
		/// </summary>
		private void AppendExpression(SqlBuilder builder, Call function) {
			builder.XX("(");
			builder.XX(FormatOperand(function.I().d(1)));
			builder.XX(function.I().d(0).GetDataType().c().ToString());
			builder.XX(FormatOperand(function.I().d(2)));
			builder.XX(")");
		}

		/// <summary>
		/// Column operands use their resolved field name and literals their A() text. Any other
		/// operand kind gives "".
		/// </summary>
		private string FormatOperand(Expression operand) {
			string text = "";
			if (operand is ColumnReference)
			{
				text = this.GetFieldName((ColumnReference2)((ColumnReference)operand));
			}
			else if(operand is Literal) {
				text = ((Literal)operand).A();
			} else if(operand is Call) {
				SqlBuilder expression = new SqlBuilder();
				AppendExpression(expression, (Call)operand);
				text = expression.ToString();
			}
			
			string result;
			result = text;
			return result;
		}

		/// <summary>
		/// In endpoint mode only "*" is accepted. In search mode, a function with a non-single
		/// argument list is accepted only as "expr", a single-argument function marks hasFunctions,
		/// and plain columns must be grouped for inclusion to stay on.
		/// </summary>
		public bool TryAddSelectField(ColumnReference2 column, JobHandle select) {
			bool grouped;
			if(usesEndpoint) {
				return column is AllColumnsRef;
			}
			
			if(column is Call) {
				Call function;
				function=(Call)column;
				if(function.I().V()!=1) {
					if(!Compare.sm(((ColumnReference2)function).GetName(), "expr")) {
						return false;
					}
				} else {
					hasFunctions=true;
				}
			} else {
				grouped=IsGroupedBy(column, select.fo());
				SetIncludeFields(CanIncludeFields() && grouped);
			}
			return this.CanIncludeFields();
		}
		
		/// <summary>
		/// A direction with Q() equal to 0 gives no prefix, and any other value gives "-". A
		/// function key uses its alias when IsNullable() holds, a column key uses its resolved
		/// name, and otherwise y() is used.
		/// </summary>
		public bool BuildSortClause(ItemList<AliasedExpression> orderBy) {
			if (usesEndpoint) {
				edv.Add(new ErrorMessage(orderBy, ErrorKind.UnsupportedOrderBy));
				return false;
			}
			
			ItemEnumerator<AliasedExpression> orderItems;
			orderItems=orderBy.H();
			try {
				while(orderItems.MoveNext()) {
					AliasedExpression item;
					item=orderItems.get_Current();
					string direction = (int)item.Q() == 0 ? "" : "-";
					string name=null;
					if(item.r() is Call) {
						if(((Call)item.r()).IsNullable()) {
							name=((Call)item.r()).GetAlias();
						} else {
							name=item.y();
						}
					} else if(item.r() is ColumnReference2) {
						name=this.GetFieldName((ColumnReference2)item.r());
					} else {
						name=item.y();
					}
					sortFields.XX(direction+QuoteName(name)+" ");
				}
			} finally {
				if(orderItems!=null) {
					orderItems.Dispose();
				}
			}
			return true;
		}

		/// <summary>
		/// A count of -1 or lower adds no head stage, and neither does endpoint mode.
		/// </summary>
		public bool TryAddHead(int count) {
			if(!(usesEndpoint || count <= -1)) {
				if(this.CanIncludeFields() && filtersSupported) {
					searchCommand.XX(" | head "+count);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Besides the tail stage, the count is passed as an "offset" path parameter.
		/// </summary>
		public bool TryAddTail(int count) {
			if(tailAllowed) {
				searchCommand.XX(" | tail "+count);
				pathParameters.Add(new QueryParameter("offset", Compare.yD(count)));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Tail is disallowed when the offset's data type gives -1 from V(-1) or reading it throws.
		/// The first case also adds an UnsupportedOffset error.
		/// </summary>
		public bool SetTailAllowed(Expression offset) {
			try {
				tailAllowed=tailSupported && !(offset.GetDataType().V(-1)==-1);
				if(!tailAllowed) { 
					edv.Add(new ErrorMessage(offset, ErrorKind.UnsupportedOffset));
				}
			} catch(Exception) {
				tailAllowed=false;
			}
			return tailAllowed;
		}

		/// <summary>
		/// A null condition is accepted as is, and endpoint mode rejects any HAVING. Each
		/// comparison must have an aggregate on the left and a literal on the right. For example,
		/// HAVING count(x) &gt; 5 with alias c writes "c &gt; 5 ".
		/// </summary>
		public bool BuildHavingClause(Expression condition, SqlBuilder builder) {
			bool supported = true;
			if (condition == null) {
				return true;
			}

			if(usesEndpoint) {
				edv.Add(new ErrorMessage(condition, ErrorKind.UnsupportedHaving));
				return false;
			}

			if(condition is Pair) {
				Pair pair;
				SqlBuilder left, right;
				bool leftResult, rightResult;
				string separator;
				pair=(Pair)condition;
				left=new SqlBuilder();
				right=new SqlBuilder();
				leftResult=this.BuildHavingClause(pair.I(), left);
				rightResult=this.BuildHavingClause(pair.n(), right);
				separator=" ";
				if(pair.k()==ConditionKind.And) {
					separator=" AND ";
				}
				if(pair.k()==ConditionKind.Or) {
					separator=" OR ";
				}
				separator=(left.k()==0 || right.k()==0) ? "" : " " + separator + " ";
				builder.XX("(");
				if(left.k()!=0) {
					builder.XX("("+left+")");
				}
				builder.XX(separator);
				if(right.k()!=0) {
					builder.XX("("+right+")");
				}
				builder.XX(")");
				supported=leftResult && rightResult;
				if(!supported) {
					edv.Add(new ErrorMessage(condition, ErrorKind.UnsupportedHaving));
				}
				return supported;
			} else if(condition is Binary) {
				Binary binary;
				Expression left;
				Literal literal;
				binary=(Binary)condition;
				left=binary.s();
				literal=(Literal)binary.O();
				if(left is Call) {
					Call function;
					string aggregateAlias, limit;
					function=(Call)left;
					aggregateAlias=BuildAggregate(function, true);
					limit=(string)literal.x();
					builder.XX(BuildComparison(aggregateAlias, limit, binary.V(), literal.c(), false));
				} else {
					// A non-aggregate left side throws instead of adding an error to the list.
					throw ErrorFactory2.Create("500", "HAVING is supported only for aggregate functions");
				}
				// The comparison is written even when field inclusion is off, but it is then
				// reported as unsupported.
				supported=CanIncludeFields();
				if(!supported) {
					edv.Add(new ErrorMessage(condition, ErrorKind.UnsupportedHaving));
				}
				return supported;
			}
			edv.Add(new ErrorMessage(condition, ErrorKind.UnsupportedHaving));
			return false;
		}
		
		/// <summary>
		/// Returns "" unless the left side is a column and the right side has a value, a value list
		/// or an explicit null. Search mode uses the column's internal name. Endpoint mode accepts
		/// only columns flagged "other:searchable" and returns the field's Rg() text.
		/// </summary>
		private string GetFilterName(IFieldSpec field, IFieldSpec value) {
			bool hasValue = false;
			if(Compare.yO(value.Rg())) {
				CacheList<string> values;
				values=value.Rw();
				if(values!=null) {
					hasValue=true;
				} else if(value.RK().Equals(OperationHelper.FieldKind.Null)) {
					hasValue=true;
				}
			} else {
				hasValue=true;
			}
			if(field.RK().Equals(OperationHelper.FieldKind.Column) && hasValue) {
				if(!usesEndpoint) {
					string internalName;
					internalName=this.GetInternalName(field.Rj());
					return internalName;
				} else if(Compare.st(field.Rj().BY("other:searchable"), false)) {
					string searchName;
					searchName=field.Rg();
					return searchName;
				}
			}
			return "";
		}

		/// <summary>
		/// Plain columns are resolved through the catalog to their internal name. A
		/// ConnectorException during lookup falls back to the SQL name.
		/// </summary>
		private string GetFieldName(ColumnReference2 column) {
			string name;
			if((column is ColumnReference) && !(column is AllColumnsRef)) {
				try {
					name=this.GetInternalName(fieldCatalog.H(column.GetName()));
				} catch(ConnectorException) {
					name=column.GetName();
				}
			} else {
				name=column.GetName();
			}
			return name;
		}
		
		private string GetInternalName(Column column) {
			// "other:internalname" overrides the catalog name when present.
			string name = Compare.sV(column.BY("other:internalname"), column.c());
			return name;
		}
		
		private string QuoteName(string name) {
			// For example, "last name" becomes "\"last name\"", while "host" stays unquoted.
			string quoted = name.Contains(" ") ? "\"" + name + "\"" : name;
			return quoted;
		}
		
		/// <summary>
		/// An empty group list counts every column as grouped. A function column is compared
		/// through its first argument, and function entries in the group list are skipped.
		/// </summary>
		private bool IsGroupedBy(ColumnReference2 column, ItemList<Expression> groupBy) {
			if(groupBy.V()==0) {
				return true;
			}
			if(column is Call) {
				column=(ColumnReference2)((Call)column).I().d(0);
			}
			for (int index = 0; index < groupBy.V(); index++) {
				ColumnReference2 groupColumn;
				groupColumn=(ColumnReference2)groupBy.d(index);
				if(groupColumn is Call) {
					continue;
				}
				string selectedName, groupName;
				selectedName=Compare.sV(column.GetAlias(), column.GetName());
				groupName=Compare.sV(groupColumn.GetAlias(), groupColumn.GetAlias());
				return Compare.sm(selectedName, groupName);
			}
			return false;
		}

		public static bool IsSupportedRequest(TableStatement tableStatement) {
			// True when the lower-cased table name has a route entry. SetSettings uses this to
			// choose endpoint mode.
			bool supported = EndpointRoutes.Endpoints.c(tableStatement.GetTableName().ToLower()) != null;
			return supported;
		}

		public CacheList<ErrorMessage> GetErrors() {
			CacheList<ErrorMessage> errors;
			errors=edv;
			return errors;
		}
		
		public KeyedMap<string, string> GetMirrorMap() {
			KeyedMap<string, string> map;
			map=mirrorMap;
			return map;
		}

		public CacheList<FieldMapping> GetFieldMappings() {
			CacheList<FieldMapping> mappings;
			mappings=fieldMappings;
			return mappings;
		}
		
		public void SetFieldCatalog(FieldSource catalog) {
			fieldCatalog=catalog;
		}

		public bool IsRawMode() {
			bool raw;
			raw=rawMode;
			return raw;
		}
		
		public void SetRawMode(bool raw) {
			rawMode=raw;
		}
		
		public void SetSettings(SearchResult searchSettings) {
			// Setting new settings also recomputes usesEndpoint from the statement.
			settings=searchSettings;
			usesEndpoint=IsSupportedRequest(statement);
		}

		public bool IsDataModelSearch() {
			bool endpoint;
			endpoint=usesEndpoint;
			return endpoint;
		}

		public string GetLastFieldPath() {
			string path;
			path=lastFieldPath;
			return path;
		}
		
		/// <summary>
		/// When a single-argument function was seen and no stats text exists, inclusion is switched
		/// off for good. Later calls keep returning false even if stats text appears.
		/// </summary>
		public bool CanIncludeFields() {
			bool include;
			if(hasFunctions && (statsFunctions==null || statsFunctions.k()==0)) {
				includeFields=false;
			}
			include=includeFields;
			return include;
		}

		public void SetKeepAllFields(bool keep) {
			KeepAllFields=keep;
		}
		
		private void SetIncludeFields(bool include) {
			includeFields=include;
		}

		public KeyedMap<string, string[]> GetRenames() {
			KeyedMap<string, string[]> map;
			map=renames;
			return map;
		}

		public void SetLogger(ColumnBuilder columnLogger) {
			this.logger=columnLogger;
		}

		/// <summary>
		/// Pairs a lower-cased parameter or argument name with the field binding that supplied its
		/// value.
		/// </summary>
		public sealed class FieldMapping {
			public string Key;
			public FieldBinding Binding;
			
			public FieldMapping(string key, FieldBinding binding) {
				Key=key;
				Binding=binding;
			}
		}
	}
}
