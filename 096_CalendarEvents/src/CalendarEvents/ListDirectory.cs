/*
 * Lists files and directories under a path, optionally filtered by a mask and descending into
 * subdirectories. Execute resolves the path and sets listFiles, listDirs, mask and recurse from
 * the inputs. It also splits a wildcard path into parent and mask, and checks that the path exists
 * and is a directory, before calling ListEntries. ListEntries and WriteEntries read those fields
 * and the context that Execute stores, so they depend on Execute having set them on the same
 * instance.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Web;
using System.Resources;

namespace CalendarEvents {
  internal class ListDirectory : ICommand, IOperation {
    private ContactWriter context;

	public string Describe()
	{
		System.String s = "";
		s = s + "<rsb:info";
		s = s + " desc='Lists the files and directories in the specified path.'>";
		s = s + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
		s = s + "<input name='path'" + " desc='The path whose directories and files will be listed.'" + " default='.'" + " required=true" + "/>";
		s = s + "<input name='mask'" + " desc='The pattern that will be used for filtering the result entries.'" + " default='*'" + "/>";
		s = s + "<input name='recurse'" + " desc='To list entries recursively.'" + " default='false'" + " values='false,true'" + "/>";
		s = s + "<input name='fileordir'" + " desc='To list only files or directories.'" + " default='all'" + " values='all,files,dirs'" + "/>";
		s = s + "<output name='fullname'" + " desc='The full path of the file or directory in the current entry.'/>";
		s = s + "<output name='name'" + " desc='The name of the file or directory in the current entry.'/>";
		s = s + "<output name='mtime'" + " desc='The time at which the file or directory in the current entry was written to.'/>";
		s = s + "<output name='ctime'" + " desc='The time at which the file or directory in the current entry was created.'/>";
		s = s + "<output name='atime'" + " desc='The time at which the file or directory in the current entry was last read from or written to.'/>";
		s = s + "<output name='attributes'" + " desc='A list of attributes of the file or directory in the current entry.'/>";
		s = s + "<output name='extension'" + " desc='The extension of the entry.'/>";
		s = s + "<output name='size'" + " desc='The size of the file in bytes.'/>";
		s = s + "<output name='isdir'" + " desc='Whether the entry is a file or directory.'/>";
		s = s + "</rsb:info>";
		return s;
	}

	public void Execute(ContactWriter a)
	{
		this.context = a;
		IFileService o = (IFileService) ((FileServiceProvider) a.kR("file.service"));
		System.String d;
		try
		{
			d = FileHelper.x(a.kM(a.kJ("path")),"utf-8");
		}
		catch (System.Exception x)
		{
			throw new ServiceException("file:listDir", FileHelper.u(x));
		}
		
		System.String str;
		str = a.kJ("fileordir");
		// A missing fileordir is treated like "all", leaving both flags as they are.
		if (str == null)
		{
			str = "";
		}
		if (str.Equals("files"))
		{
			this.listDirs = false;
		}
		else if (str.Equals("dirs"))
		{
			this.listFiles = false;
		}
		
		this.mask = a.kJ("mask");
		this.recurse = ValueParser.ParseBool(a.kJ("recurse"));
		int i;
		System.String str2;
		// A "*" or "?" in the resolved path moves the last segment into mask. The raw path input
		// is split at the last H() separator, after one trailing character is dropped if the path
		// ends with it. The part after that separator becomes mask, and the part before it, passed
		// through kM, becomes the directory. This is refused when an explicit mask other than "*"
		// was also given.
		if (d.IndexOf('*') != -1 || d.IndexOf('?') != -1)
		{
			if (this.mask != null && !this.mask.Equals("*"))
			{
				FileHelper.m("Mask cannot be repeated both as part of the source path and as an input attribute.");
			}
			else
			{
				str2 = a.kJ("path");
				if (str2.EndsWith(OAuthSettingsFile.H()))
				{
					str2 = str2.Substring(0, str2.Length - 1);
				}
				i = str2.LastIndexOf(OAuthSettingsFile.H());
				if (i != -1)
				{
					d = a.kM(str2.Substring(0, i));
					this.mask = str2.Substring(i + 1);
				}
				else
				{
					FileHelper.m("Can't find parent path and mask");
				}
			}
		}
		
		
		try
		{
			// The path must pass lv, and lo must report "dir", before any entries are listed.
			if (o.lv(d,""))
			{
				if (!o.lo(d,"").Equals("dir"))
				{
					FileHelper.m("The source path \"" + d + "\" specified is not a valid directory.");
				}
			}
			else
			{
				FileHelper.m("The source path \"" + d + "\" specified does not exist.");
			}
			
			this.ListEntries(d, o);
		}
		catch (System.IO.IOException x)
		{
			// IOExceptions from the checks or the listing go to FileHelper.p with the directory
			// and the error text.
			FileHelper.p(x, "Unable to list directory \"" + d + "\". Error: " + FileHelper.u(x) + ".");
		}
		
	}

	public void Postprocess(AttributeItemBase a)
	{
	}

	/// <summary>
	/// At each level, files are written before directories. With recurse, subdirectories are found
	/// with mask "*", so the mask filters only what is written, not which directories are entered.
	/// Recursion goes as deep as the directory tree.
	/// </summary>
	private void ListEntries(string path, IFileService fileService)
	{
		if (this.listFiles)
		{
			this.WriteEntries(fileService.hl(path, this.mask, "file"));
		}
		if (this.listDirs)
		{
			this.WriteEntries(fileService.hl(path, this.mask, "dir"));
		}
		if (this.recurse)
		{
			FileEntry[] dirs = fileService.hl(path, "*", "dir");
			if (dirs != null)
			{
				for (int i = 0; i < dirs.Length; i = i + 1)
				{
					this.ListEntries(dirs[i].C, fileService);
				}
			}
		}
	}

	/// <summary>
	/// For each entry, one set of fields goes to context.tD, followed by a tY call carrying the
	/// full name and a "(directory)" or "(file)" label.
	/// </summary>
	private void WriteEntries(FileEntry[] entries)
	{
		// A null array from hl writes nothing.
		if (entries == null)
		{
			return;
		}
		for (int i = 0; i < entries.Length; i = i + 1)
		{
			FileEntry entry = entries[i];
			this.context.tD("name", entry.s);
			this.context.tD("fullname", entry.C);
			string extension = "";
			// The extension keeps its dot and starts at the last one: a name value of "a.tar.gz"
			// gives ".gz", and a name without a dot gives "".
			int dot = entry.s.LastIndexOf('.');
			if (dot >= 0)
			{
				extension = entry.s.Substring(dot);
			}
			this.context.tD("extension", extension);
			this.context.tD("ctime", entry.r);
			this.context.tD("atime", entry.k);
			this.context.tD("mtime", entry.M);
			this.context.tD("attributes", entry.w);
			// size is the l value only when u is "file", and "0" for every other kind.
			this.context.tD("size", entry.u.Equals("file") ? "" + entry.l : "0");
			this.context.tD("isdir", entry.u.Equals("dir") ? "true" : "false");
			this.context.tD("rss:guid", entry.C + "-" + entry.t);
			this.context.tY(entry.C, entry.s + (entry.u.Equals("dir") ? " (directory)" : " (file)"));
		}
	}

    /// <summary>
    /// All four fields start with these values; fileordir "files" clears listDirs, "dirs" clears
    /// listFiles, and mask and recurse are overwritten from the inputs.
    /// </summary>
    private bool listFiles = true;
    private bool listDirs = true;
    private bool recurse = false;
    private string mask = "*";
    
   }


}
