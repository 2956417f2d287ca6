/*
 * Checks out one remote file in a SharePoint document library as an activity step. Execute builds
 * a session that reports back to this object through the IActivityHost callbacks, applies the
 * connection settings, selects the library and calls CheckOutFile. GetInfoXml describes the inputs
 * and the result output to the host. Of the callbacks, only ProcessChunk has a body.
 */
using System;

#pragma warning disable 1591

namespace SharePointProvider
{
    internal class CheckOutDocument:ActivityBase, IActivityHost
    {
        private ActivityContext context;

        public void Execute(ActivityContext activity)
        {
            context = activity;
            SharePointSession session = new SharePointSession(this);
            SharePointConnector.ApplyConnectionSettings(activity, session);
            string remoteFile;
            bool isStandardPlatform = !PlatformHelper.IsAppEngine();
            // On the App Engine platform the session is switched to the platform HTTP client, and
            // this has to happen before CheckOutFile sends any request.
            if (!isStandardPlatform)
            {
                PlatformHelper.ConfigurePlatform(activity, null);
                session.SetOther("UsePlatformHTTPClient=true");
            }
            session.SetLibrary(activity.GetInput("library"));
            remoteFile = activity.GetInput("remotefile");
            // Only failures of the checkout itself are wrapped in AddressException, so errors from
            // the settings or SetLibrary calls above propagate as thrown. The result output is set
            // to true only when CheckOutFile returns without throwing.
            try
            {
                session.CheckOutFile(remoteFile);
                activity.SetOutput("result", "true");
                activity.LogInfo("Successfully check outs the document from document library " + activity.GetInput("library"), null);
            }
            catch (Exception ex)
            {
                throw new AddressException(ex);
            }
        }

		public string GetInfoXml()
		{
			// The info XML starts with the shared provider prefix and input definitions. This
			// operation's timeout, sslcert and remotefile inputs and its result output follow.
			string str = "<rsb:info description='Checks out a document from the specified document library.' >" + TextHelper.FormatPrefix(SharePointConnector.ProviderPrefix) + SharePointConnector.AllInputDefinitions + SharePointConnector.LibraryInputDefinition;
			return str + 
				"<input name='timeout'" +
			           "           desc='Timeout, in seconds, for the operation to complete. " +
				"Zero (0) means no timeout.' default='60' />" +
				"<input name=sslcert" +
				"             desc='The SSL certificate to be accepted from the server. " +
				"Any other certificate will be rejected. This can take the form of " +
				"a full PEM certificate, the path to a file containing the certificate, " +
				"the public key, the MD5 thunbprint or the SHA1 thumbprint. " +
				"If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=remotefile" +
				           "           desc='The path of the file in server.' " +
			           "req='true'/><output name=result" +
				"        desc='Boolean value indicating whether the operation was successful.' />" +
				"</rsb:info>";
		}
		public void OnInfo(int v, string s)
		{
		}
		public void OnMessage(int w, string s)
		{
		}
		public void OnStart(string w, string s, string e, string j, string f, string g, string k, bool n)
		{
		}
		public void OnFileInfo(string e, string s, string r, long x, string d, string k)
		{
		}
		public void OnStepBegin(int i)
		{
		}
		public void OnWarning(int v, string s)
		{
		}
		public void ProcessChunk(byte[] b, string s1, string e, string d, bool[] b2)
		{
			try
			{
				// Sets the first flag for every chunk. If b2 is null or empty, the exception this
				// raises is caught and ignored.
				b2[0] = true;
			}
			catch (Exception)
			{
			}
		}
		public void OnText(string v)
		{
		}
		public void OnStepEnd(int v)
		{
		}
		public void OnBlock(int s, long s1, int s2, byte[] b)
		{
		}
		public CheckOutDocument()
		{
		}
	}
}
