/*
 * Lists directory entries for a web-service call and publishes one set of output values plus an
 * audit record per entry. Execute reads the path, the file/dir filter, the mask and the recursion
 * flag into the instance fields. It may split a wildcard path into a parent directory and a mask,
 * and it checks that the directory exists before calling DoSearch. DoSearch lists matching entries
 * through the file service and hands each array to DoFiles, which writes values into the context
 * stored by Execute; with recursion on, DoSearch descends into every subdirectory.
 */
using System;
using System.IO;

using mirorelCopyright;

using SupportClasses;

namespace rsFacebookService
{
	internal class ListDirsSvc : SvcBase, ISvc
	{
		/// <summary>
		/// Cleared when fileordir is "files"; while it is true, DoSearch lists plain files at each
		/// level.
		/// </summary>
		private bool doFiles = true;
		/// <summary>
		/// Cleared when fileordir is "dirs"; while it is true, DoSearch lists directories at each
		/// level.
		/// </summary>
		private bool doDirs = true;
		private bool subDir = false;
		/// <summary>
		/// Used by every listing except the recursion listing, which always uses "*".
		/// </summary>
		private string mask = "*";
		/// <summary>
		/// Kept so DoFiles, which takes no context parameter, can set output values; Execute must
		/// assign it before DoSearch runs.
		/// </summary>
		private WebServiceContext context;

		public string GetInfo()
		{
			string sInfo = "<mirorel:info desc='Lists the files and directories in the specified path.'>"
						 + "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>"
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
						 + "</mirorel:info>";

			return sInfo;
		}

		public void Execute( WebServiceContext context )
		{
			this.context = context;
			rsFile.FileInterfaceWriteable	file = (rsFile.FileInterfaceWriteable)context.GetService( "file.service" );

			string path;
			try
			{
				path = Utilities.GetOutputText( context.GetSourceValue( context.GetValue( "path" ) ), "utf-8" );
			}
			catch ( Exception e )
			{
				throw new WebServiceException("file:listDir", Utilities.ErrMsg( e ) );
			}

			// The comparison is exact and case-sensitive, so null, "all" or any other value keeps
			// both flags set and lists files and directories.
			string sFileOrDir = context.GetValue( "fileordir" );
			if ( sFileOrDir == null )
				sFileOrDir = "";
			if ( sFileOrDir.Equals( "files" ) )
				doDirs = false;
			else if ( sFileOrDir.Equals( "dirs" ) )
				doFiles = false;

			mask = context.GetValue( "mask" );
			subDir = PreProcessor.IsTrueOrYes( context.GetValue( "recurse" ) );

			/*
				if we didnt get a mask thru property we get the last part of the directory
			*/
			if ( path.IndexOf( '*' ) != -1 || path.IndexOf( '?' ) != -1)
			{
				if ( mask == null || mask.Equals( "*" ) )
				{
					string 	orgPath	= context.GetValue( "path" );
					if ( orgPath.EndsWith( PathUtils.GetSeparator() ) )
						orgPath		= orgPath.Substring( 0, orgPath.Length - 1 );
					int		found	= orgPath.LastIndexOf( PathUtils.GetSeparator());

					if ( found != -1 )
					{
						path		= context.GetSourceValue( orgPath.Substring( 0, found ));
						mask		= orgPath.Substring ( found + 1 );
					}
					else
						Utilities.ThrowException( "Can't find parent path and mask" );
				}
				else
					Utilities.ThrowException( "Mask cannot be repeated both as part of the source path and as an input attribute." );
			}

			try
			{
				// The path must exist and report the attribute "dir"; a plain file is rejected
				// before any listing happens.
				if ( !file.Exists( path, "" ) )
					Utilities.ThrowException( "The source path \"" + path + "\" specified does not exist." );
				else if ( !file.GetAttributes( path, "" ).Equals( "dir" ) )
					Utilities.ThrowException( "The source path \"" + path + "\" specified is not a valid directory.");

				DoSearch( path, file );
			}
			catch ( IOException ioEx )
			{
				Utilities.ThrowException( ioEx, "Unable to list directory \"" + path + "\". Error: " + Utilities.ErrMsg( ioEx ) + "." );
			}
		}

		public void Close( DataAdapter props )
		{
		}

		private void DoSearch( string sourcepath, rsFile.FileInterfaceWriteable file )
		{
			rsFile.FileInfo[]	files;

			// Files come before directories at each level, and both come before any subdirectory's
			// entries, giving a pre-order walk.
			if ( doFiles )
				DoFiles( file.List( sourcepath, mask, "file" ) );

			if ( doDirs )
				DoFiles( file.List( sourcepath, mask, "dir" ) );

			if ( subDir )
			{
				// Recursion lists with "*" rather than the mask, so a mask like "*.txt" still
				// searches every subdirectory; a null listing means there are no subdirectories.
				files = file.List( sourcepath, "*", "dir" );
				if ( files != null )
					for ( int x = 0; x < files.Length; x++ )
						DoSearch( files[ x ].FullName, file );
			}
		}

		private void DoFiles( rsFile.FileInfo[] files )
		{
			if ( files == null )
				return;

			for ( int x = 0; x < files.Length; x++ )
			{
				context.SetValue( "name", files[ x ].Name );
				context.SetValue( "fullname", files[ x ].FullName );
				string ext = "";
				// The extension runs from the last dot and keeps the dot: "a.tar.gz" gives ".gz",
				// "README" gives "", and ".profile" gives ".profile".
				int tmp = files[ x ].Name.LastIndexOf('.');
				if (tmp >= 0)
				{
					ext = files[ x ].Name.Substring(tmp);
				}
				context.SetValue( "extension", ext );
				context.SetValue( "ctime", files[ x ].CreationTime );
				context.SetValue( "atime", files[ x ].LastAccessTime );
				context.SetValue( "mtime", files[ x ].LastWriteTime );
				context.SetValue( "attributes", files[ x ].Attributes );
				// Directories always report size "0"; only entries typed "file" report their byte
				// count.
				context.SetValue( "size", files[ x ].Type.Equals( "file" ) ? files[ x ].Size + "" : "0" );
				context.SetValue( "isdir", files[ x ].Type.Equals( "dir" ) ? "true" : "false" );
				// The guid joins the full path and the entry's VolumeGUID with a hyphen, so the
				// same path on different volumes gets different values.
				context.SetValue( "rss:guid", files[ x ].FullName + "-" + files[ x ].VolumeGUID );

				// Create a record of this occurance
				context.AddAudit(files[ x ].FullName, files[ x ].Name + (files[ x ].Type.Equals( "dir" ) ? " (directory)" : " (file)") );
			}
		}
	}
}
