/*
 * Runs a Twitter table query. PY checks credentials and inputs and resolves the requested
 * operation into a concrete call, stored in crl. It then runs the query directly, opens a paged
 * stream, or runs a SELECT whose rows arrive through Pz. Request inputs build up in crk, so
 * operation resolution, column mapping and the id filters must run before the request is issued.
 * Stream state is saved in the state store under 'iterator', so later calls resume the same
 * stream, reading up to pageSize items each through j.
 */
using System;
using System.Collections.Generic;

namespace rto200H
{
	class JJh : JJr, TK, lm
	{
		private int pageSize;
		private EGN[] columns;
		protected internal dYT stream;
		private string followIds;
		private string trackTerms;
		private string languages;
		private string locations;
		private int timeout;
		protected internal EpF query;

		public void PY(drp context) {
			l(context, true);
			query = (EpF)context.AG("query");
			string token = JJp.h(this.C);
			string tokenSecret = JJp.w(this.C);
			bool appOnly = false;
			if (!oA.GK(this.C.BY("useapponlyauthentication")))
				appOnly = oA.PP(this.C.BY("useapponlyauthentication"), false);
			string operation = y("operationname");
			this.C.Q(y("constraintType"), operation);
			if (!(operation.Equals("twitterAuth") || operation.Equals("twitterGetUserAuthorizationURL")))
			{
				// Fails when user authentication lacks the token or the secret, or when app-only
				// authentication has no token; the two authorization-flow operations skip this
				// check.
				if ((oA.GK(token) || oA.GK(tokenSecret)) && !appOnly || oA.GK(token) && appOnly)
				{
					throw JNA.s(@"Operation", @"Authentication is required in all requests to Twitter. Please set the OAuth connection properties.");
				}
			}
			// When DevEnvironment is set, SearchTerms becomes required.
			if (!oA.GK(y("DevEnvironment")))
			{
				if (oA.GK(y("SearchTerms")))
				{
					throw JNA.s(@"500", @"SearchTerms must be specified.");
				}
			}
			crj = base.m.dT();
			if ((!oA.GK(base.m.Ak("pseudocolumns"))) && base.m.Ak("pseudocolumns").IndexOf('*') != -1)
			{
				JJp.c(crj, base.m);
			}
			// A query that query.t() reports as direct skips column resolution and filtering.
			if (query.t())
			{
				ExecuteDirect(operation);
				return;
			}
			EpD statement = query.m();
			ErC tableInfo = statement.JH();
			columns = hu.y(this.C, tableInfo.i(), tableInfo.K(), tableInfo.E());
			// May set crl to a more specific call and add inputs to crk; returns an empty string
			// for streaming.
			operation = this.ResolveOperation(context, token, tokenSecret, operation);
			if (isStreaming)
			{
				OpenStream();
				return;
			}
			// The id filters and the limit shape crk and crm, so they must come before
			// ExecuteSelect sends the request.
			queryType = query.j();
			ApplyIdFilters(operation);
			ApplyLimit();
			ExecuteSelect();
		}
		
		private void OpenStream()
		{
			// A timeout of zero or less means no timeout; a positive one forces a page size of 1,
			// so each call returns after one item.
			timeout = oA.b(crk.IB("streamtimeout"), 0);
			pageSize = oA.b(crk.IB("streampagesize"), 50);
			followIds = oA.Pw(y("Follow"), null);
			trackTerms = oA.Pw(y("Track"), null);
			languages = oA.Pw(y("Language"), null);
			locations = oA.Pw(y("Locations"), null);
			MapColumns(new dBT<string>(), new dBA());
			crk.uq("timeout", "0");
			crk.uq("streamtype", "public");
			if (timeout <= 0)
			{
				timeout = 0;
			}
			else
			{
				crk.uq("streampagesize", "1");
				pageSize = 1;
			}
			try
			{
				Fm stateStore = (Fm)base.m.AG("statestore");
				ENJ state = (ENJ)(object)stateStore.TO("iterator");
				// A resumed stream with no rows@next input reads nothing this call.
				if ((state != null) && oA.GK(crk.IB("rows@next")))
				{
					return;
				}
				if (state != null)
				{
					// Resumes the saved stream and reads the next page only if it still has items.
					if (state.P.dk())
					{
						stream = state.P;
						j();
					}
				}
				else
				{
					base.H.m(true);
					// Builds filters in stream mode and passes each one as a paired
					// parameter:name#/parameter:value# input.
					dBA parameters = base.H.f(query.m(), new Tp(columns));
					dBm keys = parameters.U();
					while (keys.kF())
					{
						string name = (string)keys.kR();
						string value = (string)parameters.m(name);
						crk.uq("parameter:name#", name);
						crk.uq("parameter:value#", value);
					}
					int limit = query.w().o();
					if (limit > 0)
					{
						crk.uq("limit", string.Concat(limit));
					}
					crk.uq("streamtimeout", string.Concat(timeout));
					crk.uq("usehttpkeepalive", "false");
					stream = base.m.uR(new JJA(), crk);
					stream.Iq(timeout);
					stream.Ik(1);
					state = new ENJ();
					state.P = stream;
					// Saved before the first read so later calls find the open stream.
					stateStore.BL("iterator", state);
					j();
				}
			}
			catch (Kr error)
			{
				// A timeout ends the stream without an error: it is closed and dropped; any other
				// error propagates.
				if (oA.ah(error).ToLower().Contains(@"timeout"))
				{
					if (stream != null)
						stream.dH();
					stream = null;
				}
				else
				{
					throw error;
				}
			}
		}

		private string ResolveOperation(drp context, string token, string tokenSecret, string operation)
		{
			// Earlier branches win: for the home timeline, an id selects the single-status call
			// before any user, list or search inputs are considered.
			if (operation.Equals("twitterStatusStreaming"))
			{
				isStreaming = true;
				return "";
			}
			else if (operation.Equals("twitterStatusHomeTimeline"))
			{
				isHomeTimeline = true;
				if (!oA.GK(y("id")))
				{
					crl = "twitterStatusShow";
				}
				else if (!(oA.GK(y("user_id")) && oA.GK(y("screen_name"))))
				{
					crl = "twitterStatusUserTimeline";
				}
				else if (!oA.GK(y("from_user_screen_name")))
				{
					crk.uq("screen_name", y("from_user_screen_name"));
					crl = "twitterStatusUserTimeline";
				}
				else if (!oA.GK(y("from_user_id")))
				{
					crk.uq("user_id", y("from_user_id"));
					crl = "twitterStatusUserTimeline";
				}
				else if (!(oA.GK(y("list_id")) && (oA.GK(y("slug")) || (oA.GK(y("owner_user_id")) && oA.GK(y("owner_screen_name"))))))
				{
					crl = "twitterListStatuses";
				}
				else if (!oA.GK(y("searchterms")))
				{
					crl = "twitterSearch";
				}
				else if (!oA.GK(JJp.g(this.C)))
				{
					crk.uq("searchterms", JJp.g(this.C));
					crl = "twitterSearch";
				}
				else if (oA.GK(token) || oA.GK(tokenSecret))
				{
					throw JNA.s(@"Operation", @"You must specify the SearchTerms, User, or List fields to retrieve Tweets with application-only authentication.");
				}
			}
			else if (operation.Equals("twitterStatusUpdate"))
			{
				if (!oA.GK(y("id")))
				{
					crl = "twitterStatusRetweet";
				}
				else if (!oA.GK(y("retweetid")))
				{
					crk.uq("id", y("retweetid"));
					crl = "twitterStatusRetweet";
				}
			}
			else if (operation.Equals("twitterDirectMessageSent") || operation.Equals("twitterDirectMessageList"))
			{
				if (!oA.GK(y("id")))
				{
					crl = "twitterDirectMessageGet";
				}
			}
			else if (operation.Equals("twitterStatusRetweetsOfMe"))
			{
				if (!oA.GK(y("id")))
				{
					crl = "twitterStatusRetweetsId";
				}
			}
			else if (operation.Equals("twitterUserLookup"))
			{
				// With no user, id or search input, looks up the screen name 'twitter'.
				if (oA.GK(y("user_id")) && oA.GK(y("screen_name")) && oA.GK(y("id")) && oA.GK(y("searchterms")))
				{
					crk.uq("screen_name", "twitter");
				}
				else if (!oA.GK(y("id")))
				{
					crk.uq("user_id", y("id"));
				}
				else if (!oA.GK(y("searchterms")))
				{
					crl = "twitterUserSearch";
				}
				else if (!oA.GK(JJp.g(this.C)))
				{
					crk.uq("searchterms", JJp.g(this.C));
					crl = "twitterUserSearch";
				}
			}
			else if (operation.Equals("twitterListAll"))
			{
				if (!(oA.GK(y("id")) && (oA.GK(y("slug")) || (oA.GK(y("owner_user_id")) && oA.GK(y("owner_screen_name"))))))
				{
					crl = "twitterListShow";
				}
				else if (!(oA.GK(y("member_id")) && oA.GK(y("member_screen_name"))))
				{
					crl = "twitterListMemberships";
				}
				else if ((oA.GK(y("subscriber_id")) && oA.GK(y("subscriber_screen_name")))
					&& (oA.GK(token) || oA.GK(tokenSecret)))
				{
					throw JNA.s(@"Operation", @"You must specify the Subscriber, Member, Owner, or ListId fields to retrieve Lists with application-only authentication.");
				}
			}
			else if (operation.Equals("twitterUserFollowers") || operation.Equals("twitterUserFollowing") || operation.Equals("twitterUserFollow"))
			{
				if (!oA.GK(y("Following_User_Id")))
				{
					crk.uq("user_id", y("Following_User_Id"));
				}
				else if (!oA.GK(y("Followers_Of_User_Id")))
				{
					crk.uq("user_id", y("Followers_Of_User_Id"));
				}
				else if (!oA.GK(y("Following_Screen_Name")))
				{
					crk.uq("screen_name", y("Following_Screen_Name"));
				}
				else if (!oA.GK(y("Followers_Of_Screen_Name")))
				{
					crk.uq("screen_name", y("Followers_Of_Screen_Name"));
				}
				else if (oA.GK(token) || oA.GK(tokenSecret))
				{
					throw JNA.s(@"Operation", @"Either a screen name or user Id must be specified to call this operation with app-only authentication.");
				}
			}
			else if (operation.Equals("twitterUserUnfollow"))
			{
				if (!oA.GK(y("id")))
				{
					crk.uq("user_id", y("id"));
				}
			}
			// These tables need user authentication; a missing token or secret fails even when
			// app-only is on.
			if (operation.Equals("twitterStatusMentions") || operation.Equals("twitterFavoritesGet") || operation.Equals("twitterDirectMessageSent") || operation.Equals("twitterDirectMessageList") || operation.Equals("twitterStatusRetweetsOfMe"))
			{
				if (oA.GK(token) || oA.GK(tokenSecret))
				{
					throw JNA.s(@"Operation", @"You must use user authentication to interact with this table.");
				}
			}
			if (operation.Equals("twitterFavoritesGet"))
			{
				if (!oA.GK(y("id")))
				{
					operation = "twitterStatusShow";
				}
			}
			// Without a list_id input, a fixed list id is supplied.
			if ((operation.Equals("twitterListMembers") || operation.Equals("twitterListSubscribers")) && oA.GK(y("list_id")))
			{
				crk.uq("list_id", "2031945");
			}
			return operation;
		}
		
		protected internal virtual void ExecuteDirect(string operation)
		{
			// UploadMedia goes through its own JKE operation; every other operation clears earlier
			// rows, blanks user and password, and runs crl.
			if (!operation.Equals(@"UploadMedia"))
			{
				P.Clear();
				crk.uq("user", "");
				crk.uq("password", "");
				((drr)(object)base.m).FA(p(crl), crk, this, base.m.dT());
				x();
			}
			else
			{
				base.m.TG(new JKE(), crk);
			}
		}
		
		private void ExecuteSelect()
		{
			dBT<string> reflectedColumns = new dBT<string>();
			dBA columnMap = new dBA();
			dYB settings = base.m.dT();
			settings.uq("query:table", query.m().r());
			settings.uq("sysresults", "TRUE");
			settings.uq("connectionobject", this.C.BY("connectionobject"));
			MapColumns(reflectedColumns, columnMap);
			crk.uq("aggregateformat", "XML");
			P.Clear();
			crk.uq("user", "");
			crk.uq("password", "");
			crk.uq("ispremiumtwitter", this.C.BY("ispremiumtwitter"));
			((drr)(object)base.m).FA(p(crl), crk, this, base.m.dT());
			t(columnMap, reflectedColumns);
		}
		
		/// <summary>
		/// Registers each column's XPath as an aggregate or element mapping and collects output
		/// names, reflected columns and metric names. The metric names form a comma-joined list, so
		/// metric columns A then B give 'A,B'.
		/// </summary>
		private void MapColumns(dBT<string> reflectedColumns, dBA columnMap)
		{
			dGS metrics = new dGS();
			int index = 0;
			while (index < columns.Length)
			{
				string xpath = columns[index].JR("other:relativexpath");
				if (!oA.GK(xpath))
				{
					if (oA.PP(columns[index].JR("other:isaggregate"), false))
					{
						crk.uq("aggregatexpaths#", xpath);
						crk.uq("aggregatenames#", columns[index].w());
					}
					else
					{
						crk.uq("elementmapxpaths#", xpath);
						crk.uq("elementmapnames#", columns[index].w());
					}
				}
				string outputName = columns[index].w();
				if (!oA.GK(columns[index].JR("other:outputname")))
				{
					outputName = columns[index].JR("other:outputname");
				}
				bool isPseudoColumn = oA.PP(columns[index].JR("IsPseudoColumn"), false);
				if (!isPseudoColumn)
				{
					// The column map is filled only when DevEnvironment is empty and the column is
					// not a pseudo column.
					if (oA.GK(y("DevEnvironment")))
					{
						columnMap.x(outputName.ToLower(), columns[index]);
					}
				}
				if ((!oA.GK(columns[index].JR("other:reflectvalue"))) && oA.PP(columns[index].JR("other:reflectvalue"), false))
				{
					reflectedColumns.Add(columns[index].w());
				}
				if (oA.PP(columns[index].JR("other:metric"), false))
				{
					metrics.In(((metrics.p() == 0) ? outputName : ("," + outputName)));
				}
				// A column default goes into crk only when one exists and the input is not already
				// set.
				if (!(oA.GK(columns[index].JR("other:default")) || !oA.GK(crk.IB(outputName))))
				{
					crk.uq(outputName, columns[index].JR("other:default"));
				}
				index++;
			}
			crk.uq("metrics", metrics.ToString());
		}
		
		/// <summary>
		/// Applies only when base.H handled the whole filter and the query type is 1. Unless
		/// enhanced SQL still has a WHERE clause to run, crm is capped at the query limit: crm 100
		/// with limit 20 gives 20, and crm 0 gives the limit. Otherwise crm is reset to 0.
		/// </summary>
		private void ApplyLimit()
		{
			if (base.H.f())
			{
				if (query.j() == (ErA)1)
				{
					if (!(this.C.FO("supportenhancedsql", true) && (query.w().Jn() != null)))
					{
						if ((crm > 0) && (query.w().o() < crm))
							crm = query.w().o();
						if (crm <= 0)
							crm = query.w().o();
					}
				}
			}
			else
			{
				crm = 0;
			}
		}
		
		private void ApplyIdFilters(string operation)
		{
			dBA parameters = base.H.f(query.m(), new Tp(columns));
			dBm keys = parameters.U();
			while (keys.kF())
			{
				string key = (string)keys.kR();
				string value = (string)parameters.m(key);
				// Keys look like id[>=]: the text before '[' is the column and the bracketed text
				// the operator; > and >= set min_id, < and <= set max_id.
				string column = dGq.s(key, 0, key.IndexOf('['));
				string comparison = dGq.s(key, key.IndexOf('[') + 1, key.IndexOf(']'));
				if (column.Equals("id"))
				{
					if (comparison.Equals(">") || comparison.Equals(">="))
					{
						crk.uq("min_id", value);
					}
					else if (comparison.Equals("<") || comparison.Equals("<="))
					{
						crk.uq("max_id", value);
					}
					crk.uq(operation, value);
				}
			}
			crk.uq("accountId", oA.Pw(y("accountId"), crk.IB("accountId")));
		}
		
		public void Pz(dYB row)
		{
			string fullText;
			if (isHomeTimeline)
			{
				// For a retweet, keeps full_text up to and including its first ':' and appends the
				// retweeted full text: 'RT @a: cut' becomes 'RT @a: ' plus the full original. With
				// no ':', only a space and the retweeted text remain.
				if (!oA.GK(row.IB("retweeted_status_full_text")))
				{
					fullText = row.IB("full_text");
					fullText = dGq.s(fullText, 0, fullText.IndexOf(":") + 1) + " " + row.IB("retweeted_status_full_text");
					row.uq("full_text", fullText);
				}
			}
			// For query types 4, 6 and 3, each row reports '1' in @affectedrows.
			if (((queryType == (ErA)4) || (queryType == (ErA)6)) || (queryType == (ErA)3))
			{
				base.m.TS("@affectedrows", "1");
				base.m.du();
			}
			P.Add(row);
		}
		
		public void j()
		{
			// Reads up to pageSize items, giving each the stream filters and a rows@next value
			// built from two oA.f() results joined by '|'.
			for (int count = 0; stream.dk() && count < pageSize; count++)
			{
				stream.de().uq("rows@next", oA.f() + "|" + oA.f());
				stream.de().uq("track", trackTerms);
				stream.de().uq("follow", followIds);
				stream.de().uq("language", languages);
				stream.de().uq("locations", locations);
				stream.IA(base.m);
			}
		}
		
		public string PG()
		{
			string info = "";
			return info;
		}

		bool isStreaming = false;
		bool isHomeTimeline = false;
		ErA queryType = (ErA)29;
	}
}
