/*
 * Pools page buffers between a producer and a consumer. The producer takes an empty buffer from
 * NextJob, fills it and hands it to ReturnJob, which blocks while maxPages buffers are already
 * queued. The consumer polls WaitForPage and recycles buffers through EnqueueReady. jobLock guards
 * the free queue and pageLock guards the ready queue. Initialize must be called before NextJob,
 * ReturnJob or WaitForPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QueryEngine {
  internal class PagePool : IPageBufferOwner {
    private readonly object jobLock = new object();
    private readonly object pageLock = new object();
    private System.Collections.Queue freeJobs;
    private Queue readyPages;
    private readonly int maxPages;
    private readonly DataConnection connection;
    private int jobSize;
    private string[] columns;
    private bool completed = false;

    public PagePool(int capacity, DataConnection dataConnection) {
      // A capacity of zero or less selects a limit of 500 queued pages.
      maxPages = capacity > 0 ? capacity : 500;
      connection = dataConnection;
    }

    public void Initialize(int totalSize, string[] columnNames) {
      freeJobs = new Queue();
      columns = columnNames;
      if (columnNames.Length > 0) {
        // This is integer division: a total of 1000 over 3 columns gives 333 per buffer, and no
        // columns gives 0.
        jobSize = totalSize / columnNames.Length;
      } else {
        jobSize = 0;
      }

      readyPages = new Queue(maxPages);
    }

    public void MarkComplete() {
      completed = true;
    }

    public IBatchWriter NextJob() {
      lock (jobLock) {
        if (freeJobs.Count == 0) {
          // With no recycled buffer available a new one is made, so the number of buffers is not
          // capped here; only ReturnJob limits how many pages are queued.
          return new PageBuffer(this, columns, jobSize);
        } else {
          IBatchWriter job = (IBatchWriter)freeJobs.Dequeue();
          job.Reset();
          return job;
        }
      }
    }

    public void ReturnJob(IBatchWriter job) {
      WaitForCapacity();
      lock (pageLock) {
        EnqueuePage(job);
      }
    }

    public IBatchInfo WaitForPage(int timeout) {
      long deadline = ByteCopy.CurrentTimeMillis() + timeout;
      while (true) {
        IBatchInfo page = DequeuePage();
        // A queued page is still returned after MarkComplete. A null result with completed set
        // means the queue is drained.
        if (page != null || completed) {
          return page;
        } else if (timeout == 0) {
          return null;
        } else if (timeout > 0 && ByteCopy.CurrentTimeMillis() > deadline) {
          return null;
        } else {
          lock (pageLock) {
            // Monitor.Wait needs pageLock to be held. The 20 ms bound makes the loop check again
            // even when nothing signals the lock.
            WaitOn(pageLock, 20);
          }
        }
      }
    }

    public void EnqueueReady(IBatchWriter job) {
      job.Reset();
      lock (jobLock) {
        freeJobs.Enqueue(job);
      }
    }

    public void ClearQueues() {
      lock (jobLock) {
        if (freeJobs != null) {
          freeJobs.Clear();
        }
      }

      lock (pageLock) {
        if (readyPages != null) {
          readyPages.Clear();
        }
      }
    }

    private IBatchInfo DequeuePage() {
      IBatchInfo page;
      lock (pageLock) {
        if (readyPages.Count == 0) {
          return null;
        }

        page = (IBatchInfo)readyPages.Dequeue();
      }

      return page;
    }

    private void EnqueuePage(IBatchWriter job) {
      readyPages.Enqueue(job);
    }

    private void WaitForCapacity() {
      bool suspended = false;
      SqlBuilder message = new SqlBuilder();
      while (true) {
        if (readyPages.Count < maxPages) {
          if (suspended) {
            message.SetLength(0);
            message.Append("[Download resume] ").Append(readyPages.Count).Append("/").Append(maxPages).Append("(pages)");
            connection.WriteInfoLog(message.ToString(), 5);
          }

          break;
        } else {
          lock (pageLock) {
            WaitOn(pageLock, 20);
          }

          if (!suspended) {
            message.SetLength(0);
            message.Append("[Download suspend] ").Append(readyPages.Count).Append("/").Append(maxPages).Append("(pages)");
            connection.WriteInfoLog(message.ToString(), 5);
          }

          suspended = true;
        }
      }
    }

    private void WaitOn(object monitor, int milliseconds) {
      Monitor.Wait(monitor, milliseconds);
    }
  }
}
