/*
 * Serves a fixed set of virtual metadata tables (sys_catalogs, sys_schemas, sys_tables, sys_views,
 * sys_tablesviews, sys_tablecolumns, sys_viewcolumns, sys_procedures, sys_procedureparameters,
 * sys_keycolumns, sys_connection_props, sys_sqlinfo, sys_querystats) as in-memory row lists. G
 * maps a requested table name to a ZW column description built from static column lists that are
 * cached on first use. oo reads filter values from the current statement, picks one listing method
 * by table name, and wraps the rows it returns, or an empty list, in a CEX. The listing methods
 * copy objects returned by this.d, ln and CUv into CFH rows whose keys are meant to line up with
 * the column names declared by the matching Get...Schema method. Every static cache is filled once
 * while holding the Cyl.k lock and is then shared by all instances.
 */
using System;
using System.Data.Odbc;
using System.Runtime.Remoting.Messaging;
using System.Runtime.CompilerServices;

namespace eo160m {
    #region SchemaResultSet
    /// <summary>
    /// Rows are CFH objects filled through kM(columnName, value); numeric and boolean values are
    /// turned into text by concatenating them with an empty string before they are stored, so a
    /// consumer reading a row sees column names paired with strings or null.
    /// </summary>
    internal sealed class Cyr : Cyl {
        /// <summary>
        /// Cached sys_sqlinfo rows; null until GetSqlInfoRows first runs, then reused and handed
        /// out by reference on every unfiltered request.
        /// </summary>
        private static CGr<CFH> sqlInfoRows;
        /// <summary>
        /// Each column-list cache below starts null and is filled only on the first call of its
        /// Get...Schema method, inside lock(Cyl.k); no shown code ever resets one, so the catalog,
        /// schema and table passed on that first call remain in the cached entries for the life of
        /// the process.
        /// </summary>
        private static CGr<CAI> catalogColumns;
        private static CGr<CAI> schemaColumns;
        private static CGr<CAI> tablesViewsColumns;
        private static CGr<CAI> tablesColumns;
        private static CGr<CAI> viewsColumns;
        private static CGr<CAI> tableColumnsColumns;
        private static CGr<CAI> viewColumnsColumns;
        private static CGr<CAI> proceduresColumns;
        private static CGr<CAI> procedureParametersColumns;
        private static CGr<CAI> keyColumnsColumns;
        private static CGr<CAI> connectionPropsColumns;
        private static CGr<CAI> sqlInfoColumns;
        private static CGr<CAI> queryStatsColumns;

        /// <summary>
        /// Returns a map holding at most one entry, because the if/else chain makes at most one
        /// ret.m call; a table name matching none of the listed names yields the map exactly as
        /// created. The entry key is tableName.ToLower(), so a request for "SYS_Tables" that
        /// matches "sys_tables" is stored under "sys_tables". The columns argument is not read
        /// here.
        /// </summary>
        protected internal override ClW<string, ZW> G(string catalog, string schemaName, string tableName, CGr<CJd> columns) {
            ClW<string, ZW> ret = new ClW<string, ZW>();
            if(ECB.U(tableName, "sys_catalogs")) {
                // The catalogs description takes no catalog, schema or table; its cached column
                // entry is built with all three as null.
                ret.m(tableName.ToLower(), this.GetCatalogsSchema());
            }
            else if(ECB.U(tableName, "sys_schemas")) {
                // Only the catalog is forwarded for schemas; schema name and table name do not
                // reach GetSchemasSchema.
                ret.m(tableName.ToLower(), this.GetSchemasSchema(catalog));
            }
            else if(ECB.U(tableName, "sys_tables")) {
                // From here on, the lowercased table name is forwarded and ends up inside the
                // cached column entries on first use.
                ret.m(tableName.ToLower(), GetTablesSchema(catalog, schemaName, tableName.ToLower()));
            }
            else if(ECB.U(tableName, "sys_views")) {
                ret.m(tableName.ToLower(), this.GetViewsSchema(catalog, schemaName, tableName.ToLower())); 
            }
            else if (ECB.U(tableName, "sys_tablesviews")) {
                ret.m(tableName.ToLower(), this.GetTablesViewsSchema(catalog, schemaName, tableName.ToLower()));
            }
            else if (ECB.U(tableName, "sys_tablecolumns")) {
                ret.m(tableName.ToLower(), GetTableColumnsSchema(catalog, schemaName, tableName.ToLower()));
            }
            else if (ECB.U(tableName, "sys_viewcolumns"))
            {
                ret.m(tableName.ToLower(), GetViewColumnsSchema(catalog, schemaName, tableName.ToLower()));
            }
            else if (ECB.U(tableName, "sys_procedures")) {
                ret.m(tableName.ToLower(), this.GetProceduresSchema(catalog, schemaName, tableName.ToLower()));
            }
            else if (ECB.U(tableName, "sys_procedureparameters")) {
                ret.m(tableName.ToLower(), GetProcedureParametersSchema(catalog, schemaName, tableName.ToLower()));
            }
            else if (ECB.U(tableName, "sys_keycolumns")) {
                ret.m(tableName.ToLower(), GetKeyColumnsSchema(catalog, schemaName, tableName.ToLower()));
            }
            else if (ECB.U(tableName, "sys_connection_props")) {
                ret.m(tableName.ToLower(), GetConnectionPropsSchema(catalog, schemaName, tableName.ToLower()));
            }
            else if (ECB.U(tableName, "sys_sqlinfo")) {
                ret.m(tableName.ToLower(), GetSqlInfoSchema(catalog, schemaName, tableName.ToLower()));
            }
            else if (ECB.U(tableName, "sys_querystats"))
            {
                ret.m(tableName.ToLower(), GetQueryStatsSchema(catalog, schemaName, tableName.ToLower()));
            }
            return ret;
        }

        /// <summary>
        /// Builds the result iterator for a query on one of the metadata tables: checks that a
        /// statement exists, reads the catalog, schema and table filter values, decides whether the
        /// filter can match anything at all, dispatches on the statement's table name to one
        /// listing method, and wraps the rows in a CEX together with the statement, this.d and this
        /// object. Every branch leaves rows either null or a list, and the null case is replaced
        /// before the iterator is built.
        /// </summary>
        protected internal override Fr oo() {
            // Precondition: k.P() must return a statement; otherwise an XB.g error with status 400
            // and the message "Only SELECT queries can be executed on metadata tables." is thrown
            // before any listing is done.
            if(((Zy)this).k.P() == null) throw XB.g(400, CyE.F("Only SELECT queries can be executed on metadata tables."));
            CJS ss = ((Zy)this).k.P();
            // These three values are read once for every table; branches that need other names,
            // such as the procedure branches, read their own. Any of them may be null when the
            // statement carries no value for that name.
            string cat = GetCriteriaValue(ss, "TABLE_CAT", ((Zy)this).G);
            string sch = GetCriteriaValue(ss, "TABLE_SCHEM", ((Zy)this).G);
            string tab = GetCriteriaValue(ss, "TABLE_NAME", ((Zy)this).G);
            // "TableName" is tried only when "TABLE_NAME" gave null, so a statement naming both
            // uses the TABLE_NAME value.
            if(tab == null) {
                tab = GetCriteriaValue(ss, "TableName", ((Zy)this).G);
            }
            // whereValue stays null both when ss.pX() is null and when pB() on it returns null;
            // the next condition tells those two cases apart by testing ss.pX() again.
            object whereValue = ss.pX() == null ? null : ss.pX().pB();
            CGr<CFH> rows = null;
            // Listing is skipped only when ss.pX() is non-null and its pB() value is null or the
            // boxed boolean false. Traced: no ss.pX() gives a listing; pB() returning false gives
            // none; pB() returning null gives none; pB() returning true, or any other non-null
            // object such as a string, gives a listing. When skipped, rows stays null and the
            // iterator gets an empty list.
            if(!(ss.pX() != null && (whereValue == null || whereValue.Equals(false)))) {
                // The name compared is the one returned by Y() on the statement cast to CoC; when
                // no branch matches, rows stays null and the result is an empty iterator rather
                // than an error.
                if(WI.FF("sys_catalogs", ((CoC)ss).Y())) {
                    rows = ListCatalogs();
                } else if(WI.FF("sys_schemas", ((CoC)ss).Y())) {
                    rows = ListSchemas(cat);
                } else if(WI.FF("sys_tables", ((CoC)ss).Y())) {
                    rows = this.ListTables(cat, sch, tab);
                } else if(WI.FF("sys_views", ((CoC)ss).Y())) {
                    rows = this.ListViews(cat, sch, tab);
                } else if (WI.FF("sys_tablesviews", ((CoC)ss).Y())) {
                    rows = this.ListTablesViews(cat, sch, tab);
                } else if (WI.FF("sys_tablecolumns", ((CoC)ss).Y())) {
                    // Mode choice for ListColumns: an IS_KEY value for which WI.K(key, false) is
                    // true selects mode 3, which keeps only columns passing the schema's no(i)
                    // test; otherwise mode 1 keeps every column. The view-columns branch below
                    // uses the same rule and the same ListColumns call.
                    string key = GetCriteriaValue(ss, "IS_KEY", ((Zy)this).G);
                    bool kc = WI.K(key, false);
                    rows = ListColumns(cat, sch, tab, kc ? 3 : 1);
                } else if (WI.FF("sys_viewcolumns", ((CoC)ss).Y())) {
                    string key = GetCriteriaValue(ss, "IS_KEY", ((Zy)this).G);
                    bool kc = WI.K(key, false);
                    rows = ListColumns(cat, sch, tab, kc ? 3 : 1);
                } else if (WI.FF("sys_procedures", ((CoC)ss).Y())) {
                    // Procedure tables use their own filter names, so the TABLE_CAT and
                    // TABLE_SCHEM values read above are replaced here and a TABLE_NAME value is
                    // ignored; a missing PROCEDURE_CAT makes cat null even when TABLE_CAT was
                    // given.
                    cat = GetCriteriaValue(ss, "PROCEDURE_CAT", ((Zy)this).G);
                    sch = GetCriteriaValue(ss, "PROCEDURE_SCHEM", ((Zy)this).G);
                    string pro = GetCriteriaValue(ss, "PROCEDURE_NAME", ((Zy)this).G);
                    rows = this.ListProcedures(cat, sch, pro);
                } else if (WI.FF("sys_procedureparameters", ((CoC)ss).Y())) {
                    cat = GetCriteriaValue(ss, "PROCEDURE_CAT", ((Zy)this).G);
                    sch = GetCriteriaValue(ss, "PROCEDURE_SCHEM", ((Zy)this).G);
                    string pro = GetCriteriaValue(ss, "PROCEDURE_NAME", ((Zy)this).G);
                    rows = ListProcedureParameters(cat, sch, pro);
                } else if (WI.FF("sys_keycolumns", ((CoC)ss).Y())) {
                    // Key columns always use a mode of 2 or above, which makes ListColumns read
                    // its schema from this.d.R instead of this.d.u; an IS_FOREIGNKEY value for
                    // which WI.K is true selects mode 4, which keeps only columns passing the
                    // schema's j(i) test.
                    string fkey = GetCriteriaValue(ss, "IS_FOREIGNKEY", ((Zy)this).G);
                    bool fkc = WI.K(fkey, false);
                    rows = ListColumns(cat, sch, tab, fkc ? 4 : 2);
                } else if(WI.FF("sys_connection_props", ((CoC)ss).Y())) {
                    // oh() is called on the object from ln.I() before od() supplies the rows; the
                    // filter values read above are not used for this table.
                    Cyy sp = ln.I();
                    sp.oh();
                    rows = sp.od();
                } else if(WI.FF("sys_sqlinfo", ((CoC)ss).Y())) {
                    // The whole ss.pX() object is forwarded unchanged, since ListSqlInfo filters
                    // by inspecting its shape rather than by a single named value.
                    rows = ListSqlInfo(ss.pX());
                } else if(WI.FF("sys_querystats", ((CoC)ss).Y())) {
                    // Both values may be null; they are passed to ListQueryStats with the
                    // connection id first and the query id second, matching its parameter order.
                    string ID = GetCriteriaValue(ss, "ID", ((Zy)this).G);
                    string CID = GetCriteriaValue(ss, "CONNECTION_ID", ((Zy)this).G);
                    rows = ListQueryStats(CID, ID);
                }
            }
            // Replacing null with a new empty list means CEX never receives null, covering the
            // skipped-filter case, an unmatched table name, and a listing method that returned
            // null.
            Fr iter = new CEX(rows == null ? new CGr<CFH>() : rows, ss, this.d, this);
            return iter;
        }

        /// <summary>
        /// Emits one row per element of the string array from this.d.b(), each with only TABLE_CAT
        /// set; a null array produces an empty list.
        /// </summary>
        private CGr<CFH> ListCatalogs() {
            string[] catalogs = this.d.b();
            CGr<CFH> ret = new CGr<CFH>();
            if(catalogs != null) {
                foreach(string cat in catalogs) {
                    CFH row = CUH.I();
                    row.kM("TABLE_CAT", cat);
                    ret.Add(row);
                }
            }
            return ret;
        }

        private CGr<CFH> ListSchemas(string catalog) {
            // Emits one row per CAd element, taking TABLE_CAT from Eh() and TABLE_SCHEM from Ea();
            // a null array yields an empty list. The catalog argument is passed through unchanged,
            // so null goes to this.d.D as null.
            CAd[] schemas = this.d.D(catalog);
            CGr<CFH> ret = new CGr<CFH>();
            if(schemas != null) {
                foreach(CAd sch in schemas) {
                    CFH row = CUH.I();
                    row.kM("TABLE_CAT", sch.Eh());
                    row.kM("TABLE_SCHEM", sch.Ea());
                    ret.Add(row);
                }
            }
            return ret;
        }

        /// <summary>
        /// Walks the CIC from this.d.g by index from 0 to oE() - 1 and copies five fields of each
        /// CAv into a row, keeping the order of the CIC. The filter values are passed through as
        /// given, including null.
        /// </summary>
        private CGr<CFH> ListTables(string catalog, string schemaName, string tableName) {
            CIC tables = this.d.g(catalog, schemaName, tableName);
            CGr<CFH> ret = new CGr<CFH>();
            for(int i = 0; i < tables.oE(); i++) {
                CFH row = CUH.I();
                CAv table = tables.j(i);
                row.kM("TABLE_CAT", table.v());
                row.kM("TABLE_SCHEM", table.D());
                row.kM("TABLE_NAME", table.S());
                row.kM("TABLE_TYPE", table.g());
                row.kM("REMARKS", table.l());
                ret.Add(row);
            }
            return ret;
        }

        /// <summary>
        /// Same row layout as ListTables, with the listing taken from this.d.D instead of this.d.g.
        /// </summary>
        private CGr<CFH> ListViews(string catalog, string schemaName, string tableName) {
            CIC tables = this.d.D(catalog, schemaName, tableName);
            CGr<CFH> ret = new CGr<CFH>();
            for(int i = 0; i < tables.oE(); i++) {
                CFH row = CUH.I();
                CAv table = tables.j(i);
                row.kM("TABLE_CAT", table.v());
                row.kM("TABLE_SCHEM", table.D());
                row.kM("TABLE_NAME", table.S());
                row.kM("TABLE_TYPE", table.g());
                row.kM("REMARKS", table.l());
                ret.Add(row);
            }
            return ret;
        }

        /// <summary>
        /// Combines the two listings used by ListTables and ListViews into one CIC, tables first
        /// and views second, then emits one row per distinct CAv.
        /// </summary>
        private CGr<CFH> ListTablesViews(string catalog, string schemaName, string tableName) {
            CIC tables = this.d.g(catalog, schemaName, tableName);
            CIC views = this.d.D(catalog, schemaName, tableName);
            CIC both = new CIC();
            both.N((Zr<CAv>)tables);
            both.N((Zr<CAv>)views);
            // EBQ.j.v is asked for CAm.SORT_OBJECTLIST with true as its second argument; only a
            // true answer calls oh() on the combined list before rows are emitted, otherwise the
            // tables-then-views order is kept.
            if(EBQ.j.v(CAm.SORT_OBJECTLIST, true)) {
                both.oh();
            }
            // seen drops later duplicates by seen.Contains, which relies on CAv equality; the
            // first occurrence in the current order wins. For example, an entry present in both
            // listings and equal under that comparison is emitted once, from its position in the
            // combined list. The CFH created for a skipped duplicate is discarded.
            CGr<CAv> seen = new CGr<CAv>();
            CGr<CFH> ret = new CGr<CFH>();
            for(int i = 0; i < both.oE(); i++) {
                CFH row = CUH.I();
                CAv table = both.j(i);
                if(!seen.Contains(table)) {
                    row.kM("TABLE_CAT", table.v());
                    row.kM("TABLE_SCHEM", table.D());
                    row.kM("TABLE_NAME", table.S());
                    row.kM("TABLE_TYPE", table.g());
                    row.kM("REMARKS", table.l());
                    ret.Add(row);
                    seen.Add(table);
                }
            }
            return ret;
        }

        /// <summary>
        /// Produces one row per column of a table or view. mode selects both the source and the
        /// filter: 1 reads this.d.u and keeps every column, 2 reads this.d.R and keeps every
        /// column, 3 reads this.d.u and keeps only columns passing no(i), 4 reads this.d.R and
        /// keeps only columns passing j(i). Any mode of 2 or above reads this.d.R, and a mode above
        /// 4 reads it with no filter. Columns flagged IsPseudoColumn are dropped first unless
        /// listed for this table.
        /// </summary>
        private CGr<CFH> ListColumns(string catalog, string schemaName, string tableName, int mode) {
            ZW schema;
            if(mode >= 2) { 
                schema = this.d.R(catalog, schemaName, tableName);
            }
            else {
                schema = this.d.u(catalog, schemaName, tableName);
            }
            // The connection property "PseudoColumns" is read and parsed by CEp.l against
            // tableName, producing the list checked for each flagged column below.
            string pc = this.d.iw("PseudoColumns");
            CGr<CEd> pseudoColumns = CEp.l(pc,tableName);
            CGr<CFH> ret = new CGr<CFH>();
            for(int i = 0; i < schema.oE(); i++) {
                CFH row = CUH.I();
                CAI col = schema.c(i);
                // A column is dropped only when its IsPseudoColumn attribute gives true through
                // WI.K and CEp.e does not find its name in that list; columns without the flag are
                // never dropped by this test.
                bool isPsuedoColumn = WI.K(col.c("IsPseudoColumn"), false);
                if(isPsuedoColumn &&
                   !CEp.e(pseudoColumns, col.S())) {
                    continue;
                }
                if(mode == 3) {
                   // The schema is cast to CCn for the key filters, so in modes 3 and 4 the object
                   // returned by this.d must be a CCn or the cast throws.
                   if(!((CCn)schema).no(i))
                        continue;
                }
                else if(mode == 4) {
                   if(!((CCn)schema).j(i))
                        continue;
                }
                row.kM("TABLE_CAT", col.e());
                row.kM("TABLE_SCHEM", col.v());
                row.kM("TABLE_NAME", col.g());
                row.kM("COLUMN_NAME", col.S());
                row.kM("DATA_TYPE", "" + col.O());
                row.kM("TYPE_NAME", col.Z());
                // A value of -1 or lower leaves COLUMN_SIZE out of the row altogether rather than
                // storing it; DECIMAL_DIGITS, NUMERICPRECISION and NUMERICSCALE below follow the
                // same rule with their own getters.
                if (col.P() > -1) {
                    row.kM("COLUMN_SIZE", "" + col.P());
                }
                // BUFFER_LENGTH and NUM_PREC_RADIX are fixed text for every column, whatever its
                // type.
                row.kM("BUFFER_LENGTH", "65535");
                if (col.R() > -1) {
                    row.kM("DECIMAL_DIGITS", "" + col.R());
                }
                row.kM("NUM_PREC_RADIX", "10");
                // The same Fe() flag feeds two columns in two forms: "1"/"0" here and "YES"/"NO"
                // in IS_NULLABLE further down.
                row.kM("NULLABLE", (col.Fe()) ? "1" : "0");
                row.kM("REMARKS", col.FM());
                row.kM("COLUMN_DEF", null);
                row.kM("SQL_DATA_TYPE", null);
                row.kM("SQL_DATETIME_SUB", null);
                string chlength = null;
                // CHAR_OCTET_LENGTH is filled only for type codes 1 and 16 with P() above -1,
                // copying the COLUMN_SIZE text; every other column stores null. For example, a
                // column with O() 16 and P() 50 gets "50" in both COLUMN_SIZE and
                // CHAR_OCTET_LENGTH.
                switch(col.O()) {
                    case 1:
                    case 16: if(col.P() > -1) {
                            chlength = "" + col.P();
                        } break;
                }
                row.kM("CHAR_OCTET_LENGTH", chlength);
                row.kM("ORDINAL_POSITION", "" + col.F());
                row.kM("IS_NULLABLE", (col.Fe()) ? "YES" : "NO");
                row.kM("SCOPE_CATALOG", null);
                row.kM("SCOPE_SCHEMA", null);
                row.kM("SCOPE_TABLE", null);
                row.kM("SOURCE_DATA_TYPE", null);
                row.kM("IS_AUTOINCREMENT", (col.Fk()) ? "YES" : "NO");
                row.kM("IS_GENERATEDCOLUMN", (col.Fn()) ? "YES" : "NO");
                // IS_READONLY, IS_KEY and IS_HIDDEN are stored as the text form of Fh(), Fv() and
                // Fc(), unlike IS_AUTOINCREMENT and IS_GENERATEDCOLUMN, which are mapped to
                // "YES"/"NO".
                row.kM("IS_READONLY", "" + col.Fh());
                row.kM("IS_KEY", "" + col.Fv());
                if (col.j() > -1) {
                    row.kM("NUMERICPRECISION", "" + col.j());
                }
                if (col.R() > -1) {
                    row.kM("NUMERICSCALE", "" + col.R());
                }
                row.kM("IS_HIDDEN", "" + col.Fc());
                // When WI.pm(fkValue) is false, the column is marked IS_FOREIGNKEY "true" and
                // fkValue is split into terms by CmG.j; when it is true, neither IS_FOREIGNKEY nor
                // any REFERENCED_* key is set on the row.
                string fkValue = col.Fg();
                if(!WI.pm(fkValue)) {
                    row.kM("IS_FOREIGNKEY", "true");
                    String[] ouTerms = new string[0];
                    // A failure while splitting is rethrown as an HK built with an empty string
                    // and EUJ.c(exc), which ends the whole listing rather than skipping one
                    // column.
                    try {
                        ouTerms = CmG.j(new CAE(fkValue));
                    }
                    catch (System.Exception exc) {
                        throw new HK("", EUJ.c(exc));
                    }
                    // Terms are assigned from the end: the last term is the referenced column,
                    // then table, schema and catalog. Traced for terms [a, b, c]: oui starts at 2;
                    // the first test passes and uses ouTerms[2] = c as column, the second uses
                    // ouTerms[1] = b as table, the third uses ouTerms[0] = a as schema, and the
                    // fourth sees -1 and leaves the catalog unset. An empty array sets none.
                    int oui = ouTerms.Length - 1;
                    if (oui-- > -1) {
                        // The key spelled REFERENCED_COLUMN_NNAME is the same spelling
                        // GetKeyColumnsSchema declares, so both must change together.
                        row.kM("REFERENCED_COLUMN_NNAME", ouTerms[oui + 1]);
                    }
                    if (oui-- > -1) {
                        row.kM("REFERENCED_TABLE_NAME", ouTerms[oui + 1]);
                    }
                    if (oui-- > -1) {
                        row.kM("REFERENCED_SCHEMA_NAME", ouTerms[oui + 1]);
                    }
                    if (oui-- > -1) {
                        row.kM("REFERENCED_CATALOG_NAME", ouTerms[oui + 1]);
                    }
                }
                ret.Add(row);
            }
            return ret;
        }

        /// <summary>
        /// Copies each CAB in the CUS list into a row with five keys; the reserved1 to reserved3
        /// columns declared by GetProceduresSchema are never set here.
        /// </summary>
        private CGr<CFH> ListProcedures(string catalog, string schemaName, string procedureName) {
            CUS procedureList = this.d.O(catalog, schemaName, procedureName);
            CGr<CFH> ret = new CGr<CFH>();
            for(int i = 0; i < procedureList.oE(); i++) {
                CFH row = CUH.I();
                CAB procedure = procedureList.c(i);
                row.kM("PROCEDURE_CAT", procedure.N());
                row.kM("PROCEDURE_SCHEM", procedure.A());
                row.kM("PROCEDURE_NAME", procedure.S());
                row.kM("REMARKS", procedure.j());
                row.kM("PROCEDURE_TYPE", procedure.t());
                ret.Add(row);
            }
            return ret;
        }

        /// <summary>
        /// Unlike ListColumns, every numeric field is stored unconditionally, so a negative
        /// precision, length or scale appears as its text rather than being left out.
        /// SQL_DATETIME_SUB, though declared by GetProcedureParametersSchema, is never set; RADIX
        /// is fixed at "10".
        /// </summary>
        private CGr<CFH> ListProcedureParameters(string catalog, string schemaName, string procedureName) {
            CUX parameters = this.d.m(catalog, schemaName, procedureName);
            CGr<CFH> ret = new CGr<CFH>();
            for(int i = 0; i < parameters.oE(); i++) {
                CFH row = CUH.I();
                CAQ fieldValues = parameters.x(i);
                row.kM("PROCEDURE_CAT", fieldValues.e());
                row.kM("PROCEDURE_SCHEM", fieldValues.g());
                row.kM("PROCEDURE_NAME", fieldValues.F());
                row.kM("COLUMN_NAME", fieldValues.c());
                row.kM("COLUMN_TYPE", "" + fieldValues.I());
                row.kM("DATA_TYPE", "" + fieldValues.U());
                row.kM("TYPE_NAME", fieldValues.A());
                row.kM("PRECISION", "" + fieldValues.j());
                row.kM("LENGTH", "" + fieldValues.H());
                row.kM("SCALE", "" + fieldValues.S());
                row.kM("RADIX", "10");
                row.kM("NULLABLE", (fieldValues.x()) ? "1" : "0");
                row.kM("REMARKS", fieldValues.Z());
                row.kM("COLUMN_DEF", null);
                row.kM("SQL_DATA_TYPE", null);
                row.kM("CHAR_OCTET_LENGTH", null);
                row.kM("ORDINAL_POSITION", "" + fieldValues.l());
                row.kM("IS_NULLABLE", (fieldValues.x()) ? "YES" : "NO");
                row.kM("SPECIFIC_NAME", null);
                ret.Add(row);
            }
            return ret;
        }

        /// <summary>
        /// Builds one row per CUn returned by CUv.Y for the given connection id and query id, in
        /// the order returned; either id may be null when the statement carried no value for it.
        /// </summary>
        private CGr<CFH> ListQueryStats(string connectionId, string id) {
            CGr<CFH> ret = new CGr<CFH>();
            CUn[] queries = CUv.Y(connectionId,id);
            foreach(CUn query in queries) {
                ret.Add(CreateQueryStatsRow(query));
            }
            return ret;
        }

        /// <summary>
        /// IS_RUNNING becomes the literal "true" or "false", and AFFECTED_ROWS is the text form of
        /// g.
        /// </summary>
        private static CFH CreateQueryStatsRow(CUn query) {
            CFH row = CUH.I();
            row.kM("ID", query.B);
            row.kM("CONNECTION_ID", query.P);
            row.kM("SQL", query.L);
            row.kM("IS_RUNNING", query.m ? "true" : "false");
            // A null Q stores null; otherwise Eb formats it with the pattern "yyyy-MM-dd
            // HH:mm:ss", giving 24-hour text such as "2000-01-31 13:05:09".
            row.kM("START_TIME", query.Q == null ? null : query.Q.Eb("yyyy-MM-dd HH:mm:ss"));
            row.kM("AFFECTED_ROWS", "" + query.g);
            return row;
        }

        /// <summary>
        /// Pattern shared by every Get...Schema method: check the static cache and fill it inside
        /// lock(Cyl.k), so concurrent first calls cannot both build it, then leave the lock and
        /// wrap the cached list in a new ZW via e(typeof(CAI)). Ordinals come from i++, so the
        /// single column here gets 0.
        /// </summary>
        private ZW GetCatalogsSchema() {
            lock(Cyl.k) {
                if(catalogColumns == null) {
                    catalogColumns = new CGr<CAI>();
                    int i = 0;
                    catalogColumns.Add(CEp.G(null, null, null, "TABLE_CAT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                }
            }
            return new ZW(catalogColumns.e(typeof(CAI)));
        }

        /// <summary>
        /// The catalog passed on the first call goes into both cached columns; later calls with
        /// another catalog get the same cached entries.
        /// </summary>
        private ZW GetSchemasSchema(string catalog) {
            lock(Cyl.k) {
                if(schemaColumns == null) {
                    schemaColumns = new CGr<CAI>();
                    int i = 0;
                    schemaColumns.Add(CEp.G(catalog, null, null, "TABLE_CAT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    schemaColumns.Add(CEp.G(catalog, null, null, "TABLE_SCHEM", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                }
            }
            return new ZW(schemaColumns.e(typeof(CAI)));
        }

        /// <summary>
        /// Five columns with ordinals 0 to 4, in the same order ListTablesViews writes its row
        /// keys.
        /// </summary>
        private ZW GetTablesViewsSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(tablesViewsColumns == null) {
                    tablesViewsColumns = new CGr<CAI>();
                    int i = 0;
                    tablesViewsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_CAT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    tablesViewsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_SCHEM", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    tablesViewsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    tablesViewsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_TYPE", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    tablesViewsColumns.Add(CEp.G(catalog, schemaName, tableName, "REMARKS", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                }
            }
            return new ZW(tablesViewsColumns.e(typeof(CAI)));
        }

        /// <summary>
        /// Identical to the views and tables-views lists except that REMARKS passes "true" instead
        /// of null in the tenth argument of CEp.G.
        /// </summary>
        private ZW GetTablesSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(tablesColumns == null) {
                    tablesColumns = new CGr<CAI>();
                    int i = 0;
                    tablesColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_CAT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    tablesColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_SCHEM", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    tablesColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    tablesColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_TYPE", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    tablesColumns.Add(CEp.G(catalog, schemaName, tableName, "REMARKS", "512", i++, "string", false, true, "true", "", "", "", false, null, false));
                }
            }
            return new ZW(tablesColumns.e(typeof(CAI)));
        }

        private ZW GetViewsSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(viewsColumns == null) {
                    viewsColumns = new CGr<CAI>();
                    int i = 0;
                    viewsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_CAT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    viewsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_SCHEM", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    viewsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    viewsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_TYPE", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    viewsColumns.Add(CEp.G(catalog, schemaName, tableName, "REMARKS", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                }
            }
            return new ZW(viewsColumns.e(typeof(CAI)));
        }

        /// <summary>
        /// Table columns and view columns share the AddColumnFields layout but keep separate
        /// caches, so each captures the catalog, schema and table of its own first call.
        /// </summary>
        private ZW GetTableColumnsSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(tableColumnsColumns == null) {
                    tableColumnsColumns = new CGr<CAI>();
                    AddColumnFields(tableColumnsColumns, catalog, schemaName, tableName);
                }
            }
            return new ZW(tableColumnsColumns.e(typeof(CAI)));
        }
        private ZW GetViewColumnsSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(viewColumnsColumns == null) {
                    viewColumnsColumns = new CGr<CAI>();
                    AddColumnFields(viewColumnsColumns, catalog, schemaName, tableName);
                }
            }
            return new ZW(viewColumnsColumns.e(typeof(CAI)));
        }
        /// <summary>
        /// Appends the 29 column entries used by both column tables, ordinals 0 to 28 in Add order;
        /// it holds no lock itself and relies on its callers holding Cyl.k. ListColumns may also
        /// set IS_FOREIGNKEY and REFERENCED_* keys, which are declared only by GetKeyColumnsSchema.
        /// </summary>
        private static void AddColumnFields(CGr<CAI> to, string catalog, string schemaName, string tableName) {
            int i = 0;
            to.Add(CEp.G(catalog, schemaName, tableName, "TABLE_CAT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "TABLE_SCHEM", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "TABLE_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false));
            to.Add(CEp.G(catalog, schemaName, tableName, "COLUMN_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "DATA_TYPE", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "TYPE_NAME", "32", i++, "string", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "COLUMN_SIZE", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "BUFFER_LENGTH", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "DECIMAL_DIGITS", "5", i++, "int", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "NUM_PREC_RADIX", "5", i++, "int", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "NULLABLE", "5", i++, "int", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "REMARKS", "1024", i++, "string", false, true, null, "", "", "", false, null, false ));
            // COLUMN_DEF, SQL_DATA_TYPE, SQL_DATETIME_SUB, CHAR_OCTET_LENGTH and the four scope
            // and source columns pass "true" as the tenth argument of CEp.G; every other entry
            // here passes null. These are also the keys ListColumns often fills with null.
            to.Add(CEp.G(catalog, schemaName, tableName, "COLUMN_DEF", "512", i++, "string", false, true, "true", "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "SQL_DATA_TYPE", "12", i++, "int", false, true, "true", "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "SQL_DATETIME_SUB", "12", i++, "int", false, true, "true", "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "CHAR_OCTET_LENGTH", "12", i++, "int", false, true, "true", "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "ORDINAL_POSITION", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "IS_NULLABLE", "12", i++, "string", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "SCOPE_CATALOG", "255", i++, "string", false, true, "true", "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "SCOPE_SCHEMA", "255", i++, "string", false, true, "true", "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "SCOPE_TABLE", "255", i++, "string", false, true, "true", "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "SOURCE_DATA_TYPE", "5", i++, "int", false, true, "true", "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "IS_AUTOINCREMENT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "IS_GENERATEDCOLUMN", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "IS_READONLY", "3", i++, "boolean", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "IS_KEY", "3", i++, "boolean", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "NUMERICPRECISION", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "NUMERICSCALE", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
            to.Add(CEp.G(catalog, schemaName, tableName, "IS_HIDDEN", "3", i++, "boolean", false, true, null, "", "", "", false, null, false ));
        }

        /// <summary>
        /// Eight columns, ordinals 0 to 7; the tableName parameter receives the lowercased metadata
        /// table name from G.
        /// </summary>
        private ZW GetProceduresSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(proceduresColumns == null) {
                    proceduresColumns = new CGr<CAI>();
                    int i = 0;
                    proceduresColumns.Add(CEp.G(catalog, schemaName, tableName, "PROCEDURE_CAT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    proceduresColumns.Add(CEp.G(catalog, schemaName, tableName, "PROCEDURE_SCHEM", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    proceduresColumns.Add(CEp.G(catalog, schemaName, tableName, "PROCEDURE_NAME", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    // The three reserved columns are declared with "0" as their second argument,
                    // and no listing method writes values for them.
                    proceduresColumns.Add(CEp.G(catalog, schemaName, tableName, "reserved1", "0", i++, "string", false, true, null, "", "", "", false, null, false ));
                    proceduresColumns.Add(CEp.G(catalog, schemaName, tableName, "reserved2", "0", i++, "string", false, true, null, "", "", "", false, null, false ));
                    proceduresColumns.Add(CEp.G(catalog, schemaName, tableName, "reserved3", "0", i++, "string", false, true, null, "", "", "", false, null, false ));
                    proceduresColumns.Add(CEp.G(catalog, schemaName, tableName, "REMARKS", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    proceduresColumns.Add(CEp.G(catalog, schemaName, tableName, "PROCEDURE_TYPE", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                }
            }
            return new ZW(proceduresColumns.e(typeof(CAI)));
        }

        /// <summary>
        /// Twenty columns, ordinals 0 to 19, in the same order ListProcedureParameters sets its
        /// keys, which writes every one except SQL_DATETIME_SUB.
        /// </summary>
        private ZW GetProcedureParametersSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(procedureParametersColumns == null) {
                    procedureParametersColumns = new CGr<CAI>();
                    int i = 0;
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "PROCEDURE_CAT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "PROCEDURE_SCHEM", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "PROCEDURE_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "COLUMN_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "COLUMN_TYPE", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "DATA_TYPE", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "TYPE_NAME", "32", i++, "string", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "PRECISION", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "LENGTH", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "SCALE", "5", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "RADIX", "5", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "NULLABLE", "5", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "REMARKS", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "COLUMN_DEF", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "SQL_DATA_TYPE", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "SQL_DATETIME_SUB", "32", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "CHAR_OCTET_LENGTH", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "ORDINAL_POSITION", "12", i++, "int", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "IS_NULLABLE", "5", i++, "string", false, true, null, "", "", "", false, null, false ));
                    procedureParametersColumns.Add(CEp.G(catalog, schemaName, tableName, "SPECIFIC_NAME", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                }
            }
            return new ZW(procedureParametersColumns.e(typeof(CAI)));
        }

        /// <summary>
        /// Ten columns: the four naming columns, the two key flags, and the four REFERENCED_* names
        /// filled by ListColumns from the split foreign-key value.
        /// </summary>
        private ZW GetKeyColumnsSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(keyColumnsColumns == null) {
                    keyColumnsColumns = new CGr<CAI>();
                    int i = 0;
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_CAT", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_SCHEM", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "TABLE_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "COLUMN_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "IS_KEY", "3", i++, "boolean", false, true, null, "", "", "", false, null, false ));
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "IS_FOREIGNKEY", "3", i++, "boolean", false, true, null, "", "", "", false, null, false ));
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "REFERENCED_CATALOG_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "REFERENCED_SCHEMA_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "REFERENCED_TABLE_NAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                    keyColumnsColumns.Add(CEp.G(catalog, schemaName, tableName, "REFERENCED_COLUMN_NNAME", "512", i++, "string", false, true, null, "", "", "", false, null, false ));
                }
            }
            return new ZW(keyColumnsColumns.e(typeof(CAI)));
        }

        /// <summary>
        /// Seven columns; their values come from the rows returned by od(), not from any method in
        /// this class.
        /// </summary>
        private ZW GetConnectionPropsSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(connectionPropsColumns == null) {
                    connectionPropsColumns = new CGr<CAI>();
                    int i = 0;
                    connectionPropsColumns.Add(CEp.G(catalog, schemaName, tableName, "NAME", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    connectionPropsColumns.Add(CEp.G(catalog, schemaName, tableName, "SHORT_DESCRIPTION", "2000", i++, "string", false, true, null, "", "", "", false, null, false ));
                    connectionPropsColumns.Add(CEp.G(catalog, schemaName, tableName, "TYPE", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    connectionPropsColumns.Add(CEp.G(catalog, schemaName, tableName, "VALUES", "2000", i++, "string", false, true, null, "", "", "", false, null, false ));
                    connectionPropsColumns.Add(CEp.G(catalog, schemaName, tableName, "DEFAULT", "2000", i++, "string", false, true, null, "", "", "", false, null, false ));
                    connectionPropsColumns.Add(CEp.G(catalog, schemaName, tableName, "CATEGORY", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    connectionPropsColumns.Add(CEp.G(catalog, schemaName, tableName, "REQUIRED", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                }
            }
            return new ZW(connectionPropsColumns.e(typeof(CAI)));
        }

        /// <summary>
        /// NAME and VALUE are the only two keys CreateNameValueRow writes, so every sys_sqlinfo row
        /// fits this layout.
        /// </summary>
        private ZW GetSqlInfoSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if(sqlInfoColumns == null) {
                    sqlInfoColumns = new CGr<CAI>();
                    int i = 0;
                    sqlInfoColumns.Add(CEp.G(catalog, schemaName, tableName, "NAME", "255", i++, "string", false, true, null, "", "", "", false, null, false ));
                    sqlInfoColumns.Add(CEp.G(catalog, schemaName, tableName, "VALUE", "2000", i++, "string", false, true, null, "", "", "", false, null, false ));
                }
            }
            return new ZW(sqlInfoColumns.e(typeof(CAI)));
        }

        /// <summary>
        /// Uses ii as its ordinal counter, giving 0 to 5. ID alone passes true in the eighth
        /// argument of CEp.G, and IS_RUNNING and AFFECTED_ROWS alone pass false in the ninth;
        /// START_TIME is declared as "timestamp" although CreateQueryStatsRow stores it as
        /// formatted text.
        /// </summary>
        private ZW GetQueryStatsSchema(string catalog, string schemaName, string tableName) {
            lock(Cyl.k) {
                if (queryStatsColumns == null) {
                    queryStatsColumns = new CGr<CAI>();
                    int ii = 0;
                    queryStatsColumns.Add(CEp.G(catalog, schemaName, tableName, "ID", "255", ii++, "string", true, true, null, "", "", "", false, null, false));
                    queryStatsColumns.Add(CEp.G(catalog, schemaName, tableName, "SQL", "255", ii++, "string", false, true, null, "", "", "", false, null, false));
                    queryStatsColumns.Add(CEp.G(catalog, schemaName, tableName, "START_TIME", "255", ii++, "timestamp", false, true, null, "", "", "", false, null, false));
                    queryStatsColumns.Add(CEp.G(catalog, schemaName, tableName, "IS_RUNNING", "3", ii++, "boolean", false, false, null, "", "", "", false, null, false));
                    queryStatsColumns.Add(CEp.G(catalog, schemaName, tableName, "AFFECTED_ROWS", "255", ii++, "long", false, false, null, "", "", "", false, null, false));
                    queryStatsColumns.Add(CEp.G(catalog, schemaName, tableName, "CONNECTION_ID", "255", ii++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ZW(queryStatsColumns.e(typeof(CAI)));
        }

        #region Helper Methods

        /// <summary>
        /// Returns a new list holding the rows whose columnName value matches; the input list is
        /// left unchanged. Rows where Mu(columnName) is null never match. Only "LIKE", tested
        /// through ECB.U, and "=", compared with ==, can match, so any other operator such as
        /// "&lt;&gt;" returns an empty list.
        /// </summary>
        private static CGr<CFH> FilterRows(string columnName, string op, string value, CGr<CFH> rows) {
            CGr<CFH> ret = new CGr<CFH>();
            foreach (CFH row in rows) {
                string rowValue = row.Mu(columnName);
                if (rowValue != null) {
                    bool matched = false;
                    if (ECB.U(op, "LIKE")) {
                        // For LIKE, the value is first passed through WI.pG and the result is
                        // matched against the row text by WC.t; for "=", the row text and value
                        // are compared with ECB.U.
                        matched = WC.t(rowValue, WI.pG(value));
                    }
                    else if (op == "=") {
                        matched = ECB.U(rowValue, value);
                    }
                    if (matched) {
                        ret.Add(row);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the cached sys_sqlinfo rows, filtered only when criteria is a CoS whose F() is a
        /// CJJ and whose g() and x() are both non-null; any other shape, including null criteria,
        /// returns every row.
        /// </summary>
        private static CGr<CFH> ListSqlInfo(Cor criteria) {
            CGr<CFH> props = GetSqlInfoRows();
            if (criteria is CoS) {
                CoS resolver = (CoS)criteria;
                if (resolver.F() is CJJ && 
                    resolver.g() != null &&
                    resolver.x() != null) {
                    try {
                        // I() names the column, g() is the operator text handed to FilterRows, and
                        // the value is the text from m(null) on x().pB(); any exception on this
                        // path is rethrown as an HK with an empty string and EUJ.c(exc).
                        return FilterRows(resolver.I(), resolver.g(), resolver.x().pB().m(null), props);
                    }
                    catch (System.Exception exc) {
                        throw new HK("", EUJ.c(exc));
                    }
                }
            }
            // The unfiltered result is the static cached list itself, so a caller that changes it
            // changes what later sys_sqlinfo queries return.
            return props;
        }

        /// <summary>
        /// Builds the sys_sqlinfo rows once, under lock(Cyl.k), from capability checks and
        /// configuration values; later calls return the same list, so capability changes after the
        /// first build are not reflected.
        /// </summary>
        private static CGr<CFH> GetSqlInfoRows() {
            lock (Cyl.k) {
                if (sqlInfoRows == null) {
                    sqlInfoRows = new CGr<CFH>();
                    string aggStr = "";
                    // Without the "aggs" capability AGGREGATE_FUNCTIONS is an empty string, not
                    // "NO" as several other rows use.
                    if (HasCapability("aggs")) {
                        aggStr = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
                    }
                    sqlInfoRows.Add(CreateNameValueRow("AGGREGATE_FUNCTIONS", aggStr));
                    sqlInfoRows.Add(CreateNameValueRow("COUNT", HasCapability("count") ? "YES" : "NO"));
                    // Quote characters come from EBQ.j.Y with "[" and "]" passed as the second
                    // argument.
                    sqlInfoRows.Add(CreateNameValueRow("IDENTIFIER_QUOTE_OPEN_CHAR", EBQ.j.Y(CAm.IDENTIFIER_QUOTE_OPEN_CHAR, "[")));
                    sqlInfoRows.Add(CreateNameValueRow("IDENTIFIER_QUOTE_CLOSE_CHAR", EBQ.j.Y(CAm.IDENTIFIER_QUOTE_CLOSE_CHAR, "]")));
                    // Operators are joined with ", ", a separator written only once opTerms.j() is
                    // above zero. GetSupportedOperators is called twice, once for the null check
                    // and once for the loop; if it returns null, the row's value is the text of an
                    // empty ECv.
                    ECv opTerms = new ECv();
                    if (GetSupportedOperators() != null) {
                        foreach (string op in GetSupportedOperators()) {
                            if (opTerms.j() > 0) {
                                opTerms.da(", ");
                            }
                            opTerms.da(op);
                        }
                    }
                    sqlInfoRows.Add(CreateNameValueRow("SUPPORTED_OPERATORS", opTerms.ToString()));
                    // GROUP_BY is "NO" without "groupby"; with it, the base is "NO_RELATION" when
                    // "groupbynorelation" is present and "EQUALS_SELECT" otherwise, and
                    // "groupbycollate" appends ", SQL_GB_COLLATE". For example, groupby plus
                    // groupbycollate without groupbynorelation gives "EQUALS_SELECT,
                    // SQL_GB_COLLATE".
                    string gb = "NO";
                    if (HasCapability("groupby")) {
                        gb = "";
                        if (HasCapability("groupbynorelation")) {
                            gb = "NO_RELATION";
                        }
                        else {
                            gb = "EQUALS_SELECT";
                        }
                        if (HasCapability("groupbycollate")) {
                            gb += ", SQL_GB_COLLATE";
                        }
                    }
                    sqlInfoRows.Add(CreateNameValueRow("GROUP_BY", gb));
                    string ojCap = "";
                    // "joins" is checked before "joinsfull", so a connection reporting both gets
                    // "LEFT, RIGHT, FULL, INNER"; only joinsfull alone yields the longer list.
                    // OUTER_JOINS is "YES" when either is present.
                    if (HasCapability("joins")) {
                        ojCap = "LEFT, RIGHT, FULL, INNER";
                    }
                    else if (HasCapability("joinsfull")) {
                        ojCap = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
                    }
                    sqlInfoRows.Add(CreateNameValueRow("OJ_CAPABILITIES", HasCapability("joins") || HasCapability("joinsfull") ? ojCap : "NO"));
                    sqlInfoRows.Add(CreateNameValueRow("OUTER_JOINS", HasCapability("joins") || HasCapability("joinsfull") ? "YES" : "NO"));
                    string scCap = "";
                    // Same precedence as joins: "subqueries" wins over "subqueriesfull" when both
                    // are present, and neither gives "NO".
                    if (HasCapability("subqueries")) {
                        scCap = "COMPARISON, EXISTS, IN"; 
                    }
                    else if (HasCapability("subqueriesfull")) {
                        scCap = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
                    }
                    sqlInfoRows.Add(CreateNameValueRow("SUBQUERIES", HasCapability("subqueries") || HasCapability("subqueriesfull") ? scCap : "NO"));
                    sqlInfoRows.Add(CreateNameValueRow("STRING_FUNCTIONS", GetStringFunctions()));
                    sqlInfoRows.Add(CreateNameValueRow("NUMERIC_FUNCTIONS", GetNumericFunctions()));
                    sqlInfoRows.Add(CreateNameValueRow("TIMEDATE_FUNCTIONS", GetTimeDateFunctions()));
                }
            }
            return sqlInfoRows;
        }

        /// <summary>
        /// A value for CAm.STRING_FUNCTIONS for which WI.pm is false is split on ',', each part
        /// trimmed and uppercased, then rejoined with "," and no space; for example " concat, left
        /// " becomes "CONCAT,LEFT". Otherwise the fixed list below is returned. The numeric and
        /// time-date methods follow the same steps with their own key and list.
        /// </summary>
        private static string GetStringFunctions() {
            string funcs = EBQ.j.t(CAm.STRING_FUNCTIONS);
            if (!WI.pm(funcs)) {
                ECv aggTerms = new ECv();
                string[] aggType = WI.FI(funcs, ',');
                foreach (string fnc in aggType) {
                    string item = fnc.Trim();
                    if (aggTerms.j() > 0) {
                        aggTerms.da(",");
                    }
                    aggTerms.da(item.ToUpper());
                }
                return aggTerms.ToString();
            }
            return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
        }

        /// <summary>
        /// Same split, trim, uppercase and rejoin as GetStringFunctions, reading
        /// CAm.NUMERIC_FUNCTIONS and falling back to the fixed numeric list.
        /// </summary>
        private static string GetNumericFunctions() {
            string funcs = EBQ.j.t(CAm.NUMERIC_FUNCTIONS);
            if (!WI.pm(funcs)) {
                ECv aggTerms = new ECv();
                string[] aggType = WI.FI(funcs, ',');
                foreach (string fnc in aggType) {
                    string item = fnc.Trim();
                    if (aggTerms.j() > 0) {
                        aggTerms.da(",");
                    }
                    aggTerms.da(item.ToUpper());
                }
                return aggTerms.ToString();
            }
            return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
        }

        /// <summary>
        /// Same steps again for CAm.TIMEDATE_FUNCTIONS, with a four-name fixed list as its
        /// fallback.
        /// </summary>
        private static string GetTimeDateFunctions() {
            string funcs = EBQ.j.t(CAm.TIMEDATE_FUNCTIONS);
            if (!WI.pm(funcs)) {
                ECv aggTerms = new ECv();
                string[] aggType = WI.FI(funcs, ',');
                foreach (string fnc in aggType) {
                    string item = fnc.Trim();
                    if (aggTerms.j() > 0) {
                        aggTerms.da(",");
                    }
                    aggTerms.da(item.ToUpper());
                }
                return aggTerms.ToString();
            }
            return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
        }

        /// <summary>
        /// Creates a fresh CFH through CUH.I() carrying exactly the NAME and VALUE keys declared by
        /// GetSqlInfoSchema.
        /// </summary>
        private static CFH CreateNameValueRow(string name, string value) {
            CFH ret = CUH.I();
            ret.kM("NAME", name);
            ret.kM("VALUE", value);
            return ret;
        }

        /// <summary>
        /// Capability names are passed to ln.H as given, such as "aggs", "count", "groupby" or
        /// "joinsfull", and its result is returned unchanged.
        /// </summary>
        private static bool HasCapability(string name) {
            bool ret = ln.H(name);
            return ret;
        }

        /// <summary>
        /// Returns ln.U() unchanged, including null, which GetSqlInfoRows checks for before
        /// looping.
        /// </summary>
        private static string[] GetSupportedOperators() {
            string[] ret = ln.U();
            return ret;
        }

        /// <summary>
        /// Resolves a filter value for name in two steps. First it scans statement.pf() for a
        /// column whose t() or D() equals name under ECB.U; on the first hit, ret becomes D() and
        /// onQ becomes t(), otherwise both stay name. It then tries ret and, if that gives null and
        /// onQ differs, onQ. For example, a column with t() "TABLE_NAME" and D() "tn" is looked up
        /// as "tn" first, then as "TABLE_NAME".
        /// </summary>
        private string GetCriteriaValue(CJS statement, string name, CGr<CAA> parameters) {
            string ret = name;
            string onQ = name;
            foreach(Con column in statement.pf()) {
                if(ECB.U(name, column.t()) ||
                   ECB.U(name,column.D())) {
                    ret = column.D();
                    onQ = column.t();
                    break;
                }
            }
            string key = this.GetColumnValue(statement, ret, parameters);
            // The second lookup runs only when the two names differ; with no matching column both
            // equal name and a null from the first lookup is returned as is.
            if(key == null && !ECB.U(ret, onQ)) {
                return this.GetColumnValue(statement, onQ, parameters);
            }
            else {
                return key;
            }
        }

        /// <summary>
        /// Finds the entry for columnName in statement.pX() via Fp.b and turns it into text; null
        /// comes back when no entry exists or the entry holds a Cmd.Null literal.
        /// </summary>
        private string GetColumnValue(CJS statement, string columnName, CGr<CAA> parameters) {
            Cov idb = Fp.b(statement.pX(), columnName);
            if(idb == null) {
                return null;
            }
            // When CmG.A accepts the entry, its value comes from the parameter collection: Fp.t
            // looks up the name from ((Cmp)idb).D(), a missing parameter throws an XB.g error with
            // status 400 naming it, and a found one returns j().
            if(CmG.A(idb)) {
                CAA match = Fp.t(parameters, ((Cmp)idb).D());
                if(match == null) {
                    throw XB.g(400, CyE.F("Parameter {0} was not found in the parameter collection.", ((Cmp)idb).D()));
                }
                else {
                    return match.j();
                }
            }
            else {
                // Otherwise the entry's literal from pB() is used; a literal whose O() is Cmd.Null
                // gives null, and any other gives its text from m(null).
                CmA lit = idb.pB();
                if(lit.O() == Cmd.Null) {
                    return null;
                }
                return lit.m(null);
            }
        }
        #endregion
    }
    #endregion

}
