/*
 * Holds a catalog, schema and object name, checks them against optional filters, and lists the
 * parts that are set.
 */
namespace rno150J {
    internal class QualifiedName
    {
        public string Catalog;
        public string Schema;
        public string Name;

        /// <summary>
        /// A null argument matches anything, and a non-null argument must pass XFY.i against its
        /// field, so Matches(null, "dbo", "t") ignores the catalog.
        /// </summary>
        public bool Matches(string catalog, string schema, string name)
        {
            if ((catalog != null) && !XFY.i(catalog, this.Catalog))
            {
                return false;
            }
            if ((schema != null) && !XFY.i(schema, this.Schema))
            {
                return false;
            }
            if ((name != null) && !XFY.i(name, this.Name))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parts are returned only as a trailing run that ends at Name: with Catalog set but Schema
        /// null the result is just { Name }, and with Name null it is empty.
        /// </summary>
        public string[] GetParts()
        {
            if ((this.Catalog != null) && (this.Schema != null) && (this.Name != null))
            {
                return new string[] { this.Catalog, this.Schema, this.Name };
            }
            if ((this.Schema != null) && (this.Name != null))
            {
                return new string[] { this.Schema, this.Name };
            }
            if (this.Name != null)
            {
                return new string[] { this.Name };
            }
            return new string[0];
        }
    }
}
