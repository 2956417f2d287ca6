/*
 * Finds mail items with an EWS FindItem SOAP call and turns each returned item into a result row.
 * Execute chooses the parent folder from an ID, a folder name or the "*" default. It sends either
 * an indexed page view or, for the calendar folder with UseCalendarView set, a calendar view
 * bounded by start and end dates. Replies face the same checks as the folder listing (XML content
 * type, NoError, then SOAP fault), with failures wrapped in a ProviderException. A calendar reply
 * over the server's object limit is instead thrown as a plain ServiceException asking for a
 * smaller date interval.
 */
using System;

namespace belmelia
{
	internal class GetItemsOperation : SOAPBase, Exchange, IClassSrc
	{
		public void Execute(Catalog catalog)
		{
			this.catalog = catalog;

			Result result = new Result(this.catalog);
			DataSchema dataSchema = new DataSchema();

			InitDate();
			if (Util.IsPlatformClientAvailable())
			{
				Util.InitHttpSettings(this.catalog, null);
				this.m_http.SetProperty("UsePlatformHTTPClient=true");
			}
			String traversal = GetTraversal();
			String baseShape = "IdOnly";
			String folderName = this.catalog.ValueOf("foldername");
			String parentFolderId = this.catalog.ValueOf("parentfolderid");

			String parentFolderContainer = "";
			String schemaVersion = this.getSchemaVersion();
			string filter = this.catalog.ValueOf("filter");
			string restrictions = "";
			string additionalProperties = "";
			string sortOrder = Util.Coalesce(this.catalog.ValueOf("sortorder"), "");
			String indexedPageItemView = "";
			String calendarView = "";
			Boolean isCalendarView = Util.ParseBool(this.catalog.ValueOf("UseCalendarView"), false);

			// The archive table name is looked up only when useinplacearchive is true; otherwise
			// null is passed on.
			Boolean isExchangeOnline = Util.ParseBool(this.catalog.ValueOf("useinplacearchive"), false);
			String archiveTableName = null;
			if (isExchangeOnline)
				archiveTableName = Util.Coalesce(this.catalog.GetTable().ValueOf("ArchiveTableName"), null);


			// parentfolderid wins over foldername and is passed with false; a folder name, or "*"
			// when neither is given, is passed with true.
			if (!Util.IsNullOrEmpty(parentFolderId))
			{
				parentFolderContainer = getParentFolderId(parentFolderId, false, this.catalog.ValueOf("platform"), isExchangeOnline, archiveTableName);
			}
			else
			{
				if (!Util.IsNullOrEmpty(folderName))
				{
					parentFolderContainer = getParentFolderId(folderName, true, this.catalog.ValueOf("platform"), isExchangeOnline, archiveTableName);
				}
				else
				{
					parentFolderContainer = getParentFolderId("*", true, this.catalog.ValueOf("platform"), isExchangeOnline, archiveTableName);
				}
			}

			String impersonationHeader = this.BuildImpersonationHeader(this.catalog.ValueOf("ImpersonationUser"), this.catalog.ValueOf("ImpersonationType"));
			// pagesize drives the indexed page view, while limit is used only as
			// MaxEntriesReturned of a calendar view; both default to -1, which leaves the
			// attribute out.
			int pageSize = Util.ParseInt(this.catalog.ValueOf("pagesize"), -1);
			int limit = Util.ParseInt(this.catalog.ValueOf("limit"), -1);
			int nextPage = Util.ParseInt(this.catalog.ValueOf("nextpage"), 0);

			additionalProperties = this.ParseProperties(this.catalog);
			if (!Util.IsNullOrEmpty(additionalProperties))
			{
				String additionalPropertiesContainer = "        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n";
				additionalProperties = Util.Format(additionalPropertiesContainer, new String[]{ additionalProperties });
			}
			if (!Util.IsNullOrEmpty(filter))
			{
				String restrictionContainer = "      <m:Restriction>{0}</m:Restriction>\r\n";
				restrictions = Util.Format(restrictionContainer, new String[]{ filter });
			}
			// folderName may be null here, as when only parentfolderid was given, so it is
			// checked before ToLower is called on it.
			if (!Util.IsNullOrEmpty(folderName) && folderName.ToLower().Equals("calendar") && isCalendarView)
			{
				// A calendar view replaces paging and also drops the restriction and sort order
				// from the request; for any other folder, or with UseCalendarView off, the indexed
				// page view is used.
				calendarView = getCalendarView(limit, this.catalog.ValueOf("CalendarStartValue"), this.catalog.ValueOf("CalendarEndValue"));
				restrictions = "";
				sortOrder = "";
			}

			else
			{
				indexedPageItemView = getIndexedPageItemView(nextPage, pageSize);
			}


			SoapRequest qi = new SoapRequest(this.m_http);
			String req = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{8}  </soap:Header>\r\n  <soap:Body>\r\n    <m:FindItem Traversal=\"{1}\">\r\n      <m:ItemShape>\r\n        <t:BaseShape>{2}</t:BaseShape>\r\n{3}      </m:ItemShape>\r\n{4}{5}{6}      <m:ParentFolderIds>\r\n{7}      </m:ParentFolderIds>\r\n    </m:FindItem>\r\n  </soap:Body>\r\n</soap:Envelope>";
			// Placeholders follow the folder listing but for FindItem: {4} takes the calendar view
			// when one was built, else the indexed page view, and {8} is the impersonation header.
			qi.SetPostBody(Util.Format(req, new String[]{ schemaVersion, traversal, baseShape, additionalProperties, calendarView != "" ? calendarView : indexedPageItemView, restrictions, sortOrder, parentFolderContainer, impersonationHeader }));
			String response = "";
			try
			{
				response = new SoapClient().GetResponse(qi);
				String contentType = qi.GetContentType();

				if (contentType.ToLower().Contains("xml"))
				{
					result.SetContentType(contentType);
				}
				else
				{
					throw Errors.MakeBaseException("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new Object[]{ contentType });
				}
				// As in the folder listing, "Id is malformed." becomes a MalformedIdException and
				// any other error code a ServiceException.
				if (response.IndexOf("NoError") < 0)
				{
					dataSchema.Define("/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage/ResponseCode", "ResponseCode");
					dataSchema.Define("/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage/MessageText", "MessageText");

					result.SetPrefix("");
					result.Conform(dataSchema, "/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage", false);
					result.SetString(response);
					DataList<Row> dt = result.AsTable();
					if (Util.EqualsIgnoreCase(dt.GetRow(0).ValueOf("MessageText"), "Id is malformed."))
					{
						throw new MalformedIdException("Id is malformed.");
					}
					throw new ServiceException("ExchangeError [" + dt.GetRow(0).ValueOf("ResponseCode") + "]", dt.GetRow(0).ValueOf("MessageText"));
				}
				dataSchema.Define("/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage/RootFolder@TotalItemsInView", "TotalItemsInView");
				dataSchema.Define("/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage/RootFolder@IncludesLastItemInRange", "IncludesLastItemInRange");
				dataSchema.Define("/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage/RootFolder@IndexedPagingOffset", "IndexedPagingOffset");
				// Items are parsed with empty objects removed and the extended schema on; extended
				// columns come from RootFolder, and the row path is RootFolder followed by
				// whatever GetItemsPath returns for the folder name, which may be null here.
				result.SetParseMode(true);
				result.SetRemoveEmptyObjects(true);
				result.SetExtendedSchema(true);
				result.SetExtendedColumns(GetExtendedColumns("/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage/RootFolder"));
				result.Conform(dataSchema, "/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage/RootFolder" + GetItemsPath(folderName), true);
				result.SetExtendedTable(this);
				result.SetString(response);
				result.Execute();
			}
			catch (System.Exception e)
			{
				if (!Util.IsNullOrEmpty(response) && response.IndexOf("<s:Fault>") > -1)
				{
					dataSchema.Define("/Envelope/Body/Fault/faultcode", "ResponseCode");
					dataSchema.Define("/Envelope/Body/Fault/faultstring", "MessageText");

					result.SetPrefix("");
					result.Conform(dataSchema, "/Envelope/Body/Fault", false);
					result.SetString(response);
					DataList<Row> dt = result.AsTable();
					e = new ServiceException("ExchangeError [" + dt.GetRow(0).ValueOf("ResponseCode") + "]", dt.GetRow(0).ValueOf("MessageText"));
				}
				// With a calendar view, the server's paging-limit message, matched as a substring,
				// is replaced by a direct ServiceException asking for a shorter interval, thrown
				// without the ProviderException wrapper; the test looks only at isCalendarView,
				// not at the folder name.
				if (isCalendarView && Util.Contains(Util.GetMessage(e), "You have exceeded the maximum number of objects that can be returned for the find operation. Use paging to reduce the result size and try your request again.", true))
				{
					throw new ServiceException("500", "You have exceeded the maximum number of objects that can be returned for the find operation. Please give a smaller interval between start and end. The maximum limit is 1000.");
				}
				throw new ProviderException(e);
			}
			finally
			{
				qi.Close();
			}
		}

		/// <summary>
		/// A missing start is taken as the end moved by AdjustBy(-1), a missing end as the start
		/// moved by AdjustBy(1); both dates are then written as yyyy-MM-dd'T'HH:mm:ssZ, and any
		/// parse or format failure becomes a ServiceException reading "Error parsing date values.".
		/// </summary>
		private String getCalendarView(int maxEntries, String startDateStr, String endDateStr)
		{
			String maxValue = "";
			String indexedPageCalendarViewContainer = "      <m:CalendarView {0}StartDate=\"{1}\" EndDate=\"{2}\" />\r\n";
			DateValue st;
			DateValue ed;
			String output;
			if (maxEntries > 0)
			{
				maxValue = "MaxEntriesReturned=\"" + maxEntries + "\" ";
			}
			try
			{
				if (Util.IsNullOrEmpty(startDateStr))
				{
					ed = DateValue.Parse(endDateStr);
					st = DateValue.Parse(endDateStr);
					st.AdjustBy(-1);
				}
				else if (Util.IsNullOrEmpty(endDateStr))
				{
					st = DateValue.Parse(startDateStr);
					ed = DateValue.Parse(startDateStr);
					ed.AdjustBy(1);
				}
				else
				{
					st = DateValue.Parse(startDateStr);
					ed = DateValue.Parse(endDateStr);
				}
				endDateStr = ed.Format("yyyy-MM-dd'T'HH:mm:ssZ");
				startDateStr = st.Format("yyyy-MM-dd'T'HH:mm:ssZ");
			}
			catch (System.Exception)
			{
				throw new ServiceException("", "Error parsing date values.");
			}
			output = Util.Format(indexedPageCalendarViewContainer, new String[]{ maxValue, startDateStr, endDateStr });
			return output;
		}

		/// <summary>
		/// Like the folder paging element but with Offset before BasePoint: nextPage 20 and
		/// pageSize 10 give MaxEntriesReturned="10" Offset="20" BasePoint="Beginning".
		/// </summary>
		private String getIndexedPageItemView(int nextPage, int pageSize)
		{
			String indexedPageItemView = "";
			String maxValue = "";
			if (pageSize > 0)
			{
				maxValue = "MaxEntriesReturned=\"" + pageSize + "\" ";
			}
			String indexedPageItemViewContainer = "      <m:IndexedPageItemView {0}Offset=\"" + nextPage + "\" BasePoint=\"Beginning\"/>\r\n";
			indexedPageItemView = Util.Format(indexedPageItemViewContainer, new String[]{ maxValue });
			return indexedPageItemView;
		}


		public String GetKey()
		{
			String key = "";
			return key;
		}

		/// <summary>
		/// Same as the folder listing: the map is built only while null, and the catalog is
		/// committed on every call.
		/// </summary>
		public void ParseRestriction(Catalog catalog)
		{
			if (filterPropertyMap == null)
			{
				filterPropertyMap = (DataSchema) catalog.GetTable().Clone();
				SchemaUtil.Copy(filterPropertyMap, SchemaUtil.GetColumns(catalog, catalog.GetTableDefinition().ValueOf("tablename")), "other:internalname");
			}
			catalog.Commit();
		}

		public void setTableStructure(DataList<Row> columnDefinitions)
		{

		}
		public GetItemsOperation()
		{
		}
	}
}
