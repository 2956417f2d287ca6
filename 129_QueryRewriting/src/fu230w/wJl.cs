/*
 * Wraps one server-side search job. P creates a job by posting the search parameters with
 * exec_mode blocking and an auto_cancel of five times the Timeout setting, then records the
 * returned sid and an expiry. The public constructor instead attaches to an existing job id. y
 * fetches a slice of results as CSV by count and offset, and acts as its own row handler so it can
 * count rows while passing each one to the caller's handler. The shared settings row is rewritten
 * by each request, so url and requesttype reflect only the last call.
 */
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJl : evdefen.odbc.core.hhE
    {
        private readonly wSl settings;
        private readonly RoP context;
        private readonly wnD provider;
        private readonly string baseUrl;
        private string jobId;
        private long expiresAt;
        /// <summary>
        /// Counts the rows seen in the current y call; it is reset at the start of each call.
        /// </summary>
        private int rowCount = 0;
        private hhE handler;

        public wJl(RoP runtime, wSl requestSettings, wnD dataProvider, string existingJobId) : this(runtime, requestSettings, dataProvider)
        {
            // Attaching needs an id: when DK.cr holds for existingJobId, a 500 error is thrown.
            if (DK.cr(existingJobId))
            {
                throw new evdefen.odbc.core.cG("500", "JobID cannot be null.");
            }

            jobId = existingJobId;
        }

        private wJl(RoP runtime, wSl requestSettings, wnD dataProvider)
        {
            provider = dataProvider;
            context = runtime;
            settings = requestSettings;
            baseUrl = requestSettings.la("baseurl");
        }

        public static wJl P(RoP runtime, wSl requestSettings, wnD dataProvider, wwc parameters)
        {
            wJl job = new wJl(runtime, requestSettings, dataProvider).CreateJob(parameters, requestSettings.la("OTHER:TABLEPATH"));
            return job;
        }

        private wJl CreateJob(wwc parameters, string tablePath)
        {
            settings.DD("repeatelementxpath", "/json");
            settings.DD("url", baseUrl + tablePath);
            // For example, a Timeout of 60 gives auto_cancel 300 and an expiry 300000 units after
            // now, which wJJ compares with the cache timeout.
            int autoCancel = DK.cb(settings.la("Timeout"), 60) * 5;
            parameters.T("output_time_format", wKa.q);
            parameters.T("exec_mode", "blocking");
            parameters.T("output_mode", "json");
            parameters.T("auto_cancel", autoCancel + "");
            parameters.T("truncate_report", "0");
            settings.DD("postdata", wKa.d(parameters));
            settings.DD("requesttype", "post");
            provider.N("json");
            // The expiry is taken from the clock before the request runs.
            expiresAt = cK.N().vF() + autoCancel * 1000L;
            wSl[] rows = context.Wn(provider, settings);
            // No rows, or a first row whose sid satisfies DK.cr, throws; otherwise that sid
            // becomes the job id.
            if (rows.Length == 0 || DK.cr(rows[0].la("sid")))
            {
                throw new evdefen.odbc.core.cG("500", "Could not create job.");
            }

            jobId = rows[0].la("sid");
            return this;
        }

        /// <summary>
        /// Returns how many rows reached the handler. handler is cleared after the request, so il
        /// is meant to run only during this call.
        /// </summary>
        public int y(hhE rowHandler, int count, int offset)
        {
            rowCount = 0;
            handler = rowHandler;
            wwc query = new wwc();
            query.T("output_mode", "csv");
            query.T("count", "" + count);
            query.T("offset", "" + offset);
            // For example, count 100 and offset 200 ask for at most 100 results starting at
            // position 200 of this job.
            settings.DD("url", baseUrl + settings.la("OTHER:TABLEPATH") + "/" + jobId + "/results?" + wKa.d(query));
            settings.DD("requesttype", "get");
            provider.N("csv");
            context.hl(provider, settings, this);
            handler = null;
            int result = rowCount;
            return result;
        }

        public void il(wSl row)
        {
            rowCount++;
            handler.il(row);
        }

        public string N()
        {
            string result = jobId;
            return result;
        }

        public long P()
        {
            long result = expiresAt;
            return result;
        }
    }
}
