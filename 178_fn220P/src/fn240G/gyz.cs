using System;
using System.Linq;

namespace fn240G
{
	internal class gyz : iMv
	{
		private MNN currentQuery;

		/// <summary>
		/// Resource information of the queried table.
		/// </summary>
		private gLN resource;

		private DF tableInfo;

		private gyH executor;

		/// <summary>
		/// Placeholders found in the select paths of the resource.
		/// </summary>
		private MFw<string, string> pathParameters;

		/// <summary>
		/// Runs the query and rethrows any error raised while fetching rows.
		/// </summary>
		public override iMH Tf(KF query)
		{
			// Serializes whole query runs on this instance, so the pendingError checked below
			// belongs to this run and not to a concurrent one.
			lock (this)
			{
				this.pendingError = null;
				iMH result = base.Tf(query);
				// Ty can only report a failed fetch as "no more rows", so it stores the error, and
				// the error is thrown here after the base run has finished.
				if (pendingError != null)
				{
					throw pendingError;
				}
				return result;
			}
		}
		
		/// <summary>
		/// Prepares the resource information and the executor before the query runs.
		/// </summary>
		protected internal override iMH Tj(MNN query)
		{
			currentQuery = query;
			this.queryTable = query.Pj();
			iDK<iXX> tableParameters = query.Gu();
			// A query that carries table parameters only registers them as IN parameters and
			// returns a schema-only result. No resource or executor is built for it.
			if (tableParameters != null && tableParameters.A() > 0)
			{
				using (iDw<iXX> items = tableParameters.U())
				{
					while (items.MoveNext())
					{
						U((object)items.Current, Mgv.IN);
					}
				}
				V(Mgy.SCHEMA);
				return new iMu(Mgy.SCHEMA);
			}
			// If the resource metadata cannot be loaded, initFailed is set instead of throwing.
			// Ty, Ta, Tn and CheckPathParameter then return early, and resource and tableInfo may
			// be null.
			try
			{
				this.resource = new gLN(cP.H(blt, this.queryTable.e(), true));
				this.tableInfo = cP.c(blt, this.queryTable.e());
				this.pathParameters = gLM.q(this.resource.dgo);
			}
			catch (Exception)
			{
				this.initFailed = true;
			}
			// BC calls this.executor.p, so the executor has to exist before base.Tj runs.
			this.CreateExecutor();
			iMH result = base.Tj(query);
			// Runs after base.Tj, so the parameters come from the executor state as it stands once
			// the base preparation is done.
			this.RegisterParameters();
			return result;
		}
		
		/// <summary>
		/// Fetches the next row; an error is kept and thrown later.
		/// </summary>
		protected internal override bool Ty(iDA row)
		{
			if(this.initFailed)
			{
				return false;
			}
			try
			{
				return this.executor.x(row);
			}
			catch (Exception ex)
			{
				// Stored rather than thrown, and rethrown by Tf. Only the last error of a run is
				// kept.
				this.pendingError = new bv("500", Pi.JR(ex));
				return false;
			}
		}
		
		/// <summary>
		/// Checks if further records are available to be fetched.
		/// </summary>
		protected internal override bool Ta(iDA row)
		{
			// initFailed is tested first, so this.resource is never dereferenced when it may be
			// null. More records are reported only for ReportsV4 and UsersV4, and never when
			// paging is done on the client.
			if (this.initFailed || !Pi.AQ(new string[] { "ReportsV4", "UsersV4" }, this.resource.dgn, true))
			{
				return false;
			}
			gyw connection = this.resource.g();
			return (connection.A() && !(this.resource.o == gyc.CLIENT));
		}
		
		protected internal override void Tn(MNN query)
		{
			if(this.initFailed)
			{
				return;
			}
			try 
			{
				// Errors here are swallowed. The query then runs without the schema-only switch.
				this.executor.x(this.resource.dgo, this.resource.i);
				if (this.executor.R() && this.executor.Y())
				{
					V(Mgy.SCHEMA);
				}
				return;
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// The first matching table rule decides. An MXR result marks the condition for the column,
		/// and null leaves it unmarked. For tables whose rule consults executor.p, a condition the
		/// executor accepts gives null even when its column is not in the listed set.
		/// </summary>
		protected internal override object BC(iXM condition, MNT target, string column)
		{
			string table = target.e();
			bool companyLevelAuth = gLM.H((Lc)blt);
			
			if (Pi.ln(table, "reportcomments") && !Pi.AQ(new string[] { "reportid", "userid" }, column, true))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "formfields") && !Pi.AQ(new string[] { "formid" }, column, true))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "paymentrequestdigest") && !Pi.AQ(new string[] { "paymentrequestdigestid" }, column, true))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.AA("expenses", table, true) && !Pi.AQ(new string[] { "reportid" }, column, true))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}

			if (Pi.AA("expensedetails", table, true) && !Pi.AQ(new string[] { "expenseid", "reportid" }, column, true))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}

			if (Pi.ln(table, "listitems") && !Pi.AQ(new string[] { "id", "listId" }, column, true))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "attendees") && !Pi.AQ(new string[] { "externalid" }, column, true))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "usersv4") && !Pi.AQ(new string[] { "id", "username" }, column, true))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
						
			if (Pi.AA(table, "expensegroupconfiguration", true) && !Pi.AQ(new string[] { "expensegroupconfigurationid", "loginid" }, column, true))
			{
				if(!this.executor.p(condition))
				{
					return null;
				}
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.AA(table, "trip", true) && !Pi.AQ(new string[] { "tripid", "loginid" }, column, true))
			{
				if(!this.executor.p(condition))
				{
					return null;
				}
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.AA(table, "reportdetails", true) && !Pi.AQ(new string[] { "reportid", "loginid" }, column, true))
			{
				if(!this.executor.p(condition))
				{
					return null;
				}
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (companyLevelAuth && Pi.ln(table, "ReceiptImages") && Pi.ln(column, "loginid"))
			{
				if(!this.executor.p(condition))
				{
					return null;
				}
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "locations") && Pi.ln(column, "id"))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "entries") && Pi.ln(column, "reportid"))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "LocalizedData") && Pi.ln(column, "type"))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "paymentrequestdigests") && !Pi.AQ(new string[] { "approvalstatuscode", "PaymentStatusCode" }, column, true))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "travelrequests") && Pi.ln("UserId", column))
			{
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			if (Pi.ln(table, "reports") && !Pi.AQ(new string[] { "loginid", "id" }, column, true))
			{
				if(!this.executor.p(condition))
				{
					return null;
				}
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 1);
			}
			
			// Placeholder keys are stored in lower case by gLM.i, so the column is lowered before
			// the lookup. With more than one of blz, only placeholder columns go on to the
			// path-parameter check.
			if (blz.SC() > 1 && !this.pathParameters.ContainsKey(column.ToLower()))
			{
				return null;
			}

			return this.CheckPathParameter(condition, target, column);
		}
		
		private object CheckPathParameter(iXM condition, MNT target, string column)
		{
			if(this.initFailed)
			{
				return null;
			}
			var columnInfo = this.tableInfo.D(column);
			if(columnInfo == null)
			{
				return null;
			}
			// Tables in nonPathParameterTables never count as having path parameters, even when
			// the column is flagged with other:isPathParameter.
			bool isPathParameter = !Pi.AQ(nonPathParameterTables, target.e(), true) && Pi.lP(columnInfo.yS("other:isPathParameter"), false);
			// The condition qualifies only when it is an equality, its left side is an iXF and its
			// right side is an iXJ or MNE. Any other shape returns null.
			if (condition.U() == iSA.Equals && isPathParameter && ((condition.i() is iXF) && (condition.A() is iXJ || condition.A() is MNE)))
			{
				// Uses 10 where every table rule in BC uses 1.
				return new MXR(MXR.It.AllocateOrDeallocateBoundRowsError, 10);
			}
			return null;
		}

		private bv pendingError = null;
		
		/// <summary>
		/// Creates the executor that requests the data from the service.
		/// </summary>
		private void CreateExecutor()
		{
			this.executor = new gyH();
			this.executor.Y(this.tableInfo);
			this.executor.t(this.currentQuery);
			this.executor.e(gLM.H((Lc)blt));
		}
		
		private void RegisterParameters()
		{
			if (this.executor == null)
			{
				return;
			}
			gER parameterTypes = this.executor.J().V();
			while (parameterTypes.Mu())
			{
				Mgv parameterType = (Mgv)parameterTypes.vz();
				using (gEP<object> values = this.executor.J().p(parameterType).g())
				{
					while (values.MoveNext())
					{
						object value = values.Current;
						// When the value is a key of N(), the A() of that condition is registered
						// instead of the value itself.
						if (this.N() != null && this.N().ContainsKey(value))
						{
							this.U((value as iXM).A(), parameterType);
							continue;
						}
						this.U(value, parameterType);
					}
				}
			}
		}

		/// <summary>
		/// Table of the query.
		/// </summary>
		MNT queryTable = null;

		private bool initFailed = false;

		private static string[] nonPathParameterTables = new string[] { "FiscalPeriod" };
	}

	internal class gLN
	{
		/// <summary>
		/// EntityObject for the given table
		/// </summary>
		public MRN U;
		
		/// <summary>
		/// Name of the given table.
		/// </summary>
		public string dgn;
		
		/// <summary>
		/// Internal entity name of the given table.
		/// </summary>
		public string l;
		
		/// <summary>
		/// select paths for a particular entity.
		/// </summary>
		public string[] dgo;

		/// <summary>
		/// delete path.
		/// </summary>
		public string d;

		/// <summary>
		/// insert path.
		/// </summary>
		public string n;
		
		/// <summary>
		/// update path.
		/// </summary>
		public string q;

		/// <summary>
		/// Path that addresses a single record by its id.
		/// </summary>
		public string i;

		/// <summary>
		/// Comma-separated list of additional repeat paths.
		/// </summary>
		public string w;

		/// <summary>
		/// The paging mode, determined by the 'other:pagingmode' attribute.
		/// </summary>
		public gyc o;

		/// <summary>
		/// Repeat path of the response, given by the attribute 'other:repeatpath'.
		/// </summary>
		public string y;

		/// <summary>
		/// To know if the request is an aggregate.
		/// </summary>
		public bool T;

		/// <summary>
		/// If the entity is an array of objects.
		/// </summary>
		public bool R;

		/// <summary>
		/// The connection information of this resource.
		/// </summary>
		private gyw connection;

		/// <summary>
		/// Content Type for fetching Response from Server
		/// </summary>
		private string contentType = "application/json";

		/// <summary>
		/// Constructor for ResourceInfo
		/// </summary>
		public gLN(MRN a)
		{
			this.U = a;
			this.dgn = a.U();
			this.o = this.K();
			// Defaults to "/json/" when the attribute is not set.
			this.y = Pi.lG(a.yS("other:repeatpath"), "/json/");
			this.T = Pi.lU(a.yS("other:hasaggregates"), false);
			this.w = a.yS("other:subrepeatpaths");
			// i must be set before the select, delete, insert and update paths, because each of
			// them falls back to it.
			this.i = a.yS("other:idurl");
			// Several select paths may be given, separated by commas. If none are given, the id
			// url is the only path.
			this.dgo = Pi.tU(Pi.lG(a.yS("other:selectpaths"), this.i), ",");
			this.d = Pi.lG(a.yS("other:deletepath"), this.i);
			this.n = Pi.lG(a.yS("other:insertpath"), this.i);
			this.q = Pi.lG(a.yS("other:updatepath"), this.i);
			this.l = Pi.lG(a.yS("other:internalNamme"), a.U());
			this.R = Pi.lU(a.yS("other:isArray"), false);
			// Looked up by the internal name l, so l has to be assigned first.
			this.connection = gyy.F(this.l);
			this.contentType = Pi.lG(a.yS("other:contenttype"), contentType);
		}
		
		/// <summary>
		/// To get the connection information of this resource.
		/// </summary>
		public gyw g()
		{
			var result = this.connection;
			return result;
		}
		
		/// <summary>
		/// Content Type of the request set by the mentioned custom attribute. Default = application/json;
		/// </summary>
		public string p()
		{
			var result = this.contentType;
			return result;
		}
		
		/// <summary>
		/// Get the paging mode to execute requests on this resource.
		/// </summary>
		private gyc K()
		{
			string pagingMode = this.U.yS("other:pagingmode");
			// A missing paging mode means NEXTLINK, while any unrecognised value gives UNKNOWN.
			if(Pi.hF(pagingMode))
			{
				return gyc.NEXTLINK;
			}
			if(Pi.ln(pagingMode, "CLIENT"))
			{
				return gyc.CLIENT;
			}
			if(Pi.ln(pagingMode, "NEXTLINK"))
			{
				return gyc.NEXTLINK;
			}
			if(Pi.ln(pagingMode, "NEXTPAGE"))
			{
				return gyc.NEXTPAGE;
			}
			if(Pi.ln(pagingMode, "NONE"))
			{
				return gyc.NONE;
			}
			if(Pi.ln(pagingMode, "HYBRID_TOKEN"))
			{
				return gyc.HYBRID_TOKEN;
			}
			return gyc.UNKNOWN;
		}

	}

	internal class gLi : TX
	{
		/// <summary>
		/// This XDOM element represents the In Predicate inside a given where.
		/// </summary>
		private iXM inPredicate = null;

		/// <summary>
		/// If the column of this condition is the login id or the user id.
		/// </summary>
		private bool isUserColumn = false;
		
		/// <summary>
		/// Constructor for WhereCondition
		/// </summary>
		public gLi(string a, string d, string e, string f) : base(a, d, e, f)
		{
			isUserColumn = (Pi.ln(e, "loginid") || Pi.ln(e, "userid"));
		}
		
		/// <summary>
		/// Set the In Predicate in a given where.
		/// </summary>
		public gLi m(iXM a)
		{
			this.inPredicate = a;
			var result = this;
			return result;
		}
		
		/// <summary>
		/// Get the private attribute to check if we have special columns like login, userid  - default false.
		/// </summary>
		public bool A()
		{
			var result = this.isUserColumn;
			return result;
		}
		
		/// <summary>
		/// Get the In Predicate in a given where.
		/// </summary>
		public iXM Y()
		{
			var result = this.inPredicate;
			return result;
		}
	}

	internal class gLM
	{
		/// <summary>
		/// Resolves the login id and the user id of the connection when one of them is missing.
		/// </summary>
		public static void U(ggH request)
		{
			Lc connection = (Lc)request.Qv("connection");
			string loginId = gLM.U(connection, "loginid");
			string userId = gLM.U(connection, "userid");
			
			// Nothing is resolved when both ids are already known.
			if(!Pi.hF(loginId) && !Pi.hF(userId))
			{
				return;
			}
			
			// CompanyLevelAuth always goes through resolver.U. Otherwise resolver.R runs only when
			// the user id is present, which means the login id is the one missing.
			if(gLM.H(connection))
			{	
				gLP resolver = new gLP();
				resolver.U(request);
			}
			else if(!Pi.hF(userId))
			{
				gLP resolver = new gLP();
				resolver.R(request);
			}
		}

		/// <summary>
		/// Resolves the user id and the login id for a connection without a running query.
		/// </summary>
		public static void l(KR connection)
		{
			try 
			{
				var request = new gFK().w();
				request.If("connection", connection);
				gLM.U(request);
			}
			catch(Exception)
			{
				// Resolution failures are logged and not rethrown, so opening the connection is
				// not blocked.
				gLM.q(connection, "Unable to resolve UserId and LoginId");
			}
		}

		/// <summary>
		/// Gets the value of a connection property, reading it from or storing it to the connection store.
		/// </summary>
		public static string U(Lc connection, string name)
		{
			// Property and store keys are always lower case. A missing property is read as an
			// empty string.
			name = name.ToLower();
			string value = Pi.lG(connection.fr(name), "");
			igK store = connection.dk();
			try
			{
				// An empty value is read back from the connection store, and a set value is
				// written to it. Store errors are ignored and the value read so far is returned.
				if(Pi.hF(value))
				{
					value = (string) cP.BV(store, name);
				}
				else
				{
					cP.s(store, name, (object) value);
				}
			}
			catch(Exception)
			{
			}
			return value;
		}

		/// <summary>
		/// Returns the placeholders of the select path that needs the fewest, preferring paths that have any.
		/// </summary>
		public static MFw<string, string> q(string[] paths)
		{
			MFw<string, string> result = new MFw<string, string>();
			foreach(var path in paths)
			{
				var placeholders = gLM.i(path);
				// An empty result is always replaced, so a path with placeholders wins over an
				// earlier one with none. Among paths that have placeholders, the fewest win and
				// ties keep the earlier path. For example, "/a", "/b/{id}", "/c/{x}/{y}" give
				// {id}.
				if(result.m() == 0)
				{
					result = placeholders;
					continue;
				} 
				if(placeholders.m() < result.m())
				{
					result = placeholders;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Collects the names in braces of the given path.
		/// </summary>
		public static MFw<string, string> i(string path)
		{
			bool inPlaceholder = false;
			gEc name = new gEc();
			MFw<string, string> placeholders = new MFw<string, string>();
			// For "/users/{UserId}/items", the key is "userid" with an empty value. A "{" that is
			// never closed adds nothing.
			foreach(char character in path.ToCharArray())
			{
				if(character == '{')
				{
					inPlaceholder = true;
					name.g(0);
				} 
				else if(character == '}')
				{
					inPlaceholder = false;
					placeholders.K(name.ToString().ToLower(), "");
				}
				else if(inPlaceholder)
				{
					name.dd(character);
				}
			}
			return placeholders;
		}

		/// <summary>
		/// Determines if the given table needs the user id and the login id resolved.
		/// </summary>
		public static bool l(KR connection, string table)
		{
			bool result = false;
			string[] tables = new string[]{"ReportComments","Expenses","ExpenseDetails","ReportsV4","usersv4","allocations"};
			if(Pi.ly(tables, table))
			{
				result = true;
			}
			else if(Pi.ln(table, "UsersV4"))
			{
				if(gLM.s((Lc) connection))
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Writes a message to the log of the connection.
		/// </summary>
		public static void q(KR connection, string message)
		{
			gLM.w(connection, message, (Eq)Ev.J);
		}
		
		/// <summary>
		/// Writes a message to the log of the connection.
		/// </summary>
		public static void w(KR connection, string message, Eq level)
		{
			bT log = connection.fB();
			if(log != null)
			{
				log.S(1, level, message);
			}
		}

		/// <summary>
		/// Get a new instance with the proper resource information for a new provider request.
		/// </summary>
		public static gS H(Lc connection, string url, string method)
		{
			gS request = cP.MF(connection);
			request.CH(url);
			request.ys(gLM.l());
			request.yX(gLM.GetAuthorizationHeader(connection));
			request.yl(method);
			request.H(method);
			return request;
		}

		/// <summary>
		/// Get the Authorization header.
		/// </summary>
		private static string GetAuthorizationHeader(Lc connection)
		{
			string prefix = "Bearer ";
			// Throws only when the token is empty and InitiateOAuth is OFF. In every other case
			// the header is "Bearer " followed by the token, which may be empty.
			if(Pi.hF(connection.fr("oauthaccesstoken")) && Pi.ln(connection.fr("InitiateOAuth"), "OFF"))
			{
				throw gLK.fG("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
			
			string Authorization = prefix + connection.fr("oauthaccesstoken");
			return Authorization;
		}

		/// <summary>
		/// Builds the GET request that reads the data of the resource.
		/// </summary>
		public static OR U(ggH request, gLN resource, DF table, ON handler, bool useJsonRoot, RS headers)
		{
			return U(request, MiN.GET, resource, table, handler, useJsonRoot, headers);
		}

		/// <summary>
		/// Builds the request for the resource, including the paths used for paging.
		/// </summary>
		public static OR U(ggH request, MiN method, gLN resource, DF table, ON handler, bool useJsonRoot, RS headers)
		{
			OH builder;
			iTH<string> repeatPaths = new iTH<string>();
			if(method == MiN.GET)
			{
				// Aggregate resources use the OF builder with A(true).
				if(resource.T)
				{
					builder = new OF(request);
					(builder as OF).A(true);
				}
				else
				{
					builder = new OH(request);
				}
				
				builder.K(1);
				builder.N('/');
				builder.i(true);
				// Next-page link paths are added only for server-side paging modes. CLIENT and
				// NONE never follow links.
				if (resource.o != gyc.CLIENT && resource.o != gyc.NONE)
				{
					builder.A(gLM.q());
				}
				builder.Y(false);
				// The resource repeat path is used unless the JSON root is forced or the path is
				// empty. In both of those cases "/json/" is used.
				if(!useJsonRoot && !Pi.hF(resource.y))
				{
					repeatPaths.Add(resource.y);
				}
				else 
				{
					repeatPaths.Add("/json/");
				}
				if(!Pi.hF(resource.w))
				{
					string[] subPaths = Pi.tU(resource.w, ",");
					foreach(string subPath in subPaths)
					{
						repeatPaths.Add(subPath);
					}
				}
				builder.Lk(gLM.l(resource, table, useJsonRoot, 0));
			}
			else
			{
				// Requests other than GET get no column mapping and read from "/json".
				builder = new OH(request);
				repeatPaths.Add("/json");
			}

			if(headers != null)
			{
				builder.p(headers);
			}
			builder.LO(repeatPaths);
			if(handler != null)
			{
				builder.t(handler);
			}
			return builder;
		}
		
		/// <summary>
		/// Builds the request related with aggregate responses.
		/// </summary>
		public static OR l(ggH request, gLN resource, DF table, ON handler, bool useJsonRoot, RS headers)
		{
			Av builder = new Av(request);
			builder.s(false);
			builder.l(true);
			// Mode 1 leaves out the paging columns that mode 0 adds for CLIENT and NEXTLINK
			// resources.
			builder.hj(gLM.l(resource, table, useJsonRoot, 1));
			
			iTH<string> repeatPaths = new iTH<string>();
			repeatPaths.Add(resource.y);
			if(!Pi.hF(resource.w))
			{
				string[] subPaths = Pi.tU(resource.w, ",");
				foreach(string subPath in subPaths)
				{
					repeatPaths.Add(subPath);
				}
			}

			if(handler != null)
			{
				builder.g(handler);
			}
			if(headers != null)
			{
				builder.J(headers);
			}
			builder.hC(repeatPaths);
			return builder;
		}
		
		/// <summary>
		/// Get a new instance of the headers of a given request.
		/// </summary>
		public static RS U()
		{
			RS headers = new RS(gLM.l());
			return headers;
		}
		
		/// <summary>
		/// Copies the response headers with the given names to the request, or throws the error of the response.
		/// </summary>
		public static void U(ggH request, RS response, iTH<string> names, MFw<string, string> defaults)
		{
			// On success, the named headers are copied from the response and a missing header
			// takes its value from defaults. On failure the request is marked with 0 and a 500
			// error is thrown.
			bv error = response.U();
			if(error == null)
			{
				gOX header = request.vf();
				header.df(request.vB().vP());
				Pi.QQ(request.vB(), header, false);
				gyP.b(request, 1);
				using (gEP<string> headerNames = names.g())
				{
					while (headerNames.MoveNext())
					{
						string name = headerNames.Current;
						string value = header.du(name);
						if((value == null) && defaults.ContainsKey(name))
						{
							value = defaults.p(name);
						}
						if(value != null)
						{
							request.vB().Ik(name, value);
						}
					}
				}
				request.vC();
			}
			else
			{
				gyP.b(request, 0);
				throw new bv("500", Pi.JR(error));
			}
		}

		/// <summary>
		/// Maps the response paths of the columns to the column names.
		/// </summary>
		public static gEE l(gLN resource, DF table, bool useJsonRoot, int mode)
		{
			gEE columns = new gEE();
			
			string root;
			if(useJsonRoot)
			{
				root = "/json/";
			}
			else
			{
				root = resource.y;
			}
			Aw pathBuilder = new Aw(new Tc(2, 1));
			gEc path = new gEc();
			foreach(MMq column in table.Y())
			{
				// The response path falls back in this order: other:path, then
				// other:aggregatepath, then the column name.
				string columnPath = column.yS("other:path");
				if(Pi.hF(columnPath))
				{
					columnPath = column.yS("other:aggregatepath");
				}
				if(Pi.hF(columnPath))
				{
					columnPath = column.U();
				}
				path.g(0);
				path.dd(x(root, columnPath, pathBuilder));
				if(path.R(".") > -1)
				{
					path.SB(1, "[").dd("]");
				}
				columns.F(path.ToString(), column.U());
			}
			
			// Client-side paging reads page counters from two response shapes. Both the
			// ConnectResponse and the page forms map to TotalPages and CurrentPage.
			if(mode == 0 && resource.o == gyc.CLIENT)
			{
				columns.F("/json/totalResults", "TotalResults");
				columns.F("/json/ConnectResponse/Metadata/Paging/TotalPages", "TotalPages");
				columns.F("/json/ConnectResponse/Metadata/Paging/CurrentPage", "CurrentPage");
				columns.F("/json/page/totalPages", "TotalPages");
				columns.F("/json/page/number", "CurrentPage");
			}
			else if(mode == 0 && resource.o == gyc.NEXTLINK)
			{
				// Both link locations map to the same column that carries the next-page token.
				columns.F("/json/links", "nextpagetokenaggregate");
				columns.F("/json/operations/", "nextpagetokenaggregate");
			}
			
			return columns;
		}
		
		/// <summary>
		/// Returns the lower-case names of the given columns that match the column condition.
		/// </summary>
		public static iTH<string> c(MMq[] columns)
		{
			iTH<string> names = new iTH<string>();
			foreach(MMq column in columns)
			{
				if(column.s())
				{
					names.Add(column.U().ToLower());
				}
			}
			return names;
		}

		/// <summary>
		/// Given a url , get the value of the querystring parameter specified.
		/// </summary>
		public static string i(string url, string parameter)
		{
			// Matches the first occurrence of the text anywhere in the url and returns null when
			// it is absent. The value ends at the next "&" or at the end of the url.
			int start = url.IndexOf(parameter);
			if(start == -1)
			{
				return null;
			}
			url = gEF.V(url, start);
			int end = url.IndexOf("&");
			return gEF.J(url, 0, (end == -1 ? url.Length : end));
		}

		/// <summary>
		/// Get the instance url of the service, from the ConcurInstanceUrl or the GeoLocation connection property.
		/// </summary>
		public static string K(Lc connection)
		{
			String v;
			// Without GeoLocation, the us2 instance is the fallback.
			if(!Pi.hF(connection.fr("GeoLocation")))
			{
				v = connection.fr("GeoLocation");
			}
			else
			{
				v = "https://us2.api.concursolutions.com";
			}
			
			String ConcurInstanceUrl = connection.fr("ConcurInstanceUrl");
			if(!Pi.hF(ConcurInstanceUrl))
			{
				try
				{
					// Any concursolutions.com host is normalised to the www instance. An
					// unparsable url is dropped, and GeoLocation or the default is used instead.
					Tz uri = new Tz(ConcurInstanceUrl);
					if(Pi.ln(uri.F(), "concursolutions.com"))
					{
						ConcurInstanceUrl = "https://www.concursolutions.com";
					}
				} 
				catch(Exception)
				{
					ConcurInstanceUrl = null;
				}
			}
			string ret = Pi.lG(ConcurInstanceUrl, v);
			return ret;
		}

		/// <summary>
		/// Join base url and the path to make a valid and complete request url.
		/// </summary>
		public static string w(string baseUrl, string path)
		{
			string result = "";
			try
			{
				if(!baseUrl.EndsWith("/"))
				{
					baseUrl += "/";
				}
				result = (new System.Uri(new System.Uri(baseUrl), path)).ToString();
			}
			catch(Exception ex)
			{
				// Every error from joining is rethrown as bv with an empty code.
				throw new bv("", Pi.JR(ex));
			}
			return result;
		}
		
		/// <summary>
		/// Here we put together the base path and the path we're looking for in a given entity.
		/// </summary>
		public static string x(string basePath, string path, Aw builder)
		{
			// The builder is shared across columns by the caller, so it is reset on every call.
			builder.F();
			
			foreach(string part in Pi.AD(basePath, true, "/")) 
			{
				builder.p(part);
			}
			foreach(string part in Pi.AD(path, true, "/"))
			{
				// ".." removes the previous segment, so a column path can step out of the repeat
				// path.
				if(part.Equals(".."))
				{
					builder.g();
				}
				else
				{
					builder.p(part);
				}
			}
		
			string ret = builder.ToString();
			return ret;
		}

		/// <summary>
		/// Builds the query string from the given conditions.
		/// </summary>
		public static string q(iTH<TX> conditions, bool encode, bool addQuestionMark, bool encodeFully)
		{
			gEc query = new gEc("");
			int count = conditions.SC();
			// The "?" is added only when at least one condition exists and it was requested.
			if(count > 0 && addQuestionMark)
			{
				query.dd("?");
			}
			for(int index = 0; index < count; index++)
			{
				// Each entry is name + operator + value. For example, id, "=" and 5 give "id=5",
				// and entries are joined with "&".
				query.dd(conditions.IX(index).E + conditions.IX(index).c);

				if(encode)
				{
					query.dd((encodeFully ? Pi.hc(conditions.IX(index).v) : Pi.hR(conditions.IX(index).v)));
				}
				else
				{
					query.dd(conditions.IX(index).v);
				}
				if(index != count - 1)
				{
					query.dd("&");
				}
			}
			string result = query.ToString();
			return result;
		}

		/// <summary>
		/// Defines the paths where the error message of a response can be found.
		/// </summary>
		public static MFw<string, string[]> l()
		{
			MFw<string, string[]> settings = new MFw<string, string[]>();
			MFw<string, string[]> target = settings;
			// These paths are all candidate locations for the error message in JSON and XML error
			// responses.
			target.K("errormessagepath", new string[]{"/json/errors/[1]/errorMessage","/json/Message","/json/Error/Message","/json/detail","/json/error_description","/json/errorMessage","/Error","/exception-result/errors/error/","/Error/Message","/json/errors/errorMessage"});
			MFw<string, string[]> result = settings;
			return result;
		}

		/// <summary>
		/// Define the possible paths that may be in a response of a given platform where we can find a link to get more data.
		/// </summary>
		public static iTH<string> q()
		{
			iTH<string> paths = new iTH<string>();
			paths.Add("/json/next/href");
			paths.Add("/json/next");
			paths.Add("/json/NextPage");
			paths.Add("/json/nextCursor");
			iTH<string> result = paths;
			return result;
		}
		
		/// <summary>
		/// Determine if the given instance is in CompanyLevelAuth Mode.
		/// </summary>
		public static bool H(Lc connection)
		{
			bool ret = Pi.ln(connection.fr("AuthScheme"), "CompanyLevelAuth");
			return ret;
		}
		
		/// <summary>
		/// Determine if the given instance is in OAuth Mode.
		/// </summary>
		public static bool s(Lc connection)
		{
			bool ret = Pi.ln(connection.fr("AuthScheme"), "OAuth");
			return ret;
		}
		
		/// <summary>
		/// if we are requesting a Trip Entity then we need extra calls that we will attach transparently to the users.
		/// </summary>
		public static ON i(gLN resource, DF table, ON handler, bool aggregate)
		{
			// Only trip resources get the gLv wrapper around the handler. Every other resource
			// keeps its handler unchanged.
			if(Pi.AA(resource.dgn, "trip", true))
			{
				handler = new gLv(resource, table, handler);
			}
			
			return handler;
		}
		
		/// <summary>
		/// Returns the value, or throws when it is not set.
		/// </summary>
		public static string c(string value, string name)
		{
			if(Pi.hF(value))
			{
				String code = "500";
				// The name is passed as the {0} argument, giving for example "UserId must be
				// set.".
				String message = "{0} must be set.";
				object[] arguments = new object[]{name};
				throw gLK.fG(code, message, arguments);
			}
			return value;
		}
		
		/// <summary>
		/// Get the proper request builder for JSON or XML content.
		/// </summary>
		public static OR w(ggH request, string contentType, ON handler, RS headers)
		{
			try
			{
				// Only text/xml and application/xml select the XML builder rooted at "/". Every
				// other content type is read as JSON from "/json".
				if(Pi.AA(contentType, "text/xml", true) || Pi.AA(contentType, "application/xml", true))
				{
					Av xmlBuilder = new Av(request);
					if(handler != null)
					{
						xmlBuilder.g(handler);
					}
					xmlBuilder.J(headers);
					xmlBuilder.i("/");
					return xmlBuilder;
				}
				OH jsonBuilder = new OH(request);
				if(handler != null)
				{
					jsonBuilder.t(handler);
				}
				jsonBuilder.p(headers);
				jsonBuilder.e("/json");
				return jsonBuilder;
			}
			catch(Exception)
			{
			}
			// Any failure while building gives null, so callers must handle a missing builder.
			return null;
		}
	}
}
