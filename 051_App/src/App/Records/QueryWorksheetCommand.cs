using Microsoft.VisualBasic;
using System;
using System.IO.Compression;
using System.Web;

namespace App.Records {
	internal class QueryWorksheetCommand  : SheetsCommandBase, ICommandHandler,  IFeedListener, IQueryListener, IResponseReceiver { 
        
		private JsonQueryClient jsonClient;
		
		public void Execute(ICommandContext context) {
			string query, visApiLink, token;
			
			if(StringUtil.B()) {
				StringUtil.EQ(context, (ICommandHandler)null);
			}
			
			((CommandBase)this).f = context;
			
			query = context.mg("query");
			visApiLink = context.mg("visapilink");
			token = GetAuthToken(context, I);
			if(StringUtil.SM(visApiLink) == true) {
				QueryListFeed(context, query, token);
			}
			else if(StringUtil.SM(query) == false) {
				QueryVisualizationApi(context, visApiLink, query, token);
			}
			else {
				throw DocsErrorFactory.l("QueryException", "The query string must be specified while visapilink is specified.");
			} 
		}

        private ByteBuffer dataBuffer = null;

		private void QueryListFeed(ICommandContext context, string query, string token) {
			string start = "", sheetName = "", reverse = "", orderBy = "", name = "", maxResults = "", id = "", rowId = "", listFeed = "",
				feedLink = "", url="";
			
			name = context.mg("name");
            sheetName = StringUtil.mC(context.mg("sheetname"), "sheet1");
			reverse = context.mg("reverse").ToLower();
			orderBy = context.mg("orderby");
			maxResults = context.mg("maxresults");
			start = StringUtil.mC(context.mg("start"), "1");
			id = context.mg("id");
			rowId = StringUtil.mC(context.mg("rowid"), "");
			listFeed = context.mg("listfeed");
			feedLink = context.mg("feedlink");

			
			if(StringUtil.SM(listFeed) == false) {
				url = listFeed;
			}
			else if(StringUtil.SM(rowId) == false) {
				url = rowId;
			}
			else if(StringUtil.SM(id) == false) {
				url = id.Replace("/worksheets/", "/list/") + "/private/full";
			}
			else if(StringUtil.SM(sheetName) == false && (StringUtil.SM(name) == false || StringUtil.SM(feedLink) == false)) {
				url = j(context, token);
				if(StringUtil.SM(url) == true) {
					throw DocsErrorFactory.l("QueryException", "The specified spreadsheet or worksheet cannot be found.");
				}
			}
			else {
				throw DocsErrorFactory.l("QueryException", "You must specify (a) listfeed, (b) row Id, (c) Id, (d) both the name and sheetname, or (e) sheetname and feedlink.");
			}
			
			if(StringUtil.SM(rowId) == true) {
				url += "?start-index=" + StringUtil.SX(start) + "&reverse=" + StringUtil.SX(reverse);

                if(StringUtil.SM(orderBy) == false) {
                    url += "&orderby=" + StringUtil.SX(orderBy);
                }
            
                if(StringUtil.SM(maxResults) == false) {
                    url += "&max-results=" + StringUtil.SX(maxResults);
                }

                if(StringUtil.SM(query) == false) {
                    url += "&sq=" + StringUtil.SX(query);
                }
            }
			
			feedWriter = new FeedWriter(context);
			feedWriter.B((IFeedListener)this);
			feedWriter.s(true);
			feedWriter.l(true);
			
			RowData mappings = new RowData();
			string prefix = (StringUtil.SM(context.mg("rowid")) ? "/feed" : "");
            mappings.M(prefix + "/entry@etag", "etag");
            mappings.M(prefix + "/entry/link@href", "rowlink");
            mappings.M(prefix + "/entry/id'", "rowid");
            feedWriter.P(mappings, prefix + "/entry", true);

			feedWriter.d(true);
			dataBuffer = new ByteBuffer();

			SendWithCallback(GetMethod, null, token, url, "3.0", this);
			if(pendingError != null) {
				throw pendingError;
			}
			feedWriter.o();
		}

        public void OnFeedStart(IRowSink<HttpRequest> sink) {}

        public void ProcessRow(ICommandContext context) {
            HttpRequest row = context.vC();
            int index;
            string element;

			if(StringUtil.SM(row.mx("")) == false) {
				row.uQ("ggl:rowid", row.mx(""));
				row.mv("");
			}

			for(index = 0; index < row.mm("xml:repeatelementorder"); index++) {
				if(row.uC("xml:repeatelementorder", index).StartsWith("gsx:")) {
					element = row.uC("xml:repeatelementorder", index);
					row.ug("ggl:columnorder", TextHelper.K(element, (element.IndexOf(":") + 1)));
				}
			}
			context.vH();
		}

		private void QueryVisualizationApi(ICommandContext context, string visApiLink, string query, string token) {
			string url = visApiLink + "&tq=" + StringUtil.SX(query);
			
			string response = SendRequest(GetMethod, null, token, url);
			if(StringUtil.SM(response) == false) {
				response = TextHelper.K(response, 39, response.Length - 2);
				string json = NormalizeJson(response);
				
				try {
					jsonClient = new JsonQueryClient();
					jsonClient.f(true);
					jsonClient.j("CacheContent=true");
					jsonClient.j("ReturnRawString=false");

					jsonClient.X(json);
					
					string status = GetJsonValue("/json/", "status");
					if(TextHelper.d(status, "error") == true) {
						string message = GetJsonValue("/json/errors/[1]/", "message");
						string detail = GetJsonValue("/json/errors/[1]/", "detailed_message");
						
						throw new DocsCommandException(message + ": " + detail);
					}
					
					jsonClient.o("/json/table/cols/");
					
					TextBuffer2 columnIds = new TextBuffer2();
					int columnCount = jsonClient.B();
					string[] labels = new string[columnCount];
					int col = 0;
					for (; col < columnCount; ++col ) {
						labels[col] = GetJsonValue("/json/table/cols/[" + (col + 1) + "]/", "label").Replace(" ", "");
						columnIds.It(GetJsonValue("/json/table/cols/[" + (col + 1) + "]/", "id") + ":" + labels[col] + ", ");
					}
					
					string columnIdText = TextHelper.X(columnIds, 0, (columnIds.o() > 0 ? columnIds.o() - 2 : 0));
					
					jsonClient.o("/json/table/rows/");
					int rowCount = jsonClient.B();
					for(int rowIndex = 0; rowIndex < rowCount; ++rowIndex) {
						TextBuffer2 content = new TextBuffer2();
						
						for(int cellIndex = 0; cellIndex < labels.Length; ++cellIndex) {
							string cellValue = GetJsonValue("/json/table/rows/[" + (rowIndex + 1) + "]/c/[" + (cellIndex + 1) + "]/", "f");
							if(StringUtil.SM(cellValue) == true) {
								cellValue = GetJsonValue("/json/table/rows/[" + (rowIndex + 1) + "]/c/[" + (cellIndex + 1) + "]/", "v");
							}
							if(StringUtil.SM(cellValue) == false) {
								content.It(labels[cellIndex] + ":" + cellValue + ", ");
							}
							
							context.SS("gsx:" + labels[cellIndex], cellValue);
						}
						
						context.SS("columnids", columnIdText);
						context.SS("content", TextHelper.X(content, 0, (content.o() > 0 ? content.o() - 2 : 0)));
						d("Google worksheet query result " + (rowIndex + 1), null);
					}
				}
				catch (Exception ex) {
					throw new DocsCommandException(ex.Message + "\r\n" + response);
				}
			}
		}

		private string GetJsonValue(string path, string name) {
			string value = "";
			try {
				jsonClient.o(path + name);
				value = jsonClient.s();
			}
			catch (Exception) {}
			
			return value;
		}

		private string NormalizeJson(string text) {
			TextBuffer2 buffer = new TextBuffer2();
			string[] parts = StringUtil.FE(text.Replace("'", "\"").Replace("[,", "[\"\","), ",");
			
			AppendQuotedKey(buffer, parts[0]);
			for(int index = 1; index < parts.Length; index++) {
				buffer.It(",");
				AppendQuotedKey(buffer, parts[index]);
			}
			
			return buffer.ToString();
		}

		private void AppendQuotedKey(TextBuffer2 buffer, string part) {
			if(StringUtil.SM(part) == true) {
				return;
			}
			
			int colonIndex = part.IndexOf(":");
			int quoteIndex = part.IndexOf("\"");
			
			if(colonIndex > 0 && (quoteIndex < 0 || quoteIndex > colonIndex)) {
				for(int index = 0; index < colonIndex; index++) {
					if(IsBracket(part[index]) == false) {
						buffer.It(TextHelper.K(part, 0, index)).It("\"").It(TextHelper.K(part, index, colonIndex)).It("\"").It(":");
						AppendQuotedKey(buffer, TextHelper.K(part, (colonIndex + 1)));
						break;
					}
				}
			}
			else {
				buffer.It(part);
			}
		}

		private bool IsBracket(char c) {
			bool result;
			char value = c;
			switch(value) {
				case '{':	// 123
				case '}':	// 125
				case '[':	// 91
				case ']':	// 93
					result = true;
					break;
				
				default:
					result = false;
					break;
			}
			return result;
		}

		public void OnTextCell(int index, string text) {}

		public void OnNamedCell(string name, int index, string text) {}

		public void OnNumberCell(int index, string text) {}

		public void OnArrayStart(int index) {}

		public void OnFieldBegin(int index, string name) {}

		public void OnNamedValue(string name, string value) {}

		public void OnBooleanArray(string name, bool[] values) {}

		public void OnBinaryData(byte[] data, string name, string type, string encoding, bool[] flags) {}

		public void OnComment(string text) {}

		public void OnElement(string name, string prefix, string uri, string value, string type, bool isEmpty) {}

		public void OnArrayEnd(int index) {}

		public void OnStartElement(string name, int index, string uri) {}

		public void OnFieldEnd(int index, string name, string value) {}

		public void OnDataChunk(int kind, long position, int length, byte[] data) {
			if(kind == 1) {
				try {
					dataBuffer.B(data);
					feedWriter.T(dataBuffer.W());
				}
				catch(CommandException ex) {
					pendingError = ex;
				}
			}
		}

		public string GetDescription() {
			string description = "";
			
			return description;
		}

		private FeedWriter feedWriter = null;

		private CommandException pendingError = null;

		public static string CommandName = "sheetquery";
	}
}
