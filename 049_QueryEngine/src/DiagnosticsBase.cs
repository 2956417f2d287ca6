/*
 * Keeps an ordered list of diagnostic records for an ODBC-style handle and serves them through the
 * SQLError, SQLGetDiagRec and SQLGetDiagField entry points, writing results into caller-supplied
 * native buffers and returning codes such as 100, which it logs as SQL_NO_DATA. Subclasses post
 * records with PostRecord, which logs a status, attaches connection text and server name, stores
 * only records whose code is -1 or 1, and returns that code as the call's status. Each instance
 * pins itself with a GCHandle at construction so native code can refer to it through SelfHandle
 * until ReleaseSelfHandle frees it. Trace events can be queued on one handle and replayed later
 * through another handle's tracer. BindingEntry is a separate immutable triple of index, owner
 * kind and payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ZenraRa;

namespace QueryEngine
{
	/// <summary>
	/// Immutable holder: the index, owner kind and payload are set once by the constructor and only
	/// exposed through read-only properties.
	/// </summary>
	internal sealed class BindingEntry
	{
		public BindingEntry(int index, ValueKind owner, object payload)
		{
			this.index = index;
			this.owner = owner;
			this.payload = payload;
		}

		public int Index
		{
			get
			{
				return this.index;
			}
		}

		public ValueKind Owner
		{
			get
			{
				return this.owner;
			}
		}

		public object Payload
		{
			get
			{
				return this.payload;
			}
		}

		private int index;

		private ValueKind owner;

		private object payload;
	}
}
namespace QueryEngine
{
	internal abstract class DiagnosticsBase
	{
		/// <summary>
		/// Diagnostic records in posting order; record number n, as callers pass it, lives at index
		/// n - 1.
		/// </summary>
		internal List<DiagnosticRecord> Records;

		/// <summary>
		/// When true, PostRecord skips its status logging; records are still stored.
		/// </summary>
		protected bool IsSuppressed;

		/// <summary>
		/// Trace events waiting for ReplayMessages; stays null until the first QueueMessage call
		/// and is reset to null after each replay.
		/// </summary>
		protected ArrayList PendingMessages;

		/// <summary>
		/// Pointer form of a GCHandle to this object; IntPtr.Zero once released.
		/// </summary>
		private IntPtr selfHandle = IntPtr.Zero;

		internal abstract LogCategories GetTracer();

		public DiagnosticsBase()
		{
			// A normal GCHandle keeps this object reachable by the garbage collector until
			// ReleaseSelfHandle frees it, so native callers holding SelfHandle can map it back to
			// the instance.
			this.selfHandle = GCHandle.ToIntPtr(GCHandle.Alloc(this));
			this.Records = new List<DiagnosticRecord>();
			this.IsSuppressed = false;
		}

		public IntPtr SelfHandle
		{
			get
			{
				return this.selfHandle;
			}
		}

		/// <summary>
		/// Returns records oldest first, one per call: the first record is written out through
		/// GetDiagRec with record number 1 and then removed, so repeated calls drain the list. The
		/// status is GetDiagRec's result, or 100 when the list is empty.
		/// </summary>
		public int ReadError(IntPtr sqlState, IntPtr nativeError, IntPtr messageText, short bufferLength, IntPtr textLength, int encodingCode)
		{
			if (this.GetTracer() != null)
			{
				this.GetTracer().q(LogCategories.hfa, "SQLError", "sqlstate: {0}, nativeError: {1}, messageText: {2}, bufferLength: {3}, textLength: {4}", new object[] { sqlState, nativeError, messageText, bufferLength, textLength });
			}
			int result;
			if (this.Records.Count > 0)
			{
				int status = this.GetDiagRec(1, sqlState, nativeError, messageText, bufferLength, textLength, encodingCode);
				// Removal follows the read whatever status it produced, so no record is read
				// twice.
				this.Records.RemoveAt(0);
				result = status;
			}
			else
			{
				if (this.GetTracer() != null)
				{
					this.GetTracer().C(LogCategories.u, null, "SQL_NO_DATA", new object[0]);
				}
				result = 100;
			}
			return result;
		}

		/// <summary>
		/// Writes one field of one record, or a header field, into diagInfo. Identifiers 2, 3, 7,
		/// 12 and -1249 need no record; any other identifier needs recordNumber between 1 and
		/// Records.Count, else the call returns 100 without writing. For example, with two records,
		/// recordNumber 3 and identifier 6 return 100.
		/// </summary>
		public int GetDiagField(short recordNumber, short diagIdentifier, IntPtr diagInfo, short bufferLength, IntPtr stringLength, int encodingCode)
		{
			if (this.GetTracer() != null)
			{
				this.GetTracer().q(LogCategories.hfa, "SQLGetDiagField", "recNumber: {0}, diagIdentifier: {1}, diagInfo: {2}, bufferLength: {3}, stringLength: {4}", new object[] { recordNumber, diagIdentifier, diagInfo, bufferLength, stringLength });
			}
			int result;
			DiagnosticRecord diagnostic = null;
			// Empty default record used on the header-field path, where no record is looked up.
			DiagnosticRecord record = new DiagnosticRecord(0, "", "");
			bool isHeaderField = false;
			if (diagIdentifier == -1249 || diagIdentifier == 2 || diagIdentifier == 3 || diagIdentifier == 7 || diagIdentifier == 12)
			{
				isHeaderField = true;
			}
			if (!isHeaderField)
			{
				if (recordNumber > 0 && recordNumber <= this.Records.Count)
				{
					record = this.Records[(int)(recordNumber - 1)];
				}
				else
				{
					if (this.GetTracer() != null)
					{
						this.GetTracer().C(LogCategories.u, null, "SQL_NO_DATA", new object[0]);
					}
					result = 100;
					return result;
				}
			}
			if (this.GetTracer() != null)
			{
				this.GetTracer().C(LogCategories.r, null, "recNumber : {0} diagIdentifier : {1}", new object[] { recordNumber, diagIdentifier });
			}
			switch (diagIdentifier)
			{
			case 2:
			{
				// Header field: the number of records currently held, independent of recordNumber.
				int count = this.Records.Count;
				diagnostic = NativeMarshal.WriteInt32(count, diagInfo);
				break;
			}
			case 3:
			{
				// Stays -1 unless this handle is an OdbcStatement that can report its current row
				// count.
				int rowCount = -1;
				if (this is OdbcStatement)
				{
					rowCount = ((OdbcStatement)this).GetCurrentRowCount();
				}
				diagnostic = NativeMarshal.WriteInt32(rowCount, diagInfo);
				break;
			}
			case 4:
				diagnostic = NativeMarshal.e(record.GetSqlState(), diagInfo, bufferLength, stringLength, typeof(short), true, encodingCode);
				break;
			case 5:
				diagnostic = NativeMarshal.WriteInt32(record.GetNativeError(), diagInfo);
				break;
			case 6:
				diagnostic = NativeMarshal.e(record.GetMessage(), diagInfo, bufferLength, stringLength, typeof(short), true, encodingCode);
				break;
			case 7:
				// Answered with an empty string whatever the record.
				diagnostic = NativeMarshal.e("", diagInfo, bufferLength, stringLength, typeof(short), true, encodingCode);
				break;
			case 8:
				diagnostic = NativeMarshal.e(record.GetSpecVersion(), diagInfo, bufferLength, stringLength, typeof(short), true, encodingCode);
				break;
			case 9:
				diagnostic = NativeMarshal.e(record.GetStateStandard(), diagInfo, bufferLength, stringLength, typeof(short), true, encodingCode);
				break;
			case 10:
				diagnostic = NativeMarshal.e(record.GetSource(), diagInfo, bufferLength, stringLength, typeof(short), true, encodingCode);
				break;
			case 11:
				diagnostic = NativeMarshal.e(record.GetComponent(), diagInfo, bufferLength, stringLength, typeof(short), true, encodingCode);
				break;
			case 12:
				diagnostic = NativeMarshal.WriteInt32(0, diagInfo);
				break;
			default:
				// Of the remaining identifiers, -1249 writes 0 and -1248 writes -2 as native
				// longs, -1247 writes -2 as a 32-bit int, and any other writes nothing.
				if (diagIdentifier != -1249)
				{
					if (diagIdentifier != -1248)
					{
						if (diagIdentifier == -1247)
						{
							diagnostic = NativeMarshal.WriteInt32(-2, diagInfo);
						}
					}
					else
					{
						diagnostic = NativeMarshal.WriteNativeLong(-2L, diagInfo, 0);
					}
				}
				else
				{
					diagnostic = NativeMarshal.WriteNativeLong(0L, diagInfo, 0);
				}
				break;
			}
			// The status ignores what the write returned: PostRecord(null) logs success unless
			// suppressed and yields 0.
			result = this.PostRecord(null);
			return result;
		}

		/// <summary>
		/// Copies record recordNumber (1-based) into the SQLSTATE, native error and message buffers
		/// without removing it. Returns 0 on a full copy, 1 when the message was cut to fit
		/// bufferLength, and 100 when the number is out of range, the stored record is null or any
		/// exception occurs; in the 100 case every non-null output is reset.
		/// </summary>
		public int GetDiagRec(short recordNumber, IntPtr sqlState, IntPtr nativeError, IntPtr messageText, short bufferLength, IntPtr textLength, int encodingCode)
		{
			if (this.GetTracer() != null)
			{
				this.GetTracer().C(LogCategories.hfa, "SQLGetDiagRec", "recNumber: {0}, sqlstate: {1}, nativeError: {2}, messageText: {3}, bufferLength: {4}, textLength: {5}", new object[] { recordNumber, sqlState, nativeError, messageText, bufferLength, textLength });
			}
			int index = (int)(recordNumber - 1);
			int result;
			try
			{
				if (index > -1 && index < this.Records.Count)
				{
					DiagnosticRecord record = this.Records[index];
					if (record != null)
					{
						if (this.GetTracer() != null)
						{
							this.GetTracer().q(LogCategories.r, null, "recNumber: {0} state: {1} code:{2} message: {3}", new object[] { recordNumber, record.GetSqlState(), record.GetNativeError(), record.GetMessage() });
						}
						Encoding encoding = NativeMarshal.GetEncodingByCode(encodingCode);
						byte[] bytes = encoding.GetBytes(record.GetSqlState() + "\0");
						if (sqlState != IntPtr.Zero)
						{
							// Six bytes, doubled for encodingCode -1 and quadrupled for -2, cap
							// how much of the terminated SQLSTATE is copied.
							int stateLength = 6;
							if (encodingCode == -1)
							{
								stateLength *= 2;
							}
							else if (encodingCode == -2)
							{
								stateLength *= 4;
							}
							NativeMarshal.WriteBytesAndLength(bytes, sqlState, 0, stateLength, IntPtr.Zero, 0);
						}
						if (nativeError != IntPtr.Zero)
						{
							NativeMarshal.WriteInt32(record.GetNativeError(), nativeError);
						}
						string message = record.GetMessage();
						// Length in characters of the full message, before any truncation; 0 for a
						// null message.
						short messageLength = ((record.GetMessage() == null) ? (short)0 : ((short)record.GetMessage().Length));
						// A bufferLength of zero or less copies no text; only the full length goes
						// to textLength and the result is 0.
						if (bufferLength > 0)
						{
							// When the message is longer than the buffer, room for a terminator in
							// the target encoding is taken off first. Example with a one-byte
							// encoding: a 20-character message and bufferLength 10 give available
							// 9, TruncateMessage keeps 8 characters and the call returns 1.
							int available = (int)bufferLength;
							if ((int)messageLength > (int)bufferLength)
							{
								available = (int)(bufferLength - (short)encoding.GetByteCount("\0"));
							}
							int byteLength;
							DiagnosticRecord truncation = this.TruncateMessage(ref message, available, encodingCode, out byteLength);
							NativeMarshal.e(message, messageText, byteLength, textLength, typeof(short), false, encodingCode);
							if (textLength != IntPtr.Zero)
							{
								// The length written back is that of the full message.
								NativeMarshal.TryWriteInt16(messageLength, textLength, 0);
							}
							if (truncation != null)
							{
								// Truncation yields 1, the code PostRecord logs as
								// SQL_SUCCESS_WITH_INFO.
								result = 1;
								return result;
							}
						}
						else if (textLength != IntPtr.Zero)
						{
							NativeMarshal.TryWriteInt16(messageLength, textLength, 0);
						}
						result = 0;
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure while copying is logged and falls through to the no-data path below.
				if (this.GetTracer() != null)
				{
					this.GetTracer().C(LogCategories.u, "Error", ex.Message);
				}
			}
			// Each supplied output is reset to an empty string or zero before 100 is returned.
			if (sqlState != IntPtr.Zero)
			{
				Marshal.WriteByte(sqlState, 0);
			}
			if (nativeError != IntPtr.Zero)
			{
				NativeMarshal.TryWriteInt32(0, nativeError, 0);
			}
			if (messageText != IntPtr.Zero)
			{
				Marshal.WriteByte(messageText, 0);
			}
			if (textLength != IntPtr.Zero)
			{
				NativeMarshal.TryWriteInt16(0, textLength, 0);
			}
			if (this.GetTracer() != null)
			{
				this.GetTracer().C(LogCategories.u, null, "SQL_NO_DATA", new object[0]);
			}
			result = 100;
			return result;
		}

		/// <summary>
		/// Sends every queued event to target's tracer, skipping events when target has no tracer
		/// or its tracer's k check fails for the event id, then drops the queue, so each event is
		/// replayed at most once.
		/// </summary>
		internal void ReplayMessages(DiagnosticsBase target)
		{
			if (this.PendingMessages != null)
			{
				foreach (object obj in this.PendingMessages)
				{
					TraceEvent traceEvent = (TraceEvent)obj;
					if (target.GetTracer() != null && target.GetTracer().k(traceEvent.EventId))
					{
						target.GetTracer().R(traceEvent.EventId, traceEvent.EventName, traceEvent.MessageFormat, traceEvent.MessageArguments);
					}
				}
				this.PendingMessages = null;
			}
		}

		/// <summary>
		/// Appends a trace event for later replay, creating the queue on first use; arguments are
		/// stored as given.
		/// </summary>
		internal void QueueMessage(int eventId, string eventName, string messageFormat, params object[] arguments)
		{
			if (this.PendingMessages == null)
			{
				this.PendingMessages = new ArrayList();
			}
			TraceEvent traceEvent = new TraceEvent();
			traceEvent.EventId = eventId;
			traceEvent.EventName = eventName;
			traceEvent.MessageFormat = messageFormat;
			traceEvent.MessageArguments = arguments;
			this.PendingMessages.Add(traceEvent);
		}

		/// <summary>
		/// Formats count bytes at pointer as "0x" followed by two lowercase hex digits per byte,
		/// stopping with "..." at the second zero byte in a row. Example: bytes 41 00 00 42 give
		/// "0x4100...". A null read gives "..." and any exception gives "(Reading memory failure)".
		/// </summary>
		internal static string ReadNativeHex(IntPtr pointer, int count)
		{
			string result;
			try
			{
				byte[] array = null;
				NativeMarshal.ReadBytes(pointer, count, out array, -3);
				StringBuilder stringBuilder = new StringBuilder("0x");
				bool previousWasZero = false;
				if (array == null)
				{
					result = "...";
				}
				else
				{
					foreach (byte b in array)
					{
						if (b == 0 && previousWasZero)
						{
							stringBuilder.Append("...");
							break;
						}
						stringBuilder.Append(string.Format("{0:x2}", b));
						previousWasZero = b == 0;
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
		/// Stores any non-null record regardless of its code, unlike PostRecord; null is ignored.
		/// </summary>
		protected void AddRecord(DiagnosticRecord item)
		{
			if (item != null)
			{
				this.Records.Add(item);
			}
		}

		/// <summary>
		/// Turns a posted record into a status: null means success and returns 0. Otherwise the
		/// record's native-error value is the status; 1 and -1 are logged with SQLSTATE and
		/// message, 99 and 100 through a different tracer call, 0 silently, all skipped while
		/// IsSuppressed. Only 1 and -1 are stored, copied with connection text and server name
		/// through WithContext.
		/// </summary>
		internal int PostRecord(DiagnosticRecord item)
		{
			int result;
			if (item != null)
			{
				if (!this.IsSuppressed && this.GetTracer() != null)
				{
					switch (item.GetNativeError())
					{
					case 0:
						break;
					case 1:
						this.GetTracer().C(LogCategories.u, null, "SQL_SUCCESS_WITH_INFO[{0}]: {1}", new object[] { item.GetSqlState(), item.GetMessage() });
						break;
					default:
						if (item.GetNativeError() != -1)
						{
							switch (item.GetNativeError())
							{
							case 99:
								this.GetTracer().h(LogCategories.u, null, "SQL_NEED_DATA[{0}]", new object[] { item.GetSqlState() });
								break;
							case 100:
								this.GetTracer().h(LogCategories.u, null, "SQL_NO_DATA[{0}]", new object[] { item.GetSqlState() });
								break;
							}
						}
						else
						{
							this.GetTracer().C(LogCategories.u, null, "SQL_ERROR[{0}]: {1}", new object[] { item.GetSqlState(), item.GetMessage() });
						}
						break;
					}
				}
				string connectionText = string.Empty;
				string serverName = string.Empty;
				// Looked up for every non-null record, even ones not stored, so the connection's
				// ClearRecords runs on each post.
				OdbcConnection connection = this.ResolveHandleDiagnostics();
				if (connection != null)
				{
					connectionText = connection.ClearRecords();
					serverName = connection.ServerName();
				}
				if (item.GetNativeError() == -1 || item.GetNativeError() == 1)
				{
					this.Records.Add(item.WithContext(connectionText, serverName));
				}
				result = item.GetNativeError();
			}
			else
			{
				if (!this.IsSuppressed && this.GetTracer() != null)
				{
					this.GetTracer().C(LogCategories.u, null, "SQL_SUCCESS", new object[0]);
				}
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Finds the connection for this handle: itself for a connection, the owning connection for
		/// a statement, GetParent for a descriptor, null for an environment. Types are compared
		/// exactly, so any subclass of these falls to null.
		/// </summary>
		protected OdbcConnection ResolveHandleDiagnostics()
		{
			OdbcConnection result;
			if (base.GetType() == typeof(EnvironmentHandle))
			{
				result = null;
			}
			else if (base.GetType() == typeof(OdbcConnection))
			{
				result = this as OdbcConnection;
			}
			else if (base.GetType() == typeof(OdbcStatement))
			{
				result = ((OdbcStatement)this).GetConnection();
			}
			else if (base.GetType() == typeof(OdbcDescriptor))
			{
				result = ((OdbcDescriptor)this).GetParent();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Walks up to the EnvironmentHandle: a connection asks Environment(), while statements and
		/// descriptors recurse through their connection or parent. Exact type comparison again
		/// sends other types to null.
		/// </summary>
		protected EnvironmentHandle ResolveConnection()
		{
			EnvironmentHandle result;
			if (base.GetType() == typeof(EnvironmentHandle))
			{
				result = this as EnvironmentHandle;
			}
			else if (base.GetType() == typeof(OdbcConnection))
			{
				result = ((OdbcConnection)this).Environment();
			}
			else if (base.GetType() == typeof(OdbcStatement))
			{
				result = ((DiagnosticsBase)((OdbcStatement)this).GetConnection()).ResolveConnection();
			}
			else if (base.GetType() == typeof(OdbcDescriptor))
			{
				result = ((DiagnosticsBase)((OdbcDescriptor)this).GetParent()).ResolveConnection();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// The environment's ResolveConnection value, or 0 when no environment is reachable.
		/// </summary>
		protected int GetConnectionState
		{
			get
			{
				EnvironmentHandle environment = this.ResolveConnection();
				int result;
				if (environment != null)
				{
					result = environment.ResolveConnection();
				}
				else
				{
					result = 0;
				}
				return result;
			}
		}

		/// <summary>
		/// Empties the record list, after which SQLError and SQLGetDiagRec return 100 until new
		/// records are posted.
		/// </summary>
		protected void ClearRecords()
		{
			if (this.Records.Count > 0)
			{
				this.Records.Clear();
			}
		}

		/// <summary>
		/// Cuts text so it fits bufferLength units with one unit left for a terminator, and returns
		/// the StringTruncated record when it had to cut, else null. byteLength starts as
		/// bufferLength; for a Unicode encodingCode it grows to the encoded byte count of the kept
		/// text plus terminator, or becomes 0 when bufferLength is 0 or less. text must not be
		/// null. Example: 10 characters with bufferLength 10 keeps 9 and reports truncation.
		/// </summary>
		protected DiagnosticRecord TruncateMessage(ref string text, int bufferLength, int encodingCode, out int byteLength)
		{
			byteLength = bufferLength;
			DiagnosticRecord result = null;
			if (text.Length > bufferLength - 1)
			{
				if (bufferLength > 0)
				{
					text = text.Substring(0, bufferLength - 1);
				}
				else
				{
					text = "";
				}
				result = ErrorCatalog.StringTruncated;
			}
			if (OdbcEncoding.IsUnicode(encodingCode))
			{
				Encoding encoding = NativeMarshal.GetEncodingByCode(encodingCode);
				if (encoding != null)
				{
					byteLength = ((bufferLength <= 0) ? 0 : Math.Max(byteLength, encoding.GetByteCount(text + "\0")));
				}
			}
			return result;
		}

		/// <summary>
		/// Frees the self handle once and sets it to IntPtr.Zero, so later calls do nothing; errors
		/// while freeing are ignored and the result is always 0.
		/// </summary>
		internal virtual int ReleaseSelfHandle()
		{
			if (this.selfHandle != IntPtr.Zero)
			{
				try
				{
					GCHandle.FromIntPtr(this.selfHandle).Free();
				}
				catch
				{
				}
				this.selfHandle = IntPtr.Zero;
			}
			return 0;
		}

		public static readonly int ModeNone = 0;

		public static readonly int ModeWrite = 1;

		public static readonly int ModeRead = 2;

		/// <summary>
		/// ModeBoth equals ModeWrite | ModeRead (1 | 2 = 3).
		/// </summary>
		public static readonly int ModeBoth = 3;
	}
}
