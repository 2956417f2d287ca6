using System.IO;

namespace SharePointConnector
{
    /// <summary>
    /// Provides Copy,Move operation on Attachment for a list item.
    /// </summary>
    internal class DocumentMover : ICommand, IResponseHandler
    {
        /// <summary>
        /// Pushes a single row into a collection.
        /// </summary>
        /// <param name="row">The row object to be added into collection</param>
        public void AddResponse(PropertyBag row)
        {

        }

        /// <summary>
        /// No Special Update Processing.
        /// </summary>
        /// <returns>Null.</returns>
        public string GetOperationName()
        {

            string specialProcessing = null;

            return specialProcessing;
        }

        /// <summary>
        /// Performs the Execution of the method.
        /// </summary>
        /// <param name="stmt">The actual stmt Encapsulation.</param>
        public void Execute(IRequestContext stmt)
        {
            string sourceFileUrl = stmt.YY("sourcefileurl");
            string filename;
            try
            {
                // An IOException from extracting the filename is reported as a bad file URL.
                filename = ODataHelper.Q(sourceFileUrl);//Retrieve only the filename From the Url
            }
            catch (IOException)
            {
                throw new FeedState("500", "Please provide proper File Url with correct filename and extension.");

            }


            string destFileUrl;
            if (ODataHelper.Ko(stmt.YY("operationname"), "spsMoveAttachmentOrDocument"))
            {
                // A move appends the file name to the destination folder, adding "/" only when the
                // folder does not already end with one.
                destFileUrl=stmt.YY("DestinationFolderURL")
                    +(ODataHelper.PS(stmt.YY("DestinationFolderURL"),"/",true)? filename : "/"+filename);
            }
            else
            {//for the CopyOnly
                destFileUrl = ODataHelper.PJ(sourceFileUrl, filename, stmt.YY("newFileName"));
            }

            PropertyBag ioTuples = phw.E();
            ioTuples.bl("list", stmt.YY("list"));
            ioTuples.bl("operationname", stmt.YY("operationname"));
            // Three name#/value#/format# triples are added in order, so each repeated key builds a
            // parallel list; the order must stay aligned across the three keys.
            ioTuples.bl("name#", "ID");
            ioTuples.bl("value#", "New");
            ioTuples.bl("format#", "" + 16);

            ioTuples.bl("name#", "FileRef");
            ioTuples.bl("value#", stmt.YY("sourcefileurl"));
            ioTuples.bl("format#", "" + 16);

            ioTuples.bl("name#", "MoveNewUrl");

            ioTuples.bl("value#", destFileUrl);
            ioTuples.bl("format#", "" + 16);

            ((IQueryExecutor)stmt).Re(new SharePointRequestHandler(), ioTuples, this);

            // The operation counts as successful unless the response row reports "false".
            ReportResult(stmt, !ODataHelper.Ko(stmt.hR().vR("Success"), "false"));
        }

        private void ReportResult(IRequestContext stmt, bool success)
        {
            stmt.bA("Success", success ? "true" : "false");
            stmt.hs();
        }
    }
}
