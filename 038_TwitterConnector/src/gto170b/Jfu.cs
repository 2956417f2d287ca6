/*
 * Reads one page of the subscribers of a list. GetListSubscribers forwards list_id, slug,
 * owner_screen_name and owner_user_id (as owner_id), and sets cursor from nextpagetoken, or to -1
 * when that is absent. It forwards include_entities and skip_status with their given values, sends
 * a GET and passes the response to X with the path /json/users. Ou supplies the context and
 * request and turns any failure into a vy.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;

using gnu.AA;

namespace gto170b
{
    class Jfu : JRt, Ry
    {
        /// <summary>
        /// Every failure leaves as a vy; the finally block calls request.t() when request.i()
        /// returns false.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                GetListSubscribers(request);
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

        private void GetListSubscribers(RC request)
        {
            o();

            // Build request
            string url = "https://api.twitter.com/1.1/lists/subscribers.json";
            string listId = a.AH("list_id");
            JPR parameters = new JPR();

            // Each list-selection input is added on its own. sc calls for list_id or a slug with
            // an owner, and that combination is left to the caller.
            bool skip = vR.hT(listId);
            if (!skip)
            {
                parameters.y("list_id", listId);
            }

            skip = vR.hT(a.AH("slug"));
            if (!skip)
            {
                parameters.y("slug", a.AH("slug"));
            }

            skip = vR.hT(a.AH("owner_screen_name"));
            if (!skip)
            {
                parameters.y("owner_screen_name", a.AH("owner_screen_name"));
            }

            skip = vR.hT(a.AH("owner_user_id"));
            if (!skip)
            {
                parameters.y("owner_id", a.AH("owner_user_id"));
            }

            // Paging here uses a cursor rather than max_id. A given nextpagetoken is sent
            // unchanged; otherwise cursor is -1, which sc describes as the start of paging. With
            // no token the query has cursor=-1, and with token "1234" it has cursor=1234.
            skip = vR.hT(a.AH("nextpagetoken"));
            if (!skip)
            {
                parameters.y("cursor", a.AH("nextpagetoken"));
            }
            else
            {
                parameters.y("cursor", "-1");
            }

            // Unlike the timeline operations, include_entities and skip_status are forwarded with
            // any value vR.hT does not skip, so "t" or "1" reach the request as sc describes.
            skip = vR.hT(a.AH("include_entities"));
            if (!skip)
            {
                parameters.y("include_entities", a.AH("include_entities"));
            }
            skip = vR.hT(a.AH("skip_status"));
            if (!skip)
            {
                parameters.y("skip_status", a.AH("skip_status"));
            }

            L(request, "GET", url, parameters);

            // The users sit under /json/users, so X is given that path instead of /json; this
            // class has no ll member.
            X(request.r(), "/json/users");
        }

        /// <summary>
        /// Only f("") follows deu in the description here, with an empty prefix.
        /// </summary>
        public string sc()
        {
            Jih info = new Jih();
            info.cq("<rsb:info desc='Retrieves all the subscribers for a specified list. Returns 20 records per page.'>"); // GET lists/subscribers
            info.cq(det);

            info.cq("<input name='list_id' desc='The numerical id of the list. Either the list_id or slug/owner must be specified.' />");
            info.cq("<input name='slug' desc='You can identify a list by its slug instead of its numerical id. You must also specify the owner if specifying the slug.' />");
            info.cq("<input name='owner_screen_name' desc='The screen name of the user who owns the list being requested by a slug.' />");
            info.cq("<input name='owner_user_id' desc='The user ID of the user who owns the list being requested by a slug.' />");
            info.cq("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use cursor. This breaks the results into pages. A single page contains 20 lists. Provide a value of -1 to begin paging. Provide values as returned in the response body&apos;s next_cursor and previous_cursor attributes to page back and forth in the list.' />");
            info.cq("<input name='include_entities' desc='When set to either true, t or 1, each tweet will include a node called entities.' />");
            info.cq("<input name='skip_status' desc='When set to either true, t or 1 statuses will not be included in the returned user objects.' />");

            info.cq(deu);
            info.cq(f(""));
            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }
    }
}
