/*
 * Turns one parsed SELECT, INSERT, UPDATE or DELETE against a REST table into a request URL. While
 * the statement is planned, gM and XS feed it filters and assignments, whose values Q formats and
 * which are stored by lowercased column name, and the names of the id, owner and parent key
 * columns are recorded as they appear. qg must come after that: it fills in any key column names
 * still missing from the metadata, puts stored key values into the {ID} and {subresourceID} slots
 * of the URL template, and for collection SELECTs adds filter and paging query parameters. D, B,
 * m, P and f then serve paging, result reading and body writing from the same state.
 */
using System;

namespace alviNor
{
	internal class WorkdayQuery : WBO
	{
		private string operationName;

		private xWP tableInfo;

		private string serviceUrl;

		private string servicePath;

		private string timeZone;

		private bool dryRun;

		private bool expandInLists;

		private string idColumn;

		private string ownerColumn;

		private string parentColumn;

		private bool hasParentTable;

		private bool hasOwnerTable;

		private string changeTableMode;

		private bool collectionOnly;

		/// <summary>
		/// Every accepted filter or key value per lowercased column name, formatted by Q without
		/// full precision; P(column) reads the first entry to fill URL slots.
		/// </summary>
		private xjF<string, RCR<string>> filterValues;

		/// <summary>
		/// Parallel to filterColumnValues: one column name per pushed filter, with its
		/// full-precision value at the same index, exposed through n() and u().
		/// </summary>
		private RCR<string> filterColumns;

		private RCR<string> filterColumnValues;

		/// <summary>
		/// Values from XS assignments keyed by lowercased column name; f writes them into the
		/// request body.
		/// </summary>
		private xjF<string, string> setValues;

		/// <summary>
		/// True when the built URL addresses a collection rather than one resource; it adds the
		/// "/json/data" prefix in B, m and P and is the only case that gets query parameters and
		/// server paging.
		/// </summary>
		private bool isCollectionRequest;

		/// <summary>
		/// Paging window of a collection SELECT: offset is the first row and endRow the row after
		/// the last, with -1 meaning no upper bound.
		/// </summary>
		private int offset;

		private int endRow;

		/// <summary>
		/// "endRow|offset" text produced by D that selects one later page; AddPagingParameters
		/// parses it.
		/// </summary>
		private string pageToken;

		private string collectionTokenColumn;

		/// <summary>
		/// Set by an accepted collection-token filter; the SELECT URL is then built from this token
		/// alone.
		/// </summary>
		private string collectionToken;

		public WorkdayQuery(string serviceUrl, string servicePath, RLB statement, xWP table, iF columns)
		{
			tableInfo = table;
			this.serviceUrl = serviceUrl;
			this.servicePath = servicePath;
			filterColumns = new RCR<string>();
			filterColumnValues = new RCR<string>();
			filterValues = new xjF<string, RCR<string>>();
			setValues = new xjF<string, string>();
			a(statement);
			// The statement type picks operationName, which XS later looks for in a column's
			// other:operations; the table attributes read below steer every URL builder.
			if (statement is RzP)
			{
				operationName = "SELECT";
				oo(xYP.Select);
			}
			else if (statement is RkC)
			{
				operationName = "INSERT";
				oo(xYP.Insert);
			}
			else if (statement is xYW)
			{
				operationName = "UPDATE";
				oo(xYP.Update);
			}
			else if (statement is RkY)
			{
				operationName = "DELETE";
				oo(xYP.Delete);
			}
			L(columns);
			oq(true);
			ok(100);
			hasParentTable = !sR.TV(tableInfo.KO("other:parentTable"));
			hasOwnerTable = !sR.TV(tableInfo.KO("other:ownerTable"));
			changeTableMode = tableInfo.KO("other:changeTableMode");
			collectionOnly = sR.Rh(table.KO("other:collectionOnly"), false);
		}

		public RCR<string> n()
		{
			return filterColumns;
		}

		public RCR<string> u()
		{
			return filterColumnValues;
		}

		public void w(string zone)
		{
			timeZone = zone;
		}

		public void h(bool enabled)
		{
			expandInLists = enabled;
		}

		public void T(bool enabled)
		{
			dryRun = enabled;
		}

		public void a(string token)
		{
			pageToken = token;
		}

		public bool a()
		{
			return sR.Rh(tableInfo.KO("other:supportLimitOffset"), true);
		}

		/// <summary>
		/// Returns true only when the filter was stored for the URL; INSERT and any other statement
		/// type accept none.
		/// </summary>
		public override bool gM(RNN op, kj column, kj value, bool pushable)
		{
			if (dng == xYP.Select)
			{
				return AcceptSelectFilter(op, column, value, pushable);
			}
			if (dng == xYP.Update || dng == xYP.Delete)
			{
				return AcceptChangeFilter(op, column, value, pushable);
			}
			return false;
		}

		/// <summary>
		/// Prompt columns, with other:internalname or other:collectionToken, become query
		/// parameters; other columns are accepted only as id, owner or parent keys that fill URL
		/// slots.
		/// </summary>
		private bool AcceptSelectFilter(RNN op, kj column, kj value, bool pushable)
		{
			if (!pushable)
			{
				return false;
			}
			if (!sR.RY(column.h.KO("other:filterable"), false))
			{
				return false;
			}
			bool hasInternalName = !sR.TV(column.h.KO("other:internalname"));
			bool isCollectionToken = sR.RY(column.h.KO("other:collectionToken"), false);
			if (hasInternalName || isCollectionToken)
			{
				string operators = column.h.KO("other:supportedoperators");
				// An IN on a prompt whose other:supportedoperators lacks "IN" is still accepted
				// once h(true) set expandInLists, and each list value then becomes a repeated
				// query parameter.
				bool expandIn = op == RNN.In && !operators.Contains("IN") && expandInLists;
				bool supported = op == RNN.Equal
					|| (operators.Contains("IN") && op == RNN.In)
					|| expandIn
					|| (operators.Contains("IS") && op == RNN.IsNull);
				if (!supported)
				{
					// An operator the prompt does not support raises an error instead of returning
					// false.
					throw WiL.n("Prompt [{0}] does not support the {1} operator.", new string[] { column.h.C(), Rij.e(op) });
				}
				// An equality whose value sR.TV flags is not pushed, except on a column of data
				// type 16.
				if (op == RNN.Equal && sR.TV(value.M) && column.h.s() != 16)
				{
					return false;
				}
			}
			else
			{
				// Key columns accept only equality, plus IN during the dry-run probe enabled
				// through T(true).
				if (!(op == RNN.Equal || dryRun && op == RNN.In))
				{
					return false;
				}
				string idKind = column.h.KO("other:idkind");
				if ("id".Equals(idKind))
				{
					// The first key column seen is recorded even when the filter is then refused,
					// so later URL building still knows its name.
					if (idColumn == null)
					{
						idColumn = column.h.C();
					}
					// For tables with a parent or owner table, or marked collection-only, an id
					// equality is refused even though the id column name is kept.
					if (hasParentTable || collectionOnly || hasOwnerTable)
					{
						return false;
					}
				}
				else if ("owner".Equals(idKind))
				{
					if (ownerColumn == null)
					{
						ownerColumn = column.h.C();
					}
				}
				else if ("parent".Equals(idKind))
				{
					if (parentColumn == null)
					{
						parentColumn = column.h.C();
					}
					if (collectionOnly)
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			// A collection token goes only into the parallel lists, not filterValues, so it never
			// becomes a query parameter or a slot value.
			if (isCollectionToken)
			{
				collectionToken = value.UX();
				collectionTokenColumn = column.h.C();
				filterColumns.Add(collectionTokenColumn);
				filterColumnValues.Add(collectionToken);
			}
			else
			{
				AddFilterValue(op, column, value);
			}
			return true;
		}

		/// <summary>
		/// UPDATE and DELETE accept only equalities on key columns for which sR.TV holds on
		/// other:internalname; their values fill the URL slots.
		/// </summary>
		private bool AcceptChangeFilter(RNN op, kj column, kj value, bool pushable)
		{
			if (!pushable)
			{
				return false;
			}
			if (!sR.TV(column.h.KO("other:internalname")))
			{
				return false;
			}
			if (op != RNN.Equal)
			{
				return false;
			}
			string idKind = column.h.KO("other:idkind");
			if ("id".Equals(idKind))
			{
				if (idColumn == null)
				{
					idColumn = column.h.C();
				}
			}
			else if ("parent".Equals(idKind))
			{
				if (parentColumn == null)
				{
					parentColumn = column.h.C();
				}
			}
			else if ("owner".Equals(idKind))
			{
				if (ownerColumn == null)
				{
					ownerColumn = column.h.C();
				}
			}
			else
			{
				return false;
			}
			AddFilterValue(op, column, value);
			return true;
		}

		/// <summary>
		/// Key-kind columns become equality filters; any other column fails when sR.TV holds for
		/// its other:internalname or other:xpath, or its other:operations lacks operationName.
		/// </summary>
		public override void XS(WBP assignment)
		{
			string value = assignment.L();
			xxY column = assignment.k();
			string message = dng == xYP.Update ? "The column [{0}] cannot be changed in an UPDATE to the [{1}] table." : "The column [{0}] cannot be set in an INSERT to the [{1}] table.";
			string idKind = column.KO("other:idkind");
			// An INSERT may not set the id column itself.
			if ("id".Equals(idKind) && dng == xYP.Insert)
			{
				throw WiL.n(message, new string[] { column.C(), column.e() });
			}
			if (!sR.TV(idKind))
			{
				AddIdValue(column, idKind, value);
			}
			else
			{
				if (!sR.TV(column.KO("other:internalname")))
				{
					throw WiL.n(message, new string[] { column.C(), column.e() });
				}
				string operations = column.KO("other:operations");
				if (sR.TV(operations) || !operations.Contains(operationName))
				{
					throw WiL.n(message, new string[] { column.C(), column.e() });
				}
				if (sR.TV(column.KO("other:xpath")))
				{
					throw WiL.n(message, new string[] { column.C(), column.e() });
				}
				value = Q(column.s(), value, false, timeZone);
				setValues.j(column.C().ToLower(), value);
			}
		}

		/// <summary>
		/// In an UPDATE no key column may be assigned; in an INSERT the value is stored as an
		/// equality filter, so P(column) later returns it for the URL slots just as for a WHERE
		/// key.
		/// </summary>
		private void AddIdValue(xxY column, string idKind, string value)
		{
			if (dng == xYP.Update)
			{
				throw WiL.n("The column [{0}] cannot be changed in an UPDATE to the [{1}] table.", new string[] { column.C(), column.e() });
			}
			if ("id".Equals(idKind) && idColumn == null)
			{
				idColumn = column.C();
			}
			if ("parent".Equals(idKind) && parentColumn == null)
			{
				parentColumn = column.C();
			}
			if ("owner".Equals(idKind) && ownerColumn == null)
			{
				ownerColumn = column.C();
			}
			kj columnReference = new kj();
			columnReference.Uc(column);
			columnReference.UK(Hk.yR.Column);
			kj literal = new kj();
			literal.Ui(value);
			AddFilterValue(RNN.Equal, columnReference, literal);
		}

		/// <summary>
		/// For IN, only the first list element, at full precision, enters the parallel lists while
		/// every element is stored in filterValues; IN ('a','b') on column Name, a type Q leaves
		/// unchanged, adds "name"/"a" to the lists and both values under "name".
		/// </summary>
		private void AddFilterValue(RNN op, kj column, kj value)
		{
			string name = column.h.C().ToLower();
			if (!filterValues.ContainsKey(name))
			{
				filterValues.j(name, new RCR<string>());
			}
			RCR<string> values = filterValues.Y(name);
			if (op == RNN.In)
			{
				if (value.UF().iU() > 0)
				{
					filterColumns.Add(name);
					filterColumnValues.Add(Q(column.h.s(), value.UF().tX(0), true, timeZone));
				}
				using (WMi<string> items = value.UF().T())
				{
					while (items.MoveNext())
					{
						values.Add(Q(column.h.s(), items.Current, false, timeZone));
					}
				}
			}
			else
			{
				filterColumns.Add(name);
				filterColumnValues.Add(Q(column.h.s(), value.UX(), true, timeZone));
				values.Add(Q(column.h.s(), value.UX(), false, timeZone));
			}
		}

		public override string qg()
		{
			// Must run first, so key columns with no filter still have names for P lookups and
			// error messages; only SELECT can produce a collection request.
			ResolveIdColumns();
			if (dng == xYP.Select)
			{
				return BuildSelectUrl();
			}
			if (dng == xYP.Insert)
			{
				isCollectionRequest = false;
				return BuildInsertUrl();
			}
			if (dng == xYP.Update || dng == xYP.Delete)
			{
				isCollectionRequest = false;
				return BuildChangeUrl();
			}
			return null;
		}

		private string BuildSelectUrl()
		{
			string url;
			bool fromToken = false;
			// A collection token supplies the whole URL, and every slot substitution and filter
			// parameter below is skipped.
			if (!sR.TV(collectionToken))
			{
				url = Wku.f(collectionToken, tableInfo.Q());
				fromToken = true;
			}
			else
			{
				url = Wku.P(serviceUrl, servicePath, tableInfo);
			}
			isCollectionRequest = true;
			bool idReplaced = false;
			bool subresourceReplaced = false;
			// Items in dnj whose j is RiB are re-wrapped as Expression items before ApplyPaging
			// may add Limit or Offset items.
			for (int index = 0; index < dnj.iU(); index++)
			{
				WgR item = dnj.tX(index);
				if (item.j is RiB)
				{
					dnj.w(index, new WgR(item.j, xWR.Expression));
				}
			}
			// A parent value fills {subresourceID} when the table also has an owner table, else
			// {ID}, and makes the request single-resource.
			if (!fromToken && hasParentTable)
			{
				string parentId = this.P(parentColumn);
				if (!sR.TV(parentId))
				{
					string encodedParentId = sR.TT(parentId);
					if (hasOwnerTable)
					{
						subresourceReplaced = true;
						url = url.Replace("{subresourceID}", encodedParentId);
					}
					else
					{
						idReplaced = true;
						url = url.Replace("{ID}", encodedParentId);
					}
					isCollectionRequest = false;
				}
			}
			string id = this.P(idColumn);
			if (!fromToken && !sR.TV(id))
			{
				// In "collection" change mode the id fills {subresourceID}, otherwise {ID}.
				if ("collection".Equals(changeTableMode))
				{
					url = url.Replace("{subresourceID}", sR.TT(id));
				}
				else
				{
					url = url.Replace("{ID}", sR.TT(id));
				}
				isCollectionRequest = false;
			}
			else if (!collectionOnly)
			{
				if (hasOwnerTable && !subresourceReplaced)
				{
					url = url.Replace("/{subresourceID}", "");
				}
				else if ("collection".Equals(changeTableMode))
				{
					url = url.Replace("/{subresourceID}", "");
				}
				else if (!idReplaced && !"single".Equals(changeTableMode))
				{
					url = url.Replace("/{ID}", "");
				}
			}
			// Owner-sliced and change-mode tables need an owner value; the dry-run probe writes
			// "dummy" into both slots, and a real query without it fails.
			if (!fromToken && (hasOwnerTable || !sR.TV(changeTableMode)))
			{
				string ownerId = this.P(ownerColumn);
				if (!sR.TV(ownerId))
				{
					url = url.Replace("{ID}", sR.TT(ownerId));
					if ("single".Equals(changeTableMode))
					{
						isCollectionRequest = false;
						url = url.Replace("{subresourceID}", sR.TT(ownerId));
					}
				}
				else if (dryRun)
				{
					url = url.Replace("{ID}", "dummy").Replace("{subresourceID}", "dummy");
				}
				else
				{
					throw WiL.n("The parent table ID [{0}] must be given to query the [{1}] table.", new string[] { ownerColumn, tableInfo.Q() });
				}
			}
			if (isCollectionRequest)
			{
				WHt request = new WHt(url);
				request.a("offset");
				request.a("limit");
				request.k(false);
				if (!fromToken)
				{
					// Each remaining filter value is added under the column's other:internalname,
					// so an IN list becomes repeated parameters; key and slicing-filter columns
					// are skipped.
					string[] columnNames = sR.n<string, RCR<string>>(filterValues, true);
					foreach (string columnName in columnNames)
					{
						if (columnName.Equals(idColumn) || columnName.Equals(ownerColumn))
						{
							continue;
						}
						string parameterName = base.N.AF(columnName, "other:internalname");
						if (sR.TV(parameterName))
						{
							continue;
						}
						if (sR.RY(base.N.AF(columnName, "other:slicingfilter"), false))
						{
							continue;
						}
						using (WMi<string> values = filterValues.Y(columnName).T())
						{
							while (values.MoveNext())
							{
								request.w(parameterName, values.Current);
							}
						}
					}
				}
				// ApplyPaging decides between server and local paging before AddPagingParameters
				// reads offset and endRow.
				ApplyPaging();
				AddPagingParameters(request);
				return request.ToString();
			}
			// A single-resource request never gets server paging, so ApplyPaging moves any limit
			// and offset into dnj.
			ApplyPaging();
			return url;
		}

		private string BuildInsertUrl()
		{
			if (hasParentTable)
			{
				return BuildChildUrl();
			}
			string url = Wku.P(serviceUrl, servicePath, tableInfo);
			// Owner-sliced and change-mode tables cannot take an INSERT without the owner value;
			// in "single" mode it fills both slots.
			if (hasOwnerTable || !sR.TV(changeTableMode))
			{
				string ownerId = this.P(ownerColumn.ToLower());
				if (!sR.TV(ownerId))
				{
					url = url.Replace("{ID}", sR.TT(ownerId));
					if ("single".Equals(changeTableMode))
					{
						url = url.Replace("{subresourceID}", sR.TT(ownerId));
					}
				}
				else
				{
					throw WiL.n("The column [{0}] must have a value to INSERT to the [{1}] table.", new string[] { ownerColumn, tableInfo.Q() });
				}
			}
			// The slot left over after the owner fill is emptied, and the slash before it stays.
			if (hasOwnerTable || !sR.TV(changeTableMode))
			{
				url = url.Replace("{subresourceID}", "");
			}
			else
			{
				url = url.Replace("{ID}", "");
			}
			return url;
		}

		private string BuildChangeUrl()
		{
			if (hasParentTable)
			{
				return BuildChildUrl();
			}
			string url = Wku.P(serviceUrl, servicePath, tableInfo);
			string message = dng == xYP.Update ? "The column [{0}] must have a value to UPDATE the [{1}] table." : "The column [{0}] must have a value to DELETE from the [{1}] table.";
			string id = this.P(idColumn);
			// The id is required unless the change mode is "single"; it fills {subresourceID} for
			// owner tables and "collection" mode, else {ID}.
			if (!sR.TV(id))
			{
				string encodedId = sR.TT(id);
				if (hasOwnerTable || "collection".Equals(changeTableMode))
				{
					url = url.Replace("{subresourceID}", encodedId);
				}
				else
				{
					url = url.Replace("{ID}", encodedId);
				}
			}
			else if (!"single".Equals(changeTableMode))
			{
				throw WiL.n(message, new string[] { idColumn, tableInfo.Q() });
			}
			if (hasOwnerTable || !sR.TV(changeTableMode))
			{
				string ownerId = this.P(ownerColumn);
				if (!sR.TV(ownerId))
				{
					url = url.Replace("{ID}", sR.TT(ownerId));
					if ("single".Equals(changeTableMode))
					{
						url = url.Replace("{subresourceID}", sR.TT(ownerId));
					}
				}
				else
				{
					throw WiL.n(message, new string[] { ownerColumn, tableInfo.Q() });
				}
			}
			return url;
		}

		/// <summary>
		/// Child-table writes: UPDATE and DELETE must carry an id, every operation needs the parent
		/// value, and an owner table also needs the owner value, which fills {ID}.
		/// </summary>
		private string BuildChildUrl()
		{
			string url = Wku.P(serviceUrl, servicePath, tableInfo);
			string message = null;
			switch (dng)
			{
			case xYP.Insert:
				message = "The column [{0}] must have a value to INSERT to the [{1}] table.";
				break;
			case xYP.Update:
				message = "The column [{0}] must have a value to UPDATE the [{1}] table.";
				break;
			case xYP.Delete:
				message = "The column [{0}] must have a value to DELETE from the [{1}] table.";
				break;
			}
			if (dng != xYP.Insert)
			{
				string id = this.P(idColumn);
				if (sR.TV(id))
				{
					throw WiL.n(message, new string[] { idColumn, tableInfo.Q() });
				}
			}
			string parentId = this.P(parentColumn);
			if (!sR.TV(parentId))
			{
				string encodedParentId = sR.TT(parentId);
				if (hasOwnerTable)
				{
					url = url.Replace("{subresourceID}", encodedParentId);
				}
				else
				{
					url = url.Replace("{ID}", encodedParentId);
				}
			}
			else
			{
				throw WiL.n(message, new string[] { parentColumn, tableInfo.Q() });
			}
			if (hasOwnerTable)
			{
				string ownerId = this.P(ownerColumn);
				if (!sR.TV(ownerId))
				{
					url = url.Replace("{ID}", sR.TT(ownerId));
				}
				else
				{
					throw WiL.n(message, new string[] { ownerColumn, tableInfo.Q() });
				}
			}
			return url;
		}

		/// <summary>
		/// Values sR.TV flags become "" unless the type is 16; type 6 gets a date-time with seven
		/// fraction digits when fullPrecision is set and three otherwise, type 5 a date, type 3
		/// "true" or "false", and any other type is returned unchanged.
		/// </summary>
		public static string Q(int dataType, string value, bool fullPrecision, string timeZone)
		{
			if (dataType != 16 && sR.TV(value))
			{
				value = "";
			}
			switch (dataType)
			{
			case 6:
				value = Mv.m(value, timeZone).gO(fullPrecision ? "yyyy-MM-dd'T'HH:mm:ss.fffffffZ" : "yyyy-MM-dd'T'HH:mm:ss.fffZ");
				break;
			case 5:
				value = Mv.m(value, timeZone).gO("yyyy-MM-dd");
				break;
			case 3:
				value = sR.RY(value, false) ? "true" : "false";
				break;
			}
			return value;
		}

		/// <summary>
		/// Scans the metadata in column order and keeps the first match per kind; owner columns are
		/// taken only for owner or change-mode tables, parent columns only for tables with a parent
		/// table.
		/// </summary>
		private void ResolveIdColumns()
		{
			for (int index = 0; index < base.N.P(); index++)
			{
				string name = base.N.L(index);
				string idKind = base.N.AF(index, "other:idkind");
				if (idColumn == null && "id".Equals(idKind))
				{
					idColumn = name;
				}
				if (hasOwnerTable && ownerColumn == null && "owner".Equals(idKind))
				{
					ownerColumn = name;
				}
				if (!sR.TV(changeTableMode) && ownerColumn == null && "owner".Equals(idKind))
				{
					ownerColumn = name;
				}
				if (hasParentTable && parentColumn == null && "parent".Equals(idKind))
				{
					parentColumn = name;
				}
			}
		}

		/// <summary>
		/// Casts the statement to RzP, so it is reached only from BuildSelectUrl.
		/// </summary>
		private void ApplyPaging()
		{
			RzP select = (RzP)dnf;
			bool serverPaging = a();
			if (serverPaging)
			{
				if (hasParentTable)
				{
					serverPaging = false;
				}
				else if (isCollectionRequest)
				{
					// Server paging also needs dnj to be empty; j() 20 and D() 10 give offset 20
					// and endRow 30.
					if (dnj.iU() == 0)
					{
						offset = Math.Max(select.j(), 0);
						endRow = select.D();
						if (endRow != -1)
						{
							endRow += offset;
						}
					}
					else
					{
						serverPaging = false;
					}
				}
				else
				{
					serverPaging = false;
				}
			}
			// Otherwise the statement's limit and offset go to dnj as Limit and Offset items, and
			// the window resets to all rows from 0.
			if (!serverPaging)
			{
				if (select.w() != null)
				{
					dnj.Add(new WgR(select.w(), xWR.Limit));
				}
				if (select.Y() != null)
				{
					dnj.Add(new WgR(select.Y(), xWR.Offset));
				}
				endRow = -1;
				offset = 0;
			}
		}

		/// <summary>
		/// A page token overrides the computed window, and each request asks for at most S rows;
		/// token "30|20" with S 100 sends limit 10 and offset 20.
		/// </summary>
		private void AddPagingParameters(WHt request)
		{
			if (!a())
			{
				return;
			}
			if (!sR.TV(pageToken))
			{
				string[] parts = sR.mq(pageToken, '|');
				endRow = sR.Rm(parts[0], -1);
				offset = sR.Rm(parts[1], 0);
			}
			int limit;
			if (endRow == -1)
			{
				limit = S;
			}
			else
			{
				limit = Math.Min(endRow - offset, S);
			}
			request.w("limit", limit.ToString());
			request.w("offset", offset.ToString());
		}

		/// <summary>
		/// Caps endRow at the reported total, then emits one token per S rows from offset plus
		/// start; offset 0, start 100, total 250 and S 100 give "250|100" and "250|200".
		/// </summary>
		public void D(RxH pages, int start, int total)
		{
			if (!a())
			{
				return;
			}
			if (endRow == -1)
			{
				endRow = total;
			}
			else
			{
				endRow = Math.Min(endRow, total);
			}
			for (int position = offset + start; position < endRow; position += S)
			{
				pages.gl(endRow + "|" + position);
			}
		}

		/// <summary>
		/// Rows sit under "/json/data" only in collection responses, so the repeat path gets that
		/// prefix only then.
		/// </summary>
		public string B()
		{
			string prefix = isCollectionRequest ? "/json/data" : "";
			return prefix + tableInfo.KO("other:repeatPath");
		}

		/// <summary>
		/// Returns null when sR.TV holds for other:parentRepeatPath, otherwise that path with the
		/// same collection prefix.
		/// </summary>
		public string m()
		{
			string parentRepeatPath = tableInfo.KO("other:parentRepeatPath");
			if (sR.TV(parentRepeatPath))
			{
				return null;
			}
			string prefix = isCollectionRequest ? "/json/data" : "";
			return prefix + parentRepeatPath;
		}

		/// <summary>
		/// Maps each prefixed other:xpath to its lowercased column name, for key-kind columns and
		/// columns whose other:operations contains "SELECT".
		/// </summary>
		public WMN P()
		{
			WMN paths = new WMN();
			string prefix = isCollectionRequest ? "/json/data" : "";
			for (int index = 0; index < base.N.P(); index++)
			{
				string idKind = base.N.AF(index, "other:idkind");
				string operations = base.N.AF(index, "other:operations");
				if (!sR.TV(idKind) || !sR.TV(operations) && operations.Contains("SELECT"))
				{
					string xpath = base.N.AF(index, "other:xpath");
					if (!sR.TV(xpath))
					{
						paths.k(prefix + xpath, base.N.L(index).ToLower());
					}
				}
			}
			return paths;
		}

		/// <summary>
		/// Writes each assigned value at a path built from its xpath and the repeat path length,
		/// first enforcing N.Z(name) as the maximum length when other:validateSizeOnWrite is set;
		/// aggregate columns go through writer.R, others through writer.G with a kind chosen for
		/// data type 7, 3 or any other.
		/// </summary>
		public void f(WkH writer, Fs node)
		{
			string repeatPath = tableInfo.KO("other:repeatPath");
			WMj entries = sR.RB<string, string>(setValues);
			while (entries.Mv())
			{
				string name = (string)entries.MN();
				string value = setValues.Y(name);
				int dataType = base.N.u(name);
				bool aggregate = sR.RY(base.N.AF(name, "other:aggregate"), false);
				bool validateSize = sR.RY(base.N.AF(name, "other:validateSizeOnWrite"), false);
				if (validateSize)
				{
					int maxLength = base.N.Z(name);
					if (value != null && value.Length > maxLength)
					{
						throw WiL.n("The column [{0}] has a max length of {1}, but this statement would write {2} characters to it.", new string[] { base.N.o(name), maxLength.ToString(), value.Length.ToString() });
					}
				}
				string xpath = base.N.AF(name, "other:xpath");
				RCR<object> path = WkH.T(WeA.k(xpath, repeatPath.Length));
				if (aggregate)
				{
					writer.R(node, path, value);
				}
				else
				{
					int valueKind;
					if (dataType == 7)
					{
						valueKind = Fe<Fs>.t;
					}
					else if (dataType == 3)
					{
						valueKind = Fe<Fs>.ajp;
					}
					else
					{
						valueKind = Fe<Fs>.ajo;
					}
					writer.G(node, path, valueKind, value);
				}
			}
		}

		/// <summary>
		/// Looks up the first stored value by lowercased name, giving null when sR.TV holds for the
		/// name or no value was recorded.
		/// </summary>
		public string P(string column)
		{
			if (sR.TV(column))
			{
				return null;
			}
			string key = column.ToLower();
			if (!filterValues.ContainsKey(key))
			{
				return null;
			}
			return filterValues.Y(key).tX(0);
		}

		public bool V()
		{
			return isCollectionRequest;
		}
	}
}
