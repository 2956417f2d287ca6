using System;

namespace rto150g
{
	internal partial class EBS : Eft, mO, Bi
	{
		/// <summary>
		/// StateIds and StateLookup are the values of state that decide which branch uD takes for a
		/// record.
		/// </summary>
		private static int StateIds = 0;

		private static int StateLookup = 1;

		private int state = EBS.StateIds;

		/// <summary>
		/// Holds the nextpage attribute of the last record read in the StateIds branch; the
		/// StateLookup branch writes it back to the context.
		/// </summary>
		private string nextPage = null;

		/// <summary>
		/// Replaced by the comma-separated ids attribute after it is split; it starts as a
		/// one-element array holding an empty string.
		/// </summary>
		private string[] ids = new string[]
		{
			""
		};

		public void uA(Enf context)
		{
			this.Y = context;
			Elp connection = new Elp(this.Y.Ek());
			try
			{
				this.RequestFollowing(connection);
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

		private void RequestFollowing(Elp connection)
		{
			this.s();
			string url = "https://api.twitter.com/1.1/friends/ids.json";
			// Passes when user_id or screen_name is given, or when both token and secret_key are
			// given; otherwise the app-only message is thrown.
			bool flag = !EKj.yU(this.Y.Er("user_id")) || !EKj.yU(this.Y.Er("screen_name")) || (!EKj.yU(this.Y.Er("token")) && !EKj.yU(this.Y.Er("secret_key")));
			if (!flag)
			{
				throw EBA.B("User Following", "Either a screen name or user Id must be specified to call this operation with app-only authentication.", new object[0]);
			}
			EVn parameters = new EVn();
			int count = 5000;
			flag = !EKj.yU(this.Y.Er("limit"));
			if (flag)
			{
				int limit = EKj.yX(this.Y.Er("limit"));
				// count stays 5000 unless 0 < limit < 5000. A limit of 200 gives count 200, while
				// 0, 5000 or 9000 keep it at 5000.
				flag = (limit <= 0 || limit >= count);
				if (!flag)
				{
					count = limit;
				}
			}
			parameters.O("count", count + "");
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
			// Without a nextpagetoken the cursor is -1, which begins paging; a supplied token is
			// passed through unchanged as the cursor.
			flag = !EKj.yU(this.Y.Er("nextpagetoken"));
			if (flag)
			{
				parameters.O("cursor", this.Y.Er("nextpagetoken"));
			}
			else
			{
				parameters.O("cursor", "-1");
			}
			// Reset before each request so that uD reads ids and nextpage from the new response.
			this.state = EBS.StateIds;
			flag = !this.K(connection, "GET", url, parameters);
			if (!flag)
			{
				this.s(connection.n(), "/json", this);
				this.I(connection);
			}
		}

		public string HV()
		{
			EVB builder = new EVB();
			builder.xb("<rsb:info desc='Retrieves a list of people the authenticated user or specified id is following.'>");
			builder.xb(Eft.cfo);
			builder.xb("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
			builder.xb("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
			builder.xb("<input name='nextpagetoken' desc='Breaks the results into pages. This is recommended for users who are distinguishing many users. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
			builder.xb("<input name='maxuserlookup' desc='The maximum number of users to lookup. Each lookup operation is an extra request to Twitter and can get 100 users at a maximum per request.' default='100' />");
			builder.xb("<input name='lookupusers' desc='Specifies whether or not to perform an additional request to lookup user information. Normally only Id&apos;s will be returned, but additional requests can be made to Twitter to retrieve user data.' default='false' />");
			builder.xb("<input name='resultsreturned' desc='Number of results already returned - for use with maxuserlookup.' default='0' />");
			builder.xb(Eft.W);
			builder.xb(Eft.y(""));
			builder.xb("<output name='user_id' desc='Id of the user.' />");
			builder.xb("</rsb:info>");
			string result = builder.ToString();
			return result;
		}

		public void uD(Enf context)
		{
			bool flag = this.state == EBS.StateIds;
			if (flag)
			{
				// ids is replaced only when the record has a non-empty ids attribute, but nextPage
				// is overwritten on every record with whatever GetAttr returns.
				flag = !EKj.yU(context.EH().GetAttr("ids"));
				if (flag)
				{
					this.ids = EKj.Bh(context.EH().GetAttr("ids"), ",");
				}
				this.nextPage = context.EH().GetAttr("nextpage");
			}
			else
			{
				// Copies the saved nextPage and the record's id attribute into context values,
				// then calls Ex on the context.
				flag = (this.state == EBS.StateLookup);
				if (flag)
				{
					context.ku("nextpage", this.nextPage);
					context.ku("user_id", context.EH().GetAttr("id"));
					context.Ex();
				}
			}
		}
	}
}
