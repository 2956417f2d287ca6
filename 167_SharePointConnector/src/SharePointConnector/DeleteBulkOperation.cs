/*
 * Deletes SharePoint list items. It uses the shared bulk path when the DELETE has a source query;
 * otherwise it deletes one item identified by the list's key column, whose value must already be
 * in Row from the input or a WHERE equality filter. Bulk result rows arrive through CollectRow,
 * are kept for ProcessBulkResults, and have their errors recorded for ThrowIfFailed.
 */
using System;

namespace SharePointConnector {
	internal class DeleteBulkOperation : BulkOperationBase, IOperation, IFeedCallback {
		private ValueList<BatchPart> results = new ValueList<BatchPart>();

		public void Execute(RequestContext context) {
			Initialize(context);
			string procedureName = "spsDelete";

			string itemId = "";
			string listName = Query.GetStatement().GetTable().GetName();

			if (listName == null) {
				throw ErrorFactory.Create("Delete", "The list must be specified.");
			}

			bool handled = ProcessOperation(procedureName, this);

			if (!handled) {
				BatchRequest tableInfo = Capabilities.GetTableInfo(context, listName, false);
				string internalName = tableInfo.GetProperty("internaltablename");

				try {
					ColumnDefinition[] columns = Capabilities.GetColumns((IDataContext)Connection, listName);
					foreach (ColumnDefinition column in columns) {
						string columnName = column.GetName();

						// Only the first key column is checked. If Row has its value it becomes
						// itemId; if not, the operation fails, and that throw is caught below and
						// rethrown under the same label.
						if (column.IsKey()) {
							if (Row.GetValue(columnName) != null) {
								itemId = Row.GetValue(columnName);
								break;
							}

							throw ErrorFactory.Create("SharePoint Exception", "Specify the {0} to delete data from {1}.", columnName, listName);
						}
					}
				} catch (Exception ex) {
					throw ErrorFactory.Create("SharePoint Exception", ExceptionFormatter.GetMessage(ex));
				}

				Row.SetValue("itemid", itemId);

				// fileref is passed on only when the request supplies a non-empty value.
				if (!StringHelper.IsNullOrEmpty(context.GetValue("fileref"))) {
					Row.SetValue("fileref", context.GetValue("fileref"));
				}

				Row.SetValue("list", internalName);

				((IOperationRunner)context).Dispatch(new DeleteItemOperation(), Row);

			} else {
				// The bulk path ends by handing the collected result rows over, then raising the
				// first error if continueonerror is false.
				Capabilities.ProcessBulkResults(null, Connection.GetRequestFactory(), results);

				ThrowIfFailed();
			}
		}

		public string GetTitle() {
			string title = "";
			return title;
		}

		public void CollectRow(BatchPart row) {
			results.Add(row);

			RecordError(row);
		}
	}
}
