/*
 * Opens a path for write-only access, creating or truncating it unless append is chosen; the
 * shorter constructors default to no append and FileShare.None.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.VisualBasic;
using System.Web;
using System.Management;

namespace SapConnector
{
	internal sealed class WritableFile : FileWriterBase
	{
		
		
		internal WritableFile(string path) : this(path, false)
		{
		}
		
		
		internal WritableFile(string path, bool append) : this(path, append, FileShare.None)
		{
		}
		
		
		internal WritableFile(string path, bool append, FileShare share)
		{
			try
			{
				this.C = FileOpener.X(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any open failure, whatever its type, surfaces as an IOException carrying the
				// original message and inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
