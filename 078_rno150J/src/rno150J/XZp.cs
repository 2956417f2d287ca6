/*
 * Answers MySQL-style SQL statements that have already been parsed into statement objects, and
 * serves as the base for classes that supply the real data through the abstract members. G takes a
 * query and hands its statement and text to K, which picks an Execute or Show method by the
 * statement's runtime type. Those methods either build result sets themselves from built-in
 * tables, variable sets and the property bag, or call the abstract methods and wrap what they
 * return. All of them share the owner in h and the property bag in clb, so v must run before any
 * statement. Failures are raised as XSF exceptions with a numeric code, except that G turns code 4
 * into a syntax-error result.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Web;
using System.Security;
using System.Management;
using Microsoft.VisualBasic;

namespace rno150J
{
    /// <summary>
    /// Keeps no state beyond h and clb. Subclasses implement the listing and modifying methods
    /// below, and may override b, i, m and D to support GRANT, CREATE USER, DROP USER and other
    /// account statements.
    /// </summary>
    internal abstract class XZp
    {

        /// <summary>
        /// Owner given to v; none of the methods in this class read it.
        /// </summary>
        protected internal XMM h;
        /// <summary>
        /// Property bag given to v. It supplies the database names through r, the current catalog
        /// name through f, and the session and global variable sets, so handlers depend on it being
        /// non-null.
        /// </summary>
        protected internal XZM clb;

        public abstract object tL(string name, string text, int flags);


        // Subclasses implement these methods for the parsed statements
        // and return the result rows.

        // Lists the tables.
        protected internal abstract XAZ eP(MG pattern, string name);
        // Lists further table entries.
        protected internal abstract XAZ RL(MG pattern);
        // Lists entries of a table.
        protected internal abstract XAZ eY(string tableName, MG pattern);
        // Lists entries of a table.
        protected internal abstract XAZ ed(string tableName, MG pattern);
        // Lists the columns of a table.
        protected internal abstract XAZ eO(string tableName, MG pattern);
        // UPDATE
        protected internal abstract object[] J(string sql, XZO statement, XFU<HK> parameters, int options);
        // INSERT
        protected internal abstract object[] tC(string sql, XZi statement, int options);
        // DELETE
        protected internal abstract int tV(string sql, XZT statement, XFU<HK> parameters);
        // USE
        protected internal abstract int tR(string sql, XZb statement, XFU<HK> parameters);
        // RENAME TABLE
        protected internal abstract int tM(string sql, XZU statement, XFU<HK> parameters);
        // SHOW CHARACTER SET
        protected internal abstract XAZ RC(MG pattern);
        // SHOW COLLATION
        protected internal abstract XAZ RV(MG pattern);

        // Initialize instance variables
        public virtual void v(XMM owner, XZM properties)
        {
            // Rejects a null bag up front, because nearly every handler reads clb and would
            // otherwise fail later with a NullReferenceException inside a handler.
            if (properties == null)
            {
                throw new XSF(-1, XSY.p("The property bag cannot be null."));
            }
            h = owner;
            clb = properties;
        }

        public object G(XZA query, int options)
        {
            // The text is read before the try so the syntax-error message can quote it.
            string sql = query.Q();
            try
            {
                YY statement = query.N;
                // No parameters are passed, so the abstract methods receive null parameters on
                // this path.
                return K(statement, query.Q(), null, options);
            }
            catch (XSF e)
            {
                // Code 4 is raised here for a null SQL text and for unsupported SHOW statements.
                // Instead of rethrowing it, G returns what XSR.D.b builds from a message naming
                // XSA.b and the SQL text, while every other XSF is rethrown as code 2.
                if (e.j() == 4)
                {
                    XSR handler = XSR.D;
                    return handler.b(XSY.p("There is an error in the SQL syntax; check the manual that corresponds to your '{0}' for the right syntax for SQL '{1}'", new object[] { XSA.b, sql }));
                }
                throw new XSF(2, XTv.c(e));
            }
        }

        public object H(string sql, XZD statement)
        {
            // Routes account statements by the kind string from w. The match is exact, so a kind
            // in another letter case or with extra spaces falls to the else branch.
            string kind = statement.w();
            object result;

            // CREATE USER
            if ("CREATE USER".Equals(kind))
            {
                // By default i, b and m all throw code 2, so these three kinds fail unless a
                // subclass overrides the matching method.
                result = i(sql, statement);
                // DROP USER
            }
            else if ("DROP USER".Equals(kind))
            {
                result = m(sql, statement);
                // GRANT
            }
            else if ("GRANT".Equals(kind))
            {
                result = b(sql, statement);
            }
            else
            {
                // Any other kind yields an empty XSl without calling a handler.
                result = new XSl();
            }
            return result;
        }

        /// <summary>
        /// Builds the rows for SHOW DATABASES, one per name from the property bag.
        /// </summary>
        protected internal virtual XAZ S()
        {
            XAZ list = new XAZ();
            string[] names = clb.r();

            int i = 0;
            // A null array from clb.r() ends the loop at once and gives an empty list.
            while (names != null && i < names.Length)
            {
                string name = names[i];
                if (name != null)
                {
                    // Names are trimmed and blank ones are skipped; for example [" db1 ", "",
                    // null] gives one row with Database = "db1".
                    name = name.Trim();
                    if (name.Length > 0)
                    {
                        XCW row = new XSO();
                        try
                        {
                            row.en("Database", name);
                            list.Add(row);
                        }
                        catch (XeW e)
                        {
                            // Failures while filling a row are rethrown as code 1.
                            throw new XSF(1, XTv.c(e));
                        }
                    }
                }
                i++;
            }
            return list;
        }

        /// <summary>
        /// Builds the rows for SHOW TABLE STATUS: each table from eP becomes a row with its name
        /// and the fixed ENGINE and COMMENT values.
        /// </summary>
        protected internal virtual XAZ H(MG pattern)
        {
            XAZ tables = eP(pattern, null);
            XAZ list = new XAZ();
            for (int i = 0; i < tables.c(); i++)
            {
                XCW table = (XCW)tables.K(i);
                XCW row = new XSO();
                try
                {
                    row.en("NAME", table.LP("TableName"));
                    row.en("ENGINE", "InnoDB");
                    row.en("COMMENT", "");
                    // The pattern is checked again against each table's TableName, so the list
                    // stays filtered even if eP ignored the pattern. Rows that fail the check are
                    // dropped.
                    if (XZY.X(pattern, table, "TableName"))
                    {
                        list.Add(row);
                    }
                }
                catch (XeW e)
                {
                    throw new XSF(2, XTv.c(e));
                }
            }
            return list;
        }

        /// <summary>
        /// Builds VARIABLE_NAME/VALUE rows for the session or global set chosen by scope.
        /// </summary>
        protected internal virtual XAZ l(string scope, MG pattern)
        {
            pWJ variables = GetVariables(scope);
            string[] allNames = variables.E();
            XAZ names = new XAZ();
            // XZY.S fills names with the variable names that match the pattern.
            XZY.S(allNames, pattern, names);

            XAZ list = new XAZ();
            for (int i = 0; i < names.c(); i++)
            {
                string name = (string)names.K(i);
                string value = variables.p(name);
                // Names whose value is null are left out rather than shown with an empty value.
                if (value != null)
                {
                    XCW row;
                    try
                    {
                        row = new XSO();
                        row.en("VARIABLE_NAME", name);
                        row.en("VALUE", value);
                        list.Add(row);
                    }
                    catch (XeW e)
                    {
                        throw new XSF(1, XTv.c(e));
                    }
                }
            }

            return list;
        }

        // Builds the CREATE TABLE statement of a table.
        protected internal virtual XCW b(string tableName)
        {
            XSO result = new XSO();

            // With no pattern, eO is asked for the table's columns. Each column row must carry
            // FIELD, TYPE, COLUMNSIZE, KEY and NULL.
            XAZ columns = eO(tableName, null);

            XOW sql = new XOW();
            sql.CB("CREATE TABLE `").CB(tableName).CB("` (");

            // Columns of the primary key.
            XOW primaryKey = new XOW();

            string newLine = "\n";
            string indent = "  ";

            for (int i = 0; i < columns.c(); i++)
            {
                XCW column = (XCW)columns.K(i);
                try
                {
                    string field = column.LP("FIELD"); // e.g. ProductID
                    string type = column.LP("TYPE"); // e.g. Currency
                    int size = XUG.p(column.LP("COLUMNSIZE"), 0); // ColumnSize
                    string key = column.LP("KEY"); // "", "PRI"
                    // Any KEY containing PRI marks the column as part of the primary key. Several
                    // such columns are joined in column order with ", ".
                    bool isPrimary = key.IndexOf("PRI") > -1;
                    if (isPrimary && size > 255) size = 255;

                    // A NULL entry that XUG.Ce reads as true leaves the column nullable. A false
                    // reading, and the false default, add NOT NULL.
                    string nullable = XUG.Ce(column.LP("NULL"), false) ? "" : "NOT NULL";
                    string extra = "";

                    // Every column after the first is preceded by a comma, so the list has no
                    // trailing comma.
                    if (i > 0)
                        sql.CB(",");

                    sql.CB(newLine).CB(indent).CB("`").CB(field).CB("`");

                    sql.CB(" ").CB(type);
                    if (nullable != "")
                        sql.CB(" ").CB(nullable);
                    if (extra != "")
                        sql.CB(" ").CB(extra);

                    if (isPrimary && primaryKey.j() > 0)
                        primaryKey.CB(", ");

                    if (isPrimary)
                        primaryKey.CB("`").CB(field).CB("`");

                }
                catch (XeW e)
                {
                    throw new XSF(1, XTv.c(e));
                }
            }

            // For columns ID (INT, PRI, not null) and Name (VARCHAR, nullable) in table t, the
            // result is "CREATE TABLE `t` (\n  `ID` INT NOT NULL,\n  `Name` VARCHAR, \n  PRIMARY
            // KEY(`ID`)\n)  DEFAULT CHARSET=utf8".
            if (primaryKey.j() > 0)
                sql.CB(", ").CB(newLine).CB(indent)
                .CB("PRIMARY KEY(").CB(primaryKey.ToString()).CB(")");

            sql.CB(newLine).CB(")  DEFAULT CHARSET=utf8");

            try
            {
                result.en("CREATE_TABLE", sql.ToString());
            }
            catch (XeW e)
            {
                throw new XSF(1, XTv.c(e));
            }
            return result;
        }

        /// <summary>
        /// GRANT handler called by H(string, XZD). Like i and m, it throws code 2 unless a subclass
        /// overrides it.
        /// </summary>
        protected internal virtual object b(string sql, XZD statement)
        {
            throw new XSF(2,
                XSY.p("The SQL statement '{0}' is not supported.", new object[] { sql }));
        }

        /// <summary>
        /// CREATE USER handler called by H(string, XZD).
        /// </summary>
        protected internal virtual object i(string sql, XZD statement)
        {
            throw new XSF(2,
                XSY.p("The SQL statement '{0}' is not supported.", new object[] { sql }));
        }

        /// <summary>
        /// DROP USER handler called by H(string, XZD).
        /// </summary>
        protected internal virtual object m(string sql, XZD statement)
        {
            throw new XSF(2,
                XSY.p("The SQL statement '{0}' is not supported.", new object[] { sql }));
        }

        // UPDATE
        private XST ExecuteUpdate(string sql, XZO statement, XFU<HK> parameters, int options)
        {
            // An XZO whose j() is true and whose h is recognised by XSS.c is answered by
            // SelectFunction, without calling J.
            if (statement != null && statement.j() && XSS.c(statement.h))
            {
                return SelectFunction(statement.h);
            }

            // J must return three items: the catalog name, the column array, and the rows as
            // either He or XAZ.
            object[] result = J(sql, statement, parameters, options);
            try
            {
                string catalog = (string)result[0];
                XSi[] columns = (XSi[])result[1];
                if (result[2] is He)
                {
                    He rows = (He)result[2];
                    return new XST(catalog, columns, rows);
                }
                else
                {
                    XAZ rows = (XAZ)result[2];
                    return new XST(catalog, columns, rows);
                }
            }
            catch (System.Exception e)
            {
                // Any cast or index failure, such as a too-short result array, is rethrown as code
                // 2.
                throw new XSF(2, XTv.c(e));
            }
        }

        // DELETE
        private object ExecuteDelete(string sql, XZT statement, XFU<HK> parameters)
        {
            // A null text is rejected with code 4, which G turns into a syntax-error result.
            if (sql == null)
            {
                throw new XSF(4, XSY.p("The SQL text cannot be null."));
            }
            int count = tV(sql, statement, parameters);
            // The count from tV becomes the first argument of the XSl result; the remaining
            // arguments are fixed at 0, 0 and an empty string.
            object result = new XSl(count, 0, 0, "");
            return result;
        }

        private object ExecuteUse(string sql, XZb statement, XFU<HK> parameters)
        {
            if (sql == null)
            {
                throw new XSF(4, XSY.p("The SQL text cannot be null."));
            }
            // Same shape as ExecuteDelete, with the count taken from tR.
            int count = tR(sql, statement, parameters);
            object result = new XSl(count, 0, 0, "");
            return result;
        }

        private object ExecuteRename(string sql, XZU statement, XFU<HK> parameters)
        {
            if (sql == null)
            {
                throw new XSF(4, XSY.p("The SQL text cannot be null."));
            }
            // Same shape as ExecuteDelete, with the count taken from tM.
            int count = tM(sql, statement, parameters);
            object result = new XSl(count, 0, 0, "");
            return result;
        }

        // Each SHOW statement is answered from the information schema.
        private XST ExecuteShow(XZN statement, string sql)
        {
            // The number from j() selects the handler. An unknown number, or case 31 with a scope
            // other than SESSION, ends at the code 4 error below.
            switch (statement.j())
            {
                case 2:
                    return ShowBuiltInCharacterSets(statement.o);
                case 3:
                    return ShowBuiltInCollations(statement.o);
                case 4:
                    return ShowColumns(statement.S(), statement.O, statement.o);
                case 8:
                    return ShowCreateTable(statement.O);
                case 10:
                    return ShowDatabases();
                case 15:
                    return ShowCollations(statement.o);
                case 17:
                    return ShowTableInfo(statement.O, statement.o);
                case 25:
                    return ShowCharacterSets(statement.o);
                case 31:
                    // For any scope other than SESSION, the case breaks out and the statement is
                    // reported as unsupported.
                    if (XUG.CX("SESSION", statement.S()))
                    {
                        return ShowSessionInfo(statement.o);
                    }
                    break;
                case 32:
                    // RR() is passed as the scope and S() as the modifier, the order both
                    // ShowTableStatus and ShowTables expect.
                    return ShowTableStatus(statement.RR(), statement.S(), statement.o);
                case 33:
                    return ShowTables(statement.RR(), statement.S(), statement.o);
                case 34:
                    return ShowTableExtraInfo(statement.O, statement.o);
                case 35:
                    return ShowVariables(statement.S(), statement.o);
                case 36:
                    return ShowGrants();
            }
            throw new XSF(4,
                XSY.p("The SQL statement '{0}' is not supported.", new object[] { sql }));
        }

        // INSERT
        private object ExecuteInsert(XZi statement, int options)
        {
            // The SQL text handed to tC comes from the statement's own j(), not from the text
            // given to K.
            object[] result = tC(statement.j(), statement, options);
            try
            {
                string catalog = (string)result[0];
                XSi[] columns = (XSi[])result[1];
                // An empty column array returns an empty XSl, and result[2] is never read.
                if (columns.Length == 0)
                {
                    return new XSl();

                }
                else
                {
                    XAZ rows = (XAZ)result[2];
                    return new XST(catalog, columns, rows);
                }
            }
            catch (System.Exception e)
            {
                // Cast or index failures on the result array are rethrown as code 2.
                throw new XSF(2, XTv.c(e));
            }
        }

        private object ExecuteDescribe(XZl statement, int options)
        {
            try
            {
                // DESCRIBE is answered like SHOW COLUMNS without FULL, because the modifier passed
                // is null.
                return ShowColumns(null, statement.O, statement.o);
            }
            catch (System.Exception e)
            {
                throw new XSF(2, XTv.c(e));
            }
        }



        // set a session variable.
        private object ExecuteSet(XZK statement)
        {
            // Assignments are applied in order, so if a later one throws, the earlier ones have
            // already taken effect.
            for (int i = 0; i < statement.b(); i++)
            {

                string scope = statement.i(i);
                string name = statement.l(i);
                string value = statement.A(i);
                // The variable set is chosen per assignment, so one statement can change both
                // session and global variables.
                pWJ variables = GetVariables(scope);

                // User variables go into the session set, because GetVariables only switches for
                // GLOBAL. They are stored without checking that the name already exists.
                if (scope == "@")
                {
                    // user variable
                    variables.i(name, value);
                }
                else if (XFY.i(name, "NAMES"))
                {
                    // SET NAMES charset_name [COLLATE collation_name]
                    string[] parts = XFY.u(value, ".");
                    string charset = "", collation = "";
                    // The value is split on dots: "utf8" gives charset utf8; "utf8.utf8_bin" gives
                    // charset utf8 and collation utf8_bin; three or more parts leave the charset
                    // empty.
                    if (parts.Length == 1)
                    {
                        charset = parts[0];
                    }
                    else if (parts.Length == 2)
                    {
                        charset = parts[0];
                        collation = parts[1];
                    }
                    // F, A and S all receive the charset.
                    variables.i(pWJ.F, charset);
                    variables.i(pWJ.A, charset);
                    variables.i(pWJ.S, charset);
                }
                else if (XFY.i(name, "CHARACTER SET"))
                {
                    // SET CHARACTER SET charset_name
                    string charset = value;
                    variables.i(pWJ.F, charset);
                    variables.i(pWJ.A, charset);
                    // Unlike the NAMES branch, S is set to utf8 here instead of the given charset.
                    variables.i(pWJ.S, "utf8");
                }
                else if (XFY.i(name, "TRANSACTION"))
                {
                }
                else if (variables.u(name))
                {

                    // Replace old value with new value.
                    variables.i(name, value);

                }
                else
                {
                    // Any other name must already exist in the chosen set; an unknown name throws
                    // code 2.
                    throw new XSF(2, XSY.p("The variable '{0}' cannot be found.", new object[] { name }));
                }

            }

            return new XSl();
        }


        private XST SelectVariable(string scope, string name)
        {
            // The column layout comes from the name alone, so it is the same whether or not a
            // value is found.
            XSi[] columns = pWX.l(name);
            pWJ variables = GetVariables(scope);
            string value = variables.p(name);
            // A null value gives a result that has the columns but no row.
            if (value != null)
            {
                XCW row;
                try
                {
                    row = new XSO();
                    row.en(name, value);
                }
                catch (XeW e)
                {
                    throw new XSF(1, XTv.c(e));
                }
                return new XST("", columns, row);
            }
            else
            {
                return new XST("", columns);
            }
        }

        private XST SelectFunction(string name)
        {
            XSi[] columns;
            if (name == null)
            {
                // A null name is rejected with code 3 before any lookup.
                throw new XSF(3, XSY.p("The function name cannot be null."));
            }
            else if (XUG.CX(XSS.I, name))
            {
                // The name that matches XSS.I gets the fixed column set pWX.B; every other name
                // gets columns built from the name.
                columns = pWX.B;
            }
            else
            {
                columns = pWX.o(name);
            }

            // XSS.w computes the value from the name and the property bag. A null value gives an
            // empty result.
            string value = XSS.w(name, clb);

            if (value != null)
            {

                XCW row;
                try
                {
                    row = new XSO();
                    row.en(name, value);
                }
                catch (XeW e)
                {
                    throw new XSF(1, XTv.c(e));
                }
                return new XST("", columns, row);
            }
            else
            {
                return new XST("", columns);
            }
        }

        private XST ShowBuiltInCharacterSets(MG pattern)
        {
            XSi[] columns = pWX.K;
            // Names of all built-in character sets in XSe.e are collected so that XZY.S can filter
            // them by the pattern.
            string[] names = new string[XSe.e.Length];
            int i = 0;
            while (i < XSe.e.Length)
            {
                XSe charset = XSe.e[i];
                names[i] = charset.p();
                i++;
            }
            XAZ matches = new XAZ();
            XZY.S(names, pattern, matches);
            XAZ list = new XAZ();
            for (i = 0; i < matches.c(); i++)
            {
                string name = (string)matches.K(i);
                // Each match is looked up again by name, and names that XSe.D does not resolve are
                // skipped.
                XSe charset = XSe.D(name);
                if (charset != null)
                {
                    XCW row;
                    try
                    {
                        row = new XSO();
                        row.en("CHARSET", charset.p());
                        row.en("DESCRIPTION", charset.f());
                        // A missing default collation is shown as an empty string.
                        row.en("DEFAULT_COLLATION", charset.E() ?? "");
                        row.en("MAXLEN", "" + charset.w());
                        list.Add(row);
                    }
                    catch (XeW e)
                    {
                        throw new XSF(1, XTv.c(e));
                    }
                }
            }
            return new XST("INFORMATION_SCHEMA", columns, list);
        }

        private XST ShowBuiltInCollations(MG pattern)
        {
            XSi[] columns = pWX.X;
            // Collation names are collected from the same XSe.e table, one per entry.
            string[] names = new string[XSe.e.Length];
            int i = 0;
            while (i < XSe.e.Length)
            {
                XSe collation = XSe.e[i];
                names[i] = collation.E();
                i++;
            }
            XAZ matches = new XAZ();
            XZY.S(names, pattern, matches);
            XAZ list = new XAZ();
            for (i = 0; i < matches.c(); i++)
            {
                string name = (string)matches.K(i);
                // XSe.c resolves a matched collation name; unresolved names are skipped.
                XSe collation = XSe.c(name);
                if (collation != null)
                {
                    XCW row;
                    try
                    {
                        row = new XSO();
                        row.en("COLLATION", collation.E());
                        row.en("CHARSET", collation.p());
                        row.en("ID", "" + collation.K());
                        row.en("DEFAULT", collation.v() ? "Yes" : "No");
                        row.en("COMPILED", collation.G() ? "Yes" : "No");
                        row.en("SORTLEN", "" + collation.N());
                        list.Add(row);
                    }
                    catch (XeW e)
                    {
                        throw new XSF(1, XTv.c(e));
                    }
                }
            }
            return new XST("INFORMATION_SCHEMA", columns, list);
        }

        // Lists the columns of a table.
        private XST ShowColumns(string modifier, string tableName, MG pattern)
        {

            // FULL selects the wider column layout from pWX.c.
            bool full = modifier != null && XFY.i(modifier, "FULL");
            XSi[] columns = pWX.c(full);


            XAZ list = this.eO(tableName, pattern);
            // The catalog is clb.f(), unlike the built-in lists, which report INFORMATION_SCHEMA.
            XST result = new XST(clb.f(), columns, list);
            return result;
        }

        private XST ShowTableInfo(string tableName, MG pattern)
        {
            XSi[] columns = pWX.Q;

            // This method reads ed, while ShowTableExtraInfo reads eY; both use the pWX.Q columns.
            XAZ list = ed(tableName, pattern);

            XST result = new XST(clb.f(), columns, list);

            return result;
        }

        private XST ShowTableExtraInfo(string tableName, MG pattern)
        {
            XSi[] columns = pWX.Q;

            XAZ list = eY(tableName, pattern);

            XST result = new XST(clb.f(), columns, list);

            return result;
        }

        // The SHOW CHARACTER SET statement shows all available character sets.
        private XST ShowCharacterSets(MG pattern)
        {
            XSi[] columns = pWX.E;

            // The rows come from the subclass through RC, unlike ShowBuiltInCharacterSets, which
            // reads XSe.e.
            XAZ list = RC(pattern);

            XST result = new XST(clb.f(), columns, list);

            return result;
        }

        // The SHOW COLLATION statement displays collations supported by the server.
        private XST ShowCollations(MG pattern)
        {
            XSi[] columns = pWX.m;

            // The rows come from the subclass through RV, unlike ShowBuiltInCollations, which
            // reads XSe.e.
            XAZ list = RV(pattern);

            XST result = new XST(clb.f(), columns, list);

            return result;
        }

        // The SHOW DATABASES statement lists the databases.
        private XST ShowDatabases()
        {
            XSi[] columns = pWX.l("Database", "Database", "Database");

            // Rows come from S, one for each non-blank name in the property bag.
            XAZ list = this.S();

            XST result = new XST("INFORMATION_SCHEMA", columns, list);

            return result;
        }

        // The SHOW CREATE TABLE statement shows a CREATE TABLE statement 
        // that creates the given table.
        private XST ShowCreateTable(string tableName)
        {
            XSi[] columns = pWX.g;

            // A single row holding the text built by b.
            XCW row = this.b(tableName);

            XST result = new XST(clb.f(), columns, row);

            return result;
        }

        // The SHOW TABLES statement lists the tables.
        private XST ShowTables(string scope, string modifier, MG pattern)
        {
            // The column title follows the catalog name; for a catalog named shop it is
            // Tables_in_shop.
            string columnName = "Tables_in_" + clb.f();
            bool full = modifier != null && XFY.i(modifier, "FULL");

            XSi[] columns = pWX.Y(full, "TableName", columnName, columnName);

            XAZ list = eP(pattern, null);

            XAZ more = RL(pattern);
            // Entries from RL are appended after those from eP only when RL returns a non-empty
            // list, so a null from RL is allowed.
            if (more != null && more.c() > 0)
            {
                list.u(more);
            }

            XST result = new XST("INFORMATION_SCHEMA", columns, list);

            return result;
        }

        // The SHOW TABLE STATUS statement lists the tables with their engine.
        private XST ShowTableStatus(string scope, string modifier, MG pattern)
        {
            XSi[] columns = pWX.clm;

            // Rows come from H(MG), which filters each table again by the pattern.
            XAZ list = H(pattern);

            XST result = new XST("INFORMATION_SCHEMA", columns, list);

            return result;
        }

        // Lists the variables of the session or the global scope.
        private XST ShowVariables(string scope, MG pattern)
        {
            XSi[] columns = pWX.O;

            // Rows come from l, which drops variables whose value is null.
            XAZ list = l(scope, pattern);

            XST result = new XST("INFORMATION_SCHEMA", columns, list);

            return result;
        }

        // SHOW GRANTS
        private XST ShowGrants()
        {
            XSi[] columns = pWX.v;

            // The result has the grants columns but no rows.
            XST result = new XST("", columns, new XAZ());

            return result;
        }

        private XST ShowSessionInfo(MG pattern)
        {
            XSi[] columns = pWX.A;

            // The result has the session columns but no rows.
            XAZ list = new XAZ();

            XST result = new XST("INFORMATION_SCHEMA", columns, list);

            return result;
        }

        /// <summary>
        /// Dispatches on the statement's runtime type, and the first matching test wins. A
        /// statement of any other type, including null, gives an empty XSl.
        /// </summary>
        internal object K(YY statement, string sql, XFU<HK> parameters, int options)
        {
            if (statement is XZO)
            {
                return ExecuteUpdate(sql, (XZO)statement, parameters, options);
            }
            else if (statement is XZT)
            {
                return ExecuteDelete(sql, (XZT)statement, parameters);
            }
            else if (statement is XZb)
            {
                // USE
                return ExecuteUse(sql, (XZb)statement, parameters);
            }
            else if (statement is XZU)
            {
                // RENAME
                return ExecuteRename(sql, (XZU)statement, parameters);
            }
            else if (statement is XZN)
            {
                return ExecuteShow((XZN)statement, sql);
            }
            else if (statement is XZK)
            {
                return ExecuteSet((XZK)statement);
            }
            else if (statement is XZv)
            {
                XZv variable = (XZv)statement;
                // A variable select uses the statement's r() as the scope and c() as the name.
                return SelectVariable(variable.r(), variable.c());
            }
            else if (statement is XZD)
            {
                // Account statements go to D, not to H(string, XZD), and D returns an empty XSl
                // unless a subclass overrides it.
                return D((XZD)statement);
            }
            else if (statement is XZi)
            {
                return ExecuteInsert((XZi)statement, options);
            }
            else if (statement is XZl)
            {
                // DESCRIBE or EXPLAIN statement
                return ExecuteDescribe((XZl)statement, options);
            }
            else
            {
                return new XSl();
            }
        }

        protected internal virtual object D(XZD statement)
        {
            object result = new XSl();
            return result;
        }

        // Session variables, or global ones for the GLOBAL scope.
        private pWJ GetVariables(string scope)
        {
            // The session set is the default, also for a null scope and for the @ scope; only a
            // scope that XFY.i matches to GLOBAL switches to clb.y().
            pWJ variables = clb.E();

            if (scope != null && XFY.i(scope, "GLOBAL"))
            {
                variables = clb.y();
            }

            return variables;
        }

    }
}
