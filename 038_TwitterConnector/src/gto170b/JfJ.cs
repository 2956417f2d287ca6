/*
 * Reads the tweets of one list. Ou wraps GetListStatuses, which maps the inputs to query values.
 * list_id, or slug with an owner, picks the list, and min_id plus nextpagetoken or max_id bound
 * the id range. trim_user, include_retweets and include_entities are sent only as "true". A fixed
 * count is added, a GET is sent, and G receives the response, the path /json and this object. ll
 * derives the nextpage value from the current id.
 */
using System;
using System.Web;

using gnu.AA;

namespace gto170b
{
    class JfJ : JRt, Ry, Rd
    {
        /// <summary>
        /// Stores the context in a before building the RC, because GetListStatuses reads every
        /// input through a. Failures are rethrown as vy, and request.t() runs in finally whenever
        /// request.i() is false.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                GetListStatuses(request);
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

        private void GetListStatuses(RC request)
        {
            o();

            // Build request
            string url = "https://api.twitter.com/1.1/lists/statuses.json";
            JPR parameters = new JPR();

            // Each of the four list-selection inputs is added on its own when vR.hT returns false
            // for it. Which combination identifies the list is left to the request as sent.
            bool skip = vR.hT(a.AH("list_id"));
            if (!skip)
            {
                parameters.y("list_id", a.AH("list_id"));
            }

            skip = vR.hT(a.AH("slug"));
            if (!skip)
            {
                parameters.y("slug", a.AH("slug"));
            }

            skip = vR.hT(a.AH("owner_user_id"));
            if (!skip)
            {
                // owner_user_id is sent under the name owner_id.
                parameters.y("owner_id", a.AH("owner_user_id"));
            }

            skip = vR.hT(a.AH("owner_screen_name"));
            if (!skip)
            {
                parameters.y("owner_screen_name", a.AH("owner_screen_name"));
            }

            skip = vR.hT(a.AH("min_id"));
            if (!skip)
            {
                parameters.y("since_id", a.AH("min_id"));
            }

            // A nextpagetoken replaces max_id outright. With nextpagetoken "700" and max_id "900",
            // the query carries max_id=700; with only max_id "900", it carries max_id=900.
            skip = vR.hT(a.AH("nextpagetoken"));
            if (!skip)
            {
                parameters.y("max_id", a.AH("nextpagetoken"));
            }
            else
            {
                skip = vR.hT(a.AH("max_id"));
                if (!skip)
                {
                    parameters.y("max_id", a.AH("max_id"));
                }
            }

            skip = !a.AH("trim_user").Equals("true");
            if (!skip)
            {
                parameters.y("trim_user", a.AH("trim_user"));
            }

            // include_retweets is sent under the name include_rts and, like trim_user, only when
            // it is exactly "true".
            skip = !a.AH("include_retweets").Equals("true");
            if (!skip)
            {
                parameters.y("include_rts", a.AH("include_retweets"));
            }

            string includeEntities = a.AH("include_entities");
            skip = !includeEntities.Equals("true");
            if (!skip)
            {
                parameters.y("include_entities", includeEntities);
            }

            // Each request asks for 400 records, whatever the inputs say.
            parameters.y("count", "400");

            L(request, "GET", url, parameters);

            G(request.r(), "/json", this);
        }

        /// <summary>
        /// Appends the pieces in markup order, opening tag first and closing tag last. Only C("")
        /// follows deu here, unlike the timeline operations that also add y and f.
        /// </summary>
        public string sc()
        {
            Jih info = new Jih();
            info.cq("<rsb:info desc='Shows mentions of a user in status updates / tweets.'>");
            info.cq(det);

            info.cq("<input name='list_id' desc='The numerical id of the list.'/>");
            info.cq("<input name='slug' desc='An alternative to the id when specifying a list. If using the slug, either the owner_id or owner_screen_name must also be input.' />");
            info.cq("<input name='owner_user_id' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");
            info.cq("<input name='owner_screen_name' desc='An alternative to the id when specifying a list. Must be used with a slug.' />");

            info.cq("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
            info.cq("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
            info.cq("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
            info.cq("<input name='include_retweets' desc='When set to true, the timeline will contain native retweets (if they exist) in addition to the standard stream of tweets. The output format of retweeted tweets is identical to the representation you see in home_timeline. Default false.' values='true,false' default='false' />");
            info.cq("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");

            info.cq(deu);
            info.cq(C(""));
            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }

        /// <summary>
        /// Writes nextpage as the id value from vR.z minus one; an id of 2000 gives "1999". Because
        /// max_id is inclusive, passing this back as nextpagetoken starts the next page just below
        /// the current tweet.
        /// </summary>
        public void ll(JJE context)
        {
            context.IE().KZ("nextpage", string.Concat(vR.z(context.IE().IT("id"), 0L) - 1L));
            context.Ig();
        }

        /// <summary>
        /// The body is empty; the rows are not touched here.
        /// </summary>
        public void lv(bfb<Jtq> rows)
        {
        }
    }
}
