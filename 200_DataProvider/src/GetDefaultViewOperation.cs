/*
 * Looks up the default view of a SharePoint list and outputs its ViewColumns value as a single
 * row. Accept asks the command for the list's views, and the command reports each one back through
 * ReceiveViewName, which records the id of the view flagged as default. Only when such an id was
 * recorded is that view fetched and its value captured. When nothing is captured, a
 * DetailedException is thrown.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;
using System.Security.Policy;

namespace DataProvider 
{
		internal class GetDefaultViewOperation : global::DataProvider.IIdentified, global::DataProvider.ILogWriter
		{
			private string defaultViewId = null;
			private global::DataProvider.RequestContext context;
			private global::DataProvider.SharePointViewCommand command;
			private string viewColumns = null;
			
	        public void Accept(global::DataProvider.RequestContext context)
	        {
			    this.context = context;
		        this.command = new global::DataProvider.SharePointViewCommand((global::System.Object) this);
	            global::DataProvider.RequestDispatcher.Initialize(context, this.command);
	            global::DataProvider.RequestDispatcher.RequireInput("list", context);
				try
		        {
		            this.command.SetListName(context.GetInput("list"));
		            this.command.PrepareGetViewCollection();
		            
		            // defaultViewId is filled through the ReceiveViewName callback during
		            // PrepareGetViewCollection, so this check must follow that call.
		            if (this.defaultViewId != null)
		            {
					    this.command.SetViewId(this.defaultViewId);
					    this.command.PrepareGetView();
					    this.viewColumns = this.command.GetSiteUrl();
		            }
		        }

		        catch (global::DataProvider.CodedException error)
		        {
		            // A CodedException is reported and execution falls through to the viewColumns
		            // check below, which throws if no value was captured.
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient) this.command, (global::System.Exception) error);
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::System.Exception) error);
		        }

		        catch (global::DataProvider.DetailedException error)
		        {
		            // A DetailedException is logged against the command and rethrown, skipping the
		            // output row.
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient) this.command, (global::System.Exception) error);
		            throw;
		        }
		        
		        if(this.viewColumns == null)
		        	throw new global::DataProvider.DetailedException("SPDescriveDefaultView", "Could not get the default view of the list " + context.GetInput("list"));

		        context.SetOutputValue("ViewColumns", this.viewColumns);
				context.PushRow();
			}

	        public string GetIdentifier()
	        {
	            global::System.String identifier = "";
	            return identifier;
	        }

	        public void HandleRowCount(int count, string message)
			{
	
			}

			/// <summary>
			/// If several views are flagged as default, the last one reported wins.
			/// </summary>
			public void ReceiveViewName(string viewId, string viewName, string viewUrl, string viewType, bool isDefault)
			{
					if(isDefault)
						this.defaultViewId = viewId;
			}
	    }
}
