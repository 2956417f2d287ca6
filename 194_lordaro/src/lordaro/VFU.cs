/*
 * Runs one SQL statement against spreadsheet workbooks reached through drive and site URLs, and
 * keeps that statement's state in fields shared by its methods. U must run first: it stores the
 * context, the connection and the query, builds the settings copy y, and calls x, which checks the
 * statement type, resolves table columns and any cell range, and prepares the VfI helper S. Writes
 * turn column values into cell rows (C, QY, Qv) and then into a JSON values body (s, O,
 * RowToJson). Reads map each returned cell vector back onto named columns (r). Requests are signed
 * with per-tenant access tokens that are cached in the context and renewed when they expire (p,
 * RequestToken).
 */
using System;
using System.Collections.Generic;
namespace lordaro
{
	internal class VfU
	{
		/// <summary>
		/// Per-statement copy of the context's settings, built in U; W, l, e and
		/// BuildClientAssertion read their properties from it.
		/// </summary>
		protected internal VId y;
		/// <summary>
		/// Context saved by U; it creates new VId objects and holds the token caches used by p.
		/// </summary>
		protected internal VAz dyr;
		/// <summary>
		/// Query taken from the context's "query" entry; a null value makes x skip all table setup.
		/// </summary>
		protected internal Uzg dys;
		protected internal AVT f;
		protected internal VfI S;
		/// <summary>
		/// Table name as set by v, without any "#range" or "!range" suffix that held a valid range.
		/// </summary>
		protected internal string K;
		protected internal int dyz;
		protected internal int g;
		protected internal string dza;
		/// <summary>
		/// Copied from the TypeDetectionScheme setting in U.
		/// </summary>
		protected internal string i;
		protected internal string dzc;
		/// <summary>
		/// Set only when ShowSharedDocuments is on and the connection is not app-only (dzh).
		/// </summary>
		protected internal bool dze;
		/// <summary>
		/// Can be true only when dze is true.
		/// </summary>
		protected internal bool H;
		/// <summary>
		/// Lower-cased table name of the query, or "" when there is no query or table.
		/// </summary>
		protected internal string dzi;
		/// <summary>
		/// Statement kind read by x; k() uses it to decide where the row id comes from.
		/// </summary>
		ANT statementType;
		/// <summary>
		/// Path suffix for listing workbooks: a search for ".xls" when UseSearchAPI is true,
		/// otherwise the root's children.
		/// </summary>
		protected internal string X;
		/// <summary>
		/// Asks for the worksheet's used-range address and returns U() of that range, or 100 when
		/// U() is zero or less. The request copies the source settings and gets a token through Q
		/// for table f.
		/// </summary>
		protected internal int p(VAz context, VId source, string driveUrl, string worksheetPath)
		{
			VId request = context.VX();
			dN.nZ(source, request, false);
			request.JT("pushprefix", "excel");
			request.JT("url", driveUrl + worksheetPath + "/usedRange/address");
			request.BR("repeatelementxpath", "/json", 0);
			request.JT("requestType", "GET");
			this.Q(request, this.f);
			// Expects at least one returned row; the address is read from the first row's
			// excel:value.
			VId[] rows = context.Jm(new Vpe(), request);
			string address = rows[0].of("excel:value");
			// Only the last piece is parsed, so a sheet-qualified address and a bare range are
			// read the same way.
			string[] parts = dN.Ue(address, "!");
			string rangeText = parts[parts.Length - 1];
			int count = 100;
			VpT range = new VpT(rangeText);
			int result;
			bool isEmpty = range.U() <= 0;
			if (!isEmpty)
			{
				count = range.U();
			}
			result = count;
			return result;
		}
		/// <summary>
		/// Builds a new set of lower-cased table names on each call; x checks the query's table
		/// name against it and skips worksheet-specific setup for these names.
		/// </summary>
		protected internal static VgJ M()
		{
			VgJ tables = new VgJ();
			tables.s("workbooks", true);
			tables.s("shareddocuments", true);
			tables.s("worksheets", true);
			tables.s("drives", true);
			tables.s("sharepointsites", true);
			VgJ result = tables;
			return result;
		}
		/// <summary>
		/// Maps a value render option to the JSON property that holds cell data: formattedvalue
		/// gives "text", formula gives "formulas", and unformattedvalue or anything else gives
		/// "values".
		/// </summary>
		protected internal static string t(string renderOption)
		{
			string result;
			bool other = !dN.Md(renderOption, "formattedvalue");
			if (!other)
			{
				result = "text";
			}
			else
			{
				other = !dN.Md(renderOption, "unformattedvalue");
				if (!other)
				{
					result = "values";
				}
				else
				{
					other = !dN.Md(renderOption, "formula");
					if (!other)
					{
						result = "formulas";
					}
					else
					{
						result = "values";
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Reads the Header setting from y, with true passed as the fallback value.
		/// </summary>
		protected internal bool W()
		{
			bool hasHeader = dN.Me(this.y.of("Header"), true);
			return hasHeader;
		}
		/// <summary>
		/// Turns the ValueInputOption setting into "USER_ENTERED" or "RAW". Any other value, null
		/// included, throws a 500 error. FormatCellValue calls this for every non-empty cell, so a
		/// bad setting fails on the first such cell.
		/// </summary>
		protected internal string l()
		{
			string option = this.y.of("ValueInputOption");
			string result;
			bool other = !dN.Md(option, "UserEntered");
			if (!other)
			{
				result = "USER_ENTERED";
			}
			else
			{
				other = !dN.Md(option, "Raw");
				if (!other)
				{
					result = "RAW";
				}
				else
				{
					string code = "500";
					string message = "Invalid [{0}] property value";
					object[] args = new object[]
					{
						"ValueInputOption"
					};
					throw VpI.t(code, message, args);
				}
			}
			return result;
		}
		/// <summary>
		/// Sets up per-statement state. The order matters: dyr, G and dys must be set before x runs
		/// at the end, because x reads them. dzh (app-only) must be set before dze, which depends
		/// on it.
		/// </summary>
		protected internal void U(VAz context)
		{
			this.dyr = context;
			// The connection entry must be a JS; any other type makes the cast throw.
			this.G = (JS)context.cV("connection");
			this.dys = (Uzg)context.cV("query");
			bool useSearch;
			bool noTable = this.dys == null || this.dys.h() == null;
			if (noTable)
			{
				this.dzi = "";
			}
			else
			{
				this.dzi = this.dys.h().a().ToLower();
			}
			this.y = this.dyr.VX();
			dN.nZ(this.dyr.VR(), this.y, false);
			dN.X(this.y, VpU.y, VpU.W, VpU.G, VpU.E, "EQUALS", null, null, "json");
			VfN.I(this.dyr, this.y);
			this.i = this.y.of("TypeDetectionScheme");
			this.dyx = dN.Me(this.y.of("AllowFormula"), true);
			useSearch = dN.Me(this.G.BB("UseSearchAPI"), true);
			// For example, with UseSearchAPI true this becomes "/root/search(q='.xls')".
			this.X = "/root/" + (useSearch ? "search(q='.xls')" : "children");
			this.dzc = this.G.BB("ValueRenderOption");
			this.dzh = VmH.I(this.G);
			this.dze = (this.G.Rf("ShowSharedDocuments", false) && !this.dzh);
			this.H = (this.dze && this.G.Rf("ShowExternalSharedDocuments", false));
			this.dzf = this.x();
			// True when any of Drive, SharepointURL or user is set, or when the connection is
			// app-only.
			this.dzg = (!dN.mo(this.y.of("Drive")) || !dN.mo(this.y.of("SharepointURL")) || !dN.mo(this.y.of("user")) || this.dzh);
		}
		/// <summary>
		/// Prepares the statement and returns true only when there is no query or dys.b() is true.
		/// Otherwise it accepts only types K, c, E and a, and throws for any other type. It
		/// resolves columns into B and sets up S. For names other than the system names from M, it
		/// also parses the table name, loads table f and reads sheet and workbook ids, the header
		/// index and the page size.
		/// </summary>
		protected internal bool x()
		{
			bool result;
			bool skip = this.dys == null || this.dys.b();
			if (!skip)
			{
				this.statementType = this.dys.C();
				skip = (this.statementType != ANT.K && this.statementType != ANT.c && this.statementType != ANT.E && this.statementType != ANT.a);
				if (!skip)
				{
					// B is resolved before the system-name check, so system names also get their
					// columns.
					this.B = Jf.Y(this.dyr, this.dys.h().SG().N(), this.dys.h().SG().U(), this.dys.h().a());
					skip = VfU.M().ContainsKey(this.dys.h().a().ToLower());
					if (!skip)
					{
						// v runs before d, so a range in the table name is already in A when d
						// checks a defined table's own range.
						this.v(this.dys.h().a());
						this.f = Jf.e(this.dyr, this.K, true);
						this.d(this.f);
						this.dyu = this.f.yH("other:sheetid");
						this.dyv = this.f.yH("other:workbookid");
						this.dyw = dN.Me(this.y.of("Header"), true);
						// Header row index taken from the Id column's metadata, with 0 as the
						// fallback.
						this.dyy = dN.Mr(Jf.C("Id", this.B).yH("other:headerindex"), 0);
						// PageSize falls back to 1000, and -1 is also turned into 1000.
						this.dzb = dN.Mr(this.G.BB("PageSize"), 1000);
						skip = (this.dzb == -1);
						if (skip)
						{
							this.dzb = 1000;
						}
					}
					this.S = new VfI(this.dys.h(), this.B);
					// Gives S the parsed name K, with the query's raw table name passed as the
					// fallback.
					this.S.qP(dN.Mc(this.K, this.dys.h().a()));
					this.S.h(this.statementType);
					this.S.qc(this.G.Rf("supportenhancedsql", true));
					this.S.AT();
				}
				else
				{
					throw VpI.t("Invalid Statement", "'{0}' statement is not supported.", new object[0]);
				}
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Builds the drive base URL. The first non-empty source wins: user, then the driveId
		/// argument, then the table's other:driveid, then Drive, then SharepointURL, then the
		/// app-only form, and otherwise "me/drive". For example, user "u1" gives VfN.g +
		/// "users/u1/drive".
		/// </summary>
		public static string O(string driveId, JS connection, AVT table)
		{
			string url = VfN.g;
			string user = connection.BB("user");
			string tableDriveId = (table != null) ? table.yH("other:driveid") : null;
			string drive = connection.BB("Drive");
			string sharepointUrl = connection.BB("SharepointURL");
			Yp siteUri;
			string host;
			string sitePath;
			string clientId;
			string result;
			bool empty = dN.mo(user);
			if (!empty)
			{
				url = url + "users/" + user + "/drive";
			}
			else
			{
				empty = dN.mo(driveId);
				if (!empty)
				{
					url = url + "drives/" + driveId;
				}
				else
				{
					empty = dN.mo(tableDriveId);
					if (!empty)
					{
						url = url + "drives/" + tableDriveId;
					}
					else
					{
						empty = dN.mo(drive);
						if (!empty)
						{
							url = url + "drives/" + drive;
						}
						else
						{
							empty = dN.mo(sharepointUrl);
							if (!empty)
							{
								siteUri = VfU.a(sharepointUrl);
								host = siteUri.g();
								sitePath = dN.mu(dN.TY(siteUri.M(), '/'));
								// A site with host h and path p gives "sites/h:/p:/drive"; with an
								// empty path it gives "sites/h/drive".
								url = url + "sites/" + (dN.mo(sitePath) ? host : (host + ":/" + sitePath + ":")) + "/drive";
							}
							else
							{
								empty = !VmH.I(connection);
								if (!empty)
								{
									clientId = connection.BB("oauthclientid");
									url += (dN.mo(clientId) ? "drive" : (connection.BB("OAuthClientId") + "/drive"));
								}
								else
								{
									url += "me/drive";
								}
							}
						}
					}
				}
			}
			result = url;
			return result;
		}
		/// <summary>
		/// Applies O with this statement's connection G and table f.
		/// </summary>
		protected internal string M(string driveId)
		{
			string url = VfU.O(driveId, this.G, this.f);
			return url;
		}
		/// <summary>
		/// Runs a query on a temporary connection. Its connection string joins every property of
		/// the given connection with the override names; an override value replaces the
		/// connection's value for the same name. DriverConfigOnly=true is added to the caller's
		/// overrides map itself. Any failure is rethrown as gO carrying the error text from XE. The
		/// temporary connection is closed in finally whenever s() reports it open.
		/// </summary>
		public static VId[] l(JS connection, AKV<string, string> overrides, string query)
		{
			JS tempConnection = null;
			VId[] rows;
			try
			{
				overrides.g("DriverConfigOnly", dN.mS(true));
				VSg builder = new VSg();
				USz<string> names = connection.BL();
				// Override names are added to the list so that properties missing from the
				// connection still reach the connection string.
				dN.TM(names, dN.RP(overrides));
				Vgm<string> enumerator = names.U();
				try
				{
					while (enumerator.MoveNext())
					{
						string name = enumerator.Current;
						string value = connection.BB(name);
						string finalValue = dN.Mc(overrides.d(name), value);
						builder.oo(name).oo("=").oo(finalValue).oo(";");
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				tempConnection = (JS)JJ.I().Rc("", builder.ToString());
				rows = VQl.x(query, tempConnection);
			}
			catch (Exception ex)
			{
				throw new gO("", dN.XE(ex));
			}
			finally
			{
				bool isOpen = tempConnection != null && tempConnection.s();
				if (isOpen)
				{
					tempConnection.XP();
				}
			}
			VId[] result = rows;
			return result;
		}
		/// <summary>
		/// Builds the list-items URL for a site list, with DriveItem expanded and at most 900 items
		/// per page.
		/// </summary>
		protected internal static string N(string siteId, string listId)
		{
			string url = VfN.g + "sites/" + siteId + "/lists/" + listId + "/items?expand=DriveItem&$top=900";
			return url;
		}
		/// <summary>
		/// True only for an app-only connection that also has SharepointURL set.
		/// </summary>
		protected internal static bool F(JS connection)
		{
			bool appOnly = VmH.I(connection);
			bool hasSite = !dN.mo(connection.BB("SharepointURL"));
			bool result = appOnly && hasSite;
			return result;
		}
		/// <summary>
		/// Parses the SharePoint URL after passing it through UZ with '/'. A parse error is
		/// rethrown under the SharepointURL code. Only the https and http schemes are accepted; the
		/// scheme check is given true as its case flag.
		/// </summary>
		public static Yp a(string url)
		{
			url = dN.UZ(url, '/');
			Yp uri;
			try
			{
				uri = new Yp(url);
			}
			catch (Exception ex)
			{
				string code = "SharepointURL";
				string message = "Error parsing SharePoint URL: {0}";
				object[] args = new object[]
				{
					dN.XE(ex)
				};
				throw VpI.t(code, message, args);
			}
			string scheme = uri.Y();
			string[] schemes = new string[]
			{
				"https",
				"http"
			};
			bool invalid = !dN.LD(schemes, scheme, true);
			if (invalid)
			{
				throw VpI.t("SharepointURL", "Error parsing SharePoint URL: invalid protocol prefix detected at beginning of SharePointURL property. Please specify 'http://' or 'https://'.", new object[0]);
			}
			Yp result = uri;
			return result;
		}
		/// <summary>
		/// For a user-defined table, sets dzd and takes its other:range into A. It throws when A
		/// already holds a range parsed from the table name, because the two ranges cannot be
		/// combined.
		/// </summary>
		protected internal void d(AVT table)
		{
			bool notUserDefined = !dN.Me(table.yH("other:isuserdefine"), false);
			if (!notUserDefined)
			{
				this.dzd = true;
				bool noRange = dN.mo(table.yH("other:range"));
				if (!noRange)
				{
					bool hasRange = (this.A != null);
					if (hasRange)
					{
						throw VpI.t("500", "Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range", new object[0]);
					}
					this.A = new VpT(table.yH("other:range"));
				}
			}
		}
		/// <summary>
		/// Makes a column name unique. names maps each lower-cased name to how many times it has
		/// been repeated. For example, "Col" comes back unchanged and stores col→0. A second "col"
		/// comes back as "col1" and stores col→1 and col1→0. A third comes back as "col2".
		/// </summary>
		protected internal string t(string name, VgJ names, bool normalize)
		{
			string key;
			int count;
			string result;
			bool flag = !normalize;
			if (!flag)
			{
				name = dN.mZ(name);
			}
			key = name.ToLower();
			flag = names.ContainsKey(key);
			if (flag)
			{
				// The stored value is cast to int, so every entry in names must hold an int.
				count = (int)names.oo(key) + 1;
				name = name + count;
				names.s(key, count);
			}
			names.s(name.ToLower(), 0);
			result = name;
			return result;
		}
		/// <summary>
		/// Parses the TableName setting through v.
		/// </summary>
		protected internal void e()
		{
			this.v(this.y.of("TableName"));
		}
		/// <summary>
		/// Splits a trailing range off the table name, trying '#' before '!'. For example,
		/// "Sheet1!A1:C10" sets A to A1:C10, K to "Sheet1" and dzd to true. "Sheet1!A1" has no ':'
		/// and leaves K as the full name and A unchanged.
		/// </summary>
		protected internal void v(string tableName)
		{
			this.K = tableName;
			bool found = tableName.Contains("#");
			string separator;
			if (found)
			{
				separator = "#";
			}
			else
			{
				found = tableName.Contains("!");
				if (!found)
				{
					return;
				}
				separator = "!";
			}
			try
			{
				string rangeText = VSV.l(this.K, this.K.LastIndexOf(separator) + 1, this.K.Length);
				found = rangeText.Contains(":");
				if (!found)
				{
					return;
				}
				this.A = new VpT(rangeText);
				// K is shortened only after the range parses, so when parsing fails K keeps the
				// full name and A is reset to null.
				this.K = VSV.l(this.K, 0, this.K.LastIndexOf(separator));
				this.dzd = true;
			}
			catch (Exception)
			{
				this.A = null;
			}
		}
		/// <summary>
		/// Builds the write body {"values":[[...]]} for the row with the given id, taking cell
		/// values from S through C. When the row id and the start column are both non-negative, it
		/// also stores the row's address in E, or "" when there is no address.
		/// </summary>
		protected internal string s(int id)
		{
			VfU.QY row = this.k(id);
			string address;
			VSg builder = new VSg();
			VSg values = this.RowToJson(row);
			AKS<int, VfU.QY> rows;
			VfU.QR rowSet;
			string json;
			bool invalid = row.p() < 0 || row.W() < 0;
			if (!invalid)
			{
				rows = new AKO<int, VfU.QY>();
				rows.wL(row.p(), row);
				rowSet = new VfU.QR(rows);
				address = rowSet.O().d();
				this.E = dN.mo(address) ? "" : address;
			}
			builder.oo("{");
			builder.oo(dN.Ur("values", true)).oo(":");
			// RowToJson already returns a bracketed array, so this extra pair makes the values a
			// list of rows.
			builder.oo("[").oo(values.ToString()).oo("]");
			builder.oo("}");
			json = builder.ToString();
			return json;
		}
		/// <summary>
		/// Joins the row's cell JSON with commas and wraps the result in brackets. Only the cells
		/// in the row are written, so column gaps are not filled.
		/// </summary>
		private VSg RowToJson(VfU.QY row)
		{
			VSg builder = new VSg();
			VgH<VfU.Qv> cells = row.M();
			int index = 0;
			while (index < cells.g())
			{
				// Checking the builder's length works here because "[" is inserted at position 0
				// only after the loop ends.
				builder.oo(builder.M() > 0 ? "," : "");
				builder.oo(this.CellToJson(cells.b(index)));
				index++;
			}
			VSg result = builder.HR(0, "[").oo("]");
			return result;
		}
		/// <summary>
		/// Returns a row of nulls from start to end inclusive; for example, 2..4 gives
		/// [null,null,null], and end &lt; start gives [].
		/// </summary>
		private VSg EmptyRowJson(int start, int end)
		{
			VSg builder = new VSg();
			int index = start;
			while (index <= end)
			{
				builder.oo((index == start) ? "" : ",").oo("null");
				index++;
			}
			VSg result = builder.HR(0, "[").oo("]");
			return result;
		}
		private string CellToJson(VfU.Qv cell)
		{
			string json = this.FormatCellValue(cell.X.e(), cell.f);
			return json;
		}
		/// <summary>
		/// Formats one cell value as JSON. Null becomes null and "" becomes "". Under RAW every
		/// value is quoted. Under USER_ENTERED, types 12, 11, 7, 8, 15, 10 and 14 are written
		/// unquoted as given, type 3 becomes true or false, and all other values are quoted.
		/// </summary>
		private string FormatCellValue(int dataType, string value)
		{
			string result;
			bool flag = value == null;
			if (flag)
			{
				result = "null";
			}
			else
			{
				flag = value.Equals("");
				if (flag)
				{
					result = "\"\"";
				}
				else
				{
					flag = !this.l().Equals("USER_ENTERED");
					if (flag)
					{
						result = dN.Ur(value, true);
					}
					else
					{
						flag = (dataType == 12 || dataType == 11 || dataType == 7 || dataType == 8 || dataType == 15 || dataType == 10 || dataType == 14);
						if (flag)
						{
							result = value;
						}
						else
						{
							flag = (dataType == 3);
							if (flag)
							{
								result = (dN.Me(value, false) ? "true" : "false");
							}
							else
							{
								result = dN.Ur(value, true);
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Finds the target row id. For types E and K, it takes the first key in dyt that equals
		/// "id" when lower-cased and parses its value. For type a, it checks the query's columns
		/// named id, and an id that fails to convert is skipped. It returns -1 when no id is found.
		/// </summary>
		protected internal int k()
		{
			bool other = this.statementType != ANT.E && !(this.statementType == ANT.K);
			if (!other)
			{
				VgR keys = this.dyt.g();
				while (keys.qL())
				{
					string key = (string)keys.qf();
					bool isId = key.ToLower().Equals("id");
					if (isId)
					{
						return dN.mR(((VJO)this.dyt.oo(key)).e());
					}
				}
			}
			else
			{
				other = !(this.dys.C() == ANT.a);
				if (!other)
				{
					UfA<UmQ> columns = this.dys.vh().SJ();
					UfW<UmQ> enumerator = columns.g();
					try
					{
						while (enumerator.MoveNext())
						{
							UmQ column = enumerator.Current;
							bool isId = column.g().ToLower().Equals("id");
							if (isId)
							{
								try
								{
									return column.b().h(-1);
								}
								catch (Exception)
								{
								}
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Builds the row for id with no statement and no parameters.
		/// </summary>
		protected internal VfU.QY k(int id)
		{
			VfU.QY row = this.C(null, null, id);
			return row;
		}
		/// <summary>
		/// Builds a row from the values S collects, walking B's columns in order and skipping Id.
		/// Each used value is removed from the map, and the loop stops once the map is empty.
		/// Columns before that point that have no value still get a cell with a null value.
		/// </summary>
		protected internal VfU.QY C(Bd statement, BO parameters, int id)
		{
			bool hasValues = false;
			VgH<VfU.Qv> cells = new VgH<VfU.Qv>();
			// With both a statement and parameters, an "Id" parameter overrides the id argument;
			// an unparseable value gives -1.
			int rowId = (parameters != null && statement != null && parameters.XA("Id") > -1) ? dN.Mr(parameters.XT(parameters.XA("Id")), -1) : id;
			this.S.AD();
			VgJ values = this.S.N();
			AUf[] columns = this.B.g();
			for (int columnNumber = 0; columnNumber < columns.Length; columnNumber++)
			{
				AUf column = columns[columnNumber];
				bool flag = values.s() == 0;
				if (flag)
				{
					break;
				}
				string value;
				value = null;
				string columnName = column.I().ToUpper();
				int parameterIndex = this.FindParameterIndex(statement, columnName);
				flag = VSV.a(columnName, "Id");
				if (!flag)
				{
					int columnIndex;
					flag = this.W();
					if (flag)
					{
						// With a header, the column's stored index is used, with 1 as the
						// fallback, and shifted by the range's N(); for example, index 2 with N()
						// = 3 gives 4.
						columnIndex = dN.Mr(column.yH("other:ColumnIndex"), 1);
						flag = (this.A != null);
						if (flag)
						{
							columnIndex += this.A.N() - 1;
						}
					}
					else
					{
						// Without a header, the index comes from the column's name through VpT.h,
						// minus one.
						columnIndex = VpT.h(columnName) - 1;
					}
					flag = values.ContainsKey(columnName);
					if (flag)
					{
						value = ((statement != null && parameters != null && parameterIndex > -1) ? parameters.XT(parameterIndex) : ((string)values.oo(columnName)));
						values.Remove(columnName);
						hasValues = true;
					}
					cells.Add(new VfU.Qv(columnIndex, value, column));
				}
			}
			// Without a statement and parameters, a row id of 0 or less falls back to dyy + 1; for
			// example, header index 1 gives row 2. With them, the cells are dropped when no value
			// matched.
			VfU.QY result = (parameters != null && statement != null) ? new VfU.QY(rowId, hasValues ? cells : new VgH<VfU.Qv>()) : new VfU.QY((rowId > 0) ? rowId : (this.dyy + 1), cells);
			return result;
		}
		/// <summary>
		/// Returns the first position in statement.e whose name matches by Md, or -1 when nothing
		/// matches or there is no statement.
		/// </summary>
		int FindParameterIndex(Bd statement, string name)
		{
			int found = -1;
			bool flag = statement == null;
			int result;
			if (flag)
			{
				result = found;
			}
			else
			{
				int index = 0;
				while (index < statement.e.Length)
				{
					flag = !dN.Md(statement.e[index], name);
					if (!flag)
					{
						found = index;
						break;
					}
					index++;
				}
				result = found;
			}
			return result;
		}
		/// <summary>
		/// Checks a target row id. Zero or less always throws. With a range, the lower limit is
		/// A.W(), plus dyy when there is a header; for example, A.W()=5 and dyy=1 reject any id
		/// below 6. Without a range and with a header, any id below dyy is rejected; for example,
		/// dyy=3 rejects 1 and 2 and the message reports "greater than 2".
		/// </summary>
		protected internal void h(int id)
		{
			int min;
			int max;
			bool flag = id <= 0;
			object[] args;
			if (flag)
			{
				string code = "500";
				string message = "[{0}] parameter must be an integer greater than 0";
				args = new object[]
				{
					"ID"
				};
				throw VpI.t(code, message, args);
			}
			flag = (this.A != null);
			if (flag)
			{
				min = this.A.W();
				max = this.A.e();
				flag = this.W();
				if (flag)
				{
					min = this.dyy + min;
				}
				flag = (id < min);
				if (flag)
				{
					string code = "500";
					string message = "ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}";
					args = new object[]
					{
						min,
						max
					};
					throw VpI.t(code, message, args);
				}
			}
			else
			{
				flag = this.W();
				if (flag)
				{
					flag = (id < this.dyy);
					if (flag)
					{
						string code = "500";
						string message = "ID out of range. ID must be an integer greater than {0}";
						args = new object[]
						{
							this.dyy - 1
						};
						throw VpI.t(code, message, args);
					}
				}
			}
		}
		/// <summary>
		/// Same check as k, with no extra error texts.
		/// </summary>
		public static bool v(string message, int status, VId config)
		{
			bool ignore = VfU.k(message, status, config, null);
			return ignore;
		}
		/// <summary>
		/// Decides whether an error can be ignored. IgnoreWorksheetsErrors must be on (true when
		/// not set), and either the status must be 501 or 403, or the message must contain one of
		/// the listed texts or one of extraErrors, compared with the case flag set. For example,
		/// status 500 with "Gateway Timeout" in the message counts as a match.
		/// </summary>
		public static bool k(string message, int status, VId config, string[] extraErrors)
		{
			bool ignoreErrors = dN.Me(config.of("IgnoreWorksheetsErrors"), true);
			bool matches = (status == 501 || status == 403 || dN.LT(message, "workbook cannot be opened", true) || dN.LT(message, "gateway timeout", true) || dN.LT(message, "service unavailable", true) || dN.LT(message, "OpenWorkbookTooLarge", true) || dN.LT(message, "FileCorruptTryRepair", true) || dN.LT(message, "UnknownError", true) || dN.LT(message, "[accessDenied] There has been an error authenticating the request", true));
			bool checkExtra = !matches && extraErrors != null && extraErrors.Length != 0;
			if (checkExtra)
			{
				for (int index = 0; index < extraErrors.Length; index++)
				{
					matches = dN.LT(message, extraErrors[index], true);
					checkExtra = matches;
					if (checkExtra)
					{
						break;
					}
				}
			}
			bool result = ignoreErrors && matches;
			return result;
		}
		/// <summary>
		/// Removes non-workbook items from the list in place. It walks backwards so that removing
		/// an index does not shift items not yet visited.
		/// </summary>
		internal void C(USz<VId> items, bool remote)
		{
			VId item;
			for (int index = items.Hw() - 1; index >= 0; index--)
			{
				item = items.JP(index);
				bool notWorkbook = this.l(item, remote);
				if (notWorkbook)
				{
					items.k(index);
				}
			}
		}
		/// <summary>
		/// True when the item has no mimetype under the chosen key, or when its name ends with
		/// neither .xlsx nor .xlsm in any case. The name must be present whenever the mimetype is,
		/// because it is lower-cased without a null check.
		/// </summary>
		internal bool l(VId item, bool remote)
		{
			string mimeKey = remote ? "remoteItem_file_mimetype" : "file_mimetype";
			bool result = item.of(mimeKey) == null || (!item.of("name").ToLower().EndsWith(".xlsx") && !item.of("name").ToLower().EndsWith(".xlsm"));
			return result;
		}
		/// <summary>
		/// Builds a list of JSON rows covering the set's rows from N() to U(). A row number with no
		/// entry becomes a row of nulls spanning columns W() to e(); for example, rows 2 and 4
		/// present give a null row for 3.
		/// </summary>
		protected internal string O(VfU.QR rows)
		{
			VSg builder = new VSg();
			AKS<int, VfU.QY> rowMap = rows.l();
			for (int rowIndex = rows.O().N(); rowIndex <= rows.O().U(); rowIndex++)
			{
				bool flag = builder.M() > 0;
				if (flag)
				{
					builder.oo(",");
				}
				flag = !rowMap.ContainsKey(rowIndex);
				if (flag)
				{
					builder.oo(this.EmptyRowJson(rows.O().W(), rows.O().e()));
				}
				else
				{
					builder.oo(this.RowToJson(rowMap.EJ(rowIndex)));
				}
			}
			string result = builder.HR(0, "[").oo("]").ToString();
			return result;
		}
		/// <summary>
		/// Turns a write response into a result row: it copies the id and the message, and Success
		/// is "True" only when the message is empty.
		/// </summary>
		protected internal VId j(VId response)
		{
			VId result = this.dyr.VX();
			result.oB(true);
			result.JT("id", response.of("id"));
			string message = response.of("message");
			result.JT("ErrorMessage", message);
			result.JT("Success", dN.mo(message) ? "True" : "False");
			VId row = result;
			return row;
		}
		/// <summary>
		/// True when every "excel:_" value in the row is empty, and also when the row has none.
		/// </summary>
		protected internal bool C(VId row)
		{
			int count = row.oL("excel:_");
			int index = 0;
			while (index < count)
			{
				string cell = row.Ju("excel:_", index);
				bool isEmpty = dN.mo(cell);
				if (!isEmpty)
				{
					bool result = false;
					return result;
				}
				index++;
			}
			return true;
		}
		/// <summary>
		/// Sets y up for reading values. The repeat path ends in the render option's property; for
		/// example, ValueRenderOption formula gives "/json/formulas[i]".
		/// </summary>
		protected internal void F()
		{
			this.y.JT("useIndexParentNodes", "true");
			this.y.JT("repeatelementxpath", "/json");
			this.y.JT("repeatelementxpath", "/json/" + VfU.t(this.dzc) + "[i]");
			this.y.JT("pushprefix", "excel");
			this.y.JT("requesttype", "GET");
			this.y.JT("usevectoritem", "true");
		}
		/// <summary>
		/// Copies cell values from the row's "excel:_" vector into named column fields, and returns
		/// false when the row should be dropped. Only columns with a non-negative numeric
		/// other:ColumnIndex are read. Values are formatted and converted, and empty ones are left
		/// unset.
		/// </summary>
		protected internal bool r(VId row, int index, int id, int offset)
		{
			bool allEmpty = true;
			bool result = true;
			bool flag;
			if (this.dyw)
			{
				int columnNumber = 0;
				while (columnNumber < this.B.g())
				{
					AUf column = this.B.d(columnNumber);
					string indexText = column.yH("other:ColumnIndex");
					flag = (dN.Xi(indexText) && dN.mR(indexText) > -1);
					if (flag)
					{
						string value = row.Ju("excel:_", dN.mR(indexText));
						value = this.FormatReadValue(column, value);
						flag = dN.mo(value);
						if (!flag)
						{
							value = this.ConvertReadValue(column, value);
							row.JT(column.I(), value);
							allEmpty = false;
						}
					}
					columnNumber++;
				}
				// With a header, the id is the given id when positive, otherwise index + offset;
				// for example, index 3 and offset 2 give Id "5".
				int rowId = (id > 0) ? id : (index + offset);
				row.JT("Id", dN.mE(rowId));
				result = !allEmpty;
			}
			else
			{
				int columnNumber = 0;
				while (columnNumber < this.B.g())
				{
					AUf column = this.B.d(columnNumber);
					string indexText = column.yH("other:ColumnIndex");
					flag = (dN.Xi(indexText) && dN.mR(indexText) > -1);
					if (flag)
					{
						string value = row.Ju("excel:_", dN.mR(indexText));
						value = this.FormatReadValue(column, value);
						flag = dN.mo(value);
						if (!flag)
						{
							value = this.ConvertReadValue(column, value);
							row.JT(column.I(), value);
							allEmpty = false;
						}
					}
					else
					{
						// Without a header, columns with no usable index are set to null, not
						// skipped.
						row.JT(column.I(), null);
					}
					columnNumber++;
				}
				flag = allEmpty;
				if (!flag)
				{
					// Without a header, a row at or past offset uses its own index as Id. Before
					// offset, a positive id is used when dzd is false. When dzd is true, index - 1
					// + offset is used. In any other case the row is dropped.
					flag = (index < offset);
					if (!flag)
					{
						row.JT("Id", index + "");
					}
					else
					{
						flag = (id <= 0 || this.dzd);
						if (!flag)
						{
							row.JT("Id", id + "");
						}
						else
						{
							flag = this.dzd;
							if (flag)
							{
								row.JT("Id", (index - 1 + offset) + "");
							}
							else
							{
								result = false;
							}
						}
					}
				}
				else
				{
					result = false;
				}
			}
			bool keep = result;
			return keep;
		}
		/// <summary>
		/// Types 6, 5 and 17 are reformatted through VfS.p with the column's other:columnformat;
		/// all other values pass through unchanged.
		/// </summary>
		string FormatReadValue(AUf column, string value)
		{
			string format = column.yH("other:columnformat");
			string result;
			bool isDateOrTime = column.e() == 6 || column.e() == 5 || column.e() == 17;
			if (isDateOrTime)
			{
				result = VfS.p(value, format, false);
			}
			else
			{
				result = value;
			}
			return result;
		}
		/// <summary>
		/// Type 5 goes through SerialToDate and type 17 through ToTimeString. A non-empty value
		/// whose other:calculateddatatype matches "Currency" goes through dN.mm; anything else is
		/// kept as is.
		/// </summary>
		string ConvertReadValue(AUf column, string value)
		{
			string result;
			bool notDate = column.e() != 5;
			if (notDate)
			{
				bool isTime = column.e() == 17;
				if (isTime)
				{
					value = this.ToTimeString(value);
				}
				else
				{
					bool keep = dN.mo(value) || !dN.Md(column.yH("other:calculateddatatype"), "Currency");
					if (!keep)
					{
						value = dN.mm(value);
					}
				}
			}
			else
			{
				value = this.SerialToDate(value);
			}
			result = value;
			return result;
		}
		/// <summary>
		/// Text that is not an integer is returned unchanged; for example, "45000.5" fails
		/// int.Parse. An integer is passed to no() on a date parsed from 1899-12-30. Only
		/// FormatException is caught, and r calls this only with non-empty text.
		/// </summary>
		string SerialToDate(string value)
		{
			int serial;
			gH date;
			try
			{
				serial = int.Parse(value);
			}
			catch (FormatException)
			{
				return value;
			}
			date = gH.nP("1899-12-30");
			date.no(serial);
			return date.ToString();
		}
		/// <summary>
		/// Text accepted by gH.g is returned as is. Otherwise the value is read as a fraction of a
		/// day; for example, 0.75 gives hours 18 and zero minutes, seconds and milliseconds, so the
		/// result is "18:00:00.000". A missing or unparseable number, read as -1, gives null. Hours
		/// are not zero-padded, so 9 a.m. starts with "9:".
		/// </summary>
		string ToTimeString(string value)
		{
			try
			{
				gH.g(value, "");
				gH.g(value, "");
				return value;
			}
			catch (gO)
			{
				double days;
				try
				{
					days = dN.MU(value, -1d);
					if (days == -1d)
					{
						return null;
					}
				}
				catch (gO)
				{
					return null;
				}
				double hours = days * 24d;
				double minutes = 60d * (hours % 1d);
				double seconds = 60d * (minutes % 1d);
				double milliseconds = 1000d * (seconds % 1d);
				// The {0:000} format rounds milliseconds; for example, 999.6 becomes "1000". That
				// case adds one second and leaves the fraction empty.
				string fraction = string.Format("{0:000}", milliseconds);
				bool roundedUp = dN.Ms(fraction, "1000");
				if (roundedUp)
				{
					seconds++;
					fraction = "";
				}
				return (int)hours + ":" + (minutes < 10d ? "0" : "") + (int)minutes + ":" + (seconds < 10d ? "0" : "") + (int)seconds + "." + fraction;
			}
		}
		/// <summary>
		/// Appends a Range(address='...') segment to url. A positive row gives that single row from
		/// column a to lastColumn; when lastColumn is empty, the end column comes from the column's
		/// other:columncount through VpT.Y. For example, row 5 and "D" give a5:D5. With no row, an
		/// explicit range is used lower-cased. Otherwise the range starts at row dyy with a header,
		/// or at A1 without one.
		/// </summary>
		protected internal void T(VSg url, string range, int row, string lastColumn, string lastRow, AUf column)
		{
			string endColumn;
			bool flag = this.dyw;
			if (flag)
			{
				flag = (row > 0);
				if (flag)
				{
					flag = dN.mo(lastColumn);
					if (!flag)
					{
						url.oo("/Range(address='").oo("a").oo(row).oo(":").oo(lastColumn).oo(row).oo("')");
					}
					else
					{
						endColumn = VpT.Y(dN.Mr(column.yH("other:columncount"), 1));
						url.oo("/Range(address='").oo("a").oo(row).oo(":").oo(endColumn).oo(row).oo("')");
					}
				}
				else
				{
					flag = dN.mo(range);
					if (!flag)
					{
						url.oo("/Range(address='").oo(range.ToLower()).oo("')");
					}
					else
					{
						url.oo("/Range(address='A").oo(this.dyy).oo(":").oo(lastColumn).oo(lastRow).oo("')");
					}
				}
			}
			else
			{
				flag = (row > 0);
				if (flag)
				{
					flag = dN.mo(lastColumn);
					if (!flag)
					{
						url.oo("/Range(address='").oo("a").oo(row).oo(":").oo(lastColumn).oo(row).oo("')");
					}
					else
					{
						endColumn = VpT.Y(dN.Mr(column.yH("other:columncount"), 1));
						url.oo("/Range(address='").oo("a").oo(row).oo(":").oo(endColumn).oo(row).oo("')");
					}
				}
				else
				{
					flag = dN.mo(range);
					if (!flag)
					{
						url.oo("/Range(address='").oo(range.ToLower()).oo("')");
					}
					else
					{
						url.oo("/Range(address='").oo("A1:").oo(lastColumn).oo(lastRow).oo("')");
					}
				}
			}
		}
		/// <summary>
		/// Sets externalToken on the request. The tenant comes from the table's other:tenantid when
		/// a table is given, otherwise from the request's externalTenantId. With no tenant, the
		/// token is null.
		/// </summary>
		protected internal void Q(VId request, AVT table)
		{
			string tenantId;
			bool flag = table != null;
			if (flag)
			{
				tenantId = table.yH("other:tenantid");
			}
			else
			{
				tenantId = request.of("externalTenantId");
			}
			flag = dN.mo(tenantId);
			string token;
			if (!flag)
			{
				token = this.tG(tenantId);
			}
			else
			{
				token = null;
			}
			request.JT("externalToken", token);
		}
		/// <summary>
		/// Token for the tenant, using the default scope and the unshared cache.
		/// </summary>
		protected internal string tG(string tenantId)
		{
			string token = this.p(tenantId, null, false);
			return token;
		}
		/// <summary>
		/// Returns a cached or new access token. The cache key is "tenant:scope", with null turned
		/// into "common" and ""; for example, p(null, null, false) uses "common:". shared picks the
		/// shared or the per-connection cache, and the store is written back on every call.
		/// </summary>
		protected internal string p(string tenantId, string scope, bool shared)
		{
			tenantId = dN.Mc(tenantId, "common");
			scope = dN.Mc(scope, "");
			string[] tokenData;
			string key = tenantId + ":" + scope;
			UVA cache = shared ? Jf.UX(this.dyr) : Jf.Ul(this.dyr);
			VgJ store = (VgJ)Jf.UT(cache, "externalIdToData");
			bool flag = store == null;
			if (flag)
			{
				store = new VgJ();
			}
			flag = store.ContainsKey(key);
			if (flag)
			{
				tokenData = (string[])store.oo(key);
				tokenData = this.RefreshIfExpired(tenantId, tokenData, scope);
			}
			else
			{
				tokenData = this.RequestToken(tenantId, scope);
			}
			store.s(key, tokenData);
			Jf.UU(cache, "externalIdToData", store);
			string token = tokenData[0];
			string result = token;
			return result;
		}
		/// <summary>
		/// tokenData holds the token, the time it was issued and expires_in. The expiry is the
		/// issue time moved forward by expires_in through nD. When it compares as earlier than now,
		/// a new token is requested; otherwise the cached data is returned.
		/// </summary>
		string[] RefreshIfExpired(string tenantId, string[] tokenData, string scope)
		{
			string issuedAt = tokenData[1];
			string expiresIn = tokenData[2];
			gH expiry = gH.nP(issuedAt);
			expiry.nD(int.Parse(expiresIn));
			bool expired = expiry.Rn(gH.r()) < 0;
			string[] result;
			bool flag = expired;
			if (flag)
			{
				tokenData = this.RequestToken(tenantId, scope);
			}
			result = tokenData;
			return result;
		}
		/// <summary>
		/// Requests a token with a form POST to the endpoint formatted from Vmz.L[1] for the
		/// tenant. It needs a client id plus a secret or a certificate, and also a refresh token
		/// unless the connection is app-only. It returns the access token, the current time as the
		/// issue time, and expires_in.
		/// </summary>
		string[] RequestToken(string tenantId, string scope)
		{
			string[] tokenData;
			string expiresIn;
			string accessToken;
			string issuedAt;
			VB settings = Jf.Ug(this.G);
			string endpointFormat = Vmz.L[1];
			VI request;
			VId oauthConfig;
			string clientId;
			string clientSecret;
			string jwtCert;
			string refreshToken;
			bool appOnly;
			string response;
			AY parser;
			string[] result;
			string[] formatArgs = new string[]
			{
				tenantId
			};
			settings.YR(dN.TJ(endpointFormat, formatArgs));
			settings.qV("application/x-www-form-urlencoded");
			settings.YU("client_id,client_secret,refresh_token");
			settings.qL(true);
			settings.Yc("access_token,refresh_token");
			settings.qE(true);
			request = new VI(settings);
			oauthConfig = this.dyr.VX();
			Jf.U(oauthConfig, this.G);
			bool flag = !dN.Me(oauthConfig.of("IsEvdeFenApp"), false);
			if (!flag)
			{
				oauthConfig.JT("UseEvdeFenCallback", "true");
			}
			VQe.U(this.G, oauthConfig, "OAUTH_CLIENT_ID_PLACEHOLDER", "OAUTH_CLIENT_SECRET_PLACEHOLDER", "http://localhost:33333");
			clientId = oauthConfig.of("client_id");
			clientSecret = oauthConfig.of("client_secret");
			jwtCert = this.G.BB("");
			refreshToken = oauthConfig.of("refresh_token");
			appOnly = VmH.I(this.G);
			bool hasCredentials = false;
			if (!dN.mo(clientId))
			{
				if (!dN.mo(clientSecret) || !dN.mo(jwtCert))
				{
					hasCredentials = (appOnly || !dN.mo(refreshToken));
				}
			}
			flag = !hasCredentials;
			if (flag)
			{
				string code = "500";
				string message = "The connection properties [{0}] are required to perform this operation.";
				object[] args = new object[]
				{
					appOnly ? "OAuthClientId, OAuthClientSecret / OAuthJWTCert" : "OAuthClientId, OAuthClientSecret, OAuthRefreshToken"
				};
				throw VpI.t(code, message, args);
			}
			request.N("client_id", clientId);
			flag = !appOnly;
			// App-only connections use the client_credentials grant; all others use the
			// refresh_token grant with account selection.
			if (!flag)
			{
				request.N("grant_type", "client_credentials");
			}
			else
			{
				request.N("prompt", "select_account");
				request.N("grant_type", "refresh_token");
				request.N("refresh_token", refreshToken);
			}
			// With a certificate, a signed client assertion is sent in place of the client secret.
			flag = dN.mo(jwtCert);
			if (flag)
			{
				request.N("client_secret", clientSecret);
			}
			else
			{
				request.N("client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
				request.N("client_assertion", this.BuildClientAssertion(clientId, tenantId));
			}
			flag = dN.mo(scope);
			if (!flag)
			{
				request.N("scope", scope);
			}
			response = "";
			try
			{
				response = new VQ().Y(request, "POST");
			}
			catch (gO ex)
			{
				// Transport errors are rethrown with code 500, and the request is released in
				// finally whether or not the call succeeds.
				throw new gO("500", dN.XE(ex));
			}
			finally
			{
				request.U();
			}
			parser = new AY();
			parser.Y("StringProcessingOptions=3");
			parser.A(response);
			parser.g("/json/access_token");
			accessToken = parser.d();
			issuedAt = Convert.ToString(gH.r());
			parser.g("/json/expires_in");
			expiresIn = parser.d();
			string[] values = new string[]
			{
				accessToken,
				issuedAt,
				expiresIn
			};
			tokenData = values;
			result = tokenData;
			return result;
		}
		/// <summary>
		/// Builds a signed JWT for client authentication from y's certificate settings. It requires
		/// a store, a subject and a store type above zero. The header and payload are encoded with
		/// BE and the signature with BK, and the three parts are joined with dots.
		/// </summary>
		string BuildClientAssertion(string clientId, string tenantId)
		{
			int storeType = dN.XA(this.y.of("jwt_cert_store_type"));
			string store = this.y.of("jwt_cert_store");
			string password = this.y.of("jwt_cert_store_password");
			string subject = this.y.of("jwt_cert_subject");
			bool valid = !dN.mo(store) && !dN.mo(subject) && storeType > 0;
			if (!valid)
			{
				throw VBS.k("OAuthException", "The OAuthJWTCert and OAuthJWTCertSubject properties must be specified when using a signing certificate.", new object[0]);
			}
			string header = dN.BE(this.BuildJwtHeader());
			string payload = dN.BE(this.BuildJwtPayload(clientId, tenantId));
			string signature = dN.BK(SignJwt(header + "." + payload, storeType, store, password, subject));
			string result = header + "." + payload + "." + signature;
			return result;
		}
		/// <summary>
		/// JWT header with type JWT, algorithm RS256, and x5t taken from the connection through
		/// VmH.t.
		/// </summary>
		string BuildJwtHeader()
		{
			IJ header = new IJ();
			header.a("json/typ", "JWT", Ig<IY>.i);
			header.a("json/alg", "RS256", Ig<IY>.i);
			header.a("json/x5t", VmH.t(this.G), Ig<IY>.i);
			string result = header.ToString();
			return result;
		}
		/// <summary>
		/// JWT payload for the tenant's token endpoint, with the client id as both issuer and
		/// subject. exp is iat plus 3600 in the units Wa returns; for example, iat 1000 gives exp
		/// 4600. jti is taken from dN.N().
		/// </summary>
		string BuildJwtPayload(string clientId, string tenantId)
		{
			IJ payload = new IJ();
			long issuedAt = gH.r().Wa();
			long expires = issuedAt + 3600L;
			payload.a("json/aud", "https://login.microsoftonline.com/" + tenantId + "/oauth2/token", Ig<IY>.i);
			payload.a("json/iss", clientId, Ig<IY>.i);
			payload.a("json/iat", issuedAt + "", Ig<IY>.m);
			payload.a("json/exp", expires + "", Ig<IY>.m);
			payload.a("json/sub", clientId, Ig<IY>.i);
			payload.a("json/nbf", gH.r().Wa() + "", Ig<IY>.i);
			payload.a("json/jti", dN.N().ToString(), Ig<IY>.i);
			string result = payload.ToString();
			return result;
		}
		/// <summary>
		/// Signs the UTF data bytes from XJ with the certificate found in the store by subject, and
		/// returns the raw signature bytes.
		/// </summary>
		static byte[] SignJwt(string data, int storeType, string store, string password, string subject)
		{
			byte[] signature = null;
			eTB signer = new eTB(null, new object());
			signer.t(2);
			signer.Y(storeType, store, password, subject);
			signer.O(dN.XJ(data));
			signer.b();
			signature = signer.O();
			byte[] result = signature;
			return result;
		}
		/// <summary>
		/// Connection taken from the context in U; required by O, RequestToken and most settings
		/// reads.
		/// </summary>
		protected internal JS G = null;
		/// <summary>
		/// Table column definitions resolved in x; C, r and the header index rely on it.
		/// </summary>
		protected internal fV B = null;
		/// <summary>
		/// Keyed values searched by k() for an "id" entry.
		/// </summary>
		protected internal VgJ dyt = new VgJ();
		/// <summary>
		/// Cell range from the table name (v) or from a defined table (d); null means the whole
		/// sheet.
		/// </summary>
		protected internal VpT A = null;
		protected internal string dyu = "";
		protected internal string dyv = null;
		/// <summary>
		/// Address of the last row body built by s.
		/// </summary>
		protected internal string E = "";
		protected internal bool dyw = false;
		protected internal bool dyx = true;
		/// <summary>
		/// Header row index, read in x from the Id column's metadata.
		/// </summary>
		protected internal int dyy = 1;
		protected internal int dzb = 1000;
		/// <summary>
		/// Set when a range or a defined table is in use; it changes how r assigns ids.
		/// </summary>
		protected internal bool dzd = false;
		/// <summary>
		/// Result of x: true means no statement was prepared.
		/// </summary>
		protected internal bool dzf = true;
		protected internal bool dzg = false;
		/// <summary>
		/// App-only flag from VmH.I, set in U.
		/// </summary>
		protected internal bool dzh = false;
		/// <summary>
		/// Built-in definition for the Id column.
		/// </summary>
		protected internal readonly AUf[] dzk = new AUf[]
		{
			new AUf("Id", 11, 7)
		};
		public VfU()
		{
		}
		/// <summary>
		/// Wraps a row map keyed by row number together with the bounding range of those rows. Keys
		/// are read through a SortedDictionary key enumerator, so they come in ascending order.
		/// </summary>
		public sealed class QR
		{
			private VpT range;
			private AKS<int, VfU.QY> rows;
			public QR(AKS<int, VfU.QY> rows)
			{
				this.rows = rows;
				this.ComputeRange(rows);
			}
			public VpT O()
			{
				VpT result = this.range;
				return result;
			}
			/// <summary>
			/// Address from column A at startRow to range.g() at startRow + rowCount; for example,
			/// 2 and 3 end on row 5.
			/// </summary>
			public string h(int startRow, int rowCount)
			{
				string address = "A";
				address = address + startRow;
				address += ":";
				address = address + this.range.g() + (startRow + rowCount);
				string result = address;
				return result;
			}
			public AKS<int, VfU.QY> l()
			{
				AKS<int, VfU.QY> result = this.rows;
				return result;
			}
			/// <summary>
			/// The first row sets the start row and both column bounds, the last row sets the end
			/// row, and any row can lower the start column.
			/// </summary>
			private void ComputeRange(AKS<int, VfU.QY> rows)
			{
				int position = 0;
				int count = rows.W();
				this.range = new VpT();
				using (SortedDictionary<int, VfU.QY>.KeyCollection.Enumerator enumerator = rows.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						int rowIndex = enumerator.Current;
						VfU.QY row = rows.EJ(rowIndex);
						bool isFirst = position == 0;
						if (isFirst)
						{
							this.range.N(rowIndex);
							this.range.x(row.W());
							this.range.v(row.e());
						}
						bool isLast = position == count - 1;
						if (isLast)
						{
							this.range.r(rowIndex);
						}
						bool startsEarlier = row.W() < this.range.W();
						if (startsEarlier)
						{
							this.range.x(row.W());
						}
						bool endsEarlier = row.e() < this.range.e();
						if (endsEarlier)
						{
							this.range.v(row.W());
						}
						position++;
					}
				}
			}
		}
		/// <summary>
		/// One row to write: its id and its cells. The column bounds are -1 when there are no
		/// cells, which makes s skip setting the address.
		/// </summary>
		public sealed class QY
		{
			private int id;
			private VgH<VfU.Qv> cells;
			internal static byte[] x;
			private int startColumn = -1;
			private int endColumn = -1;
			public QY(int id, VgH<VfU.Qv> cells)
			{
				this.id = id;
				this.cells = cells;
				this.ComputeBounds(cells);
			}
			public int p()
			{
				int result = this.id;
				return result;
			}
			public VgH<VfU.Qv> M()
			{
				VgH<VfU.Qv> result = this.cells;
				return result;
			}
			public int W()
			{
				int result = this.startColumn;
				return result;
			}
			public int e()
			{
				int result = this.endColumn;
				return result;
			}
			/// <summary>
			/// Takes the first and last cells' column indexes, so cells must be in column order, as
			/// C adds them in B's column order.
			/// </summary>
			private void ComputeBounds(VgH<VfU.Qv> cells)
			{
				bool hasCells = cells.g() > 0;
				if (hasCells)
				{
					this.startColumn = cells.b(0).d;
					this.endColumn = cells.b(cells.g() - 1).d;
				}
			}
		}
		/// <summary>
		/// One cell: its target column index, its text value (null means no value), and its column
		/// definition.
		/// </summary>
		public sealed class Qv
		{
			public int d;
			public string f;
			public AUf X;
			public Qv(int columnIndex, string value, AUf column)
			{
				this.d = columnIndex;
				this.f = value;
				this.X = column;
			}
		}
		/// <summary>
		/// Holds three strings; N returns the third, U the first and W the second.
		/// </summary>
		public sealed class Qo
		{
			string first;
			string second;
			string third;
			public Qo(string first, string second, string third)
			{
				this.first = first;
				this.second = second;
				this.third = third;
			}
			public string N()
			{
				string result = this.third;
				return result;
			}
			public string U()
			{
				string result = this.first;
				return result;
			}
			public string W()
			{
				string result = this.second;
				return result;
			}
		}
	}
}
