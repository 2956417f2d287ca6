/*
 * Wraps a TableRef as a sortable key for order entries. Comparison goes through an injected
 * comparer that orders priced tables by value and others by qualifier and name. The sequence
 * field, unset at int.MinValue, is filled once, from metadata or from Dispatch, and filling it may
 * rescale the table.
 */
namespace Archiving
{
    using System;
    using System.Collections.Generic;

    #pragma warning disable
    internal class OrderKey : ValueHolder<TableRef>
    {
        public OrderKey(TableRef table, OrderKeyComparerBase keyComparer) : base(table)
        {
            comparer = keyComparer;
        }

        /// <summary>
        /// Does nothing once a sequence is set; otherwise takes the column precision, and a null
        /// lookup leaves the sequence unset.
        /// </summary>
        public void Resolve(MetadataResolver resolver)
        {
            if (sequence != int.MinValue)
            {
                return;
            }
            TableRef table = GetValue();
            ColumnDefinition column = resolver.LookupMetadata(table);
            if (column != null)
            {
                sequence = column.Precision();
            }
        }

        public int GetSequence()
        {
            return sequence;
        }

        /// <summary>
        /// Applies only on the first assignment of a real value. When n differs from the table's
        /// precision, the table's scale is replaced by the scale of the rescaled value, changing
        /// the held TableRef in place.
        /// </summary>
        public void SetSequence(int n, QueryContext context)
        {
            if (sequence == int.MinValue && n != int.MinValue)
            {
                sequence = n;
                TableRef table = GetValue();
                if (n != table.GetPrecision())
                {
                    IValue rescaled = ValueMath.Rescale((IValue)table, n, context);
                    table.SetScale(rescaled.GetScale());
                }
            }
        }

        /// <summary>
        /// Runs at most once per key, so repeated reductions never subtract twice. The quantity
        /// change goes into the object returned by Copy, which then replaces the held value.
        /// </summary>
        public void AdjustQuantity(int amount)
        {
            if (adjusted)
            {
                return;
            }
            adjusted = true;
            TableRef table = GetValue();
            TableRef copy = table.Copy();
            copy.SetQuantity(copy.GetQuantity() - amount);
            SetValue(copy);
        }

        public string GetSymbol()
        {
            return GetValue().GetObjectName().GetText();
        }

        public bool IsPriced()
        {
            return GetValue().IsPriced();
        }

        public int CompareKey(OrderKey other)
        {
            return comparer.Compare(this, other);
        }

        /// <summary>
        /// The hash is cached. Unpriced keys hash their lower-cased name plus qualifier, while
        /// priced keys keep the -1 sentinel, which stays consistent with Equals because all priced
        /// keys share it.
        /// </summary>
        public override int GetHashCode()
        {
            if (hashCode == -1)
            {
                if (IsPriced() == false)
                {
                    hashCode = (GetValue().GetObjectName().GetText() + GetValue().GetQualifier()).ToLower().GetHashCode();
                }
            }
            return hashCode;
        }

        public override bool Equals(Object anObject)
        {
            if ((object) this == anObject)
            {
                return true;
            }
            OrderKey other = anObject as OrderKey;
            // Keys are equal only when both are priced or both unpriced and the comparer returns
            // 0.
            return other != null && IsPriced() == other.IsPriced() && CompareKey(other) == 0;
        }

        public sealed class OrderKeyComparer : OrderKeyComparerBase, IComparer<OrderKey>
        {
            private QueryContext context;

            public OrderKeyComparer(QueryContext queryContext)
            {
                context = queryContext;
            }

            public int Compare(OrderKey first, OrderKey second)
            {
                if ((object)first == (object)second)
                {
                    return 0;
                }
                TableRef firstTable = first.GetValue();
                TableRef secondTable = second.GetValue();
                // When either table is unpriced, ordering falls back to qualifier and then object
                // name, even if the other table is priced.
                if (firstTable.IsPriced() == true && secondTable.IsPriced() == true)
                {
                    return firstTable.CompareWith(secondTable, context);
                }
                int n = NameUtil.Compare(firstTable.GetQualifier(), secondTable.GetQualifier());
                if (n != 0)
                {
                    return n;
                }
                return NameUtil.Compare(firstTable.GetObjectName().GetText(), secondTable.GetObjectName().GetText());
            }
        }

        private int hashCode = -1;
        private bool adjusted;
        private int sequence = int.MinValue;
        private OrderKeyComparerBase comparer;
    }
}
