/*
 * Reads company details and writes them to the context as named and indexed values. Execute sets
 * WarningCodes=500, adds an accepted server certificate when one is supplied, and runs the Ez
 * setup. GetCompany makes the call inside v markers, then emits fields in a fixed order and calls
 * context.FI() once at the end.
 */
using System;
using System.Data.OleDb;
namespace QuickBooksAdapter
{
	internal class CompanyQueryHandler: BaseRequestBuilder, IRequestHandler
	{
		private static string CommandName = "getcompany";
		
		public void Execute(RequestContext context) {
			ConnectionRequest request = new ConnectionRequest();
			request.d("WarningCodes=500");
			string serverCert = context.DZ("SSLServerCert");
			bool noCert = StringHelper2.No(serverCert);
			// SSLAcceptServerCert is added only when StringHelper2.No is false for the
			// SSLServerCert value. Otherwise the request keeps no such setting.
			if (!noCert) {
				request.d("SSLAcceptServerCert=" + serverCert);
			}
			this.Ez(context, request);
			this.GetCompany(context, request);
		}
		
		private void GetCompany(RequestContext context, ConnectionRequest request) {
			v(context, "CompanyQuery",null);
			try {
				try {
					bool flag = e.u();
					// Fi runs only when e.u() returns false, and always before @do.
					if (!flag) {
						request.Fi();
					}
					@do(request);
				} catch (Exception ex) 
				{
					throw new ProcessingException(ex);
				}
			} finally {
				v(context, null, request.Fl());
			}
			Y(context, "CompanyQuery", request.FF());
			d(context, "", request.l());
			context.yw("name", request.J());
			context.yw("type", request.P());
			context.yw("ein", request.i());
			context.yw("email", request.A());
			context.yw("fax", request.n());
			context.yw("firstmonthfiscal", request.c());
			context.yw("firsmonthtax", request.q());
			d(context, "legal", request.d());
			context.yw("legalname", request.u());
			context.yw("phone", request.z());
			context.yw("openedcompanyfile", request.d("QBOpenCompanyFile"));
			// Writes three values per index, from 0 to FG()-1. When FG() returns 2, indexes 0 and
			// 1 each get domain, status and name. When it returns 0, none are written.
			for (int i = 0; i < request.FG(); i++) {
				context.Xy("services_domain", request.f(i), i);
				context.Xy("services_status", request.u(i), i);
				context.Xy("services_name", request.t(i), i);
			}
			d(context, "shipping", request.FJ());
			context.yw("ssn", request.Fo());
			context.yw("taxform", request.Fr());
			context.yw("website", request.FP());
			context.FI();
		}
		
		public string GetCategory() {
			string category = "";
			return (category);
		}
	}
}
