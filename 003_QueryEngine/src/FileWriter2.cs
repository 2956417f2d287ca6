/*
 * Opens a path for writing and keeps the result in E; the shorter constructors default to
 * overwriting and no sharing.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Security.Principal;
using System.Security.Permissions;

namespace QueryEngine
{
	internal sealed class FileWriter2 : IFileStream
	{
		internal FileWriter2(string path)
			: this(path, false)
		{
		}
		internal FileWriter2(string path, bool append)
			: this(path, append, System.IO.FileShare.None)
		{
		}
		internal FileWriter2(string path, bool append, FileShare share)
		{
			try
			{
				E = LocationResolver.n(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any failure, whatever its type, reaches callers as an IOException with the
				// original as its inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}

}
