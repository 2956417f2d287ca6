/*
 * Opens a file for writing as the base writer's Stream, appending or recreating it; the shorter
 * constructors default to overwrite and no sharing.
 */
namespace ProviderMetadata
{
	internal sealed class FileStreamWriter : FileWriterBase
	{
		internal FileStreamWriter(string path)
			: this(path, append: false)
		{
		}

		internal FileStreamWriter(string path, bool append)
			: this(path, append, global::System.IO.FileShare.None)
		{
		}

		internal FileStreamWriter(string path, bool append, global::System.IO.FileShare share)
		{
			try
			{
				// The append flag picks FileMode.Append, otherwise FileMode.Create.
				Stream = FileOpener.Open(path, append ? global::System.IO.FileMode.Append : global::System.IO.FileMode.Create, global::System.IO.FileAccess.Write, share);
			}
			catch (global::System.Exception innerException)
			{
				// Any failure from opening is rethrown as an IOException with the same message and
				// the original exception inside.
				throw new global::System.IO.IOException(innerException.Message, innerException);
			}
		}
	}
}
