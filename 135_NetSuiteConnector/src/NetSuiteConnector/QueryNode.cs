/*
 * Data holders for a parsed query tree and its scopes. QueryNode carries string parts that default
 * to empty and one optional Child. BranchNode adds lists of child nodes and arguments, and MapNode
 * adds a value list and a pairs table that starts null. Scope links a parent to child scopes with
 * attribute and option tables. CopyTo copies one node into an existing target.
 */
using System;
using System.Collections.Generic;

namespace NetSuiteConnector
{
  internal class QueryNode {
  public QueryNode Child = null;
  public string Catalog = "";
  public string Table = "";
  public string Column = "";
  public string Alias = "";
  public string Owner = "";
  public string Prefix = "";
  public string Target = "";
  public string Source = "";
  public string Label = "";
  public string Function = "";
  public string Parent = "";
  public string Expression = "";
  public string Body = "";
  public bool IsDistinct = false;

    /// <summary>
    /// If the target has no child and this node has one, a child of the same runtime kind is
    /// created first so the recursive copy below can fill it. A child the target already has is
    /// reused whatever its kind, and when this node has no child the target keeps its own.
    /// </summary>
    public void CopyTo(QueryNode target) {
      bool a1 = target.Child != null || Child == null;
      if (!a1) {
        a1 = !(Child is BranchNode);
        if (!a1) {
          target.Child = new BranchNode();
        } else {
          a1 = !(Child is MapNode);
          if (!a1) {
            target.Child = new MapNode();
          } else {
            target.Child = new QueryNode();
          }
        }
      }

      a1 = target.Child == null || Child == null;
      if (!a1) {
        Child.CopyTo(target.Child);
      }

      // BranchNode and MapNode lists are not copied.
      target.Catalog = Catalog;
      target.Table = Table;
      target.Column = Column;
      target.Body = Body;
      target.Alias = Alias;
      target.Owner = Owner;
      target.Prefix = Prefix;
      target.Target = Target;
      target.Source = Source;
      target.Label = Label;
      target.Function = Function;
      target.Parent = Parent;
      target.Expression = Expression;
      target.IsDistinct = IsDistinct;
    }

    public QueryNode() {
    }
  }

  internal class BranchNode : QueryNode {
    public ItemList2<QueryNode> Children = new ItemList2<QueryNode>();


    public ItemList2<QueryNode> Arguments = new ItemList2<QueryNode>();

    public BranchNode() {
    }
  }

  internal class MapNode : QueryNode {
    public ItemList2<string> Values = new ItemList2<string>();


    public LookupTable<string, string> Pairs = null;

    public MapNode() {
    }
  }

  internal class Scope
  {
    public ItemList2<Scope> ChildScopes = new ItemList2<Scope>();

    public LookupTable<string, string> Attributes = new LookupTable<string, string>();

    public LookupTable<string, string> Options = new LookupTable<string, string>();

    /// <summary>
    /// Name defaults to null while ScopeAlias and Kind default to empty, so code reading Name must
    /// handle null.
    /// </summary>
    public string Name = null;

    public string ScopeAlias = "";

    public string Kind = "";

    public Scope Parent = null;

    public Scope()
    {
    }
  }

}
