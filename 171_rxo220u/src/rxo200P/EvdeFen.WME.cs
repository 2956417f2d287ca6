using EvdeFen;

using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;


namespace rxo200P
{
    /// <summary>
    /// Uses REST http exchanges, uses helper classes outside of the REST package.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal sealed class WMN : WMc
    {
        /* @category Member declarations */
        private readonly WPX conn;
        /// <summary>
        /// Same layout as the WebHDFS version, but the handlers below use the resource-path
        /// listing.
        /// </summary>
        private readonly WPg logger;
        /// <summary>
        /// Shared helper, so F() inside WTk reads headers from the most recent call.
        /// </summary>
        private readonly WMU util;

        /* @category constructors */
        /// <summary>
        /// Create an instance to intialize helper and connection object.
        /// </summary>
        /// <param name="conn">Connection object.</param>
        /// <param name="logger">The logger used to log messages.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        internal WMN(WPX conn, WPg logger)
        {

            this.conn = conn;
            this.logger = logger;
            this.util = new WMU(logger);

        }

        /* @catetory Api methods */
        /* @method execute */
        /// <summary>
        /// Execute a create operation.
        /// </summary>
        /// <param name="source">The file containing the source.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception> 
        public void iE(WPB source)
        {
            // Uses the connection's subscription id; the source argument is not used.
            WMZ handler = new WMZ(util, conn.c());
            handler.F(conn.p());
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
            // The handler follows continuation tokens until the listing is complete.
            WTk handler = new WTk(util, conn.c());
            ked<WPB> resultList = handler.k(conn.n(), conn.p(), source.X());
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
            // Same setup as the WebHDFS version.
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
            // Same release as the WebHDFS version.
            logger.r();
            util.s();
        }

        /// <summary>
        /// Select and Create queries.
        /// </summary>
        /// <returns>Returns query.</returns>
        public static int[] d()
        {
            // Supported operations are 14 and 15; listing rows are created with 14.
            int[] result = new int[]
            {
                14,
                15,
            };
            return result;
        }
    }
}
