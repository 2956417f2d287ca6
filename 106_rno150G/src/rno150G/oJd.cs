/*
 * Runs a named operation and feeds its results into session string data. ga prepares bxy through
 * oYG.FF and oJW.d, passes bya.t of the operationname value to mT, then calls
 * updateSessionStringData. gY queues the oQe from S() on each oKT it receives.
 * updateSessionStringData passes each queued value's b() to M on the oQe from bxx.oY(), calling
 * bxx.ok() after each.
 */
using System;

namespace rno150G
{
    class oJd : oJx, nx, ii
    {
        public void ga(oQY bxx)
        {
            this.bxx = bxx;
            bxy = bxx.oo();
            oYG.FF(bxx.oL(), bxy, false);
            oJW.d(bxx, bxy);

            String operationName = bxx.oD("operationname");

            q.Clear();
            
            ((oQC)bxx).mT(bya.t(operationName), bxy, this);

            updateSessionStringData();
        }

        public void updateSessionStringData()
        {
            for (int i = 0; i < q.A(); i++)
            {
                // q holds the oQe values gY queued rather than entities, so the cast here is to
                // oQe.
                oQe st = (oQe)q.H(i);

                // get session string data objects
                oQe strings = ((oKT)bxx.oY()).S();
                // update them
                strings.M(st.b());
                // push the update back to the connection.
                bxx.ok();
            }
        }

        public string Ym()
        {
            ohP buf = new ohP();

            buf.kh(@"<rsb:info                     desc='Executes a stored procedure.'>");
            buf.kh(@"<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            buf.kh(@"<input name='*'               desc='Inputs may vary for various operations.' />");
            buf.kh(@"<output name='id'             desc='Id of the returned entity.' />");
            buf.kh(@"<output name='*'              desc='Entities may be returned with many values.' />");
            buf.kh(@"</rsb:info>");

            string ret_str = buf.ToString();
            return ret_str;
        }

        public void gY(oKG oKG)
        {
            oQe msgs = ((oKT)oKG).S();
            q.Add(msgs);
        }
    }
}
