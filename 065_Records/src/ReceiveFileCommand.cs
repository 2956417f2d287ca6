/*
 * Writes an uploaded file to the path from the "File" input, taking the bytes either straight from
 * the HTTP request body or from the "data" input. The output stream comes from kI before either
 * source is read and is closed in the finally block on every path. An IOException from that close
 * is ignored. The body is copied in 64 KiB blocks. The "data" text is UTF-8 encoded and, when the
 * encoding input is "base64", passed through Base64Codec.Z before the single write.
 */
namespace Records
{
	using System;

    internal class ReceiveFileCommand : ICommand
    {
        public string DescribeCommand()
        {
            string schema =
                @"<rsb:info desc='Receives a file from the request.'><ns prefix='file' name='http://www.scriptns.example/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></rsb:info>";
            return schema;
        }

        public void Execute(ConnectorRequest rw_transaction)
        {
            IFileServiceEx file_service = (IFileServiceFactory)rw_transaction.Oz("file.service");

            String file = rw_transaction.ON(rw_transaction.OW("File"));

            IFileStream output_file = null;
            try
            {
                // Opened first so that both data sources write through the same stream.
                output_file = (IFileStream)file_service.kI(file, "w", true);

                //receive posted file

                IHttpContext ref_httpServer = HttpContextAccess.o();
                IHttpRequest ref_httpContext = ref_httpServer.OE();

                // upload configration
                string value_readFromRequest = rw_transaction.OW("ReadFromRequest");
                // The request body is read only when StringHelper.i accepts the value against
                // "true". A null value goes straight to the "data" branch.
                if (value_readFromRequest != null && StringHelper.i(value_readFromRequest, "true"))
                {
                    // receive posted file
                    var strm = ref_httpContext.IO();
                    byte[] buf = new byte[65536];
                    int count;

                    // Copying stops once kE returns 0 or less. Exactly count bytes are written
                    // each time, so a partial last block is not padded.
                    while ((count = strm.kE(buf, 0, buf.Length)) > 0)
                    {
                        output_file.kF(buf, 0, count);
                    }
                }
                else
                {
                    // data in one column
                    string value_data = rw_transaction.OW("data");
                    // An empty string is rejected just like a missing one, before anything is
                    // written.
                    if (value_data == null || value_data.Length == 0) {
                        throw new ActivityException("file:Receive", "File contents must be specified.");
                    }
                    // The text is turned into UTF-8 bytes first, and for base64 those bytes are
                    // what Base64Codec.Z receives.
                    Byte[] enc = System.Text.Encoding.UTF8.GetBytes(value_data);
                    string value_encoding = rw_transaction.OW("encoding");
                    if (value_encoding != null && StringHelper.i(value_encoding, "base64"))
                    {
                        enc = Base64Codec.Z(enc);
                    }

                    output_file.kF(enc, 0, enc.Length);
                }

                rw_transaction.SO("file", file);
                rw_transaction.SI("Receive file.", "File \"" + file + "\" was uploaded.");
            }
            catch (System.IO.IOException ioe)
            {
                // Only IOException is converted here. The ActivityException from the empty-data
                // check passes out unchanged, after the finally block has closed the stream.
                throw new ActivityException("file:Receive", "Unable to write data to \"" + file + "\". Error: " + ioe.Message + ".");
            }
            finally
            {
                if (output_file != null)
                {
                    try
                    {
                        // Errors from closing are swallowed so they cannot replace an exception
                        // already leaving the try block.
                        output_file.Ou();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
            }
        }
    }
}
