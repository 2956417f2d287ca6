/*
 * Declares, inside the partial NativeApi class, small structs that bundle NativeApi values with
 * plain data, and delegate types that fix the signatures of callbacks. None of this code holds any
 * logic: the struct fields start at their defaults until assigned, and each delegate only fixes
 * parameter and return types. Over half of the delegates return int. Several take ref parameters,
 * which let the callee replace the caller's variable rather than only read it.
 */
using System;
namespace App.Interop
{
	internal partial class NativeApi
	{
		/// <summary>
		/// Tag defaults to null when a Descriptor is created without setting it.
		/// </summary>
		public struct Descriptor
		{
			public NativeApi.Command Source;
			public string Tag;
		}
		/// <summary>
		/// Batch is a struct, so ReadEntriesCallback receives a copy, and changes the callee makes
		/// to its fields do not reach the caller.
		/// </summary>
		public struct Batch
		{
			public NativeApi.Owner Owner;
			public int Count;
			public string Label;
		}
		public struct Slot2
		{
			public int Position;
			public NativeApi.Slot Item;
		}
		/// <summary>
		/// IsOwned defaults to false, so a default HandleState reports the handle as not owned.
		/// </summary>
		public struct HandleState
		{
			public NativeApi.Handle Handle;
			public bool IsOwned;
		}
		public struct EntryPair
		{
			public NativeApi.Field Key;
			public NativeApi.Field Value;
		}
		/// <summary>
		/// Payload is an array reference, so copying a FileHeader shares one array between both
		/// copies. Width, Height, Left and Top are ushort, which limits them to 0 through 65535.
		/// </summary>
		public struct FileHeader
		{
			public int Kind;
			public byte[] Payload;
			public long Offset;
			public uint Size;
			public uint Checksum;
			public ushort Width;
			public ushort Height;
			public ushort Left;
			public ushort Top;
		}
		public delegate int ValidateCallback(object P_0);
		public delegate int IsReadyCallback(object P_0);
		public delegate int ConfigureCallback(object P_0, int P_1);
		public delegate int StartCallback(object P_0);
		public delegate int CheckCallback(object P_0);
		public delegate int MatchCallback(object P_0, NativeApi.Cursor2 P_1);
		/// <summary>
		/// UpdateCallback, SetStringLongCallback and SetLongCallback share one signature but are
		/// distinct delegate types, so an instance of one cannot be assigned to another without
		/// wrapping it.
		/// </summary>
		public delegate int UpdateCallback(NativeApi.Connection P_0, string P_1, long P_2);
		public delegate int LookupCallback(NativeApi.Command P_0, ref string P_1, NativeApi.Parameters P_2);
		public delegate int ReleaseHandleCallback(NativeApi.Connection P_0, nint P_1);
		public delegate int InvokeCallback(object P_0, long P_1, object P_2, object P_3);
		public delegate void ReportCallback(object P_0, int P_1, string P_2);
		public delegate void NotifyEventCallback(object P_0, NativeApi.Command P_1, int P_2, string P_3);
		public delegate nint ResolveCallback(NativeApi.Connection P_0, nint P_1, string P_2);
		public delegate nint OpenCallback(NativeApi.Connection P_0, string P_1);
		public delegate NativeApi.Record MapEntryCallback(NativeApi.Record P_0);
		public delegate byte[] TransformCallback(NativeApi.Buffer P_0, byte[] P_1, uint P_2, int P_3);
		public delegate void CloseCallback(NativeApi.Context P_0);
		public delegate void ProcessItemCallback(NativeApi.Cursor2 P_0);
		/// <summary>
		/// Buffer is passed by ref here, so the callee can replace the caller's Buffer.
		/// TransformCallback and WriteShortCallback take it by value.
		/// </summary>
		public delegate void ResetStateCallback(ref NativeApi.Buffer P_0);
		public delegate void WriteShortCallback(NativeApi.Buffer P_0, int P_1, short P_2);
		public delegate void NotifyCallback();
		public delegate void SaveCallback(object P_0, string P_1, long P_2);
		public delegate void DisposeCallback(NativeApi.Session P_0);
		public delegate void ReleaseCallback(object P_0);
		public delegate void ProgressCallback(object P_0, long P_1, int P_2);
		/// <summary>
		/// FillEntriesCallback has this same signature, but the two delegate types still cannot be
		/// converted into each other.
		/// </summary>
		public delegate void EnumerateEntriesCallback(NativeApi.Table p0, int p1, NativeApi.Record[] p2);
		public delegate void FormatCallback(object P_0, int P_1, string P_2, string P_3, string P_4, string P_5);
		public delegate string NameSelectorCallback(NativeApi.Record P_0);
		public delegate byte[] AllocateCallback(int P_0);
		public delegate void FillEntriesCallback(NativeApi.Table P_0, int P_1, NativeApi.Record[] P_2);
		public delegate void LogCallback(object P_0, int P_1, string P_2, string P_3, long P_4);
		public delegate int QueryTextCallback(NativeApi.Connection P_0, string P_1, int P_2, System.Text.StringBuilder P_3);
		public delegate int ReadEntriesCallback(NativeApi.Batch P_0, int P_1, NativeApi.Record[] P_2, long P_3);
		/// <summary>
		/// The callee can set the caller's string through the ref parameter, even though the
		/// delegate returns void.
		/// </summary>
		public delegate void ErrorMessageCallback(ref string P_0);
		public delegate int ReadBytesCallback(NativeApi.Context P_0, byte[] P_1, int P_2, long P_3);
		public delegate int GetDoubleRefCallback(NativeApi.Connection P_0, ref double P_1);
		public delegate int SetFlagCallback(NativeApi.Connection P_0, int P_1);
		public delegate int SetStringLongCallback(NativeApi.Connection P_0, string P_1, long P_2);
		public delegate int SetLongCallback(NativeApi.Connection P_0, string P_1, long P_2);
		public delegate int OpenDetailedCallback(object P_0, int P_1, string P_2, int P_3, string P_4);
		public delegate int SetNameCallback(NativeApi.Connection P_0, int P_1, string P_2);
		public delegate int ExecuteCallback(NativeApi.Connection P_0, string P_1, int P_2);
		/// <summary>
		/// Passing the byte array by ref lets the callee hand back a new array of a different
		/// length, not just fill the one given.
		/// </summary>
		public delegate int ReadBlockCallback(NativeApi.Connection P_0, int P_1, ref byte[] P_2);
		public delegate int GetStringRefCallback(NativeApi.Connection P_0, int P_1, ref string P_2);
		public delegate int GetLongRefCallback(NativeApi.Connection P_0, ref long P_1);
		public delegate int ReadInt64Callback(NativeApi.Context P_0, long P_1);
		public delegate int WriteIntCallback(NativeApi.Context P_0, int P_1);
		public delegate int SetIntCallback(NativeApi.Context P_0, int P_1);
		public delegate int GetSizeCallback(NativeApi.Context P_0);
		public delegate int ReadInt64RefCallback(NativeApi.Context P_0, ref long P_1);
		public delegate int SeekCallback(NativeApi.Context P_0, int P_1);
		public delegate int ReadIntRefCallback(NativeApi.Context P_0, ref int P_1);
		public delegate int[] ListIntsCallback(int P_0);
		/// <summary>
		/// ReplaceItemCallback and ResetObjectCallback take their argument by ref, so the callee
		/// may swap or null out the caller's variable.
		/// </summary>
		public delegate void ReplaceItemCallback(ref NativeApi.Document P_0);
		public delegate void ConsumeCallback(object P_0);
		public delegate void ResetObjectCallback(ref object P_0);
		public delegate void RenameCallback(object P_0, string P_1);
	}
}
