/*
 * Fetches one list item by ID with a CAML query and writes its fields as a single named row.
 * Accept first sends a SOAP request for the list, then sets the included fields, the ID query and
 * an optional subfolder, and calls GetListItems. Each returned field is copied to the output under
 * its name with any "ows_" prefix removed. Coded errors are reported and processing continues,
 * while DetailedExceptions are reported and rethrown.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;
using System.Xml;

using System.Security.Policy;

namespace DataProvider
{
		internal class GetListItemOperation : global::DataProvider.IIdentified, global::DataProvider.IDiagnosticLog
		{
			protected internal global::DataProvider.RequestContext context;
			private global::DataProvider.ListsSoapClient client;

			/// <summary>
			/// The single row is pushed under this key, which stays empty.
			/// </summary>
			private string rowKey = "";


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
	            
		        global::DataProvider.RequestDispatcher.RequireInput("list", context);
		        global::DataProvider.RequestDispatcher.RequireInput("itemid", context);
		        try
		        {
		        	// A CodedException here is reported, but execution still continues to the item
		        	// query.
		        	this.client.SendSoapRequest(context.GetInput("list"));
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

	            global::System.String fields = global::DataProvider.StringUtil.DefaultIfNull(context.GetInput("fields"), "");
		
				// Fields "*" sends an empty IncludedFields option. Any other value, even an empty
				// one, is followed by a fixed list of document and metadata columns.
				if (fields.Equals("*"))
		        {
		        	this.client.ReadOption("IncludedFields=");
				}
				else
				{
		        	this.client.ReadOption("IncludedFields=" + fields + ",Author,Modified,EncodedAbsUrl,FileSizeDisplay,_CheckinComment,CheckedOutTitle,CheckoutUser,ContentType,_CheckinComment,_ModerationComments,_ModerationStatus,_SourceUrl,Author,BaseName,CheckedOutTitle,CheckedOutUserId,CheckoutUser,ContentType,ContentTypeId,Created,Created_x0020_By,Created_x0020_Date,DocIcon,Edit,Editor,EncodedAbsUrl,File_x0020_Size,File_x0020_Type,FileDirRef,FileLeafRef,FileRef,FileSizeDisplay,FSObjType,GUID,HTML_x0020_File_x0020_Type,ID,IsCheckedoutToLocal,Last_x0020_Modified,LinkCheckedOutTitle,LinkFilename,Modified,Modified_x0020_By,ServerUrl,TemplateUrl,Title,UniqueId,VirusStatus,xd_ProgID,xd_Signature");
				}
	
		        // The item id is XML-escaped before it goes into the CAML Value element, so
		        // characters such as < and & stay escaped within the query markup.
		        this.client.SetQuery("<Query><Where><Eq><FieldRef Name=\"ID\" /><Value Type=\"Counter\">" + global::System.Security.SecurityElement.Escape(context.GetInput("itemid")) + "</Value></Eq></Where></Query>");

				// The Subfolder option is sent only when a subfolder input is given.
				if (!global::DataProvider.StringUtil.IsNullOrEmpty(context.GetInput("subfolder")))
		            this.client.ReadOption("Subfolder=" + global::DataProvider.RequestDispatcher.GetInputOrDefault("subfolder", context, "*"));
		
		        try
		        {
		            this.client.GetListItems();
		            
					global::DataProvider.RequestDispatcher.Complete(context, this.client);
	
		            // Every returned record and field is written into the same output record, so
		            // with several matches a later value overwrites an earlier one of the same
		            // name, and only one row is pushed.
		            if (this.client.GetMethodTotal() > 0)
		            {
		                for (global::System.Int32 e = 0; e < this.client.GetMethodTotal(); ++e)
		                {
	
		                    for (global::System.Int32 x = 0; x < this.client.GetMethodFieldCount(e); ++x)
		                    {
		                        this.client.SetMethodCursor(e, x);
	
		                        string name = this.client.GetMethodIdValue(e);
								
								// The prefix is removed, so "ows_Title" is written as "Title".
								if (name.StartsWith("ows_"))
		                        	name = global::DataProvider.StringSlicer.SliceFrom(name, 4);
		
		                        context.SetOutputValue(name, this.client.GetMethodValueText(e));
		
		                        // isfolder is "True" when the content type is "Folder" in any
		                        // case, and "False" otherwise.
		                        if (name.ToLower().Equals("contenttype"))
		                            context.SetOutputValue("isfolder", "" + this.client.GetMethodValueText(e).ToLower().Equals("folder"));
		                    }
		                }

					    this.context.PushNamedRow(this.rowKey, null);
		            }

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

		    }
		
		    public string GetIdentifier()
		    {
		        global::System.String identifier = "";
		        return identifier;
		    }

		    /// <summary>
		    /// IDiagnosticLog moderation callbacks are ignored by this operation.
		    /// </summary>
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
