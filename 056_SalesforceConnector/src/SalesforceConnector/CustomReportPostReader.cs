/*
 * Reads a Salesforce analytics report and writes one output row per report row, optionally sending
 * filter data in the request body. uN chooses the request form from customReportPostData and gives
 * the response to a listener holding this instance. BI, Br and Bq fill the shared fields: column
 * keys from detailColumns, key-to-label pairs from detailColumnInfo, and cell text grouped per
 * dataCells element. When parsing returns, uN binds each label to an output position and stages
 * every collected row in order, one IM call per row.
 */
using System;


namespace SalesforceConnector
{
	internal class CustomReportPostReader : SalesforceSoapClient, IOperation, Mqb, MGG
	{
		public static string ReportServicePath = "services/data/v36.0/analytics/reports/";
		internal string rowsElement = "rows";
		/// <summary>
		/// Text equal to this quoted dash is stored as an empty cell.
		/// </summary>
		internal string emptyValueMarker = "\"-\"";
		internal bool inReportData = false;
		internal bool inDataCells = false;
		internal bool inLabel = false;
		bool inAmount = false;
		/// <summary>
		/// Taken from the allcolumns input. While it is false, amount elements never set inAmount,
		/// so row cells hold label text only.
		/// </summary>
		bool includeAllColumns = false;

		/// <summary>
		/// Completed rows, one per dataCells element, in the order they closed.
		/// </summary>
		internal ResultList reportRows = new ResultList();
		internal ResultList currentRow = null;
		/// <summary>
		/// Detail column key to display label. Its values become the output column names.
		/// </summary>
		internal LookupTable<string, string> headerValues = new LookupTable<string, string>();
		internal string currentKey = null;
		/// <summary>
		/// Keys read inside detailColumns. Their count limits how many cells each row contributes.
		/// </summary>
		internal ResultList columnLabels = new ResultList();
		internal bool inDetailColumnInfo = false;
		internal bool inDataType = false;
		internal bool inDetailColumns = false;

		public string GetRequestName() {
			string rv = null;

			return rv;
		}

		/// <summary>
		/// Invoke the GetCustomReportRest operation
		/// </summary>
		///
		/// <param name="wd">Information regarding the operation or procedure to
		/// execute along with access to input and output values.</param>
		public void uN(IExecutionContext wd)
		{
			String strReportID = wd.AX("ReportId");
			if (SafeStringUtil.Pd(strReportID)) {
				throw ErrorMessages.CreateException("300", "The attribute {0} is required by {1}.", new object[] { "ReportId", "GetCustomReportRest" }); // Required ReportId input is not provided
			}

			// A session is reused only when both sessionid and serverurl are supplied; otherwise
			// Login fills ServerUrl and SessionId.
			if (SafeStringUtil.Pd(wd.AX("sessionid")) || SafeStringUtil.Pd(wd.AX("serverurl")))
			{
				Login(wd);
			} else {
				ServerUrl = wd.AX("serverurl");
				SessionId = wd.AX("sessionid");
			}

			String strReportUrl = wd.AX("reportUrl");
			String serverUrl = ServerUrl;
			int sfIndex = serverUrl.IndexOf("salesforce.com/");
			serverUrl = ColumnPathHelper.d(serverUrl, 0, (sfIndex + "salesforce.com/".Length));

			includeAllColumns = !SafeStringUtil.Pd(wd.AX("allcolumns"));

			if (SafeStringUtil.Pd(strReportID)) {
				throw new SalesforceJobException("Unable to get customer report, please fill the report ID.");
			}

			if (SafeStringUtil.Pd(strReportUrl)) {
				strReportUrl = serverUrl;
			}

			// Guarantees exactly one slash before the service path is appended.
			if (!strReportUrl.EndsWith("/")) {
				strReportUrl += "/";
			}

			strReportUrl += CustomReportPostReader.ReportServicePath;
			// No query string is added here, unlike the detail reader's includeDetails flag.
			strReportUrl = strReportUrl + strReportID;

			HttpRequest httpRequestHelper = new HttpRequest(wd.IY());
			httpRequestHelper.XN(strReportUrl);
			// Both JSON content settings are applied whether or not a filter body is sent later.
			httpRequestHelper.m("application/json");
			httpRequestHelper.Ib("application/json");
			httpRequestHelper.II("Bearer " + SessionId);
			httpRequestHelper.Iy("json");
			
			HttpBodyWriter requester = new HttpBodyWriter(httpRequestHelper);

			try {
				// Either invoke the "POST" version of the request with additional filters, or just do a simple GET request with no filter information.
				String response;

				String filterRequestBody = wd.AX("customReportPostData");

				// Non-empty filter data becomes the request body and goes through O. Without it,
				// the request goes through j with no body.
				if (!SafeStringUtil.Pd(filterRequestBody))
				{
					requester.a(filterRequestBody);
					response = new ISamlHttpClient().O(requester);
				}
				else
				{
					response = new ISamlHttpClient().j(requester);
				}

				MqJ listener = new MqJ();
				listener.O(false);
				listener.t(this);
				listener.p(response);

				// Put display column labels on the output row, and record which rowset each column needs to
				// be taken from when the output is done being staged.
				ColumnDictionary mappingForColumns = new ColumnDictionary();

				// Position i follows detailColumns order. Each label comes from headerValues and
				// is escaped through CsvEscaper.
				for (int i = 0; i < columnLabels.j(); i++) {
					string lookupKey = columnLabels.GG(i).ToString();
					string label = CsvEscaper.n(headerValues.U(lookupKey));
					mappingForColumns.d(label, i);
				}

				IOptionBag staging = wd.IN();
				staging.GN(true);

				for (int mainIndex = 0; mainIndex < reportRows.j(); mainIndex++)
				{
					ResultList mappedRows = new ResultList();
					// A row is read by the same index i used for its column, so cell order and
					// detailColumns order must match.
					ResultList currentRowset = (ResultList)reportRows.GG(mainIndex);

					for (int i = 0; i < columnLabels.j(); i++) {
						string rowKey = currentRowset.GG(i).ToString();

						mappedRows.Add(rowKey);

					}

					// The mapping is handed over again for each row before that row's values.
					staging.GB(mappingForColumns);
					staging.Gh(mappedRows);

					// Take all the data from one rowset and put it on the properly-labeled output column.
					wd.IM();

				}

			} finally {
				// Releases the requester even when the request or the parse throws.
				requester.O();
			}
		}

		public void Br(string chars) {

			// Example: the text "Closed Won" with quotes loses its outer quotes, while "-" becomes
			// empty. A lone quote is shorter than 2 and stays as it is.
			if (ColumnPathHelper.TD(chars, this.emptyValueMarker)) {
				chars = "";
			} else if (chars.Length >= 2 && chars.StartsWith("\"") && chars.EndsWith("\"")) {
				chars = ColumnPathHelper.d(chars, 1, chars.Length - 1);
			}
			// Amount text goes to position count minus one, the cell most recently added from its
			// label.
			if (inLabel) {
				currentRow.Add(chars);
			} else if (inAmount) {
				currentRow.d(currentRow.j() - 1, chars);
			}
			// Text under a detailColumnInfo label is paired with the pending key, and the key is
			// cleared so the next text cannot reuse it.
			if (inDataType) {
				if (currentKey != null) {
					headerValues.hA(currentKey, chars);
				}
				currentKey = null;
			}
			// Every text value seen inside detailColumns is recorded as a column key.
			if (inDetailColumns) {
				columnLabels.Add(chars);
			}

		}

		public void BF() {}
		public void BI(string chars) {

			// Cells count only after rows opens. A dataCells element elsewhere starts no row.
			if (ColumnPathHelper.TD(chars, this.rowsElement)) {
				this.inReportData = true;
			}
			if (this.inReportData) {
				if (ColumnPathHelper.TD(chars, "dataCells")) {
					inDataCells = true;
					currentRow = new ResultList();
				}
			}
			if (inDataCells) {
				if (ColumnPathHelper.TD(chars, "label")) {
					inLabel = true;
				} else if (includeAllColumns && ColumnPathHelper.TD(chars, "amount")) {
					inAmount = true;
				}
			}
			// Inside detailColumnInfo, a name other than dataType or label is remembered as the
			// key. A label element turns on inDataType so its text is paired with that key.
			if (ColumnPathHelper.TD(chars, "detailColumnInfo")) {
				inDetailColumnInfo = true;
			} else if (inDetailColumnInfo && !ColumnPathHelper.TD(chars, "dataType") && !ColumnPathHelper.TD(chars, "label")) {
				currentKey = chars;
			} else if (inDetailColumnInfo && ColumnPathHelper.TD(chars, "label")) {
				inDataType = true;
			}
			if (ColumnPathHelper.TD(chars, "detailColumns")) {
				inDetailColumns = true;
			}

		}
		public void Bq(string chars) {

			if (ColumnPathHelper.TD(chars, this.rowsElement)) {
				this.inReportData = false;
			}
			if (this.inReportData) {
				// Files the current row on closing dataCells, unless rows has already closed.
				if (ColumnPathHelper.TD(chars, "dataCells")) {
					inDataCells = false;
					this.reportRows.Add(currentRow);
					currentRow = null;
				}
			}
			if (inDataCells) {
				if (ColumnPathHelper.TD(chars, "label")) {
					inLabel = false;
				} else if (ColumnPathHelper.TD(chars, "amount")) {
					inAmount = false;
				}
			}
			if (ColumnPathHelper.TD(chars, "detailColumnInfo")) {
				inDetailColumnInfo = false;
			}
			// Turns off label capture for detailColumnInfo once its label element closes.
			if (inDetailColumnInfo && ColumnPathHelper.TD(chars, "label")) {
				inDataType = false;
			}
			if (ColumnPathHelper.TD(chars, "detailColumns")) {
				inDetailColumns = false;
			}

		}


		public void BG(string url) {}
		public void BP() {}
		public void BA(string msg) {}
	}
}
