/*
 * Rewrites table references and subquery elements before passing them to the base uQ walker. When
 * baq is PMQ.uA, the catalog and schema are kept only if their flag bits are set, falling back to
 * the configured defaults when they are null. Names longer than a positive maxNameLength are
 * shortened with vkW.o. A PcF is rebuilt only when one of these parts actually changed.
 */
namespace dgp230B {
    internal sealed class PZT : uQ {
        private int maxNameLength;
        private int flags;
        private string defaultCatalog;
        private string defaultSchema;
        public PZT() {
            maxNameLength = -1;
            // 7 sets bits 4 (keep catalog), 2 (keep schema) and 1, so by default both parts are
            // kept.
            flags = 7;
            defaultCatalog = null;
            defaultSchema = null;
        }

        public void m(int value) {
            flags = value;
        }

        public void J(string catalog) {
            defaultCatalog = catalog;
        }

        public void L(string schema) {
            defaultSchema = schema;
        }

        protected override PcF wB(PcF table) {
            if (baq == PMQ.uA) {
                string catalog = null;
                string originalCatalog = table.k();

                // With bit 4 clear, catalog stays null and the table loses its catalog. For
                // example, with flags 2, catalog "C", schema null and default schema "S", the
                // result has catalog null and schema "S", so the table is rebuilt.
                if ((flags & 4) > 0) {
                    catalog = originalCatalog;

                    if (catalog == null) {
                        catalog = defaultCatalog;
                    }
                }

                string schema = null;
                string originalSchema = table.c();

                if ((flags & 2) > 0) {
                    schema = originalSchema;

                    if (schema == null) {
                        schema = defaultSchema;
                    }
                }

                string originalName = table.D();
                string name = originalName;

                // The -1 set in the constructor turns truncation off.
                if (maxNameLength > 0) {
                    if (name != null && name.Length > maxNameLength) {
                        name = vkW.o(name, 0, maxNameLength);
                    }
                }

                bool changed = false;

                if (!(Ga.uQ(originalCatalog, catalog) && Ga.uQ(originalSchema, schema) && Ga.uQ(originalName, name))) {
                    changed = true;
                }

                if (changed) {
                    // The fourth argument keeps o() when ch() holds and otherwise uses the name
                    // from before truncation.
                    table = new PcF(catalog, schema, name, table.ch() ? table.o() : originalName, table.h(), table.i(), table.X(), table.L(), table.m(), table.b());
                }
            }

            return base.wB(table);
        }

        protected override PTG wB(PTG element) {
            if (element is PcQ) {
                // The nested query comes from sM() cast to Pca, then G().Ag() cast to PcH; any
                // other shape throws.
                PcH query = (PcH)((Pca)element.sM()).G().Ag();

                // The element is rebuilt around the same query object with its X() kept, but only
                // when wZ reports a change.
                if (wZ(new Pcu(query))) {
                    element = new PcQ(element.X(), new Pca(query));
                }
            }

            return base.wB(element);
        }
    }
}
