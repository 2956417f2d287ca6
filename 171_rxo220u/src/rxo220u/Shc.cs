using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Xml.XPath;

namespace rxo220u
{
    /// <summary>
    /// Uploads a file.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///   A multipart POST request is sent to https://upload.box.com/api/2.0/files/content,
    ///   or to https://upload.box.com/api/2.0/files/{file_id}/content for a new version.
    ///   </para>
    /// </remarks>
    internal class Shc : fV, Sn
    {
        ////////////////////////////////
        //            FILE            //
        ////////////////////////////////
        ///<summary>
        ///Uploads a file to the Box Secure Content Cloud.
        ///</summary>
        ///<param name="c">ExecuteContext</param>
        public void HQ(cef c)
        {
            tB con = (tB)c.kX("connection");

            if (!pO.YF(c.kc("FilePath")))
            {
                // A FilePath input is passed to con.A before any local file is read.
                con.A(On.s, "UploadFile");
            }
            //Default for uploading new file content
            string url = "https://upload.box.com/api/2.0/files/content";

            SO Api = new SO(c);
            Api.sM(this);

            R(c, url, false,Api);
        }

        ///<summary>
        ///Used to upload a file and file version.
        ///</summary>
        ///<param name="c">ExecuteContext</param>
        ///<param name="url">URL endpoint</param>
        ///<param name="isNewVersion">Whether or not a new version of content being uploaded.</param>
        ///<param name="Api">SO object</param>
        public static void R(cef c, string url, bool isNewVersion,SO Api)
        {
            cOA conn = c.JZ();
            pO.KK(c.JQ(),conn, false);

            // Timeout 0 is set on the connection and in a header so large uploads are not cut off.
            conn.NI("timeout", "0");
            string FilePath = c.kc("FilePath");
            cIZ content = (cIZ)c.kX("stream:Content");

            string fileName;
            Wp attributes = new Wp();

            if (isNewVersion)
            {
                //Note that for this endpoint, the name parameter is optional.
                //If the name parameter is not specified, the file will get a name based on the name of the file specified earlier in a form-data field called file.
                fileName = pO.Qf(c.kc("NewName"), "");

                if (!pO.YF(fileName))
                {
                    attributes.i("/json/name", fileName, Su.l);
                }
            }
            else
            {
                fileName = pO.Qf(c.kc("FileName"), "");

                // Needs either FilePath, or both FileName and Content.
                if (pO.YF(FilePath) && (content == null || pO.YF(fileName)))
                {
                    throw new Af("500", "FilePath, or FileName and Content must be specified to upload file.");
                }
                //First check FileName to see if it was accidently left blank. Then try FilePath if it isn't null in case it was a directory instead of a filename
                if (pO.YF(fileName) && !pO.YF(FilePath))
                {
                    // When FileName is empty, the name comes from the last part of FilePath.
                    fileName = new cuB(FilePath).m();
                }
                // ParentId "0" uploads into the root folder.
                string parentId = pO.Qf(c.kc("ParentId"), "0");
                //Defaults to uploading as root directory parent id 0
                AG createdAt = pO.C(c.kc("CreatedAt"), null, null);

                attributes.i("/json/name", fileName, Su.l);
                attributes.i("/json/parent/id", parentId, Su.l);

                if (createdAt != null)
                {
                    attributes.i("/json/content_created_at", createdAt.T(null, true), Su.l);
                 }
            }
            // ModifiedAt applies to both new files and new versions, unlike CreatedAt.
            AG modifiedAt = pO.C(c.kc("ModifiedAt"), null, null, true);

            if (modifiedAt != null)
            {
                attributes.i("/json/content_modified_at", modifiedAt.T(null, true), Su.l);
            }

            SB hc = new SB(conn);
            hc.lx(url);

            hc.dI("Bearer " + conn.MH("accesstoken"));
            hc.x("*/*");
            hc.q("Expect", "100-Continue");
            hc.q("Timeout", "0");
            hc.q("Proxy-Connection", "Keep-Alive");

            string asUserId = c.kc("AsUserId");

            if (!pO.YF(asUserId))
            {
                hc.q("As-User", asUserId);
            }

            string hash = c.kc("Hash");

            if (!pO.YF(hash))
            {
                hc.q("content-md5", hash);
            }

            string ifMatch = c.kc("IfMatch");

            if (isNewVersion && !pO.YF(ifMatch))
            {
                // if-match is sent only for new versions, so the upload fails when the file's etag
                // no longer matches.
                hc.q("if-match", ifMatch);
            }
            ct hd = new ct(hc);
            // The attributes part is added before the file part.
            hd.G("attributes", attributes.ToString());

            // FilePath takes precedence over the Content stream when both are given.
            cIZ fo = pO.YF(FilePath) ? content : (cIZ)kM.l(c, FilePath, 2);
            hd.S("file", fileName, pO.q(fo));

            string response;
            try
            {
                SW w = new SW();
                response = w.E(hd, "upload");
            }
            finally
            {
                hd.j();
            }

            c.Jg().MN("*");

            // The upload response wraps the file in an entries array, so the first entry holds the
            // outputs.
            Api.K(response, "/json/entries/");
            //Collection counts as an array so need to select entries array
            c.aa("ID", Api.t().Nu(0).MH("id"));
            c.aa("VersionID", Api.t().Nu(0).MH("file_version_id"));
            c.aa("Etag", Api.t().Nu(0).MH("etag"));
            c.aa("Hash", Api.t().Nu(0).MH("file_version_sha1"));
            c.aa("Success", "true");
            c.FL();
        }

        public void sL(cef c)
        {
            string[] paths = c.Jg().FH();

            foreach (string path in paths)
            {
                if (!pO.QN(path, "id"))
                {
                    c.Jg().MN(path);
                }
            }
        }

        #region IStreamDeserializable

        public void ss(JQl<cOA> items)
        {
        }
        #endregion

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
