using System;
namespace SelneVio.SQLite {
    /// <summary>
    /// SQLite database operations
    /// </summary>
    /// <scope>Sql</scope>
    internal class SqliteOps : sqlOp {
        /// <summary>
        /// Checked once per process by loading the managed SQLite connection type; if the assembly
        /// is absent the native form is used.
        /// </summary>
        static bool managedAvailable = System.Type.GetType("System.Data.SQLite.SQLiteConnection,System.Data.SQLite") != null;
        /// <summary>
        /// Each instance starts from the process-wide result, and setDriver may override it per
        /// session.
        /// </summary>
        bool hasManagedSQLite = managedAvailable;
        /// <summary>
        /// Type names are matched ignoring case; anything other than String, Integer, Double or
        /// Blob throws.
        /// </summary>
        protected internal override int getSqlType(int type, string t) {
            int rt;
            if (jstr.equalsIgnoreCase(t, "String")) {
                rt = 1;
            } else if (jstr.equalsIgnoreCase(t, "Integer")) {
                rt = 2;
            } else if (jstr.equalsIgnoreCase(t, "Double")) {
                rt = 3;
            } else if (jstr.equalsIgnoreCase(t, "Blob")) {
                rt = 7;
            } else {
                throw new rsb_exception("SqliteOps doesn't support the '" + t + "' parameter type.");
            }
            return rt;
        }
        /// <summary>
        /// For SQLite a connection string is just the filepath to the datbase file. If it already exists, then it will be opened.
        /// If it doesn't exist then a new database will be created.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="cs">The session</param>
        /// <returns>returns the connection string built from the database or the supplied conn</returns>
        protected internal string getConnString(rsb_session cs) {
            // The driver type is applied first because it decides which connection string form is
            // built.
            setDriver(cs);
            string database;
            database = cs.stringNow(getDatabase(cs));
            string rtVal;
            // A database path takes priority over conn and is made absolute relative to the
            // current directory.
            if (database != null && !database.Equals("")) {
                if (this.hasManagedSQLite) {
                    // The managed form enables write-ahead logging with normal sync; the native
                    // form uses the "Version=3,uri=file:" syntax.
                    rtVal = "Data Source=" + System.IO.Path.GetFullPath(database) + ";synchronous=normal;journal mode=WAL;";
                } else {
                    rtVal = "Version=3,uri=file:" + System.IO.Path.GetFullPath(database);
                }
                return rtVal;
            } else {
                string connString = getConn(cs);
                // An empty conn still passes this check, since only null is rejected.
                if (connString == null) {
                    throw new rsb_exception("Please provide database or dburl.");
                }
                if (this.hasManagedSQLite) {
                    // A native-style string is converted to the managed form when the managed
                    // driver is used.
                    if (connString.StartsWith("Version=3,uri=file:")) {
                        connString = connString.Replace("Version=3,uri=file:", "Data Source=");
                    }
                    // Sync and journal settings are appended only when the caller did not give
                    // them.
                    if (!connString.Contains("synchronous")) {
                        connString += ";synchronous=normal;";
                    }
                    if (!connString.Contains("journal mode")) {
                        connString += ";journal mode=WAL;";
                    }
                }
                rtVal = connString;
                return rtVal;
            }
        }
        /// <summary>
        /// Gets the driver, conn, user and password inputs plus the drivertype input.
        /// </summary>
        /// <scope>Sql</scope>
        /// <param name="src">The set/qry prefix aka data source.</param>
        /// <param name="driver">The default driver</param>
        /// <param name="conn">A flag if the conn attribute is required</param>
        /// <param name="auth">A flag if the client cares about the user and pass attribute</param>
        protected internal string shareJdbcDbAuth(string src, string driver, bool conn, bool auth) {
            string rtVal = shareDbAuth(src, driver, conn, auth);
            rtVal += "<input name=drivertype desc='The driver type of .NET operations.' values='Native,Managed,Either'/>";
            return rtVal;
        }
        /// <summary>
        /// Sets driver if there is a drivertype input parameter present
        /// </summary>
        /// <param name="cs"></param>
        protected internal void setDriver(rsb_session cs) {
            string param = str_util.toString(cs.getString("drivertype"));
            // "Either" or any other value keeps the default found at startup.
            if (param.Equals(driver_types.Managed)) {
                this.hasManagedSQLite = true;
            } else if (param.Equals(driver_types.Native)) {
                this.hasManagedSQLite = false;
            }
        }
        protected internal bool useManaged() {
            bool rtVal = hasManagedSQLite;
            return rtVal;
        }
    }
}
