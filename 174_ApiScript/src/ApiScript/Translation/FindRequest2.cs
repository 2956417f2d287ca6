namespace ApiScript.Translation {

        /**
     * Parameters of a query sent to the server.
     */
    internal sealed class FindRequest2 {
        /**
         * Database name.
         */
        public readonly string DatabaseName;

        /**
         * Collection name.
         */
        public readonly string CollectionName;

        /// <summary>
        /// Stored but not read by the code in this class.
        /// </summary>
        public readonly bool AwaitData;

        public readonly bool Tailable;

        /**
         * Number of documents to skip.
         */
        public int SkipCount;

        /**
         * Maximum number of documents to return.
         */
        public int LimitValue;

        /**
         * Projection written as BSON.
         */
        public BsonWriter Projection;

        /// <summary>
        /// Always 1.
        /// </summary>
        public readonly int Version;

        /**
         * Query document.
         */
        public byte[] Query = new byte[0];

        /**
         * Sort document.
         */
        public byte[] Sort = new byte[0];

        /**
         * Constructor.
         *
         * @param databaseName   Database on which it works.
         * @param collectionName Collection on which it works.
         * @param awaitData      Whether data is awaited.
         */
        protected internal FindRequest2(string databaseName, string collectionName, bool awaitData) {
            DatabaseName = databaseName;
            CollectionName = collectionName;
            Version = 1;
            this.AwaitData = awaitData;
            Tailable = false;
            SkipCount = 0;
            // A limit of 0 means no limit to CursorFetcher.
            LimitValue = 0;
        }

        /**
         * Constructor.
         *
         * @param databaseName   Database on which it works.
         * @param collectionName Collection on which it works.
         * @param awaitData      Whether data is awaited.
         * @param tailable       Whether the cursor is tailable.
         */
        protected internal FindRequest2(string databaseName, string collectionName, bool awaitData, bool tailable) {
            DatabaseName = databaseName;
            CollectionName = collectionName;
            Version = 1;
            this.AwaitData = awaitData;
            Tailable = tailable;
            SkipCount = 0;
            LimitValue = 0;
        }
    }

}
