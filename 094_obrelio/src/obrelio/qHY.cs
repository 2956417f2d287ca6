/*
 * Holds two token helpers. O fills in auth settings on the input, runs qNK through the context and
 * returns the access token with an absolute expiry. r finds a page access token by listing the
 * accounts of "me" page by page. It caches the matching token and its expiry on the connection
 * attributes, and it restores the input attributes it borrowed.
 */
using System;
using evdefen.ga;
using obrelio;

namespace obrelio
{
	class qHY
	{
		/// <summary>
		/// The Facebook OAuth GetOAuthAccessToken method.
		/// </summary>
		public String[] O(qWW context, qAM input, qAM settings)
		{
			// Slot 0 holds the token and slot 1 holds the expiry in milliseconds; either slot
			// stays "" when the response row lacks that value or no row comes back.
			String[] result = new String[] { "", "" };

			input.SetAttr("Extend_Access_Token", "false");
			input.SetAttr("AuthMode", "App");

			// Scope is chosen in this order: the placeholder app ID gets a short fixed list; a
			// Permissions setting that is non-empty and not "all" (case-insensitive) is passed
			// through unchanged; anything else gets the full list below.
			if (input.GetAttr("client_id").Equals("YOUR_FACEBOOK_APP_ID"))
			{
				input.SetAttr("Scope", "public_profile,email,user_friends,manage_pages,publish_actions,read_insights");
			}
			else if (!qrM.lx(settings.GetAttr("Permissions")) && !settings.GetAttr("Permissions").ToLower().Equals("all"))
			{
				input.SetAttr("Scope", settings.GetAttr("Permissions"));
			}
			else
			{
				input.SetAttr("Scope", "user_events,user_status,user_birthday,user_photos,user_videos,user_likes,user_about_me,user_education_history,user_hometown,user_location,user_relationships,user_relationship_details,user_religion_politics,user_website,user_work_history,user_tagged_places,read_insights,publish_actions,manage_pages,read_page_mailboxes,ads_read,user_posts,publish_pages");
			}

			qAM[] rows = ((qWB)context).HY(new qNK(), input);
			if (rows.Length > 0)
			{
				qAM row = rows[0];
				if (row.GetAttrCount("OAuthAccessToken") > 0)
				{
					result[0] = row.GetAttr("OAuthAccessToken");
				}
				if (row.GetAttrCount("ExpiresIn") > 0)
				{
					// int.Parse throws on text that is not an integer or does not fit in an int.
					// Example: "3600" becomes 3,600,000 ms, which is added to the current local
					// time measured in milliseconds since DateTime.MinValue.
					long expires = int.Parse(row.GetAttr("ExpiresIn"));
					expires *= 1000;
					String expiry = (expires + (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond)) + "";
					result[1] = expiry;
				}
			}
			return result;
		}

		/// <summary>Gets the page access token. Uses either the specified page or checks for a new page and gets the token from it</summary>
		public string r(qWW context, qAM input, string pageTarget)
		{
			qFY service = (qFY)context.jm("language.service");
			qAM connection = service.jj("_connection");
			// The cached token is reused only when it is non-empty and qHH.YV(connection) returns
			// "new"; otherwise the account pages are searched again.
			if (!qrM.lx(connection.GetAttr("_persist_page_access_token")) && qHH.YV(connection).Equals("new"))
			{
				return connection.GetAttr("_persist_page_access_token");
			}

			// Check the accounts for the page matching the target by id or name
			string tok = "";

			// save off the current inputs to restore afterwards
			string savedRelationType = input.GetAttr("RelationType");
			// Target, RelationType and URL are overwritten to request the accounts list, so their
			// values are saved here for restoring after the search.
			string savedTarget = input.GetAttr("Target");
			string savedUrl = input.GetAttr("URL");

			// get all the accounts and loop through checking each for the target; stops when found
			input.SetAttr("RelationType", "accounts");
			input.SetAttr("Target", "me");
			qAM[] pages = ((qWB)context).HY(new qNN(), input);

			// The target is lowercased and compared with the raw id and with the lowercased name.
			// An ID or name in any case matches, but an ID containing letters must already be
			// lowercase to match.
			string target = pageTarget.ToLower();
			// Despite its name, done is true while searching continues. The loop ends when a batch
			// has no Nextpage link or when a token has been found.
			bool done = true;
			while (done)
			{
				string nextLink = "";
				for (int j = 0; j < pages.Length; ++j)
				{
					qAM page = pages[j];
					string name = page.GetAttr("name");
					if (!qrM.lx(name))
					{
						name = name.ToLower();
					}
					string id = page.GetAttr("id");
					if (target.Equals(id) || target.Equals(name))
					{
						// The stored expiry is in whole minutes since 1970-01-01, counted from UTC
						// now plus two hours. Example: a match made 1,000,000 minutes after that
						// date stores "1000120".
						var epoch = DateTime.UtcNow;
						epoch = epoch.AddHours(2);
						long epochMinutes = (long)(TimeSpan.FromTicks((epoch.Ticks - new DateTime(1970, 1, 1).Ticks)).TotalMinutes);

						tok = page.GetAttr("access_token");
						connection.SetAttr("_persist_page_access_token_expires", epochMinutes + "");
						connection.SetAttr("_persist_page_access_token", tok);
					}

					if (!qrM.lx(page.GetAttr("Nextpage")))
					{
						// The link is taken from every row that has one, so the last row carrying
						// a Nextpage link decides which page is fetched next.
						nextLink = page.GetAttr("Nextpage");
					}
				}

				if (nextLink.Equals("") || !qrM.lx(tok))
				{
					done = false;
				}
				else
				{
					input.SetAttr("URL", nextLink);
					pages = ((qWB)context).HY(new qNN(), input);
				}
			}

			if (qrM.lx(tok))
			{
				throw qNs.k("ExtraActionsException", "Unable to authenticate as {0}. It is not authorized for use by the current account or Facebook app.", new object[] { pageTarget });
			}

			// The saved values are put back only on success, after the no-match case has already
			// thrown.
			input.SetAttr("Target", savedTarget);
			input.SetAttr("RelationType", savedRelationType);
			input.SetAttr("URL", savedUrl);

			return tok;
		}
	}
}
