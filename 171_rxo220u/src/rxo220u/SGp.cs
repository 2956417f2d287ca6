/*
 * Renews an OAuth access token for a site from a refresh token. HQ takes a client from SOQ.Y. It
 * resolves the host name and realm for the siteURL input and throws an Af if either comes back
 * empty. It then formats SOQ.N with the realm for client.R and adds client_id and resource
 * parameters. The refresh token is set before SlB.O and SOQ.q run. On an Af, the client's response
 * text from iu() goes to an SO handler with this attached. sL turns a row's message into a code
 * "500" error.
 */
using cefs;
using System;

namespace rxo220u
{
    internal class SGp : fV, Sn
    {
        public void HQ(cef context)
        {
            SlV client = SOQ.Y(context);
            string hostName;
            string realm;
            try
            {
                client.d("refresh");
                hostName = SOQ.d(context.kc("siteURL"));
                realm = SOQ.h(context, context.kc("siteURL"));
                // The host name is checked before the realm. An empty host name fails without the
                // realm check being reached.
                bool flag = !pO.YF(hostName);
                if (!flag)
                {
                    throw new Af("SharePoint Exception", "Retrieving SharePoint host name failed.");
                }
                flag = !pO.YF(realm);
                if (!flag)
                {
                    throw new Af("SharePoint Exception", "Retrieving SharePoint realm failed.");
                }
                string format = SOQ.N;
                string[] parts = new string[1];
                parts[0] = realm;
                client.R(pO.rr(format, parts));
                cut parameters = new cut();
                // client_id is the input client_id, then "@", then the realm. For example, client
                // id "abc" with realm "r1" gives "abc@r1".
                parameters.E("client_id", context.kc("client_id") + "@" + realm);
                string name = "resource";
                // resource joins SOQ.w, "/", the host name, "@" and the realm. For host "h" and
                // realm "r", it is SOQ.w + "/h@r".
                parts = new string[5];
                parts[0] = SOQ.w;
                parts[1] = "/";
                parts[2] = hostName;
                parts[3] = "@";
                parts[4] = realm;
                parameters.E(name, string.Concat(parts));
                client.mi(parameters);
                client.Um(context.kc("oauthrefreshtoken"));
                SlB.O(client, context, true, 0);
                SOQ.q(context, client);
            }
            catch (Af error)
            {
                // If handling the response text completes without an exception, HQ returns
                // normally and the Af is not rethrown.
                try
                {
                    string response = client.iu();
                    SO handler = new SO(context);
                    handler.sM(this);
                    handler.sD(response);
                }
                catch (Exception)
                {
                    // Any failure while handling the response text is replaced by the original Af
                    // from the request.
                    throw error;
                }
            }
        }

        public void sL(cef context)
        {
            string message = context.Jg().MH("message");
            throw SGd.R("500", message, new object[0]);
        }

        public void ss(JQl<cOA> rows)
        {
        }

        public string yg()
        {
            string description = "";

            return description;
        }
    }
}
