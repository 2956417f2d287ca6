using EvdeFen;

using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Uses WebHDFS REST exchanges against the data lake store.
    /// </summary>
    internal class WMd : WMc
    {
        /* @catefory Member declarations */
        private readonly WPX conn;
        /// <summary>
        /// The logger is used both here and by the REST helper built from it.
        /// </summary>
        private readonly WPg logger;
        /// <summary>
        /// One helper per instance, so OO/Ov act on the last call made by this instance.
        /// </summary>
        private readonly WMU util;

        /* @category constructors */
        /// <summary>
        /// Create an instance to intialize helper and connection object.
        /// </summary>
        /// <param name="conn">Connection object.</param>
        /// <param name="logger">The logger used to log messages.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        internal WMd(WPX conn, WPg logger)
        {
            this.conn = conn;
            this.logger = logger;
            this.util = new WMU(logger);

        }

        /// <summary>
        ///  Only the command queries supported.
        /// </summary>
        /// <returns>Returns command query operations.</returns>
        public static int[] J()
        {
            // Supports only operation 16, which matches the kind set on rows returned by iq.
            int[] result = new int[]
            {
                16,
            };
            return result;
        }

        /* @catetory Api methods */
        /* @method execute */
        /// <summary>
        /// Execute an open operation.
        /// </summary>
        /// <param name="source">The file containing the source.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception> 
        public void iE(WPB source)
        {
            string account = conn.U("account");
            WMO request = new WMO();
            request.g(conn.n(), WMW.dh.Open);
            // Each account maps to its own WebHDFS host name.
            request.Y(LF.Dj("https://{0}.azuredatalakestore.net/webhdfs/v1", account));
            request.Q(source.X());
            // With no extra parameters, the query holds only op=OPEN.
            request.I(new string[0], new string[0]);

            // The account name is passed as the path argument, which access-key signing uses.
            util.r(conn.p(), request.J(), account, "GET", null);
        }

        /* @category Api methods */
        /* @method query*/
        /// <summary>
        /// Execute a get operation.
        /// </summary>
        /// <param name="source">Copy source.</param>
        /// <returns>ked source.</returns>
        /// <exception cref="HB">Thrown when querying failed - merely wrapper for generic exception.</exception>
        public WPB[] iq(WPB source)
        {
            WTF handler = new WTF();
            // Lists through WebHDFS LISTSTATUS; rows come from the WTF handler.
            ked<WPB> resultList = handler.F(conn.n(), conn.p(), source.X());
            WPB[] result = resultList.F(typeof(WPB));
            return result;
        }

        /* @category finalize methods */
        /* @method setupForBatch */
        /// <summary>
        /// Called at the start of a batch, or just before the required call.
        /// </summary>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void OO()
        {
            // Resets logging and the last response's input stream before a batch.
            logger.F();
            util.U();
        }

        /* @category finalize methods */
        /* @method Finalize */
        /// <summary>
        /// Called at the end of a batch, or just after the required call.
        /// </summary>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void Ov()
        {
            // Ends logging and releases the last response after a batch.
            logger.r();
            util.s();
        }
    }
}
