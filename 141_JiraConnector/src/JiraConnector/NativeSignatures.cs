/*
 * Declares value-type records and delegate signatures nested in a partial class. The shown code
 * holds no logic, shared state or required call order. Its structs only group fields, and its
 * delegates fix the parameter and return shapes that an invoker and a callback must agree on.
 * Delegates with ref parameters are the ones that pass results back through arguments as well as
 * through their return value.
 */
using System;

namespace JiraConnector
{
	internal partial class NativeSignatures
	{
		/// <summary>
		/// Holds two MsI values by value. Nothing here requires Start to come before End, so any
		/// ordering rule has to come from the code that fills it.
		/// </summary>
		public struct RangePair
		{
			public NativeSignatures.MsI Start;
			public NativeSignatures.MsI End;
		}

		public struct ConnectionState
		{
			public NativeSignatures.MsT Source;
			public bool IsReady;
		}

		public struct HandleInfo
		{
			public int Id;
			public NativeSignatures.MsP Descriptor;
		}

		public delegate void LogEntryCallback(object sender, NativeSignatures.MDP target, int level, string message);

		public struct NamedTarget
		{
			public NativeSignatures.MDP Target;
			public string Label;
		}

		/// <summary>
		/// Payload is an array reference, so a copy of this struct shares the same bytes with the
		/// original. Length is a separate field and is not tied to Payload's size here.
		/// </summary>
		public struct HeaderRecord
		{
			public int Version;
			public byte[] Payload;
			public long Length;
			public uint Checksum;
			public uint Flags;
			public ushort Reserved;
			public ushort Major;
			public ushort Minor;
			public ushort Kind;
		}

		public delegate int CompletionCallback(object sender, long id, object result, object state);
		public delegate void ReportCallback(object sender, int code, string source, string category, string message, string detail);
		public delegate int ProgressCallback(object sender, int percent);
		public delegate void NotifyCallback(object sender, long id, int code);
		public delegate int PollCallback(object sender);
		public delegate int ReadCallback(NativeSignatures.MBx handle, byte[] buffer, int count, long offset);
		public delegate void LogMessageCallback(object sender, string message);
		public delegate string NameProvider(NativeSignatures.MoY source);
		public delegate int HandleValueCallback(NativeSignatures.MBx handle, int value);
		/// <summary>
		/// result is passed by ref, so the callee can hand back an object through it in addition to
		/// the int it returns.
		/// </summary>
		public delegate int ControlCallback(NativeSignatures.MBx handle, int code, int firstArgument, int secondArgument, ref object result);
		/// <summary>
		/// size is passed by ref so the callee can write the size into the caller's variable.
		/// </summary>
		public delegate int GetSizeCallback(NativeSignatures.MDQ context, ref long size);
		public delegate int OpenCallback(NativeSignatures.MDQ context, string name, int mode);
		/// <summary>
		/// Passing item by ref lets the callee replace the caller's MUN variable, not only read it.
		/// </summary>
		public delegate void ReleaseCallback(ref NativeSignatures.MUN item);
		/// <summary>
		/// The callee writes text into the caller's StringBuilder. length is passed as its own
		/// argument rather than being read from the builder.
		/// </summary>
		public delegate int QueryStringCallback(NativeSignatures.MDQ context, string name, int length, System.Text.StringBuilder buffer);
		public delegate int GetDoubleCallback(NativeSignatures.MDQ context, ref double value);
		public delegate int BindCallback(NativeSignatures.MDQ context, string name, NativeSignatures.MBx handle, int type, ref int result);
		/// <summary>
		/// ref byte[] lets the callee swap in a new array instead of only filling the one it was
		/// given.
		/// </summary>
		public delegate int ReadBytesCallback(NativeSignatures.MDQ context, int index, ref byte[] value);
		public delegate int ReadStringCallback(NativeSignatures.MDQ context, int index, ref string value);
		public delegate int DisposeCallback(NativeSignatures.MDQ context, IntPtr pointer);
		public delegate void FreeCallback(NativeSignatures.MBx handle);
		public delegate int SetLongCallback(NativeSignatures.MDQ context, string name, long value);
		public delegate int WriteLongCallback(NativeSignatures.MDQ context, string name, long value);
		public delegate int ResultCallback(NativeSignatures.MBx handle, int code);
		public delegate int QueryIntCallback(NativeSignatures.MDQ context, string name, int index, ref int value);
		public delegate int ExecuteCallback(NativeSignatures.MBx handle, int firstArgument, int secondArgument, int thirdArgument);
		public delegate byte[] TransformCallback(NativeSignatures.MUN item, byte[] data, uint length, int flags);
		public delegate void ShutdownCallback(NativeSignatures.MTN state);
		public delegate IntPtr OpenHandleCallback(NativeSignatures.MDQ context, IntPtr pointer, string name);
		public delegate int SetInt64Callback(NativeSignatures.MDQ context, string name, long value);
		public delegate void CloseCallback(NativeSignatures.MDI item);
		public delegate int SetNamedCallback(NativeSignatures.MDQ context, int index, string name);
		public delegate int InitializeCallback(object state);
		public delegate IntPtr GetProcAddressCallback(NativeSignatures.MDQ context, string name);
		public delegate int SelectCallback(NativeSignatures.MDQ context, int index);
		public delegate void SetShortCallback(NativeSignatures.MUN item, int index, short value);
		public delegate int AttachCallback(object sender, NativeSignatures.MTN state);
	}
}
