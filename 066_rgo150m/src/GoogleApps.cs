/*
 * Holds resource classes that each return a fixed rsb:info XML description from tO and do their
 * work in tn against a Tpp context. Most of them fetch the "file.service" object from the context
 * to list a directory, create a directory, move a file or directory tree, read a file whole or in
 * separator-delimited pieces, store uploaded content, or write text. Each writes its named output
 * values on the context and finishes each result with a JK call. TRL handles calendar events
 * instead. It normalises inputs, resolves a calendar id, picks one of five operation resources
 * from the "action" value and hands them to context.wg with itself. Rows then come back through
 * its tZ, which reshapes columns and builds a "token:count" paging value.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Xml.XPath;
using System.Text;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using EvdeFen.ODBC;

namespace rgo150m
{
  /// <summary>
  /// Directory listing resource. tn resolves the inputs into the four fields below and then walks
  /// the tree through ListEntries and PushEntries, which read those fields and the stored context,
  /// so the fields must be set before any listing starts.
  /// </summary>
  internal class THz : az, Hw
  {
    #region Implementation of IResource

    public string tO()
    {
      // Declares the per-entry outputs that PushEntries writes, plus the inputs path, mask,
      // recurse and fileordir.
      string info = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
      return info;
    }

    /// <summary>
    /// Reads the path first. Then fileordir, mask and recurse. A wildcard in the path is then moved
    /// into the mask, and the path must exist and be of type "dir" before anything is listed.
    /// </summary>
    public void tn(Tpp context)
    {
      this.context = context;
      TLq fileService = (TLF) context.qA("file.service");
      string path;
      try
      {
        path = THO.p(context.qh(context.qC("path")), "utf-8");
      }
      catch (Exception exception)
      {
        // Any failure while resolving the path is rethrown as a TpY tagged "file:listDir", so
        // callers never see the raw exception type.
        throw new TpY("file:listDir", THO.u(exception));
      }
      string fileOrDir = context.qC("fileordir");
      if (fileOrDir == null)
      {
        fileOrDir = "";
      }
      // Only the exact, case-sensitive values "files" and "dirs" narrow the listing. A missing
      // value (turned into "" above) or any other text keeps both entry kinds. Each branch only
      // ever clears a flag and never sets one back to true.
      if (fileOrDir.Equals("files"))
      {
        this.includeDirs = false;
      }
      else
      {
        if (fileOrDir.Equals("dirs"))
        {
          this.includeFiles = false;
        }
      }
      this.mask = context.qC("mask");
      this.recurse = DLT.L(context.qC("recurse"));
      // A '*' or '?' in the resolved path means the caller put the filter in the path itself. The
      // last segment of the raw input then becomes the mask and the text before it becomes the
      // directory.
      if ((path.IndexOf('*') != -1) || (path.IndexOf('?') != -1))
      {
        // An explicit mask other than "*" would clash with the wildcard taken from the path, so
        // the two are refused together. A mask left at "*" is treated as unset.
        if ((this.mask != null) && !this.mask.Equals("*"))
        {
          THO.v("Mask cannot be repeated both as part of the source path and as an input attribute.");
        }
        else
        {
          string rawPath = context.qC("path");
          // One trailing TYM.b() is dropped first, so an input ending in it still splits at the
          // segment that holds the wildcard rather than at its final character.
          if (rawPath.EndsWith(TYM.b()))
          {
            rawPath = Tup.x(rawPath, 0, rawPath.Length - 1);
          }
          int separatorIndex = rawPath.LastIndexOf(TYM.b());
          if (separatorIndex != -1)
          {
            // The raw input is cut, not the already resolved path. The parent part is passed
            // through qh again on its own.
            path = context.qh(Tup.x(rawPath, 0, separatorIndex));
            this.mask = Tup.x(rawPath, separatorIndex + 1, rawPath.Length);
          }
          else
          {
            THO.v("Can't find parent path and mask");
          }
        }
      }
      try
      {
        // Existence is checked before type, so a missing path and a path that is not a directory
        // give different messages. An IOException from the checks or from the listing is reported
        // with the path in the text.
        if (!fileService.Ui(path, ""))
        {
          THO.v("The source path \"" + path + "\" specified does not exist.");
        }
        else
        {
          if (!fileService.UB(path, "").Equals("dir"))
          {
            THO.v("The source path \"" + path + "\" specified is not a valid directory.");
          }
        }
        this.ListEntries(path, fileService);
      }
      catch (IOException exception)
      {
        THO.H(exception, ("Unable to list directory \"" + path + "\". Error: " + THO.u(exception) + "."));
      }
    }

    public void tZ(TMY row)
    {
    }

    #endregion

    #region Implementation methods

    /// <summary>
    /// Pushes files matching the mask, then directories matching the mask, for one directory. With
    /// recurse set it descends into every subdirectory depth-first, so a directory's own entries
    /// come before its children's. Subdirectories are found with "*", so the mask filters output
    /// but not traversal. Example: A holds a.txt and subfolder B holding b.txt, with mask "*.txt":
    /// rows are a.txt and then b.txt, and B itself gives no row.
    /// </summary>
    private void ListEntries(string directory, TLq fileService)
    {
      TLJ[] subdirectories;
      int index;
      if (this.includeFiles)
      {
        this.PushEntries(fileService.wU(directory, this.mask, "file"));
      }
      if (this.includeDirs)
      {
        this.PushEntries(fileService.wU(directory, this.mask, "dir"));
      }
      if (this.recurse)
      {
        subdirectories = fileService.wU(directory, "*", "dir");
        if (subdirectories != null)
        {
          index = 0;
          while (index < subdirectories.Length)
          {
            TLJ subdirectory = subdirectories[index];
            // Recursion uses the entry's j value, the same one written as "fullname", as the next
            // directory path.
            this.ListEntries(subdirectory.j, fileService);
            index++;
          }
        }
      }
    }

    /// <summary>
    /// Writes one result per entry, each closed by JK with the full name and a "(directory)" or
    /// "(file)" label. A null array from the file service is treated as no entries.
    /// </summary>
    private void PushEntries(TLJ[] entries)
    {
      int index;
      string extension;
      int dotIndex;
      if (entries == null)
      {
        return;
      }
      index = 0;
      while (index < entries.Length)
      {
        this.context.JO("name", entries[index].i);
        this.context.JO("fullname", entries[index].j);
        extension = "";
        // The extension starts at the last dot of the name. "report.tar.gz" gives ".gz", a name
        // with no dot gives "", and ".profile" gives the whole name because a dot at index 0 still
        // counts.
        dotIndex = entries[index].i.LastIndexOf('.');
        if (dotIndex >= 0)
        {
          extension = Tup.L(entries[index].i, dotIndex);
        }
        this.context.JO("extension", extension);
        this.context.JO("ctime", entries[index].Y);
        this.context.JO("atime", entries[index].p);
        this.context.JO("mtime", entries[index].L);
        this.context.JO("attributes", entries[index].F);
        // Only entries of type "file" report their M value as size. Every other type reports "0".
        this.context.JO("size", (entries[index].G.Equals("file") ? ("" + entries[index].M) : "0"));
        this.context.JO("isdir", (entries[index].G.Equals("dir") ? "true" : "false"));
        // The guid joins the full name and the entry's v value with "-", so it differs whenever v
        // differs for the same path.
        this.context.JO("rss:guid", (entries[index].j + "-" + entries[index].v));
        this.context.JK(entries[index].j, (entries[index].i + (entries[index].G.Equals("dir") ? " (directory)" : " (file)")));
        index++;
      }
    }
    #endregion

    #region Property variables
    /// <summary>
    /// Set in tn and read by PushEntries, which has no context parameter of its own.
    /// </summary>
    private Tpp context;
    /// <summary>
    /// Both kinds are included unless fileordir clears one of them.
    /// </summary>
    private bool includeFiles = true;
    private bool includeDirs = true;
    private bool recurse = false;
    /// <summary>
    /// Default mask. tn overwrites it with the mask input, or with the segment taken from a
    /// wildcard path.
    /// </summary>
    private string mask = "*";
    #endregion

  }
}

namespace rgo150m
{
  /// <summary>
  /// Directory creation resource. The path is resolved, checked for being non-empty, and passed to
  /// the file service's Ug with an options string.
  /// </summary>
  internal class TRc : az
  {
    #region Implementation of IResource

    public string tO()
    {
      string info = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
      return info;
    }

    /// <summary>
    /// The "force" input adds "f" to the Ug options. Without it the options string stays empty.
    /// </summary>
    public void tn(Tpp context)
    {
      TLq fileService = (TLF) context.qA("file.service");
      string path;
      try
      {
        path = THO.p(context.qh(context.qC("path")), "utf-8");
      }
      catch (Exception exception)
      {
        throw new TpY("file:MakeDir", THO.u(exception));
      }
      string options = "";
      bool force = DLT.L(context.qC("force"));
      if (force)
      {
        options = options + "f";
      }
      // The check runs on the resolved value, so an input that resolves to null or "" is refused
      // before Ug is called.
      if ((path == null) || (path.Equals("")))
      {
        THO.v("Directory could not be created because invalid path was specified.");
      }
      try
      {
        fileService.Ug(path, options);
      }
      catch (IOException exception)
      {
        string message = THO.u(exception);
        THO.v("Unable to create directory to \"" + path + "\". Error: " + message + ".");
      }
      // The outputs and the JK row are written only after Ug returns without an IOException.
      context.JO("path", path);
      context.JO("cdate", THO.W());
      context.JK("Directory creation.", ("Directory \"" + path + "\" was created on " + THO.W() + "."));
    }
    #endregion

  }
}

namespace rgo150m
{
  /// <summary>
  /// Move resource. tn validates source and destination and decides between the file path and the
  /// directory path. MoveFile and MoveDirectory then do the work through the fields below, writing
  /// one result per moved item.
  /// </summary>
  internal class TRT : az
  {
    #region Implementation of IResource

    public string tO()
    {
      string info = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
      return info;
    }

    public void tn(Tpp context)
    {
      this.context = context;
      // isFile is an instance field, so it is cleared on every call. A previous call that moved a
      // file cannot steer this one into the file branch.
      this.isFile = false;
      this.force = DLT.L(context.qC("force"));
      string source;
      string destination;
      try
      {
        source = THO.p(context.qh(context.qC("source")), "utf-8");
        destination = THO.p(context.qh(context.qC("destination")), "utf-8");
      }
      catch (Exception exception)
      {
        throw new TpY("file:move", THO.u(exception));
      }
      // The comparison is an exact, case-sensitive string match on the resolved paths. Two
      // spellings of the same location pass this check.
      if (source.Equals(destination))
      {
        THO.v("The source path must be different from the destination.");
      }
      this.fileService = (TLF) context.qA("file.service");
      this.sourcePath = source;
      try
      {
        // The source must exist. Only type "file" selects the file branch, and any other existing
        // type is treated as a directory.
        if (this.fileService.Ui(this.sourcePath, ""))
        {
          if (this.fileService.UB(this.sourcePath, "").Equals("file"))
          {
            this.isFile = true;
          }
        }
        else
        {
          THO.v("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
        }
      }
      catch (IOException exception)
      {
        throw new TpY("file:move", THO.u(exception));
      }
      if (this.isFile)
      {
        // The parent of the destination is the text before its last TYM.b(). If there is none, the
        // destination has no parent part and no directory check is made.
        string destinationDirectory = destination;
        int separatorIndex = destinationDirectory.LastIndexOf(TYM.b());
        if (separatorIndex != -1)
        {
          destinationDirectory = Tup.x(destinationDirectory, 0, separatorIndex);
        }
        try
        {
          if (separatorIndex != -1 && !this.fileService.Ui(destinationDirectory, ""))
          {
            // A missing parent directory is created with "f" only when force is set. Otherwise the
            // move is refused before any file is touched.
            if (this.force)
            {
              this.fileService.Ug(destinationDirectory, "f");
            }
            else
            {
              THO.v("The destination directory \"" + destinationDirectory + "\" does not exist.");
            }
          }
          this.MoveFile(this.sourcePath, destination);
        }
        catch (IOException exception)
        {
          THO.H(exception, ("Unable to move file \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + THO.u(exception) + "."));
        }
      }
      else
      {
        try
        {
          // A directory can't be moved onto an existing file, so that case is refused before any
          // directory is created.
          if (this.fileService.UB(destination, "").Equals("file") && this.fileService.Ui(destination, ""))
          {
            THO.v("The source specfied can be one or more files which cannot be moved to a single file.");
          }
          // Without force, a missing destination directory stops the move. With force it is
          // created first.
          if (!this.fileService.Ui(destination, ""))
          {
            if (this.force)
            {
              this.fileService.Ug(destination, "f");
            }
            else
            {
              THO.v("The destination directory \"" + destination + "\" does not exist.");
            }
          }
          this.MoveDirectory(this.sourcePath, destination);
        }
        catch (Exception exception)
        {
          THO.H(exception, ("Unable to move directory \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + THO.u(exception) + "."));
        }
      }
    }

    #endregion

    #region Implementation methods

    /// <summary>
    /// The file service's ww receives "f" when force is set. Each moved file writes its own source
    /// and destination outputs and a JK row.
    /// </summary>
    private void MoveFile(string source, string destination)
    {
      this.fileService.ww(source, destination, this.force ? "f" : "");
      this.context.JO("source", source);
      this.context.JO("destination", destination);
      this.context.JK(source, ("File \"" + source + "\" was moved to \"" + destination + "\" on " + THO.W() + "."));
    }

    /// <summary>
    /// Moves a tree bottom-up. The destination is created with "f" on every call whatever the force
    /// input says. Each entry is moved to destination + TYM.b() + its name, and the source is
    /// removed with UX only after all its contents are gone. Example: moving A, which holds f1 and
    /// B/f2, to Z gives rows for f1→Z/f1, B/f2→Z/B/f2 and then B→Z/B. The top directory A gets no
    /// row of its own.
    /// </summary>
    private void MoveDirectory(string source, string destination)
    {
      this.fileService.Ug(destination, "f");
      TLJ[] entries = this.fileService.wU(source, "*", "all");
      for (int index = 0; index < entries.Length; index++)
      {
        TLJ entry = entries[index];
        string target = destination + TYM.b() + entry.i;
        if (entry.G.Equals("dir"))
        {
          // A subdirectory's row is written after the recursive call, so its contents' rows come
          // first.
          this.MoveDirectory(entry.j, target);
          this.context.JO("source", entry.j);
          this.context.JO("destination", target);
          this.context.JK(entry.j, ("Directory \"" + entry.j + "\" was moved to \"" + target + "\" on " + THO.W() + "."));
        }
        else
        {
          // Entries whose type is neither "dir" nor "file" are neither moved nor reported.
          if (entry.G.Equals("file"))
          {
            this.MoveFile(entry.j, target);
          }
        }
      }
      this.fileService.UX(source, "");
    }
    #endregion

    #region Property variables
    /// <summary>
    /// State shared by tn, MoveFile and MoveDirectory. It is overwritten on each call.
    /// </summary>
    internal string sourcePath = null;
    internal bool isFile = false;
    internal bool force = false;
    internal Tpp context = null;
    internal TLq fileService = null;
    #endregion

  }
}

namespace rgo150m
{
  /// <summary>
  /// Whole-file read resource. It collects every byte of the file and decodes them once into a
  /// single "data" output.
  /// </summary>
  internal class TRD : az
  {
    #region Implementation of IResource

    public string tO()
    {
      string info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
      return info;
    }

    public void tn(Tpp context)
    {
      TLg fileService = (TLF) context.qA("file.service");
      string path;
      try
      {
        path = THO.p(context.qh(context.qC("file")), "utf-8");
      }
      catch (Exception exception)
      {
        throw new TpY("file:read", THO.u(exception));
      }
      string fileName;
      string data = "";
      string encoding = null;
      try
      {
        fileName = fileService.Vl(path);
        // A missing encoding input falls back to "UTF-8", and the name is upper-cased before use.
        encoding = (context.qC("encoding") ?? "UTF-8").ToUpper();
        TeH stream = (TeH) fileService.wO(path, "r", false);
        byte[] content = new byte[0];
        byte[] buffer = new byte[2046];
        int bytesRead;
        // Reading stops only when qg returns -1, so a zero-length read just appends nothing and
        // loops again.
        while ((bytesRead = stream.qg(buffer)) > -1)
        {
          content = this.Append(content, buffer, bytesRead);
        }
        // Decoding happens after all bytes are collected, so a multi-byte character split across
        // two 2046-byte reads still decodes correctly.
        data = THO.k(content, encoding);
        stream.qO();
      }
      catch (IOException exception)
      {
        throw new TpY("file:read", THO.u(exception));
      }
      context.JO("data", data);
      context.JK("File read.", ("File data for " + fileName));
    }

    /// <summary>
    /// Builds a new array holding existing followed by the first count bytes of buffer. Bytes of
    /// buffer past count are ignored, for example 3 existing bytes and count 2 give a 5-byte
    /// result.
    /// </summary>
    private byte[] Append(byte[] existing, byte[] buffer, int count)
    {
      byte[] result = new byte[existing.Length + count];
      int index;
      for (index = 0; index < existing.Length; index++)
      {
        result[index] = existing[index];
      }
      for (index = 0; index < count; index++)
      {
        result[index + existing.Length] = buffer[index];
      }
      return result;
    }
    #endregion

  }
}

namespace rgo150m
{
  /// <summary>
  /// Line-by-line read resource. It writes one "data"/"line" result per separator found, plus a
  /// final result for whatever follows the last separator.
  /// </summary>
  internal class TRB : az
  {
    #region Implementation of IResource

    public string tO()
    {
      string info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
      return info;
    }

    public void tn(Tpp context)
    {
      TLq fileService = (TLF) context.qA("file.service");
      string path;
      try
      {
        path = THO.p(context.qh(context.qC("file")), "utf-8");
      }
      catch (Exception exception)
      {
        throw new TpY("file:readLine", THO.u(exception));
      }
      string fileName;
      string separator = "\n";
      TeH stream = null;
      string encoding = "";
      try
      {
        fileName = fileService.Vl(path);
        stream = (TeH)fileService.wO(path, "r", false);
        // The separator input replaces the "\n" default assigned above.
        separator = context.qC("separator");
        encoding = (context.qC("encoding") ?? "UTF-8").ToUpper();
        int bytesRead;
        int lineNumber = 1;
        byte[] buffer = new byte[1];
        byte[] line = new byte[0];
        // Bytes are read one at a time, and after each one the tail of the growing line is
        // compared with the encoded separator. A separator is therefore detected as soon as its
        // last byte arrives.
        while ((bytesRead = stream.qg(buffer)) != -1)
        {
          line = this.Append(line, buffer);
          int separatorIndex = this.FindSeparator(line, separator, encoding);
          if (separatorIndex != -1)
          {
            // Only the bytes before the separator are decoded, so the separator never appears in
            // "data". Line numbers start at 1.
            context.JO("data", THO.k(this.Take(line, separatorIndex), encoding));
            context.JO("line", lineNumber.ToString());
            context.JK("File read.", ("File data for " + fileName));
            line = new byte[0];
            lineNumber++;
          }
        }
        stream.qO();
        // The stream is cleared after closing so the finally block does not close it a second
        // time.
        stream = null;
        context.JO("data", THO.k(line, encoding));
        context.JO("line", lineNumber.ToString());
        context.JK("File read.", ("File data for " + fileName));
      }
      catch (IOException exception)
      {
        throw new TpY("file:read", THO.u(exception));
      }
      finally
      {
        if (stream != null)
        {
          stream.qO();
        }
      }
    }

    /// <summary>
    /// Returns the index where the separator starts if data ends with it, otherwise -1. The
    /// separator is encoded with the same encoding used to decode lines, and the bytes are compared
    /// from the end backwards. Example: data [61 0A] with separator [0A] matches once, leaves
    /// dataIndex at 0 and returns 1. Data shorter than the separator returns -1, and an empty
    /// separator returns data.Length.
    /// </summary>
    private int FindSeparator(byte[] data, string separator, string encodingName)
    {
      Encoding encoding = Encoding.GetEncoding(encodingName);
      byte[] separatorBytes = encoding.GetBytes(separator);
      int separatorIndex = -1;
      int dataIndex = 0;
      separatorIndex = separatorBytes.Length - 1;
      dataIndex = data.Length - 1;
      while ((separatorIndex >= 0) && (dataIndex >= 0) && (separatorBytes[separatorIndex] == data[dataIndex]))
      {
        separatorIndex--;
        dataIndex--;
      }
      if (separatorIndex == -1)
      {
        return dataIndex + 1;
      }
      else
      {
        return -1;
      }
    }

    /// <summary>
    /// Copies all of buffer after existing. The caller's buffer is one byte long, so each call
    /// grows the line by one byte.
    /// </summary>
    private byte[] Append(byte[] existing, byte[] buffer)
    {
      byte[] result = new byte[existing.Length + buffer.Length];
      int index;
      for (index = 0; index < existing.Length; index++)
      {
        result[index] = existing[index];
      }
      for (index = 0; index < buffer.Length; index++)
      {
        result[index + existing.Length] = buffer[index];
      }
      return result;
    }

    /// <summary>
    /// Returns the first count bytes of data, that is, the line without its trailing separator.
    /// </summary>
    private byte[] Take(byte[] data, int count)
    {
      byte[] result = new byte[count];
      for (int index = 0; index < result.Length; index++)
      {
        result[index] = data[index];
      }
      return result;
    }
    #endregion

  }
}

namespace rgo150m
{
  /// <summary>
  /// Upload resource. It opens the target for writing and then fills it either from the raw HTTP
  /// request body or from the "data" input, closing the stream in every case.
  /// </summary>
  internal class TRK : az
  {
    #region Implementation of IResource

    public string tO()
    {
      string info = "<rsb:info desc='Receives a file from the request.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></rsb:info>";
      return info;
    }

    public void tn(Tpp context)
    {
      TLg fileService = (TLF) context.qA("file.service");
      // Unlike the other file resources here, the path only goes through qh and not through THO.p.
      string path = context.qh(context.qC("File"));
      TeH stream = null;
      try
      {
        // The file is opened before either data source is examined. Even a later "File contents
        // must be specified." error therefore comes after wK has already been called with "w".
        stream = (TeH) fileService.wK(path, "w", true);
        TJg httpContext = THp.s();
        TJq request = httpContext.qg();
        string readFromRequest = context.qC("ReadFromRequest");
        byte[] buffer;
        int bytesRead;
        if ((readFromRequest != null) && Tup.G(readFromRequest, "true"))
        {
          TJY requestStream = request.YJ();
          buffer = new byte[65536];
          bytesRead = 0;
          // The body is copied in chunks of up to 64 KiB until a read returns 0 or less, and each
          // chunk's byte count is passed to wY.
          while ((bytesRead = requestStream.wq(buffer, 0, buffer.Length)) > 0)
          {
            stream.wY(buffer, 0, bytesRead);
          }
        }
        else
        {
          string data = context.qC("data");
          if ((data == null) || (data.Length == 0))
          {
            throw new TpY("file:Receive", "File contents must be specified.");
          }
          byte[] bytes;
          // The form value is turned into bytes with UTF-8 first. With the base64 transfer
          // encoding, TLX.yy is then applied to those bytes before writing.
          bytes = System.Text.Encoding.UTF8.GetBytes(data);
          string encoding = context.qC("encoding");
          if ((encoding != null) && Tup.G(encoding, "base64"))
          {
            bytes = TLX.yy(bytes);
          }
          stream.wY(bytes, 0, bytes.Length);
        }
        context.JO("file", path);
        context.JK("Receive file.", ("File \"" + path + "\" was uploaded."));
      }
      catch (IOException exception)
      {
        // The IOException's own Message goes into the error, together with the path.
        throw new TpY("file:Receive", "Unable to write data to \"" + path + "\". Error: " + exception.Message + ".");
      }
      finally
      {
        if (stream != null)
        {
          // An IOException while closing is swallowed, so it cannot replace an error already
          // raised in the try block.
          try
          {
            stream.qO();
          }
          catch (IOException)
          {
          }
        }
      }
    }
    #endregion

  }
}

namespace rgo150m
{
  /// <summary>
  /// Write resource. It turns the mode, force and encoding inputs into an open-mode string and a
  /// truncate flag, encodes the data, and writes it in one call.
  /// </summary>
  internal class TRX : az
  {
    #region Implementation of IResource

    public string tO()
    {
      string info = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
      return info;
    }

    public void tn(Tpp context)
    {
      TLg fileService = (TLF) context.qA("file.service");
      string path;
      try
      {
        path = THO.p(context.qh(context.qC("file")), "utf-8");
      }
      catch (Exception exception)
      {
        throw new TpY("file:write", THO.u(exception));
      }
      string fileName;
      try
      {
        fileName = fileService.Vl(path);
      }
      catch (IOException exception)
      {
        throw new TpY("file:write", THO.u(exception));
      }
      string mode = context.qC("mode");
      if (mode == null)
      {
        mode = "truncate";
      }
      // Only "truncate", which is also the default when mode is missing, sets the truncate flag,
      // and only "append" adds "+". Any other mode value opens with plain "w" and truncate false.
      bool truncate = false;
      if (mode.Equals("truncate"))
      {
        truncate = true;
      }
      bool append = mode.Equals("append") ? true : false;
      bool force = DLT.L(context.qC("force"));
      string data = context.qC("data");
      string encoding = (context.qC("encoding") ?? "UTF-8").ToUpper();
      // The open mode is built by appending flags, for example append with force gives "w+f" and
      // truncate without force gives "w".
      string openMode = "w";
      if (append)
      {
        openMode += "+";
      }
      if (force)
      {
        openMode += "f";
      }
      // The name is checked after Vl extracts it from the resolved path, so a path that yields "",
      // "." or null is refused before anything is written.
      if ((fileName == null) || (fileName.Equals("")) || (fileName.Equals(".")))
      {
        THO.v("The file name specified \"" + fileName + "\" is not a valid file name.");
      }
      try
      {
        // The data is encoded before the file is opened, so an encoding failure leaves the file
        // untouched.
        byte[] bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
        TeH stream = (TeH) fileService.wK(path, openMode, truncate);
        stream.qi(bytes);
        stream.qO();
      }
      catch (IOException exception)
      {
        THO.H(exception, ("Unable to write data to \"" + path + "\". Error: " + THO.u(exception) + "."));
      }
      context.JO("file", path);
      context.JO("cdate", THO.W());
      context.JK("File write.", ("File \"" + path + "\" was created on " + THO.W() + "."));
    }
    #endregion

  }
}

namespace rgo150m
{
  /// <summary>
  /// Calendar event resource. tn resolves the calendar id, paging state and operation, and
  /// normalises date, list and aggregate inputs before handing them to the chosen resource. tZ then
  /// reshapes each returned row and applies the MaxItems limit.
  /// </summary>
  internal class TRL : az, Hw
  {
    #region Implementation of IResource

    public string tO()
    {
      // The description accepts any input and output name, because the allowed fields depend on
      // the operation.
      TuY builder = new TuY();
      builder.SK("<rsb:info                     desc='Perform an operation on calendar events.'>");
      builder.SK("<input name='*'               desc='Inputs may vary for various operations.' />");
      builder.SK("<output name='id'             desc='Id of the returned entity.' />");
      builder.SK("<output name='*'              desc='Entities may be returned with many values.' />");
      builder.SK("</rsb:info>");
      string info = builder.ToString();
      return info;
    }

    public void tn(Tpp context)
    {
      this.operation = "";
      this.context = context;
      TeD languageService = (TeD) context.qA("language.service");
      TMY whereClause = languageService.qK("_where");
      TMY inputs = context.qt();
      TIw.Kb(context.qw(), inputs, false);
      string action = context.qC("action");
      TRp.N(context, inputs);
      TRz.e(context, inputs, "CalendarEvents", new string[] {
          "maxitems",
          "timemax",
          "timemin",
          "updatedmin",
          "query",
          "orderby"});
      // MaxItems of 0 means no limit, and tZ enforces the limit only when it is non-zero.
      this.maxItems = TIw.Op(inputs.Yf("MaxItems"));
      // The paging token has the form "pagetoken:count" and is split at its last colon. For
      // example "abc:def:25" sets pagetoken "abc:def" and restores rowCount to 25, so the limit
      // counts rows across pages.
      if (!TIw.Ou(inputs.Yf("rows@next")))
      {
        string nextToken = inputs.Yf("rows@next");
        if (nextToken.Contains(":"))
        {
          int separatorIndex = nextToken.LastIndexOf(":");
          inputs.JP("pagetoken", Tup.x(nextToken, 0, separatorIndex));
          this.rowCount = TIw.Op(Tup.L(nextToken, separatorIndex + 1));
        }
      }
      // The calendar id comes from the CalendarId input first, then the WHERE clause, then the
      // email input. An email without "@" gets "@gmail.com" appended and is also copied into the
      // inputs. With none of these, the query is refused.
      if (!TIw.Ou(inputs.Yf("CalendarId")))
      {
        this.calendarId = inputs.Yf("CalendarId");
      }
      else
      {
        if ((whereClause != null) && !TIw.Ou(whereClause.Yf("CalendarId")))
        {
          this.calendarId = whereClause.Yf("CalendarId");
        }
        else
        {
          if (!TIw.Ou(inputs.Yf("email")))
          {
            string email = inputs.Yf("email");
            if (!email.Contains("@"))
            {
              email = email + "@gmail.com";
            }
            inputs.JP("CalendarId", email);
            this.calendarId = email;
          }
          else
          {
            throw DTg.k("CalendarEventsException", "You must either specify the Email in the connection string or the calendar Id in the WHERE clause to query calendar events.", new object[] {
            });
          }
        }
      }
      // The action strings are compared case-sensitively. Get without an Id lists events and Get
      // with an Id fetches one. Merge and Delete both require an Id.
      if (action.Equals("Get"))
      {
        if (TIw.Ou(context.qC("Id")))
        {
          this.operation = "googlecalEventList";
          this.operationResource = new DBI();
        }
        else
        {
          this.operation = "googlecalEventGet";
          this.operationResource = new DBS();
        }
      }
      else
      {
        if (action.Equals("Post"))
        {
          this.operation = "googlecalEventInsert";
          this.operationResource = new DBw();
        }
        else
        {
          if (action.Equals("Merge"))
          {
            if (TIw.Ou(context.qC("Id")))
            {
              throw DTg.k("CalendarEventsException", "You must specify the Id (event Id) of the event you want to update.", new object[] {
              });
            }
            if ((whereClause != null) && !TIw.Ou(whereClause.Yf("calendarId")))
            {
              inputs.JP("CalendarId", whereClause.Yf("CalendarId"));
            }
            this.operation = "googlecalEventUpdate";
            this.operationResource = new DBg();
          }
          else
          {
            if (action.Equals("Delete"))
            {
              if (TIw.Ou(context.qC("Id")))
              {
                throw DTg.k("CalendarEventsException", "You must specify the Id (event Id) of the event you want to delete.", new object[] {
                });
              }
              if ((whereClause != null) && !TIw.Ou(whereClause.Yf("calendarId")))
              {
                inputs.JP("CalendarId", whereClause.Yf("CalendarId"));
              }
              this.operation = "googlecalEventDelete";
              this.operationResource = new DBu();
            }
            else
            {
              throw DTg.k("CalendarEventsException", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[] {
              });
            }
          }
        }
      }
      // Dates are normalised first, so ConvertToAllDayDates inspects the reformatted DateTime
      // values.
      this.FormatDateInputs(inputs, this.dateFields);
      this.ConvertToAllDayDates(inputs, this.dateFields);
      // Reminder methods and minutes are split on ";" and must have the same number of items,
      // because they pair up by position.
      if ((inputs.Yf("ReminderOverrideMethods") != null) && (inputs.Yf("ReminderOverrideMinutes") != null) && (TIw.L(inputs.Yf("ReminderOverrideMethods"), true, ";").Length != TIw.L(inputs.Yf("ReminderOverrideMinutes"), true, ";").Length))
      {
        throw DTg.k("CalendarEventsException", "You must specify the same number of ReminderMethods and ReminderMinutes.", new object[] {
        });
      }
      // The input and column arrays are passed as parallel pairs, so index i of each input array
      // corresponds to index i of its column array.
      TRO.T(inputs, this.listInputs, this.listColumns);
      TRO.o(context, inputs, this.gadgetInputs, this.gadgetColumns, "GadgetAggregate");
      TRO.o(context, inputs, this.attendeeInputs, this.attendeeColumns, "AttendeesAggregate");
      if (!TIw.Ou(inputs.Yf("query")))
      {
        string query = TIw.Oc(inputs.Yf("query"));
        inputs.JP("query", query);
      }
      // This instance goes along with the resource and inputs, so the same object that set
      // calendarId and maxItems also holds them for the tZ calls.
      context.wg(this.operationResource, inputs, this);
    }

    /// <summary>
    /// Adds CalendarId to every row and counts rows. A row past a non-zero MaxItems returns before
    /// qV. The next-page token is attached only while the count is still below the limit. Example:
    /// with MaxItems 10 and a resumed count of 4, the sixth row on this page reaches 10 and gets no
    /// token, and any later row is dropped.
    /// </summary>
    public void tZ(TMY row)
    {
      this.SetDateTimeOutputs(row, this.dateFields);
      TRO.Q(row, this.gadgetInputs, this.gadgetColumns, "GadgetAggregate");
      TRO.Q(row, this.attendeeInputs, this.attendeeColumns, "AttendeesAggregate");
      TRO.c(row, this.listInputs, this.listColumns);
      row.JP("CalendarId", this.calendarId);
      this.rowCount++;
      if ((this.rowCount > this.maxItems) && (this.maxItems != 0))
      {
        return;
      }
      if (!TIw.Ou(row.Yf("nextpagetoken")) && !((this.rowCount >= this.maxItems) && (this.maxItems != 0)))
      {
        // The token appends the running count after a colon, which is the form tn splits apart on
        // the next request.
        row.JP("rows@next", row.Yf("nextpagetoken") + ":" + this.rowCount);
      }
      this.context.qV();
    }

    /// <summary>
    /// For each of Start, End and OriginalStartTime, a "date" column wins over a "datetime" column,
    /// and either is re-rendered into "&lt;field&gt;DateTime". allDay ends up reflecting the last
    /// field that had a value. AllDayEvent is rewritten only if the row already carries a non-empty
    /// value.
    /// </summary>
    private void SetDateTimeOutputs(TMY row, string[] fields)
    {
      TIM date = new TIM();
      bool allDay = false;
      string[] names = fields;
      for (int index = 0; index < names.Length; index++)
      {
        string field = names[index];
        if (!TIw.Ou(row.Yf(field + "date")))
        {
          date = TIM.Q(row.Yf(field + "date"));
          row.JP(field + "DateTime", date.ToString());
          allDay = true;
        }
        else
        {
          if (!TIw.Ou(row.Yf(field + "datetime")))
          {
            date = TIM.Q(row.Yf(field + "datetime"));
            row.JP(field + "DateTime", date.ToString());
            allDay = false;
          }
        }
      }
      if (!TIw.Ou(row.Yf("AllDayEvent")))
      {
        row.JP("AllDayEvent", allDay ? "TRUE" : "FALSE");
      }
    }

    /// <summary>
    /// When both forms are given for a field, only "&lt;field&gt;DateTime" is reformatted and
    /// "&lt;field&gt;Date" is left as supplied. Dates alone are rendered as "yyyy-MM-dd".
    /// </summary>
    private void FormatDateInputs(TMY inputs, string[] fields)
    {
      TIM date;
      foreach (string field in fields)
      {
        if (!TIw.Ou(inputs.Yf(field + "DateTime")))
        {
          date = TIM.F(inputs.Yf(field + "DateTime"), false, true);
          inputs.JP(field + "DateTime", date.o(""));
        }
        else
        {
          if (!TIw.Ou(inputs.Yf(field + "Date")))
          {
            date = TIM.F(inputs.Yf(field + "Date"), false, true);
            inputs.JP(field + "Date", date.o("yyyy-MM-dd"));
          }
        }
      }
    }

    /// <summary>
    /// An event counts as all-day unless AllDayEvent says otherwise or any DateTime lacks
    /// "T00:00:00". When it stays all-day, each DateTime is moved into the matching Date field as
    /// the text before "T" and the DateTime is cleared. For example "&lt;day&gt;T00:00:00" becomes
    /// "&lt;day&gt;". A value without "T" never reaches the cut, because it already fails the
    /// midnight test.
    /// </summary>
    private void ConvertToAllDayDates(TMY inputs, string[] fields)
    {
      bool allDay = true;
      if (!TIw.Ou(inputs.Yf("AllDayEvent")))
      {
        allDay = TIw.HH(inputs.Yf("AllDayEvent"), false);
      }
      string[] names = fields;
      for (int index = 0; index < names.Length; index++)
      {
        string field = names[index];
        if (!TIw.Ou(inputs.Yf(field + "DateTime")) && !inputs.Yf(field + "DateTime").Contains("T00:00:00"))
        {
          allDay = false;
        }
      }
      if (!allDay)
      {
        return;
      }
      names = fields;
      for (int index = 0; index < names.Length; index++)
      {
        string field = names[index];
        if (!TIw.Ou(inputs.Yf(field + "DateTime")))
        {
          string dateTime = inputs.Yf(field + "DateTime");
          inputs.JP(field + "Date", Tup.x(dateTime, 0, dateTime.IndexOf("T")));
          inputs.JP(field + "DateTime", null);
        }
      }
    }
    #endregion

    #region Property variables
    /// <summary>
    /// Paired by position with listColumns. The attendee email and display name also appear in the
    /// attendee aggregate pair.
    /// </summary>
    protected internal string[] listInputs = new string[] {
        "remindersoverridesmethod",
        "remindersoverridesminutes",
        "recurrence",
        "attendeesemail",
        "attendeesdisplayname"};
    protected internal string[] listColumns = new string[] {
        "ReminderOverrideMethods",
        "ReminderOverrideMinutes",
        "Recurrences",
        "AttendeesEmails",
        "AttendeesDisplayNames"};
    /// <summary>
    /// Paired by position with gadgetColumns, nine entries each, folded into or out of
    /// "GadgetAggregate".
    /// </summary>
    protected internal string[] gadgetInputs = new string[] {
        "gadgettype",
        "gadgettitle",
        "gadgetlink",
        "gadgeticonlink",
        "gadgetwidth",
        "gadgetheight",
        "gadgetdisplay",
        "gadgetpreferenceskey",
        "gadgetpreferencesvalue"};
    protected internal string[] gadgetColumns = new string[] {
        "GadgetType",
        "GadgetTitle",
        "GadgetLink",
        "GadgetIconLink",
        "GadgetWidth",
        "GadgetHeight",
        "GadgetDisplay",
        "GadgetPreferencesKey",
        "GadgetPreferencesValue"};
    /// <summary>
    /// Paired by position with attendeeColumns, nine entries each, folded into or out of
    /// "AttendeesAggregate".
    /// </summary>
    protected internal string[] attendeeInputs = new string[] {
        "attendeesemail",
        "attendeesdisplayname",
        "attendeesorganizer",
        "attendeesself",
        "attendeesresource",
        "attendeesoptional",
        "attendeesresponsestatus",
        "attendeescomment",
        "attendeesadditionalguests"};
    protected internal string[] attendeeColumns = new string[] {
        "AttendeesEmail",
        "AttendeesDisplayName",
        "AttendeesOrganizer",
        "AttendeesSelf",
        "AttendeesResource",
        "AttendeesOptional",
        "AttendeesResponseStatus",
        "AttendeesComment",
        "AttendeesAdditionalGuests"};
    /// <summary>
    /// Prefixes combined with "Date", "DateTime", "date" and "datetime" to form the field names
    /// that the date helpers read and write.
    /// </summary>
    protected internal string[] dateFields = new string[] {
        "Start",
        "End",
        "OriginalStartTime"
    };
    protected internal Tpp context;
    protected internal string operation;
    protected internal az operationResource;
    /// <summary>
    /// Set once per call in tn and copied into every row by tZ.
    /// </summary>
    protected internal string calendarId;
    /// <summary>
    /// Running row count. It is restored from the paging token in tn and raised by each tZ call.
    /// </summary>
    protected internal int rowCount = 0;
    protected internal int maxItems = 0;
    #endregion

  }
}
