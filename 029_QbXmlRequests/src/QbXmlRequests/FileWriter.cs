/*
 * Opens a file for writing via FileOpener.c and keeps the result in inherited field t.
 */
using System;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace QbXmlRequests;

sealed class FileWriter : FileWriterBase
{
	/// <summary>
	/// Defaults to FileMode.Create, which overwrites any existing file, with FileShare.None.
	/// </summary>
	internal FileWriter(string fileName) : this(fileName, false) {}

	internal FileWriter(string fileName, bool append) : this(fileName, append, FileShare.None) {}

	internal FileWriter(string fileName, bool append, FileShare share)
	{
		try { t = FileOpener.c(fileName, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share); }
		catch (Exception ex) { throw new IOException(ex.Message, ex); }
	}
}
