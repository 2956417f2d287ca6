/*
 * Four file operations, move, whole-file read, separator-based read and write, are each a dg
 * class. Each class's Ug returns descriptor markup naming its inputs and outputs, and its UU does
 * the work against the service the context holds under 'file.service'. Every UU first turns its
 * path inputs into strings through context.fJ and WFC.K with 'utf-8', and any failure there is
 * wrapped in an Ev tagged with the operation name. Results go back by setting named values with sr
 * and then calling sm, so each sm follows the values it belongs to. The move class keeps per-call
 * state in fields that its recursive helpers read.
 */
namespace ruo200u
{
	internal class WFt : dg
	{
		public string Ug()
		{
			// The markup lists force with default true and makes source and destination required;
			// UU reads exactly these names.
			string json = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
			return json;
		}

		public void UU(Fia context)
		{
			// These fields are instance state that outlives a call, so the context and
			// sourceIsFile are set again before anything else. MoveFile and MoveDirectory read the
			// context and the service from the fields, not from parameters.
			currentContext = context;
			sourceIsFile = false;
			this.force = Wnv.D(context.fo("force"));
			string source;
			string destFolder;
			try
			{
				source = WFC.K(context.fJ(context.fo("source")), "utf-8");
				destFolder = WFC.K(context.fJ(context.fo("destination")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new Ev("file:move", WFC.M(ex));
			}
			// This is an exact, case-sensitive comparison of the converted strings, so two
			// different spellings of one location are not caught here.
			if (source.Equals(destFolder))
			{
				WFC.H("The source path must be different from the destination.");
			}
			FbW iFileService = (FbY)context.fg("file.service");
			fileService = iFileService;
			this.sourcePath = source;
			try
			{
				// sourceIsFile becomes true only when sk reports the path and sP returns exactly
				// 'file'; every other sP result sends the source down the directory branch.
				if (iFileService.sk(this.sourcePath, ""))
				{
					if (iFileService.sP(this.sourcePath, "").Equals("file"))
					{
						sourceIsFile = true;
					}
				}
				else
				{
					WFC.H("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new Ev("file:move", WFC.M(ex));
			}
			// In this branch the destination names the target file itself, so its parent is found
			// by cutting at the last occurrence of the string from FCW.c().
			if (sourceIsFile)
			{
				string directory = destFolder;
				int indx = directory.LastIndexOf(FCW.c());
				if (indx != -1)
				{
					directory = FCQ.S(directory, 0, indx);
				}
				try
				{
					// The indx check skips the parent test when the destination holds no
					// separator, because directory is then the whole destination and not a parent.
					// A missing parent is passed to ss only when force is true.
					if (indx != -1 && !iFileService.sk(directory, ""))
					{
						if (!this.force)
						{
							WFC.H("The destination directory \"" + directory + "\" does not exist.");
						}
						else
						{
							iFileService.ss(directory, "f");
						}
					}
					// Only IOException is caught in this branch, and it goes to WFC.N with a
					// message naming both paths.
					MoveFile(this.sourcePath, destFolder);
				}
				catch (System.IO.IOException ex)
				{
					WFC.N(ex, "Unable to move file \"" + this.sourcePath + "\" to \"" + destFolder + "\". Error: " + WFC.M(ex) + ".");
				}
			}
			else
			{
				try
				{
					// A directory source cannot land on an existing file, so that case is singled
					// out before anything is created.
					if (iFileService.sP(destFolder, "").Equals("file") && iFileService.sk(destFolder, ""))
					{
						WFC.H("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					if (!iFileService.sk(destFolder, ""))
					{
						if (!this.force)
						{
							WFC.H("The destination directory \"" + destFolder + "\" does not exist.");
						}
						else
						{
							iFileService.ss(destFolder, "f");
						}
					}
					// MoveDirectory calls ss on the destination again, so the force check above
					// only decides whether a missing destination is allowed at all.
					MoveDirectory(this.sourcePath, destFolder);
				}
				catch (System.Exception ex)
				{
					WFC.N(ex, "Unable to move directory \"" + this.sourcePath + "\" to \"" + destFolder + "\". Error: " + WFC.M(ex) + ".");
				}
			}
		}

		/// <summary>
		/// CU gets 'f' only when force is set. The source and destination values and the sm entry
		/// come after CU, so a failing CU records nothing for that file.
		/// </summary>
		private void MoveFile(string source, string destination)
		{
			this.fileService.CU(source, destination, this.force ? "f" : "");
			this.currentContext.sr("source", source);
			this.currentContext.sr("destination", destination);
			this.currentContext.sm(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + WFC.N() + ".");
		}

		/// <summary>
		/// This walks the source tree depth first. It calls ss on the destination, then takes every
		/// entry from Cs with mask '*' and kind 'all', mapping each to destination + FCW.c() + its
		/// name q. Subdirectories recurse before their own outputs are recorded, files go through
		/// MoveFile, and entries of any other kind are skipped. sU on the source runs only after
		/// all children are handled.
		/// </summary>
		private void MoveDirectory(string source, string destination)
		{
			this.fileService.ss(destination, "f");
			FRQ[] subDocs = this.fileService.Cs(source, "*", "all");
			for (int i = 0; i < subDocs.Length; i++)
			{
				FRQ subD = subDocs[i];
				string desinationFile = destination + FCW.c() + subD.q;
				if (subD.x.Equals("dir"))
				{
					MoveDirectory(subD.A, desinationFile);
					this.currentContext.sr("source", subD.A);
					this.currentContext.sr("destination", desinationFile);
					this.currentContext.sm(subD.A, "Directory \"" + subD.A + "\" was moved to \"" + desinationFile + "\" on " + WFC.N() + ".");
				}
				else
				{
					if (subD.x.Equals("file"))
					{
						MoveFile(subD.A, desinationFile);
					}
				}
			}
			this.fileService.sU(source, "");
		}

		/// <summary>
		/// UU sets these on each call and MoveFile and MoveDirectory read them. Because they belong
		/// to the instance, two calls running at once on one WFt would share them.
		/// </summary>
		internal string sourcePath = null;
		internal bool sourceIsFile = false;
		internal bool force = false;
		internal Fia currentContext = null;
		internal FbW fileService = null;
		public WFt()
		{
		}
	}
	internal class WFg : dg
	{
		public string Ug()
		{
			string json = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return json;
		}

		/// <summary>
		/// The value stored under 'data' comes from one FRM.M call given the context, the path and
		/// an encoding name that is upper-cased and defaults to 'UTF-8'.
		/// </summary>
		public void UU(Fia context)
		{
			FbF iFileService = (FbY)context.fg("file.service");
			string fullName;
			try
			{
				fullName = WFC.K(context.fJ(context.fo("file")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new Ev("file:read", WFC.M(ex));
			}
			string fileType = "";
			try
			{
				// BJ runs before the read and its result only feeds the sm text. Only IOException
				// from either call is wrapped as an Ev tagged 'file:read'; other exceptions pass
				// through unchanged.
				fileType = iFileService.BJ(fullName);
				context.sr("data", FRM.M(context, fullName, (context.fo("encoding") ?? "UTF-8").ToUpper()));
			}
			catch (System.IO.IOException ex)
			{
				throw new Ev("file:read", WFC.M(ex));
			}
			// sm is reached only after 'data' is set, so a file gives a single entry.
			context.sm("File read.", "File data for " + fileType);
		}

		public WFg()
		{
		}
	}
	internal class WFp : dg
	{
		public string Ug()
		{
			string json = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></rsb:info>";
			return json;
		}

		/// <summary>
		/// One entry is emitted per record. Each PushLine sets 'data' and 'line' and calls sm, so
		/// the named values are overwritten for every record, and lineNo counts records starting at
		/// 1.
		/// </summary>
		public void UU(Fia context)
		{
			FbW iFileService = (FbY)context.fg("file.service");
			string fxyFileKey;
			try
			{
				fxyFileKey = WFC.K(context.fJ(context.fo("file")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new Ev("file:readLine", WFC.M(ex));
			}
			string fileType;
			Fin iFileStream = null;
			try
			{
				string separator = Xz.vE(context.fo("separator"), "\n");
				fileType = iFileService.BJ(fxyFileKey);
				// The stream is kept in iFileStream so that the finally block can reach it whether
				// or not reading fails.
				iFileStream = (Fin)iFileService.CC(fxyFileKey, "r", false);
				int lineNo = 1;
				System.IO.TextReader rd = FRM.x(iFileStream, (context.fo("encoding") ?? "UTF-8").ToUpper());
				// For any of the three line-ending separators, TextReader.ReadLine is used. It
				// splits on '\n', '\r' and '\r\n' alike, so a file with '\r\n' endings gives the
				// same lines whichever of the three was asked for.
				if (Xz.vD("\n", separator) || Xz.vD("\r", separator) || Xz.vD("\r\n", separator))
				{
					string line = null;
					while ((line = rd.ReadLine()) != null)
					{
						PushLine(context, line, lineNo, fileType);
						lineNo++;
					}
				}
				else
				{
					FdK lineData = new FdK();
					// Other separators are searched for by hand, in chunks of 4 * 1024 * 50 =
					// 204800 chars appended to lineData.
					char[] cbuf = new char[4 * 1024 * 50];
					int chars_read = 0;
					while ((chars_read = rd.Read(cbuf, 0, cbuf.Length)) > 0)
					{
						lineData.Cr(cbuf, 0, chars_read);
						int idx = 0;
						int lineDataStartIdx = 0;
						// Each match ends a record at idx. The scan then resumes separator.Length
						// chars further on, which is where the next record starts.
						while ((idx = lineData.F(separator, idx)) >= 0)
						{
							PushLine(context, FCQ.N(lineData, lineDataStartIdx, idx), lineNo, fileType);
							idx = idx + separator.Length;
							lineDataStartIdx = idx;
							lineNo++;
						}
						// Only the unconsumed tail is kept, so a separator split across two chunks
						// is found once the next chunk is appended. When nothing matched, the
						// buffer keeps growing instead.
						if (lineDataStartIdx > 0)
						{
							lineData = new FdK(FCQ.N(lineData, lineDataStartIdx));
						}
					}
					// The remainder is pushed unconditionally, so the last record goes out even
					// when the file does not end with a separator.
					PushLine(context, "" + lineData, lineNo, fileType);
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new Ev("file:read", WFC.M(ex));
			}
			finally
			{
				// dh is called on the stream whenever one was obtained. Any exception from that
				// call is discarded, so it cannot replace an error from the read.
				try
				{
					if (iFileStream != null)
					{
						iFileStream.dh();
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// fileName receives the BJ result, which the callers pass in, not necessarily the file
		/// path.
		/// </summary>
		private static void PushLine(Fia context, string data, int lineNo, string fileName)
		{
			context.sr("data", data);
			context.sr("line", "" + lineNo);
			context.sm("File read.", "File data for " + fileName);
		}

		public WFp()
		{
		}
	}
	internal class WFQ : dg
	{
		public string Ug()
		{
			string json = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return json;
		}

		public void UU(Fia context)
		{
			FbF iFileService = (FbY)context.fg("file.service");
			string path;
			try
			{
				path = WFC.K(context.fJ(context.fo("file")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new Ev("file:write", WFC.M(ex));
			}
			string fileType = "";
			try
			{
				fileType = iFileService.BJ(path);
			}
			catch (System.IO.IOException ex)
			{
				throw new Ev("file:write", WFC.M(ex));
			}
			// A missing mode means truncate. A value that is neither 'truncate' nor 'append'
			// leaves both flags false.
			string mode = context.fo("mode");
			if (mode == null)
			{
				mode = "truncate";
			}
			bool truncate = false;
			if (mode.Equals("truncate"))
			{
				truncate = true;
			}
			bool append = mode.Equals("append");
			bool force = Wnv.D(context.fo("force"));
			string data = context.fo("data");
			string encoding = (context.fo("encoding") ?? "UTF-8").ToUpper();
			// Options start as 'w' and gain '+' for append and 'f' for force; for example, append
			// with force true gives 'w+f'. truncate goes to Cw as its own argument.
			string options = "w";
			if (append)
			{
				options += "+";
			}
			if (force)
			{
				options += "f";
			}
			// The BJ result is accepted only if it is non-null, non-empty and not '.'.
			if (!(fileType != null && !fileType.Equals("") && !fileType.Equals(".")))
			{
				WFC.H("The file name specified \"" + fileType + "\" is not a valid file name.");
			}
			try
			{
				// The whole payload is encoded in memory before Cw is called. GetEncoding throws
				// ArgumentException for an unknown name, and GetBytes throws ArgumentNullException
				// for null data; neither is an IOException, so this catch does not take them.
				byte[] byteArray = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
				Fin fileOut = (Fin)iFileService.Cw(path, options, truncate);
				fileOut.fB(byteArray);
				fileOut.dh();
			}
			catch (System.IO.IOException ex)
			{
				WFC.N(ex, "Unable to write data to \"" + path + "\". Error: " + WFC.M(ex) + ".");
			}
			// Outputs are set after the Cw, fB and dh calls, and cdate comes from WFC.N(), not
			// from the file.
			context.sr("file", path);
			context.sr("cdate", WFC.N());
			context.sm("File write.", "File \"" + path + "\" was created on " + WFC.N() + ".");
		}

		public WFQ()
		{
		}
	}
}
