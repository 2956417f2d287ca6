/*
 * Implements the Shu operations for PostgreSQL. Each catalog lookup logs its call, then queries
 * information_schema or pg_catalog through l, using bound parameters or values passed through iu,
 * and hands the rows to base mappers. The single catalog is M, which hv fills from the open
 * connection's database name. hv also stores MR() in A, and LZ uses A to choose between a
 * statement from duy.Lf and a hand-built UPDATE … FROM followed by INSERT … SELECT. Type codes,
 * column metadata, read values and the list of creatable types are adjusted here.
 */
using System;
using System.Data;
using System.Linq;

namespace rvp220H
{
    internal class SgI : Shu
    {
        public override SYa NU()
        {
            i = base.NU();
            SYa s = i;
            SYa k;
            string[] p = new string[2];
            p[0] = "database";
            p[1] = "server";
            s.N = p;
            i.I = true;
            k = i;
            return k;
        }

        /// <summary>
        /// Reports exactly one catalog, M, without running a query, so the result is only
        /// meaningful after hv has set M from the connection.
        /// </summary>
        public override CSS[] aE()
        {
            ME();
            C("Invoking getCatalogs()", Shu.dtz);
            C("Single Catalog:" + this.M, Shu.dtz);
            CSS[] k;
            CSS[] p = new CSS[1];
            p[0] = new CSS(this.M, null);
            k = p;
            return k;
        }

        public override Cee[] cc(String k)
        {
            ME();
            String af = "Invoking getSchemas({0})";
            Cee[] p;
            String[] s = new String[1];
            s[0] = k;
            C(ShP.by(af, s), Shu.dtz);
            // Every row of information_schema.schemata is read with no filter in the SQL; the
            // requested catalog k goes to F together with the rows.
            p = this.F(this.l("select catalog_name" +
                " as TABLE_CATALOG, schema_name as TABLE_SCHEMA from" +
                " information_schema.schemata", null), k);
            return p;
        }

        public override CeI[] LB(String k, String p, String s)
        {
            ME();
            String aq = "Invoking getProcedures({0}, {1})";
            String ac;
            SYg af;
            CeI[] ai;
            String[] ak = new String[2];
            ak[0] = k;
            ak[1] = p;
            C(ShP.by(aq, ak), Shu.dtz);
            // Each routine comes back with a NULL catalog and routine_type 'Function'; REMARKS
            // comes from pg_description rows whose objoid matches the routine's oid.
            ac = "" +
            "SELECT NULL AS specific_catalog," +
            " n.nspname AS specific_schema," +
            " p.proname AS specific_name," +
            " d.description AS REMARKS," +
            " 'Function' AS routine_type " +
            " FROM pg_catalog.pg_namespace n," +
            " pg_catalog.pg_proc p " +
            " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " +
            " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND" +
            " c.relname='pg_proc') " +
            " LEFT JOIN pg_catalog.pg_namespace pn ON" +
            " (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " +
            " WHERE p.pronamespace=n.oid ";
            // A non-empty p is pasted in as a LIKE pattern after passing through iu; a null or
            // empty p lists routines of all schemas. k and s do not change the SQL and are only
            // handed to LU.
            bool am = String.IsNullOrEmpty(p);
            if (!am)
            {
                ac = ac + " AND n.nspname LIKE '" + iu(p) + "' ";
            }
            ac = ac + " ORDER BY specific_schema, specific_name ";
            af = this.l(ac, null);
            ai = LU(af, k, p, s);
            return ai;
        }

        public override CeP[] Ld(String k, String p, String s)
        {
            ME();
            String aw = "Invoking getProcedureParameters({0}, {1}, {2})";
            String ac;
            Cel af;
            SYg ai;
            CeP[] ak;
            String[] am = new String[3];
            am[0] = k;
            am[1] = p;
            am[2] = s;
            C(ShP.by(aw, am), Shu.dtz);
            ac = "" +
            "select" +
            " information_schema.PARAMETERS.ordinal_position" +
            " as ordinal_position," +
            " information_schema.PARAMETERS.specific_catalog" +
            " as specific_catalog," +
            " information_schema.PARAMETERS.specific_schema" +
            " as specific_schema," +
            " information_schema.PARAMETERS.parameter_mode" +
            " as parameter_mode," +
            " information_schema.PARAMETERS.parameter_name" +
            " as parameter_name," +
            " information_schema.PARAMETERS.data_type" +
            " as data_type," +
            " information_schema.routines.routine_name" +
            " as specific_name" +
            " from information_schema.PARAMETERS" +
            " LEFT OUTER JOIN information_schema.routines ON " +
            "information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name" +
            " Where information_schema.PARAMETERS.specific_catalog" +
            " = @catalog";
            // The catalog is always bound to M, not to k. The schema and procedure filters are
            // added only when ShP.wL returns false for them. For example, p "public" and s null
            // add only the schema clause, leaving two parameters, catalog and schema.
            af = new Cel();
            af.Add(new CSZ("catalog", this.M));
            bool ap = ShP.wL(p);
            if (!ap)
            {
                ac = ac + " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
                af.Add(new CSZ("schema", p));
            }
            ap = ShP.wL(s);
            if (!ap)
            {
                ac = ac + " AND information_schema.routines.routine_name LIKE @procedure ";
                af.Add(new CSZ("procedure", s));
            }
            ai = this.l(ac, af);
            ak = this.K(ai, k, p, s);
            return ak;
        }

        public override CSe[] LO(String k, String p, String s)
        {
            ME();
            String ap = "Invoking getColumns({0}, {1}, {2})";
            eKe<String> ac;
            SYg af;
            CSe[] ai;
            String[] ak = new String[3];
            ak[0] = k;
            ak[1] = p;
            ak[2] = s;
            C(ShP.by(ap, ak), Shu.dtz);
            // The primary-key column names come first from UL, so that x can combine them with the
            // column rows.
            ac = UL(k, p, s);
            System.Data.Common.DbConnection aq = duz;
            String aw = "Columns";
            ak = new String[3];
            ak[0] = k;
            ak[1] = p;
            ak[2] = s;
            // The ADO.NET "Columns" schema collection of the connection in duz is asked for with
            // the restrictions in the order k, p, s.
            af = new SYg(aq.GetSchema(aw, ak));
            ai = x(af, ac, k, p, s);
            return ai;
        }

        public override CSW[] LM(String k, String p, String s)
        {
            ME();
            String aw = "Invoking getPrimaryKeys({0}, {1}, {2})";
            ICu ac, af;
            SYg ai;
            CSW[] ak;
            String[] am = new String[3];
            am[0] = k;
            am[1] = p;
            am[2] = s;
            C(ShP.by(aw, am), Shu.dtz);
            // ac collects the optional schema and table filters. The first one added is prefixed
            // with WHERE and any later one with AND, decided by whether ac.A() is positive.
            // Example: p "public" and s "t" give " WHERE n.nspname='public' AND ct.relname='t'".
            ac = new ICu();
            bool ap = ShP.wL(p);
            if (!ap)
            {
                ap = ac.A() <= 0;
                if (!ap)
                {
                    ac.sw(" AND ");
                }
                else
                {
                    ac.sw(" WHERE ");
                }

                ac.sw("n.nspname='").sw(iu(p)).sw("'");
            }
            ap = ShP.wL(s);
            if (!ap)
            {
                ap = ac.A() <= 0;
                if (!ap)
                {
                    ac.sw(" AND ");
                }
                else
                {
                    ac.sw(" WHERE ");
                }

                ac.sw("ct.relname='").sw(iu(s)).sw("'");
            }
            af = new ICu();
            af.sw("SELECT ");
            af.sw("       result.TABLE_CAT, ");
            af.sw("       result.TABLE_SCHEM, ");
            af.sw("       result.TABLE_NAME, ");
            af.sw("       result.COLUMN_NAME, ");
            af.sw("       result.KEY_SEQ, ");
            af.sw("       result.PK_NAME ");
            af.sw("FROM ");
            af.sw(" (");
            // TABLE_CAT is the literal M written into the SQL, not a column read from the server.
            af.sw("SELECT '").sw(this.M).sw("' AS TABLE_CAT, n.nspname AS TABLE_SCHEM, ");
            af.sw("  ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME, ");
            // _pg_expandarray turns the index key array into rows of (x, n). n becomes KEY_SEQ,
            // and the outer filter A_ATTNUM = KEYS.x keeps, for each key position, only the
            // attribute it names.
            af.sw("  (information_schema._pg_expandarray(i.indkey)).n AS KEY_SEQ, ci.relname AS PK_NAME, ");
            af.sw("  information_schema._pg_expandarray(i.indkey) AS KEYS, a.attnum AS A_ATTNUM ");
            af.sw("FROM pg_catalog.pg_class ct ");
            af.sw("  JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid) ");
            af.sw("  JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid) ");
            af.sw("  JOIN pg_catalog.pg_index i ON ( a.attrelid = i.indrelid) ");
            af.sw("  JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) ");
            af.sw(ac);
            af.sw(" AND i.indisprimary ");
            af.sw(" ) result ");
            af.sw(" where ");
            af.sw(" result.A_ATTNUM = (result.KEYS).x ");
            af.sw(" ORDER BY result.table_name, result.pk_name, result.key_seq");
            // An empty Cel is passed because every filter value is already written into the SQL
            // text.
            ai = this.l(af.ToString(), new Cel());
            ak = y(ai, k, p);
            return ak;
        }

        public override CSM[] id(String k, String p, String s, int ac)
        {
            ME();
            String ay = "Invoking getForeignKeys({0}, {1}, {2}, {3})";
            ICu af;
            int ai;
            SYg ak, am;
            CSM[] ap;
            String[] aq = new String[4];
            aq[0] = k;
            aq[1] = p;
            aq[2] = s;
            // Appending "" turns the int ac into text so it can go into the log arguments.
            aq[3] = ac + "";
            C(ShP.by(ay, aq), Shu.dtz);
            af = new ICu();
            // 32 is the fallback. When ak.T() is true, the server's max_index_keys setting
            // replaces it and bounds generate_series, which gives one candidate position per
            // possible key column.
            ai = 32;
            ak = this.l("SELECT setting" +
            " FROM pg_catalog.pg_settings WHERE name='max_index_keys'", new Cel());
            bool aw = !ak.T();
            if (!aw)
            {
                ai = ak.J("setting");
            }
            // The rule letters map to numbers: c is 0, r and p are 1, n is 2, a is 3, d is 4 and
            // anything else is NULL. DEFERRABILITY is 5 when the constraint is deferrable and
            // deferred, 6 when it is only deferrable, and 7 otherwise.
            af.sw("SELECT"
             + " NULL::text AS PKTABLE_CAT,"
             + " pkn.nspname AS PKTABLE_SCHEM,"
             + " pkc.relname AS PKTABLE_NAME,"
             + " pka.attname AS PKCOLUMN_NAME,"
             + " NULL::text AS FKTABLE_CAT,"
             + " fkn.nspname AS FKTABLE_SCHEM,"
             + " fkc.relname AS FKTABLE_NAME,"
             + " fka.attname AS FKCOLUMN_NAME,"
             + " pos.n AS KEY_SEQ,"
             + " CASE con.confupdtype "
             + " WHEN 'c' THEN 0"
             + " WHEN 'n' THEN 2"
             + " WHEN 'd' THEN 4"
             + " WHEN 'r' THEN 1"
             + " WHEN 'p' THEN 1"
             + " WHEN 'a' THEN 3"
             + " ELSE NULL END AS UPDATE_RULE,"
             + " CASE con.confdeltype "
             + " WHEN 'c' THEN 0"
             + " WHEN 'n' THEN 2"
             + " WHEN 'd' THEN 4"
             + " WHEN 'r' THEN 1"
             + " WHEN 'p' THEN 1"
             + " WHEN 'a' THEN 3"
             + " ELSE NULL END AS DELETE_RULE,"
             + " con.conname AS FK_NAME,"
             + " pkic.relname AS PK_NAME,"
             + " CASE "
             + " WHEN con.condeferrable AND con.condeferred THEN 5"
             + " WHEN con.condeferrable THEN 6"
             + " ELSE 7 END AS DEFERRABILITY "
             + " FROM "
             + " pg_catalog.pg_namespace pkn, pg_catalog.pg_class pkc, pg_catalog.pg_attribute pka, "
             + " pg_catalog.pg_namespace fkn, pg_catalog.pg_class fkc, pg_catalog.pg_attribute fka, "
             + " pg_catalog.pg_constraint con, "
             + " pg_catalog.generate_series(1, " + ai + ") pos(n), "
             + " pg_catalog.pg_class pkic"
                 );
            // When Mw().H is below 9, pg_depend is joined to find the index behind the constraint;
            // from 9 on, the branch further down reads it from con.conindid instead.
            aw = Mw().H >= 9;
            if (!aw)
            {
                af.sw(", pg_catalog.pg_depend dep ");
            }
            af.sw(" WHERE"
             + " pkn.oid = pkc.relnamespace AND pkc.oid = pka.attrelid AND pka.attnum = con.confkey[pos.n] AND con.confrelid = pkc.oid "
             + " AND fkn.oid = fkc.relnamespace AND fkc.oid = fka.attrelid AND fka.attnum = con.conkey[pos.n] AND con.conrelid = fkc.oid "
             + " AND con.contype = 'f' ");
            // At 11 or above, an index relation whose relkind is 'I' is accepted as well as 'i'.
            aw = Mw().H >= 11;
            if (!aw)
            {
                af.sw("AND pkic.relkind = 'i' ");
            }
            else
            {
                af.sw("AND (pkic.relkind = 'i' OR pkic.relkind = 'I')");
            }
            aw = Mw().H >= 9;
            if (!aw)
            {
                af.sw(
                 " AND con.oid = dep.objid AND pkic.oid = dep.refobjid AND dep.classid = 'pg_constraint'::regclass::oid"
                   + " AND dep.refclassid = 'pg_class'::regclass::oid "
                   );
            }
            else
            {
                af.sw(" AND pkic.oid = con.conindid ");
            }
            // ac equal to 2 filters on the referenced (PK) side and orders by the referencing
            // side; any other value filters on the referencing (FK) side and orders by the PK
            // side. Example: ac 2, p "public" and s "orders" add AND pkn.nspname='public' AND
            // pkc.relname='orders'.
            aw = ac != 2;
            if (!aw)
            {
                aw = ShP.wL(p);
                if (!aw)
                {
                    af.sw(" AND pkn.nspname = '" + iu(p) + "'");
                }
                aw = ShP.wL(s);
                if (!aw)
                {
                    af.sw(" AND pkc.relname = '" + iu(s) + "'");
                }
                af.sw(" ORDER BY fkn.nspname,fkc.relname,con.conname,pos.n");
            }
            else
            {
                aw = ShP.wL(p);
                if (!aw)
                {
                    af.sw(" AND fkn.nspname = '" + iu(p) + "'");
                }
                aw = ShP.wL(s);
                if (!aw)
                {
                    af.sw(" AND fkc.relname = '" + iu(s) + "'");
                }
                af.sw(" ORDER BY pkn.nspname,pkc.relname, con.conname,pos.n");
            }
            // The finished SQL runs with no bound parameters, and P maps the rows using k and p.
            am = this.l(af.ToString(), new Cel());

            ap = this.P(am, k, p);
            return ap;
        }

        /// <summary>
        /// Returns the primary-key column names for table s, for LO to use. When ShP.wL(s) is true,
        /// it returns the new empty list without running a query.
        /// </summary>
        internal override eKe<string> UL(string k, string p, string s)
        {
            string ay = "Invoking getPrimaryKeys({0}, {1}, {2})";
            eKe<String> ac;
            string af;
            SYg ai;
            Cel ak;
            eKe<String> ap;
            String[] aq = new String[3];
            aq[0] = k;
            aq[1] = p;
            aq[2] = s;
            C(ShP.by(ay, aq), Shu.dtz);
            ac = new eKe<String>();
            bool aw = !ShP.wL(s);
            if (!aw)
            {
                ap = ac;
            }
            else
            {
                ME();
                af = "SELECT n.nspname AS TABLE_SCHEM,"
                    + "   ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME,"
                    + "   (i.keys).n AS KEY_SEQ, ci.relname AS PK_NAME"
                    + " FROM pg_catalog.pg_class ct"
                    + "   JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid)"
                    + "   JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid)"
                    + "   JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary,"
                    + "              information_schema._pg_expandarray(i.indkey) AS keys"
                    + "         FROM pg_catalog.pg_index i) i"
                    + "     ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid)"
                    + "   JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid)"
                    + " WHERE true "
                    + " AND (n.nspname=@schema or @schema is null) "
                    + " AND ct.relname = @table "
                    + " AND i.indisprimary "
                    + " ORDER BY table_name, pk_name, key_seq";
                // A failing query is rethrown as an SFC tagged "GetPrimaryKeysMetaData" with
                // IIY.H(ex). The finally calls K on ai only when l returned a result; when l
                // throws, ai stays null and K is skipped.
                ai = null;
                ak = new Cel();
                // "schema" is bound to p even when p is null, and the SQL test "@schema is null"
                // then lets rows from every schema through.
                ak.Add(new CSZ("schema", p));
                ak.Add(new CSZ("table", s));
                try
                {
                    try
                    {
                        ai = this.l(af, ak);
                    }
                    catch (System.Exception ex)
                    {
                        throw new SFC("GetPrimaryKeysMetaData", IIY.H(ex));
                    }
                }
                finally
                {
                    aw = ai == null;
                    if (!aw)
                    {
                        ai.K();
                    }
                }
                ap = this.o(ai, k, p, s);
            }
            return ap;
        }

        public override Can LQ(SdX k, etK p, Cah s)
        {
            // The checks and the bit change apply to the Cah returned by s.A(), and that object is
            // what base LQ receives.
            Cah ac = s.A();
            Can af;
            // When both ac.y(1) and ac.u(32) hold, bit 0x20 is cleared from ac.s and a notice is
            // logged. For example, s 0x25 becomes 0x05.
            bool ai = !ac.y(1);
            if (!ai)
            {
                ai = !ac.u(32);
                if (!ai)
                {
                    ac.s = ac.s & ~0x20;
                    this.P(Shu.Y, "[" + this.Nf() + "|Q-Id]\t[SQL |Cache ] "
                        , "The column data type alteration is disabled.", null);
                }
            }
            af = base.LQ(k, p, ac);
            return af;
        }

        public override void LZ(etK k, etK p, Cah s)
        {
            // Each part of the target name p passes through J before use.
            etK ac = new etK(J(p.u()), J(p.n()), J(p.D()));
            String af;
            // If A, set in hv from MR(), is true, the statement comes from the private l via
            // duy.Lf; otherwise V builds an UPDATE followed by an INSERT.
            bool ai = !A;
            if (!ai)
            {
                af = this.l(k, ac, s);
            }
            else
            {
                af = V(k, ac, s);
            }
            // The statement text runs through q as a single CeX whose etC is built with (eub)31.
            q(new CeX(new etC(af, null, (eub)31), 1), null, 0);
        }

        /// <summary>
        /// Creates the table named by p, with each part passed through J, with the structure of k
        /// by means of CREATE TABLE … (LIKE … INCLUDING ALL), and returns that J-processed name.
        /// When s is false, no DROP runs, so a table that already exists makes the CREATE fail on
        /// the server.
        /// </summary>
        public override etK Li(etK k, etK p, bool s, Cah ac)
        {
            etK af = new etK(J(p.u()), J(p.n()), J(p.D()));
            String ai = hN(af);
            String ak = hN(k);
            String am, ap;
            etK aq;
            bool aw = !s;
            String[] ax;
            if (!aw)
            {
                String ay = "DROP TABLE IF EXISTS {0};\n";
                ax = new String[1];
                ax[0] = ai;
                am = ShP.by(ay, ax);
                q(new CeX(new etC(am, null, (eub)31), 1), null, 0);
            }
            String az = "CREATE TABLE {0} (" +
            " LIKE {1} INCLUDING ALL);";
            ax = new String[2];
            ax[0] = ai;
            ax[1] = ak;
            ap = ShP.by(az, ax);
            q(new CeX(new etC(ap, null, (eub)31), 1), null, 0);
            aq = af;
            return aq;
        }

        protected internal override String Na()
        {
            String k = "OfficialPostgreSQL";
            return k;
        }

        protected internal override ShW LR(String k, String p, Cdl<String, String> s)
        {
            ShW ac = ShW.T("");
            return ac;
        }

        protected internal override void hv(bool k)
        {
            base.hv(k);
            // Only when dup is true are M and A set. M takes duz.Database, an empty name per
            // ShP.wL throws iC, and A is read from MR() only after that check passes.
            bool p = !dup;
            if (!p)
            {
                this.M = duz.Database;
                p = !ShP.wL(this.M);
                if (!p)
                {
                    throw iC("The database name is empty.");
                }
                A = MR();
            }
        }

        protected internal override SvZ NN()
        {
            SvZ k = new SvZ(this, true, true);
            return k;
        }

        /// <summary>
        /// Like cs below, this ignores the row and reports M as the catalog.
        /// </summary>
        protected internal override String cR(SYg k)
        {
            String p = this.M;
            return p;
        }

        protected internal override String cs(SYg k)
        {
            String p = this.M;
            return p;
        }

        protected internal override void Ud(System.Data.Common.DbCommand k, int p)
        {
            // ADO.NET's DbCommand.CommandTimeout counts in seconds, so p is taken as seconds.
            k.CommandTimeout = p;
        }

        /// <summary>
        /// Builds a key=value; string. host and port are required, and a null or empty value for
        /// either throws SFC. database, userid and password are added only when non-empty. Example:
        /// host "db", port "5432" and userid "u" give "Host=db;Port=5432;UserName=u;".
        /// </summary>
        protected internal override string cE(Cdl<String, String> k)
        {
            ICu p = new ICu();
            String s = k.P("host");
            String ac, af, ai, ak, am;
            bool ap = s != null && s.Length > 0;
            if (!ap)
            {
                throw new SFC("PostgreSQL",
                  "You must provide a server to connect.");
            }
            p.sw("Host=").sw(s).sw(";");
            ac = k.P("port");
            ap = ac != null && ac.Length > 0;
            if (!ap)
            {
                throw new SFC("PostgreSQL",
                "To connect please provide a value for port.");
            }
            p.sw("Port=").sw(ac).sw(";");
            af = k.P("database");
            ap = af == null || !(af.Length > 0);
            if (!ap)
            {
                p.sw("Database=").sw(af).sw(";");
            }
            ai = k.P("userid");
            ap = ai == null || !(ai.Length > 0);
            if (!ap)
            {
                p.sw("UserName=").sw(ai).sw(";");
            }
            ak = k.P("password");
            ap = ak == null || !(ak.Length > 0);
            if (!ap)
            {
                p.sw("Password=").sw(ak).sw(";");
            }
            am = p.ToString();
            return am;
        }

        protected internal override CSe ia(SYg k,
            eKe<String> p, String s, String ac, String af)
        {
            // When data_type is "numeric" or ShP.DA matches column_default against "nextval(", a
            // new CSe is built from ai's values with a few changes. The type code becomes 7 for
            // numeric, otherwise ai.o(), and the argument after it is fixed at 0. The flag am goes
            // in the slot before ai.EF(). The trailing list holds "SystemDataType" followed by
            // "decimal" or ai.P(). Other columns return ai unchanged.
            CSe ai = base.ia(k, p, s, ac, af);
            bool ak = ShP.yW(k.F("data_type"), "numeric");
            bool am = ShP.DA(k.F("column_default"), "nextval(", true);
            string ap;
            int aq;
            eKe<String> aw;
            CSe ax;
            bool ay = !ak && !am;
            if (!ay)
            {
                ap = (ak ? "decimal" : ai.P());
                aq = (ak ? 7 : ai.o());
                aw = new eKe<String>();
                aw.Add("SystemDataType");
                aw.Add(ap);
                ax = new CSe(ai.r(), ai.T(), ai.V(), ai.F(), ai.x(), aq, 0
                    , ai.W()
                    , ai.u()
                    , ai.b()
                    , ai.l()
                    , ai.Er()
                    , ai.EE()
                    , ai.Ej()
                    , ai.EY()
                    , ai.ET()
                    , am
                    , ai.EF()
                    , ai.Ea()
                    , aw);
            }
            else
            {
                ax = ai;
            }
            return ax;
        }

        protected internal override CSM Uk(SYg k, String p, String s)
        {
            // Both catalogs are set to M because the foreign-key query returns NULL for them;
            // KEY_SEQ is read with T and DEFERRABILITY with J.
            CSM ac = new CSM(k.T("KEY_SEQ"), this.M, k.F("PKTABLE_SCHEM")
                , k.F("PKTABLE_NAME"), k.F("PKCOLUMN_NAME"), this.M
                , k.F("FKTABLE_SCHEM"), k.F("FKTABLE_NAME")
                , k.F("FKCOLUMN_NAME"), k.F("PK_NAME"), k.F("FK_NAME")
                , k.J("DEFERRABILITY"), null);
            return ac;
        }

        protected internal override String ij(String k, String p
            , String s, String ac)
        {
            // Example: k "id" gives SELECT MAX("id") AS id FROM followed by hN of (p, s, ac). Only
            // the name inside MAX is double-quoted; the alias is left bare.
            string ak = "SELECT MAX(\"{0}\") AS {1} FROM {2}";
            String af;
            string[] ai = new string[3];
            ai[0] = k; ai[1] = k;
            ai[2] = hN(new etK(p, s, ac));
            af = ShP.by(ak, ai);
            return af;
        }

        protected internal override ShQ NY()
        {
            // The cast throws InvalidCastException if base NY returns something that is not an
            // Svl.
            Svl k = (Svl)(base.NY());
            k.u(false);
            ShQ p = k;
            return p;
        }

        protected internal override object Lj(object k, int p, int s)
        {
            object ac;
            // SFP values go to Shu.Qw with due. With p equal to 3, the code NX gives boolean, a
            // value that is not already bool becomes k.Equals(1): a boxed int 1 gives true, but a
            // long 1 or the string "1" gives false. Everything else goes to base.
            bool af = !(k is SFP);
            if (!af)
            {
                ac = Shu.Qw((SFP)k, due);
            }
            else
            {
                af = p != 3 || k is bool;
                if (!af)
                {
                    ac = k.Equals(1);
                }
                else
                {
                    ac = base.Lj(k, p, s);
                }
            }
            return ac;
        }

        protected internal override object Uf(IDataReader k, int p, int s)
        {
            object ac;
            // Only code 6, the code NX gives timestamp, is read through xN with due; other codes
            // go to base Uf.
            bool af = !(s == 6);
            if (!af)
            {
                ac = xN(k, p, due);
            }
            else
            {
                ac = base.Uf(k, p, s);
            }
            return ac;
        }

        /// <summary>
        /// Maps type names to the codes that NX uses: int2 to 10, int4 to 11, int8 to 12, float4 to
        /// 15, float8 to 8 and bytea to 1. The names are tested with ShP.yK in that order, and any
        /// other name falls back to base cZ.
        /// </summary>
        protected internal override int cZ(String k)
        {
            int p;
            bool s = !ShP.yK(k, "int2");
            if (!s)
            {
                p = 10;
            }
            else
            {
                s = !ShP.yK(k, "int4");
                if (!s)
                {
                    p = 11;
                }
                else
                {
                    s = !ShP.yK(k, "int8");
                    if (!s)
                    {
                        p = 12;
                    }
                    else
                    {
                        s = !ShP.yK(k, "float4");
                        if (!s)
                        {
                            p = 15;
                        }
                        else
                        {
                            s = !ShP.yK(k, "float8");
                            if (!s)
                            {
                                p = 8;
                            }
                            else
                            {
                                s = !ShP.yK(k, "bytea");
                                if (!s)
                                {
                                    p = 1;
                                }
                                else
                                {
                                    p = base.cZ(k);
                                }
                            }
                        }
                    }
                }
            }
            return p;
        }

        protected internal override ICl NX()
        {
            // Entries are added in this order: varchar, text, boolean, bytea, bigint, integer,
            // smallint, two float entries, decimal, date, time and timestamp. Their Q codes match
            // those returned by cZ.
            ICl k = new ICl();
            // varchar is the only entry with l false; it takes a length parameter with a limit of
            // 4000, while text shares code 16 but has T int.MaxValue.
            SYS p = new SYS();
            p.u = "varchar";
            p.Q = 16;
            p.T = 4000;
            p.N = "varchar({0})";
            p.s = "length";
            p.c = "VARCHAR";
            p.l = false;
            p.S = true;
            p.E = null;
            p.A = null;
            k.Add(p);
            SYS s = new SYS();
            s.u = "text";
            s.Q = 16;
            s.T = int.MaxValue;
            s.N = "text";
            s.s = null;
            s.c = "VARCHAR";
            s.l = true;
            s.S = true;
            s.E = null;
            s.A = null;
            k.Add(s);
            SYS ac = new SYS();
            ac.u = "boolean";
            ac.Q = 3; // Types.BOOLEAN;
            ac.T = 5;
            ac.N = "boolean";
            ac.s = null;
            ac.c = "BIT";
            ac.l = true;
            ac.S = true;
            ac.E = null;
            ac.A = null;
            k.Add(ac);
            SYS af = new SYS();
            af.u = "bytea";
            af.Q = 1; // Types.BINARY;
            af.T = int.MaxValue;
            af.N = "bytea";
            af.s = null;
            af.c = "BINARY";
            af.l = true;
            af.S = true;
            af.E = null;
            af.A = null;
            k.Add(af);
            SYS ai = new SYS();
            ai.u = "bigint";
            ai.Q = 12; // Types.BIGINT;
            ai.T = 19;
            ai.N = "bigint";
            ai.s = null;
            ai.c = "BIGINT";
            ai.l = true;
            ai.S = true;
            ai.E = null;
            ai.A = null;
            k.Add(ai);
            SYS ak = new SYS();
            ak.u = "integer";
            ak.Q = 11; // Types.INTEGER;
            ak.T = 10;
            ak.N = "integer";
            ak.s = null;
            ak.c = "INTEGER";
            ak.l = true;
            ak.S = true;
            ak.E = null;
            ak.A = null;
            k.Add(ak);
            SYS am = new SYS();
            am.u = "smallint";
            am.Q = 10; // Types.SMALLINT;
            am.T = 5;
            am.N = "smallint";
            am.s = null;
            am.c = "SMALLINT";
            am.l = true;
            am.S = true;
            am.E = null;
            am.A = null;
            k.Add(am);
            SYS ap = new SYS();
            ap.u = "float";
            ap.Q = 15; // Types.REAL;
            ap.T = 24;
            ap.N = "float({0})";
            ap.s = "precision";
            ap.c = "FLOAT";
            ap.l = true;
            ap.S = true;
            ap.E = null;
            ap.A = null;
            k.Add(ap);
            // This second "float" entry has code 8, T 53 and no parameter, while the one before it
            // has code 15 and takes a precision, with T 24.
            SYS aq = new SYS();
            aq.u = "float";
            aq.Q = 8; // Types.DOUBLE;
            aq.T = 53;
            aq.N = "float";
            aq.s = null;
            aq.c = "DOUBLE";
            aq.l = true;
            aq.S = true;
            aq.E = null;
            aq.A = null;
            k.Add(aq);
            SYS aw = new SYS();
            // decimal is the only entry with S false, and the only one with E "38" and A "0" set
            // alongside its "precision, scale" pattern.
            aw.u = "decimal";
            aw.Q = 7; // Types.NUMERIC;
            aw.T = 38;
            aw.N = "decimal({0}, {1})";
            aw.s = "precision, scale";
            aw.c = "DECIMAL";
            aw.l = true;
            aw.S = false;
            aw.E = "38";
            aw.A = "0";
            k.Add(aw);
            SYS ax = new SYS();
            ax.u = "date";
            ax.Q = 5; // Types.DATE;
            ax.T = 3;
            ax.N = "date";
            ax.s = null;
            ax.c = "DATE";
            ax.l = true;
            ax.S = true;
            ax.E = null;
            ax.A = null;
            k.Add(ax);
            SYS ay = new SYS();
            ay.u = "time";
            ay.Q = 17; // Types.TIME;
            ay.T = 5;
            ay.N = "time";
            ay.s = null;
            ay.c = "TIME";
            ay.l = true;
            ay.S = true;
            ay.E = null;
            ay.A = null;
            k.Add(ay);
            SYS az = new SYS();
            az.u = "timestamp";
            az.Q = 6; // Types.TIMESTAMP;
            az.T = 8;
            az.N = "timestamp";
            az.s = null;
            az.c = "TIMESTAMP";
            az.l = true;
            az.S = true;
            az.E = null;
            az.A = null;
            k.Add(az);
            ICl bc = k;
            return bc;
        }

        /// <summary>
        /// Reads the target p's columns through LO, collecting every name from x() and the
        /// positions of the columns for which Svh.q(column, s) holds, then passes both, with hN of
        /// p and k, to duy.Lf. Example: columns id, name and val with only id matching give names
        /// [id, name, val] and positions [0].
        /// </summary>
        private String l(etK k, etK p, Cah s)
        {
            CSe[] ac = LO(p.u(), p.n(), p.D());
            eKe<String> af = new eKe<String>();
            eKe<int> ai = new eKe<int>();
            for (int ak = 0; ak < ac.Length; ak++)
            {
                CSe ap = ac[ak];
                af.Add(ap.x());
                if (Svh.q(ap, s))
                {
                    ai.Add(ak);
                }
            }
            int[] aq = new int[ai.Gs()];
            for (int ak = 0; ak < aq.Length; ak++)
            {
                aq[ak] = ai.GL(ak);
            }

            String aw = duy.Lf(hN(p), hN(k), af, aq);
            return aw;
        }

        /// <summary>
        /// Both parts use the target p's column list. The UPDATE runs first and refreshes the p
        /// rows that match k on the key columns; the INSERT then adds the k rows whose keys are not
        /// yet in p, so it already sees the updated table.
        /// </summary>
        private String V(etK k, etK p, Cah s)
        {
            CSe[] ac = LO(p.u(), p.n(), p.D());
            string af = this.F(ac, k, p, s);
            string ai = this.l(ac, k, p, s);
            String ak = af + ai;
            return ak;
        }

        /// <summary>
        /// Every column is set from B, key columns included, and the WHERE compares A and B on each
        /// column for which Svh.q holds, joined by AND. Example: columns id and v with id as key
        /// give UPDATE t AS A SET id=B.id,v=B.v FROM src AS B WHERE A.id=B.id; with names passing
        /// through V.
        /// </summary>
        private String F(CSe[] k, etK p, etK s, Cah ac)
        {
            ICu af = new ICu();
            ICu ai = new ICu();
            af.sw("UPDATE ").sw(hN(s)).sw(" AS A");
            af.sw(" SET ");
            for (int am = 0; am < k.Length; am++)
            {
                CSe ap = k[am];
                String aq = ap.x();
                if (am != 0)
                {
                    af.sw(",");
                }
                af.sw(V(aq)).sw("=").sw("B.").sw(V(aq));
                if (Svh.q(ap, ac))
                {
                    if (ai.A() > 0)
                    {
                        ai.sw(" AND ");
                    }
                    ai.sw("A.").sw(V(aq)).sw("=");
                    ai.sw("B.").sw(V(aq));
                }
            }
            af.sw(" FROM ").sw(hN(p)).sw(" AS B");
            af.sw(" WHERE ").sw(ai.ToString()).sw(";");
            String aw = af.ToString();
            return aw;
        }

        /// <summary>
        /// Each key column gets its own NOT IN test against the target, joined by AND. Example:
        /// columns id and v with id as key give INSERT INTO t (id,v) SELECT id,v FROM src WHERE id
        /// NOT IN (SELECT id FROM t).
        /// </summary>
        private String l(CSe[] k,
            etK p, etK s, Cah ac)
        {
            ICu af = new ICu();
            ICu ai = new ICu();
            ICu ak = new ICu();
            af.sw("INSERT INTO ").sw(hN(s));
            af.sw(" (");
            ai.sw("SELECT ");
            for (int ap = 0; ap < k.Length; ap++)
            {
                CSe aq = k[ap];
                String aw = aq.x();
                if (ap != 0)
                {
                    af.sw(",");
                    ai.sw(",");
                }
                af.sw(V(aw));
                ai.sw(V(aw));
                if (Svh.q(aq, ac))
                {
                    if (ak.A() > 0)
                    {
                        ak.sw(" AND ");
                    }
                    ak.sw(V(aw)).sw(" NOT IN ");
                    ak.sw(" (SELECT ").sw(V(aw))
                        .sw(" FROM ").sw(hN(s)).sw(")");
                }
            }
            ai.sw(" FROM ").sw(hN(p));
            ai.sw(" WHERE ").sw(ak.ToString());
            af.sw(") ");
            af.sw(ai.ToString());
            String ax = af.ToString();
            return ax;
        }
    }
}
