/*
 * Encodes the "data" argument in the requested encoding and writes it to a file through the
 * context's "file.service" service. The open mode comes from the "mode" and "force" arguments.
 * Afterwards it reports the path and the time of the call as an output entry.
 */
using System;
using System.IO;
using System.Text;

namespace TwitterConnector
{
    internal class WriteFileOperation : CommandBase
    {
        public string GetDescription()
        {
            string xmlMeta = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
            return xmlMeta;
        }

        public void Execute(OperationContext intSvc)
        {
            IFileAccess fileSvc = (FileService)intSvc.getService("file.service");
            string text;
            try
            {
                text = OperationHelper.utf8(intSvc.uri2Path(intSvc.getArgument("file")), "utf-8");
            }
            catch (Exception e)
            {
                throw new ConnectionException("file:write", OperationHelper.utf8(e));
            }
            string text2;
            try
            {
                // The canonical form is used only to check that the name is valid. The stream is
                // opened with the converted path.
                text2 = fileSvc.canonical(text);
            }
            catch (IOException ex)
            {
                throw new ConnectionException("file:write", OperationHelper.utf8(ex));
            }
            // A missing mode means "truncate". run is true only for "truncate", and "append" adds
            // "+" to the open mode. Any other mode gives run false and the plain "w" mode. For
            // example, mode "append" with force true gives "w+f" with run false.
            string argument = intSvc.getArgument("mode");
            bool flag = argument == null;
            if (flag)
            {
                argument = "truncate";
            }
            bool run = false;
            bool flag2 = argument.Equals("truncate");
            if (flag2)
            {
                run = true;
            }
            bool append = argument.Equals("append");
            bool force = BooleanParser.isTrue(intSvc.getArgument("force"));
            string argument2 = intSvc.getArgument("data");
            string text3 = (intSvc.getArgument("encoding") ?? "UTF-8").ToUpper();
            string text4 = "w";
            bool flag3 = append;
            if (flag3)
            {
                text4 += "+";
            }
            bool flag4 = force;
            if (flag4)
            {
                text4 += "f";
            }
            // A null, empty or "." canonical name is reported before any stream is opened.
            bool flag5 = text2 == null || text2.Equals("") || text2.Equals(".");
            if (flag5)
            {
                OperationHelper.ThrowException("The file name specified \"" + text2 + "\" is not a valid file name.");
            }
            try
            {
                // Only IOException is caught here. An unknown encoding name makes
                // Encoding.GetEncoding throw an ArgumentException, which leaves this method
                // unwrapped.
                byte[] bytes = Encoding.GetEncoding(text3).GetBytes(argument2);
                FileHandle fileOutputStream = (FileHandle)fileSvc.getOutputStream(text, text4, run);
                fileOutputStream.write(bytes);
                fileOutputStream.close();
            }
            catch (IOException ex)
            {
                OperationHelper.throwRetryable(ex, "Unable to write data to \"" + text + "\". Error: " + OperationHelper.utf8(ex) + ".");
            }
            // cdate is the time of the call, not a time read back from the written file.
            intSvc.addOutputEntryArgument("file", text);
            intSvc.addOutputEntryArgument("cdate", OperationHelper.getDateTime());
            intSvc.addOutputEntryDescriptor("File write.", "File \"" + text + "\" was created on " + OperationHelper.getDateTime() + ".");
        }
    }
}
