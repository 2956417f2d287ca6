/*
 * Passes pages of rows from a producer to a consumer through a fixed ring of slots, each slot
 * guarded by its own monitor. Page n goes to slot n % size in round n / size. A slot keeps its
 * page until the reader takes it, and a writer for a later round blocks until then. The reader
 * never blocks: TakePage returns null when the next page has not arrived, so callers poll Gf. In
 * mode 2 the writer ignores the page number it is given and numbers pages from its own counter.
 */
using System.Threading;


namespace dxo220r
{
  /// <summary>
  /// DBT is an in-memory implementation of a page cache. This class implements
  /// a classic producer/consumer paradigm. The producer pushes downloaded pages into
  /// a ring of slots, waiting while the target slot is still occupied. The consumer
  /// (typically the fetch thread) takes the pages out in order and releases the slots.
  /// </summary>

  class DBT : Gi,DDk
  {

    /// <summary>
    /// Every slot starts in round 0 with status 0 (empty), and both counters start at 0, so page 0
    /// is the first page either side expects.
    /// </summary>
    public DBT(int size, int mode, LX logger)
    {
	this.mode = mode;
	this.slotCount = size;
	this.logger = logger;
	this.readIndex = new DBY(0);
	this.writeIndex = new DBY(0);
	this.slots = new DBC[this.slotCount];
                for (int i = 0; i < this.slotCount; i++)
                {

                    this.slots[i] = new DBC(0);

                }
    }

    /// <summary>
    /// Pushes a downloaded page into the cache. This is typically called by the producer thread.
    /// If the slot for the page is still occupied by an earlier page, this method waits until
    /// that page has been consumed.
    /// </summary>
    /// <param name="page">The index of the page.</param>
    /// <param name="rows">The rows of the page.</param>
    public void Pw(int page, DCO<XAX> rows)
    {

	    if (this.mode == 2)
	    {

		    // o() returns the value before the increment, so concurrent writers in mode 2 receive
		    // distinct consecutive page numbers 0, 1, 2 and so on.
		    page = this.writeIndex.o();
	    }


	    this.PushPage(page, rows);

      return ;
    }

      public DCO<XAX> Gf(long start) {


	    DCO<XAX> rows = this.TakePage(start);

	    return rows;

    }



    /// <summary>
    /// Force to release cache.
    /// </summary>
    public void VD()
    {
	// Once the array is null, any later Pw or Gf call fails when it indexes the slots.
	this.slots = null;
    }


    /// <summary>
    /// Returns current cache index.
    ///
    /// </summary>
    public int E()
    {
    
	// The read counter is the index of the next page Gf will try to take, which equals the number
	// of pages consumed so far.
	int index = this.readIndex.d();

      return index;
    }

    /// <summary>
    /// Takes the next page out of the cache. If the page has not been posted yet,
    /// this method returns null.
    /// </summary>
    /// <param name="start">The time at which the read started.
    /// </param>
      DCO<XAX> TakePage(long start)
      {


          object lockObject = null;

          DCO<XAX> rows = null;


          int index = this.readIndex.d();
          // With 4 slots, index 9 maps to slot 1, round 2; that slot is ready only after the
          // writer has posted page 9 there.
          int slotIndex = index % this.slotCount;
          int round = index / this.slotCount;

          DBC slot = this.slots[slotIndex];

          bool locked = false;

          try
          {

              Monitor.Enter(lockObject = slot, ref locked);


              // Both checks are needed: status 1 means the slot is full, and e == round confirms
              // it was filled for this index and is not a page from an earlier round.
              bool ready = (slot.W.d() == 1 && slot.e == round);

              if (!ready)
              {

                  return null;
              }

              rows = slot.F;

              // Moving e to the next round and clearing the status frees the slot for page index +
              // slotCount; PulseAll wakes that writer instead of leaving it to its 20 ms timeout.
              slot.e = round + 1;
              this.readIndex.o();



              slot.W.h(0);

              this.NotifyAll(slot);
          }

          finally
          {

              if (locked)
                  Monitor.Exit(lockObject);
          }


          if (rows != null)
          {

              long now = XvD.X();

              Xvz message = new Xvz();

              message.nZ("[Read] ").nZ("page [").nZ(index).nZ(" ").nZ(slotIndex).nZ("/").nZ(round).nZ("], rows[").nZ(slot.F.Ck()).nZ("], time [").nZ(now - start).nZ("].");

              if (this.logger != null)
              {

                  this.logger.q(message.ToString(), 2, "EXEC", "Page  ");
              }
          }


          return rows;
      }

      void PushPage(int page, DCO<XAX> rows)
      {
          Xvz message = null;
          object lockObject = null;

          // Uses the same mapping as TakePage: with 4 slots, page 6 goes to slot 2 in round 1 and
          // waits until the reader has taken page 2.
          int slotIndex = page % this.slotCount;
          int round = page / this.slotCount;

          message = new Xvz();
          message.nZ("[Download ] prepare push page [").nZ(page).nZ(", ").nZ(slotIndex).nZ("/").nZ(round).nZ("], rows [").nZ(rows.Ck()).nZ("].");

          if (this.logger != null)
          {

              this.logger.q(message.ToString(), 2, "EXEC", "Page  ");
          }


          DBC slot = this.slots[slotIndex];

          long begin = XvD.X();


          bool locked = false;
          try
          {

              Monitor.Enter(lockObject = slot, ref locked);

              /*
              * Wait until the slot is free for this round, i.e. the page posted in the
              * previous round has been consumed.
              */

              while (round != slot.e || slot.W.d() != 0)
              {

                  // Monitor.Wait releases the slot lock while waiting and takes it back before
                  // returning; the 20 ms timeout makes the loop recheck even if no pulse arrives.
                  this.WaitOn(slot, 20);

              }


              /*
              * Post this result into the slot and set the page status as available.
              */

              slot.F = rows;
              // F is filled before the status becomes 1, and both happen under the same lock the
              // reader takes, so a reader never sees status 1 without the rows.
              slot.W.h(1);


          }
          finally
          {

              if (locked)
                  Monitor.Exit(lockObject);
          }



          long end = XvD.X();

          message = new Xvz();


          message.nZ("[Download ] push page [").nZ(page).nZ(", ").nZ(slotIndex).nZ("/").nZ(round).nZ("] rows [").nZ(rows.Ck()).nZ("] time [").nZ(end - begin).nZ("].");

          if (this.logger != null)
          {

              this.logger.q(message.ToString(), 2, "EXEC", "Page  ");
          }


      }

      void WaitOn(object target, int timeout)
      {
          try
          {

              // An interrupt during the wait is swallowed, and the caller's loop simply rechecks
              // its condition.
              Monitor.Wait(target, timeout);

          }
          catch (System.Threading.ThreadInterruptedException)
          {


          }


      }


      void NotifyAll(object target)
      {

          Monitor.PulseAll(target);

      }

      int mode;
      DBY readIndex;

      DBY writeIndex;
      int slotCount;
      DBC[] slots;
      LX logger;

  }



    /// <summary>
    /// One ring slot: e is the round the slot currently serves, W its status (0 empty, 1 full) and
    /// F the rows posted into it.
    /// </summary>
    sealed class DBC
    {
      public int e;
      public DBY W;
      public DCO<XAX> F;

      public DBC(int status) {

          this.e = 0;
          this.W = new DBY(status);

      }
    }



    /// <summary>
    /// Integer counter whose increment and set go through Interlocked; d() is a plain read.
    /// </summary>
    sealed class DBY
    {

	private int value;

	public DBY(int initial)
	{

		this.value = initial;
	}


	public DBY() : this(0)
	{

	}


	public int d()
	{

		int current = this.value;

		return current;
	}

	public int o()
	{
	
		// Interlocked.Increment returns the new value, so subtracting 1 gives the value this
		// caller claimed.
		int previous = Interlocked.Increment(ref this.value) - 1;

		return previous;
	 
 
	}

	public void h(int newValue)
	{

		Interlocked.Exchange(ref this.value, newValue);
	}
    }

}
