/*
 * Keeps a container node's children as a doubly linked list, with the first child, the last child
 * and a count that the numeric predicate bound in Ext.M relies on. mbp makes this node the child's
 * parent and links the child after the current last one. Qh with position 1 instead restarts the
 * list with that child alone.
 */
namespace cjo240E
{
  internal class ExE : Ext
  {
    private Ext first=null;
    private Ext last=null;
    private int count=0;
 
    public override int mbR() 
    {
      return count;
    }

    public override Ext mbE() {
      return first;
    }

    public override Ext mbS() {
      return last;
    }

    public override int mvF() {
      return 0;
    }

    public override void mbp(Ext e) 
    {
      e.w(this);
      InsertAfter(last, e);
    }

    public override void Qh(Ext e, int p) 
    {
      e.w(this);
      // Position 1 replaces the whole list with e and sets count to 1, so the earlier children are
      // no longer reachable from this node.
      if (p==1) {
        first=last=e;
        count=1;
      }
      else
        mbp(e);
    }

    /// <summary>
    /// Adds the given node after the supplied node, or as the
    /// first node when no node is supplied.
    /// </summary>
    private void InsertAfter(Ext after, Ext node) 
    {
      ++count;
      if (first==null || last==null || after==null)
        AddFirst(node);
      else {
        Ext following = after.k();
        after.q(node);
        node.q(following);
        if (following==null) last=node;
      }
    }

    private void AddFirst(Ext e) 
    {    
      Ext head=first;
      if (head==null) {
        first=last=e;
        e.M(null);
        e.q(null);
      }
      else {
        e.q(head);
        e.M(null);
        head.M(e);
        first=e;
      }
    }
  }
}
