/*
 * Builds a page reader from a string request and drains it into a list of cloned entries. Fetch
 * must run before GetFetched, and GetFetched returns an empty list when no reader was built.
 */
namespace QueryEngine
{
    using System;

    internal sealed class DirectPageIterator : StoreOperation
    {
        private IStatementVisitor visitor;
        private PageReader reader;

        public DirectPageIterator(ExtensionColumnReader columnReader, IDocumentNode node,
               Object argument, ConnectionParams parameters, IStatementVisitor visitor)
            : base(columnReader, node, argument, parameters)
        {
            this.visitor = visitor;
        }

        public override void Fetch()
        {
            // When parsing yields null, the reader stays unset, so GetFetched returns nothing.
            ExtensionColumnRow request = PageFactory.ParseRequest((string)this.argument);
            ConnectionParams args = null;
            if (request != null)
            {
                args = this.parameters;
                if (args == null)
                {
                    args = new ConnectionParams();
                }
                this.reader = PageFactory.CreateReader(this.dispatcher, request, args,
                        this.visitor);
            }

            if (this.reader != null)
            {
                // The row range starts at 1 with an end of -1, the same bounds the user-connection
                // iterator sets.
                this.reader.SetStartRow(1);
                this.reader.SetEndRow(-1);
                if (this.visitor is IIndexSetter)
                {
                    this.reader.Attach((IIndexSetter)this.visitor);
                }
            }
        }

        public override ValueList<IEntry> GetFetched()
        {
            var lst = new ValueList<IEntry>();
            if (this.reader == null)
            {
                return lst;
            }

            // Reading ends at whichever comes first: the reader signalling stop, or MoveNext
            // reporting no further row.
            while (!this.reader.IsStop() && this.reader.MoveNext(-1))
            {
                lst.Add(this.reader.Clone());
            }
            return lst;
        }
    }
}
