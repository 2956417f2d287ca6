/*
 * Bounded queue of pages that passes results from a producer thread to a consumer under one lock.
 * A producer calls TryAdd, which first polls WaitForCapacity until fewer than capacity pages are
 * queued, and finishes with MarkProducerDone. A consumer calls TryWaitForPage or TakePage, which
 * poll every 20 ms until a page is queued, the producer is done or a deadline passes. The pages,
 * producerDone and stopped fields are touched only inside syncRoot lock sections, and each state
 * change pulses waiters so their polls end early. Cancel empties the queue and ends both sides,
 * while RequestStop only refuses further additions.
 */
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal sealed class PageBuffer
    {
        /// <summary>
        /// Pages in arrival order; their number is held to capacity by WaitForCapacity, not by the
        /// Queue itself.
        /// </summary>
        private System.Collections.Generic.Queue<ValueList<IStringList>> pages;
        private readonly int capacity;
        private readonly DataConnection connection;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Set by MarkProducerDone or Cancel; once set, consumers stop waiting as soon as the queue
        /// is empty and get null or false.
        /// </summary>
        private bool producerDone = false;
        /// <summary>
        /// Set by RequestStop or Cancel; makes WaitForCapacity and TryAdd return false, but
        /// consumers can still drain pages that are already queued.
        /// </summary>
        private bool stopped = false;


        public PageBuffer(int size, DataConnection connection)
        {
          // Non-positive sizes fall back to 500, so size 0 or -1 gives a 500-page limit; the same
          // number seeds the Queue's initial capacity.
          capacity = (size > 0) ? size : 500;
          this.connection = connection;
          pages = new System.Collections.Generic.Queue<ValueList<IStringList>>(capacity);
        }


        public void MarkProducerDone()
        {
          bool lockTaken = false;
          object monitorObj = null;
          try
          {
            System.Threading.Monitor.Enter(monitorObj = this.syncRoot, ref lockTaken);
            this.producerDone = true;
            // Wakes consumers parked in the 20 ms Wait so they see the flag now rather than on
            // their next poll.
            this.PulseAll(this.syncRoot);
          }
          finally
          {
            if (lockTaken)
              System.Threading.Monitor.Exit(monitorObj);
          }
        }


        public bool TryAdd(ValueList<IStringList> page)
        {
          object monitorObj = null;
          // Capacity is awaited in a separate lock section; this returns false only when the
          // buffer has been stopped.
          if (!this.WaitForCapacity())
            return false;
          bool lockTaken = false;
          try
          {
            System.Threading.Monitor.Enter(monitorObj = this.syncRoot, ref lockTaken);
            // Checked again because RequestStop or Cancel may have run after WaitForCapacity
            // released the lock and before it was taken here.
            if (this.stopped)
              return false;
            this.pages.Enqueue(page);
            // Wakes consumers waiting in TakePage or TryWaitForPage.
            this.PulseAll(this.syncRoot);
            return true;
          }
          finally
          {
            if (lockTaken)
              System.Threading.Monitor.Exit(monitorObj);
          }
        }


        public ValueList<IStringList> TakePage(int timeoutmsecs)
        {
          object monitorObj = null;
          // Deadline measured from ArrayUtil.h() in the units of timeoutmsecs; for example, 60000
          // puts it 60000 units after entry.
          long num = ArrayUtil.h() + (long) timeoutmsecs;
          while (true)
          {
            bool lockTaken = false;
            try
            {
              lockTaken = false;
              System.Threading.Monitor.Enter(monitorObj = this.syncRoot, ref lockTaken);
              if (this.pages.Count > 0)
              {
                ValueList<IStringList> page = this.pages.Dequeue();
                // Dequeueing frees a slot, so this wakes a producer polling in WaitForCapacity.
                this.PulseAll(this.syncRoot);
                return page;
              }
              // Only reached with an empty queue, so pages queued before MarkProducerDone are all
              // delivered before null is returned.
              if (this.producerDone)
                return null;
            }
            finally
            {
              if (lockTaken)
                System.Threading.Monitor.Exit(monitorObj);
            }
            // The deadline applies only to a positive timeout; zero or negative waits until a page
            // arrives or the producer is done. It is checked after the queue, so a page present at
            // the deadline is still returned.
            if (timeoutmsecs > 0 && ArrayUtil.h() > num)
              throw ExceptionFactory.r(new ErrorRecord((ErrorCode) 12, 327681, "Timeout waiting for next page in async page buffer"));
            try
            {
              lockTaken = false;
              System.Threading.Monitor.Enter(monitorObj = this.syncRoot, ref lockTaken);
              // Monitor.Wait releases syncRoot for up to 20 ms or until a pulse, then reacquires
              // it before the loop checks again.
              this.Wait(this.syncRoot, 20);
            }
            finally
            {
              if (lockTaken)
                System.Threading.Monitor.Exit(monitorObj);
            }
          }
        }


        /// <summary>
        /// Same polling and deadline rules as TakePage, but the page stays queued, so the next
        /// TakePage returns it.
        /// </summary>
        public bool TryWaitForPage(int timeoutmsecs)
        {
          object monitorObj = null;
          long num = ArrayUtil.h() + (long) timeoutmsecs;
          while (true)
          {
            bool lockTaken = false;
            try
            {
              lockTaken = false;
              System.Threading.Monitor.Enter(monitorObj = this.syncRoot, ref lockTaken);
              if (this.pages.Count > 0)
                return true;
              if (this.producerDone)
                return false;
            }
            finally
            {
              if (lockTaken)
                System.Threading.Monitor.Exit(monitorObj);
            }
            if (timeoutmsecs > 0 && ArrayUtil.h() > num)
              throw ExceptionFactory.r(new ErrorRecord((ErrorCode) 12, 327681, "Timeout waiting for next page in async page buffer"));
            try
            {
              lockTaken = false;
              System.Threading.Monitor.Enter(monitorObj = this.syncRoot, ref lockTaken);
              this.Wait(this.syncRoot, 20);
            }
            finally
            {
              if (lockTaken)
                System.Threading.Monitor.Exit(monitorObj);
            }
          }
        }


        public void Cancel()
        {
          bool lockTaken = false;
          object monitorObj = null;
          try
          {
            System.Threading.Monitor.Enter(monitorObj = this.syncRoot, ref lockTaken);
            // Dropping the queued pages and setting both flags makes consumers return null or
            // false at once and makes every later TryAdd return false.
            this.pages.Clear();
            this.producerDone = true;
            this.stopped = true;
            this.PulseAll(this.syncRoot);
          }
          finally
          {
            if (lockTaken)
              System.Threading.Monitor.Exit(monitorObj);
          }
        }


        internal void RequestStop()
        {
          bool lockTaken = false;
          object monitorObj = null;
          try
          {
            System.Threading.Monitor.Enter(monitorObj = this.syncRoot, ref lockTaken);
            // Leaves producerDone unset, so after draining the queue consumers keep waiting until
            // MarkProducerDone.
            this.stopped = true;
            this.PulseAll(this.syncRoot);
          }
          finally
          {
            if (lockTaken)
              System.Threading.Monitor.Exit(monitorObj);
          }
        }


        /// <summary>
        /// Polls every 20 ms until the queue is below capacity (true) or stopped is set (false).
        /// The first unsuccessful pass logs a suspend with the observed count. On exit, a resume is
        /// logged if a suspend was logged, including an exit caused by a stop.
        /// </summary>
        private bool WaitForCapacity()
        {
          object monitorObj = null;
          bool suspended = false;
          bool canAdd = false;
          int count = 0;
          while (true)
          {
            bool lockTaken = false;
            try
            {
              System.Threading.Monitor.Enter(monitorObj = this.syncRoot, ref lockTaken);
              if (this.stopped)
                break;
              count = this.pages.Count;
              if (count < this.capacity)
              {
                canAdd = true;
                break;
              }
              this.Wait(this.syncRoot, 20);
            }
            finally
            {
              if (lockTaken)
                System.Threading.Monitor.Exit(monitorObj);
            }
            // Runs after the lock section has been left, so logging happens without holding
            // syncRoot.
            if (!suspended)
            {
              this.LogQueueState("[Download suspend] ", count);
              suspended = true;
            }
          }
          if (suspended)
            this.LogQueueState("[Download resume] ", count);
          return canAdd;
        }


        private void LogQueueState(string prefix, int queuesize)
        {
          TextBuilder builder = new TextBuilder();
          builder.ZT(prefix).ZT((object) queuesize).ZT("/").ZT((object) this.capacity).ZT("(pages)");
          this.connection.UO().VV(5, LogCategory.ExecPage, builder.ToString(), new object[0]);
        }


        /// <summary>
        /// Monitor.Wait requires the caller to hold the lock on x; every call here is made inside a
        /// Monitor.Enter section.
        /// </summary>
        private void Wait(object x, int msecs)
        {
          System.Threading.Monitor.Wait(x, msecs);
        }


        /// <summary>
        /// Like Wait, this must be called while holding x, or Monitor throws
        /// SynchronizationLockException; all callers here hold syncRoot.
        /// </summary>
        private void PulseAll(object x)
        {
          System.Threading.Monitor.PulseAll(x);
        }
    }
}
