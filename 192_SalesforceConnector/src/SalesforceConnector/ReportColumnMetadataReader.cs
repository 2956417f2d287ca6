/*
 * Loads the full report description for the table's report id and parses the response twice. The
 * first pass reads detailColumns in order and maps each column position to the table field whose
 * internal column name matches it. The second pass reads the rows of the T!T fact map entry. For
 * each row it takes every data cell whose position was mapped and writes it under that field's
 * column. The passes must run in this order, because the row writer is built from the map filled
 * by the first pass.
 */
using System;
using System.Data.Common;

namespace SalesforceConnector {
	internal class ReportColumnMetadataReader : SalesforceDataLoader, IOperation {
	/*
	* Function to get report rows.
	* Reads the detail columns and the detail rows of a report.
	*/
	public void Run(IStatementContext context) {
		Initialize(context);
		string tableName = context.Dx("table");
		ObjectMetadata table = QueryMetadata.W(context, tableName, true);

		HttpRequestBuilder http = QueryMetadata.AU(connectionInfo);
		http.ce(ReportHelper.BuildDescribeUrl(context, table.Il("other:reportId")));
		http.Oq("Bearer " + SoapRequestBase.GetSessionId(context));

		HttpCall reader = new HttpCall(http);
		ResponseReader stream = new ResponseReader();
		reader.d(stream);
		string result;
		try {
			result = stream.H(reader, "GET");
		} finally {
			reader.u();
		}
		// Create the Detail columns
		RecordParser pr = new RecordParser(context);
		ColumnDetailCollector add = new ColumnDetailCollector(QueryMetadata.z(connectionInfo, tableName));
		pr.H(add);
		// The list order of detailColumns matters: a column's index there is the index of its cell
		// in every detail row.
		pr.d(result, "/json/reportMetadata/detailColumns");
        try {
			pr.gS();
        } catch (Exception) {
			throw;
        }

		//Create the DetailRows..
		RecordParser p2 = new RecordParser(context);
		p2.H(new DataCellRowWriter(add.GetColumnsByIndex()));
		p2.A(JobRequest.q);
		p2.t(";");
		// Only the T!T fact map entry is read, so rows kept under other grouping keys are not
		// written.
		p2.d(result, "/json/factMap/T!T/rows");
        try {
			p2.gS();
		} catch (Exception) {
			throw;
		}
	}

	public string GetSourceName() {
		string sourceName = null;
		return sourceName;
	}

	/// <summary>
	/// Builds a map from detail column position to table field, using the field list keyed by
	/// internal column name.
	/// </summary>
	internal sealed class ColumnDetailCollector : IRecordHandler {
		private readonly LookupMap<string, FieldDescriptor2> nameMap;
		private readonly LookupMap<int, FieldDescriptor2> colMap;
		private int colCnt = 0;
		public ColumnDetailCollector(FieldTable pt) {
			nameMap = new LookupMap<string, FieldDescriptor2>();
			colMap = new LookupMap<int, FieldDescriptor2>();
			FieldDescriptor2[] artr = pt.p();
			int artrlen = artr.Length;
			for (int i = 0; i < artrlen; i++) {
				FieldDescriptor2 t = artr[i];
				nameMap.aS(t.Il("internalcolumnname"), t);
			}
		}

	    public void CollectColumn(IStatementContext context) {
			string val = context.xo().RP("detailcolumns");
	        // Unknown column names are left out of the map but still advance the counter, keeping
	        // positions aligned with the data cells. For columns A, X and B where X is unknown,
	        // the map holds 0→A and 2→B.
	        if (nameMap.ContainsKey(val)) {
				colMap.aS(colCnt, nameMap.t(val));
	        }
			colCnt++;
		}

	    public LookupMap<int, FieldDescriptor2> GetColumnsByIndex() {
			return colMap;
		}
	}

	internal sealed class DataCellRowWriter : IRecordHandler {
		private readonly LookupMap<int, FieldDescriptor2> colMap;
		public DataCellRowWriter(LookupMap<int, FieldDescriptor2> cols) {
			colMap = cols;
		}

		public void WriteRow(IStatementContext context) {
			IResultRow rd = context.xo();

			// Walks positions until every mapped index has been visited, so a sparse map whose
			// count is lower than its largest key still has all its columns written.
			for (int i = 0, found = 0; found < colMap.q(); i++) {
	            if (!colMap.ContainsKey(i)) {
					continue;
	            }
				found++;
				var q = colMap.t(i);
				var type = q.H();
				var value = rd.RP("datacells." + i + ".value");
				// Type code 16 writes the cell's label, but only when the value is non-null; a
				// null value stays null.
				if (type == 16) {
					if (value != null) {
						value = rd.RP("datacells." + i + ".label");
					}
				} else if (DataTypeNames.W(type)) {
					// For types that DataTypeNames.W accepts, the amount subfield is preferred,
					// and the plain value is passed as AL's fallback argument.
					value = DataUtils.AL(rd.RP("datacells." + i + ".value.amount"), value);
				}
				context.Fj(q.A(), value);
			}
			context.xI();
		}
	}
}
}
