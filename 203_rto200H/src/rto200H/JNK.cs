using System;
using System.Collections.Generic;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Returns the lists for a subscriber through a GET to lists/list, after checking that the inputs
/// can identify the caller. PY keeps the context in C, and the body goes to p at /json with no row
/// handler.
/// </summary>
internal class JNK : JJi, TK
{
		public virtual void PY(drp context)
		{
			this.C = context;

			try
			{
				this.ListAll(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void ListAll(dYB results)
		{
			base.c();

			string url = "https://api.twitter.com/1.1/lists/list.json";
			dBA parameters;
			JW writer;
			dh response;
			string body;

			// && binds tighter than ||. The call therefore proceeds when a subscriber screen name
			// passes, when a subscriber id passes, or when both token and secret_key pass. In any
			// other case it throws.
			if(false == ((false == oA.GK(this.x("subscriber_screen_name"))) || (false == oA.GK(this.x("subscriber_id"))) || (false == oA.GK(this.C.Ak("token"))) && (false == oA.GK(this.C.Ak("secret_key")))))
			{
				throw JNA.s("List All", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");
			}

			parameters = new dBA();

			// subscriber_id and subscriber_screen_name are sent as user_id and screen_name, and
			// both can be sent together.
			if(false == oA.GK(this.x("subscriber_id")))
			{
				parameters.x("user_id", this.x("subscriber_id"));
			}

			if(false == oA.GK(this.x("subscriber_screen_name")))
			{
				parameters.x("screen_name", this.x("subscriber_screen_name"));
			}

			writer = new JW(results);
			response = new dh(writer);
			body = this.W(response, writer, results, "GET", url, parameters, null);
			this.p(body, "/json", response.K());
		}

		public virtual string PG()
		{
			dGS info = new dGS();
			string result = "";
			return result;
		}
}


}
