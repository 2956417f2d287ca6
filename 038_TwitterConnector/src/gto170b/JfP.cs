/*
 * Deletes one tweet by id. Ou wraps DestroyStatus, which places the id both in the URL path and in
 * the parameters and adds trim_user only when it is "true". It then sends a POST through L and
 * hands the response to X with the path /json.
 */
using System;
using System.Web;

using gnu.AA;

namespace gto170b
{
    class JfP : JRt, Ry
    {
        /// <summary>
        /// Any exception becomes a vy built from vR.dL(ex); in finally, request.t() is called when
        /// request.i() returns false.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                DestroyStatus(request);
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

        private void DestroyStatus(RC request)
        {
            P("id");

            // The id is concatenated into the path as given, so id "42" yields
            // .../statuses/destroy/42.json; the same value is also added as the id parameter just
            // below.
            string url = "https://api.twitter.com/1.1/statuses/destroy/" + a.AH("id") + ".json";
            o();
            JPR parameters = new JPR();
            parameters.y("id", a.AH("id"));

            string trimUser;

            trimUser = a.AH("trim_user");
            // Only the exact, case-sensitive text "true" adds trim_user; every other value omits
            // it.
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
            info.cq("<rsb:info desc='Deletes a status/tweet.'>"); // POST statuses/destroy/:id
            info.cq(det);

            info.cq("<input name='id' desc='The numerical ID of the desired status to delete.' required='true'/>");
            info.cq("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
            
            info.cq(deu);
            info.cq(C(""));

            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }

    }
}
