/*
 * Holds the connector's static setup: the static constructor fills the shared option set r through
 * T(nmZ) and further J calls, and fills Q with a map from uppercase operation names to the types
 * that handle them. T(sl, nmI) builds a chain of bm layers, each constructed around the previous
 * one, and IsRestOnlineWithoutSso decides whether FV becomes the outermost layer.
 */
using System;
using rsswrap200b;
using rsswrap200t1;
using rsb200;

namespace renreVex {
	class rmG {

		public static pwl<string,Type> h = null;

		/// <summary>
		/// The innermost layer is npZ with a null inner layer; for mode nmI.T the chain is npZ,
		/// npI, pnZ, tV, and for any other mode pnZ is left out. Example: schema REST, edition
		/// "SharePoint Online", usesso unset and a mode other than nmI.T give FV(tV(npI(npZ))).
		/// </summary>
		public static bm T(sl settings, nmI mode) {
			bm result;
			if(mode == nmI.T) {
				npZ first = new npZ(settings, null);
				npI second = new npI(settings, first);
				pnZ third = new pnZ(settings, second);
				tV outer = new tV(settings, third);
				if(IsRestOnlineWithoutSso(settings)) {
					bm wrapped = new FV(settings, outer);
					result = wrapped;
				} else {
					result = outer;
				}
			} else {
				npZ first = new npZ(settings, null);
				npI second = new npI(settings, first);
				tV outer = new tV(settings, second);
				if(IsRestOnlineWithoutSso(settings)) {
					bm wrapped = new FV(settings, outer);
					result = wrapped;
				} else {
					result = outer;
				}
			}
			return result;
		}

		/// <summary>
		/// Sets base options on the given set, and each call also registers a SUBSTRINGOF entry
		/// through Cb.P.
		/// </summary>
		public static void T(nmZ options) {
			options.J((nHw) 63, nYo.bpu);
			options.J((nHw) 4, true);
			options.J((nHw) 74, typeof(roH));
			Cb.P(new lY("SUBSTRINGOF", 3, 2, 2, false));
		}

		public static nmZ r;
		public static pwl<string,Type> Q;
		static rmG() {
			r = new nmZ();
			Q = new pwl<string,Type>();
			// The base options from T go in first, and the calls below add further keys.
			T(r);
			r.J((nHw) 75,new string[]{"Subfolder", "CAMLQuery", "QueryOptions", "ViewId", "UserName", "GroupName", "RoleName", "Group", "Role", "ObjectName", "ObjectType", "ItemID"});
			r.J((nHw) 55,true);
			r.J((nHw) 92,new string[]{"Modified", "item_modified"});
			r.J((nHw) 91,false);
			r.J((nHw) 1,false);
			r.J((nHw) 79,typeof(rHE));
			r.J((nHw) 111,new string[]{"BEGINSWITH"});
			r.J((nHw) 95,new string[]{"Access Requests"});
			r.J((nHw) 57,new string[]{"URL", "User", "SharePointEdition"});
			r.J((nHw) 136,true);
			r.J((nHw) 35,new string[]{"CreateSchema.RSB"});
			r.J((nHw) 112,"Full");

			// Each prefix has its own group of names, so the same short name, such as
			// EXECUTEINSERT, resolves to a different type under each prefix.
			Q.T("MELMETRO.SHAREPOINTADOOPS.EXECUTEOPERATION",typeof(rHY));
			Q.T("MELMETRO.SHAREPOINTADOOPS.CREATESCHEMA",typeof(rHn));
			Q.T("MELMETRO.SHAREPOINTADOOPS.GETVALIDTERMS",typeof(rHm));
			Q.T("MELMETRO.SHAREPOINTADOOPS.EXECUTESELECT",typeof(rHK));
			Q.T("MELMETRO.SHAREPOINTADOOPS.EXECUTEINSERT",typeof(rHA));
			Q.T("MELMETRO.SHAREPOINTADOOPS.EXECUTEUPDATE",typeof(rHD));
			Q.T("MELMETRO.SHAREPOINTADOOPS.EXECUTEDELETE",typeof(rHr));
			Q.T("MELMETRO.SHAREPOINTADOOPS.SYSCOLUMNS", typeof(rHF));
			Q.T("MELMETRO.SHAREPOINTADOOPS.SYSTABLES", typeof(rHx));
			Q.T("MELMETRO.SHAREPOINTADOOPS.EXECUTEVIEWOP",typeof(rHJ));
			Q.T("MELMETRO.SHAREPOINTADOOPS.UPLOADDOCUMENT", typeof(rHt));
			Q.T("MELMETRO.SHAREPOINTADOOPS.DOWNLOADDOCUMENT", typeof(rHp));
			Q.T("MELMETRO.SHAREPOINTADOOPS.COPYDOCUMENT", typeof(rmZ));
			Q.T("MELMETRO.SHAREPOINTADOOPS.LISTMEMBERS",typeof(rHH));

			Q.T("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTEOPERATION",typeof(rHZ));
			Q.T("MELMETRO.SHAREPOINTRESTADOOPS.TESTCONNECTION",typeof(roC));
			Q.T("MELMETRO.SHAREPOINTRESTADOOPS.LISTTABLES",typeof(ros));
			Q.T("MELMETRO.SHAREPOINTRESTADOOPS.LISTCOLUMNS",typeof(rob));
			Q.T("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTESEARCH",typeof(ron));
			Q.T("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTEINSERT",typeof(rHV));
			Q.T("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTEUPDATE",typeof(ror));
			Q.T("MELMETRO.SHAREPOINTRESTADOOPS.EXECUTEDELETE",typeof(rHI));
			Q.T("MELMETRO.SHAREPOINTRESTADOOPS.GETADMINOAUTHAUTHORIZATIONURL",typeof(roY));

			nQJ.U(new Cl());
		}

		/// <summary>
		/// True only when schema matches REST, the edition with spaces removed matches
		/// SharepointOnline, and usesso, read as a boolean with false as the fallback, is not true.
		/// </summary>
		private static bool IsRestOnlineWithoutSso(sl settings) {
			bool isRest = bw.Yu("REST",settings.uM("schema"));
			string edition = settings.uM("SharepointEdition").Replace(" ","");
			bool result = ((isRest && bw.Yu(edition,"SharepointOnline")) && !bw.YE(settings.uM("usesso"), (bool)false));
			return result;
		}
	}
}
