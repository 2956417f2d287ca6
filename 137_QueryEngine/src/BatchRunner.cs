using System;

namespace QueryEngine {
	 /// <summary>
	 /// Runs request batches on a thread pool, waits until every batch has reported, then writes
	 /// all per-row results.
	 /// </summary>
	 class BatchRunner : IRequestListener {
		 private readonly IResultWriter writer;
		 private readonly RequestThreadPool pool;
		 private readonly ConnectionContext3 results = new ConnectionContext3();
		 private volatile Exception failure = null;

		public BatchRunner(IResultWriter writer, int threadCount) {
			this.writer = writer;
			pool = new RequestThreadPool(this, threadCount);
		}

		public void ExecuteAll(ItemList<IErrorSink> requests){
			ExpressionBuilder builder = new ExpressionBuilder();
			builder.SetFormatted(false);

            int count = 0;
            ColumnEnumerator<IErrorSink> items = requests.CreateEnumerator();
            try {
                while (items.MoveNext()) {
                    IErrorSink request = items.Current;
                    count++;
                    // Batch names are 1-based counters; each success is stored under that name, so
                    // counting entries tells when all are done.
                    request.SetCurrentName("" + count);
                    pool.Submit(request);
                }
            }
            finally {
                if (items != null)
                    ((System.IDisposable) items).Dispose();
            }

			// Only successes add to results; OnRequestFailed records the error, which ends this
			// wait and is then thrown.
			do {
				try {
					System.Threading.Thread.Sleep(100);
				} catch(Exception) {}
			} while(results.GetCount() < count && failure == null);

			Exception error = failure;
			if (error != null) {
				results.Clear();
				throw new Exception(error.Message, error);
			}

			FlushResults();
		}

		private void FlushResults(){
			// Results are written batch by batch, each with its rows in key order.
			String[] names = StringUtil.GetKeys(results);
            for (int i = 0; i < names.Length; i++) {
                String name = names[i];
                ConnectionContext3 batch = (ConnectionContext3) results.Get(name);

                String[] rowKeys = StringUtil.GetKeys(batch);
                for (int j = 0; j < rowKeys.Length; j++) {
                    String rowKey = rowKeys[j];
                    ConnectionContext3 row = (ConnectionContext3) batch.Get(rowKey);
                    writer.WriteResult(row);
                }
            }

            results.Clear();
		}

		public void OnBeforeRequest(IValueHolder holder) {}

		public void OnAfterRequest(IValueHolder holder) {}

		public void OnRequestSerialized(IValueHolder holder) {}

		public void OnRequestRetry(IValueHolder holder, IErrorReporter reporter) {}

		public void OnRequestSucceeded(IValueHolder holder, IErrorReporter reporter) {
			results.Put(reporter.GetTargetName(), ((IErrorSink) reporter).GetResults());
		}

		public void OnRequestFailed(IValueHolder holder, IErrorReporter reporter, Exception error) {
			failure = error;
		}
	}
}
