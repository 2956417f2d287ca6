/*
 * Holds the state and helpers that the provider's operation classes share. o, reached through
 * l(context), copies the connection, query and parameters out of the context into fields. It also
 * builds the merged parameter row U, applies the PageSize, Charset and FMT settings, and may
 * replace URI with one taken from table metadata. F expands the query's URIs into a list of files,
 * q records per-file errors in an ErrorInfo table, and S and J derive a delimiter setting. Run
 * l(context) or o before F, q, l() or S(null), because those read Q, U, E and gof.
 */
using System;

using evdefen.oauth;
using evdefen.util;
using evdefen.providerframework;
using evdefen.providerframework.remospi;
using rvp220H;

// Core implementation of the CSV operations, shared by the operation classes.
namespace rvp220H
{
    internal class PCS
    {
        // Several high level vars used between setup, operation and cleanup.  
        protected internal string u = null;
        /// <summary>
        /// Default batch size of 5000 rows. o replaces it with the PageSize parameter through
        /// ShP.yR, passing this value as the fallback.
        /// </summary>
        protected internal int i = 5000;

        /// <summary>
        /// Set by o from the FMT parameter, with "," passed as the default.
        /// </summary>
        protected internal string N = null;

        // Let's keep the query and parameters around
        protected internal etC gof = null;
        protected internal Cel t = null;
        /// <summary>
        /// Builds the list of files to read. URIs come first from the query's Bt() collection under
        /// the key URI, then from a single URI value in it, and last from the URI parameter in U. A
        /// URI whose listing returns no entries is kept as a file itself. Otherwise each entry that
        /// passes entry.y() and whose name is not an archive is added as a path under that URI's
        /// folder.
        /// </summary>
        protected internal string[] F()
        {

            eKe<string> uris = new eKe<string>();

            // base uri is possibly "multiple" URIs.
            if ((gof != null) && (gof.D() != null) && (gof.D().Bt() != null))
            {
                // We go and pull the "base uri" for this query
                SoS.S(gof.D().Bt(), uris, "URI");

                // Fallback for when SoS.S added no entries: read one URI value from the same
                // collection instead.
                if (uris.Gs() == 0)
                {
                    String tableUri;

                    tableUri = SoS.Or(gof.D().Bt(), "URI");

                    if (!ShP.wL(tableUri))
                        uris.Add(tableUri);
                }
            }

            // With no URI from the query, use the URI parameter, which o may already have replaced
            // with the table's URI.
            if (uris.Gs() == 0) {
                uris.Add(U.jE("URI"));
            }


            eKe<string> files = new eKe<string>();


            foreach (string uri in uris)
            {
                // Overwrites URI in the shared row U so that the Iod built next sees this URI;
                // after the loop, U holds the last URI, not the original one.
                U.cY("URI", uri);

                string folder = Iou.H(uri);

                Iod location = new Iod(Q, U);


                gog = Iov.I().u(location);


                // If the listing fails, the error is logged and the uri is treated as a file
                eKe<Ion> entries = new eKe<Ion>();
                try
                {
                    entries = gog.ivi(new Ion(location.T(), location.P()));

                } catch (Exception ex)
                {
                    // A failed listing is handed to E.hN().fk with 3 when hN() is non-null. In
                    // every case entries stays empty, so this URI is kept below as a single file.
                    if (E.hN() != null)
                    {
                        E.hN().fk(3, "", ex);
                    }

                }
                finally
                {
                    // The finally block makes gog.Ya run even when the listing threw and the
                    // exception was swallowed above.
                    gog.Ya();
                }

                if (entries.Gs() == 0)
                {
                    files.Add(uri);
                }
                else
                {
                    foreach (Ion entry in entries)
                    {
                        String name = entry.S();
                        Boolean isArchive;

                        // Archives are filtered by name suffix only. For example, data.tar.gz and
                        // data.zip are skipped, while data.csv is kept when entry.y() holds.
                        isArchive = name.EndsWith(".tar.gz") || name.EndsWith(".tar") || name.EndsWith(".zip");
                        if (entry.y() && !isArchive)
                        {
                            // The path is the folder part from Iou.H(uri) joined to entry.J() by
                            // plain string concatenation; no separator is inserted here.
                            files.Add(folder + entry.J());
                        }
                    }
                }
            }

            String[] result;

            result = ShP.YM(files.T());


            return result;
        }

        // Instead of every guy checking state over and over, this lets one common method handle state setup
        protected internal void l(CWh context)
        {
            // The default entry point, which lets table metadata supply the URI.
            this.o(context, true);
        }

        /// <summary>
        /// Order matters here. U must be filled from context.sL() and adjusted by PCI.P before
        /// PageSize, Charset, FMT and TableName are read from it, and before the table lookup can
        /// overwrite URI.
        /// </summary>
        protected internal void o(CWh context, Boolean useTableInfo)
        {
            Q = context;
            E = (Stu)context.jY("connection");
            gof = (etC)context.jY("query");
            t = (Cel)context.jY("parameters");

            U = context.st();
            ShP.bW(context.sL(), U, false);
            PCI.P(context, E, U);

            i = ShP.yR(U.jE("PageSize"), i);

            this.u = ShP.yP(U.jE("Charset"), "utf-8");

            this.N = ShP.yP(U.jE("FMT"), ",");


            // Set Table Name
            string tableName = U.jE("TableName");
            if (ShP.wL(tableName) && gof != null && gof.D() != null)
            {
                tableName = gof.D().n();
            }


            // A GetUriFromTableInfo parameter overrides the useTableInfo argument; the argument is
            // only the fallback.
            Boolean GetUrlFromTableInfo = ShP.yO(U.jE("GetUriFromTableInfo"), useTableInfo);


            // An ITERATOR entry in the state store means a read is already under way, so the table
            // lookup below is skipped.
            Boolean hasIterator = SoS.Js(context).Mt("ITERATOR") != null;


            // H is called only when ShP.wL(tableName) is false, the lookup flag is true and no
            // iterator is stored.
            if (!(ShP.wL(tableName) || !GetUrlFromTableInfo || hasIterator))
            {
                Ceb table = H(context, E, tableName);

                String tableUri = table != null ? table.BL("other:uri") : null; // Fetched table.
                // Only for query kinds 26 and 23 is the table URI passed to ShP.bG with a
                // "Couldn't find table" message. Other kinds keep the existing URI parameter.
                if (gof != null && (gof.W() == (eub)26 || gof.W() == (eub)23))
                {
                    ShP.bG(tableUri, "Couldn't find table [" + tableName + "].");
                }

                if (!ShP.wL(tableUri))
                {
                    U.cY("URI", tableUri);
                }

            }

            // s keeps the final URI, after any replacement from table metadata.
            s = U.jE("URI");
        }

        /// <summary>
        /// Calls T("ErrorInfo") on E.wL() before the file set is built, and wraps any failure in
        /// Snh. Needs E from o.
        /// </summary>
        public void l()
        {
            try
            {
                E.wL().T("ErrorInfo");
            }
            catch (Exception ex)
            {
                throw new Snh(ex);
            }
        }

        /// <summary>
        /// Adds one row holding a URI and a description to ErrorInfo. When E.wL().I reports the
        /// table absent, it first creates the table with two type-16 columns of width 2000. The row
        /// comes from Q.st(), so o must have run first. Any failure is rethrown wrapped in Snh.
        /// </summary>
        public void q(String uri, String description)
        {
            try
            {
                if (!E.wL().I("ErrorInfo"))
                {
                    CSe[] MetaColumns;

                    MetaColumns = new CSe[2];
                    MetaColumns[0] = new CSe("URI", 16, 2000);
                    MetaColumns[1] = new CSe("Description", 16, 2000);
                    E.wL().q("ErrorInfo", MetaColumns);
                }

                IlW errorRow = Q.st();

                errorRow.cY("URI", uri);
                errorRow.cY("Description", description);
                E.wL().r("ErrorInfo", errorRow);

            }
            catch (Exception ex)
            {
                throw new Snh(ex);
            }
        }


        protected internal string s = null;

        protected internal CWh Q = null;
        protected internal IlW U = null;
        protected internal Stu E = null;

        protected internal Ita gog = null;

        /// <summary>
        /// Same result as S(null): the delimiter setting derived from the FMT parameter alone.
        /// </summary>
        protected internal string J()
        {
            string DelimSetting = S(null);

            return DelimSetting;
        }
        /// <summary>
        /// With a format object, a fixed-length format yields the literal FixedLength, and any
        /// other format yields its b value, or "" when b is null. Without a format, the FMT
        /// parameter is converted by PCW.J.
        /// </summary>
        protected internal string S(PCW format)
        {
            string DelimSetting;

            if (format != null)
            {
                if (format.gon)
                {
                    DelimSetting = "FixedLength";
                }
                else
                {
                    DelimSetting = format.b ?? "";
                }

            }
            else
            {
                DelimSetting = PCW.J(U.jE("FMT"));

            }
            return DelimSetting;
        }
        /// <summary>
        /// Looks the table up through SoS.C under the SchemaName parameter, or under
        /// connection.hk() through ShP.yP. If the lookup throws, it is retried once after
        /// connection.hj(), but only while the ShouldWeResetTheCache state entry, read with a
        /// default of true, allows it. The entry is then set to No, so later failures skip the
        /// retry. A second failure is swallowed and null is returned.
        /// </summary>
        private static Ceb H(CWh context, Stu connection, String tableName)
        {
            Ceb table = null;

            // Start by fetching the table we're dealing with
            String schemaName = ShP.yP(context.jp("SchemaName"), connection.hk());

            try
            {
                table = SoS.C(connection, null, schemaName, tableName, true, true);
            }
            catch (Exception)
            {
                try
                {
                    Boolean ShouldWeResetTheCache = ShP.yO(IKW.n(IKW.g(context), "ShouldWeResetTheCache"), true);

                    if (ShouldWeResetTheCache)
                    {
                        // Reset the cache and mark the statestore
                        connection.hj();
                        IKW.r(IKW.g(context), "ShouldWeResetTheCache", "No");


                        table = SoS.C(connection, null, schemaName, tableName, true, true);
                    }
                }
                catch (Exception)
                {

                }
            }
            Ceb retVal = table;
            return retVal;

        }
    }
}
