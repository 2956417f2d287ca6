/*
 * Creates one directory from the path input through the context's file service, then reports the
 * path and a creation timestamp. The force input decides whether flag "f" is passed to the
 * service's ru call.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class CreateDirectoryOperation : IKeyProvider2 // FiledirCreate
    {
        public string GetKeyText()
        {
            string text = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
            return text;
        }

        public void ApplyKey(RequestContext context)
        {
            IFileService fileService = (FileServiceProvider)context.Bd("file.service");
            string path;
            try
            {
                path = FileHelper.NormalizeEncoding(context.aM(context.aa("path")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertToBase(ex);
            }
            // Example: force true gives flags "f", and force false leaves them "".
            string flags = "";
            bool force = ValueParser.ParseBool(context.aa("force"));
            if (force)
            {
                flags += "f";
            }
            // An empty path is rejected here. A null path already throws inside NormalizeEncoding,
            // and the catch above converts that exception.
            if (path == null || path.Equals(""))
            {
                FileHelper.ThrowError("Directory could not be created because invalid path was specified.");
            }
            try
            {
                fileService.ru(path, flags);
            }
            catch (System.IO.IOException ex)
            {
                FileHelper.ThrowError("Unable to create directory to \"" + path + "\". Error: " + FileHelper.GetErrorMessage(ex) + ".");
            }
            context.rw("path", path);
            // Uses the same DateValue call as FileHelper.GetTimestamp, so cdate is the time of
            // this call and is not read from the file system.
            context.rw("cdate", DateValue.c().gu("s"));
            context.ra("Directory creation.", "Directory \"" + path + "\" was created on " + FileHelper.GetTimestamp() + ".");
        }
    }
}
