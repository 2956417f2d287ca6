using EvdeFen.Client.System.IO;
using System;

namespace caldeRa
{
  /// <summary>
  /// Implementation for Distinct ASG node.
  /// </summary>
  class RTP : RTT
  {
    private RGT<int, RGT<object, object>> uniqueMap = new RGT<int, RGT<object, object>>();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="source">Parent node</param>
    /// <param name="schema">Schema for the node</param>
    public RTP(kEG source, RCN schema) : base("DISTINCT", schema)
    {
      xg(source);
    }

    /// <summary>
    /// Adds a child node.
    /// </summary>
    /// <param name="index">Index of the child to be added</param>
    /// <param name="node">Node to be added</param>
    public override void ak(RCW index, RCW node)
    {
      // A bare "*" argument is rejected under DISTINCT.
      if (node != null && node is RGq && RaL.l(((RGq)node).wv(), "*"))
      {
        throw new Exception("Incorrect syntax near '*': " + FQ());
      }

      base.ak(index, node);
    }

    /// <summary>
    /// Resets the node for evaluation.
    /// </summary>
    /// <param name="vlh">EVL Holder.</param>
    public override void xQ(RGs vlh)
    {
      base.xQ(vlh);

      // Only the inner sets are emptied, so a re-run starts with no rows seen while the per-table
      // entries stay in place.
      foreach (RGT<object, object> vMap in this.uniqueMap.Values)
      {
        vMap.Clear();
      }
    }

    /// <summary>
    /// Passes the evaluation value on to the source node.
    /// </summary>
    /// <param name="vlh">Evaluation value</param>
    public override void xP(int vlh)
    {

      if (Fx() != null)
      {
        Fx().xP(vlh);
      }
    }

    /// <summary>
    /// Looks up the node specified. Because this node is a DISTINCT node,
    /// this method returns the placeholder tuple if the node has been looked up before.
    /// </summary>
    /// <param name="n">Node to be looked up.</param>
    /// <returns>Result of lookup.</returns>
    protected override RMZ Fx(RMZ n)
    {
      // Null or empty input yields the placeholder, and it is not recorded as a seen value.
      if (n == null || n.Fn())
      {
        return dummy;
      }

      // Without a usable source table, the shared fake table supplies the key, so all such rows
      // share one seen-set.
      RCG tab = Fx() != null && Fx().FE() ? ((RCq)Fx()).sa() : FakeRSB;
      if (!this.uniqueMap.ContainsKey(tab.sQ()))
      {
        this.uniqueMap.N(tab.sQ(), new RGT<object, object>());
      }
      // Rows are tracked per source table key, so equal values from different tables are not
      // treated as duplicates.
      RGT<object, object> vMap = this.uniqueMap.b(tab.sQ());
      // A value already seen returns the placeholder tuple, which marks the row as filtered out
      // rather than ending the scan.
      if (vMap.ContainsKey(n.Fa()))
      {
        return dummy;
      }

      vMap.N(n.Fa(), dummy);
      return n;
    }

    /// <summary>
    /// Unloads the tuple.
    /// </summary>
    /// <param name="t">Tuple to be unloaded.</param>
    /// <returns>Tuple that was unloaded.</returns>
    protected override RMZ FU(RMZ t)
    {
      return t;
    }

    private static RMZ dummy = RCY.Y;

    private static RCG FakeRSB = new RCT(0);
  }
}
