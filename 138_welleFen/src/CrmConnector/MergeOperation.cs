/*
 * Updates Dynamics CRM records: a single record from the request inputs, or every record of a
 * temporary table when the query holds an UPDATESELECT statement. Execute stores LanguageService
 * and Query, which ExecuteSingleUpdate then reads, so Execute must run first. The single path
 * gathers inputs, resolves the internal table name and walks the column metadata to fill indexed
 * propertytype, propertyname and propertyvalue lists. It then sends either a state change or a
 * general update. All responses arrive through AddResult into Results, which is cleared before
 * each request phase.
 */
using System;

namespace CrmConnector
{
	internal class MergeOperation : CrmRequestBuilder, IConnector, IOperationCallback
	{
		internal LanguageService LanguageService;

		internal ClientSettings Query;

		internal ObjectList Results = new ObjectList();

		/// <summary>
		/// ColumnNames and ColumnValues are parallel: index k of each holds one input's name and
		/// value.
		/// </summary>
		internal ObjectList ColumnNames = new ObjectList();

		internal ObjectList ColumnValues = new ObjectList();

		public string GetDescription()
		{
			DescriptionBuilder stringBuilder = new DescriptionBuilder();
			stringBuilder.qD("<rsb:info       desc='Executes the merge method.'>");
			stringBuilder.qD("<input name='*' desc='Inputs may vary for various operations.' />");
			stringBuilder.qD("</rsb:info>");
			string stringBuilder2 = stringBuilder.ToString();
			return stringBuilder2;
		}

		public void Execute(ConnectorContext rstaParentObject)
		{
			Initialize(rstaParentObject);
			DeploymentProfile bttHelper = DeploymentProfile.Create(deploymentType);
			ApplySecurityContext(bttHelper);
			LanguageService = (LanguageService)rstaParentObject.nv("language.service");
			Query = LanguageService.KC("_query");
			string text = Query.ns("UPDATESELECT");
			if (StringUtil.Na(text))
			{
				ExecuteSingleUpdate(rstaParentObject, bttHelper);
			}
			else
			{
				ExecuteBulkUpdate(text, rstaParentObject, bttHelper);
			}
		}

		private void ExecuteBulkUpdate(string query, ConnectorContext rstaParentObject, DeploymentProfile bttHelper)
		{
			if (!isOnline)
			{
				throw ExceptionFactory.u("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.");
			}
			string text = rstaParentObject.no("Table").ToLower();
			if (StringUtil.UH("listmember", text) || StringUtil.UH("campaignitem", text))
			{
				throw ExceptionFactory.u("ExecuteMergeException", "The table '{0}' does not support BULK operations.", text);
			}
			string text2 = "";
			if (query.IndexOf(" FROM ") > 0)
			{
				text2 = NameMatcher.L(query, query.IndexOf(" FROM ") + 6);
			}
			if (StringUtil.Na(text2))
			{
				throw ExceptionFactory.u("ExecuteMergeException", "Unable to determine the name of the temporary table used to perform the bulk operation.");
			}
			ClientSettings[] integrationRows = RetrieveEntities(rstaParentObject, text2);
			int num = GetBatchSize();
			ObjectList hashtable = new ObjectList();
			int num2 = integrationRows.Length;
			// Ceiling division: 250 rows at a batch size of 100 give 3 batches. BuildUpdateRecords
			// receives each batch's index range and collects the ids into hashtable.
			int num3 = ((num2 % num != 0) ? (num2 / num + 1) : (num2 / num));
			for (int i = 0; i < num3; i++)
			{
				BuildUpdateRecords(integrationRows, true, i * num, (i + 1) * num - 1, text, hashtable);
				BuildBulkRequest();
				((Dispatcher)(object)rstaParentObject).Hn(bttHelper.CreateAuxHandler(), requestParams, this);
			}
			ColumnInfo[] resultHeaders = GetResultInfoColumns(rstaParentObject);
			// Response row j is reported against the j-th id in hashtable.
			for (int j = 0; j < Results.u(); j++)
			{
				DataRow row = (DataRow)Results.O(j);
				string id = hashtable.O(j).ToString();
				bool success = StringUtil.t(row.x("success"), false);
				string statusCode = StringUtil.Un(row.x("errors_statuscode"), "");
				string message = StringUtil.Un(row.x("errors_message"), "");
				SetResultInfo(rstaParentObject, id, success, statusCode, message, resultHeaders);
			}
			// Missing responses are counted against all temporary-table rows and reported as
			// failures with an empty id.
			if (integrationRows.Length > Results.u())
			{
				for (int k = Results.u(); k < integrationRows.Length; k++)
				{
					SetResultInfo(rstaParentObject, "", false, "0", ExceptionFactory.y("Dynamics CRM did not {0} this record due to a previous error.", "UPDATE"), resultHeaders);
				}
			}
			rstaParentObject.aR("success", "true");
			rstaParentObject.Ks();
			LoadEntityMetadata(rstaParentObject, text2);
		}

		private void ExecuteSingleUpdate(ConnectorContext rstaParentObject, DeploymentProfile bttHelper)
		{
			string[] array = requestParams.KX();
			ClientSettings queryConfig = LanguageService.KC("_query");
			ClientSettings connectionConfig = LanguageService.KC("_connection");
			string text = queryConfig.ns("NullUpdates");
			// With usedisplaynames on (default off), metadata column names pass through
			// StringUtil.NU before comparison.
			bool flag = StringUtil.t(connectionConfig.ns("usedisplaynames"), false);
			text = text.ToLower();
			// An input is skipped when its value matches one of the listed words under
			// NameMatcher.J; every other input's name and value are appended to ColumnNames and
			// ColumnValues.
			for (int i = 0; i < array.Length; i++)
			{
				bool flag2 = true;
				string text2 = requestParams.ns(array[i]);
				if (NameMatcher.J(text2, "table") || NameMatcher.J(text2, "@x-http-method") || NameMatcher.J(text2, "querylocator") || NameMatcher.J(text2, "externalidcolumn") || NameMatcher.J(text2, "callerid"))
				{
					flag2 = false;
				}
				if (flag2)
				{
					ColumnNames.Add(array[i]);
					ColumnValues.Add(text2);
				}
			}
			Results.Clear();
			requestParams.Io("tablename", rstaParentObject.no("Table"));
			requestParams.Io("entityset", rstaParentObject.no("Table"));
			((Dispatcher)(object)rstaParentObject).Hn(new FetchRequestBuilder(), requestParams, this);
			// Takes the first metadata row whose tablename equals the Table input, ignoring case;
			// if none matches, the fallback below uses the table input directly.
			int num = 0;
			DataRow row;
			do
			{
				if (num >= Results.u())
				{
					break;
				}
				row = (DataRow)Results.O(num);
				if (row.x("tablename").ToLower().Equals(rstaParentObject.no("Table").ToLower()))
				{
					requestParams.Io("internaltablename", GetCaseSensitiveName(row.x("internaltablename")));
					requestParams.Io("query:table", GetCaseSensitiveName(row.x("internaltablename")));
					break;
				}
				num++;
			}
			while (true);
			if (StringUtil.Na(requestParams.ns("internaltablename")))
			{
				requestParams.Io("internaltablename", GetCaseSensitiveName(rstaParentObject.no("table")));
				requestParams.Io("query:table", GetCaseSensitiveName(rstaParentObject.no("table")));
			}
			if (rstaParentObject.no("table").ToLower().Equals("listmember"))
			{
				throw ExceptionFactory.u("ExecuteMergeException", "The ListMember table does not support the update operation");
			}
			if (rstaParentObject.no("table").ToLower().Equals("campaignitem"))
			{
				throw ExceptionFactory.u("ExecuteMergeException", "The CampaignItem table does not support the update operation.");
			}
			// primarykey is blanked before the column query; the key column found below sets it
			// again.
			requestParams.Io("primarykey", "");
			Results.Clear();
			((Dispatcher)(object)rstaParentObject).Hn(new ColumnQueryCommand(), requestParams, this);
			// num2 is the next slot in the indexed property lists and grows once per property
			// written, so the three entries at one index describe one column.
			int num2 = 0;
			for (int j = 0; j < Results.u(); j++)
			{
				row = (DataRow)Results.O(j);
				// A key column sets primarykey to its original name and id to the input under its
				// column name, then skips value matching; a missing input throws.
				if (row.x("IsKey").ToLower().Equals("true"))
				{
					requestParams.Io("primarykey", row.x("originalname"));
					if (!StringUtil.Na(requestParams.ns(row.x("columnname"))))
					{
						requestParams.Io("id", requestParams.ns(row.x("columnname")));
						continue;
					}
					throw ExceptionFactory.u("ExecuteMergeException", "The {0} column must be specified to update an entity in Dynamics CRM.", row.x("columnname"));
				}
				string text3 = (flag ? StringUtil.NU(row.x("columnname")).ToLower() : row.x("columnname").ToLower());
				bool flag3 = false;
				// Each input whose lowercased name equals this column adds one property at slot
				// num2.
				for (int k = 0; k < ColumnNames.u(); k++)
				{
					string text4 = ColumnNames.O(k).ToString().ToLower();
					if (!text4.Equals(text3))
					{
						continue;
					}
					requestParams.HM("propertytype", row.x("DataSourceDataType"), num2);
					requestParams.HM("propertyname", row.x("OriginalName"), num2);
					if (row.x("isreadonly").ToLower().Equals("true"))
					{
						throw ExceptionFactory.u("ExecuteMergeException", "Could not update the read-only column {0}.", text3);
					}
					string internalName = row.x("internalcolumnname").ToLower();
					bool flag4 = StringUtil.t(connectionConfig.ns("UseNameForPickListValue"), true);
					// The raw value is sent for statuscode, statecode, columns with no Values
					// list, or when UseNameForPickListValue is off (default on); otherwise
					// ValidateOptionValue maps it against the column's Values.
					if (internalName.Equals("statuscode") || internalName.Equals("statecode") || StringUtil.Na(row.x("values")) || !flag4)
					{
						requestParams.HM("propertyvalue", ColumnValues.O(k).ToString(), num2);
					}
					else
					{
						requestParams.HM("propertyvalue", CrmRequestBuilder.ValidateOptionValue(row.x("OriginalName"), row.x("DataSourceDataType"), ColumnValues.O(k).ToString(), row.x("Values"), null), num2);
					}
					num2++;
					flag3 = true;
				}
				// Columns listed in NullUpdates but not supplied are sent as explicit nulls. Each
				// name in the lowercased list is matched whole.
				if (!flag3 && IsListedColumn(text, text3))
				{
					requestParams.HM("propertytype", row.x("DataSourceDataType"), num2);
					requestParams.HM("propertyname", row.x("OriginalName"), num2);
					requestParams.HM("propertyvalue", "", num2);
					requestParams.Io("null:" + text3, "true");
					num2++;
				}
			}
			// flag5 marks a statecode or statuscode property and flag6 marks any other; mixing
			// them throws. Example: setting only statecode and statuscode fills StateCode and
			// StatusCode and takes the state request.
			bool flag5 = false;
			bool flag6 = false;
			for (int l = 0; l < requestParams.nU("propertyname"); l++)
			{
				string propertyName = requestParams.II("propertyname", l).ToLower();
				if (propertyName.Equals("statecode"))
				{
					requestParams.Io("StateCode", requestParams.II("propertyvalue", l));
					flag5 = true;
				}
				else if (propertyName.Equals("statuscode"))
				{
					requestParams.Io("StatusCode", requestParams.II("propertyvalue", l));
					flag5 = true;
				}
				else
				{
					flag6 = true;
				}
			}
			if (!StringUtil.Na(requestParams.ns("internaltablename")))
			{
				requestParams.Io("table", requestParams.ns("internaltablename"));
			}
			if (flag5 && flag6)
			{
				throw ExceptionFactory.u("ExecuteMergeException", "You cannot include any other fields when updating StateCode and StatusCode.");
			}
			Results.Clear();
			// State changes go through StateRequestBuilder, and each response row is copied into a
			// new output row before returning.
			if (flag5)
			{
				((Dispatcher)(object)rstaParentObject).Hn(new StateRequestBuilder(), requestParams, this);
				for (int m = 0; m < Results.u(); m++)
				{
					DataRow resultRow = (DataRow)Results.O(m);
					DataRow row2 = ((EntityAdapter)(object)rstaParentObject.Kl()).c();
					row2.w(resultRow.B());
					rstaParentObject.Ks();
				}
				return;
			}
			((Dispatcher)(object)rstaParentObject).Hn(bttHelper.CreateFilterBuilder(), requestParams, this);
			for (int n = 0; n < Results.u(); n++)
			{
				DataRow resultRow2 = (DataRow)Results.O(n);
				DataRow row3 = ((EntityAdapter)(object)rstaParentObject.Kl()).c();
				row3.w(resultRow2.B());
				row3.aj("Id", requestParams.ns("Id"));
				rstaParentObject.Ks();
			}
		}

		/// <summary>
		/// Wraps each reported row as a DataRow and appends it to Results.
		/// </summary>
		public void AddResult(ClientSettings rowl)
		{
			DataRow row = ((EntityAdapter)(object)rowl).c();
			Results.Add(row);
		}

		/// <summary>
		/// Splits the comma list and compares each trimmed part to name with exact, case-sensitive
		/// equality. Example: "name, phone" matches "phone" but not "ph".
		/// </summary>
		private static bool IsListedColumn(string list, string name)
		{
			foreach (string part in list.Split(','))
			{
				if (part.Trim().Equals(name))
				{
					return true;
				}
			}
			return false;
		}
	}
}
