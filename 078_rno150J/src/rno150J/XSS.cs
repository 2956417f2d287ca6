using System;

namespace rno150J
{
    /// <summary>
    /// This class is used to provides the common operations for the functions
    /// </summary>
    internal sealed class XSS
    {
        /// <summary>
        /// Returns a value indicating whether the name is a special function name.
        /// </summary>
        /// <param name="name">
        /// The name to check.
        /// </param>
        /// <returns>
        /// True if the specified name is a special function name, otherwise false.
        /// </returns>
        public static bool c(string name)
        {
            // Null becomes an empty string, which matches no name, and upper-casing makes the
            // match case-insensitive, e.g. "database" matches DATABASE.
            name = name == null ? "" : name.ToUpper();

            // This list must stay in step with the branches in w, or a name reported as special
            // here would throw there.
            bool isSpecial = name.Equals(I) || name.Equals(currentUserName) || name.Equals(databaseName) || name.Equals(timeDiffName) || name.Equals(versionName) || name.Equals(scopeIdentityName) || name.Equals(lastInsertIdName);

            return isSpecial;
        }

        /// <summary>
        /// Gets the special function value with the specified name.
        /// </summary>
        /// <param name="name">
        /// The name of a special function.
        /// </param>
        /// <param name="first">
        /// The first element of the packets is used to get some properties of the connection.
        /// </param>
        /// <returns>
        /// The result value of the special function.
        /// </returns>
        public static string w(string name, object first)
        {
            // Names are upper-cased the same way as in c so both methods accept the same
            // spellings.
            name = name == null ? "" : name.ToUpper();

            string result;
            if (name.Equals(I))
            {
                // first must be an XZM for every supported name; any other type throws an
                // InvalidCastException.
                XZM connection = (XZM)first;
                result = connection.T();
            }
            else if (name.Equals(currentUserName))
            {
                pWC user = ((XZM)first).j();
                // A null user gives an empty string rather than an error.
                result = user == null ? "" : user.f();
            }
            else if (name.Equals(databaseName))
            {
                string schema = ((XZM)first).f();
                // A null or empty schema is returned as the text NULL, e.g. a connection with no
                // database selected yields "NULL".
                result = schema != null && schema.Length > 0 ? schema : "NULL";
            }
            else if (name.Equals(timeDiffName))
            {
                // The offset is local time minus UTC, e.g. UTC+9 gives 09:00:00 and UTC-5 gives
                // -05:00:00.
                System.TimeSpan offset = System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow);
                // The hh\:mm\:ss format prints the absolute value of the span, so the minus sign
                // has to be added separately for zones west of UTC.
                result = (offset < System.TimeSpan.Zero ? "-" : "") + string.Format("{0:hh\\:mm\\:ss}", offset);
            }
            else if (name.Equals(versionName))
            {
                result = ((XZM)first).y().p(pWJ.e);
            }
            else if (name.Equals(scopeIdentityName) || name.Equals(lastInsertIdName))
            {
                // SCOPE_IDENTITY and LAST_INSERT_ID both read the same last_insert_id value.
                result = ((XZM)first).E().p("last_insert_id");
            }
            else
            {
                // Reached only for names that c reports as not special.
                throw new XSF(-1, XSY.p("The function '{0}' is not supported.", name));
            }

            return result;
        }

        /// <summary>The name of the CONNECTION_ID() function </summary>
        public static string I = "CONNECTION_ID";

        /// <summary>The name of the CURRENT_USER() function </summary>
        private static string currentUserName = "CURRENT_USER";

        /// <summary>The name of the TIMEDIFF() function </summary>
        private static string timeDiffName = "TIMEDIFF";

        /// <summary>The name of the DATABASE() function </summary>
        private static string databaseName = "DATABASE";

        /// <summary>The name of the VERSION() function </summary>
        private static string versionName = "VERSION";

        /// <summary>The name of the SCOPE_IDENTITY() function </summary>
        private static string scopeIdentityName = "SCOPE_IDENTITY";

        /// <summary>The name of the LAST_INSERT_ID() function </summary>
        private static string lastInsertIdName = "LAST_INSERT_ID";
    }
}
