/*
 * Base type catalog that stores a connection and a provider name. For any provider other than
 * "odbc" it returns a fixed table of sixteen type descriptions, and its overridable hooks by
 * default report no type name, no auto-increment and no converted value.
 */
namespace QueryEngine
{
	internal abstract class TypeCatalogBase : NameFormulaSource, IOwnedComponent
	{
		private IResultSource connection;

		private string providerName;

		public void SetConnection(IResultSource source)
		{
			connection = source;
		}

		public IResultSource GetConnection()
		{
			IResultSource result = connection;
			return result;
		}

		public virtual void SetProviderName(string name)
		{
			providerName = name;
		}

		public virtual ParameterInfo2[] GetTypeInfo()
		{
			checked
			{
				// Checked through StringUtil.Ay against providerName, which is null until
				// SetProviderName is called.
				if (StringUtil.Ay("odbc", providerName))
				{
					return null;
				}
				// A new array is built on every call, so a caller changing it does not affect
				// later results.
				ParameterInfo2[] array = new ParameterInfo2[16]
				{
					new ParameterInfo2("tinyint", 2, 3, null, null, null, 1, false, 2, false, false, false, "tinyint", 0, 0, null, 10),
					new ParameterInfo2("smallint", 10, 5, null, null, null, 1, false, 2, false, false, false, "smallint", 0, 0, null, 10),
					new ParameterInfo2("int", 11, 10, null, null, null, 1, false, 2, false, false, false, "int", 0, 0, null, 10),
					new ParameterInfo2("bigint", 12, 19, null, null, null, 1, false, 2, false, false, false, "bigint", 0, 0, null, 10),
					new ParameterInfo2("float", 15, 7, null, null, null, 1, false, 2, false, false, false, "float", null, null, null, 2),
					new ParameterInfo2("double", 8, 15, null, null, null, 1, false, 2, false, false, false, "double", null, null, null, 10),
					new ParameterInfo2("numeric", 21, 38, null, null, null, 1, false, 2, false, false, false, "numeric", 0, 38, null, 10),
					new ParameterInfo2("decimal", 7, 38, null, null, null, 1, false, 2, false, false, false, "decimal", 0, 38, null, 10),
					new ParameterInfo2("bit", 3, 1, null, null, null, 1, false, 2, null, false, null, "bit", 0, 0, null, null),
					new ParameterInfo2("date", 5, 10, "'", "'", null, 1, false, 3, null, false, null, "date", null, 0, 1, null),
					new ParameterInfo2("datetime", 6, 27, "'", "'", null, 1, false, 3, null, false, null, "datetime", 0, 7, 3, null),
					new ParameterInfo2("time", 17, 16, "'", "'", null, 1, false, 3, null, false, null, "time", 0, 7, 0, null),
					new ParameterInfo2("varchar", 16, 2000, "'", "'", null, 1, false, 3, null, false, null, "varchar", null, null, null, null),
					new ParameterInfo2("char", 23, 2000, "'", "'", null, 1, false, 3, null, false, null, "char", null, null, null, null),
					new ParameterInfo2("binary", 1, 2000, null, null, null, 1, false, 2, null, false, null, "binary", null, null, null, null),
					new ParameterInfo2("uuid", 9, 2000, null, null, null, 1, false, 2, null, false, null, "binary", null, null, null, null)
				};
				return array;
			}
		}

		/// <summary>
		/// Default for subclasses: no type name for any column.
		/// </summary>
		public virtual string GetTypeNameFor(IColumnInfo column)
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Default: no column is reported as auto-increment, whatever the index.
		/// </summary>
		public virtual bool IsAutoIncrement(IColumnInfo column, int index)
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Default: the input value is ignored and null is returned.
		/// </summary>
		public virtual object ConvertValue(object value, IColumnInfo column, int index)
		{
			object result = null;
			return result;
		}
	}
}
