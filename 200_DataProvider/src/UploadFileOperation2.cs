/*
 * Undoes a document check-out in a SharePoint library and reports Success as one row. The remote
 * file path is split into site, library and file parts, which configure a SharePointListClient
 * before UndoCheckOut runs on the file. Any exception in that step is reported through
 * RequestDispatcher.HandleError and yields a Success false row. HandleSslData lets the connection
 * validate server certificates; the other ILineWriter callbacks are empty.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;
using System.Security.Policy;

namespace DataProvider 
{
		internal class UploadFileOperation2 : global::DataProvider.IIdentified, global::DataProvider.ILineWriter
		{
	        private global::DataProvider.RequestContext context;

	        public void Accept(global::DataProvider.RequestContext context)
	        {
	            this.context = context;

		        global::DataProvider.SharePointListClient client = new global::DataProvider.SharePointListClient((global::System.Object) this);
	            global::DataProvider.RequestDispatcher.Initialize(context, client);
	            
	            if (global::DataProvider.StringUtil.IsGaePlatform())
	            {
	            	global::DataProvider.StringUtil.ConfigurePlatform(context, null);
	            	client.HandleRequest("UsePlatformHTTPClient=true");
	            }

	            // Splitting happens outside the try, so exceptions it raises are not turned into a
	            // Success row.
	            global::DataProvider.StringTriple2 path = global::DataProvider.RequestDispatcher.SplitPath(context.GetInput("siteURL"), context.GetInput("library"), context.GetInput("remotefile"));
		        try
		        {
		            client.SetSiteUrl(path.FirstPart);
		            client.SetLibrary(path.SecondPart);
		            client.UndoCheckOut(path.ThirdPart);

		            this.WriteResult(context, true);
		        }

		        catch (global::System.Exception error)
		        {
		            // Only the general HandleError overload is called here; the client is not
		            // passed.
		            global::DataProvider.RequestDispatcher.HandleError(context, error);
		            this.WriteResult(context, false);
		        }
	        }

			private void WriteResult(global::DataProvider.RequestContext context, bool success)
			{
			    context.SetOutputValue("Success", success ? "true" : "false");
			    context.PushRow();
			}

	        public string GetIdentifier()
	        {
	            global::System.String identifier = "";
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
		    /// Writes the certificate decision back into accept[0]; validation errors are
		    /// swallowed, so the incoming value stands.
		    /// </summary>
		    public void HandleSslData(byte[] certificate, string subject, string issuer, string status, bool[] accept)
			{
				try
				{
					accept[0] = global::DataProvider.CertificateValidator.ValidateFromConnection(this.context, certificate, accept[0]);
				}
				catch (System.Exception)
				{
				}
			}
		}
}
