/*
 * Updates a single Salesforce row. ExecuteUpdate tries the bulk path when usebulkapi is true and
 * the DML path otherwise. Only when neither reports handling the request does it build request
 * options itself: a "new:" value for each writable column, null markers for columns listed as null
 * or empty, and a row id from the query filter. It then runs an UpdateOperation with itself as
 * sink. CollectRow gathers returned rows into resultRows, and WriteUpdateResult turns the first
 * row into @affectedrows and id context values.
 */
using System;
namespace SalesforceConnector
{
	internal class UpdateRowRequest : SalesforceCommand, IOperation, IQueryProgress
	{
		public void ExecuteUpdate(IExecutionContext executionContext)
		{
			this.Initialize(executionContext);
			this.requestOptions.Ts("objectname", SalesforceCommand.ResolveConceptualName(this.useFriendlyNames, this.connection, this.query.i().b()));
			bool handledByBulk = false;
			bool handledByDml = false;
			string functionName = "salesforceUpdateRow";
			bool useBulkApi = SafeStringUtil.yH(this.connection.sG("usebulkapi"), false);
			if (useBulkApi)
			{
				handledByBulk = this.ExecuteBulkQuery(this);
			}
			else
			{
				handledByDml = this.ExecuteDml(functionName, this);
			}
			string tableName = this.query.i().b();
			// The request is built by hand only when neither the bulk path nor the DML path
			// handled it.
			if (!handledByBulk && !handledByDml)
			{
				IOptionBag options = executionContext.Ih();
				SessionConfigurator.ApplyConnectionSettings(executionContext, options);
				options.Ts("query:table", tableName);
				options.Ts("connectionobject", this.connection.sG("connectionobject"));
				// Null and empty column lists come as comma lists and are lower-cased to match the
				// lower-cased field names below.
				string nullColumnText = this.queryBuilder.t(this.query.i()).ToLower();
				string emptyColumnText = this.queryBuilder.n(this.query.i()).ToLower();
				ResultList<string> nullColumns = SafeStringUtil.GS(ColumnPathHelper.Tl(nullColumnText, ","));
				ResultList<string> emptyColumns = SafeStringUtil.GS(ColumnPathHelper.Tl(emptyColumnText, ","));
				ColumnDescriptor[] fields = MetadataHelper.XP(executionContext, tableName).XY();
				ConnectorTypeMap<string, string> values = this.BuildFieldMap(this.query.i());
				ItemList<string> ids = new ItemList<string>();
				this.CollectFilterFields(ids, tableName, this.query.i().Ph());
				for (int i = 0; i < fields.Length; i++)
				{
					ColumnDescriptor field = fields[i];
					if (!SafeStringUtil.yH(field.FM("IsPseudoColumn"), false))
					{
						if (!field.jO())
						{
							string name = field.Q().ToLower();
							string label = SalesforceCommand.GetFieldLabel(this.useFriendlyNames, field, name);
							ColumnDescriptor target = MetadataHelper.XP(this.context, this.context.AX("table")).E(name);
							// A column whose target metadata fails both checks is written only
							// when the update supplies a non-empty value for it.
							if (target.jE() || target.b() != 3 || !SafeStringUtil.Pd(values.U(name)))
							{
								// Columns listed as null, or listed as empty with b() equal to 6,
								// are sent as an empty value plus a null:<label>=true flag. Other
								// columns are sent only when a value was supplied.
								if (nullColumns.IndexOf(name) != -1 || (emptyColumns.IndexOf(name) != -1 && field.b() == 6))
								{
									this.requestOptions.Ts("new:" + label, "");
									this.requestOptions.Ts("null:" + label, "true");
								}
								else
								{
									if (values.U(name) != null)
									{
										string value = SalesforceCommand.FormatTimeValue(field, values.U(name), null);
										this.requestOptions.Ts("new:" + label, value);
									}
								}
							}
						}
					}
				}
				this.WriteNewFieldValues();
				this.WritePolymorphicFields();
				// The row id sent is the first value CollectFilterFields gathered from the query's
				// filter.
				this.requestOptions.Ts("id", ids.lM(0));
				this.requestOptions.Ts("connectionobject", this.connectionObject);
				((IQueryRunner)executionContext).NM(new UpdateOperation(), this.requestOptions, this);
			}
			// DML results are read as SOAP rows; bulk and hand-built updates report through
			// WriteUpdateResult.
			if (handledByDml)
			{
				this.ReadSoapResults(this.resultRows, functionName);
			}
			else
			{
				this.WriteUpdateResult(this.resultRows);
			}
		}
		public string GetUpdateResultText()
		{
			string result = null;
			return result;
		}
		public void CollectRow(IOptionBag row)
		{
			IResultRow item = ((IResultSource)row).a();
			this.resultRows.Add(item);
		}
		private void WriteUpdateResult(ResultList results)
		{
			if (results.j() > 0)
			{
				IResultRow row = (IResultRow)results.GG(0);
				if (SafeStringUtil.yH(row.L("success"), false))
				{
					this.context.su("@affectedrows", "1");
					this.context.IM();
					this.context.su("id", row.L("id"));
					this.context.IM();
					return;
				}
				this.context.su("@affectedrows", "0");
				this.context.IM();
			}
		}
	}
}
