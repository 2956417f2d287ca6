namespace dno230Y {
	class quZ : quh, Vc {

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
		this.s("currencyratefilter", 0);

		// Start the envelope.
		base.g();
		dkp.J(this.X());
		dkp.r("getCurrencyRate");
		dkp.f(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", oQuery.wm("nsversion")));
		string localXML = dkp.a();
		localXML += this.a(oQuery);
		dkp.s(localXML);
		
		if (wn.sT(oQuery.wm("accountid"))){throw qyc.X("GetCurrencyRate","An account must be specified in order to login to NetSuite.");}

		qqX getCurrencyRate = new qqX();
		getCurrencyRate.yi(string.Format("    <getCurrencyRate xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n",oQuery.wm("nsversion")));
		// Raw filter XML followed by a line break; an empty filter yields an element with no
		// criteria.
		getCurrencyRate.yi(oQuery.wm("currencyratefilter") + "\r\n");
		getCurrencyRate.yi("    </getCurrencyRate>\r\n");

		dkp.g(getCurrencyRate.ToString());
		dkp.J(this.I());
		string lcEnvelope = dkp.J();

		var loResponse = new qyu(oQuery);
		bool lcFillErrorsAndWarnings = false;
		if(!wn.sT(oQuery.wm("pusherrors"))){
		  lcFillErrorsAndWarnings = wn.ee(oQuery.wm("pusherrors"),false);
		  loResponse.q(lcFillErrorsAndWarnings);
		}

		qhu<string> entityxpath = new qhu<string>();
		entityxpath.Add("/envelope/body/getcurrencyrateresponse/getcurrencyrateresult/currencyratelist/currencyrate");

    	qhu<string> exceptionxpath = new qhu<string>();
		// Status details under each rate are read as exceptions, reported per rate.
		exceptionxpath.Add("/envelope/body/getcurrencyrateresponse/getcurrencyrateresult/currencyratelist/currencyrate/status/statusdetail");

    	qhu<string> listNames = new qhu<string>();
		listNames.Add("/envelope/body/getcurrencyrateresponse/getcurrencyrateresult/currencyratelist/currencyrate");

		loResponse.f(listNames);
		loResponse.n(exceptionxpath);

		loResponse.e(lcEnvelope,entityxpath);
	}
}
}
