/*
 * Tests a connection either by running an SpnegoLogin or, for other auth schemes, by listing
 * tables and querying the first one. On success it emits one row with success set to true. Any
 * exception along the way is rethrown as a RequestException whose text starts with "Test
 * connection failed:".
 */
#pragma warning disable
using System;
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
	internal class TestConnectionCommand : ServiceRequestBase, IRequestHandler {
		public void Execute(RequestContext2 context) {
			try {
				ConnectionContext connection = (ConnectionContext)context.sE("connection");
				// The AuthScheme setting, passed through StringUtil.CQ with "WSS", decides which
				// test runs.
				string authScheme = StringUtil.CQ(connection.Am("AuthScheme"), "WSS");
				ParameterSet parameters = Hcx.M();
				LoginContextBuilder.PopulateConnectionParams((ConnectionContext)context.sE("connection"), parameters);

				if (StringUtil.CD(authScheme, "WSS")) {
					context.qR(new SpnegoLogin(), parameters);
				} else {
					RunSampleQuery(connection, authScheme);
				}

				context.fg("success", "true");
				context.Cp();
			} catch (Exception ex) {
				throw new RequestException("Test connection failed:" + StringUtil.IP(ex));
			}
		}

		private void RunSampleQuery(ConnectionContext connection, string authScheme) {
			Npx[] tables = connection.RA(connection.mZ(), connection.Al(), null);
			// An empty table list throws here, and Execute reports that as a failed test. With
			// scheme NONE only the listing runs; otherwise one row is requested with LIMIT 1.
			Npx table = tables[0];

			if (!StringUtil.CD(authScheme, "NONE")) {
				ServiceQuery query = ServiceQuery.M("SELECT * FROM " + table.F() + " LIMIT 1");
				NpI request = new NpI(query, 1);
				fo handler = connection.Am();
				handler.hf(handler.Uh(request), new NpK(), 1);
			}
		}

		public string GetDescription() {
			string description = "";
			return description;
		}
	}
}
