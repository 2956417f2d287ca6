/*
 * Reads a krb5-style configuration file one character at a time, builds a tree of named sections
 * and key/value relations from it, and answers Kerberos lookups (default realm, allowed encryption
 * types, KDC hosts) from that tree. Krb5ConfigParser runs a state machine and reports each section
 * start, section end, tag and value to an ILogSink. ConfigTreeBuilder is the sink that turns these
 * calls into ConfigSection and ConfigRelation objects. Krb5Config creates a new parser and tree on
 * every lookup, so nothing is cached between calls. KerberosPropertyMapper copies Kerberos
 * settings into a row, and KerberosErrorBuilder turns visited name/value pairs into exceptions.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace QueryRewriting
{
	/// <summary>
	/// The ChunkDecoder created in the constructor feeds ProcessChar through the
	/// ICharWriter.WriteChars callback. The sink receives BeginSection as LogInfo, EndSection as
	/// FlushLog, SetTag as LogWarning and SetValue as LogError. With a null sink every callback
	/// does nothing.
	/// </summary>
	internal sealed class Krb5ConfigParser : ICharWriter
	{
		/// <summary>
		/// Current state of the character machine: 0 before any section, 1 inside a [header], 2
		/// between relations, 3 reading a tag, 4 after a tag waiting for '=', 5 reading a value, 6
		/// and 7 skipping a '#' comment (back to 0 or 2), 8 reading a directive word, 9 and 10
		/// reading an include or includedir argument, 11 skipping an unknown directive line.
		/// </summary>
		private int state;

		private ILogSink sink;

		private ChunkDecoder decoder;

		private TextBuilder buffer;

		/// <summary>
		/// Starts at -1 and only goes up, once per ']'. It only tells whether a bracketed section
		/// has been opened, which decides whether a previous section must be closed before a new
		/// header and at end of input.
		/// </summary>
		private int sectionDepth;

		/// <summary>
		/// Directories tried for include arguments that have no directory part. It is null until
		/// AddContent is first called, and each child parser created for an include gets the same
		/// value.
		/// </summary>
		private ResultList<string> includeDirectories;

		/// <summary>
		/// Set by a '{' that directly follows '%' in a value, so the matching '}' stays in the
		/// value and does not close a section. For example, 'a = %{x}' yields the value '%{x}'.
		/// </summary>
		private bool inVariable = false;

		/// <summary>
		/// Last tag passed to SetTag; it is only read for the missing-'=' error text and is only
		/// updated when a sink is present.
		/// </summary>
		private string currentTag = "";

		public Krb5ConfigParser(ILogSink logSink) { 
			this.sink = logSink; 
			// The decoder calls back into WriteChars on this instance, which is how decoded
			// characters reach ProcessChar.
			this.decoder = new ChunkDecoder(1024, this); 
			this.state = 0; 
			this.sectionDepth = -1; 
			this.buffer = new TextBuilder(100); 
		}

		/// <summary>
		/// Appends a search directory for include arguments. Duplicates are kept, and directories
		/// are searched in the order they were added.
		/// </summary>
		public void AddContent(string directory) { 
			if (this.includeDirectories == null) 
				this.includeDirectories = new ResultList<string>(); 
			this.includeDirectories.Add(directory); 
		}

		public void LoadFile(string file) {
			ConfigPath path = new ConfigPath(file);
			// Fail throws, so parsing never starts when StringUtil2.q(path) or path.W() is false.
			// IncludeFile instead returns quietly when the same q check fails.
			if (!StringUtil2.q(path) || !path.W()) 
				Fail("Unable to open the file '" + file + "'");
			// When the value from D() on path.O() is non-empty, it is passed to AddContent, so it
			// becomes one of the directories IncludeFile tries.
			string directory = (path = new ConfigPath(file).O()).D();
			if (directory != null && directory.Length > 0) 
				this.AddContent(directory);
			this.ParseFile(file);
		}

		public void ParseStream(StreamAdapter stream) {
			byte[] chunk = new byte[1024];
			int count;
			// Reads 1024-byte chunks until ReadInto returns a negative count. A count of 0 is
			// still passed to the decoder, and the loop goes on.
			while ((count = stream.ReadInto(chunk)) > -1) 
				this.decoder.U(chunk, 0, count);
			// A last value line with no line end is still in the buffer in state 5, so it is
			// emitted here. Pending text in any other state is not emitted.
			if (this.buffer.D() > 0) 
				switch (this.state) { 
					case 5: 
						this.SetValue(this.buffer.ToString()); 
						this.buffer.k(0); 
						this.state = 2; 
						break; 
				}
			// Only one EndSection is issued here, for the section still open at end of input.
			if (this.sectionDepth > -1) 
				this.EndSection();
		}
	
		public void ParseFile(string file) { 
			TestFileReader reader = new TestFileReader(file); 
			// The reader is closed even when parsing throws, for example from Fail.
			try { this.ParseStream(reader); } finally { reader.CloseStream(); } 
		}

		public void ProcessChar(char c) {
			char last;
			string command, file;
			switch (this.state) {
				case 0: 
					// Before the first section, whitespace is skipped, '[' starts a header and '#'
					// a comment. Any other character starts a directive word, because the else
					// pairs with the '#' test.
					if (!IsWhitespace(c)) 
						if ('[' == c) this.state = 1; else 
						if ('#' == c) this.state = 6; 
					else {
						this.buffer.Md(c); 
						this.state = 8; 
					}
					break; 
				case 1: 
					// On ']' the previous bracketed section, if any, is closed first, so bracketed
					// sections never nest. The collected name, e.g. 'realms' from '[realms]', is
					// reported, and the buffer is reused for the first tag.
					if (']' == c) { 
						if (this.sectionDepth > -1) 
							this.EndSection(); 
						this.sectionDepth++; 
						this.BeginSection(this.buffer.ToString()); this.buffer.k(0); this.state = 2; 
					} else 
						this.buffer.Md(c); 
					break; 
				case 2: 
					// Between relations, '#' starts a comment only when no tag text is pending,
					// '[' starts a new header and '}' closes a brace-opened subsection. Anything
					// else begins a tag.
					if (!IsWhitespace(c)) 
						if ('#' == c && this.buffer.D() == 0) this.state = 7; else 
						if ('[' == c) this.state = 1; else 
						if ('}' == c) { this.EndSection(); this.state = 2; } else {
							this.buffer.Md(c); 
							this.state = 3; 
						}
					break; 
				case 3: 
					// A tag must end on its own line with '=' or a blank. For 'kdc = host1', the
					// blank after 'kdc' reports the tag and moves to state 4, which then requires
					// '='.
					if (IsLineEnd(c)) 
						Fail("Invalid format. It expects no EOL in tag name."); 
					if ('=' == c) { 
						this.SetTag(this.buffer.ToString()); 
						this.buffer.k(0); 
						this.state = 5; 
					} else 
					if (IsBlank(c)) { 
						this.SetTag(this.buffer.ToString()); 
						this.buffer.k(0); 
						this.state = 4; 
					} else 
						this.buffer.Md(c); 
					break; 
				case 4: 
					// Only blanks may come between a tag and '='. Any other character, a line end
					// included, triggers Fail.
					if (IsBlank(c)) 
						break; 
					if ('=' == c) 
						this.state = 5; 
					else 
						Fail("Invalid format. It expects a '=' but found '" + c + "'. Tag is: " + this.currentTag); 
					break; 
				case 5: 
					// Only leading blanks are skipped; blanks later in the value are kept, so 'kdc
					// = a b' yields 'a b'.
					if (IsBlank(c) && this.buffer.D() == 0) 
						break; 
					if ('{' == c) { 
						if (this.buffer.D() > 0) { 
							last = this.buffer.c(this.buffer.D() - 1); 
							if ('%' == last) { 
								this.inVariable = true; 
								this.buffer.Md(c); 
								break; 
							} 
						} 
						// A '{' not preceded by '%' opens a subsection. BeginSection(null) makes
						// ConfigTreeBuilder name it after the tag it takes with tags.D(), as in
						// 'EXAMPLE.COM = {'.
						this.BeginSection(null); 
						this.state = 2; 
						break; 
					} 
					if ('}' == c) { 
						if (this.inVariable) { 
							this.buffer.Md(c); 
							this.inVariable = false; 
							break; 
						} 
						// A '}' outside a variable drops any text gathered before it on the line
						// and closes the current subsection.
						this.buffer.k(0); 
						this.EndSection(); 
						this.state = 2; 
						break; 
					} 
					// A line end completes the relation. The tag was reported earlier through
					// SetTag, and the sink pairs the two.
					if (IsLineEnd(c)) { 
						this.SetValue(this.buffer.ToString()); 
						this.buffer.k(0); 
						this.state = 2; 
						break; 
					} 
					this.buffer.Md(c); 
					break; 
				case 6: 
					if (IsLineEnd(c)) 
						this.state = 0; 
					break; 
				case 7: 
					if (IsLineEnd(c)) 
						this.state = 2; 
					break; 
				case 8: 
					// The directive word ends at the first blank and picks the state for its
					// argument. Unknown words skip to the line end and then go on as if inside a
					// section (state 2).
					if (IsBlank(c)) { 
						command = this.buffer.ToString(); 
						this.buffer.k(0); 
						if (StringHelper.F(command, "includedir")) 
							this.state = 10; 
						else if (StringHelper.F(command, "include")) 
							this.state = 9; 
							else this.state = 11; 
						break; 
					} 
					// A directive word that runs into a line end has no argument, so parsing
					// fails.
					if (IsLineEnd(c)) 
						Fail("Invalid 'include' command. It expects a filename."); 
					this.buffer.Md(c); 
					break; 
				case 9: 
					// The argument runs to the line end and keeps any extra blanks after the first
					// one. On a CRLF line the '\r' ends it, and state 0 skips the '\n' as
					// whitespace.
					if (!IsLineEnd(c)) { 
						this.buffer.Md(c); 
						break; 
					} 
					file = this.buffer.ToString(); 
					this.buffer.k(0); 
					this.IncludeFile(file); 
					this.state = 0; 
					break; 
				case 10: 
					if (!IsLineEnd(c)) { 
						this.buffer.Md(c); 
						break; 
					} 
					file = this.buffer.ToString(); 
					this.buffer.k(0); 
					// Each file from the directory goes through IncludeFile and so gets its own
					// child parser.
					this.IncludeDirectory(file); 
					this.state = 0; 
					break; 
				case 11: 
					if (IsLineEnd(c)) 
						this.state = 2; 
					break; 
			}
		}

		/// <summary>
		/// end is exclusive, and a null array is ignored.
		/// </summary>
		public void WriteChars(char[] chars, int start, int end) { if (chars != null) for (int j = start; j < end; j++) this.ProcessChar(chars[j]); }

		private void BeginSection(string name) { if (this.sink != null) this.sink.LogInfo(name); }

		private void EndSection() { if (this.sink != null) this.sink.FlushLog(); }

		private void SetTag(string tag) { if (this.sink != null) { this.sink.LogWarning(tag); this.currentTag = tag; } }

		private void SetValue(string value) { if (this.sink != null) this.sink.LogError(value); }

		private void IncludeFile(string file) {
			ConfigPath path = new ConfigPath(file); string fileName = path.I(), directory = path.D();
			// An argument whose directory part fails StringUtil2.CZ is tried in each include
			// directory in order. The first candidate for which StringUtil2.q is true replaces the
			// path; otherwise the argument is used as given.
			if (StringUtil2.CZ(directory) && this.includeDirectories != null) 
				for (int j = 0; j < this.includeDirectories.ra(); j++) { 
					ConfigPath candidate = new ConfigPath(StringUtil2.X(this.includeDirectories.LB(j), fileName)); 
					if (StringUtil2.q(candidate)) 
					{ 
						path = candidate; 
						break; 
					} 
				}
			// Arguments that fail StringUtil2.q, or for which path.F() is true, are skipped
			// without error.
			if (!StringUtil2.q(path) || path.F()) 
				return;
			try 
			{ 
				// A separate parser with its own state reads the included file but reports to the
				// same sink, so its sections land in the same tree. At its own end of input it
				// closes its last section.
				this.CreateChild().ParseFile(path.A()); 
			} 
			finally 
			{ 
				// The including parser goes back to state 0 after the include, even when the child
				// throws.
				this.state = 0; 
			}
		}

		private void IncludeDirectory(string directory) {
			ConfigPath path = new ConfigPath(directory);
			// Does nothing unless StringUtil2.q(path) and path.F() are both true. The files from
			// path.Z() are included in the order they are returned.
			if (!StringUtil2.q(path) || !path.F()) return;
			string[] files = path.Z();
			if (files != null)
				for (int j = 0; j < files.Length; j++) this.IncludeFile(files[j]);
		}

		/// <summary>
		/// The child shares the sink and includeDirectories but starts with state 0 and
		/// sectionDepth -1.
		/// </summary>
		private Krb5ConfigParser CreateChild() { Krb5ConfigParser child = new Krb5ConfigParser(this.sink); child.includeDirectories = this.includeDirectories; return child; }

		/// <summary>
		/// Always throws, which ends the parse in progress.
		/// </summary>
		private static void Fail(string message) { throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(message)); }

		/// <summary>
		/// Whitespace here means only space, tab, CR and LF.
		/// </summary>
		private static bool IsWhitespace(char c) { bool result = IsBlank(c) || IsLineEnd(c); return result; }

		private static bool IsBlank(char c) { bool result = ' ' == c || '\t' == c; return result; }

		private static bool IsLineEnd(char c) { bool result = '\r' == c || '\n' == c; return result; }

	}

	/// <summary>
	/// ILogSink that turns parser calls into ConfigSection trees. LogInfo hands a new section to
	/// sections.R, and LogWarning hands a tag to tags.R. LogError pairs the tag from tags.D() with
	/// the section from sections.A(). FlushLog either stores a section as a root or adds it to a
	/// parent.
	/// </summary>
	internal sealed class ConfigTreeBuilder : ILogSink
	{
		private ItemStack<string> tags;
		private ItemStack<ConfigSection> sections;
		private PropertyDictionary<string, ConfigSection> roots;

		public ConfigTreeBuilder() {
			this.tags = new ItemStack<string>();
			this.sections = new ItemStack<ConfigSection>();
			this.roots = new PropertyDictionary<string, ConfigSection>();
		}

		public void LogInfo(string name) {
			// A null name comes from a '{' in a value, so the subsection takes the tag from
			// tags.D(). For example, 'EXAMPLE.COM = {' gives a section named 'EXAMPLE.COM'.
			if (name == null) { 
				string tag = this.tags.D(); 
				ConfigSection section = new ConfigSection(tag); 
				this.sections.R(section); 
			} else { 
				ConfigSection section = new ConfigSection(name); 
				this.sections.R(section); 
			}
		}

		public void FlushLog() { 
			int depth = this.sections.I(); 
			// When sections.I() is 1, the section from sections.D() is stored in roots under its
			// name. Otherwise it is added to the section from sections.A().
			if (depth == 1) { 
				ConfigSection section = this.sections.D(); 
				this.roots.W(section.GetName(), section); 
			} else { 
				ConfigSection child = this.sections.D(); 
				ConfigSection parent = this.sections.A(); 
				parent.AddSubsection(child); 
			}
		}

		public void LogWarning(string tag) { this.tags.R(tag); }

		public void LogError(string value) { string tag = this.tags.D(); ConfigSection section = this.sections.A(); section.AddRelation(tag, value); }

		/// <summary>
		/// Only sections stored in roots can be found, and a null name returns null.
		/// </summary>
		public ConfigSection FindSection(string name) { ConfigSection section; if (name != null) { section = this.roots.Y(name); } else { section = null; } return section; }

	}

	/// <summary>
	/// Named node that holds relations in arrival order, with duplicate keys allowed, plus its
	/// child sections.
	/// </summary>
	internal sealed class ConfigSection
	{
		private string name;

		private ResultList<ConfigRelation> relations;

		private ResultList<ConfigSection> subsections;

		public ConfigSection(string sectionName) { name = sectionName; this.relations = new ResultList<ConfigRelation>(); this.subsections = new ResultList<ConfigSection>(); }

		public string GetName() { string result = name; return result; }

		public ResultList<ConfigSection> GetSubsections() { ResultList<ConfigSection> result = this.subsections; return result; }

		public ResultList<ConfigRelation> GetRelations() { ResultList<ConfigRelation> result = this.relations; return result; }

		public bool HasSubsections() { bool result; if (this.subsections.ra() > 0) { result = true; } else { result = false; } return result; }

		public void AddRelation(string key, string value) { relations.Add(new ConfigRelation(key, value)); }

		public void AddSubsection(ConfigSection section) { this.subsections.Add(section); }

		/// <summary>
		/// A null key collects nothing. A null sectionName collects from this section's own
		/// relations. Otherwise the subsections are searched depth-first for sections with that
		/// name; each match contributes its relations, and the search does not descend into a
		/// match.
		/// </summary>
		public void CollectValues(string sectionName, string key, ResultList<string> values) { if (key == null) return; if (sectionName == null) CollectFromRelations(this.relations, key, values); else if (HasSubsections()) CollectFromSections(this.subsections, sectionName, key, values); }

		private static void CollectFromSections(ResultList<ConfigSection> sections, string sectionName, string key, ResultList<string> values) {
			ConfigSection section = null;
			for (int j = 0; j < sections.ra(); j++) { section = sections.LB(j); if (section.GetName().Equals(sectionName)) CollectFromRelations(section.GetRelations(), key, values); else if (section.HasSubsections()) CollectFromSections(section.GetSubsections(), sectionName, key, values); }
		}

		private static void CollectFromRelations(ResultList<ConfigRelation> relations, string key, ResultList<string> values) {
			// Every relation with an equal key contributes, in order, so repeated 'kdc' lines
			// yield several values.
			ConfigRelation relation = null; for (int j = 0; j < relations.ra(); j++) { relation = relations.LB(j); if (relation.GetKey().Equals(key)) values.Add(relation.GetValue()); }
		}

	}

	internal sealed class ConfigRelation
	{
		private string key;

		private string value;

		public ConfigRelation(string relationKey, string relationValue) { this.key = relationKey; this.value = relationValue; }

		public string GetKey() { string result = this.key; return result; }

		public string GetValue() { string result = this.value; return result; }
	}

	/// <summary>
	/// Forwards to output.Log under LogCategory.AuthKerberos, with level 0 for Delete, the given
	/// level for Add and 3 for Drop. The detail argument is not forwarded.
	/// </summary>
	internal class LogTarget : IItemStore
	{
		private IOutputSink output;
		
	    public void Delete(int code, string message) { if (this.output != null) this.output.Log(0, LogCategory.AuthKerberos, "Error code: " + code + "Error message: " + message, new object[0]); }
		
	    public void Add(int level, string message, string detail) { if (this.output != null) this.output.Log(level, LogCategory.AuthKerberos, message, new object[0]); }

		public void Drop(int code, string message) { if (this.output != null) this.output.Log(3, LogCategory.AuthKerberos, message, new object[0]); }
	}

	internal class Krb5Config
	{
		private IOutputSink log;
		/// <summary>
		/// This order is the default order of the comma-joined list from GetAllowedEncryptionTypes,
		/// and it also filters configured names.
		/// </summary>
		private static string[] SupportedEncryptionTypes = new string [] { "aes256-cts-hmac-sha1-96", "aes128-cts-hmac-sha1-96", "rc4-hmac", "des-cbc-md5" };

		public string GetDefaultRealm() {
			string realm = null;
			string path = this.GetConfigPath();
			// Without a path passing StringUtil2.D the realm stays null. Unlike in
			// GetAllowedEncryptionTypes, parse errors are logged and then rethrown.
			if (!StringUtil2.D(path))
				return realm;
			try {
				ConfigTreeBuilder tree = new ConfigTreeBuilder();
				Krb5ConfigParser parser = new Krb5ConfigParser(tree);
				parser.LoadFile(path);
				ConfigSection section = tree.FindSection("libdefaults");
				if (section != null) { 
					ResultList<ConfigRelation> relations = section.GetRelations(); 
					RowEnumerator<ConfigRelation> enumerator = relations.c(); 
					try { 
						while (enumerator.MoveNext()) { 
							ConfigRelation relation = enumerator.Current; 
							// The first 'default_realm' relation in the root 'libdefaults' section
							// wins, matched with StringUtil2.uQ.
							if (StringUtil2.uQ(relation.GetKey(), "default_realm")) { 
								realm = relation.GetValue(); 
								break; 
							} 
						} 
					} finally { if (enumerator != null) ((System.IDisposable)enumerator).Dispose(); } 
				}
			} catch (System.Exception ex) {
				if (this.log != null) 
					this.log.Log(3, LogCategory.AuthKerberos, "Parse krb5conf({0}) failed. Exception: {1}", new object [] { path, StringUtil2.xq(ex) }); 
				throw ExceptionConverter.ConvertToBase(ex);
			}
			return realm;
		}
		
	    public string GetAllowedEncryptionTypes() {
			string types = StringUtil2.kj(",", Krb5Config.SupportedEncryptionTypes);
			string path = this.GetConfigPath();
			if (!StringUtil2.D(path))
				return types;
			try {
				// The set removes duplicates across the three keys. Its enumeration order decides
				// the joined order, which need not follow the file.
				System.Collections.Generic.HashSet<string> allowed = new System.Collections.Generic.HashSet<string>();
				ConfigTreeBuilder tree = new ConfigTreeBuilder();
				Krb5ConfigParser parser = new Krb5ConfigParser(tree);
				parser.LoadFile(path);
				ConfigSection section = tree.FindSection("libdefaults");
				if (section != null) { 
					ResultList<ConfigRelation> relations = section.GetRelations(); 
					RowEnumerator<ConfigRelation> enumerator = relations.c(); 
					try { 
						while (enumerator.MoveNext()) { 
							ConfigRelation relation = enumerator.Current; 
							// Names from all three keys are merged. Each value is split by
							// StringUtil2.Ue on ' ', and only names that StringUtil2.uo finds in
							// SupportedEncryptionTypes are kept.
							if (StringUtil2.uQ(relation.GetKey(), "default_tgs_enctypes") || StringUtil2.uQ(relation.GetKey(), "default_tkt_enctypes") || StringUtil2.uQ(relation.GetKey(), "permitted_enctypes")) { 
								string[] names = StringUtil2.Ue(relation.GetValue(), false, " "); 
								for (int j = 0; j < names.Length; j++) 
									if (StringUtil2.uo(Krb5Config.SupportedEncryptionTypes, names[j])) 
										allowed.Add(names[j]); 
							} 
						} 
					} finally { if (enumerator != null) ((System.IDisposable)enumerator).Dispose(); } 
				}
				// If nothing usable was configured, the full default list is returned. Errors are
				// logged and swallowed, so a value is still returned after a failed parse.
				if (allowed.Count != 0)
					types = string.Join(",", allowed); 
			} catch (System.Exception ex) {
				if (this.log != null) 
					this.log.Log(3, LogCategory.AuthKerberos, "Parse krb5conf({0}) failed. Exception: {1}", new object [] { path, StringUtil2.xq(ex) }); 
			}
			return types;
		}

		public ResultList<string> GetKdcHosts(string realm) {
			ResultList<string> hosts = new ResultList<string>();
			string path = this.GetConfigPath();
			// An empty result raises the KdcNotFound error; this includes a path that fails
			// StringUtil2.D. That error is itself logged and rethrown through ConvertToBase.
			try { if (StringUtil2.D(path)) hosts = this.ReadKdcHosts(realm, path); if (hosts.ra() == 0) throw Krb5Config.KdcNotFound(realm); } catch (System.Exception ex) { if (this.log != null) this.log.Log(3, LogCategory.AuthKerberos, "Parse krb5conf({0}) failed. Exception: {1}", new object [] { path, StringUtil2.xq(ex) }); throw ExceptionConverter.ConvertToBase(ex); }
			return hosts;
		}

		public virtual string GetConfigPath() {
			string path = System.Environment.GetEnvironmentVariable("KRB5_CONFIG");
			// KRB5_CONFIG is used unless StringUtil2.CZ or StringUtil2.D rejects it. Then
			// StringUtil2.b() picks the location, and if it starts with neither 'Windows' nor
			// 'Unix', the environment value is returned unchanged.
			if (StringUtil2.CZ(path) || !StringUtil2.D(path)) {
				string system = StringUtil2.b();
				if (system.StartsWith("Windows")) path = "C:\\ProgramData\\MIT\\Kerberos5\\krb5.ini"; else if (system.StartsWith("Unix")) path = "/etc/krb5.conf";
			}
			return path;
		}

		/// <summary>
		/// Builds service + '/' + host, where host is the url's host replaced by the HostName from
		/// Dns.GetHostEntry. A bad url, a failed lookup or an empty host yields null.
		/// </summary>
		public static string BuildServicePrincipal(string url, string service) {
			try {
				System.Uri uri = new System.Uri(url);
				string host = uri.Host;
				System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry(host);
				if (entry != null)
					host = entry.HostName;
				if (!string.IsNullOrEmpty(host))
					return service + "/" + host;
			} catch (System.Exception) {}
			return null;
		}

		private ResultList<string> ReadKdcHosts(string realm, string path) {
			ConfigTreeBuilder tree = new ConfigTreeBuilder();
			Krb5ConfigParser parser = new Krb5ConfigParser(tree);
			parser.LoadFile(path);
			ConfigSection section = tree.FindSection("realms");
			ResultList<string> hosts = new ResultList<string>();
			// 'kdc' values for the realm come before 'master_kdc' values in the result.
			if (section != null) { section.CollectValues(realm, "kdc", hosts); section.CollectValues(realm, "master_kdc", hosts); }
			return hosts;
		}

		private static System.Exception KdcNotFound(string realm) {
			string message = "Kerberos Error: Cannot find a valid KDC host for Kerberos Realm " + realm + " from specified properties or krb5.conf/krb5.ini";
			throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(message));
		}
	}

	internal class KerberosPropertyMapper
	{
		/// <summary>
		/// Keys copied from connection settings into the row. 'KerberosTicketCache' goes through
		/// ApplyTicketCache instead.
		/// </summary>
		public static string[] SupportedKeys = new string [] { "kerberosspn", "kerberosuser", "kerberostoken", "kerberoskeytabfile", "KerberosKDC", "KerberosKDCPort", "KerberosRealm", "KerberosTicketCache", "KerberosServiceKDC", "KerberosServiceKDCPort", "KerberosServiceRealm", "KerberosUseTCP", "KerberosCNameLookup", "KerberosEncryptionTypes", "KerberosIntermediateRealms", "KerberosIntermediateKDCHosts", "KerberosIntermediateKDCPorts", "KerberosForwardable" };

		public static void ApplyProperties(ResultRow row, IConnectionHost host) {
			for (int i = 0; i < KerberosPropertyMapper.SupportedKeys.Length; i++) {
				string key = KerberosPropertyMapper.SupportedKeys[i];
				if (StringUtil2.uQ(key, "KerberosTicketCache")) KerberosPropertyMapper.ApplyTicketCache(row, host);
				else {
					// A setting is copied only when StringUtil2.CZ does not reject it; otherwise
					// the row is left untouched for that key.
					if (!StringUtil2.CZ(host.GetSettingString(key))) row.sf(key, host.GetSettingString(key));
				}
			}
		}

		public static void ConfigureConnection(TestContext context, Connection connection) {
			ResultRow row = RowFactory.CreateRow();
			KerberosPropertyMapper.ApplyProperties(row, connection);
			context.W(row);
		}

		private static void ApplyTicketCache(ResultRow row, IConnectionHost host) {
			if (!StringUtil2.CZ(host.GetSettingString("KerberosTicketCache"))) row.sf("KerberosTicketCache", host.GetSettingString("KerberosTicketCache"));
			else {
				// Without an explicit setting, the KRB5CCNAME value from ColumnMapRewriter.D for
				// the client identity is used, but only if it passes both StringUtil2 checks.
				string cache = ColumnMapRewriter.D("KRB5CCNAME", null, host.GetClientIdentity());
				if (StringUtil2.CZ(cache) || !StringUtil2.D(cache))
					return;
				row.sf("KerberosTicketCache", cache);
			}
		}
	}
    
    /// <summary>
    /// Collects values reported through the IFileVisitor callbacks into parallel lists. From them
    /// it builds either one LogException (BuildException) or a list of them (BuildErrorList). Build
    /// picks codes and text, and the IErrorBuilder decides the shape of the result.
    /// </summary>
    internal class KerberosErrorBuilder : IFileVisitor
    {
        private static readonly string Format = "json";
        protected internal static readonly string DefaultStatusCode = "500";
        private LogException baseException;
        private ConnectionSpec spec;
        private string specValue;
        private bool inScope;
        private bool unescape;
        private string scopePrefix;
        private string scopeName;
        /// <summary>
        /// Filled from values whose names match messageNames or messageAliases. Build uses them as
        /// the code for the message at the same index.
        /// </summary>
        private readonly ColumnList<string> statusCodes;
        /// <summary>
        /// Filled from names matching codeNames or codeAliases. A message whose code equals one of
        /// these under StringUtil2.uQ is left out.
        /// </summary>
        private readonly ColumnList<string> ignoredCodes;
        /// <summary>
        /// Filled from names matching detailNames or detailAliases; each element becomes one output
        /// entry.
        /// </summary>
        private readonly ColumnList<string> messages;
        /// <summary>
        /// For each extra property name, its values in arrival order. AddExtraProperties reads the
        /// value at the message index.
        /// </summary>
        private readonly PropertyDictionary<string, ColumnList<string>> extraValues;
        protected internal ColumnList<string> codeNames;
        protected internal ColumnList<string> messageNames;
        protected internal ColumnList<string> detailNames;
        private readonly PropertyDictionary<string, ColumnList<string>> extraNames;
        protected internal ColumnList<string> codeAliases;
        protected internal ColumnList<string> messageAliases;
        protected internal ColumnList<string> detailAliases;
        private readonly PropertyDictionary<string, ColumnList<string>> extraAliases;
        protected internal ColumnList<string> specKeys;
        protected internal ColumnList<ConnectionSpec> specs;
        protected internal ColumnList<string> overrideKeys;
        /// <summary>
        /// Values recorded for names in overrideKeys. EnsureBaseException looks up the key given by
        /// spec.I() here.
        /// </summary>
        private readonly PropertyDictionary<string, string> overrides;

        public virtual LogException BuildException() {
            KerberosErrorBuilder.ExceptionBuilder builder = new KerberosErrorBuilder.ExceptionBuilder();
            LogException result = (LogException)this.Build(builder);
            return result;
        }

        public virtual ResultList<LogException> BuildErrorList() {
            KerberosErrorBuilder.ErrorListBuilder builder = new KerberosErrorBuilder.ErrorListBuilder(this);
            ResultList<LogException> result = (ResultList<LogException>)this.Build(builder);
            return result;
        }

        private object Build(KerberosErrorBuilder.IErrorBuilder builder) {
            this.EnsureBaseException();
            // When a base exception exists, it is the whole result for ExceptionBuilder and the
            // first element for ErrorListBuilder.
            if (this.baseException != null) 
                builder.SetBase(this.baseException); 
            if (this.messages.U() == 0) {
                return builder.Result(); 
            } else {
                string code = KerberosErrorBuilder.DefaultStatusCode;
                if (this.statusCodes.U() > 0) {
                    // Messages pair with codes by index. With exactly twice as many codes as
                    // messages, every second code is used: 2 messages and 4 codes use codes 0 and
                    // 2. Messages beyond the code count are dropped.
                    int count = System.Math.Min(this.statusCodes.U(), this.messages.U());
                    for (int i = 0; i < count; i++) {
                        code = ((this.messages.U() * 2 != this.statusCodes.U()) ? this.statusCodes.k(i) : this.statusCodes.k(i * 2));
                        string message = this.messages.k(i);
                        // Each entry reads '[code] message', with a period added when one is
                        // missing, so '[401] Denied' becomes '[401] Denied. '.
                        string text = "[" + code + "] " + message + (message.EndsWith(".") ? " " : ". ");
                        bool ignored = false;
                        System.Collections.IEnumerator enumerator = this.ignoredCodes.GetEnumerator();
                        try { 
                            while (enumerator.MoveNext()) { 
                                string ignoredCode = (string)enumerator.Current; 
                                if (StringUtil2.uQ(code, ignoredCode)) { 
                                    ignored = true; 
                                    break; 
                                } 
                            } 
                        } finally { 
                            System.IDisposable disposable = enumerator as System.IDisposable; 
                            if (disposable != null) 
                                disposable.Dispose(); 
                        } 
                        if (!ignored) 
                            builder.Append(text, code, i); 
                    }
                } else {
                    // With no codes, every message uses the default '500', and only the list form
                    // adds the '[500] ' prefix.
                    for (int i = 0; i < this.messages.U(); i++) { 
                        string message = this.messages.k(i), suffix = message.EndsWith(".") ? " " : ". "; string text = ""; 
                        if (!(builder is KerberosErrorBuilder.ExceptionBuilder)) { 
                            text = text + "[" + code + "] "; 
                        } 
                        text = text + message + suffix; 
                        builder.Append(text, code, i); 
                    }
                }
                return builder.Result();
            }
        }

        private EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder AddExtraProperties(int index, EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder record) {
            if (this.extraValues.Y() == 0)
                return record;
            // For every extra name, values.k(index) supplies the property value for this message.
            Cursor cursor = StringUtil2.Nx<string, ColumnList<string>>(this.extraValues);
            while (cursor.xi()) {
                string name = (string)cursor.xC(); 
                ColumnList<string> values = this.extraValues.Y(name); 
                record.WithProperty(name, values.k(index)); 
            }
            return record;
        }

        private void EnsureBaseException() {
            // Runs only when a spec was matched and no base exception exists yet, so it builds the
            // base exception at most once.
            if (this.spec == null || this.baseException != null)
                return;
            string key = this.spec.I();
            if (!StringUtil2.CZ(key)) {
                string value = this.overrides.Y(key);
                if (!StringUtil2.CZ(value)) {
                    // The number from StringUtil2.us(value, 0), times 1000, is passed to spec.D.
                    int seconds = StringUtil2.us(value, 0);
                    this.spec.D(seconds * 1000);
                } 
            }
            // The value that matched the spec becomes the base exception's message.
            this.baseException = ExceptionConverter.CreateWithHandler(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithMessage(this.specValue).WithSource(ErrorCode.None).WithCode(262149).Complete(), this.spec);
        }

        public void VisitFile(TextBuilder path) {
            string name = path.ToString();
            // Opens a scope at the first path that starts with scopePrefix, or at any path when
            // the prefix is null. While a scope is open, later paths do not replace scopeName.
            if (this.inScope || this.scopePrefix != null && !name.StartsWith(this.scopePrefix))
                return;
            this.inScope = true;
            this.scopeName = name;
        }

        public void VisitFileNamed(TextBuilder path, string value) {
            if (!this.inScope)
                return;
            string name = path.ToString();
            if (value != null)
                this.RecordValue(name, value);
            // The scope closes when the path that opened it is reported again, after its own value
            // is recorded.
            if (name.Equals(this.scopeName))
                this.inScope = false;
        }

        private void RecordValue(string name, string value) {
            // One name may feed several targets at once: overrides, spec selection, the three
            // message lists and the extra properties.
            if (this.overrideKeys != null && this.overrideKeys.Contains(name))
                this.overrides.W(name, value); 
            if (this.specKeys != null && this.specKeys.Contains(name)) {
                int index = this.specKeys.IndexOf(name);
                // specKeys and specs are parallel. Each position holding this name is tried in
                // order, and the first spec whose A(value) is true is kept, replacing any earlier
                // match.
                while (index < this.specKeys.U() && index != -1) {
                    ConnectionSpec candidate = this.specs.k(index);
                    if (candidate.A(value)) {
                        this.spec = candidate;
                        this.specValue = value;
                        break;
                    }
                    index = this.specKeys.IndexOf(name, index + 1);
                }
            }
            // Empty values still reach overrides and spec matching but never the message lists.
            // unescape picks StringUtil2.vo over vm for every stored value.
            if (value.Length > 0) {
                if (!StringUtil2.CZ(KerberosErrorBuilder.FindName(name, this.messageNames, this.messageAliases))) {
                    if (this.unescape)
                        this.statusCodes.Add(StringUtil2.vo(value));
                    else
                        this.statusCodes.Add(StringUtil2.vm(value));
                }
                if (!StringUtil2.CZ(KerberosErrorBuilder.FindName(name, this.codeNames, this.codeAliases))) {
                    if (this.unescape)
                        this.ignoredCodes.Add(StringUtil2.vo(value));
                    else
                        this.ignoredCodes.Add(StringUtil2.vm(value));
                }
                if (!StringUtil2.CZ(KerberosErrorBuilder.FindName(name, this.detailNames, this.detailAliases))) {
                    if (this.unescape)
                        this.messages.Add(StringUtil2.vo(value));
                    else
                        this.messages.Add(StringUtil2.vm(value));
                }
                if (this.extraNames.Y() > 0) { 
                    Cursor cursor = this.extraNames.G(); 
                    while (cursor.xi()) { 
                        string extraName = (string)cursor.xC(); 
                        if (!StringUtil2.CZ(KerberosErrorBuilder.FindName(name, this.extraNames.Y(extraName), this.extraAliases.Y(extraName)))) { 
                            if (!this.extraValues.ContainsKey(extraName)) 
                                this.extraValues.W(extraName, new ColumnList<string>()); 
                            if (this.unescape) 
                                this.extraValues.Y(extraName).Add(StringUtil2.vo(value)); 
                            else 
                                this.extraValues.Y(extraName).Add(StringUtil2.vm(value)); 
                        } 
                    }
                }
            }
        }

        /// <summary>
        /// Names are compared with StringUtil2.uQ first, then aliases with StringUtil2.gv. The
        /// matching entry, not the input name, is returned, and null means no match.
        /// </summary>
        private static string FindName(string name, ColumnList<string> names, ColumnList<string> aliases) {
            System.Collections.IEnumerator enumerator = names.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    string candidate = (string)enumerator.Current;
                    if (StringUtil2.uQ(candidate, name))
                        return candidate;
                }
            } finally { 
                System.IDisposable disposable = enumerator as System.IDisposable; 
                if (disposable != null) 
                    disposable.Dispose(); 
            }
            enumerator = aliases.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    string alias = (string)enumerator.Current;
                    if (StringUtil2.gv(alias, name))
                        return alias;
                }
            } finally { 
                System.IDisposable disposable = enumerator as System.IDisposable; 
                if (disposable != null) 
                    disposable.Dispose(); 
            }
            return null;
        }
        
        private interface IErrorBuilder
        {
            void SetBase(LogException exception);
            void Append(string message, string code, int index);
            object Result();
        }

        private sealed class ExceptionBuilder : KerberosErrorBuilder.IErrorBuilder
        {
            private TextBuilder text = new TextBuilder();
            private string code = KerberosErrorBuilder.DefaultStatusCode;
            private LogException baseException;

            public void SetBase(LogException exception) { this.baseException = exception; }

            /// <summary>
            /// The first appended code becomes the exception's code, and texts are joined in order.
            /// </summary>
            public void Append(string message, string statusCode, int index) {
                if (this.text.D() == 0)
                    this.code = statusCode;
                this.text.Md(message);
            }

            public object Result() {
                // A base exception wins over any collected text, and with no text the result is
                // null.
                if (this.baseException != null) 
                    return this.baseException; 
                if (this.text.D() == 0)
                    return null;
                return ExceptionConverter.WrapRecord((new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder()).WithSource(ErrorCode.None).WithCode(262149).WithMessage(this.text.ToString()).WithProperty("http.status_code", this.code).WithProperty("exception.code", this.code).WithExceptionMessage().Complete());
            }
        }

        private sealed class ErrorListBuilder : KerberosErrorBuilder.IErrorBuilder
        {
            private readonly KerberosErrorBuilder owner;
            private readonly ResultList<LogException> errors = new ResultList<LogException>();

            public ErrorListBuilder(KerberosErrorBuilder builder) { this.owner = builder; }

            public void SetBase(LogException exception) { this.errors.Add(exception); }

            /// <summary>
            /// Each message becomes its own exception, carrying its code and the extra properties
            /// for its index.
            /// </summary>
            public void Append(string message, string code, int index) { LogException error = ExceptionConverter.WrapRecord(this.owner.AddExtraProperties(index, (new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder()).WithSource(ErrorCode.None).WithCode(262149).WithMessage(message).WithProperty("http.status_code", code).WithProperty("exception.code", code).WithExceptionMessage()).Complete()); this.errors.Add(error); }

            public object Result() { return this.errors.F() ? null : this.errors; }
        }
    }
}
