/*
 * Runs one Marketo SOAP operation chosen by the SOAPOperation input, after loading column metadata
 * for the queried table and turning the query's options and updates into request attributes.
 * Execute restores paging state from a "rows@next" token, sets up the request, fetches the column
 * list into LeadColumns, and passes the prepared input to an operation class together with this
 * router. AdvancePage counts pages in PageOffset against MaxItems and writes the next token. Both
 * methods share these fields, so Execute must run first. An operation name that matches no branch
 * sends no request.
 */
using          MarketoConnector;
using          System;

namespace MarketoConnector
{
	internal class MarketoOperationRouter : ActionBase, IConnectorAction
	{
		protected internal ExecutionContext Context;

		protected internal string SoapOperation;

		protected internal JsonResponse[] LeadColumns;

		protected internal string KeyColumn = "";

		protected internal string KeyValue = "";

		/// <summary>
		/// -1 means no item limit; the read branches set it from MaxOutputItems.
		/// </summary>
		protected internal int MaxItems = -1;

		protected internal int PageOffset = 0;

		public string GetDescription()
		{
			StringAccumulator builder = new StringAccumulator();
			builder.fD("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
			builder.fD("<input name='*'              desc='Inputs may vary for various operations.' />");
			builder.fD("<output name='id'            desc='Id of the returned entity.' />");
			builder.fD("<output name='*'             desc='Entities may be returned with many values.' />");
			builder.fD("</rsb:info>");
			string description = builder.ToString();
			return description;
		}

		public void Execute(ExecutionContext context)
		{
			Context = context;
			JsonResponse input = Context.DD();
			input.CZ(Context.DB());
			// The token has the form "offset|nextpage" written by AdvancePage; for "25|abc",
			// PageOffset becomes 25 and Offset is set to "abc".
			if (!StringSplitter.uV(input.CG("rows@next")))
			{
				string[] nextParts = StringSplitter.Ki(input.CG("rows@next"), "|");
				PageOffset = StringSplitter.h(nextParts[0], 0);
				input.Jv("Offset", nextParts[1]);
			}
			RequestSetup.b(Context, input);
			JsonResponse metadataInput = Context.DD();
			LanguageService language = (LanguageService)Context.Dx("language.service");
			JsonResponse query = language.DD("_query");
			JsonResponse update = language.DD("_update");
			metadataInput.Jv("query:table", StringSplitter.Y(query.CG("Table"), ""));
			metadataInput.Jv("connectionobject", StringSplitter.Y(input.CG("connectionobject"), ""));
			// Every later step reads these rows as column descriptions (columnName, isKey,
			// datatype, isreadonly, other:apiname, other:xpath), so they are loaded before any
			// branch runs.
			LeadColumns = Context.BH(new RecordFetchRequest(), metadataInput);
			AddColumnMappings(input);
			SoapOperation = StringSplitter.Y(input.CG("SOAPOperation"), "");
			if (SoapOperation.Equals("GetMultipleLeads"))
			{
				QueryOptionsMapper.CopyRequestOptions(query, input, new string[] { "SOAPWhere", "SOAPIncludeAttributes", "Limit" });
				if (!StringSplitter.uV(input.CG("MaxOutputItems")))
				{
					MaxItems = StringSplitter.h(input.CG("MaxOutputItems"), -1);
					// Only the items still owed are requested: MaxOutputItems 100 with PageOffset
					// 25 gives BatchSize 75; once the offset reaches the limit, no BatchSize is
					// set.
					if (MaxItems - PageOffset > 0)
					{
						input.Jv("BatchSize", StringSplitter.uJ(MaxItems - PageOffset));
					}
				}
				// When lead ids are wanted for REST, only the Id attribute is requested.
				if (StringSplitter.O(input.CG("GetLeadIdsForRest"), false))
				{
					input.Jv("soapincludeattributes", "Id");
				}
				Context.ae(new MarketoOpsConnector(), input, this);
			}
			else if (SoapOperation.Equals("SyncMultipleLeads"))
			{
				AddUpdateAttributes(update, input);
				Context.ae(new MarketoOpsConnector(), input, this);
			}
			else if (SoapOperation.Equals("GetMObjects"))
			{
				QueryOptionsMapper.CopyRequestOptions(query, input, new string[] { "SOAPWhere", "Limit" });
				if (!StringSplitter.uV(input.CG("MaxOutputItems")))
				{
					MaxItems = StringSplitter.h(input.CG("MaxOutputItems"), -1);
				}
				Context.ae(new MarketoOpsMObjects(), input, this);
			}
			else if (SoapOperation.Equals("SyncMObjects"))
			{
				AddUpdateAttributes(update, input);
				Context.ae(new MarketoOpsMObjects(), input, this);
			}
			else if (SoapOperation.Equals("GetTags"))
			{
				QueryOptionsMapper.CopyRequestOptions(query, input, new string[] { "SOAPWhere", "Limit" });
				if (!StringSplitter.uV(input.CG("MaxOutputItems")))
				{
					MaxItems = StringSplitter.h(input.CG("MaxOutputItems"), -1);
				}
				Context.ae(new MarketoTagsSelector(), input, this);
			}
			else if (SoapOperation.Equals("GetChannels"))
			{
				QueryOptionsMapper.CopyRequestOptions(query, input, new string[] { "SOAPWhere", "Limit" });
				if (!StringSplitter.uV(input.CG("MaxOutputItems")))
				{
					MaxItems = StringSplitter.h(input.CG("MaxOutputItems"), -1);
				}
				Context.ae(new MarketoChannelsQuery(), input, this);
			}
			else if (SoapOperation.Equals("GetLeadChanges"))
			{
				QueryOptionsMapper.CopyRequestOptions(query, input, new string[] { "SOAPWhere", "Limit" });
				if (!StringSplitter.uV(input.CG("MaxOutputItems")))
				{
					MaxItems = StringSplitter.h(input.CG("MaxOutputItems"), -1);
					if (MaxItems - PageOffset > 0)
					{
						input.Jv("BatchSize", StringSplitter.uJ(MaxItems - PageOffset));
					}
				}
				Context.ae(new MarketoActivitiesQuery(), input, this);
			}
			else if (SoapOperation.Equals("GetCampaignsForSource"))
			{
				QueryOptionsMapper.CopyRequestOptions(query, input, new string[] { "SOAPWhere", "Limit" });
				if (!StringSplitter.uV(input.CG("MaxOutputItems")))
				{
					MaxItems = StringSplitter.h(input.CG("MaxOutputItems"), -1);
				}
				Context.ae(new MarketoCampaignsQuery(), input, this);
			}
			else if (SoapOperation.Equals("RequestCampaign"))
			{
				// Maps each lower-case column name, plus three campaign columns, to its real
				// spelling for the filter below.
				ParameterMap<string, string> columnNames = new ParameterMap<string, string>();
				for (int i = 0; i < LeadColumns.Length; i++)
				{
					columnNames.j(LeadColumns[i].CG("columnName").ToLower(), LeadColumns[i].CG("columnName"));
				}
				string[] campaignColumns = new string[] { "CampaignSource", "CampaignId", "CampaignName" };
				foreach (string campaignColumn in campaignColumns)
				{
					columnNames.j(campaignColumn.ToLower(), campaignColumn);
				}
				JsonResponse where = language.DD("_where");
				string[] whereKeys = language.DD("_where").Co();
				StringAccumulator filter = new StringAccumulator();
				// Builds a SOAPWhere such as "CampaignName<EQ>Spring;CampaignId<EQ>7"; a key
				// missing from the map adds only the separator.
				for (int i = 0; i < whereKeys.Length; i++)
				{
					if (i > 0)
					{
						filter.fD(";");
					}
					if (columnNames.ContainsKey(whereKeys[i]))
					{
						filter.fD(columnNames.A(whereKeys[i])).fD("<EQ>").fD(where.CG(whereKeys[i]));
					}
				}
				input.Jv("SOAPWhere", filter.ToString());
				Context.ae(new MarketoCampaignsQuery(), input, this);
			}
		}

		/// <summary>
		/// A column with an API name is mapped by name; otherwise a column with an xpath is mapped
		/// by response path; columns with neither are not mapped.
		/// </summary>
		private void AddColumnMappings(JsonResponse input)
		{
			foreach (JsonResponse column in LeadColumns)
			{
				if (!StringSplitter.uV(column.CG("other:apiname")))
				{
					input.Jv("colAPIName#", column.CG("other:apiname"));
					input.Jv("colName#", column.CG("columnName"));
				}
				else if (!StringSplitter.uV(column.CG("other:xpath")))
				{
					input.Jv("XMLResponsePath#", column.CG("other:xpath"));
					input.Jv("XMLResponseAttrName#", column.CG("columnName"));
				}
			}
		}

		/// <summary>
		/// Returns the first column flagged as key, or an empty string when there is none.
		/// </summary>
		private string FindKeyColumn()
		{
			foreach (JsonResponse column in LeadColumns)
			{
				if (StringSplitter.O(column.CG("isKey"), false))
				{
					return column.CG("columnName");
				}
			}
			return "";
		}

		private void AddUpdateAttributes(JsonResponse updates, JsonResponse input)
		{
			ParameterMap<string, int> columnIndexes = new ParameterMap<string, int>();
			for (int i = 0; i < LeadColumns.Length; i++)
			{
				columnIndexes.j(LeadColumns[i].CG("columnName").ToLower(), i);
			}
			KeyColumn = FindKeyColumn();
			// The key name and value go into the request before any updated columns, and only when
			// a key value was supplied.
			KeyValue = StringSplitter.Y(input.CG(KeyColumn), "");
			if (KeyValue.Length > 0)
			{
				input.Jv("xmlRequestAttrName#", KeyColumn);
				input.Jv("xmlRequestAttrValue#", KeyValue);
			}
			string[] updateKeys = updates.Co();
			foreach (string key in updateKeys)
			{
				// A column may carry only one value here; several line items need distinct "#n"
				// keys.
				if (updates.CU(key) > 1)
				{
					throw new ConnectorException("MarketoADO", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
				}
				string columnName = key;
				int itemIndex = 0;
				// A key such as LineItem_Description#2 is split at the "#" into the column name to
				// look up and itemIndex 2; without a "#", itemIndex stays 0 and the whole key is
				// the name.
				int hashPosition = columnName.IndexOf("#");
				if (hashPosition >= 0)
				{
					itemIndex = StringSplitter.h(StringHelper.l(columnName, hashPosition + 1), 0);
					columnName = StringHelper.Y(columnName, 0, hashPosition);
				}
				// Unknown columns and read-only columns are skipped silently rather than sent.
				if (!columnIndexes.ContainsKey(columnName.ToLower()))
				{
					continue;
				}
				int columnIndex = columnIndexes.A(columnName.ToLower());
				string dataType = LeadColumns[columnIndex].CG("datatype");
				string readOnly = LeadColumns[columnIndex].CG("isreadonly");
				if (StringSplitter.O(readOnly, false))
				{
					continue;
				}
				// Index 0 writes the bare column name; a positive index keeps the "#n" suffix so
				// separate items stay apart.
				if (itemIndex > 0)
				{
					input.Jv("xmlRequestAttrName#", columnName + "#" + itemIndex);
				}
				else
				{
					input.Jv("xmlRequestAttrName#", columnName);
				}
				// Boolean values are sent lower-cased, for example "True" as "true"; other types
				// go through StringSplitter.uZ.
				if (StringHelper.h(dataType, "boolean"))
				{
					input.Jv("xmlRequestAttrValue#", updates.CG(key).ToLower());
				}
				else
				{
					input.Jv("xmlRequestAttrValue#", StringSplitter.uZ(updates.CG(key)));
				}
			}
		}

		public void AdvancePage(JsonResponse page)
		{
			// With MaxItems 2, the first call raises PageOffset to 1 and writes a token, and the
			// second raises it to 2, which ends paging without a token; later calls do nothing. A
			// negative MaxItems never stops paging here.
			bool limitReached = MaxItems >= 0 && PageOffset >= MaxItems;
			if (!limitReached)
			{
				PageOffset++;
				// A page with no nextpage value also ends paging.
				bool lastPage = StringSplitter.uV(page.CG("nextpage")) || (PageOffset >= MaxItems && MaxItems >= 0);
				if (!lastPage)
				{
					page.Jv("rows@next", PageOffset + "|" + page.CG("nextpage"));
				}
				Context.DC();
			}
		}
	}
}
