/*
 * Fetches a remote file through a ListsSoapClient and returns Success in one row. When neither a
 * local file nor a stream:filestream object is given, the row also carries the encoded response
 * text as FileData. A non-empty localfile requires the connection's DiskIo permission. Exceptions
 * during the transfer go to both RequestDispatcher.HandleError overloads and produce a Success
 * false row, and the IDiagnosticLog moderation callbacks are empty.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;

using System.Security.Policy;

namespace DataProvider
{
	internal class DownloadFileOperation : global::DataProvider.IIdentified, global::DataProvider.IDiagnosticLog
	{
		private global::DataProvider.RequestContext context;

		public void Accept(global::DataProvider.RequestContext context)
		{
			this.context = context;
				
			global::DataProvider.ListsSoapClient client = new global::DataProvider.ListsSoapClient((global::System.Object) this);
			global::DataProvider.RequestDispatcher.Initialize(context, client);

			if (global::DataProvider.StringUtil.IsGaePlatform())
				throw global::DataProvider.SharePointMessages.CreateException("SharePoint Exception", "This operation is not supported in the GAE platform.", new global::System.Object[0]);

		    // A null localfile becomes an empty string, so SetFolderPath and the later
		    // IsNullOrEmpty checks always receive a string.
		    string localFile = global::DataProvider.StringUtil.DefaultIfNull(context.GetInput("localfile"), "");
			string remoteFile = context.GetInput("remotefile");
			bool hasStream = context.GetObject("stream:filestream") != null;

		    if (!global::DataProvider.StringUtil.IsNullOrEmpty(localFile))
		    {
		        global::DataProvider.ConnectionContext connection = (global::DataProvider.ConnectionContext) context.GetObject("connection");
		        connection.CheckConstraintAllowed(global::DataProvider.ScriptingOptions.DiskIo, "DownloadAttachment");
		    }
		    
			try
			{
				// The target folder is set even when empty; a stream, when present, is attached as
				// the response body.
				client.SetFolderPath(localFile);

				if (hasStream)
					client.SetResponseBody((global::DataProvider.DataStream) context.GetObject("stream:filestream"));

                // Parsing is off for every call, so the raw body reaches either the stream or
                // ReadBufferedText.
                client.SetParseResponse(false);

                // When the test passes and the name contains a space, every space is encoded, so
                // "a b.txt" becomes "a%20b.txt".
                if ((global::DataProvider.StringUtil.StartsWith(remoteFile, "", true) || global::DataProvider.StringUtil.StartsWith(remoteFile, "", true)) && global::DataProvider.StringUtil.Contains(remoteFile, " ", false))
                {
                    remoteFile = global::DataProvider.StringUtil.Replace(remoteFile, " ", "%20");
                }

                client.UploadFile(remoteFile);
				
				global::DataProvider.RequestDispatcher.Complete(context, client);

		        string fileData = null;
		        
		        // Content is returned in the row only when it was buffered in memory, not written
		        // to a file or stream.
		        if(!hasStream && global::DataProvider.StringUtil.IsNullOrEmpty(localFile))
		            fileData = global::DataProvider.StringUtil.EncodeText(client.ReadBufferedText());

		        this.WriteResult(context, true, fileData);
			}

			catch (global::System.Exception error)
			{
				global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient)client, error);
				global::DataProvider.RequestDispatcher.HandleError(context, error);
				this.WriteResult(context, false, null);
			}
		}

		/// <summary>
		/// FileData is null on failure regardless of what was passed in.
		/// </summary>
		private void WriteResult(global::DataProvider.RequestContext context, bool success, string fileData)
		{
			context.SetOutputValue("Success", success ? "true" : "false");
            context.SetOutputValue("FileData", success ? fileData : null);
			context.PushRow();
		}

		public string GetIdentifier()
		{
			global::System.String identifier = "";
			return identifier;
		}

		public void SetModerationComments(string comments)
		{
		}

        public void SetModerationStatus(int status, string message)
		{
		}

		public void SetModerationResult(int status, string message, string comments, string detail)
		{
		}
	}
}
