/*
 * Writes the data input to a file through the file service after encoding it with the requested
 * encoding. The mode and force inputs build the option string for HC: w always, + for append and f
 * for force, with truncate passed separately. The outputs report the converted relative name, not
 * the path from vH.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Runtime;

namespace DataAccess
{
  internal class WriteFile : IOperation
  {
    public string GetDescriptor( )
    {
      String rsbScript = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
      + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
      + "<input name=file desc='The name of the file.' required=true/>"
      + "<input name=data desc='The data to be written to the file.' required=true/>"
      + "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>"
      + "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>"
      + "<output name=file desc='The full path of the file written to.'/>"
      + "<output name=cdate desc='The modified date of the file.'/></rsb:info>";

      return rsbScript;
    }

    public void Execute( ExecutionContext req )
    {
      IFileSession fileService = (FileServiceProvider) req.vl( "file.service" );

      string relFile;

      try
      {
        relFile = Utility.U( req.vt(req.vD( "file" )), "utf-8" );
      }
      catch( Exception e )
      {
        throw new ConversionException( "file:write", Utility.y( e ) );
      }

      string file;

      try
      {
        file = fileService.vH( relFile );
      }
      catch ( IOException e )
      {
        throw new ConversionException( "file:write", Utility.y( e ) );
      }

      // A mode that is not given means truncate. Only exact lower-case "truncate" and "append" are
      // recognised; any other value, e.g. Append, yields options "w" with truncate false.
      string mode = req.vD( "mode" );

      if( mode == null )
        mode = "truncate";

      bool truncate = false;

      if( mode.Equals( "truncate" ) )
      {
        truncate = true;
      }

      bool append = mode.Equals( "append" );
      bool force = BoolConverter.U( req.vD( "force" ) );
      string data = req.vD( "data" );
      string encoding = (req.vD("encoding") ?? "UTF-8").ToUpper();

      // Examples: append with force gives w+f; truncate without force gives w.
      String options = "w";

      if( append )
      {
        options += "+";
      }

      if( force )
      {
        options += "f";
      }

      // Checks the resolved name from vH; "." is rejected as well as an empty name.
      if( file == null || file.Equals( "" ) || file.Equals( "." ) )
      {
        Utility.U("The file name specified \"" + file + "\" is not a valid file name.");
      }

      try
      {
        // The whole string is encoded before the stream is opened, so an encoding failure leaves
        // the file as it was.
        byte[] bdata = Encoding.GetEncoding(encoding).GetBytes(data);
        IFileStream stream = (IFileStream) fileService.HC( relFile, options, truncate );

        stream.vn(bdata);

        stream.vH();
      }
      catch( IOException e )
      {
        Utility.y( e, @"Unable to write data to """ + relFile + @""". Error: " + Utility.y( e ) + @"." );
      }

      // relFile is reported, not the file value from vH.
      req.kP("file", relFile);
      req.kP("cdate", Utility.f(  ));

      req.kv(@"File write.", @"File """ + relFile + @""" was created on " + Utility.f(  ) + @".");
    }
  }
}
