/*
 * Lists, tests, extracts and rewrites an archive through an ArchiveWriter2 reader and a cached
 * ArchiveStream. Prepare opens the source (input stream Y, in-memory archiveData, or the file
 * named by jen), rebuilds Entries with one ArchiveFileEntry per stored item and sets jeb to 1.
 * Test and ExtractTo run Prepare first unless jeb is already 1, then choose entries and hand them
 * to the reader. Execute sets jeb to 2, opens an ArchiveSession on O, the file jen or no target,
 * and adds each entry whose Skipped flag is set. Write and WriteData pass decoded bytes to N, and
 * GetProperty maps named settings onto the fields declared mid-class.
 */
using System;

using ConnectionProperties;

namespace ConnectionProperties
{
	internal sealed class ArchiveFile : ExtractorBase, IArchiveWriter
	{
		/// <summary>
		/// Reader for the opened archive; null until Prepare or Initialize creates it, and set back
		/// to null by CloseArchive.
		/// </summary>
		private ArchiveWriter2 archive;

		/// <summary>
		/// Copies mem[p1 .. p1+mem_size) into a new zero-based array before handing it to N with
		/// jen and jel; a non-null buffer with size 0 or less becomes EmptyBytes.f, while a null
		/// buffer is passed on as null.
		/// </summary>
		public void Write(byte[] mem, int p1, int mem_size)
		{
			if (mem != null)
			{
				if (mem_size > 0)
				{
					byte [] final = new byte [mem_size];
					// Move data into memory aligned to [0]
					ArrayUtil.xL(mem, p1, final, 0, mem_size);
					mem = final;
				}
				else
					mem = EmptyBytes.f;
			}

			N(mem, mem_size, jen, jel);
		}

		/// <summary>
		/// Copies the buffer like Write, but a null or empty buffer is passed unchanged; the name
		/// comes from entry index, and an out-of-range index such as -1 or Entries.Count gives an
		/// empty name.
		/// </summary>
		public void WriteData(int index, byte[] mem, int p1, int mem_size)
		{
			if ((mem != null) && (mem_size > 0))
			{
				byte [] final = new byte[mem_size];
				// Move data into memory aligned to [0]
				ArrayUtil.xL(mem, p1, final, 0, mem_size);
				mem = final;
			}

			string name = "";
			if (index >= 0 && index < this.Entries.Count)
				name = ((ArchiveEntry) this.Entries[index]).r();

			N(mem, mem_size, name, jel);
		}

		/// <summary>
		/// Returns the stored archive password, which Prepare and Initialize pass to
		/// ArchiveWriter2.AA.
		/// </summary>
		public string ResetEntries()
		{
			string val = archivePassword;
			return val;
		}

		/// <summary>
		/// Null is stored as an empty string, so archivePassword is never null.
		/// </summary>
		public void SetPassword3(string value)
		{
			archivePassword = value == null ? "" : value;
		}

		public int GetAttributeString()
		{
			int val = attributeValue;
			return val;
		}

		public void IsNameSafe(int value)
		{
			attributeValue = value;
		}

		public override void SetBlockSize(int t)
		{
			jek = t;
		}

		// go get the records array for external use
		public override NodeList GetEntries()
		{
			NodeList recs = this.Entries;
			return recs;
		}

		/// <summary>
		/// LoadEntries casts the entry it just added to ArchiveFileEntry, so this must add that
		/// type.
		/// </summary>
		protected internal override void AddNewEntry()
		{
			this.Entries.Add(new ArchiveFileEntry());
		}

		/// <summary>
		/// After the base extraction, archiveData is dropped so a later GetMessage no longer opens
		/// the in-memory buffer.
		/// </summary>
		public override void Extract(string value)
		{
			base.Extract(value);
			archiveData = null;
		}

		/// <summary>
		/// Each known name is read as text when pn.l() is true and otherwise written from pn.G(),
		/// pn.t() or pn.a(); writes, and IsEncrypted when not read, end with an empty string, and
		/// unknown names go to the base class.
		/// </summary>
		protected internal override string GetProperty(ChannelRequest pn)
		{
			if (pn.u("EnableFilter"))
			{
				if (pn.l())
					return "" + ComputeSizes();
				else
					SetFilterEnabled(pn.G());
			}
            else if (pn.u("writetoprogressevent"))
			{
				if (pn.l())
					return "" + this.N();
				else
					l(pn.G());
			}
			else if (pn.u("EnableHeaderCompression"))
			{
				if (pn.l())
					return "" + this.IsCaseInsensitiveOs();
				else
					SetHeaderCompressed(pn.G());
			}
			else if (pn.u("EnableHeaderEncryption"))
			{
				if (pn.l())
					return "" + this.GetHeaderEncryption();
				else
					SetHeaderEncryption(pn.G());
			}
			else if (pn.u("TempPath"))
			{
				if (pn.l())
					return GetTempPath() == null ? "" : GetTempPath();
				else
					SetTempPath(pn.t());
			}
            else if (pn.u("Files.CompressionLevel"))
			{
				if (pn.l() && (pn.H() < this.Entries.Count))
					return "" + ((ArchiveEntry) this.Entries[pn.H()]).o();
				else
					((ArchiveEntry) this.Entries[pn.H()]).w(pn.a());
			}
			else if (pn.u("InheritPermissions"))
			{
				if (pn.l())
					return "" + inheritPermissions;
				else
					inheritPermissions = pn.G();
			}
			else if (pn.u("IsEncrypted"))
			{
				if (pn.l())
					return "" + HasEncryptedFiles();
			}
            else if (pn.u("BeginFileOnUpdate"))
            {
                if (pn.l())
                    return "" + beginFileOnUpdate;
                else
                    beginFileOnUpdate = pn.G();
            }
            else
				return base.GetProperty(pn);

			return "";
		}

		protected internal override void ProcessEntry(int i)
		{
		}

		/// <summary>
		/// Are any files encrypted
		/// </summary>
		private bool HasEncryptedFiles()
		{
			// Stops at the first entry whose QQ() is true; with no entries the result is false.
			for (int i = 0; i < this.Entries.Count; i++)
			{
				ArchiveFileEntry aentry = (ArchiveFileEntry) this.Entries[i];
				if (aentry.QQ())
					return true;
			}
			return false;
		}		
		/// <summary>
		/// Settings exposed through GetProperty: filter and header compression start enabled,
		/// header encryption disabled.
		/// </summary>
		private bool filterEnabled = true, headerCompression = true, headerEncryption = false;
		private string tempPath = "";
		/// <summary>
		/// In-memory archive used by GetMessage only when no input stream Y is set.
		/// </summary>
		private byte[] archiveData = null;
		private int attributeValue = 0;
		/// <summary>
		/// Cached input stream shared by GetMessage, Initialize, Finish and CloseArchive; null
		/// makes the next GetMessage reopen the source.
		/// </summary>
		private ArchiveStream archiveStream = null;
		private bool inheritPermissions = false;
		private string archivePassword = "";
        private bool beginFileOnUpdate = true;

        /// <summary>
        /// opts is kept in jeh only when it is an ArchiveFileReference.
        /// </summary>
        public ArchiveFile(object opts, object env)
            : base(env)
        {
            if (opts is ArchiveFileReference)
                jeh = (ArchiveFileReference)opts;
        }

		/// <summary>
		/// For an entry with no QF() value, existence, the V-derived attribute and the converted
		/// time are read from the file at t(); otherwise the entry's own m() and F() are kept. Both
		/// are written back, and the result is true only when the file was found.
		/// </summary>
		private bool UpdateFileInfo(ArchiveFileEntry file)
		{
			bool ok = false;
			long ct = file.F();
			int fm = file.m();
			
			if (file.QF() == null)
			{
				ok = base.FileExists(file.t());
				fm = V(new FileLocator(file.t()), ok);
				ct = DateTimeConverter.r(new FileLocator(file.t()).C());
			}
			file.B(fm);
			file.D(ct);
			
			return ok;
		}

		public override void Test()
		{
			ExtractOrTest(false, null);
		}

		public override void ExtractTo(string pPattern)
		{
			ExtractOrTest(true, pPattern);
		}

		/// <summary>
		/// A false Validate returns without writing; the loop and WriteArchive are skipped once jec
		/// is true.
		/// </summary>
		public override void Execute()
		{
			ArchiveSession zos = null;

			try
			{
				if (!Validate())
					return;

				// jeb stays 2 while writing and returns to 0 on both the failure and the normal
				// path.
				jeb = 2;
				UpdateCallback hf = new UpdateCallback(this);
				zos = CreateOutputSession(hf);
				zos.Initialize();

				for (int i = 0; i < this.Entries.Count; i++)
				{
					if (Skipped[i] && !jec)
						UpdateEntry(i, zos, hf);
				}

				if (!jec)
					zos.WriteArchive();

				// The session is flushed when there is no output stream O or when base.A is set.
				if ((O == null) || base.A)
					zos.Flush();
			}
			catch (System.Exception localIOException)
			{
				try
				{
					// A second flush is tried on failure and its own errors are swallowed so the
					// first error is the one reported.
					if (((O == null) || base.A) && (zos != null))
						zos.Flush();
				}
				catch (System.Exception)
				{
				}

				jeb = 0;

				// IO errors go to t, EdiException is rethrown unchanged, and any other type is
				// wrapped in code 700 with its type name.
				if (localIOException is System.IO.IOException)
					t((System.IO.IOException)localIOException);
				else if (localIOException is EdiException)
                    throw (EdiException)localIOException;
                else
                {
                    string name = localIOException.GetType().Name;
                    string message = "Unknown exception type (" + name + "): " + EdiException.G(localIOException);
                    throw new EdiException(700, message);
                }
			}

			jeb = 0;
			// When jec ended the run, u() is called on a FileLocator for jen, ignoring errors, and
			// the component is reset.
			if (jec)
			{
				try
				{
					new FileLocator(jen).u();
				}
				catch (System.Exception)
				{
				}

				Reset();
			}
		}

		/// <summary>
		/// Q reports code 125 while G() is true; on failure Entries is cleared, base.w() runs and t
		/// reports the error, while jeb stays 1.
		/// </summary>
		public override void Prepare()
		{
			if (((ArchiveBase)this).G())
				Q(125, "Component is busy.");

			jeb = 1;

			try
			{
				// Releasing the old reader and stream makes GetMessage open the source afresh.
				if (archive != null)
					CloseArchive();

				archive = new ArchiveWriter2();
				archive.AA(GetMessage(), ResetEntries());
				LoadEntries(archive);

				// Finish rewinds and closes the stream used for listing, so later steps reopen it.
				Finish();
			}
			catch (System.Exception localException)
			{
				this.Entries.Clear();
				base.w();

				t(localException);
			}
		}

		/// <summary>
		/// Reuses an existing reader by giving it a stream from GetMessage; otherwise drops any
		/// cached stream and builds a reader with a stream and the password.
		/// </summary>
		protected internal override void Initialize()
		{
			if (archive == null)
			{
				if (archiveStream != null)
				{
					archiveStream.Q();
					archiveStream = null;
				}
				archive = new ArchiveWriter2();
				archive.AA(GetMessage(), ResetEntries());
			}
			else
			{
				archive.m(GetMessage());
			}
		}

		/// <summary>
		/// Needs a non-null archive, which Prepare and Initialize set before every call here.
		/// </summary>
		protected internal override void Finish()
		{
			if (archiveStream != null)
			{
				archiveStream.D(0L);
				archiveStream.Q();
				archiveStream = null;
			}

			archive.F();
		}

		protected internal override void CloseWriter()
		{
			if (archive != null)
				CloseArchive();
		}

		public override void Reset()
		{
			base.Reset();
			// Reset also clears the password.
			SetPassword3("");
		}

		/// <summary>
		/// Returns the cached stream if open; otherwise opens Y, then a non-empty archiveData, then
		/// the file jen read-only, with code 119 reported when jen is empty. The stream starts at
		/// position 0 and IO errors are wrapped in EdiException.
		/// </summary>
		public ArchiveStream GetMessage()
		{
			if (archiveStream != null)
				return archiveStream;
			try
			{
				if (Y != null)
					archiveStream = new ArchiveStream(Y);
				else if ((archiveData != null) && (archiveData.Length > 0))
					archiveStream = new ArchiveStream(archiveData);
				else
				{
					if (jen.Equals(""))
						Q(119, "A valid archive filename must be specified.");

					archiveStream = new ArchiveStream(jen, "r");
				}
				archiveStream.D(0L);
			}
			catch (System.IO.IOException localIOException)
			{
				throw new EdiException(localIOException);
			}
			return archiveStream;
		}

		public void SetFilterEnabled(bool value)
		{
			filterEnabled = value;
		}

		public bool ComputeSizes()
		{
			bool val = filterEnabled;
			return val;
		}

		public bool IsCaseInsensitiveOs()
		{
			bool val = headerCompression;
			return val;
		}

		public void SetHeaderCompressed(bool value)
		{
			headerCompression = value;
		}

		public bool GetHeaderEncryption()
		{
			bool val = headerEncryption;
			return val;
		}

		public void SetHeaderEncryption(bool value)
		{
			headerEncryption = value;
		}

		public string GetTempPath()
		{
			string val = tempPath;
			return val;
		}

		public void SetTempPath(string value)
		{
			tempPath = value;
		}

		/// <summary>
		/// Creates the session that writes the updated archive
		/// </summary>
		public ArchiveSession CreateOutputSession(IArchiveCallback zf)
		{
			// An empty jen means there is no target file.
			FileLocator f = jen.Equals("") ? null : new FileLocator(jen);
			ArchiveSession zos = null;

			// Output order of preference: stream O, then file jen opened read-write, then a
			// session with no target, each using GetTempPath().
			if (O != null)
				zos = new ArchiveSession(O, zf, GetTempPath());
			else if (f != null)
			{
				try
				{
					zos = new ArchiveSession(new ArchiveFileStream(f, "rw"), zf, GetTempPath());
				}
				catch (System.IO.IOException localIOException)
				{
					throw new EdiException(localIOException);
				}
			}
			else
				zos = new ArchiveSession(zf, GetTempPath());

			return zos;
		}

		/// <summary>
		/// Opens the disk file at the entry's t() path; a missing file is wrapped in EdiException.
		/// </summary>
		public FileInputSource OpenEntryStream(int t)
		{
			ArchiveFileEntry ze = (ArchiveFileEntry) this.Entries[t];
			try
			{
				return new FileInputSource(ze.t());
			}
			catch (System.IO.FileNotFoundException localFileNotFoundException)
			{
				throw new EdiException(localFileNotFoundException);
			}
		}

		/// <summary>
		/// Loads the entry list from the opened archive
		/// </summary>
		private void LoadEntries(ArchiveWriter2 entryMap)
		{
			// Clearing first keeps list index i matched to reader index i.
			this.Entries.Clear();

			int entryCount = entryMap.t();

			for (int i = 0; i < entryCount; i++)
			{
				FileEntry entry = entryMap.w(i);

				AddNewEntry();

				ArchiveFileEntry file = (ArchiveFileEntry) this.Entries[i];
			
				// A zero HeaderOffset leaves the entry's D value unset.
				if (entry.HeaderOffset != 0L)
					file.D(DateTimeConverter.r(entry.HeaderOffset));

				// Non-breaking spaces (0xA0) in names are replaced with 0xE1.
				file.l(k(entry.EntryName).Replace((char) 160, (char) 225));
				file.j(j(entry.EntryName).Replace((char) 160, (char) 225));
				file.r(entry.ExternalAttributes);
				file.F(entry.ContentLength);
				file.B(entry.CompressionMethod);
				// Every loaded entry receives the current archive password.
				file.Q(archivePassword);
				file.t(entry.IsZip64);
				file.m(entry.Checksum);
			}
		}

		/// <summary>
		/// flag true extracts entries matching pattern but not Password; flag false tests every
		/// entry. Selected entries with u() equal to 0 go through AT before the final y call.
		/// </summary>
		private void ExtractOrTest(bool flag, string pattern)
		{
			try
			{
				// jec is cleared first so a previous run's state does not stop this one.
				jec = false;

				if (((ArchiveBase)this).G())
					Q(125, "Component is busy.");

				if (jeb != 1)
					Prepare();

				Initialize();

				jel = 0;
				jem = 0L;

				ExtractCallback dlg = new ExtractCallback(this);
				EntryIndexList skipIndices = new EntryIndexList();

				if (flag)
				{
					for (int i = 0; i < this.Entries.Count; i++)
					{
						ArchiveFileEntry aentry = (ArchiveFileEntry) this.Entries[i];
						bool add = (MatchesAny(aentry.r(), pattern, false)) && (! MatchesAny(aentry.r(), Password, false));

						dlg.SetSkipped(i, add);

						if ((add) && (aentry.u() == 0))
							skipIndices.o(i);
					}
				}
				else
				{
					dlg.MarkAllSkipped();

					for (int i = 0; i < this.Entries.Count; i++)
					{
						ArchiveFileEntry aentry = (ArchiveFileEntry) this.Entries[i];
						if (aentry.u() == 0)
							skipIndices.o(i);
					}
				}

				// Entries whose m() shares a bit with base.Attributes are deselected; e.g.
				// Attributes 16 and m() 48 give 48 & 16 = 16, so the entry is dropped.
				if (base.Attributes != 0)
				{
					for (int i = 0; i < this.Entries.Count; i++)
					{
						ArchiveFileEntry aentry = (ArchiveFileEntry) this.Entries[i];
						bool skip = (aentry.m() & base.Attributes) != 0;

						if (skip)
							dlg.SetSkipped(i, false);
					}
				}

				// Totals are computed only after every selection change.
				dlg.ComputeTotalSize();

				try
				{
					if (!skipIndices.o() && !jec)
					{
						for (int i = 0; i < skipIndices.Q(); i++)
						{
							// With IsOverwrite() true, entries whose m() has bit 16 set, e.g.
							// 0x30, are passed over.
							if (jec || (base.IsOverwrite() && ((((ArchiveFileEntry) this.Entries[skipIndices.a(i)]).m() & 16) == 16)))
								continue;
							archive.AT(dlg, skipIndices.a(i));
						}
					}

					// y runs for the whole selection even when skipIndices is empty.
					archive.y(dlg, GetTempPath(), GetMessage());
				}
				catch (ArchiveEntryException)
				{
				}
				// An ArchiveEntryException ends the pass quietly, and Finish still closes the
				// stream.
				Finish();
			}
			catch (System.Exception localException)
			{
				// On any other failure the entry list is discarded and the error goes to t.
				this.Entries.Clear();
				base.w();
				t(localException);
			}
		}

		/// <summary>
		/// VerifyEntry's result seeds the skip flag, an unsafe name forces it true and reports code
		/// 136, and H can still change it. A written entry gets its checksum, attributes, length
		/// and IsZip64 flag copied back before e(i), unless jec is set.
		/// </summary>
		private void UpdateEntry(int i, ArchiveSession zos, IArchiveCallback zf)
		{
			ArchiveFileEntry aentry = (ArchiveFileEntry) this.Entries[i];
			bool ct = UpdateFileInfo(aentry);
			// A one-element array lets H change the flag in place.
			bool[] pk = new bool[1];
			pk[0] = VerifyEntry(aentry.t(), i);

			if (!base.IsNameSafe(i))
			{
				pk[0] = true;

				V("File has relative path outside the root folder.",
					136, i, ((ArchiveEntry) this.Entries[i]).r(), true);
			}

			H(i, pk);

			if (pk[0])
				return;

			// An ArchiveEntryException leaves this entry's stored values unchanged and lets
			// Execute go on to the next entry.
			try
			{
				FileEntry current = zos.AddEntry(zf, ct, i, aentry.r(), aentry.m(), aentry.QF(), aentry.u(), aentry.F());

				if (!jec)
				{
					aentry.m(current.Checksum);
					aentry.r(current.ExternalAttributes);
					aentry.F(current.ContentLength);
					aentry.t(current.IsZip64);

					e(i);
				}
			}
			catch (ArchiveEntryException)
			{
			}
		}

		/// <summary>
		/// Drops the reader and closes any cached stream so GetMessage opens a new one.
		/// </summary>
		private void CloseArchive()
		{
			archive = null;

			if (archiveStream != null)
			{
				archiveStream.Q();
				archiveStream = null;
			}
		}
	}
}
