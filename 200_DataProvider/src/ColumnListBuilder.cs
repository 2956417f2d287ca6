/*
 * Builds a comma-separated list of q() names for the columns of an UpdateStatement2 that are
 * flagged by GO(), or that report GN() and whose GL() value is null or holds a null raw value. Any
 * other statement kind yields an empty string.
 */
namespace DataProvider
{
	internal class ColumnListBuilder
	{
		public string BuildColumnList(ColumnSchemaRow statement)
		{
			SqlBuilder builder = new SqlBuilder(200);
			bool isUpdate = statement is UpdateStatement2;
			if (isUpdate)
			{
				UpdateStatement2 update = (UpdateStatement2)((object)statement);
				using (ItemListEnumerator<SqlNode> enumerator = update.GetColumns().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						SqlNode column = enumerator.Current;
						bool include = false;
						bool flagged = column.GO();
						if (flagged)
						{
							include = true;
						}
						else
						{
							bool hasValue = column.GN();
							if (hasValue)
							{
								ValueExpression value = (ValueExpression)((object)column.GL());
								// A ValueExpression whose raw object is null counts the same as
								// having no value, so the column is listed.
								bool noValue = value == null || value.GetRawValueObject() == null;
								if (noValue)
								{
									include = true;
								}
							}
						}
						if (include)
						{
							bool notFirst = builder.I() > 0;
							if (notFirst)
							{
								builder.NM(",");
							}
							builder.NM(column.q());
						}
					}
				}
			}
			string result = builder.ToString();
			return result;
		}
	}
}
