/*
 * Sends a caller-supplied raw SOAP request over HTTP and either maps the reply with XPaths from
 * the query or stores the raw reply on the query. The request text comes from soaprequest, and
 * SOAPAction comes from soapaction. After the call, the response content type must mention xml.
 * The presence of entityxpath or exceptionxpath values decides how the reply is parsed.
 */
using System;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;

namespace dno230Y
{
	class quJ : quh, Vc {

		public string GD(){
			string lcResult = "";

			return lcResult;
		}
		
		public void FE(hKf oQuery) {

			((th)this).s = oQuery;

			// Catch the exception. At least the first time through let the system initialize.
			this.X("webservicesurl");

			string lcSoapRequest = "";
			lcSoapRequest = oQuery.wm("soaprequest");

			// Allow user to send request sans XML header.
			if (lcSoapRequest.IndexOf("<?xml") == -1){
				lcSoapRequest = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + lcSoapRequest;
			}

			qu loHttpRequestInfo = new qu(oQuery.yP(), yX.pn(oQuery));
			loHttpRequestInfo.cp(qyP.D);
			loHttpRequestInfo.AA("1.0");
			loHttpRequestInfo.Wu("text/xml; charset=utf-8");
			loHttpRequestInfo.M("SOAPAction", oQuery.wm("soapaction"));
			loHttpRequestInfo.cV(this.I());

			qq loHttpRequest = new qq(loHttpRequestInfo);
			loHttpRequest.e(lcSoapRequest);
			string lcXML = "";

			try{
				qc lofswww = new qc();
				lcXML = lofswww.l(loHttpRequest);
			}
			finally{
				// A runs in finally, even when qc.l throws, and runs before M reads the content
				// type.
				loHttpRequest.A();
			}

			string lcContentType = loHttpRequest.M();

			// Contains is case-sensitive, so "text/xml; charset=utf-8" passes while "TEXT/XML"
			// throws the 500 error.
			if (wn.sT(lcContentType) || !lcContentType.Contains("xml")){
				throw fu.J("500","Invalid XML markup. Expected xml, but instead found [{0}].",lcContentType);
			}

			// If either XPath list has entries, the reply is parsed; otherwise it goes unparsed
			// into the responsesoap value.
			if (oQuery.wA("entityxpath") > 0 || oQuery.wA("exceptionxpath") > 0) {
				qhu<string> entityxpath = new qhu<string>();
				for(int i = 0; i < oQuery.wA("entityxpath"); i++){
					entityxpath.Add(oQuery.Nh("entityxpath",i));
				}

				qhu<string> exceptionxpath = new qhu<string>();
				for(int i = 0; i < oQuery.wA("exceptionxpath"); i++){
					exceptionxpath.Add(oQuery.Nh("exceptionxpath",i));
				}
				
				qhu<string> listNames = new qhu<string>();
				if(!wn.sT(oQuery.wm("listnames"))){
					string lcListNames = oQuery.wm("listnames");
					// listnames is a comma-separated value, and each part becomes one list name.
					string[] lcParts = qqw.s(lcListNames,",");
					for (int i = 0; i < lcParts.Length; i++)
					{
					listNames.Add(lcParts[i]);
					}
				}
				
				qyu loResponse = new qyu(oQuery);
				loResponse.n(exceptionxpath);
				if (!wn.sT(oQuery.wm("basexpath"))){
				string basexpath = oQuery.wm("basexpath");
				// A trailing slash is added when missing, so "/envelope/body" becomes
				// "/envelope/body/", matching the slash-terminated base paths given to O
				// elsewhere.
				if (!basexpath.EndsWith("/")){
					basexpath = basexpath + "/";
				}
				loResponse.O(basexpath);}
				loResponse.ue(listNames);
				loResponse.ic(lcXML,entityxpath,null,true);
			}	else {
				oQuery.NB("responsesoap",lcXML);
				oQuery.yK();
			}
		}
	}
}
