/*
 * Searches tweets for a required query. SearchTweets reads every input up front and forwards each
 * one vR.hT does not skip: q, include_entities, since_id (from min_id), max_id (from
 * nextpagetoken, else max_id), until, geocode, show_user, result_type, locale and lang. It fixes
 * count at 100, sends a GET and gives G the response, the path /json/statuses and this object. ll
 * derives the next page value from the current id.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;

using gnu.AA;

namespace gto170b
{
    class Jfx : JRt, Ry, Rd
    {
        /// <summary>
        /// Failures are rethrown as vy from vR.dL(ex), and request.t() is reached in finally
        /// whenever request.i() is false.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                SearchTweets(request);
            }
            catch (Exception ex)
            {
                throw new vy(vR.dL(ex));
            }
            finally
            {
                bool closed = request.i();
                if (!closed)
                {
                    request.t();
                }
            }
        }

        private void SearchTweets(RC request)
        {
            // searchterms is the one input sc marks required, and its name is passed to P before
            // any other work.
            P("searchterms");

            o();

            string searchTerms = a.AH("searchterms");
            string includeEntities = a.AH("include_entities");

            string minId;
            string maxId;
            string until;
            string geocode;
            string showUser;
            string resultType;
            string locale;
            string lang;

            string url;

            // All optional inputs are read once into locals here; the rest of the method only
            // checks and forwards these copies.
            minId = a.AH("min_id");
            maxId = a.AH("max_id");
            until = a.AH("until");
            geocode = a.AH("geocode");
            showUser = a.AH("show_user");
            resultType = a.AH("result_type");
            locale = a.AH("locale");
            
            lang = a.AH("lang");

            // Build request
            url = "https://api.twitter.com/1.1/search/tweets.json";
            JPR parameters = new JPR();

            bool skip = vR.hT(searchTerms);
            if (!skip)
            {
                parameters.y("q", searchTerms);
            }

            // include_entities is forwarded with its value as given, not only when it is "true" as
            // in the timeline operations.
            skip = vR.hT(includeEntities);
            if (!skip)
            {
                parameters.y("include_entities", includeEntities);
            }

            // min_id is sent as since_id.
            skip = vR.hT(minId);
            if (!skip)
            {
                parameters.y("since_id", minId);
            }

            // With nextpagetoken "700" and max_id "900", max_id=700 is sent and maxId is never
            // used; with only max_id "900", max_id=900 is sent.
            skip = vR.hT(a.AH("nextpagetoken"));
            if (!skip)
            {
                parameters.y("max_id", a.AH("nextpagetoken"));
            }
            else
            {
                skip = vR.hT(maxId);
                if (!skip)
                {
                    parameters.y("max_id", maxId);
                }
            }

            // until, geocode, show_user, result_type, locale and lang pass under their own names
            // with no format check here, so a geocode such as "37.781157,-122.398720,1mi" goes
            // through unchanged.
            skip = vR.hT(until);
            if (!skip)
            {
                parameters.y("until", until);
            }

            skip = vR.hT(geocode);
            if (!skip)
            {
                parameters.y("geocode", geocode);
            }


            skip = vR.hT(showUser);
            if (!skip)
            {
                parameters.y("show_user", showUser);
            }

            skip = vR.hT(resultType);
            if (!skip)
            {
                parameters.y("result_type", resultType);
            }

            skip = vR.hT(locale);
            if (!skip)
            {
                parameters.y("locale", locale);
            }

            skip = vR.hT(lang);
            if (!skip)
            {
                parameters.y("lang", lang);
            }

            // count is fixed at 100 per request.
            parameters.y("count", "100");

            L(request, "GET", url, parameters);

            // Search results sit in the statuses array of the response, so the path is
            // /json/statuses rather than /json.
            G(request.r(), "/json/statuses", this);
        }

        /// <summary>
        /// After C, y and f, this description also appends w, which the other operations here do
        /// not.
        /// </summary>
        public string sc()
        {
            Jih info = new Jih();
            info.cq("<rsb:info desc='Searches for status messages.'>");
            info.cq(det);

            info.cq("<input name='searchterms' desc='The query you need to search.' required='true' />");
            info.cq("<input name='include_entities' desc='Whether or not to include entries.' values='true,false'/>");
            info.cq("<input name='max_id' desc='Returns results with an ID less than (that is, older than) the specified ID.' />");
            info.cq("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
            info.cq("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID.' />");
            info.cq("<input name='geocode' desc='Returns tweets by users located within a given radius of the given latitude/longitude. The location is preferentially taking from the Geotagging API, but will fall back to their Twitter profile. The parameter value is specified by \"latitude,longitude,radius\", where radius units must be specified as either \"mi\" (miles) or \"km\" (kilometers). E.g. 37.781157,-122.398720,1mi' />");
            info.cq("<input name='result_type' desc='Specifies what type of search results you would prefer to receive. The current default is \"mixed.\" Valid values include:    * mixed: Include both popular and real time results in the response.  *recent: return only the most recent results in the response  * popular: return only the most popular results in the response.' default='mixed' values='mixed,recent,popular' />");
            info.cq("<input name='show_user' desc='When true, prepends : to the beginning of the tweet. This is useful for readers that do not display Atom&apos;s author field. The default is false.' default='false' values='true,false' />");
            info.cq("<input name='until' desc='Returns tweets generated before the given date. Date should be formatted as YYYY-MM-DD.' />");
            info.cq("<input name='locale' desc='Specify the language of the query you are sending (only ja is currently effective). This is intended for language-specific clients and the default should work in the majority of cases.' />");
            info.cq("<input name='lang' desc='Specify the iso language code of the intended results. For example: en, fr, sp.' />");

            info.cq(deu);
            info.cq(C(""));
            info.cq(y(""));
            info.cq(f("from_user_"));
            info.cq(w);

            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }

        /// <summary>
        /// nextpage is the id value from vR.z minus one; id 8000 gives "7999". An inclusive max_id
        /// built from it therefore starts below the current tweet.
        /// </summary>
        public void ll(JJE context)
        {
            context.IE().KZ("nextpage", string.Concat(vR.z(context.IE().IT("id"), 0L) - 1L));
            context.Ig();
        }

        /// <summary>
        /// The body is empty; nothing is done to the rows.
        /// </summary>
        public void lv(bfb<Jtq> rows)
        {
        }
    }
}
