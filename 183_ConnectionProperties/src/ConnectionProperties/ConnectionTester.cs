/*
 * Checks connectivity by sending a single GET for one account to the host URL, run through a
 * buffered RequestExecutor. Any failure is rethrown as a TestConnection queue error that points
 * the user at permissions on Accounts.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace ConnectionProperties
{
	internal class ConnectionTester : BatchRequestProcessor, CallDefinition
	{
		public void Execute(ContextHandle callContext)
		{
			try
			{
				Initialize(callContext);
				// limit=1 keeps the probe to one row.
				string url = request.GetAttribute("hosturl") + "/salesApi/resources/latest/accounts?limit=1";
				
				request.SetAttribute("requesttype", "GET");
				request.SetAttribute("repeatelementxpath", "/json/items");
				request.SetAttribute("url", url);

				callContext.Invoke(new RequestExecutor(), request);
			}
			catch (Exception e)
			{
				throw new QueueException("TestConnection", "Connection error: [" + PropertyNameValidator.GetMessage(e) + "]. Ensure that the user account has permissions to access Accounts in order to test the connection.");
			}
		}

        public string BuildInfoXml()
        {
        	string s = "";
			return s;
		}
	}
}
