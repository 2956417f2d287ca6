/*
 * Updates the documents matching a selector in a collection. The collection is chosen as in the
 * delete operation: the query table, unless a non-empty collection input overrides it, and checked
 * by W when checktablename is true. The selector comes from MONGODB_UPDATE and the new fields from
 * MONGODB_UPDATE_FIELDS.
 */
namespace dgp150N
{
	internal class Nxr : dgp150N.NLv, dgp129N.CW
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
			string text = query.GetAttr("table");
			string text2 = context.gK("collection");
			bool flag = dgp129N.NSQ.Pa(text2);
			if (!flag)
			{
				text = text2;
			}
			bool flag2 = dgp129N.NSQ.A(context.gK("checktablename"), false);
			if (flag2)
			{
				text = this.W(text);
			}
			this.i.Clear();
			string attr = query.GetAttr("MONGODB_UPDATE");
			string attr2 = query.GetAttr("MONGODB_UPDATE_FIELDS");
			this.R.SetAttr("collection", text);
			this.R.SetAttr("selector", attr);
			this.R.SetAttr("document", attr2);
			// Every matching document is updated, and no document is inserted when none match.
			this.R.SetAttr("multiupdate", "true");
			this.R.SetAttr("upsert", "false");
			// The callback is null, so no result items are collected, and i stays empty after the
			// Clear above.
			context.wM(new dgp129N.Nda(), this.R, null);
		}
	}
}
