/*
 * Creates or overwrites a text file from the data input, encoding the text and writing it through
 * a stream opened by the file service. Inputs are read and validated first. They are then turned
 * into a flag string and a truncate switch for the service's oh call. The stream is written once
 * and closed, and the path and a timestamp are reported after the write.
 */
using System;
using System.IO;
using System.Text;
using EvdeFen.Sql;
using System.Security.AccessControl;
namespace QueryRewriting
{
    internal class CreateFileOperation : IKeyProvider2 // FilecsCreate
    {
        public string GetKeyText()
        {
            string text = "<rsb:info desc='Creates a text file, and optionally writes to it.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file to be created.' required=true/><input name=data desc='The data to be written in the file.' default=''/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=file desc='The full path of the file created.'/><output name=cdate desc='The creation date of the file.'/></rsb:info>";
            return text;
        }
        public void ApplyKey(RequestContext context)
        {
            string file;
            try
            {
                file = FileHelper.NormalizeEncoding(context.aM(context.aa("file")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertToBase(ex);
            }
            IFileStreamService fileService = (FileServiceProvider)context.Bd("file.service");
            string fileName;
            try
            {
                // The aj result is used only to reject an empty or "." file name before anything
                // is written.
                fileName = fileService.aj(file);
            }
            catch (System.IO.IOException ex)
            {
                throw ExceptionConverter.ConvertToBase(ex);
            }
            this.force = ValueParser.ParseBool(context.aa("force"));
            if (fileName == null || fileName.Equals("") || fileName.Equals("."))
            {
                FileHelper.ThrowError("The file name specified \"" + fileName + "\" is not a valid file name.");
            }
            // A missing data input becomes an empty string, so the file is still created, with no
            // content.
            string data = context.aa("data") ?? "";
            string mode = context.aa("mode");
            if (mode == null)
            {
                mode = "truncate";
            }
            // Example: mode "truncate" gives flags "w" with truncate true, and "append" gives "w+"
            // with truncate false. Any other value gives "w" with truncate false. Force adds "f",
            // so append plus force gives "w+f".
            bool truncate = false;
            if (mode.Equals("truncate"))
            {
                truncate = true;
            }
            bool append = mode.Equals("append");
            string flags = "w";
            if (append)
            {
                flags += "+";
            }
            if (this.force)
            {
                flags += "f";
            }
            try
            {
                // A missing encoding becomes "UTF-8". Encoding.GetEncoding ignores case, and an
                // unknown name throws ArgumentException, which the IOException catch below does
                // not handle.
                string encoding = (context.aa("encoding") ?? "UTF-8").ToUpper();//获取设置的编码格式
                byte[] bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
                StreamAdapter stream = (StreamAdapter)fileService.oh(file, flags, truncate);
                stream.Write(bytes);
                stream.CloseStream();
            }
            catch (System.IO.IOException ex)
            {
                string message = FileHelper.GetErrorMessage(ex);
                FileHelper.ThrowError("Unable to write data to \"" + file + "\". Error: " + message + ".");
            }
            context.rw("file", file);
            context.rw("cdate", FileHelper.GetTimestamp());
            context.ra("File creation.", "File \"" + file + "\" was created on " + FileHelper.GetTimestamp() + ".");
        }
        /// <summary>
        /// Set from the force input on every ApplyKey call before the flags are built.
        /// </summary>
        private bool force = false;
    }
}
