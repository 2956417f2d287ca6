/*
 * Creates one directory through the file service: the path input is converted with req.vt and
 * Utility.U, QY receives option "f" when force is true, and the path and cdate outputs are set
 * before req.kv is called with a message.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.IO;
using System.Web;
using System.Management;
using System.Data.OleDb;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DataAccess
{
  using global::System.Xml;

  internal class MakeDirectory : IOperation
  {
    public string GetDescriptor( )
    {
      String rsbScript = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
      + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
      + "<input name=path desc='The path of the directory to be created.' required=true/>"
      + "<output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";

      return rsbScript;
    }

    public void Execute( ExecutionContext req )
    {
      IFileService fileService = (FileServiceProvider) req.vl( "file.service" );

      string path;

      try
      {
        path = Utility.U( req.vt( req.vD( "path" ) ), "utf-8" );
      }
      catch( Exception e )
      {
        throw new ConversionException( "file:MakeDir", Utility.y( e ) );
      }

      // Options stay empty unless force is true, which adds "f", the same flag MoveFile passes to
      // QY when creating folders.
      String options = "";
      bool force = BoolConverter.U( req.vD("force") );

      if( force == true )
      {
        options += "f";
      }

      // The empty check runs on the converted path, after conversion has already succeeded.
      if( path == null || path.Equals( "" ) )
      {
        Utility.U(@"Directory could not be created because invalid path was specified.");
      }

      try
      {
        // An IOException is turned into a message naming the path and the error text from
        // Utility.y.
        fileService.QY( path, options );
      }
      catch( IOException e )
      {
        string error = Utility.y( e );

        Utility.U( @"Unable to create directory to """ + path + @""". Error: " + error + @"." );
      }

      req.kP( "path", path );
      req.kP( "cdate", Utility.f(  ) );

      req.kv(@"Directory creation.", @"Directory """ + path + @""" was created on " + Utility.f(  ) + @".");
    }
  }
}
