using System.Collections.Generic;

namespace DataProvider
{
    internal class CheckJobStatusOperation : IIdentified, IPageLoader
    {
        private RequestContext m_pRow;

        public void Accept(RequestContext pRow)
        {
            m_pRow = pRow;
            string value = pRow.Get("JobId");
            var pBody = new JsonBody();
            pBody.Set("/json/async_job_id", value, JsonFieldNames<JsonNode>.StringValue);

            // create a new request
            var request = new DropboxRequest(pRow);
            request.InitializeRequest(pBody.ToString(),
                "https://api.dropboxapi.com/2/sharing/check_job_status");
            request.Writer.AttachTarget(this);
            request.ExecuteRequest("post");
        }

        public string GetIdentifier()
        {
            string stringValue = null;

            return stringValue;
        }

        public void Initialize(RequestContext pRow)
        {
            // extracted value
            AttributeCollection2 pResult = m_pRow.GetRecord();

            // grab the JSON tag property -> tag
            string tag = pResult.Get(".tag");

            // clear the fields
            pResult.Remove("*");
            // clear the JSON field collection
            pResult.GetJsonFieldsForWriting().Clear();

            // write the tag as the Status field so it appears in the returned results.
            pResult.Set("Status", tag);
            m_pRow.ApplyChanges();
        }

        public void ConfigureSink(RecordList2<AttributeCollection2> records)
        {
        }
    }
}
