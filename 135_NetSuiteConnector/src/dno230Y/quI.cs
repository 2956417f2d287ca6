/*
 * Builds a NetSuite getAsyncResult SOAP request for a job id and page index taken from the query,
 * and passes the finished envelope to a qyu response object with XPaths for write responses and
 * status details. FE first stores the query on the instance, then reads webservicesurl and jobid
 * through X and starts the envelope with base.g. It then fills dkp in a fixed order: endpoint,
 * operation name, versioned namespace, header text, body and closing value.
 */
namespace dno230Y
{
	class quI : quh, Vc {

		public string GD(){
			string lcResult = "";

			return lcResult;
		}

		public void FE(hKf oQuery) {

			((th)this).s = oQuery;

			// Catch the exception. At least the first time through let the system initialize.
			this.X("webservicesurl");

			// Catch the exception. At least the first time through let the system initialize.
			this.X("jobid");

			// Declare request parameters.
			string pageindex = oQuery.wm("pageindex");
			// When wn.sT holds for the supplied page index, the request asks for page 1.
			if (wn.sT(pageindex)){
				pageindex = "1";
			}

			// Start the envelope.
			base.g();
			dkp.J(this.X());
			dkp.r("getAsyncResult");
      		dkp.f(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", oQuery.wm("nsversion")));

			string localXML = dkp.a();
			localXML += this.a(oQuery);
			dkp.s(localXML);
			
			// The accountid check runs after the header is set but before the body is built, and
			// it throws with the operation name GetAsyncResults.
			if (wn.sT(oQuery.wm("accountid"))){throw qyc.X("GetAsyncResults","An account must be specified in order to login to NetSuite.");}

			qqX searchAsync = new qqX();
			searchAsync.yi(string.Format("    <getAsyncResult xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n",oQuery.wm("nsversion")));
			// jobId and pageIndex are written into the body exactly as given, with no wn.UE
			// applied.
			searchAsync.yi(string.Format("      <jobId>{0}</jobId>\r\n",oQuery.wm("jobid")));
			searchAsync.yi(string.Format("      <pageIndex>{0}</pageIndex>\r\n",pageindex));
			searchAsync.yi("    </getAsyncResult>\r\n");

			dkp.g(searchAsync.ToString());
			dkp.J(this.I());
			string lcEnvelope = dkp.J();

			var loResponse = new qyu(oQuery);
			bool lcFillErrorsAndWarnings = false;
			// loResponse.q is called only when a pusherrors value is present; otherwise qyu keeps
			// its own setting.
			if(!wn.sT(oQuery.wm("pusherrors"))){
			  lcFillErrorsAndWarnings = wn.ee(oQuery.wm("pusherrors"),false);
			  loResponse.q(lcFillErrorsAndWarnings);
			}

			qhu<string> entityxpath = new qhu<string>();
			entityxpath.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");

			qhu<string> exceptionxpath = new qhu<string>();
			exceptionxpath.Add("/envelope/body/getasyncresultresponse/status/statusdetail");

			qhu<string> listNames = new qhu<string>();
      		// The list-name path is the same writeresponse path as the entity path.
      		listNames.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");

			loResponse.f(listNames);
			loResponse.n(exceptionxpath);

			loResponse.e(lcEnvelope,entityxpath);
		}
	}
}
