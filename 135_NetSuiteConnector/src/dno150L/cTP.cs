/*
 * Lists NetSuite tables: LO turns rows from a standard-table request into TableInfo entries, using
 * a record-type request for lookups, and under the tableName condition below adds custom record
 * and custom list tables. Requests take this as receiver, and their rows are read from the shared
 * cjp list that LZ appends to, so each request is preceded by cjp.Clear(). Entries stay
 * name-sorted in tables, and PushTables passes them to cjq filtered by tableFilter.
 */
namespace dno150L {
	internal class cTP : cdL, Lc, hd {
		private cQc context;
		private string tableFilter = "";
		/// <summary>
		/// TableInfo entries in name order; InsertTable keeps the order and renames duplicates.
		/// </summary>
		private ckQ tables = new ckQ();
		/// <summary>
		/// Lower-cased record type value mapped to its original spelling, for GetRecordType.
		/// </summary>
		private ckG recordTypes = new ckG();

		public string tO() {
			cOi builder = new cOi();

			builder.eG("<rsb:info                     desc='Lists the available tables in NetSuite.'>");
			builder.eG("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.eG("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.eG("</rsb:info>");

			string info = builder.ToString();
			return info;
		}

		public void LO(cQc input) {
			context = input;
			W(input);
			tableFilter = input.qy("tablename");
			string tableName = tableFilter;
			// Unless cwv.ct holds for the whole name, trailing characters are dropped while cwv.ct
			// holds for the last one.
			bool skipTrim = cwv.cb(tableName) || cwv.ct(tableName);
			if (!skipTrim) {
				while (cwv.ct("" + tableName[tableName.Length - 1])) {
					tableName = "" + tableName.Substring(0, tableName.Length - 1);
				}
			}

			g.SetAttr("pushtableonly", "true");
			g.SetAttr("tablename", tableName);
			cjp.Clear();
			((cQA)context).ue(new cuv(), g, this);

			// cjp is cleared for the record-type request below, so the standard rows are copied
			// out first.
			cPv[] standardTables = new cPv[cjp.g()];
			cjp.CopyTo(standardTables);

			g.SetAttr("type", "GetAllRecordType");
			cjp.Clear();
			((cQA)context).ue(new cuh(), g, this);
			g.SetAttr("type", "");

			for (int i = 0; i < cjp.g(); i++) {
				cPv customRecordType = (cPv)cjp.T(i);
				recordTypes.N(customRecordType.GetAttr("value").ToLower(), customRecordType.GetAttr("value"));
			}

			// Needs recordTypes filled above, since tables without a searchname fall back to
			// GetRecordType.
			AddStandardTables(standardTables);

			// Custom tables are fetched when cwv.cb holds for the name, no standard table was
			// added, or trimming changed the name.
			if (cwv.cb(tableName) || tables.g() == 0 || !tableName.Equals(tableFilter)) {
				ckG customRecordDetail = null;
				if (cwv.T(X.GetAttr("includeCustomRecordTables"), true)) {
					customRecordDetail = new cuE(cjq, X.GetAttr("version"), cwv.T(X.GetAttr("usesandbox"), false)).m();
					// These two lookups give the field lists shared by every custom record table;
					// AddCustomRecordTables checks each for null.
					cuc customRecordSearch = (cuc)customRecordDetail.o("setupCustom:CustomRecordSearch");
					cuc customRecordSearchRow = (cuc)customRecordDetail.o("setupCustom:CustomRecordSearchRow");

					g.SetAttr("customizationtype", "customRecordType");
					g.SetAttr("includeinactives", "false");
					cjp.Clear();
					this.h(new cuG(), context, g, this);

					AddCustomRecordTables(customRecordSearch, customRecordSearchRow);

					bool useInternalNames = false;
					if (!cwv.cb(X.GetAttr("useInternalNamesForCustomizations"))) {
						useInternalNames = cwv.T(X.GetAttr("useInternalNamesForCustomizations"), false);
					}

					if (useInternalNames) {
						g.ClearAttrs("basereftype");
						g.ClearAttrs("type");
						g.ClearAttrs("internalid");
						g.ClearAttrs("scriptid");

						// The '#'-suffixed attributes are set once per custom table, in table
						// order, which the response loop below relies on.
						for (int i = 0; i < tables.g(); i++) {
							TableInfo table = (TableInfo)tables.T(i);
							if (!table.v) { continue; }
							g.SetAttr("basereftype#", "CustomizationRef");
							g.SetAttr("type#", "customRecordType");
							g.SetAttr("internalid#", table.V);
							g.SetAttr("scriptid#", "");
						}

						if (g.GetAttrCount("internalid") > 0) {
							cjp.Clear();
							this.h(new cuR(), context, g, this);
							// Responses are taken from the front of cjp in custom-table order, so
							// the n-th response names the n-th custom table; remaining tables are
							// untouched once responses run out.
							for (int i = 0; i < tables.g() && cjp.g() > 0; i++) {
								TableInfo table = (TableInfo)tables.T(i);
								if (!table.v) { continue; }
								table.J = cwv.cx(((cPv)cjp.T(0)).GetAttr("scriptid"));
								table.w = ((cPv)cjp.T(0)).GetAttr("scriptid");
								cjp.d(0);
							}
						}
					}
					else {
						// With a filter, every non-matching table, standard ones included, is
						// removed, and references are built only for those kept.
						if (!cwv.cb(tableFilter)) {
							g.ClearAttrs("basereftype");
							g.ClearAttrs("type");
							g.ClearAttrs("internalid");
							g.ClearAttrs("scriptid");

							for (int i = 0; i < tables.g(); i++) {
								TableInfo table = (TableInfo)tables.T(i);
								if (!(cwv.cb(tableFilter) || tableFilter.ToLower().Equals(table.J.ToLower()))) {
									tables.d(i);
									i--;
								}
								else {
									g.SetAttr("basereftype#", "CustomizationRef");
									g.SetAttr("type#", "customRecordType");
									g.SetAttr("internalid#", table.V);
									g.SetAttr("scriptid#", "");
								}
							}

							if (g.GetAttrCount("internalid") > 0) {
								cjp.Clear();
								this.h(new cuR(), context, g, this);
								// Only the first response is used, and its script id goes to the
								// first remaining table.
								if (cjp.g() > 0) {
									cPv row = (cPv)cjp.T(0);
									TableInfo table = (TableInfo)tables.T(0);
									table.w = row.GetAttr("scriptid");
								}
							}
						}
					}
				}

				if (cwv.T(X.GetAttr("includeCustomListTables"), false)) {
					g.ClearAttrs("customizationtype");
					g.SetAttr("customizationtype", "customList");
					cjp.Clear();
					this.h(new cuG(), context, g, this);
					AddCustomListTables();
				}
			}
			PushTables();
		}

		public void LZ(cPv row) {
			cjp.Add(row);
		}

		/// <summary>
		/// Four name patterns are skipped outright; the rest need a searchname or a type found
		/// through cuu or recordTypes, otherwise they are dropped.
		/// </summary>
		private void AddStandardTables(cPv[] standardTables) {
			for (int i = 0; i < standardTables.Length; i++) {
				cPv customRecordType = standardTables[i];
				TableInfo table = new TableInfo();

				table.J = customRecordType.GetAttr("tablename");
				if (table.J.Equals("CustomRecord") || table.J.Equals("InventoryDetail") || table.J.StartsWith("InventoryDetail_") || table.J.EndsWith("_customFieldList")) { continue; }
				table.i = customRecordType.GetAttr("schemafile");
				table.c = customRecordType.GetAttr("namespaceuri");
				if (!cwv.cb(customRecordType.GetAttr("listname"))) {
					table.H = customRecordType.GetAttr("listname");
					// When includechildtables is given, list tables get ckx, pushed as ishidden,
					// set to the negation of cwv.T on it.
					if (!cwv.cb(X.GetAttr("includechildtables"))) {
						table.ckx = !cwv.T(X.GetAttr("includechildtables"), false);
					}
				}
				table.v = false;
				table.R = customRecordType.GetAttr("searchname");
				// Lookup order: cuu.B (TransactionSearchAdvanced, type from cuu.e), then cuu.k
				// (ItemSearchAdvanced, fields from cuu.C, X and W), then recordTypes (GetAll); a
				// table with a searchname skips all three.
				if (cwv.cb(table.R)) {
					for (int j = 0; j < cuu.B.Length; j++) {
						string temp = customRecordType.GetAttr("tablename");
						// Only the text before the first underscore is compared, e.g. A_B becomes
						// A; an underscore at index 0 leaves the name whole.
						if (temp.IndexOf('_') > 0) {
							temp = "" + temp.Substring(0, temp.IndexOf('_'));
						}
						if (cuu.B[j].Equals(temp)) {
							table.m = cuu.e[j];
							table.R = "TransactionSearchAdvanced";
							break;
						}
					}
					if (cwv.cb(table.R)) {
						for (int j = 0; j < cuu.k.Length; j++) {
							string temp = customRecordType.GetAttr("tablename");
							if (temp.IndexOf('_') > 0) {
								temp = "" + temp.Substring(0, temp.IndexOf('_'));
							}
							if (cuu.k[j].Equals(temp)) {
								table.m = cuu.C[j];
								table.g = cuu.X[j];
								table.l = cuu.W[j];
								table.R = "ItemSearchAdvanced";
								break;
							}
						}
					}

					if (table.m.Equals("")) {
						if (!cwv.cb(GetRecordType(table.J))) {
							table.m = GetRecordType(table.J);
							table.R = "GetAll";
						}
						else {
							continue;
						}
					}
				}

				table.s = customRecordType.GetAttr("joincolumnnames");
				table.K = customRecordType.GetAttr("joincolumntypes");
				table.a = customRecordType.GetAttr("joincriterianames");
				table.N = customRecordType.GetAttr("joincriteriatypes");
				InsertTable(table);
			}
		}

		/// <summary>
		/// Keeps the text after the first underscore, unlike the prefix match above (A_B looks up
		/// b), and returns an empty string when recordTypes has no entry.
		/// </summary>
		private string GetRecordType(string tableName) {
			if (tableName.IndexOf('_') > 0) {
				tableName = "" + tableName.Substring(tableName.IndexOf('_') + 1);
			}
			string recordType = "";
			if (recordTypes.ContainsKey(tableName.ToLower())) {
				recordType = (string)recordTypes.o(tableName.ToLower());
			}
			return recordType;
		}

		/// <summary>
		/// Adds one table per customization row in cjp; every one gets the same join lists, built
		/// once from the two search descriptions.
		/// </summary>
		private void AddCustomRecordTables(cuc customRecordSearch, cuc customRecordSearchRow) {
			cAu languageService = (cAu)context.qj("language.service");

			bool useSimpleNames = false;
			if (!cwv.cb(X.GetAttr("usesimpletablenames"))) {
				useSimpleNames = cwv.T(X.GetAttr("usesimpletablenames"), false);
			}
			string customRecordBasicFields = "", customRecordBasicFieldTypes = "";
			string customRecordCustomFields = "", customRecordCustomFieldTypes = "";
			if (customRecordSearchRow != null) {
				// Names (U) and types (L) are comma-joined in step, skipping any field named
				// basic; e.g. fields x:t1, basic:t0, y:t2 give x,y and t1,t2.
				for (int i = 0; i < customRecordSearchRow.f.g(); i++) {
					cuY customField = (cuY)customRecordSearchRow.f.T(i);
					if (customField.U.Equals("basic")) { continue; }
					if (!cwv.cb(customRecordBasicFields)) {
						customRecordBasicFields += ",";
						customRecordBasicFieldTypes += ",";
					}
					customRecordBasicFields += customField.U;
					customRecordBasicFieldTypes += customField.L;
				}
			}

			if (customRecordSearch != null) {
				for (int i = 0; i < customRecordSearch.f.g(); i++) {
					cuY customField = (cuY)customRecordSearch.f.T(i);
					if (customField.U.Equals("basic")) { continue; }
					if (!cwv.cb(customRecordCustomFields)) {
						customRecordCustomFields += ",";
						customRecordCustomFieldTypes += ",";
					}
					customRecordCustomFields += customField.U;
					customRecordCustomFieldTypes += customField.L;
				}
			}

			for (int i = 0; i < cjp.g(); i++) {
				cPv customRecordType = (cPv)cjp.T(i);
				TableInfo table = new TableInfo();
				if (useSimpleNames) {
					table.J = cwv.cH(customRecordType.GetAttr("name"));
				}
				else {
					table.J = cwv.cv(customRecordType.GetAttr("name"));
				}
				table.V = customRecordType.GetAttr("customizationref_internalid");
				table.w = customRecordType.GetAttr("customizationref_scriptid");

				table.v = true;
				table.R = "CustomRecordSearchAdvanced";
				table.c = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", X.GetAttr("version"));

				table.R = "CustomRecordSearchAdvanced";

				table.s = customRecordBasicFields;
				table.K = customRecordBasicFieldTypes;
				table.a = customRecordCustomFields;
				table.N = customRecordCustomFieldTypes;

				InsertTable(table);
			}
		}

		/// <summary>
		/// Named like custom record tables, but each list table is read with GetList and gets no
		/// script id or join lists.
		/// </summary>
		private void AddCustomListTables() {
			cAu languageService = (cAu)context.qj("language.service");

			bool useSimpleNames = false;
			if (!cwv.cb(X.GetAttr("usesimpletablenames"))) {
				useSimpleNames = cwv.T(X.GetAttr("usesimpletablenames"), false);
			}

			for (int i = 0; i < cjp.g(); i++) {
				cPv customRecordType = (cPv)cjp.T(i);
				TableInfo table = new TableInfo();
				if (useSimpleNames) {
					table.J = cwv.cH(customRecordType.GetAttr("name"));
				}
				else {
					table.J = cwv.cv(customRecordType.GetAttr("name"));
				}
				table.V = customRecordType.GetAttr("customizationref_internalid");

				table.v = true;
				table.c = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", X.GetAttr("version"));
				table.R = "GetList";

				InsertTable(table);
			}
		}

		/// <summary>
		/// Inserts before the first greater name under culture-sensitive string.CompareTo; an equal
		/// name is retried as orig plus 2, 3 and so on at the same index, e.g. Foo into Foo, Foo2,
		/// Zed becomes Foo3 before Zed.
		/// </summary>
		private void InsertTable(TableInfo table) {
			bool inserted = false;
			int suffix = 2;
			string orig = table.J;
			for (int i = 0; i < tables.g(); i++) {
				TableInfo temp = (TableInfo)tables.T(i);
				int comparison = temp.J.CompareTo(table.J);
				if (comparison > 0) {
					tables.b(table, i);
					inserted = true;
					break;
				}
				else if (comparison == 0) {
					table.J = orig + (suffix++);
					i--;
				}
			}
			if (!inserted) {
				tables.Add(table);
			}
		}

		/// <summary>
		/// One cjq.qt call per kept table, in sorted order; a table is kept when cwv.cb holds for
		/// tableFilter or its name equals tableFilter ignoring case.
		/// </summary>
		private void PushTables() {
			for (int i = 0; i < tables.g(); i++) {
				TableInfo table = (TableInfo)tables.T(i);
				if (!(cwv.cb(tableFilter) || tableFilter.ToLower().Equals(table.J.ToLower()))) { continue; }

				cjq.tt("tablename", table.J);
				cjq.tt("internalid", table.V);
				cjq.tt("scriptid", table.w);
				cjq.tt("iscustomtable", "" + table.v);
				cjq.tt("schemafile", table.i);
				cjq.tt("namespaceuri", table.c);
				cjq.tt("searchtype", table.m);
				cjq.tt("searchname", table.R);
				cjq.tt("listname", table.H);
				cjq.tt("subtype", table.g);
				cjq.tt("costingmethod", table.l);
				cjq.tt("ishidden", "" + table.ckx);
				cjq.tt("joincolumnnames", table.s ?? "");
				cjq.tt("joincolumntypes", table.K ?? "");
				cjq.tt("joincriterianames", table.a ?? "");
				cjq.tt("joincriteriatypes", table.N ?? "");
				cjq.qt();
			}
		}
	}
}
