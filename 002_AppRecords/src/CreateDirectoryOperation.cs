/*
 * Creates one directory at the resolved "path" input through the file service and reports it as a
 * row with the path and a creation time.
 */
namespace App.Records
{
    using System;
    using System.IO;

    internal class CreateDirectoryOperation : OperationBase
    {
        public string Describe()
        {
            return "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
        }

        public void Execute(IOperationContext context)
        {
            IFileService fileService = (FileServiceProxy)context.PO("file.service");
            string path;
            try
            {
                // The raw input is resolved with context.Pa and passed to FileOpsHelper.n with
                // "utf-8"; any exception there becomes an OperationException under "file:MakeDir".
                path = FileOpsHelper.n(context.Pa(context.Pe("path")), "utf-8");
            }
            catch (Exception exception)
            {
                throw new OperationException("file:MakeDir", FileOpsHelper.q(exception));
            }
            string options = "";
            // options is "f" only when force parses as true and empty otherwise; it becomes the
            // second argument to fileService.QY.
            bool force = BoolParser.s(context.Pe("force"));
            bool flag = !force;
            if (!flag)
            {
                options = options + "f";
            }
            // A null or empty path is reported through FileOpsHelper.C with the invalid-path
            // message before the service is called.
            flag = (path != null) && !path.Equals("");
            if (!flag)
            {
                FileOpsHelper.C("Directory could not be created because invalid path was specified.");
            }
            try
            {
                fileService.QY(path, options);
            }
            catch (IOException exception)
            {
                // An IOException from QY is reported through FileOpsHelper.C with a message naming
                // the path and the error text.
                string str2 = FileOpsHelper.q(exception);
                FileOpsHelper.C("Unable to create directory to \"" + path + "\". Error: " + str2 + ".");
            }
            context.cv("path", path);
            context.cv("cdate", FileOpsHelper.n());
            context.cx("Directory creation.", "Directory \"" + path + "\" was created on " + FileOpsHelper.n() + ".");
        }
    }
}
