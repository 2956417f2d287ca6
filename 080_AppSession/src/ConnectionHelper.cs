/*
 * Copies connection settings from the "_connection" variable, which it gets through the language
 * service, onto another ConnectionInfo, and reads back its connection object. Both methods look up
 * the same variable from the CommandContext, so they see the same connection state.
 */
using System;
namespace App.Session {
    class ConnectionHelper {
        /// <summary>
        /// Each of the six keys is copied only when it is non-empty, so a blank source value never
        /// overwrites target through these checks. ConnectionObject is written under the lowercase
        /// key "connectionobject", which is the key GetConnectionObject reads.
        /// </summary>
        public static void CopyConnectionSettings(CommandContext context, ConnectionInfo target) {
            ILanguageService language = (ILanguageService) context.GetService("language.service");
            ConnectionInfo connection = language.GetVariable("_connection");
            if (!StringUtil.IsNullOrEmpty(connection.GetValue("ConnectionObject"))) {
                target.SetValue("connectionobject", connection.GetValue("ConnectionObject"));
            }
            if (!StringUtil.IsNullOrEmpty(connection.GetValue("URL"))) {
                target.SetValue("URL", connection.GetValue("URL"));
            }
            if (!StringUtil.IsNullOrEmpty(connection.GetValue("User"))) {
                target.SetValue("User", connection.GetValue("User"));
            }
            if (!StringUtil.IsNullOrEmpty(connection.GetValue("Password"))) {
                target.SetValue("Password", connection.GetValue("Password"));
            }
            if (!StringUtil.IsNullOrEmpty(connection.GetValue("AuthScheme"))) {
                target.SetValue("AuthScheme", connection.GetValue("AuthScheme"));
            }
            if (!StringUtil.IsNullOrEmpty(connection.GetValue("PageSize"))) {
                target.SetValue("PageSize", connection.GetValue("PageSize"));
            }
            StringUtil.MergeConnectionInfo(target, connection);
        }
        public static String GetConnectionObject(CommandContext context) {
            ILanguageService language = (ILanguageService) context.GetService("language.service");
            ConnectionInfo connection = language.GetVariable("_connection");
            // Returns whatever GetValue yields for the key, without an emptiness check.
            String connectionObject = connection.GetValue("connectionobject");
            return connectionObject;
        }
    }
}
