/*
 * Uploads one file to Dropbox and turns the reply into a result row. HQ checks the inputs and
 * takes the bytes from LocalFilePath or from the content stream. It sends them as an octet-stream
 * POST whose Dropbox-API-Arg header holds the JSON built by getArgsStr, then hands the reply to
 * populateMetadata. populateMetadata maps every UploadFile column that has an internal name onto
 * the matching JSON field and parses the reply with this object attached. sL then writes each row
 * with a Success flag that depends on the row's id.
 */
using System;
using System.IO;
using evdefen.core;

namespace rxo220u
{
    #region Upload

    class ShZ : fV, Sn
    {
        #region fV Interface

        public void HQ(cef connectionContext)
        {
            tB connection = (tB)connectionContext.kX("connection");
            
            string sLocalPath = connectionContext.kc("LocalFilePath");
            
            if (!pO.YF(sLocalPath))
            {
                connection.A(On.s, "UploadFile");
            }

            string sPath = connectionContext.kc("Path");
            string sbPath = connectionContext.kc("LocalFilePath");
            cIZ sbC = (cIZ)connectionContext.kX("stream:content");
            string sbFile = connectionContext.kc("FileName");

            // Path is needed in every case. The source is either LocalFilePath, or the content
            // stream together with FileName, as the error text states.
            if (pO.YF(sPath) || (pO.YF(sbPath) && (sbC == null || pO.YF(sbFile))))
            {
                throw new Af("Execute Request", "Path and LocalFilePath (or Content and FileName), are required inputs to upload a file.");
            }

            if (pO.YF(sbFile) && !pO.YF(sbPath))
            {
                // Without FileName, the name is derived from LocalFilePath, so a local upload
                // needs only Path and LocalFilePath.
                sbFile = new cuB(sbPath).m();
            }

            // LocalFilePath takes priority: the content stream is read only when no local path is
            // given.
            byte[] data = pO.YF(sbPath) ? pO.q(sbC) : kM.R(connectionContext, sbPath, 2);

            ShI request = new ShI(connectionContext);
            request.K(null, "https://content.dropboxapi.com/2/files/upload");
            request.N.JX(this);
            request.dfl.w(data);
            request.X.lB(true);
            request.X.dW("application/octet-stream");
            // The upload parameters travel in the Dropbox-API-Arg header because the request body
            // carries the raw file bytes.
            request.X.q("Dropbox-API-Arg", getArgsStr(connectionContext, sPath, sbFile));
            string resp = request.n("post");

            populateMetadata(connectionContext, connection, resp);
        }

        private void populateMetadata(cef connection, tB conn, string resp)
        {
            // Only columns that have an other:internalname take part. For example, a column whose
            // internal name is size is matched to /json/size in the reply.
            JQc aCols = conn.T("", "", "UploadFile");
            cut matches = new cut();

            for (int i = 0; i < aCols.S(); i++)
            {
                string colName = aCols.Wg(i, "other:internalname");

                if (!pO.YF(colName))
                {
                    string val = aCols.V(i);
                    matches.E("/json/" + colName, val);
                }
            }

            SO net = new SO(connection);
            net.sv(matches);
            net.sP(false);
            net.st(false);
            net.sM(this);

            net.K(resp, "/json");
        }

        private string getArgsStr(cef connectionContext, string sPath, string sbFile)
        {
            string mode = pO.Qf(connectionContext.kc("Mode"), "add");
            bool autoRename = pO.QH(connectionContext.kc("AutoRename"), false);
            bool mute = pO.QH(connectionContext.kc("Mute"), false);
            bool strictConflict = pO.QH(connectionContext.kc("StrictConflict"), false);
            string clientModified = connectionContext.kc("ClientModified");
            string contentHash = connectionContext.kc("ContentHash");
            string propertyGroups = connectionContext.kc("PropertyGroups");

            Wd writer = new Wd();
            writer.n(false);

            // Path and FileName are joined by one slash, so /docs and /docs/ with a.txt both give
            // /docs/a.txt. The joined value is escaped by Sht.K and wrapped in quotes here because
            // it is written with kind ajh.
            sPath = pO.z(sPath, @"/", true) ? sPath : sPath + @"/";
            sPath = '"' + Sht.K(sPath + sbFile) + '"';
            
            writer.f("/json/path", sPath, Sk<WY>.ajh);
            // mode falls back to add. autorename and mute are always sent as lowercase true or
            // false. strict_conflict, client_modified, content_hash and property_groups appear
            // only when they are set.
            writer.f("/json/mode", pO.Wg(mode), Sk<WY>.B);
            writer.f("/json/autorename", pO.Wk(autoRename).ToLower(), Sk<WY>.u);
            writer.f("/json/mute", pO.Wk(mute).ToLower(), Sk<WY>.u);
            
            if(strictConflict)
            {
                writer.f("/json/strict_conflict", "true", Sk<WY>.u);
            }

            if (!pO.YF(clientModified))
            {
                writer.f("/json/client_modified", clientModified, Sk<WY>.B);
            }

            if (!pO.YF(contentHash))
            {
                writer.f("/json/content_hash", contentHash, Sk<WY>.B);
            }

            if (!pO.YF(propertyGroups))
            {
                writer.f("/json/property_groups", propertyGroups, Sk<WY>.ajh);
            }

            return writer.ToString();
        }

        public string yg()
        {
            return null;
        }

        public void sL(cef connectionContext)
        {
            string tag = connectionContext.Jg().MH("id");
            // Success is true exactly when the returned row carries an id.
            connectionContext.aa("Success", pO.Wk(!pO.YF(tag)));
            connectionContext.FL();
        }

        public void ss(JQl<cOA> schema)
        {
        }
        #endregion  fV interface
    }
    #endregion Upload
}
