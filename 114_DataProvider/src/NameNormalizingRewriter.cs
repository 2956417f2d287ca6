/*
 * Changes table references and column type definitions as a statement passes through the
 * QueryRewriter walk. Table references, and the table inside WildcardColumn and SourceMapping
 * items, lose their schema or catalog unless the matching flag is set; column specs with a type
 * name get type, length and scale from GetColumnTypeDefinition, which subclasses override.
 */
namespace DataProvider {
  internal class NameNormalizingRewriter : QueryRewriter {
    /// <summary>
    /// Set once by the constructor; false makes NormalizeName drop that name part.
    /// </summary>
    private bool keepSchema = false;
    private bool keepCatalog = false;

    public NameNormalizingRewriter(bool keepSchema, bool keepCatalog) : base() {
      this.keepSchema = keepSchema;
      this.keepCatalog = keepCatalog;
    }

    protected override ColumnDefinition RewriteFromItem(ColumnDefinition item) {
      if (item is WildcardColumn) {
        WildcardColumn wildcard = (WildcardColumn)item;
        return new WildcardColumn(NormalizeName(wildcard.iJ()));
      } else if (item is SourceMapping) {
        SourceMapping mapping = (SourceMapping)item;

        if (mapping.iy()) {
          // iy() selects the four-argument constructor that also carries W(); both branches build
          // a new object, so RewriteList records a change.
          return new SourceMapping(NormalizeName(mapping.iJ()), mapping.A(), mapping.W(), mapping.@in());
        } else {
          return new SourceMapping(NormalizeName(mapping.iJ()), mapping.A(), mapping.@in());
        }
      }

      return base.RewriteFromItem(item);
    }

    protected override TableRef RewriteTableReference(TableRef table) {
      return base.RewriteTableReference(NormalizeName(table));
    }

    protected override ColumnSpec RewriteColumn(ColumnSpec column) {
      if (!NameUtil.qp(column.S)) {
        // Type, length and scale are replaced in place on the same ColumnSpec, so RewriteList sees
        // the same reference and does not count it as a change.
        string[] res = GetColumnTypeDefinition(column.S, column.baj, column.i, column.k);
        column.S = res[0];
        column.baj = res[1];
        column.i = res[2];
      }

      return base.RewriteColumn(column);
    }

    protected virtual string[] GetColumnTypeDefinition(string typeName, string length, string precisionScale, bool allowLongVarChar) {
      string[] res = new string[] {
          typeName,
          length,
          precisionScale
      };
      return res;
    }

    private TableRef NormalizeName(TableRef table) {
      if (table != null) {
        string schema = table.D();
        string catalog = table.q();

        if (!keepSchema) {
          schema = null;
        }

        if (!keepCatalog) {
          catalog = null;
        }

        // A new TableRef is built only when NameUtil.TF reports a difference for schema or
        // catalog; otherwise the given reference is kept so callers see no change.
        if (!(NameUtil.TF(schema, table.D()) && NameUtil.TF(catalog, table.q()))) {
          return new TableRef(schema, catalog, table.A(), table.M(), table.C(), table.u(), table.o(), table.I());
        }
      }

      return table;
    }
  }
}
