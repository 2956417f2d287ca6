/*
 * Fetches one bulk query result by job, batch and result id, using the session id in the
 * X-SFDC-Session header. It parses the response as comma-separated text and emits one output row
 * per data line, with fields named by the header. The last row may also carry a "rows@next" value
 * taken from the "nextpage" input.
 */
using zenrovik;
using System;

namespace zenrovik
{
	internal class CeQ : CLf, nu
	{
		public void qG(XRV xrv)
		{
			afo = xrv;

			R(xrv);

			string @string = afo.Lw("jobid");
			string string2 = afo.Lw("batchid");
			string string3 = afo.Lw("resultid");

			Cw cw = new Cw(xrv.yz());
			cw.Xn(CLf.C(djb) + @string + "/batch/" + string2 + "/result/" + string3);

			cw.nB("application/xml; charset=UTF-8");
			cw.e("X-SFDC-Session", m);

			Xg xg = new Xg(cw);
			try
			{
				WriteRows(new Cs().Y(xg));
			}
			finally
			{
				xg.b();
			}
		}

		private void WriteRows(string s)
		{
			if (fb.nP(s, "", true))
			{
				throw COj.D("500", "Only batches created with content type CSV can be queried from this stored procedure.");
			}

			df df = new df(s, ",", "\n", true);
			Xbw xbw = df.p(0, -1);
			Xbw xbw2 = df.nn();

			// Index 0 of the parsed table is skipped, so data rows start at index 1.
			if (xbw != null && xbw.p() >= df.nq())
			{
				for (int i = 1; i < xbw.p(); i++)
				{
					Xbw xbw3 = (Xbw)xbw.A(i);

					for (int j = 0; j < xbw2.p(); j++)
					{
						afo.Tr((string)xbw2.A(j), (string)xbw3.A(j));
					}

					// Only the last row gets "rows@next", and only when "nextpage" mentions
					// "Results" or "Batches".
					if (i == xbw.p() - 1)
					{
						string nextPage = afo.Lw("nextpage");
						if (!fb.hL(nextPage) && (nextPage.Contains("Results") || nextPage.Contains("Batches")))
						{
							afo.Tr("rows@next", nextPage);
						}
					}

					afo.jh();
				}
			}
		}

		public string uc()
		{
			string result = null;
			return result;
		}
	}
}
