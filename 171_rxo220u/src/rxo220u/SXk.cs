using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Xml.XPath;

namespace rxo220u
{
    /// <summary>
    /// Sets a lock on a file.
    ///</summary>
    ///<remarks>
    /// <para>
    ///   The lock may expire at ExpiresAt and can also prevent the file from being downloaded.
    /// </para>
    ///</remarks>
    internal class SXk : fV
    {
        ///  <summary>
        ///  Executes the operation.
        ///  </summary>
        public void HQ(cef b)
        {
            string fileID = b.kc("FileId");

            if (pO.YF(fileID))
            {
                throw new Af("", "FileId is required.");
            }
            string expiresAt = b.kc("ExpiresAt");
            bool preventDownload = pO.QH(b.kc("PreventDownload"), false);

            Wd data = new Wd();
            // The lock type is always "lock"; expires_at is added only when ExpiresAt is given.
            data.f("/json/lock/type", "lock", Sk<WY>.B);

            if (!pO.YF(expiresAt))
            {
                // ExpiresAt is formatted as an ISO 8601 timestamp with offset, as the expires_at
                // field needs.
                string expires = AG.w(expiresAt).sD().sc("yyyy-MM-dd'T'HH:mm:ssZ");
                data.f("/json/lock/expires_at", expires, Sk<WY>.B);
            }

            // The boolean is lowercased so the JSON carries true or false.
            data.f("/json/lock/is_download_prevented", pO.Wk(preventDownload).ToLower(), Sk<WY>.u);
            E(data.ToString(), b, fileID);
        }

        ///  <summary>
        ///  Sends the lock data of a file to the API.
        ///  </summary>
        public static void E(string data, cef b, string fileID)
        {
            // Locking and unlocking both send their body to the file endpoint, differing only in
            // data.
            string url = "https://api.box.com/2.0/files/" + fileID;
            SB hc = new SB(b.JQ());
            hc.x("application/json");
            hc.dI("Bearer " + b.kc("accesstoken"));

            string asUserId = b.kc("AsUserId");
            if (!pO.YF(asUserId))
            {
                hc.q("As-User", asUserId);
            }

            hc.lx(url);
            ct hd = new ct(hc);

            try
            {
                hd.f(data);
                hd.R();
            }
            finally
            {
                hd.j();
            }

            // All input columns are cleared before writing the single Success output.
            b.Jg().MN("*");
            b.Jg().NI("Success", "true");
            b.FL();
        }

        ///  <summary>
        ///  Returns an explanation of the last error.
        ///  </summary>
        ///  <returns>
        ///  A String containing the explanation.
        ///  </returns>
        /// <remarks>
        /// <para>
        ///   Whenever a procedure fails (returns false) this can be used to obtain an error message explaining what went wrong.
        /// </para>
        /// </remarks>
        public string yg()
        {
            string op=null;
            return op;
        }
    }
}
