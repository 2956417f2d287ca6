/*
 * Opens a file for writing on top of CRy, either truncating or appending. Any failure to open is
 * wrapped as an IOException.
 */
using System;
using System.Windows.Forms;

namespace welleFen
{
	internal sealed class FileWriter : CRy
	{
		/// <summary>
		/// Overwrites the file and allows no sharing.
		/// </summary>
		internal FileWriter(string b) : this(b, false)
		{
		}

		internal FileWriter(string b, bool c) : this(b, c, System.IO.FileShare.None)
		{
		}

		internal FileWriter(string b, bool c, System.IO.FileShare e)
		{
			try
			{
				// An exception from CiV.A becomes an IOException that keeps the original message
				// and keeps the exception as its inner one.
				f = CiV.A(b, c ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, e);
			}
			catch (System.Exception g)
			{
				throw new System.IO.IOException(g.Message, g);
			}
		}
	}
}
