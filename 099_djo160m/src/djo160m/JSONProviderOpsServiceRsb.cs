/*
 * Implements file operations on the object the context gives for "file.service": listing, creating
 * and moving directories or files, reading a file whole or in separator-delimited records, and
 * writing text. Each operation class returns a fixed description from Sb and does its work in TI,
 * resolving path inputs through Eo and LrS.j and passing output values to CT before a CE call per
 * result row. LrT and LrB keep the context and service in fields for their recursive helpers. Lrx
 * builds an input item, lets LrY.O copy connection settings onto it and LrP.k add per-column
 * paths, then passes it to br with a new LqF.
 */
using System;
using System.Text;

using System.IO;

namespace djo160m {
/// <summary>
/// Lists the entries under a path, filtered by a mask, limited to files or directories, and
/// optionally recursive; the fields below carry those settings from TI into ListEntries.
/// </summary>
internal class LrT : Dk, rN
{
public string Sb()  {
    string info = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
    return info;
}
/// <summary>
/// With both flags true, files and directories are both listed, which is the "all" case; TI only
/// ever clears one of them.
/// </summary>
bool listFiles = true;
bool listDirs = true;
bool recurse = false;
/// <summary>
/// Replaced by the mask input in TI; a null mask there is handled like "*" when the path holds
/// wildcards.
/// </summary>
string mask = "*";
public void TI(LaM context) {
    // Kept in a field because PushEntries, reached through recursive ListEntries calls, needs the
    // context to add rows.
    current = context;
    Lei fileService = (Lek)context.Eu("file.service");
    string path;
    try {
        path = LrS.j(context.Eo(context.Ep("path")), "utf-8");
    } catch (System.Exception e) {
		// Any failure while resolving the path is rethrown as Law tagged "file:listDir", so no
		// listing starts.
		throw new Law("file:listDir", LrS.d(e));
    }
    string fileOrDir = context.Ep("fileordir");
    // A missing fileordir becomes empty, so it matches neither "files" nor "dirs" and both kinds
    // stay listed.
    if(fileOrDir == null)fileOrDir = "";
    if (fileOrDir.Equals("files")) {
		listDirs = false;
    } else if (fileOrDir.Equals("dirs")) {
		listFiles = false;
    }
    mask = context.Ep("mask");
    this.recurse = LjY.H(context.Ep("recurse"));
    // A '*' or '?' in the resolved path means the mask was given inside the path, so it is split
    // into a parent path and a mask below.
    if((path.IndexOf('*') != -1) || (path.IndexOf('?')!=-1)){
		// A mask given both in the path and as a non-"*" mask input takes the else branch and its
		// message.
		if (mask == null || mask.Equals("*")) {
			// Starts again from the raw path input, not the value resolved above, so the split
			// works on the text as given.
			string pattern = context.Ep("path");
			// A trailing LUg.W() string is removed first, so the last occurrence found next comes
			// before the wildcard segment and not at the very end.
			if(pattern.EndsWith(LUg.W()))pattern=LNw.f(pattern, 0, pattern.Length-1);
			int separator = pattern.LastIndexOf(LUg.W());
			if(separator != -1){
				// The text before the last occurrence goes through Eo as the new path; the text
				// after it, skipping LUg.W()'s length, becomes the mask.
				path = context.Eo(LNw.f(pattern, 0, separator));
				mask = LNw.f(pattern, separator + LUg.W().Length, pattern.Length);
			}else LrS.R("Can't find parent path and mask");
		}else LrS.R("Mask cannot be repeated both as part of the source path and as an input attribute.");
    }
    try {
		// The path must pass IJ and Iw must report "dir"; otherwise LrS.R is called with a message
		// naming the path.
		if(!fileService.IJ(path, "")) {
			LrS.R("The source path \"" + path + "\" specified does not exist.");
		}else{
			if(!fileService.Iw(path, "").Equals("dir")) {
			LrS.R("The source path \"" + path + "\" specified is not a valid directory.");
			}
		}
		ListEntries(path, fileService);
    } catch (System.IO.IOException i) {
        // An IOException from the checks or the listing goes to LrS.a with the path and LrS.d's
        // text.
        LrS.a(i, "Unable to list directory \"" + path + "\". Error: " + LrS.d(i) + ".");
    }
}
public void TS(LHw item) {
}
/// <summary>
/// Walks depth first: files of dir, then directories of dir, both matched against mask, and only
/// then each subdirectory. Subdirectories for recursion are fetched with "*", so folders whose
/// names miss the mask are still searched. A null result from bF adds nothing.
/// </summary>
void ListEntries(string dir, Lei fileService){
	Lea [] dirs;
	int index; Lea entry;
	if(listFiles)PushEntries(fileService.bF(dir, mask, "file"));
	if(listDirs) PushEntries(fileService.bF(dir, mask, "dir"));
	if (recurse) {
	    dirs = fileService.bF(dir, "*", "dir");
	    if (dirs != null) { for (index = 0; index < dirs.Length; index++) {
		entry = dirs[index];
		ListEntries(entry.b, fileService);
	    }}
	}
}
/// <summary>
/// Adds one row per entry: values go to CT, then CE is called with the entry's b and A plus a "
/// (directory)" or " (file)" label.
/// </summary>
void PushEntries(Lea [] entries){
	if (entries == null) return;
	for (int index = 0; index < entries.Length; ++index) {
	    current.CT("name", entries[index].A);
	    current.CT("fullname", entries[index].b);
	    string extension = "";
	    // Uses the last '.', so "report.tar.gz" gives index 10 and passes that to LNw.y; a name
	    // with no '.' keeps the empty extension.
	    int dot = entries[index].A.LastIndexOf('.');
	    if (dot >= 0) {
		extension = LNw.y(entries[index].A, dot);
	    }
	    current.CT("extension", extension);
	    current.CT("ctime", entries[index].C);
	    current.CT("atime", entries[index].S);
	    current.CT("mtime", entries[index].T);
	    current.CT("attributes", entries[index].E);
	    current.CT("size", entries[index].I.Equals("file") ? ("" + entries[index].bhp) : "0");
	    current.CT("isdir", entries[index].I.Equals("dir") ? "true" : "false");
	    // Joins b and bhq with '-', so the value differs between entries that differ in either
	    // field.
	    current.CT("rss:guid", (entries[index].b + "-" + entries[index].bhq));
		current.CE(entries[index].b, entries[index].A + (entries[index].I.Equals("dir") ? " (directory)" : " (file)"));
	}
}
/// <summary>
/// Set at the start of TI and read by PushEntries.
/// </summary>
LaM current;
}
/// <summary>
/// Creates one directory at the given path and reports the path and a creation time.
/// </summary>
internal class LrD : Dk
{
public string Sb()  {
    string info = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
    return info;
}
public void TI(LaM context) {
    Lei fos = (Lek)context.Eu("file.service");
    string srcPath;
    try {
	srcPath = LrS.j(context.Eo(context.Ep("path")), "utf-8");
    } catch (System.Exception e) {
	throw new Law("file:MakeDir", LrS.d(e));
    }
    string force = "";
    // A true force input turns into the "f" flag string passed to Ir; otherwise Ir gets an empty
    // string.
    bool bx = LjY.H(context.Ep("force"));
    if (bx) {
	force += "f";
    }
    // Checked after resolution, so a path input that resolves to null or "" reaches LrS.R before
    // Ir.
    if (srcPath == null || srcPath.Equals("")) {
        LrS.R("Directory could not be created because invalid path was specified.");
    }
    try {
        fos.Ir(srcPath, force);
    } catch (System.IO.IOException e) {
        string ls = LrS.d(e);
        // An IOException from Ir is reported through LrS.R with the path and LrS.d's text.
        LrS.R("Unable to create directory to \"" + srcPath + "\". Error: " + ls + ".");
    }
    context.CT("path", srcPath);
    // LrS.v() is called again in the CE text below, so the two values come from separate calls.
    context.CT("cdate", LrS.v());
    context.CE("Directory creation.", "Directory \"" + srcPath + "\" was created on " + LrS.v() + ".");
}
}
/// <summary>
/// Moves a file, or a directory tree entry by entry; the fields pass the source, its kind, the
/// force flag, the context and the service to DoMove and DoMoveDir.
/// </summary>
internal class LrB : Dk
{
public string Sb()  {
    string info = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
    return info;
}
internal string sourcePath = null;
internal bool isFile = false;
internal bool force = false;
internal LaM current = null;
internal Lei fileService = null;
public void TI(LaM context) {
    this.current = context;
    // Reset on every call because the fields live on the instance, not per call.
    isFile = false;
    this.force = LjY.H(context.Ep("force"));
    string srcPath, destPath;
    try {
        srcPath = LrS.j(context.Eo(context.Ep("source")), "utf-8");
        destPath = LrS.j(context.Eo(context.Ep("destination")), "utf-8");
    } catch (System.Exception e) {
		throw new Law("file:move", LrS.d(e));
    }
   
    // A plain string comparison of the resolved paths; paths that differ only in form are not
    // caught here.
    if (srcPath.Equals(destPath)) {
		LrS.R("The source path must be different from the destination.");
    }
    Lei fos = (Lek)context.Eu("file.service");
    fileService = fos;
    sourcePath = srcPath;
    try {
		// isFile is set only when the source passes IJ and Iw reports "file"; every other kind
		// takes the directory branch.
		if (fos.IJ(sourcePath, "")) {
			if (fos.Iw(sourcePath, "").Equals("file")) {
				isFile = true;
			}
		} else {
			LrS.R("The source \"" + sourcePath + "\" specified in file move does not exist.");
		}
    } catch (System.IO.IOException ioe) {
        throw new Law("file:move", LrS.d(ioe));
    }
    if (isFile) {
        string dp = destPath;
        // The destination's parent is the text before the last LUg.W() occurrence; with no
        // occurrence there is no parent to check and dp is not used.
        int lastIndexSeparator = dp.LastIndexOf(LUg.W());
        if (lastIndexSeparator != -1) {
            dp = LNw.f(dp, 0, lastIndexSeparator);
        }
		try {
			if (lastIndexSeparator != -1 && !fos.IJ(dp, "")) { 
				// A missing parent is created through Ir with "f" only when force is set;
				// otherwise LrS.R is called naming it.
				if (this.force){
				  fos.Ir(dp, "f");
				}else{
					LrS.R("The destination directory \"" + dp + "\" does not exist.");
				}
			}
			DoMove(sourcePath, destPath);
		} catch (System.IO.IOException e) {
		    LrS.a(e, "Unable to move file \"" + sourcePath + "\" to \"" + destPath + "\". Error: " + LrS.d(e) + ".");
		}
   } else {
		try {
			// A directory cannot be moved into an existing file, so a destination that is a file
			// leads to LrS.R.
			if(fos.Iw(destPath, "").Equals("file") && fos.IJ(destPath, "")){
				LrS.R("The source specfied can be one or more files which cannot be moved to a single file.");
			}
			// A missing destination directory is created only under force, as in the file branch.
			if (!fos.IJ(destPath, "")) { 
				if (this.force){
				  fos.Ir(destPath, "f");
				}else{
					LrS.R("The destination directory \"" + destPath + "\" does not exist.");
				}
			}
			DoMoveDir(sourcePath, destPath);
		} catch (System.Exception e) {
		    LrS.a(e, "Unable to move directory \"" + sourcePath + "\" to \"" + destPath + "\". Error: " + LrS.d(e) + ".");
		}
    }
}
/// <summary>
/// Passes "f" to bN when force is set, then adds one row with the source and destination paths.
/// </summary>
void DoMove(string src, string dst){
	fileService.bN(src, dst, this.force ? "f": "");
	current.CT("source", src);
	current.CT("destination", dst);
	current.CE(src, "File \"" + src + "\" was moved to \"" + dst + "\" on " + LrS.v() + ".");
}
/// <summary>
/// Ensures dst through Ir with "f", whatever the force input, and handles each entry of src listed
/// with "*" and "all". Files go through DoMove; subdirectories recurse first, and their row is
/// added after their content. Entries that are neither "dir" nor "file" are left alone. IY on src
/// runs last, after its content is handled.
/// </summary>
void DoMoveDir(string src, string dst){
		fileService.Ir(dst, "f");
		Lea [] items = fileService.bF(src, "*", "all");
		for (int i = 0; i < items.Length; ++i) {
		    Lea li = items[i];
			// The target is dst, the LUg.W() string and the entry's A, so the tree keeps its shape
			// under dst.
			string newname = dst + LUg.W() + li.A;
			if (li.I.Equals("dir")) {
				DoMoveDir(li.b, newname);
				current.CT("source", li.b);
				current.CT("destination", newname);
				current.CE(li.b, "Directory \"" + li.b + "\" was moved to \"" + newname + "\" on " + LrS.v() + ".");
			} else if (li.I.Equals("file")) {
				DoMove(li.b, newname);
			}
		}
		fileService.IY(src, "");
}
}
/// <summary>
/// Reads a whole file into memory and decodes it with the chosen encoding into one "data" output.
/// </summary>
internal class Lrr : Dk
{
public string Sb()  {
    string info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
    return info;
}
public void TI(LaM context) {
    LeS fos = (Lek)context.Eu("file.service");
    string src;
    try {
		src = LrS.j(context.Eo(context.Ep("file")), "utf-8");
    } catch (System.Exception e) {
		throw new Law("file:read", LrS.d(e));
    }
    string file;
    string data = "";
    string genmode= null;
    try {
		file = fos.Eb(src);
		// The encoding input is upper-cased, with "UTF-8" used when it is absent.
		genmode = (context.Ep("encoding") ?? "UTF-8").ToUpper();
		LMB r = (LMB)fos.bT(src, "r", false);
		byte [] resdata = new byte[0];
		// Chunks of up to 2046 bytes are read until Er returns -1; a count of 0 appends nothing
		// and the loop goes on.
		byte []buf = new byte[2046];
		int count = 0;
		while ((count = r.Er(buf)) > -1) {
		    resdata = this.Append(resdata, buf, count);
		}
		// Decoding happens once over all collected bytes, so a multi-byte character split across
		// chunks is decoded whole.
		data = LrS.H(resdata, genmode);
		r.Eb();
    } catch (System.IO.IOException ioe) {
		throw new Law("file:read", LrS.d(ioe));
    }
    context.CT("data", data);
    context.CE("File read.", "File data for " + file);
}
/// <summary>
/// Returns a new array of head plus the first length bytes of tail; for example head 4096 and
/// length 2046 give 6142 bytes.
/// </summary>
byte[] Append(byte[] head,byte[] tail,int length){
    byte[] m = new byte[head.Length + length];
    for (int i = 0; i < head.Length; ++i) { m[i] = head[i];}
    int s = head.Length;
    for (int i = 0; i < length; ++i) { m[s++] = tail[i];}
    return m;
}
}
/// <summary>
/// Reads a file one byte at a time and adds one row per record ended by the separator, numbering
/// records from 1.
/// </summary>
internal class Lrq : Dk
{
public string Sb()  {
    string info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
    return info;
}
public void TI(LaM context) {
    Lei fos = (Lek)context.Eu("file.service");
    string src;
    try {
		src = LrS.j(context.Eo(context.Ep("file")), "utf-8");
    } catch (System.Exception e) {
		throw new Law("file:readLine", LrS.d(e));
    }
    string file;
    LMB r = null;
    string lineSep = "\n";
    string genmode = null;
    try {
		file = fos.Eb(src);
		r = (LMB)fos.bT(src, "r", false);
		// Replaces the "\n" default with the separator input; it is turned into bytes with the
		// same encoding used to decode records.
		lineSep = context.Ep("separator");
		genmode = (context.Ep("encoding") ?? "UTF-8").ToUpper();
		int count;
		int line = 1;
		// A one-byte buffer lets the end of the collected bytes be checked after every byte, so a
		// record ends as soon as its separator is complete.
		byte[] buf = new byte[1];
		byte[] resdata = new byte[0];
		
		while ((count = r.Er(buf)) != -1) {
			// The separator is matched in raw bytes in the chosen encoding, the one records are
			// decoded with.
			resdata = Append(resdata, buf);
			// pos is where the separator starts; with "\r\n" in UTF-8 (0x0D 0x0A) and collected
			// bytes "ab\r\n", pos is 2 and the record is "ab" without the separator.
			int pos = SeparatorIndex(resdata, lineSep, genmode);
		    if (pos != -1) {                       			       
				context.CT("data", LrS.H(Head(resdata, pos), genmode));
				context.CT("line", line.ToString());
				context.CE("File read.", "File data for " + file);
                // The buffer is emptied and the line number advanced only after a record is handed
                // on.
                resdata = new byte[0];
				line++;
			}
		}
		r.Eb();
		// Set to null so the finally block does not call Eb a second time after a normal end.
		r = null;
		// Whatever followed the last separator, possibly no bytes at all, becomes the final record
		// with the next line number.
		context.CT("data", LrS.H(resdata, genmode));
		context.CT("line", line.ToString());
		context.CE("File read.", "File data for " + file);
    } catch (System.IO.IOException ioe) {
		throw new Law("file:read", LrS.d(ioe));
    } finally {
		if (r != null) {
			r.Eb();
		}
    }
}
/// <summary>
/// Checks only whether data ends with the separator's bytes, comparing from the last byte
/// backwards, and returns the separator's start index or -1. The separator is re-encoded on every
/// call. If both run out together the whole data is the separator and 0 is returned. An empty
/// separator returns data.Length at once, so each byte becomes a record of its own.
/// </summary>
int SeparatorIndex(byte[] data,string separator,string encodingName){
	Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
	byte[] sepBytes = encoding.GetBytes(separator);
	int sepPos = -1;
	int dataPos = 0;
	sepPos=sepBytes.Length -1;
	dataPos=data.Length - 1;
	while(sepPos >= 0 && dataPos >= 0){
	  if(sepBytes[sepPos] != data[dataPos])return -1;
	  sepPos--;
	  dataPos--;
	}
	if (sepPos== -1) return dataPos + 1;
	if (dataPos== -1) return -1;
	return -1;
}
/// <summary>
/// Returns a new array of head followed by all of tail; Lrq calls it with one byte per call.
/// </summary>
byte[] Append(byte[] head,byte[] tail){
    byte[] m = new byte[head.Length + tail.Length];
    for (int i = 0; i < head.Length; ++i) { m[i] = head[i];}
    int s = head.Length;
    for (int i = 0; i < tail.Length; ++i) { m[s++] = tail[i];}
    return m;
}
/// <summary>
/// Copies the first length bytes of data; length 0 gives an empty array.
/// </summary>
byte [] Head(byte[] data,int length) {
    byte[] m = new byte[length];    
    for (int i = 0; i < m.Length; i++) { m[i] = data[i];}
    return m;
}
}
/// <summary>
/// Encodes the data input and writes it to a file, truncating or appending, and reports the path
/// and a time.
/// </summary>
internal class Lrj : Dk
{
public string Sb()  {
    string info = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
    return info;
}
public void TI(LaM context) {
    LeS fos = (Lek)context.Eu("file.service");
    string src;
    try {
	src = (LrS.j(context.Eo(context.Ep("file")), "utf-8"));
    } catch (System.Exception e) {
		throw new Law("file:write", LrS.d(e));
    }
    string file;
    try {
	file = fos.Eb(src);
    } catch (System.IO.IOException ioe) {
	throw new Law("file:write", LrS.d(ioe));
    }
	string mode = context.Ep("mode");
	// A missing mode counts as "truncate"; any other unknown value sets neither bTruncate nor
	// bAppend.
	if(mode == null) mode = "truncate";
	bool bTruncate = false;
	if(mode.Equals("truncate")) bTruncate = true;
    bool bAppend = mode.Equals("append");
    bool force = LjY.H(context.Ep("force"));
    string srcData = context.Ep("data");
    string encoding = (context.Ep("encoding") ?? "UTF-8").ToUpper();
    // The mode string grows from "w": append adds "+" and force adds "f", so append with force
    // gives "w+f".
    string m = "w";
    if (bAppend) {
		m += "+";
    }
    if (force) {
		m += "f";
    }
    // Eb's result for the path must not be null, empty or "."; otherwise LrS.R is called with it.
    if (file == null || file.Equals("") || file.Equals(".")) {
		LrS.R("The file name specified \"" + file + "\" is not a valid file name.");
    }
    try {
		// Encoding.GetEncoding throws ArgumentException for an unknown encoding name, and the data
		// is encoded in full before the output is opened.
		byte [] src1 = System.Text.Encoding.GetEncoding(encoding).GetBytes(srcData);
		LMB fosOut = (LMB)fos.bE(src, m, bTruncate);
		fosOut.EJ(src1);
		fosOut.Eb();
    } catch (System.IO.IOException e) {
        LrS.a(e, "Unable to write data to \"" + src + "\". Error: " + LrS.d(e) + ".");
    }
    // Reports the resolved path src, not the value checked above.
    context.CT("file", src);
    context.CT("cdate", LrS.v());
    context.CE("File write.", "File \"" + src + "\" was created on " + LrS.v() + ".");
}
}
/// <summary>
/// Copies settings from the "_connection" item onto the input, filling attributes the caller left
/// open.
/// </summary>
internal class LrY
{
public static void O(LaM context, LHw input)
{
    LeP languageService = (LeP)context.Eu("language.service");
    LHw connection = languageService.EE("_connection");
    // connectionobject is copied unconditionally, before LFO.Ic and the checks below.
    input.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
	LFO.Ic(input, connection);
    // Each value is copied only where LFO.yR holds for the input's attribute and not for the
    // connection's; input keys are lower-case, connection keys mixed-case.
    if (LFO.yR(input.GetAttr("uri")) && !LFO.yR(connection.GetAttr("URI")))
    {
		input.SetAttr("uri", connection.GetAttr("URI"));
    }
    if (LFO.yR(input.GetAttr("user")) && !LFO.yR(connection.GetAttr("User")))
    {
		input.SetAttr("user", connection.GetAttr("User"));
    }
    if (LFO.yR(input.GetAttr("password")) && !LFO.yR(connection.GetAttr("Password")))
    {
		input.SetAttr("password", connection.GetAttr("Password"));
    }
    if (LFO.yR(input.GetAttr("authscheme")) && !LFO.yR(connection.GetAttr("AuthScheme")))
    {
		String authScheme = connection.GetAttr("authscheme").ToUpper();
		// The scheme is upper-cased, so "basic" becomes "BASIC", and "kerberosdelegation" in any
		// case is mapped to "PROPRIETARY".
		if (authScheme.Equals("KERBEROSDELEGATION"))
		{
		    authScheme = "PROPRIETARY";
		}
		input.SetAttr("authscheme", authScheme);
    }
    if (LFO.yR(input.GetAttr("kerberostoken")) && !LFO.yR(connection.GetAttr("KerberosToken")))
    {
		input.SetAttr("kerberostoken", connection.GetAttr("KerberosToken"));
    }
    if (LFO.yR(input.GetAttr("token")) && !LFO.yR(connection.GetAttr("OAuthAccessToken")))
    {
		input.SetAttr("token", connection.GetAttr("OAuthAccessToken"));
    }
    if (LFO.yR(input.GetAttr("token_secret")) && !LFO.yR(connection.GetAttr("OAuthAccessTokenSecret")))
    {
		input.SetAttr("token_secret", connection.GetAttr("OAuthAccessTokenSecret"));
    }
    if (LFO.yR(input.GetAttr("client_id")) && !LFO.yR(connection.GetAttr("OAuthClientId")))
    {
        input.SetAttr("client_id", connection.GetAttr("OAuthClientId"));
    }
    if (LFO.yR(input.GetAttr("client_secret")) && !LFO.yR(connection.GetAttr("OAuthClientSecret")))
    {
        input.SetAttr("client_secret", connection.GetAttr("OAuthClientSecret"));
    }
    if (LFO.yR(input.GetAttr("launch_browser_cmd")) && !LFO.yR(connection.GetAttr("OAuthLaunchBrowserCmd")))
    {
        input.SetAttr("launch_browser_cmd", connection.GetAttr("OAuthLaunchBrowserCmd"));
    }
}
}
internal class LrP
{
/// <summary>
/// Gives each column a path under the repeat element and stores it with the column name as a
/// delimited, aggregate or element-map pair, then calls br with a new LqF, the input and the
/// script.
/// </summary>
public static void k(LaM context, LHw[] columns, LHw input, rN script)
{
    String repeatElement = LFO.Sr(context.CS("RepeatElement", 0), "");
    // Ensures a trailing '/', so "/items/item" becomes "/items/item/" and column names can be
    // appended directly.
    if (!(repeatElement.EndsWith("/")))
    {
		repeatElement = (repeatElement + "/");
    }
    String subRepeatElement = LFO.Sr(context.Ep("SubRepeatElement"), "");
    if (!(LFO.yR(subRepeatElement)))
    {
		// Removes one trailing '/', so "/a/b/" is passed to LNw.f with bounds 0 and 4.
		if (subRepeatElement.LastIndexOf("/") == subRepeatElement.Length - 1)
		{
		    subRepeatElement = LNw.f(subRepeatElement, 0, subRepeatElement.Length - 1);
		}
    }
    String columnName = "";
    LHw[] columnArray = columns;
    for (int index = 0; (index < columnArray.Length); index++)
    {
		LHw column = columnArray[index];
		String path = LFO.Sr(column.GetAttr("other:xPath"), "");
		columnName = column.GetAttr("columnname");
		// A non-empty xPath without a leading '/' is relative: "name" becomes "/items/item/name";
		// one starting with '/' stays as given; an empty one uses the column name under the repeat
		// element.
		if (!(0 >= path.Length))
		{
		    if (!(path.StartsWith("/")))
		    {
				path = (repeatElement + path);
		    }
		}
		else
		{
		    path = (repeatElement + columnName);
		}
		// valueformat is lower-cased, so "Delimited" and "AGGREGATE" match too; those columns skip
		// the element-map pair.
		if (LFO.Sr(column.GetAttr("other:valueformat"), "").ToLower().Equals("delimited"))
		{
		    input.SetAttr("delimitedpath#", path);
		    input.SetAttr("delimitedname#", columnName);
		    continue;
		}
		if (LFO.Sr(column.GetAttr("other:valueformat"), "").ToLower().Equals("aggregate"))
		{
		    input.SetAttr("aggregatepath#", path);
		    input.SetAttr("aggregatename#", columnName);
		    continue;
		}
		input.SetAttr("elementmappath#", path);
		input.SetAttr("elementmapname#", columnName);
    }
    input.SetAttr("repeatelement", repeatElement, 0);
    input.SetAttr("subrepeatelement", subRepeatElement);
    context.br(new LqF(), input, script);
}
}
/// <summary>
/// Serves a query: builds its input item, fills connection settings and the table's columns, and
/// passes itself to LrP.k as the script.
/// </summary>
internal class Lrx : LrP, Dk , rN
{
public void TI(LaM context)
{
    this.context = context;
    LHw input = this.context.EE();
	LFO.gk(this.context.EC(), input, false);
    LrY.O(this.context, input); //setConnectionProperties
    LeP lvs = (LeP)this.context.Eu("language.service");
    LHw queryObj = lvs.EE("_query");
    // The table name is lower-cased both for the check below and for the query:table attribute.
    String tableName = queryObj.GetAttr("table").ToLower();
    input.SetAttr("query:table", queryObj.GetAttr("table").ToLower());
    input.SetAttr("indexparentnodes", "FALSE");
    input.SetAttr("getallrepeatelementtags", "FALSE");
    // Columns come from CF with a DT only when LFO.yR does not hold for the table name; otherwise
    // an empty column array goes to LrP.k.
    if (!LFO.yR(tableName))
    {
		this.columns = this.context.CF(new DT(), input);
    }
    else
    {
		this.columns = new LHw[0];
    }
    LrP.k(this.context, this.columns, input, this);
}
internal LaM context;
internal LHw[] columns;

public String Sb() {
    // Gives the description of a fresh LqF instead of a string of its own.
    String info = new LqF().Sb();
    return info;
}
public void TS(LHw item)
{
    // Calls EN on the stored context for each item passed in.
    this.context.EN();
}
}
}
