using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Lists retweets of the status named by the id input with a GET whose path carries the id. count
/// is passed through only when oA.GK is false for it, and trim_user defaults to "false".
/// </summary>
internal class JNi : JJi, TK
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
				this.ListRetweets(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void ListRetweets(dYB results)
		{
			base.c();

			this.w("id");
			string trimUser = oA.Pw(this.C.Ak("trim_user"), "false");
			// The id goes through w first because it becomes part of the path.
			string url = "https://api.twitter.com/1.1/statuses/retweets/" + (this.x("id") + ".json");
			dBA parameters = new dBA();

			if(false == oA.GK(this.x("count")))
			{
				parameters.x("count", this.x("count"));
			}

			parameters.x("trim_user", trimUser);
			parameters.x("tweet_mode", "extended");

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			this.p(body, "/json", response.K());
		}
}


}
