/*
 * Deletes Salesforce records for a DML delete. It tries the bulk API when the usebulkapi setting
 * is true and the DML path otherwise. If neither reports handling the delete, it falls back to
 * running DeleteRowOperation2 with record IDs taken from the query filter. ReceiveRecord collects
 * each returned row into resultRows, which Execute then turns into output through ReadSoapResults
 * or WriteAffectedRows.
 */
using System;

namespace SalesforceConnector
{
	internal class DeleteRowOperation : SalesforceCommand, IOperation, IQueryProgress
	{
		public void Execute(
			IExecutionContext context)
		{
			Initialize(context);
			bool bulkHandled = false;
			bool dmlHandled = false;
			String operationName = "salesforceDeleteRow";
			requestOptions.Set(
				"objectname",
				SalesforceCommand.ResolveConceptualName(this.useFriendlyNames, connection, query.GetTarget().GetName()));
			bool useBulkApi = SafeStringUtil.ToBoolean(connection.GetSetting("usebulkapi"), false);
			if (useBulkApi) {
				bulkHandled = ExecuteBulkQuery(this);
			} else {
				dmlHandled = ExecuteDml(operationName, this);
			}
			// The fallback needs at least one ID pulled from the filter expression. With none it
			// fails with a ConfigurationError before any request is sent.
			if (!(bulkHandled || dmlHandled)) {
				requestOptions.Remove("id");
				ItemList<String> ids = new ItemList<String>();
				CollectFilterFields(ids, query.GetTarget().GetName(), query.GetFilter().GetExpression());
				if (ids.Size() <= 0) {
					throw new ConfigurationError(
						"delete",
						"The ID of the record must be specified to delete it.");
				}
				using (ItemCursor<String> cursor = ids.GetCursor()) {
					while (cursor.MoveNext()) {
						String id = cursor.Current;
						requestOptions.Set(
							"id#",
							id);
					}
				}
				requestOptions.Set(
					"connectionobject",
					this.connectionObject);
				resultRows.Clear();
				((IQueryRunner) (context)).Run(
					(IOperation) (new DeleteRowOperation2()),
					requestOptions,
					(IQueryProgress) (this));
			}
			if (dmlHandled) {
				ReadSoapResults(
					resultRows,
					operationName);
			} else {
				WriteAffectedRows(resultRows);
			}
		}

		public String GetEndpointPath()
		{
			String path = null;

			return path;
		}

		public void ReceiveRecord(IOptionBag record)
		{
			IResultRow row = ((IResultSource) (record)).GetRow();
			this.resultRows.Add((Object) (row));
		}

		private void WriteAffectedRows(ResultList results)
		{
			if (results.Size() > 0) {
				IResultRow row = (IResultRow) (results.Get(0));
				if (SafeStringUtil.ToBoolean(row.GetValue("success"), false)) {
					this.context.SetOutput("@affectedrows", "1");
					this.context.EmitRow();
					this.context.SetOutput("id", row.GetValue("id"));
					this.context.EmitRow();
				} else {
					this.context.SetOutput("@affectedrows", "0");
					this.context.EmitRow();
				}
			}
		}
	}
}
