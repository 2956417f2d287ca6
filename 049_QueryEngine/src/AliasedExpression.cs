/*
 * Provides the shared base for named, parented expressions that compute a value over rows. The
 * base holds the name, the parent relation, a lazily built column descriptor, a list of registered
 * objects and an optional override value. Evaluate returns the override when one is set and
 * otherwise defers to the subclass's EvaluateDefault. Most flag queries are answered by the
 * parent, and are false when there is none. Expressions are compared by name and then by their
 * argument lists, element by element.
 */
namespace QueryEngine
{
    using System;

    internal abstract class AliasedExpression : ValueNode, IRelation, IMatcher
    {
        private IRelation parent;
        private string name;
        private ColumnMetadata descriptor;
        protected abstract ColumnMetadata CreateDescriptor(int ordinal, int options);
        protected abstract IValue EvaluateDefault(IRowVisitor rows);
        public abstract void BindArguments(ColumnRef2 previous, ColumnRef2 replacement);
        public abstract TypedList<ColumnRef2> GetArguments();
        public abstract bool IsAggregate();
        public abstract string GetArgumentName();
        public abstract void Bind(ExecutionContext context);
        public abstract IValue Accumulate(IRowVisitor rows);
        public abstract IRelation[] GetOperands();
        public abstract int Index();
        public abstract int Depth();
        private TypedList<Object> registeredItems = new TypedList<Object>();
        /// <summary>
        /// When non-null, Evaluate returns this directly, and EvaluateDefault is skipped.
        /// </summary>
        private IValue overrideValue = null;
        
        protected AliasedExpression(string name, IRelation parent) : base(null)
        {
            this.parent = parent;
            this.name = name;
        }
        
        /// <summary>
        /// Two relations match when both have no argument list, or both have lists of the same
        /// length whose items pairwise pass IsSameAs. A null list paired with a non-null one never
        /// matches. For example, (a, b) against (a, c) fails at index 1.
        /// </summary>
        public static bool AreEqual(IRelation first, IRelation second, ExecutionContext context)
        {
            TypedList<ColumnRef2> firstArguments = first.GetArguments();
            TypedList<ColumnRef2> secondArguments = second.GetArguments();
            int index;
            ColumnRef2 left, right;
            bool result;
            bool same = !(firstArguments == null ^ secondArguments == null);
            if (!same)
            {
                result = false;
            }
            else
            {
                same = firstArguments != null || secondArguments != null;
                if (!same)
                {
                    result = true;
                }
                else
                {
                    same = firstArguments.CountItems() == secondArguments.CountItems();
                    if (!same)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                        for (index = 0; index < firstArguments.CountItems(); index++)
                        {
                            left = firstArguments.GetAt(index);
                            right = secondArguments.GetAt(index);
                            same = left.IsSameAs(right, context);
                            if (!same)
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Builds an untyped (-99) descriptor that uses the argument name, or "" when it is null,
        /// in both name slots.
        /// </summary>
        protected ColumnMetadata CreateColumn(int ordinal)
        {
            string argumentName = this.GetArgumentName();
            ColumnMetadata column;
            bool hasName = !(argumentName == null);
            if (!hasName)
            {
                argumentName = "";
            }

            column = new ExtendedDescriptor(ordinal, "", "", argumentName, argumentName, this.GetName(), this.GetDisplayName(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return column;
        }
        
        public bool IsGrouped()
        {
            bool result = false;
            return result;
        }
        
        public bool IsOrdered()
        {
            bool result = false;
            return result;
        }
        
        public void SetOverride(IValue value)
        {
            this.overrideValue = value;
        }
        
        public IValue GetOverride()
        {
            IValue result = this.overrideValue;
            return result;
        }
        
        /// <summary>
        /// The descriptor is created on the first call, using that call's ordinal and options.
        /// Every call then returns a fresh FromDescriptor copy carrying the requested ordinal.
        /// </summary>
        public ColumnMetadata GetDescriptor(int ordinal, int options)
        {
            ColumnMetadata result;
            bool hasDescriptor = !(this.descriptor == null);
            if (!hasDescriptor)
            {
                this.descriptor = this.CreateDescriptor(ordinal, options);
            }

            result = ExtendedDescriptor.FromDescriptor(ordinal, this.descriptor.GetSchemaName(), this.descriptor.GetCatalogName(), this.descriptor.GetDisplayName(), this.descriptor.GetTableName(), this.descriptor);
            return result;
        }
        
        public string GetName()
        {
            string result = this.name;
            return result;
        }
        
        public IRelation GetParent()
        {
            IRelation result = this.parent;
            return result;
        }
        
        public void Register(Object item)
        {
            this.registeredItems.Add(item);
        }
        
        public void Unregister(Object item)
        {
            this.registeredItems.Remove(item);
        }
        
        /// <summary>
        /// Matches by reference (==) rather than Equals, so only the very object that was
        /// registered counts. A null item gives false.
        /// </summary>
        public bool Contains(Object item)
        {
            Object current;
            bool result;
            bool hasItem = !(item == null);
            if (!hasItem)
            {
                result = false;
            }
            else
            {
                result = false;
                Cursor2<Object> cursor = this.registeredItems.CreateEnumerator();
                try
                {
                    while (cursor.MoveNext())
                    {
                        current = cursor.Current;
                        if (item == current)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (cursor != null)
                    {
                        ((System.IDisposable)cursor).Dispose();
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Returns true as soon as any one item of the list is registered. An empty or null list
        /// gives false.
        /// </summary>
        public bool ContainsAll(TypedList<Object> items)
        {
            Object current;
            bool result;
            bool hasItems = !(items == null);
            if (!hasItems)
            {
                result = false;
            }
            else
            {
                result = false;
                Cursor2<Object> cursor = items.CreateEnumerator();
                try
                {
                    while (cursor.MoveNext())
                    {
                        current = cursor.Current;
                        if (this.Contains(current))
                        {
                            result = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (cursor != null)
                    {
                        ((System.IDisposable)cursor).Dispose();
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Names are compared first, with StringUtil.Qn; arguments are compared only when the names
        /// match.
        /// </summary>
        public bool IsSameAs(IRelation other, ExecutionContext context)
        {
            bool result;
            bool sameName = StringUtil.Qn(this.GetName(), other.GetName());
            if (!sameName)
            {
                result = false;
            }
            else
            {
                result = AliasedExpression.AreEqual(this, other, context);
            }

            return result;
        }
        
        public IValue Evaluate(IRowVisitor rows)
        {
            IValue result;
            bool noOverride = this.overrideValue == null;
            if (!noOverride)
            {
                result = this.overrideValue;
            }
            else
            {
                result = this.EvaluateDefault(rows);
            }

            return result;
        }
        
        public virtual void SetIndex(int index)
        {
        }
        
        public virtual void SetDepth(int depth)
        {
        }
        
        public virtual string GetDisplayName()
        {
            string result = this.GetName();
            return result;
        }
        
        /// <summary>
        /// Each of these flag queries answers from the parent chain and gives false at the top,
        /// where there is no parent.
        /// </summary>
        public virtual bool IsDistinct()
        {
            bool result = this.GetParent() != null && this.GetParent().IsDistinct();
            return result;
        }
        
        public virtual bool IsSortedInput()
        {
            bool result = this.GetParent() != null && this.GetParent().IsSortedInput();
            return result;
        }
        
        public virtual bool IsGroupBy()
        {
            bool result = this.GetParent() != null && this.GetParent().IsGroupBy();
            return result;
        }
        
        public virtual bool IsAggregateOnly()
        {
            bool result = this.GetParent() != null && this.GetParent().IsAggregateOnly();
            return result;
        }
        
        public virtual bool HasFilter()
        {
            bool result = this.GetParent() != null && this.GetParent().HasFilter();
            return result;
        }
        
        public virtual bool IsSorted()
        {
            bool result = this.GetParent() != null && this.GetParent().IsSorted();
            return result;
        }
        
        public virtual bool IsCorrelated()
        {
            bool result = this.GetParent() != null && this.GetParent().IsCorrelated();
            return result;
        }
        
        public virtual void ApplyHint(IRowPlan plan)
        {
        }
        
        public virtual void Reset()
        {
        }
    }
}
