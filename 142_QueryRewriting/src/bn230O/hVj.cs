using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace bn230O {
	// --------------------------------------------
	//
	//    hVj (Columns)
	//
	//       Use the given Connection to return column
	//       metadata for columns in various ways.
	//
	// --------------------------------------------
	
	internal partial class hVj : hVn, tE, SGV {

		/// <summary>
		/// Initializes the object with the given connection and request. Depending on the
		/// given Columns request, various metadata will be returned.
		/// </summary>
		public void aV(CtZ connection) {
			
			s(connection);
			
			//Assign schema and catalog to the module for
			//case where we can't determine it from results.
			schemaName = ehd.gt();
			catalogName = ehd.gu();

			//Request and output the column metadata
			LoadColumns();

		}
		
		/// <summary>
		/// Requests the metadata of the columns and outputs them.
		/// </summary>
		private void LoadColumns() {

			string showDescriptions = u.KB("ShowDescriptions");

			//Check whether column comments are requested
			useComments = lk.Ns("ColumnComments", showDescriptions);

			//Otherwise check whether column labels are requested
			if (!useComments) {
				useLabels = lk.kn(new string[] { "ColumnLabels", "TableAndColumnLabels" }, showDescriptions, true);
			}

			//Get table metadata.  The metadata shows how
			//tables relate to one another. This is where we
			//want to start.
				
			try {
				tableMetadata = ehd.E(null, null, null, true);
			} catch (Exception ex) {
				throw new YP("ListTables", lk.HD(ex), ex);
			}

			//Figure out whether we have a specific table to get columns for
			string sqlTables = "";
			string how = "";
				
			string tableName = u.KB("tableName");

			bool getColumns = true;
			bool getForeign = true;

			if (!lk.fC(tableName)) {

				if (IsUnknownTable(tableName)) {
					return;
				}

				//If YES, add the table and any supers to the query.
				SEr<string> tables = new SEr<string>();
				// For a table, its own columns and its parents' columns come from sys_dictionary,
				// and view fields are skipped. For a view, only the view's source tables are
				// queried, keyed by the view's sys_id.
				if (lk.Ns(tableMetadata.X(tableName), "TABLE")) {
					getForeign = false;
					this.CollectTableHierarchy(tableName, tables);
				} else {
					// A view has no sys_dictionary rows of its own, so its columns come from its
					// source tables.
					getColumns = false;

					CGj parentItem = tableMetadata.C(tableName);
					how = parentItem.hx("other:parentsysid");
					tables.Add(parentItem.hx("other:internalname"));
				}

				sqlTables = JoinTableNames(tables);
			}

			//Set some metadata for later
			u.fh("jsonPath", "/json/result");
			u.fh("requesttype", "GET");
			u.fh("metadatacall", "true");

			//Build the map of internal types to data types.
			typeMap = CreateTypeMap();
			//Build api endppoint for sys_dictionary
			if (getColumns) {
				RequestDictionary(sqlTables);
			}
			// View fields are only requested when views are enabled, and never when the request
			// names a single table.
			if (getForeign && lk.Nt(u.KB("IncludeDatabaseViews"), false)) {
				RequestViewFields(how);
			}

			//Build the URL for labels
			if (useLabels) {

				requestType = BA.sys_documentation;

				string queryL = lk.NR(sqlTables, "");

				if (!lk.fC(queryL)) {
					queryL = "&sysparm_query=nameIN" + lk.fw(queryL);
				}

				H("sys_documentation", "&sysparm_fields=label,element,name" + queryL);

			}

			//Output the collected columns
			OutputColumns(tableName);
				
		}
			
		// Sets up API calls for columns included in db views
		private void RequestViewFields(string how) {

			requestType = BA.sys_db_view_table;

			H("sys_db_view_table", "&sysparm_fields=sys_id,view,table,variable_prefix" + (lk.fC(how) ? "" : "&sysparm_query=" + lk.fw("view=" + how)));

			string viewTableQuery = "";
				
			// we can only retrieve the fields of included tables
			if (!lk.fC(how)) {

				// With no known source tables for this view, no field query runs and the view's
				// columns stay unfiltered.
				if (!(this.viewTables.ContainsKey(how) && this.viewTables.O(how).ot() > 0)) {
					return;
				}

				hhY oids = new hhY();
				foreach (hVX built in this.viewTables.O(how)) {

					if (oids.T() > 0) {
						oids.KY(",");
					}
					oids.KY(built.o);
				}

				viewTableQuery = "&sysparm_query=view_tableIN" + lk.fw(oids.ToString());
			}
			requestType = BA.sys_db_view_table_field;
			H("sys_db_view_table_field", "&sysparm_fields=view_table,field" + viewTableQuery);
		}

		// Sets up API calls for columnName, columnType and columnDescription
		private void RequestDictionary(string tables) {

			// An empty table list leaves out the filter, so the dictionary for every table is
			// fetched.
			tables = (lk.fC(tables) ? "" : "&sysparm_query=nameIN" + lk.fw(tables));

			requestType = BA.sys_dictionary;

			string descriptionFields = (useComments ? ",comments" : "");
			H("sys_dictionary", "&sysparm_fields=name,sys_id,internal_type,element,reference,max_length" + descriptionFields + tables);

		}

		/// <summary>
		/// Walks the parent chain by recursion, adding the table first and then its ancestors, so
		/// the list runs from child to root. The break makes sure each level is followed only once.
		/// </summary>
		private void CollectTableHierarchy(string token, SEr<string> tables) {
			CGj tp = tableMetadata.C(token);

			string currentName = tp.hx("other:internalname");

			tables.Add(lk.fx(currentName));

			string parentTable = tp.hx("other:parenttableid");

			if (!lk.fC(parentTable)) {

				CGj[] allTables = tableMetadata.T();

				foreach (var item in allTables) {
					if (lk.Ns(parentTable, item.hx("other:parentsysid"))) {
						this.CollectTableHierarchy(item.b(), tables);
						break;
					}
				}

			}
		}

		private string JoinTableNames(SEr<string> list) {

			hhY sb = new hhY();
				
			foreach (var item in list) {

				if (sb.T() > 0) {
					sb.KY(",");
				}

				sb.KY(hVn.T(item, false));
					
			}

			return sb.ToString();
		}

		//Processes a row returned by the Columns request.
		//Each row holds metadata about the columns that
		//will be returned to the user.
		public void dj(hGk row) {
				
			// Each request sets requestType before calling H, and every row that comes back is
			// routed by that value.
			switch (requestType) {

				case BA.sys_dictionary:
					this.AddDictionaryColumn(row);
					break;
						
				case BA.sys_documentation: 
					this.AddLabel(row);
					break;

				case BA.sys_db_view_table:
					this.AddViewTable(row);
					break;

				case BA.sys_db_view_table_field:
					this.AddViewTableField(row);
					break;

			}

		}

		//Adds table mappings from view ids
		private void AddViewTable(hGk row) {

			string viewValue = row.KB("view_value");
			string sys_id = row.KB("sys_id");
			string table = row.KB("table");

			string varPrefix = lk.NR(row.KB("variable_prefix"), "");
			
			if(!(lk.fC(viewValue) || lk.fC(sys_id) || lk.fC(table))) {
				
				if(!this.viewTables.ContainsKey(viewValue)) {
					this.viewTables.aK(viewValue, new SEr<hVX>());
				}

				SEr<hVX> reps = this.viewTables.O(viewValue);

				string answer = hVn.T(table, true);

				reps.Add(new hVX(sys_id, answer, varPrefix, this.FindTableName(answer)));
			}
		}

		//Adds the fields of a view table
		private void AddViewTableField(hGk row) {

			string viewTable = row.KB("view_table_value");
			string field = row.KB("field");

			if (!(lk.fC(viewTable) || lk.fC(field))) {

				if (!this.viewTableFields.ContainsKey(viewTable)) {
					this.viewTableFields.aK(viewTable, new SEr<string>());
				}

				SEr<string> fields = this.viewTableFields.O(viewTable);
				fields.Add(field);
			}
		}

		//Stores the labels of columns by table
		private void AddLabel(hGk row) {

			string elt = row.KB("element");
			string newColName = hVn.T(row.KB("name"), true);
			string newColLabel = row.KB("label");
			
			if (!(lk.fC(newColName) || lk.fC(newColLabel) || lk.fC(elt))) {

				newColName = lk.fx(newColName);

				SEr<hVf> currentList = this.labelsByTable.ContainsKey(newColName) ? 
					this.labelsByTable.O(newColName) :
						new SEr<hVf>();
							
				currentList.Add(new hVf(elt, newColLabel));

				this.labelsByTable.aK(newColName, currentList);
			}
		}

		private void AddDictionaryColumn(hGk row) {
			
			string intType = row.KB("internal_type_value");

			//Document_ids reference documents.
			if (lk.Ns(intType, "document_id")) {
				intType = "reference";
			}

			string element = row.KB("element");
			bool isDomainId = lk.Ns(intType, "domain_id");
			string tableName = hVn.T(row.KB("name"), true);
			string comment = row.KB("comments");
			string referenceTable = row.KB("reference_value");

			// A row missing its type, element or table name is dropped, so no partial column is
			// ever stored.
			if (!(intType == null || lk.fC(element) || tableName == null)) {

				//Skip array collections that are
				//not also references.
				if (lk.Ns(intType, "collection") && !lk.Ns(intType, "reference")) {
					return;
				}

				bool isResourceId = lk.Ns(element, "sys_id");
				
				string dataType = this.GetDataType(intType);
				string maxLength = GetColumnSize(row.KB("max_length"), tableName, element, intType, dataType);

				// A precision is kept only for data types coded 16; for those, GetColumnSize
				// returns null unless the column has a fixed size override.
				string precision = SYQ.R(dataType) == 16 ? maxLength : null;

				hVE column = new hVE(element, dataType, tableName, isResourceId, intType, "", false, isDomainId, maxLength, isResourceId);

				if (!(lk.fC(comment))) {
					column.N = comment;
				}

				//Handle foreign keys
				if (lk.Ns(intType, "reference") && !lk.fC(referenceTable)) {

					string reference = hVn.T(referenceTable, true);
					// A foreign key always points at the referenced table's sys_id column.
					column.X = "[" + reference + "].[sys_id]";

					// The _link companion column is added before the reference column itself, and
					// it projects back to the source column through ehr.
					hVE link = new hVE(column.h + "_link", "string", column.D, column.ehq, "string", "", false, false, precision, false);
					link.ehr = column.h;

					this.AddColumn(link);
				}

				this.AddColumn(column);

				// Create a convenience display_value column
				if (ehe == hVn.Bh.All) {

					hVE displayValue = new hVE(
						lk.bc(e, column.h),
						"string",
						column.D,
						column.ehq,
						column.m,
						"",
						column.R,
						false,
						precision,
						false,
						column.h + "_display_value"
						);

					displayValue.N = column.N;
					displayValue.ehr = column.h;

					this.AddColumn(displayValue);

				}

			}

		}

		/// <summary>
		/// Adds a column to our map of all
		/// columns for current session.
		/// </summary>
		/// <param name="column">An object of type hVE containing information about a column.</param>
		private void AddColumn(hVE column) {
			// The table name is lower-cased on both read and write.
			SEr<hVE> list = columnsByTable.ContainsKey(lk.fx(column.D)) ? columnsByTable.O(lk.fx(column.D)) : new SEr<hVE>();
			list.Add(column);
			columnsByTable.aK(lk.fx(column.D), list);
		}

		//Outputs the columns of the given table or view,
		//or of all known tables and views if none is given.
		private void OutputColumns(string tableName) {

			if (lk.fC(tableName)) {

				CGj[] allTables = tableMetadata.T();

				foreach (CGj table in allTables) {
					if (this.IsUnknownTable(table.b())) {
						continue;
					}
					if (lk.Ns(table.s(), "TABLE")) {
						OutputTableColumns(table.b());
					} else {
						OutputViewColumns(table.b(), false);
					}
				}

				return;
			}

			if (lk.Ns(tableMetadata.X(tableName), "TABLE")) {
				OutputTableColumns(tableName);
			} else {
				OutputViewColumns(tableName, true);
			}

		}

		private void OutputTableColumns(string tableName) {

			foreach (hVE current in GetTableColumns(tableName)) {
				this.AddSchemaRow(current, tableName);
			}

		}

		private SEr<hVE> GetTableColumns(string tableName) {

			SEr<hVE> answer = new SEr<hVE>();
			HashSet<string> uniqueColumns = new HashSet<string>();
			SEr<string> list = new SEr<string>();
			this.CollectTableHierarchy(tableName, list);

			// Tables are visited child first, so a column redefined on a child wins over the same
			// column inherited from a parent.
			foreach (string stripped in list) {
				if (this.columnsByTable.ContainsKey(stripped)) {

					foreach (hVE current in this.columnsByTable.O(stripped)) {

						// The cached column is copied before any label is set, so shared entries
						// in columnsByTable stay unchanged across tables.
						hVE copy = current.w();

						if (!(uniqueColumns.Contains(copy.h))) {

							if (useLabels) {
								//Look up the label of the column
								this.Q(copy, list);
							}

							answer.Add(copy);
							uniqueColumns.Add(copy.h);

						}

					}

				}
			}

			// An empty result is logged as a likely scope problem and returned as it is, with no
			// sys_tags column added.
			if (answer.ot() <= 0 && ehd.gn() != null) {
				ehd.gn().rB(1, "META", lk.bc("Unable to list columns for table that matches {0}. Please check whether you have configured the right scopes to access this table. ", tableName));
				return answer;
			}

			//Add system_tags
			answer.Add(new hVE("sys_tags", "varchar", tableMetadata.PV(tableName, "other:internalname"), false, "varchar", "", false, false, null, "System Tags", "System Tags", null, false, ""));

			// Sorts key columns first, because the comparer treats any key as "a"; the remaining
			// columns follow in case-insensitive name order.
			lk.bd(answer, new hVD());

			return answer;
		}

		private void OutputViewColumns(string viewName, bool tableName) {

			CGj view = tableMetadata.C(viewName);

			string viewId = view.hx("other:parentsysid");

			string internalName = view.hx("other:internalname");

			if (this.viewTables.ContainsKey(viewId)) {

				bool foundPossiblyPseudo = false;

				foreach (hVX tableMeta in this.viewTables.O(viewId)) {

					if (!(lk.fC(tableMeta.L))) {

						//For describeColumns, use the table name.
						//For query, use the view name.
						if (tableName) {
							foundPossiblyPseudo = AddDescribedViewColumns(viewName, tableMeta, internalName);
						} else {
							foundPossiblyPseudo = AddCachedViewColumns(viewName, tableMeta, internalName);
						}

					}

					// This runs once per source table, so a table with no matching columns is
					// logged even when an earlier one matched. The flag is replaced, not
					// accumulated, on each pass.
					if (!(foundPossiblyPseudo || ehd.gn() == null)) {
						ehd.gn().rB(1, "META", lk.bc("Unable to list all columns for view that matches {0}. Please check whether you have configured the right scopes to access this view or any of the composing tables. Additionally, make sure this Database View contains at least one source table.", viewName));
					}

				}

			}

		}


		/// <summary>
		/// Adds the collected columns of a table of the view to the information schema,
		/// returning a Boolean of TRUE if any columns were found        
		/// </summary>
		/// <param name="viewname">A string containing the view name.</param>
		/// <param name="tableMeta">An object with information stored about the current table.</param>
		/// <param name="internalName">A string storing the table name.</param>
		/// <returns>Whether the column was found or not.</returns>
		private bool AddCachedViewColumns(string viewname, hVX tableMeta, string internalName) {

			SEr<hVE> list = GetTableColumns(tableMeta.L);
			string prefix = lk.fC(tableMeta.U) ? "" : tableMeta.U + "_";							
			bool foundOne = false;

			foreach (hVE current in list) {
				if (!this.IsExcludedFromView(current.h, current.ehr, tableMeta.o)) {

					if (!foundOne) foundOne = true;

					this.AddViewColumn(current, viewname, prefix, internalName);

				}
			}

			return foundOne;

		}

		/// <summary>
		/// Adds the described columns of a table of the view to the information schema,
		/// returning a Boolean of TRUE if any columns were found        
		/// </summary>
		/// <param name="viewname">A string containing the view name.</param>
		/// <param name="tableMeta">An object with information stored about the current table.</param>
		/// <param name="internalName">A string storing the table name.</param>
		/// <returns>Whether the column was found or not.</returns>
		private bool AddDescribedViewColumns(string viewname, hVX tableMeta, string internalName) {

			Qh info = null;

			try {
				info = oj.v(a, tableMeta.L);
			}
			catch (YP excep) {

				// Ignore any errors from this call
				if (ehd.gn() != null) {
					ehd.gn().rB(1, "META", excep.X());
				}
			}

			bool foundOne = false;

			//For viewMeta requests, use view name
			if (info != null) {

				string prefix = lk.fC(tableMeta.U) ? "" : tableMeta.U + "_";

				SZB[] described = info.O();

				foreach (var item in described) {

					hVE column = this.ToElement(item);

					if (!this.IsExcludedFromView(column.h, column.ehr, tableMeta.o)) {

						if (!foundOne) foundOne = true;

						this.AddViewColumn(column, viewname, prefix, internalName);

					}

				}

			}

			return foundOne;

		}

		/// <summary>
		/// Prepares a hVE for adding to the system-cached map of columns.
		/// This is what differed a column saying it's on a table vs. a view in 
		/// describeColumns.
		/// </summary>
		/// <param name="column">The column to add.</param>
		/// <param name="viewname">A string containing the view name.</param>
		/// <param name="prefix">A string containing the prefix.</param>
		/// <param name="internalname">A string containing the internal name.</param>
		private void AddViewColumn(hVE column, string viewname, string prefix, string internalname) {

			// The view's variable prefix is put in front of the name, the projection and the
			// display path, so the same column from two source tables stays distinct. A prefix of
			// "a" turns "name" into "a_name".
			column.h = prefix + column.h;

			column.ehr = !lk.fC(column.ehr) ? prefix + column.ehr : column.ehr;
			column.Y = !lk.fC(column.Y) ? prefix + column.Y : column.Y;

			//After the first instance of the column, there
			// isn't any reason to note the column name again
			column.ehq = false;

			SEr<string> tables = new SEr<string>();

			tables.Add(internalname);

			if (useLabels) {

				this.Q(column, tables);

			}

			this.AddSchemaRow(column, viewname);

		}

		private bool IsExcludedFromView(string colName, string colAlias, string viewTableId) {

			SEr<string> list;

			bool filtered;
			bool contains = this.viewTableFields.ContainsKey(viewTableId);

			if (!contains) {
				filtered = false;

			} else {
				
				list = this.viewTableFields.O(viewTableId);
				// A column passes when either its name or its projection alias is one of the view
				// table's listed fields. With no listed fields, every column passes.
				filtered = !list.Contains(colName) && !list.Contains(colAlias);

			}

			return filtered;
		}

		//Finds the name of the table with the given internal name.
		private string FindTableName(string provobj) {

			CGj[] allTables = tableMetadata.T();

			foreach (var tableMeta in allTables) {

				if (!(lk.Ns(tableMeta.s(), "TABLE") && lk.Ns(tableMeta.hx("other:internalname"), provobj))) {
					continue;
				}

				string internalName = tableMeta.b();
				return internalName;
			}

			return null;
			
		}
			
		private string GetColumnSize(string length, string colName, string elemName, string intlType, string intlDT) {

			string elm = lk.fx(lk.NR(intlType, ""));

			// Translated HTML and task.description always get a size of 65536, ahead of every
			// other size rule.
			if (elm.Equals("translated_html")) {
				return "65536";
			}

			colName = lk.NR(colName, "");
			elemName = lk.NR(elemName, "");

			string test = lk.fx(colName + "." + elemName);

			if (test.Equals("task.description")) {
				return "65536";
			}

			if (SYQ.R(intlDT) == 16) {
				return null;
			}
				
			// For data types coded 7, the size is raised to at least the MinimumDecimalPrecision
			// setting, which defaults to 0. A length of 10 with a setting of 15 gives 15.
			if (SYQ.R(intlDT) == 7) {
				string minDecSetting = lk.NR(ehd.gd("MinimumDecimalPrecision"), "0");
				return lk.fR(System.Math.Max(lk.fq(length), lk.fq(minDecSetting)));
			}

			return length;
		}

		// Populates data returned by the Describe request into table schema rows.
		private void AddSchemaRow(hVE element, string tableName) {

			a.nf().KM("*");
			a.nf().Kh(true);
			a.Mq("ColumnName", element.h);
			a.Mq("DataTypeName", element.E);
			a.Mq("TableName", tableName);

			// Labels are used as descriptions, otherwise comments if requested
			if (useLabels) {
				a.Mq("Description", element.b);
			} else if (useComments) {
				a.Mq("Description", element.N);
			}
			
			// Every decimal column gets scale 4 and precision 20. A numeric size set later
			// overrides that precision.
			if (lk.Ns(element.E, "decimal")) {
				a.Mq("NumericScale", "4");
				a.Mq("NumericPrecision", "20");
			}

			if ((element.u != null)) {

				//Date/time, floats and bigints
				//don't have a size value.
				if (this.IsNumeric(element.E)) {
					a.Mq("NumericPrecision", element.u);
				} else if (!(lk.Ns(element.E, "datetime") || lk.Ns(element.E, "bigint") || lk.Ns(element.E, "float") || lk.Ns(element.E, "time"))) {
					a.Mq("ColumnSize", element.u);
				}

			}

			// The projection falls back to the column name when no alias is set.
			if (!lk.fC(element.ehr)) {
				a.Mq("other:projection", element.ehr);
			} else {
				a.Mq("other:projection", element.h);
			}

			a.Mq("References", element.X);
			a.Mq("BaseCatalogName", catalogName);
			a.Mq("BaseSchemaName", schemaName);
			a.Mq("IsKey", element.ehq ? "true" : "false");
			a.Mq("IsPseudoColumn", element.R ? "true" : "false");
			a.Mq("other:internaldatatype", element.m);
			a.Mq("other:internalname", element.h);

			if (element.n) {
				a.Mq("other:domainid", "true");
			}

			a.Mq("other:isResourceId", element.v ? "true" : "false");

			if (ehe == hVn.Bh.All) {
				a.Mq("other:displayvaluepath", lk.NR(element.Y, ""));
			}

			a.nl();

		}

		private bool IsNumeric(string behaviorType) {
			return (lk.Ns(behaviorType, "double") || lk.Ns(behaviorType, "integer") || lk.Ns(behaviorType, "int") || lk.Ns(behaviorType, "decimal") || lk.Ns(behaviorType, "long"));
		}

		//Transforms type info from Describable and query
		//versions of column meta-data into the ElementDetail
		//structure that we use to introspect the metadata.
		private hVE ToElement(SZB d) {

			string iType = SYQ.C(d.i());
				
			hVE question = new hVE(
				d.hx("other:internalname"),
				iType,
				d.L(),
				false,
				d.hx("other:internaldatatype"),
				d.hx("References"),
				lk.Nt(d.hx("IsPseudoColumn"), false),
				lk.Nt(d.hx("other:domainid"), false),
				string.Concat(this.IsNumeric(iType) ? d.p() : d.k()),
				d.fL(),
				d.fL(),
				d.hx("other:projection"),
				lk.NP(d.hx("other:isResourceId"), false),
				lk.NR(d.hx("other:displayvaluepath"), "")
				);

			return question;
		}

		private string GetDataType(string internalT) {

			// In display mode every column is reported as a string, because the values come back
			// as display text.
			if (ehe == hVn.Bh.Display || !this.typeMap.ContainsKey(internalT.ToLower())) {
				return "string";
			}

			return this.typeMap.O(internalT.ToLower());

		}

		
		// creates a map of non-primitive types to base data types
		private static CEX<string, string> CreateTypeMap() {

			CEX<string, string> map = new CEX<string, string>();

			map.aK("integer", "integer");
			map.aK("float", "float");
			map.aK("double", "double");
			map.aK("decimal", "decimal");
			map.aK("number", "bigint");
			map.aK("longint", "bigint");
			map.aK("date", "date");
			map.aK("glide_date", "date");
			map.aK("glide_date_time", "datetime");
			map.aK("calendar_date_time", "datetime");
			map.aK("date_time", "datetime");
			map.aK("due_date", "datetime");
			map.aK("glide_time", "time");
			map.aK("glide_duration", "bigint");
			map.aK("price", "decimal");
			map.aK("currency", "decimal");
			map.aK("boolean", "boolean");
			map.aK("percent_complete", "decimal");

			return map;
		}
			
		// Runs a request against the backend, receiving
		// an HTTP result and then having rows added
		// via an underlying dataHandler object.
		public void H(string type, string query) {

			// Allow users to limit the API results per Describe call
			int pageSize = lk.Nb(u.KB("PageSize"), 10000);

			// A zero or negative page size would keep the offset from advancing, so it falls back
			// to the default of 10000.
			if (pageSize <= 0) {
				pageSize = 10000;
			}

			// Go past the 10k limit by paginating the results until there are no
			// more rows.
			int offset = 0;

			// The first request carries no offset, and later pages add or replace sysparm_offset;
			// the loop stops once the offset reaches the row total the handler reports. With
			// pageSize 10000 and 25000 rows, the requests use offsets 0, 10000 and 20000.
			hDY url = new hDY(u.KB("BaseUrl") + type + "?sysparm_limit=" + pageSize + query);

			url.R(false);

			han handler;

			do {

				u.fh("url", url.ToString());

				handler = new han(a);

				// A failed page is logged and paging goes on, so one bad page does not abort the
				// metadata call.
				try {
					a.gt(handler, u, this);
				}
				catch (SBl ex) {
					if (ehd.gn() != null) {
						ehd.gn().rB(1, Ph.V, ex);
					}
				}

				// The offset moves forward even when the page failed, which keeps the loop from
				// retrying the same page forever.
				offset += pageSize;

				string valOf = lk.fR(offset);

				if (url.D("sysparm_offset")) {
					url.k("sysparm_offset", valOf);
				} else {
					url.A("sysparm_offset", valOf);
				}

			} while (offset < handler.C());

		}

		/// <summary>
		/// Once the element is known, we can
		/// lookup the label for that column in the
		/// map of labels.
		/// </summary>
		/// <param name="element">An object of type hVE containing the element detail.</param>
		/// <param name="tables">The tables to look the label up in.</param>
		public void Q(hVE element, SEr<string> tables) {

			foreach (string table in tables) {
				// The table name is lower-cased for the key check and the lookup. The first
				// matching label wins.
				if (this.labelsByTable.ContainsKey(lk.fx(table))) {
					SEr<hVf> labels = this.labelsByTable.O(lk.fx(table));
					foreach (hVf answer in labels) {

						if (lk.Ns(answer.i, element.h)) {
							element.b = answer.C;
							return;
						}

					}
				}
			}
		}

		/// <summary>
		/// Determines whether the given table or view is unknown.
		/// </summary>
		/// <param name="token">A string containing the name of the table or view.</param>
		/// <returns>Returns true if no internal name is known for the table.</returns>
		private bool IsUnknownTable(string token) {

			bool flag = lk.fC(tableMetadata.PV(token, "other:internalname"));
			return flag;
		}

		public string dt() {
			string flag = null;
			return flag;
		}

		//Stores the columns by table name
		private readonly CEX<string, SEr<hVE>> columnsByTable = new CEX<string, SEr<hVE>>();

		//Stores the column labels by table name
		private readonly CEX<string, SEr<hVf>> labelsByTable = new CEX<string, SEr<hVf>>();

		//Maps view ids to their tables
		private readonly CEX<string, SEr<hVX>> viewTables = new CEX<string, SEr<hVX>>();

		//Maps view table ids to their field names.
		private readonly CEX<string, SEr<string>> viewTableFields = new CEX<string, SEr<string>>();

		// Variables for the schema gathering

		private SEw tableMetadata = new SEw();
		private CEX<string, string> typeMap = new CEX<string, string>();

		//Holds the action to be performed:
		//sys_dictionary, sys_documentation, sys_db_view_table, sys_db_view_table_field
		private BA requestType;

		// Variables for Describe
		private string catalogName;
		private string schemaName;

		//Initializes flags used
		//by the algorithm.
		private bool useComments;
		private bool useLabels;
	}

	// Zipped representation of view_table 
	internal class hVX {

		public string o;
		public string R;
		public string L;
		public string U;

		public hVX(string sysId, string internalName, string prefix, string tableName) {
			this.o = sysId;
			this.R = internalName;
			this.U = prefix;
			this.L = tableName;
		}
	}

	//A class that details out the parts of an element
	//so that we can break out the element handling
	//into methods.
	internal class hVE {

		public string h;
		public string E;
		public string D;
		public string m;
		public string X;
		public string u;
		public bool n;
		public string b;
		public string N;
		public string ehr;
		public string Y;

		public bool ehq = false;
		public bool R = false;
		public bool v = false;

		//Represents a table or view Column
		public hVE(string name, string dataType, string tableName, bool isKey, string internalType, string references, bool isPseudo, bool isDomainId, string size, bool isResourceId) {
			this.h = name;
			this.E = dataType;
			this.D = tableName;
			this.m = internalType;
			this.ehq = isKey;
			this.X = references;
			this.u = size;
			this.R = isPseudo;
			this.n = isDomainId;
			this.v = isResourceId;
		}

		public hVE(string name, string dataType, string tableName, bool isKey, string internalType, string references, bool isPseudo, bool isDomainId, string size, bool isResourceId, string displayValuePath) : this(name, dataType, tableName, isKey, internalType, references, isPseudo, isDomainId, size, isResourceId) {
			this.Y = displayValuePath;
		}

		public hVE(string name, string dataType, string tableName, bool isKey, string internalType, string references, bool isPseudo, bool isDomainId, string size, string label, string comment, string projection, bool isResourceId, string displayValuePath) : this(name, dataType, tableName, isKey, internalType, references, isPseudo, isDomainId, size, isResourceId, displayValuePath) {
			this.b = label;
			this.N = comment;
			this.ehr = projection;
		}

		public hVE w() {

			hVE copy = new hVE(
				this.h,
				this.E,
				this.D,
				this.ehq,
				this.m,
				this.X,
				this.R,
				this.n,
				this.u,
				this.b,
				this.N,
				this.ehr,
				this.v,
				this.Y
				);

			return copy;
		}
	}

	//Associates a label with an element.
	internal class hVf {

		public string i;
		public string C;

		public hVf(string element, string label) {
			this.i = element;
			this.C = label;
		}
	}

	// order by primary key and then by column name
	internal class hVD : IComparer<hVE> {

		public int Compare(hVE x, hVE y) {

			string first = x.h;
			string second = y.h;

			// Any key column sorts as "a", so keys come before most other names; two keys compare
			// as equal.
			if (x.ehq) {
				first = "a";
			}

			if (y.ehq) {
				second = "a";
			}

			int result = System.String.Compare(first, second, System.StringComparison.OrdinalIgnoreCase);

			return result;
		}
	}
}
