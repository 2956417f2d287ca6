/*
 * Serves a two-column system table, sys_connection_hierarchy, with one row per entry of
 * HierarchyNames, kept in array order. Context holds the entry, and Definition holds the string
 * that StringUtil.CC returns for "HierarchyData" and the entry without its first character.
 * InitializeColumns fills Columns at the ContextIndex and DefinitionIndex positions that
 * CreateRows writes to, so it has to run first.
 */
using DataProvider;

namespace DataProvider
{
	internal sealed class ConnectionHierarchyProvider : SystemTableBase
	{
		public ConnectionHierarchyProvider()
			: base("sys_connection_hierarchy")
		{
		}

		public override void InitializeColumns()
		{
			// Exactly two slots, one per index constant; the sizes 255 and 20000 are passed to
			// CreateSizedColumn.
			Columns = new ConnectionSettings5[2];
			Columns[ContextIndex] = CreateSizedColumn(ContextIndex, "Context", 255);
			Columns[DefinitionIndex] = CreateSizedColumn(DefinitionIndex, "Definition", 20000);
			base.InitializeColumns();
		}

		public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList parameters)
		{
			string pattern = this.GetSearchPattern(statement, "Context", parameters);
			RecordList2<AttributeCollection2> rows = new RecordList2<AttributeCollection2>();
			ConnectionSettings5[] columns = MergeColumns(Columns, null);
			CookieJar columnMap = this.BuildColumnMap(columns);
			AttributeCollection2 row;
			for (int index = 0; index < HierarchyNames.Length; index++)
			{
				string name = HierarchyNames[index];
				// A null pattern means no Context filter was found, so every name is kept.
				if (pattern != null && !StringUtil.tA(pattern, name))
				{
					continue;
				}
				// A one-character name yields an empty resource name, and an empty name would make
				// Substring throw.
				string resourceName = name.Substring(1);
				string definition;
				try
				{
					definition = (string)StringUtil.CC("HierarchyData", resourceName);
				}
				catch (System.Exception ex)
				{
					string category = "Core";
					string message = "Error reading the resource file : '{0}'";
					System.Exception inner = ex;
					object[] arguments = new object[1];
					arguments[0] = resourceName;
					// Any lookup failure aborts the whole call and discards the rows already
					// built.
					throw ErrorFactory5.q(category, message, inner, arguments);
				}
				TypeMappingList values = new TypeMappingList(columns.Length);
				values.j(columns.Length);
				values.C(ContextIndex, name);
				values.C(DefinitionIndex, definition);
				row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
				rows.Add(row);
			}
			RecordList2<AttributeCollection2> result = rows;
			return result;
		}

		public static readonly int ContextIndex = 0;
		public static readonly int DefinitionIndex = 1;
		public static readonly string[] HierarchyNames = DriverConfig.ConnectionTags;
	}
}
