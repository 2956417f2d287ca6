/*
 * Runs a generated request for a row source and, for ntM generators, keeps a paging iterator
 * across calls: the first call builds a YHC under "iterator" in the request's state store, and
 * later calls reuse it only while a rows@next link is present.
 */
namespace App.Buffers {
    /// <summary>
    /// Support for rows@next paging
    /// </summary>
    internal class IteratorRequestProcessor : ICommandHandler {
        /// Metadata lookup
        public string GetCommandText() {
            string commandText = null;
            return commandText;
        }

        /// <inherits/>
        public void Execute(IRowSource source) {
            // note, bind parameters are empty
            RequestContext context = new RequestContext(source);
            nCZ factory = nbW.L();
            GeneratorBase generator = factory.Mj(context.GetConnection(), context.GetQuery(), context);
            if (generator is ntM) {
                ResumeIterator(context, (ntM)generator);
            } else {
                // Other generators run in a single pass with no stored state.
                generator.Mr(context.GetConnection(), context.GetQuery(), context);
            }
        }

        private void ResumeIterator(RequestContext context, ntM generator) {
            Yni store = QueryFactory.tR(context.GetRequest());
            YHC iterator = (YHC)store.jz("iterator");
            // The first call for this request creates the iterator, with a ContinuationHandler so
            // each later page reruns generator.Mr on a fresh RequestContext, and a timeout taken
            // from Gk("Timeout", 120).
            bool created = iterator == null;
            if (created) {
                iterator = new YHC();
                iterator.g = context.GetRequest().lE(new ContinuationHandler(generator), context.GetRequest().fb());
                iterator.g.sa(context.GetConnection().Gk("Timeout", 120));
                generator.I(iterator.g);
                QueryFactory.tR(context.GetRequest()).Es("iterator",iterator);
            }
            // An existing iterator with an empty rows@next link returns without fetching; a newly
            // created one always proceeds.
            if (!created && StringHelper.Uh(context.GetNextLink())) {
                return;
            }
            // resolve paging URL
            try {
                generator.O(iterator.g, context);
            } catch (ConfigurationException) {
                // Dropping the stored iterator makes the next call start over instead of reusing a
                // failed one.
                store.lk("iterator");
                throw;
            }
        }

        public sealed class ContinuationHandler : ICommandHandler {
            private GeneratorBase generator;

            public ContinuationHandler(GeneratorBase generator) {
                this.generator = generator;
            }

            /// Metadata lookup
            public string GetCommandText() {
                string commandText = null;
                return commandText;
            }

            /// <inherits/>
            public void Execute(IRowSource source) {
                // note, bind parameters are empty
                RequestContext context = new RequestContext(source);
                this.generator.Mr(context.GetConnection(), context.GetQuery(), context);
            }
        }
    }
}
