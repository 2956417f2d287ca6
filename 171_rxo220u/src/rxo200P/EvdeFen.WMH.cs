using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Processes directory creations on the adls server at the path.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal class WMH : qL, XU
    {
        /* @category Member declarations */
        private readonly WMO params_r = new WMO();
        /// <summary>
        /// Kept so Rf can reach the connection while the reply is being parsed.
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
            // Directories are created with the optional Permission and user.name parameters.
            this.params_r.g(conn, WMW.dh.MkDirs);
            String[] targetPropsArray = { "Permission", "user.name" };
            String[] userPropsArray = { this.params_r.e(), this.params_r.n() };

            this.params_r.I(targetPropsArray, userPropsArray);
            this.conn = conn;

            iBq props = conn.KR();
            LF.XC(conn.Ky(), props, true);
            // Input-stream mode is needed for Rf to receive the parsed reply.
            WMk http_request = new WMk(conn, true);

            props.PN("url", this.params_r.J());
            // Directory creation uses PUT.
            props.PN("requesttype", "put");

            this.conn.yM(http_request, props, this); // the response stream is parsed by this object
        }

        public string Dx()
        {
            return "";  // body is not required for this particular REST method.
        }

        public void Rf(iBq record)
        {
            // A reply without "boolean", or one that does not parse, reports false.
            bool result = LF.Cf(record.bP("boolean"), false);

            // Earlier output values are cleared first so only this result remains.
            this.conn.Ka().bL(new iPF());
            this.conn.Rv("Success", "" + result);

            this.conn.KP(); // response processing is finished
        }
    }
}
