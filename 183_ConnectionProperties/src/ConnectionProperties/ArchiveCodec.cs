using System;
using System.Runtime.InteropServices;

namespace ConnectionProperties
{

	internal partial class ArchiveCodec
	{
		/// <summary>
		/// The state is passed by ref, so the callback may replace the caller's object and the new
		/// one is kept for later calls.
		/// </summary>
		public delegate int ReadBlockCallback(ArchiveCodec.Reader reader, int offset, int count, int flags, ref object state);

		public delegate int ResolveEntryCallback(ArchiveCodec.Archive archive, string name, int flags, ref int index);

		public delegate int OpenEntryCallback(ArchiveCodec.Archive archive, string name, ArchiveCodec.Reader reader, int mode, ref int handle);

		public delegate int ReadLengthCallback(ArchiveCodec.Reader reader, ref long length);

		public delegate int WriteRecordCallback(object target, long position, object key, object value);

		/// <summary>
		/// Returns nothing; the only result is the name assigned through ref, which replaces the
		/// caller's string.
		/// </summary>
		public delegate void ReplaceNameCallback(ref string name);

		public delegate int ReadHeaderCallback(ArchiveCodec.Reader reader);

		public delegate void WriteEntryCallback(object target, int index, string name, string path, long size);

		public delegate int ProcessRecordCallback(object target, int index, string name, int kind, string value);

		public delegate void ReportErrorCallback(object sender, ArchiveCodec.Node node, int code, string message);

		public delegate void LogMessageCallback(object sender, string message);

		/// <summary>
		/// This has the same signature as NotifyBatchDoneCallback, yet the two delegate types still
		/// need an explicit conversion to stand in for each other.
		/// </summary>
		public delegate void NotifyBatchCallback(ArchiveCodec.Batch batch, int count, ArchiveCodec.Record[] records);

		public delegate void NotifyBatchDoneCallback(ArchiveCodec.Batch batch, int count, ArchiveCodec.Record[] records);

		public delegate void NotifyItemCallback(ArchiveCodec.Batch batch);

		public delegate int ReadIndexCallback(ArchiveCodec.Reader reader, ref int index);

		/// <summary>
		/// The callee can set the caller's state to another object or to null through the ref.
		/// </summary>
		public delegate void ClearStateCallback(ref object state);

		public delegate void WriteFieldsCallback(object target, int index, string first, string second, string third, string fourth);

		public delegate void WriteTimestampCallback(object target, string name, long timestamp);

		public delegate void ReleaseCallback(object target);

		public delegate string NameProviderCallback(ArchiveCodec.Record record);

		public delegate void WriteSizeCallback(object target, long size, int flags);

		public delegate int ComputeCallback(object target, int value);

		public delegate int GetCountCallback(object target);

		public delegate int GetSizeCallback(object target);

		public delegate void WriteTextCallback(object target, int index, string text);

		/// <summary>
		/// Sequential layout keeps the fields in declared order, and CharSet.Ansi marshals the
		/// string field as single-byte ANSI text, so reordering or retyping fields changes what
		/// native code sees.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct EntryInfo
		{
			public ArchiveCodec.EntryGroup Parent;

			public int Index;

			public string Title;
		}

		/// <summary>
		/// Field order and widths form the layout read across the boundary, so keep the four ushort
		/// fields after the two uint fields.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct HeaderInfo
		{
			public int Version;

			public byte[] Payload;

			public long Size;

			public uint Checksum;

			public uint Flags;

			public ushort Width;

			public ushort Height;

			public ushort Depth;

			public ushort Channels;
		}

		/// <summary>
		/// Same Sequential and Ansi rules as EntryInfo apply, so Message crosses as ANSI text.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct ErrorInfo
		{
			public ArchiveCodec.Node Source;

			public string Message;
		}

		public delegate byte[] TransformBlockCallback(ArchiveCodec.Block block, byte[] data, uint length, int flags);

		public delegate int ReadNameCallback(ArchiveCodec.Node node, ref string name, ArchiveCodec.ParseOptions options);

		public delegate int ValidateCallback(int value);

		public delegate int OpenStreamCallback(ArchiveCodec.Archive archive, string path, long offset);

		/// <summary>
		/// The callee may assign a new array, so callers must reread the buffer after the call
		/// instead of keeping the old reference.
		/// </summary>
		public delegate void ResizeBufferCallback(ref byte[] buffer);

		public delegate int ProbeCallback(object target);

		public delegate int ReadRecordsCallback(ArchiveCodec.EntryInfo entry, int count, ArchiveCodec.Record[] records, long offset);

		public delegate void SetContextCallback(ref ArchiveCodec.Block block);

		public delegate ArchiveCodec.Record MapEntryCallback(ArchiveCodec.Record record);

		public delegate void UpdateEntryCallback(ref ArchiveCodec.Record record);

		/// <summary>
		/// As with ResizeBufferCallback, the index array may be swapped for a new one.
		/// </summary>
		public delegate void ResizeIndexCallback(ref int[] index);

		public delegate int SeekStreamCallback(ArchiveCodec.Archive archive, string path, long offset);

		public delegate byte[] DecodeBlockCallback(byte[] data, int length);

		public delegate int ReadOffsetCallback(ArchiveCodec.Archive archive, ref long offset);

		public delegate int CompleteCallback();

		public delegate void ResetCallback();

		public delegate void ProcessEntryCallback(ArchiveCodec.Token token);

		public delegate void HandleObjectCallback(object target);

		public delegate int[] AllocateCallback(int size);

		public delegate int ComputeChecksumCallback(byte[] data);

		public delegate void WriteShortCallback(ArchiveCodec.Block block, int offset, short value);

		public delegate void EmitTokenCallback(ArchiveCodec.Marker marker);

		public delegate int ApplyFilterCallback(object target, ArchiveCodec.Token token);

		public delegate byte[] CreateBufferCallback(int size);

		public delegate int CheckStateCallback(object target);

		public delegate int ReadStreamCallback(ArchiveCodec.Archive archive, string path, long offset);
	}
}
