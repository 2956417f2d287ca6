using System;
namespace SelneVio.SQLite {
    /// <summary>
    /// Base class for all DML and DDL operation descs. This class provides helpers to
    /// translate common setting inputs such as 'paramvalue' and 'paramtype'.
    /// </summary>
    /// <scope>Sql</scope>
    internal abstract class sqlOp {
        /// <summary>
        /// Maps a type name to the numeric type code used by the concrete database; subclasses
        /// throw for names they do not support.
        /// </summary>
        protected internal abstract int getSqlType(int type, string t);
        /// <summary>
        /// Build an input that specifies the new type for each of the attributes that will be updated, inserted or queried
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="attribute">The allowed values of the input</param>
        /// <param name="type">The default type</param>
        protected internal string newType(string attribute, string type) {
            string rt;
            // The "newtype:*" name lets a caller set a type for any attribute through one declared
            // input.
            rt = "<input name=newtype:* desc='The data type of a specified attribute of the record.' values='" + attribute + "' default='" + type + "' />";
            return rt;
        }
        /// <summary>
        /// Build an input that specifies the rec type for each of the attributes that will be updated, inserted or queried
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="attribute">The allowed values of the input</param>
        /// <param name="type">The default type</param>
        protected internal string recType(string attribute, string type) {
            string rt;
            rt = "<input name=rectype:* desc='The data type of a specified attribute of the record.' values='" + attribute + "' default='" + type + "' />";
            return rt;
        }
        /// <summary>
        /// Build an input that specifies the type for each parameter that will be used in a given operation
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="attribute">The allowed values of the input</param>
        /// <param name="type">The default type</param>
        protected internal string getParamType(string attribute, string type) {
            string rt;
            // The "#" suffix marks an input that may repeat once per query parameter, read back in
            // order by getQueryInputs.
            rt = "<input name=paramtype# desc='The data type of a specified input or output parameter.' values='" + attribute + "' default='" + type + "' />";
            return rt;
        }
        /// <summary>
        /// Builds a namespace declaration that binds a prefix to the operation namespace
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="prefix">The namespace prefix</param>
        /// <param name="action">The type of sql action that is being performed</param>
        /// <param name="db">The supplied sql db name</param>
        protected internal string buildNS(string prefix, string action, string db) {
            string rt;
            // The namespace is built from the action and database name, with "v1" appended
            // directly to db.
            rt = "<ns prefix=" + prefix + " name=http://www.melmetro.com/ns?" + action + "/" + db + "v1/>";
            return rt;
        }
        /// <summary>
        /// Builds an output declaration for an attribute in a namespace
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="namespace">The prepend part of the output param</param>
        /// <param name="attribute">The attribute param</param>
        /// <param name="desc">The desc that belongs to the attribute param</param>
        protected internal string createOut(string @namespace, string attribute, string desc) {
            string rt;
            rt = "<output name='" + @namespace + ":" + attribute + "' desc='" + desc + "' />";
            return rt;
        }
        /// <summary>
        /// Declares a wildcard output covering every attribute in the namespace.
        /// </summary>
        protected internal string createOut(string @namespace, string desc) {
            string rt;
            rt = createOut(@namespace, "*", desc);
            return rt;
        }
        /// <summary>
        /// Gets the driver, conn, user and password inputs to provide flexible authentication.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="src">The set/qry prefix aka data source.</param>
        /// <param name="driver">The default driver</param>
        /// <param name="conn">A flag if the conn attribute is required</param>
        /// <param name="auth">A flag if the client cares about the user and pass attribute</param>
        protected internal string shareDbAuth(string src, string driver, bool conn, bool auth) {
            return shareDbAuth(src, driver, conn, auth, true);
        }
        /// <summary>
        /// When isDriverIncluded is false the driver input is left out entirely.
        /// </summary>
        protected internal string shareDbAuth(string src, string driver, bool conn, bool auth, bool isDriverIncluded) {
            string buf = isDriverIncluded ? "<input name='driver' source='sql_driver' desc='The JDBC driver class name. By default the Microsoft driver class name is used.' default='" + driver + "' required='false'/>" : "";
            string rtVal;
            // Conn attribute share any source attribute that will be add to this input, so that we can share the different dataflows connection attribute
            if (conn) {
                // The source attribute ties this input to the shared "src_conn" value so different
                // flows can share one connection setting.
                buf = buf + "<input name='conn' source='" + src + "_conn' desc='The connection string or database URL.' required='true'/>";
            } else {
                buf = buf + "<input name='conn' source='" + src + "_conn' desc='The connection string or database URL.' />";
            }
            if (auth) {
                // User and password are required but default to empty.
                buf = buf + "<input name='user' source='" + src + "_user' desc='The database username.' required='true' default=''/>";
                buf = buf + "<input name='password' source='" + src + "_password' desc='The database password.' required='true' default=''/>";
            }
            rtVal = buf;
            return rtVal;
        }
        /// <summary>
        /// A missing or empty value gives the default; any other text is parsed and is not checked
        /// here.
        /// </summary>
        protected internal long valueOf(rsb_session rs, string attribute, long defl) {
            string value;
            long rtVal;
            value = rs.getString(attribute);
            if (value != null && !value.Equals("")) {
                rtVal = rs_util.stringToLong(value);
            } else {
                rtVal = defl;
            }
            return rtVal;
        }
        protected internal int valueOf(rsb_session rs, string attribute, int defl) {
            string value;
            int rtVal;
            value = rs.getString(attribute);
            if (value != null && !value.Equals("")) {
                rtVal = rs_util.stringToInt(value);
            } else {
                rtVal = defl;
            }
            return rtVal;
        }
        /// <summary>
        /// Need to support a few properties when connecting to a database.
        /// database, provider or driver, conn, user and password.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The stateful query or set session.</param>
        /// <returns>The string of the named attribute.</returns>
        protected internal string getDatabase(rsb_session cs) {
            string database;
            database = str_util.toString(cs.getString("database"));
            return database;
        }
        /// <summary>
        /// A non-empty provider wins over driver.
        /// </summary>
        protected internal string getDriver(rsb_session cs) {
            string driver;
            if (!str_util.isEmpty(cs.getString("provider"))) {
                driver = str_util.toString(cs.getString("provider"));
            } else {
                driver = str_util.toString(cs.getString("driver"));
            }
            return driver;
        }
        protected internal string getConn(rsb_session cs) {
            string conn;
            conn = str_util.toString(cs.getString("conn"));
            return conn;
        }
        /// <summary>
        /// User, password, feed and bloboutpath are returned as read and may be null, unlike the
        /// values passed through str_util.
        /// </summary>
        protected internal string getUser(rsb_session cs) {
            string user;
            user = cs.getString("user");
            return user;
        }
        protected internal string getPassword(rsb_session cs) {
            string password;
            password = cs.getString("password");
            return password;
        }
        protected internal string getQuery(rsb_session cs) {
            string query;
            query = str_util.toString(cs.getString("query"));
            return query;
        }
        protected internal string getFeed(rsb_session cs) {
            string query;
            query = cs.getString("feed");
            return query;
        }
        protected internal string getBloboutpath(rsb_session cs) {
            string bloboutpath;
            bloboutpath = cs.getString("bloboutpath");
            return bloboutpath;
        }
        /// <summary>
        /// Split the supplied "sort" string into a String array (no whitespaces)
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <returns>sort split into a String array (no whitespaces)</returns>
        protected internal string[] getOrderBy(rsb_session cs) {
            string[] attrs;
            attrs = toArray(cs, "sort");
            return attrs;
        }
        /// <summary>
        /// Split the supplied "cols" string into a String array (no whitespaces)
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <returns>cols split into a String array (no whitespaces)</returns>
        protected internal string[] getColumns(rsb_session cs) {
            string[] attrs;
            attrs = toArray(cs, "cols");
            return attrs;
        }
        /// <summary>
        /// Return the supplied number of max rows.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <returns>the supplied number (default is -1, which means unlimited)</returns>
        protected internal long getMaxRows(rsb_session cs) {
            long rt;
            // -1 means no limit on rows.
            rt = valueOf(cs, "maxrows", -1L);
            return rt;
        }
        protected internal long getFromRow(rsb_session cs) {
            long rt;
            // Rows are counted from 0 unless fromrow says otherwise.
            rt = valueOf(cs, "fromrow", 0L);
            return rt;
        }
        /// <summary>
        /// Get the table name.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The sql session object.</param>
        /// <returns>The table in the query.</returns>
        protected internal string getTable(rsb_session cs) {
            string table;
            table = str_util.toString(cs.getString("table"));
            return table;
        }
        /// <summary>
        /// Reads the "returnrows" setting.
        /// yes -> 0
        /// no -> 1
        /// auto -> 2
        /// anything else or no setting -> -1
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <returns>The code of the setting</returns>
        protected internal int getSuppressMeta(rsb_session cs) {
            string meta;
            int rtn;
            meta = cs.getString("returnrows");
            if (meta != null) {
                // The comparison ignores case, so "YES" also gives 0.
                if (meta.ToLower().Equals("yes")) {
                    rtn = 0;
                } else if (meta.ToLower().Equals("no")) {
                    rtn = 1;
                } else if (meta.ToLower().Equals("auto")) {
                    rtn = 2;
                } else {
                    rtn = - 1;
                }
            } else {
                // no setting, use default
                rtn = - 1;
            }
            return rtn;
        }
        /// <summary>
        /// Return the supplied "newtype" attribute = type map.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <returns>the column=type map</returns>
        protected internal attr_map getTypeOverride(int type, rsb_session cs) {
            return getTypeInternal(type, "newtype", cs);
        }
        /// <summary>
        /// Return the supplied row attribute = type map. For example: ["col":"integer"]
        /// </summary>
        /// <param name="cs">The session</param>
        /// <returns>the column=type map</returns>
        protected internal attr_map getTypeReturned(int type, rsb_session cs) {
            return getTypeInternal(type, "rectype", cs);
        }
        /// <summary>
        /// Reads every attribute in the given namespace and converts its type name with getSqlType;
        /// an unsupported name throws from there.
        /// </summary>
        private attr_map getTypeInternal(int type, string attstype, rsb_session cs) {
            // Attributes 
            attr_map types = getSqlValues(cs, attstype, false);
            // Transform them before returning
            attr_map rt = new attr_map();
            // No attributes gives an empty map, never null.
            if (types != null) {
                attr_iterator names = types.iterator();
                while (names.hasNext()) {
                    string name = (string) names.next();
                    string value = (string) types.get(name);
                    int qType = getSqlType(type, value);
                    // Keys are lower-cased so later lookups by column name ignore case.
                    rt.put(name.ToLower(), qType);
                }
            }
            return rt;
        }
        /// <summary>
        /// Get the transaction timeout. The default is 60 seconds.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The sql session object.</param>
        /// <returns>The timeout in seconds.</returns>
        protected internal int getTimeout(rsb_session cs) {
            int rt;
            // The default timeout is 60 seconds.
            rt = valueOf(cs, "timeout", 60);
            return rt;
        }
        /// <summary>
        /// newcols
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The stateful query session.</param>
        protected internal attr_map getNewcols(rsb_session cs) {
            attr_map @var = getSqlValues(cs, "new", true);
            return @var;
        }
        /// <summary>
        /// Get all attributes that are in a "rec:" namespace.
        /// Attributes are stored as the key and value stored as its value.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The stateful query or set session.</param>
        protected internal attr_map getReccols(rsb_session cs) {
            attr_map @var = getSqlValues(cs, "rec", true);
            return @var;
        }
        /// <summary>
        /// Get all attributes that are in an "op:" namespace.
        /// Attributes are stored as the key and value stored as its value.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The stateful query or set session.</param>
        protected internal attr_map getOps(rsb_session cs) {
            attr_map @var = getSqlValues(cs, "op", true);
            return @var;
        }
        /// <summary>
        /// Get all attributes that are in the "map:" namespace.
        /// Attributes are stored as the key and value stored as its value.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The stateful query or set session.</param>
        protected internal attr_map getColmap(rsb_session cs) {
            attr_map @var = getSqlValues(cs, "map", true);
            return @var;
        }
        /// <summary>
        /// Get all attributes for that attribute namespace.
        /// Attributes are stored as the key and value stored as its value.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The stateful query or set session.</param>
        protected internal attr_map getSqlValues(rsb_session cs, string nmspace, bool lowercase) {
            attr_map results = null;
            // Names are matched as "namespace:*"; the prefix and colon are cut off, so "rec:Name"
            // becomes "Name".
            string[] attNamesList = cs.getVars().getNames(nmspace + ":*");
            // Returns null when nothing is found in the namespace, so callers must handle null.
            if (attNamesList != null && attNamesList.Length > 0) {
                results = new attr_map();
                for (int i = 0; attNamesList != null && i < attNamesList.Length; i++) {
                    string attName = attNamesList[i].Substring(nmspace.Length + 1);
                    string attValue = cs.getString(attNamesList[i]);
                    // With lowercase set, names and values pass through str_util and names are
                    // lower-cased; otherwise only names are lower-cased and values stay as read.
                    if (lowercase) {
                        results.put(str_util.toString(attName).ToLower(), str_util.toString(attValue));
                    } else {
                        results.put(attName.ToLower(), attValue);
                    }
                }
            }
            return results;
        }
        /// <summary>
        /// Return the supplied "paramvalue" values as a String array.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <returns>the paramvalue values</returns>
        protected internal string[] getQueryParams(rsb_session cs) {
            string[] rt;
            rt = getQueryInputs(cs, "paramvalue");
            return rt;
        }
        /// <summary>
        /// Return the supplied "paramname" values as a String array.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <returns>the paramname values</returns>
        protected internal string[] getQueryNames(rsb_session cs) {
            string[] rt;
            rt = getQueryInputs(cs, "paramname");
            return rt;
        }
        /// <summary>
        /// Return the supplied "paramtype" values as sql types.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <returns>the sql types of the paramtype values</returns>
        protected internal int[] getQueryTypes(rsb_session cs, int type) {
            // Types are returned in the same order as the paramtype inputs, so they line up by
            // index with the paramvalue and paramname values.
            string[] types = getQueryInputs(cs, "paramtype");
            int[] rt = new int[types.Length];
            for (int i = 0; i < types.Length; i++) {
                rt[i] = getSqlType(type, types[i]);
            }
            return rt;
        }
        /// <summary>
        /// Return all the values supplied for the given tag as a string array.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <param name="tag">The tag name</param>
        /// <returns>The string values for the given tag</returns>
        protected internal string[] getQueryInputs(rsb_session cs, string tag) {
            // Returns one entry per occurrence of the tag, in order; no occurrences give an empty
            // array.
            int noc = cs.getVars().count(tag);
            string[] rt = new string[noc];
            for (int i = 0; i < noc; i++) {
                rt[i] = cs.getVars().get(tag, i);
            }
            return rt;
        }
        /// <summary>
        /// Split the supplied comma delimited value into a trimmed String array.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <param name="name">The attribute name</param>
        /// <returns>the trimmed values</returns>
        protected internal string[] toArray(rsb_session cs, string name) {
            string values = cs.getString(name);
            string[] rt;
            // A null or empty value gives an empty array, which callers read as all columns.
            if (values == null) {
                rt = new string[0];
                // default is all columns
            } else if ("".Equals(values)) {
                rt = new string[0];
            } else {
                // comma delimited list
                string[] attrs = jstr.split(values, ",");
                rt = new string[attrs.Length];
                for (int i = 0; i < attrs.Length; i++) {
                    rt[i] = attrs[i].Trim();
                }
            }
            return rt;
        }
    }
}
