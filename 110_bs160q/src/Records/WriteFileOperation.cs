/*
 * Encodes the data input with the requested encoding and hands the bytes to a stream from the file
 * service object, then writes the path and a timestamp as outputs. The path goes through qo and j,
 * and fs.qy's result is stored as fileName and checked before any stream is requested. The mode
 * and force inputs become a mask string and a bool that are both passed to yq. The returned stream
 * gets the bytes through ql and is then passed to qy.
 */
using System;
using System.IO;

namespace Records {
    internal class WriteFileOperation : IOperation {
        /// <summary>
        /// Describe the interface to the system.
        /// </summary>
        public string GetDescription() {
            string b = "<rsb:info desc='Write encoded data to a file.'>" +
                "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
                "<input name=force desc='If force is set to true, the operation will " +
                "create missing directories.' values='true,false' def='true'/>" +
                "<input name=file desc='The name of the file.' required=true/>" +
                "<input name=data desc='The data to be written to the file.' required=true/>" +
                "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>" +
                "<input name=encoding desc='The encoding of the file. If none" +
                " is specified the default encoding of the platform is used.' def='UTF-8'/>" +
                "<output name=file desc='The full path of the file written to.'/>" +
                "<output name=cdate desc='The modified date of the file.'/></rsb:info>";
            return b;
        }

        public void Execute(IOperationContext attr) {
            IFileSystem fs = (FileService)attr.qf("file.service");
            string file;
            try {
                file = OperationHelpers.j((string)attr.qo((string)attr.qE("file")), "utf-8");
            }
            catch (Exception e) {
                throw new OperationException("file:write", OperationHelpers.n(e));
            }
            string fileName;
            try {
                fileName = fs.qy(file);
            }
            catch (IOException ioe) {
                throw new OperationException("file:write", OperationHelpers.n(ioe));
            }

            string mode = (string)attr.qE("mode");
            // A missing mode counts as "truncate".
            if (mode == null) {
                mode = "truncate";
            }
            bool append = false;
            // append is true exactly when mode is "truncate", and write, which adds "+" to the
            // mask, is true exactly when mode is "append". Any other mode leaves both false and
            // the mask without "+".
            if (mode.Equals("truncate")) {
                append = true;
            }
            bool write = (mode.Equals("append")) ? true : false;
            bool force = BoolParser.m(attr.qE("force"));
            string data = (string)attr.qE("data");
            string encoding = ((string)attr.qE("encoding") ?? "UTF-8").ToUpper();
            // Mode "append" with force gives "w+f"; mode "truncate" without force gives "w" with
            // append true.
            string mask = "w";
            if (write)
                mask = mask + "+";
            if (force)
                mask = mask + "f";

            // A null, empty or "." name from fs.qy is passed to x before any stream is requested.
            if (fileName == null || fileName.Equals("") || fileName.Equals(".")) {
                OperationHelpers.x("The file name specified \"" + fileName + "\" is not a valid file name.");
            }
            try {
                // An encoding name that Encoding.GetEncoding does not know raises
                // ArgumentException, which the IOException catch below does not handle.
                byte[] buff = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);

                IFileStream output = (IFileStream)fs.yq(file, mask, append);
                output.ql(buff);
                output.qy();
            }
            catch (IOException e) {
                OperationHelpers.R(e, "Unable to write data to \"" + file + "\". Error: " + OperationHelpers.n(e) + ".");
            }

            attr.wA("file", file);
            // cdate and the summary each call W on their own, so the two timestamps come from
            // separate calls.
            attr.wA("cdate", OperationHelpers.W());
            attr.wq("File write.", "File \"" + file + "\""
                                   + " was created on " + OperationHelpers.W() + ".");
        }
    }
}
