/*
 * Runs OAuth actions. The Operation property picks the provider: fVk for the access token and fVN
 * for the authorization URL; any other value leaves it null. The input row is filled by fNL.G and
 * fYM.v, then E.RA runs with this as callback. pV post-processes each result with fYM.r and emits
 * it. A "401 Unauthorized" failure becomes a clearer 401 error; other failures are rethrown with
 * "throw;", which keeps the stack.
 */
using System;
using dlo220N;

namespace dlo220N
{
	internal class fYg : fMh, xoz
	{
		protected internal Qjg E;

		public void Bi(oYh conn, xNc statement, fMY context)
		{
			E = context.G();
			Qzk dataTable = E.Mf();
			dataTable.gf(E.Mp());
			odY provider = null;
			String action = E.HZ("Operation");
			if (action.Equals("googleauthGetOAuthAccessToken")) {
				provider = new fVk();
			} else if (action.Equals("googleauthGetOAuthAuthorizationURL")) {
				provider = new fVN();
			}
			fNL.G(E, dataTable);
			fYM.v(dataTable);
			try {
				E.RA(provider, dataTable, this);
			} catch (oEj ex) {
				if (ex.m().Contains("401 Unauthorized")) {
					throw fNj.m("401", "Authorization process failed. Please check for missing or invalid OAuth credentials.");
				}
				else {
                    throw;
                }
            }
		}

		public void Yi(QzN row, fMY context)
		{}

		public bool Aj(fMY context)
		{
			bool processed = false;
			return processed;
		}

		public void pV(Qzk row)
		{
			fYM.r(row);
			E.MC();
		}
	}
}
