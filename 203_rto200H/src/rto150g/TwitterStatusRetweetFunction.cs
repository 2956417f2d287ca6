/*
 * Retweets one tweet by POSTing to statuses/retweet with the id in the URL path. uA keeps its
 * argument in Y, builds an Elp from Y.Ek() and runs Retweet. When K returns true, the stream and
 * "/json" go to I. Any exception is rethrown as EKf.
 */
using System;

namespace rto150g
{
	internal class TwitterStatusRetweetFunction : Eft, mO
	{
		public void uA(Enf A_1)
		{
			Y = A_1;
			Elp odbcConnection = new Elp(Y.Ek());
			try
			{
				Retweet(odbcConnection);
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

		private void Retweet(Elp A_1)
		{
			j("id");
			// Unlike the delete call, the id travels only in the path and is not added as a query
			// parameter.
			string text = "https://api.twitter.com/1.1/statuses/retweet/" + Y.Er("id") + ".json";
			s();
			EVn interfaceAuthQueryParams = new EVn();
			string text2 = Y.Er("trim_user");
			// trim_user is sent only when its value is exactly "true".
			if (text2.Equals("true"))
			{
				interfaceAuthQueryParams.O("trim_user", text2);
			}
			if (K(A_1, "POST", text, interfaceAuthQueryParams))
			{
				uX stream = A_1.n();
				I(stream, "/json");
			}
		}

		public string HV()
		{
			EVB eVB = new EVB();
			eVB.xb("<rsb:info desc='Updates an authors status. Authentication required.'>");
			eVB.xb(Eft.cfo);
			eVB.xb("<input name='id' desc='The id of the status to retweet.' required='true'/>");
			eVB.xb("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
			eVB.xb(Eft.W);
			eVB.xb(Eft.w(""));
			eVB.xb("</rsb:info>");
			return eVB.ToString();
		}
	}
}
