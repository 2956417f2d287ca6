/*
 * ListTablesCommand lists SharePoint lists as tables. Its Execute gates on schemaname, passes Opt,
 * Row and itself to Re, and writes one TABLE row per collected list. When showversionviews is on,
 * it also writes one VIEW row per list, named with a _Versions suffix. The keys it writes, such as
 * internaltablename, basetemplate, isversionview and originaltablename, are the ones
 * ListColumnsCommand reads from its list lookup. UploadDocumentCommand checks and stages the file
 * input, then sends an spsUploadDocument request to SharePointRequestHandler.
 */
using System.IO;

namespace SharePointConnector
{
	class ListTablesCommand : BulkOperationBase, ICommand, IResponseHandler
	{
		public void Execute(IRequestContext context)
		{
			bool showVersionViews;
			// This is the same gate as the column listing: work goes on only when hY holds for
			// schemaname or Ko matches it with SOAP.
			bool check = ODataHelper.hY(context.YY("schemaname")) || ODataHelper.Ko("SOAP", context.YY("schemaname"));
			if(!check)
			{
				return;
			}
			Initialize(context);
			// Tables are listed only when Capabilities.sb holds. Version views also need
			// showversionviews, default false, and Capabilities.sD. Rows is cleared before each Re
			// call, so each pass starts from an empty Rows.
			check = !Capabilities.sb(context);
			if(!check)
			{
				this.Rows.Clear();
				((IQueryExecutor)context).Re(new Opt(), Row, this);
				AddTableEntries();
			}
			showVersionViews = Connection.OA("showversionviews", false);
			check = !showVersionViews;
			if(!check)
			{
				check = !Capabilities.sD(context);
				if(!check)
				{
					this.Rows.Clear();
					((IQueryExecutor)context).Re(new Opt(), Row, this);
					this.AddVersionEntries();
				}
			}
		}
		public void AddTableEntries()
		{
			// usedNames is local, so MakeUniqueKey enforces uniqueness within one call only.
			// Tables and version views are checked against separate sets.
			global::PropertyBag usedNames = new global::PropertyBag();
			bool useSimpleNames = ODataHelper.Kq(Connection.wR("usesimplenames"), false);
			for(int index = 0; index < this.Rows.S(); index++)
			{
				ODataMessage list = (ODataMessage)this.Rows.p(index);
				string tableName = "";
				bool check = !useSimpleNames;
				if(!check)
				{
					tableName = ODataHelper.hi(list.k("title"));
				}
				else
				{
					tableName = ODataHelper.hB(list.k("title"));
				}
				// The converted title is made unique before it is written, while internaltablename
				// keeps the raw title.
				tableName = BulkOperationBase.MakeUniqueKey(tableName, usedNames);
				Request.bA("TableName", tableName);
				Request.bA("TableType", "TABLE");
				Request.bA("originaltablename", "");
				Request.bA("isversionview", "false");
				Request.bA("other:listID", list.k("id"));
				Request.bA("internaltablename", list.k("title"));
				// Missing itemcount, basetemplate and defaultviewurl values are written as empty
				// strings. other:baseType is written as read, with no fallback.
				check = list.k("itemcount") == null;
				if(!check)
				{
					Request.bA("itemcount", list.k("itemcount"));
				}
				else
				{
					Request.bA("itemcount", "");
				}
				check = list.k("basetemplate") == null;
				if(!check)
				{
					Request.bA("basetemplate", list.k("basetemplate"));
					// libraryPathValue is added only for a DocumentLibrary whose default view URL
					// is non-empty per hY.
					check = !ODataHelper.Ko("DocumentLibrary", list.k("basetemplate")) || ODataHelper.hY(list.k("defaultviewurl"));
					if(!check)
					{
						Request.bA("libraryPathValue", BulkOperationBase.GetViewFolderName(list));
					}
				}
				else
				{
					Request.bA("basetemplate", "");
				}
				check = list.k("defaultviewurl") == null;
				if(!check)
				{
					Request.bA("defaultviewurl", list.k("defaultviewurl"));
				}
				else
				{
					Request.bA("defaultviewurl", "");
				}
				Request.bA("other:baseType", list.k("basetype"));
				Request.bA("BaseCatalogName", Connection.Rz());
				Request.bA("BaseSchemaName", Connection.wA());
				Request.hs();
			}
		}
		public void AddVersionEntries()
		{
			global::PropertyBag usedNames = new global::PropertyBag();
			bool useSimpleNames = ODataHelper.Kq(Connection.wR("usesimplenames"), false);
			for(int index = 0; index < this.Rows.S(); index++)
			{
				ODataMessage list = (ODataMessage)this.Rows.p(index);
				string tableName;
				bool check = !useSimpleNames;
				if(!check)
				{
					tableName = ODataHelper.hi(list.k("title"));
				}
				else
				{
					tableName = ODataHelper.hB(list.k("title"));
				}
				tableName = BulkOperationBase.MakeUniqueKey(tableName, usedNames);
				// The _Versions suffix goes on both names after the uniqueness check.
				// originaltablename points back at the source list's raw title.
				Request.bA("internaltablename", list.k("title") + "_Versions");
				Request.bA("tablename", tableName + "_Versions");
				Request.bA("originaltablename", list.k("title"));
				Request.bA("isversionview", "true");
				Request.bA("other:listID", list.k("id"));
				Request.bA("TableType", "VIEW");
				// Unlike the table pass, itemcount is written without an empty-string fallback,
				// and no libraryPathValue or other:baseType is added.
				Request.bA("itemcount", list.k("itemcount"));
				check = list.k("basetemplate") == null;
				if(!check)
				{
					Request.bA("basetemplate", list.k("basetemplate"));
				}
				else
				{
					Request.bA("basetemplate", "");
				}
				check = list.k("defaultviewurl") == null;
				if(!check)
				{
					Request.bA("defaultviewurl", list.k("defaultviewurl"));
				}
				else
				{
					Request.bA("defaultviewurl", "");
				}
				Request.bA("BaseCatalogName", Connection.Rz());
				Request.bA("BaseSchemaName", Connection.wA());
				Request.hs();
			}
		}
		public string GetSchema()
		{
			string schema = "";
			return (schema);
		}
		/// <summary>
		/// Converts the item with H and appends the result to Rows.
		/// </summary>
		public void AddListItem(PropertyBag item)
		{
			ODataMessage row = ((IItemResult)(object)item).H();
			this.Rows.Add(row);
		}
	}
	class UploadDocumentCommand : ICommand
	{
		public void Execute(IRequestContext context)
		{
			string library = context.YY("Library");
			ClientConnection connection = (ClientConnection)context.Yl("connection");
			// The connection's _subsite is set to the folder name derived from the Library
			// parameter, before any input is checked.
			connection.Tz("_subsite", BulkOperationBase.GetFolderName(library));
			string file = context.YY("File");
			string fileContent = context.YY("FileContent");
			object fileParameter = BulkOperationBase.FindParameter(context, "File");
			PropertyBag request;
			// A File parameter of type ResultHandler is staged as FileUploadStream.
			bool check = !(fileParameter is ResultHandler);
			if(!check)
			{
				context.bw("FileUploadStream", fileParameter);
			}
			check = ODataHelper.hY(file);
			if(!check)
			{
				connection.W(ActionTypes.bnz, "UploadDocument");
			}
			// At least one source is required. A 500 FeedState is thrown when hY holds for both
			// FileContent and File and no stream:content object exists.
			check = !ODataHelper.hY(fileContent) || !ODataHelper.hY(file) || context.Yl("stream:content") != null;
			if(!check)
			{
				throw new FeedState("500", "One of File, FileContent or Content must be specified.");
			}
			// When hY holds for FileContent and stream:content exists, stream:content becomes
			// FileUploadStream, replacing any ResultHandler staged from File.
			check = !ODataHelper.hY(fileContent) || context.Yl("stream:content") == null;
			if(!check)
			{
				context.bw("FileUploadStream", context.Yl("stream:content"));
			}
			// Library is sent under both Library and list. Name and ChunkSize are passed as given.
			request = phw.E();
			request.bl("File", file);
			request.bl("FileContent", fileContent);
			request.bl("Library", library);
			request.bl("list", library);
			request.bl("Name", context.YY("Name"));
			request.bl("operationname", "spsUploadDocument");
			request.bl("ChunkSize", context.YY("ChunkSize"));
			((IQueryExecutor)context).bT(new SharePointRequestHandler(), request);
		}
		/// <summary>
		/// Returns null.
		/// </summary>
		public string GetSchema()
		{
			string schema = null;
			return (schema);
		}
	}
}
