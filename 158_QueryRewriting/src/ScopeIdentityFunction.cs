/*
 * SCOPE_IDENTITY takes no arguments and looks for an identity value through the connection's
 * descriptor cache. It returns null whenever a lookup step finds nothing or throws.
 */
using System;
using System.Resources;

namespace QueryRewriting
{
	internal sealed class ScopeIdentityFunction : ScalarFunctionBase
	{
		public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0)
		{
		}

		public override object Invoke(EvaluationContext context, object[] args)
		{
			// The context is dereferenced without a check, so a null context, as in constant
			// folding, throws here. That throw comes before the try block, so it is not swallowed.
			ConfigReader reader = context.gJ();
			if ((object)reader is DataConnection)
			{
				ISqlDialect dialect = ((DataConnection)(object)reader).GetDescriptorCache();
				// The lookup runs only when StringUtil.uu does not reject dialect.W().
				if (dialect != null && !StringUtil.uu(dialect.W()))
				{
					try
					{
						ColumnDescriptor[] columns = reader.Kd(dialect.B(), dialect.A(), dialect.W());
						for (int i = 0; columns != null && i < columns.Length; i++)
						{
							// The first column whose IsSigned() is true, whose native type name is
							// not null and whose values list is not empty ends the search. Its
							// lower-cased native type name is looked up in the first entry of that
							// list.
							if (columns[i].IsSigned())
							{
								string columnName = columns[i].GetNativeTypeName();
								ValueList<IStringList> values = dialect.P();
								if (values != null && values.lK() > 0 && columnName != null)
								{
									return values.RX(0).Hg(columnName.ToLower());
								}
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return null;
		}
	}
}
