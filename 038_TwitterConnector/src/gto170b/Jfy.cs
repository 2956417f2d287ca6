/*
 * Fetches one tweet by id. ShowStatus puts the id into the URL path and adds trim_user and
 * include_entities only when each is exactly "true". It then sends a GET through L and passes the
 * response to X with the path /json. Ou supplies the context and request and turns any failure
 * into a vy.
 */
using System;
using System.Web;

using gnu.AA;

namespace gto170b
{
    class Jfy : JRt, Ry
    {
        /// <summary>
        /// In finally, request.t() runs when request.i() returns false, on success and after a
        /// wrapped exception alike.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                ShowStatus(request);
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

        private void ShowStatus(RC request)
        {
            P("id");
            o();
            // The id is read once and concatenated into the path as given; "55" gives
            // .../statuses/show/55.json.
            string id = a.AH("id");
            // Build request
            string url = "https://api.twitter.com/1.1/statuses/show/" + id + ".json";
            JPR parameters = new JPR();

            string trimUser;
            string includeEntities;

            trimUser = a.AH("trim_user");
            // trim_user is added only for the exact, case-sensitive text "true".
            bool skip = !trimUser.Equals("true");
            if (!skip)
            {
                parameters.y("trim_user", trimUser);
            }
            
            // include_entities follows the same rule: any value other than "true" leaves it out.
            includeEntities = a.AH("include_entities");
            skip = !includeEntities.Equals("true");
            if (!skip)
            {
                parameters.y("include_entities", includeEntities);
            }

            L(request, "GET", url, parameters);

            X(request.r(), "/json");
        }

        /// <summary>
        /// Here deu is appended before the trim_user and include_entities inputs, so those two
        /// appear after it in the returned markup.
        /// </summary>
        public string sc()
        {
            Jih info = new Jih();
            info.cq("<rsb:info desc='Shows a single status message.'>"); // GET statuses/show/:id
            info.cq(det);

            info.cq("<input name='id' desc='The id of the status to retrieve.' required='true' />");

            info.cq(deu);
            info.cq("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
            info.cq("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");

            info.cq(C(""));
            info.cq(y(""));
            info.cq(f("from_user_"));
            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }
    }
}
