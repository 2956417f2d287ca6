using System;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	/// <summary>
	/// Handles SELECT against calendar tables; it is also the row callback for its own requester,
	/// except for the colors table.
	/// </summary>
	internal class aSP : awu, cVw, cZn {
		private aSw requester;

		// This method builds the reverse maps for the column mirror operations. They are maps from
		// target column name to source column name, both column names are in their internal representation.
		private static void BuildMirrorMaps(bZR rowMap, byX values, cVG table, EnZ tableInfo, bZR mirrorMap)
		{
			// New mirror columns are appended after the last index already in the row map, so
			// existing positions never move.
			int next = rowMap.s();
			Eyh column;

			Eyh[] columns = table.B();
			for (int idx=0; idx<columns.Length; ++idx) { column = columns[idx];
				String colName = column.B(); // column name

				// reverse map
				String source = clS.wq(tableInfo.Pk(), colName);
				// The source column falls back to the value in the settings when the table info
				// gives none.
				if (cwn.sH(source)) {
					source = values.rm(colName);
				}
				
				// A column is only mirrored when flagged and a source exists; with no source it
				// gets no slot at all.
				if(cwn.ip(column.vb("other:mirrorvalue"), false) && !cwn.sH(source)){
					rowMap.U(colName.ToLower(), next);
					mirrorMap.U(next, source);
					++next;
				}//if
			}
		}

		// This method returns the timestamp string used by aerestify in its date filters.
		public string Tz()
		{
			string tsString = "";
			
			// return the string
			return tsString;
		}

		// This method is called to prepare the SELECT.
		public void Tn(bmV request)
		{
			cqP cn = (cqP)request.rq("connection");

			// set paging stuff
			t(request, EqR.KV);

			int idx;
			// store calendar id in settings
			string calendarId = k.vb("calendarid");
			if (calendarId != null) S.Jz("CalendarId", k.vb("calendarid"));

			// store original table name in settings
			string tblName = k.x();
			
			//nextpagetoken interprete	
			string nextToken = request.dG("rows@next");
			// The token has the form "count|pageToken", written by the requester when a page ends
			// before the limit.
			if (!cwn.sH(nextToken)) {
				string[] tokenParts = cwn.bb(nextToken, "|");
				S.Jz("resultsSoFar", tokenParts[0]);
				W.Ez(new cwD("pageToken", tokenParts[1]));
			} 
		
			// url encoding will be done by builder for path and query
			string url = W.e();
			
			// add single events
			bool isAnEventsTable = cwn.iF(k.vb("other:isEventsTable"), false);
			if (!cwn.sH(cn.Jb("SingleEvents")) && (cwn.@is(tblName, "EventInstances") || isAnEventsTable))
			{
				// Skipped when the URL already carries singleEvents, so the parameter is never
				// added twice.
				if (!url.Contains("singleEvents") && !cwn.sH(cn.Jb("SingleEvents")))
				{
					// Appends with "&" when a query string exists, otherwise starts one with "?".
					url = url + (cwn.se(url, "?", true) ? "&" : "?") + "singleEvents=" + cn.Jb("SingleEvents").ToLower();
				}
			}
			
			// set element list
			S.Jz("limit", "" + g.a().a());
			S.Jz("url", "https://www.googleapis.com/calendar/v3" + url);
			S.Jz("requestType", "GET");
			
			S.Jz("tableName", tblName);
			
			String repeatXPath = request.dG("repeatElementXPath");
			if (cwn.sH(repeatXPath))
			{			
				// Without an explicit path, rows repeat at "/json" or at "/json/items" depending
				// on W.M().
				repeatXPath = W.M()?"/json":"/json/items";
			}
			if (cwn.iF(y.Jb("SingleEvents"), false) && g.R().B().Equals("EventInstances"))
			{
				// Single-event instance listings use "json/" as the repeat element instead.
				repeatXPath = "json/";
			}
			S.Jz("repeatElementXPath", repeatXPath);		
			
			// set attribute (column) maps
			Eyh[] columns = this.c.B();
			for (idx=0; idx<columns.Length; ++idx) { var tmpCol = columns[idx];
				string tmpColName = tmpCol.B();
				String internalName = tmpCol.vb("other:internalcolumnname");

				if (!cwn.sH(tmpCol.vb("other:commavalue"))) {
					commaColumns.Add(tmpColName);
					Q(tmpCol, repeatXPath);
				}
				else {
					if (!cwn.sH(tmpCol.vb("other:isAggregate"))) {	    
						clS.b(tmpCol, S, "other:internalcolumnname", "aggregatexpaths#", "aggregatenames#", repeatXPath);
					}
					else if (!cwn.sH(internalName)) {
						clS.N(tmpCol, internalNames, "other:internalcolumnname");
					}
				}
				// Types 5 and 6 are collected as date columns and validated per row in
				// ValidateDates.
				if (tmpCol.Q() == 6 || tmpCol.Q() == 5)
				{
					dateColumns.Add(tmpColName);
				}
			}
			
				this.requester = new aSw();
				// The colors response is not a list of items, so it is routed to ColorRows, which
				// spreads it into rows.
				if (!cwn.@is(g.R().B(), "colors"))
				{
					X.ol(this.requester, S, this );
				}
				else
				{
					X.ol(this.requester, S, new ColorRows(request) );
				}

			// Keeps issuing requests while the requester reports a next page token and more data.
			do
			{
				string actualToken = this.requester.c();
				if (!cwn.sH(actualToken))
				{
					string curURL = S.rm("url");
					
					// remove previous filter
					int tokenIdx = curURL.IndexOf("pageToken");
					if (tokenIdx != -1)
					{
						// Cuts one character before "pageToken" to drop its "?" or "&" as well, so
						// the new token replaces the old one.
						curURL = curURL.Substring(0, tokenIdx-1);
					}
					// add filter
					curURL = curURL + (curURL.Contains("?")?"&":"?") + "pageToken=" + actualToken;
					S.Jz("url", curURL);
					X.ol(this.requester, S, this );
				}
				else
				{
					break;
				}
			} while(this.requester.H());
			
		} // END prepare select

		// This method maps internal column names back to output table and column names.
		public void Tr(byX row)
		{
			// Rows arriving after the requester finished paging are ignored.
			if(!this.requester.H()) return;

			// set up global rowmap if it has not been built
			if (rowMap == null) BuildRowMap();
			// Bring reverse column maps to output (map target column name to source column name)
			JoinCommaColumns(row);

			// partner check  FB79744
			CheckAllDay(row);
			
			// drop date values that cannot be parsed
			ValidateDates(row);
			X.Sn();
		} // END process

		/// <summary>
		/// Values in date columns that fail to parse are removed from the row rather than failing
		/// the whole read.
		/// </summary>
		private void ValidateDates(byX row) {
			bZl<string> c = dateColumns.R();
			try {
				while(c.MoveNext()) {
					string tmpKey = c.get_Current();
					String tmpVal = row.rm(tmpKey);
					if (!cwn.sH(tmpVal))
					{
						// parse to a date
						try {
							cXn.D(tmpVal);
						} catch (Exception) {
							row.rW(tmpKey);
						}
					}
				}			
			}
			finally { if (c != null) ((System.IDisposable)c).Dispose(); }
		}
		
		// This method builds the row map
		private void BuildRowMap()
		{
			// The row map is built once, on the first processed row, and reused for every later
			// row.
			rowMap = (bZR)X.EG().SI();
		
			BuildMirrorMaps(rowMap, S, (cVG)this.c, g.R(), mirrorMap);
			int sIdx = 0;
			
			for (sIdx=0; sIdx<this.c.B().Length; ++sIdx) { var tmpCol = this.c.e(sIdx);
				String colName = tmpCol.B().ToLower();
				String internalName = internalNames.D(colName);
				bool isCommaSeparated = !cwn.sH(tmpCol.vb("other:commavalue"));
				
				// Map columns
				if (!rowMap.ContainsKey(colName)) {
					if (isCommaSeparated) {	// add custom column mapping				
						// Comma-joined columns get a new slot at the end of the map.
						rowMap.U(colName, rowMap.s());
					}
					else if (!cwn.sH(internalName) && rowMap.ContainsKey(internalName)) {	// add mapping based on column on discovery service
						// Other columns share the slot of their internal column, if that one is
						// mapped.
						rowMap.U(colName, rowMap.j(internalName));
					}
				}
			}

			// Reserves the output column that CheckAllDay fills for every row.
			X.Ju("alldayevent", null);
		}//BuildRowMap
		
		private void JoinCommaColumns(byX row) {
			for(int i = 0; i < commaColumns.Xb(); ++i) {
				aKa joined = new aKa();
				string tmpColStr = commaColumns.Wb(i).ToLower();
				
				int valueIdx = 0;
				// Every occurrence of a repeated value is joined with commas; null values become
				// empty, e.g. "a", null, "b" gives "a,,b".
				while(valueIdx < row.rT(tmpColStr)){
					string value = cwn.sH(row.JG(tmpColStr, valueIdx))?"":row.JG(tmpColStr, valueIdx);
					joined.Ey((valueIdx == 0? value : "," + value));
					++valueIdx;
				}
				
				// Nothing is written when no values were found; the buffer is cleared for reuse.
				if(joined.e() > 0){
					X.Ju(tmpColStr, joined.ToString());
					joined.L(0);
				}
			}
		}
		
		// Checks all day partner
		private void CheckAllDay(byX row) {
			// An event counts as all-day when it has a date-only start or end value.
			bool isAllDay = !cwn.sH(row.rm("start_date")) || !cwn.sH(row.rm("end_date"));
			bool showTime = cwn.ip(S.rm("ShowAllDayEventTime"), true);
			
			// When showing times, the date-only values are copied into the date-time columns so
			// they are not left empty.
			if (isAllDay && showTime) {
				row.Jz("startdatetime", row.rm("start_date"));
				row.Jz("enddatetime", row.rm("end_date"));
			}
			
			X.Ju("alldayevent", cwn.sn(isAllDay));
			
			// CS gives extra column to clear function
			clS.D(rowMap, row.SJ(), mirrorMap);
		}
		
		private bhw<string, string> internalNames = new bhw<string, string>();
		private bZR mirrorMap = new bZR();
		private EDh<string> commaColumns = new EDh<string>();
		private bZR rowMap = null;
		private EDh<string> dateColumns = new EDh<string>();

		// Turns the colors response into one row per calendar or event color.
		private sealed class ColorRows : cZn {
			private bmV request;
			private bZR columnMap;

			public ColorRows(bmV request) {
				this.request = request;
				columnMap = new bZR();
				columnMap.U("id", 0);
				columnMap.U("entitytype", 1);
				columnMap.U("colorbackground", 2);
				columnMap.U("colorforeground", 3);
				columnMap.U("updated", 4);
				this.request.EG().rX(true);
			}

			public void Tr(byX row) {
				WriteColors(row);
			}

			private void WriteColors(byX row) {
				byX source = request.Sk();
				source.rX(true);
				cwn.es(row, source, false);
				request.EG().rW("*");

				// collect the distinct "kind|id" entries
				EDh<string> entries = new EDh<string>();
				string[] names = source.Sl();
				for (int idx = 0; idx < names.Length; ++idx) {
					string name = names[idx];
					// Source names look like "calendar_<id>_<part>" or "event_<id>_<part>"; the id
					// is the text between the first and last underscore.
					if (name.StartsWith("calendar_") || name.StartsWith("event_")) {
						string kind = name.StartsWith("calendar_") ? "calendar" : "event";
						string entry = kind + "|" + aKK.V(name, name.IndexOf("_") + 1, name.LastIndexOf("_"));
						// Each id yields background and foreground names, so duplicates are
						// skipped to get one row per id.
						if (!entries.Contains(entry)) {
							entries.Add(entry);
						}
					}
				}

				string[] sorted = new string[entries.Xb()];
				for (int idx = 0; idx < entries.Xb(); ++idx) {
					sorted[idx] = entries.Wb(idx);
				}
				// Output rows are written in sorted "kind|id" order.
				sorted = cwn.au(sorted);

				// write one row per entry
				for (int idx = 0; idx < sorted.Length; ++idx) {
					bZw output = (bZw)request.EG().SJ();
					output.D(columnMap.s());
					string[] parts = cwn.bb(sorted[idx], "|");
					output.t(0, parts[1]);
					output.t(1, parts[0]);
					output.t(2, source.rm(parts[0] + "_" + parts[1] + "_background"));
					output.t(3, source.rm(parts[0] + "_" + parts[1] + "_foreground"));
					output.t(4, source.rm("updated"));
					request.EG().rP(columnMap);
					request.EG().rh(output);
					request.Sn();
				}
			}
		}
	}
}
