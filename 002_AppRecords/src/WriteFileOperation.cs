/*
 * Writes the "data" input to a file in the chosen encoding through the stream service and emits a
 * row with the file path and a timestamp. Execute resolves the path, builds a mode string and a
 * truncate flag from the "mode" and "force" inputs, and rejects an empty or "." resolved name. It
 * then opens the stream with service.M and writes the encoded bytes.
 */
namespace App.Records
{
    using System;
    using System.IO;
    using System.Text;

    internal class WriteFileOperation : OperationBase
    {
        public string Describe()
        {
            return "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
        }

        public void Execute(IOperationContext context)
        {
            IFileStreamService service = (FileServiceProxy)context.PO("file.service");
            string path;
            try
            {
                path = FileOpsHelper.n(context.Pa(context.Pe("file")), "utf-8");
            }
            catch (Exception exception)
            {
                throw new OperationException("file:write", FileOpsHelper.q(exception));
            }
            string resolvedPath;
            try
            {
                resolvedPath = service.xg(path);
            }
            catch (IOException exception2)
            {
                throw new OperationException("file:write", FileOpsHelper.q(exception2));
            }
            string str2 = context.Pe("mode");
            bool flag = str2 != null;
            if (!flag)
            {
                str2 = "";
            }
            // truncate is true only for "truncate"; a missing or unrecognised mode leaves it
            // false, with mode "w" and no "+".
            bool truncate = false;
            flag = !str2.Equals("truncate");
            if (!flag)
            {
                truncate = true;
            }
            bool append = str2.Equals("append");
            bool force = BoolParser.s(context.Pe("force"));
            string s = context.Pe("data");
            string str3 = (context.Pe("encoding") ?? "UTF-8").ToUpper();
            // The mode starts as "w" and gains "+" for append and "f" for force. For example, mode
            // "append" with force true gives "w+f" and truncate false, while mode "truncate" with
            // force false gives "w" and truncate true.
            string mode = "w";
            flag = !append;
            if (!flag)
            {
                mode = mode + "+";
            }
            flag = !force;
            if (!flag)
            {
                mode = mode + "f";
            }
            // The check uses the resolved path, so an input that resolves to "" or "." is refused
            // before any bytes are encoded.
            flag = ((resolvedPath != null) && !resolvedPath.Equals("")) && !resolvedPath.Equals(".");
            if (!flag)
            {
                FileOpsHelper.C("The file name specified \"" + resolvedPath + "\" is not a valid file name.");
            }
            try
            {
                // An unknown encoding name makes Encoding.GetEncoding throw ArgumentException,
                // which the IOException handler below does not catch.
                byte[] bytes = Encoding.GetEncoding(str3).GetBytes(s);
                IFileStream stream = (IFileStream)service.M(path, mode, truncate);
                stream.PN(bytes);
                stream.xg();
            }
            catch (IOException exception3)
            {
                IOException ex = exception3;
                string[] rgObj = new string[5];
                rgObj[0] = "Unable to write data to \"";
                rgObj[1] = path;
                rgObj[2] = "\". Error: ";
                rgObj[3] = FileOpsHelper.q(exception3);
                rgObj[4] = ".";
                FileOpsHelper.A(ex, string.Concat(rgObj));
            }
            // The row reports path, the value built from the input before service.xg, rather than
            // resolvedPath.
            context.cv("file", path);
            context.cv("cdate", FileOpsHelper.n());
            context.cx("File write.", "File \"" + path + "\" was created on " + FileOpsHelper.n() + ".");
        }
    }
}
