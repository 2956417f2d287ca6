/*
 * Handles connection testing and the request URLs used to read sheets. SheetsConnection picks a
 * test path from the APIKey and spreadsheet settings, and formats the metadata URL from the first
 * Spreadsheet entry. SheetsPagedRowReader builds a values or grid-data URL for the sheet range. It
 * then reads rows in pages through an iterator kept in the session's StateStore, so later calls
 * can continue it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace App.Records {
	/// <summary>
	/// This class tests the connection and builds the request URL for API key access.
	/// </summary>
	internal class SheetsConnection : ConnectionTesterBase, ICommandHandler {
		/// <summary>
		/// Chooses among three paths based on the APIKey check: the base test, a Connection.DH call
		/// whose failure becomes a 500 Test connection failed error, or a Drive spreadsheet listing
		/// limited to one result that uses the token setting as the auth token. On the last path,
		/// HTTPTestFile decides whether the request is sent.
		/// </summary>
		public override void TestConnection() {
			bool check = !StringUtil.SM(this.Settings.mx("APIKey"));
			if (!check) {
				check = StringUtil.SM(this.Settings.mx("spreadsheetId")) && StringUtil.SM(this.Settings.mx("spreadsheet")) && StringUtil.SM(Connection.Sp("folder"));
				if (!check) {
					try {
						Connection.DH(null, null, null);
					}
					catch (System.Exception ex) {
						throw new CommandException("500", "Test connection failed " + StringUtil.Lf(ex));
					}
				} else {
					this.Settings.uQ("limit", "1" );
					this.Settings.uQ("query", "mimeType='application/vnd.google-apps.spreadsheet'" );
					this.Settings.uQ("columnFilters", "id,name,driveId,mimeType" );
					this.Settings.uQ("authtoken", this.Settings.mx("token"));
					check = !StringUtil.SM(Connection.Sp("HTTPTestFile"));
					if (!check) {
						this.Session.Sk(new ListResourcesOperation(), this.Settings);
					}
				}
			} else {
				base.TestConnection();
			}
		}
		
		/// <summary>
		/// Uses the first comma-separated entry of the spreadsheet setting and the APIKey setting.
		/// For spreadsheet idA,idB the URL ends in spreadsheets/idA?includeGridData=false&amp;key=
		/// followed by the key. Any exception while taking that entry becomes the missing
		/// Spreadsheet Id error.
		/// </summary>
		public override void BuildApiUrl() {
			this.Catalog = "https://sheets.googleapis.com/v4/spreadsheets/{0}?includeGridData=false&key={1}"; string spreadsheetId;
			try {
				spreadsheetId = StringUtil.FE(this.Settings.mx("spreadsheet"), ",")[0];
			}
			catch (System.Exception) {
				throw new CommandException("500", "You must specify at least one Spreadsheet Id while using the APIKey authentication." );
			}
			string[] args = new string[2];
			args[0] = spreadsheetId;
			args[1] = this.Settings.mx("APIKey");
			this.Catalog = StringUtil.FU(this.Catalog, args);
		}
	}
	/// <summary>
	/// This class reads the rows of a sheet page by page.
	/// </summary>
	internal class SheetsPagedRowReader : PagedReaderBase {
		
		/// <summary>
		/// Maps a lowercased column name to the lowercased format value of an
		/// EffectiveFormatBackgroundColor item; when it is filled, rows are read as grid data
		/// instead of plain values.
		/// </summary>
		private Dictionary<string, string> formatColumns = new Dictionary<string, string>();
		
		protected internal ICommandHandler RequestHandler = null;
		
		protected internal PagedIterator Iterator = null;
		private int pageSize = 0;
		private StateStore stateStore;
		
		/// <summary>
		/// Without format columns the URL targets the values endpoint, e.g.
		/// spreadsheets/ID/values/'Sheet1'!A1:D20 followed by ? and the query string. With format
		/// columns it requests grid data, e.g.
		/// spreadsheets/ID?includeGridData=true&amp;ranges='Sheet1'!A1:D20&amp;prettyPrint=false&amp;fields=
		/// followed by the row values filter. RequestPath changes with the endpoint so that
		/// responses are read from the matching JSON path.
		/// </summary>
		public override void BuildRangeUrl() {
			base.Catalog = "https://sheets.googleapis.com/v4/spreadsheets/" + GetSpreadsheetId();
			LoadFormatColumns();
			// LoadFormatColumns must run first because both the read pipeline and the endpoint
			// choice depend on formatColumns.
			this.TypeRegistry = SpreadsheetOperation.BuildReadPipeline(this.formatColumns, this.TableName);
			string query;
			string fields;
			bool hasFormats = !(this.formatColumns.h() == 0);
			if (!hasFormats) {
				base.Catalog += "/values/";
				this.ResultBuilder.j();
				this.RequestPath = "/json/values";
			} else {
				base.Catalog += "?includeGridData=true&ranges=";
				this.RequestPath = "/json/sheets/data/rowData";
			}
			query = SpreadsheetOperation.BuildReadQueryString(this.Settings);
			fields = StringUtil.SX("sheets(data.rowData.values(formattedValue,effectiveFormat.backgroundColorStyle.rgbColor))");
			SheetsPagedRowReader reader = this;
			string url = reader.Catalog;
			string[] parts = new string[6];
			parts[0] = url;
			parts[1] = "'";
			parts[2] = StringUtil.SX(GetSheetName());
			parts[3] = "'!";
			parts[4] = base.Range.ToRangeString();
			parts[5] = this.formatColumns.h() > 0 ? "&prettyPrint=false&fields=" + fields : "?" + query;
			reader.Catalog = string.Concat(parts);
			this.Settings.uQ("range", base.Range.ToRangeString());
		}
		private void LoadFormatColumns() {
			Collection<Item> items = this.Query.B().nQ();
			ItemEnumerator<Item> itemEnumerator = items.l();
			try {
				while (itemEnumerator.MoveNext()) {
					Item item = itemEnumerator.Current;
					bool skip = !(item is FormatNode); 
					if(!skip) {
						FormatNode format = (FormatNode)item;
						skip = !StringUtil.mK(item.W() ,"EffectiveFormatBackgroundColor");
						if (!skip) {
							ItemEnumerator<QueryNode> nodes = format.o().l();
							try {
								while (nodes.MoveNext()) {
									QueryNode node = nodes.Current;
									string column = ((ColorNode) node).W();
									this.formatColumns.U(column.ToLower(), format.h().ToLower());
								}
							}
							finally {
								if (nodes != null) {
									((System.IDisposable)nodes).Dispose();
								}
							}
						}
					}
				}
			}
			finally {
				if (itemEnumerator != null) {
					((System.IDisposable)itemEnumerator).Dispose();
				}
			}
		}
		/// <summary>
		/// Depending on the rows@next session value, continues the iterator stored in the
		/// StateStore. Otherwise it creates a request stream configured from Timeout and the page
		/// size, stores it under ITERATOR before reading, and fetches the first page.
		/// </summary>
		public override void OpenIterator() {
			this.pageSize = StringUtil.mF(this.Settings.mx("PageSize"),1000);
			this.stateStore = (StateStore)this.Session.mk("StateStore");
			this.Iterator = (PagedIterator)this.stateStore.yC("ITERATOR");
			int timeout;
			bool check = Iterator == null || StringUtil.SM(Session.mg("rows@next"));
			if (!check) {
				FetchPage();
			} else {
				base.GetSheetId();
				check = !(this.RequestHandler == null);
				if (!check) {
					this.RequestHandler = this.TypeRegistry;
				}
				this.Iterator = new PagedIterator();
				this.Session.Sy("OpSettings", this.RequestOptions);
				this.Iterator.a = this.Session.Sb(this.RequestHandler, this.Settings);
				timeout = StringUtil.mF(this.Settings.mx("Timeout"), 300);
				this.Iterator.a.IH(timeout);
				this.Iterator.a.IQ(this.pageSize * 5);
				this.Iterator.a.Ig(1);
				this.stateStore.QO("ITERATOR", this.Iterator);
				FetchPage();
			}
		}
		
		/// <summary>
		/// Advances the iterator at most pageSize times per call, so with PageSize 1000 a call
		/// handles up to 1000 rows; the loop also ends when Iterator.a.vn() returns false. On
		/// CommandException the ITERATOR entry is passed to stateStore.yQ, and the plain throw
		/// keeps the original stack trace.
		/// </summary>
		public virtual void FetchPage() {
			int count = 0;
			try {
				while (this.Iterator.a.vn() && count < this.pageSize) {
					this.Iterator.a.Ir(this.Session);
					count++;
				}
			}
			catch(CommandException) {
				this.stateStore.yQ("ITERATOR");
				throw;
			}
		}
	}
}
