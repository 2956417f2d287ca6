/*
 * Adapts the shared metadata and SQL layer of the Shu base to Redshift. It answers catalog,
 * schema, procedure, parameter, column and key lookups, builds the connection string, maps type
 * names and values, and generates the SQL that copies or merges rows between tables. hv must run
 * first, because it sets databaseName and dux. Most lookups pass each name through ShP.hE or
 * ShP.hd, chosen by dux.D(), then either delegate to a base method or run SQL through l, whose SYg
 * result goes to F, LU or K for the returned array. The copy methods LZ and P read column lists
 * through LO, and each generated batch is sent as one command via q.
 */
using rcU738v;
using rvp220H.remote;
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using static rvp220H.Shu;

namespace rvp220H
{
    /*!
    *  @class SYK
    *  @brief Metadata and SQL handling for Redshift.
    */
    class SYK : Shu
    {
        /*!
        *  @brief Constructor.
        */
        public SYK(Sgu param1) : base(param1)
        {
        }

        /// <summary>
        /// Starts from the base result and stores it in the field i as well as returning it, so the
        /// flags set here (O, w, q, n, j) and the two-entry N list stay visible through i
        /// afterwards.
        /// </summary>
        public override SYa NU()
        {
            i = base.NU();
            i.O = true;
            SYa info = i;
            SYa result;
            string[] value = new string[]
            {
                "database",
                "server"
            };
            info.N = value;
            i.w = true;
            i.q = true;
            i.n = true;
            i.j = true;
            result = i;
            return result;
        }

        /// <summary>
        /// Reports exactly one catalog, built from databaseName and a null second argument, without
        /// querying anything; this depends on hv having set databaseName.
        /// </summary>
        public override CSS[] aE()
        {
            ME();
            C("Invoking getCatalogs()", dtz);
            C("Single Catalog:" + databaseName, dtz);
            CSS[] result;
            CSS[] value = new CSS[]
            {
                new CSS(databaseName,null)
            };
            result = value;
            return result;
        }
        public override Cee[] cc(string catalog)
        {
            ME();
            string pattern = dux.D() ? ShP.hE(catalog) : ShP.hd(catalog);
            C(ShP.by("Invoking getSchemas({0})", new string[]
            {
                pattern
            }), dtz);
            // Lists every pg_namespace schema with databaseName embedded as a literal catalog
            // column. Single quotes are doubled, so a name a'b becomes 'a''b', and a null name
            // yields ''. The schema pattern is not part of the SQL; it is passed to F along with
            // the result.
            Cee[] result = F(l("select '" + (databaseName ?? "").Replace("'", "''") + "' as TABLE_CATALOG, nspname as TABLE_SCHEMA from pg_namespace", null), pattern);
            return result;
        }

        /// <summary>
        /// Only normalizes catalog and schema through ShP.hE or ShP.hd, chosen by dux.D(), before
        /// the base lookup; LG follows the same shape for three names.
        /// </summary>
        protected internal override Ceb[] UU(string catalog, string schema, bool option)
        {
            catalog = (dux.D() ? ShP.hE(catalog) : ShP.hd(catalog));
            schema = (dux.D() ? ShP.hE(schema) : ShP.hd(schema));
            Ceb[] result = base.UU(catalog, schema, option);
            return result;
        }

        public override CeI[] LB(string catalog, string schema, string procedure)
        {
            ME();
            catalog = (dux.D() ? ShP.hE(catalog) : ShP.hd(catalog));
            schema = (dux.D() ? ShP.hE(schema) : ShP.hd(schema));
            C(ShP.by("Invoking getProcedures({0}, {1})", new string[]
            {
                catalog,
                schema
            }), dtz);
            // specific_catalog is returned as NULL, and the description joins are LEFT, so
            // functions without a description still appear, with a null REMARKS.
            string text = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type  FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p  LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid)  LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc')  LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog')  WHERE p.pronamespace=n.oid ";
            Cel parameters = null;
            // The schema filter and its @schema parameter are added together, and only for a
            // non-empty schema; otherwise parameters stays null and every namespace is listed.
            // ORDER BY is appended afterwards, so it always ends the statement.
            if (!string.IsNullOrEmpty(schema))
            {
                text = text + " AND n.nspname LIKE @schema ";
                parameters = new Cel();
                parameters.Add(new CSZ("schema", schema));
            }
            text += " ORDER BY specific_schema, specific_name ";
            SYg input = l(text, parameters);
            CeI[] result = LU(input, catalog, schema, procedure);
            return result;
        }

        public override CeP[] Ld(string catalog, string schema, string procedure)
        {
            ME();
            catalog = (dux.D() ? ShP.hE(catalog) : ShP.hd(catalog));
            schema = (dux.D() ? ShP.hE(schema) : ShP.hd(schema));
            procedure = (dux.D() ? ShP.hE(procedure) : ShP.hd(procedure));
            C(ShP.by("Invoking getProcedureParameters({0}, {1}, {2})", new string[]
            {
                catalog,
                schema,
                procedure
            }), dtz);
            // The catalog condition is bound to databaseName, not to the catalog argument; the
            // argument only reaches the log call and K.
            string text = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";
            Cel cel = new Cel();
            cel.Add(new CSZ("catalog", databaseName));
            // Each optional LIKE filter is appended together with its parameter, which keeps the
            // SQL and cel in step. For example, schema s and procedure p add both clauses, giving
            // three parameters in all.
            if (!ShP.wL(schema))
            {
                text += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
                cel.Add(new CSZ("schema", schema));
            }
            if (!ShP.wL(procedure))
            {
                text += " AND information_schema.routines.routine_name LIKE @procedure ";
                cel.Add(new CSZ("procedure", procedure));
            }
            SYg input = l(text, cel);
            CeP[] result = K(input, catalog, schema, procedure);
            return result;
        }

        public override CSe[] LO(string catalog, string schema, string table)
        {
            ME();
            catalog = (dux.D() ? ShP.hE(catalog) : ShP.hd(catalog));
            schema = (dux.D() ? ShP.hE(schema) : ShP.hd(schema));
            table = (dux.D() ? ShP.hE(table) : ShP.hd(table));
            C(ShP.by("Invoking getColumns({0}, {1}, {2})", new string[]
            {
                catalog,
                schema,
                table
            }), dtz);
            // LO, LM and id share this shape: normalize the three names, then hand them to T, m or
            // q respectively. LZ and P call LO to get their column lists.
            CSe[] result = T(catalog, schema, table);
            return result;
        }

        public override CSv[] LG(string catalog, string schema, string table)
        {
            catalog = (dux.D() ? ShP.hE(catalog) : ShP.hd(catalog));
            schema = (dux.D() ? ShP.hE(schema) : ShP.hd(schema));
            table = (dux.D() ? ShP.hE(table) : ShP.hd(table));
            CSv[] result = base.LG(catalog, schema, table);
            return result;
        }

        public override CSW[] LM(string catalog, string schema, string table)
        {
            ME();
            catalog = (dux.D() ? ShP.hE(catalog) : ShP.hd(catalog));
            schema = (dux.D() ? ShP.hE(schema) : ShP.hd(schema));
            table = (dux.D() ? ShP.hE(table) : ShP.hd(table));
            C(ShP.by("Invoking getPrimaryKeys({0}, {1}, {2})", new string[]
            {
                catalog,
                schema,
                table
            }), dtz);
            CSW[] result = m(catalog, schema, table);
            return result;
        }

        public override CSM[] id(string catalog, string schema, string table, int keyType)
        {
            ME();
            catalog = (dux.D() ? ShP.hE(catalog) : ShP.hd(catalog));
            schema = (dux.D() ? ShP.hE(schema) : ShP.hd(schema));
            table = (dux.D() ? ShP.hE(table) : ShP.hd(table));
            C(ShP.by("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[]
            {
                catalog,
                schema,
                table,
                keyType+""
            }), dtz);
            CSM[] result = q(catalog, schema, table, keyType);
            return result;
        }
        /// <summary>
        /// With nameOnly, the resolved name is rebuilt with its first two parts null. It keeps
        /// resolved.D() and, only when resolved.uf() is true, resolved.J(). Without nameOnly the
        /// base result is returned unchanged.
        /// </summary>
        public override etK UQ(etK table, bool nameOnly)
        {
            etK resolved = base.UQ(table, nameOnly);
            etK result;
            if (nameOnly)
            {
                if (resolved.uf())
                {
                    result = new etK(null, null, resolved.D(), resolved.J());
                }
                else
                {
                    result = new etK(null, null, resolved.D(), null);
                }
            }
            else
            {
                result = resolved;
            }
            return result;
        }

        protected internal override string Na()
        {
            string result = "Redshift";
            return result;
        }
        /// <summary>
        /// Ignores name, version and properties and always returns ShW.T for one fixed name, the
        /// second of the two names that wd accepts.
        /// </summary>
        protected internal override ShW LR(string name, string version, Cdl<string,string> properties)
        {
            ShW result = ShW.T("System.Data.CData.Redshift");
            return result;
        }
        protected internal override void hv(bool value)
        {
            // The base hv runs first. Only when dup is set is databaseName taken from
            // duz.Database, and an empty name throws the exception built by iC. Such a throw
            // leaves dux and bytesPerCharacter unassigned by this call.
            base.hv(value);
            if (dup)
            {
                databaseName = duz.Database;
                if (ShP.wL(databaseName))
                {
                    throw iC("The database name is empty.");
                }
            }
            // dux is rebuilt from Nw on every call, and every ShP.hE/ShP.hd choice in this class
            // reads it, so the lookups depend on hv having run.
            dux = Nw();
            // bytesPerCharacter later divides type 16 parameter sizes in iR.
            bytesPerCharacter = ShP.yR(u("bytespercharacter"), 1);
        }

        public override Can LQ(SdX context, etK table, Cah options)
        {
            // When cah.y(1) is true, bits 32 and 16 are cleared on cah, each with its own log
            // line; clearing 32 and then 16 turns an s of 49 into 1. cah, not options, is what
            // goes to the base.
            Cah cah = options.A();
            // Disable the column alteration
            if (cah.y(1))
            {
                if (cah.u(32))
                {
                    cah.s &= ~32;
                    P(Y, "[" + Nf() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
                }
                if (cah.u(16))
                {
                    cah.s &= ~16;
                    P(Y, "[" + Nf() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
                }
            }
            Can result = base.LQ(context, table, cah);
            return result;
        }
        public override void LZ(etK source, etK target, Cah options)
        {
            // The destination name is rebuilt from target's three parts through J, and its hN form
            // text2 is the DELETE/INSERT target. text3 and text4 are the bare table names, after
            // ShP.hE or ShP.hd and dux.H, used only to qualify columns in the key condition.
            etK destination = new etK(J(target.u()), J(target.n()), J(target.D()));
            string text = hN(source);
            string text2 = hN(destination);
            string text3 = source.D();
            string text4 = destination.D();
            if (dux.D())
            {
                text3 = dux.H(ShP.hE(text3));
                text4 = dux.H(ShP.hE(text4));
            }
            else
            {
                text3 = dux.H(ShP.hd(text3));
                text4 = dux.H(ShP.hd(text4));
            }
            ICu keyCondition = new ICu();
            ICu columnList = new ICu();
            // Both column lists come from LO. The loop walks the destination columns and keeps
            // only those for which Svh.e over the source list is not -1, so the insert column
            // order follows the destination.
            CSe[] array = LO(source.u(), source.n(), source.D());
            CSe[] array2 = LO(destination.u(), destination.n(), destination.D());
            CSe[] array3 = array2;
            int i = 0;
            while (i < array3.Length)
            {
                CSe column = array3[i];
                if (Svh.e(array, column.x(), true) != -1)
                {
                    if (columnList.A() > 0)
                    {
                        columnList.sw(",");
                    }
                    string text5 = dux.H((dux.D() ? ShP.hE(column.x()) : ShP.hd(column.x())));
                    columnList.sw(text5);
                    // Columns that pass Svh.q with options also join the key condition; for
                    // example, a key column id gives dst.id=src.id, and further keys are joined
                    // with AND.
                    if (Svh.q(column, options))
                    {
                        if (keyCondition.A() > 0)
                        {
                            keyCondition.sw(" AND ");
                        }
                        keyCondition.sw(text4).sw(".").sw(text5);
                        keyCondition.sw("=");
                        keyCondition.sw(text3).sw(".").sw(text5);
                    }
                }
                i++;
            }
            // Two statements are concatenated and sent as one batch. With destination columns id
            // and name and key id, the text is DELETE FROM <dst> USING <src> WHERE
            // dst.id=src.id;INSERT INTO <dst>(id,name) SELECT id,name FROM <src>; so matching rows
            // are deleted and reinserted rather than updated in place.
            string text6 = "DELETE FROM {0} USING {1} WHERE {2};";
            string text7 = ShP.by(text6, new string[]
            {
                text2,
                text,
                keyCondition.ToString()
            });
            string text8 = "INSERT INTO {0}({1}) SELECT {2} FROM {3};";
            string sql = ShP.by(text8, new string[]
            {
                text2,
                columnList.ToString(),
                columnList.ToString(),
                text
            });
            q(new CeX(new etC(text7 + sql, null, DMH.Hw), 1), null, 0);
        }

        public override void Uv(etK source, etK target, Cah options)
        {
            etK destination = new etK(J(target.u()), J(target.n()), J(target.D()));
            etK origin = new etK(J(source.u()), J(source.n()), J(source.D()));
            // Both names are rebuilt through J, passed through Shu.QP with dui and quoted by hN;
            // fek is the key column used in the matching condition.
            string fek = options.fek;
            string text = hN(Shu.QP(destination,dui));
            string text2 = hN(Shu.QP(origin,dui));
            string text3 = "";
            // When options.d and options.j are both true, P builds the statement from etK values,
            // with an explicit column list and an active-row filter. Otherwise Lw is used with the
            // hN strings, and it inserts source rows only when options.y(4) is false.
            if (options.d && options.j)
            {
                text3 = P(destination, origin, fek);
            }
            else
            {
                text3 = Lw(text, text2, fek, !options.y(4));
            }
            q(new CeX(new etC(text3, null, DMH.Hw), 1), null, 0);
        }

        /// <summary>
        /// Closes out matching rows: each table row whose keyColumn equals a source row's and whose
        /// _cdatasync_active is 1 gets active set to 0 and _cdatasync_end set to that source row's
        /// _cdatasync_start. table, source and keyColumn are inserted exactly as given, so callers
        /// pass already-quoted names.
        /// </summary>
        protected internal string Lw(string table, string source, string keyColumn, bool insertRows)
        {
            string text = "UPDATE " + table + " SET _cdatasync_active = 0, _cdatasync_end = " + source + "._cdatasync_start FROM " + source + " WHERE " + table + "." + keyColumn + " = " + source + "." + keyColumn + " AND " + table + "._cdatasync_active = 1;";
            // With insertRows, every source row is then appended with SELECT *, which needs source
            // and table to have the same columns in the same order. For example,
            // Lw("t","s","id",true) yields the UPDATE followed directly by INSERT INTO t SELECT *
            // FROM s.
            if (insertRows)
            {
                text = string.Concat(new string[]
                {
                    text,
                    "INSERT INTO ",
                    table,
                    " SELECT * FROM ",
                    source
                });
            }
            return text;
        }
        /// <summary>
        /// Emits the same close-out UPDATE as Lw, but every column name goes through V. The INSERT
        /// names target's columns from LO in order and copies only source rows whose
        /// _cdatasync_active is 1.
        /// </summary>
        protected internal string P(etK target, etK source, string keyColumn)
        {
            CSe[] array = LO(target.u(), target.n(), target.D());
            string text = hN(Shu.QP(target, dui));
            string text2 = hN(Shu.QP(source, dui));
            ICu builder = new ICu();
            builder.sw(string.Concat(new string[]
            {
                "UPDATE ",
                text,
                " SET ",
                V("_cdatasync_active"),
                " = 0, ",
                V("_cdatasync_end"),
                " = ",
                text2,
                ".",
                V("_cdatasync_start"),
                " FROM ",
                text2,
                " WHERE ",
                text,
                ".",
                V(keyColumn),
                " = ",
                text2,
                ".",
                V(keyColumn),
                " AND ",
                text,
                ".",
                V("_cdatasync_active"),
                " = 1;"
            }));
            builder.sw("INSERT INTO " + text + " (");
            // The first loop closes the list with ) after the last name, and the second loop omits
            // the trailing comma. Columns id and name therefore give INSERT INTO t (id, name)
            // SELECT id, name FROM s WHERE s._cdatasync_active = 1; with each name in V's form.
            int i = 0;
            while (i < array.Length)
            {
                builder.sw(V(array[i].x()));
                if (i == array.Length - 1)
                {
                    builder.sw(")");
                }
                else
                {
                    builder.sw(", ");
                }
                i++;
            }
            builder.sw(" SELECT ");
            int j = 0;
            while (j < array.Length)
            {
                builder.sw(V(array[j].x()));
                if (j != array.Length - 1)
                {
                    builder.sw(", ");
                }
                j++;
            }
            builder.sw(string.Concat(new string[]
            {
                " FROM ",
                text2,
                " WHERE ",
                text2,
                ".",
                V("_cdatasync_active"),
                " = 1;"
            }));
            string result = builder.ToString();
            return result;
        }
        public override etK Li(etK source, etK target, bool dropExisting, Cah options)
        {
            // The temp table is named only from target's last part via J, so the source and target
            // schemas play no part in its name.
            etK tempTable = new etK(J(target.D()));
            string text = hN(tempTable);
            string text2 = hN(source);
            // A failed DROP is reported through S with Y and swallowed, so creation is still
            // attempted; only a failed CREATE throws.
            if (dropExisting)
            {
                string text3 = "DROP TABLE IF EXISTS {0};\n";
                string sql = ShP.by(text3, new string[]
                {
                    text
                });
                try
                {
                    q(new CeX(new etC(sql, null, DMH.Hw), 1), null, 0);
                }
                catch (Exception ex)
                {
                    S(Y, "Unable to drop the temp table[{0}], error: {1}", new string[]
                    {
                        text,
                        ShP.YR(ex)
                    });
                }
            }
            try
            {
                // WHERE 1=0 matches no row, so the CREATE ... AS SELECT copies source's columns
                // into an empty local temp table.
                string text4 = "CREATE LOCAL TEMP TABLE {0} AS SELECT * FROM {1} WHERE 1=0";
                string sql = ShP.by(text4, new string[]
                {
                    text,
                    text2
                });
                q(new CeX(new etC(sql, null, DMH.Hw), 1), null, 0);
                return tempTable;
            }
            catch (Exception ex2)
            {
                // The exception from SYC.F carries Na()'s name, the temp table's H() form and the
                // inner error text from ShP.YR.
                throw SYC.F(Na(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
                {
                    (tempTable == null) ? "" : tempTable.H(),
                    ShP.YR(ex2)
                });
            }
        }

        protected internal override SvZ NN()
        {
            SvZ result = new SvZ(this, true, true);
            return result;
        }
        /// <summary>
        /// Both cR and cs ignore the row and return databaseName, so every result row is reported
        /// under the connection's single catalog, the same one aE reports.
        /// </summary>
        protected internal override string cR(SYg row)
        {
            string result = databaseName;
            return result;
        }

        protected internal override string cs(SYg row)
        {
            string result = databaseName;
            return result;
        }

        protected internal override void Ud(DbCommand command, int timeout)
        {
            // Sets CommandTimeout directly from timeout; no other property of command is touched.
            command.CommandTimeout = timeout;
        }

        protected internal override string cE(Cdl<string,string> properties)
        {
            // Host and port are required, and each throws SFC when null or empty; database, userid
            // and password are added only when non-empty. For host h, port 1234 and user u, the
            // result is Host=h;Port=1234;UserName=u; with every pair ending in a semicolon.
            ICu builder = new ICu();
            string text = properties.P("host");
            if (text == null || text.Length <= 0)
            {
                throw new SFC("PostgreSQL", "You must provide a server to connect.");
            }
            builder.sw("Host=").sw(text).sw(";");
            string text2 = properties.P("port");
            if (text2 == null || text2.Length <= 0)
            {
                throw new SFC("PostgreSQL", "To connect please provide a value for port.");
            }
            builder.sw("Port=").sw(text2).sw(";");
            string text3 = properties.P("database");
            if (text3 != null && text3.Length > 0)
            {
                builder.sw("Database=").sw(text3).sw(";");
            }
            string text4 = properties.P("userid");
            if (text4 != null && text4.Length > 0)
            {
                builder.sw("UserName=").sw(text4).sw(";");
            }
            string text5 = properties.P("password");
            if (text5 != null && text5.Length > 0)
            {
                builder.sw("Password=").sw(text5).sw(";");
            }
            string result = builder.ToString();
            return result;
        }
        protected internal override CSe ia(SYg row, eKe<string> columns, string catalog, string schema, string table)
        {
            CSe result = n(row, catalog, schema, table, null);
            return result;
        }

        protected internal override CeP iR(SYg row, string catalog, string schema, string procedure)
        {
            // Reads the column aliases that Ld selects; the schema falls back to the schema
            // argument when the row lacks specific_schema.
            string text = row.F("specific_name");
            string text2 = row.u("specific_schema", schema);
            string text3 = row.F("parameter_name");
            int dataType = cZ(row.F("data_type"));
            // Size is taken from the first of datetime_precision, numeric_precision and
            // character_maximum_length that the row has as a column, else 2000; rows shaped like
            // Ld's query have none of these, so they get 2000. Type 16 then divides by
            // bytesPerCharacter, so 2000 with 2 gives 1000, while type 3 forces 1.
            int size = row.D("datetime_precision", row.D("numeric_precision", row.D("character_maximum_length", 2000)));
            if (dataType == 3)
            {
                size = 1;
            }
            else if (dataType == 16)
            {
                size = size/bytesPerCharacter;
            }
            int direction = e(row.F("parameter_mode"));
            int ordinal = row.J("ordinal_position");
            // The display name uses the catalog argument rather than a row value; catalog db,
            // schema s, routine f and parameter x give [db].[s].[f].[@x].
            string arg = "[{0}].[{1}].[{2}].[@{3}]";
            CeP result = new CeP(ordinal, ShP.by(arg, new string[]
            {
                catalog,
                text2,
                text,
                text3
            }), catalog, text2, text, text3, direction, dataType, size, StP.y(dataType,size), row.J("numeric_scale"), false, false, Shu.iK(dataType), null, null);
            return result;
        }
        protected internal override object Lj(object value, int dataType, int size)
        {
            object result;
            // Checks run in order: SFP values go to Shu.Qw with due whatever dataType is. For type
            // 3, a non-bool becomes value.Equals(1), which is true only for a boxed int 1, so 1L
            // or "1" become false. Bools and null fall through to the base.
            if (value is SFP)
            {
                result = Shu.Qw((SFP)value, due);
            }
            else if (value != null && dataType == 3 && !(value is bool))
            {
                result = (value.Equals(1));
            }
            else if (value != null && dataType == 9)
            {
                // Type 9 maps to the UUID entry, which is stored as varchar(36), so values are
                // passed as text; a null value is left to the base conversion.
                result = (value.ToString());
            }
            else
            {
                result = base.Lj(value, dataType, size);
            }
            return result;
        }
        protected internal override object Uf(IDataReader reader, int index, int dataType)
        {
            object result;
            // Only type 6 is read through xN with due; every other type uses the base reader
            // conversion.
            if (dataType == 6)
            {
                result = xN(reader, index, due);
            }
            else
            {
                result = base.Uf(reader, index, dataType);
            }
            return result;
        }
        protected internal override string ij(string column, string catalog, string schema, string table)
        {
            // Builds SELECT MAX(c) AS c FROM <name>, with column used verbatim in both places and
            // the table name quoted by hN; for example, column id gives SELECT MAX(id) AS id FROM
            // followed by the hN form.
            string arg = "SELECT MAX({0}) AS {1} FROM {2}";
            string[] args = new string[]
            {
                column,
                column,
                hN(new etK(catalog, schema, table))
            };
            string result = ShP.by(arg, args);
            return result;
        }

        protected internal override ShQ NY()
        {
            // The cast to Svl throws InvalidCastException if the base returns any other ShQ type.
            Svl settings = (Svl)base.NY();
            ShQ result = settings;
            return result;
        }
        protected internal override eYj Nw()
        {
            // Starts from duy.cY() and sets o and D from the storeslowercaseidentifiers and
            // storesuppercaseidentifiers settings, with true and false passed alongside each to
            // ShP.yO; hv stores the result in dux.
            eYj identifiers = duy.cY();
            identifiers.o(ShP.yO(u("storeslowercaseidentifiers"), true));
            identifiers.D(ShP.yO(u("storesuppercaseidentifiers"), false));
            eYj result = identifiers;
            return result;
        }
        protected internal override ICl NX()
        {
            // Each entry's Q is the type code the other methods test. cZ returns 10, 11, 12, 15
            // and 8 for int2, int4, int8, float4 and float8, matching the smallint, integer and
            // bigint entries and the two float entries. Lj and iR test 3 and 16, the boolean and
            // varchar codes. varchar and float each appear twice, split by T: 4000 or
            // int.MaxValue, and 24 or 53.
            ICl types = new ICl();
            types.Add(new SYS
            {
                u = "varchar",
                Q = 16,
                T = 4000,
                N = "varchar({0})",
                s = "length",
                c = "VARCHAR",
                l = false,
                S = true
            });
            types.Add(new SYS
            {
                u = "varchar",
                Q = 16,
                T = int.MaxValue,
                N = "varchar",
                s = "max length",
                c = "VARCHAR",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "boolean",
                Q = 3,
                T = 5,
                N = "boolean",
                s = null,
                c = "BIT",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "bytea",
                Q = 1,
                T = int.MaxValue,
                N = "bytea",
                s = null,
                c = "BINARY",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "bigint",
                Q = 12,
                T = 19,
                N = "bigint",
                s = null,
                c = "BIGINT",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "integer",
                Q = 11,
                T = 10,
                N = "integer",
                s = null,
                c = "INTEGER",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "smallint",
                Q = 10,
                T = 5,
                N = "smallint",
                s = null,
                c = "SMALLINT",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "float",
                Q = 15,
                T = 24,
                N = "float({0})",
                s = "precision",
                c = "FLOAT",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "float",
                Q = 8,
                T = 53,
                N = "float",
                s = null,
                c = "DOUBLE",
                l = true,
                S = true
            });
            // decimal is the only entry carrying E and A values, and one of only two entries with
            // S false.
            types.Add(new SYS
            {
                u = "decimal",
                Q = 7,
                T = 31,
                N = "decimal({0}, {1})",
                s = "precision, scale",
                c = "DECIMAL",
                l = true,
                S = false,
                E = "31",
                A = "0"
            });
            types.Add(new SYS
            {
                u = "date",
                Q = 5,
                T = 3,
                N = "date",
                s = null,
                c = "DATE",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "time",
                Q = 17,
                T = 6,
                N = "time",
                s = null,
                c = "TIME",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "timestamp",
                Q = 6,
                T = 8,
                N = "timestamp",
                s = null,
                c = "TIMESTAMP",
                l = true,
                S = true
            });
            types.Add(new SYS
            {
                u = "varchar(36)",
                Q = 9,
                T = 36,
                N = "varchar({0})",
                s = null,
                c = "UUID",
                l = false,
                S = false
            });
            ICl result = types;
            return result;
        }
        protected internal override int cZ(string typeName)
        {
            // Names are tested in order through ShP.yK; anything outside the five goes to base.cZ
            // and keeps the base mapping.
            int result;
            if (ShP.yK(typeName, "int2"))
            {
                result = 10;
            }
            else if (ShP.yK(typeName, "int4"))
            {
                result = 11;
            }
            else if (ShP.yK(typeName, "int8"))
            {
                result = 12;
            }
            else if (ShP.yK(typeName, "float4"))
            {
                result = 15;
            }
            else if (ShP.yK(typeName, "float8"))
            {
                result = 8;
            }
            else
            {
                result = base.cZ(typeName);
            }
            return result;
        }

        public static bool wd(string name)
        {
            // True only for a name that ShP.wL does not reject and that matches, through ShP.yK,
            // either redshift or the name LR passes to ShW.T.
            bool result = false;
            if (!ShP.wL(name) && (ShP.yK(name, "redshift") || ShP.yK(name, "System.Data.CData.Redshift")))
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Set only by hv, from duz.Database; aE, cc, Ld, cR and cs read it.
        /// </summary>
        private string databaseName;
        /// <summary>
        /// Divisor for type 16 parameter sizes in iR; it stays 1 until hv applies the
        /// bytespercharacter setting.
        /// </summary>
        private int bytesPerCharacter = 1;
    }
}
