/*
 * Prepares a job-results read: it checks UserContext and AppContext against each other and copies
 * SID and both contexts into a request record. A CSV export command with a schema-marking callback
 * runs only according to the rows@next paging value. The record is then handed to ResultStreamer.
 */
using System;

namespace QueryRewriting
{
	internal class JobResultsHandler : IOperation
	{
		public void Execute(OAuthContext context)
		{
			ResultRecord record = context.gE();
			Compare.PZ(context.gP(), record, false);
			string text = context.Mf("UserContext");
			string text2 = context.Mf("AppContext");
			// The two checks mirror each other. The first throws about AppContext when Compare.yO
			// is false for UserContext but true for AppContext; the second throws about
			// UserContext in the reverse case.
			bool flag = Compare.yO(text) || !Compare.yO(text2);
			if (!flag)
			{
				throw new ConnectorException("ReadJobResults", "Missing parameter AppContext.");
			}
			flag = Compare.yO(text2) || !Compare.yO(text);
			if (!flag)
			{
				throw new ConnectorException("ReadJobResults", "Missing parameter UserContext.");
			}
			string value = Compare.yz(context.Mf("SID"));
			record.aC("SID", Compare.yz(value));
			text = Compare.yz(text);
			text2 = Compare.yz(text2);
			record.aC("UserContext", text);
			record.aC("AppContext", text2);
			context.aE("query", null);
			string text3 = context.Mf("rows@next");
			bool flag2 = Compare.yO(text3);
			if (flag2)
			{
				try
				{
					context.SZ(new CsvExportCommand(), record, new JobResultsHandler.SchemaCallback());
				}
				catch (Div ex)
				{
					// Div failures from the export are rewrapped as ConnectorException under the
					// ReadJobResults operation name.
					throw new ConnectorException("ReadJobResults", Compare.le(ex));
				}
			}
			context.aP(new ResultStreamer(), record);
		}

		public string GetDisplayName()
		{
			string result = "";
			return result;
		}

		private sealed class SchemaCallback : IRowCallback
		{
			public void OnResult(ResultRecord record)
			{
				// Every row that reaches this callback is tagged as schema.
				record.aC("@isschema",
				       "true");
			}
		}
	}
}
