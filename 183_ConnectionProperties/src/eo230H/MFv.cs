/*
 * Static driver registry. The constructor fills m with capability settings and dtm with operation
 * names mapped to handler types, such as SELECT to MFF, UPDATE to MFT and TESTCONNECTION to MFs. G
 * builds a transform chain for a given output type.
 */
using System;

namespace eo230H
{
	internal class MFv
	{
		public static qnA<string, System.Type> dtm = new qnA<string, System.Type>();
		public static qnA<string, System.Type> F = null;
		public static UZv m = new UZv();
		static MFv()
		{
			m.J(UZA.g, UWG.q);
			m.J(UZA.A, typeof(MFj));
			m.J(UZA.V, Ujy.cfd);
			m.J(UZA.h, new string[] { MFh.j });
			m.J(UZA.Y, false);
			m.J(UZA.C, true);
			m.J(UZA.D, true);
			m.J(UZA.w, new string[] { "OpportunityLastUpdatedate", "AccountLastUpdatedate", "ContactLastUpdateDate", "ActivityLastUpdateDate", "LastUpdateDate" });
			m.J(UZA.x, new string[] { "CreateSchema.RSB" });
			m.J(UZA.P, new string[] { "HostURL" });
			m.J(UZA.N, new string[] { "RecordSet", "Finder" });
			m.J(UZA.a0, true);

			dtm.u("MELMETRO.ORACLESALESCLOUDADOOPS.SELECT", typeof(MFF));
			dtm.u("MELMETRO.ORACLESALESCLOUDADOOPS.INSERT", typeof(MFe));
			dtm.u("MELMETRO.ORACLESALESCLOUDADOOPS.UPDATE", typeof(MFT));
			dtm.u("MELMETRO.ORACLESALESCLOUDADOOPS.DELETE", typeof(MFr));
			dtm.u("MELMETRO.ORACLESALESCLOUDADOOPS.TESTCONNECTION", typeof(MFs));
			dtm.u("MELMETRO.ORACLESALESCLOUDADOOPS.LISTOBJECTS", typeof(MFb));
			dtm.u("MELMETRO.ORACLESALESCLOUDADOOPS.LISTFIELDS", typeof(MFn));
			dtm.u("MELMETRO.ORACLESALESCLOUDADOOPS.CREATESCHEMA", typeof(MFK));
			dtm.u("MELMETRO.ORACLESALESCLOUDADOOPS.DISCONNECT", typeof(MFl));
		}
		/// <summary>
		/// Each transform wraps the one built before it, with Unl innermost. UZT.B adds qjW between
		/// Unh and the outermost UMn, which is returned.
		/// </summary>
		public static rF G(pb context, UZT outputType)
		{
			// pick the transform combo based on the type of output required
			if (outputType == UZT.B)
			{
				rF first = new Unl(context, null);
				rF second = new Unh(context, first);
				rF third = new qjW(context, second);
				rF last = new UMn(context, third);
				return last;
			}
			else
			{
				rF first = new Unl(context, null);
				rF second = new Unh(context, first);
				rF last = new UMn(context, second);
				return last;
			}
		}

	}
}
