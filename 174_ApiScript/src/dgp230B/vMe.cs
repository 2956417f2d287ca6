/*
 * Builds an insert command in its own writer and returns the bytes. With rows, each row becomes
 * one document whose values are read by column name. Without rows, a single document is built from
 * the value expressions of dqz's columns. An ordered element (when S.dsw holds), k (when S.u
 * holds) and U's output follow the documents array.
 */
namespace dgp230B
{
	using System;

	internal sealed class vMe : vMW
	{
		private readonly vPy[] rows;

		protected internal vMe(MH connection, vTL statement, vPy[] rows, vkk options) : base(connection, statement, options)
		{
			this.rows = rows;
		}

		protected internal override byte[] Yu()
		{
			vsH writer = new vsH(this);
			writer.L();
			writer.c("insert", 2);
			writer.W(this.G.G());
			writer.v();
			writer.c("documents", 4);
			if (rows != null && rows.Length > 0)
			{
				for (int index = 0; index < rows.Length; index++)
				{
					vsD document = new vsD();
					document.dpm = index.ToString();
					document.dpo = 3;
					vPy row = rows[index];
					PTb<PTG> columns = dqz.o();
					try
					{
						while (columns.MoveNext())
						{
							PTG column = columns.Current;
							string text = "";
							// A failure in PH is swallowed and text keeps its initial value, so
							// one unreadable column does not stop the row.
							try
							{
								string columnName = column.X();
								text = row.PH(columnName);
							}
							catch (System.Exception)
							{
							}
							PNu value;
							if (!vRs.y(text))
							{
								value = new PNu(PNO.String, text);
							}
							else
							{
								value = PNu.W();
							}
							this.c(document, column, value);
						}
					}
					finally
					{
						if (columns != null)
						{
							((System.IDisposable)columns).Dispose();
						}
					}
					vRs.b(document, writer);
				}
			}
			else
			{
				vsD document = new vsD();
				document.dpm = "0";
				document.dpo = 3;
				for (int index = 0; index < dqz.m(); index++)
				{
					PTG column = dqz.f(index);
					PTX expression = column.sN();
					// Literal expressions go through c, and PLb and PLI expressions go through D
					// with their arguments. Any other expression kind adds nothing to the
					// document.
					if (expression.sK())
					{
						PNu value = expression.su();
						this.c(document, column, value);
					}
					else if (expression is PLb)
					{
						this.D(document, column, ((PLb)expression).y().L(typeof(PTX)));
					}
					else if (expression is PLI)
					{
						this.D(document, column, ((PLI)expression).S());
					}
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
			return writer.J();
		}
	}
}
