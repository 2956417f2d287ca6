/*
 * Deletes Dynamics CRM records through the context's dispatcher: one record named by its key
 * column, or every record listed in a temporary table when the query holds a DELETESELECT
 * statement. Execute fetches table metadata to resolve the internal table name, then picks the
 * path. Each dispatch passes this object as the callback, and AddResult appends the reported rows
 * to Rows. Rows is cleared between phases so its positions refer to the current phase only.
 */
using System;

namespace CrmConnector
{
	internal class DeleteOperation : CrmRequestBuilder, IConnector, IOperationCallback
	{
		/// <summary>
		/// In the bulk path it accumulates across all batches, so row k lines up with the k-th sent
		/// id.
		/// </summary>
		internal ObjectList Rows = new ObjectList();

		public string GetDescription()
		{
			DescriptionBuilder stringBuilder = new DescriptionBuilder();
			stringBuilder.qD("<rsb:info       desc='Executes the delete method.'>");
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
			Rows.Clear();
			requestParams.Io("tablename", rstaParentObject.no("Table"));
			((Dispatcher)(object)rstaParentObject).Hn(new FetchRequestBuilder(), requestParams, this);
			// Stops at the first metadata row whose tablename equals the Table input, ignoring
			// case; with no match, table and query:table stay unset.
			int i = 0;
			DataRow row;
			do
			{
				if (i >= Rows.u())
				{
					break;
				}
				row = (DataRow)Rows.O(i);
				if (row.x("tablename").ToLower().Equals(rstaParentObject.no("Table").ToLower()))
				{
					requestParams.Io("table", GetCaseSensitiveName(row.x("internaltablename")));
					requestParams.Io("query:table", GetCaseSensitiveName(row.x("internaltablename")));
					break;
				}
				i++;
			}
			while (true);
			Rows.Clear();
			LanguageService languageService = (LanguageService)rstaParentObject.nv("language.service");
			ClientSettings queryConfig = languageService.KC("_query");
			// A non-empty DELETESELECT entry selects the bulk path; otherwise the id must come
			// from the inputs.
			string text = queryConfig.ns("DELETESELECT");
			if (StringUtil.Na(text))
			{
				this.ExecuteSingleDelete(rstaParentObject, bttHelper);
			}
			else
			{
				ExecuteBulkDelete(text, rstaParentObject, bttHelper);
			}
		}

		/// <summary>
		/// Writes each non-empty id in rsts[startIndex..endIndex], clipped to the array end, under
		/// entityid:request plus its absolute index, and appends it to ht. Example: 250 rows with
		/// startIndex 200 and endIndex 299 give keys entityid:request200 to entityid:request249 and
		/// entitycount 50; an empty id leaves a gap in the keys and lowers the count.
		/// </summary>
		private void AddEntityIds(ClientSettings[] rsts, int startIndex, int endIndex, ObjectList ht)
		{
			if (rsts.Length == 0)
			{
				return;
			}
			int num = 0;
			for (int j = startIndex; j <= endIndex && j < rsts.Length; j++)
			{
				string text = rsts[j].ns("id");
				if (!StringUtil.Na(text))
				{
					requestParams.Io("entityid:request" + j, text);
					ht.Add(text);
					num++;
				}
			}
			requestParams.Io("entitycount", "" + num);
			requestParams.Io("entitystartIndex", "" + startIndex);
		}

		private void ExecuteBulkDelete(string query, ConnectorContext rstaParentObject, DeploymentProfile bttHelper)
		{
			if (!isOnline)
			{
				throw ExceptionFactory.u("ExecuteMergeException", "Batch UPDATE queries (UPDATE-SELECT) are not supported in CRM 4.0 and 2011.");
			}
			string text = rstaParentObject.no("Table").ToLower();
			if (StringUtil.UH("listmember", text) || StringUtil.UH("campaignitem", text))
			{
				throw ExceptionFactory.u("ExecuteDeleteException", "The table '{0}' does not support BULK operations.", text);
			}
			// NameMatcher.L reads the temporary table name starting six characters past the first
			// " FROM "; if that text is absent or starts the query, the name stays empty and the
			// call throws.
			string text2 = "";
			if (query.IndexOf(" FROM ") > 0)
			{
				text2 = NameMatcher.L(query, query.IndexOf(" FROM ") + 6);
			}
			if (StringUtil.Na(text2))
			{
				throw ExceptionFactory.u("ExecuteDeleteException", "Unable to determine the name of the temporary table used to perform the bulk operation.");
			}
			ClientSettings[] primaryKeys = RetrieveEntities(rstaParentObject, text2);
			int num = GetBatchSize();
			ObjectList hashtable = new ObjectList();
			int num2 = primaryKeys.Length;
			// Ceiling division: 250 ids at a batch size of 100 give 3 batches.
			int num3 = ((num2 % num != 0) ? (num2 / num + 1) : (num2 / num));
			requestParams.Io("entityset", text);
			for (int j = 0; j < num3; j++)
			{
				AddEntityIds(primaryKeys, j * num, (j + 1) * num - 1, hashtable);
				((Dispatcher)(object)rstaParentObject).Hn(bttHelper.CreatePaging(), requestParams, this);
			}
			// Response row k is reported against the k-th id collected in hashtable.
			ColumnInfo[] resultHeaders = GetResultInfoColumns(rstaParentObject);
			for (int k = 0; k < Rows.u(); k++)
			{
				DataRow row = (DataRow)Rows.O(k);
				string id = hashtable.O(k).ToString();
				bool success = StringUtil.t(row.x("success"), false);
				string statusCode = StringUtil.Un(row.x("errors_statuscode"), "");
				string message = StringUtil.Un(row.x("errors_message"), "");
				SetResultInfo(rstaParentObject, id, success, statusCode, message, resultHeaders);
			}
			if (hashtable.u() > Rows.u())
			{
				for (int l = Rows.u(); l < hashtable.u(); l++)
				{
					// This reads hashtable at the position of each sent id, so rows with an
					// empty id are not counted.
					SetResultInfo(rstaParentObject, hashtable.O(l).ToString(), false, "0", ExceptionFactory.y("Dynamics CRM did not {0} this record due to a previous error.", "DELETE"), resultHeaders);
				}
			}
			rstaParentObject.aR("success", "true");
			rstaParentObject.Ks();
			LoadEntityMetadata(rstaParentObject, text2);
		}

		private void ExecuteSingleDelete(ConnectorContext rstaParentObject, DeploymentProfile bttHelper)
		{
			((Dispatcher)(object)rstaParentObject).Hn(new ColumnQueryCommand(), requestParams, this);
			// Each key column needs a non-empty input under its column name. That value becomes id
			// and the column's internal name becomes primarykey; with several key columns the last
			// one wins.
			for (int i = 0; i < Rows.u(); i++)
			{
				DataRow columnInformation = (DataRow)Rows.O(i);
				if (columnInformation.x("IsKey").ToLower().Equals("true"))
				{
					if (!StringUtil.Na(requestParams.ns(columnInformation.x("columnname"))))
					{
						requestParams.Io("id", requestParams.ns(columnInformation.x("columnname")));
						requestParams.Io("primarykey", columnInformation.x("internalcolumnname"));
						continue;
					}
					throw ExceptionFactory.u("ExecuteDeleteException", "The Id must be specified to delete an entity in Dynamics CRM.");
				}
			}
			Rows.Clear();
			SendDeleteRequest(bttHelper);
			// Each response row gives two pushes: one after id is set on the context, then one
			// with a new row from Kl holding the response's values.
			for (int j = 0; j < Rows.u(); j++)
			{
				rstaParentObject.aR("id", requestParams.ns("id"));
				rstaParentObject.Ks();
				DataRow row = (DataRow)Rows.O(j);
				DataRow row2 = ((EntityAdapter)(object)rstaParentObject.Kl()).c();
				row2.w(row.B());
				rstaParentObject.Ks();
			}
		}

		/// <summary>
		/// Uses the profile's formatter by default, its entity writer for listmember and its field
		/// reader for campaignitem; the last two also set primary key properties. An empty "table"
		/// value throws.
		/// </summary>
		private void SendDeleteRequest(DeploymentProfile bttHelper)
		{
			IConnector request = bttHelper.CreateFormatter();
			string text = context.no("table");
			if (StringUtil.Na(text))
			{
				throw ExceptionFactory.u("ExecuteOperationException", "The table name was not specified.");
			}
			if (text.ToLower().Equals("listmember"))
			{
				request = bttHelper.CreateEntityWriter();
				SetPrimaryKeyProperties(requestParams);
			}
			else if (text.ToLower().Equals("campaignitem"))
			{
				request = bttHelper.CreateFieldReader();
				SetPrimaryKeyProperties(requestParams);
			}
			requestParams.Io("entityset", GetCaseSensitiveName(text));
			((Dispatcher)(object)context).Hn(request, requestParams, this);
		}

		/// <summary>
		/// Every dispatched response reaches this class here, wrapped as a DataRow through
		/// EntityAdapter.c.
		/// </summary>
		public void AddResult(ClientSettings rowl)
		{
			DataRow row = ((EntityAdapter)(object)rowl).c();
			Rows.Add(row);
		}
	}
}
