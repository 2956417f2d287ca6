/*
 * Chooses the authentication object for a TDS login from settings.br. It checks "NTLM",
 * "Kerberos", "AzurePassword", "AzureAD" and "AzureMSI" in that order with Xz.vf and uses the
 * first match, falling back to WEF when none matches. The stored settings and connection go to
 * every choice along with the inherited H and Q, while context and userConnection reach only the
 * WEE branches.
 */
namespace ruo200u {
    // Summary:
    //     An implementation of the IDbAuthenticationFactory interface for SQL Server
    //     connections.
    internal sealed class WEu : WWM {
        private readonly WYY settings;

        private readonly WWH connection;

        /// <summary>
        /// Read only by the WEE branches in ot; the NTLM, Kerberos and fallback objects never see
        /// it.
        /// </summary>
        private readonly iC context;

        private readonly Rn userConnection;

        // Summary:
        //     Creates a new instance of the WEu class.
        public WEu(WYY settings, WWH connection, iC context, Rn userConnection) {
            this.settings = settings;
            this.connection = connection;
            this.context = context;
            this.userConnection = userConnection;
        }

        // Summary:
        //     Retrieves the authentication object appropriate for the server settings.
        //
        // Returns:
        //     The requires IWQl object.
        internal override WWn ot() {
            WWn authentication, result;
            // Order matters because the first name that Xz.vf accepts wins. AzurePassword is the
            // only branch that also hands userConnection to WEE; AzureAD and AzureMSI build an
            // identical five-argument WEE.
            bool skip = !Xz.vf("NTLM", settings.br);
            if (!skip) {
                authentication = new WEY(H, Q, settings, connection);
            } else {
                skip = !Xz.vf("Kerberos", settings.br);
                if (!skip) {
                    authentication = new WEW(H, Q, settings, connection);
                } else {
                    skip = !Xz.vf("AzurePassword", settings.br);
                    if (!skip) {
                        authentication = new WEE(H, Q, settings, connection, context, userConnection);
                    } else {
                        skip = !Xz.vf("AzureAD", settings.br);
                        if (!skip) {
                            authentication = new WEE(H, Q, settings, connection, context);
                        } else {
                            skip = !Xz.vf("AzureMSI", settings.br);
                            if (!skip) {
                                authentication = new WEE(H, Q, settings, connection, context);
                            } else {
                                authentication = new WEF(H, Q, settings, connection);
                            }
                        }
                    }
                }
            }

            result = authentication;
            return result;
        }
    }
}
