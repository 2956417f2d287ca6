/*
 * Lists direct messages received by the authenticated user, asking for 200 per call, and gives
 * every returned row a nextpage value for paging. Ou binds the context, runs ListMessages inside a
 * try that throws a new vy built by vR.dL from any exception, and in finally calls t on the RC
 * unless its i returns true.
 */
using System;
using System.Runtime;

namespace gto170b
{
	internal class JRq : JRt, Ry, Rd
	{
		public void Ou(JJE context)
		{
			this.a = context;
			RC request = new RC(this.a.Im());
			try
			{
				this.ListMessages(request);
			}
			catch (Exception exception)
			{
				throw new vy(vR.dL(exception));
			}
			finally
			{
				if (!request.i())
				{
					request.t();
				}
			}
		}

		private void ListMessages(RC request)
		{
			this.o();
			string url = "https://api.twitter.com/1.1/direct_messages.json";
			JPR parameters = new JPR();
			// min_id is sent under the name since_id.
			if (!vR.hT(this.a.AH("min_id")))
			{
				parameters.y("since_id", this.a.AH("min_id"));
			}
			// When nextpagetoken is set, it is sent as max_id and any max_id input is dropped.
			// Otherwise max_id is passed through when given.
			if (vR.hT(this.a.AH("nextpagetoken")))
			{
				if (!vR.hT(this.a.AH("max_id")))
				{
					parameters.y("max_id", this.a.AH("max_id"));
				}
			}
			else
			{
				parameters.y("max_id", this.a.AH("nextpagetoken"));
			}
			if (!vR.hT(this.a.AH("include_entities")))
			{
				parameters.y("include_entities", this.a.AH("include_entities"));
			}
			// skip_status is forwarded unchanged when supplied.
			if (!vR.hT(this.a.AH("skip_status")))
			{
				parameters.y("skip_status", this.a.AH("skip_status"));
			}
			parameters.y("count", "200");
			base.L(request, "GET", url, parameters);
			this.G(request.r(), "/json", this);
		}

		public string sc()
		{
			Jih info = new Jih();
			info.cq("<rsb:info desc='Retrieves direct messages that have been received by the authenticated author.'>");
			info.cq(JRt.det);
			info.cq("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			info.cq("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			info.cq("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			info.cq("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			info.cq("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' />");
			info.cq(JRt.deu);
			info.cq(JRt.V(""));
			info.cq(JRt.y(""));
			info.cq(JRt.f("sender_"));
			info.cq(JRt.f("recipient_"));
			info.cq("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		public void ll(JJE context)
		{
			// nextpage is the row's id minus one, so 5001 gives 5000. Feeding that back as
			// nextpagetoken skips the row already returned, since max_id also matches equal ids.
			context.IE().KZ("nextpage", string.Concat(vR.z(context.IE().IT("id"), 0L) - 1L));
			context.Ig();
		}

		public void lv(bfb<Jtq> items)
		{
		}
	}
}
