/*
 * Operation for a Databricks USE CATALOG statement. It holds one catalog name, copies it into
 * clones made by YH through Nb, and renders it in ToString.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;


namespace lko230y
{
    // statement USE CATALOG;
    internal class xFG : FDF
    {
        private string m_catalogname;
        
        // for Databricks USE CATALOG catalog_name;
        public xFG(cF service) : base(service) {}
        public xFG(cF service, string catalog) : base(service) { this.m_catalogname = catalog; }
        
        // implement the abstract method of OperationBase.
        public override object YH() {
            // the following code is boilerplate
            xFG operation = new xFG(null);
            // Nb copies the base state first, then the catalog name.
            operation.Nb(this);
            object lo = operation;
            return lo;
        }
        
        protected override void Nb(FcE inSource) {
            base.Nb(inSource);
            xFG Target = (xFG)inSource;
            m_catalogname = Target.m_catalogname;
        }
        
        public string y() {
            string cName = this.m_catalogname;
            return cName;
        }
        
        public override string ToString() {
            // The name goes in without quoting; "main" gives "USE CATALOG main", and a null name
            // gives "USE CATALOG " with a trailing space.
            string str = "USE CATALOG " + this.m_catalogname;
            return str;
        }
    }


}
