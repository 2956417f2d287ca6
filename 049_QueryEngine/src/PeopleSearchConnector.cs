/*
 * Searches people by text: Execute checks query, language, maxresults and pagetoken, sends the
 * people search URL through SendRequest and loads the JSON reply into a new TextRequestChannel.
 * Each element of /json/items has its fields passed to context.HA and ends with an HT("People n")
 * call; name and image children are flattened into joined names, list fields are written per
 * element with a trailing '#', and the page token is repeated for every person. Every f() into a
 * child node is undone with ".." before the next field is read.
 */
namespace QueryEngine
{
    using System;

    internal class PeopleSearchConnector : GooglePlusClient, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            if (StringUtil.a())
            {
                StringUtil.mZ(context, null);
            }
            this.settings = context;
            string url = GooglePlusClient.BaseUrl + "people/";
            string query = context.Qz("query");
            if (StringUtil.yv(query))
            {
                throw new TimeParseException("Query parameter must be specified");
            }
            // Appending "?query=" after "people/" yields a path ending in "people/?query=".
            url = url + "?query=" + StringUtil.yf(query);
            string language = context.Qz("language");
            if (!StringUtil.yv(language))
            {
                url = url + "&language=" + StringUtil.yf(language);
            }
            string maxResults = StringUtil.Qs(context.Qz("maxresults"), "10");
            // Same 1 to 20 range as the activity search.
            if ((StringUtil.Qj(maxResults, 10) < 1) || (StringUtil.Qj(maxResults, 10) > 20))
            {
                throw new TimeParseException("MaxResults value must be in the range of 1 to 20");
            }
            url = url + "&maxResults=" + StringUtil.yf(maxResults);
            string pageToken = context.Qz("pagetoken");
            if (!StringUtil.yv(pageToken))
            {
                url = url + "&pageToken=" + StringUtil.yf(pageToken);
            }
            // No try/catch here, so a SinkException from SendRequest ends Execute before any field
            // is written.
            string response = this.SendRequest(GoogleServiceClient.GetVerb, null, null, url);
            this.jsonReader = new TextRequestChannel();
            this.jsonReader.i(true);
            this.jsonReader.h("CacheContent=true");
            this.jsonReader.h("ReturnRawString=false");
            this.jsonReader.SendText(response);
            // Read once, before moving into the items.
            string nextPageToken = this.ConvertDate("/json/nextPageToken/");
            this.jsonReader.f("/json/items");
            int itemCount = this.jsonReader.R();
            for (int rowIdx = 1; rowIdx <= itemCount; rowIdx++)
            {
                // Items are 1-based in reader paths; fields inside an item are 0-based.
                this.jsonReader.f("./[" + rowIdx + "]");
                for (int fieldIdx = 0; fieldIdx < this.jsonReader.R(); fieldIdx++)
                {
                    string fieldName = this.jsonReader.n(fieldIdx);
                    string fieldValue = this.jsonReader.v(fieldIdx);
                    if (fieldName.Equals("name") || fieldName.Equals("image"))
                    {
                        this.jsonReader.f("./" + fieldName);
                        // For example, name.givenName becomes "namegivenName".
                        for (int i = 0; i < this.jsonReader.R(); i++)
                        {
                            string childName = this.jsonReader.n(i);
                            string childValue = this.jsonReader.v(i);
                            // As in the single-person lookup, the value written is the child
                            // value alone.
                            context.HA(fieldName + childName, childValue);
                        }
                        this.jsonReader.f("..");
                    }
                    else if (((fieldName.Equals("emails") || fieldName.Equals("urls")) || fieldName.Equals("organizations")) || fieldName.Equals("placesLived"))
                    {
                        // These fields are arrays of objects: emails[2].value is written as
                        // "emailsvalue#", so every element reuses the same name.
                        this.jsonReader.f("./" + fieldName);
                        for (int j = 1; j <= this.jsonReader.R(); j++)
                        {
                            this.jsonReader.f("./[" + j + "]");
                            for (int k = 0; k < this.jsonReader.R(); k++)
                            {
                                string childName = this.jsonReader.n(k);
                                string childValue = this.jsonReader.v(k);
                                context.HA(fieldName + childName + "#", childValue);
                            }
                            this.jsonReader.f("..");
                        }
                        this.jsonReader.f("..");
                    }
                    else if (fieldName.Equals("languagesSpoken"))
                    {
                        this.jsonReader.f("./" + fieldName);
                        // languagesSpoken holds plain values; all of them go to
                        // "languagesspoken#", which is lower-cased unlike the other joined names.
                        for (int m = 0; m < this.jsonReader.R(); m++)
                        {
                            string language2 = this.jsonReader.v(m);
                            context.HA("languagesspoken#", language2);
                        }
                        this.jsonReader.f("..");
                    }
                    else
                    {
                        // Any other field, including nested ones not named above, is written with
                        // its value from v under its own name.
                        context.HA(fieldName, fieldValue);
                    }
                }
                context.HA("nextpagetoken", nextPageToken);
                context.HT("People " + rowIdx, null);
                // Returns to /json/items so the next "./[n+1]" resolves.
                this.jsonReader.f("..");
            }
        }

        public string GetDescription()
        {
            string str = "";
            return str;
        }

        public PeopleSearchConnector()
        {
        }
    }
}
