using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Processes HDFS set permissions.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal class WMV : qL
    {
        /* @category Member declarations */
        private readonly WMO params_r = new WMO();
        /* @category REST Parameter processing */
        /// <summary>
        /// The database property into the REST parameters.
        /// </summary>
        /// <param name="conn">Connection.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void DD(iVj conn)
        {
            // Permission is sent only when set; empty values are left out.
            this.params_r.g(conn, WMW.dh.SetPermission);
            String[] targetPropsArray = { "Permission", "user.name" };
            String[] userPropsArray = { this.params_r.e(), this.params_r.n() };

            this.params_r.I(targetPropsArray, userPropsArray);
            WMk http_request = new WMk(conn);
            http_request.F("", this.params_r.J());
            //empty body
            http_request.X("put");

            conn.Ka().bq("*");
            conn.Rv("Success", "True");

            conn.KP(); // indicates we are done processing the response stream
        }

        public string Dx()
        {
            return "";  // body is not required for this particular REST method.
        }
    }
}
