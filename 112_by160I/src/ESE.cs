/*
 * Builds the reporting operation. Fp returns its info block. Cg either follows the nextlink input
 * as it stands or builds a query string from the inputs onto ESF.O. In both cases it fetches the
 * result with the inherited l and hands the body to m.
 */
using System.Web;
using EvdeFen.DotNetDA.Common;
using EvdeFen.DotNetDA.Providers.Predicates;

namespace by160I {
	internal class ESE : ESF, Hp {
    #region IExec Members

    /// <summary>
    /// Returns the operation info for querying report data.
    /// </summary>
    public string Fp() {
      EUm builder = new EUm();

			builder.DT("<rsb:info desc='Queries session data using the core reporting API.'>");
            builder.DT(EpS.N);
            builder.DT(EpS.W);
            // ESF.j holds the reporting-only input descriptors, placed after the shared namespace
            // and connection inputs from EpS.
            builder.DT(ESF.j);
			builder.DT("</rsb:info>");

			string info = builder.ToString();

			return info;
    }

    /// <summary>
    /// Queries report data and passes the rows back through the given context.
    /// </summary>
		public void Cg(EtU context) {
			string response = "";

			string nextLink = context.aE("nextlink");

			bool flag = EWH.Dx(nextLink);

			// When Dx is false for nextlink, that value goes straight to l as the URL, so none of
			// the query inputs below are read.
			if (!flag) {
				response = this.l(context, nextLink);
			} else {
				string url = ESF.O;
				EUm query = new EUm();

				flag = EWH.Dx(context.aE("profileid"));

				// profileid, startdate, enddate and metrics are required, and each missing one
				// throws. profileid always opens the query, so every later parameter starts with
				// '&'.
				if (!flag) {
                    query.DT("ids=" + EWH.Dt(context.aE("profileid")));
				} else {
					throw Epr.py("ReportingListException", "You must specify a profile Id to retrieve data from a Google Analytics profile.");
				}

				flag = EWH.Dx(context.aE("startdate"));

				// The dates and the sort, samplingLevel, maxresults and startindex values are
				// appended without EWH.Dt, unlike profileid, metrics, dimensions, filter and
				// segment.
				if (!flag) {
					query.DT("&start-date=" + context.aE("startdate"));
				} else {
					throw Epr.py("ReportingListException", "No start date specified.");
				}

				flag = EWH.Dx(context.aE("enddate"));

				if (!flag) {
					query.DT("&end-date=" + context.aE("enddate"));
				} else {
					throw new Etg("Google Analytics Error", "No end date specified.");
				}

				flag = EWH.Dx(context.aE("metrics"));

				if (!flag) {
					query.DT("&metrics=" + EWH.Dt(context.aE("metrics")));
				} else {
					throw Epr.py("ReportingListException", "No metrics specified.");
				}

				flag = EWH.Dx(context.aE("dimensions"));

				if (!flag) {
					query.DT("&dimensions=" + EWH.Dt(context.aE("dimensions")));
				}

				flag = EWH.Dx(context.aE("sort"));

				if (!flag) {
					query.DT("&sort=" + context.aE("sort"));
				}

				flag = EWH.Dx(context.aE("filter"));

				// The input named filter becomes the filters parameter; maxresults and startindex
				// likewise become max-results and start-index.
				if (!flag) {
					query.DT("&filters=" + EWH.Dt(context.aE("filter")));
				}
				
				flag = EWH.Dx(context.aE("segment"));

				if (!flag) {
					query.DT("&segment=" + EWH.Dt(context.aE("segment")));
				}

				flag = EWH.Dx(context.aE("samplingLevel"));

				if (!flag) {
					query.DT("&samplingLevel=" + context.aE("samplingLevel"));
				}

				flag = EWH.Dx(context.aE("maxresults"));

				if (!flag) {
					query.DT("&max-results=" + context.aE("maxresults"));
				}
				
				flag = EWH.Dx(context.aE("startindex"));

				if (!flag) {
					query.DT("&start-index=" + context.aE("startindex"));
				}

				flag = query.c() <= 0;

				if (!flag) {
					url = url + "?" + query.ToString();
				}

				response = this.l(context, url);
			}

      // Both branches end here, so a followed nextlink is parsed the same way as a first request.
      m(response, context);
		}
    #endregion
	}
}
