/*
 * Moves a file or a directory tree through the file service and reports each moved item. Execute
 * resolves source and destination, rejects equal paths, and checks that the source exists and
 * whether lo reports it as "file". A file goes to MoveSingleFile after its destination's parent
 * directory is made sure of. A directory goes to MoveDirectory, which rebuilds the tree under the
 * destination and moves the entries one by one. The helpers rely on the SourcePath, Force, Context
 * and FileService fields that Execute sets.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Web;
using System.Resources;

namespace CalendarEvents {
  internal class MoveFile : ICommand {
	public string Describe()
	{
		System.String s = "";
		s = s + "<rsb:info";
		s = s + " desc='Moves a file or directory to the path specified.'>";
		s = s + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
		s = s + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>";
		s = s + "<input name=source desc='The source path to be moved.' required=true/>";
		s = s + "<input name=destination desc='The destination to be moved to.' required=true/>";
		s = s + "<output name=source desc='The full path of the source file.'/>";
		s = s + "<output name=destination desc='The full path of the destination file.'/>";
		s = s + "</rsb:info>";
		return s;
	}

	public void Execute(ContactWriter a)
	{
		this.Context = a;
		// Reset on every call; it stays false for any source that lo does not report as "file".
		this.IsFile = false;
		this.Force = ValueParser.ParseBool(a.kJ("force"));
		
		System.String str, str2;
		try
		{
			str = FileHelper.x(a.kM(a.kJ("source")), "utf-8");
			str2 = FileHelper.x(a.kM(a.kJ("destination")), "utf-8");
		}
		catch (System.Exception x)
		{
			throw new ServiceException("file:move", FileHelper.u(x));
		}

		// The resolved texts are compared exactly, so different spellings of the same location are
		// not caught here.
		bool x2 = str.Equals(str2);
		if (x2)
		{
			FileHelper.m("The source path must be different from the destination.");
		}
	
		IFileService fileService;
		fileService = (IFileService) ((FileServiceProvider) a.kR("file.service"));
		this.FileService = fileService;
		this.SourcePath = str;
		try
		{
			bool x3 = fileService.lv(this.SourcePath,"");
			if (x3)
			{
				bool x4 = fileService.lo(this.SourcePath,"").Equals("file");
				if (x4)
				{
					this.IsFile = true;
				}
			}
			else
			{
				FileHelper.m("The source \"" + this.SourcePath + "\" specified in file move does not exist.");
			}
		}
		catch (System.IO.IOException x)
		{
			throw new ServiceException("file:move", FileHelper.u(x));
		}
		
	
		bool x5 = this.IsFile;
		if (x5)
		{
			System.String d;
			System.Int32 i;
			d = str2;
			
			// The destination's parent is the text before the last H() separator. A destination
			// without a separator skips the parent check entirely.
			i = d.LastIndexOf(OAuthSettingsFile.H());
			bool x6 = i != -1;
			if (x6)
			{
				d = d.Substring(0, i);
			}
			
			try
			{
				// A missing parent is created with lC mode "f" only when force is on.
				bool x7 = !x6 || fileService.lv(d,"");
				if (!x7)
				{
					bool x8 = this.Force;
					if (x8)
					{
						fileService.lC(d,"f");
					}
					else
					{
						FileHelper.m("The destination directory \"" + d + "\" does not exist.");
					}
				}
				
				this.MoveSingleFile(this.SourcePath, str2);
			}
			catch (System.IO.IOException x)
			{
				FileHelper.p(x, "Unable to move file \"" + this.SourcePath + "\" to \"" + str2 + "\". Error: " + FileHelper.u(x) + ".");
			}
			
		}
		else
		{
			try
			{
				// A directory source cannot be moved onto an existing file.
				bool x7 = fileService.lo(str2,"").Equals("file") && fileService.lv(str2,"");
				if (x7)
				{
					FileHelper.m("The source specfied can be one or more files which cannot be moved to a single file.");
				}
				
				// A missing destination directory is created when force is on, and reported
				// otherwise.
				bool x8 = fileService.lv(str2,"");
				if (!x8)
				{
					bool x9 = this.Force;
					if (x9)
					{
						fileService.lC(str2,"f");
					}
					else
					{
						FileHelper.m("The destination directory \"" + str2 + "\" does not exist.");
					}
				}
				this.MoveDirectory(this.SourcePath, str2);
			}
			catch (System.Exception x)
			{
				FileHelper.p(x, "Unable to move directory \"" + this.SourcePath + "\" to \"" + str2 + "\". Error: " + FileHelper.u(x) + ".");
			}
		}
	}

	/// <summary>
	/// Passes "f" to hh when Force is set, then reports source and destination for this one item.
	/// </summary>
	private void MoveSingleFile(string a, string d)
	{
		this.FileService.hh(a,d,this.Force ? "f" : "");
		this.Context.tD("source", a);
		this.Context.tD("destination", d);
		this.Context.tY(a, "File \"" + a + "\" was moved to \"" + d + "\" on " + FileHelper.c() + ".");
	}

	/// <summary>
	/// Creates d first, then handles the entries in the order hl returns them, building each target
	/// as d + H() + the entry's s value. Subdirectories are moved recursively before their own
	/// report, files go through MoveSingleFile, and entries of any other kind are skipped. lG on
	/// the source runs last, after all entries have been handled.
	/// </summary>
	private void MoveDirectory(string a, string d)
	{
		this.FileService.lC(d,"f");
		FileEntry[] entries = this.FileService.hl(a,"*","all");
		for (int i = 0; i < entries.Length; i = i + 1)
		{
			string str = d + OAuthSettingsFile.H() + entries[i].s;
			bool x = entries[i].u.Equals("dir");
			if (x)
			{
				this.MoveDirectory(entries[i].C, str);
				this.Context.tD("source", entries[i].C);
				this.Context.tD("destination", str);
				this.Context.tY(entries[i].C, "Directory \"" + entries[i].C + "\" was moved to \"" + str + "\" on " + FileHelper.c() + ".");
			}
			else
			{
				bool x2 = entries[i].u.Equals("file");
				if (x2)
				{
					this.MoveSingleFile(entries[i].C, str);
				}
			}
		}
		
		this.FileService.lG(a,"");
	}

	internal System.String SourcePath = null;
	internal System.Boolean IsFile = false;
	internal System.Boolean Force = false;
	internal ContactWriter Context = null;
	internal IFileService FileService = null;
  }


}
