using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Lists the lists a member belongs to with a GET to lists/memberships, reading /json/lists through
/// p.
/// </summary>
internal class JNq : JJi, TK
{
		public virtual void PY(drp context)
		{
			this.C = context;

			try
			{
				this.ListMemberships(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void ListMemberships(dYB results)
		{
			base.c();

			string url = "https://api.twitter.com/1.1/lists/memberships.json";
			// The cursor is the nextpagetoken, or "-1" from oA.Pw, and it is sent on every call.
			string cursor = oA.Pw(this.x("nextpagetoken"), "-1");
			dBA parameters = new dBA();

			// member_id and member_screen_name go out as user_id and screen_name, while
			// filter_to_owned_lists passes through unchanged.
			if(false == oA.GK(this.x("member_id")))
			{
				parameters.x("user_id", this.x("member_id"));
			}

			if(false == oA.GK(this.x("member_screen_name")))
			{
				parameters.x("screen_name", this.x("member_screen_name"));
			}

			if(false == oA.GK(this.x("filter_to_owned_lists")))
			{
				parameters.x("filter_to_owned_lists", this.x("filter_to_owned_lists"));
			}

			parameters.x("cursor", cursor);

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			this.p(body, "/json/lists", response.K());
		}

		public virtual string PG()
		{
			string result = "";
			return result;
		}
}


}
