/*
 * Builds a four-entry argument list. The first entry has a UOg.L(4) descriptor, V set to 1 and no
 * value. The second is the text passed as procName, the third is the connection's string form from
 * string.Concat of that single object, and the fourth is a UOg.L(4) entry carrying the byte 1.
 * Both text entries are encoded with toEncode. In Ula, the procName slot receives UlV's
 * declaration text.
 */
namespace ruo220N {
    internal sealed class Ulb {

        private RFb connection;
        private Rbt query;
        private Uwe toEncode;

        public Ulb(RFb conn, Rbt query, Uwe toEncode) {
            this.connection = conn;
            this.query = query;
            this.toEncode = toEncode;
        }

        public RMS<UOQ> q(string procName) {
            
            RMS<UOQ> lst = new RMS<UOQ>();
            
            UOQ uOQ = new UOQ();
            uOQ.U = UOg.L(4);
            uOQ.V = 1;
            lst.Add(uOQ);
            
            UOQ uOQ2 = new UOQ();
            uOQ2.U = UOg.E(this.toEncode);
            uOQ2.F = procName;
            lst.Add(uOQ2);
            
            UOQ uOQ3 = new UOQ();
            uOQ3.U = UOg.E(this.toEncode);
            uOQ3.F = this.w();
            lst.Add(uOQ3);
            
            UOQ uOQ4 = new UOQ();
            uOQ4.U = UOg.L(4);
            uOQ4.F = (byte)1;
            lst.Add(uOQ4);
            
            return lst;
        }

        private string w() {
            string fets = string.Concat(this.connection);
            return fets;
        }
    }
}
