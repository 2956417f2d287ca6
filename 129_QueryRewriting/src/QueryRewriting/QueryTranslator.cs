/*
 * Turns the column vertexes attached to a set of tables into SELECT text for a source server.
 * GetRootItems builds the vertex lists once and caches them: it climbs from each table's column
 * items to their topmost nodes and sorts those roots into a head chain, a tail chain, grouped
 * lists and ordered base nodes. AssignColumnLabels then gathers every column item into the shared
 * columns list. InitializeContext creates the resolver, so every method that calls resolver
 * depends on it having run. ApplyColumnRules binds column items to source columns, TranslateQuery
 * assembles SELECT ... FROM text per source and BuildResult turns it into commands, and
 * TransformPivot rewrites PIVOT and UNPIVOT sources into nested grouped builders.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
	internal class QueryTranslator : IQueryTranslator {

		#region field members
		/// <summary>
		/// Property key that MarkImplicitColumn writes with the value "yes" onto the columns that
		/// GetSelectColumns picks automatically.
		/// </summary>
		public static string ImplicitItemName = "implicit_item";

		/// <summary>
		/// Set by SetTables and read only by GetRootItems, so it must be set before rootItems is
		/// first built.
		/// </summary>
		private SortedMap<string, Table> tables;
		private bool skipValidation = false;
		/// <summary>
		/// Null until GetRootItems first runs; after that the cached list is returned, so later
		/// SetTables calls do not rebuild it.
		/// </summary>
		private CacheList<QueryNode> rootItems; //List of base vertexes
		/// <summary>
		/// Number of ordered base nodes whose vS(), vE() and vD() are all false. AssignColumnLabels
		/// treats root indexes below it as the ones whose names are recorded, and ApplyColumnRules
		/// raises it by the extra items each star expansion adds.
		/// </summary>
		private int regularSourceCount = 0;
		/// <summary>
		/// Empty until GetRootItems finds a head root; it then holds that root at index 0, followed
		/// by its flattened leaves. tailItems has the same layout.
		/// </summary>
		private CacheList<QueryNode> headItems = new CacheList<QueryNode>();
		private CacheList<QueryNode> tailItems = new CacheList<QueryNode>();
		/// <summary>
		/// GetRootItems appends one list per grouped node. Because rootItems is cached, this
		/// happens only on the first build.
		/// </summary>
		private CacheList<CacheList<QueryNode>> groupedItems = new CacheList<CacheList<QueryNode>>();
		/// <summary>
		/// Only when this is true can GetRootItems classify a root as the tail root.
		/// </summary>
		private bool useServerIdentifiers = false;
		private QueryContext2 context;
		/// <summary>
		/// Source lists keyed by stage. InitializeContext and Validate read stage 0, so
		/// SetSourceList(0, ...) has to come first.
		/// </summary>
		private KeyedMap<int, CacheList<SqlTable>> sourceLists = new KeyedMap<int, CacheList<SqlTable>>();
		/// <summary>
		/// Assigned only by InitializeContext; every forwarding method below dereferences it.
		/// </summary>
		private SourceResolver resolver;
		/// <summary>
		/// Rebuilt wholesale by AssignColumnLabels. FilterColumnsByOwner and UpdateColumnAliases
		/// scan it.
		/// </summary>
		private CacheList<ColumnItem> columns; //List of all model graph column vertexes
		/// <summary>
		/// Filled by UpdateColumnAliases and consulted by MatchColumns before the item's own ij()
		/// name, so renamed outputs still find their source columns.
		/// </summary>
		private KeyedMap<ColumnItem, string> columnAliases = new KeyedMap<ColumnItem, string>(); //Output column realias table
		/// <summary>
		/// Set through SetSelectList. Star expansion skips any source column whose fE() equals one
		/// of these aliases.
		/// </summary>
		private ItemList<ColumnReference2> selectList;
		private CacheList<ExtraSource> additionalSources;
		/// <summary>
		/// ApplyColumnRules also binds the d() members of every translator stored here.
		/// </summary>
		private KeyedMap<JobHandle, SubqueryTranslator> subqueryTranslators = new KeyedMap<JobHandle, SubqueryTranslator>();
		/// <summary>
		/// Loaded by LoadMergeSetting and ORed into the ordered flag of every TranslationResult
		/// that BuildResult creates.
		/// </summary>
		private bool mergeSetting;
		private int paramIndex = 0;
		private int nestingLevel = 0;
		#endregion

		#region constructor
		/// <summary>
		/// Stores only the context; the other state comes from setters or is built lazily by
		/// GetRootItems and InitializeContext.
		/// </summary>
		public QueryTranslator(QueryContext2 queryContext){
			context = queryContext;
		}
		#endregion

		#region private methods
		//Collect the column vertexes of the model graphs and mark duplicated ones
		private void AssignColumnLabels(bool markDuplicates){
			CacheList<ColumnItem> allColumns = new CacheList<ColumnItem>();
			// Both uses of seenNames sit inside markDuplicates branches, so the null value is
			// never touched.
			HashSet<string> seenNames = markDuplicates ? new HashSet<string>() : null;

			// Root position decides the role: roots below regularSourceCount record their keys,
			// and later roots are checked against keys recorded by those earlier ones.
			int index = 0;
			Cursor<QueryNode> nodes = rootItems.H();
			try {
				while (nodes.MoveNext()) {
					QueryNode node = nodes.get_Current();
					CacheList<ColumnItem> nodeColumns = CollectColumns(node);
					allColumns.d((ICollection<ColumnItem>)nodeColumns);
					if (markDuplicates) {
						Cursor<ColumnItem> items = nodeColumns.H();
						try {
							while (items.MoveNext()) {
								ColumnItem item = items.get_Current();
								Expression expression = item.iC();
								if (expression is ColumnReference2) {
									// Owner V() joined to the item's ij(), lowercased so the
									// comparison ignores case; for example "Orders" and "Id" give
									// "ordersid".
									string key = string.Concat(item.iK().V(), item.ij());
									key = key.ToLower();
									if (index < regularSourceCount) {
										seenNames.Add(key);
									} else if (object.ReferenceEquals(context.MU().A(expression), ObjectKinds.o) && !seenNames.Contains(key)) {
										// Reached only for a later root whose expression maps to
										// ObjectKinds.o through context.MU() and whose key no
										// regular root recorded.
										item.fR(true);
									}
								}
							}
						} finally {
							if (items != null) {
								((IDisposable)items).Dispose();
							}
						}
					}
					index++;
				}
			} finally {
				if (nodes != null) {
					((IDisposable)nodes).Dispose();
				}
			}

			// Only the first node of headItems and of tailItems is visited. That node is the chain
			// root GetRootItems inserted at index 0, and CollectColumns descends through all its
			// children from there.
			CacheList<ColumnItem> chainColumns = new CacheList<ColumnItem>();
			nodes = headItems.H();
			try {
				if (nodes.MoveNext()) {
					chainColumns.d((ICollection<ColumnItem>)CollectColumns(nodes.get_Current()));
				}
			} finally {
				if (nodes != null) {
					((IDisposable)nodes).Dispose();
				}
			}
			nodes = tailItems.H();
			try {
				if (nodes.MoveNext()) {
					chainColumns.d((ICollection<ColumnItem>)CollectColumns(nodes.get_Current()));
				}
			} finally {
				if (nodes != null) {
					((IDisposable)nodes).Dispose();
				}
			}
			// Appended after the root columns, so columns holds root columns first, then head
			// columns, then tail columns.
			Cursor<ColumnItem> chainCursor = chainColumns.H();
			try {
				while (chainCursor.MoveNext()) {
					allColumns.Add(chainCursor.get_Current());
				}
			} finally {
				if (chainCursor != null) {
					((IDisposable)chainCursor).Dispose();
				}
			}
			// A second pass calls BC(context) on every collected column whose fZ() is true, except
			// ProcedureNode instances.
			chainCursor = allColumns.H();
			try {
				while (chainCursor.MoveNext()) {
					ColumnItem column = chainCursor.get_Current();
					if (column.fZ() && !(column is ProcedureNode)) {
						column.BC(context);
					}
				}
			} finally {
				if (chainCursor != null) {
					((IDisposable)chainCursor).Dispose();
				}
			}

			// Replaces the shared list entirely, which is why ApplyColumnRules calls this again
			// after expansions so the list includes the new copies.
			columns = allColumns;
		}

		/// <summary>
		/// Depth-first flattening into leaves: WrapperNode2 nodes are kept whole without
		/// descending, and nodes with null or empty fh() count as leaves. For example, A with
		/// children [B(C, D), E] yields [C, D, E].
		/// </summary>
		private CacheList<QueryNode> FlattenSources(CacheList<QuerySource> sources){
			CacheList<QueryNode> result = new CacheList<QueryNode>();
			Cursor<QuerySource> cursor = sources.H();
			try {
				while (cursor.MoveNext()) {
					QueryNode source = cursor.get_Current();
					if (source is WrapperNode2) {
						result.Add(source);
					} else {
						CacheList<QuerySource> children = source.fh();
						if (children == null || children.Yq() == 0) {
							result.Add(source);
						} else {
							result.d((ICollection<QueryNode>)FlattenSources(children));
						}
					}
				}
			} finally {
				if (cursor != null) {
					((IDisposable)cursor).Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Follows fC() links until they return null; the answer depends only on whether that
		/// topmost node is a TableNode.
		/// </summary>
		private bool IsRootedInTable(QueryNode node){
			while (node.fC() != null) {
				node = node.fC();
			}
			return node is TableNode;
		}

		/// <summary>
		/// Returns false when no select list has been set; names are compared with NameHelper.O.
		/// </summary>
		private bool IsSelectListAlias(string name) {
			if (selectList != null) {
				ItemEnumerator<ColumnReference2> cursor = selectList.H();
				try {
					while (cursor.MoveNext()) {
						ColumnReference2 column = cursor.get_Current();
						if (NameHelper.O(name, column.GetAlias())) {
							return true;
						}
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}
			}
			return false;
		}

		//Find expression matches in input arguments
		private CacheList<ColumnItem> MatchColumns(bool maskInternal, bool qualified, KeyedMap<string, CacheList<Column>> columnsByName, Column[] sourceColumns, QueryNode node, SqlTable table, int offset)	{
			// Children are processed first. Each child's star expansion is handed to
			// node.qR(child, item) one item at a time and then discarded, so an expansion reaches
			// only its direct parent.
			CacheList<QuerySource> children = node.fh();
			CacheList<ColumnItem> expanded = null;
			if (children != null) {
				Cursor<QuerySource> childCursor = children.H();
				try {
					while (childCursor.MoveNext()) {
						QuerySource child = childCursor.get_Current();
						expanded = MatchColumns(maskInternal, qualified, columnsByName, sourceColumns, child, table, offset);
						if (expanded != null) {
							Cursor<ColumnItem> itemCursor = expanded.H();
							try {
								while (itemCursor.MoveNext()) {
									node.qR(child, itemCursor.get_Current());
								}
							} finally {
								if (itemCursor != null) {
									((IDisposable)itemCursor).Dispose();
								}
							}
							expanded = null;
						}
					}
				} finally {
					if (childCursor != null) {
						((IDisposable)childCursor).Dispose();
					}
				}
			}

			// Only ColumnItem nodes are bound here; any other node returns null after its children
			// are handled.
			if (node is ColumnItem) {
				ColumnItem item = (ColumnItem)node;
				// Items rooted in a TableNode compare owner and table by V(); all others compare
				// by A(). A mismatch returns null, and ApplyColumnRules then tries the next table.
				bool rooted = IsRootedInTable(node);
				string itemTable = rooted ? item.iK().V() : item.iK().A();
				string tableName = rooted ? table.V() : table.A();
				if (!NameHelper.O(itemTable, tableName)) {
					return null;
				}

				bool matched = false;
				// A "*" item is expanded into one copy per source column that passes the filters
				// below, so the returned list may be empty.
				if (NameHelper.O(item.ij(), "*")) {
					expanded = new CacheList<ColumnItem>();
					matched = true;

					// When context MK().u() is set, the first column for each lowercased fE()+fS()
					// pair wins and later duplicates are skipped.
					bool removeDuplicates = GetContext().MK().u();
					HashSet<string> seen = removeDuplicates ? new HashSet<string>() : null;
					foreach (Column column in sourceColumns) {
						// A qualified star keeps only columns whose fS() equals this table's
						// alias.
						if (qualified && !NameHelper.O(column.fS(), table.A())) {
							continue;
						}
						if (IsSelectListAlias(column.fE())) {
							continue;
						}
						if (removeDuplicates) {
							string key = string.Concat(column.fE(), column.fS());
							key = key.ToLower();
							if (seen.Contains(key)) {
								continue;
							}
							seen.Add(key);
						}

						ColumnItem copy = item.UD();
						expanded.Add(copy);
						// The position is offset by the caller's column offset; for example offset
						// 3 and column.d() 2 give 5.
						int position = offset + column.d();
						copy.qC(position, MaskColumn(maskInternal, column, table.A()));
					}
				} else {
					Column found = null;
					// Items with vU() first look for a column whose fE() equals vN(); the name
					// lookup below runs only if that search finds nothing.
					if (item.vU()) {
						foreach (Column column in sourceColumns) {
							if (NameHelper.O(column.fE(), item.vN())) {
								found = column;
								break;
							}
						}
					}
					if (found == null) {
						// Lookup key: the realiased name if UpdateColumnAliases recorded one,
						// otherwise ij(); when qualified, "::" and the owner alias are added, and
						// the whole key is lowercased. For example "Price" owned by "p" becomes
						// "price::p", so columnsByName keys must use the same form.
						string name = columnAliases.ContainsKey(item) ? columnAliases.c(item) : item.ij();
						string key = qualified ? string.Concat(name, "::", item.iK().A()) : name;
						key = key.ToLower();
						if (columnsByName.ContainsKey(key)) {
							CacheList<Column> candidates = columnsByName.c(key);
							// With several candidates, QueryHelpers.m is called with the first
							// candidate's fE() and a null table before the first candidate is
							// taken.
							if (candidates.Yq() > 1) {
								QueryHelpers.m(candidates.ai(0).fE(), (SqlTable)null);
							}
							found = candidates.ai(0);
						}
					}
					if (found != null) {
						matched = true;
						int position = offset + found.d();
						item.qC(position, MaskColumn(maskInternal, found, table.A()));
					}
				}
				// An item left unbound throws unless vi() is true. The message uses fw() alone
				// when NameHelper.y(va()) is true, and va() + "." + fw() otherwise.
				if (!matched && !item.vi()) {
					string name = node.va();
					name = NameHelper.y(name) ? node.fw() : string.Concat(name, ".", node.fw());
					throw new Exception(string.Concat("Column or function '", name, "' is not recognized"));
				}
			}
			// Non-null only for a star item this table owns. Non-star items return null even when
			// bound, because they are bound in place.
			return expanded;
		}

		/// <summary>
		/// Returns the same column when masking is off or the table name starts with the given
		/// prefix. Otherwise it builds a new ColumnInfo from the column's accessors, passing
		/// tableName as the fifth argument.
		/// </summary>
		private Column MaskColumn(bool mask, Column column, string tableName) {
			if (!mask) {
				return column;
			}
			if (tableName != null && tableName.StartsWith("mq1234567890")) {
				return column;
			}

			string internalName = column.BY("InternalTableName");
			CacheList<string> properties = null;
			// Properties are copied only when InternalTableName is non-empty, as alternating key
			// and value entries followed by InternalTableName with an empty value; otherwise null
			// is passed.
			if (internalName != null && internalName.Length > 0) {
				properties = new CacheList<string>();
				foreach (string key in column.fT()) {
					properties.Add(key);
					properties.Add(column.BY(key));
				}
				properties.Add("InternalTableName");
				properties.Add("");
			}

			return new ColumnInfo(column.d(), column.H(), column.V(), column.A(), tableName, column.c(), column.fE(), column.n(), column.F(), column.y(), column.x(), column.L(), column.m(), column.z(), column.Sd(), column.SH(), column.SV(), column.SA(), column.Sc(), column.Sn(), column.SF(), properties);
		}

		//Extract all selected expressions with aliases
		private KeyedMap<SqlTable, CacheList<ColumnItem>> CollectSelectedExpressions(SqlTable table, CacheList<SqlTable> sources) {
			KeyedMap<SqlTable, CacheList<ColumnItem>> result = new KeyedMap<SqlTable, CacheList<ColumnItem>>();

			// Every source added to sources also gets a map entry here, possibly an empty list.
			// BuildSelectStatement relies on this because it reads the entry for each source.
			if (!table.SV()) {
				//Single selected expression
				CacheList<ColumnItem> items = FilterColumnsByOwner(table.A());
				result.c(table, items);
				sources.Add(table);
				return result;
			}

			//Multiple expressions (res.*)
			CacheList<ColumnItem> remaining = FilterColumnsByOwner(null);
			//Any number of nested statements will be composed into a single-level list
			CacheList<SqlTable> nested = QueryHelpers.n(table);
			// Each remaining item moves to the first nested source whose alias matches its va()
			// under StringUtil.Yq. Items matching no alias end up in no list and are not selected.
			Cursor<SqlTable> cursor = nested.H();
			try {
				while (cursor.MoveNext()) {
					SqlTable source = cursor.get_Current();
					string alias = source.A();
					CacheList<ColumnItem> owned = new CacheList<ColumnItem>();
					result.c(source, owned);
					sources.Add(source);
					int index = 0;
					// The index advances only when nothing was removed, because RemoveAt shifts
					// the next item into the current slot.
					while (index < remaining.Yq()) {
						ColumnItem item = remaining.ai(index);
						if (StringUtil.Yq(alias, item.va())) {
							//Move the column to the sub query whose alias it references
							remaining.RemoveAt(index);
							owned.Add(item);
						} else {
							index++;
						}
					}
				}
			} finally {
				if (cursor != null) {
					((IDisposable)cursor).Dispose();
				}
			}

			return result;
		}

		private void ApplyColumnRules(CacheList<QueryNode> nodes, bool maskInternal, bool qualified, CacheList<SqlTable> sources, KeyedMap<string, CacheList<Column>> columnsByName, Column[] sourceColumns, int offset) {
			//Scan each output column for matches among the vertexes
			int index = 0;
			// Every node is tried against every source table. A star expansion replaces the node
			// in place, and both index and regularSourceCount move by count-1. For example, 4
			// copies at index 2 fill slots 2 to 5 and the loop resumes at 6. An empty expansion
			// gives -1, so the loop revisits slot 2, which now holds the next node.
			while (index < nodes.Yq()) {
				QueryNode node = nodes.ai(index);
				Cursor<SqlTable> tableCursor = sources.H();
				try {
					while (tableCursor.MoveNext()) {
						SqlTable table = tableCursor.get_Current();
						CacheList<ColumnItem> expanded = MatchColumns(maskInternal, qualified, columnsByName, sourceColumns, node, table, offset);
						if (expanded != null) {
							nodes.RemoveAt(index);
							int position = index;
							Cursor<ColumnItem> itemCursor = expanded.H();
							try {
								while (itemCursor.MoveNext()) {
									nodes.d(position++, itemCursor.get_Current());
								}
							} finally {
								if (itemCursor != null) {
									((IDisposable)itemCursor).Dispose();
								}
							}
							int added = expanded.Yq() - 1;
							index += added;
							regularSourceCount += added;
						}
					}
				} finally {
					if (tableCursor != null) {
						((IDisposable)tableCursor).Dispose();
					}
				}
				index++;
			}

			// The first head node, the first tail node and every subquery translator member are
			// then bound per source. Their return values are dropped, so a star at that top level
			// is not spliced into a list, while child expansions still reach parents through qR.
			Cursor<SqlTable> sourceCursor = sources.H();
			try {
				while (sourceCursor.MoveNext()) {
					SqlTable table = sourceCursor.get_Current();
					Cursor<QueryNode> chain = headItems.H();
					try {
						if (chain.MoveNext()) {
							MatchColumns(maskInternal, qualified, columnsByName, sourceColumns, chain.get_Current(), table, offset);
						}
					} finally {
						if (chain != null) {
							((IDisposable)chain).Dispose();
						}
					}
					chain = tailItems.H();
					try {
						if (chain.MoveNext()) {
							MatchColumns(maskInternal, qualified, columnsByName, sourceColumns, chain.get_Current(), table, offset);
						}
					} finally {
						if (chain != null) {
							((IDisposable)chain).Dispose();
						}
					}
					foreach (SubqueryTranslator translator in subqueryTranslators.Values) {
						Cursor<SourceMember> members = translator.d().H();
						try {
							while (members.MoveNext()) {
								MatchColumns(maskInternal, qualified, columnsByName, sourceColumns, members.get_Current(), table, offset);
							}
						} finally {
							if (members != null) {
								((IDisposable)members).Dispose();
							}
						}
					}
				}
			} finally {
				if (sourceCursor != null) {
					((IDisposable)sourceCursor).Dispose();
				}
			}

			// Rebuilds columns without duplicate marking so the list includes the expansion
			// copies.
			AssignColumnLabels(false);
		}

		private void NotifySubqueryTranslator(CacheList<QueryNode> nodes) {
			// Passes the base node list to the context's MM() translator, if one exists.
			SubqueryTranslator translator = context.MM();
			if (translator != null) {
				translator.u(nodes);
			}
		}

		private void Validate() {
			// Validation runs against the stage 0 sources and the root items. Any non-null result
			// becomes a RewriteException with reason ValidationFailed.
			ValidationResult result = resolver.s(GetSourceList(0), GetRootItems());
			if (result != null) {
				throw new RewriteException(RewriteException.RewriteReason.ValidationFailed, result);
			}
		}

		//Append the table name with its alias and hint
		private SqlBuilder AppendTableReference(SqlBuilder builder, SqlTable table) {
			// Writes the d(), H() and V() parts in that order, each only if non-null, with dots
			// only between parts that are present. For example, a null d(), "dbo" and "Orders"
			// give dbo.Orders.
			bool qualified = false;
			if (table.d() != null) {
				builder = SqlAppender.m(builder, table.d());
				qualified = true;
			}
			if (table.H() != null) {
				if (qualified) {
					builder.XX(".");
				}
				builder = SqlAppender.m(builder, table.H());
				qualified = true;
			}
			if (table.V() != null) {
				if (qualified) {
					builder.XX(".");
				}
				builder = SqlAppender.m(builder, table.V());
			}
			string alias = table.A();
			if (!NameHelper.y(alias)) {
				builder.XX(" AS ");
				builder = SqlAppender.m(builder, alias);
			}
			// Hint text from the expression factory is appended right after the name or alias,
			// with nothing added between them.
			ScopeNode hint = table.z();
			if (hint != null) {
				ExpressionFactory factory = ExpressionFactory.c();
				builder.XX(factory.dd(hint));
			}
			return builder;
		}

		private TranslationResult BuildResult(SqlBuilder selectClause, CacheList<SqlTable> sources, string tableKey, bool option, ConfigurationProvider config) {
			// The resolver supplies one suffix per command. Each command is the shared SELECT
			// text, a space and its suffix.
			SourceResolver.ResolveResult resolved = resolver.H(GetRootItems(), sources, tableKey, option);
			string[] suffixes = resolved.d();
			CommandText[] commands = new CommandText[suffixes.Length];
			int index = 0;
			foreach (string suffix in suffixes) {
				SqlBuilder text = new SqlBuilder(selectClause.ToString());
				text.XX(" ").XX(suffix);
				CommandText command = CommandText.r(text.ToString());
				ParameterList parameters = context.Mv();
				// Parameters are bound only when the context's Mv() list reports V() > 0.
				if (parameters != null && parameters.V() > 0) {
					OperationHelper.n(command, context.Mv(), config.Ea());
				}
				// UpdateColumnAliases clears columnAliases on each call, so with several suffixes
				// the aliases from the last analyzed command remain.
				if (command.H().GetTable() != null) {
					//Redefine the output column names from column descriptors
					UpdateColumnAliases(config, command);
				}
				commands[index] = command;
				index++;
			}

			// The ordered flag is true if the resolver reports H() or the merge setting is on; the
			// row count comes from resolved.V().
			return new TranslationResult(commands, resolved.H() || mergeSetting, resolved.V());
		}

		//Update output vertex aliases since the columns could have been renamed during analysis
		private void UpdateColumnAliases(ConfigurationProvider config, CommandText command) {
			columnAliases.Clear();
			// Takes the select list before CommandText.d analyzes the command and again after. The
			// two are compared position by position, so the analyzed list must have at least as
			// many entries.
			ItemList<ColumnReference2> selected = (ItemList<ColumnReference2>)command.y().GetColumns().lq(); //Based on selected columns
			CommandText.d(command, (ConnectionParams)config, config.EU());
			ItemList<ColumnReference2> analyzed = (ItemList<ColumnReference2>)command.y().GetColumns().lq(); //Based on analyzed columns
			for (int index = 0; index < selected.V(); index++) {
				ColumnReference2 before = selected.d(index);
				ColumnReference2 after = analyzed.d(index);
				if (NameHelper.O(before.GetAlias(), after.GetAlias())) {
					continue;
				}
				// For each position whose alias changed, every column item named like the old
				// alias and owned by that table's alias maps to the new alias; a null owner
				// compares as "". For example, "Name" on table c becoming "Name1" makes
				// MatchColumns later look up "name1".
				Cursor<ColumnItem> cursor = columns.H();
				try {
					while (cursor.MoveNext()) {
						ColumnItem item = cursor.get_Current();
						if (!NameHelper.O(item.ij(), before.GetAlias())) {
							continue;
						}
						if (before.GetTable() == null) {
							continue;
						}
						string owner = item.iK() == null ? "" : item.iK().A();
						if (NameHelper.O(owner, before.GetTable().A())) {
							columnAliases.c(item, after.GetAlias());
						}
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}
			}
		}

		//Build a query to run on a source server: SELECT <SELECTED EXPRESSIONS LIST> FROM <INPUT JOIN STATEMENT>
		private SqlBuilder BuildSelectStatement(SqlTable table, CacheList<SqlTable> sources, KeyedMap<SqlTable, CacheList<ColumnItem>> selected, bool distinct, ConfigurationProvider config){
			SqlBuilder builder = new SqlBuilder();
			builder.XX("SELECT ");
			if (distinct) {
				builder.XX("DISTINCT ");
			}
			// Stays true only if every source has an empty item list.
			bool noneSelected = true;
			Cursor<SqlTable> cursor = sources.H();
			try {
				while (cursor.MoveNext()) {
					if (selected.c(cursor.get_Current()).Yq() > 0) {
						noneSelected = false;
						break;
					}
				}
			} finally {
				if (cursor != null) {
					((IDisposable)cursor).Dispose();
				}
			}

			// Tracks whether anything has been written yet, so later entries are preceded by ", ".
			bool hasItems = false;
			cursor = sources.H();
			try {
				while (cursor.MoveNext()) {
					SqlTable source = cursor.get_Current();
					CacheList<ColumnItem> items = selected.c(source);
					bool empty = items.Yq() == 0;
					bool hasResolved = false;
					bool hasStar = false;
					Cursor<ColumnItem> itemCursor = items.H();
					try {
						while (itemCursor.MoveNext()) {
							ColumnItem item = itemCursor.get_Current();
							// A star item sets hasStar; any vi() or vU() item sets hasResolved.
							hasStar = hasStar || NameHelper.O(item.vN(), "*");
							hasResolved = hasResolved || item.vi() || item.vU();
						}
					} finally {
						if (itemCursor != null) {
							((IDisposable)itemCursor).Dispose();
						}
					}
					// With MK().u() set, a non-empty list is written item by item even if it
					// contains a star.
					if (GetContext().MK().u() && items.Yq() > 0) {
						//If unreferenced columns are still there then use them "as is"
						hasStar = false;
					}
					if (empty || hasStar) {
						ExpressionFactory factory = ExpressionFactory.c();
						ItemList<ColumnReference2> list = new ItemList<ColumnReference2>();
						// An AllColumnsRef is written if the source has items or nothing is
						// selected anywhere. It is qualified by the source when selected.s() > 0,
						// and by null otherwise.
						if (items.Yq() > 0 || noneSelected) {
							list.Add(new AllColumnsRef(selected.s() > 0 ? source : null));
						}
						// When nothing is selected at all and HasSourceFlag(table) is false, the
						// star is replaced by GetSelectColumns for this source, if that returns a
						// list.
						if (noneSelected && items.Yq() == 0 && !HasSourceFlag(table)) {
							//Select only needed columns of the derived query collecting them from the resource descriptor
							ItemList<ColumnReference2> derived = GetSelectColumns(config, source);
							if (derived != null) {
								list.Clear();
								list.y((ICollection<ColumnReference2>)derived);
							}
						}
						if (list.V() > 0) {
							if (hasItems) {
								builder.XX(", ");
							}
							builder.XX(factory.V(list));
							hasItems = true;
						}
						// Clearing noneSelected here means only the first empty source gets the
						// star or derived list. For two empty sources, the second writes nothing.
						noneSelected = false;
					}
					// Items are written one by one when there is no star. When there is a star,
					// only vi() or vU() items are written next to it; each item writes itself
					// through fN.
					if (!hasStar || hasResolved) {
						itemCursor = items.H();
						try {
							while (itemCursor.MoveNext()) {
								ColumnItem item = itemCursor.get_Current();
								if (!hasStar || item.vi() || item.vU()) {
									builder = item.fN(hasItems ? builder.XX(", ") : builder);
									hasItems = true;
								}
							}
						} finally {
							if (itemCursor != null) {
								((IDisposable)itemCursor).Dispose();
							}
						}
					}
					if (source.Sd() != null) {
						//Transform pivoted column into aggregate function
						PivotSpec pivot = source.Sd();
						// Function arguments: pivot.V(), then pivot.A() for UNPIVOT only, then
						// each ColumnReference2 in pivot.c() rebound to this source. The alias
						// argument is added only when the source alias is not empty under
						// NameHelper.y.
						ItemList<Expression> arguments = new ItemList<Expression>();
						arguments.Add(pivot.V());
						if (pivot.H() == PivotKind.Unpivot) {
							arguments.Add(pivot.A());
						}
						foreach (Expression value in pivot.c()) {
							if (value is ColumnReference2) {
								arguments.Add(RebindColumn((ColumnReference2)value, source));
							}
						}

						string function = pivot.H() == PivotKind.Pivot ? "_@@@PIVOT@@@_" : "_@@@UNPIVOT@@@_";
						string alias = source.A();
						Call call = NameHelper.y(alias) ? new Call(function, arguments) : new Call(function, alias, arguments);
						ItemList<ColumnReference2> pivotList = new ItemList<ColumnReference2>();
						pivotList.Add(call);
						builder.XX(", ").XX(ExpressionFactory.c().V(pivotList));
					}
				}
			} finally {
				if (cursor != null) {
					((IDisposable)cursor).Dispose();
				}
			}
			// The FROM clause is left out when TableHelper.b(table.V()) is true. Otherwise it
			// writes the nested select for SV(), the dy(y()) text for SA(), or a plain table
			// reference.
			if (!TableHelper.b(table.V())) {
				//Generate SELECT ... FROM <NESTED EXPRESSION>
				builder.XX(" FROM ");
				if (table.SV()) {
					builder.XX(ExpressionFactory.c().z(table.n()));
				} else if (table.SA()) {
					builder.XX(ExpressionFactory.c().dy(table.y()));
				} else {
					builder = AppendTableReference(builder, table);
				}
			}
			return builder;
		}

		//Create a column descriptor clone with the implicit item mark
		private static ColumnReference2 MarkImplicitColumn(ColumnReference reference, Column column) {
			// Adds the single ImplicitItemName="yes" entry through Column.y and sets it as
			// metadata on the reference passed in, which is then returned.
			KeyedMap<string, string> properties = new KeyedMap<string, string>();
			properties.c(ImplicitItemName, "yes");
			reference.SetMetadata(new ColumnProperties(Column.y(column, properties)));
			return reference;
		}

		private Expression RebindColumn(ColumnReference2 column, SqlTable table){
			// Only ColumnReference objects are rebuilt against the table, so the AllColumnsRef
			// branch is reached only by objects that are also ColumnReference. Any other
			// expression is returned unchanged.
			if (column is ColumnReference) {
				if (column is AllColumnsRef) {
					column = new AllColumnsRef(table);
				} else {
					column = new ColumnReference(table, column.GetName(), column.GetAlias(), column.GetOperand(), column.IsNullable());
				}
			}
			return column;
		}

		private ItemList<ColumnReference2> ToColumnReferences(Expression[] expressions){
			// Keeps ColumnReference2 entries in their original order and drops every other
			// expression.
			ItemList<ColumnReference2> result = new ItemList<ColumnReference2>();
			foreach (Expression expression in expressions) {
				if (expression is ColumnReference2) {
					result.Add((ColumnReference2)expression);
				}
			}
			return result;
		}

		//Build a list of arguments passed to an aggregate function
		private ItemList<ColumnReference2> CollectAggregateArguments(ColumnReference2 expression, ItemList<ColumnReference2> arguments){
			string name = expression.GetName();
			// Throws unless the expression is a Call whose name passes QueryHelpers.y. Because
			// nested Call arguments recurse here, each of them must pass the same check.
			if (!(expression is Call) || !QueryHelpers.y(name)) {
				throw new Exception(string.Concat("Incorrect column ", name, ". Aggregate function expected."));
			}

			if (arguments == null) {
				arguments = new ItemList<ColumnReference2>();
			}
			ItemEnumerator<Expression> cursor = ((Call)expression).I().H();
			try {
				while (cursor.MoveNext()) {
					Expression argument = cursor.get_Current();
					// Only ColumnReference arguments are collected, into the list shared across
					// recursion levels; any other argument that is not a Call is skipped.
					if (argument is ColumnReference) {
						arguments.Add((ColumnReference)argument);
					} else if (argument is Call) {
						arguments = CollectAggregateArguments((Call)argument, arguments);
					}
				}
			} finally {
				if (cursor != null) {
					((IDisposable)cursor).Dispose();
				}
			}
			return arguments;
		}

		private bool SameName(ColumnReference2 first, ColumnReference2 second){
			// Compares names only, ignoring tables and aliases.
			return NameHelper.O(first.GetName(), second.GetName());
		}
		#endregion

		#region public methods
		
		public void SetSkipValidation(bool value) {
			skipValidation = value;
		}

		public bool GetSkipValidation() {
			return skipValidation;
		}

		/// <summary>
		/// Has no effect on a root list that has already been built, because GetRootItems caches
		/// its result.
		/// </summary>
		public void SetTables(SortedMap<string, Table> tableMap, bool serverIdentifiers) {
			tables = tableMap;
			useServerIdentifiers = serverIdentifiers;
		}

		/// <summary>
		/// Calls vv() on every root, head and tail item; groupedItems are not touched. Only
		/// rootItems can actually be null here, since the head and tail lists start out empty.
		/// </summary>
		public void ResetItems() {
			//Base vertexes will be revived after being optimized out inside graphs
			if (rootItems != null) {
				Cursor<QueryNode> cursor = rootItems.H();
				try {
					while (cursor.MoveNext()) {
						cursor.get_Current().vv();
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}
			}

			if (headItems != null) {
				Cursor<QueryNode> cursor = headItems.H();
				try {
					while (cursor.MoveNext()) {
						cursor.get_Current().vv();
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}
			}

			if (tailItems != null) {
				Cursor<QueryNode> cursor = tailItems.H();
				try {
					while (cursor.MoveNext()) {
						cursor.get_Current().vv();
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}
			}
		}
		
		/// <summary>
		/// Builds the root items first if needed, then binds them.
		/// </summary>
		public void ApplyColumnRulesToRoot(bool maskInternal, bool qualified, CacheList<SqlTable> sources, KeyedMap<string, CacheList<Column>> columnsByName, Column[] sourceColumns, int offset){
			ApplyColumnRules(GetRootItems(), maskInternal, qualified, sources, columnsByName, sourceColumns, offset);
		}

		public QueryContext2 GetContext() {
			return context;
		}

		public void LoadMergeSetting() {
			// Read once here; TranslationResults built afterwards use this stored value.
			mergeSetting = GetContext().MK().s();
		}

		/// <summary>
		/// Post-order collection: children's columns come before the node itself. For example,
		/// column X with children A (a column) and B (not a column, with column child C) yields [A,
		/// C, X].
		/// </summary>
		public static CacheList<ColumnItem> CollectColumns(QueryNode node) {
			CacheList<ColumnItem> result = new CacheList<ColumnItem>();
			CacheList<QuerySource> children = node.fh();
			if (children != null) {
				Cursor<QuerySource> cursor = children.H();
				try {
					while (cursor.MoveNext()) {
						result.d((ICollection<ColumnItem>)CollectColumns(cursor.get_Current()));
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}
			}
			if (node is ColumnItem) {
				result.Add((ColumnItem)node);
			}
			return result;
		}

		//Find all columns of the given derived table in resource descriptor
		public static ItemList<ColumnReference2> GetSelectColumns(ConfigurationProvider config, SqlTable table){
			// Columns come from SchemaInfo when TableHelper.b(table.V()) is true, and from
			// config.Pl otherwise.
			Column[] tableColumns = TableHelper.b(table.V()) ? SchemaInfo.H().Sw() : config.Pl(table.d(), table.H(), table.V());
			if (tableColumns.Length == 0) {
				//No columns
				return null;
			}
			ItemList<ColumnReference2> result = new ItemList<ColumnReference2>();
			// Three tiers: all columns with SA() true; else the first column whose IsPseudoColumn
			// property is "true"; else the first column. The result is null only when the table
			// has no columns and is never empty otherwise.
			foreach (Column column in tableColumns) {
				if (column.SA()) {
					result.Add(MarkImplicitColumn(new ColumnReference(table, column.c()), column));
				}
			}

			if (result.V() == 0) {
				//Scan for columns marked with "IsPseudoColumn=true"
				foreach (Column column in tableColumns) {
					if (NameHelper.O(column.BY("IsPseudoColumn"), "true")) {
						result.Add(MarkImplicitColumn(new ColumnReference(table, column.c()), column));
						break;
					}
				}
			}

			if (result.V() == 0) {
				result.Add(MarkImplicitColumn(new ColumnReference(table, tableColumns[0].c()), tableColumns[0]));
			}
			return result;
		}

		public void RegisterSource(SqlTable table) {
			// Wraps the single table in a list and registers it with the resolver against the root
			// items, so InitializeContext must have run first.
			CacheList<SqlTable> sources = new CacheList<SqlTable>();
			sources.Add(table);
			resolver.c(GetRootItems(), sources, false);
		}

		public CacheList<QueryNode> GetRootItems() {
			if (rootItems != null) {
				return rootItems;
			}

			QueryNode headRoot = null;
			QueryNode tailRoot = null;
			HashSet<QueryNode> grouped = null;
			//Base vertexes
			HashSet<QueryNode> bases = new HashSet<QueryNode>();
			// Walks each table's XT() items up their fC() chains. Any node with vR() whose parent
			// lacks vR() is recorded as grouped, and the topmost node is classified as a head
			// root, tail root or base node. The sets collapse roots shared by several columns.
			foreach (Table table in tables.Values) {
				Cursor<ColumnItem> cursor = table.XT().H();
				try {
					while (cursor.MoveNext()) {
						QueryNode node = cursor.get_Current();
						while (node.fC() != null) {
							if (node.vR() && !node.fC().vR()) {
								if (grouped == null) {
									grouped = new HashSet<QueryNode>();
								}
								grouped.Add(node);
							}
							node = node.fC();
						}
						// If several chains end in vo() roots, the last one seen becomes the head
						// root; the tail root works the same way.
						if (node.vo()) {
							headRoot = node;
						} else if (useServerIdentifiers && node.vE() && !node.vS()) {
							tailRoot = node;
						} else {
							if (node.vR()) {
								if (grouped == null) {
									grouped = new HashSet<QueryNode>();
								}
								grouped.Add(node);
							}
							bases.Add(node);
						}
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}
			}

			// Head and tail lists put the chain root first and its flattened leaves after it,
			// which AssignColumnLabels and ApplyColumnRules depend on.
			if (headRoot != null) {
				headItems = FlattenSources(headRoot.fh());
				headItems.Insert(0, headRoot);
			}
			if (tailRoot != null) {
				tailItems = FlattenSources(tailRoot.fh());
				tailItems.Insert(0, tailRoot);
			}
			if (grouped != null) {
				CacheList<QueryNode> groupList = new CacheList<QueryNode>();
				foreach (QueryNode node in grouped) {
					groupList.Add(node);
				}
				// Groups are ordered by ascending vB(). Each group's leaves go through the node's
				// IQueryNodeBuilder.iR, so a grouped node that does not implement that interface
				// fails the cast.
				QueryNode[] sortedGroups = groupList.Q(typeof(QueryNode));
				Array.Sort(sortedGroups, new ColumnOrderComparer());
				foreach (QueryNode node in sortedGroups) {
					CacheList<QueryNode> group = FlattenSources(node.fh());
					group = ((IQueryNodeBuilder)node).iR(group);
					groupedItems.Add(group);
				}
			}

			CacheList<QueryNode> baseList = new CacheList<QueryNode>();
			foreach (QueryNode node in bases) {
				baseList.Add(node);
			}
			QueryNode[] ordered = baseList.Q(typeof(QueryNode));
			// Base nodes are sorted by ascending vB() before regularSourceCount is counted over
			// them.
			Array.Sort(ordered, new ColumnOrderComparer());
			regularSourceCount = 0;
			foreach (QueryNode node in ordered) {
				if (!node.vS() && !node.vE() && !node.vD()) {
					regularSourceCount++;
				}
			}
			baseList.Clear();
			baseList.d((ICollection<QueryNode>)ordered);
			// rootItems is assigned before AssignColumnLabels runs, because that method reads
			// rootItems and regularSourceCount.
			rootItems = baseList;
			AssignColumnLabels(true);
			NotifySubqueryTranslator(baseList);
			return baseList;
		}

		public int GetPendingSourceCount() {
			return regularSourceCount;
		}

		public int GetParamIndex() {
			return paramIndex;
		}

		public void SetParamIndex(int value) {
			paramIndex = value;
		}

		public int GetNestingLevel() {
			return nestingLevel;
		}

		public void SetNestingLevel(int value) {
			nestingLevel = value;
		}

		public CacheList<QueryNode> GetHeadItems() {
			return headItems;
		}

		public CacheList<QueryNode> GetTailItems() {
			return tailItems;
		}

		public CacheList<CacheList<QueryNode>> GetGroupedItems() {
			return groupedItems;
		}

		public CacheList<SqlTable> GetSourceList(int stage) {
			return sourceLists.c(stage);
		}

		public void SetSourceList(int stage, CacheList<SqlTable> sources) {
			if (sourceLists == null) {
				sourceLists = new KeyedMap<int, CacheList<SqlTable>>();
			}
			sourceLists.c(stage, sources);
		}

		/// <summary>
		/// Runs only once; later calls return early because resolver is already set. Stage 0
		/// sources must already be registered.
		/// </summary>
		public void InitializeContext(int first, int second) {
			if (resolver != null) {
				return;
			}
			resolver = new SourceResolver(first, second, context);
			CacheList<QueryNode> nodes;
			// With additional sources, resolver.V sees the roots followed by those sources, while
			// resolver.A and Validate still use only the roots.
			if (additionalSources != null) {
				//Add optimized nodes for later analysis in graphs
				nodes = new CacheList<QueryNode>();
				Cursor<QueryNode> rootCursor = GetRootItems().H();
				try {
					while (rootCursor.MoveNext()) {
						nodes.Add(rootCursor.get_Current());
					}
				} finally {
					if (rootCursor != null) {
						((IDisposable)rootCursor).Dispose();
					}
				}
				Cursor<ExtraSource> extraCursor = additionalSources.H();
				try {
					while (extraCursor.MoveNext()) {
						nodes.Add(extraCursor.get_Current());
					}
				} finally {
					if (extraCursor != null) {
						((IDisposable)extraCursor).Dispose();
					}
				}
			} else {
				nodes = GetRootItems();
			}
			resolver.V(nodes, sourceLists.c(0), (ExtraOptions)null);
			resolver.A(GetSourceList(0), GetRootItems());
			Validate();
		}
		
		/// <summary>
		/// Forwards to the resolver; BuildSelectStatement uses it to decide whether an empty
		/// selection gets a derived column list.
		/// </summary>
		public bool HasSourceFlag(SqlTable table) {
			return resolver.n(table);
		}
		
		public void SetSourceAlias(SqlTable table, string alias){
			resolver.b(table, alias);
		}

		public bool HasSourceMapping(SqlTable table) {
			return resolver.y(table);
		}

		/// <summary>
		/// Forwards to the resolver with no extra options.
		/// </summary>
		public SourceSelection ResolveSourceRef(SqlTable table, int index) {
			return resolver.A(table, index, (ExtraOptions)null);
		}

		//Create a query that will be sent to a source server and a table with decent column names for the given expression
		public ITranslationResult TranslateQuery(bool distinct, bool option, SqlTable table) {
			// Native query path: the table must have exactly one table expression whose constant
			// is of NativeQuery kind. Its text becomes the only command, with ordered false and
			// count -1, and the resolver is not used.
			if (QueryHelpers.k(table) && GetContext().MK().r()) {
				SelectQueryData query = table.y();
				ItemList<Expression> queryTables = query.H();
				if (queryTables == null || queryTables.V() != 1) {
					throw new Exception("The native query cannot be spotted from the SELECT statement with table-valued function");
				}
				SqlBuilder builder = new SqlBuilder();
				ConstantInfo constant = queryTables.d(0).GetDataType();
				if (constant == null || constant.x() != LiteralKind.NativeQuery) {
					throw new Exception("Cannot extract the native query");
				}
				builder.XX(constant.d("Unknown native query"));

				string text = builder.ToString();
				NativeSource statement = new NativeSource(new NativeSqlText(text), (ConnectionOwner)null);
				CommandText[] commands = new CommandText[1];
				commands[0] = new CommandText(text, statement, ColumnKind.None);
				return new TranslationResult(commands, false, -1);
			}

			// Regular path: group expressions per source, build SELECT ... FROM, then let
			// BuildResult add the resolver suffixes for resolver.x(table).
			CacheList<SqlTable> sources = new CacheList<SqlTable>();
			KeyedMap<SqlTable, CacheList<ColumnItem>> selected = CollectSelectedExpressions(table, sources);
			ConfigurationProvider config = GetContext().Mf();
			SqlBuilder select = BuildSelectStatement(table, sources, selected, distinct, config);
			return BuildResult(select, sources, resolver.x(table), option, config);
		}

		public CacheList<ColumnItem> FilterColumnsByOwner(string owner) {
			GetRootItems(); //Prepare the model graph
			HashSet<string> seen = new HashSet<string>();
			CacheList<ColumnItem> result = new CacheList<ColumnItem>();
			Cursor<ColumnItem> cursor = columns.H();
			try {
				while (cursor.MoveNext()) {
					ColumnItem item = cursor.get_Current();
					Guard.d(item.iK() != null);
					// With an owner, only items owned by that alias are kept. With a null owner,
					// ServerFunctionNode items are still compared against null.
					if ((owner != null || item is ServerFunctionNode) && !NameHelper.O(item.iK().A(), owner)) {
						continue;
					}
					// A vi() item is skipped when vD() is set and vo() is not. Otherwise it throws
					// if any of vP(), vT(), vE(), vS() or vo() is set.
					if (item.vi()) {
						if (item.vD() && !item.vo()) {
							continue;
						}
						if (item.vP() || item.vT() || item.vE() || item.vS() || item.vo()) {
							throw new Exception(string.Concat("Query cannot be executed since there are no results for server function or pseudo-column value: ", item.fw()));
						}
					}
					// Deduplication key: ij(), plus "->" and the owner alias when owner is null,
					// uppercased, then "->" and the uppercased vN() for vU() items. For example
					// "Id" on table o with vN "id" gives "ID->O->ID". Items whose key stays null
					// collapse into one.
					string key = item.ij();
					if (key != null) {
						string tableName = item.iK().A();
						if (owner == null && tableName != null) {
							key = string.Concat(key, "->", tableName);
						}
						key = key.ToUpper(); //Map is case insensitive
					}
					if (item.vU()) {
						string sourceName = item.vN();
						if (sourceName != null) {
							sourceName = sourceName.ToUpper();
							if (key != null) {
								key = string.Concat(key, "->", sourceName);
							} else {
								key = sourceName;
							}
						}
					}
					if (!seen.Contains(key)) {
						seen.Add(key);
						result.Add(item);
					}
				}
			} finally {
				if (cursor != null) {
					((IDisposable)cursor).Dispose();
				}
			}
			return result;
		}
		
		//Rewrite a PIVOT or UNPIVOT source into nested statements
		public JobHandle TransformPivot(JobHandle statement, SqlTable table, string[] columnNames){
			// Returns null when the table has no pivot spec or the statement is missing or not a
			// Builder.
			if (table.Sd() == null || statement == null) {
				return null;
			}
			if (!(statement is Builder)) {
				return null;
			}

			PivotSpec pivot = table.Sd();
			string alias = NameHelper.y(table.A()) ? "" : table.A();
			if (pivot.H() == PivotKind.Pivot) {
				// For PIVOT, the value expression must be a call whose name passes QueryHelpers.y.
				if (!(pivot.V() is Call) || !QueryHelpers.y(pivot.V().GetName())) {
					throw new Exception("Wrong pivot column specified.");
				}
			}

			ItemList<ColumnReference2> extraColumns = new ItemList<ColumnReference2>();
			if (columnNames != null) {
				// Each given column name that is not already known becomes an extra reference
				// under the alias. Known names come from the pivot.c() references for UNPIVOT and
				// from the aggregate arguments for PIVOT, and for PIVOT the pivot.A() column is
				// also left out.
				ItemList<ColumnReference2> known = pivot.H() == PivotKind.Unpivot ? ToColumnReferences(pivot.c()) : CollectAggregateArguments(pivot.V(), null);
				foreach (string name in columnNames) {
					if (pivot.H() == PivotKind.Pivot && NameHelper.O(name, pivot.A().GetName())) {
						continue;
					}

					bool found = false;
					ItemEnumerator<ColumnReference2> knownCursor = known.H();
					try {
						while (knownCursor.MoveNext()) {
							if (NameHelper.O(name, knownCursor.get_Current().GetName())) {
								found = true;
								break;
							}
						}
					} finally {
						if (knownCursor != null) {
							((IDisposable)knownCursor).Dispose();
						}
					}
					if (!found) {
						SqlTable owner = SqlTable.W(alias).k();
						extraColumns.Add(new ColumnReference(owner, name, name));
					}
				}
			}

			// For PIVOT, statement columns that match a pivot value or an extra column are
			// dropped. For UNPIVOT, columns named like pivot.A() or pivot.V() are dropped. Star
			// columns are always skipped.
			ItemList<ColumnReference2> pivotValues = pivot.H() == PivotKind.Pivot ? ToColumnReferences(pivot.c()) : null;
			ItemList<ColumnReference2> kept = new ItemList<ColumnReference2>();
			ItemEnumerator<ColumnReference2> columnCursor = statement.GetColumns().H();
			try {
				while (columnCursor.MoveNext()) {
					ColumnReference2 column = columnCursor.get_Current();
					if (column is AllColumnsRef || NameHelper.O(column.GetName(), "*")) {
						continue;
					}
					if (pivotValues != null) {
						bool matched = false;
						ItemEnumerator<ColumnReference2> valueCursor = pivotValues.H();
						try {
							while (valueCursor.MoveNext()) {
								if (SameName(column, valueCursor.get_Current())) {
									matched = true;
									break;
								}
							}
						} finally {
							if (valueCursor != null) {
								((IDisposable)valueCursor).Dispose();
							}
						}
						valueCursor = extraColumns.H();
						try {
							while (valueCursor.MoveNext()) {
								if (SameName(column, valueCursor.get_Current())) {
									matched = true;
									break;
								}
							}
						} finally {
							if (valueCursor != null) {
								((IDisposable)valueCursor).Dispose();
							}
						}
						if (!matched) {
							kept.Add(column);
						}
					} else {
						if (SameName(column, pivot.A()) || SameName(column, pivot.V())) {
							continue;
						}
						kept.Add(column);
					}
				}
			} finally {
				if (columnCursor != null) {
					((IDisposable)columnCursor).Dispose();
				}
			}
			// Inserting from last to first at index 0 keeps the extras in their original order at
			// the front. For example, [e1, e2] and [k1] give [e1, e2, k1].
			for (int index = extraColumns.V() - 1; index >= 0; index--) {
				kept.p(0, extraColumns.d(index));
			}

			statement.SetColumns(kept);
			// The new source is assembled from the table's parts with z set to null.
			SqlTable source = SqlTable.k(table.d(), table.H(), table.V()).W(alias).A(table.c()).V(table.n()).F(table.F()).b(table.y()).x(table.z()).z(null).k();
			if (pivot.H() == PivotKind.Pivot) {
				//Aggregate inside PIVOT
				ItemList<ColumnReference2> innerColumns = new ItemList<ColumnReference2>();
				ItemList<Expression> innerGroups = new ItemList<Expression>();
				// The inner builder selects every kept column except the last, followed by
				// pivot.A() and pivot.V(). Its group list is built in reverse, so kept [a, b, agg]
				// gives columns [a, b, A, V] and groups [b, a, A].
				for (int index = kept.V() - 2; index >= 0; index--) {
					ColumnReference2 column = kept.d(index);
					innerColumns.p(0, column);
					innerGroups.Add(column);
				}

				innerGroups.Add(pivot.A());
				innerColumns.Add(pivot.A());
				innerColumns.Add(pivot.V());
				Builder inner = new Builder(statement.GetDialect());
				inner.SetColumns(innerColumns);
				inner.SetTable(source); //Virtual origin
				inner.y(innerGroups, false);
				source = SqlTable.p(inner).d(alias).d(); //Make it a derived table
				ItemList<ColumnReference2> outerColumns = new ItemList<ColumnReference2>();
				ItemList<Expression> outerGroups = new ItemList<Expression>();
				// The outer builder selects clones of those same columns and groups by them, then
				// adds an aggregation call over the pair of pivot.A() and a reference to the value
				// alias.
				for (int index = 0; index < kept.V() - 1; index++) {
					ColumnReference2 column = (ColumnReference2)kept.d(index).Clone(); //Clone for the measure column list
					outerColumns.Add(column);
					outerGroups.Add(column);
				}

				string aggregation = "_@@@PIVOT_AGGREGATION@@@_";
				bool isCount = NameHelper.O(pivot.V().GetName(), AggregateNames.x);
				// The alias marker depends on whether the aggregate's name equals
				// AggregateNames.x, and the last kept column's first argument is then pointed at
				// that alias.
				string aggregateAlias = isCount ? "_@@@PIVOT_COUNT_AGGREGATION@@@_" : "_@@@PIVOT_AGGREGATION@@@_";
				ItemList<Expression> pairArguments = new ItemList<Expression>();
				string valueAlias = pivot.V().GetAlias();
				pairArguments.Add(pivot.A());
				pairArguments.Add(new ColumnReference(valueAlias));
				Call pair = new Call(PivotNames.d, pairArguments);
				ItemList<Expression> aggregateArguments = new ItemList<Expression>();
				aggregateArguments.Add(pair);
				Call aggregate = new Call(aggregation, aggregateAlias, aggregateArguments);
				outerColumns.Add(aggregate);
				Builder outer = new Builder(statement.GetDialect());
				outer.SetColumns(outerColumns);
				outer.SetTable(source); //Pivot relation as a virtual origin
				outer.y(outerGroups, false);
				outer = new SelectBuilder(outer, false, SelectBuilder.SelectMode.Grouped);
				source = SqlTable.p(outer).d(alias).d(); //Make it a derived table
				// The last kept column must be a Call, or this cast throws.
				ItemList<Expression> lastArguments = ((Call)kept.d(kept.V() - 1)).I();
				lastArguments.t(0, new ColumnReference(aggregateAlias));
			}

			// The original statement now reads from the rebuilt source and is returned wrapped in
			// a grouped SelectBuilder.
			statement.SetTable(source);
			return new SelectBuilder((Builder)statement, false, SelectBuilder.SelectMode.Grouped);
		}

		public void SetSelectList(ItemList<ColumnReference2> list) {
			selectList = list;
		}

		public void SetAdditionalSources(CacheList<ExtraSource> sources) {
			// Read only by InitializeContext, so it must be set before the resolver is created.
			additionalSources = sources;
		}
		
		public void RegisterSubqueryTranslator(JobHandle statement, SubqueryTranslator translator) {
			// Every translator stored here has its members bound by ApplyColumnRules.
			subqueryTranslators.c(statement, translator);
		}

		public SubqueryTranslator GetSubqueryTranslator(JobHandle statement) {
			return subqueryTranslators.c(statement);
		}

		public int GetResultCount(JoinKind kind) {
			return resolver.L(kind);
		}

		public JoinStrategy CreateJoinStrategy(SqlTable table) {
			// Merge join is chosen when the current statement is a SelectBuilder whose Q(table) is
			// true. Otherwise a non-empty emTestMergeJoining setting selects merge join and
			// anything else selects nested loops; merge join is also traced at Info level.
			JoinStrategy strategy = null;
			if (context.Ml().qq() != null && context.Ml().qq().m() != null) {
				JobHandle statement = context.Ml().qq().m().y();
				if (statement is SelectBuilder && ((SelectBuilder)statement).Q(table)) {
					strategy = new MergeJoinStrategy();
				}
			}
			if (strategy == null) {
				string setting = context.Mf().ET("emTestMergeJoining");
				if (setting == null || setting.Length <= 0) {
					strategy = new NestedLoopStrategy(); //Default tactic
				} else {
					strategy = new MergeJoinStrategy();
				}
			}
			if (strategy is MergeJoinStrategy) {
				ITracer tracer = TraceFactory.c((ContextHost)GetContext().Ml());
				tracer.NP("Merge join will be utilized.", TraceLevel.Info);
			}
			return strategy;
		}
		#endregion

		#region nested types
		/// <summary>
		/// Orders nodes by ascending vB(). Array.Sort is not stable, so nodes with equal values
		/// have no guaranteed order.
		/// </summary>
		public sealed class ColumnOrderComparer : IComparer<QueryNode> {
			public int Compare(QueryNode first, QueryNode second){
				return first.vB() - second.vB();
			}
		}
		
		/// <summary>
		/// Holds the commands, ordered flag and row count exactly as passed in; GetColumns returns
		/// the command array itself.
		/// </summary>
		private sealed class TranslationResult : ITranslationResult {
			private CommandText[] commands;
			private bool ordered;
			private int rowCount;

			public TranslationResult(CommandText[] commandTexts, bool isOrdered, int count) {
				commands = commandTexts;
				ordered = isOrdered;
				rowCount = count;
			}

			public CommandText[] GetColumns() {
				return commands;
			}

			public bool IsOrdered() {
				return ordered;
			}

			public int GetRowCount() {
				return rowCount;
			}
		}
		#endregion
	}
}
