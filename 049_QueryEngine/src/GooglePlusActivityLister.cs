/*
 * Lists the public activities of one Google+ user and flattens each one into name/value pairs on
 * the request context, with one HT call per activity. LoadActivityList checks the user id and,
 * when the id is "me", requires an auth token. It builds the query string from maxresults and an
 * optional page token, then sends a GET. It reads the response's nextPageToken first through
 * ConvertDate. Each element of items is then flattened with the same key scheme that
 * GooglePlusActivityGetter uses, and the token is attached to every activity.
 */
namespace QueryEngine
{
	using System;

	internal class GooglePlusActivityLister : QueryEngine.GooglePlusClient, QueryEngine.ICommand
	{
		public void LoadActivityList(QueryEngine.RequestContext2 e)
		{
			if (QueryEngine.StringUtil.a())
			{
				QueryEngine.StringUtil.mZ(e, null);
			}

			this.settings = e;

			string url = QueryEngine.GooglePlusClient.BaseUrl + "people/";
			string userId = e.Qz("userid");

			if (QueryEngine.StringUtil.yv(userId))
			{
				throw GoogleErrorMessages.CreateError("PlusActivityListException", "The UserId parameter must be specified.", new object[0]);
			}

			// The query string opens with ?alt=json, so each later parameter is appended with "&".
			url = url + QueryEngine.StringUtil.yf(userId) + "/activities/public?alt=json";
			string authToken = e.Qz("authtoken");

			// Equals is case-sensitive, so only the exact id "me" requires the token; authToken is
			// still forwarded to SendRequest for every id.
			if (userId.Equals("me") && QueryEngine.StringUtil.yv(authToken))
			{
				throw GoogleErrorMessages.CreateError("PlusActivityListException", "The OAuth authtoken must be specified if the user Id is 'me'.", new object[0]);
			}

			// "20" is the second argument to Qs; its result feeds both the bound check and the
			// maxResults parameter.
			string maxResults = QueryEngine.StringUtil.Qs(e.Qz("maxresults"), "20");

			// Rejects Qj results above 100, so 150 fails and 100 passes; the error is a plain
			// TimeParseException, not a localized one.
			if (QueryEngine.StringUtil.Qj(maxResults, 10) > 100)
			{
				throw new QueryEngine.TimeParseException("MaxResults value must be in the range of 0 to 100");
			}

			url = url + "&maxResults=" + QueryEngine.StringUtil.yf(maxResults);
			string pageToken = e.Qz("pagetoken");

			// The pageToken parameter is appended only when yv does not flag the value.
			if (!QueryEngine.StringUtil.yv(pageToken))
			{
				url = url + "&pageToken=" + QueryEngine.StringUtil.yf(pageToken);
			}

			string response = "";

			try
			{
				response = this.SendRequest(QueryEngine.GoogleServiceClient.GetVerb, null, authToken, url);
			}
			catch (QueryEngine.SinkException arg)
			{
				if (!QueryEngine.StringUtil.yv(response))
				{
					throw new QueryEngine.TimeParseException(response);
				}

				// HandleError throws on every path, so control reaches the parsing below only
				// after a successful request.
				this.HandleError(arg);
			}

			this.jsonReader = new QueryEngine.TextRequestChannel();
			this.jsonReader.i(true);
			this.jsonReader.h("CacheContent=true");
			this.jsonReader.h("ReturnRawString=false");
			this.jsonReader.SendText(response);
			// Read before descending into items, because ConvertDate calls f with this absolute
			// path; if that call throws, the token is "".
			string nextPageToken = this.ConvertDate("/json/nextPageToken/");
			this.jsonReader.f("/json/items");
			// length fixes the outer loop; with no items, HT is never called and nextpagetoken is
			// never set.
			int length = this.jsonReader.R();

			for (int activity = 1; activity <= length; activity++)
			{
				// Elements are addressed one-based, "./[1]" through "./[length]".
				this.jsonReader.f("./[" + activity + "]");

				for (int property = 0; property < this.jsonReader.R(); property++)
				{
					string name = this.jsonReader.n(property);
					string value = this.jsonReader.v(property);

					// Same four expanded objects and key shapes as the single-activity getter, for
					// example "objectattachmentsimageurl#".
					if (name.Equals("actor") || name.Equals("object") || name.Equals("provider") || name.Equals("access"))
					{
						this.jsonReader.f("./" + name);

						for (int child = 0; child < this.jsonReader.R(); child++)
						{
							string childName = this.jsonReader.n(child);
							string childValue = this.jsonReader.v(child);

							if (childName.Equals("items"))
							{
								this.jsonReader.f("./" + childName);

								for (int item = 1; item <= this.jsonReader.R(); item++)
								{
									this.jsonReader.f("./[" + item + "]");

									for (int field = 0; field < this.jsonReader.R(); field++)
									{
										string fieldName = this.jsonReader.n(field);
										string fieldValue = this.jsonReader.v(field);
										e.HA(name + childName + fieldName + "#", fieldValue);
									}

									this.jsonReader.f("..");
								}

								this.jsonReader.f("..");
							}
							else if (childName.Equals("name") || childName.Equals("image") || childName.Equals("actor") || childName.Equals("replies") || childName.Equals("plusoners") || childName.Equals("resharers"))
							{
								this.jsonReader.f("./" + childName);

								for (int field = 0; field < this.jsonReader.R(); field++)
								{
									string fieldName = this.jsonReader.n(field);
									string fieldValue = this.jsonReader.v(field);

									if (fieldName.Equals("image"))
									{
										this.jsonReader.f("./" + fieldName);

										for (int sub = 0; sub < this.jsonReader.R(); sub++)
										{
											string subName = this.jsonReader.n(sub);
											string subValue = this.jsonReader.v(sub);
											e.HA(name + childName + fieldName + subName, subValue);
										}

										this.jsonReader.f("..");
									}
									else
									{
										e.HA(name + childName + fieldName, fieldValue);
									}
								}

								this.jsonReader.f("..");
							}
							else if (childName.Equals("attachments"))
							{
								this.jsonReader.f("./" + childName);

								for (int item = 1; item <= this.jsonReader.R(); item++)
								{
									this.jsonReader.f("./[" + item + "]");

									for (int field = 0; field < this.jsonReader.R(); field++)
									{
										string fieldName = this.jsonReader.n(field);
										string fieldValue = this.jsonReader.v(field);

										if (fieldName.Equals("image") || fieldName.Equals("fullImage") || fieldName.Equals("embed"))
										{
											this.jsonReader.f("./" + fieldName);

											for (int sub = 0; sub < this.jsonReader.R(); sub++)
											{
												string subName = this.jsonReader.n(sub);
												string subValue = this.jsonReader.v(sub);
												string[] array = new string[5];
												array[0] = name;
												array[1] = childName;
												array[2] = fieldName;
												array[3] = subName;
												array[4] = "#";
												e.HA(string.Concat(array), subValue);
											}

											this.jsonReader.f("..");
										}
										else
										{
											e.HA(name + childName + fieldName + "#", fieldValue);
										}
									}

									this.jsonReader.f("..");
								}

								this.jsonReader.f("..");
							}
							else
							{
								e.HA(name + childName, childValue);
							}
						}

						this.jsonReader.f("..");
					}
					else
					{
						e.HA(name, value);
					}
				}

				// The same token goes on every activity, so each row of a page carries the token
				// for the next page.
				e.HA("nextpagetoken", nextPageToken);
				e.HT("Activity " + activity, null);
				// Balances the f("./[" + activity + "]") call at the top of this iteration before
				// the next element is addressed.
				this.jsonReader.f("..");
			}
		}

		public string GetPathSuffix()
		{
			string text = "";
			return text;
		}
	}
}
