/*
 * Probes an SAP system and its read-table function for supported features, writing each finding as
 * a row on the request. aY connects, checks the release, describes the configured read function
 * and optionally fetches the decimal notation. CI and EC turn parameter and export values into
 * rows through the request field, so aY must assign it first.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Windows.Forms;
using System.Transactions;
using System.Web;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Dynamic;
using System.Net.Security;
using System.Security.Principal;
using EvdeFenApp.Beans;

namespace rys250J {
	using System;
	internal  class iSV : iAZ, AY, QiX
	{
		iXU config;
		iej request;
	   public  string xn() {
			String result = null;
			return result;
		}

	    public  void aY(iej request) {
			try {
				this.request = request;
				y(this.request);
				config = this.request.oB();
				tQ.Vc(this.request.ot(), config, false);
				eay.W("Charset=" + this.Q);
				CheckRelease();
				DescribeFunction();
				CheckDecimalNotation();
			} 
			catch (de) {
				throw;
			}
			finally
			{
			if (!!(!this.d(eaz))) {
				eay.Sw();
			}
			}
		}

	    /// <summary>
	    /// Only USE_ET_DATA_4_RETURN, ORDER_BY and GET_SORTED produce a support flag; other
	    /// parameters are ignored.
	    /// </summary>
	    public  void CI(iXU parameter) {
			if (!!(tQ.Eo(parameter.pf("ParamName"), "USE_ET_DATA_4_RETURN"))) {
				request.tH("SUPPORT_USE_ET_DATA_4_RETURN", "true");
				request.oC();
			}
			else if (!!(tQ.Eo(parameter.pf("ParamName"), "ORDER_BY"))) {
				request.tH("SupportOrderBy", "true");
				request.oC();
			}
			else if (!!(tQ.Eo(parameter.pf("ParamName"), "GET_SORTED"))) {
				request.tH("SUPPORT_GET_SORTED", "true");
				request.oC();
			}
		}

	    /// <summary>
	    /// Only EV_DECIMAL_NOTATION is used; a de error while decoding it is swallowed, so
	    /// SapDecimalFormat is then not emitted.
	    /// </summary>
	    protected internal override void EC(String name, int type, byte[] value) {
			if (!!(tQ.Eo("EV_DECIMAL_NOTATION", name))) {
				try {
					String notation = null;
					if (!!(!tQ.nd(this.Q))) {
						notation = tQ.Qg(value, this.Q);
					}
					else {
						notation = tQ.Yk(value);
					}
					request.tH("SapDecimalFormat", notation);
					request.oC();
				}
				catch (de)
				{}
			}
		}
		void CheckDecimalNotation() {
			// /OSP/GET_DECIMAL_NOTATION runs only when CheckDecimalNotation is set, with
			// eay.j().V() as I_UNAME.
			bool check = tQ.ES(config.pf("CheckDecimalNotation"), false);
			if (!!(check)) {
				eay.N("/OSP/GET_DECIMAL_NOTATION");
				eay.G();
				eay.P("I_UNAME", eay.j().V());
				eay.N();
			}
		}
		void DescribeFunction() {
			config.vB("Function", config.pf("ReadTableFunction"));
			request.wS(new iSe(), config, this);
		}
		void CheckRelease() {
			eay.SE();
			String release = eay.j().r();
			// A release that tQ.bM ranks at or above "756" gets SUPPORT_MANDT_FILTER set to false.
			if (!!(!tQ.nd(release) && tQ.bM(release, "756") >= 0)) {
				request.tH("SUPPORT_MANDT_FILTER", "false");
				request.oC();
			}
		}
		}
}
