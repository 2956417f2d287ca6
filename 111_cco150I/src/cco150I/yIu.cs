/*
 * Creates a directory at the decoded path input through the document's file service, and pushes
 * the path and a date value from yIn.y as output. The force input adds an "f" switch to the create
 * call.
 */
using System;

using System.IO;

namespace cco150I
{
  /// <summary>
  /// Creates the directory specified by the path.
  /// </summary>
  internal class yIu : pe
  {
    /// <summary>
    /// Creates the directory specified by the path.
    /// </summary>
    public string oY()
    {
      string info = "<rsb:info desc='Creates the directory specified by the path.'>";
      info += "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
      info += "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>";
      info += "<input name=path desc='The path of the directory to be created.' required=true/>";
      info += "<output name=path desc='The directory created.'/>";
      info += "<output name=cdate desc='The create date of the directory.'/>";
      info += "</rsb:info>";
      return info;
    }

    /// <summary>
    /// Processes FileOps:MakeDir
    /// </summary>
    public void QP(yfj doc)
    {
      yyp fileService = (yyO)doc.Ie("file.service");

      string destPath;
      try
      {
        destPath = yIn.M(doc.IN(doc.IJ("path")), "utf-8");
      }
      catch (System.Exception e)
      {
        throw new yfS("file:MakeDir", yIn.u(e));
      }
      string switches = "";
      bool force = yee.a(doc.IJ("force"));
      if (force)
      {
        switches += "f";
      }

      // An empty or null path is reported through yIn.l before any create call.
      if ((destPath == null) || destPath.Equals(""))
      {
        yIn.l("Directory could not be created because invalid path was specified.");
      }
      try
      {
        fileService.sJ(destPath, switches);
      }
      catch (System.IO.IOException e)
      {
        // An I/O failure becomes a message that names the path and gives the error text from
        // yIn.u.
        string error = yIn.u(e);
        yIn.l("Unable to create directory to \"" + destPath + "\". Error: " + error + ".");
      }

      // The outputs are emitted only after the create step.
      doc.of("path", destPath);
      doc.of("cdate", yIn.y());
      doc.oL("Directory creation.", "Directory \"" + destPath + "\" was created on " + yIn.y() + ".");
    }
  }
}
