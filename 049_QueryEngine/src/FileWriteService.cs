/*
 * Command that converts the data attribute to bytes, writes them to a file, and then reports the
 * path and a timestamp. Execute resolves the path and derives a file mode string and truncate flag
 * from mode and force. It reports empty or dot file names, decodes data as Base64, hex or a named
 * charset, and writes through a stream opened by the file service. Write failures of type
 * IOException are reported through CommandUtil.RaiseError.
 */
using System;
using System.IO;
using System.Text;

namespace QueryEngine
{
    /// <summary>Write to a file.</summary>
    internal class FileWriteService : ICommand
    {
        public String GetDescriptor()
        {
            // Descriptor listing inputs force, file, data, mode and encoding, and outputs file and
            // cdate.
            String s = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";

            return s;
        }

        /// <summary>Write to a file.</summary>
        public void Execute(RequestContext2 context)
        {
            IFileService fileSvc = (FileService) context.GetService("file.service");
            String file;
            try
            {
                // Path resolution failures become a SinkException tagged file:write.
                file = CommandUtil.DecodeUrl(context.MapPath(context.GetAttribute("file")), "utf-8");
            }
            catch (Exception e)
            {
                throw new SinkException("file:write", CommandUtil.GetMessage(e));
            }

            String fileName;
            try
            {
                fileName = fileSvc.GetFileName(file);
            }
            catch (IOException e)
            {
                throw new SinkException("file:write", CommandUtil.GetMessage(e));
            }

            // A missing mode means truncate. The comparisons below are case-sensitive, so any
            // other value, including Truncate, leaves both truncate and append false.
            var mode = context.GetAttribute("mode");
            if (mode == null)
                mode = "truncate";
            bool truncate = false;
            if (mode.Equals("truncate"))
                truncate = true;
            bool append = mode.Equals("append");
            bool force = NumberParser.ToBoolean(context.GetAttribute("force"));
            var data = context.GetAttribute("data");
            var encoding = (context.GetAttribute("encoding") ?? "UTF-8").ToUpper();
            // The mode string starts as w, gains + for append and f for force. So append with
            // force true gives w+f, and the defaults give w.
            var fileMode = "w";

            if (append)
                fileMode += "+";
            if (force)
                fileMode += "f";
            // Null, empty and "." file names are reported through RaiseError.
            var isEmpty = (fileName == null || "".Equals(fileName) | (".".Equals(fileName)));
            if (isEmpty)
                CommandUtil.RaiseError("The file name specified \"" + fileName + "\" is not a valid file name.");
            try
            {
                byte[] rawData;
                // BASE64 and HEX are matched case-insensitively, and any other name is treated as
                // a character encoding.
                if (StringUtil.EqualsIgnoreCase(encoding, "BASE64"))
                    rawData = StringUtil.FromBase64(data);
                else if (StringUtil.EqualsIgnoreCase(encoding, "HEX"))
                    rawData = data.StartsWith("0x") || data.StartsWith("0X") ? StringUtil.DecodeHex(StringUtil.GetBytes(StringUtil2.Substring(data, 2), "US-ASCII")) : StringUtil.DecodeHex(StringUtil.GetBytes(data, "US-ASCII"));
                else
                    rawData = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
                // The truncate flag is passed separately from the mode string.
                var wf = (IByteStream) fileSvc.OpenWrite(file, fileMode, truncate);
                wf.Write(rawData);
                wf.Close();
            }
            catch (IOException e)
            {
                CommandUtil.RaiseError(e, "Unable to write data to \"" + file + "\". Error: " + CommandUtil.GetMessage(e) + ".");
            }

            // cdate and the pushed message each call GetTimestamp, so the two values can differ.
            context.SetOutput("file", file);
            context.SetOutput("cdate", CommandUtil.GetTimestamp());

            context.Push("File write.", "File \"" + file + "\" was created on " + CommandUtil.GetTimestamp() + ".");
        }
    }
}
