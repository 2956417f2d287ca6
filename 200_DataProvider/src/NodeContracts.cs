/*
 * Declares the node and child-list contracts of an expression tree, without implementations.
 * IMatchable is the root of the expression side: IExpression extends it, IBaseNode adds IElement,
 * and ITypeNode, IFunctionNode and IHandleNode build on IBaseNode. Child lists are IList<IElement>
 * with extra members (IChildCollection, then ISequence, IHashedChildren, IChildBucket and
 * IDerivedList), so any IBaseNode can be stored in them. IOrderedChildren is both such a list and
 * an IElement, so lists can nest. INode and IRootNode form a separate branch reached through
 * IHolder2.
 */
using System.Collections;
using System.Collections.Generic;

namespace DataProvider
{
  /// <summary>
  /// IBaseNode already extends IExpression, IMatchable and IElement, so listing them again adds no
  /// members; SetOwner here takes a QualifiedName, unlike INode.SetOwner, which takes an
  /// IConnectionHandler.
  /// </summary>
  internal interface ITypeNode : IBaseNode, IExpression, IMatchable, IElement
  {
    QualifiedName GetOwner();
    void SetOwner(QualifiedName owner);
    string GetName();
    Expression GetPrimaryExpression();
    Expression GetSecondaryExpression();
    bool IsResolved();
    void SetIndex(int index);
    int GetIndex();
    void SetColumn(int index, ConnectionSettings5 column);
    void SetExpression(IExpression expression);
    void SetLinked(ITypeNode node);
    void SetHidden(bool value);
    ITypeNode GetLinked();
    /// <summary>
    /// Takes an index and a NodeSet, the same type GetNodeSet returns.
    /// </summary>
    ITypeNode CreateCopy(int index, NodeSet nodes);
    int GetOrdinal();
    NodeSet GetNodeSet();
    SqlBuilder Rewrite(SqlBuilder builder);
  }

  internal interface IHolder2
  {
    INameResolver2 GetHolderNode();
  }

  internal interface INode : IHolder2
  {
    void SetBounds(int first, int second, int third, int fourth);
    IChildList GetParentList();
    int GetIndexValue();
    /// <summary>
    /// Receives the emit context, an index and a ConnectionSettings5 array, the array type
    /// GetItemsArray also returns.
    /// </summary>
    void Render(IEmitContext context, int index, ConnectionSettings5[] settings);
    void SetVisible(bool value);
    void Attach(INode node);
    /// <summary>
    /// SetEnabled and SetFlag return bool rather than void, so a caller can read a result back from
    /// the setter.
    /// </summary>
    bool SetEnabled(bool value);
    RecordList2<IChildCollection> SetChildren(RecordList2<IChildCollection> children);
    RecordList2<IChildCollection> GetChildBucket();
    int GetLevel();
    ConnectionSettings5[] GetItemsArray();
    bool SetFlag(bool value);
    bool IsRoot();
    bool IsComplete();
    void SetOwner(IConnectionHandler owner);
    IChildCollection ReplaceChildren(IChildCollection children);
    void SetBinding(QualifiedName table);
    ColumnKind GetCursor();
  }

  internal interface IChildList
  {
    RecordList2<IChildCollection> GetChildren();
  }

  internal interface INameResolver2
  {
    int GetIndex(string name);
    long GetLongValue(string name);
    int GetSymbolIndex(string name);
    int GetTypeIndex(string name);
  }

  /// <summary>
  /// IExpression does not extend IElement, yet Wrap, Unwrap and GetTarget hand back IElement
  /// values; GetRange returns a ConnectionSettings5 for two ints.
  /// </summary>
  internal interface IExpression : IMatchable
  {
    string GetText();
    IExpression GetParentExpression();
    void Link(IBaseNode first, IBaseNode second);
    RecordList2<IBaseNode> GetSubtree();
    bool IsLiteral();
    bool IsConstant();
    bool IsAssignment();
    bool IsReturn();
    bool IsSimple();
    bool IsNullable();
    bool IsStatic();
    bool IsAbstract();
    bool IsSealedExpression();
    void Bind(IBucketMap map);
    string GetLabel();
    string GetKind();
    int GetArity();
    void SetArity(int arity);
    int GetPriority();
    void SetPriority(int priority);
    ConnectionSettings5 GetRange(int first, int second);
    void Prepare(ICompilationContext context);
    IElement Wrap(IChildCollection children);
    IElement Unwrap(IChildCollection children);
    IExpression[] GetArguments();
    /// <summary>
    /// Overloads IMatchable.Matches(object); a call with a single IExpression argument binds to the
    /// inherited object overload, because this one also needs a context.
    /// </summary>
    bool Matches(IExpression expression, ICompilationContext context);
    void Append(IElement element);
    IElement GetTarget();
    void Reset();
  }

  /// <summary>
  /// Adds its own count, positional read and add/remove members next to the inherited
  /// IList&lt;IElement&gt; members such as Count, the indexer and RemoveAt, so RemoveAt2 and
  /// RemoveAt are separate members an implementation must supply.
  /// </summary>
  internal interface IChildCollection : IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, IEnumerable
  {
    int GetCount();
    int GetCapacity();
    IElement GetAt(int index);
    void AddItem(IElement item);
    void RemoveItem(IElement item);
    IChildCollection GetSlice();
    void AddRange(IChildCollection items);
    int GetFree();
    void RemoveAt2(int index);
  }

  /// <summary>
  /// Because it is both a list of IElement and an IElement itself, an ordered list can be placed
  /// inside another child list.
  /// </summary>
  internal interface IOrderedChildren : IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, IEnumerable, IElement
  {
    int GetCount();
    IElement GetAt(int index);
    void AddItem(IElement item);
    int CompareOrdered(IOrderedChildren other, ICompilationContext context);
    void SetSorted(bool value);
  }

  internal interface IElement
  {
    object GetValue();
    void SetValue(object value);
    void SetData(object data);
    bool IsEmpty();
    /// <summary>
    /// Comparison takes an ICompilationContext, as CompareOrdered and CompareSequence do, so these
    /// types don't rely on IComparable for ordering.
    /// </summary>
    int CompareTo(IElement other, ICompilationContext context);
    int GetHash();
    int GetDepth();
  }

  internal interface IFunctionNode : IBaseNode, IExpression, IMatchable, IElement
  {
    void Resolve(IChildCollection children, int index, bool value);
    bool IsFunction();
    bool IsCallable();
    IChildCollection GetReturnList();
  }

  internal interface IMatchable
  {
    void Assign(object value);
    bool Matches(object value);
    bool MatchesAny(RecordList2<object> values);
  }

  internal interface IBaseNode : IExpression, IMatchable, IElement
  {
    bool IsLeaf();
    bool IsTerminal();
  }

  internal interface ISequence : IChildCollection, IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, IEnumerable
  {
    int CompareSequence(ISequence other, ICompilationContext context);
    ISequence Clone();
    void AppendSequence(ISequence other);
  }

  internal interface IRootNode : INode, IHolder2
  {
    void Initialize(IContainerNode container);
  }

  internal interface IHashedChildren : IChildCollection, IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, IEnumerable
  {
    void Compact();
    IChildCollection Snapshot();
    void Merge(IChildCollection children);
    /// <summary>
    /// Redeclaring GetHashCode makes it an interface member; a class's public override of
    /// object.GetHashCode satisfies it implicitly.
    /// </summary>
    int GetHashCode();
    int Length();
  }

  internal interface IDerivedElement : IElement
  {
    IDerivedElement GetWindowAt(int index);
    int GetDerivedCount();
    bool IsDerivedBase();
  }

  /// <summary>
  /// An interface can only inherit interfaces, so ResultSet must be one for this to compile.
  /// </summary>
  internal interface IContainerNode : ResultSet
  {
    void SetItems(ConnectionSettings5[] items);
    void SetChildLists(RecordList2<IChildCollection> lists);
    bool IsOpen();
    void Dispose3();
  }

  internal interface IDerivedList : IChildBucket, IChildCollection, IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, IEnumerable
  {
    RecordList2<IChildCollection> GetItemsView();
  }

  internal interface INodeMatcher : IExpression, IMatchable
  {
    RecordList2<IExpression> CollectInputs(RecordList2<IExpression> inputs);
    IElement MergeNodes(IChildCollection first, IChildCollection second, int index);
    void Replace(IChildCollection children, int index);
    RecordList2<IChildCollection> FindMatches(ICompilationContext context);
    void Skip(int count);
    bool HasMatch();
  }

  internal interface IHandleNode : ITypeNode, IBaseNode, IExpression, IMatchable, IElement
  {
    /// <summary>
    /// Overloads IExpression.Bind(IBucketMap) with a QualifiedName parameter.
    /// </summary>
    void Bind(QualifiedName table);
  }

  internal interface IChildBucket : IChildCollection, IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, IEnumerable
  {
    bool IsSealed();
    void Seal();
    /// <summary>
    /// Returns IEntryList, the key type of IBucketMap, whose values are IChildBucket.
    /// </summary>
    IEntryList GetCookie();
  }

  internal interface IParentLink
  {
    /// <summary>
    /// Attach and Detach take the parent collection as an argument, and GetParent returns that same
    /// type.
    /// </summary>
    void Attach(IChildCollection parent);
    void Detach(IChildCollection parent);
    IChildCollection GetParent();
    int GetLinkDepth();
    void Unlink();
  }
}
