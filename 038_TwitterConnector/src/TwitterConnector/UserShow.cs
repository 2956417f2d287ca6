/*
 * Two connector commands that read the user_id and screen_name inputs and send them to a Twitter
 * 1.1 endpoint: UserShow with GET users/show and UserUnfollow with POST friendships/destroy. In
 * both, the response is handed to ReadJsonResult under "/json". The public Execute stores the
 * OperationContext in the inherited context field before calling the private overload, because
 * that overload reads its inputs from the field. It rethrows any failure as
 * ProtocolVersionException. GetDescription wraps the shared auth, connection and user-output
 * fragments in an rsb:info block.
 */
using TwitterConnector;
using System;

namespace TwitterConnector
{
	class UserShow : TwitterOperationBase, CommandBase
	{
		#region Connector Commands

		public void Execute(OperationContext com)
		{
			// Must run before Execute(conn), which reads its inputs through context.
			context = com;

			// Get the connection
			ConnectionRegistry conn = new ConnectionRegistry(context.BP());

			try
			{
				Execute(conn);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				// Runs on both success and failure, calling Q only when g is false.
				if (!conn.g())
				{
					conn.Q();
				}
			}
		}

		void Execute(ConnectionRegistry conn)
		{
			// Runs before SendRequest so the request is built with authentication in place.
			InitializeAuthentication();

			string requestUrl = "https://api.twitter.com/1.1/users/show.json";

			string user_id = context.Gr("user_id");
			string screen_name = context.Gr("screen_name");

			// The command fails only when StringUtil.Pl is true for both inputs, so either one is
			// enough. If both pass, both are sent.
			if ((StringUtil.Pl(user_id) && StringUtil.Pl(screen_name)) == true)
				throw TwitterErrors.Create("User Show", "The user_id or screen_name must be specified.");

			ConnectionPropertySet prms = new ConnectionPropertySet();

			if (!StringUtil.Pl(context.Gr("user_id")))
				prms.l("user_id", context.Gr("user_id"));

			if (!StringUtil.Pl(context.Gr("screen_name")))
				prms.l("screen_name", context.Gr("screen_name"));

			// Only the inputs that passed the checks above are sent as parameters.
			SendRequest(conn, "GET", requestUrl, prms);

			ReadJsonResult(conn.h(), "/json");

		}

		#endregion

		public string GetDescription()
		{
			StringBuilderList sb = new StringBuilderList();

			// The order of fragments sets the order of the description: auth inputs, command
			// inputs, connection inputs, then outputs.
			sb.Cn("<rsb:info desc='Shows extended information of the specified screen name or id.'>");
			sb.Cn(AuthInputSchema);
			sb.Cn("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
			sb.Cn("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
			sb.Cn(ConnectionInputSchema);
			sb.Cn(UserOutputs(""));
			sb.Cn("</rsb:info>");

			string s = sb.ToString();

			return s;
		}
	}

	class UserUnfollow : TwitterOperationBase, CommandBase
	{
		#region Connector Commands

		public void Execute(OperationContext com)
		{
			context = com;

			// Get the connection
			ConnectionRegistry conn = new ConnectionRegistry(context.BP());

			try
			{
				Execute(conn);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!conn.g())
				{
					conn.Q();
				}
			}
		}

		void Execute(ConnectionRegistry conn)
		{
			InitializeAuthentication();

			string user_id = context.Gr("user_id");
			string screen_name = context.Gr("screen_name");
			string requestUrl = "https://api.twitter.com/1.1/friendships/destroy.json";

			// Same rule as UserShow: at least one of the two inputs must pass the StringUtil.Pl
			// check.
			if ((StringUtil.Pl(user_id) && StringUtil.Pl(screen_name)) == true)
				throw TwitterErrors.Create("User Unfollow", "The user_id or screen_name must be specified.");

			ConnectionPropertySet prms = new ConnectionPropertySet();

			if (!StringUtil.Pl(user_id))
				prms.l("user_id", user_id);

			if (!StringUtil.Pl(screen_name))
				prms.l("screen_name", screen_name);

			// This endpoint is called with POST, unlike the GET used by UserShow.
			SendRequest(conn, "POST", requestUrl, prms);

			ReadJsonResult(conn.h(), "/json");

		}
		#endregion

		public string GetDescription()
		{
			StringBuilderList sb = new StringBuilderList();

			sb.Cn("<rsb:info desc='Stop following the specified screen name or id.'>");
			sb.Cn(AuthInputSchema);
			sb.Cn("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
			sb.Cn("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
			sb.Cn(ConnectionInputSchema);
			sb.Cn(UserOutputs(""));
			sb.Cn("</rsb:info>");

			string s = sb.ToString();

			return s;
		}
	}

}
