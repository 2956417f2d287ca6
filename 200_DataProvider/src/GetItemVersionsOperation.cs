/*
 * Reads the version history of one list item through the REST Versions endpoint and emits one
 * output row per version. Accept builds columnIndex, which maps each requested internalname to its
 * output position, and then sends a GET. The parser calls ProcessFieldProperties for each returned
 * node, which maps node fields to columns through FindColumnIndex and pushes a row.
 * ApplyComplexValue flattens lookup, user, taxonomy and content type values to strings and puts
 * ids in a companion "_id" column. A fault recorded by the parser is thrown after the request.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;

using System.Security.Policy;

namespace DataProvider
{
		internal class GetItemVersionsOperation : global::DataProvider.IIdentified, global::DataProvider.IStreamReader
		{
			private global::DataProvider.RequestContext context;

		    /// <summary>
		    /// Maps each normalized column name to its output position; built in Accept and read by
		    /// every ProcessFieldProperties call.
		    /// </summary>
		    private global::DataProvider.CookieJar columnIndex;


			public void Accept(global::DataProvider.RequestContext context)
		    {
				this.context = context;
				
				global::DataProvider.ResponseParser parser = new global::DataProvider.ResponseParser(this, false);
		        global::DataProvider.SharePointSession session = new global::DataProvider.SharePointSession(context, parser);
		        session.ApplyConnectionSettings();

		        string listName = context.GetInput("originaltablename");
		        if (global::DataProvider.StringUtil.IsNullOrEmpty(listName))
		            throw global::DataProvider.SharePointMessages.CreateException("SharePointException", "A list name must be specified.", new object[0]);
		
		        string itemId = context.GetInput("itemid");
		        if (global::DataProvider.StringUtil.IsNullOrEmpty(itemId))
		            throw global::DataProvider.SharePointMessages.CreateException("SharePointException", "A item id must be specified.", new object[0]);
	
	            // A repeated name is stored under name + "_id": inputs Title, Author, Author give
	            // Title→0, Author→1, Author_id→2, and ApplyComplexValue fills position 2 with the
	            // lookup id. A third occurrence overwrites the _id entry.
	            this.columnIndex = new global::DataProvider.CookieJar();
		        global::System.Int32 count = this.context.GetInputCount("internalname");
		        for (global::System.Int32 e = 0; e < count; ++e)
	            {
					string name = global::DataProvider.StringUtil.NormalizeName(this.context.GetInputAt("internalname", e));
		            if (!this.columnIndex.ContainsKey((global::System.Object) name))
		                this.columnIndex.Put(name, (global::System.Object) e);
		            else
		            	this.columnIndex.Put(name + "_id", (global::System.Object) e);
	            }

		        // The list name and item id are URL-encoded before being substituted for {0} and
		        // {1}.
		        String urlFormat = session.GetApiBaseUrl() + "/lists/getbytitle('{0}')/Items({1})/Versions";

		        String url = global::DataProvider.StringUtil.Format(urlFormat, session.EncodeUrlParts(new global::System.String[] {
		                listName,
		                itemId
		            }));

		        // Rows are pushed from parser callbacks while this call runs, not after it
		        // returns.
		        session.SendRequest(context, url, "GET", null);

		        // The fault is checked only after the request, so rows pushed before it remain in
		        // the output.
		        if (parser.GetFault() != null)
		            throw parser.GetFault();

		    }
		
		    public string GetIdentifier()
		    {
		        global::System.String identifier = null;
		        return identifier;
		    }

	        /// <summary>
	        /// Runs once per version node. It turns on append mode and sets the column map on the
	        /// output record, then fills a value list sized to the requested column count and
	        /// pushes it as a row; fields that were not requested are dropped.
	        /// </summary>
	        public void ProcessFieldProperties(global::DataProvider.ResponseNode node)
	        {
	            this.context.GetOutputRecord().SetAppend(true);
	            this.context.GetOutputRecord().SetColumnIndex(this.columnIndex);
	
	            DataProvider.TypeMappingList values = new global::DataProvider.TypeMappingList();
	            values.Resize(this.columnIndex.GetCount());

	            for (int x = 0; x < node.Names.GetCount(); x++)
	            {
	                // Names are decoded before lookup so they can match the normalized requested
	                // names.
	                string name = DataProvider.FieldTypeMapper.DecodeListName((string) node.Names.GetAt(x));
	                object value = node.Values.GetAt(x);
	                this.ApplyValue(values, name, value);
	            }

	            this.context.GetOutputRecord().SetValues(values);
	            this.context.PushRow();
	        }

	        /// <summary>
	        /// Strings are stored as they are. A nested node with results is treated as
	        /// multi-valued and each member node is appended; any other node is flattened as one
	        /// complex value. Other value types and unrequested names are ignored.
	        /// </summary>
	        private void ApplyValue(global::DataProvider.TypeMappingList values, global::System.String fieldName, global::System.Object value)
	        {
	            global::System.Int32 index = this.FindColumnIndex(fieldName);
	
		        if (index != -1)
	            {
		            if (value is string)
	                {
	                    values.SetAt(index, (global::System.String) value);
		            }
	                else if(value is global::DataProvider.ResponseNode)
	                {
	                    global::DataProvider.ResponseNode node = (global::DataProvider.ResponseNode) value;
	                    
	                    if(node.HasResults)
	                    {
			                String typeName = this.ExtractTypeName(node.Type);
	                        for (int x = 0; x < node.Values.GetCount(); x++)
	                        {
	                            if (node.Values.GetAt(x) is global::DataProvider.ResponseNode)
	                            {
	                                this.ApplyComplexValue(values, index, fieldName, typeName, (global::DataProvider.ResponseNode) node.Values.GetAt(x));
	                            }
	                        }
	                    }
	                    else
	                    {
			                this.ApplyComplexValue(values, index, fieldName, node.Type, node);
	                    }
	                }
	            }
	        }

			/// <summary>
			/// Returns the string value of the first name that matches ignoring case; returns null
			/// when a list is missing, the lengths differ, or the matched value is not a string.
			/// </summary>
			private global::System.String FindValue(global::System.String name, global::DataProvider.TypeMappingList names, global::DataProvider.TypeMappingList values)
			{
		        if (names != null && values != null && names.GetCount() == values.GetCount())
	            {
		            for (global::System.Int32 w = 0; w < names.GetCount(); w++)
	                {
		                if (global::DataProvider.StringUtil.EqualsIgnoreCase(name, (global::System.String) names.GetAt(w)))
		                {
		                    global::System.Object o = values.GetAt(w);
		                    if (o is global::System.String)
	                            return (global::System.String) o;
	                    }
	                }
	            }

		        return null;
			}

			/// <summary>
			/// Returns the text between the first "(" and the first ")", so
			/// "Collection(SP.FieldUserValue)" gives "SP.FieldUserValue"; without a well-ordered
			/// pair the type is returned unchanged.
			/// </summary>
			private global::System.String ExtractTypeName(global::System.String type)
			{
				global::System.Int32 start = type.IndexOf("(");
		        global::System.Int32 end = type.IndexOf(")");
		        
		        global::System.String result;
		        if (start >= 0 && end >= 0 && start < end)
		            result = global::DataProvider.StringSlicer.Slice(type, start + 1, end);
				else
		            result = type;

		        return result;
			}

	        /// <summary>
	        /// A leading "OData_" is stripped and the rest normalized, so "OData_X" is looked up as
	        /// X; -1 means the column was not requested.
	        /// </summary>
	        private global::System.Int32 FindColumnIndex(global::System.String fieldName)
	        {
	            global::System.Int32 result = -1;

	            global::System.String name = fieldName;
	            if (name.StartsWith("OData_"))
	                name = global::DataProvider.StringSlicer.Slice(name, "OData_".Length, name.Length);

	            name = global::DataProvider.StringUtil.NormalizeName(name);

		        if (this.columnIndex.ContainsKey((global::System.Object) name))
	            {
	                result = (global::System.Int32) this.columnIndex.Get(name);
	            }

	            return result;
	        }

			/// <summary>
			/// Multi-value fields accumulate with semicolons: appending "B" to "A" gives "A;B",
			/// while the first value is stored as it is.
			/// </summary>
			private void AppendValue(global::DataProvider.TypeMappingList values, global::System.Int32 index, global::System.String value)
			{
				String current = (String) values.GetAt(index);
				if(current == null)
					values.SetAt(index, value);
				else
					values.SetAt(index, current + ";" + value);
			}

	        /// <summary>
	        /// Handles only content type ids, taxonomy values, users and lookups; other type names
	        /// leave the column unchanged. For taxonomy, user and lookup values, the WssId or
	        /// LookupId also goes to the field's "_id" column when that column was requested.
	        /// </summary>
	        private void ApplyComplexValue(global::DataProvider.TypeMappingList values, global::System.Int32 index, global::System.String fieldName, global::System.String typeName, global::DataProvider.ResponseNode node)
	        {
		        if (global::DataProvider.StringUtil.EqualsIgnoreCase("SP.ContentTypeId", typeName))
	            {
		            this.AppendValue(values, index, this.FindValue("StringValue", node.Names, node.Values));
	            }
		        else if (global::DataProvider.StringUtil.EqualsIgnoreCase("SP.Taxonomy.TaxonomyFieldValue", typeName))
	            {
		            this.AppendValue(values, index, this.FindValue("Label", node.Names, node.Values));

		            global::System.Int32 x = this.FindColumnIndex(fieldName + "_id");
		            if (x != -1)
		            {
		                this.AppendValue(values, x, this.FindValue("WssId", node.Names, node.Values));
		            }
	            }
		        else if (global::DataProvider.StringUtil.EqualsIgnoreCase("SP.FieldUserValue", typeName) || global::DataProvider.StringUtil.EqualsIgnoreCase("SP.FieldLookupValue", typeName))
	            {
		            this.AppendValue(values, index, this.FindValue("LookupValue", node.Names, node.Values));

		            global::System.Int32 x = this.FindColumnIndex(fieldName + "_id");
		            if (x != -1)
		            {
		                this.AppendValue(values, x, this.FindValue("LookupId", node.Names, node.Values));
		            }
	            }
	        }
	    }
}
