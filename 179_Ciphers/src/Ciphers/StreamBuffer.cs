/*
 * Reports the length and contents of its base stream and can empty it. Static helpers forward to
 * encoding conversion, certificate extension lookup, tracing, and property access on Windows Forms
 * controls and service installers.
 */
namespace Ciphers ;

internal sealed class StreamBuffer : MelmeTro.core.j2cs.CoreStream
{
	public long GetLength()
	{
		long b = XteaCryptoTransform.GetStreamLength<System.IO.Stream>(BaseStream, 521, 'ɏ');
		return b;
	}

	public byte[] ToByteArray()
	{
		return GetBytes();
	}

	public void ClearContents()
	{
		// Seeking to position 0 before truncating makes the next write start at the beginning
		// rather than at a stale position beyond the new end.
		KeyDeriver.SeekStream<System.IO.Stream>(BaseStream, 0L, 270, 'ģ');
		BaseStream.SetLength(0L);
	}

	public StreamBuffer()
	{
	}

	[System.Security.SecuritySafeCritical]
	static StreamBuffer()
	{
		ResourceProvider.RegisterResourceResolver();
	}

	[System.Security.SecuritySafeCritical]
	internal static void WriteTrace(System.Diagnostics.TraceLevel level, short key1, char key2)
	{
		TraceSink.ErrorLogger.M(level);
	}

	[System.Security.SecuritySafeCritical]
	internal static byte[] ConvertEncoding<T0, T1>(T0 source, T1 target, byte[] bytes, int index, int count, char key1, char key2) where T0 : System.Text.Encoding where T1 : System.Text.Encoding
	{
		return System.Text.Encoding.Convert(source, target, bytes, index, count);
	}

	[System.Security.SecuritySafeCritical]
	internal static nint NextExtension(nint certificate, nint previous, int key1, int key2)
	{
		return nsoftware.Sys.Internal.Public.CertLib.GetNextExtension(certificate, previous);
	}

	[System.Security.SecuritySafeCritical]
	internal static void ApplyServiceName<T0, T1>(T0 installer, T1 name, int key1, char key2) where T0 : System.ServiceProcess.ServiceInstaller where T1 : class
	{
		installer.ServiceName = (string)(object)name;
	}

	[System.Security.SecuritySafeCritical]
	internal static System.Drawing.Color GetControlColor<T0>(T0 control, short key1, char key2) where T0 : System.Windows.Forms.Control
	{
		// Keys whose XOR is 12 return BackColor and 13 returns ForeColor. Any other value returns
		// default(Color), which is Color.Empty.
		switch ((key1 ^ key2) - 12)
		{
			case 0:
				return control.BackColor;
			case 1:
				return control.ForeColor;
			default:
				return default(System.Drawing.Color);
		}
	}

	[System.Security.SecuritySafeCritical]
	internal static void SetTabIndex<T0>(T0 page, int tabIndex, char key1, char key2) where T0 : System.Windows.Forms.TabPage
	{
		page.TabIndex = tabIndex;
	}

	[System.Security.SecuritySafeCritical]
	internal static int ParseInt<T0>(T0 text, int key1, int key2) where T0 : class
	{
		// The cast to string throws for a non-string argument. Convert.ToInt32 returns 0 for null,
		// throws FormatException for non-numeric text and OverflowException for values outside the
		// int range.
		return System.Convert.ToInt32((string)(object)text);
	}
}
