/*
 * Uploads one stream in parts. J starts the upload, reads the stream in chunk-sized buffers and
 * queues each one as an IoC job on a thread pool. It then waits until IoI has counted one callback
 * per part before finishing the upload. Each IoC job builds its own IoS to send its bytes with its
 * part number. IoI is the pool's listener: it counts finished and failed jobs and keeps the last
 * exception, which J rethrows.
 */
using System;

namespace EvdeFen.CSV {
    // The Upload Manager will upload our files
 internal sealed class Ioe {
    private static readonly Object syncLock = new Object();

    private readonly Iod config;

    public Ioe(Iod config) {
      this.config = config;
    }

    // uploads a single file to the s3 bucket using multi part upload(s3 specific implementation)
    public void J(String bucketPath, CoY data) {
      // ChunkSize is in megabytes, read through l, then W, then falling back to 10. Values under 5
      // are refused; 8, for example, gives 8*1024*1024 = 8388608 bytes per part.
      int chunkSize = ShP.yR(this.config.l("ChunkSize"), ShP.yR(this.config.W("ChunkSize"), 10));
      if (chunkSize < 5) {
        throw new SFC("S3ConcurrentUploadManager", "The ChunkSize should be at least 5 MB.");
      }
      int chunkSizeInBytes = chunkSize * 1024 * 1024;
      IoS wrapper = new IoS(this.config);

      // va returns the upload id that every part and the final F call must carry.
      String uploadid = wrapper.va(bucketPath);
      int partCount = 0;

        IoI observer = new IoI();
        // MaxThreads falls back to 5.
        eKv threadpool = new eKv(observer, ShP.yR(this.config.W("MaxThreads"), 5));

      do {
        eXt workerThread;
        // A new buffer is needed on every pass because the queued job keeps a reference to it and
        // may still be running.
        byte[] buffer = new byte[(chunkSizeInBytes)];
        int bytesRead = 0;

        try {
          bytesRead = data.T(buffer, 0, chunkSizeInBytes);
          if (bytesRead > 0) {
            // Any short read, not only the last one, is copied into an exactly sized array and
            // becomes its own smaller part, so no part carries unused trailing bytes.
            if (bytesRead != chunkSizeInBytes) {
                Snb sb = new Snb();
                sb.u(buffer, 0, bytesRead);
                buffer = sb.S();
              }
            // partCount is pre-incremented, so part numbers start at 1.
            workerThread = new IoC(++partCount, bucketPath, uploadid, buffer, this.config);
            threadpool.H(workerThread);
          }
          else {
            // A read of zero bytes ends the stream, and the method waits for every queued part.
            bool allThreadsFinished;
            // Each pass holds syncLock while calling ShP.bd with 20, then re-checks the count. The
            // wait ends once finished plus failed jobs reach partCount, so an empty stream
            // (partCount 0) passes at once.
            do {

              bool lockTaken = false;
              try {
                System.Threading.Monitor.Enter(syncLock, ref lockTaken);
                ShP.bd(syncLock, 20);
              }
              finally {
                if (lockTaken) System.Threading.Monitor.Exit(syncLock);
              }
              allThreadsFinished = !(observer.b() < partCount);
            } while(!allThreadsFinished);
            // A failed part stops the method before F, so the upload is not completed; only the
            // last recorded exception is reported.
            if (observer.P() != null) {
              throw new SFC("S3ConcurrentUploadManager", ShP.YR(observer.P()));
            }
            wrapper.F(bucketPath, uploadid);
            return;
          }
        }
        catch (System.IO.IOException e) {
          IoK.n(this.config.m(), e);
          throw new SFC("S3ConcurrentUploadManager", ShP.YR(e));
        }
      } while(true);
    }
  }

  /// <summary>
  /// One part job that the pool runs through OR; it owns its buffer, part number and upload id.
  /// </summary>
  internal sealed class IoC : eXt {
    private readonly int id;
    private readonly byte[] dataBytes;
    private readonly String bucketPath;
    private readonly String uploadId;
    private readonly Iod config;

    public IoC(int id, String bucketPath, String uploadId, byte[] data, Iod config) {
      this.id = id;
      this.dataBytes = data;
      this.bucketPath = bucketPath;
      this.uploadId = uploadId;
      this.config = config;
    }

    /// <summary>
    /// A fresh IoS for each job keeps concurrent parts from sharing client state; g receives
    /// IWh.l's result for the path and ExtensionMap.
    /// </summary>
    public void OR(ear arg) {
      IoS wrapper = new IoS(this.config);
      wrapper.r(this.dataBytes);
      wrapper.g(IWh.l(this.bucketPath, this.config.l("ExtensionMap")));
      wrapper.u(this.bucketPath, this.id, this.uploadId);
    }

    /// <summary>
    /// Part 3, for example, is named "S3UploadPartJob-3".
    /// </summary>
    public String Mi() {
      String id = "S3UploadPartJob-" + this.id;
      return id;
    }
  }

  /// <summary>
  /// Both kv and fG increment the same counter through Interlocked, because pool threads report
  /// concurrently. fG also stores its exception, replacing any earlier one.
  /// </summary>
  internal sealed class IoI : eXu {
    private int statuscode = 0;
    private System.Exception exception;

    public void Oj(ear arg) {}

    public void Os(ear arg) {}

    public void OZ(ear arg) {}

    public void tZ(ear arg, eXt wt) {}

    public void kv(ear arg, eXt wt) {
      System.Threading.Interlocked.Increment(ref this.statuscode);
    }

    public void fG(ear arg, eXt wt, System.Exception exception0) {
      System.Threading.Interlocked.Increment(ref this.statuscode);
      this.exception = exception0;
    }

    public System.Exception P() {
      System.Exception exception0 = this.exception;
      return exception0;
    }

    public int b() {
      int statuscode0 = this.statuscode;
      return statuscode0;
    }
  }
}
