using System;

namespace TwitterConnector
{
	/// <summary>
	/// Lists the tweets of one Twitter list through GET lists/statuses.json. It passes itself to
	/// ReadPagedResult, which takes an IResponseHandler, and that is how SetNextPage and
	/// HandleResults below are reached.
	/// </summary>
	internal class ListStatuses : TwitterOperationBase, CommandBase, IResponseHandler
	{
		/// <summary>
		/// The context field must be set first, because FetchStatuses, InitializeAuthentication and
		/// the parameter reads below all go through this.context rather than the argument.
		/// </summary>
		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			// One ConnectionRegistry serves the whole call. SendRequest uses it to issue the
			// request, and its h() result is what ReadPagedResult parses afterwards, so both steps
			// must share this same instance.
			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.FetchStatuses(scope);
			}
			catch (Exception ex)
			{
				// Any exception thrown while fetching is rethrown as a ProtocolVersionException,
				// built by StringUtil.bS from the caught exception. Callers therefore see a single
				// exception type, whatever failed.
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				// The finally block runs after both success and failure. Q is called only when
				// scope.g() returns false.
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Builds the query string from the operation inputs, sends one GET, and hands the response
		/// body to the paged reader. Each input is forwarded only when StringUtil.Pl returns false
		/// for it.
		/// </summary>
		private void FetchStatuses(ConnectionRegistry scope)
		{
			InitializeAuthentication();

			string url = "https://api.twitter.com/1.1/lists/statuses.json";
			ConnectionPropertySet parameters = new ConnectionPropertySet();

			// The list can be named by list_id or by slug together with an owner. Each of the four
			// inputs is forwarded on its own, and no combination is checked here.
			if (StringUtil.Pl(context.Gr("list_id")) == false)
				parameters.l("list_id", context.Gr("list_id"));

			if (StringUtil.Pl(context.Gr("slug")) == false)
				parameters.l("slug", context.Gr("slug"));

			// The input is named owner_user_id, but the service parameter is owner_id. Renaming
			// either side breaks the mapping.
			if (StringUtil.Pl(context.Gr("owner_user_id")) == false)
				parameters.l("owner_id", context.Gr("owner_user_id"));

			if (StringUtil.Pl(context.Gr("owner_screen_name")) == false)
				parameters.l("owner_screen_name", context.Gr("owner_screen_name"));

			// The min_id input is sent as since_id, the service's lower bound on tweet ids.
			if (StringUtil.Pl(context.Gr("min_id")) == false)
				parameters.l("since_id", context.Gr("min_id"));

			// A nextpagetoken takes precedence over a user-supplied max_id. For example, token
			// "499" with max_id "1000" sends max_id=499, and the max_id input is ignored on that
			// call.
			if (!StringUtil.Pl(context.Gr("nextpagetoken")))
				parameters.l("max_id", context.Gr("nextpagetoken"));
			else
				if (!StringUtil.Pl(context.Gr("max_id")))
					parameters.l("max_id", context.Gr("max_id"));

			// Only the exact lowercase string "true" forwards the flag; "True", "1" or anything
			// else sends nothing and leaves the service default. The two flags below assume Gr never
			// returns null, since Equals is called on the result.
			bool notTrue = !"true".Equals(context.Gr("trim_user"));
			if (notTrue == false)
			{
				parameters.l("trim_user", context.Gr("trim_user"));
			}

			notTrue = !context.Gr("include_retweets").Equals("true");
			if (notTrue == false)
			{
				parameters.l("include_rts", context.Gr("include_retweets"));
			}

			string includeEntities = context.Gr("include_entities");
			notTrue = !includeEntities.Equals("true");
			if (notTrue == false)
			{
				parameters.l("include_entities", includeEntities);
			}

			// The page size is fixed at 400 on every request. No input can change it.
			parameters.l("count", "400");

			SendRequest(scope, "GET", url, parameters);

			// The "/json" path is parsed with this instance as the handler, so SetNextPage below
			// computes the following page's token from the rows read here.
			ReadPagedResult(scope.h(), "/json", this);
		}

		/// <summary>
		/// Assembles the operation's self-description by appending fragments with Cn and returning
		/// the joined ToString result. The order is auth inputs, operation inputs, connection
		/// inputs, outputs, then the closing tag, so that every fragment sits inside the rsb:info
		/// element.
		/// </summary>
		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Shows mentions of a user in status updates / tweets.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='list_id' desc='The numerical id of the list.'/>");
			builder.Cn("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");
			builder.Cn("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			builder.Cn("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
			builder.Cn("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			builder.Cn("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			builder.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			builder.Cn("<input name='include_retweets' desc='When set to true, the timeline will contain native retweets (if they exist) in addition to the standard stream of tweets. The output format of retweeted tweets is identical to the representation you see in home_timeline. Default false.' values='true,false' default='false' />");
			builder.Cn("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			builder.Cn(ConnectionInputSchema);
			// StatusOutputs receives an empty prefix here. Other classes pass "from_user_" or
			// "user_" to UserOutputs, so prefixes differ per operation.
			builder.Cn(StatusOutputs(
				""
				));
			builder.Cn("</rsb:info>");

			string description = builder.ToString();

			return description;
		}

		/// <summary>
		/// Derives the next page's token from the current row's id. The value from StringUtil.Z
		/// (given the id and 0L) is reduced by one and written as a decimal string, so id 500
		/// yields nextpage "499". Because max_id is inclusive, subtracting one keeps the last tweet
		/// already read from being returned again.
		/// </summary>
		public void SetNextPage(OperationContext inputNode)
		{
			inputNode.BJ().Az("nextpage", ""+(StringUtil.Z((inputNode.BJ().BH("id")), 0L)-1));
			// Bo is called only after nextpage has been stored on the BJ() node.
			inputNode.Bo();
		}

		/// <summary>
		/// The body is empty, so this class adds no processing of the collected rows beyond what
		/// SetNextPage provides.
		/// </summary>
		public void HandleResults(List2<IInfoRow> kG) {}
	}

	/// <summary>
	/// Lists the users subscribed to a list through GET lists/subscribers.json. It does not
	/// implement IResponseHandler, so paging is carried only by the cursor taken from the
	/// nextpagetoken input.
	/// </summary>
	internal class ListSubscribers : TwitterOperationBase, CommandBase
	{
		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			// The scope is created per call from context.BP(). The same instance is read again by
			// h() after the request.
			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.FetchSubscribers(scope);
			}
			catch (Exception ex)
			{
				// Failures of any kind, including errors while parsing the response, reach the
				// caller as a ProtocolVersionException.
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Maps the list identity, cursor and two optional flags onto query parameters, then reads
		/// the users array from the response.
		/// </summary>
		private void FetchSubscribers(ConnectionRegistry scope)
		{
			InitializeAuthentication();

			string url = "https://api.twitter.com/1.1/lists/subscribers.json";

			// list_id is read once into a local variable. The other inputs are read each time they
			// are checked.
			string listId = context.Gr("list_id");

			ConnectionPropertySet parameters = new ConnectionPropertySet();

			if (StringUtil.Pl(listId) == false)
				parameters.l("list_id", listId);

			if (StringUtil.Pl(context.Gr("slug")) == false)
				parameters.l("slug", context.Gr("slug"));

			if (StringUtil.Pl(context.Gr("owner_screen_name")) == false)
				parameters.l("owner_screen_name", context.Gr("owner_screen_name"));

			// The owner_user_id input is sent under the service name owner_id, the same mapping
			// ListStatuses uses.
			if (StringUtil.Pl(context.Gr("owner_user_id")) == false)
				parameters.l("owner_id", context.Gr("owner_user_id"));

			// Without a token the cursor defaults to "-1", which the description names as the
			// value that begins paging. A supplied token such as "1234" is forwarded unchanged as
			// cursor=1234.
			if (StringUtil.Pl(context.Gr("nextpagetoken")) == false)
				parameters.l("cursor", context.Gr("nextpagetoken"));
			else
				parameters.l("cursor", "-1");

			// Unlike the timeline operations, include_entities and skip_status are forwarded as
			// given whenever Pl is false. Values such as "t" or "1" therefore reach the service
			// unchanged.
			if (StringUtil.Pl(context.Gr("include_entities")) == false)
				parameters.l("include_entities", context.Gr("include_entities"));

			if (StringUtil.Pl(context.Gr("skip_status")) == false)
				parameters.l("skip_status", context.Gr("skip_status"));

			this.SendRequest(scope, "GET", url, parameters);

			// Only the "/json/users" node is read, so cursor fields outside it are not parsed into
			// rows by this call.
			ReadJsonResult(scope.h(), "/json/users");
		}

		/// <summary>
		/// Builds the description in the same order as the other operations. UserOutputs is used
		/// instead of StatusOutputs because the rows are users.
		/// </summary>
		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Retrieves all the subscribers for a specified list. Returns 20 records per page.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='list_id' desc='The numerical id of the list. Either the list_id or slug/owner must be specified.' />");
			builder.Cn("<input name='slug' desc='You can identify a list by its slug instead of its numerical id. You must also specify the owner if specifying the slug.' />");
			builder.Cn("<input name='owner_screen_name' desc='The screen name of the user who owns the list being requested by a slug.' />");
			builder.Cn("<input name='owner_user_id' desc='The user ID of the user who owns the list being requested by a slug.' />");
			builder.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 lists. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
			builder.Cn("<input name='include_entities' desc='When set to either true, t or 1, each tweet will include a node called entities.' />");
			builder.Cn("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' />");
			builder.Cn(ConnectionInputSchema);
			builder.Cn(UserOutputs(
				""
				));
			builder.Cn("</rsb:info>");

			string description = builder.ToString();

			return description;
		}
	}

	/// <summary>
	/// Searches tweets through GET search/tweets.json and pages backwards by max_id. It hands
	/// itself to ReadPagedResult as the IResponseHandler, so its SetNextPage derives each next
	/// token.
	/// </summary>
	internal class SearchTweets : TwitterOperationBase, CommandBase, IResponseHandler
	{

		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			// The registry is built from the context that was just stored, so Execute must not
			// reorder these two statements.
			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.Search(scope);
			}
			catch (Exception ex)
			{
				// A missing searchterms input surfaces here too, because RequireAttribute runs
				// inside Search and its exception is wrapped like any other.
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Validates the required query, reads every optional input into locals, forwards the
		/// non-empty ones, and parses the statuses array.
		/// </summary>
		private void Search(ConnectionRegistry scope) 
		{
			// RequireAttribute runs before InitializeAuthentication, so a call without searchterms
			// stops before any authentication setup.
			RequireAttribute("searchterms");

			InitializeAuthentication();

			// All inputs are read up front. Each is then forwarded only when StringUtil.Pl returns
			// false for it.
			string searchterms = context.Gr("searchterms");
			
			string qincludentties = context.Gr("include_entities");
			string qmin_id = context.Gr("min_id");
			string qmax_id = context.Gr("max_id");
			string qUntil = context.Gr("until");
			string qGeocode = context.Gr("geocode");
			string qShow_User = context.Gr("show_user");
			string qResult_Type = context.Gr("result_type");
			string qLocale_Type = context.Gr("locale");
			string qLang = context.Gr("lang");

			string url = "https://api.twitter.com/1.1/search/tweets.json";
			ConnectionPropertySet parameters = new ConnectionPropertySet();

			// After RequireAttribute has passed, this check still decides separately whether q is
			// added.
			if(StringUtil.Pl(searchterms) == false)

				parameters.l("q", searchterms);

			// include_entities is forwarded whenever Pl is false, not only for "true" as in the
			// timeline classes.
			if (StringUtil.Pl(qincludentties) == false)
				parameters.l("include_entities", qincludentties);

			// The min_id input maps to the service parameter since_id.
			if (StringUtil.Pl(qmin_id) == false)
				parameters.l("since_id", qmin_id);

			// A nextpagetoken overrides qmax_id. For example, token "899" with max_id "1000" sends
			// max_id=899.
			if (!StringUtil.Pl(context.Gr("nextpagetoken")))
				parameters.l("max_id", context.Gr("nextpagetoken"));
			else
				if (!StringUtil.Pl(qmax_id))
					parameters.l("max_id", qmax_id);
				
			if (StringUtil.Pl(qUntil) == false)
				parameters.l("until", qUntil);

			if (StringUtil.Pl(qGeocode) == false)
				parameters.l("geocode", qGeocode);

			if (StringUtil.Pl(qShow_User) == false)	
				parameters.l("show_user", qShow_User);

			if (StringUtil.Pl(qResult_Type) == false)	
				parameters.l("result_type", qResult_Type);

			if (StringUtil.Pl(qLocale_Type) == false)
				parameters.l("locale", qLocale_Type);

			if (StringUtil.Pl(qLang) == false)	
				parameters.l("lang", qLang);

			// The page size is fixed at 100 for every search request.
			parameters.l("count", "100");
			
			SendRequest(scope, "GET", url, parameters);
			
			// Search responses nest tweets under "statuses", so the path here is "/json/statuses"
			// rather than "/json".
			ReadPagedResult(scope.h(), "/json/statuses", this);

		}
		
		/// <summary>
		/// Apart from the usual auth and connection inputs, this description is the only one here
		/// that also appends AuthOutputSchema before the closing tag.
		/// </summary>
		public string BuildDescription()
		{
			StringBuilderList nd = new StringBuilderList();
			nd.Cn("<rsb:info desc='Searches for status messages.'>");
			nd.Cn(AuthInputSchema);
			nd.Cn("<input name='searchterms' desc='The query you need to search.' required='true' />");
			nd.Cn("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
			nd.Cn("<input name='max_id' desc='Returns results with an ID less than (that is, older than) the specified ID.' />");
			nd.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			nd.Cn("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID.' />");
			nd.Cn("<input name='geocode' desc='Returns tweets by users located within a given radius of the given latitude/longitude. The location is preferentially taking from the Geotagging API, but will fall back to their Twitter profile. The parameter value is specified by \"latitude,longitude,radius\", where radius units must be specified as either \"mi\" (miles) or \"km\" (kilometers). E.g. 37.781157,-122.398720,1mi' />");
			nd.Cn("<input name='result_type' desc='Specifies what type of search results you would prefer to receive. The current default is \"mixed.\" Valid values include:    * mixed: Include both popular and real time results in the response.  *recent: return only the most recent results in the response  * popular: return only the most popular results in the response.' default='mixed' values='mixed,recent,popular' />");
			nd.Cn("<input name='show_user' desc='When true, prepends : to the beginning of the tweet. This is useful for readers that do not display Atom&apos;s author field. The default is false.' default='false' values='true,false' />");
			nd.Cn("<input name='until' desc='Returns tweets generated before the given date. Date should be formatted as YYYY-MM-DD.' />");
			nd.Cn("<input name='locale' desc='Specify the language of the query you are sending (only ja is currently effective). This is intended for language-specific clients and the default should work in the majority of cases.' />");
			nd.Cn("<input name='lang' desc='Specify the iso language code of the intended results. For example: en, fr, sp.' />");
			nd.Cn(ConnectionInputSchema);
			nd.Cn(StatusOutputs(
				""
				));
			nd.Cn(EntityOutputs(
				""
				));
			// User fields are described with the "from_user_" prefix, while status and entity
			// outputs use an empty prefix.
			nd.Cn(UserOutputs(
				"from_user_"
				));
			nd.Cn(AuthOutputSchema);
			nd.Cn("</rsb:info>");
			string nd1 = nd.ToString();

			return nd1;
		}

		/// <summary>
		/// Writes nextpage as the current row's id minus one. For example, a row id of 1001
		/// produces "1000", so the next request's inclusive max_id starts just below the rows
		/// already returned.
		/// </summary>
		public void SetNextPage(OperationContext inputNode)
		{
			inputNode.BJ().Az(
				"nextpage",
				""+(StringUtil.Z((inputNode.BJ().BH("id")), 0L)-1)
				);

			// Bo is called only after the nextpage value has been stored on the BJ() node.
			inputNode.Bo();
		}

		/// <summary>
		/// The body is empty, so this class adds no post-processing of the collected rows.
		/// </summary>
		public void HandleResults(List2<IInfoRow> kG)
		{}
	}

	/// <summary>
	/// Deletes one tweet with POST statuses/destroy/{id}.json and reads the returned status object.
	/// </summary>
	internal class DeleteStatus :  TwitterOperationBase, CommandBase
	{

		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				// A failure in Delete, including a missing id, leaves through the catch as a
				// ProtocolVersionException, and the finally block still runs.
				this.Delete(scope);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Checks the id, builds the id-specific URL, adds optional trim_user, posts, and parses
		/// the single status in the response.
		/// </summary>
		private void Delete(ConnectionRegistry scope) 
		{
			RequireAttribute("id");

			// The id is concatenated into the path as given, so an id of "123" targets
			// statuses/destroy/123.json.
			string url ="https://api.twitter.com/1.1/statuses/destroy/"+context.Gr("id")+".json";
				
			InitializeAuthentication();
				
			ConnectionPropertySet parameters = new ConnectionPropertySet();
			// The id is also sent as a parameter, in addition to being part of the URL path.
			parameters.l("id", context.Gr("id"));

			string trimUser = context.Gr("trim_user");
			// trim_user is added only for the exact string "true"; any other value leaves the
			// parameter out.
			bool notTrue = !"true".Equals(trimUser);

			if (notTrue == false) 
			{
				parameters.l("trim_user", trimUser);
			}

			// This operation uses POST, unlike the read operations in this file, which use GET.
			SendRequest(scope, "POST", url, parameters);
				
			// The result is read from "/json" with no handler, so no next-page token is ever
			// produced.
			ReadJsonResult(scope.h(), "/json");
		}

		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Deletes a status/tweet.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='id' desc='The numerical ID of the desired status to delete.' required='true'/>"); 
			builder.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
			builder.Cn(ConnectionInputSchema);
			builder.Cn(StatusOutputs(
				""
				));
			builder.Cn("</rsb:info>");

			string description = builder.ToString();

			return description;
		}
	}

	/// <summary>
	/// Reads the authenticated user's home timeline through GET statuses/home_timeline.json, 200
	/// tweets per request, paging backwards by max_id.
	/// </summary>
	internal class HomeTimeline :  TwitterOperationBase, CommandBase, IResponseHandler
	{
		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			// The context must be assigned before this line, because BP is read from the field.
			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.FetchTimeline(scope);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Forwards since_id and max_id, plus four flags that are sent only when they equal "true",
		/// then parses the top-level array.
		/// </summary>
		private void FetchTimeline(ConnectionRegistry scope) 
		{
			InitializeAuthentication();

			string url ="https://api.twitter.com/1.1/statuses/home_timeline.json";
			ConnectionPropertySet parameters = new ConnectionPropertySet();

			if (StringUtil.Pl(context.Gr("min_id")) == false)
				parameters.l("since_id", context.Gr("min_id"));
							
			// The token takes precedence over max_id. Only when nextpagetoken is empty for Pl is
			// the max_id input consulted.
			if (!StringUtil.Pl(context.Gr("nextpagetoken")))
				parameters.l("max_id", context.Gr("nextpagetoken"));
			else
				if (!StringUtil.Pl(context.Gr("max_id")))
					parameters.l("max_id", context.Gr("max_id"));
				
			string trimUser = context.Gr("trim_user");
			bool notTrue = !"true".Equals(trimUser);
			if (notTrue == false) 
			{
				parameters.l("trim_user", trimUser);
			}

			string includeEntities = context.Gr("include_entities");
			notTrue = !includeEntities.Equals("true");
			if (notTrue == false) 
			{
				parameters.l("include_entities", includeEntities);
			}

			// contributor_details and exclude_replies follow the same exact-match rule as the
			// flags above. A value of "TRUE" or "false" sends nothing, so the service default
			// applies.
			string contributorDetails = context.Gr("contributor_details");
			notTrue = !contributorDetails.Equals("true");
			if (notTrue == false) 
			{
				parameters.l("contributor_details", contributorDetails);
			}

			string excludeReplies = context.Gr("exclude_replies");
			notTrue = !excludeReplies.Equals("true");
			if (notTrue == false) 
			{
				parameters.l("exclude_replies", excludeReplies);
			}
									
			// The page size is fixed at 200.
			parameters.l("count", "200");

			SendRequest(scope, "GET", url, parameters);

			// Passing this as the handler links the rows parsed from "/json" to SetNextPage below.
			ReadPagedResult(scope.h(), "/json", this);

		}

		
		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Retrieves a timeline of status updates for the authenticating user and that users friends. Returns up to 800 results at a maximum.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			builder.Cn("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			builder.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			builder.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			builder.Cn("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			builder.Cn("<input name='contributor_details' desc='The parameter enhances the contributors element of the status response.' values='true,false' default='false' />");
			builder.Cn("<input name='exclude_replies' desc='This parameter will prevent replies from appearing in the returned timeline.' values='true,false' default='true' />");
			builder.Cn(ConnectionInputSchema);
			builder.Cn(StatusOutputs(
				""
				));
			builder.Cn(EntityOutputs(
				""
				));
			// User fields for this timeline use the "from_user_" prefix.
			builder.Cn(UserOutputs(
				"from_user_"
				));
			builder.Cn("</rsb:info>");

			string description = builder.ToString();

			return description;
		}

		/// <summary>
		/// Produces nextpage from the current row's id minus one. With id 42 the token becomes
		/// "41", which the next FetchTimeline sends as max_id.
		/// </summary>
		public void SetNextPage(OperationContext inputNode) 
		{
			inputNode.BJ().Az("nextpage", ""+(StringUtil.Z((inputNode.BJ().BH("id")), 0L)-1));
			inputNode.Bo();
		}

		public void HandleResults(List2<IInfoRow> kG) {}

	}

	/// <summary>
	/// Reads tweets that mention the authenticated user through GET
	/// statuses/mentions_timeline.json. It pages backwards by max_id with itself as the handler.
	/// </summary>
	internal class MentionsTimeline :  TwitterOperationBase, CommandBase, IResponseHandler
	{

		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.FetchMentions(scope);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Uses the same since_id/max_id precedence and exact-"true" flags as HomeTimeline, limited
		/// to trim_user and include_entities.
		/// </summary>
		private void FetchMentions(ConnectionRegistry scope) 
		{
			InitializeAuthentication();

			string url = "https://api.twitter.com/1.1/statuses/mentions_timeline.json";
			ConnectionPropertySet parameters = new ConnectionPropertySet();

			if (StringUtil.Pl(context.Gr("min_id")) == false)
				parameters.l("since_id", context.Gr("min_id"));

			// A nextpagetoken overrides the max_id input whenever Pl is false for the token.
			if (!StringUtil.Pl(context.Gr("nextpagetoken")))
				parameters.l("max_id", context.Gr("nextpagetoken"));
			else
				if (!StringUtil.Pl(context.Gr("max_id")))
					parameters.l("max_id", context.Gr("max_id"));				
				
			string trimUser = context.Gr("trim_user");
			bool notTrue = !"true".Equals(trimUser);
			if (notTrue == false) 
			{
				parameters.l("trim_user", trimUser);
			}

			string includeEntities = context.Gr("include_entities");
			notTrue = !includeEntities.Equals("true");
			if (notTrue == false) 
			{
				parameters.l("include_entities", includeEntities);
			}

			// A fixed page size of 200 is sent on every call.
			parameters.l("count", "200");
			
			SendRequest(scope, "GET", url, parameters);

			ReadPagedResult(scope.h(), "/json", this);
		}

		
		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Shows recent mentions of a user in status updates / tweets. Can be used to return 800 results at a maximum.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			builder.Cn("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			builder.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			builder.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			builder.Cn("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			builder.Cn(ConnectionInputSchema);
			builder.Cn(StatusOutputs(
				""
				));
			builder.Cn(EntityOutputs(
				""
				));
			// User fields here carry the "user_" prefix rather than "from_user_".
			builder.Cn(UserOutputs(
				"user_"
				));
			builder.Cn("</rsb:info>");

			string description = builder.ToString();

			return description;
		}

		/// <summary>
		/// Computes the next max_id as the current id minus one. For example, "7001" becomes
		/// "7000".
		/// </summary>
		public void SetNextPage(OperationContext inputNode) 
		{
			inputNode.BJ().Az("nextpage", ""+(StringUtil.Z((inputNode.BJ().BH("id")), 0L)-1));
			inputNode.Bo();
		}

		public void HandleResults(List2<IInfoRow> kG) {}
	}

	/// <summary>
	/// Fetches the retweets of one tweet through GET statuses/retweets/{id}.json. The result is
	/// read once with no paging handler.
	/// </summary>
	internal class StatusRetweets :  TwitterOperationBase, CommandBase
	{

		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.FetchRetweets(scope);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Unlike Retweet and DeleteStatus, this method calls InitializeAuthentication before
		/// RequireAttribute, so authentication setup runs even when id is missing.
		/// </summary>
		private void FetchRetweets(ConnectionRegistry scope) 
		{
			InitializeAuthentication();

			RequireAttribute("id");

			// The id becomes part of the path, for example statuses/retweets/555.json.
			string url = "https://api.twitter.com/1.1/statuses/retweets/"+context.Gr("id")+".json";

			ConnectionPropertySet parameters = new ConnectionPropertySet();

			// count is forwarded as given whenever Pl is false. No upper bound is checked here.
			string count = context.Gr("count");
			if (StringUtil.Pl(count) == false) 
			{
				parameters.l("count", count);
			}

			// trim_user is sent only when it is exactly "true".
			string trimUser = context.Gr("trim_user");
			bool notTrue = !"true".Equals(trimUser);
			if (notTrue == false) 
			{
				parameters.l("trim_user", trimUser);
			}

			SendRequest(scope, "GET", url, parameters);

			// The whole "/json" array is read in one pass.
			ReadJsonResult(scope.h(), "/json");
		}

		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Shows retweets of a given status update / tweet.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='id' desc='Id of the tweet.' required='true' />");
			builder.Cn("<input name='count' desc='Specifies the number of records to retrieve. Must be less than or equal to 200.' />");
			builder.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			builder.Cn(ConnectionInputSchema);
			builder.Cn(StatusOutputs(
				""
				));
			builder.Cn(EntityOutputs(
				""
				));
			builder.Cn(UserOutputs(
				"user_"
				));
			builder.Cn("</rsb:info>");
			string description = builder.ToString();

			return description;
		}
	}
    
	/// <summary>
	/// Retweets one tweet through POST statuses/retweet/{id}.json and reads the returned status.
	/// </summary>
	internal class Retweet :  TwitterOperationBase, CommandBase
	{
		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.SendRetweet(scope);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Requires id, builds the URL, sets up authentication, adds optional trim_user, and posts.
		/// </summary>
		private void SendRetweet(ConnectionRegistry scope) 
		{

			RequireAttribute("id");

			// The URL is built before InitializeAuthentication runs. Both steps read the same
			// context.
			string url = "https://api.twitter.com/1.1/statuses/retweet/"+context.Gr("id")+".json";

			InitializeAuthentication();

			ConnectionPropertySet parameters = new ConnectionPropertySet();

			string trimUser = context.Gr("trim_user");
			bool notTrue = !"true".Equals(trimUser);
			if (notTrue == false) 
			{
				parameters.l("trim_user", trimUser);
			}

			// POST is used because this call creates a retweet instead of reading data.
			SendRequest(scope, "POST", url, parameters);

			ReadJsonResult(scope.h(), "/json");
		}


		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Updates an authors status. Authentication required.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='id' desc='The id of the status to retweet.' required='true'/>");
			builder.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
			builder.Cn(ConnectionInputSchema);
			builder.Cn(StatusOutputs(
				""
				));
			builder.Cn("</rsb:info>");

			string description = builder.ToString();

			return description;
		}
	}

	/// <summary>
	/// Lists the authenticated user's tweets that others have retweeted, through GET
	/// statuses/retweets_of_me.json. It pages backwards by max_id with itself as the handler.
	/// </summary>
	internal class RetweetsOfMe :  TwitterOperationBase, CommandBase, IResponseHandler
	{
		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.FetchRetweets(scope);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Sends since_id, max_id, trim_user and include_entities under the same rules as the
		/// timeline classes, with a page size of 100.
		/// </summary>
		private void FetchRetweets(ConnectionRegistry scope) 
		{
			InitializeAuthentication();

			string url = "https://api.twitter.com/1.1/statuses/retweets_of_me.json";

			ConnectionPropertySet parameters = new ConnectionPropertySet();

			// The min_id input is sent as since_id.
			if (StringUtil.Pl(context.Gr("min_id")) == false)
				parameters.l("since_id", context.Gr("min_id"));

			// The results are read with this handler, so SetNextPage supplies the next token.
			if (!StringUtil.Pl(context.Gr("nextpagetoken")))
				parameters.l("max_id", context.Gr("nextpagetoken"));
			else
				if (!StringUtil.Pl(context.Gr("max_id")))
					parameters.l("max_id", context.Gr("max_id"));

			// trim_user is forwarded only when it is exactly "true"; include_entities below
			// follows the same rule.
			string trimUser = context.Gr("trim_user");
			bool notTrue = !"true".Equals(trimUser);

			if (notTrue == false) 
			{
				parameters.l("trim_user", trimUser);
			}
				
			string includeEntities = context.Gr("include_entities");
			notTrue = !includeEntities.Equals("true");

			if (notTrue == false) 
			{
				parameters.l("include_entities", includeEntities);
			}

			// The page size is fixed at 100, half the value HomeTimeline uses.
			parameters.l("count", "100");
			
			SendRequest(scope, "GET", url, parameters);

			ReadPagedResult(scope.h(), "/json", this);
			
		}


		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Shows retweets of the users status updates.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			builder.Cn("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
			builder.Cn("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			builder.Cn("<input name='page' desc='Specifies the page of results to retrieve.' />");
			builder.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			builder.Cn("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			builder.Cn(ConnectionInputSchema);
			builder.Cn(StatusOutputs(
				""
				));
			builder.Cn(EntityOutputs(
				""
				));
			builder.Cn(UserOutputs(
				"user_"
				));
			builder.Cn("</rsb:info>");

			string description = builder.ToString();

			return description;
		}

		/// <summary>
		/// Stores nextpage as the current id minus one. An id of 10 produces "9" for the next
		/// request's max_id.
		/// </summary>
		public void SetNextPage(OperationContext inputNode) 
		{
			inputNode.BJ().Az("nextpage", ""+(StringUtil.Z((inputNode.BJ().BH("id")), 0L)-1));
			inputNode.Bo();
		}

		public void HandleResults(List2<IInfoRow> kG) {}

	}

	/// <summary>
	/// Reports rate-limit usage per API endpoint from GET application/rate_limit_status.json.
	/// Instead of the shared readers, it walks the resources tree with its own CommandExecutor and
	/// emits one row per endpoint.
	/// </summary>
	internal class RateLimitStatus :  TwitterOperationBase, CommandBase
	{
		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.FetchRateLimits(scope);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
				// The executor is disposed at the end of every Execute. It is created once per
				// instance by the field initializer, so each instance serves a single Execute
				// call.
				this.executor.Dispose();
			}
		}

		/// <summary>
		/// Sends the request through authSession.Y, which also receives the context, then
		/// configures the executor and parses "/json/resources". Rows are read only if all of those
		/// steps succeed.
		/// </summary>
		private void FetchRateLimits(ConnectionRegistry scope) 
		{
			InitializeAuthentication();

			string url = "https://api.twitter.com/1.1/application/rate_limit_status.json";
				
			ConnectionPropertySet parameters = new ConnectionPropertySet();

			// resources is forwarded as given whenever Pl is false.
			if (StringUtil.Pl(context.Gr("resources")) == false)
				parameters.l("resources", context.Gr("resources"));
			
			this.authSession.Y(scope, "GET", url, parameters, context);
			
			((ExecutorBase)this.executor).U("ReturnRawString=False");

			// parsed stays false if any of the three executor calls throws. That exception is
			// discarded, so ReadResources is skipped, no rows are emitted, and Execute returns
			// normally.
			bool parsed = false;
			
			try
			{

				this.executor.N(true);
				this.executor.Submit(scope.h());
				this.executor.m("/json/resources");
				
				parsed = true;
			}
			catch(Exception)
			{}			
			
			if (parsed == true) 
			{
				ReadResources();
			}
		
		}

		/// <summary>
		/// Walks a two-level tree, resource groups and then the endpoints within each group. Both
		/// loops are 1-based and run up to and including the count from R, so paths look like
		/// /json/resources/[2]/[3].
		/// </summary>
		private void ReadResources()
		{
			int groupCount = this.executor.R();
			
			for (int group = 1; group <= groupCount; group++ )
			{
				
				// m is called on the group path before R is read again, so the inner count is
				// taken for that group rather than for the top level.
				this.executor.m("/json/resources/["+group+"]");
				
				int requestCount = this.executor.R();
				for (int request = 1; request <= requestCount; request++)
				{
					// The limit fields are read by full path before m moves to the entry, so
					// ExtractRateLimit does not depend on the current position.
					this.ExtractRateLimit("/json/resources/[" + group + "]/[" + request + "]");
				
					this.executor.m("/json/resources/[" + group + "]/[" + request + "]");
					
					// api_request takes the executor's l() value after m has been called on this
					// entry's path.
					this.context.AI("api_request", this.executor.l());
					
					// Bo is called once per endpoint, after every field for that entry has been
					// set through AI.
					this.context.Bo();
				}
			}
		}

		/// <summary>
		/// Copies remaining, reset and limit from the given path into the context. A field is
		/// skipped when ResolveStringLiteral returns the text "null".
		/// </summary>
		protected internal void ExtractRateLimit(string path)
		{
			string value = this.ResolveStringLiteral(path + "/remaining", this.executor);
			
			// The comparison is against the four-character string "null", not a null reference.
			bool isNull = value.Equals("null");
			if (isNull == false)
			{	
				context.AI("remaining_requests", value);
			}
			
			value = this.ResolveStringLiteral(path + "/reset", this.executor);
			
			isNull = value.Equals("null");

			if (isNull == false)
			{	
				// long.Parse throws on a non-numeric reset value. That exception passes through
				// ReadResources and is wrapped in Execute, because ReadResources runs outside the
				// try in FetchRateLimits.
				long seconds = long.Parse(value);
				
				// This constructor gives DateTime.Kind Unspecified, and ToLocalTime treats such a
				// value as UTC. A reset of 86400 is therefore 1970-01-02 00:00 UTC, shown in the
				// machine's local time zone.
				DateTime resetTime = new DateTime(1970, 1, 1, 0,0,0,0);
				
				resetTime = resetTime.AddSeconds(seconds);

				// reset_time_seconds keeps the raw epoch-seconds string, alongside the converted
				// reset_time below.
				context.AI("reset_time_seconds", value);
				
				// ToString uses the current culture's default format, so the reset_time text
				// varies with the machine's locale.
				context.AI("reset_time", resetTime.ToLocalTime().ToString() ); 
			}

			value = this.ResolveStringLiteral(path + "/limit", this.executor);
			
			isNull = value.Equals("null");
			if (isNull == false)
			{	
				context.AI("limit", value);
			}						
		}


		/// <summary>
		/// Declares only the resources input plus the five outputs that ReadResources and
		/// ExtractRateLimit actually set.
		/// </summary>
		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Retrieves all the lists a user is subscribed to.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='resources' desc='The resources you want to get the remaining rate limits for.' />");
			builder.Cn(ConnectionInputSchema);
			builder.Cn("<output name='api_request' desc='The api request the rate limit information returned goes with.'/>");
			builder.Cn("<output name='remaining_requests' desc='The number of remaining available api requests.'/>");
			builder.Cn("<output name='reset_time' desc='When your available api requests will reset.'/>");
			builder.Cn("<output name='reset_time_seconds' desc='The time in seconds since 1/1/1970 when your remaining api requests will be reset.'/>");
			builder.Cn("<output name='limit' desc='Your limit of total api requests per rate limit window.'/>");
						
			builder.Cn("</rsb:info>");

			string description = builder.ToString();

			return description; 

		}

		/// <summary>
		/// The executor is shared by FetchRateLimits, ReadResources and ExtractRateLimit, which
		/// rely on its current parsed state across calls.
		/// </summary>
		private CommandExecutor executor = new CommandExecutor();
	}

	/// <summary>
	/// Fetches one tweet through GET statuses/show/{id}.json and reads it as a single result.
	/// </summary>
	internal class ShowStatus :  TwitterOperationBase, CommandBase
	{

		public void Execute(OperationContext inputNode)
		{
			this.context = inputNode;

			ConnectionRegistry scope = new ConnectionRegistry(this.context.BP());

			try
			{
				this.FetchStatus(scope);
			}
			catch (Exception ex)
			{
				throw new ProtocolVersionException(StringUtil.bS(ex));
			}
			finally
			{
				if (!scope.g())
				{
					scope.Q();
				}
			}
		}

		/// <summary>
		/// Requires id, then sends trim_user and include_entities only when each equals "true"
		/// exactly.
		/// </summary>
		private void FetchStatus(ConnectionRegistry scope) 
		{
			RequireAttribute("id");

			InitializeAuthentication();

			// The id is read once and reused to build the path, for example statuses/show/99.json.
			string id = context.Gr("id");

			string url = "https://api.twitter.com/1.1/statuses/show/"+id+".json";

			ConnectionPropertySet parameters = new ConnectionPropertySet();

			string trimUser = context.Gr("trim_user");
			// Both flags are read before either check. include_entities is then compared by
			// calling Equals on the value itself.
			string includeEntities = context.Gr("include_entities");
			
			bool notTrue = !"true".Equals(trimUser);
			if (notTrue == false) 
			{
				parameters.l("trim_user", trimUser);
			}

			notTrue = !includeEntities.Equals("true");
			if (notTrue == false) 
			{
				parameters.l("include_entities", includeEntities);
			}
			
			SendRequest(scope, "GET", url, parameters);

			// The "/json" node holds a single status object, so no handler or paging is involved.
			ReadJsonResult(scope.h(), "/json");

		}

		public string BuildDescription()
		{
			StringBuilderList builder = new StringBuilderList();
			builder.Cn("<rsb:info desc='Shows a single status message.'>");
			builder.Cn(AuthInputSchema);
			builder.Cn("<input name='id' desc='The id of the status to retrieve.' required='true' />");
			builder.Cn(ConnectionInputSchema);
			builder.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
			builder.Cn("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			builder.Cn(StatusOutputs(
				""
				));
			builder.Cn(EntityOutputs(
				""
				));
			// User fields for this single status are described with the "from_user_" prefix.
			builder.Cn(UserOutputs(
				"from_user_"
				));
			builder.Cn("</rsb:info>");
			string description = builder.ToString();

			return description;
		}
	}
}
