/*
 * Uploads chunks to Google Cloud Storage and deletes the target object by queueing jobs on a pool
 * sized from MaxThreads. UploadChunks queues one UploadChunkJob per collected chunk, all for the
 * same target, and DeleteObject queues one ReleaseAndDeleteJob. As the pool's Km callback, it
 * forwards the per-job events from wt, wx and i to the listener. Retrying upload jobs and
 * single-run jobs each report through their own listener methods.
 */
using System;

namespace dbo230h
{

  internal sealed class GoogleStorageUploadClient : CloudUploadClient, Km
  {

    public override void UploadChunks()
    {
      SlR<NC> list = GetChunks();
      for (int i = 0; i < list.xV(); i++)
      {
        this.pool.s(new UploadChunkJob(list.nj(i), this.target, settings));
      }
    }

    public override void DeleteObject()
    {
      this.pool.s(new ReleaseAndDeleteJob(this.target, settings));
    }

    private CloudUploadTarget target = null;

    protected internal GoogleStorageUploadClient(CloudUploadTarget target, YS settings)
      : base(settings)
    {
      int maxThreads = aa.PP(settings.fD("MaxThreads"), 5);
      this.pool = new Sva(this, maxThreads);
      this.target = target;
    }

    public void wt(Sxa worker)
    { }

    public void wx(Sxa worker)
    { }

    public void wu(Sxa worker)
    { }

    public void wt(Sxa worker, KZ job)
    {
      if (listener != null)
      {
        // RetryingCloudJob does not derive from CloudJob, so each job matches at most one branch,
        // and a job of neither type is not reported.
        if (job is RetryingCloudJob)
        {
          listener.Lb();
        }
        else if (job is CloudJob)
        {
          listener.LZ();
        }
      }
    }

    public void wx(Sxa worker, KZ job)
    {
      if (listener != null)
      {
        if (job is RetryingCloudJob)
        {
          listener.Li();
        }
        else if (job is CloudJob)
        {
          listener.Mg();
        }
      }
    }

    public void i(Sxa worker, KZ job, Exception error)
    {
      if (listener != null)
      {
        if (job is RetryingCloudJob)
        {
          listener.Ly(error);
        }
        else if (job is CloudJob)
        {
          listener.LK(error);
        }
      }
    }

  }

}
