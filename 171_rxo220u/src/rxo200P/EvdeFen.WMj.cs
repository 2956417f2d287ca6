using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Processes gets on the adls server at the path.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal class WMj : qL
    {
        /* @category Member declarations */
        private readonly WMW.dh op;
        /// <summary>
        /// The operation is fixed by the constructor; DD sends it with GET.
        /// </summary>
        private readonly WMO params_r = new WMO();
        /// <summary>
        /// Never set to true here, so the path is always kept in the URL.
        /// </summary>
        private bool directory_op = false;


        /* @category constructors */
        /// <summary>
        /// Initializes HDFS param.
        /// </summary>
        /// <param name="op">Operation type.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public WMj(WMW.dh op)
        {
            this.op = op;
        }

        /* @category REST Parameter processing */
        /// <summary>
        /// The database property into the REST parameters.
        /// </summary>
        /// <param name="conn">Connection.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void DD(iVj conn)
        {
            // Only user.name is added besides op.
            this.params_r.g(conn, this.op);
            String[] targetPropsArray = { "user.name" };
            String[] userPropsArray = { this.params_r.n() };

            this.params_r.I(targetPropsArray, userPropsArray);
            if (this.directory_op)
                this.params_r.Q(null);

            WMk http_request = new WMk(conn);
            http_request.F("", this.params_r.J());
            // The reply is not read here; it is left to whoever reads the connection.
            http_request.X("get");
        }

        public string Dx()
        {
            return "";  // body is not required for this particular REST method.
        }
    }
}
