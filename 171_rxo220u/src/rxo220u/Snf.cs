/*
 * Creates directories through a deferred call. HQ sets op=MKDIRS with Permission and user.name,
 * marks the request "put", and passes a reporting Snt plus itself to context.Is. yJ later turns
 * the reply's "boolean" value into Success and calls FL on the saved context.
 */
using CUpd;
using CUpd.JSON;
using CSUt;
using CSPK;
using CSQr;
using CSNR;
using System;
using CIHt;

namespace rxo220u {							  
		
	internal class Snf:fV, uh {

		private SnO parameters=new SnO();
		private cef savedContext;
		  
		public void HQ(cef context) {
			parameters.d(context, OperationNames.WebHdfsOperation.MKDIRS);
			parameters.q(new string[]{"Permission", "user.name"}, new string[]{parameters.G(), parameters.nm()});			
			savedContext=context;
			cOA request=context.JZ();
			pO.KK(context.JQ(), request, true);
			Snt operation=new Snt(context, true);			
			request.NI("url", parameters.n());
			request.NI("requesttype", "put");
			this.savedContext.Is((fV)operation, request, (uh) this);
		}

		public string yg() {
			string result="";
			return result;
		}

		public void yJ(cOA response) {
			bool success=pO.QH(response.MH("boolean"), false);
			this.savedContext.Jg().Mr(new cut());
			this.savedContext.aa("Success", Convert.ToString(success));
			this.savedContext.FL();
		}
	}
}
