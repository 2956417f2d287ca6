using System;

namespace rto150g
{
	internal class EBW : Eft, mO
	{
		public void uA(Enf context)
		{
			this.Y = context;
			Elp connection = new Elp(this.Y.Ek());
			try
			{
				this.ShowUser(connection);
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

		private void ShowUser(Elp connection)
		{
			this.s();
			string uri = "https://api.twitter.com/1.1/users/show.json";
			string userId = this.Y.Er("user_id");
			string screenName = this.Y.Er("screen_name");
			// Both inputs may be sent together; the error is raised only when both are empty.
			bool flag = !EKj.yU(userId) || !EKj.yU(screenName);
			if (!flag)
			{
				throw EBA.B("User Show", "The user_id or screen_name must be specified.", new object[0]);
			}
			EVn parameters = new EVn();
			flag = !EKj.yU(this.Y.Er("user_id"));
			if (flag)
			{
				parameters.O("user_id", this.Y.Er("user_id"));
			}
			flag = !EKj.yU(this.Y.Er("screen_name"));
			if (flag)
			{
				parameters.O("screen_name", this.Y.Er("screen_name"));
			}
			flag = !this.K(connection, "GET", uri, parameters);
			if (!flag)
			{
				this.I(connection.n(), "/json");
			}
		}

		public string HV()
		{
			EVB builder = new EVB();
			builder.xb("<rsb:info desc='Shows extended information of the specified screen name or id.'>");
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
