/*
 * Fetches one tweet from statuses/show, with the id placed in the URL path. uA keeps its argument
 * in Y, builds an Elp from Y.Ek() and runs ShowStatus. ShowStatus adds trim_user and
 * include_entities only when each is exactly "true" and sends a GET through K. When K returns
 * true, the stream and "/json" go to I. Any exception is rethrown as EKf, and the finally block
 * checks M() on every path.
 */
using System;

namespace rto150g
{
	internal class TwitterStatusShowUpdateFunction : Eft, mO
	{
		public void uA(Enf A_1)
		{
			Y = A_1;
			Elp odbcConnection = new Elp(Y.Ek());
			try
			{
				ShowStatus(odbcConnection);
			}
			catch (Exception ex)
			{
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

		private void ShowStatus(Elp A_1)
		{
			j("id");
			s();
			string id = Y.Er("id");
			// An id of 55 gives statuses/show/55.json, and the id is not repeated as a query
			// parameter.
			string text = "https://api.twitter.com/1.1/statuses/show/" + id + ".json";
			EVn interfaceAuthQueryParams = new EVn();
			string text2 = Y.Er("trim_user");
			string text3 = Y.Er("include_entities");
			// Both values are read before the checks, and each is sent only for the exact,
			// case-sensitive string "true".
			if (text2.Equals("true"))
			{
				interfaceAuthQueryParams.O("trim_user", text2);
			}
			if (text3.Equals("true"))
			{
				interfaceAuthQueryParams.O("include_entities", text3);
			}
			if (K(A_1, "GET", text, interfaceAuthQueryParams))
			{
				uX stream = A_1.n();
				I(stream, "/json");
			}
		}

		public string HV()
		{
			EVB eVB = new EVB();
			eVB.xb("<rsb:info desc='Shows a single status message.'>");
			eVB.xb(Eft.cfo);
			eVB.xb("<input name='id' desc='The id of the status to retrieve.' required='true' />");
			eVB.xb(Eft.W);
			eVB.xb("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
			eVB.xb("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			eVB.xb(Eft.w(""));
			eVB.xb(Eft.n(""));
			eVB.xb(Eft.y("from_user_"));
			eVB.xb("</rsb:info>");
			return eVB.ToString();
		}
	}
}
