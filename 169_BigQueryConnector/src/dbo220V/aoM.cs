/*
 * Turns each decoded message into rows. The message's bytes are read as a record batch against
 * schema, each value is written into an ani row, and finished rows are collected into a list taken
 * from sink. The list is handed on through sink.M once it reaches batchSize. Reaching the row
 * limit, or any exception, stops processing through Stop.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;

namespace dbo220V
{
	internal sealed class aoM : aot
	{
		internal aoM(ant sink, avb schema)
		{
			this.sink = sink;
			this.schema = schema;
			stopped = false;
			batchSize = 10000;
		}

		/// <summary>
		/// Marks this consumer as stopped so that mT drops later messages, and passes the error to
		/// sink; null is passed when stopping at the row limit.
		/// </summary>
		private void Stop(Exception error)
		{
			stopped = true;
			sink.x(error);
		}

		public void mC(int limit)
		{
			rowLimit = limit;
		}

		public void ma(int size)
		{
			batchSize = size;
		}

		public void mK(bool value)
		{
		}

		public void k(int[] spans)
		{
			columnSpans = spans;
		}

		public void l(int[] units)
		{
			columnUnits = units;
		}

		public void j(koC mappings)
		{
			columnMappings = mappings;
		}

		public void mT(anl message)
		{
			bool flag = stopped;
			if (!flag)
			{
				try
				{
					axF batch = message.q<axF>();
					byte[] data = batch.u.x.y();
					avC reader = new avC(data);
					avx header = reader.y();
					avp recordBatch = reader.G(header.w(), header.c(), header.A(), schema);
					int rowCount = recordBatch.M(0).M();
					flag = rows == null;
					if (flag)
					{
						rows = sink.I();
					}
					int columnCount = recordBatch.p();
					for (int row = 0; row < rowCount; row++)
					{
						currentRow = ani.w();
						// columnIndex starts at 1 for each row and WriteValue advances it, so
						// columnSpans and columnUnits are read from index 1 onward.
						columnIndex = 1;
						for (int column = 0; column < columnCount; column++)
						{
							aMZ vector = recordBatch.M(column);
							object value = vector.gz(row);
							avM field = schema.D(column);
							this.WriteValue(field, value, false);
						}
						currentRow.v();
						currentRow.w(rows, columnMappings, rows.hm(), rowLimit);
					}
					// This is checked before a flush resets rows, and -1 means no limit. Example:
					// with rowLimit 100 and 100 collected rows this is true, and processing stops
					// after this message.
					bool limitReached = rowLimit != -1 && rows.hm() >= rowLimit;
					flag = rows.hm() >= batchSize;
					// Example: batchSize 10000, rowLimit 25000 and 10000 rows flush the list and
					// leave rowLimit at 15000. rows becomes null, so the next message asks sink
					// for a new list.
					if (flag)
					{
						flag = rowLimit > 0;
						if (flag)
						{
							rowLimit -= rows.hm();
						}
						sink.M();
						rows = null;
					}
					flag = rowLimit != -1 && limitReached;
					if (flag)
					{
						this.Stop(null);
					}
				}
				catch (Exception ex)
				{
					this.Stop(ex);
				}
			}
		}

		private void WriteValue(avM field, object value, bool inList)
		{
			// Type 1 writes nothing and skips the columns covered by its span.
			bool flag = field.t() == 1;
			if (flag)
			{
				columnIndex += columnSpans[columnIndex];
			}
			else
			{
				flag = field.t() == 13;
				if (flag)
				{
					// Outside a list item, the members are bracketed by currentRow.c with the
					// field name and by currentRow.A. Either way, the field itself takes one
					// column index before its members.
					if (!inList)
					{
						currentRow.c(field.v());
					}
					columnIndex++;
					wia<object> members = (wia<object>)value;
					int memberIndex = 0;
					using (kog<object> enumerator = members.v())
					{
						while (enumerator.MoveNext())
						{
							object member = enumerator.Current;
							this.WriteValue(field.M(memberIndex), member, false);
							memberIndex++;
						}
					}
					if (!inList)
					{
						currentRow.A();
					}
				}
				else
				{
					flag = field.t() == 12;
					if (flag)
					{
						wia<object> items = (wia<object>)value;
						avM itemField = field.M(0);
						int startIndex = columnIndex;
						currentRow.w(field.v());
						using (kog<object> enumerator = items.v())
						{
							while (enumerator.MoveNext())
							{
								object item = enumerator.Current;
								// Each item is written into the row returned by currentRow.l,
								// starting from the same startIndex, so all items share one set of
								// columns; afterwards currentRow becomes what v returns.
								currentRow = currentRow.l();
								columnIndex = startIndex;
								this.WriteValue(itemField, item, true);
								currentRow = currentRow.v();
							}
						}
						currentRow.c();
						columnIndex = startIndex;
						columnIndex += columnSpans[columnIndex];
					}
					else
					{
						// Items inside a list are written with a null name. FormatValue runs
						// before the increment, so it sees this value's column index.
						currentRow.S(inList ? null : field.v(), this.FormatValue(field, value, false));
						columnIndex++;
					}
				}
			}
		}

		private string FormatValue(avM field, object value, bool quoted)
		{
			lM time;
			string result;
			bool flag = value == null;
			if (flag)
			{
				result = null;
			}
			else
			{
				switch (field.t())
				{
				case 2:
					result = string.Concat(value);
					break;
				case 3:
					result = ((double)value).ToString(CultureInfo.InvariantCulture);
					break;
				case 7:
					result = ((Mv)value).M(28).ToString(CultureInfo.InvariantCulture);
					break;
				case 4:
					if (quoted)
					{
						result = "\"" + Uv.od((byte[])value) + "\"";
					}
					else
					{
						result = Uv.od((byte[])value);
					}
					break;
				case 5:
					if (quoted)
					{
						result = Uv.NN((string)value, true);
					}
					else
					{
						result = (string)value;
					}
					break;
				case 6:
					result = ((bool)value) ? "true" : "false";
					break;
				case 8:
					if (quoted)
					{
						time = lM.E((long)(int)value * 86400L, false);
						result = "\"" + time.FJ("yyyy-MM-dd") + "\"";
					}
					else
					{
						result = aov.k((int)value);
					}
					break;
				case 9:
					if (quoted)
					{
						time = lM.E((long)value / 1000000L, false);
						result = "\"" + time.FJ("") + "\"";
					}
					else
					{
						result = aov.f((long)value);
					}
					break;
				case 10:
					if (quoted)
					{
						time = lM.E((long)value / 1000000L, false);
						result = "\"" + time.ToString() + "\"";
					}
					else
					{
						// A columnUnits entry of 4 for this column selects aov.v; any other unit
						// selects aov.q.
						flag = columnUnits[columnIndex] == 4;
						if (flag)
						{
							result = aov.v((long)value);
						}
						else
						{
							result = aov.q((long)value);
						}
					}
					break;
				default:
					throw new Exception("Unexpected Arrow type decode request " + field.t());
				}
			}
			return result;
		}

		public void Jn()
		{
			// Hands on a partly filled list left after the last message; nothing is sent when no
			// rows are pending.
			bool flag = rows == null || rows.hm() <= 0;
			if (!flag)
			{
				sink.M();
			}
		}

		private int rowLimit;

		private int batchSize;

		private koC columnMappings;

		private int[] columnSpans;

		private int[] columnUnits;

		private ant sink;

		private avb schema;

		private wia<kow> rows;

		private bool stopped;

		private int columnIndex;

		private ani currentRow;
	}
}
