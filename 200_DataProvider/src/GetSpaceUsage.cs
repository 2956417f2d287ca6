/*
 * GetSpaceUsage posts to the Dropbox users/get_space_usage endpoint with the literal body text
 * null and this object attached to the writer. Initialize reads the resulting record and reports
 * Used. It also reports Allocated when allocation_.tag passes the StringSlicer.I test against
 * individual.
 */
namespace DataProvider {
	class GetSpaceUsage : IIdentified, IPageLoader
    {        
        public void Accept(RequestContext ctx)
        {   
            DropboxRequest restSrv = new DropboxRequest(ctx);
            restSrv.InitializeRequest("null", "https://api.dropboxapi.com/2/users/get_space_usage");
            restSrv.Writer.AttachTarget(this);            
            restSrv.ExecuteRequest("post");
        }

        public string GetIdentifier()
        {
            string target = null;
            return target;
        }

        public void Initialize(RequestContext ctx)
        {
            string usedSpace = ctx.OV().Lf("used");
            ctx.hS("Used", usedSpace);
            string allocationTag = ctx.OV().Lf("allocation_.tag"); 
            // Allocated is reported only for individual allocations, and other allocation tags
            // leave it unset.
            if (StringSlicer.I(allocationTag, "individual"))
            {
                string allocated = ctx.OV().Lf("allocation_allocated");
                ctx.hS("Allocated", allocated);
            }
            ctx.Oh();
        }

        public void ConfigureSink(RecordList2<AttributeCollection2> ctx)
        {}

    }
}
