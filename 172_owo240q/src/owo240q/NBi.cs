/*
 * Renews a session. FA reads the URL and the persisted tokens from the connection in the context,
 * then sends a RENEW request that carries the previous session token and is authorized with the
 * master token. It checks the response for an error and reads the new tokens and their validity
 * periods from the returned JSON. Finally, it writes them into the context before calling en. Any
 * failure inside the request and parse step surfaces as an fL "CoreException". FW returns null in
 * every case.
 */
namespace owo240q
{
    using System;
    using Ruu = hm;
    using mp = NBH;
    using mm = NBJ;
    using JQ = NBN;
    using Ruv = C;
    using Ye = qA;
    using vc = tM;
    using mmmm = NBY;
    using RRk = rm;

    internal class NBi : Ye
    {
        public string FW()
        {
            string result = null;
            return result;
        }

        public void FA(RRk context)
        {
            Ruv request = new Ruv();
            vc connection = (vc)context.jO("connection");
            string baseUrl = connection.dd("url");
            // Adds a slash so the appended path joins correctly. An empty URL makes this index -1
            // and throws.
            if (baseUrl[baseUrl.Length - 1] != '/')
                baseUrl += "/";
            string masterToken = connection.dd("_persist_mastertoken");
            string sessionToken = connection.dd("_persist_previous_sessiontoken");
            string masterValidity;
            string sessionValidity;
            request.xe(baseUrl).xe("session/token-request").xe("?");
            request.xe("requestId=").xe(Guid.NewGuid().ToString());
            // The body holds alternating name and value entries: requestType=RENEW and
            // oldSessionToken=<previous token>.
            Ruu body = new Ruu();
            body.Add("requestType");
            body.Add("RENEW");
            body.Add("oldSessionToken");
            body.Add(sessionToken);
            // Cleared so that the context receives only the token parsed from the response.
            sessionToken = null;
            mp json = new mp();
            try
            {
                string response = mm.i(request.ToString(), mm.o(body), "application/snowflake", masterToken, connection);
                System.Exception error = mm.P(response);
                if (error != null)
                {
                    // mmmm.o is called with the connection before the error is rethrown. The
                    // rethrown error is caught just below and wrapped like any other failure.
                    mmmm.o(connection);
                    throw error;
                }
                json.S("StringProcessingOptions=3");
                json.D(response);
                json.R(true);
                json.x();
                json.e("$.data.masterToken");
                masterToken = json.J();
                json.e("$.data.sessionToken");
                sessionToken = json.J();
                json.e("$.data.validityInSecondsMT");
                masterValidity = json.J();
                json.e("$.data.validityInSecondsST");
                sessionValidity = json.J();
            }
            catch (System.Exception ex)
            {
                throw new fL("CoreException", JQ.Pl(ex), ex);
            }
            // Reached only after every field parses, so the context is written either in full or
            // not at all.
            context.tM("success", "True");
            context.tM("data.mastertoken", masterToken);
            context.tM("data.token", sessionToken);
            context.tM("data.masterValidityInSeconds", masterValidity);
            context.tM("data.validityinseconds", sessionValidity);
            context.en();
        }
    }
}
