using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Processes renames on the adls server at the path.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal class WML : qL, XU
    {
        /* @category Member declarations */
        private readonly WMO params_r = new WMO();
        /// <summary>
        /// Kept so Rf, which runs during the call, can write results back to the same connection.
        /// </summary>
        private iVj conn;
        /* @category REST Parameter processing */
        /// <summary>
        /// The database property into the REST parameters.
        /// </summary>
        /// <param name="conn">Connection.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void DD(iVj conn)
        {
            // Destination is the new path; user.name is sent only when User is set.
            this.params_r.g(conn, WMW.dh.Rename);
            String[] targetPropsArray = { "Destination", "user.name" };
            String[] userPropsArray = { this.params_r.bn(), this.params_r.n() };

            this.params_r.I(targetPropsArray, userPropsArray);
            this.conn = conn;

            iBq props = conn.KR();
            // The connection's settings are copied into props before the URL and method are set.
            LF.XC(conn.Ky(), props, true);
            // Input-stream mode sends the reply back through this handler.
            WMk http_request = new WMk(conn, true);

            // The rename uses PUT.
            props.PN("url", this.params_r.J());
            props.PN("requesttype", "put");

            this.conn.yM(http_request, props, this); // pass this object as the response handler so we can parse the response stream
        }

        public string Dx()
        {
            return "";  // body is not required for this particular REST method.
        }
        public void Rf(iBq record)
        {
            // The reply's "boolean" field is the result; a missing field counts as false.
            bool result = LF.Cf(record.bP("boolean"), false);          

            // Output values are cleared before the single result is written.
            this.conn.Ka().bL(new iPF());
            this.conn.Rv("Success", "" + result);

            this.conn.KP(); // indicates we are done processing the response stream
        }
    }
}
