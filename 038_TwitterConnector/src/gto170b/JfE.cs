/*
 * Fetches the retweets of one tweet. Ou stores the context in the inherited field a, builds an RC
 * from a.Im() and runs GetRetweets. GetRetweets puts the tweet id into the URL path, adds the
 * optional count and trim_user values, sends a GET through L and hands the response to X with the
 * path /json. sc returns the markup that describes these inputs.
 */
using System;
using System.Web;

using gnu.AA;

namespace gto170b
{
    class JfE : JRt, Ry
    {
        /// <summary>
        /// Any exception from GetRetweets is rethrown as a vy built from vR.dL(ex). The finally
        /// block runs on success and failure alike, so request.t() is reached whenever request.i()
        /// returns false.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                GetRetweets(request);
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

        private void GetRetweets(RC request)
        {
            o();

            // P is given "id", the one input sc marks required, before its value is concatenated
            // into the URL path; for example id "123" gives .../statuses/retweets/123.json.
            P("id");

            // Build request
            string url = "https://api.twitter.com/1.1/statuses/retweets/" + a.AH("id") + ".json";
            
            JPR parameters = new JPR();

            // count is forwarded as given whenever vR.hT returns false for it; no range check
            // against the 200 in sc is made here.
            bool skip = vR.hT(a.AH("count"));
            if (!skip)
            {
                parameters.y("count", a.AH("count"));
            }

            // trim_user is sent only when it is exactly the text "true". The comparison is ordinal
            // and case-sensitive, so "True" or "false" leave it out of the query.
            skip = !a.AH("trim_user").Equals("true");
            if (!skip)
            {
                parameters.y("trim_user", a.AH("trim_user"));
            }

            L(request, "GET", url, parameters);

            X(request.r(), "/json");
        }

        /// <summary>
        /// Builds the description from fixed pieces in order: the rsb:info opening tag, det, the
        /// input elements, deu, the results of C, y and f, and the closing tag last.
        /// </summary>
        public string sc()
        {
            Jih info = new Jih();
            info.cq("<rsb:info desc='Shows retweets of a given status update / tweet.'>");
            info.cq(det);

            info.cq("<input name='id' desc='Id of the tweet.' required='true' />");

            info.cq("<input name='count' desc='Specifies the number of records to retrieve. Must be less than or equal to 200.' />");
            info.cq("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");

            info.cq(deu);
            info.cq(C(""));
            info.cq(y(""));
            info.cq(f("user_"));
            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }
    }
}
