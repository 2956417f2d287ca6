/*
 * Tracks concurrent upload jobs for the uploader's wait loop. Finished and failed jobs both raise
 * an atomic counter, and the last failure seen is kept for reporting.
 */
using System;
using System.Collections.Concurrent;

namespace AmazonS3Metadata
{
	internal sealed class UploadStatus : IJobListener
	{
		private int completedCount = 0;

		private Exception error = null;
		public void OnStarted(JobScheduler scheduler)
		{
		}
		public void OnFinished(JobScheduler scheduler)
		{
		}
		public void OnScheduled(JobScheduler scheduler)
		{
		}

		public void OnJobStarted(JobScheduler scheduler, IJob job)
		{
		}
		public void OnJobFinished(JobScheduler scheduler, IJob job)
		{
			global::System.Threading.Interlocked.Increment(ref this.completedCount);
		}
		public void OnJobFailed(JobScheduler scheduler, IJob job, Exception exception)
		{
			global::System.Threading.Interlocked.Increment(ref this.completedCount);
			// A later failure replaces an earlier one, so only the last exception is kept.
			this.error = exception;
		}
		public Exception GetError()
		{
			Exception result = this.error;
			return result;
		}
		public int GetCompletedCount()
		{
			int result = this.completedCount;
			return result;
		}
	}
}
