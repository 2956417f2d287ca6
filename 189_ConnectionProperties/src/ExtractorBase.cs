namespace ConnectionProperties
{
	using System;
	using System.IO;

	/// <summary> Base class for archive components that extract entries.
	/// 
	/// Keeps the list of entries, filters them by name patterns and attributes
	/// and drives the extraction of each selected entry.
	/// </summary>
	abstract class ExtractorBase:ArchiveBase
	{
		/// <summary> Whether directories are recursed when files are collected.</summary>
		protected internal bool Recurse;
		
		protected internal abstract void  ProcessEntry(int index);
		public abstract void  Execute();
		public abstract void  Prepare();
		protected internal abstract void  Initialize();
		protected internal abstract void  Finish();
		
		/// <summary> The root folder that entry paths are relative to.</summary>
		protected internal string RootFolder = "";
		/// <summary> The entries of the archive.</summary>
		protected internal NodeList Entries = new NodeList();
		/// <summary> One flag per entry, filled while the sizes are computed.</summary>
		protected internal bool[] Skipped = new bool[0];
		/// <summary> The file specification of entries to exclude.</summary>
		protected internal string Password = "";
		/// <summary> The attribute bits of entries to exclude.</summary>
		protected internal int Attributes = 0;
		private bool overwrite = false;
		
		public ExtractorBase(object owner):base(owner)
		{
			jej = true;
			this.Recurse = true;
		}
		
		/// <summary> Returns the entries of the archive.</summary>
		public virtual NodeList GetEntries()
		{
			NodeList value_Renamed = this.Entries;
			return value_Renamed;
		}
		
		public override void  Extract(string files)
		{
			if (base.G())
			{
				Q(125, "Component is busy.");
			}
			try
			{
				ResetEntries();
				w();
				base.Extract(files);
			}
			catch (IOException ex)
			{
				t(ex);
			}
		}
		
		/// <summary> Clears the stored values of every entry.</summary>
		protected internal void  ResetEntries()
		{
			for (int i = 0; i < this.Entries.Count; i++)
			{
				((ArchiveEntry) this.Entries[i]).r(-1L);
				((ArchiveEntry) this.Entries[i]).F(-1L);
			}
		}
		
		public void  SetPassword(string value_Renamed)
		{
			if (base.G())
			{
				Q(125, "Component is busy.");
			}
			Password = value_Renamed;
		}
		
		/// <summary> This function is used internally to set the excluded attributes.</summary>
		private void  SetExcludedAttributes(int attrs_)
		{
			if (base.G())
			{
				Q(125, "Component is busy.");
			}
			Attributes = attrs_;
		}
		
		/// <summary> This function is used internally to set the excluded attributes given a String.</summary>
		private void  ParseExcludedAttributes(string value_Renamed)
		{
			try
			{
				int mode = AttributeConverter.a(value_Renamed);
				SetExcludedAttributes(mode);
				return;
			}
			catch (Exception)
			{
				// not a numeric mode, read the option letters
			}
			int attrs = 0;
			value_Renamed = value_Renamed.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (value_Renamed.IndexOf('H') != - 1)
			{
				attrs |= 2;
			}
			if (value_Renamed.IndexOf('S') != - 1)
			{
				attrs |= 4;
			}
			if (value_Renamed.IndexOf('A') != - 1)
			{
				attrs |= 32;
			}
			if (value_Renamed.IndexOf('R') != - 1)
			{
				attrs |= 1;
			}
			SetExcludedAttributes(attrs);
		}
		
		/// <summary> The string representation of the excluded attributes.
		/// The string consists of these option letters in this order:  HSAR
		/// </summary>
		public string GetAttributeString()
		{
			string attribs = "";
			if ((Attributes & 2) == 2)
			{
				attribs += "H";
			}
			if ((Attributes & 4) == 4)
			{
				attribs += "S";
			}
			if ((Attributes & 32) == 32)
			{
				attribs += "A";
			}
			if ((Attributes & 1) == 1)
			{
				attribs += "R";
			}
			return attribs;
		}
		
		public bool IsOverwrite()
		{
			return overwrite;
		}
		
		public void  SetOverwrite(bool value_Renamed)
		{
			overwrite = value_Renamed;
		}
		
		public void  SetVerbose(bool value_Renamed)
		{
			jej = value_Renamed;
		}
		
		public void  SetRecurse(bool value_Renamed)
		{
			if (base.G())
			{
				Q(125, "Component is busy.");
			}
			this.Recurse = value_Renamed;
		}
		
		/// <summary> Sets the root folder, ending it with a separator.</summary>
		public virtual void  SetMessage(string value_Renamed)
		{
			RootFolder = j(value_Renamed);
			if (!value_Renamed.Equals("") && !EndsWithSeparator(value_Renamed))
			{
				RootFolder = RootFolder + ArchiveBase.jei;
			}
		}
		
		public string GetMessage()
		{
			string value_Renamed = RootFolder;
			return value_Renamed;
		}
		
		protected internal override string GetProperty(ChannelRequest c)
		{
			if (c.u("excludedattributes"))
			{
				if (c.l())
				{
					return (GetAttributeString() + "");
				}
				else
				{
					ParseExcludedAttributes(c.t());
					return "";
				}
			}
			else if (c.u("GuiAvailable"))
			{
				if (c.l())
				{
					return (EM() + "");
				}
				else
				{
					TA(c.G());
					return "";
				}
			}
			else if (c.u("ExtractFilesOnly"))
			{
				if (c.l())
				{
					return (IsOverwrite() + "");
				}
				else
				{
					SetOverwrite(c.G());
					return "";
				}
			}
			else
			{
				return base.GetProperty(c);
			}
		}
		
		/// <summary> Writes a file below the root folder.</summary>
		/// <returns>     True if successful, false otherwise.
		/// </returns>
		protected internal bool WriteFile(string fileName, string archiveName, ByteStream input, long modified, int mode, ByteStream source)
		{
			// An existing path whose archive name ends in "/" is taken as a directory that is
			// already there: only its time is set when q is true, and nothing is written.
			if (!fileName.Equals("") && base.n && source == null)
			{
				fileName = RootFolder + fileName;
				base.m(fileName);
				if (FileExists(fileName))
				{
					if (!archiveName.EndsWith("/", StringComparison.Ordinal))
					{
						throw new EdiException(112, "Can't write file " + fileName + ": a directory of that name already exists.");
					}
					if (q)
					{
						new FileLocator(fileName).o(modified);
					}
					return true;
				}
			}
			try
			{
				return G(fileName, archiveName, input, modified, mode, false, source);
			}
			catch (IOException ex)
			{
				t(ex);
			}
			return false;
		}
		
		/// <summary> Determines whether an entry is excluded by its attributes or by the exclude specification.</summary>
		protected internal bool ShouldExtract(int index)
		{
			if (((ArchiveEntry) this.Entries[index]).t().Equals(""))
			{
				return false;
			}
			if ((Attributes & ((ArchiveEntry) this.Entries[index]).m()) != 0)
			{
				return true;
			}
			if (!jen.Equals(""))
			{
				string name = new FileLocator(((ArchiveEntry) this.Entries[index]).t()).S();
				string target = new FileLocator(jen).S();
				if (name.Equals(target))
				{
					return true;
				}
			}
			return MatchesAny(((ArchiveEntry) this.Entries[index]).t(), Password, true);
		}
		
		/// <summary> Checks that the file of an entry can be read.</summary>
		/// <returns>     True if the file could not be read, false otherwise.
		/// </returns>
		protected internal bool VerifyEntry(string fileName, int index)
		{
			if (((ArchiveEntry) this.Entries[index]).QF() != null)
			{
				if (((ArchiveEntry) this.Entries[index]).r().Length == 0)
				{
					throw new EdiException(124, "Must specify a compressed name when using the InputStream functionality.");
				}
				return false;
			}
			if (fileName.Equals(""))
			{
				return true;
			}
			if (new FileLocator(fileName).D())
			{
				return false;
			}
			try
			{
				// The file is only opened and closed to prove it can be read.
				if (L)
				{
					FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					stream.Close();
				}
				else
				{
					FileInputSource source = new FileInputSource(fileName);
					source.ZL();
				}
			}
			catch (IOException)
			{
				k("Could not open file for read.", 111, index, fileName);
				return true;
			}
			return false;
		}
		
		/// <summary> Marks the entries to handle and totals their size.</summary>
		/// <returns>     True if successful, false otherwise.
		/// </returns>
		protected internal bool ComputeSizes()
		{
			if (base.G())
			{
				Q(125, "Component is busy.");
			}
			w();
			jel = 0L;
			jem = 0L;
			
			// The flags are resized only when too short; each entry below Count is overwritten in
			// the loop.
			if (this.Skipped.Length < this.Entries.Count)
			{
				this.Skipped = new bool[this.Entries.Count];
			}
			for (int i = 0; i < this.Entries.Count; i++)
			{
				if (((ArchiveEntry) this.Entries[i]).r().Equals(""))
				{
					((ArchiveEntry) this.Entries[i]).l(D(((ArchiveEntry) this.Entries[i]).t()));
				}
				bool result = ShouldExtract(i);
				// Skipped is true for an entry that ShouldExtract marks as excluded, and only
				// entries that are not excluded add to jem.
				this.Skipped[i] = !result;
				if (!result)
				{
					if (((ArchiveEntry) this.Entries[i]).QF() != null)
					{
						jem += ((ArchiveEntry) this.Entries[i]).QF().s.Length;
					}
					else
					{
						jem += ((ArchiveEntry) this.Entries[i]).u();
					}
				}
			}
			return true;
		}
		
		protected internal override bool Validate()
		{
			if (base.G())
			{
				Q(125, "Component is busy.");
			}
			w();
			if (!base.Validate())
			{
				return false;
			}
			return ComputeSizes();
		}
		
		/// <summary> Handles every entry of the archive in turn.</summary>
		private void  ProcessEntries(bool selectedOnly)
		{
			jeb = 3;
			for (int i = 0; i < this.Entries.Count; i++)
			{
				if (jec)
				{
					break;
				}
				bool[] skip = new bool[1];
				// In RunExtraction a true Skipped flag marks an entry chosen by the file
				// specification, so skip is its negation; with selectedOnly false every entry
				// starts as not skipped.
				skip[0] = selectedOnly ? !this.Skipped[i] : false;
				// The root check runs before H so that H sees an entry already refused for leaving
				// the root folder.
				if (!StringUtil.Gp(RootFolder) && !h)
				{
					if (!IsInsideRoot(i))
					{
						skip[0] = true;
						V("File has relative path outside the root folder.", 136, i, ((ArchiveEntry) this.Entries[i]).t(), true);
					}
				}
				H(i, skip);
				if (skip[0])
				{
					continue;
				}
				// Entries whose attribute bits meet the excluded Attributes are passed over even
				// after selection, and e is not called for them.
				if ((((ArchiveEntry) this.Entries[i]).m() & Attributes) != 0)
				{
					continue;
				}
				PrepareEntry(i);
				try
				{
					if (IsOverwrite())
					{
						((ArchiveEntry) this.Entries[i]).j(D(((ArchiveEntry) this.Entries[i]).t()));
					}
					ProcessEntry(i);
				}
				catch (EdiException ex)
				{
					// jeb is 3 while entries are handled and 1 once the loop ends, including after
					// a break on jec.
					jeb = 1;
					k(ex.D(), ex.G(), i, ((ArchiveEntry) this.Entries[i]).t());
					jeb = 3;
				}
				e(i);
			}
			jeb = 1;
		}
		
		/// <summary>
		/// Prepends RootFolder and requires the resolved result to still start with the resolved
		/// root, so a name such as "../x" that climbs above the root fails.
		/// </summary>
		private bool IsInsideRoot(int index)
		{
			ArchiveEntry entry = (ArchiveEntry) this.Entries[index];
			string path = entry.t();
			
			if (!StringUtil.Gp(path))
			{
				path = RootFolder + path;
				return IsPathPrefix(RootFolder, path);
			}
			else
			{
				return true;
			}
		}
		
		protected internal bool IsNameSafe(int index)
		{
			ArchiveEntry entry = (ArchiveEntry) this.Entries[index];
			string name = entry.r();
			
			if (!StringUtil.Gp(name))
			{
				name = "./" + name;
				return IsPathPrefix(".", name);
			}
			else
			{
				return true;
			}
		}
		
		public static bool IsCaseInsensitiveOs()
		{
			bool value_Renamed = EmptyBytes.j();
			return value_Renamed;
		}
		
		public static bool IsPathPrefix(string b, string q)
		{
			FileLocator bs = new FileLocator(b);
			FileLocator rk = new FileLocator(q);
			
			try
			{
				string root = bs.S();
				string full = rk.S();
				if (IsCaseInsensitiveOs())
				{
					root = root.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					full = full.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}
				// A separator must follow the folder, so a sibling such as "root2" is not inside "root".
				if (!full.Equals(root) && root.Length > 0 && root[root.Length - 1] != ArchiveBase.jei
					&& root[root.Length - 1] != '/')
				{
					root = root + ArchiveBase.jei;
				}
				return full.StartsWith(root, System.StringComparison.Ordinal);
			}
			catch (System.IO.IOException)
			{
				return false;
			}
		}
		
		/// <summary>This method is called before every entry is handled.</summary>
		protected internal virtual void  PrepareEntry(int n)
		{
		}
		
		private void  RunExtraction(bool selectedOnly, string files)
		{
			try
			{
				jec = false;
				if (base.G())
				{
					Q(125, "Component is busy.");
				}
				
				// Prepare runs only when jeb is not 1; Initialize runs on every call.
				if (jeb != 1)
				{
					Prepare();
				}
				Initialize();
				jel = 0L;
				jem = 0L;
				
				if (selectedOnly)
				{
					// The array only grows, so flags at and past Entries.Count may hold values
					// from an earlier run.
					if (this.Skipped.Length < this.Entries.Count)
					{
						this.Skipped = new bool[this.Entries.Count];
					}
					for (int i = 0; i < this.Entries.Count; i++)
					{
						this.Skipped[i] = MatchesAny(((ArchiveEntry) this.Entries[i]).r(), files, false) &&
						                  !MatchesAny(((ArchiveEntry) this.Entries[i]).r(), Password, false);
						if (this.Skipped[i])
						{
							jem += ((ArchiveEntry) this.Entries[i]).u();
						}
					}
				}
				else
				{
					for (int i = 0; i < this.Entries.Count; i++)
					{
						jem += ((ArchiveEntry) this.Entries[i]).u();
					}
				}
				
				ProcessEntries(selectedOnly);
				Finish();
			}
			catch (System.Exception ex)
			{
				this.Entries.Clear();
				w();
				t(ex);
			}
		}
		
		/// <summary>Handles all the entries of the archive.</summary>
		public virtual void  Test()
		{
			RunExtraction(false, "");
		}
		
		/// <summary> Handles the entries that match the given file specification.</summary>
		public virtual void  ExtractTo(string files)
		{
			RunExtraction(true, files);
		}
		
		/// <summary> Adds a file or directory as an entry and recurses through directories.</summary>
		/// <param name="name">The file name.</param>
		/// <param name="arcname">The name of the file in the archive.</param>
		/// <param name="existing">Paths of the entries already present.</param>
		/// <param name="file">The file as passed in, or null.</param>
		/// <param name="isDir">True if the file is a directory.</param>
		/// <param name="recurse">Whether or not to recurse on this file.</param>
		protected internal void  AddFile(string name, string arcname, NodeList existing, FileLocator file, bool isDir, bool recurse)
		{
			if (file == null)
			{
				file = new FileLocator(name);
				isDir = file.D();
			}
			string fullName = file.S();
			
			if (!jen.Equals(""))
			{
				string target = new FileLocator(jen).S();
				if (fullName.Equals(target))
				{
					return;
				}
			}
			
			// Paths already in the list are skipped; each path added here joins the list.
			if (existing.Contains(fullName))
			{
				return;
			}
			// A directory with an empty archive name gets no entry of its own, but its children
			// are still walked.
			if (!isDir || arcname.Length > 0)
			{
				existing.Add(fullName);
				AddNewEntry();
				// Directory entries always end in a separator so they can be told apart from files
				// of the same name.
				if (isDir && !EndsWithSeparator(arcname))
				{
					arcname = arcname + '/';
				}
				((ArchiveEntry) this.Entries[this.Entries.Count - 1]).l(arcname);
				((ArchiveEntry) this.Entries[this.Entries.Count - 1]).j(name);
				int attrs = V(file, isDir);
				((ArchiveEntry) this.Entries[this.Entries.Count - 1]).B(new AttributeConverter(attrs).YII());
			}
			
			if (isDir && recurse)
			{
				FileLocator dir = file.i();
				string[] children = dir.fo();
				// A directory that cannot be listed ends the walk of that branch quietly.
				if (children == null)
				{
					return;
				}
				for (int i = 0; i < children.Length; i++)
				{
					string childName = AppendSeparator(name) + children[i];
					string childArcname = AppendSeparator(arcname) + children[i];
					AddFile(childName, childArcname, existing, null, false, recurse);
				}
			}
		}
		
		/// <summary>Adds a new entry to the Entries list.</summary>
		protected internal virtual void  AddNewEntry()
		{
			this.Entries.Add(new ArchiveEntry());
		}
		
		/// <summary> Ensures that a String ends in a file separator.</summary>
		private static string AppendSeparator(string s)
		{
			// An empty string stays empty, so children of a root-level directory get bare names
			// instead of names starting with a separator.
			if (s.Length == 0)
			{
				return "";
			}
			else
			{
				char c = s[s.Length - 1];
				if (c == ArchiveBase.jei || c == '/')
				{
					return s;
				}
				else
				{
					return s + ArchiveBase.jei;
				}
			}
		}
		
		/// <summary> Adds the files of a directory that match a pattern.</summary>
		/// <param name="pattern">The file name pattern.</param>
		/// <param name="dir">The directory to search.</param>
		/// <param name="arcPrefix">The archive path of the directory.</param>
		/// <param name="existing">Paths of the entries already present.</param>
		protected internal void  CollectFiles(string pattern, string dir, string arcPrefix, NodeList existing)
		{
			// An empty directory means the current directory.
			if (dir.Equals(""))
			{
				dir = ".";
			}
			FileLocator folder = new FileLocator(dir).i();
			string[] names = folder.fo();
			
			if (names == null)
			{
				return;
			}
			
			for (int i = 0; i < names.Length; i++)
			{
				if (jec)
				{
					break;
				}
				nO(0);
				string path = dir;
				char last = dir[dir.Length - 1];
				if (last != ArchiveBase.jei && last != '/')
				{
					path = path + ArchiveBase.jei;
				}
				path += names[i];
				FileLocator file = new FileLocator(path);
				bool isDir = file.D();
				
				// Subdirectories are only entered when Recurse is set; a matching one is added
				// with a trailing '/', and its contents are searched whether or not the directory
				// name itself matched.
				if (isDir)
				{
					if (this.Recurse)
					{
						if (MatchesPattern(names[i], pattern))
						{
							AddFile(path, arcPrefix + names[i] + '/', existing, file, isDir, false);
						}
						CollectFiles(pattern, path, arcPrefix + names[i] + '/', existing);
					}
				}
				else
				{
					if (MatchesPattern(names[i], pattern))
					{
						AddFile(path, arcPrefix + names[i], existing, file, isDir, false);
					}
				}
			}
		}
		
		/// <summary> Adds the files given by a single file name or pattern.</summary>
		protected internal void  AddPattern(string spec, NodeList existing)
		{
			// A plain name goes through AddFile, which recurses into directories; a pattern is
			// matched against the files of the directory it names.
			if (!HasWildcard(spec))
			{
				AddFile(r(spec), D(r(spec)), existing, null, false, this.Recurse);
			}
			else
			{
				CollectFiles(D(spec), base.X(spec), "", existing);
			}
		}
		
		private NodeList GetEntryPaths()
		{
			NodeList c = new NodeList();
			for (int i = 0; i < this.Entries.Count; i++)
			{
				c.Add(new FileLocator(((ArchiveEntry) this.Entries[i]).t()).S());
			}
			return c;
		}
		
		/// <summary> Adds the files of a '|' separated list of file names or patterns.</summary>
		public void  AddSpecification(string files)
		{
			if (base.G())
			{
				Q(125, "Component is busy.");
			}
			try
			{
				w();
				// The paths are taken once before adding, so they guard against entries that were
				// present before this call.
				NodeList existing = GetEntryPaths();
				StatusLineReader tokens = new StatusLineReader(files, "|");
				while (tokens.u() && !jec)
				{
					AddPattern(tokens.y().Trim(), existing);
				}
				// When jec stops the walk, everything is reset, including the entries added before
				// the stop.
				if (jec)
				{
					Reset();
				}
			}
			catch (IOException ex)
			{
				t(ex);
			}
		}
		
		public virtual void  Reset()
		{
			// Extract runs first, while the old values are still set, and the entries are cleared
			// after it.
			Extract("");
			this.Entries.Clear();
			SetExcludedAttributes(0);
			H(false);
			l(false);
			SetPassword("");
			SetMessage("");
			SetVerbose(true);
			SetRecurse(true);
			B("");
			jec = false;
		}
		
		public override void  Dispose(bool disposing)
		{
			Reset();
			base.Dispose(disposing);
		}
		
		/// <summary> Determines whether a name matches any of a '|' separated list of names or patterns.</summary>
		/// <param name="name">The name to check.</param>
		/// <param name="patterns">The '|' separated names or patterns.</param>
		/// <param name="resolvePaths">Whether directory parts are resolved to full paths first.</param>
		protected internal bool MatchesAny(string name, string patterns, bool resolvePaths)
		{
			// Empty items in the list are ignored, so "a.txt||b.txt" checks two names.
			StatusLineReader tokens = new StatusLineReader(patterns, "|");
			while (tokens.u())
			{
				string pattern = tokens.y().Trim();
				if (pattern.Length == 0)
				{
					continue;
				}
				if (resolvePaths)
				{
					if (!base.X(pattern).Equals(""))
					{
						try
						{
							string dir = new FileLocator(base.X(pattern)).S();
							if (!EndsWithSeparator(dir))
							{
								dir = dir + ArchiveBase.jei;
							}
							pattern = dir + D(pattern);
						}
						catch (System.IO.IOException)
						{
							continue;
						}
					}
					if (!base.X(name).Equals(""))
					{
						try
						{
							string dir = new FileLocator(base.X(name)).S();
							if (!EndsWithSeparator(dir))
							{
								dir = dir + ArchiveBase.jei;
							}
							name = dir + D(name);
						}
						catch (System.IO.IOException)
						{
							continue;
						}
					}
				}
				if (PathEquals(name, pattern))
				{
					return true;
				}
				// A pattern that ends in a separator matches as a folder prefix: "docs/" matches
				// "docs/a.txt", and also the bare name "docs" with either separator added.
				if (EndsWithSeparator(pattern))
				{
					if (pattern.Length <= name.Length)
					{
						if (PathEquals(StringUtil.k(name, 0, pattern.Length), pattern))
						{
							return true;
						}
					}
					else if (!EndsWithSeparator(name))
					{
						if (PathEquals(name + "\\", pattern) || PathEquals(name + "/", pattern))
						{
							return true;
						}
					}
				}
				string patternName = D(pattern);
				// A pattern with a directory part needs the same directory, or a subdirectory of
				// it when Recurse is set and the pattern has wildcards, before the file names are
				// compared.
				if (!patternName.Equals(pattern))
				{
					if (PathEquals(base.X(pattern), base.X(name)) ||
					    (this.Recurse && StartsWithPath(base.X(name), base.X(pattern)) && HasWildcard(pattern)))
					{
						string fileName = D(name);
						if (fileName.Length > 0)
						{
							if (MatchesPattern(fileName, patternName))
							{
								return true;
							}
						}
					}
				}
				else
				{
					if (HasWildcard(pattern) && MatchesPattern(D(name), pattern))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		protected internal bool PathEquals(string a, string b)
		{
			// Both sides use '/' as separator before comparing, so "a\b" and "a/b" are equal where
			// jei is '\'.
			a = a.Replace(ArchiveBase.jei, '/');
			b = b.Replace(ArchiveBase.jei, '/');
			if (!y())
			{
				a = a.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				b = b.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			}
			return a.Equals(b);
		}
		
		protected internal bool StartsWithPath(string a, string b)
		{
			if (!y())
			{
				a = a.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				b = b.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			}
			return a.StartsWith(b, System.StringComparison.Ordinal);
		}
		
		protected internal bool MatchesPattern(string name, string pattern)
		{
			if (!y())
			{
				name = name.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				pattern = pattern.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			}
			return FileMaskMatcher.G(name, pattern);
		}
		
		/// <summary> Determines whether a file name contains wildcard characters.</summary>
		protected internal bool HasWildcard(string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '?' || c == '*')
				{
					return true;
				}
				// A '[' preceded by a backslash is literal: "a\[1]" has no wildcard, while "a[1]"
				// has one.
				if (c == '[')
				{
					if (!(i != 0 && s[i - 1] == '\\'))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		protected internal bool FileExists(string name)
		{
			bool value_Renamed = new FileLocator(name).D();
			return value_Renamed;
		}
		
		protected internal bool EndsWithSeparator(string s)
		{
			if (s.Length == 0)
			{
				return false;
			}
			char c = s[s.Length - 1];
			// Both separators count on any platform; an empty string never ends in one.
			return c == '/' || c == '\\';
		}
		
		protected internal override bool IsAvailable()
		{
			return true;
		}
		
		protected internal static int BufferSize = 256;
	}
}
