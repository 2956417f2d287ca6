/*
 * Opens a file for writing as the base stream of a CoreStream, either truncating it or appending
 * to it, and rethrows any failure as an IOException. Static helpers pass straight through to
 * handle comparison, last-error text, hashing and message boxes.
 */
using System.Runtime.InteropServices;
using System.IO;
using System;
using System.Windows.Forms;

namespace Ciphers ;

internal sealed class FileWriteStream : MelmeTro.core.j2cs.CoreStream
{
	[StructLayout(LayoutKind.Auto)]
	internal struct WordBuffer
	{
		internal uint[] Words;
	}

	/// <summary>
	/// Defaults to overwriting with FileShare.None, so other opens of the file fail while this
	/// stream holds it.
	/// </summary>
	internal FileWriteStream(string path) : this(path, false)
	{
	}

	internal FileWriteStream(string path, bool append) : this(path, append, FileShare.None)
	{
	}

	internal FileWriteStream(string path, bool append, FileShare share)
	{
		try
		{
			// When append is true the mode is FileMode.Append; when it is false, FileMode.Create.
			// Access is write-only in both cases.
			BaseStream = MelmeTro.core.j2cs.JavaFile.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
		}
		catch (Exception x)
		{
			throw new IOException(NodeCursor.Describe<Exception>(x, 893, 888), x);
		}
	}

	[System.Security.SecuritySafeCritical]
	static FileWriteStream()
	{
		ResourceProvider.RegisterResourceResolver();
	}

	[System.Security.SecuritySafeCritical]
	internal static bool IsDifferentHandle(System.IntPtr first, nint second, char key1, int key2)
	{
		// Compares the raw handle values and returns true when they differ.
		return first != second;
	}

	[System.Security.SecuritySafeCritical]
	internal static string GetLastErrorText(short key1, int key2)
	{
		return nsoftware.Sys.Internal.Public.NSSystem.FormatLastError();
	}

	[System.Security.SecuritySafeCritical]
	internal static int GetObjectHash<T0>(T0 value, char key1, int key2)
	{
		return value.GetHashCode();
	}

	[System.Security.SecuritySafeCritical]
	internal static DialogResult ShowMessageBox<T0, T1>(T0 text, T1 caption, MessageBoxButtons buttons, short key1, int key2) where T0 : class where T1 : class
	{
		// Text and caption are cast to string, so a non-null argument of another reference type
		// throws InvalidCastException.
		return MessageBox.Show((string)(object)text, (string)(object)caption, buttons);
	}
}
