/*
 * Holds an archive's entry list in o and rewrites the archive to append, delete, refresh or save
 * entries. The archive is read from L, from the file named by h, or from an in-memory byte array.
 * GetReadStream opens that source once and caches it in readStream, centralDirectory holds the
 * parsed directory for it, and CloseReader drops both. Reset reloads o from the archive through
 * LoadEntries and sets kno to 1; DeleteFiles and SaveFiles reload first unless kno is already 1.
 * Append, delete, refresh, save-to and reset first reject a busy component with error 125.
 */
using System;

namespace QueryRewriting;

internal sealed class ArchiveUpdater : ArchiveUpdaterBase, IArchiveComponent
{
	private bool fixedTimestamps = true;

	private bool headerCompression = true;

	private bool encryptHeaders = false;

	private string tempPath = "";

	/// <summary>
	/// In-memory archive used by GetReadStream when L is null and this is non-empty; while it is
	/// non-empty, DeleteFiles and RefreshFiles stop with error 122, and SetArchiveName clears it.
	/// </summary>
	private byte[] archiveData = null;

	private int compressionLevel = 0;

	/// <summary>
	/// Cached source; null means the next GetReadStream call reopens it at position 0.
	/// </summary>
	private ArchiveReadStream readStream = null;

	private bool inheritPermissions = false;

	/// <summary>
	/// Never null, since SetPassword maps null to empty; LoadEntries copies it into each entry.
	/// </summary>
	private string password = "";

	/// <summary>
	/// When true, RefreshFiles runs each matched entry through the root-path and V checks and drops
	/// entries marked as skipped.
	/// </summary>
	private bool beginFileOnUpdate = true;

	/// <summary>
	/// Parsed directory of the current source; Prepare reuses it when set, while AppendFiles, Reset
	/// and CloseReader replace or clear it.
	/// </summary>
	private CentralDirectory centralDirectory;

	/// <summary>
	/// j is stored in knv only when it is an ArchiveInputSource; otherwise knv is not assigned
	/// here.
	/// </summary>
	public ArchiveUpdater(object j, object u)
		: base(u)
	{
		if (j is ArchiveInputSource)
		{
			knv = (ArchiveInputSource)j;
		}
	}

	/// <summary>
	/// Copies z bytes from offset u into a new array so p gets data starting at index 0: j of
	/// length 10, u 4, z 3 gives j[4..6]. A non-null j with z of zero or less is replaced by
	/// CryptoSettings.a, and a null j is passed unchanged.
	/// </summary>
	public void WriteBytes(byte[] j, int u, int z)
	{
		if (j != null)
		{
			if (z > 0)
			{
				byte[] array = new byte[z];
				ArrayUtil.U(j, u, array, 0, z);
				j = array;
			}
			else
			{
				j = CryptoSettings.a;
			}
		}
		p(j, z, h, kny);
	}

	/// <summary>
	/// Same copy as WriteBytes, but ae of zero or less keeps u unchanged; the name passed to p is
	/// entry j's F() value, or empty when j is outside 0..o.Count-1.
	/// </summary>
	public void WriteEntryData(int j, byte[] u, int z, int ae)
	{
		if (u != null && ae > 0)
		{
			byte[] array = new byte[ae];
			ArrayUtil.U(u, z, array, 0, ae);
			u = array;
		}
		string name = "";
		if (j >= 0 && j < o.Count)
		{
			name = ((ZipEntryBase)o[j]).F();
		}
		p(u, ae, name, kny);
	}

	public string GetPassword()
	{
		string j = password;
		return j;
	}

	public void SetPassword(string j)
	{
		password = j ?? "";
	}

	public int GetCompressionLevel()
	{
		int j = compressionLevel;
		return j;
	}

	public void SetCompressionLevel(int j)
	{
		compressionLevel = j;
	}

	public override void SetLevel(int j)
	{
		knx = j;
	}

	public override ObjectList2 GetEntries()
	{
		ObjectList2 j = o;
		return j;
	}

	protected internal override void CreateEntry()
	{
		o.Add(new ArchiveFileEntry());
	}

	public override void SetArchiveName(string j)
	{
		base.SetArchiveName(j);
		archiveData = null;
	}

	/// <summary>
	/// Clearing h makes GetReadStream choose this array over a file, as long as L is null;
	/// IOExceptions from the reset calls go to Y.
	/// </summary>
	public void SetArchiveData(byte[] j)
	{
		if (((ArchiveComponentBase)this).D())
		{
			c(125, "Component is busy.");
		}
		try
		{
			base.D();
			((ArchiveComponentBase)this).J();
			archiveData = j;
			h = "";
		}
		catch (System.IO.IOException u)
		{
			Y(u);
		}
	}

	/// <summary>
	/// Gets or sets one setting by key: when j.k() is true the current value is returned as a
	/// string, otherwise the value read from j is stored and an empty string returned. Unknown keys
	/// go to the base class.
	/// </summary>
	protected internal override string GetProperty(ConfigReader j)
	{
		if (j.U("EnableFilter"))
		{
			if (j.k())
			{
				return string.Concat((object)GetFixedTimestamps());
			}
			SetFixedTimestamps(j.X());
		}
		else if (j.U("writetoprogressevent"))
		{
			if (j.k())
			{
				return string.Concat((object)F());
			}
			((ArchiveComponentBase)this).O(j.X());
		}
		else if (j.U("EnableHeaderCompression"))
		{
			if (j.k())
			{
				return string.Concat((object)GetHeaderCompression());
			}
			SetEncryptHeaders(j.X());
		}
		else if (j.U("EnableHeaderEncryption"))
		{
			if (j.k())
			{
				return string.Concat((object)GetEncryptHeaders());
			}
			SetHeadersEncrypted(j.X());
		}
		else if (j.U("TempPath"))
		{
			if (j.k())
			{
				return GetTempPath() ?? "";
			}
			SetTempPath(j.m());
		}
		else if (j.U("Files.CompressionLevel"))
		{
			// The read path needs j.S() to be a valid index into o.
			if (j.k() && j.S() < o.Count)
			{
				return string.Concat((object)((ZipEntryBase)o[j.S()]).t());
			}
			((ZipEntryBase)o[j.S()]).O(j.l());
		}
		else if (j.U("InheritPermissions"))
		{
			if (j.k())
			{
				return string.Concat((object)inheritPermissions);
			}
			inheritPermissions = j.X();
		}
		else if (j.U("IsEncrypted"))
		{
			// Read-only key: a write stores nothing and returns an empty string.
			if (j.k())
			{
				return string.Concat((object)HasEncryptedEntries());
			}
		}
		else if (j.U("BeginFileOnUpdate"))
		{
			if (j.k())
			{
				return string.Concat((object)beginFileOnUpdate);
			}
			beginFileOnUpdate = j.X();
		}
		else
		{
			return base.GetProperty(j);
		}
		return "";
	}

	protected internal override void ProcessEntry(int j)
	{
	}

	/// <summary>
	/// Returns true at the first entry whose cW() is true; an empty list gives false.
	/// </summary>
	private bool HasEncryptedEntries()
	{
		for (int i = 0; i < o.Count; i++)
		{
			if (((ArchiveFileEntry)o[i]).cW())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Linear search with exact, case-sensitive equality on each entry's F() value.
	/// </summary>
	public bool ContainsEntry(string j)
	{
		for (int i = 0; i < o.Count; i++)
		{
			if (((ZipEntryBase)o[i]).F().Equals(j))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds the pending entries in o to the existing archive. A second updater, gOM, loads the
	/// archive's current entries so names can be compared while o keeps the pending list. New names
	/// are appended; a clashing name goes to O, which may rename it (appended under the new name)
	/// or set the overwrite flag (old record removed, then appended); otherwise error 133 is
	/// reported through R. Example: archive holds a.txt, o holds a.txt and b.txt; b.txt is
	/// appended, and a.txt with the flag set first has its old record removed.
	/// </summary>
	public void AppendFiles()
	{
		if (((ArchiveComponentBase)this).D())
		{
			c(125, "Component is busy.");
		}
		if (!new FileHandle(h).c())
		{
			c(119, "A valid archive filename must be specified.");
		}
		bool flag = false;
		try
		{
			ArchiveUpdater gOM = new ArchiveUpdater(knv, new object());
			gOM.Y(base.Y());
			gOM.SetArchiveName(W());
			if (((ArchiveComponentBase)this).D())
			{
				c(125, "Component is busy.");
			}
			if (centralDirectory != null)
			{
				CloseReader();
				centralDirectory = null;
			}
			centralDirectory = new CentralDirectory();
			centralDirectory.U(GetReadStream(), GetPassword());
			gOM.LoadEntries(centralDirectory);
			// array marks entries of o to write, array2 marks archive records to remove, flag2
			// says any removal is needed, num counts entries to write.
			bool[] array = new bool[o.Count];
			bool[] array2 = new bool[centralDirectory.t()];
			bool flag2 = false;
			int num = 0;
			for (int i = 0; i < o.Count; i++)
			{
				array[i] = false;
				// Entries for which J(i) or U(O(), i) is true are left out without an error.
				if (!J(i))
				{
					ZipEntryBase gOU = (ZipEntryBase)o[i];
					if (!U(gOU.O(), i))
					{
						bool flag3 = false;
						if (!gOM.ContainsEntry(gOU.F()))
						{
							flag3 = true;
						}
						else
						{
							string text = gOU.F();
							// Single-element arrays serve as in/out parameters: O may replace the
							// name and set the overwrite flag, which starts at g.
							string[] array3 = new string[1] { text };
							bool[] array4 = new bool[1] { g };
							O(array3, array4);
							bool flag4 = !text.Equals(array3[0]);
							bool flag5 = array4[0];
							if (flag4)
							{
								flag3 = true;
								gOU.D(array3[0]);
							}
							else if (flag5)
							{
								flag3 = true;
								int num3 = 0;
								// Finds the first archive record with the same name; if none
								// matches nothing is marked, yet flag2 still triggers the removal
								// pass.
								while (num3 < centralDirectory.t() && !text.Equals(centralDirectory.F(num3).d))
								{
									num3++;
								}
								if (num3 < centralDirectory.t())
								{
									array2[num3] = true;
								}
								flag2 = true;
							}
						}
						if (flag3)
						{
							array[i] = true;
							num++;
						}
						else
						{
							R("File already exists in the archive.", 133, i, gOU.F());
						}
					}
				}
			}
			// Both readers are closed so the writer below reopens the source from the start.
			gOM.CloseReader();
			CloseReader();
			ArchiveWriter gEc = new ArchiveWriter(GetReadStream(), GetPassword());
			ArchiveEntryPlan gnQ = new ArchiveEntryPlan(gOM);
			gnQ.D(array2);
			// The removal pass rewrites the archive without the marked records, using gOM's plan,
			// before any entry is added.
			if (flag2)
			{
				kno = 2;
				kny = 0L;
				knz = 0L;
				gEc.l(gnQ, GetTempPath());
				CloseReader();
				kno = 1;
			}
			if (num > 0)
			{
				kno = 2;
				// The removal pass may have changed the archive, so the stream is reopened and a
				// new writer built over this updater's own entries.
				CloseReader();
				kny = 0L;
				knz = 0L;
				gEc = new ArchiveWriter(GetReadStream(), GetPassword());
				gnQ = new ArchiveEntryPlan(this);
				gEc.J(gnQ, GetTempPath());
				// Writing stops once w becomes true, and the closing gEc.J() runs only while it
				// stays false.
				for (int j = 0; j < o.Count && !((ArchiveComponentBase)this).w; j++)
				{
					if (array[j])
					{
						bool[] array5 = new bool[1];
						ArchiveFileEntry gOr = (ArchiveFileEntry)o[j];
						gOr.ResetDates();
						bool z = PrepareEntry(gOr);
						// An entry whose path leads outside the root is forced to be skipped with
						// error 136; V may also set the skip flag.
						if (!O(j))
						{
							array5[0] = true;
							R(
								"File has relative path outside the root folder.",
								136,
								j,
								((ZipEntryBase)o[j]).F(),
								true
							);
						}
						V(j, array5);
						if (array5[0])
						{
							continue;
						}
						try
						{
							gEc.G(
								z,
								j,
								gOr.F(),
								gOr.m(),
								gOr.cN(),
								gOr.V(),
								gOr.l(),
								gOr.t()
							);
							m(j);
						}
						catch (EntrySkippedException)
						{
							// An EntrySkippedException ends the whole append loop, not only this
							// entry.
							break;
						}
					}
				}
				if (!((ArchiveComponentBase)this).w)
				{
					gEc.J();
				}
			}
			// On normal completion o is reloaded from the new archive unless w is set, and w is
			// cleared.
			CloseReader();
			flag = true;
			kno = 0;
			if (!((ArchiveComponentBase)this).w)
			{
				Reset();
			}
			((ArchiveComponentBase)this).w = false;
		}
		catch (System.IO.IOException ex)
		{
			Y(ex);
		}
		finally
		{
			// kno stays 1 if a reload set it and otherwise returns to 0; on an early exit the
			// reader is closed, with close errors going to Y.
			if (kno != 1)
			{
				kno = 0;
			}
			if (!flag)
			{
				try
				{
					CloseReader();
				}
				catch (System.IO.IOException ex2)
				{
					Y(ex2);
				}
			}
		}
	}

	private bool PrepareEntry(ArchiveFileEntry j)
	{
		bool result = false;
		long num = j.l();
		int num2 = j.m();
		if (j.cN() == null)
		{
			result = R(j.O());
			num2 = I(new FileHandle(j.O()), result);
			num = DateTimeConverter.F(new FileHandle(j.O()).b());
		}
		j.I(num2);
		j.H(num);
		return result;
	}

	/// <summary>
	/// Removes each entry whose F() matches pattern j and does not match base.w by rewriting the
	/// archive without it. Unless w is set afterwards, the reader is closed and o reloaded to match
	/// the new archive.
	/// </summary>
	public void DeleteFiles(string j)
	{
		if (((ArchiveComponentBase)this).D())
		{
			c(125, "Component is busy.");
		}
		if (archiveData != null && archiveData.Length != 0)
		{
			c(122, "Delete not supported for in-memory archives.");
		}
		try
		{
			if (centralDirectory != null)
			{
				CloseReader();
			}
			if (kno != 1)
			{
				Reset();
			}
			ArchiveWriter gEc = new ArchiveWriter(GetReadStream(), GetPassword());
			kno = 2;
			kny = 0L;
			knz = 0L;
			bool[] array = new bool[o.Count];
			for (int i = 0; i < o.Count; i++)
			{
				array[i] = U(((ZipEntryBase)o[i]).F(), j, false) && !U(((ZipEntryBase)o[i]).F(), base.w, false);
			}
			ArchiveEntryPlan gnQ = new ArchiveEntryPlan(this);
			gnQ.D(array);
			gEc.l(gnQ, GetTempPath());
			kno = 1;
			if (!((ArchiveComponentBase)this).w)
			{
				CloseReader();
				Reset();
			}
			((ArchiveComponentBase)this).w = false;
		}
		catch (System.IO.IOException ex)
		{
			Y(ex);
		}
	}

	/// <summary>
	/// Rewrites matched entries from their files while keeping the caller's entry settings. A
	/// snapshot list of clones, falling back to the same object when Clone throws, survives Reset,
	/// which clears and refills o; the reloaded list is then swapped out and the snapshot put back.
	/// </summary>
	public void RefreshFiles(string j)
	{
		if (((ArchiveComponentBase)this).D())
		{
			c(125, "Component is busy.");
		}
		if (archiveData != null && archiveData.Length != 0)
		{
			c(122, "Delete not supported for in-memory archives.");
		}
		ObjectList2 kcX = new ObjectList2();
		for (int i = 0; i < o.Count; i++)
		{
			try
			{
				kcX.Add(((ZipEntryBase)o[i]).Clone());
			}
			catch (System.Exception ex)
			{
				kcX.Add(((ZipEntryBase)o[i]));
			}
		}
		Reset();
		try
		{
			CloseReader();
		}
		catch (System.IO.IOException ex2)
		{
			// IOExceptions from closing are wrapped in PgpException here instead of going to Y.
			throw new PgpException(ex2);
		}
		kno = 2;
		// Sized by the reloaded list; matching is tested on reloaded entries, but the snapshot
		// entry at the same index is prepared and checked.
		bool[] array = new bool[o.Count];
		ObjectList2 kcX2 = o;
		o = kcX;
		for (int int3 = 0; int3 < kcX2.Count; int3++)
		{
			ArchiveFileEntry gOr = (ArchiveFileEntry)kcX2[int3];
			array[int3] = (U(gOr.F(), j, false) && !U(gOr.F(), base.w, false));
			if (array[int3])
			{
				ArchiveFileEntry gOr2 = (ArchiveFileEntry)o[int3];
				gOr2.ResetDates();
				PrepareEntry(gOr2);
				// An entry outside the root, or one V marks as skipped, is unmarked and not
				// refreshed.
				if (beginFileOnUpdate)
				{
					bool[] array2 = new bool[1];
					if (!O(int3))
					{
						array2[0] = true;
						R(
							"File has relative path outside the root folder.",
							136,
							int3,
							((ZipEntryBase)o[int3]).F(),
							true
						);
					}
					V(int3, array2);
					array[int3] = !array2[0];
				}
			}
		}
		kny = 0L;
		knz = 0L;
		ArchiveWriter gEc = new ArchiveWriter(GetReadStream(), GetPassword());
		ArchiveEntryPlan gnQ = new ArchiveEntryPlan(this);
		gnQ.b(array);
		gEc.D(gnQ, GetTempPath());
		try
		{
			CloseReader();
		}
		catch (System.IO.IOException ex3)
		{
			throw new PgpException(ex3);
		}
		kno = 1;
		if (!((ArchiveComponentBase)this).w)
		{
			Reset();
		}
		((ArchiveComponentBase)this).w = false;
	}

	public override void SaveAll()
	{
		SaveFiles(false, null);
	}

	public override void SaveTo(string j)
	{
		SaveFiles(true, j);
	}

	/// <summary>
	/// Saves all entries (j false) or those matching pattern u and not base.w (j true). Entries
	/// whose V() is 0 are collected in gEQ and passed one by one to centralDirectory.c before A
	/// writes the archive.
	/// </summary>
	private void SaveFiles(bool j, string u)
	{
		try
		{
			((ArchiveComponentBase)this).w = false;
			if (((ArchiveComponentBase)this).D())
			{
				c(125, "Component is busy.");
			}
			if (kno != 1)
			{
				Reset();
			}
			Prepare();
			kny = 0L;
			knz = 0L;
			EntryFlags gnw = new EntryFlags(this);
			EntrySelection gEQ = new EntrySelection();
			if (j)
			{
				for (int i = 0; i < o.Count; i++)
				{
					ArchiveFileEntry gOr = (ArchiveFileEntry)o[i];
					bool flag = U(gOr.F(), u, false) && !U(gOr.F(), base.w, false);
					gnw.xo(i, flag);
					if (flag && gOr.V() == 0L)
					{
						gEQ.A(i);
					}
				}
			}
			else
			{
				gnw.W();
				for (int j2 = 0; j2 < o.Count; j2++)
				{
					ArchiveFileEntry gOr2 = (ArchiveFileEntry)o[j2];
					if (gOr2.V() == 0L)
					{
						gEQ.A(j2);
					}
				}
			}
			// With e nonzero, entries sharing no bit with e are unflagged: e 0x10 and m() 0x20
			// give 0, so that entry is dropped.
			if (e != 0)
			{
				for (int k = 0; k < o.Count; k++)
				{
					ArchiveFileEntry gOr3 = (ArchiveFileEntry)o[k];
					bool flag2 = (gOr3.m() & e) == 0;
					if (flag2)
					{
						gnw.xo(k, false);
					}
				}
			}
			gnw.t();
			try
			{
				if (!gEQ.R())
				{
					for (int l = 0; l < gEQ.U(); l++)
					{
						if (((ArchiveComponentBase)this).w)
						{
							break;
						}
						// When base.b() is true, collected entries with bit 0x10 set in m() are
						// not passed to c.
						if (!base.b() || (((ArchiveFileEntry)o[
									gEQ.R(l)
								]).m() & 0x10)
							!= 16)
						{
							centralDirectory.c(gnw, gEQ.R(l));
						}
					}
				}
				centralDirectory.A(gnw, GetTempPath(), GetReadStream());
			}
			catch (EntrySkippedException)
			{
			}
			// An EntrySkippedException ends the pass silently and Finish still runs.
			Finish();
		}
		catch (System.Exception j2)
		{
			// On any failure the entry list is emptied and J called before Y handles the
			// exception.
			o.Clear();
			((ArchiveComponentBase)this).J();
			Y(j2);
		}
	}

	public bool GetFixedTimestamps()
	{
		bool j = fixedTimestamps;
		return j;
	}

	public void SetFixedTimestamps(bool j)
	{
		fixedTimestamps = j;
	}

	public bool GetHeaderCompression()
	{
		bool j = headerCompression;
		return j;
	}

	public void SetEncryptHeaders(bool j)
	{
		headerCompression = j;
	}

	public bool GetEncryptHeaders()
	{
		bool j = encryptHeaders;
		return j;
	}

	public void SetHeadersEncrypted(bool j)
	{
		encryptHeaders = j;
	}

	public string GetTempPath()
	{
		string j = tempPath;
		return j;
	}

	public void SetTempPath(string j)
	{
		tempPath = j;
	}

	/// <summary>
	/// Parses a new directory only when none is held, closing any open stream first so
	/// GetReadStream reopens at 0; otherwise the held directory is attached to the current stream.
	/// </summary>
	protected internal override void Prepare()
	{
		if (centralDirectory == null)
		{
			if (readStream != null)
			{
				readStream.W();
				readStream = null;
			}
			centralDirectory = new CentralDirectory();
			centralDirectory.U(GetReadStream(), GetPassword());
		}
		else
		{
			centralDirectory.t(GetReadStream());
		}
	}

	/// <summary>
	/// Rewinds and closes the cached stream; centralDirectory is kept, so it must be non-null here.
	/// </summary>
	protected internal override void Finish()
	{
		if (readStream != null)
		{
			readStream.Y(0L);
			readStream.W();
			readStream = null;
		}
		centralDirectory.k();
	}

	protected internal override void Release()
	{
		if (centralDirectory != null)
		{
			CloseReader();
		}
	}

	/// <summary>
	/// The password is cleared after the base reset.
	/// </summary>
	public override void ResetState()
	{
		base.ResetState();
		SetPassword("");
	}

	/// <summary>
	/// Writes entries whose base.t flag is set through a new ArchiveSaver, returning at once when
	/// dyv() is false. S() runs only when knt is null or knp is true, on success and, with errors
	/// ignored, on failure. Non-IO exceptions other than PgpException become PgpException 700
	/// naming the type, such as "Unknown exception type (InvalidOperationException): " plus the
	/// PgpException.D text.
	/// </summary>
	public override void Save()
	{
		ArchiveSaver gEt = null;
		try
		{
			if (!dyv())
			{
				return;
			}
			kno = 2;
			ArchiveSink gnF = new ArchiveSink(this);
			gEt = CreateWriter(gnF);
			gEt.k();
			for (int i = 0; i < o.Count; i++)
			{
				if (!(((ArchiveComponentBase)this).w || !base.t[i]))
				{
					WriteFile(i, gEt, gnF);
				}
			}
			if (!((ArchiveComponentBase)this).w)
			{
				gEt.I();
			}
			if (knt == null || knp)
			{
				gEt.S();
			}
		}
		catch (System.Exception j)
		{
			try
			{
				if ((knt == null || knp) && gEt != null)
				{
					gEt.S();
				}
			}
			catch (System.Exception ex)
			{
			}
			kno = 0;
			if (j is System.IO.IOException)
			{
				Y((System.IO.IOException)j);
			}
			else
			{
				if (j is PgpException)
				{
					throw (PgpException)j;
				}
				string text = j.GetType().Name;
				string message =
					"Unknown exception type (" + text + "): " + PgpException.D(j);
				throw new PgpException(700, message);
			}
		}
		kno = 0;
		// If w ended the save, the file at h is passed to W with errors ignored and the state is
		// reset.
		if (((ArchiveComponentBase)this).w)
		{
			try
			{
				new FileHandle(h).W();
			}
			catch (System.Exception ex2)
			{
			}
			ResetState();
		}
	}

	public override void Reset()
	{
		if (((ArchiveComponentBase)this).D())
		{
			c(125, "Component is busy.");
		}
		kno = 1;
		try
		{
			if (centralDirectory != null)
			{
				CloseReader();
			}
			centralDirectory = new CentralDirectory();
			centralDirectory.U(GetReadStream(), GetPassword());
			LoadEntries(centralDirectory);
			Finish();
		}
		catch (System.Exception j)
		{
			o.Clear();
			((ArchiveComponentBase)this).J();
			Y(j);
		}
	}

	/// <summary>
	/// Rebuilds o with one ArchiveFileEntry per directory record; CreateEntry appends, so index i
	/// of o matches record i. A zero g leaves the time unset, and both names have each U+00A0
	/// replaced by 'á'.
	/// </summary>
	private void LoadEntries(CentralDirectory j)
	{
		o.Clear();
		int num = j.t();
		for (int i = 0; i < num; i++)
		{
			EntryHeader gXQ = j.F(i);
			CreateEntry();
			ArchiveFileEntry gOr = (ArchiveFileEntry)o[i];
			if (gXQ.g != 0L)
			{
				gOr.H(DateTimeConverter.F(gXQ.g));
			}
			gOr.D(LY(gXQ.d).Replace('\u00A0', 'á'));
			gOr.YY(X(gXQ.d).Replace('\u00A0', 'á'));
			gOr.J(gXQ.men);
			gOr.Yn(gXQ.M);
			gOr.I(gXQ.t);
			gOr.YU(password);
			gOr.Ye(gXQ.k);
			gOr.Yk(gXQ.u);
		}
	}

	/// <summary>
	/// Returns the cached stream or opens one from, in order, L, the file h in read mode (error 119
	/// if h is empty), or archiveData, then positions it at 0; IOExceptions are wrapped in
	/// PgpException.
	/// </summary>
	public ArchiveReadStream GetReadStream()
	{
		if (readStream != null)
		{
			return readStream;
		}
		try
		{
			if (L != null)
			{
				readStream = new ArchiveReadStream(L);
			}
			else if (archiveData == null || archiveData.Length == 0)
			{
				if (h.Equals(""))
				{
					c(119, "A valid archive filename must be specified.");
				}
				readStream = new ArchiveReadStream(h, "r");
			}
			else
			{
				readStream = new ArchiveReadStream(archiveData);
			}
			readStream.Y(0L);
		}
		catch (System.IO.IOException ex)
		{
			throw new PgpException(ex);
		}
		return readStream;
	}

	/// <summary>
	/// The skip flag starts from U(O(), j), is forced on for paths outside the root (error 136) and
	/// may be set by V. Unless w is set, values from the returned header are copied back to the
	/// entry; an EntrySkippedException skips just this entry.
	/// </summary>
	private void WriteFile(int j, ArchiveSaver u, IWriteTarget z)
	{
		ArchiveFileEntry gOr = (ArchiveFileEntry)o[j];
		bool flag = PrepareEntry(gOr);
		bool[] array = new bool[1] { U(gOr.O(), j) };
		if (!O(j))
		{
			array[0] = true;
			R(
				"File has relative path outside the root folder.",
				136,
				j,
				((ZipEntryBase)o[j]).F(),
				true
			);
		}
		V(j, array);
		if (array[0])
		{
			return;
		}
		try
		{
			EntryHeader gXQ = u.W(
				z,
				flag,
				j,
				gOr.F(),
				gOr.m(),
				gOr.cN(),
				gOr.V(),
				gOr.l()
			);
			if (!((ArchiveComponentBase)this).w)
			{
				gOr.Yk(gXQ.u);
				gOr.J(gXQ.men);
				gOr.Yn(gXQ.M);
				gOr.Ye(gXQ.k);
				m(j);
			}
		}
		catch (EntrySkippedException ex)
		{
		}
	}

	/// <summary>
	/// Output target priority: knt, then the file h opened read-write, then a saver given only the
	/// sink j.
	/// </summary>
	public ArchiveSaver CreateWriter(IWriteTarget j)
	{
		FileHandle gvi = (h.Equals("")) ? null : new FileHandle(h);
		ArchiveSaver gEt;
		if (knt != null)
		{
			gEt = new ArchiveSaver(knt, j, GetTempPath());
		}
		else if (gvi != null)
		{
			try
			{
				gEt = new ArchiveSaver(new FileStreamAdapter(gvi, "rw"), j, GetTempPath());
			}
			catch (System.IO.IOException ex)
			{
				throw new PgpException(ex);
			}
		}
		else
		{
			gEt = new ArchiveSaver(j, GetTempPath());
		}

		ArchiveSaver gEt2 = gEt;
		return gEt2;
	}

	/// <summary>
	/// Opens the entry's O() path as a file; a missing file becomes a PgpException.
	/// </summary>
	public FileReader OpenEntryStream(int j)
	{
		ArchiveFileEntry gOr = (ArchiveFileEntry)o[j];
		try
		{
			return new FileReader(gOr.O());
		}
		catch (System.IO.FileNotFoundException e)
		{
			throw new PgpException(e);
		}
	}

	/// <summary>
	/// Leaves both centralDirectory and readStream null, so the next GetReadStream reopens the
	/// source.
	/// </summary>
	private void CloseReader()
	{
		centralDirectory = null;
		if (readStream != null)
		{
			readStream.W();
			readStream = null;
		}
	}
}
