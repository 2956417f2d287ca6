using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Searches tweets through one of two endpoints, chosen by whether oA.GK passes DevEnvironment. The
/// first branch builds its path from EnvType and DevEnvironment, sends query, an optional
/// maxResults and a next token, and reads rows from /json/results. The other branch sends q with
/// since_id, max_id, until, geocode, locale, lang, show_user, result_type, tweet_mode and a count
/// of 100, and reads /json/statuses. In both branches, rows pass through FC, which records id minus
/// one as nextpage.
/// </summary>
internal class JNY : JJi, TK, JC
{
		public virtual string PG()
		{
			string result = "";
			return result;
		}

		public virtual void PY(drp context)
		{
			this.C = context;

			try
			{
				this.Search(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void Search(dYB results)
		{
			base.c();

			// searchterms goes through w before it is read.
			this.w("searchterms");
			string searchTerms = this.x("searchterms");
			string includeEntities = this.C.Ak("include_entities");
			string minId = this.x("min_id");
			string maxId = this.x("max_id");
			string until = this.C.Ak("until");
			string geocode = this.x("geocode");
			string showUser = oA.Pw(this.C.Ak("show_user"), "false");
			// result_type falls back to "mixed" and show_user falls back to "false" through oA.Pw.
			string resultType = oA.Pw(this.x("result_type"), "mixed");
			string locale = this.C.Ak("locale");
			string language = this.x("lang");
			string envType = this.x("EnvType");
			string devEnvironment = this.x("DevEnvironment");
			dBA parameters = new dBA();

			string url;
			string rowsPath;

			if(false == oA.GK(devEnvironment))
			{
				string urlFormat = "https://api.twitter.com/1.1/tweets/search/{0}/{1}.json";
				string[] urlArgs = new string[2];
				urlArgs[0] = envType;
				urlArgs[1] = devEnvironment;
				// The two slots in urlFormat are given EnvType and then DevEnvironment.
				url = oA.xD(urlFormat, urlArgs);

				if(false == oA.GK(searchTerms))
				{
					parameters.x("query", searchTerms);
				}

				// maxResults, taken from StreamPageSize, is sent only when oA.PS matches the
				// ispremiumtwitter property against "true".
				if(true == oA.PS(this.C.Ak("ispremiumtwitter"), "true"))
				{
					parameters.x("maxResults", this.x("StreamPageSize"));
				}

				if(false == oA.GK(this.x("nextpagetoken")))
				{
					parameters.x("next", this.x("nextpagetoken"));
				}

				rowsPath = "/json/results";
			}
			else
			{
				url = "https://api.twitter.com/1.1/search/tweets.json";
				rowsPath = "/json/statuses";

				if(false == oA.GK(searchTerms))
				{
					parameters.x("q", searchTerms);
				}

				if(false == oA.GK(includeEntities))
				{
					parameters.x("include_entities", includeEntities);
				}

				if(false == oA.GK(minId))
				{
					parameters.x("since_id", minId);
				}

				// In this branch a nextpagetoken is sent as max_id and overrides any max_id input.
				if(false == oA.GK(this.x("nextpagetoken")))
				{
					parameters.x("max_id", this.x("nextpagetoken"));
				}
				else
				{
					if(false == oA.GK(maxId))
					{
						parameters.x("max_id", maxId);
					}
				}

				if(false == oA.GK(until))
				{
					parameters.x("until", until);
				}

				if(false == oA.GK(geocode))
				{
					parameters.x("geocode", geocode);
				}

				if(false == oA.GK(locale))
				{
					parameters.x("locale", locale);
				}

				if(false == oA.GK(language))
				{
					parameters.x("lang", language);
				}

				parameters.x("show_user", showUser);
				parameters.x("result_type", resultType);
				parameters.x("tweet_mode", "extended");
				parameters.x("count", "100");
			}

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "GET", url, parameters, null);
			this.t(body, rowsPath, response.K(), this);
		}

		public virtual void FC(drp context)
		{
			// Example: id 1500 gives nextpage "1499".
			context.dY().uq("nextpage", Convert.ToString(((oA.Z(context.dY().IB("id"), 0L)) - 1)));
			context.du();
		}

		public virtual void FB(ENX<dYB> rows)
		{
		}
}


}
