using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Fetches one list's details with a GET to lists/show and hands the /json body to p, with no row
/// handler. PY keeps the context in C and rewraps any exception as oS.
/// </summary>
internal class JNC : JJi, TK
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
				this.ShowList(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void ShowList(dYB results)
		{
			base.c();

			string url = "https://api.twitter.com/1.1/lists/show.json";
			dBA parameters = new dBA();

			// Input names are renamed on the way out: id becomes list_id and owner_user_id becomes
			// owner_id. Each is added only when oA.GK returns false for it.
			if(false == oA.GK(this.x("id")))
			{
				parameters.x("list_id", this.x("id"));
			}

			if(false == oA.GK(this.x("slug")))
			{
				parameters.x("slug", this.x("slug"));
			}

			if(false == oA.GK(this.x("owner_user_id")))
			{
				parameters.x("owner_id", this.x("owner_user_id"));
			}

			if(false == oA.GK(this.x("owner_screen_name")))
			{
				parameters.x("owner_screen_name", this.x("owner_screen_name"));
			}

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			this.p(body, "/json", response.K());
		}
}


}
