/*
 * Deletes one tweet by POSTing to statuses/destroy, with the id both in the URL path and as a
 * query parameter. uA keeps its argument in Y, builds an Elp from Y.Ek() and runs DestroyStatus.
 * When K returns true, the response stream and "/json" go to I. Any exception is rethrown as EKf.
 */
using System;

namespace rto150g
{
	internal class TwitterStatusDestroyFunction : Eft, mO
	{
		public void uA(Enf A_1)
		{
			Y = A_1;
			Elp odbcConnection = new Elp(Y.Ek());
			try
			{
				DestroyStatus(odbcConnection);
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

		private void DestroyStatus(Elp A_1)
		{
			j("id");
			// The id is concatenated straight into the path, so an id of 123 gives
			// statuses/destroy/123.json.
			string text = "https://api.twitter.com/1.1/statuses/destroy/" + Y.Er("id") + ".json";
			s();
			EVn interfaceAuthQueryParams = new EVn();
			interfaceAuthQueryParams.O("id", Y.Er("id"));
			string text2 = Y.Er("trim_user");
			// trim_user is sent only for the exact string "true".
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
			eVB.xb("<rsb:info desc='Deletes a status/tweet.'>");
			eVB.xb(Eft.cfo);
			eVB.xb("<input name='id' desc='The numerical ID of the desired status to delete.' required='true'/>");
			eVB.xb("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
			eVB.xb(Eft.W);
			eVB.xb(Eft.w(""));
			eVB.xb("</rsb:info>");
			return eVB.ToString();
		}
	}
}
