/*
 * Reads search results from the export endpoint as CSV. NA takes the search text and the
 * savedSearch flag from the NAN that Pg.Y returns for tablename. It uses string-only typing when
 * TypeDetectionScheme is None, and builds the URL from OTHER:TABLEPATH plus the parameters made by
 * a. OW stores each incoming field name with its IL value in rowSchema. Np turns rowSchema into
 * columns, or adds four default columns when it is empty. For saved searches, Np also adds
 * earliest, latest, nosubstitution and one column per $name$ variable in the search.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using CompareOptions = System.Globalization.CompareOptions;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
using System.Xml.Serialization;
namespace fu200M
{
    /// <summary>
    /// Gets the results of a splunk search.
    /// </summary>
    internal class lRQ : lQM
    {
        
        /// <summary>
        /// Search text of the table, or empty. It is scanned for $variables$ only when the table is
        /// a saved search.
        /// </summary>
        private System.String search;
        
        /// <summary>
        /// Called internally to set the endpoint and the entities of the request.
        /// </summary>
        public override void NA()
        {
            ((lRt)(object)(this.j)).J("csv");
            NAN table = Pg.Y(((llQ)this).W, ((llQ)this).W.IV("tablename"), true);
            search = tN.MB(table.jH("search"), "");
            this.savedSearch = tN.MJ(table.jH("savedSearch"), false);
            this.r = "get";
            // Any scheme other than None keeps the detected types from rowSchema.
            this.stringTypesOnly = tN.MS(cpt.IL("TypeDetectionScheme"), "None");
            this.cpv = ((llQ)this).Y + table.jH("OTHER:TABLEPATH") + "/export?" + llW.o(this.a(table));
            // Sets RowDelimiter to a newline and TrimSpaces to true in cpt for reading the CSV
            // reply.
            cpt.qN("RowDelimiter", "\n");
            cpt.qN("TrimSpaces", "true");
        }
        
        /// <summary>
        /// Builds the export parameters: the table's search with a head limit, run in oneshot mode
        /// with all fields and CSV output.
        /// </summary>
        public UyV a(NAN table)
        {
            // Only the Rowscan scheme reads RowScanDepth, with llW.q as the fallback. Every other
            // scheme uses one row.
            System.Int32 rowScanDepth = 1;
            if (tN.MS(cpt.IL("TypeDetectionScheme"), "Rowscan"))
            {
                rowScanDepth = tN.MG(cpt.IL("RowScanDepth"), llW.q);
            }
            UxQ query = new UxQ(table.jH("search"));
            if (tN.FS(query.ToString().Trim(), "|", false))
            {
                query.t((query.w() - query.u("|")));
            }
            // Example: with Rowscan and RowScanDepth 50, " | head 50" is passed to FO and
            // auto_finalize_ec becomes "50". Any other scheme gives " | head 1" and "1".
            query.FO(" | head " + rowScanDepth);
            // When c is false, a fields - clause is also passed that names index, user and the
            // listed underscore fields.
            if (!this.c)
            {
                query.FO(" | fields - index, user, eventtype, _bkt, _cd, _indextime, _kv, _raw, _serial, _si, _sourcetype, _subsecond ");
            }
            UyV parameters = new UyV();
            parameters.E("search", query.ToString());
            parameters.E("exec_mode", "oneshot");
            parameters.E("field_list", "*");
            parameters.E("output_mode", "csv");
            parameters.E("auto_finalize_ec", rowScanDepth.ToString());
            return parameters;
        }
        
        /// <summary>
        /// Called internally to interpret responses from the remote resource
        /// </summary>
        public override void Np()
        {
            // With no fields recorded, the columns fall back to _raw, _time, _indextime and _cd.
            if (this.rowSchema.l().jL() == 0)
            {
                this.AddDefaultColumns();
            }
            else
            {
                // Holds lower-cased names, so fields that differ only in case still get distinct
                // column names.
                UNB<System.String, System.String> usedNames = new UNB<System.String, System.String>();
                UNB<System.String, Kh> types = this.rowSchema.o();
                System.String[] names = tN.KF(tN.pR(this.rowSchema.l()), true);
                foreach (System.String name in names)
                {
                    Kh type = types.s(name);
                    System.String columnName = GetUniqueName(name, usedNames);
                    usedNames.f(columnName.ToLower(), "");
                    // The original field name goes in as the third argument even when the column
                    // was renamed. stringTypesOnly forces every type to string.
                    lle column = new lle(columnName, this.stringTypesOnly ? "string" : type.l(), name, (System.String)null, (System.String)null);
                    base.f.Add(column);
                }
            }
            // When k is set, a string JobId column is appended after the data columns.
            if (this.k)
            {
                base.f.Add(new lle("JobId", "string", "JobId", (System.String)null, (System.String)null));
            }
            // Saved searches get parameter columns for their time range and for their $name$
            // variables.
            if (this.savedSearch)
            {
                this.AddSearchParameters();
                this.AddSearchVariables(this.search);
            }
            base.Np();
        }
        
        /// <summary>
        /// Called internally to get the results of a SELECT query.
        /// </summary>
        public override void OW(Ugt a)
        {
            Uyg names = tN.pw(((UyV)(object)(a.FI())));
            while (names.SA())
            {
                System.String name = ((System.String)(names.SV()));
                this.rowSchema.s(name, a.IL(name));
            }
        }
        
        /// <summary>
        /// Returns name unchanged when its lower-case form is unused; otherwise it tries name_1,
        /// name_2 and so on. Example: with host and host_1 taken, Host becomes Host_2. The caller
        /// records the lower-case result.
        /// </summary>
        private System.String GetUniqueName(System.String name, UNB<System.String, System.String> usedNames)
        {
            if (!usedNames.ContainsKey(name.ToLower()))
            {
                return name;
            }
            System.Int32 suffix = 1;
            System.String candidate = System.String.Concat(name, "_", suffix);
            while (usedNames.ContainsKey(candidate.ToLower()))
            {
                suffix = suffix + 1;
                candidate = System.String.Concat(name, "_", suffix);
            }
            return candidate;
        }
        
        private void AddDefaultColumns()
        {
            base.f.Add(new lle("_raw", "string", "_raw", (System.String)null, (System.String)null));
            base.f.Add(new lle("_time", "datetime", "_time", (System.String)null, (System.String)null));
            base.f.Add(new lle("_indextime", "string", "_indextime", (System.String)null, (System.String)null));
            base.f.Add(new lle("_cd", "string", "_cd", (System.String)null, (System.String)null));
        }
        
        private void AddSearchParameters()
        {
            lle column = new lle("earliest", "string", "earliest", (System.String)null, (System.String)null);
            this.AddSearchParameter(column);
            column = new lle("latest", "string", "latest", (System.String)null, (System.String)null);
            this.AddSearchParameter(column);
            column = new lle("nosubstitution", "boolean", "nosubstitution", (System.String)null, (System.String)null);
            this.AddSearchParameter(column);
        }
        
        /// <summary>
        /// If a column with a matching Q() already exists, that column is flagged as a mirrored
        /// search parameter instead of a duplicate being added. Otherwise the new column is flagged
        /// and appended.
        /// </summary>
        private void AddSearchParameter(lle column)
        {
            System.Int32 index = this.IndexOfColumn(column);
            if (index > -1)
            {
                lle existing = base.f.GG(index);
                existing.f("other:issearchparam", "true");
                existing.f("other:mirror", "true");
            }
            else
            {
                column.f("other:issearchparam", "true");
                column.f("other:mirror", "true");
                base.f.Add(column);
            }
        }
        
        /// <summary>
        /// Scans the columns in order and returns the position of the first one whose Q() matches
        /// per tN.MS, or -1. The finally block disposes the enumerator on the early return too.
        /// </summary>
        private System.Int32 IndexOfColumn(lle column)
        {
            System.Int32 index = -1;
            UyB<lle> columns = base.f.B();
            try
            {
                while (columns.MoveNext())
                {
                    lle current = columns.Current;
                    index = (index + 1);
                    if (tN.MS(current.Q(), column.Q()))
                    {
                        return index;
                    }
                }
            }
            finally
            {
                if (columns != null)
                {
                    ((System.IDisposable)(columns)).Dispose();
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Each $name$ token, made of letters, digits, - or _, becomes a column named without the
        /// dollar signs. A variable that appears twice only re-flags the column it already made. On
        /// an exception, the remaining variables are skipped and rp gets 3, "500" and the exception
        /// when a log exists.
        /// </summary>
        private void AddSearchVariables(System.String query)
        {
            try
            {
                UyB<System.String> variables = lRM.f(query, "\\$[a-zA-Z0-9-_]+?\\$").B();
                try
                {
                    while (variables.MoveNext())
                    {
                        System.String variable = variables.Current;
                        this.AddSearchParameter(new lle(variable.Replace("$", "")));
                    }
                }
                finally
                {
                    if (variables != null)
                    {
                        ((System.IDisposable)(variables)).Dispose();
                    }
                }
            }
            catch (System.Exception ex)
            {
                VN log = ((llQ)this).c.kx();
                if (log != null)
                {
                    log.rp(3, "500", ex);
                }
            }
        }
        
        private System.Boolean savedSearch = false;
        
        /// <summary>
        /// Field names and values gathered by OW, from which Np builds the column list.
        /// </summary>
        private Kt rowSchema = new Kt();
        
        private System.Boolean stringTypesOnly = false;
    }
}
