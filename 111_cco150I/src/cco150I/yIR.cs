/*
 * Encodes the data input with the chosen encoding and writes it to a file opened through the
 * document's file service. The inputs become a switch string and a truncate flag for the open
 * call: "w", plus "+" for append and "f" for force. After the write and close, the path and a date
 * value from yIn.y are pushed as output.
 */
using System;
using System.Text;

using System.IO;

namespace cco150I
{
  /// <summary>
  /// Write encoded data to a file.
  /// </summary>
  internal class yIR : pe
  {
    /// <summary>
    /// Returns info about the operation.
    /// </summary>
    public string oY()
    {
      string info = "<rsb:info desc='Write encoded data to a file.'>";
      info += "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
      info += "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>";
      info += "<input name=file desc='The name of the file.' required=true/>";
      info += "<input name=data desc='The data to be written to the file.' required=true/>";
      info += "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>";
      info += "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>";
      info += "<output name=file desc='The full path of the file written to.'/>";
      info += "<output name=cdate desc='The modified date of the file.'/>";
      info += "</rsb:info>";
      return info;
    }

    /// <summary>
    /// Inherited from pe
    /// </summary>
    public void QP(yfj doc)
    {
      yyu fileService = (yyO)doc.Ie("file.service");

      string path;
      try
      {
        path = yIn.M(doc.IN(doc.IJ("file")), "utf-8");
      }
      catch (Exception e)
      {
        throw new yfS("file:write", yIn.u(e));
      }
      string destPath;
      try
      {
        destPath = fileService.ID(path);
      }
      catch (IOException e)
      {
        throw new yfS("file:write", yIn.u(e));
      }

      // A missing mode means truncate. Any value other than truncate or append sets neither flag,
      // so the file is opened with plain "w" and no truncation.
      string mode = doc.IJ("mode");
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

      bool force = yee.a(doc.IJ("force"));

      string data = doc.IJ("data");
      String encoding = (doc.IJ("encoding") ?? "UTF-8").ToUpper();

      // Example: mode append with force true gives switches "w+f" and truncate false.
      String switches = "w";
      if (append)
      {
        switches += "+";
      }
      if (force)
      {
        switches += "f";
      }

      if ((destPath == null) || destPath.Equals("") || destPath.Equals("."))
      {
        yIn.l("The file name specified \"" + destPath + "\" is not a valid file name.");
      }

      byte[] dataBytes;
      yWe file;
      try
      {
        // Encoding.GetEncoding throws an ArgumentException for an unknown name, and that exception
        // leaves this block, since only IOException is handled here.
        dataBytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
        file = (yWe)fileService.z(path, switches, truncate);
        file.Ik(dataBytes);
        file.QY();
      }
      catch (IOException e)
      {
        yIn.g(e, "Unable to write data to \"" + path + "\". Error: " + yIn.u(e) + ".");
      }

      // The file output is the path as given, not the resolved destPath.
      doc.of("file", path);
      doc.of("cdate", yIn.y());
      doc.oL("File write.", "File \"" + path + "\" was created on " + yIn.y() + ".");
    }
  }
}
