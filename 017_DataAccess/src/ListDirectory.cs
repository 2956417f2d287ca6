/*
 * Two file operations built on the file service taken from the request. ListDirectory converts a
 * path, optionally splits a wildcard pattern off its last segment into the mask, and runs the
 * existence and directory checks whose messages are shown. It then walks the folder, setting one
 * set of outputs per entry and calling kv after each. Its options live in instance fields that
 * Execute sets and ListEntries and PushEntries read. ReadFile reads one file in chunks into a byte
 * buffer and decodes it into a single data output.
 */
using System;
using System.Windows.Forms;
using System.Runtime;
using System.Security;
using System.IO;
using System.Net.Mail;
using System.Security.Policy;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;

namespace DataAccess
{
  using global::System.Xml;

  /// <summary>
  /// Implements IQueryResultSink only through an empty Accept; entries are written through context
  /// rather than received.
  /// </summary>
  internal class ListDirectory : IOperation, IQueryResultSink
  {
    /// <summary>
    /// fileordir "files" clears listDirs and "dirs" clears listFiles; any other value, including
    /// "all" or none, leaves both true.
    /// </summary>
    private bool listFiles = true;
    private bool listDirs = true;
    private bool recurse = false;
    /// <summary>
    /// Replaced in Execute by the mask input, or by the last path segment when the path itself
    /// holds a wildcard.
    /// </summary>
    private string mask = "*";
    /// <summary>
    /// Set at the start of Execute so that PushEntries, which takes no request parameter, can write
    /// outputs.
    /// </summary>
    private ExecutionContext context;

    public string GetDescriptor( )
    {
      string rsbScript = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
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
      + "<output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
      
      return rsbScript;
    }

    public void Execute( ExecutionContext req )
    {
      this.context = req;

      IFileService fileService = (FileServiceProvider)req.vl("file.service");

      string path;

      try
      {
        // A failure here is rethrown as a ConversionException tagged file:listDir with the text
        // from Utility.y.
        path = Utility.U( req.vt( req.vD( "path" ) ), "utf-8" );
      }
      catch( Exception e )
      {
        throw new ConversionException( "file:listDir", Utility.y( e ) );
      }

      string forfiles = req.vD( "fileordir" );

      // A fileordir input that is not given becomes empty, so the Equals calls below cannot hit
      // null.
      if( forfiles == null )
        forfiles = "";

      if( forfiles.Equals( "files" ) )
      {
        this.listDirs = false;
      }
      else if( forfiles.Equals( "dirs" ) )
      {
        this.listFiles = false;
      }

      this.mask = req.vD( "mask" );
      this.recurse = BoolConverter.U( req.vD( "recurse" ) );

      if( path.IndexOf( '*' ) != -1 || path.IndexOf( '?' ) != -1 )
      {
        if( this.mask != null && !this.mask.Equals( "*" ) )
        {
          // 'mask' is already specified by input parameter. no need to extract this from patch param.
          Utility.U( "Mask cannot be repeated both as part of the source path and as an input attribute." );
        }

        // Works on the raw path input rather than the converted path above; the folder part is
        // passed through req.vt again below.
        string inpath = req.vD( "path" );

        // A trailing separator is handled first because LastIndexOf would otherwise find that
        // final character and leave nothing after it for the mask.
        if( inpath.EndsWith( PathSeparatorProvider.g(  ) ) )
        {
          inpath = StringHelper.K( inpath, 0, inpath.Length - 1 );
        }

        int pos = inpath.LastIndexOf( PathSeparatorProvider.g(  ) );

        if( pos != -1 )
        {
          path = req.vt( StringHelper.K( inpath, 0, pos ) );
          this.mask = StringHelper.h( inpath, pos + 1 );
        }
        else
        {
          Utility.U( "Can't find parent path and mask" );
        }
      }

      try
      {
        if( !fileService.Qn( path, "" ) )
        {
          Utility.U( "The source path \"" + path + "\" specified does not exist." );
        }
        else if( !fileService.QO( path, "" ).Equals( "dir" ) )
        {
          Utility.U( "The source path \"" + path + "\" specified is not a valid directory." );
        }

        // Only IOException is caught here; it is passed with a message naming the path to
        // Utility.y.
        this.ListEntries( path, fileService );
      }
      catch( IOException e )
      {
        Utility.y( e, @"Unable to list directory """ + path + @""". Error: " + Utility.y( e ) + @"." );
      }
    }

    /// <summary>
    /// Required by IQueryResultSink; the body is empty.
    /// </summary>
    public void Accept( ColumnDefinition inroot )
    {
    }

    /// <summary>
    /// For each folder, files are pushed before directories, then each subdirectory is visited
    /// depth-first.
    /// </summary>
    private void ListEntries( string path, IFileService fileService)
    {
      if( this.listFiles == true )
      {
        this.PushEntries( fileService.HF( path, this.mask, "file" ) );
      }

      if( this.listDirs == true )
      {
        this.PushEntries( fileService.HF( path, this.mask, "dir" ) );
      }

      if( this.recurse == true )
      {
        // The recursion list uses "*" instead of this.mask; a null result is skipped.
        FileEntry[] dirs = fileService.HF( path, "*", "dir" );

        if( dirs != null )
        {
          for( int i = 0; i < dirs.Length; i++ )
          {
            FileEntry entry = dirs[i];
            this.ListEntries( entry.c, fileService );
          }
        }
      }
    }

    /// <summary>
    /// Null arrays are ignored; for each entry the outputs are set and then context.kv is called
    /// once.
    /// </summary>
    private void PushEntries( FileEntry[] entries )
    {
      if( entries != null )
      {
        for( int i = 0; i < entries.Length; i++ )
        {
          this.context.kP( "name", entries[i].W );
          this.context.kP( "fullname", entries[i].c );

          string extn = "";
          // The extension is taken from the last dot in the name; a name with no dot, such as
          // Makefile, gets an empty extension.
          int pos = entries[i].W.LastIndexOf('.');

          if( pos >= 0 )
          {
            extn = StringHelper.h( entries[i].W, pos );
          }

          this.context.kP( "extension", extn );
          this.context.kP( "ctime", entries[i].F );
          this.context.kP( "atime", entries[i].g );
          this.context.kP( "mtime", entries[i].d );
          this.context.kP( "attributes", entries[i].t );
          // Size is reported only for entries whose P is "file"; directories and any other kind
          // report "0".
          this.context.kP( "size", ( entries[i].P.Equals( "file" ) ) ? ( "" + entries[i].p ) : "0" );
          this.context.kP( "isdir", ( entries[i].P.Equals( "dir" ) ) ? "true" : "false" );

          // The guid joins the full name and the azt field with a hyphen.
          this.context.kP( "rss:guid", entries[i].c + "-" + entries[i].azt );

          // The title passed to kv adds " (directory)" or " (file)"; any P other than "dir" is
          // labelled as a file.
          this.context.kv( entries[i].c, entries[i].W + (entries[i].P.Equals("dir") ? " (directory)" : " (file)") );
        }
      }
    }
  }

  /// <summary>
  /// Reads the whole file into memory before decoding, so the data output is one string.
  /// </summary>
  internal class ReadFile : IOperation
  {
    public string GetDescriptor( )
    {
      String rsbScript = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
      + "<input name=file desc='The name of the file to read.' required=true/>"
      + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
      + "<output name=data desc='The file data.'/></rsb:info>";

      return rsbScript;
    }

    public void Execute( ExecutionContext req )
    {
      IFileSession fileService = (FileServiceProvider)req.vl( "file.service" );

      string relFile;

      try
      {
        // Conversion failures are rethrown as a ConversionException tagged file:read.
        relFile = Utility.U( req.vt(req.vD( "file" )), "utf-8" );
      }
      catch( Exception e )
      {
        throw new ConversionException( "file:read", Utility.y( e ) );
      }

      string file;
      string data = "";
      string encoding = null;

      try
      {
        file = fileService.vH( relFile );

        // The encoding defaults to UTF-8 and is upper-cased, e.g. utf-16 becomes UTF-16, before
        // decoding.
        encoding = (req.vD("encoding") ?? "UTF-8").ToUpper();

        IFileStream reader = (IFileStream) fileService.Hv( relFile, "r", false );
        int len;

        byte[] fdata = new byte[ 0 ];
        // Bytes arrive in chunks of up to 2046; the count len from each read decides how many
        // bytes AppendBytes copies, so a short final chunk adds only the bytes it holds.
        byte[] chunk = new byte[2046];

        while( ( len = reader.vY(chunk) ) > -1 )
        {
          fdata = AppendBytes( fdata, chunk, len );
        }

        data = Utility.o(fdata, encoding);

        reader.vH(  );
      }
      catch( IOException e )
      {
        throw new ConversionException("file:read", Utility.y( e ));
      }

      // Set only after the file has been read and decoded without an IOException.
      req.kP( "data", data );

      req.kv(@"File read.", @"File data for " + file);
    }

    /// <summary>
    /// Returns a new array of b1.Length + blen bytes: b1 first, then the first blen bytes of b2,
    /// e.g. lengths 3 and 2 give 5. Every call copies the whole buffer again.
    /// </summary>
    private byte[] AppendBytes( byte[] b1, byte[] b2, int blen )
    {
      byte[] b3 = new byte[b1.Length + blen];

      for( int i = 0; i < b1.Length; i++ )
        b3[i] = b1[i];

      int j = b1.Length;

      for( int k = 0; k < blen; k++, j++ )
        b3[j] = b2[k];

      return b3;
    }
  }
}
