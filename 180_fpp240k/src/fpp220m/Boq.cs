using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;

namespace fpp220m
{
    ///<summary>Contains a single result set.  This object is meant for internal use only.</summary>
    internal abstract class Boq : Ke, de
    {
        /// <summary>
        /// The current and next result each carry their own binary row buffer mask, and the two are
        /// swapped together in FZ.
        /// </summary>
        private Of currentResult;
        private short[] currentMask;
        private Of nextResult;
        private short[] nextMask;
        private Bov command;
        private Bdn connection;
        private object[] currentRow;
        private bool completed;
        private bool moreResultsPending;
        private int rowsAffected;
        /// <summary>
        /// cancelSent is set only when T actually sends a cancel, so k can tell an expected
        /// interruption from an unexpected one.
        /// </summary>
        private bool cancelSent;
        private bool cancelRequested;

		public abstract bool qP();

        /// <summary>
        /// Gets the command message to be sent to the server.
        /// </summary>
        /// <param name="type">The type of the command.</param>
        /// <param name="flag">The flag.</param>
        /// <param name="notWatched">Whether the query is not watched.</param>
        /// <returns>The command message.</returns>
		protected internal abstract Bum Fw(Big type, bool flag, bool notWatched);

        /// <summary>
        /// Gets the message to be run before the command.
        /// </summary>
        /// <param name="flag">The flag.</param>
        /// <param name="notWatched">Whether the query is not watched.</param>
        /// <returns>
        /// The message.
        /// </returns>
		protected internal abstract Bum gZ(bool flag, bool notWatched);

        ///<summary>Handles the row description of the result.</summary>
		protected internal abstract void hP();

        ///<summary>Closes this result set.</summary>
        ///<param name="release">Whether the server-side resources are released.</param>
		protected internal abstract void la(bool release);

        ///<summary>Handles the completion status of the query.</summary>
		///<param name="tokens">The words of the status.</param>
		///<param name="error">The error message, if any.</param>
		///<returns>The number of affected rows.</returns>
		protected internal abstract int KP(string[] tokens, string error);

        ///<summary>Gets the status of the next result.</summary>
        ///<returns>The query status.</returns>
		protected internal abstract int hi();

        ///<summary>Sets the given values.</summary>
        ///<param name="values">The values to set.</param>
		protected internal abstract void lw(long[] values);

        /// <summary>
        /// Gets the statistics.
        /// </summary>
        /// <returns>
        /// The statistics.
        /// </returns>
		protected internal abstract int[] hb();

        /// <summary>
        /// Starts watching the query.
        /// </summary>
		protected internal abstract bool hx();

        /// <summary>
        /// Stops watching the query.
        /// </summary>
        /// <returns>
        /// Value indicating if the query was canceled.
        /// </returns>
		protected internal abstract bool hF();

		///<summary>Returns a string describing the result set.</summary>
		protected internal abstract string hq();

        ///<summary>Counts the result sets created.</summary>
		private static int resultSetCounter = 0;
        private static readonly Xnr dateFormatWithEra = new Xnr("yyyy-MM-dd GG");
        private static readonly Xnr dateFormat = new Xnr("yyyy-MM-dd");
        /// <summary>
        /// Record queue.
        /// </summary>
		private readonly Queue<object[]> rows = new Queue<object[]>();

        ///<summary>The number of this result set.</summary>
		private int resultSetNumber = resultSetCounter++;

        /// <summary>
        /// Constructs the result set.
        /// </summary>
        /// <param name="owner">The owning connection.</param>
		protected internal Boq(Bdn owner) { connection = owner; }

        /// <summary>
        /// Returns the numeric part of the string.
        /// </summary>
        /// <param name="text">Value of the string.</param>
        /// <returns>Numeric part of the string.</returns>
		private static string ExtractNumber(string text)
		{
			// Skip the leading non-numerics
			int position = 0;
			bool searching = true;
			while (searching && position < text.Length)
			{
				switch (text[position])
				{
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

					default:
						position++;
						break;
				}
			}
			int start = position;

			// Skip the trailing non-numerics
			position = text.Length - 1;
			searching = true;
			// The backward scan stops at index 0 without testing it, so end is never below 1.
			while (searching && position > 0)
			{
				switch (text[position])
				{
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

					default:
						position--;
						break;
				}
			}
			int end = position + 1;
			string number = Xrg.j(text, start, end);
			return number;
		}

        /// <summary>
        /// Returns the bytes of a hexadecimal string.  Value is in the form of '\x55555555'.
        /// </summary>
        /// <param name="text">String representing the hexadecimal bytes.</param>
        /// <returns>The bytes.</returns>
		private static byte[] ParseHex(string text)
		{
			// An optional leading \x prefix is dropped before decoding. Each pair of hex digits
			// gives one byte, so the buffer is half the digit count.
			string hex = text.StartsWith("\\x") ? Xrg.Q(text, 2) : text;
			int length = hex.Length;
			byte[] buffer = new byte[length / 2];
			int position = 0;
			while (position < length)
			{
				buffer[position / 2] = Convert.ToByte(hex.Substring(position, 2), 16);
				position += 2;
			}
			byte[] bytes = buffer;
			return bytes;
		}

        /// <summary>
        /// Returns a string value from the object.
        /// </summary>
        /// <param name="value">Object value.</param>
        /// <returns>String value from the object.</returns>
		private string Format(object value)
		{
            // The conversion uses the culture or format provider supplied by the connection, so
            // numbers and dates are not formatted with the thread culture.
            string formatted = Convert.ToString(value, connection.U().k());
			string text = formatted;
			return text;
        }

        /// <summary>
        /// Returns a timestamp value; dates before Christ give the zero value.
        /// </summary>
        /// <param name="text">Value of the timestamp.</param>
        /// <param name="scale">Scale.</param>
        /// <param name="column">The column.</param>
        /// <returns>The timestamp value.</returns>
		private ly ParseTimestamp(string text, int scale, JyP column)
		{
			// IndexOf returns -1 when the text has no " BC" and 0 when it starts with it; only a
			// match after position 0 gives the zero value.
			int era = text.IndexOf(" BC");
			ly value;
			if (era > 0)
			{
				value = new ly(0);
			}
			else
			{
				value = (ly)connection.R().T(text, 6, scale);
			}
			return value;
        }

        /// <summary>
        /// Returns a date value; negative or zero years give the zero value.
        /// </summary>
        /// <param name="text">Value of the date.</param>
        /// <returns>The date value.</returns>
		private ly ParseDateUnlessNegative(string text)
		{
			ly parsed, value;
			// A leading minus or year 0000 cannot be represented, so the zero value stands in for
			// it.
			if (text.StartsWith("-") || text.StartsWith("0000"))
			{
				value = new ly(0);
			}
			else
			{
				parsed = (ly)connection.R().T(text, 5, 0);
				value = parsed;
			}
			return value;
        }

        /// <summary>
        /// Returns a date value; dates before Christ give the zero value.
        /// </summary>
        /// <param name="text">Value of the date.</param>
        /// <returns>The date value.</returns>
		private ly ParseDateUnlessBc(string text)
		{
			ly parsed, value;
			if (text.EndsWith("BC"))
			{
				value = new ly(0);
			}
			else
			{
				parsed = (ly)connection.R().T(text, 5, 0);
				value = parsed;
			}
			return value;
		}

        /// <summary>
        /// Indicates if data is available.
        /// </summary>
        /// <returns>Value indicating if data is available.</returns>
		private bool HasRows()
		{
			// Rows may still be arriving, so the queue is checked again after pending results are
			// fetched by command.hc().
			lock (rows)
			{
				bool available;
				if (rows.Count > 0)
				{
					available = connection.lN(true);
					return available;
				}
				if (completed)
				{
					available = connection.lN(false);
					return available;
				}
				// A following result is pending, so its rows are read now; the flag is cleared
				// first so this happens only once.
				if (moreResultsPending)
				{
					moreResultsPending = false;
					if (command != null)
					{
						command.hc();
					}
				}
				if (rows.Count > 0)
				{
					available = connection.lN(true);
					return available;
				}
			}
			// The lock is taken again so that a row enqueued after the first lock was released is
			// still seen.
			bool result;
			lock (rows)
			{
				if (rows.Count > 0)
				{
					result = connection.lN(true);
					return result;
				}
			}
			result = connection.lN(false);
			return result;
		}

        /// <summary>
        /// Throws if the statement was canceled due to user request.
        /// </summary>
		private void ThrowIfCanceled()
		{
			if (cancelRequested)
			{
				cancelRequested = false;
				throw new Exception("canceling statement due to user request");
			}
			cancelRequested = false;
		}

        /// <summary>
        /// Starts watching the query.
        /// </summary>
		private bool BeginWatch()
		{
			// Clears any earlier cancellation before watching starts, so only a cancel during this
			// run is reported.
			cancelRequested = false;
			bool watched = hx();
			return watched;
        }

        /// <summary>
        /// Stops watching the query and records whether it was canceled.
        /// </summary>
		private void EndWatch()
		{
            cancelRequested = hF();
        }

        /// <summary>
        /// Runs the message that precedes the command.
        /// </summary>
        /// <param name="flag">Flag.</param>
        /// <param name="notWatched">Whether the query is not watched.</param>
        /// <returns>Value indicating if the command still has to be sent.</returns>
		private bool PrepareCommand(bool flag, bool notWatched)
		{
			Bum message = gZ(flag, notWatched);
			bool needed;
			// Only a Bur message is run here; when its E() is true the command itself is not sent.
			if (message is Bur)
			{
				Bil.p(message).hc();
				if (((Bur)message).E())
				{
					needed = false;
					return needed;
				}
			}
			needed = true;
			return needed;
        }

        /// <summary>
        /// Handles the row description.
        /// </summary>
		internal void A()
		{
			this.hP();
        }

        /// <summary>
        /// Sends the command to the server.
        /// </summary>
        /// <param name="flag">Flag.</param>
		internal void s(bool flag)
		{
			// Any previous command on this result set is terminated before a new one is sent.
			this.T(false);
			try
			{
				bool watched = BeginWatch();
				completed = false;
				bool handled = !PrepareCommand(flag, !watched);
				if (!handled)
				{
					command = Bil.p(this.Fw(Big.Execute, flag, !watched));
					command.hc();
				}
			}
			finally
			{
				// The watch is always stopped, even when sending fails, so cancelRequested
				// reflects this run.
				this.EndWatch();
			}
        }

        /// <summary>
        /// Returns the owning connection.
        /// </summary>
        /// <returns>The owning connection.</returns>
		protected internal Bdn H()
		{
			Bdn owner = connection;
			return owner;
        }

        /// <summary>
        /// Closes the result set.
        /// </summary>
		public void s()
		{
            this.la(false);
        }

        /// <summary>
        /// Advances to the next result set.
        /// </summary>
        /// <returns>Value indicating if result set advanced to the next result set.</returns>
		public bool FZ()
		{
			// Without a stored next result there is nothing to advance to, and the cancel check is
			// skipped.
			if (nextResult == null)
			{
				return false;
			}
			ThrowIfCanceled();
			lock (rows)
			{
				// The next result becomes current and the next slot is cleared in one locked step,
				// so arriving rows never see a half-switched state.
				completed = false;
				H(nextResult, nextMask);
				this.D(null, null);
			}
			return true;
        }

        /// <summary>
        /// Value indicating whether the result set is closed.
        /// </summary>
        /// <returns>Value indicating whether the result set is closed.</returns>
		public bool xS()
		{
			bool closed = false;
            return closed;
		}

        /// <summary>
        /// Takes the next row, if any, as the current row.
        /// </summary>
        /// <returns>Indicating whether a row was taken.</returns>
		private bool FetchRow()
		{
			bool available = HasRows();
			bool fetched;
			if (!available)
			{
				currentRow = null;
				fetched = false;
			}
			else
			{
				lock (rows)
				{
					// HasRows returned true, so the queue is not empty here; a queued null row
					// still counts as no row.
					currentRow = rows.Dequeue();
					fetched = (currentRow != null);
					return fetched;
				}
			}
			return fetched;
        }

        /// <summary>
        /// Advances this result set to the next record.
        /// </summary>
        /// <returns>Value indicating if result set advanced to the next record.</returns>
		public virtual bool xh()
		{
			bool fetched = this.FetchRow();
			// The cancel check runs after the fetch, so a canceled statement fails on the read
			// that follows the cancel.
			ThrowIfCanceled();
			bool result = fetched;
			return result;
		}

        /// <summary>
        /// Sends the command if requested and tells whether data is available.
        /// </summary>
        /// <param name="size">Size of the batch; -1 sends the command.</param>
        /// <returns>Value indicating if data is available.</returns>
		public bool xe(int size)
		{
			if (size == -1)
			{
				// The flag passed to s comes from the previous command, or is false when there was
				// none.
				bool flag = command != null && command.he().hV().hr();
				s(flag);
			}
			bool available = HasRows();
			return available;
        }

        /// <summary>
        /// Closes the result set and resets the result state.
        /// </summary>
		public void xd()
		{
			this.T(false);
			s();
			// Order matters: the command is terminated and the set closed before the buffered rows
			// and current row are dropped.
			connection.EP();
			currentRow = null;
			rows.Clear();
			ThrowIfCanceled();
        }

        /// <summary>
        /// Returns the array of column information.
        /// </summary>
        /// <returns>The array of column information.</returns>
		public virtual JyP[] xo()
		{
			JyP[] columns = currentResult != null ? currentResult.X() : null;
			return columns;
		}

        /// <summary>
        /// Returns a value from the specified column in the current record.
        /// </summary>
        /// <param name="index">The index of the column from which to retrieve data.</param>
        /// <returns>The value from the specified column in the current record.</returns>
		public object I(int index)
		{
			// Indexes outside 0 to xt()-1 give null instead of an exception.
			object value = (index >= 0) && (index < xt()) ? currentRow[index] : null;
			return value;
		}

        /// <summary>
        /// Retrieves the value of the specified column with the standard type mapping.
        /// </summary>
        /// <param name="index">The index of the column from which to retrieve data.</param>
        /// <returns>The value of the specified column with the standard type mapping.</returns>
		public object xg(int index)
		{
			object value = (index >= 0) && (index < xt()) ? this.im(index, xo()[index].W()) : null;
			return value;
		}

        /// <summary>
        /// Retrieves the value of the specified column with the type mapping.
        /// </summary>
        /// <param name="index">The index of the column from which to retrieve data.</param>
        /// <param name="type">The data type of the object.</param>
        /// <returns>The value of the specified column with the type mapping.</returns>
		public object im(int index, int type)
		{
			if ((currentRow == null) || (index < 0) || (index >= xt()))
			{
				return null;
			}

            // Check result
            object value = currentRow[index];
			// Null values, and requests for type -99, are returned without conversion.
			if (value == null || type == -99)
			{
				return value;
			}

            // Try to convert value to appropriate type
            JyP column = xo()[index];
			if (type == column.W())
			{
                // Datatype not modified. Just check if the actual value is correct.
                short[] mask = k();
				// A non-zero mask entry for this column means the value already has its final
				// form.
				if (mask != null && index < mask.Length && mask[index] != 0)
				{
					return value;
                }

                // Check datatype bpchar or character. Apply rtrim operation as postgreSQL converts empty string values to spaces.
                if (type == 16)
                {
                    if (value is string)
                    {
                        string nativeType = column.Kh("native type");
                        if(nativeType != null && (nativeType.Equals("bpchar") || nativeType.Equals("character")))
                        {
                            return ve.Ru((string)value);
                        }
                    }
                    return value;
                }
			}
			int scale = column.D();
			string text = Format(value);
			if (text == null)
			{
				return null;
			}
			if (Bwu.B(column))
			{
				// When the scale equals this marker it is replaced by the digits after the point.
				// For "12.345", scale becomes 3.
				if (scale == Co.n(7))
				{
					int point = text.IndexOf('.');
					if (point >= 0)
					{
						scale = text.Length - point - 1;
					}
				}
			}
			else
			{
				if (Bwu.O(column))
				{
					byte[] bytes = ParseHex(text);
					// Type 1 returns the raw bytes; any other type converts them to text first.
					if (type == 1)
					{
						return bytes;
                    }
					text = connection.R().uk(bytes);
				}
				else
				{
					if (Bwu.f(column))
					{
						return text;
					}
					if (Bwu.v(column))
					{
						text = ExtractNumber(text);
					}
					else
					{
						// Timestamp and date texts are parsed into ly before the final conversion,
						// and returned directly when the target is type 6 or type 5.
						if (type != 16)
						{
							if (Bwu.j(column))
							{
								ly timestamp = this.ParseTimestamp(text, scale, column);
								if (type == 6)
								{
									return timestamp;
                                }
								text = Format(timestamp);
							}
							else
							{
								if (Bwu.X(column))
								{
									ly date;
									// BhC.A chooses which kinds of date text are mapped to the
									// zero value.
									if (BhC.A)
									{
										date = ParseDateUnlessNegative(text);
									}
									else
									{
										date = ParseDateUnlessBc(text);
									}
									if (type == 5)
									{
										return date;
                                    }
									text = Format(date);
								}
							}
						}
						else
						{
							// A timestamp read as type 16 goes through ly, so its text uses the
							// connection's format.
							if (type == 16 && Bwu.j(column))
							{
								ly timestamp = this.ParseTimestamp(text, scale, column);
								return connection.R().uk(timestamp);
							}
						}
					}
				}
			}
            // All other paths end here, converting the text with the column's scale.
            return connection.R().T(text, type, scale);
        }

        /// <summary>
        /// Returns the number of columns.
        /// </summary>
        /// <returns>The number of columns.</returns>
		public int xt()
		{
			int count = currentResult == null ? 0 : currentResult.R();
			return count;
		}

        /// <summary>
        /// Returns the current number of rows affected by the executed statement.
        /// </summary>
        /// <returns>The current number of rows affected by the executed statement.</returns>
		public int xm()
		{
			int count = rowsAffected;
			return count;
        }

		public void xK(al accessor)
		{
        }

        /// <summary>
        /// Writes the binary row buffer mask to the trace.
        /// </summary>
        /// <param name="mask">Binary row buffer mask.</param>
        /// <param name="prefix">Message prefix.</param>
		public void T(short[] mask, string prefix)
		{
			if (Bil.dmj)
			{
				if (mask != null)
				{
					Xrd message = new Xrd(prefix).Nx("ResultSet #").Nx((object)resultSetNumber).Nx(", binary row buffer mask: ");
					var position = 0;
					while (position < mask.Length)
					{
						if (position > 0)
						{
							message.Nx(", ");
						}
                        message.Nx((object)mask[position]);
						position++;
                    }
                    Bil.U(6, connection, message.ToString());
				}
            }
        }

        /// <summary>
        /// Sets the current result.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="mask">The binary row buffer mask.</param>
		public virtual void H(Of result, short[] mask)
		{
			currentResult = result;
			currentMask = mask;
			this.T(mask, "");
        }

        /// <summary>
        /// Sets the next result.
        /// </summary>
        /// <param name="result">The next result.</param>
        /// <param name="mask">The binary row buffer mask.</param>
        /// <returns>Value indicating if the result was kept as the next result.</returns>
		public bool D(Of result, short[] mask)
		{
			bool kept;
			// A locally generated current result is replaced at once by a real result instead of
			// keeping the real one as next.
			if ((result != null) && (currentResult is OL))
			{
				this.H(result, mask);
				this.D(null, null);
				kept = false;
			}
			else
			{
				this.T(mask, "(next) ");
				nextResult = result;
				nextMask = mask;
				kept = true;
			}
			return kept;
        }

        /// <summary>
        /// Returns the binary row buffer mask.
        /// </summary>
        /// <returns>The binary row buffer mask.</returns>
		public short[] k()
		{
			short[] mask = currentMask;
			return mask;
		}

        /// <summary>
        /// Adds a row to the result set.
        /// </summary>
        /// <param name="row">The row to be added.</param>
		public void p(object[] row)
		{
			lock (rows)
			{
				// A row whose column count does not match the current result is logged and
				// dropped, never queued.
				if (currentResult.R() != row.Length)
				{
					connection.L("Accepted row size is different", 4, new object[0]);
					return;
				}
				rows.Enqueue(row);
				// Signals the queue after every change so that threads waiting on it wake.
				Bil.C(rows);
			}
        }

        /// <summary>
        /// Handles the completion status of the query.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="error">The error message, if any.</param>
        /// <param name="watched">Whether an interruption was expected.</param>
		public void k(string status, string error, bool watched)
		{
			// Only the first completion status counts; later ones are ignored.
			if (completed)
			{
				return;
			}
			lock (rows)
			{
				completed = true;
				try
				{
					// The status is split into words on spaces. A status such as "INSERT 0 5"
					// gives three words.
					rowsAffected = this.KP(ve.Xd(status, ' '), error);
				}
				finally
				{
					// Waiters are signaled even when KP throws, so readers never block forever.
					Bil.C(rows);
				}
			}
			if (watched)
            {
                if (!cancelSent)
                {
                    Bil.U(6, connection, "Unexpected query interruption !!!");
                }
                cancelSent = false;
            }
        }

        /// <summary>
        /// Sets the given values.
        /// </summary>
        /// <param name="values">The values to set.</param>
		public void C(long[] values)
		{
			this.lw(values);
		}

        /// <summary>
        /// Returns the statistics.
        /// </summary>
        /// <returns>The statistics.</returns>
		public int[] j()
		{
			int[] statistics = hb();
			return statistics;
        }

        /// <summary>
        /// Marks that another result of a multi-result query follows.
        /// </summary>
		public void L()
		{
			// Only the first notice is handled until HasRows consumes it.
			if (moreResultsPending)
			{
				return;
			}
			lock (rows)
			{
				rowsAffected = this.hi();
				moreResultsPending = true;
			}
        }

        /// <summary>
        /// Terminates the result set, canceling the query if needed.
        /// </summary>
        /// <param name="force">Force flag.</param>
		public void T(bool force)
		{
			cancelSent = false;
			// Nothing is done when the connection reports G() as false or when no command was
			// sent.
			if (!connection.EC().G())
			{
				return;
			}
			if (command == null)
			{
				return;
			}
			int count = 0;
			bool fetched = false;
			bool discarded = false;
			bool canceled = false;
            try
            {
                // Forcing applies only to BoJ, because the cancel log line casts this to BoJ.
                force = (force && (this is BoJ));
				// With no row left to read, the query is already drained and needs no cancel.
				if (!force && !this.FetchRow())
				{
					return;
				}
				fetched = true;
				lock (rows)
				{
					// A completed query needs no cancel; only the buffered rows are dropped.
					if (completed)
					{
						count = rows.Count;
                        rows.Clear();
						return;
					}
				}
				discarded = true;
				if (force || connection.qD())
				{
					Bil.v(2, connection, "Canceling query: {0}", new object[]
					{
						this is BoJ ? (object)((BoJ)this).B() : null
					});
					lock (rows)
					{
						// The cancel is sent only while the query is still running, and under the
						// lock so it cannot race completion.
						if (!completed)
						{
							connection.W(command.he());
							cancelSent = true;
							canceled = true;
						}
						count = rows.Count;
						rows.Clear();
					}
                    // Rows are read up to the point where a following result is flagged, then the
                    // sync below is issued.
                    while(connection.EC().G() && this.FetchRow() && !moreResultsPending)
                    {
                        count++;
                    }
					command.he().lr(false);
					if (Bil.dmj)
					{
						Bil.U(6, connection, "Sync cancel query.");
					}
				}
                // Every remaining row is drained so the connection is left with no unread data.
                while(connection.EC().G() && this.FetchRow())
                {
                    count++;
                }
				this.A();
                // Clearing the command makes later calls to T return early.
                command = null;
            }
            catch (Exception error)
            {
                Bil.v(2, connection, "Cleaning error: {0}", new object[]
					{
						error.Message
					});
            }
            finally
            {
				// The log line is written only when rows were actually read and dropped; the label
				// tells whether they were ignored, discarded or discarded with a cancel.
				if (fetched && count > 0)
				{
					Bil.v(2, connection, "{0} fetched rows {1}.", new object[]
					{
						count,
						discarded ? (canceled ? "discarded with canceling" : "discarded") : "ignored"
					});
                }
			}
        }

        /// <summary>
        /// Creates a result description.
        /// </summary>
        /// <param name="columns">Column descriptions.</param>
        /// <param name="local">Whether the result is generated locally.</param>
		public static Of p(JyP[] columns, bool local)
		{
			// A local result is an OL, which D treats as replaceable by the next real result.
			Of result = local ? new OL(columns) : new Of(columns);
			return result;
        }

        /// <summary>
        /// Describes the columns of a result.
        /// </summary>
		public class Of
		{
			private JyP[] columns;
			internal Of(JyP[] columns) { this.columns = columns; }
			public JyP[] X()
			{
				JyP[] result = columns;
				return result;
			}
			public int R()
			{
				int count = columns == null ? 0 : columns.Length;
				return count;
			}
        }

        /// <summary>
        /// Describes a locally-generated result.
        /// </summary>
		public sealed class OL : Of
		{
			internal OL(JyP[] columns) : base(columns) { }
		}
	}
}
