/*
 * Describes the detail columns of a Salesforce analytics report and writes one output row per
 * column: label, mapped data type and internal name. uN builds the report's describe URL and sets
 * up a parser with this instance. It then parses every element under
 * reportExtendedMetadata/detailColumnInfo. HandleResponseRecord adds a ColumnInfo for each element
 * that carries a label. Once parsing returns, uN binds three output names to positions 0 to 2 and
 * writes the collected columns in the order they were found.
 */
using System;


namespace SalesforceConnector
{
    class ReportMetadataReader : SalesforceSoapClient, IOperation, MYS {

        public sealed class ColumnInfo
        {
            public string Name;
            public string DataType;
            public string InternalName;

            public ColumnInfo(string name, string dataType, string  internalName)
            {
                this.Name = name;
                this.DataType = dataType;
                this.InternalName = internalName;
            }
        }

        private readonly ItemList<ReportMetadataReader.ColumnInfo> columns = new ItemList<ReportMetadataReader.ColumnInfo>();
        /// <summary>
        /// Cached positions of label and datatype in the parsed row. -1 means not yet found.
        /// </summary>
        private int labelIndex = -1;
        private int dataTypeIndex = -1;

        public void uN(IExecutionContext context)
        {
			if (SafeStringUtil.Pd(context.AX("sessionid")) || SafeStringUtil.Pd(context.AX("serverurl")))
			{
				Login(context);
			} else {
				this.ServerUrl = context.AX("serverurl");
				SessionId = context.AX("sessionid");
			}

			string reportUrl = context.AX("reportUrl");
			string reportId = context.AX("reportId");
			string serverUrl = this.ServerUrl;
			int sfIndex = serverUrl.IndexOf("salesforce.com/");
			serverUrl = ColumnPathHelper.d(serverUrl, 0, (sfIndex + "salesforce.com/".Length));

			if (SafeStringUtil.Pd(reportId)) {
				throw new SalesforceJobException("Unable to get customer report, please fill the report ID.");
			}

			if (SafeStringUtil.Pd(reportUrl)) {
				reportUrl = serverUrl;
			}

			if (!reportUrl.EndsWith("/")) {
				reportUrl += "/";
			}

			reportUrl += "services/data/v29.0/analytics/reports/";
			reportUrl = reportUrl + reportId + "/describe";

			HttpRequest request = new HttpRequest(context.IY());
            request.XN(reportUrl);
			request.II("Bearer " + SessionId);
			request.Ia("UsePlatformHTTPClient=false");
            request.Iy("json");

            HttpBodyWriter requester = new HttpBodyWriter(request);
			try {

				string typeResponse = new ISamlHttpClient().j(requester);
				ResponseParser parser = new ResponseParser(context);

				parser.g(true);
				parser.R(false);
				parser.Xu(false);
				parser.Xg(true);
				parser.Xi(this);

				parser.L(typeResponse,"/json/reportExtendedMetadata/detailColumnInfo/*");

				IOptionBag staging = context.IN();
				staging.GN(true);

				ColumnDictionary columnMap = new ColumnDictionary();
				columnMap.d("columnname", 0);
				columnMap.d("datatype", 1);
				columnMap.d("internalname", 2);
				staging.GB(columnMap);
				// Positions 0 to 2 of this row line up with columnname, datatype and internalname
				// as bound just above.
				staging.Gh(new ResultList());

				var cursor = columns.S();
				try {
					while (cursor.MoveNext()) {
						ColumnInfo column = cursor.Current;
						staging.Ts(0, column.Name);
						staging.Ts(1, column.DataType);
						staging.Ts(2, column.InternalName);

						context.IM();
					}
				} finally {
					if (cursor != null) {
						((IDisposable)cursor).Dispose();
					}
				}
			} finally {
				requester.O();
			}
        }

		public void HandleResponseRecord(IExecutionContext context) {
			IOptionBag row = context.IN();

			// The lookup repeats on every record while either index is still -1.
			if (labelIndex == -1 || dataTypeIndex == -1) {
				labelIndex = row.GM("label");
				dataTypeIndex = row.GM("datatype");
			}
			String label = row.Gk(labelIndex);
			if (label != null) {
				// With no datatype position, the type falls back to string.
				String dataType = dataTypeIndex != -1 ? row.Gk(dataTypeIndex) : "string";
				columns.Add(new ReportMetadataReader.ColumnInfo(CsvEscaper.n(label), MapDataType(dataType), row.Gk("json:repeatelementname")));
			}
		}

		/// <summary>
		/// Case-sensitive mapping: currency becomes double, date and datetime keep their names, and
		/// every other type becomes string.
		/// </summary>
		private String MapDataType(String dataType) {
			String result = "string";
			if (dataType.Equals("currency")) {
				result = "double";
			} else if (dataType.Equals("date")) {
				result = "date";
			} else if (dataType.Equals("datetime")) {
				result = "datetime";
			}
			return result;
		}

		public string GetRequestName() {
			string rv = null;
			return rv;
		}
    }
}
