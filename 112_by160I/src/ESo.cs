using System.Web;
using EvdeFen.DotNetDA.Common;
using EvdeFen.DotNetDA.Providers.Predicates;

namespace by160I {
	internal class ESo : Epl, Hp {
    #region IExec Members

    /// <summary>
    /// Returns the operation info for querying the Segments list.
    /// </summary>
    public string Fp() {
      EUm builder = new EUm();

			builder.DT("<rsb:info desc='Queries the Segments list using the management API.'>");
            builder.DT(EpS.N);
            builder.DT(EpS.W);
			builder.DT(Epl.m);		
			builder.DT("</rsb:info>");

			string info = builder.ToString();

			return info;
    }

    /// <summary>
    /// Queries the Segments list and passes the rows back through the given context.
    /// </summary>
		public void Cg(EtU context) {
			string response = "";

			string nextLink = context.aE("nextlink");

			bool flag = EWH.Dx(nextLink);

			if (!flag) {
				response = this.l(context, nextLink);
			} else {
				string url = Epl.H + "segments";
				response = this.l(context, url);
			}

			m(response, context);
		}
    #endregion
	}
}
