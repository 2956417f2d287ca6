/*
 * Builds a getDataCenterUrls request naming the query's account and sends it to a hard-coded
 * endpoint instead of this.X(). It starts the envelope with this.d(false) rather than base.g,
 * reads no webservicesurl value, and adds no header.
 */
namespace dno230Y
{
	class qyA : quh, Vc {

		public string GD(){
			string lcResult = "";

			return lcResult;
		}

		public void FE(hKf oQuery) {

			((th)this).s = oQuery;
			
			// Start the envelope. 
			this.d(false);
			dkp.r("getDataCenterUrls");
			dkp.f(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",oQuery.wm("nsversion")));

			if (wn.sT(oQuery.wm("accountid"))){throw qyc.X("GetDataCenterUrls","An account must be specified in order to login to NetSuite.");}

			string localXML = "    <getDataCenterUrls xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <account>{1}</account>\r\n    </getDataCenterUrls>\r\n";
			// The account id goes through wn.UE, but nsversion is inserted as given.
			dkp.g(string.Format(localXML,oQuery.wm("nsversion"),wn.UE(oQuery.wm("accountid"))));
			// The endpoint is a literal here, not the value that the other handlers read through
			// this.X().
			dkp.J("https://webservices.netsuite.com");
			string lcEnvelope = dkp.J();

			var loResponse = new qyu(oQuery);
			qhu<string> entityxpath = new qhu<string>();
			entityxpath.Add("/envelope/body/getdatacenterurlsresponse/getdatacenterurlsresult/datacenterurls");

			loResponse.e(lcEnvelope,entityxpath);
		}
	}
}
