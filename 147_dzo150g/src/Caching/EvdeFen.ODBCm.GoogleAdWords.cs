/*
 * Carries out file-system jobs (listing a directory, making a directory, moving, reading a whole
 * file, reading by separator, writing) and a report query, all driven through an OperationContext.
 * Each Execute reads named inputs from the context, resolves and UTF-8-decodes paths, and calls a
 * file service fetched by name. It reports results by setting outputs and then calling PushItem or
 * PushOutput, so each group of SetOutput calls must come before the push that emits it. The report
 * path builds an output node from the input node and connection attributes, picks columns, then
 * invokes a callback that feeds rows back through OnRowReceived. ForwardingCatalog passes every
 * call on to a wrapped catalog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Web;
using System.Net.Security;
using System.IO;
namespace Caching
{
	/// <summary>
	/// Settings are kept in fields because Execute parses the inputs once and ListPath and
	/// PushEntries then read them, possibly many times over during recursion.
	/// </summary>
	internal class ListDirectoryOperation : IOperation, IRowProcessor
	{
 
		#region IOperation Members
 
		public string GetDescription()
		{
			string s = "<rsb:info desc='Lists the files and directories in the specified path.'>"
				+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>"
				+ "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>"
				+ "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>"
				+ "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>"
				+ "<output name='fullname' desc='The full path of the file or directory in the current entry.'/>"
				+ "<output name='name' desc='The name of the file or directory in the current entry.'/>"
				+ "<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>"
				+ "<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>"
				+ "<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>"
				+ "<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>"
				+ "<output name='extension' desc='The extension of the entry.'/>"
				+ "<output name='size' desc='The size of the file in bytes.'/>"
				+ "<output name='isdir' desc='Whether the entry is a file or directory.'/>"
				+ "</rsb:info>";
			return s;
		}
		
		/// <summary>
		/// Steps run in a fixed order: decode the path, read the filters, split off any wildcard in
		/// the path, check that the target exists and is a directory, then list it.
		/// </summary>
		public void Execute(OperationContext com)
		{
			this.context = com;
			IFileService fs = (FileServiceHandle)com.GetService("file.service");
			string path;
			try
			{
				path = OperationHelpers.Decode(com.ResolvePath(com.GetInput("path")), "utf-8");
			}
			catch (Exception e)
			{
				// Any failure while resolving or decoding the path becomes an OperationException
				// tagged "file:listDir", so callers see one error type.
				throw new OperationException("file:listDir", OperationHelpers.GetMessage(e));
			}
			string fileordir = com.GetInput("fileordir");
			// A missing input becomes an empty string so the Equals calls below cannot throw; any
			// value other than "files" or "dirs" keeps both kinds of entry.
			if (fileordir == null) fileordir = "";
			if (fileordir.Equals("files"))
				this.includeDirs = false;
			else if (fileordir.Equals("dirs"))
				this.includeFiles = false;
			this.mask = com.GetInput("mask");
			this.recurse = ValueConverter.ToBoolean(com.GetInput("recurse"));
			if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1)
			{
				if (this.mask == null || this.mask.Equals("*"))
				{
					string ap = com.GetInput("path");
					// A trailing separator is dropped first, or the last segment would be empty
					// and the mask would come out blank.
					if (ap.EndsWith(PathHelper.Separator()))
					   ap = ap.Substring(0, ap.Length-1);
					int s = ap.LastIndexOf(PathHelper.Separator());
					if (s != -1)
					{
						path = com.ResolvePath(ap.Substring(0, s));
						this.mask = ap.Substring(s + 1);
					}
					else
						OperationHelpers.Fail("Can't find parent path and mask");
				}
				else
					OperationHelpers.Fail("Mask cannot be repeated both as part of the source path and as an input attribute.");
			}
			try
			{

				// The directory is checked before listing, so a missing path or a file path gives
				// a clear message rather than a service error.
				if (!fs.Exists(path, ""))
					OperationHelpers.Fail("The source path \"" + path + "\" specified does not exist.");
				else if (!fs.GetEntryType(path, "").Equals("dir"))
					OperationHelpers.Fail("The source path \"" + path + "\" specified is not a valid directory.");
				this.ListPath(path, fs);
			}
			catch (System.IO.IOException e2)
			{
				System.IO.IOException error = e2;
				OperationHelpers.FailWith(error, "Unable to list directory \"" + path + "\". Error: " + OperationHelpers.GetMessage(e2) + ".");
				return;
			}
		}
		
		/// <summary>
		/// The row callback has no body, so this operation ignores any rows passed to it.
		/// </summary>
		public void OnRowReceived(AttributeNode an)
		{
		}
		
		#endregion
 
		#region Private Methods
		
		/// <summary>
		/// At each level the files come first, then the directories, and after that the recursion
		/// goes depth-first. The recursion lists subdirectories with "*", not with the mask, so
		/// every subdirectory is entered. With mask "*.txt", a folder named "old" is still searched
		/// for .txt files.
		/// </summary>
		private void ListPath(string s, IFileService service)
		{
			if (this.includeFiles)
				this.PushEntries(service.List(s, this.mask, "file"));
			if (this.includeDirs)
				this.PushEntries(service.List(s, this.mask, "dir"));
			if (this.recurse)
			{
				DirectoryEntry[] infos = service.List(s, "*", "dir");
				if (infos != null)
				{
					foreach (DirectoryEntry info in infos)
					{
						this.ListPath(info.FullName, service);
					}
				}
			}
		}
		
		/// <summary>
		/// Each entry becomes one pushed item. Its outputs are set just before its PushItem, so
		/// values from the previous entry are overwritten. A null list from the service is treated
		/// as empty.
		/// </summary>
		private void PushEntries(DirectoryEntry[] entries)
		{
			if (entries == null)
				return;
			for (int i = 0; i < entries.Length; i++)
			{
				this.context.SetOutput("name", entries[i].Name);
				this.context.SetOutput("fullname", entries[i].FullName);
				string val = "";
				// The position of the last '.' is passed to SubstringFrom. A name with no dot gets
				// an empty extension.
				int dot = entries[i].Name.LastIndexOf('.');
				if (dot>=0)
					val = StringHelper.SubstringFrom(entries[i].Name, dot);
				this.context.SetOutput("extension", val);
				this.context.SetOutput("ctime", entries[i].CreatedTime);
				this.context.SetOutput("atime", entries[i].AccessedTime);
				this.context.SetOutput("mtime", entries[i].ModifiedTime);
				this.context.SetOutput("attributes", entries[i].Attributes);
				// Only files report their real size; directories always report "0".
				this.context.SetOutput("size", entries[i].EntryType.Equals("file") ? ""+entries[i].Size : "0");
				this.context.SetOutput("isdir", entries[i].EntryType.Equals("dir") ? "true" : "false");
				// The guid joins the full name and the entry's Stamp, so the same path gets a new
				// guid when its Stamp changes.
				this.context.SetOutput("rss:guid", entries[i].FullName+"-"+entries[i].Stamp);
				this.context.PushItem(entries[i].FullName, entries[i].Name + (entries[i].EntryType.Equals("dir") ? " (directory)" : " (file)"));
			}
		}
		
		#endregion
 
		#region Private Members
		
		
		/// <summary>
		/// The defaults list both files and directories, without recursion, matching every name;
		/// Execute only turns the include flags off.
		/// </summary>
		private bool includeFiles = true;
		
		private bool includeDirs = true;
		
		private bool recurse = false;
		
		private string mask = "*";

		/// <summary>
		/// Kept so that PushEntries, which takes no context argument, can emit outputs.
		/// </summary>
		private OperationContext context;
		
		#endregion
	}

	/// <summary>
	/// Creates one directory through the file service and reports its path and the time of
	/// creation.
	/// </summary>
	class MakeDirectoryOperation : IOperation
	{
		#region IOperation Members

		public string GetDescription()
		{
			string s="<rsb:info desc='Creates the directory specified by the path.'>"
			+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
				+ "<input name=path desc='The path of the directory to be created.' required=true/>"
				+ "<output name=path desc='The directory created.'/>" 
				+ "<output name=cdate desc='The create date of the directory.'/>" 
				+ "</rsb:info>";
		
			return s;
		}

		public void Execute(OperationContext com)
		{
			IFileService fs = (FileServiceHandle)com.GetService("file.service");
			string path;
			try
			{
				path = OperationHelpers.Decode(com.ResolvePath(com.GetInput("path")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OperationException("file:MakeDir", OperationHelpers.GetMessage(e));
			}
			// The "f" flag goes to MakeDirectory only when force is true; the input is converted
			// by ValueConverter.ToBoolean.
			string flags = "";
			bool force = ValueConverter.ToBoolean(com.GetInput("force"));
			if (force)
				flags = flags + "f";
			// An empty path after decoding is rejected before the file service is called.
			if (path == null || path.Equals(""))
			{
				OperationHelpers.Fail("Directory could not be created because invalid path was specified.");
			}
			try
			{
				fs.MakeDirectory(path, flags);
			}
			catch (System.IO.IOException e)
			{
				string ftp = OperationHelpers.GetMessage(e);
				OperationHelpers.Fail("Unable to create directory to \"" + path + "\". Error: " + ftp + ".");
			}
			// cdate is the current time from OperationHelpers.Now, not a time read back from the
			// new directory.
			com.SetOutput("path", path);
			com.SetOutput("cdate", OperationHelpers.Now());
			com.PushItem("Directory creation.", "Directory \"" + path + "\" was created on " + OperationHelpers.Now() + ".");
		}

		#endregion
	}

	/// <summary>
	/// Moves either a single file or a whole directory tree. The source's entry type picks the
	/// branch, and state is shared with the private helpers through fields.
	/// </summary>
	class MoveOperation : IOperation
	{
		#region IOperation Members

		public string GetDescription()
		{
			string s = "<rsb:info desc='Moves a file or directory to the path specified.'>"
			+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
				+ "<input name=source desc='The source path to be moved.' required=true/>"
				+ "<input name=destination desc='The destination to be moved to.' required=true/>"
				+ "<output name=source desc='The full path of the source file.'/>" 
				+ "<output name=destination desc='The full path of the destination file.'/>" 
				+ "</rsb:info>";

			return s;
		}

		/// <summary>
		/// These fields are set on each Execute and read by MoveFile and MoveDirectory, which take
		/// only paths as arguments.
		/// </summary>
		internal string sourcePath = null;
		internal bool isFile = false;
		internal bool forceCreate = false;
		internal OperationContext context = null;
		internal IFileService fileService = null;

		public void Execute(OperationContext com)
		{
			this.context = com;
			// isFile is reset on every run because the instance keeps the value from the previous
			// Execute.
			this.isFile = false;
			this.forceCreate = ValueConverter.ToBoolean(com.GetInput("force"));
			string source;
			string dest;
			try
			{
				source = OperationHelpers.Decode(com.ResolvePath(com.GetInput("source")), "utf-8");
				dest = OperationHelpers.Decode(com.ResolvePath(com.GetInput("destination")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OperationException("file:move", OperationHelpers.GetMessage(e));
			}
			// The two paths are compared as strings after they are resolved and decoded.
			if (source.Equals(dest))
			{
				OperationHelpers.Fail("The source path must be different from the destination.");
			}
			IFileService fs = (FileServiceHandle)com.GetService("file.service");
			this.fileService = fs;
			this.sourcePath = source;
			try
			{
				// The source must exist. Its entry type, "file" or anything else, decides whether
				// the file branch or the directory branch runs below.
				if (fs.Exists(this.sourcePath, ""))
				{
					if (fs.GetEntryType(this.sourcePath, "").Equals("file"))
						this.isFile = true;
				}
				else
				{
					OperationHelpers.Fail("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
				}
				
			}
			catch (System.IO.IOException e)
			{
				throw new OperationException("file:move", OperationHelpers.GetMessage(e));
			}
			// For a file, the destination's parent is the text before its last separator;
			// "out/a/b.txt" gives "out/a". With no separator, no parent check is made.
			if (this.isFile)
			{
				string dir = dest;
				int last = dir.LastIndexOf(PathHelper.Separator());
				if (last != -1)
				{
					dir = dir.Substring(0, last);
				}
				try
				{
					// A missing parent directory is created with "f" only when force is on;
					// otherwise the move fails.
					if (last != -1 && !fs.Exists(dir, ""))
					{
						if (this.forceCreate)
						{
							fs.MakeDirectory(dir, "f");
						}
						else
							OperationHelpers.Fail("The destination directory \"" + dir + "\" does not exist.");
					}
					this.MoveFile(this.sourcePath, dest);
				}
				catch (System.IO.IOException e)
				{
					System.IO.IOException error = e;
					OperationHelpers.FailWith(error, "Unable to move file \"" + this.sourcePath + "\" to \"" + dest + "\". Error: " + OperationHelpers.GetMessage(e) + ".");
					return;

				}
			}
			else
			{
				try
				{
					// A directory cannot be moved onto an existing file. A missing destination
					// directory is created only when force is on.
					if (fs.GetEntryType(dest, "").Equals("file") && fs.Exists(dest, ""))
						OperationHelpers.Fail("The source specfied can be one or more files which cannot be moved to a single file.");
					if (!fs.Exists(dest, ""))
					{
						if (this.forceCreate)
						{
							fs.MakeDirectory(dest, "f");
						}
						else
							OperationHelpers.Fail("The destination directory \"" + dest + "\" does not exist.");
					}
					this.MoveDirectory(this.sourcePath, dest);
				}
				catch (Exception e)
				{
					System.Exception error = e;
					OperationHelpers.FailWith(error, "Unable to move directory \"" + this.sourcePath + "\" to \"" + dest + "\". Error: " + OperationHelpers.GetMessage(e) + ".");
				}
			}
		}
		
		#endregion
 
		#region Private Methods
		
		/// <summary>
		/// Each moved file sets source and destination and pushes one item. The "f" flag is passed
		/// on to Move when force is on.
		/// </summary>
		private void MoveFile(string sourcepath, string destinationpath)
		{
			this.fileService.Move(sourcepath, destinationpath, this.forceCreate ? "f" : "");
			this.context.SetOutput("source", sourcepath);
			this.context.SetOutput("destination", destinationpath);
			this.context.PushItem(sourcepath, "File \"" + sourcepath + "\" was moved to \"" + destinationpath + "\" on " + OperationHelpers.Now() + ".");
		}
		
		/// <summary>
		/// Moves a tree by rebuilding it. It first creates the destination, then moves each child,
		/// recursing into subdirectories, and only then removes the source. By then the source has
		/// been emptied. Entries that are neither "file" nor "dir" are not moved. A subdirectory's
		/// item is pushed after the items for its contents.
		/// </summary>
		private void MoveDirectory(string sourcepath, string destinationpath)
		{
			this.fileService.MakeDirectory(destinationpath, "f");
			DirectoryEntry[] infos = this.fileService.List(sourcepath, "*", "all");
			for (int i = 0; i < infos.Length; i++)
			{
				DirectoryEntry info = infos[i];
				string newdest = destinationpath + PathHelper.Separator() + info.Name;
				if (info.EntryType.Equals("dir"))
				{
					this.MoveDirectory(info.FullName, newdest);
					this.context.SetOutput("source", info.FullName);
					this.context.SetOutput("destination", newdest);
					this.context.PushItem(info.FullName, "Directory \"" + info.FullName + "\" was moved to \"" + newdest + "\" on " + OperationHelpers.Now() + ".");

				}
				else if (info.EntryType.Equals("file"))
				{
					this.MoveFile(info.FullName, newdest);
				}
			}
			this.fileService.Remove(sourcepath, "");
		}
		
		#endregion
	}

	/// <summary>
	/// Reads a whole file into memory and emits its text as a single "data" output, decoded with
	/// the chosen encoding.
	/// </summary>
	class ReadFileOperation : IOperation
	{
		#region IOperation Members

		public string GetDescription()
		{
			string s = "<rsb:info desc='Reads a text file and pushes the data out.'>"
				+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=file desc='The name of the file to read.' required=true/>"
				+ "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
				+ "<output name=data desc='The file data.'/>"
				+ "</rsb:info>";
			return s;
		}

		public void Execute(OperationContext com)
		{
			IFileStreamService fs = (FileServiceHandle)com.GetService("file.service");
			string file;
			try
			{
				file = OperationHelpers.Decode(com.ResolvePath(com.GetInput("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OperationException("file:read", OperationHelpers.GetMessage(e));
			}
			string data;
			string path = "";
			string encoding = null;
			try
			{
				path = fs.GetFullPath(file);
				
				// The encoding defaults to UTF-8 and is upper-cased before use.
				encoding = (com.GetInput("encoding") ?? "UTF-8").ToUpper();

				FileHandle nbs = (FileHandle)fs.Open(file, "r", false);
				int bytes;
				byte[] bo = new byte[0];
				// The file is read in 2046-byte chunks. Each chunk is appended to the bytes
				// already read, until Read returns a negative count.
				byte[] buff = new byte[2046];
				while ((bytes = nbs.Read(buff)) > -1)
				{
					bo = this.Append(bo, buff, bytes);
				}
				// The text is decoded only after all bytes are in memory, so a multi-byte
				// character split across two chunks still decodes correctly.
				data = OperationHelpers.GetString(bo, encoding);
				nbs.Close();
			}
			catch (System.IO.IOException e)
			{
				throw new OperationException("file:read", OperationHelpers.GetMessage(e));
			}
			com.SetOutput("data", data);
			com.PushItem("File read.", "File data for "+path);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Returns a new array holding current followed by the first bytes entries of buffer.
		/// Anything beyond bytes is left out, because a short read leaves old data in the rest of
		/// the buffer. For example, current of length 3 with bytes 2 gives length 5.
		/// </summary>
		private byte[] Append(byte[] current, byte[] buffer, int bytes)
		{
			byte[] p = new byte[current.Length + bytes];
			for (int i = 0; i < current.Length; i++)
				p[i] = current[i];
			for (int i = current.Length, j = 0; j < bytes; i++, j++)
				p[i] = buffer[j];
			return p;
		}

		#endregion
	}

	/// <summary>
	/// Splits a file on a separator string and pushes one item per piece, each with a line number
	/// starting at 1.
	/// </summary>
	class ReadLinesOperation : IOperation
	{
		#region IOperation Members

		public string GetDescription()
		{
			string s = "<rsb:info desc='Reads a text file and pushes the data out.'>"
				+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=file desc='The name of the file to read.' required=true/>"
				+ "<input name=separator desc='The separator of the file.' default='\n' />"
				+ "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
				+ "<output name=line desc='The Line number of the file'/>"
				+ "<output name=data desc='The file data.'/>"
				+ "</rsb:info>";
			return s;
		}

		public void Execute(OperationContext com)
		{
			IFileService fs = (FileServiceHandle)com.GetService("file.service");
			string file;
			try
			{
				file = OperationHelpers.Decode(com.ResolvePath(com.GetInput("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OperationException("file:readLine", OperationHelpers.GetMessage(e));
			}
			string data;
			string separator = "\n";
			FileHandle nbs = null;
			string encoding = "";
			try
			{
				// data holds the full path here; it is only used in the pushed item's message.
				data = fs.GetFullPath(file);
				nbs = (FileHandle)fs.Open(file, "r", false);
				separator = com.GetInput("separator");
				encoding = (com.GetInput("encoding") ?? "UTF-8").ToUpper();
				int bytes;
				int line = 1;
				// The file is read one byte at a time, so the separator can be checked after every
				// byte.
				byte[] b = new byte[1];
				byte[] total = new byte[0];
				while ((bytes = nbs.Read(b)) != -1)
				{
					total = this.Concat(total, b);
					// FindSeparator returns where the separator starts when the bytes read so far
					// end with it. Take then keeps only the bytes before it. With separator "\n"
					// and bytes "ab\n", the index is 2 and the output is "ab".
					int index = FindSeparator(total, separator, encoding);
					if (index != -1)
					{
						com.SetOutput("data", OperationHelpers.GetString(this.Take(total, index), encoding));
						com.SetOutput("line", line + "");
						com.PushItem("File read.", "File data for " + data);
						// The buffer is cleared and the line number goes up, so the next piece
						// starts fresh.
						total = new byte[0];
						line++;
					}
				}
				nbs.Close();
				// nbs is set to null after the normal Close so the finally block does not close
				// the handle a second time.
				nbs = null;
				// Whatever follows the last separator is pushed as the final line. A file that
				// ends with the separator therefore pushes an empty last line.
				com.SetOutput("data", OperationHelpers.GetString(total, encoding));
				com.SetOutput("line", line + "");
				com.PushItem("File read.", "File data for " + data);
			}
			catch (System.IO.IOException e)
			{
				throw new OperationException("file:read", OperationHelpers.GetMessage(e));
			}
			finally
			{
				// This covers the case where an exception is thrown after the file was opened but
				// before the normal Close.
				if (nbs != null)
				{
					nbs.Close();
				}
			}

		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Encodes the separator with the given encoding, then compares it with the end of content,
		/// walking both backwards. Every byte matching gives content.Length minus the separator
		/// length. A mismatch, or content shorter than the separator, gives -1. With a one-byte
		/// separator and three bytes of content, i ends at -1 and j at 1, so the result is 2.
		/// </summary>
		private int FindSeparator(byte[] content, string separator, string encodingName) {
			Encoding eppu = System.Text.Encoding.GetEncoding(encodingName);
			byte[] sep = eppu.GetBytes(separator);
				int i = -1;
				int j = 0;
				for (i = sep.Length - 1, j = content.Length - 1; i >= 0 && j >= 0; i--, j--) {
					if (sep[i] != content[j])
						return -1;
				}
				if (i == -1)
					return j + 1;
				else if (j == -1)
					return -1;
				else
					return -1;
			}

		/// <summary>
		/// Returns a new array with current followed by all of added. The second loop runs until
		/// the new array is full.
		/// </summary>
		private byte[] Concat(byte[] current, byte[] added)
		{
			byte[] p = new byte[current.Length + added.Length];
			int i;
			for ( i = 0; i < current.Length; i++)
				p[i] = current[i];
			for ( int j = 0; i < p.Length; i++, j++)
				p[i] = added[j];
			return p;
		}

		/// <summary>
		/// Copies the first size bytes of source into a new array.
		/// </summary>
		private byte[] Take(byte[] source, int size)
		{
			byte[] p = new byte[size];
			for (int i = 0; i < p.Length; i++)
				p[i] = source[i];
			return p;
		}
		
		#endregion
	}

	/// <summary>
	/// Encodes a string and writes it to a file, either replacing or appending. Flags passed to
	/// OpenWrite carry the append and force choices.
	/// </summary>
	class WriteFileOperation : IOperation
	{
		public string GetDescription()
		{
			string s = "<rsb:info desc='Write encoded data to a file.'>"
				+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
				+ "<input name=file desc='The name of the file.' required=true/>"
				+ "<input name=data desc='The data to be written to the file.' required=true/>"
				+ "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>"
				+ "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>"
				+ "<output name=file desc='The full path of the file written to.'/>"
				+ "<output name=cdate desc='The modified date of the file.'/>"
				+ "</rsb:info>";
			return s;
		}

		public void Execute(OperationContext com)
		{
			IFileStreamService fs = (FileServiceHandle)com.GetService("file.service");
			string file;
			try
			{
				file = OperationHelpers.Decode(com.ResolvePath(com.GetInput("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OperationException("file:write", OperationHelpers.GetMessage(e));
			}
			string path;
			try
			{
				path = fs.GetFullPath(file);
			}
			catch (System.IO.IOException e)
			{
				throw new OperationException("file:write", OperationHelpers.GetMessage(e));
			}
			// A missing mode means truncate. Any value other than "truncate" or "append" leaves
			// truncate false and adds no "+" flag.
			string mode = com.GetInput("mode");
			if (mode == null)
				mode = "truncate";
			bool truncate = false;
			if (mode.Equals("truncate"))
				truncate = true;
			bool append = mode.Equals("append");
			bool force = ValueConverter.ToBoolean(com.GetInput("force"));
			string data = com.GetInput("data");
			string encoding = (com.GetInput("encoding") ?? "UTF-8").ToUpper();
			// The flags start with "w", then "+" is added for append and "f" for force; append
			// with force gives "w+f".
			string flags = "w";
			if (append)
				flags += "+";
			if (force)
				flags += "f";
			// The resolved full path is checked, so an empty path or "." is rejected before
			// anything is written.
			if (path == null || path.Equals("") || path.Equals("."))
			{
				OperationHelpers.Fail("The file name specified \"" + path + "\" is not a valid file name.");
			}
			try
			{
				// The data is encoded before the file is opened. An unknown encoding name makes
				// GetEncoding throw ArgumentException, which this catch does not handle, and the
				// file is left untouched.
				byte[] ss = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);

				FileHandle w = (FileHandle)fs.OpenWrite(file, flags, truncate);
				w.Write(ss);
				w.Close();
			}
			catch (System.IO.IOException e)
			{
				System.IO.IOException error = e;
				OperationHelpers.FailWith(error, "Unable to write data to \"" + file + "\". Error: " + OperationHelpers.GetMessage(e) + ".");
			}

			// The output "file" is the decoded input path, not the full path computed above.
			com.SetOutput("file", file);
			com.SetOutput("cdate", OperationHelpers.Now());
			com.PushItem("File write.", "File \"" + file + "\" was created on " + OperationHelpers.Now() + ".");
		}
	}

	class ConnectionAttributeCopier
	{
		/// <summary>
		/// Copies connection settings onto a node under the names the node uses. For example,
		/// "schema" becomes "apiversion" and "oauthclientid" becomes "client_id". Empty values are
		/// skipped.
		/// </summary>
		public static void CopyConnectionAttributes(OperationContext context, AttributeNode node)
		{
			LanguageService tool = (LanguageService)context.GetService("language.service");
			AttributeNode connection = tool.GetNode("_connection");
			if (!AttributeHelper.IsEmpty(connection.GetAttr("clientcustomerid"))) {
				node.SetAttr("clientcustomerid", connection.GetAttr("clientcustomerid"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("developerToken"))) {
				node.SetAttr("developerToken", connection.GetAttr("developerToken"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("schema"))) {
				node.SetAttr("apiversion", connection.GetAttr("schema"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("oauthclientid"))) {
				node.SetAttr("client_id", connection.GetAttr("oauthclientid"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("oauthclientsecret"))) {
				node.SetAttr("client_secret", connection.GetAttr("oauthclientsecret"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("oauthaccesstoken"))) {
				node.SetAttr("oauthaccesstoken", connection.GetAttr("oauthaccesstoken"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("OAuthLaunchBrowserCmd"))) {
				node.SetAttr("launch_browser_cmd", connection.GetAttr("OAuthLaunchBrowserCmd"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("OAuthJWTIssuer"))) {
				node.SetAttr("jwt_issuer", connection.GetAttr("OAuthJWTIssuer"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("OAuthJWTSubject"))) {
				node.SetAttr("jwt_subject", connection.GetAttr("OAuthJWTSubject"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("OAuthJWTValidityTime"))) {
				node.SetAttr("jwt_validity_time", connection.GetAttr("OAuthJWTValidityTime"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("OAuthJWTCertType"))) {
				node.SetAttr("jwt_cert_store_type", connection.GetAttr("OAuthJWTCertType"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("OAuthJWTCert"))) {
				// Having a JWT certificate also sets oauth_use_jwt to "true"; no other attribute
				// turns that flag on.
				node.SetAttr("jwt_cert_store", connection.GetAttr("OAuthJWTCert"));
				node.SetAttr("oauth_use_jwt", "true");
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("OAuthJWTCertPassword"))) {
				node.SetAttr("jwt_cert_store_password", connection.GetAttr("OAuthJWTCertPassword"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("OAuthJWTCertSubject"))) {
				node.SetAttr("jwt_cert_subject", connection.GetAttr("OAuthJWTCertSubject"));
			}
			if (!AttributeHelper.IsEmpty(connection.GetAttr("RecordToFile"))) {
				node.SetAttr("recordtofile", connection.GetAttr("RecordToFile"));
			}
			// CopyRemaining is called only after all the renamed attributes above have been set.
			AttributeHelper.CopyRemaining(node, connection);
		}
	}

	/// <summary>
	/// Shared setup for operations: holds the context and an output node built from the input node
	/// plus the connection attributes.
	/// </summary>
	class OperationBase
	{
		protected internal OperationCache Cache = new OperationCache();

		protected internal OperationContext Context = null;
		
		protected internal AttributeNode OutputNode = null;

		public OperationBase() {
		}

		/// <summary>
		/// Initialize must run before OutputNode or Context is used. Input attributes are copied
		/// first and connection attributes after them.
		/// </summary>
		protected internal void Initialize(OperationContext context) {
			this.Context = context;
			this.OutputNode = context.CreateNode();
			AttributeHelper.CopyAttributes(context.GetInputNode(), this.OutputNode, false);
			ConnectionAttributeCopier.CopyConnectionAttributes(context, this.OutputNode);
		}
	}

	/// <summary>
	/// Builds a report request on OutputNode, covering table, report type, chosen columns, filter
	/// and date range, then runs it with this object receiving the rows.
	/// </summary>
	class AdWordsReportOperation : OperationBase, IOperation, IRowProcessor
	{
		#region Private Members

		private AttributeNode queryNode;

		private AttributeNode connectionNode;
		
		private AttributeNode[] columns;

		private string[] selectColumns;

		/// <summary>
		/// rowCount counts the rows emitted so far. A limit of 0 means no row limit.
		/// </summary>
		private int rowCount = 0;

		private int limit = 0;

		#endregion

		#region Public Methods

		public AdWordsReportOperation() {

		}
		#endregion

		#region IOperation Members
		
		public string GetDescription()
		{
			TextBuffer sb = new TextBuffer();
			sb.Append("<rsb:info                     desc='Perform a Google AdWords operation for the AdWords API.'>");
			sb.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Append("<output name='id'             desc='Id of the returned entity.' />");
			sb.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.Append("</rsb:info>");
			string s = sb.ToString();
			return s;
		}
		
		/// <summary>
		/// The order matters: Initialize creates OutputNode, and queryNode and connectionNode must
		/// be set before BuildColumnSelection reads them.
		/// </summary>
		public void Execute(OperationContext context) {
			this.Initialize(context);
			LanguageService tool = (LanguageService)this.Context.GetService("language.service");
			this.queryNode = tool.GetNode("_query");
			this.connectionNode = tool.GetNode("_connection");
			this.OutputNode.SetAttr("query:table", this.queryNode.GetAttr("table"));
			this.OutputNode.SetAttr("connectionobject", this.connectionNode.GetAttr("connectionobject"));
			// A report type is required; the operation fails before any request is built if it is
			// missing.
			if (AttributeHelper.IsEmpty(this.Context.GetInput("reportType")))
				throw ErrorFactory.Create("GetAdWordsReportData", "Report Type not specified.");
			this.OutputNode.SetAttr("reportType", this.Context.GetInput("reportType"));
			this.limit = AttributeHelper.ToInt(this.queryNode.GetAttr("limit"), 0);
			this.BuildColumnSelection();
			this.OutputNode.SetAttr("filter", this.queryNode.GetAttr("AdWordsFilter"));
			string startDate = this.queryNode.GetAttr("AdWordsStartDate"),
					endDate = this.queryNode.GetAttr("AdWordsEndDate");
			// Both dates or neither: each is reformatted to yyyyMMdd and wrapped in a dateRange
			// element. For example, the dates come out as min 20240101 and max 20240131. Giving
			// only one date throws an error.
			if (!AttributeHelper.IsEmpty(startDate) && !AttributeHelper.IsEmpty(endDate)) {
				try {
					startDate = AttributeHelper.FormatDate(startDate, "yyyyMMdd");
				} catch (Exception e) {
					throw ErrorFactory.Create("GetAdWordsReportData", string.Format("The StartDate {0} could not be parsed.", startDate));
				}
				try {
					endDate = AttributeHelper.FormatDate(endDate, "yyyyMMdd");
				} catch (Exception e) {
					throw ErrorFactory.Create("GetAdWordsReportData", string.Format("The EndDate {0} could not be parsed.", endDate));
				}
				this.OutputNode.SetAttr("dateRange", "<dateRange><min>" + startDate + "</min><max>" + endDate + "</max></dateRange>");
			} else if ((AttributeHelper.IsEmpty(startDate) && !AttributeHelper.IsEmpty(endDate)) || (!AttributeHelper.IsEmpty(startDate) && AttributeHelper.IsEmpty(endDate))) {
				throw ErrorFactory.Create("GetAdWordsReportData", "Both StartDate and EndDate must be set to use a date range.");
			}
			// Passing this as the row processor makes each result row call OnRowReceived.
			this.Context.Invoke(new ReportCallback(), this.OutputNode, this);
		}
		
		/// <summary>
		/// Rows past the limit are dropped without error, but the callback keeps being called. With
		/// limit 10, rows 11 and later produce no output.
		/// </summary>
		public void OnRowReceived(AttributeNode inParams) {
			if (this.limit > 0 && this.rowCount >= this.limit) {
				return;
			}
			this.rowCount++;
			this.Context.PushOutput();
		}
		
		#endregion
		
		/// <summary>
		/// Returns false when the connection turns default fields off. Otherwise it is true for an
		/// empty or "*" selection, or when every known column appears in the selection, compared
		/// case-insensitively. With columns A and B, the selection "a,b" gives true and "a" gives
		/// false. Both lists are stored for BuildColumnSelection to reuse.
		/// </summary>
		private bool UseDefaultFields(bool useDisplayNames) {
			if (!AttributeHelper.ToBool(this.connectionNode.GetAttr("usedefaultfields"), true)) {
				return false;
			} else {
				bool result = true;

				if (this.selectColumns == null) {
					this.selectColumns = AttributeHelper.Split(this.queryNode.GetAttr("selectcolumns"), true, ",");
				}
				if (this.selectColumns.Length > 0 && !this.selectColumns[ (0) ].Equals("*")) {
					if (this.columns == null) {
						this.columns = this.Context.GetColumns(new ColumnResolver(), this.OutputNode);
					}
					foreach (AttributeNode col in this.columns) {
						bool matches = false;
						string compName = useDisplayNames ? col.GetAttr("other:displayname") : col.GetAttr("ColumnName");

						foreach (string c in this.selectColumns) {
							if (c.ToLower().Equals(compName.ToLower())) {
								matches = true;
								break;
							}
						}

						if (!matches) {
							result = false;
							break;
						}
					}
				}
				return result;
			}
		}
		
		private void BuildColumnSelection() {
			TextBuffer cs = new TextBuffer();
			TextBuffer ts = new TextBuffer();
			bool useDisplayNames = AttributeHelper.ToBool(this.connectionNode.GetAttr("usedisplaynames"), false);
			bool _def = this.UseDefaultFields(useDisplayNames);

			// These null checks are needed because UseDefaultFields returns early, without loading
			// either list, when default fields are turned off.
			if (this.selectColumns == null) {
				this.selectColumns = AttributeHelper.Split(this.queryNode.GetAttr("selectcolumns"), true, ",");
			}

			if (this.columns == null) {
				this.columns = this.Context.GetColumns(new ColumnResolver(), this.OutputNode);
			}

			// There are three cases: default fields only, every column for "*", or the explicit
			// list, kept in the order requested.
			if (_def) {
				this.AppendColumns(true, cs, ts);
			} else if (this.selectColumns.Length > 0 && this.selectColumns[ (0) ].Equals("*")) {
				this.AppendColumns(false, cs, ts);
			} else {
				foreach (string c in this.selectColumns) {
					bool found = false;

					foreach (AttributeNode col in this.columns) {
						// A requested name may match either the display name or ColumnName, but
						// the request always uses ColumnName.
						string realName = useDisplayNames ? col.GetAttr("other:displayname") : col.GetAttr("ColumnName");

						if (realName.ToLower().Equals(c.ToLower())) {
							found = true;
							string type = col.GetAttr("other:internaltype");
							string values = col.GetAttr("values");
							// A column with no internal type gets "unspecified". A typed column
							// that lists values becomes "enum". The types are kept in the same
							// order as the columns.
							if (AttributeHelper.IsEmpty(type)) {
								type = "unspecified";
							} else if (!AttributeHelper.IsEmpty(values)) {
								type = "enum";
							}

							if (cs.GetLength() > 0) {
								cs.Append(",");
							}
							cs.Append(col.GetAttr("ColumnName"));

							if (ts.GetLength() > 0) {
								ts.Append(",");
							}
							ts.Append(type.ToLower());
							break;
						}
					}
					if (!found) {
						// A requested name that matches no column stops the query instead of being
						// skipped.
						throw ErrorFactory.Create("GetAdWordsReportData", "Unrecognized column {0}.", c);
					}
				}
			}
			// An empty selection is rejected, for example when default mode finds no column marked
			// as a default field.
			if (cs.GetLength() == 0) {
				throw ErrorFactory.Create("GetAdWordsReportData", "No columns selected.");
			}
			this.OutputNode.SetAttr("selectColumns", cs.ToString());
			this.OutputNode.SetAttr("selectTypes", ts.ToString());
		}
		
		/// <summary>
		/// With _def true, only columns marked other:defaultfield are kept; with false, every
		/// column is added in its own order.
		/// </summary>
		private void AppendColumns(bool _def, TextBuffer cs, TextBuffer ts) {
			foreach (AttributeNode col in this.columns) {
				if (_def && ( _def && !AttributeHelper.ToBool(col.GetAttr("other:defaultfield"), false) )) {
					continue;
				}
				string name = col.GetAttr("ColumnName");
				string type = col.GetAttr("other:internaltype");
				string values = col.GetAttr("values");
				if (AttributeHelper.IsEmpty(type)) {
					type = "unspecified";
				} else if (!AttributeHelper.IsEmpty(values)) {
					type = "enum";
				}

				if (cs.GetLength() > 0) {
					cs.Append(",");
				}
				cs.Append(name);

				if (ts.GetLength() > 0) {
					ts.Append(",");
				}
				ts.Append(type.ToLower());
			}
		}
	}

	/// <summary>
	/// Forwards key listing and lookups to a WrappedCatalog created with each instance and returns
	/// its results unchanged.
	/// </summary>
	class ForwardingCatalog : CatalogBase
	{

		#region Public Methods

		public override ResultList<string> GetKeys() {
			ResultList<string> c = this.inner.GetKeys();
			return c;
		}
		
		public override string Lookup(string id, QueryContext rs) {
			string s = this.inner.Lookup(id, rs);
			return s;
		}
		#endregion

		#region Private Members
		
		private WrappedCatalog inner = new WrappedCatalog();

		#endregion

	}
}
