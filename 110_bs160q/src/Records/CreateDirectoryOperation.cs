/*
 * Creates one directory through the file service object taken from the context under
 * "file.service", then writes the path and a timestamp as outputs. The path input goes through qo
 * and then j with "utf-8", and any exception from that step is rethrown as an OperationException
 * tagged "file:MakeDir" with n's text. The force flag becomes the mask given to XC. The outputs
 * set with wA are followed by one wq call carrying a summary message.
 */
using System;
using System.IO;

namespace Records {
    internal class CreateDirectoryOperation : IOperation {
        /// <summary>
        /// Describe the interface to the system.
        /// </summary>
        /// <returns>THe interface description.</returns>
        public string GetDescription() {
            // Execute reads these same input names, force and path, so renaming one here needs the
            // matching change there.
            string b = "<rsb:info desc='Creates the directory specified by the path.'>" +
                "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
                "<input name=force desc='If force is set to true, the operation will " +
                "create missing directories.' values='true,false' def='true'/>" +
                "<input name=path desc='The path of the directory to be created.' required=true/>" +
                "<output name=path desc='The directory created.'/>" +
                "<output name=cdate desc='The create date of the directory.'/></rsb:info>";
            return b;
        }

        public void Execute(IOperationContext attr) {
            IFileService fs = (FileService)attr.qf("file.service");
            string path;
            try {
                path = OperationHelpers.j((string)attr.qo((string)attr.qE("path")), "utf-8");
            }
            catch (Exception e) {
                throw new OperationException("file:MakeDir", OperationHelpers.n(e));
            }
            // The mask gains "f" only when force parses as true, so XC receives either "" or "f".
            string mask = "";
            bool force = BoolParser.m(attr.qE("force"));
            if (force) {
                mask = mask + "f";
            }

            // The path is checked after decoding, so this test sees the value j returned and not
            // the raw input.
            if (path == null || path.Equals("")) {
                OperationHelpers.x("Directory could not be created because invalid path was specified.");
            }

            try {
                //create directory.
                fs.XC(path, mask);
            }
            catch (IOException ioe) {
                // Only an IOException from XC becomes a message with the path and n's text; other
                // exception types from XC are not caught here.
                string str = OperationHelpers.n(ioe);
                OperationHelpers.x("Unable to create directory to \"" + path + "\". Error: " + str + ".");
            }
            attr.wA("path", path);
            // cdate and the summary each call W on their own, so the two timestamps come from
            // separate calls.
            attr.wA("cdate", OperationHelpers.W());
            attr.wq("Directory creation.", "Directory \"" + path + "\""
                                           + " was created on " + OperationHelpers.W() + ".");
        }
    }
}
