/*
 * Sums row counts across batches; Accumulate takes another batch's error only when it has one,
 * replacing any earlier error.
 */
using System;

namespace DbBatchProcessing {
	internal class BatchTotals {
		public iN		Output;
		public int		RowCount;
		public Exception	Error;
		
		public BatchTotals() {
			this.RowCount = 0;
		}
		
		public void Accumulate(BatchTotals other) {
			this.RowCount += other.RowCount;
			if(other.Error != null) {
				this.Error = other.Error;
			}
		}
	}
}
