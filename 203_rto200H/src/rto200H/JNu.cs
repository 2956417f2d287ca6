using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Reads one user's timeline with a GET to statuses/user_timeline. The user comes from user_id or
/// screen_name, read through C.Ak. Paging uses since_id and a max_id that prefers nextpagetoken,
/// with a count of 200. Rows pass through FC, which stores each id minus one as nextpage.
/// </summary>
internal class JNu : JJi, TK, JC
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
				this.UserTimeline(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void UserTimeline(dYB results)
		{
			base.c();

			bool includeRetweets;
			bool trimUser;
			trimUser = oA.PP(this.C.Ak("trim_user"), false);
			includeRetweets = oA.PP(this.x("include_retweets"), true);
			string url = "https://api.twitter.com/1.1/statuses/user_timeline.json";
			string userId = this.C.Ak("user_id");
			string screenName = this.C.Ak("screen_name");
			dBA parameters = new dBA();

			// Throws unless at least one of user_id and screen_name passes oA.GK. When both pass,
			// both are sent.
			if(false == ((false == oA.GK(userId)) || (false == oA.GK(screenName))))
			{
				throw JNA.s("Status User Timeline", "The user_id or screen_name must be specified.");
			}

			if(false == oA.GK(userId))
			{
				parameters.x("user_id", userId);
			}

			if(false == oA.GK(screenName))
			{
				parameters.x("screen_name", screenName);
			}

			if(false == oA.GK(this.x("min_id")))
			{
				parameters.x("since_id", this.x("min_id"));
			}

			if(false == oA.GK(this.x("nextpagetoken")))
			{
				parameters.x("max_id", this.x("nextpagetoken"));
			}
			else
			{
				if(false == oA.GK(this.x("max_id")))
				{
					parameters.x("max_id", this.x("max_id"));
				}
			}

			// include_retweets defaults to true, so include_rts=false goes out only when it is
			// turned off.
			if(false == includeRetweets)
			{
				parameters.x("include_rts", "false");
			}

			if(true == trimUser)
			{
				parameters.x("trim_user", Convert.ToString(trimUser));
			}

			parameters.x("tweet_mode", "extended");
			parameters.x("count", "200");

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			this.t(body, "/json", response.K(), this);
		}

		public virtual void FC(drp context)
		{
			// Example: id 10 gives nextpage "9".
			context.dY().uq("nextpage", Convert.ToString(((oA.Z(context.dY().IB("id"), 0L)) - 1)));
			context.du();
		}

		public virtual void FB(ENX<dYB> rows)
		{
		}
}


}
