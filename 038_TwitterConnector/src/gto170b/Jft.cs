/*
 * Reads the API rate-limit status and writes one output per resource entry. GetRateLimitStatus
 * sends a GET, optionally filtered by resources, through q.t, then loads the response into the Rm
 * field reader and positions it at /json/resources. WriteResources walks the two levels below that
 * node with 1-based indexes. For each entry, WriteLimits copies remaining, reset and limit, then
 * the api_request name is added and a.Ig() is called. Ou disposes reader in its finally block.
 */
using System;
using System.Web;

using gnu.AA;

namespace gto170b
{
    class Jft : JRt, Ry
    {
        /// <summary>
        /// The one reader is shared by GetRateLimitStatus, WriteResources and WriteLimits, which
        /// all move and read through it.
        /// </summary>
        private Rm reader = new Rm();

        /// <summary>
        /// After the request check, reader.Dispose() runs on every exit, including after an
        /// exception from GetRateLimitStatus has been wrapped in vy.
        /// </summary>
        public void Ou(JJE context)
        {
            a = context;

            RC request = new RC(a.Im());
            try
            {
                GetRateLimitStatus(request);
            }
            catch (Exception ex)
            {
                throw new vy(vR.dL(ex));
            }
            finally
            {
                bool closed = request.i();
                if (!closed)
                {
                    request.t();
                }
                reader.Dispose();
            }
        }

        private void GetRateLimitStatus(RC request)
        {
            o();

            // Build request
            string url = "https://api.twitter.com/1.1/application/rate_limit_status.json";
            JPR parameters = new JPR();

            bool skip = vR.hT(a.AH("resources"));
            if (!skip)
            {
                parameters.y("resources", a.AH("resources"));
            }
            // Unlike the other operations, this one sends through q.t and also passes the context
            // a.
            q.t(request, "GET", url, parameters, a);

            reader.n("ReturnRawString=False");
            // Any exception from loading or positioning the reader is discarded. parsed then stays
            // false, WriteResources is skipped, and Ou ends with no output and no error.
            bool parsed = false;
            try
            {
                reader.o(true);
                reader.U(request.r());
                reader.k("/json/resources");
                parsed = true;
            }
            catch (Exception)
            {
            }
            skip = !parsed;
            if (!skip)
            {
                WriteResources();
            }
        }

        private void WriteResources()
        {
            // Indexes run from 1 up to and including the count. With 2 resource groups of 3
            // entries each, the inner body runs 6 times and a.Ig() is called 6 times, using paths
            // such as /json/resources/[2]/[3].
            int count = reader.n();
            int i = 1;
            while (i <= count)
            {
                reader.k("/json/resources/[" + i + "]");
                int innerCount = reader.n();
                int j = 1;
                while (j <= innerCount)
                {
                    WriteLimits("/json/resources/[" + i + "]/[" + j + "]");
                    // WriteLimits reads by full path, so the reader is moved to the entry itself
                    // only afterwards, and reader.t() then supplies the api_request value.
                    reader.k("/json/resources/[" + i + "]/[" + j + "]");
                    a.KF("api_request", reader.t());
                    a.Ig();
                    j++;
                }
                i++;
            }
        }

        protected internal void WriteLimits(string path)
        {
            string value = o(path + "/remaining", reader);
            // A value equal to the text "null" skips the field, so an entry can produce output
            // without some of these fields.
            bool hasValue = !value.Equals("null");
            if (hasValue)
            {
                a.KF("remaining_requests", value);
            }

            value = o(path + "/reset", reader);
            hasValue = !value.Equals("null");
            if (hasValue)
            {
                // reset is read as seconds since the Unix epoch; "3600" gives one hour after it.
                // long.Parse throws on non-numeric text, and because WriteResources runs outside
                // the parse try block, that exception reaches Ou and is wrapped in vy. The
                // constructed DateTime has Unspecified kind, which ToLocalTime treats as UTC
                // before shifting it into the machine's zone.
                long seconds = long.Parse(value);
                DateTime resetTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                resetTime = resetTime.AddSeconds(seconds);
                a.KF("reset_time_seconds", value);
                // reset_time is formatted by DateTime.ToString, so its text follows the current
                // culture, while reset_time_seconds keeps the raw value.
                a.KF("reset_time", resetTime.ToLocalTime().ToString());
            }

            value = o(path + "/limit", reader);
            hasValue = !value.Equals("null");
            if (hasValue)
            {
                a.KF("limit", value);
            }
        }

        public string sc()
        {
            Jih info = new Jih();
            info.cq("<rsb:info desc='Retrieves all the lists a user is subscribed to.'>");
            info.cq(det);

            info.cq("<input name='resources' desc='The resources you want to get the remaining rate limits for.' />");

            info.cq(deu);

            info.cq("<output name='api_request' desc='The api request the rate limit information returned goes with.'/>");
            info.cq("<output name='remaining_requests' desc='The number of remaining available api requests.'/>");
            info.cq("<output name='reset_time' desc='When your available api requests will reset.'/>");
            info.cq("<output name='reset_time_seconds' desc='The time in seconds since 1/1/1970 when your remaining api requests will be reset.'/>");
            info.cq("<output name='limit' desc='Your limit of total api requests per rate limit window.'/>");

            info.cq("</rsb:info>");

            string result = info.ToString();

            return result;
        }
    }
}
