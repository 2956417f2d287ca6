/*
 * Implements file operations (list, create directory, move, read whole file, read by separator,
 * write) plus a forwarding provider and a transaction-reporting operation that builds XML POST
 * bodies. Each operation's GetDescription returns fixed metadata XML naming its inputs and
 * outputs. Each Execute reads inputs through broker.RN, often passed through broker.RQ and
 * OperationHelper.J with "utf-8", and gets its file service from broker.Ra("file.service"). It
 * then reports each result entry as a group of broker.cG calls followed by one broker.cP call.
 * Operations that recurse, such as listing and moving, keep the broker and options in instance
 * fields so their private helpers can emit records without extra parameters.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using Microsoft.VisualBasic;

namespace App.Items
{
  /// <summary>
  /// Lists a directory's entries, optionally filtered by a mask, limited to files or directories,
  /// and recursive, emitting one record per entry.
  /// </summary>
  class ListDirectoryOperation : OperationBase, IResponseHandler
  {
    /// <summary>
    /// Saved by Execute so that addFiles, which only receives entries, can emit outputs; it must be
    /// set before listDir is called.
    /// </summary>
    private IOperationContext rsbBroker;

    /// <summary>
    /// Both default to true, so "all" or any unrecognised fileordir value lists both kinds; "files"
    /// clears bDirs and "dirs" clears bFiles.
    /// </summary>
    private bool bFiles = true;
    private bool bDirs = true;
    /// <summary>
    /// Set from the recurse input; when true, listDir descends into every subdirectory.
    /// </summary>
    private bool recurse = false;
    /// <summary>
    /// Filter passed to service.W for each listing; Execute replaces it with the mask input or with
    /// the wildcard tail of the path.
    /// </summary>
    private String mMask = "*";

    /// <summary>
    /// Metadata only; the outputs it names match the keys written in addFiles.
    /// </summary>
    public string GetDescription()
    {
        String sInfo = "<rsb:info desc='Lists the files and directories in the specified path.'>" +
                   "<ns prefix='file' name='http://www.provider.example/ns?FileOps/2.0'/>" +
                   "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>" +
                   "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>" +
                   "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>" +
                   "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>" +
                   "<output name='fullname' desc='The full path of the file or directory in the current entry.'/>" +
                   "<output name='name' desc='The name of the file or directory in the current entry.'/>" +
                   "<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>" +
                   "<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>" +
                   "<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>" +
                   "<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>" +
                   "<output name='extension' desc='The extension of the entry.'/>" +
                   "<output name='size' desc='The size of the file in bytes.'/>" +
                   "<output name='isdir' desc='Whether the entry is a file or directory.'/>" +
                   "</rsb:info>";
        return sInfo;
    }

    /// <summary>
    /// Decodes the path, applies the fileordir and mask options, splits a wildcard path into
    /// directory and mask, validates the directory through the service, then walks it with listDir.
    /// </summary>
    public void Execute(IOperationContext broker)
    {
      rsbBroker = broker;

      IFileService service = (FileService)broker.Ra("file.service");
      String sPath;
      try
      {
          // Any failure while reading or decoding the path is rethrown as an OperationException
          // tagged "file:listDir" with the message from OperationHelper.X.
          sPath = OperationHelper.J(broker.RQ(broker.RN("path")), "utf-8");
      }
      catch (Exception e)
      {
          throw new OperationException("file:listDir", OperationHelper.X(e));
      }

      String sFileOrDir = broker.RN("fileordir");
      // A missing fileordir becomes "" so the Equals calls below cannot fail on null; the
      // comparison is case-sensitive, so "Files" lists both kinds.
      if (sFileOrDir == null) sFileOrDir = "";
      if (sFileOrDir.Equals("files"))
        bDirs = false;
      else if (sFileOrDir.Equals("dirs"))
        bFiles = false;

      mMask = broker.RN("mask");

      recurse = BooleanParser.M(broker.RN("recurse"));
      if ((sPath.IndexOf('*') != -1 || sPath.IndexOf('?') != -1) &&
          (mMask == null || mMask.Equals("*")))
      {
        // The split works on the raw path input rather than the decoded sPath, so the directory
        // part goes through broker.RQ but not OperationHelper.J.
        String sSourcePath = broker.RN("path");
        if (sSourcePath.EndsWith(PathHelper.q()))
          sSourcePath = StringHelper.f(sSourcePath, 0, sSourcePath.Length - 1);
        int idx = sSourcePath.LastIndexOf(PathHelper.q());
        if (idx != -1)
        {
          sPath = broker.RQ(StringHelper.f(sSourcePath, 0, idx));
          // The mask starts after the full separator length, so a multi-character separator is
          // excluded from the mask.
          mMask = StringHelper.f(sSourcePath, idx + PathHelper.q().Length, sSourcePath.Length);
        }
        else
          OperationHelper.k("Can't find parent path and mask");
      }
      else if (sPath.IndexOf('*') != -1 || sPath.IndexOf('?') != -1)
        OperationHelper.k("Mask cannot be repeated both as part of the source path and as an input attribute.");

      try
      {
        // The path is listed only after service.Dj returns true and service.DN returns "dir";
        // otherwise OperationHelper.k is called with the matching message.
        if(!service.Dj(sPath, ""))
          OperationHelper.k("The source path \"" + sPath +  "\" specified does not exist.");
        else if (!service.DN(sPath, "").Equals("dir"))
          OperationHelper.k("The source path \"" + sPath + "\" specified is not a valid directory.");

        listDir(sPath, service);
      }
      catch (IOException ioe)
      {
        // IOExceptions from the checks or the listing go to OperationHelper.q with a message that
        // includes the path.
        OperationHelper.q(ioe, "Unable to list directory \"" + sPath + "\". Error: " + OperationHelper.X(ioe) + ".");
      }
    }

    public void ProcessResult(ConfigNode a)
    {
    }

   
    /// <summary>
    /// Emits files, then directories, of one directory, and when recurse is set, repeats this
    /// depth-first for every subdirectory, so a parent's entries always come before its children's.
    /// </summary>
    private void listDir(String dir, IFileService service)
    {
      if (bFiles)
        addFiles(service.W(dir, mMask,"file"));
      if (bDirs)
        addFiles(service.W(dir, mMask,"dir"));

      if (recurse)
      {
        // Subdirectories are found with "*" rather than mMask, so recursion also enters
        // directories whose names do not match the mask; a null result is treated as no
        // subdirectories.
        FileEntry[] subDirs = service.W(dir, "*", "dir");
        if (subDirs != null)
        {
          for (int i = 0; i < subDirs.Length; i++)
          listDir(subDirs[i].E, service);
        }
      }
    }

    /// <summary>
    /// Writes one output group per entry and then calls cP with the entry's E value and a label, so
    /// every entry becomes its own record; a null array emits nothing.
    /// </summary>
    private void addFiles(FileEntry[] fileInfo)
    {
      if (fileInfo == null)
        return;
      for (int i = 0; i < fileInfo.Length; i++)
      {
        rsbBroker.cG("name", fileInfo[i].n);
        rsbBroker.cG("fullname", fileInfo[i].E);

        String sExtension = "";
        // Uses the last dot, so for "report.tar.gz" idx is 10 and StringHelper.h gets 10; names
        // without a dot get an empty extension.
        int idx = fileInfo[i].n.LastIndexOf('.');
        if (idx >= 0)
          sExtension = StringHelper.h(fileInfo[i].n, idx);

        rsbBroker.cG("extension", sExtension);
        rsbBroker.cG("ctime", fileInfo[i].B);
        rsbBroker.cG("atime", fileInfo[i].K);
        rsbBroker.cG("mtime", fileInfo[i].U);
        rsbBroker.cG("attributes", fileInfo[i].P);
        // Only entries whose J is "file" report G as size; directories and any other kind report
        // "0".
        rsbBroker.cG("size", fileInfo[i].J.Equals("file") ? "" + fileInfo[i].G : "0");
        rsbBroker.cG("isdir", fileInfo[i].J.Equals("dir") ? "true" : "false");
        // The guid joins E and F with a hyphen, so entries that share a full path but differ in F
        // still get distinct guids.
        rsbBroker.cG("rss:guid", fileInfo[i].E + "-" + fileInfo[i].F);

        // The label appends " (directory)" only when J is "dir"; every other kind is labelled "
        // (file)".
        rsbBroker.cP(fileInfo[i].E, fileInfo[i].n + (fileInfo[i].J.Equals("dir") ? " (directory)" : " (file)"));
      }
    }
  }

  /// <summary>
  /// Creates one directory and reports the path and the value of OperationHelper.f() as its cdate.
  /// </summary>
  class MakeDirectoryOperation : OperationBase
  {
    public string GetDescription()
    {
      String sInfo = "<rsb:info desc='Creates the directory specified by the path.'>"+
                    "<ns prefix='file' name='http://www.provider.example/ns?FileOps/2.0'/>"+
                    "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"+
                    "<input name=path desc='The path of the directory to be created.' required=true/>"+
                    "<output name=path desc='The directory created.'/>"+
                    "<output name=cdate desc='The create date of the directory.'/>"+
                    "</rsb:info>";
      return sInfo;
    }

    public void Execute(IOperationContext broker)
    {
      // The service is cast to the concrete FileService, so a different registered implementation
      // fails with an InvalidCastException here.
      IFileService service = (FileService)broker.Ra("file.service");

      String sPath;
      try
      {
          sPath = OperationHelper.J(broker.RQ(broker.RN("path")), "utf-8");
      }
      catch (Exception e)
      {
          throw new OperationException("file:MakeDir", OperationHelper.X(e));
      }

      String sAtt = "";

      // When force is true, "f" is the attribute string passed to service.Di; otherwise an empty
      // string is passed.
      bool bForce = BooleanParser.M(broker.RN("force"));

      if (bForce)
        sAtt += "f";

      // An empty decoded path is rejected before service.Di is called.
      if (sPath == null || sPath.Equals(""))
        OperationHelper.k("Directory could not be created because invalid path was specified.");

      try
      {
        service.Di(sPath, sAtt);
      }
      catch (IOException ioe)
      {
        String sMessage = OperationHelper.X(ioe);
        
        // IOExceptions are turned into a message that includes the path and the text from
        // OperationHelper.X.
        OperationHelper.k("Unable to create directory to \"" + sPath + "\". Error: " + sMessage + ".");
      }

      // Outputs are written only after service.Di returned without an IOException.
      broker.cG("path", sPath);
      broker.cG("cdate", OperationHelper.f());

      broker.cP("Directory creation.", "Directory \"" + sPath + "\" was created on " + OperationHelper.f() + ".");
    }  
  }

  /// <summary>
  /// Moves a single file, or a whole directory tree entry by entry, emitting a record for every
  /// file moved and for every subdirectory moved.
  /// </summary>
  class MoveOperation : OperationBase
  {
    public string GetDescription()
    {
      String sInfo = "<rsb:info desc='Moves a file or directory to the path specified.'>"+
                      "<ns prefix='file' name='http://www.provider.example/ns?FileOps/2.0'/>"+
                      "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"+
                      "<input name=source desc='The source path to be moved.' required=true/>"+
                      "<input name=destination desc='The destination to be moved to.' required=true/>"+
                      "<output name=source desc='The full path of the source file.'/>"+
                      "<output name=destination desc='The full path of the destination file.'/>"+
                      "</rsb:info>";
      return sInfo;
    }

    /// <summary>
    /// Set by Execute and read by moveFile and moveDir; Execute must assign context, fileService
    /// and force before either helper runs.
    /// </summary>
    internal String sourcePath = null;
    internal bool sourceIsFile = false;
    internal bool force = false;
    internal IOperationContext context = null;
    internal IFileService fileService = null;

    /// <summary>
    /// Decodes both paths, rejects identical ones, decides between the file and directory paths by
    /// asking the service about the source, and creates missing destination directories only when
    /// force is set.
    /// </summary>
    public void Execute(IOperationContext broker)
    {
      context = broker;
      sourceIsFile = false;

      force = BooleanParser.M(broker.RN("force"));

      String srcPaths;
      String dstPaths;

      try
      {
          srcPaths = OperationHelper.J(broker.RQ(broker.RN("source")), "utf-8");
          dstPaths = OperationHelper.J(broker.RQ(broker.RN("destination")), "utf-8");
      }
      catch (Exception e)
      {
          throw new OperationException("file:move", OperationHelper.X(e));
      }

      // The comparison is exact, so the same location spelled differently is not caught here.
      if (srcPaths.Equals(dstPaths))
        OperationHelper.k("The source path must be different from the destination.");

      IFileService service = (FileService)broker.Ra("file.service");
      this.fileService = service;

      sourcePath = srcPaths;

      try
      {
        // A source that exists but whose DN is not "file" takes the directory branch.
        if (service.Dj(sourcePath, ""))
        {
          if (service.DN(sourcePath, "").Equals("file"))
          {
            sourceIsFile = true;
          }
        }
        else
          OperationHelper.k("The source \"" + sourcePath + "\" specified in file move does not exist.");

      }
      catch (IOException ioe)
      {
        throw new OperationException("file:move", OperationHelper.X(ioe));
      }

      if (sourceIsFile)
      {
        String sDstPath = dstPaths;

        // The destination's parent is everything before the last separator; for "out/a.txt" with
        // "/" as the separator that is "out".
        int idx = sDstPath.LastIndexOf(PathHelper.q());
        if (idx != -1)
          sDstPath = StringHelper.f(sDstPath, 0, idx);

        try
        {
          // When the destination has no separator (idx is -1), no parent check is made and the
          // move goes ahead.
          if (idx != -1 && !service.Dj(sDstPath, ""))
          {
            if (force)
              service.Di(sDstPath, "f");
            else
              OperationHelper.k("The destination directory \"" + sDstPath + "\" does not exist.");
          }

          moveFile(sourcePath, dstPaths);
        }
        catch (IOException ioe)
        {
          OperationHelper.q(ioe, "Unable to move file \"" + sourcePath + "\" to \"" + dstPaths + "\". Error: " + OperationHelper.X(ioe) + ".");
        }
      }
      else
      {
        try
        {
          // A source directory cannot be moved onto an existing file.
          if (service.DN(dstPaths, "").Equals("file") && service.Dj(dstPaths, ""))
            OperationHelper.k("The source specfied can be one or more files which cannot be moved to a single file.");

          if (!service.Dj(dstPaths, ""))
          {
            if (force)
              service.Di(dstPaths, "f");
            else
              OperationHelper.k("The destination directory \"" + dstPaths + "\" does not exist.");
          }


          // Exceptions of any type in this branch, not only IOExceptions, go to OperationHelper.q.
          moveDir(sourcePath, dstPaths);
        }
        catch (Exception ioe)
        {
          OperationHelper.q(ioe, "Unable to move directory \"" + sourcePath + "\" to \"" + dstPaths + "\". Error: " + OperationHelper.X(ioe) + ".");
        }
      }
    }

    /// <summary>
    /// Moves one file, passing "f" as the attribute when force is set, then emits one record keyed
    /// by the source path.
    /// </summary>
    private void moveFile(String fullSourcePath, String fullDstPath)
    {
      fileService.O(fullSourcePath, fullDstPath, force ? "f" : "");

      context.cG("source", fullSourcePath);
      context.cG("destination", fullDstPath);

      context.cP(fullSourcePath, "File \"" + fullSourcePath + "\" was moved to \"" + fullDstPath + "\" on " + OperationHelper.f() + ".");
    }

    /// <summary>
    /// Recreates the directory at the destination, moves each child into it (recursing into
    /// subdirectories), and calls DL on the source only after all children have been handled.
    /// </summary>
    private void moveDir(String fullSourcePath, String fullDstPath)
    {
      fileService.Di(fullDstPath, "f");

      FileEntry[] sources = fileService.W(fullSourcePath, "*", "all");
      for (int i = 0; i < sources.Length; i++)
      {
        // Children keep their names; with "/" as the separator, dst "b" and child "x.txt" give
        // "b/x.txt".
        String newName = fullDstPath + PathHelper.q() + sources[i].n;
        if (sources[i].J.Equals("dir"))
        {
          // A subdirectory's record is emitted after its contents have been moved, so nested files
          // appear before their directory.
          moveDir(sources[i].E, newName);

          context.cG("source", sources[i].E);
          context.cG("destination", newName);

          context.cP(sources[i].E, "Directory \"" + sources[i].E + "\" was moved to \"" + newName + "\" on " + OperationHelper.f() + ".");
        }
        else if (sources[i].J.Equals("file"))
          moveFile(sources[i].E, newName);
      }

      // DL runs last because the source directory must be emptied first; an exception in any child
      // stops the walk before this call.
      fileService.DL(fullSourcePath, "");
    }
  }

  /// <summary>
  /// Reads an entire file as bytes, decodes it with the chosen encoding and emits it as a single
  /// data record.
  /// </summary>
  class ReadFileOperation : OperationBase
  {
    public string GetDescription()
    {
      String sInfo = "<rsb:info desc='Reads a text file and pushes the data out.'>"+
                    "<ns prefix='file' name='http://www.provider.example/ns?FileOps/2.0'/>"+
                    "<input name=file desc='The name of the file to read.' required=true/>"+
                    "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"+
                    "<output name=data desc='The file data.'/>"+
                    "</rsb:info>";
      return sInfo;
    }

    public void Execute(IOperationContext broker)
    {
      IFileProvider service = (FileService)broker.Ra("file.service");

      String sFile;
      try
      {
          sFile = OperationHelper.J(broker.RQ(broker.RN("file")), "utf-8");
      }
      catch (Exception e)
      {
          throw new OperationException("file:read", OperationHelper.X(e));
      }

      String sFullPath;
      String sData = "";
      String encoding = null;
      try
      {
        sFullPath = service.PW(sFile);
        // The encoding defaults to UTF-8 and is upper-cased before being passed to
        // OperationHelper.s.
        encoding = (broker.RN("encoding") ?? "UTF-8").ToUpper();

        // The stream comes from service.K with "r" and false as its arguments.
        ByteStream stream = (ByteStream)service.K(sFile, "r", false);

        byte[] cbytes = new byte[0];
        byte[] buffer = new byte[2046];
        int bytesReaded;
        // Reads buffer-sized chunks until RY returns a negative value, appending exactly the
        // number of bytes read each time.
        while ((bytesReaded = stream.RY(buffer)) > -1)
          cbytes = NewByte(cbytes, buffer, bytesReaded);

        // Decoding happens once on the full byte array, so multi-byte characters split across
        // chunks are still decoded correctly.
        sData = OperationHelper.s(cbytes, encoding);
        stream.PW();
      }
      catch (IOException ioe)
      {
        throw new OperationException("file:read", OperationHelper.X(ioe));
      }
      broker.cG("data", sData);
      broker.cP("File read.", "File data for " + sFullPath);
    }

    /// <summary>
    /// Returns a new array holding byteArray followed by the first bytesReaded bytes of array; 3
    /// existing bytes plus 5 read give 8. Every call copies all earlier bytes again.
    /// </summary>
    private byte[] NewByte(byte[] byteArray, byte[] array, int bytesReaded)
    {
      byte[] newByteArray = new byte[byteArray.Length + bytesReaded];
      for (int i = 0; i < byteArray.Length; i++)
        newByteArray[i] = byteArray[i];
      int j = byteArray.Length;
      for (int i = 0; i < bytesReaded; i++, j++)
        newByteArray[j] = array[i];
      return newByteArray;
    }
  }

  /// <summary>
  /// Splits a file into records at a separator string, emitting each record with a 1-based line
  /// number and then emitting whatever follows the last separator.
  /// </summary>
  class ReadLinesOperation : OperationBase
  {
    public string GetDescription()
    {
      String sInfo = "<rsb:info desc='Reads a text file and pushes the data out.'>"+
                    "<ns prefix='file' name='http://www.provider.example/ns?FileOps/2.0'/>"+
                    "<input name=file desc='The name of the file to read.' required=true/>" +
                    "<input name=separator desc='The separator of the file.' default='" + '\n' + "' />" +
                    "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" +
                    "<output name=line desc='The Line number of the file'/>"+
                    "<output name=data desc='The file data.'/>"+
                    "</rsb:info>";
      return sInfo;
    }

    public void Execute(IOperationContext broker)
    {
      IFileService service = (FileService)broker.Ra("file.service");

      String sFile;
      try
      {
          sFile = OperationHelper.J(broker.RQ(broker.RN("file")), "utf-8");
      }
      catch (Exception e)
      {
          throw new OperationException("file:readLine", OperationHelper.X(e));
      }

      String sFullPath;
      // This "\n" is replaced by the separator input inside the try block.
      String separator = "" + '\n';
      ByteStream stream = null;
      String encoding = "";
      try
      {
        sFullPath = service.PW(sFile);
        stream = (ByteStream)service.K(sFile, "r", false);
        separator = broker.RN("separator");
        encoding = (broker.RN("encoding") ?? "UTF-8").ToUpper();

        int bytesReaded;
        int line = 1;
        // A one-byte buffer lets the separator be detected as soon as its last byte arrives, so no
        // lookahead or carry-over between reads is needed.
        byte[] buffer = new byte[1];
        byte[] cbytes = new byte[0];

        while ((bytesReaded = stream.RY(buffer)) != -1)
        {
          cbytes = NewByte(cbytes, buffer);
          // Checks only whether the accumulated bytes end with the encoded separator; a match
          // returns where that separator starts.
          int charAt = this.indexOf(cbytes, separator, encoding);
          if (charAt != -1)
          {
            // The record holds only the bytes before the separator; with "ab\n" and "\n" charAt is
            // 2, so "ab" is decoded.
            broker.cG("data", OperationHelper.s(getTakeBytes(cbytes, charAt), encoding));
            broker.cG("line", line.ToString());
            broker.cP("File read.", "File data for " + sFullPath);
            // The accumulator is reset and the line number advanced only after a full separator,
            // so the next record starts empty.
            cbytes = new byte[0];
            line++;
          }
        }

        // Setting stream to null after PW stops the finally block from calling PW a second time.
        stream.PW();
        stream = null;

        broker.cG("data", OperationHelper.s(cbytes, encoding));
        broker.cG("line", line.ToString());
        broker.cP("File read.", "File data for " + sFullPath);
      }
      catch (IOException ioe)
      {
        throw new OperationException("file:read", OperationHelper.X(ioe));
      }
      finally
      {
        // Reached with a non-null stream only when an exception left the try block early.
        if (stream != null)
        {
          stream.PW();
        }
      }
    }

    /// <summary>
    /// Compares the pattern's encoded bytes right-aligned against the end of byteArray. For
    /// "ab\r\n" with "\r\n", both pattern bytes match, i ends at -1 and j at 1, so it returns 2. If
    /// the array is shorter than the pattern, j reaches -1 first and it returns -1.
    /// </summary>
    private int indexOf(byte[] byteArray, String pattern, String encodingName)
    {
      Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
      byte[] patternArray = encoding.GetBytes(pattern);

      int i = -1;
      int j = 0;
      for (i = patternArray.Length - 1, j = byteArray.Length - 1; i >= 0 && j >= 0; i--, j--)
        if (patternArray[i] != byteArray[j])
          return -1;

      if (i == -1)
        return j + 1;
      else if (j == -1)
        return -1;

      return -1;
    }

    /// <summary>
    /// Appends all of NewData; the second loop runs until the new array is full.
    /// </summary>
    private byte[] NewByte(byte[] byteArray, byte[] NewData)
    {
      byte[] newByteArray = new byte[byteArray.Length + NewData.Length];
      for (int i = 0; i < byteArray.Length; i++)
        newByteArray[i] = byteArray[i];
      for (int i = 0, j = byteArray.Length; j < newByteArray.Length; i++, j++)
        newByteArray[j] = NewData[i];
      return newByteArray;
    }

    /// <summary>
    /// Copies the first length bytes; length must not exceed byteArray.Length.
    /// </summary>
    private byte[] getTakeBytes(byte[] byteArray, int length)
    {
      byte[] newByteArray = new byte[length];
      for (int i = 0; i < newByteArray.Length; i++)
        newByteArray[i] = byteArray[i];
      return newByteArray;
    }
  }

  /// <summary>
  /// Encodes the data input and writes it to a file, truncating or appending according to mode and
  /// optionally creating missing directories.
  /// </summary>
  class WriteFileOperation : OperationBase
  {
    public string GetDescription()
    {
      String sInfo = "<rsb:info desc='Write encoded data to a file.'>"+
                    "<ns prefix='file' name='http://www.provider.example/ns?FileOps/2.0'/>"+
                    "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"+
                    "<input name=file desc='The name of the file.' required=true/>"+
                    "<input name=data desc='The data to be written to the file.' required=true/>"+
                    "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>"+
                    "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>"+
                    "<output name=file desc='The full path of the file written to.'/>"+
                    "<output name=cdate desc='The modified date of the file.'/>"+
                    "</rsb:info>";
      return sInfo;
    }

    public void Execute(IOperationContext broker)
    {
      IFileProvider service = (FileService)broker.Ra("file.service");

      String sFile;
      try
      {
          sFile = OperationHelper.J(broker.RQ(broker.RN("file")), "utf-8");
      }
      catch (Exception e)
      {
          throw new OperationException("file:write", OperationHelper.X(e));
      }

      String sFullPath;
      try
      {
        // service.PW is applied to the decoded name to get sFullPath, which is validated below.
        sFullPath = service.PW(sFile);
      }
      catch (IOException ioe)
      {
        throw new OperationException("file:write", OperationHelper.X(ioe));
      }

      // A missing mode counts as "truncate"; the check is case-sensitive.
      String sMode = broker.RN("mode");
      if (sMode == null)
        sMode = "truncate";

      bool bTruncate = false;
      if (sMode.Equals("truncate"))
        bTruncate = true;

      // A mode that is neither "truncate" nor "append" leaves both flags false, so no "+" is added
      // and false is passed for truncation.
      bool bAppend = sMode.Equals("append");

      bool bForce = BooleanParser.M(broker.RN("force"));

      String vData = broker.RN("data");
      String encoding = (broker.RN("encoding") ?? "UTF-8").ToUpper();

      // The attribute string grows from "w": append with force gives "w+f", truncate without force
      // stays "w".
      String sAtt = "w";
      if (bAppend)
        sAtt += "+";
      if (bForce)
        sAtt += "f";

      // Empty and "." are rejected as file names.
      if (sFullPath == null || sFullPath.Equals("") || sFullPath.Equals("."))
        OperationHelper.k("The file name specified \"" + sFullPath + "\" is not a valid file name.");

      try
      {
        // Encoding.GetEncoding throws an ArgumentException for an unknown encoding name, and that
        // exception is not caught here.
        byte[] dataArray = System.Text.Encoding.GetEncoding(encoding).GetBytes(vData);
        // The stream is opened with the original name sFile, not sFullPath, along with the
        // attribute string and the truncate flag.
        ByteStream fileStream = (ByteStream)service.x(sFile, sAtt, bTruncate);
        fileStream.RL(dataArray);
        fileStream.PW();
      }
      catch (IOException ioe)
      {
        OperationHelper.q(ioe, "Unable to write data to \"" + sFile + "\". Error: " + OperationHelper.X(ioe) + ".");
      }

      // The file output and messages use the name as given, not the value from service.PW.
      broker.cG("file", sFile);
      broker.cG("cdate", OperationHelper.f());

      broker.cP("File write.", "File \"" + sFile + "\" was created on " + OperationHelper.f() + ".");
    }
  }

  /// <summary>
  /// Provider that passes both calls straight to its own DefaultProvider and adds no behaviour.
  /// </summary>
  internal class ProviderForwarder : ProviderBase
  {
    public override ResultSet<String> GetNames()
    {
      ResultSet<String> uris = defaultProvider.GetNames();
      return uris;
    }

    public override String ResolveValue(String somURI, RequestContext requestContext)
    {
      String responseString = defaultProvider.ResolveValue(somURI, requestContext);
      return responseString;
    }

    /// <summary>
    /// Created when the forwarder is constructed and used for both calls, so one forwarder always
    /// uses the same delegate.
    /// </summary>
    private DefaultProvider defaultProvider = new DefaultProvider();
  }

  /// <summary>
  /// Copies connection settings into an outgoing request.
  /// </summary>
  class ConnectionHelper
  {
    /// <summary>
    /// Reads the "_connection" node from the language service and copies connectionobject, url
    /// (stored as "uri"), loginid and transactionkey onto the request around a call to
    /// AttributeHelper.Ic.
    /// </summary>
    public static void CopyConnectionAttributes(IOperationContext broker, ConfigNode mrequest)
    {
      ILanguageService ss = (ILanguageService)broker.Ra("language.service");
      ConfigNode conn = ss.Rc("_connection");

      mrequest.SetAttr("connectionobject", conn.GetAttr("connectionobject"));
      AttributeHelper.Ic(mrequest, conn);
      mrequest.SetAttr("uri", conn.GetAttr("url"));
      mrequest.SetAttr("loginid", conn.GetAttr("loginid"));
      mrequest.SetAttr("transactionkey", conn.GetAttr("transactionkey"));
    }
  }

  /// <summary>
  /// Runs a transaction-reporting request: it builds an XML POST body for the named API operation,
  /// attaches result-code and error XPaths, sends it through RequestExecutor.w and handles the
  /// response in ProcessResponse.
  /// </summary>
  class AuthorizeDotNetOperation : OperationBase, IResponseHandler
  {
    /// <summary>
    /// Kept so that the request builders and ProcessResponse can reach the query node through Re()
    /// and call RG.
    /// </summary>
    private IOperationContext rbroker;
    /// <summary>
    /// Column definitions from broker.cF; checkSearchable needs them, so they must be loaded before
    /// it runs.
    /// </summary>
    internal ConfigNode[] columns;
    /// <summary>
    /// Extra values copied onto each response as "pxml:" attributes; Execute recreates it on every
    /// call so values do not carry over between runs.
    /// </summary>
    private ValueMap<string, string> sourcecolumns;

    /// <summary>
    /// Metadata only; the output is declared as '*' because each operation returns different
    /// fields.
    /// </summary>
    public string GetDescription()
    {
      XmlBuilder sbInfo = new XmlBuilder();
      sbInfo.FT("<rsb:info                                desc='Performs a SELECT (get) on the desired Authorize.Net object.' >");
      sbInfo.FT("<ns prefix=authorizedotnetops name=http://www.provider.example/ns?AuthorizeDotNetOps/v1/>");

      // Inputs.
      sbInfo.FT("<input name='LoginID'                    desc='The Authorize.Net Transaction Details API Login Id. The Login Id is provided by Authorize.Net and is used to authenticate to the Authorize.Net Transaction Details API.' />");
      sbInfo.FT("<input name='TransactionKey'             desc='The Authorize.Net Transaction Details API Transaction Key. The TransactionKey is generated on the Account page of the Authorize.Net website and is used to authenticate to the Authorize.Net Transaction Details API.' />");
      sbInfo.FT("<input name='URL'                        desc='The URL of the Authorize.Net Transaction Details web service.' />");
      sbInfo.FT("<input name='Operation'                  desc='The Authorize.Net API operation to be called.' />");
      sbInfo.FT("<input name='RepeatElement'              desc='The XML path of the repeated element. e.g /getBatchStatisticsResponse/batch' required=true' />");
      sbInfo.FT("<input name='SubRepeatElement'           desc='The XML path of the sub repeated element (ie a line item). e.g /getBatchStatisticsResponse/batch/statistics/statistic' />");
      sbInfo.FT("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");

      // Outputs.
      sbInfo.FT("<output name='*'                         desc='Entities may be returned with many values.' />");

      sbInfo.FT("</rsb:info>");

      String info = sbInfo.ToString();
      return info;
    }

    /// <summary>
    /// Order matters: connection data and the table name go in first, then the columns are loaded
    /// and the query is checked against them, and only then is the body built and sent.
    /// </summary>
    public void Execute(IOperationContext broker)
    {
      rbroker = broker;
      ConfigNode request = rbroker.Rc();


      // Initialize Connection info in request.

      ConnectionHelper.CopyConnectionAttributes(rbroker, request);

      // Set the table info in the request
      ILanguageService qs = (ILanguageService)rbroker.Ra("language.service");
      ConfigNode resource = qs.Rc("_query");

      // When AttributeHelper.VY is true for "test", the table comes from the lowercased table
      // attribute of the "_query" node; otherwise the test value itself is the table, as set by
      // UnsettledTransactionsOperation.
      if (AttributeHelper.VY(request.GetAttr("test")))
        request.SetAttr("query:table", resource.GetAttr("table").ToLower());
      else
        request.SetAttr("query:table", request.GetAttr("test"));

      // These flags are set before broker.cF so that the column lookup sees them.
      request.SetAttr("useIRSBXmlBase", "TRUE");
      request.SetAttr("getallelements", "TRUE");
      request.SetAttr("useArrays", "TRUE");

      sourcecolumns = new ValueMap<string, string>();

      columns = rbroker.cF(new ResponseParser(), request);

      checkSearchable(request);


      // The operation name is required; names are matched in lowercase, so "GetSettledBatchList"
      // is accepted.
      String httpVerb = AttributeHelper.f(rbroker.RN("operation"), "");
      if (httpVerb.Length == 0)
        throw new OperationException("AuthorizeDotNetOps", "An Operation must be specified within the rsd file.");


      // Each recognised operation gets its own body and its own XPaths for result code, success
      // value and error text; an unrecognised name matches no branch, so no data attribute is set
      // here.
      if (httpVerb.ToLower().Equals("getbatchstatistics"))
      {
        request.SetAttr("data", buildgetBatchStatisticsRequest(request));

        request.SetAttr("resultcodexpath", "/getBatchStatisticsResponse/messages/resultCode");
        request.SetAttr("resultsuccesscode", "Ok");
        request.SetAttr("errormsgxpath", "/getBatchStatisticsResponse/messages/message/text");
      }
      else if (httpVerb.ToLower().Equals("getsettledbatchlist"))
      {
        request.SetAttr("data", buildgetSettledBatchListRequest(request));

        request.SetAttr("resultcodexpath", "/getSettledBatchListResponse/messages/resultCode");
        request.SetAttr("resultsuccesscode", "Ok");
        request.SetAttr("errormsgxpath", "/getSettledBatchListResponse/messages/message/text");
      }
      else if (httpVerb.ToLower().Equals("gettransactiondetails"))
      {
        request.SetAttr("data", buildgetTransactionDetailsRequest(request));

        request.SetAttr("resultcodexpath", "/getTransactionDetailsResponse/messages/resultCode");
        request.SetAttr("resultsuccesscode", "Ok");
        request.SetAttr("errormsgxpath", "/getTransactionDetailsResponse/messages/message/text");
      }
      else if (httpVerb.ToLower().Equals("gettransactionlist"))
      {
        request.SetAttr("data", buildgetTransactionListRequest(request));

        request.SetAttr("resultcodexpath", "/getTransactionListResponse/messages/resultCode");
        request.SetAttr("resultsuccesscode", "Ok");
        request.SetAttr("errormsgxpath", "/getTransactionListResponse/messages/message/text");
      }
      else if (httpVerb.ToLower().Equals("getunsettledtransactionlist"))
      {
        request.SetAttr("data", buildgetUnsettledTransactionListRequest(request));

        request.SetAttr("resultcodexpath", "/getUnsettledTransactionListResponse/messages/resultCode");
        request.SetAttr("resultsuccesscode", "Ok");
        request.SetAttr("errormsgxpath", "/getUnsettledTransactionListResponse/messages/message/text");
      }

      // Report common errors.
      request.SetAttr("attr#1", "/ErrorResponse/messages/message/text");
      // The error text found at "/ErrorResponse/messages/message/text" is stored under
      // CommonErrorMsg, which ProcessResponse checks first.
      request.SetAttr("attrname#1", "CommonErrorMsg");

      request.SetAttr("method", "POST");
      request.SetAttr("contenttype", "text/xml");

      // The request goes out with this object as the handler, so ProcessResponse is called with
      // each parsed response.
      RequestExecutor.w(rbroker, columns, request, this);
    }

    /// <summary>
    /// Any non-empty CommonErrorMsg is thrown as an OperationException before anything is emitted.
    /// </summary>
    public void ProcessResponse(ConfigNode loginRequest)
    {
      // Check whether the server sent back an error.

      if (AttributeHelper.f(loginRequest.GetAttr("CommonErrorMsg"), "").Length > 0)
        throw new OperationException("AuthorizeDotNetOps", AttributeHelper.f(loginRequest.GetAttr("CommonErrorMsg"), ""));

      // Copies each stored source value onto the response; after a transaction list request this
      // adds "pxml:BatchId" holding the requested batch.
      ResultCursor keyiter = sourcecolumns.v();
      while (keyiter.Ri())
      {
        String t = AttributeHelper.VU(keyiter.RL());
        loginRequest.SetAttr("pxml:" + t, sourcecolumns.q(t));
      }

      // RG is called once per response, after all the attributes above are in place.
      rbroker.RG();
    }

    /// <summary>
    /// Rejects query attributes that name a column marked not searchable. Names are compared in
    /// lowercase, but the error reports the column's original casing: an unsearchable
    /// "SubmitTimeUTC" queried as "submittimeutc" raises "SubmitTimeUTC is not a searchable
    /// column...". Attributes that match no column are ignored.
    /// </summary>
    private void checkSearchable(ConfigNode request)
    {
      ValueMap<string, bool> searchablecoldict = new ValueMap<string, bool>();
      ValueMap<string, string> colmap = new ValueMap<string, string>();

      // Store whether each column is searchable and its original name.
      for (int i = 0; i < columns.Length; i++)
      {
        // AttributeHelper.w is given false as its second argument for each column's
        // other:searchable value.
        searchablecoldict.g(columns[i].GetAttr("columnname").ToLower(), AttributeHelper.w(columns[i].GetAttr("other:searchable"), false));
        colmap.g(columns[i].GetAttr("columnname").ToLower(), columns[i].GetAttr("columnname"));
      }

      string[] queryAtts = rbroker.Re().ListAttrs();
      for (int i = 0; i < queryAtts.Length; i++)
      {
        String atn = queryAtts[i].ToLower();
        if (searchablecoldict.ContainsKey(atn.ToLower()) && !searchablecoldict.q(atn))
          throw new OperationException("AuthorizeDotNetADO", colmap.q(atn) + " is not a searchable column and thus cannot be specified in a Where clause.");
      }
    }

    /// <summary>
    /// Shared authentication block: loginid and transactionkey from the request are inserted
    /// directly between the element tags.
    /// </summary>
    private string getBaseMerchantAuthenticationInfo(ConfigNode request)
    {
      XmlBuilder sb = new XmlBuilder();

      sb.FT("<merchantAuthentication>");
      sb.FT("<name>" + request.GetAttr("loginid") + "</name>");
      sb.FT("<transactionKey>" + request.GetAttr("transactionkey") + "</transactionKey>");
      sb.FT("</merchantAuthentication>");

      String baseAPIInfo = sb.ToString();
      return baseAPIInfo;
    }

    /// <summary>
    /// BatchId from the query node is required and is written directly into the batchId element.
    /// </summary>
    private string buildgetBatchStatisticsRequest(ConfigNode request)
    {
      if (AttributeHelper.f(rbroker.Re().GetAttr("BatchId"), "").Length == 0)
        throw new OperationException("AuthorizeDotNetOps", "BatchId must be specified to retrieve the statistics for a batch.");

      XmlBuilder sb = new XmlBuilder();

      sb.FT("<getBatchStatisticsRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");

      sb.FT(getBaseMerchantAuthenticationInfo(request));

      sb.FT("<batchId>" + rbroker.Re().GetAttr("BatchId") + "</batchId>");

      sb.FT("</getBatchStatisticsRequest>");

      String postData = sb.ToString();
      return postData;
    }

    /// <summary>
    /// Every filter is optional: includeStatistics is written only when the attribute is true, and
    /// each settlement-date bound only when given.
    /// </summary>
    private string buildgetSettledBatchListRequest(ConfigNode request)
    {
      XmlBuilder sb = new XmlBuilder();

      sb.FT("<getSettledBatchListRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");

      sb.FT(getBaseMerchantAuthenticationInfo(request));

      // AttributeHelper.w is given false as its second argument, and the element is written only
      // when it returns true.
      if (AttributeHelper.w(rbroker.Re().GetAttr("IncludeStatistics"), false))
        sb.FT("<includeStatistics>true</includeStatistics>");

      if (!AttributeHelper.VY(rbroker.Re().GetAttr("FirstSettlementDate")))
        sb.FT("<firstSettlementDate>" + getISO8601Format(rbroker.Re().GetAttr("FirstSettlementDate")) + "</firstSettlementDate>");

      if (!AttributeHelper.VY(rbroker.Re().GetAttr("LastSettlementDate")))
        sb.FT("<lastSettlementDate>" + getISO8601Format(rbroker.Re().GetAttr("LastSettlementDate")) + "</lastSettlementDate>");

      sb.FT("</getSettledBatchListRequest>");

      String postData = sb.ToString();
      return postData;
    }

    /// <summary>
    /// TransId is required and is written directly into the transId element.
    /// </summary>
    private string buildgetTransactionDetailsRequest(ConfigNode request)
    {
      if (AttributeHelper.f(rbroker.Re().GetAttr("TransId"), "").Length == 0)
        throw new OperationException("AuthorizeDotNetOps", "TransId must be specified to retrieve the details for a transaction.");

      XmlBuilder sb = new XmlBuilder();

      sb.FT("<getTransactionDetailsRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");

      sb.FT(getBaseMerchantAuthenticationInfo(request));

      sb.FT("<transId>" + rbroker.Re().GetAttr("TransId") + "</transId>");

      sb.FT("</getTransactionDetailsRequest>");

      String postData = sb.ToString();
      return postData;
    }

    /// <summary>
    /// Besides BatchId, this is the only builder that fills sourcecolumns, so only transaction list
    /// responses get the extra pxml attribute.
    /// </summary>
    private string buildgetTransactionListRequest(ConfigNode request)
    {
      if (AttributeHelper.f(rbroker.Re().GetAttr("BatchId"), "").Length == 0)
        throw new OperationException("AuthorizeDotNetOps", "BatchId must be specified to retrieve a transaction list for a batch.");

      sourcecolumns.g("BatchId", rbroker.Re().GetAttr("BatchId"));

      XmlBuilder sb = new XmlBuilder();

      sb.FT("<getTransactionListRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");

      sb.FT(getBaseMerchantAuthenticationInfo(request));

      sb.FT("<batchId>" + rbroker.Re().GetAttr("BatchId") + "</batchId>");

      sb.FT("</getTransactionListRequest>");

      String postData = sb.ToString();
      return postData;
    }

    /// <summary>
    /// Needs no filter: the body holds only the authentication block.
    /// </summary>
    private string buildgetUnsettledTransactionListRequest(ConfigNode request)
    {
      XmlBuilder sb = new XmlBuilder();

      sb.FT("<getUnsettledTransactionListRequest xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">");
      sb.FT(getBaseMerchantAuthenticationInfo(request));
      sb.FT("</getUnsettledTransactionListRequest>");

      String postData = sb.ToString();
      return postData;
    }

    /// <summary>
    /// Parses a query timestamp with DateValue.y and re-formats it; a parse OperationException is
    /// rethrown with the offending text in the message.
    /// </summary>
    private static String getISO8601Format(String providedtimestamp)
    {
      DateValue t = null;
      try
      {
        t = DateValue.y(providedtimestamp);
      }
      catch (OperationException)
      {
        throw new OperationException("AuthorizeDotNetOps", "Invalid Datetime format specified in WHERE clause (" + providedtimestamp + ")");
      }

      // The pattern has no fractional seconds and no zone suffix, so neither appears in the value
      // sent.
      String stamp = t.RM("yyyy-MM-dd'T'HH:mm:ss");
      return stamp;
    }
  }

  /// <summary>
  /// Fixed-operation entry point that delegates to AuthorizeDotNetOperation.
  /// </summary>
  class UnsettledTransactionsOperation : OperationBase
  {
    /// <summary>
    /// Presets the table and operation on the current request, then hands that same request to a
    /// new AuthorizeDotNetOperation through broker.cF.
    /// </summary>
    public void Execute(IOperationContext broker)
    {
      ConfigNode request = broker.Rc();
      // This test value becomes the table name through the test check in
      // AuthorizeDotNetOperation.Execute.
      request.SetAttr("test", "unsettledtransactionlist");
      request.SetAttr("Operation", "getUnsettledTransactionList");
      broker.cF(new AuthorizeDotNetOperation(), request);
    }

    /// <summary>
    /// Generic metadata with wildcard inputs and outputs, since all the work is done by the
    /// delegated operation.
    /// </summary>
    public string GetDescription()
    {
      XmlBuilder sb = new XmlBuilder();
      sb.FT("<rsb:info                     desc='Executes a request against Hubspot.'>");
      sb.FT("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      sb.FT("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      sb.FT("</rsb:info>");
      String s = sb.ToString();
      return s;
    }
  }
}
