/*
 * Discovers the columns of one table by running its stored search once through the export endpoint
 * with CSV output and sampling the rows returned. ma reads the table's isIndex, search and
 * savedSearch properties and builds the request URL from the parameters made by f. Yl merges each
 * returned row's fields into sampleRow. mz turns the sampled names and types into YpJ columns, or
 * falls back to fixed defaults when no row came back. Saved searches also get earliest, latest,
 * nosubstitution and any $name$ token from the search text as search-parameter columns.
 */
using System;
namespace fu220A
{
    class Ytv : YXa
    {
        bool isSavedSearch = false;
        bool isIndex = false;
        nf sampleRow = new nf();
        bool noTypeDetection = false;
        string searchText;
        public override void ma()
        {
            ((YgI)din).n("csv");
            WJn table = ME.L(L, L.ic("tablename"), true);
            isIndex = pf.vQ(table.SU("isIndex"), false);
            searchText = pf.vb(table.SU("search"), "");
            isSavedSearch = pf.vQ(table.SU("savedSearch"), false);
            g = "get";
            noTypeDetection = pf.vH(dii.id("TypeDetectionScheme"), "None");
            // The parameters from f are passed through YpM.C and appended as the query to the
            // table path plus /export.
            r = l + table.SU("OTHER:TABLEPATH") + "/export?" + YpM.C(f(table));
            dii.bY("RowDelimiter", "\n");
            dii.bY("TrimSpaces", "true");
        }
        public cvn f(WJn table)
        {
            // Only one row is fetched unless the scheme is Rowscan, in which case RowScanDepth
            // sets the depth.
            int depth = 1;
            if (pf.vH(dii.id("TypeDetectionScheme"), "Rowscan"))
            {
                depth = pf.vM(dii.id("RowScanDepth"), YpM.diq);
            }
            cvk search = new cvk(table.SU("search"));
            // Before the head clause is added, the buffer is shortened when pf.Z matches the
            // trimmed search with "|".
            if (pf.Z(search.ToString().Trim(), "|", false))
            {
                search.R(search.M() - search.X("|"));
            }
            // With depth 1, search index=main becomes search index=main | head 1.
            search.db(" | head " + depth);
            // Unless d is set, internal fields such as _raw and _indextime are removed from the
            // sample.
            if (!d)
            {
                search.db(" | fields - index, user, eventtype, _bkt, _cd, _indextime, _kv, _raw, _serial, _si, _sourcetype, _subsecond ");
            }
            cvn parameters = new cvn();
            parameters.C("search", search.ToString());
            parameters.C("exec_mode", "oneshot");
            parameters.C("field_list", "*");
            parameters.C("output_mode", "csv");
            // Uses the same depth as the head clause.
            parameters.C("auto_finalize_ec", "" + depth);
            return parameters;
        }
        public override void mz()
        {
            // An index with no sample rows gets the default columns plus source and sourcetype,
            // and skips JobId and the search parameters. Any other table with no rows gets only
            // the defaults.
            if (isIndex && sampleRow.g().Vd() == 0)
            {
                AddDefaultColumns();
                AddSourceColumns();
            }
            else
            {
                if (sampleRow.g().Vd() == 0)
                {
                    AddDefaultColumns();
                }
                else
                {
                    cXs<string, string> usedNames = new cXs<string, string>();
                    cXs<string, nO> types = sampleRow.y();
                    // Each field becomes a column with a case-insensitively unique name. The
                    // sampled type is used unless TypeDetectionScheme is None, which forces
                    // string.
                    foreach (string name in pf.@do(pf.el(sampleRow.g()), true))
                    {
                        nO type = types.f(name);
                        string columnName = UniqueName(name, usedNames);
                        usedNames.em(columnName.ToLower(), "");
                        YpJ column = new YpJ(columnName, noTypeDetection ? "string" : type.k(), name, null, null);
                        base.C.Add(column);
                    }
                }
                if (e)
                {
                    base.C.Add(new YpJ("JobId", "string", "JobId"));
                }
                if (isSavedSearch)
                {
                    AddSearchParams();
                    AddSearchVariables(searchText);
                }
            }
            base.mz();
        }
        public override void Yl(cQJ row)
        {
            // Every row's fields go to sampleRow.y, so fields that appear only in later rows are
            // sampled as well.
            cvc keys = pf.eJ((cvn)row.te());
            while (keys.tm())
            {
                string key = (string)keys.tt();
                sampleRow.y(key, row.id(key));
            }
        }
        /// <summary>
        /// Names are compared in lower case: if host and host_1 are taken, Host becomes Host_2. The
        /// loop ends at the first free suffix.
        /// </summary>
        string UniqueName(string name, cXs<string, string> usedNames)
        {
            if (!usedNames.ContainsKey(name.ToLower()))
            {
                return name;
            }
            string candidate = "";
            for (int suffix = 1; ; suffix++)
            {
                candidate = name + "_" + suffix;
                if (!usedNames.ContainsKey(candidate.ToLower()))
                {
                    break;
                }
            }
            return candidate;
        }
        void AddDefaultColumns()
        {
            base.C.Add(new YpJ("_raw", "string", "_raw"));
            base.C.Add(new YpJ("_time", "datetime", "_time"));
            // Index tables leave out _indextime.
            if (!isIndex)
            {
                base.C.Add(new YpJ("_indextime", "string", "_indextime"));
            }
            base.C.Add(new YpJ("_cd", "string", "_cd"));
        }
        void AddSourceColumns()
        {
            base.C.Add(new YpJ("source", "string", "source"));
            base.C.Add(new YpJ("sourcetype", "string", "sourcetype"));
        }
        void AddSearchParams()
        {
            YpJ column = new YpJ("earliest", "string", "earliest");
            MarkSearchParam(column);
            column = new YpJ("latest", "string", "latest");
            MarkSearchParam(column);
            column = new YpJ("nosubstitution", "boolean", "nosubstitution");
            MarkSearchParam(column);
        }
        /// <summary>
        /// A column whose k() already matches one in the list is flagged in place rather than added
        /// again, so a sampled earliest field is reused.
        /// </summary>
        void MarkSearchParam(YpJ column)
        {
            int index = IndexOf(column);
            if (index > -1)
            {
                YpJ existing = base.C.bG(index);
                existing.u("other:issearchparam", "true");
                existing.u("other:mirror", "true");
            }
            else
            {
                column.u("other:issearchparam", "true");
                column.u("other:mirror", "true");
                base.C.Add(column);
            }
        }
        /// <summary>
        /// Returns the zero-based position of the first column whose k() matches, or -1.
        /// </summary>
        int IndexOf(YpJ column)
        {
            int index = -1;
            cvX<YpJ> columns = base.C.I();
            try
            {
                while (columns.MoveNext())
                {
                    index++;
                    if (pf.vH(columns.Current.k(), column.k()))
                    {
                        return index;
                    }
                }
            }
            finally
            {
                if (columns != null)
                {
                    ((IDisposable)columns).Dispose();
                }
            }
            return -1;
        }
        /// <summary>
        /// A search containing $user$ and $host$ adds columns user and host, with the dollar signs
        /// stripped. Any failure is passed to logger.rW with level 3 and code 500 when a logger
        /// exists, and column discovery goes on.
        /// </summary>
        void AddSearchVariables(string search)
        {
            try
            {
                cvX<string> variables = YtQ.k(search, @"\$[a-zA-Z0-9-_]+?\$").I();
                try
                {
                    while (variables.MoveNext())
                    {
                        MarkSearchParam(new YpJ(variables.Current.Replace("$", "")));
                    }
                }
                finally
                {
                    if (variables != null)
                    {
                        ((IDisposable)variables).Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                uL logger = base.f.Qe();
                if (logger != null)
                {
                    logger.rW(3, "500", ex);
                }
            }
        }
    }
}
