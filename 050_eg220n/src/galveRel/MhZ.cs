/*
 * Runs the TESTCONNECTION operation registered in MQJ. After V prepares the request settings, it
 * sends a GET to the Google Calendar v3 colors endpoint through an MQg reader.
 */
using EvdeFen.Raldebex;

namespace galveRel {
    internal class MhZ : MhO, JBg {
        public string Ez() {
            string result = "";
            return result;
        }

        public void Eu(RyO context) {
            V(context);

            b.fz("url", "https://www.googleapis.com/calendar/v3/colors");
            b.fz("requestType", "GET");
            b.fz("repeatElementXPath", "/json");

            f.fv((JBg)new MQg(), b);
        }
    }
}
