using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Processes truncates on the adls server at the path.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal class WMB : qL, XU
    {

        /// <summary>
        /// Rebuilt from the connection on each DD call.
        /// </summary>
        private readonly WMO params_r = new WMO();
        private iVj conn;

        /// <summary>
        /// The database property into the REST parameters.
        /// </summary>
        /// <param name="conn">Connection.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void DD(iVj conn)
        {
            // NewLength is the target file size in bytes, passed through as given.
            this.params_r.g(conn, WMW.dh.Truncate);
            String[] targetPropsArray = { "NewLength", "user.name" };
            String[] userPropsArray = { this.params_r.bt(), this.params_r.n() };

            this.params_r.I(targetPropsArray, userPropsArray);
            this.conn = conn;

            iBq props = conn.KR();
            LF.XC(conn.Ky(), props, true);
            WMk http_request = new WMk(conn, true);

            props.PN("url", this.params_r.J());
            // Truncate uses POST, unlike the PUT operations.
            props.PN("requesttype", "post");

            this.conn.yM(http_request, props, this); // pass this object as the response handler so we can parse the response stream
        }

        public string Dx()
        {
            return "";  // body is not required for this particular REST method.
        }
        public void Rf(iBq record)
        {
            // A missing or unparsable "boolean" reports false.
            bool result = LF.Cf(record.bP("boolean"), false);

            // Clears output values before writing the single result.
            this.conn.Ka().bL(new iPF());
            this.conn.Rv("Success", "" + result);

            this.conn.KP(); // indicates we are done processing the response stream
        }
    }
}
