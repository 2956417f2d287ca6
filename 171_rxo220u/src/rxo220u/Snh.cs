/*
 * Deletes a path through a deferred call. HQ puts op=DELETE, Recursive and user.name into the URL,
 * marks the request "delete", and hands a reporting Snt plus itself to context.Is. yJ then stores
 * the reply's "boolean" value as Success and calls FL.
 */
using CUpd;
using CUpd.JSON;
using CKpl;
using CSPr;
using CSPK;
using CSQr;
using CIHt;
using System;

namespace rxo220u {							  
		
	internal class Snh:fV, uh {

		private SnO parameters=new SnO();
		private cef savedContext;
		  
		public void HQ(cef context) {
			parameters.d(context, OperationNames.WebHdfsOperation.DELETE);
			parameters.q(new string[]{"Recursive", "user.name"}, new string[]{parameters.T(), parameters.nm()});				
			cOA request=context.JZ();
			pO.KK(context.JQ(), request, true);
			savedContext=context;
			Snt operation=new Snt(context, true);			
			request.NI("url", parameters.n());
			request.NI("requesttype", "delete");
			savedContext.Is((fV)operation, request, (uh) this);
		}

		public string yg() {
			string result="";
			return result;
		}

		public void yJ(cOA response) {
			bool success=pO.QH(response.MH("boolean"), false);
			savedContext.Jg().Mr(new cut());
			savedContext.aa("Success", Convert.ToString(success));
			savedContext.FL();
		}
	}
}
