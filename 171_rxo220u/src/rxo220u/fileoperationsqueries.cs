/*
 * Downloads a Dropbox file, a zip of a folder, or a Paper document, and holds ShM, the localized
 * error helper that the Dropbox request code uses. Shn.HQ builds the Dropbox-API-Arg JSON with
 * buildRequest, picks the endpoint from FileType and AsZip, and collects the response body in
 * memory. populateMetadata parses the dropbox-api-result header with this object attached, and its
 * callback sL sets outPath. HQ then either saves the bytes under DownloadTo plus outPath or
 * returns them as FileData. fileType, csAsZip and csExportFormat are set at the start of HQ and
 * read by the later steps, so an instance holds the state of one call.
 */
using System;
using System.IO;
using evdefen.core;

namespace rxo220u
{
    #region Download
    class Shn : fV, Sn
    {
        #region Fields

        private string fileType = null;
        /// <summary>
        /// Set by sL during the metadata parse and appended to DownloadTo, so it has a value only
        /// after populateMetadata has run.
        /// </summary>
        private string outPath = null;
        private string csExportFormat = null;
        private bool csAsZip = false;

        #endregion Fields

        #region fV Interface

        public void HQ(cef connectionContext)
        {
            tB connection = (tB)connectionContext.kX("connection");
            string sDownloadTo = connectionContext.kc("DownloadTo");
            cIZ sbS = (cIZ)connectionContext.kX("stream:FileStream");

            if (!pO.YF(sDownloadTo))
            {
                connection.A(On.s, "DownloadFile");
            }

            fileType = connectionContext.kc("FileType");
            string id = connectionContext.kc("Id");
            string revision = connectionContext.kc("Revision");
            string path = connectionContext.kc("Path");
            csAsZip = pO.QH(connectionContext.kc("AsZip"), false);
            csExportFormat = pO.Qf(connectionContext.kc("ExportFormat"), "html");
            string body = buildRequest(id, revision, path);
            // paper goes to the Paper download endpoint and ignores AsZip. Any other type uses
            // files/download, or files/download_zip when AsZip is set.
            string url = pO.QN(fileType, "paper") ? "https://api.dropboxapi.com/2/paper/docs/download" : "https://content.dropboxapi.com/2/files/download" + (csAsZip ? "_zip" : "");
            ShI request = new ShI(connectionContext);
            request.N.JX(this);
            ((SVe)request.N).d(false);
            request.JZ(url);
            request.X.q("Dropbox-API-Arg", body);

            // The caller's stream is used only when no DownloadTo folder is given.
            if (pO.YF(sDownloadTo) && sbS != null)
            {
                request.X.kV(sbS);
            }

            request.FL(body);

            Sc responseWriter = new Sc();

            request.dfl.d(responseWriter);

            try
            {
                request.dfl.q();
            }
            catch (Exception ex)
            {
                // For a text/plain error reply, the message carries the body collected so far
                // behind a bracketed prefix. Any other error keeps the exception's own text.
                if (pO.fY(request.dfl.h(), "text/plain", true))
                {
                    throw new Af("", "[" + request.dfl.C() + "] " + responseWriter.d());
                }
                else
                {
                    throw new Af("", pO.Fh(ex));
                }
            }

            // The metadata arrives in the dropbox-api-result header, because the response body is
            // the file content itself.
            string resultProp = (string)request.dfl.P().U("dropbox-api-result");
            // This must run before the write below, because the parse calls sL, which sets
            // outPath.
            populateMetadata(connectionContext, connection, resultProp);

            byte[] data = responseWriter.l();

            if (!pO.YF(sDownloadTo))
            {
                // Joins the folder and outPath with the separator from cuB.Y, which is added only
                // when the check finds it missing. The Trim applies only to the check, not to the
                // path that is used.
                sDownloadTo = pO.z(sDownloadTo.Trim(), cuB.Y(), true) ? sDownloadTo : sDownloadTo + cuB.Y();
                kM.q(connectionContext, data, sDownloadTo + outPath, 2);
            }
            else if (sbS == null)
            {
                // With neither a folder nor a stream, the bytes are returned in the FileData
                // output.
                connectionContext.aa("FileData", pO.FY(data));
            }

            connectionContext.aa("Success", "true");
            connectionContext.FL();
        }

        private string buildRequest(string id, string rev, string path)
        {
            Wd writer = new Wd();
            writer.n(false);

            // For files, rev wins over id and id wins over path, and whichever is used goes into
            // the path field. Only the literal path is escaped and quoted. Any other FileType
            // takes the Paper branch, which needs Id as doc_id and adds export_format.
            if(pO.QN(fileType, "file"))
            {
                if (!pO.YF(rev))
                {
                    writer.f("/json/path", rev, Sk<WY>.B);
                }
                else if (!pO.YF(id))
                {
                    writer.f("/json/path", id, Sk<WY>.B);
                }
                else if (!pO.YF(path))
                {
                    path = '"' + Sht.K(path) + '"';
                    writer.f("/json/path", path, Sk<WY>.ajh);
                }
                else
                {
                    throw new Af("Execute Request", "To query this table you must specify a file Id.");
                }
            }else
            {
                if (!pO.YF(id))
                {
                    writer.f("/json/doc_id", id, Sk<WY>.B);
                }
                else
                {
                    throw new Af("Execute Request", "To query this table you must specify a file Id.");
                }

                writer.f("/json/export_format", pO.Wg(csExportFormat), Sk<WY>.B);
            }

            return writer.ToString();
        }

        private void populateMetadata(cef connection, tB conn, string resultProp)
        {
            JQc aColumns = conn.T("", "", "DownloadFile");
            // A download_zip reply nests its fields under metadata. So for zipped non-Paper
            // downloads, the columns map to /json/metadata/<name>; in every other case they map to
            // /json/<name>.
            string root = !pO.QN(fileType, "paper") && csAsZip ? "/json/metadata" : "/json";

            cut matches = new cut();
            for (int i = 0; i < aColumns.S(); i++)
            {
                string columnLocalName = aColumns.Wg(i, "other:internalname");
                if (!pO.YF(columnLocalName))
                {
                    string value = aColumns.V(i);
                    matches.E(root + "/" + columnLocalName, value);
                }
            }

            SO net = new SO(connection);
            net.sv(matches);
            net.sH(true);
            net.sP(false);
            net.sM(this);

            net.K(resultProp, root);
        }

        public string yg()
        {
            return null;
        }

        public void sL(cef connectionContext)
        {
            if (pO.QN(fileType, "paper"))
            {
                // A Paper title gets .html when the export format is html and .markdown for any
                // other format. A file keeps its name, with .zip added for zipped downloads.
                this.outPath = toLocalFileName(connectionContext.Jg().MH("title")) + (cuZ.U(csExportFormat, "html") ? ".html" : ".markdown");
            }
            else
            {
                this.outPath = toLocalFileName(connectionContext.Jg().MH("name")) + (csAsZip ? ".zip" : "");
            }
        }

        private static string toLocalFileName(string name)
        {
            if (name == null)
            {
                return null;
            }

            // Each character that is invalid in file names becomes _, so a/b gives a_b. A name of
            // . or .. becomes _. The result is therefore one path segment that names an entry
            // directly inside DownloadTo. A null name stays null, so outPath becomes just the
            // suffix.
            char[] invalid = Path.GetInvalidFileNameChars();
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }

            string result = new string(chars);
            if (result == "." || result == "..")
            {
                result = "_";
            }
            return result;
        }

        public void ss(JQl<cOA> schema)
        {
            
        }
        #endregion  fV interface
    }
    #endregion Download

    /// <summary>
    /// The single shared instance i supplies localized texts for Dropbox errors, and G builds the
    /// exception through pJ.f with i as the text source.
    /// </summary>
    class ShM : Y
    {
        #region Fields
        private clp<string, string> m_SErrorMapL10N;

        #endregion Fields

        #region Constructors
        private ShM()
        {
            m_SErrorMapL10N = new clp<string, string>();

            m_SErrorMapL10N.HJ("Column {0} is required", "");
            m_SErrorMapL10N.HJ("Operator {0} not supported", "");
            m_SErrorMapL10N.HJ("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");
            m_SErrorMapL10N.HJ("When specifying the {0} you should also specify a search term.", "");
        }
        #endregion  Constructors

        #region Methods

        /// <summary>
        /// Returns sDef unchanged unless sType equals pJ.E and the map gives a usable text for
        /// sDef.
        /// </summary>
        public string L(string sType, string sDef)
        {
            string sVal = sDef;
            if (sType.Equals(pJ.E))
            {
                string sTemp = m_SErrorMapL10N.m(sDef);
                if (!pO.YF(sTemp))
                {
                    sVal = sTemp;
                }
            }
            return sVal;
        }

        #endregion  Methods

        #region  Errors

        public static Af G(string s, string sDef, params object[] vp)
        {
            return pJ.f(i, s, sDef, vp);
        }

        #endregion  Errors

        #region Fields

        public static ShM i = new ShM();

        #endregion Fields
    }
}
