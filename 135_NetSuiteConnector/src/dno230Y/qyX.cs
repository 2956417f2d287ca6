/*
 * Sends a logout request only when the query carries a cookiename value. It reads the reply with a
 * status XPath and a status-detail exception XPath. An exception whose text contains
 * SESSION_TIMED_OUT is recorded on the query as errorCode, while any other exception is rethrown
 * wrapped in GJ.
 */
using System;

namespace dno230Y {
	class qyX : quh, Vc {

		public string GD(){
			string lcResult = "";

			return lcResult;
		}

		public void FE(hKf oQuery) {

			((th)this).s = oQuery;
			
			// Bail out on no cookie.
			if (oQuery.wA("cookiename")==0){
				return;
			}

			// Start the envelope.
			base.g();
			dkp.r("logout");
			dkp.f(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",oQuery.wm("nsversion")));
        	// The platformMsgs prefix is registered with the same versioned namespace used for the
        	// operation.
        	dkp.u("platformMsgs",string.Format("urn:messages_{0}.platform.webservices.netsuite.com",oQuery.wm("nsversion")));
			
			if (wn.sT(oQuery.wm("accountid"))){throw qyc.X("Logout","An account must be specified in order to login to NetSuite.");}
			
			string localXML = "    <logout/>";
			dkp.g(localXML);
			dkp.J(this.I());
			
			// Only the steps from dkp.J onward sit in the try, so the accountid check still throws
			// its own error unwrapped.
			try {
			  string lcEnvelope = dkp.J();

			  qhu<string> entityxpath = new qhu<string>();
			  entityxpath.Add("/envelope/body/logoutresponse/sessionresponse/status");

			  qhu<string> exceptionxpath = new qhu<string>();
			  exceptionxpath.Add("/envelope/body/logoutresponse/sessionresponse/status/statusdetail");

			  var loResponse = new qyu(oQuery);
			  loResponse.n(exceptionxpath);
			  loResponse.O("/envelope/body/logoutresponse/sessionresponse/");
			  loResponse.ic(lcEnvelope,entityxpath,null,true);
			  
		    } catch (Exception e){
			  string lcException = wn.gC(e);
		      if (lcException.Contains("SESSION_TIMED_OUT")){
				oQuery.NB("errorCode","SESSION_TIMED_OUT");
				oQuery.yK();
			  } else {
		        // GJ receives the string from wn.gC, not the caught exception object.
		        throw new GJ(lcException);
			  }
		    }
		}
	}
}
