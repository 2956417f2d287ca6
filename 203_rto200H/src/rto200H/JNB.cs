/*
 * Reads the home timeline. PY stores the context in C, and HomeTimeline builds a query from the
 * inputs and sends a GET through W. The /json body then goes to t with this object, which
 * implements FC and FB, as the handler. FC sets each row's nextpage to its id minus one. Passing
 * that value back as nextpagetoken sends it as max_id. Any exception is rewrapped as oS.
 */
using System;
using rtm032f;
namespace rto200H
{
internal class JNB : JJi, TK, JC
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
				this.HomeTimeline(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void HomeTimeline(dYB results)
		{
			base.c();

			bool includeEntities;
			bool trimUser;
			string url = "https://api.twitter.com/1.1/statuses/home_timeline.json";
			// trim_user is read through C.Ak, while include_entities comes from x. Both fall back
			// to false in oA.PP.
			trimUser = oA.PP(this.C.Ak("trim_user"), false);
			includeEntities = oA.PP(this.x("include_entities"), false);
			dBA parameters = new dBA();

			if(false == oA.GK(this.x("min_id")))
			{
				parameters.x("since_id", this.x("min_id"));
			}

			// A nextpagetoken takes precedence, and the max_id input is used only in the else
			// branch.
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

			if(false == oA.PP(this.x("include_retweets"), true))
			{
				parameters.x("include_rts", "false");
			}

			// Turning on include_entities also sends exclude_replies and contributor_details.
			if(true == includeEntities)
			{
				parameters.x("exclude_replies", "true");
				parameters.x("contributor_details", "true");
				parameters.x("include_entities", "true");
			}

			if(true == trimUser)
			{
				parameters.x("trim_user", "true");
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
			// Example: a row whose id converts to 1050 gets nextpage "1049". If the 0L default is
			// used, nextpage becomes "-1".
			context.dY().uq("nextpage", Convert.ToString(((oA.Z(context.dY().IB("id"), 0L)) - 1)));
			context.du();
		}

		public virtual void FB(ENX<dYB> rows)
		{
		}
}


}
