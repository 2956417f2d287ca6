/*
 * Inserts Dynamics CRM records: one record from the request inputs, or every row of a temporary
 * table when the query holds an INSERTSELECT statement. Execute stores LanguageService and Query
 * for the single path to read. The single path copies inputs under a new: prefix, resolves the
 * internal table name and turns the matching column metadata into indexed propertytype,
 * propertyname and propertyvalue entries. It then sends the insert through a request chosen by
 * table. Responses arrive through AddResult into Results, which is cleared before each request
 * phase; the bulk path takes each result's id from the response itself.
 */
using System;

namespace CrmConnector
{
	internal class PostOperation : CrmRequestBuilder, IConnector, IOperationCallback
	{
		internal LanguageService LanguageService;

		internal ClientSettings Query;

		internal ObjectList Results = new ObjectList();

		public string GetDescription()
		{
			DescriptionBuilder stringBuilder = new DescriptionBuilder();
			stringBuilder.qD("<rsb:info       desc='Executes the post method.'>");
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
			string text = Query.ns("INSERTSELECT");
			if (StringUtil.Na(text))
			{
				this.ExecuteSingleInsert(rstaParentObject, bttHelper);
			}
			else
			{
				ExecuteBulkInsert(text, rstaParentObject, bttHelper);
			}
		}

		private void ExecuteBulkInsert(string query, ConnectorContext rstaParentObject, DeploymentProfile bttHelper)
		{
			if (!isOnline)
			{
				throw ExceptionFactory.u("ExecutePostExceptions", "Batch INSERT queries (INSERT-SELECT) aren't supported in CRM 4.0 and 2011.");
			}
			string text = rstaParentObject.no("Table").ToLower();
			if (StringUtil.UH("listmember", text) || StringUtil.UH("campaignitem", text))
			{
				throw ExceptionFactory.u("ExecutePostExceptions", "The table '{0}' does not support BULK operations.", text);
			}
			string text2 = "";
			if (query.IndexOf(" FROM ") > 0)
			{
				text2 = NameMatcher.L(query, query.IndexOf(" FROM ") + 6);
			}
			if (StringUtil.Na(text2))
			{
				throw ExceptionFactory.u("ExecutePostExceptions", "Unable to determine the name of the temporary table used to perform the bulk operation.");
			}
			ClientSettings[] array = RetrieveEntities(rstaParentObject, text2);
			int num = GetBatchSize();
			int num2 = array.Length;
			// Ceiling division: 250 rows at a batch size of 100 give 3 batches. No id list is
			// collected, so ids come from each response row.
			int num3 = ((num2 % num != 0) ? (num2 / num + 1) : (num2 / num));
			for (int i = 0; i < num3; i++)
			{
				BuildUpdateRecords(array, false, i * num, (i + 1) * num - 1, text, null);
				SendBulkRequest(bttHelper);
			}
			ColumnInfo[] resultHeaders = GetResultInfoColumns(rstaParentObject);
			for (int j = 0; j < Results.u(); j++)
			{
				DataRow row = (DataRow)Results.O(j);
				string id = row.x("id");
				bool success = StringUtil.t(row.x("success"), false);
				string statusCode = StringUtil.Un(row.x("errors_statuscode"), "");
				string message = StringUtil.Un(row.x("errors_message"), "");
				SetResultInfo(rstaParentObject, id, success, statusCode, message, resultHeaders);
			}
			// Rows beyond the responses received are reported as failures with an empty id.
			if (array.Length > Results.u())
			{
				for (int k = Results.u(); k < array.Length; k++)
				{
					SetResultInfo(rstaParentObject, "", false, "0", ExceptionFactory.y("Dynamics CRM did not {0} this record due to a previous error.", "ADD"), resultHeaders);
				}
			}
			rstaParentObject.aR("success", "true");
			rstaParentObject.Ks();
			LoadEntityMetadata(rstaParentObject, text2);
		}

		private void ExecuteSingleInsert(ConnectorContext rstaParentObject, DeploymentProfile bttHelper)
		{
			string[] array = requestParams.KX();
			ClientSettings connectionConfig = LanguageService.KC("_connection");
			bool flag = StringUtil.t(connectionConfig.ns("usedisplaynames"), false);
			// Inputs whose value matches a listed word under NameMatcher.J are dropped; the rest
			// are copied to new:<name> so columns can be looked up by name below.
			for (int i = 0; i < array.Length; i++)
			{
				bool flag2 = true;
				string text = requestParams.ns(array[i]);
				if (NameMatcher.J(text, "table") || NameMatcher.J(text, "@x-http-method") || NameMatcher.J(text, "querylocator") || NameMatcher.J(text, "externalidcolumn") || NameMatcher.J(text, "callerid"))
				{
					flag2 = false;
				}
				if (flag2)
				{
					requestParams.Io("new:" + array[i], text);
				}
			}
			Results.Clear();
			requestParams.Io("tablename", rstaParentObject.no("Table"));
			requestParams.Io("entityset", rstaParentObject.no("Table"));
			((Dispatcher)(object)rstaParentObject).Hn(new FetchRequestBuilder(), requestParams, this);
			// Takes the first metadata row whose tablename equals the Table input, ignoring case;
			// with no match, internaltablename stays unset and table keeps its input value.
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
			Results.Clear();
			// num2 is the next slot in the indexed property lists, advanced once per column
			// written.
			int num2 = 0;
			((Dispatcher)(object)rstaParentObject).Hn(new ColumnQueryCommand(), requestParams, this);
			for (int j = 0; j < Results.u(); j++)
			{
				row = (DataRow)Results.O(j);
				// Columns are matched by their lowercased name, passed through StringUtil.NU when
				// usedisplaynames is on (default off); columns with no new: value are skipped.
				string text2 = (flag ? StringUtil.NU(row.x("columnname")).ToLower() : row.x("columnname").ToLower());
				string text3 = requestParams.ns("new:" + text2);
				if (StringUtil.Na(text3))
				{
					continue;
				}
				// A supplied key value is rejected when useLegacyTypeMap is set; otherwise it is
				// sent as newid and not added as a property.
				if (row.x("IsKey").ToLower().Equals("true"))
				{
					if (useLegacyTypeMap)
					{
						throw ExceptionFactory.u("ExecutePostException", "The Id cannot be specified when inserting an entity in Dynamics CRM.");
					}
					requestParams.Io("newid", text3);
					continue;
				}
				// Read-only columns, statuscode and statecode cannot be inserted and throw.
				if (row.x("IsReadOnly").ToLower().Equals("true"))
				{
					throw ExceptionFactory.u("ExecutePostException", "Could not update the read-only column {0}.", row.x("ColumnName"));
				}
				if (row.x("internalcolumnname").ToLower().Equals("statuscode"))
				{
					throw ExceptionFactory.u("ExecutePostException", "The data could not be inserted: The StatusCode was specified. Update the StatusCode after the insert.");
				}
				if (row.x("internalcolumnname").ToLower().Equals("statecode"))
				{
					throw ExceptionFactory.u("ExecutePostException", "The data could not be inserted: The StateCode was specified. Update the StateCode after the insert.");
				}
				requestParams.HM("propertytype", row.x("DataSourceDataType"), num2);
				requestParams.HM("propertyname", row.x("OriginalName"), num2);
				bool flag3 = StringUtil.t(connectionConfig.ns("UseNameForPickListValue"), true);
				// The raw value is sent when the column has no Values list or
				// UseNameForPickListValue is off (default on); otherwise ValidateOptionValue maps
				// it.
				if (StringUtil.Na(row.x("Values")) || !flag3)
				{
					requestParams.HM("propertyvalue", text3, num2);
				}
				else
				{
					requestParams.HM("propertyvalue", CrmRequestBuilder.ValidateOptionValue(row.x("OriginalName"), row.x("DataSourceDataType"), text3, row.x("Values"), null), num2);
				}
				num2++;
			}
			if (!StringUtil.Na(requestParams.ns("internaltablename")))
			{
				requestParams.Io("table", requestParams.ns("internaltablename"));
			}
			Results.Clear();
			SendInsertRequest(bttHelper);
			// Each response row yields one output push carrying its Id.
			for (int k = 0; k < Results.u(); k++)
			{
				row = (DataRow)Results.O(k);
				rstaParentObject.aR("Id", row.x("Id"));
				rstaParentObject.Ks();
			}
		}

		/// <summary>
		/// Uses the profile's metadata provider by default; listmember switches to the schema
		/// loader and campaignitem to the list reader. Both fill the entity and parent ids from
		/// new: inputs and set primary key properties. An empty "table" value throws.
		/// </summary>
		private void SendInsertRequest(DeploymentProfile bttHelper)
		{
			string text = context.no("table");
			IConnector request = bttHelper.CreateMetadataProvider();
			if (StringUtil.Na(text))
			{
				throw ExceptionFactory.u("ExecuteOperationException", "The table name was not specified.");
			}
			if (text.ToLower().Equals("listmember"))
			{
				request = bttHelper.CreateSchemaLoader();
				// Here usedisplaynames is read from the connection field and defaults to on; it
				// chooses the display-named inputs over the _id ones.
				if (StringUtil.t(connection.ns("usedisplaynames"), true))
				{
					requestParams.Io("entityid", context.no("new:entity"));
					requestParams.Io("listid", context.no("new:marketing_list"));
				}
				else
				{
					requestParams.Io("entityid", context.no("new:entityid_id"));
					requestParams.Io("listid", context.no("new:listid_id"));
				}
				SetPrimaryKeyProperties(requestParams);
			}
			else if (text.ToLower().Equals("campaignitem"))
			{
				request = bttHelper.CreateListReader();
				requestParams.Io("entityid", context.no("new:entityid_id"));
				requestParams.Io("campaignid", context.no("new:campaignid_id"));
				SetPrimaryKeyProperties(requestParams);
			}
			requestParams.Io("entityset", GetCaseSensitiveName(text));
			((Dispatcher)(object)context).Hn(request, requestParams, this);
		}

		/// <summary>
		/// Builds the batch payload and sends it to the profile's optional handler.
		/// </summary>
		private void SendBulkRequest(DeploymentProfile bttHelper)
		{
			BuildBulkRequest();
			((Dispatcher)(object)context).Hn(bttHelper.CreateOptionalHandler(), requestParams, this);
		}

		/// <summary>
		/// Wraps each reported row as a DataRow and appends it to Results.
		/// </summary>
		public void AddResult(ClientSettings rowl)
		{
			DataRow row = ((EntityAdapter)(object)rowl).c();
			Results.Add(row);
		}
	}
}
