/*
 * Lists spreadsheets and loads the properties of their sheets. Execute3 runs the base Execute,
 * sets a spreadsheet-type query (trashed files excluded unless ShowTrashedFiles is on), and maps
 * each column name to its index in columnOrdinals. It then gathers spreadsheet ids from the
 * spreadsheetid filter, from a name query, or from a full listing. LoadSheets sends one properties
 * request per id, reusing the shared Settings and columnOrdinals.
 */
using System;
using System.Data;
using System.Security;

namespace App.Records {
	/*<summary>
 	* This Google Sheets specific version of the SpreadsheetOperation class
 	*</summary>
	*/
    internal class SpreadsheetListCommand : SpreadsheetOperation, ICommandHandler, IResponseHandler {
        private ResultList<HttpRequest> records = new ResultList<HttpRequest>();
        private IRowSink<string> spreadsheetIds = new IRowSink<string>();
        private RowData columnOrdinals = new RowData();

        public void Execute3(ICommandContext context) {
            this.Execute(context);

            // The ternary binds before the concatenation. True gives only the mimeType clause;
            // false gives "trashed=false and mimeType=...".
            string query = StringUtil.ToBool(this.Settings.GetValue("ShowTrashedFiles"), false) ? "mimeType='application/vnd.google-apps.spreadsheet'" : "trashed=false" + " and " + "mimeType='application/vnd.google-apps.spreadsheet'";
            this.Settings.SetValue("requesttype", "GET");
            this.Settings.SetValue("query", query);

            // Lower-cased names let the sheet requests match columns without regard to case; the
            // stored value is the column index.
            foreach (ColumnDefinition t in this.ColumnSchema.GetColumns()) {
				NodeHelper.SetColumnPath("other:xpath", this.Settings, t, "");
						
				//NOTE that the values are of the type Object
				this.columnOrdinals.Put(t.GetName().ToLower(), t.GetIndex());
            }

            //when the spreadsheet ids or names are given in the filters, use them;
            //otherwise list all the spreadsheets
            Dictionary<string, FilterValue> filters = this.ResultBuilder.GetFilters();

            // With filters present but neither key among them, no ids are gathered and LoadSheets
            // gets an empty set, so no sheet request is made.
            if (filters.GetCount() > 0) {
                if (filters.ContainsKey((object)"spreadsheetid")) {
                    // Ids from the filter are used directly, with no listing call.
                    foreach (string u in StringUtil.Split(filters.Get("spreadsheetid").GetText(), ",")) {
						this.spreadsheetIds.Add(u);
                    }
                } else if (filters.ContainsKey((object)"spreadsheetname")) {
                    //get the spreadsheet ID
                    query = this.BuildDriveQuery(StringUtil.ToList(StringUtil.Split(filters.Get("spreadsheetname").GetText(), ",")), "", false);
                    this.Settings.SetValue("query", query);

                    // This replaces the default query set above, so the listing returns only
                    // spreadsheets matching the given names.
                    this.FetchSpreadsheetIds();
                }

                this.LoadSheets(this.spreadsheetIds);
            } else {

                this.FetchSpreadsheetIds();

                this.LoadSheets(this.spreadsheetIds);
            }
        }

        private void FetchSpreadsheetIds() {
            // d holds the record count before each page. The loop ends when no records exist, when
            // the last record has no NextPageToken, or when a page adds none. Example: page one
            // adds 100 with a token, so d=0<100 and the loop repeats; page two adds 20 without a
            // token and breaks.
            int d = -1;

            do {
                d = this.records.Size();

                //http response 'fields' can help restrict response size
                this.Settings.SetValue("columnFilters", "id,name,driveId,mimeType");

                //get the list of spreadsheets
                this.Session.ExecutePaged(new ListResourcesOperation(), this.Settings, this);

                //if there are no more pages to look up, stop requesting
                if( this.records.Size() <= 0 || StringUtil.IsNullOrEmpty(this.records.GetLast().GetValue("NextPageToken")) ) {
                    break;
                }

                // The token is read from the last record, so each page must leave it on its final
                // row.
                this.Settings.SetValue("NextPageToken", this.records.GetLast().GetValue("NextPageToken"));
            } while (d < this.records.Size());

            if (this.records.Size() > 0) {
                // Records hold every page collected so far, and each one's id is appended to any
                // ids already present.
                foreach (HttpRequest record in this.records) {
                    this.spreadsheetIds.Add(record.GetValue("id"));
                }
            }
        }

        private void LoadSheets(IRowSink<string> ids) {
            SequenceEnumerator<string> ad = ids.GetSequence();

            try {
                while (ad.MoveNext()) {
                    string l = ad.Current;

                    //if the api key is an empty string, then don't specify the api key in the url
                    string url = StringUtil.IsNullOrEmpty(this.Settings.GetValue("APIKey")) ? "https://sheets.googleapis.com/v4/spreadsheets/" + l + "?includeGridData=false" : "https://sheets.googleapis.com/v4/spreadsheets/" + l + "?includeGridData=false&key=" + this.Settings.GetValue("APIKey");
                    this.Settings.SetValue("repeatElementXpath", "/json/sheets/properties");
                    this.Settings.SetValue("url", url);

                    this.Settings.SetValue("shouldUpdateKeyIndexes", "true");

                    try {
                        // Each request builds a new handler but shares the same columnOrdinals
                        // map.
                        this.Session.ExecuteRequest(new BatchRequestHandler(this.columnOrdinals), this.Settings);
                    } catch (System.Exception e) {
                        if (e is ConnectorAbortException) {
                            // Aborted requests are retried once; other
                            // errors become a 500 CommandException.
                            this.Session.ExecuteRequest(new BatchRequestHandler(this.columnOrdinals), this.Settings);
                        } else {
                            throw new CommandException("500", StringUtil.GetMessage(e));
                        }
                    }
                }
            } finally {
                if (ad != null) {
                    ((IDisposable)ad).Dispose();
                }
            }
        }

		public string GetNameFilter() {
			return null;
		}

		/// <summary>
		/// Records added here feed the paging checks and the id collection in FetchSpreadsheetIds.
		/// </summary>
		public void AddRecord(HttpRequest record) {
			this.records.Add(record);
		}
    }
}
