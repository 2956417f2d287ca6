/*
 * Copies connection settings into a settings object and builds query text and endpoint addresses
 * from them. Mrb.n(MLN) fills its field m from item.OO(), runs MGL.z on it and then MrF.M, which
 * adds values from the "_connection" object of the item's "language.service". The query and URL
 * builders read m afterwards, so that call must come first. Static helpers cover backtick quoting,
 * DISTINCT rewriting and index lookup, and Mrx forwards its two overrides to an MrN instance.
 */
namespace taldeza
{
    class MrF
    {
        /// <summary>
        /// Each optional property goes to settings.Qk under a lowercase key only when MGL.Tg
        /// returns false for it. The exceptions are connectionobject, which is copied
        /// unconditionally, and Password, which keeps its capital P. MGL.sZ runs after every copy.
        /// </summary>
        public static void M(MLN item, MIt settings)
        {
            MWq languageService = (MWq)item.OX("language.service");
            MIt connection = languageService.OO("_connection");
            settings.Qk("connectionobject", connection.YN("connectionobject"));
            if (!MGL.Tg(connection.YN("Server")))
            {
                settings.Qk("server", connection.YN("Server"));
            }
            if (!MGL.Tg(connection.YN("PageSize")))
            {
                settings.Qk("pagesize", connection.YN("PageSize"));
            }
            if (!MGL.Tg(connection.YN("RowScanDepth")))
            {
                settings.Qk("rowscandepth", connection.YN("RowScanDepth"));
            }
            if (!MGL.Tg(connection.YN("DetectDataTypes")))
            {
                settings.Qk("detectdatatypes", connection.YN("DetectDataTypes"));
            }
            if (!MGL.Tg(connection.YN(X150v.Tb150v)))
            {
                settings.Qk("querypassthrough", connection.YN(X150v.Tb150v));
            }
            if (!MGL.Tg(connection.YN("FlattenArrays")))
            {
                settings.Qk("flattenarrays", connection.YN("FlattenArrays"));
            }
            if (!MGL.Tg(connection.YN("FlattenObjects")))
            {
                settings.Qk("flattenobjects", connection.YN("FlattenObjects"));
            }
            if (!MGL.Tg(connection.YN("User")))
            {
                settings.Qk("user", connection.YN("User"));
            }
            if (!MGL.Tg(connection.YN("Password")))
            {
                settings.Qk("Password", connection.YN("Password"));
            }
            MGL.sZ(settings, connection);
        }
    }

    class Mrb
    {
        public void n(MLN item)
        {
            m = item.OO();
            MGL.z(item.Ok(), m, false);
            MrF.M(item, m);
        }

        public string t(string table, string action)
        {
            string query = n(table, action, -1, -1);
            return query;
        }

        public string n(string table, string action, int limit, int offset)
        {
            string query = "";
            MWq languageService = (MWq)this.w.OX("language.service");
            MIt connection = languageService.OO("_connection");
            MIt queryInfo = languageService.OO("_query");
            if (MyN.K(action, ListColumnsAction))
            {
                // A RowScanDepth of zero or less drops the LIMIT clause. With depth 50 and table
                // users, the template slots receive users, an empty string and " LIMIT 50".
                int rowScanDepth = MGL.I(this.m.YN("RowScanDepth"), 100);
                string limitClause = rowScanDepth > 0 ? " LIMIT " + rowScanDepth : "";
                query = MGL.sU(SelectTemplate, new string[] { table, "", limitClause });
            }
            else if (MyN.K(action, SelectAction))
            {
                query = queryInfo.YN(MrN.X);
                // The caller's limit is applied unless the stored limit, read through MGL.Tk, is
                // no larger than it, or the connection's _DISTINCT flag is set. Limit 100 with
                // offset 20 appends " LIMIT 100 OFFSET 20"; an offset of -1 drops the OFFSET part.
                if (!(!MGL.Tg(queryInfo.YN("limit")) && MGL.Tk(queryInfo.YN("limit")) <= limit || MGL.b(connection.YN("_DISTINCT"), false)))
                {
                    // Only the first, case-sensitive LIMIT marks the cut passed to MyN.F, so the
                    // new clause does not sit beside an old one.
                    if (query.IndexOf("LIMIT") > -1)
                    {
                        query = MyN.F(query, 0, query.IndexOf("LIMIT"));
                    }
                    query += " LIMIT " + limit + (offset > -1 ? " OFFSET " + offset : "");
                }
            }
            return query;
        }

        public string G(string table, string action)
        {
            string url = this.d(table, action, "");
            return url;
        }

        /// <summary>
        /// ListTables needs table to satisfy MGL.Tg and Query needs it not to. The Doc part is
        /// appended separately, built from the URL key rather than server, so URL value base, table
        /// beer and document abc give base/beer/abc. Other combinations return an empty string.
        /// </summary>
        public string d(string table, string action, string document)
        {
            string url = "";
            if (MGL.Tg(table) && MyN.K(action, ListTablesAction))
            {
                url += this.m.YN("server") + ":8091/pools/default/buckets";
            }
            else if (!MGL.Tg(table))
            {
                if (MyN.K(action, QueryAction))
                {
                    url += this.m.YN("server") + ":8093/query";
                }
            }
            if (!MGL.Tg(document) && MyN.K(action, DocAction))
            {
                url += this.m.YN("URL") + "/" + table + "/" + document;
            }
            return url;
        }

        /// <summary>
        /// Pieces containing _DISTINCT are rewritten, so COUNT_DISTINCT x becomes COUNT(DISTINCT
        /// x). A comma is added only once the result is non-empty, so empty leading pieces add
        /// nothing.
        /// </summary>
        public static string d(string columns)
        {
            string result = "";
            string column;
            string[] parts = MGL.h(columns, false, ',');
            for (int i = 0; i < parts.Length; i++)
            {
                column = parts[i];
                if (!result.Equals(""))
                {
                    result += ",";
                }
                if (column.IndexOf("_DISTINCT") > -1)
                {
                    result += column.Replace("_DISTINCT", "(DISTINCT") + ")";
                }
                else
                {
                    result += column;
                }
            }
            return result;
        }

        public static string I(string name)
        {
            string quoted = U(name, null);
            return quoted;
        }

        /// <summary>
        /// Every underscore becomes a `.` boundary, so db_orders gives `db`.`orders`. With a
        /// suffix, only the MyN.F prefix ending at the suffix's first position is converted, and
        /// the suffix stays unconverted inside the closing backtick.
        /// </summary>
        public static string U(string name, string suffix)
        {
            if (suffix != null)
            {
                string prefix = MyN.F(name, 0, name.IndexOf(suffix));
                return "`" + prefix.Replace("_", "`.`") + suffix + "`";
            }
            else
            {
                return "`" + name.Replace("_", "`.`") + "`";
            }
        }

        /// <summary>
        /// Returns the first matching index or -1. With caseSensitive false both sides go through
        /// ToLower, so searching Id, Name for name gives 1.
        /// </summary>
        public static int l(string[] values, string value, bool caseSensitive)
        {
            for (int i = 0; i < values.Length; i++)
            {
                string candidate = caseSensitive ? values[i] : values[i].ToLower();
                string target = caseSensitive ? value : value.ToLower();
                if (candidate.Equals(target))
                {
                    return i;
                }
            }
            return -1;
        }

        protected internal MyM cfi = new MyM();
        protected internal MLN w = null;
        /// <summary>
        /// Assigned by n(MLN); read for RowScanDepth, server and URL.
        /// </summary>
        protected internal MIt m = null;

        private static string ListTablesAction = "ListTables";
        private static string ListColumnsAction = "ListColumns";
        private static string QueryAction = "N1QLQuery";
        private static string DocAction = "Doc";
        private static string SelectAction = "Select";
        private static string SelectTemplate = "SELECT * FROM `{0}`{1}{2}";
        private static string TableInfoAction = "TableInfo";
    }

    class Mrx : rN
    {
        public override Myo<string> QT()
        {
            Myo<string> names = inner.QT();
            return names;
        }

        public override string aa(string name, US context)
        {
            string value = inner.aa(name, context);
            return value;
        }

        private MrN inner = new MrN();
    }
}
