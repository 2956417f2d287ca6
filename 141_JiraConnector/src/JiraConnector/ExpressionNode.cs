/*
 * Common base for expression tree nodes. It holds the node's name, returned by GetAlias, and an
 * optional inner expression; the structural predicates such as IsAggregate or IsWindowed delegate
 * to it and answer false when there is none. Evaluate returns a cached value when one is set and
 * otherwise defers to the subclass's EvaluateRow. Column metadata is built once through
 * CreatePlanColumn and reused, and a list of observer objects supports reference-based membership
 * checks.
 */
namespace JiraConnector
{
    internal abstract class ExpressionNode : ValueCell, IExpression, IExpressionHost
    {
        private IExpression innerExpression;

        private string name;

        private ColumnMetadata columnMetadata;

        protected abstract ColumnDescriptor CreatePlanColumn(int position, int level);

        protected abstract IValue EvaluateRow(IValueRow row);

        public abstract void ReplaceChild(IExpressionNode oldNode, IExpressionNode newNode);

        public abstract EntryList<IExpressionNode> GetChildren();

        public abstract bool IsConstant();

        public abstract string GetRawText();

        public abstract void Bind(IEvalContext context);

        public abstract IValue EvaluateAggregate(IValueRow row);

        public abstract IExpression[] GetOperands();

        public abstract int GetMinWidth();

        public abstract int GetMaxWidth();

        /// <summary>
        /// Objects added by Attach; membership is tested by reference.
        /// </summary>
        private EntryList<object> observers = new EntryList<object>();

        /// <summary>
        /// When non-null, Evaluate returns it for every row without calling EvaluateRow; setting it
        /// back to null restores row evaluation.
        /// </summary>
        private IValue cachedValue = null;

        protected ExpressionNode(string name, IExpression innerExpression) : base(null)
        {
            this.innerExpression = innerExpression;
            this.name = name;
        }

        /// <summary>
        /// Compares only the children, pairwise by position through IsEquivalentTo; the two roots
        /// themselves are not compared. Two nodes without child lists count as equivalent, one with
        /// and one without do not, and lists of unequal size differ.
        /// </summary>
        public static bool AreEquivalent(IExpression left, IExpression right, IEvalContext context)
        {
            EntryList<IExpressionNode> leftChildren = left.GetChildren();
            EntryList<IExpressionNode> rightChildren = right.GetChildren();

            if ((leftChildren == null) != (rightChildren == null))
            {
                return false;
            }

            if (leftChildren == null)
            {
                return true;
            }

            if (leftChildren.Size() != rightChildren.Size())
            {
                return false;
            }

            for (int index = 0; index < leftChildren.Size(); index++)
            {
                IExpressionNode leftChild = leftChildren.GetAt(index);
                IExpressionNode rightChild = rightChildren.GetAt(index);
                if (!leftChild.IsEquivalentTo(rightChild, context))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null raw text becomes an empty string, which fills both text slots; the column gets
        /// the default data type -99 and zero sizes.
        /// </summary>
        protected ColumnDescriptor BuildColumnDescriptor(int position)
        {
            string text = GetRawText();
            if (text == null)
            {
                text = "";
            }

            return new ColumnDescriptor(position, "", "", text, text, GetAlias(), GetName(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
        }

        public bool IsGrouped()
        {
            return false;
        }

        public bool IsOrdered()
        {
            return false;
        }

        public void SetCachedValue(IValue value)
        {
            cachedValue = value;
        }

        public IValue GetCachedValue()
        {
            return cachedValue;
        }

        /// <summary>
        /// The metadata is created on the first call from that call's position and level and then
        /// kept. Later calls reuse it even with another level, and only the position of the
        /// returned descriptor changes.
        /// </summary>
        public ColumnDescriptor GetColumnDescriptor(int position, int level)
        {
            if (columnMetadata == null)
            {
                columnMetadata = CreatePlanColumn(position, level);
            }

            return ColumnDescriptor.FromColumn(position, columnMetadata.GetSchema(), columnMetadata.GetBaseCatalog(), columnMetadata.GetDataTypeName(), columnMetadata.GetBaseSchema(), columnMetadata);
        }

        public string GetAlias()
        {
            return name;
        }

        public IExpression GetInnerExpression()
        {
            return innerExpression;
        }

        public void Attach(object observer)
        {
            observers.Add(observer);
        }

        public void Detach(object observer)
        {
            observers.Remove(observer);
        }

        /// <summary>
        /// Null never matches; otherwise the observer must be the same reference as an entry in the
        /// list.
        /// </summary>
        public bool ContainsObserver(object observer)
        {
            if (observer == null)
            {
                return false;
            }

            using (ItemEnumerator<object> items = observers.GetIterator())
            {
                while (items.MoveNext())
                {
                    if (observer == items.Current)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when any candidate is an observer; a null list gives false.
        /// </summary>
        public bool ContainsObserver(EntryList<object> candidates)
        {
            if (candidates == null)
            {
                return false;
            }

            using (ItemEnumerator<object> items = candidates.GetIterator())
            {
                while (items.MoveNext())
                {
                    if (ContainsObserver(items.Current))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Names must match through StringHelpers.AreEqual before the children are compared.
        /// </summary>
        public bool IsEquivalentTo(IExpression other, IEvalContext context)
        {
            if (!StringHelpers.AreEqual(GetAlias(), other.GetAlias()))
            {
                return false;
            }

            return AreEquivalent(this, other, context);
        }

        public IValue Evaluate(IValueRow row)
        {
            if (cachedValue != null)
            {
                return cachedValue;
            }

            return EvaluateRow(row);
        }

        public virtual void SetMinWidth(int width)
        {
        }

        public virtual void SetMaxWidth(int width)
        {
        }

        public virtual string GetName()
        {
            return GetAlias();
        }

        /// <summary>
        /// This and the following predicates answer false without an inner expression and otherwise
        /// ask it; AggregateExpression overrides IsCorrelated and IsAggregate.
        /// </summary>
        public virtual bool IsCorrelated()
        {
            return GetInnerExpression() != null && GetInnerExpression().IsCorrelated();
        }

        public virtual bool IsSubquery()
        {
            return GetInnerExpression() != null && GetInnerExpression().IsSubquery();
        }

        public virtual bool HasOuterReference()
        {
            return GetInnerExpression() != null && GetInnerExpression().HasOuterReference();
        }

        public virtual bool IsAggregate()
        {
            return GetInnerExpression() != null && GetInnerExpression().IsAggregate();
        }

        public virtual bool IsWindowed()
        {
            return GetInnerExpression() != null && GetInnerExpression().IsWindowed();
        }

        public virtual bool HasDistinctAggregate()
        {
            return GetInnerExpression() != null && GetInnerExpression().HasDistinctAggregate();
        }

        public virtual bool IsNested()
        {
            return GetInnerExpression() != null && GetInnerExpression().IsNested();
        }

        public virtual bool IsParameterized()
        {
            return GetInnerExpression() != null && GetInnerExpression().IsParameterized();
        }

        public virtual void ApplyOptions(IStatementOptions options)
        {
        }

        public virtual void Finish()
        {
        }
    }
}
