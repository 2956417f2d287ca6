/*
 * Extracts archive entries one at a time from a caller stream, a named file or an in-memory byte
 * array. In mode 1 it instead decompresses one LZW source through LzwDecoder. Prepare opens a
 * DecodingStream, reads the current entry's comment, name and size, and derives entryPath. Extract
 * then writes or drains that entry, advances entryIndex and clears prepared, so the next Prepare
 * reads the next header. OpenDecoder resets the index only when it creates a new decoder, and
 * ResetState and ReleaseStream close and discard it.
 */
using System;
using System.IO;
using System.Globalization;
using System.Data.Odbc;
using NetSuiteConnector;
namespace NetSuiteConnector {
	internal sealed class ArchiveExtractor : ComponentBase, IArchiveComponent {
		/// <summary>
		/// Count of finished entries; it feeds the default names in BuildEntryPath and advances
		/// only after an Extract that jhh did not stop.
		/// </summary>
		private int entryIndex = 0;
		private bool prepared = false;
		private DecodingStream decoder = null;
		protected internal string outputFolder = "";
		/// <summary>
		/// 0 extracts entries through the decoder and 1 takes the LZW path; SetOperationMode
		/// ignores any other value.
		/// </summary>
		private int operationMode = 0;
		private byte[] archiveBytes = null;
		private bool suggestCompressedName = false;
		private string fileComment = "";
		private string outputFileName = "";
		private string entryPath = "";
		private long entrySize = 0L;
		public ArchiveExtractor(object progress, object owner) : base(owner) {
			if (progress is ProgressAdapter) {
				this.L = (ProgressAdapter) progress;
			}
		}
		public void ProcessBlock(byte[] data, int offset, int length) {
			byte[] block = data;
			// A copy is made only for a non-zero offset, so V always gets data starting at index
			// 0; with offset 0 the caller's array is passed as is.
			if (offset != 0) {
				block = new byte[length];
				Array.Copy(data, offset, block, 0, length);
			}
			V(block, length, o, jhs);
		}
		public void SetOutputFileName(string name) {
			if (u()) {
				O(125, "Component is busy.");
			}
			outputFileName = Z(name);
		}
		public string GetEntryPath() {
			return entryPath;
		}
		public void SetEntryPath(string path) {
			if (jhf == 2) {
				O(125, "Component is busy.");
			}
			entryPath = base.Q(path);
		}
		public long GetDecodedSize() {
			long size;
			// Before Prepare this falls back to the length of an existing file at entryPath, or -1
			// when there is none.
			if (prepared) {
				size = decoder.x();
			}
			else {
				var file = new FileLocation(GetEntryPath());
				if (file.e()) {
					size = file.r();
				}
				else {
					size = -1L;
				}
			}
			return size;
		}
		public void SetOperationMode(int mode) {
			if ((mode == 0) || (mode == 1)) {
				operationMode = mode;
			}
		}
		private void OpenDecoder() {
			if (decoder == null) {
				try {
					// Sources are tried in a fixed order: caller stream, then file name o, then
					// archiveBytes; with none of them the decoder stays null.
					if (jhl != null) {
						decoder = new DecodingStream(jhl);
						decoder.N(l);
					}
					else if (this.o.Length > 0) {
						decoder = new DecodingStream(new FileByteReader(this.o));
					}
					else if ((archiveBytes != null) && (archiveBytes.Length > 0)) {
						decoder = new DecodingStream(new ByteArrayStream(archiveBytes));
					}
				}
				catch (System.IO.IOException ex) {
					// Closes a partly built decoder and ignores a second failure, so the original
					// IOException is the one reported.
					try {
						if (decoder != null) {
							decoder.kYS();
						}
					}
					catch (System.IO.IOException) {
					}
					throw new EdiException(ex);
				}

				// The counter and header state reset only when a fresh decoder was needed, so
				// calls on an already open decoder keep the position.
				entryIndex = 0;
				prepared = false;
			}
		}
		public bool TryOpen() {
			try {
				OpenDecoder();
			}
			catch (EdiException) {
			}

			// Open failures are swallowed here, and the result is false when no decoder exists or
			// decoder.d() is true.
			return ((decoder != null) && !decoder.d()) ? decoder.J() : false;
		}
		protected internal override string GetStringProperty(SettingsReader setting) {
			// When setting.J() is true, each branch returns the current value as text; otherwise
			// it assigns the field and falls through to return an empty string.
			if (setting.d("writetoprogressevent")) {
				if (setting.J()) {
					return T() + "";
				}

				V(setting.s());
			}
			else if (setting.d("FileComment")) {
				if (setting.J()) {
					return fileComment;
				}

				fileComment = setting.H();
			}
			else if (setting.d("FileDecompressedSize") && setting.J()) {
				return GetDecodedSize() + "";
			}
			else if (setting.d("SuggestCompressedName")) {
				if (setting.J()) {
					return suggestCompressedName + "";
				}

				suggestCompressedName = setting.s();
			}
			else {
				return base.GetStringProperty(setting);
			}

			return "";
		}
		public override void ResetState(string name) {
			base.ResetState(name);
			archiveBytes = null;
			// The finally clause drops the decoder even when closing it fails, so a later
			// OpenDecoder starts afresh.
			if (decoder != null) {
				try {
					decoder.kYS();
				}
				catch (System.IO.IOException ex) {
					throw new EdiException(ex);
				}
				finally {
					decoder = null;
				}
			}
		}
		public void SetOutputFolder(string folder) {
			outputFolder = base.Q(folder);
			// A non-empty folder not ending in a slash or backslash gets jhp appended, so
			// entryPath can be joined to it directly.
			if (!folder.Equals("") && !EndsWithSeparator(folder)) {
				outputFolder += ComponentBase.jhp;
			}
		}
		protected internal bool EndsWithSeparator(string path) {
			if (path.Length == 0) {
				return false;
			}

			var last = path[path.Length - 1];
			return ((last == '/') || (last == '\\'));
		}
		public void Extract() {
			// jhh is cleared first because DrainStream stops, and the end-of-entry steps are
			// skipped, whenever it becomes true.
			jhh = false;
			if (u()) {
				O(125, "Component is busy.");
			}

			if ((jhl == null) && this.o.Equals("") && ((archiveBytes == null) || (archiveBytes.Length <= 0))) {
				O(119, "A valid archive stream or filename must be specified.");
			}

			if (operationMode == 1) {
				DecompressLzw();
				return;
			}

			try {
				jhs = 0L;
				base.m = new FileLocation(this.o).r();
				OpenDecoder();
				Prepare();
				jhf = 3;
				// V reports through skip[0] whether to skip this entry; skipped entries are still
				// read to the end so the decoder reaches the next header.
				bool[] skip = new bool[1];
				V(entryIndex, skip);
				if (skip[0]) {
					DrainStream(decoder, 0);
				}
				else {
					if (!outputFolder.Equals("")) {
						new FileLocation(outputFolder).mi();
					}

					string target = (outputFolder.Length > 0) ? (outputFolder + entryPath) : entryPath;
					// When J declines to write the entry, its bytes are read and discarded to keep
					// the stream aligned.
					if (!J(target, outputFileName, decoder, decoder.l(), 0, false, null)) {
						DrainStream(decoder, 0);
					}
				}

				if (!jhh) {
					decoder.kRg();
					decoder.T();
					// G receives the index of the entry just finished, and the counter then moves
					// on.
					G(entryIndex++);
					Ic(0);
				}

				jhf = 1;
				prepared = false;
			}
			catch (System.Exception ex) {
				try {
					if (decoder != null) {
						decoder.kYS();
					}
				}
				catch (System.Exception) {
				}

				J(ex);
			}
			finally {
				jhf = 0;
			}
		}
		private void DrainStream(ChannelStream stream, int mode) {
			var chunk = new byte[ComponentBase.M];
			// Reads ComponentBase.M-byte chunks until no data is returned or jhh is set, updating
			// jhs after each chunk; the cast requires a DecodingStream.
			while ((stream.mY(chunk, 0, chunk.Length) > 0) && !jhh) {
				jhs = ((DecodingStream) stream).kRD();
				Ic(0);
			}
		}
		public void Prepare() {
			if (u()) {
				O(125, "Component is busy.");
			}

			if ((jhl == null) && this.o.Equals("") && ((archiveBytes == null) || (archiveBytes.Length <= 0))) {
				O(119, "A valid archive filename must be specified.");
			}

			try {
				if (!prepared) {
					// Mode 1 only derives names and opens nothing; with only a stream source it
					// returns without setting prepared.
					if (operationMode == 1) {
						string name = "";
						if (this.o.Equals("")) {
							if ((archiveBytes == null) || (archiveBytes.Length <= 0)) {
								return;
							}

							name = "temp.uncompressed";
						}
						else {
							name = yf(this.o);
							// The match is ordinal and case-sensitive: a yf result of "data.csv.Z"
							// becomes "data.csv", while "data.z" becomes "data.z.uncompressed".
							if (name.EndsWith(".Z", System.StringComparison.Ordinal)) {
								name = StringUtil.i(name, 0, name.LastIndexOf(".Z", System.StringComparison.Ordinal));
							}
							else {
								name += ".uncompressed";
							}
						}

						outputFileName = name;
						entryPath = name;
						prepared = true;
						return;
					}

					OpenDecoder();
					if (TryOpen()) {
						decoder.d(jhg);
						decoder.r();
						fileComment = decoder.w();
						outputFileName = decoder.O();
						if (StringUtil.eU(outputFileName) && suggestCompressedName) {
							outputFileName = SuggestName();
						}

						entryPath = BuildEntryPath();
						entrySize = decoder.l();
					}

					// Set even when TryOpen fails, so later Prepare calls do not retry the header
					// while prepared stays true.
					prepared = true;
				}
			}
			catch (System.IO.IOException ex) {
				try {
					if (decoder != null) {
						decoder.kYS();
					}
				}
				catch (System.IO.IOException) {
				}
				decoder = null;
				throw new EdiException(ex);
			}
		}
		private string SuggestName() {
			// Precedence is entryPath, then o without a trailing ".gz" in any case (only when o is
			// longer than 4 characters), then o plus ".zipped"; "logs.GZ" gives "logs".
			string name = this.o + ".zipped";
			if (!entryPath.Equals("")) {
				name = entryPath;
			}
			else if (this.o.Length > 4) {
				var lower = this.o.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (lower.EndsWith(".gz", System.StringComparison.Ordinal)) {
					name = StringUtil.i(this.o, 0, this.o.Length - 3);
				}
			}

			var result = yf(name);
			return result;
		}
		private string BuildEntryPath() {
			// Precedence is outputFileName, then o without ".gz" plus ".n" for entry n above 0,
			// then a numbered ".unzipped" name; "report.gz" at entry 2 gives "report.2", and
			// "a.gz", too short to strip, gives "a.gz.0.unzipped".
			string path = this.o + "." + entryIndex + ".unzipped";
			if (!outputFileName.Equals("")) {
				path = outputFileName;
			}
			else if (this.o.Length > 4) {
				var lower = this.o.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (lower.EndsWith(".gz", System.StringComparison.Ordinal)) {
					path = StringUtil.i(this.o, 0, this.o.Length - 3) + ((entryIndex > 0) ? ("." + entryIndex) : "");
				}
			}

			path = yf(path);
			var result = path;
			return result;
		}
		private void DecompressLzw() {
			if (u()) {
				O(125, "Component is busy.");
			}

			if ((jhl == null) && this.o.Equals("") && ((archiveBytes == null) || (archiveBytes.Length <= 0))) {
				O(119, "A valid archive filename must be specified.");
			}

			if (jhf != 1) {
				Prepare();
			}

			ChannelStream input = null;
			ChannelStream output = null;
			var closeInput = true;
			try {
				if (jhl != null) {
					input = jhl;
					// A caller-supplied stream is closed afterwards only when l is true; streams
					// opened here are always closed.
					closeInput = l;
				}
				else if (!this.o.Equals("")) {
					input = new FileByteReader(this.o);
				}
				else {
					input = new ByteArrayStream(archiveBytes);
				}

				output = new FileOutputStream(outputFolder + entryPath);
			}
			catch (System.IO.IOException) {
				// A failure to open either the input or the output is reported with code 119 as a
				// missing archive.
				throw new EdiException(119, "Archive file " + o + " was not found.");
			}

			try {
				try {
					base.m = input.kYo();
				}
				catch (System.Exception) {
					base.m = 0L;
				}

				LzwDecoder.Decode(input, output, this.L, base.m);
			}
			catch (System.IO.IOException ex) {
				throw new EdiException(ex);
			}
			finally {
				try {
					if (closeInput && (input != null)) {
						input.kYS();
					}

					if (output != null) {
						output.kYS();
					}
				}
				catch (System.IO.IOException) {
				}
			}
		}
		protected internal override void ReleaseStream() {
			if (decoder != null) {
				try {
					decoder.kYS();
				}
				catch (System.Exception ex) {
					throw new EdiException(ex);
				}
				finally {
					decoder = null;
				}
			}
		}
	}
}
