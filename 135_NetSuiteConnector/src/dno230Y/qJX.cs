/*
 * Builds the table listing: FE sends a series of requests through the context, each gathering its
 * rows into C via GT, and turns them into TableInfo entries. The record-type and
 * deleted-record-type maps are filled before AddTables, which reads both. Custom record types and,
 * when enabled, custom lists follow; every entry passes through InsertTable, which keeps tables
 * sorted with unique names, and WriteRows emits one row into c per table matching the filter.
 */
using System;
using System.Collections.Generic;
using EvdeFenNetSuiteODBCProvider;
using dno230Y;

namespace dno230Y {
	internal class qJX : qmf, Vc, Aey
	{
		public string GD()
		{
			string name = "";
			return name;
		}

		public void FE(hKf context)
		{
			// Nothing is listed when yX.pQ rejects the context.
			bool flag = yX.pQ(context);
			if (!flag) {
				return;
			}

			J(context);
			catalogName = N.oc();
			schemaName = N.oD();
			useScriptIds = N.iA(qyP.aD, false);
			tableNameFilter = context.wm("tablename");
			// tableName is a working copy whose trailing characters are dropped for as long as
			// wn.sr accepts the last one; tableNameFilter keeps the value as given.
			string tableName = tableNameFilter;
			flag = wn.sT(tableName) || wn.sr(tableName);
			if (!flag) {
				while (wn.sr(qqw.W(tableName, tableName.Length - 1, tableName.Length))) {
					tableName = qqw.W(tableName, 0, tableName.Length - 1);
				}
			}

			// This request lists tables only, narrowed by tableName; its rows are copied out
			// because C is cleared and reused by later requests.
			dhh.PP("pushtableonly", "true");
			dhh.PP("tablename", tableName);
			C.Clear();
			((hKo)(object)context).oD((Vc)new qub(), dhh, (Aey)this);
			qeR[] array = new qeR[C.C()];
			C.CopyTo(array);
			// "type" is reset after each record-type request so it does not leak into later ones;
			// keys are lowercased so LookupRecordType matches regardless of case.
			dhh.PP("type", "GetAllRecordType");
			C.Clear();
			((hKo)(object)context).oD((Vc)new qyb(), dhh, (Aey)this);
			dhh.PP("type", "");
			for (int num = 0; num < C.C(); num++) {
				qeR row = C.f(num);
				recordTypes.H(row.jQ("value").ToLower(), row.jQ("value"));
			}

			dhh.PP("type", "DeletedRecordType");
			C.Clear();
			((hKo)(object)context).oD((Vc)new qyb(), dhh, (Aey)this);
			dhh.PP("type", "");
			for (int num = 0; num < C.C(); num++) {
				qeR row = C.f(num);
				deletedRecordTypes.H(row.jQ("value").ToLower(), row.jQ("value"));
			}

			AddTables(array);
			// Custom tables are skipped only when a non-empty filter came through trimming
			// unchanged and tables were already found.
			flag = !wn.sT(tableName) && tables.C() != 0 && tableName.Equals(tableNameFilter);
			if (!flag) {
				// With the qyP.C option on (its default), custom record types are fetched; with it
				// off, only the filtered table's script id is looked up.
				flag = !N.iA(qyP.C, true);
				if (!flag) {
					qLI searchRecord = null;
					qLL searchType = qmf.e("CustomRecordSearch", qmf.nG(N), false);
					flag = !(searchType is qLI);
					if (!flag) {
						searchRecord = (qLI)(object)searchType;
					}
					else {
						searchRecord = (qLI)(object)searchType.j;
					}

					qLI searchRow = (qLI)(object)qmf.e("CustomRecordSearchRow", qmf.nG(N), false);
					dhh.PP("customizationtype", "customRecordType");
					dhh.PP("includeinactives", "false");
					C.Clear();
					d((Vc)new qye(), context, dhh, (Aey)this);
					bool usedScriptIds = AddCustomRecords(searchRecord, searchRow, useScriptIds);
					// When script ids are wanted but no listed record type supplied one, they are
					// requested by internal id for every custom table.
					flag = !useScriptIds || usedScriptIds;
					if (!flag) {
						dhh.jK("basereftype");
						dhh.jK("type");
						dhh.jK("internalid");
						dhh.jK("scriptid");
						for (int index = 0; index < tables.C(); index++) {
							TableInfo table = tables.f(index);
							flag = !table.N;
							if (!flag) {
								dhh.PP("basereftype#", "CustomizationRef");
								dhh.PP("type#", "customRecordType");
								dhh.PP("internalid#", table.I);
								dhh.PP("scriptid#", "");
							}
						}

						flag = dhh.jh("internalid") <= 0;
						if (!flag) {
							C.Clear();
							d((Vc)new qyq(), context, dhh, (Aey)this);
							// Rows are matched to custom tables by position: each custom table in
							// list order takes the first remaining row, which is then removed; a
							// renamed table keeps its place in the sorted list.
							for (int index = 0; index < tables.C() && C.C() > 0; index++) {
								TableInfo table = tables.f(index);
								flag = !table.N;
								if (!flag) {
									table.j = wn.UU(C.f(0).jQ("scriptid"));
									table.Q = C.f(0).jQ("scriptid");
									C.H(0);
								}
							}
						}
					}
				}
				else {
					// Tables not matching the filter are removed and the rest queued for a script
					// id request; only the first returned script id is used, and it goes to the
					// first remaining table.
					flag = wn.sT(tableNameFilter);
					if (!flag) {
						dhh.jK("basereftype");
						dhh.jK("type");
						dhh.jK("internalid");
						dhh.jK("scriptid");
						for (int index = 0; index < tables.C(); index++) {
							TableInfo table = tables.f(index);
							flag = wn.sT(tableNameFilter) || tableNameFilter.ToLower().Equals(table.j.ToLower());
							if (!flag) {
								tables.H(index);
								index--;
							}
							else {
								dhh.PP("basereftype#", "CustomizationRef");
								dhh.PP("type#", "customRecordType");
								dhh.PP("internalid#", table.I);
								dhh.PP("scriptid#", "");
							}
						}

						flag = dhh.jh("internalid") <= 0;
						if (!flag) {
							C.Clear();
							d((Vc)new qyq(), context, dhh, (Aey)this);
							flag = C.C() <= 0;
							if (!flag) {
								qeR row = C.f(0);
								TableInfo table = tables.f(0);
								table.Q = row.jQ("scriptid");
							}
						}
					}
				}
			}

			// Custom lists are added only when the qyP.dky option is on.
			flag = !N.iA(qyP.dky, false);
			if (!flag) {
				dhh.jK("customizationtype");
				dhh.PP("customizationtype", "customList");
				C.Clear();
				d((Vc)new qye(), context, dhh, (Aey)this);
				this.AddCustomLists();
			}

			this.WriteRows();
		}

		/// <summary>
		/// Row sink passed as Aey to each request; appends to C, which FE clears before every
		/// request and reads afterwards.
		/// </summary>
		public void GT(qeR row)
		{
			C.Add((object)row);
		}

		private void AddTables(qeR[] rows)
		{
			for (int index = 0; index < rows.Length; index++) {
				qeR row = rows[index];
				TableInfo table = new TableInfo();
				table.j = row.jQ("tablename");
				// Names matching these patterns are dropped here; custom records are added
				// separately from their own listing.
				bool flag = !table.j.Equals("CustomRecord") && !table.j.StartsWith("CustomRecord_") && !table.j.Equals("InventoryDetail") && !table.j.StartsWith("InventoryDetail_") && !table.j.EndsWith("_customFieldList");
				if (!flag) {
					continue;
				}

				table.g = row.jQ("schemafile");
				table.D = row.jQ("namespaceuri");
				flag = wn.sT(row.jQ("listname"));
				if (!flag) {
					table.U = row.jQ("listname");
					table.x = !N.iA(qyP.k, false);
				}

				table.N = false;
				table.a = row.jQ("searchname");
				// Without a search name, the name part before the first underscore is matched
				// against qyP.J, then qyP.g; a match takes its search type, and for items its
				// subtype and costing method, from the parallel arrays at the same index.
				flag = !wn.sT(table.a);
				if (!flag) {
					for (int num = 0; num < qyP.J.Length; num++) {
						string prefix = row.jQ("tablename");
						flag = prefix.IndexOf('_') <= 0;
						if (!flag) {
							prefix = qqw.W(prefix, 0, prefix.IndexOf('_'));
						}

						flag = !qyP.J[num].Equals(prefix);
						if (!flag) {
							table.T = qyP.Q[num];
							table.a = "TransactionSearchAdvanced";
							break;
						}
					}

					flag = !wn.sT(table.a);
					if (!flag) {
						for (int num = 0; num < qyP.g.Length; num++) {
							string prefix = row.jQ("tablename");
							flag = prefix.IndexOf('_') <= 0;
							if (!flag) {
								prefix = qqw.W(prefix, 0, prefix.IndexOf('_'));
							}

							flag = !qyP.g[num].Equals(prefix);
							if (!flag) {
								table.T = qyP.P[num];
								table.S = qyP.Y[num];
								table.v = qyP.F[num];
								table.a = "ItemSearchAdvanced";
								break;
							}
						}
					}

					flag = !table.T.Equals("");
					// If no prefix matched, the table needs a known record type; otherwise it is
					// left out of the listing.
					if (!flag) {
						flag = wn.sT(LookupRecordType(table.j));
						if (flag) {
							continue;
						}

						table.T = LookupRecordType(table.j);
						table.a = "GetAll";
					}
				}

				table.l = row.jQ("joincolumnnames");
				table.p = row.jQ("joincolumntypes");
				table.c = row.jQ("joincriterianames");
				table.h = row.jQ("joincriteriatypes");
				string baseName = table.j;
				// The "_" + listname part and everything after it are cut before the
				// deleted-record check; for example "Foo_Lines" with list name "Lines" is checked
				// as "foo".
				flag = wn.sT(table.U) || !(baseName.IndexOf("_" + table.U) > -1);
				if (!flag) {
					baseName = qqw.W(baseName, 0, baseName.IndexOf("_" + table.U));
				}

				table.W = this.deletedRecordTypes.ContainsKey((object)baseName.ToLower());
				InsertTable(table);
			}
		}

		private string LookupRecordType(string name)
		{
			// Text after the first underscore is looked up when that underscore is past index
			// zero, so "Foo_Bar" looks up "bar"; the result keeps the map's stored case, or is
			// empty when unknown.
			bool flag = name.IndexOf('_') <= 0;
			if (!flag) {
				name = qqw.t(name, name.IndexOf('_') + 1);
			}

			string recordType = "";
			flag = !recordTypes.ContainsKey((object)name.ToLower());
			if (!flag) {
				recordType = recordTypes.M(name.ToLower());
			}

			return recordType;
		}

		private bool AddCustomRecords(qLI searchRecord, qLI searchRow, bool useScriptId)
		{
			bool useLowerCase = false;
			useLowerCase = N.iA(qyP.aI, useLowerCase);
			string columnNames = "";
			string columnTypes = "";
			string criteriaNames = "";
			string criteriaTypes = "";
			bool flag = searchRow != null;
			if (flag) {
				// Both loops build matching comma-separated name and type lists, leaving out the
				// field named "basic"; every custom table created below shares these lists.
				for (int index = 0; index < searchRow.T.C(); index++) {
					qLL field = searchRow.T.f(index);
					flag = field.W.Equals("basic");
					if (!flag) {
						flag = wn.sT(columnNames);
						if (!flag) {
							columnNames += ",";
							columnTypes += ",";
						}

						columnNames += field.W;
						columnTypes += field.G;
					}
				}
			}

			flag = searchRecord != null;
			if (flag) {
				for (int index = 0; index < searchRecord.T.C(); index++) {
					qLL field = searchRecord.T.f(index);
					flag = field.W.Equals("basic");
					if (!flag) {
						flag = wn.sT(criteriaNames);
						if (!flag) {
							criteriaNames += ",";
							criteriaTypes += ",";
						}

						criteriaNames += field.W;
						criteriaTypes += field.G;
					}
				}
			}

			bool usedScriptId = false;
			for (int index = 0; index < C.C(); index++) {
				qeR row = C.f(index);
				TableInfo table = new TableInfo();
				flag = !useLowerCase;
				if (!flag) {
					table.j = wn.Ug(row.jQ("name"));
				}
				else {
					table.j = wn.UB(row.jQ("name"));
				}

				table.I = row.jQ("customizationref_internalid");
				table.Q = row.jQ("customizationref_scriptid");
				// A non-empty script id replaces the name when script ids are wanted; the return
				// value reports whether this happened for any row.
				flag = !useScriptId || wn.sT(table.Q);
				if (!flag) {
					table.j = table.Q;
					usedScriptId = true;
				}

				table.N = true;
				table.a = "CustomRecordSearchAdvanced";
				table.D = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", (object)N.oG(qyP.aB));
				table.a = "CustomRecordSearchAdvanced";
				table.l = columnNames;
				table.p = columnTypes;
				table.c = criteriaNames;
				table.h = criteriaTypes;
				table.W = true;
				InsertTable(table);
			}

			return usedScriptId;
		}

		private void AddCustomLists()
		{
			bool useLowerCase = false;
			useLowerCase = N.iA(qyP.aI, useLowerCase);
			for (int index = 0; index < C.C(); index++) {
				qeR row = C.f(index);
				TableInfo table = new TableInfo();
				// With script ids on, the name is the script id; custom lists get no join lists
				// and keep deleted-record support false.
				bool flag = !useScriptIds;
				if (!flag) {
					table.j = row.jQ("customizationref_scriptid");
				}
				else {
					flag = !useLowerCase;
					if (!flag) {
						table.j = wn.Ug(row.jQ("name"));
					}
					else {
						table.j = wn.UB(row.jQ("name"));
					}
				}

				table.I = row.jQ("customizationref_internalid");
				table.N = true;
				table.D = string.Format("urn:customization_{0}.setup.webservices.netsuite.com", (object)N.oG(qyP.aB));
				table.a = "GetList";
				InsertTable(table);
			}
		}

		/// <summary>
		/// Keeps tables in ascending order of the lowercase key X and makes names unique by
		/// appending a counter to the original name. A clash retries the same position with the new
		/// name: inserting "abc" into abc, abc2, abd renames it abc2, then abc3, and places it
		/// before abd. The counter is always appended to the original name, so suffixes never pile
		/// up as "abc23".
		/// </summary>
		private void InsertTable(TableInfo table)
		{
			bool inserted = false;
			string name = table.j;
			table.X = name.ToLower();
			int suffix = 2;
			for (int index = 0; index < this.tables.C(); index++) {
				TableInfo existing = this.tables.f(index);
				bool sameName = wn.er(existing.X, table.X);
				int order = existing.X.CompareTo(table.X);
				bool flag = !sameName;
				if (!flag) {
					table.j = string.Concat((object)name, (object)suffix);
					table.X = string.Concat((object)name.ToLower(), (object)suffix);
					suffix++;
					index--;
				}
				else {
					flag = order <= 0;
					if (!flag) {
						this.tables.s(table, index);
						inserted = true;
						break;
					}
				}
			}

			if (!inserted) {
				this.tables.Add((object)table);
			}
		}

		private void WriteRows()
		{
			for (int index = 0; index < this.tables.C(); index++) {
				TableInfo table = this.tables.f(index);
				// The untrimmed filter is compared with the table name ignoring case; an empty
				// filter lets every table through.
				bool flag = wn.sT(tableNameFilter) || tableNameFilter.ToLower().Equals(table.j.ToLower());
				if (!flag) {
					continue;
				}

				this.c.NB("BaseSchemaName", schemaName);
				this.c.NB("BaseCatalogName", catalogName);
				this.c.NB("TableType", "TABLE");
				this.c.NB("tablename", table.j);
				this.c.NB("other:internalid", table.I);
				this.c.NB("other:scriptid", table.Q);
				this.c.NB("other:iscustomtable", string.Concat((object)table.N));
				this.c.NB("other:schemafile", table.g);
				this.c.NB("other:namespaceuri", table.D);
				this.c.NB("other:searchtype", table.T);
				this.c.NB("other:searchname", table.a);
				this.c.NB("other:listname", table.U);
				this.c.NB("other:subtype", table.S);
				this.c.NB("other:costingmethod", table.v);
				this.c.NB("ishidden", string.Concat((object)table.x));
				this.c.NB("other:joincolumnnames", table.l ?? "");
				this.c.NB("other:joincolumntypes", table.p ?? "");
				this.c.NB("other:joincriterianames", table.c ?? "");
				this.c.NB("other:joincriteriatypes", table.h ?? "");
				this.c.NB("supportgetdeleted", string.Concat((object)table.W));
				this.c.yK();
			}
		}

		private string tableNameFilter = "";

		private qhu<TableInfo> tables = new qhu<TableInfo>();

		private hXJ<string, string> recordTypes = new hXJ<string, string>();

		private hXJ<string, string> deletedRecordTypes = new hXJ<string, string>();

		private string catalogName = null;

		private string schemaName = null;

		private bool useScriptIds = false;
	}
}
