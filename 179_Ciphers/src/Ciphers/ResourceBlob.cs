namespace Ciphers
{
	internal sealed class ResourceBlob : HmacBase
	{
		/// <summary>
		/// Passes a null key through to the byte-array constructor, so the key handling is left to
		/// HmacBase.
		/// </summary>
		public ResourceBlob() : this((byte[])null)
		{
		}

		public ResourceBlob(byte[] b) : base(StringTable.DecodeString(1115148186, 0, null), b)
		{
		}

		[System.Security.SecuritySafeCritical]
		static ResourceBlob()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static string ConvertToString<T>(T value, char marker, int offset)
		{
			string text = value.ToString();
			// Changes shared state in Payload at index 330 as a side effect of every call, even
			// though the returned text depends only on value.
			EnumerationException.Payload[330] = (byte)(EnumerationException.Payload[330] - offset & 90);
			return text;
		}

		[System.Security.SecuritySafeCritical]
		internal static void InsertAt<T, TList>(TList list, int index, T item, int seed, char marker) where TList : System.Collections.ArrayList
		{
			list.Insert(index, item);
		}

		[System.Security.SecuritySafeCritical]
		internal static void GetKeyLength<T>(T control, char marker, int seed) where T : System.Windows.Forms.Control
		{
			// Calls SuspendLayout only. Each call needs a matching ResumeLayout elsewhere, or the
			// control keeps deferring its layout.
			control.SuspendLayout();
		}

		internal sealed class StateHolder
		{
			internal IObjectAttacher State;

			internal StateHolder()
			{
			}
		}
	}
}
