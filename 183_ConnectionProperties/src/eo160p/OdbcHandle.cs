/*
 * Gives each derived handle object an IntPtr backed by a GCHandle, which native callers can hold,
 * and a list of diagnostic records. Derived classes report the outcome of each call through
 * SetResult, which logs it, appends a record built with two strings from the owning BOa and
 * returns that record's code. SQLGetDiagRec, SQLGetDiagField and SQLError then copy those records
 * into caller buffers through BqM helpers. GetConnection and GetEnvironment find the owning BOa
 * and BOi by exact runtime type, and both logging and the character encoding depend on that
 * lookup. The GCHandle keeps the object reachable until FreeHandle releases it.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Text;

namespace eo160p
{
	internal abstract class OdbcHandle
	{
		public OdbcHandle()
		{
			// GCHandle.FromIntPtr can turn the stored pointer back into this object.
			this.handle = GCHandle.ToIntPtr(GCHandle.Alloc(this));
			this.diagnostics = new List<BOz>();
			this.suppressLogging = false;
		}

		[SpecialName]
		public IntPtr GetHandle()
		{
			return this.handle;
		}

		/// <summary>
		/// Consumes diagnostics one at a time. It reads record 1 through SQLGetDiagRec and then
		/// removes it, whatever SQLGetDiagRec returned, so repeated calls walk the queue. Once the
		/// queue is empty it returns 100.
		/// </summary>
		public int SQLError(IntPtr sqlState, IntPtr nativeError, IntPtr messageText, short bufferLength, IntPtr textLength, int encoding)
		{
			this.Log(OdbcHandle.LogApiCall, "SQLError", "sqlstate: {0}, nativeError: {1}, messageText: {2}, bufferLength: {3}, textLength: {4}", new object[]
			{
				sqlState,
				nativeError,
				messageText,
				bufferLength,
				textLength
			});
			bool flag = this.diagnostics.Count > 0;
			int result;
			if (flag)
			{
				int num = this.SQLGetDiagRec(1, sqlState, nativeError, messageText, bufferLength, textLength, encoding);
				this.diagnostics.RemoveAt(0);
				result = num;
			}
			else
			{
				this.Log(OdbcHandle.LogDebug, null, "SQL_NO_DATA", new object[0]);
				result = 100;
			}
			return result;
		}

		public int SQLGetDiagField(short recNumber, short diagIdentifier, IntPtr diagInfo, short bufferLength, IntPtr stringLength, int encoding)
		{
			this.Log(OdbcHandle.LogApiCall, "SQLGetDiagField", "recNumber: {0}, diagIdentifier: {1}, diagInfo: {2}, bufferLength: {3}, stringLength: {4}", new object[]
			{
				recNumber,
				diagIdentifier,
				diagInfo,
				bufferLength,
				stringLength
			});
			// A placeholder so the header cases have a non-null record; none of them read it.
			BOz record = new BOz(0, "", "");
			// These identifiers are answered without a record. Every other identifier needs
			// recNumber in 1..Count; for example, recNumber 0 or Count+1 returns 100 without
			// writing anything.
			bool isHeaderField = diagIdentifier == -1249 || diagIdentifier == 2 || diagIdentifier == 3 || diagIdentifier == 7 || diagIdentifier == 12;
			if (!isHeaderField)
			{
				bool flag = recNumber > 0 && recNumber <= this.diagnostics.Count;
				if (flag)
				{
					record = this.diagnostics[recNumber - 1];
				}
				else
				{
					this.Log(OdbcHandle.LogDebug, null, "SQL_NO_DATA", new object[0]);
					return 100;
				}
			}
			this.Log(OdbcHandle.LogTrace, null, "recNumber : {0} diagIdentifier : {1}", new object[]
			{
				recNumber,
				diagIdentifier
			});
			// Cases 4, 5 and 6 copy the record's N, U and V values, which SQLGetDiagRec logs as
			// state, code and message. An identifier with no case writes nothing and still
			// succeeds.
			switch (diagIdentifier)
			{
			case -1249:
				BqM.gS(0, diagInfo, 0);
				break;
			case -1248:
				BqM.gS(-2, diagInfo, 0);
				break;
			case -1247:
				BqM.V(-2, diagInfo);
				break;
			case 2:
			{
				int count = this.diagnostics.Count;
				BqM.V(count, diagInfo);
				break;
			}
			case 3:
			{
				// Only a BqJ supplies a row count; every other handle reports -1.
				int rowCount = -1;
				bool isStatement = this is BqJ;
				if (isStatement)
				{
					rowCount = ((BqJ)this).w();
				}
				BqM.V(rowCount, diagInfo);
				break;
			}
			case 4:
				BqM.y(record.N(), diagInfo, (int)bufferLength, stringLength, typeof(short), true, encoding);
				break;
			case 5:
				BqM.V(record.U(), diagInfo);
				break;
			case 6:
				BqM.y(record.V(), diagInfo, (int)bufferLength, stringLength, typeof(short), true, encoding);
				break;
			case 7:
				BqM.y("", diagInfo, (int)bufferLength, stringLength, typeof(short), true, encoding);
				break;
			case 8:
				BqM.y(record.D(), diagInfo, (int)bufferLength, stringLength, typeof(short), true, encoding);
				break;
			case 9:
				BqM.y(record.R(), diagInfo, (int)bufferLength, stringLength, typeof(short), true, encoding);
				break;
			case 10:
				BqM.y(record.P(), diagInfo, (int)bufferLength, stringLength, typeof(short), true, encoding);
				break;
			case 11:
				BqM.y(record.K(), diagInfo, (int)bufferLength, stringLength, typeof(short), true, encoding);
				break;
			case 12:
				BqM.V(0, diagInfo);
				break;
			}
			// SetResult(null) logs success and returns 0 without adding a record.
			return this.SetResult(null);
		}

		/// <summary>
		/// Reads a record without removing it. recNumber is 1-based, so recNumber 1 maps to index
		/// 0, and only the non-zero output pointers are filled. An out-of-range number, a null
		/// record or any exception falls through to the block that empties the outputs and returns
		/// 100.
		/// </summary>
		public int SQLGetDiagRec(short recNumber, IntPtr sqlState, IntPtr nativeError, IntPtr messageText, short bufferLength, IntPtr textLength, int encoding)
		{
			this.Log(OdbcHandle.LogApiCall, "SQLGetDiagRec", "recNumber: {0}, sqlstate: {1}, nativeError: {2}, messageText: {3}, bufferLength: {4}, textLength: {5}", new object[]
			{
				recNumber,
				sqlState,
				nativeError,
				messageText,
				bufferLength,
				textLength
			});
			int index = (int)(recNumber - 1);
			int result;
			try
			{
				bool flag = index > -1 && index < this.diagnostics.Count;
				if (flag)
				{
					BOz record = this.diagnostics[index];
					flag = (record != null);
					if (flag)
					{
						this.Log(OdbcHandle.LogTrace, null, "recNumber: {0} state: {1} code:{2} message: {3}", new object[]
						{
							recNumber,
							record.N(),
							record.U(),
							record.V()
						});
						byte[] bytes = BqM.P(encoding).GetBytes(record.N() + "\0");
						bool flag2 = sqlState != IntPtr.Zero;
						if (flag2)
						{
							// The SQL state is copied with a fixed length of 6, which is doubled
							// for encoding -1 and quadrupled for encoding -2.
							int stateLength = 6;
							flag2 = (encoding == -1);
							if (flag2)
							{
								stateLength *= 2;
							}
							else
							{
								flag2 = (encoding == -2);
								if (flag2)
								{
									stateLength *= 4;
								}
							}
							BqM.j(bytes, sqlState, 0, stateLength, IntPtr.Zero, 0);
						}
						flag2 = (nativeError != IntPtr.Zero);
						if (flag2)
						{
							BqM.V(record.U(), nativeError);
						}
						string text = record.V();
						// The message's character count, or 0 when the message is null. It decides
						// whether room is reserved for the terminator, and it is the reported
						// length when there is no buffer.
						short messageLength = (short)((record.V() == null) ? 0 : record.V().Length);
						flag2 = (bufferLength > 0);
						if (flag2)
						{
							int available = (int)bufferLength;
							flag2 = ((int)messageLength > (int)bufferLength);
							if (flag2)
							{
								// Room for the encoded terminator is reserved only when the
								// message is longer than the buffer. For example, a 17-character
								// message with bufferLength 10 and a one-byte terminator gives
								// available 9. TruncateToBuffer then keeps 8 characters,
								// textLength receives 8 and the call returns 1.
								available = (int)bufferLength - BqM.P(encoding).GetByteCount("\0");
							}
							int writtenLength;
							BOz truncation = this.TruncateToBuffer(ref text, available, encoding, out writtenLength);
							BqM.y(text, messageText, writtenLength, textLength, typeof(short), false, encoding);
							flag2 = (textLength != IntPtr.Zero);
							if (flag2)
							{
								// Reports the length after truncation, not the full message
								// length.
								BqM.P((short)text.Length, textLength, 0);
							}
							flag2 = (truncation != null);
							if (flag2)
							{
								result = 1;
								return result;
							}
						}
						else
						{
							// With no buffer, only the full character count is reported and the
							// call returns 0.
							flag2 = (textLength != IntPtr.Zero);
							if (flag2)
							{
								BqM.P(messageLength, textLength, 0);
							}
						}
						result = 0;
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				this.Log(OdbcHandle.LogDebug, "Error", ex.Message, new object[0]);
			}
			// Fallback path: every non-null output receives an empty string or a zero, so the
			// caller sees empty outputs rather than leftovers.
			bool flag3 = sqlState != IntPtr.Zero;
			if (flag3)
			{
				Marshal.WriteByte(sqlState, 0);
			}
			flag3 = (nativeError != IntPtr.Zero);
			if (flag3)
			{
				BqM.Y(0, nativeError, 0);
			}
			flag3 = (messageText != IntPtr.Zero);
			if (flag3)
			{
				Marshal.WriteByte(messageText, 0);
			}
			flag3 = (textLength != IntPtr.Zero);
			if (flag3)
			{
				BqM.P((short)0, textLength, 0);
			}
			this.Log(OdbcHandle.LogDebug, null, "SQL_NO_DATA", new object[0]);
			result = 100;
			return result;
		}

		/// <summary>
		/// Null records are ignored.
		/// </summary>
		protected void AddDiagnostic(BOz record)
		{
			bool flag = record != null;
			if (flag)
			{
				this.diagnostics.Add(record);
			}
		}

		/// <summary>
		/// A null error means success: SQL_SUCCESS is logged unless suppressed, and the method
		/// returns 0. A non-null error is logged by kind: the Bqv.WB instance as SQL_NO_DATA, code
		/// 99 as SQL_NEED_DATA and anything else as SQL_ERROR with its state. Then the record
		/// returned by error.V is appended, and error.U() becomes the return code. error.V receives
		/// the connection's H and A strings, or two empty strings when there is no connection.
		/// </summary>
		protected int SetResult(BOz error)
		{
			bool flag = error != null;
			int result;
			if (flag)
			{
				bool flag2 = !this.suppressLogging;
				if (flag2)
				{
					flag2 = ((object)error != (object)Bqv.WB);
					if (flag2)
					{
						flag2 = (error.U() == 99);
						if (flag2)
						{
							this.Log(OdbcHandle.LogDebug, null, "SQL_NEED_DATA: {0}", new object[]
							{
								error.V()
							});
						}
						else
						{
							this.Log(OdbcHandle.LogDebug, null, "SQL_ERROR[{0}]: {1}", new object[]
							{
								error.N(),
								error.V()
							});
						}
					}
					else
					{
						this.Log(OdbcHandle.LogDebug, null, "SQL_NO_DATA", new object[0]);
					}
				}
				string text = string.Empty;
				string text2 = string.Empty;
				BOa connection = this.GetConnection();
				flag2 = (connection != null);
				if (flag2)
				{
					text = connection.H();
					text2 = connection.A();
				}
				this.diagnostics.Add(error.V(text, text2));
				result = error.U();
			}
			else
			{
				bool flag3 = !this.suppressLogging;
				if (flag3)
				{
					this.Log(OdbcHandle.LogDebug, null, "SQL_SUCCESS", new object[0]);
				}
				result = 0;
			}
			return result;
		}

		protected BOa GetConnection()
		{
			// These are exact GetType comparisons, so a subclass of any of these types matches no
			// branch and gets null.
			bool flag = this.GetType() == typeof(BOi);
			BOa result;
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = (this.GetType() == typeof(BOa));
				if (flag)
				{
					result = (this as BOa);
				}
				else
				{
					flag = (this.GetType() == typeof(BqJ));
					if (flag)
					{
						result = ((BqJ)this).P();
					}
					else
					{
						flag = (this.GetType() == typeof(BOW));
						if (flag)
						{
							result = ((BOW)this).j();
						}
						else
						{
							result = null;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves the owning BOi: directly for a BOi, through g() for a BOa, and through the
		/// owning BOa for a BqJ or a BOW. Any other exact type gets null.
		/// </summary>
		protected BOi GetEnvironment()
		{
			bool flag = this.GetType() == typeof(BOi);
			BOi result;
			if (flag)
			{
				result = (this as BOi);
			}
			else
			{
				flag = (this.GetType() == typeof(BOa));
				if (flag)
				{
					result = ((BOa)this).g();
				}
				else
				{
					flag = (this.GetType() == typeof(BqJ));
					if (flag)
					{
						result = ((OdbcHandle)((BqJ)this).P()).GetEnvironment();
					}
					else
					{
						flag = (this.GetType() == typeof(BOW));
						if (flag)
						{
							result = ((OdbcHandle)((BOW)this).j()).GetEnvironment();
						}
						else
						{
							result = null;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the BOi's P() value, or 0 when no BOi can be reached.
		/// </summary>
		[SpecialName]
		protected int GetCharacterEncoding()
		{
			BOi environment = this.GetEnvironment();
			int result;
			if (environment != null)
			{
				result = environment.P();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// After clearing, every diagnostic lookup returns 100 until SetResult or AddDiagnostic
		/// adds a record.
		/// </summary>
		protected void ClearDiagnostics()
		{
			bool flag = this.diagnostics.Count > 0;
			if (flag)
			{
				this.diagnostics.Clear();
			}
		}

		/// <summary>
		/// Reads length bytes with BqM.w and writes them as lowercase hex after 0x, stopping with
		/// ... at the second zero byte in a row. For example, 41 00 00 42 gives 0x4100..., because
		/// the second 00 stops the loop before it is printed. A null buffer gives ... and any
		/// exception gives the failure text.
		/// </summary>
		protected static string DumpBytes(IntPtr pointer, int length)
		{
			string result;
			try
			{
				byte[] array = null;
				BqM.w(pointer, length, out array, -3);
				StringBuilder stringBuilder = new StringBuilder("0x");
				bool previousWasZero = false;
				bool flag2 = array == null;
				if (flag2)
				{
					result = "...";
				}
				else
				{
					byte[] array2 = array;
					for (int j = 0; j < array2.Length; j++)
					{
						byte value = array2[j];
						flag2 = (value == 0 && previousWasZero);
						if (flag2)
						{
							stringBuilder.Append("...");
							break;
						}
						stringBuilder.Append(string.Format("{0:x2}", value));
						previousWasZero = (value == 0);
					}
					result = stringBuilder.ToString();
				}
			}
			catch
			{
				result = "(Reading memory failure)";
			}
			return result;
		}

		/// <summary>
		/// Keeps at most bufferLength-1 characters, leaving one place for the terminator, and
		/// returns Bqv.WH when it cut the text, else null. A bufferLength of 0 or less empties the
		/// text. byteLength starts as bufferLength. For Unicode encodings it is raised to the
		/// encoded size of the text plus terminator when that is larger, or set to 0 when
		/// bufferLength is not positive. For example, bufferLength 10 and a 4-character text in a
		/// 2-byte encoding give 10 bytes, so byteLength stays 10.
		/// </summary>
		protected BOz TruncateToBuffer(ref string text, int bufferLength, int encoding, out int byteLength)
		{
			byteLength = bufferLength;
			BOz truncation = null;
			bool flag = text.Length > bufferLength - 1;
			if (flag)
			{
				text = ((bufferLength <= 0) ? "" : text.Substring(0, bufferLength - 1));
				truncation = Bqv.WH;
			}
			flag = ZenraRa.OdbcEncoding.IsUnicode(encoding);
			if (flag)
			{
				Encoding textEncoding = BqM.P(encoding);
				flag = (textEncoding != null);
				if (flag)
				{
					byteLength = ((bufferLength > 0) ? Math.Max(byteLength, textEncoding.GetByteCount(text + "\0")) : 0);
				}
			}
			return truncation;
		}

		/// <summary>
		/// The first call frees the GCHandle and zeroes the field, and later calls do nothing.
		/// Errors from freeing are swallowed, and the result is 0 in every case.
		/// </summary>
		internal int FreeHandle()
		{
			bool flag = this.handle != IntPtr.Zero;
			if (flag)
			{
				try
				{
					GCHandle gCHandle = GCHandle.FromIntPtr(this.handle);
					gCHandle.Free();
				}
				catch
				{
				}
				this.handle = IntPtr.Zero;
			}
			return 0;
		}

		/// <summary>
		/// Forwards to the owning BOa's R. A handle with no reachable BOa, such as a BOi, logs
		/// nothing.
		/// </summary>
		internal void Log(int level, string function, string format, params object[] args)
		{
			BOa connection = this.GetConnection();
			bool flag = connection != null;
			if (flag)
			{
				connection.R(level, function, format, args);
			}
		}

		/// <summary>
		/// Zero once FreeHandle has run.
		/// </summary>
		private IntPtr handle;

		/// <summary>
		/// Kept in the order added; index 0 is record number 1.
		/// </summary>
		private List<BOz> diagnostics;

		/// <summary>
		/// Silences only SetResult's outcome logging; diagnostics are still recorded.
		/// </summary>
		protected bool suppressLogging;

		/// <summary>
		/// Level constants passed as Log's first argument. DefaultLogLevel equals LogInfo, and
		/// LogApiCall marks the entry log of each diagnostic API.
		/// </summary>
		public static readonly int LogNone = 0;

		public static readonly int LogError = 1;

		public static readonly int LogInfo = 2;

		public static readonly int LogVerbose = 3;

		public static readonly int LogApiCall = 9999;

		public static readonly int DefaultLogLevel = 2;

		public static readonly int LogDebug = 4;

		public static readonly int LogTrace = 5;
	}
}
