/*
 * Lists the entries of a directory, optionally recursing, and emits one row per entry with its
 * names, times, attributes, size and kind. QP reads the inputs into instance fields and keeps the
 * document in _output. CrawlDir and ListDirInfo then read those fields as they walk the tree, so
 * QP must set them first. A wildcard in the path is split off to serve as the mask. In each
 * directory, files are listed before subdirectories, and recursion follows both.
 */
using System;

using System.IO;

namespace cco150I
{
  /// <summary>
  /// Lists the files and directories in the specified path.
  /// </summary>
  internal class yIT:pe, Iq
  {
    /// <summary>
    /// Lists the files and directories in the specified path.
    /// </summary>
    public string oY()
    {
      string info = "<rsb:info desc='Lists the files and directories in the specified path.'>";
      info += "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
      info += "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>";
      info += "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>";
      info += "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>";
      info += "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>";
      info += "<output name='fullname' desc='The full path of the file or directory in the current entry.'/>";
      info += "<output name='name' desc='The name of the file or directory in the current entry.'/>";
      info += "<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>";
      info += "<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>";
      info += "<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>";
      info += "<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>";
      info += "<output name='extension' desc='The extension of the entry.'/>";
      info += "<output name='size' desc='The size of the file in bytes.'/>";
      info += "<output name='isdir' desc='Whether the entry is a file or directory.'/>";
      info += "</rsb:info>";
      return info;
    }

    /// <summary>
    /// These flags mean a kind is included, not that it is the only one. Both start true: fileordir
    /// "files" clears _onlyDirs, "dirs" clears _onlyFiles, and any other value lists both.
    /// </summary>
    private bool _onlyFiles = true;
    private bool _onlyDirs = true;
    private bool _recurse = false;
    private string _findPattern = "*";

    private yfj _output;

    /// <summary>
    /// Lists the files and directories in the specified path.
    /// </summary>
    public void QP(yfj doc)
    {
      _output = doc;
      yyp fileService = (yyO)doc.Ie("file.service");

      string srcPath;
      try
      {
        srcPath = yIn.M(doc.IN(doc.IJ("path")), "utf-8");
      }
      catch (System.Exception e)
      {
        throw new yfS("file:listDir", yIn.u(e));
      }
      string fileordir = doc.IJ("fileordir");
      if (fileordir == null)
      {
        fileordir = "";
      }
      if (fileordir.Equals("files"))
      {
        _onlyDirs = false;
      }
      else
      {
        if (fileordir.Equals("dirs"))
        {
          _onlyFiles = false;
        }
      }
      _findPattern = doc.IJ("mask");

      _recurse = yee.a(doc.IJ("recurse"));

      // A '*' or '?' in the path means its last segment is the mask. Giving a mask input other
      // than "*" as well is rejected.
      if ((srcPath.IndexOf('*') != -1) || (srcPath.IndexOf('?') != -1))
      {
        if (_findPattern != null && !_findPattern.Equals("*"))
        {
          yIn.l("Mask cannot be repeated both as part of the source path and as an input attribute.");
        }
        else
        {
          // The split uses the raw path input, not the decoded srcPath. A trailing ykk.l() string
          // is dropped first. The text after its last occurrence becomes the mask, and the text
          // before it, passed through doc.IN, becomes the source path.
          string temp = doc.IJ("path");
          if (temp.EndsWith(ykk.l()))
          {
            temp = ydf.y(temp, 0, temp.Length - 1);
          }
          int lastSlash = temp.LastIndexOf(ykk.l());
          if (lastSlash != -1)
          {
            srcPath = doc.IN(ydf.y(temp, 0, lastSlash));
            _findPattern = ydf.y(temp, lastSlash + 1, temp.Length);
          }
          else
          {
            yIn.l("Can't find parent path and mask");
          }
        }
      }

      try
      {
        // The path must exist and must be reported as "dir" by sN before the crawl starts.
        bool srcFile = fileService.sR(srcPath, "");
        if (!srcFile)
        {
          yIn.l("The source path \"" + srcPath + "\" specified does not exist.");
        }
        else if (!fileService.sN(srcPath, "").Equals("dir"))
        {
          yIn.l("The source path \"" + srcPath + "\" specified is not a valid directory.");
        }
        CrawlDir(srcPath, fileService);
      }
      catch (IOException ex)
      {
        yIn.g(ex, "Unable to list directory \"" + srcPath + "\". Error: " + yIn.u(ex) + ".");
      }
    }

    public void Qo(yjS st)
    {
    }

    /// <summary>
    /// Each call makes up to two listing calls with the mask, one for each kind wanted. When
    /// recursing it makes a third call with "*", so subdirectories are walked even when their names
    /// don't match the mask.
    /// </summary>
    private void CrawlDir(string dirPath, yyp fileService)
    {
      yyl[] result;
      if (_onlyFiles)
      {
        ListDirInfo(fileService.PP(dirPath, _findPattern, "file"));
      }
      if (_onlyDirs)
      {
        ListDirInfo(fileService.PP(dirPath, _findPattern, "dir"));
      }
      if (_recurse)
      {
        // Each returned entry's b value becomes the next dirPath; a null result stops descent at
        // this level.
        result = fileService.PP(dirPath, "*", "dir");
        if (result != null)
        {
          for (int i = 0; i < result.Length; i++)
          {
            CrawlDir(result[i].b, fileService);
          }
        }
      }
    }

    private void ListDirInfo(yyl[] info)
    {
      // A null listing emits nothing.
      if (info == null)
      {
        return;
      }
      for (int i = 0; i < info.Length; i++)
      {
        _output.of("name", info[i].n);
        _output.of("fullname", info[i].b);
        String ext = "";
        // The extension starts at the last '.' in the name and is taken with ydf.H; a name with no
        // dot gets an empty extension.
        int lastDot = info[i].n.LastIndexOf('.');
        if (lastDot >= 0)
        {
          ext = ydf.H(info[i].n, lastDot);
        }
        _output.of("extension", ext);
        _output.of("ctime", info[i].t);
        _output.of("atime", info[i].R);
        _output.of("mtime", info[i].H);
        _output.of("attributes", info[i].L);
        // Size is filled only for entries of kind "file", and other kinds report 0; isdir is true
        // only for kind "dir".
        _output.of("size", info[i].Y.Equals("file") ? "" + info[i].h : "0");
        _output.of("isdir", info[i].Y.Equals("dir") ? "true" : "false");
        // The guid joins the full name and the entry's y value with a hyphen.
        _output.of("rss:guid", info[i].b + "-" + info[i].y);
        _output.oL(info[i].b, info[i].n + (info[i].Y.Equals("dir") ? " (directory)" : " (file)"));
      }
    }
  }
}
