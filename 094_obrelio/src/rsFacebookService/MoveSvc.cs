/*
 * Moves a file or a directory tree through the file service. Execute reads force, source and
 * destination and rejects identical paths. It stores the context, file service, force and source
 * in fields for the helpers, then uses the source's attributes to choose the single-file branch or
 * the directory branch. A single file goes through FileSingleMove once its destination's parent
 * exists. A directory goes through MoreMoves, which rebuilds the tree under the destination, moves
 * files one at a time and deletes each emptied source directory.
 */
using System;
using System.IO;

using mirorelCopyright;
using SupportClasses;

namespace rsFacebookService
{
	internal class MoveSvc : SvcBase
	{
		public string GetInfo()
		{
			string sInfo = "<mirorel:info desc='Moves a file or directory to the path specified.'>" 
				+ "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
				+ "<input name=source desc='The source path to be moved.' required=true/>"
				+ "<input name=destination desc='The destination to be moved to.' required=true/>"
				+ "<output name=source desc='The full path of the source file.'/>"
				+ "<output name=destination desc='The full path of the destination file.'/>"
				+ "</mirorel:info>";

			return sInfo;
		}

		public void Execute( WebServiceContext context )
		{
			this.context = context;
			// Reset on every call so that a previous file move cannot steer this call into the
			// single-file branch.
			isFile = false;
			force = PreProcessor.IsTrueOrYes( context.GetValue( "force" ) );

			// Get input parameters to this service
			string sourcePath, destPath;
			try
			{
				sourcePath = Utilities.GetOutputText( context.GetSourceValue( context.GetValue( "source" ) ), "utf-8" );
				destPath = Utilities.GetOutputText( context.GetSourceValue( context.GetValue( "destination" ) ), "utf-8" );
			}
			catch ( Exception e )
			{
				throw new WebServiceException("file:move", Utilities.ErrMsg( e ) );
			}

			// Only exact string equality is caught here.
			if ( sourcePath.Equals( destPath ) )
			{
				Utilities.ThrowException( "The source path must be different from the destination." );
			}

			rsFile.FileInterfaceWriteable file = (rsFile.FileInterfaceWriteable)context.GetService( "file.service" );
			this.file = file;
			this.sourcePath = sourcePath;

			try
			{
				if ( file.Exists( this.sourcePath, "" ) )
				{
					if ( file.GetAttributes( this.sourcePath, "" ).Equals( "file" ) )
						isFile = true;
				}
				else
					Utilities.ThrowException( "The source \"" + this.sourcePath + "\" specified in file move does not exist." );
			}
			catch ( IOException ioEx )
			{
				throw new WebServiceException("file:move", Utilities.ErrMsg( ioEx ) );
			}

			if ( isFile )
			{
				string dest = destPath;
				// The parent directory is everything before the last separator: "out/x/a.txt"
				// gives "out/x". A destination with no separator skips the directory check.
				int more = dest.LastIndexOf( PathUtils.GetSeparator() );
				if ( more != -1 )
				{
					dest = dest.Substring( 0, more );
				}

				try
				{
					if ( more != -1 && !file.Exists( dest, "" ) )
					{
						if ( force )
							file.MakeDir( dest, "f" );
						else
							Utilities.ThrowException( "The destination directory \"" + dest + "\" does not exist." );
					}
					FileSingleMove( this.sourcePath, destPath );
				}
				catch ( IOException ioEx )
				{
					Utilities.ThrowException( ioEx, "Unable to move file \"" + this.sourcePath + "\" to \"" + destPath + "\". Error: " + Utilities.ErrMsg( ioEx ) + "." );
				}
			}
			else
			{
				try
				{
					// A destination that is an existing file cannot receive a directory's
					// contents.
					if ( file.GetAttributes( destPath, "" ).Equals( "file" ) && file.Exists( destPath, "" ) )
					{
						Utilities.ThrowException( "The source specfied can be one or more files which cannot be moved to a single file." );
					}

					if ( !file.Exists( destPath, "" ) )
					{
						if ( force )
							file.MakeDir( destPath, "f" );
						else
						Utilities.ThrowException( "The destination directory \"" + destPath + "\" does not exist." );
					}
					
					MoreMoves( this.sourcePath, destPath );
				}
				catch ( Exception e )
				{
					Utilities.ThrowException( e, "Unable to move directory \"" + this.sourcePath + "\" to \"" + destPath + "\". Error: " + Utilities.ErrMsg( e ) + "." );
				}
			}
		}

		/// <summary>
		/// Shared state set by Execute; FileSingleMove and MoreMoves read file, force and context
		/// from these fields, so they can only run after Execute has assigned them.
		/// </summary>
		internal string sourcePath 	= null;
		internal bool isFile		= false;
		internal bool force			= false;
		internal WebServiceContext context	= null;
		internal rsFile.FileInterfaceWriteable file	= null;

		/// <summary>
		/// Moves one file, passing "f" when force is set, then reports source and destination and
		/// adds an audit record; MoreMoves calls it for every file in the tree.
		/// </summary>
		private void FileSingleMove( string sourcepath, string destination )
		{
			// Call the service
			file.Move( sourcepath, destination, force ? "f" : "" );

			// Return some output parameters
			context.SetValue( "source", sourcepath );
			context.SetValue( "destination", destination );

			// Create a record of this occurance
			context.AddAudit( sourcepath, "File \"" + sourcepath + "\" was moved to \"" + destination + "\" on " + Utilities.GetDate() + "." );
		}

		private void MoreMoves( string sourcepath, string destination )
		{
			// The destination directory is created with "f" at every level of the recursion, even
			// when Execute has already created it.
			file.MakeDir( destination, "f" );
			rsFile.FileInfo[]	files = (file.List( sourcepath, "*", "all" ));
			for ( int x = 0; x < files.Length; x++ )
			{
				string dest = destination + PathUtils.GetSeparator() + files[ x ].Name;
				// Entries typed neither "dir" nor "file" are skipped and left in place.
				if ( files[ x ].Type.Equals( "dir" ) )
				{
					// A subdirectory is moved fully before its own outputs and audit are written,
					// so a directory's record follows the records of its contents.
					MoreMoves( files[ x ].FullName, dest );
					// Return some output parameters
					context.SetValue( "source", files[ x ].FullName );
					context.SetValue( "destination", dest );

					// Create a record of this occurance
					context.AddAudit( files[ x ].FullName, "Directory \"" + files[ x ].FullName + "\" was moved to \"" + dest + "\" on " + Utilities.GetDate() + "." );
				}
				else if ( files[ x ].Type.Equals( "file" ) )
					FileSingleMove( files[ x ].FullName, dest );
			}
			// The source directory is deleted only after every listed entry has been moved.
			file.Delete( sourcepath, "" );
		}
	}
}
