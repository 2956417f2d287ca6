/*
 * Writes the data input to a file. The data is first decoded from base64 or hex when the encoding
 * input names those forms, and otherwise encoded as text. Inputs become a flag string and a
 * truncate switch for the file service's oh call. The bytes are then written in one call, the
 * stream is closed, and the path and a timestamp are reported.
 */
using System;
using System.IO;
using System.Text;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal class WriteFileOperation : IKeyProvider2 // FilecsWrite
    {
        public string GetKeyText()
        {
            string text = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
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
            }
            catch (System.IO.IOException ex)
            {
                throw ExceptionConverter.ConvertToBase(ex);
            }
            string mode = context.aa("mode");
            bool truncate = false;
            if (mode == null)
            {
                mode = "truncate";
            }
            // Example: "truncate" gives flags "w" with truncate true, and "append" gives "w+" with
            // truncate false. Any other mode gives "w" without truncate. Force then appends "f",
            // so append plus force gives "w+f".
            if (mode.Equals("truncate"))
            {
                truncate = true;
            }
            bool append = mode.Equals("append");
            bool force = ValueParser.ParseBool(context.aa("force"));
            string data = context.aa("data");
            // A missing encoding becomes "UTF-8". The name is upper-cased before it is compared
            // with "BASE64" and "HEX".
            string encoding = (context.aa("encoding") ?? "UTF-8").ToUpper();
            string flags = "w";
            if (append)
            {
                flags += "+";
            }
            if (force)
            {
                flags += "f";
            }
            // Checked after the flags are built but before any bytes are produced or written.
            if (fileName == null || fileName.Equals("") || fileName.Equals("."))
            {
                FileHelper.ThrowError("The file name specified \"" + fileName + "\" is not a valid file name.");
            }
            try
            {
                byte[] bytes;
                if (StringUtil2.um(encoding, "BASE64"))
                {
                    bytes = StringUtil2.vl(data);
                }
                else
                {
                    if (StringUtil2.um(encoding, "HEX"))
                    {
                        // Hex data may start with 0x or 0X. Those inputs go through StringHelper.N
                        // with 2 first; otherwise the whole text goes through gl as US-ASCII and
                        // then vG.
                        if (data.StartsWith("0x") || data.StartsWith("0X"))
                        {
                            bytes = StringUtil2.vG(StringUtil2.gl(StringHelper.N(data, 2), "US-ASCII"));
                        }
                        else
                        {
                            bytes = StringUtil2.vG(StringUtil2.gl(data, "US-ASCII"));
                        }
                    }
                    else
                    {
                        // Other names go to Encoding.GetEncoding, which ignores case. An unknown
                        // name throws ArgumentException, which the IOException catch does not
                        // handle.
                        bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
                    }
                }
                StreamAdapter stream = (StreamAdapter)fileService.oh(file, flags, truncate);
                stream.Write(bytes);
                stream.CloseStream();
            }
            catch (System.IO.IOException ex)
            {
                FileHelper.ThrowWrapped(ex, "Unable to write data to \"" + file + "\". Error: " + FileHelper.GetErrorMessage(ex) + ".");
            }
            context.rw("file", file);
            // cdate is the time of this call, taken from FileHelper.GetTimestamp, and is not read
            // from the written file.
            context.rw("cdate", FileHelper.GetTimestamp());
            context.ra("File write.", "File \"" + file + "\" was created on " + FileHelper.GetTimestamp() + ".");
        }
    }
}
