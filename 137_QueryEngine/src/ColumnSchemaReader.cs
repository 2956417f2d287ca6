/*
 * Turns the values that a command maps from a connection source into ColumnExpression nodes, one
 * for each IColumnInfo whose Xy() is true, named by its mf() value.
 */
using System.Data.Common;

namespace QueryEngine
{
	internal class ColumnSchemaReader : SchemaReaderBase
	{
		public virtual NodeList<Expression> ReadColumns(IConnectionSource source, QueryCommandBase command)
		{
			NodeList<Expression> columns = new NodeList<Expression>();
			IColumnInfo[] mapped = command.MapParameterValues(source);
			IColumnInfo[] infos = mapped;
			for (int i = 0; i < infos.Length; i++)
			{
				IColumnInfo info = infos[i];
				string name = info.mf();
				if (info.Xy())
				{
					columns.Add(new ColumnExpression(name, name));
				}
			}
			NodeList<Expression> result = columns;
			return result;
		}
	}
}
