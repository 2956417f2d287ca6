/*
 * Compresses one input, either an in-memory stream or the file named by fileName, through
 * Encoder2, or adds that input as an entry to an archive held by an ArchiveWorker. CreateArchive
 * runs OpenArchive and then WriteEntry, and the two share the worker, archiveOpen and entryIndex.
 * ReleaseWorker and EnsureWorker drop and rebuild the worker whenever the archive stream or label
 * changes. ProcessMessage reads or sets two named options and hands every other option to the base
 * class.
 */
using System;
using System.Globalization;
using System.IO;
namespace Archiving {
	sealed internal class ArchiveWriter: ComponentBase, IArchiveCallback {
	// fields
		int entryIndex = 0;
		/// <summary>
		/// Set once worker.n() succeeds and cleared at the end of every WriteEntry, so each
		/// CreateArchive calls worker.n() again.
		/// </summary>
		bool archiveOpen = false;
		/// <summary>
		/// When true, BuildEntryName adds no index prefix, and F receives true for every entry
		/// after the first.
		/// </summary>
		bool mergeExtractedData = false;
		string fileName = "", baseDirectory = "";
		DataStream inputStream = null;
		ArchiveWorker worker = null;
		byte[] inputBytes = ByteConstants.d;
		int blockSize = 0;

	// constructors
		public ArchiveWriter(object listener, object owner): base(owner) {
		// check parameters
				if (listener is ProgressListener) jjx = (ProgressListener)listener;
		// the end
			}

	// methods
		public void SetBlockSize(int size) {
			blockSize = size;
		}

		public int GetBlockSize() {
			int result = blockSize;

			return result;
		}

		override protected internal string ProcessMessage(SettingsReader item) {
			string result;
				if (item.dCh(@"writetoprogressevent")) {
					// When item.dlz() is true the current value is returned as text; otherwise the
					// value is set from item.dSi() and an empty string is returned.
					if (item.dlz()) result = "" + Fe();
					else {
						L(item.dSi());
						result = "";
					}
				}
				else if (item.dCh(@"MergeExtractedData")) {
					if (item.dlz()) result = "" + mergeExtractedData;
					else {
						mergeExtractedData = item.dSi();
						result = "";
					}
				}
				else result = base.ProcessMessage(item);

			return result;
		}

		public string GetFileName() {
			string result = fileName;

			return result;
		}

		public void SetFileName(string name) {
		// check parameters
				if (jjq == 2) xS(125, "Component is busy.");
				fileName = K(name);
		// the end
			}

		public void SetInputStream(DataStream stream) {
			inputStream = stream;
		}

		public override void SetLabel(string label) {
			base.SetLabel(label);
			// The worker is dropped so the next operation builds a new one.
			ReleaseWorker();
		}

		public void SetInputBytes(byte[] bytes) {
				if (j()) xS(125, "Component is busy.");
			// the preparations
					K();
						// The bytes become the input stream, so CompressData and CheckTarget no
						// longer use fileName as the source.
						DataStream stream = new MemoryByteStream(bytes);
					inputBytes = bytes;
					SetInputStream(stream);
			}

		public byte[] GetInputBytes() {
			byte[] result;
				// Callers get ByteConstants.d instead of null.
				if (inputBytes == null) result = ByteConstants.d;
				else result = inputBytes;

			return result;
		}

		public override void SetArchiveStream(DataStream stream) {
			jju = stream;
			// The worker is dropped so EnsureWorker wraps the new stream on the next call.
			ReleaseWorker();
		}

		public override void SetOutputStream(DataStream stream) {
			k = stream;
		}

		public string GetBaseDirectory() {
			string result = baseDirectory;

			return result;
		}

		public void SetBaseDirectory(string directory) {
				baseDirectory = K(directory);
				// The separator test uses the raw argument: "data" gets ComponentBase.jjy
				// appended, while "data/" and "" are kept as they are.
				if (!("".Equals(directory) || EndsWithSeparator(directory))) baseDirectory += ComponentBase.jjy;
			}

		public void Compress() {
		// is component still busy
				if (j()) xS(125, "Component is busy.");
			f = false;
			try {
				// Passing append as false lets CheckTarget call SB on jkd before writing.
				CompressData(false);
			}
			catch (Exception e) {
				throw new ProtocolException(e);
			}
		}

		public void CreateArchive() {
		// is component still busy
				if (j()) xS(125, "Component is busy.");
			f = false;
			OpenArchive();
			WriteEntry();
			jjq = 0;
		}

		public void Reset() {
			SetLabel("");
			j(false);
			L(false);
			SetBaseDirectory("");
			X("");
			f = false;
			archiveOpen = false;
			entryIndex = 0;
			inputStream = null;
			fileName = "";
			inputBytes = ByteConstants.d;
		}
		override protected internal void ReleaseWorker() {
				if (worker != null) {
				try {
					try {
						// The worker is cleared in the finally block even when ddm throws, so a
						// failed close leaves no stale worker behind.
						worker.ddm();
					}
					catch (Exception e) {
						throw new ProtocolException(e);
					}
				}
				finally {
					worker = null;
				}
			}
		}
		public void OpenArchive() {
			if (j()) xS(125, "Component is busy.");
			// Either an archive stream (jju) or a non-empty name in jkd is required.
			if (jju == null && jkd.Equals("")) xS(119, "A valid archive filename must be specified.");

			if (!archiveOpen) {
				try {
					EnsureWorker();

					try {
						worker.n();
					}
					catch (Exception e) {
						throw new ProtocolException(e);
					}
					archiveOpen = true;
				}
				catch (ProtocolException error) {
					if (worker != null) {
						// Only a worker built from the file in jkd is closed. A caller-supplied
						// stream is left open, but the reference is dropped in both cases before
						// the error is rethrown.
						if (jju == null)
						try {
							worker.ddm();
						}
						catch (Exception e) {
							throw new ProtocolException(e);
						}
						worker = null;
					}

					throw error;
				}
			}
		}

		public void ReportProgress(byte[] buffer, int offset, int count) {
			// The encoder calls this back only when R was true at construction, passing the
			// running totals jkd and jkb.
			U(buffer, count, jkd, jkb);
		}
		void CompressData(bool append) {
			jkb = 0L;
			DataStream input = inputStream, output = k;
			long length = 0L;
				if (input != null) length = input.dmv();
			Encoder2 encoder = null;
			try {
			bool[] succeeded = new bool[1];
					// If xN sets succeeded[0], the method returns without compressing, and the
					// finally block still sets jjq back to 1.
					xN(0, succeeded);
				if (succeeded[0]) return;
					CheckTarget(append);
				if (input == null) {
					input = new FileReader(fileName);
						// Without an input stream, fileName is opened, and its length comes from
						// FilePath.I() rather than from the stream.
						length = new FilePath(fileName).I();
				}
				jkc = length;
				jjq = 2;
				// With no output stream set and jkd empty, output stays null.
				if (output == null) output = jkd.Equals("") ? null : new FileWriter(jkd, append);
				encoder = new Encoder2(output, R ? this : null, length, blockSize);
					int count;
					byte[] data = new byte[ComponentBase.d];
				// Reads ComponentBase.d-sized chunks until kQ returns 0 or f becomes true;
				// Compress clears f beforehand.
				while ((count = input.kQ(data, 0, ComponentBase.d)) > 0 && !f) {
						jkb += count;
					// When R is false the encoder has no callback, so progress is reported here
					// once per chunk.
					if (!R) U(null, 0, jkd, jkb);
					encoder.G(data, 0, count);
					ddC(0);
				}
					input.ddm();
					encoder.dTF();
					// The output is closed when this method opened it (k is null) or when p is
					// set.
					if (this.k == null || p) if (output != null) output.ddm();
				if (f && b) {
					new FilePath(jkd).e();
					f = false;
				}
				H(0);
				ddC(0);
			}
			catch (Exception e) {
					// Errors during cleanup are swallowed so that P receives the original
					// exception.
					try {
						if (input != null) input.ddm();
						if (output != null) output.ddm();
						if (encoder != null) encoder.dTF();
				} catch (Exception) {}
				P(e);
			}
			finally {
				jjq = 1;
			}
		}

		void WriteEntry() {
			if (jju == null && jkd.Equals("")) xS(119, "A valid archive stream or filename must be specified.");
		// keep track of the original filename because we'll be changing it later,
		//   and we don't want to remember our changes for all future calls
				string originalName = fileName;
			// fileName is swapped for the entry name during the operation and restored in the
			// finally block.
			string entryName = BuildEntryName();
			fileName = entryName;
		// the operation
			try {
				jkb = 0L;
				EnsureWorker();
				jkc = worker.c();
				jjq = 3;
				bool[] succeeded = new bool[1];
						string currentName = fileName;
						xN(entryIndex, succeeded);

						// mangle the filename if necessary
							if (!ByteConverter.av(fileName, currentName)) entryName = BuildEntryName();

				if (succeeded[0]) FlushEntries();
				else {
						long nanostamp = TimeConverter.O(System.DateTime.Now.Ticks);

						// add the file to the archive
							if (!F(entryName, entryName, worker, nanostamp, 0, entryIndex != 0 && mergeExtractedData, null)) FlushEntries();
					}

				if (!f && !succeeded[0]) {
					H(entryIndex);
					ddC(0);
				}
				// Only reached without an exception, so a failed entry does not advance the index.
				entryIndex++;
			}
			catch (Exception e) {
				try {
					if (worker != null) worker.ddm();
					worker = null;
				} catch (Exception) {}
				P(e);
			}
			finally {
				fileName = originalName;
				jjq = 1;
				archiveOpen = false;
			}
		}

		bool EndsWithSeparator(string path) {
			bool result;
				// An empty path counts as having no separator; both '/' and '\' count as
				// separators.
				switch (path.Length) {
					case 0:
						result = false;
						break;
					default:
						char last = path[path.Length - 1];
						result = last == '/' || last == '\\';
						break;
				}

			return result;
		}

		void CheckTarget(bool append) {
		// check parameters
				if (!jkd.Equals("")) {
				if (!append) {
					string[] names = new string[1];
						names[0] = jkd;
							bool renamed = SB(names, 0, false);
						jkd = names[0];
				}
				// When an input stream is set, the source name is "" and is compared with the Ne()
				// of jkd.
				string file_name = new FilePath(jkd).Ne(),
						right_name = (inputStream == null ? new FilePath(fileName).Ne() : "");
				if (file_name.Equals(right_name)) xS(112, "File cannot be compressed to itself.");
			}
			// the end
		}

		void FlushEntries() {
				// Calls dmz() repeatedly until it returns -1.
				if (worker != null) while (worker.dmz() != -1) ;
			}

		void EnsureWorker() {
				if (worker == null) {
				try {
						// An archive stream takes precedence over the name in jkd. If neither is
						// set, worker stays null.
						if (jju != null) {
						worker = new ArchiveWorker(jju, blockSize);
						worker.duh(i);
					}
					else if (jkd.Length > 0) {
						FilePath archivePath = new FilePath(jkd);
						worker = new ArchiveWorker(new FileReader(jkd), blockSize);
					}
				} catch (IOException e) {
					// clean up streams (all but the locally created one) in case of an exception
					try {
						// The partly built worker is closed, and the IOException is wrapped in a
						// ProtocolException.
						if (worker != null) worker.ddm();
					} catch (Exception) {}
					throw new ProtocolException(e);
				}
				// These two are reset only when a new worker is created, not on every call.
				entryIndex = 0;
				archiveOpen = false;
			}
		}

		string BuildEntryName() {
			string result;
				// This branch covers an empty base directory with a non-empty fileName, where the
				// entry name is fileName unchanged.
				if (baseDirectory.Length == 0 && fileName.Length == 0) result = "";
				else {
					string entryName = "";
						if (baseDirectory.Length > 0) {
						M(baseDirectory);
						entryName = baseDirectory;
					}
					string basename = w(fileName);
					if (baseDirectory.Length == 0 && fileName.Length > 0) entryName += fileName;
					else{
							bool useFileName = (basename.Length == 0 && fileName.Length > 0);
							string file_name = D(useFileName ? fileName : jkd);
							// A trailing ".bz2" is removed in any letter case, so "logs.BZ2"
							// becomes "logs".
							if (file_name.ToLower(CultureInfo.InvariantCulture).EndsWith(@".bz2", StringComparison.Ordinal)) file_name = ByteConverter.Nd(file_name, 0, file_name.Length - 4);
						// For example, with entryIndex 1, a name taken from jkd and no merging,
						// "logs" becomes "1_logs" after the base directory.
						if (entryIndex > 0 && !useFileName && !mergeExtractedData) entryName += entryIndex + @"_";
						entryName += file_name;
					}
					// An empty result falls back to "noname".
					if (entryName.Length == 0) entryName = @"noname";
					result = entryName;
				}

			return result;
		}
	} // end of ArchiveWriter
} // end of namespace
