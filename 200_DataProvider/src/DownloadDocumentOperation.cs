/*
 * Downloads a document from a SharePoint library to a local file, to a caller-supplied DataStream,
 * or into memory. Accept splits the remote path into site, library and file, checks disk-I/O
 * permission when a local file is named, runs the download and writes one result row. For the
 * in-memory case the row also carries the encoded content. Exceptions go through
 * RequestDispatcher.HandleError and produce Success false. The stored context lets HandleSslData
 * validate server certificates against the connection; the other ILineWriter callbacks are empty.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;

using System.Security.Policy;

namespace DataProvider
{
	internal class DownloadDocumentOperation : global::DataProvider.IIdentified, global::DataProvider.ILineWriter
	{
		private global::DataProvider.RequestContext context;

		public void Accept(DataProvider.RequestContext context)
		{
			this.context = context;
			DataProvider.SharePointListClient client = new DataProvider.SharePointListClient(this);
			DataProvider.RequestDispatcher.Initialize(context, client);

			// This throw happens before the try, so no result row is written for an unsupported
			// platform.
			if (DataProvider.StringUtil.IsGaePlatform())
				throw DataProvider.SharePointMessages.CreateException("SharePoint Exception", "This operation is not supported in the GAE platform.", new object[0]);

			string localFile = context.GetInput("localfile");
			object downloadStream = context.GetObject("FileDownloadStream");
			string siteUrl = context.GetInput("siteurl");
			string library = context.GetInput("library");
			string remoteFile = context.GetInput("remotefile");

			// An absolute http or https remote file URL, matched in any case, is checked against
			// the site and library before the path is split.
			if (remoteFile.ToLower().StartsWith("http://") || remoteFile.ToLower().StartsWith("https://"))
			{
				DataProvider.RequestDispatcher.ValidateUrl(siteUrl, library, remoteFile);
			}

			DataProvider.StringTriple2 path = DataProvider.RequestDispatcher.SplitPath(siteUrl, library, remoteFile);

			bool hasStream = downloadStream != null;

			// The third part of the split is the file path; an empty one is rejected before any
			// request is made.
			if (DataProvider.StringUtil.IsNullOrEmpty(path.ThirdPart))
				throw DataProvider.SharePointMessages.CreateException("SharePoint Exception", "The remote file must be specified.", new object[0]);

			if (!DataProvider.StringUtil.IsNullOrEmpty(localFile))
			{
				DataProvider.ConnectionContext connection = (DataProvider.ConnectionContext) context.GetObject("connection");
				// Writing to a local file is allowed only if the connection permits the DiskIo
				// scripting option.
				connection.CheckConstraintAllowed(DataProvider.ScriptingOptions.DiskIo, "DownloadDocument");
			}
			
			try
			{
				client.SetSiteUrl(path.FirstPart);
				client.SetLibrary(path.SecondPart);
				client.LoadSetting(localFile);
				client.AddFileName("DownloadDocument");
				
		        if(downloadStream is global::DataProvider.DataStream)
		        {
		            client.SetResponseBody((global::DataProvider.DataStream) downloadStream);
		        }
				else
				{
		        	client.LoadSetting(localFile);
				}
				
				// With neither a stream nor a local file, response parsing is turned off so the
				// raw body can be read back into FileData below.
				if (!hasStream && global::DataProvider.StringUtil.IsNullOrEmpty(localFile))
				{
					client.SetParseResponse(false);
				}

				client.DownloadFile(path.ThirdPart);

				DataProvider.RequestDispatcher.Complete(context, client);

				string fileData = null;
		        
		        // Only the in-memory case returns content in the row; a local file or stream
		        // receives the bytes directly.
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
		/// On failure FileData is always null, even if some content was read.
		/// </summary>
		private void WriteResult(global::DataProvider.RequestContext context, bool success, string fileData)
		{
			context.SetOutputValue("Success", success ? "true" : "false");
            context.SetOutputValue("FileData", success ? fileData : null);
			
			context.PushRow();
		}

		public string GetIdentifier()
		{
			string identifier = "";
			return identifier;
		}

		public void OnDocumentBegin(string name, string url, string path, string author, string created, string modified, string version, bool checkedOut)
		{
		}

		public void OnDocumentProgress(string name, string url, string path, long size, string version, string comment)
		{
		}

		public void WriteTriple(int code, string name, string value)
		{
		}

		/// <summary>
		/// The certificate decision is written back through accept[0]; validation errors are
		/// swallowed, leaving the incoming value in place.
		/// </summary>
		public void HandleSslData(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			try
			{
				accept[0] = DataProvider.CertificateValidator.ValidateFromConnection(context, certificate, accept[0]);
			}
			catch (System.Exception)
			{
			}
		}
	}
}
