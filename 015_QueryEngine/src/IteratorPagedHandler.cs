namespace QueryEngine
{
    /// <summary>
    /// Reads the results through a cursor kept in the state store and
    /// returns them page by page.
    /// </summary>
	internal abstract class IteratorPagedHandler : PagedRequestHandler
    {
        /// <summary>
        /// Contains the request used to open the cursor.
        /// </summary>
        protected internal IStatementBuilder Connection;

        /// <summary>
        /// Contains the state store iterator.
        /// </summary>
        protected internal IteratorState Iterator;

        /// <summary>
        /// Contains the number of rows returned per page.
        /// </summary>
        private int batchSize;

        /// <summary>
        /// Opens the cursor if needed and returns the next page of rows.
        /// </summary>
        public override void ExecuteFetch()
        {
            batchSize = StringHelper.ToInt(Options.GetString("PageSize"), 1000);

            IEventRegistry k = (IEventRegistry)Output.GetObject("StateStore");
            Iterator = (IteratorState)k.GetEvent("ITERATOR");

            int W2;
            bool eh = Iterator == null || !StringHelper.IsNullOrEmpty(Output.GetValue("rows@next"));
            if (!eh)
            {
            }
            else
            {
                eh = Iterator == null;
                if (!eh)
                {
                    FetchPages(); // Read the next page.
                }
                else
                {
                    // Prepare the request without sending it.
                    this.ApplyPaging();

                    eh = !(Connection == null);
                    if (!eh)
                    {
                        Connection = Source;
                    }

                    Iterator = new IteratorState();
                    Output.SetObject("OpSettings", this.Settings);
                    Iterator.Reader = Output.OpenCursor(Connection, Options); // Open the cursor.

                    W2 = StringHelper.ToInt(Options.GetString("Timeout"), 300);
                    Iterator.Reader.SetTimeout(W2);

                    Iterator.Reader.SetFetchSize(batchSize * 5);
                    Iterator.Reader.SetPrefetchCount(1);

                    k.RegisterEvent("ITERATOR", Iterator);

                    FetchPages();
                }
            }
        }

        /// <summary>
        /// Pulls up to one page of rows from the cursor.
        /// </summary>
        public virtual void FetchPages()
        {
            int low = 0;
            while (Iterator.Reader.MoveNext() && low < batchSize)
            {
                Iterator.Reader.WriteTo(Output);
                low++;
            }
        }

    }
}
