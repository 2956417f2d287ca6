using System;
using System.IO;

namespace djo220Y {
	/// <summary>
	/// Encapsulates a <see cref="System.IO.FileStream"/> opened for writing.
	/// </summary>
	internal sealed class FileWriteStream : Odn {
		/// <summary>
		/// Initializes a new instance of the <see cref="FileWriteStream"/> class on the specified
		/// file, replacing any existing content.
		/// </summary>
		/// <param name="path">
		///		The path of the file to write to.
		/// </param>
		internal FileWriteStream(string path) : this(path, false) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="FileWriteStream"/> class opened with the specified
		/// parameters.
		/// </summary>
		/// <param name="path">
		///		The path of the file to write to.
		///		</param>
		/// <param name="append">
		///		Indicates whether to append the data. If the specified file exists,
		///		then append the data. Otherwise create a new file and write the data.
		///		</param>
		internal FileWriteStream(string path, bool append) : this(path, append, FileShare.None) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="FileWriteStream"/> class on the specified file,
		/// with the specified sharing mode.
		/// </summary>
		/// <param name="path">
		///		The path of the file to write to.
		/// </param>
		/// <param name="append">
		///		Indicates whether to append the data. If the specified file exists,
		///		then append the data. Otherwise create a new file and write the data.
		/// </param>
		/// <param name="share">
		///		One of the <see cref="System.IO.FileShare"/> constants that specifies the type of
		///		access other threads have to the file.
		/// </param>
		internal FileWriteStream(string path, bool append, FileShare share) {
			try {
				// FileMode.Append is accepted only together with FileAccess.Write. Create
				// truncates an existing file to zero length, while Append keeps its content and
				// writes at its end.
				this.e = LOO.G(
					path, append ? FileMode.Append : FileMode.Create,
					FileAccess.Write, share
				);
			}
			catch (Exception ex) {
				// Every failure, including an IOException, is wrapped in a new IOException
				// carrying the same message and the original as InnerException, so callers need to
				// catch only IOException.
				throw new IOException(ex.Message, ex);
			}
		}
	}
}
