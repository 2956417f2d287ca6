/*
 * Posts a JSON body to a Dropbox sharing endpoint. If the reply names an asynchronous job, d polls
 * the job-status endpoint until it reports complete, then writes the last status to the output
 * row. Hw receives each parsed record and updates status and asyncJobId, and d reads both after
 * each parse.
 */
namespace rxo200P {
internal class WBL : WV {
    internal void d(iVj context, string url, iPT body) {
        WBO request = new WBO(context);
        request.F(body.ToString(), url);
        request.P.Nx(this);
        string response = request.I("post");
        Wg parser = new Wg(context);
        parser.F((WV)this);
        parser.F(response, "/json");
        // Polling is capped at 20 attempts a second apart; after that the last seen status is
        // reported even if not complete.
        if (LF.CY(status, "async_job_id") && !LF.Sk(asyncJobId)) {
            for (int attempt = 0; attempt < 20; attempt++) {
                System.Threading.Thread.Sleep(1000);
                iPT checkBody = new iPT();
                checkBody.bz("{\"async_job_id\":\"").bz(asyncJobId).bz("\"}");
                // The same request object is reused for every poll; only its body and URL change.
                request.h.t(checkBody.ToString());
                request.R.Av("https://api.dropboxapi.com/2/sharing/check_job_status");
                response = request.I("post");
                parser = new Wg(context);
                parser.F((WV)this);
                parser.F(response, "/json");
                if (LF.CY(status, "complete")) {
                    break;
                }
            }
        }
        // If Hw left status null, no Status value is written.
        if (status != null) {
            context.Ka().PN("Status", status);
        }
        context.KP();
    }
    public void Hw(iVj context) {
        status = context.Ka().bP("_tag");
        // The job id is captured once, so later status replies cannot overwrite it.
        if (LF.Sk(asyncJobId)) {
            asyncJobId = context.Ka().bP("async_job_id");
        }
    }
    public void Hy(ked<iBq> items) {
    }
    private string status = "";
    private string asyncJobId = "";
}
}
