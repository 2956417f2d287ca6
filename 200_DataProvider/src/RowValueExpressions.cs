/*
 * Builds ordered lists of child expressions that compare element by element, can carry
 * per-position weights, take nullability, staticness and similar flags from an optional parent
 * expression, and can be copied, wrapped and searched. Prepare must run before CompareOrdered,
 * because it pads the weight arrays that CompareOrdered indexes by position. ContainsEquivalent
 * scans linearly until a long list has been searched often enough, then builds a lookup cache and
 * uses it from then on. RowSetExpr adds tracking of derived, windowed elements, and its NextRowSet
 * hands out one concrete row set per window position until the positions run out.
 */
using System;

namespace DataProvider {
/// <summary>
/// Base for every list node here; children are held and enumerated through ValueSequence, and most
/// IExpression queries answer false or null, or defer to the parent.
/// </summary>
internal abstract class ExprListNode : ValueSequence, IBaseNode, IExpression, IMatchable, IOrderedChildren {
    /// <summary>
    /// Shared counter; each constructor call takes the current value as the base id and increments
    /// it, so ids grow in construction order.
    /// </summary>
    private static int nextId = 0;
    private IExpression parentExpression;
    private bool sorted;
    private string text;
    /// <summary>
    /// Per-position multipliers applied by CompareOrdered; null until Prepare or SetWeights
    /// supplies them.
    /// </summary>
    private int[] weights;
    /// <summary>
    /// Extra multipliers that CompareOrdered applies only when either compared element at that
    /// position is empty.
    /// </summary>
    private int[] secondaryWeights;
    /// <summary>
    /// Counts linear ContainsEquivalent searches on lists longer than ten elements; once it passes
    /// ten, the cache below is built.
    /// </summary>
    private int lookupCount;
    private OrderedCacheNode cache;
    /// <summary>
    /// Always yields a RowSetExpr, whatever subclass calls it; CreateCopy and NextRowSet both build
    /// their copies through here.
    /// </summary>
    public static RowSetExpr Create(bool a, string c, IExpression f, int[] l, int[] u) {
        RowSetExpr w = new RowSetExpr(a, c, f, l, u);
        return w;
    }
    /// <summary>
    /// Stays -1 until SetPriority is called.
    /// </summary>
    private int priority = -1;
    protected ExprListNode(string a, IExpression c, bool f, int[] l, int[] u) : base(nextId++) {
        parentExpression = c;
        sorted = f;
        text = a;
        weights = l;
        secondaryWeights = u;
    }
    protected ExprListNode(string a, IExpression c) : this(a, c, false, null, null) {
    }
    protected ExprListNode(string a, IExpression c, bool f) : this(a, c, f, null, null) {
    }
    /// <summary>
    /// Returns the input unchanged when it already covers every element; otherwise copies what it
    /// has and fills the rest with 1, e.g. {3} for three elements gives {3,1,1} and null gives
    /// {1,1,1}.
    /// </summary>
    private int[] PadWeights(int[] a) {
        int[] c;
        if (a != null && a.Length >= Length()) {
            c = a;
        } else {
            int[] f = new int[Length()];
            int l = 0;
            for (; a != null && l < a.Length; l++) {
                f[l] = a[l];
            }
            for (; l < f.Length; l++) {
                f[l] = 1;
            }
            c = f;
        }
        return c;
    }
    /// <summary>
    /// Hides the base member with new, so it only answers with the sorted flag when called through
    /// this type; NextRowSet uses it to carry the flag into its copies.
    /// </summary>
    protected new bool CreateEnumerator() {
        bool a = sorted;
        return a;
    }

    protected int[] GetWeights() {
        int[] a = weights;
        return a;
    }

    protected int[] GetSecondaryWeights() {
        int[] a = secondaryWeights;
        return a;
    }

    public void SetSorted(bool a) {
        sorted = a;
    }

    public void Assign(object a) {
        
    }
    /// <summary>
    /// Tests only the direct children from GetSubtree; the first child that matches ends the
    /// search.
    /// </summary>
    public bool Matches(object a) {
        if (a == null) {
            return false;
        }
        foreach (IBaseNode f in GetSubtree()) {
            if (((IMatchable)f).Matches(a)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// True when any item in the list matches this node; a null list or an empty one gives false.
    /// </summary>
    public bool MatchesAny(RecordList2<object> a) {
        if (a == null) {
            return false;
        }
        foreach (object f in a) {
            if (this.Matches(f)) {
                return true;
            }
        }
        return false;
    }

    public virtual IOrderedChildren CreateCopy(bool a) {
        IOrderedChildren c = Create(a, text, null, weights, secondaryWeights);
        return c;
    }

    public IExpression GetParentExpression() {
        IExpression a = parentExpression;
        return a;
    }
    /// <summary>
    /// With a null anchor, c is appended; otherwise c replaces the element that is the same
    /// reference as a, at the same index. Nothing changes if a is not found, and the method returns
    /// right after the edit so enumeration does not continue over the changed list.
    /// </summary>
    public virtual void Link(IBaseNode a, IBaseNode c) {
        if (a == null) {
            Add(c);
        } else {
            int f = 0;
            foreach (IElement l in this) {
                if (l == a) {
                    Remove(a);
                    InsertAt(f, (IElement)c);
                    return;
                }
                f++;
            }
        }
    }

    /// <summary>
    /// An empty list counts as literal, since no child fails the check.
    /// </summary>
    public bool IsLiteral() {
        foreach (IElement a in this) {
            if (!((IExpression)a).IsLiteral()) {
                return false;
            }
        }
        return true;
    }
    public virtual bool IsConstant() {
        bool a = false;
        return a;
    }
    public virtual bool IsAssignment() {
        bool a = false;
        return a;
    }
    public bool IsReturn() {
        bool a = false;
        return a;
    }
    public bool IsSimple() {
        bool a = false;
        return a;
    }
    /// <summary>
    /// These four flags read false whenever there is no parent expression.
    /// </summary>
    public bool IsNullable() {
        bool a = this.GetParentExpression() != null && this.GetParentExpression().IsNullable();
        return a;
    }
    public bool IsStatic() {
        bool a = this.GetParentExpression() != null && this.GetParentExpression().IsStatic();
        return a;
    }
    public virtual bool IsAbstract() {
        bool a = this.GetParentExpression() != null && this.GetParentExpression().IsAbstract();
        return a;
    }
    public virtual bool IsSealedExpression() {
        bool a = this.GetParentExpression() != null && this.GetParentExpression().IsSealedExpression();
        return a;
    }

    public virtual void Bind(IBucketMap a) {
        
    }
    ///
    ///<summary>Adjust the columnCollations structure, based on the data held. </summary>
    ///
    public virtual void Prepare(ICompilationContext a) {
        weights = this.PadWeights(weights);
        secondaryWeights = this.PadWeights(secondaryWeights);
        foreach (IElement c in this) {
            ((IBaseNode)c).Prepare(a);
        }
    }
    /// <summary>
    /// A substitute from GetSubstitute wins outright; otherwise each child is wrapped into a copy
    /// that keeps the sorted flag, and the copy is passed to the AddCopied hook before being
    /// returned.
    /// </summary>
    public virtual IElement Wrap(IChildCollection a) {
        IElement c = GetSubstitute();
        IElement w;
        if (c != null) {
            w = c;
        } else {
            IOrderedChildren f = this.CreateCopy(sorted);
            foreach (IElement l in this) {
                IElement u = ((IBaseNode)l).Wrap(a);
                f.AddItem(u);
            }
            AddCopied(f);
            w = f;
        }
        return w;
    }
    public virtual IElement Unwrap(IChildCollection a) {
        IElement c = this;
        return c;
    }
    /// <summary>
    /// Builds an unsorted copy whose children are the unwrapped forms of this node's children; this
    /// node itself is left unchanged.
    /// </summary>
    public IElement TransformChildren(IChildCollection a) {
        IOrderedChildren c = this.CreateCopy(false);
        foreach (IElement f in this) {
            c.AddItem(((IBaseNode)f).Unwrap(a));
        }
        IElement l = c;
        return l;
    }

    public void SetValue(object a) {
        
    }

    public void SetData(object a) {
        
    }

    /// <summary>
    /// True when every child is empty, and also for a list with no children.
    /// </summary>
    public bool IsEmpty() {
        foreach (IElement a in this) {
            if (!a.IsEmpty()) {
                return false;
            }
        }
        return true;
    }
    protected virtual void AddCopied(IElement a) {
        
    }
    protected virtual IElement GetSubstitute() {
        IElement a = null;
        return a;
    }
    protected virtual int CompareHash(IElement a) {
    	return this.GetHashCode().CompareTo(a.GetHashCode());
    }
    /// <summary>
    /// A null argument gives int.MaxValue and the same reference gives 0; any other argument must
    /// be an IOrderedChildren.
    /// </summary>
    public virtual int CompareTo(IElement a, ICompilationContext c) {
        int ab;
        if (a == null) {
            ab = int.MaxValue;
        } else if (this == a) {
            ab = 0;
        } else {
            // When the context is not alive, differing hash codes decide the order at once, and
            // positions are compared only if the hashes tie.
            if (!c.IsAlive()) {
                int f = this.CompareHash(a);
                if (f != 0) {
                    return f;
                }
            }
            IOrderedChildren l = (IOrderedChildren)a;
            // Only this list's length is walked, so a longer argument whose first elements are all
            // equal still compares as 0.
            for (int u = 0; u < Length(); u++) {
                IElement w = GetAt(u);
                IElement z = l.GetAt(u);
                int aa = w.CompareTo(z, c);
                if (aa != 0) {
                    return aa;
                }
            }
            ab = 0;
        }
        return ab;
    }
    /// <summary>
    /// The first unequal position decides the result, scaled by its weight; e.g. a child result of
    /// -1 with weight 2 and secondary weight 3, where one side is empty, gives -1*2*3 = -6.
    /// </summary>
    public virtual int CompareOrdered(IOrderedChildren a, ICompilationContext c) {
        int z;
        if (a == null) {
            z = int.MaxValue;
        } else if (this == a) {
            z = 0;
        } else {
            for (int f = 0; f < Length(); ++f) {
                IElement l = GetAt(f);
                IElement u = a.GetAt(f);
                int w = l.CompareTo(u, c);
                if (w != 0) {
                    w = w * weights[f];
                    if (u.IsEmpty() || l.IsEmpty()) {
                        w = w * secondaryWeights[f];
                    }
                    return w;
                }
            }
            // With all positions equal, unsorted lists are ordered by count difference and sorted
            // lists compare as equal.
            z = !(sorted) ? this.GetCount() - a.GetCount() : 0;
        }
        return z;
    }

    public int GetHash() {
        int a = BoundFactory.DefaultSettings.HashKind.ToCode();
        return a;
    }

    public int GetDepth() {
        int a = -99;
        return a;
    }

    /// <summary>
    /// Holds only the direct children, not deeper descendants, in a new list built on every call.
    /// </summary>
    public RecordList2<IBaseNode> GetSubtree() {
        RecordList2<IBaseNode> a = new RecordList2<IBaseNode>();
        foreach (IElement c in this) {
            a.Add((IBaseNode)c);
        }
        RecordList2<IBaseNode> f = a;
        return f;
    }
    public string GetLabel() {
        string a = null;
        return a;
    }

    public string GetKind() {
        string a = null;
        return a;
    }

    public int GetPriority() {
        int a = priority;
        return a;
    }

    public virtual void SetPriority(int a) {
        priority = a;
    }

    public void SetArity(int a) {
        
    }
    
    public int GetArity() {
        int a = int.MaxValue;
        return a;
    }
    
    /// <summary>
    /// An out-of-range index c describes the whole list, with its text, length and a null kind
    /// turned into ""; a valid index hands the request to that child with 0.
    /// </summary>
    public virtual ConnectionSettings5 GetRange(int a, int c) {
        ConnectionSettings5 l;
        if (c < 0 || c >= Length()) {
            string f = this.GetKind();
            if (f == null) {
                f = "";
            }
            l = new ExtendedSettings(a, "", "", f, f, this.GetText(), GetLabel(), 13, 0, Length(), 0, 0, false, false, false, true, true, false, false, null, null, null);
        } else {
            l = ((IBaseNode)GetAt(c)).GetRange(a, 0);
        }
        ConnectionSettings5 u = l;
        return u;
    }

    public string GetText() {
        string a = text;
        return a;
    }
    
    /// <summary>
    /// Concatenates every direct child's arguments, in child order, into one typed array.
    /// </summary>
    public virtual IExpression[] GetArguments() {
        RecordList2<IExpression> a = new RecordList2<IExpression>();
        foreach (IBaseNode f in GetSubtree()) {
            foreach (IExpression u in ((IExpression)f).GetArguments()) {
                a.Add(u);
            }
        }
        IExpression[] w = a.ToTypedArray(typeof(IExpression));
        return w;
    }

    /// <summary>
    /// Text must match first, and only then is the structural equivalence check run.
    /// </summary>
    public bool Matches(IExpression a, ICompilationContext c) {
        bool f;
        if (!StringUtil.TextEquals(this.GetText(), a.GetText())) {
            f = false;
        } else {
            f = NamedExpressionBase.AreEquivalent(this, a, c);
        }
        return f;
    }

    public void Append(IElement a) {
        
    }

    public IElement GetTarget() {
        IElement a = null;
        return a;
    }

    public virtual bool IsLeaf() {
        bool a = false;
        return a;
    }
    
    public bool IsTerminal() {
        bool a = false;
        return a;
    }

    public void SetWeights(int[] a, int[] c) {
        weights = a;
        secondaryWeights = c;
    }

    public virtual void Restrict(IBucketMap a) {
        
    }

    public virtual void Reset() {
        
    }
    
    /// <summary>
    /// Lists of ten or fewer elements are always scanned. On longer lists the first eleven calls
    /// scan, and the twelfth fills the cache from every element, keyed by the first element's
    /// depth, then recurses so that it and every later call use the cache.
    /// </summary>
    public bool ContainsEquivalent(IElement a, ICompilationContext c) {
        bool l;
        if (cache != null) {
            l = cache.ContainsKey(a);
        } else if (Length() > 10 && lookupCount++ > 10) {
            cache = new OrderedCacheNode(GetAt(0).GetDepth(), c);
            foreach (IElement f in this) {
                cache.AddIfMissing(f);
            }
            l = ContainsEquivalent(a, c);
        } else {
            foreach (IElement u in this) {
                if (u.CompareTo(a, c) == 0) {
                    return true;
                }
            }
            l = false;
        }
        return l;
    }
}
/// <summary>
/// List that keeps a compilation context and uses it for equality and hashing.
/// </summary>
internal class RowValueExpr : ExprListNode {
    private ICompilationContext context;
    public static string KindName = "ROWVALUE";
    public RowValueExpr(string a, IExpression c, ICompilationContext f) : base(a, c) {
        this.context = f;
    }
    public RowValueExpr(ICompilationContext a) : this("", null, a) {
    }
    /// <summary>
    /// Priority is forwarded to the parent when there is one, so this node's own priority stays -1
    /// in that case.
    /// </summary>
    public override void SetPriority(int a) {
        if (this.GetParentExpression() != null) {
            this.GetParentExpression().SetPriority(a);
        } else {
            base.SetPriority(a);
        }
    }
    /// <summary>
    /// Equality is CompareTo returning 0 under the stored context, with the argument cast to
    /// IElement.
    /// </summary>
    public override bool Equals(object a) {
        bool c = this.CompareTo((IElement)a, this.context) == 0;
        return c;
    }
    /// <summary>
    /// Under a live context the hash mixes child values as 31*h + value hash; strings are
    /// lower-cased first, so "A" and "a" hash alike. For values "A", 5 this gives 31*(31 + "a"
    /// hash) + 5. Null children are skipped, and null values add 0.
    /// </summary>
    public override int GetHashCode() {
        int a;
        if (!this.context.IsAlive()) {
            a = base.GetHashCode();
        } else {
            int f = 1;
            foreach (IElement c in this) {
                if (c == null) {
                    continue;
                }
                object l = c.GetValue();
                if (l is string) {
                    l = ((string)l).ToLower();
                }
                f = 31 * f + (l == null ? 0 : l.GetHashCode());
            }
            a = f;
        }
        return a;
    }
}

internal sealed class SelectRowValue : RowValueExpr, IRowValueRef, IChildCollection {
    public SelectRowValue(string a, ICompilationContext c) : base(a, null, c) {
        
    }
}
internal sealed class ColumnList : ExprListNode {
    public ColumnList(string a, IExpression c) : base(a, c) {
        
    }
}

/// <summary>
/// Row set that notes when it holds derived or window elements; holding one makes it report
/// abstract and changes how NextRowSet produces row sets.
/// </summary>
internal class RowSetExpr : ExprListNode, IEntryList {
    private bool hasWindowFunction;
    private int derivedCount = 0;
    private int currentIndex = 0;
    public RowSetExpr(bool a, string c, IExpression f, int[] l, int[] u) : base(c, f, a, l, u) {
        
    }
    protected RowSetExpr(string a, IExpression c) : base(a, c) {
        
    }
    /// <summary>
    /// For derived elements, derivedCount keeps the largest window count seen, e.g. items reporting
    /// 2 then 4 then 3 leave it at 4.
    /// </summary>
    public override void AddItem(IElement a) {
        base.AddItem(a);
        if (a is IDerivedElement) {
            this.hasWindowFunction = true;
            IDerivedElement c = (IDerivedElement)a;
            int f = c.GetDerivedCount();
            if (this.derivedCount < f) {
                this.derivedCount = f;
            }
        }
    }
    /// <summary>
    /// A linked WindowFunction also marks the set as abstract, but unlike AddItem it leaves
    /// derivedCount unchanged.
    /// </summary>
    public override void Link(IBaseNode a, IBaseNode c) {
        base.Link(a, c);
        this.hasWindowFunction = this.hasWindowFunction || c is WindowFunction;
    }
    /// <summary>
    /// Depends only on whether a derived or window element was seen, not on the parent expression.
    /// </summary>
    public override bool IsAbstract() {
        bool a = this.hasWindowFunction;
        return a;
    }
    public override bool IsSealedExpression() {
        bool a = false;
        return a;
    }
    /// <summary>
    /// For a set with no window elements, true returns this and false returns null, so the set
    /// itself is the only row set. Otherwise each call serves the current window position and
    /// advances it; e.g. with derivedCount 3, calls after a true start serve positions 0, 1 and 2,
    /// then return null.
    /// </summary>
    public IEntryList NextRowSet(bool a) {
        IEntryList l;
        if (!this.IsAbstract()) {
            l = !(a) ? null : this;
        } else {
            if (a) {
                this.currentIndex = 0;
            }
            // Returns null once every window position has been consumed; passing true rewinds
            // currentIndex to 0 first, so a true call restarts the sequence from the beginning.
            if (this.currentIndex >= this.derivedCount) {
                l = null;
            } else {
                // With more than one position, a fresh copy is filled with each position's window
                // elements; with one position this set is returned as is and its elements are not
                // replaced.
                bool c = this.derivedCount > 1;
                RowSetExpr f = (c) ? ExprListNode.Create(this.CreateEnumerator(), this.GetText(), this.GetParentExpression(), GetWeights(), GetSecondaryWeights()) : this;
                RowSetExpr u;
                do {
                    u = f;
                    if (c) {
                        u.Clear();
                    }
                    foreach (IElement w in this) {
                        IElement z = w;
                        if (w is IDerivedElement) {
                            IDerivedElement aa = (IDerivedElement)w;
                            z = aa.GetWindowAt(this.currentIndex);
                            // A derived element reporting IsDerivedBase voids this position; the
                            // loop moves to the next one and the copy is cleared before it is
                            // refilled.
                            if (aa.IsDerivedBase()) {
                                u = null;
                                break;
                            }
                        }
                        if (c) {
                            u.AddItem(z);
                        }
                    }
                    this.currentIndex++;
                } while (this.currentIndex < this.derivedCount && u == null);
                l = u;
            }
        }
        return l;
    }
    /// <summary>
    /// Acts only on an abstract set and a non-null map: each key row set holding a derived base
    /// element has its entry invalidated, and scanning that key stops at its first such element.
    /// </summary>
    public override void Restrict(IBucketMap a) {
        if (a != null && this.IsAbstract()) {
            foreach (IEntryList c in a.Keys()) {
                foreach (IElement f in c) {
                    if (f is IDerivedElement && ((IDerivedElement)f).IsDerivedBase()) {
                        a.Get22(c).Invalidate();
                        break;
                    }
                }
            }
        }
    }
}

/// <summary>
/// A sorted row set with no text, no parent and null weights.
/// </summary>
internal class EmptyRowSet : RowSetExpr {
    public EmptyRowSet() : base(true, "", null, null, null) {
        
    }
    /// <summary>
    /// Uses plain CompareTo, so its comparisons do not depend on any weight arrays.
    /// </summary>
    public override int CompareOrdered(IOrderedChildren a, ICompilationContext c) {
        int f = this.CompareTo(a, c);
        return f;
    }
    /// <summary>
    /// Returning 0 means the hash shortcut in CompareTo never decides, and positions are always
    /// compared.
    /// </summary>
    protected override int CompareHash(IElement a) {
        int c = 0;
        return c;
    }
    /// <summary>
    /// A nested EmptyRowSet goes in through Add, skipping the AddItem overrides; any other element
    /// takes the normal RowSetExpr path.
    /// </summary>
    public override void AddItem(IElement a) {
        if (a is EmptyRowSet) {
            this.Add(a);
        } else {
            base.AddItem(a);
        }
    }
}
}
