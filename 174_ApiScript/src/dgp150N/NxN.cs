/*
 * Deletes the documents that match a selector in a collection. Yb builds R through F and takes the
 * collection from the query table, unless a non-empty collection input overrides it. When
 * checktablename is true, W confirms that the collection exists. It then sets the selector from
 * MONGODB_DELETE and runs NBF with this object as the callback. Yz adds each returned item's y
 * value to the list i.
 */
namespace dgp150N
{
	internal class NxN : dgp150N.NLv, dgp129N.CW, dgp140N.Lm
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
			// checktablename defaults to false. When it is set, a missing table throws NSF from W
			// before any request is sent.
			bool flag2 = dgp129N.NSQ.A(context.gK("checktablename"), false);
			if (flag2)
			{
				text = this.W(text);
			}
			this.i.Clear();
			string attr = query.GetAttr("MONGODB_DELETE");
			this.R.SetAttr("collection", text);
			this.R.SetAttr("selector", attr);
			context.wM(new dgp129N.NBF(), this.R, this);
		}

		public void Yz(dgp140N.NIQ item)
		{
			dgp129N.NaH value = ((dgp140N.NIS)(object)item).y();
			this.i.Add(value);
		}
	}
}
