using EvdeFen;

using System;
using System.Data.Common;
using System.Data.SqlTypes;

using rmz715.rO159;

namespace rxo200P
{
    /// <summary>
    /// Processes file creations on the adls server at the path.
    /// </summary>
    /// <exception cref="HB">Returns failed at the end of the method.</exception>
    internal class WMM : qL
    {
        /* @category Member declarations */
        private iyZ g_source;
        /// <summary>
        /// Cleared after the last chunk; while set, the rest of the file still has to be appended.
        /// </summary>
        private readonly WMO params_r = new WMO();

        /* @category REST Parameter processing */
        /// <summary>
        /// The database property into the REST parameters.
        /// </summary>
        /// <param name="conn">Connection.</param>
        /// <exception cref="HB">Returns failed at the end of the method.</exception>
        public void DD(iVj conn)
        {
            // ChunkSize is in megabytes, 64 by default. Example: 64 gives 67108864 bytes per
            // chunk.
            int chunkSize = LF.Ch(conn.Lu("ChunkSize"), 64) * 1024 * 1024;
            // Create sends Overwrite, BlockSize, Permission and user.name only when each is set.
            this.params_r.g(conn, WMW.dh.Create);
            String[] targetPropsArray = { "Overwrite", "BlockSize", "Permission", "user.name" };
            String[] userPropsArray = { this.params_r.m(), this.params_r.d(), this.params_r.e(), this.params_r.n() };

            this.params_r.I(targetPropsArray, userPropsArray);
            WMk http_request = new WMk(conn);
            http_request.F("", this.params_r.J());
            // Redirects are not followed, so the 307 and its location header reach this code.
            http_request.R.lo(false);
            try
            {
                // The first PUT has no body; the service answers with where to upload.
                http_request.X("put");
            }
            catch (HB)
            {
                // Errors other than a 307 are passed on unchanged.
                if (http_request.h.A() != 307) // a redirect names the location to upload to
                    throw;
            }

            iPF headers = http_request.h.U();
            bool hasLocation = headers.ContainsKey("location");
            // A full chunk is allocated even when the content comes from the Content property and
            // replaces it.
            byte[] content = new byte[chunkSize];

            // The local file is opened only on the first call when FilePath is set.
            if (g_source == null && this.params_r.o() != null)
            {
                try
                {
                    g_source = new iPg(this.params_r.o());
                }
                catch (System.IO.FileNotFoundException)
                {
                    // A missing local file becomes an HB naming the path.
                    throw new HB("", "File not found: " + this.params_r.o());
                }
            }

            if (g_source != null)
            {
                try
                {
                    // A short read is taken as the end of the file; the buffer is trimmed to the
                    // bytes read and the source closed.
                    int read = g_source.yE(content, 0, chunkSize);
                    if (read != chunkSize)
                    {
                        Oy lastChunk = new Oy();
                        lastChunk.o(content, 0, read);
                        // Example: reading 1000 bytes into a 64 MB buffer sends a 1000-byte body.
                        content = lastChunk.HD();
                        g_source.KH();
                        g_source = null;
                    }
                }
                catch (System.IO.IOException ex)
                {
                    iyZ failedSource = g_source;
                    g_source = null;
                    if (failedSource != null)
                    {
                        try
                        {
                            failedSource.KH();
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                    throw new HB("", "Error reading input: " + ex.Message);
                }
            }
            else
            {
                // Without a local file, the Content property is sent as the body.
                content = LF.ji(this.params_r.W());
            }

            // Without a location header nothing is uploaded and Success is reported as false.
            if (hasLocation)
            {
                string location = (string)headers.t("location");
                // A new request is made for the redirect, so the first request's settings are not
                // reused.
                http_request = new WMk(conn);
                http_request.F("", location);
                http_request.h.W(content);
                http_request.X("put");
            }

            // A source still open means the file was larger than one chunk; the rest is sent as
            // appends.
            if (g_source != null)
            {
                iBq props = conn.KR();
                // Unlike the rename and truncate handlers, this copies settings with false.
                LF.XC(conn.Ky(), props, false);
                conn.RT(new WBR(g_source), props); // the rest of the file is appended
            }

            // Output values are cleared before Success is written.
            conn.Ka().bq("*");
            conn.Rv("Success", LF.oC(hasLocation));

            conn.KP(); // indicates we are done processing the response stream
        }

        public string Dx()
        {
            return "";  // body is not required for this particular REST method.
        }
    }
}
