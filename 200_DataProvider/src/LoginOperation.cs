/*
 * Logs in through a ClientConnection using the group and loginname inputs and reports Success as a
 * single row. Coded errors are reported and produce a false row, after which the request is still
 * completed. DetailedExceptions are reported and rethrown without a row. On the GAE platform the
 * platform HTTP client is enabled first.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;
using System.Security.Policy;

namespace DataProvider 
{
		internal class LoginOperation : global::DataProvider.IIdentified
		{
			private global::ClientConnection connection;

	        public void Accept(global::DataProvider.RequestContext context)
	        {
				this.connection = new global::ClientConnection((global::System.Object) this);
	            global::DataProvider.RequestDispatcher.Initialize(context, this.connection);
	            
	            if (global::DataProvider.StringUtil.IsGaePlatform())
	            {
	            	global::DataProvider.StringUtil.ConfigurePlatform(context, null);
	            	this.connection.HandleRequest("UsePlatformHTTPClient=true");
	            }

		        try
		        {
		            this.connection.Login(context.GetInput("group"), context.GetInput("loginname"));
	
		            this.WriteResult(context, true);
		        }

		        catch (global::DataProvider.CodedException error)
		        {
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient) this.connection, (global::System.Exception) error);
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::System.Exception) error);
		            
		            this.WriteResult(context, false);
		        }

		        catch (global::DataProvider.DetailedException error)
		        {
		            global::DataProvider.RequestDispatcher.HandleError(context, (global::DataProvider.SharePointClient) this.connection, (global::System.Exception) error);
		            throw;
		        }

		        // Runs after both success and a handled CodedException.
		        global::DataProvider.RequestDispatcher.Complete(context, this.connection);
	        }

			/// <summary>
			/// Writes one row that contains only Success.
			/// </summary>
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
		}
}
