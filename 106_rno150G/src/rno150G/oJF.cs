/*
 * Turns SQL-style queries into the service's query text and runs the search, update and
 * connection-test operations against it. oJP's static constructor registers the operation classes
 * by name, a COUNT column function and QueryValueProviderFactory, which hands out
 * QueryValueProvider instances that delegate to oJT. oJT derives QBOSelect, QBOWhere and
 * QBOOrderBy values from the parsed statement and its column metadata. OnlineSearchOperation reads
 * attributes of those same names from the "_query" object, builds a SELECT ... STARTPOSITION ...
 * MAXRESULTS statement and dispatches "qbippGetObject", following page overrides.
 * OnlineUpdateOperation dispatches "qbippUpdateObject" and then walks the results against an
 * expected key.
 */
using System;

namespace rno150G {
	/// <summary>
	/// Search operation: gathers its settings from the "_query" and "_connection" objects of the
	/// language service and collects every result passed to gY into q.
	/// </summary>
	internal class OnlineSearchOperation : oJx, nx, ii {

		public void ga(oQY context) {
            // this.t(context) runs before anything else here reads bxx, bxy or K, so it must stay
            // the first call.
            this.t(context) ;
            oWK language = (oWK)context.oF("language.service") ;
            oKG query = language.oo("_query") ;
            oKG connection = language.oo("_connection") ;
            // Checked before any column or paging work, so a connection without a usable companyid
            // fails with oYY and nothing is dispatched.
            if (oYG.ud(connection.GetAttr("companyid"))) {
                throw new oYY("The CompanyID must be specified in order to communicate with QuickBooks Online.") ;
            }
            string table = query.GetAttr("Table") ;
            string selectColumns = query.GetAttr("SelectColumns") ;
            // Stays empty unless K matches one of the three accepted kinds; the check further down
            // turns an empty value into the oYY error.
            string operation = "" ;
            if (K.Equals("IPPTransaction") || K.Equals("IPPEntity") || K.Equals("IPPLineItem")) {
                string includeColumns = context.oY().GetAttr("includecolumns") ;
                // The includecolumns attribute of context.oY() is passed through this.d together
                // with the query's table, and that result is what gets stored and also feeds the
                // final else branch below.
                includeColumns = this.d(context, (ii)this, includeColumns, query.GetAttr("Table")) ;
                bxy.SetAttr("includecolumns", includeColumns) ;
                // Three cases: "*" without includelineitems on a transaction or entity stays "*";
                // "*" with childtables set, or with K equal to IPPLineItem, widens to "*,Line.*";
                // anything else becomes the include columns with underscores turned into dots,
                // e.g. "Line_Amount" becomes "Line.Amount".
                if (selectColumns.Equals("*") && !oYG.K(connection.GetAttr("includelineitems"), false) && (K.Equals("IPPTransaction") || K.Equals("IPPEntity"))) {
                    selectColumns = "*" ;
                } else if (selectColumns.Equals("*") && (!oYG.ud(context.oD("childtables")) || K.Equals("IPPLineItem"))) {
                    selectColumns = "*,Line.*" ;
                } else {
                    selectColumns = includeColumns.Replace("_", ".") ;
                }
                bxy.SetAttr("selectcolumns", selectColumns) ;
                operation = "qbippGetObject" ;
                // A direct id wins. Otherwise the value read from bxx under the key P + "Id" is
                // used as the parent id, and parenttype decides whether it goes to objectid or
                // transactionid.
                if (!oYG.ud(bxx.oD("id"))) {
                    if (K.Equals("IPPTransaction")) {
                        bxy.SetAttr("transactionid", bxx.oD("id")) ;
                    } else if (K.Equals("IPPEntity")) {
                        bxy.SetAttr("objectid", bxx.oD("id")) ;
                    }
                } else if (!oYG.ud(bxx.oD(P + "Id"))) {
                    string parentId = bxx.oD(P + "Id") ;
                    if (bxx.oD("parenttype").Equals("IPPEntity")) {
                        bxy.SetAttr("objectid", parentId) ;
                    } else if (bxx.oD("parenttype").Equals("IPPTransaction")) {
                        bxy.SetAttr("transactionid", parentId) ;
                    }
                    // Line items get an Id made of the parent id and the value read under key D,
                    // joined by "|": parent "12" and line "3" give "12|3". Without that value the
                    // bare parent id is used.
                    if (K.Equals("IPPLineItem")) {
                        if (!oYG.ud(bxx.oD(D))) {
                            bxy.SetAttr("Id", parentId + "|" + bxx.oD(D)) ;
                        } else {
                            bxy.SetAttr("Id", parentId) ;
                        }
                    }
                }
            }
            if (oYG.ud(operation)) {
                throw new oYY("The object type must be KnownList, KnownTransaction, LineItem, List, or Transaction.") ;
            }
            // Zero means no limit; it is only replaced when the query's limit attribute passes the
            // oYG.ud check.
            int limit = 0 ;
            if (!oYG.ud(query.GetAttr("limit"))) {
                limit = oYG.uE(query.GetAttr("limit")) ;
            }
            string where = query.GetAttr("QBOWhere") ;
            string select = query.GetAttr("QBOSelect") ;
            if (oYG.ud(select)) {
                select = "*" ;
            }
            string orderBy = query.GetAttr("QBOOrderBy") ;
            int page = 1 ;
            int requestedLimit = limit ;
            // The offset is used directly as the page (start position) and is raised to at least
            // 1.
            if (!oYG.ud(query.GetAttr("offset"))) {
                page = oYG.uE(query.GetAttr("offset")) ;
                if (page < 1) {
                    page = 1 ;
                }
            }
            // A positive limit is shifted by the start page: with offset 3 and limit 10, page is 3
            // and limit becomes 13. requestedLimit keeps the original 10 for sizing the chunk.
            if (limit > 0) {
                limit += page ;
            } else {
                limit = 0 ;
            }
            // A rows@next value in bxx replaces the page taken from the offset, but the limit
            // above was already computed from the offset page.
            if (!oYG.ud(bxx.oD("rows@next"))) {
                page = oYG.uE(bxx.oD("rows@next")) ;
            }
            // The chunk starts at oJx.I. The connection's pagesize can only lower it (it must lie
            // strictly between 0 and oJx.I), and a positive requested limit lowers it further:
            // limit 10 with oJx.I above 10 gives a chunk of 10.
            int chunkSize = oJx.I ;
            if (!oYG.ud(connection.GetAttr("pagesize"))) {
                int pageSize = oYG.uE(connection.GetAttr("pagesize")) ;
                if (pageSize > 0 && pageSize < oJx.I) {
                    chunkSize = pageSize ;
                }
            }
            if (chunkSize > requestedLimit && requestedLimit > 0) {
                chunkSize = requestedLimit ;
            }
            // Only this first request is built from the offset or rows@next page; any later pages
            // come from the override loop.
            string statement = this.BuildQuery(select, where, orderBy, page, chunkSize) ;
            bxy.SetAttr("query", statement) ;
            bxy.SetAttr("limit", string.Concat(limit)) ;
            bxy.SetAttr("chunksize", string.Concat(chunkSize)) ;
            bxy.SetAttr("page", string.Concat(page)) ;
            // q is emptied before each dispatch, so after the loop it holds only what gY collected
            // from the last request.
            q.Clear() ;
            ((oQC)context).mT(oJx.bya.t(operation), bxy, this) ;
            // Paging continues only while q.A() is 1 and that single result carries
            // nextpageoverride. The new start page is parsed with a default of 0, and 0 ends the
            // loop rather than sending STARTPOSITION 0.
            while (q.A() == 1 && !oYG.ud(((oQe)q.i(0)).c("nextpageoverride"))) {
                // if the service ended this page with the 'next page' value, load the next page...
                page = oYG.i(((oQe)q.i(0)).c("nextpageoverride"), 0) ;
                if (page == 0) {
                    break ;
                }
                statement = this.BuildQuery(select, where, orderBy, page, chunkSize) ;
                bxy.SetAttr("query", statement) ;
                bxy.SetAttr("page", string.Concat(page)) ;
                q.Clear() ;
                ((oQC)context).mT(oJx.bya.t(operation), bxy, this) ;
            }
            // bxz is rewritten with a "qb:" prefix and lower-cased after the search, e.g. "Id"
            // becomes "qb:id".
            if (!oYG.ud(bxz)) {
                bxz = "qb:" + bxz.ToLower() ;
            }
            this.d(true) ;
		}

		/// <summary>
		/// Builds the query text in a fixed clause order, e.g. select "*", where "Active = 'true'",
		/// orderBy "Name ASC", page 3, chunk 10 give "SELECT * FROM " + P + " WHERE Active = 'true'
		/// ORDERBY Name ASC STARTPOSITION 3 MAXRESULTS 10". WHERE and ORDERBY are added only when
		/// oYG.ud lets them through, while STARTPOSITION and MAXRESULTS are always appended.
		/// </summary>
		private string BuildQuery(string select, string where, string orderBy, int startPosition, int maxResults) {
            string statement = "SELECT " + select + " FROM " + P ;
            if (!oYG.ud(where)) {
                statement = statement + " WHERE " + where ;
            }
            if (!oYG.ud(orderBy)) {
                statement = statement + " ORDERBY " + orderBy ;
            }
            statement += " STARTPOSITION " + startPosition ;
            statement += " MAXRESULTS " + maxResults ;
            return statement ;
		}

		/// <summary>
		/// Builds the operation's descriptive markup line by line through ohP.kh and returns it as
		/// one string.
		/// </summary>
		public string Ym() {
            ohP info = new ohP() ;
            info.kh("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>") ;
            info.kh("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />") ;
            info.kh("<input name='objecttype'      desc='The type of object. For instance, IPPTransaction or IPPEntity.' value='IPPTransaction, IPPEntity, IPPLineItem' required='true' />") ;
            info.kh("<input name='id'              desc='The Id of the object if performing a get operation.' />") ;
            info.kh("<input name='linekey'         desc='The line item key if the object type requires it.' />") ;
            info.kh("<input name='querytype'       desc='The type of query to use. Required if the object type is List or Transaction.' />") ;
            info.kh("<input name='conn'            desc='The connection property.' />") ;
            info.kh("<input name='*'               desc='Inputs may vary for various operations.' />") ;
            info.kh("<output name='id'             desc='Id of the returned entity.' />") ;
            info.kh("<output name='*'              desc='Entities may be returned with many values.' />") ;
            info.kh("</rsb:info>") ;
            return info.ToString() ;
		}

		/// <summary>
		/// Callback for each item the dispatched operation produces: the item is cast to oKT, and
		/// the result of S() is appended to q.
		/// </summary>
		public void gY(oKG item) {
            oQe result = ((oKT)item).S() ;
            q.Add(result) ;
		}
	}

	/// <summary>
	/// Connection test: runs a fixed CompanyInfo query through "qbippGetObject" with Lk, which
	/// takes no result callback, unlike the mT calls in the other operations.
	/// </summary>
	internal class OnlineTestConnectionOperation : oJx, nx {

		public void ga(oQY context) {
            // bxy is taken fresh from context.oo() here rather than set up through this.t as in
            // the other operations, and oJW.d is then applied to the context and bxy.
            bxy = context.oo() ;
            oWK language = (oWK)context.oF("language.service") ;
            oKG connection = language.oo("_connection") ;
            oJW.d(context, bxy) ;
            // first and second are computed through oJW.P and oJW.q, but neither is read again in
            // this method.
            string first = oJW.P(context) ;
            string second = oJW.q(context) ;
            if (oYG.ud(connection.GetAttr("companyid"))) {
                throw new oYY("The company Id must be specified in the connection.") ;
            }
            // callbackurl and authmode are explicitly blanked before the fixed CompanyInfo query
            // is set.
            bxy.SetAttr("callbackurl", "") ;
            bxy.SetAttr("authmode", "") ;
            bxy.SetAttr("entityname", "CompanyInfo") ;
            bxy.SetAttr("query", "SELECT * FROM CompanyInfo") ;
            string operation = "qbippGetObject" ;
            ((oQC)context).Lk(oJx.bya.t(operation), bxy) ;
		}

		public string Ym() {
            ohP info = new ohP() ;
            info.kh("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks IPP.'>") ;
            info.kh("<output name='success'        desc='Whether the test was successful or not.' />") ;
            info.kh("</rsb:info>") ;
            return info.ToString() ;
		}
	}

	/// <summary>
	/// Update operation: builds the id, dispatches "qbippUpdateObject" and then reorders or trims q
	/// against the value expected under key D.
	/// </summary>
	internal class OnlineUpdateOperation : oJx, nx, ii {

		public void ga(oQY context) {
            this.t(context) ;
            oWK language = (oWK)context.oF("language.service") ;
            oKG query = language.oo("_query") ;
            oKG connection = language.oo("_connection") ;
            if (oYG.ud(connection.GetAttr("companyid"))) {
                throw new oYY("The CompanyID must be specified in order to communicate with QuickBooks Online.") ;
            }
            string table = query.GetAttr("Table") ;
            string operation = "" ;
            if (K.Equals("IPPTransaction") || K.Equals("IPPEntity") || K.Equals("IPPLineItem")) {
                operation = "qbippUpdateObject" ;
                string id = bxx.oD("id") ;
                // For line items that have both a line value (key D) and a parent value (key P +
                // "id"), the id becomes "parent|line", e.g. "12|3". Otherwise the plain id from
                // bxx is used.
                if (!oYG.ud(bxx.oD(D)) && !oYG.ud(bxx.oD(P + "id")) && K.Equals("IPPLineItem")) {
                    id = bxx.oD(P + "id") + "|" + bxx.oD(D) ;
                }
                bxy.SetAttr("id", id) ;
                this.t(context, (ii)this, table) ;
                // The include columns here always start from "*", so they do not depend on any
                // requested column list.
                string includeColumns = this.d(context, (ii)this, "*", query.GetAttr("Table")) ;
                bxy.SetAttr("includecolumns", includeColumns) ;
            }
            if (oYG.ud(operation)) {
                throw new oYY("The object type must be IPPTransaction, IPPEntity, or IPPLineItem.") ;
            }
            // q is cleared so that only results from this update, collected through gY, are
            // examined below.
            q.Clear() ;
            ((oQC)context).mT(oJx.bya.t(operation), bxy, this) ;
            // Runs only when bxz passes oYG.ud. The key name gets the same "qb:" prefix and
            // lower-casing as in search, and each result's value under it is compared with
            // context.oD(D).
            if (!oYG.ud(bxz)) {
                string expected = context.oD(D) ;
                bxz = "qb:" + bxz.ToLower() ;
                // Index 0 is never passed to q.P with its own index. A later result that lacks the
                // key or holds a different value is passed to q.P(index); one that matches
                // triggers q.P(0) instead. Each q.P call is followed by index-- so the same
                // position is examined again.
                for (int index = 0 ; index < q.A() ; index++) {
                    oQe result = (oQe)q.i(index) ;
                    if (!oYG.ud(result.c(bxz))) {
                        if (!expected.Equals(result.c(bxz))) {
                            if (index > 0) {
                                q.P(index) ;
                                index-- ;
                            }
                        } else {
                            if (index > 0) {
                                q.P(0) ;
                                index-- ;
                            }
                        }
                    } else {
                        if (index > 0) {
                            q.P(index) ;
                            index-- ;
                        }
                    }
                }
            }
            this.d(false) ;
		}

		/// <summary>
		/// Builds the update operation's descriptive markup the same way as the search operation
		/// does.
		/// </summary>
		public string Ym() {
            ohP info = new ohP() ;
            info.kh("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>") ;
            info.kh("<input name='entityname'      desc='The name of the entity being updated.' />") ;
            info.kh("<input name='id'              desc='The Id of the object if performing an update on a base object.' />") ;
            info.kh("<input name='lineid'          desc='The line Id of a line item object.' />") ;
            info.kh("<input name='objecttype'      desc='The type of object. For instance, IPPTransaction, IPPEntity.' value='IPPTransaction, IPPEntity, IPPLineItem' required='true' />") ;
            info.kh("<input name='linekey'         desc='The line item key if the object type requires it.' />") ;
            info.kh("<input name='conn'            desc='The connection property.' />") ;
            info.kh("<input name='*'               desc='Inputs may vary for various operations.' />") ;
            info.kh("<output name='id'             desc='Id of the returned entity.' />") ;
            info.kh("<output name='*'              desc='Entities may be returned with many values.' />") ;
            info.kh("</rsb:info>") ;
            return info.ToString() ;
		}

		/// <summary>
		/// Same callback as in search: each produced item is cast to oKT and the result of S() is
		/// added to q.
		/// </summary>
		public void gY(oKG item) {
            oQe result = ((oKT)item).S() ;
            q.Add(result) ;
		}
	}

	/// <summary>
	/// Static registry state. The static constructor fills d with settings, registers the
	/// value-provider factory and the COUNT function, and maps uppercase operation names to the
	/// classes that run them.
	/// </summary>
	internal class oJP {

		public static bool g = false ;
		public static bool A = false ;
		/// <summary>
		/// The function names listed here are COUNT only, the same name the static constructor
		/// registers.
		/// </summary>
		public static string[] I = new string[]{"COUNT"} ;
		public static string[] U = new string[]{"CreateAPAgingDetailReport.RSB", "CreateAPAgingSummaryReport.RSB", "CreateARAgingDetailReport.RSB", "CreateARAgingSummaryReport.RSB", "CreateBalanceSheetSummaryReport.RSB", "CreateCustomerBalanceDetailReport.RSB", "CreateCustomerBalanceReport.RSB", "CreateCustomerIncomeReport.RSB", "CreateCustomerSalesReport.RSB", "CreateExpensesByVendorReport.RSB", "CreateGeneralLedgerDetailReport.RSB", "CreateInventoryValuationSummaryReport.RSB", "CreateProfitAndLossDetailReport.RSB", "CreateProfitAndLossSummaryReport.RSB", "CreateSalesByClassReport.RSB", "CreateSalesByDepartmentReport.RSB", "CreateSalesByProductReport.RSB", "CreateStatementOfCashFlowReport.RSB", "CreateTrialBalanceReport.RSB", "CreateVendorBalanceDetailReport.RSB", "CreateVendorBalanceReport.RSB"} ;
		public static ode<string, System.Type> P = new ode<string, System.Type>() ;
		public static ode<string, System.Type> q = null ;
		public static Jd d = new Jd() ;

		/// <summary>
		/// Runs once, before the first use of any oJP member, so the registrations below are in
		/// place before anything reads P or d.
		/// </summary>
		static oJP() {
            d.A("UseOAuth=*") ;
            d.A("HasEmbeddedOAuthToken=False") ;
            d.A("ReplicationTimeCheckColumn=MetaData_LastUpdatedTime") ;
            d.A("ReplicationSupportDeleted=true") ;
            d.A("ReplicationGetDeletedBuffer=false") ;
            LL.H(new QueryValueProviderFactory()) ;
            // COUNT takes exactly one argument, has data type "int" and is constructed with useKey
            // true, so values are looked up by column key.
            Jn.H(new CountColumnFunction("COUNT", "int", 1, 1, true)) ;
            // P maps each uppercase operation name to its type. Search, test-connection and update
            // point to the classes in this document.
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEADD", typeof(oJr)) ;
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINECREATEREPORTSCHEMA", typeof(oJQ)) ;
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEDELETE", typeof(oJA)) ;
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEEXECUTEREPORT", typeof(oJb)) ;
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEGETDELETED", typeof(oJs)) ;
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINESEARCH", typeof(OnlineSearchOperation)) ;
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINETESTCONNECTION", typeof(OnlineTestConnectionOperation)) ;
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEUPDATE", typeof(OnlineUpdateOperation)) ;
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEEXECUTESTOREDPROCEDURE", typeof(oJd)) ;
            P.j("MELMETRO.QUICKBOOKSONLINEADOOPS.ONLINEEXECUTEOAUTHOP", typeof(oJK)) ;
		}
	}

	/// <summary>
	/// Column function whose value is read straight from the row instead of being computed, using
	/// either the column key or the column's lower-cased s value.
	/// </summary>
	internal sealed class CountColumnFunction : Ji {
		private bool useColumnKey ;
		public CountColumnFunction(string name, string dataType, int minArguments, int maxArguments, bool useKey) : base(name, dataType, minArguments, maxArguments) {
			useColumnKey = useKey ;
		}

		/// <summary>
		/// With useColumnKey the attribute name comes from iK.l(column); otherwise it is column.s
		/// lower-cased, e.g. "Total" reads row attribute "total".
		/// </summary>
		public override string p(oKG row, eo column, string[] arguments, string[] options) {
            if (useColumnKey) {
                string key = iK.l(column) ;
                return row.GetAttr(key) ;
            } else {
                return row.GetAttr(column.s.ToLower()) ;
            }
		}

		public override bool YC() {
            return true ;
		}

		/// <summary>
		/// Reports the same flag that chose key-based lookup in p.
		/// </summary>
		public override bool YN() {
            return useColumnKey ;
		}
	}

	/// <summary>
	/// Thin wrapper: both overrides forward to a private oJT instance, so the cached table name
	/// lives as long as this provider.
	/// </summary>
	internal class QueryValueProvider : JZ {

		private oJT inner = new oJT() ;
		public override ohx<string> Yp() {
            ohx<string> names = inner.Yp() ;
            return names ;
		}

		public override string aa(string name, iA context) {
            string value = inner.aa(name, context) ;
            return value ;
		}
	}

	/// <summary>
	/// Supplies the QBOOrderBy, QBOWhere and QBOSelect values on top of its base provider and falls
	/// back to the base for every other name.
	/// </summary>
	internal class oJT : Lm {

		/// <summary>
		/// Filled on the first BuildValue call and reused afterwards. It is read from
		/// context.O(true) and is not used again by the code shown.
		/// </summary>
		private string tableName = "" ;
		public static string t = "QBOOrderBy" ;
		public static string R = "QBOWhere" ;
		public static string h = "QBOSelect" ;
		/// <summary>
		/// Adds the three derived names to the base list, so consumers see them next to the base
		/// provider's own names.
		/// </summary>
		public override ohx<string> Yp() {
            ohx<string> names = base.Yp() ;
            names.Add(t) ;
            names.Add(R) ;
            names.Add(h) ;
            return names ;
		}

		/// <summary>
		/// An empty derived value also falls back to the base, so a query with no ORDER BY, WHERE
		/// or select list gets whatever the base provider returns for that name.
		/// </summary>
		public override string aa(string name, iA context) {
            string value = this.BuildValue(name, context) ;
            if (value == null || value.Length <= 0) {
                value = base.aa(name, context) ;
            }
            return value ;
		}

		private string BuildValue(string name, iA context) {
            try {
                // Any exception while reading the table name is rethrown as oQG with code "500"
                // and a message built by oYG.nX.
                if (tableName.Equals("")) {
                    tableName = context.O(true).GetAttr("tablename") ;
                }
            } catch (System.Exception ex) {
                throw new oQG("500", oYG.nX(ex)) ;
            }
            // Each of the three branches defaults the country code to "US" when it is missing, so
            // the U.S. availability checks apply unless a country code is set.
            if (ohs.c(name, t)) {
                string countryCode = context.n.d("countrycode") ;
                if (oYG.ud(countryCode)) {
                    countryCode = "US" ;
                }
                ohP orderBy = new ohP() ;
                // Without ORDER BY items the builder stays empty and this returns "", which aa
                // turns into the base value.
                if (context.o.c.m != null) {
                    oJT.BuildOrderBy(orderBy, context.o.c.m, context.l, countryCode) ;
                }
                return orderBy.ToString() ;
            }
            if (ohs.c(name, R)) {
                string countryCode = context.n.d("countrycode") ;
                if (oYG.ud(countryCode)) {
                    countryCode = "US" ;
                }
                ohx<oKG> columns = context.l ;
                ohP where = new ohP() ;
                // The WHERE clause is built only when the statement's axd expression exists.
                // Parameters come from context.j and aliases from axb.
                if (context.o.P().axd != null) {
                    oJT.BuildWhere(context.o.P().axd, where, context.j, columns, context.o.P().axb, countryCode) ;
                }
                return where.ToString() ;
            }
            if (ohs.c(name, h)) {
                string countryCode = context.n.d("countrycode") ;
                if (oYG.ud(countryCode)) {
                    countryCode = "US" ;
                }
                ohx<oKG> columns = context.l ;
                ohP select = new ohP() ;
                // The requested column list is read from the base provider's SelectColumns and
                // split on commas before mapping.
                string selectColumns = base.aa("SelectColumns", context) ;
                if (selectColumns.Length > 0) {
                    string[] names = oYG.Fr(selectColumns, ",") ;
                    oJT.BuildSelect(select, names, columns, countryCode) ;
                }
                return select.ToString() ;
            }
            return "" ;
		}

		/// <summary>
		/// Maps requested column names to select paths and writes them comma-separated, each
		/// distinct path once. The column metadata supplies other:selectname, and for country code
		/// US a column whose other:countrycode lacks "us" is blanked out.
		/// </summary>
		private static void BuildSelect(ohP output, string[] names, ohx<oKG> columns, string countryCode) {
            odU selected = new odU() ;
            foreach (string requested in names) {
                string column = requested ;
                // Any "*" wins: output.K(0, output.y()) is applied, "*" is written, and the method
                // returns, ignoring the other names.
                if (column.Equals("*")) {
                    output.K(0, output.y()) ;
                    output.kh("*") ;
                    return ;
                }
                ohW<oKG> enumerator = columns.v() ;
                try {
                    while (enumerator.MoveNext()) {
                        oKG info = enumerator.Current ;
                        // The first case-insensitive ColumnName match supplies the select name. An
                        // unmatched name is kept as requested.
                        if (info.GetAttr("ColumnName").ToLower().Equals(column.ToLower())) {
                            column = info.GetAttr("other:selectname") ;
                            if (countryCode.ToLower().Equals("us")) {
                                string availability = info.GetAttr("other:countrycode").ToLower() ;
                                if (!availability.ToLower().Contains("us")) {
                                    column = "" ;
                                }
                            }
                            break ;
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((System.IDisposable)enumerator).Dispose() ;
                    }
                }
                // Every dot-prefix of the path is recorded, so the parents come before the leaf:
                // if ohs.t yields Line, Amount the paths Line and Line.Amount are added. Empty
                // paths and paths already seen are skipped.
                column = column.Replace("_", ".") ;
                string[] parts = ohs.t(column, ".") ;
                for (int partIndex = 0 ; partIndex < parts.Length ; partIndex++) {
                    string path = "" ;
                    if (partIndex > 0) {
                        for (int prefixIndex = 0 ; prefixIndex < partIndex ; prefixIndex++) {
                            path = path + parts[prefixIndex] + "." ;
                        }
                    }
                    path = path + parts[partIndex] ;
                    if (!path.Equals("") && !selected.Contains(path)) {
                        selected.Add(path) ;
                    }
                }
            }
            // Paths are written in the order they were first added, with ", " between entries.
            for (int index = 0 ; index < selected.A() ; index++) {
                string path = (string)selected.i(index) ;
                if (output.y() > 0) {
                    output.kh(", ") ;
                }
                output.kh(path) ;
            }
		}

		/// <summary>
		/// Writes "column ASC" or "column DESC" for each ORDER BY item with underscores turned into
		/// dots, then checks every ordered column against the metadata and throws oQG if one may
		/// not be used.
		/// </summary>
		private static void BuildOrderBy(ohP output, ohx<eh> orderItems, ohx<oKG> columns, string countryCode) {
            odU ordered = new odU() ;
            ohW<eh> items = orderItems.v() ;
            try {
                while (items.MoveNext()) {
                    eh item = items.Current ;
                    string column = item.I ;
                    // Names ending in "Aggregate" or "Ref_Name" are rejected before any metadata
                    // lookup.
                    if (column.EndsWith("Aggregate")) {
                        throw new oQG("Error", "It is not possible to order by an aggregate column.") ;
                    }
                    if (column.EndsWith("Ref_Name")) {
                        throw new oQG("Error", "QuickBooks will not allow reference name columns to be used in the ORDER BY statement.") ;
                    }
                    // The lower-cased original name is kept for the metadata check, while output
                    // gets the dotted form, e.g. "MetaData_LastUpdatedTime" becomes
                    // "MetaData.LastUpdatedTime ASC".
                    ordered.Add(column.ToLower()) ;
                    column = column.Replace("_", ".") ;
                    if (output.y() > 0) {
                        output.kh(", ") ;
                    }
                    if (item.j == vF.Ascending) {
                        output.kh(column + " ASC") ;
                    } else {
                        output.kh(column + " DESC") ;
                    }
                }
            } finally {
                if (items != null) {
                    ((System.IDisposable)items).Dispose() ;
                }
            }
            // The check runs after output has been written, but any throw here aborts the whole
            // query. Ordered names with no metadata row pass unchecked.
            ohW<oKG> infos = columns.v() ;
            try {
                while (infos.MoveNext()) {
                    oKG info = infos.Current ;
                    if (ordered.Contains(info.GetAttr("ColumnName").ToLower())) {
                        // A missing or false other:orderby counts as not orderable, since the
                        // default passed to oYG.K is false.
                        bool canOrder = oYG.K(info.GetAttr("other:orderby"), false) ;
                        if (!canOrder) {
                            throw new oQG("Error", "The column " + info.GetAttr("ColumnName") + " cannot be used in the ORDER BY clause.") ;
                        }
                        if (countryCode.ToLower().Equals("us")) {
                            string availability = info.GetAttr("other:countrycode").ToLower() ;
                            if (!availability.ToLower().Contains("us")) {
                                throw new oQG("Error", "The column " + info.GetAttr("ColumnName") + " is not available for use in the U.S. edition of QuickBooks Online.") ;
                            }
                        }
                    }
                }
            } finally {
                if (infos != null) {
                    ((System.IDisposable)infos).Dispose() ;
                }
            }
		}

		/// <summary>
		/// Recursively renders a filter expression. A vJ node joins the rendered sides with AND or
		/// OR, and any other node is cast to vv and rendered as one comparison.
		/// </summary>
		private static void BuildWhere(vi expression, ohP output, ohx<ib> parameters, ohx<oKG> columns, ohx<vU> aliases, string countryCode) {
            if (expression is vJ) {
                vJ logical = (vJ)expression ;
                string conjunction = "" ;
                // A logical operator other than And or Or leaves the conjunction empty, giving
                // "left  right" when both sides render.
                switch (logical.G) {
                    case eK.And:
                        conjunction = "AND" ;
                        break ;
                    case eK.Or:
                        conjunction = "OR" ;
                        break ;
                }
                // The axr side is rendered before the u side but written after it. If one side
                // renders empty, for example a key column that cannot be filtered, only the other
                // side is written.
                ohP right = new ohP() ;
                oJT.BuildWhere(logical.axr, right, parameters, columns, aliases, countryCode) ;
                ohP left = new ohP() ;
                oJT.BuildWhere(logical.u, left, parameters, columns, aliases, countryCode) ;
                if (left.y() > 0 && right.y() > 0) {
                    output.kh(left + " " + conjunction + " " + right) ;
                } else if (left.y() > 0) {
                    output.kh(left) ;
                } else if (right.y() > 0) {
                    output.kh(right) ;
                }
            } else {
                vv comparison = (vv)expression ;
                string op = comparison.h ;
                string upperOp = op.ToUpper() ;
                string mappedOp = "" ;
                // Maps SQL comparison operators to the service's operators. IS becomes "=" and IS
                // NOT and "<>" become "!=". An unknown operator stays "" and produces "column
                // value".
                if (upperOp.Equals("=") || upperOp.Equals("IS")) {
                    mappedOp = "=" ;
                } else if (upperOp.Equals(">=")) {
                    mappedOp = ">=" ;
                } else if (upperOp.Equals("<>") || upperOp.Equals("!=") || upperOp.Equals("IS NOT")) {
                    mappedOp = "!=" ;
                } else if (upperOp.Equals("<=")) {
                    mappedOp = "<=" ;
                } else if (upperOp.Equals("<")) {
                    mappedOp = "<" ;
                } else if (upperOp.Equals(">")) {
                    mappedOp = ">" ;
                } else if (upperOp.Equals("LIKE")) {
                    mappedOp = "LIKE" ;
                } else if (upperOp.Equals("BEGINSWITH")) {
                    mappedOp = "StartsWith" ;
                } else if (upperOp.Equals("CONTAINS")) {
                    mappedOp = "Contains" ;
                } else if (upperOp.Equals("ENDSWITH")) {
                    mappedOp = "EndsWith" ;
                } else if (upperOp.Equals("IN")) {
                    mappedOp = "IN" ;
                }
                // An alias that is not itself an eo and matches the column name case-insensitively
                // replaces it with its x value. Later matches override earlier ones.
                string column = comparison.t.P ;
                ohW<vU> aliasEnumerator = aliases.v() ;
                try {
                    while (aliasEnumerator.MoveNext()) {
                        vU alias = aliasEnumerator.Current ;
                        if (!(alias is eo) && alias.s.ToLower().Equals(column.ToLower())) {
                            column = alias.x ;
                        }
                    }
                } finally {
                    if (aliasEnumerator != null) {
                        ((System.IDisposable)aliasEnumerator).Dispose() ;
                    }
                }
                string dataType = "" ;
                ohW<oKG> columnEnumerator = columns.v() ;
                try {
                    while (columnEnumerator.MoveNext()) {
                        oKG info = columnEnumerator.Current ;
                        // The first metadata row whose ColumnName matches through oFQ.P supplies
                        // the name sent to the service: key columns use other:selectname, and
                        // other columns use other:filtername when set, otherwise columnname.
                        if (info.GetAttr("ColumnName") != null && oFQ.P(info.GetAttr("ColumnName"), column)) {
                            column = info.GetAttr("columnname") ;
                            bool isKey = oYG.K(info.GetAttr("iskey"), false) ;
                            if (oYG.K(info.GetAttr("iskey"), false)) {
                                column = info.GetAttr("other:selectname") ;
                            } else if (!oYG.ud(info.GetAttr("other:filtername"))) {
                                column = info.GetAttr("other:filtername") ;
                            }
                            dataType = info.GetAttr("other:datasourcedatatype") ;
                            bool canFilter = oYG.K(info.GetAttr("other:whereclause"), false) ;
                            // A key column that cannot be filtered is silently dropped, leaving
                            // output empty so the enclosing AND or OR keeps only the other side.
                            // Any other non-filterable column throws.
                            if (!canFilter) {
                                if (isKey) {
                                    return ;
                                }
                                throw new oQG("Error", "The column " + info.GetAttr("ColumnName") + " cannot be used in the WHERE clause.") ;
                            }
                            if (countryCode.ToLower().Equals("us")) {
                                string availability = info.GetAttr("other:countrycode").ToLower() ;
                                if (!availability.ToLower().Contains("us")) {
                                    throw new oQG("Error", "The column " + info.GetAttr("ColumnName") + " is not available for use in the U.S. edition of QuickBooks Online.") ;
                                }
                            }
                            if (dataType != null && dataType.Length > 0) {
                                dataType = dataType.ToLower() ;
                            }
                            break ;
                        }
                    }
                } finally {
                    if (columnEnumerator != null) {
                        ((System.IDisposable)columnEnumerator).Dispose() ;
                    }
                }
                column = column.Replace("_", ".") ;
                odU values = new odU() ;
                // An IN list takes each item's P text, or the bound parameter's value for
                // parameter items. A parameter with no value, or no parameter list at all for a
                // parameter item, leaves that item out.
                if (mappedOp.Equals("IN")) {
                    eG list = (eG)comparison.R ;
                    for (int index = 0 ; index < list.A() ; index++) {
                        if (list.K(index).n() && parameters != null) {
                            ib parameter = iK.W(parameters, list.K(index).P) ;
                            if (parameter != null && parameter.n != null) {
                                values.Add(string.Concat(parameter.n)) ;
                            }
                        } else {
                            values.Add(list.K(index).P ?? "") ;
                        }
                    }
                } else {
                    // A single value starts as the literal's P and is replaced by the bound
                    // parameter's value when the right side is a parameter that resolves to a
                    // non-null value.
                    values.Add(comparison.R.P) ;
                    if (comparison.R.n() && parameters != null) {
                        ib parameter = iK.W(parameters, comparison.R.P) ;
                        if (parameter != null && parameter.n != null) {
                            values.n(0, string.Concat(parameter.n)) ;
                        }
                    }
                }
                for (int index = 0 ; index < values.A() ; index++) {
                    // Values are normalised by data type: datetime becomes yyyy-MM-ddTHH:mm:ss
                    // plus "Z", date becomes yyyy-MM-dd, boolean becomes true or false, and
                    // anything else is escaped by l.
                    if (dataType.Equals("datetime")) {
                        string format = "yyyy-MM-dd'T'HH:mm:ss" ;
                        oYs date = oYs.S((string)values.i(index)).d() ;
                        values.n(index, string.Concat(date.H(format), "Z")) ;
                    } else if (dataType.Equals("date")) {
                        string format = "yyyy-MM-dd" ;
                        oYs date = oYs.S((string)values.i(index)).d() ;
                        values.n(index, date.H(format)) ;
                    } else if (dataType.Equals("boolean")) {
                        values.n(index, ovZ.q((string)values.i(index)) ? "true" : "false") ;
                    } else {
                        values.n(index, oJT.l((string)values.i(index))) ;
                    }
                    // Every value except booleans is wrapped in single quotes, and a column with
                    // data type aggregate throws here instead.
                    if (!dataType.Equals("boolean")) {
                        if (dataType.Equals("aggregate")) {
                            throw new oQG("Error", "The " + column + " may not be used as criteria in the SELECT statement.") ;
                        }
                        values.n(index, "'" + (string)values.i(index) + "'") ;
                    }
                }
                // Wildcards are inserted inside the quotes: EndsWith turns 'abc' into '%abc',
                // StartsWith into 'abc%', Contains into '%abc%'. All three are then sent as LIKE.
                if (mappedOp.Equals("EndsWith")) {
                    if (!((string)values.i(0)).StartsWith("%") && !((string)values.i(0)).StartsWith("*")) {
                        values.n(0, ((string)values.i(0)).Insert(1, "%")) ;
                    }
                    mappedOp = "LIKE" ;
                } else if (mappedOp.Equals("StartsWith")) {
                    if (!((string)values.i(0)).EndsWith("%") && !((string)values.i(0)).EndsWith("*")) {
                        values.n(0, ((string)values.i(0)).Insert(((string)values.i(0)).Length - 1, "%")) ;
                    }
                    mappedOp = "LIKE" ;
                } else if (mappedOp.Equals("Contains")) {
                    if (!((string)values.i(0)).StartsWith("%") && !((string)values.i(0)).StartsWith("*")) {
                        values.n(0, ((string)values.i(0)).Insert(1, "%")) ;
                    }
                    if (!((string)values.i(0)).EndsWith("%") && !((string)values.i(0)).EndsWith("*")) {
                        values.n(0, ((string)values.i(0)).Insert(((string)values.i(0)).Length - 1, "%")) ;
                    }
                    mappedOp = "LIKE" ;
                }
                // IN renders as "column IN ('a','b')"; every other operator uses only the first
                // value, e.g. "Name = 'Acme'".
                if (mappedOp.Equals("IN")) {
                    output.kh(column + " " + mappedOp + " (") ;
                    for (int index = 0 ; index < values.A() ; index++) {
                        if (index > 0) {
                            output.kh(",") ;
                        }
                        output.kh((string)values.i(index)) ;
                    }
                    output.kh(")") ;
                } else {
                    output.kh(column + " " + mappedOp + " " + (string)values.i(0)) ;
                }
            }
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped so the backslashes added for quotes
		/// are not doubled again: it's becomes it\'s and a\b becomes a\\b.
		/// </summary>
		public static string l(string value) {
            value = value.Replace("\\", "\\\\") ;
            value = value.Replace("'", "\\'") ;
            return value ;
		}
	}

	/// <summary>
	/// Creates a new QueryValueProvider, and with it a new oJT with an empty cached table name,
	/// each time Yh is called.
	/// </summary>
	internal sealed class QueryValueProviderFactory : Li {
		public override JZ Yh() {
            return new QueryValueProvider() ;
		}
	}
}
