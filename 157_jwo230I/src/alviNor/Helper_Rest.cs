/*
 * Builds schema metadata from .rsd resource files. WkN emits one result row per column and Wki
 * emits one result row per table. WkN.Ug walks the files returned by P and lets ReadColumns turn
 * each matching file into column rows. It may append columns from a remote metadata request, then
 * copies every column into the result. ReadColumns stores the file's leading row in tableInfo,
 * which Ug and GetSiteColumns then read, so it must run first for each file. WkL supplies the
 * ordering used for the merged column list.
 */
using System;
using System.Collections.Generic;

namespace alviNor
{
    /// <summary>
    /// Column listing: each accepted file contributes its own column rows, plus any site columns
    /// not already named, to one shared result.
    /// </summary>
    internal class WkN : Wku, LP
    {
        /// <summary>
        /// Created anew on each Ug call and shared with ReadColumns, which parses every file
        /// through it.
        /// </summary>
        private ik resourceLoader;
        /// <summary>
        /// The requested table name from the result's TableName. AddSiteColumns stamps it on added
        /// columns, while ReadColumns uses the file's info:title instead.
        /// </summary>
        private string tableName;
        /// <summary>
        /// Leading row of the most recently accepted file. It is overwritten by every successful
        /// ReadColumns call, and Ug and GetSiteColumns read it for that same file.
        /// </summary>
        private WFQ tableInfo;

        public void Ug(WWY result)
        {
            XW(result);
            resourceLoader = new ik(o, null);
            tableName = result.dd("TableName");
            // Filtering by title applies only when a table name was supplied; otherwise every .rsd
            // file contributes its columns.
            bool filterByTable = !sR.TV(tableName);
            bool siteColumnsEnabled = WiR.k(o);
            string[] files = P(resourceLoader, tableName);
            for (int index = 0; index < files.Length; index++)
            {
                string file = files[index];
                // The extension test lower-cases the name first, so an upper-case .RSD extension
                // is accepted too.
                if (!file.ToLower().EndsWith(".rsd"))
                {
                    continue;
                }
                RCR<WFQ> columns = null;
                // Any exception while reading a file leaves columns null, so that file is skipped
                // and the loop moves on.
                try
                {
                    columns = ReadColumns(file, filterByTable);
                }
                catch (Exception)
                {
                }
                if (columns == null)
                {
                    continue;
                }
                // tableInfo here is always the row ReadColumns just stored for this file, because
                // a null result never reaches this point.
                bool hasOwnerTable = !sR.TV(tableInfo.Wy("other:ownerTable"));
                // Site columns are fetched only when WiR.k allows them and the table has no
                // other:ownerTable value. If the fetch fails, the error is written to dnd when it
                // exists, and the file's own columns are still emitted.
                if (siteColumnsEnabled && !hasOwnerTable)
                {
                    try
                    {
                        RCR<WkB> siteColumns = GetSiteColumns();
                        if (siteColumns.iU() > 0)
                        {
                            AddSiteColumns(columns, siteColumns);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (dnd != null)
                        {
                            MC log = dnd;
                            log.i(1, eu.kL, "Could not retrieve site-specific columns for table [{0}]: {1}", new object[] { tableName, sR.lY(ex) });
                        }
                    }
                }
                // Every column, including appended site columns, goes through sR.KX with
                // result.Xy() and is then committed by result.XU, giving one result row per
                // column.
                WMi<WFQ> enumerator = columns.T();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        WFQ column = enumerator.Current;
                        sR.KX(column, result.Xy(), false);
                        result.XU();
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        private RCR<WFQ> ReadColumns(string file, bool filterByTable)
        {
            RCR<WFQ> rows = resourceLoader.x(resourceLoader.P(file));
            // A file with no rows yields null, which Ug treats as a file to skip.
            if (rows.iU() == 0)
            {
                return null;
            }
            string title = rows.tX(0).Wy("info:title");
            // When filtering, a file whose info:title does not match the requested name returns
            // null before tableInfo is touched, so tableInfo keeps the previous file's row.
            if (filterByTable && !sR.Rj(title, tableName))
            {
                return null;
            }
            // The leading row carries table-level attributes rather than a column. It is kept in
            // tableInfo and removed from the list just before returning, so callers get only
            // column rows.
            tableInfo = rows.tX(0);
            for (int index = 1; index < rows.iU(); index++)
            {
                WFQ column = rows.tX(index);
                // Each remaining row is rewritten in place: info:* values are copied to the
                // standard schema keys, and the table name comes from the file's own title.
                column.tH("CatalogName", o.yz());
                column.tH("SchemaName", o.JN());
                column.tH("TableName", title);
                column.tH("ColumnName", column.Wy("info:name"));
                column.tH("Description", column.Wy("info:description"));
                column.tH("IsKey", column.Wy("info:iskey"));
                column.tH("IsReadOnly", column.Wy("info:isreadonly"));
                column.tH("DataTypeName", column.Wy("info:datatype"));
                column.tH("References", column.Wy("info:references"));
                string columnSize = column.Wy("info:columnsize");
                // ColumnSize and other:validateSizeOnWrite are set together, and only when
                // info:columnsize has a value.
                if (!sR.TV(columnSize))
                {
                    column.tH("ColumnSize", column.Wy("info:columnsize"));
                    column.tH("other:validateSizeOnWrite", "true");
                }
                column.WU("info:*");
                column.WU("");
            }
            rows.RemoveAt(0);
            return rows;
        }

        private RCR<WkB> GetSiteColumns()
        {
            // The request URL comes from Wku.I using the table info, with the {ID} placeholder
            // removed.
            string url = Wku.I(i, dne, tableInfo).Replace("{ID}", "");
            WL request = a(url);
            request.L("wd-metadata-api-version", "v1");
            string response = null;
            WF call = new WF(request);
            WH client = new WH();
            // call.s() sits in finally, so it runs whether or not the request throws. An exception
            // still propagates to Ug, which logs it and carries on.
            try
            {
                response = client.a(call);
            }
            finally
            {
                call.s();
            }
            string repeatPath = null;
            // A repeat path is handed to the parser only when the table declares
            // other:parentRepeatPath; otherwise repeatPath stays null.
            if (!sR.TV(tableInfo.Wy("other:parentRepeatPath")))
            {
                repeatPath = tableInfo.Wy("other:repeatPath");
            }
            Wkg parser = new Wkg();
            return parser.Y(response, repeatPath);
        }

        private void AddSiteColumns(RCR<WFQ> columns, RCR<WkB> siteColumns)
        {
            // Collects the ColumnName of every column read from the file, so that a site column
            // with the same name is not added a second time.
            xjF<string, string> known = new xjF<string, string>();
            WMi<WFQ> columnEnumerator = columns.T();
            try
            {
                while (columnEnumerator.MoveNext())
                {
                    WFQ column = columnEnumerator.Current;
                    known.j(column.Wy("ColumnName"), null);
                }
            }
            finally
            {
                if (columnEnumerator != null)
                {
                    ((IDisposable)columnEnumerator).Dispose();
                }
            }
            WMi<WkB> siteEnumerator = siteColumns.T();
            try
            {
                while (siteEnumerator.MoveNext())
                {
                    WkB siteColumn = siteEnumerator.Current;
                    // A site column whose q value matches an existing ColumnName is skipped, so
                    // the file's definition wins.
                    if (known.ContainsKey(siteColumn.q))
                    {
                        continue;
                    }
                    WFQ column = dmy.Xb();
                    column.tH("CatalogName", o.yz());
                    column.tH("SchemaName", o.JN());
                    column.tH("TableName", tableName);
                    column.tH("ColumnName", siteColumn.q);
                    column.tH("Description", siteColumn.m);
                    // Added site columns are always read-only and limited to SELECT. They also
                    // carry the site column's N value as other:xpath.
                    column.tH("IsReadOnly", "true");
                    column.tH("DataTypeName", siteColumn.F);
                    column.tH("other:xpath", siteColumn.N);
                    column.tH("other:operations", "SELECT");
                    columns.Add(column);
                }
            }
            finally
            {
                if (siteEnumerator != null)
                {
                    ((IDisposable)siteEnumerator).Dispose();
                }
            }
            // The merged list goes to sR.km together with a WkL comparer, whose ordering rules are
            // described on WkL.
            sR.km<WFQ>(columns, new WkL());
        }

        public string Uy()
        {
            return "";
        }
    }

    /// <summary>
    /// Orders columns first by other:idkind rank (id, parent, owner, then anything else). Next it
    /// puts columns without other:internalname before those with one, and finally compares
    /// ColumnName through sR.mi. For example, an owner column (rank 2) against one with no idkind
    /// (rank 3) gives 2 - 3 = -1, so the owner column comes first.
    /// </summary>
    internal sealed class WkL : IComparer<WFQ>
    {
        public int Compare(WFQ a, WFQ b)
        {
            try
            {
                string kindA = a.Wy("other:idkind");
                string kindB = b.Wy("other:idkind");
                int difference = KindRank(kindA) - KindRank(kindB);
                if (difference != 0)
                {
                    return difference;
                }
                bool internalA = !sR.TV(a.Wy("other:internalname"));
                bool internalB = !sR.TV(b.Wy("other:internalname"));
                if (!internalA && internalB)
                {
                    return -1;
                }
                if (internalA && !internalB)
                {
                    return 1;
                }
                return sR.mi(a.Wy("ColumnName"), b.Wy("ColumnName"));
            }
            catch (Mu)
            {
                // An Mu exception while comparing makes the two columns count as equal.
                return 0;
            }
        }

        private int KindRank(string kind)
        {
            if (sR.Rj(kind, "id"))
            {
                return 0;
            }
            if (sR.Rj(kind, "parent"))
            {
                return 1;
            }
            if (sR.Rj(kind, "owner"))
            {
                return 2;
            }
            // Unrecognised or missing kinds all share rank 3, behind id, parent and owner.
            return 3;
        }
    }

    /// <summary>
    /// Table listing: one result row per .rsd file, built only from the file's leading row.
    /// </summary>
    internal class Wki : Wku, LP
    {
        public void Ug(WWY result)
        {
            XW(result);
            ik loader = new ik(o, null);
            string tableName = result.dd("TableName");
            bool filterByTable = !sR.TV(tableName);
            string[] files = P(loader, tableName);
            for (int index = 0; index < files.Length; index++)
            {
                string file = files[index];
                string lowerFile = file.ToLower();
                // Lower-cased names starting with sys_ are left out of the table list, although
                // WkN still reads columns from such files.
                if (!(lowerFile.EndsWith(".rsd") && !lowerFile.StartsWith("sys_")))
                {
                    continue;
                }
                // Any failure while reading or mapping a file skips just that table.
                try
                {
                    WFQ info = loader.x(loader.P(file)).tX(0);
                    if (filterByTable && !sR.Rj(tableName, info.Wy("info:title")))
                    {
                        continue;
                    }
                    string methods = info.Wy("info:methods");
                    // Writable means info:methods contains post, merge or delete as a substring.
                    // For example, "get,post" yields TABLE, while "get" alone yields VIEW.
                    bool writable = methods.Contains("post") || methods.Contains("merge") || methods.Contains("delete");
                    result.tN("CatalogName", o.yz());
                    result.tN("SchemaName", o.JN());
                    result.tN("TableType", writable ? "TABLE" : "VIEW");
                    result.tN("TableName", info.Wy("info:title"));
                    result.tN("Description", info.Wy("info:description"));
                    // Every other:* attribute except other:isinternal is copied to the result
                    // under its own key.
                    string[] attributes = info.Wb("other:*");
                    for (int attributeIndex = 0; attributeIndex < attributes.Length; attributeIndex++)
                    {
                        string attribute = attributes[attributeIndex];
                        if (!sR.Rj(attribute, "other:isinternal"))
                        {
                            result.tN(attribute, info.Wy(attribute));
                        }
                    }
                    result.XU();
                }
                catch (Exception)
                {
                }
            }
        }

        public string Uy()
        {
            return "";
        }
    }
}
