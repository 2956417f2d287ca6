/*
 * Inserts SharePoint list items. It uses the shared bulk path when the INSERT has a source query;
 * otherwise it builds one request from the statement's column values. The single-item path refuses
 * document libraries, recognized by an other:baseType of 1. Bulk result rows go through CollectRow
 * to ProcessBulkResults and the first-error check.
 */
using System;
using System.Globalization;

namespace SharePointConnector {
	internal class InsertBulkOperation : BulkOperationBase, IOperation, IFeedCallback {
		private ValueList<BatchPart> results = new ValueList<BatchPart>();

		public void Execute(RequestContext context) {
			Initialize(context);
			string procedureName = "spsInsert";

			string id = context.GetValue("id");
			string listName = Query.GetStatement().GetTable().GetName();

			if (listName == null) {
				throw ErrorFactory.Create("Insert", "The list in which the item is to be inserted must be specified.");
			}

			bool handled = ProcessOperation(procedureName, this);

			if (!handled) {
				BatchRequest tableInfo = Capabilities.GetTableInfo(context, listName, false);
				// Document libraries are rejected before any columns are read.
				if (StringHelper.EqualsIgnoreCase(tableInfo.GetProperty("other:baseType"), "1")) {
					throw new ConnectorException("500", "INSERT is not supported for Document Library entities. Please use UploadDocument or CreateFolder Stored Procedure instead.");
				}

				string internalName = tableInfo.GetProperty("internaltablename");

				Row.SetValue("id", id);
				Row.SetValue("list", internalName);

				try {
					// Clears any name, value or format entries copied into Row so only this
					// statement's columns are sent.
					Row.RemoveValues("name");
					Row.RemoveValues("value");
					Row.RemoveValues("format");

					ColumnDefinition[] columns = Capabilities.GetColumns((IDataContext)Connection, listName);
					ColumnSet<ColumnInfo> values = Query.GetStatement().GetColumns();

					foreach (ColumnDefinition column in columns) {
						string columnName = column.GetName();

						string value = null;
						using (ColumnEnumerator<ColumnInfo> enumerator = values.GetEnumerator()) {
							while (enumerator.MoveNext()) {
								ColumnInfo current = enumerator.Current;

								// Takes the first statement column with the same name, ignoring
								// case, that has a value node. An explicit NULL becomes '', and
								// any other value is rendered with the invariant culture, so 1.5
								// is sent as '1.5' whatever the locale.
								if (current is DocumentNode && StringHelper.EqualsIgnoreCase(columnName, current.GetName()) && current.GetValueNode() != null) {
									if (current.IsNull()) {
										value = "";
									} else {
										value = current.GetValueNode().GetValue().AsString("", CultureInfo.InvariantCulture);
									}
									break;
								}
							}
						}

						// Columns absent from the INSERT (value still null) and read-only columns
						// are skipped. Each remaining column adds a name, value and data type
						// entry under the '#' keys.
						if (!column.IsReadOnly() && value != null) {
							Row.SetValue("name#", column.GetProperty("internalcolumnname"));
							Row.SetValue("value#", value);
							Row.SetValue("format#", "" + column.GetDataType());
						}
					}

				} catch (Exception ex) {
					// Any failure while building the values is rethrown as a SharePoint Exception.
					throw ErrorFactory.Create("SharePoint Exception", ExceptionFormatter.GetMessage(ex));
				}

				((IOperationRunner)context).Dispatch(new ListItemOperation(), Row);

			} else {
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
