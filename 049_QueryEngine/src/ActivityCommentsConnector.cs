/*
 * Lists the comments on one activity: Execute checks the activityid, maxresults, sortorder and
 * pagetoken inputs, builds a comments URL from GooglePlusClient.BaseUrl, fetches it with
 * SendRequest and loads the JSON reply into a new TextRequestChannel. It then walks /json/items
 * and passes each comment's fields to context.HA, flattening nested objects by joining parent and
 * child names, and ends each comment with an HT("Comment n") call. The reader moves into child
 * nodes with f() and back with "..", so each descent must be matched by a return before the next
 * field or item is read.
 */
namespace QueryEngine
{
    using System;

    internal class ActivityCommentsConnector : GooglePlusClient, ICommand
    {
        public void Execute(RequestContext2 context)
        {
            if (StringUtil.a())
            {
                StringUtil.mZ(context, null);
            }
            this.settings = context;
            // The activity id and the /comments segment are appended after this base, so the
            // trailing slash is needed.
            string url = GooglePlusClient.BaseUrl + "activities/";
            string activityId = context.Qz("activityid");
            if (StringUtil.yv(activityId))
            {
                throw GoogleErrorMessages.CreateError("PlusCommentListException", "The ActivityId parameter must be specified.", new object[0]);
            }
            // The query string starts here with alt=json, which is why every later parameter is
            // appended with '&'.
            url = url + StringUtil.yf(activityId) + "/comments?alt=json";
            string maxResults = StringUtil.Qs(context.Qz("maxresults"), "20");
            // Values outside 0 to 100 stop the call before any request is sent.
            if ((StringUtil.Qj(maxResults, 10) < 0) || (StringUtil.Qj(maxResults, 10) > 100))
            {
                throw new TimeParseException("MaxResults value must be in the range of 0 to 100");
            }
            url = url + "&maxResults=" + StringUtil.yf(maxResults);
            string sortOrder = StringUtil.Qs(context.Qz("sortorder"), "ascending");
            if ((!StringUtil.yv(sortOrder) && !StringUtil.Qn(sortOrder, "ascending")) && !StringUtil.Qn(sortOrder, "descending"))
            {
                throw GoogleErrorMessages.CreateError("PlusCommentListException", "SortOrder must be one of these values: ascending or descending", new object[0]);
            }
            // The order is sent lower-cased, whatever case the caller used.
            url = url + "&sortOrder=" + StringUtil.yf(sortOrder.ToLower());
            string pageToken = context.Qz("pagetoken");
            if (!StringUtil.yv(pageToken))
            {
                url = url + "&pageToken=" + StringUtil.yf(pageToken);
            }
            string response = "";
            try
            {
                response = this.SendRequest(GoogleServiceClient.GetVerb, null, null, url);
            }
            catch (SinkException ex)
            {
                if (!StringUtil.yv(response))
                {
                    throw new TimeParseException(response);
                }
                this.HandleError(ex);
            }
            // A new reader is made on every call and kept in the jsonReader field, so nothing from
            // an earlier Execute is reused.
            this.jsonReader = new TextRequestChannel();
            this.jsonReader.i(true);
            this.jsonReader.h("CacheContent=true");
            this.jsonReader.h("ReturnRawString=false");
            this.jsonReader.SendText(response);
            // The page token is read once, before the reader moves into /json/items, and is then
            // repeated for every comment.
            string nextPageToken = this.ConvertDate("/json/nextPageToken/");
            this.jsonReader.f("/json/items");
            int itemCount = this.jsonReader.R();
            // Items are addressed 1-based in "./[n]" paths, while fields inside a node are taken
            // 0-based by index through n and v.
            for (int rowIdx = 1; rowIdx <= itemCount; rowIdx++)
            {
                this.jsonReader.f("./[" + rowIdx + "]");
                for (int fieldIdx = 0; fieldIdx < this.jsonReader.R(); fieldIdx++)
                {
                    string fieldName = this.jsonReader.n(fieldIdx);
                    string fieldValue = this.jsonReader.v(fieldIdx);
                    // "actor", "object" and "inReplyTo" are nested; an image child is flattened one
                    // level further, e.g. "actorimageurl".
                    if (fieldName.Equals("actor") || fieldName.Equals("object"))
                    {
                        this.jsonReader.f("./" + fieldName);
                        for (int childIdx = 0; childIdx < this.jsonReader.R(); childIdx++)
                        {
                            string childName = this.jsonReader.n(childIdx);
                            string childValue = this.jsonReader.v(childIdx);
                            if (childName.Equals("image"))
                            {
                                this.jsonReader.f("./" + childName);
                                for (int i = 0; i < this.jsonReader.R(); i++)
                                {
                                    string columnName = this.jsonReader.n(i);
                                    string value = this.jsonReader.v(i);
                                    context.HA(fieldName + childName + columnName, value);
                                }
                                this.jsonReader.f("..");
                            }
                            else
                            {
                                context.HA(fieldName + childName, childValue);
                            }
                        }
                        // Returning to the item here keeps the next fieldIdx pointing at the
                        // comment's own fields, not at the nested object.
                        this.jsonReader.f("..");
                    }
                    else if (fieldName.Equals("inReplyTo"))
                    {
                        this.jsonReader.f("./" + fieldName);
                        // inReplyTo is walked as an array; each element's fields get a trailing
                        // '#', e.g. its id becomes "inReplyToid#", so several elements reuse one
                        // name.
                        for (int j = 1; j <= this.jsonReader.R(); j++)
                        {
                            this.jsonReader.f("./[" + j + "]");
                            for (int k = 0; k < this.jsonReader.R(); k++)
                            {
                                string columnName = this.jsonReader.n(k);
                                string value = this.jsonReader.v(k);
                                context.HA(fieldName + columnName + "#", value);
                            }
                            this.jsonReader.f("..");
                        }
                        this.jsonReader.f("..");
                    }
                    else
                    {
                        context.HA(fieldName, fieldValue);
                    }
                }
                context.HA("nextpagetoken", nextPageToken);
                context.HT("Comment " + rowIdx, null);
                // Back to /json/items so the next "./[n+1]" path resolves against the list.
                this.jsonReader.f("..");
            }
        }

        public string GetDescription()
        {
            string str = "";
            return str;
        }

        public ActivityCommentsConnector()
        {
        }
    }
}
