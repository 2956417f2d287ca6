/*
 * Updates one Salesforce record for an UPDATE statement. It uses the bulk API when enabled and
 * supported for the table, otherwise a DML batch through TryRunDml, and falls back to a single
 * UpdateOperation when neither reports success. The fallback builds new: and null: values from the
 * table's fields and the statement's values. CollectRow gathers returned rows into ResultRows,
 * which are then reported per row for a DML batch or as affected-row and id output.
 */
namespace SalesforceConnector
{
	internal class UpdateRowOperation : SalesforceDataLoader, IOperation, IBulkResultListener
	{
		public void Run(IStatementContext context)
		{
			Initialize(context);
			string tableName = queryDefinition.d().B();
			requestSettings.FZ("objectname", ResolveObjectName(useDisplayOrStrippedNames, connectionInfo, tableName));
			bool executed = false;
			bool isBatchUpdate = false;
			string result = "salesforceUpdateRow";

			bool useBulkAPI = DataUtils.Ar(connectionInfo.wP("usebulkapi"), false);
			// With BulkAPIVersion v2, the result of RefreshSessionIfNeeded decides executed;
			// otherwise ExecuteBulkOperation runs.
			bool processingFields = (useBulkAPI && DataUtils.AM(connectionInfo.wP("BulkAPIVersion"), "v2"));

			if (useBulkAPI && SupportsBulkApi(context, tableName))
			{
				if (processingFields)
				{
					executed = RefreshSessionIfNeeded();
				}
				else
				{
					executed = ExecuteBulkOperation(this);
				}
			}
			else
			{
				// The DML path runs only when bulk is off or the table does not support it.
				isBatchUpdate = TryRunDml(result, this);
			}

			// A bulk call that returns false also falls through to the single update below.
			if (!executed && !isBatchUpdate)
			{
				IResultRow settings = context.xN();
				ConnectionConfigurator.BuildConnectionProperties(context, settings);
				settings.FZ("query:table", tableName);
				settings.FZ("connectionobject", connectionInfo.wP("connectionobject"));

				// The lists are lower-cased to match the lower-cased column names used below.
				string polymorphicFields = polymorphicHelper.G(queryDefinition.d()).ToLower();
				string nullableFields = polymorphicHelper.U(queryDefinition.d()).ToLower();
				SortableList<string> polymorphicList = DataUtils.LE(StringHelper.X(polymorphicFields, ","));
				SortableList<string> nullableList = DataUtils.LE(StringHelper.X(nullableFields, ","));
				FieldDescriptor2[] fields = QueryMetadata.n(context, tableName).p();
				LookupMap<string, string> fieldValues = BuildFieldMap(queryDefinition.d());
				ObjectList<string> ids = new ObjectList<string>();
				CollectSelectedFields(ids, tableName, queryDefinition.d().hc());

				foreach (FieldDescriptor2 field in fields)
				{
					// Pseudo columns and fields for which bO() holds are never sent.
					if (DataUtils.Ar(field.Il("IsPseudoColumn"), false) || field.bO())
					{
						continue;
					}

					string column = field.A().ToLower();
					string header = GetColumnHeader(useDisplayOrStrippedNames, field, column);
					FieldDescriptor2 tableField = QueryMetadata.n(serviceContext, serviceContext.Dx("table")).p(column);
					if (!tableField.bF() && tableField.H() == 3 && DataUtils.sg(fieldValues.t(column)))
					{
						continue;
					}

					// Polymorphic fields, and nullable fields whose H() is 6, are sent as an empty
					// value flagged null:true instead of their given value.
					if (polymorphicList.IndexOf(column) != -1 || (nullableList.IndexOf(column) != -1 && field.H() == 6))
					{
						requestSettings.FZ("new:" + header, "");
						requestSettings.FZ("null:" + header, "true");
					}
					else if (fieldValues.t(column) != null)
					{
						string value = FormatFieldValue(field, fieldValues.t(column), null);
						requestSettings.FZ("new:" + header, value);
					}
				}

				StoreNewFieldValues();
				StorePolymorphicFields();
				// Only the first selected id is updated.
				requestSettings.FZ("id", ids.FT(0));
				requestSettings.FZ("connectionobject", connectionObjectName);
				((ExecutionHost)context).wS(new UpdateOperation(), requestSettings, this);
			}

			// The outcome of TryRunDml decides the report: per-row results under the
			// salesforceUpdateRow name, or the single-row output.
			if (isBatchUpdate)
			{
				ReportRowResults(ResultRows, result);
			}
			else
			{
				SetOutputRow(ResultRows);
			}
		}

		public string GetRequestName()
		{
			// Always returns null.
			string tableName = null;
			return tableName;
		}

		public void CollectRow(IResultRow rowData)
		{
			ResultRow dataReceiver = ((IHeaderOptions)rowData).L();
			ResultRows.Add(dataReceiver);
		}

		private void SetOutputRow(ResultList resultSet)
		{
			// No result rows produce no output. On success, @affectedrows 1 is written, then a
			// separate row with the id under the table's id column name; otherwise @affectedrows
			// is 0.
			if (resultSet.m() > 0)
			{
				ResultRow resultRow = (ResultRow)resultSet.t(0);
				if (DataUtils.Ar(resultRow.r("success"), false))
				{
					serviceContext.Fj("@affectedrows", "1");
					serviceContext.xI();

					string outputName = FindIdColumnName(useDisplayNames, (ConnectionHandle)connectionInfo, queryDefinition.d().B());
					serviceContext.Fj(outputName, resultRow.r("id"));
					serviceContext.xI();
				}
				else
				{
					serviceContext.Fj("@affectedrows", "0");
					serviceContext.xI();
				}
			}
		}
	}
}
