/*
 * Creates a directory at the "path" argument through the context's "file.service" service and
 * reports the path and a creation time as one output entry.
 */
using System;
using System.IO;

namespace TwitterConnector
{
    internal class CreateDirectoryOperation : CommandBase
    {
        public string GetDescription()
        {
            string xmlMeta = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
            return xmlMeta;
        }

        public void Execute(OperationContext intSvc)
        {
            IFileService fileSvc = (FileService)intSvc.getService("file.service");
            string text;
            try
            {
                // The argument is mapped from a URI to a local path and passed through utf8. Any
                // failure becomes a ConnectionException tagged "file:MakeDir".
                text = OperationHelper.utf8(intSvc.uri2Path(intSvc.getArgument("path")), "utf-8");
            }
            catch (Exception e)
            {
                throw new ConnectionException("file:MakeDir", OperationHelper.utf8(e));
            }
            string text2 = "";
            // The mkdir flag string is "f" when force is true and empty otherwise.
            bool flag = BooleanParser.isTrue(intSvc.getArgument("force"));
            if (flag)
            {
                text2 += "f";
            }
            // A null or empty path is reported before the file system is touched.
            bool flag2 = text == null || text.Equals("");
            if (flag2)
            {
                OperationHelper.ThrowException("Directory could not be created because invalid path was specified.");
            }
            try
            {
                fileSvc.mkdir(text, text2);
            }
            catch (IOException ex)
            {
                string text3 = OperationHelper.utf8(ex);
                OperationHelper.ThrowException("Unable to create directory to \"" + text + "\". Error: " + text3 + ".");
            }
            // cdate is the time of this call, not a value read back from the file system. It is
            // read again for the descriptor, so the two times can differ slightly.
            intSvc.addOutputEntryArgument("path", text);
            intSvc.addOutputEntryArgument("cdate", OperationHelper.getDateTime());
            intSvc.addOutputEntryDescriptor("Directory creation.", "Directory \"" + text + "\" was created on " + OperationHelper.getDateTime() + ".");
        }
    }
}
