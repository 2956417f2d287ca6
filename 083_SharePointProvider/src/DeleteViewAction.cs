/*
 * Deletes a SharePoint view through a ProxyConnectionWriter, using the list and viewid parameters.
 * Execute applies the proxy connection settings and switches to the platform HTTP client on GAE.
 * It then sets the list and view on the writer and calls Delete. On success it logs the exchange
 * and publishes result and a notification. Any exception raised inside the try is logged together
 * with the exchange and rethrown as an AddressException. Of the IProxyCallbacks members, only
 * OnResponse acts, and it records raw traffic through the context kept in mContext.
 */
using System;

namespace SharePointProvider
{
    class DeleteViewAction : ActivityBase, IProxyCallbacks
    {
        /// <summary>
        /// Assigned before the writer is created, so OnResponse can record traffic as soon as
        /// requests start.
        /// </summary>
        ActivityContext mContext;

        public void Execute(ActivityContext context)
        {
            mContext = context;
            ProxyConnectionWriter writer = new ProxyConnectionWriter(this);

            // Set variables
            SharePointConnector.ApplyProxyConnectionSettings(context, writer);
            
            if (PlatformHelper.IsPlatformGAE())
            {
                PlatformHelper.SetPlatform(context, null);
                writer.ExecuteCommand("UsePlatformHTTPClient=true");
            }
            // Arguments
            writer.SetList(context.GetParam("list"));
            writer.SetView(context.GetParam("viewid"));
            
            // Logging, SetParam and Notify are inside the try as well, so failures in them are
            // also logged and wrapped as AddressException.
            try
            {
                writer.Delete();
                SharePointConnector.LogProxyExchange(context, writer);
                // output
                context.SetParam("result", "true");
                context.Notify("Successfully deleted the view.", null);
            }
            catch (System.Exception e1)
            {
                SharePointConnector.LogProxyExchangeAndError(context, writer, e1);
                throw new AddressException(e1);
            }
        }

        public String GetDescription()
        {
            // The help markup declares the viewid and list inputs and a set of view outputs.
            // Execute itself sets only result.
            String stuffs =
            "<rsb:info description='Updates a specified view.' >" +
                TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix) +
                SharePointConnector.AllInputDefinitions +
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
                "<input name=viewid           desc='The id of the view you wish to delete.' required='true'/>" +
                "<input name=list             desc='The list to add the view to.'/>" +
                "<output name=result          desc='Boolean value indicating whether the operation was successful.' />" +
                "<output name=viewid          desc='The id of the view.'/>" +
                "<output name=name            desc='The name of the view.' required='true'/>" +
                "<output name=list            desc='The list to add the view to.' required='true'/>" +
                "<output name=fields          desc='Fields the view exposes.'/>" +
                "<output name=isdefault       desc='Boolean indicating if the view is the default view.' default='false'/>" +
                "<output name=query           desc='A query for the view.'/>" +
                "<output name=type            desc='The type view.'/>" +
            "</rsb:info>";

            return stuffs;
        }
        
        public void OnStatus(Int32 code, String description) { }
        /// <summary>
        /// Saves the raw response through RememberTraffic and feeds the returned flag back into
        /// dummy4[0]. Errors are ignored.
        /// </summary>
        public void OnResponse(Byte[] data, String dummy, String dummy2, String dummy3, Boolean[] dummy4)
        {
            try
            {
                dummy4[0] = ChunkHandler.RememberTraffic(mContext, data, dummy4[0]);
            }
            catch (System.Exception e) { }
        }
        public void OnWarning(String message) { }
        public void OnItem(String dummy, String dummy2, String dummy3, String dummy4, Boolean dummy5) { }
    }
}
