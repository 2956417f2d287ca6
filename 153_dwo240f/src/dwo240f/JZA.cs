/*
 * Posts a JSON body through JZO and parses the reply with a Wu that is handed this object, so gY
 * can copy the reply's "_tag" into status and pick up async_job_id. When status and the job id
 * call for it, n sends a check-status POST carrying that id, sleeping one second before each of up
 * to 20 tries, and stops early once status matches "complete". After that it writes Status and
 * pushes one output item. JZN and JZr supply the JSON and the URL.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class JZA : WW
    {
		private System.String status = "";
		
		private System.String asyncJobId = "";

		internal void n(RSBContext context, System.String url, OD json)
        {
			JZO req = new JZO(context);

            req.d(json.ToString(), url);
			req.I.TD(this);

            System.String result = req.w("post");

			Wu r = new Wu(context);
			r.ux(this);
            r.gP(result, "/json");

			// An async reply starts polling, with at most 20 status checks a second apart.
			if (LA.NL(this.status, "async_job_id") && !LA.Gh(asyncJobId))
			{
				for (int i = 0; (i < 20); i++)
				{
                    System.Threading.Thread.Sleep(1000);
                    // The body is rebuilt on every try, so it holds only the job id.
                    json = new OD();
                    json.v("/json/async_job_id", asyncJobId, Wr<WP>.c);

                    req = new JZO(context);

                    req.d(json.ToString(), "https://api.dropboxapi.com/2/sharing/check_job_status");

                    result = req.w("post");

					r = new Wu(context);
					r.ux(this);
                    r.gP(result, "/json");

                    if (LA.NL(this.status, "complete"))
                    {
                        break;
                    }
				}				
			}
			
			if (this.status != null)
            {
            	context.GetOutputItem().SetAttr("Status", this.status);
			}

			context.PushItem();
		}
		
		public void gY(RSBContext context)
		{
			this.status = context.GetOutputItem().GetAttr("_tag");
			if (LA.Gh(asyncJobId))
			{
				asyncJobId = context.GetOutputItem().GetAttr("async_job_id");
			}
		}

        public void gX(gEA<RSBItem> outputTable)
        {
	    }
	}
}
