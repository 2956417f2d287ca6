/*
 * Lets a reader accept or decline a filter, an order item and a column, then report the items it
 * left unsupported.
 */
namespace QueryEngine {
	internal interface DataReader2 {
		bool TryTranslateFilter(QueryEngine.Expr filter);
		bool AcceptRow(QueryEngine.OrderItem item);
		bool IncludeColumn(QueryEngine.Expression column);
		QueryEngine.ItemList<QueryEngine.PendingItem> GetUnsupportedItems();
	}

}
