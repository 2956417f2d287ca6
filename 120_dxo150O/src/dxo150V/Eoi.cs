/*
 * Sends data to a Xero resource. A body is built from pairs of xmlRequestPath and
 * xmlRequestPathValue inputs, then sent with PUT for INSERT or POST for UPDATE and DELETE. The
 * outcome is written back as success and responseXml outputs. Fc describes these inputs and
 * outputs as an rsb:info block that embeds shared fragments from Eoq.
 */
using System;
using MelmeTro;

namespace dxo150V {
	internal class Eoi : Eoq, uA {
		public string Fc() {
			Emo info = new Emo();
			info.nv("<rsb:info                            desc='Performs an INSERT (put) on the desired Xero object.' >");
			info.nv(Eoq.u);
			info.nv(Eoq.l);
			info.nv("<input name='Resource'               desc='The API resource of Xero, used in the URL.' required=true />");
			info.nv("<input name='xmlRequestPath#'        desc='Collection of XML request paths to be renamed, each path must have an xmlRequestPathValue matching it.' />");
			info.nv("<input name='xmlRequestPathValue#'   desc='Collection of XML request path values (the attribute value of the xmlRequestPath), each value must have an xmlRequestPath matching it.' />");
			info.nv("<input name='Operation'              desc='The type of operation you wish to perform when submitting the Xero data.' values='INSERT,UPDATE,DELETE' required=true />");
			info.nv("<input name='XeroAppAuthentication'  desc='The type of application authentication to be used when connecting to Xero.' values='PUBLIC,PRIVATE,PARTNER' default='PUBLIC' />");
			info.nv(Eoq.O);
			info.nv("<output name='*'                     desc='Entities may be returned with many values.' />");
			info.nv("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		/// <summary>
		/// n and G are set first because the Eoq members used later may read them. G is the
		/// Resource input passed through EXS.jj with an empty-string fallback.
		/// </summary>
		public void so(EPu context) {
			n = context;
			G = EXS.jj(context.rL("Resource"), "");
			string path;
			string url;
			EjY requestXml;
			string prefix;
			string body;
			EjR request;
			string response, operation;
			if (EXS.Ul(G)) {
				throw new EPS("XeroOpsSendData", "Resource must be set.");
			}
			// The URL is the Eoq.R base followed by the resource name. For DELETE, "/" and the
			// ResourceId are appended.
			url = Eoq.R + G;
			requestXml = new EjY();
			requestXml.ii(false);
			// Paths and values are matched by index, so their counts must be equal. For example, 3
			// paths with 2 values throws here.
			if (context.rW("xmlRequestPath") != context.rW("xmlRequestPathValue")) {
				throw new EPS("XeroOpsSendData", "You must specify an xmlRequestPath for each xmlRequestPathValue, and vice versa.");
			}
			if (Emi.X(context.rL("Operation"), "DELETE")) {
				if (!EXS.Ul(context.rL("ResourceId"))) {
					url += "/" + context.rL("ResourceId");
				} else {
					throw new EPS("XeroOpsSendData", "ResourceId must be set.");
				}
				// For DELETE, only the first path whose text contains "Status" is written, with
				// the value DELETED. All other pairs are ignored, and if no path contains Status
				// the body holds no paths.
				for (int index = 0; index < context.rW("xmlRequestPath"); index++) {
					if (context.er("xmlRequestPath", index).Contains("Status")) {
						path = context.er("xmlRequestPath", index);
						// A path that starts with "/Response/" plus the resource is passed to
						// Emi.S with the prefix length. For resource Invoices the prefix
						// "/Response/Invoices" has length 18.
						prefix = "/Response/" + G;
						if (path.StartsWith(prefix)) {
							path = Emi.S(path, prefix.Length);
						}
						requestXml.FM(path, "DELETED");
						break;
					}
				}
			} else {
				for (int index = 0; index < context.rW("xmlRequestPath"); index++) {
					path = context.er("xmlRequestPath", index);
					prefix = "/Response/" + G;
					if (path.StartsWith(prefix)) {
						path = Emi.S(path, prefix.Length);
					}
					requestXml.FM(path, context.er("xmlRequestPathValue", index));
				}
			}
			body = requestXml.ToString();
			request = new EjR(context.re());
			request.a(url);
			request.j("application/xml");
			request.R("UTF-8");
			request.T(EjP.kt(body.Trim()));
			response = "";
			operation = context.rL("Operation");
			// The inner catch passes any EPS to w, including the invalid-operation error thrown
			// inside it. The outer finally checks request.PP() and calls Y whether sending
			// succeeds or fails.
			try {
				try {
					if (Emi.X(operation, "INSERT")) {
						request.O(Fk(url, "PUT"));
						response = request.E();
					} else if (Emi.X(operation, "UPDATE") || Emi.X(operation, "DELETE")) {
						request.O(Fk(url, "POST"));
						response = request.T();
					} else {
						throw new EPS("XeroOpsSendData", "Invalid operation type specified.");
					}
				} catch (EPS error) {
					w(context, error.j(), request.d());
				}
			} finally {
				if (!request.PP()) {
					request.Y();
				}
			}
			// If w returns without throwing, control still reaches here, with response left as "".
			context.en("success", "true");
			context.en("responseXml", response);
			context.rn();
		}
	}
}
