/*
 * Holds one parsed entry, its name, tag and decoded content, along with static helpers that each
 * act only when two of their arguments XOR to a fixed value.
 */
namespace Ciphers
{
	using System.IO;

	internal sealed class OutputHelper
	{
		/// <summary>
		/// Both defaults come from the string table and stay in place until a caller overwrites
		/// them.
		/// </summary>
		internal string Name = StringTable.DecodeString(1115147792, 2, null);
		internal string Tag = StringTable.DecodeString(1115147794, 0, null);
		internal PageWriter Content = null;
		internal bool IsReady = false;

		public OutputHelper()
		{
		}

		[System.Security.SecuritySafeCritical]
		static OutputHelper()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static void FlushListener<T0>(T0 listener, int check, int key) where T0 : System.Diagnostics.TraceListener
		{
			// The listener is closed only when key XOR check equals 11.
			if (((key ^ check) - 11) == 0)
				listener.Close();
		}

		[System.Security.SecuritySafeCritical]
		internal static FileStream CreateFile<T0>(T0 path, int check, int key) where T0 : class
		{
			Stream stream = null;
			// For key 7 and check 21 the XOR is 18, so the file is created; any other pair returns
			// null.
			if (((key ^ check) - 18) == 0)
				stream = File.Create((string)(object)path);
			return stream as FileStream;
		}

		[System.Security.SecuritySafeCritical]
		internal static void WriteRecord<T0, T1>(T1 writer, T0 format, object[] args, short check, char key)
			where T0 : class
			where T1 : TextWriter
		{
			// The line is written only when check XOR key equals 13.
			if (((check ^ key) - 13) == 0)
				writer.WriteLine((string)(object)format, args);
		}
	}
}
