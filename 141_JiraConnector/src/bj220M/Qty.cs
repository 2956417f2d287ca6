using System;
namespace bj220M
{
  /// <summary>
  /// Holds the reserved/not reserved status for a pool of RowCache objects, e.g. in iterators.
  /// </summary>
  sealed class Qty
  {
    /// <summary>
    /// Cache state constant: In use.
    /// </summary>
    private readonly static int StateInUse = 1;

    /// <summary>
    /// Cache state constant: Handed out through the list of free keys.
    /// </summary>
    private readonly static int StateListed = 2;

    /// <summary>
    /// Cache state constant: Free for reservation.
    /// </summary>
    private readonly static int StateFree = 3;
    

    /// <summary>
    /// Constructs a new PageResultTracker instance.
    /// </summary>
    public Qty()
    {
      states = new QOa<int>();
    }
    
    /// <summary>
    /// Get the list of free pool keys and mark them as handed out.
    /// </summary>
    /// <returns>
    /// The list of keys.
    /// </returns>
    public QOa<string> b()
    {
      lock(sync)
      {
        QOa<string> keys = new QOa<string>();
        int index;
        for(index = 0;index < states.nM();index++)
        {
          // Only free positions are listed, and each is marked so that w will not reserve it until
          // d frees it again.
          if(states.To(index) == StateFree)
          {
            keys.Add(hh.gc(index));
            states.j(index, StateListed);
          }
        }
        return keys;
      }
    }
    
    /// <summary>
    /// Reserve an unused position in the item cache.
    /// </summary>
    /// <returns>
    /// The item cache position reserved for the caller; a new position is added if none is free.
    /// </returns>
    public int w()
    {
      lock(sync)
      {
        // Reuses the lowest free position first; the list only grows when every position is in use
        // or listed.
        int position = -1;
        int index;
        for(index = 0;index < states.nM();index++)
        {
          if(states.To(index) == StateFree)
          {
            position = index;
            break;
          }
        }
        if(-1 == position)
        {
          states.Add(StateInUse);
          position = states.nM() - 1;
        }
        else
        {
          states.j(position, StateInUse);
        }
        return position;
      }
    }
    
    /// <summary>
    /// Frees up a pool entry, e.g. when an iterator has been exhausted.
    /// </summary>
    /// <param name="position">
    /// The pool entry.
    /// </param>
    public void h(int position)
    {
      lock(sync)
      {
        // A position outside the list means it was never reserved here or the pool was cleared by
        // h() after it was reserved.
        if(position < 0 || position >= states.nM())
        {
          throw ac.h("MIRORELIterator", "Should not happen.");
        }
        states.j(position, StateFree);
      }
    }
    
    /// <summary>
    /// Make all handed out pool entries free again.
    /// </summary>
    public void d()
    {
      lock(sync)
      {
        int index;
        for(index = 0;index < states.nM();index++)
        {
          if(states.To(index) == StateListed)
          {
            states.j(index, StateFree);
          }
        }
      }
    }
    
    /// <summary>
    /// Clear the pool of entries.
    /// </summary>
    public void h()
    {
      lock(sync)
      {
        // Replaces the list rather than emptying it; positions reserved before this call no longer
        // exist, so releasing them later throws.
        states = new QOa<int>();
      }
    }
    
    /// <summary>
    /// Holds the state of each reserved row cache position.
    /// </summary>
    private QOa<int> states = null;

    /// <summary>
    /// Lock object for the item cache position reservation.
    /// </summary>
    private object sync = new object();
  }
}
