using System;
using System.Data.SqlClient;

namespace QueryEngine {
internal sealed class ScopeIdentityFunction : ScalarFunctionBase {
	/// <summary>
	/// <para>Instantiates the GetIdentity function class.</para>
	/// </summary>
	public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0) {
	}

	/// <summary>
	/// <para>Evaluates the GetIdentity function.</para>
	/// </summary>
	/// <param name="p">The statement containing the function.</param>
	/// <param name="s">The values associated with the row.</param>
	/// <returns>The value obtained through this function call.</returns>
	public override object Evaluate(EvaluationContext p, object[] s) {
        // Only a DataConnection source is handled; for any other source the result is null. A null
        // context throws, so constant folding through BindArguments cannot be used here.
        IResultSource source = p.wr();
		object returnValue;

        if (source is DataConnection) {
            DataConnection gCon = (DataConnection)source;
            IdentityLog lastIdentity = gCon.GetSchemaLoader();
            if (lastIdentity == null || StringUtil.wF(
                    lastIdentity.C())) {
                return null;
            }


            try {
                IColumnInfo[] col = source.GetTableColumns(lastIdentity.U(), 
                    lastIdentity.x(), lastIdentity.C());
                // The value of the first primary key column is read from the first logged row,
                // looked up by the lowercased column name. A failure while reading the columns
                // gives null.
                for (int i = 0; (col != null && i < col.Length); i++) {
                    if (col[i].Xy()) {		// PK
                        string colName = col[i].mf();
                        ItemList<IDocumentNode> val = lastIdentity.H();
                        if ((val != null) && (val.CountItems() > 0) && (colName != null)) {
                            return val.GetAt(0).Gq(colName.ToLower());
                        }
                    }
                }
            } catch (Exception) {
                // table may be not having PK information
            }
        }
        returnValue = null;
        return returnValue;
    }
}
}
