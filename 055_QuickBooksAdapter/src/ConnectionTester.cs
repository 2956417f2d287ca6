/*
 * Tests a connection and reports success as one output row. An optional conn input sets the
 * connection string and the connection is configured. When ConnectionMode() returns 1 the
 * connection is exercised with SubmitRequest; otherwise it is opened. A row with success=true is
 * emitted only if that step returns. Known timeout, refusal and authorization failures are
 * recognised by substrings of the exception message and turned into bad-request errors with
 * readable text. Any other error is wrapped in ProcessingException.
 */
using QuickBooksAdapter;
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Web;
using System.Security.Principal;
namespace QuickBooksAdapter
{
	internal class ConnectionTester : BaseRequestBuilder, IRequestHandler
	{
		public void Handle(RequestContext context)
		{
			AddressRecord connection = new AddressRecord();
			try
			{
				string connectionString;
				connectionString = context.GetInput("conn");
				bool condition;
				// Only a non-empty conn input is applied. Otherwise the connection string is not
				// set here.
				condition = StringHelper2.IsNullOrEmpty(connectionString);
				if (!condition)
				{
					connection.SetConnectionString(connectionString);
				}
				this.ConfigureConnection(context, connection);
				condition = connection.ConnectionMode() == 1;
				if (!condition)
				{
					connection.Open();
				}
				else
				{
					this.SubmitRequest(connection, null);
				}
				context.SetOutput("success", "true");
				context.EmitRow();
			}
			catch (System.Exception error)
			{
				string message;
				message = error.Message;
				bool notFound;
				// Each check accepts two phrasings of the same failure. IndexOf returning -1 for
				// both means no match, and the next pattern is tried.
				notFound = message.IndexOf("Connection timed out: connect") < 0 && message.IndexOf("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time") < 0;
				if (!notFound)
				{
					throw QueryErrorFactory.CreateBadRequest("500", "Could not connect to the remote machine. Please check the specified URL, the firewall configuration, and the remote machine.", new object[0]);
				}
				notFound = message.IndexOf("Connection refused: connect") < 0 && message.IndexOf("Connection failed: No connection could be made because the target machine actively refused it") < 0;
				if (!notFound)
				{
					throw QueryErrorFactory.CreateBadRequest("500", "Could not connect to the Remote Connector. Please make sure the Remote Connector is configured and running, and the connection string is correct.", new object[0]);
				}
				// A message containing the 401 text maps to an authorization error. Anything
				// unmatched falls through to ProcessingException.
				notFound = message.IndexOf("401 Authorization Required") < 0;
				if (!notFound)
				{
					throw QueryErrorFactory.CreateBadRequest("500", "Authorization failed. Please specify the correct User and Password.", new object[0]);
				}
				throw new ProcessingException(error);
			}
			finally
			{
				// The Close decision mirrors the Open branch. It is skipped in mode 1, where Open
				// was never called, and otherwise runs even if Open or the emit failed.
				bool condition;
				condition = connection.ConnectionMode() == 1;
				if (!condition)
				{
					connection.Close();
				}
			}
		}
		public string GetQueryName()
		{
			string name = "";
			return name;
		}
	}
}
