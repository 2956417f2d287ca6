/*
 * Fetches the retweets of one tweet from statuses/retweets. uA keeps its argument in Y, builds an
 * Elp from Y.Ek() and runs GetRetweets. GetRetweets puts the id in the URL path and adds count and
 * trim_user, then sends a GET through K. When K returns true, it passes the stream and "/json" to
 * I.
 */
using System;

namespace rto150g
{
	internal class TwitterStatusRetweetsFunction : Eft, mO
	{
		public void uA(Enf A_1)
		{
			Y = A_1;
			Elp odbcConnection = new Elp(Y.Ek());
			try
			{
				GetRetweets(odbcConnection);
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

		private void GetRetweets(Elp A_1)
		{
			s();
			// Here s() runs before j("id"), the reverse of the order in the other id-based
			// classes.
			j("id");
			string text = "https://api.twitter.com/1.1/statuses/retweets/" + Y.Er("id") + ".json";
			EVn interfaceAuthQueryParams = new EVn();
			// count has no default here and is passed on with any value given; nothing in this
			// code checks the 200 bound described in HV.
			if (!EKj.yU(Y.Er("count")))
			{
				interfaceAuthQueryParams.O("count", Y.Er("count"));
			}
			// trim_user needs the exact string "true".
			if (Y.Er("trim_user").Equals("true"))
			{
				interfaceAuthQueryParams.O("trim_user", Y.Er("trim_user"));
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
			eVB.xb("<rsb:info desc='Shows retweets of a given status update / tweet.'>");
			eVB.xb(Eft.cfo);
			eVB.xb("<input name='id' desc='Id of the tweet.' required='true' />");
			eVB.xb("<input name='count' desc='Specifies the number of records to retrieve. Must be less than or equal to 200.' />");
			eVB.xb("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			eVB.xb(Eft.W);
			eVB.xb(Eft.w(""));
			eVB.xb(Eft.n(""));
			eVB.xb(Eft.y("user_"));
			eVB.xb("</rsb:info>");
			return eVB.ToString();
		}
	}
}
