using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Reads the mentions timeline with a GET. trim_user and include_entities are sent on every call,
/// with "false" as their fallback, along with since_id, max_id, tweet_mode and a count of 200. The
/// parsed /json rows pass through FC, which stores each row's id minus one as nextpage. That value,
/// passed back as nextpagetoken, continues below the last row.
/// </summary>
internal class JNG : JJi, TK, JC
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
				this.MentionsTimeline(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void MentionsTimeline(dYB results)
		{
			base.c();

			string url = "https://api.twitter.com/1.1/statuses/mentions_timeline.json";
			string trimUser = oA.Pw(this.C.Ak("trim_user"), "false");
			string includeEntities = oA.Pw(this.C.Ak("include_entities"), "false");
			dBA parameters = new dBA();

			if(false == oA.GK(this.x("min_id")))
			{
				parameters.x("since_id", this.x("min_id"));
			}

			// A nextpagetoken wins over an explicit max_id, so only one of them is sent.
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

			parameters.x("include_entities", includeEntities);
			parameters.x("trim_user", trimUser);
			parameters.x("tweet_mode", "extended");
			parameters.x("count", "200");

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			// t hands each row to FC on this object, which produces the next page token.
			this.t(body, "/json", response.K(), this);
		}

		public virtual void FC(drp context)
		{
			// Example: id 900 gives nextpage "899".
			context.dY().uq("nextpage", Convert.ToString(((oA.Z(context.dY().IB("id"), 0L)) - 1)));
			context.du();
		}

		public virtual void FB(ENX<dYB> rows)
		{
		}
}


}
