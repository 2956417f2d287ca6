namespace fi240Q {
    /// <summary>
    /// Fills in the catalog and schema names of tables from configured aliases.
    /// </summary>
    internal sealed class HiveSchemaMapScriptor : PO {

        private int maxTableLength;
        private int applyTo;
        private string catalogAlias;
        private string schemaAlias;

        /// <summary>
        /// Creates a new SchemaMapScriptor.
        /// </summary>
        public HiveSchemaMapScriptor() : base() {
            // A value of -1 leaves truncation off, because names are shortened only when the limit
            // is positive.
            maxTableLength = -1;
            // 7 sets bits 4 and 2, so by default both catalog and schema defaults are applied; bit
            // 1 is not read here.
            applyTo = 7;
            catalogAlias = null;
            schemaAlias = null;
        }

        /// <summary>
        /// Specifies how to map schema.
        /// </summary>
        /// <param name="apply">bit flags of the items to apply.</param>
        public void SetApplyTo(int apply) {
            this.applyTo = apply;
        }

        /// <summary>
        /// Specifies the catalog alias.
        /// </summary>
        /// <param name="alias">the alias to apply.</param>
        public void SetCatalogAlias(string alias) {
            this.catalogAlias = alias;
        }

        /// <summary>
        /// Specifies the schema alias.
        /// </summary>
        /// <param name="alias">the alias to apply.</param>
        public void SetSchemaAlias(string alias) {
            this.schemaAlias = alias;
        }

        protected override FBO WE(FBO table) {
            if (ayc == ONL.Command) {
                string catalog = null;
                string oldCatalog = table.e();
                // If bit 4 is clear, catalog stays null, so an existing catalog is removed from
                // the rebuilt table rather than kept.
                if ((this.applyTo & 4) > 0) {
                    catalog = oldCatalog;
                    if (catalog == null) {
                        catalog = this.catalogAlias;
                    }
                }

                string schema = null;
                string oldSchema = table.j();
                // The same holds for bit 2: if it is clear, any existing schema is dropped.
                if ((this.applyTo & 2) > 0) {
                    schema = oldSchema;
                    if (schema == null) {
                        schema = this.schemaAlias;
                    }
                }

                string oldName = table.u();
                string name = oldName;
                // For example, with a limit of 8, the name "customer_orders" is cut to its first 8
                // characters.
                if (this.maxTableLength > 0) {
                    if (name != null && name.Length > this.maxTableLength) {
                        name = hdP.h(name, 0, this.maxTableLength);
                    }
                }

                bool changed = false;
                // The table is rebuilt only when the catalog, schema or name differs from the
                // original, so untouched tables keep their identity.
                if (!(jF.on(oldCatalog, catalog) && jF.on(oldSchema, schema) && jF.on(oldName, name))) {
                    changed = true;
                }
                if (changed) {
                    // If eu() holds, the previous D() value is carried over; otherwise the old
                    // unshortened name is used as the second argument. The remaining properties
                    // are copied unchanged.
                    table = FBO.T(catalog, schema, name).B(table.eu() ? table.D() : oldName).I(table.s()).j(table.x()).Q(table.n()).F(table.B()).A(table.F()).e(table.w()).B();
                }
            }
            FBO retval = base.WE(table);
            return retval;
        }

        /// <param name="command">the SQL command to process.</param>
        /// <returns>the transformed command.</returns>
        protected override OYZ WE(OYZ command) {
            if (command is OZZ) {
                OZA query = (OZA)((FBB)command.bK()).v().bU();
                // A new OZZ is built only when Wl reports a change for the query; otherwise the
                // original command goes on to the base scriptor.
                if (Wl(new OZW(query))) {
                    command = new OZZ(command.L(), new FBB(query));
                }
            }
            OYZ retval = base.WE(command);
            return retval;
        }
    }
}
