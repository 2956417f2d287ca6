/*
 * Holds one fetched row with its layout, its source query and the version that read it; A resolves
 * fields through that version's RG, so F must precede A, as every SD here does.
 */
namespace dds230x {
    internal sealed class UnY {
        
        protected internal kZa[] P;
        
        protected internal object[] dcp;
        
        private kET sourceQuery;
        
        private dds230x.Uni statusTable;
        
        public UnY(kZa[] schema, object[] recs) {
            this.P = schema;
            this.dcp = recs;
        }
        
        public void u(kET srcStr) {
            this.sourceQuery = srcStr;
        }
        
        public kET g() {
            kET nSrcStr = this.sourceQuery;
            return nSrcStr;
        }
        
        public void F(dds230x.Uni tabInfo) {
            this.statusTable = tabInfo;
        }
        
        public object A(string field) {
            object tField = this.statusTable.RG(field, this);
            return tField;
        }
    }
}
