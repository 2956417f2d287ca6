using System;

namespace rto150g
{
	internal class EBi : Eft, mO
	{
		public void uA(Enf context)
		{
			this.Y = context;
			Elp connection = new Elp(this.Y.Ek());
			try
			{
				this.Unfollow(connection);
			}
			catch (Exception ex)
			{
				throw new EKf(EKj.XT(ex));
			}
			finally
			{
				bool flag = !connection.M();
				if (flag)
				{
					connection.j();
				}
			}
		}

		private void Unfollow(Elp connection)
		{
			this.s();
			string userId = this.Y.Er("user_id");
			string screenName = this.Y.Er("screen_name");
			string uri = "https://api.twitter.com/1.1/friendships/destroy.json";
			// The values read once above are reused for both this check and the parameters, so
			// each input is fetched from the context a single time.
			bool flag = !EKj.yU(userId) || !EKj.yU(screenName);
			if (!flag)
			{
				throw EBA.B("User Unfollow", "The user_id or screen_name must be specified.", new object[0]);
			}
			EVn parameters = new EVn();
			flag = !EKj.yU(userId);
			if (flag)
			{
				parameters.O("user_id", userId);
			}
			flag = !EKj.yU(screenName);
			if (flag)
			{
				parameters.O("screen_name", screenName);
			}
			// This is the only operation in these files that sends POST; the others all use GET.
			flag = !this.K(connection, "POST", uri, parameters);
			if (!flag)
			{
				this.I(connection.n(), "/json");
			}
		}

		public string HV()
		{
			EVB builder = new EVB();
			builder.xb("<rsb:info desc='Stop following the specified screen name or id.'>");
			builder.xb(Eft.cfo);
			builder.xb("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
			builder.xb("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
			builder.xb(Eft.W);
			builder.xb(Eft.y(""));
			builder.xb("</rsb:info>");
			string result = builder.ToString();
			return result;
		}
	}
}
