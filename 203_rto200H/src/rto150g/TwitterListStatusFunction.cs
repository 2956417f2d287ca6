/*
 * Requests the tweets of a Twitter list from the lists/statuses endpoint. uA keeps its argument in
 * Y, builds an Elp from Y.Ek() and runs ListStatuses with it. ListStatuses turns the values from
 * Y.Er into query parameters and sends a GET through K. When K returns true, it hands the response
 * stream and this object to s. uD gives a row a nextpage attribute one below the row's id, and HV
 * returns a markup description of the inputs.
 */
using System;

namespace rto150g
{
	internal class TwitterListStatusFunction : Eft, mO, Bi
	{
		public void uA(Enf A_1)
		{
			// Y has to be set before ListStatuses runs, because every input lookup there goes
			// through it.
			Y = A_1;
			Elp odbcConnection = new Elp(Y.Ek());
			try
			{
				ListStatuses(odbcConnection);
			}
			catch (Exception ex)
			{
				// Every exception from ListStatuses is rethrown as EKf, and only the value of
				// EKj.XT(ex) is passed on, not the exception object.
				throw new EKf(EKj.XT(ex));
			}
			finally
			{
				// The finally block runs on success and on failure, so the M() check, and the j()
				// call when M() returns false, happen on every path.
				bool flag = odbcConnection.M();
				if (!flag)
				{
					odbcConnection.j();
				}
			}
		}

		private void ListStatuses(Elp A_1)
		{
			s();
			string text = "https://api.twitter.com/1.1/lists/statuses.json";
			EVn interfaceAuthQueryParams = new EVn();
			if (!EKj.yU(Y.Er("list_id")))
			{
				interfaceAuthQueryParams.O("list_id", Y.Er("list_id"));
			}
			if (!EKj.yU(Y.Er("slug")))
			{
				interfaceAuthQueryParams.O("slug", Y.Er("slug"));
			}
			if (!EKj.yU(Y.Er("owner_user_id")))
			{
				// The input is named owner_user_id, but it is sent as owner_id; min_id below is
				// likewise sent as since_id.
				interfaceAuthQueryParams.O("owner_id", Y.Er("owner_user_id"));
			}
			if (!EKj.yU(Y.Er("owner_screen_name")))
			{
				interfaceAuthQueryParams.O("owner_screen_name", Y.Er("owner_screen_name"));
			}
			if (!EKj.yU(Y.Er("min_id")))
			{
				interfaceAuthQueryParams.O("since_id", Y.Er("min_id"));
			}
			// nextpagetoken takes precedence over max_id: with nextpagetoken "900" and max_id
			// "1000", only max_id=900 is sent.
			if (!EKj.yU(Y.Er("nextpagetoken")))
			{
				interfaceAuthQueryParams.O("max_id", Y.Er("nextpagetoken"));
			}
			else if (!EKj.yU(Y.Er("max_id")))
			{
				interfaceAuthQueryParams.O("max_id", Y.Er("max_id"));
			}
			// Only the exact, case-sensitive string "true" adds the parameter, so "True" or "1"
			// sends nothing; include_retweets goes out as include_rts.
			if (Y.Er("trim_user").Equals("true"))
			{
				interfaceAuthQueryParams.O("trim_user", Y.Er("trim_user"));
			}
			if (Y.Er("include_retweets").Equals("true"))
			{
				interfaceAuthQueryParams.O("include_rts", Y.Er("include_retweets"));
			}
			string text2 = Y.Er("include_entities");
			if (text2.Equals("true"))
			{
				interfaceAuthQueryParams.O("include_entities", text2);
			}
			// The page size is fixed at 400 whatever the inputs say.
			interfaceAuthQueryParams.O("count", "400");
			if (K(A_1, "GET", text, interfaceAuthQueryParams))
			{
				uX stream = A_1.n();
				s(stream, "/json", this);
			}
		}

		public string HV()
		{
			EVB eVB = new EVB();
			eVB.xb("<rsb:info desc='Shows mentions of a user in status updates / tweets.'>");
			eVB.xb(Eft.cfo);
			eVB.xb("<input name='list_id' desc='The numerical id of the list.'/>");
			eVB.xb("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");
			eVB.xb("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			eVB.xb("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			eVB.xb("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			eVB.xb("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			eVB.xb("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			eVB.xb("<input name='include_retweets' desc='When set to true, the timeline will contain native retweets (if they exist) in addition to the standard stream of tweets. The output format of retweeted tweets is identical to the representation you see in home_timeline. Default false.' values='true,false' default='false' />");
			eVB.xb("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			eVB.xb(Eft.W);
			eVB.xb(Eft.w(""));
			eVB.xb("</rsb:info>");
			return eVB.ToString();
		}

		public void uD(Enf A_1)
		{
			// max_id is inclusive on Twitter, so the stored value is the id minus one. If EKj.c
			// yields 1050, nextpage becomes "1049", and sending that as max_id will not return
			// this row again. Appending "" turns the long into a string.
			A_1.EH().SetAttr("nextpage", EKj.c(A_1.EH().GetAttr("id"), 0L) - 1L + "");
			A_1.Ex();
		}
	}
}
