/*
 * Maps each select query to its node set. A second set for the same query is merged in with a
 * Loose Apply, and a slice is cut by running Apply, Prune and AdjustCounts in that order.
 */
namespace QueryRewriting {
  internal class NodeTable:PropertyDictionary<SelectQuery,NodeSet> {
    /// <summary>
    /// Returns null only when both sets are null; otherwise Apply runs on the first non-null set
    /// with the other as its argument.
    /// </summary>
    public static NodeSet CombineNodes(NodeSet first,NodeSet second,Mode mode,TableMetaDataResolver resolver) {
      NodeSet result;
      bool check=(first!=null);
      if (!check) {
        check=(second!=null);
        if (!check) {
          result=null;
        }
        else {
          result=second.Apply(first,mode,resolver);
        }
      }
      else {
        result=first.Apply(second,mode,resolver);
      }
      return result;
    }
    /// <summary>
    /// With no first set, the second set is conjoined on its own, so each of its nodes gets a
    /// Partial-merged state.
    /// </summary>
    public static NodeSet CombineNodesDiff(NodeSet first,NodeSet second,Mode mode,TableMetaDataResolver resolver) {
      NodeSet result;
      bool check=(first!=null);
      if (!check) {
        check=(second!=null);
        if (!check) {
          result=null;
        }
        else {
          result=second.ApplyDifference(null,mode,resolver);
        }
      }
      else {
        result=first.ApplyDifference(second,mode,resolver);
      }
      return result;
    }
    /// <summary>
    /// A null set is ignored, and if the merged result is null the stored set stays as it was.
    /// </summary>
    public void AddNode(SelectQuery query,NodeSet nodes,TableMetaDataResolver resolver) {
      NodeSet existing;
      bool check=!(nodes==null);
      if (!check) {
      }
      else {
        existing=(ContainsKey(query)?Y(query):null);
        check=!(existing==null);
        if (!check) {
          W(query,nodes);
        }
        else {
          existing=CombineNodes(existing,nodes,Mode.Loose,resolver);
          check=(existing==null);
          if (!check) {
            W(query,existing);
          }
        }
      }
    }
    /// <summary>
    /// Prune runs on the new set that Apply builds, not on the stored one, and a negative offset
    /// skips AdjustCounts.
    /// </summary>
    public NodeSet SliceNode(SelectQuery query,int offset,Mode mode,TableMetaDataResolver resolver) {
      NodeSet nodes=(ContainsKey(query)?Y(query):null);
      nodes=(nodes==null?null:nodes.Apply(null,mode,resolver));
      NodeSet result;
      bool check;
      check=(nodes==null);
      if (!check) {
        nodes=nodes.Prune(mode);
      }
      check=(nodes==null||offset<0);
      if (!check) {
        nodes.AdjustCounts(query,offset);
      }
      result=nodes;
      return result;
    }
  }
}
