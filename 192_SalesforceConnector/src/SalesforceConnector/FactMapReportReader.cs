/*
 * Loads a report's description for the table's report id over HTTP, authorised with the session id
 * as a bearer token, and emits rows only when the report format is matrix or summary. The same
 * JSON response is then walked entry by entry under factMap. Each entry's repeat path is cut into
 * a down-grouping key, plus an across key for matrix reports. The matching grouping cells are
 * written as columns, followed by the aggregate values named by index from the aggregate header
 * list. Reports of any other format produce no rows.
 */
using System;
using System.Data.Common;
namespace SalesforceConnector {
	internal class FactMapReportReader : SalesforceDataLoader, IOperation {
	/*
	* Function to get reports.
	* Reads the fact map of a summary or matrix report
	* and writes one row per grouping.
	*/
	public void Run(IStatementContext context) {
		Initialize(context);
		string tableName = context.Dx("table");
		ObjectMetadata table = QueryMetadata.W(context, tableName, true);

		HttpRequestBuilder http = QueryMetadata.AU(connectionInfo);
		// The includeDetails=false query asks the report API for summary data without detail rows,
		// which is all the fact map walk below needs.
		http.ce(ReportHelper.BuildDescribeUrl(context, table.Il("other:reportId") + "?includeDetails=false"));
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
		ReportMetadataParser parser = new ReportMetadataParser(connectionInfo);
		parser.Load(result);
		ParseState format = parser.GetReportFormat();
		// If there are groups, then we have grouped data
		if (format == ParseState.Matrix || format == ParseState.Summary) {
			// Matrix reports need both the down and across groupings to place a cell, while
			// summary reports only group downward.
			IRecordHandler writer = format == ParseState.Matrix
				? new RepeatPathRowWriter(parser.GetGroupingsDown(), parser.GetGroupingsAcross(), parser.GetAggregates())
				: new FactMapRowWriter(parser.GetGroupingsDown(), parser.GetAggregates());
			try {
				// The writer already holds the groupings and aggregates taken from the parser, so
				// a failure while closing it is ignored.
				parser.Close();
			} catch (Exception) {
			}
			JobRequest p = new JobRequest(context);
			p.H(writer);
			p.d(true);
			// Every child under factMap is handed to the writer as one record, and its repeat path
			// is what getPathKey and getAcrossKey slice apart.
			p.d(result, "/json/factMap/*/");
            try {
				// Exceptions from the walk are discarded, so rows already produced stay and Run
				// returns normally.
				p.gS();
            } catch (Exception) {
            }
		}
	}

	public string GetSourceName() {
		string sourceName = null;
		return sourceName;
	}

	/// <summary>
	/// Writes one row per fact map entry of a summary report: the cells of the down grouping named
	/// by the entry's key, then one column per aggregate.
	/// </summary>
	internal class FactMapRowWriter : IRecordHandler {
		private readonly ObjectList<string> headerList;
		private readonly LookupMap<string, FactMapEntry> factMaps;

		public FactMapRowWriter(LookupMap<string, FactMapEntry> groupings, ObjectList<string> aggregates) {
			headerList = aggregates;
			factMaps = groupings;
		}

		public virtual void WriteRow(IStatementContext context) {
			IResultRow rd = context.xo();
			string repeatPath = rd.RP("_repeatpath");
	        // An entry whose key is missing or has no grouping is skipped, and nothing after this
	        // point runs for it.
	        if (!TryWriteRepeatRows(context, repeatPath)) {
				return;
	        }

			AppendAggregates(context);
			context.xI();
		}

		protected void AppendAggregates(IStatementContext context) {
			// The number of aggregate labels in the record sets how many values are read. For
			// example, two labels write headerList[0] and headerList[1] with aggregates.value[0]
			// and aggregates.value[1].
			int numVals = context.xo().Ra("aggregates.label");
			for (int col = 0; col < numVals; col++) {
				context.Fj(headerList.FT(col), context.xo().Fb("aggregates.value", col));
			}
	    }

		protected bool TryWriteRepeatRows(IStatementContext context, string pRepeatPath) {
			string rep = getPathKey(pRepeatPath);
	        if (rep == null || !factMaps.ContainsKey(rep)) {
				return false;
	        }
			foreach (FactCell cell in factMaps.t(rep).Rows) {
				// For type code 16 the lookup value is written, but only when the raw value is
				// non-null; a null raw value stays null.
				context.Fj(cell.Column, cell.DataType == 16 ? (cell.Value == null ? null : cell.LookupValue) : cell.Value);
			}
			return true;
		}

		/// <summary>
		/// Takes the text between the factMap prefix and the '!', so "/json/factMap/0_1!T/" gives
		/// "0_1". A path outside factMap gives null.
		/// </summary>
		private string getPathKey(string p) {
	        if (p != null && p.StartsWith("/json/factMap/")) {
				var s = StringHelper.J(p, "/json/factMap/".Length, p.IndexOf("!"));
				return s;
	        }
			return null;
		}
	}

	/// <summary>
	/// For matrix reports it writes the down grouping cells, then the across grouping cells, then
	/// the aggregates, all in one row.
	/// </summary>
	internal sealed class RepeatPathRowWriter : FactMapRowWriter {
		private readonly LookupMap<string, FactMapEntry> acrossMaps;

		public RepeatPathRowWriter(LookupMap<string, FactMapEntry> groupingsDown, LookupMap<string, FactMapEntry> groupingsAcross, ObjectList<string> aggregates) : base(groupingsDown, aggregates) {
			this.acrossMaps = groupingsAcross;
		}

		public override void WriteRow(IStatementContext context) {
			IResultRow rd = context.xo();
			string repeatPath = rd.RP("_repeatpath");
			if (!TryWriteRepeatRows(context, repeatPath)) {
				return;
			}
			string key = getAcrossKey(repeatPath);
			// If the across part has no grouping, the method returns after the down cells were
			// written, and xI is not reached for this entry.
			if (key == null || !this.acrossMaps.ContainsKey(key)) {
				return;
			}
			foreach (FactCell cell in this.acrossMaps.t(key).Rows) {
				context.Fj(cell.Column, cell.DataType == 16 ? (cell.Value == null ? null : cell.LookupValue) : cell.Value);
			}
			AppendAggregates(context);
			context.xI();
		}

		/// <summary>
		/// Returns everything after the '!', so for "/json/factMap/0_1!2/" the result is "2" with
		/// the trailing slash dropped.
		/// </summary>
		private string getAcrossKey(string p) {
			if (p != null && p.StartsWith("/json/factMap/")) {
				int end = p.EndsWith("/") ? p.Length - 1 : p.Length;
				// Adding 1 starts the key just after the '!'.
				return StringHelper.J(p, p.IndexOf("!") + 1, end);
			}
			return null;
		}
	}
}
}
