/*
 * Fills query-template markers with request text built from a parsed SQL-like query and column
 * metadata. The output can be fetch-style XML attribute, filter and order elements for the main
 * and joined tables, criteria XML in the quer or the b namespace format, or plain attribute lists.
 * ConvertQuery passes the marker to ConvertMarker, which picks a branch by marker name and calls
 * recursive writers for select items and where trees. Any failure is rethrown as
 * QueryConversionException. Several branches set tableAliases for the name helpers, and
 * ExtractJoinConditions moves join equalities off the where tree onto join entries.
 */
using System;

namespace CrmConnector {
	class FetchXmlQueryConverter : QueryConverterBase {
		/// <summary>
		/// Assigned from options.B.D().J by the FetchXML, JOIN_QUERY and join-criteria branches,
		/// then read by ResolveAliasedName and ExtractJoinConditions. ResolveAliasedName leaves
		/// names unchanged while this is null. The value persists from one ConvertMarker call to
		/// the next. The select and order-by branches never assign it, so they see whatever an
		/// earlier call on this instance left behind.
		/// </summary>
		private KeyedMap<string, string> tableAliases;
		public FetchXmlQueryConverter() : base() {
		}
		/// <summary>
		/// Adds the select, order-by and query markers to the base list. FetchXML, JOIN_QUERY,
		/// JoinType, the two join-criteria markers and AGGREGATE are still handled by ConvertMarker
		/// but are not added here.
		/// </summary>
		public override ItemList<string> GetRequiredMarkers() {
			ItemList<string> markers = base.GetRequiredMarkers();
			markers.Add(OrderByMarker);
			markers.Add(SelectMarker);
			markers.Add(QueryMarker);
			return markers;
		}
		/// <summary>
		/// Tries this class's conversion first and defers to the base converter only when the
		/// result is null or empty. A marker recognised here that produces nothing still reaches
		/// the base implementation; an order-by marker with no order items is one example.
		/// </summary>
		public override string ConvertQuery(string marker, FormatOptions options) {
			string result = ConvertMarker(marker, options);
			bool hasResult = (result != null) && (result.Length > 0);
			if (!hasResult) {
				result = base.ConvertQuery(marker, options);
			}
			return result;
		}
		/// <summary>
		/// Picks a branch by comparing the marker with each marker constant through TextHelper.V.
		/// The select and order-by branches always return. The rest form one if/else-if chain, so a
		/// recognised marker whose preconditions fail ends at the empty string at the bottom.
		/// Because the whole body sits in one try, the QueryItemImplException errors raised for
		/// unsupported queries also leave as QueryConversionException.
		/// </summary>
		private string ConvertMarker(string marker, FormatOptions options) {
			try {
				// Column metadata used by every branch. Each AttributeContainer is matched on its
				// ColumnName attribute and then supplies internalcolumnname, originalname,
				// datasourcedatatype and values.
				ItemList<AttributeContainer> columns = options.x;
				// Builds a comma-separated list with one entry per underlying field of each select
				// item that matches a column, in select-list order. Select items with no matching
				// column contribute nothing. Columns whose datasourcedatatype satisfies
				// AttributeHelper.dG also contribute nothing.
				if (TextHelper.V(marker, SelectMarker)) {
					string result = "";
					if ((options.B != null) && (options.B.D() != null) && (options.B.D().B != null)) {
						using (ItemEnumerator<QueryNode> selectItems = options.B.D().B.p()) {
							while (selectItems.MoveNext()) {
								QueryNode item = selectItems.Current;
								using (ItemEnumerator<AttributeContainer> columnItems = columns.p()) {
									while (columnItems.MoveNext()) {
										AttributeContainer column = columnItems.Current;
										// Only the first matching column is used: the break after
										// this block stops the column scan even when the data type
										// test wrote nothing.
										if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), item.y)) {
											if (!AttributeHelper.dG(column.GetAttr("datasourcedatatype"))) {
												// One column can stand for several fields.
												// originalname and datasourcedatatype are read at
												// the same index, so the i-th name is converted with
												// the i-th type. For example, a combined key with
												// two names writes two entries for a single select
												// item.
												string[] dataTypes = AttributeHelper.SI(column.GetAttr("datasourcedatatype"), CrmRequestBase.ListSeparator);
												string[] names = AttributeHelper.SI(column.GetAttr("originalname"), CrmRequestBase.ListSeparator);
												for (int i = 0; i < names.Length; i++) {
													// The comma test looks at whether result is empty,
													// not at the loop index, so entries coming from
													// different select items and from different parts of
													// one column are all joined the same way.
													if (result != "") {
														result += ",";
													}
													result += this.ToFetchAttributeName(names[i], dataTypes[i]);
												}
											}
											break;
										}
									}
								}
							}
						}
					}
					return result;
				}
				// Builds the same kind of list for the order items and appends " desc" or " asc"
				// to each name. Any other direction leaves the suffix empty. For a descending
				// column whose originalname holds two names, the direction is repeated after each
				// part, giving text like "a desc,b desc".
				if (TextHelper.V(marker, OrderByMarker)) {
					string result = "";
					if ((options.B.B != null) && (options.B.B.l != null)) {
						ItemList<OrderItem> orders = options.B.B.l;
						using (ItemEnumerator<OrderItem> orderItems = orders.p()) {
							while (orderItems.MoveNext()) {
								OrderItem order = orderItems.Current;
								using (ItemEnumerator<AttributeContainer> columnItems = columns.p()) {
									while (columnItems.MoveNext()) {
										AttributeContainer column = columnItems.Current;
										if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), order.k)) {
											if (!AttributeHelper.dG(column.GetAttr("datasourcedatatype"))) {
												string[] dataTypes = AttributeHelper.SI(column.GetAttr("datasourcedatatype"), CrmRequestBase.ListSeparator);
												string[] names = AttributeHelper.SI(column.GetAttr("originalname"), CrmRequestBase.ListSeparator);
												string direction = "";
												if (order.S == SortDirection.Descending) {
													direction = " desc";
												}
												if (order.S == SortDirection.Ascending) {
													direction = " asc";
												}
												for (int i = 0; i < names.Length; i++) {
													if (result != "") {
														result += ",";
													}
													result = result + this.ToFetchAttributeName(names[i], dataTypes[i]) + direction;
												}
											}
											break;
										}
									}
								}
							}
						}
					}
					return result;
				}
				// Builds criteria XML for the request styles that take a Criteria element. When
				// options.B.B is not a LinkSource or its T is null, nothing is written and the
				// method ends with the empty string, so ConvertQuery falls back to the base
				// converter.
				if (TextHelper.V(marker, QueryMarker)) {
					StringAccumulator criteria = new StringAccumulator();
					if ((options.B.B is LinkSource) && (options.B.B.T != null)) {
						bool useCrm4 = false;
						bool resolvePicklists = AttributeHelper.u(options.azh.D(ConnectionSettingsMapper.PickListValueAttribute), true);
						// Spaces are removed so that "CRM 4.0" and "CRM4.0" are treated alike.
						// "CRM2011" is the fallback argument passed to AttributeHelper.Sr.
						string version = AttributeHelper.Sr(options.azh.D("CRMVersion"), "CRM2011").Replace(" ", "");
						bool crm4Services = AttributeHelper.u(options.azh.D("crm4.0services"), false);
						// The quer format is chosen when the version satisfies AttributeHelper.dG,
						// or passes TextHelper.V against "CRM4.0" or "CRM4.0IFD", or passes it
						// against "CRM2011" while crm4.0services is on. For a "CRM2011" version,
						// the crm4.0services setting alone decides between the quer and the b
						// format.
						bool isNewerVersion = !AttributeHelper.dG(version) && !TextHelper.V(version, "CRM4.0") && !TextHelper.V(version, "CRM4.0IFD") && (!TextHelper.V(version, "CRM2011") || !crm4Services);
						if (!isNewerVersion) {
							useCrm4 = true;
						}
						// The top call passes isCriteria true, so the whole tree is wrapped in one
						// Criteria element. Every nested level passes false and gets a filter
						// element instead.
						AppendFilter(options.B.B.T, criteria, options.D, columns, options.B.D().B, true, useCrm4, resolvePicklists);
						return criteria.ToString();
					}
				} else if (TextHelper.V(marker, FetchXmlMarker)) {
					string filterXml = "";
					string orderXml = "";
					StringAccumulator selectXml = new StringAccumulator();
					StringAccumulator filterBuilder = new StringAccumulator();
					bool hasAggregate = false;
					int aggregateCount = 0;
					// This first pass only counts aggregate functions, as judged by
					// options.azh.bau.h. The 4.0 limits below, and the choice between group-by and
					// alias forms in later output, both need that count before any attribute is
					// written.
					if (options.B.D().B != null) {
						using (ItemEnumerator<QueryNode> selectItems = options.B.D().B.p()) {
							while (selectItems.MoveNext()) {
								QueryNode item = selectItems.Current;
								if ((item is FunctionNode) && options.azh.bau.h((FunctionNode) item)) {
									hasAggregate = true;
									aggregateCount++;
								}
							}
						}
					}
					// When options.B.B.K.h() is above zero, the output also switches to aggregate
					// form, even if no aggregate function is selected.
					if ((options.B.B.K != null) && (options.B.B.K.h() > 0)) {
						hasAggregate = true;
					}
					bool isCrm4 = false;
					string version = AttributeHelper.Sr(options.azh.D("CRMVersion"), "CRM2011");
					// Both sides are lowercased and stripped of spaces, so "crm 4.0 ifd" also
					// selects the 4.0 rules.
					if (version.ToLower().Replace(" ", "").Equals("CRM4.0".ToLower()) || version.ToLower().Replace(" ", "").Equals("CRM4.0IFD".ToLower())) {
						isCrm4 = true;
					}
					// Under the 4.0 versions, a K list with entries, or two or more aggregate
					// functions, raises an error before any XML is built.
					if (isCrm4 && hasAggregate) {
						if ((options.B.B.K != null) && (options.B.B.K.h() > 0)) {
							throw ErrorFactory.j("QueryItemImplException", "GROUP BY in the query is not supported by CRM 4.0.", new object[0]);
						}
						if (aggregateCount > 1) {
							throw ErrorFactory.j("QueryItemImplException", "CRM 4.0 does not support more than one aggregate function.", new object[0]);
						}
					}
					if (options.B.D().B != null) {
						// A one-element array serves as an out flag shared with the recursive
						// AppendSelectAttributes. Once a * item writes all-attributes the flag is
						// set and this loop stops, so no attribute elements follow it.
						bool[] allAttributes = new bool[] { false };
						tableAliases = options.B.D().J;
						using (ItemEnumerator<QueryNode> selectItems = options.B.D().B.p()) {
							while (selectItems.MoveNext()) {
								QueryNode item = selectItems.Current;
								AppendSelectAttributes(item, options, selectXml, columns, isCrm4, hasAggregate, allAttributes);
								if (allAttributes[0]) {
									break;
								}
							}
						}
					}
					bool resolvePicklists = AttributeHelper.u(options.azh.D(ConnectionSettingsMapper.PickListValueAttribute), true);
					if ((options.B != null) && (options.B.D() != null) && (options.B.D().T != null)) {
						tableAliases = options.B.D().J;
						// The main table's alias comes from tableAliases.x. When
						// AttributeHelper.dG holds for that result, options.B.B.y is used instead.
						// AppendFetchFilter then keeps a qualified condition only when its
						// qualifier passes TextHelper.V against this value.
						string tableAlias = tableAliases.x(options.B.B.y);
						if (AttributeHelper.dG(tableAlias)) {
							tableAlias = options.B.B.y;
						}
						AppendFetchFilter(options.B.D().T, filterBuilder, options.D, columns, options.B.D().B, "    ", resolvePicklists, tableAlias);
						// The outer filter element is written only when filterBuilder.b() is above
						// zero, i.e. when AppendFetchFilter wrote something for this table.
						if (filterBuilder.b() > 0) {
							filterXml += "    <filter>\r\n";
							filterXml += filterBuilder.ToString();
							filterXml += "    </filter>\r\n";
						}
					}
					if ((options.B.B != null) && (options.B.B.l != null)) {
						ItemList<OrderItem> orders = options.B.B.l;
						using (ItemEnumerator<OrderItem> orderItems = orders.p()) {
							while (orderItems.MoveNext()) {
								OrderItem order = orderItems.Current;
								string orderColumn = order.k.ToLower();
								string tableName = options.B.B.y.ToLower();
								// When options.B.B.bel is set and its h() is not zero, order items
								// without the main table name plus a dot as prefix are skipped
								// here. The JOIN_QUERY branch writes order items prefixed with the
								// joined table. With no join entries, unprefixed columns are kept.
								if (options.B.B.bel != null) {
									if (!((options.B.B.bel.h() == 0) || orderColumn.StartsWith(tableName + "."))) {
										continue;
									}
								}
								if (orderColumn.StartsWith(tableName + ".")) {
									orderColumn = AttributeHelper.p(orderColumn, tableName + ".", "");
								}
								using (ItemEnumerator<AttributeContainer> columnItems = columns.p()) {
									while (columnItems.MoveNext()) {
										AttributeContainer column = columnItems.Current;
										if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), orderColumn)) {
											string[] names = AttributeHelper.SI(column.GetAttr("internalcolumnname"), CrmRequestBase.ListSeparator);
											string[] dataTypes = AttributeHelper.SI(column.GetAttr("datasourcedatatype"), CrmRequestBase.ListSeparator);
											for (int i = 0; i < names.Length; i++) {
												string descending = (order.S == SortDirection.Descending) ? "true" : "false";
												// In aggregate form the order element names an alias
												// rather than an attribute. This lines up with
												// AppendSelectAttributes, which writes each group-by
												// attribute with an alias equal to its name.
												if (hasAggregate) {
													orderXml = orderXml + AttributeHelper.Sa("    <order alias=\"{0}\" descending=\"{1}\"/>\r\n", new string[] { this.ToFetchAttributeName(names[i], dataTypes[0]), descending });
												} else {
													orderXml = orderXml + AttributeHelper.Sa("    <order attribute=\"{0}\" descending=\"{1}\"/>\r\n", new string[] { this.ToFetchAttributeName(names[i], dataTypes[0]), descending });
												}
											}
											break;
										}
									}
								}
							}
						}
					}
					// Order elements come before the filter element in this branch's output.
					return selectXml.ToString() + orderXml + filterXml;
				} else if (TextHelper.V(marker, "JOIN_QUERY")) {
					string attributeXml = "";
					string filterXml = "";
					string orderXml = "";
					bool hasAggregate = false;
					if (options.B.D().B != null) {
						using (ItemEnumerator<QueryNode> selectItems = options.B.D().B.p()) {
							while (selectItems.MoveNext()) {
								QueryNode item = selectItems.Current;
								if ((item is FunctionNode) && options.azh.bau.h((FunctionNode) item)) {
									hasAggregate = true;
									break;
								}
							}
						}
					}
					if ((options.B.B != null) && (options.B.B.bel != null)) {
						ItemList<JoinEntry> joins = options.B.B.bel;
						using (ItemEnumerator<JoinEntry> joinItems = joins.p()) {
							while (joinItems.MoveNext()) {
								JoinEntry join = joinItems.Current;
								// Needs join.a to hold a ConditionNode. TryAssignJoinCondition
								// stores one there when it recognises an equality between two
								// known tables.
								ConditionNode joinCondition = (ConditionNode) join.a;
								string leftName = this.ResolveAliasedName(joinCondition.H.B).ToLower();
								string rightName = this.ResolveAliasedName(joinCondition.v.B).ToLower();
								string mainTable = options.B.B.y.ToLower();
								string joinTable = join.x.ToLower();
								string joinColumn = "";
								string mainColumn = "";
								// Decides which side of the equality belongs to the joined table
								// by its prefix, so both orders of the equality give the same
								// pair. Example: with main table "account", join table "contact",
								// left "contact.parentcustomerid" and right "account.accountid",
								// joinColumn becomes "parentcustomerid" and mainColumn becomes
								// "accountid". If neither arrangement fits, both column names stay
								// empty.
								if (leftName.StartsWith(joinTable + ".") && rightName.StartsWith(mainTable + ".")) {
									joinColumn = leftName.Replace(joinTable + ".", "");
									mainColumn = rightName.Replace(mainTable + ".", "");
								} else if (rightName.StartsWith(joinTable + ".") && leftName.StartsWith(mainTable + ".")) {
									joinColumn = rightName.Replace(joinTable + ".", "");
									mainColumn = leftName.Replace(mainTable + ".", "");
								}
								ItemList<AttributeContainer> joinColumns = options.e.x(joinTable);
								bool found = false;
								using (ItemEnumerator<AttributeContainer> columnItems = joinColumns.p()) {
									while (columnItems.MoveNext()) {
										AttributeContainer column = columnItems.Current;
										if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), joinColumn)) {
											found = true;
											break;
										}
									}
								}
								if (!found) {
									throw ErrorFactory.j("QueryItemImplException", "The column {0} does not belong to the table {1}.", new object[] { joinColumn, joinTable });
								}
								found = false;
								ItemList<AttributeContainer> mainColumns = options.e.x(mainTable);
								using (ItemEnumerator<AttributeContainer> columnItems = mainColumns.p()) {
									while (columnItems.MoveNext()) {
										AttributeContainer column = columnItems.Current;
										if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), mainColumn)) {
											found = true;
											break;
										}
									}
								}
								if (!found) {
									throw ErrorFactory.j("QueryItemImplException", "The column {0} does not belong to the table {1}.", new object[] { mainColumn, mainTable });
								}
							}
						}
					}
					// Counter for generated group-by aliases. It is shared across every join and
					// select item, so each generated alias gets a different number.
					int aliasIndex = 0;
					StringAccumulator filterBuilder = new StringAccumulator();
					if ((options.B.B != null) && (options.B.B.bel != null)) {
						ItemList<JoinEntry> joins = options.B.B.bel;
						using (ItemEnumerator<JoinEntry> joinItems = joins.p()) {
							while (joinItems.MoveNext()) {
								JoinEntry join = joinItems.Current;
								ItemList<AttributeContainer> joinColumns = options.e.x(join.x.ToLower());
								// A select list made of exactly one "*" item writes all-attributes
								// for the join and skips the per-column output.
								if ((options.B.D().B.h() == 1) && "*".Equals(options.B.D().B.q(0).y)) {
									attributeXml = attributeXml + "      <all-attributes/>\r\n";
								} else {
									using (ItemEnumerator<QueryNode> selectItems = options.B.D().B.p()) {
										while (selectItems.MoveNext()) {
											QueryNode item = selectItems.Current;
											string columnName = "";
											string fieldName = "";
											if (item is FunctionNode) {
												FunctionNode function = (FunctionNode) item;
												if (options.azh.bau.h(function)) {
													if (function.bex.r() != 1) {
														throw ErrorFactory.j("QueryItemImplException", "The count of the parameters must be 1.", new object[0]);
													}
													if (!(function.bex.n(0) is QueryNode)) {
														continue;
													}
													QueryNode argument = (QueryNode) function.bex.n(0);
													columnName = this.ResolveAliasedName(argument.y.ToLower()).ToLower();
													fieldName = columnName;
												}
											} else {
												columnName = this.ResolveAliasedName(item.y).ToLower();
											}
											// Only select items qualified with this join's table
											// name are written inside the link entity. Unqualified
											// items are handled by the FetchXML branch for the
											// main table.
											if (!columnName.StartsWith(join.x.ToLower() + ".")) {
												continue;
											}
											fieldName = AttributeHelper.SI(columnName, ".")[1];
											if (fieldName.Equals("*")) {
												attributeXml = attributeXml + "      <all-attributes/>\r\n";
											} else {
												using (ItemEnumerator<AttributeContainer> columnItems = joinColumns.p()) {
													while (columnItems.MoveNext()) {
														AttributeContainer column = columnItems.Current;
														if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), fieldName)) {
															string[] names = AttributeHelper.SI(column.GetAttr("internalcolumnname"), CrmRequestBase.ListSeparator);
															string[] dataTypes = AttributeHelper.SI(column.GetAttr("datasourcedatatype"), CrmRequestBase.ListSeparator);
															for (int i = 0; i < names.Length; i++) {
																if (hasAggregate) {
																	if (item is FunctionNode) {
																		string aggregate = item.y.ToLower();
																		string distinct = "";
																		// COUNT_DISTINCT has no aggregate name of its own in
																		// the output. It is written as countcolumn with
																		// distinct="true".
																		if (aggregate.Equals("count_distinct")) {
																			aggregate = "countcolumn";
																			distinct = "distinct=\"true\"";
																		}
																		string alias = AliasHelper.i((FunctionNode) item);
																		attributeXml = attributeXml + AttributeHelper.Sa("      <attribute name=\"{0}\" alias=\"{1}\" aggregate=\"{2}\" {3}/>\r\n", new string[] { this.ToFetchAttributeName(names[i], dataTypes[i]), alias.ToLower(), aggregate, distinct });
																	} else {
																		// When AttributeHelper.dG holds for item.W, the
																		// alias is item.y, then "Alias", then the counter.
																		// Example: with y "name" and the counter at 1 the
																		// alias is "nameAlias1", and the counter moves on to
																		// 2.
																		string alias = AttributeHelper.dG(item.W) ? item.y + "Alias" + aliasIndex++ : item.W;
																		attributeXml = attributeXml + AttributeHelper.Sa("      <attribute name=\"{0}\" alias=\"{1}\" groupby=\"true\"/>\r\n", new string[] { this.ToFetchAttributeName(names[i], dataTypes[i]), alias });
																	}
																} else {
																	attributeXml = attributeXml + AttributeHelper.Sa("      <attribute name=\"{0}\"/>\r\n", new string[] { this.ToFetchAttributeName(names[i], dataTypes[i]) });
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
					// This uses the same picklist setting, and the same true default, as the other
					// branches.
					bool resolvePicklists = AttributeHelper.u(options.azh.D(ConnectionSettingsMapper.PickListValueAttribute), true);
					if ((options.B != null) && (options.B.D() != null) && (options.B.D().T != null) && (options.B.B.bel != null)) {
						ItemList<JoinEntry> joins = options.B.B.bel;
						using (ItemEnumerator<JoinEntry> joinItems = joins.p()) {
							while (joinItems.MoveNext()) {
								JoinEntry join = joinItems.Current;
								ItemList<AttributeContainer> joinColumns = options.e.x(join.x.ToLower());
								tableAliases = options.B.D().J;
								string tableAlias = tableAliases.x(join.x);
								if (AttributeHelper.dG(tableAlias)) {
									tableAlias = join.x;
								}
								// Replaces options.B.D().T with the where tree minus the
								// equalities moved onto join entries, so the join condition is not
								// written again as an ordinary filter. The options object is
								// changed for any later marker converted with it.
								options.B.D().T = ExtractJoinConditions(options.B.D().T, options.e, options.B.D().bel);
								AppendFetchFilter(options.B.D().T, filterBuilder, options.D, joinColumns, options.B.D().B, "    ", resolvePicklists, tableAlias);
								if (filterBuilder.b() > 0) {
									filterXml += "    <filter>\r\n";
									filterXml += filterBuilder.ToString();
									filterXml += "    </filter>\r\n";
								}
							}
						}
					}
					if ((options.B.B != null) && (options.B.B.l != null)) {
						ItemList<JoinEntry> joins = options.B.B.bel;
						using (ItemEnumerator<JoinEntry> joinItems = joins.p()) {
							while (joinItems.MoveNext()) {
								JoinEntry join = joinItems.Current;
								ItemList<OrderItem> orders = options.B.B.l;
								ItemList<AttributeContainer> joinColumns = options.e.x(join.x.ToLower());
								using (ItemEnumerator<OrderItem> orderItems = orders.p()) {
									while (orderItems.MoveNext()) {
										OrderItem order = orderItems.Current;
										string orderColumn = order.k.ToLower();
										string joinTable = join.x.ToLower();
										// Order items not prefixed with this join's table name are
										// skipped. This mirrors the main-table rule in the
										// FetchXML branch.
										if ((options.B.B.bel != null) && !orderColumn.StartsWith(joinTable + ".")) {
											continue;
										}
										if (orderColumn.StartsWith(joinTable + ".")) {
											orderColumn = AttributeHelper.p(orderColumn, joinTable + ".", "");
										}
										using (ItemEnumerator<AttributeContainer> columnItems = joinColumns.p()) {
											while (columnItems.MoveNext()) {
												AttributeContainer column = columnItems.Current;
												if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), orderColumn)) {
													string[] names = AttributeHelper.SI(column.GetAttr("internalcolumnname"), CrmRequestBase.ListSeparator);
													string[] dataTypes = AttributeHelper.SI(column.GetAttr("datasourcedatatype"), CrmRequestBase.ListSeparator);
													for (int i = 0; i < names.Length; i++) {
														string descending = (order.S == SortDirection.Descending) ? "true" : "false";
														// Unlike the FetchXML branch, the order element here
														// always names the attribute, never an alias, even
														// when aggregates are present.
														orderXml = orderXml + AttributeHelper.Sa("    <order attribute=\"{0}\" descending=\"{1}\"/>\r\n", new string[] { this.ToFetchAttributeName(names[i], dataTypes[0]), descending });
													}
													break;
												}
											}
										}
									}
								}
							}
						}
					}
					// Attributes come first, then filters, then orders; the FetchXML branch puts
					// orders before the filter.
					return attributeXml + filterXml + orderXml;
				} else if (TextHelper.V(marker, JoinTypeMarker)) {
					if ((options.B.B != null) && (options.B.B.bel != null)) {
						if (options.B.B.bel.h() > 1) {
							throw ErrorFactory.j("QueryItemImplException", "The current version does not support more than two tables in a JOIN.", new object[0]);
						}
						if (options.B.B.bel.h() == 1) {
							JoinEntry join = options.B.D().bel.q(0);
							return join.Y;
						}
					}
				} else if (TextHelper.V(marker, JoinCriteriaLeftMarker)) {
					JoinEntry join = options.B.D().bel.q(0);
					tableAliases = options.B.D().J;
					if (join.a == null) {
						ExtractJoinConditions(options.B.D().T, options.e, options.B.D().bel);
					}
					if (join.a != null) {
						ConditionNode joinCondition = (ConditionNode) join.a;
						return ResolveJoinColumn(options, joinCondition.H.B);
					}
				} else if (TextHelper.V(marker, JoinCriteriaRightMarker)) {
					JoinEntry join = options.B.D().bel.q(0);
					tableAliases = options.B.D().J;
					if (join.a == null) {
						ExtractJoinConditions(options.B.D().T, options.e, options.B.D().bel);
					}
					if (join.a != null) {
						ConditionNode joinCondition = (ConditionNode) join.a;
						return ResolveJoinColumn(options, joinCondition.v.B);
					}
				} else if (TextHelper.V(marker, AggregateMarker)) {
					if (options.B.D().B != null) {
						using (ItemEnumerator<QueryNode> selectItems = options.B.D().B.p()) {
							while (selectItems.MoveNext()) {
								QueryNode item = selectItems.Current;
								if (ContainsAggregate(item, options)) {
									return "aggregate=\"true\"";
								}
							}
						}
					}
					if ((options.B.B.K != null) && (options.B.B.K.h() > 0)) {
						return "aggregate=\"true\"";
					}
					return "";
				}
			} catch (System.Exception exp) {
				// Every failure is reported as a QueryConversionException built from
				// AttributeHelper.hB of the caught exception, including the QueryItemImplException
				// errors raised above.
				throw new QueryConversionException(AttributeHelper.hB(exp));

			}
			return "";
		}
		/// <summary>
		/// Depth-first search over function arguments. It returns true as soon as options.azh.bau.h
		/// accepts a function at any depth. If the outer function is rejected but one of its
		/// arguments is accepted, the result is still true. Nodes that are not functions give
		/// false.
		/// </summary>
		private bool ContainsAggregate(QueryNode node, FormatOptions options) {
			if (node is FunctionNode) {
				FunctionNode function = (FunctionNode) node;
				if (options.azh.bau.h(function)) {
					return true;
				}
				using (ItemEnumerator<QueryNode> arguments = function.q().p()) {
					while (arguments.MoveNext()) {
						if (ContainsAggregate(arguments.Current, options)) {
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Writes the attribute elements for one select item. An aggregate function must have
		/// exactly one argument and writes one aggregate attribute per underlying name. Any other
		/// function first recurses into its arguments, and its own y is then still looked up as a
		/// column. A plain column writes a group-by attribute when hasAggregate is set, or a plain
		/// attribute otherwise.
		/// </summary>
		private void AppendSelectAttributes(QueryNode item, FormatOptions options, StringAccumulator builder, ItemList<AttributeContainer> columns, bool isCrm4, bool hasAggregate, bool[] allAttributes) {
			string columnName = this.ResolveAliasedName(item.y).ToLower();
			string fieldName = columnName;
			bool isCount = false;
			if (item is FunctionNode) {
				FunctionNode function = (FunctionNode) item;
				if (options.azh.bau.h(function)) {
					if (function.bex.r() != 1) {
						throw ErrorFactory.j("QueryItemImplException", "The count of the parameters must be 1.", new object[0]);
					}
					// An aggregate whose single argument is not a QueryNode writes nothing.
					if (!(function.bex.n(0) is QueryNode)) {
						return;
					}
					QueryNode argument = (QueryNode) function.bex.n(0);
					columnName = this.ResolveAliasedName(argument.y.ToLower()).ToLower();
					fieldName = columnName;
					string functionName = function.y.ToLower();
					if (functionName.Equals("count")) {
						isCount = true;
					}
					// COUNT(*) is allowed but COUNT_DISTINCT(*) is not. Under the 4.0 rules only
					// count and count_distinct are accepted.
					if (functionName.Equals("count_distinct") && fieldName.Equals("*")) {
						throw ErrorFactory.j("QueryItemImplException", "* is invalid for the COUNT_DISTINCT function.", new object[0]);
					}
					if (isCrm4 && !functionName.Equals("count") && !functionName.Equals("count_distinct")) {
						throw ErrorFactory.j("QueryItemImplException", "The aggregate function {0} used in the query is not supported by CRM 4.0.", new object[] { functionName });
					}
				} else {
					using (ItemEnumerator<QueryNode> arguments = function.q().p()) {
						while (arguments.MoveNext()) {
							AppendSelectAttributes(arguments.Current, options, builder, columns, isCrm4, hasAggregate, allAttributes);
						}
					}
				}
			}
			// Names qualified with another table are skipped, because the JOIN_QUERY branch writes
			// them inside the link entity. For the main table, the second element of
			// AttributeHelper.SI's result is used as the field.
			if (columnName.Contains(".")) {
				if (!columnName.StartsWith(options.B.B.y.ToLower() + ".")) {
					return;
				}
				fieldName = AttributeHelper.SI(columnName, ".")[1];
			}
			// A "*" outside COUNT writes all-attributes and raises the shared flag so the caller
			// stops. COUNT(*) continues below and is written against a key column instead.
			if (fieldName.Equals("*") && !isCount) {
				builder.OC("    <all-attributes/>\r\n");
				allAttributes[0] = true;
				return;
			}
			using (ItemEnumerator<AttributeContainer> columnItems = columns.p()) {
				while (columnItems.MoveNext()) {
					AttributeContainer column = columnItems.Current;
					string[] names = null;
					string[] dataTypes = null;
					// For COUNT(*), the first column whose ISKEY passes AttributeHelper.u is used,
					// so the count is written against that key column.
					if (fieldName.Equals("*") && AttributeHelper.u(column.GetAttr("ISKEY"), false) && isCount) {
						names = AttributeHelper.SI(column.GetAttr("internalcolumnname"), CrmRequestBase.ListSeparator);
						dataTypes = AttributeHelper.SI(column.GetAttr("datasourcedatatype"), CrmRequestBase.ListSeparator);
					} else {
						if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), fieldName)) {
							names = AttributeHelper.SI(column.GetAttr("internalcolumnname"), CrmRequestBase.ListSeparator);
							dataTypes = AttributeHelper.SI(column.GetAttr("datasourcedatatype"), CrmRequestBase.ListSeparator);
						}
					}
					if ((names != null) && (dataTypes != null)) {
						for (int i = 0; i < names.Length; i++) {
							if (item is FunctionNode) {
								string aggregate = item.y.ToLower();
								string distinct = "";
								// Example: COUNT_DISTINCT(name) is written with
								// aggregate="countcolumn", distinct="true", and the alias from
								// AliasHelper.i in lower case.
								if (aggregate.Equals("count_distinct")) {
									aggregate = "countcolumn";
									distinct = "distinct=\"true\"";
								}
								string alias = AliasHelper.i((FunctionNode) item);
								builder.OC(AttributeHelper.Sa("    <attribute name=\"{0}\" alias=\"{1}\" aggregate=\"{2}\" {3}/>\r\n", new string[] { this.ToFetchAttributeName(names[i], dataTypes[i]), alias.ToLower(), aggregate, distinct }));
							} else if (hasAggregate) {
								// A group-by attribute uses its own name as alias. The FetchXML
								// order branch relies on this when it orders by alias.
								builder.OC(AttributeHelper.Sa("    <attribute name=\"{0}\" alias=\"{0}\" groupby=\"true\"/>\r\n", new string[] { this.ToFetchAttributeName(names[i], dataTypes[i]) }));
							} else {
								builder.OC(AttributeHelper.Sa("    <attribute name=\"{0}\" />\r\n", new string[] { this.ToFetchAttributeName(names[i], dataTypes[i]) }));
							}
						}
						// Stops at the first matching column, so one select item never maps to two
						// columns.
						break;
					}
				}
			}
		}
		/// <summary>
		/// Rewrites a join-side column as table.column. A name ending in ".id" is replaced by the
		/// table's key column. The first column of the table whose IsKey passes AttributeHelper.u
		/// supplies its InternalColumnName. Example: for parts[0] "account" with no such column, or
		/// with options.e null, the result is "account.accountid".
		/// </summary>
		private string ResolveJoinColumn(FormatOptions options, string columnName) {
			columnName = this.ResolveAliasedName(columnName.ToLower());
			if (columnName.EndsWith("_id")) {
				columnName = AttributeHelper.p(columnName, "_id", "");
			}
			if (columnName.EndsWith(".id")) {
				string[] parts = AttributeHelper.SI(columnName, ".");
				string table = parts[0];
				string keyColumn = null;
				ItemList<AttributeContainer> tableColumns = (options.e == null) ? null : options.e.x(table.ToLower());
				if (tableColumns != null) {
					using (ItemEnumerator<AttributeContainer> columnItems = tableColumns.p()) {
						while (columnItems.MoveNext()) {
							AttributeContainer column = columnItems.Current;
							if (AttributeHelper.u(column.GetAttr("IsKey"), false)) {
								keyColumn = column.GetAttr("InternalColumnName");
								break;
							}
						}
					}
				}
				if (keyColumn != null) {
					columnName = table + "." + keyColumn;
				} else {
					columnName = table + "." + table + "id";
				}
			}
			return columnName;
		}
		/// <summary>
		/// Rebuilds a qualified name from the last two elements of AttributeHelper.SI's result,
		/// with the table part passed through ResolveTableAlias; anything before those two elements
		/// is dropped. A name with no dot, or with its first dot at position 0, is returned as
		/// given, as is any name while tableAliases is null.
		/// </summary>
		private string ResolveAliasedName(string name) {
			string result;
			if ((tableAliases != null) && (name.IndexOf('.') > 0)) {
				string[] parts = AttributeHelper.SI(name, ".");
				string table = parts[parts.Length - 2];
				string column = parts[parts.Length - 1];
				table = ResolveTableAlias(table, tableAliases);
				result = table + "." + column;
			} else {
				result = name;
			}
			return result;
		}
		/// <summary>
		/// Writes one comparison in the Criteria/FilterExpression format. The SQL operator is
		/// turned into a condition operator name, and an unlisted operator leaves the name empty.
		/// The column name is swapped from a select-item W to its y, then looked up in columns for
		/// originalname, values and the data type. The data type stays "string" when no column
		/// matches or the column has none.
		/// </summary>
		private void AppendCondition(ConditionNode condition, StringAccumulator builder, ItemList<AliasValue> parameters, ItemList<AttributeContainer> columns, ItemList<QueryNode> selectItems, bool useCrm4, bool resolvePicklists) {
			string sqlOperator = condition.B.ToUpper();
			string operatorName = "";
			if (sqlOperator.Equals("=")) {
				operatorName = "Equal";
			} else if (sqlOperator.Equals(">=")) {
				operatorName = "GreaterEqual";
			} else if (sqlOperator.Equals("<>") || sqlOperator.Equals("!=")) {
				operatorName = "NotEqual";
			} else if (sqlOperator.Equals("<=")) {
				operatorName = "LessEqual";
			} else if (sqlOperator.Equals("<")) {
				operatorName = "LessThan";
			} else if (sqlOperator.Equals(">")) {
				operatorName = "GreaterThan";
			} else if (sqlOperator.Equals("IS")) {
				operatorName = "Null";
			} else if (sqlOperator.Equals("IS NOT")) {
				operatorName = "NotNull";
			} else if (sqlOperator.Equals("CONTAINS")) {
				operatorName = "Contains";
			} else if (sqlOperator.Equals("LIKE")) {
				operatorName = "Like";
			} else if (sqlOperator.Equals("NOT LIKE")) {
				operatorName = "NotLike";
			}
			string columnName = condition.H.B;
			using (ItemEnumerator<QueryNode> items = selectItems.p()) {
				while (items.MoveNext()) {
					QueryNode item = items.Current;
					// There is no break here, so when several select items have the same W, the
					// last match wins.
					if (item.W.Equals(columnName)) {
						columnName = item.y;
					}
				}
			}
			string dataType = "string";
			string values = "";
			using (ItemEnumerator<AttributeContainer> columnItems = columns.p()) {
				while (columnItems.MoveNext()) {
					AttributeContainer column = columnItems.Current;
					if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), columnName)) {
						string sourceType = column.GetAttr("datasourcedatatype");
						columnName = column.GetAttr("originalname");
						values = column.GetAttr("values");
						if ((sourceType != null) && (sourceType.Length > 0)) {
							dataType = sourceType.ToLower();
						}
						break;
					}
				}
			}
			string attributeName = columnName;
			string value = condition.v.F() ? ResolveParameterValue(parameters, condition.v.B) : condition.v.B;
			// A combined key, where originalname contains ListSeparator, is only allowed with "=".
			// The arrays from AttributeHelper.SI for the names, for the value with IdSeparator,
			// and for the data types must have equal lengths, or the condition is rejected. Each
			// part is then written as its own filter inside one And group.
			if (columnName.Contains(CrmRequestBase.ListSeparator)) {
				if (!operatorName.Equals("Equal")) {
					throw ErrorFactory.j("QueryItemImplException", "'{0}' is a combined primary key and cannot be used with any other comparison except '='.", new object[] { condition.H.B });
				}
				string[] names = AttributeHelper.SI(columnName, CrmRequestBase.ListSeparator);
				string[] keyValues = AttributeHelper.SI(value, CrmRequestBase.IdSeparator);
				string[] dataTypes = AttributeHelper.SI(dataType, CrmRequestBase.ListSeparator);
				if (!((names.Length == keyValues.Length) && (names.Length == dataTypes.Length))) {
					throw ErrorFactory.j("QueryItemImplException", "{0} has an invalid format in the WHERE clause.", new object[] { columnName });
				}
				OpenFilters(builder, useCrm4, FilterOperator2.And);
				for (int i = 0; i < names.Length; i++) {
					OpenFilter(builder, false, useCrm4);
					AppendConditionExpression(builder, names[i], dataTypes[i], keyValues[i], operatorName, "", useCrm4, resolvePicklists);
					CloseFilter(builder, false, useCrm4);
				}
				CloseFilters(builder, useCrm4);
				return;
			}
			AppendConditionExpression(builder, attributeName, dataType, value, operatorName, values, useCrm4, resolvePicklists);
		}
		/// <summary>
		/// Recursive writer for the where tree. Each call opens a Criteria or filter element,
		/// writes either one condition or an operator plus a Filters list with both children, then
		/// closes what it opened. Example: "a = 1 OR b = 2" at the top gives Criteria holding
		/// FilterOperator Or and Filters, and inside Filters one filter element for each condition.
		/// </summary>
		private void AppendFilter(FilterNode filter, StringAccumulator builder, ItemList<AliasValue> parameters, ItemList<AttributeContainer> columns, ItemList<QueryNode> selectItems, bool isCriteria, bool useCrm4, bool resolvePicklists) {
			OpenFilter(builder, isCriteria, useCrm4);
			if (filter is ConditionNode) {
				AppendCondition((ConditionNode) filter, builder, parameters, columns, selectItems, useCrm4, resolvePicklists);
			} else if (filter is CompositeFilterNode) {
				CompositeFilterNode composite = (CompositeFilterNode) filter;
				OpenFilters(builder, useCrm4, composite.u);
				AppendFilter(composite.b, builder, parameters, columns, selectItems, false, useCrm4, resolvePicklists);
				AppendFilter(composite.k, builder, parameters, columns, selectItems, false, useCrm4, resolvePicklists);
				CloseFilters(builder, useCrm4);
			}
			CloseFilter(builder, isCriteria, useCrm4);
		}
		/// <summary>
		/// The value is prepared in a fixed order: datetime formatting, doubling "%" for Like and
		/// NotLike (so "a%b" becomes "a%%b"), picklist resolution, then AttributeHelper.dT unless
		/// AttributeHelper.dG holds. The StatusCode rejection only happens while resolvePicklists
		/// is on. Null and NotNull write no Values element.
		/// </summary>
		private void AppendConditionExpression(StringAccumulator builder, string attributeName, string dataType, string value, string operatorName, string values, bool useCrm4, bool resolvePicklists) {
			string conditionValue = value;
			if (dataType.Equals("datetime")) {
				conditionValue = AttributeHelper.x(conditionValue, "", "yyyy-MM-dd'T'HH:mm:sszzz");
			}
			if (operatorName.Equals("Like") || operatorName.Equals("NotLike")) {
				conditionValue = conditionValue.Replace("%", "%%");
			}
			if (resolvePicklists) {
				if (dataType.ToLower().Equals("statuscode")) {
					throw ErrorFactory.j("QueryItemImplException", "Specifying the StatusCode field in the WHERE clause is not supported.", new object[0]);
				}
				conditionValue = CrmRequestBase.ResolvePicklistValue(attributeName, dataType, conditionValue, values, null);
			}
			if (!AttributeHelper.dG(conditionValue)) {
				conditionValue = AttributeHelper.dT(conditionValue);
			}
			string[] parts;
			// The quer path uses GetConditionValue's two elements, name and value. The other path
			// needs GetTypedValue's four elements: name, XML type name, type namespace and value.
			// Together these type the anyType value element.
			if (useCrm4) {
				parts = GetConditionValue(attributeName, dataType, conditionValue);
				builder.OC("<quer:Conditions>" + "        <quer:Condition>" + "          <quer:AttributeName>" + parts[0] + "</quer:AttributeName>" + "          <quer:Operator>" + operatorName + "</quer:Operator>");
				if (!(operatorName.Equals("Null") || operatorName.Equals("NotNull"))) {
					builder.OC("         <quer:Values>\n           <quer:Value>" + parts[1] + "</quer:Value>\n         </quer:Values>\n");
				}
				builder.OC("        </quer:Condition>\n     </quer:Conditions>\n");
			} else {
				parts = GetTypedValue(attributeName, dataType, conditionValue);
				builder.OC("<b:Conditions>\n        <b:ConditionExpression>\n            <b:AttributeName>" + parts[0] + "</b:AttributeName>\n            <b:Operator>" + operatorName + "</b:Operator>\n");
				if (!(operatorName.Equals("Null") || operatorName.Equals("NotNull"))) {
					builder.OC("            <b:Values>\n                <anyType i:type='d:" + parts[1] + "' \n                xmlns='http://schemas.microsoft.com/2003/10/Serialization/Arrays' \n                xmlns:d='" + parts[2] + "'>" + parts[3] + "</anyType>\n            </b:Values>\n");
				}
				builder.OC("        </b:ConditionExpression>\n     </b:Conditions>\n");
			}
		}
		/// <summary>
		/// isCriteria selects the root Criteria element, which declares the namespace prefix,
		/// instead of a nested filter element. CloseFilter must be called with the same flags so
		/// the tags balance.
		/// </summary>
		private void OpenFilter(StringAccumulator builder, bool isCriteria, bool useCrm4) {
			if (isCriteria) {
				builder.OC(useCrm4 ? "<quer:Criteria xmlns:quer=\"http://schemas.microsoft.com/crm/2006/Query\">" : "<b:Criteria xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">");
			} else {
				builder.OC(useCrm4 ? "<quer:Filter>" : "<b:FilterExpression>");
			}
		}
		private void CloseFilter(StringAccumulator builder, bool isCriteria, bool useCrm4) {
			if (isCriteria) {
				builder.OC(useCrm4 ? "</quer:Criteria>" : "</b:Criteria>");
			} else {
				builder.OC(useCrm4 ? "</quer:Filter>" : "</b:FilterExpression>");
			}
		}
		/// <summary>
		/// Writes the logical operator, then opens the Filters list. An operator other than And or
		/// Or writes only the list. Every call must be followed by CloseFilters.
		/// </summary>
		private void OpenFilters(StringAccumulator builder, bool useCrm4, FilterOperator2 filterOperator) {
			if (filterOperator.Equals(FilterOperator2.And)) {
				builder.OC(useCrm4 ? "<quer:FilterOperator>And</quer:FilterOperator>" : "<b:FilterOperator>And</b:FilterOperator>");
			} else if (filterOperator.Equals(FilterOperator2.Or)) {
				builder.OC(useCrm4 ? "<quer:FilterOperator>Or</quer:FilterOperator>" : "<b:FilterOperator>Or</b:FilterOperator>");
			}
			builder.OC(useCrm4 ? "<quer:Filters>" : "<b:Filters>");
		}
		private void CloseFilters(StringAccumulator builder, bool useCrm4) {
			builder.OC(useCrm4 ? "</quer:Filters>" : "</b:Filters>");
		}
		/// <summary>
		/// Maps a source data type to the XML type name and namespace used for the typed value.
		/// calendarrules, entityname, managedproperty, partylist, virtual and any unlisted type
		/// leave the namespace empty and end in the unsupported-type error. Examples: "Money"
		/// becomes "decimal" in the schema namespace; "Picklist", "State" and "Status" all become
		/// "int"; a "Boolean" value such as "True" is sent as "true".
		/// </summary>
		private string[] GetTypedValue(string attributeName, string dataType, string value) {
			string typeName = dataType.ToLower();
			string typeNamespace = "";
			string typedValue = value;
			string name = attributeName;
			if (typeName.Equals("bigint")) {
				typeName = "long";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			} else if (typeName.Equals("boolean")) {
				typedValue = typedValue.ToLower();
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			} else if (typeName.Equals("calendarrules")) {
				typeNamespace = "";
			} else if (typeName.Equals("datetime")) {
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
				typeName = "dateTime";
			} else if (typeName.Equals("decimal")) {
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			} else if (typeName.Equals("double")) {
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			} else if (typeName.Equals("entityname")) {
				typeNamespace = "";
			} else if (typeName.Equals("integer")) {
				typeName = "int";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			} else if (typeName.Equals("lookup") || typeName.Equals("owner") || typeName.Equals("customer")) {
				typeName = "guid";
				typeNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
				// Lookup, owner and customer columns must be addressed by their "_id" form.
				// TextHelper.n is given the length minus the three suffix characters. This test is
				// case-sensitive, while GetConditionValue tests the lowercased name.
				if (name.EndsWith("_id")) {
					name = TextHelper.n(name, 0, name.Length - 3);
				} else {
					throw ErrorFactory.j("QueryItemImplException", "An Id field must be used to submit the Lookup, "
					                                             + "Customer, and Owner columns.", new object[0]);
				}
			} else if (typeName.Equals("managedproperty")) {
				typeNamespace = "";
			} else if (typeName.Equals("memo")) {
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
				typeName = "string";
			} else if (typeName.Equals("money")) {
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
				typeName = "decimal";
			} else if (typeName.Equals("partylist")) {
				typeNamespace = "";
			} else if (typeName.Equals("picklist")) {
				typeName = "int";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			} else if (typeName.Equals("state")) {
				typeName = "int";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			} else if (typeName.Equals("status")) {
				typeName = "int";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			} else if (typeName.Equals("string")) {
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			} else if (typeName.Equals("guid") || typeName.Equals("uniqueidentifier")) {
				typeName = "guid";
				typeNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
			} else if (typeName.Equals("virtual")) {
				typeNamespace = "";
			}
			if (AttributeHelper.dG(typeNamespace)) {
				throw ErrorFactory.j("QueryItemImplException", "The data type {0} is not currently supported.", new object[] { dataType });
			}
			string[] result = new string[] {
				name,
				typeName,
				typeNamespace,
				typedValue
			};
			return result;
		}
		/// <summary>
		/// Counterpart of GetTypedValue for the quer path. It does no type mapping and no
		/// supported-type check. The only rule is the "_id" requirement for owner, customer and
		/// lookup columns, tested on the lowercased name. The result is [name, value].
		/// </summary>
		private string[] GetConditionValue(string attributeName, string dataType, string value) {
			string typeName = dataType.ToLower();
			string conditionValue = value;
			string name = attributeName;
			if (typeName.Equals("owner") || typeName.Equals("customer") || typeName.Equals("lookup")) {
				if (name.ToLower().EndsWith("_id")) {
					name = TextHelper.n(name, 0, name.Length - 3);
				} else {
					throw ErrorFactory.j("QueryItemImplException", "An Id field must be used to submit the Lookup, "
					                                             + "Customer, and Owner columns.", new object[0]);
				}
			}
			string[] result = new string[] {
				name,
				conditionValue
			};
			return result;
		}
		/// <summary>
		/// Returns the M of the parameter that AliasHelper.A finds, as text. It returns null when
		/// parameters is null, when no parameter is found, or when M is null. AppendFetchFilter
		/// treats that null like a NULL literal.
		/// </summary>
		private string ResolveParameterValue(ItemList<AliasValue> parameters, string name) {
			if (parameters != null) {
				AliasValue parameter = AliasHelper.A(parameters, name);
				if (parameter != null && parameter.M != null) {
					return parameter.M.ToString();
				}
			}
			return null;
		}
		/// <summary>
		/// Recursive writer of fetch filter and condition elements, indenting each nesting level
		/// two more spaces. A condition qualified with another table is dropped without output, and
		/// so is one whose column is not in columns. This is how the FetchXML and JOIN_QUERY
		/// branches split one where tree between the main table and the joined table.
		/// </summary>
		private void AppendFetchFilter(FilterNode filter, StringAccumulator builder, ItemList<AliasValue> parameters, ItemList<AttributeContainer> columns, ItemList<QueryNode> selectItems, string indent, bool resolvePicklists, string tableAlias) {
			if (filter == null) {
				return;
			}
			if (filter is CompositeFilterNode) {
				CompositeFilterNode composite = (CompositeFilterNode) filter;
				string filterType = "";
				switch (composite.u) {
					case FilterOperator2.And:
						filterType = "and";
						break;
					case FilterOperator2.Or:
						filterType = "or";
						break;
				}
				// An And or Or group is written as a filter element with type "and" or "or". A
				// group with neither operator skips the wrapper only when its right child is a
				// single condition; otherwise a filter element with an empty type is written.
				bool writeFilter = true;
				if ((composite.k is ConditionNode) && filterType.Equals("")) {
					writeFilter = false;
				}
				if (writeFilter) {
					builder.OC(indent + "<filter type=\"" + filterType + "\">\r\n");
				}
				if (composite.b != null) {
					AppendFetchFilter(composite.b, builder, parameters, columns, selectItems, indent + "  ", resolvePicklists, tableAlias);
				}
				if (composite.k != null) {
					AppendFetchFilter(composite.k, builder, parameters, columns, selectItems, indent + "  ", resolvePicklists, tableAlias);
				}
				if (writeFilter) {
					builder.OC(indent + "</filter>\r\n");
				}
				return;
			}
			ConditionNode condition = (ConditionNode) filter;
			// An operator missing from this table leaves fetchOperator empty.
			string sqlOperator = condition.B.ToUpper();
			string fetchOperator = "";
			if (sqlOperator.Equals("=")) {
				fetchOperator = "eq";
			} else if (sqlOperator.Equals(">=")) {
				fetchOperator = "ge";
			} else if (sqlOperator.Equals("<>") || sqlOperator.Equals("!=")) {
				fetchOperator = "ne";
			} else if (sqlOperator.Equals("<=")) {
				fetchOperator = "le";
			} else if (sqlOperator.Equals("<")) {
				fetchOperator = "lt";
			} else if (sqlOperator.Equals(">")) {
				fetchOperator = "gt";
			} else if (sqlOperator.Equals("LIKE")) {
				fetchOperator = "like";
			} else if (sqlOperator.Equals("NOT LIKE")) {
				fetchOperator = "not-like";
			} else if (sqlOperator.Equals("IN")) {
				fetchOperator = "in";
			} else if (sqlOperator.Equals("NOT IN")) {
				fetchOperator = "not-in";
			} else if (sqlOperator.Equals("BETWEEN")) {
				fetchOperator = "between";
			} else if (sqlOperator.Equals("NOT BETWEEN")) {
				fetchOperator = "not-between";
			} else if (sqlOperator.Equals("BEGINSWITH")) {
				fetchOperator = "begins-with";
			} else if (sqlOperator.Equals("NOT BEGINSWITH")) {
				fetchOperator = "not-begin-with";
			} else if (sqlOperator.Equals("ENDSWITH")) {
				fetchOperator = "ends-with";
			} else if (sqlOperator.Equals("NOT ENDSWITH")) {
				fetchOperator = "not-end-with";
			} else if (sqlOperator.Equals("IS")) {
				fetchOperator = "null";
			} else if (sqlOperator.Equals("IS NOT")) {
				fetchOperator = "not-null";
			}
			string columnName = condition.H.B;
			if (columnName.IndexOf(".") != -1) {
				string[] nameParts = AttributeHelper.SI(columnName, ".");
				if (nameParts.Length == 2 && TextHelper.V(tableAlias, nameParts[0])) {
					columnName = nameParts[1];
				} else {
					return;
				}
			}
			string dataType = "text";
			string values = "";
			bool found = false;
			using (ItemEnumerator<AttributeContainer> columnItems = columns.p()) {
				while (columnItems.MoveNext()) {
					AttributeContainer column = columnItems.Current;
					if ((column.GetAttr("ColumnName") != null) && NameHelper.fc(column.GetAttr("ColumnName"), columnName)) {
						found = true;
						string sourceType = column.GetAttr("datasourcedatatype");
						// For a combined key, only eq, ne, null and not-null are kept; any other
						// operator is forced to eq.
						if (column.GetAttr("internalcolumnname").Contains(CrmRequestBase.ListSeparator)) {
							if (!(fetchOperator.Equals("not-null") || fetchOperator.Equals("null") || fetchOperator.Equals("ne") || fetchOperator.Equals("eq"))) {
								fetchOperator = "eq";
							}
						}
						columnName = this.ToFetchAttributeName(column.GetAttr("internalcolumnname"), sourceType);
						values = column.GetAttr("values");
						if ((sourceType != null) && (sourceType.Length > 0)) {
							dataType = sourceType.ToLower();
						}
						break;
					}
				}
			}
			if (!found) {
				return;
			}
			string[] names = TextHelper.p(columnName, CrmRequestBase.ListSeparator);
			string[] dataTypes = AttributeHelper.SI(dataType, CrmRequestBase.ListSeparator);
			string[] conditionValues = new string[names.Length];
			string value = condition.v.F() ? ResolveParameterValue(parameters, condition.v.B) : condition.v.B;
			if (value != null) {
				value = EscapeXmlValue(value);
			}
			// A missing parameter value, or a value for which AttributeHelper.SG holds against
			// "NULL", turns eq into null and ne into not-null. Example: eq with a null value
			// writes a condition with operator "null" and no value attribute. Other operators keep
			// the value unchanged.
			if ((value == null) || AttributeHelper.SG("NULL", value)) {
				if ("eq".Equals(fetchOperator)) {
					fetchOperator = "null";
				} else if ("ne".Equals(fetchOperator)) {
					fetchOperator = "not-null";
				}
			}
			// Values are paired with names by position when AttributeHelper.SI on IdSeparator
			// yields one element per name. Otherwise every name receives the same whole value. For
			// a two-part key, each part therefore gets its own piece of the value.
			if ((value != null) && (names.Length > 0) && (AttributeHelper.SI(value, CrmRequestBase.IdSeparator).Length == names.Length)) {
				conditionValues = AttributeHelper.SI(value, CrmRequestBase.IdSeparator);
			} else {
				for (int i = 0; i < conditionValues.Length; i++) {
					conditionValues[i] = value;
				}
			}
			for (int i = 0; i < names.Length; i++) {
				AppendFetchCondition(this.ToFetchAttributeName(names[i], dataTypes[i]), dataTypes[i], condition, indent, builder, fetchOperator, sqlOperator, resolvePicklists, values, parameters, conditionValues[i]);
			}
		}
		/// <summary>
		/// Writes one condition element. null and not-null write no value. in and not-in write one
		/// value child per list item, and nothing at all when the right side is not a ValueList.
		/// Every other operator gets a single value attribute after the datetime, picklist, LIKE
		/// and boolean adjustments.
		/// </summary>
		private void AppendFetchCondition(string attributeName, string dataType, ConditionNode condition, string indent, StringAccumulator builder, string fetchOperator, string sqlOperator, bool resolvePicklists, string values, ItemList<AliasValue> parameters, string value) {
			if (fetchOperator.Equals("null") || fetchOperator.Equals("not-null")) {
				builder.OC(indent + AttributeHelper.Sa("<condition attribute=\"{0}\" operator=\"{1}\"/>\r\n", new string[] { attributeName, fetchOperator }));
			} else if (fetchOperator.Equals("in") || fetchOperator.Equals("not-in")) {
				if (condition != null && condition.v != null) {
					if (condition.v is ValueList) {
						ValueList valueList = (ValueList) condition.v;
						builder.OC(indent + AttributeHelper.Sa("<condition attribute=\"{0}\" operator=\"{1}\">\r\n", new string[] { attributeName, fetchOperator }));
						for (int i = 0; i < valueList.r(); i++) {
							ValueItem item = valueList.L(i);
							builder.OC(indent + AttributeHelper.Sa("<value>{0}</value>\r\n", new string[] { EscapeXmlValue(item.B) }));
						}
						builder.OC(indent + "</condition>\r\n");
					}
				}
			} else {
				// Dates are formatted with a pattern that has no offset, and a literal "Z" is
				// appended to the result.
				if (dataType.ToLower().Equals("datetime")) {
					string format = "yyyy-MM-dd'T'HH:mm:ss";
					DateFormatter date = DateFormatter.x(value, false, true).n();
					value = date.i(format) + "Z";
				} else if (dataType.ToLower().Equals("picklist") && resolvePicklists) {
					value = CrmRequestBase.ResolvePicklistValue(attributeName, dataType, value, values, null);
				}
				// A single "%" at one end becomes a prefix or suffix test with the "%" removed.
				// Example: "abc%" gives begins-with "abc", and "%abc" gives ends-with "abc".
				// "%abc%" fails both position checks and stays like with its wildcards.
				if (sqlOperator.Equals("LIKE")) {
					if (value.StartsWith("%") && value.LastIndexOf("%") == 0) {
						fetchOperator = "ends-with";
						value = value.Replace("%", "");
					} else if (value.EndsWith("%") && value.IndexOf("%") == (value.Length - 1)) {
						fetchOperator = "begins-with";
						value = value.Replace("%", "");
					} else {
						fetchOperator = "like";
					}
				} else if (sqlOperator.Equals("NOT LIKE")) {
					if (value.StartsWith("%") && value.LastIndexOf("%") == 0) {
						fetchOperator = "not-end-with";
						value = value.Replace("%", "");
					} else if (value.EndsWith("%") && value.IndexOf("%") == (value.Length - 1)) {
						fetchOperator = "not-begin-with";
						value = value.Replace("%", "");
					} else {
						fetchOperator = "not-like";
					}
				}
				// Boolean values are sent as "1" or "0" according to ValueParser.ParseBool. This
				// dataType comparison is case-sensitive, unlike the datetime and picklist checks
				// above.
				if (dataType.Equals("boolean")) {
					value = ValueParser.ParseBool(value) ? "1" : "0";
				}
				builder.OC(indent + AttributeHelper.Sa("<condition attribute=\"{0}\" operator=\"{1}\" value=\"{2}\"/>\r\n", new string[] { attributeName, fetchOperator, value }));
			}
		}
		/// <summary>
		/// "&amp;" is replaced first; replacing it later would turn the entities written for the
		/// other characters into "&amp;amp;lt;" and the like. Example: a&lt;b &amp; "c" becomes
		/// a&amp;lt;b &amp;amp; &amp;quot;c&amp;quot;. Apostrophes are not replaced, and the
		/// callers place the result in double-quoted attributes or element text.
		/// </summary>
		private static string EscapeXmlValue(string value) {
			if (value == null) {
				return null;
			}
			return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
		}
		/// <summary>
		/// Lowercases the name. For lookup-style and party-list types it also cuts a trailing id,
		/// name or logical-name marker, so each variant refers to the same attribute. Example:
		/// "ParentCustomerId_Name" with type "Customer" becomes "parentcustomerid_name", and
		/// TextHelper.n then gets its length minus 5. A name with none of these endings is returned
		/// lowercased.
		/// </summary>
		private string ToFetchAttributeName(string name, string dataType) {
			string result = name.ToLower();
			dataType = dataType.ToLower();
			if (dataType.Equals("owner") || dataType.Equals("customer") || dataType.Equals("lookup")) {
				if (result.EndsWith("_id")) {
					result = TextHelper.n(result, 0, result.Length - 3);
				} else if (result.EndsWith("_name")) {
					result = TextHelper.n(result, 0, result.Length - 5);
				} else if (result.EndsWith("_logicalname")) {
					result = TextHelper.n(result, 0, result.Length - 12);
				}
			}
			if (dataType.Equals("partylist")) {
				if (result.EndsWith("_ids")) {
					result = TextHelper.n(result, 0, result.Length - 4);
				} else if (result.EndsWith("_names")) {
					result = TextHelper.n(result, 0, result.Length - 6);
				} else if (result.EndsWith("_logicalnames")) {
					result = TextHelper.n(result, 0, result.Length - 13);
				}
			}
			return result;
		}
		/// <summary>
		/// Walks And groups and removes each equality that TryAssignJoinCondition attaches to a
		/// join. The And node is rebuilt only when both sides survive, and null is returned when
		/// nothing is left. Example: "a.x = b.y AND a.z &gt; 5" attaches the first condition and
		/// returns the JI of the second alone. Or groups are not searched; they come back through
		/// JI whole.
		/// </summary>
		private FilterNode ExtractJoinConditions(FilterNode filter, KeyedMap<string, ItemList<AttributeContainer>> tables, ItemList<JoinEntry> joins) {
			if (filter == null) {
				return null;
			}
			if (filter is CompositeFilterNode) {
				CompositeFilterNode composite = (CompositeFilterNode) filter;
				if (composite.u == FilterOperator2.And) {
					FilterNode left = ExtractJoinConditions(composite.b, tables, joins);
					FilterNode right = ExtractJoinConditions(composite.k, tables, joins);
					if (left == null) {
						return right;
					}
					if (right == null) {
						return left;
					}
					return new CompositeFilterNode(FilterOperator2.And, left, right);
				}
				return filter.JI();
			}
			ConditionNode condition = (ConditionNode) filter;
			if (TryAssignJoinCondition(condition, tables, tableAliases, joins)) {
				return null;
			}
			return condition.JI();
		}
		/// <summary>
		/// Attaches an equality between columns of two known tables to the matching join entries.
		/// The right side must not be a parameter, that is, condition.v.F() must be false. Any
		/// other operator is ignored, and so is a side without a qualifier.
		/// </summary>
		private static bool TryAssignJoinCondition(ConditionNode condition, KeyedMap<string, ItemList<AttributeContainer>> tables, KeyedMap<string, string> aliases, ItemList<JoinEntry> joins) {
			bool assigned = false;
			string sqlOperator = condition.B.ToUpper();
			if (sqlOperator.Equals("=")) {
				if (!condition.v.F()) {
					string rightName = condition.v.B;
					int firstDot = rightName.IndexOf(".");
					int lastDot = rightName.LastIndexOf(".");
					// Each pass hands TextHelper.i the position just after the first dot and
					// repeats until the first and last dots coincide, so at most one qualifier is
					// kept.
					if (!(firstDot == -1 || lastDot == -1)) {
						while (firstDot != lastDot) {
							rightName = TextHelper.i(rightName, firstDot + 1);
							firstDot = rightName.IndexOf(".");
							lastDot = rightName.LastIndexOf(".");
						}
					}
					string leftName = condition.H.B;
					int leftDot = leftName.IndexOf(".");
					int rightDot = rightName.IndexOf(".");
					// Both qualifiers must start after position 0. After alias resolution, both
					// must name tables present in tables.
					if ((leftDot > 0) && (rightDot > 0)) {
						string leftTable = TextHelper.n(leftName, 0, leftDot);
						string rightTable = TextHelper.n(rightName, 0, rightDot);
						string resolvedLeft = ResolveTableAlias(leftTable, aliases);
						string resolvedRight = ResolveTableAlias(rightTable, aliases);
						ItemList<AttributeContainer> leftColumns = tables.x(resolvedLeft.ToLower());
						ItemList<AttributeContainer> rightColumns = tables.x(resolvedRight.ToLower());
						if (leftColumns != null && rightColumns != null) {
							using (ItemEnumerator<JoinEntry> joinItems = joins.p()) {
								while (joinItems.MoveNext()) {
									JoinEntry join = joinItems.Current;
									// Every join whose x equals either resolved table receives the
									// condition, not just the first. The condition object is
									// stored by reference on the join.
									if (resolvedLeft.Equals(join.x) || resolvedRight.Equals(join.x)) {
										join.a = condition;
										assigned = true;
									}
								}
							}
						}
					}
				}
			}
			return assigned;
		}
		/// <summary>
		/// Reverse lookup over aliases. It returns the first key whose mapped value passes
		/// TextHelper.V against table, in the order aliases.A() yields keys, or table itself when
		/// no key does.
		/// </summary>
		private static string ResolveTableAlias(string table, KeyedMap<string, string> aliases) {
			KeyEnumerator keys = aliases.A();
			while (keys.yC()) {
				string key = (string) keys.UZ();
				string value = aliases.x(key);
				if (TextHelper.V(value, table)) {
					return key;
				}
			}
			return table;
		}
		/// <summary>
		/// Marker names that ConvertMarker tests with TextHelper.V. Only the first three are
		/// returned by GetRequiredMarkers, and JOIN_QUERY is written directly in ConvertMarker
		/// rather than held in a field.
		/// </summary>
		private static string OrderByMarker = "MSCRMOrderBy";
		private static string SelectMarker = "MSCRMSelect";
		private static string QueryMarker = "MSCRMQuery";
		private static string FetchXmlMarker = "FetchXML";
		private static string JoinTypeMarker = "JoinType";
		private static string JoinCriteriaLeftMarker = "JOIN_CRITERIA_LEFT";
		private static string JoinCriteriaRightMarker = "JOIN_CRITERIA_RIGHT";
		private static string AggregateMarker = "AGGREGATE";
	}
}
