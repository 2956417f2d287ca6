/*
 * Creates a directory. Execute resolves the path input, turns force into a flag string, calls the
 * file service's fj with the path and flags, and then writes the path and cdate outputs and a YR
 * row.
 */
using System;
namespace Compression.Tables {
    internal class MakeDirectoryOperation : IClusterOperation
    {
        public string Description()
        {
          string info_spec_md5 = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.schemas.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
          return info_spec_md5;
        }

        public void Execute(IServiceContext ctxt)
        {
          IFileService fileService = (FileServiceImplementation) ctxt.hk("file.service");
          string path;
          try
          {
            path = FileUtil.L((string) ctxt.hb(ctxt.hS("path")), "utf-8");
          }
          catch (Exception ex)
          {
            // Failures while resolving the path are rethrown tagged file:MakeDir, carrying
            // FileUtil.V's text.
            throw new OperationException("file:MakeDir", FileUtil.V(ex));
          }
          // flags stays empty unless force parses as true, which gives "f"; no other flag is ever
          // added.
          string flags = "";
          bool force = BoolParser.x(ctxt.hS("force"));
          if (force)
            flags += "f";
          // A null or empty resolved path goes to FileUtil.K before fj is called.
          if (path == null || path.Equals(""))
            FileUtil.K("Directory could not be created because invalid path was specified.");
          try
          {
            fileService.fj(path, flags);
          }
          catch (System.IO.IOException ex)
          {
            // An IOException from fj is reported through FileUtil.K with FileUtil.V's text, not
            // through FileUtil.O as in the other file operations.
            string error = FileUtil.V(ex);
            FileUtil.K("Unable to create directory to \"" + path + "\". Error: " + error + ".");
          }
          ctxt.YY("path", path);
          // FileUtil.y() is called separately for cdate and for the message text.
          ctxt.YY("cdate", FileUtil.y());
          ctxt.YR("Directory creation.", "Directory \"" + path + "\" was created on " + FileUtil.y() + ".");
        }
    }
}
