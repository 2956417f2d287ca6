/*
 * Renews a session by posting the previous session token to the service's session/token-request
 * endpoint, authenticated with the master token. It copies the new tokens and their validity
 * periods from the JSON response into the request's data fields. Any failure surfaces as an IT
 * CoreException that wraps the original error.
 */
using System;

namespace EVDEFEN.ODBC
{
    internal class hpT : pp
    {
        public String pY()
        {
            String item = null;
            return item;
        }

        public void nC(rlK request)
        {
            hhb builder = new hhb();
            Af connection = (Af)request.sw("connection");

            String uri = connection.Ln("url");
            // A url without a trailing slash gets one, so the endpoint path is appended as its own
            // path segment.
            if (uri[uri.Length - 1] != '/') uri += "/";

            String masterToken = connection.Ln("_persist_mastertoken");
            String sessionToken = connection.Ln("_persist_previous_sessiontoken");

            builder.kE(uri).kE("session/token-request").kE("?");
            // Each call sends a fresh GUID as requestId.
            builder.kE("requestId=").kE(Guid.NewGuid().ToString());

            hhJ body = new hhJ();
            body.Add("requestType");
            body.Add("RENEW");
            body.Add("oldSessionToken");
            body.Add(sessionToken);
            sessionToken = null;

            String masterValidity = null;
            String sessionValidity = null;

            rT parser = new rT();
            try
            {
                String response = hph.x(builder.ToString(), hph.x(body), "application/snowflake", masterToken, connection);

                // An error found in the response body makes the code call hpS.T on the connection
                // before throwing. The catch below then wraps that error as well.
                Exception error = hph.V(response);
                if (error != null)
                {
                    hpS.T(connection);
                    throw error;
                }

                parser.g("StringProcessingOptions=3");
                parser.v(response);
                parser.x(true);
                parser.i();

                // The paths are read in a fixed order: master token, session token, then the two
                // validity values in seconds.
                parser.S("$.data.masterToken");
                masterToken = parser.J();
                parser.S("$.data.sessionToken");
                sessionToken = parser.J();

                parser.S("$.data.validityInSecondsMT");
                masterValidity = parser.J();
                parser.S("$.data.validityInSecondsST");
                sessionValidity = parser.J();
            }
            catch (Exception ba)
            {
                throw new IT("CoreException", OK.pz(ba), ba);
            }
            // The fields are written only after a successful parse, and gY is called once all five
            // are set.
            request.aj("success", "True");
            request.aj("data.mastertoken", masterToken);
            request.aj("data.token", sessionToken);
            request.aj("data.masterValidityInSeconds", masterValidity);
            request.aj("data.validityinseconds", sessionValidity);

            request.gY();
        }
    }
}
