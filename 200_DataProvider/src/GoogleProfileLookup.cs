/*
 * GoogleProfileLookup fetches the user's profile from the Google People API, sending the token
 * input as a bearer token and requesting email addresses, names and photos. The response is parsed
 * from /json with this object as the sink. Initialize turns the resulting record into the Emails,
 * Name and PhotoUrl outputs.
 */
namespace DataProvider {
    class GoogleProfileLookup : IIdentified, IOutputSink
    {
        private string peopleApiUrl = "https://people.googleapis.com/v1/people/me?personFields=";

        public string GetIdentifier()
        {
            string target = null;
            return target;
        }

        public void Accept(RequestContext ctx)
        {
            HttpRequest2 request = new HttpRequest2(ctx.OR(), ConnectionHelper.GetConnectionLogger(ctx));
            request.SetAuthorization("Bearer " + ctx.La("token"));
            request.SetContentType("application/json");
            // /json/error/message is registered as the error message path for failed calls.
            request.GetErrorMessagePaths().Add("/json/error/message");
            // The field list passes through StringUtil.vH before it is appended to the query
            // string.
            request.SetUrl(peopleApiUrl + StringUtil.vH("emailAddresses,names,photos"));
            HttpRequest sender = new HttpRequest(request);
            RecordingListener listener = new RecordingListener();
            string response = listener.A(sender, "GET");
            JsonStream parser = new JsonStream(ctx);
            parser.WritePath("/json");
            parser.SetSink(this);
            parser.WriteValue(response, "/json");
        }

        public void Initialize(RequestContext ctx)
        {
            AttributeCollection2 record = ctx.OQ();
            record.Ne(true);
            StringUtil.Uk(ctx.OV(), record, false);
            ctx.OV().NR(new TypeMappingList());
            ctx.OV().ND(new CookieJar());
            string emails = "";
            // The loop runs LS times and adds a comma after every value except the last. Values a,
            // b and c give a,b,c, and with no values Emails stays an empty string.
            for (int i = 0; i < record.LS("emailAddresses.value"); i++)
            {
                if (i == record.LS("emailAddresses.value") - 1)
                {
                    emails += record.Xi("emailAddresses.value", i);
                }
                else
                {
                    emails = emails + record.Xi("emailAddresses.value", i) + ",";
                }
            }
            ctx.hS("Emails", emails);
            ctx.hS("Name", record.Lf("names.displayName"));
            ctx.hS("PhotoUrl", record.Lf("photos.url"));
            ctx.Oh();
        }
    }
}
