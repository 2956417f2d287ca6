/*
 * Adapts a row batch size to measured memory growth. ObserveRowCount samples managed-heap size at
 * regular row counts and derives an average bytes-per-row figure from growth only. It then resizes
 * the batch so it fits both a fixed budget and the memory left under a ceiling. SortContextAdapter
 * passes each schema-context call through to a wrapped context, except that its batch-size hint is
 * this adaptive size, seeded from the wrapped context's own hint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace QueryRewriting
{
	internal abstract class AdaptiveBatchSizer : IDisposalGuard
	{
		private static double InitialMemoryFraction = 0.25;
		private static double MaxMemoryFraction = 0.75;

		private int batchSize;
		private long lastMemory;
		private int lastRowCount;
		private long totalMemoryDelta;
		private int totalRowDelta;
		private long memoryBudget;

		protected AdaptiveBatchSizer(int initialBatchSize)
		{
			batchSize = initialBatchSize;
			// ResetStatistics calls virtual methods, so overrides run here before a derived
			// constructor body has assigned its fields.
			ResetStatistics();
		}

		public void Restart()
		{
			OnRestart();
		}

		protected int GetBatchSize()
		{
			int result = batchSize;
			return result;
		}

		public bool ObserveRowCount(int rowCount)
		{
			if (rowCount > 0)
			{
				// Samples every 125 rows below 500 and every 500 rows from there on, for example
				// at 125, 250, 375, 500 and 1000.
				int interval = rowCount < 500 ? 125 : 500;
				if (rowCount % interval == 0)
				{
					UpdateEstimate(rowCount);
				}
			}

			bool result = rowCount >= batchSize;
			return result;
		}

		protected virtual void OnRestart()
		{
			ResetStatistics();
		}

		protected void SetBatchSize(int size)
		{
			batchSize = size;
			ResetStatistics();
		}

		private void ResetStatistics()
		{
			memoryBudget = GetInitialMemory();
			lastMemory = GetMemoryUsage();
			lastRowCount = 0;
			totalMemoryDelta = 0L;
			totalRowDelta = 0;
		}

		private void UpdateEstimate(int rowCount)
		{
			long memory = GetMemoryUsage();
			long memoryDelta = memory - lastMemory;
			int rowDelta = rowCount - lastRowCount;
			lastMemory = memory;
			lastRowCount = rowCount;
			// Samples where memory did not grow are skipped, so only growth feeds the running
			// average.
			if (memoryDelta > 0L && rowDelta > 0)
			{
				totalMemoryDelta += memoryDelta;
				totalRowDelta += rowDelta;
				double bytesPerRow = (double)totalMemoryDelta / totalRowDelta;
				long byBudget = (long)(memoryBudget / bytesPerRow);
				long byRemaining = rowCount + (long)(GetRemainingMemory(memory) / bytesPerRow);
				// For example, 1,000,000 bytes over 1,000 rows gives 1,000 bytes per row. The
				// 268,435,456-byte budget then allows 268,435 rows, unless the memory remaining
				// under the ceiling allows fewer.
				long estimate = Math.Min(byBudget, byRemaining);
				batchSize = (int)Math.Max(1L, Math.Min(estimate, int.MaxValue));
				OnBatchSizeChanged(rowCount, batchSize, memory);
			}
		}

		protected virtual long GetInitialMemory()
		{
			long result = (long)(1073741824.0 * InitialMemoryFraction);
			return result;
		}

		protected virtual long GetRemainingMemory(long usedMemory)
		{
			long limit = (long)(1073741824.0 * MaxMemoryFraction);
			long result = Math.Max(0L, limit - usedMemory);
			return result;
		}

		protected virtual void OnBatchSizeChanged(int rowCount, int newBatchSize, long memoryUsage)
		{
		}

		protected virtual long GetMemoryUsage()
		{
			long result = GC.GetTotalMemory(false);
			return result;
		}
	}

	internal sealed class SortContextAdapter : AdaptiveBatchSizer, ISchemaContext, IDisposalGuard
	{
		private readonly ISchemaContext inner;

		internal SortContextAdapter(ISchemaContext db) : base(db.GetBatchSizeHint())
		{
			inner = db;
		}

		public IValueCodec GetRowAccessor()
		{
			IValueCodec result = inner.GetRowAccessor();
			return result;
		}

		public ISerializationContext GetFileManager()
		{
			ISerializationContext result = inner.GetFileManager();
			return result;
		}

		public IComparer<IValueList> GetComparer()
		{
			IComparer<IValueList> result = inner.GetComparer();
			return result;
		}

		public CancellationFlag GetRunCursor()
		{
			CancellationFlag result = inner.GetRunCursor();
			return result;
		}

		public int GetBatchSizeHint()
		{
			int result = this.GetBatchSize();
			return result;
		}
	}
}
