/*
 * Holds query settings with fixed defaults, exposed mostly through read-only getters. Subclasses
 * change them only through the protected setters and the Configure methods. A shared
 * DefaultOptions instance is created from DefaultQueryOptions when the type loads, and the item
 * list starts with Table and View.
 */
namespace DataProvider {
    using System;

    internal abstract class QueryOptions2
    {
        /// <summary>
        /// Built from the DefaultQueryOptions subclass, so this static instance also runs this
        /// class's constructor and starts with the two default item kinds.
        /// </summary>
        public static QueryOptions2
        DefaultOptions = (QueryOptions2)new DefaultQueryOptions();
        private bool strict;

        private bool tracking;

        private bool enabled = false;
        /// <summary>
        /// The 150000 default is also the exclusive upper bound checked by SetMaxCapacity.
        /// </summary>
        private int maxCapacity = 150000;
        private bool forward = false;
        private int offset = 0;
        private String
        hint = null;
        private RecordList2<ColumnKind> items = new RecordList2<ColumnKind>();
        private bool nullable = false;
        private bool allowed = true;
        private bool fixedSize = false;
        public static int DefaultLimit = 10;

        private int retryCount = 10;

        private int priority = -1;

        private bool deferred = false;

        private bool optional = false;

        private bool locked = false;

        private bool recursive = false;

        public QueryOptions2()
        {
            // These are the default item kinds; a later ConfigureFull with a non-null list
            // replaces this list object entirely.
            this.items.Add(ColumnKind.Table);
            this.items.Add(ColumnKind.View);
        }

        public virtual QueryOptions2
        Clone()
        {
            // The base implementation returns null; DefaultQueryOptions overrides it with a new
            // default instance.
            QueryOptions2 result = null;
            return result;
        }

        protected virtual void SetEnabled(bool value)
        {
            this.enabled = value;
        }

        protected virtual void Configure(bool forward, int offset, RecordList2<ColumnKind> items)
        {
            // Delegates with a null hint, so calling Configure also clears any hint set earlier.
            this.ConfigureFull(forward, offset, items, null);
        }

        protected virtual void ConfigureFull(bool forward, int offset, RecordList2<ColumnKind> items, String hint)
        {
            this.forward = forward;
            // Negative offsets are clamped, so -5 becomes 0 while 7 stays 7.
            this.offset = offset > 0 ? offset : 0;
            // A null list keeps the current items, Table and View by default, rather than clearing
            // them.
            if (items != null)
            {
                this.items = items;
            }
            this.hint = hint;
        }

        protected virtual void SetAllowed(bool value)
        {
            this.allowed = value;
        }

        public bool IsEnabled()
        {
            bool result = this.enabled;
            return result;
        }

        public bool IsForward()
        {
            bool result = this.forward;
            return result;
        }

        public int GetOffset()
        {
            int result = this.offset;
            return result;
        }

        public String
        GetHint()
        {
            String result = this.hint;
            return result;
        }

        public RecordList2<ColumnKind> GetItems()
        {
            RecordList2<ColumnKind> result = this.items;
            return result;
        }

        public bool IsNullable()
        {
            bool result = this.nullable;
            return result;
        }

        public void SetMaxCapacity(int capacity)
        {
            // Only values from 1 to 149999 are taken. Zero, negatives and 150000 or more leave the
            // current value unchanged, so 200000 keeps 150000.
            if (capacity > 0 && capacity < 150000)
            {
                this.maxCapacity = capacity;
            }
        }

        public int GetMaxCapacity()
        {
            int result = this.maxCapacity;
            return result;
        }

        public bool IsAllowed()
        {
            bool result = this.allowed;
            return result;
        }

        public bool IsFixed()
        {
            bool result = this.fixedSize;
            return result;
        }

        public int GetRetryCount()
        {
            int result = this.retryCount;
            return result;
        }

        public int GetPriority()
        {
            int result = this.priority;
            return result;
        }

        public bool IsDeferred()
        {
            bool result = this.deferred;
            return result;
        }

        public bool IsOptional()
        {
            bool result = this.optional;
            return result;
        }

        public bool IsLocked()
        {
            bool result = this.locked;
            return result;
        }
        public bool IsRecursive() { bool result = recursive; return result; }
        public bool IsStrict() { bool result = strict; return result; }
        public bool IsTracking() { bool result = tracking; return result; }
    }
}
