/*
 * Queues QuerySource requests, with clear, an async switch and result retrieval.
 */
namespace QuickBooksAdapter {
    interface IRequestQueue {
        void Enqueue(QuerySource request);
        void Clear();
        void SetAsync(bool async);
        JsonFragmentList<IStringStore> GetResults();
    }
}
