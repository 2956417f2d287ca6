/*
 * Builds JSON request bodies from procedure parameters and input values. k writes one /json/ entry
 * for each parameter whose i() is 1 and whose name is not matched by SH.Dr against excludedNames.
 * R writes parameters that have a value, except any named FileLocation; type-6 values are first
 * converted through uS.E. When file contents are given and procName is not UploadItemBatches, R
 * adds file name, content type, length, and the contents twice. An IOException from that step
 * becomes a uu error with code 500.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

using System.Linq;
namespace ks230A {
    /// <summary>
    /// Builds JSON request bodies from input parameters.
    /// </summary>
    internal class laQ : lao {
        public static String k(XFS[] parameters, XgF input, String excludedNames) {
            vN body = new vN();
            foreach (XFS param in parameters)
                if (param.i() == 1 && !SH.Dr(excludedNames, param.v(), true))
                    body.X("/json/" + SH.El(param.ID("other:internalname"), param.v()), input.DT(param.v()), wj.qe(param.y(), vv<vu>.ajl));
            return body.ToString();
        }
        
        public static String R(XFS[] parameters, XgF input, String filePath, string fileContents) {
            vN body = new vN();
            foreach (XFS param in parameters) {
                String value = input.DT(param.v());
                int valueType = wj.qe(param.y(), vv<vu>.ajl);
                if (param.y() == 6 && !SH.PP(value))
                    value = uS.E(value, false, true).uI(lao.j);
                string name = SH.El(param.ID("other:internalname"), param.v());
                if (!SH.EH(name, "FileLocation") && !SH.PP(value))
                    body.X("/json/" + name, value, valueType);
            }

            // The contents go to both FileContents and UploadedText. UploadedFileLength is the
            // only entry written with the vv<vu>.g type.
            if (!SH.PP(fileContents) && !SH.EH(input.DT("procName"), "UploadItemBatches")) {
                try {
                    body.X("/json/FileName", SH.P(filePath), vv<vu>.ajl);
                    body.X("/json/UploadedFileContentType", lat.P(SH.m(filePath)), vv<vu>.ajl);
                    body.X("/json/UploadedFileLength", SH.k(filePath) + "", vv<vu>.g);
                    body.X("/json/FileContents", fileContents, vv<vu>.ajl);
                    body.X("/json/UploadedText", fileContents, vv<vu>.ajl);
                    body.X("/json/UploadedFileName", SH.P(filePath), vv<vu>.ajl);
                }
                catch (System.IO.IOException ex) {
                    throw new uu("500", SH.Un(ex));
                }
            }

            return body.ToString();
        }
    }
}
