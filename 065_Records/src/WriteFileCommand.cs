/*
 * Writes the "data" text to a file. The text is encoded with the requested encoding, upper-cased
 * and UTF-8 when absent, and written through one stream obtained from kI. The file name and a
 * timestamp are then output. The mode input decides both the access-mode string and the truncate
 * flag given to kI, and force adds "f" to that string. The path is resolved with OS and checked
 * before any stream is opened.
 */
namespace Records
{
    using System;

    using System.IO;

    internal class WriteFileCommand : ICommand
    {
        // return capabilities for the class - this is required
        public string DescribeCommand()
        {
            string schema =
                @"<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.scriptns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
            return schema;
        }

        public void Execute(ConnectorRequest rw_transaction)
        {
            IFileServiceEx file_service = (IFileServiceFactory)rw_transaction.Oz("file.service");

            String file = null;
            //Access inputs from Job
            try
            {
                file = FileHelper.o(rw_transaction.ON(rw_transaction.OW("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ActivityException("file:write", FileHelper.s(ex));
            }
            String filepath;
            try
            {
                filepath = file_service.OS(file);
            }
            catch (System.IO.IOException ioe)
            {
                throw new ActivityException("file:write", FileHelper.s(ioe));
            }
            // A missing mode counts as "truncate". Any value other than exactly "truncate" or
            // "append" leaves both flags false, which gives access mode "w" with truncate false.
            string md = rw_transaction.OW("mode");
            if (md == null)
            {
                md = "truncate";
            }
            // truncate or append or create+append
            bool truncate = false;
            if (md.Equals("truncate"))
            {
                truncate = true;
            }
            bool append = (md.Equals("append"));
            bool force = BoolParser.l(rw_transaction.OW("force"));
            string data = rw_transaction.OW("data");
            string enc = (rw_transaction.OW("encoding") ?? "UTF-8").ToUpper();
            // The mode string is built as "w", then "+" for append, then "f" for force. E.g.
            // append with force gives "w+f", and truncate without force gives "w".
            String access_mode = "w";
            if (append)
            {
                access_mode += "+";
            }
            if (force)
            {
                access_mode += "f";
            }
            // The check uses the value from OS, not the raw input. Null, empty or "." goes to
            // FileHelper.Y.
            if ((filepath == null) || (filepath.Equals("")) || filepath.Equals("."))
            {
                FileHelper.Y("The file name specified \"" + filepath + "\" is not a valid file name.");
            }

            try
            {
                // An unknown encoding name makes Encoding.GetEncoding throw ArgumentException, and
                // a null data string makes GetBytes throw ArgumentNullException. Neither is an
                // IOException, so the handler below does not catch them.
                byte[] finalByteArray = System.Text.Encoding.GetEncoding(enc).GetBytes(data);
                IFileStream fileStream = (IFileStream)file_service.kI(file, access_mode, truncate);
                fileStream.Oc(finalByteArray);
                fileStream.Ou();
            }
            catch (System.IO.IOException ioe)
            {
                FileHelper.w(ioe, "Unable to write data to \"" + file + "\". Error: " + FileHelper.s(ioe) + ".");
            }

            // fill in the return row
            rw_transaction.SO("file", file);
            // FileHelper.P() is called separately here and in the message below, so the output
            // field and the message each get their own call.
            rw_transaction.SO("cdate", FileHelper.P());
            rw_transaction.SI("File write.", "File \"" + file + "\" was created on "
              + FileHelper.P() + ".");
        }
    }
}
