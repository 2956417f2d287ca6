/*
 * Fetches one Google+ activity and flattens its JSON fields into name/value pairs on the request
 * context. LoadActivity takes the value Qz returns for "id" and raises a localized error when yv
 * flags it. It then sends a GET, and on failure passes the exception to HandleError, which always
 * throws. The response goes into the shared jsonReader, and each value is handed to HA under a key
 * made by concatenating the names along its path. HT is called once at the end with "Get activity"
 * and the id.
 */
namespace QueryEngine
{
	using System;

	internal class GooglePlusActivityGetter : QueryEngine.GooglePlusClient, QueryEngine.ICommand
	{
		public void LoadActivity(QueryEngine.RequestContext2 e)
		{
			if (QueryEngine.StringUtil.a())
			{
				QueryEngine.StringUtil.mZ(e, null);
			}

			// Stored on the instance before SendRequest runs.
			this.settings = e;

			string url = QueryEngine.GooglePlusClient.BaseUrl + "activities/";
			string activityId = e.Qz("id");

			if (QueryEngine.StringUtil.yv(activityId))
			{
				throw GoogleErrorMessages.CreateError("PlusActivityGetException", "The Id must be specified.", new object[0]);
			}

			url += QueryEngine.StringUtil.yf(activityId);
			// Stays "" if SendRequest throws, because the assignment never completes; the check in
			// the catch sees that empty value.
			string response = "";

			try
			{
				response = this.SendRequest(QueryEngine.GoogleServiceClient.GetVerb, null, null, url);
			}
			catch (QueryEngine.SinkException arg)
			{
				if (!QueryEngine.StringUtil.yv(response))
				{
					throw new QueryEngine.TimeParseException(response);
				}

				// HandleError ends in a throw on every path, so the parsing below runs only after
				// a successful request.
				this.HandleError(arg);
			}

			this.jsonReader = new QueryEngine.TextRequestChannel();
			this.jsonReader.i(true);
			this.jsonReader.h("CacheContent=true");
			this.jsonReader.h("ReturnRawString=false");
			this.jsonReader.SendText(response);
			this.jsonReader.f("/json/");
			// count is taken once for the top level; the inner loops call R again on each pass.
			int count = this.jsonReader.R();

			for (int property = 0; property < count; property++)
			{
				string name = this.jsonReader.n(property);
				string value = this.jsonReader.v(property);

				// Only these four objects are expanded; any other top-level property goes to HA
				// unchanged under its own name.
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

							// Array elements are addressed as "./[1]" through "./[count]",
							// one-based, while the property indexes given to n and v start at 0.
							for (int item = 1; item <= this.jsonReader.R(); item++)
							{
								this.jsonReader.f("./[" + item + "]");

								for (int field = 0; field < this.jsonReader.R(); field++)
								{
									string fieldName = this.jsonReader.n(field);
									string fieldValue = this.jsonReader.v(field);
									// Array entries get a trailing "#" and no index; for example,
									// field type of an access item becomes "accessitemstype#", so
									// every element of the array yields the same key.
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
										// Nested image fields take no "#"; for example, url under
										// object.actor.image becomes "objectactorimageurl".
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
											// The five-part key for attachment media; for example,
											// url inside an attachment's image becomes
											// "objectattachmentsimageurl#".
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

					// Every f call with a "./" path is balanced by an f("..") at the end of its
					// block, and the loops rely on that pairing.
					this.jsonReader.f("..");
				}
				else
				{
					e.HA(name, value);
				}
			}

			// Called once, after every property of the activity has gone to HA.
			e.HT("Get activity " + activityId, null);
		}

		public string GetPathSuffix()
		{
			string text = "";
			return text;
		}
	}
}
