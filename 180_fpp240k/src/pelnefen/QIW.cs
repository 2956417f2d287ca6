/*
 * Holds one query's result rows in a queue that r fills and yU drains, with both sides locking on
 * that queue. The column layout comes from a Vy description. A following layout waits in
 * nextDescription until yt swaps it in, and VM marks pseudo layouts built from command status. W
 * and m record completion and affected-row counts through abstract hooks that subclasses supply.
 * WaitForRow reads the finished and batchEnded flags to decide whether more rows can come, pe
 * converts stored values to a requested type code, and o drains or cancels the running command
 * before a re-run or close.
 */
using pelnefen;
using System;
using System.Collections.Generic;

namespace pelnefen
{
	internal abstract class QIW : sh, sn
	{
		/// <summary>
		/// Column layout of a result set; F reports 0 when it was built with a null array.
		/// </summary>
		public class Vy
		{
			private ArO[] columns;

			internal Vy(ArO[] columns)
			{
				this.columns = columns;
			}

			public ArO[] Q()
			{
				ArO[] result = this.columns;
				return result;
			}

			public int F()
			{
				int result = this.columns == null ? 0 : this.columns.Length;
				return result;
			}
		}

		/// <summary>
		/// Marks a pseudo layout: l replaces a VM description at once instead of queuing the new
		/// layout.
		/// </summary>
		public sealed class VM : Vy
		{
			internal VM(ArO[] columns) : base(columns)
			{
			}
		}

		/// <summary>
		/// Fetched rows not yet consumed; r, yU, W, m, yt and o lock on this queue while touching
		/// shared state.
		/// </summary>
		private Queue<object[]> rows = new Queue<object[]>();

		private static int resultSetCounter = 0;

		private Vy description;

		private short[] binaryMask;

		private Vy nextDescription;

		private short[] nextBinaryMask;

		private static FrW eraDateFormat = new FrW("yyyy-MM-dd GG");

		private static FrW dateFormat = new FrW("yyyy-MM-dd");

		private Qhl activeCommand;

		private QIy connection;

		/// <summary>
		/// Taken from a static counter at construction, so each instance logs its own number in K.
		/// </summary>
		private int resultSetNumber = resultSetCounter++;

		private object[] currentRow;

		/// <summary>
		/// Set by W. Once the queue is empty, WaitForRow then reports that no more rows are coming.
		/// </summary>
		private bool finished;

		/// <summary>
		/// Set by m. WaitForRow clears it and calls activeCommand.hD() before it checks the queue
		/// again.
		/// </summary>
		private bool batchEnded;

		private int lastRowCount;

		private int affectedRows;

		/// <summary>
		/// Set only when o sends a cancel, so W can tell a requested interruption from an
		/// unexpected one.
		/// </summary>
		private bool canceled;

		protected internal QIW(QIy connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// Trims text to the span from its first to its last character among digits and + , - . For
		/// "$12 " the forward scan stops at 1 and the backward scan at 2, so FeQ.G gets start 1 and
		/// end 3. The backward scan never tests index 0, so text with no such character gives start
		/// = Length and end = 1, and empty text gives 0 and 0.
		/// </summary>
		static string TrimToNumber(string text)
		{
			int i = 0;
			bool searching = true;
			bool inRange;
			while (searching)
			{
				inRange = (i < text.Length);
				if (!inRange)
				{
					break;
				}
				char c = text[i];
				switch (c)
				{
				default:
					i++;
					break;
				case '+':
				case ',':
				case '-':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					searching = false;
					break;
				}
			}
			int start = i;
			i = text.Length - 1;
			searching = true;
			while (searching)
			{
				inRange = (i > 0);
				if (!inRange)
				{
					break;
				}
				char c = text[i];
				switch (c)
				{
				default:
					i--;
					break;
				case '+':
				case ',':
				case '-':
				case '.':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					searching = false;
					break;
				}
			}
			int end = i + 1;
			string result = FeQ.G(text, start, end);
			return result;
		}

		/// <summary>
		/// Drops a leading \x and reads the rest as pairs of hex digits, so "\x0aff" gives the
		/// bytes 0x0a and 0xff. An odd number of digits makes the last Substring throw.
		/// </summary>
		static byte[] ParseHex(string value)
		{
			string hex = value.StartsWith("\\x") ? FeQ.n(value, 2) : value;
			int length = hex.Length;
			byte[] bytes = new byte[length / 2];
			int position = 0;
			bool flag;
			while (true)
			{
				flag = (position < length);
				if (!flag)
				{
					break;
				}
				bytes[position / 2] = Convert.ToByte(hex.Substring(position, 2), 16);
				position += 2;
			}
			byte[] result = bytes;
			return result;
		}

		/// <summary>
		/// Renders any value with the format provider that connection.hh().Y() returns.
		/// </summary>
		private string FormatValue(object value)
		{
			string text = Convert.ToString(value, (IFormatProvider)connection.hh().Y());
			string result = text;
			return result;
		}

		/// <summary>
		/// An occurrence of " BC" after the first character yields dK(0). Otherwise the
		/// connection's hD().W parses the text as type 6 with the given scale.
		/// </summary>
		private dK ParseTimestamp(string text, int scale, ArO column)
		{
			int eraIndex = text.IndexOf(" BC");
			dK result;
			if (eraIndex > 0)
			{
				result = new dK(0L);
			}
			else
			{
				result = (dK)connection.hD().W(text, 6, scale);
			}
			return result;
		}

		/// <summary>
		/// Used when Qxh.daq is set: text starting with "-" or with year "0000" maps to dK(0), and
		/// anything else is parsed as type 5.
		/// </summary>
		private dK ParseDate(string text)
		{
			dK result;
			if (!text.StartsWith("-") && !text.StartsWith("0000"))
			{
				dK date = (dK)connection.hD().W(text, 5, 0);
				result = date;
			}
			else
			{
				result = new dK(0L);
			}
			return result;
		}

		/// <summary>
		/// Used when Qxh.daq is clear: only text ending in "BC" maps to dK(0).
		/// </summary>
		private dK ParseDateWithoutEra(string text)
		{
			dK result;
			if (!text.EndsWith("BC"))
			{
				dK date = (dK)connection.hD().W(text, 5, 0);
				result = date;
			}
			else
			{
				result = new dK(0L);
			}
			return result;
		}

		/// <summary>
		/// Decides whether a row is available and passes every answer through connection.XV. Queued
		/// rows come first, and otherwise finished means no more rows. A pending batch end is
		/// cleared and activeCommand.hD() is called, after which the queue is checked again, once
		/// inside this lock and once in a second one.
		/// </summary>
		private bool WaitForRow()
		{
			lock (rows)
			{
				if (rows.Count > 0)
				{
					return connection.XV(true);
				}
				if (finished)
				{
					return connection.XV(false);
				}
				if (batchEnded)
				{
					// Clearing the flag before hD() keeps a later call from running hD() again for
					// the same batch end.
					batchEnded = false;
					if (activeCommand != null)
					{
						activeCommand.hD();
					}
				}
				if (rows.Count > 0)
				{
					return connection.XV(true);
				}
			}
			lock (rows)
			{
				if (rows.Count > 0)
				{
					return connection.XV(true);
				}
			}
			return connection.XV(false);
		}

		/// <summary>
		/// Only a Qsd from ha needs preparing: it goes through Qsn.W and its x() result decides.
		/// Anything else, null included, lets execution proceed.
		/// </summary>
		private bool PrepareCommand()
		{
			Qsl command = ha();
			bool result;
			if ((object)command is Qsd)
			{
				Qsn.W(command);
				bool flag = !((Qsd)(object)command).x();
				if (flag)
				{
					result = false;
					return result;
				}
			}
			result = true;
			return result;
		}

		internal void F()
		{
			hq();
		}

		/// <summary>
		/// Re-executes: o(false) first drains the previous command, and finished is reset so
		/// WaitForRow will wait again. The command that gX builds with kind 10 becomes
		/// activeCommand only if preparation succeeded.
		/// </summary>
		internal void F(bool binary)
		{
			o(false);
			finished = false;
			bool flag = !PrepareCommand();
			if (!flag)
			{
				activeCommand = Qsn.W(gX((QsK)10, binary));
			}
		}

		protected internal QIy Q()
		{
			QIy result = connection;
			return result;
		}

		public void x()
		{
			hf();
		}

		/// <summary>
		/// Moves to a pending layout, returning false when none is waiting. Under the lock it
		/// resets finished, installs the layout and mask through B, and then clears the pending
		/// slot with l(null, null), which takes l's storing branch because the description is null.
		/// </summary>
		public bool yt()
		{
			bool flag = nextDescription == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				lock (rows)
				{
					finished = false;
					B(nextDescription, nextBinaryMask);
					l(null, null);
				}
				result = true;
			}
			return result;
		}

		public bool yh()
		{
			bool result = false;
			return result;
		}

		public bool yX()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Advances to the next row. When WaitForRow says none is coming, currentRow becomes null
		/// so S and pe return null.
		/// </summary>
		public bool yU()
		{
			bool flag = WaitForRow();
			bool result;
			if (!flag)
			{
				currentRow = null;
				result = false;
			}
			else
			{
				lock (rows)
				{
					currentRow = rows.Dequeue();
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// A direction of -1 re-runs the query and reuses the binary flag from the current
		/// command's hc().hs().Dp() chain; other directions only wait. No row is consumed here,
		/// because yU does that.
		/// </summary>
		public bool Oh(int direction)
		{
			bool flag = direction == -1;
			if (flag)
			{
				bool binary = activeCommand != null && activeCommand.hc().hs().Dp();
				F(binary);
			}
			bool result = WaitForRow();
			return result;
		}

		/// <summary>
		/// Closes the set: stops or drains the command, runs the hf hook through x, then drops the
		/// current row and anything still queued.
		/// </summary>
		public void ya()
		{
			o(false);
			x();
			currentRow = null;
			rows.Clear();
		}

		public virtual ArO[] yq()
		{
			ArO[] result = (description != null) ? description.Q() : null;
			return result;
		}

		/// <summary>
		/// Returns the raw stored value without conversion; an index outside the columns gives
		/// null.
		/// </summary>
		public object S(int index)
		{
			object result = (index >= 0 && index < yf()) ? currentRow[index] : null;
			return result;
		}

		/// <summary>
		/// Converts to the column's own type code through pe.
		/// </summary>
		public object OD(int index)
		{
			object result = (index >= 0 && index < yf()) ? pe(index, yq()[index].d()) : null;
			return result;
		}

		/// <summary>
		/// Converts a stored value to a requested type code in stages. The value comes back
		/// unchanged when it is absent or null, when the type is -99, or when the type equals the
		/// column's and the binary mask marks the column. Type 16 on a type-16 column only sends
		/// bpchar or character strings through hP.Nt. Everything else is rendered to text, handled
		/// according to the column's QmF category, and turned into the final value by
		/// connection.hD().W.
		/// </summary>
		public object pe(int index, int type)
		{
			bool flag = currentRow == null || index < 0 || index >= yf();
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				object value = currentRow[index];
				flag = (value == null);
				if (flag)
				{
					result = value;
				}
				else
				{
					flag = (type == -99);
					if (flag)
					{
						result = value;
					}
					else
					{
						ArO[] columns = yq();
						ArO column = columns[index];
						flag = (type == column.d());
						if (flag)
						{
							short[] mask = d();
							// A nonzero mask entry keeps the value unconverted when the requested
							// type matches the column's.
							flag = (mask != null && index >= 0 && index < mask.Length && mask[index] != 0);
							if (flag)
							{
								result = value;
								return result;
							}
						}
						flag = (type == 16 && column.d() == 16);
						if (flag)
						{
							flag = (value is string);
							if (flag)
							{
								string nativeType = column.Nk("native type");
								flag = (nativeType != null && (nativeType.Equals("bpchar") || nativeType.Equals("character")));
								if (flag)
								{
									result = hP.Nt((string)value);
									return result;
								}
							}
							result = value;
						}
						else
						{
							int scale = column.n();
							string text = FormatValue(value);
							flag = (text == null);
							if (flag)
							{
								result = null;
							}
							else
							{
								flag = QmF.Y(column);
								if (flag)
								{
									// For a QmF.Y column whose scale equals nB.u(7), the scale is
									// read from the text instead: "3.1400" has its dot at index 1
									// in a length of 6, giving scale 4.
									flag = (scale == nB.u(7));
									if (flag)
									{
										int dot = text.IndexOf('.');
										flag = (dot >= 0);
										if (flag)
										{
											scale = text.Length - dot - 1;
										}
									}
								}
								else
								{
									flag = QmF.T(column);
									if (flag)
									{
										// Hex text from a QmF.T column becomes bytes. Type 1
										// returns them directly, and any other type turns them
										// back into text through connection.hD().wO first.
										byte[] bytes = ParseHex(text);
										flag = (type == 1);
										if (flag)
										{
											result = bytes;
											return result;
										}
										text = connection.hD().wO(bytes);
									}
									else
									{
										flag = QmF.J(column);
										if (flag)
										{
											// QmF.J columns come back as the text itself, whatever
											// type was requested.
											result = text;
											return result;
										}
										flag = QmF.o(column);
										if (flag)
										{
											// QmF.o columns lose their surrounding non-numeric
											// characters before the final parse.
											text = TrimToNumber(text);
										}
										else
										{
											// Date and time parsing is skipped when type 16 is
											// requested, so that text goes straight to the final W
											// call.
											flag = (type != 16);
											if (flag)
											{
												flag = QmF.W(column);
												if (flag)
												{
													// Each of the timestamp, date and interval branches
													// returns the parsed value when the type matches (6,
													// 5 or 17). Otherwise it re-renders the value as
													// text for the final W call.
													dK timestamp = ParseTimestamp(text, scale, column);
													flag = (type == 6);
													if (flag)
													{
														result = timestamp;
														return result;
													}
													text = FormatValue(timestamp);
												}
												else
												{
													flag = QmF.E(column);
													if (flag)
													{
														dK date = Qxh.daq ? ParseDate(text) : ParseDateWithoutEra(text);
														flag = (type == 5);
														if (flag)
														{
															result = date;
															return result;
														}
														text = FormatValue(date);
													}
													else
													{
														flag = QmF.K(column);
														if (flag)
														{
															TimeSpan interval = QmF.Q(text);
															flag = (type == 17);
															if (flag)
															{
																result = interval;
																return result;
															}
															text = FormatValue(interval);
														}
													}
												}
											}
										}
									}
								}
								// Every path not returned above ends here with the text and scale
								// as rewritten by the earlier steps.
								result = connection.hD().W(text, type, scale);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Column count, or 0 before any description is installed; S, OD and pe use it for bounds
		/// checks.
		/// </summary>
		public int yf()
		{
			int result = (description == null) ? 0 : description.F();
			return result;
		}

		public int yR()
		{
			int result = affectedRows;
			return result;
		}

		public void Oc(VK value)
		{
		}

		/// <summary>
		/// Logs only when Qsn.U is set and the mask is non-null. The message reads prefix +
		/// "ResultSet #n, binary row buffer mask: a, b, c" and goes to Qsn.o with 6.
		/// </summary>
		public void K(short[] mask, string prefix)
		{
			bool flag = !Qsn.U || mask == null;
			if (!flag)
			{
				Feh message = new Feh(prefix).fs("ResultSet #").fs(resultSetNumber).fs(", binary row buffer mask: ");
				int i = 0;
				bool inRange;
				while (true)
				{
					inRange = (i < mask.Length);
					if (!inRange)
					{
						break;
					}
					flag = (i > 0);
					if (flag)
					{
						message.fs(", ");
					}
					message.fs(mask[i]);
					i++;
				}
				Qsn.o(6, connection, message.ToString());
			}
		}

		/// <summary>
		/// Makes the layout and mask current at once and logs the mask.
		/// </summary>
		public virtual void B(Vy description, short[] mask)
		{
			this.description = description;
			binaryMask = mask;
			K(mask, "");
		}

		/// <summary>
		/// Accepts the layout that comes next. If a real layout arrives while the current one is a
		/// pseudo VM, it replaces the current one at once and l returns false. Otherwise it is
		/// stored as pending for yt and l returns true. Passing nulls clears the pending slot.
		/// </summary>
		public bool l(Vy description, short[] mask)
		{
			bool flag = description != null && this.description is VM;
			bool result;
			if (flag)
			{
				B(description, mask);
				l(null, null);
				result = false;
			}
			else
			{
				K(mask, "(next) ");
				nextDescription = description;
				nextBinaryMask = mask;
				result = true;
			}
			return result;
		}

		public short[] d()
		{
			short[] result = binaryMask;
			return result;
		}

		/// <summary>
		/// Producer side: a row whose length differs from the column count is reported through
		/// connection.Y with 4 and dropped. Otherwise it is queued and Qsn.Q is called on the
		/// queue.
		/// </summary>
		public void r(object[] row)
		{
			lock (rows)
			{
				bool flag = description.F() != row.Length;
				if (flag)
				{
					connection.Y("Accepted row size is different", 4);
				}
				else
				{
					rows.Enqueue(row);
					Qsn.Q(rows);
				}
			}
		}

		/// <summary>
		/// Completes the set only once, because the finished check makes later calls do nothing.
		/// The status is split on spaces and handed to gU with the error, and gU's result becomes
		/// affectedRows. Qsn.Q runs on the queue even if gU throws. An interruption that o didn't
		/// request is logged, and any interruption resets canceled.
		/// </summary>
		public void W(string status, string error, bool interrupted)
		{
			bool flag = finished;
			if (!flag)
			{
				lock (rows)
				{
					finished = true;
					try
					{
						affectedRows = gU(hP.EK(status, ' '), error);
					}
					finally
					{
						Qsn.Q(rows);
					}
				}
				flag = !interrupted;
				if (!flag)
				{
					flag = canceled;
					if (!flag)
					{
						Qsn.o(6, connection, "Unexpected query interruption !!!");
					}
					canceled = false;
				}
			}
		}

		public void E(long[] values)
		{
			te(values);
		}

		public int[] I()
		{
			int[] result = ht();
			return result;
		}

		/// <summary>
		/// Marks the batch end once, until WaitForRow clears the flag, and stores hR()'s count as
		/// affectedRows.
		/// </summary>
		public void m()
		{
			bool flag = batchEnded;
			if (!flag)
			{
				lock (rows)
				{
					affectedRows = hR();
					batchEnded = true;
				}
			}
		}

		/// <summary>
		/// Stops the current command before a re-run or close. It does nothing unless
		/// connection.Dk().n() holds and a command is active, and only a QIj honours cancel.
		/// Without cancel, a yU that yields no row ends the method at once. A finished result only
		/// has its queued rows cleared. An unfinished one is cancelled through connection.r when
		/// cancel is set or connection.Di() holds; then the remaining rows are read off with yU, hq
		/// runs and activeCommand is cleared. Exceptions are only logged, and the finally block
		/// logs how many rows were dropped.
		/// </summary>
		public void o(bool cancel)
		{
			canceled = false;
			bool flag = !connection.Dk().n();
			bool flag2;
			if (!flag)
			{
				flag = (activeCommand == null);
				if (!flag)
				{
					int count = 0;
					bool fetched = false;
					bool discarded = false;
					bool canceledNow = false;
					try
					{
						cancel = (cancel && this is QIj);
						flag = (!cancel && !yU());
						if (!flag)
						{
							fetched = true;
							lock (rows)
							{
								flag2 = finished;
								if (flag2)
								{
									count = rows.Count;
									rows.Clear();
									return;
								}
							}
							discarded = true;
							flag = (!cancel && !connection.Di());
							if (!flag)
							{
								object[] args = new object[1];
								args[0] = (this as QIj)?.H();
								Qsn.K(2, connection, "Canceling query: {0}", args);
								lock (rows)
								{
									flag2 = finished;
									if (!flag2)
									{
										connection.r(activeCommand.hc());
										canceled = true;
										canceledNow = true;
									}
									count = rows.Count;
									rows.Clear();
								}
								while (true)
								{
									// Reads rows until the batch ends, so the cancelled command's
									// trailing rows are consumed before tg(false).
									flag2 = (connection.Dk().n() && yU() && !batchEnded);
									if (!flag2)
									{
										break;
									}
									count++;
								}
								activeCommand.hc().tg(false);
								flag = !Qsn.U;
								if (!flag)
								{
									Qsn.o(6, connection, "Sync cancel query.");
								}
							}
							while (true)
							{
								flag2 = (connection.Dk().n() && yU());
								if (!flag2)
								{
									break;
								}
								count++;
							}
							F();
							activeCommand = null;
						}
					}
					catch (Exception ex)
					{
						object[] args = new object[1];
						args[0] = ex.Message;
						Qsn.K(2, connection, "Cleaning error: {0}", args);
					}
					finally
					{
						flag2 = (fetched && count > 0);
						if (flag2)
						{
							object[] args = new object[2];
							args[0] = count;
							args[1] = (discarded ? (canceledNow ? "discarded with canceling" : "discarded") : "ignored");
							Qsn.K(2, connection, "{0} fetched rows {1}.", args);
						}
					}
				}
			}
		}

		public void dg(string[] names)
		{
		}

		/// <summary>
		/// Reports whether the queue size changed since the previous call. lastRowCount starts at
		/// 0, so sizes 3, 3, 1 give true, false, true. The count is read without the lock.
		/// </summary>
		public bool P()
		{
			int count = rows.Count;
			bool result = count != lastRowCount;
			lastRowCount = count;
			return result;
		}

		/// <summary>
		/// pseudo selects VM, the marker that lets l replace this layout with a real one.
		/// </summary>
		public static Vy E(ArO[] columns, bool pseudo)
		{
			Vy result = pseudo ? new VM(columns) : new Vy(columns);
			return result;
		}

		/// <summary>
		/// Hooks for subclasses: gX builds the command to run, ha supplies one to prepare, hq runs
		/// after o drains, hf runs on close, gU and hR turn completion into an affected-row count,
		/// and hh names the statement.
		/// </summary>
		protected internal abstract Qsl gX(QsK kind, bool binary);

		protected internal abstract Qsl ha();

		protected internal abstract void hq();

		protected internal abstract void hf();

		protected internal abstract int gU(string[] words, string error);

		protected internal abstract int hR();

		protected internal abstract void te(long[] values);

		protected internal abstract int[] ht();

		protected internal abstract string hh();
	}
}
