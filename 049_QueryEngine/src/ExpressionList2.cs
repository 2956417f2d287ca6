/*
 * Provides an IValue list that also serves as a row visitor, carrying a count, a nesting depth, a
 * limit and a per-instance id. The count is kept separately from the number of items held. Nested
 * copies flatten their source one level and add one to the depth. There are two polynomial hashes:
 * GetHashCode covers only the items, while ComputeHash also seeds from the count. AddAllHashed
 * folds the source's count into this one through a squaring scramble.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    internal class ExpressionList2 : TypedList<IValue>, IRowVisitor, IList<IValue>, ICollection<IValue>, IEnumerable<IValue>, IEnumerable
    {

        /// <summary>
        /// A separate number reported by GetCount, not the item total; AddAllHashed can change it
        /// without matching the items added.
        /// </summary>
        private int count;

        private int depth = 1;

        private int limit = 0;

        /// <summary>
        /// Taken from a static counter at construction, so ids increase in creation order.
        /// </summary>
        private int instanceId = nextInstanceId++;

        private static int nextInstanceId = 0;
        
        public ExpressionList2(int count) : base()
        {
            this.count = count;
            this.limit = count;
            this.depth = 1;
        }
        
        /// <summary>
        /// Copies the source's items, flattening any nested visitor one level, and copies its count
        /// and limit; the depth is supplied by the caller.
        /// </summary>
        protected ExpressionList2(IRowVisitor source, int depth) : base()
        {
            foreach (IValue item in source)
            {
                this.AddFlattened(item);
            }

            this.count = source.GetCount();
            this.limit = source.GetLimit();
            this.depth = depth;
        }
        
        public int GetCount()
        {
            int result = this.count;
            return result;
        }
        
        public int GetDepth()
        {
            int result = this.depth;
            return result;
        }
        
        public int GetLimit()
        {
            int result = this.limit;
            return result;
        }
        
        public void SetLimit(int limit)
        {
            this.limit = limit;
        }
        
        protected virtual ExpressionList2 CreateNested()
        {
            ExpressionList2 result = new ExpressionList2(this, this.depth + 1);
            return result;
        }
        
        public IRowVisitor Clone2()
        {
            IRowVisitor result = this.CreateNested();
            return result;
        }
        
        /// <summary>
        /// Only one level is flattened: a visitor inside the nested visitor is added as a single
        /// item.
        /// </summary>
        public virtual void AddFlattened(IValue value)
        {
            bool isList = value is IRowVisitor;
            if (isList)
            {
                foreach (IValue item in (IRowVisitor)value)
                {
                    this.Add(item);
                }
            }
            else
            {
                this.Add(value);
            }
        }
        
        public void Prepend(IValue value)
        {
            this.InsertAt(0, value);
        }
        
        public override int GetHashCode()
        {
            int hash = 1;
            object item;
            int result;
            Cursor2<IValue> cursor = this.CreateEnumerator();
            try
            {
                while (cursor.MoveNext())
                {
                    item = cursor.Current;
                    // Standard 31-multiplier polynomial hash seeded with 1, wrapping on overflow,
                    // with null items counting as 0.
                    hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
                }
            }
            finally
            {
                if (cursor != null)
                {
                    ((System.IDisposable)cursor).Dispose();
                }
            }

            result = hash;
            return result;
        }

        private static long modulus = 4294967291L;
        
        /// <summary>
        /// Values at or above the modulus pass through unchanged. Smaller values are squared modulo
        /// it and mirrored for the upper half. For example, 3 gives 9.
        /// </summary>
        private long Scramble(long value)
        {
            long residue, result;
            bool inRange = value < modulus;
            if (!inRange)
            {
                result = value;
            }
            else
            {
                residue = value * value % modulus;
                result = value <= modulus / 2 ? residue : modulus - residue;
            }

            return result;
        }
        
        public int ComputeHash()
        {
            // Same polynomial as GetHashCode, but seeded with count + 1, so two lists with equal
            // items and different counts hash differently. For example, count 2 with item hashes 5
            // and 7 gives 3, then 98, then 3045.
            int hash = this.count + 1;
            object item;
            int result;
            Cursor2<IValue> cursor = this.CreateEnumerator();
            try
            {
                while (cursor.MoveNext())
                {
                    item = cursor.Current;
                    hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
                }
            }
            finally
            {
                if (cursor != null)
                {
                    ((System.IDisposable)cursor).Dispose();
                }
            }

            result = hash;
            return result;
        }
        
        public void AddAllHashed(IRowVisitor source)
        {
            foreach (IValue item in source)
            {
                this.AddFlattened(item);
            }

            // Scrambles the source count, adds 1000000 and scrambles again. For a source count of
            // 3 that is scramble(1000009), which exceeds int.MaxValue, so the int cast wraps it
            // and the count can go down.
            this.count += (int)(this.Scramble(this.Scramble(source.GetCount()) + 1000000));
        }
        
        public object GetHashKey()
        {
            object result = this.GetHashCode();
            return result;
        }
        
        public int GetInstanceId()
        {
            int result = this.instanceId;
            return result;
        }
    }
}
