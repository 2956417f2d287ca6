/*
 * Runs a search. The QBOSelect, QBOWhere and QBOOrderBy settings are combined with the paging
 * inputs into one query string, sent through the qbippGetObject operation, and result rows are
 * gathered in cca via he. Before that, ht checks the company ID and object type and fills ccb with
 * includecolumns, selectcolumns and the transaction, object or line id. If the answer is a single
 * row carrying nextpageoverride, the query is rebuilt for that position and sent again, until that
 * stops or the value is 0.
 */
using System;
using System.Collections.Generic;

using System.Security;
using System.Security.Cryptography;
using System.Web;

using evdefen.util;
using evdefen.util.data;
using evdefen.util.json;
using evdefen.util.remote;
using evdefen.util.xml;

using evdefen.core;

using evdefen.provider.ipp;
using evdefen.provider.extensions;

namespace rno150J
{
	/// <summary>
	///  The RSB class for Search
	/// </summary>
	internal class XRq : XDD, vb, Dp
	{

		/// <summary>DESC: Searches for an entity in QuickBooks given an object type and entity name.</summary>
		public void ht(XqY rsbHost)
		{
			this.o(rsbHost);

			XGK localContext = (XGK)rsbHost.Bd("language.service");
			XCW handlerConfig = localContext.BB("_query");
			XCW connectionProps = localContext.BB("_connection");

			if (XUG.DB(connectionProps.LP("companyid")))
			{
				throw new XUW("The CompanyID must be specified in order to communicate with QuickBooks Online.");
			}
			
			string strEntityName = handlerConfig.LP("Table");
			string strProjectedColumns = handlerConfig.LP("SelectColumns");
			string strOperation = "";
			if (this.E.Equals("IPPTransaction") || this.E.Equals("IPPEntity") || this.E.Equals("IPPLineItem")) {
				string strAvailableColumns = rsbHost.Be().LP("includecolumns");
				strAvailableColumns = this.u(rsbHost, this, strAvailableColumns, handlerConfig.LP("Table"));
				this.ccb.en("includecolumns", strAvailableColumns);

				// A bare * stays * for transactions and entities unless includelineitems is on. It
				// becomes *,Line.* when childtables is given or the type is IPPLineItem. Otherwise
				// the explicit available columns are used, with underscores turned into dots.
				if (strProjectedColumns.Equals("*") && !XUG.Ce(connectionProps.LP("includelineitems"), false) && (this.E.Equals("IPPTransaction") || this.E.Equals("IPPEntity")))
				{
					strProjectedColumns = "*";
				}
				else if (strProjectedColumns.Equals("*") && !(XUG.DB(rsbHost.Bg("childtables")) && !this.E.Equals("IPPLineItem")))
				{
					strProjectedColumns = "*,Line.*";
				}
				else {
					strProjectedColumns = strAvailableColumns.Replace("_", ".");
				}
				this.ccb.en("selectcolumns", strProjectedColumns);

				strOperation = "qbippGetObject";

				// An explicit id goes to transactionid or objectid according to the object type.
				// Without one, the S+"Id" input is routed by parenttype, and a line item also gets
				// Id as parentid|linekey when a line key exists.
				if (!XUG.DB(P.Bg("id"))) {
					if (this.E.Equals("IPPTransaction")) {
						this.ccb.en("transactionid", this.P.Bg("id"));
					} else if (this.E.Equals("IPPEntity")) {
						this.ccb.en("objectid", this.P.Bg("id"));
					}
				} else {
					if (!XUG.DB(this.P.Bg(this.S + "Id")))
					{
						string strId = this.P.Bg(this.S + "Id");
						if (this.P.Bg("parenttype").Equals("IPPEntity")) {
							this.ccb.en("objectid", strId);
						} else if (this.P.Bg("parenttype").Equals("IPPTransaction")) {
							this.ccb.en("transactionid", strId);
						}


						if (this.E.Equals("IPPLineItem")) {
							if (!XUG.DB(this.P.Bg(this.ccc))) {

								this.ccb.en("Id", strId + "|" + this.P.Bg(this.ccc));
							} else {
								this.ccb.en("Id", strId);
							}
						}
					}
				}
			}
			
			if (XUG.DB(strOperation)) {
				throw new XUW("The object type must be KnownList, KnownTransaction, LineItem, List, or Transaction.");
			}
			// Example: limit 10 with offset 21 gives start position 21 and a sent limit of 31. An
			// offset below 1 is raised to 1, and no limit sends 0. A rows@next input replaces the
			// start position after the limit has been computed.
			int lngResultsLimit = 0;
			if (!XUG.DB(handlerConfig.LP("limit"))) {
				lngResultsLimit = XUG.DM(handlerConfig.LP("limit"));
			}	
			string strQuery = handlerConfig.LP("QBOWhere");
			string strSelect = handlerConfig.LP("QBOSelect");
			if (XUG.DB(strSelect)) {
				strSelect = "*";
			}
			string strOrder = handlerConfig.LP("QBOOrderBy");
			int lngPage = 1;
			int lngRemainingResults = lngResultsLimit;
			if (!XUG.DB(handlerConfig.LP("offset"))) {
				lngPage = XUG.DM(handlerConfig.LP("offset"));
				if (lngPage < 1) {
					lngPage = 1;
				}
			}
			if (lngResultsLimit > 0) {
				lngResultsLimit += lngPage;
			} else {
				lngResultsLimit = 0;
			}
			if (!XUG.DB(this.P.Bg("rows@next"))) {
				lngPage = XUG.DM(this.P.Bg("rows@next"));
			}
			// The chunk size starts at XDD.r, and a pagesize strictly between 0 and XDD.r replaces
			// it. It is then capped at the original limit, so a limit of 20 with a larger chunk
			// size asks for 20 rows.
			int lngChunkSize = XDD.r;
			if (!XUG.DB(connectionProps.LP("pagesize"))) {
				int lngPageSize = XUG.DM(connectionProps.LP("pagesize"));
				if (lngPageSize > 0 && lngPageSize < XDD.r) {
					lngChunkSize = lngPageSize;
				}
			}	
			if (lngChunkSize > lngRemainingResults && lngRemainingResults > 0) {
				lngChunkSize = lngRemainingResults;
			}

			string strXMLDocument = generateRequest (strSelect, strQuery, strOrder, lngPage, lngChunkSize);
			this.ccb.en("query", strXMLDocument);
			this.ccb.en("limit", "" + lngResultsLimit);
			this.ccb.en("chunksize", "" + lngChunkSize);
			this.ccb.en("page", "" + lngPage);
			// Cleared so that the loop below examines only rows from this request.
			this.cca.Clear();
			rsbHost.aF(XDD.w.r(strOperation), this.ccb, (vl)this);

			// Requests again only while exactly one row came back carrying nextpageoverride. A
			// value that parses to 0 ends the loop, and each pass replaces cca with the new rows.
			while (this.cca.c() == 1  && !XUG.DB(((XeC)this.cca.D(0)).y("nextpageoverride"))) {
				lngPage = XUG.p(((XeC)this.cca.D(0)).y("nextpageoverride"), 0);
				if (lngPage == 0) {
					break;
				}

				strXMLDocument = generateRequest(strSelect, strQuery, strOrder, lngPage, lngChunkSize);
				this.ccb.en("query", strXMLDocument);
				this.ccb.en("page", "" + lngPage);
				this.cca.Clear();

				rsbHost.aF(XDD.w.r(strOperation), this.ccb, (vl)this);
			}
			if (!XUG.DB(this.V)) {
				this.V = "qb:" + this.V.ToLower();
			}

			this.K(true);
		}

		/// <summary>
		/// Builds the query in the order SELECT, FROM, WHERE, ORDERBY, STARTPOSITION, MAXRESULTS,
		/// leaving out an empty WHERE or ORDERBY. For example, select *, no filter, order Id ASC,
		/// position 1 and chunk 100 give SELECT * FROM &lt;S&gt; ORDERBY Id ASC STARTPOSITION 1
		/// MAXRESULTS 100.
		/// </summary>
		private string generateRequest(string strSelect, string strQuery, string strOrder, int lngPage, int lngChunkSize) {
			string strXMLDocument = "SELECT " + strSelect + " FROM " + this.S;
			if (!XUG.DB(strQuery)) {
				strXMLDocument += " WHERE " + strQuery;
			}
			if (!XUG.DB(strOrder)) {
				strXMLDocument += " ORDERBY " + strOrder;
			}
			
			strXMLDocument += " STARTPOSITION " + lngPage;
			strXMLDocument += " MAXRESULTS " + lngChunkSize;

			return strXMLDocument;
		}


		public string ea()
		{
			XOW tmpSB  = new XOW();

			//+ Logic
			tmpSB.CB("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			tmpSB.CB("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
			tmpSB.CB("<input name='objecttype'      desc='The type of object. For instance, IPPTransaction or IPPEntity.' value='IPPTransaction, IPPEntity, IPPLineItem' required='true' />");
			tmpSB.CB("<input name='id'              desc='The Id of the object if performing a get operation.' />");
			tmpSB.CB("<input name='linekey'         desc='The line item key if the object type requires it.' />");
			tmpSB.CB("<input name='querytype'       desc='The type of query to use. Required if the object type is List or Transaction.' />");
			tmpSB.CB("<input name='conn'            desc='The connection property.' />");
			tmpSB.CB("<input name='*'               desc='Inputs may vary for various operations.' />");
			tmpSB.CB("<output name='id'             desc='Id of the returned entity.' />");
			tmpSB.CB("<output name='*'              desc='Entities may be returned with many values.' />");
			tmpSB.CB("</rsb:info>");
			string ccd  = tmpSB.ToString();
			return ccd;
		}

		/// <summary>
		/// Row receiver: each delivered row is unwrapped to an XeC and added to cca, which the
		/// paging loop in ht inspects.
		/// </summary>
		public void he(XCW tmpData)
		{
			XeC tmpRow = (XeC)((XCX)tmpData).K();
			cca.Add(tmpRow);
		}
	}
}
