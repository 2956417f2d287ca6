/*
 * Runs a prepared Xv command for a statement and writes the outcome into an OOg packet. If the
 * result has columns, its metadata and rows are written, followed by a count row with a done token
 * chosen by statement type. f sends only the metadata, table name parts and per-column flags,
 * while v sends an empty done record. The statement from the latest AB or f call is kept for b(),
 * and s() lets later AB calls skip column metadata.
 */
namespace ck150I
{
	using System;
	using System.Runtime.CompilerServices;

	sealed class OuA : Oug
	{
		private OOz context;

		private Xv command;

		private OOn statement;

		private bool skipMetadata;

		public OuA(OOz a, Xv d)
		{
			this.skipMetadata = false;
			this.context = a;
			this.command = d;
		}

		public override void AB(Ouq a, OOn d, object[] e)
		{
			this.statement = d;
			int[] counts = new int[1];
			// The one-element array lets w report the affected row count back to this method.
			int[] rowCounts = counts;
			bool flag = e != null && e.Length > 0;
			lBj<XB> parameters;
			if (flag)
			{
				// Each argument must be an OOM whose U becomes the parameter name and F its value;
				// with no arguments, null is passed rather than an empty list.
				parameters = new lBj<XB>();
				object[] values = e;
				for (int i = 0; i < values.Length; i++)
				{
					object value = values[i];
					string name = ((OOM)value).U;
					object parameterValue = ((OOM)value).F;
					XB item = new XB(name, parameterValue);
					parameters.Add(item);
				}
			}
			else
			{
				parameters = null;
			}
			OuS resultSet = this.w(a, d, 0, this.command, rowCounts, parameters);
			OOg packet = new OOg();
			try
			{
				int rowCount = rowCounts[0];
				flag = (resultSet.hw() > 0);
				if (flag)
				{
					// K returns the number of rows it wrote, replacing the count reported by w.
					rowCount = this.K(a, resultSet, packet, true, this.skipMetadata);
				}
				flag = !a.hS();
				if (flag)
				{
					short doneToken = GetDoneToken(d.x());
					// Only token 193 keeps the count from K; any other token falls back to the
					// count from w.
					flag = (doneToken == 193);
					if (!flag)
					{
						rowCount = rowCounts[0];
					}
					this.g(a, packet, doneToken, rowCount);
				}
			}
			catch (Exception anException)
			{
				throw new OlC(4, lgC.v(anException));
			}
		}

		protected internal int K(Ouq a, OuS d, OOg e, bool h, bool i)
		{
			int result = 0;
			int result2;
			try
			{
				a.hw(null);
				// Column metadata is written through H only when i is false, rows are always
				// written by E, and Oug.n follows unless a.hS() is true.
				bool flag = !i;
				if (flag)
				{
					this.H(a, d, e);
				}
				result = this.E(a, d, e, h);
				flag = !a.hS();
				if (flag)
				{
					Oug.n(a, 4, e, 0);
				}
			}
			catch (Exception anException)
			{
				throw new OlC(16, lgC.v(anException));
			}
			result2 = result;
			return result2;
		}

		protected internal override void g(Ouq a, OOg d, short e, int h)
		{
			long sequence = a.hU();
			Oug.I(a, 4, d, false);
			// The count row is placed between two Oug.I calls, and only the second passes true.
			this.WriteCountRow(d, sequence, e, (long)h);
			Oug.I(a, 4, d, true);
		}

		public void f(Ouq a, OOn d, object[] e)
		{
			this.statement = d;
			OuS resultSet = this.t(a, d, 2, this.command, null);
			string[] tableName = null;
			OOW select = d.D();
			try
			{
				OOB tableInfo = ck150I.OOn.q(select.U);
				// The table name is sent with as many parts as are set: K, r and s give three
				// parts, r and s give two, s alone gives one, and without s none is sent.
				if (tableInfo.K != null && tableInfo.r != null && tableInfo.s != null)
				{
					tableName = new string[]
					{
						tableInfo.K,
						tableInfo.r,
						tableInfo.s
					};
				}
				else
				{
					if (tableInfo.r != null && tableInfo.s != null)
					{
						tableName = new string[]
						{
							tableInfo.r,
							tableInfo.s
						};
					}
					else
					{
						if (tableInfo.s != null)
						{
							tableName = new string[]
							{
								tableInfo.s
							};
						}
					}
				}
			}
			catch (Exception anException)
			{
				throw new OlC(15, lgC.v(anException));
			}
			OOg packet = new OOg();
			long sequence = a.hU();
			int columnCount = resultSet.hw();
			try
			{
				this.H(a, resultSet, packet);
				bool flag = tableName != null;
				if (flag)
				{
					Ole.D(packet, sequence, tableName);
				}
				byte[] columnFlags = new byte[columnCount];
				for (int i = 0; i < columnCount; i++)
				{
					// A true entry in cro at a column's index gives that column flag 8, otherwise
					// 0; cro needs at least columnCount entries.
					columnFlags[i] = cro[i] ? (byte)8 : (byte)0;
				}
				Ole.i(packet, columnFlags);
				// The metadata-only reply ends with a count row that has token 193 and count 0.
				this.WriteCountRow(packet, sequence, 193, 0L);
				Oug.I(a, 4, packet, true);
			}
			catch (Exception anException2)
			{
				throw new OlC(4, lgC.v(anException2));
			}
		}

		public void v(Ouq a)
		{
			long sequence = a.hU();
			OOg packet = new OOg();
			Ole.H(packet, 0);
			Ole.E(packet, sequence, 0, 224, 0L);
			Oug.I(a, 4, packet, true);
		}

		public OOn b()
		{
			OOn result = this.statement;
			return result;
		}

		public void s(bool a)
		{
			this.skipMetadata = a;
		}

		private void WriteCountRow(OOg a, long d, short e, long h)
		{
			// Writes a one-column count result: a header with 17 and the done token, a single
			// column described by OOy.E(4) with size 1, and a closing record with 224.
			Ole.H(a, d, 17, e, h);
			Ole.H(a, 0);
			short index = 0;
			string relative = null;
			OOy gw_Long = OOy.E(4);
			int column_Size = 1;
			Ole.H(a, d, index, relative, 1, 0, 0, gw_Long, column_Size);
			Ole.E(a, d, 0, 224, 0L);
		}

		/// <summary>
		/// Maps statement type to a done token: AC gives 193, Av 197, Aj 195, Al 196, and any other
		/// type 193.
		/// </summary>
		private static short GetDoneToken(fy a)
		{
			bool flag = a is AC;
			short result;
			if (flag)
			{
				result = 193;
			}
			else
			{
				flag = (a is Av);
				if (flag)
				{
					result = 197;
				}
				else
				{
					flag = (a is Aj);
					if (flag)
					{
						result = 195;
					}
					else
					{
						flag = (a is Al);
						if (flag)
						{
							result = 196;
						}
						else
						{
							result = 193;
						}
					}
				}
			}
			return result;
		}
	}
}
