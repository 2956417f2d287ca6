using System;

namespace dno230Y {
	class qyD : quh, Vc {
		public string GD(){
			string lcResult = "";

			return lcResult;
		}

		public void FE(hKf oQuery) {

			((th)this).s = oQuery;

			// Catch the exception. At least the first time through let the system initialize.
			this.X("webservicesurl");

			// Catch the exception. At least the first time through let the system initialize.
			this.X("searchtype");

			string searchtype = oQuery.wm("searchtype");
			
			// Lower-case the first letter of the search type.
			searchtype = qqw.W(searchtype,0,1).ToLower() + qqw.W(searchtype,1,searchtype.Length);

			// Start the envelope.
			base.g();
			dkp.J(this.X());
			dkp.r("getSavedSearch");
			dkp.f(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",oQuery.wm("nsversion")));

			// Checked after the envelope is started, so a missing account still fails before any
			// request is sent.
			if (wn.sT(oQuery.wm("accountid"))){throw qyc.X("GetSavedSearch","An account must be specified in order to login to NetSuite.");}

			string localXML = "    <getSavedSearch xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <record searchType=\"{1}\"/>\r\n    </getSavedSearch>\r\n";
			dkp.g(string.Format(localXML,oQuery.wm("nsversion"),wn.UE(searchtype)));
			dkp.J(this.I());
			string lcEnvelope = dkp.J();

			var loResponse = new qyu(oQuery);
			qhu<string> entityxpath = new qhu<string>();
			entityxpath.Add("/envelope/body/getsavedsearchresponse/getsavedsearchresult/recordreflist/recordref");

			loResponse.e(lcEnvelope,entityxpath);
		}
	}
}
