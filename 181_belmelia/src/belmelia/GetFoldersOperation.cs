/*
 * Lists mail folders with an EWS FindFolder SOAP call and turns the returned folders into result
 * rows. Execute picks the parent folders from a folder ID list, a folder name, or a default root
 * chosen by traversal. It adds optional extra properties, a restriction, sort order and paging,
 * then sends the envelope. A non-XML content type, a reply without NoError, or a SOAP fault ends
 * in a ProviderException, with a malformed ID first raised as a MalformedIdException.
 * ParseRestriction fills the shared filterPropertyMap while it is still null.
 */
using System;

namespace belmelia
{
	internal class GetFoldersOperation : SOAPBase, Exchange, IClassSrc
	{
		public void Execute(Catalog catalog)
		{
			this.catalog = catalog;

			Result result = new Result(this.catalog);
			DataSchema dataSchema = new DataSchema();

			InitDate();
			if (Util.IsPlatformClientAvailable())
			{
				Util.InitHttpSettings(catalog, null);
				this.m_http.SetProperty("UsePlatformHTTPClient=true");
			}
			String traversal = GetTraversal();
			String baseShape = "IdOnly";

			String parentFolderName = this.catalog.ValueOf("parentfoldername");
			String parentFolderId = this.catalog.ValueOf("parentfolderid");
			// This flag decides whether an archive table name is looked up; when it is false, null
			// is passed on to getParentFolderId.
			Boolean isExchangeOnline = Util.ParseBool(this.catalog.ValueOf("useinplacearchive"), false);
			String archiveTableName = null;
			if (isExchangeOnline)
				archiveTableName = Util.Coalesce(this.catalog.GetTable().ValueOf("ArchiveTableName"), null);

			String parent = "";
			// A folder ID takes precedence over a folder name; several IDs such as "a;b" each go
			// through getParentFolderId, and their outputs are concatenated into one
			// ParentFolderIds body.
			if (!Util.IsNullOrEmpty(parentFolderId))
			{
				String[] parentFolderIds = Util.Split(parentFolderId, ";");
				foreach (String p in parentFolderIds)
				{
					parent += getParentFolderId(p, false, this.catalog.ValueOf("platform"), isExchangeOnline, archiveTableName);
				}

			}
			else if (!Util.IsNullOrEmpty(parentFolderName))
			{
				// The name is lowercased first, so "Inbox" and "inbox" resolve the same parent.
				parent = getParentFolderId(parentFolderName.ToLower(), true, this.catalog.ValueOf("platform"), isExchangeOnline, archiveTableName);
			}
			else
			{

				// With no parent given, a Deep traversal starts only from root, while any other
				// traversal passes "root, publicfoldersroot".
				if (Util.EqualsIgnoreCase(traversal, "Deep"))
				{
					parent = getParentFolderId("root", true, this.catalog.ValueOf("platform"), isExchangeOnline, archiveTableName);
				}
				else
				{
					parent = getParentFolderId("root, publicfoldersroot", true, this.catalog.ValueOf("platform"), isExchangeOnline, archiveTableName);
				}

			}

			string schemaVersion = this.getSchemaVersion();
			string filter = this.catalog.ValueOf("filter");

			string restrictions = "";
			string additionalProperties = "";

			string sortOrder = Util.Coalesce(this.catalog.ValueOf("sortorder"), "");
			String indexedPageFolderView = "";
			String impersonationHeader = this.BuildImpersonationHeader(this.catalog.ValueOf("ImpersonationUser"), this.catalog.ValueOf("ImpersonationType"));

			// pagesize defaults to -1 and nextpage to 0; a page size of zero or less leaves
			// MaxEntriesReturned out of the paging element.
			int pageSize = Util.ParseInt(this.catalog.ValueOf("pagesize"), -1);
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
			indexedPageFolderView = getIndexedPageFolderView(nextPage, pageSize);
			SoapRequest qi = new SoapRequest(this.m_http);
			// Placeholders: {0} version, {1} traversal, {2} base shape, {3} additional properties,
			// {4} paging view, {5} restriction, {6} sort order, {7} parent folder IDs, {8}
			// impersonation header; restriction and sort order are inserted as given.
			String req = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n  xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n  xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{8}  </soap:Header>\r\n  <soap:Body>\r\n    <m:FindFolder Traversal=\"{1}\" >\r\n      <m:FolderShape>\r\n        <t:BaseShape>{2}</t:BaseShape>\r\n{3}      </m:FolderShape>\r\n{4}{5}{6}      <m:ParentFolderIds>\r\n{7}      </m:ParentFolderIds>\r\n    </m:FindFolder>\r\n  </soap:Body>\r\n</soap:Envelope>";
			qi.SetPostBody(Util.Format(req, new String[]{ schemaVersion, traversal, baseShape, additionalProperties, indexedPageFolderView, restrictions, sortOrder, parent, impersonationHeader }));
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



				int index = -1;
				Boolean includesLastItemInRange = false;
				// A reply without NoError is read from its FindFolderResponseMessage; the text "Id
				// is malformed." (compared ignoring case) yields a MalformedIdException, anything
				// else a ServiceException carrying the response code.
				if (response.IndexOf("NoError") < 0)
				{
					dataSchema.Define(FIND_FOLDER_RESPONSE_MESSAGE + "/ResponseCode", "ResponseCode");
					dataSchema.Define(FIND_FOLDER_RESPONSE_MESSAGE + "/MessageText", "MessageText");

					result.SetPrefix("");
					result.Conform(dataSchema, FIND_FOLDER_RESPONSE_MESSAGE, false);
					result.SetString(response);
					DataList<Row> dt = result.AsTable();
					if (Util.EqualsIgnoreCase(dt.GetRow(0).ValueOf("MessageText"), "Id is malformed."))
					{
						throw new MalformedIdException("Id is malformed.");
					}
					throw new ServiceException("ExchangeError [" + dt.GetRow(0).ValueOf("ResponseCode") + "]", dt.GetRow(0).ValueOf("MessageText"));
				}
				else if (response.IndexOf("<t:Message>") > 0)
				{
					// For a NoError reply containing t:Message, the attribute is read by text
					// search: the +2 skips the equals sign and opening quote, so
					// IncludesLastItemInRange="true" yields "true" up to the closing quote.
					index = response.IndexOf("IncludesLastItemInRange");
					if (index > 0)
					{
						string includesLastItemInRangeStr = response.Substring(index + "IncludesLastItemInRange".Length + 2);
						includesLastItemInRangeStr = includesLastItemInRangeStr.Substring(0, includesLastItemInRangeStr.IndexOf("\""));
						includesLastItemInRange = Util.ParseBool(includesLastItemInRangeStr, false);
					}
				}

				dataSchema.Define(ROOT_FOLDER + "@TotalItemsInView", "TotalItemsInView");
				dataSchema.Define(ROOT_FOLDER + "@IncludesLastItemInRange", "IncludesLastItemInRange");
				dataSchema.Define(ROOT_FOLDER + "@IndexedPagingOffset", "IndexedPagingOffset");

				// The folder rows are parsed by a new Result in parse mode, with the five element
				// paths under Folders given to ConformArray as array tags.
				result = new Result(this.catalog);
				result.SetParseMode(true);

				String foldersPath = ROOT_FOLDER + "/Folders";

				DataList<String> arrayTags = new DataList<String>();
				arrayTags.Add(foldersPath + "/Folder");
				arrayTags.Add(foldersPath + "/SearchFolder");
				arrayTags.Add(foldersPath + "/ContactsFolder");
				arrayTags.Add(foldersPath + "/TasksFolder");
				arrayTags.Add(foldersPath + "/CalendarFolder");

				result.ConformArray(dataSchema, arrayTags, true);
				// Hands the operation itself to the Result through its IClassSrc interface.
				result.SetExtendedTable(this);

				result.SetRootPath(ROOT_FOLDER);

				result.SetString(response);
				result.Execute();
			}
			catch (System.Exception e)
			{
				// Same fault handling as the other operations: a SOAP fault body replaces the
				// exception before it is wrapped.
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
				throw new ProviderException(e);
			}
			finally
			{
				qi.Close();
			}
		}


		/// <summary>
		/// With nextPage 100 and pageSize 50 this gives IndexedPageFolderView
		/// MaxEntriesReturned="50" BasePoint="Beginning" Offset="100"; with pageSize -1 the
		/// MaxEntriesReturned attribute is left out.
		/// </summary>
		private String getIndexedPageFolderView(int nextPage, int pageSize)
		{
			String indexedPageFolderView = "";
			String maxValue = "";
			if (pageSize > 0)
			{
				maxValue = "MaxEntriesReturned=\"" + pageSize + "\" ";
			}
			String indexedPageFolderViewContainer = "      <m:IndexedPageFolderView {0}BasePoint=\"Beginning\" Offset=\"" + nextPage + "\"/>\r\n";
			indexedPageFolderView = Util.Format(indexedPageFolderViewContainer, new String[]{ maxValue });
			return indexedPageFolderView;
		}


		public String GetKey()
		{
			String key = "";
			return key;
		}

		/// <summary>
		/// Builds filterPropertyMap only while it is null, by cloning the catalog's table schema
		/// and copying the table's columns keyed by other:internalname; the catalog is committed on
		/// every call, whether or not the map was built.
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

		public GetFoldersOperation()
		{
		}

		//EWS xml path constants
		private static String FIND_FOLDER_RESPONSE_MESSAGE = "/Envelope/Body/FindFolderResponse/ResponseMessages/FindFolderResponseMessage";
		/// <summary>
		/// Must stay declared after FIND_FOLDER_RESPONSE_MESSAGE: static fields initialize in
		/// textual order, and the reverse order would concatenate null and leave just /RootFolder.
		/// </summary>
		private static String ROOT_FOLDER = FIND_FOLDER_RESPONSE_MESSAGE + "/RootFolder";
		/// <summary>
		/// The five folder element kinds that Execute also passes to ConformArray as array tags.
		/// </summary>
		public static String[] folderColumnsToRemove = new String[]{ "Folder", "ContactsFolder", "CalendarFolder", "SearchFolder", "TasksFolder" };
	}
}
