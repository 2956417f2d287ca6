/*
 * Decompresses one input, read from the stream c, a file named jid or a non-empty inputBuffer, as
 * gzip through GzipDecompressor or, when compression mode is 1, as LZW through LzwDecoder. Prepare
 * reads the gzip header and derives the names. Run then writes or drains one member and advances
 * entryIndex. ResetArchive and DisposeCompressor close the shared decompressor. OpenDecompressor
 * builds that decompressor only once, so later calls continue from its current position in the
 * input.
 */
using System;
using System.Globalization;
using System.IO;

namespace DataProvider
{
	internal sealed class CompressionComponent : ArchiveComponentCore, IArchiveSink
	{
		private GzipDecompressor decompressor = null;
		/// <summary>
		/// Index of the current gzip member; reset to 0 when a new decompressor is opened and
		/// raised by Run after each finished member, feeding the numbered default name in
		/// BuildDecompressedName.
		/// </summary>
		private int entryIndex = 0;
		private bool prepared = false;
		protected internal string folderPrefix = "";
		private int compressionMode = 0;
		private string fileComment = "";
		private string outputPath = "";
		private string entryName = "";
		private long entrySize = 0L;
		private StreamWrapper sourceStream = null;
		private bool suggestCompressedName = false;
		private byte[] inputBuffer = null;
		private byte[] key = ByteConstants.DefaultKey;
		public CompressionComponent(object z, object aa) : base(aa)
		{
			bool ab = z is ArchiveProgress;
			if (!ab)
			{
				return;
			}
			Q = (ArchiveProgress)z;
		}
		/// <summary>
		/// When aa is 0 the caller's array is passed on uncopied, so only its first ab bytes count;
		/// otherwise the ab bytes starting at aa are first copied into a new array.
		/// </summary>
		public void WriteBlock(byte[] z, int aa, int ab)
		{
			byte[] ac = z;
			if (aa != 0)
			{
				ac = new byte[ab];
				Array.Copy(z, aa, ac, 0, ab);
			}
			x(ac, ab, jid, O);
		}
		public void SetOutputPath(string z)
		{
			bool aa = !base.q();
			if (!aa)
			{
				o(125, "Component is busy.");
			}
			outputPath = base.o(z);
		}
		public string GetEntryName()
		{
			string z = entryName;
			return z;
		}
		public void SetEntryName(string z)
		{
			bool aa = !(base.u == 2);
			if (!aa)
			{
				o(125, "Component is busy.");
			}
			entryName = B(z);
		}
		/// <summary>
		/// Once prepared, the length comes from the decompressor; before that it is the size of a
		/// file named by the entry name, or -1 when z.H() is false.
		/// </summary>
		public long GetUncompressedLength()
		{
			FileHandle z;
			long aa;
			bool ab = !prepared;
			if (!ab)
			{
				aa = decompressor.n();
			}
			else
			{
				z = new FileHandle(GetEntryName());
				ab = !z.H();
				if (!ab)
				{
					aa = z.s();
				}
				else
				{
					aa = -1L;
				}
			}
			return aa;
		}
		public void SetCompressionMode(int z)
		{
			bool aa = z == 0 || z == 1;
			if (aa)
			{
				compressionMode = z;
			}
		}
		/// <summary>
		/// Does nothing if a decompressor already exists. Otherwise it takes the first source
		/// available in this order: the stream c, a file named jid, then a non-empty inputBuffer;
		/// with none, decompressor stays null.
		/// </summary>
		private void OpenDecompressor()
		{
			bool ab = decompressor != null;
			if (!ab)
			{
				try
				{
					ab = c != null;
					if (ab)
					{
						decompressor = new GzipDecompressor(c);
						decompressor.r(y);
					}
					else if (jid.Length > 0)
					{
						decompressor = new GzipDecompressor(new FileReadStream(jid));
					}
					else
					{
						ab = inputBuffer != null && inputBuffer.Length > 0;
						if (ab)
						{
							decompressor = new GzipDecompressor(new BufferStream(inputBuffer));
						}
					}
				}
				catch (IOException ex)
				{
					try
					{
						ab = decompressor != null;
						if (ab)
						{
							decompressor.CloseStream();
						}
					}
					catch (IOException)
					{
					}
					throw new ArchiveException(ex);
				}
				entryIndex = 0;
				prepared = false;
			}
		}
		/// <summary>
		/// Opening errors are swallowed here; the result is true only when a decompressor exists,
		/// its q() is false and its j() returns true.
		/// </summary>
		public bool TryOpenCompressor()
		{
			try
			{
				OpenDecompressor();
			}
			catch (ArchiveException)
			{
			}
			bool aa = (decompressor != null && !((CompressedWriterBase)decompressor).q()) ? decompressor.j() : false;
			return aa;
		}
		/// <summary>
		/// A bare key reads the option back as text, and a key with a value sets it and returns an
		/// empty string. FileDecompressedSize is read-only: with a value it falls through to the
		/// base class.
		/// </summary>
		protected internal override string ResolveOption(ConfigEntry z)
		{
			string aa = "";
			if (z.KeyIs("writetoprogressevent"))
			{
				if (z.IsBareKey())
				{
					aa = string.Concat(bq());
				}
				else
				{
					m(z.GetBoolean());
				}
			}
			else if (z.KeyIs("FileComment"))
			{
				if (z.IsBareKey())
				{
					aa = fileComment;
				}
				else
				{
					fileComment = z.GetRawValue();
				}
			}
			else if (z.KeyIs("FileDecompressedSize") && z.IsBareKey())
			{
				aa = string.Concat(GetUncompressedLength());
			}
			else if (z.KeyIs("SuggestCompressedName"))
			{
				if (z.IsBareKey())
				{
					aa = string.Concat(suggestCompressedName);
				}
				else
				{
					suggestCompressedName = z.GetBoolean();
				}
			}
			else
			{
				aa = base.ResolveOption(z);
			}
			return aa;
		}
		/// <summary>
		/// The reference is cleared in finally, so even a failed close leaves the next
		/// OpenDecompressor to build a new decompressor.
		/// </summary>
		public override void ResetArchive(string z)
		{
			base.ResetArchive(z);
			inputBuffer = null;
			bool aa = decompressor != null;
			if (!aa)
			{
				return;
			}
			try
			{
				decompressor.CloseStream();
			}
			catch (IOException ex)
			{
				throw new ArchiveException(ex);
			}
			finally
			{
				decompressor = null;
			}
		}
		/// <summary>
		/// The slash test uses the argument as given, not the value from B: "out" becomes B("out")
		/// followed by jia, "out/" gets nothing appended, and an empty argument leaves no prefix.
		/// </summary>
		public void SetFolderPrefix(string z)
		{
			folderPrefix = B(z);
			bool aa = z.Equals("");
			if (aa)
			{
				return;
			}
			aa = IsDirectoryPath(z);
			if (!aa)
			{
				folderPrefix = string.Concat(folderPrefix, jia);
			}
		}
		protected internal bool IsDirectoryPath(string z)
		{
			char aa;
			bool ab;
			bool ac = !(z.Length == 0);
			if (!ac)
			{
				ab = false;
			}
			else
			{
				aa = z[z.Length - 1];
				ab = aa == '/' || aa == '\\';
			}
			return ab;
		}
		/// <summary>
		/// Mode 1 returns right after DecompressLzw, before the try whose finally sets u back to 0.
		/// </summary>
		public void Run()
		{
			bool[] z;
			string aa;
			jhu = false;
			bool ae = !base.q();
			if (!ae)
			{
				o(125, "Component is busy.");
			}
			ae = c != null || !jid.Equals("") || inputBuffer != null && inputBuffer.Length > 0;
			if (!ae)
			{
				o(119, "A valid archive stream or filename must be specified.");
			}
			ae = !(compressionMode == 1);
			if (!ae)
			{
				DecompressLzw();
				return;
			}
			try
			{
				try
				{
					O = 0L;
					jic = new FileHandle(jid).s();
					OpenDecompressor();
					Prepare();
					base.u = 3;
					z = new bool[1];
					// A fills z[0]; when it is true the member is read through and discarded
					// instead of written.
					A(entryIndex, z);
					ae = !z[0];
					if (!ae)
					{
						DrainStream(decompressor, 0);
					}
					else
					{
						ae = folderPrefix.Equals("");
						if (!ae)
						{
							new FileHandle(folderPrefix).rj();
						}
						aa = folderPrefix.Length > 0 ? string.Concat(folderPrefix, entryName) : entryName;
						// When j returns false, the rest of the member is still drained so the
						// decompressor ends at that member's end.
						ae = j(aa, outputPath, decompressor, decompressor.g(), 0, false, null);
						if (!ae)
						{
							DrainStream(decompressor, 0);
						}
					}
					ae = jhu;
					if (!ae)
					{
						decompressor.bXu();
						decompressor.s();
						int ag;
						entryIndex = (ag = entryIndex) + 1;
						K(ag);
						cO(0);
					}
					base.u = 1;
					prepared = false;
				}
				catch (Exception ex)
				{
					try
					{
						ae = decompressor != null;
						if (ae)
						{
							decompressor.CloseStream();
						}
					}
					catch (Exception)
					{
					}
					q(ex);
				}
			}
			finally
			{
				base.u = 0;
			}
		}
		/// <summary>
		/// Reads chunks of jhz bytes until the stream is exhausted or jhu is set, updating O after
		/// each chunk; z must be a GzipDecompressor because of the cast.
		/// </summary>
		private void DrainStream(StreamWrapper z, int aa)
		{
			byte[] ab = new byte[jhz];
			int ac;
			while ((ac = z.ReadInto(ab, 0, ab.Length)) > 0 && !jhu)
			{
				O = ((GzipDecompressor)z).bhi();
				cO(0);
			}
		}
		public void Prepare()
		{
			string z;
			bool ac = !base.q();
			if (!ac)
			{
				o(125, "Component is busy.");
			}
			ac = c != null || !jid.Equals("") || inputBuffer != null && inputBuffer.Length > 0;
			if (!ac)
			{
				o(119, "A valid archive filename must be specified.");
			}
			try
			{
				ac = prepared;
				if (ac)
				{
					return;
				}
				// LZW reads no header; names come from qc(jid): "data.Z" gives "data", "data.bin"
				// gives "data.bin.uncompressed", buffer input gives "temp.uncompressed". With only
				// the stream c, it returns without setting prepared.
				ac = compressionMode == 1;
				if (ac)
				{
					z = "";
					ac = jid.Equals("");
					if (!ac)
					{
						z = qc(jid);
						ac = z.EndsWith(".Z", StringComparison.Ordinal);
						if (!ac)
						{
							z = string.Concat(z, ".uncompressed");
						}
						else
						{
							z = StringHelper.yN(z, 0, z.LastIndexOf(".Z", StringComparison.Ordinal));
						}
					}
					else
					{
						ac = inputBuffer != null && inputBuffer.Length > 0;
						if (!ac)
						{
							return;
						}
						z = "temp.uncompressed";
					}
					outputPath = z;
					entryName = z;
					prepared = true;
					return;
				}
				OpenDecompressor();
				ac = TryOpenCompressor();
				if (ac)
				{
					decompressor.W(base.t);
					decompressor.m();
					fileComment = decompressor.q();
					outputPath = decompressor.l();
					ac = StringHelper.yC(outputPath) && suggestCompressedName;
					if (ac)
					{
						outputPath = BuildCompressedName();
					}
					entryName = BuildDecompressedName();
					entrySize = decompressor.g();
				}
				prepared = true;
			}
			catch (IOException ex)
			{
				try
				{
					ac = decompressor != null;
					if (ac)
					{
						decompressor.CloseStream();
					}
				}
				catch (IOException)
				{
				}
				decompressor = null;
				throw new ArchiveException(ex);
			}
		}
		private string BuildCompressedName()
		{
			string z = jid + ".zipped";
			string aa;
			string ab;
			bool ac = kknIsEmpty();
			if (!ac)
			{
				z = entryName;
			}
			else if (jid.Length > 4)
			{
				aa = jid.ToLower(CultureInfo.InvariantCulture);
				ac = aa.EndsWith(".gz", StringComparison.Ordinal);
				if (ac)
				{
					z = StringHelper.yN(jid, 0, jid.Length - 3);
				}
			}
			ab = qc(z);
			return ab;
		}
		private bool kknIsEmpty()
		{
			return entryName.Equals("");
		}
		/// <summary>
		/// A non-empty outputPath wins. Otherwise "logs.gz" gives "logs" for member 0 and "logs.2"
		/// for member 2, while "a.gz", only four characters, keeps the default "a.gz.0.unzipped".
		/// </summary>
		private string BuildDecompressedName()
		{
			string z = jid + "." + entryIndex + ".unzipped";
			string aa;
			string ab;
			bool ac = outputPath.Equals("");
			if (!ac)
			{
				z = outputPath;
			}
			else if (jid.Length > 4)
			{
				aa = jid.ToLower(CultureInfo.InvariantCulture);
				ac = aa.EndsWith(".gz", StringComparison.Ordinal);
				if (ac)
				{
					z = StringHelper.yN(jid, 0, jid.Length - 3) + (entryIndex > 0 ? "." + entryIndex : "");
				}
			}
			z = qc(z);
			ab = z;
			return ab;
		}
		private void DecompressLzw()
		{
			StreamWrapper z;
			StreamWrapper aa;
			bool ac;
			bool ab = !base.q();
			if (!ab)
			{
				o(125, "Component is busy.");
			}
			ab = c != null || !jid.Equals("") || inputBuffer != null && inputBuffer.Length > 0;
			if (!ab)
			{
				o(119, "A valid archive filename must be specified.");
			}
			ab = base.u == 1;
			if (!ab)
			{
				Prepare();
			}
			z = null;
			aa = null;
			ac = true;
			try
			{
				ab = c != null;
				if (ab)
				{
					z = c;
					// ac decides whether the input is closed at the end; for the stream c it takes
					// y, while inputs opened here are always closed.
					ac = y;
				}
				else if (!jid.Equals(""))
				{
					z = new FileReadStream(jid);
				}
				else
				{
					z = new BufferStream(inputBuffer);
				}
				aa = new FileWriteStream(folderPrefix + entryName);
			}
			catch (IOException)
			{
				// Any IOException here, including one from creating the output file, is reported
				// as the archive not being found.
				throw new ArchiveException(119, "Archive file " + jid + " was not found.");
			}
			try
			{
				try
				{
					try
					{
						jic = z.RemainingLength();
					}
					catch (Exception)
					{
						jic = 0L;
					}
					LzwDecoder.Decode(z, aa, Q, jic);
				}
				catch (IOException ex)
				{
					throw new ArchiveException(ex);
				}
			}
			finally
			{
				try
				{
					ab = ac && z != null;
					if (ab)
					{
						z.CloseStream();
					}
					ab = aa != null;
					if (ab)
					{
						aa.CloseStream();
					}
				}
				catch (IOException)
				{
				}
			}
		}
		protected internal override void DisposeCompressor()
		{
			bool aa = decompressor != null;
			if (!aa)
			{
				return;
			}
			try
			{
				decompressor.CloseStream();
			}
			catch (Exception z)
			{
				throw new ArchiveException(z);
			}
			finally
			{
				decompressor = null;
			}
		}
	}
}
