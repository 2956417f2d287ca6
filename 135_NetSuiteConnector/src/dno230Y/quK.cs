/*
 * Builds a getConsolidatedExchangeRate SOAP request whose body wraps caller-supplied filter XML,
 * and hands the envelope to qyu with XPaths for the rate list and each rate's status detail. It
 * follows the same order as the other handlers: store the query, read required values, start with
 * base.g, set endpoint, operation, namespace and header, check accountid, and then add the body.
 */
namespace dno230Y
{
	class quK : quh, Vc {

		public string GD(){
			string lcResult = "";

			return lcResult;
		}
		
	public void FE(hKf oQuery) {

		((th)this).s = oQuery;

		// Catch the exception. At least the first time through let the system initialize.
		this.X("webservicesurl");

		// This has some significance during table design - will pass in an empty filter periodically.
		// Only need to define this as mandatory once.
		this.s("consolidatedexchangeratefilter", 0);
		
		// Start the envelope.
		base.g();
		dkp.J(this.X());
		dkp.r("getConsolidatedExchangeRate");
		dkp.f(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", oQuery.wm("nsversion")));
		string localXML = dkp.a();
		localXML += this.a(oQuery);
		dkp.s(localXML);
		
		// The account check throws with the operation name GetConsolidatedExchangeRate before any
		// body text is built.
		if (wn.sT(oQuery.wm("accountid"))){throw qyc.X("GetConsolidatedExchangeRate","An account must be specified in order to login to NetSuite.");}
		
		qqX getConsolidatedExchangeRate = new qqX();
		getConsolidatedExchangeRate.yi(string.Format("    <getConsolidatedExchangeRate xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n",oQuery.wm("nsversion")));
		// The filter value is inserted verbatim between the opening and closing tags, so it must
		// already be well-formed XML for this element.
		getConsolidatedExchangeRate.yi(oQuery.wm("consolidatedexchangeratefilter") + "\r\n");
		getConsolidatedExchangeRate.yi("    </getConsolidatedExchangeRate>\r\n");

		dkp.g(getConsolidatedExchangeRate.ToString());
		dkp.J(this.I());
		string lcEnvelope = dkp.J();

		var loResponse = new qyu(oQuery);
		bool lcFillErrorsAndWarnings = false;
		if(!wn.sT(oQuery.wm("pusherrors"))){
		  lcFillErrorsAndWarnings = wn.ee(oQuery.wm("pusherrors"),false);
		  loResponse.q(lcFillErrorsAndWarnings);
		}

		qhu<string> entityxpath = new qhu<string>();
		// The entity and list-name paths are identical; the exception path appends
		// status/statusdetail to that same element.
		entityxpath.Add("/envelope/body/getconsolidatedexchangerateresponse/getconsolidatedexchangerateresult/consolidatedexchangeratelist/consolidatedexchangerate");

    qhu<string> exceptionxpath = new qhu<string>();
		exceptionxpath.Add("/envelope/body/getconsolidatedexchangerateresponse/getconsolidatedexchangerateresult/consolidatedexchangeratelist/consolidatedexchangerate/status/statusdetail");

    qhu<string> listNames = new qhu<string>();
		listNames.Add("/envelope/body/getconsolidatedexchangerateresponse/getconsolidatedexchangerateresult/consolidatedexchangeratelist/consolidatedexchangerate");

		loResponse.f(listNames);
		loResponse.n(exceptionxpath);

		loResponse.e(lcEnvelope,entityxpath);
		}
	}
}
