using System;
using System.Windows.Forms;
using MelmeTro;
using evdefen.data.xeroado.oauth;

namespace dxo150r {
//START CLASS DEF
/// <summary>
/// The method used to support SendData operations.
/// </summary>
internal class Wcc : WcG, jG {
	
	/// <summary>
	/// Builds the script-info block listing inputs and outputs; the Operation values here must
	/// match the checks in uE.
	/// </summary>
	public string rw() {
		WvZ sb = new WvZ();
		sb.nV("<rsb:info                            desc='Performs an INSERT (put) on the desired Xero object.' >");
		sb.nV(WcG.e);
		sb.nV(WcG.K);
		sb.nV("<input name='Resource'               desc='The API resource of Xero, used in the URL.' required=true />");
		sb.nV("<input name='xmlRequestPath#'        desc='Collection of XML request paths to be renamed, each path must have an xmlRequestPathValue matching it.' />");
		sb.nV("<input name='xmlRequestPathValue#'   desc='Collection of XML request path values (the attribute value of the xmlRequestPath), each value must have an xmlRequestPath matching it.' />");
		sb.nV("<input name='Operation'              desc='The type of operation you wish to perform when submitting the Xero data.' values='INSERT,UPDATE,DELETE' required=true />");
		sb.nV("<input name='XeroAppAuthentication'  desc='The type of application authentication to be used when connecting to Xero.' values='PUBLIC,PRIVATE,PARTNER' default='PUBLIC' />");
		sb.nV(WcG.B);
		sb.nV("<output name='*'                     desc='Entities may be returned with many values.' />");
		
		sb.nV("</rsb:info>");
		return sb.ToString();
	}
	
	public void uE(WmT method) {
		this.G = method;
		// A missing Resource becomes an empty string, so the check below rejects it instead of
		// building a URL from null.
		n = WdW.cc(method.ig("Resource"),"");
		string activeResponse;
		string activeUrl;
		WSW requestDoc;
		
		if (WdW.UJ(n)) {
			throw new WEW("XeroOpsSendData", "Resource must be set.");
		}
		// The request URL is the base held in C with the resource name appended, before any
		// ResourceId.
		activeUrl = C + n;	
		//generate XML body request
		requestDoc = new WSW();
		requestDoc.c(false); //omit namespace
		
		//confirm path sizes are the same
		if (!(method.iJ("xmlRequestPath") == method.iJ("xmlRequestPathValue"))){
			throw new WEW("XeroOpsSendData", "You must specify an xmlRequestPath for each xmlRequestPathValue, and vice versa.");
		}		
		
		//determine what to do based on requested operation type
		if (WvA.m(method.ig("Operation"), "DELETE")) {
			
			//add object id to URI
			if (!WdW.UJ(method.ig("ResourceId"))) {
				// Delete addresses a single record, so the id is added to the URL path and a
				// missing id is rejected.
				activeUrl = activeUrl + "/" + method.ig("ResourceId");
			} else {
				throw new WEW("XeroOpsSendData", "ResourceId must be set.");
			}
			
			//Write out Status="DELETED" element - iterate over each path value looking for existing "Status" element, then write it in logically			
			for (int i = 0; i < method.iJ("xmlRequestPath");i++) {
				// Only the first path containing "Status" is used; the value sent is always
				// "DELETED" and any supplied values are ignored.
				if (method.qi("xmlRequestPath", i).Contains("Status")) {	
					activeResponse = method.qi("xmlRequestPath", i);
					string checkTag = "/Response/" + n;
					if (activeResponse.StartsWith(checkTag)) {
						// Paths may be given relative to a response document; for Resource
						// "Invoices", "/Response/Invoices/Invoice/Status" becomes
						// "/Invoice/Status".
						activeResponse = activeResponse.Substring(checkTag.Length);
					}
					requestDoc.s(activeResponse , "DELETED");
					break;
				}
			}
		} else {
			for (int i = 0; i < method.iJ("xmlRequestPath");i++) {
				activeResponse = method.qi("xmlRequestPath", i);
				
				string checkTag = "/Response/" + n;
				if (activeResponse.StartsWith(checkTag)) {
					activeResponse = activeResponse.Substring(checkTag.Length);
					}
				requestDoc.s(activeResponse , method.qi("xmlRequestPathValue", i));
			}
		}

		string postData = requestDoc.ToString();

		WAK srcExec = new WAK(method.iq());
		
		srcExec.b(activeUrl);		
		srcExec.R("application/xml");
		srcExec.e("UTF-8");
		// The body is trimmed before sending so leading or trailing whitespace is not posted.
		srcExec.I(WAO.s(postData.Trim()));
			
		activeResponse = "";
		string srcOp = method.ig("Operation");
		try {
			//start POST vs PUT switch
			if (WvA.m(srcOp, "INSERT")) {
				//defaults to PUT query, as opposed a POST command below. 
				srcExec.W(T(activeUrl, "PUT"));
				// INSERT sends a PUT; UPDATE and DELETE below send a POST.
				activeResponse = srcExec.y();
			} else if (WvA.m(srcOp, "UPDATE")||WvA.m(srcOp, "DELETE")){
				srcExec.W(T(activeUrl, "POST")); 
				activeResponse = srcExec.v();
			} else {
				throw new WEW("XeroOpsSendData", "Invalid operation type specified.");
			}
		} catch (WEW ex) {
			// Request errors are passed to o with the response state, so the outputs below are
			// still set if o returns.
			o(method, ex.R(), srcExec.m());
		} finally {
			// The response is closed only when T() reports it is not already closed.
			if (!srcExec.T()) {
				srcExec.d(); //Close response here
			}
		}
		 
		//set output
		method.qn("success", "true");
		method.qn("responseXml", activeResponse);
		
		method.@in();
	}
	
}
//END CLASS DEF


}
