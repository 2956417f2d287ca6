/*
 * These classes each return a fixed descriptor string from @is and do their work in ps against the
 * PnY input, plus a static helper that copies connection values into a settings object. The file
 * classes get an object from Gx("file.service"), cast it through POD, and call it with paths built
 * from inputs read through GE, Gm and PTr.X. Results go back to the input through ii calls
 * followed by an ip call. PTj and PgD keep per-call state in instance fields that ps sets before
 * their recursive private helpers run. PgI picks three service URLs and keeps them in static
 * tables keyed by account, filled under a Monitor lock.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace dno150U
{
	/// <summary>
	/// Handles a directory listing; ps must run first because it sets context and the filter flags
	/// that ListEntries and WriteEntries read.
	/// </summary>
	internal class PTj : Um, TX
	{
		/// <summary>
		/// Kept so WriteEntries can write outputs at any depth of the recursion without passing the
		/// input down.
		/// </summary>
		private PnY context;

		/// <summary>
		/// Both flags start true and ps only ever clears one, for fileordir "files" or "dirs"; any
		/// other value, including a missing one, lists both kinds.
		/// </summary>
		private bool listFiles = true;

		private bool listDirs = true;

		private bool recurse = false;

		/// <summary>
		/// The "*" default is replaced in ps by whatever GE("mask") returns.
		/// </summary>
		private string mask = "*";

		public string @is()
		{
			string text = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.scriptops.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
			return text;
		}

		public void ps(PnY input)
		{
			context = input;
			PPZ fileService = (POD)input.Gx("file.service");
			string path;
			try
			{
				// Any exception while reading or converting the path is rethrown as PnT tagged
				// "file:listDir".
				path = PTr.X(input.Gm(input.GE("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new PnT("file:listDir", PTr.B(ex));
			}
			string fileOrDir = input.GE("fileordir");
			// A missing value becomes empty so the Equals calls below never run on null and fall
			// through to listing both kinds.
			if (fileOrDir == null)
			{
				fileOrDir = "";
			}
			if (fileOrDir.Equals("files"))
			{
				listDirs = false;
			}
			else if (fileOrDir.Equals("dirs"))
			{
				listFiles = false;
			}
			mask = input.GE("mask");
			recurse = Pmm.Q(input.GE("recurse"));
			// A '*' or '?' in the path means the wildcard is part of the path itself, so the raw
			// input is split into parent path and mask; this is allowed only when no mask other
			// than "*" was given separately.
			if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1)
			{
				if (mask == null || mask.Equals("*"))
				{
					string rawPath = input.GE("path");
					if (rawPath.EndsWith(PeU.n()))
					{
						rawPath = PHX.e(rawPath, 0, rawPath.Length - 1);
					}
					int separatorIndex = rawPath.LastIndexOf(PeU.n());
					if (separatorIndex != -1)
					{
						// The parent here goes through Gm only, not through PTr.X as the path did
						// at the start.
						path = input.Gm(PHX.e(rawPath, 0, separatorIndex));
						// The mask starts right after the separator, so a separator longer than
						// one character is skipped in full.
						mask = PHX.e(rawPath, separatorIndex + PeU.n().Length, rawPath.Length);
					}
					else
					{
						PTr.o("Can't find parent path and mask");
					}
				}
				else
				{
					PTr.o("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
			}
			try
			{
				// Listing proceeds only if DE accepts the path and DR reports "dir" for it.
				if (!fileService.DE(path, ""))
				{
					PTr.o("The source path \"" + path + "\" specified does not exist.");
				}
				else if (!fileService.DR(path, "").Equals("dir"))
				{
					PTr.o("The source path \"" + path + "\" specified is not a valid directory.");
				}
				ListEntries(path, fileService);
			}
			catch (IOException ex)
			{
				PTr.I(ex, "Unable to list directory \"" + path + "\". Error: " + PTr.B(ex) + ".");
			}
		}

		public void pz(PbT settings)
		{
		}

		/// <summary>
		/// Writes this directory's files and then its directories, each filtered by mask; with
		/// recurse it then asks for every subdirectory using "*" regardless of mask and descends
		/// into each, so a parent's entries always come before its children's.
		/// </summary>
		private void ListEntries(string directory, PPZ fileService)
		{
			if (listFiles)
			{
				WriteEntries(fileService.z(directory, mask, "file"));
			}
			if (listDirs)
			{
				WriteEntries(fileService.z(directory, mask, "dir"));
			}
			if (recurse)
			{
				PPK[] subDirectories = fileService.z(directory, "*", "dir");
				// A null result from z just ends the recursion at this level.
				if (subDirectories != null)
				{
					int i = 0;
					while (i < subDirectories.Length)
					{
						PPK subDirectory = subDirectories[i];
						ListEntries(subDirectory.a, fileService);
						i++;
					}
				}
			}
		}

		/// <summary>
		/// Writes one output record per entry; a null array writes nothing.
		/// </summary>
		private void WriteEntries(PPK[] entries)
		{
			if (entries == null)
			{
				return;
			}
			for (int i = 0; i < entries.Length; i++)
			{
				context.ii("name", entries[i].I);
				context.ii("fullname", entries[i].a);
				string extension = "";
				// Only the text from the last dot is used, for example index 10 in
				// "report.tar.gz"; a name with no dot gets an empty extension.
				int dotIndex = entries[i].I.LastIndexOf('.');
				if (dotIndex >= 0)
				{
					extension = PHX.W(entries[i].I, dotIndex);
				}
				context.ii("extension", extension);
				context.ii("ctime", entries[i].s);
				context.ii("atime", entries[i].O);
				context.ii("mtime", entries[i].X);
				context.ii("attributes", entries[i].t);
				// Only entries whose type is "file" report their size; directories and any other
				// type report "0".
				context.ii("size", entries[i].G.Equals("file") ? string.Concat(entries[i].Y) : "0");
				context.ii("isdir", entries[i].G.Equals("dir") ? "true" : "false");
				// The guid joins the a value and the J value with a hyphen.
				context.ii("rss:guid", string.Concat(entries[i].a, "-", entries[i].J));
				// Each entry ends with one ip call keyed by its a value, made after all of that
				// entry's ii values are set.
				context.ip(entries[i].a, entries[i].I + (entries[i].G.Equals("dir") ? " (directory)" : " (file)"));
			}
		}
	}
}

namespace dno150U
{
	/// <summary>
	/// Creates a directory from the "path" input and reports the path and a timestamp.
	/// </summary>
	internal class PTZ : Um
	{
		public string @is()
		{
			string text = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.scriptops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
			return text;
		}

		public void ps(PnY input)
		{
			PPZ fileService = (POD)input.Gx("file.service");
			string path;
			try
			{
				path = PTr.X(input.Gm(input.GE("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new PnT("file:MakeDir", PTr.B(ex));
			}
			string options = "";
			// Force adds "f" to the options string passed to Dl; without it the options are empty.
			bool force = Pmm.Q(input.GE("force"));
			if (force)
			{
				options += "f";
			}
			// The empty check runs on the converted path, after PTr.X.
			if (path == null || path.Equals(""))
			{
				PTr.o("Directory could not be created because invalid path was specified.");
			}
			try
			{
				fileService.Dl(path, options);
			}
			catch (IOException ex)
			{
				// IOException from Dl is reported through PTr.o with the path and error text.
				string error = PTr.B(ex);
				PTr.o("Unable to create directory to \"" + path + "\". Error: " + error + ".");
			}
			// Outputs are written after the Dl call; PTr.S is called separately for cdate and for
			// the message.
			input.ii("path", path);
			input.ii("cdate", PTr.S());
			input.ip("Directory creation.", "Directory \"" + path + "\" was created on " + PTr.S() + ".");
		}
	}
}

namespace dno150U
{
	/// <summary>
	/// Moves a file or a directory tree; the fields are filled by ps and then read by MoveFile and
	/// MoveDirectory.
	/// </summary>
	internal class PgD : Um
	{
		internal string sourcePath = null;

		internal bool isFile = false;

		internal bool force = false;

		internal PnY context = null;

		internal PPZ fileService = null;

		public string @is()
		{
			string text = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.scriptops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
			return text;
		}

		public void ps(PnY input)
		{
			context = input;
			// Reset on every call because the instance keeps its value from any earlier run.
			isFile = false;
			force = Pmm.Q(input.GE("force"));
			string source;
			string destination;
			try
			{
				source = PTr.X(input.Gm(input.GE("source")), "utf-8");
				destination = PTr.X(input.Gm(input.GE("destination")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new PnT("file:move", PTr.B(ex));
			}
			// The comparison is exact and is made on the converted strings.
			if (source.Equals(destination))
			{
				PTr.o("The source path must be different from the destination.");
			}
			PPZ service = (POD)input.Gx("file.service");
			fileService = service;
			sourcePath = source;
			try
			{
				// A source that DE accepts and DR reports as "file" takes the file branch; any
				// other existing type is treated as a directory.
				if (service.DE(sourcePath, ""))
				{
					if (service.DR(sourcePath, "").Equals("file"))
					{
						isFile = true;
					}
				}
				else
				{
					PTr.o("The source \"" + sourcePath + "\" specified in file move does not exist.");
				}
			}
			catch (IOException ex)
			{
				throw new PnT("file:move", PTr.B(ex));
			}
			if (isFile)
			{
				string destinationDirectory = destination;
				// The destination's parent is the text before its last separator; with no
				// separator the existence check is skipped and the file is moved as given.
				int separatorIndex = destinationDirectory.LastIndexOf(PeU.n());
				if (separatorIndex != -1)
				{
					destinationDirectory = PHX.e(destinationDirectory, 0, separatorIndex);
				}
				try
				{
					if (separatorIndex != -1 && !service.DE(destinationDirectory, ""))
					{
						if (force)
						{
							// With force, a missing parent is created through Dl with "f" before
							// the move.
							service.Dl(destinationDirectory, "f");
						}
						else
						{
							PTr.o("The destination directory \"" + destinationDirectory + "\" does not exist.");
						}
					}
					MoveFile(sourcePath, destination);
				}
				catch (IOException ex)
				{
					PTr.I(ex, "Unable to move file \"" + sourcePath + "\" to \"" + destination + "\". Error: " + PTr.B(ex) + ".");
				}
				// Returning here keeps the directory branch below from running for a file source.
				return;
			}
			try
			{
				// A directory source cannot be moved into an existing file, so that destination is
				// rejected.
				if (service.DR(destination, "").Equals("file") && service.DE(destination, ""))
				{
					PTr.o("The source specfied can be one or more files which cannot be moved to a single file.");
				}
				if (!service.DE(destination, ""))
				{
					if (force)
					{
						// A missing destination directory is created only with force.
						service.Dl(destination, "f");
					}
					else
					{
						PTr.o("The destination directory \"" + destination + "\" does not exist.");
					}
				}
				MoveDirectory(sourcePath, destination);
			}
			catch (Exception ex)
			{
				PTr.I(ex, "Unable to move directory \"" + sourcePath + "\" to \"" + destination + "\". Error: " + PTr.B(ex) + ".");
			}
		}

		/// <summary>
		/// Passes "f" to N when force is set, then writes one record with source and destination
		/// for each file moved.
		/// </summary>
		private void MoveFile(string source, string destination)
		{
			fileService.N(source, destination, force ? "f" : "");
			context.ii("source", source);
			context.ii("destination", destination);
			context.ip(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + PTr.S() + ".");
		}

		/// <summary>
		/// Calls Dl with "f" on the destination at every level, then walks the entries returned for
		/// "all". Subdirectories are moved recursively, and their record is written after their
		/// contents, while files go through MoveFile. Entries of any other type are skipped. DF is
		/// called on the source only after all of its entries are handled. If the separator were
		/// "/", moving "a" holding "a/b/c.txt" into "x" creates "x/b" and then moves the file to
		/// "x/b/c.txt".
		/// </summary>
		private void MoveDirectory(string source, string destination)
		{
			fileService.Dl(destination, "f");
			PPK[] entries = fileService.z(source, "*", "all");
			for (int i = 0; i < entries.Length; i++)
			{
				PPK entry = entries[i];
				string target = destination + PeU.n() + entry.I;
				if (entry.G.Equals("dir"))
				{
					MoveDirectory(entry.a, target);
					context.ii("source", entry.a);
					context.ii("destination", target);
					context.ip(entry.a, "Directory \"" + entry.a + "\" was moved to \"" + target + "\" on " + PTr.S() + ".");
				}
				else if (entry.G.Equals("file"))
				{
					MoveFile(entry.a, target);
				}
			}
			fileService.DF(source, "");
		}
	}
}

namespace dno150U
{
	/// <summary>
	/// Reads a whole file into memory and writes its decoded text as one "data" output.
	/// </summary>
	internal class PgP : Um
	{
		public string @is()
		{
			string text = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.scriptops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return text;
		}

		public void ps(PnY input)
		{
			PPj fileService = (POD)input.Gx("file.service");
			string path;
			try
			{
				path = PTr.X(input.Gm(input.GE("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new PnT("file:read", PTr.B(ex));
			}
			string fileName;
			string data = "";
			string encoding = null;
			try
			{
				fileName = fileService.tJ(path);
				// A missing encoding input defaults to "UTF-8", and the name is upper-cased before
				// use.
				encoding = (input.GE("encoding") ?? "UTF-8").ToUpper();
				Pnn stream = (Pnn)fileService.J(path, "r", false);
				int count;
				byte[] content = new byte[0];
				// Reads go into a 2046-byte buffer. The loop keeps going while Gu returns zero or
				// more and stops at a negative count. Each pass appends only the first count
				// bytes, so leftover bytes from an earlier, longer read are never added.
				byte[] buffer = new byte[2046];
				while ((count = stream.Gu(buffer)) > -1)
				{
					content = AppendBytes(content, buffer, count);
				}
				// Decoding runs once on the full byte array, so a multi-byte character split
				// across two reads still decodes as one character.
				data = PTr.j(content, encoding);
				stream.ts();
			}
			catch (IOException ex)
			{
				throw new PnT("file:read", PTr.B(ex));
			}
			input.ii("data", data);
			input.ip("File read.", "File data for " + fileName);
		}

		/// <summary>
		/// Returns a new array holding all of a followed by the first c bytes of b; each call
		/// copies everything gathered so far.
		/// </summary>
		private byte[] AppendBytes(byte[] a, byte[] b, int c)
		{
			byte[] array = new byte[a.Length + c];
			for (int i = 0; i < a.Length; i++)
			{
				array[i] = a[i];
			}
			int j = a.Length;
			int num = 0;
			while (num < c)
			{
				array[j] = b[num];
				j++;
				num++;
			}
			return array;
		}
	}
}

namespace dno150U
{
	/// <summary>
	/// Reads a file one byte at a time and writes one record per separator-terminated line,
	/// numbered from 1, plus a final record for whatever follows the last separator.
	/// </summary>
	internal class PgO : Um
	{
		public string @is()
		{
			string text = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.scriptops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
			return text;
		}

		public void ps(PnY input)
		{
			PPZ fileService = (POD)input.Gx("file.service");
			string path;
			try
			{
				path = PTr.X(input.Gm(input.GE("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new PnT("file:readLine", PTr.B(ex));
			}
			string fileName;
			string separator = "\n";
			Pnn stream = null;
			string encoding = "";
			try
			{
				fileName = fileService.tJ(path);
				stream = (Pnn)fileService.J(path, "r", false);
				// The default "\n" above is replaced by whatever GE("separator") returns.
				separator = input.GE("separator");
				encoding = (input.GE("encoding") ?? "UTF-8").ToUpper();
				int count;
				int lineNumber = 1;
				// A one-byte buffer lets the separator check run after every byte, so a line's end
				// is detected as soon as its last separator byte arrives.
				byte[] buffer = new byte[1];
				byte[] line = new byte[0];
				while ((count = stream.Gu(buffer)) != -1)
				{
					line = ConcatBytes(line, buffer);
					// FindSeparator returns where the separator starts when the accumulated line
					// ends with it, or -1 otherwise.
					int separatorIndex = FindSeparator(line, separator, encoding);
					if (separatorIndex != -1)
					{
						// TakeBytes drops the separator bytes before decoding, and the line buffer
						// is then emptied for the next line.
						input.ii("data", PTr.j(TakeBytes(line, separatorIndex), encoding));
						input.ii("line", lineNumber.ToString());
						input.ip("File read.", "File data for " + fileName);
						line = new byte[0];
						lineNumber++;
					}
				}
				stream.ts();
				// Nulling the stream after ts keeps the finally block from calling ts a second
				// time.
				stream = null;
				input.ii("data", PTr.j(line, encoding));
				input.ii("line", lineNumber.ToString());
				input.ip("File read.", "File data for " + fileName);
			}
			catch (IOException ex)
			{
				// Read errors here carry the tag "file:read", not "file:readLine".
				throw new PnT("file:read", PTr.B(ex));
			}
			finally
			{
				if (stream != null)
				{
					stream.ts();
				}
			}
		}

		/// <summary>
		/// Encodes the separator with the named encoding and compares it byte by byte from the end
		/// of both arrays. A full match returns the separator's start index. For line bytes
		/// {97,13,10} and separator bytes {13,10}, both bytes match and the result is 1. A line
		/// shorter than the separator leaves num at zero or above and returns -1. GetEncoding
		/// throws for an unknown encoding name.
		/// </summary>
		private int FindSeparator(byte[] a, string b, string encodingName)
		{
			Encoding encoding = Encoding.GetEncoding(encodingName);
			byte[] array = encoding.GetBytes(b);
			int num = -1;
			int num2 = 0;
			num = array.Length - 1;
			num2 = a.Length - 1;
			while (num >= 0 && num2 >= 0)
			{
				if (array[num] != a[num2])
				{
					return -1;
				}
				num--;
				num2--;
			}
			if (num == -1)
			{
				int result = num2 + 1;
				return result;
			}
			return -1;
		}

		/// <summary>
		/// num carries over from the first loop as the write position for the bytes of b.
		/// </summary>
		private byte[] ConcatBytes(byte[] a, byte[] b)
		{
			byte[] array = new byte[a.Length + b.Length];
			int num = 0;
			while (num < a.Length)
			{
				array[num] = a[num];
				num++;
			}
			int num2 = 0;
			while (num2 < b.Length)
			{
				array[num] = b[num2];
				num++;
				num2++;
			}
			return array;
		}

		/// <summary>
		/// Copies the first b bytes; b of 0, a separator found at the very start, gives an empty
		/// line.
		/// </summary>
		private byte[] TakeBytes(byte[] a, int b)
		{
			byte[] array = new byte[b];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = a[i];
			}
			return array;
		}
	}
}

namespace dno150U
{
	/// <summary>
	/// Writes the "data" input to a file in the chosen encoding, either truncating it or appending
	/// to it.
	/// </summary>
	internal class Pgn : Um
	{
		public string @is()
		{
			string text = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.scriptops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return text;
		}

		public void ps(PnY input)
		{
			PPj fileService = (POD)input.Gx("file.service");
			string path;
			try
			{
				path = PTr.X(input.Gm(input.GE("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new PnT("file:write", PTr.B(ex));
			}
			string fileName;
			try
			{
				fileName = fileService.tJ(path);
			}
			catch (IOException ex)
			{
				throw new PnT("file:write", PTr.B(ex));
			}
			string mode = input.GE("mode");
			if (mode == null)
			{
				mode = "truncate";
			}
			// A mode that is neither "truncate" nor "append" leaves truncate false and adds no
			// "+".
			bool truncate = false;
			if (mode.Equals("truncate"))
			{
				truncate = true;
			}
			bool append = mode.Equals("append");
			bool force = Pmm.Q(input.GE("force"));
			string data = input.GE("data");
			string name = (input.GE("encoding") ?? "UTF-8").ToUpper();
			// The options string can be "w", "w+", "wf" or "w+f", depending on the append and
			// force settings.
			string options = "w";
			if (append)
			{
				options += "+";
			}
			if (force)
			{
				options += "f";
			}
			// The file name from tJ must not be null, empty or ".".
			if (fileName == null || fileName.Equals("") || fileName.Equals("."))
			{
				PTr.o("The file name specified \"" + fileName + "\" is not a valid file name.");
			}
			try
			{
				// Encoding happens before the stream is opened, and GetEncoding throws
				// ArgumentException for an unknown name. That is not an IOException, so the
				// handler below does not catch it.
				byte[] bytes = Encoding.GetEncoding(name).GetBytes(data);
				Pnn stream = (Pnn)fileService.s(path, options, truncate);
				stream.Gh(bytes);
				stream.ts();
			}
			catch (IOException ex)
			{
				PTr.I(ex, "Unable to write data to \"" + path + "\". Error: " + PTr.B(ex) + ".");
			}
			input.ii("file", path);
			input.ii("cdate", PTr.S());
			input.ip("File write.", "File \"" + path + "\" was created on " + PTr.S() + ".");
		}
	}
}

namespace dno150U
{
	/// <summary>
	/// Static helper that fills a settings object from the "_connection" values and keeps resolved
	/// URLs across calls in static tables.
	/// </summary>
	internal class PgI
	{
		public static PeZ<string, string> K = new PeZ<string, string>();

		public static PeZ<string, string> byp = new PeZ<string, string>();

		public static PeZ<string, string> G = new PeZ<string, string>();

		/// <summary>
		/// Used only as the lock object in I.
		/// </summary>
		public static string byq = "";

		public static void P(PnY input, PbT settings)
		{
			POH languageService = (POH)input.Gx("language.service");
			PbT connection = languageService.Gb("_connection");
			Pcg.aL(settings, connection);
			bool useSandbox = false;
			// useSandbox stays false when the value is missing; otherwise it is parsed by Pcg.L
			// with false as fallback and written back as "True" or "False", the bool-to-string
			// form.
			if (!Pcg.IY(connection.Gz("usesandbox")))
			{
				useSandbox = Pcg.L(connection.Gz("usesandbox"), false);
				settings.@is("usesandbox", "" + useSandbox);
			}
			string user = connection.Gz("user");
			string accountId = connection.Gz("accountid");
			if (!Pcg.IY(user))
			{
				settings.@is("user", user);
			}
			if (!Pcg.IY(connection.Gz("password")))
			{
				settings.@is("password", connection.Gz("password"));
			}
			if (!Pcg.IY(accountId))
			{
				settings.@is("accountid", accountId);
			}
			// The metadata folder comes from its own key, then "location", then
			// "_defaultlocation"; only that last case also sets exceptiononfilewrite to "false".
			if (!Pcg.IY(connection.Gz("netsuitemetadatafolder")))
			{
				settings.@is("netsuitemetadatafolder", connection.Gz("netsuitemetadatafolder"));
			}
			else if (!Pcg.IY(connection.Gz("location")))
			{
				settings.@is("netsuitemetadatafolder", connection.Gz("location"));
			}
			else
			{
				settings.@is("netsuitemetadatafolder", connection.Gz("_defaultlocation"));
				settings.@is("exceptiononfilewrite", "false");
			}
			if (!Pcg.IY(connection.Gz("roleid")))
			{
				settings.@is("roleid", connection.Gz("roleid"));
			}
			if (!Pcg.IY(connection.Gz("version")))
			{
				string version = connection.Gz("version");
				// Dots become underscores only when the first dot is past index 0, so "5.1"
				// becomes "5_1" while ".5" is kept; a missing version gets a fixed default.
				if (version.IndexOf('.') > 0)
				{
					version = version.Replace('.', '_');
				}
				settings.@is("version", version);
			}
			else
			{
				settings.@is("version", "2013_1");
			}
			if (!Pcg.IY(connection.Gz("countwarningsaserrors")))
			{
				settings.@is("countwarningsaserrors", connection.Gz("countwarningsaserrors"));
			}
			if (!Pcg.IY(connection.Gz("")))
			{
				settings.@is("__httptestfile", connection.Gz(""));
			}
			// The input key is "Timeout" but it is stored as "timeout", with "0" when missing.
			if (!Pcg.IY(connection.Gz("Timeout")))
			{
				settings.@is("timeout", connection.Gz("Timeout"));
			}
			else
			{
				settings.@is("timeout", "0");
			}
			if (!Pcg.IY(connection.Gz("LogoutUnknownSessions")))
			{
				settings.@is("logoutunknownsessions", connection.Gz("LogoutUnknownSessions"));
			}
			if (!Pcg.IY(connection.Gz("warningAsError")))
			{
				settings.@is("warningAsError", connection.Gz("warningAsError"));
			}
			if (!Pcg.IY(connection.Gz("disableMandatoryCustomFieldValidation")))
			{
				settings.@is("disableMandatoryCustomFieldValidation", connection.Gz("disableMandatoryCustomFieldValidation"));
			}
			if (!Pcg.IY(connection.Gz("ignoreReadOnlyFields")))
			{
				settings.@is("ignoreReadOnlyFields", connection.Gz("ignoreReadOnlyFields"));
			}
			if (!Pcg.IY(connection.Gz("useaggregatepostfix")))
			{
				settings.@is("useaggregatepostfix", connection.Gz("useaggregatepostfix"));
			}
			string webServicesUrl = "";
			string restUrl = "";
			string systemUrl = "";
			// The URLs are chosen in this order: an explicit webservicehost, then a datacenter,
			// then persisted or cached values. The webservicehost branch leaves restUrl and
			// systemUrl empty.
			if (!Pcg.IY(connection.Gz("webservicehost")))
			{
				webServicesUrl = connection.Gz("webservicehost");
				if (!(webServicesUrl.ToLower().StartsWith("http://") || webServicesUrl.ToLower().StartsWith("https://")))
				{
					webServicesUrl = "https://" + webServicesUrl;
				}
				if (PHX.W(webServicesUrl, 8).IndexOf('/') > -1)
				{
					webServicesUrl = PHX.e(webServicesUrl, 0, PHX.W(webServicesUrl, 8).IndexOf('/') + 8);
				}
			}
			else if (!Pcg.IY(connection.Gz("datacenter")))
			{
				string dataCenter = connection.Gz("datacenter");
				string dataCenterPart;
				// "default" in any letter case adds no datacenter label; any other value adds
				// Pcg.IT of it and a dot. The sandbox flag adds a "sandbox." label, so the three
				// hosts differ only in their first label.
				if (dataCenter.ToLower().Equals("default"))
				{
					dataCenterPart = "";
				}
				else
				{
					dataCenterPart = Pcg.IT(dataCenter) + ".";
				}
				webServicesUrl = "https://webservices." + dataCenterPart + (useSandbox ? "sandbox." : "") + "netsuite.com";
				restUrl = "https://rest." + dataCenterPart + (useSandbox ? "sandbox." : "") + "netsuite.com";
				systemUrl = "https://system." + dataCenterPart + (useSandbox ? "sandbox." : "") + "netsuite.com";
			}
			else
			{
				if (!Pcg.IY(connection.Gz("_persist_webservicesurl")))
				{
					// Persisted URLs are reused only if their sandbox marker matches the current
					// flag, so switching sandbox on or off makes them be worked out again.
					if (useSandbox && connection.Gz("_persist_webservicesurl").IndexOf("sandbox") > 0)
					{
						webServicesUrl = connection.Gz("_persist_webservicesurl");
						restUrl = connection.Gz("_persist_resturl");
						systemUrl = connection.Gz("_persist_systemurl");
					}
					else if (!useSandbox && connection.Gz("_persist_webservicesurl").IndexOf("sandbox") == -1)
					{
						webServicesUrl = connection.Gz("_persist_webservicesurl");
						restUrl = connection.Gz("_persist_resturl");
						systemUrl = connection.Gz("_persist_systemurl");
					}
				}
				if (Pcg.IY(webServicesUrl) || Pcg.IY(restUrl) || Pcg.IY(systemUrl))
				{
					if (!K.ContainsKey(accountId + (useSandbox ? "-sandbox" : "")))
					{
						I(input, settings, accountId, useSandbox);
					}
					webServicesUrl = K.Q(accountId + (useSandbox ? "-sandbox" : ""));
					restUrl = byp.Q(accountId + (useSandbox ? "-sandbox" : ""));
					systemUrl = G.Q(accountId + (useSandbox ? "-sandbox" : ""));
				}
			}
			settings.@is("webservicesurl", webServicesUrl);
			// Writing the values back under the "_persist_" keys lets the next call on this
			// connection take the reuse path above.
			connection.@is("_persist_webservicesurl", webServicesUrl);
			settings.@is("resturl", restUrl);
			connection.@is("_persist_resturl", restUrl);
			settings.@is("systemurl", systemUrl);
			connection.@is("_persist_systemurl", systemUrl);
			if (!Pcg.IY(connection.Gz("UseManagedSecurityAPI")))
			{
				settings.@is("usemanagedsecurityapi", connection.Gz("UseManagedSecurityAPI"));
			}
		}

		/// <summary>
		/// Runs the Pgw step at most once per account key. P checks the key without the lock, and
		/// this method checks it again under Monitor so that a second thread waiting on the lock
		/// does not repeat the work.
		/// </summary>
		public static void I(PnY input, PbT settings, string accountId, bool useSandbox)
		{
			string lockObject = default(string);
			bool lockTaken = false;
			try
			{
				// lockObject keeps the exact object that was entered, so Exit releases that same
				// object; lockTaken makes Exit run only when Enter actually took the lock.
				Monitor.Enter(lockObject = byq, ref lockTaken);
				if (!K.ContainsKey(accountId + (useSandbox ? "-sandbox" : "")))
				{
					Pgw discovery = new Pgw();
					discovery.Y(input, settings);
					string webServicesUrl = discovery.X;
					string restUrl = discovery.S;
					string systemUrl = discovery.r;
					// An empty result from the Pgw step is replaced with fixed default hosts, with
					// or without the sandbox label.
					if (Pcg.IY(webServicesUrl) && !useSandbox)
					{
						webServicesUrl = "https://webservices.netsuite.com";
						restUrl = "https://rest.netsuite.com";
						systemUrl = "https://system.netsuite.com";
					}
					else if (Pcg.IY(webServicesUrl) && useSandbox)
					{
						webServicesUrl = "https://webservices.sandbox.netsuite.com";
						restUrl = "https://rest.sandbox.netsuite.com";
						systemUrl = "https://system.sandbox.netsuite.com";
					}
					K.X(accountId + (useSandbox ? "-sandbox" : ""), webServicesUrl);
					byp.X(accountId + (useSandbox ? "-sandbox" : ""), restUrl);
					G.X(accountId + (useSandbox ? "-sandbox" : ""), systemUrl);
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Reads the "connectionobject" value from the same "_connection" object that P uses.
		/// </summary>
		public static string T(PnY input)
		{
			POH languageService = (POH)input.Gx("language.service");
			PbT connection = languageService.Gb("_connection");
			string connectionObject = connection.Gz("connectionobject");
			return connectionObject;
		}
	}
}
