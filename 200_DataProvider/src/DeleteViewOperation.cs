/*
 * Deletes a SharePoint list view, chosen by the list and viewid inputs, and reports the outcome as
 * one row. The row's @affectedrows is "1" on success and "0" when any exception occurs during the
 * deletion. On the GAE platform the command is switched to the platform HTTP client first. Errors
 * inside the try go to both RequestDispatcher.HandleError overloads instead of propagating, so a
 * row is still pushed.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;
using System.Security.Policy;

namespace DataProvider 
{
		internal class DeleteViewOperation : global::DataProvider.IIdentified
		{
	        public void Accept(global::DataProvider.RequestContext context)
	        {
		        global::DataProvider.SharePointViewCommand command = new global::DataProvider.SharePointViewCommand((global::System.Object) this);
	            global::DataProvider.RequestDispatcher.Initialize(context, command);
	            
	            if (global::DataProvider.StringUtil.IsGaePlatform())
	            {
	            	global::DataProvider.StringUtil.ConfigurePlatform(context, null);
	            	command.HandleRequest("UsePlatformHTTPClient=true");
	            }

	            // viewid is required before the try block, outside the error handling that sets
	            // @affectedrows to "0".
	            global::DataProvider.RequestDispatcher.RequireInput("viewid", context);
	            command.SetListName(context.GetInput("list"));
	            command.SetViewId(context.GetInput("viewid"));

		        try
		        {
			        command.GetPassword();

			        global::DataProvider.RequestDispatcher.Complete(context, command);
			        context.SetOutputValue("@affectedrows", "1");
		        }

		        catch (global::System.Exception error)
		        {
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient) command, error);
		            global::DataProvider.RequestDispatcher.HandleError(context, error);
		            context.SetOutputValue("@affectedrows", "0");
		        }

		        context.PushRow();
		    }

	        public string GetIdentifier()
	        {
	            global::System.String identifier = "";
	            return identifier;
	        }
	    }
}
