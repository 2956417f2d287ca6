/*
 * Specialises vMy for an arrayTable source. gK puts the array table's own column at the head of
 * every projection. xZ renames P_id to _id, and nests any condition on a column tied to another
 * vRT under that table's name inside $elemMatch.
 */
namespace dgp230B
{
	using System;

	internal sealed class vMG : vMy
	{
		private readonly vRT arrayTable;

		public vMG(MH connection, vTL statement, vRT arrayTable) : base(connection, statement, new vkk())
		{
			this.arrayTable = arrayTable;
		}

		protected internal override Psk<vMP> gK(PTk<PTG> columns)
		{
			PTk<PTG> selected = new PTk<PTG>();
			selected.Add(new PLX(arrayTable.b()));
			// Extra columns are added only when dqy.co() holds. Even then, only columns that have
			// an sw() and whose o() Ga.uQ does not match to dqy.o() are added.
			if (dqy.co())
			{
				for (int index = 0; index < columns.m(); index++)
				{
					PTG column = columns.f(index);
					if (column.sw() != null && !Ga.uQ(dqy.o(), column.o()))
					{
						selected.Add(column);
					}
				}
			}
			return base.gK(selected);
		}

		protected internal override void xZ(vsH writer, PTL condition)
		{
			PTX left = condition.G();
			PTX right = condition.m();
			if (!(left is PTG))
			{
				base.xZ(writer, condition);
				return;
			}
			PTG column = (PTG)left;
			if (column.sw() == null)
			{
				if (Ga.uQ("P_id", column.U()))
				{
					PTG idColumn = new PLX("_id");
					PTu info = null;
					// If loading the schema fails, info stays null, and the renamed _id condition
					// is still written without column info.
					try
					{
						string schemaName = vNW.c(dqy, S);
						FH schema = RW.b(C, (string)null, schemaName, dqy.D());
						jWj idInfo = schema.G("P_id");
						info = new PTu(idInfo);
					}
					catch (System.Exception)
					{
					}
					idColumn.G(info);
					base.xZ(writer, new PTL(idColumn, condition.a(), condition.m()));
				}
				else
				{
					base.xZ(writer, condition);
				}
				return;
			}
			vRT table = vRT.U(column.sw(), C);
			if (table == null)
			{
				base.xZ(writer, condition);
				return;
			}
			writer.c(table.L(), 3);
			if (Ga.uQ("P_id", column.U()))
			{
				column = new PLX("_id");
			}
			// The value type feeds the vRs.b lookup below. A literal right side (sK()) gives its
			// own U(), and any other right side uses 16.
			int valueType;
			if (right.sK())
			{
				PNu value = right.su();
				valueType = value.U();
			}
			else
			{
				valueType = 16;
			}
			// column.sw() is read again because column may have been replaced by the _id column
			// above.
			string schemaName2;
			if (column.sw() != null)
			{
				schemaName2 = vNW.c(column.sw(), S);
			}
			else
			{
				schemaName2 = vNW.c(dqy, S);
			}
			string tableName = column.sw() != null ? column.sw().D() : dqy.t();
			int dataType;
			if (column.W() != null)
			{
				dataType = vMv.b(column.W().J().R());
			}
			else
			{
				dataType = vRs.b(C, schemaName2, tableName, column.U(), valueType);
			}
			writer.c("$elemMatch", 3);
			vRs.f(column.U(), condition.a(), right, dataType, writer, S);
			writer.v();
			writer.v();
		}
	}
}
