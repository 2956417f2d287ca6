using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Reads a list's statuses with a GET to lists/statuses. The list can be named by list_id, slug,
/// owner_user_id (sent as owner_id) or owner_screen_name. Paging uses since_id and max_id with a
/// count of 400. Rows pass through FC, which stores each id minus one as nextpage.
/// </summary>
internal class JNp : JJi, TK, JC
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
				this.ListStatuses(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void ListStatuses(dYB results)
		{
			base.c();

			string url = "https://api.twitter.com/1.1/lists/statuses.json";
			// include_retweets defaults to true. include_rts is therefore sent only when it is
			// turned off, and then as "False" from Convert.ToString.
			bool includeRetweets = oA.PP(this.x("include_retweets"), true);
			bool includeEntities = oA.PP(this.C.Ak("include_entities"), false);
			bool trimUser = oA.PP(this.C.Ak("trim_user"), false);
			dBA parameters = new dBA();

			if(false == oA.GK(this.x("list_id")))
			{
				parameters.x("list_id", this.x("list_id"));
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

			if(false == oA.GK(this.x("min_id")))
			{
				parameters.x("since_id", this.x("min_id"));
			}

			// A nextpagetoken is used as max_id and overrides the max_id input.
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

			if(true == trimUser)
			{
				parameters.x("trim_user", "true");
			}

			if(true == includeEntities)
			{
				parameters.x("include_entities", Convert.ToString(includeEntities));
			}

			if(false == includeRetweets)
			{
				parameters.x("include_rts", Convert.ToString(includeRetweets));
			}

			parameters.x("tweet_mode", "extended");
			parameters.x("count", "400");

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			this.t(body, "/json", response.K(), this);
		}

		public virtual void FC(drp context)
		{
			// Example: id 7000 gives nextpage "6999".
			context.dY().uq("nextpage", Convert.ToString(((oA.Z(context.dY().IB("id"), 0L)) - 1)));
			context.du();
		}

		public virtual void FB(ENX<dYB> rows)
		{
		}
}


}
