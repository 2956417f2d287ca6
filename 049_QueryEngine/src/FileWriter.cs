using System;
using System.IO;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;
namespace QueryEngine
{
	///<summary>Provides access to create and write to a file.</summary>
	internal sealed class FileWriter : ContentType
	{
		#region Constructors


		///<overloads>Initializes a new instance of the <see cref="FileWriter"/> class.</overloads>

		/// <summary>Initializes a new instance of the <see cref="FileWriter"/> class to write to <paramref name="path"/>.</summary>
		/// <param name="path">The complete path to where you want to write.</param>
		internal FileWriter(string path)
			: this(path, false)
		{
		}




		///<overloads>Initializes a new instance of the <see cref="FileWriter"/> class to write to <paramref name="path"/>.</overloads>

		///<summary>Initializes a new instance of the <see cref="FileWriter"/> class to write to <paramref name="path"/>, optionally appending to <paramref name="path"/>.</summary>
		///<param name="path">The complete path to where you want to write.</param>
		///<param name="append">A Boolean value indicating whether if <paramref name="path"/> exists, it should be appended to instead of overwritten.</param>
		internal FileWriter(string path, bool append)
			: this(path, append, FileShare.None)
		{
		}


		///<summary>Initializes a new instance of the <see cref="FileWriter"/> class to write to <paramref name="path"/>, optionally appending to <paramref name="path"/>.</summary>
		///<param name="path">The complete path to where you want to write.</param>
		///<param name="append">A Boolean value indicating whether if <paramref name="path"/> exists, it should be appended to instead of overwritten.</param>
		///<param name="fileShare">A <see cref="FileShare"/> value indicating how the underlying stream should be shared.</param>
		internal FileWriter(string path, bool append, FileShare fileShare)
		{
			try
			{
				// Append keeps existing content and writes after it, while Create truncates an
				// existing file or makes a new one. Access is write-only either way.
				var fileHandle = FileHandle.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, fileShare);
				// The stream is stored only once the open has succeeded.
				byteStream = fileHandle;
			}
			catch (Exception ex)
			{
				// Every failure, whatever its type, is rethrown as an IOException with the same
				// message and the original kept as InnerException, so callers need to catch only
				// IOException.
				throw new IOException(ex.Message, ex);
			}
		}


		/// <summary>Initializes a new instance of the <see cref="FileWriter"/> class to write to <paramref name="fileInfo"/>.</summary>
		/// <param name="fileInfo">The <see cref="FileHandle"/> you want to write to.</param>
		internal FileWriter(FileHandle fileInfo)
			: this(fileInfo.GetFullPath(), false)
		{
		}
		#endregion
	}
}
