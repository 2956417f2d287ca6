/*
 * Builds column schema rows by scanning parsed rows. DescribeSchema configures the sink with fixed
 * overrides and runs the request, and the sink then hands rows to ProcessRows. ProcessRows records
 * column names from the first row, marks multi-valued columns, and narrows each column's type
 * until RowScanDepth rows have been seen. After the request, construct writes one schema row per
 * column, with type, size and path.
 */
using System;

namespace ProviderMetadata
{
	/// <summary>
	/// Scans the rows of a source to detect the column names and types and
	/// describes them as schema rows.
	/// </summary>
	internal class XmlRowSchemaProvider : RequestExecutor, ActionBase, xcc {

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public string GetSchemaName() {
			string name = "";
			return name;
		}

		public void DescribeSchema(ActionContext getOp) {
			string typeDetect = StringUtil.fd(getOp.uO("TypeDetectionScheme"), "rowscan");
			// Row-scan mode is on only when the scheme is "rowscan" (the default).
			UseRowScan = StringUtil.fB(typeDetect, "rowscan");
			RowScanDepth = StringUtil.fc(getOp.uO("RowScanDepth"), 100);
			int pageSize = StringUtil.fc(getOp.uO("PageSize"), 1000);
			// The page is capped at the scan depth: for example, RowScanDepth 100 with PageSize
			// 1000 gives pages of 100.
			if (RowScanDepth < pageSize) {
				pageSize = RowScanDepth;
			}

			//override the path delimiter to be distinct from tags that may contain |
			PathDelimiter = StringUtil.fd(getOp.uO("pathdelimiter"), "|").Substring(0, 1);

			ResultSink = new xcp(getOp);
			ResultSink.lt(this);

			//overrides
			//reset the page size in case it was previously set
			ResultSink.lA(pageSize);

			//don't use low level defaults
			ResultSink.B(true);
			ResultSink.o(false);
			ResultSink.lr(false);
			ResultSink.lj(PathDelimiter[0]);
			//json type detection
			ResultSink.y(true);
			//IncludeEmptyRepeatingElementArrayMapMarkers
			ResultSink.n(true);

			NameValueMap namespaceMap = new NameValueMap();
			if (!StringUtil.Jf(getOp.uO("resultcodexpath"))) {
				namespaceMap.G(getOp.uO("resultcodexpath"), "resultcodexpath");
			}

			if (!StringUtil.Jf(getOp.uO("resultsuccesscode"))) {
				namespaceMap.G(getOp.uO("resultsuccesscode"), "resultsuccesscode");
			}
			if (!StringUtil.Jf(getOp.uO("errormsgxpath"))) {
				namespaceMap.G(getOp.uO("errormsgxpath"), "errormsgxpath");
			}

			ParamList<string> repeatElementNames = new ParamList<string>();
			for (int l = 0; l < getOp.gs().ug("repeatelement"); l++) {
				repeatElementNames.Add(getOp.HE("repeatelement", l));
			}
			ResultSink.G(StringUtil.fG(getOp.uO("indexparentnodes"), true));
			
			ParamList<string> subRepeatElementNames = new ParamList<string>();
			for (int l = 0; l < getOp.gs().ug("subrepeatelement"); l++) {
				subRepeatElementNames.Add(getOp.HE("subrepeatelement", l));
			}
			ResultSink.lB(subRepeatElementNames);
			
			ResultSink.h(namespaceMap, repeatElementNames, StringUtil.fG(getOp.uO("getallrepeatelementtags"), true));
			base.ExecuteRequest(getOp);
			if (base.PendingError != null) {
				throw base.PendingError;
			}

			//close the json pull api
			KeyedMap<string, IndexedList<string>> result = ResultSink.nn();

			//throw error if we recorded an error in the message
			if (result.ContainsKey("resultcodexpath")) {
				if (!result.Q("resultcodexpath").S(0).ToLower().Equals(getOp.uO("resultsuccesscode").ToLower())) {
					throw new ConnectorException("XMLGetOps", result.Q("errormsgxpath").S(0));
				}
			} else if (result.ContainsKey("errormsgxpath")) {
				throw new ConnectorException("XMLGetOps", result.Q("errormsgxpath").S(0));
			}
			// When no row arrived, ColumnNames stays null and no schema rows are written.
			if (ColumnNames != null) {
				construct(getOp);
			}
		}

		public void CloseSchema(ActionContext getOp) {
		}

		public void ProcessRows(ParamList<HttpRequest> itemsToReadNext) {
			// After the limit is reached, further batches are ignored.
			if (RowLimitReached) {
				return;
			}
			foreach (HttpRequest vec in itemsToReadNext) {
				
				++RowTotal;
				// A depth of 0 or less means no limit. With a depth of 100, the 101st row stops
				// the scan and is not examined.
				if (RowScanDepth > 0 && RowTotal > RowScanDepth) {
					RowLimitReached = true;
					CompleteRequest();
					return;
				}

				// Column names are taken from the first row only, each placed at its own ordinal,
				// so columns that first appear in later rows are not added.
				if (ColumnNames == null) {
					// create a column metadata addressing
					ColumnNames = new string[vec.gF().P()];
					PathEnumerator pnames = StringUtil.YP(vec.gF());
					while (pnames.Zk()) {
						string pname = (string) pnames.Zc();
						ColumnNames[(int) vec.gF().a(pname)] = pname;
					}
				}

				for (int i = 0; i < ColumnNames.Length; i++) {
					// A column holding more than one value is recorded with its index, forced to
					// string, and later marked as delimited.
					if (vec.ug(i) > 1) {
						if (!ColumnOrdinals.ContainsKey(ColumnNames[i])) {
							ColumnOrdinals.rZ(ColumnNames[i], i);
						}
						TypeDetector.f(ColumnNames[i], "string");
					}

					string value = vec.Oq(i, 0);
					bool fromString = false;
					if (value != null && TypeDetector.h(ColumnNames[i]).Equals("string")) {
						int valueLen = value.Length;
						// Only while the column is still a string is a quoted value such as
						// "\"42\"" stripped to 42 before detection.
						if (valueLen > 0 && value[0] == '\"' && value[valueLen - 1] == '\"') {
							value = PathUtil.J(value, 1, valueLen - 1);
							fromString = true;
						}
					}
					string processedType = TypeDetector.G(ColumnNames[i], value);
					bool isNumeric = processedType.Equals("integer") || processedType.Equals("long") || processedType.Equals("double") || processedType.Equals("boolean");

					// Under row scan, the column is set back to string unless the value was quoted
					// and was detected as integer, long, double or boolean.
					if (UseRowScan && (!fromString || !isNumeric)) {
						TypeDetector.f(ColumnNames[i], "string");
					}
				}
			}
		}

		
		internal bool UseRowScan = true;
		
		/// <summary>
		/// Set from 'RowScanDepth' (default 100) in DescribeSchema.
		/// </summary>
		internal int RowScanDepth = 0;

		internal string PathDelimiter = "|";

		internal ColumnTypeMap TypeDetector = new ColumnTypeMap(ParserOptions.K());
		
		/// <summary>
		/// Keys are the columns seen with more than one value; the values are their column indexes.
		/// </summary>
		internal KeyedMap<string, int> ColumnOrdinals = new KeyedMap<string, int>();
		internal int RowTotal = 0;
		internal bool RowLimitReached = false;
		/// <summary>
		/// Stays null until the first row arrives.
		/// </summary>
		internal string[] ColumnNames = null;

		private void construct(ActionContext conn) {
			//Sort columns if needed
			if (StringUtil.fG(conn.uO("sorttablecolumns"), true)) {
				bool isOrdinal = StringUtil.fG(conn.uO("sorttablecolumnsordinal"), false);
				ColumnNames = StringUtil.rn(ColumnNames, isOrdinal);
			}

			for (int i = 0; i < ColumnNames.Length; i++) {
				//define the columns with their actual data restrictions
				conn.gN().gp("*");
				conn.HF("ColumnName", ToColumnName(ColumnNames[i]));
				conn.HF("TableName", conn.uO("TableName"));
				conn.HF("IsKey", "false");

				string datatype = TypeDetector.h(ColumnNames[i]);
				string lengthAttribute = "NumericPrecision";
				// Currency is reported as decimal.
				if (datatype.Equals("currency")) {
					datatype = "decimal";
				}

				if (datatype.Equals("decimal")) {
					lengthAttribute = null;
				}

				conn.HF("DataTypeName", datatype);
				// Strings report ColumnSize. Decimal, boolean, date and datetime report no length,
				// and every other type reports NumericPrecision.
				if (datatype.Equals("string")) {
					lengthAttribute = "ColumnSize";
				} else if (datatype.Equals("boolean") || datatype.Equals("date") || datatype.Equals("datetime")) {
					lengthAttribute = null;
				}

				if (lengthAttribute != null) {
					conn.HF(lengthAttribute, string.Concat("" + TypeDetector.l(ColumnNames[i])));
				}

				conn.HF("Required", "false");
				conn.HF("IsReadOnly", "false");
				conn.HF("Description", "This is a generated column, no description is available.");
				conn.HF("other:xPath", ToColumnPath(ColumnNames[i]));
				// Multi-valued columns get the 'delimited' value format.
				if (ColumnOrdinals.ContainsKey(ColumnNames[i])) {
					conn.HF("other:valueFormat", "delimited");
				}
				conn.HF("@isschema", "true");

				conn.gH();
			}
		}

		/// <summary>
		/// </summary>
		/// <param name="columnName"> </param>
		private string ToColumnName(string columnName) {
			// A leading delimiter is dropped before the name is reworked with the delimiter and
			// "_".
			if (columnName.StartsWith(PathDelimiter)) {
				columnName = PathUtil.B(columnName, PathDelimiter.Length);
			}

			columnName = StringUtil.aD(columnName, PathDelimiter, "_");
			string columnNameValid = StringUtil.Jt(columnName);
			return columnNameValid;
		}

		private string ToColumnPath(string columnName) {
			// Names containing a dot are rebuilt part by part. For example, parts "a" and "b.c"
			// give "a/['b.c']", and a part that passes the PQ check is wrapped in plain brackets.
			if (columnName.IndexOf('.') >= 0) {
				
				QueryStringBuilder columnXPath = new QueryStringBuilder();
				string[] columnParts = StringUtil.ka(columnName, PathDelimiter);
				for (int i = 0; i < columnParts.Length; ++i) {
					if (columnParts[i].IndexOf('.') >= 0) {
						columnXPath.gE("['").gE(columnParts[i]).gE("']");
					} else if (StringUtil.PQ(columnParts[i])) {
						columnXPath.gE("[").gE(columnParts[i]).gE("]");
					} else {
						columnXPath.gE(columnParts[i]);
					}
					if (i < columnParts.Length - 1) {
						columnXPath.gE("/");
					}
				}
				return columnXPath.ToString();
			} else {
				return StringUtil.aD(columnName, PathDelimiter, "/");
			}
		}
	}
}
