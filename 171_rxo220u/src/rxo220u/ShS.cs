using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Xml.XPath;

namespace rxo220u
{
    /// <summary>
    /// Uploads a new version of an existing file.
    ///</summary>
    internal class ShS:fV, Sn {
        ///  <summary>
        ///  Executes the operation.
        ///  </summary>
        public void HQ(cef b) {
            tB con = (tB)b.kX("connection");

            if (!pO.YF(b.kc("FilePath"))) {
                con.A(On.s, "UploadFileVersion");
            }

            string FileId = b.kc("FileId");
            if (pO.YF(FileId)) {
                throw new Af("500", "FileId is required.");
            }

            // The file id is put into the version-upload endpoint in place of {file_id}.
            string url = pO.fM("https://upload.box.com/api/2.0/files/{file_id}/content", "{file_id}", FileId);

            SO Api = new SO(b);
            Api.sM(this);

            // isNewVersion true enables NewName and IfMatch and skips the parent and created-at
            // fields.
            Shc.R(b, url, true, Api);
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
        public string yg() {
            string op = null;
            return op;
        }


        #region IStreamDeserializable

        public void ss(JQl<cOA> items) {
        }

        public void sL(cef c) {
            string[] keys = c.Jg().FH();

            for (int i = 0; i < keys.Length; i++) {
                // Only the "id" key is kept from each parsed row.
                if (keys[i] != "id") {
                    c.Jg().MN(keys[i]);
                }
            }
        }
        #endregion
    }
}
