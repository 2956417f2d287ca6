/*
 * Runs select queries as search requests. FE checks the request type and records query settings in
 * dhh. It then either continues a paged search named by rows@next, or builds a search XML body and
 * runs it through qyy. Result rows reported to GT are collected in C; FE then writes a single
 * count for CountOnly queries, or writes every row through WriteRows. WriteRow flattens each row
 * into output columns using the per-table map built by setSavedSearchesConfiguration.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sdk.ODBC;

namespace EvdeFen.Sdk.ODBC.Netsuite
{
	internal class NetSuiteView : qmf, Vc, Aey
	{
		/// <summary>
		/// Maps table name to a map from lowercased internal or search column name to its column;
		/// filled in FE and read by WriteMappedColumns.
		/// </summary>
		private hXJ<string, hXJ<string, AZb>> columnMaps = new hXJ<string, hXJ<string, AZb>>();
		/// <summary>
		/// Columns whose b() is 5; their output values are cut to the first ten characters.
		/// </summary>
		private AXI<AZb> dateColumns = new AXI<AZb>();
		private string tableName = "";
		private string version = "";
		private string queryType = "";

		public string GD()
		{
			string legacyConnectionString = "";
			return legacyConnectionString;
		}

		public void FE(hKf h)
		{
			J(h);
			string body = "";

            version = qmf.nG(N);
            qJR get = new qJR();
			get.Y(N);

            if (Y.l() != RequestType.Select)
            {
                throw qyc.X("500", "Unsupported request: {0}.", new object[] { Y.O() });
            }

            get.u(Y.b().hV().O(), yX.s((cq)h.jU("connection"), null, null, Y.k().Y(), true, true));
            get.s(Y.b().hV().O(), yX.n(h, Y.b().Y()));
            tableName = Y.k().Y();

            bool isPlatformSearch = false;
            // A setting matching ListAndRetrieve marks a platform search, which sets
            // bodyfieldsonly to false unless the query only counts.
            if (!wn.sT(N.oG(qyP.dks)))
            {
                string s = N.oG(qyP.dks);
                if (qqw.f(s, "ListAndRetrieve"))
                {
                    isPlatformSearch = true;
                }
            }

            hXJ<string, AZb> savedSearchesConfiguration = new hXJ<string, AZb>();

            dhh.PP("connectionobject", N.XI());

            dhh.PP("query:table", tableName);

            AZb[] columns = yX.f(h, tableName);
            setSavedSearchesConfiguration(columns, savedSearchesConfiguration);
            columnMaps.H(tableName, savedSearchesConfiguration);

            dhh.PP("limit", string.Concat(Y.b().p()));
            // pagesize defaults to 100 when the connection value is empty, and a CountOnly query
            // forces it to 10.
            if (!wn.sT(N.oG(qyP.j)))
            {
                dhh.PP("pagesize", N.oG(qyP.j));
            }
            else
            {
                dhh.PP("pagesize", string.Concat(100));
            }

            queryType = get.q();
            if (queryType.Equals("CountOnly"))
            {
                dhh.PP("pagesize", "10");
            }

            //SEARCH IDs are stored here
            if (!wn.sT(h.wm("rows@next")))
            {
                string nextPage = h.wm("rows@next");
                string searchId = wn.ce(nextPage, '|')[0];
                string pageIndex = wn.ce(nextPage, '|')[1];
                search(searchId, pageIndex);
            }
            else
            {
                if (isPlatformSearch && !queryType.Equals("CountOnly"))
                {
                    dhh.PP("bodyfieldsonly", "false");
                }

                Vc searchExecutor = new qyy();
                string xmlns = string.Format("urn:sales_{0}.transactions.webservices.netsuite.com", version);
                string insertString = "";
                string extraString = "";
                string searchName = h.wm("SearchName");
                if (!wn.sT(searchName))
                {
                    get.r(searchName);
                }

                get.g(Y.b());
                insertString = get.v();
                dateColumns = GetDateColumns(columns);
                string otherAttr = "";
                if (!wn.sT(h.wm("savedsearchid")))
                {
                    otherAttr = " platformSearch:savedSearchId=\"" + wn.UE(h.wm("savedsearchid")) + "\"";
                }
                // Placeholders: {0} version, {1} the transactions namespace, {2} the search name
                // used as xsi type, {3} the optional savedSearchId attribute, {4} criteria from
                // get.v() and {5} extraString, which stays empty.
                body = "<search xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n  <searchRecord xmlns:platformSearch=\"{1}\" xsi:type=\"platformSearch:{2}\"{3}>\r\n{4}{5}  </searchRecord>\r\n</search>";

                body = string.Format(body, version, xmlns, searchName, otherAttr, insertString, extraString);

                dhh.PP("query", body);

                // C is cleared so that only rows from this search reach the output.
                C.Clear();
				d(searchExecutor, h, dhh, (Aey)this);
            }

            if (queryType.Equals("CountOnly")) //do not calculate row count unless query is count.
            {
                // CountOnly writes one row, taking the count from the first result's totalrecords,
                // or 0 when nothing came back.
                if (C.C() > 0)
                {
                    qeR row = C.f(0);
                    h.NB("count", row.jQ("totalrecords"));
                }
                else
                {
                    h.NB("count", "0");
                }
                h.yK();

            }
            else
            {
                WriteRows();
            }
        }

		/// <summary>
		/// Keys each column by its lowercased internal column name, with commas and dots turned
		/// into underscores, unless that name equals the column's own lowercased X(). Otherwise,
		/// when a search column differs from the name and the suffix after the first underscore is
		/// empty or internalid, the key is the search column plus _searchvalue and then _suffix.
		/// For example, an empty name with search column email gives email_searchvalue.
		/// </summary>
		private void setSavedSearchesConfiguration(AZb[] columns, hXJ<string, AZb> columnMap)
		{
			for (int j = 0; j < columns.Length; j++)
			{
				AZb column = columns[j];
				string colName = wn.eu(column.hL("other:internalcolumnname"), "");
				if (colName == null)
				{
					colName = "";
				}
				colName = colName.ToLower();
				string searchColName = wn.eu(column.hL("other:searchcolumn"), "");

				colName = colName.Replace(',', '_');
				colName = colName.Replace('.', '_');
				string colNameOriginal = colName;
				string suffix = "";
				// The suffix is set only when the first underscore is neither at the start nor at
				// the end.
				if (colName.IndexOf('_') > 0 && colName.IndexOf('_') < colName.Length - 1)
				{
					suffix = qqw.t(colName, colName.IndexOf('_') + 1);
				}
				if (!colName.Equals("") && !colName.Equals(column.X().ToLower()))
				{
					columnMap.H(colName, column);
				}
				else if (!wn.sT(searchColName) && !qqw.f(colNameOriginal, searchColName) && (qqw.f(suffix, "internalid") || suffix.Equals("")))
				{
					columnMap.H(searchColName + "_searchvalue" + (suffix.Equals("") ? "" : ("_" + suffix)), column);
				}
			}
		}

		private AXI<AZb> GetDateColumns(AZb[] h)
		{
			AXI<AZb> g = new AXI<AZb>();
			AZb[] array = h;
			int i = 0;
			AZb o;
			while (i < array.Length)
			{
                o = array[i];
				if (o.b() == 5)
				{
					g.Add(o);
				}
				i++;
			}

			return g;
		}

		public void GT(qeR h)
		{
			C.Add(h);
		}

		/// <summary>
		/// Stores the search id and page in dhh and runs qyI with this as the callback, refilling
		/// C.
		/// </summary>
		private void search(String searchId, String pageIndex)
		{
			dhh.PP("searchid", searchId);
			dhh.PP("pageindex", pageIndex);
			C.Clear();
			d(new qyI(), this.c, dhh, (Aey)this);
			return;
		}

		private void WriteRows()
		{
			int i = 0;
			while (true)
			{
				if (i >= C.C())
				{
					break;
				}
				// Every row is written at child index 0, then yK ends that output row.
				WriteRow(C.f(i), 0);
				this.c.yK();
				i++;
			}
		}

		private void WriteRow(qeR rsprow, int infachildcount)
		{
			// The first pass copies each single-valued column and drops _searchvalue from its
			// name, so email_searchvalue_internalid is written as email_internalid.
			string[] recarr = rsprow.jB("*");
			int i = 0;
            while (true)
            {

                if (i >= recarr.Length)
                {
                    break;
                }
                string cName = recarr[i];
                if (rsprow.jh(cName) == 1)
                {
                    string sv = rsprow.jQ(cName);
                    string col = cName;

					if (col.Contains("_searchvalue"))
					{
						col = col.Replace("_searchvalue", "");
					}
					this.c.NB(col, sv);
                }
                i++;
            }
            recarr = rsprow.jB("searchRow_*");
            i = 0;
            while (true)
            {
				if (i >= recarr.Length)
				{
					break;
				}
				string cName = recarr[i];

                // The ten skipped characters are the searchRow_ prefix, so searchRow_type becomes
                // type.
                string pName = qqw.t(cName, 10);

				string sv = rsprow.jQ(cName);

				// For a type value, the part after the colon gets an underscore prefix and its
				// first character passed through wn.sm. The results _customTransaction and
				// _journalEntry are then shortened to _custom and _journal.
				if (pName.Equals("type") && sv.IndexOf(':') > -1)
				{
					int offset = sv.IndexOf(':');
					sv = "_" + wn.sm(qqw.W(sv, offset + 1, offset + 2))
						+ qqw.t(sv, sv.IndexOf(':') + 2);

					if (sv.Equals("_customTransaction"))
					{
						sv = "_custom";
					}
					else if (sv.Equals("_journalEntry"))
					{
						sv = "_journal";
					}
				}
				this.c.NB(pName, sv);
				i++;
            }

            // internalid and externalid taken from search values override what the first pass
            // wrote.
            if (!wn.sT(rsprow.jQ("internalid_searchvalue_internalid")))
            {
                this.c.NB("internalid", rsprow.jQ("internalid_searchvalue_internalid"));
            }
            if (!wn.sT(rsprow.jQ("externalid_searchvalue_internalid")))
            {
                this.c.NB("externalid", rsprow.jQ("externalid_searchvalue_internalid"));
            }
            WriteMappedColumns(rsprow, tableName, infachildcount);
            // Date values already written to the current output row are cut to their first ten
            // characters.
            qqh<AZb> enum1 = dateColumns.r();
            try
            {
                while (enum1.MoveNext())
                {
                    AZb column = enum1.Current;
                    string sv = this.c.yQ().jQ(column.X());
                    if (!wn.sT(sv))
                    {
                        this.c.NB(column.X(), qqw.W(sv, 0, 10));
                    }
                }
            }
            finally
            {
                if (enum1 != null) ((System.IDisposable)enum1).Dispose();
            }
            //Inline Count

            if (queryType.Equals("InlineCount"))
            {
                this.c.NB("count", rsprow.jQ("totalrecords"));
            }

            // A row with both searchid and pageindex gets rows@next, which a later FE call splits
            // to resume the search.
            if (!wn.sT(rsprow.jQ("searchid")) && !wn.sT(rsprow.jQ("pageindex")))
            {
                this.c.NB("rows@next", "" + rsprow.jQ("searchid") + "|" + rsprow.jQ("pageindex"));
            }

        }

        /// <summary>
        /// Writes every mapped column of table i using the value at child index infachildcount + 1,
        /// so WriteRow's index 0 reads the second value. Columns with fewer than infachildcount + 1
        /// values are skipped, and date columns are cut to ten characters.
        /// </summary>
        private void WriteMappedColumns(qeR h, string i, int infachildcount)
		{

			hXJ<string, AZb> j = columnMaps.M(i);
			qhI e = j.f();
			while (e.TG())
			{
				string o = (string)e.TF();
				AZb r = j.M(o);
				if (h.jh(o) >= infachildcount + 1)
				{
					string sv = h.PN(o, infachildcount + 1);
					if (r.b() == 5 && !wn.sT(sv))
					{
						sv = qqw.W(sv, 0, 10);
					}

					this.c.NB(r.X(), sv);
				}
			}
		}
    }
}
