/*
 * Reports the company file status. It applies an optional "conn" connection string, opens the
 * session and reads the QBFileStatus config value. It then writes that value as output
 * "qbfilestatus" in a single row. The outer finally closes the session whether opening, reading or
 * writing succeeded or not.
 */
using System;
using System.Web;
using System.Net;

namespace QuickBooksAdapter
{
	class FileStatusRequest : BaseRequestBuilder, IRequestHandler
	{
		
		public void Execute(RequestContext context)
		{   
			AddressRecord session = new AddressRecord();
			try 
			{ 
				string connection, fileStatus, message;
				try
				{ 
					connection = context.GetInput("conn"); 
					if (!StringHelper2.IsNullOrEmpty(connection)) { session.SetConnectionString(connection); }
					this.OpenConnection(context, session);
					fileStatus = session.GetConfig("QBFileStatus"); 
					// An empty status is reported as "-1", so the output is never blank.
					if (StringHelper2.IsNullOrEmpty(fileStatus)) { fileStatus = "-1"; } 
					context.SetOutput("qbfilestatus", fileStatus); 
					
					context.WriteRow(); 
				} 
				catch (Exception ex) 
				{ 
					// Messages are matched by exact-case substring. Timeout, refused-connection
					// and 401 texts each map to a specific bad-request message. Every other error
					// is wrapped in a ProcessingException.
					message = ex.Message; 
					if (message.IndexOf("Connection timed out: connect") >= 0 || message.IndexOf("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time") >= 0) 
					{ 
						throw QueryErrorFactory.CreateBadRequest("500", "Could not connect to the remote machine. Please check the specified URL, the firewall configuration, and the remote machine.");
					} 
					if (message.IndexOf("Connection refused: connect") >= 0 || message.IndexOf("Connection failed: No connection could be made because the target machine actively refused it") >= 0) 
					{ 
						throw QueryErrorFactory.CreateBadRequest("500", "Could not connect to the Remote Connector. Please make sure the Remote Connector is configured and running, and the connection string is correct.");
					} 
					if (message.IndexOf("401 Authorization Required") >= 0) 
					{ 
						throw QueryErrorFactory.CreateBadRequest("500", "Authorization failed. Please specify the correct User and Password.");
					} 
					throw new ProcessingException(ex); 
				}						
			} 
			finally 
			{ 
				session.CloseConnection(); 
			}
		}
		
		public string GetEmptyBody() { string body = ""; return body; }
	}
}
