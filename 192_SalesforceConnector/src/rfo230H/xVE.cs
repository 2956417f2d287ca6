/*
 * Holds the settings of one bulk query: the query text, the table name, an optional page buffer
 * taken from the context's QueryPageBuffer entry, and flags that xVy reads when it builds the job,
 * the request factory and the batch tracker. Every value except the query, the table name and the
 * page buffer can be changed through a setter after construction.
 */
namespace rfo230H
{
    internal class xVE
    {
        private int chunkSize;
        private string tempDirectory;
        private readonly string query;
        private readonly string tableName;
        private readonly IDs pageBuffer;
        /// <summary>
        /// parallel, pkChunking and ignoreFailedRows start true, includeDeleted and includeIds
        /// start false, and chunkSize stays 0 until W(int) sets it.
        /// </summary>
        private bool parallel = true;
        private bool includeDeleted = false;
        private bool includeIds = false;
        private bool pkChunking = true;
        private bool ignoreFailedRows = true;
        public xVE(string a, string b) : this(a, b, null)
        {
        }

        public xVE(string a, string b, AVM d)
        {
            this.query = a;
            this.tableName = b;
            // Without a context there is no page buffer; p() then returns false, and xVy writes
            // rows directly through its RowWriter instead of filling pages.
            this.pageBuffer = ((d != null) ? ((IDs)d.wA("QueryPageBuffer")) : null);
        }

        public string C()
        {
            string result = this.query;
            return result;
        }

        public string O()
        {
            string result = this.tableName;
            return result;
        }

        public int x()
        {
            int result = this.chunkSize;
            return result;
        }

        public bool Y()
        {
            bool result = this.parallel;
            return result;
        }

        /// <summary>
        /// xVy hands the negation of this to xVH, so with the default true, failed rows in a batch
        /// do not raise an error.
        /// </summary>
        public bool G()
        {
            bool result = this.ignoreFailedRows;
            return result;
        }

        /// <summary>
        /// When true, xVy creates the job with the queryAll operation instead of query.
        /// </summary>
        public bool D()
        {
            bool result = this.includeDeleted;
            return result;
        }

        public bool p()
        {
            bool result = this.pageBuffer != null;
            return result;
        }

        public bool k()
        {
            bool result = this.includeIds;
            return result;
        }

        public IDs n()
        {
            IDs result = this.pageBuffer;
            return result;
        }

        public string W()
        {
            string result = this.tempDirectory;
            return result;
        }

        public bool S()
        {
            bool result = this.pkChunking;
            return result;
        }

        public void W(int a)
        {
            this.chunkSize = a;
        }

        public void D(bool a)
        {
            this.parallel = a;
        }

        public void x(bool a)
        {
            this.includeIds = a;
        }

        public void n(bool a)
        {
            this.ignoreFailedRows = a;
        }

        public void M(bool a)
        {
            this.includeDeleted = a;
        }

        public void u(string a)
        {
            this.tempDirectory = a;
        }

        public void L(bool a)
        {
            this.pkChunking = a;
        }
    }
}
