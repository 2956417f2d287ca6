/*
 * Holds descriptive strings, an optional flag and two integers, and defines a sort order over
 * entries. CompareTo ranks entries by Priority, then Order, then Name. The static Compare gives
 * the same order in a form usable as a comparison delegate.
 */
namespace QueryEngine {
    using System;

    internal class OrderedEntry : IComparable<OrderedEntry> {
        public string Name;
        public string TableName;
        public string CatalogName;
        public string Description;
        public string TypeName;
        public string DataType;
        public string Category;
        public string Alias;
        public string Options;
        public string Caption;
        public bool IsOptional;
        public int Priority;
        public int Order;

        /// <summary>
        /// Each argument is stored as follows: sname in CatalogName, catnm in Description, policy
        /// in TypeName, onDelete in DataType, referencedTableCatalog in Category, onUpdate in
        /// Options, referencedTableSchema in Caption, referencedTableName in Alias, unique in
        /// IsOptional, keyindex in Priority and type in Order.
        /// </summary>
        public OrderedEntry(string name, string tname, string sname, string catnm,
            string     policy, string onDelete, string referencedTableCatalog,
            string onUpdate, string referencedTableSchema,
            string referencedTableName,
            bool unique, int keyindex, int type) {
            Name     = name;
            TableName     = tname;
            CatalogName     = sname;
            Description     = catnm;
            TypeName    = policy;
            DataType = onDelete;
            Category = referencedTableCatalog;
            IsOptional      = unique;
            this.Priority = keyindex;
            Order     = type;
            Options = onUpdate;
            Caption = referencedTableSchema;
            Alias = referencedTableName;
        }

        /// <summary>
        /// Returns the first nonzero difference. Priority 1 against 2 gives -1, and equal
        /// priorities with Order 3 against 1 give 2. Names are compared, with culture-sensitive
        /// string comparison, only when both numbers tie.
        /// </summary>
        public int CompareTo(OrderedEntry other) {
            int diff = this.Priority - other.Priority;

            if (diff == 0) {
                diff = this.Order - other.Order;

                if (diff == 0) {
                    return this.Name.CompareTo(other.Name);
                }
            }

            return diff;
        }

        /// <summary>
        /// Static form of CompareTo that matches the Comparison&lt;OrderedEntry&gt; signature, for
        /// example for List.Sort; r1 must not be null.
        /// </summary>
        public static int Compare(OrderedEntry r1, OrderedEntry r2) {
            return r1.CompareTo(r2);
        }
    }
}
