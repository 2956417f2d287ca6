/*
 * Sends a create-table request built from the current query and collects the returned items. Yb
 * first calls F to build the shared request item R. It then clears the result list, sets
 * collection and documents# from the query attributes, and runs NBU through context.wM with this
 * object as the callback. Yz converts each callback item with y and adds it to the list.
 */
namespace dgp150N
{
	internal class NLZ : dgp150N.NLv, dgp129N.CW, dgp140N.Lm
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
			this.i.Clear();
			string attr = query.GetAttr("MONGODB_CREATE_TABLE");
			string attr2 = query.GetAttr("MONGODB_CREATE_TABLENAME");
			this.R.SetAttr("collection", attr2);
			this.R.SetAttr("documents#", attr);
			context.wM(new dgp129N.NBU(), this.R, this);
		}

		public void Yz(dgp140N.NIQ item)
		{
			// The item is cast to NIS, so any other item type throws here.
			dgp129N.NaH value = ((dgp140N.NIS)(object)item).y();
			this.i.Add(value);
		}
	}
}
