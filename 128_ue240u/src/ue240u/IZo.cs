/*
 * Builds settings for an OAuth token refresh and runs IHZ with them. bx fills settings from
 * context.Mu() via jj.lO. It sets the grant type REFRESH and AuthMode WEB, and takes the refresh
 * token from the connection's '_persist_oauthrefreshtoken' property. bd returns null.
 */
namespace ue240u {
using EvdeFen.Core;
using EvdeFen.Core.Exceptions;
using EvdeFen.Data;

    internal class IZo : Ht {
        public string bd() {
            string result = null;
            return result;
        }

        public void bx(Iol context) {
            IMg settings = context.MY();
            jj.lO(context.Mu(), settings, false);
            settings.oc("oauthgranttype", "REFRESH");
            // Assumes context.Ni('connection') is an su; the cast fails otherwise.
            settings.oc("refresh_token", ((su)context.Ni("connection")).Sd("_persist_oauthrefreshtoken"));
            settings.oc("AuthMode", "WEB");
            context.ox(new IHZ(), settings);
        }
    }
}
