/*
 * Fills catalog rows into L, and each row is committed by ap after its Dx calls. An optional fixed
 * default row comes first, then one row per catalog returned by Exu.N.
 */
using System;
using System.rQ;
using System.BC;
using System.US;
using System.WB;
using System.CoreLib;
using wh229Ns;
using System.RC;
using System.LC;
using System.pC;
using System.DK;
using System.RT;
using dbo230h;
namespace dbo230h
{
	internal class EWW : RO
	{
		public hmx L;

		public string Sp()
		{
			return "";
		}

		private void AddCatalogRows(Kqf settings, bool includeDefault)
		{
			if (includeDefault)
			{
				L.Dx("BaseCatalogName", "EvdeFen");
				L.ap();
			}
			KKh<ExC> catalogs = Exu.N(L, settings).R();
			try
			{
				while (catalogs.MoveNext())
				{
					ExC catalog = catalogs.Current;
					L.Dx("BaseCatalogName", catalog.P);
					L.ap();
				}
			}
			finally
			{
				if (catalogs != null)
				{
					((System.IDisposable)catalogs).Dispose();
				}
			}
		}

		public void ro(hmx c)
		{
			L = c;
			Kqf settings = Exu.B(c, true);
			bool skipDefaultCatalog = jD.Tn(L);
			// When aa.SZ holds for OAuthAccessToken, a single "dummy" row is written and no
			// catalog lookup runs.
			if (aa.SZ(settings.Ca("OAuthAccessToken")))
			{
				L.Dx("CatalogName", "dummy");
				L.Dx("BaseCatalogName", "dummy");
				L.ap();
			}
			else
			{
				AddCatalogRows(settings, !skipDefaultCatalog);
			}
		}
	}
}
