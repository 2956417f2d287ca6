/*
 * Opens a file for reading as the base stream of a CoreStream. Any failure to open is rethrown as
 * an IOException that keeps the original exception as its inner cause.
 */
using System.IO;
using System;

namespace Ciphers ;

internal sealed class FileReadStream : MelmeTro.core.j2cs.CoreStream
{
	/// <summary>
	/// Passes the path string from GetParentPath on the given file to the path constructor.
	/// </summary>
	internal FileReadStream(MelmeTro.core.j2cs.JavaFile file) : this(file.GetParentPath())
	{
	}

	internal FileReadStream(string path)
	{
		try
		{
			BaseStream = MelmeTro.core.j2cs.JavaFile.OpenStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		}
		catch (Exception e)
		{
			throw new IOException(NodeCursor.Describe<Exception>(e, 497, 500), e);
		}
	}

	[System.Security.SecuritySafeCritical]
	static FileReadStream()
	{
		ResourceProvider.RegisterResourceResolver();
	}

	[System.Security.SecuritySafeCritical]
	internal static void ConfigureKeySize<T0>(T0 algorithm, int keySize, int key1, int key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm
	{
		algorithm.KeySize = keySize;
	}
}
