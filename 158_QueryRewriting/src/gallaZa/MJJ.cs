/*
 * Builds a write-only target for path: the shorter constructors default append to false and share
 * to FileShare.None, and the full one passes these to MxR.A and stores the result in f.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using System.IO;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Authentication;
using System.Web;
using System.Security.Cryptography.X509Certificates;
namespace gallaZa
{
    using _Z;
	internal sealed class MJJ : MFw
	{
		internal MJJ(string path) : this(path, false)
		{
			
		}
		internal MJJ(string path, bool append) : this(path, append, FileShare.None)
		{
			
		}
		internal MJJ(string path, bool append, FileShare share)
		{
			try
			{
				// append true selects FileMode.Append; false selects FileMode.Create.
				f = MxR.A(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (Exception ex)
			{
				// Any exception type is rethrown as IOException, keeping its message and the
				// original as inner exception.
				throw new IOException(ex.Message, ex);
			}
		}
		
	}

}
