using System;

namespace App.Records {

	/// <summary>
	/// Searches activities and emits one row per entry of the reply's items array, flattening
	/// selected nested objects into joined keys.
	/// </summary>
	internal class ActivitySearch : ApiConnectorBase, ICommandHandler {

		/// <summary>
		/// Only query is required. Language and pageToken are appended only when given, while
		/// maxResults and orderBy are always sent, with defaults when absent.
		/// </summary>
		public void Run(ICommandContext pIncomingQuery) {
			// read the incoming query variables
			if (StringUtil.IsGuiSimulation())
				StringUtil.GuiSimulation(pIncomingQuery, null);
			this._incomingQuery = pIncomingQuery;			

			string strUrl = ApiConnectorBase.URL_PREFIX + @"activities";			

			// Required

			string strQuery = _incomingQuery.GetValue("query");
			// An empty query throws before any request is made.
			if (StringUtil.IsEmpty(strQuery)) 
				throw new DocsCommandException("Query parameter must be specified");

			// The query is the first parameter and so carries the '?'; every later parameter is
			// joined with '&'.
			strUrl = strUrl + @"?query=" + StringUtil.UrlEncode(strQuery);

			// Optional

			string strLanguage = _incomingQuery.GetValue("language");
			if (!StringUtil.IsEmpty(strLanguage))
				strUrl = strUrl + @"&language=" + StringUtil.UrlEncode(strLanguage);

			// Defaults to "10". The accepted range is 1 to 20 inclusive, so "0" or "21" throws.
			// The original text, not the parsed number, goes into the URL.
			string strMaxresults = StringUtil.Nvl(_incomingQuery.GetValue("maxresults"), "10");            
			if ((StringUtil.ParseInt(strMaxresults, 10) < 1) || (StringUtil.ParseInt(strMaxresults, 10) > 20))
				throw new DocsCommandException("MaxResults value must be in the range of 1 to 20");
			strUrl = strUrl + @"&maxResults=" + StringUtil.UrlEncode(strMaxresults);

			// Defaults to "recent". Anything other than recent or best throws, and the accepted
			// value is lowercased before it is appended.
			string strOrderby = StringUtil.Nvl(_incomingQuery.GetValue("orderby"), "recent");
			if (!StringUtil.IsEqual(strOrderby, "recent") && !StringUtil.IsEqual(strOrderby, "best"))
				throw new DocsCommandException("OrderBy parameter must be one of these values: recent, best");
			strUrl = strUrl + @"&orderBy=" + StringUtil.UrlEncode(strOrderby.ToLower());

			string strPageToken = _incomingQuery.GetValue("pagetoken");
			if (!StringUtil.IsEmpty(strPageToken))
				strUrl = strUrl + @"&pageToken=" + StringUtil.UrlEncode(strPageToken);

			// A GET with no body and no auth token; the reply text is the whole JSON document.
			string strReply = SendRequest(GoogleServiceBase.GetMethod, null, null, strUrl);

			// Create our DOM

			this._DOM = new JsonQueryClient();
			// Cached mode makes every later MoveToPath read from the reply string set below rather
			// than fetching anything again.
			this._DOM.SetCachedMode(true);
			this._DOM.SetOption("CacheContent=true");
			this._DOM.SetOption("ReturnRawString=false");
			this._DOM.SetCachedContent(strReply);

			// Opt. Retrieve the next page token

			string strJsonNextPageToken = GetJsonElementPath("/json/nextPageToken/");

			// The next-page token has just been read once from the root and is copied onto every
			// row below. The cursor is then moved into the items array, and the loops below
			// navigate relative to it.
			this._DOM.MoveToPath("/json/items");
			// With no items the loop does not run and no rows are pulsed.
			int NoOfResults = _DOM.ChildCount();

			// Array elements are addressed by 1-based "[i]" paths, while the child indexes used
			// inside the loops are 0-based.
			for (int i = 1; i <= NoOfResults; i++) {

				// Every move into a child is paired with a ".." afterwards, so the cursor is back
				// on this item before the next child is read. Dropping one ".." would make every
				// later relative path resolve from the wrong node.
				this._DOM.MoveToPath("./[" + i + "]");
				for (int j = 0; j < _DOM.ChildCount(); j++) {

					string strEntityName = _DOM.GetChildName(j);
					string strValue = _DOM.GetChildValue(j);
					// These four objects are expanded and every other property is stored under its
					// own name. A key is the parent name joined with the child name, so
					// actor.displayName becomes "actordisplayName".
					if (strEntityName.Equals("actor") || strEntityName.Equals("object") || strEntityName.Equals("provider") || strEntityName.Equals("access")) {

						this._DOM.MoveToPath("./" + strEntityName);
						for (int k = 0; k < _DOM.ChildCount(); k++) {

							string strEntityName2 = _DOM.GetChildName(k);
							string strValue2 = _DOM.GetChildValue(k);
							// A nested items array holds repeated entries. Each field of each
							// entry is stored with a trailing "#", so one row can carry several
							// values under the same key.
							if (strEntityName2.Equals("items")) {

								this._DOM.MoveToPath("./" + strEntityName2);
								for (int l = 1; l <= _DOM.ChildCount(); l++) {

									this._DOM.MoveToPath("./[" + l + "]");
									for (int m = 0; m < _DOM.ChildCount(); m++) {

										string strEntityName3 = _DOM.GetChildName(m);
										string strValue3 = _DOM.GetChildValue(m);
										// For example, object.items[1].id is stored as
										// "objectitemsid#".
										_incomingQuery.Put(strEntityName + strEntityName2 + strEntityName3 + "#", strValue3);

									}
									this._DOM.MoveToPath("..");

								}
								this._DOM.MoveToPath("..");

							}
							else if (strEntityName2.Equals("name") || strEntityName2.Equals("image") ||
								strEntityName2.Equals("actor") || strEntityName2.Equals("replies") ||
								strEntityName2.Equals("plusoners") || strEntityName2.Equals("resharers")) {

								// These sub-objects are expanded one more level. An image inside
								// them is expanded once more, so actor.image.url is stored as
								// "actorimageurl", without a "#" because these are single objects,
								// not arrays.
								this._DOM.MoveToPath("./" + strEntityName2);
								for (int l = 0; l < _DOM.ChildCount(); l++) {

									string strEntityName3 = _DOM.GetChildName(l);
									string strValue3 = _DOM.GetChildValue(l);
									// Only image is descended further; any other property of the
									// sub-object is stored directly under the three joined names.
									if (strEntityName3.Equals("image")) {

										this._DOM.MoveToPath("./" + strEntityName3);
										for (int m = 0; m < _DOM.ChildCount(); m++) {

											string strEntityName4 = _DOM.GetChildName(m);
											string strValue4 = _DOM.GetChildValue(m);
											_incomingQuery.Put(strEntityName + strEntityName2 + strEntityName3 + strEntityName4, strValue4);

										}
										this._DOM.MoveToPath("..");

									}
									else
										_incomingQuery.Put(strEntityName + strEntityName2 + strEntityName3, strValue3);

								}
								this._DOM.MoveToPath("..");

							}
							else if (strEntityName2.Equals("attachments")) {

								// Attachments form an array. Each attachment's image, fullImage
								// and embed objects are expanded, and every key ends with "#"
								// because there can be several attachments.
								this._DOM.MoveToPath("./" + strEntityName2);
								for (int l = 1; l <= _DOM.ChildCount(); l++) {

									this._DOM.MoveToPath("./[" + l + "]");
									for (int m = 0; m < _DOM.ChildCount(); m++) {

										string strEntityName3 = _DOM.GetChildName(m);
										string strValue3 = _DOM.GetChildValue(m);
										if (strEntityName3.Equals("image") || strEntityName3.Equals("fullImage")
													|| strEntityName3.Equals("embed")) {

											this._DOM.MoveToPath("./" + strEntityName3);
											for (int n = 0; n < _DOM.ChildCount(); n++) {

												string strEntityName4 = _DOM.GetChildName(n);
												string strValue4 = _DOM.GetChildValue(n);
												// For example, object.attachments[2].fullImage.url
												// is stored as "objectattachmentsfullImageurl#".
												_incomingQuery.Put(strEntityName + strEntityName2 + strEntityName3 + strEntityName4 + "#", strValue4);

											}
											this._DOM.MoveToPath("..");

										}
										else
											_incomingQuery.Put(strEntityName + strEntityName2 + strEntityName3 + "#", strValue3);

									}
									this._DOM.MoveToPath("..");

								}
								this._DOM.MoveToPath("..");

							}
							else
								_incomingQuery.Put(strEntityName + strEntityName2, strValue2);

						}
						// Returns from the expanded object to the item so that the next child
						// index refers to the item's own properties.
						this._DOM.MoveToPath("..");

					}
					else
						_incomingQuery.Put(strEntityName, strValue);

				}

				// Opt. Retrieve the next page token

				_incomingQuery.Put("nextpagetoken", strJsonNextPageToken);

				// Create result node

				_incomingQuery.Pulse("Activity " + i, null);
				// The row for this item has been pulsed. Moving back up to the items array lets
				// the next "./[i+1]" resolve from there.
				this._DOM.MoveToPath("..");

			}
		}

		/// <summary>
		/// Returns an empty description.
		/// </summary>
		public string GetDescription() {
			string strGuid = "";
			return strGuid;
		}

	}

	/// <summary>
	/// Lists the comments of one activity, emitting one row per comment with the actor and
	/// inReplyTo data flattened into joined keys.
	/// </summary>
	internal class CommentList : ApiConnectorBase, ICommandHandler {

		/// <summary>
		/// Requires activityid. The maxResults value defaults to "20" and must lie between 0 and
		/// 100, and sortOrder defaults to ascending.
		/// </summary>
		public void Run(ICommandContext pIncomingQuery) {
			// read the incoming query variables
			if (StringUtil.IsGuiSimulation())
				StringUtil.GuiSimulation(pIncomingQuery, null);
			this._incomingQuery = pIncomingQuery;

			string strUrl = ApiConnectorBase.URL_PREFIX + @"activities/";

			// Required

			string strActivityid = _incomingQuery.GetValue("activityid");
			if (StringUtil.IsEmpty(strActivityid))
				throw DocsErrorFactory.Create("PlusCommentListException", "The ActivityId parameter must be specified.", new object[0]);

			// The activity id is URL-encoded into the path. Because "?alt=json" already opens the
			// query string, every later parameter is joined with '&'.
			strUrl = strUrl + StringUtil.UrlEncode(strActivityid) + "/comments?alt=json";

			// Optional

			string strMaxresults = StringUtil.Nvl(_incomingQuery.GetValue("maxresults"), "20");
			// Both ends of the range are accepted, so "0" and "100" pass and "101" throws.
			if ((StringUtil.ParseInt(strMaxresults, 10) < 0) || (StringUtil.ParseInt(strMaxresults, 10) > 100))
				throw new DocsCommandException("MaxResults value must be in the range of 0 to 100");
			strUrl = strUrl + @"&maxResults=" + StringUtil.UrlEncode(strMaxresults);

			string strSortOrder = StringUtil.Nvl(_incomingQuery.GetValue("sortorder"), "ascending");
			// Only ascending or descending pass; the value is lowercased when appended.
			if(!StringUtil.IsEmpty(strSortOrder) && !StringUtil.IsEqual(strSortOrder, "ascending") && !StringUtil.IsEqual(strSortOrder, "descending"))
				throw DocsErrorFactory.Create("PlusCommentListException", "SortOrder must be one of these values: ascending or descending", new object[0]);
			strUrl = strUrl + @"&sortOrder=" + StringUtil.UrlEncode(strSortOrder.ToLower());

			string strPageToken = _incomingQuery.GetValue("pagetoken");
			if (!StringUtil.IsEmpty(strPageToken))
				strUrl = strUrl + @"&pageToken=" + StringUtil.UrlEncode(strPageToken);

			string strReply = "";
			try{
				strReply = SendRequest(GoogleServiceBase.GetMethod, null, null, strUrl);
			} catch(CommandException e) {
				if(!StringUtil.IsEmpty(strReply))
					throw new DocsCommandException(strReply);
				else
					HandleWebException(e);
			}

			// Create our DOM

			this._DOM = new JsonQueryClient();
			this._DOM.SetCachedMode(true);
			this._DOM.SetOption("CacheContent=true");
			this._DOM.SetOption("ReturnRawString=false");
			this._DOM.SetCachedContent(strReply);

			// Opt. Retrieve the next page token

			string strJsonNextPageToken = GetJsonElementPath("/json/nextPageToken/");

			this._DOM.MoveToPath("/json/items");
			int NoOfResults = _DOM.ChildCount();

			for (int i = 1; i <= NoOfResults; i++) {

				this._DOM.MoveToPath("./[" + i + "]");
				for (int j = 0; j < _DOM.ChildCount(); j++) {

					string strEntityName = _DOM.GetChildName(j);
					string strValue = _DOM.GetChildValue(j);
					// Actor is expanded one level, and its image one level more, so
					// actor.image.url becomes "actorimageurl". None of these keys get "#" because
					// each comment has one actor.
					if (strEntityName.Equals("actor")) {

						this._DOM.MoveToPath("./" + strEntityName);
						for (int k = 0; k < _DOM.ChildCount(); k++) {

							string strEntityName2 = _DOM.GetChildName(k);
							string strValue2 = _DOM.GetChildValue(k);
							if (strEntityName2.Equals("image")) {

								this._DOM.MoveToPath("./" + strEntityName2);
								for (int l = 0; l < _DOM.ChildCount(); l++) {

									string strEntityName3 = _DOM.GetChildName(l);
									string strValue3 = _DOM.GetChildValue(l);
									_incomingQuery.Put(strEntityName + strEntityName2 + strEntityName3, strValue3);

								}
								this._DOM.MoveToPath("..");

							}
							else
								_incomingQuery.Put(strEntityName + strEntityName2, strValue2);

						}
						this._DOM.MoveToPath("..");

					}
					else if (strEntityName.Equals("inReplyTo")) {

					// The inReplyTo value is walked as an array. Each field of each entry is
					// stored with a trailing "#", for example "inReplyToid#", so several parents
					// can share one row.
					this._DOM.MoveToPath("./" + strEntityName);
					for (int k = 1; k <= _DOM.ChildCount(); k++) {

						this._DOM.MoveToPath("./[" + k + "]");
						for (int l = 0; l < _DOM.ChildCount(); l++) {

							string strEntityName2 = _DOM.GetChildName(l);
							string strValue2 = _DOM.GetChildValue(l);
							_incomingQuery.Put(strEntityName + strEntityName2 + "#", strValue2);

						}
						this._DOM.MoveToPath("..");

					}
					this._DOM.MoveToPath("..");

					}
					else
						_incomingQuery.Put(strEntityName, strValue);

				}

				// Opt. Retrieve the next page token

				_incomingQuery.Put("nextpagetoken", strJsonNextPageToken);

				// Create result node

				_incomingQuery.Pulse("Comment " + i, null);
				// Back to the items array so that the next comment's "./[i+1]" resolves from
				// there.
				this._DOM.MoveToPath("..");

			}
		}

		/// <summary>
		/// Returns an empty description.
		/// </summary>
		public string GetDescription() {
			string strGuid = "";
			return strGuid;
		}

	}

	/// <summary>
	/// Fetches one person and emits a single row, flattening the name and image objects and the
	/// list-valued properties of the reply.
	/// </summary>
	internal class PersonGet : ApiConnectorBase, ICommandHandler {

		/// <summary>
		/// Requires userid. The id "me" also needs an OAuth authtoken, which is passed on to
		/// SendRequest.
		/// </summary>
		public void Run(ICommandContext pIncomingQuery) {
			// read the incoming query variables
			if (StringUtil.IsGuiSimulation())
				StringUtil.GuiSimulation(pIncomingQuery, null);
			this._incomingQuery = pIncomingQuery;

			string strUrl = ApiConnectorBase.URL_PREFIX + @"people/";

			// Required

			string strUserid = _incomingQuery.GetValue("userid");
			if (StringUtil.IsEmpty(strUserid))
				throw DocsErrorFactory.Create("PlusPeopleGetException", "The UserId parameter must be specified.", new object[0]);

			strUrl = strUrl + StringUtil.UrlEncode(strUserid);

			string strAuthToken = _incomingQuery.GetValue("authtoken");
			// The comparison is exact, so only the lowercase id "me" triggers the token check.
			if (strUserid.Equals("me") && StringUtil.IsEmpty(strAuthToken))
				throw DocsErrorFactory.Create("PlusPeopleGetException", "The OAuth authtoken must be specified if the user Id is 'me'.", new object[0]);

			string strReply = "";
			try{
				// The auth token, which may be empty for ids other than "me", is the third
				// SendRequest argument.
				strReply = SendRequest(GoogleServiceBase.GetMethod, null, strAuthToken, strUrl);
			} catch(CommandException e) {
				if(!StringUtil.IsEmpty(strReply))
					throw new DocsCommandException(strReply);
				else
					HandleWebException(e);
			}

			// Create our DOM

			this._DOM = new JsonQueryClient();
			this._DOM.SetCachedMode(true);
			this._DOM.SetOption("CacheContent=true");
			this._DOM.SetOption("ReturnRawString=false");
			this._DOM.SetCachedContent(strReply);
			// The reply is a single object, so its root properties are enumerated directly and
			// there is no items array.
			this._DOM.MoveToPath("/json/");

			int NoOfResults = _DOM.ChildCount();

			for (int i = 0; i < NoOfResults; i++) {

				string strEntityName = _DOM.GetChildName(i);
				string strValue = _DOM.GetChildValue(i);
				// Single objects: name.givenName is stored as "namegivenName" and image.url as
				// "imageurl".
				if (strEntityName.Equals("name") || strEntityName.Equals("image")) {

					this._DOM.MoveToPath("./" + strEntityName);
					for (int j = 0; j < _DOM.ChildCount(); j++) {

						string strEntityName2 = _DOM.GetChildName(j);
						string strValue2 = _DOM.GetChildValue(j);
						_incomingQuery.Put(strEntityName + strEntityName2, strValue2);

					}
					this._DOM.MoveToPath("..");

				} else if (strEntityName.Equals("emails") || strEntityName.Equals("urls") ||
					strEntityName.Equals("organizations") || strEntityName.Equals("placesLived")) {

					// These properties are arrays of objects. Each field of each entry gets a
					// trailing "#", for example "emailsvalue#", so several emails can live on one
					// row.
					this._DOM.MoveToPath("./" + strEntityName);
					for (int j = 1; j <= _DOM.ChildCount(); j++) {

						this._DOM.MoveToPath("./[" + j + "]");
						for (int k = 0; k < _DOM.ChildCount(); k++) {

							string strEntityName2 = _DOM.GetChildName(k);
							string strValue2 = _DOM.GetChildValue(k);
							_incomingQuery.Put(strEntityName + strEntityName2 + "#", strValue2);
							
						}
						this._DOM.MoveToPath("..");

					}
					this._DOM.MoveToPath("..");

				} else if (strEntityName.Equals("languagesSpoken")) {

					// The languagesSpoken value is an array of plain values. Its child names are
					// ignored and every value is put under the single key "languagesspoken#".
					this._DOM.MoveToPath("./" + strEntityName);
					for (int j = 0; j < _DOM.ChildCount(); j++) {

						string strValue2 = _DOM.GetChildValue(j);
						_incomingQuery.Put("languagesspoken#", strValue2);
							
					}
					this._DOM.MoveToPath("..");

				} else
					_incomingQuery.Put(strEntityName, strValue);

			}

			// Create result node

			_incomingQuery.Pulse("Get person " + strUserid, null);
		}

		/// <summary>
		/// Returns an empty description.
		/// </summary>
		public string GetDescription() {
			string strGuid = "";
			return strGuid;
		}
	}

	/// <summary>
	/// Searches people and applies the same flattening as PersonGet to each entry of the items
	/// array, pulsing one row per person with the next-page token attached.
	/// </summary>
	internal class PeopleSearch : ApiConnectorBase, ICommandHandler {

		public void Run(ICommandContext pIncomingQuery) {
			// read the incoming query variables
			if (StringUtil.IsGuiSimulation())
				StringUtil.GuiSimulation(pIncomingQuery, null);
			this._incomingQuery = pIncomingQuery;

			// The query is appended straight after "people/" as the first "?" parameter. The
			// language, maxResults and pageToken values follow the same rules as in
			// ActivitySearch, but no orderBy is sent.
			string strUrl = ApiConnectorBase.URL_PREFIX + @"people/";

			// Required

			string strQuery = _incomingQuery.GetValue("query");
			if (StringUtil.IsEmpty(strQuery)) 
				throw new DocsCommandException("Query parameter must be specified");

			strUrl = strUrl + @"?query=" + StringUtil.UrlEncode(strQuery);

			// Optional

			string strLanguage = _incomingQuery.GetValue("language");
			if (!StringUtil.IsEmpty(strLanguage))
				strUrl = strUrl + @"&language=" + StringUtil.UrlEncode(strLanguage);

			string strMaxresults = StringUtil.Nvl(_incomingQuery.GetValue("maxresults"), "10");            
			// The accepted range is 1 to 20 inclusive, with a default of "10".
			if ((StringUtil.ParseInt(strMaxresults, 10) < 1) || (StringUtil.ParseInt(strMaxresults, 10) > 20))
				throw new DocsCommandException("MaxResults value must be in the range of 1 to 20");
			strUrl = strUrl + @"&maxResults=" + StringUtil.UrlEncode(strMaxresults);

			string strPageToken = _incomingQuery.GetValue("pagetoken");
			if (!StringUtil.IsEmpty(strPageToken))
				strUrl = strUrl + @"&pageToken=" + StringUtil.UrlEncode(strPageToken);

			string strReply = SendRequest(GoogleServiceBase.GetMethod, null, null, strUrl);

			// Create our DOM

			this._DOM = new JsonQueryClient();
			this._DOM.SetCachedMode(true);
			this._DOM.SetOption("CacheContent=true");
			this._DOM.SetOption("ReturnRawString=false");
			this._DOM.SetCachedContent(strReply);

			// Opt. Retrieve the next page token

			string strJsonNextPageToken = GetJsonElementPath("/json/nextPageToken/");

			this._DOM.MoveToPath("/json/items");
			int NoOfResults = _DOM.ChildCount();

			for (int i = 1; i <= NoOfResults; i++) {

				// The 1-based "[i]" path selects this person. The nested loops below must leave
				// the cursor here again before the next property is read.
				this._DOM.MoveToPath("./[" + i + "]");
				for (int j = 0; j < _DOM.ChildCount(); j++) {

					string strEntityName = _DOM.GetChildName(j);
					string strValue = _DOM.GetChildValue(j);
					if (strEntityName.Equals("name") || strEntityName.Equals("image")) {

						this._DOM.MoveToPath("./" + strEntityName);
						for (int k = 0; k < _DOM.ChildCount(); k++) {

							string strEntityName2 = _DOM.GetChildName(k);
							string strValue2 = _DOM.GetChildValue(k);
							_incomingQuery.Put(strEntityName + strEntityName2, strValue2);

						}
						this._DOM.MoveToPath("..");

					} else if (strEntityName.Equals("emails") || strEntityName.Equals("urls") ||
						strEntityName.Equals("organizations") || strEntityName.Equals("placesLived")) {

						this._DOM.MoveToPath("./" + strEntityName);
						for (int k = 1; k <= _DOM.ChildCount(); k++) {

							this._DOM.MoveToPath("./[" + k + "]");
							for (int l = 0; l < _DOM.ChildCount(); l++) {

								string strEntityName2 = _DOM.GetChildName(l);
								string strValue2 = _DOM.GetChildValue(l);
								_incomingQuery.Put(strEntityName + strEntityName2 + "#", strValue2);
							
							}
							this._DOM.MoveToPath("..");

						}
						this._DOM.MoveToPath("..");

					} else if (strEntityName.Equals("languagesSpoken")) {

						this._DOM.MoveToPath("./" + strEntityName);
						for (int k = 0; k < _DOM.ChildCount(); k++) {

							string strValue2 = _DOM.GetChildValue(k);
							_incomingQuery.Put("languagesspoken#", strValue2);
							
						}
						this._DOM.MoveToPath("..");

					} else
						_incomingQuery.Put(strEntityName, strValue);

				}

				// Opt. Retrieve the next page token

				_incomingQuery.Put("nextpagetoken", strJsonNextPageToken);

				// Create result node

				_incomingQuery.Pulse("People " + i, null);
				// Back to the items array for the next person.
				this._DOM.MoveToPath("..");

			}
		}

		/// <summary>
		/// Returns an empty description.
		/// </summary>
		public string GetDescription() {
			string strGuid = "";
			return strGuid;
		}
	}

	/// <summary>
	/// Runs a URL-based search request and lets a JsonQueryRunner turn the JSON reply into rows. It
	/// receives a HandleResponse call per record, counts records, and publishes the URL of the next
	/// page in "rows@next".
	/// </summary>
	internal class CustomSearch : ICommandHandler, IResponseListener, IResponseHandler {

		/// <summary>
		/// The exchange that sends _oe; it is created in Run and disposed in Run's finally block.
		/// </summary>
		private HttpExchange _se;
		private global::HttpRequest _oe;
		/// <summary>
		/// Collects the response body so that GetResponse can read it as text after sending.
		/// </summary>
		private HttpSender _container;
		/// <summary>
		/// Parses the reply and calls back HandleResponse because this object is registered as its
		/// listener.
		/// </summary>
		private JsonQueryRunner _er;
		public static readonly string JsonMediaType = "application/json";
		/// <summary>
		/// Stays -1 unless a limit value is supplied.
		/// </summary>
		private long _resultsLimit = -1L;
		/// <summary>
		/// Counts HandleResponse calls in this run. It is added to _resultsSoFar to compute the
		/// start index of the next page.
		/// </summary>
		private int _iOffset = 0; // used for paging purposes
		/// <summary>
		/// The number of results already returned by earlier pages, taken from the resultsSoFar
		/// value.
		/// </summary>
		private long _resultsSoFar = 0;
		/// <summary>
		/// The current request URL. It is given cx and key in Run and rewritten with a new start
		/// value in HandleResponse.
		/// </summary>
		private string _request = "";
		/// <summary>
		/// Set when sending fails. Both HandleResponse and Run read it to switch to error handling.
		/// </summary>
		private bool _bSearchError = false;

		/// <summary>
		/// A failed send does not propagate. Instead the flag is set and the body text is returned
		/// anyway, so the error document can be parsed like a normal reply. _er must already exist
		/// because the catch block uses it.
		/// </summary>
		private string GetResponse() {
			try {
				_bSearchError = false;
				_se.Send();
			}
			catch (CommandException) {
				_bSearchError = true;
				_er.SetResponseListener(this);
			}
			string strResponse = _container.GetResponseText();
			return strResponse;
		}

		/// <summary>
		/// Called once per record. When the error flag is set, it throws a 500 carrying the
		/// record's message, or a generic text if there is none.
		/// </summary>
		public void HandleResponse(ICommandContext trackable) {
			_iOffset++;

			HttpRequest d = trackable.GetDataObject();

			if (_bSearchError == true && !StringUtil.IsEmpty(d.GetChildValue("message", 0)))
				throw new CommandException("500", trackable.GetDataObject().GetChildValue("message", 0));

			if (_bSearchError == true && StringUtil.IsEmpty(d.GetChildValue("message", 0)))
				throw new CommandException("500", "An Unspecified error has occured.");

			// After MaxResults records the next page's URL is built. For example, with
			// resultsSoFar 10 and MaxResults 10, the start parameter becomes 20 and "rows@next" is
			// set to the URL followed by "|20".
			if (_er.GetQuery().GetMaxResults() == _iOffset) {

				if (_request.Contains("start=")) {
					long iStart = long.Parse(GetQueryParameter(_request, "start"));
					_request = StringUtil.Replace(_request,
						"start=" + iStart, "start=" + (_resultsSoFar + _iOffset));
				}

				_request = SetParameter(_request, "start", "" + (_resultsSoFar + _iOffset));

				// The totalResults value is present only because GetMappedElementPath maps it. No
				// next page is offered once the count reaches totalResults or 100.
				if (!StringUtil.IsEmpty(trackable.GetDataObject().GetChildValue("totalResults", 0)) &&
					_iOffset + _resultsSoFar < long.Parse(trackable.GetDataObject().GetChildValue("totalResults", 0)) &&
					_iOffset + _resultsSoFar < 100
					)
					trackable.Put("rows@next", _request + "|" + (_iOffset + _resultsSoFar));

			}
			// Runs after every record, whether or not a next page was computed.
			trackable.AppendPath();
		}

		/// <summary>
		/// Needs url and requesttype values on the context, plus CustomSearchId and ApiKey in the
		/// data source definition.
		/// </summary>
		public void Run(ICommandContext pqr) {

			this._request = pqr.GetValue("url");

			string requestType;
			string webResponse;

			// A missing id or key stops the run with a 403 before any request is built.
			if (StringUtil.IsEmpty(pqr.GetDataSourceDefinition().GetValue("CustomSearchId")) || StringUtil.IsEmpty(pqr.GetDataSourceDefinition().GetValue("ApiKey")) )
				throw new CommandException("403", "You have not entered all the required fields in the connection string, please refer to documentation to see which fields are required.");

			// SetParameter replaces an existing cx or key value in the URL, or appends it if
			// absent.
			this._request = SetParameter(_request, "cx", pqr.GetDataSourceDefinition().GetValue("CustomSearchId"));
			this._request = SetParameter(_request, "key", pqr.GetDataSourceDefinition().GetValue("ApiKey"));

			try {
				_oe = new global::HttpRequest(pqr.GetDataSourceDefinition());

				_oe.SetAcceptHeaderValue(JsonMediaType);

				// This is the main difference between GWoogle Search API and the others, this API works with an URL
				_oe.SetAbsoluteUri(this._request);

				// create the container
				this._container = new HttpSender();

				// send the service request
				_se = new HttpExchange(_oe);

				// receive the web response
				_se.SetResponseDst(this._container);

				requestType = pqr.GetValue("requesttype");
				webResponse = "";

				// Created before GetResponse, because GetResponse's error branch registers the
				// listener on it.
				_er = new JsonQueryRunner(pqr);
				if (requestType.Equals("GET")) {

					// Both values are parsed with long.Parse, so non-numeric text throws a
					// FormatException.
					if(!StringUtil.IsEmpty(pqr.GetValue("limit")))
						_resultsLimit = long.Parse(pqr.GetValue("limit"));
					if (!StringUtil.IsEmpty(pqr.GetValue("resultsSoFar")))
						_resultsSoFar = long.Parse(pqr.GetValue("resultsSoFar"));

					webResponse = GetResponse();

					// A reply starting with '{' is wrapped in brackets so that the runner reads it
					// as a one-element array.
					if (!(StringUtil.IsEmpty(webResponse)) && webResponse.Trim()[0] == '{') {
						webResponse = "[" + webResponse + "]";
					}

					// For request types other than GET, webResponse stays empty and none of this
					// runner setup takes place.
					_er.SetResponseListener(this);
					_er.SetCreatePath(true);
					_er.SetSaveAttributes(false);
					_er.SetFormat("json");

					// Pairs the aggregatexpaths and aggregatenames rows by index, lowercasing both
					// sides.
					RowData em = new RowData();
					for (int i = 0; i < pqr.CountRows("aggregatexpaths"); i++)
						em.Add(pqr.GetRow("aggregatexpaths", i).ToLower(), pqr.GetRow("aggregatenames", i).ToLower());
					_er.SetElementMap(em);
				}

				// A missing content type passes; only a present, non-JSON type is rejected.
				string strContentType = _se.GetContentType();
				if (strContentType != null && !strContentType.Contains("json"))
					throw ExceptionFactory.Create("500", "Invalid JSON markup. Expected json, but instead found [{0}].", new object[] { strContentType });

				// After a failed send, only the error list is read, which makes HandleResponse
				// throw with its message.
				if (_bSearchError == true) {
					_er.ReadJson(webResponse, "/json/error/errors");
				} else {
					int iUploadCount = 1;
					// With isbyid set to "true", a single path is read. Otherwise xpaths1, xpaths2
					// and so on are read until the first empty one, so a gap ends the loop.
					if (StringUtil.IsEqual(pqr.GetValue("isbyid"), "true"))
						_er.ReadJson(webResponse, GetMappedElementPath(pqr, pqr.GetValue("xpathbyid")), pqr.GetValue("xpathbyid"), true);
					else {

						while (!StringUtil.IsEmpty(pqr.GetValue("XPaths" + iUploadCount))) {
							_er.ReadJson(webResponse, GetMappedElementPath(pqr, pqr.GetValue("xpaths" + iUploadCount)),
								pqr.GetValue("xpaths" + iUploadCount), true);
							iUploadCount++;
						}
					}


				}
			} finally { _se.Dispose(); }
		}

		/// <summary>
		/// Prefixes every elementmap:path row with pPath and pairs it with the elementmap:name row
		/// at the same index.
		/// </summary>
		private RowData GetMappedElementPath(ICommandContext pIncomingQuery, string pPath) {
			RowData emPath = new RowData();

			int i = 0;
			while (i < pIncomingQuery.CountRows("elementmap:path")) {
				emPath.Add(pPath + "/" + pIncomingQuery.GetRow("elementmap:path", i), pIncomingQuery.GetRow("elementmap:name", i));
				i++;
			}

			// A fixed entry that supplies the totalResults value HandleResponse uses to stop
			// paging.
			emPath.Add("/json/queries/nextPage/totalResults", "totalResults");

			return emPath;

		}


		/// <summary>
		/// Sets a URL query parameter without quoting the value.
		/// </summary>
		public static string SetParameter(string pInputUrl, string pArg, string Replacement) {
			return SetQueryParameter(pInputUrl, pArg, Replacement, 0);
		}

		//iNeedsQuotes determines what type of quoting the answer has around it 0 - No Quotes, 1 - single quotes, 2 - double quotes
		public static string SetQueryParameter(string pInputUrl, string pArg, string Replacement, int iNeedsQuotes) {

			// The iNeedsQuotes argument selects the quoting: 1 adds single quotes and 2 adds
			// double quotes, before the value is URL-encoded.
			if (iNeedsQuotes == 1)
				Replacement = "'" + Replacement + "'";

			if (iNeedsQuotes == 2)
				Replacement = '\"' + Replacement + '\"';

			// For example, for "s?a=1&start=5&b=2" with pArg "start" and "9", the value starts
			// after "start=" and ends at the next '&', giving "5". The text "start=5" is then
			// replaced with "start=9".
			if (pInputUrl.Contains(pArg + "=")) {

				int argValueStartPos = pInputUrl.IndexOf(pArg + "=") + pArg.Length + 1;
				int argValueEndPos = 0;

				for (int i = argValueStartPos; i < pInputUrl.Length; i++) {
					if (pInputUrl[i] == '&') {
						argValueEndPos = i;
						break;
					}
				}
				// With no '&' after the value, the value runs to the end of the URL.
				if (argValueEndPos == 0) {
					argValueEndPos = pInputUrl.Length;
				}

				string sourceArgValue = TextHelper.Substring(pInputUrl, argValueStartPos, argValueEndPos);

				pInputUrl = StringUtil.Replace(pInputUrl, pArg + "=" + sourceArgValue, pArg + "=" + StringUtil.UrlEncode(Replacement));

			}
			else {
				// An absent parameter is appended, with '&' if the URL already has a query string
				// and '?' if it does not.
				if (pInputUrl.Contains("?")) {
					pInputUrl = pInputUrl + "&" + pArg + "=" + StringUtil.UrlEncode(Replacement);
				}
				else {
					pInputUrl = pInputUrl + "?" + pArg + "=" + StringUtil.UrlEncode(Replacement);
				}
			}

			return pInputUrl;
		}

		/// <summary>
		/// Returns the value of pArg from the query string, for example "20" for "start" in
		/// "u?cx=a&amp;start=20". It returns an empty string when there is no '?' or no match.
		/// </summary>
		public static string GetQueryParameter(string pInputUrl, string pArg) {
			string GoogleVar = "";
			if (pInputUrl.Contains("?") == false)
				return "";

			string[] Params = StringUtil.Split(pInputUrl, "?");
			string[] Parts = StringUtil.Split(Params[1], "&");
			foreach (string part in Parts) {
				string[] Var = StringUtil.Split(part, "=");
				if (StringUtil.IsEqual(pArg, Var[0])) {
					GoogleVar = Var[1];
					break;
				}
			}
			return GoogleVar;
		}

		public string GetDescription() {
			string strDescription = "";
			return strDescription;
		}

		/// <summary>
		/// Listener callbacks that do nothing here; records arrive through HandleResponse instead.
		/// </summary>
		public void OnResult(HttpRequest pResult) { }

		public void OnBatch(IRowSink<HttpRequest> pBatch) { }

	}

	internal class WebSearch : GoogleServiceBase, ICommandHandler {

		// Tools Object
		private JsonQueryClient _DOM;


		/// <summary>
		/// Evaluate search request
		/// </summary>
		/// <param name="pIncomingQuery">Standard format used by all providers</param>
		public void Run(ICommandContext pIncomingQuery) {
			// read the incoming query variables
			if (StringUtil.IsGuiSimulation())
				StringUtil.GuiSimulation(pIncomingQuery, null);
			// Requires search. The results value must be large or small (default "LARGE") and
			// safesearch must be active, moderate or off (default "ACTIVE"). The referer, start
			// and apikey values are optional.
			this._incomingQuery = pIncomingQuery;

			global::HttpRequest webResponseReader = new global::HttpRequest(pIncomingQuery.GetDataSourceDefinition());

			// handle the referer as needed for API/keys
			string strReferer = _incomingQuery.GetValue("referer");
			// The referer header is set only for a non-empty value.
			if (strReferer != null && !strReferer.Equals(""))
				webResponseReader.SetReferer(strReferer);


			// Required Parameters
			string strSearch = _incomingQuery.GetValue("search");
			if (StringUtil.IsEmpty(strSearch))
				throw new DocsCommandException("Search parameter must be specified");

			// Optional

			string strResults = StringUtil.Nvl(_incomingQuery.GetValue("results"), "LARGE");
			if (!StringUtil.IsEqual(strResults, "large") && !StringUtil.IsEqual(strResults, "small"))
				throw new DocsCommandException("Results should be set to one of these values: small or large");

			TextBuffer2 intW = new TextBuffer2();

			// The fixed base URL already ends with '?', so v and q come first and every later
			// parameter is joined with '&'.
			intW.Append("http://ajax.googleapis.com/ajax/services/search/web?");

			intW.Append("v=1.0&q=" + StringUtil.UrlEncode(strSearch));
			// The results value is lowercased before it is sent.
			intW.Append("&rsz=" + strResults.ToLower());

			string strStart = _incomingQuery.GetValue("start");
			if (!StringUtil.IsEmpty(strStart))
				intW.Append("&start=" + StringUtil.UrlEncode(strStart));

			string strSafeSearch = StringUtil.Nvl(_incomingQuery.GetValue("safesearch"), "ACTIVE");
			if (!StringUtil.IsEqual(strSafeSearch, "active") && !StringUtil.IsEqual(strSafeSearch, "moderate") && !StringUtil.IsEqual(strSafeSearch, "off")) {
				throw new DocsCommandException("Safesearch should be set to one of these values: active, moderate or off");
			}
			intW.Append("&safe=" + strSafeSearch.ToLower());

			// refine the google url based on optional params
			string strAPIKey = _incomingQuery.GetValue("apikey");
			if (!StringUtil.IsEmpty(_incomingQuery.GetValue("apikey")))
				intW.Append("&key=" + StringUtil.UrlEncode(strAPIKey));

			// set the new value
			webResponseReader.SetAbsoluteUri(intW.ToString());

			HttpExchange sender = new HttpExchange(webResponseReader);

			// Sends a GET and returns the whole reply as text.
			string strRequestResponse = new HttpSender().SendRequest(sender, "GET");

			// Create our DOM

			this._DOM = new JsonQueryClient();
			this._DOM.SetCachedMode(true);
			this._DOM.SetOption("CacheContent=true");
			this._DOM.SetCachedContent(strRequestResponse);

			// Create a search result node -- this is returned as metadata from a search

			string strJsonEstimatedCountPath = GetJsonElementPath("/json/responseData/cursor/", "estimatedResultCount");
			// The cursor metadata is read once and copied onto every result row.
			string strJsonCurrentPageIndexPath = GetJsonElementPath("/json/responseData/cursor/", "currentPageIndex");
			string strJsonMoreResultsUrlPath = GetJsonElementPath("/json/responseData/cursor/", "moreResultsUrl");

			string strResultsPath = "/json/responseData/results";

			//Determine number of results
			int NoOfResults = 0;
			// When the results path is missing, the exception is ignored and NoOfResults stays 0,
			// so no rows are emitted.
			try {
				this._DOM.MoveToPath(strResultsPath);
				NoOfResults = _DOM.ChildCount();
			}
			catch (Exception) { }

			for (int i = 0; i < NoOfResults; i++) {

				// Turns the 0-based index into a 1-based path; i = 0 gives
				// "/json/responseData/results/[1]/".
				string strJsonResponsePath = strResultsPath + @"/[" + (i + 1) + @"]/";

				// make sure this is a resultClass:GwebSearch
				if (!GetJsonElementPath(strJsonResponsePath, "GsearchResultClass").ToLower().Equals("GwebSearch".ToLower()))
					continue;

				// Results of any other class have been skipped, but row names keep the original
				// position, so "SearchWeb result 3" can follow "SearchWeb result 1".
				string strJsonURLPath = GetJsonElementPath(strJsonResponsePath, "url");
				string strJsonTitleNoFormattingPath = GetJsonElementPath(strJsonResponsePath, "titleNoFormatting");

				// Create result node

				_incomingQuery.Put("unescapedurl", GetJsonElementPath(strJsonResponsePath, "unescapedUrl"));
				_incomingQuery.Put("url", strJsonURLPath);
				_incomingQuery.Put("visibleurl", GetJsonElementPath(strJsonResponsePath, "visibleUrl"));
				_incomingQuery.Put("cacheurl", GetJsonElementPath(strJsonResponsePath, "cacheUrl"));
				_incomingQuery.Put("title", GetJsonElementPath(strJsonResponsePath, "title"));
				_incomingQuery.Put("titlenoformatting", strJsonTitleNoFormattingPath);
				_incomingQuery.Put("content", GetJsonElementPath(strJsonResponsePath, "content"));

				// Add the metadata tags about the search
				_incomingQuery.Put("estimatedresultcount", strJsonEstimatedCountPath);
				_incomingQuery.Put("currentpageindex", strJsonCurrentPageIndexPath);
				_incomingQuery.Put("moreresultsurl", strJsonMoreResultsUrlPath);

				// The guid repeats the url value.
				_incomingQuery.Put("rss:guid", strJsonURLPath);

				// The row name carries the 1-based position, and the unformatted title is passed
				// along with it.
				_incomingQuery.Pulse("SearchWeb result " + (i + 1), strJsonTitleNoFormattingPath);
			}
		}

		// Return the content of a json path from the DOM as specified
		// by the path, without its quotes and with its unicode escapes decoded.
		private string GetJsonElementPath(string pPath, string pElem) {
			// Any failure in moving, reading or decoding leaves the result empty, or as far as it
			// had been processed, instead of throwing.
			String employee = "";

			try {
				// move to the path as specified by the xpath
				_DOM.MoveToPath(pPath + pElem);

				// grab the node
				employee = _DOM.GetCurrentNodeValue();

				// trim off the quotations
				if (employee.Length > 2) {
					// Only values longer than two characters lose their first and last character,
					// so a two-character value such as an empty quoted string is kept as is.
					employee = TextHelper.Substring(employee, 1, employee.Length - 1);
				}


				// properly formart the unicode chars -- this api provides poorly formatted unicode strings
				employee = fixUnicodeText(employee);

			}
			catch (Exception) { }
			return employee;
		}

		private string fixUnicodeText(string s) {
			TextBuffer2 sb = new TextBuffer2();
			// Omit extraneous characters
			for (int t = 0; t < s.Length; t++) {
				// The bounds checks make sure all four hex digits exist. For "%u0041x", t = 0
				// passes because 0 < 7 - 5, and the four digits combine to 0x41.
				if ((s[t] == '%' || s[t] == '\\') && t < (s.Length - 2) && s[t + 1] == 'u' && t < (s.Length - 5)) {
					int v1, v2, v3, v4;

					// Obtain the hex substrings
					v1 = DecodeHex(s[t + 2]);
					v2 = DecodeHex(s[t + 3]);
					v3 = DecodeHex(s[t + 4]);
					v4 = DecodeHex(s[t + 5]);

					// Verify that they're all valid hex characters
					if (!(v1 < 0 || v2 < 0 || v3 < 0 || v4 < 0)) {
						// Substitute the correct char
						sb.Append((char)((v1 << 12) | (v2 << 8) | (v3 << 4) | v4));
						// Together with the loop's own increment, this skips the whole
						// six-character escape. When a digit is invalid, only the '%' or '\' is
						// copied and the rest is scanned again as normal text.
						t += 5;
					}
					else
						sb.Append(s[t]);
				}
				else
					sb.Append(s[t]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Convert a hex Character into its int (0..15) equivalent, or
		/// -1 if it is not a hex-value.
		/// </summary>
		private int DecodeHex(char c) {
			// Maps one hex digit to its value, for example '7' to 7 and 'b' or 'B' to 11, and any
			// other character to -1.
			if (c >= '0' && c <= '9') {
				return c - '0';
			}
			else {
				if (c >= 'a' && c <= 'f') {
					return (c - 'a' + 10);
				}
				else {
					if (c >= 'A' && c <= 'F') {
						return (c - 'A' + 10);
					}
					else {
						return -1;
					}
				}
			}
		}
	}
}
