/*
 * Reads the mentions timeline of the authenticated user from statuses/mentions_timeline. uA keeps
 * its argument in Y, builds an Elp and runs GetMentions. GetMentions maps since_id, max_id,
 * trim_user and include_entities from the inputs, fixes count at 200 and GETs through K. When K
 * returns true, the stream and this object go to s, and uD turns each row's id into a nextpage
 * value.
 */
using System;

namespace rto150g
{
	/// <summary>
	/// Reads the mentions timeline, paging backwards by max_id.
	/// </summary>
	internal class TwitterStatusMentionsFunction : Eft, mO, Bi
	{
		public void uA(Enf A_1)
		{
			Y = A_1;
			Elp odbcConnection = new Elp(Y.Ek());
			try
			{
				GetMentions(odbcConnection);
			}
			catch (Exception ex)
			{
				// Every exception is wrapped in EKf with only EKj.XT(ex) passed on.
				throw new EKf(EKj.XT(ex));
			}
			finally
			{
				bool flag = odbcConnection.M();
				if (!flag)
				{
					odbcConnection.j();
				}
			}
		}

		private void GetMentions(Elp A_1)
		{
			s();
			string text = "https://api.twitter.com/1.1/statuses/mentions_timeline.json";
			EVn interfaceAuthQueryParams = new EVn();
			if (!EKj.yU(Y.Er("min_id")))
			{
				interfaceAuthQueryParams.O("since_id", Y.Er("min_id"));
			}
			// nextpagetoken takes precedence over max_id, so a paging token always overrides a
			// caller's max_id.
			if (!EKj.yU(Y.Er("nextpagetoken")))
			{
				interfaceAuthQueryParams.O("max_id", Y.Er("nextpagetoken"));
			}
			else if (!EKj.yU(Y.Er("max_id")))
			{
				interfaceAuthQueryParams.O("max_id", Y.Er("max_id"));
			}
			// Only the exact string "true" adds trim_user or include_entities.
			if (Y.Er("trim_user").Equals("true"))
			{
				interfaceAuthQueryParams.O("trim_user", Y.Er("trim_user"));
			}
			string text2 = Y.Er("include_entities");
			if (text2.Equals("true"))
			{
				interfaceAuthQueryParams.O("include_entities", text2);
			}
			// count is always 200.
			interfaceAuthQueryParams.O("count", "200");
			if (K(A_1, "GET", text, interfaceAuthQueryParams))
			{
				uX stream = A_1.n();
				s(stream, "/json", this);
			}
		}

		public string HV()
		{
			EVB eVB = new EVB();
			eVB.xb("<rsb:info desc='Shows recent mentions of a user in status updates / tweets. Can be used to return 800 results at a maximum.'>");
			eVB.xb(Eft.cfo);
			eVB.xb("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			eVB.xb("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			eVB.xb("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			eVB.xb("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			eVB.xb("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			eVB.xb(Eft.W);
			eVB.xb(Eft.w(""));
			eVB.xb(Eft.n(""));
			eVB.xb(Eft.y("user_"));
			eVB.xb("</rsb:info>");
			return eVB.ToString();
		}

		public void uD(Enf A_1)
		{
			// The id minus one becomes nextpage, so an id that EKj.c yields as 1000 gives "999",
			// and the inclusive max_id does not repeat this row.
			A_1.EH().SetAttr("nextpage", EKj.c(A_1.EH().GetAttr("id"), 0L) - 1L + "");
			A_1.Ex();
		}
	}
}
