/*
 * Moves a file or the contents of a directory to a destination through the file service. Execute
 * converts both paths, refuses identical ones and uses QO to decide whether the source is a file.
 * It stores the request, service, source and force flag in fields that MoveSingleFile and
 * MoveDirectoryContents read, so those helpers only work after Execute has set them. A file goes
 * straight to MoveSingleFile once its destination parent folder is checked. A directory is moved
 * entry by entry, recursively, and the source folder is passed to QJ after its entries.
 */
using System;
using System.Windows.Forms;
using System.Data.Common;
using System.IO;
using System.Xml.Serialization;
using System.Security;
using System.Runtime;

namespace DataAccess
{
  using global::System.Net.Mail;

  internal class MoveFile : IOperation
  {
    /// <summary>
    /// Shared state set by Execute for the helpers; SourceIsFile is reset to false on every call
    /// before the type check.
    /// </summary>
    internal string SourcePath = null;
    internal bool SourceIsFile = false;
    /// <summary>
    /// Taken from the force input; it controls creating an absent destination folder and the "f"
    /// option passed when moving single files.
    /// </summary>
    internal bool CreateMissingDirs = false;
    internal ExecutionContext Context = null;
    internal IFileService FileService = null;

    public string GetDescriptor( )
    {
      String rsbScript = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
      + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
      + "<input name=source desc='The source path to be moved.' required=true/>"
      + "<input name=destination desc='The destination to be moved to.' required=true/>"
      + "<output name=source desc='The full path of the source file.'/>"
      + "<output name=destination desc='The full path of the destination file.'/></rsb:info>";

      return rsbScript;
    }

    public void Execute( ExecutionContext req )
    {
      this.Context = req;
      this.SourceIsFile = false;
      this.CreateMissingDirs = BoolConverter.U( req.vD("force") );

      string source, destination;

      try
      {
        source = Utility.U( req.vt(req.vD( "source" )), "utf-8" );
        destination = Utility.U( req.vt(req.vD( "destination" )), "utf-8" );
      }
      catch( Exception e )
      {
        throw new ConversionException( "file:move", Utility.y( e ) );
      }

      // Compared as exact, case-sensitive strings after conversion, so paths that differ only in
      // case or spelling are not caught here.
      if( source.Equals( destination ) )
      {
        Utility.U( @"The source path must be different from the destination." );
      }

      IFileService fileService = (FileServiceProvider) req.vl( "file.service" );
      this.FileService = fileService;
      this.SourcePath = source;

      try
      {
        // A source that exists but whose QO result is anything other than "file" is handled as a
        // directory.
        if( fileService.Qn( this.SourcePath, "" ) )
        {
          if( fileService.QO( this.SourcePath, "" ).Equals( "file" ) )
          {
            this.SourceIsFile = true;
          }
        }
        else
        {
          Utility.U( "The source \"" + this.SourcePath + @""" specified in file move does not exist." );
        }
      }
      catch( IOException e )
      {
        throw new ConversionException("file:move", Utility.y( e ));
      }

      if( this.SourceIsFile == true )
      {
        // Need to ensure parent directory exists.

        string pp = destination;
        // The parent folder is everything before the last separator, e.g. out/sub/a.txt gives
        // out/sub.
        int mp = pp.LastIndexOf( PathSeparatorProvider.g(  ) );

        // With no separator in the destination there is no parent directory to check or
        // create.
        if( mp != -1 )
        {
          pp = StringHelper.K( pp, 0, mp );
        }

        try
        {
          if( mp != -1 && !fileService.Qn( pp, "" ) )
          {
            if( this.CreateMissingDirs )
            {
              // An absent parent is created only when force is true; otherwise the error is
              // raised.
              fileService.QY( pp, "f" );
            }
            else
            {
              Utility.U( @"The destination directory """ + pp + @""" does not exist." );
            }
          }

          this.MoveSingleFile( this.SourcePath, destination );
        }
        catch( IOException e )
        {
          Utility.y( e, @"Unable to move file """ + this.SourcePath + @""" to """ + destination + @""". Error: " + Utility.y( e ) + @"." );
        }
      }
      else
      {
        // Directory.

        try
        {
          // A destination that is an existing file is rejected, because a directory's entries
          // cannot all go to one file.
          if( fileService.QO( destination, "" ).Equals( "file" ) && fileService.Qn( destination, "" ) )
          {
            Utility.U(@"The source specfied can be one or more files which cannot be moved to a single file.");
          }

          // An absent destination folder is created only when force is true.
          if( !fileService.Qn( destination, "" ) )
          {
            if( this.CreateMissingDirs )
            {
              fileService.QY( destination, "f" );
            }
            else
            {
              Utility.U("The destination directory \"" + destination + "\" does not exist.");
            }
          }

          this.MoveDirectoryContents( this.SourcePath, destination );
        }
        catch( Exception e )
        {
          // Unlike the file branch, any exception is caught here, not only IOException.
          Utility.y( e, @"Unable to move directory """ + this.SourcePath + @""" to """ + destination + @""". Error: " + Utility.y( e ) + @"." );
        }
      }
    }

    /// <summary>
    /// Moves one file, passing "f" when force is set, then sets the source and destination outputs
    /// and calls kv, so each moved file produces its own output set.
    /// </summary>
    private void MoveSingleFile( string source, string destination )
    {
      this.FileService.HX( source, destination, ( this.CreateMissingDirs ? "f" : "" ) );

      this.Context.kP( "source", source );
      this.Context.kP( "destination", destination );

      this.Context.kv(source, @"File """ + source + @""" was moved to """ + destination + @""" on " + Utility.f(  ) + @".");
    }

    /// <summary>
    /// Ensures the destination with "f" regardless of force, then handles each entry of the source.
    /// A file moves to destination plus separator plus its name W, and a subdirectory recurses with
    /// that same path, e.g. entry x.txt under a moved to b gives b, the separator, then x.txt.
    /// Outputs for a subdirectory are set after its own contents are moved, and entries whose P is
    /// neither value are left in place.
    /// </summary>
    private void MoveDirectoryContents( string source, string destination )
    {
      this.FileService.QY( destination, "f" );

      FileEntry[] entries = this.FileService.HF( source, "*", "all" );

      for( int i = 0; i < entries.Length; i++ )
      {
        FileEntry sfile = entries[i];
        string tofile = destination + PathSeparatorProvider.g(  ) + sfile.W;

        if( sfile.P.Equals( "dir" ) )
        {
          this.MoveDirectoryContents( sfile.c, tofile );

          this.Context.kP( "source", sfile.c );
          this.Context.kP( "destination", tofile );

          this.Context.kv(sfile.c, @"Directory """ + sfile.c + @""" was moved to """ + tofile + @""" on " + Utility.f(  ) + @".");
        }
        else if( sfile.P.Equals( "file" ) )
        {
          this.MoveSingleFile( sfile.c, tofile );
        }
      }

      // Runs after all entries are handled, on the source folder itself.
      this.FileService.QJ( source, "" );
    }
  }
}
