using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Retweets the status named by the id input with a POST whose path carries the id. It sends
/// trim_user (default "false") and tweet_mode, and p parses the /json body.
/// </summary>
internal class JNT : JJi, TK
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
				this.Retweet(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void Retweet(dYB results)
		{
			base.c();

			// w runs on id before the id is placed in the URL path.
			this.w("id");
			string trimUser = oA.Pw(this.C.Ak("trim_user"), "false");
			string url = "https://api.twitter.com/1.1/statuses/retweet/" + (this.x("id") + ".json");
			dBA parameters = new dBA();
			parameters.x("trim_user", trimUser);
			parameters.x("tweet_mode", "extended");

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "POST", url, parameters, null);
			this.p(body, "/json", response.K());
		}
}


}
