/*
 * Generic contract receiving a batch index together with a ResultList of items.
 */
namespace Ado.Email {
    internal interface IBatchHandler<TItem> {
        void ProcessBatch(int index, ResultList<TItem> items);
    }
}
