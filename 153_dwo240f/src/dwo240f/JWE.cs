/*
 * Runs a stream, operation or session call on a background thread and passes its output to readers
 * through a queue that holds JJY rows and RSBException objects. The worker is started lazily by
 * EnsureStarted. Results come in through Vh and Enqueue, and readers take them out with ReadRows
 * and PeekRow. The lock object syncRoot is held around queue and state changes, and blocked
 * callers loop on JJk.R(syncRoot, 20) until their condition changes. State goes from idle to
 * running when the worker starts, to stopping when Q is called, and to finished when Run ends or Q
 * stops waiting.
 */
using System;
using System.Collections;
using MelmeTro;

namespace dwo240f {
  internal sealed class JWE : gOu {
    /// <summary>
    /// Returns the queue limit that Enqueue compares the queue length against. The read is done
    /// under syncRoot.
    /// </summary>
    public int o() {
      bool locked = false;
      int result;
      try {
        System.Threading.Monitor.Enter(syncRoot, ref locked);
        result = this.queueSize;
      } finally {
        if (locked) {
          System.Threading.Monitor.Exit(syncRoot);
        }
      }
      return result;
    }
    /// <summary>
    /// Rejects zero or negative sizes before anything changes. Once the new limit is stored,
    /// JJk.Q(syncRoot) is called, as after each queue change in this class.
    /// </summary>
    public void p(int size) {
      bool lazyKill;

      if (size <= 0) {
        throw new MelmeTro.RSBException("rsb:iterator", "Invalid queue size.");
      }

      if (this.queueSize != size) {
        lazyKill = false;
        try {
          System.Threading.Monitor.Enter(syncRoot, ref lazyKill);
          this.queueSize = size;
          JJk.Q(this.syncRoot);
        } finally {
          if (lazyKill) {
            System.Threading.Monitor.Exit(syncRoot);
          }
        }
      }
    }
    public int p() {
      bool locked = false;
      int result;
      try {
        System.Threading.Monitor.Enter(this.syncRoot, ref locked);
        result = this.overflowPolicy;
      } finally {
        if (locked) {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }
      return result;
    }
    /// <summary>
    /// Accepts only POLICY_DEFER (0) and POLICY_WAIT (1). Any other value throws before any field
    /// changes.
    /// </summary>
    public void H(int policy) {
      bool lazyKill;

      if (policy != JWE.POLICY_DEFER && policy != JWE.POLICY_WAIT) {
        throw new MelmeTro.RSBException("rsb:iterator", "Unknown overflow policy.");
      }

      if (this.overflowPolicy != policy) {
        lazyKill = false;
        try {
          System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);
          this.overflowPolicy = policy;
          JJk.Q(this.syncRoot);
        } finally {
          if (lazyKill) {
            System.Threading.Monitor.Exit(this.syncRoot);
          }
        }
      }
    }
    /// <summary>
    /// The timeout is kept in milliseconds and reported in whole seconds by integer division, so
    /// the default 120000 reads as 120.
    /// </summary>
    public int n() {
      bool locked = false;
      int result;
      try {
        System.Threading.Monitor.Enter(this.syncRoot, ref locked);
        result = this.timeoutMillis / 1000;
      } finally {
        if (locked) {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }
      return result;
    }
    /// <summary>
    /// Takes seconds and stores them times 1000, so 30 becomes 30000. Zero or a negative value
    /// turns read timeouts off, because MarkRead then stores 0 and CheckTimeout needs both values
    /// to be positive.
    /// </summary>
    public void R(int timeout) {
      bool lazyKill;

      if (this.timeoutMillis != timeout * 1000) {
        lazyKill = false;
        try {
          System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);
          this.timeoutMillis = timeout * 1000;
        } finally {
          if (lazyKill) {
            System.Threading.Monitor.Exit(this.syncRoot);
          }
        }
      }
    }
    /// <summary>
    /// True only once the worker is finished and every queued row or exception has been read. A
    /// queued exception keeps this false until a read consumes it.
    /// </summary>
    public bool H() {
      return this.state == JWE.STATE_FINISHED && this.queue.Count <= 0;
    }
    /// <summary>
    /// The listener is handed each new state by SetState.
    /// </summary>
    public void j(gOB listener) {
      this.listener = listener;
    }
    /// <summary>
    /// Builds a status item from query.H() plus the current settings and counters, with every value
    /// written as a string and booleans as "True" or "False". The wrapping JWL stays read-only.
    /// </summary>
    public MelmeTro.RSBItem l() {
      JJY ra = this.query.H();
      ra.ED("state", this.state + "");
      ra.ED("isrunning", this.state == JWE.STATE_RUNNING ? "True" : "False");
      ra.ED("isfinished", this.H() ? "True" : "False");
      ra.ED("timeout", this.timeoutMillis + "");
      ra.ED("overflowpolicy", this.overflowPolicy + "");
      ra.ED("sizeofqueue", this.queueSize + "");
      ra.ED("lastreadtime", this.lastReadTime + "");
      ra.ED("countofqueue", this.queue.Count + "");

      // Session calls report a fixed name. An unrecognised callType is reported in the status
      // rather than thrown.
      if (this.callType == JWE.CALL_STREAM) {
        ra.ED("operation", this.stream);
      } else if (this.callType == JWE.CALL_OPERATION) {
        ra.ED("operation", this.operation.ToString());
      } else if (this.callType == JWE.CALL_SESSION) {
        ra.ED("operation", "RSBFileExec");
      } else {
        ra.ED("operation", "Unknown type: " + this.callType);
      }

      MelmeTro.RSBItem item = new JWL(ra);
      return item;
    }
    /// <summary>
    /// Checks the read timeout first, then starts the worker if needed. For a nonzero timeout it
    /// then waits until an entry arrives, the worker finishes or the deadline passes; -1 waits with
    /// no deadline. A queued exception counts as an entry, so the following t() or j() throws it.
    /// </summary>
    public bool K(int timeout) {
      this.CheckTimeout(false);

      this.EnsureStarted(timeout);

      bool hasMore = this.queue.Count > 0;

      return hasMore;
    }
    /// <summary>
    /// Dequeues exactly one entry through ReadRows and wraps it as a writable item. If the head
    /// entry is an exception, ReadRows throws it instead.
    /// </summary>
    public MelmeTro.RSBItem t() {
      JJY[] row = new JJY[1];
      this.ReadRows(row, 0, 1);
      JWL jRecord = new JWL(row[0]);
      jRecord.PM(true);
      MelmeTro.RSBItem result = jRecord;
      return result;
    }
    /// <summary>
    /// Works like t() but leaves the row at the head of the queue, so repeated calls return the
    /// same row.
    /// </summary>
    public MelmeTro.RSBItem j() {
      JWL jRecord = new JWL(this.PeekRow());
      jRecord.PM(true);
      MelmeTro.RSBItem result = jRecord;
      return result;
    }
    public void m(MelmeTro.RSBContext rc) {
      this.EO(rc, 1);
    }
    /// <summary>
    /// A count of 0 returns 0 without touching the queue. A negative count means everything queued
    /// now, and if that is also zero one entry is requested. For example, -1 with 3 rows queued
    /// reads 3, and with none queued it asks for 1.
    /// </summary>
    public int EO(MelmeTro.RSBContext rc, int count) {
      int numOfRows;

      if (count == 0) {
        numOfRows = 0;
      } else {
        if (rc == null) {
          throw new MelmeTro.RSBException("rsb:iterator", "The rsbContext must be set.");
        }

        this.EnsureStarted(-1);

        // rc must actually be a JJs, otherwise this cast throws InvalidCastException.
        JWW context = ((JJs)(object)rc).j();

        count = count < 0 ? this.queue.Count : count;
        count = count <= 0 ? 1 : count;

        JJY[] row = new JJY[count];

        // Only the rows that came back are pushed below; trailing slots may stay null.
        int actualReturned = this.ReadRows(row, 0, row.Length);

        // With JsT.a(41) set, each read row is passed through cache.EA into the single row from
        // context.G(), and that row is pushed once per read row. Otherwise each row is pushed as
        // it is.
        if (JsT.a(41)) {
          JJY cache = context.G();
          for (int i = 0; i < actualReturned; i++) {
            cache.EA(row[i], false);
            context.XB(cache);
          }
        } else {
          for (int i = 0; i < actualReturned; i++) {
            context.XB(row[i]);
          }
        }

        numOfRows = actualReturned;
      }

      return numOfRows;
    }
    /// <summary>
    /// Stops a running iterator. It cancels the shared cancellation object, stores killException
    /// (null for a normal end) as the failure, and switches to STATE_STOPPING, which makes Vh throw
    /// and ends Enqueue's wait loop. In any other state it does nothing.
    /// </summary>
    public void Q(MelmeTro.RSBException killException) {
      if (this.state != JWE.STATE_RUNNING) {
        return;
      }

      this.cancellation.Cancel();
      this.SetFailure(killException);
      this.SetState(JWE.STATE_STOPPING);
      if (System.Threading.Thread.CurrentThread == this.worker) {
        return; // the worker itself cannot wait for its own end
      }

      bool lazyKill = false;
      try {
        System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);

        // Other threads loop until Run reaches STATE_FINISHED. Once more than 2000 passes between
        // JAA.t() readings, the worker is interrupted and detached, and the state is forced to
        // finished.
        long startWait = JAA.t();

        while (this.state != JWE.STATE_FINISHED) {
          JJk.R(this.syncRoot, 20);

          if (JAA.t() - startWait > 2000) {
            this.worker.Interrupt();
            this.worker = null;

            this.SetState(JWE.STATE_FINISHED);
            break;
          }
        }
      } finally {
        if (lazyKill) {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }
    }
    /// <summary>
    /// Receives one result row, and any parent iterator gets it first. With context.cxz.V and
    /// JsT.a(40) both set, the result of JJY.EO is queued and thisQuery gets PW("*"). With only
    /// cxz.V set, thisQuery itself is queued. Without cxz.V, the result of JJY.EW is queued.
    /// </summary>
    public void Vh(JWW context, JJY thisQuery) {
      if (this.parentIterator != null) {
        this.parentIterator.Vh(context, thisQuery);
      }

      JJY query = null;
      if (context.cxz != null && context.cxz.V) {
        if (JsT.a(40)) {
          query = JJY.EO(thisQuery, false);
          thisQuery.PW("*");
        } else {
          query = thisQuery;
        }
      } else {
        query = JJY.EW(thisQuery, false);
      }

      this.Enqueue(query);

      // Once Q has marked the iterator as stopping, the producer is unwound by throwing the stored
      // failure, or a new JDg when Q was given null. Run recognises this same object and does not
      // queue it.
      if (this.state == JWE.STATE_STOPPING) {
        if (this.failure == null) {
          this.failure = new JDg(null);
        }
        throw this.failure;
      }
    }
    /// <summary>
    /// Records the time of the latest read. With timeouts off it stores 0, so CheckTimeout never
    /// fires.
    /// </summary>
    private void MarkRead() {
      bool lazyKill = false;
      try {
        System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);
        this.lastReadTime = this.timeoutMillis > 0 ? JAA.t() : 0;
      } finally {
        if (lazyKill) {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }
    }
    /// <summary>
    /// Throws when more than timeoutMillis has passed since the last MarkRead; for example, timeout
    /// 120000, lastReadTime 1000 and now 121001 gives 120001, which throws. Readers pass false, so
    /// the first queued exception is thrown instead of the generic Timeout. Enqueue passes true and
    /// always gets Timeout.
    /// </summary>
    private void CheckTimeout(bool keepCurrentPosition) {
      if (this.lastReadTime > 0 && this.timeoutMillis > 0 && JAA.t() - this.lastReadTime > this.timeoutMillis) {
        if (!keepCurrentPosition) {
          bool lazyKill = false;
          try {
            System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);
            foreach (object item in this.queue) {
              // it is exception item
              if (item is MelmeTro.RSBException) {
                throw (MelmeTro.RSBException)item;
              }
            }
          } finally {
            if (lazyKill) {
              System.Threading.Monitor.Exit(this.syncRoot);
            }
          }
        }

        throw new MelmeTro.RSBException("rsb:iterator", "Timeout.");
      }
    }
    /// <summary>
    /// Fills aggrows from startIndex with up to count queued rows and returns how many were taken.
    /// count is clipped to the array, so length 3, start 1 and count 5 gives 2. An exception is
    /// taken only when it is at the head before any row has been read.
    /// </summary>
    private int ReadRows(JJY[] aggrows, int startIndex, int count) {
      int numOfRows;

      if (aggrows == null || aggrows.Length <= 0 || count <= 0) {
        numOfRows = 0;
      } else {
        if ((startIndex + count) > aggrows.Length) {
          count = aggrows.Length - startIndex;
        }

        if (count <= 0) {
          numOfRows = 0;
        } else {
          this.CheckTimeout(false);

          this.EnsureStarted(-1);

          int returned = 0;
          MelmeTro.RSBException exception = null;
          bool lazyKill = false;
          try {
            System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);

            // An empty queue here ends the read with an exception instead of returning 0.
            if (this.queue.Count <= 0) {
              throw new MelmeTro.RSBException("rsb:iterator", "No available item.");
            }

            object cache = null;
            // For example, a queue of [row, row, exception] read with count 5 returns 2 rows and
            // leaves the exception, which the next call dequeues and throws.
            while (this.queue.Count > 0 && count > returned && exception == null) {
              cache = this.queue.Peek();
              if (cache is JJY || returned == 0) {
                if (cache is JJY) {
                  aggrows[startIndex + returned++] = (JJY)cache;
                } else if (cache is MelmeTro.RSBException) {
                  exception = (MelmeTro.RSBException)cache;
                } else {
                  exception = new MelmeTro.RSBException("rsb:iterator", "Unknown object.  Should not happen. " + cache);
                }

                this.queue.Dequeue();
              } else {
                break;
              }
            }

            // Taking an exception also counts as a read for the timeout. That exception is thrown
            // only after the lock has been released.
            this.MarkRead();
            JJk.Q(this.syncRoot);
          } finally {
            if (lazyKill) {
              System.Threading.Monitor.Exit(this.syncRoot);
            }
          }

          if (exception != null) {
            throw exception;
          }

          numOfRows = returned;
        }
      }

      return numOfRows;
    }
    /// <summary>
    /// Reads one entry like ReadRows but dequeues nothing. A head exception is thrown and stays
    /// queued, so the next peek throws it again and the next read consumes it.
    /// </summary>
    private JJY PeekRow() {
      this.CheckTimeout(false);

      this.EnsureStarted(-1);

      object cache = null;
      bool lazyKill = false;
      try {
        System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);

        if (this.queue.Count <= 0) {
          throw new MelmeTro.RSBException("rsb:iterator", "No available item.");
        }

        cache = this.queue.Peek();

        this.MarkRead();
        JJk.Q(this.syncRoot);
      } finally {
        if (lazyKill) {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }

      if (cache == null) {
        throw new MelmeTro.RSBException("rsb:iterator", "Null item.  Should not happen.");
      }

      if (cache is MelmeTro.RSBException) {
        throw (MelmeTro.RSBException)cache;
      }

      return (JJY)cache;
    }
    /// <summary>
    /// Producer side of the queue. Exceptions are queued regardless of queueSize so that failures
    /// reach the reader. On a full queue, the defer policy discards the item, and the wait policy
    /// loops until space frees or the iterator is stopping, then queues the item even if the queue
    /// is still full.
    /// </summary>
    private void Enqueue(object item) {
      try {
        // Passing true makes an expired read timeout throw Timeout directly, and the handler below
        // then stops the iterator.
        this.CheckTimeout(true);
        bool lazyKill = false;

        try {
          System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);

          if (this.queue.Count < this.queueSize || item is MelmeTro.RSBException) {
            this.queue.Enqueue(item);
            JJk.Q(this.syncRoot);
          } else if (this.overflowPolicy == JWE.POLICY_DEFER) {
            /* do nothing */
          } else if (this.overflowPolicy == JWE.POLICY_WAIT) {
            while (this.queue.Count >= this.queueSize && this.state != JWE.STATE_STOPPING) {
              JJk.R(this.syncRoot, 20);

              this.CheckTimeout(true);
            }
            this.queue.Enqueue(item);
            JJk.Q(this.syncRoot);
          } else {
            throw new MelmeTro.RSBException("rsb:iterator", "Unknown overflow policy.");
          }
        } finally {
          if (lazyKill) {
            System.Threading.Monitor.Exit(this.syncRoot);
          }
        }
      } catch (MelmeTro.RSBException e) {
        if (item is MelmeTro.RSBException) {
          try {
            bool locked = false;
            try {
              System.Threading.Monitor.Enter(this.syncRoot, ref locked);
              this.queue.Enqueue(item);
              JJk.Q(this.syncRoot);
            } finally {
              if (locked) {
                System.Threading.Monitor.Exit(this.syncRoot);
              }
            }
          } catch (Exception) {
            /* ignore */
          }
        }

        this.Q(e);
      }
    }
    /// <summary>
    /// Starts the worker the first time a read or a deferred create needs it, then may wait for
    /// output. A timeout of 0 only starts the worker. A positive value waits until JAA.t() passes
    /// now plus timeout, and a negative value waits until an entry arrives or the worker finishes.
    /// Each loop pass rechecks the read timeout, so a silent worker makes the reader fail after
    /// timeoutMillis.
    /// </summary>
    private void EnsureStarted(int timeout) {
      bool lazyKill = false;
      if (this.queue.Count > 0) {
        return;
      }

      try {
        System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);

        if (this.worker == null) {
          // The record is turned into recordRow before the thread starts, so Run can use it at
          // once.
          if (this.record != null) {
            JJY tmp = ((JWL)this.record).p();
            this.recordRow = tmp.qC("*", true);
          }

          this.worker = new System.Threading.Thread(new System.Threading.ThreadStart(this.Run));
          this.worker.IsBackground = true;
          // The state becomes RUNNING and the read clock starts before Start, so Q and
          // CheckTimeout apply as soon as the worker can produce output.
          this.SetState(JWE.STATE_RUNNING);
          this.MarkRead();
          this.worker.Start();
        }

        if (timeout == 0) {
          return;
        }

        long endTime = timeout > 0 ? JAA.t() + timeout : 0;

        while (this.queue.Count <= 0 && this.state != JWE.STATE_FINISHED && (endTime == 0 || endTime > JAA.t())) {
          this.CheckTimeout(false);
          JJk.R(this.syncRoot, 20);
        }
      } finally {
        if (lazyKill) {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }

    }
    private void SetFailure(MelmeTro.RSBException exception) {
      bool lazyKill = false;
      try {
        System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);
        this.failure = exception;
      } finally {
        if (lazyKill) {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }
    }
    /// <summary>
    /// The listener is called with the new state while syncRoot is still held.
    /// </summary>
    private void SetState(int state) {
      bool lazyKill = false;
      try {
        System.Threading.Monitor.Enter(this.syncRoot, ref lazyKill);
        this.state = state;
        JJk.Q(this.syncRoot);

        if (this.listener != null) {
          this.listener.EO(this.state);
        }
      } finally {
        if (lazyKill) {
          System.Threading.Monitor.Exit(this.syncRoot);
        }
      }

    }
    /// <summary>
    /// Worker body. It executes the call for callType and turns any RSBException into a queued
    /// exception item. It always ends in STATE_FINISHED, which ends the waiting loops in
    /// EnsureStarted and Q.
    /// </summary>
    private void Run() {
      try {
        try {
          JJk.Q().Name = "MelmeTro op iterator caller";

          // Q may already have run before the thread got here, and the finally block still marks
          // the iterator finished.
          if (this.state == JWE.STATE_STOPPING) {
            return;
          }

          if (this.callType == JWE.CALL_STREAM) {
            this.query.X(this.stream, this.recordRow, null, null, null);
          } else if (this.callType == JWE.CALL_OPERATION) {
            this.query.y(this.operation, this.recordRow, null, null, null);
          } else if (this.callType == JWE.CALL_SESSION) {
            // query.Ma(recordRow) before Pq is paired with query.j() in finally, so the pair is
            // completed even when Pq throws.
            try {
              if (this.recordRow != null) {
                this.query.Ma(this.recordRow);
              }

              this.session.Pq(this.query);
            } finally {
              if (this.recordRow != null) {
                this.query.j();
              }
            }
          } else {
            throw new MelmeTro.RSBException("rsb:iterator", "Unknown call type: " + this.callType + ".");
          }
        } catch (MelmeTro.RSBException e) {
          // The stored failure came from Vh while stopping and is not queued again. An
          // interruption from Q's forced stop is swallowed.
          if (!e.Equals(this.failure)) {
            this.Enqueue(e);
          }
        } catch (System.Threading.ThreadInterruptedException) {
        }
      } finally {
        this.SetState(JWE.STATE_FINISHED);
      }
    }
    /// <summary>
    /// Builds a child query from the caller's query, or returns null when there is none. It copies
    /// cxz through JsT.p, shares cyc, and copies each named cya value that is not null on the
    /// parent. It also attaches the cancellation object that Q cancels.
    /// </summary>
    private static JWW CreateQuery(JWW parentQuery, gOu parentIterator, MelmeTro.RSBCancellation lazyCancel) {
      if (parentQuery == null) {
        return null;
      }

      /* i need to chain the parent's parameters */
      JJY thisQuery = null;

      JWW result = parentQuery.b(parentIterator, parentQuery.cyf, parentQuery.cyh, thisQuery);

      result.cxz = JsT.p(parentQuery.cxz);
      result.cyc = parentQuery.cyc;

      for (int i = 0; i < result.cxz.cpp.m(); i++) {
        string name = (string)parentQuery.cxz.cpp.m(i);
        if (parentQuery.cya.S(name) != null) {
          result.cya.j(name, parentQuery.cya.S(name));
        }
      }

      result.o("cancellation", (object)lazyCancel);

      return result;
    }
    /// <summary>
    /// Chooses the call kind from the type of call: null or a string gives a stream call,
    /// RSBOperation an operation, and JVB a session; anything else throws. With deferred set, the
    /// worker starts at once without waiting; otherwise it starts on the first read.
    /// </summary>
    public static JWE y(JJs context, object call, MelmeTro.RSBItem record, JAC parameters, gOu parentIterator, bool deferred) {
      if (context == null) {
        throw new MelmeTro.RSBException("rsb:iterator", "The context must be set.  Shouldn't happen!");
      }

      JWE iterator = null;

      if (call == null || call is string) {
        iterator = new JWE(context, (string)call, record);
      } else if (call is MelmeTro.RSBOperation) {
        iterator = new JWE(context, (MelmeTro.RSBOperation)call, record);
      } else if (call is JVB) {
        iterator = new JWE(context, (JVB)call, record);
      } else {
        throw new MelmeTro.RSBException("rsb:iterator", "Unknown call type.  Shouldn't happen!");
      }

      if (parameters != null) {
        iterator.SetParameters(parameters);
      }

      if (parentIterator != null) {
        iterator.SetParent(parentIterator);
      }

      if (deferred) {
        iterator.EnsureStarted(0);
      }

      return iterator;
    }
    /// <summary>
    /// The cancellation object is created before CreateQuery because CreateQuery attaches it to the
    /// new query.
    /// </summary>
    private JWE(JJs context, string stream, MelmeTro.RSBItem record) {
      this.cancellation = new MelmeTro.RSBCancellation();
      this.query = JWE.CreateQuery(context.j(), this, this.cancellation);

      this.callType = JWE.CALL_STREAM;
      this.stream = stream;
      this.record = record;
    }
    private JWE(JJs context, MelmeTro.RSBOperation op, MelmeTro.RSBItem record) {
      this.cancellation = new MelmeTro.RSBCancellation();
      this.query = JWE.CreateQuery(context.j(), this, this.cancellation);

      this.callType = JWE.CALL_OPERATION;
      this.operation = op;
      this.record = record;
    }
    private JWE(JJs context, JVB session, MelmeTro.RSBItem record) {
      this.cancellation = new MelmeTro.RSBCancellation();
      this.query = JWE.CreateQuery(context.j(), this, this.cancellation);

      this.callType = JWE.CALL_SESSION;
      this.session = session;
      this.record = record;
    }
    private void SetParameters(JAC parameters) {
      if (parameters != null) {
        JWO.b(this.query, parameters);
      }
    }
    private void SetParent(gOu iterator) {
      this.parentIterator = iterator;
    }
    private System.Collections.Queue queue = new System.Collections.Queue(JWE.DEFAULT_QUEUE_SIZE);      /* hold JJY rows and/or exception objects */
    private System.Threading.Thread worker = null;              /* to query the data in another thread and push to the 'queue' */
    /// <summary>
    /// Lock object held around queue and state changes.
    /// </summary>
    private readonly object syncRoot = new object();

    /// <summary>
    /// Starts idle; EnsureStarted, Q and Run move it to running, stopping and finished.
    /// </summary>
    private int state = JWE.STATE_IDLE;
    private MelmeTro.RSBException failure = null;
    /// <summary>
    /// 0 means no read has been recorded, which disables CheckTimeout.
    /// </summary>
    private long lastReadTime = 0;
    private JWW query = null;
    private string stream = null;
    private MelmeTro.RSBOperation operation = null;
    private JVB session = null;
    private MelmeTro.RSBItem record = null;
    private JJY recordRow = null;
    private int callType = 0;

    /// <summary>
    /// The limit Enqueue applies to rows; exceptions are queued past it.
    /// </summary>
    private int queueSize = JWE.DEFAULT_QUEUE_SIZE;
    private int overflowPolicy = JWE.POLICY_WAIT;
    private int timeoutMillis = JWE.DEFAULT_TIMEOUT;
    private gOu parentIterator = null;
    private gOB listener = null;
    private const int STATE_IDLE = 0;
    private const int STATE_RUNNING = 1;
    private const int STATE_STOPPING = 2;
    private const int STATE_FINISHED = 3;
    private const int CALL_STREAM = 0;
    private const int CALL_OPERATION = 1;
    private const int CALL_SESSION = 2;
    private const int POLICY_DEFER = 0;
    private const int POLICY_WAIT = 1;
    private const int DEFAULT_QUEUE_SIZE = 5000;
    private const int DEFAULT_TIMEOUT = 120000;
    private MelmeTro.RSBCancellation cancellation;
  }
}
