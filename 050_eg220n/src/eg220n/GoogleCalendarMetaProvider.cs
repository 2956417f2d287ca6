/*
 * Backs catalog, procedure and sign-in requests for a calendar provider over the Google Calendar
 * v3 REST API. GoogleSQLTranslator tags WHERE filters on calendarid in AllCalendars and
 * AccessControlRules with a server marker, and moves client-tagged entries back when its analyzer
 * rejects an expression. GoogleTableEnumerator pages through the user's calendar list and emits
 * one table per calendar plus AllCalendars, while GoogleTableColumnEnumerator emits columns from
 * EventsInternal.rsd. GoogleProcedures sends a POST built from statement parameters and emits the
 * returned rows after an affected-row count. GoogleAuthProvider dispatches two OAuth operations to
 * their handlers.
 */
using System;
using System.Collections.Generic;

namespace eg220n {

#region GoogleSQLTranslator

internal class GoogleSQLTranslator : EEm {
	protected internal awy analyzer;
	protected internal cVG schema;
	protected internal EGR table;

	/// <summary>
	/// Resolves the select's table and schema and builds a fresh analyzer from them. An exception
	/// during lookup is swallowed and leaves the three fields as they were, which is null on first
	/// use; base.Am runs in every case.
	/// </summary>
	protected internal override EEu Am(ERR select) {
		EEu result;
		try {
			table = clS.H(ehr, ((EnZ) select).B(), true);
			schema = clS.D(ehr, ((EnZ) select).B());
			this.analyzer = new awy();
			this.analyzer.Sn(schema);
			this.analyzer.Sk(table);
		} catch (System.Exception) {
		}
		result = base.Am(select);
		return result;
	}

	/// <summary>
	/// Tags calendar-id filters before asking the analyzer whether it supports the expression, and
	/// calls RestoreFilters when it does not. With no analyzer the answer is false, and any
	/// exception also yields false.
	/// </summary>
	protected internal override bool AT(EID expression) {
		bool supported = false;
		bool result;
		try {
			bool hasAnalyzer = this.analyzer != null;
			if (hasAnalyzer) {
				this.MarkCalendarFilters(expression);
				supported = this.analyzer.Sl(expression);
				bool handled = supported;
				if (!handled) {
					this.RestoreFilters();
				}
			}
		} catch (System.Exception) {
			result = false;
			return result;
		}
		result = supported;
		return result;
	}

	/// <summary>
	/// For each analyzer entry tagged Client, an EIV comparison, or one whose right side is Eof, is
	/// replaced by that right side, and the entry is then passed to j with the Client tag. Entries
	/// with other tags are left alone.
	/// </summary>
	protected internal void RestoreFilters() {
		bZl<aSJ> iterator = this.analyzer.s().R();
		bool flag;
		try {
			while (iterator.MoveNext()) {
				aSJ entry = iterator.Current;
				flag = entry.I == EGb.Client;
				if (flag) {
					flag = entry.u is EIu;
					if (flag) {
						EIu comparison = (EIu) entry.u;
						flag = comparison is EIV || comparison.s() is Eof;
						if (flag) {
							entry.u = comparison.s();
						}
					}
					j(entry.u, EGb.Client);
				}
			}
		} finally {
			flag = iterator == null;
			if (!flag) {
				((System.IDisposable) iterator).Dispose();
			}
		}
	}

	/// <summary>
	/// Recurses through both sides of EIl nodes and into EIy wrappers. A leaf qualifies when it is
	/// an IN comparison with an Eof right side, or any EIV, and has a column on its left. If
	/// IsCalendarIdFilter accepts that column, the expression is tagged Server with -1.
	/// </summary>
	private void MarkCalendarFilters(EID expression) {
		bool matches;
		bool found = expression is EIl;
		if (found) {
			EIl logical = (EIl) expression;
			this.MarkCalendarFilters(logical.N());
			this.MarkCalendarFilters(logical.Y());
		} else {
			found = expression is EIy;
			if (found) {
				EIy wrapped = (EIy) expression;
				this.MarkCalendarFilters(wrapped.V());
			} else {
				found = expression is EIu;
				if (found) {
					EIu comparison = (EIu) expression;
					matches = comparison.j() == Enc.In && comparison.s() is Eof || expression is EIV;
					found = matches && comparison.e() is Eow;
					if (found) {
						found = this.IsCalendarIdFilter(comparison);
						if (found) {
							D(expression, new boI(boI.HX.Server, -1));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// True only when the column is calendarid and its table is tested against AllCalendars and
	/// AccessControlRules, the same two tables that GoogleCalendarDataSource relates to Calendars.
	/// That table name comes from the column's qualifier through cwn.ir, with the current table as
	/// the other argument.
	/// </summary>
	public bool IsCalendarIdFilter(EIu comparison) {
		string column = ((Eow) comparison.e()).K();
		string tableName = cwn.ir(((Eow) comparison.e()).Y(), this.table.x());
		bool result, matches;
		if (aKK.p(column, "calendarid")) {
			matches = cwn.sa(new string[] {
				"AllCalendars",
				"AccessControlRules"
			}, tableName, true);
		} else {
			matches = false;
		}
		result = matches;
		return result;
	}
}
#endregion
#region GoogleTableEnumerator

internal class GoogleTableEnumerator : awu, cVw, cZn {

	/// <summary>
	/// Holds the lower-cased names already issued. It is seeded with allcalendars so that no
	/// calendar takes that table name.
	/// </summary>
	private EDh<string> tableNames = new EDh<string>();
	/// <summary>
	/// Paging marker taken from the rows@next value of the last row, in the form
	/// resultsSoFar|pageToken. Tn clears it before each request, so a page that sets no value ends
	/// the loop.
	/// </summary>
	private string nextPage = "";
	private bool useSimpleNames;
	/// <summary>
	/// Called once per calendar row. A name already taken gets the first free numeric suffix,
	/// checked in lower case, so calendars named Work, work and Work become Work, work_1 and
	/// Work_2. Rows without a summary are skipped but still update nextPage.
	/// </summary>
	public void Tr(byX row) {
		this.nextPage = row.rm("rows@next");
		string name = this.useSimpleNames ? cwn.es(row.rm("summary")) : row.rm("summary");
		bool hasName = name != null;
		if (hasName) {
			bool exists = this.tableNames.Contains(name.ToLower());
			if (exists) {
				int suffix = 1;
				while (true) {
					exists = this.tableNames.Contains(name.ToLower() + "_" + suffix);
					if (!exists) {
						name = name + "_" + suffix;
						this.tableNames.Add(name.ToLower());
						break;
					}
					suffix++;
				}
			} else {
				this.tableNames.Add(name.ToLower());
			}
			string id = row.rm("id");
			this.AddTable(name, id, (string) null);
		}
	}

	public string Tz() {
		string result = "";
		return result;
	}

	/// <summary>
	/// Emits one table row. A per-calendar table carries its calendar id in calendarid, while
	/// AllCalendars passes null for it.
	/// </summary>
	private void AddTable(string tableName, string calendarId, string description) {
		this.X.EG().rW("*");
		this.X.Ju("BaseSchemaName", this.y.Fy());
		this.X.Ju("BaseCatalogName", this.y.Fu());
		this.X.Ju("TableName", tableName);
		this.X.Ju("Description", description);
		this.X.Ju("other:isEventsTable", "true");
		this.X.Ju("calendarid", calendarId);
		this.X.Ju("TableType", "TABLE");
		this.X.Sn();
	}

	/// <summary>
	/// Runs only when clS.Xy accepts the request. Each pass of the loop fetches one page of
	/// calendarList and lets Tr consume its rows. A marker of 50|abc gives resultsSoFar 50 and
	/// ?pageToken=abc on the next URL. AllCalendars is added once paging stops.
	/// </summary>
	public void Tn(bmV request) {
		bool allowed = clS.Xy(request);
		if (allowed) {
			this.D(request);
			this.useSimpleNames = this.y.qn("UseSimpleNames", false);
			this.S.Jz("requestType", "GET");
			this.S.Jz("repeatElementXPath", "/json/items");
			this.S.Jz("elementMapNames#", "_nextPageToken_");
			this.S.Jz("elementMapValues#", "/json/nextPageToken");
			this.tableNames.Add("AllCalendars".ToLower());
			bool more = true;
			while (more) {
				string url = "https://www.googleapis.com/calendar/v3/users/me/calendarList";
				bool hasPage = !cwn.sH(this.nextPage);
				if (hasPage) {
					string[] parts = cwn.bb(this.nextPage, "|");
					this.S.Jz("resultsSoFar", parts[0]);
					url = url + "?pageToken=" + parts[1];
				}
				this.S.Jz("url", url);
				this.nextPage = "";
				this.X.ol((cVw) new aSw(), this.S, (cZn) this);
				more = !cwn.sH(this.nextPage);
			}
			if (!more) {
				this.AddTable("AllCalendars", (string) null, "Create, update, delete, and query all calendar events in your Google Account.");
			}
		}
	}
}
#endregion
#region GoogleTableColumnEnumerator

internal class GoogleTableColumnEnumerator : awu, cVw {

	private bool isAllCalendars = false;
	private string tableName;
	private string schemaName;
	private string catalogName;

	public string Tz() {
		string result = null;
		return result;
	}

	/// <summary>
	/// The map's only key is the requested table's lower-cased name, paired with
	/// EventsInternal.rsd. LoadColumns looks it up with that same key.
	/// </summary>
	private bZR CreateSchemaMap() {
		bZR map = new bZR();
		map.U(this.tableName.ToLower(), "EventsInternal.rsd");
		bZR result = map;
		return result;
	}

	/// <summary>
	/// The table name comes from the request's tablename value. The schema and catalog names are
	/// stored once and written into every column row.
	/// </summary>
	public void Tn(bmV request) {
		this.D(request);
		this.tableName = request.dG("tablename");
		this.schemaName = this.y.Fy();
		this.catalogName = this.y.Fu();
		this.LoadColumns();
	}

	/// <summary>
	/// Only schema entries whose info:type is data or input become columns, and entries with no
	/// type are skipped. An exception while reading the schema is swallowed and stops further
	/// columns from being emitted.
	/// </summary>
	private void LoadColumns() {
		bZR map = this.CreateSchemaMap();
		string schemaFile = (string) map.j(this.tableName.ToLower());
		bool found = !cwn.sH(schemaFile);
		if (found) {
			try {
				cyR reader = new cyR(this.y, (EGn) null);
				EDh<byX> columns = reader.a(reader.M(schemaFile));
				// This must be set before AddColumn runs, because it decides the key column.
				this.isAllCalendars = cwn.@is(this.tableName, "AllCalendars");
				bZl<byX> iterator = columns.R();
				try {
					while (iterator.MoveNext()) {
						byX column = iterator.Current;
						string type = column.rm("info:type");
						bool skip = type == null || !aKK.p(type, "data") && !aKK.p(type, "input");
						if (!skip) {
							this.AddColumn(column);
						}
					}
				} finally {
					bool noIterator = iterator == null;
					if (!noIterator) {
						((System.IDisposable) iterator).Dispose();
					}
				}
			} catch (System.Exception) {
			}
		}
	}

	/// <summary>
	/// Copies one schema entry into a column row. Flag attributes pass through cwn.ip with false as
	/// the other argument, and each other:* attribute is copied under its own name.
	/// </summary>
	private void AddColumn(byX column) {
		string name = column.rm("info:name");
		this.X.Ju("ColumnName", name);
		this.X.Ju("TableName", this.tableName);
		this.X.Ju("BaseSchemaName", this.schemaName);
		this.X.Ju("BaseCatalogName", this.catalogName);
		// For AllCalendars, calendarid is reported as a key whatever info:iskey says.
		bool isKey = this.isAllCalendars && cwn.@is(name, "calendarid");
		if (isKey) {
			this.X.Ju("IsKey", "true");
		} else {
			this.X.Ju("IsKey", "" + cwn.ip(column.rm("info:iskey"), false));
		}
		this.X.Ju("IsReadOnly", "" + cwn.ip(column.rm("info:isreadonly"), false));
		this.X.Ju("IsRequired", "" + cwn.ip(column.rm("info:required"), false));
		this.X.Ju("DataTypeName", cwn.ir(column.rm("info:datatype"), "string"));
		this.X.Ju("IsPseudoColumn", "" + cwn.ip(column.rm("info:ispseudocolumn"), false));
		this.X.Ju("IsNullable", "" + cwn.ip(column.rm("info:isnullable"), false));
		this.X.Ju("Description", cwn.ir(column.rm("info:description"), ""));
		this.X.Ju("values", column.rm("info:values"));
		// ColumnSize is written only when the schema gives one.
		bool hasSize = !cwn.sH(column.rm("info:columnsize"));
		if (hasSize) {
			this.X.Ju("ColumnSize", column.rm("info:columnsize"));
		}
		string[] others = column.rA("other:*");
		foreach (string other in others) {
			this.X.Ju(other, column.rm(other));
		}
		this.X.Sn();
	}
}
#endregion
#region GoogleProcedures

internal class GoogleProcedures : awu, cVw, cZn {
	/// <summary>
	/// Rows received through Tr during the request. They are emitted only after the request
	/// finishes.
	/// </summary>
	private bZS<byX> results = new bZS<byX>();

	public string Tz() {
		string result = "";
		return result;
	}

	/// <summary>
	/// Builds the POST from the execute statement's parameters: the body comes from those
	/// parameters and the URL from the v3 base plus W.e(). repeatElementXPath falls back to /json
	/// only when no path was set.
	/// </summary>
	public void Tn(bmV request) {
		this.t(request, EqR.Execute);
		EIT<EIJ> parameters = this.g.R().Xz();
		this.x(parameters);
		this.S.Jz("postdata", this.U(this.W.Sy(parameters)));
		this.S.Jz("alldayevent", this.W.p());
		this.S.Jz("url", "https://www.googleapis.com/calendar/v3" + this.W.e());
		this.S.Jz("requesttype", "POST");
		bool hasXPath = !cwn.sH(this.S.rm("repeatElementXPath"));
		if (!hasXPath) {
			this.S.Jz("repeatElementXPath", "/json");
		}
		this.X.ol((cVw) new aSw(), this.S, (cZn) this);
		// With no rows, nothing is emitted. Otherwise the first row carries only @affectedrows, so
		// three returned rows give @affectedrows 3 followed by the three rows.
		bool empty = this.results.c() <= 0;
		if (!empty) {
			this.X.EG().rW((byX) null);
			this.X.EG().Jz("@affectedrows", "" + this.results.c());
			this.X.Sn();
			System.Collections.IEnumerator iterator = this.results.GetEnumerator();
			try {
				while (iterator.MoveNext()) {
					byX row = (byX) iterator.Current;
					this.X.EG().rP(row.SI());
					this.X.EG().rh(row.SJ());
					this.X.Sn();
				}
			} finally {
				System.IDisposable disposable = iterator as System.IDisposable;
				bool canDispose = disposable != null;
				if (canDispose) {
					disposable.Dispose();
				}
			}
		}
	}

	/// <summary>
	/// Callback for each response row; rows are only buffered here.
	/// </summary>
	public void Tr(byX row) {
		this.results.Add(row);
	}
}
#endregion
#region GoogleAuthProvider

internal class GoogleAuthProvider : awu, cVw, cZn {

	public string Tz() {
		string result = "";
		return result;
	}

	/// <summary>
	/// operation must be non-null, since Equals is called on it, and must match one of the two
	/// names exactly; any other value throws OAuthException. ahh.M receives the settings before the
	/// handler runs.
	/// </summary>
	public void Tn(bmV request) {
		this.D(request);
		string operation = request.dG("operation");
		cVw handler = null;
		bool isAccessToken = operation.Equals("googleauthGetOAuthAccessToken");
		if (isAccessToken) {
			handler = new aha();
		} else {
			bool isAuthorizationUrl = operation.Equals("googleauthGetOAuthAuthorizationURL");
			if (isAuthorizationUrl) {
				handler = new ahf();
			} else {
				throw aSS.i("OAuthException", "Unknown operation: {0}", new object[] { operation });
			}
		}
		ahh.M(this.S);
		try {
			request.ol(handler, this.S, (cZn) this);
		} catch (cXD ex) {
			// A cXD whose text contains 401 Unauthorized is replaced by a 401 error about OAuth
			// credentials. Other cXD failures are rethrown.
			bool unauthorized = ex.p().Contains("401 Unauthorized");
			if (unauthorized) {
				throw aSS.i("401", "Authorization process failed. Please check for missing or invalid OAuth credentials.", new object[0]);
			}
			throw ex;
		}
	}

	/// <summary>
	/// Each row from the handler goes through ahh.e and is then emitted.
	/// </summary>
	public void Tr(byX row) {
		ahh.e(row);
		this.X.Sn();
	}
}
#endregion
}
