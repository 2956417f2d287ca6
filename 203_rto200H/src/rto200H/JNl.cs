using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Reads the retweets_of_me timeline with a GET. It pages by since_id and max_id with a count of
/// 100 and passes the /json rows through FC. FC stores each row's id minus one as nextpage for the
/// next call.
/// </summary>
internal class JNl : JJi, TK, JC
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
				this.RetweetsOfMe(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void RetweetsOfMe(dYB results)
		{
			base.c();

			string trimUser = oA.Pw(this.C.Ak("trim_user"), "false");
			string url = "https://api.twitter.com/1.1/statuses/retweets_of_me.json";
			dBA parameters = new dBA();

			if(false == oA.GK(this.x("min_id")))
			{
				parameters.x("since_id", this.x("min_id"));
			}

			// A nextpagetoken is sent as max_id in place of any max_id input.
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

			string includeEntities = this.x("include_entities");

			// include_entities is forwarded only for the exact, case-sensitive value "true", so
			// "True" or "1" is left out.
			if(true == includeEntities.Equals("true"))
			{
				parameters.x("include_entities", includeEntities);
			}

			parameters.x("trim_user", trimUser);
			parameters.x("tweet_mode", "extended");
			parameters.x("count", "100");

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			// t hands each row to FC on this object, which produces the next page token.
			this.t(body, "/json", response.K(), this);
		}

		public virtual void FC(drp context)
		{
			// Example: id 42 gives nextpage "41".
			context.dY().uq("nextpage", Convert.ToString(((oA.Z(context.dY().IB("id"), 0L)) - 1)));
			context.du();
		}

		public virtual void FB(ENX<dYB> rows)
		{
		}
}


}
