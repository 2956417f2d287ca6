/*
 * Reads the timeline of tweets that mention the authenticated user. GetMentionsTimeline sends
 * min_id as since_id, nextpagetoken or else max_id as max_id, and trim_user and include_entities
 * only when exactly "true". It always adds count=200, sends a GET and passes the response, the
 * path /json and this object to G. Ou supplies the context and request and turns any failure into
 * a vy.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;

using gnu.AA;

namespace gto170b
{
    /// <summary>
    /// Reads mentions with max_id paging; ll supplies the nextpage token.
    /// </summary>
    class Jfm : JRt, Ry, Rd
    {
        /// <summary>
        /// In finally, request.t() is called only when request.i() returns false, whether
        /// GetMentionsTimeline succeeded or threw.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                GetMentionsTimeline(request);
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

        private void GetMentionsTimeline(RC request)
        {
            o();
            string url = "https://api.twitter.com/1.1/statuses/mentions_timeline.json";
            JPR parameters = new JPR();

            bool skip = vR.hT(a.AH("min_id"));
            if (!skip)
            {
                parameters.y("since_id", a.AH("min_id"));
            }

            // nextpagetoken wins over max_id: with both given, only the token is sent, as max_id.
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

            // include_entities is forwarded only when it is exactly "true"; "True" or "1" leave it
            // out.
            string includeEntities = a.AH("include_entities");
            skip = !includeEntities.Equals("true");
            if (!skip)
            {
                parameters.y("include_entities", includeEntities);
            }

            // count is always 200, independent of the inputs.
            parameters.y("count", "200");

            L(request, "GET", url, parameters);

            G(request.r(), "/json", this);
        }

        public string sc()
        {
            Jih info = new Jih();
            info.cq("<rsb:info desc='Shows recent mentions of a user in status updates / tweets. Can be used to return 800 results at a maximum.'>");
            info.cq(det);

            info.cq("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
            info.cq("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
            info.cq("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
            info.cq("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
            info.cq("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");

            info.cq(deu);
            info.cq(C(""));
            info.cq(y(""));
            info.cq(f("user_"));
            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }

        /// <summary>
        /// For an id value of 1000 from vR.z, nextpage is "999", one below the current tweet, so an
        /// inclusive max_id built from it does not repeat that tweet.
        /// </summary>
        public void ll(JJE context)
        {
            context.IE().KZ("nextpage", string.Concat(vR.z(context.IE().IT("id"), 0L) - 1L));
            context.Ig();
        }

        /// <summary>
        /// The body is empty; the rows are returned to the caller unchanged.
        /// </summary>
        public void lv(bfb<Jtq> rows)
        {
        }
    }
}
