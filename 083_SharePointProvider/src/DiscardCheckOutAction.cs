/*
 * Removes the checkout lock on a document in a SharePoint library through a SharePointSession.
 * Execute applies the connection settings and switches to the platform HTTP client on GAE. It then
 * sets the library and calls DiscardCheckOut with the remotefile path, and on success sets result
 * and sends a notification. Any exception inside the try is rethrown as an AddressException, and
 * this action does not log the exchange on either path. OnResponse sets the flag it is given, but
 * this action does not store response data.
 */
using System;

namespace SharePointProvider
{
    class DiscardCheckOutAction : ActivityBase, IActivityHost
    {
        /// <summary>
        /// Assigned in Execute, but none of this class's callbacks read it.
        /// </summary>
        ActivityContext mContext;

        public void Execute(ActivityContext context)
        {
            mContext = context;
            SharePointSession session = new SharePointSession(this);

            // Set variables
            SharePointConnector.ApplyConnectionSettings(context, session);

            if (PlatformHelper.IsPlatformGAE())
            {
                PlatformHelper.SetPlatform(context, null);
                session.ExecuteCommand("UsePlatformHTTPClient=true");
            }
            //Arguments
            session.SetLibrary(context.GetParam("library"));
            // remotefile is passed to DiscardCheckOut as given and is not checked for empty
            // values.
            String remoteFile = context.GetParam("remotefile");
            // discard the check out.
            try
            {
                session.DiscardCheckOut(remoteFile);
                // output
                context.SetParam("result", "true");
                context.Notify("Successfully discard check out the document in document library " + context.GetParam("library"), null);
            }
            catch (System.Exception e1)
            {
                throw new AddressException(e1);
            }
        }

        public String GetDescription()
        {
            // The help markup declares the library definition, a remotefile input and a result
            // output.
            String stuffs =
            "<rsb:info description='Removes the checkout lock on the document of the specified document library.' >" +
                TextHelper.ProvideHelp(SharePointConnector.ProviderPrefix) +
                SharePointConnector.AllInputDefinitions + SharePointConnector.LibraryInputDefinition +
                "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
                "<input name=remotefile           desc='The path of the file in server.' req='true'/>" +
                "<output name=result        desc='Boolean value indicating whether the operation was successful.' />" +
            "</rsb:info>";

            return stuffs;
        }

        public void OnHeader(Int32 index,String value) {}
        public void OnBody(Int32 index,String value) {}
        public void OnRequest(String dummy,String dummy2,String dummy3,String dummy4,String dummy5,String dummy6,String dummy7,Boolean dummy8) {}
        public void OnSend(String dummy,String dummy2,String dummy3,Int64 size,String dummy4,String dummy5) {}
        public void OnCode(Int32 code) {}
        public void OnDetail(Int32 index,String value) {}
        /// <summary>
        /// Sets flags[0] to true on every response, and the data argument is not used.
        /// </summary>
        public void OnResponse(Byte[] data,String dummy,String dummy2,String dummy3,Boolean[] flags)
        {
            try
            {
                flags[0] = true;
            }
            catch (System.Exception x) { }
        }

        public void OnText(String text) {}
        public void OnCount(Int32 count) {}
        public void OnChunk(Int32 index,Int64 offset,Int32 length,Byte[] data) {}
    }
}
