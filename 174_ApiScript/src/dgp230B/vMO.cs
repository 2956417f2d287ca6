/*
 * Writes an insert command for rows into the writer the caller supplied. Yu returns an empty array
 * in every path, so the command exists only in that writer. Column positions are resolved once
 * from the first row's Og() table. Each row's OY() values are then typed by WriteValue and written
 * out through vRs.b.
 */
namespace dgp230B
{
	using System;

	internal sealed class vMO : vMW
	{
		private readonly vPy[] rows;
		private readonly vsH writer;

		public vMO(MH connection, vTL statement, vPy[] rows, vkk options, vsH writer) : base(connection, statement, options)
		{
			this.rows = rows;
			this.writer = writer;
		}

		protected internal override byte[] Yu()
		{
			if (this.rows == null || this.rows.Length == 0)
			{
				return new byte[0];
			}
			writer.L();
			writer.c("insert", 2);
			writer.W(this.G.G());
			writer.v();
			writer.c("documents", 4);
			// positions[i] is the index into each row's value list for the i-th column of dqz,
			// keyed by that column's X() in lower case. A key missing from ordinals makes the
			// unboxing cast throw.
			int[] positions = new int[dqz.m()];
			System.Collections.Hashtable ordinals = this.rows[0].Og();
			int columnIndex = 0;
			vNy[] paths = new vNy[dqz.m()];
			PTb<PTG> columns = dqz.o();
			try
			{
				while (columns.MoveNext())
				{
					PTG column = columns.Current;
					string key = column.X().ToLower();
					positions[columnIndex] = (int)ordinals[key];
					paths[columnIndex] = vNy.X(new string[] { column.U() }, new string[] { column.U() }, ",", S.N[0]);
					columnIndex++;
				}
			}
			finally
			{
				if (columns != null)
				{
					((System.IDisposable)columns).Dispose();
				}
			}
			// One vsD serves every row; only dpm changes, set to the row index, before vRs.b
			// writes it.
			vsD document = new vsD();
			document.dpo = 3;
			for (int rowIndex = 0; rowIndex < this.rows.Length; rowIndex++)
			{
				document.dpm = rowIndex.ToString();
				vPy row = this.rows[rowIndex];
				System.Collections.ArrayList values = row.OY();
				for (int index = 0; index < dqz.m(); index++)
				{
					PTG column = dqz.f(index);
					int position = positions[index];
					string text = (string)values[position];
					PNu value;
					if (!vRs.y(text))
					{
						value = new PNu(PNO.String, text);
					}
					else
					{
						value = PNu.W();
					}
					WriteValue(document, column, value, paths[index]);
				}
				vRs.b(document, writer);
			}
			writer.v();
			if (S.dsw)
			{
				writer.c("ordered", 8);
				writer.W("false");
				writer.v();
			}
			if (S.u)
			{
				this.k(writer, S.dtp, S.dtq, S.dtr);
			}
			U(writer);
			writer.S();
			return new byte[0];
		}

		private void WriteValue(vsD document, PTG column, PNu value, vNy path)
		{
			string schemaName = vNW.c(dqy, S);
			int dataType;
			// Null values get type 10 directly. Otherwise the type comes from the column's own
			// info or from a lookup through C, and a lookup result of 10 is retried with no
			// connection.
			if (ReferenceEquals(value, PNu.W()) || value.o() == PNO.Null)
			{
				dataType = 10;
			}
			else
			{
				if (column.W() != null)
				{
					dataType = vMv.b(column.W().J().R());
				}
				else
				{
					dataType = vRs.b(C, schemaName, dqy.D(), column.U(), value.U());
				}
				if (dataType == 10)
				{
					dataType = vRs.b((MH)null, schemaName, dqy.D(), column.U(), value.U());
				}
			}
			if (dataType == 7)
			{
				dataType = vRs.L(dataType, value, S.dth);
			}
			string text = vRs.E(value, dataType, false);
			vNj.S(path, document, dataType, text);
		}
	}
}
