/*
 * Supplies the per-table and per-operation rules for a JSON request provider. gyK decides which
 * link descriptions and WHERE filters go with a queried table. gyy keeps a static per-table paging
 * setup, and each gyw in it turns a requested page size and row limit into a query parameter. gyL
 * finds the href of a "next" entry in a JSON response, and gyS writes statement parameters,
 * including rows of temporary tables, into a JSON request body. gyF handles a request body and its
 * Content-Type header, and gyX picks the handler object for an operation.
 */
namespace fn240G
{
	/// <summary>
	/// Per-table link rules. Each Ln passed in names a column of the queried table, another table
	/// and its column, and can carry a WHERE clause.
	/// </summary>
	class gyK: gwD
	{
		/// <summary>
		/// Read once from dfk in vQ. It changes the trip link and can stop the UsersV4 filter.
		/// </summary>
		private bool useLoginId;

		public gyK(KR owner, PS settings): base(owner, settings)
		{
		}

		/// <summary>
		/// Both fields are set before the base vQ runs.
		/// </summary>
		public override void vQ(MgX context)
		{
			this.X = true;
			this.useLoginId = gLM.H(this.dfk);
			base.vQ(context);
		}

		/// <summary>
		/// The table name is lowercased first and only the first matching branch adds links. When
		/// the result is not empty, q is called with the table and the link count.
		/// </summary>
		public override iTH<gwD.Ln> Sy(string table, string query)
		{
			iTH<gwD.Ln> links = new iTH<gwD.Ln>();
			table = table.ToLower();

			// This matches any table whose name contains the singular word, but not the plural
			// table itself. For example, "expensegroupconfigurationpolicies" gets a link to
			// ExpenseGroupConfigurations through ExpenseGroupConfigurationId, while
			// "expensegroupconfigurations" gets none.
			if (table.Contains("expensegroupconfiguration") && !Pi.ln(table,"expensegroupconfigurations"))
			{
				links.Add(new Ln("ExpenseGroupConfigurationId", "ExpenseGroupConfigurations", "Id"));
			}
			else if (Pi.ln(table, "LocalizedData"))
			{
				// An empty target table and column with a WHERE clause only limits this table's
				// own rows to the listed Type values.
				links.Add(new Ln("Type", "", "", "WHERE Type IN ('approvalStatus', 'paymentStatus', 'expenseType', 'ledgerCode', 'dataSourceCode', 'payMethod', 'receiptConfirmation', 'unitOfMeasure')"));
			}
			else if (Pi.ln(table, "FinancialTransactions"))
			{
				links.Add(new Ln("DocType", "", "", "WHERE DocType IN ('expense', 'invoice', 'cashadvance', 'payroll', 'requestobligation')"));
			}
			else if (Pi.ln(table, "PaymentRequestDigests") 
				&& !this.R(table,"id")
				&& !this.R(table, "approvalstatuscode") 
				&& !this.R(table, "vendorInvoiceNumber") 
				&& !this.R(table, "createDate") 
				&& !this.R(table, "userDefinedDate") 
				&& !this.R(table, "submitDate")
				&& !this.R(table, "paidDate"))
			{
				// This is reached only when every listed this.R check returns false.
				links.Add(new Ln("ApprovalStatusCode", "LocalizedData", "Code", "WHERE Type = 'approvalStatus'"));
			}
			else if (table.Contains("trip") && !table.Equals("trips"))
			{
				Ln tripLink;
				if (this.useLoginId)
				{
					// With login ids the link is composite. TripId and LoginId pair with Trips.Id
					// and Trips.LoginId, and BookingType is added to the third list.
					tripLink = new Ln(new string[] { "TripId", "LoginId" },"Trips", new string[] { "Id", "LoginId" },
						new string[] { "TripId", "LoginId", "BookingType" });
				}
				else
				{
					tripLink = new Ln("TripId","Trips","Id");
				}
				tripLink.N("TripId", "Id");
				links.Add(tripLink);
			}
			else if (Pi.ln(table, "forms"))
			{
				links.Add(new Ln("Code", "FormCodes", "FormCode"));
			}
			else if (Pi.ln(table, "formfields"))
			{
				links.Add(new Ln("FormId", "Forms", "Id"));
			}
			else if (Pi.ln(table, "Opportunities"))
			{
				links.Add(new Ln("TripId", "Trips", "Id"));
			}
			else if (Pi.ln(table, "ListItems") && !this.R(query, "id"))
			{
				links.Add(new Ln("ListId", "Lists", "Id"));
			}
			else if (Pi.ln(table, "Items"))
			{
				links.Add(new Ln("ListId", "Lists", "Id"));
			}
			else if (Pi.ln(table, "TravelRequestComments"))
			{
				links.Add(new Ln("TravelRequestId", "TravelRequests", "Id"));
			}
			else if (Pi.ln(table, "UsersV4") && !this.R(table, "id"))
			{
				// This returns an empty list early, which also skips the q call at the end of the
				// method.
				if (this.useLoginId && this.R(query,"username"))
				{
					return links;
				}
				// A UserId from dfk takes precedence over loginid and username.
				if (!Pi.hF(gLM.U(this.dfk,"UserId")))
				{
					string userId = gLM.U(this.dfk, "UserId");
					// Single quotes are doubled so the value stays one SQL string literal. For
					// example, a'b becomes 'a''b'.
					links.Add(new Ln("", "", "", "", "WHERE Id ='" + userId.Replace("'", "''") + "'"));
				}
				else if (!Pi.hF(gLM.U(this.dfk, "loginid")) || !Pi.hF(this.dfk.fr("username")))
				{
					// The loginid value is used first, with the connection's Username value as the
					// fallback.
					string loginId = gLM.U(this.dfk, "loginid");
					if (Pi.hF(loginId))
					{
						loginId = this.dfk.fr("Username");
					}
					// The value "all" adds no filter, so users are not narrowed to one name.
					if (!Pi.hF(loginId) && !Pi.ln(loginId, "all"))
					{
						links.Add(new Ln("", "", "", "", "WHERE UserName ='" + loginId.Replace("'", "''") + "'"));
					}
				}
			}
			else if (Pi.ln(table, "ExpenseDetails") || Pi.ln(table, "Allocations"))
			{
				string[] keys = new string[] {
					"ReportId",
					"ExpenseId",
					"UserId",
					"ContextType" };
				// The same four names serve as this table's columns, the Expenses columns and the
				// third list, so the tables match on all four.
				Ln link = new Ln(keys, "Expenses", keys, keys);
				link.N("UserId", "UserId");
				link.N("ContextType", "ContextType");
				link.N("ReportId", "ReportId");
				link.N("ExpenseId", "ExpenseId");
				links.Add(link);
			}
			else if (Pi.ln(table, "ReportComments") || Pi.ln(table, "Expenses"))
			{
				string[] keys = new string[] {
					"ReportId",
					"UserId",
					"ContextType"};
				// ReportId pairs with ReportsV4.Id, while UserId and ContextType pair with columns
				// of the same name.
				Ln link = new Ln(keys, "ReportsV4", new string[] { "Id","UserId", "ContextType" }, new string[] { "ReportId", "UserId", "ContextType" });
				link.N("UserId", "UserId");
				link.N("ReportId", "Id");
				links.Add(link);
			}

			if (links.SC() > 0) { this.q(table, links.SC()); }
			return links;
		}

		public override bool vd(iSA a)
		{
			// Only these six iSA values give true.
			return a == (iSA)4 || a == (iSA)2 || a == (iSA)5 || a == (iSA)3 || a == (iSA)1 || a == (iSA)12;
		}
	}
}

namespace fn240G
{
	/// <summary>
	/// A request whose body is a gyJ built from settings and registered with H.
	/// </summary>
	class gyF : gyN
	{

		private gLO formatter;
		private gyJ body;

		/// <summary>
		/// Uses the settings returned by gLM.U().
		/// </summary>
		public gyF(gS owner, gLO formatter): this(owner, formatter, gLM.U())
		{
		}

		public gyF(gS owner, gLO formatter, RS settings): base(owner, (OR)null)
		{
			this.formatter = formatter;
			body = new gyJ(settings);
			this.H(body);
		}

		/// <summary>
		/// Without a formatter every header is ignored. Otherwise only Content-Type matters: V is
		/// set from the formatter, using the header value and body.U().
		/// </summary>
		public override void LB(string name, string value)
		{
			if (formatter == null)
			{
				return;
			}
			else if (Pi.ln(name, "Content-Type"))
			{
				this.V=formatter.SP(value,body.U());
			}
		}

		/// <summary>
		/// The value is passed straight to the body.
		/// </summary>
		public void J(object value)
		{
			body.vE(value);
		}
	}
}
namespace fn240G
{
	/// <summary>
	/// Page-size settings for one table. R turns the connection's PageSize setting and a row limit
	/// into the size sent, and N formats it as "param=size".
	/// </summary>
	class gyw
	{

		private readonly bool pagingSupported;
		private readonly int maxPageSize;

		/// <summary>
		/// 25 counts as "not set". A computed size of 25 is stored as -1, so it is not sent.
		/// </summary>
		private readonly int defaultPageSize = 25;

		private readonly int tableDefaultPageSize;

		/// <summary>
		/// -1 means no page-size parameter. It is only assigned on the paging branch of R, so an
		/// instance with paging off always returns -1 and N returns null.
		/// </summary>
		private int pageSize = -1;

		private readonly string pageSizeParam;

		private string offsetParam = "startIndex";

		/// <summary>
		/// Exclusive lower bound. Both the requested size and the limit must be above it.
		/// </summary>
		private int minPageSize = 0;

		private readonly bool useMaxAsDefault;

		internal gyw(string pageSizeParam, int maxPageSize, int tableDefaultPageSize, bool pagingSupported, bool useMaxAsDefault)
		{
			this.pagingSupported = pagingSupported;
			this.maxPageSize = maxPageSize;
			this.pageSizeParam = pageSizeParam;
			this.tableDefaultPageSize = tableDefaultPageSize;
			this.useMaxAsDefault = useMaxAsDefault;
		}

		internal gyw(string pageSizeParam, int maxPageSize, int tableDefaultPageSize, bool pagingSupported): this(pageSizeParam, maxPageSize, tableDefaultPageSize, pagingSupported, false)
		{
		}


		/// <summary>
		/// Returns null when R gives -1, so callers add no parameter.
		/// </summary>
		public string N(Lc connection, string table, int limit)
		{
			int size = this.R(connection, table, limit);
			if (size > -1)
			{
				return this.pageSizeParam + "=" + size;
			}
			else
			{
				return null;
			}
		}

		public int R(Lc connection, string table, int limit)
		{
			if (!this.pagingSupported)
			{
				return this.pageSize;
			}
			else
			{
				int size = -1;

				// The value is read from the connection's PageSize setting, with 25 passed as the
				// fallback.
				int requested = Pi.lb(connection.fr("PageSize"), defaultPageSize);
				// A value in range (min, max] is used. The default of 25 is replaced by the
				// maximum when useMaxAsDefault is set. For trips, with max 200, 25 becomes 200.
				if (requested > this.minPageSize && requested <= this.maxPageSize)
				{
					if (requested != defaultPageSize)
					{
						size = requested;
					}
					else
					{
						size = this.useMaxAsDefault ? this.maxPageSize : requested;
					}
				}
				else
				{
					gLM.q(connection, Pi.Xl("Invalid PageSize value '{0}' for table '{1}'. Reverting to table default '{2}'", new string[3]
					{
				System.Convert.ToString(requested),
				table,
				System.Convert.ToString(this.tableDefaultPageSize)
					}));
					// An out-of-range value is logged, then falls back to the maximum or to -1.
					// For reportsv4, the minimum is 100, so the fallback 25 fails the check and
					// 100 is used.
					size = this.useMaxAsDefault ? this.maxPageSize : -1;
				}
				this.pageSize = size == defaultPageSize ? -1 : size;
				// A smaller positive limit caps the page. For trips, a page of 200 with limit 50
				// becomes 50. When pageSize is -1, the limit is never applied.
				if (limit > -1 && limit > this.minPageSize && limit < this.pageSize)
				{
					this.pageSize = limit;
				}
				return this.pageSize;
			}
		}

		/// <summary>
		/// Returns this so it can be chained while building the table.
		/// </summary>
		public gyw c(string offsetParam)
		{
			this.offsetParam = offsetParam;
			return this;
		}

		public bool A()
		{
			return this.pagingSupported;
		}

		public string V()
		{
			return this.pageSizeParam;
		}

		public int g()
		{
			return this.pageSize;
		}

		public string N()
		{
			return this.offsetParam;
		}


		/// <summary>
		/// Returns this for chaining. It sets the exclusive lower bound used by R.
		/// </summary>
		public gyw A(int minPageSize)
		{
			this.minPageSize = minPageSize;
			return this;
		}
	}
}
namespace fn240G
{
	/// <summary>
	/// The static paging table, filled once, is stored in W under key (Mgv)7.
	/// </summary>
	class gyy
	{
		public static MFw<Mgv, object> W;

		static gyy()
		{
			W = new MFw<Mgv, object>();

			MFw<string, gyw> tablePaging = new MFw<string, gyw>();
			tablePaging.K("expensegroupconfigurations", new gyw("limit", 10, 10, true));
			tablePaging.K("usersv4", new gyw("count", 1000, 1000, true, true).c("cursor"));
			tablePaging.K("trips", new gyw("ItemsPerPage", 200, 200, true, true).c("page"));
			tablePaging.K("reportsv4", new gyw("size", 100, 100, true, true).c("page").A(100));
			tablePaging.K("expensegroupconfigurationpaymenttypes", new gyw("limit", 10, 10, true));
			tablePaging.K("expensegroupconfigurationattendeetypes", new gyw("limit", 10, 10, false));
			tablePaging.K("expensegroupconfigurationpolicies", new gyw("limit", 10, 10, false));
			tablePaging.K("expensegroupconfigurationpolicyexpensetypes", new gyw("limit", 10, 10, false));

			// Paging is off here, so these tables never send a page size.
			tablePaging.K("lists", new gyw("limit", 100, 25, false));
			tablePaging.K("listitems", new gyw("limit", 100, 25, false));

			tablePaging.K("financialtransactions", new gyw("size", 25, 25, true).c("page"));

			W.K((Mgv)7, tablePaging);

		}

		/// <summary>
		/// The lookup is lowercased. Registered gyw objects are shared, so the pageSize stored by R
		/// stays for later callers. Unknown tables get a fresh default each call: "limit", max 100,
		/// with paging on.
		/// </summary>
		public static gyw F(string table)
		{
			MFw<string, gyw> tablePaging = (MFw<string, gyw>)W.p((Mgv)7);
			if (tablePaging.ContainsKey(table.ToLower()))
			{
				return tablePaging.p(table.ToLower());
			}
			else
			{
				return new gyw("limit", 100, 25, true, false);
			}
		}

		public gyy()
		{
		}
	}
}
namespace fn240G
{
	class gyL
	{

		/// <summary>
		/// Returns the input unchanged when Pi.AA does not match it against "{". Otherwise it scans
		/// the JSON array entries from parser.d() down to 1 and returns the href of the
		/// highest-indexed entry whose rel is "next". It returns null when none match.
		/// </summary>
		public static string e(string json)
		{
			if (!Pi.AA(json,"{", false))
			{
				return json;
			}

			MP parser = new MP();

			parser.s(true);
			parser.g(json);
			parser.i("/json");
			int index = parser.d();
			string path, rel;

			while (index > 0)
			{
				path = "/Json/[" + index + "]";

				parser.i(path + RelPath);
				rel = Pi.tb(parser.M(), true);
				if (Pi.ln(rel,NextRel))
				{
					parser.i(path + HrefPath);
					return Pi.tb(parser.M(), true);
				}

				index--;
			}

			return null;
		}

		public gyL()
		{
		}

		static string RelPath = "/rel";

		static string HrefPath = "/href";

		static string NextRel = "next";
	}
}
namespace fn240G
{
	/// <summary>
	/// Builds a JSON body from statement parameters. It writes each value into json at root path
	/// plus column path, and rows of temporary tables go through the connection.
	/// </summary>
	class gyS
	{
		private gLN tableInfo;
		private Lc connection;
		private string tableName;
		private string rootPath;

		private readonly Oc json = new Oc();

		private readonly gEc pathBuilder = new gEc();


		public gyS(gLN tableInfo, Lc connection)
		{
			this.tableInfo = tableInfo;
			this.tableName = tableInfo.dgn;
			this.connection = connection;
		}

		/// <summary>
		/// The root is "/json/". When tableInfo.R is true, the trailing slash is replaced by
		/// "[0]/", giving "/json[0]/".
		/// </summary>
		private void InitRootPath()
		{
			this.rootPath = "/json/";

			if (this.tableInfo.T)
			{
				this.json.p(true);
			}

			if (this.tableInfo.R)
			{
				this.rootPath = this.TrimTrailingSlash(this.rootPath) + "[0]/";
			}
		}

		/// <summary>
		/// Call this once per body. It sets the root before writing anything. Parameters with an
		/// empty path are skipped.
		/// </summary>
		public string c(iTH<zg> parameters)
		{
			this.InitRootPath();

			for (int index = 0; index < parameters.SC(); index++)
			{
				zg parameter = parameters.IX(index);

				// do not build post data from CUD parameter
				if (Pi.lU(parameter.S.yS("other:isCUDPathParameter"), false) || Pi.lU(parameter.S.yS("other:iscudfilter"), false))
				{
					continue;
				}

				bool hasAggregatePath = !Pi.hF(parameter.S.yS("other:aggregatepath"));
				string path = this.GetPath(parameter.S);
				int dataType = cP.Bg(parameter.jE().K(), OE<OP>.l);

				if (Pi.AA(parameter.c,"#TEMP", true))
				{
					this.AddTempTableRows(this.rootPath, parameter);
				}
				else if (!Pi.hF(path))
				{
					// Types 5 and 6 take the lowercased value through bu.R, with "" passed to hG.
					if (dataType == 5 || dataType == 6)
					{
						this.json.N(this.rootPath + path, bu.R(parameter.jv().ToLower()).hG(""), dataType);
						continue;
					}
					else
					{
						// A parameter with no internal reference and no aggregate path is written
						// as OE<OP>.ahc, whatever its own type.
						if (Pi.hF(parameter.S.yS("other:internalreference")) && !hasAggregatePath)
						{
							dataType = OE<OP>.ahc;
						}
						this.json.N(this.rootPath + path, (dataType == 3) ? parameter.jv().ToLower() : parameter.jv(), dataType);
					}
				}
			}

			return this.json.ToString();
		}


		/// <summary>
		/// Picks the first non-empty of aggregatepath, postdataname and path, then falls back to
		/// column.U().
		/// </summary>
		private string GetPath(MMq column)
		{
			string path = "";

			if (!Pi.hF(column.yS("other:aggregatepath")))
			{
				path = column.yS("other:aggregatepath");
			}
			else if (!Pi.hF(column.yS("other:postdataname")))
			{
				path = column.yS("other:postdataname");
			}
			else if (!Pi.hF(column.yS("other:path")))
			{
				path = column.yS("other:path");
			}
			else
			{
				path = column.U();
			}
			return path;
		}

		/// <summary>
		/// Reads every row of the temporary table named by the parameter and maps each column
		/// through the referenced table's column paths. When isArray is set, each row gets its own
		/// index.
		/// </summary>
		private void AddTempTableRows(string path, zg parameter)
		{
			Si statement = connection.fW();

			string tempTable = parameter.c;

			try
			{
				cX rows = statement.c(MNT.yS(tempTable).R());

				tempTable = tempTable.ToLower();
				string internalReference = parameter.S.yS("other:internalreference");
				// A temporary-table parameter needs an internal reference. This exception and any
				// other are rethrown as bv "500".
				if (Pi.hF(internalReference))
				{
					throw gLK.fG("500","Unable to build post data for table '{0}'.", tableName);
				}
				MRN reference = cP.H(connection, internalReference, true);
				DF referenceColumns = cP.c(connection, reference.U());

				MFw<string, gyD> columnMap = new MFw<string, gyD>();
				string[] columns = rows.ju();

				foreach (string column in columns)
				{
					MMq columnInfo = cP.t(reference.U(), column, referenceColumns);
					// Only columns that the referenced table defines are put in the map.
					if (columnInfo != null)
					{
						columnMap.K(column.ToLower(), new gyD(column.ToLower(), columnInfo.yS("other:path"), cP.Bg(columnInfo.K(), OE<OP>.l)));
					}
				}

				path += this.GetPath(parameter.S);
				path = this.TrimTrailingSlash(path);

				bool isArray = Pi.lP(reference.yS("other:isArray"), false);

				int columnIndex = 0;
				int rowIndex = 0;

				while (rows.Cz())
				{
					while (columnIndex < columns.Length)
					{
						gyD mapping = columnMap.p(columns[columnIndex].ToLower());
						this.json.N(this.BuildItemPath(isArray, rowIndex, path, mapping.Path), rows.CO(columnIndex), mapping.DataType);
						columnIndex++;
					}

					rowIndex++;
					columnIndex = 0;
				}
			}
			catch (System.Exception ex)
			{
				throw new bv("500",Pi.JR(ex));
			}
			finally
			{
				// Cleanup errors are only logged, so they do not replace the main result. If the
				// read failed before lowercasing, the original-case name is passed.
				try
				{
					iRw.U(statement, tempTable);
				}
				catch (System.Exception ex)
				{
					gLM.q(connection, Pi.JR(ex));
				}
			}
		}

		/// <summary>
		/// Joins basePath, an optional "[row]/" and the last segment of columnPath. For example, a
		/// base of "/json/items" with column path "a/b/" and no array gives "/json/items/b".
		/// </summary>
		private string BuildItemPath(bool isArray, int rowIndex, string basePath, string columnPath)
		{

			this.pathBuilder.g(0);
			columnPath = this.TrimTrailingSlash(columnPath);
			string name = gEF.V(columnPath, columnPath.LastIndexOf("/") + 1);

			this.pathBuilder.dd(basePath);
			if (isArray)
				this.pathBuilder.dd("[").dd(rowIndex).dd("]/");
			this.pathBuilder.dd("/").dd(name);
			return this.pathBuilder.ToString();
		}


		/// <summary>
		/// Removes at most one trailing slash.
		/// </summary>
		private string TrimTrailingSlash(string path)
		{
			if (path.LastIndexOf('/') == path.Length - 1)
			{
				path = gEF.J(path, 0, path.Length - 1);
			}
			return path;
		}
	}
	/// <summary>
	/// Column name, JSON path and data type for one temporary-table column.
	/// </summary>
	sealed class gyD
	{
		internal string Name;
		internal string Path;
		internal int DataType;

		internal gyD(string name, string path, int dataType)
		{
			this.Name = name;
			this.Path = path;
			this.DataType = dataType;
		}
	}
}
namespace fn240G
{
	class gyX: gyO
	{
		/// <summary>
		/// A known operation kind returns its handler before operationName is checked. Otherwise
		/// the name picks the handler, and an unlisted name throws bv "500".
		/// </summary>
		public gyR fP(Lc connection, izc operation, gyE request)
		{
			ggH parameters = request.R();

			string operationName = parameters.QG("operationName");

			if (operation != null)
			{
				if (operation.w() == (MiN)1)
				{
					return new gLE();
				}
				else if (operation.w() == (MiN)4)
				{
					return new gLb();
				}
				else if (operation.w() == (MiN)3)
				{
					return new gLA();
				}
				else if (operation.w() == (MiN)6)
				{
					return new gLT();
				}
			}

			if (Pi.ln(operationName, "GetOAuthAccessToken"))
			{
				return new gLL();
			}
			else if (Pi.ln(operationName, "GetOAuthAuthorizationURL"))
			{
				return new gLc();
			}
			else if (Pi.ln(operationName, "RefreshOAuthAccessToken"))
			{
				return new gLD();
			}
			else if (Pi.ln(operationName, "UploadReceiptImage"))
			{
				return new gcN();
			}
			else if (Pi.ln(operationName, "SubscribeToCompanyNotifications"))
			{
				return new gLJ();
			}
			else if (Pi.ln(operationName, "UnsubscribeFromCompanyNotifications"))
			{
				// Subscribe and unsubscribe get the same handler type.
				return new gLJ();
			}
			else if (Pi.ln(operationName, "SubmitExpenseReport"))
			{
				return new gLX();
			}
			else if (Pi.ln(operationName, "CancelTrip"))
			{
				return new gLu();
			}
			else if (Pi.ln(operationName, "CreateTripFromFile"))
			{
				return new gLy();
			}
			else if (Pi.ln(operationName, "UpdateTripFromFile"))
			{
				return new gLz();
			}
			else if (Pi.ln(operationName, "CreateExceptionToReport"))
			{
				return new gLF();
			}
			else if (Pi.ln(operationName, "PostExpenseReportWorkFlowAction"))
			{
				return new gLS();
			}
			else if (Pi.ln(operationName, "CreatePurchaseRequest"))
			{
				return new gLw();
			}

			throw new bv("500", Pi.Xt("The provider does not allow the \"{0}\" operation.", operationName));
		}

		public gyX()
		{
		}
	}
}
