/*
 * Exposes a JWE as the public RSBIterator and as an IEnumerable of items, forwarding each call to
 * the single JWE built in the constructor. That JWE is created with deferred false, so the call
 * starts with the first HasNext, Next, Current or Push. Every enumerator shares the same JWE, so
 * items consumed by one are gone for all, and disposing any enumerator ends the iteration.
 */
using System.Collections;
using System.Collections.Generic;
using MelmeTro;

namespace dwo240f {
  internal sealed class JWM : MelmeTro.RSBIterator, IEnumerable<MelmeTro.RSBItem> {
    /// <summary>
    /// for an event stream
    /// </summary>
    public JWM(JJs context, string stream, MelmeTro.RSBItem item) {
      this.iterator = JWE.y(context, stream, item, null, null, false);
    }

    /// <summary>
    /// for a statement through operation
    /// </summary>
    public JWM(JJs context, MelmeTro.RSBOperation op, MelmeTro.RSBItem item) {
      this.iterator = JWE.y(context, op, item, null, null, false);
    }

    public int GetQueueSize() {
      int i = this.iterator.o();
      return i;
    }

    public void SetQueueSize(int size) {
      this.iterator.p(size);
    }

    public int GetOverflowPolicy() {
      int i = this.iterator.p();
      return i;
    }

    public void SetOverflowPolicy(int policy) {
      this.iterator.H(policy);
    }

    public int GetTimeout() {
      int i = this.iterator.n();
      return i;
    }

    /// <summary>
    /// Takes seconds, which are stored as milliseconds; 0 turns the read timeout off.
    /// </summary>
    public void SetTimeout(int seconds) {
      this.iterator.R(seconds);
    }

    /// <summary>
    /// -1 waits with no deadline until an entry is queued or the worker finishes.
    /// </summary>
    public bool HasNext() {
      return this.HasNext(-1);
    }

    public bool HasNext(int timeout) {
      bool has = this.iterator.K(timeout);
      return has;
    }

    public MelmeTro.RSBItem Next() {
      MelmeTro.RSBItem item = this.iterator.t();
      return item;
    }

    public MelmeTro.RSBItem Current() {
      MelmeTro.RSBItem item = this.iterator.j();
      return item;
    }

    /// <summary>
    /// Continue to iterator
    /// </summary>
    public void Push(MelmeTro.RSBContext rc) {
      this.iterator.m(rc);
    }

    /// <summary>
    /// End the iteration process in normal.
    /// </summary>
    public void End() {
      // Acts only while running. With null, Vh still throws a new JDg to unwind the producer.
      this.iterator.Q(null);
    }

    /// <summary>
    /// End the iteration process abnormally according to the exception.
    /// </summary>
    public void End(MelmeTro.RSBException exception) {
      this.iterator.Q(exception);
    }

    public MelmeTro.RSBItem GetStatus() {
      MelmeTro.RSBItem item = this.iterator.l();
      return item;
    }

    public bool IsFinished() {
      bool finished = this.iterator.H();
      return finished;
    }

    public IEnumerator<MelmeTro.RSBItem> GetEnumerator() {
      IEnumerator<MelmeTro.RSBItem> item = new yE(this.iterator);
      return item;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      IEnumerator item = this.GetEnumerator();
      return item;
    }

    public sealed class yE : IEnumerator<MelmeTro.RSBItem> {
      public bool MoveNext() {
        bool result;

        // Blocks like HasNext(). A queued exception makes t() throw out of MoveNext instead of
        // returning false.
        if (this.iterator.K(-1)) {
          this.current = this.iterator.t();
          result = true;
        } else {
          // Current becomes null once the data is exhausted.
          this.current = null;
          result = false;
        }

        return result;
      }
      public void Reset() {
        throw new MelmeTro.RSBException("rsb:iterator", "Reset is not supported.");
      }
      public MelmeTro.RSBItem Current {
        get {
          MelmeTro.RSBItem item = this.current;
          return item;
        }
      }
      object System.Collections.IEnumerator.Current {
        get {
          object o = this.current;
          return o;
        }
      }
      /// <summary>
      /// Ends the shared iteration, so leaving a foreach early asks the worker to stop. Errors
      /// raised while stopping are ignored.
      /// </summary>
      public void Dispose() {
        try {
          this.iterator.Q(null);
        } catch (MelmeTro.RSBException) {
          /* ignored */
        }
      }
      public yE(JWE op) {
        this.iterator = op;
      }
      private JWE iterator = null;
      private MelmeTro.RSBItem current = null;
    }

    private JWE iterator = null;
  }
}
