/*
 * Fills in default catalog and schema names, and can shorten table names, as a chX subclass. The
 * table override acts only while dup equals EnK.Select, and builds a new ERZ only when the
 * catalog, schema or name changes. The expression override rebuilds an ERy around its inner ERR
 * when JJ accepts that query. Both overrides hand the result to the base JI.
 */
namespace eg220n
{
    internal sealed class EyK : chX
    {
        public EyK()
        {
            // A maxNameLength of zero or less turns off name shortening, and options 7 sets both
            // the catalog bit 4 and the schema bit 2.
            maxNameLength = -1;
            options = 7;
            defaultCatalog = null;
            defaultSchema = null;
        }
        public void t(int value)
        {
            options = value;
        }
        public void x(string value)
        {
            defaultCatalog = value;
        }
        public void w(string value)
        {
            defaultSchema = value;
        }
        protected override ERZ JI(ERZ table)
        {
            bool skip = !(dup == EnK.Select);
            if (!skip)
            {
                string catalog = null;
                string originalCatalog = table.e();
                // With bit 4 clear, catalog stays null, so a rebuilt table loses a catalog the
                // original had. The schema under bit 2 follows the same rule.
                skip = (options & 4) <= 0;
                if (!skip)
                {
                    catalog = originalCatalog;
                    skip = !(catalog == null);
                    if (!skip)
                    {
                        catalog = defaultCatalog;
                    }
                }
                string schema = null;
                string originalSchema = table.V();
                skip = (options & 2) <= 0;
                if (!skip)
                {
                    schema = originalSchema;
                    skip = !(schema == null);
                    if (!skip)
                    {
                        schema = defaultSchema;
                    }
                }
                string originalName = table.x();
                string name = originalName;
                skip = maxNameLength <= 0;
                if (!skip)
                {
                    // Only a name longer than maxNameLength goes through aKK.V(name, 0,
                    // maxNameLength).
                    skip = name == null || !(name.Length > maxNameLength);
                    if (!skip)
                    {
                        name = aKK.V(name, 0, maxNameLength);
                    }
                }
                bool changed = false;
                // Example: with options 7, a null catalog and defaultCatalog "c", the catalog
                // becomes "c", which differs from null, so the table is rebuilt. When all three
                // values match, the original instance is kept.
                skip = cwn.@is(originalCatalog, catalog) && cwn.@is(originalSchema, schema) && cwn.@is(originalName, name);
                if (!skip)
                {
                    changed = true;
                }
                skip = !changed;
                if (!skip)
                {
                    // The fourth argument is table.i() when VL() holds, and otherwise the name
                    // before shortening. Every other argument is copied from the original table.
                    table = new ERZ(catalog, schema, name, table.VL() ? table.i() : originalName, table.L(), table.j(), table.t(), table.O(), table.f(), table.Y());
                }
            }
            ERZ result = base.JI(table);
            return result;
        }
        protected override EIJ JI(EIJ expression)
        {
            bool skip = !(expression is ERy);
            if (!skip)
            {
                // Casts Pm() to ERG, and the value from i().XS() to ERR, so either cast throws for
                // any other type.
                ERR query = (ERR)((ERG)expression.Pm()).i().XS();
                skip = !this.JJ(new ERD((EnZ)query));
                if (!skip)
                {
                    expression = new ERy(expression.V(), new ERG(query));
                }
            }
            EIJ result = base.JI(expression);
            return result;
        }
        private int maxNameLength;
        private int options;
        private string defaultCatalog;
        private string defaultSchema;
    }
}
