/*
 * Sets up a connection by adding Timeout 5 to the shared property set o and passing o with a new
 * sWF to bD; jk returns an empty string.
 */
namespace sybeLio {
    using System.Data.SqlTypes;

    internal class sqK : sGF, JK {

        public string jk() {
            string sqlState = "";
            return sqlState;
        }

        public void Ep(lbI conn) {
            base.U(conn);

            o.Dl("Timeout", "5");
            conn.bD(new sWF(), o);
        }
    }
}
