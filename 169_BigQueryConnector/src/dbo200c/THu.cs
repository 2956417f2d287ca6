/*
 * Builds rows of string cells from a streamed response. Yf passes each message's bytes to the ToH
 * reader that was created with this handler, and the handler methods Ys/CA, YY/CB and As keep the
 * per-row state. At depth zero, values become cells converted by conversionKinds; nested objects
 * and arrays are rendered into one JSON cell by THv. nodeIndex walks skipCounts, leafCounts and
 * leafFlags as in THA, while columnIndex selects the conversion. Full batches go to target.F, and
 * errors or the row limit end the stream through Fail.
 */
using System;
using KawaZon;

namespace dbo200c
{
	internal sealed class THu : THI, Tog
	{
		private int maxRows;

		private int batchSize;

		private bool flattenObjects;

		/// <summary>
		/// Per-column conversion selector, read by As at columnIndex.
		/// </summary>
		private int[] conversionKinds;

		private int columnCount;

		private TcN target;

		private ToH reader;

		private Nkw<fwx> batch;

		private int rowCount;

		private bool stopped;

		private int[] skipCounts;

		private int[] leafCounts;

		private bool[] leafFlags;

		private bool inRow;

		private fwx currentRow;

		private int columnIndex;

		private int nodeIndex;

		/// <summary>
		/// Depth inside the current JSON cell; zero means the next value belongs directly to the
		/// row.
		/// </summary>
		private int nestingDepth;

		/// <summary>
		/// Open objects whose names lack the "__" prefix; while this is above zero, CA pops
		/// objectStack instead of finishing the row.
		/// </summary>
		private int skippedObjects;

		/// <summary>
		/// Set when a whole array column is emitted as nulls, so that its contents are not written.
		/// </summary>
		private bool skipping;

		private THv jsonWriter;

		private fwc<bool> objectStack;

		/// <summary>
		/// reader gets this handler and schema; batchSize stays 0 until YN is called.
		/// </summary>
		public THu(TcN rowTarget, ToB schema)
		{
			target = rowTarget;
			reader = new ToH(this);
			reader.u(schema);
			maxRows = -1;
			rowCount = 0;
			flattenObjects = true;
			nestingDepth = 0;
			jsonWriter = new THv();
			objectStack = new fwc<bool>();
			stopped = false;
		}

		private void Fail(System.Exception error)
		{
			stopped = true;
			target.J(error);
		}

		public void YQ(int value)
		{
			maxRows = value;
		}

		public void YN(int value)
		{
			batchSize = value;
		}

		public void YV(bool value)
		{
			flattenObjects = value;
		}

		public void w(int[] value)
		{
			conversionKinds = value;
		}

		public void m(int value)
		{
			columnCount = value;
		}

		public void u(int[] value)
		{
			skipCounts = value;
		}

		public void v(int[] value)
		{
			leafCounts = value;
		}

		public void J(bool[] value)
		{
			leafFlags = value;
		}

		public void Yf(THH message)
		{
			if (stopped)
			{
				return;
			}
			try
			{
				TLH response = message.r<TLH>();
				byte[] array = response.P.c.H();
				reader.Gh(array, 0, array.Length);
			}
			catch (System.Exception ex)
			{
                this.Fail(ex);
			}
		}

		public void Cl()
		{
            if (batch != null && batch.UK() > 0)
			{
                target.F();
			}
		}

		public void Ye(ToB schema)
		{
		}

		public void Ys(string fieldName)
		{
			if (stopped)
			{
				return;
			}
			// Inside a JSON cell, or for any object within a row when flattenObjects is off, the
			// object is written through jsonWriter. The outermost one resets the writer with H and
			// opens an unnamed object.
			if (nestingDepth > 0 || (!flattenObjects && inRow))
			{
				if (nestingDepth == 0)
				{
					jsonWriter.H();
				}
				if (!skipping)
				{
					if (nestingDepth == 0)
					{
                        jsonWriter.w(null);
					}
					else
					{
						jsonWriter.w(fieldName);
					}
				}
				nestingDepth++;
				return;
			}
			// Inside a row, an object whose name lacks "__" uses up one entry and is counted in
			// skippedObjects; outside a row, the object starts a new row with nodeIndex 1.
			if (inRow)
			{
				bool flag = THu.r(fieldName);
				objectStack.k(flag);
				if (!flag)
				{
					nodeIndex++;
					skippedObjects++;
					return;
				}
			}
			else
			{
				currentRow = new fwx(columnCount);
				skippedObjects = 0;
				columnIndex = 0;
				inRow = true;
				nodeIndex = 1;
			}
		}

		public void CA()
		{
			if (stopped)
			{
				return;
			}
			if (nestingDepth > 0)
			{
				nestingDepth--;
				if (!skipping)
				{
					jsonWriter.T();
				}
				if (nestingDepth == 0)
				{
					if (!skipping)
					{
						string text = jsonWriter.b();
						if (text.Equals("{}"))
						{
							currentRow.Add(null);
						}
						else
						{
							currentRow.Add(text);
						}
						columnIndex++;
						nodeIndex++;
					}
					skipping = false;
				}
			}
			else
			{
				// While skippedObjects is above zero, popping false just removes that object from
				// the count; with the count at zero, the end finishes currentRow.
				if (skippedObjects > 0)
				{
					bool flag = objectStack.q();
					if (!flag)
					{
						skippedObjects--;
						return;
					}
				}
				else
				{
					inRow = false;
					if (batch == null)
					{
						try
						{
                            batch = target.v();
						}
						catch (Bu ex)
						{
                            this.Fail(ex);
							return;
						}
					}
					batch.Add(currentRow);
					rowCount++;
					// Reaching maxRows sets stopped, but the row is still added and the batch
					// check still runs before Fail(null).
					if (maxRows != -1 && rowCount == maxRows)
					{
						stopped = true;
					}
					// Equality is checked after every row, so each handed-on batch holds exactly
					// batchSize rows.
					if (batch.UK() == batchSize)
					{
						try
						{
                            target.F();
						}
						catch (Bu ex)
						{
                            this.Fail(ex);
							return;
						}
						batch = null;
					}
					if (stopped)
					{
                        this.Fail(null);
					}
				}
			}
		}

		public void YY(string fieldName)
		{
			if (stopped)
			{
				return;
			}
			if (nestingDepth == 0)
			{
				// At depth zero, a false leafFlags entry turns the whole array into leafCounts
				// nulls and sets skipping, so nested events write nothing until the depth returns
				// to zero.
				skipping = !leafFlags[nodeIndex];
				if (skipping)
				{
					int num = leafCounts[nodeIndex];
					columnIndex += num;
					nodeIndex += skipCounts[nodeIndex];
					for (int i = 0; i < num; i++)
					{
						currentRow.Add(null);
					}
				}
				else
				{
					jsonWriter.H();
					jsonWriter.o(null);
				}
			}
			else if (!skipping)
			{
				jsonWriter.o(fieldName);
			}
			nestingDepth++;
		}

		public void CB()
		{
			if (stopped)
			{
				return;
			}
			nestingDepth--;
			if (!skipping)
			{
				jsonWriter.o();
			}
			if (nestingDepth == 0)
			{
				if (!skipping)
				{
					string text = jsonWriter.b();
					if (text.Equals("[]"))
					{
						currentRow.Add(null);
					}
					else
					{
						currentRow.Add(text);
					}
					columnIndex++;
					nodeIndex++;
				}
				skipping = false;
			}
		}

		public void YC(string fieldName)
		{
		}

		public void CD()
		{
		}

		public void As(string fieldName, ToJ tokenType, Tok token, object value)
		{
			if (stopped)
			{
				return;
			}
			string text = null;
			if (nestingDepth > 0)
			{
				if (!skipping)
				{
					jsonWriter.a(fieldName, tokenType, value);
				}
			}
			else if (value != null)
			{
				// conversionKinds is indexed by columnIndex, which counts cells, while nodeIndex
				// counts entries.
				int kind = conversionKinds[columnIndex];
				switch (kind)
				{
				case 0:
				{
					// Examples: kind 0 turns 2500000 into "2", kind 1 turns 7 into "70", and kind
					// 2 turns 3 into "259200".
					long micros = (long)value;
					text = (micros / 1000000L).ToString();
					break;
				}
				case 1:
				{
					long ticks = (long)value;
					text = (ticks * 10L).ToString();
					break;
				}
				case 2:
				{
					long days = (long)value;
					text = (days * 86400L).ToString();
					break;
				}
				case 3:
				{
					string timestamp = (string)value;
					// Digits accumulate into year, month, day, hour, minute and second, moving to
					// the next part at '-', '-', 'T', ':', ':' and '.'. Characters after '.' are
					// ignored, and any other character is treated as a digit.
					int part = 0;
					int year = 0;
					int month = 0;
					int day = 0;
					int hour = 0;
					int minute = 0;
					int second = 0;
					for (int i = 0; i < timestamp.Length; i++)
					{
						char ch = timestamp[i];
						switch (part)
						{
						case 0:
							if (ch == '-')
							{
								part++;
							}
							else
							{
								year = year * 10 + (ch - '0');
							}
							break;
						case 1:
							if (ch == '-')
							{
								part++;
							}
							else
							{
								month = month * 10 + (ch - '0');
							}
							break;
						case 2:
							if (ch == 'T')
							{
								part++;
							}
							else
							{
								day = day * 10 + (ch - '0');
							}
							break;
						case 3:
							if (ch == ':')
							{
								part++;
							}
							else
							{
								hour = hour * 10 + (ch - '0');
							}
							break;
						case 4:
							if (ch == ':')
							{
								part++;
							}
							else
							{
								minute = minute * 10 + (ch - '0');
							}
							break;
						case 5:
							if (ch == '.')
							{
								part++;
							}
							else
							{
								second = second * 10 + (ch - '0');
							}
							break;
						}
					}
					text = string.Concat(new BA(year, month, day, hour, minute, second).NB());
					break;
				}
				case 4:
				case 5:
				{
					// Kind 4 passes precision 9 and kind 5 passes 38 to TgH.n.
					int precision = (kind == 4) ? 9 : 38;
					byte[] bytes = (byte[])value;
					text = TgH.n(bytes, precision).ToString();
					break;
				}
				default:
					if (tokenType == (ToJ)7)
					{
						text = ((string)value);
					}
					else
					{
						text = value.ToString();
					}
					break;
				}
				currentRow.Add(text);
				nodeIndex++;
				columnIndex++;
				return;
			}
			// A null at depth zero adds leafCounts nulls and skips the entry's subtree, keeping
			// the row width fixed.
			int nullCount = leafCounts[nodeIndex];
			columnIndex += nullCount;
			nodeIndex += skipCounts[nodeIndex];
			for (int i = 0; i < nullCount; i++)
			{
				currentRow.Add(null);
			}
		}

		/// <summary>
		/// True when fieldName begins with two underscores; THv.w applies the same test.
		/// </summary>
		public static bool r(string fieldName)
		{
			return fieldName.StartsWith("__");
		}
	}
}
