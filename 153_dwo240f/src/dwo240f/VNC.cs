/*
 * Runs an HTTP GET for the url input and turns the response into operation outputs. Info returns
 * the input/output descriptor. Exec checks the shared HTTP inputs with VNP.Q and then calls the
 * inherited w. The override gk does the request itself: it copies the input item into a request,
 * builds a VJ connection from it, optionally adds an OAuth Authorization value and a local file
 * target, and sends through JZ. It then publishes the status, SSL details, cookies, headers and
 * content.
 */
using System;
using MelmeTro;
using dwo240f;

namespace dwo240f
{
    class VNC : VB, RSBOperation
    {
        public String Info()
        {
            // The descriptor puts VNP.E (shared connection inputs and outputs), VNP.l (user,
            // password, authscheme) and VNP.K (OAuth inputs) ahead of the GET-only inputs, so
            // edits to those VNP strings also change what this operation advertises.
            String sTmp = "<rsb:info desc='Get a document from the Web using the HTTP get method.'>" + VNP.E + VNP.l + VNP.K +
                        "<input name=header:name#            desc='The name for each custom header to pass with the request.' />" +
                        "<input name=header:value#           desc='The value for each custom header to pass with the request.' />" +
                        "<input name=url                 desc='The URL to retrieve. It is required. Default is empty'/>" +
                        "<input name=ifmodifiedsince     desc='The if-modified-since date and time to use as a filter for the results retrieved (for example: Sat, 25 Feb 2006 04:11:47 GMT)' />" +
                        "<input name=localfile           desc='If specified, the results of the get will be written to this file' />" +
                        "</rsb:info>";

            return sTmp;
        }

        public void Exec(RSBContext rsbContext)
        {
            
            // Validation comes first, so a missing url or a bad enumerated input throws EM before
            // any connection is built.
            VNP.Q(rsbContext);

            w(rsbContext);

        }

        protected override void gk(RSBContext rsbContext)
        {
            if (LA.R()) {
                LA.TL(rsbContext, new String[] { "localfile" });
            }

            // The context is stored in the inherited aeb before the request copy is made.
            aeb = rsbContext;
            RSBItem request = VNP.y(rsbContext);
            // This holds VNP.a's result: it is true only when followredirects was NOTHROW and was
            // rewritten to false on the request copy. It has nothing to do with
            // Base64EncodeResponse. It only decides whether a 300–399 result may swallow the
            // exception below.
            Boolean responseAsBase64Bool = VNP.a(request);
            VJ connection = VNP.H(rsbContext, request);


            Boolean base64Response = LA.LS(rsbContext.GetInput("Base64EncodeResponse"), false);


            String version = rsbContext.GetInput("version");
            // String.Equals is ordinal and case-sensitive, so only exactly "1.0" or "2.0" adds the
            // Authorization value; "Disabled" sends none.
            if (!(LA.Gh(version)) && (version.Equals("1.0") || version.Equals("2.0")))
            {
                JfC oAuthConfiguration = JfC.bM(rsbContext);

                // The OAuth value is computed for the "GET" method together with connection.QH(),
                // and is set on the connection before the send.
                connection.G("Authorization", JfB.K(oAuthConfiguration, "GET", connection.QH()));


            }

            String localfile = rsbContext.GetInput("localfile");
            if (!LA.Gh(localfile))
            {
                connection.it(rsbContext.MapPath(localfile));
            }

            Ju file_connection = new Ju(connection);
            JZ client = new JZ();
            
            try
            {
                client.b(file_connection, "GET");
            }
            catch (RSBException)
            {
                // When followredirects was NOTHROW and BB() is between 300 and 399, the exception
                // is dropped and the outputs below are still read from the connection; every other
                // failure propagates.
                bool isRedirect = responseAsBase64Bool && VNP.S(file_connection);
                if (!isRedirect)
                {
                    throw;
                }
            }
            finally
            {
                // This runs on success and failure alike, and before the outputs below read the
                // connection.
                file_connection.v();
            }

            // Both fields are replaced on every run. t() feeds the cookie:* outputs and x() feeds
            // the header:* outputs through VNP.j and VNP.n.
            this.cookies_out = file_connection.t();
            this.pcookies_out = file_connection.x();

            String str = null;
            if (base64Response)
            {
                str = LA.sx(client.n());
            }
            else
            {
                str = client.j();
            }

            rsbContext.SetOutput("statuscode", file_connection.BM());
            rsbContext.SetOutput("rss:guid", VNP.R(str));

            // The SSL outputs are written only when both H() and F() are non-empty.
            if (!(file_connection.H().Equals(@"") || file_connection.F().Equals(@"")))
            {
                rsbContext.SetOutput("ssl:issuer", file_connection.H());
                rsbContext.SetOutput("ssl:subject", file_connection.F());
            }

            VNP.j(rsbContext, this.cookies_out);
            VNP.n(rsbContext, this.pcookies_out);
            rsbContext.SetOutput("content", str);
            rsbContext.PushItem("Get " + rsbContext.GetInput("url"), str);

        }

        private JAC cookies_out = new JAC();
        private JAC pcookies_out = new JAC();



    }

    
}
