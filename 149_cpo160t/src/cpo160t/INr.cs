/*
 * Builds and runs an aggregate query request. GX copies the job input and connection settings into
 * a fresh item and fetches the table's column definitions through qF. It turns QueryDomain,
 * QueryName, IncludeAttributes, Where, AggregateFields and GroupBy into paired
 * JSONRequestPath/JSONRequestValue entries, adds response mappings, and then runs INo with this
 * object as the receiver. Query metadata is fetched once per user connection through INm and kept
 * in a static cache shared by every instance. GZ handles both nested runs: loadingMetadata decides
 * whether a record feeds the cache or becomes an output row after date, time and AppValue
 * conversion.
 */
using System;

namespace cpo160t
{
	class INr : qE, Er
	{
		/// <summary>
		/// Describes the operation as rsb:info: any inputs, an id output and arbitrary entity
		/// values.
		/// </summary>
		public string RX()
		{
			IGh gh = new IGh();

			gh.cb("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
			gh.cb("<input name='*'              desc='Inputs may vary for various operations.' />");
			gh.cb("<output name='id'            desc='Id of the returned entity.' />");
			gh.cb("<output name='*'             desc='Entities may be returned with many values.' />");
			gh.cb("</rsb:info>");

			return gh.ToString();
		}

		//--------------------------------------------------------------------------------
		public void GX(IuS job)
		{
			// currentJob is stored first because every helper below reads its inputs through it,
			// and GZ also uses it during the nested runs to emit rows.
			currentJob = job;
			IkE oqe = job.LK();
			// oqe starts as a copy of the job's input item and then receives the connection
			// settings from INT.J, including the lowercase connectionobject read a few lines
			// below.
			oqe.CopyFrom(job.yZ());
			INT.J(currentJob, oqe);

			IkE query = job.LK();
			IJG svc = (IJG) job.LS("language.service");
			IkE conn = svc.Le("_connection");
			// This value keys the static metadataCache, so jobs on the same user connection share
			// one loaded set of metadata.
			userConnection = conn.GetAttr("_userconnection");

			IkE qconn = svc.Le("_query");
			query.SetAttr("query:table", ITa.i(qconn.GetAttr("Table"), ""));

			query.SetAttr("connectionobject", ITa.i(oqe.GetAttr("connectionobject"), ""));
			// Column definitions come from running qF for the table named in the _query item;
			// CollectColumnTypes, BuildRequest and MapResponseFields all read this array, so it
			// must be filled first.
			columns = currentJob.RL(new qF(), query);
			CollectColumnTypes();

			// This call comes before BuildRequest, which reads IncludeAttributes, Where and
			// GroupBy from oqe.
			INL.T(qconn, oqe, new string[] {"IncludeAttributes", "Where", "GroupBy", "Limit"});
		
			if(!ITa.uo(oqe.GetAttr("MaxOutputItems"))) {
				// An unparsable value falls back to -1, which GZ treats as no cap on output rows.
				maxOutputItems = ITa.D(oqe.GetAttr("MaxOutputItems"), -1);
			}

			BuildRequest(oqe);
			this.MapResponseFields(oqe);
			// oqe now carries the request and response mappings, and passing this object along
			// lets the result records come back through GZ while loadingMetadata is false.
			currentJob.eL(new INo(), oqe, this);
		}

		private void CollectColumnTypes()
		{
			// Datetime and time columns are listed for reformatting in GZ; a filter type is stored
			// under other:fieldName when set, else under ColumnName, e.g. column Started with
			// fieldName StartTime and filterType DateRange stores DateRange under StartTime, the
			// name a Where condition must use.
			foreach(var c in columns)
			{
				bool dateAttr = c.GetAttr("DataType").Equals("datetime");
				bool timeAttr = c.GetAttr("DataType").Equals("time");
				var filterType = ITa.i(c.GetAttr("other:filterType"), "");
				var filterFieldName = ITa.i(c.GetAttr("other:fieldName"), "");
				var column = c.GetAttr("ColumnName");

				if(dateAttr) {
					dateTimeColumns.Add(column);
				}

				if(timeAttr) {
					timeColumns.Add(column);
				}

				if(!ITa.uo(filterType)) {
					filterTypes.T(ITa.uo(filterFieldName) ? column : filterFieldName, filterType);
				}
			}
		}

		//--------------------------------------------------------------------------------
		private void BuildRequest(IkE oqe)
		{
			// QueryDomain and QueryName are both required before any request pair is appended.
			if(ITa.uo(currentJob.Lt("QueryDomain"))) {
				throw new IuE("EvbeNiaADOOps", "You must specify a QueryDomain.");
			}

			if(ITa.uo(currentJob.Lt("QueryName"))) {
				throw new IuE("EvbeNiaADOOps", "You must specify a QueryName.");
			}

			// LoadMetadata runs only when nothing is cached for this user connection; the objMeta
			// lookup further down needs that cache entry.
			if(!metadataCache.ContainsKey(userConnection))
			{
				LoadMetadata();
			}

			// Each JSONRequestPath is appended together with its JSONRequestValue, so INo.C always
			// finds equal counts; every later block keeps this pairing.
			oqe.AppendAttr("JSONRequestPath", "/json/domain");
			oqe.AppendAttr("JSONRequestValue", currentJob.Lt("QueryDomain"));
			oqe.AppendAttr("JSONRequestPath", "/json/name");
			oqe.AppendAttr("JSONRequestValue", currentJob.Lt("QueryName"));

			var fieldRowMap = new IcZ<string, int>();
			int fieldNum = 0;
			// Without IncludeAttributes each column becomes a field row, named by other:fieldName
			// when set, else by columnName; columns sharing a fieldName give a single row, e.g.
			// two columns with fieldName Sessions produce only Row[0].
			if(ITa.uo(oqe.GetAttr("IncludeAttributes")))
			{
				foreach(var child in columns)
				{
					var column = ITa.i(child.GetAttr("columnName"), "");
					var fieldName = ITa.i(child.GetAttr("other:fieldName"), "");
					if(!fieldRowMap.ContainsKey(fieldName))
					{
						oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldNum + "]/field");
						if(!ITa.uo(fieldName)) {
							oqe.AppendAttr("JSONRequestValue", fieldName);
							fieldRowMap.p(fieldName, fieldNum);
						} else {
							oqe.AppendAttr("JSONRequestValue", column);
							fieldRowMap.p(column, fieldNum);
						}
						fieldNum++;
					}
				}
			}
			else
			{
				// With IncludeAttributes the comma-separated names become rows in the order given,
				// with no duplicate check.
				string[] fields = ITa.gy(oqe.GetAttr("IncludeAttributes"), ",");
				for(int f = 0;f < fields.Length;f++)
				{
					oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldNum + "]/field");
					oqe.AppendAttr("JSONRequestValue", fields[f]);
					fieldRowMap.p(fields[f], fieldNum);
					fieldNum++;
				}
			}

			// AppId_Version and Time are appended as the last rows when not already requested,
			// e.g. IncludeAttributes A,B gives A, B, AppId_Version and Time as Row[0] to Row[3];
			// the flags let the aggregate pass skip these implicit rows.
			bool appIdVerAdded = false, timeAdded = false;
			if(!fieldRowMap.ContainsKey("AppId_Version"))
			{
				oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldNum + "]/field");
				oqe.AppendAttr("JSONRequestValue", "AppId_Version");
				fieldRowMap.p("AppId_Version", fieldNum);
				fieldNum++;
				appIdVerAdded = true;
			}

			if(!fieldRowMap.ContainsKey("Time"))
			{
				oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldNum + "]/field");
				oqe.AppendAttr("JSONRequestValue", "Time");
				fieldRowMap.p("Time", fieldNum);
				fieldNum++;
				timeAdded = true;
			}

			string objName = currentJob.Lt("QueryDomain") + "." + currentJob.Lt("QueryName");
			IcP objMeta = (IcP) metadataCache.U(userConnection);
			// The object is looked up as QueryDomain.QueryName in the metadata cached for this
			// connection, and an unknown object stops the request here.
			if(!objMeta.ContainsKey(objName)) {
				throw new IuE("EvbeNiaADOOps", objName + " not found within the metadata query and does not appear to be supported.");
			}

			IcP oMeta = (IcP) objMeta.U(objName);
			IcP filterMeta = new IcP();

			if(!ITa.uo(oqe.GetAttr("Where")))
			{
				// Where is a '|'-separated list of field=value conditions, and each value may hold
				// several ';'-separated entries, e.g. Platform=Win;Mac|Time=min:100.
				string[] whereConditions = ITa.gy(oqe.GetAttr("Where"), "|");
				foreach(string wC in whereConditions)
				{
					int indexOfEq = wC.IndexOf('=');
					filterMeta.T(IGE.O(wC, 0, indexOfEq), IGE.r(wC, indexOfEq + 1));
				}

				string whereField;
				Ich cKeys = filterMeta.i();
				while(cKeys.LH())
				{
					whereField = (string) cKeys.LW();
					// Only fields whose column carries a filter type get a filter; any other Where
					// field is parsed but adds nothing to the request.
					if(filterTypes.ContainsKey(whereField))
					{
						string type = (string) filterTypes.U(whereField);
						string cType;
						// DateRange maps to the range filter DTO, while Application and every
						// other type map to the pick filter DTO.
						if(type.Equals("Application")) {
							cType = "AggregationDTO.PickFilterDTO, AggregationDTO";
						} else if(type.Equals("DateRange")) {
							cType = "AggregationDTO.RangeFilterDTO, AggregationDTO";
						} else {
							cType = "AggregationDTO.PickFilterDTO, AggregationDTO";
						}

						// The filter is attached to the field's own row, using the Row index
						// recorded when that field was added above.
						oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldRowMap.U(whereField) + "]/filter/__type");
						oqe.AppendAttr("JSONRequestValue", cType);

						oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldRowMap.U(whereField) + "]/filter/type");
						oqe.AppendAttr("JSONRequestValue", (string) filterTypes.U(whereField));

						string[] whereFieldValues = ITa.gy((string) filterMeta.U(whereField), ";");
						for(int i = 0;i < whereFieldValues.Length;i++)
						{
							// Pick-style filters add one values/Row[i] entry per ';'-separated
							// value, in the order given.
							if(type.Equals("Application"))
							{
								oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldRowMap.U(whereField) + "]/filter/values/Row[" + i + "]");
								oqe.AppendAttr("JSONRequestValue", "\"__type\":\"CommonDTO.formatted, CommonDTO\",\"value\":\"" + whereFieldValues[i] + "\"");
							}
							else if(type.Equals("DateRange"))
							{
								// Each DateRange value has the form bound:number, and the text
								// before the first ':' names the JSON key, so min:100 sets
								// filter/min to 100.
								string dateType = whereFieldValues[i].Substring(0, whereFieldValues[i].IndexOf(':'));
								oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldRowMap.U(whereField) + "]/filter/" + dateType);
								oqe.AppendAttr("JSONRequestValue", whereFieldValues[i].Substring(whereFieldValues[i].IndexOf(':') + 1));

								// A lone min bound gets the fixed max value on the next line, and
								// a lone bound with any other prefix gets min 0; when two values
								// are given nothing is filled in.
								if(i == 0 && whereFieldValues.Length == 1) {
									if(dateType.Equals("min")) {
										oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldRowMap.U(whereField) + "]/filter/max");
										oqe.AppendAttr("JSONRequestValue", "643445856000000000");
									} else {
										oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldRowMap.U(whereField) + "]/filter/min");
										oqe.AppendAttr("JSONRequestValue", "0");
									}
								}
							}
							else
							{
								oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldRowMap.U(whereField) + "]/filter/values/Row[" + i + "]");
								oqe.AppendAttr("JSONRequestValue", "\"__type\":\"CommonDTO.formatted, CommonDTO\",\"value\":\"" + whereFieldValues[i] + "\"");
							}
						}
					}
				}
			}

			// The default AppId_Version and Time filters come from this object's cached metadata
			// and are added only when Where did not name those fields, even if that Where entry
			// itself added no filter.
			if(!filterMeta.ContainsKey("AppId_Version")) {
				oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldRowMap.U("AppId_Version") + "]/filter");
				oqe.AppendAttr("JSONRequestValue", (string) oMeta.U("AppId_Version"));
			}

			if(!filterMeta.ContainsKey("Time")) {
				oqe.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldRowMap.U("Time") + "]/filter");
				oqe.AppendAttr("JSONRequestValue", (string) oMeta.U("Time"));
			}

			//Specs AggregateFields,AggregateOptions,GroupBy
			IcZ<string, string> aggregateFields = new IcZ<string, string>();
			// Fields and options pair up by position, and a field without an option gets an empty
			// one, e.g. A,B with sum gives A:sum and B with nothing; only the options are trimmed
			// here.
			string[] assignedFields = ITa.gy(ITa.i(currentJob.Lt("AggregateFields"), ""), ",");
			string[] assignedOptions = ITa.gy(ITa.i(currentJob.Lt("AggregateOptions"), ""), ",");
			for(int f = 0;f < assignedFields.Length;f++)
			{
				string aFieldName = assignedFields[f];
				string aFieldOption = "";
				if(f < assignedOptions.Length) {
					aFieldOption = assignedOptions[f].Trim();
				}

				aggregateFields.p(aFieldName, aFieldOption);
			}

			//Specs GroupBy
			var groupings = new IcZ<string, string>();
			// Each GroupBy entry is a field name with an optional :option, e.g. Day:week; a ':' at
			// position 0 does not split the entry, so the whole entry is taken as the name.
			if(!ITa.uo(oqe.GetAttr("GroupBy")))
			{
				string[] assignedGroups = ITa.gy(ITa.i(currentJob.Lt("GroupBy"), ""), ",");
				for(int g = 0;g < assignedGroups.Length;g++)
				{
					int customOptionStart = assignedGroups[g].IndexOf(':');
					if(customOptionStart > 0)
					{
						string fieldName = assignedGroups[g].Substring(0, customOptionStart);
						string customOption = assignedGroups[g].Substring(customOptionStart + 1);
						groupings.p(fieldName, customOption);
					}
					else
					{
						groupings.p(assignedGroups[g], "");
					}
				}
			}

			//Adding them to the request...
			string[] reqOrderFields = new string[aggregateFields.q()];
			// Both arrays have one slot per aggregate field; i2 counts the slots actually filled,
			// and unfilled trailing slots stay null.
			string[] reqOrderOptions = new string[aggregateFields.q()];
			int i2 = 0;

			// Aggregates are placed in request-field order, and only fields also listed in
			// AggregateFields are used; the option is the GroupBy option when it is non-empty,
			// else the AggregateOptions entry.
			var fIter = fieldRowMap.s();
			while(fIter.LH())
			{
				string fName = (string) fIter.LW();
				//Skip these fields as they will be automatically added
				if(appIdVerAdded && IGE.s(fName, "AppId_Version")) {
					continue;
				}

				if(timeAdded && IGE.s(fName, "Time")) {
					continue;
				}
				
				if(aggregateFields.ContainsKey(fName))
				{
					reqOrderFields[i2] = fName;
					if(groupings.ContainsKey(fName) && !ITa.uo(groupings.U(fName)))
					{
						reqOrderOptions[i2] = groupings.U(fName);
						groupings.T(fName);
					}
					else if(!ITa.uo(aggregateFields.U(fName)))
					{
						reqOrderOptions[i2] = aggregateFields.U(fName);
					}

					aggregateFields.T(fName);
					i2++;
				}
			}

			//Catch any pieces left out of Fields but only specified in GroupBy
			var gIter = groupings.s();
			// This pass places aggregate fields still left after the request-field pass that are
			// named in GroupBy, in GroupBy order, with their GroupBy option when it is non-empty.
			while(gIter.LH())
			{
				string gName = (string) gIter.LW();
				if(aggregateFields.ContainsKey(gName))
				{
					reqOrderFields[i2] = gName;
					if(!ITa.uo(groupings.U(gName))) {
						reqOrderOptions[i2] = groupings.U(gName);
					}
					groupings.T(gName);
					i2++;
				}
			}

			// With no aggregates the request still sends aggregate_on, as the literal [] that
			// INo.C writes as raw JSON.
			if(i2 > 0)
			{
				// Names and options are sorted together, so each option stays with its field.
				SortAggregates(reqOrderFields, reqOrderOptions);
				for(int i3 = 0;i3 < i2;i3++)
				{
					oqe.AppendAttr("JSONRequestPath", "/json/aggregate_on/Row[" + i3 + "]/field");
					oqe.AppendAttr("JSONRequestValue", reqOrderFields[i3]);

					if(!ITa.uo(reqOrderOptions[i3]))
					{
						oqe.AppendAttr("JSONRequestPath", "/json/aggregate_on/Row[" + i3 + "]/options");
						oqe.AppendAttr("JSONRequestValue", reqOrderOptions[i3]);
					}
				}
			}
			else
			{
				oqe.AppendAttr("JSONRequestPath", "/json/aggregate_on");
				oqe.AppendAttr("JSONRequestValue", "[]");
			}
		}

		//--------------------------------------------------------------------------------
		private void MapResponseFields(IkE oqe)
		{
			foreach(var child in columns)
			{
				var column = ITa.i(child.GetAttr("columnName"), "");
				var xPath = ITa.i(child.GetAttr("other:xPath"), "");
				var fieldName = ITa.i(child.GetAttr("other:fieldName"), "");
			
				if(!ITa.uo(xPath)) //Obj or Array
				{
					oqe.SetAttr("JSONResponsePath#", xPath);
					oqe.SetAttr("JSONResponseAttrName#", column);
					if(!ITa.uo(fieldName)) {
						oqe.SetAttr("JSONResponseFieldName#", fieldName);
					} else {
						oqe.SetAttr("JSONResponseFieldName#", column);
					}
				}
				else //Value
				{
					if(!ITa.uo(fieldName)) {
						oqe.SetAttr("JSONResponsePath#", "");
						oqe.SetAttr("JSONResponseAttrName#", column);
						oqe.SetAttr("JSONResponseFieldName#", fieldName);
					}
				}
			}
		}

		/// <summary>
		/// loadingMetadata switches GZ to cache-building for the INm run on a fresh copy of the
		/// input, and the finally block resets it even when that run throws, so later records are
		/// treated as rows again.
		/// </summary>
		private void LoadMetadata()
		{
			loadingMetadata = true;
			try
			{
				IkE oqe = currentJob.LK();
				oqe.CopyFrom(currentJob.yZ());
				INT.J(currentJob, oqe);
				currentJob.eL(new INm(), oqe, this);
			} finally {
				loadingMetadata = false;
			}
		}

		//--------------------------------------------------------------------------------
		private void SortAggregates(string[] str, string[] str2)
		{
			// Selection sort by string.CompareTo that moves str2 in step with str and stops at the
			// first null, so only the filled front is sorted, e.g. [Version, Day] with [null,
			// week] becomes [Day, Version] with [week, null].
			int numstr = str.Length;
			for(int i = 0;i < numstr - 1;i++)
			{
				// A null first slot means no aggregates were placed, so there is nothing to sort.
				if(str[0] == null) {
					break;
				}

				int jdx = i;
				for(int j = i + 1;j < numstr;j++)
				{
					if(str[j] == null) {
						break;
					}

					if(str[j].CompareTo(str[jdx]) < 0) {
						jdx = j;
					}
				}

				if(jdx != i)
				{
					string t = str[i];
					str[i] = str[jdx];
					str[jdx] = t;
					t = str2[i];
					str2[i] = str2[jdx];
					str2[jdx] = t;
				}
			}
		}

		//--------------------------------------------------------------------------------
		public void GZ(IkE oqe)
		{
			// During LoadMetadata each record describes one query object and goes into the cache;
			// otherwise each record is a result row.
			if(loadingMetadata)
			{
				var fields = new IcP();
				// This domain.name key matches the objName that BuildRequest looks up.
				string oName = ITa.i(oqe.GetAttr("domain"), "") + "." + ITa.i(oqe.GetAttr("name"), "");
				for(int i = 0;i < oqe.GetAttrCount("fields");i++)
				{
					// Each fields entry is paired with the filters entry at the same index; filter
					// text starting with '[' goes through IGE.O, and if what remains starts with
					// '{' it is rebuilt as '{' followed by IGE.r from its first double quote.
					string attr = ITa.i(oqe.GetAttr("filters", i), "").Trim();
					if(!ITa.uo(attr) && attr[0] == '[') {
						attr = IGE.O(attr, 1, attr.Length - 1).Trim();
						if(attr[0] == '{') {
							attr = "{" + IGE.r(attr, attr.IndexOf('"'));
						}
					}

					fields.T(oqe.GetAttr("fields", i), attr);
				}

				var dFields = new IcP();
				// An existing table for this connection is reused and receives this object's
				// fields; otherwise a new table is created and stored under userConnection.
				if(metadataCache.ContainsKey(userConnection))
				{
					dFields = (IcP) metadataCache.U(userConnection);
					if(dFields.ContainsKey(oName)) {
						dFields.s(oName);
					}

					dFields.T(oName, fields);
				}
				else
				{
					if(dFields.ContainsKey(oName)) {
						dFields.s(oName);
					}
					
					dFields.T(oName, fields);
					metadataCache.T(userConnection, dFields);
				}
			}
			else
			{
				// maxOutputItems -1 means no cap; with 2, the third and later rows are dropped
				// without raising outputCount.
				if(maxOutputItems < 0 || outputCount < maxOutputItems)
				{
					outputCount++;
					using(IGk<string> dtIter = dateTimeColumns.v())
					{
						while(dtIter.MoveNext())
						{
							string dtLong = dtIter.Current;
							// Non-empty datetime values go through ITa.U with default 0L and ITL,
							// then are written back in yyyy-MM-dd'T'HH:mm:ss form.
							if(!ITa.uo(oqe.GetAttr(dtLong))) {
								var dt = new ITL(ITa.U(oqe.GetAttr(dtLong), 0L));
								oqe.SetAttr(dtLong, dt.p("yyyy-MM-dd'T'HH:mm:ss"));
							}
						}
					}

					using(IGk<string> tsIter = timeColumns.v())
					{
						while(tsIter.MoveNext())
						{
							string tsMS = tsIter.Current;
							if(!ITa.uo(oqe.GetAttr(tsMS))) {
								// Time columns go through the same conversion but are formatted
								// with an empty pattern.
								var dt = new ITL(ITa.U(oqe.GetAttr(tsMS), 0L));
								oqe.SetAttr(tsMS, dt.p(""));
							}
						}
					}

					// AppValue is split on '_' and its first two parts become CompanyId and AppId,
					// e.g. 100_200 gives CompanyId 100 and AppId 200; fewer than two parts leaves
					// both unset, and extra parts are ignored.
					string[] apStuff = ITa.gy(ITa.i(oqe.GetAttr("AppValue"), ""), "_");
					if(apStuff.Length >= 2) {
						oqe.SetAttr("CompanyId", apStuff[0]);
						oqe.SetAttr("AppId", apStuff[1]);
					}

					currentJob.LR();
				}
			}
		}

		//--------------------------------------------------------------------------------
		protected internal IuS currentJob;
		/// <summary>
		/// Column definitions from qF for the current table, filled in GX before any helper reads
		/// them.
		/// </summary>
		protected internal IkE[] columns;
		protected internal IGu<string> dateTimeColumns = new IGu<string>();
		protected internal IGu<string> timeColumns = new IGu<string>();
		/// <summary>
		/// Filter type per Where field name, keyed by other:fieldName or by ColumnName.
		/// </summary>
		protected internal IcP filterTypes = new IcP();
		/// <summary>
		/// -1 means GZ passes every row to LR without a cap.
		/// </summary>
		protected internal int maxOutputItems = -1;
		protected internal int outputCount = 0;
		/// <summary>
		/// Key into the static metadataCache, which holds one table per user connection, keyed by
		/// domain.name, of that object's field-to-filter entries, shared by every INr instance.
		/// </summary>
		protected internal string userConnection = "";
		/// <summary>
		/// True only while LoadMetadata runs INm; it selects the cache-building branch of GZ.
		/// </summary>
		protected internal bool loadingMetadata = false;
		//--------------------------------------------------------------------------------
		protected internal static IcP metadataCache = new IcP();
	}
}
