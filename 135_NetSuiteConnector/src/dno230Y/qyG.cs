/*
 * Sends a parameterless getServerTime request and maps the getservertimeresult element through
 * qyu. It follows the shared order: store the query, read webservicesurl, start with base.g, set
 * endpoint, operation and namespace, check accountid, then add the body and closing value.
 */
namespace dno230Y
{
	class qyG : quh, Vc {

		public string GD(){
			string lcResult = "";

			return lcResult;
		}
		
		public void FE(hKf oQuery) {

			((th)this).s = oQuery;

			// Catch the exception. At least the first time through let the system initialize.
			this.X("webservicesurl");

			// Start the envelope.
			base.g();
			dkp.J(this.X());
			dkp.r("getServerTime");
			dkp.f(string.Format("urn:messages_{0}.platform.webservices.netsuite.com",oQuery.wm("nsversion")));

			if (wn.sT(oQuery.wm("accountid"))){throw qyc.X("GetServerTime","An account must be specified in order to login to NetSuite.");}

			// The element is self-closing, and only nsversion is filled in.
			string localXML = "    <getServerTime xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\"/>\r\n";
			dkp.g(string.Format(localXML,oQuery.wm("nsversion")));
			dkp.J(this.I());
			string lcEnvelope = dkp.J();

			var loResponse = new qyu(oQuery);
			qhu<string> entityxpath = new qhu<string>();
			entityxpath.Add("/envelope/body/getservertimeresponse/getservertimeresult");

			loResponse.e(lcEnvelope,entityxpath);
		}
	}
}
