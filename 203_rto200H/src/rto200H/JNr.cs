using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Lists a list's subscribers with a GET to lists/subscribers, paging by cursor and reading
/// /json/users through p.
/// </summary>
internal class JNr : JJi, TK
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
				this.ListSubscribers(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void ListSubscribers(dYB results)
		{
			base.c();

			string url = "https://api.twitter.com/1.1/lists/subscribers.json";
			string listId = this.x("list_id");
			dBA parameters = new dBA();

			if(false == oA.GK(listId))
			{
				parameters.x("list_id", listId);
			}

			// The cursor is the nextpagetoken when it passes, or "-1" otherwise, so every call
			// sends a cursor.
			if(false == oA.GK(this.x("nextpagetoken")))
			{
				parameters.x("cursor", this.x("nextpagetoken"));
			}
			else
			{
				parameters.x("cursor", "-1");
			}

			// include_entities comes from C.Ak and is sent only when oA.GK is false for it.
			if(false == oA.GK(this.C.Ak("include_entities")))
			{
				parameters.x("include_entities", this.C.Ak("include_entities"));
			}

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			this.p(body, "/json/users", response.K());
		}
}


}
