/*
 * Writes the data input to a file. Execute resolves the path, builds a mode string from the mode
 * and force inputs, and encodes data with System.Text.Encoding for the chosen encoding. It then
 * writes the bytes through a stream from the file service's q and outputs file and cdate.
 */
using System;
namespace Compression.Tables {
    internal class WriteFileOperation : IClusterOperation
    {
        public string Description()
        {
          string info_spec_md5 = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.schemas.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
          return info_spec_md5;
        }

        public void Execute(IServiceContext ctxt)
        {
          IFileServiceWithStreams fileService = (FileServiceImplementation) ctxt.hk("file.service");
          string filePath;
          try
          {
            filePath = FileUtil.L((string) ctxt.hb(ctxt.hS("file")), "utf-8");
          }
          catch (Exception ex)
          {
            throw new OperationException("file:write", FileUtil.V(ex));
          }
          string name;
          try
          {
            // name is taken from wv before the mode is parsed, and the name check below uses it.
            name = fileService.wv(filePath);
          }
          catch (System.IO.IOException ex)
          {
            throw new OperationException("file:write", FileUtil.V(ex));
          }
          string writeMode = ctxt.hS("mode");
          if (writeMode == null)
            writeMode = "truncate";
          bool truncate = false;
          if (writeMode.Equals("truncate"))
            truncate = true;
          bool append = writeMode.Equals("append");
          bool force = BoolParser.x(ctxt.hS("force"));
          string data = ctxt.hS("data");
          string encoding = (ctxt.hS("encoding") ?? "UTF-8").ToUpper();
          // mode starts as "w" and gains "+" for append and then "f" for force, so append with
          // force gives "w+f" and truncate without force gives "w".
          string mode = "w";
          if (append)
            mode += "+";
          if (force)
            mode += "f";
          // A name from wv that is null, empty or "." goes to FileUtil.K before any bytes are
          // written.
          if (name == null || name.Equals("") || name.Equals("."))
            FileUtil.K("The file name specified \"" + name + "\" is not a valid file name.");
          try
          {
            // The bytes are produced before the stream is opened, so a failed encoding lookup
            // happens before q touches the file.
            byte[] bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
            IFileStream stream = (IFileStream) fileService.q(filePath, mode, truncate);
            stream.hp(bytes);
            stream.wq();
          }
          catch (System.IO.IOException ex)
          {
            string error = FileUtil.V(ex);
            FileUtil.O((Exception)ex, "Unable to write data to \"" + filePath + "\". Error: " + error + ".");
          }
          ctxt.YY("file", filePath);
          // FileUtil.y() is called separately for cdate and for the message text.
          ctxt.YY("cdate", FileUtil.y());
          ctxt.YR("File write.", "File \"" + filePath + "\" was created on " + FileUtil.y() + ".");
        }
    }
}
