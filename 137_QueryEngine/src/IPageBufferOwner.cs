/*
 * Page buffer contract: initialize with a worker count and column names, take and return jobs,
 * queue ready jobs, wait for a page by number, and clear the queues.
 */
namespace QueryEngine {
	internal interface IPageBufferOwner {
		void Initialize(int workers, string[] columnNames);
		QueryEngine.IBatchWriter NextJob();
		void ReturnJob(QueryEngine.IBatchWriter job);
		QueryEngine.IBatchInfo WaitForPage(int page);
		void EnqueueReady(QueryEngine.IBatchWriter job);
		void ClearQueues();
	}

}
