/*
 * Runs a query against a remote service. vC gathers connection settings and reads the field
 * descriptions into fields. It records which columns are date, time or filter columns. setup then
 * appends JSONRequestPath/JSONRequestValue pairs that describe the domain, the query name, the
 * requested rows, the filters and the aggregates, and setResponseFields maps response paths back
 * to column names. This object is passed to opts_.qj, and vZ branches on queryDomain, which is
 * true only while doNewMetadata's own qj call runs. That call fills the static domains table per
 * user, and setup needs that table before it can check the query.
 */
using System;

namespace cpo160g {
	class EvbeNiaADOOps : nc, jw {
		protected internal soT opts_;
		/// <summary>
		/// Field descriptions returned by opts_.Fj. setDesiredFields, setup and setResponseFields
		/// all read this array, so vC must fill it before calling any of them.
		/// </summary>
		protected internal ser[] fields;

		/// <summary>
		/// The descriptor declares wildcard inputs and outputs because both depend on the query
		/// being run.
		/// </summary>
		public string FC() {
			sDn sb = new sDn();
			sb.rD("<rsb:info                    desc='Performs the desired procedure, setting up the connection first.'>");
			sb.rD("<input name='*'              desc='Inputs may vary for various operations.' />");
			sb.rD("<output name='id'            desc='Id of the returned entity.' />");
			sb.rD("<output name='*'             desc='Entities may be returned with many values.' />");
			sb.rD("</rsb:info>");
			string rs = sb.ToString();
			return rs;
		}

		/// <summary>
		/// Order matters here. fields and user must be set before setDesiredFields and setup run,
		/// and both setup and setResponseFields add to wrapperConnOpts before it is given to
		/// opts_.qj.
		/// </summary>
		public void vC(soT opts) {
			opts_ = opts;

			ser wrapperConnOpts = opts_.ji();
			wrapperConnOpts.CopyFrom(opts_.XZ());
			EvbeNiaExtensions.wrapperConn(opts_, wrapperConnOpts);

			// Get the appropriate connection
			ser wrapperOpts = opts_.ji();
			sKo clientConn = (sKo) opts_.jG("language.service");
			ser connOpts = clientConn.jq("_connection");
			// user is the key into the static domains table, so metadata is cached per
			// _userconnection value rather than per instance.
			user = connOpts.GetAttr("_userconnection");

			ser query = clientConn.jq("_query");
			wrapperOpts.SetAttr("query:table", saj.W(query.GetAttr("Table"), ""));
			wrapperOpts.SetAttr("connectionobject", saj.W(wrapperConnOpts.GetAttr("connectionobject"), ""));
			// The table name and connection object placed in wrapperOpts are what opts_.Fj
			// receives when it supplies the field list.
			fields = opts_.Fj(new nP(), wrapperOpts);

			setDesiredFields();

			string[] names = {"IncludeAttributes", "Where", "GroupBy", "Limit"};

			// setup reads IncludeAttributes, Where and GroupBy from wrapperConnOpts, so it must
			// run after this call.
			sfQ.W(query, wrapperConnOpts, names);
			// maxOut stays -1 unless MaxOutputItems is given. vZ treats any negative maxOut as
			// having no row cap.
			if(!saj.he(wrapperConnOpts.GetAttr("MaxOutputItems")))
				maxOut = saj.f(wrapperConnOpts.GetAttr("MaxOutputItems"), -1);
			setup(wrapperConnOpts);
			this.setResponseFields(wrapperConnOpts);

			opts_.qj(new sfe(), wrapperConnOpts, this);
		}

		/// <summary>
		/// Builds the sets vZ uses to reformat values: ColumnName goes into dateTimes or times when
		/// DataType is exactly "datetime" or "time". It also fills filters with each
		/// other:filterType, keyed by other:fieldName or, failing that, by ColumnName.
		/// </summary>
		private void setDesiredFields() {
			for(int i = 0 ; i < fields.Length; i++) {
				var field = fields[i];
				var isDate = field.GetAttr("DataType").Equals("datetime");
				var isTime = field.GetAttr("DataType").Equals("time");
				var filterType = saj.W(field.GetAttr("other:filterType"), "");
				var fieldName = saj.W(field.GetAttr("other:fieldName"), "");
				var name = field.GetAttr("ColumnName");
				if(isDate)
					dateTimes.Add(name);
				if(isTime)
					times.Add(name);
				if(!saj.he(filterType))
					filters.Q(saj.he(fieldName) ? name : fieldName, filterType);
			}
		}

		/// <summary>
		/// Every JSONRequestPath appended here is followed at once by exactly one JSONRequestValue,
		/// and later code relies on that pairing. QueryDomain and QueryName are required. When
		/// domains has no entry for user, doNewMetadata runs first so the metadata check below has
		/// data.
		/// </summary>
		private void setup(ser inputs) {
			if(saj.he(opts_.jy("QueryDomain")))
				throw new sor("EvbeNiaADOOps", "You must specify a QueryDomain.");
			if(saj.he(opts_.jy("QueryName")))
				throw new sor("EvbeNiaADOOps", "You must specify a QueryName.");
			// Setup /Interaction/query_metadata
			if(!domains.ContainsKey(user))
				doNewMetadata();
			inputs.AppendAttr("JSONRequestPath", "/json/domain");
			inputs.AppendAttr("JSONRequestValue", opts_.jy("QueryDomain"));
			inputs.AppendAttr("JSONRequestPath", "/json/name");
			inputs.AppendAttr("JSONRequestValue", opts_.jy("QueryName"));
			// Map of Field Name to Index
			sXc<string, int> fieldIndexes = new sXc<string, int>();
			// fieldIndexes records the Row position of each requested field, so the filter and
			// default entries below can address the same /json/fields row.
			int index = 0;

			// Setup /Interaction/Domain.QueryName/search
			if(saj.he(inputs.GetAttr("IncludeAttributes"))) {
				// Without IncludeAttributes, each field description becomes a row named by
				// other:fieldName or else columnName. A field whose other:fieldName is already a
				// key is skipped, so index counts only the rows actually written.
				foreach(var field in fields) {
					var columnName = saj.W(field.GetAttr("columnName"), "");
					var fieldName = saj.W(field.GetAttr("other:fieldName"), "");
					if(!fieldIndexes.ContainsKey(fieldName)) {
						inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + index + "]/field");
						if(!saj.he(fieldName)) {
							inputs.AppendAttr("JSONRequestValue", fieldName);
							fieldIndexes.I(fieldName, index);
						} else {
							inputs.AppendAttr("JSONRequestValue", columnName);
							fieldIndexes.I(columnName, index);
						}
						index += 1;
					}
				}
			} else {
				// With IncludeAttributes, rows follow its entries in order. The loop leaves index
				// equal to the entry count, so the extra rows below continue the numbering.
				string[] fields = saj.Ys(inputs.GetAttr("IncludeAttributes"), ",");
				for(index = 0 ; index < fields.Length ; index++) {
					inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + index + "]/field");
					inputs.AppendAttr("JSONRequestValue", fields[index]);
					fieldIndexes.I(fields[index], index);
				}
			}
			// AppId_Version and Time are always requested. When the caller left them out, they are
			// added as extra rows and flagged, so the aggregate pass below skips them.
			bool appIdVer = false, time = false;
			if(!fieldIndexes.ContainsKey("AppId_Version")) {
				inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + index + "]/field");
				inputs.AppendAttr("JSONRequestValue", "AppId_Version");
				fieldIndexes.I("AppId_Version", index);
				index += 1;
				appIdVer = true;
			}
			if(!fieldIndexes.ContainsKey("Time")) {
				inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + index + "]/field");
				inputs.AppendAttr("JSONRequestValue", "Time");
				fieldIndexes.I("Time", index);
				index += 1;
				time = true;
			}

			// Verify that the user searches are valid
			var foundDomKey = opts_.jy("QueryDomain") + "." + opts_.jy("QueryName");
			var curDomain = (sXf) domains.N(user);
			if(!curDomain.ContainsKey(foundDomKey))
				throw new sor("EvbeNiaADOOps", foundDomKey + " not found within the metadata query and does not appear to be supported.");
			var curQuery = (sXf) curDomain.N(foundDomKey);
			sXf where = new sXf();
			// Each Where term (from saj.Ys with '|') is read as a name and a value around its
			// first '='. For a term with no '=', eqInd is -1.
			if(!saj.he(inputs.GetAttr("Where"))) {
				string[] whereEqs = saj.Ys(inputs.GetAttr("Where"), "|");
				foreach(string whereEq in whereEqs) {
					int eqInd = whereEq.IndexOf('=');
					where.Q(sDr.x(whereEq, 0, eqInd), sDr.U(whereEq, eqInd + 1));
				}
				var itr = where.e();
				while(itr.jp()) {
					string key = (string) itr.jH();
					// Only names recorded in filters by setDesiredFields produce filter content.
					// Any other Where term is still parsed, and it still suppresses the
					// AppId_Version and Time defaults below.
					if(filters.ContainsKey(key)) {
						// Setup /Interaction/DomainName.QueryName/search
						string type;
						// Only DateRange uses the range DTO type. Application and every other
						// filter type use the pick DTO type.
						if(((string) filters.N(key)).Equals("Application")) {
							type = "AggregationDTO.PickFilterDTO, AggregationDTO";
						} else if(((string) filters.N(key)).Equals("DateRange")) {
							type = "AggregationDTO.RangeFilterDTO, AggregationDTO";
						} else {
							type = "AggregationDTO.PickFilterDTO, AggregationDTO";
						}
						inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldIndexes.Q(key) + "]/filter/__type");
						inputs.AppendAttr("JSONRequestValue", type);
						inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldIndexes.Q(key) + "]/filter/type");
						inputs.AppendAttr("JSONRequestValue", (string) filters.N(key));
						// Setup types
						string[] vals = saj.Ys((string) where.N(key), ";");

						for(int i = 0 ; i < vals.Length ; i++) {
							if(((string) filters.N(key)).Equals("Application")) {
								inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldIndexes.Q(key) + "]/filter/values/Row[" + i + "]");
								inputs.AppendAttr("JSONRequestValue", "\"__type\":\"CommonDTO.formatted, CommonDTO\",\"value\":\"" + vals[i] + "\"");
							} else if(((string) filters.N(key)).Equals("DateRange")) {
								// A DateRange value takes the form kind:number; for example,
								// "min:5" writes filter/min = 5. A value with no ':' makes
								// Substring throw.
								var valType = vals[i].Substring(0, vals[i].IndexOf(':'));

								inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldIndexes.Q(key) + "]/filter/" + valType);
								inputs.AppendAttr("JSONRequestValue", vals[i].Substring(vals[i].IndexOf(':') + 1));

								// If it's max/min, we need to also do its counterpart
								if(i == 0 && vals.Length == 1) {
									if(valType.Equals("min")) {
										inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldIndexes.Q(key) + "]/filter/max");
										inputs.AppendAttr("JSONRequestValue", "643445856000000000");
									} else {
										inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldIndexes.Q(key) + "]/filter/min");
										inputs.AppendAttr("JSONRequestValue", "0");
									}
								}
							} else {
								inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldIndexes.Q(key) + "]/filter/values/Row[" + i + "]");
								inputs.AppendAttr("JSONRequestValue", "\"__type\":\"CommonDTO.formatted, CommonDTO\",\"value\":\"" + vals[i] + "\"");
							}
						}
					}
				}
			}
			
			// With no explicit Where term, these rows get the filter text that vZ stored in the
			// metadata for this query.
			if(!where.ContainsKey("AppId_Version")) {
				inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldIndexes.Q("AppId_Version") + "]/filter");
				inputs.AppendAttr("JSONRequestValue", (string)curQuery.N("AppId_Version"));
			}
			if(!where.ContainsKey("Time")) {
				inputs.AppendAttr("JSONRequestPath", "/json/fields/Row[" + fieldIndexes.Q("Time") + "]/filter");
				inputs.AppendAttr("JSONRequestValue", (string)curQuery.N("Time"));
			}

			// Aggregates
			sXc<string, string> aggs = new sXc<string, string>();
			// The i-th option belongs to the i-th aggregate field. Fields beyond the end of the
			// options list get "".
			string[] aggFields = (saj.Ys(saj.W(opts_.jy("AggregateFields"), ""), ","));
			string[] aggOps = (saj.Ys(saj.W(opts_.jy("AggregateOptions"), ""), ","));
			for(int i = 0; i < aggFields.Length; i++) {
				var fieldName = aggFields[i];
				var op = "";
				if(i < aggOps.Length)
					op = aggOps[i].Trim();
				aggs.I(fieldName, op);
			}
			// Group by
			sXc<string, string> groupBy = new sXc<string, string>();
			// Each GroupBy term is either name or name:option. When the ':' is missing or is at
			// position 0, the whole term is the name and the option is empty.
			if(!saj.he(inputs.GetAttr("GroupBy"))) {
				string[] gbyTerms = (saj.Ys(saj.W(opts_.jy("GroupBy"), ""), ","));
				for(int i = 0; i < gbyTerms.Length; i++) {
					int semiIndex = gbyTerms[i].IndexOf(':');
					if(semiIndex > 0) {
						groupBy.I(gbyTerms[i].Substring(0, semiIndex), gbyTerms[i].Substring(semiIndex + 1));
					} else {
						groupBy.I(gbyTerms[i], "");
					}
				}
			}
			// Both arrays are sized for every aggregate field, but only the first aggCount slots
			// are filled. The rest stay null, which is why sortAggregates stops at the first null.
			string[] aggSearchFields = new string[aggs.d()];
			string[] aggSearchOps = new string[aggs.d()];
			int aggCount = 0;
			// The first pass takes requested rows that are also aggregates, skipping the
			// auto-added AppId_Version and Time rows. A non-empty GroupBy option takes priority
			// over the aggregate option.
			sXn fieldItr = fieldIndexes.V();
			while(fieldItr.jp()) {
				var key = (string) fieldItr.jH();
				if(appIdVer && sDr.K(key, "AppId_Version"))
					continue;
				if(time && sDr.K(key, "Time"))
					continue;
				if(aggs.ContainsKey(key)) {
					aggSearchFields[aggCount] = key;
					if(groupBy.ContainsKey(key) && !saj.he(groupBy.Q(key))) {
						aggSearchOps[aggCount] = groupBy.Q(key);
						groupBy.R(key); // Remove from groupBy
					} else {
						if(!saj.he(aggs.Q(key))) {
							aggSearchOps[aggCount] = aggs.Q(key);
						}
					}
					aggs.R(key);
					aggCount += 1;
				}
			}
			// The second pass adds GroupBy names that aggs still contains, which are aggregate
			// fields that were not among the requested rows.
			sXn groupByItr = groupBy.V();
			while(groupByItr.jp()) {
				var key = (string) groupByItr.jH();
				if(aggs.ContainsKey(key)) {
					aggSearchFields[aggCount] = key;
					if(!saj.he(groupBy.Q(key))) {
						aggSearchOps[aggCount] = groupBy.Q(key);
					}
					groupBy.R(key);
					aggCount += 1;
				}
			}
			// Aggregates are sent in name order with each option beside its field. When there are
			// none, aggregate_on is sent as an empty array.
			if(aggCount > 0) {
				sortAggregates(aggSearchFields, aggSearchOps);
				for(int i = 0 ; i < aggCount ; i++) {
					inputs.AppendAttr("JSONRequestPath", "/json/aggregate_on/Row[" + i + "]/field");
					inputs.AppendAttr("JSONRequestValue", aggSearchFields[i]);
					if(!saj.he(aggSearchOps[i])) {
						inputs.AppendAttr("JSONRequestPath", "/json/aggregate_on/Row[" + i + "]/options");
						inputs.AppendAttr("JSONRequestValue", aggSearchOps[i]);
					}
				}
			}
			else {
				inputs.AppendAttr("JSONRequestPath", "/json/aggregate_on");
				inputs.AppendAttr("JSONRequestValue", "[]");
			}
		}

		/// <summary>
		/// Adds one JSONResponsePath#/JSONResponseAttrName#/JSONResponseFieldName# group for each
		/// field that has an other:xPath or an other:fieldName. With an xPath, the field name falls
		/// back to columnName; without one, the path is empty.
		/// </summary>
		private void setResponseFields(ser outputs) {
			foreach(var row in fields) {
				var columnName = saj.W(row.GetAttr("columnName"), "");
				var xPath = saj.W(row.GetAttr("other:xPath"), "");
				var fieldName = saj.W(row.GetAttr("other:fieldName"), "");
				if(!saj.he(xPath)) {
					outputs.SetAttr("JSONResponsePath#", xPath);
					outputs.SetAttr("JSONResponseAttrName#", columnName);
					if(!saj.he(fieldName)) {
						outputs.SetAttr("JSONResponseFieldName#", fieldName);
					} else {
						outputs.SetAttr("JSONResponseFieldName#", columnName);
					}
				} else if(!saj.he(fieldName)) {
					outputs.SetAttr("JSONResponsePath#", "");
					outputs.SetAttr("JSONResponseAttrName#", columnName);
					outputs.SetAttr("JSONResponseFieldName#", fieldName);
				}
			}
		}

		/// <summary>
		/// queryDomain is true only during this metadata call. The finally block resets it even
		/// when the call throws, so rows from the main query reach the normal branch of vZ.
		/// </summary>
		private void doNewMetadata() {
			queryDomain = true;
			try {
				ser wrapperConnOpts = opts_.ji();
				wrapperConnOpts.CopyFrom(opts_.XZ());
				EvbeNiaExtensions.wrapperConn(opts_, wrapperConnOpts);
				opts_.qj(new EvbeNiaMetadataExec(), wrapperConnOpts, this);
			} finally {
				queryDomain = false;
			}
		}

		/// <summary>
		/// Selection sort of ids by string CompareTo, swapping vals in step so each option stays
		/// with its field. The inner scan stops at the first null, which keeps unfilled slots out
		/// of the comparison.
		/// </summary>
		private void sortAggregates(string[] ids, string[] vals) {
			int j, k;
			string tempStrI, tempStrJ;
			int size = ids.Length;
			for(int i = 0; i < size-1; i++) {
				if(ids[0] != null) {
					k = i;
					for(j = i+1; j < size && ids[j] != null; j++) {
						if(ids[j].CompareTo(ids[k]) < 0) {
							k = j;
						}
					}
					if(k != i) {
                        tempStrI = ids[i];
                        ids[i] = ids[k];
                        ids[k] = tempStrI;
                        tempStrJ = vals[i];
                        vals[i] = vals[k];
                        vals[k] = tempStrJ;
					}
				}
			}

		}

		public void vZ(ser inputs) {
			if(queryDomain) { // We're only capturing the domain metadata
				sXf tempQuery = new sXf();
				string name = saj.W(inputs.GetAttr("domain"), "") + "." + saj.W(inputs.GetAttr("name"), "");
				// In a metadata row, each fields entry is paired with the filters entry at the
				// same index. A filters value that begins with '[' and then '{' is reshaped before
				// it is stored, and setup later sends the stored text as a default filter.
				for(int i = 0 ; i < inputs.GetAttrCount("fields") ; i++) {
					string val = saj.W(inputs.GetAttr("filters", i), "").Trim();
					if(!saj.he(val) && val[0] == '[') {
						val = (sDr.x(val, 1, val.Length - 1)).Trim();
						if(val.Length > 0 && val[0] == '{') {
							val = "{" + (sDr.U(val, val.IndexOf('\"')));
						}
					}
					tempQuery.Q(inputs.GetAttr("fields", i), val);
				}

				sXf queries;
				// The user's table is created on first use and stored in domains. Because domains
				// is static, every instance shares it.
				if(domains.ContainsKey(user)) {
					queries = (sXf) domains.N(user);
					if(queries.ContainsKey(name)) {
						queries.J(name);
					}
					queries.Q(name, tempQuery);
				} else {
					queries = new sXf();
					if(queries.ContainsKey(name)) {
						queries.J(name);
					}
					queries.Q(name, tempQuery);
					domains.Q(user, queries);
				}

			} else {
				// Rows are handled only while count is below maxOut, or always when maxOut is
				// negative. For example, maxOut 2 lets the first two rows through, and later rows
				// skip both the reformatting and opts_.jF.
				if(maxOut < 0 || count < maxOut) {
					count += 1;
					using(sDG<string> itr = dateTimes.L()) {
						while(itr.MoveNext()) {
							string key = itr.Current;
							if(!saj.he(inputs.GetAttr(key))) {
								// Datetime columns are rewritten through saQ with the pattern
								// yyyy-MM-dd'T'HH:mm:ss, and time columns use an empty pattern.
								saQ timeVal = new saQ(saj.b((inputs.GetAttr(key)), 0L));
								inputs.SetAttr(key, timeVal.M("yyyy-MM-dd'T'HH:mm:ss"));
							}
						}
					}
					using(sDG<string> itr = times.L()) {
						while(itr.MoveNext()) {
							string key = itr.Current;
							if(!saj.he(inputs.GetAttr(key))) {
								saQ timeVal = new saQ(saj.b((inputs.GetAttr(key)), 0L));
								inputs.SetAttr(key, timeVal.M(""));
							}
						}
					}

					// When saj.Ys with '_' yields at least two parts from AppValue, the first two
					// become CompanyId and AppId. Any further parts are ignored.
					string[] idComponents = (saj.Ys(saj.W(inputs.GetAttr("AppValue"), ""), "_"));
					if (idComponents.Length >= 2) {
						inputs.SetAttr("CompanyId", idComponents[0]);
						inputs.SetAttr("AppId", idComponents[1]);
					}
					opts_.jF();
				}
			}
		}

		protected internal sXB<string> dateTimes = new sXB<string>();
		protected internal sXB<string> times = new sXB<string>();
		protected internal sXf filters = new sXf();
		/// <summary>
		/// A negative maxOut means no cap. count is kept per instance and rises once for each
		/// handled row.
		/// </summary>
		protected internal int maxOut = -1;
		protected internal int count = 0;
		protected internal string user = "";
		/// <summary>
		/// Static table keyed by user, then by "domain.name", shared by every instance of this
		/// class.
		/// </summary>
		protected internal static sXf domains = new sXf();
		protected internal bool queryDomain = false;
	}
}
