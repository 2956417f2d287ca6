/*
 * Keeps a map from decision node to disjunction, ordered by the writer cursor's comparer, plus a
 * NodeState for each node. Apply, ApplyDifference and RestrictTo each build a new set by running
 * Disjoin, Conjoin or Negate node by node. They drop nodes whose result is null and return null
 * when none survive, merging states through MergeStates. Prune removes nodes from this set in
 * place, and AdjustCounts shifts the nodes whose label matches a query alias.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting {
  internal partial class NodeSet:ComparerSortedMap<DecisionNode,Disjunction> {
    private readonly IWriterCursor cursor;
    /// <summary>
    /// Per-node state kept beside the map; a node missing here reads as Full through GetState.
    /// </summary>
    private readonly PropertyDictionary<DecisionNode,NodeState> states;
    public NodeSet(DecisionNode node,Disjunction disjunction,IWriterCursor writerCursor):this(node,disjunction,writerCursor,NodeState.Full) {
    }
    /// <summary>
    /// Keys are ordered by writerCursor.GetComparer(), whose result must also be an
    /// IComparer&lt;DecisionNode&gt; or the cast throws; a set always starts with one entry.
    /// </summary>
    public NodeSet(DecisionNode node,Disjunction disjunction,IWriterCursor writerCursor,NodeState state):base((IComparer<DecisionNode>)writerCursor.GetComparer()) {
      cursor=writerCursor;
      states=new PropertyDictionary<DecisionNode,NodeState>();
      AddEntry(node,disjunction,state);
    }
    /// <summary>
    /// Reduces all node states to one: any Mixed, or two different states, gives Mixed; otherwise
    /// the shared state is returned, and an empty or all-Unknown set gives Full. Example: Full and
    /// Full give Full, while Full and Partial give Mixed.
    /// </summary>
    public new NodeState GetCount() {
      NodeState common=NodeState.Unknown;
      foreach (DecisionNode node in Keys) {
        NodeState state=GetState(node);
        bool check;
        check=(state==NodeState.Mixed);
        if (!check) {
          check=(common==NodeState.Unknown);
          if (!check) {
            check=(common==state);
            if (!check) {
              return NodeState.Mixed;
            }
          }
          else {
            common=state;
          }
        }
        else {
          return NodeState.Mixed;
        }
      }
      return (common==NodeState.Unknown?NodeState.Full:common);
    }
    private NodeState GetState(DecisionNode node) {
      NodeState state=GetState(node,NodeState.Full);
      return state;
    }
    private NodeState GetState(DecisionNode node,NodeState fallback) {
      NodeState state=(states.ContainsKey(node)?states.Y(node):fallback);
      return state;
    }
    private void AddEntry(DecisionNode node,Disjunction disjunction,NodeState state) {
      Replace22(node,disjunction);
      states.W(node,state);
    }
    /// <summary>
    /// Unknown yields to the other state, and two known states give that state when equal, else
    /// Mixed. Example: Unknown and Partial give Partial, while Partial and Full give Mixed.
    /// </summary>
    private NodeState MergeStates(NodeState first,NodeState second) {
      NodeState result;
      bool check;
      check=(first!=NodeState.Unknown);
      if (!check) {
        result=second;
      }
      else {
        check=(second!=NodeState.Unknown);
        if (!check) {
          result=first;
        }
        else {
          result=(first==second?first:NodeState.Mixed);
        }
      }
      return result;
    }
    /// <summary>
    /// Own nodes are disjoined with other's disjunction for the same key, or with null when other
    /// is null or lacks that key. Their state merges the own state with other's, and a key missing
    /// in other falls back to the own state. Nodes found only in other are disjoined with null and
    /// keep other's state.
    /// </summary>
    public NodeSet Apply(NodeSet other,Mode mode,TableMetaDataResolver resolver) {
      Check.W(mode==Mode.Loose||mode==Mode.Strict);
      NodeSet result=null;
      foreach (DecisionNode node in Keys) {
        Disjunction own=GetValue22(node);
        Disjunction others=(other!=null&&other.ContainsKey(node)?other.GetValue22(node):null);
        Disjunction combined=own.Disjoin(others,mode,resolver,cursor);
        bool check;
        check=(combined==null);
        if (!check) {
          NodeState state;
          check=(other==null);
          if (!check) {
            NodeState ownState=GetState(node);
            NodeState otherState=other.GetState(node,ownState);
            state=MergeStates(ownState,otherState);
          }
          else {
            state=GetState(node);
          }
          check=(result==null);
          if (!check) {
            result.AddEntry(node,combined,state);
          }
          else {
            result=new NodeSet(node,combined,cursor,state);
          }
        }
      }
      bool hasOther;
      hasOther=(other!=null);
      if (!hasOther) {
      }
      else {
        foreach (DecisionNode node in other.Keys) {
          hasOther=ContainsKey(node);
          if (!hasOther) {
            Disjunction remaining=other.GetValue22(node);
            remaining=remaining.Disjoin(null,mode,resolver,cursor);
            hasOther=(remaining==null);
            if (!hasOther) {
              NodeState state=other.GetState(node);
              hasOther=(result==null);
              if (!hasOther) {
                result.AddEntry(node,remaining,state);
              }
              else {
                result=new NodeSet(node,remaining,cursor,state);
              }
            }
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Works like Apply but with Conjoin. A node on both sides gets Full merged with both states,
    /// so Full and Full stay Full while any Partial turns Mixed. A node on one side only gets
    /// Partial merged with its state, so Full becomes Mixed and Partial stays Partial.
    /// </summary>
    public NodeSet ApplyDifference(NodeSet other,Mode mode,TableMetaDataResolver resolver) {
      Check.W(mode==Mode.Loose||mode==Mode.Strict);
      NodeSet result=null;
      foreach (DecisionNode node in Keys) {
        Disjunction own=GetValue22(node);
        Disjunction others=(other!=null&&other.ContainsKey(node)?other.GetValue22(node):null);
        Disjunction combined=own.Conjoin(others,mode,resolver,cursor);
        bool check;
        check=(combined==null);
        if (!check) {
          NodeState state;
          check=(other!=null&&other.ContainsKey(node));
          if (!check) {
            state=MergeStates(NodeState.Partial,GetState(node));
          }
          else {
            NodeState ownState=GetState(node);
            NodeState otherState=other.GetState(node);
            state=MergeStates(NodeState.Full,MergeStates(ownState,otherState));
          }
          check=(result==null);
          if (!check) {
            result.AddEntry(node,combined,state);
          }
          else {
            result=new NodeSet(node,combined,cursor,state);
          }
        }
      }
      bool hasOther;
      hasOther=(other!=null);
      if (!hasOther) {
      }
      else {
        foreach (DecisionNode node in other.Keys) {
          hasOther=ContainsKey(node);
          if (!hasOther) {
            Disjunction remaining=other.GetValue22(node);
            NodeState state=MergeStates(NodeState.Partial,other.GetState(node));
            remaining=remaining.Conjoin(null,mode,resolver,cursor);
            hasOther=(remaining==null);
            if (!hasOther) {
              hasOther=(result==null);
              if (!hasOther) {
                result.AddEntry(node,remaining,state);
              }
              else {
                result=new NodeSet(node,remaining,cursor,state);
              }
            }
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Negates each node's disjunction and keeps its state, dropping nodes whose negation is null;
    /// returns null when nothing is left.
    /// </summary>
    public NodeSet RestrictTo(Mode mode,TableMetaDataResolver resolver) {
      NodeSet result=null;
      foreach (DecisionNode node in Keys) {
        Disjunction own=GetValue22(node);
        Disjunction restricted=own.Negate(mode,resolver,cursor);
        bool check;
        check=(restricted==null);
        if (!check) {
          NodeState state=GetState(node);
          check=(result==null);
          if (!check) {
            result.AddEntry(node,restricted,state);
          }
          else {
            result=new NodeSet(node,restricted,cursor,state);
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Every node labelled with the query's alias gets SetValue(offset), whether it is a
    /// disjunction's own node or sits in an entry of its conjunctions. That shift happens once per
    /// node, so a node reached twice moves only once. The finally blocks dispose both enumerators
    /// even if a call throws.
    /// </summary>
    public void AdjustCounts(SelectQuery query,int offset) {
      foreach (Disjunction disjunction in Values) {
        DecisionNode node=disjunction.GetExpression();
        bool check=!StringUtil.NamesEqual(node.GetLabel(),query.GetAlias());
        if (!check) {
          node.SetValue(offset);
        }
        RowEnumerator<Conjunction> conjunctions=((ResultList<Conjunction>)disjunction).c();
        try {
          while (conjunctions.MoveNext()) {
            Conjunction conjunction=conjunctions.Current;
            RowEnumerator<NodeEntry> entries=conjunction.c();
            try {
              while (entries.MoveNext()) {
                NodeEntry entry=entries.Current;
                DecisionNode entryNode=entry.GetNode();
                check=!StringUtil.NamesEqual(entryNode.GetLabel(),query.GetAlias());
                if (!check) {
                  entryNode.SetValue(offset);
                }
              }
            }
            finally {
              check=(entries!=null);
              if (!check) {
              }
              else {
                ((IDisposable)entries).Dispose();
              }
            }
          }
        }
        finally {
          check=(conjunctions!=null);
          if (!check) {
          }
          else {
            ((IDisposable)conjunctions).Dispose();
          }
        }
      }
    }
    /// <summary>
    /// A node is removable when its disjunction's ra() is above 0 and Project(mode) returns null.
    /// Removable nodes are collected first and removed after the loop, so Keys is not changed while
    /// it is being enumerated.
    /// </summary>
    public NodeSet Prune(Mode mode) {
      ResultList<DecisionNode> removable=null;
      foreach (DecisionNode node in Keys) {
        Disjunction disjunction=GetValue22(node);
        bool check;
        check=(disjunction.ra()<=0||disjunction.Project(mode)!=null);
        if (!check) {
          check=(removable==null);
          if (!check) {
          }
          else {
            removable=new ResultList<DecisionNode>();
          }
          removable.Add(node);
        }
      }
      bool found;
      found=(removable==null);
      // With no removable node, this set is returned untouched. When removable.ra() equals the
      // base count, nothing is removed and null is returned. Otherwise the nodes are removed here
      // and this set is returned.
      if (!found) {
        found=(removable.ra()!=base.GetCount());
        NodeSet result;
        if (!found) {
          result=null;
        }
        else {
          RowEnumerator<DecisionNode> nodes=removable.c();
          try {
            while (nodes.MoveNext()) {
              DecisionNode removed=nodes.Current;
              Remove(removed);
            }
          }
          finally {
            found=(nodes!=null);
            if (!found) {
            }
            else {
              ((IDisposable)nodes).Dispose();
            }
          }
          result=this;
        }
        return result;
      }
      return this;
    }
    /// <summary>
    /// Returns the writer cursor the set was built with; Apply and the other builders pass it on to
    /// every new set.
    /// </summary>
    public IWriterCursor GetComparer() {
      IWriterCursor result=cursor;
      return result;
    }
  }
}
