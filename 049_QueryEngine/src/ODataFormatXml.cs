/*
 * Serializes OData query results: EntryWriter writes entity collections or a single entity as
 * JSON, with a verbose "results"/"__metadata" layout below version 3 and "odata.metadata" or
 * "@odata.context" plus a "value" array from version 3 on, optionally wrapped in a JSONP callback.
 * CollectionWriter reuses that logic for operation results, takes its columns from a mask and sets
 * the HTTP status. ServiceDocumentWriter writes the XML service document, and
 * JsonServiceDocumentWriter overrides its header, resource and footer steps for JSON. Entries
 * expect Begin, then WriteCollectionOpen, then WriteEntry per record, then WriteCollectionClose.
 * Service documents expect WriteResource per record, then FinishDocument. All text builds up in
 * m_strOutput until _FlushResponse is called.
 */
using System;

namespace QueryEngine
{
	#region EntryWriter
	// JSON output of entries and collections
	internal class EntryWriter:WriterBase
	{
		#region Constants
		/// <summary>
		/// Property identifier of the "metadata" block
		/// </summary>
		public static string MetadataKey="__metadata";

		/// <summary>
		/// Property identifier to return the "URI" value
		/// </summary>
		public static string UriKey="uri";

		/// <summary>
		/// Property identifier to return the "Type" value
		/// </summary>
		public static string TypeKey="type";

		#endregion

		#region Fields
		/// <summary>
		/// Number of entries this writer has completed; when above zero, WriteEntry prefixes ", "
		/// so that entries inside the array are separated.
		/// </summary>
		private int m_nResult=0 ;
		/// <summary>
		/// Namespace-qualified entity type, set in Begin and used for the per-entry "__metadata"
		/// type below version 3.
		/// </summary>
		private string _entityType=null ;
		private string _feedURL=null ;
		/// <summary>
		/// Set only by MarkStarted; once true, WriteCollectionClose returns at once without closing
		/// brackets, the callback or a final flush.
		/// </summary>
		private bool _errorOccurred=false ;
		#endregion

		#region Protected and Public members

		/// <summary>
		/// Prepare the formatter state.
		/// </summary>
		public override void Begin(RequestContext3 response)
		{
			base.Begin(response) ;
			// For example, Namespace "Svc" and mapping "Orders" give "Svc.Orders".
			_entityType=Namespace + "." + ((ServiceWriterBase)this)._mapping ;
			// The resource name is appended directly to the service URL with no separator inserted
			// here.
			_feedURL=_serviceURL + this.ResourceName ;
		}

		protected internal override bool IsLiteral()
		{
			return true ;
		}

		protected internal override void MarkStarted(RequestContext3 response, SinkException error)
		{
			base.MarkStarted(response, error) ;
			_errorOccurred=true ;
		}

		/// <summary>
		/// Output "shell" for a result set
		/// </summary>
		/// <param name="response">Response object</param>
		/// <param name="record">Record object</param>
		protected internal override void WriteCollectionOpen(RequestContext3 response, ResponseMessage record)
		{
			string strCallback=_GetCallback() ;
			if (!Helpers.IsEmpty(strCallback)) {
				m_strOutput.Append(strCallback).Append("(") ;
			}

			// From version 3 on, the collection opens with a context URL. For example, version 4
			// with resource "Orders" begins
			// {"@odata.context":"<service>$metadata#Orders","value":[ with an optional count
			// property in between.
			if (ODataVersion>=ODataVersion_3) {
				if (ODataVersion>=ODataVersion_4) {
					m_strOutput.Append("{\"@odata.context\":\"") ;
				} else {
					m_strOutput.Append("{\"odata.metadata\":\"") ;
				}
				m_strOutput.Append(_serviceURL).Append("$metadata#").Append(StringUtil.UrlEncode(this.ResourceName)).Append("\",") ;
				string strCount="" ;
				// The count value comes from "odata:return_count"; when it is missing, "0" is
				// written wherever a count is requested.
				string strReturnCount=_Request.GetProperty("odata:return_count", true) ;
				if (ODataVersion<ODataVersion_4) {
					string strInlineCount;
					strInlineCount=_Request.GetProperty("odata:inlinecount", true) ;
					// In version 3 a count is written only when inlinecount equals "allpages",
					// compared ignoring case.
					if (StringUtil.EqualsIgnoreCase(strInlineCount, "allpages")) {
						strCount="\"odata.count\":"+(strReturnCount==null?"0":strReturnCount) +"," ;
					}
				} else {
					// In version 4 a count is written when "odata:count" parses as true, or when
					// "odata:return_count" read with the false flag is non-empty.
					if (StringUtil.ToBoolean(_Request.GetProperty("odata:count", true), false) || !StringUtil.IsNullOrEmpty(_Request.GetProperty("odata:return_count", false))) {
						strCount="\"@odata.count\":"+(strReturnCount==null?"0":strReturnCount) +"," ;
					}
				}
				if (!StringUtil.IsNullOrEmpty(strCount)) {
					m_strOutput.Append( strCount ) ;
				}
				m_strOutput.Append("\"value\":[") ;
			} else {
				// The raw layout is a bare object around the array, while the verbose layout names
				// the array "results".
				if (ODataVersion==ODataVersion_Raw) {
					m_strOutput.Append("{\r\n") ;
					m_strOutput.Append("") ;
				} else {
					m_strOutput.Append("{\r\n") ;
					m_strOutput.Append("") ;
					m_strOutput.Append("\"results\": ") ;
				}
				m_strOutput.Append("[") ;
			}
			return ;
		}

		/// <summary>
		/// Output a single record element together with its relationships.
		/// </summary>
		/// <param name="response">Response object</param>
		/// <param name="record">Record information</param>
		protected internal override void WriteEntry(RequestContext3 response, ResponseMessage record)
		{
			string strCallback ;

			// m_nRecord counts every record passed in, including ones written before any output
			// check; CollectionWriter.CompleteResponse reads it.
			m_nRecord++;
			_CollectRelationship(record) ;

			// A single entity has no collection opener, so the JSONP callback prefix is written
			// here instead.
			if (_SingleEntity) {
				strCallback=_GetCallback() ;
				if (!Helpers.IsEmpty(strCallback)) {
					m_strOutput.Append(strCallback).Append("(") ;
				}
			}
			if (m_nResult>0) {
				m_strOutput.Append(", ") ;
			}

			m_strOutput.Append("{") ;

			if (_SingleEntity) {
				// A single entity gets its own context annotation, ending in "/$entity" for
				// version 4 and "/@Element" for version 3.
				if (ODataVersion>=ODataVersion_3) {
					if (ODataVersion>=ODataVersion_4) {
						m_strOutput.Append("\"@odata.context\":\"").Append(_serviceURL).Append("$metadata#").Append(StringUtil.UrlEncode(this.ResourceName)).Append("/$entity\"") ;
					} else {
						m_strOutput.Append("\"odata.metadata\":\"").Append(_serviceURL).Append("$metadata#").Append(StringUtil.UrlEncode(this.ResourceName)).Append("/@Element\"") ;
					}
					_HasOutput() ;
				} else {
					m_strOutput.Append("") ;
				}
			}

			if (ODataVersion<ODataVersion_3) {
				// The empty key list makes _MetaData fall back to _RowNumber, so the entry URI is
				// the feed URL followed by the row number.
				_MetaData(_feedURL, _entityType, "") ;
			}

			ResponseMessage entity=response.GetResultSet() ;

			// Relationship descriptors are indexed properties starting at 1; each gives a
			// qualified name, a target table and a type.
			for(int i=1; i<=record.GetCount("relationship:name"); i++) {
				string strName=record.GetIndexedProperty("relationship:name", i) ;
				string strTablename=StringUtil.GetLocalName(strName) ; // just the relationship name
				string strIdentifier=record.GetIndexedProperty("relationship:table", i) ;
				string strType=record.GetIndexedProperty("relationship:type", i) ;
				CellBatch attribute=entity.Find(strTablename + ":*" ) ;
				// A relationship with no "<table>:*" attributes in the result set is skipped
				// entirely, and no property is written for it.
				if (attribute.GetCount()<=0) {
					continue ;
				}

				ValueList<string> include_relationship=(ValueList<string>)m_strIncludeRelationship.Get(strTablename) ;
				// The row count comes from "<table>_count" and defaults to 0. Type 1 forces a
				// single row; type 0 is later wrapped as an array.
				int max_row=StringUtil.ToInt32(record.GetProperty(strTablename + "_count"), 0) ;
				if (StringUtil.ParseInt(strType)==1) {
					max_row=1 ;
				}

				if (ODataVersion<ODataVersion_3) {
					_HasOutput() ;
				}

				m_strOutput.Append("\"").Append(strName).Append("\": ") ;
				bool all_empty=true ;
				TextBuilder strOutputRelationship=new TextBuilder();

				// Build an arrays of values to quicken this loop up a bit
				string[] list_name=new string[attribute.GetCount()] ;
				string[] list_key_value=new string[attribute.GetCount()] ;
				string[] list_key_type=new string[attribute.GetCount()] ;
				for(int j=0;j<attribute.GetCount();j++) {
					string name=attribute.GetItem(j).ToString() ;

					// Skip the relationship columns that were not requested
					if (include_relationship!=null && !include_relationship.Contains(name)) {
						continue ;
					}

					if (name.StartsWith(strTablename + ":")) {
						list_name[j]=name ;
						list_key_value[j]=entity.GetRawProperty(name, true) ;
						// The type lookup rebuilds the property name, so "Orders:Total" reads
						// "Orders_Total_type".
						list_key_type[j]=entity.GetProperty(strTablename + "_" + StringUtil2.SubstringFrom(name, strTablename.Length+1) + "_type") ;
					}
				}

				// One JSON object is built per row; row j reads each column's value from
				// "<column>_<j>", for example "Orders:Total_0".
				for(int j=0; j<max_row; j++) {

					strOutputRelationship.Append("{") ;
					if (ODataVersion<ODataVersion_3) {
						// Below version 3 each related row gets its own metadata. A key 42 becomes
						// "(42)", and a string-typed key abc becomes "('abc')". An empty key
						// leaves the URI to fall back to _RowNumber.
						string key_value=record.GetIndexedProperty(strTablename+"_key", j+1) ;
						if (!StringUtil.IsNullOrEmpty(key_value)) {
							if (StringUtil.Matches(record.GetIndexedProperty(strTablename+"_key_type", j+1), "string")) {
								key_value="'"+key_value+"'" ;
							}
							key_value="("+key_value+")" ;
						}
						_MetaData(_serviceURL+strIdentifier, Namespace+"."+strIdentifier, key_value, strOutputRelationship) ;
						this._CommaAppend(strOutputRelationship) ;
					}

					bool needComma=false ;
					for(int k=0;k<attribute.GetCount();k++) {
						if (null!=list_name[k]) {
							string strValue=record.GetProperty(list_name[k]+"_"+j) ;

							// all_empty turns false on the first non-empty value in any row or
							// column, and it stays false.
							if (all_empty && !StringUtil.IsNullOrEmpty(strValue)) {
								all_empty=false ;
							}

							if (needComma) {
								this._CommaAppend(strOutputRelationship) ;
							}
							_MetaPropertyRelational(list_key_value[k], list_key_type[k], strValue, strOutputRelationship) ;
							needComma=true ;
						}
					}
					strOutputRelationship.Append("}") ;
					// A separator is added between row objects but not after the last row.
					if (j<max_row-1) {
						this._CommaAppend(strOutputRelationship) ;
					}
				}

				// A relationship without any values is written as entirely empty
				if (all_empty) {
					// When every value is empty, nothing that was built is used: type 0 yields []
					// and any other type yields null.
					if (StringUtil.ParseInt(strType)==0) {
						m_strOutput.Append("[]") ;
					} else {
						m_strOutput.Append("null") ;
					}
				} else {
					if (StringUtil.ParseInt(strType)==0) {
						m_strOutput.Append("[").Append(strOutputRelationship).Append("]") ;
					} else {
						m_strOutput.Append(strOutputRelationship) ;
					}
				}

				if (ODataVersion>ODataVersion_2) {
					_HasOutput() ;
				}
			}

			bool hasSomethingOutput=false ;
			AttributeEnumerator ide;
			// With expand on, the columns come from the record's own tags. Otherwise they come
			// from the configured _columns keys.
			if (_expand) {
				ide=record.ListTags(null, false).GetKeyEnumerator() ;
			} else {
				ide=_columns.GetKeyEnumerator() ;
			}
			while(ide.MoveNext()) {
				string strColumnName=(string)ide.CurrentKey() ;
				TypedValue colInfo=_GetColumnInfo(strColumnName) ;
				string localName=StringUtil.GetLocalName(colInfo.Name) ;

				// If it's excluded skip it
				if (_RequestedAttributes.GetCount()>0 && !_RequestedAttributes.ContainsKey("*") && !_RequestedAttributes.ContainsKey(localName)) {
					continue ;
				}

				// Cells are looked up by the full column name first, then by the local name. If
				// both are missing, a null value is passed to _MetaProperty.
				CellBatch cells=record.GetCells(strColumnName, true) ;
				if (null==cells) {
					cells=record.GetCells(localName, true) ;
				}

				// _HasOutput runs before every column below version 3, but from version 3 on only
				// before columns after the first one.
				if (ODataVersion<ODataVersion_3 || hasSomethingOutput) {
					_HasOutput() ;
				}
				string columnType=colInfo.Type ;
				if (!_expand) {
					// Without expand, the property name written is the mapped name from the column
					// info, not the lookup key.
					strColumnName=colInfo.Name ;
				}
				_MetaProperty(strColumnName, columnType, cells==null ? null : (string)cells.GetValue(0)) ;
				hasSomethingOutput=true ;
			}

			if (!hasSomethingOutput) {
				// When no column was written, a trailing ", " left in the buffer is removed.
				_StripComma( m_strOutput ) ;
			}

			if (_SingleEntity && ODataVersion<=ODataVersion_2) {
				// A single entity below version 3 gets an extra closing brace.
				m_strOutput.Append("}") ;
			}

			m_strOutput.Append("}") ;

			// If we don't service the transport the output just builds up in the buffer
			_ByteWriteCount++ ;
			// The counter rises once per entry, so the buffer is flushed on every 151st entry
			// since the last reset.
			if (_ByteWriteCount>150) {
				_FlushResponse( response ) ;
				_ByteWriteCount=0 ;
			}

			m_nResult++ ;

			return ;
		}

		/// <summary>
		/// Output ending after all records are output
		/// </summary>
		/// <param name="response">Response object</param>
		protected internal override void WriteCollectionClose(RequestContext3 response)
		{
			if (_errorOccurred) {
				return ;
			}

			// A single entity has no array to close, so only the callback suffix and the flush
			// follow.
			if (!_SingleEntity) {
				if (ODataVersion>=ODataVersion_3) {

					// From version 3 on, the next link comes only from Next(response). With none,
					// "]}" closes the array and the object; otherwise the nextLink property
					// follows the array.
					string strNextLink=Next(response) ;
					if (Helpers.IsEmpty(strNextLink)) {
						m_strOutput.Append("]}" ) ;
					} else {
						m_strOutput.Append("],\r\n") ;
						if (ODataVersion>=ODataVersion_4) {
							m_strOutput.Append("\"@odata.nextLink\":\"") ;
						} else {
							m_strOutput.Append("\"odata.nextLink\":\"") ;
						}
						m_strOutput.Append(strNextLink).Append("\"\r\n}") ;
					}

				} else {
					m_strOutput.Append("\r\n]") ;

					if (ODataVersion==ODataVersion_Raw) {
						// raw JSON
						m_strOutput.Append("}") ;
					} else {
						// The verbose layout prefers an explicit "odata:nexturl" on the result set
						// and only then builds one with Next(response).
						string strNextLink=response.GetResultSet().GetProperty("odata:nexturl");
						if (Helpers.IsEmpty(strNextLink)) {
							// Build a link based on the "Next()"
							strNextLink=Next(response) ;
						}
						if (!Helpers.IsEmpty(strNextLink)) {
							m_strOutput.Append(",\r\n\"__next\": \"").Append(strNextLink).Append("\"") ;
						}

						// __count prefers "odata:count" and falls back to "odata:return_count";
						// the value is written as a quoted string.
						string strCount=_Request.GetProperty("odata:count", true) ;
						if (Helpers.IsEmpty(strCount)) {
							// legacy support
							strCount=_Request.GetProperty("odata:return_count", true) ;
						}
						if (!Helpers.IsEmpty(strCount)) {
							m_strOutput.Append(",\r\n\"__count\": \"").Append(strCount).Append("\"") ;
						}
						m_strOutput.Append("\r\n}\r\n") ;
						// close "d"
						m_strOutput.Append("}") ;
					}
				}
			}

			string strCallback=_GetCallback() ;
			// This closes the JSONP wrapper opened in WriteCollectionOpen or WriteEntry. Both
			// sides call _GetCallback on the same request property, so they agree.
			if (!Helpers.IsEmpty(strCallback)) {
				m_strOutput.Append(");")  ;
			}
			_FlushResponse( response ) ;
			return ;
		}

		/// <summary>
		/// Returns a null or empty callback unchanged. Any character other than a letter, digit,
		/// '_', '$' or '.' makes it return null so no wrapping happens: "cb.done" is kept, but
		/// "cb()" is rejected.
		/// </summary>
		private string _GetCallback()
		{
			string strCallback=_Request.GetProperty("odata:callback", true) ;
			if (Helpers.IsEmpty(strCallback)) {
				return strCallback ;
			}
			foreach (char c in strCallback) {
				if (!(char.IsLetterOrDigit(c) || c=='_' || c=='$' || c=='.')) {
					return null ;
				}
			}
			return strCallback ;
		}

		private void _MetaData(string uri, string type, string strKeyList)
		{
			_MetaData(uri, type, strKeyList, m_strOutput) ;
		}

		/// <summary>
		/// Writes "__metadata": {"uri": "&lt;uri&gt;&lt;keys&gt;", "type": "&lt;type&gt;"}. A null
		/// uri drops the uri property, a null type drops the type property, and an empty key list
		/// becomes _RowNumber.
		/// </summary>
		private void _MetaData(string uri, string type, string strKeyList, TextBuilder output)
		{
			output.Append("\r\n\"").Append(MetadataKey).Append("\": {\r\n") ;

			if (uri != null) {
				if (StringUtil.IsNullOrEmpty(strKeyList)) {
					strKeyList=_RowNumber.ToString() ;
				}
				output.Append("\"").Append(UriKey).Append("\": \"").Append(uri).Append(strKeyList).Append("\"") ;
			}
			if (type != null) {
				if (uri!=null) {
					this._CommaAppend( output ) ;
				}
				output.Append("\"").Append(TypeKey).Append("\": \"").Append(type).Append("\"\r\n") ;
			}
			output.Append("}") ;
		}

		/// <summary>
		/// Removes the last two characters when the buffer ends with ", ".
		/// </summary>
		private void _StripComma(TextBuilder output)
		{
			if (StringUtil.EqualsIgnoreCase(", ", StringUtil2.Tail(output, output.GetLength() - ", ".Length))) {
				output.RemoveRange(output.GetLength() - ", ".Length, output.GetLength()) ;
			}
		}
		#endregion
	}
	#endregion

	#region CollectionWriter
	// Collection output of an operation result
	internal sealed class CollectionWriter:EntryWriter
	{
		#region Protected and Public members

		/// <summary>
		/// Prepare the formatter state.
		/// </summary>
		public override void Begin(RequestContext3 response)
		{
			// base.Begin computes _entityType and _feedURL before ResourceName is replaced below,
			// so both still use the original resource name.
			base.Begin( response ) ;

			_SingleEntity=false ;
			// For example, Namespace "Svc" and mapping "Run" give "Collection(Svc.RunOutput)",
			// which the version 3 and 4 context URLs then use.
			ResourceName="Collection(" + Namespace + "." + ((ServiceWriterBase)this)._mapping + "Output)" ;

			// With a mask, the column set is rebuilt. Keys are the lowercased column names, and
			// each value holds the mask name (or the column name when no mask name is set) and the
			// column type.
			if (_mask != null) {
				_columns.Clear() ;
				for(int i=0; i<_mask.columnList.GetCount(); i++) {
					AttributeDef col=(AttributeDef)_mask.columnList.GetItem(i) ;
					string colName=col.Name ;
					string maskName=col.MaskName ;
					if (StringUtil.IsNullOrEmpty(maskName)) {
						maskName=col.Name ;
					}
					string type=col.ColumnType ;

					_columns.Add(colName.ToLower(), new TypedValue(maskName, type)) ;
				}
			}
		}

		/// <summary>
		/// Check for HTTP related statuses in OData
		/// </summary>
		public override void CompleteResponse(RequestContext3 response)
		{
			// Because && binds tighter than ||, normal completion happens when _NoContent is set,
			// there is no mask, the mask has a non-empty column list, or any record was written.
			// Only a mask with a null or empty column list and zero records gets status 204
			// instead.
			if (_NoContent || _mask == null || _mask.columnList != null && _mask.columnList.GetCount()!=0 || m_nRecord>0) {
				base.CompleteResponse( response ) ;
			} else {
				ResponseMessage rec=response.GetResultSet("_response");
				if (null != rec) {
					rec.SetProperty("statuscode", ""+204);
				}
			}
		}

		/// <summary>
		/// Set the HTTP status of the response
		/// </summary>
		protected internal override void SetStatusCode( RequestContext3 response, bool handled ) {
			// A handled request sets 400 and an unhandled one sets 200. Nothing is set when there
			// is no "_response" result set.
			ResponseMessage status=response.GetResultSet("_response");
			if (null != status) {
				if (handled) {
					status.SetProperty("statuscode", "400");
				}
				else {
					status.SetProperty("statuscode", "200");
				}
			}
		}
		#endregion
	}
	#endregion

	#region ServiceDocumentWriter
	// Standard ServiceDocument output.
	internal class ServiceDocumentWriter:ServiceWriterBase
	{
		/// <summary>
		/// xml:base of the service document, filled in by WriteServiceDocumentStart;
		/// JsonServiceDocumentWriter also uses it as the prefix of its metadata URL.
		/// </summary>
		protected internal string serviceBase="" ;

		#region Protected and Public members

		/// <summary>
		/// Close the service document
		/// </summary>
		/// <param name="response">Response object</param>
		public override void FinishDocument(RequestContext3 response)
		{
			// The header is written on demand, so a document with no resources still gets its
			// header before the footer.
			if (!_HeaderWritten) {
				WriteServiceDocumentStart(response) ;
			}
			WriteServiceFooter() ;
			_FlushResponse(response) ;
		}

		/// <summary>
		/// Output a resource in a ServiceDocument declaration
		/// </summary>
		/// <param name="response">Response object</param>
		/// <param name="record">Record object</param>
		public override void WriteResource(RequestContext3 response, ResponseMessage record)
		{
			if (!_HeaderWritten) {
				WriteServiceDocumentStart(response) ;
			}
			// Entity sets become collection elements and singletons are written only from version
			// 4 on. Records of other kinds, or with an empty kind or name, add nothing, but the
			// flush still runs.
			if (record != null && !StringUtil.IsNullOrEmpty(record.GetProperty("odata:kind")) && !StringUtil.IsNullOrEmpty(record.GetProperty("odata:name"))
				&& record.GetProperty("odata:kind").ToLower().Equals("entityset")) {
				WriteCollection(record.GetProperty("odata:name")) ;
			} else if (record != null && !StringUtil.IsNullOrEmpty(record.GetProperty("odata:kind")) && !StringUtil.IsNullOrEmpty(record.GetProperty("odata:name"))
				&& record.GetProperty("odata:kind").ToLower().Equals("singleton") && ODataVersion>=ODataVersion_4) {
				WriteElement("metadata:singleton", record.GetProperty("odata:name")) ;
			}
			_FlushResponse(response) ;
		}

		/// <summary>
		/// Generate the header of output
		/// </summary>
		/// <param name="workspace">Workspace title</param>
		protected internal virtual void WriteServiceHeader(string workspace)
		{
			m_strOutput.Append("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n") ;

			m_strOutput.Append("<service xml:base=\"" ) ;
			// A null workspace is titled "Default". Unlike the names in WriteElement, the title is
			// inserted without XML encoding.
			if (null==workspace) {
				workspace="Default" ;
			}
			m_strOutput.Append(serviceBase) ;

			m_strOutput.Append("\" ") ;
			m_strOutput.Append("xmlns:atom=\"http://www.w3.org/2005/Atom\" ") ;
			m_strOutput.Append("xmlns:app=\"http://www.w3.org/2007/app\" ") ;
			if (ODataVersion>=ODataVersion_4) {
				m_strOutput.Append("xmlns:metadata=\"").Append("http://docs.oasis-open.org/odata/ns/metadata").Append("\" ") ;
				m_strOutput.Append("metadata:context=\"$metadata\" ");
			}
			m_strOutput.Append("xmlns=\"http://www.w3.org/2007/app\">\r\n") ;

			m_strOutput.Append(_WorkspaceIndent+"<workspace>\r\n") ;

			m_strOutput.Append(_WorkspaceTab+"<atom:title>" + workspace + "</atom:title>\r\n") ;
		}

		protected internal virtual void WriteCollection(string name)
		{
			WriteElement("collection", name) ;
		}

		/// <summary>
		/// Both the href and the title hold the XML-encoded name, indented by the workspace tab
		/// settings.
		/// </summary>
		protected internal virtual void WriteElement(string element, string name)
		{
			m_strOutput.Append(_WorkspaceTab+"<" + element + " href=\"") ;
			m_strOutput.Append(Helpers.XmlEncode(name)) ;
			m_strOutput.Append("\">\r\n") ;
			m_strOutput.Append(_WorkspaceInnerTab+"<atom:title>") ;
			m_strOutput.Append(Helpers.XmlEncode(name)) ;
			m_strOutput.Append("</atom:title>\r\n") ;
			m_strOutput.Append(_WorkspaceTab+"</" + element + ">\r\n") ;
		}

		protected internal virtual void WriteServiceFooter()
		{
			m_strOutput.Append(_WorkspaceIndent+"</workspace>\r\n</service>\r\n") ;
		}

		protected internal void WriteServiceDocumentStart(RequestContext3 response)
		{
			// The flag is set first, so later WriteResource or FinishDocument calls do not write a
			// second header.
			_HeaderWritten=true ;
			ResponseMessage result=response.GetResultSet() ;
			// "odata:link" overrides "rss:link". It is cut after ".rsc" with a slash added, so
			// ".../api.rsc/Orders" becomes ".../api.rsc/". A marked segment is then added as
			// "@<segment>/".
			serviceBase=result.GetProperty("rss:link") ;
			if (result != null && result.GetProperty("odata:link") != null) {
				serviceBase=result.GetProperty("odata:link") ;
				int index=serviceBase.IndexOf(".rsc") ;
				if (index > -1) {
					serviceBase=StringUtil2.Substring(serviceBase, 0, index+4) + "/" ;
				}
				string segment=RestrictRule.GetMarkedSegment(ContextScope.Current()) ;
				if (!StringUtil.IsNullOrEmpty(segment)) {
					serviceBase=serviceBase + "@" + segment + "/" ;
				}
			}
			// WriteServiceHeader is virtual, so the JSON subclass writes its own header here, with
			// the mapping as the workspace title.
			this.WriteServiceHeader(_mapping) ;
			_FlushResponse(response) ;
		}

		/// <summary>
		/// Content type of the service document
		/// </summary>
		/// <param name="response">Response object</param>
		/// <returns>The content type</returns>
		protected internal override string GetContentType( RequestContext3 response )
		{
			ResponseMessage result=response.GetResultSet() ;
			string format=result.GetProperty("odata:format") ;
			string retVal ;
			// Without "odata:format", an Accept header containing application/xml or
			// application/atom+xml selects application/xml, and anything else selects atomsvc+xml.
			// With a format, any value containing "xml" selects application/xml.
			if (Helpers.IsEmpty(format)) {
				string accept=response.GetResultSet("").GetProperty("Accept") ;
				if (!Helpers.IsEmpty(accept)) {
					if (accept.IndexOf("application/xml") > -1 || accept.IndexOf("application/atom+xml") > -1) {
						retVal="application/xml;charset=utf-8" ;
					} else {
						retVal="application/atomsvc+xml;charset=utf-8" ;
					}
				} else {
					retVal="application/atomsvc+xml;charset=utf-8" ;
				}
			} else {
				if (StringUtil2.ContainsIgnoreCase(format, "xml") || StringUtil2.ContainsIgnoreCase(format, "application/atom+xml")) {
					retVal="application/xml;charset=utf-8" ;
				} else {
					retVal="application/atomsvc+xml;charset=utf-8" ;
				}
			}
			return retVal ;
		}
		#endregion
	}
	#endregion

	#region JsonServiceDocumentWriter
	// JSON ServiceDocument output.
	internal sealed class JsonServiceDocumentWriter:ServiceDocumentWriter
	{
		/// <summary>
		/// Number of resources written so far, used to place a comma before every resource after
		/// the first.
		/// </summary>
		private int _entryCount=0 ;

		#region Protected and Public members

		/// <summary>
		/// Output a resource in a ServiceDocument declaration
		/// </summary>
		/// <param name="response">Response object</param>
		/// <param name="record">Record object</param>
		public override void WriteResource(RequestContext3 response, ResponseMessage record)
		{
			if (!_HeaderWritten) {
				WriteServiceDocumentStart(response) ;
			}
			// Null records, records with an empty name and FunctionImport kinds are skipped, and
			// the skipped ones do not count.
			if (!(record == null || StringUtil.IsNullOrEmpty(record.GetProperty("odata:name")) || Helpers.EqualsIgnoreCase(record.GetProperty("odata:kind"), "FunctionImport"))) {
				if (_entryCount>0) {
					m_strOutput.Append(",") ; // only begin records past the first
				}
				// Above version 3 each resource is an object with name, kind and URL-encoded url.
				// Version 3 omits kind. Lower versions write only the URL-encoded name as a
				// string.
				if (ODataVersion>ODataVersion_3) {
					m_strOutput.Append("{\"name\":\"").Append(JsonEscaper.Escape(record.GetProperty("odata:name"))).Append("\"")
							  .Append(",\"kind\":\"").Append(JsonEscaper.Escape(record.GetProperty("odata:kind"))).Append("\"")
							  .Append(",\"url\":\"").Append(JsonEscaper.Escape(StringUtil.UrlEncode(record.GetProperty("odata:name")))).Append("\"")
							  .Append("}") ;
				} else if (ODataVersion>ODataVersion_2) {
					m_strOutput.Append("{\"name\":\"").Append(JsonEscaper.Escape(record.GetProperty("odata:name"))).Append("\"")
							  .Append(",\"url\":\"").Append(JsonEscaper.Escape(StringUtil.UrlEncode(record.GetProperty("odata:name")))).Append("\"")
							  .Append("}") ;
				} else {
					m_strOutput.Append("\"").Append(JsonEscaper.Escape(StringUtil.UrlEncode(record.GetProperty("odata:name")))).Append("\"");
				}
				_entryCount++ ;
			}
			_FlushResponse(response) ;
		}

		protected internal override bool IsLiteral()
		{
			return true ;
		}

		/// <summary>
		/// JSON serialization uses the application/json content type.
		/// </summary>
		/// <param name="response">Response object</param>
		/// <returns>The content type</returns>
		protected internal override string GetContentType( RequestContext3 response )
		{
			string retVal="application/json;charset=utf-8" ;
			return retVal ;
		}

		/// <summary>
		/// Generate the header of output
		/// </summary>
		/// <param name="workspace">Workspace title</param>
		protected internal override void WriteServiceHeader(string workspace)
		{
			// Versions 3 and 4 open an object with a metadata URL built from serviceBase and a
			// "value" array. Lower versions open an "EntitySets" array instead.
			if (ODataVersion>=ODataVersion_4) {
				m_strOutput.Append("{\"@odata.context\":\"" + serviceBase + "$metadata\",\"value\":[");
			} else if (ODataVersion>ODataVersion_2) {
				m_strOutput.Append("{\"odata.metadata\":\"" + serviceBase + "$metadata\",\"value\":[");
			} else {
				m_strOutput.Append("{\r\n");
				m_strOutput.Append("") ;
				m_strOutput.Append("\"EntitySets\" : [\r\n") ;
			}
		}

		/// <summary>
		/// Output ending after all records
		/// </summary>
		protected internal override void WriteServiceFooter()
		{
			// Above version 2 the footer closes the "value" array and its object with "]}", which
			// matches the header for versions 3 and 4.
			if (ODataVersion>ODataVersion_2) {
				m_strOutput.Append("]}");
			} else {
				m_strOutput.Append("\r\n]") ;
				m_strOutput.Append("\r\n}") ;
				m_strOutput.Append("\r\n}") ;
			}
		}
		#endregion
	}
	#endregion
}
