/*
 * Supplies default type lists, one TABLE entry for tables and one VIEW entry for views, which
 * subclasses may override, and stores AdapterOptions passed to SetContext for GetContext to
 * return.
 */
using System;

namespace QueryEngine {
    internal class TableTypeProvider : ITableListProvider, IContextHolder {
        private AdapterOptions options;
        public void SetContext(AdapterOptions value) {
            this.options = value;
        }
        public AdapterOptions GetContext() {
            return this.options;
        }
        public virtual String[] GetTableTypes() {
            return new String[] { "TABLE" };
        }
        public virtual String[] GetViewTypes() {
            return new String[] { "VIEW" };
        }
    }
}
