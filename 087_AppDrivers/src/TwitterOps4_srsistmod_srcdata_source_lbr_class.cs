/*
 * Runs Twitter operations for a data driver. TwitterOperation.Execute first calls
 * ApplyRequestOptions, which fills the shared fields Request, RequestParams, RowLimit and
 * OperationName. It then checks the token inputs and may switch OperationName to a more specific
 * operation, depending on which inputs are present. Next it passes CreateOperation's command to Jv
 * with itself as the third argument. Rows handed to AddRow collect in Rows, and ProcessResultRows
 * emits them, carrying paging state between calls in "rows@next" as a token and a count joined by
 * "|". The other classes run OAuthCommand for tokens, test the connection, register the operation
 * types, and delegate schema lookups to an IdRangeFilter.
 */
namespace App.Drivers
{
	using System;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography;

	/// <summary>
	/// Both overrides forward their arguments unchanged to the private IdRangeFilter and return its
	/// result as is, so column names and value resolution come entirely from that filter.
	/// </summary>
	internal class TwitterSchemaProvider : ISession
	{
		public override ItemList<string> GetColumnNames()
		{
			ItemList<string> result = filter.GetColumnNames();
			return result;
		}

		public override string ResolveValue(string name, FilterContext context)
		{
			string result = filter.ResolveValue(name, context);
			return result;
		}

		/// <summary>
		/// One filter per provider instance; it is created with the object and never replaced in
		/// this class.
		/// </summary>
		private IdRangeFilter filter = new IdRangeFilter();
	}

	// ============================================================================================
	// Gets the OAuth access token for the Twitter operations.
	// ============================================================================================
	internal class GetAccessTokenOperation : TwitterOperationBase, IApiMethod, lu
	{
		/// <summary>
		/// Unlike TwitterOperation, this sets Request and RequestParams itself instead of calling
		/// ApplyRequestOptions, so RowLimit and OperationName keep their defaults here.
		/// </summary>
		public void Execute(IRequestContext request)
		{
			Request = request;
			RequestParams = request.dd();
			ApiHelpers.Z(request.dY(), RequestParams, false);

			psv.B(request, RequestParams);

			pII settings;
			pvX connection;
			// Picks between two paths. When bK reports false for the "token" input, the given
			// token and secret key are set on the request and OAuthCommand is not run. Otherwise
			// the OAuth command runs with renamed inputs.
			bool noToken = ApiHelpers.bK(RequestParams.Ea("token"));
			if (!noToken)
			{
				// Just return the access tokens instead of getting new ones.
				settings = ((pvN)request).X();
				connection = settings.r("_connection");

				request.YN("secret_key", RequestParams.Ea("secret_key"));
				request.YN("access_token", RequestParams.Ea("token"));
				request.dE();
			}
			else
			{
				try
				{
					// In this branch "token" failed the check above, so the Web-mode inputs
					// authtoken and authkey are copied under the names token and secret_key before
					// OAuthCommand runs.
					RequestParams.CY("token", RequestParams.Ea("authtoken"));
					RequestParams.CY("secret_key", RequestParams.Ea("authkey"));  // added for the Web auth mode
					((pvN)request).Jv(new OAuthCommand(), RequestParams, this);
				}
				catch (Exception ex)
				{
					// Any failure during the OAuth run reaches callers wrapped in
					// CommandException, with the original as its argument.
					throw new CommandException(ex);
				}
			}

			int index;
			pvX source;
			pvX target;
			// Runs after either branch. Each item in Rows is copied with y into a fresh item from
			// Request.dC, and dE is called once per item. When AddRow received nothing, the loop
			// body never runs.
			for (index = 0; index < Rows.Q(); index++)
			{
				source = (pvX)Rows.F(index);
				target = ((pIq)(Request.dC())).W();
				target.y(source.e());
				Request.dE();
			}

		}

		/// <summary>
		/// Returns fixed description markup built one line at a time. The text only documents
		/// inputs and outputs and has no effect on Execute.
		/// </summary>
		public string GetDescription()
		{
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.qd("<rsb:info                     desc='Gets the OAuth token from Facebook.'>");
			builder.qd("<input name='AuthMode'        description='The type of authentication mode to use. Use App for getting authentication tokens via a Windows forms app. Use Web for getting authentication tokens via a Web app.' />");
			builder.qd("<input name='AuthToken'       description='The auth token returned by GetOAuthAuthorizationUrl. Only required for the Web auth mode.'/>");
			builder.qd("<input name='AuthKey'         description='The AuthKey parameter returned by GetOAuthAuthorizationUrl. Only required for the Web auth mode.'/>");
			builder.qd("<input name='Scope'           description='A comma-separated list of permissions to request from the user. Please check the Facebook API for a list of available permissions.'/>");
			builder.qd("<input name='Callback_URL'    description='The URL the user will be redirected to after authorizing your application. Only needed when the auth mode is Web. Note that this must match the site URL and app domain you have specified in your Facebook app settings.'/>");
			builder.qd("<input name='Verifier'        description='The verifier returned from Facebook after the user has authorized your app to have access to their data. This value will be returned as a parameter to the to the callback URL in GetAuthURL.'/>");
			builder.qd("<output name='Token'          description='The access token used for communication with Facebook.'/>");
			builder.qd("<output name='Expires'        description='The remaining lifetime on the access token. A -1 denotes that it will not expire.'/>");
			builder.qd("</rsb:info>");
			string result = builder.ToString();
			return result;
		}

		public void AddRow(pIM row)
		{
			// Items are stored after conversion through pIq.W, so Rows holds pvX items, which
			// matches the cast used in Execute's loop.
			pvX item = ((pIq)(row)).W();
			Rows.Add(item);
		}
	}


	// ============================================================================================
	// This is a base for all the Twitter library operations. 
	// ============================================================================================
	internal class TwitterOperationBase
	{
		// Initializes the class.
		protected internal void ApplyRequestOptions(IRequestContext request)
		{
			// Must run before ProcessResultRows and CreateOperation, because it assigns Request,
			// RequestParams, RowLimit and OperationName, which those methods read.
			Request = request;
			RequestParams = request.dd();
			ApiHelpers.Z(request.dY(), RequestParams, false);

			psv.B(request, RequestParams);

			// Only include entities and retweets when true is specified in the input.
			bool skip = ApiHelpers.bK(request.dH("include_entities"));
			if (!skip)
			{
				string includeEntities = request.dH("include_entities").ToLower();
				// The flag is compared after lower-casing and accepts only "true", "t" or "1". For
				// example "TRUE" becomes "true" and sets the parameter, while "yes" leaves
				// include_entities unset.
				skip = !includeEntities.Equals("true") && !includeEntities.Equals("t") && !includeEntities.Equals("1");
				if (!skip)
				{
					RequestParams.CY("include_entities", "true");
				}
			}

			skip = ApiHelpers.bK(request.dH("include_retweets"));
			if (!skip)
			{
				string includeRetweets = request.dH("include_retweets").ToLower();
				// Same acceptance rule as include_entities: only "true", "t" or "1" in any letter
				// case sets the parameter.
				skip = !includeRetweets.Equals("true") && !includeRetweets.Equals("t") && !includeRetweets.Equals("1");
				if (!skip)
				{
					RequestParams.CY("include_retweets", "true");
				}
			}

			// Set the default limit 
			skip = ApiHelpers.bK(request.dH("limit"));
			if (!skip)
			{
				// int.Parse throws FormatException on non-numeric text such as "ten" and
				// OverflowException on values beyond Int32 range, so a bad limit stops the request
				// here.
				RowLimit = int.Parse(request.dH("limit"));
			}
			else
			{
				// Zero means no limit: both limit checks in ProcessResultRows require RowLimit >
				// 0.
				RowLimit = 0;
			}

			// Read from the request inputs, not RequestParams; it is validated only at the end of
			// this method, after all parameters are set.
			OperationName = request.dH("operationname");

			skip = ApiHelpers.bK(Request.dH("nextpagetoken"));
			if (!skip)
			{
				RequestParams.CY("nextpagetoken", Request.dH("nextpagetoken"));
			}

			skip = ApiHelpers.bK(Request.dH("rows@next"));
			if (!skip)
			{

				// Elements 0 and 1 come from bO with separator "|". For "12345|20", nextpagetoken
				// and paramvalues# get "12345", resultsreturned gets "20", and paramnames# gets
				// "max_id". Because this runs after the plain nextpagetoken input, it overrides
				// that value when both are present.
				RequestParams.CY("nextpagetoken", ApiHelpers.bO(Request.dH("rows@next"), "|")[0]);
				RequestParams.CY("resultsreturned", ApiHelpers.bO(Request.dH("rows@next"), "|")[1]);
				RequestParams.CY("paramnames#", "max_id");
				RequestParams.CY("paramvalues#", ApiHelpers.bO(Request.dH("rows@next"), "|")[0]);

			}
			else
			{
				// Without a continuation value the count starts at "0", matching a first page.
				RequestParams.CY("resultsreturned", "0");
			}


			// skip is the negation of bK here, so the exception is raised only when bK reports
			// true for OperationName.
			skip = !ApiHelpers.bK(OperationName);
			if (!skip)
			{
				throw ErrorHelper.F("Core", "The OperationName must be specified.", new object[0]);
			}
		}

		// Creates the appropriate operation.
		public IApiMethod CreateOperation(string name)
		{
			// Compares the exact, case-sensitive name against a fixed list and builds a new
			// command instance on every call. A name for which bK is true, or one not in the list,
			// leaves result null.
			IApiMethod result = null;

			bool hasName = !ApiHelpers.bK(name);
			if (!hasName)
			{
				// return null if it is empty, no operations need to be done
			}
			else
				if (name.Equals("twitterAuth"))
			{
				result = new OAuthCommand();
			}
			else if (name.Equals("twitterAccountSettings"))
			{
				result = new AccountSettingsCommand();
			}
			else if (name.Equals("twitterDirectMessageDestroy"))
			{
				result = new DestroyDirectMessageCommand();
			}
			else if (name.Equals("twitterDirectMessageGet"))
			{
				result = new ShowDirectMessage();
			}
			else if (name.Equals("twitterDirectMessageList"))
			{
				result = new ReceivedDirectMessages();
			}
			else if (name.Equals("twitterDirectMessageSend"))
			{
				result = new SendDirectMessage();
			}
			else if (name.Equals("twitterDirectMessageSent"))
			{
				result = new SentDirectMessages();
			}
			else if (name.Equals("twitterFavoritesCreate"))
			{
				result = new CreateFavorite();
			}
			else if (name.Equals("twitterFavoritesDestroy"))
			{
				result = new DestroyFavorite();
			}
			else if (name.Equals("twitterFavoritesGet"))
			{
				result = new ListFavorites();
			}
			else if (name.Equals("twitterGeoSearch"))
			{
				result = new SearchGeo();
			}
			else if (name.Equals("twitterGetUserAuthorizationURL"))
			{
				result = new GetAuthorizationUrl();
			}
			else if (name.Equals("twitterListAll"))
			{
				result = new ListAllLists();
			}
			else if (name.Equals("twitterListMembers"))
			{
				result = new ListMembers();
			}
			else if (name.Equals("twitterListMemberships"))
			{
				result = new ListMemberships();
			}
			else if (name.Equals("twitterListShow"))
			{
				result = new ShowList();
			}
			else if (name.Equals("twitterListStatuses"))
			{
				result = new ListStatuses();
			}
			else if (name.Equals("twitterListSubscribers"))
			{
				result = new ListSubscribers();
			}
			else if (name.Equals("twitterRateLimitStatus"))
			{
				result = new RateLimitStatus();
			}
			else if (name.Equals("twitterSearch"))
			{
				result = new SearchTweets();
			}
			else if (name.Equals("twitterStatusDelete"))
			{
				result = new DestroyStatus();
			}
			else if (name.Equals("twitterStatusHomeTimeline"))
			{
				result = new HomeTimeline();
			}
			else if (name.Equals("twitterStatusMentions"))
			{
				result = new MentionsTimeline();
			}
			else if (name.Equals("twitterStatusRetweet"))
			{
				result = new RetweetStatus();
			}
			else if (name.Equals("twitterStatusRetweetsId"))
			{
				result = new StatusRetweets();
			}
			else if (name.Equals("twitterStatusRetweetsOfMe"))
			{
				result = new RetweetsOfMe();
			}
			else if (name.Equals("twitterStatusShow"))
			{
				result = new ShowStatus();
			}
			else if (name.Equals("twitterStatusUpdate"))
			{
				result = new paW();
			}
			else if (name.Equals("twitterStatusUserTimeline"))
			{
				result = new pal();
			}
			else if (name.Equals("twitterTrends"))
			{
				result = new pas();
			}
			else if (name.Equals("twitterTweet"))
			{
				result = new paa();
			}
			else if (name.Equals("twitterUserFollow"))
			{
				result = new paz();
			}
			else if (name.Equals("twitterUserFollowers"))
			{
				result = new ptK();
			}
			else if (name.Equals("twitterUserFollowing"))
			{
				result = new ptp();
			}
			else if (name.Equals("twitterUserLookup"))
			{
				result = new ptD();
			}
			else if (name.Equals("twitterUserSearch"))
			{
				result = new ptE();
			}
			else if (name.Equals("twitterUserShow"))
			{
				result = new ptv();
			}
			else if (name.Equals("twitterUserUnfollow"))
			{
				result = new ptr();
			}

			// TwitterOperation.Execute hands this result straight to Jv, so a null from an unknown
			// name reaches Jv unchanged.
			return result;
		}


		public void ProcessAllRows()
		{
			// With an empty QueryParameters, ContainsKey finds no field name, so each field is
			// emitted under its own name only through the branch guarded by columns.O() == 0.
			ProcessResultRows(new QueryParameters(), new pFM<string>());
		}

		public void ProcessResultRows(QueryParameters columns, pFM<string> reflectedColumns)
		{
			// The starting count comes from the second part of "rows@next", so the count keeps
			// growing across pages instead of restarting at zero.
			int resultsReturned = 0;
			if (!ApiHelpers.bK(Request.dH("rows@next")))
			{
				resultsReturned = int.Parse(ApiHelpers.bO(Request.dH("rows@next"), "|")[1]);
			}

			bool setNextPage = true;
			// Decides once, before the loop, whether rows may record a next-page marker. Example:
			// RowLimit 50, 40 already returned and 10 rows here gives 50-40-10=0, so no marker is
			// set. With 9 rows the result is 1 and the marker stays enabled.
			if (RowLimit > 0 && RowLimit - resultsReturned - Rows.Q() <= 0)
			{
				setNextPage = false;
			}

			int rowIndex;
			for (rowIndex = 0; rowIndex < Rows.Q(); rowIndex++)
			{
				pIM row = (pIM)Rows.F(rowIndex);

				// BatchRow's fields are set on Request again for every row. BatchRow is assigned
				// in TwitterOperation.Execute before either path reaches this method.
				string[] names = BatchRow.Ep();

				int index;
				for (index = 0; index < names.Length; index++)
				{
					Request.YN(names[index], BatchRow.Ea(names[index]));
				}

				if (!ApiHelpers.bK(row.Ea("id")))
				{
					Request.YN("idlong", row.Ea("id"));
				}

				// retrieve the columns from the REST result
				names = row.Ep();

				// The next-page value is read from each row, so the last row carrying one wins. It
				// is also set as nextpagetoken below even when setNextPage is false.
				string nextPage = row.Cf("nextpage", 0); 
				if (!ApiHelpers.bK(nextPage))
				{
					if (setNextPage)
					{
						// The count written is the rows returned before this one plus one. On a
						// fresh first page, the first row with a next-page value "abc" writes
						// "abc|1", which the next call reads back as its starting count.
						Request.YN("rows@next", nextPage + "|" + (resultsReturned + 1));
					}
				}

				// For each reflected column name, Request's current value under that name is read
				// with dH and set again with YN before the row's own columns.
				for (index = 0; index < reflectedColumns.l(); index++)
				{
					Request.YN(reflectedColumns.n(index), Request.dH(reflectedColumns.n(index)));
				}

				int columnIndex;
				for (columnIndex = 0; columnIndex < names.Length; columnIndex++)
				{
					string columnKey = names[columnIndex];

					// Keys in columns are the lower-cased output names added in Execute, while row
					// field names are looked up as they are. When the map has entries, fields with
					// no matching key are dropped. When columns.O() returns 0, every field is
					// passed through under its own name.
					bool notMapped = !columns.ContainsKey(columnKey);
					if (!notMapped)
					{
						ColumnInfo column = (ColumnInfo)columns.U(columnKey);
						if (column.DataType.Equals("datetime") || column.DataType.Equals("date"))
						{
							// Uses the redirected OperationName. Only twitterTrends uses the
							// explicit date pattern in FormatDateTime; other date and datetime
							// columns go through ConvertValue with an empty format.
							if (OperationName.Equals("twitterTrends"))
							{
								Request.Jb(column.ColumnName, FormatDateTime(row.Cf(columnKey, 0)), 0);
							}
							else
							{
								Request.Jb(column.ColumnName, ConvertValue(row.Cf(columnKey, 0)), 0);
							}
						}
						else
						{
							Request.Jb(column.ColumnName, row.Cf(columnKey, 0), 0);
						}
					}
					else if (columns.O() == 0)
					{
						Request.Jb(columnKey, row.Cf(columnKey, 0), 0);
					}
				}

				// set the nextpage URL
				Request.YN("nextpagetoken", nextPage);
				// The count rises before the limit check. With RowLimit 5 and a starting count of
				// 3, the loop emits two rows and then breaks.
				resultsReturned++;
				Request.dE();

				if (RowLimit > 0 && resultsReturned >= RowLimit)
				{
					break;
				}
			}
		}

		protected internal string ConvertValue(string value)
		{
			// Same as ConvertTextValue with an empty format string.
			string result = ConvertTextValue(value, "");
			return result;
		}

		protected internal string ConvertTextValue(string value, string format)
		{
			string result = valueFormatter.t(value, format).Z("");
			return result;
		}

		protected internal string FormatDateTime(string value)
		{
			// Uses the fixed pattern "yyyy-MM-dd'T'HH:mm:ssZ" and passes true as the third
			// argument to O.
			string result = valueFormatter.O(value, "yyyy-MM-dd'T'HH:mm:ssZ", true).Z("");
			return result;
		}

		/// <summary>
		/// Inputs set onto Request for every emitted row; it is assigned in
		/// TwitterOperation.Execute.
		/// </summary>
		protected internal pIM BatchRow;
		/// <summary>
		/// Shared between AddRow and ProcessResultRows; TwitterOperation.Execute clears it before
		/// each command run.
		/// </summary>
		protected internal pFB Rows = new pFB();
		protected internal IRequestContext Request = null;
		protected internal pIM RequestParams = null;
		protected internal string OperationName = "";
		/// <summary>
		/// Zero disables the limit; set from the "limit" input by ApplyRequestOptions.
		/// </summary>
		protected internal int RowLimit = 0;

		private puF valueFormatter = new puF();

		protected internal static string[] ReservedFieldNames = new string[] { "OpeningBalance", "OpeningDate", "ActiveStatus", "StartModifiedDate", "EndModifiedDate", "StartTxnDate", "EndTxnDate" };
	}


	/// <summary>
	/// One entry in the column map built from schema rows. ColumnName is the name written to
	/// Request and may differ from the lower-cased key it is stored under. DataType defaults to
	/// "string", which takes the plain-value branch in ProcessResultRows.
	/// </summary>
	internal sealed class ColumnInfo
	{
		public string ColumnName = "";
		public string DataType = "string";
	}


	internal class TwitterOperation : TwitterOperationBase, IApiMethod, lu
	{
		public void Execute(IRequestContext request)
		{
			// Must come first, since it sets the fields used below. The local operationName keeps
			// the requested name for the checks, while the field OperationName holds the possibly
			// redirected name passed to CreateOperation.
			ApplyRequestOptions(request);

			string accessToken = psv.l(request);
			string accessTokenSecret = psv.r(request);

			// Needed to determine if we are using application-only authentication or not
			pEK languageService = (pEK)request.ds("language.service");
			pIM connection = languageService.dd("_connection");
			// Stays false unless the connection's useapponlyauthentication value passes bK and
			// ApiHelpers.G yields true for it.
			bool appOnly = false;
			if (!ApiHelpers.bK(connection.Ea("useapponlyauthentication")))
			{
				appOnly = ApiHelpers.G(connection.Ea("useapponlyauthentication"), false);
			}

			string operationName = request.dH("operationname");
			if (!operationName.Equals("twitterAuth") && !operationName.Equals("twitterGetUserAuthorizationURL"))
			{
				// User mode needs both token and secret, while app-only mode needs just the token.
				// With token "abc" and no secret, app-only passes but user mode throws.
				// twitterAuth and twitterGetUserAuthorizationURL skip this check.
				bool missingAuth = !appOnly && (ApiHelpers.bK(accessToken) || ApiHelpers.bK(accessTokenSecret)) || appOnly && ApiHelpers.bK(accessToken);
				if (missingAuth)
				{
					throw ErrorHelper.F("Operation", "Authentication is required in all requests to Twitter. Please set the OAuth connection properties.", new object[0]);
				}
			}

			// The first matching input wins: id, then user_id or screen_name, then
			// from_user_screen_name, then from_user_id, then list inputs, then searchterms, then
			// psv.M. The from_user_* values are copied to the names the user timeline reads. If
			// nothing matches and both tokens exist, the home timeline is kept.
			if (operationName.Equals("twitterStatusHomeTimeline"))
			{
				if (!ApiHelpers.bK(request.dH("id")))
				{
					OperationName = "twitterStatusShow";
				}
				else if (!ApiHelpers.bK(request.dH("user_id")) || !ApiHelpers.bK(request.dH("screen_name")))
				{
					OperationName = "twitterStatusUserTimeline";
				}
				else if (!ApiHelpers.bK(request.dH("from_user_screen_name")))
				{
					RequestParams.CY("screen_name", request.dH("from_user_screen_name"));
					OperationName = "twitterStatusUserTimeline";
				}
				else if (!ApiHelpers.bK(request.dH("from_user_id")))
				{
					RequestParams.CY("user_id", request.dH("from_user_id"));
					OperationName = "twitterStatusUserTimeline";
				}
				else if (!ApiHelpers.bK(request.dH("list_id")) || !ApiHelpers.bK(request.dH("slug")) && (!ApiHelpers.bK(request.dH("owner_user_id")) || !ApiHelpers.bK(request.dH("owner_screen_name"))))
				{
					OperationName = "twitterListStatuses";
				}
				else if (!ApiHelpers.bK(request.dH("searchterms")))
				{
					OperationName = "twitterSearch";
				}
				else if (!ApiHelpers.bK(psv.M(request)))
				{
					RequestParams.CY("searchterms", psv.M(request));
					OperationName = "twitterSearch";
				}
				else if (ApiHelpers.bK(accessToken) || ApiHelpers.bK(accessTokenSecret))
				{
					// Error only if user authentication is not available.
					throw ErrorHelper.F("Operation", "You must specify the SearchTerms, User, or List fields to retrieve Tweets with application-only authentication.", new object[0]);
				}
			}
			else if (operationName.Equals("twitterStatusUpdate"))
			{
				// when an ID is specified, this becomes a retweet request
				if (!ApiHelpers.bK(request.dH("id")))
				{
					OperationName = "twitterStatusRetweet";
				}
				else if (!ApiHelpers.bK(request.dH("retweetid")))
				{
					// retweetid is copied under "id" so the retweet operation finds it under the
					// same name as the id path above.
					RequestParams.CY("id", request.dH("retweetid"));
					OperationName = "twitterStatusRetweet";
				}
			}
			else if (operationName.Equals("twitterDirectMessageSent") || operationName.Equals("twitterDirectMessageList"))
			{
				// if an ID is specified, this becomes a request for the one direct message.
				if (!ApiHelpers.bK(request.dH("id")))
				{
					OperationName = "twitterDirectMessageGet";
				}
			}
			else if (operationName.Equals("twitterStatusRetweetsOfMe"))
			{
				if (!ApiHelpers.bK(request.dH("id")))
				{
					OperationName = "twitterStatusRetweetsId";
				}
			}
			else if (operationName.Equals("twitterUserLookup"))
			{
				// With none of the four inputs, a fixed default screen_name is sent. An id is
				// renamed to user_id and stays a lookup, while searchterms, or a psv.M value,
				// switches to user search.
				bool hasCriteria = !ApiHelpers.bK(request.dH("user_id")) || !ApiHelpers.bK(request.dH("screen_name")) || !ApiHelpers.bK(request.dH("id")) || !ApiHelpers.bK(request.dH("searchterms"));
				if (!hasCriteria)
				{
					RequestParams.CY("screen_name", "twitter");
				}
				else if (!ApiHelpers.bK(request.dH("id")))
				{
					RequestParams.CY("user_id", request.dH("id"));
				}
				else if (!ApiHelpers.bK(request.dH("searchterms")))
				{
					OperationName = "twitterUserSearch";
				}
				else if (!ApiHelpers.bK(psv.M(request)))
				{
					RequestParams.CY("searchterms", psv.M(request));
					OperationName = "twitterUserSearch";
				}
			}
			else if (operationName.Equals("twitterListAll"))
			{
				// Same precedence as the list check for home timeline, with id in place of
				// list_id. If no list or member input matches, it throws only when no subscriber
				// is given and a user token or secret is missing.
				if (!ApiHelpers.bK(request.dH("id")) || !ApiHelpers.bK(request.dH("slug")) && (!ApiHelpers.bK(request.dH("owner_user_id")) || !ApiHelpers.bK(request.dH("owner_screen_name"))))
				{
					OperationName = "twitterListShow";
				}
				else if (!ApiHelpers.bK(request.dH("member_id")) || !ApiHelpers.bK(request.dH("member_screen_name")))
				{
					OperationName = "twitterListMemberships";
				}
				else if ((ApiHelpers.bK(request.dH("subscriber_id"))
					&& ApiHelpers.bK(request.dH("subscriber_screen_name")))
					&& (ApiHelpers.bK(accessToken) || ApiHelpers.bK(accessTokenSecret)))
				{
					// Error only if user authentication is not available.
					throw ErrorHelper.F("Operation", "You must specify the Subscriber, Member, Owner, or ListId fields to retrieve Lists with application-only authentication.", new object[0]);
				}
			}
			else if (operationName.Equals("twitterUserFollowers") || operationName.Equals("twitterUserFollowing") || operationName.Equals("twitterUserFollow"))
			{
				// id takes priority and is sent as user_id. Without id, user_id or screen_name,
				// the call fails only when user tokens are incomplete.
				if (!ApiHelpers.bK(request.dH("id")))
				{
					RequestParams.CY("user_id", request.dH("id"));
				}
				else if (ApiHelpers.bK(request.dH("user_id")) && ApiHelpers.bK(request.dH("screen_name")) && (ApiHelpers.bK(accessToken) || ApiHelpers.bK(accessTokenSecret)))
				{
					// Error only if user authentication is not available.
					throw ErrorHelper.F("Operation", "Either a screen name or user Id must be specified to call this operation with app-only authentication.", new object[0]);
				}
			}
			else if (operationName.Equals("twitterUserUnfollow"))
			{
				// Convert the id input to user_id since this is what the API expects.
				if (!ApiHelpers.bK(request.dH("id")))
				{
					RequestParams.CY("user_id", request.dH("id"));
				}
			}

			// Checks the requested name, not the redirected one. A twitterDirectMessageList
			// request switched to twitterDirectMessageGet therefore still needs both tokens.
			bool needsUserAuth = operationName.Equals("twitterStatusMentions") || operationName.Equals("twitterFavoritesGet") || operationName.Equals("twitterDirectMessageSent") || operationName.Equals("twitterDirectMessageList") || operationName.Equals("twitterStatusRetweetsOfMe");
			if (needsUserAuth)
			{
				if (ApiHelpers.bK(accessToken) || ApiHelpers.bK(accessTokenSecret))
				{
					throw ErrorHelper.F("Operation", "You must use user authentication to interact with this table.", new object[0]);
				}
			}

			// if only an ID is given, this is then only a status show request
			if (operationName.Equals("twitterFavoritesGet"))
			{
				// This runs after the user-auth check above, so favorites requested by id still
				// require both tokens.
				if (!ApiHelpers.bK(request.dH("id")))
				{
					OperationName = "twitterStatusShow";
				}
			}

			// BatchRow is taken from Request before the command runs. psv.i is applied to it only
			// when the pseudocolumns input contains '*'.
			BatchRow = Request.dd();
			if (!ApiHelpers.bK(request.dH("pseudocolumns")) && request.dH("pseudocolumns").IndexOf('*') > -1)
			{
				psv.i(BatchRow, Request);
			}

			pIM query = languageService.dd("_query");
			try
			{
				// we might be getting min_id from a pseudocolumn
				if (query != null)
				{
					if (!ApiHelpers.bK(query.Ea("QBMinId")))
					{
						RequestParams.CY("min_id", query.Ea("QBMinId"));
					}

					if (!ApiHelpers.bK(query.Ea("QBMaxId")))
					{
						RequestParams.CY("max_id", query.Ea("QBMaxId"));
					}
				}
			}
			catch (TwitterException)
			{

			}

			// With a table name, output is driven by the schema rows. Otherwise every row field is
			// emitted as is through ProcessAllRows.
			if (query != null && !ApiHelpers.bK(query.Ea("table")))
			{
				// Set up to handle aggregate columns and start setting up the output schema.
				pFM<string> reflectedColumns = new pFM<string>();
				QueryParameters columns = new QueryParameters();

				pIM schemaInputs = request.dd();
				schemaInputs.CY("query:table", query.Ea("table"));
				schemaInputs.CY("sysresults", "TRUE");
				schemaInputs.CY("connectionobject", connection.Ea("connectionobject"));

				// fetching a mapping from pseudocolumn-to-column for the sys-provider
				pIM[] schemaRows = ((pvN)request).Yq(new Xg(), schemaInputs);
				for (int index = 0; index < schemaRows.Length; index++)
				{
					if (ApiHelpers.G(schemaRows[index].Ea("other:isaggregate"), false))
					{
						// These keys end in "#" and are set once per aggregate schema row, pairing
						// each relative XPath with its column name.
						RequestParams.CY("aggregatexpaths#", schemaRows[index].Ea("other:relativexpath"));
						RequestParams.CY("aggregatenames#", schemaRows[index].Ea("columnname"));
					}


					string outputName = schemaRows[index].Ea("columnname");
					ColumnInfo column = new ColumnInfo();
					column.ColumnName = schemaRows[index].Ea("columnname");
					column.DataType = schemaRows[index].Ea("datatype");
					if (!ApiHelpers.bK(schemaRows[index].Ea("other:outputname")))
					{
						outputName = schemaRows[index].Ea("other:outputname");
					}

					columns.V(outputName.ToLower(), column);

					// Reflected columns are recorded by columnname, not by output name;
					// ProcessResultRows re-sets Request's value under that name for each row.
					if (!ApiHelpers.bK(schemaRows[index].Ea("other:reflectvalue")) && ApiHelpers.G(schemaRows[index].Ea("other:reflectvalue"), false))
					{
						reflectedColumns.Add(schemaRows[index].Ea("columnname"));
					}
				}

				RequestParams.CY("aggregateformat", "XML");

				// Cleared right before the command runs, so ProcessResultRows sees only rows added
				// by this run.
				Rows.Clear();

				RequestParams.CY("user", "");
				RequestParams.CY("password", "");

				((pvN)request).Jv(CreateOperation(OperationName), RequestParams, this);

				ProcessResultRows(columns, reflectedColumns);
			}
			else
			{
				Rows.Clear();

				RequestParams.CY("user", "");
				RequestParams.CY("password", "");

				((pvN)request).Jv(CreateOperation(OperationName), RequestParams, this);

				ProcessAllRows();
			}
		}

		public string GetDescription()
		{
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.qd("<rsb:info                     desc='Performas a TwitterOps Operation.'>");
			builder.qd("<input name='operationname'   desc='The name of the TwitterOps operation being performed.' required='true' />");
			builder.qd("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.qd("<output name='id'             desc='Id of the returned entity.' />");
			builder.qd("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.qd("</rsb:info>");
			string result = builder.ToString();
			return result;
		}

		public void AddRow(pIM row)
		{
			// Stores a new object from Request.dd, after passing the incoming row and it to
			// ApiHelpers.Z, rather than the incoming row itself.
			pIM copy = Request.dd();
			ApiHelpers.Z(row, copy, false);
			Rows.Add(copy);
		}
	}


	internal class OAuthTokenStore : lu
	{
		/// <summary>
		/// Runs OAuthCommand with the given auth mode and the connection's user and password, then
		/// reads only the first response.
		/// </summary>
		public void PersistOAuthTokens(IRequestContext request, pIM inputs, string authMode)
		{
			pII settings = ((pvN)request).X();
			pvX connection = settings.r("_connection");

			inputs.CY("authmode", authMode);
			inputs.CY("user", connection.j("user"));
			inputs.CY("password", connection.j("password"));

			((pvN)request).Jv(new OAuthCommand(), inputs, this);

			long lifetime;
			string expires;
			if (responses.Q() > 0)
			{
				pvX response = (pvX)responses.F(0);
				// The token is stored on the object and persisted to the connection only when the
				// response has an access_token entry and bK reports false for its value.
				if (response.D("access_token") > 0)
				{
					AccessToken = response.j("access_token");
					if (!ApiHelpers.bK(AccessToken))
					{
						connection.Yk("_persist_oauthaccesstoken", AccessToken);
					}
				}

				if (response.D("secret_key") > 0)
				{
					AccessTokenSecret = response.j("secret_key");
					if (!ApiHelpers.bK(AccessTokenSecret))
					{
						connection.Yk("_persist_oauthaccesstokensecret", AccessTokenSecret);
					}
				}

				// DateTime.Now.Ticks / 600000000 counts whole local-time minutes, since
				// 600,000,000 ticks of 100 ns make 60 s. 86400 is added to that count and stored
				// as a decimal string.
				lifetime = 86400L; expires = (lifetime + DateTime.Now.Ticks / 600000000L) + "";
				connection.Yk("_persist_expires", expires);
			}

			// Cleared on every call, even when no response arrived, so a later call never reads an
			// earlier response.
			responses.Clear();
		}

		public void AddResponse(pIM row)
		{
			// Converted through pIq.W so the cast to pvX in PersistOAuthTokens holds.
			pvX item = ((pIq)(row)).W();

			responses.Add(item);
		}

		/// <summary>
		/// Updated only from a persisted OAuth response; other fields here are not set by this
		/// class.
		/// </summary>
		public string AccessToken = "";
		public string AccessTokenSecret = "";
		public string Scope = "";
		public string CallbackUrl = "";
		private pFB responses = new pFB();
	}


	internal class TwitterRegistry
	{
		public static bool IsInitialized = false;
		public static bool IsEnabled = true;
		public static string[] ColumnNames = null;
		public static string[] KeyNames = null;
		/// <summary>
		/// Maps fixed upper-case keys to the three operation classes in this file.
		/// </summary>
		public static KeyedStore<string, System.Type> OperationTypes = new KeyedStore<string, System.Type>();
		public static KeyedStore<string, System.Type> SchemaTypes = null;
		public static sp ConnectionSettings = new sp();

		/// <summary>
		/// Runs once, before the class is first used. It adds the three connection settings, passes
		/// a new ProviderFactory to aj.W, and registers the operation types.
		/// </summary>
		static TwitterRegistry()
		{
			ConnectionSettings.V("UseOAuth=*");
			ConnectionSettings.V("XAuthProperties=User,Password");
			ConnectionSettings.V("HasEmbeddedOAuthToken=True");

			aj.W(new ProviderFactory());

			OperationTypes.Q("MELMETRO.TWITTERADOOPS.OPERATION", typeof(TwitterOperation));
			OperationTypes.Q("MELMETRO.TWITTERADOOPS.GETACCESSTOKEN", typeof(GetAccessTokenOperation));
			OperationTypes.Q("MELMETRO.TWITTERADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
		}
	}


	internal class TestConnectionOperation : TwitterOperationBase, IApiMethod, lu
	{
		/// <summary>
		/// Does not call ApplyRequestOptions, so the base fields keep their defaults here.
		/// </summary>
		public void Execute(IRequestContext request)
		{
			pIM inputs = request.dd();
			psv.B(request, inputs);

			string accessToken = psv.l(request);
			string accessTokenSecret = psv.r(request);

			// Needed to determine if we are using application-only authentication or not
			pEK languageService = (pEK)request.ds("language.service");
			pIM connection = languageService.dd("_connection");
			bool appOnly = false;
			if (!ApiHelpers.bK(connection.Ea("useapponlyauthentication")))
			{
				appOnly = ApiHelpers.G(connection.Ea("useapponlyauthentication"), false);
			}

			// Even with both tokens present, app-only mode takes the search path. The HomeTimeline
			// test runs only for user authentication with a token and a secret.
			bool notUserAuth = ApiHelpers.bK(accessToken) || ApiHelpers.bK(accessTokenSecret) || appOnly;
			if (!notUserAuth)
			{
				try
				{
					inputs.CY("user", "");
					inputs.CY("password", "");
					((pvN)request).Jv(new HomeTimeline(), inputs, this);
				}
				catch (Exception ex)
				{
					// Any failure is rethrown with the text from ApiHelpers.rp(ex) inserted into
					// the message.
					throw ErrorHelper.F("Test Connection", "Could not authenticate to Twitter: {0}", new object[] { ApiHelpers.rp(ex) });
				}
			}
			else if (appOnly && !ApiHelpers.bK(accessToken))
			{
				// In app-only mode with a token, the test is a search with a fixed term instead of
				// a timeline read.
				inputs.CY("searchterms", "melmetro");
				((pvN)request).Jv(new SearchTweets(), inputs, this);
			}
			else
			{
				throw ErrorHelper.F("Test Connection", "Could not authenticate to Twitter. Please enter your user credentials to authenticate.", new object[0]);
			}
		}

		public string GetDescription()
		{
			DescriptionBuilder builder = new DescriptionBuilder();
			builder.qd("<rsb:info                     desc='Tests the connection to Twitter.'>");
			builder.qd("<input name='*'               desc='No input should be necessary.' />");
			builder.qd("<output name='*'              desc='No output should be necessary.' />");
			builder.qd("</rsb:info>");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Rows are ignored, so the test only checks that the command runs without throwing.
		/// </summary>
		public void AddRow(pIM row)
		{
		}
	}
}
