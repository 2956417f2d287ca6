/*
 * Runs SELECT queries as paged GET requests and turns each returned JSON item into a row. Execute
 * writes the URL, paging parameters and element mappings into the shared request attributes. It
 * then runs a streaming RequestExecutor with itself as the row source, and ApplyResponse handles
 * each item. ApplyResponse copies column values, decodes chosen columns, records the offset of the
 * next page and can stop reading early. Execute then hands that offset to the page provider.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace ConnectionProperties
{
	/// <summary>
	///		Declares the PagedQueryProcessor (Builds HTTP requests and parses responses for all select queries).
	/// </summary>
	internal class PagedQueryProcessor : BatchRequestProcessor, CallDefinition, IRowSource
	{
		/// <summary>
		/// Stays null until an item reports more data; null is what Execute passes to the page
		/// provider when there is no further page.
		/// </summary>
		private string nextOffset = null;
		/// <summary>
		/// -1 means no count has been read yet; it is set from the first item that carries a count.
		/// </summary>
		private int totalCount = -1;
		private bool hasSubItems = false;
        internal IPageProvider PageProvider;
        private string referenceColumn = null;
        private string[] decodeColumns;

		public void Execute(ContextHandle callContext)
		{
			ExecuteQuery(callContext);

            PageProvider = (IPageProvider) callContext.GetObject("pageprovider");

            ResultList<string> serializedProperties;
			int limit;
			int numRowsNeeded;
			string path;
			string offset;
            string parentpath;

            // Only SELECT is handled; anything else fails before a request is built.
            if (query.GetKind() != SqlNodeKind.Select)
            {
				throw ErrorMessages2.CreateError("500", "The SQL statement '{0}' is not supported.", query.GetSqlText());
			}
			
			// Links are requested only when the filter has a non-empty Finder value.
			queryDefinition.SetIncludeLinks(!PropertyNameValidator.IsNullOrEmpty(TypeMapper.GetFilterValue((FilterNode)query.GetSource().GetFilter(), "Finder")));

			queryDefinition.BuildRequest(query.GetSource(), query.GetKind());

			referenceColumn = GetReferenceColumn();
			decodeColumns = PropertyNameValidator.Split(filterInfo.GetProperty(BatchRequestProcessor.DecodeColumnsOption), ",");

			serializedProperties = queryDefinition.GetDistinctParents();
			hasSubItems = serializedProperties.Count() > 0;
			
			// Page size comes from the pagesize setting, 100 by default, and a query with no LIMIT
			// (-1) asks for one full page. For example, no LIMIT and no setting give
			// &limit=100&offset=0.
			limit = PropertyNameValidator.ToInt(connection.GetSetting("pagesize"), 100);
			numRowsNeeded = query.GetLimit().GetValue();
			if (numRowsNeeded == -1)
			{
				numRowsNeeded = limit;
			}
			
			path = request.GetAttribute("hosturl") + queryDefinition.GetResourcePath() + "?" + queryDefinition.GetQueryString();
			// The offset of this page comes from rows@next, or 0 on the first page.
			offset = context.GetValue("rows@next");
			offset = PropertyNameValidator.IsNullOrEmpty(offset) ? "0" : offset;

			// Linked-entity requests carry no limit or offset.
			if (!queryDefinition.HasLinkedEntity())
			{
                path += (numRowsNeeded == -1 ? "" : ("&limit=" + numRowsNeeded)) + "&offset=" + offset;
            }

            request.SetAttribute("repeatElementXpath", queryDefinition.GetItemsPath());
			request.SetAttribute("url", path);
			request.SetAttribute("requesttype", "GET");

			// For nested collections, each distinct parent becomes a sub-repeat path under the
			// items path, indexed in order.
			if (hasSubItems) 
			{
				string repeatelement = queryDefinition.GetItemsPath();

				for(int i = 0; i < serializedProperties.Count(); i++) 
				{
					request.SetAttributeAt("subrepeatelement", repeatelement + "/" + serializedProperties.Get(i), i);
				}
				
				ResultList<string[]> elementMap = queryDefinition.GetColumnMappings();
				for (int mapIndex = 0; mapIndex < elementMap.Count(); mapIndex++) {
					string[] elementArray = elementMap.Get(mapIndex);
					// Each mapping is name, path, parent. A root parent adds no segment and dotted
					// parents become path segments, so parent a.b and path c under /json/items map
					// to /json/items/a/b/c.
					parentpath = elementArray[2].Equals("root") ? "" : elementArray[2];
					parentpath = parentpath.Replace(".", "/");
					request.SetAttribute("elementmapname#", elementArray[0]);
					request.SetAttribute("elementmappath#", repeatelement + "/" + parentpath + "/" + elementArray[1]);
				}
			}

            context.Run(new RequestExecutor(this), request);
            
            // Runs after the request, so nextOffset reflects the items just read.
            PageProvider.SetNextPage(nextOffset);
        }

        /// <summary>
        /// Returns the lower-cased name of the first key column with a non-empty other:reference
        /// property, or null when none has one.
        /// </summary>
        private string GetReferenceColumn()
        {
            ColumnInfo columnItem;
            ColumnInfo[] columns = selectSource.GetColumns();
            for (int i = 0; i < columns.Length; i++)
            {
                columnItem = columns[i];
                if (columnItem.IsKey() && !PropertyNameValidator.IsNullOrEmpty(columnItem.GetProperty("other:reference"))) 
                {
                    return columnItem.GetName().ToLower();
                }
            }
            return null;
        }

        public void ApplyResponse(ContextHandle callContext)
        {
            int i;
            ODataQueryBuilder.ColumnValue r;
            string val;

            IItem item = callContext.GetItem();

            // Only the first item's count is kept.
            if (totalCount == -1)
            {
                totalCount = PropertyNameValidator.ToInt(item.GetAttribute("count"), -1);
            }

            for (i = 0; i < queryDefinition.GetSelectedColumns().GetSize(); i++)
            {
                r = queryDefinition.GetSelectedColumns().GetAt(i);
                
                // Every selected column is written into the context, except the key column when
                // the item already has a value for it.
                if (!(!PropertyNameValidator.IsNullOrEmpty(item.GetAttribute(r.Attribute.GetName())) && PropertyNameValidator.EqualsIgnoreCase(r.Attribute.GetName(), filterInfo.GetProperty(BatchRequestProcessor.KeyColumnNameKey))))
                {
                    context.SetValue(r.Attribute.GetName(), r.Value);
                }
            }

            // Decode columns come from the filter option as a comma list; each non-empty value is
            // decoded in place on the item.
            if (decodeColumns != null)
            {
                foreach (string q in decodeColumns)
                {
                    val = item.GetAttribute(PropertyNameValidator.NormalizeKey(q));
                    if (!PropertyNameValidator.IsNullOrEmpty(val))
                    {
                        item.SetAttribute(PropertyNameValidator.NormalizeKey(q), PropertyNameValidator.DecodeValue(val));
                    }
                }
            }
            // Computed once: when hasmore is true, the next offset is count plus this page's
            // offset, so count 25 and offset 0 give 25.
            if (nextOffset == null)
            {
                if (PropertyNameValidator.ToBool(item.GetAttribute("hasmore"), false)) 
                {
                    nextOffset = PropertyNameValidator.ToText(totalCount + PropertyNameValidator.ParseInt(item.GetAttribute("offset")));
                }    
            }

            // When a reference key column exists, the first item with a value for it stops further
            // processing.
            if (referenceColumn != null)
            {
                if (!PropertyNameValidator.IsNullOrEmpty(item.GetAttribute(referenceColumn)))
                {
                    context.StopProcessing();
                }
            }
        }
        
        /// <summary>
        /// Describes no extra info: an empty rsb:info element.
        /// </summary>
        public string BuildInfoXml()
        {
            SqlTextBuilder info = new SqlTextBuilder();
            info.Append("<rsb:info>");
            info.Append("</rsb:info>");
            return info.ToString();
        }
	}
}
