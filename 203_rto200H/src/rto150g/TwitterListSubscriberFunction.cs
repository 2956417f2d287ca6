/*
 * Requests the subscribers of a Twitter list from the lists/subscribers endpoint. uA keeps its
 * argument in Y, builds an Elp from Y.Ek() and passes it to ListSubscribers. ListSubscribers maps
 * the Y.Er values onto query parameters and sends a GET through K. When K returns true, it passes
 * the response stream and the path "/json/users" to I. Unlike the max_id classes, it does not
 * implement Bi and has no uD, and it pages by cursor instead.
 */
using System;

namespace rto150g
{
	internal class TwitterListSubscriberFunction : Eft, mO
	{
		public void uA(Enf A_1)
		{
			Y = A_1;
			Elp odbcConnection = new Elp(Y.Ek());
			try
			{
				ListSubscribers(odbcConnection);
			}
			catch (Exception ex)
			{
				// Every exception is rethrown as EKf carrying only the value of EKj.XT(ex).
				throw new EKf(EKj.XT(ex));
			}
			finally
			{
				// This block runs whether or not ListSubscribers threw, so the M() check and the
				// possible j() call are never skipped.
				bool flag = odbcConnection.M();
				if (!flag)
				{
					odbcConnection.j();
				}
			}
		}

		private void ListSubscribers(Elp A_1)
		{
			s();
			string text = "https://api.twitter.com/1.1/lists/subscribers.json";
			string listId = Y.Er("list_id");
			EVn interfaceAuthQueryParams = new EVn();
			if (!EKj.yU(listId))
			{
				interfaceAuthQueryParams.O("list_id", listId);
			}
			if (!EKj.yU(Y.Er("slug")))
			{
				interfaceAuthQueryParams.O("slug", Y.Er("slug"));
			}
			if (!EKj.yU(Y.Er("owner_screen_name")))
			{
				interfaceAuthQueryParams.O("owner_screen_name", Y.Er("owner_screen_name"));
			}
			if (!EKj.yU(Y.Er("owner_user_id")))
			{
				interfaceAuthQueryParams.O("owner_id", Y.Er("owner_user_id"));
			}
			// A cursor is always sent. It is nextpagetoken when EKj.yU reports false for it, and
			// otherwise "-1", which in Twitter's cursor paging asks for the first page.
			if (!EKj.yU(Y.Er("nextpagetoken")))
			{
				interfaceAuthQueryParams.O("cursor", Y.Er("nextpagetoken"));
			}
			else
			{
				interfaceAuthQueryParams.O("cursor", "-1");
			}
			// include_entities and skip_status are passed on with whatever value was given, not
			// only the exact string "true" that the timeline classes require.
			if (!EKj.yU(Y.Er("include_entities")))
			{
				interfaceAuthQueryParams.O("include_entities", Y.Er("include_entities"));
			}
			if (!EKj.yU(Y.Er("skip_status")))
			{
				interfaceAuthQueryParams.O("skip_status", Y.Er("skip_status"));
			}
			if (K(A_1, "GET", text, interfaceAuthQueryParams))
			{
				uX stream = A_1.n();
				I(stream, "/json/users");
			}
		}

		public string HV()
		{
			EVB eVB = new EVB();
			eVB.xb("<rsb:info desc='Retrieves all the subscribers for a specified list. Returns 20 records per page.'>");
			eVB.xb(Eft.cfo);
			eVB.xb("<input name='list_id' desc='The numerical id of the list. Either the list_id or slug/owner must be specified.' />");
			eVB.xb("<input name='slug' desc='You can identify a list by its slug instead of its numerical id. You must also specify the owner if specifying the slug.' />");
			eVB.xb("<input name='owner_screen_name' desc='The screen name of the user who owns the list being requested by a slug.' />");
			eVB.xb("<input name='owner_user_id' desc='The user ID of the user who owns the list being requested by a slug.' />");
			eVB.xb("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 lists. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
			eVB.xb("<input name='include_entities' desc='When set to either true, t or 1, each tweet will include a node called entities.' />");
			eVB.xb("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' />");
			eVB.xb(Eft.W);
			eVB.xb(Eft.y(""));
			eVB.xb("</rsb:info>");
			return eVB.ToString();
		}
	}
}
