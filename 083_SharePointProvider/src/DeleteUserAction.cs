/*
 * Deletes a user, identified by the loginname parameter, through a ServerConnectionWriter. Execute
 * applies the server connection settings and switches to the platform HTTP client on GAE. It then
 * calls DeleteUser and echoes loginname as output. A ClientException is logged with the exchange
 * and rethrown as an AddressException. On success the context is terminated first, and the
 * exchange is logged after that.
 */
using System;

namespace SharePointProvider
{
    class DeleteUserAction : ActivityBase
    {
        /// <summary>
        /// A new writer is made on each Execute, with no callback host attached.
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
                // DeleteUser receives loginname as given, so a missing parameter is passed through
                // to the writer.
                mServer.DeleteUser(context.GetParam("loginname"));
            }
            catch (ClientException e1)
            {
                SharePointConnector.LogServerExchangeAndError(context, mServer, e1);
                throw new AddressException(e1);
            }

            //output
            context.SetParam("loginname", context.GetParam("loginname"));
            
            // Term comes before LogServerExchange, so the successful exchange is logged after
            // termination.
            context.Term();

            SharePointConnector.LogServerExchange(context, mServer);
        }

        public String GetDescription()
        {
            // The help markup declares a required loginname input.
            String stuffs =
            "<rsb:info desc='Deletes the specified role.'>" +
             TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix) +
             SharePointConnector.AllInputDefinitions +
            "<input name=loginname           desc='The name of the user to be deleted.' required='true'/>" +
            "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
            "<output name=name \t            desc='The name of the user that was deleted.' /></rsb:info>";

            return stuffs;
        }
    }
}
