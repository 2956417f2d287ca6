/*
 * Returns the first row's value of the last result's first hidden column that has a display name,
 * found through the result table's column metadata; it yields null when anything is missing or a
 * call throws.
 */
using System;

namespace QueryEngine
{

	internal sealed class ScopeIdentityFunction : FunctionBase
	{
		public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0)
		{
		}

		public override object Evaluate(EvaluationContextBase b, object[] d)
		{
			AdapterOptions e = b.GetProvider();
			bool p = e is DataConnection;
			ExtraProperties f;
			ColumnMetadata[] i;
			// Only a DataConnection whose last result names a table is consulted.
			if (p && (f = ((DataConnection)e).GetLastResult()) != null && !StringUtil.IsNullOrEmpty(f.GetTable()))
			{
				try
				{
					i = e.GetColumns(f.GetCatalog(), f.GetSchema(), f.GetTable());
					for (int j = 0; i != null && j < i.Length; j++)
					{
						if (i[j].IsHidden())
						{
							// Extract the value that is accessed by the specified column.
							String k = i[j].GetDisplayName();
							TypedList<ColumnSpec2> l = f.GetRows();
							if (l != null && l.CountItems() > 0 && k != null)
							{
							    // The lookup key is lower-cased, so display name ID reads key id.
							    return l.GetAt(0).GetValue(k.ToLower());
							}
						}
					} /* for j */
				} catch (Exception) { /* nop */ }
			} /* if (p ...) */
			return null;
		} /* Evaluate(b, d) */
	} /* class ScopeIdentityFunction */
} /* QueryEngine */
