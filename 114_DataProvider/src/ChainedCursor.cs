/*
 * Reads rows from a sequence of command requests one after another and presents them to callers as
 * a single row source. The constructor opens an executor for the first request at once, so an
 * empty request array fails there. Read and MoveToNextSource then move through the array. Each
 * step replaces the current executor with a new one built from the same provider, arguments,
 * paging window, query text and properties.
 */
using System.Runtime;
using System;using System.Collections.Generic;
using System.Data.Common;
using System.Security.Permissions;

namespace DataProvider
{
    internal class ChainedCursor : IRowProvider // Union Pipeline
    {
        private int index;
        private DataProvider.CommandRequest[] requests;
        private IRowProvider current;
        private DataProvider.ProviderBase2 provider;
        private QueryParameters arguments;
        private int startRow;
        private int maxRows;
        private String queryText;
        private ExtendedProperties properties;
        public ChainedCursor(DataProvider.ProviderBase2 provider, DataProvider.CommandRequest[] requests, DataProvider.QueryParameters arguments, int startRow, int maxRows, String queryText, ExtendedProperties properties)
        {
            index = 0;this.queryText = queryText;this.requests = requests;this.provider = provider;
            this.startRow = startRow;this.maxRows = maxRows;this.properties = properties;this.arguments = arguments;
            current = this.provider.CreateExecutor(this.requests[index], this.arguments, this.startRow, this.maxRows, this.queryText, this.properties);
        }
        public ItemList<IPropertyBag> Read()
        {
            ItemList<IPropertyBag> rows = current.Read();
            // Null or empty batches are skipped by advancing, so the caller gets null or an empty
            // list only after every request is used up.
            while ((rows == null || rows.Size() == 0) && this.MoveToNextSource())
            {
                rows = this.current.Read();
            }
            return rows;
        }
        public ItemList<IPropertyBag> ReadAhead()
        {
            ItemList<IPropertyBag> rows = this.current.ReadAhead();
            return rows;
        }
        public ScriptText ReadMetadata()
        {
            ScriptText metadata = this.current.ReadMetadata();
            return metadata;
        }
        public bool MoveToNextSource()
        {
            // The current executor first gets the chance to advance within its own results. Only
            // when it has nothing left does the cursor move on to the next request.
            if (current.MoveToNextSource()) { return true; }
            if (index + 1 >= requests.Length) { return false; }
            else
            {
                ++index; DataProvider.CommandRequest request = requests[index];this.current = provider.CreateExecutor(request, arguments, startRow, maxRows, this.queryText, this.properties);return true;
            }
        }
        public void Close() { current.Close(); }
    }
}
