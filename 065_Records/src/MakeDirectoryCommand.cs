/*
 * Creates the directory named by the "path" input through the file service's ua call. It passes
 * "f" as the option string when force is set and an empty string otherwise, and then outputs the
 * path and a creation time.
 */
namespace Records
{
    using System;

    internal class MakeDirectoryCommand : ICommand
    {
        public string DescribeCommand()
        {
            string schema =
                @"<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.scriptns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
            return schema;
        }

        public void Execute(ConnectorRequest rw_transaction)
        {
            IFileService file_service = (IFileServiceFactory)rw_transaction.Oz("file.service");
            string dir = null;
            //Access inputs from Job
            try
            {
                // Any exception while resolving the path becomes ActivityException tagged
                // "file:MakeDir", so nothing below runs with an unresolved path.
                dir = FileHelper.o(rw_transaction.ON(rw_transaction.OW("path")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ActivityException("file:MakeDir", FileHelper.s(ex));
            }

            string opts = "";
            bool force = BoolParser.l(rw_transaction.OW("force"));
            string msg;
            //Create directory
            if (force)
            {
                opts = opts + "f";
            }
            // A null or empty result goes to FileHelper.Y before the file service is called.
            if ((dir == null) || dir.Equals(""))
            {
                FileHelper.Y("Directory could not be created because invalid path was specified.");
            }
            try
            {
                file_service.ua(dir, opts);
            }
            catch (System.IO.IOException e)
            {
                // Only IOException from ua is caught here, and its text is folded into the message
                // given to FileHelper.Y.
                msg = FileHelper.s(e);
                FileHelper.Y("Unable to create directory to \"" + dir + "\". Error: " + msg + ".");
            }
            rw_transaction.SO("path", dir);
            // FileHelper.P() is called once for the output field and again for the message, so the
            // two values come from separate calls.
            rw_transaction.SO("cdate", FileHelper.P());
            rw_transaction.SI("Directory creation.", "Directory \"" + dir + "\" was created on " + FileHelper.P() + ".");
        }
    }
}
