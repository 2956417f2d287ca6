using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Lists a list's members with a GET to lists/members, paging with a cursor. The /json/users array
/// is handed to p.
/// </summary>
internal class JNo : JJi, TK
{
		public virtual string PG()
		{
			string result = "";
			return result;
		}

		public virtual void PY(drp context)
		{
			this.C = context;

			try
			{
				this.ListMembers(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void ListMembers(dYB results)
		{
			base.c();

			string url = "https://api.twitter.com/1.1/lists/members.json";
			string listId = this.x("list_id");
			// With no nextpagetoken, oA.Pw gives "-1". The cursor is added unconditionally, so
			// every call sends one.
			string cursor = oA.Pw(this.x("nextpagetoken"), "-1");
			dBA parameters = new dBA();

			if(false == oA.GK(listId))
			{
				parameters.x("list_id", listId);
			}

			if(false == oA.GK(this.C.Ak("include_entities")))
			{
				parameters.x("include_entities", this.C.Ak("include_entities"));
			}

			parameters.x("cursor", cursor);

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			this.p(body, "/json/users", response.K());
		}
}


}
