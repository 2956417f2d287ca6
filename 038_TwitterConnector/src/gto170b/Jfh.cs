/*
 * Retweets one tweet. Ou wraps Retweet, which puts the id into the URL path and adds trim_user
 * only when it is exactly "true". It then sends a POST through L and passes the response to X with
 * the path /json.
 */
using System;
using System.Web;

using gnu.AA;

namespace gto170b
{
    class Jfh : JRt, Ry
    {
        /// <summary>
        /// Wraps any failure in a vy from vR.dL(ex), and in finally calls request.t() when
        /// request.i() reports false.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                Retweet(request);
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

        private void Retweet(RC request)
        {
            P("id");
            // The id travels only in the path, for example "77" gives
            // .../statuses/retweet/77.json; unlike the delete operation, no id parameter is added.
            string url = "https://api.twitter.com/1.1/statuses/retweet/" + a.AH("id") + ".json";
            o();
            JPR parameters = new JPR();

            string trimUser;

            trimUser = a.AH("trim_user");
            // trim_user is added only for the exact text "true".
            bool skip = !trimUser.Equals("true");
            if (!skip)
            {
                parameters.y("trim_user", trimUser);
            }

            L(request, "POST", url, parameters); 
            
            X(request.r(), "/json");
        }

        public string sc()
        {
            Jih info = new Jih();
            info.cq("<rsb:info desc='Updates an authors status. Authentication required.'>");
            info.cq(det);

            info.cq("<input name='id' desc='The id of the status to retweet.' required='true'/>");
            info.cq("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");

            info.cq(deu);
            info.cq(C(""));

            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }

    }
}
