/*
 * SharingJobBase posts a Dropbox sharing request. When the reply's tag is async_job_id, it polls
 * check_job_status until the status is complete or twenty checks have run. status and asyncJobId
 * are set only in Initialize, so every check in PostAndWaitForJob depends on the parsed responses
 * reaching this object. The last status seen is written to Status.
 */
namespace DataProvider 
{
    class SharingJobBase : IPageLoader
    {
        internal void PostAndWaitForJob(RequestContext ctx, string url, JsonBody json)
        {
            DropboxRequest restEx = new DropboxRequest(ctx);
            restEx.InitializeRequest(json.ToString(), url);
            restEx.Writer.AttachTarget(this);
            // The response text is parsed from /json with this object given through qP. The status
            // test below reads fields that only Initialize sets.
            string serviceUrl = restEx.ExecuteAsUtf8("post");
            PagedJsonHandler streamParse = new PagedJsonHandler(ctx);
            streamParse.qP(this);
            streamParse.T(serviceUrl, "/json");


            // we need to check the async_job_status if it still in progress
            if (StringUtil.tA(status, "async_job_id") && !StringUtil.vO(this.asyncJobId))
            {
                // async job in progress, keep checking the status until it's complete
                for(int retryCount = 0; retryCount < 20; retryCount++)
                {
                    // give the job time to progress before checking its status again
                    System.Threading.Thread.Sleep(1000);
                    json = new JsonBody();
                    // Each check sends only the job id taken from the first response.
                    json.U("/json/async_job_id", this.asyncJobId, JsonFieldNames<JsonNode>.ags);
                    restEx = new DropboxRequest(ctx);
                    restEx.InitializeRequest(json.ToString(), "https://api.dropboxapi.com/2/sharing/check_job_status");
                    serviceUrl = restEx.ExecuteAsUtf8("post");
                    streamParse = new PagedJsonHandler(ctx);
                    streamParse.qP(this);
                    streamParse.T(serviceUrl, "/json");
                    // With at most 20 checks one second apart, the wait is bounded at about twenty
                    // seconds plus request time. If the job is still running, that last status is
                    // reported.
                    if (StringUtil.tA(status, "complete"))
                    {
                        // response complete, stop the retry
                        break;
                    }
                }
            }


            if (status != null)
            {
                ctx.OV().XP("Status", status);
            }
            ctx.Oh();
        }
		
        /// <summary>
        /// Holds the _tag of the most recently parsed response.
        /// </summary>
        private string status = "";
        /// <summary>
        /// Set once from the first response that supplies it; later parses leave it unchanged, so
        /// every status check uses the original job id.
        /// </summary>
        private string asyncJobId = "";
        
        public void Initialize(RequestContext ctx)
        {
            status = ctx.OV().Lf("_tag");
            if (StringUtil.vO(this.asyncJobId))
            {
                this.asyncJobId = ctx.OV().Lf("async_job_id");
            }
        }
		
        public void ConfigureSink(RecordList2<AttributeCollection2> ctx)
        {}

    }
}
