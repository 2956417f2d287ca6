namespace Annotations
{
	internal sealed class FileStreamWriter : FileStreamBase
	{
		// Expose the internal constructors for this class just like FileStream.
		
		internal FileStreamWriter (string path) : this (path, false) {}
		
		/// <summary>
		/// Without a share argument the file is opened with FileShare.None, allowing no other
		/// handle to share it.
		/// </summary>
		internal FileStreamWriter (string path, bool append) : this (path, append, System.IO.FileShare.None) {}
		
		internal FileStreamWriter (string path, bool append, System.IO.FileShare share)
		{
			try
			{
				// Append adds to an existing file; otherwise Create makes a new file or truncates
				// an existing one.
				this.I = FileStreamOpener.G (path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
			}
			catch (System.Exception e)
			{
				// Any failure while opening surfaces as an IOException, keeping the message and
				// the original exception as inner.
				throw new System.IO.IOException (e.Message, e);
			}
		}
	}
}
