/*
 * Builds a getBudgetExchangeRate request whose body is the query's filters value, used as raw XML,
 * and hands it to qyu with the budgetexchangerate XPath. Unlike its sibling handlers, it sets a
 * base XPath, calls C(false), and has no accountid check.
 */
namespace dno230Y {    class quV : quh, Vc {

	public string GD(){
		string lcResult = "";

		return lcResult;
	}
	
	public void FE(hKf oQuery) {

		((th)this).s = oQuery;

		// Catch the exception. At least the first time through let the system initialize.
		this.X("webservicesurl");

		string lcXML = "";
		// When wn.sT holds for filters, lcXML stays empty and the request body element is sent
		// with no children.
		if (!wn.sT(oQuery.wm("filters"))){
			lcXML = oQuery.wm("filters");
		}

		base.g();
		dkp.J(this.X());
		dkp.r("getBudgetExchangeRate");
		dkp.f(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", oQuery.wm("nsversion")));
		
		string localXML = dkp.a();
		localXML += this.a(oQuery);
		dkp.s(localXML);
		
		localXML = "    <platformMsgs:getBudgetExchangeRate>\r\n" + lcXML + "    </platformMsgs:getBudgetExchangeRate>\r\n";
		dkp.g(localXML);
		dkp.J(this.I());

		string lcEnvelope = dkp.J();

		qhu<string> entityxpath = new qhu<string>();
		entityxpath.Add("/envelope/body/getbudgetexchangerateresponse/getbudgetexchangerateresult/budgetexchangeratelist/budgetexchangerate");
		
		var loResponse = new qyu(oQuery);
		loResponse.O("/envelope/body/getbudgetexchangerateresponse/getbudgetexchangerateresult/");
		loResponse.C(false);
		loResponse.e(lcEnvelope,entityxpath);
	}
}
}
