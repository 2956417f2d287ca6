/*
 * Holds one listing entry: owner, size, group, path and link target strings, a permission bit
 * mask, and the FtpServer it belongs to. The Can* methods each test one bit of the mask. The two
 * permission-string methods turn those bits into fixed Unix-style mode strings, one for files and
 * one for directories, which the listing code places in LIST rows. Every string field starts
 * non-null, and the mask starts at 65535, so every tested bit is set until a constructor supplies
 * another value.
 */
using System;
using DataProvider;

namespace DataProvider
{
  internal sealed class FileEntry2
  {

    public FileEntry2()
    {
    }



    public FileEntry2(String owner, 
        String size, 
        String group, 
        String path, 
        int permissions)
    {
      this.owner = owner;
      this.size = size;
      this.group = group;
      this.path = path;
      this.permissions = permissions;
    }

    public String GetOwner()
    {
      return this.owner;
    }

    public String GetSize()
    {
      return this.size;
    }

    public String GetGroup()
    {
      return this.group;
    }

    public String GetPath()
    {
      // When the StringHelper.yC check on the stored path holds, "/" is returned instead of the
      // stored path.
      if (StringHelper.yC(this.path))
      {
        return "/";
      }

      return this.path;
    }

    public String GetLinkTarget()
    {
      return this.linkTarget;
    }

    public String GetOwnerName()
    {
      return this.owner;
    }

    public void SetGroup(String value)
    {
      this.group = value;
    }

    public void SetPath(String value)
    {
      this.path = value;
    }

    public void SetLinkTarget(String value)
    {
      this.linkTarget = value;
    }

    /// <summary>
    /// The five-argument constructor does not set the link target or the server context, so both
    /// are carried over by hand.
    /// </summary>
    public FileEntry2 CopyEntry()
    {
      FileEntry2 copy = new FileEntry2(this.owner, this.size, this.group, this.path, this.permissions);
      copy.linkTarget = this.linkTarget;
      copy.context = this.context;
      return copy;
    }

    public bool CanRead()
    {
      return ((this.permissions & 1) == 1);
    }

    public bool CanWrite()
    {
      return ((this.permissions & 2) == 2);
    }

    public bool CanOverwrite()
    {
      return ((this.permissions & 256) == 256);
    }

    public bool CanDelete()
    {
      return ((this.permissions & 512) == 512);
    }

    public bool CanRename()
    {
      return ((this.permissions & 1024) == 1024);
    }

    public String GetFilePermissions()
    {
      // The file is shown read-only only when overwrite, rename and delete are all clear; a mask
      // of 3 (read and write bits only) gives "-r--r--r--".
      if ((!this.CanOverwrite() && !this.CanRename() && !this.CanDelete()))
      {
        return "-r--r--r--";
      }

      return "-rw-r--r--";
    }

    public String GetDirectoryPermissions()
    {
      // A directory is shown writable unless both the read bit and the write bit are clear.
      if ((!this.CanRead() && !this.CanWrite()))
      {
        return "dr-xr-xr-x";
      }

      return "drwxr-xr-x";
    }

    public void SetContext(FtpServer server)
    {
      this.context = server;
    }

    private String owner = "";
    private String size = "";
    private String group = "";
    private String path = "";
    private String linkTarget = "";
    private int permissions = 65535;
    private FtpServer context = null;
  }
}
