/*
 * Exposes a WYt's settings, id and reusable flag through the WWR members by forwarding each call
 * to the wrapped connection. WYt.oy creates one of these lazily for each connection.
 */
namespace ruo200u {
    // Summary:
    //     Implemtents the IDbSettingsFactory interface for SQL Server connections.
    internal class WYp : WWR {
        private WYt connection;

        internal WYp(WYt connection) {
            this.connection = connection;
        }

        // Summary:
        //     Retrieves the current settings of the connection.
        //
        // Returns:
        //     The current connection settings.
        public override WYY oh() {
            WYY settings = connection.oP();
            return settings;
        }

        public override long oV() {
            long id = connection.S();
            return id;
        }

        public override void Xy(long id) {
            connection.F(id);
        }

        public override bool oC() {
            bool value = connection.ol();
            return value;
        }

        public override void XA(bool value) {
            // Setting the flag to true on a connection whose name Xz.vf matches with "__", the
            // name WYO.F gives its connections, closes that connection and does not store the
            // flag. Every other call stores the value.
            bool skip = !value || !Xz.vf("__", connection.j());
            if (!skip){
                connection.os();
            } else {
                connection.Xf(value);
            }
        }

        internal override WYt ow() {
            WYt result = connection;
            return result;
        }
    }
}
