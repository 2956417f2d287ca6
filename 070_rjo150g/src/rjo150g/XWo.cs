/*
 * Copies the active connection's settings into the inputs of a stored procedure before it runs. a
 * fetches the language.service object from item, reads its _connection collection and writes up to
 * thirteen named properties into inputs under the keys the procedures read, such as authdn and
 * pagesize. It finishes by calling Xor.Az with both collections.
 */
using System;
using EvdeFen.ODBC.MelmeTro;

namespace rjo150g {
    ///<summary>
    ///Copies the connection properties into the inputs of the stored procedure.
    ///</summary>
    internal class XWo {
        ///<summary>
        ///Sets the connection properties on the given inputs.
        ///</summary>
        public static void a(XHy item, Xaa inputs) {
            // The explicit cast throws InvalidCastException if language.service holds some other
            // type.
            Xyi languageService = (Xyi)item.iN("language.service");
            Xaa connection = languageService.iW("_connection");
            // Each property is copied only when Xor.Xk rejects nothing for it, so an input already
            // present keeps its value unless the connection supplies one; User becomes authdn and
            // Password becomes password.
            if (!Xor.Xk(connection.Qh("User"))) {
                inputs.Wk("authdn", connection.Qh("User"));
            }
            if (!Xor.Xk(connection.Qh("Password"))) {
                inputs.Wk("password", connection.Qh("Password"));
            }
            if (!Xor.Xk(connection.Qh("Server"))) {
                inputs.Wk("server", connection.Qh("Server"));
            }
            if (!Xor.Xk(connection.Qh("Port"))) {
                inputs.Wk("port", connection.Qh("Port"));
            }
            if (!Xor.Xk(connection.Qh("Version"))) {
                inputs.Wk("version", connection.Qh("Version"));
            }
            if (!Xor.Xk(connection.Qh("BaseDN"))) {
                inputs.Wk("basedn", connection.Qh("BaseDN"));
            }
            if (!Xor.Xk(connection.Qh("Schema"))) {
                inputs.Wk("schema", connection.Qh("Schema"));
            }
            if (!Xor.Xk(connection.Qh("PageSize"))) {
                inputs.Wk("pagesize", connection.Qh("PageSize"));
            }
            if (!Xor.Xk(connection.Qh("Scope"))) {
                // This is the only target key written with a capital letter, Scope.
                inputs.Wk("Scope", connection.Qh("Scope"));
            }
            if (!Xor.Xk(connection.Qh("FollowReferrals"))) {
                inputs.Wk("followreferrals", connection.Qh("FollowReferrals"));
            }
            if (!Xor.Xk(connection.Qh("UseManagedSecurityAPI"))) {
                // The flag is parsed with a default of false and written back upper-cased, so the
                // procedures see one consistent spelling.
                bool useManagedSecurity = Xor.Ak(connection.Qh("UseManagedSecurityAPI"), false);
                inputs.Wk("usemanagedsecurityAPI", Xor.Xf(useManagedSecurity).ToUpper());
            }
            if (!Xor.Xk(connection.Qh("AuthMechanism"))) {
                inputs.Wk("authmechanism", connection.Qh("AuthMechanism"));
            }
            if (!Xor.Xk(connection.Qh("ConnectionObject"))) {
                inputs.Wk("connectionobject", connection.Qh("ConnectionObject"));
            }
            // Runs after every explicit copy above, with both collections.
            Xor.Az(inputs, connection);
        }
    }
}
