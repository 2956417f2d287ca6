/*
 * Declares callback signatures and a page record nested in NativeDelegates, plus a check that
 * always reports false. The delegates hold no behaviour; each only fixes the parameter and return
 * types that a method must match to be assigned. Several take ref parameters, so a handler can
 * replace the caller's variable rather than just read it. DataPage groups a byte array with
 * offset, length, checksum and small header fields.
 */
using System;
using System.Text;
namespace QueryRewriting
{
	internal partial class NativeDelegates
	{
		/// <summary>
		/// DataPage is a mutable value type, so assigning it copies every field, but Data is an
		/// array reference, and copies still share one byte buffer.
		/// </summary>
		public struct DataPage
		{
			public int Id;
			/// <summary>
			/// A default DataPage has Data null and all numbers zero; nothing here ties Length to
			/// Data.Length, so the two can disagree.
			/// </summary>
			public byte[] Data;
			public long Offset;
			public uint Checksum;
			public uint Length;
			public ushort Flags;
			public ushort Reserved;
			public ushort Level;
			public ushort Depth;
		}
		public delegate void LogMessageHandler(object sender, int level, string message);
		public delegate void SessionEventHandler(object sender, Session session, int code, string message);
		public delegate void TimeoutHandler(object sender, long elapsed, int code);
		public delegate int ObjectCodeHandler(object target);
		public delegate int GetStatusHandler();
		public delegate int IntCodeHandler(int code);
		/// <summary>
		/// StatementHandler, StatementAction and StatementCallback have the same signature but are
		/// distinct delegate types, so an instance of one cannot be assigned to another without
		/// wrapping it.
		/// </summary>
		public delegate void StatementHandler(Statement statement);
		public delegate byte[] BlockTransformHandler(byte[] data, int length);
		public delegate Statement StatementFactory(int id);
		public delegate void ObjectActionHandler(object target);
		public delegate Row RowFetchHandler(Cursor cursor, uint index, int flags);
		public delegate bool StatementPredicate(Statement statement);
		public delegate Value ValueTransformHandler(Value value);
		/// <summary>
		/// Because value is passed by ref, a handler can overwrite the caller's Value in place,
		/// unlike ValueTransformHandler, which returns a new one.
		/// </summary>
		public delegate void ValueRefHandler(ref Value value);
		public delegate bool StatementFilter(Statement statement);
		public delegate int BufferLengthHandler(byte[] data);
		public delegate Cursor CursorFactory(int id, bool readOnly);
		public delegate void StatementAction(Statement statement);
		public delegate int[] IntArrayFactory(int length);
		/// <summary>
		/// A handler may assign a wholly new array to values, and the caller's variable then points
		/// to it afterwards.
		/// </summary>
		public delegate void IntArrayRefHandler(ref int[] values);
		public delegate void ByteArrayRefHandler(ref byte[] data);
		public delegate int ObjectStatusHandler(object target);
		public delegate void CursorIndexHandler(Cursor cursor, int index);
		public delegate int StatementCodeHandler(Statement statement);
		public delegate int StatusProvider();
		public delegate void StatementCallback(Statement statement);
		public delegate int CursorCodeHandler(Cursor cursor);
		public delegate int ContextOptionsHandler(Context context, Options options);
		public delegate int ContextResultHandler(Context context, ref ResultHolder result);
		public delegate void RowBindHandler(Cursor cursor, Row row, bool append);
		public delegate int DatabaseLongHandler(Database database, ref long value);
		public delegate int DatabaseDoubleHandler(Database database, ref double value);
		public delegate void RowAction(Row row);
		public delegate int DatabaseBlobHandler(Database database, int index, ref byte[] data);
		public delegate int DatabaseTextBindHandler(Database database, string text, long value);
		public delegate int ModuleCallHandler(Module module, int argumentCount, Value[] arguments, long flags);
		public delegate void ObjectAction(object target);
		public delegate void TransactionAction(Transaction transaction);
		public delegate IntPtr DatabaseNameProvider(Database database, string name);
		public delegate int DatabaseHandleHandler(Database database, IntPtr handle);
		public delegate byte[] BufferTransformHandler(Buffer buffer, byte[] data, uint length, int offset);
		public delegate int DatabaseIntHandler(Database database, int value);
		public delegate int SessionTextHandler(Session session, ref string text, Query query);
		public delegate int DatabaseTextLongHandler(Database database, string text, long value);
		/// <summary>
		/// The handler writes its result into the caller-supplied StringBuilder; the length
		/// argument travels alongside, but the signature itself does not enforce it.
		/// </summary>
		public delegate int DatabaseTextBuilderHandler(Database database, string text, int length, StringBuilder output);
		public delegate IntPtr DatabasePointerHandler(Database database, IntPtr handle, string name);
		public delegate int DatabaseTextIntHandler(Database database, int index, string text);
		public delegate int ObjectRowHandler(object target, Row row);
		public delegate void NotifyHandler();
		public delegate int ObjectResultHandler(object target);
		public delegate int DatabaseTextRefHandler(Database database, int index, ref string text);
		public delegate int DatabaseNamedLongHandler(Database database, string name, long value);
		public delegate int ObjectReturnHandler(object target);
		public delegate void BufferRefHandler(ref Buffer buffer);
		public delegate void BufferWriteHandler(Buffer buffer, int offset, short value);
		public delegate byte[] IntBlobFactory(int length);
	}
	internal static class FlagChecks
	{
		/// <summary>
		/// The local is never changed, so this always returns false, and any branch on it always
		/// takes the not-disabled path.
		/// </summary>
		public static bool IsDisabled()
		{
			bool a = false;
			return a;
		}
	}
}
