/*
 * Command that reads a whole file and pushes a single record whose data output is the content as
 * Base64, as hex text, or as text decoded in a named encoding. Execute maps and URL-decodes the
 * file attribute, reads the bytes through StringUtil.ReadFile and picks the representation from
 * the encoding attribute. It pushes only after the output is set.
 */
using System;
using System.IO;
using System.Web;

namespace QueryEngine
{
    using System;
    /// <summary>Reads a text file as a binary file.</summary>
    internal class FileReadService : ICommand
    {
        public String GetDescriptor()
        {
            // Descriptor advertising a required file input, an encoding input defaulting to UTF-8,
            // and one data output.
            String info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";

            return info;
        }

        /// <summary>Reads a text file as a binary file.
        ///</summary>
        public void Execute(RequestContext2 context)
        {
            IFileService fileSvc = (FileService) context.GetService("file.service");
            String file;
            try
            {
                // Path resolution failures become a SinkException tagged file:read.
                file = CommandUtil.DecodeUrl(context.MapPath(context.GetAttribute("file")), "utf-8");
            }
            catch (Exception e)
            {
                throw new SinkException("file:read", CommandUtil.GetMessage(e));
            }
            String fileName;
            try
            {
                fileName = fileSvc.GetFileName(file);
                var data = StringUtil.ReadFile(context, file);
                // A missing or empty encoding falls back to utf-8.
                var encoding = StringUtil.IfEmpty(context.GetAttribute("encoding"), "utf-8");
                String fileData;
                // BASE64 and HEX are matched case-insensitively and are checked before any charset
                // name. Any other value goes to StringUtil.Decode as an encoding name.
                if (StringUtil.EqualsIgnoreCase(encoding, "BASE64"))
                    fileData = StringUtil.ToBase64(data);
                else if (StringUtil.EqualsIgnoreCase(encoding, "HEX"))
                    fileData = StringUtil.ToText(StringUtil.EncodeHex(data, true));
                else
                    fileData = StringUtil.Decode(data, encoding);
                context.SetOutput("data", fileData);
            }
            catch (IOException e)
            {
                // Only IOException is converted; other exceptions propagate without a push.
                throw new SinkException("file:read", CommandUtil.GetMessage(e));
            }

            // Reached only when the try block completed, so fileName is always assigned here.
            context.Push("File read.", "File data for " + fileName);
        }
    }
}
