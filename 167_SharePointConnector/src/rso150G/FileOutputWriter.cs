/*
 * Opens a path for writing through chained constructors that default to overwriting with no
 * sharing, reporting any failure as an IOException.
 */
using System;
using System.IO;
using System.Management;
using Microsoft.VisualBasic;
namespace rso150G
{
	internal sealed class FileOutputWriter : MyJ
	{

		internal FileOutputWriter(string path) : this(path, false)
		{
		}

		internal FileOutputWriter(string path, bool append) : this(path, append, System.IO.FileShare.None)
		{
		}

		internal FileOutputWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				// True append selects FileMode.Append, otherwise Create; the result is stored in
				// t.
				t = MLQ.r(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (Exception e)
			{
				// The original exception is kept as InnerException.
				throw new System.IO.IOException(e.Message, e);
			}
		}
	}
}
