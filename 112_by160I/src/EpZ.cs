/*
 * Builds the Profiles list operation. Fp returns its info block. Cg either follows the nextlink
 * input as it stands or builds a management URL, then fetches it with the inherited l and passes
 * the body to m.
 */
using System.Web;
using EvdeFen.DotNetDA.Common;
using EvdeFen.DotNetDA.Providers.Predicates;

namespace by160I {
	internal class EpZ : Epl, Hp {
    #region IExec Members

    /// <summary>
    /// Returns the operation info for querying the Profiles list.
    /// </summary>
    public string Fp() {
      EUm builder = new EUm();

			builder.DT("<rsb:info desc='Queries the Profiles list using the management API.'>");
            builder.DT(EpS.N);
            builder.DT(EpS.W);
			builder.DT(Epl.m);		
			builder.DT("</rsb:info>");

			string info = builder.ToString();

			return info;
    }

    /// <summary>
    /// Queries the Profiles list and passes the rows back through the given context.
    /// </summary>
		public void Cg(EtU context) {
			string response = "";

			string nextLink = context.aE("nextlink");

			bool flag = EWH.Dx(nextLink);

			if (!flag) {
				response = this.l(context, nextLink);
			} else {
				string accountId = context.aE("accountid");
        string webPropertyId = context.aE("webpropertyid");

        // An account or web property id for which Dx is true becomes ~all, so with neither given
        // the path reads accounts/~all/webproperties/~all/profiles/.
        string url = Epl.H + "accounts/" + (EWH.Dx(accountId) ? "~all" : accountId) + "/webproperties/" + (EWH.Dx(webPropertyId) ? "~all" : webPropertyId) + "/profiles/";

				EUm query = new EUm();

				flag = EWH.Dx(context.aE("maxresults"));

				if (!flag) {
					query.DT("max-results=" + EWH.Dt(context.aE("maxresults")));
				}

				// The ? and query are added only when maxresults contributed a parameter.
				flag = query.c() <= 0;

				if (!flag) {
					url = url + "?" + query.ToString();
				}

				response = this.l(context, url);
			}

			m(response, context);
		}
    #endregion
	}
}
