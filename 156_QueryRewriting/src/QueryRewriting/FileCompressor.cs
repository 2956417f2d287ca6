using System;
using System.Globalization;
using System.IO;

namespace QueryRewriting {

	/// <summary>
	/// Compresses a file, a stream or a byte array into an archive.
	/// </summary>
	internal sealed class FileCompressor : ArchiveComponentBase, IArchiveComponent {

		/// <summary>
		/// Number of entries written to the archive.
		/// </summary>
		private int volumeNumber = 0;

		/// <summary>
		/// Whether the archive has been opened.
		/// </summary>
		private bool initialized = false;

		/// <summary>
		/// Whether extracted data is merged into an existing entry.
		/// </summary>
		private bool mergeExtractedData = false;

		/// <summary>
		/// The name of the source file.
		/// </summary>
		private string toName = "";

		/// <summary>
		/// The directory prefix used for entry names.
		/// </summary>
		private string directory = "";

		/// <summary>
		/// The stream holding the data to be compressed.
		/// </summary>
		private ByteStream inputStream = null;

		/// <summary>
		/// The stream used to build the archive.
		/// </summary>
		private CompressStream compressor = null;

		/// <summary>
		/// The data to be written.
		/// </summary>
		private byte[] inputBytes = EmptyBytes.a;

		private int blockSize = 0;

		public FileCompressor(object object_in, object guid) : base(guid) {
			if (object_in is ProgressHandler) {
				knv = (ProgressHandler) object_in;
			}
		}

		// Setter for the block size.
		public void SetBlockSize(int file_in) {
			blockSize = file_in;
		}

		// Getter for the block size.
		public int GetBlockSize() {
			int file_in = blockSize;
			return file_in;
		}

		/// <summary>
		/// Get or set a configuration value.
		/// </summary>
		/// <param name="config">The configuration entry.</param>
		/// <returns>The current value when it is read, otherwise an empty string.</returns>
		protected internal override string GetEventMessage(ConfigReader2 config) {
			string result;
			if (config.U("writetoprogressevent")) {
				if (config.k()) {
					result = string.Concat(F());
				}
				else {
					O(config.X());
					result = "";
				}
			}
			else if (config.U("MergeExtractedData")) {
				if (config.k()) {
					result = string.Concat(mergeExtractedData);
				}
				else {
					mergeExtractedData = config.X();
					result = "";
				}
			}
			else {
				result = base.GetEventMessage(config);
			}
			return result;
		}

		/// <summary>
		/// Get the source file name.
		/// </summary>
		/// <returns>The source file name.</returns>
		public string GetSourcePath() {
			string file_in = toName;
			return file_in;
		}

		/// <summary>
		/// Set the source file name.
		/// </summary>
		/// <param name="file_in">The source file name.</param>
		public void SetSourcePath(string file_in) {
			// Busy is checked via kno == 2 here rather than D().
			if (kno == 2) {
				this.c(125, "Component is busy.");
			}
			toName = X(file_in);
		}

		/// <summary>
		/// Set the stream holding the data to be compressed.
		/// </summary>
		/// <param name="stream_in">The input stream.</param>
		public void SetInputStream(ByteStream stream_in) {
			inputStream = stream_in;
		}

		public override void SetOutputFileName(string file_in) {
			base.SetOutputFileName(file_in);
			// A new output file invalidates any open compressor.
			ReleaseCompressor();
		}

		/// <summary>
		/// Set the data to be written.
		/// </summary>
		/// <param name="file_in">The data to be written.</param>
		public void SetInputBytes(byte[] file_in) {
			ByteStream source;
			// Changing the input is refused while the component is busy.
			if (base.D()) {
				this.c(125, "Component is busy.");
			}

			base.J();
			source = new ByteStreamSource(file_in);
			// The array is kept so GetInputBytes can return it; it is wrapped, not copied, by this
			// code.
			inputBytes = file_in;
			SetInputStream(source);
		}

		/// <summary>
		/// Get the data written.
		/// </summary>
		/// <returns>The data written.</returns>
		public byte[] GetInputBytes() {
			byte[] file_in;
			if (inputBytes == null) {
				file_in = EmptyBytes.a;
			}
			else {
				file_in = inputBytes;
			}
			return file_in;
		}

		/// <summary>
		/// Set the stream the archive is written to.
		/// </summary>
		/// <param name="stream_in">The archive stream.</param>
		public override void SetArchiveStream(ByteStream stream_in) {
			L = stream_in;
			// A new archive stream invalidates any open compressor.
			ReleaseCompressor();
		}

		/// <summary>
		/// Set the open output stream.
		/// </summary>
		/// <param name="stream_in">The output stream.</param>
		public override void SetTargetStream(ByteStream stream_in) {
			knt = stream_in;
		}

		/// <summary>
		/// Get the directory prefix for entry names.
		/// </summary>
		/// <returns>The directory prefix.</returns>
		public string GetOutputPath() {
			string file_in = directory;
			return file_in;
		}

		/// <summary>
		/// Set the directory prefix for entry names.
		/// </summary>
		/// <param name="file_in">The directory prefix.</param>
		public void SetOutputPath(string file_in) {
			directory = X(file_in);
			// A separator is appended unless the path is empty or already ends in '/' or '\\'.
			if (!(file_in.Equals("") || IsDirectoryPattern(file_in))) {
				directory = directory + ArchiveComponentBase.knw;
			}
		}

		/// <summary>
		/// Compress the source into the output file or stream.
		/// </summary>
		public void Compress() {
			if (base.D()) { // if busy with another instance.
				this.c(125, "Component is busy.");
			}

			w = false;

			try {
				CompressFile(false);
			}
			catch (System.Exception e) {
				throw new PgpException(e);
			}
		}

		/// <summary>
		/// Write the source as an entry of the archive.
		/// </summary>
		public void Finish() {
			if (base.D()) { // if busy with another instance.
				this.c(125, "Component is busy.");
			}

			w = false;

			OpenArchive();
			CompressArchive();

			// Finish leaves kno at 0 after the archive entry is written.
			kno = 0;
		}

		/// <summary>
		/// Reset the component to its initial state.
		/// </summary>
		public void ResetState() {
			SetOutputFileName("");
			S(false);
			O(false);
			this.SetOutputPath("");
			q("");
			this.w = false;
			initialized = false;
			volumeNumber = 0;
			this.inputStream = null;
			toName = "";
			inputBytes = EmptyBytes.a;
		}

		/// <summary>
		/// Close and release the archive stream.
		/// </summary>
		protected internal override void ReleaseCompressor() {
			if (compressor != null) {
				try {
					compressor.djr();
				}
				catch (System.Exception e) {
					throw new PgpException(e);
				}
				finally {
					// The field is cleared even when closing throws, so a later open starts fresh.
					compressor = null;
				}
			}
		}

		/// <summary>
		/// Open the archive.
		/// </summary>
		public void OpenArchive() {
			if (base.D()) { // if busy with another instance.
				this.c(125, "Component is busy.");
			}
			if (this.L == null && h.Equals("")) {
				this.c(119, "A valid archive filename must be specified.");
			}
			if (!initialized) {
				try {
					OpenCompressor();

					try {
						compressor.k();
					}
					catch (System.Exception b) {
						throw new PgpException(b);
					}

					initialized = true;
				}
				catch (PgpException a) {
					// On failure the compressor is dropped; it is only closed when it wraps a file
					// opened here, never when it wraps a caller-supplied archive stream L.
					if (compressor != null) {
						if (this.L == null) {
							try {
								compressor.djr();
							}
							catch (System.Exception c) {
								throw new PgpException(c);
							}
						}

						compressor = null;
					}
					// The original PgpException is rethrown, so callers see the first failure and
					// not a close error.
					throw a;
				}
			}
		}

		/// <summary>
		/// Write a data block to the output.
		/// </summary>
		/// <param name="b">The data buffer.</param>
		/// <param name="off">The start index in the data buffer.</param>
		/// <param name="len">The number of bytes.</param>
		public void WriteData(byte[] b, int off, int len) {
			p(b, len, h, kny);
		}

		/// <summary>
		/// Compress the source into the output file or stream.
		/// </summary>
		/// <param name="file_in">Whether to append to an existing output file.</param>
		private void CompressFile(bool file_in) {
			kny = 0L;
			ByteStream object_in = this.inputStream;
			ByteStream file_obj = knt;
			BlockEncoder to_Renamed = null;
			long arealen = 0;
			if (object_in != null) {
				arealen = object_in.djg();
			}
			try {
				try {
					bool[] returnValue = new bool[1];
					V(0, returnValue);
					// A true result from V means the operation is skipped before any file is
					// touched.
					if (returnValue[0]) {
						return;
					}
					// This check runs before the output file is opened, so a self-overwrite is
					// refused without truncating the source.
					CheckNotSelf(file_in);
					if (object_in == null) {
						object_in = new FileReader(toName);
						arealen = new FileHandle(toName).I();
					}
					knz = arealen;
					// kno 2 marks the component busy; the finally block always sets it back to 1.
					kno = 2;
					if (file_obj == null) {
						FileWriter file1 = null;
						if (!h.Equals("")) {
							file1 = new FileWriter(h, file_in);
						}
						file_obj = file1;
					}
					ByteStream fil = file_obj;
					FileCompressor ztostream = null;
					if (f) {
						ztostream = this;
					}
					to_Renamed = new BlockEncoder(fil, ztostream, arealen, blockSize);
					byte[] b = new byte[ArchiveComponentBase.v];
					int count;
					// The loop also ends when w is set, which cancels the operation mid-stream.
					while ((count = object_in.uy(b, 0, ArchiveComponentBase.v)) > 0 && !w) {
						kny = kny + count;
						if (!f) {
							p(null, 0, h, kny);
						}
						to_Renamed.F(b, 0, count);
						djx(0);
					}
					object_in.djr();
					to_Renamed.q();
					// A target stream supplied by the caller is closed only when knp is set; files
					// opened here are always closed.
					if (knt == null || knp) {
						if (file_obj != null) {
							file_obj.djr();
						}
					}
					// A cancelled run deletes the partial output file when s is set.
					if (w && s) {
						new FileHandle(h).W(); // erase the file if it is incomplete.
						w = false;
					}
					m(0);
					djx(0);
				} catch (System.Exception b) {
					try {
						if (object_in != null) {
							object_in.djr();
						}
						if (file_obj != null) {
							file_obj.djr();
						}
						if (to_Renamed != null) {
							to_Renamed.q();
						}
					} catch (System.Exception) {
					}
					Y(b);
				}
			} finally {
				kno = 1;
			}
		}

		/// <summary>
		/// Write the source as a new entry of the archive.
		/// </summary>
		private void CompressArchive() {
			string savedName, toFile;
			bool[] flags;
			string previousName;
			bool skipped;
			long timestamp;

			if (this.L == null && h.Equals("")) {
				this.c(119, "A valid archive stream or filename must be specified.");
			}
			// toName is replaced by the entry name only for the duration of this call; the finally
			// block restores it even when writing fails.
			savedName = toName;
			toFile = BuildEntryName();
			toName = toFile;
			try {
				try {
					kny = 0L;
					OpenCompressor();
					knz = compressor.Y();
					kno = 3;
					flags = new bool[1];
					// V may rename toName through the progress callback; the entry name is rebuilt
					// only when the name actually changed.
					previousName = toName;
					V(volumeNumber, flags);
					if (!StringUtil.GM(toName, previousName)) {
						toFile = BuildEntryName();
					}
					skipped = flags[0];
					// A skipped or rejected entry is still read to the end so that the archive
					// stream stays positioned past it.
					if (skipped) {
						DrainCompressor();
					}
					else {
						timestamp = DateTimeConverter.U(DateTime.Now.Ticks);
						// Merging applies only from the second entry on, so the first entry is
						// always written as a new one.
						if (!W(toFile, toFile, compressor, timestamp, 0, volumeNumber != 0 && mergeExtractedData, null)) {
							DrainCompressor();
						}
					}
					if (!w && !skipped) {
						m(volumeNumber);
						djx(0);
					}
					// The counter advances even for skipped entries, so volume prefixes keep
					// counting.
					volumeNumber++;
				} catch (System.Exception b) {
					try {
						if (compressor != null) {
							compressor.djr();
						}
						compressor = null;
					} catch (System.Exception) {
					}
					Y(b);
				}
			} finally {
				toName = savedName;
				kno = 1;
				// Resetting initialized forces the next Finish to reopen through OpenArchive.
				initialized = false;
			}
		}

		/// <summary>
		/// Find out if the filter is a filename or directory pattern.
		/// </summary>
		/// <param name="file_in">The filter.</param>
		/// <returns>true if the filter is pointing to a directory, false otherwise.</returns>
		private bool IsDirectoryPattern(string file_in) {
			char text_in;
			bool db2source;
			if (file_in.Length == 0) {
				db2source = false;
			}
			else {
				text_in = file_in[file_in.Length - 1];
				db2source = text_in == '/' || text_in == '\\';
			}
			return db2source;
		}

		/// <summary>
		/// Ensure that the output file may be written and is not the source file.
		/// </summary>
		/// <param name="file_in">Whether the output file is appended to.</param>
		private void CheckNotSelf(bool file_in) {
			string[] arealen;
			string condLang1;
			string condLang2;

			if (!h.Equals("")) {
				// When not appending, p may rename the output file; h is updated with the returned
				// name.
				if (!file_in) {
					arealen = new string[1];
					arealen[0] = h;
					p(arealen, 0, false);
					h = arealen[0];
				}

				condLang1 = (new FileHandle(h)).GG();
				// For stream or byte input the comparison value is an empty string, so only a file
				// source can match the output path.
				condLang2 = this.inputStream == null ? (new FileHandle(toName)).GG() : "";

				if (condLang1.Equals(condLang2)) {
					this.c(112, "File cannot be compressed to itself.");
				}
			}
		}

		/// <summary>
		/// Read the archive stream to its end.
		/// </summary>
		private void DrainCompressor() {
			if (compressor != null) {
				// Reads one unit at a time until -1 marks the end of the stream.
				while (compressor.djQ() != -1) {
				}
			}
		}

		/// <summary>
		/// Open the archive stream if it is not already open.
		/// </summary>
		private void OpenCompressor() {
			FileHandle vToWork;
			if (compressor == null) {
				try {
					if (this.L != null) {
						this.compressor = new CompressStream(this.L, blockSize);
						this.compressor.t(knq);
					}
					else {
						// With no archive stream and an empty file name, compressor stays null, so
						// callers must check h or L beforehand.
						if (h.Length > 0) {
							vToWork = new FileHandle(h);
							this.compressor = new CompressStream(new FileReader(h), blockSize);
						}
					}
				}
				catch (System.IO.IOException e) {
					try {
						if (compressor != null) {
							compressor.djr();
						}
					}
					catch (System.Exception) {
					}
					throw new PgpException(e);
				}
				// A newly opened archive stream restarts volume numbering at 0.
				volumeNumber = 0;
				initialized = false;
			}
		}

		/// <summary>
		/// Create the name of the archive entry.
		/// </summary>
		/// <returns>The name of the archive entry.</returns>
		private string BuildEntryName() {
			string file_in, s1, filename;
			// With neither a directory nor a source name, the entry name is empty and nothing is
			// prefixed.
			if (directory.Length == 0 && toName.Length == 0) {
				filename = "";
			}
			else {

				file_in = "";
				// directory prefix exists.
				if (directory.Length > 0) {
					base.k(directory);
					file_in = directory;
				}

				s1 = LI(toName);
				if (directory.Length == 0 && toName.Length > 0) {
					file_in = file_in + toName;
				}
				else {
					string toFile;
					bool compromise;

					// When LI finds nothing in toName, the entry is named from toName itself;
					// otherwise it is named from the output file name h.
					compromise = s1.Length == 0 && toName.Length > 0;
					toFile = Lt(compromise ? toName : h);
					// remove the .bz2 extension.
					if (toFile.ToLower(CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal)) {
						toFile = StringUtil.Cg(toFile, 0, toFile.Length - 4);
					}
					// as well as the new volume number.
					if (volumeNumber > 0 && !compromise && !mergeExtractedData) {
						file_in = file_in + (volumeNumber.ToString() + "_");
					}
					file_in = file_in + toFile;
				}

				// The result is never empty while a directory or a source name is set; "noname" is
				// the fallback.
				if (file_in.Length == 0) {
					file_in = "noname"; // when all else fails...
				}

				filename = file_in;
			}
			return filename;
		}
	}
}
