/*
 * Restores records from the recycle bin by running a delete-row operation with isUndelete set,
 * then writes one summary record. Input is either a raw XML SOAP body or an id, which ResolveIds
 * first runs as a query through a bulk session. Result rows arrive through CollectRecord, and
 * WriteResults reduces them to a success flag and the succeeded IDs.
 */
using System;
namespace SalesforceConnector
{
	internal class UndeleteOperation : SalesforceCommand, IOperation, IQueryProgress
	{
		public string GetOperationName()
		{
			string k = null;
			return k;
		}
		public void Execute(IExecutionContext executionContext)
		{
			this.Initialize(executionContext);
			string text = this.context.GetInput("XML");
			string text2 = this.context.GetInput("id");
			this.requestOptions.Set("objectname", "test");
			this.requestOptions.Set("throwsoaperrors", "false");
			this.requestOptions.Set("isUndelete", "true");
			bool flag = !SafeStringUtil.IsNullOrEmpty(text);
			if (flag)
			{
				this.requestOptions.Set("soapbody", text);
			}
			else
			{
				flag = !SafeStringUtil.IsNullOrEmpty(text2);
				if (!flag)
				{
					// With neither input given, nothing is sent.
					throw new ConfigurationError("undelete", "The ID or XML inputs must be specified to restore an object from Salesforce's recycle bin.");
				}
				this.ResolveIds(text2);
			}
			this.requestOptions.Set("connectionobject", this.connectionObject);
			// Cleared first so rows from an earlier run are not counted.
			this.resultRows.Clear();
			executionContext.ExecuteOperation(new DeleteRowOperation2(), this.requestOptions, this);
			this.WriteResults(this.resultRows);
		}
		private void ResolveIds(string id)
		{
			IBulkSession session = ((ConfigProvider)this.connection).OpenBulkSession();
			IBulkRowSet rows;
			try
			{
				rows = session.Query(new EntityDefinition(id));
			}
			catch (Exception ex)
			{
				throw new ConfigurationError("", ExceptionFormatter.GetMessage(ex));
			}
			this.requestOptions.Remove("id");
			// When the query returns rows, each first-column value is set under 'id#'; with no
			// rows, the given id is passed unchanged under 'id'.
			bool flag = rows.RowCount() > 0;
			if (flag)
			{
				while (rows.MoveNext())
				{
					this.requestOptions.Set("id#", rows.GetValue(0));
				}
			}
			else
			{
				this.requestOptions.Set("id", id);
			}
		}
		public void CollectRecord(IOptionBag record)
		{
			IResultRow row = ((IResultSource)record).GetRow();
			this.resultRows.Add(row);
		}
		private void WriteResults(ResultList rows)
		{
			QueryTextBuilder ids = new QueryTextBuilder();
			for (int i = 0; i < rows.Count(); i++)
			{
				IResultRow row = (IResultRow)rows.GetAt(i);
				bool flag = SafeStringUtil.ToBool(row.GetValue("success"), false);
				bool flag2 = !flag;
				if (!flag2)
				{
					// Joins the IDs of rows whose success reads true: rows (a, true), (b, false),
					// (c, true) give 'a,c'.
					ids.Append((ids.GetLength() == 0) ? "" : ",").Append(row.GetValue("id"));
				}
			}
			this.context.ResetRecord("*");
			// 'True' when at least one row succeeded, otherwise 'False'.
			this.context.SetRecordValue("success", string.Concat(!(ids.GetLength() == 0)));
			this.context.SetRecordValue("ID", ids.ToString());
			this.context.CommitRecord();
		}
	}
}
