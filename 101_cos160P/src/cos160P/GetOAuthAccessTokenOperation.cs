/*
 * Handler for obtaining an OAuth access token. Execute calls c on the request context before
 * RequestOAuthAccessToken from the OAuthAccessTokenRequest base.
 */
using System.Security.Cryptography;
using System.Net.Security;

namespace cos160P {
    class GetOAuthAccessTokenOperation : OAuthAccessTokenRequest, ICommandHandler {
        public void Execute(RequestContext context) {
            this.c(context);
            this.RequestOAuthAccessToken(context);
        }

        /// <summary>
        /// Returns a fixed XML info block with a wildcard input and id plus wildcard outputs.
        /// </summary>
        public string GetInfoXml() {
            TextBuilder builder = new TextBuilder();
            builder.UC("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            builder.UC("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.UC("<output name='id'             desc='Id of the returned entity.' />");
            builder.UC("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.UC("</rsb:info>");
            string info = builder.ToString();
            return info;
        }
    }
}
