/*
 * Builds a delete command for dqy.D(). With rows, each row adds one entry whose q matches _id
 * against that row's _id text. Without rows, one entry uses filter e. Every entry's limit is 1
 * when S.dsx holds and 0 otherwise.
 */
namespace dgp230B
{
	using System;

	internal sealed class vMs : vMW
	{
		private readonly vPy[] rows;

		protected internal vMs(MH connection, vTL statement, vPy[] rows) : base(connection, statement, new vkk())
		{
			this.rows = rows;
		}

		protected internal override byte[] Yu()
		{
			vsH writer = new vsH(null);
			writer.L();
			writer.c("delete", 2);
			writer.W(dqy.D());
			writer.v();
			writer.c("deletes", 4);
			if (rows != null && rows.Length > 0)
			{
				// The schema is loaded once before the loop, since every row's condition needs the
				// same _id column info.
				string schemaName = vNW.c(dqy, S);
				FH schema = RW.b(C, (string)null, schemaName, dqy.D());
				for (int index = 0; index < rows.Length; index++)
				{
					string id = "";
					try
					{
						id = rows[index].PH("_id");
					}
					catch (System.Exception)
					{
					}
					writer.c(index.ToString(), 3);
					writer.c("q", 3);
					PTL condition = new PTL(new PLX("_id"), PMa.Equal, new PNe(new PNu(PNO.String, id)));
					((PTG)condition.G()).G(new PTu(schema.G("_id")));
					f(writer, condition);
					writer.v();
					writer.c("limit", 1);
					if (S.dsx)
					{
						writer.W("1");
					}
					else
					{
						writer.W("0");
					}
					writer.v();
					writer.v();
				}
			}
			else
			{
				writer.c("0", 3);
				writer.c("q", 3);
				f(writer, this.e);
				writer.v();
				writer.c("limit", 1);
				if (S.dsx)
				{
					writer.W("1");
				}
				else
				{
					writer.W("0");
				}
				writer.v();
				writer.v();
			}
			writer.v();
			if (S.u)
			{
				this.k(writer, S.dtp, S.dtq, S.dtr);
			}
			U(writer);
			writer.S();
			return writer.J();
		}
	}
}
