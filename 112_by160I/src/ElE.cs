/*
 * Runs a select against the YouTube Analytics reports endpoint, or against the groups and
 * groupitems tables. It turns the query's selected columns, metrics, dimensions, filter, sort and
 * date range into request attributes on T and hands them to a request handler. Cg drives the whole
 * process: globalInit loads the _query and _connection objects, the column helpers split the
 * selection into dimension and metric lists, and ElF methods keyed by an activity type supply
 * fallback metrics, dimensions, filter and sort. Paging resumes from a rows@next value of the form
 * link|count, which CF writes as rows arrive.
 */
using System;
using System.Text;

using EvdeFen.Trax;
using EvdeFen.Trax.json;
using rsb;

namespace by160I
{
	/*
	Executes a SELECT on YOUTUBEANALYTICS
	
	rsbCommand	: YOUTUBEANALYTICS_SELECT {'profileid':'string','startdate':'string','enddate':'string','metrics':'string','dimensions':'string','filter':'string','sort':'string'}
	*/
	class ElE : Ept, Hp, JN
	{
		public string Fp()
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append("<rsb:info                     desc='Perform a Google Analytics operation for the Core Reporting API.'>");
			sb.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Append("<output name='id'             desc='Id of the returned entity.' />");
			sb.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.Append("</rsb:info>");
			
			return sb.ToString();
		}

		/// <summary>
		/// Both flags are set by splitDimensionMetricColumns. selectAllDimensionMetrics stays true
		/// only when every table column is selected or "*" is used. selectAllDimensionMetrics2 is
		/// also true when no selected column has other:dimension set. Cg uses the pair to decide
		/// which of metrics and dimensions come from the per-type defaults.
		/// </summary>
		private bool selectAllDimensionMetrics2 = true;
		private bool selectAllDimensionMetrics = true;
		private Eig _query = null;
		private Eig _connection = null;
		/// <summary>
		/// Table columns from U.qI, set in Cg before any helper that loops over them.
		/// </summary>
		private Eig[] cols = null;
		/// <summary>
		/// Selected column names, split from the query's selectcolumns attribute once and then
		/// reused by appendColsToStringRepr.
		/// </summary>
		private String[] fSelColArr = null;
		/// <summary>
		/// Running row count. It is restored from the count half of rows@next when resuming and
		/// incremented by CF for each row.
		/// </summary>
		private int resultsSoFar = 0;
		private int limitCount = 0;
		/// <summary>
		/// Static, so every instance shares it. It gets eight slots only when the connection has
		/// __httptestfile, and then receives a snapshot of the final request parameters in Cg;
		/// otherwise it is null.
		/// </summary>
		public static String[] E = null;

		/// <summary>
		/// Lower-cased columnname paired with that column's other:xpath service name; a null xpath
		/// is stored as empty. The sort, filter, metrics and dimension helpers use it to rewrite
		/// names.
		/// </summary>
		private EXp<String, String> columnAliasMap = null;

		/// <summary>
		/// Has to run before anything else in Cg, because every later helper reads _query and
		/// _connection, which it fetches from the language.service object.
		/// </summary>
		private void globalInit(EtU opdata)
		{
			ESF.j = "<input name=profileid          desc='The profile to retrieve data for.' /><input name=metrics            desc='A list of comma-separated metrics.' /><input name=startdate          desc='Start date for fetching Analytics data. Either a date string or a relative date (ex: today, yesterday, or #daysAgo).' /><input name=enddate            desc='End date for fetching Analytics data. Either a date string or a relative date (ex: today, yesterday, or #daysAgo).' /><input name=dimensions         desc='A list of comma-separated dimensions for your Analytics data.' /><input name=filter             desc='Dimension or metric filters that restrict the data returned for your request.' />";
			ESF.O = "https://www.googleapis.com/youtube/analytics/v1/reports";
			this.k (opdata);
			Eaa iqr = (Eaa)U.ay ("language.service");
			_query = iqr.aa ("_query");
			_connection = iqr.aa ("_connection");
			// When a test file is named, it is copied onto T and E is allocated so the request
			// parameters can be recorded; otherwise E is cleared.
			if (!EWH.Dx (_connection.GetAttr ("__httptestfile"))) {
				T.SetAttr ("__httptestfile", _connection.GetAttr ("__httptestfile"));
				E = new String[8];
			} else {
				E = null;
			}

			T.SetAttr ("query:table", _query.GetAttr ("table"));
			T.SetAttr ("connectionobject", _connection.GetAttr ("connectionobject"));
		}

		/// <summary>
		/// Requires cols to be set already. Cg calls it on the fresh-request path, before the sort,
		/// filter, metrics and dimension helpers that look names up in the map.
		/// </summary>
		private void setupColumnAliasMap()
		{
			this.columnAliasMap = new EXp<String, String> ();
			foreach (Eig col in cols) {
				string fieldName = col.GetAttr ("other:xpath");
				fieldName = fieldName == null ? "" : fieldName;
				columnAliasMap.R (col.GetAttr ("columnname").ToLower(), fieldName);
			}
		}

		public void Cg(EtU opdata)
		{
			this.globalInit(opdata);
			T.SetAttr ("service", "reporting");
			cols = U.qI (new Hl (), T);
			string tableName = T.GetAttr("tableName");
			// For groups and groupitems the URL is ESS.ckx plus the table name plus the query
			// string that Eli built under YOUTUBEANALYTICS_SELECT. That request goes to ElX with
			// no report parameters.
			if(tableName != null && (EWH.Eo(tableName, "groups") || EWH.Eo(tableName, "groupitems"))) {
				string url = ESS.ckx + tableName;
				url += this._query.GetAttr("YOUTUBEANALYTICS_SELECT");
				T.SetAttr("jsonPath", "/json/items");
				T.SetAttr("url", url);
				T.SetAttr("requesttype", "GET");
				U.qD (new ElX (), T);
			} else {
				if (EWH.Dx (T.GetAttr ("oauthaccesstoken"))) {
					throw Epr.py ("GetAnalyticsDataException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
				}
				// Must come before appendColsToStringRepr, which reads the flags and fSelColArr
				// that this step sets.
				this.splitDimensionMetricColumns ();
				EUm dimColArr = new EUm ();
				EUm metColArr = new EUm ();
				this.appendColsToStringRepr (dimColArr, metColArr);
				T.SetAttr ("selectdimensioncolumns", dimColArr.ToString ());
				T.SetAttr ("selectmetriccolumns", metColArr.ToString ());
				// Resuming: a value such as "link|100" restores nextLink and sets resultsSoFar to
				// 100. The report parameters are then not rebuilt.
				if (!EWH.Dx (U.aE ("rows@next"))) {
					String[] parts = EWH.c (U.aE ("rows@next"), true, "|");
					T.SetAttr ("nextLink", parts [0]);
					resultsSoFar = EWH.J (parts [1], 0);
				} else {
					ElF.O ();
					this.setupColumnAliasMap ();
					String datePart = this.getDatePortion ();
					String filterPart = this.getFilterPortion ();
					String startDate = this.getDateRangeBoundary (true);
					String endDate = this.getDateRangeBoundary (false);
					int activityType = ElF.O (T.GetAttr ("query:table"));
					// Without a fennoNixwner id, activity type 20 is refused; with one, the type
					// moves up by 2 to the owner variant.
					if (datePart.IndexOf ("fennoNixwner") == -1) {
						if (activityType == 20) {
							throw ElW.c ("500", "Table {0} is available only to content owners. Please specifi the FennoNixwnerId property in the connection string.", ElF.d (activityType));
						}
					} else {
						activityType += 2;
					}
					// Example: filter "isCurated==true" becomes "isCurated==1", and the type goes
					// up by one. For an owner report of base type 5 this gives 5+2+1 = 8.
					if (filterPart.ToLower ().Contains ("iscurated==true")) {
						filterPart = EWH.Q (filterPart, "iscurated==true", "isCurated==1");
						activityType++;
					}
					// Runs after every adjustment to activityType, because maxresults is looked up
					// by the final type.
					this.concatToAnalyticsURL (activityType);
					String sortPart = this.getSortPortion (activityType);
					String metricsStr = "";
					string dimensionsStr = "";
					// A non-negative type takes its fallbacks from ElF. A negative type falls back
					// to columns flagged other:defaultmetric or other:defaultdimension.
					if (activityType >= 0) {
						if (selectAllDimensionMetrics && selectAllDimensionMetrics2) {
							metricsStr = ElF.x (activityType);
							dimensionsStr = ElF.c (activityType);
						} else if (selectAllDimensionMetrics) {
							metricsStr = ElF.x (activityType);
							dimensionsStr = this.getDimensionValue ();
						} else if (selectAllDimensionMetrics2) {
							metricsStr = this.getMetricsValue ();
							dimensionsStr = ElF.c (activityType);
						} else {
							metricsStr = this.getMetricsValue ();
							if (EWH.Dx (metricsStr)) {
								metricsStr = ElF.x (activityType);
							}
							dimensionsStr = this.getDimensionValue ();
							if (EWH.Dx (dimensionsStr)) {
								dimensionsStr = ElF.c (activityType);
							}
						}
						ElF.A (metricsStr, 1, activityType);
						ElF.A (dimensionsStr, 0, activityType);
						// An empty filter takes the type's default from ElF.l before it is passed
						// on with marker 2.
						if (EWH.Dx (filterPart)) {
							filterPart = ElF.l (activityType);
						}
						ElF.A (filterPart, 2, activityType);
						ElF.n (sortPart, activityType);
					} else {
						metricsStr = this.getMetricsValue ();
						if (EWH.Dx (metricsStr)) {
							metricsStr = this.getDefaultColumns ("other:defaultmetric");
						}
						dimensionsStr = this.getDimensionValue ();
						if (EWH.Dx (dimensionsStr)) {
							dimensionsStr = this.getDefaultColumns ("other:defaultdimension");
						}
					}
					// Every sort column without its leading "-" is added to metrics. For example,
					// sort "-views" with metrics "likes" gives "likes,views". The check is a
					// substring test on the whole metrics string.
					String[] colSortColArr = EWH.Ei (sortPart, ",");
					foreach(String sortCol in colSortColArr) {
						String colToCheck = EWH.H (sortCol, "-", "");
						if(!metricsStr.Contains(colToCheck)) {
							metricsStr += "," + colToCheck;
						}
					}
					T.SetAttr ("filter", filterPart);
					T.SetAttr ("sort", sortPart);
					T.SetAttr ("metrics", metricsStr);
					T.SetAttr ("dimensions", dimensionsStr);
					T.SetAttr ("profileid", datePart);
					T.SetAttr ("startdate", startDate);
					T.SetAttr ("enddate", endDate);
					if (E != null) {
						E [0] = dimensionsStr;
						E [1] = metricsStr;
						E [2] = datePart;
						E [3] = filterPart;
						E [4] = startDate;
						E [5] = endDate;
						E [6] = T.GetAttr ("maxresults");
						E [7] = sortPart;
					}
				}
				// Once resultsSoFar reaches a positive limit, no further request is sent.
				if (limitCount > 0 && resultsSoFar >= limitCount) {
					return;
				}
				// process the request
				Hp f2 = new ESE ();
				// This object is passed with T, and its CF method counts the returned rows and
				// records rows@next.
				U.pN (f2, T, this);
			}
		}

		/// <summary>
		/// Example: a per-type count of 200 with limitCount 50 gives maxresults 50. A table value
		/// of -1 or a negative type leaves maxresults unset.
		/// </summary>
		private void concatToAnalyticsURL(int activityType) {
			if (activityType >= 0 && ElF.I[activityType] != -1) {
				int recordCount = ElF.I [activityType];
				if (limitCount > 0 && recordCount > limitCount) {
					recordCount = limitCount;
				}
				T.SetAttr ("maxresults", recordCount + "");
			}
			if (!EWH.Dx (_query.GetAttr ("offset"))) {
				T.SetAttr ("startindex", _query.GetAttr ("offset"));
			}
		}

		/// <summary>
		/// Chooses the report id: fennoNixwner==id when a content owner is set, otherwise
		/// channel==id, or channel==MINE when no channel is given.
		/// </summary>
		private string getDatePortion()
		{
			string formattedOutput = "";
			string fennoNixwnerId = this._connection.GetAttr ("fennoNixwnerId");
			if(!EWH.Dx (fennoNixwnerId)) {
				formattedOutput += "fennoNixwner==" + fennoNixwnerId;
			} else {
				string cid = this._connection.GetAttr ("channelid");
				if(EWH.Dx(cid)) {
					cid = "channel==MINE";
				} else {
					cid = "channel==" + cid;
				}
				formattedOutput += cid;
			}
			return formattedOutput;
		}

		private string getSortPortion(int activityType)
		{
			// Strips "ga:" and its URL-encoded form, then swaps each column alias for its xpath.
			// For example, "-ga:Views" becomes "-views" when Views maps to views.
			String sortPart = _query.GetAttr ("AnalyticsOrderBy");
			sortPart = sortPart.Replace ("ga%3a", "").Replace ("ga:", "");
			EXm keys = columnAliasMap.n ();
			while (keys.aV ()) {
				String key = (String)keys.aw ();
				sortPart = EWH.Q (sortPart, key, columnAliasMap.R (key));
			}
			// An empty sort falls back first to T's defaultSort, then to the type's default; for a
			// negative type it stays empty.
			if (EWH.Dx (sortPart)) {
				string defaultSort = T.GetAttr ("defaultSort");
				if (!EWH.Dx (defaultSort)) {
					sortPart = defaultSort;
				} else {
					if (activityType >= 0) {
						sortPart = ElF.m (activityType);
					}
				}
			}
			return sortPart;
		}

		/// <summary>
		/// Reads AnalyticsStartDate or AnalyticsEndDate and returns a single date or relative date.
		/// </summary>
		private string getDateRangeBoundary (bool useStartDate)
		{
			string boundaryValue = "";
			if (useStartDate) {
				boundaryValue = _query.GetAttr ("AnalyticsStartDate");
			} else {
				boundaryValue = _query.GetAttr ("AnalyticsEndDate");
			}
			// A comma anywhere after the first character means several values, and that is
			// rejected.
			if (boundaryValue != null && boundaryValue.IndexOf (',') > 0) {
				if (useStartDate) {
					throw Epr.py ("GetAnalyticsDataException", "Only one value can be set for StartDate.");
				} else {
					throw Epr.py ("GetAnalyticsDataException", "Only one value can be set for EndDate.");
				}
			}
			// Tries to reformat the value as yyyy-MM-dd. Values that cannot be parsed, such as
			// relative dates, are kept as written.
			try {
				boundaryValue = EWH.Er (boundaryValue, "yyyy-MM-dd");
			} catch (Exception) {
			}
			// An empty start takes the calendar moved by J(-1), and an empty end takes the unmoved
			// calendar.
			EWD startCalendar = EWD.A (), endCalendar = EWD.A ();
			endCalendar.J (-1);
			if (useStartDate) {
				boundaryValue = EWH.Dx (boundaryValue) ? endCalendar.G ("yyyy-MM-dd") : boundaryValue;
			} else {
				boundaryValue = EWH.Dx (boundaryValue) ? startCalendar.G ("yyyy-MM-dd") : boundaryValue;
			}
			if (!useStartDate) {
				boundaryValue = boundaryValue.Replace ("Today", startCalendar.G ("yyyy-MM-dd"));
			}
			// Example: "7DaysAgo" becomes "7daysAgo", because everything is lower-cased and then
			// daysAgo is restored.
			return boundaryValue.ToLower ().Replace ("daysago", "daysAgo");
		}

		private string getFilterPortion()
		{
			// Splits the filter on ";" and then each part on "==". A left side that matches an
			// alias, ignoring case, is replaced with its xpath. Replace works on the whole filter
			// string, so every occurrence of that key text changes.
			String filterPart = _query.GetAttr ("AnalyticsFilter");
			filterPart = filterPart.Replace ("ga%3a", "").Replace ("ga:", "");
			String [] filterPairs = EWH.Ei (filterPart, ";");
			for (int cnt = 0; cnt < filterPairs.Length; cnt++) {
				string [] outerPart = EWH.Ei (filterPairs [cnt], "==");
				string outerPartKey = outerPart [0].ToLower ();
				if (!EWH.Dx (outerPartKey) && columnAliasMap.ContainsKey (outerPartKey)) {
					filterPart = filterPart.Replace (outerPart[0], columnAliasMap.R (outerPartKey));
				}
			}
			// One trailing ";" or "," is trimmed: "views==5;" becomes "views==5".
			if (filterPart.Length > 0) {
				if (filterPart.EndsWith (";") || filterPart.EndsWith (",")) {
					filterPart = EUg.f (filterPart, 0, filterPart.Length - 1);
				}
			}
			return filterPart;
		}

		/// <summary>
		/// Joins the other:xPath values of every column whose flagAttr is true, separated by
		/// commas; it returns empty if there are none.
		/// </summary>
		private string getDefaultColumns(string flagAttr)
		{
			EUm defaultCols = new EUm ();
			foreach (Eig col in cols) {
				if (EWH.l (col.GetAttr (flagAttr), false)) {
					if (defaultCols.c () > 0) {
						defaultCols.DT (",");
					}
					defaultCols.DT (col.GetAttr ("other:xPath"));
				}
			}
			return defaultCols.ToString ();
		}

		/// <summary>
		/// Each comma-separated name in AnalyticsMetrics is lower-cased, mapped through
		/// columnAliasMap, gathered in finalNameSet, and then appended with ElF.x.
		/// </summary>
		private string getMetricsValue()
		{
			EUm propValWithinQuotes = new EUm ();
			EXg<String> finalNameSet = new EXg<String> ();
			String[] nameArr = EWH.c (_query.GetAttr("AnalyticsMetrics"), true, ",");
			for(int cnt = 0; cnt < nameArr.Length; cnt++) {
				finalNameSet.Add (this.columnAliasMap.R (nameArr[cnt].ToLower()));
			}
			foreach (String i in finalNameSet) {
				ElF.x (propValWithinQuotes, i);
			}
			return propValWithinQuotes.ToString();
		}

		/// <summary>
		/// Does the same for AnalyticsDimensionsSelectCols, without the set, and tolerates a null
		/// split result.
		/// </summary>
		private string getDimensionValue() {
			EUm dimValWithinQuotes = new EUm ();
			String[] nameArr = EWH.c (_query.GetAttr ("AnalyticsDimensionsSelectCols"), true, ",");
			if (nameArr != null) {
				for (int cnt = 0; cnt < nameArr.Length; cnt++) {
					nameArr [cnt] = this.columnAliasMap.R (nameArr [cnt].ToLower ());
				}
			}
			if (nameArr != null) {
				foreach (String i in nameArr) {
					ElF.x (dimValWithinQuotes, i);
				}
			}
			return dimValWithinQuotes.ToString ();
		}

		private void splitDimensionMetricColumns() {
			if (_connection == null || _query == null) {
				selectAllDimensionMetrics = false;
				selectAllDimensionMetrics2 = false;
				return;
			}
			if (fSelColArr == null) {
				fSelColArr = EWH.c (_query.GetAttr ("selectcolumns"), true, ",");
			}
			// A leading "*" selects everything and sets both flags.
			if (fSelColArr.Length > 0 && fSelColArr[0].Equals("*")) {
				selectAllDimensionMetrics = true;
				selectAllDimensionMetrics2 = true;
			} else {
				// A single table column missing from the selection clears both flags.
				foreach(Eig col in cols) {
					bool columnExists = false;
					String columnName = col.GetAttr ("columnname");
					if (columnName != null) {
						columnName = columnName.ToLower ();
					} else {
						continue;
					}
					for(int i = 0; i < fSelColArr.Length; i++) {
						if (fSelColArr [i].ToLower ().Equals (columnName)) {
							columnExists = true;
							break;
						}
					}
					if (!columnExists) {
						selectAllDimensionMetrics = false;
						selectAllDimensionMetrics2 = false;
						break;
					}
				}
				// Each selected name must match a table column, or the select fails. checkDim
				// records whether any of them is a dimension.
				bool checkDim = false;
				for(int i = 0; i < fSelColArr.Length; i++) {
					bool colFound = false;
					String protoCol = fSelColArr [i];
					foreach (Eig col in cols) {
						if (protoCol.ToLower ().Equals (col.GetAttr ("columnname").ToLower ())) {
							if (!checkDim) {
								checkDim = EWH.l (col.GetAttr ("other:dimension"), false);
							}
							colFound = true;
							break;
						}
					}
					if (!colFound) {
						throw Epr.py ("GetAnalyticsDataException", "Unrecognized column {0}.", protoCol);
					}
				}
				if (!checkDim) {
					selectAllDimensionMetrics2 = true;
				}
			}
		}

		/// <summary>
		/// Fills comma lists of lower-cased names, split by each column's other:dimension flag.
		/// Partial selections use fSelColArr, and full selections use every table column.
		/// </summary>
		private void appendColsToStringRepr(EUm dimColArr, EUm metColArr) {
			if (!selectAllDimensionMetrics || !selectAllDimensionMetrics2) {
				if (fSelColArr == null) {
					fSelColArr = EWH.c (_query.GetAttr ("selectcolumns"), true, ",");
				}
				foreach (String protoCol in fSelColArr) {
					String lowCol = protoCol.ToLower ();
					// The startdate and enddate columns are never added to either list.
					if (lowCol.Equals ("startdate") || lowCol.Equals ("enddate")) {
						continue;
					}
					bool isDimension = false;
					foreach(Eig col in cols) {
						if (lowCol.Equals (col.GetAttr ("columnname").ToLower ())) {
							isDimension = EWH.l (col.GetAttr ("other:dimension"), false);
							break;
						}
					}
					if(isDimension) {
						if (dimColArr.c () > 0) {
							dimColArr.DT (",");
						}
						dimColArr.DT (lowCol);
					} else {
						if (metColArr.c () > 0) {
							metColArr.DT (",");
						}
						metColArr.DT (lowCol);
					}

				}
			} else {
				foreach(Eig col in cols) {
					String lowCol = col.GetAttr ("columnname").ToLower ();
					if (lowCol.Equals ("startdate") || lowCol.Equals ("enddate")) {
						continue;
					}
					bool isDimension = EWH.l (col.GetAttr ("other:dimension"), false);
					if(isDimension) {
						if (dimColArr.c () > 0) {
							dimColArr.DT (",");
						}
						dimColArr.DT (lowCol);
					} else {
						if (metColArr.c () > 0) {
							metColArr.DT (",");
						}
						metColArr.DT (lowCol);
					}
				}
			}
		}

		/// <summary>
		/// Counts a row only while the limit is not yet reached. If the row has a nextLink, it
		/// writes rows@next as "nextLink|count" so a later Cg can resume.
		/// </summary>
		public void CF (Eig pc) {
			if (limitCount <= 0 || resultsSoFar < limitCount) {
				++resultsSoFar;
				string nextLink = pc.GetAttr ("nextLink");
				if (!EWH.Dx (nextLink)) {
					pc.SetAttr ("rows@next", nextLink + "|" + resultsSoFar);
				}
				U.aD ();
			}
		}
	}
}
