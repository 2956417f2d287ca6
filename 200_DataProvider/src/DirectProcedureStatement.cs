/*
 * Handles stored-procedure statements whose parsed query answers AsDrop(): the procedure name then
 * comes from that node's target, and parameter metadata is reloaded straight from the provider.
 * Other queries fall back to the base class's name resolution and loading.
 */
namespace DataProvider {

using System;

internal sealed class DirectProcedureStatement : StoredProcedureStatement {
    protected internal override QualifiedName GetProcedureName() {
        QualifiedName result;
        if (this.Query.AsDrop() != null) {
            result = this.Query.AsDrop().GetTarget();
        }
        else {
            result = base.GetProcedureName();
        }
        return result;
    }

    protected internal override void BindParameterValues() {
        // Skips the base class's per-parameter name matching and validation, and binds every value
        // with the connection's value format.
        this.BindParameterValues(this.Query, this.Parameters2, this.Database.GetValueFormat());
    }

    protected internal override void LoadParameters() {
        if (this.Query.AsDrop() == null) {
            // The base loader only does work while MetadataParameters is null, so clearing it
            // forces a fresh load.
            this.MetadataParameters = null;
            base.LoadParameters();
        }
        else {
            this.GetCursorName();
            if (this.MetadataParameters == null) {
                QualifiedName a = this.GetProcedureName();
                try {
                    string b = a.GetCatalog();
                    string c = a.GetSchema();
                    string d = a.GetName();
                    this.MetadataParameters = new ParameterCollection(((DataStatement) this).GetProvider().GetProcedureParameters(b, c, d));
                    this.ExecParameters = new ParameterCollection();
                    ColumnInfo2[] e = this.MetadataParameters.ToArray();
                    for (int i = 0; i < e.Length; i++) {
                        ColumnInfo2 f = e[i];
                        // Keeps the same length codes, 1, 4 and 2, that the base class uses to
                        // fill ExecParameters.
                        if (f.GetLength() == 1 || f.GetLength() == 4 || f.GetLength() == 2) {
                            this.ExecParameters.Add(f);
                        }
                    }
                }
                catch (Exception ex) {
                    throw new DetailedException("StoredProcedureStatement", ExceptionFormatter.Format(ex), ex);
                }
            }
        }
    }
}

}
