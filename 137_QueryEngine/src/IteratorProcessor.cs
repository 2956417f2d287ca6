/*
 * Operation that also processes a node collection, with or without a query context.
 */
namespace QueryEngine {
	internal interface IteratorProcessor : QueryEngine.IOperation {
		void Process(QueryEngine.INodeCollection nodes);
		void Process(QueryEngine.INodeCollection nodes, QueryEngine.QueryContext context);
	}

}
