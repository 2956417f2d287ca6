/*
 * Sets up shared per-call state for the Twitter connector operations and turns result rows into
 * output rows. InitializeRequest must run first: it stores the OperationContext, pulls the
 * connection, query and parameters from it, builds Request, normalizes flags, reads Limit and
 * restores paging markers from rows@next. CreateOperation maps an operation name to a command
 * object. ProcessRows then walks Results, writes each row's fields into Context, records the
 * next-page marker and stops at Limit. Subclasses share the protected fields, and Results is
 * filled by their response callbacks, as FacebookOAuthOperation's CollectResponse does.
 */
namespace TwitterConnector 
{ 
	using System;

internal class ConnectorOperation
{
	/// <summary>
	/// Sets the global state.
	/// </summary>
	protected internal void InitializeRequest(OperationContext nCallInfo, bool bCheckRequired)
	{
		// Context is stored first because the paging lookups further down read it through the
		// field rather than through the parameter.
		Context = nCallInfo;
		Capabilities = new TwitterAttributeBuilder();

		Connection = (ConnectionBase)nCallInfo.BD("connection");
		Query = (CommandTextInfo)nCallInfo.BD("query");
		Parameters = (ParameterList)nCallInfo.BD("parameters");

		Request = nCallInfo.Br();
		StringUtil.Hg(nCallInfo.BP(), Request, false);
		StringUtil.C(Request, ErrorPointers.MessagePointers, ErrorPointers.CodePointers, ErrorPointers.DuplicateCodePointers, ErrorPointers.UnavailableErrorValues, "EQUALS");
		ConnectionConfigurator.ConfigureConnection(nCallInfo, Request);
		
		Capabilities.SetSupportEnhancedSql(StringUtil.TF(Request.BH("SupportEnhancedSQL"), true));

		string tmp;
		// include_entities is forced to the literal "true" on Request only when the caller's
		// value, once lowercased, is true, t or 1. For example, T becomes t and matches, while yes
		// or 0 leave Request untouched. When StringUtil.Pl reports true for the value, the check
		// is skipped entirely.
		bool retry = StringUtil.Pl(nCallInfo.Gr("include_entities"));
		if (!retry)
		{
			tmp = nCallInfo.Gr("include_entities").ToLower();
			retry = !(tmp.Equals("true") || tmp.Equals("t") || tmp.Equals("1"));
			if (!retry)  //is tmp equal to any of the above values?  Then set it to true
			{
				Request.Az("include_entities", "true");
			}
		}

		// The same rule applies to include_retweets, so TRUE or 1 set it to true, while false
		// leaves Request as it stood.
		retry = StringUtil.Pl(nCallInfo.Gr("include_retweets"));
		if (!retry)
		{
			tmp = nCallInfo.Gr("include_retweets").ToLower();
			retry = !(tmp.Equals("true") || tmp.Equals("t") || tmp.Equals("1"));
			if (!retry)  //is tmp equal to any of the above values?  Then set it to true
			{
				Request.Az("include_retweets", "true");
			}
		}

		// Limit comes from int.Parse, so a non-numeric limit such as ten throws FormatException
		// here. Otherwise Limit stays 0, which ProcessRows treats as no cap.
		retry = StringUtil.Pl(nCallInfo.Gr("limit"));
		if (!retry)
		{
			Limit = int.Parse(nCallInfo.Gr("limit"));
		}
		else
		{
			Limit = 0;
		}

		OperationName = nCallInfo.Gr("operationname");
		
		// A nextpagetoken supplied directly is copied first, and a rows@next marker below
		// overwrites it, so the marker wins when both are present.
		retry = StringUtil.Pl(Context.Gr("nextpagetoken"));
		if (!retry)
		{
			Request.Az("nextpagetoken", Context.Gr("nextpagetoken"));
		}

		//rows@next for paging: nextpagetoken|resultsreturned
		retry = StringUtil.Pl(Context.Gr("rows@next"));
		if (!retry)
		{
			// Element 0 of the StringUtil.Tu result is the token and element 1 is the count of
			// results already returned. For a rows@next of abc|20, Request gets nextpagetoken abc
			// and resultsreturned 20. A marker that yields fewer than two elements fails at the
			// index.
			Request.Az("nextpagetoken", (StringUtil.Tu(Context.Gr("rows@next"), "|"))[0]);
			Request.Az("resultsreturned", (StringUtil.Tu(Context.Gr("rows@next"), "|"))[1]);
			
			//new pagination method using the max_id parameter
			Request.Az("paramnames#", "max_id");
			// The same token also goes out as the value of the max_id parameter.
			Request.Az("paramvalues#", (StringUtil.Tu(Context.Gr("rows@next"), "|"))[0]);
		}
		else
		{
			// Without a marker, resultsreturned starts at 0.
			Request.Az("resultsreturned", "0");
		}

		// Only callers passing bCheckRequired get the OperationName check; ResponseOperation
		// passes false and skips it.
		retry = (bCheckRequired && StringUtil.Pl(OperationName));

		if (retry)
		{
			throw TwitterErrors.Create("Core", "The OperationName must be specified.", new object[0]);
		}

	}
	
	/// <summary>
	/// Gets the operation for the specified name.
	/// </summary>
	public CommandBase CreateOperation(string operation)
	{

		// This stays null when StringUtil.Pl reports true for operation or when no name below
		// matches, so callers get a null result rather than an exception.
		CommandBase retObj = default(CommandBase);

		// Names are compared with string.Equals, which is ordinal and case-sensitive, so
		// twitterauth matches nothing.
		bool retry = !StringUtil.Pl(operation);
		if (!retry)
		{
		}
		else if (operation.Equals("twitterAuth"))
		{
			retObj = new AuthenticateProcedure();
		}
		else if (operation.Equals("twitterAccountSettings"))
		{
			retObj = new AccountSettingsOperation();
		}
		else if (operation.Equals("twitterDirectMessageDestroy"))
		{
			retObj = new DirectMessageDestroy();
		}
		else if (operation.Equals("twitterDirectMessageGet"))
		{
			retObj = new DirectMessageShow();
		}
		else if (operation.Equals("twitterDirectMessageList"))
		{
			retObj = new DirectMessagesReceived();
		}
		else if (operation.Equals("twitterDirectMessageSend"))
		{
			retObj = new DirectMessageSend();
		}
		else if (operation.Equals("twitterDirectMessageSent"))
		{
			retObj = new DirectMessagesSent();
		}
		else if (operation.Equals("twitterFavoritesCreate"))
		{
			retObj = new CreateFavoriteConnector();
		}
		else if (operation.Equals("twitterFavoritesDestroy"))
		{
			retObj = new DestroyFavoriteConnector();
		}
		else if (operation.Equals("twitterFavoritesGet"))
		{
			retObj = new ListFavoritesConnector();
		}
		else if (operation.Equals("twitterGeoSearch"))
		{
			retObj = new GeoSearchConnector();
		}
		else if (operation.Equals("twitterGetUserAuthorizationURL"))
		{
			retObj = new GetUserAuthorizationUrlConnector();
		}
		else if (operation.Equals("twitterListAll"))
		{
			retObj = new ListListsConnector();
		}
		else if (operation.Equals("twitterListMembers"))
		{
			retObj = new ListMembersConnector();
		}
		else if (operation.Equals("twitterListMemberships"))
		{
			retObj = new ListMembershipsConnector();
		}
		else if (operation.Equals("twitterListShow"))
		{
			retObj = new ShowListConnector();
		}
		else if (operation.Equals("twitterListStatuses"))
		{
			retObj = new ListStatuses();
		}
		else if (operation.Equals("twitterListSubscribers"))
		{
			retObj = new ListSubscribers();
		}
		else if (operation.Equals("twitterRateLimitStatus"))
		{
			retObj = new RateLimitStatus();
		}
		else if (operation.Equals("twitterSearch"))
		{
			retObj = new SearchTweets();
		}
		else if (operation.Equals("twitterStatusDelete"))
		{
			retObj = new DeleteStatus();
		}
		else if (operation.Equals("twitterStatusHomeTimeline"))
		{
			retObj = new HomeTimeline();
		}
		else if (operation.Equals("twitterStatusMentions"))
		{
			retObj = new MentionsTimeline();
		}
		else if (operation.Equals("twitterStatusRetweet"))
		{
			retObj = new Retweet();
		}
		else if (operation.Equals("twitterStatusRetweetsId"))
		{
			retObj = new StatusRetweets();
		}
		else if (operation.Equals("twitterStatusRetweetsOfMe"))
		{
			retObj = new RetweetsOfMe();
		}
		else if (operation.Equals("twitterStatusShow"))
		{
			retObj = new ShowStatus();
		}
		else if (operation.Equals("twitterStatusUpdate"))
		{
			retObj = new UpdateStatusOperation();
		}
		else if (operation.Equals("twitterStatusUserTimeline"))
		{
			retObj = new UserTimelineOperation();
		}
		else if (operation.Equals("twitterTrends"))
		{
			retObj = new TrendsOperation();
		}
		else if (operation.Equals("twitterTweet"))
		{
			retObj = new SimpleStatusUpdateOperation();
		}
		else if (operation.Equals("twitterUserFollow"))
		{
			retObj = new UserFollowOperation();
		}
		else if (operation.Equals("twitterUserFollowers"))
		{
			retObj = new UserFollowersOperation();
		}
		else if (operation.Equals("twitterUserFollowing"))
		{
			retObj = new UserFollowingOperation();
		}
		else if (operation.Equals("twitterUserLookup"))
		{
			retObj = new UserLookupOperation();
		}
		else if (operation.Equals("twitterUserSearch"))
		{
			retObj = new UserSearchOperation();
		}
		else if (operation.Equals("twitterUserShow"))
		{
			retObj = new UserShowOperation();
		}
		else if (operation.Equals("twitterUserUnfollow"))
		{
			retObj = new UserUnfollowOperation();
		}
		else if (operation.Equals("twitterAdGetEntity"))
		{
			retObj = new AccountListReader();
		}
		else if (operation.Equals("twitterAdGetDimensionStats"))
		{
			retObj = new AccountStatsReader();
		}
		else if (operation.Equals("twitterAdAvailableAudiences"))
		{
			retObj = new AvailableAudiencesOperation();
		}
		else if (operation.Equals("twitterAdInsights"))
		{
			retObj = new AudienceInsightsReader();
		}
		return retObj;
	}

	/// <summary>
	/// Fills the recordset.
	/// </summary>
	public void ProcessAll()
	{
		// Fresh ConnectionPropertySet and ColumnFilter instances are passed for column mapping and
		// supplemental fields; ProcessRows writes unmapped fields only when htColNames.T() returns
		// 0.
		this.ProcessRows(new ConnectionPropertySet(), new ColumnFilter<string>());
	}

	/// <summary>
	/// Adds a page of results to the recordset.
	/// </summary>
	public void ProcessRows(ConnectionPropertySet htColNames, ColumnFilter<string> supplementalFields)
	{

		// pageNum starts as the results-returned count carried in rows@next and grows by one per
		// emitted row, so it is a running row total across pages.
		int pageNum = 0;

		bool fetchAnotherPage = true;

		//outer loop conditions determine whether to fetch another page
		if (!StringUtil.Pl(Context.Gr("rows@next")))
		{
			pageNum = int.Parse((StringUtil.Tu(Context.Gr("rows@next"), "|"))[1]);
		}

		// A next-page marker is allowed only while this page would not reach Limit. With Limit 50,
		// 20 already returned and Results.v() of 30, the check is 50-20-30 = 0, so
		// fetchAnotherPage becomes false. A Limit of 0 or less always allows it.
		bool retry = (Limit <= 0 || ((Limit - pageNum - Results.v()) > 0));
		if (!retry)
		{
			fetchAnotherPage = false;
		}

		for (int res = 0; res < Results.v(); res++)
		{
			//loop through the page of results
			IInfoRow curRes = (IInfoRow)Results.K(res);

			//copies the current row's fields into the output row
			string[] resFields = CurrentRow.CD();
			for (int i = 0; i < resFields.Length; i++)
			{
				Context.AI(resFields[i], CurrentRow.BH(resFields[i]));
			}

			//pull response ID
			retry = StringUtil.Pl(curRes.BH("id"));
			if (!retry)
			{
				Context.AI("idlong", curRes.BH("id"));
			}

			resFields = curRes.CD();
			string curPageNum = curRes.Ao("nextpage", 0);

			// When the row carries a nextpage value and another page is allowed, rows@next becomes
			// value|count, for example tok|21 on the first row when pageNum was carried in as 20.
			retry = StringUtil.Pl(curPageNum);
			if (!retry)
			{
				retry = !fetchAnotherPage;
				if (!retry)
				{
					//set the marker for fetching the next page
					Context.AI("rows@next", (curPageNum + "|" + (pageNum + 1)));
				}
			}

			for (int i = 0; i < supplementalFields.c(); i++)
			{
				Context.AI(supplementalFields.h(i), Context.Gr(supplementalFields.h(i)));
			}

			for (int i = 0; i < resFields.Length; i++)
			{
				string curFieldName = resFields[i];

				// Fields listed in htColNames are written under the mapped column's W() name.
				// Fields not listed are written under their own name only when htColNames.T()
				// returns 0, and are otherwise dropped.
				retry = !htColNames.ContainsKey(curFieldName);
				if (!retry)
				{
					ColumnDefinition curCol = (ColumnDefinition)htColNames.E(curFieldName);
					string curValue = curRes.Ao(curFieldName, 0);

					// When curCol.S() returns 5 and the value is longer than ten characters, the
					// value passes through PathUtils.a with 0 and 10 before being written. Any
					// other S() result, a null value, or a value of ten characters or fewer is
					// written as it is.
					retry = curCol.S() != 5 || curValue == null || curValue.Length <= 10;
					if (!retry)
					{
						Context.Iw(curCol.W(), PathUtils.a(curValue, 0, 10), 0);
					}
					else
					{
						Context.Iw(curCol.W(), curValue, 0);
					}
				}
				else
				{
					retry = !(htColNames.T() == 0);
					if (!retry)
					{
						Context.Iw(curFieldName, curRes.Ao(curFieldName, 0), 0);
					}
				}
			}

			// nextpagetoken is set to this row's nextpage value on every row, whether or not
			// rows@next was updated.
			Context.AI("nextpagetoken", curPageNum);

			pageNum++;
			// Context.Bo() is called once per row, only after all of that row's fields are set.
			Context.Bo();

			// The loop stops once the running total reaches Limit: with 20 carried in and a Limit
			// of 25, five rows are emitted and the loop breaks.
			retry = Limit <= 0 || pageNum < Limit;
			if (!retry)
			{
				break;
			}
		}
	}

	//incoming memory table, results table
	protected internal ObjectList Results = new ObjectList();		//holds result set

	//internal variables
	protected internal OperationContext Context = null;
	
	//internal objects
	protected internal IInfoRow Request = null;
	protected internal IInfoRow CurrentRow;
	protected internal ConnectionBase Connection = null;
	protected internal TwitterAttributeBuilder Capabilities = null;
	
	//internal meta-data
	protected internal CommandTextInfo Query = null;
	protected internal ParameterList Parameters = null;
	
	/// <summary>
	/// OperationName is empty until InitializeRequest reads operationname; an empty name raises an
	/// error there only when the check is requested.
	/// </summary>
	protected internal string OperationName = "";
	
	/// <summary>
	/// Zero or a negative value means ProcessRows applies no row limit.
	/// </summary>
	protected internal int Limit = 0;
	
	protected internal static string[] FilterFieldNames = new string [] {"OpeningBalance", "OpeningDate", "ActiveStatus", "StartModifiedDate", "EndModifiedDate", "StartTxnDate", "EndTxnDate"};

	
	private ExcelDate sDoubleCacheLock = new ExcelDate();
}
}
