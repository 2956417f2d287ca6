/*
 * Runs a configurable read against any Xero API resource, or re-parses response XML that the
 * caller already has, and turns the result into rows. uE either builds a signed GET URL from
 * Resource, ResourceId and the filter inputs, or skips the request when responseXML is supplied.
 * It then pairs the response-path inputs with their attribute-name inputs and hands everything to
 * a WAZ parser, giving it this object through parser.c. ua works on a row item: it counts the row
 * and adds nextPage from the page and offset fields that uE sets before parsing.
 */
using System;

namespace dxo150r
{
	/// <summary>
	/// This stored procedure gets any Xero object.
	/// </summary>
	internal class XeroGetDataOperation : XeroOperationBase, jG, Sd
	{
		public string rw()
		{
			WvZ info = new WvZ();
			info.nV("<rsb:info                               desc='Performs an SELECT (get) on the desired Xero object.' >");
			info.nV(XeroOperationBase.XmlNamespace);
			info.nV(XeroOperationBase.OAuthInputs);
			info.nV("<input name='ResourceId'                desc='The Id of the resource you wish to get, will return only a single result.' />");
			info.nV("<input name='Resource'                  desc='The API resource of Xero, used in the URL.' required=true />");
			info.nV("<input name='RepeatElement'             desc='The XML path of the repeated element. e.g /Response/Users/User' required=true />");
			info.nV("<input name='SubRepeatElement'          desc='The XML path of the sub repeated element (ie a line item). e.g /Response/Invoices/Invoice/LineItems/LineItem'  />");
			info.nV("<input name='xmlResponsePath#'          desc='Collection of XML Paths to be renamed, each path must have an xmlResponseAttrName matching it.' />");
			info.nV("<input name='xmlResponseAttrName#'      desc='Collection of XML Path attribute names (the attribute name the xmlResponsePath will be output as), each path must have an xmlResponsePath matching it.' />");
			info.nV("<input name='xmlArrayResponsePath#'     desc='Collection of XML Paths to be renamed and put in an array, each path must have an xmlArrayResponseAttrName matching it.' />");
			info.nV("<input name='xmlArrayResponseAttrName#' desc='Collection of XML Path attribute names (the attribute name the xmlArrayResponsePath will be output as), each path must have an xmlArrayResponsePath matching it.' />");
			info.nV("<input name='responseXML'               desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
			info.nV("<input name='ModifiedAfter'             desc='Adds the HTTP header If-Modified-Since to limit results to items that have been created or modified since the specified datetime. />");
			info.nV("<input name='Where'                     desc='Where filter, as defined by the Xero developer API.' />");
			info.nV("<input name='Order'                     desc='Order filter, as defined by the Xero developer API. e.g. EmailAddress DESC' />");
			info.nV("<input name='Page'                      desc='The page number to return, up to 100 results are returned per page.' />");
			info.nV("<input name='Offset'                    desc='The offset number to start returning records, up to 100 results are returned per page. (Only applies to Journals)' />");
			info.nV("<input name='includeArchived'           desc='Whether or not to return archived results.' />");
			info.nV("<input name='XeroAppAuthentication'     desc='The type of application authentication to be used when connecting to Xero.' values='PUBLIC,PRIVATE,PARTNER' default='PUBLIC' />");
			info.nV(XeroOperationBase.ConnectionInputs);
			info.nV("<output name='*'                        desc='Entities may be returned with many values.' />");
			info.nV("<output name='nextPage'                 desc='If there are the max results on a page, this pushes the next page number, else it pushes -1. (max results is set to 100 by Xero).' />");
			info.nV("</rsb:info>");
			String result = info.ToString();
			return result;
		}
		#region Methods

		/// <summary>
		/// This method executes the stored procedure.
		/// </summary>
		public void uE(WmT item)
		{
			this.currentItem = item;
			//input
			String responseXml = WdW.cc(item.ig("responseXML"), "");
			// Both fields get -1 as the WdW.d default. ua writes nextPage only for page above 0 or
			// offset of 0 or more, so -1 leaves nextPage out.
			this.page = WdW.d(item.ig("Page"), -1);
			this.offset = WdW.d(item.ig("offset"), -1);
			// When responseXML is supplied, this whole block is skipped and that text is parsed as
			// the response.
			if (WdW.UJ(responseXml)) {
				this.resource = WdW.cc(item.ig("Resource"), "");
				if (WdW.UJ(this.resource)) {
					throw new WEW("XeroOpsReceiveData", "Resource must be set.");
				}
				// Example: Resource Invoices with ResourceId 42 gives the base URL followed by
				// Invoices/42.
				string url = XeroOperationBase.BaseUrl + this.resource; 
				String resourceId = WdW.cc(item.ig("ResourceId"), "");
				if (!WdW.UJ(resourceId)) {
					url = url + "/" + resourceId;
				}
				// Parameters are gathered first and joined afterwards, so the first one follows
				// '?' and each later one follows '&'; with where and page set, the URL ends
				// ?where=<encoded>&page=<n>.
				WvR<String> queryParams = new WvR<String>();
				if (!WdW.UJ(item.ig("where"))) {
					queryParams.Add("where=" + WAO.s(item.ig("where")));
				}
				if (!WdW.UJ(item.ig("order"))) {
					queryParams.Add("order=" + WAO.s(item.ig("order")));
				}
				if (!WdW.UJ(item.ig("page"))) {
					queryParams.Add("page=" + WAO.s(item.ig("page")));
				}
				// offset is added only when its parsed value is above zero, so an offset of 0
				// stays out of the URL, although ua still treats 0 as journal paging.
				if (!WdW.UJ(item.ig("offset")) && this.offset > 0) {
					queryParams.Add("offset=" + WAO.s(item.ig("offset")));
				}
				if (!WdW.UJ(item.ig("includeArchived"))) {
					// includeArchived is read as a boolean with false as the default, turned back
					// into text and lower-cased before encoding.
					queryParams.Add("includeArchived=" + WAO.s(WdW.UK(WdW.H(item.ig("includeArchived"), false)).ToLower()));
				}
				if (queryParams.iK() > 0) {
					url += "?";
					for (int i = 0; i < queryParams.iK(); i++) {
						if (i > 0) {
							url += "&";
						}
						url += queryParams.m(i);
					}
				}
				WAK request = new WAK(item.iq());
				request.b(url);
				WRA modifiedAfter = null;
				// The If-Modified-Since header is added only when WRA.nl returns a non-null value,
				// and it is formatted as yyyy-MM-ddTHH:mm:ss.
				if (!WdW.UJ(item.ig("ModifiedAfter"))) {
					modifiedAfter = WRA.nl(item.ig("ModifiedAfter"));
				}
				if (modifiedAfter != null) {
					request.A("If-Modified-Since", modifiedAfter.xt("yyyy-MM-ddTHH:mm:ss"));
				}
				// The signature is computed over the final URL including its query string, so
				// every parameter must be added before this line.
				request.W(this.GetOAuthAuthorization(url, "GET"));
				try {
					responseXml = request.G();
				}
				catch (WEW error) {
					this.ThrowResponseError(item, error.R(), request.m());
				}
				finally {
					if (!request.T()) {
						request.d();
					}
				}
			}
			String repeatElement = WdW.cc(item.ig("RepeatElement"), "");
			WvB responsePaths = new WvB();
			WvB arrayResponsePaths = new WvB();
			//more parsing columnMap and columnAliasMap
			if (item.iJ("xmlResponsePath") != item.iJ("xmlResponseAttrName")) {
				throw new WEW("XeroOpsReceiveData", "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
			}
			for (int i = 0; i < item.iJ("xmlResponsePath"); i++) {
				responsePaths.p(item.qi("xmlResponsePath", i), item.qi("xmlResponseAttrName", i));
			}
			// The array mappings follow the same pairing rule and are given to the parser
			// separately through parser.W.
			if (item.iJ("xmlArrayResponsePath") != item.iJ("xmlArrayResponseAttrName")) {
				throw new WEW("XeroOpsReceiveData", "You must specify an xmlArrayResponsePath for each xmlArrayResponseAttrName, and vice versa.");
			}
			for (int i = 0; i < item.iJ("xmlArrayResponsePath"); i++) {
				arrayResponsePaths.p(item.qi("xmlArrayResponsePath", i), item.qi("xmlArrayResponseAttrName", i));
			}
			WAZ parser = new WAZ(item);
			parser.c(this);
			parser.W(arrayResponsePaths);
			// SubRepeatElement reaches the parser only when it is set, for nested rows such as
			// invoice line items.
			if (!WdW.UJ(item.ig("SubRepeatElement"))) {
				parser.X(item.ig("SubRepeatElement"));
			}
			// The response text, the path-to-name map and the repeat path go to parser.m together.
			parser.m(responseXml, responsePaths, repeatElement, true);
		}

		/// <summary>
		/// This method sets the response columns.
		/// </summary>
		public void ua(WmT item)
		{
			this.rowCount++;
			// With Page 3, each row gets nextPage 4.
			if (this.page > 0) {
				item.qn("nextPage", WdW.Ux(this.page + 1));
			}
			// When offset is 0 or more, nextPage is overwritten with the row's JournalNumber, so
			// offset paging wins if both Page and offset are given.
			if (this.offset >= 0) {
				item.qn("nextPage", item.ir().nr("JournalNumber"));
			}
			item.@in();
		}
		#endregion

		#region Declarations
		protected internal int rowCount = 0;

		/// <summary>
		/// page and offset hold the values uE parsed, for ua to read per row; -1 means the input
		/// was not given.
		/// </summary>
		protected internal int page = -1;

		protected internal int offset = -1;

		#endregion
	}
}
