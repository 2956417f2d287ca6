/*
 * Answers a list-tables request by handing a TableListing, with the connection's login parameters
 * and a base url, to context.ql. The connection must carry a url, otherwise a RequestException is
 * raised before the listing runs.
 */
#pragma warning disable
using System.Net.Sockets;
using System.Security.Cryptography;
using dpp2478p5f5;
using dpp23Q8Y;
using dppu23W;
using dppf24dF;
using dppg24Ug;
using dppk24kV;
using dppx24F9;
using pfv096W;
using pfvr96e;
using pfvw96f;
using pfvy958;
using pq11Kbw;
using pq11Kbv;
using pq11KZ4;
using pq11K1J;
using pq11K1P;
using pq11K03;
using pq11KyN;
using pq11KxQ;
using pq11Kti;
using pq11Ktj;
using pq11Kul;
using pq11KM3;
using pq11KPT;
using pq11KNW;
using pq11Kmo;
using pq11Kno;
using pq11Kjk;
using pq11Fqw;
using pq11KnK;
using pq11Kn4;
using pq11KnL;
using pq11KkD;
using pq11Kl6;
using pq11KlG;
using pq11KKD;
using pq11KLW;
using pq11Kw7;
using pq11Kwg;
using pq10KFV;
using pq10KE3;
using pq10KKz;
using pq10KGD;
using pq10KH4;
using pq10Kx6;
using pq10Kxq;
using pq10Kyf;
using pq10Kyl;
using pq10Kzd;
using pq10Kzo;
using pq10Kuv;
using pq10Jzg;
using pq10Jzu;

namespace Aggregates {
	internal class ListTablesCommand : IRequestHandler {
		public void Execute(RequestContext2 context) {
			ParameterSet parameters = context.CA();
			StringUtil.cE(context.CR(), parameters, false);

			ConnectionContext connection = (ConnectionContext)context.sE("connection");
			string url = connection.Am("url");
			if (StringUtil.xD(url)) {
				throw new RequestException("You must provide a url to list tables.");
			}

			LoginContextBuilder.PopulateConnectionParams(connection, parameters);

			// This runs after PopulateConnectionParams, so it replaces whatever url value
			// parameters holds at that point with ServiceRequestBase.GetBaseUrl of that value.
			parameters.qw("url", ServiceRequestBase.GetBaseUrl(parameters.sJ("url")));
			context.ql(new TableListing(), parameters);
		}

		public string GetDescription() {
			string description = "";
			return description;
		}
	}
}
