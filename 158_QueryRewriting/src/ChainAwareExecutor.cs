namespace QueryRewriting {
    internal class ChainAwareExecutor : ForwardingProvider {
        public ChainAwareExecutor(ConfigReader config, IDataSource source) : base(config, source) {
        }

        // We are going to set a property in our parent and chains so that they can change
        // their semantic if required. We use this since the RecursiveChains needs to do extra
        // work to handle recursion.
        public override DataReaderWrapper ExecuteQuery(ISqlContext context, CommandParameters parameters, int options) {
            // Marks the context as run from the top of the chain, so chained executors such as
            // recursive chains can change how they behave.
            if (context != null && context.pJ() != null) {
                context.pJ().i("ExecutedFromTopOfChain", (object)true);
            }
            DataReaderWrapper result = base.ExecuteQuery(context, parameters, options);
            return result;
        }
    }
}
