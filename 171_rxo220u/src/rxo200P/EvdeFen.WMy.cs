using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Processes HDFS set owner.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal class WMy : qL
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
            // Owner, Group and user.name are each sent only when set.
            this.params_r.g(conn, WMW.dh.SetOwner);
            String[] targetPropsArray = { "Owner", "Group", "user.name" };
            String[] userPropsArray = { this.params_r.A(), this.params_r.V(), this.params_r.n() };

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
            return "";  // body is not required for this particular REST method
        }
    }
}
