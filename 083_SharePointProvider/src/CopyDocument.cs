/*
 * Copies a document from one SharePoint document library to another as an activity step,
 * optionally under a new name. Execute sets up a session with this object as host and rejects the
 * App Engine platform. It then calls CopyDocument and logs the connection exchange whether the
 * copy succeeds or fails. While the session runs, chunks it hands to ProcessChunk are forwarded to
 * ChunkHandler together with the stored activity context. GetInfoXml lists the inputs and the
 * result output.
 */
using System;
using System.IO;

#pragma warning disable 1591

namespace SharePointProvider
{
    internal class CopyDocument:ActivityBase, IActivityHost
    {
        /// <summary>
        /// This is set at the start of Execute and read by ProcessChunk, so it holds the current
        /// activity before the session can deliver chunks.
        /// </summary>
        private ActivityContext context;

        public void Execute(ActivityContext activity)
        {
            context = activity;
            SharePointSession session = new SharePointSession(this);
            SharePointConnector.ApplyConnectionSettings(activity, session);
            bool isStandardPlatform = !PlatformHelper.IsAppEngine();
            // The check runs before any library or site URL is set, so on App Engine the operation
            // fails without contacting the server.
            if (!isStandardPlatform)
            {
                throw ExceptionFactory.Create("SharePointException", "This operation is not supported in the GAE platform.", new object[0]);
            }
            session.SetLibrary(activity.GetInput("library"));
            session.SetSiteUrl(activity.GetInput("siteurl"));
            try
            {
                // When newdocumentname is empty, the document keeps its name. For example,
                // documentname report.docx with a blank newdocumentname is copied as report.docx
                // into newlibrary.
                session.CopyDocument(activity.GetInput("documentname"), activity.GetInput("newlibrary"), PlatformHelper.IsNullOrEmpty(activity.GetInput("newdocumentname")) ? activity.GetInput("documentname") : activity.GetInput("newdocumentname"));
                SharePointConnector.LogConnectionExchange(activity, session);
                activity.SetOutput("result", "true");
                activity.LogInfo("Successfully copied the document from document library " + activity.GetInput("library") + " to new document library " + activity.GetInput("newlibrary"), null);
            }
            catch (Exception ex)
            {
                // The exchange and the error are logged before wrapping, so the log keeps the
                // server traffic even when the copy fails.
                SharePointConnector.LogConnectionExchangeAndError(activity, session, ex);
                throw new AddressException(ex);
            }
        }

		public string GetInfoXml()
		{
			string str = "<rsb:info description='Downloads a document from the specified document library.' >" + TextHelper.FormatPrefix(SharePointConnector.ProviderPrefix) + SharePointConnector.AllInputDefinitions + SharePointConnector.LibraryInputDefinition;
			return str + "<input name='timeout'" +
				"           desc='Timeout, in seconds, for the operation to complete. " +
				"Zero (0) means no timeout.' default='60' />" +
				"<input name=sslcert" +
				"             desc='The SSL certificate to be accepted from the server. " +
				"Any other certificate will be rejected. This can take the form of " +
				"a full PEM certificate, the path to a file containing the certificate, " +
				"the public key, the MD5 thunbprint or the SHA1 thumbprint. " +
				"If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='DocumentName'" +
				"       description='The name of the document in the Documnet Library to be copied.' " +
				" required='true' />" +
				"<input name='NewLibrary'" +
				"         description='The name of the document library the document is being copied to.' " +
				"required='true' />" +
				"<input name='NewDocumentName'" +
				"    description='The new name of the document once it has been copied. " +
				"If left blank, this will be the same as the DocumentName.' />" +
				"<output name=result" +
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
				// ChunkHandler receives the previous flag value, and its return value replaces it.
				// Any exception, including one from a null or empty b2, is caught here and not
				// passed back to the session.
				b2[0] = ChunkHandler.Process(context, b, b2[0]);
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
		public CopyDocument()
		{
		}
	}
}
