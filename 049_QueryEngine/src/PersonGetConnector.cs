/*
 * Fetches one person by id: Execute validates userid and authtoken, sends the request with
 * SendRequest and reads the top-level fields of the JSON reply from a new TextRequestChannel,
 * passing them to context.HA. Nested name and image objects, the list fields and languagesSpoken
 * are flattened in the same way as in the people search, and one HT call labelled with the user id
 * ends the call.
 */
namespace QueryEngine
{
    using System;

    internal class PersonGetConnector : GooglePlusClient, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            if (StringUtil.a())
            {
                StringUtil.mZ(context, null);
            }
            this.settings = context;
            string url = GooglePlusClient.BaseUrl + "people/";
            string userId = context.Qz("userid");
            if (StringUtil.yv(userId))
            {
                throw GoogleErrorMessages.CreateError("PlusPeopleGetException", "The UserId parameter must be specified.", new object[0]);
            }
            url = url + StringUtil.yf(userId);
            string accessToken = context.Qz("authtoken");
            // The id "me" needs a token; any other id is sent with whatever authtoken holds.
            if (userId.Equals("me") && StringUtil.yv(accessToken))
            {
                throw GoogleErrorMessages.CreateError("PlusPeopleGetException", "The OAuth authtoken must be specified if the user Id is 'me'.", new object[0]);
            }
            string response = "";
            try
            {
                // Unlike the list connectors, the access token is passed as SendRequest's third
                // argument.
                response = this.SendRequest(GoogleServiceClient.GetVerb, null, accessToken, url);
            }
            catch (SinkException ex)
            {
                if (!StringUtil.yv(response))
                {
                    throw new TimeParseException(response);
                }
                this.HandleError(ex);
            }
            this.jsonReader = new TextRequestChannel();
            this.jsonReader.i(true);
            this.jsonReader.h("CacheContent=true");
            this.jsonReader.h("ReturnRawString=false");
            this.jsonReader.SendText(response);
            // The reply's root object is walked directly; there is no items list or page token.
            this.jsonReader.f("/json/");
            // Counted once; the nested walks below each return to the root with "..", which keeps
            // i valid.
            int fieldCount = this.jsonReader.R();
            for (int i = 0; i < fieldCount; i++)
            {
                string fieldName = this.jsonReader.n(i);
                string fieldValue = this.jsonReader.v(i);
                if (fieldName.Equals("name") || fieldName.Equals("image"))
                {
                    // For example, image.url becomes "imageurl".
                    this.jsonReader.f("./" + fieldName);
                    for (int j = 0; j < this.jsonReader.R(); j++)
                    {
                        string childName = this.jsonReader.n(j);
                        string childValue = this.jsonReader.v(j);
                        // The column value is the child value alone.
                        context.HA(fieldName + childName, childValue);
                    }
                    this.jsonReader.f("..");
                }
                else if (((fieldName.Equals("emails") || fieldName.Equals("urls")) || fieldName.Equals("organizations")) || fieldName.Equals("placesLived"))
                {
                    this.jsonReader.f("./" + fieldName);
                    // Array elements are 1-based; each element's fields get '#', e.g.
                    // urls[1].value gives "urlsvalue#".
                    for (int k = 1; k <= this.jsonReader.R(); k++)
                    {
                        this.jsonReader.f("./[" + k + "]");
                        for (int m = 0; m < this.jsonReader.R(); m++)
                        {
                            string childName = this.jsonReader.n(m);
                            string childValue = this.jsonReader.v(m);
                            context.HA(fieldName + childName + "#", childValue);
                        }
                        this.jsonReader.f("..");
                    }
                    this.jsonReader.f("..");
                }
                else if (fieldName.Equals("languagesSpoken"))
                {
                    this.jsonReader.f("./" + fieldName);
                    for (int n = 0; n < this.jsonReader.R(); n++)
                    {
                        string language = this.jsonReader.v(n);
                        // All spoken languages share the lower-case name "languagesspoken#".
                        context.HA("languagesspoken#", language);
                    }
                    this.jsonReader.f("..");
                }
                else
                {
                    context.HA(fieldName, fieldValue);
                }
            }
            // One HT call per Execute, labelled with the requested id, e.g. "Get person me".
            context.HT("Get person " + userId, null);
        }

        public string GetDescription()
        {
            string str = "";
            return str;
        }

        public PersonGetConnector()
        {
        }
    }
}
