namespace QueryEngine
{
    /**
     * A call to an RSS feed on the file system.
     */
    internal sealed class FileFeedSource : FeedSource
    {

        //suffix appended to the file path
        private string pathSuffix = "";

        //parser for the feed content
        private FeedParser parser = null;

        //path of the feed file
        private string location = "";

        /**
         * Constructs an RSS file feed call.
         * @param context effective url which is the file path
         */
        public FileFeedSource(string context)
            : base()
        {

            location = context;


        }

        /**
         * Constructs an RSS file feed call.
         * @param context effective url which is the file path
         * @param isFile marks the call as a file call
         */
        public FileFeedSource(string context, bool isFile)
            : base()
        {
            location = context;
        }

        public void SetPathSuffix(string caching)
        {
            pathSuffix = caching;
        }

        /**
         *  Reads the items of the feed from a file.
         */
        public void ReadFeed(ExecutionContext ctxt, bool willChange)
        {

            string uri = location + pathSuffix;

            ByteStreamBase inputStream = null;
            byte[] bigBlock;
            int numOfBytesRead = 0;
            string generatedFileName = uri;

            try
            {
                //open IO stream to the file
                IStreamStore serviceX = (IStreamStore)ctxt.wC("file.service");

                inputStream = (ByteStreamBase)serviceX.Js(
                          generatedFileName, "r", false);

                parser = new FeedParser(ctxt);

                bigBlock = new byte[2048];


                // The bytes are collected first and decoded together so no multi-byte character is split.
                System.IO.MemoryStream collected = new System.IO.MemoryStream();
                while ((numOfBytesRead = inputStream.QO(bigBlock)) != -1)
                {

                    collected.Write(bigBlock, 0, numOfBytesRead);

                }
                byte[] allBytes = collected.ToArray();
                string encodedBytes = ByteConverter.i(allBytes, 0, allBytes.Length);
                parser.U(encodedBytes);

                if (parser.t() != null)
                {

                    throw new ConnectionException(parser.t(), parser.L());
                }


            }

            catch (System.IO.IOException e)
            {

                throw new ConnectionException("rsb:call",
                     "The feed file " + generatedFileName + " could not be read because of the following error. " +
                        CryptoException.e(e));
            }
            finally
            {
                try
                {

                    if (inputStream != null)
                    {

                        inputStream.hK();

                    }

                }

                catch (System.IO.IOException ex)
                {

                }
            }




        }

        public OperationInfo GetInfo(ExecutionContext context)
        {

            throw new ConnectionException("info_not_available", "Info is not available for file calls.");
        }
    }
}
