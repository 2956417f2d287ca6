/*
 * Updates one event. It gathers the changed values, sends them as a JSON PATCH to the Google
 * Calendar v3 API through an MQg reader, and reports the result through EA.
 */
using System.Data.Common;

using EvdeFen.Raldebex;

namespace galveRel {
    internal class MQs : MhO, JBg, JZI {
        public string Ez() {
            string result = "";
            return result;
        }

        public void Eu(RyO context) {
            L(context, (glh)6);

            gus<guN> values = Q.h().Mz();
            h(values);

            b.fz("postdata", d(this.B.J(values)));
            b.fz("url", "https://www.googleapis.com/calendar/v3" + this.B.U());
            b.fz("alldayevent", this.B.r());
            b.fz("requesttype", "PATCH");
            b.fz("repeatElementXPath", "/json");

            f.yi((JBg)new MQg(), b, (JZI)this);
        }

        public void EA(RBZ row) {
            f.CW().fz("@affectedrows", "1");
            f.Du();
            f.CW().Ax(row.Df());
            f.CW().AQ(row.DG());
            f.Du();
        }
    }
}
