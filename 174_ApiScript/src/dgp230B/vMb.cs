/*
 * Supplies column metadata for vMv through the stored connection. Te asks the connection directly,
 * while TK builds one jWj per selected column of a PHR statement.
 */
namespace dgp230B
{
	internal sealed class vMb : vMv
	{
		private readonly MH connection;

		public vMb(MH connection, vHR parent, string catalog) : base(parent, catalog)
		{
			this.connection = connection;
		}

		protected internal override jWj[] Te(string schemaName, string tableName)
		{
			jWj[] columns = this.connection.uC(drf, schemaName, tableName);
			return columns;
		}

		protected internal override jWj[] TK(string schemaName, object query)
		{
			PHR statement = (PHR)query;
			PTk<PTG> selected = statement.Al();
			PcF table = statement.AY();
			FH schema = RW.b(this.connection, drf, schemaName, table.o());
			jWj[] result = new jWj[selected.m()];
			// Only a cc connection supplies its own type map; any other connection falls back to a
			// new LN. The map's entry for 16 fills the fields of columns that cannot be resolved.
			Lc typeMap;
			if (this.connection is cc)
			{
				typeMap = ((cc)this.connection).CH();
			}
			else
			{
				typeMap = new LN(null);
			}
			PHL stringType = typeMap.f(16, null, null, null);
			for (int index = 0; index < selected.m(); index++)
			{
				PTG column = selected.f(index);
				jWj info;
				if (column.W() != null)
				{
					info = column.W().J();
				}
				else if (column is PLX)
				{
					info = schema.G(column.U());
				}
				else
				{
					// A column with no info that is not a PLX gets a synthesized jWc at the same
					// index, named by U() and labelled by X().
					result[index] = new jWc(index, null, null, null, null, column.U(), column.X(), 16, 0, stringType.c, stringType.D, stringType.s, false, false, false, true, true, false, false, null, null, null);
					continue;
				}
				result[index] = vNW.R(index, info, column.X());
			}
			return result;
		}
	}
}
