/*
 * Turns a parsed SQL query into the text of OData query options ($select, $filter, $orderby,
 * $expand, a joined-table list and a count mode), answering GetQueryOption one option name at a
 * time. The first BuildQueryOption call that sees a C() query node fills shared instance state:
 * the OData version, the table name, aliases, navigation properties and a WHERE tree with
 * pseudo-column and join conditions taken out. Later calls reuse that state. The select branch
 * also records per-target column lists in expandSelections, and the expand branch embeds those
 * lists, so a joined query needs select built before expand. BuildFilter walks the filter tree
 * recursively, resolving aliases and column metadata, and FormatValue writes literals in the
 * syntax of the detected version.
 */
using System;
namespace ODataConnector
{
	/// <summary>
	/// Translates SQL query elements into OData query options.
	/// </summary>
	internal class ODataQueryTranslator : BaseOptionBuilder
	{

		/// <summary>
		/// Option names compared against the name passed to GetQueryOption. GetSupportedOptions
		/// lists four of them, but BuildQueryOption also answers ODataExpand and ODataJoinedTables
		/// when asked by name.
		/// </summary>
		private static string ODataCount = "ODataCount" ;
		private static string ODataOrderBy = "ODataOrderBy" ;
		protected internal static string ODataSelect = "ODataSelect" ;
		private static string ODataExpand = "ODataExpand" ;
		private static string ODataFilter = "ODataFilter" ;
		private static string ODataJoinedTables = "ODataJoinedTables" ;
		/// <summary>
		/// Used only by FormatValue to rewrite date, date-time and time literals into the formats
		/// ODataQueryBuilder defines.
		/// </summary>
		private DateFormatter dateFormatter = new DateFormatter();

		

		/// <summary>
		/// Table and column halves of a qualified column name, as built by ParseQualifiedName with
		/// the table part already passed through ResolveAlias.
		/// </summary>
		protected internal sealed class ColumnReference {
			public string Table ;
			public string Column ;
		}

		/// <summary>
		/// One navigation property of a table, built in LoadNavigationProperties. IsCollection
		/// stays true when the naviscollection list has no entry at that position.
		/// </summary>
		internal sealed class NavigationInfo {
			public string NavigationName ;
			public string TargetTable ;
			public bool IsCollection = true ;
		}


		/// <summary>
		/// ODAta Version
		/// </summary>
		private double odataVersion = 3 ;
		/// <summary>
		/// When true, the select branch leaves out any column named id (any case). Connection
		/// setting useidurl can change it during setup.
		/// </summary>
		private bool useEtags = true ;
		/// <summary>
		/// When true, the select branch leaves out any column named etag (any case). It is set from
		/// the useetags setting.
		/// </summary>
		private bool useIdUrl = true ;
		/// <summary>
		/// Set during setup when the query node has join targets. It makes column names be read as
		/// table-qualified and looked up in per-table lists from context.N instead of context.m.
		/// </summary>
		private bool isJoinQuery = false ;
		/// <summary>
		/// Guards the one-time setup in BuildQueryOption. Once set, later calls on this instance
		/// keep the whereClause, aliases and navigation data from the first query.
		/// </summary>
		private bool initialized = false ;
		/// <summary>
		/// Main table of the query. The expand branch sets it again from the query node before
		/// using it.
		/// </summary>
		private string tableName = "" ;
		/// <summary>
		/// When non-empty, its text replaces the any/all lambda name that BuildFilter picks for
		/// collection comparisons.
		/// </summary>
		private string collectionFilterMode = "" ;

		/// <summary>
		/// Filter tree left after setup removes pseudo-column comparisons and join conditions. The
		/// ODataFilter branch renders it.
		/// </summary>
		private FilterExpression whereClause = null ;
		/// <summary>
		/// Alias entries read by ResolveAlias and ResolveColumnAlias. A name that matches a stored
		/// value is replaced by that entry's key.
		/// </summary>
		private EntityMap<string,string> tableAliases = new EntityMap<string,string>() ;
		/// <summary>
		/// Filled by LoadNavigationProperties: for each table key, a StringMap of NavigationInfo
		/// keyed by navigation name.
		/// </summary>
		private EntityMap<string,StringMap> navigationMap = new EntityMap<string,StringMap>() ;
		/// <summary>
		/// Right-hand text of each pseudo-column comparison, stored under the column name as
		/// written in the query.
		/// </summary>
		private EntityMap<string,string> pseudoColumnValues = new EntityMap<string,string>() ;
		/// <summary>
		/// Per expand target, the comma list of columns to select inside $expand (version 4 and
		/// later). Before version 4 it holds an empty entry that only registers the target.
		/// </summary>
		private EntityMap<string,string> expandSelections = new EntityMap<string,string>() ;

		/// <summary>
		/// A top-level AND comparison whose left column matches one of these names through
		/// StringHelper.F is dropped from the filter, and its value goes into pseudoColumnValues.
		/// </summary>
		private static string[] pseudoColumns = new string[]{"Filter","QueryOptions","InlineColumns","InlineData","DirectUrl"};
		/// <summary>
		/// When true, each LIKE rewritten as contains, substringof, startswith or endswith gets "
		/// eq true" appended inside its parentheses.
		/// </summary>
		protected internal bool emitBooleanEquality = true ;

		public ODataQueryTranslator() : base() {}


		/// <summary>
		/// Connector specific Auto Queries
		/// </summary>
		public override ItemList2<string> GetSupportedOptions() {
			// Starts from the base list and adds the four connector options.
			ItemList2<string> options = base.GetSupportedOptions();
			options.Add(ODataCount);
			options.Add(ODataOrderBy);
			options.Add(ODataSelect);
			options.Add(ODataFilter);
			return options;
		}


		/// <summary>
		/// Gets the Base Connector Specific Auto Queries
		/// </summary>
		public override string GetQueryOption(string name,QueryContext context) {
			// An empty string is treated the same as null, so any option this class does not
			// build, or builds as empty, falls through to the base class.
			string value = BuildQueryOption(name,context);
			if (value == null || (value.Length == 0)) {
				value = base.GetQueryOption(name,context);
			}
			return value;
		}

		private string BuildQueryOption(string name,QueryContext context) {
			// Column metadata of the main table. Non-join lookups use it, and its first entry
			// supplies the detected OData version.
			ItemList2<ConnectionProperties> columns = context.m;
			if (context.y != null && context.y.C() != null) {
				// One-time setup. It runs only when a C() query node exists.
				if (initialized == false) {
					if (columns.d() > 0) {
						// The second argument, 3, matches the field's starting version.
						odataVersion = ValueConverter.t(columns.H(0).WZ("other:detected_odata_version"),3);
					}
					// Pseudo columns are taken out first, and their values are recorded as a side
					// effect.
					whereClause = ExtractPseudoColumns(context.y.C().bit);
					tableName = context.y.C().bis;
					tableAliases = ((QueryOptionsNode)context.y.C()).w;
					if (((QueryOptionsNode)context.y.C()).a.d() > 0) {
						isJoinQuery = true;
						FilterExpression whereTree = context.y.C().bit;
						whereClause = ExtractJoinConditions(whereTree, context.N, ((QueryOptionsNode)context.y.C()).a);
						// Builds navigationMap from the column metadata of every table in
						// context.N. The select, expand and filter branches all read it.
						if (context.N != null) {
							LoadNavigationProperties(context, context.N);
						}
						if (context.N != null) {
							LoadNavigationProperties(context, context.N);
						}
					}
					// Each of the three connection settings overrides its field only when
					// ValueConverter.IB returns false for the setting's value.
					if (! ValueConverter.IB(context.G.t("useidurl"))) {
						useIdUrl = ValueConverter.G(context.G.t("useidurl"), true);
					}
					if (! ValueConverter.IB(context.G.t("useetags"))) {
						useEtags = ValueConverter.G(context.G.t("useetags"), true);
					}
					if (!ValueConverter.IB(context.G.t("collectionFilterMode"))) {
						collectionFilterMode = context.G.t("collectionFilterMode");
					}
					initialized = true;
				}
			} else {
				// Without a C() node, the table and WHERE tree come from UK() with no
				// pseudo-column or join processing, and initialized is not set, so this runs again
				// on every call.
				if (context.y != null && context.y.UK() != null) {
					tableName = context.y.UK().bis;
					whereClause = context.y.UK().bit;
				}
			}

			// Builds $select: each referenced column appears once, by internal name. Before
			// version 4, a column of a joined table appears as target/column.
			if (StringHelper.F(name,ODataSelect)) {
				string result = "";
				if (context.y != null && context.y.C() != null && context.y.C().x != null) {
					StringSet added = new StringSet();
					foreach (QueryNode item in context.y.C().x) {
						// Literal select items add nothing. A function item contributes every
						// column it references, found through CollectLeafNodes.
						if (NodeKind.Literal == item.K) {
							continue;
						}
						ObjectList nodes = new ObjectList();
						if (NodeKind.Function == item.K) {
							CollectLeafNodes(nodes,item);
						} else {
							nodes.Add(item);
						}
						for (int i = 0; i < nodes.m(); i++) {
							QueryNode node = (QueryNode)nodes.o(i);
							StringMap navigations = new StringMap();
							if (navigationMap.ContainsKey(tableName.ToLower())) {
								navigations = navigationMap.N(tableName.ToLower()) ;
							}
							string columnName = node.I;
							ItemList2<ConnectionProperties> tableColumns = columns;
							// In a join query every column reference must be table-qualified. The
							// table part chooses which column list in context.N holds the
							// metadata.
							if (isJoinQuery) {
								ColumnReference reference = SplitQualifiedName(columnName);
								columnName = reference.Column;
								tableColumns = context.N.N(reference.Table.ToLower());
							}
							if (added.Contains(node.M + "." + columnName)) {
								continue;
							}
							if (useIdUrl && columnName.ToLower() == "id") {
								continue;
							}
							if (useEtags && columnName.ToLower() == "etag") {
								continue;
							}
							string dataType = "";
							string internalName = "";
							// Metadata match: the type comes from other:DataSourceDataType, or
							// else from systemdatatype (then datatype) through ToEdmTypeName. The
							// name comes from other:int_ColumnName, or else columnname.
							foreach (ConnectionProperties column in tableColumns) {
								if (column.WZ("ColumnName") != null && StringEncoder.aS(column.WZ("ColumnName"),columnName)) {
									string sourceType = column.WZ("other:DataSourceDataType");
									if (ValueConverter.IB(sourceType)) {
										string systemType = column.WZ("systemdatatype");
										if (ValueConverter.IB(systemType)) {
											systemType = column.WZ("datatype");
										}
										sourceType = ODataQueryBuilder.ToEdmTypeName(systemType);
									}
									if (! (ValueConverter.IB(sourceType))) {
										dataType = sourceType.ToLower();
										internalName = column.WZ("other:int_ColumnName");
										if (ValueConverter.IB(internalName)) {
											internalName = column.WZ("columnname");
										}
									}
									break;
								}
							}
							// Columns without metadata or with type aggregate are left out of
							// $select entirely.
							if (!dataType.Equals("") && !dataType.ToLower().Equals("aggregate")) {
								columnName = internalName;
								// For a dotted internal name, only the part before the first dot
								// goes into $select.
								if (internalName.Contains(".")) {
									columnName = StringHelper.H(internalName,0,internalName.IndexOf("."));
								}
								if (!(added.Contains(node.M + "." + columnName))) {
									added.Add(node.M + "." + columnName);
									// Columns of the main table, or any column when there are no
									// joins, go straight into $select. Other columns belong to an
									// expanded navigation.
									if (tableName.Equals(node.M) || ((QueryOptionsNode)context.y.C()).a.d() == 0) {
										if (result != "") {
											result += ",";
										}
										result += columnName;
									} else {
										string targetTable = node.M;
										// node.M is matched against the main table's navigation
										// names so that the expand target gets the navigation's
										// target name.
										if (navigations.ContainsKey(node.M)) {
											NavigationInfo navigation = (NavigationInfo)navigations.r(node.M);
											targetTable = navigation.TargetTable;
										}
										// From version 4, a joined column is collected for a
										// nested $select inside $expand. Before version 4 it is
										// written here as a path, for example Customer/Name, and
										// the target is registered with an empty selection so the
										// expand branch still lists it.
										if (odataVersion >=4) {
											string selections = "";
											if (this.expandSelections.ContainsKey(targetTable)) {
												selections = this.expandSelections.N(targetTable);
												selections += ",";
											}
											selections += columnName;
											this.expandSelections.w(targetTable,selections);
										} else {
											if (result != "") {
												result += ",";
											}
											result +=  targetTable + "/" + columnName;
											if (! (this.expandSelections.ContainsKey(targetTable))) {
												this.expandSelections.w(targetTable,"");
											}
										}
									}
								}
							}
						}
					}
				}
				return result;
			}

			// Comma list of every join target's r value, in join order. It is empty when the query
			// node has no join list.
			if (StringHelper.F(name,ODataJoinedTables)) {

				string result = "";
				if (context.y.C() != null && ((QueryOptionsNode)context.y.C()).a != null) {
					for (int i = 0; i < ((QueryOptionsNode)context.y.C()).a.d(); i++) {
						if (result.Length > 0) {
							result += ",";
						}
						result += ((QueryOptionsNode)context.y.C()).a.H(i).r;
					}
				}
				return result;
			}

			// Builds $expand from the join targets. Each target must be a navigation property of
			// the main table, and at most one may be collection-valued.
			if (StringHelper.F(name,ODataExpand)) {
				string result = "";
				if (context.y.C() != null && ((QueryOptionsNode)context.y.C()).a != null) {
					tableName = context.y.C().bis;
					StringMap navigations = navigationMap.N(tableName.ToLower());
					StringMap singleFilters = new StringMap();
					StringMap collectionFilters = new StringMap();
					foreach (JoinTarget join in ((QueryOptionsNode)context.y.C()).a) {
						// A join target with no matching navigation property of the main table
						// cannot be expressed in OData and raises an exception.
						if (! navigations.ContainsKey(join.r)) {
							throw LocalizedMessages.CreateException("SQLException","{0} cannot be joined to {1}. There is no navigation property in the OData structure that navigates from {0} to {1}.",new object[]{tableName, join.r});
						}
						string filter = "";
						// K holds the join condition that TryAttachJoinCondition attached during
						// setup. It is rendered against the joined table's own navigation map.
						if (join.K != null) {
							TextBuffer buffer = new TextBuffer();
							BuildFilter(join.K,buffer,context.k,context,context.y.C().x,navigationMap.N(join.r.ToLower()),join.r);
							filter = buffer.ToString();
						}
						NavigationInfo navigation = (NavigationInfo)navigations.r(join.r);
						// Filters are grouped by navigation target name. Single-valued and
						// collection-valued targets are kept apart so the one-to-many limit can be
						// checked.
						if (navigation.IsCollection) {
							collectionFilters.Y(navigation.TargetTable,filter);
						} else {
							singleFilters.Y(navigation.TargetTable,filter);
						}
					}
					// For example, Orders joined to both Lines and Notes as collections raises
					// this exception.
					if (collectionFilters.P() > 1) {
						throw LocalizedMessages.CreateException("SQLException","Unable to perform the requested join. There are too many child tables of {0} with a one-to-many relationship.",new object[]{tableName});
					}
					// Each target recorded by the select branch is written first, together with
					// its nested options. Its pending filter is removed here so the loops below do
					// not write the target again.
					KeyEnumerator keys = this.expandSelections.N();
					while (keys.WJ()) {
						string target = (string)keys.Wy();
						string filter = "";
						string select = "";
						if (singleFilters.ContainsKey(target)) {
							filter = (string)singleFilters.r(target);
							singleFilters.u(target);
						} else {
							if (collectionFilters.ContainsKey(target)) {
								filter = (string)collectionFilters.r(target);
								collectionFilters.u(target);
							}
						}
						if (this.expandSelections.ContainsKey(target)) {
							select = this.expandSelections.N(target);
						}
						if (result.Length > 0) {
							result += ",";
						}
						result += target;
						// Version 4 and later nest options on the target, as in
						// Orders($select=Id,Total;$filter=...). Before version 4 only the target
						// name is written, because its columns are already in $select and its join
						// filter goes into $filter.
						if (odataVersion >=4) {
							if (! (ValueConverter.IB(select)) && !(ValueConverter.IB(filter))) {
								result = "" + result + "($select=" + select + ";$filter=" + filter + ")";
							} else {
								if (! (ValueConverter.IB(select))) {
									result = "" + result + "($select=" + select + ")";
								} else {
									if (! (ValueConverter.IB(filter))) {
										result = "" + result + "($filter=" + filter + ")";
									}
								}
							}
						}
					}
					if (collectionFilters.P() > 0) {
						if (result.Length > 0) {
							result += ",";
						}
						KeyEnumerator collectionKeys = collectionFilters.i();
						result += (string)collectionKeys.Wy();
					}
					// Remaining single-valued targets are listed by name only, with their join
					// filters left out of $expand.
					keys = singleFilters.i();
					while (keys.WJ()) {
						if (result.Length > 0) {
							result += ",";
						}
						result += (string)keys.Wy();
					}
				}
				return result;
			}

			// Builds $orderby, as in Name desc,Total. Terms whose column has no metadata or is an
			// aggregate, and terms on id or etag, are skipped.
			if (StringHelper.F(name,ODataOrderBy)) {
				TextBuffer orderBy = new TextBuffer();
				if (context.y.k != null && context.y.k.biv != null) {
					ItemList2<OrderTerm> terms = context.y.k.biv;
					foreach (OrderTerm term in terms) {
						string dataType = "";
						string internalName = "";
						foreach (ConnectionProperties column in columns) {
							if (column.WZ("ColumnName") != null && StringEncoder.aS(column.WZ("ColumnName"),term.Y)) {
								dataType = column.WZ("other:DataSourceDataType");
								if (ValueConverter.IB(dataType)) {
									string systemType = column.WZ("systemdatatype");
									if (ValueConverter.IB(systemType)) {
										systemType = column.WZ("datatype");
									}
									dataType = ODataQueryBuilder.ToEdmTypeName(systemType);
								}
								dataType = dataType.ToLower();
								internalName = column.WZ("other:int_ColumnName");
								if (ValueConverter.IB(internalName)) {
									internalName = column.WZ("columnname");
								}
								break;
							}
						}
						if (dataType.Equals("") || dataType.Equals("aggregate") || term.Y.ToLower().Equals("id") || term.Y.ToLower().Equals("etag")) {
							continue;
						}
						string path = term.Y;
						// A dotted internal name becomes a path joined by '/' around its first
						// dot.
						if (internalName.Contains(".")) {
							path = StringHelper.H(internalName,0,internalName.IndexOf(".")) + "/" + StringHelper.H(internalName,internalName.IndexOf(".") + 1,internalName.Length);
						} else {
							path = internalName;
						}
						orderBy.gL(path);
						if (SortDirection.Descending == term.bjh) {
							orderBy.gL(" desc");
						}
						orderBy.gL(",");
					}
					// Every term adds a trailing comma, so the last one is trimmed here. When no
					// term survives, the result is empty.
					if (orderBy.ToString().EndsWith(",")) {
						orderBy.N(orderBy.ToString().Length - 1,orderBy.ToString().Length);
					}
				}
				return orderBy.ToString();
			}

			// Builds $filter from whereClause, using the main table's navigation map.
			if (StringHelper.F(name,ODataFilter)) {
				TextBuffer filter = new TextBuffer();
				if (context.y != null && context.y.C() != null && whereClause != null) {
					BuildFilter(whereClause,filter,context.k,context,context.y.C().x,navigationMap.N(tableName.ToLower()),context.y.C().bis);
				}
				// Before version 4, every non-NATURAL join condition is joined onto the main
				// filter with " and ". From version 4 these conditions go inside $expand instead.
				if (odataVersion < 4 && context.y != null && context.y.C() != null && ((QueryOptionsNode)context.y.C()).a.d() > 0) {
					for (int i = 0; i < ((QueryOptionsNode)context.y.C()).a.d(); i++) {
						if (!((QueryOptionsNode)context.y.C()).a.H(i).V.Equals("NATURAL")) {
							TextBuffer joinFilter = new TextBuffer();
							BuildFilter(((QueryOptionsNode)context.y.C()).a.H(i).K,joinFilter,context.k,context,context.y.C().x,navigationMap.N(tableName.ToLower()),context.y.C().bis);
							if (joinFilter.u() > 0) {
								if (filter.u() > 0) {
									filter.gL(" and ");
								}
								filter.gL(joinFilter.ToString());
							}
						}
					}
				}
				return filter.ToString();
			}

			// A COUNT function in the select list gives InlineCount when other select items sit
			// beside it, and CountOnly when it is the only item. Otherwise the result is None, or
			// "" when there is no query node.
			if (StringHelper.F(name,ODataCount)) {
				if (context.y != null && context.y.C() != null) {
					foreach (QueryNode item in context.y.C().x) {
						if (NodeKind.Function == item.K) {
							if ("COUNT".Equals(item.I.ToUpper())) {
								return context.y.C().x.d() > 1 ? "InlineCount" : "CountOnly" ;
							}
						}
					}
					return "None";
				}
			}

			return "";
		}

		/// <summary>
		/// Walks function arguments depth first and appends column nodes in argument order. Nested
		/// functions are entered, and all other node kinds are skipped.
		/// </summary>
		protected internal void CollectLeafNodes(ObjectList nodes,QueryNode node) {

			if (NodeKind.Function == node.K) {
				FunctionNode function = (FunctionNode)node;
				for (int i = 0; i < function.C.m(); i++) {
					if (function.C.o(i) is QueryNode) {
						CollectLeafNodes(nodes,(QueryNode)function.C.o(i));
					}
				}
			} else if (NodeKind.Column == node.K) {
				nodes.Add(node);
			}
		}


		/// <summary>
		/// Rewrites a possibly qualified SQL column name so that its table part goes through
		/// tableAliases and its column part goes through the select list's aliases.
		/// </summary>
		private string ResolveColumnAlias(string name,ItemList2<QueryNode> selectNodes) {
			string result = "";
			string column = name;
			string table = "";
			if (name.IndexOf('.') > 0) {
				table = StringHelper.H(name,0,name.IndexOf('.'));
				column = StringHelper.o(name,name.IndexOf('.') + 1);
				// The scan stops at the first entry whose value equals the table part, which is
				// then replaced by the key, or at the first entry whose key already equals it.
				KeyEnumerator keys = tableAliases.N();
				while (keys.WJ()) {
					string key = (string)keys.Wy();
					string mapped = tableAliases.N(key);
					if (table.Equals(mapped)) {
						table = key;
						break;
					}
					if (table.Equals(key)) {
						break;
					}
				}
				result = table + ".";
			}
			// Each select item whose V equals the column substitutes its I, shortened at its last
			// dot when it is qualified. A later match overrides an earlier one.
			foreach (QueryNode item in selectNodes) {
				if (item.V.Equals(column)) {
					column = item.I;
					if (column.IndexOf('.') > 0) {
						column = StringHelper.o(column,column.LastIndexOf('.') + 1);
					}
				}
			}
			result += column;
			return result;
		}



		/// <summary>
		/// Constructs an OData Filter Line
		/// </summary>
		private bool BuildFilter(FilterExpression expression,TextBuffer output,ItemList2<ColumnInfo> parameters,QueryContext context,ItemList2<QueryNode> selectNodes,StringMap navigations,string currentTable) {
			bool written = false;
			// Logical nodes render both children into separate buffers first, so the combining
			// rules below can see which sides produced text.
			if (expression is LogicalFilter) {
				LogicalFilter logical = (LogicalFilter)expression;
				TextBuffer left = new TextBuffer();
				bool hasLeft = BuildFilter(logical.q,left,parameters,context,selectNodes,navigations,currentTable);
				TextBuffer right = new TextBuffer();
				bool hasRight = BuildFilter(logical.c,right,parameters,context,selectNodes,navigations,currentTable);
				// Parentheses are added only when both sides produced text. If only one side of an
				// AND did, it is passed through unwrapped; under OR, or if neither did, nothing is
				// written, so no matching rows are lost.
				if (hasLeft && hasRight) {
					output.gL("(");
					output.gL(left.ToString());
					output.gL(" ");
					switch(logical.m )
					{
						case LogicalOperator.And:
							output.gL("and ");
							break;
						case LogicalOperator.Or:
							output.gL("or ");
							break;
					}
					output.gL(right.ToString());
					output.gL(")");
					written = true;
				} else {
					TextBuffer single = null;
					if (hasLeft) {
						single = left;
					}
					if (hasRight) {
						single = right;
					}
					if (single != null && logical.m == LogicalOperator.And) {
						output.gL(single.ToString());
						written = true;
					}
				}
			} else {
				// Single comparison: map the operator, put the column on the left, find its
				// metadata, then write one of five shapes. These are a collection lambda, a
				// navigation lambda, a LIKE function, a plain comparison, or a comparison on a
				// function call.
				bool isNullCheck = false;
				bool isLike = false;
				ComparisonFilter comparison = (ComparisonFilter)expression;
				string op = comparison.I.ToUpper();
				string odataOp = "";
				bool isStandardOp = true;
				// SQL operators become OData ones. IS and IS NOT become eq and ne against null.
				// LIKE keeps its text for later rewriting. Any other operator is passed through
				// verbatim and marked non-standard.
				if (op.Equals("=") || op.Equals("==")) {
					odataOp = "eq";
				} else if (op.Equals(">=")) {
					odataOp = "ge";
				} else if (op.Equals("<>") || op.Equals("!=")) {
					odataOp = "ne";
				} else if (op.Equals("<=")) {
					odataOp = "le";
				} else if (op.Equals("<")) {
					odataOp = "lt";
				} else if (op.Equals(">")) {
					odataOp = "gt";
				} else if (op.Equals("IS")) {
					odataOp = "eq";
					isNullCheck = true;
				} else if (op.Equals("IS NOT")) {
					odataOp = "ne";
					isNullCheck = true;
				} else if (op.Equals("LIKE")) {
					isLike = true;
					odataOp = comparison.I;
				} else {
					odataOp = comparison.I;
					isStandardOp = false;
				}
				string leftName = comparison.t.L;
				leftName = ResolveColumnAlias(leftName,selectNodes);
				string rightText = comparison.bjf.L;
				string rightName = rightText;
				string navigationTarget = "";
				OperandKind valueKind = comparison.bjf.p;
				Operand valueOperand = comparison.bjf;
				// A literal on the left with a column on the right is swapped and the operator
				// mirrored. For example, 5 < Price becomes Price gt 5.
				if (comparison.t.p == OperandKind.Date || comparison.t.p == OperandKind.Null || comparison.t.p == OperandKind.Boolean || comparison.t.p == OperandKind.String || comparison.t.p == OperandKind.Number) {
					if (comparison.bjf.p == OperandKind.Column) {
						rightText = comparison.t.L;
						rightName = rightText;
						valueKind = comparison.t.p;
						valueOperand = comparison.t;
						leftName = ResolveColumnAlias(comparison.bjf.L,selectNodes);
						if (!(odataOp.Equals("eq")) && !(odataOp.Equals("ne")) && !op.Equals("LIKE")) {
							if (odataOp.Equals("ge")) {
								odataOp = "le";
							} else if (odataOp.Equals("le")) {
								odataOp = "ge";
							} else if (odataOp.Equals("gt")) {
								odataOp = "lt";
							} else if (odataOp.Equals("lt")) {
								odataOp = "gt";
							}
						}
					}
				} else {
					// A column-to-column comparison whose right side belongs to currentTable while
					// the left belongs to another table is swapped so the current table's column
					// leads. This happens only for standard operators with no function wrappers.
					if (comparison.bjf.p == OperandKind.Column && comparison.t.p == OperandKind.Column && rightText.IndexOf('.') > 0) {
						rightName = ResolveColumnAlias(rightName,selectNodes);
						if (isStandardOp && comparison.bje == null && comparison.y == null && rightName.StartsWith(currentTable + ".") && leftName.IndexOf('.') > 0 && ! (leftName.StartsWith(currentTable + "."))) {
							string swap = leftName;
							leftName = rightName;
							rightName = swap;
							valueKind = comparison.t.p;
							valueOperand = comparison.t;
							if (!(odataOp.Equals("eq")) && !(odataOp.Equals("ne")) && !op.Equals("LIKE")) {
								if (odataOp.Equals("ge")) {
									odataOp = "le";
								} else if (odataOp.Equals("le")) {
									odataOp = "ge";
								} else if (odataOp.Equals("gt")) {
									odataOp = "lt";
								} else if (odataOp.Equals("lt")) {
									odataOp = "gt";
								}
							}
						}
						// A qualified right-hand column from another table names that table as the
						// navigation target.
						if (comparison.bje == null && rightName.IndexOf('.') > 0 && ! rightName.StartsWith(currentTable + ".")) {
							navigationTarget = StringHelper.H(rightName,0,rightName.LastIndexOf('.'));
						}
					}
				}
				bool isNavigationCollection = false;
				ItemList2<ConnectionProperties> tableColumns = context.m;
				string navigationPrefix = "";
				// In a join query the left column is split. When its table is a navigation of the
				// current table, the path gets that navigation's target as prefix, and the
				// comparison inherits its collection flag.
				if (isJoinQuery && leftName.IndexOf(".") > 0) {
					ColumnReference reference = SplitQualifiedName(leftName);
					leftName = reference.Column;
					if (isJoinQuery && navigations.ContainsKey(reference.Table)) {
						NavigationInfo navigation = (NavigationInfo)navigations.r(reference.Table);
						navigationPrefix = navigation.TargetTable;
						isNavigationCollection = navigation.IsCollection;
						navigationTarget = navigation.TargetTable;
					}
					tableColumns = context.N.N(reference.Table.ToLower());
				}
				string leftFunction = "";
				// Function wrappers are rendered separately. The comparison is written through
				// them only when the left column has no usable metadata.
				if (comparison.bje != null) {
					leftFunction = BuildFunctionCall(new TextBuffer(),comparison.bje,context,parameters,navigations);
				}
				string rightFunction = "";
				if (comparison.y != null) {
					rightFunction = BuildFunctionCall(new TextBuffer(),comparison.y,context,parameters,navigations);
				}
				string[] navTables = new string[]{""};
				string[] navIsCollection = new string[]{""};
				string[] navTargets = new string[]{""};
				string dataType = "";
				string internalName = "";
				string enumPrefix = "";
				bool isCollection = false;
				bool firstColumn = true;
				// Finds the left column's metadata. A column with a values property is an enum,
				// and the type text before .Edm. becomes the literal prefix. Navigation lists are
				// read only from the first column, and only when that column is not the match.
				foreach (ConnectionProperties column in tableColumns) {
					if (column.WZ("ColumnName") != null && StringEncoder.aS(column.WZ("ColumnName"),leftName)) {
						dataType = column.WZ("other:DataSourceDataType");
						if (! ValueConverter.IB(column.WZ("other:iscollection"))) {
							isCollection = ValueConverter.G(column.WZ("other:iscollection"),false);
						}
						if (! ValueConverter.IB(column.WZ("values"))) {
							enumPrefix = StringHelper.H(dataType,0,dataType.IndexOf(".Edm."));
						}
						if (ValueConverter.IB(dataType)) {
							string systemType = column.WZ("systemdatatype");
							if (ValueConverter.IB(systemType)) {
								systemType = column.WZ("datatype");
							}
							dataType = ODataQueryBuilder.ToEdmTypeName(systemType);
						}
						dataType = dataType.ToLower();
						internalName = column.WZ("other:int_ColumnName");
						if (ValueConverter.IB(internalName)) {
							internalName = column.WZ("columnname");
						}
						break;
					} else {
						if (firstColumn) {
							navTables = ValueConverter.Xo(column.WZ("navtables"),",");
							navTargets = ValueConverter.Xo(column.WZ("navtargets"),",");
							navIsCollection = ValueConverter.Xo(column.WZ("naviscollection"),",");
						}
						firstColumn = false;
					}
				}
				// For a single-valued column, the navigation target is mapped through the
				// navtables list to its target name and collection flag.
				if (!isCollection && !isNavigationCollection && !ValueConverter.IB(navigationTarget)) {
					for (int i = 0; i < navTables.Length; i++) {
						if (navTables[i].Equals(navigationTarget)) {
							navigationTarget = navTargets[i];
							isNavigationCollection = ValueConverter.G(navIsCollection[i],false);
							break;
						}
					}
				}

				// An internal name starting with this literal prefix produces no output, so
				// written stays false and an enclosing AND keeps only its other side.
				if(internalName.StartsWith("MelmeTro")) {
					return written;
				}

				// Parameters are substituted and single quotes doubled before any type-specific
				// formatting.
				string value = FormatOperand(valueOperand,parameters,context,navigations);
				if (!dataType.Equals("") && !(dataType.Equals("aggregate"))) {
					string path = internalName;
					if (internalName.Contains(".")) {
						path = StringHelper.H(internalName,0,internalName.IndexOf(".")) + "/" + StringHelper.H(internalName,internalName.IndexOf(".") + 1,internalName.Length);
						dataType = StringHelper.H(dataType,dataType.IndexOf("edm."),dataType.Length);
					}
					if (! (ValueConverter.IB(navigationPrefix))) {
						path = navigationPrefix + "/" + path;
					}
					// A collection-valued column is tested through a lambda over its elements, as
					// in Tags/all(x: x eq 'red'). LIKE turns into eq inside any, with a leading or
					// trailing % removed.
					if (isCollection) {
						string lambda = "all";
						if (odataOp.ToUpper().Equals("LIKE")) {
							odataOp = "eq";
							if (value.StartsWith("%")) {
								value = StringHelper.o(value,1);
							} else if (value.EndsWith("%")) {
								value = StringHelper.H(value,0,value.Length - 1);
							}
							lambda = "any";
						}
						if (! (ValueConverter.IB(collectionFilterMode))) {
							lambda = collectionFilterMode;
						}
						value = this.FormatValue(value,dataType,enumPrefix);
						output.gL("(");
						output.gL(path + "/" + lambda + "(x: x");
						output.gL(" " + odataOp + " ");
						if (isNullCheck) {
							output.gL("null");
						} else {
							output.gL(value);
						}
						output.gL("))");
					} else {
						// A comparison that passes through a collection navigation is wrapped in a
						// lambda whose variable is the navigation target name, as in
						// Lines/any(Lines: ...).
						if (isNavigationCollection) {
							string lambda = "all";
							if (odataOp.ToUpper().Equals("LIKE")) {
								odataOp = "eq";
								lambda = "any";
							}
							if (! (ValueConverter.IB(collectionFilterMode))) {
								lambda = collectionFilterMode;
							}
							value = this.FormatValue(value,dataType,enumPrefix);
							output.gL(navigationTarget + "/" + lambda + "(" + navigationTarget + ": ");
							output.gL(path);
							output.gL(" " + odataOp + " ");
							if (isNullCheck) {
								output.gL("null");
							} else {
								output.gL(value);
							}
							output.gL(")");
						} else {
							// LIKE patterns are chosen by their % ends: both ends give contains
							// (version 4 and later) or substringof (earlier), a trailing % gives
							// startswith, and a leading % gives endswith. A pattern without %
							// becomes a quoted eq comparison.
							if (isLike) {
								if (odataOp.ToUpper().Equals("LIKE")) {
									string booleanSuffix = emitBooleanEquality ? " eq true" : "";
									if (value.StartsWith("%") && StringHelper.o(value,1).EndsWith("%")) {
										value = StringHelper.H(value,1,value.Length - 1);
										if (odataVersion > 3) {
											output.gL("(contains(" + path + ",'" + value + "')" + booleanSuffix + ")");
										} else {
											output.gL("(substringof('" + value + "', " + path + ")" + booleanSuffix + ")");
										}
									} else if (value.EndsWith("%")) {
										value = StringHelper.H(value,0,value.Length - 1);
										output.gL("(startswith(" + path + ", '" + value + "')" + booleanSuffix + ")");
									} else if (value.StartsWith("%")) {
										value = StringHelper.o(value,1);
										output.gL("(endswith(" + path + ", '" + value + "')" + booleanSuffix + ")");
									} else {
										output.gL("(" + path + " eq '" + value + "')");
									}
								}
							} else {
								// A right side that is a column reference and not a parameter is
								// already a path, so it is not run through FormatValue.
								if (!(valueKind == OperandKind.Column && ! valueOperand.G())) {
									value = this.FormatValue(value,dataType,enumPrefix);
								}
								if (ShouldWrapValue(dataType)) {
									output.gL("(");
								}
								output.gL(path);
								output.gL(" " + odataOp + " ");
								if (isNullCheck) {
									output.gL("null");
								} else {
									output.gL(value);
								}
								if (ShouldWrapValue(dataType)) {
									output.gL(")");
								}
							}
						}
					}
					written = true;
				} else {
					// Without column metadata, a function wrapper is still written. For example,
					// LENGTH(Name) = 5 gives (length(Name) eq 5), because edm.int adds no suffix.
					if (! leftFunction.Equals("") || ! rightFunction.Equals("")) {
						if (odataOp.ToUpper().Equals("LIKE")) {
							odataOp = "eq";
						}
						if (! ValueConverter.IB(odataOp)) {
							output.gL("(");
						}
						if (! (leftFunction.Equals("")) && ! (rightFunction.Equals(""))) {
							output.gL(leftFunction + " " + odataOp + " " + rightFunction);
						} else {
							if (! (leftFunction.Equals(""))) {
								dataType = this.GetFunctionReturnType(comparison.bje,context,navigations);
								if (!(valueKind == OperandKind.Column && ! valueOperand.G())) {
									value = this.FormatValue(value,dataType,"");
								}
								output.gL(leftFunction);
								if (! (ValueConverter.IB(odataOp))) {
									output.gL(" " + odataOp + " " + value);
								}
							} else {
								dataType = this.GetFunctionReturnType(comparison.y,context,navigations);
								if (!(valueKind == OperandKind.Column && ! valueOperand.G())) {
									value = this.FormatValue(value,dataType,"");
								}
								output.gL(rightFunction);
								if (! (ValueConverter.IB(odataOp))) {
									output.gL(" " + odataOp + " " + value);
								}
							}
						}
						if (! (ValueConverter.IB(odataOp))) {
							output.gL(")");
						}
						written = true;
					} else {
						written = false;
					}
				}
			}
			return written;
		}

		/// <summary>
		/// Returns True if the comparison for the type should be wrapped in parentheses
		/// </summary>
		protected internal virtual bool ShouldWrapValue(string dataType) {
			// The base always wraps comparisons in parentheses. Subclasses can return false for
			// chosen types.
			bool wrap = true;
			return wrap;
		}


		/// <summary>
		/// Picks the metadata list for a name: the qualified table's list in a join query,
		/// otherwise context.m.
		/// </summary>
		private ItemList2<ConnectionProperties> GetColumnsForName(QueryContext context,string name) {
			ItemList2<ConnectionProperties> columns = context.m;
			if (isJoinQuery && name.IndexOf(".") > 0) {
				ColumnReference reference = SplitQualifiedName(name);
				columns = context.N.N(reference.Table.ToLower());
			}
			return columns;
		}

		/// <summary>
		/// Renders an operand as filter text. A parameter becomes its value, a column becomes its
		/// OData path, a literal becomes its escaped text, and null becomes the word null. Other
		/// kinds give an empty string.
		/// </summary>
		private string FormatOperand(Operand operand,ItemList2<ColumnInfo> parameters,QueryContext context,StringMap navigations) {
			string result = "";
			if (operand.G()) {
				result = EscapeLiteral(GetParameterValue(operand,parameters));
			} else {
				if (operand.p == OperandKind.Column) {
					result = ResolveColumnPath(operand.L,GetColumnsForName(context,operand.L),navigations);
				} else {
					if (operand.p == OperandKind.String || operand.p == OperandKind.Date || operand.p == OperandKind.Boolean || operand.p == OperandKind.Number) {
						result = EscapeLiteral(operand.L);
					} else {
						if (operand.p == OperandKind.Null) {
							result = "null";
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Doubles single quotes for OData string literals, so O'Brien becomes O''Brien. Null stays
		/// null.
		/// </summary>
		private static string EscapeLiteral(string value) {
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Renders a whitelisted function call recursively. Nested calls are inlined, columns
		/// become paths, and literal arguments are formatted by the type expected at their
		/// position. For example, SUBSTRING(Name,1,2) becomes substring(Name, 1, 2).
		/// </summary>
		private string BuildFunctionCall(TextBuffer output,FunctionNode function,QueryContext context,ItemList2<ColumnInfo> parameters,StringMap navigations) {
			ValidateFunctionName(function.I);
			string functionName = function.I;
			string[] argumentTypes = GetFunctionParameterTypes(function);
			// The expected-type table gives the maximum argument count. now, mindatetime and
			// maxdatetime have none, so any argument to them raises this exception.
			if (function.C.m() > argumentTypes.Length) {
				throw LocalizedMessages.CreateException("SQL Exception","The function {0} has too many inputs. Input a maximum of {1} inputs.",new object[]{function.I, argumentTypes.Length});
			}
			output.gL(functionName.ToLower() + "(");
			for (int i = 0; i < function.C.m(); i++) {
				if (i > 0) {
					output.gL(", ");
				}
				if (function.C.o(i) is FunctionNode) {
					output.gL(BuildFunctionCall(new TextBuffer(),(FunctionNode)function.C.o(i),context,parameters,navigations));
				} else {
					if (function.C.o(i) is QueryNode) {
						output.gL(ResolveColumnPath(((QueryNode)function.C.o(i)).I,GetColumnsForName(context,((QueryNode)function.C.o(i)).I),navigations));
					} else {
						if (function.C.o(i) is Operand) {
							Operand operand = (Operand)function.C.o(i);
							string value = "";
							if (operand.G()) {
								value = GetParameterValue(operand,parameters);
							} else {
								value = operand.L;
							}
							output.gL(this.FormatValue(EscapeLiteral(value),argumentTypes[i],""));
						}
					}
				}
			}
			output.gL(")");
			string result = output.ToString();
			return result;
		}

		/// <summary>
		/// Case-insensitive whitelist of OData function names. Any other name raises an exception
		/// that quotes the lower-cased name.
		/// </summary>
		private static void ValidateFunctionName(string name) {
			name = name.ToLower();
			if (!(name.Equals("substring")||name.Equals("endswith")||name.Equals("startswith")||name.Equals("isof")||name.Equals("length")||name.Equals("indexof")||name.Equals("day")||name.Equals("hour")||name.Equals("minute")||name.Equals("month")||name.Equals("second")||name.Equals("year")||name.Equals("replace")||name.Equals("substringof")||name.Equals("tolower")||name.Equals("toupper")||name.Equals("trim")||name.Equals("concat")||name.Equals("round")||name.Equals("floor")||name.Equals("ceiling")||name.Equals("fractionalseconds")||name.Equals("totaloffsetminutes")||name.Equals("date")||name.Equals("now")||name.Equals("mindatetime")||name.Equals("maxdatetime")||name.Equals("cast")||name.Equals("geo.distance")||name.Equals("geo.length")||name.Equals("geo.intersects")||name.Equals("totalseconds")||name.Equals("time")||name.Equals("contains"))) {
				throw LocalizedMessages.CreateException("SQL Exception","The function {0} is not a recognized OData function.",new object[]{name});
			}
		}

		/// <summary>
		/// Maps a SQL column name to its OData path. A dotted internal name has its first dot
		/// turned into '/', and a joined table's navigation target is prepended. A name with no
		/// metadata match is returned as it is, minus any table part in a join query.
		/// </summary>
		private string ResolveColumnPath(string name,ItemList2<ConnectionProperties> columns,StringMap navigations) {
			string navigationPrefix = "";
			if (isJoinQuery && name.IndexOf(".") > 0) {
				ColumnReference reference = SplitQualifiedName(name);
				name = reference.Column;
				if (isJoinQuery && navigations.ContainsKey(reference.Table)) {
					NavigationInfo navigation = (NavigationInfo)navigations.r(reference.Table);
					navigationPrefix = navigation.TargetTable;
				}
			}
			foreach (ConnectionProperties column in columns) {
				if (column.WZ("ColumnName") != null && StringEncoder.aS(column.WZ("ColumnName"),name)) {
					name = column.WZ("other:int_ColumnName");
					if (ValueConverter.IB(name)) {
						name = column.WZ("columnname");
					}
					if (name.Contains(".")) {
						name = StringHelper.H(name,0,name.IndexOf(".")) + "/" + StringHelper.H(name,name.IndexOf(".") + 1,name.Length);
					}
					break;
				}
			}
			if (! ValueConverter.IB(navigationPrefix)) {
				name = navigationPrefix + "/" + name;
			}
			string result = name;
			return result;
		}

		/// <summary>
		/// Gives the parameter's value as text. It gives "" when there is no parameter list, when
		/// the lookup finds nothing, or when the value is null.
		/// </summary>
		private static string GetParameterValue(Operand operand,ItemList2<ColumnInfo> parameters) {
			string value = "";
			if (operand.G() && parameters != null) {
				ColumnInfo parameter = ColumnLookup.r(parameters,operand.L);
				if (parameter != null && parameter.q != null) {
					value = "" + parameter.q;
				}
			}
			string result = value;
			return result;
		}

		/// <summary>
		/// The lookup compares the path produced by ResolveColumnPath, not the original name, with
		/// ColumnName. It gives "" when nothing matches.
		/// </summary>
		private string GetColumnDataType(string name,ItemList2<ConnectionProperties> columns,StringMap navigations) {
			name = ResolveColumnPath(name,columns,navigations);
			string dataType = "";
			foreach (ConnectionProperties column in columns) {
				if (column.WZ("ColumnName") != null && StringEncoder.aS(column.WZ("ColumnName"),name)) {
					dataType = column.WZ("other:DataSourceDataType");
					if (ValueConverter.IB(dataType)) {
						string systemType = column.WZ("systemdatatype");
						if (ValueConverter.IB(systemType)) {
							systemType = column.WZ("datatype");
						}
						dataType = ODataQueryBuilder.ToEdmTypeName(systemType);
					}
					dataType = dataType.ToLower();
					break;
				}
			}
			string result = dataType;
			return result;
		}
		
		/// <summary>
		/// Expected argument types per function. Every name accepted by ValidateFunctionName has an
		/// entry here. Date-part functions expect edm.datetimeoffset from version 4 and
		/// edm.datetime before it.
		/// </summary>
		private string[] GetFunctionParameterTypes(FunctionNode function) {
			string[] types = new string[0];
			string name = function.I;
			name = name.ToLower();
			if (name.Equals("now")||name.Equals("maxdatetime")||name.Equals("mindatetime")) {
			} else {
				if (name.Equals("length")||name.Equals("tolower")||name.Equals("toupper")||name.Equals("trim")) {
					types = new string[]{"edm.string"};
				} else {
					if (name.Equals("substringof")||name.Equals("startswith")||name.Equals("indexof")||name.Equals("endswith")||name.Equals("contains")||name.Equals("concat")) {
						types = new string[]{"edm.string","edm.string"};
					} else {
						if (name.Equals("replace")) {
							types = new string[]{"edm.string","edm.string","edm.string"};
						} else {
							if (name.Equals("substring")) {
								types = new string[]{"edm.string","edm.int","edm.int"};
							} else {
								if (name.Equals("day")||name.Equals("hour")||name.Equals("minute")||name.Equals("month")||name.Equals("second")||name.Equals("year")||name.Equals("fractionalseconds")||name.Equals("totaloffsetminutes")||name.Equals("date")||name.Equals("time")) {
									if (odataVersion >= 4) {
										types = new string[]{"edm.datetimeoffset"};
									} else {
										types = new string[]{"edm.datetime"};
									}
								} else {
									if (name.Equals("round")||name.Equals("floor")||name.Equals("ceiling")) {
										types = new string[]{"edm.double"};
									} else {
										if (name.Equals("isof")||name.Equals("cast")) {
											// These two placeholder types match no FormatValue
											// branch, so such arguments are written unformatted.
											types = new string[]{"expression","type"};
										} else {
											if (name.Equals("totalseconds")) {
												types = new string[]{"edm.duration"};
											} else {
												if (name.Equals("geo.distance")||name.Equals("geo.intersects")) {
													types = new string[]{"edm.geometrypoint","edm.geometrypoint"};
												} else {
													if (name.Equals("geo.length")) {
														types = new string[]{"edm.geometrylinestring"};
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
			string[] result = types;
			return result;
		}

		/// <summary>
		/// Return type of a function, used to format the literal it is compared with. Unlisted
		/// names such as cast default to edm.string, which quotes the value.
		/// </summary>
		private string GetFunctionReturnType(FunctionNode function,QueryContext context,StringMap navigations) {
			string name = function.I;
			name = name.ToLower();
			string type = "edm.string";
			if (name.Equals("substringof")||name.Equals("endswith")||name.Equals("startswith")||name.Equals("isof")||name.Equals("contains")||name.Equals("geo.intersects")) {
				type = "edm.boolean";
			} else {
				if (name.Equals("length")||name.Equals("indexof")||name.Equals("day")||name.Equals("hour")||name.Equals("minute")||name.Equals("month")||name.Equals("second")||name.Equals("year")||name.Equals("totaloffsetminutes")) {
					type = "edm.int";
				} else {
					if (name.Equals("replace")||name.Equals("substring")||name.Equals("tolower")||name.Equals("toupper")||name.Equals("trim")||name.Equals("concat")) {
						type = "edm.string";
					} else {
						if (name.Equals("totalseconds")||name.Equals("fractionalseconds")) {
							type = "edm.decimal";
						} else {
							if (name.Equals("geo.distance")||name.Equals("geo.length")) {
								type = "edm.double";
							} else {
								if (name.Equals("date")) {
									type = "edm.date";
								} else {
									if (name.Equals("now")||name.Equals("maxdatetime")||name.Equals("mindatetime")) {
										type = "edm.datetimeoffset";
									} else {
										if (name.Equals("time")) {
											type = "edm.timeofday";
										} else {
											// round, floor and ceiling keep the type of their
											// first column argument only when it is edm.double or
											// edm.decimal. Otherwise they fall back to edm.double.
											if (name.Equals("round")||name.Equals("floor")||name.Equals("ceiling")) {
												if (function.C.m() > 0 && function.C.o(0) is QueryNode) {
													type = GetColumnDataType(((QueryNode)function.C.o(0)).I,GetColumnsForName(context,((QueryNode)function.C.o(0)).I),navigations);
												}
												if (! (type.Equals("edm.double")) && ! (type.Equals("edm.decimal"))) {
													type = "edm.double";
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
			return type;
		}

		/// <summary>
		/// Virtual so subclasses can change how version-3 datetime literals are written. Other date
		/// types use fixed ODataQueryBuilder formats.
		/// </summary>
		protected internal virtual string GetDateTimeFormat() {
			string format = ODataQueryBuilder.DateTimeFormat;
			return format;
		}

		/// <summary>
		/// Writes a literal in typed OData syntax. An enum prefix wins over everything, giving for
		/// example NS.Color'Red'. From version 4, numbers stay bare. Before version 4, numbers get
		/// suffixes, for example 42 as edm.int64 becomes 42l and 1.5 as edm.decimal becomes 1.5m.
		/// </summary>
		private string FormatValue(string value,string dataType,string enumPrefix) {

			if (!(ValueConverter.IB(enumPrefix))) {
				value = enumPrefix + "'" + value + "'";
			} else {
				// From version 4, dates and times are rewritten with dateFormatter and written
				// without a type prefix. Only binary, duration and string values get quotes.
				if (odataVersion >= 4) {
					if (dataType.Equals("edm.date")) {
						if (! ValueConverter.IB(value)) {
							value = dateFormatter.l(value).Iw(ODataQueryBuilder.DateFormat);
						}
					} else {
						if (dataType.Equals("edm.datetimeoffset")) {
							if (!ValueConverter.IB(value)) {
								value = dateFormatter.l(value).Iw(ODataQueryBuilder.DateTimeFormat);
							}
						} else {
							if (dataType.Equals("edm.timeofday")) {
								if (!ValueConverter.IB(value)) {
									value = dateFormatter.l(value).Iw(ODataQueryBuilder.TimeFormat);
								}
							} else {
								if (dataType.Equals("edm.binary")) {
									value = "binary'" + value + "'";
								} else {
									if (dataType.Equals("edm.duration")) {
										value = "duration'" + value + "'";
									} else {
										if (dataType.Equals("edm.string")) {
											value = "'" + value + "'";
										}
									}
								}
							}
						}
					}
				} else {
					// Before version 4, date and time values are wrapped in their type keyword, as
					// in datetime'...', and guid values get guid'...'.
					if (dataType.Equals("edm.datetime")) {
						if (!ValueConverter.IB(value)) {
							value = "datetime'" + dateFormatter.l(value).Iw(GetDateTimeFormat()) + "'";
						}
					} else {
						if (dataType.Equals("edm.datetimeoffset")) {
							if (!ValueConverter.IB(value)) {
								value = "datetimeoffset'" + dateFormatter.l(value).Iw(ODataQueryBuilder.DateTimeFormat) + "'";
							}
						} else {
							if (dataType.Equals("edm.time")) {
								if (!ValueConverter.IB(value)) {
									value = "time'" + dateFormatter.l(value).Iw(ODataQueryBuilder.TimeFormat) + "'";
								}
							} else {
								if (dataType.Equals("edm.guid")) {
									value = "guid'" + value + "'";
								} else {
									if (dataType.Equals("edm.int64")) {
										value = value + "l";
									} else {
										if (dataType.Equals("edm.decimal")) {
											value = value + "m";
										} else {
											if (dataType.Equals("edm.double")) {
												value = value + "d";
											} else {
												if (dataType.Equals("edm.single") || dataType.Equals("edm.float")) {
													value = value + "f";
												} else {
													if (dataType.Equals("edm.binary")) {
														value = "binary'" + value + "'";
													} else {
														if (dataType.Equals("edm.string")) {
															value = "'" + value + "'";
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

			string result = value;
			return result;
		}



		/// <summary>
		/// Attaches an equality between two table-qualified columns to every join whose r names
		/// either table, and reports whether any join was attached. Comparisons against parameters,
		/// other operators, and comparisons on tables without metadata are left in the WHERE tree.
		/// </summary>
		private static bool TryAttachJoinCondition(ComparisonFilter comparison,EntityMap<string,ItemList2<ConnectionProperties>> joinColumns,EntityMap<string,string> aliases,ItemList2<JoinTarget> joins) {
			bool attached = false;
			string op = comparison.I.ToUpper();
			if (op.Equals("=")) {
				if (! comparison.bjf.G()) {
					string right = comparison.bjf.L;
					int first = right.IndexOf(".");
					int last = right.LastIndexOf(".");
					if (first != -1 && last != -1) {
						// Leading dot-separated parts of the right operand are dropped until only
						// one dot remains, so a schema-qualified name reduces to table.column.
						while (first != last) {
							right = StringHelper.o(right,first + 1);
							first = right.IndexOf(".");
							last = right.LastIndexOf(".");
						}
					}
					string left = comparison.t.L;
					int leftDot = left.IndexOf(".");
					int rightDot = right.IndexOf(".");
					if (leftDot > 0 && rightDot > 0) {
						string leftPrefix = StringHelper.H(left,0,leftDot);
						string rightPrefix = StringHelper.H(right,0,rightDot);
						string leftTable = ResolveAlias(leftPrefix,aliases);
						string rightTable = ResolveAlias(rightPrefix,aliases);
						ItemList2<ConnectionProperties> leftColumns = joinColumns.N(leftTable.ToLower());
						ItemList2<ConnectionProperties> rightColumns = joinColumns.N(rightTable.ToLower());
						if (leftColumns != null && rightColumns != null) {
							foreach (JoinTarget join in joins) {
								// Every join naming either table gets this comparison. A later
								// matching comparison replaces an earlier one on the same join.
								if (leftTable.Equals(join.r)||rightTable.Equals(join.r)) {
									join.K = comparison;
									attached = true;
								}
							}
						}

					}
				}
			}
			bool result = attached;
			return result;
		}

		/// <summary>
		/// Removes join conditions from the top-level AND chain. A removed branch returns null, and
		/// a parent AND keeps only its surviving side. An OR branch is returned whole through kR,
		/// so conditions inside it stay in the filter.
		/// </summary>
		private FilterExpression ExtractJoinConditions(FilterExpression expression,EntityMap<string,ItemList2<ConnectionProperties>> joinColumns,ItemList2<JoinTarget> joins) {
			FilterExpression result = null;
			if (expression == null) {
				result = null;
			} else {
				if (expression is LogicalFilter) {
					LogicalFilter logical = (LogicalFilter)expression;
					if (logical.m == LogicalOperator.And) {
						FilterExpression left = ExtractJoinConditions(logical.q,joinColumns,joins);
						FilterExpression right = ExtractJoinConditions(logical.c,joinColumns,joins);
						if (left == null) {
							result = right;
						} else {
							if (right == null) {
								result = left;
							} else {
								result = new LogicalFilter(LogicalOperator.And,left,right);
							}
						}

					} else {
						result = expression.kR();
					}
				} else {
					ComparisonFilter comparison = (ComparisonFilter)expression;
					if (TryAttachJoinCondition(comparison,joinColumns,tableAliases,joins)) {
						result = null;
					} else {
						result = comparison.kR();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same AND-chain walk as ExtractJoinConditions. For example, WHERE Filter = 'x' AND Name =
		/// 'y' leaves only the Name comparison and records the Filter value. Pseudo columns under
		/// an OR are not taken out.
		/// </summary>
		private FilterExpression ExtractPseudoColumns(FilterExpression expression) {
			FilterExpression result = null;
			if (expression == null) {
				result = null;
			} else {
				if (expression is LogicalFilter) {
					LogicalFilter logical = (LogicalFilter)expression;
					if (logical.m == LogicalOperator.And) {
						FilterExpression left = this.ExtractPseudoColumns(logical.q);
						FilterExpression right = this.ExtractPseudoColumns(logical.c);
						if (left == null) {
							result = right;
						} else {
							if (right == null) {
								result = left;
							} else {
								result = new LogicalFilter(LogicalOperator.And,left,right);
							}
						}

					} else {
						result = expression.kR();
					}
				} else {
					ComparisonFilter comparison = (ComparisonFilter)expression;
					string column = comparison.t.L;
					for (int i = 0; i < pseudoColumns.Length; i++) {
						if (StringHelper.F(column,pseudoColumns[i])) {
							this.pseudoColumnValues.w(column,comparison.bjf.L);
							return null;
						}
					}
					result = comparison.kR();
				}
			}
			return result;
		}

		/// <summary>
		/// Splits a column reference into table and column, with the table part passed through
		/// ResolveAlias.
		/// </summary>
		protected internal ColumnReference SplitQualifiedName(string name) {
			ColumnReference reference = ParseQualifiedName(name,false);
			return reference;
		}

		private ColumnReference ParseQualifiedName(string name,bool strict) {
			string[] parts = SplitName(name);
			string table = ResolveAlias(parts[0],tableAliases);
			ColumnReference reference = new ColumnReference();
			reference.Table = table;
			reference.Column = parts[1];
			ColumnReference result = reference;
			return result;
		}

		/// <summary>
		/// Returns the key of the first alias entry whose value matches name through
		/// StringHelper.F. When nothing matches, name comes back unchanged.
		/// </summary>
		private static string ResolveAlias(string name,EntityMap<string,string> aliases) {
			string result = name;
			KeyEnumerator keys = aliases.N();
			while(keys.WJ()) {
				string key = (string)keys.Wy();
				string mapped = aliases.N(key);
				if (StringHelper.F(mapped,name)) {
					string alias = key;
					return alias;
				}
			}
			return result;
		}
		

		/// <summary>
		/// For each table key in joinColumns, reads the comma lists navtables, navtargets and
		/// naviscollection from that table's first column only. The break after one pass means
		/// later columns are never read.
		/// </summary>
		private void LoadNavigationProperties(QueryContext context,EntityMap<string,ItemList2<ConnectionProperties>> joinColumns) {
			
			KeyEnumerator tables = joinColumns.N();
			while (tables.WJ()) {
				string table = (string)tables.Wy();
				ItemList2<ConnectionProperties> tableColumns = context.N.N(table);
				string[] navTables = new string[0];
				string[] navTargets = new string[0];
				string[] navIsCollection = new string[0];
				foreach (ConnectionProperties column in tableColumns) {
					if (! ValueConverter.IB(column.WZ("navtables"))) {
						navTables = ValueConverter.Xo(column.WZ("navtables"),",");
					}
					if (! ValueConverter.IB(column.WZ("navtargets"))) {
						navTargets = ValueConverter.Xo(column.WZ("navtargets"),",");
					}
					if (! ValueConverter.IB(column.WZ("naviscollection"))) {
						navIsCollection = ValueConverter.Xo(column.WZ("naviscollection"),",");
					}
					break;
				}

				StringMap navigations = new StringMap();
				// When the name and target lists differ in length, the table gets an empty
				// navigation map, so joins from it fail the check in the expand branch.
				if (navTables.Length == navTargets.Length) {
					for (int i = 0; i < navTables.Length; i++) {
						NavigationInfo navigation = new NavigationInfo();
						navigation.NavigationName = navTables[i];
						navigation.TargetTable = navTargets[i];
						if (navIsCollection.Length > i) {
							navigation.IsCollection = ValueConverter.G(navIsCollection[i],true);
						}
						navigations.Y(navigation.NavigationName,navigation);
					}
				}
				navigationMap.w(table,navigations);
			}
		}
		

		/// <summary>
		/// Returns the last two parts of a dotted name, so a schema prefix is ignored. In a join
		/// query, a name with fewer than two parts raises an exception. A null name gives an empty
		/// array.
		/// </summary>
		private string[] SplitName(string name) {
			string[] result = new string[0];
			if (name != null) {
				string[] parts = ValueConverter.B(name,true,".");
				if (parts.Length < 2 && isJoinQuery) {
					throw LocalizedMessages.CreateException("SQL Exception","The format of the name '{0}' is incorrect. Column references in join queries should be of the form [Schema].(Table|Alias).ColumnName.",new object[]{name});
				}
				int count = parts.Length;
				string[] pair = new string[]{parts[count - 2],parts[count - 1]};
				result = pair;
			}
			string[] split = result;
			return split;
		}
	}
}
