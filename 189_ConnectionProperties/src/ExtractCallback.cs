/*
 * Drives extraction one archive entry at a time. PrepareExtract decides whether an entry gets an
 * output file, WriteChunk receives decoded bytes and checks i() after each one, and FinishItem
 * closes the file, checks the CRC and applies the date. A flag list with one slot per archive
 * entry selects which entries count in ComputeTotalSize and which have their chunks forwarded to
 * archive.WriteData.
 */
using System;
using System.IO;

namespace ConnectionProperties
{
internal sealed class ExtractCallback: ExtractCallbackBase, IKeyStore {
	private ArchiveFile archive = null;

	private ByteArrayMap keys = new ByteArrayMap();
	private ByteStream outputStream = null;
	/// <summary>
	/// One flag per entry, set to false in the constructor; index i matches
	/// archive.GetEntries()[i].
	/// </summary>
	private BoolList flags = new BoolList();
	private FileLocator outputFile = null;

	public ExtractCallback(ArchiveFile file) {
		archive = file;
		for (int i = 0; i < file.GetEntries().Count; i++) {
			flags.o(false);
		}
		return;
	}

	public void MarkAllSkipped() {
		for (int i = 0; i < archive.GetEntries().Count; i++) {
			flags.k(i, true);
		}
		return;
	}

	public void SetSkipped(int index, bool value) {
		flags.k(index, value);
	}

	public bool IsSkipped(int index) {
		bool result = flags.k(index);

		return result;
	}

	/// <summary>
	/// Resets both totals through w and a, then adds entry.u() only for entries whose flag is set.
	/// </summary>
	public void ComputeTotalSize() {
		((ArchiveBase)archive).w(0L);
		archive.a(0L);
		for (int i = 0; i < archive.GetEntries().Count; i++) {
			ArchiveFileEntry entry = (ArchiveFileEntry)archive.GetEntries()[i];
			if (flags.k(i)) {
				((ArchiveBase)archive).w(archive.p() + entry.u());
			}
		}
		return;
	}

	public ByteStream PrepareExtract(int index, bool isDirectory) {
		ArchiveFileEntry entry = (ArchiveFileEntry)archive.GetEntries()[index];
		bool counted = !flags.k(index);
		// The value goes in an array so that archive.H can overwrite it. The entry size is added
		// exactly when H's answer differs from the initial value: with the flag false the initial
		// value is true, so if H keeps it true the method returns null without adding, and if H
		// clears it the size is added and extraction continues.
		bool[] initial = new bool[1] { counted };
		bool[] result = initial;
		archive.H(index, result);
		if (result[0]) {
			if (!counted) {
				archive.a(archive.u() + entry.u());
			}
			return null;
		}
		if (counted) {
			archive.a(archive.u() + entry.u());
		}
		if (((ExtractorBase)archive).IsOverwrite()) {
			entry.j(archive.D(entry.t()));
		}
		if (isDirectory) {
			if (entry.t().Length > 0 && ((ArchiveBase)archive).m()) {
				string path = ((ExtractorBase)archive).GetMessage() + entry.t();
				FileLocator directory = new FileLocator(path);
				if (!directory.o()) {
					bool created = directory.fa();
					if (!created) {
						archive.Q(113, "Failed to create necessary directories.");
					}
				}
			}
			return null;
		}
		// When N() is true no file is opened, and WriteChunk then forwards the raw bytes to
		// archive.WriteData instead.
		if (archive.N()) {
			return null;
		}
		outputFile = ResolveOutputFile(index);
		if (outputFile != null) {
			try {
				outputStream = new FileOutputStream(outputFile);
				archive.WriteData(index, null, 0, 0);
				return outputStream;
			}
			catch (FileNotFoundException e) {
				throw new EdiException(e);
			}
		}
		return null;
	}

	private FileLocator ResolveOutputFile(int index) {
		ArchiveFileEntry entry = (ArchiveFileEntry)archive.GetEntries()[index];
		string path = entry.t();
		// The GetMessage() prefix is added only to a non-empty path, and only when m() is true.
		if (path.Equals("") || !((ArchiveBase)archive).m()) {
			;
		}
		else {
			path = ((ExtractorBase)archive).GetMessage() + path;
		}

		((ArchiveBase)archive).m(path);
		string[] paths = new string[1] { path };
		try {
			if (!archive.u(paths, index, false)) {
				return null;
			}
		}
		catch (IOException e) {
			throw new EdiException(e);
		}
		path = paths[0];
		FileLocator file = new FileLocator(path);

		return file;
	}

	public void WriteChunk(int index, byte[] data, int offset, int count) {
		if (!(archive == null)) {
			if (outputStream != null || archive.N()) {
				archive.a(archive.u() + count);
			}

			if (flags.k(index)) {
				if (archive.N()) {
					archive.WriteData(index, data, offset, count);
				}
				else {
					archive.WriteData(index, null, 0, 0);
				}
			}

			// i() is checked after every chunk; when it is true, the open stream is finished,
			// outputFile.u() is called and ArchiveEntryException with "User aborted." ends the
			// extraction.
			archive.nO(0);
			if (((ArchiveBase)archive).i()) {
				if (outputStream != null) {
					try {
						outputStream.ZK();
						outputStream.ZL();
					}
					catch (IOException e) {
						throw new EdiException(e);
					}
				}

				if (outputFile != null) {
					outputFile.u();
				}
				throw new ArchiveEntryException("User aborted.");
			}
		}
	}

	public void FinishItem(int index, int crc) {
		if (outputStream != null) {
			try {
				outputStream.ZK();
				outputStream.ZL();
				outputStream = null;
			}
			catch (IOException ioexception) {
				throw new EdiException(ioexception);
			}
		}

		ArchiveFileEntry entry = (ArchiveFileEntry)archive.GetEntries()[index];
		if (outputFile != null) {
			if (!((ArchiveBase)archive).i()) {
				// Only the low 32 bits of entry.S() are compared, and an expected value of 0 skips
				// the check.
				int expected = (int)(entry.S() & 0xffffffffU);
				if (expected != 0 && expected != crc) {
					throw new EdiException("The CRC check is incorrect.");
				}

				if (((ArchiveBase)archive).D()) {
					try {
						long time = entry.F();
						if (time != 0L) {
							time = DateTimeConverter.a(time);

							bool dateSet = outputFile.o(time);
							if (!dateSet) {
								archive.k("Unable to set file date.", 128, index, entry.t());
							}
						}
					}
					catch (Exception) {
						archive.k("Unable to set file date.", 128, index, entry.t());
					}
				}

				try {
					archive.e(outputFile, entry.m());
				}
				catch (IOException e) {
					throw new EdiException(e);
				}
				outputFile = null;
			}
		}

		archive.e(index);
	}

	public string GetName(int index) {
		string name = archive.ResetEntries();

		return name;
	}

	public void StoreKey(string name, byte[] key) {
		keys.Add(name, key);
	}

	public byte[] LoadKey(string name) {
		byte[] key = keys.Get(name);
		return key;
	}
}
}
