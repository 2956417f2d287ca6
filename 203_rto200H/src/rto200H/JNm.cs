using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Fetches one status by the id input with a GET whose path carries the id. It always sends
/// trim_user and include_entities, both defaulting to "false", together with tweet_mode. p parses
/// the /json body.
/// </summary>
internal class JNm : JJi, TK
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
				this.ShowStatus(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void ShowStatus(dYB results)
		{
			base.c();

			this.w("id");
			string trimUser = oA.Pw(this.C.Ak("trim_user"), "false");
			// Unlike several siblings, include_entities is read through C.Ak and sent even when it
			// is only the "false" fallback.
			string includeEntities = oA.Pw(this.C.Ak("include_entities"), "false");
			string id = this.x("id");
			string url = "https://api.twitter.com/1.1/statuses/show/" + (id + ".json");
			dBA parameters = new dBA();
			parameters.x("trim_user", trimUser);
			parameters.x("include_entities", includeEntities);
			parameters.x("tweet_mode", "extended");

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			this.p(body, "/json", response.K());
		}
}


}
