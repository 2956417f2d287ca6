/*
 * Builds a REST GET URL from the table metadata, the query limit, the finder and a key filter,
 * then issues it. It then works through a queue of follow-up requests for child collections and
 * pages that came back full. RD receives each parsed row and queues further requests keyed by href
 * and offset. It gives columns stable indexes in ebv, copies child values and parent keys into a
 * merged row, and drops rows that lack a key or have empty child counts. wC must run first,
 * because it sets the fields that RD and the helpers read. Child requests reuse the same
 * urlBuilder and JSON path map.
 */
using System;

namespace ixberia {
	/// <summary>
	///  This class is a REST Handler.
	/// </summary>
	internal class IHH : IKK, Rs {
		/// <summary>
		/// Metadata of the requested table; its XJ properties supply the child path, the paging
		/// flag and the JSON paths.
		/// </summary>
		private WIP tableInfo;
		private GWA pageProvider;
		private GZP query;
		private IHV urlBuilder;
		/// <summary>
		/// Taken from "rows@next"; empty on the first page, otherwise read as an offset or as a
		/// page token.
		/// </summary>
		private string nextPageToken;
		private int pageSize;
		/// <summary>
		/// Row limit from the query; 0 means none was given, which is the only case where
		/// ApplyPaging can run.
		/// </summary>
		private int limit;
		private int offset;
		private BL columns;
		private bool isFinderView;
		private bool alwaysPage;
		/// <summary>
		/// Foreign-key values of the child request now running; RD writes them into each child row.
		/// </summary>
		private WNL<string, string> parentKeys;
		private string childExpand;
		/// <summary>
		/// Child path split on dots; for example "a.b.c" gives three levels.
		/// </summary>
		private string[] childPath;
		
		/// <summary>
		/// This function prepares the request URL and issues the request, followed by the requests for child objects.
		/// </summary>
		/// <param name="request">The cursor of the original request.</param>
		/// <param name="command">The command builder for the end-user query execution.</param>
		/// <param name="context">The REST Handler context.</param>
		public virtual void wC(jU request, GZU command, IKF context) {
			IIG parameters = context.G();
			string tableName = command.c().b();
			bool includeCustomObjects = request.gZ("includeCustomObjects", false);
			bool includeCustomChildObjects = request.gZ("includeCustomChildObjects", false);
			pageProvider = (GWA)parameters.Aq("PageProvider");
			isFinderView = OG.YI(tableName, "finders");
			string schema = OG.Yn(command.K().JC().IB(), request.ws());
			tableInfo = As.G((Pd)request, request.BZ(), schema, tableName, true, true);
			columns = As.c(parameters, request.BZ(), schema, tableName);
			nextPageToken = parameters.AT("rows@next");
			// Uses IHN.ebk when OG.Ye cannot take a size from the "pagesize" value.
			pageSize = OG.Ye(request.ww("pagesize"), IHN.ebk);
			hasChildObjects = !OG.BU(tableInfo.XJ(IHN.R));
			alwaysPage = OG.YS(tableInfo.XJ(IHN.Q), false);
			string jsonPaths = tableInfo.XJ(IHN.ebf);
			childPath = OG.hJ(tableInfo.XJ(IHN.v), ".");
			urlBuilder = IHN.S(command.c(), columns, tableInfo, command.r());
			// The key column and the prefixed paths matter only for tables with child objects;
			// FindKeyColumn sets noKeyColumn when no key is found.
			if (hasChildObjects) {
				FindKeyColumn();
				jsonPaths = AddChildTablePrefixes(jsonPaths);
			}
			query = (GZP)(object)command.c();
			try {
				// Any failure while reading the limit is rethrown as a YT with code "500".
				limit = query.n() == null ? 0 : query.n().JI().t(0);
			} catch (Exception ex) {
				throw new YT("500", OG.kX(ex));
			}
			if (limit > 0) {
				urlBuilder.n("limit", limit.ToString());
			}
			string finder = As.GG((GFF)command.c().Jf(), "finder");
			if (!OG.BU(finder)) {
				urlBuilder.K(finder);
			}
			((IKY)urlBuilder).G();
			// Finder views need a viewname parameter; it is replaced by the view's child object,
			// or else its IHN.tS value, and that name is also added to jsonPaths.
			if (isFinderView) {
				IYF queryParameters = urlBuilder.b();
				if (!queryParameters.ContainsKey("viewname")) {
					throw new YT("500", "Column ViewName is required for Finders view.");
				}
				IKO viewName = (IKO)queryParameters.c("viewname");
				WIP viewInfo = As.G((Pd)request, request.BZ(), schema, viewName.L(), true, true);
				string childObject = OG.Yn(viewInfo.XJ(IHN.R), "");
				if (!OG.BU(childObject)) {
					jsonPaths = OG.XK(jsonPaths, new string[] { childObject });
					urlBuilder.n("viewname", childObject);
				} else {
					jsonPaths = OG.XK(jsonPaths, new string[] { viewInfo.XJ(IHN.tS) });
					urlBuilder.n("viewname", viewInfo.XJ(IHN.tS));
				}
				urlBuilder.DM();
			}
			// When the key column is flagged by IHN.ebj, this adds an "is not null" filter. The
			// filter is not added again if it already names the key, or if the key equals the last
			// child path segment.
			if (hasChildObjects && !noKeyColumn && !urlBuilder.i()) {
				IYF queryParameters = urlBuilder.b();
				string keyField = columns.t(keyColumn).XJ(IHN.tt);
				IVq filter = urlBuilder.r();
				if (OG.YS(columns.t(keyColumn).XJ(IHN.ebj), false)) {
					if (queryParameters.ContainsKey("q")) {
						if (!OG.i(filter.ToString(), keyField, true) && !OG.i(keyField, childPath[childPath.Length - 1], true)) {
							filter.PD(" and ").PD(keyField).PD(" is not null");
							urlBuilder.y(filter);
						}
					} else {
						urlBuilder.n("q", keyField + " is not null");
					}
				}
			}
			// With no token, ApplyPaging hands paging to pageProvider and suppresses the HTTP
			// request.
			if (limit == 0 && !urlBuilder.y() && !urlBuilder.S() && !urlBuilder.i() && !isFinderView && !alwaysPage) {
				ApplyPaging();
			}
			// For example, token "50" and pageSize 25 send offset=50 and limit=25.
			if (urlBuilder.i() || (alwaysPage && !urlBuilder.y())) {
				((GIj)(object)pageProvider).p(true);
				if (!OG.BU(nextPageToken)) {
					offset = OG.Ye(nextPageToken, -1);
				}
				urlBuilder.n("limit", pageSize.ToString());
				urlBuilder.n("offset", offset.ToString());
				urlBuilder.DM();
			}
			// The default path is used unless custom child objects are requested, or custom
			// objects are requested and OG.u matches the table name against "_c".
			bool useDefaultPath = !includeCustomChildObjects && (!includeCustomObjects || !OG.u(tableName, "_c", false));
			// Spaces encoded as "+" are rewritten to "%20" before the request is built.
			IF httpRequest = IHN.j(request, OG.QS(urlBuilder.u(), "+", "%20"), useDefaultPath);
			// A count request reads no row paths; CreateJsonPathMap maps only the total for it.
			if (urlBuilder.S()) {
				jsonPaths = "";
			}
			IKM client = new IKM(httpRequest, (Rd)IHN.c(parameters, this, jsonPaths, false, CreateJsonPathMap()));
			client.c(new IHO());
			// executeRequest is false only when ApplyPaging has delegated the page to
			// pageProvider.
			if (executeRequest) {
				client.j();
			}
			// RD queues child requests while the first request runs, so they can only be processed
			// after it.
			if (pendingRequests.ek() > 0) {
				ExecuteChildRequests(request, parameters, jsonPaths);
			}
			// columnMap is set by the first RD call; for child tables, "items.x" keys are then
			// also mapped under the bare name x.
			if (columnMap != null) {
				As.Gs(columnMap, columns, "other:internalname", false);
				if (hasChildObjects) {
					foreach (string key in OG.hP(columnMap)) {
						if (OG.i(key, "items.", false)) {
							string[] parts = OG.hJ(key, ".");
							string name = parts[parts.Length - 1];
							if (columns.a(name) && columns.tS(name)) {
								columnMap.i(OG.Bf(name), columnMap.c(key));
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// For childPath {a,b,c}, this first prepends "json/items/b/items/c/items/;". It then
		/// prepends "json/items/&lt;child&gt;/items/;" for each child that is not already present,
		/// so the last child ends up first.
		/// </summary>
		private string AddChildTablePrefixes(string jsonPaths) {
			string prefix = "json/items/";
			if (childPath.Length == 3) {
				jsonPaths = prefix + childPath[1] + "/items/" + childPath[2] + "/items/;" + jsonPaths;
			}
			foreach (string child in childPath) {
				string path = prefix + child + "/items/;";
				if (!OG.i(jsonPaths, path, false)) {
					jsonPaths = path + jsonPaths;
				}
			}
			return jsonPaths;
		}
		/// <summary>
		/// Issues the queued child requests until none are left.
		/// </summary>
		/// <param name="request">The cursor of the original request.</param>
		/// <param name="parameters">The parameters of the original request.</param>
		/// <param name="jsonPaths">The JSON paths to read.</param>
		private void ExecuteChildRequests(jU request, IIG parameters, string jsonPaths) {
			// fetchingChildren switches RD into child mode, where it may append more requests
			// while client.j() runs.
			fetchingChildren = true;
			while (pendingRequests.ek() > 0) {
				IjL next = pendingRequests.fA(0);
				parentKeys = next.d();
				// Clears the previous request's parameters, so only this request's offset, limit,
				// expand and filter are sent.
				urlBuilder.b().Clear();
				urlBuilder.n("offset", OG.BO(next.W()));
				urlBuilder.n("limit", OG.BO(pageSize));
				childExpand = next.L();
				currentLevel = next.c();
				if (!OG.BU(childExpand)) {
					urlBuilder.n("expand", OG.BA(next.L()));
				}
				// The filter is built from the queued href.
				string filter = IKY.i(urlBuilder.b(), new string[] { next.G() }, false, true);
				urlBuilder.y(filter);
				IF httpRequest = IHN.j(request, OG.QS(urlBuilder.u(), "+", "%20"), false);
				IKM client = new IKM(httpRequest, (Rd)IHN.c(parameters, this, jsonPaths, false, CreateJsonPathMap()));
				client.c(new IHO());
				client.j();
				// The head is removed only after the request finishes, since RD appends at the
				// tail during it.
				pendingRequests.W(0);
				childExpand = "";
			}
			fetchingChildren = false;
		}
		/// <summary>
		/// The first column with WQ() set and no IHN.tK flag becomes the key; if none qualifies,
		/// noKeyColumn is set.
		/// </summary>
		private void FindKeyColumn() {
			foreach (WWG column in columns.Q()) {
				if (column.WQ() && !OG.YS(column.XJ(IHN.tK), false)) {
					keyColumnName = column.XJ("other:internalname");
					keyColumn = column.r();
					return;
				}
			}
			noKeyColumn = true;
		}
		private void ApplyPaging() {
			// With no token, pageProvider gets the page size and offset, and no HTTP request is
			// made this time.
			if (OG.BU(nextPageToken)) {
				((GIj)(object)pageProvider).L(pageSize);
				((GIj)(object)pageProvider).H(offset);
				pageProvider.gN("foo");
				executeRequest = false;
			} else {
				// GIj.c decodes the token into an offset and writes the page limit into
				// pageLimit[0].
				int[] pageLimit = new int[1];
				offset = GIj.c(nextPageToken, pageLimit);
				urlBuilder.n("offset", OG.BO(offset));
				urlBuilder.n("limit", OG.BO(pageLimit[0]));
				urlBuilder.DM();
			}
		}
		/// <summary>
		/// Maps an internal name to the column's r() name, or null if no column matches.
		/// </summary>
		private string GetColumnName(string internalName) {
			foreach (WWG column in columns.Q()) {
				if (OG.YI(column.XJ("other:internalname"), internalName)) {
					return column.r();
				}
			}
			return null;
		}
		/// <summary>
		/// This function processes the result returned back from the agent in order to transmit it to the end-user.
		/// </summary>
		/// <param name="rows">The rows result.</param>
		public void RD(IIG rows) {
			IRT row = rows.Uh();
			// On the first child row, columns without an index get numbers after the current
			// maximum; for example, max 4 gives 5, 6 and so on.
			if (fetchingChildren && !columnIndexesReady) {
				int index = GetMaxColumnIndex();
				foreach (WWG column in columns.Q()) {
					string name = column.XJ("other:internalname");
					if (!ebv.ContainsKey(name)) {
						ebv.v(name, ++index);
					}
				}
				columnIndexesReady = true;
			}
			bool allNull = true;
			IRT childRow = GVP.G();
			childRow.PC(true);
			if (fetchingChildren) {
				// A full child page queues the same href at offset plus pageSize, but only past
				// the offset already requested for that href, so no page is fetched twice.
				if (OG.Ye(row.Pg("rowcount"), -1) >= pageSize) {
					string href = row.Pg("href");
					int nextOffset = OG.Ye(row.Pg("offset"), 0) + pageSize;
					if (!OG.BU(href)) {
						IjL nextRequest = new IjL(href, nextOffset, parentKeys, childExpand, currentLevel);
						if (!requestedOffsets.ContainsKey(href) || nextOffset > requestedOffsets.u(href)) {
							requestedOffsets.v(href, nextOffset);
							pendingRequests.Add(nextRequest);
						}
					}
				}
				CopyChildRow(row, childRow);
				allNull = AllValuesNull((IYM)(object)childRow.UO());
				// Writes the non-empty parent key values into the child row at their ebv indexes.
				if (parentKeys != null) {
					IYK keys = IsV.jk<string, string>(parentKeys);
					while (keys.Ds()) {
						string key = (string)keys.UZ();
						if (!OG.BU(parentKeys.u(key))) {
							int index = ebv.u(key);
							((IYM)(object)childRow.UO()).d(index, parentKeys.u(key));
							((IYF)(object)childRow.UI()).i(GetColumnName(key), index);
						}
					}
				}
			}
			// Sets the next page token once, on the first full page with hasMore; for example,
			// offset 0 and pageSize 25 give "25".
			if (!nextPageSet && OG.Ye(row.Pg("rowcount"), 0) == pageSize && OG.YS(row.Pg("hasMore"), false)) {
				nextPageSet = true;
				pageProvider.gN(OG.BO(offset + pageSize));
			}
			if (childPath != null) {
				for (int level = 0; level < childPath.Length; level++) {
					// A full nested collection at this level queues a request for its remaining
					// items; when several links exist, the "self" link is used.
					if (OG.Ye(row.Pg("childCount" + level), -1) >= pageSize) {
						string href = null;
						int hrefCount = row.Ph("childHref" + level);
						if (hrefCount > 1) {
							for (int j = 0; j < hrefCount; j++) {
								if (OG.YI(row.fD("childRel" + level, j), "self")) {
									href = row.fD("childHref" + level, j);
									break;
								}
							}
						} else {
							href = row.Pg("childHref" + level);
						}
						// Lists the deeper levels; for example, level 0 of {a,b,c} gives ".b.c".
						IVq expand = new IVq();
						for (int k = level; k < childPath.Length - 1; k++) {
							expand.PD("." + childPath[k + 1]);
						}
						string expandPath = "";
						if (!OG.BU(expand.ToString())) {
							expandPath = IVR.i(expand, 1);
						}
						int childLevel = level + 1;
						int childOffset = OG.Ye(row.Pg("childOffset" + level), 0) + pageSize;
						if (!OG.BU(href) && (!requestedOffsets.ContainsKey(href) || requestedOffsets.u(href) != childOffset)) {
							WNL<string, string> foreignKeys = new WNL<string, string>();
							int keyNumber = 1;
							// Only the first keyLimit foreign-key columns take values from the row
							// and the rest are set to null; for example, childLevel 2 with
							// uniqueids copies four.
							int keyLimit = childLevel;
							if (!OG.BU(tableInfo.XJ("other:uniqueids"))) {
								keyLimit = childLevel * 2;
							}
							foreach (WWG column in columns.Q()) {
								if (OG.YS(column.XJ("other:isforeignkey"), false)) {
									string name = column.XJ("other:internalname");
									if (keyNumber <= keyLimit) {
										foreignKeys.v(name, row.Pg(name));
									} else {
										foreignKeys.v(name, null);
									}
									keyNumber++;
								}
							}
							IjL childRequest = new IjL(href, childOffset, foreignKeys, expandPath, childLevel);
							if (!requestedOffsets.ContainsKey(href) || childOffset > requestedOffsets.u(href)) {
								requestedOffsets.v(href, childOffset);
								pendingRequests.Add(childRequest);
							}
						}
					}
				}
			}
			// The first row's column map becomes the shared columnMap and seeds the ebv indexes.
			if (columnMap == null) {
				columnMap = (IYF)(object)row.UI();
				As.d(columnMap, columns, (GFH)query, computedColumns, IHN.P);
				IYK columnNames = IsV.jX(columnMap);
				while (columnNames.Ds()) {
					string name = (string)columnNames.UZ();
					ebv.v(name, (int)columnMap.c(name));
				}
				columnIndexesReady = ebv.ContainsKey(keyColumnName);
			}
			// A later row that contains the key column fills in the indexes it provides.
			if (!columnIndexesReady && row.UI().ContainsKey(keyColumnName)) {
				IYF rowColumns = (IYF)(object)row.UI();
				foreach (WWG column in columns.Q()) {
					string name = column.XJ("other:internalname");
					if (rowColumns.ContainsKey(name)) {
						ebv.v(name, (int)rowColumns.c(name));
					}
				}
				columnIndexesReady = true;
			}
			// An empty page with no more rows yields nothing.
			if (OG.Ye(row.Pg("rowcount"), -1) == 0 && !OG.YS(row.Pg("hasMore"), false)) {
				return;
			}
			if (isFinderView && !OG.BU(row.Pg("format"))) {
				row.fq("type", row.Pg("format"));
			}
			// Child rows are dropped when indexes are not ready, when the key value is empty, or,
			// with no key column, when the child count field is "0".
			if (fetchingChildren) {
				if (!columnIndexesReady) {
					return;
				}
				if (!noKeyColumn && OG.BU((string)((IYM)(object)childRow.UO()).r(ebv.u(keyColumnName)))) {
					return;
				}
				if (noKeyColumn && OG.YI(row.Pg(GetChildCountField()), "0")) {
					return;
				}
			} else if (hasChildObjects) {
				// Parent rows are dropped when the key is empty or, with no key column, when the
				// last level's childCount is "0" or empty.
				if (!noKeyColumn && OG.BU(row.Pg(keyColumnName))) {
					return;
				}
				string lastChildCount = row.Pg("childCount" + (childPath.Length - 1));
				if (noKeyColumn && (OG.YI(lastChildCount, "0") || OG.BU(lastChildCount))) {
					return;
				}
			}
			As.H(columnMap, (IYM)(object)row.UO(), computedColumns);
			// The child row's columns and values replace the row's own only when at least one
			// value is non-null.
			if (!allNull) {
				row.PV(childRow.UI());
				row.Pf(childRow.UO());
			}
			rows.Uk();
		}
		private string GetChildCountField() {
			// For example, levelCount 3 with currentLevel 3 gives "count", and currentLevel 2
			// gives "<last>.count"; any other result gives null.
			switch (levelCount - currentLevel + 1) {
			case 1:
				return "count";
			case 2:
				return childPath[childPath.Length - 1] + ".count";
			case 3:
				return "items." + childPath[childPath.Length - 1] + ".count";
			default:
				return null;
			}
		}
		/// <summary>
		/// Returns true for an empty list.
		/// </summary>
		private bool AllValuesNull(IYM values) {
			foreach (object value in values) {
				if (value != null) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns 0 when ebv is empty.
		/// </summary>
		private int GetMaxColumnIndex() {
			int max = 0;
			IYK keys = IsV.jk<string, int>(ebv);
			while (keys.Ds()) {
				string key = (string)keys.UZ();
				int index = ebv.u(key);
				if (index > max) {
					max = index;
				}
			}
			return max;
		}
		private IYF CreateJsonPathMap() {
			IYF paths = new IYF();
			// A count request maps "/json/totalResults" to urlBuilder.G(), or to "count" when that
			// is empty.
			if (urlBuilder.S()) {
				paths.i("/json/totalResults", OG.BU(urlBuilder.G()) ? "count" : urlBuilder.G());
			} else {
				if (hasChildObjects) {
					IVq path = new IVq();
					// levelCount is set here, so GetChildCountField depends on this having run.
					levelCount = childPath.Length;
					if (childPath.Length <= 3) {
						path.PD("/json/items/");
						// For level 0 named "a", "/json/items/a/count" maps to "childCount0";
						// paths with more than three levels get no child entries.
						for (int level = 0; level < childPath.Length; level++) {
							path.PD(childPath[level]);
							paths.i(path.ToString() + "/hasMore", "childHasMore" + level);
							paths.i(path.ToString() + "/links/href", "childHref" + level);
							paths.i(path.ToString() + "/offset", "childOffset" + level);
							paths.i(path.ToString() + "/count", "childCount" + level);
							paths.i(path.ToString() + "/links/rel", "childRel" + level);
							path.PD("/items/");
						}
						if (childPath.Length == 3) {
							// With three levels, each name in the IHN.U list is mapped under the
							// innermost items.
							foreach (string child in OG.hJ(OG.Yn(tableInfo.XJ(IHN.U), ""), ",")) {
								paths.i(path.ToString() + child + "/items/", child);
							}
						}
					}
				}
				paths.i("/json/count", "rowcount");
				paths.i("/json/hasMore", "hasMore");
				paths.i("/json/offset", "offset");
				paths.i("/json/links/href", "href");
			}
			return paths;
		}
		/// <summary>
		/// Builds a value list as long as the highest ebv index plus one. It copies ordinary
		/// columns, and foreign keys that have no parent value, into their indexed slots.
		/// </summary>
		private void CopyChildRow(IRT source, IRT target) {
			IYM values = (IYM)(object)source.UO();
			IYE<string> targetValues = new IYE<string>();
			int maxIndex = -1;
			IYK keys = IsV.jk<string, int>(ebv);
			while (keys.Ds()) {
				string key = (string)keys.UZ();
				int index = ebv.u(key);
				if (index > maxIndex) {
					maxIndex = index;
				}
			}
			targetValues.j(maxIndex + 1);
			IYF sourceColumns = (IYF)(object)source.UI();
			string childApiName = tableInfo.XJ("other:childapiname");
			string[] apiPath = IVR.t(childApiName, "\\.");
			foreach (WWG column in columns.Q()) {
				if (!OG.YS(column.XJ("other:isforeignkey"), false) || OG.BU(parentKeys.u(column.XJ("other:internalname")))) {
					string value = null;
					string name = column.XJ("other:internalname");
					string levels = column.XJ(IHN.ta);
					if (!OG.BU(levels)) {
						// Depth is the number of listed levels at or below the current level.
						int depth = CountLevelsFrom(ParseIndexes(levels));
						string field = GetChildFieldPath(apiPath, depth, name);
						if (sourceColumns.ContainsKey(field)) {
							value = (string)values.r((int)sourceColumns.c(field));
						}
					} else if (sourceColumns.ContainsKey(name)) {
						value = (string)values.r((int)sourceColumns.c(name));
					}
					if (ebv.ContainsKey(name)) {
						int index = ebv.u(name);
						targetValues.K(value, index);
						((IYF)(object)target.UI()).i(column.r(), index);
					}
				}
			}
			target.Pf(targetValues);
		}
		/// <summary>
		/// For example, apiPath {x,y,z}, depth 2 and name "p.q" give "y.items.q"; any other depth
		/// gives just "q".
		/// </summary>
		private string GetChildFieldPath(string[] apiPath, int depth, string name) {
			string[] parts = OG.hJ(name, ".");
			string field = parts[parts.Length - 1];
			switch (depth) {
			case 1:
				field = "items." + field;
				break;
			case 2:
				field = apiPath[apiPath.Length - 2] + ".items." + field;
				break;
			case 3:
				field = "items." + apiPath[apiPath.Length - 2] + ".items." + field;
				break;
			}
			return field;
		}
		/// <summary>
		/// For example, levels {1,2,3} with currentLevel 2 gives 2.
		/// </summary>
		private int CountLevelsFrom(GqI<int> levels) {
			int count = 0;
			IYX<int> enumerator = levels.a();
			try {
				while (enumerator.MoveNext()) {
					if (enumerator.Current >= currentLevel) {
						count++;
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			return count;
		}
		/// <summary>
		/// Empty parts of the comma list are skipped.
		/// </summary>
		private GqI<int> ParseIndexes(string value) {
			GqI<int> result = new GqI<int>();
			foreach (string part in OG.hJ(value, ",")) {
				if (!OG.BU(part)) {
					result.Add(OG.Bw(part));
				}
			}
			return result;
		}
		/// <summary>
		/// Null until the first RD call.
		/// </summary>
		private IYF columnMap = null;
		private bool executeRequest = true;
		private bool nextPageSet = false;
		private bool hasChildObjects = false;
		private string keyColumnName = "";
		private string keyColumn = "";
		private IYF computedColumns = new IYF();
		private bool fetchingChildren = false;
		/// <summary>
		/// First in, first out: requests are taken from index 0 and appended at the end.
		/// </summary>
		private GqI<IjL> pendingRequests = new GqI<IjL>();
		/// <summary>
		/// Highest offset queued for each href.
		/// </summary>
		private WNL<string, int> requestedOffsets = new WNL<string, int>();
		/// <summary>
		/// -1 until a child request sets the level.
		/// </summary>
		private int currentLevel = -1;
		private int levelCount = 0;
		/// <summary>
		/// Maps each internal column name to its slot in the merged row; parent and child rows
		/// share it.
		/// </summary>
		internal WNL<string, int> ebv = new WNL<string, int>();
		private bool columnIndexesReady = false;
		private bool noKeyColumn = false;
	}
}
