/*
 * Reads the authenticated user's home timeline page by page. Ou wraps GetHomeTimeline, which maps
 * min_id to since_id and prefers nextpagetoken over max_id for max_id. It forwards trim_user,
 * include_entities, contributor_details and exclude_replies only when each is exactly "true", and
 * fixes count at 200. It then sends a GET and hands the response, the path /json and this object
 * to G. ll turns the current id into the next page value.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;

using gnu.AA;

namespace gto170b
{
    class Jfi : JRt, Ry, Rd
    {
        /// <summary>
        /// The context must be stored in a first, because both a.Im() here and every input read in
        /// GetHomeTimeline go through it. Failures surface as vy, and request.t() runs in finally
        /// whenever request.i() is false.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                GetHomeTimeline(request);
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

        private void GetHomeTimeline(RC request)
        {
            o();
            string url = "https://api.twitter.com/1.1/statuses/home_timeline.json";
            JPR parameters = new JPR();
            string includeEntities;
            string contributorDetails;
            string excludeReplies;

            bool skip = vR.hT(a.AH("min_id"));
            if (!skip)
            {
                parameters.y("since_id", a.AH("min_id"));
            }

            // When nextpagetoken is present it is sent as max_id and the max_id input is ignored;
            // for example token "1200" with max_id "5000" sends max_id=1200.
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

            includeEntities = a.AH("include_entities");
            skip = !includeEntities.Equals("true");
            if (!skip)
            {
                parameters.y("include_entities", includeEntities);
            }

            // contributor_details and exclude_replies follow the same rule as trim_user: only the
            // exact text "true" is forwarded.
            contributorDetails = a.AH("contributor_details");
            skip = !contributorDetails.Equals("true");
            if (!skip)
            {
                parameters.y("contributor_details", contributorDetails);
            }

            excludeReplies = a.AH("exclude_replies");
            skip = !excludeReplies.Equals("true");
            if (!skip)
            {
                parameters.y("exclude_replies", excludeReplies);
            }
                
            // The count is fixed at 200 per request.
            parameters.y("count", "200");

            L(request, "GET", url, parameters);

            G(request.r(), "/json", this);
        }

        /// <summary>
        /// The outputs added through f use the prefix "from_user_" here, where the retweet and
        /// mention operations pass "user_".
        /// </summary>
        public string sc()
        {
            Jih info = new Jih();
            info.cq("<rsb:info desc='Retrieves a timeline of status updates for the authenticating user and that users friends. Returns up to 800 results at a maximum.'>");
            info.cq(det);
            info.cq("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
            info.cq("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID.' />");
            info.cq("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
            info.cq("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
            info.cq("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
            info.cq("<input name='contributor_details' desc='The parameter enhances the contributors element of the status response.' values='true,false' default='false' />");
            info.cq("<input name='exclude_replies' desc='This parameter will prevent replies from appearing in the returned timeline.' values='true,false' default='true' />");
            info.cq(deu);
            info.cq(C(""));
            info.cq(y(""));
            info.cq(f("from_user_"));
            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }

        /// <summary>
        /// nextpage becomes one less than the id value from vR.z; id 3000 gives "2999". Since
        /// max_id is inclusive, this keeps the current tweet out of the next page when the value
        /// returns as nextpagetoken.
        /// </summary>
        public void ll(JJE context)
        {
            context.IE().KZ("nextpage", string.Concat(vR.z(context.IE().IT("id"), 0L) - 1L));
            context.Ig();
        }

        /// <summary>
        /// The body is empty; no change is made to the rows.
        /// </summary>
        public void lv(bfb<Jtq> rows)
        {
        }
    }
}
