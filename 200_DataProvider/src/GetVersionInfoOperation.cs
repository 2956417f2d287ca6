/*
 * Retrieves the versions of one list item through ListsSoapClient.GetVersions and writes each
 * returned record as an output row. The versionfieldname input names the field that holds each
 * version label, and a non-empty label is also copied into "_uiversionstring". Nothing is done
 * unless at least one fieldName input exists. Coded errors are reported and any records already in
 * client.results are still written; DetailedExceptions are rethrown.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;

using System.Security.Policy;

namespace DataProvider
{
		internal class GetVersionInfoOperation : global::DataProvider.IIdentified, global::DataProvider.IDiagnosticLog
		{
			private ResultList<string> versions = new ResultList<string>();
			private string versionFieldName = null;
			private ListsSoapClient client;

			private RequestContext context;

		    public void Accept(global::DataProvider.RequestContext context)
		    {
		        this.context = context;
		        this.client = new global::DataProvider.ListsSoapClient((global::System.Object) this);
		        global::DataProvider.RequestDispatcher.Initialize(context, this.client);

            if (global::DataProvider.StringUtil.IsGaePlatform())
            {
            	global::DataProvider.StringUtil.ConfigurePlatform(context, null);
            	this.client.ReadOption("UsePlatformHTTPClient=true");
            }

		        String fieldName = context.GetInput("versionfieldname");
		        String listId = context.GetInput("listid");
		        String itemId = context.GetInput("itemid");
		        global::System.Int32 fieldCount = context.GetInputCount("fieldName");

		        // Returns without any output when no fieldName values were supplied; only the
		        // count is checked here.
		        if(fieldCount <= 0)
		        	return;
		
		        try
		        {
		        	// Resets the per-call state before the request.
		        	this.versions.Clear();
		        	this.versionFieldName = fieldName;
		        	this.client.GetVersions(listId, itemId, fieldName);
		        }

		        catch (global::DataProvider.CodedException error)
		        {
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient) this.client, (global::System.Exception) error);
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::System.Exception) error);
		        }

		        catch (global::DataProvider.DetailedException error)
		        {
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient) this.client, (global::System.Exception) error);
		            throw;
		        }

				// Rows are built from client.results after the request, including after a handled
				// CodedException.
				for (global::System.Int32 x = 0; x < this.client.results.Length(); x++)
		        {
		            String version = this.client.results.GetAt(x).Get(fieldName);
		            if (!global::DataProvider.StringUtil.IsNullOrEmpty(version))
		                this.client.results.GetAt(x).Set("_uiversionstring", version);

					// In append mode, AddAll merges each result record into the output record
					// before it is pushed.
					this.context.GetOutputRecord().SetAppend(true);
					this.context.GetOutputRecord().AddAll(this.client.results.GetAt(x));
		            this.context.PushRow();
		        }
		    }

			public string GetIdentifier()
			{
				string identifier = null;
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
