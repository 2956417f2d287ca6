using System;

namespace rto150g
{
	internal class EBO : Eft, mO
	{
		public void uA(Enf context)
		{
			// Y must be assigned first, because the connection below is built from it and
			// LookupUser reads every input through it.
			this.Y = context;
			Elp connection = new Elp(this.Y.Ek());
			try
			{
				this.LookupUser(connection);
			}
			catch (Exception ex)
			{
				// Any failure, including the missing-input error raised by LookupUser, leaves as
				// an EKf carrying the text EKj.XT derives from it.
				throw new EKf(EKj.XT(ex));
			}
			finally
			{
				// Runs on success and on failure; j is called on the connection unless M returns
				// true.
				bool flag = !connection.M();
				if (flag)
				{
					connection.j();
				}
			}
		}

		private void LookupUser(Elp connection)
		{
			this.s();
			string uri = "https://api.twitter.com/1.1/users/lookup.json";
			string userId = this.Y.Er("user_id");
			string screenName = this.Y.Er("screen_name");
			// Passes when at least one of the two inputs is given; with both empty, the exception
			// built by EBA.B is thrown.
			bool flag = !EKj.yU(userId) || !EKj.yU(screenName);
			if (!flag)
			{
				throw EBA.B("User Lookup", "Either a screen name or user Id must be specified to call this operation with app-only authentication.", new object[0]);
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
			// Optional inputs are added only when present, so an empty include_entities leaves the
			// parameter out of the request.
			flag = !EKj.yU(this.Y.Er("include_entities"));
			if (flag)
			{
				parameters.O("include_entities", this.Y.Er("include_entities"));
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
			builder.xb("<rsb:info desc='Looks up information on a specified user id or screen name.'>");
			builder.xb(Eft.cfo);
			builder.xb("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
			builder.xb("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
			builder.xb("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			builder.xb(Eft.W);
			builder.xb(Eft.y(""));
			builder.xb("</rsb:info>");
			string result = builder.ToString();
			return result;
		}
	}
}
