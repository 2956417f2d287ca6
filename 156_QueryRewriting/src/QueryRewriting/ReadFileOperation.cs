/*
 * Reads a whole file and outputs its contents as one data value, shaped by the encoding input. The
 * bytes come from StringUtil2.l with the context and path. The encoding input then selects base64,
 * hex, or a text decoding of those bytes.
 */
using System;
using System.IO;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal class ReadFileOperation : IKeyProvider2 // ReadcsFileUtil
    {
        public string GetKeyText()
        {
            string text = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
            return text;
        }
        public void ApplyKey(RequestContext context)
        {
            IFileStreamService fileService = (FileServiceProvider)context.Bd("file.service");
            string file;
            try
            {
                file = FileHelper.NormalizeEncoding(context.aM(context.aa("file")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertToBase(ex);
            }
            string fileName;
            try
            {
                fileName = fileService.aj(file);
                byte[] bytes = StringUtil2.l(context, file);
                string encoding = StringUtil2.uX(context.aa("encoding"), "utf-8");
                string data;
                // The names BASE64 and HEX pick those two forms. Any other encoding name is passed
                // to gD together with the bytes.
                if (StringUtil2.um(encoding, "BASE64"))
                {
                    data = StringUtil2.vq(bytes);
                }
                else
                {
                    if (StringUtil2.um(encoding, "HEX"))
                    {
                        data = StringUtil2.vE(StringUtil2.kQ(bytes, true));
                    }
                    else
                    {
                        data = StringUtil2.gD(bytes, encoding);
                    }
                }
                // Only one data value is written, however large the file is.
                context.rw("data", data);
            }
            catch (System.IO.IOException ex)
            {
                throw ExceptionConverter.ConvertToBase(ex);
            }
            // fileName, obtained from aj, appears only in the report text.
            context.ra("File read.", "File data for " + fileName);
        }
    }
}
