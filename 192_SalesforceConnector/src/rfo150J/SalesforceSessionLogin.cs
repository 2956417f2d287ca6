/*
 * Logs in by dispatching qZB with itself as the kk handler. BG adds each reported item to a
 * private list, and Login then takes the session id and server URL from the first entry. The
 * expiry is stored as ticks, for example now plus 10 × TicksPerMinute for ten minutes.
 */
using rsbagent;
using System;

namespace rfo150J {
    class SalesforceSessionLogin : kk {
        public String SessionId = "";
        public String ServerUrl = "";
        public String SessionExpires = "";
        private quj results = new quj();
        public SalesforceSessionLogin() { }

        public void Login(qrv context, qod input, int timeoutMinutes)
        {
            qov items = ((qrY)context).I();
            qmt connection = items.D("_connection");
            ((qrY)context).ty(new qZB(), input, this);
            qmt result;

            if (results.b() > 0)
            {
                result = (qmt)results.T(0);
                SessionId = result.r("sessionid");
                ServerUrl = result.r("serverurl");
                if (timeoutMinutes > 0)
                {
                    // A timeout of zero or less stores the current ticks, so Apply treats the
                    // session as already expired next time.
                    SessionExpires = (System.DateTime.Now.Ticks + timeoutMinutes * System.TimeSpan.TicksPerMinute).ToString();
                }
                else
                {
                    SessionExpires = System.DateTime.Now.Ticks.ToString();
                }
            }

            results.Clear();
        }

        public void BG(qod item)
        {
            qmt result = ((qoF)item).a();
            results.Add(result);
        }
    }

}
