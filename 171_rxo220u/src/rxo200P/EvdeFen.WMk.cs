using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// An HTTP client to make REST Requests and Responses.
    /// </summary>
    internal class WMk : WVF
    {
        /* @category Member declarations */
        private bool m_isBlobOut;
        /// <summary>
        /// Holds the output storage that content is written to when this request was built with
        /// one; it is only set together with m_isBlobOut.
        /// </summary>
        private WMT m_blobOut;
        private bool m_isInputStream = false;

        /* @category constructors */
        /// <summary>
        /// Create a default HTTP Request.
        /// </summary>
        public WMk()
        {
        }
        /// <summary>
        /// Create an HTTP Request to send a request to the given URL.
        /// </summary>
        /// <param name="conn">Connection instance.</param>
        public WMk(iVj conn) : base (conn)
        {
        }
        /// <summary>
        /// Create an HTTP Request to send a request to the given URL.
        /// </summary>
        /// <param name="conn">Connection instance.</param>
        /// <param name="isInputStream">true if input stream.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public WMk(iVj conn, bool isInputStream)
        {
            ((WyZ)this).g = conn;
            // The flag must be set before OR() runs, because OR() reads it to decide whether the
            // request gets this instance attached.
            m_isInputStream = isInputStream;
            // P is built last so that OR() sees the connection set on the line above.
            P = OR();
        }
        /// <summary>
        /// Create an HTTP Request to send a request to the given URL.
        /// </summary>
        /// <param name="conn">Connection instance.</param>
        /// <param name="blobOut">WMT instance.</param>
        public WMk(iVj conn, WMT blobOut)
        {
            ((WyZ)this).g = conn;
            // Both fields are set before OR() so that it returns the storage-writing request
            // rather than the default one.
            m_isBlobOut = true;
            m_blobOut = blobOut;
            P = OR();
        }

        /* @category HTTPRequest methods */
        /// <summary>
        /// Prepare an HTTP request.
        /// </summary>
        /// <param name="url">The URL to send the request to.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public override void NS(string url)
        {
            // The request object is reused across calls and only created the first time.
            if (R == null)
            {
                R = new WVB();
            }

            // Settings are copied from the connection on every call, so a reused request picks up
            // the current connection state.
            R.r(((WyZ)this).g.Ky());

            R.Av(url);
            // Responses are accepted whatever their status, so the caller decides how to handle
            // failures.
            R.lI(true); // By default, you can get any response.
            OD();

            // A bearer header is added only when the connection has a non-empty "token" value;
            // otherwise no authorization header is set here.
            if (!LF.Sk(((WyZ)this).g.Lu("token"))) R.k("Bearer " + ((WyZ)this).g.Lu("token"));

        }

        /* @category HRNet Adapter Methods */
        /// <summary>
        /// Create an HTTP Request dependent on the given flags.
        /// </summary>
        /// <returns>HTTP request with matching HTTP requirements.</returns>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public override Wyd OR()
        {
            // Storage output takes precedence over the input-stream flag when both could apply.
            if (m_isBlobOut)
            {
                return new dU(((WyZ)this).g, m_blobOut);
            }

            WVL vl= new WVL(((WyZ)this).g, true);

            // When input-stream mode is on, this instance is handed to the request so received
            // data comes back through w().
            if (m_isInputStream)
            {
                vl.Nx(this);
            }

            return vl;

        }

        /// <summary>
        /// Request variant that passes received bytes straight into the given output storage.
        /// </summary>
        private sealed class dU : WVT
        {
            private WMT g_blobOut;
            public dU(iVj conn, WMT blobOut)
                : base(conn)
            {
                // s(false) is called before the storage is stored; it sets a base-class flag to
                // false.
                s(false);
                this.g_blobOut = blobOut;
            }
            /// <exception cref="System.IO.IOException">I/O error occurred.</exception>
            /* @category Stream methods */
            public void B(byte[] buffer, int offset, int len)
            {
                this.g_blobOut.aD(buffer, offset, len);
            }
        }

        /// <exception cref="ebj">NTLM authentication scheme failed - merely wrapper for generic exception.</exception>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        /* @category Data read */
        public override void w(int start, long bytesRead, int len, byte[] data)
        {
            // In storage mode the data goes to the output storage; otherwise the base class
            // handles it.
            if (m_isBlobOut)
            {
                try
                {
                    // The data is also handed to dfj while dfj.HR() is below F().
                    if (dfj.HR() < F())
                        dfj.I(data);

                    ((dU)P).B(data, start, len);
                }
                catch (System.Exception e)
                {
                    // Failures are kept in W rather than thrown, so the read loop can carry on and
                    // the error can be reported afterwards.
                    W = e;
                }
            }
            else
            {
                // Without output storage, the base reader receives the start, count and length
                // unchanged.
                base.w(start,bytesRead,len,data);
            }
        }
    }
}
