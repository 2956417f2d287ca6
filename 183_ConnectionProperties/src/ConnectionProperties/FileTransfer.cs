/*
 * Tracks one transfer between a stream and either a local file or a caller-supplied BodyStream.
 * OpenForWrite or OpenForRead picks the sink or source and notes whether this object opened a file
 * itself. ReadChunk and WriteChunk add to BytesTransferred, which GetProgress turns into a
 * percentage of the total that OpenForRead sets. CloseStreams closes only the streams this object
 * opened unless forced.
 */
using System;
using System.IO;

namespace ConnectionProperties {
#pragma warning disable
		internal sealed class FileTransfer : ProgressTracker {
			internal string Label = "";
			internal string Description = "";
			internal BodyStream OutputStream = null;
			internal bool WritesToFile = false;
			internal BodyStream InputStream = null;
			internal bool ReadsFromFile = false;
			internal long BytesTransferred = (long)0;
			internal string FileName = "";
			internal string ModifiedStamp = "";
			internal int Sequence = 0;
			internal int Capacity = 0;
			internal bool IsActive = false;

			internal FileTransfer(int capacity) {
				Capacity = capacity;
			}

			/// <summary>
			/// A supplied stream is used as is. Without one, a file opens only when folder and
			/// FileName are both non-empty; otherwise OutputStream stays as it was.
			/// </summary>
			public void OpenForWrite(string folder, BodyStream stream, bool overwrite) {
				bool check = stream != null;
				if (!check) {
					bool hasTarget = folder != null && folder.Length > 0 && FileName != null && FileName.Length > 0;
					if (hasTarget) {
						WritesToFile = true;
						// Adds the separator so that, for example, "downloads" and "a.txt" give
						// "downloads/a.txt".
						check = folder.EndsWith("/", StringComparison.Ordinal);
						if (!check) {
							folder += "/";
						}
						// Only checks for an existing file when overwrite is false; when it is
						// true, the file is opened regardless.
						check = !overwrite && new FilePath(folder + FileName).L();
						if (check) {
							throw new PgpException(613, "LocalFile exists and Overwrite is set to False.");
						}
						try {
							OutputStream = (BodyStream)new global::StreamWrapper(new FileOutputSink(folder + FileName));
						} catch (IOException ex) {
							throw new PgpException(ex);
						}
					}
				} else {
					WritesToFile = false;
					OutputStream = stream;
				}
			}

			public void OpenForRead(string path, BodyStream stream, string name) {
				bool check = stream != null;
				if (!check) {
					bool hasPath = path != null && path.Length > 0;
					if (hasPath) {
						ReadsFromFile = true;
						InputStream = (BodyStream)new StreamWrapper(new FileByteSource(path));
						FileInfo info = new FileInfo(path);
						FileName = info.Name;
						ModifiedStamp = DateFormatter.O(info.LastWriteTime, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
					}
				} else {
					ReadsFromFile = false;
					InputStream = stream;
					// A supplied stream without a name gets "unnamedfile".
					string fileName = name != null && name.Length > 0 ? name : "unnamedfile";
					FileName = fileName;
				}
				// The total for progress is only set when some input stream exists.
				check = InputStream != null;
				if (check) {
					SetTotal(InputStream.Ymn());
				}
			}

			/// <summary>
			/// Counts the bytes even when there is no OutputStream to write them to.
			/// </summary>
			public void WriteChunk(byte[] data) {
				bool hasData = data != null && data.Length > 0;
				if (hasData) {
					BytesTransferred += data.Length;
					hasData = OutputStream != null;
					if (hasData) {
						OutputStream.Vm(data);
					}
				}
			}

			/// <summary>
			/// No null check, so OpenForRead must have set InputStream first.
			/// </summary>
			public int ReadChunk(byte[] data) {
				int read = InputStream.Bz(data);
				if (read > 0) {
					BytesTransferred += read;
				}
				return read;
			}

			public void CloseStreams(bool force) {
				// A stream the caller supplied is closed only when force is true.
				bool skip = OutputStream == null || !WritesToFile && !force;
				if (!skip) {
					OutputStream.Yml();
				}
				skip = InputStream == null || !ReadsFromFile && !force;
				if (!skip) {
					InputStream.Yml();
				}
			}

			/// <summary>
			/// Only IOException is swallowed; other exceptions still propagate.
			/// </summary>
			public void CloseQuietly(bool force) {
				try {
					CloseStreams(force);
				} catch (IOException) {
				}
			}

			public int GetProgress() {
				int percent = GetPercent(BytesTransferred);
				return percent;
			}
		}
	}
