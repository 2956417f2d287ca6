/*
 * Drops a collection by sending a drop command built from MONGODB_DROP_TABLENAME through NBE. Yz
 * pushes the success attribute of each reply and calls gY on the context.
 */
using System;

namespace dgp150N
{
	internal class Nxo : dgp150N.NLv, dgp129N.CW, dgp140N.Lm
	{
		public string cq()
		{
			string result = "";
			return result;
		}

		public void Yb(dgp134N.NaF context)
		{
			this.F(context);
			dgp140N.NkN languageService = (dgp140N.NkN)context.gT("language.service");
			dgp140N.NIQ query = languageService.gw("_query");
			string attr = query.GetAttr("MONGODB_DROP_TABLENAME");
			this.R.SetAttr("command", "{'drop': '" + Nxo.EscapeQuoted(attr) + "'}");
			context.wM(new dgp129N.NBE(), this.R, this);
		}

		public void Yz(dgp140N.NIQ item)
		{
			this.t.cP("success", item.GetAttr("success"));
			this.t.gY();
		}

		/// <summary>
		/// Backslashes are doubled before single quotes are escaped. If the order were reversed,
		/// the backslash added for a quote would be doubled too. For example, a'b becomes a\'b, and
		/// null stays null.
		/// </summary>
		private static string EscapeQuoted(string value)
		{
			return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
		}
	}
}
