/*
 * Deletes a server role by name through a ServerConnectionWriter. Execute applies the server
 * connection settings and switches to the platform HTTP client on GAE. It then calls DeleteRole
 * and echoes the name back as output. A ClientException is logged with the exchange and rethrown
 * as an AddressException. On success, the context is terminated before the exchange is logged.
 */
using System;

namespace SharePointProvider
{
    class DeleteRoleAction : ActivityBase
    {
        /// <summary>
        /// The writer is created without a callback host, so no response traffic is recorded
        /// through a callback.
        /// </summary>
        ServerConnectionWriter mServer;
        ActivityContext mContext;

        public void Execute(ActivityContext context)
        {
            mContext = context;
            mServer = new ServerConnectionWriter();

            SharePointConnector.ApplyServerConnectionSettings(context, mServer);

            if (PlatformHelper.IsPlatformGAE())
            {
                PlatformHelper.SetPlatform(context, null);
                mServer.ExecuteCommand("UsePlatformHTTPClient=true");
            }
            try
            {
                // DeleteRole receives the name parameter as given, and the shown code does not
                // check it for empty values.
                mServer.DeleteRole(context.GetParam("name"));
            }
            catch (ClientException e1)
            {
                SharePointConnector.LogServerExchangeAndError(context, mServer, e1);
                throw new AddressException(e1);
            }

            //output
            context.SetParam("name", context.GetParam("name"));
            
            // Term runs before LogServerExchange, so the exchange is logged after the context has
            // been terminated.
            context.Term();

            SharePointConnector.LogServerExchange(context, mServer);
        }

        /// <summary>
        /// The help markup declares a required name input and a name output.
        /// </summary>
        public String GetDescription()
        {
            String stuffs =
            "<rsb:info desc='Deletes the specified role.'>" +
             TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix) +
             SharePointConnector.AllInputDefinitions +
            "<input name=name                desc='The name of the role to be deleted.' required='true'/>" +
            "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
            "<output name=name \t            desc='The name of the role that was deleted.' /></rsb:info>";

            return stuffs;
        }
    }
}
