/*
 * Opens a file for writing through LengthParser.Open, either truncating or appending, and reports
 * any failure to open it as an IOException.
 */
namespace SapConnector
{
	internal sealed class CertificateFileWriter : ReadableSource
	{
		internal CertificateFileWriter(string path)
			: this(path, false)
		{
		}

		internal CertificateFileWriter(string path, bool append)
			: this(path, append, System.IO.FileShare.None)
		{
		}

		internal CertificateFileWriter(string path, bool append, System.IO.FileShare share)
		{
			try
			{
				stream = LengthParser.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception ex)
			{
				// The original exception is kept as the inner exception, so callers catch one type
				// but still see the cause.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}
