/*
 * Builds metadata listings for functions, function parameters, per-table key rows and schemas by
 * pulling rows from an lM source and then narrowing them with CCx name filters. kT, kU and kS each
 * make CCx filters from their catalog, schema and name arguments. Each then takes one of three
 * paths: pass the raw arguments through when ud((NIH)153, false) holds, fetch everything and
 * filter locally when the SY((NIH)104) list names the collection, or pass only exact names down
 * and filter patterns afterwards. kU can enumerate functions through kT first, and a can produce
 * the catalog/schema pairs that kT loops over. The nested Xd wraps another source's catalog,
 * schema, table and column queries with timed log entries and rewrites schema and column rows
 * according to the owner's settings.
 */
using System;
using System.Threading;

namespace ue240u
{
    internal partial class su : pw, pb, sA
    {
        public static object bik = new object();
        /// <summary>
        /// Process-wide counter shared by every instance; sq is the only code shown that touches
        /// it, and it increments it atomically, so concurrent callers each get a distinct value
        /// starting at 1.
        /// </summary>
        private static long b = 0L;
        /// <summary>
        /// Bitwise OR of nine Zr values, computed once at type initialisation; it is public, static
        /// and writable, so a change is seen by every instance.
        /// </summary>
        public static uint w = Zr.O | Zr.g | Zr.F | Zr.L | Zr.i | Zr.R | Zr.t | Zr.X | Zr.A;
        private static object y = new object();
        private static object i = new object();
        private static bool A = false;

        /// <summary>
        /// Collects function rows into a Cvk and returns them as an array. Each argument becomes a
        /// CCx via CCx.g using options.t; a filter whose U is 1 carries an exact name in v. The
        /// filters chosen below are handed to results.j only after every row has been added, so
        /// rows from several per-schema queries are narrowed together.
        /// </summary>
        internal Nog[] kT(string catalog, string schema, string function, gs options)
        {
            lM metadata = sK();
            CCx catalogFilter = CCx.g(catalog, "CatalogName", options.t);
            CCx schemaFilter = CCx.g(schema, "SchemaName", options.t);
            CCx functionFilter = CCx.g(function, "FunctionName", options.t);
            Cvk results = new Cvk();
            Cvb<CCx> filters = new Cvb<CCx>();

            // Pass-through path: the caller's arguments go to the source unchanged and no name
            // filters are added, so only the optional kind-1001 filter added later can apply.
            if (ud((NIH)153, false))
            {
                // Rows returned here are not narrowed by any catalog, schema or function filter.
                results.D(metadata.xV(catalog, schema, function));
            }
            else if (P((string[])SY((NIH)104), "Functions") > -1)
            {
                // Reached when P finds "Functions" in the string array from SY((NIH)104): every
                // function is fetched with null arguments, and every filter whose U is non-zero is
                // then applied locally.
                results.D(metadata.xV(null, null, null));
                if (catalogFilter.U != 0)
                {
                    filters.Add(catalogFilter);
                }
                if (schemaFilter.U != 0)
                {
                    filters.Add(schemaFilter);
                }
                if (functionFilter.U != 0)
                {
                    filters.Add(functionFilter);
                }
            }
            else
            {
                // Only a kind-1 filter contributes its exact name to the source query; every other
                // kind leaves it null and relies on the local filters added below.
                string catalogName = catalogFilter.U == 1 ? catalogFilter.v : null;
                string schemaName = schemaFilter.U == 1 ? schemaFilter.v : null;
                // The function name is never passed to the source on this path; the function
                // filter is always added to the local list instead, whatever its kind.
                string functionName = null;
                if (options.J)
                {
                    // Each catalog/schema pair produced by a is queried separately, and all rows
                    // are appended to one result; note that a receives the raw arguments, not the
                    // exact-name values.
                    Nos[] schemas = a(catalog, schema);
                    foreach (Nos entry in schemas)
                    {
                        results.D(metadata.xV(entry.e(), entry.f(), functionName));
                    }
                }
                else
                {
                    results.D(metadata.xV(catalogName, schemaName, functionName));
                }
                // tJ admits only kinds 2 to 6, so a kind-1 catalog or schema filter, already
                // passed to the source as an exact name, is not applied a second time.
                if (tJ(catalogFilter))
                {
                    filters.Add(catalogFilter);
                }
                if (tJ(schemaFilter))
                {
                    filters.Add(schemaFilter);
                }
                // Added without the tJ check, so even a kind 0 or 1 function filter reaches
                // results.j.
                filters.Add(functionFilter);
            }

            // Unless options.r is set, a kind-1001 filter on FunctionName is appended on every
            // path, including the pass-through one.
            if (!options.r)
            {
                filters.Add(new CCx(1001, null, null, "FunctionName"));
            }
            results.j(filters);
            // results.R runs only after filtering, so it sees only the rows that remain.
            if (options.O)
            {
                results.R();
            }
            return results.O();
        }

        /// <summary>
        /// Collects function parameter rows into a Cvr using the same three paths as kT, with
        /// options.X deciding filter construction. Unlike kT, an exact kind-1 function name is
        /// passed to the source, and when none is given kT can be used to enumerate the functions
        /// whose parameters are fetched one by one.
        /// </summary>
        internal NoH[] kU(string catalog, string schema, string function, gD options)
        {
            lM metadata = sK();
            CCx catalogFilter = CCx.g(catalog, "CatalogName", options.X);
            CCx schemaFilter = CCx.g(schema, "SchemaName", options.X);
            CCx functionFilter = CCx.g(function, "FunctionName", options.X);
            Cvr results = new Cvr();
            Cvb<CCx> filters = new Cvb<CCx>();

            // Pass-through path: raw arguments reach the source and only the ColumnType filter
            // appended later applies.
            if (ud((NIH)153, false))
            {
                results.D(metadata.xT(catalog, schema, function));
            }
            else if (P((string[])SY((NIH)104), "FunctionParameters") > -1)
            {
                // Taken when "FunctionParameters" appears in the SY((NIH)104) list; everything is
                // fetched unfiltered and every non-zero-kind filter is applied afterwards.
                results.D(metadata.xT(null, null, null));
                if (catalogFilter.U != 0)
                {
                    filters.Add(catalogFilter);
                }
                if (schemaFilter.U != 0)
                {
                    filters.Add(schemaFilter);
                }
                if (functionFilter.U != 0)
                {
                    filters.Add(functionFilter);
                }
            }
            else
            {
                string catalogName = catalogFilter.U == 1 ? catalogFilter.v : null;
                string schemaName = schemaFilter.U == 1 ? schemaFilter.v : null;
                string functionName = functionFilter.U == 1 ? functionFilter.v : null;
                // Enumeration happens only when no exact function name was given, options.u is set
                // and ud((NIH)60, true) holds; otherwise a single source query is made.
                if (functionName == null && options.u && ud((NIH)60, true))
                {
                    // kT is called with the exact-name values, so a pattern catalog or schema
                    // reaches it as null and is only narrowed by the filters added below.
                    gs functionOptions = new gs();
                    functionOptions.J = ud((NIH)60, true);
                    functionOptions.r = options.q;
                    // O is false so kT returns its rows without its final results.R step.
                    functionOptions.O = false;
                    Nog[] functions = kT(catalogName, schemaName, functionName, functionOptions);
                    // A null function list adds no rows and is not treated as an error.
                    if (functions != null)
                    {
                        foreach (Nog entry in functions)
                        {
                            // One source query is made per function, using the catalog, schema and
                            // name read from each function row.
                            results.D(metadata.xT(entry.X(), entry.s(), entry.L()));
                        }
                    }
                }
                else
                {
                    results.D(metadata.xT(catalogName, schemaName, functionName));
                }
                if (tJ(catalogFilter))
                {
                    filters.Add(catalogFilter);
                }
                if (tJ(schemaFilter))
                {
                    filters.Add(schemaFilter);
                }
                if (tJ(functionFilter))
                {
                    filters.Add(functionFilter);
                }
            }

            // This kind-6 filter with value "3" on ColumnType is appended on every path, including
            // pass-through, and is the last filter in the list.
            CCx columnTypeFilter = new CCx(6, "3", null, "ColumnType");
            filters.Add(columnTypeFilter);
            results.j(filters);
            return results.e();
        }

        /// <summary>
        /// Collects key rows per table into a CIg. Exact names come from kind-1 filters built with
        /// options.n. Whenever metadata.xh returns null for a table, De.q is asked instead, so each
        /// lookup has a fallback. There is no unfiltered-fetch path here, unlike kT and kU.
        /// </summary>
        internal Nor[] kS(string catalog, string schema, string table, gg options)
        {
            CCx catalogFilter = CCx.g(catalog, "CatalogName", options.n);
            CCx schemaFilter = CCx.g(schema, "SchemaName", options.n);
            CCx tableFilter = CCx.g(table, "TableName", options.n);
            string catalogName = catalogFilter.U == 1 ? catalogFilter.v : null;
            string schemaName = schemaFilter.U == 1 ? schemaFilter.v : null;
            string tableName = tableFilter.U == 1 ? tableFilter.v : null;
            CIg results = new CIg();
            Cvb<CCx> filters = new Cvb<CCx>();
            lM metadata = sK();
            Nor[] keys;

            // Pass-through path: raw arguments go to xh and De.q, and the filter list stays empty,
            // though results.j is still called with it.
            if (ud((NIH)153, false))
            {
                keys = metadata.xh(catalog, schema, table);
                if (keys == null)
                {
                    keys = De.q(this, catalog, schema, table);
                }
                results.D(keys);
            }
            else
            {
                // With no exact table name and options.q set, tables and views are enumerated
                // first and keys are fetched one table at a time.
                if (tableName == null && options.q)
                {
                    gx tableOptions = new gx();
                    tableOptions.A = ud((NIH)60, true);
                    tableOptions.t = options.v;
                    tableOptions.K = false;
                    tableOptions.J = true;
                    // R and X both receive the caller's raw catalog, schema and table arguments
                    // together with the same options object.
                    NkC[] tables = R(catalog, schema, table, tableOptions);
                    NkC[] views = X(catalog, schema, table, tableOptions);
                    int tableCount = tables == null ? 0 : tables.Length;
                    int viewCount = views == null ? 0 : views.Length;
                    // Tables and views are walked as one sequence: with 3 tables and 2 views,
                    // indexes 0 to 2 read tables[0..2] and indexes 3 and 4 read views[0] and
                    // views[1].
                    int total = tableCount + viewCount;
                    for (int index = 0; index < total; index++)
                    {
                        NkC entry = index < tableCount ? tables[index] : views[index - tableCount];
                        // A null result from xh is replaced by De.q's answer for the same catalog,
                        // schema and name before it is added.
                        keys = metadata.xh(entry.q(), entry.t(), entry.K());
                        if (keys == null)
                        {
                            keys = De.q(this, entry.q(), entry.t(), entry.K());
                        }
                        results.D(keys);
                    }
                }
                else
                {
                    keys = metadata.xh(catalogName, schemaName, tableName);
                    if (keys == null)
                    {
                        keys = De.q(this, catalogName, schemaName, tableName);
                    }
                    results.D(keys);
                }
                if (tJ(catalogFilter))
                {
                    filters.Add(catalogFilter);
                }
                if (tJ(schemaFilter))
                {
                    filters.Add(schemaFilter);
                }
                if (tJ(tableFilter))
                {
                    filters.Add(tableFilter);
                }
            }

            results.j(filters);
            // options.I requests the results.R step after filtering.
            if (options.I)
            {
                results.R();
            }
            return results.X();
        }

        /// <summary>
        /// Returns the catalog/schema pairs that kT iterates. Filters are built with a fixed true
        /// flag. Missing names are defaulted from settings or from dZ and SQ. The pairs are
        /// produced in one of four ways depending on ud((NIH)158) and ud((NIH)159), then
        /// supplemented from the view loader, and are filtered only when no schema name could be
        /// settled.
        /// </summary>
        private Nos[] a(string catalog, string schema)
        {
            CCx catalogFilter = CCx.g(catalog, "CatalogName", true);
            CCx schemaFilter = CCx.g(schema, "SchemaName", true);
            string catalogName = catalogFilter.U == 1 ? catalogFilter.v : null;
            string schemaName = schemaFilter.U == 1 ? schemaFilter.v : null;
            NIj[] catalogs = null;
            CvC schemas = new CvC();
            bool browseCatalogs = ud((NIH)158, false);
            bool browseSchemas = ud((NIH)159, false);

            // Without an exact catalog, the default comes from Sd(qK((NIH)28)) or Sd("catalog"),
            // taking the first one that jj.Yd does not flag, when catalogs are browsed; otherwise
            // it comes from dZ().
            if (catalogName == null)
            {
                if (browseCatalogs)
                {
                    if (!jj.Yd(Sd(qK((NIH)28))))
                    {
                        catalogName = Sd(qK((NIH)28));
                    }
                    else if (!jj.Yd(Sd("catalog")))
                    {
                        catalogName = Sd("catalog");
                    }
                }
                else
                {
                    catalogName = dZ();
                }
            }

            // The schema default follows the same rule using Sd(qK((NIH)128)) or Sd("schema"),
            // otherwise SQ().
            if (schemaName == null)
            {
                if (browseSchemas)
                {
                    if (!jj.Yd(Sd(qK((NIH)128))))
                    {
                        schemaName = Sd(qK((NIH)128));
                    }
                    else if (!jj.Yd(Sd("schema")))
                    {
                        schemaName = Sd("schema");
                    }
                }
                else
                {
                    schemaName = SQ();
                }
            }

            try
            {
                if (browseCatalogs && browseSchemas)
                {
                    // A known catalog name is wrapped as the only catalog, so Sp is not called.
                    if (catalogName != null)
                    {
                        catalogs = new NIj[] { new NIj(catalogName, null) };
                    }
                    else
                    {
                        catalogs = Sp();
                    }
                    // When bio.f is false and the catalog list is empty, a single null catalog is
                    // substituted so that SS is still asked once.
                    if (!bio.f && catalogs != null && catalogs.Length == 0)
                    {
                        catalogs = new NIj[] { new NIj(null, null) };
                    }
                    if (catalogs != null && catalogs.Length > 0)
                    {
                        // With no schema name, SS lists the schemas of each catalog; a null SS
                        // result adds nothing for that catalog.
                        if (schemaName == null)
                        {
                            foreach (NIj entry in catalogs)
                            {
                                Nos[] found = SS(entry.K());
                                if (found != null)
                                {
                                    foreach (Nos item in found)
                                    {
                                        schemas.H(item);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With a known schema name, that name is paired with every catalog and
                            // SS is not called.
                            foreach (NIj entry in catalogs)
                            {
                                schemas.H(new Nos(entry.K(), schemaName, null));
                            }
                        }
                    }
                }
                else if (browseCatalogs && !browseSchemas)
                {
                    if (catalogName == null)
                    {
                        catalogs = Sp();
                        // The loop guard also covers a null Sp result, which then yields no pairs.
                        for (int index = 0; catalogs != null && index < catalogs.Length; index++)
                        {
                            schemas.H(new Nos(catalogs[index].K(), schemaName, null));
                        }
                    }
                    else
                    {
                        schemas.H(new Nos(catalogName, schemaName, null));
                    }
                }
                else if (!browseCatalogs && browseSchemas)
                {
                    if (schemaName == null)
                    {
                        // SS is asked once with a null catalog when only schemas are browsed.
                        Nos[] found = SS((string)null);
                        if (found != null)
                        {
                            foreach (Nos item in found)
                            {
                                schemas.H(item);
                            }
                        }
                    }
                    else
                    {
                        schemas.H(new Nos(catalogName, schemaName, null));
                    }
                }
                else
                {
                    // Neither catalogs nor schemas are browsed, so the defaulted names form the
                    // only pair.
                    schemas.H(new Nos(catalogName, schemaName, null));
                }

                // When bin.j() is false and AK() is not flagged by jj.Yd, extra pairs come from a
                // view loader that reads the "UserDefinedViewsStore" object, if present, and the
                // source built by CCN.q from AK().
                if (!bin.j() && !jj.Yd(AK()))
                {
                    CtZ viewLoader = new CtZ(this, null);
                    if (v("UserDefinedViewsStore") != null)
                    {
                        object store = v("UserDefinedViewsStore");
                        viewLoader.K(new CCo(this, store));
                    }
                    viewLoader.K(CCN.q(this, AK()));
                    if (viewLoader.X())
                    {
                        Nos[] viewSchemas = viewLoader.f();
                        foreach (Nos item in viewSchemas)
                        {
                            // A view pair is appended only when schemas.j returns -1 for its
                            // catalog and schema, so pairs already listed are not duplicated.
                            if (schemas.j(item.e(), item.f()) == -1)
                            {
                                schemas.H(item);
                            }
                        }
                    }
                }

                // Filtering is skipped whenever a schema name was given or defaulted; filters of
                // kind 0 are never added.
                if (schemaName == null)
                {
                    Cvb<CCx> filters = new Cvb<CCx>();
                    if (catalogFilter.U != 0)
                    {
                        filters.Add(catalogFilter);
                    }
                    if (schemaFilter.U != 0)
                    {
                        filters.Add(schemaFilter);
                    }
                    if (filters.wb() > 0)
                    {
                        schemas.j(filters);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the block, including one from the view loader, is rethrown as an
                // FD labelled "ConnectionException", with IvY.X's text and the original exception
                // as inner.
                throw new FD("ConnectionException", IvY.X(ex), ex);
            }
            return schemas.q();
        }

        /// <summary>
        /// The XH in bkl is created on the first call and reused by later calls; sF makes the same
        /// check.
        /// </summary>
        private XH sp()
        {
            if (bkl == null)
            {
                bkl = new XH(this);
            }
            return bkl;
        }

        /// <summary>
        /// Shorthand for the primary lM.
        /// </summary>
        private lM sK()
        {
            return tq(true);
        }

        /// <summary>
        /// Both variants start from holder.Y; the non-primary key is holder.Y XORed with XH.f, and
        /// XORing with XH.f again would give back holder.Y.
        /// </summary>
        private lM tq(bool primary)
        {
            XH holder = this.sp();
            long key = holder.Y;
            if (!primary)
            {
                key ^= XH.f;
            }
            return holder.e(key);
        }

        /// <summary>
        /// Same lazy creation as sp, but the lM is requested with bkl.i as the key instead of
        /// holder.Y.
        /// </summary>
        private lM sF()
        {
            if (bkl == null)
            {
                bkl = new XH(this);
            }
            return bkl.e(bkl.i);
        }

        /// <summary>
        /// Returns only the columns for which wI() is true, in their original order, out of those C
        /// returns for the table.
        /// </summary>
        private NIl[] uQ(string catalog, string schema, string table)
        {
            Hx columns = C(catalog, schema, table, true);
            Hx selected = new Hx();
            NIl[] all = columns.g();
            foreach (NIl column in all)
            {
                if (column.wI())
                {
                    selected.H(column);
                }
            }
            return selected.g();
        }

        /// <summary>
        /// Builds a CCs from columns whose wR() value is not flagged by jj.Yd, converting each
        /// through De.ru with one shared Ier. If C throws and n returns false, columns stays empty
        /// and Crt.btx is returned.
        /// </summary>
        private NoI[] uG(string catalog, string schema, string table)
        {
            Hx columns = new Hx();
            try
            {
                columns = C(catalog, schema, table, true);
            }
            catch (Exception ex)
            {
                // n decides whether the error propagates; when it returns false the error has
                // already been logged by n.
                if (n(this, ex))
                {
                    throw;
                }
            }
            CCs collected = null;
            Ier settings = new Ier();
            for (int index = 0; index < columns.e(); index++)
            {
                NIl column = columns.K(index);
                if (!jj.Yd(column.wR()))
                {
                    if (collected == null)
                    {
                        collected = new CCs();
                    }
                    collected.D(De.ru(column, settings));
                }
            }
            // CCs is created only once a qualifying column appears, so a table with none returns
            // the shared Crt.btx.
            if (collected == null)
            {
                return Crt.btx;
            }
            return collected.hV();
        }

        /// <summary>
        /// True when at least one of the listed Cwo flags is set.
        /// </summary>
        private static bool tt(Cwo x)
        {
            return x.J || x.N || x.b || x.f || x.d || x.r || x.w || x.v || x.v || x.O || x.t;
        }

        /// <summary>
        /// The Ze in bkk is created on the first call and reused afterwards.
        /// </summary>
        private Ze sO()
        {
            if (bkk == null)
            {
                bkk = new Ze(this, null);
            }
            return bkk;
        }

        /// <summary>
        /// Any exception while Nvw.q parses Sh() is swallowed and an empty Nvw is returned instead,
        /// so callers always get a non-null value.
        /// </summary>
        public Nvw sW()
        {
            Nvw result;
            try
            {
                result = Nvw.q(Sh(), (Nqp<string, string>)null, (Nvw)null);
            }
            catch (Exception)
            {
                result = new Nvw();
            }
            return result;
        }

        /// <summary>
        /// Finds the table's script in the Ze store by file name, so table "Orders" looks up
        /// "Orders.rsd". The script is returned only when its first info record agrees with the
        /// request. Catalog and schema are compared only when both sides are non-null. The
        /// "info:name" value must always match the table under jj.lE.
        /// </summary>
        private Zv ux(string catalog, string schema, string table)
        {
            if (table == null)
            {
                return null;
            }
            Ze store = sO();
            Zv script = store.O(table + ".rsd");
            if (script == null)
            {
                return null;
            }
            Cvb<IMg> infos = store.f(script);
            if (infos.wb() <= 0)
            {
                return null;
            }
            // Only the first info record is checked; any further records are ignored.
            IMg info = infos.oM(0);
            string scriptCatalog = info.Gd("other:catalog");
            if (!(catalog == null || scriptCatalog == null || jj.lE(catalog, scriptCatalog)))
            {
                return null;
            }
            string scriptSchema = info.Gd("other:schema");
            if (!(schema == null || scriptSchema == null || jj.lE(schema, scriptSchema)))
            {
                return null;
            }
            string scriptName = info.Gd("info:name");
            if (!jj.lE(table, scriptName))
            {
                return null;
            }
            return script;
        }

        /// <summary>
        /// Copies each column through NIl.o with its index as the new position, a 0 in one slot, a
        /// fixed set of boolean flags and a null last argument. A null source gives an empty Hx.
        /// </summary>
        private static Hx tK(Hx source)
        {
            Cvb<NIl> columns = new Cvb<NIl>();
            if (source != null)
            {
                for (int index = 0; index < source.e(); index++)
                {
                    NIl column = ((ge<NIl>)source).a(index);
                    NIl copy = NIl.o(column, index, column.H(), column.P(), column.I(), column.AS(), column.D(), column.AY(), column.g(), 0, column.a(), column.e(), column.s(), false, false, false, true, false, false, false, column.wg(), null);
                    columns.Add(copy);
                }
            }
            return new Hx(columns.P());
        }

        /// <summary>
        /// Keys are stored lower-cased, so "Timeout" and "timeout" name the same entry; a null
        /// value removes the entry, if present, instead of storing null.
        /// </summary>
        private static void uN(Ier settings, string name, string value)
        {
            string key = name.ToLower();
            if (value == null)
            {
                if (settings.ContainsKey((object)key))
                {
                    settings.Remove(key);
                }
            }
            else
            {
                settings.t(key, value);
            }
        }

        /// <summary>
        /// Interlocked.Increment returns the new value, so the first call yields "1", the next "2",
        /// and so on across all threads.
        /// </summary>
        internal static string sq()
        {
            return string.Concat(Interlocked.Increment(ref b));
        }

        /// <summary>
        /// Returns the index of the first element that jj.lE matches, or -1 for a null array or no
        /// match; for ["Tables", "Functions"] and "Functions" it returns 1.
        /// </summary>
        private static int P(string[] values, string value)
        {
            if (values != null)
            {
                for (int index = 0; index < values.Length; index++)
                {
                    if (jj.lE(values[index], value))
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// True for filter kinds 2 to 6; kinds 0 and 1, and others such as 1001, are left out.
        /// </summary>
        private static bool tJ(CCx filter)
        {
            return filter.U == 4 || filter.U == 2 || filter.U == 3 || filter.U == 5 || filter.U == 6;
        }

        /// <summary>
        /// Returns true, meaning rethrow, for a Zl or when
        /// connection.uQ("ReportMetadataExceptions", false) is true; otherwise it logs the error
        /// text at level 1 and returns false so that the caller continues.
        /// </summary>
        private static bool n(su connection, Exception error)
        {
            if (error is Zl)
            {
                return true;
            }
            if (connection.uQ("ReportMetadataExceptions", false))
            {
                return true;
            }
            connection.xS(1, eD.VV, IvY.X(error), new object[0]);
            return false;
        }

        internal sealed partial class Xd : sD, sg
        {
            /// <summary>
            /// The outer connection, used for logging and for its settings objects.
            /// </summary>
            private su owner;

            /// <summary>
            /// The arguments reach the base constructor in the reverse order, with the owner first.
            /// </summary>
            public Xd(lM x, su aa) : base(aa, x)
            {
                owner = aa;
            }

            /// <summary>
            /// Wraps the inner catalog query: it logs the start at level 2, times the call with
            /// IFD.P and logs either the count and elapsed milliseconds or the error, which it then
            /// rethrows.
            /// </summary>
            public override NIj[] pV()
            {
                owner.xS(2, eD.VO, Zq.U("Executing catalog query", new object[0]), new object[0]);
                long start = IFD.P();
                NIj[] catalogs;
                string[] parts;
                try
                {
                    catalogs = ph().pV();
                    if (catalogs != null)
                    {
                        // bio.j is called before bio.f is read, and only when the inner query
                        // returned a non-null list; when f is then false, the list is replaced by
                        // an empty array.
                        owner.bio.j(owner);
                        su.XL settings = owner.bio;
                        if (!settings.f)
                        {
                            catalogs = new NIj[0];
                        }
                    }
                    long end = IFD.P();
                    parts = new string[3];
                    parts[0] = Zq.U("Executed  catalog query", new object[0]);
                    parts[1] = " ";
                    parts[2] = Zq.U("Success: {0} results ({1} ms)", new object[] { catalogs == null ? 0 : catalogs.Length, end - start });
                    owner.xS(2, eD.VO, jj.II("{0}{1}{2}", parts), new object[0]);
                }
                catch (Exception ex)
                {
                    parts = new string[3];
                    parts[0] = Zq.U("Executed  catalog query", new object[0]);
                    parts[1] = " ";
                    parts[2] = Zq.U("Error: {0}", new object[] { jj.If(ex) });
                    owner.xS(1, eD.VO, jj.II("{0}{1}{2}", parts), new object[0]);
                    throw;
                }
                return catalogs;
            }

            /// <summary>
            /// Wraps the inner schema query with the same timed logging, taking its settings from
            /// owner.AY() and rewriting rows when needed.
            /// </summary>
            public override Nos[] uQ(string x)
            {
                owner.xS(2, eD.VO, Zq.U("Executing schema query: [{0}]", new object[] { x == null ? "<NULL>" : x }), new object[0]);
                long start = IFD.P();
                Nos[] schemas;
                string[] parts;
                try
                {
                    schemas = ph().uQ(x);
                    if (schemas != null)
                    {
                        su.XL settings = owner.AY();
                        // The rewrite is skipped only when case folding (bkz) is off and catalogs
                        // (f) and schemas (bku) are both kept; any other combination rebuilds the
                        // array.
                        if (!(!settings.bkz && settings.f && settings.bku))
                        {
                            Nos[] adjusted = new Nos[schemas.Length];
                            for (int index = 0; index < schemas.Length; index++)
                            {
                                Nos entry = schemas[index];
                                string catalogName = entry.e();
                                string schemaName = entry.f();
                                bool changed = false;
                                // A catalog name is cleared when f is false and a schema name when
                                // bku is false; when bkz is set, both go through jj.Xm, and every
                                // row is counted as changed.
                                if (!settings.f && catalogName != null)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                if (!settings.bku && schemaName != null)
                                {
                                    schemaName = null;
                                    changed = true;
                                }
                                if (settings.bkz)
                                {
                                    catalogName = jj.Xm(catalogName);
                                    schemaName = jj.Xm(schemaName);
                                    changed = true;
                                }
                                if (changed)
                                {
                                    // Only changed rows are rebuilt through Nos.f; the rest keep
                                    // their original object in the new array.
                                    adjusted[index] = Nos.f(entry, catalogName, schemaName);
                                }
                                else
                                {
                                    adjusted[index] = entry;
                                }
                            }
                            schemas = adjusted;
                        }
                    }
                    long end = IFD.P();
                    parts = new string[3];
                    parts[0] = Zq.U("Executed  schema query: [{0}]", new object[] { x == null ? "<NULL>" : x });
                    parts[1] = " ";
                    parts[2] = Zq.U("Success: {0} results ({1} ms)", new object[] { schemas == null ? 0 : schemas.Length, end - start });
                    owner.xS(1, eD.VO, jj.II("{0}{1}{2}", parts), new object[0]);
                }
                catch (Exception ex)
                {
                    parts = new string[3];
                    parts[0] = Zq.U("Executed  schema query: [{0}]", new object[] { x == null ? "<NULL>" : x });
                    parts[1] = " ";
                    parts[2] = Zq.U("Error: {0}", new object[] { jj.If(ex) });
                    owner.xS(1, eD.VO, jj.II("{0}{1}{2}", parts), new object[0]);
                    throw;
                }
                return schemas;
            }

            /// <summary>
            /// Unlike the catalog, schema and column wrappers, this one calls its own X rather than
            /// ph(), but it logs in the same way.
            /// </summary>
            public override NkC[] V(string x, string aa, string ae, string[] ag)
            {
                owner.xS(2, eD.VO, Zq.U("Executing table schema query: [{0}]", new object[] { ae == null ? "<NULL>" : ae }), new object[0]);
                long start = IFD.P();
                NkC[] tables;
                string[] parts;
                try
                {
                    tables = X(x, aa, ae, ag);
                    long end = IFD.P();
                    parts = new string[3];
                    parts[0] = Zq.U("Executed  table schema query: Table: [{0}]", new object[] { ae == null ? "<NULL>" : ae });
                    parts[1] = " ";
                    parts[2] = Zq.U("Success: {0} results ({1} ms)", new object[] { tables == null ? 0 : tables.Length, end - start });
                    owner.xS(1, eD.VO, jj.II("{0}{1}{2}", parts), new object[0]);
                }
                catch (Exception ex)
                {
                    parts = new string[3];
                    parts[0] = Zq.U("Executed  table schema query: Table: [{0}]", new object[] { ae == null ? "<NULL>" : ae });
                    parts[1] = " ";
                    parts[2] = Zq.U("Error: {0}", new object[] { jj.If(ex) });
                    owner.xS(1, eD.VO, jj.II("{0}{1}{2}", parts), new object[0]);
                    throw;
                }
                return tables;
            }

            /// <summary>
            /// Wraps the inner column query with timed logging and rewrites rows in place in the
            /// returned array.
            /// </summary>
            public override NIl[] T(string x, string aa, string ae, string ag)
            {
                owner.xS(2, eD.VO, Zq.U("Executing column schema query: [{0}]", new object[] { ae == null ? "<NULL>" : ae }), new object[0]);
                long start = IFD.P();
                NIl[] columns;
                string[] parts;
                try
                {
                    columns = ph().T(x, aa, ae, ag);
                    su.XL settings = owner.AY();
                    // Renumbering applies when the SY((NIH)104) list names "Columns".
                    bool renumber = su.P((string[])owner.SY((NIH)104), "Columns") > -1;
                    // The rewrite loop runs only when some change can apply: case folding on,
                    // catalogs or schemas suppressed, or renumbering requested for "Columns".
                    // Otherwise, or with no rows, the provider rows are returned untouched.
                    if (columns != null && !(!settings.bkz && settings.f && settings.bku && !renumber))
                    {
                        // Positions restart at 0 for each table, for example rows A.c1, A.c2 and
                        // B.c1 with positions 1, 2 and 1 become 0, 1 and 0.
                        int ordinal = 0;
                        for (int index = 0; index < columns.Length; index++)
                        {
                            NIl column = columns[index];
                            string catalogName = column.H();
                            string schemaName = column.P();
                            string tableName = column.I();
                            string columnName = column.D();
                            int position = column.C();
                            bool changed = false;
                            if (!settings.f && catalogName != null)
                            {
                                catalogName = null;
                                changed = true;
                            }
                            if (!settings.bku && schemaName != null)
                            {
                                schemaName = null;
                                changed = true;
                            }
                            if (settings.bkz)
                            {
                                catalogName = jj.Xm(catalogName);
                                schemaName = jj.Xm(schemaName);
                                tableName = jj.Xm(tableName);
                                columnName = jj.Xm(columnName);
                                changed = true;
                            }
                            if (renumber)
                            {
                                if (index > 0)
                                {
                                    // The previous row may already have been replaced in the
                                    // array, so the current row's adjusted names are compared with
                                    // the previous row's adjusted names.
                                    NIl previous = columns[index - 1];
                                    if (!(jj.lE(tableName, previous.I()) && jj.lE(schemaName, previous.P()) && jj.lE(catalogName, previous.H())))
                                    {
                                        ordinal = 0;
                                    }
                                }
                                // A row that already has the expected position is not marked
                                // changed by renumbering alone.
                                if (position != ordinal)
                                {
                                    position = ordinal;
                                    changed = true;
                                }
                                ordinal++;
                            }
                            if (changed)
                            {
                                // The table name and the column name are each passed in two
                                // argument slots, while the other values are taken from the
                                // original row.
                                columns[index] = NIl.o(column, position, catalogName, schemaName, tableName, tableName, columnName, columnName, column.g(), column.R(), column.a(), column.e(), column.s(), column.t(), column.f(), column.wC(), column.wH(), column.wP(), column.wI(), column.wD(), column.wg(), column.wR());
                            }
                        }
                    }
                    long end = IFD.P();
                    parts = new string[3];
                    parts[0] = Zq.U("Executed  column schema query: [{0}]", new object[] { ae == null ? "<NULL>" : ae });
                    parts[1] = " ";
                    parts[2] = Zq.U("Success: {0} results ({1} ms)", new object[] { columns == null ? 0 : columns.Length, end - start });
                    owner.xS(1, eD.VO, jj.II("{0}{1}{2}", parts), new object[0]);
                }
                catch (Exception ex)
                {
                    parts = new string[3];
                    parts[0] = Zq.U("Executed  column schema query: [{0}]", new object[] { ae == null ? "<NULL>" : ae });
                    parts[1] = " ";
                    parts[2] = Zq.U("Error: {0}", new object[] { jj.If(ex) });
                    owner.xS(1, eD.VO, jj.II("{0}{1}{2}", parts), new object[0]);
                    throw;
                }
                return columns;
            }
        }
    }
}
