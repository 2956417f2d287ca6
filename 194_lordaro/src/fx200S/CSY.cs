/*
 * Builds the OAuth token request item for Microsoft Graph from the base HE item. tokenKind,
 * AuthURL unless the constructor supplies another, decides which scope is added. OE and Ot supply
 * CSX.A and CSX.P.
 */
using System;


namespace fx200S {
    internal class CSY: ClK {
        private String tokenKind = "AuthURL";

        public CSY() {
        }
        public CSY(String kind) {
            tokenKind = kind;
        }
        public override djC HE(dmn context) {
            djC item = base.HE(context);
            // The connection entry must be an mr, or the cast throws InvalidCastException.
            mr connection = (mr)context.Km("connection");
            String grantType = connection.mQ("oauthgranttype");
            item.dy("oauthendpointversion", "2.0");
            item.dy("useEvdeFenCallback", "true");
            // When grantType gives false from lQ.my and true from lQ.xj with CLIENT, the single
            // .default scope is used and tokenKind plays no part.
            bool skip = lQ.my(grantType) || !lQ.xj(grantType, "CLIENT");
            if (!skip) {
                item.dy("scope", "https://graph.microsoft.com/.default");
            }else {
                // Otherwise a scope is added only when lQ.my is true for the scope input.
                // AdminAuthURL gets the Sites and Files list, RefreshToken gets nothing, and any
                // other kind gets that list plus offline_access.
                skip = !lQ.my(context.Nx("scope")) || !lQ.xj(tokenKind, "AdminAuthURL");
                if (!skip) {
                    item.dy("scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected");
                }else {
                    skip = !lQ.my(context.Nx("scope")) || lQ.xj(tokenKind, "RefreshToken");
                    if (!skip) {
                        item.dy("scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected offline_access");
                    }
                }
            }
            return item;
        }

        public override String OE() {
            return CSX.A;
        }

        public override String Ot() {
            return CSX.P;
        }
    }
}
