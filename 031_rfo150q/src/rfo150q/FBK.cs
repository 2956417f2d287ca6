/*
 * Uploads a file as an Attachment record. The content comes either from Base64Data with FileName
 * or from the file at FullPath, and the content type is chosen from the file name's extension. The
 * name, body, content type and ObjectId parent are put in P as new: values typed String and sent
 * through tu with an FqG. The first row collected in O through Ie supplies the id that Gm outputs.
 */
using System;
namespace rfo150q
{
    internal class FBK : FoT, Hs, oC
    {
        public FBK()
        {
        }
        public void Gm(FDX context)
        {
            Y(context);
            string base64Data;
            string fileName;
            // base64data and filename are used directly only when both pass the FvE.Bj check.
            // Otherwise fullpath is required, and a given filename still overrides the name taken
            // from the path.
            if (!FvE.Bj(context.WO("base64data")) && !FvE.Bj(context.WO("filename")))
            {
                base64Data = context.WO("base64data");
                fileName = context.WO("filename");
            }
            else
            {
                if (FvE.Bj(context.WO("fullpath")))
                {
                    throw new FvX("You must specify either the Base64Data and the FileName or the FullPath to the file.");
                }
                string fullPath = context.WO("fullpath");
                FJY file = new FJY(fullPath);
                // When k returns false for that path, FvX is thrown before any bytes are read.
                if (!file.k())
                {
                    throw new FvX("Could not locate the file specified in the FullPath.");
                }
                if (FvE.Bj(context.WO("filename")))
                {
                    // The start index is one past the last backslash, so for C:\docs\report.pdf it
                    // begins at report.pdf. With no backslash, LastIndexOf gives -1 and the start
                    // is 0.
                    fileName = FwG.s(fullPath, fullPath.LastIndexOf('\\') + 1, fullPath.Length);
                }
                else
                {
                    fileName = context.WO("filename");
                }
                // The file is read in full here and stored through FvE.yX as base64Data, so the
                // body is set the same way whichever input was used.
                byte[] data = FvE.w(context, fullPath);
                base64Data = FvE.yX(data);
            }
            // The extension starts one past the last dot and is lowercased, so 'Report.PDF' gives
            // 'pdf'. A name with no dot starts at 0 and uses the whole lowercased name, which
            // falls to the default unless it equals one of the cases.
            string extension = FwG.s(fileName, fileName.LastIndexOf('.') + 1, fileName.Length).ToLower();
            string contentType = "text/plain";
            if (!FvE.Bj(extension))
            {
                // Extensions not listed keep the text/plain default set above.
                switch (extension)
                {
                    case "xls":
                        contentType = "application/vnd.ms-excel";
                        break;
                    case "xlsx":
                        contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                        break;
                    case "txt":
                        contentType = "text/plain";
                        break;
                    case "doc":
                        contentType = "application/msword";
                        break;
                    case "docx":
                        contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                        break;
                    case "htm":
                    case "html":
                        contentType = "text/html";
                        break;
                    case "pdf":
                        contentType = "application/pdf";
                        break;
                    case "ppt":
                    case "pps":
                        contentType = "application/vnd.ms-powerpoint";
                        break;
                    case "odt":
                        contentType = "application/vnd.oasis.opendocument.text";
                        break;
                    case "ods":
                        contentType = "application/vnd.oasis.opendocument.spreadsheet";
                        break;
                    case "rtf":
                        contentType = "application/rtf";
                        break;
                    case "csv":
                        contentType = "text/csv";
                        break;
                    case "tsv":
                    case "tab":
                        contentType = "text/tab-separated-values";
                        break;
                    case "sxw":
                        contentType = "application/vnd.sun.xml.writer";
                        break;
                }
            }
            else
            {
                contentType = "text/plain";
            }
            // Each new: value has a matching datatype: key set to String.
            this.P.PS("objectname", "Attachment");
            this.P.PS("new:parentid", context.WO("objectid"));
            this.P.PS("datatype:parentid", "String");
            this.P.PS("new:name", fileName);
            this.P.PS("datatype:name", "String");
            this.P.PS("new:body", base64Data);
            this.P.PS("datatype:body", "String");
            this.P.PS("new:contenttype", contentType);
            this.P.PS("datatype:contenttype", "String");
            ((FDU) (object) context).tu((Hs) new FqG(), this.P, (oC) this);
            // The sf:id of the first collected row becomes the id output. O is cleared afterwards,
            // so a later call starts with no leftover rows.
            FDn result = (FDn) O.Y(0);
            context.dO("id", result.R("sf:id"));
            context.WP();
            O.Clear();
        }
        /// <summary>
        /// Each item given to this oC callback is converted with N and added to O.
        /// </summary>
        public void Ie(FKE item)
        {
            FDn row = ((FKD) (object) item).N();
            O.Add((object) row);
        }
        /// <summary>
        /// Returns an rsb:info block with wildcard inputs and an id output.
        /// </summary>
        public string Pm()
        {
            FwY info = new FwY();
            info.vf("<rsb:info                     desc='Perform a TwitterOps operation.'>");
            info.vf("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.vf("<output name='id'             desc='Id of the returned entity.' />");
            info.vf("<output name='*'              desc='Entities may be returned with many values.' />");
            info.vf("</rsb:info>");
            string text = info.ToString();
            return text;
        }
    }
}
