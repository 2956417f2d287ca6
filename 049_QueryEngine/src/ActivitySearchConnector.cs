/*
 * Searches activities by text: Execute validates query, language, maxresults, orderby and
 * pagetoken, builds the search URL from GooglePlusClient.BaseUrl and sends it with SendRequest.
 * The JSON reply goes into a new TextRequestChannel, and each element of /json/items has its
 * fields passed to context.HA and ends with an HT("Activity n") call. Fields under actor, object,
 * provider and access are flattened by concatenating the names on the path, with a trailing '#' on
 * names that come from array elements. The reader descends with f() and must return with ".." at
 * every level so later relative paths still resolve.
 */
namespace QueryEngine
{
    using System;

    internal class ActivitySearchConnector : GooglePlusClient, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            if (StringUtil.a())
            {
                StringUtil.mZ(context, null);
            }
            this.settings = context;
            // No trailing slash here: the query string follows directly as "?query=".
            string url = GooglePlusClient.BaseUrl + "activities";
            string query = context.Qz("query");
            if (StringUtil.yv(query))
            {
                throw new TimeParseException("Query parameter must be specified");
            }
            // query is mandatory and opens the query string, so every later parameter uses '&'.
            url = url + "?query=" + StringUtil.yf(query);
            string language = context.Qz("language");
            if (!StringUtil.yv(language))
            {
                url = url + "&language=" + StringUtil.yf(language);
            }
            string maxResults = StringUtil.Qs(context.Qz("maxresults"), "10");
            // The accepted range is 1 to 20, tighter than the 0 to 100 used for comments.
            if ((StringUtil.Qj(maxResults, 10) < 1) || (StringUtil.Qj(maxResults, 10) > 20))
            {
                throw new TimeParseException("MaxResults value must be in the range of 1 to 20");
            }
            url = url + "&maxResults=" + StringUtil.yf(maxResults);
            string orderBy = StringUtil.Qs(context.Qz("orderby"), "recent");
            // orderBy must match recent or best through Qn; no other value reaches the URL.
            if (!StringUtil.Qn(orderBy, "recent") && !StringUtil.Qn(orderBy, "best"))
            {
                throw new TimeParseException("OrderBy parameter must be one of these values: recent, best");
            }
            url = url + "&orderBy=" + StringUtil.yf(orderBy.ToLower());
            string pageToken = context.Qz("pagetoken");
            if (!StringUtil.yv(pageToken))
            {
                url = url + "&pageToken=" + StringUtil.yf(pageToken);
            }
            // No try/catch surrounds this call, so a SinkException from SendRequest leaves Execute
            // before any field is written.
            string response = this.SendRequest(GoogleServiceClient.GetVerb, null, null, url);
            this.jsonReader = new TextRequestChannel();
            this.jsonReader.i(true);
            this.jsonReader.h("CacheContent=true");
            this.jsonReader.h("ReturnRawString=false");
            this.jsonReader.SendText(response);
            // Read before moving into the items, then written again for every activity.
            string nextPageToken = this.ConvertDate("/json/nextPageToken/");
            this.jsonReader.f("/json/items");
            int itemCount = this.jsonReader.R();
            for (int rowIdx = 1; rowIdx <= itemCount; rowIdx++)
            {
                // Moves the reader onto the nth activity; fieldIdx then counts that object's own
                // fields from 0.
                this.jsonReader.f("./[" + rowIdx + "]");
                for (int fieldIdx = 0; fieldIdx < this.jsonReader.R(); fieldIdx++)
                {
                    string fieldName = this.jsonReader.n(fieldIdx);
                    string fieldValue = this.jsonReader.v(fieldIdx);
                    // These four top-level fields are objects and are walked one level down; any
                    // other field is written under its own name.
                    if ((fieldName.Equals("actor") || fieldName.Equals("object")) || (fieldName.Equals("provider") || fieldName.Equals("access")))
                    {
                        this.jsonReader.f("./" + fieldName);
                        for (int childIdx = 0; childIdx < this.jsonReader.R(); childIdx++)
                        {
                            string childName = this.jsonReader.n(childIdx);
                            string childValue = this.jsonReader.v(childIdx);
                            // An "items" child is an array: each element's fields get '#', e.g.
                            // access.items[1].type becomes "accessitemstype#".
                            if (childName.Equals("items"))
                            {
                                this.jsonReader.f("./" + childName);
                                // Array positions start at 1 in reader paths, unlike the 0-based
                                // field indexes used with n and v.
                                for (int i = 1; i <= this.jsonReader.R(); i++)
                                {
                                    this.jsonReader.f("./[" + i + "]");
                                    for (int j = 0; j < this.jsonReader.R(); j++)
                                    {
                                        string itemName = this.jsonReader.n(j);
                                        string itemValue = this.jsonReader.v(j);
                                        context.HA(fieldName + childName + itemName + "#", itemValue);
                                    }
                                    // Each ".." here returns from one element before the next
                                    // "./[i]" is tried.
                                    this.jsonReader.f("..");
                                }
                                this.jsonReader.f("..");
                            }
                            else if ((((childName.Equals("name") || childName.Equals("image")) || childName.Equals("actor")) || childName.Equals("replies")) || (childName.Equals("plusoners") || childName.Equals("resharers")))
                            {
                                // These children hold one more object level; for
                                // object.replies.totalItems the name is "objectrepliestotalItems".
                                this.jsonReader.f("./" + childName);
                                for (int k = 0; k < this.jsonReader.R(); k++)
                                {
                                    string propertyName = this.jsonReader.n(k);
                                    string propertyValue = this.jsonReader.v(k);
                                    // An image one level deeper adds a fourth name, e.g.
                                    // object.actor.image.url gives "objectactorimageurl".
                                    if (propertyName.Equals("image"))
                                    {
                                        this.jsonReader.f("./" + propertyName);
                                        for (int m = 0; m < this.jsonReader.R(); m++)
                                        {
                                            string columnName = this.jsonReader.n(m);
                                            string value = this.jsonReader.v(m);
                                            context.HA(fieldName + childName + propertyName + columnName, value);
                                        }
                                        // Back to the child object so k continues over its
                                        // remaining properties.
                                        this.jsonReader.f("..");
                                    }
                                    else
                                    {
                                        context.HA(fieldName + childName + propertyName, propertyValue);
                                    }
                                }
                                this.jsonReader.f("..");
                            }
                            else if (childName.Equals("attachments"))
                            {
                                this.jsonReader.f("./" + childName);
                                // Attachments are 1-based array elements; their image, fullImage
                                // and embed objects are flattened one more level with '#', e.g.
                                // "objectattachmentsfullImageurl#", and other attachment fields
                                // give names like "objectattachmentsdisplayName#".
                                for (int n = 1; n <= this.jsonReader.R(); n++)
                                {
                                    this.jsonReader.f("./[" + n + "]");
                                    for (int attachmentIdx = 0; attachmentIdx < this.jsonReader.R(); attachmentIdx++)
                                    {
                                        string attachmentName = this.jsonReader.n(attachmentIdx);
                                        string attachmentValue = this.jsonReader.v(attachmentIdx);
                                        if ((attachmentName.Equals("image") || attachmentName.Equals("fullImage")) || attachmentName.Equals("embed"))
                                        {
                                            this.jsonReader.f("./" + attachmentName);
                                            for (int mediaIdx = 0; mediaIdx < this.jsonReader.R(); mediaIdx++)
                                            {
                                                string mediaName = this.jsonReader.n(mediaIdx);
                                                string mediaValue = this.jsonReader.v(mediaIdx);
                                                context.HA(fieldName + childName + attachmentName + mediaName + "#", mediaValue);
                                            }
                                            this.jsonReader.f("..");
                                        }
                                        else
                                        {
                                            context.HA(fieldName + childName + attachmentName + "#", attachmentValue);
                                        }
                                    }
                                    this.jsonReader.f("..");
                                }
                                this.jsonReader.f("..");
                            }
                            else
                            {
                                // Plain children such as actor.displayName become
                                // "actordisplayName".
                                context.HA(fieldName + childName, childValue);
                            }
                        }
                        // Returning to the item after the nested walk keeps fieldIdx valid for the
                        // item's remaining fields.
                        this.jsonReader.f("..");
                    }
                    else
                    {
                        context.HA(fieldName, fieldValue);
                    }
                }
                context.HA("nextpagetoken", nextPageToken);
                context.HT("Activity " + rowIdx, null);
                // Steps back to /json/items so the next "./[n+1]" resolves.
                this.jsonReader.f("..");
            }
        }

        public string GetDescription()
        {
            string str = "";
            return str;
        }

        public ActivitySearchConnector()
        {
        }
    }
}
