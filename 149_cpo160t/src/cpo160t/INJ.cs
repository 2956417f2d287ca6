/*
 * Lists the entries of a directory, emitting one result row per entry, with optional filtering by
 * mask and by type and optional recursion. ExecuteWithLogging turns the inputs into the fields
 * listFiles, listDirs, recurse and mask; a wildcard in the path itself is split off and becomes
 * the mask. ParsePath lists files, then directories, at each level and recurses when asked.
 * ListEntries turns each entry into output parameters and one SendResults call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace cpo160t
{
	class INJ : IExecuteWithLogging, IBasicService
	{
		public string GetSchemaXML()
		{
			string schema = "<rsb:info desc='Lists the files and directories in the specified path.'>"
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

			return schema;
		}

		/// <summary>
		/// These two flags start true and are only ever cleared in this class.
		/// </summary>
		private bool listFiles = true;
		private bool listDirs = true;
		private bool recurse = false;
		private string mask = "*";
		private IRSBResult result;

		public void ExecuteWithLogging(IRSBResult argResult)
		{
			result = argResult;
			
			IBasicFileService newFileService = (BasicFileService)argResult.GetService("file.service");

			string parentPath;

			try
			{
				parentPath = RSBUtils.DecodeValue(argResult.MapPath(argResult.GetInputParam("path")), "utf-8");
			}
			catch (System.Exception e)
			{
				throw new RSBException("file:listDir", RSBUtils.GetErrMsg(e));
			}
				
			string fileOrDir = argResult.GetInputParam("fileordir");
			if (fileOrDir == null)
				fileOrDir = "";

			// Any other value, including "all", empty or absent, keeps both kinds.
			if (fileOrDir.Equals ("files"))
				listDirs = false;
			else if (fileOrDir.Equals("dirs"))
				listFiles = false;

			mask = argResult.GetInputParam("mask");
			recurse = ConvertUtils.ToBoolean(argResult.GetInputParam("recurse"));

		    if( (parentPath.IndexOf('*') != -1 || parentPath.IndexOf('?') != -1) )
		    {
		    	if( mask != null && !mask.Equals("*") )
		    	{
		    		// Throw error.
		    		RSBUtils.ThrowException("Mask cannot be repeated both as part of the source path and as an input attribute.");
		    	}
		    	else
		    	{
		    		string path = argResult.GetInputParam("path");

				    if (path.EndsWith(FSUtils.GetPathSeparator()))
				      path = path.Substring(0, path.Length - 1 );

				    int lastSepIndex = path.LastIndexOf(FSUtils.GetPathSeparator());
				    if (lastSepIndex != -1)
				    {
				      parentPath = argResult.MapPath(path.Substring(0,lastSepIndex));
				      mask = path.Substring(lastSepIndex + 1);
				    }
				    else
				      RSBUtils.ThrowException("Can't find parent path and mask");
		    	}		    	
		    }


			try
			{
				// The parent must exist and be of type "dir" before any listing starts.
				if (!newFileService.Exists(parentPath, ""))
					RSBUtils.ThrowException("The source path \"" + parentPath + "\" specified does not exist.");
				else if (!newFileService.GetFileType(parentPath, "").Equals("dir"))
					RSBUtils.ThrowException("The source path \"" + parentPath + "\" specified is not a valid directory.");

				ParsePath(parentPath, newFileService);
			}
			catch (System.IO.IOException e)
			{

				RSBUtils.ThrowException(e, "Unable to list directory \"" + parentPath + "\". Error: " + RSBUtils.GetErrMsg(e) + ".");
			}
		}
		public void OnComplete(ParserNode argNode)
		{
		}

		/// <summary>
		/// Files come before directories at each level. Recursion lists children with "*", so
		/// subdirectories are descended into even when their names do not match the mask. The
		/// output is depth first, one level's entries before its children's.
		/// </summary>
		private void ParsePath(String dir, IBasicFileService newFileService)
		{
			IBasicFS[] entries;

			if (listFiles)
				ListEntries(newFileService.ListFiles(dir, mask, "file"));

			if (listDirs)
				ListEntries(newFileService.ListFiles(dir, mask, "dir"));

			if (recurse)
			{
				entries = newFileService.ListFiles(dir, "*", "dir");

				if (entries != null)
				{
					for (int i = 0; i < entries.Length; i++)
					{
						IBasicFS entry = (IBasicFS)entries[i];

						ParsePath(entry.Name, newFileService);
					}
				}
			}

		}

		void ListEntries(IBasicFS[] entries)
		{
			// A null listing produces no rows.
			if (entries == null)
				return;

			for (int i = 0; i < entries.Length; i++)
			{
				result.SetOutputParam("name", entries[i].FName);
				result.SetOutputParam("fullname", entries[i].Name);

				string extStr = "";
				int pIndex = entries[i].FName.LastIndexOf('.');

				// The extension starts at the last "." in FName and is empty when the name has no
				// dot.
				if (pIndex >= 0)
					extStr = StringUtils.Substring(entries[i].FName, pIndex);

				result.SetOutputParam("extension", extStr);
				result.SetOutputParam("ctime", entries[i].Cdate);
				result.SetOutputParam("atime", entries[i].Adate);
				result.SetOutputParam("mtime", entries[i].Mdate);
				result.SetOutputParam("attributes", entries[i].Attributes);
				// Size is reported only for entries of type "file"; every other entry reports "0".
				result.SetOutputParam("size", (entries[i].Ftype).Equals("file") ? "" + entries[i].Fsize : "0");

				result.SetOutputParam("isdir", entries[i].Ftype.Equals("dir") ? "true" : "false");

				// The guid joins the full path with the entry's Hash, separated by "-".
				result.SetOutputParam("rss:guid", entries[i].Name + "-" + entries[i].Hash);

				result.SendResults((entries[i].Name), (entries[i].FName + (entries[i].Ftype.Equals("dir") ? " (directory)" : " (file)")));
			}
		}
	}
}
