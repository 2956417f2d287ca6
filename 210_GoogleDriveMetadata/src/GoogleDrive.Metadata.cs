/*
 * Static helpers here pass hashes, hex text and encoded bytes into DataBuffer objects, map
 * algorithm codes to names and re-encode buffers, and an abstract base class handles the shared
 * work of archive operations. The base class holds the option fields its subclasses read. It
 * refuses certain changes while OperationState marks it busy. Execute prepares the archive file
 * and ExtractEntry copies one entry's stream to disk or to progress callbacks. Conflicts, errors
 * and progress go through an optional IProgressListener using one-element arrays it may change, so
 * callers read the array back after each call.
 */
using System;
using System.IO;

namespace GoogleDrive.Metadata
{
	/// <summary>
	/// Static helpers; those taking a DataBuffer hand their result to it rather than returning it,
	/// so the caller controls the buffer and the order of writes.
	/// </summary>
	internal sealed class ArchiveHelpers{
		public static void WriteInt(DataBuffer inst, int value) 
		{
			inst.s(AlgorithmFactory.x(value));
		}
		/// <summary>
		/// Feeds one chunk into an incremental hash. Non-final chunks go through TransformBlock
		/// with the same array and offset as output, so buffer keeps its contents; only the call
		/// with finalBlock true closes the hash and writes its results into block. Any
		/// CryptographicException is rewrapped as CryptoException.
		/// </summary>
		public static void ComputeHashBlock(System.Security.Cryptography.HashAlgorithm hash, byte[] buffer, int size, 
			bool finalBlock, DataBuffer block)
		{
			try 
			{
				if (finalBlock) 
				{
					hash.TransformFinalBlock(buffer, 0, size);
					block.u(AlgorithmFactory.y(hash), AlgorithmFactory.L(hash));
				} 
				else 
				{
					hash.TransformBlock(buffer, 0, size, buffer, 0);
				}
			} 
			catch (System.Security.Cryptography.CryptographicException e) 
			{
				throw new CryptoException(e);
			}
		}
		public static bool PathExists(string path)
		{
			bool flag = new FilePath(path).A();
			return flag;
		}
		/// <summary>
		/// Maps a numeric code to an algorithm name: 0 gives SHA1, 2 gives SHA256, 8 gives MD5SHA1;
		/// any code outside 0..8, including negatives, yields an empty string rather than an error,
		/// so callers must check for it.
		/// </summary>
		public static string HashAlgorithmName(int alg) 
		{
			string alg2;
			switch (alg) 
			{
				case 0:
					alg2 = "SHA1";
					break;
				case 1:
					alg2 = "SHA224";
					break;
				case 2:
					alg2 = "SHA256";
					break;
				case 3:
					alg2 = "SHA384";
					break;
				case 4:
					alg2 = "SHA512";
					break;
				case 5:
					alg2 = "RIPEMD160";
					break;
				case 6:
					alg2 = "MD2";
					break;
				case 7:
					alg2 = "MD5";
					break;
				case 8:
					alg2 = "MD5SHA1";
					break;
				default:
					alg2 = "";
					break;
			}
			return alg2;
		}
		public static void WriteDigest(byte[] secretkey, int headerPin, DataBuffer block)
		{
			block.N(KeyDerivation.IR(KeyDerivation.C(8, secretkey, 0, headerPin, true)));
		}
		/// <summary>
		/// Accepts only ASCII letters and digits; accented or other Unicode letters return false,
		/// unlike char.IsLetterOrDigit.
		/// </summary>
		public static bool IsAlphanumeric(char c)
		{
			bool flag1;
			if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')) 
			{
				flag1 = true;
			} 
			else 
			{
				flag1 = false;
			}
			return flag1;
		}
		/// <summary>
		/// An odd-length string is silently ignored and nothing reaches block; an even length,
		/// including empty, is passed on through the KeyDerivation helpers.
		/// </summary>
		public static void WriteHexString(string hex, DataBuffer block)
		{
			if (hex.Length % 2 != 0) 
			{
				return;
			}
			block.s(KeyDerivation.i(8, KeyDerivation.IF(hex)));
		}
		/// <summary>
		/// Requires even length and only 0-9, a-f or A-F, returning at the first bad character. For
		/// example "0a1F" is true, "0a1" is false for its odd length, and the empty string is true
		/// because the loop never runs.
		/// </summary>
		public static bool IsHexString(string instr) 
		{
			bool result;
			if (instr.Length % 2 != 0) 
			{
				result = false;
			} 
			else 
			{
				int count = instr.Length;
				for (int i = 0; i < count; i++) 
				{
					char c = instr[i];
					bool flag;
					if ((c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F') || (c >= '0' && c <= '9')) 
					{
						flag = true;
					} 
					else 
					{
						flag = false;
					}
					if (!flag) 
					{
						result = false;
						return result;
					}
				}
				result = true;
			}
			return result;
		}
		/// <summary>
		/// A CryptographicException from AlgorithmFactory.V becomes CryptoException code 101
		/// carrying only the original message.
		/// </summary>
		public static System.Security.Cryptography.AsymmetricAlgorithm CreateAsymmetricAlgorithm(string path)
		{
			try 
			{
				return AlgorithmFactory.V(path);
			} 
			catch (System.Security.Cryptography.CryptographicException e) 
			{
				throw new CryptoException(101, e.Message);
			}
		}
		public static void WriteEncodedBytes(byte[] stData, int start, int length, DataBuffer block)
		{
			block.s(KeyDerivation.W(8, stData, start, length));
		}
		/// <summary>
		/// Translates a TransformEncoding code into the value given to the Deflater: 1 maps to 1, 2
		/// maps to 8, every other code to -1, which the caller treats as unsupported.
		/// </summary>
		private static int GetDeflateFormat(int cfType) 
		{
			int wbf;
			if (cfType == 1) 
			{
				wbf = 1;
			} 
			else if (cfType == 2) 
			{
				wbf = 8;
			} 
			else 
			{
				wbf = -1;
			}
			return wbf;
		}
		/// <summary>
		/// Encoding 0 passes src.K() and src.p() straight to dst.j and skips the Deflater; 1 and 2
		/// run src through a fresh Deflater set up with the GetDeflateFormat value and put its
		/// output into dst; any other code, such as 3, throws error 500 before a Deflater is
		/// created.
		/// </summary>
		public static void TransformEncoding(CryptoBuffer src, int encoding, CryptoBuffer dst)
		{
			int wbf;
			if (encoding == 0) 
			{
				dst.j(src.K(), src.p());
				return;
			}
			wbf = GetDeflateFormat(encoding);
			if (wbf == -1) 
			{
				throw new CryptoException(500, "Unsupported encoding format.");
			}
			Deflater sd = new Deflater(null, new object());
			sd.L(src.K(), 0, src.p());
			sd.ey(wbf);
			sd.cQ();
			dst.Y(sd.ce());
		}
		public static long GetFileSize(string path)
		{
			FilePath temp = new FilePath(path);
			long size = temp.o();
			return size;
		}
	}
}
namespace GoogleDrive.Metadata
{
	internal abstract class ArchiveOperationBase : ComponentBase{
		protected internal bool IsBusy()
		{
			bool busy = (OperationState == 2 || OperationState == 3);
			return busy;
		}
		protected internal long OriginOffset = 0L;
		/// <summary>
		/// 0 means idle; ResetState returns to 0, and IsBusy treats 2 and 3 as busy.
		/// </summary>
		protected internal int OperationState = 0;
		protected internal string EncodingName = "";
		/// <summary>
		/// Set by Abort and cleared by Execute; ExtractEntry checks it on every chunk it reads.
		/// </summary>
		protected internal bool IsAborted = false;
		protected internal bool DeleteOnAbort = true;
		protected internal bool CloseStreamAfterCompress = true;
		protected internal bool CloseStreamAfterExtract = true;
		protected internal bool WriteToFile = true;
		protected internal bool PreserveModifiedTime = true;
		protected internal IDataSource OutputStream = null;
		protected internal IDataSource InputStream = null;
		protected internal bool ValidateIntegrity = false;
		protected internal string FileHashAlgorithmName = "";
		protected internal bool CheckForFileLocks = false;
		/// <summary>
		/// Optional; when null, progress, conflict, error and confirmation notifications go nowhere
		/// and the in-out arrays keep their initial values.
		/// </summary>
		internal IProgressListener ProgressListener = null;
		protected internal bool ShouldOverwrite = true;
		/// <summary>
		/// When true, ReportFileError starts its continue flag at true, so errors throw only if the
		/// listener clears it.
		/// </summary>
		protected internal bool SuppressErrors = false;
		protected internal bool OverwriteReadOnlyFiles = false;
		protected internal int CompressionLevel = 4;
		protected internal bool Streaming = false;
		protected internal long ProcessedBytes = 0L;
		/// <summary>
		/// Total used for percentages in ReportProgress; zero gives 0 percent and makes
		/// ExtractEntry send one final 100 percent report.
		/// </summary>
		protected internal long TotalBytes = 0L;
		protected internal string ArchiveName = "";
		public ArchiveOperationBase(object notUsed) : base(notUsed)
		{
			ww(0);
		}
		/// <summary>
		/// Builds attributes trusting the caller's isDir without asking the file system.
		/// </summary>
		protected internal int GetFileAttributes(FilePath path, bool isDir) 
		{
			int result = BuildFileAttributes(path, isDir, true);
			return result;
		}
		/// <summary>
		/// Returns an int whose bits match the FileAttributes values: 16 directory, 2 hidden, 1
		/// read-only, 32 archive, 4 system, so SetFileAttributes can cast it back; other attributes
		/// are dropped. A hidden read-only file gives 2 | 1 = 3. When isDirKnown is false, isDir is
		/// replaced by path.V().
		/// </summary>
		protected internal int BuildFileAttributes(FilePath path, bool isDir, bool isDirKnown)
		{
			int retval = 0;
			if (!isDirKnown) 
			{
				isDir = path.V();
			}
			if (isDir) 
			{
				retval |= 16;
			}
			FileAttributes attr = new FileInfo(path.F()).Attributes;
			if ((attr & FileAttributes.Hidden) == FileAttributes.Hidden) 
			{
				retval |= 2;
			}
			if ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) 
			{
				retval |= 1;
			}
			if ((attr & FileAttributes.Archive) == FileAttributes.Archive) 
			{
				retval |= 32;
			}
			if ((attr & FileAttributes.System) == FileAttributes.System) 
			{
				retval |= 4;
			}
			int result = retval;
			return result;
		}
		/// <summary>
		/// Casts attr straight to FileAttributes, so values from BuildFileAttributes round-trip,
		/// and the assignment replaces every existing attribute.
		/// </summary>
		protected internal void SetFileAttributes(FilePath path, int attr) 
		{
			FileInfo file = new FileInfo(path.F());
			file.Attributes = (FileAttributes)attr;
		}
		public string GetHashAlgorithmName() {
			string result = FileHashAlgorithmName;
			return result;
		}
		protected internal void ThrowError(int errorCode, string message) 
		{
			throw new CryptoException(errorCode, message);
		}
		/// <summary>
		/// An existing CryptoException passes through unchanged so its error code survives;
		/// anything else is wrapped.
		/// </summary>
		protected internal void RethrowAsArchiveError(System.Exception e)
		{
			if (e is CryptoException) 
			{
				throw (CryptoException)e;
			}
			throw new CryptoException(e);
		}
		protected internal void ReportError(string message, int code, int fileIndex, string path)
		{
			ReportFileError(message, code, fileIndex, path, false);
		}
		/// <summary>
		/// The one-element array lets the listener decide whether to go on. It starts true when
		/// SuppressErrors is set and otherwise equals fatal; if it is still false after
		/// NotifyError, a CryptoException with the same code and message is thrown. With no
		/// listener and SuppressErrors off, ReportError, which passes false, therefore always
		/// throws.
		/// </summary>
		protected internal void ReportFileError(string message, int code, int fileIndex, string path, bool fatal)
		{
			bool[] flags = new bool[1]{(SuppressErrors) ? true : fatal};
			NotifyError(message, code, fileIndex, path, flags);
			if (flags[0] == false) 
			{
				throw new CryptoException(code, message);
			}
		}
		protected internal abstract void FinalizeOutput();
		/// <summary>
		/// FinalizeOutput runs only when OperationState is nonzero and only IOException is ignored;
		/// any other exception leaves the state unchanged because it escapes before the reset.
		/// </summary>
		protected internal void ResetState()
		{
			if (OperationState != 0) 
			{
				try 
				{
					FinalizeOutput();
				} 
				catch (IOException) 
				{
				}
			}
			OperationState = 0;
		}
		/// <summary>
		/// When disposing and akj is false, FinalizeOutput runs with every exception swallowed, so
		/// disposal still reaches base.Dispose.
		/// </summary>
		public override void Dispose(bool disposing) {
			if (disposing && !akj) 
			{
				try 
				{
					FinalizeOutput();
				} 
				catch (Exception) 
				{
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Clamps to 0..6 without a busy check: 9 becomes 6 and -3 becomes 0.
		/// </summary>
		public virtual void SetCompressionLevel(int level)
		{
			CompressionLevel = level;
			if (CompressionLevel < 0) 
			{
				CompressionLevel = 0;
			}
			if (CompressionLevel > 6) 
			{
				CompressionLevel = 6;
			}
		}
		public void SetSuppressErrors(bool flag)
		{
			SuppressErrors = flag;
		}
		public void SetStreaming(bool flag)
		{
			// Changing streaming mode while busy throws error 125.
			if (IsBusy()) 
			{
				ThrowError(125, "Component is busy.");
			}
			Streaming = flag;
		}
		public bool IsStreaming() {
			bool result = Streaming;
			return result;
		}
		protected internal void SetEncodingName(string enc)
		{
			EncodingName = enc;
		}
		public virtual void SetArchiveName(string path)
		{
			if (IsBusy()) 
			{
				ThrowError(125, "Component is busy.");
			}
			ArchiveName = path;
		}
		public virtual void Abort()
		{
			// Only sets the flag; an ExtractEntry in progress stops writing on its next read, and
			// Execute clears the flag when it starts.
			IsAborted = true;
		}
		/// <summary>
		/// Decides whether path[0] may be written. The name travels in a one-element array so
		/// ResolveConflicts can replace it, and callers must read path[0] back. Returns true when
		/// the first A() check on the original name is false, or when the listener renamed the file
		/// or left the overwrite flag, seeded from ShouldOverwrite, true.
		/// </summary>
		internal bool PrepareOutputFile(string[] path, int fileIndex, bool isDir)
		{
			bool result = false;
			string oldpath = path[0];
			FilePath temp = new FilePath(path[0]);
			if (!temp.A()) 
			{
				result = true;
			} 
			else 
			{
				bool[] flags = new bool[1];
				flags[0] = ShouldOverwrite;
				ResolveConflicts(path, flags);
				result = !oldpath.Equals(path[0]) || flags[0];
			}
			// Checked again on the possibly renamed path. A read-only target loses its ReadOnly
			// attribute only if OverwriteReadOnlyFiles is set; otherwise the result turns false
			// and ReportError may throw code 112.
			temp = new FilePath(path[0]);
			if (temp.A() && result) 
			{
				FileInfo info = new FileInfo(path[0]);
				if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) 
				{
					if (OverwriteReadOnlyFiles) 
					{
						info.Attributes &= ~FileAttributes.ReadOnly;
						temp.N();
					} 
					else 
					{
						result = false;
						ReportError("File " + path[0] + " exists and is readonly.", 112, fileIndex, path[0]);
					}
				}
			}
			// Only for files: an ArchiveFileStream is opened and eB called on it; an IOException
			// is reported with code 112 and makes the result false.
			if (result == true && !isDir) 
			{
				try 
				{
					ArchiveFileStream fos = new ArchiveFileStream(path[0]);
					fos.eB();
				} 
				catch (IOException ioe) 
				{
					ReportError("Unable to write file: " + CryptoException.b(ioe), 112, fileIndex, path[0]);
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Starts an operation: rejects a busy component, resets ProcessedBytes and IsAborted, then
		/// either checks the no-archive case or prepares the archive file.
		/// </summary>
		protected internal virtual bool Execute() 
		{
			if (IsBusy()) 
			{
				ThrowError(125, "Component is busy.");
			}
			ProcessedBytes = 0;
			IsAborted = false;
			if (ArchiveName.Equals(""))
			{
				// Without an archive name there must be an OutputStream or streaming mode, else
				// error 119; when the check passes it returns true without touching the disk.
				if ((OutputStream == null) && !Streaming)
				{
					ThrowError(119, "No output would be produced. Specify an archive or enable streaming.");
				}

				return true;
			}
			try
			{
				string[] arr = new string[1];
				arr[0] = ArchiveName;
				bool flag = PrepareOutputFile(arr, 0, false);
				// PrepareOutputFile may have renamed the archive through the listener, so the new
				// name is kept.
				ArchiveName = arr[0];
				if (flag)
				{
					EnsureDirectory(ArchiveName);
				}

				return flag;
			}
			catch (IOException e)
			{
				// RethrowAsArchiveError throws in every case, so this return is never reached.
				RethrowAsArchiveError(e);
				return false;
			}
		}
		/// <summary>
		/// Creates the parent directory of path when needed; a path with no separator has an empty
		/// directory part and is skipped. Failure to create gives error 113.
		/// </summary>
		protected internal void EnsureDirectory(string path)
		{
			string dir = GetDirectoryPath(path);
			if (dir == null || dir.Length == 0) 
			{
				return;
			}
			FilePath tf = new FilePath(dir);
			if (!tf.A()) 
			{
				bool dc = TryCreateDirectory(dir);
				if (!dc) 
				{
					ThrowError(113, "Failed to create necessary directories.");
				}
			}
		}
		/// <summary>
		/// Any exception becomes false so EnsureDirectory can report it with its own code.
		/// </summary>
		private bool TryCreateDirectory(string path) 
		{
			try 
			{
				string full;
				full= (new FilePath(path)).F();
				Directory.CreateDirectory(Path.GetFullPath(full));
			} 
			catch (Exception) 
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// Copies one entry from stream to path in BufferSize chunks while reporting progress. An
		/// empty path is allowed only in streaming mode, where data goes to the progress callback
		/// and nothing is written; WriteToFile false also skips the file. Returns false when
		/// PrepareOutputFile refuses the target, true once the entry has been processed.
		/// </summary>
		internal bool ExtractEntry(string path, string outputPath, IDataSource stream, long modified, int fileIndex, bool isDir)
		{
			if (path.Equals("") && !Streaming) 
			{
				return false;
			}
			IDataSource outfile = null;
			if (!path.Equals("") && WriteToFile) 
			{
				// Refuses to extract onto the archive itself, comparing the F() forms of both
				// paths.
				if (!ArchiveName.Equals(""))
				{
					if ((new FilePath(path).F()).Equals(new FilePath(ArchiveName).F()))
					{
						throw new IOException("Archive may not be overwritten when decompressing.");
					}
				}

				string[] arr = new string[1];
				arr[0] = path;
				bool bc = PrepareOutputFile(arr, fileIndex, isDir);
				if (!bc) 
				{
					return false;
				}
				// Uses the name the listener may have chosen.
				path = arr[0];
				outfile = new StreamWrapper(new ArchiveFileStream(path, isDir));
			}
			try 
			{
				byte[] buffer = new byte[BufferSize];
				int rc = 0;
				int totalRead = 0;
				int totalBytes = 0;

				if (ValidateIntegrity) 
				{
					// The expected length comes from stream.ev() before any reading so the byte
					// count can be compared afterwards.
					totalBytes = stream.ev();
				}

				while ((rc = stream.n(buffer, 0, buffer.Length)) > 0) 
				{
					// After Abort the loop keeps reading until the stream ends but skips progress
					// and writing for those chunks.
					if (IsAborted) 
					{
						continue;
					}
					// A SizedStream supplies the position through rO() when HasPendingData is
					// false; otherwise chunk sizes are summed.
					if (stream is SizedStream && !HasPendingData()) 
					{
						ProcessedBytes = ((SizedStream)stream).rO();
					} 
					else 
					{
						ProcessedBytes += rc;
					}

					// Only streaming mode hands the data itself to progress; otherwise listeners
					// just get the counter.
					if (Streaming) 
					{
						ReportProgress(buffer, rc, outputPath, ProcessedBytes);
					} 
					else 
					{
						ReportProgress(null, 0, outputPath, ProcessedBytes);
					}
					totalRead += rc;
					if (outfile != null) 
					{
						outfile.k(buffer, 0, rc);
					}
					we(0);
				}

				// With no known total, one 100 percent report marks the entry done.
				if (TotalBytes == 0)
				{
					OnProgress(CipherBase.F, outputPath, 0, 100);        
				}

				// A byte count that differs from the expected length raises error 156 unless the
				// listener sets the flag to continue; aborted extractions skip this check.
				if (ValidateIntegrity && (totalRead != totalBytes) && !IsAborted)
				{
					bool[] local = new bool[1];
					string errMsg = "Unexpected EOF in archive.";
					NotifyError(errMsg, 156, fileIndex, path, local);
					if (local[0] == false)
					{
						ThrowError(156, errMsg);
					}
				}
			} 
			catch (Exception e) 
			{
				// Errors while calling eB on the output are ignored so the original exception is
				// the one rethrown.
				try 
				{
					if (outfile != null) 
					{
						outfile.eB();
					}
				} 
				catch (Exception ioe) 
				{
				}
				RethrowAsArchiveError(e);
			}
			try 
			{
				// SeekableStream and BufferedStream inputs skip eB here. For others, a
				// CryptoException with code 127 is reported as a checksum failure, and only when
				// not aborted, instead of being rethrown; any other code is rethrown.
				if (!((stream is SeekableStream) || (stream is BufferedStream))) 
				{
					stream.eB();
				}
			} 
			catch (CryptoException are) 
			{
				try 
				{
					if (outfile != null) 
					{
						outfile.eB();
					}
				} 
				catch (Exception ioe) 
				{
				}
				if (are.K() == 127) 
				{
					if (!IsAborted) 
					{
						ReportError("The CRC checksum is incorrect.", 127, fileIndex, path);
					}
				} 
				else 
				{
					throw are;
				}
			}
			// For a written file: an aborted entry is deleted when DeleteOnAbort is set, with
			// failures ignored; otherwise the modified time is applied if PreserveModifiedTime is
			// on, and a failure there goes through ReportError with code 128.
			if (!path.Equals("") && WriteToFile) 
			{
				outfile.eB();
				if (IsAborted && DeleteOnAbort)
				{
					try 
					{
						new FilePath(path).N();
					} 
					catch (Exception soe) 
					{
					}
				} 
				else if (PreserveModifiedTime) 
				{
					try 
					{
						bool bFlag = new FilePath(path).D(modified);
						if (!bFlag) 
						{
							ReportError("Unable to set file date.", 128, fileIndex, path);
						}
					} 
					catch (Exception nae) 
					{
						ReportError("Unable to set file date.", 128, fileIndex, path);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Each branch matches a name with setting.g and, when setting.R() is true, returns the
		/// field's current value, booleans as "True" or "False" from bool.ToString; otherwise it
		/// stores the value read from setting and returns an empty string. Names not matched here
		/// go to the base class.
		/// </summary>
		protected internal override string GetSetting(SettingsReader setting)
		{
			string result;
			if (setting.g("encoding"))
			{
				if (setting.R())
				{
					result = EncodingName;
				}
				else
				{
					SetEncodingName(setting.K());
					result = string.Empty;
				}
			}
			else if (setting.g("overwritereadonlyfiles"))
			{
				if (setting.R())
				{
					result = (OverwriteReadOnlyFiles).ToString();
				}
				else
				{
					OverwriteReadOnlyFiles = setting.m();
					result = string.Empty;
				}
			}
			else if (setting.g("DeleteOnAbort"))
			{
				if (setting.R())
				{
					result = (DeleteOnAbort).ToString();
				}
				else
				{
					DeleteOnAbort = setting.m();
					result = string.Empty;
				}
			}
			else if (setting.g("CloseStreamAfterCompress"))
			{
				if (setting.R())
				{
					result = (CloseStreamAfterCompress).ToString();
				}
				else
				{
					CloseStreamAfterCompress = setting.m();
					result = string.Empty;
				}
			}
			else if (setting.g("CloseStreamAfterExtract"))
			{
				if (setting.R())
				{
					result = (CloseStreamAfterExtract).ToString();
				}
				else
				{
					CloseStreamAfterExtract = setting.m();
					result = string.Empty;
				}
			}
			else if (setting.g("WriteToFile"))
			{
				if (setting.R())
				{
					result = (WriteToFile).ToString();
				}
				else
				{
					WriteToFile = setting.m();
					result = string.Empty;
				}
			}
			else if (setting.g("PreserveModifiedTime"))
			{
				if (setting.R())
				{
					result = (PreserveModifiedTime).ToString();
				}
				else
				{
					PreserveModifiedTime = setting.m();
					result = string.Empty;
				}
			}
			else if (setting.g("fileHashAlgorithm"))
			{
				if (setting.R())
				{
					// A null algorithm name is reported as an empty string.
					result = (FileHashAlgorithmName == null ? "" : FileHashAlgorithmName);
				}
				else
				{
					FileHashAlgorithmName = setting.F();
					result = string.Empty;
				}
			}
			else if (setting.g("CheckForFileLocks"))
			{
				if (setting.R())
				{
					result = (CheckForFileLocks).ToString();
				}
				else
				{
					CheckForFileLocks = setting.m();
					result = string.Empty;
				}
			}
			else
			{
				result = base.GetSetting(setting);
			}

			return result;
		}
		/// <summary>
		/// Percent is 100 * send / TotalBytes in integer math, so send 512 of 2048 gives 25, and
		/// TotalBytes 0 gives 0. A partly filled buffer is replaced by a new array of exactly count
		/// bytes filled through ArrayUtil.g; a count of 0 skips that, so a null buffer is never
		/// read.
		/// </summary>
		public void ReportProgress(byte[] buffer, int count, string path, long send)
		{
			long percent = 0;
			if (TotalBytes != 0) 
			{
				percent = 100 * send / TotalBytes;
			}
			if ((count != 0) && (count < buffer.Length)) 
			{
				byte[] temp = new byte[count];
				ArrayUtil.g(buffer, 0, temp, 0, count);
				OnProgress(temp, path, send, (int)percent);
				return;
			}
			OnProgress(buffer, path, send, (int)percent);
		}
		/// <summary>
		/// Forwards to the listener when one is set; subclasses may override.
		/// </summary>
		protected internal virtual void OnProgress(byte[] buffer, string path, long processed, int percentContribution)
		{
			if (ProgressListener != null) 
			{
				ProgressListener.O(buffer, path, processed, percentContribution);
			}
		}
		/// <summary>
		/// The arrays are in-out parameters: with no listener they stay as the caller filled them.
		/// </summary>
		public void ResolveConflicts(string[] file, bool[] flags) 
		{
			if (ProgressListener != null) 
			{
				ProgressListener.ew(file, flags);
			}
		}
		public void NotifyError(string message, int errCode, int fileIndex, string path, bool[] flags) 
		{
			if (ProgressListener != null) 
			{
				ProgressListener.f(message, errCode, fileIndex, path, flags);
			}
		}
		public void ConfirmAction(int fileIndex, bool[] overwrite) 
		{
			if (ProgressListener != null) 
			{
				ProgressListener.ee(fileIndex, overwrite);
			}
		}
		public void NotifyItem(int jobIndex)
		{
			if (ProgressListener != null) 
			{
				ProgressListener.rG(jobIndex);
			}
		}
		/// <summary>
		/// Turns '/' into the platform separator, so "a/b" becomes "a\b" where PathSeparator is a
		/// backslash.
		/// </summary>
		protected internal string ToArchivePath(string path) 
		{
			string result = path.Replace('/', PathSeparator);
			return result;
		}
		/// <summary>
		/// When a colon is present, KeyDerivation.YP gets the text and the index after the last
		/// colon; the platform separator is then turned into '/'.
		/// </summary>
		protected internal string FromArchivePath(string entryName)
		{
			int index = entryName.LastIndexOf(':');
			if (index != -1) 
			{
				entryName = KeyDerivation.YP(entryName, index + 1);
			}
			string result = entryName.Replace(PathSeparator, '/');
			return result;
		}
		/// <summary>
		/// A separator at index 0 passes length 1 to kS; no separator returns ""; a separator after
		/// a colon beyond index 1 passes fsi + 1, so "C:\x" with fsi 2 passes 3; otherwise length
		/// fsi, so "a/b/c" passes 3.
		/// </summary>
		protected internal string GetDirectoryPath(string path)
		{
			int fsi = FindLastSeparator(path);
			string result;
			if (fsi == 0) 
			{
				result = KeyDerivation.kS(path, 0, 1);
				return result;
			}
			if (fsi == -1) 
			{
				result = "";
				return result;
			}
			if (fsi > 1 && path[fsi - 1] == ':') 
			{
				result = KeyDerivation.kS(path, 0, fsi + 1);
				return result;
			}
			result = KeyDerivation.kS(path, 0, fsi);
			return result;
		}
		/// <summary>
		/// With no separator the whole path is the name; otherwise YP gets the index just after the
		/// last separator.
		/// </summary>
		protected internal string GetFileName(string path)
		{
			int fsi = FindLastSeparator(path);
			string result;
			if (fsi == -1) 
			{
				result = path;
			}
			else 
			{
				result = KeyDerivation.YP(path, fsi + 1);
			}
			return result;
		}
		/// <summary>
		/// Both '/' and '\\' count on every platform: "a/b\c" gives 3, and a path with neither
		/// gives -1.
		/// </summary>
		protected internal int FindLastSeparator(string path)
		{
			int bslash = path.LastIndexOf('\\');
			int slash = path.LastIndexOf('/');
			if (bslash > slash) 
			{
				slash = bslash;
			}
			int result = slash;
			return result;
		}
		/// <summary>
		/// Default false, so ExtractEntry takes positions from SizedStream inputs; an override
		/// returning true makes it sum chunk sizes instead.
		/// </summary>
		protected internal virtual bool HasPendingData()
		{
			bool result = false;
			return result;
		}
		/// <summary>
		/// Size of the copy buffer ExtractEntry allocates for each entry.
		/// </summary>
		protected internal static int BufferSize = 4096;
		protected internal static char PathSeparator = FilePath.kk();
		/// <summary>
		/// True when the platform separator is already '/'.
		/// </summary>
		protected internal static bool UsesForwardSlash = ('/' == PathSeparator);
	}
}
