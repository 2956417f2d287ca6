/*
 * Builds a list of TarHeader entries from folder listings and runs an operation over it, with
 * pattern, attribute and folder-containment filters. AddFromPattern splits a '|' list and passes
 * each part through AddPath, AddFolder and AddEntries, skipping paths whose resolved form is
 * already listed. CollectEntries and ProcessAllEntries mark each entry in EntryFailed and total
 * sizes into jic. Extract and ExtractTo go through RunExtraction, which calls OnOperationStarting,
 * then ProcessEntry for each entry via ProcessEntries, then OnOperationCompleted. Several setters
 * and runners first call q() and, when it is true, call o(125, ...) with the busy message.
 */
namespace DataProvider {
using System;
using System.Globalization;
using System.IO;

internal abstract class ArchiveOperation : ArchiveComponentCore {
    /// <summary>
    /// When false, AddFolder does not descend into subdirectories and AddPath adds one path without
    /// its children; IsExcluded also consults it before prefix-matching folders.
    /// </summary>
    protected internal bool RecurseSubfolders;
    protected internal abstract void ProcessEntry(int index);
    public abstract void Validate();
    public abstract void InitializeOperation();
    protected internal abstract void OnOperationStarting();
    protected internal abstract void OnOperationCompleted();
    /// <summary>
    /// Prefixed to entry names in WriteFile and IsInRootFolder; SetRootFolder adds a trailing
    /// separator so the concatenation forms a path.
    /// </summary>
    protected internal string RootFolder = "";
    protected internal ItemList Entries = new ItemList();
    /// <summary>
    /// Indexed like Entries; true means the entry is processed in a selected-only run. The array
    /// only grows, so slots past Entries.Count may hold older values, but every loop stops at
    /// Count.
    /// </summary>
    protected internal bool[] EntryFailed = new bool[0];
    /// <summary>
    /// Holds '|'-separated patterns. ProcessAllEntries skips archive names that match them, and
    /// RunExtraction deselects source names that match them.
    /// </summary>
    protected internal string TargetFolder = "";
    /// <summary>
    /// Bitmask using 1 for R, 2 for H, 4 for S and 32 for A; an entry whose status shares any bit
    /// with it is skipped.
    /// </summary>
    protected internal int Attributes = 0;
    private bool busy = false;
    
    /// <summary>
    /// Sets jib and RecurseSubfolders to true, the same values ResetState restores through
    /// SetPersistent and SetRecurseSubfolders.
    /// </summary>
    public ArchiveOperation(object component) : 
            base(component) {
        jib = true;
        this.RecurseSubfolders = true;
    }
    
    public virtual ItemList GetEntries() {
        return Entries;
    }
    
    /// <summary>
    /// Resets each entry's size fields before base.SaveTo; an IOException is passed to q(ex) rather
    /// than thrown on.
    /// </summary>
    public override void SaveTo(string path) {
        if (q()) {
            o(125, "Component is busy.");
        }
        try {
            ClearEntryTimes();
            A();
            base.SaveTo(path);
        }
        catch (System.IO.IOException ex) {
            q(ex);
        }
    }
    
    /// <summary>
    /// Sets uncompressed size and file size of every entry to -1; each item in Entries must be a
    /// TarHeader, or the cast throws InvalidCastException.
    /// </summary>
    protected internal void ClearEntryTimes() {
        for (int i = 0; i < Entries.Count; i++) {
            ((TarHeader)Entries[i]).SetUncompressedSize(-1);
            ((TarHeader)Entries[i]).SetFileSize(-1);
        }
    }
    
    public void SetTargetFolder(string folder) {
        if (q()) {
            o(125, "Component is busy.");
        }
        TargetFolder = folder;
    }
    
    private void SetAttributes(int attributes) {
        if (q()) {
            o(125, "Component is busy.");
        }
        Attributes = attributes;
    }
    
    /// <summary>
    /// AttributeConverter.U is tried first; only when it throws is the value read as letters, in
    /// any case and order, ignoring other characters. Example: "hs" becomes "HS", giving 2 | 4 = 6.
    /// </summary>
    private void SetExcludedAttributes(string value) {
        int attributes;
        try {
            attributes = AttributeConverter.U(value);
            SetAttributes(attributes);
        }
        catch (System.Exception) {
            int flags = 0;            
            value = value.ToUpper(CultureInfo.InvariantCulture);
            if (value.IndexOf('H') != -1) {
                flags |= 2;
            }
            if (value.IndexOf('S') != -1) {
                flags |= 4;
            }
            if (value.IndexOf('A') != -1) {
                flags |= 32;
            }
            if (value.IndexOf('R') != -1) {
                flags |= 1;
            }
            SetAttributes(flags);
        }
    }
    
    /// <summary>
    /// Rebuilds the letter form, always in H, S, A, R order whatever order was set; 6 gives "HS"
    /// and 0 gives "". Bits other than 1, 2, 4 and 32 are dropped.
    /// </summary>
    public string GetAttributeString() {
        string result = "";
        if ((Attributes & 2) == 2) {
            result += "H";
        }
        if ((Attributes & 4) == 4) {
            result += "S";
        }
        if ((Attributes & 32) == 32) {
            result += "A";
        }
        if ((Attributes & 1) == 1) {
            result += "R";
        }
        return result;
    }
    
    /// <summary>
    /// The busy flag is read and written here and through the ExtractFilesOnly key. When true,
    /// ProcessEntries replaces each archive name with qc of it before ProcessEntry.
    /// </summary>
    public bool IsBusy() {
        return busy;
    }
    
    public void SetBusy(bool value) {
        busy = value;
    }
    
    public void SetPersistent(bool value) {
        jib = value;
    }
    
    public void SetRecurseSubfolders(bool value) {
        if (q()) {
            o(125, "Component is busy.");
        }
        this.RecurseSubfolders = value;
    }
    
    /// <summary>
    /// Stores B(folder). The separator check looks at the argument as passed, not at B's result,
    /// and an empty argument gets none. Example: "out" becomes B("out") followed by jia.
    /// </summary>
    public virtual void SetRootFolder(string folder) {
        RootFolder = B(folder);
        if (!folder.Equals("") && !EndsWithSeparator(folder)) {
            RootFolder = RootFolder + jia;
        }
    }
    
    public string GetRootFolder() {
        return RootFolder;
    }
    
    /// <summary>
    /// Each handled key works both ways: a bare key returns the current value as a string, while a
    /// key with a value sets it and returns "". Booleans concatenate to "True" or "False".
    /// Unmatched keys fall through to the base class.
    /// </summary>
    protected internal override string GetAttributeValue(ConfigEntry entry) {
        if (entry.KeyIs("excludedattributes")) {
            if (entry.IsBareKey()) {
                return GetAttributeString() ?? "";
            }
            else {
                SetExcludedAttributes(entry.GetRawValue());
                return "";
            }
        }
        if (entry.KeyIs("GuiAvailable")) {
            if (entry.IsBareKey()) {
                return ""+fe();
            }
            else {
                cy(entry.GetBoolean());
                return "";
            }
        }
        if (entry.KeyIs("ExtractFilesOnly")) {
            if (entry.IsBareKey()) {
                return ""+IsBusy();
            }
            else {
                SetBusy(entry.GetBoolean());
                return "";
            }
        }
        return base.GetAttributeValue(entry);
    }
    
    /// <summary>
    /// A short path applies only with a non-empty name, jhw true and no output stream: the name
    /// gets RootFolder prefixed, and where rd() holds, an entry without a trailing '/' throws 112.
    /// A directory entry instead gets W(time) when base.H and returns true without calling j.
    /// Otherwise j does the writing; an IOException goes to q(ex), and false is returned if q
    /// returns.
    /// </summary>
    protected internal bool WriteFile(string fileName, string entryName, StreamWrapper input, long time, int mode, StreamWrapper output) {
        if (!fileName.Equals("") && jhw && output == null) {
            fileName = RootFolder + fileName;
            base.d(fileName);
            if (FileExists(fileName)) {
                if (!entryName.EndsWith("/", StringComparison.Ordinal)) {
                    throw new ArchiveException(112, "Can't write file " + fileName + ": a directory of that name already exists.");
                }
                if (base.H) {
                    new FileHandle(fileName).W(time);
                }
                return true;
            }
        }
        try {
            return j(fileName, entryName, input, time, mode, false, output);
        }
        catch (System.IO.IOException ex) {
            q(ex);
        }
        return false;
    }
    
    /// <summary>
    /// Returns true when the entry is to be skipped: a status bit in Attributes, a resolved archive
    /// name equal to resolved jid, or a match against a TargetFolder pattern. An empty archive name
    /// returns false, so such an entry is not skipped here.
    /// </summary>
    protected internal bool TryWriteEntry(int index) {
        string entryPath, excludedPath;
        if (((TarHeader)Entries[index]).GetArchiveName().Equals("")) {
            return false;
        }
        if ((Attributes & ((TarHeader)Entries[index]).GetStatus()) != 0) {
            return true;
        }
        if (!jid.Equals("")) {
            entryPath = new FileHandle(((TarHeader)Entries[index]).GetArchiveName()).rc();
            excludedPath = new FileHandle(jid).rc();
            if (entryPath.Equals(excludedPath))
                return true;            
        }
        return IsExcluded(((TarHeader)Entries[index]).GetArchiveName(), TargetFolder, true);
    }
    
    /// <summary>
    /// Returns true when the entry cannot be read. An entry with an input stream must have a source
    /// name (else 124) and is never opened. An empty name returns true and a path where rd() holds
    /// returns false, both without opening. Other files are opened read-only and closed at once; an
    /// IOException is reported as 111 through r.
    /// </summary>
    protected internal bool CheckReadable(string fileName, int index) {
        if (((TarHeader)Entries[index]).GetInputStream() != null) {
            if (((TarHeader)Entries[index]).GetSourceName().Length == 0) {
                throw new ArchiveException(124, "Must specify a compressed name when using the InputStream functionality.");
            }
            return false;
        }
        if (fileName.Equals("")) {
            return true;
        }
        if (new FileHandle(fileName).rd()) {
            return false;
        }
        try {
            if (this.e) {
                FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                stream.Close();
            }
            else {
                FileReadStream reader = new FileReadStream(fileName);
                reader.CloseStream();
            }
        }
        catch (System.IO.IOException) {
            r("Could not open file for read.", 111, index, fileName);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Missing source names are filled from qc of the archive name before filtering. Only unskipped
    /// entries add to jic, using the stream length when an input stream is set. Example: sizes 10
    /// and 20 with the second skipped give jic 10.
    /// </summary>
    protected internal bool ProcessAllEntries() {
        if (q()) {
            o(125, "Component is busy.");
        }
        A();
        O = 0;
        jic = 0;
        if (EntryFailed.Length < Entries.Count) {
            EntryFailed = new bool[Entries.Count];
        }
        for (int i = 0; i < Entries.Count; i++) {
            if (((TarHeader)Entries[i]).GetSourceName().Equals("")) {
                ((TarHeader)Entries[i]).SetSourceName(qc(((TarHeader)Entries[i]).GetArchiveName()));
            }
            bool skipped = TryWriteEntry(i);
            // TryWriteEntry returns true for skipped entries, so EntryFailed stores the inverse:
            // true marks an entry to process.
            EntryFailed[i] = !skipped;
            if (!skipped) {
                if (((TarHeader)Entries[i]).GetInputStream() != null) {
                    jic = jic + ((TarHeader)Entries[i]).GetInputStream().stream.Length;
                }
                else {
                    jic = jic + ((TarHeader)Entries[i]).GetSize();
                }
            }
        }
        return true;
    }
    
    /// <summary>
    /// ProcessAllEntries runs only when the base collection returns true.
    /// </summary>
    protected internal override bool CollectEntries() {
        if (q()) {
            o(125, "Component is busy.");
        }
        A();
        if (!base.CollectEntries()) {
            return false;
        }
        return ProcessAllEntries();
    }
    
    /// <summary>
    /// u is 3 while entries are processed and 1 afterwards. The loop stops early when jhu becomes
    /// true.
    /// </summary>
    private void ProcessEntries(bool selectedOnly) {
        u = 3;
        for (int i = 0; i < Entries.Count && !jhu; i++) {
            // In a full run skip starts false; in a selected run it is true where EntryFailed is
            // false. A one-element array lets A(i, skip) change the flag, which is read after the
            // call.
            bool[] skip = new bool[]{ !selectedOnly ? false : !EntryFailed[i] };
            if (!StringHelper.yC(RootFolder) && !X && !IsInRootFolder(i)) {
                skip[0] = true;
                I("File has relative path outside the root folder.", 136, i, ((TarHeader)Entries[i]).GetArchiveName(), true);
            }
            A(i, skip);
            if (!skip[0]) {
                // Entries with a status bit in Attributes are passed over without OnBeforeEntry or
                // K.
                if ((((TarHeader)Entries[i]).GetStatus() & Attributes) != 0) {
                    continue;
                }
                OnBeforeEntry(i);
                try {
                    if (IsBusy()) {
                        ((TarHeader)Entries[i]).SetArchiveName(qc(((TarHeader)Entries[i]).GetArchiveName()));
                    }
                    ProcessEntry(i);
                }
                catch (ArchiveException ex) {
                    u = 1;
                    r(ex.A(), ex.U(), i, ((TarHeader)Entries[i]).GetArchiveName());
                    u = 3;
                }
                K(i);
            }
        }
        u = 1;
    }
    
    /// <summary>
    /// Prefixes RootFolder to the archive name and tests containment; a name for which yC is true
    /// counts as inside.
    /// </summary>
    private bool IsInRootFolder(int index) {
        TarHeader entry = ((TarHeader)Entries[index]);
        string path = entry.GetArchiveName();
        if (!StringHelper.yC(path)) {
            path = RootFolder + path;
            return IsUnderFolder(RootFolder, path);
        }
        return true;
    }
    
    /// <summary>
    /// Same test for the source name against ".", using a "./" prefix.
    /// </summary>
    protected internal bool IsInCurrentFolder(int index) {
        TarHeader entry = ((TarHeader)Entries[index]);
        string path = entry.GetSourceName();
        if (!StringHelper.yC(path)) {
            path = "./" + path;
            return IsUnderFolder(".", path);
        }
        return true;
    }
    
    public static bool IsGlobalBusy() {
        return ByteConstants.W();
    }
    
    /// <summary>
    /// Both paths are resolved through rc() and lowercased when IsGlobalBusy returns true. Equal
    /// paths count as inside, and an IOException gives false.
    /// </summary>
    public static bool IsUnderFolder(string folder, string path) {
        FileHandle folderHandle = new FileHandle(folder);
        FileHandle pathHandle = new FileHandle(path);
        try {
            string root = folderHandle.rc();
            string full = pathHandle.rc();
            if (IsGlobalBusy()) {
                root = root.ToLower(CultureInfo.InvariantCulture);
                full = full.ToLower(CultureInfo.InvariantCulture);
            }
            // A separator must follow the folder, so "C:\\root2\\x" is not inside "C:\\root".
            if (!full.Equals(root) && root.Length > 0 && root[root.Length - 1] != jia
                && root[root.Length - 1] != '/') {
                root = root + jia;
            }
            return full.StartsWith(root, StringComparison.Ordinal);
        }
        catch (System.IO.IOException) {
            return false;
        }
    }
    
    protected internal virtual void OnBeforeEntry(int index) {
    }

    private void RunExtraction(bool selectedOnly, string pattern) {
        try {
            jhu = false;
            if (q()) {
                o(125, "Component is busy.");
            }
            // InitializeOperation runs only when u is not 1, then OnOperationStarting runs before
            // counters are reset.
            if (u != 1) {
                InitializeOperation();
            }
            OnOperationStarting();
            O = 0;
            jic = 0;
            if (selectedOnly) {
                if (EntryFailed.Length < Entries.Count) {
                    EntryFailed = new bool[Entries.Count];
                }
                for (int i = 0; i < Entries.Count; i++) {
                    // An entry is selected when its source name matches the pattern and does not
                    // match TargetFolder; only selected sizes go into jic.
                    EntryFailed[i] = (IsExcluded(((TarHeader)Entries[i]).GetSourceName(), pattern, false) && !IsExcluded(((TarHeader)Entries[i]).GetSourceName(), TargetFolder, false));
                    if (EntryFailed[i]) {
                        jic = jic + ((TarHeader)Entries[i]).GetSize();
                    }
                }
            }
            else {
                for (int i = 0; i < Entries.Count; i++) {
                    jic = jic + ((TarHeader)Entries[i]).GetSize();
                }
            }
            ProcessEntries(selectedOnly);
            OnOperationCompleted();
        }
        catch (System.Exception ex) {
            Entries.Clear();
            A();
            q(ex);
        }
    }
    
    public virtual void Extract() {
        RunExtraction(false, "");
    }
    
    public virtual void ExtractTo(string pattern) {
        RunExtraction(true, pattern);
    }
    
    /// <summary>
    /// When file is null it is built from path and isDirectory is taken from rd(), ignoring the
    /// argument. Paths equal to resolved jid, or already in existing, are dropped, so each resolved
    /// path is added once.
    /// </summary>
    protected internal void AddEntries(string path, string entryName, ItemList existing, FileHandle file, bool isDirectory, bool recurse) {
        string fullPath;
        if (file == null) {
            file = new FileHandle(path);
            isDirectory = file.rd();
        }
        fullPath = file.rc();
        if (!jid.Equals("")) {
            string excludedPath = new FileHandle(jid).rc();
            if (fullPath.Equals(excludedPath)) {
                return;
            }
        }
        if (existing.Contains(fullPath)) {
            return;
        }
        // A directory with an empty entry name is not listed itself, but its children still are,
        // with names lacking a prefix because AppendSeparator("") is "".
        if (!isDirectory || entryName.Length > 0) {
            existing.Add(fullPath);
            AddNewEntry();
            if (isDirectory && !EndsWithSeparator(entryName)) {
                entryName = entryName + '/';
            }
            ((TarHeader)Entries[Entries.Count - 1]).SetSourceName(entryName);
            ((TarHeader)Entries[Entries.Count - 1]).SetArchiveName(path);
            int attributes = q(file, isDirectory);
            ((TarHeader)Entries[Entries.Count - 1]).SetStatus(new AttributeConverter(attributes).U());
        }
        // Children are passed a null handle, so each child's directory flag is recomputed; a null
        // listing from rM() stops recursion.
        if (isDirectory && recurse) {
            FileHandle directory = file.rx();
            string[] children = directory.rM();
            if (children == null) {
                return;
            }
            for (int i = 0; i < children.Length; i++) {
                string childPath = AppendSeparator(path) + children[i];
                string childName = AppendSeparator(entryName) + children[i];
                AddEntries(childPath, childName, existing, null, false, recurse);
            }
        }
    }
    
    protected internal virtual void AddNewEntry() {
        Entries.Add(new TarHeader());
    }
    
    /// <summary>
    /// Example: "a" becomes "a" plus jia, "a/" is unchanged and "" stays "".
    /// </summary>
    private static string AppendSeparator(string path) {
        if (path.Length == 0) {
            return "";
        }
        char last = path[path.Length - 1];
        if (last == jia || last == '/') {
            return path;
        }
        else {
            return path + jia;
        }
    }
    
    /// <summary>
    /// An empty folder means ".". The loop stops when jhu is set and calls cO(0) on each name.
    /// </summary>
    protected internal void AddFolder(string pattern, string folder, string prefix, ItemList existing) {
        if (folder.Equals("")) {
            folder = ".";
        }
        FileHandle directory = new FileHandle(folder).rx();
        string[] names = directory.rM();
        string path = "";
        if (names == null) {
            return;
        }
        for (int i = 0; i < names.Length; i++) {
            if (jhu) {
                break;
            }
            cO(0);
            path = folder;
            char last = folder[folder.Length - 1];
            if (last != jia && last != '/') {
                path = path + jia;
            }
            path = path + names[i];
            FileHandle file = new FileHandle(path);
            bool isDirectory = file.rd();
            if (isDirectory) {
                if (this.RecurseSubfolders) {
                    if (MatchesPattern(names[i], pattern)) {
                        // Passes recurse false because the AddFolder call below does the descent,
                        // with the prefix extended by the name and '/'. Subfolders are entered
                        // even when their own names don't match.
                        AddEntries(path, prefix + names[i] + '/', existing, file, isDirectory, false);
                    }
                    AddFolder(pattern, path, prefix + names[i] + '/', existing);
                }
            }
            else {
                if (MatchesPattern(names[i], pattern)) {
                    AddEntries(path, prefix + names[i], existing, file, isDirectory, false);
                }
            }
        }
    }
    
    /// <summary>
    /// A path without wildcards is added directly and recurses per RecurseSubfolders; otherwise
    /// qc(path) is the pattern and v(path) the folder to list.
    /// </summary>
    protected internal void AddPath(string path, ItemList existing) {
        if (!HasWildcards(path)) {
            AddEntries(base.x(path), qc(base.x(path)), existing, null, false, this.RecurseSubfolders);
        }
        else {
            AddFolder(qc(path), v(path), "", existing);
        }
    }
    
    /// <summary>
    /// Seeds the duplicate check with the resolved archive names already listed, so repeated
    /// AddFromPattern calls don't add the same file twice.
    /// </summary>
    private ItemList GetExistingPaths() {
        ItemList paths = new ItemList();
        for (int i = 0; i < Entries.Count; i++) {
            paths.Add(new FileHandle(((TarHeader)Entries[i]).GetArchiveName()).rc());
        }
        return paths;
    }
    
    /// <summary>
    /// Patterns are split on '|' and trimmed. If jhu is set during the loop, ResetState discards
    /// everything gathered.
    /// </summary>
    public void AddFromPattern(string patterns) {
        ItemList existing;
        PathSegment tokens;
        if (q()) {
            o(125, "Component is busy.");
        }
        try {
            A();
            existing = GetExistingPaths();
            tokens = new PathSegment(patterns, "|");
            while (tokens.p() && !jhu) {
                AddPath(tokens.g().Trim(), existing);
            }
            if (jhu) {
                ResetState();
            }
        }
        catch (System.IO.IOException ex) {
            q(ex);
        }
    }
    
    /// <summary>
    /// SaveTo("") runs first, while entries are still present, and each setter below repeats the
    /// q() busy check.
    /// </summary>
    public virtual void ResetState() {
        SaveTo("");
        Entries.Clear();
        SetAttributes(0);
        base.n(false);
        this.m(false);
        SetTargetFolder("");
        SetRootFolder("");
        SetPersistent(true);
        SetRecurseSubfolders(true);
        s("");
        jhu = false;
    }
    
    public override void Close(bool force) {
        ResetState();
        base.Close(force);
    }
    
    /// <summary>
    /// Returns true on the first pattern that matches. With resolve set, pattern and path with a
    /// non-empty v() part are rebuilt from the resolved folder, a separator and qc(); an
    /// IOException there skips that pattern.
    /// </summary>
    protected internal bool IsExcluded(string path, string patterns, bool resolve) {
        PathSegment tokens = new PathSegment(patterns, "|");
        while (tokens.p()) {
            string pattern = tokens.g().Trim();
            if (!(pattern.Length == 0)) {
                if (resolve) {
                    if (!v(pattern).Equals("")) {
                        try {
                            string folder = new FileHandle(v(pattern)).rc();
                            if (!EndsWithSeparator(folder)) {
                                folder = folder + jia;
                            }
                            pattern = folder + qc(pattern);
                        }
                        catch (System.IO.IOException) {
                            continue;
                        }
                    }
                    if (!v(path).Equals("")) {
                        try {
                            string folder = new FileHandle(v(path)).rc();
                            if (!EndsWithSeparator(folder)) {
                                folder = folder + jia;
                            }
                            path = folder + qc(path);
                        }
                        catch (System.IO.IOException) {
                            continue;
                        }
                    }
                }
                if (PathEquals(path, pattern)) {
                    return true;
                }
                // A pattern ending in a separator matches any path it prefixes, or a shorter path
                // that equals it once '\' or '/' is added. Example: "docs/" matches "docs/a.txt"
                // and "docs".
                if (EndsWithSeparator(pattern)) {
                    if (pattern.Length <= path.Length) {
                        if (PathEquals(StringHelper.yN(path, 0, pattern.Length), pattern)) {
                            return true;
                        }
                    }
                    else if (!EndsWithSeparator(path)) {
                        if (PathEquals(path + "\\", pattern) || PathEquals(path + "/", pattern)) {
                            return true;
                        }
                    }
                }
                // When qc(pattern) differs from pattern, the name part is wildcard-matched against
                // qc(path) only if the v() parts are equal, or if RecurseSubfolders is set, the
                // pattern has wildcards and the path's v() part starts with the pattern's.
                string name = qc(pattern);
                if (!name.Equals(pattern)) {
                    if (PathEquals(v(pattern), v(path)) || (RecurseSubfolders && StartsWithIgnoringCase(v(path), v(pattern)) && HasWildcards(pattern))) {
                        string fileName = qc(path);
                        if (fileName.Length > 0) {
                            if (MatchesPattern(fileName, name)) {
                                return true;
                            }
                        }
                    }
                }
                else if (HasWildcards(pattern) && MatchesPattern(qc(path), pattern)) {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Replaces jia with '/' in both strings, then compares in upper case when base.r() is false.
    /// </summary>
    protected internal bool PathEquals(string first, string second) {
        first = first.Replace(ArchiveComponentCore.jia, '/');
        second = second.Replace(ArchiveComponentCore.jia, '/');
        bool caseSensitive = base.r();
        if (!caseSensitive) {
            first = first.ToUpper(CultureInfo.InvariantCulture);
            second = second.ToUpper(CultureInfo.InvariantCulture);
        }
        return first.Equals(second);
    }
    
    protected internal bool StartsWithIgnoringCase(string value, string prefix) {
        bool caseSensitive = base.r();
        if (!caseSensitive) {
            value = value.ToUpper(CultureInfo.InvariantCulture);
            prefix = prefix.ToUpper(CultureInfo.InvariantCulture);
        }
        return value.StartsWith(prefix, StringComparison.Ordinal);
    }
    
    /// <summary>
    /// With base.r() false both strings are uppercased first, so "A.TXT" matches "*.txt".
    /// </summary>
    protected internal bool MatchesPattern(string name, string pattern) {
        bool caseSensitive = base.r();
        if (!caseSensitive) {
            name = name.ToUpper(CultureInfo.InvariantCulture);
            pattern = pattern.ToUpper(CultureInfo.InvariantCulture);
        }
        return WildcardMatcher2.Matches(name, pattern);
    }
    
    /// <summary>
    /// '?' and '*' count anywhere; '[' counts unless preceded by a backslash. Example: "a\[b" gives
    /// false, "[ab]" gives true.
    /// </summary>
    protected internal bool HasWildcards(string path) {
        for (int i = 0; i < path.Length; i++) {
            char c = path[i];
            if (c == '?' || c == '*') {
                return true;
            }
            if (c == '[') {
                if (i == 0 || path[i - 1] != '\\') {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Uses the same rd() test that AddEntries and AddFolder use for isDirectory.
    /// </summary>
    protected internal bool FileExists(string path) {
        return new FileHandle(path).rd();
    }
    
    /// <summary>
    /// Tests for a literal '/' or '\' regardless of jia; an empty string gives false.
    /// </summary>
    protected internal bool EndsWithSeparator(string path) {
        if (path.Length == 0) {
            return false;
        }
        char last = path[path.Length - 1];
        return last == '/' || last == '\\';
    }
    
    protected internal override bool SupportsRecursion() {
        return true;
    }
    protected internal static int BufferSize = 256;
}
}
