using System;

namespace rjo150g
{
    /// <summary>
    /// MySQL internal functions
    /// </summary>
    internal sealed class Xpa
    {

        public static string e = "CONNECTION_ID";
        private static string CurrentUser = "CURRENT_USER";       
        private static string TimeDiff = "TIMEDIFF";       
        private static string Database = "DATABASE";       
        private static string Version = "VERSION";
        private static string ScopeIdentity = "SCOPE_IDENTITY";
        private static string LastInsertId = "LAST_INSERT_ID";

        /// <summary>
        /// Check whether the function exists.
        /// </summary>
        /// <param name="fun">The function name</param>
        /// <returns>TRUE if the function is defined; otherwise FALSE.</returns>
        public static bool a(string fun)
        {
            // ToUpper uses the current culture. Under some cultures, such as Turkish, "i" does not
            // become "I", and names containing it would not match.
            fun = (fun == null) ? ("") : (fun.ToUpper());
            bool result = fun.Equals(e)
                        || fun.Equals(CurrentUser)
                        || fun.Equals(Database)
                        || fun.Equals(TimeDiff)
                        || fun.Equals(Version)
                        || fun.Equals(ScopeIdentity)
                        || fun.Equals(LastInsertId);
            return result;
        }

        /// <summary>
        /// Executes the function with the connection object.
        /// </summary>
        /// <param name="fun">The function name</param>
        /// <param name="connectionObject">The connection object</param>
        /// <returns>Return function result.</returns>
        public static string a(string fun, object connectionObject)
        {
            fun = (fun == null) ? ("") : (fun.ToUpper());
            string result;
            Xjs connection;

            if (fun.Equals(e))
            {
                connection = (Xjs)connectionObject;
                result = connection.q();
            }
            else if (fun.Equals(CurrentUser))
            {
                connection = (Xjs)connectionObject;
                XjQ connectionStringOptions = connection.b();
                result = (connectionStringOptions == null) ? ("") : (connectionStringOptions.s());
            }
            else if (fun.Equals(Database))
            {
                connection = (Xjs)connectionObject;
                string database = connection.R();
                // An unset or empty database is reported as the literal text "NULL", not as an
                // empty string.
                result = (database != null && database.Length > 0) ? (database) : ("NULL");
            }
            else if (fun.Equals(TimeDiff))
            {
                // The local UTC offset, for example +09:00 gives "09:00:00". The hh format drops
                // the sign, so a leading "-" is added for negative offsets.
                TimeSpan diff = System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow);
                result = (diff < TimeSpan.Zero ? "-" : "") + String.Format("{0:hh\\:mm\\:ss}", diff);
            }
            else if (fun.Equals(Version))
            {
                connection = (Xjs)connectionObject;
                result = connection.I().O(Xjn.I);
            }
            else if (fun.Equals(ScopeIdentity) || fun.Equals(LastInsertId))
            {
                connection = (Xjs)connectionObject;
                // SCOPE_IDENTITY and LAST_INSERT_ID both return the same stored "last_insert_id"
                // value.
                result = connection.a().O("last_insert_id");
            }
            else
            {
                // Error code -1 with the translated "not supported" message. It is reached only
                // for names that a(string) would also reject.
                throw new XiB(-1, XpH.s("The function '{0}' is not supported.", fun));
            }
            return result;
        }
    }

}
