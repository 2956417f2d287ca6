/*
 * Lists the entries of a directory as one output record per file or subdirectory, optionally
 * recursing. Yb stores the context and reads fileordir, mask and recurse into fields, and it can
 * split a wildcard out of the path input. It then checks that the path exists and is a directory
 * before calling ListEntries. ListEntries asks the file service for matching files and directories
 * and passes each batch to EmitEntries, which pushes the entry's attributes and emits a record.
 * The fields are shared state between Yb and these helpers, so Yb must set them before listing
 * starts.
 */
using System;
using System.IO;
using System.Windows.Forms;
using dgp129N;
using dgp134N;
using dgp140N;

namespace dgp150N
{
	internal class NLG : dgp129N.CW, dgp140N.Lm
	{
		public string cq()
		{
			string text = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
			return text;
		}

		public void Yb(dgp134N.NaF context)
		{
			this.context = context;
			dgp129N.NrH fileService = (dgp129N.NrL)context.gT("file.service");
			string path;
			try
			{
				path = dgp129N.NLW.J(context.gf(context.gK("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new dgp129N.NaQ("file:listDir", dgp129N.NLW.F(ex));
			}
			// A null fileordir becomes an empty string so the Equals calls below cannot fail. Any
			// value other than files or dirs leaves both kinds listed.
			string fileOrDir = context.gK("fileordir");
			bool flag2 = fileOrDir == null;
			if (flag2)
			{
				fileOrDir = "";
			}
			flag2 = fileOrDir.Equals("files");
			if (flag2)
			{
				this.listDirs = false;
			}
			else
			{
				flag2 = fileOrDir.Equals("dirs");
				if (flag2)
				{
					this.listFiles = false;
				}
			}
			this.mask = context.gK("mask");
			this.recurse = dgp129N.NPF.C(context.gK("recurse"));
			// A * or ? in the resolved path means the path itself carries the mask. The mask is
			// then split off the raw path input.
			flag2 = (path.IndexOf('*') == -1 && path.IndexOf('?') == -1);
			if (!flag2)
			{
				// A mask input other than the default * conflicts with a wildcard in the path.
				flag2 = (this.mask != null && !this.mask.Equals("*"));
				if (flag2)
				{
					dgp129N.NLW.C("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
				else
				{
					string text = context.gK("path");
					// The trailing separator is dropped first so that LastIndexOf finds the
					// separator before the last segment. For example, dir<sep>*.txt<sep> becomes
					// dir<sep>*.txt, which gives the parent dir and the mask *.txt.
					flag2 = text.EndsWith(NYE.U());
					if (flag2)
					{
						text = dgp129N.NEm.J(text, 0, text.Length - 1);
					}
					int num = text.LastIndexOf(NYE.U());
					flag2 = (num != -1);
					if (flag2)
					{
						// Only the parent part goes back through context.gf. The mask keeps the
						// text after the separator as written.
						path = context.gf(dgp129N.NEm.J(text, 0, num));
						this.mask = dgp129N.NEm.J(text, num + 1, text.Length);
					}
					else
					{
						dgp129N.NLW.C("Can't find parent path and mask");
					}
				}
			}
			try
			{
				// The path must exist and must be reported by ab as dir before ListEntries runs.
				flag2 = !fileService.aE(path, "");
				if (flag2)
				{
					dgp129N.NLW.C("The source path \"" + path + "\" specified does not exist.");
				}
				else
				{
					flag2 = !fileService.ab(path, "").Equals("dir");
					if (flag2)
					{
						dgp129N.NLW.C("The source path \"" + path + "\" specified is not a valid directory.");
					}
				}
				this.ListEntries(path, fileService);
			}
			catch (IOException ex2)
			{
				dgp129N.NLW.m(ex2, "Unable to list directory \"" + path + "\". Error: " + dgp129N.NLW.F(ex2) + ".");
			}
		}

		public void Yz(dgp140N.NIQ O7)
		{
		}

		/// <summary>
		/// Emits the files first and then the directories of one directory, each filtered by the
		/// mask. When recurse is set, it descends into every subdirectory.
		/// </summary>
		private void ListEntries(string directory, dgp129N.NrH fileService)
		{
			bool flag = this.listFiles;
			if (flag)
			{
				this.EmitEntries(fileService.wo(directory, this.mask, "file"));
			}
			flag = this.listDirs;
			if (flag)
			{
				this.EmitEntries(fileService.wo(directory, this.mask, "dir"));
			}
			flag = this.recurse;
			if (flag)
			{
				// The descent lists subdirectories with *, not with the mask, so the mask filters
				// the records emitted but never limits which subdirectories are visited.
				dgp129N.NrY[] array = fileService.wo(directory, "*", "dir");
				flag = (array != null);
				if (flag)
				{
					for (int i = 0; i < array.Length; i++)
					{
						dgp129N.NrY entry = array[i];
						this.ListEntries(entry.y, fileService);
					}
				}
			}
		}

		/// <summary>
		/// A null array emits nothing. Each entry sets all output attributes and then emits one
		/// record titled with its full path.
		/// </summary>
		private void EmitEntries(dgp129N.NrY[] entries)
		{
			bool flag = entries == null;
			if (!flag)
			{
				for (int i = 0; i < entries.Length; i++)
				{
					this.context.cP("name", entries[i].x);
					this.context.cP("fullname", entries[i].y);
					string text = "";
					// The extension is taken from the last dot of the name, so a.tar.gz uses the
					// dot before gz. A name without a dot gets an empty extension.
					int num = entries[i].x.LastIndexOf('.');
					bool flag2 = num >= 0;
					if (flag2)
					{
						text = dgp129N.NEm.Q(entries[i].x, num);
					}
					this.context.cP("extension", text);
					this.context.cP("ctime", entries[i].s);
					this.context.cP("atime", entries[i].a);
					this.context.cP("mtime", entries[i].f);
					this.context.cP("attributes", entries[i].V);
					// Size is reported only for entries typed file. Every other type gets 0.
					this.context.cP("size", entries[i].B.Equals("file") ? (entries[i].i + "") : "0");
					this.context.cP("isdir", entries[i].B.Equals("dir") ? "true" : "false");
					// The guid joins the full path and the entry's r field with a hyphen.
					this.context.cP("rss:guid", entries[i].y + "-" + entries[i].r);
					this.context.cn(entries[i].y, entries[i].x + ((entries[i].B.Equals("dir") ? " (directory)" : " (file)")));
				}
			}
		}

		/// <summary>
		/// listFiles and listDirs both start true. Yb clears at most one of them, depending on
		/// fileordir.
		/// </summary>
		private bool listFiles = true;

		private bool listDirs = true;

		private bool recurse = false;

		private string mask = "*";

		private dgp134N.NaF context;
	}
}
