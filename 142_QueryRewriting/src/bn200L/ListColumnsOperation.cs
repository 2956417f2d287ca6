/*
 * Builds column metadata in three passes that share the aq callback. The first pass gathers table
 * entries with their sys_id and super_class. The second pages through sys_dictionary, and through
 * sys_documentation when labels are wanted, turning rows into ColumnDefinitions grouped by table
 * and into labels. The third walks those entries, keeping only tables the connection also reports.
 * For each kept table it records the super_class ancestry, gathers the ancestors' columns, sorts
 * them with ColumnDefinitionComparer and writes each lowercased name once. The readingTables flag
 * tells aq which pass a row belongs to.
 */
using BT;
using Hg;
using System;
namespace bn200L {
	internal class ListColumnsOperation : OperationBase, OU, wF {
		
		private System.String catalogName;
		
		/// <summary>
		/// Driver-side table name to its columns, filled by AddColumn in the dictionary pass. It is
		/// never reset, so an ancestor's columns remain available to every descendant.
		/// </summary>
		private ibz<System.String, iqC> columnsByTable = new ibz<System.String, iqC>();
		
		/// <summary>
		/// Parent table name to the child names under it, built by BuildHierarchy for one table at
		/// a time and replaced after that table is written.
		/// </summary>
		private ibz<System.String, bMp<System.String>> childTables = new ibz<System.String, bMp<System.String>>();
		
		/// <summary>
		/// Column labels per table, filled from sys_documentation rows and read by ApplyLabel.
		/// </summary>
		private ibz<System.String, bMp<ListColumnsOperation.ColumnLabel>> labelsByTable = new ibz<System.String, bMp<ListColumnsOperation.ColumnLabel>>();
		
		/// <summary>
		/// Table entries from the first pass in the order their rows arrived; BuildHierarchy
		/// searches this list by name and by SysId.
		/// </summary>
		private bMp<ListColumnsOperation.TableEntry> tables = new bMp<ListColumnsOperation.TableEntry>();
		
		/// <summary>
		/// Lowercased column names already written for the current table, so a column that several
		/// ancestors share is written once; replaced per table.
		/// </summary>
		private iqa writtenColumns = new iqa();
		
		private iqa typeMap = new iqa();
		
		private System.String schemaName;
		
		private bool readingTables = false;
		
		/// <summary>
		/// Only set when comments are not requested, so it and useColumnComments are never both
		/// true.
		/// </summary>
		private bool useColumnLabels;
		
		private bool useColumnComments;
		
		public ListColumnsOperation() {
		}
		
		public System.String ND() {
			System.String result = null;
			return result;
		}
		
		public void NN(iTG operationContext) {
			Initialize(operationContext);
			schemaName = connection.HB();
			catalogName = connection.Hc();
			ListColumns();
		}
		
		private void ListColumns() {
			// Table rows come from sys_db_object unless the connection names another TableList;
			// the optional QueryParameter is appended as sysparm_query.
			System.String tableList = (Ha.om(connection.HN("TableList")) 
						? "sys_db_object" : connection.HN("TableList"));
			System.String queryParameter = connection.HN("QueryParameter");
			System.String url = ((((settings.YW("BaseUrl") + tableList) 
								+ ("?sysparm_fields=name,sys_id,super_class"))));
			System.String showDescriptions = settings.YW("ShowDescriptions");
			bMz knownTables = new bMz();
			// Comments win over labels: ShowDescriptions matching "ColumnComments" skips the label
			// check entirely.
			useColumnComments = Ha.eT("ColumnComments", showDescriptions);
			if ((useColumnComments == false)) {
				useColumnLabels = Ha.yg(new System.String[] {
								"ColumnLabels",
								"TableAndColumnLabels"}, showDescriptions, true);
			}
			if ((Ha.om(queryParameter) == false)) {
				url = (url + ("&sysparm_query=" + queryParameter));
			}
			settings.ck("jsonPath", "/json/result");
			settings.ck("url", url);
			settings.ck("requesttype", "GET");
			settings.ck("metadatacall", "true");
			// readingTables is true only around this first request, so aq reads rows from it as
			// table entries and reads all later rows as dictionary or documentation rows.
			readingTables = true;
			typeMap = CreateTypeMap();
			context.Hv(new KGw(), settings, this);
			readingTables = false;
			// The comments field is requested only in comments mode; fields start with "&" because
			// FetchAll puts sysparm_limit first.
			FetchAll("sys_dictionary", ("&sysparm_fields=name,sys_id,internal_type,element,reference,max_length" 
						+ (useColumnComments
								? ",comments" : "")));
			if (useColumnLabels) {
				FetchAll("sys_documentation", "&sysparm_fields=label,element,name");
			}
			try {
				// Both connection lists go into knownTables; any failure is rethrown as a
				// ListTables error wrapping the original exception.
				knownTables.g(connection.Fr(null, null, null));
				knownTables.g(connection.FJ(null, null, null));
			}
			catch (System.Exception ex) {
				throw new vd("ListTables", Ha.Ew(ex), ex);
			}
			iqz<TableEntry> entries = tables.i();
			try {
				while (entries.MoveNext()) {
					TableEntry entry = entries.Current;
					bSF metadata = ((bSF)(null));
					// Entries whose resolved name is not among knownTables are skipped, and so are
					// those whose metadata flags other:isGeneratedTable.
					System.String resolvedName = ResolveTableName(entry.Name, true);
					if (knownTables.y(resolvedName)) {
						metadata = knownTables.b(resolvedName);
					}
					else {
						continue;
					}
					if (Ha.ed(metadata.MB("other:isGeneratedTable"), false)) {
					}
					else {
						// With display table names on, the written TableName becomes the
						// connection's name for the table rather than the internal one.
						if (useDisplayTableNames) {
							entry.DisplayName = metadata.U();
						}
						// BuildHierarchy must run first, because WriteTableColumns reads
						// childTables through CollectParents.
						BuildHierarchy(entry.Name);
						WriteTableColumns(entry.Name, entry.DisplayName);
						// Reset so the next table starts with no ancestry and no written names.
						childTables = new ibz<System.String, bMp<System.String>>();
						writtenColumns = new iqa();
					}
				}
			}
			finally {
				if ((entries != null)) {
					entries.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Finds the entry named name. If it has a super_class, the entry whose SysId equals that
		/// value becomes its parent: the child is added under the parent in childTables, and the
		/// parent is processed the same way. Example: if C's super_class is B's SysId and B's is
		/// A's, then BuildHierarchy("C") leaves B→[C] and A→[B]. Only the first matching parent is
		/// used, because of the break.
		/// </summary>
		private void BuildHierarchy(System.String name) {
			iqz<TableEntry> outer = tables.i();
			try {
				while (outer.MoveNext()) {
					TableEntry child = outer.Current;
					if (Ha.eT(child.Name, name)) {
						if (Ha.om(child.SuperClass) == false) {
							iqz<TableEntry> inner = tables.i();
							try {
								while (inner.MoveNext()) {
									TableEntry parent = inner.Current;
									// SysId is matched with Equals, while names are matched
									// through Ha.eT.
									if (child.SuperClass.Equals(parent.SysId)) {
										if (childTables.ContainsKey(parent.Name)) {
											childTables.Q(parent.Name).Add(child.Name);
										}
										else {
											bMp<System.String> children = new bMp<System.String>();
											children.Add(child.Name);
											childTables.s(parent.Name, children);
										}
										BuildHierarchy(parent.Name);
										break;
									}
								}
							}
							finally {
								if ((inner != null)) {
									inner.Dispose();
								}
							}
						}
					}
				}
			}
			finally {
				if ((outer != null)) {
					outer.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Shared row callback. In the table pass it stores a TableEntry for every named row, with
		/// sys_ mapped to system_ and excluded tables left out. In later passes, a row with an
		/// internal type, an element and a table becomes a column. Any other row that has a label
		/// and an element becomes a ColumnLabel for its table.
		/// </summary>
		public void aq(ieJ row) {
			if ((readingTables != false)) {
				System.String sysId = row.YW("sys_id");
				System.String tableName = row.YW("name");
				System.String superClass = row.YW("super_class_value");
				if ((Ha.om(tableName) == false)) {
					tableName = MapSystemPrefix(tableName, true);
					if ((IsExcludedTable(tableName) == false)) {
						tables.Add(new TableEntry(sysId, tableName, superClass));
					}
				}
			}
			else {
				// document_id fields are treated as reference fields, so they also get a _link
				// column and a References target.
				System.String internalType = row.YW("internal_type_value");
				if (Ha.eT(internalType, "document_id")) {
					internalType = "reference";
				}
				System.String element = row.YW("element");
				// Checked before any mapping, so only fields whose raw internal type is domain_id
				// are flagged.
				bool isDomainId = Ha.eT(internalType, "domain_id");
				System.String tableName = MapSystemPrefix(row.YW("name"), true);
				System.String label = row.YW("label");
				System.String comments = row.YW("comments");
				if ((((internalType != null) 
							&& (Ha.om(element) == false)) 
							&& (tableName != null))) {
					bool isKey;
					isKey = Ha.eT(element, "sys_id");
					// Collection-typed entries produce no column.
					if ((Ha.eT(internalType, "collection") 
								&& (Ha.eT(internalType, "reference") == false))) {
					}
					else {
						// DataType starts as the raw internal type and is replaced by MapDataType;
						// InternalType keeps the raw value for WriteColumn.
						ColumnDefinition column = new ColumnDefinition(element, internalType, tableName, isKey, internalType, "", false, isDomainId, row.YW("max_length"));
						if ((Ha.om(comments) == false)) {
							column.Comments = comments;
						}
						MapDataType(column);
						ColumnDefinition related;
						// Example: element ref_col referencing "sys_x" gets References
						// "[system_x].[sys_id]", plus a string column ref_col_link whose
						// Projection is ref_col. That extra column is added before the column
						// itself.
						if (Ha.eT(internalType, "reference")) {
							System.String referencedTable = MapSystemPrefix(row.YW("reference_value"), true);
							column.References = (("[" 
										+ (referencedTable + "].[sys_id]")));
							related = new ColumnDefinition(column.Name
										+ ("_link"), "string", column.TableName, column.IsKey, "string", "", false, false, row.YW("max_length"));
							related.Projection = column.Name;
							AddColumn(related);
						}
						AddColumn(column);
						// In All mode every column also gets a _display_value copy with the same
						// type, reference and comments, projected from the original name.
						if ((displayValueMode == OperationBase.DisplayValueMode.All)) {
							related = new ColumnDefinition((column.Name + "_display_value"), column.DataType, column.TableName, column.IsKey, column.InternalType, column.References, column.IsPseudoColumn, false, row.YW("max_length"));
							related.Comments = column.Comments;
							related.Projection = column.Name;
							AddColumn(related);
						}
					}
				}
				else {
					// Rows with no internal type end up here, which is how sys_documentation
					// labels are collected.
					if (((label != null) 
								&& (tableName != null))) {
						if ((Ha.om(element) == false)) {
							bMp<ColumnLabel> labels = null;
							if (labelsByTable.ContainsKey(tableName)) {
								labels = labelsByTable.Q(tableName);
							}
							else {
								labels = new bMp<ColumnLabel>();
							}
							labels.Add(new ColumnLabel(element, label));
							labelsByTable.s(tableName, labels);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Appends the column to its table's list, creating the list on the table's first column.
		/// </summary>
		private void AddColumn(ColumnDefinition column) {
			iqC columns = null;
			if (columnsByTable.ContainsKey(column.TableName)) {
				columns = columnsByTable.Q(column.TableName);
			}
			else {
				columns = new iqC();
			}
			columns.Add(((System.Object)(column)));
			columnsByTable.s(column.TableName, columns);
		}
		
		/// <summary>
		/// Writes one table: it gathers all ancestors, adds the sys_tags column, takes this table's
		/// list and hands each ancestor's list that exists to columns.i. It then sorts and writes
		/// every name not yet written. tableNames starts with the table itself, so ApplyLabel
		/// checks the table's own labels before its ancestors'.
		/// </summary>
		private void WriteTableColumns(System.String tableName, System.String displayName) {
			if ((columnsByTable.s() == 0)) {
				throw KGU.E("ListColumns", "Unable to list columns for table that matches {0}. Please check whether you have configured the right scopes to access this table. ", tableName);
			}
			context.GL().YY("*");
			iqa parents = new iqa();
			CollectParents(tableName, parents);
			// Called once per written table; a repeated name is caught by writtenColumns.
			AddTagsColumn(tableName);
			iqC columns = columnsByTable.Q(tableName);
			bMp<System.String> tableNames = new bMp<System.String>();
			tableNames.Add(tableName);
			iqw keys = parents.y();
			while (keys.rF()) {
				System.String parent = keys.rq().ToString();
				iqC parentColumns = columnsByTable.Q(parent);
				if ((parentColumns != null)) {
					columns.i(parentColumns);
					tableNames.Add(parent);
				}
			}
			// Sorting puts key columns first and brings same-named columns next to each other; the
			// first one reached is written and later ones are skipped.
			Ha.dj(columns, new ColumnDefinitionComparer());
			for (int index = 0; (index < columns.w()); index = (index + 1)) {
				ColumnDefinition column = ((ColumnDefinition)(columns.o(index)));
				System.String key = column.Name.ToLower();
				if ((writtenColumns.ContainsKey(key) == false)) {
					if ((useColumnLabels != false)) {
						ApplyLabel(column, tableNames);
					}
					// tableName itself is overwritten, so every row of this table carries the
					// display name when one exists.
					if ((Ha.om(displayName) == false)) {
						tableName = displayName;
					}
					WriteColumn(column, tableName);
					writtenColumns.x(((System.Object)(key)), ((System.Object)("")));
				}
			}
		}
		
		/// <summary>
		/// Adds a varchar sys_tags column with no MaxLength to the given table; ApplyLabel gives it
		/// the fixed label "System Tags".
		/// </summary>
		private void AddTagsColumn(System.String tableName) {
			ColumnDefinition column = new ColumnDefinition("sys_tags", "varchar", tableName, false, "varchar", "", false, false, null);
			AddColumn(column);
		}
		
		/// <summary>
		/// Adds to parents every table whose child list contains tableName, then repeats for that
		/// parent, collecting all ancestors. Example: with B→[C] and A→[B], CollectParents("C")
		/// adds B and then A.
		/// </summary>
		private void CollectParents(System.String tableName, iqa parents) {
			iqw keys = childTables.m();
			while (keys.rF()) {
				System.String parent = ((System.String)(keys.rq()));
				bMp<System.String> children = childTables.Q(parent);
				iqz<System.String> enumerator = children.i();
				try {
					while (enumerator.MoveNext()) {
						System.String child = enumerator.Current;
						if (Ha.eT(child, tableName)) {
							parents.x(((System.Object)(parent)), ((System.Object)("")));
							CollectParents(parent, parents);
						}
					}
				}
				finally {
					if ((enumerator != null)) {
						enumerator.Dispose();
					}
				}
			}
		}
		
		/// <summary>
		/// Emits one metadata row. Description comes from the label in label mode, or from comments
		/// in comments mode, and is not written otherwise.
		/// </summary>
		private void WriteColumn(ColumnDefinition column, System.String tableName) {
			context.GL().Yr(true);
			context.aP("ColumnName", column.Name);
			context.aP("DataTypeName", column.DataType);
			context.aP("TableName", tableName);
			if ((useColumnLabels != false)) {
				context.aP("Description", column.Label);
			}
			else {
				if ((useColumnComments != false)) {
					context.aP("Description", column.Comments);
				}
			}
			// Decimals first get scale 4 and precision 20; a MaxLength then supplies a second
			// NumericPrecision value.
			if (Ha.eT(column.DataType, "decimal")) {
				context.aP("NumericScale", "4");
				context.aP("NumericPrecision", "20");
			}
			// For double, integer, decimal and long, MaxLength goes to NumericPrecision. Other
			// types, except datetime, bigint, float and time, get it as ColumnSize. Example: a
			// float with MaxLength 15 gets neither.
			if (((column.MaxLength != null) 
						&& (Ha.eT(column.DataType, "double") 
							|| (Ha.eT(column.DataType, "integer") 
							|| (Ha.eT(column.DataType, "decimal") 
							|| Ha.eT(column.DataType, "long")))))) {
				context.aP("NumericPrecision", column.MaxLength);
			}
			else {
				if (((column.MaxLength != null) 
							&& ((Ha.eT(column.DataType, "datetime") 
								|| (Ha.eT(column.DataType, "bigint") 
								|| (Ha.eT(column.DataType, "float") 
								|| Ha.eT(column.DataType, "time")))) == false))) {
					context.aP("ColumnSize", column.MaxLength);
				}
			}
			if ((Ha.om(column.Projection) == false)) {
				context.aP("other:projection", column.Projection);
			}
			else {
				context.aP("other:projection", column.Name);
			}
			context.aP("References", column.References);
			context.aP("BaseCatalogName", catalogName);
			context.aP("BaseSchemaName", schemaName);
			// bool concatenation writes "True" or "False".
			context.aP("IsKey", column.IsKey + "");
			context.aP("IsPseudoColumn", column.IsPseudoColumn + "");
			context.aP("other:internaldatatype", column.InternalType);
			context.aP("other:internalname", column.Name);
			if ((column.IsDomainId == true)) {
				context.aP("other:domainid", "true");
			}
			context.Gc();
		}
		
		/// <summary>
		/// In True or All display mode every column becomes string. Otherwise the lowercased
		/// internal type is looked up in typeMap, and unknown types also become string. Example:
		/// glide_date_time becomes datetime, while html becomes string.
		/// </summary>
		private void MapDataType(ColumnDefinition column) {
			System.String dataType = column.DataType;
			if (((displayValueMode == OperationBase.DisplayValueMode.True) 
						|| ((displayValueMode == OperationBase.DisplayValueMode.All) 
							|| (typeMap.ContainsKey(dataType.ToLower()) == false)))) {
				column.DataType = "string";
			}
			else {
				column.DataType = ((System.String)(typeMap.i(dataType.ToLower())));
			}
		}
		
		/// <summary>
		/// One row from the table pass; SuperClass holds the parent's sys_id as it was returned.
		/// </summary>
		private sealed class TableEntry {
			
			public System.String SysId;
			
			public System.String Name;
			
			public System.String SuperClass;
			
			/// <summary>
			/// Set only when display table names are in use, and used as the written TableName.
			/// </summary>
			public System.String DisplayName;
			
			public TableEntry(System.String sysId, System.String name, System.String superClass) {
				this.SysId = sysId;
				this.Name = name;
				this.SuperClass = superClass;
			}
		}
		
		/// <summary>
		/// Lowercased internal type names mapped to the driver's type names; several types share
		/// one target, such as number, longint and glide_duration all mapping to bigint.
		/// </summary>
		private static iqa CreateTypeMap() {
			iqa map = new iqa();
			map.x(((System.Object)("integer")), ((System.Object)("integer")));
			map.x(((System.Object)("float")), ((System.Object)("float")));
			map.x(((System.Object)("double")), ((System.Object)("double")));
			map.x(((System.Object)("decimal")), ((System.Object)("decimal")));
			map.x(((System.Object)("number")), ((System.Object)("bigint")));
			map.x(((System.Object)("longint")), ((System.Object)("bigint")));
			map.x(((System.Object)("date")), ((System.Object)("date")));
			map.x(((System.Object)("glide_date")), ((System.Object)("date")));
			map.x(((System.Object)("glide_date_time")), ((System.Object)("datetime")));
			map.x(((System.Object)("date_time")), ((System.Object)("datetime")));
			map.x(((System.Object)("due_date")), ((System.Object)("datetime")));
			map.x(((System.Object)("glide_time")), ((System.Object)("time")));
			map.x(((System.Object)("glide_duration")), ((System.Object)("bigint")));
			map.x(((System.Object)("price")), ((System.Object)("decimal")));
			map.x(((System.Object)("currency")), ((System.Object)("decimal")));
			map.x(((System.Object)("boolean")), ((System.Object)("boolean")));
			map.x(((System.Object)("percent_complete")), ((System.Object)("decimal")));
			iqa result = map;
			return result;
		}
		
		/// <summary>
		/// Starts with sysparm_limit set to PageSize, followed by the given fields. After each
		/// request it continues with the URL returned by request.x() and stops after the request
		/// where Ha.om is true for that value.
		/// </summary>
		public void FetchAll(System.String tableName, System.String fields) {
			bool hasMore = true;
			System.String url = (((settings.YW("BaseUrl") + tableName) 
						+ ("?sysparm_limit=" + settings.YW("PageSize"))));
			url = (url + fields);
			while (hasMore) {
				settings.ck("url", url);
				KGw request = new KGw();
				context.Hv(request, settings, this);
				System.String next = request.x();
				if (Ha.om(next)) {
					hasMore = false;
				}
				url = next;
			}
		}
		
		/// <summary>
		/// sys_tags always gets "System Tags". Any other column takes the first label whose Element
		/// matches its name, searching tableNames in order; with no match Label is left as it was,
		/// which is null for a column that has no label yet.
		/// </summary>
		public void ApplyLabel(ColumnDefinition column, bMp<System.String> tableNames) {
			if (Ha.eT(column.Name, "sys_tags")) {
				column.Label = "System Tags";
				return;
			}
			iqz<System.String> names = tableNames.i();
			try {
				while (names.MoveNext()) {
					System.String tableName = names.Current;
					if (labelsByTable.ContainsKey(tableName)) {
						bMp<ColumnLabel> labels = labelsByTable.Q(tableName);
						iqz<ColumnLabel> enumerator = labels.i();
						try {
							while (enumerator.MoveNext()) {
								ColumnLabel entry = enumerator.Current;
								if (Ha.eT(entry.Element, column.Name)) {
									column.Label = entry.Label;
									return;
								}
							}
						}
						finally {
							if ((enumerator != null)) {
								enumerator.Dispose();
							}
						}
					}
				}
			}
			finally {
				if ((names != null)) {
					names.Dispose();
				}
			}
		}
		
		/// <summary>
		/// One sys_documentation entry pairing a column element with its label.
		/// </summary>
		private sealed class ColumnLabel {
			
			public System.String Element;
			
			public System.String Label;
			
			public ColumnLabel(System.String element, System.String label) {
				this.Element = element;
				this.Label = label;
			}
		}
	}
}
