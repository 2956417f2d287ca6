/*
 * Turns a parsed query held in LookupOptions into the text of three OData query options, chosen by
 * the names ODataSelect, ODataOrderBy and ODataFilter. BuildOption asks BuildODataOption first and
 * falls back to the base class when the answer is null or empty. The first call that sees
 * options.Q.J() caches the OData version, the filter tree with pseudo-column comparisons removed,
 * the table name, the table aliases and the useidurl and useetags settings; later calls reuse
 * them. Filter text comes from AppendFilter walking the tree recursively. It maps each column to a
 * service path through the records in options.n, and it writes functions through ValidateFunction,
 * GetArgumentTypes and BuildFunction. Literals are formatted by type and OData version in
 * FormatLiteral.
 */
using System;

namespace ODataConnector {
	/// <summary>
	/// Holds per-instance state that BuildODataOption fills in, so one instance serves a single
	/// query across repeated BuildOption calls.
	/// </summary>
	internal class ODataQueryTranslator : QueryOptionsBase {
		/// <summary>
		/// Option names compared with the requested name through StringHelper.L in
		/// BuildODataOption; GetSupportedOptions advertises three of them.
		/// </summary>
		private static string ODataOrderBy = "ODataOrderBy";
		protected internal static string ODataSelect = "ODataSelect";
		private static string ODataExpand = "ODataExpand";
		private static string ODataFilter = "ODataFilter";
		/// <summary>
		/// A comparison whose left column matches one of these names through StringHelper.L is cut
		/// out of the filter by RemovePseudoColumns, and its right-hand text is kept in
		/// pseudoColumnValues.
		/// </summary>
		private static string[] PseudoColumns = new string[] {
			"Filter",
			"QueryOptions",
			"InlineColumns",
			"InlineData",
			"DirectUrl"
		};
		/// <summary>
		/// Filter tree used by the ODataFilter branch. It is set once from options.Q.J() after
		/// RemovePseudoColumns, or on every call from options.Q.Re().
		/// </summary>
		private FilterNode filter;
		/// <summary>
		/// Stays 3 unless the first record in options.n gives detected_odata_version; a value of 4
		/// or more switches GetArgumentTypes and FormatLiteral to their version 4 forms.
		/// </summary>
		private double odataVersion = 3;
		/// <summary>
		/// When true, a select column named etag in any case is left out; the order-by list skips
		/// id and etag whatever these flags say.
		/// </summary>
		private bool useEtags = true;
		/// <summary>
		/// When true, a select column named id in any case is left out of the select list.
		/// </summary>
		private bool useIdUrl = true;
		/// <summary>
		/// Set after the J()-based initialization so that later calls keep the cached filter, table
		/// and settings; this class never sets it back to false.
		/// </summary>
		private bool initialized = false;
		private string tableName = "";
		/// <summary>
		/// Replaced by options.Q.J().bdn at initialization; ToNavFieldName searches it to turn a
		/// table qualifier into its key.
		/// </summary>
		private KeyedRegistry<string, string> tableAliases = new KeyedRegistry<string, string>();
		/// <summary>
		/// Looked up by the lower-cased table name and passed as columnMap to the filter, function
		/// and column helpers.
		/// </summary>
		private KeyedRegistry<string, NameValueList> columnMaps = new KeyedRegistry<string, NameValueList>();
		/// <summary>
		/// Receives the column name and right-hand text of each pseudo-column comparison that
		/// RemovePseudoColumns drops.
		/// </summary>
		private KeyedRegistry<string, string> pseudoColumnValues = new KeyedRegistry<string, string>();

		public ODataQueryTranslator() {
		} // ODataQueryTranslator

		/// <summary>
		/// Adds the three OData option names to the list from the base class; ODataExpand is not
		/// among them.
		/// </summary>
		public override NameList<string> GetSupportedOptions() {
			NameList<string> options = base.GetSupportedOptions();
			options.Add(ODataOrderBy);
			options.Add(ODataSelect);
			options.Add(ODataFilter);
			return options;
		} // GetSupportedOptions

		/// <summary>
		/// The base option is used only when the OData builder returns null or empty text, so an
		/// OData option that yields nothing, such as a select with no matching columns, also falls
		/// through to base.BuildOption.
		/// </summary>
		public override string BuildOption(string name, LookupOptions options) {
			string value = BuildODataOption(name, options);
			if (value == null || value.Length == 0) {
				value = base.BuildOption(name, options);
			}
			return value;
		} // BuildOption

		/// <summary>
		/// Runs the one-time initialization if it is needed, then builds the text for a single
		/// option name; an unrecognised name gives an empty string, which BuildOption passes on to
		/// the base class.
		/// </summary>
		private string BuildODataOption(string name, LookupOptions options) {
			NameList<EntityRecord> columns = options.n;
			string result;
			// The J() branch runs its setup only once. The Re() branch overwrites tableName and
			// filter on every call and keeps any pseudo-column comparisons in the filter.
			if (options.Q != null && options.Q.J() != null) {
				if (!initialized) {
					// Only the first record in options.n supplies the version; with no records the
					// default of 3 stays.
					if (columns.X() > 0) {
						odataVersion = DelimitedListParser.L(columns.I(0).re("detected_odata_version"), 3d);
					}
					// Pseudo-column comparisons are removed here once; the same pass records their
					// values in pseudoColumnValues.
					filter = RemovePseudoColumns(options.Q.J().bdr);
					tableName = options.Q.J().bdp;
					tableAliases = options.Q.J().bdn;
					// A flag changes only when DelimitedListParser.yA returns false for the raw
					// setting from options.H; otherwise the default of true stays.
					if (!DelimitedListParser.yA(options.H.X("useidurl"))) {
						useIdUrl = DelimitedListParser.z(options.H.X("useidurl"), true);
					}
					if (!DelimitedListParser.yA(options.H.X("useetags"))) {
						useEtags = DelimitedListParser.z(options.H.X("useetags"), true);
					}
					initialized = true;
				}
			} else if (options.Q != null && options.Q.Re() != null) {
				tableName = options.Q.Re().bdp;
				filter = options.Q.Re().bdr;
			}

			if (StringHelper.L(name, ODataSelect)) {
				string select = "";
				// With no J() or no bdo list the select text stays empty, and BuildOption then
				// falls back to the base option.
				if (options.Q != null && options.Q.J() != null && options.Q.J().bdo != null) {
					// Keep track of which columns have already been selected so we don't wind up with duplicates
					ColumnNameSet selected = new ColumnNameSet();
					using (SequenceEnumerator<PropertyNode> nodes = options.Q.J().bdo.v()) {
						while (nodes.MoveNext()) {
							PropertyNode node = nodes.Current;
							// Nodes of kind NodeKind.bck are skipped. Nodes of kind
							// NodeKind.tormenex are expanded through CollectLeafNodes so that each
							// column inside them is weighed on its own.
							if (node.Y == NodeKind.bck) {
								continue;
							}
							ObjectList leaves = new ObjectList();
							if (node.Y == NodeKind.tormenex) {
								CollectLeafNodes(leaves, node);
							} else {
								leaves.Add(node);
							}
							for (int i = 0; i < leaves.I(); i++) {
								PropertyNode leaf = (PropertyNode)leaves.G(i);
								string columnName = leaf.a;
								// A leaf is kept only if its name is not yet in selected and,
								// while the matching flag is on, its lower-cased name is not id or
								// etag. For example, with useIdUrl true a column named ID is
								// dropped here.
								bool include = !selected.Contains(columnName)
									&& (!useIdUrl || !columnName.ToLower().Equals("id"))
									&& (!useEtags || !columnName.ToLower().Equals("etag"));
								if (!include) {
									continue;
								}
								string dataType = "";
								string internalName = "";
								// Scans for the first record whose ColumnName matches through
								// ColumnNameMatcher.F. If none matches, dataType stays empty and
								// the column is dropped below.
								using (SequenceEnumerator<EntityRecord> records = columns.v()) {
									while (records.MoveNext()) {
										EntityRecord record = records.Current;
										if (record.re("ColumnName") != null && ColumnNameMatcher.F(record.re("ColumnName"), columnName)) {
											string type = record.re("other:DataSourceDataType");
											// Added so as the map type is used to map the data type.
											if (DelimitedListParser.yA(type)) {
												type = ODataQueryBuilder.ToEdmType(record.re("systemdatatype"));
											}
											// When the type cannot be resolved, dataType stays
											// empty, but the break still ends the scan at this
											// first matching record.
											if (!DelimitedListParser.yA(type)) {
												dataType = type.ToLower();
												internalName = record.re("other:int_ColumnName");
												if (DelimitedListParser.yA(internalName)) {
													internalName = record.re("columnname");
												}
											}
											break;
										}
									}
								}
								// Only add this column if it's not an aggregate
								if (!dataType.Equals("") && !dataType.ToLower().Equals("aggregate")) {
									// For a dotted internal name, the piece StringHelper.n returns
									// from before the first dot is used instead. The second
									// duplicate check runs on that value, so two names that share
									// it add one entry.
									columnName = internalName;
									if (internalName.Contains(".")) {
										columnName = StringHelper.n(internalName, 0, internalName.IndexOf("."));
									}
									if (!selected.Contains(columnName)) {
										selected.Add(columnName);
										// Entries are joined by commas with no spaces, for example
										// Name,City.
										if (select != "") {
											select += ",";
										}
										select += columnName;
									}
								}
							}
						}
					}
				}
				result = select;
			} else if (StringHelper.L(name, ODataOrderBy)) {
				TextBuilder orderBy = new TextBuilder();
				// Order-by items come from options.Q.bed.x; if there are none, the result is
				// empty.
				if (options.Q != null && options.Q.bed != null && options.Q.bed.x != null) {
					using (SequenceEnumerator<OrderByItem> items = options.Q.bed.x.v()) {
						while (items.MoveNext()) {
							OrderByItem item = items.Current;
							string dataType = "";
							string internalName = "";
							using (SequenceEnumerator<EntityRecord> records = columns.v()) {
								while (records.MoveNext()) {
									EntityRecord record = records.Current;
									if (record.re("ColumnName") != null && ColumnNameMatcher.F(record.re("ColumnName"), item.G)) {
										dataType = record.re("other:DataSourceDataType");
										if (DelimitedListParser.yA(dataType)) {
											dataType = ODataQueryBuilder.ToEdmType(record.re("systemdatatype"));
										}
										dataType = dataType.ToLower();
										internalName = record.re("other:int_ColumnName");
										if (DelimitedListParser.yA(internalName)) {
											internalName = record.re("columnname");
										}
										break;
									}
								}
							}
							// Skips an item when no record matched, when its type is aggregate, or
							// when its source name is id or etag in any case, whatever useIdUrl
							// and useEtags say.
							if (dataType.Equals("") || dataType.Equals("aggregate") || item.G.ToLower().Equals("id") || item.G.ToLower().Equals("etag")) {
								continue;
							}
							string column;
							// A dotted internal name is rewritten as the StringHelper.n pieces on
							// each side of the first dot, joined by '/', to form a nested path.
							if (internalName.Contains(".")) {
								column = StringHelper.n(internalName, 0, internalName.IndexOf(".")) + "/" + StringHelper.n(internalName, internalName.IndexOf(".") + 1, internalName.Length);
							} else {
								column = internalName;
							}
							orderBy.rQ(column);
							// Any direction other than SortDirection.bbq appends " desc", so a
							// column Price sorted that way gives "Price desc".
							if (item.w != SortDirection.bbq) {
								orderBy.rQ(" desc");
							}
							// Each entry ends with a comma, and the check after the loop deals
							// with the last one, so two items give text such as "Name,Price desc".
							orderBy.rQ(",");
						}
					}
					// If the text ends with a comma, orderBy.J is called with the range of the
					// last character.
					if (orderBy.ToString().EndsWith(",")) {
						orderBy.J(orderBy.ToString().Length - 1, orderBy.ToString().Length);
					}
				}
				result = orderBy.ToString();
			} else if (StringHelper.L(name, ODataFilter)) {
				TextBuilder filterText = new TextBuilder();
				if (filter != null) {
					// The filter is rendered with the bdo property list for field-name mapping and
					// the column map found by lower-cased table name; a tree that renders nothing
					// gives an empty string.
					AppendFilter(filter, filterText, options.G, options, options.Q != null && options.Q.J() != null ? options.Q.J().bdo : null, columnMaps.P(tableName.ToLower()), tableName);
				}
				result = filterText.ToString();
			} else {
				result = "";
			}
			return result;
		} // BuildODataOption

		/// <summary>
		/// Walks function nodes of kind tormenex recursively and adds to leaves each node whose
		/// kind is the default NodeKind value. Other kinds are dropped, and arguments that are not
		/// PropertyNode are not visited. For example, f(a, g(b)), with a and b of the default kind,
		/// yields a and then b.
		/// </summary>
		protected internal void CollectLeafNodes(ObjectList leaves, PropertyNode node) {
			if (node.Y == NodeKind.tormenex) {
				FunctionNode function = (FunctionNode)node;
				for (int i = 0; i < function.Y.I(); i++) {
					if (function.Y.G(i) is PropertyNode) {
						CollectLeafNodes(leaves, (PropertyNode)function.Y.G(i));
					}
				}
			} else if (node.Y == default(NodeKind)) {
				leaves.Add(node);
			}
		} // CollectLeafNodes

		/// <summary>
		/// Maps a column that may be table-qualified to the form used for the service. The table
		/// part is replaced by the tableAliases key whose P value equals it, and the field part by
		/// the a of a selected node whose G equals it, keeping only what StringHelper.k returns
		/// after that name's last dot.
		/// </summary>
		private string ToNavFieldName(string column, NameList<PropertyNode> selectedNodes) {
			string result = "";
			string field = column;
			// The table part is handled only when the dot is past position 0, so a name that
			// starts with a dot is treated as a whole field.
			if (column.IndexOf('.') > 0) {
				string table = StringHelper.n(column, 0, column.IndexOf('.'));
				field = StringHelper.k(column, column.IndexOf('.') + 1);
				KeyEnumerator keys = tableAliases.I();
				// The scan stops either when an alias matches, in which case its key replaces the
				// table, or when a key equals the table, which then stays as written.
				while (keys.VQ()) {
					string key = (string)keys.VK();
					string alias = tableAliases.P(key);
					if (table.Equals(alias)) {
						table = key;
						break;
					}
					if (table.Equals(key)) {
						break;
					}
				}
				// The result keeps the dotted form table.field; AppendFilter later takes navTable
				// from the part before the last dot.
				result = table + ".";
			}
			using (SequenceEnumerator<PropertyNode> nodes = selectedNodes != null ? selectedNodes.v() : null) {
				// The loop does not stop at a match, so the last selected node whose G equals the
				// field decides the name.
				while (nodes != null && nodes.MoveNext()) {
					PropertyNode node = nodes.Current;
					// if valid we use the field name as required by NAV
					if (node.G.Equals(field)) {
						field = node.a;
						if (field.IndexOf('.') > 0) {
							field = StringHelper.k(field, field.LastIndexOf('.') + 1);
						}
					}
				}
			}
			result += field;
			return result;
		} // ToNavFieldName

		/// <summary>
		/// Returns true only when text was written. For a binary node, both sides are rendered
		/// first. If only one side of an AND produced text, that side is written alone without
		/// parentheses; under OR nothing is written, so no matching rows are lost. If neither did,
		/// nothing is written and false is returned.
		/// </summary>
		private bool AppendFilter(FilterNode node, TextBuilder output, NameList<ColumnMetadata> metadata, LookupOptions options, NameList<PropertyNode> selectedNodes, NameValueList columnMap, string table) {
			bool result = false;
			if (node is BinaryNode) {
				BinaryNode binary = (BinaryNode)node;
				TextBuilder left = new TextBuilder();
				// Each side is rendered into its own buffer so the result can be chosen once it is
				// known which sides produced text. When both sides render under the operator
				// written as "and", the output is "(" + left + " and " + right + ")", for example
				// "((A eq 1) and (B eq 2))".
				bool hasLeft = AppendFilter(binary.W, left, metadata, options, selectedNodes, columnMap, table);
				TextBuilder right = new TextBuilder();
				bool hasRight = AppendFilter(binary.a, right, metadata, options, selectedNodes, columnMap, table);
				if (hasLeft && hasRight) {
					output.rQ("(");
					output.rQ(left.ToString());
					output.rQ(" ");
					// An operator other than these two writes no keyword, so the left and right
					// text are separated only by one space.
					switch (binary.n) {
					case LogicalOperator.bbz:
						output.rQ("and ");
						break;
					case LogicalOperator.bcc:
						output.rQ("or ");
						break;
					}
					output.rQ(right.ToString());
					output.rQ(")");
					result = true;
				} else {
					TextBuilder single = null;
					if (hasLeft) {
						single = left;
					}
					if (hasRight) {
						single = right;
					}
					if (single != null && binary.n == LogicalOperator.bbz) {
						output.rQ(single.ToString());
						result = true;
					}
				}
			} else {
				bool isNullCheck = false;
				bool isLike = false;
				ComparisonNode comparison = (ComparisonNode)node;
				// The operator is upper-cased so that is, is not and like match in any case. =,
				// ==, <>, != and the four comparison symbols map to eq, ne, ge, le, lt and gt. IS
				// and IS NOT become eq and ne against null. LIKE keeps its original spelling in
				// odataOp so it can be rewritten later. Any other operator passes through
				// unchanged with isKnownOperator false, which blocks the column swap below.
				string op = comparison.o.ToUpper();
				string odataOp = "";
				bool isKnownOperator = true;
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
					odataOp = comparison.o;
				} else {
					odataOp = comparison.o;
					isKnownOperator = false;
				}
				// Convert to the NAV field name
				string column = ToNavFieldName(comparison.Y.E, selectedNodes);
				string valueColumn = comparison.T.E;
				string navTable = "";
				OperandKind valueKind = comparison.T.bee;
				OperandNode valueOperand = comparison.T;
				OperandKind columnKind = comparison.Y.bee;
				// When the left operand is of kind bmr, bme, bmh, bmw or bmn and the right one is
				// of kind bmt, the right side becomes the path and the comparison is mirrored: ge
				// and le swap, and gt and lt swap. eq, ne and LIKE read the same both ways and
				// stay as they are.
				if (columnKind == OperandKind.bmr || columnKind == OperandKind.bme || columnKind == OperandKind.bmh || columnKind == OperandKind.bmw || columnKind == OperandKind.bmn) {
					if (comparison.T.bee == OperandKind.bmt) {
						valueKind = comparison.Y.bee;
						valueOperand = comparison.Y;
						column = ToNavFieldName(comparison.T.E, selectedNodes);
						if (!odataOp.Equals("eq") && !odataOp.Equals("ne") && !op.Equals("LIKE")) {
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
				} else if (comparison.T.bee == OperandKind.bmt && columnKind == OperandKind.bmt && valueColumn.IndexOf('.') > 0) {
					valueColumn = ToNavFieldName(valueColumn, selectedNodes);
					if (isKnownOperator && comparison.beb == null && comparison.l == null && valueColumn.StartsWith(table + ".") && column.IndexOf('.') > 0 && !column.StartsWith(table + ".")) {
						string swap = column;
						column = valueColumn;
						valueColumn = swap;
						valueKind = comparison.Y.bee;
						valueOperand = comparison.Y;
						if (!odataOp.Equals("eq") && !odataOp.Equals("ne") && !op.Equals("LIKE")) {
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
					// A right side qualified with another table sets navTable to the
					// StringHelper.n piece before its last dot, which is then looked up in the
					// navtables list.
					if (comparison.beb == null && valueColumn.IndexOf('.') > 0 && !valueColumn.StartsWith(table + ".")) {
						navTable = StringHelper.n(valueColumn, 0, valueColumn.LastIndexOf('.'));
					}
				}

				NameList<EntityRecord> columns = options.n;
				string leftFunction = "";
				// Functions on either side are rendered first. BuildFunction throws for an unknown
				// name or too many arguments, and that aborts the whole filter.
				if (comparison.beb != null) {
					leftFunction = BuildFunction(new TextBuilder(), comparison.beb, options, metadata, columnMap);
				}
				string rightFunction = "";
				if (comparison.l != null) {
					rightFunction = BuildFunction(new TextBuilder(), comparison.l, options, metadata, columnMap);
				}
				// One-element arrays of empty strings, so the navigation lookup still has an entry
				// to compare when no record fills them.
				string[] navTables = new string[] { "" };
				string[] navCollections = new string[] { "" };
				string[] navTargets = new string[] { "" };
				string dataType = "";
				string internalName = "";
				string enumPrefix = "";
				bool isCollection = false;
				bool first = true;
				using (SequenceEnumerator<EntityRecord> records = columns.v()) {
					while (records.MoveNext()) {
						EntityRecord record = records.Current;
						// The first record whose ColumnName matches the resolved column supplies
						// the type, the collection flag, the enum prefix and the internal name.
						if (record.re("ColumnName") != null && ColumnNameMatcher.F(record.re("ColumnName"), column)) {
							dataType = record.re("other:DataSourceDataType");
							// Determine if field is a collection
							if (!DelimitedListParser.yA(record.re("other:iscollection"))) {
								isCollection = DelimitedListParser.z(record.re("other:iscollection"), false);
							}
							// When DelimitedListParser.yA returns false for the values entry,
							// enumPrefix is taken from the source type's text before ".Edm.". This
							// happens before any fallback type is chosen, and a non-empty prefix
							// makes FormatLiteral write prefix'value'.
							if (!DelimitedListParser.yA(record.re("values"))) {
								enumPrefix = StringHelper.n(dataType, 0, dataType.IndexOf(".Edm."));
							}
							// Added so as the map type is used to map the data type.
							if (DelimitedListParser.yA(dataType)) {
								dataType = ODataQueryBuilder.ToEdmType(record.re("systemdatatype"));
							}
							dataType = dataType.ToLower();
							internalName = record.re("other:int_ColumnName");
							if (DelimitedListParser.yA(internalName)) {
								internalName = record.re("columnname");
							}
							break;
						}
						// The navigation lists are read only from the first record in options.n,
						// and only when that record does not match the column, because a match
						// breaks out before this point.
						if (first) {
							navTables = DelimitedListParser.Wn(record.re("navtables"), ",");
							navTargets = DelimitedListParser.Wn(record.re("navtargets"), ",");
							navCollections = DelimitedListParser.Wn(record.re("naviscollection"), ",");
						}
						first = false;
					}
				}
				// Check for navigational property
				bool isNavCollection = false;
				// navTable is looked up in navtables by position; the entry at the same index in
				// navtargets replaces it, and naviscollection at that index picks the lambda form.
				// Collection columns skip this lookup.
				if (!isCollection && !DelimitedListParser.yA(navTable)) {
					for (int i = 0; i < navTables.Length; i++) {
						if (navTables[i].Equals(navTable)) {
							navTable = navTargets[i];
							isNavCollection = DelimitedListParser.z(navCollections[i], false);
							break;
						}
					}
				}
				// A column whose internal name starts with this prefix writes nothing and returns
				// false, so under an AND the other side stands alone.
				if (internalName.StartsWith("MelmeTro")) {
					return result;
				}

				// The value operand is formatted before the type checks. For an operand whose d()
				// is true the value comes from GetParameterValue; bmt operands become service
				// columns, the other listed kinds pass their text through, and bme becomes null.
				string literal = FormatOperand(valueOperand, metadata, options, columnMap);
				// Only a column with a resolved type that is not aggregate is written as a path
				// comparison. Failing that, function text is used if there is any; with neither,
				// the comparison is dropped by returning false.
				if (!dataType.Equals("") && !dataType.Equals("aggregate")) {
					string path = internalName;
					// For child objects, such as xxx/yyy eq zzz, have to use format containing "/"
					// That means converting something like 'column.subtable' to 'column/subtable'
					if (internalName.Contains(".")) {
						path = StringHelper.n(internalName, 0, internalName.IndexOf(".")) + "/" + StringHelper.n(internalName, internalName.IndexOf(".") + 1, internalName.Length);
						// For a nested path the data type is cut to start at its "edm." part so
						// that FormatLiteral can match it.
						dataType = StringHelper.n(dataType, dataType.IndexOf("edm."), dataType.Length);
					}
					// A collection column is written as a lambda over items named x. LIKE becomes
					// eq under any, with a single leading or trailing % removed from the value;
					// every other operator uses all. Only one side is trimmed, so %red% becomes
					// red%.
					if (isCollection) {
						string quantifier = "all";
						if (odataOp.ToUpper().Equals("LIKE")) {
							odataOp = "eq";
							if (literal.StartsWith("%")) {
								literal = StringHelper.k(literal, 1);
							} else if (literal.EndsWith("%")) {
								literal = StringHelper.n(literal, 0, literal.Length - 1);
							}
							quantifier = "any";
						}
						// Operands of kind bmt whose d() is false keep their column text; every
						// other value gets type-specific literal formatting.
						if (valueKind != OperandKind.bmt || valueOperand.d()) {
							literal = FormatLiteral(literal, dataType, enumPrefix);
						}
						output.rQ("(");
						output.rQ(path + "/" + quantifier + "(x: x");
						output.rQ(" " + odataOp + " ");
						if (isNullCheck) {
							output.rQ("null");
						} else {
							output.rQ(literal);
						}
						output.rQ("))");
					} else if (isNavCollection) {
						string quantifier = "all";
						if (odataOp.ToUpper().Equals("LIKE")) {
							odataOp = "eq";
							quantifier = "any";
						}
						output.rQ(navTable + "/" + quantifier + "(" + navTable + ": ");
						output.rQ(path);
						output.rQ(" " + odataOp + " ");
						if (isNullCheck) {
							output.rQ("null");
						} else {
							output.rQ(literal);
						}
						output.rQ(")");
					} else if (isLike) {
						// After single quotes are doubled, the LIKE pattern is chosen by where %
						// sits: %ab% gives (substringof('ab', Name) eq true), ab% gives
						// startswith, %ab gives endswith, and a pattern with no % gives an eq
						// comparison. The quotes are written here directly, not through
						// FormatLiteral.
						if (odataOp.ToUpper().Equals("LIKE")) {
							literal = EscapeSingleQuotes(literal);
							if (literal.StartsWith("%") && StringHelper.k(literal, 1).EndsWith("%")) {
								literal = StringHelper.n(literal, 1, literal.Length - 1);
								output.rQ("(substringof('" + literal + "', " + path + ") eq true)");
							} else if (literal.EndsWith("%")) {
								literal = StringHelper.n(literal, 0, literal.Length - 1);
								output.rQ("(startswith(" + path + ", '" + literal + "') eq true)");
							} else if (literal.StartsWith("%")) {
								literal = StringHelper.k(literal, 1);
								output.rQ("(endswith(" + path + ", '" + literal + "') eq true)");
							} else {
								output.rQ("(" + path + " eq '" + literal + "')");
							}
						}
					} else {
						// A plain comparison is written as (path op value), or as (path op null)
						// for IS and IS NOT. For example, a value 10 against an edm.double column
						// in version 3 gives (Price ge 10d).
						if (valueKind != OperandKind.bmt || valueOperand.d()) {
							literal = FormatLiteral(literal, dataType, enumPrefix);
						}
						output.rQ("(");
						output.rQ(path);
						output.rQ(" " + odataOp + " ");
						if (isNullCheck) {
							output.rQ("null");
						} else {
							output.rQ(literal);
						}
						output.rQ(")");
					}
					result = true;
				} else if (!leftFunction.Equals("") || !rightFunction.Equals("")) {
					if (odataOp.ToUpper().Equals("LIKE")) {
						odataOp = "eq";
					}
					// Parentheses and the operator are written only when DelimitedListParser.yA
					// returns false for odataOp; otherwise the function text is written alone.
					if (!DelimitedListParser.yA(odataOp)) {
						output.rQ("(");
					}
					if (!leftFunction.Equals("") && !rightFunction.Equals("")) {
						output.rQ(leftFunction + " " + odataOp + " " + rightFunction);
					} else if (!leftFunction.Equals("")) {
						dataType = GetReturnType(comparison.beb, options, columnMap);
						if (valueKind != OperandKind.bmt || valueOperand.d()) {
							literal = FormatLiteral(literal, dataType, "");
						}
						output.rQ(leftFunction);
						if (!DelimitedListParser.yA(odataOp)) {
							output.rQ(" " + odataOp + " " + literal);
						}
					} else {
						dataType = GetReturnType(comparison.l, options, columnMap);
						if (valueKind != OperandKind.bmt || valueOperand.d()) {
							literal = FormatLiteral(literal, dataType, "");
						}
						output.rQ(rightFunction);
						if (!DelimitedListParser.yA(odataOp)) {
							output.rQ(" " + odataOp + " " + literal);
						}
					}
					if (!DelimitedListParser.yA(odataOp)) {
						output.rQ(")");
					}
					result = true;
				} else {
					result = false;
				}
			}
			return result;
		} // AppendFilter

		/// <summary>
		/// Every caller gets the same options.n list, whatever column it passes.
		/// </summary>
		private NameList<EntityRecord> GetColumns(LookupOptions options, string column) {
			return options.n;
		} // GetColumns

		/// <summary>
		/// Kinds not listed here give an empty string.
		/// </summary>
		private string FormatOperand(OperandNode operand, NameList<ColumnMetadata> metadata, LookupOptions options, NameValueList columnMap) {
			string value = "";
			if (operand.d()) {
				value = GetParameterValue(operand, metadata);
			} else if (operand.bee == OperandKind.bmt) {
				value = ToServiceColumn(operand.E, GetColumns(options, operand.E), columnMap);
			} else if (operand.bee == OperandKind.bmw || operand.bee == OperandKind.bmr || operand.bee == OperandKind.bmh || operand.bee == OperandKind.bmn) {
				value = operand.E;
			} else if (operand.bee == OperandKind.bme) {
				value = "null";
			}
			return value;
		} // FormatOperand

		/// <summary>
		/// Writes name(arg, ...) into text, with the name lower-cased. Nested functions are
		/// rendered recursively, property arguments become service column paths, and other operands
		/// are formatted as literals of the type GetArgumentTypes gives for their position. For
		/// example, substring(Name, 1, 3) has edm.int slots for 1 and 3, and FormatLiteral leaves
		/// those values unchanged.
		/// </summary>
		private string BuildFunction(TextBuilder text, FunctionNode function, LookupOptions options, NameList<ColumnMetadata> metadata, NameValueList columnMap) {
			ValidateFunction(function.a);
			string name = function.a;
			string[] argumentTypes = GetArgumentTypes(function);
			// Functions not listed in GetArgumentTypes have zero slots, so any argument makes them
			// fail here. Functions such as isof and cast have two slots.
			if (function.Y.I() > argumentTypes.Length) {
				string title = "SQL Exception";
				string message = "The function {0} has too many inputs. Input a maximum of {1} inputs.";
				object[] arguments = new object[2];
				arguments[0] = function.a;
				arguments[1] = argumentTypes.Length;
				// The count check throws before anything is written to text.
				throw ErrorFactory.J(title, message, arguments);
			}
			text.rQ(name.ToLower() + "(");
			for (int i = 0; i < function.Y.I(); i++) {
				if (i > 0) {
					text.rQ(", ");
				}
				// An argument of any other type writes nothing, yet it still gets the separating
				// comma above.
				if (function.Y.G(i) is FunctionNode) {
					text.rQ(BuildFunction(new TextBuilder(), (FunctionNode)function.Y.G(i), options, metadata, columnMap));
				} else if (function.Y.G(i) is PropertyNode) {
					string argumentColumn = ((PropertyNode)function.Y.G(i)).a;
					text.rQ(ToServiceColumn(argumentColumn, GetColumns(options, argumentColumn), columnMap));
				} else if (function.Y.G(i) is OperandNode) {
					OperandNode operand = (OperandNode)function.Y.G(i);
					string value;
					if (operand.d()) {
						value = GetParameterValue(operand, metadata);
					} else {
						value = operand.E;
					}
					// argumentTypes[i] is always in range here, because the count check caps the
					// arguments at the number of slots.
					text.rQ(FormatLiteral(value, argumentTypes[i], ""));
				}
			}
			text.rQ(")");
			return text.ToString();
		} // BuildFunction

		/// <summary>
		/// Checks the lower-cased name against a fixed list and throws with that name in the
		/// message when it is missing. now, mindatetime and maxdatetime pass this check but have no
		/// slots in GetArgumentTypes, so they work only without arguments.
		/// </summary>
		private static void ValidateFunction(string name) {
			name = name.ToLower();
			if (!(name.Equals("substring") || name.Equals("endswith") || name.Equals("startswith") || name.Equals("isof") || name.Equals("length") || name.Equals("indexof") || name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("replace") || name.Equals("substringof") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("concat") || name.Equals("round") || name.Equals("floor") || name.Equals("ceiling") || name.Equals("fractionalseconds") || name.Equals("totaloffsetminutes") || name.Equals("date") || name.Equals("now") || name.Equals("mindatetime") || name.Equals("maxdatetime") || name.Equals("cast") || name.Equals("geo.distance") || name.Equals("geo.length") || name.Equals("geo.intersects") || name.Equals("totalseconds") || name.Equals("time") || name.Equals("contains"))) {
				string title = "SQL Exception";
				string message = "The function {0} is not a recognized OData function.";
				object[] arguments = new object[1];
				arguments[0] = name;
				throw ErrorFactory.J(title, message, arguments);
			}
		} // ValidateFunction

		/// <summary>
		/// Returns the internal name of the first matching record, or its columnname as a fallback,
		/// with the StringHelper.n pieces around the first dot joined by '/'. The input comes back
		/// unchanged when no record matches.
		/// </summary>
		private string ToServiceColumn(string column, NameList<EntityRecord> columns, NameValueList columnMap) {
			using (SequenceEnumerator<EntityRecord> records = columns.v()) {
				while (records.MoveNext()) {
					EntityRecord record = records.Current;
					if (record.re("ColumnName") != null && ColumnNameMatcher.F(record.re("ColumnName"), column)) {
						column = record.re("other:int_ColumnName");
						if (DelimitedListParser.yA(column)) {
							column = record.re("columnname");
						}
						// For child objects, such as xxx/yyy eq zzz, have to use format containing "/"
						// That means converting something like 'column.subtable' to 'column/subtable'
						if (column.Contains(".")) {
							column = StringHelper.n(column, 0, column.IndexOf(".")) + "/" + StringHelper.n(column, column.IndexOf(".") + 1, column.Length);
						}
						break;
					}
				}
			}
			return column;
		} // ToServiceColumn

		/// <summary>
		/// Returns an empty string unless d() is true, metadata is given, and MetadataLookup.G
		/// finds an entry whose m is not null; that value is turned into text by string
		/// concatenation.
		/// </summary>
		private static string GetParameterValue(OperandNode operand, NameList<ColumnMetadata> metadata) {
			string value = "";
			if (operand.d() && metadata != null) {
				ColumnMetadata parameter = MetadataLookup.G(metadata, operand.E);
				if (parameter != null && parameter.m != null) {
					value = "" + parameter.m;
				}
			}
			return value;
		} // GetParameterValue

		/// <summary>
		/// The column is converted to its service form first, and the search matches that form. The
		/// result is the lower-cased source type or the type derived from systemdatatype, or an
		/// empty string when nothing matches.
		/// </summary>
		private string GetColumnType(string column, NameList<EntityRecord> columns, NameValueList columnMap) {
			column = ToServiceColumn(column, columns, columnMap);
			string dataType = "";
			using (SequenceEnumerator<EntityRecord> records = columns.v()) {
				while (records.MoveNext()) {
					EntityRecord record = records.Current;
					if (record.re("ColumnName") != null && ColumnNameMatcher.F(record.re("ColumnName"), column)) {
						dataType = record.re("other:DataSourceDataType");
						if (DelimitedListParser.yA(dataType)) {
							dataType = ODataQueryBuilder.ToEdmType(record.re("systemdatatype"));
						}
						dataType = dataType.ToLower();
						break;
					}
				}
			}
			return dataType;
		} // GetColumnType

		/// <summary>
		/// Gives one slot type per argument position, and the array length is the most arguments
		/// BuildFunction allows; replace has three string slots, so a fourth argument throws.
		/// Date-part functions take edm.datetimeoffset from version 4 on and edm.datetime before
		/// it. The expression and type slots match no case in FormatLiteral, so their values pass
		/// through unchanged.
		/// </summary>
		private string[] GetArgumentTypes(FunctionNode function) {
			string[] types = new string[0];
			string name = function.a.ToLower();
			if (name.Equals("length") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim")) {
				types = new string[] { "edm.string" };
			} else if (name.Equals("substringof") || name.Equals("startswith") || name.Equals("indexof") || name.Equals("endswith") || name.Equals("contains") || name.Equals("concat")) {
				types = new string[] { "edm.string", "edm.string" };
			} else if (name.Equals("replace")) {
				types = new string[] { "edm.string", "edm.string", "edm.string" };
			} else if (name.Equals("substring")) {
				types = new string[] { "edm.string", "edm.int", "edm.int" };
			} else if (name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("fractionalseconds") || name.Equals("totaloffsetminutes") || name.Equals("date") || name.Equals("time")) {
				if (odataVersion >= 4) {
					types = new string[] { "edm.datetimeoffset" };
				} else {
					types = new string[] { "edm.datetime" };
				}
			} else if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling")) {
				types = new string[] { "edm.double" };
			} else if (name.Equals("isof") || name.Equals("cast")) {
				types = new string[] { "expression", "type" };
			} else if (name.Equals("totalseconds")) {
				types = new string[] { "edm.duration" };
			} else if (name.Equals("geo.distance") || name.Equals("geo.intersects")) {
				types = new string[] { "edm.geometrypoint", "edm.geometrypoint" };
			} else if (name.Equals("geo.length")) {
				types = new string[] { "edm.geometrylinestring" };
			}
			return types;
		} // GetArgumentTypes

		/// <summary>
		/// Names that are not listed default to edm.string. round, floor and ceiling take the type
		/// of a property in the first argument, but use edm.double unless that type is edm.double
		/// or edm.decimal. An edm.int32 column therefore gives edm.double, and in version 3 the
		/// literal gets a d suffix.
		/// </summary>
		private string GetReturnType(FunctionNode function, LookupOptions options, NameValueList columnMap) {
			string name = function.a.ToLower();
			string type = "edm.string";
			if (name.Equals("substringof") || name.Equals("endswith") || name.Equals("startswith") || name.Equals("isof") || name.Equals("contains") || name.Equals("geo.intersects")) {
				type = "edm.boolean";
			} else if (name.Equals("length") || name.Equals("indexof") || name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("totaloffsetminutes")) {
				type = "edm.int";
			} else if (name.Equals("replace") || name.Equals("substring") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("concat")) {
				type = "edm.string";
			} else if (name.Equals("totalseconds") || name.Equals("fractionalseconds")) {
				type = "edm.decimal";
			} else if (name.Equals("geo.distance") || name.Equals("geo.length")) {
				type = "edm.double";
			} else if (name.Equals("date")) {
				type = "edm.date";
			} else if (name.Equals("now") || name.Equals("maxdatetime") || name.Equals("mindatetime")) {
				type = "edm.datetimeoffset";
			} else if (name.Equals("time")) {
				type = "edm.timeofday";
			} else if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling")) {
				if (function.Y.I() > 0 && function.Y.G(0) is PropertyNode) {
					string argumentColumn = ((PropertyNode)function.Y.G(0)).a;
					type = GetColumnType(argumentColumn, GetColumns(options, argumentColumn), columnMap);
				}
				if (!(type.Equals("edm.double") || type.Equals("edm.decimal"))) {
					type = "edm.double";
				}
			}
			return type;
		} // GetReturnType

		/// <summary>
		/// Doubles each single quote, as OData string literals require, so O'Neil becomes O''Neil.
		/// </summary>
		private static string EscapeSingleQuotes(string value) {
			return value == null ? null : value.Replace("'", "''");
		} // EscapeSingleQuotes

		/// <summary>
		/// A non-empty enumPrefix takes precedence over any type. From version 4 on, date and time
		/// values go through DelimitedListParser.Qs with the format string and are written without
		/// quotes, while binary, duration and string values get their quoted forms. Before version
		/// 4, dates and times are wrapped as datetime'...', datetimeoffset'...' or time'...', and
		/// numbers get suffixes: 5 as edm.int64 becomes 5l, and as edm.decimal becomes 5m. Other
		/// types are returned unchanged.
		/// </summary>
		private string FormatLiteral(string value, string type, string enumPrefix) {
			string format;
			if (!DelimitedListParser.yA(enumPrefix)) {
				value = enumPrefix + "'" + EscapeSingleQuotes(value) + "'";
			} else if (odataVersion >= 4) {
				if (type.Equals("edm.date")) {
					format = "yyyy-MM-dd";
					value = DelimitedListParser.Qs(value, "", format);
				} else if (type.Equals("edm.datetimeoffset")) {
					format = "yyyy-MM-dd'T'HH:mm:sszzz";
					value = DelimitedListParser.Qs(value, "", format);
				} else if (type.Equals("edm.timeofday")) {
					format = "HH:mm:ss";
					value = DelimitedListParser.Qs(value, "", format);
				} else if (type.Equals("edm.binary")) {
					value = "binary'" + value + "'";
				} else if (type.Equals("edm.duration")) {
					value = "duration'" + value + "'";
				} else if (type.Equals("edm.string")) {
					value = "'" + EscapeSingleQuotes(value) + "'";
				}
			} else {
				if (type.Equals("edm.datetime")) {
					format = "yyyy-MM-dd'T'HH:mm:ss";
					value = "datetime'" + DelimitedListParser.Qs(value, "", format) + "'";
				} else if (type.Equals("edm.datetimeoffset")) {
					format = "yyyy-MM-dd'T'HH:mm:sszzz";
					value = "datetimeoffset'" + DelimitedListParser.Qs(value, "", format) + "'";
				} else if (type.Equals("edm.time")) {
					format = "HH:mm:ss";
					value = "time'" + DelimitedListParser.Qs(value, "", format) + "'";
				} else if (type.Equals("edm.guid")) {
					value = "guid'" + value + "'";
				} else if (type.Equals("edm.int64")) {
					value += "l";
				} else if (type.Equals("edm.decimal")) {
					value += "m";
				} else if (type.Equals("edm.double")) {
					value += "d";
				} else if (type.Equals("edm.single") || type.Equals("edm.float")) {
					value += "f";
				} else if (type.Equals("edm.binary")) {
					value = "binary'" + value + "'";
				} else if (type.Equals("edm.string")) {
					value = "'" + EscapeSingleQuotes(value) + "'";
				}
			}
			return value;
		} // FormatLiteral

		/// <summary>
		/// Rebuilds the filter without pseudo-column comparisons. Only AND nodes are recursed into:
		/// an AND that loses one side collapses to the other side, or to null if both go. For
		/// example, Filter = x AND Price &gt; 5 leaves only Price &gt; 5 and records x under
		/// Filter. Any other binary node is returned through node.AY() without its children being
		/// checked.
		/// </summary>
		private FilterNode RemovePseudoColumns(FilterNode node) {
			FilterNode result;
			if (node == null) {
				result = null;
			} else if (node is BinaryNode) {
				BinaryNode binary = (BinaryNode)node;
				if (binary.n == LogicalOperator.bbz) {
					FilterNode left = RemovePseudoColumns(binary.W);
					FilterNode right = RemovePseudoColumns(binary.a);
					if (left == null) {
						result = right;
					} else if (right == null) {
						result = left;
					} else {
						result = new BinaryNode(LogicalOperator.bbz, left, right);
					}
				} else {
					result = node.AY();
				}
			} else {
				ComparisonNode comparison = (ComparisonNode)node;
				string column = comparison.Y.E;
				for (int i = 0; i < PseudoColumns.Length; i++) {
					if (StringHelper.L(column, PseudoColumns[i])) {
						// The value is recorded under the column name as written in the query,
						// before the comparison is dropped from the tree.
						pseudoColumnValues.C(column, comparison.T.E);
						return null;
					}
				}
				result = comparison.AY();
			}
			return result;
		} // RemovePseudoColumns

	} // ODataQueryTranslator

} // ODataConnector
